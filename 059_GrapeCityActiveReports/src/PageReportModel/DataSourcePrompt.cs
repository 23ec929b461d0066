namespace GrapeCity.ActiveReports.PageReportModel
{
    /// <summary>
    /// Credentials asked of the user for one data source. Name and Prompt are fixed at
    /// construction, while User and Password can be set after it.
    /// </summary>
    public sealed class DataSourcePrompt
    {
        private string _prompt;
        private string _user;
        private string _password;
        /// <summary>
        /// Name of datasource
        /// </summary>
        private string _name;

        /// <summary>
        /// Name of datasource
        /// </summary>
        public string Name
        {
            get { return _name; }
        }



        /// <summary>
        /// Message for user prompt
        /// </summary>
        public string Prompt
        {
            get
            {
                return _prompt;
            }
        }

        /// <summary>
        /// User name
        /// </summary>
        public string User
        {
            get
            {
                return _user;
            }
            set
            {
                _user = value;
            }
        }

        /// <summary>
        /// User password
        /// </summary>
        public string Password
        {
            get
            {
                return _password;
            }
            set
            {
                _password = value;
            }
        }

        /// <summary>
        /// Constructor for data source prompt
        /// </summary>
        /// <param name="prompt">Message for user</param>
        /// <param name="user">User name</param>
        /// <param name="password">Password</param>
        /// <param name="name">Name of datasource</param>
        internal DataSourcePrompt(string prompt, string user, string password, string name)
        {
            // Values are stored as given, so any of them can be null, unlike the setters on
            // DataSource.
            _name = name;
            _prompt = prompt;
            _user = user;
            _password = password;
        }

    }

}
