/*
 * A list of Coordinate values built on CollectionBase. The typed add, find, insert and remove
 * calls pass straight to the inner list, and a nested enumerator walks the list by index.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using GartaFen.Core;

namespace GartaFen.Location
{
    public class CoordinateCollection : CollectionBase
    {
        public Coordinate this[int index]
        {
            get { return (Coordinate)List[index]; }
            set { List[index] = value; }
        }

        public int Add(Coordinate value)
        {
            return (List.Add(value));
        }

        public bool Contains(Coordinate value)
        {
            return (List.Contains(value));
        }

        public int IndexOf(Coordinate value)
        {
            return (List.IndexOf(value));
        }

        public void Remove(Coordinate value)
        {
            List.Remove(value);
        }

        public CoordinateCollectionEnumerator GetEnumerator()
        {
            return new CoordinateCollectionEnumerator(this);
        }

        public void Insert(int index, Coordinate value)
        {
            List.Insert(index, value);
        }

        /// <summary>
        /// When the collection is turned into text, it shows a fixed prompt rather than its
        /// contents.
        /// </summary>
        public override string ToString()
        {
            return "Click to edit";
        }

        /// <summary>
        /// Keeps a cursor that starts at -1. MoveNext reads the element and caches it, so Current
        /// returns what was read at that moment and does not track later changes to the list.
        /// </summary>
        public class CoordinateCollectionEnumerator : IEnumerator
        {
            private int _index;
            private Coordinate _currentElement;
            private CoordinateCollection _collection;
            internal CoordinateCollectionEnumerator(CoordinateCollection collection)
            {
                _index = -1;
                _collection = collection;
            }

            public Coordinate Current
            {
                get
                {
                    // Throws both before the first MoveNext and after the walk has ended, because
                    // the cursor is then either -1 or Count.
                    if (_index == -1 || _index >= _collection.Count) throw new IndexOutOfRangeException("Enumerator not started.");
                    return _currentElement;
                }
            }

            object IEnumerator.Current
            {
                get
                {
                    if (_index == -1 || _index >= _collection.Count) throw new IndexOutOfRangeException("Enumerator not started.");
                    return _currentElement;
                }
            }

            /// <summary>
            /// Returns the cursor to its starting state, so the next MoveNext reads index 0 again.
            /// </summary>
            public void Reset()
            {
                _index = -1;
                _currentElement = null;
            }

            /// <summary>
            /// Advances while a next element exists. Otherwise the cursor is parked at Count, so
            /// Current throws. For an empty collection, 0 &lt; -1 fails at once and false is
            /// returned.
            /// </summary>
            public bool MoveNext()
            {
                if (_index < _collection.Count - 1)
                {
                    _index++;
                    _currentElement = _collection[_index];
                    return true;
                }

                _index = _collection.Count;
                return false;
            }
        }
    }
}
