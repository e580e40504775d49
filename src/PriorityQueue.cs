/*
 * Keeps items in a linked list sorted ascending by CompareTo. Dequeue and Top return the smallest
 * item in constant time, while Enqueue scans linearly for its slot.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PriorityQueue<T> : IEnumerable<T> where T : System.IComparable<T>
{
	private LinkedList<T> _items;
	
	public PriorityQueue() 
	{
		_items = new LinkedList<T>();
	}
	
	System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
	{
		return GetEnumerator();
	}
	
	public bool isEmpty
	{
		get { return 0 == _items.Count; }
	}
	
	public void Enqueue(T item)
	{
		if(isEmpty)
		{
			_items.AddFirst(item);
			return;
		}
		
		LinkedListNode<T> node = _items.First;
		while(node != null)
		{
			// Stops at the first item not smaller than the new one, so a new item goes ahead of
			// existing equal items.
			if(node.Value.CompareTo(item) < 0)
			{
				node = node.Next;
			}
			else
			{
				break;
			}
		}
		
		if(node == null)
			_items.AddLast(item);
		else
			_items.AddBefore(node, item);
	}
	
	public T Dequeue()
	{
		// Throws when the queue is empty, because First is null.
		T retval = _items.First.Value;
		_items.RemoveFirst();
		return retval;
	}
	
	public T Top()
	{
		return _items.First.Value;
	}

	public IEnumerator<T> GetEnumerator()
	{
		return (IEnumerator<T>)_items.GetEnumerator();
	}

	public override string ToString()
	{
		string s = string.Empty;
		LinkedListNode<T> node = _items.First;
		while(node != null)
		{
			s += " " + node.Value;
			node = node.Next;
		}
		return s;
	}
}
