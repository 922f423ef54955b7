using System;

/// <summary>
/// One character's graphic: which npc, its resource path, and the animation to play.
/// </summary>
[Serializable]
public struct CollectionNpcGraphicData
{
    public string npcId;
    public string graphicResourcePath;
    public string npcAnimIdToPlay;
}
