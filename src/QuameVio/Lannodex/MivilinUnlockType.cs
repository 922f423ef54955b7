/*
 * Lists the three ways an entry can unlock: mission, event or gift.
 */
namespace QuameVio.Lannodex
{
    public enum MivilinUnlockType
    {
        MISSION,
        EVENT,
        GIFT
    }
}
