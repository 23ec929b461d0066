/*
 * Describes layout elements as boxes placed within a parent, whose position can be set but whose
 * size is read-only; the styled variant adds a style and a way to get a style override.
 */
namespace GrapeCity.ActiveReports.Core.Export.Word.Page.Layout
{
	using GrapeCity.ActiveReports.PageReportModel;
	using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

	internal interface ILayoutElement
	{
		Length Left { get; set; }
		Length Top { get; set; }
		Length Width { get; }
		Length Height { get; }
		ILayoutElement Parent { get; set; }
	}

	internal interface IStyledLayoutElement : ILayoutElement
	{
		LayoutStyleOverride OverrideStyle();
		IStyle Style { get; }
	}
}
