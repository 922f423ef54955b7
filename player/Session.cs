using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    /// <summary>
    /// One run of the game: the scenes, the commands and what `show` prints. Tests drive the game
    /// through the same calls.
    /// </summary>
    public static class Session
    {
        /// <summary>
        /// The scene list is registered before the first load, and one frame runs after it so the
        /// Collection scene is in place before the first command.
        /// </summary>
        public static void Start(string dataDir)
        {
            Directory.CreateDirectory(dataDir);
            Application.persistentDataPath = dataDir;
            EngineHost.Reset();
            Scenes.Register();
            EngineHost.LoadScene("Collection");
            EngineHost.Frame();
        }

        public static string Execute(string line)
        {
            // Runs of spaces count as one separator. For "click  Play 2", rest is "Play 2": the
            // line after its first word, trimmed.
            string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                return string.Empty;
            }
            string rest = line.Trim().Substring(words[0].Length).Trim();
            switch (words[0])
            {
                case "show":
                    return Show();
                case "click":
                    // The form is click NAME [N], where N is 1-based and defaults to 1. A
                    // non-numeric N throws from int.Parse. Success returns an empty string, and a
                    // miss returns a newline-ended message.
                    return Click(words.Length > 1 ? words[1] : string.Empty, words.Length > 2 ? int.Parse(words[2]) : 1)
                        ? string.Empty : "nothing to click: " + rest + "\n";
                case "wait":
                    // Seconds are parsed with '.' as the decimal mark whatever the machine's
                    // culture. The command needs an argument.
                    EngineHost.Run(float.Parse(words[1], CultureInfo.InvariantCulture));
                    return string.Empty;
                case "scene":
                    EngineHost.LoadScene(words[1]);
                    // One frame runs after the load, as in Start, so the new scene's objects exist
                    // for the next command.
                    EngineHost.Frame();
                    return string.Empty;
                default:
                    // Every other first word goes to Commands, together with the split words and
                    // the raw rest.
                    return Commands.Execute(words, rest);
            }
        }

        /// <summary>
        /// Active objects whose name is NAME, or whose path ends with /NAME, in hierarchy order.
        /// </summary>
        public static List<GameObject> FindAll(string name)
        {
            var found = new List<GameObject>();
            foreach (var root in EngineHost.Roots)
            {
                Collect(root.transform, root.name, name, found);
            }
            return found;
        }

        /// <summary>
        /// n is 1-based and must be at least 1. The call returns null when fewer than n objects
        /// match.
        /// </summary>
        public static GameObject Find(string name, int n = 1)
        {
            var found = FindAll(name);
            return found.Count >= n ? found[n - 1] : null;
        }

        static void Collect(Transform t, string path, string name, List<GameObject> found)
        {
            // activeSelf is checked before recursing, so an inactive object hides its whole
            // subtree even if its children are active.
            if (!t.gameObject.activeSelf)
            {
                return;
            }
            // The leading "/" makes only whole path segments match. "Button" matches
            // "Root/Play/Button" but not "Root/PlayButton", and "Play/Button" matches as a suffix.
            if (("/" + path).EndsWith("/" + name))
            {
                found.Add(t.gameObject);
            }
            foreach (Transform child in t)
            {
                Collect(child, path + "/" + child.name, name, found);
            }
        }

        public static bool Click(string name, int n = 1)
        {
            var go = Find(name, n);
            var button = go != null ? go.GetComponent<Button>() : null;
            // A frame runs even when nothing was clicked, so every command advances the game the
            // same way.
            bool clicked = button != null && EngineHost.Click(button);
            EngineHost.Frame();
            return clicked;
        }

        public static string Show()
        {
            var text = new StringBuilder();
            foreach (var root in EngineHost.Roots)
            {
                ShowObject(root.transform, 0, text);
            }
            var popups = QuameVio.Popups.NewPopupService.Instance;
            // With no popup service the line reads "popups: " with an empty list.
            text.Append("popups: ").Append(popups ? string.Join(", ", popups.OpenPopups.Select(p => p.name)) : string.Empty).Append('\n');
            text.Append(Scenes.SaveSummary());
            return text.ToString();
        }

        static void ShowObject(Transform t, int depth, StringBuilder text)
        {
            var go = t.gameObject;
            if (!go.activeSelf)
            {
                return;
            }
            // Indentation is two spaces per depth, which the output format depends on.
            text.Append(' ', depth * 2).Append(go.name);
            var label = go.GetComponent<Text>();
            if (label != null && label.enabled)
            {
                text.Append(" \"").Append(label.text).Append('"');
            }
            var image = go.GetComponent<Image>();
            if (image != null && image.enabled && image.sprite != null)
            {
                text.Append(" image=").Append(image.sprite.name);
            }
            var raw = go.GetComponent<RawImage>();
            if (raw != null && raw.texture != null)
            {
                text.Append(" texture=").Append(raw.texture.name);
            }
            var graphic = go.GetComponent<Graphic>();
            // Graphic alpha is printed only below 1, so an opaque object prints nothing. The
            // format "0.##" turns 0.333 into "0.33" and 0.5 into "0.5".
            if (graphic != null && graphic.enabled && graphic.color.a < 1f)
            {
                text.Append(" alpha=").Append(graphic.color.a.ToString("0.##", CultureInfo.InvariantCulture));
            }
            var group = go.GetComponent<CanvasGroup>();
            if (group != null)
            {
                // CanvasGroup alpha is printed always, so one object can show alpha twice.
                text.Append(" alpha=").Append(group.alpha.ToString("0.##", CultureInfo.InvariantCulture));
            }
            // Only the x scale is checked and printed.
            if (t.localScale.x != 1f)
            {
                text.Append(" scale=").Append(t.localScale.x.ToString("0.##", CultureInfo.InvariantCulture));
            }
            var animator = go.GetComponent<Animator>();
            if (animator != null)
            {
                // Each integer parameter prints as " key=value", in the order Integers yields
                // them.
                text.Append(string.Concat(animator.Integers.Select(p => " " + p.Key + "=" + p.Value)));
            }
            var button = go.GetComponent<Button>();
            if (button != null)
            {
                text.Append(button.interactable ? " [button]" : " [button, off]");
            }
            text.Append('\n');
            foreach (Transform child in t)
            {
                ShowObject(child, depth + 1, text);
            }
        }
    }
}
