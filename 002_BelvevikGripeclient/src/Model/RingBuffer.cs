/*
 * Fixed-size circular queue: Add writes at the advancing head and, when full, moves the tail so
 * the oldest item is overwritten; Pop reads from the tail, so items come out oldest first.
 */
using System;
using System.Collections.Generic;

namespace Belvevik.Gripeclient.Model
{
    public class RingBuffer<T>
    {
        private T[] buffer;
        protected int _head;
        protected int _tail;
        protected int _bufferSize;
        protected int _length;

        public RingBuffer(int bufferSize)
        {
            _bufferSize = bufferSize;
            buffer = new T[_bufferSize];
            Clear();
        }

        public T[] Buffer
        {
            get { return buffer; }
            protected set { buffer = value; }
        }

        public void Add(T newElem)
        {
            // Example with size 3: after Clear head is 2, so adding a, b and c fills slots 0, 1
            // and 2; adding d writes slot 0 and moves tail to 1, so Pop returns b next.
            _head = (_head + 1) % _bufferSize;
            Buffer[_head] = newElem;
            if (_length == _bufferSize)
            {
                _tail = (_tail + 1) % _bufferSize;
            }
            else
            {
                _length++;
            }
        }

        public void Clear()
        {
            // Head sits one slot before 0 so the next Add writes slot 0.
            _head = _bufferSize - 1;
            _tail = 0;
            _length = 0;
        }

        public T Pop()
        {
            if (_length > 0)
            {
                var value = Buffer[_tail];
                _tail = (_tail + 1)%_bufferSize;
                _length--;
                return value;
            }
            throw new InvalidOperationException("Ring Buffer is Empty");
        }

        public List<T> PopAll()
        {
            List<T> result = new List<T>();
            while (_length > 0)
            {
                result.Add(Pop());
            }
            return result;
        }
    }
}
