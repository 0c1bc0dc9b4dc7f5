namespace LanguageFolderCleaner
{
    /// <summary>
    /// Authentication input
    /// </summary>
    public class AuthInput
    {
        /// <summary>
        /// Username
        /// </summary>
        public string username { get; set; }

        /// <summary>
        /// Password
        /// </summary>
        public string password { get; set; }
    }

    /// <summary>
    /// Authentication output
    /// </summary>
    public class AuthOutput
    {
        /// <summary>
        /// Whether or not authentication succeeded.
        /// </summary>
        public bool success { get; set; }

        /// <summary>
        /// Whether or not the account is an administrator
        /// </summary>
        public bool isAdmin { get; set; } = false;

        /// <summary>
        /// Authentication access token. Needed for all future requests
        /// </summary>
        public string accessToken { get; set; }

        /// <summary>
        /// Refresh token. Used to renew acccess token before it expires.
        /// </summary>
        public string refreshToken { get; set; }
    }

    /// <summary>
    /// Authentication input
    /// </summary>
    public class AuthRefreshInput
    {
        /// <summary>
        /// Refresh token
        /// </summary>
        public string token { get; set; }
    }

    /// <summary>
    /// Authentication output
    /// </summary>
    public class AuthRefreshOutput
    {
        /// <summary>
        /// Whether or not authentication succeeded.
        /// </summary>
        public bool success { get; set; }

        /// <summary>
        /// Authentication access token. Needed for all future requests
        /// </summary>
        public string accessToken { get; set; }

        /// <summary>
        /// Refresh token. Used to renew acccess token before it expires.
        /// </summary>
        public string refreshToken { get; set; }
    }
}
