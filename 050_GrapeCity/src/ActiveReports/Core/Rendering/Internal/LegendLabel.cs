/*
 * Sizes and draws one line of legend text inside a margin derived from its font size. Measure and
 * Render set up the string format the same way, so the text is laid out the same when it is sized
 * and when it is drawn. Render then takes the margin that Measure added back off the bounds it is
 * given.
 */
using System;
using System.Drawing;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Components.Map;
using GrapeCity.ActiveReports.Rendering.Tools;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal sealed class LegendLabel : IMapSizedComponent
	{
		private string _label;
		private IStyle _fontStyle;

		public LegendLabel(string label, IStyle fontStyle)
		{
			this.Label = label;
			this.FontStyle = fontStyle;
		}

		public string Label
		{
			get => this._label;
			private set => this._label = value;
		}

		public IStyle FontStyle
		{
			get => this._fontStyle;
			private set => this._fontStyle = value;
		}

		/// <summary>
		/// The margin is a tenth of the font size returned by ToTwips, so a size of 200 gives a
		/// MapPadding built from 20. Measure adds its Width and Height. Render offsets by Left and
		/// Top and removes Width and Height.
		/// </summary>
		private static MapPadding GetFontPadding(IStyle fontStyle)
		{
			var fontSize = fontStyle.FontSize.ToTwips();
			return new MapPadding(fontSize / 10);
		}

		/// <summary>
		/// Text starts at the near edge, is centred vertically, and is cut short with an ellipsis
		/// when it overflows the drawing rectangle.
		/// </summary>
		private static void SetupStringFormat(StringFormatEx format)
		{
			format.Alignment = StringAlignmentEx.Near;
			format.LineAlignment = StringLineAlignmentEx.Center;
			format.Trimming = StringTrimmingEx.EllipsisCharacter;
		}

		public SizeF Measure(ITextMetricsProvider tm, IDrawingCanvas canvas, SizeF constaints)
		{
			var format = new StringFormatEx();
			SetupStringFormat(format);
			var sz = TextMeasurementExtensions.MeasureString(this._fontStyle, tm, Label, format);
			// Text extents are rounded up to whole units before the margin is added, so 80.2 by
			// 13.1 becomes 81 by 14.
			var w = (int)Math.Ceiling(sz.Width);
			var h = (int)Math.Ceiling(sz.Height);
			var padding = GetFontPadding(this.FontStyle);
			return new SizeF(w + padding.Width, h + padding.Height);
		}

		public void Render(IMapRenderDevice context, RectangleF bounds)
		{
			var canvas = context.Canvas;
			var padding = GetFontPadding(this.FontStyle);
			var drawingBounds = new RectangleF(bounds.X + padding.Left, bounds.Y + padding.Top, bounds.Width - padding.Width, bounds.Height - padding.Height);

			// The brush takes the font style's color and is disposed once the string has been
			// drawn.
			using (var textBrush = canvas.CreateSolidBrush(this.FontStyle.Color.ToColor()))
			{
				var format = new StringFormatEx();
				SetupStringFormat(format);
				canvas.DrawString(this.Label, TextMeasurementExtensions.CreateFontInfo(this._fontStyle), textBrush, drawingBounds, format);
			}
		}
	}
}
