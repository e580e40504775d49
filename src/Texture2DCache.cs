using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shares the UI textures (names under App.uiTexturesPath, such as "Items/sword_1") between the
/// views that show them: each GetTexture is a use, and a texture is let go when ReleaseTexture
/// has ended all its uses.
/// </summary>
public static class Texture2DCache
{
    private class Entry
    {
        public Texture2D texture;
        public int uses;
    }

    private static readonly Dictionary<string, Entry> _textures = new Dictionary<string, Entry>();

    /// <summary>
    /// The texture, loaded on its first use; null when there is none.
    /// </summary>
    public static Texture2D GetTexture(string name)
    {
        Entry entry;
        if (!_textures.TryGetValue(name, out entry))
        {
            entry = new Entry();
            entry.texture = AssetBundlesUtils.LoadTexture(App.uiTexturesPath + name) as Texture2D;
            _textures[name] = entry;
        }
        entry.uses++;
        return entry.texture;
    }

    /// <summary>
    /// Ends one use of the texture.
    /// </summary>
    public static void ReleaseTexture(string name)
    {
        Entry entry;
        if (_textures.TryGetValue(name, out entry) && --entry.uses <= 0)
        {
            _textures.Remove(name);
        }
    }
}
