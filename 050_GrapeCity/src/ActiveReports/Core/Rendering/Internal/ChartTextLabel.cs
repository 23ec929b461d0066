/*
 * Draws a single line of chart text inside its layout rectangle. GetDefaultSize measures the text
 * with the element's Font, and the layout uses that size rounded up. Draw anchors the text at the
 * center of BoundRect and moves it by the spare space toward the edge named by Alignment. When a
 * measurement context is passed, Draw also records the drawn text area as the chart-title part.
 * GetDefaultSize must run before Draw, because Draw depends on measuredBounds.
 */
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;
using GrapeCity.ActiveReports.ReportsCore.Rendering.Components.Chart.Graphics;
using System;
using System.Drawing;
using Alignment = GrapeCity.ActiveReports.Rendering.Components.Chart.Items.Alignment;
using ChartPartPosition = GrapeCity.ActiveReports.Rendering.Components.Chart.Items.ChartParts;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal class ChartTextLabel : ChartElement
	{
		private TextLabel label;
		private bool isVertical;

		/// <summary>
		/// measuredBounds is written only in GetDefaultSize. It starts empty, so empty text
		/// measures as 0×0.
		/// </summary>
		private RectangleF measuredBounds = RectangleF.Empty, clippedBounds;

		private Alignment alignment;

		public ChartTextLabel()
		{
			label = new TextLabel(new TextStyle2(), BoundRect.Location, string.Empty);
		}


		public bool IsVertical
		{
			get { return isVertical; }
			set
			{
				isVertical = value;
			}
		}

		public string Text
		{
			get { return label.TextValue; }
			set { label.TextValue = value; }
		}

		public Alignment Alignment
		{
			get { return alignment; }
			set
			{
				alignment = value;
			}
		}

		static bool IsOneOf(Alignment value, Alignment first, Alignment second, Alignment third)
		{
			return value == first || value == second || value == third;
		}

		public override void SetBoundRect(ChartMeasureDevice device, RectangleF rc)
		{
			base.SetBoundRect(device, rc);
			TextMeasure measure = device.MeasureText(label);
			// The clipped rectangle is the part of the layout rectangle that the measured text
			// also covers.
			clippedBounds = BoundRect;
			clippedBounds.Intersect(measure.Bounds);
		}

		public override void Draw(Graphics3DBase device, IChartMeasureContext measurementsContext)
		{
			base.Draw(device, measurementsContext);
			if (!string.IsNullOrEmpty(Text))
			{
				RectangleF r = BoundRect;
				PointF center_X4 = new PointF((float)Math.Floor(r.Left + r.Width / 2), (float)Math.Floor(r.Top + r.Height / 2));
				// Half the spare space. For example, a width of 1000 with text 400 wide gives dx =
				// ceil(500 - 200) = 300. Left alignment then moves the anchor from 500 to 200, so
				// the centered text spans 0 to 400.
				float dx = (float)Math.Ceiling(r.Width / 2 - measuredBounds.Width / 2);
				float dy = (float)Math.Ceiling(r.Height / 2 - measuredBounds.Height / 2);

				if (IsOneOf(Alignment, Alignment.Left, Alignment.BottomLeft, Alignment.TopLeft))
					center_X4.X -= dx;
				else if (IsOneOf(Alignment, Alignment.Right, Alignment.TopRight, Alignment.BottomRight))
					center_X4.X += dx;

				if (IsOneOf(Alignment, Alignment.Top, Alignment.TopLeft, Alignment.TopRight))
					center_X4.Y -= dy;
				else if (IsOneOf(Alignment, Alignment.Bottom, Alignment.BottomLeft, Alignment.BottomRight))
					center_X4.Y += dy;

				label.AnchorPoint = center_X4;
				label.Style.ExternalBounds = BoundRect.Size;
				// The anchor was already moved for the alignment, so the text is centered on the
				// moved anchor.
				label.Style.Alignment = Drawing.StringAlignmentEx.Center;
				label.Style.LineAlignment = Drawing.StringLineAlignmentEx.Center;
				device.Draw(label);
				// Without a measurement context, drawing ends here and no title area is recorded.
				if (measurementsContext == null) return;

				var measure = device.MeasureTextEx(label.TextValue, center_X4, label.Style);
				var textBounds = measure.TextBounds;
				PointF ulText = textBounds[0], lrText = textBounds[2];
				RectangleGeometry.ConvertToLTRB(ref ulText, ref lrText);
				// The text box is padded by 20 on each side before it is converted from twips to
				// pixels and recorded as the ChartTitle part.
				RectangleF textRect = RectangleF.FromLTRB(ulText.X - 20, ulText.Y - 20, lrText.X + 20, lrText.Y + 20);
				float dxpx = measurementsContext.TwipsPerPixelX, dypx = measurementsContext.TwipsPerPixelY;
				textRect = new RectangleF(textRect.X / dxpx, textRect.Y / dxpx, textRect.Width / dxpx, textRect.Height / dypx);
				measurementsContext.AddMeasure(new ChartPartArea(ChartPartPosition.ChartTitle, textRect, 0));
			}
		}

		protected override SizeF GetDefaultSize(ChartMeasureDevice device)
		{
			if (!string.IsNullOrEmpty(Text))
			{
				// Empty text skips measuring, so any earlier measuredBounds stays in use.
				label.Style = Font;
				label.Style.Anchor = TextAnchor.Center;
				measuredBounds = device.MeasureText(label).Bounds;
			}
			return new SizeF((float)Math.Ceiling(measuredBounds.Size.Width), (float)Math.Ceiling(measuredBounds.Size.Height));
		}

		public override float VerticalElasticity
		{
			// A vertical label can stretch only vertically and a horizontal one only horizontally.
			get { return IsVertical ? 1 : 0; }
		}

		public override float HorizontalElasticity
		{
			get { return IsVertical ? 0 : 1; }
		}
	}
}
