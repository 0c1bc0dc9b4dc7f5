namespace LanguageFolderCleaner.Helpers
{
    /// <summary>
    /// Field that a message search is sorted by
    /// </summary>
    public enum MessageSortType
    {
        /// <summary>
        /// Date the message arrived in the mailbox
        /// </summary>
        InternalDate = 0,
    }
}
