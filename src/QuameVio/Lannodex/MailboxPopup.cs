/*
 * Shows the player's Facebook app requests as a grid of mail items and acts on them. At intro
 * start, when the player is logged in, it fetches requests. HandleReceivedAppRequests parses the
 * Graph result into m_mailDatas, and DisplayMail rebuilds the grid from it with one item per
 * friend. HandleMailAccepted routes an accepted item by type: a received heart goes to the heart
 * service and the entry becomes a send-back request, while a request sends a heart and drops the
 * entry. Both paths delete the Facebook message and redraw. InitializeMailbox must supply the
 * heart service and incentive flag before the intro.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Facebook.Unity;
using System.Linq;
using QuameVio.Frameworks.Localization;
using QuameVio.BubbleShooter;

#pragma warning disable SA1600, CS1591 , CS0067, CS0414

namespace QuameVio.Lannodex
{
    /// <summary>
    /// Parsed form of one app request. As a struct it is copied on every read from a list, so any
    /// change must be written back by index.
    /// </summary>
    public struct MailData
    {
        /// <summary>
        /// Raw message payload of the request; it appears in the error log when the message type is
        /// unknown.
        /// </summary>
        public string mailType;

        public Sprite profilePic;

        /// <summary>
        /// Sender's Facebook user id. It is also the key that keeps one mail item per friend and
        /// matches profile pictures to items.
        /// </summary>
        public string friendUserId { get; internal set; }

        /// <summary>
        /// Facebook request id, used to find the entry when an item is accepted and to delete the
        /// request afterwards.
        /// </summary>
        public string mailId;

        public string friendName;

        /// <summary>
        /// Decides the accept action: SentLife adds a heart to the player, RequestLife sends one to
        /// the friend.
        /// </summary>
        public FbService.MessageType mailMessageType;
    }

    public class MailboxPopup : ClosePopup
    {
        /// <summary>
        /// Meant for a single subscriber: a second add is logged as an error but is still
        /// subscribed.
        /// </summary>
        public event Action<string> MailClicked
        {
            add
            {
                if (m_mailClicked != null)
                {
                    LogIt.Error(this, "Adding another listener to MailClicked");
                }

                m_mailClicked += value;
            }

            remove
            {
                m_mailClicked -= value;
            }
        }

        /// <summary>
        /// Backing delegate for MailClicked; ClearListeners sets it to null.
        /// </summary>
        private event Action<string> m_mailClicked;

        /// <summary>
        /// Same single-subscriber rule as MailClicked; RequestToSendLives raises it.
        /// </summary>
        public event Action SendLivesClicked
        {
            add
            {
                if (m_sendLivesClicked != null)
                {
                    LogIt.Error(this, "Adding another listener to SendLivesClicked");
                }

                m_sendLivesClicked += value;
            }

            remove
            {
                m_sendLivesClicked -= value;
            }
        }

        private event Action m_sendLivesClicked;

        /// <summary>
        /// Active only while the player is logged in to Facebook, or once a login succeeds while
        /// the popup is open.
        /// </summary>
        [SerializeField]
        private Button m_sendAllButton;

        /// <summary>
        /// Empty-mailbox panel. DisplayNoMessages and DisplayMessages each turn on exactly one of
        /// this and m_messagesParent.
        /// </summary>
        [SerializeField]
        private Transform m_noMessagesParent;

        [SerializeField]
        private Transform m_messagesParent;

        /// <summary>
        /// Prefab cloned under m_mailGrid for each friend that gets an item.
        /// </summary>
        [SerializeField]
        private MailItem m_mailItemPrefab;

        /// <summary>
        /// Parent of the mail items; ClearAllMessages destroys every child of its transform, not
        /// only mail items.
        /// </summary>
        [SerializeField]
        private GridLayoutGroup m_mailGrid;

        [SerializeField]
        private AudioClip m_heartSFX;

        [SerializeField]
        private Button m_facebookButton;

        [SerializeField]
        private Text m_noMessagesText;

        // This one will be default - tells the player to click the button below
        [SerializeField]
        private GameObject m_neverFacebookObject;

        // This one will be when the player clicks over to facebook - and player says they didn't get loves
        [SerializeField]
        private GameObject m_regularObject;

        public event Action FacebookClickEvent;

        /// <summary>
        /// Set by InitializeMailbox; OnIntroStart reads it to pick which of the two incentive
        /// objects is shown.
        /// </summary>
        private bool m_earnedFacebookIncent;

        /// <summary>
        /// Parsed requests from the last successful fetch. HandleMailAccepted edits it and redraws
        /// from it. It stays null until the first fetch parses.
        /// </summary>
        private List<MailData> m_mailDatas;
        /// <summary>
        /// Items currently in the grid, in creation order; DisplayProfilePic searches it by
        /// friendUserId.
        /// </summary>
        private List<MailItem> m_mailItems;
        /// <summary>
        /// Friend ids already given an item during the current build, so a friend with several
        /// requests gets a single item.
        /// </summary>
        private List<string> m_mailFromFriendIds;
        private IHeartService m_heartService;
        /// <summary>
        /// Static, so all popups share it: the number of SentLife items created in the last build.
        /// It is reset at the start of each CreateMailItems.
        /// </summary>
        public static int HeartsInMailbox = 0;

        /// <summary>
        /// Warns when subscribers remain, then drops them anyway before the base clears its own
        /// listeners.
        /// </summary>
        public override void ClearListeners()
        {
            if (m_sendLivesClicked != null || m_mailClicked != null)
            {
                LogIt.Warn(this, "Listeners still exist on ClearListeners");
            }

            m_sendLivesClicked = null;
            m_mailClicked = null;

            base.ClearListeners();
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            // Unity's null check skips the subscription when no button is assigned in the
            // inspector.
            if (m_facebookButton)
            {
                m_facebookButton.onClick.AddListener(OnFacebookButtonClicked);
            }
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            if (m_facebookButton)
            {
                m_facebookButton.onClick.RemoveListener(OnFacebookButtonClicked);
            }
        }

        protected override void OnIntroStart()
        {
            // Both objects are set on every intro, so exactly one of the two incentive messages is
            // visible.
            if (m_earnedFacebookIncent)
            {
                m_neverFacebookObject.SetActive(false);
                m_regularObject.SetActive(true);
            }
            else
            {
                m_neverFacebookObject.SetActive(true);
                m_regularObject.SetActive(false);
            }

            // Fresh per-friend filter for this showing of the popup.
            m_mailFromFriendIds = new List<string>();
            m_sendAllButton.gameObject.SetActive(FbService.instance.IsLoggedIn);

            // Subscribed here and removed in OnOutroEnd. A login during the popup then shows the
            // send-all button and hides the Facebook button.
            FbService.instance.LoginSuccessEvent += HandleLoginSuccess;

            base.OnIntroStart();

            if (FbService.instance.IsLoggedIn)
            {
                // Asynchronous: the grid is filled only when HandleReceivedAppRequests runs.
                FbService.instance.GetAppRequests(HandleReceivedAppRequests);
                HideFacebookButtonIfLoggedIn();
                m_noMessagesText.text = Localization.GetText("You have no messages");
            }
            else
            {
                // When logged out, the Facebook button is shown and the empty panel replaces any
                // mail left from before.
                m_facebookButton.gameObject.SetActive(true);

                // ensure no messages are displayed if we're not logged in.
                DisplayMail(null);
                m_noMessagesText.text = Localization.GetText("NotConnectedtoFB");
            }
        }

        /// <summary>
        /// Undoes the subscription made in OnIntroStart and destroys the grid items, so a later
        /// intro starts from an empty grid.
        /// </summary>
        protected override void OnOutroEnd()
        {
            FbService.instance.LoginSuccessEvent -= HandleLoginSuccess;
            ClearAllMessages();

            if (m_mailItems != null)
            {
                m_mailItems.Clear();
            }

            base.OnOutroEnd();
        }

        /// <summary>
        /// Call before the intro. The flag is read in OnIntroStart, and m_heartService is used
        /// whenever a received heart is accepted.
        /// </summary>
        public void InitializeMailbox(IHeartService heartService, bool _earnedFacebookIncent)
        {
            m_earnedFacebookIncent = _earnedFacebookIncent;
            m_heartService = heartService;
        }

        /// <summary>
        /// A null or zero-length array shows the no-messages panel; anything else clears and
        /// rebuilds the grid.
        /// </summary>
        public void DisplayMail(MailData[] mails)
        {
            if (mails != null && mails.Length > 0)
            {
                DisplayMessages(mails);
            }
            else
            {
                DisplayNoMessages();
            }
        }

        /// <summary>
        /// Raises SendLivesClicked for its subscriber; with none, it logs an error and does
        /// nothing.
        /// </summary>
        public void RequestToSendLives()
        {
            if (m_sendLivesClicked == null)
            {
                LogIt.Error(this, "Want to send lives but no one is listening");
                return;
            }

            m_sendLivesClicked();
        }

        /// <summary>
        /// No fetch happens here, so the grid keeps its current contents until the next intro.
        /// </summary>
        private void HandleLoginSuccess()
        {
            m_sendAllButton.gameObject.SetActive(true);
            HideFacebookButtonIfLoggedIn();
        }

        private void DisplayMessages(MailData[] mails)
        {
            // Every grid child is destroyed and the item list is emptied first, so CreateMailItems
            // always starts from zero items on this path.
            ClearAllMessages();

            if (m_mailItems != null)
            {
                m_mailItems.Clear();
            }

            m_noMessagesParent.gameObject.SetActive(false);
            m_messagesParent.gameObject.SetActive(true);

            if (mails == null || mails.Length <= 0)
            {
                LogIt.Error("MailboxPopup", "DisplayMessages needs mail to display");
                return;
            }

            CreateMailItems(mails);
        }

        private void HideFacebookButtonIfLoggedIn()
        {
            if (FbService.instance.IsLoggedIn)
            {
                m_facebookButton.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// This fills in the fields of the MailItem prefab.
        /// </summary>
        /// <param name="mailData">the relevant mail data. </param>
        /// <param name="mailItem">the MailItem prefab that needs to be populated.</param>
        private void Fill(MailData mailData, MailItem mailItem)
        {
            mailItem.mailId = mailData.mailId;
            mailItem.mailType = mailData.mailType;
            mailItem.profilePic = mailData.profilePic;
            mailItem.friendUserId = mailData.friendUserId;
            mailItem.mailMessageType = mailData.mailMessageType;
            // friendName goes last because its setter calls UpdateMessage. That method reads the
            // type and user id set above and requests that friend's profile picture.
            mailItem.friendName = mailData.friendName;

            // Counts received hearts among the items actually created.
            if (mailItem.mailMessageType == FbService.MessageType.SentLife)
            {
                HeartsInMailbox++;
            }
        }

        /// <summary>
        /// This function instantiates the MailItem gameobject.
        /// </summary>
        private void CreateMailItems(MailData[] mails)
        {
            // Recounted from zero; Fill increments it for each SentLife item created.
            HeartsInMailbox = 0;

            if (m_mailItems == null)
            {
                m_mailItems = new List<MailItem>();
            }

            var mailCount = mails.Length;
            // Trims surplus items from the end, unsubscribing each one before destroying it.
            // Example: 5 items and 3 mails remove the last 2.
            if (m_mailItems.Count > mailCount)
            {
                var nPrefabsToDestroy = m_mailItems.Count - mailCount;
                for (var i = 0; i < nPrefabsToDestroy; i++)
                {
                    var lastItem = m_mailItems[m_mailItems.Count - 1];
                    lastItem.MailAccepted -= HandleMailAccepted;
                    m_mailItems.RemoveAt(m_mailItems.Count - 1);
                    Destroy(lastItem.gameObject);
                }
            }
            else if (m_mailItems.Count < mailCount)
            {
                // Creates items for mails[0] through mails[nPrefabsToCreate − 1], which after a
                // full clear is every mail. Example: friend ids A, B, A give items for A and B;
                // the second A is skipped, leaving 2 items.
                var nPrefabsToCreate = mailCount - m_mailItems.Count;
                for (var i = 0; i < nPrefabsToCreate; i++)
                {
                    if (!m_mailFromFriendIds.Contains(mails[i].friendUserId))
                    {
                        // Block only one message per user
                        var mailItem = Instantiate(m_mailItemPrefab, m_mailGrid.transform);
                        mailItem.MailAccepted += HandleMailAccepted;
                        // Reset so each item starts at unit scale and at the origin of the grid.
                        mailItem.transform.localScale = Vector3.one;
                        mailItem.transform.localPosition = Vector3.zero;
                        m_mailFromFriendIds.Add(mails[i].friendUserId);
                        m_mailItems.Add(mailItem);
                        this.Fill(mails[i], mailItem);
                    }
                }
            }
        }

        /// <summary>
        /// The callback for when a message is accepted. This sends a live/Request a Life.
        /// </summary>
        /// <param name="mailId"> the relevant id for the mail so that we can delete it from facebook.</param>
        private void HandleMailAccepted(string mailId)
        {
            // Linear search by id. An id not in the list does nothing and causes no redraw.
            for (var i = 0; i < m_mailDatas.Count; i++)
            {
                var mailData = m_mailDatas[i];
                if (mailData.mailId == mailId)
                {
                    // Message was sending a life
                    if (mailData.mailMessageType == FbService.MessageType.SentLife)
                    {
                        // With hearts full, the accept is ignored: the entry keeps its SentLife
                        // type and the view is not redrawn.
                        if (m_heartService.heartsRemaining >= m_heartService.maxHearts)
                        {
                            //no need to show error - as the button will be disabled
                            return;
                        }

                        AudioManager.instance.PlaySoundEffect(m_heartSFX);
                        m_heartService.AddHeart();

                        // reset hearts in mailbox count
                        HeartsInMailbox--;
                        Sony.Analytics.Lives_Event(LifeEffector.RECEIVED);

                        //update the maildata with the cooresponding request for a life.
                        mailData.mailMessageType = FbService.MessageType.RequestLife;
                        // mailData is a copy of the struct, so it must be written back or the type
                        // change is lost.
                        m_mailDatas[i] = mailData;

                        // The entry stays in the list as RequestLife, so the redraw shows that
                        // friend's item offering to send a heart back.
                        FbService.instance.DeleteMessageId(mailId, HandleDeleteMessageCallback);
                    }
                    //Message requests heart, obliged, and sends a heart
                    else if (mailData.mailMessageType == FbService.MessageType.RequestLife)
                    {
                        // Sends a heart only to the requesting friend. The entry is then removed,
                        // so the redraw drops that item.
                        List<string> heartSenders = new List<string>();
                        heartSenders.Add(m_mailDatas[i].friendUserId);
                        FbService.instance.SendHeartsToListOfFriends(heartSenders, HandleHeartsSendToFriends);
                        FbService.instance.DeleteMessageId(mailId, HandleDeleteMessageCallback);
                        m_mailDatas.RemoveAt(i);
                    }
                    else
                    {
                        LogIt.Error("MailboxModel", "Mailtype not found for this message. Type :" + m_mailDatas[i].mailType);
                    }

                    //regardless of logic
                    // re-draw the view.
                    this.DisplayMail(m_mailDatas.ToArray());
                    // Only the first entry with a matching id is handled. The redraw rebuilds
                    // every item, and with it the HeartsInMailbox count.
                    return;
                }
            }
        }

        /// <summary>
        /// Only logs the outcome; the local list and grid have already changed whether or not the
        /// delete succeeds.
        /// </summary>
        private void HandleDeleteMessageCallback(IGraphResult result)
        {
            Debug.Log("HandleDeleteMessageCallback got result " + result.RawResult);
            if (!string.IsNullOrEmpty(result.Error))
            {
                Debug.LogError("Error deleting message. Got error " + result.Error);
            }
        }

        /// <summary>
        /// This is the callback for after sending lives to friends.
        /// </summary>
        private void HandleHeartsSendToFriends(IAppRequestResult result)
        {
            // Only logs a failure; the entry was already removed locally.
            if (!string.IsNullOrEmpty(result.Error))
            {
                LogIt.Error("MailboxModel", "HandleHeartsSentToFriends got " + result.Error);
            }
        }

        /// <summary>
        /// This is a callback for fetching all the appRequests given a specific appRequestId.
        /// </summary>
        /// <param name="result"> a given graphResult.</param>
        private void HandleReceivedAppRequests(IGraphResult result)
        {
            // Any failure before the list is cleared leaves m_mailDatas and the grid as they were.
            if (result == null)
            {
                LogIt.Error(this, "null result");
                return;
            }

            if (!string.IsNullOrEmpty(result.Error))
            {
                LogIt.Error(this, "HandleReceivedAppRequests received error " + result.Error);
                return;
            }

            const string dataKey = "data";
            object dataObj = null;
            if (!result.ResultDictionary.TryGetValue(dataKey, out dataObj))
            {
                LogIt.Error(this, "No data");
                return;
            }

            List<object> mailData = dataObj as List<object>;
            if (mailData == null)
            {
                LogIt.Error(this, "Not able to cast data to a List");
                return;
            }

            if (m_mailDatas == null)
            {
                m_mailDatas = new List<MailData>();
            }

            // Cleared rather than merged, so each fetch replaces the whole list.
            m_mailDatas.Clear();

            const string fromKey = "from";
            const string nameKey = "name";
            const string idKey = "id";
            const string messageKey = "message";

            for (int i = 0; i < mailData.Count; ++i)
            {
                //message is the content
                //from is the sender
                //id is the message id

                Dictionary<string, object> singleMessage = mailData[i] as Dictionary<string, object>;
                // An entry that fails any check is skipped, and the remaining entries still load.
                if (singleMessage == null)
                {
                    LogIt.Error(this, "Unable to cast singleMailData");
                    continue;
                }
                Dictionary<string, object> fromData = null;
                object fromObj = null;
                if (!singleMessage.TryGetValue(fromKey, out fromObj))
                {
                    LogIt.Error(this, "Unable to find from value");
                    continue;
                }

                fromData = fromObj as Dictionary<string, object>;
                if (fromData == null)
                {
                    continue;
                }

                // Each entry needs from.name, from.id, id and message. The "as string" casts below
                // yield null for values that are not strings.
                if (!fromData.ContainsKey(nameKey) || !fromData.ContainsKey(idKey)
                    || !singleMessage.ContainsKey(idKey) || !singleMessage.ContainsKey(messageKey))
                {
                    LogIt.Error(this, "Malformed mail data");
                    continue;
                }

                // The type name is held in the entry's own "data" field.
                var mailMessageTypeKey = "data";
                const string lifeMessageResult = "Ask your friends for lives";

                var currentMailData = new MailData
                {
                    friendName = fromData[nameKey] as string,
                    friendUserId = fromData[idKey] as string, // id
                    mailId = singleMessage[idKey] as string, // message Id
                    mailType = singleMessage[messageKey] as string //payload
                };
                {
                    // Scoped lookup of the type name. Entries without that field are neither added
                    // nor deleted.
                    string mailDataKey;
                    if (Utilities.TryGetValue(singleMessage, mailMessageTypeKey, out mailDataKey))
                    {
                        //we now encapsulate the BuildKey for messages.
                        try
                        {
                            // Enum.Parse throws on a null or unknown name. Such entries are
                            // deleted from Facebook with no callback and skipped, so they never
                            // reach m_mailDatas.
                            currentMailData.mailMessageType = (FbService.MessageType)Enum.Parse(typeof(FbService.MessageType), mailDataKey);
                        }
                        catch
                        {
                            //1.3.0+ has a new message type as MessageType and sets it with the key.
                            //since old messages from older versions don't have 
                            //backward compatibility exists
                            currentMailData.mailMessageType = currentMailData.mailType == lifeMessageResult ? FbService.MessageType.RequestLife : FbService.MessageType.SentLife;

                            //remove from json, known old gift request messages that don't have this new data key to identify
                            FbService.instance.DeleteMessageId(currentMailData.mailId, null);
                            continue;
                        }

                        // Only entries whose type name parsed are kept.
                        this.m_mailDatas.Add(currentMailData);
                    }
                }
            }

            // Redraws from the new list after logging its size; an empty list shows the
            // no-messages panel.
            Debug.Log("Got " + this.m_mailDatas.Count + " mailDatas.");

            //This places the appropriate messages into the mailbox
            this.DisplayMail(this.m_mailDatas.ToArray());
        }

        private void OnFacebookButtonClicked()
        {
            // Only raises FacebookClickEvent; the popup itself does not log in.
            if (FacebookClickEvent != null)
            {
                FacebookClickEvent();
            }
        }

        /// <summary>
        /// Children are gathered first and destroyed afterwards, rather than destroyed while the
        /// transform is being enumerated. Unity removes destroyed objects at the end of the frame,
        /// so they stay in the hierarchy until then. The per-friend filter is also reset here.
        /// </summary>
        private void ClearAllMessages()
        {
            var childrenToDestroy = new List<Transform>();
            if (m_mailGrid != null)
            {
                foreach (Transform child in m_mailGrid.transform)
                {
                    childrenToDestroy.Add(child);
                }
            }

            foreach (var child in childrenToDestroy)
            {
                Destroy(child.gameObject);
            }

            childrenToDestroy.Clear();
            m_mailFromFriendIds = new List<string>();
        }

        private void DisplayNoMessages()
        {
            m_noMessagesParent.gameObject.SetActive(true);
            m_messagesParent.gameObject.SetActive(false);
        }

        /// <summary>
        /// Builds one sprite from the texture only when an item matches, and shares it among every
        /// item for that friend. m_mailItems must be non-null, so a grid build has to come first.
        /// </summary>
        internal void DisplayProfilePic(string fbUserId, Texture2D fbProfilePic)
        {
            Sprite newProfilePic = null;
            for (int i = 0; i < m_mailItems.Count; i++)
            {
                if (m_mailItems[i].friendUserId == fbUserId)
                {
                    if (newProfilePic == null)
                    {
                        var newRect = new Rect(0f, 0f, fbProfilePic.width, fbProfilePic.height);
                        newProfilePic = Sprite.Create(fbProfilePic, newRect, new Vector2(0.5f, 0.5f));
                    }

                    m_mailItems[i].profilePic = newProfilePic;
                }
            }
        }
    }
}
#pragma warning restore SA1600, CS1591 , CS0067, CS0414
