namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map
{
    /// <summary>
    /// Specifies the type of the field in the Vector Layer property grid.
    /// </summary>
    internal enum LayerFieldType
    {
        /// <summary>
        /// All fields.
        /// </summary>
        All,

        /// <summary>
        /// The field contains data that can be aggregated.
        /// </summary>
        Analytical,

        /// <summary>
        /// The field contains spatial data.
        /// </summary>
        Spatial,

        /// <summary>
        /// The object that is bound to the Report DataSet, and provides the AddAggregations method.
        /// </summary>
        Dataset,
    }
}
