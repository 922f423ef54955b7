/*
 * Shows one leaderboard player's name, rank, level and profile picture and offers two actions:
 * sending that player a heart through the Facebook service and raising an event that passes the
 * player's data to its listener. Init fills the texts and requests the picture, whose callback
 * arrives later. Button listeners are added when the intro starts and removed when the outro
 * starts, and both handlers read the data set by Init, so Init must run before either button can
 * be pressed.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;
using System.Collections.Generic;
using Facebook.Unity;
using QuameVio.BubbleShooter;

namespace QuameVio.Lannodex
{
    public class LannodexLeaderboardUserInfoPopup : ClosePopup
    {
        public event Action<LeaderboardUserInfoData> OpenCollectionFriendsEvent
        {
            add
            {
                // A second listener is still added after the error is logged, so both would
                // receive the event.
                if (m_openCollectionFriendsEvent != null)
                {
                    LogIt.Error(this, "Adding another listener to OpenCollectionFriendsEvent");
                }
                m_openCollectionFriendsEvent += value;
            }

            remove
            {
                m_openCollectionFriendsEvent -= value;
            }
        }

        [UnityEngine.SerializeField]
        Text m_userName;
        [UnityEngine.SerializeField]
        Text m_userRank;
        [UnityEngine.SerializeField]
        Image m_userFBSprite;
        [UnityEngine.SerializeField]
        Text m_userLevel;
        [UnityEngine.SerializeField]
        Button m_heartButton;
        [UnityEngine.SerializeField]
        Button m_homeButton;

        event Action<LeaderboardUserInfoData> m_openCollectionFriendsEvent;

        public override void ClearListeners()
        {
            // The event is cleared after the warning, so a listener that never unsubscribed is
            // dropped rather than kept.
            if (m_openCollectionFriendsEvent != null)
            {
                LogIt.Warn(this, "Listeners still attached on ClearListeners()");
            }
            m_openCollectionFriendsEvent = null;

            base.ClearListeners();
        }

        private LeaderboardUserInfoData PlayerData
        { get; set; }

        public void Init(LeaderboardUserInfoData data)
        {
            PlayerData = data;
            m_userName.text = PlayerData.FbUserName;
            m_userRank.text = PlayerData.Rank.ToString();
            m_userLevel.text = PlayerData.Level.ToString();

            // The texture comes back through HandlePictureCallback, which may run after Init has
            // been called again for another player.
            FbService.instance.GetProfilePicture(PlayerData.FacebookId, HandlePictureCallback);
        }

        protected override void OnIntroStart()
        {
            m_heartButton.onClick.AddListener(HandleHeartButtonClick);
            m_homeButton.onClick.AddListener(HandleHomeButtonClick);
            base.OnIntroStart();
        }

        protected override void OnOutroStart()
        {
            m_heartButton.onClick.RemoveListener(HandleHeartButtonClick);
            m_homeButton.onClick.RemoveListener(HandleHomeButtonClick);
            base.OnOutroStart();
        }

        void HandleHeartButtonClick()
        {
            // Nothing is sent when the service reports that a life can't be sent to this player;
            // the request carries a one-item list.
            if (FbService.instance.CanSendLifeToFriend(PlayerData.FacebookId))
            {
                FbService.instance.SendHeartsToListOfFriends(new List<string>() { PlayerData.FacebookId }, HandleHeartsSendToFriends);
            }
        }

        void HandleHomeButtonClick()
        {
            // Without a listener the click only logs an error.
            if(m_openCollectionFriendsEvent == null)
            {
                LogIt.Error(this, "No one noticed we want to go home");
                return;
            }

            m_openCollectionFriendsEvent(PlayerData);
        }

        private void HandlePictureCallback(string userId, Texture2D image)
        {
            // A null texture, or one for a player this popup no longer shows, leaves the current
            // sprite in place; the pivot of 0.5, 0.5 centres the sprite on the full texture rect.
            if (image != null && userId == PlayerData.FacebookId)
            {
                m_userFBSprite.sprite = Sprite.Create(image, new Rect(0, 0, image.width, image.height), new Vector2(0.5f, 0.5f));
            }
        }

        void HandleHeartsSendToFriends(IAppRequestResult result)
        {
            // The result is only logged; its error text is not acted on.
            LogIt.Log("Heart sent. error = (" + result.Error + ")");
        }
    }
}
