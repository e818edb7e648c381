using UnityEngine;
using UnityEngine.UI;

// Scene 0 as its file holds it: the login and the main menu with their controllers, tagged as the game finds
// them; art and panels are blank placeholders. A test reads the controllers back from the fields below.
public class MainMenuScene
{
    public GameObject camera;
    public MainMenuController menu;
    public LoginController login;
    public AudioController audio;
    public FBScript facebook;
    public PlayGameController playGames;
    public AvatarController avatars;
    public NotificationController notifications;
    public LobbyData lobby;
    public OnlinePanelController online;
    public GetValues getValues;
    public SetValues setValues;
    public DailyRewardSystem wheel;
    public RewardAds rewardAds;
    public IAPManager iap;
    public LeagueController league;
    public GameObject allDataPrefab;

    /// <summary>
    /// Each controller object also carries an AudioSource and an Animator. The tag is set only when
    /// one is given, so objects made without a tag cannot be found by FindGameObjectWithTag.
    /// </summary>
    static T Make<T>(string name, string tag = null) where T : MonoBehaviour
    {
        GameObject g = new GameObject(name);
        if (tag != null)
            g.tag = tag;
        g.AddComponent<AudioSource>();
        g.AddComponent<Animator>();
        return g.AddComponent<T>();
    }

    public static GameObject Sound(string name)
    {
        // The object is made a prefab before the AudioSource is added, so the source belongs to
        // the prefab that the AudioController's package holds.
        GameObject g = UnityPlayer.MakePrefab(new GameObject(name));
        g.AddComponent<AudioSource>();
        return g;
    }

    /// <summary>
    /// Each sprite gets its own 1×1 texture, with the pivot at its centre.
    /// </summary>
    static Sprite[] Sprites(int count)
    {
        Sprite[] sprites = new Sprite[count];
        for (int i = 0; i < count; i++)
            sprites[i] = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
        return sprites;
    }

    // Builds the scene into the current world; register it with UnityPlayer.RegisterScene(0, …) to rebuild it on each load.
    public MainMenuScene Build()
    {
        camera = new GameObject("Main Camera");
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        camera.AddComponent<AudioSource>();
        // MainMenuController, GetValues and SetValues share the camera's GameObject rather than
        // having objects of their own.
        menu = camera.AddComponent<MainMenuController>();
        getValues = camera.AddComponent<GetValues>();
        setValues = camera.AddComponent<SetValues>();

        audio = Make<AudioController>("AudioController", "AudioController");
        // Eight sound prefabs and six clips.
        audio.AudioPackage = new GameObject[8];
        for (int i = 0; i < 8; i++)
            audio.AudioPackage[i] = Sound("sound" + i);
        audio.soundClips = new AudioClip[] { new AudioClip(), new AudioClip(), new AudioClip(), new AudioClip(), new AudioClip(), new AudioClip() };

        // AllData exists only as a prefab, with no instance in the scene. LogIn looks it up by the
        // "AllData" tag afterwards, so the tag must stay on the prefab.
        allDataPrefab = UnityPlayer.MakePrefab(new GameObject("AllData"));
        allDataPrefab.tag = "AllData";
        allDataPrefab.AddComponent<AllData>();

        login = Make<LoginController>("LoginController");
        facebook = Make<FBScript>("FBController", "FBController");
        playGames = Make<PlayGameController>("PlayGameController");
        avatars = Make<AvatarController>("AvatarController", "AvatarController");
        avatars.avatars = Sprites(8);
        avatars.leagueEmblems = Sprites(8);
        notifications = Make<NotificationController>("NotificationController", "NotificationController");
        lobby = Make<LobbyData>("OController", "OController");
        online = Make<OnlinePanelController>("OPanel", "OPanel");
        wheel = Make<DailyRewardSystem>("DailyRewardSystem");
        rewardAds = Make<RewardAds>("RewardAds");
        iap = Make<IAPManager>("IAPManager");
        league = Make<LeagueController>("LeagueController");

        login.allDataPrefab = allDataPrefab;
        login.fbController = facebook;
        facebook.lController = login;
        facebook.pgController = playGames;
        playGames.fbController = facebook;
        playGames.lController = login;
        menu.rewardAds = rewardAds;
        menu.DRSystem = wheel;
        iap.mainController = menu;
        // This is a chained assignment, so all three fields point at the one OPanel object.
        menu.onlinePanel = getValues.onlinePanel = setValues.onlinePanel = online.gameObject;
        menu.DailyRewardSystem = wheel.gameObject;
        // Both fields get the same object, as in the next two lines.
        notifications.AvatarControllerObject = online.AvatarControllerObject = avatars.gameObject;
        notifications.ONController = online.ONController = lobby.gameObject;
        notifications.mController = league.mController = menu;
        notifications.oController = league.oController = online;
        league.nController = notifications;
        league.aController = audio;
        league.avatarController = avatars;

        menu.ballImages = new GameObject[6];
        for (int i = 0; i < 6; i++)
        {
            menu.ballImages[i] = GameTest.Blank("ball" + i);
            BallShop ball = menu.ballImages[i].AddComponent<BallShop>();
            // ballPrice is non-public, so it is set by reflection. Ball i costs i × 1000: ball 0
            // is free and ball 5 costs 5000.
            typeof(BallShop).GetField("ballPrice", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(ball, i * 1000);
        }
        menu.statObjects = new GameObject[3];
        for (int i = 0; i < 3; i++)
            menu.statObjects[i] = GameTest.Fill(GameTest.Blank("stat" + i).AddComponent<StatShop>()).gameObject;
        menu.energyPanelButtons = new Button[] { GameTest.Blank("fill").GetComponent<Button>(), GameTest.Blank("one").GetComponent<Button>(), GameTest.Blank("video").GetComponent<Button>() };

        // Every controller goes through Fill only after the wiring above has been set.
        foreach (MonoBehaviour b in new MonoBehaviour[] { menu, login, audio, facebook, playGames, avatars, notifications, lobby, online, getValues, setValues, wheel, rewardAds, iap, league })
            GameTest.Fill(b);
        return this;
    }

    // Registers the account on the server (URL 3 S1) and logs in through the login panel, as a player of this
    // device does; returns the AllData that the login made, with the main menu's data loaded.
    public AllData LogIn(string username, string password = "secret1")
    {
        UnityPlayer.Frame();
        // The account is registered directly on the server first. The login panel below then only
        // has to log in.
        GameTest.Post(3, "Selecter", 1, "Username", username, "Password", Rijndael.Encrypt(password));
        // The username is stored in PlayerPrefs before the login handlers run.
        PlayerPrefs.SetString("Username", username);
        login.Login_UsernameHandler(username);
        login.Login_PasswordHandler(password);
        login.LoginFunc();
        // Half a second of play lets the login's requests finish before the AllData instance is
        // looked up by tag.
        UnityPlayer.RunSeconds(0.5f);
        return GameObject.FindGameObjectWithTag("AllData").GetComponent<AllData>();
    }
}
