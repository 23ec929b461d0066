/*
 * Draws every report page onto one tall SvgPage, stacked top to bottom. Each new report page
 * records its vertical offset, shifts the shared drawing translation down to it and enlarges the
 * combined page, while a single drawing canvas is reused throughout. The stored offsets are what
 * GetVerticalOffset returns.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.Drawing.Core.Canvas;
using GrapeCity.ActiveReports.Export.Svg.Page;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Rendering.Image;

namespace GrapeCity.ActiveReports.Core.Export.Svg.Page.Generation
{
	internal sealed class SvgContinuousPageGenerator : SvgPageGenerator
	{
		private SvgPage _page;
		private float _heigth;
		private float VOffset;
		private IDrawingCanvas _drawingCanvas;

		private readonly IDictionary<int, float> _pageOffsets = new Dictionary<int, float>();

		public SvgContinuousPageGenerator(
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

		protected override SvgPage GetPage(int pageNumber)
		{
			return _page;
		}

		protected override IDrawingCanvas CreatePageCanvas(int pageNumber, SizeF pageSize)
		{
			// The single output page is created on the first call, with an empty size that the
			// lines below replace.
			if (_page == null)
				_page = AddPage(SizeF.Empty, 1);

			var size = Converter.ToSize(pageSize, PixelsPerInch);

			var graphics = _page.Graphics;

			var id = InteractiveElementFactory.CreateViewportElement("page" + pageNumber.ToString(), new RectangleF(0, VOffset, size.Width, size.Height));
			_page.InteractivityElements.Add(id);

			graphics.Transform = System.Numerics.Matrix3x2.CreateTranslation(0, VOffset);

			_pageOffsets[pageNumber] = VOffset;
			// Example: pages 1056 and 816 pixels tall get offsets 0 and 1056, and the combined
			// height becomes 1872; the width is the largest page width seen so far.
			VOffset += size.Height;
			_heigth = Math.Max(_heigth, size.Width);

			_page.Size = new SizeF(_heigth, VOffset);

			return _drawingCanvas ?? (_drawingCanvas = GetPageCanvas(pageNumber));
		}

		protected override float GetVerticalOffset(int pageNumber)
		{
			return _pageOffsets[pageNumber];
		}
	}
}
