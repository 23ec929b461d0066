/*
 * Changes the zoom from Ctrl plus mouse wheel in steps of 0.1 and from pinch gestures by
 * multiplying, keeping the result between Step and 8. Events that arrive unhandled are passed on
 * to the base handler afterwards.
 */
using System;
using System.Linq;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Viewer.Win.Behaviors
{
	internal sealed class ZoomBehavior : BehaviorBase
	{
		#region Fields
		private readonly Func<float> _zoomgetter;
		private readonly Action<float, System.Drawing.Point> _zoomsetter;
		private const float Step = 0.1f;
		#endregion

		public ZoomBehavior( Func<float> zoomgetter, Action<float, System.Drawing.Point> zoomsetter )
		{
			_zoomgetter = zoomgetter;
			_zoomsetter = zoomsetter;
		}

		#region IBehavior Members
		public override void OnMouseWheel( BehaviorMouseEventArgs args )
		{
			if ( args.Handled )
				return;

			var zoom = _zoomgetter();
			if ( ( args.ModifierKeys & Keys.Control ) == Keys.Control )
			{
				// Ctrl+wheel is marked handled even at a limit where nothing changes; zoom 7.95
				// going up gives 8, and 0.15 going down gives 0.1.
				if ( args.Delta > 0 && zoom < 8f )
				{
                    _zoomsetter(Math.Min(8.0f, zoom + Step), System.Drawing.Point.Empty);
				}
				else if ( args.Delta < 0 && zoom > Step )
				{
                    _zoomsetter(Math.Max(Step, zoom - Step), System.Drawing.Point.Empty);
				}
				args.Handled = true;
			}
			base.OnMouseWheel( args );
		}

		public override void OnGesture( GestureEventArgs e )
		{
			if ( e.Handled )
				return;
			if ( e.GestureType == GestureType.Zoom )
			{
				if ( e.ZoomFactor != 1 )
				{
					// The pinch factor scales the current zoom, then the result is clamped: factor
					// 1.5 at zoom 2 gives 3, and factor 5 at zoom 2 gives 10, cut to 8.
					float zf = (float)e.ZoomFactor * _zoomgetter();
                    if (zf > 8f) zf = 8f; else if (zf < Step) zf = Step;
                    _zoomsetter(zf,e.Center);
				}
				e.Handled = true;
			}
			base.OnGesture( e );
		}
		#endregion
	}
}
