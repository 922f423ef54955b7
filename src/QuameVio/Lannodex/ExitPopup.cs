/*
 * Confirm-and-cancel popup whose behaviour all comes from ConfirmCancelPopup.
 */
using QuameVio.BubbleShooter;

namespace QuameVio.Lannodex
{
    public class ExitPopup : ConfirmCancelPopup
    {
    }
}
