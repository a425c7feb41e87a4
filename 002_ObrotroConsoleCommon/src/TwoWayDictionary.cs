using System.Collections.Generic;

namespace Obrotro.Console.Common
{
    /// <summary>
    /// Implements a 2-way dictionary, which can map object A ->B and the reverse B -> A.
    ///
    /// Lookups the opposite direction takes the same amount of time
    /// </summary>
    public class TwoWayDictionary<TKeyValue, TValueKey> : IDictionary<TKeyValue, TValueKey>
    {
        /// <summary>
        /// Both maps are shared with the Reverse instance, so every write must update both to keep
        /// each the exact inverse of the other.
        /// </summary>
        private readonly IDictionary<TKeyValue, TValueKey> _atoB;
        private readonly IDictionary<TValueKey, TKeyValue> _btoA;
        /// <summary>
        /// The Reverse view works over the same two maps swapped, so a change made through either
        /// view is seen by both.
        /// </summary>
        private readonly TwoWayDictionary<TValueKey, TKeyValue> _reverse;

        public TwoWayDictionary()
            : this(null, null)
        {
        }

        /// <summary>
        /// When both type arguments are the same type, a call with one comparer matches both
        /// single-comparer overloads and will not compile; pass both comparers instead.
        /// </summary>
        public TwoWayDictionary(IEqualityComparer<TKeyValue> keyComparer)
            : this(keyComparer, null)
        {
        }

        public TwoWayDictionary(IEqualityComparer<TValueKey> valueComparer)
            : this(null, valueComparer)
        {
        }

        public TwoWayDictionary(IEqualityComparer<TKeyValue> keyComparer, IEqualityComparer<TValueKey> valueComparer)
        {
            // A null comparer falls back to the default equality for that side.
            _atoB = keyComparer != null ? new Dictionary<TKeyValue, TValueKey>(keyComparer) : new Dictionary<TKeyValue, TValueKey>();
            _btoA = valueComparer != null ? new Dictionary<TValueKey, TKeyValue>(valueComparer) : new Dictionary<TValueKey, TKeyValue>();
            // The reverse is built with the private constructor, which takes the existing maps and
            // makes no further reverse; that is what stops the construction from recursing.
            // Reverse.Reverse is this instance.
            _reverse = new TwoWayDictionary<TValueKey, TKeyValue>(this, _btoA, _atoB);
        }

        /// <summary>
        /// Internal constructor to create a dictinoary off the reverse mapping
        /// </summary>
        /// <param name="reverse"></param>
        /// <param name="atob"></param>
        /// <param name="btoa"></param>
        private TwoWayDictionary(TwoWayDictionary<TValueKey, TKeyValue> reverse, IDictionary<TKeyValue, TValueKey> atob, IDictionary<TValueKey, TKeyValue> btoa)
        {
            // No new maps are made here; this instance aliases the maps of the one that created
            // it.
            _atoB = atob;
            _btoA = btoa;
            _reverse = reverse;
        }

        /// <summary>
        /// The reverse of this dictionary, allowing lookups to go the other direction
        /// </summary>
        public TwoWayDictionary<TValueKey, TKeyValue> Reverse { get { return _reverse; } }

        /// <summary>
        /// Determines whether the 2-way dictionary contains a specific key.
        /// </summary>
        /// <param name="key"></param>
        /// <returns>True if this dictionary contains the key.  false otherwise</returns>
        public bool ContainsKey(TKeyValue key)
        {
            return _atoB.ContainsKey(key);
        }

        public bool ContainsKey(TValueKey key)
        {
            return _btoA.ContainsKey(key);
        }

        public bool ContainsValue(TValueKey value)
        {
            return _btoA.ContainsKey(value);
        }

        /// <summary>
        /// Adds the corresponding key:value pair to the dictionary.
        /// Arguments must not be null.
        /// </summary>
        /// <param name="key">a key for the dictionary.  Must not be null.</param>
        /// <param name="value">a value for the dictionary.  Must not be null.  </param>
        public void Add(TKeyValue key, TValueKey value)
        {
            if (ReferenceEquals(value, null))
            {
                throw new System.ArgumentNullException("value");
            }

            if (ReferenceEquals(key, null))
            {
                throw new System.ArgumentNullException("key");
            }

            // The value is checked before either map is written, so a duplicate value throws and
            // leaves both maps unchanged.
            if (_btoA.ContainsKey(value))
                throw new System.ArgumentException("value is already in the dictionary", "value");

            // The forward map is written first, so a duplicate key throws before the reverse map
            // is touched.
            _atoB.Add(key, value);
            _btoA.Add(value, key);
        }

        /// <summary>
        /// Removes the key and all corresponding key:value pairs from the dictionary:
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public bool Remove(TKeyValue key)
        {
            TValueKey value;
            // The value is needed first because the reverse map is keyed by it; a missing key
            // returns false and removes nothing.
            if (!_atoB.TryGetValue(key, out value))
                return false;

            _btoA.Remove(value);
            return _atoB.Remove(key);
        }

        /// <summary>
        /// Gets the value and key from the dictionary by key.
        /// </summary>
        /// <param name="key">a key</param>
        /// <param name="value"></param>
        /// <returns></returns>
        public bool TryGetValue(TKeyValue key, out TValueKey value)
        {
            return _atoB.TryGetValue(key, out value);
        }

        public bool TryGetValue(TValueKey key, out TKeyValue value)
        {
            return _btoA.TryGetValue(key, out value);
        }

        /// <summary>
        /// Indexer override.
        /// </summary>
        /// <param name="key">a key.  Must be present in the dictionary</param>
        /// <returns>the value that corresponds to the key.</returns>
        public TValueKey this[TKeyValue key]
        {
            get
            {
                return _atoB[key];
            }

            set
            {
                // The key's old value and the value's old key go first, so the maps stay inverses.
                Remove(key);
                _reverse.Remove(value);
                _atoB[key] = value;
                _btoA[value] = key;
            }
        }

        /// <summary>
        /// Looks up by value; a value that is not present throws KeyNotFoundException.
        /// </summary>
        public TKeyValue this[TValueKey key]
        {
            get
            {
                return _btoA[key];
            }

            set
            {
                _reverse.Remove(key);
                Remove(value);
                _atoB[value] = key;
                _btoA[key] = value;
            }
        }

        /// <summary>
        /// Throws KeyNotFoundException when the key is absent; use TryGetValue to avoid that.
        /// </summary>
        public TValueKey GetValueFromKey(TKeyValue key)
        {
            return _atoB[key];
        }

        public TKeyValue GetKeyFromValue(TValueKey key)
        {
            return _btoA[key];
        }

        public ICollection<TKeyValue> Keys { get { return _atoB.Keys; } }
        /// <summary>
        /// Values are taken from the forward map so that their order lines up with Keys.
        /// </summary>
        public ICollection<TValueKey> Values { get { return _atoB.Values; } }

        #region Implementation of IEnumerable

        /// <summary>
        /// Returns an IEnumerator that iterates through this TwoWayDictionary instance.
        /// </summary>
        /// <returns> An IEnumerator instance that can be used to iterate through the collection.</returns>
        /// <filterpriority>1</filterpriority>
        public IEnumerator<KeyValuePair<TKeyValue, TValueKey>> GetEnumerator()
        {
            // Enumerates forward pairs only; enumerate Reverse to get the value-to-key pairs.
            return _atoB.GetEnumerator();
        }

        #endregion

        #region Implementation of IEnumerable

        /// <summary>
        /// Returns an enumerator that iterates through a collection.
        /// </summary>
        /// <returns> An <see cref="T:System.Collections.IEnumerator"/> object that can be used to iterate through the collection.</returns>
        /// <filterpriority>2</filterpriority>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return _atoB.GetEnumerator();
        }

        #endregion

        #region Implementation of ICollection<KeyValuePair<TKeyValue,TValueKey>>

        /// <summary>
        /// Adds an item to the <see cref="T:System.Collections.Generic.ICollection`1"/>.
        /// </summary>
        /// <param name="item">The object to add to the <see cref="T:System.Collections.Generic.ICollection`1"/>.</param>
        public void Add(KeyValuePair<TKeyValue, TValueKey> item)
        {
            Add(item.Key, item.Value);
        }

        /// <summary>
        /// Removes all items from the <see cref="T:System.Collections.Generic.ICollection`1"/>.
        /// </summary>
        public void Clear()
        {
            _atoB.Clear();
            _btoA.Clear();
        }

        /// <summary>
        /// Determines whether the <see cref="T:System.Collections.Generic.ICollection`1"/> contains a specific value.
        /// </summary>
        /// <returns>
        /// true if <paramref name="item"/> is found in the <see cref="T:System.Collections.Generic.ICollection`1"/>; otherwise, false.
        /// </returns>
        /// <param name="item">The object to locate in the <see cref="T:System.Collections.Generic.ICollection`1"/>.</param>
        public bool Contains(KeyValuePair<TKeyValue, TValueKey> item)
        {
            // True only when the key is present and maps to an equal value.
            return _atoB.Contains(item);
        }

        public bool Contains(KeyValuePair<TValueKey, TKeyValue> item)
        {
            return _btoA.Contains(item);
        }

        /// <summary>
        /// Copies to.
        /// </summary>
        /// <param name="array">The array.</param>
        /// <param name="arrayIndex">Index of the array.</param>
        public void CopyTo(KeyValuePair<TKeyValue, TValueKey>[] array, int arrayIndex)
        {
            _atoB.CopyTo(array, arrayIndex);
        }

        public void CopyTo(KeyValuePair<TValueKey, TKeyValue>[] array, int arrayIndex)
        {
            _btoA.CopyTo(array, arrayIndex);
        }

        /// <summary>
        /// Removes the key:value pair from both directions of the dictionary.
        /// </summary>
        /// <param name="item">The object to remove from the <see cref="T:System.Collections.Generic.ICollection`1"/>.</param>
        /// <returns>
        /// true if <paramref name="item"/> was successfully removed from the <see cref="T:System.Collections.Generic.ICollection`1"/>; otherwise, false. This method also returns false if <paramref name="item"/> is not found in the original <see cref="T:System.Collections.Generic.ICollection`1"/>.
        /// </returns>
        public bool Remove(KeyValuePair<TKeyValue, TValueKey> item)
        {
            // A pair is removed from each map only if both its key and its value match there, so a
            // pair that is not present leaves both maps untouched.
            _btoA.Remove(new KeyValuePair<TValueKey, TKeyValue>(item.Value, item.Key));
            return _atoB.Remove(item);
        }

        /// <summary>
        /// Gets the number of elements contained in the <see cref="T:System.Collections.Generic.ICollection`1"/>.
        /// </summary>
        /// <returns>
        /// The number of elements contained in the <see cref="T:System.Collections.Generic.ICollection`1"/>.
        /// </returns>
        public int Count
        {
            // Each pair is stored once in each map, so the forward count is the pair count.
            get { return _atoB.Count; }
        }

        /// <summary>
        /// Gets a value indicating whether the <see cref="T:System.Collections.Generic.ICollection`1"/> is read-only.
        /// </summary>
        /// <returns>
        /// true if the <see cref="T:System.Collections.Generic.ICollection`1"/> is read-only; otherwise, false.
        /// </returns>
        public bool IsReadOnly
        {
            get { return _atoB.IsReadOnly; }
        }

        #endregion
    }
}
