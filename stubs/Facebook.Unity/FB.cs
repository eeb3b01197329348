// Stand-in for the Facebook SDK for Unity (namespace Facebook.Unity): the sign-in service is not
// rebuilt. Init succeeds at once, a login is a plain local sign-in of one local user, and FB.API
// answers the two Graph queries the game sends ("/me?fields=..." and "/<id>/picture...") from that
// local user. Callbacks run synchronously, inside the call.
// Settings: BELRITRA_FB_USER_ID (default 10000000000001), BELRITRA_FB_TOKEN (default: a random token
// per login), BELRITRA_FB_NAME (default "Local Player"; first word = first name, rest = last name).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod { GET, POST, DELETE }

    public interface IResult
    {
        string Error { get; }
        bool Cancelled { get; }
        IDictionary<string, object> ResultDictionary { get; }
    }

    public interface ILoginResult : IResult { }

    public interface IGraphResult : IResult
    {
        Texture2D Texture { get; }
    }

    public class AccessToken
    {
        internal AccessToken(string userId, string tokenString)
        {
            UserId = userId;
            TokenString = tokenString;
        }

        public string UserId { get; private set; }
        public string TokenString { get; private set; }

        /// <summary>The token of the signed-in user; null when nobody is signed in.</summary>
        public static AccessToken CurrentAccessToken { get; internal set; }
    }

    internal sealed class LocalResult : ILoginResult, IGraphResult
    {
        public string Error { get; set; }
        public bool Cancelled { get; set; }
        public IDictionary<string, object> ResultDictionary { get; set; } = new Dictionary<string, object>();
        public Texture2D Texture { get; set; }
    }

    public static class FB
    {
        public const string LocalUserId = "10000000000001";
        public const string LocalUserName = "Local Player";

        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn
        {
            get { return AccessToken.CurrentAccessToken != null; }
        }

        public static string GraphApiVersion
        {
            get { return "local stand-in"; }
        }

        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            IsInitialized = true;
            if (onInitComplete != null)
                onInitComplete();
        }

        public static void ActivateApp()
        {
        }

        /// <summary>Signs the local user in (no dialog, no network) and reports success.</summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            var token = StandInAndroid.Setting("BELRITRA_FB_TOKEN", null) ?? Guid.NewGuid().ToString("N") + Guid.NewGuid().ToString("N");
            AccessToken.CurrentAccessToken = new AccessToken(StandInAndroid.Setting("BELRITRA_FB_USER_ID", LocalUserId), token);
            if (callback != null)
                callback(new LocalResult());
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
        }

        /// <summary>
        /// Answers "/me?fields=..." with id, name, first_name and last_name of the local user, and
        /// "/&lt;id&gt;/picture..." with a blank texture; anything else gets an error.
        /// </summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            var result = new LocalResult();
            var path = (query ?? string.Empty).Split('?')[0].Trim('/');
            if (path == "me")
            {
                if (IsLoggedIn)
                {
                    var name = StandInAndroid.Setting("BELRITRA_FB_NAME", LocalUserName).Trim();
                    int space = name.IndexOf(' ');
                    result.ResultDictionary["id"] = AccessToken.CurrentAccessToken.UserId;
                    result.ResultDictionary["name"] = name;
                    result.ResultDictionary["first_name"] = space < 0 ? name : name.Substring(0, space);
                    result.ResultDictionary["last_name"] = space < 0 ? string.Empty : name.Substring(space + 1).Trim();
                }
                else
                {
                    result.Error = "No user is signed in";
                }
            }
            else if (path.EndsWith("/picture", StringComparison.Ordinal))
            {
                result.Texture = new Texture2D(100, 100);
            }
            else
            {
                result.Error = "The local sign-in stand-in does not answer '" + query + "'";
            }

            if (callback != null)
                callback(result);
        }
    }
}
