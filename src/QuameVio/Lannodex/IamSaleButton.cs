/*
 * A button handler that sends the sale IAM request with a callback that opens SalePopup.
 */
using UnityEngine;

namespace QuameVio.Lannodex
{
    public class IamSaleButton : MonoBehaviour
    {
        public void ShowIAM()
        {
            Sony.IAM.Request("iam.sale", null, () => HudPopups.Open("SalePopup", null));
        }
    }
}
