/*
 * Designer for a SliceAction that exposes its slicer list as one Slicers property, with each
 * slicer wrapped by DesignSlicer through DesignSliceActionSlicersCollection.
 */
#nullable disable
using System;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common
{
  internal class DesignSliceAction : ItemDesignerBase<SliceAction>
  {
    public DesignSliceAction(SliceAction component) : base(component)
    {
      // Null is rejected before component.Slicers is read.
      if (component == null)
        throw new ArgumentNullException(nameof(component));
      Slicers = new DesignSliceActionSlicersCollection(component.Slicers);
      this.AddProperty(this, x => x.Slicers);
    }

    public DesignSliceActionSlicersCollection Slicers { get; }
  }
}
