/*
 * Shows the no-internet popup so that the callback runs either at once, when the popup is missing,
 * or after the popup's close event.
 */
using System;
using QuameVio.BubbleShooter;
using QuameVio.Popups;

namespace QuameVio.Lannodex
{
    public static class NetworkServiceErrorHandler
    {
        /// <summary>
        /// Opens the no-internet popup; the callback runs once it is closed.
        /// </summary>
        public static void CallGenericNoInternetEvent(Action popupClosedCallback)
        {
            ClosePopup popup = NewPopupService.Instance.GetPopup<ClosePopup>("NoInternetPopup");
            if (popup == null)
            {
                LogIt.Error("NetworkServiceErrorHandler", "null NoInternetPopup");
                if (popupClosedCallback != null)
                {
                    popupClosedCallback();
                }
                return;
            }
            // Declared before it is assigned so the lambda can unsubscribe itself, which makes the
            // handler run at most once for each opening.
            Action handleClose = null;
            handleClose = () =>
            {
                popup.CloseEvent -= handleClose;
                NewPopupService.Instance.ClosePopup(popup);
                if (popupClosedCallback != null)
                {
                    popupClosedCallback();
                }
            };
            popup.CloseEvent += handleClose;
            // Subscribed before opening, so a close raised immediately still reaches the handler.
            NewPopupService.Instance.OpenPopup(popup);
        }
    }
}
