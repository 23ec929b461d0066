/*
 * Decides whether a chart item needs mouse hit testing by walking up its parent chain to the root
 * and reading that root's UI options and design-mode state.
 */
using GrapeCity.ActiveReports.Chart;

namespace GrapeCity.ActiveReports.Chart.Internal
{
	internal static class MouseHitTesting
	{
		public static bool NeedsMouseHandling(Item item)
		{
			IGraphItem parent = item;
			while (parent.Parent != null)
			{
				parent = parent.Parent;
			}
			// If the root is any other type, the item gets no mouse handling.
			SharpGraphPropertyHolder spph = parent as SharpGraphPropertyHolder;
			if (spph != null)
			{
				if ((spph.UIOptions & UIOptions.ContextCustomize) == 0)
				{
					if (!spph.control.IsDesignMode)
					{
						// Without ContextCustomize and outside design mode, handling is on only
						// when ForceHitTesting is set.
						return (spph.UIOptions & UIOptions.ForceHitTesting) != 0;
					}
					return true;
				}
				else
				{
					return true;
				}
			}
			return false;
		}
	}
}
