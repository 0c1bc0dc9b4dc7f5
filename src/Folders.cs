/*
 * Data shapes for mail folders exchanged with the server's folder API: Folder is one entry of a
 * user's folder listing, FolderSearchOutput wraps that listing, and FolderInput names one folder
 * when RemoteHandler.DeleteFolder asks the server to delete it.
 */
namespace LanguageFolderCleaner
{
    public class Folder
    {
        public long id { get; set; }

        public string guid { get; set; }

        public long? folderIdParent { get; set; }

        public string ownerEmailAddress { get; set; }

        public bool isSubscribed { get; set; }

        public bool isMappedFolder { get; set; }

        public bool isMappedSubFolder { get; set; }

        public OwnershipType access { get; set; }

        public string name { get; set; }

        public string translatedName { get; set; }

        /// <summary>
        /// Program matches the stock folders by this path and treats a backslash in it as the mark
        /// of a nested, non-top-level folder.
        /// </summary>
        public string path { get; set; }

        public int totalMessages { get; set; }
    }

    public class FolderInput
    {
        public string OwnerEmailAddress { get; set; }
        public string Folder { get; set; }
        public string ParentFolder { get; set; } = "";
        public long? FolderId { get; set; }
        public string FolderGuid { get; set; }
    }

    public class FolderSearchOutput
    {
        public int count { get; set; }
        public Folder[] folderList { get; set; }
    }
}
