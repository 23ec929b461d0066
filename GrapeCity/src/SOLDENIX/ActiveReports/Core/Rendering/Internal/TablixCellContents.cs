using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using ICellContents = GrapeCity.ActiveReports.Extensibility.Rendering.Components.Tablix.ICellContents;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
  /// <summary>Represents the cell contents of tablix cell.</summary>
  internal sealed class TablixCellContents : ICellContents
  {
    private int colSpan;
    private int rowSpan;
    private IReportItem reportItem;

    /// <summary>
    /// Both contents and item are stored as given; contents must be non-null, since its spans are
    /// read here.
    /// </summary>
    public TablixCellContents(GrapeCity.ActiveReports.PageReportModel.CellContents contents, IReportItem item)
    {
      this.ColSpan = contents.ColSpan;
      this.RowSpan = contents.RowSpan;
      this.ReportItem = item;
    }

    /// <summary>Gets a value indicating the column span.</summary>
    public int ColSpan
    {
      get => this.colSpan;
      private set => this.colSpan = value;
    }

    /// <summary>Gets a value indicating the row span.</summary>
    public int RowSpan
    {
      get => this.rowSpan;
      private set => this.rowSpan = value;
    }

    /// <summary>Gets the ReportItem.</summary>
    public IReportItem ReportItem
    {
      get => this.reportItem;
      private set => this.reportItem = value;
    }
  }
}
