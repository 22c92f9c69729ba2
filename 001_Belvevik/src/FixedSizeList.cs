/*
 * A List and a Queue that are capped at Size items, dropping the oldest item whenever a new one
 * would go over the cap.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FixedSizeList<T> : List<T>
{
	public int Size { get; private set; }
	
	public FixedSizeList (int size) {
		Size = size;
	}

	/// <summary>
	/// The new keyword hides List&lt;T&gt;.Add, so the cap applies only when the call is made
	/// through a FixedSizeList reference. Example: with Size 3 holding a, b, c, adding d leaves b,
	/// c, d.
	/// </summary>
	public new void Add(T obj) {
		lock(this) {
			if(this.Count == Size) {
				this.RemoveAt(0);
			}
			base.Add(obj);
		}
	}
	public new void Clear () {
		lock(this) {
		base.Clear();
		}
	}
}

public class FixedSizeQueue<T> : Queue<T>
{
	public int Size { get; private set; }
	
	public FixedSizeQueue (int size) {
		Size = size;
	}

	/// <summary>
	/// Each item goes through the capped Enqueue, so only the last Size items of the collection
	/// stay.
	/// </summary>
	public void EnqueueAll(ICollection<T> collection) {
		foreach (T obj in collection)
		{
			Enqueue (obj);
		}
	}

	public new void Enqueue(T obj) {
		lock(this) {
			if(this.Count == Size) {
				this.Dequeue();
			}
			base.Enqueue(obj);
		}
	}
	public new void Clear () {
		lock(this) {
		base.Clear();
		}
	}
}
