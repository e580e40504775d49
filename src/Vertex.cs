/*
 * Search node for the grid searches: a cell position, the costs f, g and h, and a link to the
 * predecessor. Create and Destroy both reset every field, so instances can be reused through
 * ObjectCache.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Vertex : ICachedObject, System.IComparable<Vertex> {

	public class VectorComparer : IComparer<Vector> {
		public VectorComparer() {}
		/// <summary>
		/// Compares only h, so a SortedList using this comparer treats cells with equal keys as one
		/// entry.
		/// </summary>
		public int Compare(Vector x, Vector y) { return x.h > y.h ? 1 : (x.h < y.h ? -1 : 0); }
	}

	public struct Vector
	{
		public int x, y;
		public int h;
		/// <summary>
		/// Packs the cell into one sortable key: (2,3) gives 1000 + 2 + 1003 * 10000 = 10031002.
		/// Keys stay distinct as long as x + 1000 lies between 0 and 9999.
		/// </summary>
		public Vector(int x, int y){ this.x = x; this.y = y; h = 1000 + x + (1000 + y) * 10000; }
	}
	
	public Vector vector;
	public int f;
	public int g;
	public int h;
	public Vertex next;
	
	public Vertex() {}
	
	public Vertex(int x, int y)
	{
		this.Init(x, y);
	}

	public Vertex Init(int x, int y)
	{
		this.vector = new Vector(x, y);
		return this;
	}

	public int CompareTo(Vertex other) 
	{
		return (this.f > other.f ? 1 : (this.f < other.f ? -1 : 0));
	}
	
	public override string ToString() 
	{
		return string.Empty + f + " {" + vector.x + "," + vector.y + "}";
	}
	
	/// <summary>
	/// Matches by cell only and ignores costs and links. GetBestPath relies on this to recognise
	/// finish and start.
	/// </summary>
	public bool Equals(Vertex other)
	{
		return (other.vector.x == this.vector.x && other.vector.y == this.vector.y);
	}
	
	public bool Equals(Vector other)
	{
		return (other.x == this.vector.x && other.y == this.vector.y);
	}
	
	public Vertex Copy()
	{
		Vertex newV = ObjectCache.New<Vertex>().Init(vector.x, vector.y);
		newV.f = f;
		newV.g = g;
		newV.h = h;
		newV.next = next;
		return newV;
	}

	private void Clear()
	{
		vector = new Vector();
		f = 0; g = 0; h = 0;
		next = null;
	}
	
	#region ICachedObject implementation
	public void Create (params object[] args)
	{
		Clear();
	}
	public void Destroy ()
	{
		Clear();
	}
	#endregion
}
