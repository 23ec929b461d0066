/*
 * Draws a map distance scale as one outlined shape with two labelled bars. The upper bar is
 * labelled in km, m or cm and the lower bar in mi, ft or in, each sized so its label is a round
 * number. Render draws the shadow, backdrop, content and border in that order, all inside an
 * interactive area tracked for the scale. RenderContent turns the available width into kilometres
 * through the scale factor and picks units with the ladder helpers. It then rounds the values
 * down, shrinks each bar by its rounding ratio, builds the outline with MakeScaleShape and draws
 * the labels.
 */
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;
using GrapeCity.ActiveReports.Rendering.Components.Map;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers;
using GrapeCity.ActiveReports.Rendering.Tools;
using System;
using System.Drawing;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	/// <summary>
	/// Represents a distance scale in a map.
	/// </summary>
	internal sealed class MapDistanceScaleRenderer : IMapMeasurableElement
	{
		private const float DistanceScaleMinWidth = 60;
		private const float DistanceScaleMinHeight = 60;
		/// <summary>
		/// Margin insets the scale area from every edge, and MakeScaleShape also uses it to set the
		/// band height to 2 * Margin.
		/// </summary>
		private const float Margin = 90;
		/// <summary>
		/// Shift is the width of the left end of the shape that sits before the bars start.
		/// </summary>
		private const int Shift = 60;
		private readonly IMapDistanceScale _distanceScale;

		public MapDistanceScaleRenderer(IMapDistanceScale mapDistanceScale)
		{
			this._distanceScale = mapDistanceScale;
		}

		/// <inheritdoc />
		public SizeF Measure(ITextMetricsProvider textMetricsProvider, IDrawingCanvas canvas, SizeF desiredSize)
		{
			// distance scale has no constraints for its size
			return new SizeF(DistanceScaleMinWidth, DistanceScaleMinHeight);
		}

		/// <inheritdoc />
		public void Render(IMapRenderDevice device, RectangleF rectangle)
		{
			var canvas = device.Canvas;
			using (device.TrackInteractiveArea(this._distanceScale, Map.ResolveElementAction(this._distanceScale).IsActionEmpty(), rectangle))
			{
				canvas.RenderShadow(this._distanceScale.Style, rectangle, this._distanceScale.ShadowIntensity);
				canvas.RenderBackdrop(this._distanceScale.Style, rectangle);
				// Content is drawn after the backdrop and before the border, so the border lies
				// over it.
				this.RenderContent(device, rectangle);
				canvas.RenderBorder(this._distanceScale.Style, rectangle);
			}
		}

		private static PathEx MakeScaleShape(RectangleF scaleRectangle, int midWidth, int minWidth)
		{
			var scaleShape = new PathEx();
			var rect = Rectangle.Truncate(scaleRectangle); // for crisp rendering
			// This centres a band 2 * Margin high. For example, a height of 400 inflates by -110
			// and leaves 180, and an odd remainder truncates, so the band can end up 181 high.
			rect.Inflate(0, -(rect.Height - 2 * (int)Margin) / 2);

			// middleFit is true when the km bar is longer than the mile bar, and it decides
			// whether the right ends step down to midLow or stay at midHigh.
			var middleFit = midWidth > minWidth;
			var middleY = rect.Y + (rect.Height / 2);
			// When the band height is even, the top edge is lowered by 20.
			var middlePad = rect.Height % 2 == 0 ? 20 : 0;
			var midHigh = middleY - 20;
			var midLow = middleY + 40;
			var midPoint = new PointF(rect.X + Shift + midWidth, midHigh);
			var rightmidPoint = new PointF(rect.X + 120 + midWidth, middleFit ? midLow : midHigh);
			var minPoint = new PointF(rect.X + Shift + minWidth, midLow);
			var rightminPoint = new PointF(rect.X + 120 + minWidth, middleFit ? midLow : midHigh);
			// The points go down the left end, rise to the top at the km bar's end, drop at the
			// far right, fall to the bottom at the mile bar's end, and then return along the lower
			// band edge.
			var boundary = new[]
			{
				new PointF(rect.Left, rect.Top + middlePad),
				new PointF(rect.Left + Shift, rect.Top + middlePad),
				new PointF(rect.Left + Shift, midHigh ),
				midPoint,
				new PointF(midPoint.X, rect.Top + middlePad),
				new PointF(rightmidPoint.X, rect.Top + middlePad),
				rightmidPoint,
				rightminPoint,
				new PointF(rightminPoint.X, rect.Bottom),
				new PointF(minPoint.X, rect.Bottom),
				minPoint,
				new PointF(rect.Left + Shift, midLow),
				new PointF(rect.Left + Shift, rect.Bottom),
				new PointF(rect.Left, rect.Bottom)
			};

			scaleShape.AddPolygon(boundary);
			return scaleShape;
		}

		private void RenderContent(IMapRenderDevice device, RectangleF rectangle)
		{
			var canvas = device.Canvas;
			var metricsProvider = device.TextMetricsProvider;
			var distanceScaleRect = new RectangleF(rectangle.Left + Margin, rectangle.Top + Margin, rectangle.Width - 2 * Margin, rectangle.Height - 2 * Margin);
			// With a width of 200, the inner width is 20, so only the shadow, backdrop and border
			// get drawn.
			if (distanceScaleRect.Width < DistanceScaleMinWidth || distanceScaleRect.Height < DistanceScaleMinHeight)
			{
				return; // not enough space to render
			}

			var firstRowValue = "0";
			var secondRowValue = "0";

			// The bar span is the inner width minus two 60-unit allowances at the ends. For
			// example, a width of 1000 gives an inner width of 820 and a span of 700.
			var scaleRectControlHeightPadding = distanceScaleRect.Width - 2 * 60;
			var scaleInKm = this.GetScaledSizeInKm(scaleRectControlHeightPadding);
			var scaleInMi = scaleInKm * 0.621f;

			// Each ladder helper rescales its value in place into a smaller unit. Each factor is
			// the rounded value divided by the raw value, which is at most 1, so it shrinks the
			// bar to match its label. For example, 7.3 km rounds to 7, giving a factor of about
			// 0.959 and a bar of about 671.
			var unitsKm = MakeLadderKm(ref scaleInKm);
			float widthKm = RoundOffRoundValue(scaleInKm);
			var kmScaleFactor = widthKm / scaleInKm;
			var unitsMi = MakeLadderMi(ref scaleInMi);
			float widthMi = RoundOffRoundValue(scaleInMi);
			var miScaleFactor = widthMi / scaleInMi;
			float maxBarWidth, minBarWidth;

			// If either rounded value is below 1, both labels stay "0" and both bars fill the
			// whole span.
			if (widthKm >= 1 && widthMi >= 1)
			{
				firstRowValue = widthKm.ToString(null, device.Culture);
				secondRowValue = widthMi.ToString(null, device.Culture);
				maxBarWidth = scaleRectControlHeightPadding * kmScaleFactor;
				minBarWidth = scaleRectControlHeightPadding * miScaleFactor;
			}
			else
			{
				maxBarWidth = minBarWidth = scaleRectControlHeightPadding;
			}

			var scaleShape = MakeScaleShape(distanceScaleRect, (int)maxBarWidth, (int)minBarWidth);

			using (var backgroundBrush = canvas.CreateSolidBrush(this._distanceScale.ScaleColor))
			using (var borderPen = canvas.CreatePen(this._distanceScale.ScaleBorderColor, 15))
			{
				// Center alignment makes the 15-wide border straddle the polygon outline.
				borderPen.Alignment = PenAlignment.Center;
				canvas.DrawAndFillPath(borderPen, backgroundBrush, scaleShape);
			}

			var fontInfo = this._distanceScale.Style.CreateFontInfo();

			using (var foreBrush = canvas.CreateSolidBrush(this._distanceScale.Style.Color.ToColor()))
			{
				var stringFormatEx = new StringFormatEx { WrapMode = WrapMode.NoWrap };

				// The km label sits in the upper half, above the band, and is as wide as the km
				// bar. The mile label mirrors it in the lower half.
				var majRowRectangle = new RectangleF(distanceScaleRect.Left + 60, distanceScaleRect.Top, maxBarWidth, distanceScaleRect.Height / 2 - 60);
				var majRowText = firstRowValue + " " + unitsKm;
				var majMinTextSize = this._distanceScale.Style.MeasureString(metricsProvider, majRowText);
				var majRowTextRectangle = PadTextRectangle(majRowRectangle, majMinTextSize);
				canvas.DrawString(majRowText, fontInfo, foreBrush, majRowTextRectangle, stringFormatEx);

				var minRowRectangle = new RectangleF(distanceScaleRect.Left + 60, distanceScaleRect.Top + distanceScaleRect.Height / 2 + 60, minBarWidth, distanceScaleRect.Height / 2 - 60);
				var minRowText = secondRowValue + " " + unitsMi;
				var minMinTextSize = this._distanceScale.Style.MeasureString(metricsProvider, minRowText);
				var minRowTextRectangle = PadTextRectangle(minRowRectangle, minMinTextSize);
				canvas.DrawString(minRowText, fontInfo, foreBrush, minRowTextRectangle, stringFormatEx);
			}
		}

		/// <summary>
		/// Values under 1 m become cm (×100000) and values under 1 km become m (×1000). Otherwise
		/// the value stays in km.
		/// </summary>
		private static string MakeLadderKm(ref float dKm)
		{
			var km = "km";
			if (dKm < 0.001f)
			{
				// less than 1 metre
				dKm *= 100000; // convert to cm
				km = "cm";
			}
			else if (dKm < 1)
			{
				// less than 1 km
				dKm *= 1000; // convert to metres
				km = "m";
			}

			return km;
		}

		/// <summary>
		/// Values under 12 inches become in (×63360) and values under 1 mile become ft (×5280).
		/// Otherwise the value stays in mi.
		/// </summary>
		private static string MakeLadderMi(ref float dMi)
		{
			var mile = "mi";
			if (dMi < 0.00018939393f) // less than 12 inches
			{
				dMi *= 63360; // convert to in
				mile = "in";
			}
			else if (dMi < 1)
			{
				dMi *= 5280; // convert to ft
				mile = "ft";
			}

			return mile;
		}

		private static RectangleF PadTextRectangle(RectangleF fourthLadderStart, SizeF stringSize)
		{
			// The text size is clamped between 1 and the row size. The result stays left-aligned
			// and is centred vertically.
			stringSize.Width = Math.Max(1, Math.Min(stringSize.Width, fourthLadderStart.Width));
			stringSize.Height = Math.Max(1, Math.Min(stringSize.Height, fourthLadderStart.Height));
			var middleY = fourthLadderStart.Y + (((float)fourthLadderStart.Height - stringSize.Height) / 2);
			return new RectangleF(fourthLadderStart.X, middleY, stringSize.Width, stringSize.Height);
		}

		private static int RoundOffRoundValue(double value)
		{
			// This rounds down to a multiple of half the leading power of ten. For example, 437
			// gives a step of 50 and a result of 400, and 7.3 gives a step of 0.5 and then
			// truncates to 7.
			var truncateValue = Math.Pow(10, (int)Math.Log10(value)) / 2;
			return (int)(Math.Floor(value / truncateValue) * truncateValue);
		}

		/// <summary>
		/// The ScaleFactor is read as kilometres per drawing unit.
		/// </summary>
		private float GetScaledSizeInKm(float size) => size * (float)this._distanceScale.ScaleFactor;
	}
}
