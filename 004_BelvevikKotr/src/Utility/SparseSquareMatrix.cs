/*
 * Stores a matrix sparsely: each newly set cell's value is appended to a list, and a dictionary
 * maps the key width*row+col to that list position. Unset cells read as default(T), and
 * enumeration yields only stored values, in the order they were first set.
 */
using System.Collections;
using System.Collections.Generic;

namespace Belvevik.Kotr.Utility
{
    public class SparseSquareMatrix<T> : IEnumerable
    {
        protected Dictionary<int, int> _rows;
        protected List<T> _values;

        private int _width;

        public SparseSquareMatrix(int width)
        {
            _width = width;
            _rows = new Dictionary<int, int>();
            _values = new List<T>();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return _values.GetEnumerator();
        }

        public T this[int row, int col]
        {
            get
            {
                int index;
                // Keys stay distinct only while col is below width: with width 10, cell (2,3) and
                // cell (0,23) both map to key 23.
                if (_rows.TryGetValue(_width * row + col, out index))
                {
                    return _values[index];
                }

                return default(T);
            }

            set
            {
                int index;
                if (_rows.TryGetValue(_width * row + col, out index))
                {
                    _values[index] = value;
                }
                else
                {
                    index = _values.Count;
                    _values.Add(value);
                    _rows[_width * row + col] = index;
                }
            }
        }

        public bool HasBeenUpdated { get; set; }
    }

}
