// Stand-in for Google Play Games (GooglePlayGames, GooglePlayGames.BasicApi): the platform's sign-in.
// It signs in the player that the host sets with PlayGamesPlatform.SetTestUser; with none set,
// sign-in fails. Achievements reported for the signed-in player are kept.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames.BasicApi;

namespace GooglePlayGames.BasicApi
{
    public class PlayGamesClientConfiguration
    {
        public class Builder
        {
            public PlayGamesClientConfiguration Build() { return new PlayGamesClientConfiguration(); }
        }
    }
}

namespace GooglePlayGames
{
    public class PlayGamesLocalUser : ILocalUser
    {
        internal string testId, testName;
        internal Texture2D testImage;

        public bool authenticated { get; internal set; }
        public string id { get { return authenticated ? testId : string.Empty; } }
        public string userName { get { return authenticated ? testName : string.Empty; } }
        public Texture2D image { get { return authenticated ? testImage : null; } }

        public void Authenticate(Action<bool> callback)
        {
            authenticated = testId != null;
            callback(authenticated);
        }
    }

    public class PlayGamesPlatform : ISocialPlatform
    {
        public static PlayGamesPlatform Instance { get; private set; } = new PlayGamesPlatform();

        PlayGamesLocalUser user = new PlayGamesLocalUser();

        // The progress reported for each achievement, by player id and achievement id.
        public readonly Dictionary<string, double> Achievements = new Dictionary<string, double>();

        public ILocalUser localUser { get { return user; } }

        // Host: the player that the next sign-in signs in (null id: sign-in fails).
        public static void SetTestUser(string id, string name, Texture2D picture)
        {
            Instance = new PlayGamesPlatform();
            Instance.user.testId = id;
            Instance.user.testName = name;
            Instance.user.testImage = picture;
        }

        public static void InitializeInstance(PlayGamesClientConfiguration configuration) { }

        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            if (user.authenticated)
                Achievements[user.id + ":" + achievementID] = progress;
            callback(user.authenticated);
        }
    }
}
