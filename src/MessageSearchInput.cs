using LanguageFolderCleaner.Helpers;
using System;
using System.Collections.Generic;

namespace LanguageFolderCleaner
{
    /// <summary>
    /// Input to search messages of an email folder
    /// </summary>
    public class MessageSearchInput
    {
        /// <summary>
        /// Email address to interact with. You'll need to impersonate this user to get an access token
        /// </summary>
        public string OwnerEmailAddress { get; set; }

        /// <summary>
        /// Name or full path of the email folder
        /// </summary>
        public string Folder { get; set; } = "Inbox";

        /// <summary>
        /// Number of messages to return
        /// </summary>
        public int Take { get; set; } = 25;

        /// <summary>
        /// Number of messages to skip
        /// </summary>
        public int Skip { get; set; }

        /// <summary>
        /// List of UIDs to retrieve details for
        /// </summary>
        public List<uint> SelectedIds { get; set; }

        /// <summary>
        /// Sort direction
        /// </summary>
        /// <remarks>
        /// false will be the defualt, in Outlook that would show latest messages first.
        /// true would show messages starting at their beginning, yielding old messages first
        /// </remarks>
        public bool SortAscending { get; set; }

        /// <summary>
        /// Sort by
        /// </summary>
        /// <remarks>
        /// Blank for UID, Arrival (Received), SentDate (Date), Size, DisplayFrom (From), DisplayTo (To), DisplaySubject (Subject)
        /// </remarks>
        public MessageSortType SortType { get; set; } = MessageSortType.InternalDate;

        /// <summary>
        /// Query to search for
        /// </summary>
        public string query { get; set; } = "";

        /// <summary>
        /// Flags which need to be set to true for email messages to be returned
        /// </summary>
        public Dictionary<EmailMessageFlags, bool> searchFlags { get; set; } = new Dictionary<EmailMessageFlags, bool>();

        /// <summary>
        /// Dictionary of fields to search in and the value used for each field
        /// </summary>
        public Dictionary<EmailSearchQueryField, string> searchFieldValueMap { get; private set; } = new Dictionary<EmailSearchQueryField, string>();

        /// <summary>
        /// Include the sub folders in the search
        /// </summary>
        /// <remarks>Defaults to false</remarks>
        public bool includeSubFolders { get; set; }

        /// <summary>
        /// If set to true, the `query` will only search the content field (less fields to search, faster search overall)
        /// </summary>
        /// <remarks>
        /// Set this to false to manually build a list of the set fields to search in, `fieldsToSearch`
        /// </remarks>
        public bool useContentFieldOnly { get; set; } = true;

        /// <summary>
        /// Fields to search in
        /// </summary>
        public EmailSearchQueryField fieldsToSearch { get; set; }

        /// <summary>
        /// Messages must have a received date newer or equal to this value
        /// </summary>
        public DateTime? messagesSince { get; set; }

        /// <summary>
        /// Message msut have a received date older than this value
        /// </summary>
        public DateTime? messagesBefore { get; set; }

        /// <summary>
        /// Maximum size that the messages can be
        /// </summary>
        public int? maxSizeInBytes { get; set; }

        /// <summary>
        /// Minimum size that the messages need to be
        /// </summary>
        public int? minSizeInBytes { get; set; }

        /// <summary>
        /// When set, only the first 2kb of the message will need to be pulled (drastically faster, less I/O) so you could
        /// limit the scope to just the headers. "body" would be the body of the email, so long as it's within the first 2kb of the file
        /// as it's written. Often the body is in the second half of the message. A trade-off.
        /// </summary>
        public bool experimentalSpeedup { get; set; }

        /// <summary>
        /// Use the search term enitered, not to require all the fields the user supplies via fieldsToSearch, but instead to require any
        /// of them. When useContentFieldOnly is set, this would search in the body only for any of the terms
        /// </summary>
        public bool OR { get; set; }
    }
}
