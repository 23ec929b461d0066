using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
    /// <summary>
    /// Base class for componet designer.
    /// </summary>
    public abstract partial class ReportComponentDesigner
    {
        #region Drawing

        /// <summary>
        /// Gets the width of the report component designer.
        /// </summary>
        public abstract Length ComponentWidth { get; }

        /// <summary>
        /// Gets the height of the report component designer.
        /// </summary>
        public abstract Length ComponentHeight { get; }

        /// <summary>
        /// Gets the left coordinate of the report component designer.
        /// </summary>
        public abstract Length ComponentLeft { get; }

        /// <summary>
        /// Gets the top coordinate of the report component designer.
        /// </summary>
        public abstract Length ComponentTop { get; }

        #endregion
    }
}
