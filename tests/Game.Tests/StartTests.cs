using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The store check, and the Turkish texts.
public class StartTests : GameTest
{
    [Fact]
    public void StartRefusesAGameNotInstalledFromTheStore()
    {
        // Scene 0 here holds only an AudioController with two sounds and a LoginController.
        UnityPlayer.RegisterScene(0, () =>
        {
            GameObject audio = new GameObject("AudioController");
            audio.tag = "AudioController";
            Fill(audio.AddComponent<AudioController>()).AudioPackage = new GameObject[] { Blank("click"), Blank("whoosh") };
            Fill(new GameObject("LoginController").AddComponent<LoginController>());
        });
        UnityPlayer.LoadScene(0);
        UnityPlayer.Frame();

        // Start must both log the refusal and ask the application to quit.
        Assert.Contains("Store'dan yüklenmemiş uygulamalara izin verilmemektedir!", UnityPlayer.Log);
        Assert.True(UnityPlayer.QuitRequested);
    }

    [Fact]
    public void MatchRequestShowsItsTextsInTurkish()
    {
        // Localization.lang is static and shared by every test, so it is set back to English at
        // the end.
        Localization.lang = SystemLanguage.Turkish;
        MatchRequest request = new GameObject("MatchRequest").AddComponent<MatchRequest>();
        Text text = new GameObject("text").AddComponent<Text>();
        text.text = "league is full!";
        request.notificationTexts = new Text[] { text };
        // One frame lets MatchRequest translate the texts it was given.
        UnityPlayer.Frame();

        Assert.Equal("lig dolu!", text.text);
        Assert.Equal("oyuncu maç isteğini reddetti", Localization.GetEquivalent("player denied match request!"));   // LeagueController's denied popup
        Localization.lang = SystemLanguage.English;
        Assert.Equal("league is full!", Localization.GetEquivalent("league is full!"));
    }
}
