/*
 * Declares the internal page-rendering contracts. A provider exposes IRenderingPages, which
 * returns IRenderedPage objects by index. Each rendered page carries its size, orientation, data
 * items and a hit tester. The renderer interfaces differ by target surface: an abstract drawing
 * canvas, GcGraphics with an image converter, or System.Drawing Graphics. Each one is also given
 * the target device kind.
 */
using System.ComponentModel;
using System.Drawing;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Components;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Viewer.Common.Rdlx;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
	internal interface IRendererProvider
	{
		IRenderingPages Renderer { get; }
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	internal interface IPageRenderer
	{
		/// <summary>
		/// CreateCanvas supplies a canvas that Render can then draw into for a given device kind.
		/// </summary>
		IDrawingCanvas CreateCanvas();
		IHitTester Interactivity { get; }
		void Render(IDrawingCanvas canvas, TargetDeviceKind deviceKind);
	}
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal interface IRenderingPages : IRenderingExtension
	{
		Extensibility.Rendering.Components.IMetadataDictionary ReportLayoutMetadata { get; }
		int PreviewPagesLimit { get; }
		IRenderedPage GetPage(int pageIndex);
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	internal interface IHitTester
	{
		/// <summary>
		/// Returns every interactive area under the point, so overlapping areas can come back
		/// together, and an empty result means nothing is hit.
		/// </summary>
		IEnumerable<InteractiveArea> HitTest(System.Drawing.PointF point);
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	internal interface IRenderedPage
	{
		SizeF Size { get; }
		Extensibility.Rendering.Components.PaperOrientation PaperOrientation { get; }
		/// <summary>
		/// Exposed as a read-only list; each item reports its type, text, bounds and layout area.
		/// </summary>
		IReadOnlyList<IPageDataItem> Items { get; }
		IHitTester Interactivity { get; }
		string BodyBgColor { get; }
	}
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal interface IGcGraphicsPageRenderer
	{
		void Render(GrapeCity.Documents.Drawing.GcGraphics graphics, GrapeCity.ActiveReports.Rendering.Image.IImageConverterService imageConverter, TargetDeviceKind targetDeviceKind);
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	internal interface IGraphicsPageRenderer
	{
		void Render(System.Drawing.Graphics graphics, TargetDeviceKind targetDeviceKind);
	}
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal interface IPageDataItem
	{
		PageDataItemTypes Type { get; }
		string GetText();
		RectangleF Bounds { get; }
		ILayoutArea Area { get; }
	}
}
