/*
 * Captures a component's bounds in report twips and offers its snap points, treating a line
 * differently from a rectangle. The constructor converts the local location and size to twips and
 * shifts them by the designer's report offset. When the glyph is a band of a banded list, the
 * band's vertical offset is added too. It also records the glyph's section index. Moving points
 * are the same as the fixed points, and GetMovingPoint always yields an empty point.
 */
using LineBodyGlyph = GrapeCity.ActiveReports.Design.DdrDesigner.Designers.LineDesigner.LineBodyGlyph;
using System;
using System.Collections.Generic;
using System.Drawing;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.BandedList;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal sealed class BoundsGlyph : ISectionIndexProvider, ControlView
	{
		private readonly RectangleF _bounds;
		private readonly int _sectionIndex;
		private readonly bool _isLine;

		public BoundsGlyph(
			DesignPoint localLocation, DesignSize localSize, Glyph glyph, ReportComponentDesigner designer, Type type)
		{
			// The offset is asked for with no particular child, so the designer's general offset
			// applies.
			SizeF reportOffset = designer.GetReportOffsetForChild(null);

			// Take to account vertical view mode for band
			BandedListDesigner targetDesigner = designer as BandedListDesigner;
			BandedListDesigner.BandGlyph targetGlyph = glyph as BandedListDesigner.BandGlyph;

			if (targetDesigner != null && targetGlyph != null)
			{
				int verticalOffset = targetDesigner.GetBandVerticalOffset(targetGlyph.Band);
				reportOffset.Height += (float)designer.ConversionService.YToDesignTwips(verticalOffset);
			}

			_bounds = new RectangleF(
				localLocation.Left.ToTwips() + reportOffset.Width, localLocation.Top.ToTwips() + reportOffset.Height,
				localSize.Width.ToTwips(), localSize.Height.ToTwips());

			// The glyph must implement ISectionIndexProvider, or this cast throws
			// InvalidCastException.
			_sectionIndex = ((ISectionIndexProvider)glyph).GetSectionIndex();
			// Only the exact Line type counts, because Equals compares the types themselves.
			_isLine = type.Equals(typeof(Line));
		}

		public IEnumerable<SnapPoint2> GetMovingPoints(HitTestPoints testPoint)
		{
			return GetFixedPoints();
		}

		public IEnumerable<SnapPoint2> GetFixedPoints()
		{
			if (!_isLine)
			{
				return Glyph.GetFixedPoints(_bounds);
			}

			// For a line, the top-left and bottom-right corners of the bounds are used as its two
			// ends. Its points then come from the line body glyph instead of from a rectangle.
			return LineBodyGlyph.GetMovingPoints(_bounds.Location, new PointF(_bounds.Right, _bounds.Bottom));
		}

		public PointF GetMovingPoint(HitTestPoints testPoint)
		{
			return PointF.Empty;
		}

		public int GetSectionIndex()
		{
			return _sectionIndex;
		}
	}
}
