/*
 * Holds the server's reply to an impersonation request; RemoteHandler.ImpersonateUser keeps only
 * the access token from it.
 */
using System;

namespace LanguageFolderCleaner
{
    public class ImpersonateOutput
    {
        public string impersonateAccessToken { get; set; }

        public string impersonateRefreshToken { get; set; }

        public DateTime? impersonateAccessTokenExpiration { get; set; }

        public string username { get; set; }

        public string email { get; set; }
    }
}
