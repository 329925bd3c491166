/*
 * Lock-guarded priority queue that dequeues the element that compares greatest first; equal
 * elements leave in the order they arrived. Enqueue inserts the new element before the first
 * stored element it compares greater than, which keeps the list sorted from highest to lowest.
 * Dequeue takes from the front. All list changes happen under one lock.
 */
using System.Collections.Generic;

namespace Calvotro.ModuleConfigurator.Interfaces.Communicators
{
    public class SyncPriorityQueue<T> where T: System.IComparable<T>
    {
        private readonly List<T> list = new List<T>();

        private readonly object locker = new object();

        public int Count
        {
            get
            {
                return this.list.Count;
            }
        }

        public void Enqueue(T element)
        {
            lock(this.locker)
            {
                // Example with priorities: in [High, Normal, Normal, Low], enqueueing Normal finds
                // index 3 (Low, the first element it beats), so it lands after both existing
                // Normals.
                PrecedenceOrder p = new PrecedenceOrder(element);

                // if there are 2 similar elements,
                // the order of their entry into the queue is being preserved;
                // hence FindIndex is used and not BinarySearch
                int index = this.list.FindIndex(p.ComparePriority);
                // No lower element exists, either because the list is empty or because all others
                // rank equal or higher, so the new element goes last.
                if (index == -1)
                {
                    this.list.Add(element);
                }
                else
                {
                    this.list.Insert(index, element);
                }
            }
        }

        public T Dequeue()
        {
            // On an empty queue this returns default(T), which is null for reference types,
            // instead of throwing.
            T element = default(T);
            lock(this.locker)
            {
                if (this.list.Count > 0)
                {
                    element = this.list[0];
                    this.list.RemoveAt(0);
                }
            }

            return element;
        }

        public void Clear()
        {
            lock(this.locker)
            {
                this.list.Clear();
            }
        }

        private class PrecedenceOrder
        {
            private readonly T mElement;

            public PrecedenceOrder(T element)
            {
                this.mElement = element;
            }

            public bool ComparePriority(T element)
            {
                // compare the current element with the one which needs to be inserted
                return this.mElement.CompareTo(element) > 0;
            }
        }
    }
}
