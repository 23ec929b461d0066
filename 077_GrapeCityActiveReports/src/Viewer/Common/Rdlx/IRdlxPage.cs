using System.Collections.Generic;
using GrapeCity.ActiveReports.Drawing;
namespace GrapeCity.ActiveReports.Viewer.Common.Rdlx
{
	/// <summary>
	/// Page drawn onto a canvas it creates itself.
	/// </summary>
	internal interface IDrawingPage
	{
		IDrawingCanvas CreateCanvas();
		IPageInteractivity Interactivity { get; }
		void Render(IDrawingCanvas canvas, PageReportModel.TargetDeviceKind deviceKind);
	}

	internal interface IGraphicsPage
	{
		/// <summary>
		/// SizeF, so page dimensions can be fractional.
		/// </summary>
		System.Drawing.SizeF Size { get; }
		Extensibility.Rendering.Components.PaperOrientation PaperOrientation { get; }
		IReadOnlyList<IPageDataItem> Items { get; }

		void Render(System.Drawing.Graphics graphics, PageReportModel.TargetDeviceKind targetDeviceKind);

		IPageInteractivity Interactivity { get; }

		/// <summary>
		/// Body background color, kept as a string.
		/// </summary>
		string BodyBgColor { get; }
	}
}
