/*
 * Loads each embedded .json resource of the assembly into translation tables once, through a
 * lazily created singleton. The text after the last dot of a resource name, once .json is
 * stripped, becomes its key: a resource keyed Alternates fills the alternate-name table, and any
 * other becomes a case-insensitive name table stored under its key. The Translations and
 * AlternateTranslations properties expose these tables read-only.
 */
using LanguageFolderCleaner.Helpers;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace LanguageFolderCleaner
{
    class TranslationFiles
    {
        /// <summary>
        /// Keyed by resource segment, compared ignoring case; a later resource with the same key
        /// replaces the earlier table.
        /// </summary>
        private readonly ConcurrentDictionary<string, CaseInsensitiveStringDictionary<string, string>> _translations = new ConcurrentDictionary<string, CaseInsensitiveStringDictionary<string, string>>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Folder names are the keys and the values are the other names that value could be referenced by
        /// </summary>
        private readonly Dictionary<string, List<string>> _altTranslations = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);

        private static readonly System.Lazy<TranslationFiles> _lazyInstance = new System.Lazy<TranslationFiles>(() => new TranslationFiles());
        /// <summary>
        /// Instance is assigned from _lazyInstance.Value during type initialization, so the
        /// constructor runs then.
        /// </summary>
        public static TranslationFiles Instance = _lazyInstance.Value;

        /// <summary>
        /// Each access builds a new read-only wrapper over the live dictionary.
        /// </summary>
        public IReadOnlyDictionary<string, IReadOnlyDictionary<string, string>> Translations
            => new ReadOnlyDictionaryWrapper<string, CaseInsensitiveStringDictionary<string, string>, IReadOnlyDictionary<string, string>>(_translations);

        /// <summary>
        /// For <see cref="TranslationHelper"/>.
        /// </summary>
        public IReadOnlyDictionary<string, IReadOnlyList<string>> AlternateTranslations
            => new ReadOnlyDictionaryWrapper<string, List<string>, IReadOnlyList<string>>(_altTranslations);

        private TranslationFiles()
        {
            Assembly a = Assembly.GetExecutingAssembly();
            var serializerOptions = new JsonSerializerOptions
            {
                AllowTrailingCommas = true,
                ReadCommentHandling = JsonCommentHandling.Skip,
            };

            foreach (string resource in a.GetManifestResourceNames())
            {
                if (!resource.EndsWithInvariant(".json"))
                    continue;

                // Replace removes every .json occurrence; a resource named
                // App.Translations.fr.json becomes App.Translations.fr, and the text after the
                // last dot, fr, becomes dictKey.
                string trimmedKey = resource.Replace(".json", "");
                int pathOffset = trimmedKey.LastIndexOf(".");
                string dictKey = trimmedKey.Substring(pathOffset + 1);

                string json;
                using (Stream s = a.GetManifestResourceStream(resource))
                {
                    if (s == null)
                        continue;
                    using (var sr = new StreamReader(s))
                    {
                        json = sr.ReadToEnd();
                    }
                }

                if (json.IsNullOrEmpty())
                    continue;

                if (dictKey.EqualsInvariant("Alternates"))
                {
                    // The whole alternate table is replaced by the deserialized one, so only the
                    // last Alternates resource enumerated takes effect.
                    _altTranslations = JsonSerializer.Deserialize<CaseInsensitiveStringDictionary<string, List<string>>>(json, serializerOptions);
                    continue;
                }

                var translation = JsonSerializer.Deserialize<CaseInsensitiveStringDictionary<string, string>>(json, serializerOptions);
                // The update delegate ignores the old table and returns the new one, so adding and
                // replacing behave the same.
                _translations.AddOrUpdate(dictKey, translation, (string key, CaseInsensitiveStringDictionary<string, string> oldDict) =>
                {
                    return translation;
                });
                continue;
            }
        }
    }
}
