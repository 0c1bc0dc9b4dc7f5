namespace LanguageFolderCleaner
{
    /// <summary>
    /// User account
    /// </summary>
    public class Account
    {
        /// <summary>
        /// Account username
        /// </summary>
        public string userName { get; set; }

        /// <summary>
        /// Account display name
        /// </summary>
        public string displayName { get; set; }

        /// <summary>
        /// Email address
        /// </summary>
        public string email { get; set; }
    }
}
