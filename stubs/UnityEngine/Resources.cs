// Stand-in for the engine's Resources and TextAsset: assets read from files under the content root; missing art comes back as a blank placeholder named after its path, a missing text asset as null.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        private readonly byte[] _bytes;

        public TextAsset(string text) : this(Encoding.UTF8.GetBytes(text ?? "")) { }
        internal TextAsset(byte[] bytes) { _bytes = bytes; name = ""; }

        public byte[] bytes => (byte[])_bytes.Clone();

        public string text
        {
            get
            {
                int skip = _bytes.Length >= 3 && _bytes[0] == 0xEF && _bytes[1] == 0xBB && _bytes[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(_bytes, skip, _bytes.Length - skip);
            }
        }

        public override string ToString() => text;
    }

    public static class Resources
    {
        private static readonly Dictionary<string, Object> s_cache = new Dictionary<string, Object>();

        private static readonly string[] s_textureExtensions = { ".png", ".jpg", ".jpeg", ".tga", ".psd", ".bmp", ".gif", ".tif", ".exr" };
        private static readonly string[] s_audioExtensions = { ".wav", ".mp3", ".ogg", ".aif", ".aiff" };

        /// <summary>The file for a resource path: the content root, then Assets/, then Assets/Resources/; the exact name first, then the name with any extension.</summary>
        internal static string FindFile(string path)
        {
            if (string.IsNullOrEmpty(path)) return null;
            string root = Application.ContentRoot;
            // Unity's Resources.Load searches only Resources folders and expects a path without
            // extension, whereas here the content root and Assets are searched too, and the exact
            // name is tried first, so a path with its extension also loads.
            foreach (string dir in new[] { root, Path.Combine(root, "Assets"), Path.Combine(root, "Assets", "Resources") })
            {
                string full = Path.Combine(dir, path);
                if (File.Exists(full)) return full;
                string folder = Path.GetDirectoryName(full);
                if (!Directory.Exists(folder)) continue;
                string file = Path.GetFileName(full);
                string[] matches = Directory.GetFiles(folder, file + ".*");
                Array.Sort(matches, StringComparer.Ordinal);
                foreach (string m in matches)
                    if (Path.GetFileNameWithoutExtension(m) == file && !m.EndsWith(".meta", StringComparison.OrdinalIgnoreCase)) return m;
            }
            return null;
        }

        private static bool HasExtension(string file, string[] extensions)
        {
            string ext = Path.GetExtension(file).ToLowerInvariant();
            return Array.IndexOf(extensions, ext) >= 0;
        }

        public static Object Load(string path) => Load(path, typeof(Object));

        public static Object Load(string path, Type systemTypeInstance)
        {
            Type type = systemTypeInstance ?? typeof(Object);
            string key = Application.ContentRoot + "|" + path + "|" + type.FullName;
            Object cached;
            if (s_cache.TryGetValue(key, out cached) && !Object.IsNull(cached)) return cached;
            // A missing file still gives a placeholder for most types here, such as a 0x0
            // Texture2D or an empty GameObject, with only TextAsset giving null, and the asked
            // type is not checked against the file, whereas Unity returns null in both cases.
            Object asset = Create(path, type, FindFile(path));
            if ((object)asset != null) s_cache[key] = asset;
            return asset;
        }

        private static Object Create(string path, Type type, string file)
        {
            string name = Path.GetFileName(path);
            bool wantsText = type == typeof(TextAsset) || (type == typeof(Object) && file != null && !HasExtension(file, s_textureExtensions) && !HasExtension(file, s_audioExtensions) && !file.EndsWith(".prefab", StringComparison.OrdinalIgnoreCase) && !file.EndsWith(".mat", StringComparison.OrdinalIgnoreCase));
            if (wantsText)
            {
                if (file == null) return null;
                TextAsset t = new TextAsset(File.ReadAllBytes(file));
                t.name = name;
                return t;
            }
            Object asset;
            if (type == typeof(Texture) || type == typeof(Texture2D) || (type == typeof(Object) && file != null && HasExtension(file, s_textureExtensions))) asset = new Texture2D(0, 0);
            else if (type == typeof(AudioClip) || (type == typeof(Object) && file != null && HasExtension(file, s_audioExtensions))) asset = new AudioClip();
            else if (type == typeof(Material) || (type == typeof(Object) && file != null && file.EndsWith(".mat", StringComparison.OrdinalIgnoreCase))) asset = new Material((Shader)null);
            else if ((type == typeof(GameObject) || type == typeof(Object)) && file != null && file.EndsWith(".prefab", StringComparison.OrdinalIgnoreCase)) asset = Prefab.Load(file, name);
            else if (type == typeof(GameObject) || type == typeof(Object)) asset = new GameObject(name, true);
            else if (typeof(Component).IsAssignableFrom(type) && file != null && file.EndsWith(".prefab", StringComparison.OrdinalIgnoreCase)) return Prefab.Load(file, name).GetComponent(type);
            else if (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract)
            {
                GameObject go = new GameObject(name, true);
                asset = Engine.AddComponent(go, type, false);
            }
            else if (typeof(Object).IsAssignableFrom(type) && !type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null) asset = (Object)Activator.CreateInstance(type);
            else return null;
            asset.name = name;
            return asset;
        }

        /// <summary>An editor-only call: outside the editor it finds nothing.</summary>
        public static Object LoadAssetAtPath(string assetPath, Type type) => null;

        public static void UnloadAsset(Object assetToUnload)
        {
            // Only the cache entries for the asset are dropped here, so the next Load makes a new
            // object, whereas Unity unloads the asset from memory.
            if ((object)assetToUnload == null) return;
            List<string> keys = new List<string>();
            foreach (KeyValuePair<string, Object> kv in s_cache) if (ReferenceEquals(kv.Value, assetToUnload)) keys.Add(kv.Key);
            foreach (string k in keys) s_cache.Remove(k);
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            // The operation is already complete on return here, whereas Unity's unloads in the
            // background and finishes later.
            AsyncOperation op = new AsyncOperation();
            op.Complete();
            return op;
        }

        internal static void Reset() => s_cache.Clear();
    }
}
