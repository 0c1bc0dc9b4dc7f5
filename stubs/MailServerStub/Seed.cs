// Part of the stand-in for the mail server (see Program.cs): the shape of the store that it loads from seed.json.
using System.Collections.Generic;

namespace MailServerStub
{
    /// <summary>
    /// The stand-in's whole store, as read from seed.json
    /// </summary>
    public class Seed
    {
        /// <summary>
        /// Logins that may authenticate
        /// </summary>
        public List<Login> logins { get; set; }

        /// <summary>
        /// Domains with their accounts
        /// </summary>
        public List<SeedDomain> domains { get; set; }
    }

    /// <summary>
    /// Login credentials
    /// </summary>
    public class Login
    {
        public string username { get; set; }

        public string password { get; set; }

        /// <summary>
        /// Whether or not the login is a system admin
        /// </summary>
        public bool isSysAdmin { get; set; }
    }

    /// <summary>
    /// Domain with its accounts
    /// </summary>
    public class SeedDomain
    {
        public string name { get; set; }

        public bool isEnabled { get; set; }

        public List<SeedAccount> accounts { get; set; }
    }

    /// <summary>
    /// Account with its folders
    /// </summary>
    public class SeedAccount
    {
        public string userName { get; set; }

        public string displayName { get; set; }

        public List<SeedFolder> folders { get; set; }
    }

    /// <summary>
    /// Email folder with the UIDs of its messages
    /// </summary>
    public class SeedFolder
    {
        /// <summary>
        /// Folder path; subfolders are separated by a backslash
        /// </summary>
        public string path { get; set; }

        public List<uint> uids { get; set; } = new List<uint>();

        /// <summary>
        /// Email addresses of the other accounts that the folder is shared with
        /// </summary>
        public List<string> sharedWith { get; set; } = new List<string>();
    }
}
