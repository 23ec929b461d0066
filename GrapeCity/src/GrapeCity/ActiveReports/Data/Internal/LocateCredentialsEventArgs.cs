using System.ComponentModel;

namespace GrapeCity.ActiveReports.Data.Internal
{
    /// <summary>
    /// <para>Represent input parameters for events triggered before launching a report with a data source requested user credentials.</para>
    /// <para>Data source is accessed through <see cref="DataSource"/> and allow serialization and building of a connection string for the specified connection.</para>
    /// <para>When started the report the report file path is accessed by <see cref="ReportPath"/>.</para>
    /// <para><see cref="PromptText"/> contains the text just prompting in the build in dialog box of the IDE.</para>
    /// <para>When data source registered by service, its name could be accessed by <see cref="Name"/> else null.</para>
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public sealed class LocateCredentialsEventArgs : System.MarshalByRefObject
    {
        /// <summary>
        /// Carries what a handler needs to supply credentials before a report runs; Name stays null
        /// unless given.
        /// </summary>
        internal LocateCredentialsEventArgs(
            IDbConnectionProperties properties,
            string reportPath,
            string promptText,
            string name = null)
        {
            DataSource = properties;
            ReportPath = reportPath;
            PromptText = promptText;
            Name = name;
        }

        /// <summary>
        /// Provides access to a specific connection properties to enable serialization and retrieve a connectionString.
        /// </summary>
        public IDbConnectionProperties DataSource { get; }

        /// <summary>
        /// Provides the path of the RDLX report file starting launch service.
        /// </summary>
        public string ReportPath { get; }

        /// <summary>
        /// Gets the built in text prompt, could be overriden in the service event handler.<br/>The service itself is not aware of the latter changes.
        /// </summary>
        public string PromptText { get; }

        /// <summary>
        /// The data source name, if registered by service. Otherwise null.
        /// </summary>
        public string Name { get; }
    }
}
