using System;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The parts that move over frames.
public class MovingPartsTests : GameTest
{
    static T Make<T>(string name, Transform parent = null) where T : Component
    {
        GameObject g = new GameObject(name);
        g.transform.SetParent(parent);
        return g.AddComponent<T>();
    }

    [Fact]
    public void EffectsMoveAndReset()
    {
        UnityPlayer.Seed(1);
        RewardCircle[] circles = Array.ConvertAll(new int[3], i => Make<RewardCircle>("circle"));
        Make<RewardCircleController>("circles").rewardCircleObjects = Array.ConvertAll(circles, c => c.gameObject);
        Transform mask = new GameObject("mask").transform;
        for (int i = 0; i < 36; i++)
            Make<RayController>("ray", mask);
        Make<RewardPiyangoController>("lottery").maskObject = mask.gameObject;
        Transform ray = mask.GetChild(0);
        EnergyBloop bloop = Make<EnergyBloop>("bloop");
        bloop.topBar = new GameObject("top");
        bloop.gameObject.SetActive(false);
        Make<EnergyLiquidController>("liquid").bloopList.Add(bloop.gameObject);
        LoadingRotater loading = Make<LoadingRotater>("loading");
        RectColor colour = Fill(Make<RectColor>("colour"));
        AnimatorDeneme audiences = Make<AnimatorDeneme>("audiences");   // its Start may come before the audience's
        Audience audience = Make<Animator>("audience").gameObject.AddComponent<Audience>();
        audiences.audienceList = new[] { audience.gameObject };

        colour.startAnim();
        UnityPlayer.RunSeconds(1.9f);
        Assert.All(circles, c => Assert.True(c.transform.localScale.x > 2));
        Assert.True(ray.position.y > 1.8f && ray.localScale.x > 1.2f);
        Assert.True(bloop.gameObject.activeSelf && bloop.transform.localPosition.y > -153);
        Assert.Equal(4 * 95 - 360, loading.transform.eulerAngles.z, 2);
        Assert.True(audience.transform.eulerAngles == new Vector3(0, 90, 0));
        Assert.StartsWith("Victory", UnityPlayer.Triggers(audience.GetComponent<Animator>())[0]);

        UnityPlayer.RunSeconds(0.12f);
        Assert.True(circles[2].transform.localScale.x < 1.1f && circles[1].transform.localScale.x > 2);
        UnityPlayer.RunSeconds(1);
        Assert.True(ray.position.y < 0.1f && ray.localScale.x < 0.4f);
        UnityPlayer.RunSeconds(7);
        Color32 red = colour.colorSprite.color;
        Assert.True(red.r == 255 && red.g < 30 && red.b < 30);
        Assert.Equal(new[] { "isRun", "isRun" }, UnityPlayer.Triggers(colour.colorSprite.GetComponent<Animator>()));
        Assert.Equal(2, UnityPlayer.Triggers(audience.GetComponent<Animator>()).Count);
    }

    [Fact]
    public void CameraFollowsTheBallAndPanelsAndSoundsAnswer()
    {
        PlayerPrefs.SetFloat("SFXValue", 0.5f);
        GameObject audio = new GameObject("AudioController");
        audio.tag = "AudioController";
        AudioController sounds = audio.AddComponent<AudioController>();
        sounds.AudioPackage = new[] { Blank("click"), Blank("whoosh") };
        sounds.soundClips = Array.ConvertAll(new int[6], i => new AudioClip());
        audio.AddComponent<AudioSource>();
        CameraController cam = Make<CameraController>("camera");
        GameObject ball = new GameObject("ball");
        ball.tag = "Basketball";
        ball.transform.position = new Vector3(10, 0, 10);
        CloseBut close = Fill(Make<CloseBut>("close"));
        close.panelObj.SetActive(true);
        UnityPlayer.Frame();

        cam.setMovementStatus(true);
        UnityPlayer.RunSeconds(1);
        Assert.True(cam.transform.forward.x > 0.3f);
        cam.setMovementStatus(false);
        UnityPlayer.RunSeconds(8);
        Assert.True(cam.transform.rotation == Quaternion.identity);

        close.disablePanel();
        sounds.PlaySound("click");
        sounds.PlaySound("fireWhoosh");
        Assert.False(close.panelObj.activeSelf);
        Assert.Equal(new[] { sounds.soundClips[1], sounds.soundClips[4] }, UnityPlayer.OneShots(audio.GetComponent<AudioSource>()));
    }
}
