/*
 * Builds the 3D shape for one bar point: a box, a pyramid or a cone, chosen from the point's
 * ThreeDBarStyle. The bounds and the texture position come from GetBarBounds.
 */
using System.Drawing;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;
using GrapeCity.ActiveReports.Chart.Graphics;
using GrapeCity.ActiveReports.Chart.Graphics.Shapes;

namespace GrapeCity.ActiveReports.Chart.Internal
{
	#region Bar3DLayer

	/// <summary>
	/// Three-dimensional bar layer
	/// </summary>
	internal sealed class Bar3DLayer : FunnelRangeLayer
	{
		/// <summary>
		/// Standard constructor
		/// </summary>
		public Bar3DLayer( SeriesView layer )
			: base( layer )
		{
		}

		protected override void BuildShape(
			ChartSeries2 seriesView,
			int seriesViewIndex,
			int pointIndex,
			out SceneItem wall,
			out PointF texturePosition,
			MarkerLayer markerLayer )
		{
			LineStyle2 style = seriesView.Point[ pointIndex ].SeriesStyle as LineStyle2;
			RectangleF rect = RectangleF.Empty;
			PointF pt = PointF.Empty;
			bool visible = GetBarBounds( seriesView, seriesViewIndex, pointIndex, ref rect, ref pt );
			// The outline is kept only for a visible bar whose border weight is positive; a fill
			// is made only when the bar has positive height.
			bool drawLines = style != null && style.BorderLine != null && style.BorderLine.Weight > 0;
			Line boundLine = visible && drawLines
				? style.BorderLine
				: null;
			Backdrop fillStyle = null;
			if( style != null && style.Backdrop != null && rect.Height > 0 )
			{
				fillStyle = style.Backdrop.GraphicsBackdrop.Clone() as Backdrop;
				fillStyle.IsInvertedY = true;
			}
			// Having neither fill nor outline, or a bar narrower than float.Epsilon, gives no
			// shape and an empty marker position at the index relative to StartIndex.
			if( fillStyle == null && boundLine == null || BarWidth < float.Epsilon )
			{
				markerLayer.PutMarkerPosition(
					seriesViewIndex, pointIndex - StartIndex, PointF.Empty );
				wall = null;
				texturePosition = PointF.Empty;
				return;
			}

			ThreeDBarStyle barStyle = style as ThreeDBarStyle;
			if( IsBarStyleRect( barStyle ) )
			{
				// Without a ThreeDBarStyle the box is as deep as it is wide. A bar 20 wide at
				// DepthPct 50 is 10 deep and offset by 5 in Z.
				float depthPct = 100f;
				if( barStyle != null )
					depthPct = barStyle.DepthPct;
				Box3d box = new Box3d( boundLine, fillStyle, rect );
				box.Depth = rect.Width * depthPct / 100f;
				box.OffsetZ = box.Depth / 2;
				wall = box;
			}
			else if( ( barStyle.BarType == BarStyle.Bar )
				|| ( barStyle.BarType == BarStyle.Pyramid )
				|| ( barStyle.BarType == BarStyle.Custom ) )
			{
				// Pyramid and Custom bar types become upward pyramids; the else branch turns any
				// other non-box type into an upward cone.
				wall = BarRenderer.CreatePyramid(
					barStyle,
					rect,
					fillStyle,
					boundLine,
					SpikeDirections.Up );
			}
			else
			{
				wall = BarRenderer.CreateCone(
					barStyle,
					rect,
					fillStyle,
					boundLine,
					SpikeDirections.Up );
			}
			texturePosition = pt;
		}

		static bool IsBarStyleRect( ThreeDBarStyle style )
		{
			return style == null
				|| style.BarType == BarStyle.Bar;
		}
	}

	#endregion //Bar3DLayer
}
