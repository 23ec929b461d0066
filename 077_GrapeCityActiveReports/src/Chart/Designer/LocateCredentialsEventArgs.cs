using System;

namespace GrapeCity.ActiveReports.Chart.Designer
{
    /// <summary>
    /// Provides the arguments for locating data source credentials.
    /// </summary>
    public sealed class LocateCredentialsEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the data source using this credentials instance.
        /// </summary>
        public object DataSource { get; }
        /// <summary>
        /// Gets the path to the report.
        /// </summary>
        public string ReportPath { get; }
        /// <summary>
        /// Gets or sets user name.
        /// </summary>
        public string UserName { get; set; }
        /// <summary>
        /// Gets or sets password.
        /// </summary>
        public string Password { get; set; }
        /// <summary>
        /// Gets the text that can be used to describe this instance
        /// at the user interface prompting for credentials.
        /// </summary>
        public string PromptText { get; }
        /// <summary>
        /// Gets the name of the datasource.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Initializes a new instance of the 
        /// <see cref="LocateCredentialsEventArgs" />.
        /// </summary>
        public LocateCredentialsEventArgs(object dataSource, string reportPath, string promptText, string name = null)
        {
          // Data source, path, prompt text and name are fixed at construction. Handlers fill in
          // only UserName and Password.
          DataSource = dataSource;
          ReportPath = reportPath;
          PromptText = promptText;
          // The name is optional and stays null when it is not given.
          Name = name;
        }
    }
}
