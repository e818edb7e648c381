using System;
using System.Globalization;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The offline game, the single-player game, time in the background.
public class GameTests : GameTest
{
    /// <summary>
    /// BuildGame sets these when the registered scene builds; the tests read the game's texts and
    /// panels through them.
    /// </summary>
    GameController game;
    GameUI ui;
    TextureController stadium;
    Animator fan;
    Collider col1, col2, rim, floor;

    // Scenes 1 and 3 as their files build them: the camera with the game's scripts, the hoop, the ball prefab, a fan.
    void BuildGame()
    {
        GameObject audio = new GameObject("AudioController");
        audio.tag = "AudioController";
        // Ten placeholders, each carrying the components that Blank adds.
        audio.AddComponent<AudioController>().AudioPackage = Array.ConvertAll(new int[10], i => Blank("sound"));
        new GameObject("Ads").AddComponent<AdsController>().tag = "AdsController";
        new GameObject("CanvasCam").AddComponent<Camera>().tag = "CanvasCam";
        new GameObject("Trail").tag = "Trail";
        new GameObject("BallShadow").AddComponent<Animator>().tag = "BallShadow";
        fan = new GameObject("fan").AddComponent<Animator>();
        fan.gameObject.AddComponent<Taraftar>().tag = "taraftar";
        // Each part is a named object with a Renderer and a Collider. Shoot hands col1 and col2 in
        // as triggers in that order, rim as a collision when the shot is not clean, and floor
        // last.
        Func<string, Collider> part = n => { GameObject g = new GameObject(n); g.AddComponent<Renderer>(); return g.AddComponent<Collider>(); };
        col1 = part("col1"); col2 = part("col2"); rim = part("rim"); floor = part("floor");
        rim.tag = "PotaMesh"; floor.tag = "yer";

        GameObject ball = Blank("Basketball");
        ball.tag = "Basketball";
        ball.AddComponent<Rigidbody>().isKinematic = true;
        ball.AddComponent<SphereCollider>();
        ball.AddComponent<Renderer>();
        // Fill runs first, so the seven textures set after it replace the empty array that Fill
        // gives ballTextures.
        Fill(ball.AddComponent<BallScript>()).ballTextures = Array.ConvertAll(new int[7], i => (Texture)new Texture2D(1, 1));
        ball.SetActive(true);
        UnityPlayer.MakePrefab(ball);

        GameObject cam = new GameObject("Main Camera");
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>();
        cam.AddComponent<AudioSource>();
        game = cam.AddComponent<GameController>();
        game.spawnPos = Array.ConvertAll(new int[6], i => new Vector3(0, 2, -8));
        game.camPos = Array.ConvertAll(new int[6], i => new Vector3(0, 2, -12));
        game.basketballPrefab = ball;
        game.potaSphere = rim.gameObject;
        game.potaNet = new GameObject("net").AddComponent<Cloth>().gameObject;
        // Fill skips fields that are already set, so it must come after the explicit assignments
        // above or they would be left as placeholders.
        Fill(game);
        ui = cam.AddComponent<GameUI>();
        // Set before Fill for the same reason: Fill would otherwise leave animObjects an empty
        // array.
        ui.animObjects = new[] { Blank("a"), Blank("b"), Blank("c") };
        Fill(ui);
        cam.AddComponent<CameraController>();
        cam.AddComponent<BackgroundCounter>();
        stadium = cam.AddComponent<TextureController>();
        stadium.sceneDesigns = Array.ConvertAll(new int[5], i => Blank("stadium"));
    }

    // A swipe up of a third of the screen throws the ball; it goes through both triggers (off the rim first unless clean),
    // lands, and a new one comes.
    void Shoot(bool clean)
    {
        // Press, move and release each get their own frame, so the game sees a drag rather than a
        // tap.
        UnityPlayer.MousePosition = new Vector3(540, 300, 0);
        UnityPlayer.MouseDown(0);
        UnityPlayer.Frame();
        UnityPlayer.MousePosition = new Vector3(540, 915, 0);
        UnityPlayer.Frame();
        UnityPlayer.MouseUp(0);
        UnityPlayer.Frame();
        GameObject ball = GameObject.FindGameObjectWithTag("Basketball");
        // The throw must have left upward before the hits are faked, or the messages below would
        // test a ball that never flew.
        Assert.True(ball.GetComponent<Rigidbody>().velocity.y > 0);
        if (!clean)
            ball.SendMessage("OnCollisionEnter", new Collision(rim));
        ball.SendMessage("OnTriggerEnter", col1);
        ball.SendMessage("OnTriggerEnter", col2);
        ball.SendMessage("OnCollisionEnter", new Collision(floor));
        // Half a second gives the game time to bring the next ball, which the next Shoot finds by
        // its tag.
        UnityPlayer.RunSeconds(0.5f);
    }

    /// <summary>
    /// The exp bar's width is formatted with the invariant culture, so the expected "0.5" does not
    /// depend on the machine's locale.
    /// </summary>
    string[] EndTexts() => new[] { ui.goalText.text, ui.scoreText.text, ui.moneyText.text, ui.bonusText.text, ui.levelText.text,
        ui.expBar.transform.localScale.x.ToString("0.0", CultureInfo.InvariantCulture) };

    [Fact]
    public void SinglePlayerGamesOfTheThreeModesAreSaved()
    {
        GameServer.ServerState state = StartServer();
        MainMenuScene scene = null;
        UnityPlayer.RegisterScene(0, () => scene = new MainMenuScene().Build());
        UnityPlayer.RegisterScene(1, BuildGame);
        UnityPlayer.LoadScene(0);
        UnityPlayer.Frame();
        Post(3, "Selecter", 1, "Username", "shooter", "Password", Rijndael.Encrypt("secret1"));
        state.ByUsername("shooter").Balls = "1:0:0:0:2:0:";   // the captain ball applied
        AllData data = scene.LogIn("shooter");
        // An entry of 5000 opens the gold shop instead of a game, as the next line checks.
        scene.menu.startButton("0:5000:1000:1");
        Assert.True(scene.menu.goldShopPanel.activeSelf);

        // mode:entry:top:energy, the stadium of that top price, and the end panel's goal, score, money, bonus, level, exp bar.
        string[] modes = { "0:50:50:1", "1:350:350:1", "2:500:500:1" };
        int[] designs = { 2, 1, 4 };
        string[][] ends = { new[] { "15", "28", "63", "13", "1", "0.5" }, new[] { "3", "4", "357", "1", "5", "0.0" }, new[] { "5", "5", "500", "0", "6", "0.0" } };
        for (int m = 0; m < 3; m++)
        {
            scene.menu.startButton(modes[m]);
            // 1.5 seconds to check the stadium, then 5.3 more; in the offline test 5.3 seconds is
            // when the counter reads "start".
            UnityPlayer.RunSeconds(1.5f);
            Assert.True(stadium.sceneDesigns[designs[m]].activeSelf);
            UnityPlayer.RunSeconds(5.3f);
            for (int i = 0; i < 5; i++)
                Shoot(true);
            // 140 seconds is enough to run the game clock out and show the end panel.
            UnityPlayer.RunSeconds(140);
            Assert.True(ui.offlineEndPanel.activeSelf);
            Assert.Equal(ends[m], EndTexts());
            if (m == 0)
            {
                // 1.05 × 1.25 = 1.3125, checked to three decimals.
                Assert.Equal(1.05f * 1.25f, data.getBallHelper(), 3);   // a quarter more than the stats give, however many balls
                ui.RestartGame();
                // The range [1..3] takes elements 1 and 2, level 1 and 50, so the replay keeps the
                // first mode's saved values.
                Assert.Equal(new[] { 1, 50 }, GameObject.FindGameObjectWithTag("AllData").GetComponent<AllData>().getGameData()[1..3]);   // the replay goes on from the saved level
                UnityPlayer.RunSeconds(5.5f);
                Assert.False(ui.offlineEndPanel.activeSelf);
                Assert.NotNull(GameObject.FindGameObjectWithTag("Basketball"));
            }
            // Escape is pressed and released on separate frames; the half second lets the menu
            // come back before the next mode starts.
            UnityPlayer.KeyDown(KeyCode.Escape);
            UnityPlayer.Frame();
            UnityPlayer.KeyUp(KeyCode.Escape);
            UnityPlayer.RunSeconds(0.5f);
        }

        // The totals after all three games, counting the first mode's replay.
        Assert.Equal(new[] { "1020", "6", "2/7" }, new[] { scene.menu.moneyText.text, scene.menu.levelText.text, scene.menu.energyText.text });
        // Exactly one interstitial per game.
        Assert.Equal(3, UnityPlayer.Log.FindAll(l => l == "Interstitial shown").Count);
    }

    [Fact]
    public void OfflineGameEndsWithTheFixedOfflineData()
    {
        // With no network the log-in offers the offline game, which loads scene 3.
        UnityPlayer.Reachability = NetworkReachability.NotReachable;
        LoginController login = null;
        UnityPlayer.RegisterScene(0, () => login = Fill(new GameObject("LoginController").AddComponent<LoginController>()));
        UnityPlayer.RegisterScene(3, BuildGame);
        UnityPlayer.LoadScene(0);
        UnityPlayer.Frame();
        login.openOfflineGame();
        UnityPlayer.Frame();
        UnityPlayer.RunSeconds(5.3f);
        Assert.Equal("start", game.counterPanel.transform.GetChild(0).GetComponent<Text>().text);

        Shoot(true);   // a perfect shot: 4; the next ball is on fire
        Shoot(false);  // off the rim, on fire: 3
        Assert.Equal("7", game.scoreText.text);
        Shoot(true);
        Shoot(true);
        Assert.Equal("19", game.scoreText.text);
        Assert.Contains("Applause", UnityPlayer.Triggers(fan));
        // 125 seconds after the four shots runs the clock out.
        UnityPlayer.RunSeconds(125);

        Assert.True(ui.offlineEndPanel.activeSelf);
        Assert.Equal(new[] { "15", "19", "162", "4", "2", "0.7" }, EndTexts());
        Assert.Contains("Interstitial shown", UnityPlayer.Log);
    }

    [Fact]
    public void TimeInTheBackgroundIsTakenOffTheClock()
    {
        UnityPlayer.RegisterScene(3, BuildGame);
        UnityPlayer.LoadScene(3);
        // Focus is given at once, so the background counter has no earlier minimize to subtract.
        UnityPlayer.Focus(true);   // focus at the start, with no time in the background before it
        UnityPlayer.RunSeconds(7);
        Assert.Equal("01:28", game.timeText.text);

        UnityPlayer.Focus(false);
        UnityPlayer.RunSeconds(10);
        // The clock stands still while focus is away: after 10 simulated seconds it still reads
        // 01:28.
        Assert.Equal("01:28", game.timeText.text);
        // 40 seconds in the background, as the device's clock tells them.
        BackgroundCounter counter = game.GetComponent<BackgroundCounter>();
        // Sets the private minimize time 40 seconds back, since the counter measures the gap with
        // DateTime.Now and not the simulated clock.
        typeof(BackgroundCounter).GetField("lastMinimize", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(counter, DateTime.Now.AddSeconds(-40));
        UnityPlayer.Focus(true);
        UnityPlayer.Frame();
        // 01:28 is 88 seconds; 88 − 40 = 48, shown as 00:48.
        Assert.Equal("00:48", game.timeText.text);
    }
}
