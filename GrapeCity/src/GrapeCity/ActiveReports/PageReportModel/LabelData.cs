namespace GrapeCity.ActiveReports.PageReportModel
{
    /// <summary>
    /// Represents a RDL LabelData component
    /// </summary>
    public class LabelData
    {
        /// <summary>
        /// Represents a RDL DataSetName component
        /// </summary>
        public string DataSetName { get; set; }

        /// <summary>
        /// Represents a RDL Key component
        /// </summary>
        public string Key { get; set; }

        /// <summary>
        /// Represents a RDL Label component
        /// </summary>
        public string Label { get; set; }
    }
}
