using System;

namespace LanguageFolderCleaner.Helpers
{
    /// <summary>
    /// Flags that can be set on an email message
    /// </summary>
    [Flags]
    public enum EmailMessageFlags
    {
    }
}
