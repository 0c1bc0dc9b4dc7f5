namespace LanguageFolderCleaner
{
    /// <summary>
    /// Domain record
    /// </summary>
    public class Domain
    {
        /// <summary>
        /// Domain name
        /// </summary>
        public string name { get; set; }

        /// <summary>
        /// Whether or not the domain is enabled
        /// </summary>
        public bool isEnabled { get; set; }

        /// <summary>
        /// Number of users in the domain
        /// </summary>
        public int userCount { get; set; }

        /// <summary>
        /// Whether or not there are issues with the domain
        /// </summary>
        public string status { get; set; }
    }

    /// <summary>
    /// Domain search input
    /// </summary>
    public class DomainSearchInput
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
        /// Include errored domains
        /// </summary>
        public bool includeErrored { get; set; } = false;
    }

    /// <summary>
    /// Domain search output
    /// </summary>
    public class DomainSearchOutput
    {
        /// <summary>
        /// List of domains returned
        /// </summary>
        public Domain[] results { get; set; }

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
