namespace LanguageFolderCleaner
{
    /// <summary>
    /// Move message(s) to another folder
    /// </summary>
    public class MessageMoveInput
    {
        /// <summary>
        /// Email address to interact with. You'll need to impersonate this user to get an access token
        /// </summary>
        public string ownerEmailAddress { get; set; }

        /// <summary>
        /// Folder, can be name or path
        /// </summary>
        public string folder { get; set; }

        /// <summary>
        /// Primary email of the user who owns the destination folder. If the message is being moved to
        /// a public folder this needs to be set to SYSTEM
        /// </summary>
        public string destinationOwnerEmailAddress { get; set; }

        /// <summary>
        /// Name or path of the folder that the message is being dropped into
        /// </summary>
        public string destinationFolder { get; set; }

        /// <summary>
        /// Message identifiers within the folder, no padding needed
        /// </summary>
        public uint[] UID { get; set; }

    }
}
