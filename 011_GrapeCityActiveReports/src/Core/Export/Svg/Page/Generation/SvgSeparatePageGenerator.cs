/*
 * Produces one SvgPage per report page, sized in pixels at 96 per inch and added to the base list
 * in call order, so the base GetPage index and zero vertical offset apply. Each page gets a
 * viewport named "page" plus its number covering the whole page, no translation, and a new drawing
 * canvas.
 */
using System;
using System.Drawing;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.Drawing.Core.Canvas;
using GrapeCity.ActiveReports.Export.Svg.Page;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Rendering.Image;

namespace GrapeCity.ActiveReports.Core.Export.Svg.Page.Generation
{
	internal class SvgSeparatePageGenerator : SvgPageGenerator
	{
		public SvgSeparatePageGenerator(
			Func<StreamInfo, System.IO.Stream> getStream, 
			IRenderersFactory renderersFactory, 
			SvgGeneratorSettings settings, 
			IFontsFactory fonts, 
			IImageConverterService converterService, 
			ILinkProvider linkProvider,
			ITextMetricsProvider metricsProvider)
			: base(getStream, renderersFactory, settings, fonts, converterService, linkProvider, metricsProvider)
		{
		}

		protected override IDrawingCanvas CreatePageCanvas(int pageNumber, SizeF size)
		{
			var pageSize = Converter.ToSize(size, PixelsPerInch);
			var page = AddPage(pageSize, pageNumber);

			var id = InteractiveElementFactory.CreateViewportElement("page" + pageNumber.ToString(), new RectangleF(0, 0, pageSize.Width, pageSize.Height));
			page.InteractivityElements.Add(id);

			// The identity translation keeps drawing at the page origin, unlike the continuous
			// generator's offsets.
			page.Graphics.Transform = System.Numerics.Matrix3x2.CreateTranslation(0, 0);
			return GetPageCanvas(pageNumber);
		}
	}
}
