// Stands in for the Facebook SDK (Facebook.Unity): sign-in as the test user named by FB_TEST_USER (default "fbuser1"; "cancel": the user cancels);
// the user's picture is FB_PICTURE_URL + "fbpic-<user>.png" (default the servers stand-in's files).
using System;
using System.Collections.Generic;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void FacebookDelegate<T>(T result) where T : IResult;
    public enum HttpMethod { GET }

    public interface IResult
    {
        string Error { get; }
        bool Cancelled { get; }
        IDictionary<string, object> ResultDictionary { get; }
    }

    public interface ILoginResult : IResult { AccessToken AccessToken { get; } }
    public interface IGraphResult : IResult { }
    public interface IAppLinkResult : IResult { }

    class Result : ILoginResult, IGraphResult, IAppLinkResult
    {
        public string Error { get; set; }
        public bool Cancelled { get; set; }
        public IDictionary<string, object> ResultDictionary { get; set; } = new Dictionary<string, object>();
        public AccessToken AccessToken { get; set; }
    }

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; internal set; }
        public string TokenString { get; private set; }
        public string UserId { get; private set; }

        internal AccessToken(string tokenString, string userId)
        {
            TokenString = tokenString;
            UserId = userId;
        }

        public override string ToString() { return "{TokenString: " + TokenString + ", UserId: " + UserId + "}"; }
    }

    public static class FB
    {
        public static bool IsInitialized { get; private set; }

        static string User { get { return Environment.GetEnvironmentVariable("FB_TEST_USER") ?? "fbuser1"; } }
        static string PictureUrl { get { return Environment.GetEnvironmentVariable("FB_PICTURE_URL") ?? "http://127.0.0.1:18080/files/"; } }

        public static void Init(InitDelegate onInitComplete = null)
        {
            IsInitialized = true;
            onInitComplete?.Invoke();
        }

        /// <summary>
        /// permissions are ignored and no sign-in dialog appears: each call signs in at once as the
        /// test user, or reports a cancel.
        /// </summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            if (User == "cancel")
            {
                callback?.Invoke(new Result { Cancelled = true });
                return;
            }
            AccessToken.CurrentAccessToken = new AccessToken("fbtoken-" + User, User);
            callback?.Invoke(new Result { AccessToken = AccessToken.CurrentAccessToken });
        }

        public static void LogOut() { AccessToken.CurrentAccessToken = null; }

        // Only "me" is known: id, name and picture.data.url (under FB_PICTURE_URL) of the signed-in user.
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            // method, formData and any fields after "me" are ignored, so the same three fields
            // come back whatever is asked, unlike the Graph API; name holds the user id, not a
            // display name.
            Result r = new Result();
            AccessToken token = AccessToken.CurrentAccessToken;
            if (token == null) r.Error = "not logged in";
            else if (!query.StartsWith("me")) r.Error = "unknown graph path: " + query;
            else
            {
                r.ResultDictionary["id"] = token.UserId;
                r.ResultDictionary["name"] = token.UserId;
                r.ResultDictionary["picture"] = new Dictionary<string, object> { { "data", new Dictionary<string, object> { { "url", PictureUrl + "fbpic-" + token.UserId + ".png" } } } };
            }
            callback?.Invoke(r);
        }

        public static class Mobile
        {
            public static void FetchDeferredAppLinkData(FacebookDelegate<IAppLinkResult> callback = null)
            {
                callback?.Invoke(new Result());
            }
        }
    }
}
