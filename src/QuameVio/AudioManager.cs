using UnityEngine;

namespace QuameVio
{
    /// <summary>
    /// Plays the game's sound effects; instance is the component that woke last.
    /// </summary>
    public class AudioManager : MonoBehaviour
    {
        public static AudioManager instance;

        [SerializeField]
        private AudioSource m_sfxSource;

        private void Awake()
        {
            // The instance that woke last replaces any earlier one.
            instance = this;
        }

        private void OnDestroy()
        {
            // Only the current instance clears the field, so destroying an older one keeps the
            // newer one reachable.
            if (instance == this)
            {
                instance = null;
            }
        }

        public void PlaySoundEffect(AudioClip clip)
        {
            // A null clip logs a warning and never reaches PlayOneShot.
            if (clip == null)
            {
                LogIt.Warn(this, "Cannot play a null clip");
                return;
            }
            m_sfxSource.PlayOneShot(clip);
        }
    }
}
