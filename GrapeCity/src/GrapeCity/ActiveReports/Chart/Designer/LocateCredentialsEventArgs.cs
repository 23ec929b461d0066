using System;

namespace GrapeCity.ActiveReports.Chart.Designer
{
    /// <summary>
    /// Provides data for an event that locates credentials.
    /// </summary>
    public sealed class LocateCredentialsEventArgs : EventArgs
    {
        /// <summary>
        /// Only the user name and password are writable; every other value is fixed at construction
        /// so handlers can only supply credentials.
        /// </summary>
        private readonly object _dataSource;
        private readonly string _reportPath;
        private string _userName;
        private string _password;
        private readonly string _promptText;
        private readonly string _name;

        /// <summary>
        /// Gets the value of the Source element in the data source.
        /// </summary>
        public object DataSource => _dataSource;

        /// <summary>
        /// Gets the relative url of the rdl or rpx file.
        /// </summary>
        public string ReportPath => _reportPath;

        /// <summary>
        /// Gets or sets the user name to locate 
        /// the secure credentials to be associated with the rdl or rpx file given at ReportPath property.
        /// </summary>
        public string UserName
        {
            // Stores whatever the handler assigns, including null; no validation or trimming
            // happens here.
            get => _userName;
            set => _userName = value;
        }

        /// <summary>
        /// Gets or sets the password to locate 
        /// the secure credentials to be associated with the rdl or rpx file given at ReportPath property.
        /// </summary>
        public string Password
        {
            get => _password;
            set => _password = value;
        }

        /// <summary>
        /// Gets the prompt to be displayed in the dialog.
        /// </summary>
        public string PromptText => _promptText;

        /// <summary>
        /// Gets the resource name for localization purposes.
        /// </summary>
        public string Name => _name;

        /// <summary>
        /// Initializes a new instance of the <see cref="LocateCredentialsEventArgs"/> class.
        /// </summary>
        public LocateCredentialsEventArgs(object dataSource, string reportPath, string promptText, string name = null)
        {
            // Arguments are stored as given; null is accepted for every parameter, and name
            // defaults to null.
            _dataSource = dataSource;
            _reportPath = reportPath;
            _promptText = promptText;
            _name = name;
        }
    }
}
