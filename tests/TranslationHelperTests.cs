/*
 * Checks TranslationHelper.TryGetTranslationKey against the translation files: direct German and
 * French names, an alternate name, a name in other case, and a name that belongs to no stock
 * folder.
 */
using Xunit;

namespace LanguageFolderCleaner.Tests
{
    public class TranslationHelperTests
    {
        [Fact]
        public void TryGetTranslationKey_FindsTranslatedAndAlternateNames()
        {
            Assert.True(TranslationHelper.TryGetTranslationKey("Posteingang", out string german));
            Assert.Equal("INBOX", german);
            Assert.True(TranslationHelper.TryGetTranslationKey("Éléments envoyés", out string french));
            Assert.Equal("SENT_ITEMS", french);
            Assert.True(TranslationHelper.TryGetTranslationKey("Trash", out string alternate));
            Assert.Equal("DELETED_ITEMS", alternate);
            // BORRADORES is all capitals yet still matches the key DRAFTS.
            Assert.True(TranslationHelper.TryGetTranslationKey("BORRADORES", out string otherCase));
            Assert.Equal("DRAFTS", otherCase);
            Assert.False(TranslationHelper.TryGetTranslationKey("Recipes", out _));
            // The lowercase key is found in AlternateTranslations, as the test expects.
            Assert.True(TranslationFiles.Instance.AlternateTranslations.TryGetValue("junk e-mail", out _));
        }
    }
}
