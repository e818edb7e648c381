using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using GameServer;
using Microsoft.AspNetCore.Builder;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Base of every test: an empty world; the server stand-in on a free loopback port when the test asks.
public abstract class GameTest : IDisposable
{
    /// <summary>
    /// One client serves every test's posts; Post waits on its replies synchronously.
    /// </summary>
    static readonly HttpClient http = new HttpClient();
    protected WebApplication server;

    /// <summary>
    /// Each test starts from an emptied world, with texts in English so that assertions such as
    /// "start" or "league apply was sent" hold.
    /// </summary>
    protected GameTest()
    {
        UnityPlayer.Reset();
        Localization.lang = SystemLanguage.English;
    }

    public virtual void Dispose()
    {
        // Only a test that called StartServer has a server to stop.
        if (server != null)
            server.StopAsync().Wait();
    }

    protected ServerState StartServer()
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        string address = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/";
        listener.Stop();
        server = GameServerHost.Start(address);
        // The game's URLs, and Post through URLData.GetURL, now lead to this server.
        URLData.serverAddress = address;
        return GameServerHost.StateOf(server);
    }

    // The test as another player's game: posts the fields (name, value, name, value…) to URL n.
    internal static string Post(int url, params object[] fields)
    {
        List<KeyValuePair<string, string>> form = new List<KeyValuePair<string, string>>();
        // Fields come in name/value pairs, so an odd count throws at fields[i + 1]. Names must be
        // strings; values go through ToString(), so 1 is sent as "1".
        for (int i = 0; i < fields.Length; i += 2)
            form.Add(new KeyValuePair<string, string>((string)fields[i], fields[i + 1].ToString()));
        // The reply is trimmed so that tests can compare it exactly, e.g. with "done!".
        return http.PostAsync(URLData.GetURL(url), new FormUrlEncodedContent(form)).Result.Content.ReadAsStringAsync().Result.Trim();
    }

    // A blank placeholder, inactive as most panels and texts are until the game shows them; two children for the
    // scripts that read transform.GetChild(0 or 1).
    internal static GameObject Blank(string name, bool withChildren = true)
    {
        GameObject g = new GameObject(name);
        g.AddComponent<Image>();
        g.AddComponent<Text>();
        g.AddComponent<Button>();
        g.AddComponent<Animator>();
        g.AddComponent<AudioSource>();
        // The children are made without children of their own, so the recursion stops one level
        // down.
        if (withChildren)
            for (int i = 0; i < 2; i++)
                Blank(name + i, false).transform.SetParent(g.transform);
        g.SetActive(false);
        return g;
    }

    // Fills a behaviour's unset public fields with blank placeholders (null arrays become empty), so that a test
    // builds by hand only what its job reads back; the game's own behaviours are left for the test to wire.
    internal static T Fill<T>(T behaviour) where T : MonoBehaviour
    {
        foreach (FieldInfo f in behaviour.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            // This skips fields already set, and fields whose type is neither an array nor from
            // GameObject's assembly. Because && binds before ||, an array that is already set is
            // kept too.
            if (f.GetValue(behaviour) != null || f.FieldType.Assembly != typeof(GameObject).Assembly && !f.FieldType.IsArray)
                continue;
            Type t = f.FieldType;
            if (t.IsArray)
                f.SetValue(behaviour, Array.CreateInstance(t.GetElementType(), 0));
            else if (t == typeof(GameObject))
                f.SetValue(behaviour, Blank(f.Name));
            else if (typeof(Component).IsAssignableFrom(t))
            {
                // Blank already carries Image, Text, Button, Animator and AudioSource; any other
                // component type is added. Field types not listed here stay null.
                GameObject g = Blank(f.Name);
                g.SetActive(true);
                f.SetValue(behaviour, g.GetComponent(t) ?? g.AddComponent(t));
            }
            else if (t == typeof(Sprite))
                f.SetValue(behaviour, Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f)));
            else if (t == typeof(Texture) || t == typeof(Texture2D))
                f.SetValue(behaviour, new Texture2D(1, 1));
            else if (t == typeof(Material) || t == typeof(AudioClip))
                f.SetValue(behaviour, Activator.CreateInstance(t));
        }
        return behaviour;
    }
}
