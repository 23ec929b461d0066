/*
 * Lets a LayoutContext2 lay out a tablix by passing both to a new TablixLayoutBuilder and
 * returning the nested layout groups it builds.
 */
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Tablix;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal static class TablixLayoutExtensions
	{
		public static ILayoutGroup<ILayoutGroup<ILayoutItem>> TablixLayout(this LayoutContext2 context, ITablix tablix)
		{
			TablixLayoutBuilder builder = new TablixLayoutBuilder(context, tablix);
			return builder.BuildLayout();
		}
	}
}
