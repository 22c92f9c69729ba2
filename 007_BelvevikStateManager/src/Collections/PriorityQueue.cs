using UnityEngine;
using System;
using System.Collections.Generic;

namespace Belvevik.StateManager.Collections
{
    /// <summary>
    /// Kept fully sorted on every Push, so Push costs a full sort and Pop and Peek just read the
    /// last element.
    /// </summary>
    public class PriorityQueue<T>
    {
        private List<T> _queue;
        private IComparer<T> _comparer;

        /// <summary>
        /// constructor, no comparer means IComparable is used (make sure it actually is implemented!!)
        /// </summary>
        public PriorityQueue(IComparer<T> comparer)
        {
            // Pop and Peek on an empty queue index -1 and throw ArgumentOutOfRangeException; check
            // Count first.
            _queue = new List<T>();
            // A null comparer makes Push use List.Sort(), which needs T to implement IComparable.
            _comparer = comparer;
        }

        /// <summary>
        /// returns the number of enqueued items
        /// </summary>
        public int Count { get { return _queue.Count; } }

        /// <summary>
        /// pushes an item onto the queue
        /// </summary>
        public void Push(T item)
        {
            // add it to the end
            _queue.Add(item);

            // sort the queue
            if (_comparer != null)
                _queue.Sort(_comparer);
            else
                _queue.Sort();
        }

        /// <summary>
        /// pops an item from the queue, which is highest order in the comparer
        /// </summary>
        public T Pop()
        {
            // get the obj from the end of the list, that way we don't need to re-order the list
            T obj = _queue[this.Count - 1];

            // remove it from the list
            _queue.RemoveAt(this.Count - 1);

            // return it
            return obj;
        }

        /// <summary>
        /// gets the top item without popping it
        /// </summary>
        public T Peek()
        {
            return _queue[this.Count - 1];
        }

        /// <summary>
        /// clears the queue
        /// </summary>
        public void Clear()
        {
            _queue.Clear();
        }

        /// <summary>
        /// gets the enumerator
        /// </summary>
        public IEnumerator<T> GetEnumerator()
        {
            // Enumerates in sorted order from lowest to highest, the reverse of Pop order.
            return _queue.GetEnumerator();
        }
    }
}
