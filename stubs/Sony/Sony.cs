// Stand-in for the publisher's analytics, in-app messages and billing (not available here): each call is recorded and logged; billing answers unpaid.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Sony
{
    public static class Analytics
    {
        public static readonly List<string> Events = new List<string>();

        public static void Store_Event(Enum effector, string productId, int amount, string source)
        {
            Record("Store_Event " + effector + " " + productId + " " + amount + " " + source);
        }

        public static void Basic_Event(string eventName)
        {
            Record("Basic_Event " + eventName);
        }

        public static void MivilinUnlocked_Event(string mivilinId)
        {
            Record("MivilinUnlocked_Event " + mivilinId);
        }

        public static void Lives_Event(Enum effector)
        {
            Record("Lives_Event " + effector);
        }

        internal static void Record(string line)
        {
            Events.Add(line);
            Debug.Log("Analytics: " + line);
        }
    }

    public static class IAM
    {
        public static void Request(string trigger, Dictionary<string, string> parameters, Action onDone)
        {
            var values = new List<string>();
            if (parameters != null)
            {
                foreach (var p in parameters)
                {
                    values.Add(p.Key + "=" + p.Value);
                }
            }

            Analytics.Record("IAM " + trigger + " " + string.Join(",", values));
            if (onDone != null)
            {
                onDone();
            }
        }
    }

    /// <summary>
    /// Billing: every purchase answers unpaid, unless a test has called AnswerPaidForTest(true).
    /// </summary>
    public class DeeplinkPurchasing : MonoBehaviour
    {
        static bool s_answerPaid;

        public static void AnswerPaidForTest(bool paid)
        {
            s_answerPaid = paid;
        }

        public void Purchase(string productId, Action<bool, Action> callback, int rewardAmount)
        {
            Analytics.Record("Purchase " + productId + " " + rewardAmount + (s_answerPaid ? " paid" : " unpaid"));
            if (callback == null)
            {
                return;
            }

            if (s_answerPaid)
            {
                callback(true, () => Debug.Log("Purchase fulfilled " + productId));
            }
            else
            {
                callback(false, null);
            }
        }
    }
}
