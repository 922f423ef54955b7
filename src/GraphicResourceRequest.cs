using QuameVio.Lannodex;
using UnityEngine;

/// <summary>
/// Yield it in a coroutine: waits until the loader has answered, then `graphic` holds the
/// instance (null when the load failed).
/// </summary>
public class GraphicResourceRequest : CustomYieldInstruction
{
    public CollectNpcGraphicController graphic;

    private bool m_answered;

    public GraphicResourceRequest(CollectionNpcGraphicLoader loader, string npcId, Transform parent = null)
    {
        if (loader == null)
        {
            m_answered = true;
            return;
        }
        loader.GetGraphicInstance(npcId, HandleLoaded, parent);
    }

    private void HandleLoaded(CollectNpcGraphicController loaded)
    {
        graphic = loaded;
        m_answered = true;
    }

    public override bool keepWaiting
    {
        get { return !m_answered; }
    }
}
