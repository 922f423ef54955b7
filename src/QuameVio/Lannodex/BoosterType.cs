namespace QuameVio.Lannodex
{
    /// <summary>
    /// The names are data: they are the IconDatabase keys.
    /// </summary>
    public enum BoosterType
    {
        CoinsSingle,
        Aimline,
        MoreBubbles,
        QueueExtend,
        RainbowBubble,
        SuperFill,
        UnlimitedHearts,
        NPCUnlock
    }
}
