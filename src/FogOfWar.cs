using System;
using UnityEngine;

/// <summary>
/// The map's fog of war. It covers the square of its object's scale across (x and z), centred on
/// the object, split into resolution x resolution cells; each cell of the mask holds how far it is
/// revealed, from 0 (fogged) to 255 (clear). Radii are given in cells, and a circle only ever
/// clears: a cell never fogs again. Circles are bounded: cells outside the map are left out. The
/// state is the mask, saved as bytes: its width and height (two bytes each, low byte first), then
/// the cells row by row.
/// </summary>
public class FogOfWar : FogOfWarBase
{
    /// <summary>
    /// Cells along each side of the map.
    /// </summary>
    public int resolution = 32;

    private const int HEADER_SIZE = 4;

    private byte[] _mask;

    /// <summary>
    /// A soft circle: the cells within radius are cleared and the cells of the next ring in part,
    /// the less the farther out, so that a growing circle clears the fog smoothly.
    /// </summary>
    public override void PostCircleBounded(Vector3 position, float radius)
    {
        Post(position, radius, true);
    }

    /// <summary>
    /// A hard circle: the cell under the position and the cells within radius are cleared at once,
    /// nothing in part.
    /// </summary>
    public override void PostMaskCircleBounded(Vector3 position, float radius)
    {
        Post(position, radius, false);
    }

    public override byte[] Serialize()
    {
        byte[] mask = GetMask();
        byte[] data = new byte[HEADER_SIZE + mask.Length];
        data[0] = (byte)(resolution & 0xFF);
        data[1] = (byte)(resolution >> 8);
        data[2] = (byte)(resolution & 0xFF);
        data[3] = (byte)(resolution >> 8);
        Buffer.BlockCopy(mask, 0, data, HEADER_SIZE, mask.Length);
        return data;
    }

    /// <summary>
    /// Data saved for a mask of another size (the map has changed) is not taken; the fog stays as
    /// it is.
    /// </summary>
    public override void Deserialize(byte[] data)
    {
        byte[] mask = GetMask();
        // An empty save holds no fog (the map was never shown).
        if (data.Length == 0)
        {
            return;
        }

        if (data.Length < HEADER_SIZE)
        {
            Debug.LogWarning("Fog of war data too short: " + data.Length + " bytes.");
            return;
        }

        int width = data[0] | (data[1] << 8);
        int height = data[2] | (data[3] << 8);
        if (width != resolution || height != resolution || data.Length - HEADER_SIZE != mask.Length)
        {
            Debug.LogWarning("Fog of war data of " + width + "x" + height + " cells does not fit the map's " + resolution + "x" + resolution + "; the fog is left as it is.");
            return;
        }

        Buffer.BlockCopy(data, HEADER_SIZE, mask, 0, mask.Length);
    }

    /// <summary>
    /// The mask, made all fogged on first use (the object's scale is set by then).
    /// </summary>
    private byte[] GetMask()
    {
        if (_mask == null)
        {
            _mask = new byte[resolution * resolution];
        }
        return _mask;
    }

    /// <summary>
    /// Size of a cell in world units along x and z.
    /// </summary>
    private Vector2 CellSize()
    {
        Vector3 size = transform.lossyScale;
        return new Vector2(Mathf.Abs(size.x) / resolution, Mathf.Abs(size.z) / resolution);
    }

    /// <summary>
    /// The position in cells from the map's corner of least x and z (cell (i, j) spans i..i+1,
    /// j..j+1).
    /// </summary>
    private Vector2 ToCells(Vector3 position)
    {
        Vector2 cell = CellSize();
        Vector3 size = transform.lossyScale;
        Vector3 corner = transform.position - new Vector3(Mathf.Abs(size.x), 0f, Mathf.Abs(size.z)) / 2f;
        return new Vector2((position.x - corner.x) / cell.x, (position.z - corner.z) / cell.y);
    }

    private void Post(Vector3 position, float radius, bool soft)
    {
        byte[] mask = GetMask();
        Vector2 centre = ToCells(position);
        radius = Mathf.Max(0f, radius);
        // The soft rim is one cell wide.
        float reach = soft ? radius + 1f : radius;

        int minX = Mathf.Max(0, Mathf.FloorToInt(centre.x - reach));
        int maxX = Mathf.Min(resolution - 1, Mathf.FloorToInt(centre.x + reach));
        int minY = Mathf.Max(0, Mathf.FloorToInt(centre.y - reach));
        int maxY = Mathf.Min(resolution - 1, Mathf.FloorToInt(centre.y + reach));

        int centreX = Mathf.FloorToInt(centre.x);
        int centreY = Mathf.FloorToInt(centre.y);

        for (int y = minY; y <= maxY; y++)
        {
            for (int x = minX; x <= maxX; x++)
            {
                float distance = Vector2.Distance(centre, new Vector2(x + 0.5f, y + 0.5f));
                float clear;
                if (x == centreX && y == centreY)
                {
                    // The cell under the position is always cleared.
                    clear = 1f;
                }
                else if (soft)
                {
                    clear = Mathf.Clamp01(reach - distance);
                }
                else
                {
                    clear = distance <= radius ? 1f : 0f;
                }

                byte value = (byte)Mathf.RoundToInt(clear * 255f);
                int index = y * resolution + x;
                if (value > mask[index])
                {
                    mask[index] = value;
                }
            }
        }
    }
}
