/*
 * Sets alpha and sorting layer on every SpriteRenderer under this object, inactive ones included,
 * and passes an NPC type to its animator.
 */
using UnityEngine;

namespace QuameVio.Lannodex
{
    /// <summary>
    /// Root of a character animation prefab: its sprites and its animator.
    /// </summary>
    public class CollectNpcAnimController : MonoBehaviour
    {
        [SerializeField] private Animator m_animator;

        public void SetAlpha(float alpha)
        {
            foreach (SpriteRenderer spriteRenderer in GetComponentsInChildren<SpriteRenderer>(true))
            {
                // Color is a struct, so it is copied, changed and assigned back.
                Color color = spriteRenderer.color;
                color.a = alpha;
                spriteRenderer.color = color;
            }
        }

        public void SetAnimatorNpcType(int animatorNpcType)
        {
            // The serialized animator is used first, then the one on this object; with neither,
            // the call does nothing.
            Animator animator = m_animator ? m_animator : GetComponent<Animator>();
            if (animator)
            {
                animator.SetInteger("NpcType", animatorNpcType);
            }
        }

        public void SetSortingLayer(string sortingLayerName)
        {
            foreach (SpriteRenderer spriteRenderer in GetComponentsInChildren<SpriteRenderer>(true))
            {
                spriteRenderer.sortingLayerName = sortingLayerName;
            }
        }
    }
}
