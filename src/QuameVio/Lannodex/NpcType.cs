/*
 * Kinds of entry: character, decoration, or NONE for unknown ids.
 */
namespace QuameVio.Lannodex
{
    public enum NpcType
    {
        MIVILIN,
        DECORATION,
        NONE
    }
}
