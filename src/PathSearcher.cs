/*
 * Runs grid searches over a PSField: an A*-style path between two cells, and two flood fills that
 * collect cells inside a ring of squared radii around a start cell. Searches take Vertex objects
 * from ObjectCache, and DeleteVertexes hands a list's vertices back and empties the list.
 * GetBestPath draws on a static time budget that grows across calls and across instances until
 * ResetWorkingTime clears it. Distances throughout are squared integer distances between cell
 * coordinates.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class PathSearcher
{
	/// <summary>
	/// Seconds of real time that GetBestPath may use in total since the last ResetWorkingTime.
	/// </summary>
	public static float MAX_WORK_TIME = 0.025f;
	/// <summary>
	/// Orders cells by Vector.h, so every SortedList below is keyed and ordered by cell position.
	/// </summary>
	public static Vertex.VectorComparer _comparer = new Vertex.VectorComparer();

	private PSField _field;
	/// <summary>
	/// Static, so all instances share one budget.
	/// </summary>
	private static float _workingTime;
	private static float _lastTime;

	public PathSearcher(PSField field)
	{
		_field = field;
	}

	/// <summary>
	/// Starts a new budget. Once the limit is reached, every later GetBestPath call fails at its
	/// first neighbour check until this is called.
	/// </summary>
	public static void ResetWorkingTime()
	{
		_workingTime = 0f;
	}

	private void DeleteVertexes(SortedList<Vertex.Vector, Vertex> list)
	{
		for(int i = 0; i < list.Values.Count; i ++)
		{
			ObjectCache.Delete(list.Values[i]);
		}
		list.Clear();
	}
	
	private void DeleteVertexes(SortedList<Vertex.Vector, Vertex> list1, SortedList<Vertex.Vector, Vertex> list2)
	{
		DeleteVertexes(list1);
		DeleteVertexes(list2);
	}
	
	private void DeleteVertexes(SortedList<Vertex.Vector, Vertex> list1, SortedList<Vertex.Vector, Vertex> list2, Vertex finish)
	{
		DeleteVertexes(list1, list2);
		ObjectCache.Delete(finish);
	}

	#region A*
	/// <summary>
	/// On success, path holds the cells from finish back to start, with finish first. It fails when
	/// either end is a wall, when more than 1000 vertices are queued, when the time budget runs
	/// out, or when no open cells remain.
	/// </summary>
	public bool GetBestPath(Vertex.Vector startV, Vertex.Vector finishV, out LinkedList<Vertex.Vector> path)
	{
		Vertex start = ObjectCache.New<Vertex>().Init(startV.x, startV.y);
		Vertex finish = ObjectCache.New<Vertex>().Init(finishV.x, finishV.y);

		path = new LinkedList<Vertex.Vector>();

		if(_field.IsWall(finish.vector) || _field.IsWall(start.vector))
		{
			ObjectCache.Delete(start);
			ObjectCache.Delete(finish);
			return false;
		}

		PriorityQueue<Vertex> openList = new PriorityQueue<Vertex>();
		SortedList<Vertex.Vector, Vertex> openListV = new SortedList<Vertex.Vector, Vertex>(_comparer);
		SortedList<Vertex.Vector, Vertex> closedList = new SortedList<Vertex.Vector, Vertex>(_comparer);
		
		start.g = 0;
		// The heuristic is squared distance. Each step costs 1 straight or 2 diagonally, plus the
		// weight of the cell entered.
		start.h = GoalDistEstimate(start, finish);
		start.f = start.g + start.h;
		openList.Enqueue(start);
		openListV.Add(start.vector, start);
		
		_lastTime = Time.realtimeSinceStartup;
		// Counts queued vertices, adding one per enqueue and removing one per dequeue. It starts
		// at 1 because start is already queued.
		int counter = 1;
		while(!openList.isEmpty)
		{
			if(1000 < counter)
			{
				DeleteVertexes(openListV, closedList);
				ObjectCache.Delete(finish);
				return false;
			}
			Vertex currV = openList.Dequeue();
			openListV.Remove(currV.vector);
			counter--;
			if(finish.Equals(currV))
			{
				Vertex curr = currV;
				// Follows the next links back to start and resolves each predecessor through
				// closedList. If a predecessor is not found there, the search ends unsuccessfully.
				while(!start.Equals(curr))
				{
					path.AddLast(curr.vector);
					if(!closedList.TryGetValue(curr.next.vector, out curr))
					{
						DeleteVertexes(openListV, closedList, finish);
						return false;
					}
				}
				path.AddLast(start.vector);
				DeleteVertexes(openListV, closedList, finish);
				return true;
			}

			for(int dx = -1; dx < 2; dx++)
			{
				for(int dy = -1; dy < 2; dy ++)
				{
					// Time is charged on every neighbour step. _lastTime was reset when this
					// search began, so time between calls is not counted.
					_workingTime += Time.realtimeSinceStartup - _lastTime;
					_lastTime = Time.realtimeSinceStartup;
					if(MAX_WORK_TIME < _workingTime)
					{
						DeleteVertexes(openListV, closedList, finish);
						// currV has already left the open lists and is not yet closed, so it is
						// released separately.
						ObjectCache.Delete(currV);
						return false;
					}

					// This is 1 for straight neighbours, 2 for diagonal ones and 0 for the current
					// cell itself.
					int dist = dx * dx + dy * dy;
					if(dist == 0) continue;
				
					Vertex.Vector v = new Vertex.Vector(currV.vector.x + dx, currV.vector.y + dy);
					bool isWall = _field.IsWall(v.x, v.y);
					int weight = _field.GetWeight(v);

					if(isWall) continue;

					int g = currV.g + dist + weight;
					bool inOpenList = false;
					bool inClosedList = false;
					Vertex neighbour = null;

					// Only the key and not the found vertex's stored g is trusted until the lookup
					// succeeds; neighbour stays null otherwise.
					inClosedList = closedList.TryGetValue(v, out neighbour);
					if(!inClosedList)
					{
						inOpenList = openListV.TryGetValue(v, out neighbour);
					}

					if(inOpenList || inClosedList)
					{
						// A cell already reached at equal or lower cost is left alone. Otherwise
						// it is re-parented, and a closed cell is reopened.
						if(neighbour.g <= g) continue;
					}
					else
					{
						neighbour = ObjectCache.New<Vertex>().Init(v.x, v.y);
					}
					
					neighbour.next = currV;
					neighbour.g = g;
					neighbour.h = GoalDistEstimate(neighbour, finish);
					neighbour.f = neighbour.g + neighbour.h;
					
					if(inClosedList)
					{
						closedList.Remove(v);
					}
					
					if(!inOpenList)
					{
						openList.Enqueue(neighbour);
						openListV.Add(v, neighbour);
						counter++;
					}

				}
			}
			
			closedList.Add(currV.vector, currV);
		}
		DeleteVertexes(openListV, closedList, finish);
		return false;
	}
	#endregion

	/// <summary>
	/// Flood-fills free cells from startV, expanding only cells whose squared distance from start
	/// is below maxRadius squared. It returns every free cell reached whose squared distance is at
	/// least minRadius squared, in Vector.h order. With minRadius 2 and maxRadius 3, cell (1,1) at
	/// distance 2 is left out and (2,1) at distance 5 is kept. Returns false only when start is a
	/// wall. After 1000 iterations it stops and returns the cells gathered so far.
	/// </summary>
	public bool GetFreeAreaForPath(Vertex.Vector startV, int minRadius, int maxRadius, out Vertex.Vector[] area)
	{
		Vertex start = ObjectCache.New<Vertex>().Init(startV.x, startV.y);
		if(_field.IsWall(start.vector))
		{
			area = null;
			ObjectCache.Delete(start);
			return false;
		}
		
		SortedList<Vertex.Vector, bool> resList = new SortedList<Vertex.Vector, bool>(_comparer);

		SortedList<Vertex.Vector, Vertex> openList = new SortedList<Vertex.Vector, Vertex>(_comparer);
		SortedList<Vertex.Vector, Vertex> closedList = new SortedList<Vertex.Vector, Vertex>(_comparer);
		
		openList.Add(start.vector, start);
		
		int maxDist = maxRadius * maxRadius;
		int minDist = minRadius * minRadius;
		int counter = 0;
		while(openList.Count != 0)
		{
			counter ++;
			if(1000 < counter)
			{
				break;
			}
			// Takes the open cell with the highest key, meaning the top row first and then the
			// rightmost cell, rather than the one nearest to start.
			Vertex currV = openList.Values[openList.Count - 1];
			if(GoalDistEstimate(currV, start) < maxDist)
			{
				for(int dx = -1; dx < 2; dx++)
				{
					for(int dy = -1; dy < 2; dy ++)
					{
						int dist = dx * dx + dy * dy;
						if(dist == 0) continue;
						
						Vertex.Vector v = new Vertex.Vector(currV.vector.x + dx, currV.vector.y + dy);
						bool isWall = _field.IsWall(v.x, v.y);

						if(isWall) continue;

						bool inOpenList = false;
						bool inClosedList = false;
						Vertex neighbour = null;
						
						inClosedList = closedList.TryGetValue(v, out neighbour);
						if(inClosedList)
						{
							continue;
						}

						inOpenList = openList.TryGetValue(v, out neighbour);
						if(!inOpenList)
						{
							neighbour = ObjectCache.New<Vertex>().Init(v.x, v.y);
							openList.Add(v, neighbour);
							if(!resList.ContainsKey(v) && GoalDistEstimate(neighbour, start) >= minDist)
							{
								resList.Add(v, true);
							}
						}
					}
				}
			}
			
			openList.Remove(currV.vector);
			closedList.Add(currV.vector, currV);
		}

		DeleteVertexes(openList, closedList);
		
		IList<Vertex.Vector> vects = resList.Keys;
		area = new Vertex.Vector[vects.Count];
		int index = 0;
		foreach(Vertex.Vector vect in vects)
		{
			area[index ++] = vect;
		}
		
		return true;
	}
	
	/// <summary>
	/// Works like GetFreeAreaForPath, but it does not check start, and it enters and expands walls,
	/// so the fill can cross them. Only free cells are reported. With sortByDist the result is
	/// ordered by squared distance from start, which is stored in f for Vertex.CompareTo; otherwise
	/// it is in Vector.h order.
	/// </summary>
	public void GetFreeArea(Vertex.Vector startV, int minRadius, int maxRadius, bool sortByDist, out Vertex.Vector[] area)
	{
		Vertex start = ObjectCache.New<Vertex>().Init(startV.x, startV.y);
		
		SortedList<Vertex.Vector, Vertex> resList = new SortedList<Vertex.Vector, Vertex>(_comparer);
		
		SortedList<Vertex.Vector, Vertex> openList = new SortedList<Vertex.Vector, Vertex>(_comparer);
		SortedList<Vertex.Vector, Vertex> closedList = new SortedList<Vertex.Vector, Vertex>(_comparer);
		
		openList.Add(start.vector, start);

		int maxDist = maxRadius * maxRadius;
		int minDist = minRadius * minRadius;
		int counter = 0;
		while(openList.Count != 0)
		{
			counter ++;
			if(1000 < counter)
			{
				break;
			}
			Vertex currV = openList.Values[openList.Count - 1];
			if(GoalDistEstimate(currV, start) < maxDist)
			{
				for(int dx = -1; dx < 2; dx++)
				{
					for(int dy = -1; dy < 2; dy ++)
					{
						int dist = dx * dx + dy * dy;
						if(dist == 0) continue;
						
						Vertex.Vector v = new Vertex.Vector(currV.vector.x + dx, currV.vector.y + dy);
						bool isWall = _field.IsWall(v.x, v.y);

						bool inOpenList = false;
						bool inClosedList = false;
						Vertex neighbour = null;
						
						inClosedList = closedList.TryGetValue(v, out neighbour);
						if(inClosedList)
						{
							continue;
						}

						inOpenList = openList.TryGetValue(v, out neighbour);
						if(!inOpenList)
						{
							neighbour = ObjectCache.New<Vertex>().Init(v.x, v.y);
							openList.Add(v, neighbour);
							if(!isWall && !resList.ContainsKey(v))
							{
								neighbour.f = GoalDistEstimate(neighbour, start);
								if(neighbour.f >= minDist) 
									resList.Add(v, neighbour);
							}
						}
					}
				}
			}
			
			openList.Remove(currV.vector);
			closedList.Add(currV.vector, currV);
		}

		openList.Clear();
		closedList.Clear();

		List<Vertex> res = new List<Vertex>(resList.Values);
		if(sortByDist) res.Sort();
		area = new Vertex.Vector[res.Count];
		int index = 0;
		foreach(Vertex vect in res)
		{
			area[index ++] = vect.vector;
		}

		DeleteVertexes(openList, closedList);
	}
	
	/// <summary>
	/// Squared Euclidean distance, so (0,0) and (3,4) give 25. Callers compare it against squared
	/// radii.
	/// </summary>
	private int GoalDistEstimate(Vertex v1, Vertex v2)
	{
		int dx = v1.vector.x - v2.vector.x;
		int dy = v1.vector.y - v2.vector.y;
		return dx * dx + dy * dy;
	}
	
	public static int GoalDistEstimate(Vertex.Vector v1, Vertex.Vector v2)
	{
		int dx = v1.x - v2.x;
		int dy = v1.y - v2.y;
		return dx * dx + dy * dy;
	}
}
