using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lines up sprites in a row centred on its own object: each added sprite becomes a child,
/// and the visible ones sit side by side, spacing apart, in the order they were added.
/// </summary>
public class UISpritesAlligner : MonoBehaviour
{
    /// <summary>
    /// Gap between two neighbouring sprites.
    /// </summary>
    public float spacing;

    public List<SpriteRoot> sprites = new List<SpriteRoot>();

    /// <summary>
    /// Adds the object by the sprite on it; an object without a sprite only becomes a child.
    /// </summary>
    public void AddObject(GameObject go)
    {
        SpriteRoot sprite = go.GetComponent<SpriteRoot>();
        if (sprite != null)
        {
            AddSprite(sprite);
            return;
        }
        Vector3 scale = go.transform.localScale;
        go.transform.parent = transform;
        go.transform.localScale = scale;
    }

    public void AddSprite(SpriteRoot sprite)
    {
        Vector3 scale = sprite.transform.localScale;
        sprite.transform.parent = transform;
        sprite.transform.localScale = scale;
        sprites.Add(sprite);
        Reposition();
    }

    /// <summary>
    /// Destroys the lined-up objects and empties the row.
    /// </summary>
    public void Reset()
    {
        foreach (SpriteRoot sprite in sprites)
        {
            if (sprite != null)
            {
                Destroy(sprite.gameObject);
            }
        }
        sprites.Clear();
    }

    /// <summary>
    /// Places the visible sprites again, for example after one was shown or hidden.
    /// </summary>
    public void Reposition()
    {
        float x = -GetLength() / 2f;
        foreach (SpriteRoot sprite in sprites)
        {
            if (!IsShown(sprite))
            {
                continue;
            }
            float width = Width(sprite);
            Vector3 position = sprite.transform.localPosition;
            sprite.transform.localPosition = new Vector3(x + width / 2f, 0f, position.z);
            x += width + spacing;
        }
    }

    /// <summary>
    /// Length of the row of visible sprites, the gaps included.
    /// </summary>
    public float GetLength()
    {
        float length = 0f;
        int count = 0;
        foreach (SpriteRoot sprite in sprites)
        {
            if (IsShown(sprite))
            {
                length += Width(sprite);
                count++;
            }
        }
        return count > 0 ? length + spacing * (count - 1) : 0f;
    }

    /// <summary>
    /// Height of the tallest visible sprite.
    /// </summary>
    public float GetMaxSize()
    {
        float size = 0f;
        foreach (SpriteRoot sprite in sprites)
        {
            if (IsShown(sprite))
            {
                size = Mathf.Max(size, sprite.height * sprite.transform.localScale.y);
            }
        }
        return size;
    }

    private static bool IsShown(SpriteRoot sprite)
    {
        return sprite != null && sprite.gameObject.active;
    }

    private static float Width(SpriteRoot sprite)
    {
        return sprite.width * sprite.transform.localScale.x;
    }
}
