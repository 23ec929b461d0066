namespace GrapeCity.ActiveReports.Export.Word.Page.Renderers
{
	using System.Linq;
	using GrapeCity.ActiveReports.Export.Word.Page.Tools;
	using GrapeCity.ActiveReports.Extensibility.Layout;

	/// <summary>
	/// An area that holds other areas (a table, a list, a rectangle ...): its visible children, each by its own renderer,
	/// in the order of their items' stacking.
	/// </summary>
	internal sealed class ContainerRenderer : ReportItemRenderer
	{
		public static readonly ContainerRenderer Instance = new ContainerRenderer();

		public override void Render(ILayoutArea area, WordRendererContext context)
		{
			foreach (var child in area.Children.Where(x => !x.IsZeroSize() && !x.IsHidden()).OrderBy(x => x.ReportItem?.ZIndex ?? 0))
				context.GetRenderer(child, context.Target)?.Render(child, context);
		}
	}
}
