/*
 * Presents a mutable dictionary as an IReadOnlyDictionary whose values are typed as
 * TReadOnlyValue, a type that TValue derives from or implements. The wrapper keeps a reference to
 * the dictionary rather than a copy, and every member forwards to it on each call, so later
 * changes to the dictionary show through. Values and enumeration convert each entry lazily through
 * LINQ projections.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace LanguageFolderCleaner.Helpers
{
    /// <summary>
    /// Read-only view of a dictionary that exposes each value as <typeparamref name="TReadOnlyValue"/>
    /// </summary>
    public class ReadOnlyDictionaryWrapper<TKey, TValue, TReadOnlyValue> : IReadOnlyDictionary<TKey, TReadOnlyValue>
        where TValue : TReadOnlyValue
    {
        private readonly IDictionary<TKey, TValue> _dictionary;

        /// <summary>
        /// Wraps the given dictionary
        /// </summary>
        /// <param name="dictionary">Dictionary to view</param>
        public ReadOnlyDictionaryWrapper(IDictionary<TKey, TValue> dictionary)
        {
            _dictionary = dictionary;
        }

        public TReadOnlyValue this[TKey key] => _dictionary[key];

        public IEnumerable<TKey> Keys => _dictionary.Keys;

        public IEnumerable<TReadOnlyValue> Values => _dictionary.Values.Select(v => (TReadOnlyValue)v);

        public int Count => _dictionary.Count;

        public bool ContainsKey(TKey key) => _dictionary.ContainsKey(key);

        public bool TryGetValue(TKey key, out TReadOnlyValue value)
        {
            bool found = _dictionary.TryGetValue(key, out TValue v);
            // Assigning v needs no cast because of the TValue : TReadOnlyValue constraint; on a
            // miss, value gets default(TValue) and false is returned.
            value = v;
            return found;
        }

        public IEnumerator<KeyValuePair<TKey, TReadOnlyValue>> GetEnumerator()
            => _dictionary.Select(p => new KeyValuePair<TKey, TReadOnlyValue>(p.Key, p.Value)).GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
