using System;
using UnityEngine;

namespace QuameVio.BubbleShooter
{
    /// <summary>
    /// A popup with an intro and an outro of a fixed length, opened and closed by NewPopupService.
    /// </summary>
    public class AnimatorPopup : MonoBehaviour
    {
        private const float IntroSeconds = 0.25f;
        private const float OutroSeconds = 0.25f;
        private const string IsOnKey = "isOn";

        [SerializeField]
        private Animator m_animator;

        private bool m_isOn;
        private float m_transitionStartTime;
        private Action<AnimatorPopup> m_outroEndedCallback;

        protected bool isOn
        {
            get { return m_isOn; }
            set
            {
                m_isOn = value;
                if (m_animator)
                {
                    m_animator.SetBool(IsOnKey, value);
                }
            }
        }

        protected bool isTransitioningIn { get; private set; }

        protected bool isTransitioningOut { get; private set; }

        /// <summary>
        /// Drops the listeners of the popup's events; the service calls it when the outro ends.
        /// </summary>
        public virtual void ClearListeners()
        {
        }

        internal void Open()
        {
            // Reopening during the outro cancels it, so the service never clears listeners added
            // for the new showing.
            m_outroEndedCallback = null;
            isTransitioningOut = false;

            gameObject.SetActive(true);
            isOn = true;
            isTransitioningIn = true;
            m_transitionStartTime = Time.time;
            OnIntroStart();
        }

        internal void Close(Action<AnimatorPopup> outroEndedCallback)
        {
            // Closing during the intro skips OnIntroEnd.
            isTransitioningIn = false;
            isTransitioningOut = true;
            m_outroEndedCallback = outroEndedCallback;
            m_transitionStartTime = Time.time;
            OnOutroStart();
        }

        protected virtual void OnIntroStart()
        {
        }

        protected virtual void OnIntroEnd()
        {
        }

        protected virtual void OnOutroStart()
        {
        }

        protected virtual void OnOutroEnd()
        {
        }

        protected virtual void Update()
        {
            if (isTransitioningIn)
            {
                if (Time.time - m_transitionStartTime >= IntroSeconds)
                {
                    isTransitioningIn = false;
                    OnIntroEnd();
                }
            }
            else if (isTransitioningOut)
            {
                if (Time.time - m_transitionStartTime >= OutroSeconds)
                {
                    isTransitioningOut = false;
                    isOn = false;
                    OnOutroEnd();
                    gameObject.SetActive(false);

                    Action<AnimatorPopup> callback = m_outroEndedCallback;
                    m_outroEndedCallback = null;
                    if (callback != null)
                    {
                        callback(this);
                    }
                }
            }
        }
    }
}
