// Stand-in for Resources, ScriptableObject, TextAsset, JsonUtility and PlayerPrefs over files (Unity engine is not available here).
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    /// <summary>
    /// Only the width and height are read from the PNG header, as big-endian integers at bytes 16
    /// and 20, or zero if the file is shorter; no pixels are loaded, unlike Unity, which decodes
    /// the image.
    /// </summary>
    public static class Resources
    {
        internal static readonly Dictionary<(string, Type), Object> s_cache = new Dictionary<(string, Type), Object>();

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        public static Object Load(string path, Type type)
        {
            if (s_cache.TryGetValue((path, type), out var cached) && cached) return cached;
            var asset = Find(path, type);
            if (asset) s_cache[(path, type)] = asset;
            return asset;
        }

        static Object Find(string path, Type type)
        {
            if (EngineHost.s_assets.TryGetValue(path, out var registered))
            {
                if (registered is GameObject go && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
                return type.IsInstanceOfType(registered) ? registered : null;
            }
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            string name = Path.GetFileName(path);
            if (File.Exists(file + ".json"))
            {
                string text = File.ReadAllText(file + ".json");
                if (type.IsAssignableFrom(typeof(TextAsset))) return new TextAsset(text) { name = name };
                if (!typeof(ScriptableObject).IsAssignableFrom(type) || type.IsAbstract) return null;
                var so = (ScriptableObject)Activator.CreateInstance(type, true);
                so.name = name;
                JsonUtility.FromJsonOverwrite(text, so);
                ScriptableObject.Created(so);
                return so;
            }
            if (File.Exists(file + ".png"))
            {
                var bytes = File.ReadAllBytes(file + ".png");
                var tex = new Texture2D(ReadInt(bytes, 16), ReadInt(bytes, 20)) { name = name };
                if (type.IsAssignableFrom(typeof(Texture2D))) return tex;
                if (type == typeof(Sprite)) return Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
            }
            return null;
        }

        static int ReadInt(byte[] b, int at) => b.Length < at + 4 ? 0 : b[at] << 24 | b[at + 1] << 16 | b[at + 2] << 8 | b[at + 3];

        /// <summary>
        /// The asset is loaded at once and is ready when this returns, while Unity loads it in the
        /// background over later frames.
        /// </summary>
        public static ResourceRequest LoadAsync<T>(string path) where T : Object => new ResourceRequest { asset = Load<T>(path) };

        /// <summary>
        /// Frees nothing in this stub, unlike Unity, which unloads assets that are no longer
        /// referenced.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation();
    }

    public class ScriptableObject : Object
    {
        internal static void Created(ScriptableObject so)
        {
            EngineHost.Send(so, "Awake");
            EngineHost.Send(so, "OnEnable");
        }
    }

    public class TextAsset : Object
    {
        private string m_text;
        public TextAsset(string text) { m_text = text; }
        public string text => m_text;
    }

    public static class JsonUtility
    {
        class FieldsOnly : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type type)
            {
                var list = new List<MemberInfo>();
                for (var t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(ScriptableObject); t = t.BaseType)
                {
                    var own = new List<MemberInfo>();
                    foreach (var f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                        if (!f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !typeof(Object).IsAssignableFrom(f.FieldType)
                            && !typeof(Delegate).IsAssignableFrom(f.FieldType))
                            own.Add(f);
                    list.InsertRange(0, own);
                }
                return list;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var p = base.CreateProperty(member, memberSerialization);
                p.Readable = p.Writable = true;
                return p;
            }
        }

        static readonly JsonSerializerSettings s_settings = new JsonSerializerSettings
        {
            ContractResolver = new FieldsOnly(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
        };

        public static string ToJson(object obj) => ToJson(obj, false);

        public static string ToJson(object obj, bool prettyPrint) =>
            obj == null ? "" : JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, s_settings);

        public static void FromJsonOverwrite(string json, object objectToOverwrite) => JsonConvert.PopulateObject(json, objectToOverwrite, s_settings);
    }

    public static class PlayerPrefs
    {
        internal static string s_path;
        static JObject s_prefs = new JObject();

        static JObject Prefs()
        {
            if (s_path == Application.persistentDataPath) return s_prefs;
            s_path = Application.persistentDataPath;
            // Preferences live in a JSON file under persistentDataPath and are reloaded whenever
            // that path changes, unlike Unity's own platform store.
            string file = File();
            s_prefs = file != null && System.IO.File.Exists(file) ? JObject.Parse(System.IO.File.ReadAllText(file)) : new JObject();
            return s_prefs;
        }

        static string File() => string.IsNullOrEmpty(s_path) ? null : Path.Combine(s_path, "playerprefs.json");

        static void Set(string key, JToken value)
        {
            Prefs()[key] = value;
            // Every change is written to disk at once, whereas Unity writes preferences when Save
            // is called or the application quits.
            Save();
        }

        static JToken Get(string key, JTokenType type) => Prefs().TryGetValue(key, out var v) && v.Type == type ? v : null;

        public static void SetString(string key, string value) => Set(key, new JValue(value ?? ""));
        public static void SetInt(string key, int value) => Set(key, new JValue(value));
        public static string GetString(string key, string defaultValue) => Get(key, JTokenType.String)?.Value<string>() ?? defaultValue;
        public static int GetInt(string key, int defaultValue) => Get(key, JTokenType.Integer)?.Value<int>() ?? defaultValue;
        public static bool HasKey(string key) => Prefs().ContainsKey(key);

        public static void DeleteKey(string key)
        {
            if (Prefs().Remove(key)) Save();
        }

        public static void Save()
        {
            string file = File();
            if (file == null) return;
            Directory.CreateDirectory(s_path);
            System.IO.File.WriteAllText(file, Prefs().ToString());
        }
    }
}
