// Stand-in for Unity's textures, sprites, renderers, audio, Animator and CanvasGroup (Unity engine is not available here).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Textures, sprites, renderers and canvas groups only hold values, and PlayOneShot only logs
    /// the clip name instead of playing sound.
    /// </summary>
    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public sealed class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            // Ignores rect and pivot, which Unity uses to cut and place the sprite.
            return new Sprite { texture = texture, name = texture == null ? "" : texture.name };
        }
    }

    public class Renderer : Component
    {
        public string sortingLayerName { get; set; } = "Default";
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Color color { get; set; } = Color.white;
        public Sprite sprite { get; set; }
    }

    public sealed class AudioClip : Object { }

    public sealed class AudioSource : Behaviour
    {
        public void PlayOneShot(AudioClip clip) => Debug.Log("PlayOneShot " + (clip == null ? "null" : clip.name));
    }

    public sealed class Animator : Behaviour
    {
        [NonSerialized] private Dictionary<string, int> m_ints = new Dictionary<string, int>();
        [NonSerialized] private Dictionary<string, bool> m_bools = new Dictionary<string, bool>();
        [NonSerialized] public List<string> Triggers = new List<string>();
        public IEnumerable<KeyValuePair<string, int>> Integers => m_ints;

        public void SetInteger(string name, int value) => m_ints[name] = value;
        public int GetInteger(string name) => m_ints.TryGetValue(name, out var v) ? v : 0;
        public void SetBool(string name, bool value) => m_bools[name] = value;
        public bool GetBool(string name) => m_bools.TryGetValue(name, out var v) && v;
        public void SetTrigger(string name) => Triggers.Add(name);
        /// <summary>
        /// Always returns an all-zero state, whatever the layer index.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo();

        public static int StringToHash(string name)
        {
            uint h = 2166136261;
            foreach (char c in name ?? "") h = (h ^ c) * 16777619;
            return (int)h;
        }
    }

    public struct AnimatorStateInfo
    {
        public int fullPathHash => 0;
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
    }
}
