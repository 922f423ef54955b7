/*
 * Wraps Facebook SDK calls for login, friend ids, app requests, deleting requests and profile
 * pictures, and passes results to optional callbacks. Sending hearts records, for each friend,
 * when this run last sent one. CanSendLifeToFriend allows another only after 24 hours by the
 * engine's clock since start. A successful login is announced through LoginSuccessEvent.
 */
using System;
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;

namespace QuameVio.Lannodex
{
    /// <summary>
    /// The game's side of Facebook: login, app requests used as hearts, and profile pictures.
    /// </summary>
    public class FbService
    {
        // The names are the request payloads.
        public enum MessageType
        {
            SentLife,
            RequestLife
        }

        public static FbService instance = new FbService();

        static readonly TimeSpan LifeSendInterval = TimeSpan.FromHours(24);

        /// <summary>
        /// Maps each friend id to the realtimeSinceStartup of the last successful send. It lives
        /// only in memory, so a restart clears it.
        /// </summary>
        readonly Dictionary<string, float> m_lifeSentTimes = new Dictionary<string, float>();

        public event Action LoginSuccessEvent;

        public bool IsLoggedIn
        {
            get { return FB.IsLoggedIn; }
        }

        public void Login(string[] permissions)
        {
            FB.LogInWithReadPermissions(permissions, HandleLoginResult);
        }

        public void GetAppRequests(Action<IGraphResult> callback)
        {
            // The raw graph result is passed on without checks.
            FB.API("/me/apprequests", HttpMethod.GET, result => Dispatch(callback, result));
        }

        public void GetFriendIds(Action<List<string>> callback)
        {
            FB.API("/me/friends", HttpMethod.GET, result =>
            {
                var ids = new List<string>();
                List<object> friends;
                // On an error or missing data, the callback still runs with an empty list; entries
                // without an id are skipped.
                if (string.IsNullOrEmpty(result.Error) && Utilities.TryGetValue(result.ResultDictionary, "data", out friends))
                {
                    foreach (var friend in friends)
                    {
                        string id;
                        if (Utilities.TryGetValue(friend as Dictionary<string, object>, "id", out id))
                        {
                            ids.Add(id);
                        }
                    }
                }

                callback(ids);
            });
        }

        public void DeleteMessageId(string messageId, Action<IGraphResult> callback)
        {
            FB.API("/" + messageId, HttpMethod.DELETE, result => Dispatch(callback, result));
        }

        public void SendHeartsToListOfFriends(List<string> friendUserIds, Action<IAppRequestResult> callback)
        {
            // The request data is the enum name "SentLife".
            FB.AppRequest("Here is a heart for you!", friendUserIds, MessageType.SentLife.ToString(), result =>
            {
                if (string.IsNullOrEmpty(result.Error))
                {
                    // Only a successful request stamps each friend and logs one analytics event
                    // per friend; the callback runs either way.
                    foreach (var id in friendUserIds)
                    {
                        m_lifeSentTimes[id] = Time.realtimeSinceStartup;
                        Sony.Analytics.Lives_Event(LifeEffector.SENT);
                    }
                }

                Dispatch(callback, result);
            });
        }

        public bool CanSendLifeToFriend(string friendUserId)
        {
            float sentAt;
            if (!IsLoggedIn || string.IsNullOrEmpty(friendUserId))
            {
                return false;
            }

            // Allowed if no heart was ever sent, or if at least 86,400 seconds have passed: a
            // heart sent at 100 s is allowed again from 86,500 s.
            return !m_lifeSentTimes.TryGetValue(friendUserId, out sentAt)
                || Time.realtimeSinceStartup - sentAt >= LifeSendInterval.TotalSeconds;
        }

        public void GetProfilePicture(string userId, Action<string, Texture2D> callback)
        {
            FB.API("/" + userId + "/picture", HttpMethod.GET, result =>
            {
                if (!string.IsNullOrEmpty(result.Error))
                {
                    // The callback still runs after an error, with whatever texture the result
                    // holds.
                    LogIt.Warn(this, "No picture for " + userId + ": " + result.Error);
                }

                if (callback != null)
                {
                    callback(userId, result.Texture);
                }
            });
        }

        void HandleLoginResult(ILoginResult result)
        {
            // A failure is either an error or the SDK still not being logged in; no event fires
            // then.
            if (!string.IsNullOrEmpty(result.Error) || !FB.IsLoggedIn)
            {
                LogIt.Warn(this, "Login failed: " + result.Error);
                return;
            }

            if (LoginSuccessEvent != null)
            {
                LoginSuccessEvent();
            }
        }

        static void Dispatch<T>(Action<T> callback, T result)
        {
            // Callbacks may be null, and Dispatch then drops the result.
            if (callback != null)
            {
                callback(result);
            }
        }
    }
}
