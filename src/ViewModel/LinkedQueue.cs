using System.Collections.Generic;

namespace PDFConverter.ViewModel
{
    /// <summary>
    /// First-in first-out queue of the tasks a page has started; Dequeue on an empty queue throws,
    /// as the page bases expect.
    /// </summary>
    public class LinkedQueue<T>
    {
        private readonly LinkedList<T> items = new LinkedList<T>();
        private readonly object sync = new object();

        public int Count
        {
            get
            {
                lock (sync)
                {
                    return items.Count;
                }
            }
        }

        public void Enqueue(T item)
        {
            lock (sync)
            {
                items.AddLast(item);
            }
        }

        public T Dequeue()
        {
            lock (sync)
            {
                if (items.Count == 0)
                    throw new System.InvalidOperationException("Queue empty");
                var first = items.First.Value;
                items.RemoveFirst();
                return first;
            }
        }
    }
}
