namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix
{
    using GrapeCity.ActiveReports.PageReportModel;

    /// <summary>
    /// Stores data about <see cref="TablixRow" />.
    /// </summary>
    internal class TxRow
    {
        /// <summary>
        /// Gets or sets the row index.
        /// </summary>
        public int Index { get; set; }

        /// <summary>
        /// Gets or sets the row height.
        /// </summary>
        public Length Height { get; set; }
    }
}
