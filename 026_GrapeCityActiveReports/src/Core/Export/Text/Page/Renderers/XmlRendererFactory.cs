/*
 * Picks the XML renderer for a report item. Items not visible to export get an empty renderer. All
 * others go by their interface type, with a shared rendering factory as the last resort. The
 * constructor is private, and callers go through the Instance singleton.
 */
using GrapeCity.ActiveReports.Export.Xml.Page;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Matrix;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Table;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Tablix;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;
using GrapeCity.ActiveReports.Layout;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.RenderingTree.Components.Interfaces;

namespace GrapeCity.ActiveReports.Core.Export.Text.Page.Renderers
{
	internal class XmlRendererFactory
	{
		public static XmlRendererFactory Instance = new XmlRendererFactory();

		private IXmlDataRenderer hiddenItemRenderer;

		private XmlRendererFactory()
		{
			// One EmptyRenderer is shared by every hidden item.
			hiddenItemRenderer = new EmptyRenderer();
		}

		public IXmlDataRenderer GetRenderer(IReportItem reportItem)
		{
			// Visibility is checked first, so a hidden item of any type gets the empty renderer.
			if (!LayersUtils.IsVisible(reportItem.TargetDevice, TargetDeviceKind.Export))
			{
				return hiddenItemRenderer;
			}
			// Cases are tested in order, so an item matching several interfaces gets the first
			// match. ContainerRenderer only serves containers not caught by an earlier case.
			switch (reportItem)
			{
				case ITextBox _:
					return TextItemRenderer.Instance;
				case ICheckBox _:
					return CheckBoxRenderer.Instance;
				case ITable _:
					return TableXmlRenderer.Instance;
				case IRectangle _:
					return RectangleRenderer.Instance;
				case ITablix _:
					return TablixRenderer.Instance;
				case IList _:
					return ListRenderer.Instance;
				case IMatrix _:
					return MatrixRenderer.Instance;
				case IChart _:
					return ChartRenderer.Instance;
				case ISubreport _:
					return SubreportRenderer.Instance;
				case IBandedList _:
					return BandedListRenderer.Instance;
				case IMap _:
					return MapRenderer.Instance;
				case IPartItem _:
					return PartItemRenderer.Instance;
				case ICustomReportItem _:
					return CustomItemRenderer.Instance;
				case IReportItemContainer _:
					return ContainerRenderer.Instance;
				case IFixedPage _:
					return FixedPageRenderer.Instance;
				default:
					// Other item kinds are resolved by the general factory. RenderReportItem and
					// GetRenderResultHint turn a null result into NoContent.
					return GrapeCity.ActiveReports.Rendering.Tools.RenderersFactory.Instance.GetRenderer<IXmlDataRenderer>(reportItem);
			}
		}
	}
}
