/*
 * Wraps an ILayoutArea as a metadata entry that has no visual shape and no contents. It exposes
 * the area's report item through that entry.
 */
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Components;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
  /// <summary>
  /// Metadata entry objects
  /// </summary>
  internal class LayoutAreaMetadataEntry : MetadataEntry, IMetadataDictionaryEntry
  {
    private ILayoutArea _layoutArea;

    /// <summary>
    /// Ctor
    /// </summary>
    internal LayoutAreaMetadataEntry(string id, string name, ILayoutArea layoutArea) : base(id, name, null)
    {
      this._layoutArea = layoutArea;
    }

    public override object Contents { get { return null; } }

    public IReportItem ReportItem
    {
      // Gives null when no layout area is set, so the area is never dereferenced.
      get { return this._layoutArea == null ? null : this._layoutArea.ReportItem; }
    }

    /// <summary>
    /// Virtual so that MetadataDictionary can override it to push a new area down to all its child
    /// entries.
    /// </summary>
    public virtual ILayoutArea LayoutArea
    {
      get { return this._layoutArea; }
      set { this._layoutArea = value; }
    }
  }
}
