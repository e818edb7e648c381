// The game's start: does the Unity player's part for scene 0 (the login scene) on the engine
// stand-in, then runs frames until the game asks to quit.
using UnityEngine;

static class Program
{
    static void Main()
    {
        UnityPlayer.RegisterScene(0, BuildLoginScene);
        UnityPlayer.LoadScene(0);
        do
            UnityPlayer.Frame();
        while (!UnityPlayer.QuitRequested);
    }

    // What scene 0's file holds for LoginController.Start: the audio controller and the login panels.
    static void BuildLoginScene()
    {
        GameObject audio = new GameObject("AudioController");
        audio.tag = "AudioController";
        audio.AddComponent<AudioSource>();
        AudioController audioController = audio.AddComponent<AudioController>();
        audioController.AudioPackage = new GameObject[] { Sound("click"), Sound("whoosh") };

        LoginController login = new GameObject("LoginController").AddComponent<LoginController>();
        login.OnlineLoginPanel = new GameObject("OnlineLoginPanel");
        login.LoginMethodsPanel = new GameObject("LoginMethodsPanel");
        login.updatePanel = new GameObject("updatePanel");
        login.updateObjects = Hidden("updateObjects");
        login.maintanceObjects = Hidden("maintanceObjects");
        login.noInternetObjects = Hidden("noInternetObjects");
    }

    static GameObject Sound(string name)
    {
        GameObject sound = UnityPlayer.MakePrefab(new GameObject(name));
        sound.AddComponent<AudioSource>();
        return sound;
    }

    static GameObject Hidden(string name)
    {
        GameObject g = new GameObject(name);
        g.SetActive(false);
        return g;
    }
}
