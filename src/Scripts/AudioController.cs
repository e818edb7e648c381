/*
 * Plays named sound effects through this object's AudioSource at the volume stored in the SFXValue
 * player preference. It also hands out sound prefabs by index for other scripts to instantiate.
 */
using UnityEngine;

public class AudioController : MonoBehaviour
{
    public GameObject[] AudioPackage;
    public AudioClip[] soundClips;

    private AudioSource audio;
    private AudioClip playClip;

    // Use this for initialization
    void Start()
    {
        // Cached here once, so PlaySound only works after Start has run.
        audio = GetComponent<AudioSource>();
    }

    public GameObject GetAudio(int val)
    {
        return AudioPackage[val];
    }

    public void PlaySound(string clipName)
    {
        // A saved volume of zero mutes all effects, so nothing is played.
        if(PlayerPrefs.GetFloat("SFXValue") == 0)
        {
            return;
        }

        audio.volume = PlayerPrefs.GetFloat("SFXValue");

        // Each known name maps to a fixed slot in soundClips, so soundClips needs at least six
        // entries. An unmatched name leaves playClip holding the previous clip.
        switch (clipName)
        {
            case "whoosh":
                playClip = soundClips[0];
                break;
            case "click":
                playClip = soundClips[1];
                break;
            case "positiveClick":
                playClip = soundClips[2];
                break;
            case "negativeClick":
                playClip = soundClips[3];
                break;
            case "fireWhoosh":
                playClip = soundClips[4];
                break;
            case "perfectWhoosh":
                playClip = soundClips[5];
                break;
        }

        audio.PlayOneShot(playClip);
    }
}
