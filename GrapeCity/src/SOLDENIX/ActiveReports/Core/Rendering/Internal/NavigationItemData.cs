/*
 * Wraps a navigation entry for the tablix rendering interfaces by pairing a report item reference
 * name with a rendered report item. One constructor builds the report item through the rendering
 * context from the page report model definition, within the given data scope. The other
 * constructor takes both values ready-made. Both properties have public setters, so either value
 * can be replaced after construction.
 */
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;
using IReportItem = GrapeCity.ActiveReports.Extensibility.Rendering.Components.IReportItem;
using INavigationItem = GrapeCity.ActiveReports.Extensibility.Rendering.Components.Tablix.INavigationItem;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
  /// <summary>Represents an Image that navigates to another item.</summary>
  internal class NavigationItemData : INavigationItem
  {
    private string reportItemReference;
    private IReportItem reportItem;

    /// <summary>NavigationItem constructor.</summary>
    public NavigationItemData(
      IReportRenderingContext context,
      GrapeCity.ActiveReports.PageReportModel.NavigationItem navigationItem,
      GrapeCity.ActiveReports.Rendering.IDataScopeInternal dataScope)
    {
      this.ReportItemReference = navigationItem.ReportItemReference;
      // Only the reference string is copied as is; the definition's report item is turned into a
      // rendering item by the context.
      this.ReportItem = context.CreateReportItem(navigationItem.ReportItem, dataScope);
    }

    public NavigationItemData(string reportItemReference, IReportItem reportItem)
    {
      this.ReportItemReference = reportItemReference;
      this.ReportItem = reportItem;
    }

    /// <summary>The name of the report item.</summary>
    public string ReportItemReference
    {
      get => this.reportItemReference;
      set => this.reportItemReference = value;
    }

    /// <summary>The report item to display.</summary>
    public IReportItem ReportItem
    {
      get => this.reportItem;
      set => this.reportItem = value;
    }
  }
}
