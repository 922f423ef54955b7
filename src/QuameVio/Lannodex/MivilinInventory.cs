/*
 * Declares coin-source and store-outcome enums, and a static helper that adds any amount, even a
 * negative one, to the saved coin count and logs it with its source.
 */
using UnityEngine;

namespace QuameVio.Lannodex
{
    public enum CoinEffector
    {
        BUYCOINS,
        GIFTIAM,
        GIFTFBCONNECT
    }

    public enum StoreEffectorEnum
    {
        PURCHASE,
        FAIL,
        ATTEMPT
    }

    /// <summary>
    /// The player's coins, kept in the save; callers save.
    /// </summary>
    public class MivilinInventory : MonoBehaviour
    {
        public static void AddCoins(int amount, CoinEffector effector)
        {
            LannodexSaveService.Instance.playerData.coins += amount;
            LogIt.Log("Coins +" + amount + " (" + effector + ")");
        }
    }
}
