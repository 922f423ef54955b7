using System;
using UnityEngine;
using UnityEngine.UI;
using QuameVio.Frameworks.Localization;

namespace QuameVio.Lannodex
{
    public class MailItem : MonoBehaviour
    {
        public event Action<string> MailAccepted;

        #pragma warning disable CS0414 // Prevent warnings about the field being unused
        [SerializeField]
        private Text m_messageText;

        [SerializeField]
        private Image m_profileImage;

        [SerializeField]
        private Text m_buttonText;
        #pragma warning restore CS0414

        public string friendName
        {
            get { return m_friendName; }
            set
            {
                m_friendName = value;
                // The message text depends on mailMessageType and friendUserId, so those must be
                // set before friendName; Fill assigns friendName last for this reason.
                UpdateMessage();
            }
        }

        public string mailId { get; internal set; }
        public string mailType { get; internal set; }
        public FbService.MessageType mailMessageType { get; internal set; }

        public Sprite profilePic
        {
            get { return m_profileImage != null ? m_profileImage.sprite : null; }
            set
            {
                try
                {
                    if (m_profileImage == null)
                    {
                        LogIt.Error(this, "m_profileImage is unassigned");
                    }
                    else
                    {
                        // Null is passed through as null, which clears the image rather than
                        // keeping the old sprite.
                        m_profileImage.sprite = value;
                    }
                }
                catch (NullReferenceException)
                {
                    LogIt.Error(this, "caught nullException");
                }
            }
        }

        public string friendUserId { get; internal set; }

        /// <summary>
        /// the name of the friend
        /// </summary>
        private string m_friendName;

        private const string sendOneBackLocalizationKey = "SendHeart_Text";
        private const string gaveYouHeartLocalizationKey = "GaveHeart_Text";
        private const string askHeartLocalizationKey = "AskHeart_Text";

        /// <summary>
        /// this enables us to send events when a mail message is accepted
        /// </summary>
        public void AcceptMail()
        {
            // Copying is not needed here; with no listeners the accept click is silently dropped.
            if (MailAccepted != null)
            {
                MailAccepted(mailId);
            }
        }

        public void UpdateButtonText(string buttonText)
        {
            m_buttonText.text = buttonText;
        }

        /// <summary>
        /// this updates the message text depending on the message type
        /// </summary>
        private void UpdateMessage()
        {
            var message = string.Empty;

            // SentLife gets "Accept"; every other type keeps whatever button text was there unless
            // it is RequestLife.
            if (mailMessageType == FbService.MessageType.SentLife)
            {
                UpdateButtonText(Localization.GetText("Accept"));
            }

            if (mailMessageType == FbService.MessageType.RequestLife)
            {
                UpdateButtonText(Localization.GetText("Send"));
                message = friendName + Localization.GetText(askHeartLocalizationKey);
            }
            else
            {
                // Every type that is not RequestLife, SentLife included, shows the
                // gave-you-a-heart text.
                message = friendName + Localization.GetText(gaveYouHeartLocalizationKey) + " " + Localization.GetText(sendOneBackLocalizationKey);
            }

            m_messageText.text = message;

            //for a new message, go get the friends profile pic
            FbService.instance.GetProfilePicture(friendUserId, DisplayProfilePic);
        }

        /// <summary>
        /// this gets called when we call GetProfilePicture.
        /// This function updates this particular mailItem prefab with the correct original profile picture
        /// </summary>
        internal void DisplayProfilePic(string fbUserId, Texture2D fbProfilePic)
        {
            if (string.IsNullOrEmpty(fbUserId))
            {
                LogIt.Error(this, "null or empty fbUserId");
            }

            // Answers can arrive after this item was refilled for another friend, so an answer for a
            // different user id, with or without a picture, is ignored.
            if (this.friendUserId != fbUserId)
            {
                return;
            }

            if (fbProfilePic == null)
            {
                LogIt.Error(this, "null fbProfilePic");
                this.profilePic = null;
                return;
            }

            // Bad dimensions are only logged; Sprite.Create below still runs with them.
            if (fbProfilePic.width <= 0 || fbProfilePic.height <= 0)
            {
                LogIt.Error(this, "unexpected dimensions");
            }

            var newRect = new Rect(0, 0, fbProfilePic.width, fbProfilePic.height);
            this.profilePic = Sprite.Create(fbProfilePic, newRect, new Vector2(0.5f, 0.5f));
        }
    }
}
