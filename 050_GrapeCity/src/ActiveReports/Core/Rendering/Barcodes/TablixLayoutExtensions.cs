/*
 * Lets a render context lay out a tablix by handing both to a new TablixLayoutBuilder and
 * returning its nested layout lists.
 */
using GrapeCity.ActiveReports.Extensibility.Data;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Tablix;

namespace GrapeCity.ActiveReports.Core.Rendering.Barcodes
{
	internal static class TablixLayoutExtensions
	{
		/// <summary>
		/// Each call makes its own builder for this context and tablix.
		/// </summary>
		public static LayoutList<LayoutList<LayoutItem>> TablixLayout(this RenderContext context, ITablix tablix) => new TablixLayoutBuilder(context, tablix).BuildLayout();
	}
}
