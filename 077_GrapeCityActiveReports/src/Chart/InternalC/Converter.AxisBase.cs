/*
 * Offers every axis of the ChartArea that encloses the edited item as a reference choice, whatever
 * its AxisBase kind.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;

namespace GrapeCity.ActiveReports.Chart.InternalC
{
    [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
    public sealed class AxisBaseTypeConverter : GraphReferenceConverter
    {
        protected override Type ObjectType { get { return typeof(AxisBase); } }

        protected override INamedComponent[] findAvailableComponents(IGraphItem startSearchItem)
        {
            IGraphItem p = startSearchItem;
            // Stops at the first ChartArea ancestor. The cast below requires that one is found.
            while (!(p is ChartArea) && p != null)
            {
                p = p.Parent;
            }
            AxesCollection tmpCol = ((ChartArea)p).Axes;
            // No type filter is applied, so the array holds all the axes in collection order.
            INamedComponent[] axes = new INamedComponent[tmpCol.Count];
            int i = 0;
            foreach (AxisBase axisBase in tmpCol)
                axes[i++] = axisBase;
            return axes;
        }
    }
}
