/*
 * Wraps a SliceAction for design-time editing and exposes its slicers as a designer collection
 * property. The collection wraps the action's SlicersCollection and creates a DesignSlicer for
 * each Slicer item.
 */
using System;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common
{
    internal class DesignSliceAction : ItemDesignerBase<SliceAction>
    {
        public DesignSliceAction(SliceAction component)
            : base(component)
        {
            // Runs after the base constructor, so a null component is rejected before
            // component.Slicers is read.
            if (component == null)
                throw new ArgumentNullException(nameof(component));

            Slicers = new DesignSliceActionSlicersCollection(component.Slicers);
            this.AddProperty(this, x => x.Slicers);
        }

        public DesignSliceActionSlicersCollection Slicers { get; }
    }

    internal class DesignSliceActionSlicersCollection : DesignCollection<Slicer, DesignSlicer>
    {
        public DesignSliceActionSlicersCollection(SlicersCollection slicers)
        {
            // The explicit cast throws InvalidCastException if the collection does not implement
            // IList<Slicer>.
            Initialize((System.Collections.Generic.IList<Slicer>)slicers);
        }

        public override DesignSlicer CreateDesigner(Slicer item)
        {
            return new DesignSlicer(item);
        }
    }
}
