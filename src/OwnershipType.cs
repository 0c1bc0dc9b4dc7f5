namespace LanguageFolderCleaner
{
    /// <summary>
    /// How an account holds a folder
    /// </summary>
    public enum OwnershipType
    {
        /// <summary>
        /// The account owns the folder
        /// </summary>
        Owned = 0,

        /// <summary>
        /// Another account owns the folder and shares it with this one
        /// </summary>
        Shared = 1,
    }
}
