namespace GrapeCity.ActiveReports.Design.ReportsLibrary
{
    /// <summary>
    /// Specifies the report item type for the ARPL library item dependency.
    /// </summary>
    internal enum ReportsLibraryItemDependencyType
    {
        /// <summary>
        /// Dependent data source.
        /// </summary>
        DataSource,

        /// <summary>
        /// Dependent dataset.
        /// </summary>
        DataSet,

        /// <summary>
        /// Dependent embedded image.
        /// </summary>
        EmbeddedImage,

        /// <summary>
        /// Dependent embedded stylesheet.
        /// </summary>
        EmbeddedStylesheet,

        /// <summary>
        /// Dependent report parameter.
        /// </summary>
        ReportParameter,

        /// <summary>
        /// Dependent bounded field.
        /// </summary>
        BoundedField,

        /// <summary>
        /// Dependent calculated field.
        /// </summary>
        CalculatedField,
    }
}
