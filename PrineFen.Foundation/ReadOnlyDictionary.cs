/*
 * Read-only view over a Dictionary held by reference, created only inside this assembly through
 * the internal constructor. Key lookups pass through to the dictionary, while Contains, ToArray
 * and enumeration deal in values only, never key-value pairs.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace PrineFen.Foundation
{
    public struct ReadOnlyDictionary<TKey, TValue> : IReadOnlyCollection<TKey, TValue>, IReadOnlyCollection<TValue>
    {
        private readonly Dictionary<TKey, TValue> _data;

        internal ReadOnlyDictionary( Dictionary<TKey, TValue> map )
        {
            _data = map;
        }

        public TValue this[TKey key]
        {
            // Throws KeyNotFoundException for a missing key; GetValue returns default instead.
            get { return _data[key]; }
        }

        public TValue GetValue( TKey key )
        {
            TValue result;
            if (_data.TryGetValue( key, out result ))
                return result;
            // A missing key gives default(TValue), which looks the same as a stored default;
            // TryGetValue tells them apart.
            return default( TValue );
        }

        public bool TryGetValue( TKey key, out TValue result )
        {
            return _data.TryGetValue( key, out result );
        }

        public bool ContainsKey( TKey key )
        {
            return _data.ContainsKey( key );
        }

        public bool ContainsValue( TValue value )
        {
            return _data.ContainsValue( value );
        }

        public int Count
        {
            get { return _data.Count; }
        }

        public bool IsEmpty
        {
            get { return _data.Count == 0; }
        }

        public bool Contains( TValue item )
        {
            // Same as ContainsValue: a linear scan over the values.
            return _data.ContainsValue( item );
        }

        public TValue[] ToArray()
        {
            var temp = new TValue[_data.Count];
            // Values come in the dictionary's enumeration order.
            _data.Values.CopyTo( temp, 0 );
            return temp;
        }

        public IEnumerator<TValue> GetEnumerator()
        {
            return (IEnumerator<TValue>)_data.Values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return (IEnumerator)_data.Values.GetEnumerator();
        }
    }
}
