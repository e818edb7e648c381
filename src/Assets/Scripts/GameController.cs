/*
 * Runs one basketball match: a 1.3-second-per-tick countdown intro, then a scaled match clock,
 * ball spawning from random court positions, scoring with shot bonuses, and the end-of-time
 * handoff. Start reads saved settings and shared match data, then startGameCounter ends by calling
 * setGameSettings for online play or setGameMode for single play, and either one calls startGame
 * to spawn the first ball and let Update run the clock. Ball and shot scripts call the public
 * setters and setPoint, which read and reset shared flags such as isFireball, isPerfectShot and
 * pointVal. In online play the power-up string arrays DonePUP, PlayerPUP and PointsPUP track
 * per-slot usage and points across spawns.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public partial class GameController : MonoBehaviour {

	AudioController audioCont;

	public GameObject potaSphere;
	public GameObject basketballPrefab;
	public GameObject potaNet;
	public GameObject flameShotPart;
	public GameObject perfectShotPart;
	public GameObject counterPanel;

	public GameObject scoreEffect_English;
	public GameObject scoreEffect_Turkish;

	public GameObject gameMusic;

	public Vector3[] spawnPos;
	public Vector3[] camPos;

	[Space]
	public Text scoreText;
	public Text otherScoreText;
	public Text timeText;
	public Text fpsText;
	public Text aimText;
	public Text counterText;

	[Space]
	public Material redMat;
	public Material greenMat;

	[Space]
	public AudioClip endGameCounterClip;
	GameObject[] audienceList;
	GameObject whooshSound;
	GameObject fireWhooshSound;
	GameObject perfectWhooshSound;

	GameObject scoreEffect;

	public AudioClip mainMusic;
	public AudioClip fastMusic;

	/// <summary>
	/// Raw ';'-separated stats string from dataObj; split into PlayerPUP, which must hold at least
	/// three entries because every power-up loop indexes slots 0 to 2.
	/// </summary>
	string pupCount = string.Empty;
	string otherPlayerPUP = string.Empty;
	string thisPlayerPUP = string.Empty;
	string[] PlayerPUP;

	[SerializeField]
	string[] DonePUP = new string[] { "0", "0", "0" };

	/// <summary>
	/// Points earned on balls carrying each power-up slot, reported through GetPUPVal.
	/// </summary>
	int[] PointsPUP = new int[3];

	int score = 0;
	int fireShotCounter = 0;

	int perfectShotCounter = 0;
	int gfxValue = 0;
	int aimValue = 0;

	int gameMode = 0;
	int singleModePrice = 0;
	int appliedBall = 0;

	/// <summary>
	/// Together with secondCounter the clock starts at 1:30.
	/// </summary>
	int minuteCounter = 1;
	int secondCounter = 30;

	int pointVal = 1;

	/// <summary>
	/// Fractional seconds left in the current minute; secondCounter is its truncated value for
	/// display and checks.
	/// </summary>
	float secondVal = 30f;
	float sfxValue = 0;
	/// <summary>
	/// Smoothed frame time, used only by fpsCount.
	/// </summary>
	float deltaTime = 0f;

	bool isEnergyBall = false;
	bool isFocused = true;

	bool isGameOn = false;
	bool isFireball = false;
	bool isPerfectShot = false;
	bool isGameOnline = false;
	bool isTimeOver = false;
	bool isX2Activated = false;
	bool isCounterStarted = false;
	bool isEffectStarted = false;

	AudioSource camAudio;

	AllData dataObj;
	LobbyData LData;
	GameUI uiObject;
	Coroutine x2Calc;

	void Awake()
	{
		Application.targetFrameRate = 300;
		camAudio = GetComponent<AudioSource>();

		// Online mode is chosen purely by comparing the loaded scene index with the matchmaking
		// scene's value.
		if(Application.loadedLevel == (int)GameMode.FindGame)
		{
			isGameOnline = true;
		}
		else
		{
			isGameOnline = false;
		}
	}

	void Start()
	{
		audioCont = GameObject.FindGameObjectWithTag("AudioController").GetComponent<AudioController>();

		// Sound templates fetched from the audio pool by index; playSound instantiates copies of
		// them.
		whooshSound = audioCont.GetAudio(1);
		fireWhooshSound = audioCont.GetAudio(5);
		perfectWhooshSound = audioCont.GetAudio(4);

		if(Application.systemLanguage == SystemLanguage.Turkish)
		{
			scoreEffect = scoreEffect_Turkish;
		}
		else
		{
			scoreEffect = scoreEffect_English;
		}

		gfxValue = PlayerPrefs.GetInt("GFXValue");

		sfxValue = PlayerPrefs.GetFloat("SFXValue");

		if(Application.loadedLevel != (int)SceneManager.Lobby)
		{
			dataObj = GameObject.FindGameObjectWithTag("AllData").GetComponent<AllData>();
			if(Application.loadedLevel == (int)GameMode.SolitaryMode)
			{
				appliedBall = dataObj.getBallVal();
			}
			else
			{
				pupCount = dataObj.getPlayerStats();
				PlayerPUP = pupCount.Split(';');
			}
		}

		uiObject = GetComponent<GameUI>();

		// With GFX level 0 the net stays hidden, and spawnBall then skips assigning its cloth
		// colliders.
		switch(gfxValue)
		{
			case 0:
			potaNet.SetActive(false);
			break;
			case 1:

			break;
		}

		StartCoroutine(startGameCounter());
		audienceList = GameObject.FindGameObjectsWithTag("Audience");

		GetComponent<AudioSource>().volume = sfxValue / 7f;
		StartCoroutine(fpsCount());
	}

	void Update () 
	{
		if(isFocused == false)
		{
			return;
		}

		if(isTimeOver)
		{
			return;
		}

		if(isGameOn == false)
		{
			return;
		}

		// Dividing by 1.3 makes each displayed second last 1.3 real seconds, so 1:30 takes about
		// 117 real seconds, matching the intro tick length.
		secondVal -= Time.deltaTime / 1.3f;
		secondCounter = (int)secondVal;
		
		// The end-of-game countdown clip starts once when the last minute reaches 9 seconds;
		// isCounterStarted keeps it from restarting every frame.
		if(secondCounter <= 9 && minuteCounter == 0 && isCounterStarted == false)
		{
			isCounterStarted = true;
			if(PlayerPrefs.GetFloat("SFXValue") != 0f)
			{
				counterPanel.GetComponent<AudioSource>().clip = endGameCounterClip;
				counterPanel.GetComponent<AudioSource>().volume = PlayerPrefs.GetFloat("SFXValue");
				counterPanel.GetComponent<AudioSource>().Play();
			}
		}

		// Crossing below zero borrows a minute and resets to just under 60; with no minutes left
		// time is over, the live ball is destroyed, and the result screen runs after a delay of 4
		// s online or 0.5 s single.
		if(secondVal < 0f)
		{
			if(minuteCounter > 0)
			{
				minuteCounter--;
				secondCounter = 59;
				secondVal = 59.99f;
			}
			else
			{
				minuteCounter = 0;
				secondCounter = 0;
				secondVal = 0f;
				isTimeOver = true;

				GameObject obj = GameObject.FindGameObjectWithTag("Basketball");
				Destroy(obj);

				if(isGameOnline)
				{
					Invoke("TimeOverOnline", 4f);
				}
				else
				{
					Invoke("TimeOverSingle", .5f);
				}
			}
		}

		// Exponential moving average with factor 0.1: each frame closes a tenth of the gap between
		// the average and the latest frame time.
		deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
		timeText.text = minuteCounter.ToString("00") + ":" + secondCounter.ToString("00");
	}

	void startGame()
	{
		spawnBall();
		isGameOn = true;
	}

	void TimeOverOnline()
	{
		// Both scores are parsed back from the on-screen texts, so those texts must hold plain
		// integers.
		int personalScore = int.Parse(scoreText.text);
		int OpponentScore = int.Parse(otherScoreText.text);

		thisPlayerPUP = GetPUPVal();
		LData.setEndGame(personalScore, OpponentScore, fireShotCounter, perfectShotCounter, thisPlayerPUP, otherPlayerPUP);
	}

	void TimeOverSingle()
	{
		uiObject.setSingleEnd(score, aimValue);
	}

	void setMatRed()
	{
		potaSphere.GetComponent<Renderer>().material = redMat;
	}

	void setGameSettings()
	{
		LData = GameObject.FindGameObjectWithTag("OController").GetComponent<LobbyData>();
		startGame();
		LData.getScore();
	}

	void setGameMode()
	{
		if(Application.loadedLevel != (int)SceneManager.Lobby)
		{
			// Entry 0 is the mode and entry 1 the price; the mode picks the target shown in
			// aimText.
			int[] gameData = dataObj.getSingleData();

			gameMode = gameData[0];
			singleModePrice = gameData[1];
		}

		switch(gameMode)
		{
			case 0:
			aimValue = 15;
			break;
			case (int)GameModes.FireShots:
			aimValue = 3;
			break;
			case (int)GameModes.PerfectShots:
			aimValue = 5;
			break;
		}

		aimText.text = string.Empty + aimValue;

		startGame();
	}

	void playSound(string val)
	{
		// All one-shot sounds are skipped when the saved SFX volume is zero.
		if(PlayerPrefs.GetFloat("SFXValue") == 0f)
		{
			return;
		}

		GameObject soundObj = null;

		switch(val)
		{
			case "whoosh":
			soundObj = whooshSound;
			break;
			case "fireWhoosh":
			soundObj = fireWhooshSound;
			break;
			case "perfectWhoosh":
			soundObj = perfectWhooshSound;
			break;
		}

		GameObject soundInstance = Instantiate(soundObj);

		soundInstance.GetComponent<AudioSource>().volume = PlayerPrefs.GetFloat("SFXValue");
		// Each copy removes itself after 3.5 s.
		Destroy(soundInstance, 3.5f);
	}

	void disableScoreAnim()
	{
		// Clearing the flag lets the next fireball shot play its own score effect.
		isEffectStarted = false;
		scoreEffect.GetComponent<Animator>().SetTrigger("isRun");
	}

	int getBallStatus()
	{
		int ballStatus = (int)BallStatus.Normal;
		
		// Power-ups can only be drawn in three clock windows: 2 to 22 seconds of a non-final
		// minute, and 40 to 56 or 7 to 33 seconds of the final minute; outside them every ball is
		// normal.
		if(minuteCounter > 0 && secondCounter <= 22 && secondCounter >= 2)
		{
			ballStatus = calculateBallStatus();
		}
		else if(minuteCounter < 1 && secondCounter < 57 && secondCounter >= 40)
		{
			ballStatus = calculateBallStatus();
		}
		else if(minuteCounter < 1 && secondCounter < 34 && secondCounter > 6)
		{
			ballStatus = calculateBallStatus();
		}

		return ballStatus;
	}

	int calculateBallStatus()
	{
		// Collects slots whose handed-out count is still below the player's owned count, picks one
		// at random, and increments its used count. Example: DonePUP {1,0,2} against PlayerPUP
		// {1,3,2} leaves only slot 1, which becomes 1 and is returned as the ball status.
		List<int> IndexList = new List<int>();
		int determinedIndex = 0;

		for(int i = 0; i < 3; i++)
		{
			if(int.Parse(DonePUP[i]) < int.Parse(PlayerPUP[i]))
			{
				IndexList.Add(i);
			}
		}

		if(IndexList.Count == 0)
		{
			return (int)BallStatus.Normal;
		}

		determinedIndex = IndexList[Random.Range(0, IndexList.Count)];

		int val = int.Parse(DonePUP[determinedIndex]);
		val++;
		DonePUP[determinedIndex] = val.ToString();

		return determinedIndex;
	}

	string GetPUPVal()
	{
		string clearVal = string.Empty;

		for(int i = 0; i < 3; i++)
		{
			// Builds "points:owned*" for each of the three slots, e.g. "4:2*0:1*0:0*".
			clearVal += PointsPUP[i] + ":" + PlayerPUP[i] + "*";
		}

		return clearVal;
	}

	/// <summary>
	/// Index into camPos and spawnPos for the current ball; kept between spawns so an energy-ball
	/// respawn reuses it.
	/// </summary>
	int spawnDot = 0;

	/********************************************** Public Methods ****************************************************/
	public void setPoint(int ballVal)
	{
		// Bonuses stack on the base point of 1: perfect adds 3 and fire adds 2, so a perfect
		// fireball gives 6, doubled to 12 online when ballVal is 0 or offline when the score
		// multiplier ball is applied.
		if(isPerfectShot)
		{
			playSound("perfectWhoosh");
			pointVal += 3;
			perfectShotCounter++;
			perfectShotPart.SetActive(true);

			isEffectStarted = true;

			StartCoroutine(setActivateStatus(perfectShotPart, false));
			// The perfect effect shows child 1 of the score effect and sets isEffectStarted so a
			// simultaneous fireball does not replace it with child 0.
			scoreEffect.transform.GetChild(0).gameObject.SetActive(false);
			scoreEffect.transform.GetChild(1).gameObject.SetActive(true);
			scoreEffect.GetComponent<Animator>().SetTrigger("isRun");
			Invoke("disableScoreAnim", 1.6f);
		}

		if(isFireball)
		{
			playSound("fireWhoosh");
			pointVal += 2;
			fireShotCounter++;
			flameShotPart.SetActive(true);
			StartCoroutine(setActivateStatus(flameShotPart, false));

			if(isEffectStarted == false)
			{
				scoreEffect.transform.GetChild(1).gameObject.SetActive(false);
				scoreEffect.transform.GetChild(0).gameObject.SetActive(true);
				scoreEffect.GetComponent<Animator>().SetTrigger("isRun");
				Invoke("disableScoreAnim", 1.6f);
			}
		}

		if(isGameOnline)
		{
			pointVal = (ballVal == 0) ? pointVal * 2 : pointVal;
		}
		else
		{
			pointVal = (appliedBall == (int)InstantPowers.ScoreMultiplier) ? pointVal * 2 : pointVal;
		}

		// Points are credited to the power-up slot the ball carried, so ballVal is used as a
		// PointsPUP index for non-normal balls.
		if(ballVal != (int)BallStatus.Normal)
		{
			PointsPUP[ballVal] += pointVal;
		}

		score += pointVal;
		// pointVal is reset so bonuses apply only to the shot that earned them.
		pointVal = 1;

		potaSphere.GetComponent<Renderer>().material = greenMat;

		camAudio.Play();

		if(isGameOnline)
		{
			thisPlayerPUP = GetPUPVal();
			LData.setScore(score, thisPlayerPUP);
		}
		else
		{
			// In the fire and perfect challenge modes the displayed score becomes the count of
			// such shots rather than accumulated points.
			if(gameMode == (int)GameModes.FireShots)
			{
				score = fireShotCounter;
			}
			else if(gameMode == (int)GameModes.PerfectShots)
			{
				score = perfectShotCounter;
			}
		}

		GameObject[] fans = GameObject.FindGameObjectsWithTag("taraftar");

		for(int i = 0; i < fans.Length; i++)
		{
			fans[i].GetComponent<Taraftar>().Applause();
		}

		scoreText.text = string.Empty + score;
		// The hoop sphere shows green for 0.8 s after a basket, then reverts to red.
		Invoke("setMatRed", .8f);
	}

	public void spawnBall()
	{
		if(isTimeOver)
		{
			return;
		}

		if(isEnergyBall == false)
		{
			// A new random spawn point (0 to 5) is drawn except during the energy-ball period,
			// which repeats the last point.
			spawnDot = Random.Range(0, 6);
		}

		transform.position = camPos[spawnDot];

		// Spawn points are paired symmetrically, and each pair shares one camera yaw;
		// CameraController receives that as its starting rotation.
		if(spawnDot == 0 || spawnDot == 5)
		{
			transform.rotation = Quaternion.Euler(new Vector3 (0, -60, 0));
		}
		else if(spawnDot == 1 || spawnDot == 4)
		{
			transform.rotation = Quaternion.Euler(new Vector3 (0, -118, 0));
		}
		else if(spawnDot == 2 || spawnDot == 3)
		{
			transform.rotation = Quaternion.Euler(new Vector3 (0, -90, 0));
		}

		this.GetComponent<CameraController>().firstRotation = transform.rotation;

		GameObject ball = Instantiate(basketballPrefab, spawnPos[spawnDot], Quaternion.identity);
		ball.GetComponent<BallScript>().setFireStatus(isFireball);
		ball.transform.Rotate(Vector3.left * 90f);
		ball.GetComponent<BallScript>().spawnDot = spawnDot;

		// Online, a normal spawn may draw a power-up for the ball; status 1 starts the timed
		// energy-ball period. Balls spawned during that period are forced to normal.
		if(isGameOnline && isEnergyBall == false)
		{
			int status = getBallStatus();
			ball.GetComponent<BallScript>().setBallStatus(status);

			GameObject ColorController = GameObject.FindGameObjectWithTag("ColorController");
			ColorController.GetComponent<RectColor>().StartOnlyEffectorAnim(status); 

			if(status == 1)
			{
				StartCoroutine(EnergyBallActivateStatus());
			}
		}
		else if(isGameOnline)
		{
			int status = (int)BallStatus.Normal;
			ball.GetComponent<BallScript>().setBallStatus(status);
		}

		// A fireball or perfect shot keeps the fire state on for the next ball and shows its first
		// child object.
		if(isPerfectShot || isFireball)
		{
			isFireball = true;
			ball.transform.GetChild(0).gameObject.SetActive(true);
		}

		ClothSphereColliderPair[] pair = new ClothSphereColliderPair[1];
		pair[0] = new ClothSphereColliderPair(ball.GetComponent<SphereCollider>());
		// The net cloth collides only with the newest ball, and only when the net is enabled.
		if(gfxValue != 0)
		{
			potaNet.GetComponent<Cloth>().sphereColliders = pair;
		}
	}

	public void setFireballStatus(bool _status)
	{
		isFireball = _status;
	}

	public void setPerfectShotStatus(bool _status)
	{
		isPerfectShot = _status;
	}

	public void setOtherScoreAndPUP(string _otherVal)
	{
		// Expects "score/power-up string"; the second part is stored for the end-game report.
		string[] splitValue = _otherVal.Split('/');

		otherScoreText.text = splitValue[0];
		otherPlayerPUP = splitValue[1];
	}

	public void setSeconds(int val)
	{
		// Subtracts penalty seconds and borrows at most one minute, carrying the overrun. Example:
		// 3 s left with 1 minute remaining, minus 5, gives -2, so the minute drops to 0 and 57.99
		// s remain.
		secondVal -= val;

		if(secondVal < 0f)
		{
			if(minuteCounter > 0)
			{
				float overrun = secondVal * -1;

				minuteCounter--;
				secondVal = 59.99f - overrun;
			}
			else
			{
				minuteCounter = 0;
				secondCounter = 0;
				secondVal = 0f;
				isTimeOver = true;

				GameObject obj = GameObject.FindGameObjectWithTag("Basketball");
				Destroy(obj);

				if(isGameOnline)
				{
					Invoke("TimeOverOnline", 4f);
				}
				else
				{
					Invoke("TimeOverSingle", .5f);
				}
			}
		}

		if(secondVal <= 9f && minuteCounter == 0)
		{
			// Seeks the end-game countdown clip so its audio lines up with the seconds still left.
			counterPanel.GetComponent<AudioSource>().time = 10f - secondVal;
		}
	}

	public void setFocusStatus(bool status)
	{
		isFocused = status;
	}


	public void energyBallPeriod()
	{
		// The next ball spawns after half a second, reusing spawnDot while the energy-ball period
		// is active.
		Invoke("spawnBall", .5f);
	}




	/******************** Coroutines ***********************/
	IEnumerator EnergyBallActivateStatus()
	{
		if(PlayerPrefs.GetFloat("SFXValue") != 0f)
		{
			gameMusic.GetComponent<AudioSource>().clip = fastMusic;
			gameMusic.GetComponent<AudioSource>().Play();
		}
		GameObject ColorController = GameObject.FindGameObjectWithTag("ColorController");
		ColorController.GetComponent<RectColor>().startAnim();

		// For 5.5 s spawnBall keeps the same spawn point and hands out no power-ups; the fast
		// music plays for this span when sound is on.
		isEnergyBall = true;
		yield return new WaitForSeconds(5.5f);
		if(PlayerPrefs.GetFloat("SFXValue") != 0f)
		{
			gameMusic.GetComponent<AudioSource>().clip = mainMusic;
			gameMusic.GetComponent<AudioSource>().Play();
		}
		isEnergyBall = false;
	}

	IEnumerator setActivateStatus(GameObject go, bool status)
	{
		yield return new WaitForSeconds(2f);
		// Used to switch shot particle effects off 2 s after a score.
		go.SetActive(status);
	}

	IEnumerator fpsCount()
	{
		while(true)
		{
			yield return new WaitForSeconds(1f);

			// Frames per second are shown as the ceiling of the inverse smoothed frame time,
			// refreshed once a second.
			float fps = 1f / deltaTime;
			fpsText.text = Mathf.Ceil(fps).ToString();
		}
	}

	IEnumerator startGameCounter()
	{
		if(PlayerPrefs.GetFloat("SFXValue") != 0f)
		{
			counterPanel.GetComponent<AudioSource>().volume = PlayerPrefs.GetFloat("SFXValue");
			counterPanel.GetComponent<AudioSource>().Play();
		}

		// Shows 3, 2, 1 and then the localized start text, 1.3 s each, so play begins about 5.2 s
		// after Start.
		int counterVal = 4;

		while(counterVal > 0)
		{
			counterVal--;

			if(counterVal != 0)
			{
				counterPanel.transform.GetChild(0).GetComponent<Text>().text = string.Empty + counterVal;
			}
			else
			{
				counterPanel.transform.GetChild(0).GetComponent<Text>().text = Localization.GetEquivalent("start");
			}

			yield return new WaitForSeconds(1.3f);
		}

		counterPanel.GetComponent<Animator>().SetTrigger("isCounter");

		if(PlayerPrefs.GetFloat("SFXValue") != 0f)
		{
			gameMusic.GetComponent<AudioSource>().volume = PlayerPrefs.GetFloat("SFXValue") / 5f;
			gameMusic.GetComponent<AudioSource>().Play();
		}

		// Online play first looks up the lobby data object before starting; single play loads mode
		// data and sets the aim target.
		if(isGameOnline)
		{
			setGameSettings();
		} 
		else
		{
			setGameMode();
		}
	}
}
