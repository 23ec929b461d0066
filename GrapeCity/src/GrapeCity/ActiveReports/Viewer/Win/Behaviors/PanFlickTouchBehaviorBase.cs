/*
 * Turns touch pan gestures into scrolling of a ScrollableView and leaves the flick at gesture end
 * to subclasses. A pan begin takes host capture, records the touch point and the view's scroll
 * position, and turns on overscroll. Each later pan event sets the scroll position from those two
 * saved points. The end either hands off to ProcessFlick or bounces the view back, then releases
 * capture. Begin, moving and end share _isActive, so moves and flicks only act between a begin
 * that succeeded and the matching end.
 */
using System;
using GrapeCity.ActiveReports.Viewer.Win.Controls;
using System.Drawing;

namespace GrapeCity.ActiveReports.Viewer.Win.Behaviors
{
	internal abstract class PanFlickTouchBehaviorBase : BehaviorBase
	{
		private readonly IBehaviorsHost _host;
		/// <summary>
		/// Invoked on each pan begin rather than cached, so the caller can allow or block
		/// activation at that moment.
		/// </summary>
		private readonly Func<bool> _canPanActivate;
		private readonly ScrollableView _view;
		private Point _startPoint = Point.Empty;
		private Point _startScrollPosition = Point.Empty;
		private bool _isActive;

		#region Fields 
		protected ScrollableView View
		{
			get
			{
				return _view;
			}
		}

		protected Point StartScrollPosition
		{
			get
			{
				return _startScrollPosition;
			}
		}

		protected Point StartPoint
		{
			get
			{
				return _startPoint;
			}
		}

		protected bool IsActive
		{
			get
			{
				return _isActive;
			}
		}
		#endregion

		#region Constructors
		public PanFlickTouchBehaviorBase( Func<bool> canPanActivate, ScrollableView view, IBehaviorsHost host )
		{
			if ( view == null )
				throw new ArgumentNullException( "view" );
			if ( host == null )
				throw new ArgumentNullException( "host" );

			_host = host;
			_canPanActivate = canPanActivate;
			_view = view;
		}
		#endregion

		#region IBehavior Members
		public override void OnGesture( GestureEventArgs e )
		{
			if ( e.GestureType == GestureType.Pan )
			{
				ProcessPanGessture( e );
			}
		}
		#endregion

		#region Pan gestures processing
		private void ProcessPanGessture( GestureEventArgs e )
		{
			// Gestures already handled by an earlier behavior are ignored in every phase, begin,
			// move and end alike.
			if ( e.Handled )
				return;
            if ( e.IsBegin )
            {
                PanBegin(e);
                return;
            }
            if ( e.IsEnd )
            {
                PanEnd(e);
                return;
            }
            Panning(e);
        }

		protected virtual void PanBegin( GestureEventArgs e )
		{
			if ( _isActive )
				return ;
			if (!_canPanActivate())
			    return;
            if (_host.IsCaptured(null))
                return ;

			_startPoint = new Point( e.Location.X, e.Location.Y );
			_startScrollPosition = _view.ScrollPosition;
			_host.Capture( this, true );
			// e.Handled is set only when the pan actually starts, so other behaviors still see
			// begins that were refused here.
			_isActive = e.Handled = true;
			_view.CanOverscroll = true;
		}


		protected virtual void Panning( GestureEventArgs e )
		{
			if ( !_isActive )
				return;

			// The offset is measured from the begin point, not from the previous event: scroll at
			// begin (0,100), touch begun at (200,300) and now at (180,340) gives (-20,140).
			int x = _startScrollPosition.X + ( e.Location.X - _startPoint.X );
			int y = _startScrollPosition.Y + ( e.Location.Y - _startPoint.Y );

			_view.ScrollPosition = new Point( x, y );
			e.Handled = true;
		}

		protected virtual void PanEnd( GestureEventArgs e )
		{	
			// CanFlick is read before _isActive is cleared below; with the default CanFlick, which
			// returns _isActive, this order is what lets the flick run at all.
			if ( CanFlick )
			{
				e.Handled = true;
				// When ProcessFlick returns false, overscroll is turned off and both axes bounce
				// back.
				if ( !ProcessFlick( e ) )
				{
					_view.CanOverscroll = false;
					_view.HorizontalBouncing();
					_view.VerticalBouncing();
				}
			}
			if ( _isActive )
			{
				_isActive = false;
				_host.Release( this );
			}
		}

		protected virtual bool CanFlick
		{
			get
			{
				return _isActive;
			}
		}
		protected abstract bool ProcessFlick( GestureEventArgs e );
		#endregion
	}
}
