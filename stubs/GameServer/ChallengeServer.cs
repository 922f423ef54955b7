// Stand-in for the game's challenge server (not available here): in-memory, set by the host.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace GameServer
{
    public class ChallengeScore
    {
        public string playerId;
        public string name;
        public int score;
    }

    /// <summary>
    /// One timed challenge at a time, on simulated time. Its scores stay after it ends, for the
    /// rewards, until the next one starts. Offline makes every request fail.
    /// </summary>
    public static class ChallengeServer
    {
        private static readonly List<ChallengeScore> s_scores = new List<ChallengeScore>();
        private static float s_endTime;

        public static bool Offline { get; set; }
        public static string ActiveBlurbId { get; private set; }

        /// <summary>
        /// Null when no challenge is on; zero once its time is up.
        /// </summary>
        public static TimeSpan? TimeRemaining
        {
            get
            {
                if (ActiveBlurbId == null)
                {
                    return null;
                }
                return TimeSpan.FromSeconds(Math.Max(0f, s_endTime - Time.realtimeSinceStartup));
            }
        }

        public static void Start(string blurbId, float minutes)
        {
            ActiveBlurbId = blurbId;
            s_endTime = Time.realtimeSinceStartup + minutes * 60f;
            s_scores.Clear();
        }

        public static void End()
        {
            ActiveBlurbId = null;
            s_endTime = Time.realtimeSinceStartup;
        }

        public static void AddScore(string playerId, string name, int score)
        {
            s_scores.RemoveAll(s => s.playerId == playerId);
            s_scores.Add(new ChallengeScore { playerId = playerId, name = name, score = score });
        }

        public static bool RewardDue(string playerId)
        {
            bool ended = ActiveBlurbId == null || s_endTime <= Time.realtimeSinceStartup;
            return ended && s_scores.Exists(s => s.playerId == playerId);
        }

        /// <summary>
        /// Answers on the next frame, through a coroutine of the runner: the scores, best first, or
        /// the failure when offline.
        /// </summary>
        public static void GetScores(MonoBehaviour runner, Action<List<ChallengeScore>> ok, Action<string> fail)
        {
            runner.StartCoroutine(Answer(ok, fail));
        }

        private static IEnumerator Answer(Action<List<ChallengeScore>> ok, Action<string> fail)
        {
            yield return null;
            if (Offline)
            {
                fail("server unreachable");
                yield break;
            }
            List<ChallengeScore> scores = new List<ChallengeScore>(s_scores);
            scores.Sort((a, b) => b.score.CompareTo(a.score));
            ok(scores);
        }
    }
}
