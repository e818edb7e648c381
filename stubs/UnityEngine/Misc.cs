// Stand-in for the Unity engine: Application, scenes, Debug, PlayerPrefs, Random, Screen, Input, Camera, physics, audio, animation, Social, attributes.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public enum SystemLanguage { Arabic, Chinese, English, French, German, Italian, Japanese, Korean, Portuguese, Russian, Spanish, Turkish, Unknown }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum ApplicationInstallMode { Unknown, Store, DeveloperBuild, Adhoc, Enterprise, Editor }
    public enum KeyCode { None = 0, Escape = 27, Mouse0 = 323, Mouse1, Mouse2 }

    public static class Application
    {
        public static int loadedLevel => UnityPlayer.loadedLevel;
        public static void LoadLevel(int index) => UnityPlayer.pendingLoad = index;
        public static SystemLanguage systemLanguage => UnityPlayer.Language;
        /// <summary>
        /// A fixed value, whereas Unity returns the version set in the player settings.
        /// </summary>
        public static string version => "1.0";
        /// <summary>Never Store: the stand-in is not a store install.</summary>
        public static ApplicationInstallMode installMode => ApplicationInstallMode.DeveloperBuild;
        public static NetworkReachability internetReachability => UnityPlayer.Reachability;
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>
        /// Only records and logs the URL; nothing is opened.
        /// </summary>
        public static void OpenURL(string url) { UnityPlayer.LastOpenedURL = url; Debug.Log("OpenURL: " + url); }
        /// <summary>
        /// Only sets the flag that ends Program's frame loop, after the current frame finishes.
        /// </summary>
        public static void Quit() => UnityPlayer.QuitRequested = true;

        internal static SystemLanguage LanguageOf(CultureInfo c) => c.TwoLetterISOLanguageName switch
        {
            "tr" => SystemLanguage.Turkish, "en" => SystemLanguage.English, "de" => SystemLanguage.German,
            "fr" => SystemLanguage.French, "es" => SystemLanguage.Spanish, "it" => SystemLanguage.Italian,
            "pt" => SystemLanguage.Portuguese, "ru" => SystemLanguage.Russian, "ar" => SystemLanguage.Arabic,
            "zh" => SystemLanguage.Chinese, "ja" => SystemLanguage.Japanese, "ko" => SystemLanguage.Korean,
            "iv" => SystemLanguage.English, _ => SystemLanguage.Unknown
        };
    }

    public static class Debug
    {
        static void Write(string line) { UnityPlayer.Log.Add(line); Console.WriteLine(line); }
        public static void Log(object message) => Write(message?.ToString() ?? "Null");
        public static void LogError(object message) => Write("Error: " + message);
        public static void LogException(Exception exception) => Write("Exception: " + exception);
    }

    public static class PlayerPrefs
    {
        static T Get<T>(string key, T def) => UnityPlayer.prefs.TryGetValue(key, out var v) && v is T t ? t : def;
        public static int GetInt(string key, int defaultValue = 0) => Get(key, defaultValue);
        public static float GetFloat(string key, float defaultValue = 0f) => Get(key, defaultValue);
        public static string GetString(string key, string defaultValue = "") => Get(key, defaultValue);
        public static void SetInt(string key, int value) => UnityPlayer.prefs[key] = value;
        public static void SetFloat(string key, float value) => UnityPlayer.prefs[key] = value;
        public static void SetString(string key, string value) => UnityPlayer.prefs[key] = value;
        public static bool HasKey(string key) => UnityPlayer.prefs.ContainsKey(key);
        public static void DeleteKey(string key) => UnityPlayer.prefs.Remove(key);
        /// <summary>
        /// Does nothing: prefs live only in memory for the run, whereas Unity writes them to disk.
        /// </summary>
        public static void Save() { }
    }

    public static class Random
    {
        public static int Range(int min, int max) => min >= max ? min : UnityPlayer.random.Next(min, max);
        /// <summary>
        /// Never returns max, since NextDouble stays below 1, whereas Unity's float Range can
        /// return max.
        /// </summary>
        public static float Range(float min, float max) => min + (float)UnityPlayer.random.NextDouble() * (max - min);
    }

    public static class Screen
    {
        public static int width => UnityPlayer.ScreenWidth;
        public static int height => UnityPlayer.ScreenHeight;
    }

    public static class Input
    {
        public static Vector3 mousePosition => UnityPlayer.MousePosition;
        public static bool GetKeyDown(KeyCode key) => UnityPlayer.keysDown.Contains(key);
        public static bool GetKeyUp(KeyCode key) => UnityPlayer.keysUp.Contains(key);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);
    }

    public class Camera : Behaviour
    {
        const float orthographicSize = 5f;
        /// <summary>The enabled camera on an active object tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                foreach (var g in UnityPlayer.InScene())
                    if (g.tag == "MainCamera" && g.GetComponent<Camera>() is Camera c && c.enabled) return c;
                return null;
            }
        }
        /// <summary>A plain linear mapping: screen centre to the camera's position, half the screen height to orthographicSize.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            // Camera rotation and projection settings are ignored, unlike Unity. For example, on a
            // 1920x1080 screen the point (1920, 540) lies 960 × 5/540 ≈ 8.9 units right of the
            // camera.
            float half = Screen.height / 2f, k = orthographicSize / half;
            var c = transform.position;
            return new Vector3(c.x + (p.x - Screen.width / 2f) * k, c.y + (p.y - half) * k, c.z + p.z);
        }
    }

    /// <summary>Physics is not simulated: forces and torques are recorded, a force is taken as an impulse on the velocity.</summary>
    public class Rigidbody : Component
    {
        internal readonly List<Vector3> forces = new List<Vector3>(), torques = new List<Vector3>();
        public Vector3 velocity;
        public bool isKinematic;
        public void AddForce(Vector3 force) { forces.Add(force); velocity += force; }
        public void AddTorque(Vector3 torque) => torques.Add(torque);
    }

    public class Rigidbody2D : Component
    {
        internal readonly List<float> torques = new List<float>();
        public float angularDrag;
        /// <summary>
        /// Torque is only recorded; no rotation follows.
        /// </summary>
        public void AddTorque(float torque) => torques.Add(torque);
    }

    public class Collider : Component { }
    public class SphereCollider : Collider { }
    /// <summary>What OnCollisionEnter receives; the host makes one to play physics' part.</summary>
    public class Collision
    {
        public Collision(Collider collider) { this.collider = collider; }
        public Collider collider { get; }
        public GameObject gameObject => collider.gameObject;
    }

    public struct ClothSphereColliderPair
    {
        public SphereCollider first, second;
        public ClothSphereColliderPair(SphereCollider a) { first = a; second = null; }
    }
    public class Cloth : Component { public ClothSphereColliderPair[] sphereColliders = new ClothSphereColliderPair[0]; }

    public class Material : Object
    {
        public Color color = Color.white;
        public Texture mainTexture;
    }

    public class Renderer : Component
    {
        public Material material = new Material();
        public bool enabled = true;
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f, time;
        public bool isPlaying { get; private set; }
        internal readonly List<AudioClip> oneShots = new List<AudioClip>();
        /// <summary>
        /// isPlaying stays true until Stop, because no clip is advanced; in Unity it turns false
        /// when a non-looping clip ends.
        /// </summary>
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
        public void PlayOneShot(AudioClip clip) => oneShots.Add(clip);
    }

    public class Animator : Behaviour
    {
        internal readonly List<string> triggers = new List<string>();
        /// <summary>
        /// Triggers are only recorded; no animator state changes.
        /// </summary>
        public void SetTrigger(string name) => triggers.Add(name);
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute { public readonly string header; public HeaderAttribute(string header) { this.header = header; } }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class SpaceAttribute : Attribute { public readonly float height; public SpaceAttribute() { height = 8; } public SpaceAttribute(float height) { this.height = height; } }
    public class SerializeField : Attribute { }

    /// <summary>The platform's sign-in. A plug-in (Google Play Games) sets Active to its platform; the default one signs no one in.</summary>
    public static class Social
    {
        public static ISocialPlatform Active { get; set; } = new NoSocialPlatform();
        public static ILocalUser localUser => Active.localUser;
        public static void ReportProgress(string achievementID, double progress, Action<bool> callback) => Active.ReportProgress(achievementID, progress, callback);
    }

    class NoSocialPlatform : ISocialPlatform, ILocalUser
    {
        public ILocalUser localUser => this;
        public void ReportProgress(string achievementID, double progress, Action<bool> callback) => callback?.Invoke(false);
        public void Authenticate(Action<bool> callback) => callback?.Invoke(false);
        public bool authenticated => false;
        public string userName => "";
        public string id => "";
        public Texture2D image => null;
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile { string userName { get; } string id { get; } Texture2D image { get; } }
    public interface ILocalUser : IUserProfile { void Authenticate(Action<bool> callback); bool authenticated { get; } }
    public interface ISocialPlatform { ILocalUser localUser { get; } void ReportProgress(string achievementID, double progress, Action<bool> callback); }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(int sceneBuildIndex) => UnityPlayer.pendingLoad = sceneBuildIndex;
    }
}
