/*
 * Offers every ChartArea of the chart control as a reference choice. It finds the control by
 * climbing from the edited item to its SharpGraphPropertyHolder.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;

namespace GrapeCity.ActiveReports.Chart.Internal
{
    [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
    internal sealed class ChartAreaReferenceConverter : GraphReferenceConverter
    {
        protected override Type ObjectType { get { return typeof(ChartArea); } }


        protected override INamedComponent[] findAvailableComponents(IGraphItem startSearchItem)
        {
            IGraphItem p = startSearchItem;
            while (!(p is SharpGraphPropertyHolder) && p != null)
            {
                p = p.Parent;
            }
            SharpGraphPropertyHolder obj = p as SharpGraphPropertyHolder;
            if (obj != null)
            {
                ChartArea[] chAreas = new ChartArea[obj.control.ChartAreas.Count];
                // The areas go into a new array sized to the current count, in collection order.
                obj.control.ChartAreas.CopyTo(chAreas, 0);
                return chAreas;
            }
            else
            {
                // The annotation search returns an empty list when nothing is found. Here, an item
                // with no holder above it raises an error instead.
                throw new InvalidOperationException("Can't find available ChartAreas");
            }
        }
    }
}
