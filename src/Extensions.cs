using System;

namespace LanguageFolderCleaner
{
    /// <summary>
    /// Extension calls are static, so these helpers work on a null receiver. EndsWithInvariant is
    /// false if either string is null. EqualsInvariant is false for a null receiver even when
    /// otherText is also null. IsNullOrEmpty returns true for null.
    /// </summary>
    internal static class Extensions
    {
        #region String extensions
        /// <summary>
        /// Performs a string.EndsWith() using the InvariantCultureIgnoreCase string comparison
        /// </summary>
        /// <param name="s">String to check</param>
        /// <param name="endText"></param>
        /// <returns></returns>
        public static bool EndsWithInvariant(this string s, string endText) { return s != null && endText != null && s.EndsWith(endText, StringComparison.InvariantCultureIgnoreCase); }

        /// <summary>
        /// Checks if string equals another string using InvariantCultureIgnoreCase string comparison
        /// </summary>
        /// <param name="s">String to check</param>
        /// <param name="otherText">Text to compare with the given string</param>
        /// <returns>True if the given string is equal to the otherText string based on comparison rules, false otherwise</returns>
        public static bool EqualsInvariant(this string s, string otherText) { return s != null && string.Equals(s, otherText, StringComparison.InvariantCultureIgnoreCase); }

        /// <summary>
        /// Shorthand for `string.IsNullOrEmpty()`
        /// </summary>
        /// <param name="s">String to check</param>
        /// <returns></returns>
        public static bool IsNullOrEmpty(this string s) { return string.IsNullOrEmpty(s); }
        #endregion
    }
}
