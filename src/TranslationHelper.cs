using System.Collections.Generic;
using System.Linq;

namespace LanguageFolderCleaner
{
    /// <summary>
    /// Looks folder names up in the translation files
    /// </summary>
    internal static class TranslationHelper
    {
        /// <summary>
        /// Finds the stock folder that a folder name is a translation or an alternate name of
        /// </summary>
        /// <param name="name">Folder name to look up</param>
        /// <param name="key">Key of the stock folder (INBOX, DELETED_ITEMS, DRAFTS, JUNK_EMAIL or SENT_ITEMS), null if none</param>
        /// <returns>True if the name belongs to a stock folder, false otherwise</returns>
        public static bool TryGetTranslationKey(string name, out string key)
        {
            TranslationFiles files = TranslationFiles.Instance;
            foreach (IReadOnlyDictionary<string, string> translation in files.Translations.Values)
            {
                foreach (KeyValuePair<string, string> folder in translation)
                {
                    if (name.EqualsInvariant(folder.Value)
                        || (files.AlternateTranslations.TryGetValue(folder.Value, out IReadOnlyList<string> alternates)
                            && alternates.Any(a => name.EqualsInvariant(a))))
                    {
                        key = folder.Key;
                        return true;
                    }
                }
            }

            key = null;
            return false;
        }
    }
}
