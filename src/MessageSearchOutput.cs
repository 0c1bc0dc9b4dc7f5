using System.Collections.Generic;
using System.Net;

namespace LanguageFolderCleaner
{
    /// <summary>
    /// Output of a search of the messages of an email folder
    /// </summary>
    public class MessageSearchOutput
    {
        /// <summary>
        /// HTTP Response status code
        /// </summary>
        public HttpStatusCode resultCode { get; set; } = HttpStatusCode.OK;

        /// <summary>
        /// Message identifiers
        /// </summary>
        public List<uint> results { get; set; } = new List<uint>();

        /// <summary>
        /// Whether or not the search was successful
        /// </summary>
        public bool success { get; set; } = true;

        /// <summary>
        /// Message identifiers not found
        /// </summary>
        public List<uint> removedIds { get; set; }

        /// <summary>
        /// Message
        /// </summary>
        public string message { get; set; }

        /// <summary>
        /// Total results available
        /// </summary>
        public int totalCount { get; set; }
    }
}
