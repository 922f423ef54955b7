/*
 * Clears the old rows and asks ChallengeServer for scores. On success it adds one Text row per
 * score under m_rowParent, marks the current player's row, and PlayerScoresRetrievedEvent reports
 * true. After a failure the event reports false.
 */
using System;
using System.Collections.Generic;
using GameServer;
using UnityEngine;
using UnityEngine.UI;

namespace QuameVio.Lannodex
{
    /// <summary>
    /// The challenge's scores, fetched from the server and shown one Text row each, best first.
    /// </summary>
    public class HeftysChallengeLeaderboard : MonoBehaviour
    {
        [SerializeField] private Transform m_rowParent;

        private string m_currentPlayerId;

        public event Action<bool> PlayerScoresRetrievedEvent;

        /// <summary>
        /// The answer comes on a later frame, so a listener added right after this call hears it.
        /// </summary>
        public void InitializeLeaderboard(string currentPlayerId)
        {
            m_currentPlayerId = currentPlayerId;
            // Children are gathered first and then destroyed; Destroy takes effect at the end of
            // the frame, so old rows may still be present during this frame.
            List<GameObject> oldRows = new List<GameObject>();
            foreach (Transform row in m_rowParent)
            {
                oldRows.Add(row.gameObject);
            }
            foreach (GameObject row in oldRows)
            {
                Destroy(row);
            }
            ChallengeServer.GetScores(this, HandleScores, HandleFailure);
        }

        private void HandleScores(List<ChallengeScore> scores)
        {
            for (int i = 0; i < scores.Count; i++)
            {
                GameObject row = new GameObject("ScoreRow" + (i + 1));
                row.transform.SetParent(m_rowParent, false);
                // Ranks follow the server's order, starting at 1: a current player in second place
                // with 900 points reads "2. name 900 (you)".
                row.AddComponent<Text>().text = (i + 1) + ". " + scores[i].name + " " + scores[i].score +
                                                (scores[i].playerId == m_currentPlayerId ? " (you)" : "");
            }
            if (PlayerScoresRetrievedEvent != null)
            {
                PlayerScoresRetrievedEvent(true);
            }
        }

        private void HandleFailure(string error)
        {
            // On failure no rows are added, so the board stays empty.
            LogIt.Error(this, "Could not get the challenge scores: " + error);
            if (PlayerScoresRetrievedEvent != null)
            {
                PlayerScoresRetrievedEvent(false);
            }
        }
    }
}
