// Stand-in for the Facebook SDK's FB facade (not the SDK): sign-in is not rebuilt. Init completes, nobody is ever
// logged in, and log-in, Graph API, app request and feed share calls answer through the caller's callback with a
// cancelled or failed result.
using System;
using System.Collections.Generic;

namespace Facebook.Unity
{
    public static class FB
    {
        public static string AppId { get { return string.Empty; } }
        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn { get { return false; } }

        public static void Init(Action onInitComplete) {
            IsInitialized = true;
            if (onInitComplete != null) onInitComplete();
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, Action<IResult> callback) {
            Answer(callback, FacebookResult.Cancel());
        }

        public static void LogOut() {
        }

        public static void API(string query, HttpMethod method, Action<IResult> callback, IDictionary<string, string> formData = null) {
            Answer(callback, FacebookResult.Fail("Not logged in: " + method + " " + query));
        }

        public static void AppRequest(string message, IEnumerable<string> to, IEnumerable<object> filters, IEnumerable<string> excludeIds,
                int? maxRecipients, string data, string title, Action<IResult> callback) {
            Answer(callback, FacebookResult.Cancel());
        }

        public static void FeedShare(string toId, Uri link, string linkName, string linkCaption, string linkDescription,
                Uri picture, string mediaSource, Action<IResult> callback) {
            Answer(callback, FacebookResult.Cancel());
        }

        private static void Answer(Action<IResult> callback, IResult result) {
            if (callback != null) callback(result);
        }
    }

    public enum HttpMethod
    {
        GET,
        POST,
    }

    public interface IResult
    {
        bool Cancelled { get; }
        string Error { get; }
        string RawResult { get; }
    }

    // The only answers the stand-in gives: cancelled by the user, or an error (whose raw text is the Graph-style error JSON).
    internal class FacebookResult : IResult
    {
        public bool Cancelled { get; private set; }
        public string Error { get; private set; }
        public string RawResult { get; private set; }

        internal static FacebookResult Cancel() {
            return new FacebookResult { Cancelled = true, RawResult = "{\"cancelled\":true}" };
        }

        internal static FacebookResult Fail(string error) {
            return new FacebookResult {
                Error = error,
                RawResult = "{\"error\":{\"message\":\"" + error.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"}}"
            };
        }
    }

    public class AccessToken
    {
        // Nobody is logged in, so there is no token.
        public static AccessToken CurrentAccessToken { get { return null; } }
        public string UserId { get; private set; }
    }
}
