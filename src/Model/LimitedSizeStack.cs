/*
 * Linked list used as a bounded stack. Push adds at the front and, once Count exceeds the maximum,
 * drops the oldest item from the back: with a maximum of 3 holding [c,b,a], Push(d) leaves
 * [d,c,b].
 */
using System.Collections.Generic;

namespace RouterGuard.Model
{
    public class LimitedSizeStack<T>
        : LinkedList<T>
    {
        private readonly int _maxSize;

        public LimitedSizeStack(int maxSize) : base()
        {
            _maxSize = maxSize;
        }

        public void Push(T item)
        {
            AddFirst(item);
            if (Count > _maxSize) { RemoveLast(); }
        }
    }
}
