using System;
using System.Collections;
using UnityEngine;

namespace QuameVio.Lannodex.Collection
{
    /// <summary>
    /// The background change the collection FSM runs: fade to black, the current location's
    /// background, fade back; each step starts when the previous one calls back.
    /// </summary>
    public class CollectionViewModel : MonoBehaviour, ICollectionViewModel
    {
        public event Action<string, Action> NewBackgroundAction;
        public event Action<Action> FadeToBlackRequested;
        public event Action<Action> FadeFromBlackRequested;

        private static string CurrentLocationId
        {
            get { return LannodexSaveService.Instance.playerData.CurrentCollectionLocationId; }
        }

        /// <summary>
        /// The FSM's "LocationBackgroundChange".
        /// </summary>
        public void ChangeBackground()
        {
            RunStep(FadeToBlackRequested, () =>
            {
                Action fadeBack = () => RunStep(FadeFromBlackRequested, delegate { });
                if (NewBackgroundAction != null)
                {
                    NewBackgroundAction(CurrentLocationId, fadeBack);
                }
                else
                {
                    fadeBack();
                }
            });
        }

        /// <summary>
        /// The FSM's start: the current location's background, without fades. Waits for the view
        /// to bind when the FSM starts first.
        /// </summary>
        public void ShowCurrentBackground()
        {
            StartCoroutine(ShowWhenBound());
        }

        private IEnumerator ShowWhenBound()
        {
            while (NewBackgroundAction == null)
            {
                yield return null;
            }
            NewBackgroundAction(CurrentLocationId, delegate { });
        }

        private static void RunStep(Action<Action> step, Action next)
        {
            if (step != null)
            {
                step(next);
            }
            else
            {
                next();
            }
        }
    }
}
