/*
 * A rendering extension hands out pages by index; each page gives its size, orientation,
 * background color and data items, renders onto a Graphics for a device kind, and supports hit
 * testing.
 */
using System.Collections.Generic;
using System.Drawing;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Viewer.Common.Rdlx
{
	internal interface IGraphicsPage
	{
		SizeF Size { get; }
		PaperOrientation PaperOrientation { get; }
		IReadOnlyList<IPageDataItem> Items { get; }
		void Render(Graphics graphics, PageReportModel.TargetDeviceKind targetDeviceKind);
		IPageInteractivity Interactivity { get; }

		string BodyBgColor { get; }
	}

	/// <summary>
	/// One item on a page, with its type, text, bounds and layout area.
	/// </summary>
	internal interface IPageDataItem
	{
		PageDataItemTypes Type { get; }

		string GetText();

		RectangleF Bounds { get; }

		ILayoutArea Area { get; }
	}

	internal interface IImageRenderingExtension : IRenderingExtension
	{
		IReportLayout LayoutTree { get; }
		IReport Report { get; }

		int PreviewPagesLimit { get; }

		IGraphicsPage GetPage(int pageIndex);
	}
}
