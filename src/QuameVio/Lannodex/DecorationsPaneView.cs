/*
 * Shows the decorations pane. Each refresh stops running routines, then fills a fixed set of
 * prebuilt decoration items from the view model's ordered list, one at a time. It marks each item
 * locked, unlocked or stored, and finally scrolls to a newly unlocked item and plays its unlock
 * sequence. HidePane hides the pane, clears the items and unhooks the info button. The ordered
 * list must hold exactly as many entries as decorationItems.
 */
using System;
using UnityEngine;
using System.Collections;
using QuameVio.Frameworks.Localization;
using QuameVio.Lannodex;
using System.Collections.Generic;
using UnityEngine.UI;
using QuameVio.Windowing;
using DG.Tweening;

namespace QuameVio.Lannodex
{
    public class DecorationsPaneView : BaseView<IDecorationsPaneViewModel>
    {
        public InventoryMivilinItem InventoryMivilinItemPrefab
        {
            get { return m_inventoryMivilinItem; }
        }

        public RectTransform GridParentTransform
        {
            get { return m_gridParent; }
        }

        #region Inspector Linking

        [SerializeField]
        private CanvasGroup m_decorationsPaneCG;
        [SerializeField]
        private InventoryMivilinItem m_inventoryMivilinItem;

        [SerializeField]
        private RectTransform m_gridParent;

        [SerializeField]
        private ScrollRect scrollRect;

        [SerializeField]
        private ContentSizeFitter m_contentSizeFitter;

        [SerializeField]
        private Button m_infoButton;

        #endregion

        /// <summary>
        /// Set during a fill only for the recently unlocked item when the view model asks for a
        /// badge, and cleared after centering.
        /// </summary>
        private InventoryMivilinItem m_lastRecentlyUnlockedMivilin;

        /// <summary>
        /// Prebuilt items, matched by index to ViewModel.OrderedDecorationsList.
        /// </summary>
        public InventoryMivilinItem[] decorationItems;

        #region Base Methods
        private void Start()
        {
            this.gameObject.SetActive(false);
        }
        #endregion

        public void HidePane()
        {
            // Only the canvas group's alpha is zeroed; the GameObject stays active.
            m_decorationsPaneCG.alpha = 0;
            for (int i = 0; i < decorationItems.Length; i++)
            {
                decorationItems[i].RemoveItem();
            }
            if (m_infoButton)
            {
                m_infoButton.onClick.RemoveListener(ViewModel.InfoButtonClicked);
            }
        }

        #region Create and Inialize Items/Views

        private IEnumerator SetDisplayRoutine()
        {
            if (m_infoButton)
            {
                // Removing before adding keeps the info button at one listener across repeated
                // refreshes.
                m_infoButton.onClick.RemoveListener(ViewModel.InfoButtonClicked);
                m_infoButton.onClick.AddListener(ViewModel.InfoButtonClicked);
            }
            m_decorationsPaneCG.alpha = 1;
            // Centering runs only after every item has finished initializing.
            yield return StartCoroutine(CreateDecorationViews());
            CenterOnLastUnlocked();
        }

        private IEnumerator CreateDecorationViews()
        {
            // Waits one frame before reading the view model.
            yield return null;
            List<string> unlockedDecorationsList = ViewModel.GetUnlockedDecorationsList();
            // A count mismatch fills no items and only logs.
            if (ViewModel.OrderedDecorationsList.Count == decorationItems.Length)
            {
                for (int i = 0; i < ViewModel.OrderedDecorationsList.Count; i++)
                {
                    var tempItem = this.decorationItems[i];
                    tempItem.transform.localPosition = Vector3.zero;
                    tempItem.InitItem(ViewModel.OrderedDecorationsList[i]);
                    
                    // InitItem has dropped the handler of an earlier refresh, so the item holds
                    // this one only.
                    Action<InventoryMivilinItem> npcPlaceAction = (InventoryMivilinItem npcItem) =>
                    {
                        ViewModel.PlaceDecoration(npcItem);
                    };
                    tempItem.PlaceClickedEvent -= npcPlaceAction;
                    tempItem.PlaceClickedEvent += npcPlaceAction;
                    if (unlockedDecorationsList.Contains(ViewModel.OrderedDecorationsList[i].mivilinId))
                    {
                        // Remembering the item for centering needs both the id match and
                        // ShouldBadge, but UnlockMivilin receives the id match alone.
                        bool createUnlockRoutine = ViewModel.RecentlyUnlockedDecorationId == ViewModel.OrderedDecorationsList[i].mivilinId;
                        if (createUnlockRoutine && ViewModel.ShouldBadge)
                        {
                            m_lastRecentlyUnlockedMivilin = tempItem;
                        }
                        tempItem.IsStored = false;
                        // An unlocked item counts as stored when an NPC entry in the model with
                        // its id has the INVENTORY location; the loop stops at the first such
                        // entry.
                        for (int j = 0; j < ViewModel.Model.npcs.Length; j++)
                        {
                            if(ViewModel.Model.npcs[j].npcId == tempItem.NpcId)
                            {
                                if(ViewModel.Model.npcs[j].location == CollectionScreenLocations.INVENTORY.ToString())
                                {
                                    tempItem.IsStored = true;
                                    break;
                                }
                            }
                        }
                        tempItem.UnlockMivilin(createUnlockRoutine);
                    }
                    else
                    {
                        tempItem.LockMivilin();
                    }
                    // Items fill strictly one after another: the next starts only once this one
                    // reports InitDone, so an item that never finishes stops the rest of the pane
                    // from filling.
                    yield return new WaitWhile(() => { return !tempItem.InitDone; });

                    if (m_contentSizeFitter)
                    {
                        // Turning the fitter off and on makes it recompute the content size with
                        // the item just added.
                        m_contentSizeFitter.enabled = false;
                        m_contentSizeFitter.enabled = true;
                    }
					
                }
            }
            else
            {
                LogIt.Error(this, "There are missing items in the decorations tab. Please make sure the correct amount of InventoryMivilinItems are created in the hud prefab.");
            }

        }

        private void CenterOnLastUnlocked()
        {
            // The unlock sequence plays only for an item remembered during this fill.
            if (m_lastRecentlyUnlockedMivilin != null)
            {
                CenterOnItem(m_lastRecentlyUnlockedMivilin.transform);
                m_lastRecentlyUnlockedMivilin.ShowUnlockSequence();
            }
            m_lastRecentlyUnlockedMivilin = null;
        }
        private void CenterOnItem(Transform target)
        {
            // Calculate the distance between MaskArea and Content.
            float yDif = -target.position.y ;
            // Shifting by the negative world y brings a target that moves with the content to
            // world y 0; for example, a target at y 350 moves the content down by 350.
            scrollRect.content.position += Vector3.up * yDif;

            // Content Size check (bottom).
            var maskArea = scrollRect.GetComponent<RectTransform>();
            // The mask rect and the content corners are both expressed in the mask's local space,
            // so they can be compared.
            var maskBounds = new Bounds(maskArea.rect.center, maskArea.rect.size);
            
            Vector3 cornersMin = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
            Vector3 cornersMax = new Vector3(float.MinValue, float.MinValue, float.MinValue);
            Matrix4x4 parentToLocalMatrix = maskArea.worldToLocalMatrix;
            Vector3[] corners = new Vector3[4];
            
            scrollRect.content.GetWorldCorners(corners);
            
            for (int j = 0; j < 4; j++)
            {
                Vector3 v = parentToLocalMatrix.MultiplyPoint3x4(corners[j]);
                cornersMin = Vector3.Min(v, cornersMin);
                cornersMax = Vector3.Max(v, cornersMax);
            }
            
            // The box starts as a point at the minimum corner and grows to enclose the maximum
            // one.
            var contentBounds = new Bounds(cornersMin, Vector3.zero);
            contentBounds.Encapsulate(cornersMax);
            
            // If the first shift left empty space below the content, it moves down by that gap: a
            // content bottom of -200 against a mask bottom of -300 moves it down by 100. A gap
            // above the content moves it up instead.
            if (contentBounds.min.y > maskBounds.min.y)
            {
                var diff = contentBounds.min.y - maskBounds.min.y;                
                scrollRect.content.anchoredPosition -= Vector2.up * diff;
            }
            else if (contentBounds.max.y < maskBounds.max.y)
            {
                var diff = maskBounds.max.y - contentBounds.max.y;
                scrollRect.content.anchoredPosition += Vector2.up * diff;
            }
        }

        #endregion

        protected override void RefreshView()
        {
            // A refresh before HidePane replaces the routine still filling the items.
            StopAllCoroutines();
            this.StartCoroutine(SetDisplayRoutine());
        }

        /// <summary>
        /// Any property change rebuilds the whole pane.
        /// </summary>
        protected override void RefreshProperty(string key)
        {
            RefreshView();
        }
    }

}
