using System;
using System.Collections.Generic;

namespace LanguageFolderCleaner.Helpers
{
    /// <summary>
    /// Dictionary whose string keys are compared ignoring case
    /// </summary>
    public class CaseInsensitiveStringDictionary<TKey, TValue> : Dictionary<TKey, TValue>
    {
        /// <summary>
        /// Creates an empty dictionary
        /// </summary>
        public CaseInsensitiveStringDictionary() : base(StringComparer.OrdinalIgnoreCase as IEqualityComparer<TKey>)
        {
        }
    }
}
