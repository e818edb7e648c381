/*
 * Activates bubble objects from bloopList in turn at random intervals, moving each used object to
 * the back so the list is reused in a cycle.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EnergyLiquidController : MonoBehaviour {

	private Coroutine animCor;

	public List<GameObject> bloopList = new List<GameObject>();

	// Use this for initialization
	void Start () {
		StartLiquidAnimation();
	}
	
	public void StartLiquidAnimation(){
		// Stopping the previous loop keeps only one spawner running.
		if(animCor != null){
			StopCoroutine(animCor);
			animCor = null;
		}
		animCor = StartCoroutine(LiquidBloopPool());
	}

	IEnumerator LiquidBloopPool(){
		while(true){
			// The integer Random.Range gives 50 to 159, so waits run from 0.50 to 1.59 seconds.
			float spawnTime = Random.Range(50,160)/100f;
			yield return new WaitForSeconds(spawnTime);
			GameObject _selectedObject = bloopList[0];
			_selectedObject.SetActive(true);
			bloopList.RemoveAt(0);
			bloopList.Add(_selectedObject);
			_selectedObject.GetComponent<EnergyBloop>().SetMovement();
		}
	}

}
