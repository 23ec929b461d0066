/*
 * Offers every Legend of the chart control as a reference choice. It finds the control by climbing
 * Parent links from the edited item to its SharpGraphPropertyHolder.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;

namespace GrapeCity.ActiveReports.Chart.Internal
{
    [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
    internal sealed class LegendReferenceConverter : GraphReferenceConverter
    {
        protected override Type ObjectType { get { return typeof(Legend); } }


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
                Legend[] legends = new Legend[obj.control.Legends.Count];
                // The legends go into a new array sized to the current count, in collection order.
                obj.control.Legends.CopyTo(legends, 0);
                return legends;
            }
            else
            {
                // If the chain ends without reaching a holder, this throws an exception instead of
                // returning an empty choice list.
                throw new InvalidOperationException("Can't find available Legends");
            }
        }
    }
}
