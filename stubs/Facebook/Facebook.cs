// Stand-in for the Facebook SDK (not available here): login, graph calls for app requests, pictures and deletes, app requests to friends, over an in-memory graph with no network.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod { GET, POST, DELETE }

    public interface IResult
    {
        string Error { get; }
        string RawResult { get; }
        IDictionary<string, object> ResultDictionary { get; }
    }

    public interface IGraphResult : IResult
    {
        Texture2D Texture { get; }
    }

    public interface IAppRequestResult : IResult
    {
    }

    public interface ILoginResult : IResult
    {
    }

    internal class Result : IGraphResult, IAppRequestResult, ILoginResult
    {
        public string Error { get; set; }
        public string RawResult { get; set; }
        public IDictionary<string, object> ResultDictionary { get; set; } = new Dictionary<string, object>();
        public Texture2D Texture { get; set; }

        public static Result Fail(string error)
        {
            return new Result { Error = error, RawResult = "{\"error\":\"" + error + "\"}" };
        }
    }

    public class AccessToken
    {
        public AccessToken(string userId)
        {
            UserId = userId;
        }

        public static AccessToken CurrentAccessToken { get; internal set; }

        public string UserId { get; private set; }
    }

    public static class Utilities
    {
        public static bool TryGetValue<T>(this IDictionary<string, object> dictionary, string key, out T value)
        {
            object obj;
            if (dictionary != null && dictionary.TryGetValue(key, out obj) && obj is T)
            {
                value = (T)obj;
                return true;
            }

            value = default(T);
            return false;
        }
    }

    public sealed class FB
    {
        public static bool IsLoggedIn
        {
            get { return AccessToken.CurrentAccessToken != null; }
        }

        /// <summary>
        /// Unlike the SDK, this shows no dialog and only logs the permissions: it logs in at once
        /// as FacebookGraph.UserId and runs the callback before returning.
        /// </summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            Debug.Log("FB: login with " + string.Join(",", permissions ?? new string[0]));
            AccessToken.CurrentAccessToken = new AccessToken(FacebookGraph.UserId);
            Result result = new Result { RawResult = "{\"user_id\":\"" + FacebookGraph.UserId + "\"}" };

            if (callback != null)
            {
                callback(result);
            }
        }

        /// <summary>
        /// formData is ignored here, and the answer comes synchronously from FacebookGraph in
        /// memory instead of from a network call.
        /// </summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            Debug.Log("FB: " + method + " " + query);
            Result result = FacebookGraph.Answer(query, method);
            if (callback != null)
            {
                callback(result);
            }
        }

        /// <summary>
        /// Unlike the SDK, this shows no request dialog: each id in to goes straight into
        /// SentRequests with the same data and message, and the callback runs at once.
        /// </summary>
        public static void AppRequest(string message, IEnumerable<string> to = null, string data = "", FacebookDelegate<IAppRequestResult> callback = null)
        {
            Debug.Log("FB: app request '" + data + "' to " + string.Join(",", to ?? new string[0]));
            Result result;
            if (!IsLoggedIn)
            {
                result = Result.Fail("Not logged in");
            }
            else
            {
                var ids = new List<string>(to ?? new string[0]);
                foreach (var id in ids)
                {
                    FacebookGraph.SentRequests.Add(new FacebookGraph.Request { id = FacebookGraph.NewId(), fromId = FacebookGraph.UserId, fromName = FacebookGraph.UserName, toId = id, data = data, message = message });
                }

                result = new Result { RawResult = "{\"to\":\"" + string.Join(",", ids) + "\"}" };
            }

            if (callback != null)
            {
                callback(result);
            }
        }
    }

    /// <summary>
    /// The social graph as the host sets it: the local user, friends, the requests addressed to the user, and the requests the game sent.
    /// </summary>
    public static class FacebookGraph
    {
        public class Request
        {
            public string id;
            public string fromId;
            public string fromName;
            public string toId;
            public string data;
            public string message;
        }

        public static string UserId = "me";
        public static string UserName = "Player";
        public static readonly Dictionary<string, string> Friends = new Dictionary<string, string>();
        public static readonly List<Request> Requests = new List<Request>();
        public static readonly List<Request> SentRequests = new List<Request>();
        static int s_nextId = 1000;

        internal static string NewId()
        {
            return (s_nextId++).ToString();
        }

        public static void AddFriend(string id, string name)
        {
            Friends[id] = name;
        }

        /// <summary>
        /// A friend's request to the local user; a null field is left out of the graph answer, as a malformed entry would be.
        /// </summary>
        public static string AddFriendRequest(string fromId, string fromName, string data, string message)
        {
            if (fromId != null)
            {
                AddFriend(fromId, fromName);
            }

            var request = new Request { id = NewId(), fromId = fromId, fromName = fromName, toId = UserId, data = data, message = message };
            Requests.Add(request);
            return request.id;
        }

        public static void Reset()
        {
            AccessToken.CurrentAccessToken = null;
            Friends.Clear();
            Requests.Clear();
            SentRequests.Clear();
        }

        internal static Result Answer(string query, HttpMethod method)
        {
            if (!FB.IsLoggedIn)
            {
                return Result.Fail("Not logged in");
            }

            string[] parts = query.Trim('/').Split('/');
            if (method == HttpMethod.GET && parts.Length == 2 && parts[0] == "me" && parts[1] == "apprequests")
            {
                var list = new List<object>();
                foreach (var r in Requests)
                {
                    var entry = new Dictionary<string, object>();
                    Put(entry, "id", r.id);
                    Put(entry, "message", r.message);
                    Put(entry, "data", r.data);
                    var from = new Dictionary<string, object>();
                    Put(from, "id", r.fromId);
                    Put(from, "name", r.fromName);
                    entry["from"] = from;
                    list.Add(entry);
                }

                var result = new Result { RawResult = "{\"data\":[" + list.Count + " requests]}" };
                result.ResultDictionary["data"] = list;
                return result;
            }

            if (method == HttpMethod.GET && parts.Length == 2 && parts[0] == "me" && parts[1] == "friends")
            {
                var list = new List<object>();
                foreach (var f in Friends)
                {
                    list.Add(new Dictionary<string, object> { { "id", f.Key }, { "name", f.Value } });
                }

                var result = new Result { RawResult = "{\"data\":[" + list.Count + " friends]}" };
                result.ResultDictionary["data"] = list;
                return result;
            }

            // Any non-empty id yields a new blank 50 by 50 Texture2D instead of a downloaded
            // picture.
            if (method == HttpMethod.GET && parts.Length == 2 && parts[1] == "picture" && parts[0].Length > 0)
            {
                return new Result { RawResult = "picture of " + parts[0], Texture = new Texture2D(50, 50) { name = parts[0] + "_picture" } };
            }

            if (method == HttpMethod.DELETE && parts.Length == 1)
            {
                int removed = Requests.RemoveAll(r => r.id == parts[0]);
                return removed > 0 ? new Result { RawResult = "{\"success\":true}" } : Result.Fail("Unknown object " + parts[0]);
            }

            // Every graph path other than the four handled above fails here, where the real Graph
            // API answers many more.
            return Result.Fail("Unsupported request " + method + " " + query);
        }

        static void Put(Dictionary<string, object> dictionary, string key, string value)
        {
            if (value != null)
            {
                dictionary[key] = value;
            }
        }
    }
}
