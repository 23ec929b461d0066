using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Export.Excel.Page
{
  /// <summary>
  /// Defines the page settings of the Excel file.
  /// </summary>
  public sealed class ExcelPageSettings
  {
    /// <summary>
    /// Defines the paper size.
    /// </summary>
    public Rendering.Tools.PaperSizesProvider.PaperSizes PaperSize { get; set; }

    /// <summary>
    /// Value indicating whether the printed worksheet includes margins or not.
    /// </summary>
    public bool IncludeMargins = false;

    /// <summary>
    /// Returns the orientation of the worksheet when it is printed.
    /// </summary>
    public PageOrientation Orientation
    {
      // No value is assigned here, so Orientation starts at the enum default.
      get; set;
    }

    /// <summary>
    /// Gets or sets the height of the paper.
    /// </summary>
    public Length PaperHeight { get; set; }

    /// <summary>
    /// Gets or sets the width of the paper.
    /// </summary>
    public Length PaperWidth { get; set; }

    /// <summary>
    /// Gets or sets the size (in inches) of the left margin.
    /// </summary>
    public double LeftMarginIn
    {
      // The margins are plain doubles with no range check; they start at zero.
      get; set;
    }

    /// <summary>
    /// Gets or sets the size (in inches) of the right margin.
    /// </summary>
    public double RightMarginIn
    {
      get;
      set;
    }

    /// <summary>
    /// Gets or sets the size (in inches) of the top margin.
    /// </summary>
    public double TopMarginIn
    {
      get;
      set;
    }

    /// <summary>
    /// Gets or sets the size (in inches) of the bottom margin.
    /// </summary>
    public double BottomMarginIn
    {
      get;
      set;
    }
  }
}
