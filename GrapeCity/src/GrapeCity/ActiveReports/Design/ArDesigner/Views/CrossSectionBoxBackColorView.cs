/*
 * Paints the background fill of a CrossSectionBox as a rounded rectangle and takes no part in
 * designer interaction. The constructor passes CrossControlViewPart.None to the base view. Every
 * hit-test, adornment, decoration and snap-point override returns HitNull or an empty array, so
 * this layer can't be hit, snapped to or decorated. Draw reads the color from the report item
 * through TryGetBackColor and fills only when that color is neither empty nor transparent.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Controls;
using GrapeCity.ActiveReports.Design.ArDesigner.DecorationLayer;
using GrapeCity.ActiveReports.Design.ArDesigner.SnapLines;
using GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Views
{
	using GraphicsUnitConverter = GrapeCity.ActiveReports.Design.Win.Internal.GraphicsDrawingExtensions;

	/// <summary>
	/// Draws and handles the background color layer of <see cref="CrossSectionBox"/>.
	/// </summary>
	internal sealed class CrossSectionBoxBackColorView : CrossSectionBoxView
	{
		public CrossSectionBoxBackColorView(SectionSurface surface, IControlItem controlItem)
			: base(surface, controlItem, CrossControlViewPart.None)
		{
		}

		protected override IEnumerable<ArControlView.Adornment> GetAdornments() => Array.Empty<ArControlView.Adornment>();

		public override Cursor GetCursor(HitTestPoints hitTestPoints) => Cursors.Default;

		public override IEnumerable<DecorationItem> GetDecorations(HitTestPoints hitTestPoints, SizeF parentSize, DecorationViewOptions options)
			=> Array.Empty<DecorationItem>();

		public override IEnumerable<DecorationItem> GetDecorations(PointF from, PointF to)
			=> Array.Empty<DecorationItem>();

		public override HitTestPoints HitTest(Point p) => HitTestPoints.HitNull;

		public override HitTestPoints AdornmentHitTest(Point p) => HitTestPoints.HitNull;

		public override IEnumerable<SnapPoint> GetFixedPoints() => Array.Empty<SnapPoint>();

		public override IEnumerable<SnapPoint> GetMovingPoints(HitTestPoints hitTestPoints) => Array.Empty<SnapPoint>();

		protected override void Draw(IRenderContext context, Rectangle bounds, CornersRadius radius)
		{
			// With no visible color nothing is painted, not even a clear fill, so anything drawn
			// earlier in bounds stays visible.
			if (!TryGetBackColor(out var backColor))
			{
				return;
			}

			// The brush is disposed when the using block ends, after FillRound has used it.
			using (Brush brush = new SolidBrush(backColor))
			{
				Graphics graphics = context.Graphics;
				Rectangle rect = bounds;
				Brush backBrush = brush;
				float? topLeft = radius.TopLeft;
				// A corner with no radius of its own falls back to radius.Default. For example,
				// TopLeft null with Default 0.1 gives ToPixels(0.1, DpiX). All four corners use
				// the horizontal DPI.
				int topLeftPixels = ToPixels(topLeft.HasValue ? topLeft : radius.Default, context.Graphics.DpiX);
				float? topRight = radius.TopRight;
				int topRightPixels = ToPixels(topRight.HasValue ? topRight : radius.Default, context.Graphics.DpiX);
				float? bottomRight = radius.BottomRight;
				int bottomRightPixels = ToPixels(bottomRight.HasValue ? bottomRight : radius.Default, context.Graphics.DpiX);
				float? bottomLeft = radius.BottomLeft;
				GraphicsUnitConverter.FillRound(graphics, rect, backBrush, topLeftPixels, topRightPixels, bottomRightPixels, ToPixels(bottomLeft.HasValue ? bottomLeft : radius.Default, context.Graphics.DpiX));
			}
		}

		private bool TryGetBackColor(out Color backColor)
		{
			// The direct cast throws if the control item's report item is not a CrossSectionBox.
			var crossSectionBox = (CrossSectionBox)ControlItem.ReportItem;
			backColor = crossSectionBox.BackColor;
			// Comparing ARGB values means Empty (ARGB 0) is skipped. So is an unnamed FromArgb(0,
			// 255, 255, 255), which equals Transparent's ARGB.
			return backColor.ToArgb() != Color.Empty.ToArgb() && backColor.ToArgb() != Color.Transparent.ToArgb();
		}
	}
}
