/*
 * Draws barcode report items onto a drawing canvas through a single shared renderer instance.
 * Render works out the item's box from the layout area and padding, sets a clip for partial
 * table-cell pieces, then calls RenderBarcode and draws the frame. RenderBarcode fills the
 * background and hands encoding to BarcodeUtils.RenderImpl, passing a factory for
 * BarcodeDrawingDevice and a callback that draws the error text. Validation errors and most
 * exceptions end in a centred "invalid barcode" message instead. Canvas state is pushed and popped
 * in matched pairs so that clips and transforms do not leak to later items.
 */
using System;
using System.Drawing;
using GrapeCity.ActiveReports.BarCodes;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Barcode;
using GrapeCity.ActiveReports.Rendering.Components.Barcode;

namespace GrapeCity.ActiveReports.Rendering
{
	/// <summary>
	/// Graphical representation of barcode report item.
	///	Implemented as singleton.
	/// </summary>
	public sealed class BarcodeGraphicalRenderer : IGraphicsRenderer
	{
		private BarcodeGraphicalRenderer()
		{
		}

		/// <summary>
		/// The (singleton) instance of the renderer.
		/// </summary>
		internal static readonly BarcodeGraphicalRenderer Instance = new BarcodeGraphicalRenderer();

		/// <summary>
		/// Renders barcode.
		/// </summary>
		/// <param name="context">The <see cref="GraphicsRenderContext"/>.</param>
		/// <param name="area">Barcode layout area.</param>
		public void Render(GraphicsRenderContext context, ILayoutArea area)
		{
			var canvas = context.Canvas;

			// Areas whose report item is not a barcode, or that have no style evaluator, draw
			// nothing.
			var barcodeControl = area.ReportItem as IBarcodeReportItem;
			if (barcodeControl == null)
				return;

			var style = barcodeControl.StyleEvaluator;
			if (style == null)
				return;

			bool isClipSet = false;
			try
			{
				isClipSet = SetClip(area, context);

				var tableCell = area.ContentRange as IStaticContentRange;

				// Inside a static content range (a table cell piece), the item's own size is used
				// instead of the area size.
				var width = tableCell?.ItemWidth ?? area.Width;
				var height = tableCell?.ItemHeight ?? area.Height;

				var bgBounds = new RectangleF(area.Left, area.Top, width, height);

				// Padding is converted to twips and removed from every side, e.g. Left 100 with
				// left padding 50 gives X 150.
				var bounds = new RectangleF(
				   area.Left + style.PaddingLeft.ToTwips(),
				   area.Top + style.PaddingTop.ToTwips(),
				   width - (style.PaddingLeft.ToTwips() + style.PaddingRight.ToTwips()),
				   height - (style.PaddingTop.ToTwips() + style.PaddingBottom.ToTwips()));

				var errorText = Properties.Resources.BarcodeGraphicalRenderer_ErrorText;

				if (barcodeControl is Barcode)
				{
					var b = barcodeControl as Barcode;
					// A Barcode item's own error text replaces the default resource text.
					errorText = b.ErrorText;
				}


				RenderBarcode(barcodeControl, bounds, bgBounds, canvas, context.MetricsProvider, errorText);

				// The border is drawn only when the area is not inside a CellCollection2 and the
				// context asks for borders.
				RenderHelpers2.RenderFrame(context, area, false, !(area.Parent is CellCollection2) && context.DoBorders);
			}
			finally
			{
				// Pops state only when SetClip pushed it, keeping pushes and pops paired.
				if (isClipSet)
					ResetClip(context);
			}
		}

		public static void RenderBarcode(IBarcodeReportItem barcode,
			RectangleF bounds,
			RectangleF bgBounds,
			IDrawingCanvas canvas,
			ITextMetricsProvider metricsProvider,
			string errorText)
		{
			canvas.PushState();
			try
			{
				var barcodeReportItem = barcode as IValidationResult;
				// Items that report validation errors show the invalid-barcode message without
				// trying to encode.
				if (barcodeReportItem?.HasErrors == true)
				{
					DrawErrorMessage(barcode, bounds, canvas);
					return;
				}
				try
				{
					string barcodeValue = barcode.FormattedValue;

					var backgroundColor = HtmlColorConverter.FromHtml(barcode.StyleEvaluator.BackgroundColor);
					var backColor = backgroundColor.IsEmpty ? Color.Transparent : backgroundColor;

					// The background is filled only when the colour has some opacity; a missing
					// colour becomes Transparent and is skipped.
					if (backColor.A != 0)
					{
						using (var brush = canvas.CreateSolidBrush(backColor))
							canvas.FillRectangle(brush, bgBounds);
					}

					var font = barcode.FontInfo;

					// RenderImpl calls the factory to get a device for each drawing pass, and
					// calls the error callback when it cannot draw the value.
					BarcodeUtils.RenderImpl(b => CreateDevice(canvas, metricsProvider, barcode, b),
						() => RenderError(canvas, font, bounds, errorText),
						barcode, bounds, barcodeValue, metricsProvider);
				}
				catch (BarCodeException ex) when (ex.ErrorCode != BarCodeException.ErrorCodes.NoEncoding)
				{
					DrawErrorMessage(barcode, bounds, canvas);
				}
				catch (Exception ex) when (!(ex is BarCodeException))
				{
					DrawErrorMessage(barcode, bounds, canvas);
				}
			}
			finally
			{
				canvas.PopState();
			}
		}

		private static IDrawingDevice CreateDevice(IDrawingCanvas canvas, ITextMetricsProvider metricsProvider, IBarcodeReportItem barcode, RectangleF bounds)
		{
			var foreColor = HtmlColorConverter.FromHtml(barcode.StyleEvaluator.Color);
			var color = foreColor.IsEmpty ? Color.Transparent : foreColor;
			// The item's Rotation is cast directly to a Direction, so the two enumerations must
			// share numeric values.
			return new BarcodeDrawingDevice(canvas, metricsProvider, barcode.FontInfo, color, (BarCodes.Direction)barcode.Rotation, bounds);
		}

		/// <summary>
		/// Shows the error text in white on a black box, word-wrapped within the barcode bounds.
		/// </summary>
		private static void RenderError(IDrawingCanvas canvas, FontInfo font, RectangleF bounds, string errorText)
		{
			using (var brush = canvas.CreateSolidBrush(Color.Black))
			{
				canvas.FillRectangle(brush, new RectangleF(bounds.X, bounds.Y, bounds.Width, bounds.Height));
			}

			using (var errorBrush = canvas.CreateSolidBrush(Color.White))
			{
				var format = new StringFormatEx
				{
					Trimming = StringTrimmingEx.Word,
					WrapMode = WrapMode.WordWrap
				};
				canvas.DrawString(errorText, font, errorBrush, bounds, format);
			}

		}

		/// <summary>
		/// Draws the item's invalid-barcode text in black, centred vertically, inside its own
		/// pushed state.
		/// </summary>
		private static void DrawErrorMessage(IBarcodeReportItem barcode, RectangleF bounds, IDrawingCanvas canvas)
		{
			canvas.PushState();
			try
			{
				using (var fgBrush = canvas.CreateSolidBrush(Color.Black))
				{
					var font = barcode.FontInfo;

					var errorTextFormat = CreateErrorTextFormat(barcode, (BarCodes.Direction)barcode.Rotation);

					canvas.DrawString(barcode.InvalidBarcodeText, font, fgBrush, bounds, errorTextFormat);
				}
			}
			finally
			{
				canvas.PopState();
			}
		}

		private static bool SetClip(ILayoutArea area, GraphicsRenderContext context)
		{
			var staticArea = area.ContentRange as IStaticContentRange;
			// Returns false without pushing state, so ResetClip must not be called for non-static
			// areas.
			if (staticArea == null)
				return false;

			context.Canvas.PushState();

			var location = new PointF(area.Left, area.Top);
			var translationChanged = false;
			var startVertRange = staticArea.StartVertRange;
			var startHorzRange = staticArea.StartHorzRange;
			if (startHorzRange > 0 || startVertRange > 0)
			{
				// Shifts drawing back by the offsets already rendered in earlier pieces, so only
				// the remaining part of the barcode lands in this area.
				context.Canvas.Transform = MatrixEx.Translate(context.Canvas.Transform, -startHorzRange, -startVertRange,
					MatrixOrderEx.Prepend);
				translationChanged = true;
			}

			// Skip clipping if the sherd is completed horizontally and vertically and we do not need
			// to render translation of the clipping region (the fastest choice storing no matrix).
			if (translationChanged || !staticArea.CompleteItemHorizontally || !staticArea.CompleteItemVertically)
			{
				// Prevent painting outside of the area content, taking the translation of the clipping region
				// into account if necessary (render the clipping region more slowly by storing a translation matrix).
				context.Canvas.IntersectClip(new RectangleF(location.X + startHorzRange, location.Y + startVertRange,
					area.Width, area.Height));
			}

			// True means state was pushed and the caller must pop it.
			return true;
		}

		private static void ResetClip(GraphicsRenderContext context)
		{
			context.Canvas.PopState();
		}

		private static StringFormatEx CreateErrorTextFormat(IBarcodeReportItem barcode, BarCodes.Direction rotation)
		{
			StringFormatEx style = new StringFormatEx();
			style.LineLimit = false;
			style.NoClip = false;
			style.Trimming = StringTrimmingEx.Character;
			style.LineAlignment = StringLineAlignmentEx.Center;
			style.WrapMode = WrapMode.WordWrap;
			style.Alignment = barcode.StyleEvaluator.GetHorizontalAlignment();
			// Top-to-bottom and bottom-to-top barcodes lay out the error text vertically.
			if (rotation == BarCodes.Direction.TopToBottom || rotation == BarCodes.Direction.BottomToTop)
				style.IsVertical = true;

			return style;
		}
	}
}
