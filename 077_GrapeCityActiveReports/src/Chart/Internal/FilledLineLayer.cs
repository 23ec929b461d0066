/*
 * Draws each line segment as a ThickLine3D filled with the style's backdrop.
 */
using System.Drawing;
using LineJoin = GrapeCity.ActiveReports.Drawing.LineJoin;

namespace GrapeCity.ActiveReports.Chart.Internal
{
	/// <summary>
	/// Line layer drawn as filled thick lines
	/// </summary>
	internal sealed class FilledLineLayer : LineLayer
	{
		public FilledLineLayer( SeriesView layer )
			: base( layer )
		{
		}

		/// <summary>
		/// Returns null for a style that is not an ExtendedLineStyle. The line starts with no
		/// points; DrawPolyline sets them for each segment.
		/// </summary>
		protected override SceneItem CreateLineItem( StyleBase seriesStyle )
		{
			ExtendedLineStyle style = seriesStyle as ExtendedLineStyle;
			ThickLine3D line = null;
			if( style != null )
				line = new ThickLine3D( style.Line, style.Backdrop != null ? style.Backdrop.GraphicsBackdrop : null, style.Width, style.Thickness, null );
			return line;
		}

		/// <summary>
		/// The join argument is not used, and a segment of a single point adds nothing.
		/// </summary>
		protected override void DrawPolyline( ProjectionRenderer device, SceneItem item, PointF[] points, LineJoin lineJoin )
		{
			ThickLine3D line = item as ThickLine3D;
			if( points.Length > 1 )
			{
				line.PointData = points;
				device.AddItem( line );
			}
		}
	}
}
