/*
 * Computes snap points for a report item being placed inside a container designer. The item's
 * location and size are converted to twips and shifted into report coordinates, and the same
 * points serve as both fixed and moving points. Line items snap by their two end points instead of
 * by their bounding box.
 */
using System.Collections.Generic;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.BandedList;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal sealed class ChildSnapPoints : ISectionSnapPointsProvider, ISnapPointsProvider
	{
		private readonly System.Drawing.RectangleF _bounds;
		private readonly int _sectionIndex;
		private readonly bool _isLine;

		public ChildSnapPoints( DesignPoint location, DesignSize size, Glyph glyph, ReportComponentDesigner designer, System.Type componentType )
		{
			var offset = designer.GetReportOffsetForChild( null );

			if( designer is BandedListDesigner bandedListDesigner && glyph is BandedListDesigner.BandGlyph bandGlyph )
			{
				// For a band glyph in a banded list, the band's vertical position in the list is
				// added, converted to design twips, so the bounds land inside that band.
				int offsetY = bandedListDesigner.GetBandVerticalOffset( bandGlyph.Band );
				offset.Height += designer.ConversionService.YToDesignTwips( offsetY );
			}

			_bounds = new System.Drawing.RectangleF(
				location.Left.ToTwips() + offset.Width,
				location.Top.ToTwips() + offset.Height,
				size.Width.ToTwips(),
				size.Height.ToTwips() );

			// The glyph must implement ISectionSnapPointsProvider, or this cast throws.
			_sectionIndex = ( (ISectionSnapPointsProvider)glyph ).GetSectionIndex();
			_isLine = componentType.Equals( typeof( Line ) );
		}

		public IEnumerable<SnapPoint2> GetMovingPoints( HitTestPoints resizeKnob ) => GetFixedPoints();

		public IEnumerable<SnapPoint2> GetFixedPoints()
		{
			if( !_isLine )
				return Glyph.GetFixedPoints( _bounds );

			// A line is taken to run from the top-left to the bottom-right corner of the bounds.
			return LineDesigner.LineBodyGlyph.GetMovingPoints( _bounds.Location,
				new System.Drawing.PointF( _bounds.Right, _bounds.Bottom ) );
		}

		/// <summary>
		/// Returns an empty point whatever knob is given.
		/// </summary>
		public System.Drawing.PointF GetMovingPoint( HitTestPoints resizeKnob ) => System.Drawing.PointF.Empty;

		public int GetSectionIndex() => _sectionIndex;
	}
}
