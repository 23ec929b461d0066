namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel
{
    /// <summary>
    /// Defines the type of connection of a given Data Source object.
    /// Used in the Smart Panel to distinguish between showing the UI for a shared and an embedded data source selected for the report..
    /// </summary>
    internal enum DataSourceConnectionType
    {
        /// <summary>
        /// Data Source is embedded directly into a report.
        /// </summary>
        Embedded,
        /// <summary>
        /// Data Source is not embedded, but defined in an external file, with the report referencing this file.
        /// </summary>
        SharedReference,
        /// <summary>
        /// Data Source is not embedded into the report, but can be referenced from the report. Not referenced.
        /// </summary>
        External
    }
}
