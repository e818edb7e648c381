// Stand-in for the Facebook SDK for Unity (Facebook.Unity): signs in the account that the host
// sets with FB.SetTestUser, and answers the game's Graph calls from it; with none set, sign-in fails.
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate<in T>(T result) where T : IResult;

    public enum HttpMethod { GET, POST, DELETE }

    public interface IResult
    {
        string Error { get; }
        IDictionary<string, object> ResultDictionary { get; }
    }

    public interface ILoginResult : IResult { }

    public interface IGraphResult : IResult
    {
        Texture2D Texture { get; }
    }

    class Result : ILoginResult, IGraphResult
    {
        public string Error { get; set; }
        public IDictionary<string, object> ResultDictionary { get; set; }
        public Texture2D Texture { get; set; }
    }

    public static class FB
    {
        static string userId, userName;
        static Texture2D userPicture;

        public static bool IsLoggedIn { get; private set; }

        // Host: the account that the next sign-in signs in (null id: sign-in fails).
        public static void SetTestUser(string id, string name, Texture2D picture)
        {
            userId = id;
            userName = name;
            userPicture = picture;
        }

        public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity)
        {
            onInitComplete();
        }

        /// <summary>
        /// Permissions are ignored and the callback runs before this call returns; the SDK asks the
        /// user for the listed permissions and answers later.
        /// </summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            IsLoggedIn = userId != null;
            callback(new Result { Error = IsLoggedIn ? null : "login failed", ResultDictionary = new Dictionary<string, object>() });
        }

        public static void LogOut()
        {
            IsLoggedIn = false;
        }

        /// <summary>
        /// The method argument is ignored, and every query other than a picture gets the same id
        /// and names; the SDK sends the request to the Graph API.
        /// </summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback)
        {
            Result result = new Result { ResultDictionary = new Dictionary<string, object>() };
            if (!IsLoggedIn)
                result.Error = "not logged in";
            else if (query.StartsWith("/me/picture"))
                result.Texture = userPicture;
            else
            {
                result.ResultDictionary["id"] = userId;
                result.ResultDictionary["name"] = userName;
                result.ResultDictionary["first_name"] = userName.Split(' ')[0];
            }
            callback(result);
        }
    }
}
