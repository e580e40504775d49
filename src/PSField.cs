/*
 * Models a rectangular world area as a grid of square cells of side size, and maps world positions
 * to integer cell coordinates and back. A cell is blocked if its bit is set in a static grid
 * supplied by the context, or if it holds the current dynamicFieldId in an optional integer grid.
 * Weights for cells are kept in an optional sorted map. The second constructor cuts a sub-grid out
 * of another field and shares that field's context and cell size.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PSField
{
	/// <summary>
	/// Static walls indexed as field[x][y]. Callers such as IsWall check the bounds; nothing here
	/// does.
	/// </summary>
	private BitArray[] field;
	public int[][] dynamicField = null;
	/// <summary>
	/// A cell is blocked only while its dynamicField value equals this stamp. Changing the id
	/// therefore makes every earlier stamp read as free without clearing the array.
	/// </summary>
	public int dynamicFieldId = 1;

	/// <summary>
	/// When this is null, SetWeight does nothing and GetWeight returns 0.
	/// </summary>
	public SortedList<Vertex.Vector, int> weights = null;

	public PSField(float left, float right, float bottom, float top, float size, PSContext context)
	{
		// The context is assigned first because InitEmptyField asks it for the bit grid.
		this.context = context;
		InitSizes(left, right, bottom, top, size);
		InitEmptyField();
	}

	public PSField(PSField other, int left_, int right_, int bottom_, int top_)
	{
		context = other.context;
		// Turns the other field's cell indices into world bounds: with other.left 0, size 2 and
		// left_ 3, left becomes 6.
		InitSizes(other.left + left_ * other.size, other.left + right_ * other.size,
			other.bottom + bottom_ * other.size, other.bottom + top_ * other.size, other.size);
		InitFilledField(other, left_, right_, bottom_, top_);
	}

	public float left { get; private set; }
	public float right { get; private set; }
	public float bottom { get; private set; }
	public float top { get; private set; }
	public float size { get; private set; }
	public float size_half { get; private set; }
	public float size_sqrt2 { get; private set; }
	public int width { get; private set; }
	public int height { get; private set; }
	public PSContext context { get; private set; }

	private void InitSizes(float left, float right, float bottom, float top, float size)
	{
		this.left = left;
		this.right = right;
		this.bottom = bottom;
		this.top = top;
		this.size = size;

		size_half = size / 2f;
		size_sqrt2 = size * 1.42f;
	}

	private void InitEmptyField()
	{
		width = Mathf.FloorToInt((right - left) / size);
		height = Mathf.FloorToInt((top - bottom) / size);
		field = context.GetEmptyBitField(width, height);
	}

	private void InitFilledField(PSField other, int left_, int right_, int bottom_, int top_)
	{
		width = right_ - left_;
		height = top_ - bottom_;
		// This clears the source field's dynamic layer, not this field's.
		other.dynamicField = null;
		field = context.GetFilledBitField(other, left_, right_, bottom_, top_);
	}

	public Vertex.Vector VertexByPosition(Vector2 position)
	{
		return VertexByPosition(position.x, position.y);
	}
	
	/// <summary>
	/// The result is floored, so positions left of or below the origin give negative indices. With
	/// left 0 and size 2, x 5 maps to column 2.
	/// </summary>
	public Vertex.Vector VertexByPosition(float x, float y)
	{
		return new Vertex.Vector(Mathf.FloorToInt((x - left) / size), Mathf.FloorToInt((y - bottom) / size));
	}

	public bool IsWall(int x, int y)
	{
		// Anything outside the grid counts as a wall, so searches never step off the field.
		return x < 0 || y < 0 || x > width - 1 || y > height - 1 || IsWallNotSafe(x, y);
	}
	
	public bool IsWall(Vertex.Vector vector)
	{
		return IsWall(vector.x, vector.y);
	}
	
	public bool IsWallNotSafe(int x, int y)
	{
		return field[x][y] || (dynamicField != null && dynamicField[x][y] == dynamicFieldId);
	}
	
	public void SetWall(bool isWall, int x, int y, bool dynamic)
	{
		// Out-of-range cells are ignored. A static write leaves the dynamic layer alone, and a
		// dynamic write is dropped while dynamicField is null.
		if (x < 0 || y < 0 || x >= width || y >= height) return;
		
		if(!dynamic) field[x][y] = isWall;
		if(dynamicField != null && dynamic)
		{
			dynamicField[x][y] = isWall ? dynamicFieldId : 0;
		}
	}
	
	public void SetWeight(int x, int y, int weight)
	{
		SetWeight(new Vertex.Vector(x, y), weight);
	}
	
	public void SetWeight(Vertex.Vector vector, int weight)
	{
		if(weights != null)
		{
			int w;
			if(weights.TryGetValue(vector, out w))
			{
				// Keeps the largest weight ever set for a cell, so a lower value never overwrites
				// it.
				if(w < weight)
				{
					weights[vector] = weight;
				}
			}
			else
			{
				weights.Add(vector, weight);
			}
		}
	}
	
	public int GetWeight(int x, int y)
	{
		return GetWeight(new Vertex.Vector(x, y));
	}
	
	public int GetWeight(Vertex.Vector vector)
	{
		int w;
		if(weights != null && weights.TryGetValue(vector, out w))
		{
			return w;
		}
		return 0;
	}
	
	public Vector2 PositionByVertex(Vertex.Vector vector)
	{
		return PositionByVertex(vector.x, vector.y);
	}
	
	/// <summary>
	/// Returns the cell's centre: with left 0 and size 2, column 2 gives x 5.
	/// </summary>
	public Vector2 PositionByVertex(int x, int y)
	{
		return new Vector2(left + x * size + size_half, bottom + y * size + size_half);
	}

	public Vector2 LeftBottomCorner(Vertex.Vector vector)
	{
		return LeftBottomCorner(vector.x, vector.y);
	}

	public Vector2 LeftBottomCorner(int x, int y)
	{
		return new Vector2(left + x * size, bottom + y * size);
	}

	public bool RangeIsFree(Vertex.Vector vector1, Vertex.Vector vector2)
	{
		return RangeIsFree(vector1, vector2, false);
	}
	
	/// <summary>
	/// Samples from near vector2's centre back toward vector1's centre in steps of a quarter cell.
	/// It fails on the first sampled cell that is a wall, or, with checkWeight, on one heavier than
	/// the previous sample; the first sample is compared with vector1's weight. With size 2 and
	/// centres 4 apart it samples at 3.5, 3.0 and so on down to 0.5, so vector1's own centre is
	/// never tested.
	/// </summary>
	public bool RangeIsFree(Vertex.Vector vector1, Vertex.Vector vector2, bool checkWeight)
	{
		Vector2 p1 = PositionByVertex(vector1);
		Vector2 p2 = PositionByVertex(vector2);
		Vector2 p = p2 - p1;
		Vector2 dir = p.normalized;
		float dist = p.magnitude - size_half / 2f;
		int w1 = GetWeight(vector1);
		while(0 < dist)
		{
			Vertex.Vector v = VertexByPosition(p1 + dist * dir);
			if(IsWall(v)) 
			{
				return false;
			}
			else if(checkWeight && w1 < GetWeight(v))
			{
				return false;
			}
			w1 = GetWeight(v);
			dist -= size_half / 2f;
		}
		return true;
	}
}
