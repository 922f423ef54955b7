using QuameVio.Lannodex;
using UnityEngine;

/// <summary>
/// Yield it in a coroutine: waits until the loader has answered, then `anim` holds the instance
/// (null when the load failed).
/// </summary>
public class AnimationResourceRequest : CustomYieldInstruction
{
    public CollectNpcAnimController anim;

    private bool m_answered;

    public AnimationResourceRequest(CollectionNpcAnimationLoader loader, string npcId, CollectionNpcAnimationData npcAnimationData, Transform parent = null)
    {
        if (loader == null)
        {
            m_answered = true;
            return;
        }
        loader.GetAnimInstance(npcId, npcAnimationData, HandleLoaded, parent);
    }

    private void HandleLoaded(CollectNpcAnimController loaded)
    {
        anim = loaded;
        m_answered = true;
    }

    public override bool keepWaiting
    {
        get { return !m_answered; }
    }
}
