using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Tablix;

namespace GrapeCity.ActiveReports.Core.Rendering.Tablix2
{
	/// <summary>
	/// Tablix-specific methods for layout context
	/// </summary>
	internal static class TablixLayoutExtensions
	{
		/// <summary>
		/// Creates layout grid from Tablix
		/// </summary>
		public static IItemList<IItemList<ILayoutCell>> TablixLayout(this ILayoutContext context, ITablix tablix)
		{
			// A new builder is made per call, so no layout state carries over between tablixes or
			// contexts.
			var grid = new TablixLayoutBuilder(context, tablix);
			// The outer list holds rows and each inner list holds that row's layout cells.
			return grid.BuildLayout();
		}
	}
}
