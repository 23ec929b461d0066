/*
 * Collection designer over a SlicersCollection that passes the items to the base through
 * Initialize and wraps each Slicer in a new DesignSlicer.
 */
#nullable disable
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common
{
  internal class DesignSliceActionSlicersCollection : DesignCollection<Slicer, DesignSlicer>
  {
    public DesignSliceActionSlicersCollection(SlicersCollection items)
    {
      Initialize(items);
    }
    public override DesignSlicer CreateDesigner(Slicer item)
    {
      return new DesignSlicer(item);
    }
  }
}
