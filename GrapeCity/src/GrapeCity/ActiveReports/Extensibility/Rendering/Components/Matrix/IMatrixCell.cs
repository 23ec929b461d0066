using System;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Matrix
{
    /// <summary>
    /// Base cell that is not directly rendered, but ReportItem is.
    /// </summary>
    public interface IMatrixCell : IRenderComponent, IServiceProvider, IReportItemContainer
    {
        /// <summary>
        /// TextBox used in special case where there are no row or column member.
        /// </summary>
        string CellLabel { get; }

        /// <summary>
        /// Text box name.
        /// </summary>
        string DataElementName { get; }

        /// <summary>
        /// In special case where there are no row or column member whether there should be output or not.
        /// </summary>
        DataElementOutput DataElementOutput { get; }

        /// <summary>
        /// Gets ReportItem.
        /// </summary>
        IReportItem ReportItem { get; }

        /// <summary>
        /// Gets Cell width.
        /// </summary>
        Length Width { get; }

        /// <summary>
        /// Gets Cell height.
        /// </summary>
        Length Height { get; }
    }
}
