/*
 * Decides whether a chart item needs mouse handling by walking up its parent chain to the root and
 * checking that root's UI options and design mode.
 */
using GrapeCity.ActiveReports.Chart;
using GrapeCity.ActiveReports.Chart.Graphics;

namespace GrapeCity.ActiveReports.Chart.Internal
{
	internal static class MouseHandlingHelper
	{
        public static bool IsMouseHandlingRequired(Item item)
		{
            IGraphItem rp = item;
            while (rp.Parent != null)
                rp = rp.Parent;

            SharpGraphPropertyHolder holder = rp as SharpGraphPropertyHolder;
            // The result is false whenever the topmost ancestor is not a SharpGraphPropertyHolder.
            return (holder != null &&
                ((holder.UIOptions & UIOptions.ContextCustomize) != 0 || holder.control.IsDesignMode || (holder.UIOptions & UIOptions.ForceHitTesting) != 0));
        }
	}
}
