using System;

namespace LanguageFolderCleaner
{
    /// <summary>
    /// Each member is a single bit, so fields can be combined with |. Bit 6 is left unassigned, so
    /// Keywords is 0x80.
    /// </summary>
    [Flags]
    public enum EmailSearchQueryField
    {
        /// <summary>
        /// E-mail subject/headline
        /// </summary>
        Subject = 0x1 << 0,
        /// <summary>
        /// Sender display alias (display name alone vs. display name with address)
        /// </summary>
        From = 0x1 << 1,
        /// <summary>
        /// To recipients display alias
        /// </summary>
        To = 0x1 << 2,
        /// <summary>
        /// CC recipients display alias
        /// </summary>
        CC = 0x1 << 3,
        Bcc = 0x1 << 4,
        Header = 0x1 << 5,
        Keywords = 0x1 << 7,
        Content = 0x1 << 8,
        EmailAddress = 0x1 << 9,
        ToAddress = 0x1 << 10,
        CCAddress = 0x1 << 11,
        BccAddress = 0x1 << 12,

        ContentOnly = 0x1 << 13,
        EmailOnly = 0x1 << 14,
    }
}
