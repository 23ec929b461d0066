using System.ComponentModel;
using GrapeCity.ActiveReports.Core.Rdl.Serialization;

namespace GrapeCity.ActiveReports.PageReportModel
{
    /// <summary>
    /// Height of a row in a TablixBody.
    /// </summary>
    [ToolboxItem(false)]
    public sealed class TablixRow : ReportComponent, IReportComponentContainer
    {
        #region Initialization
        /// <summary>
        /// Initializes a new instance of the <see cref="TablixRow"/>
        /// </summary>
        public TablixRow()
        {
            // Cells are parented to this row, so each cell can reach the body and Tablix through
            // Parent.
            _tablixCells = new TablixItems<TablixCell>(this);
        }
        #endregion

        #region Properties
        private Length _height;

        /// <summary>
        /// Height of the row.
        /// </summary>
        public Length Height
        {
            get { return _height; }
            set
            {
                // Validation runs before assignment, so a rejected value leaves the previous
                // height unchanged.
                ReportValidator.ValidateLength(value);
                _height = value;
            }
        }

        /// <summary>
        /// One TablixCell for every leaf node in the TablixColumnHierarchy element.
        /// </summary>
        public TablixItems<TablixCell> TablixCells
        {
            get { return _tablixCells; }
        }
        #endregion

        #region IReportComponentContainer Members
        /// <summary>
        /// References to the components (typically report items) contained with the current container
        /// </summary>
        public ReportComponentCollection Components
        {
            get
            {
                // Exposes the cells in the same order as the column leaves they belong to.
                IReportComponent[] rptComponents = this.TablixCells.ToArray();
                return new ReportComponentCollection(rptComponents);
            }
        }
        #endregion

        #region Private
        private readonly TablixItems<TablixCell> _tablixCells;
        #endregion
    }
}
