/*
 * Read-only view over an array that it holds by reference, so later writes to that array show
 * through. Lookups, Count and enumeration go straight to the array; ToArray returns a fresh copy.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace PrineFen.Foundation
{
    public struct ReadOnlyArray<T> : IReadOnlyList<T>, IReadOnlyCollection<T>
    {
        private readonly T[] _data;

        public ReadOnlyArray( T[] array )
        {
            _data = array;
        }

        public T this[int index]
        {
            // An out-of-range index throws IndexOutOfRangeException from the array.
            get { return _data[index]; }
        }

        public int Count
        {
            get { return _data.Length; }
        }

        public bool IsEmpty
        {
            get { return _data.Length == 0; }
        }

        public bool Contains( T item )
        {
            // Linear scan using EqualityComparer<T>.Default, so T's Equals override or IEquatable
            // decides matches.
            for (var i = 0; i < _data.Length; i++)
                if (EqualityComparer<T>.Default.Equals( _data[i], item ))
                    return true;
            return false;
        }

        public T[] ToArray()
        {
            var temp = new T[_data.Length];
            _data.CopyTo( temp, 0 );
            return temp;
        }

        public IEnumerator<T> GetEnumerator()
        {
            return ((IEnumerable<T>)_data).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _data.GetEnumerator();
        }
    }
}
