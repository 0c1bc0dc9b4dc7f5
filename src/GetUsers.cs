using System.Collections.Generic;

namespace LanguageFolderCleaner
{
    /// <summary>
    /// Account search input
    /// </summary>
    public class AccountSearchInput
    {
        /// <summary>
        /// Which field to sort by
        /// </summary>
        #region sortField
        public string sortField { get; set; } = "";
        #endregion

        /// <summary>
        /// Sorting direction
        /// </summary>
        #region sortDescending
        public bool sortDescending { get; set; } = false;
        #endregion

        /// <summary>
        /// Which page to fetch results from
        /// </summary>
        #region skip
        public int skip { get; set; } = 0;
        #endregion

        /// <summary>
        /// Limit the number of results
        /// </summary>
        #region take
        public int take { get; set; } = -1;
        #endregion

        /// <summary>
        /// Set the search string
        /// </summary>
        #region search
        public string search { get; set; } = "*";
        #endregion

        /// <summary>
        /// Set the flags that should be provided
        /// </summary>
        #region searchFlags
        public List<string> searchFlags { get; set; } = new List<string>() { "users" };
        #endregion
    }

    /// <summary>
    /// Account search output
    /// </summary>
    public class AccountSearchOutput
    {
        /// <summary>
        /// Total number of records returned
        /// </summary>
        public int totalCount { get; set; }

        /// <summary>
        /// List of accounts returned
        /// </summary>
        public List<Account> results { get; set; }

        /// <summary>
        /// Whether or not the search was successful
        /// </summary>
        public bool success { get; set; }

        /// <summary>
        /// Message of the search
        /// </summary>
        public string message { get; set; }
    }
}
