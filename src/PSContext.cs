using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Builds the path fields of the dungeon rooms and holds the helpers the moving actions use on
/// them: dynamic obstacles, free positions, the best path and the step along it.
/// Dynamic obstacles far from the mover become dynamic walls; the hard ones, close to it, only
/// weigh the cells, so the mover can still leave them. RemoveDynamicAndHardInfo clears both.
/// </summary>
public class PSContext
{
	/// <summary>
	/// Positions closer than this count as the same place.
	/// </summary>
	public static float error = 0.1f;

	/// <summary>
	/// Weight of the cell under the centre of a hard obstacle; it falls off to 1 at the edge.
	/// </summary>
	private const int MAX_HARD_WEIGHT = 10;

	public BitArray[] GetEmptyBitField(int width, int height)
	{
		var field = new BitArray[width];
		for (int x = 0; x < width; x++)
		{
			field[x] = new BitArray(height);
		}
		return field;
	}

	/// <summary>
	/// Copies the static walls of cells [left_, right_) by [bottom_, top_) of other.
	/// </summary>
	public BitArray[] GetFilledBitField(PSField other, int left_, int right_, int bottom_, int top_)
	{
		var field = GetEmptyBitField(right_ - left_, top_ - bottom_);
		for (int x = left_; x < right_; x++)
		{
			for (int y = bottom_; y < top_; y++)
			{
				field[x - left_][y - bottom_] = other.IsWall(x, y);
			}
		}
		return field;
	}

	/// <summary>
	/// Field of a room for an agent of the given radius: the square around the room's border area
	/// (its location's scale is the area's radius), with walls where the agent would overlap the
	/// border or a static obstacle.
	/// </summary>
	public PSField CalculateField(Vector2 borderPosition, float borderScale, float radius, float size, List<ObstaclePS> staticObstacles)
	{
		float halfWidth = borderScale;
		float halfHeight = borderScale;
		var field = new PSField(borderPosition.x - halfWidth, borderPosition.x + halfWidth,
			borderPosition.y - halfHeight, borderPosition.y + halfHeight, size, this);

		for (int x = 0; x < field.width; x++)
		{
			for (int y = 0; y < field.height; y++)
			{
				Vector2 p = field.PositionByVertex(x, y);
				if (p.x - field.left < radius || field.right - p.x < radius || p.y - field.bottom < radius || field.top - p.y < radius)
				{
					field.SetWall(true, x, y, false);
				}
			}
		}
		if (null != staticObstacles)
		{
			foreach (var obstacle in staticObstacles)
			{
				ForEachCellInCircle(field, obstacle.position, obstacle.radius + radius, (x, y, d) => field.SetWall(true, x, y, false));
			}
		}
		return field;
	}

	/// <summary>
	/// Walls every cell of field outside the quadrilateral given by, for each edge, the foot of
	/// the perpendicular from the opposite corner and the vector from that corner to it.
	/// </summary>
	public void checkBorders(PSField field, Vector2 orthoCtoAB, Vector2 orthoDtoBC, Vector2 orthoAtoCD, Vector2 orthoBtoDA,
		Vector2 CtoAB, Vector2 DtoBC, Vector2 AtoCD, Vector2 BtoDA)
	{
		for (int x = 0; x < field.width; x++)
		{
			for (int y = 0; y < field.height; y++)
			{
				Vector2 p = field.PositionByVertex(x, y);
				if (0 < Vector2.Dot(p - orthoCtoAB, CtoAB) || 0 < Vector2.Dot(p - orthoDtoBC, DtoBC) ||
					0 < Vector2.Dot(p - orthoAtoCD, AtoCD) || 0 < Vector2.Dot(p - orthoBtoDA, BtoDA))
				{
					field.SetWall(true, x, y, false);
				}
			}
		}
	}

	/// <summary>
	/// Replaces the field's dynamic walls with those of obstacles, grown by the agent's radius.
	/// </summary>
	public static void AddDynamic(PSField field, List<ObstaclePS> obstacles, float radius)
	{
		RemoveDynamicAndHardInfo(field);
		if (null == field.dynamicField)
		{
			field.dynamicField = new int[field.width][];
			for (int x = 0; x < field.width; x++)
			{
				field.dynamicField[x] = new int[field.height];
			}
		}
		foreach (var obstacle in obstacles)
		{
			ForEachCellInCircle(field, obstacle.position, obstacle.radius + radius, (x, y, d) => field.SetWall(true, x, y, true));
		}
	}

	/// <summary>
	/// Like AddDynamic, and the cells under the hard obstacles get weights that grow towards
	/// their centres.
	/// </summary>
	public static void AddDynamic(PSField field, List<ObstaclePS> obstacles, List<ObstaclePS> hardObstacles, float radius)
	{
		AddDynamic(field, obstacles, radius);
		field.weights = new SortedList<Vertex.Vector, int>(PathSearcher._comparer);
		foreach (var obstacle in hardObstacles)
		{
			float r = obstacle.radius + radius;
			ForEachCellInCircle(field, obstacle.position, r, (x, y, d) =>
				field.SetWeight(x, y, 1 + Mathf.FloorToInt((MAX_HARD_WEIGHT - 1) * (1 - d / r))));
		}
	}

	/// <summary>
	/// Drops the dynamic walls (by moving on the id they are marked with) and the weights.
	/// </summary>
	public static void RemoveDynamicAndHardInfo(PSField field)
	{
		field.dynamicFieldId++;
		field.weights = null;
	}

	/// <summary>
	/// Path from start to finish over the field's free cells, listed from the finish cell back to
	/// the start cell.
	/// </summary>
	public static bool GetBestPath(out LinkedList<Vertex.Vector> path, PSField field, Vector2 start, Vector2 finish)
	{
		return new PathSearcher(field).GetBestPath(field.VertexByPosition(start), field.VertexByPosition(finish), out path);
	}

	/// <summary>
	/// One step of speed * deltaTime along path (finish first, as GetBestPath gives it) towards
	/// finish. Waypoints already reached, or that a free straight line lets the actor skip, are
	/// dropped from the path's end; the step is pushed out of the dynamic obstacles it enters.
	/// next is 1 while moving, 0 on arrival (the finish is returned) and -1 when the step runs
	/// into a wall (the position is returned unchanged).
	/// </summary>
	public static Vector2 NextPosWithCorrection(float deltaTime, LinkedList<Vertex.Vector> path, Vector2 position, Vector2 finish,
		float speed, out int next, PSField field, float radius, List<ObstaclePS> dynamicObstacles)
	{
		float step = speed * deltaTime;
		Vertex.Vector current = field.VertexByPosition(position);
		while (1 < path.Count && SameVertex(path.Last.Value, current))
		{
			path.RemoveLast();
		}
		while (1 < path.Count && field.RangeIsFree(current, path.Last.Previous.Value))
		{
			path.RemoveLast();
		}

		Vector2 target = 1 < path.Count ? field.PositionByVertex(path.Last.Value) : finish;
		Vector2 delta = target - position;
		if (1 >= path.Count && delta.magnitude <= step)
		{
			next = 0;
			return finish;
		}

		Vector2 newPosition = position + delta.normalized * Mathf.Min(step, delta.magnitude);
		if (null != dynamicObstacles)
		{
			foreach (var obstacle in dynamicObstacles)
			{
				float minDistance = obstacle.radius + radius;
				Vector2 away = newPosition - obstacle.position;
				// Only a step that comes closer to an obstacle it overlaps is pushed out.
				if (away.magnitude < minDistance && away.magnitude < (position - obstacle.position).magnitude && 0 < away.magnitude)
				{
					newPosition = obstacle.position + away.normalized * minDistance;
				}
			}
		}

		if (field.IsWall(field.VertexByPosition(newPosition)) && !field.IsWall(current))
		{
			next = -1;
			return position;
		}
		next = 1;
		return newPosition;
	}

	/// <summary>
	/// Free cell (no wall, no weight) nearest to finish, and of those nearest to start.
	/// </summary>
	public static bool TryGetFreeFinish(PSField field, Vector2 start, Vector2 finish, out Vertex.Vector result)
	{
		Vertex.Vector finishV = field.VertexByPosition(finish);
		Vertex.Vector startV = field.VertexByPosition(start);
		Vertex.Vector[] area;
		new PathSearcher(field).GetFreeArea(finishV, 0, Mathf.Max(field.width, field.height), true, out area);

		result = finishV;
		bool found = false;
		int bestToFinish = int.MaxValue;
		int bestToStart = int.MaxValue;
		foreach (var v in area)
		{
			if (0 < field.GetWeight(v))
			{
				continue;
			}
			int toFinish = PathSearcher.GoalDistEstimate(v, finishV);
			int toStart = PathSearcher.GoalDistEstimate(v, startV);
			if (toFinish < bestToFinish || (toFinish == bestToFinish && toStart < bestToStart))
			{
				bestToFinish = toFinish;
				bestToStart = toStart;
				result = v;
				found = true;
			}
		}
		return found;
	}

	/// <summary>
	/// Point on the way from start to finish nearest to finish whose cell is free and can be
	/// reached from start in a straight line.
	/// </summary>
	public static bool TryGetFreeNearest(PSField field, Vector2 start, Vector2 finish, out Vector2 result)
	{
		Vertex.Vector startV = field.VertexByPosition(start);
		Vector2 way = finish - start;
		float length = way.magnitude;
		Vector2 direction = 0 < length ? way / length : Vector2.zero;
		for (float distance = length; 0 < distance; distance -= field.size_half)
		{
			Vector2 p = start + direction * distance;
			Vertex.Vector v = field.VertexByPosition(p);
			if (!field.IsWall(v) && field.RangeIsFree(startV, v))
			{
				result = p;
				return true;
			}
		}
		result = start;
		return false;
	}

	/// <summary>
	/// Free cells between minRadius and maxRadius (world units) from center that a path from
	/// center reaches; result is false when center itself is a wall.
	/// </summary>
	public static Vertex.Vector[] FindFreeAreaInCircleForPath(Vector2 center, float minRadius, float maxRadius, PSField field, out bool result)
	{
		Vertex.Vector[] area;
		result = new PathSearcher(field).GetFreeAreaForPath(field.VertexByPosition(center),
			CellsFloor(field, minRadius), CellsCeil(field, maxRadius), out area);
		return area;
	}

	/// <summary>
	/// A random cell of FindFreeAreaInCircleForPath; center when there is none.
	/// </summary>
	public static Vector2 FindRandomFreePositionInCircleForPath(Vector2 center, float minRadius, float maxRadius, PSField field, out bool result)
	{
		var area = FindFreeAreaInCircleForPath(center, minRadius, maxRadius, field, out result);
		result = result && 0 < area.Length;
		return result ? field.PositionByVertex(area[Random.Range(0, area.Length)]) : center;
	}

	/// <summary>
	/// A random free cell between minRadius and maxRadius (world units) from center; center when
	/// there is none.
	/// </summary>
	public static Vector2 FindRandomFreePositionInCircle(Vector2 center, float minRadius, float maxRadius, PSField field, out bool result)
	{
		var area = FreeArea(center, minRadius, maxRadius, false, field);
		result = 0 < area.Length;
		return result ? field.PositionByVertex(area[Random.Range(0, area.Length)]) : center;
	}

	/// <summary>
	/// The free cell between minRadius and maxRadius (world units) from center nearest to it;
	/// center when there is none. The field is already built for the agent's radius.
	/// </summary>
	public static Vector2 FindNearestFreePositionInCircle(Vector2 center, float minRadius, float maxRadius, float radius, PSField field, out bool result)
	{
		var area = FreeArea(center, minRadius, maxRadius, true, field);
		result = 0 < area.Length;
		return result ? field.PositionByVertex(area[0]) : center;
	}

	/// <summary>
	/// One random try: a point at a random distance between minDistance and maxDistance from
	/// center (limited to the field's size); result tells whether it is inside the field and free.
	/// </summary>
	public static Vector2 FindRandomFreePosition(Vector2 center, PSField field, out bool result, float minDistance, float maxDistance)
	{
		float fieldSize = new Vector2(field.right - field.left, field.top - field.bottom).magnitude;
		float min = Mathf.Max(0, minDistance);
		float max = Mathf.Min(maxDistance, fieldSize);
		float angle = Random.Range(0f, 2f * Mathf.PI);
		Vector2 p = center + new Vector2(Mathf.Cos(angle), Mathf.Sin(angle)) * Random.Range(min, Mathf.Max(min, max));
		result = !field.IsWall(field.VertexByPosition(p));
		return p;
	}

	private static Vertex.Vector[] FreeArea(Vector2 center, float minRadius, float maxRadius, bool sortByDist, PSField field)
	{
		Vertex.Vector[] area;
		new PathSearcher(field).GetFreeArea(field.VertexByPosition(center), CellsFloor(field, minRadius), CellsCeil(field, maxRadius), sortByDist, out area);
		return area;
	}

	private static int CellsFloor(PSField field, float distance)
	{
		return Mathf.Max(0, Mathf.FloorToInt(distance / field.size));
	}

	private static int CellsCeil(PSField field, float distance)
	{
		return Mathf.Max(0, Mathf.CeilToInt(distance / field.size));
	}

	private static bool SameVertex(Vertex.Vector v1, Vertex.Vector v2)
	{
		return v1.x == v2.x && v1.y == v2.y;
	}

	/// <summary>
	/// Calls action(x, y, distance) for every cell whose centre lies closer than r to p.
	/// </summary>
	private static void ForEachCellInCircle(PSField field, Vector2 p, float r, System.Action<int, int, float> action)
	{
		Vertex.Vector from = field.VertexByPosition(p.x - r, p.y - r);
		Vertex.Vector to = field.VertexByPosition(p.x + r, p.y + r);
		for (int x = Mathf.Max(0, from.x); x <= Mathf.Min(field.width - 1, to.x); x++)
		{
			for (int y = Mathf.Max(0, from.y); y <= Mathf.Min(field.height - 1, to.y); y++)
			{
				float d = (field.PositionByVertex(x, y) - p).magnitude;
				if (d < r)
				{
					action(x, y, d);
				}
			}
		}
	}
}
