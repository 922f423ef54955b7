using UnityEngine;

namespace QuameVio.Lannodex
{
    /// <summary>
    /// Root of a character graphic prefab; the idle animation is played through its animator.
    /// </summary>
    public class CollectNpcGraphicController : MonoBehaviour
    {
        [SerializeField] private Animator m_animator;

        private string m_npcIdleAnim;

        public string NpcIdleAnim
        {
            get { return m_npcIdleAnim; }
            set
            {
                m_npcIdleAnim = value;
                Animator animator = m_animator ? m_animator : GetComponent<Animator>();
                if (animator && !string.IsNullOrEmpty(value))
                {
                    animator.SetTrigger(value);
                }
            }
        }
    }
}
