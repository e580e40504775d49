/*
 * A 10x10 field of unit cells gets a wall in column 5 across rows 0 to 7. PSContext.GetBestPath is
 * asked for a path between cells on the two sides of the wall. The second test also walls rows 8
 * and 9, so that no way through is left.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class PathfindingTests
{
    /// <summary>A 10x10 room with a wall at column 5 from row 0 to row 7: the path must go round its top.</summary>
    static PSField RoomWithWall()
    {
        // With cells of 1, the point (1.5, 1.5) falls in cell (1, 1) and the point (8.5, 1.5)
        // falls in cell (8, 1).
        var field = new PSField(0f, 10f, 0f, 10f, 1f, new PSContext());
        for (int y = 0; y < 8; y++)
        {
            field.SetWall(true, 5, y, false);
        }
        return field;
    }

    [Fact]
    public void PathGoesAroundTheWall()
    {
        PSField field = RoomWithWall();

        bool found = PSContext.GetBestPath(out LinkedList<Vertex.Vector> path, field, new Vector2(1.5f, 1.5f), new Vector2(8.5f, 1.5f));

        Assert.True(found);
        // The list runs from the target cell at x = 8 back to the start cell at x = 1.
        Assert.Equal(8, path.First.Value.x);
        Assert.Equal(1, path.Last.Value.x);
        Assert.All(path, v => Assert.False(field.IsWall(v)));
        // Rows 8 and 9 of column 5 are the only gap, so the path must pass through one of them.
        Assert.Contains(path, v => v.x == 5 && v.y >= 8);
        // Each step moves to a neighbouring cell.
        var cells = path.ToList();
        for (int i = 1; i < cells.Count; i++)
        {
            // A step may change x and y together by one, so diagonal steps count as neighbouring
            // cells.
            Assert.True(Mathf.Abs(cells[i].x - cells[i - 1].x) <= 1 && Mathf.Abs(cells[i].y - cells[i - 1].y) <= 1);
        }
    }

    [Fact]
    public void NoPathIntoAClosedRoom()
    {
        PSField field = RoomWithWall();
        // These two walls close the gap above the wall, so the right half has no way in.
        field.SetWall(true, 5, 8, false);
        field.SetWall(true, 5, 9, false);

        Assert.False(PSContext.GetBestPath(out LinkedList<Vertex.Vector> path, field, new Vector2(1.5f, 1.5f), new Vector2(8.5f, 1.5f)));
    }
}
