using System;
using System.Drawing;
using GrapeCity.ActiveReports.Core.Export.Pdf.Page.Tagging;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.Documents.Text;

namespace GrapeCity.ActiveReports.Core.Export.Pdf.Page.Generation
{
	/// <summary>
	/// Written from its caller (<see cref="PdfGenerator"/>): the drawing canvas of one PDF page, the library's
	/// <see cref="GraphicsCanvas"/> over the page's graphics (it takes the report's twips to the page's points).
	/// This engine's renderers draw input fields as text and hand the canvas no structure tags, so the form
	/// writer, the input callback and the PDF/A-1 flag have nothing to receive here.
	/// </summary>
	internal static class PageCanvasFactory
	{
		public static IDrawingCanvas CreateCanvas(GrapeCity.Documents.Pdf.Page page, ImageManager imageManager,
			IFontsFactory fonts, LineBreakingAlgorithm lineBreaking, TagTreeBuilder acroForm, bool needsFormFields,
			bool isPdfA1, bool professionalEdition, EmulateFontStyle fontStyleEmulation,
			Action<RectangleF, IInputField> addInputField)
		{
			return new GraphicsCanvas(page.Graphics, fonts, new GraphicsCanvas.CanvasSettings
			{
				ImageManager = imageManager,
				LineBreaking = lineBreaking,
				FontStyleEmulation = fontStyleEmulation
			});
		}
	}
}
