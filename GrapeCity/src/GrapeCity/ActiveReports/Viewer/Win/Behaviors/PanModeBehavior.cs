/*
 * Lets the left mouse button drag a ScrollableView's content while panning is allowed. A press
 * that passes every check captures the host, swaps the view cursor for Cursor and remembers the
 * press point. Each move scrolls by the distance since the previous move, and release restores the
 * saved cursor and releases capture. _isActive links the three handlers, so moves and release are
 * ignored unless a press started the drag.
 */
using System;
using GrapeCity.ActiveReports.Viewer.Win.Controls;
using System.Windows.Forms;
using System.Drawing;

namespace GrapeCity.ActiveReports.Viewer.Win.Behaviors
{
	internal sealed class PanModeBehavior : BehaviorBase
	{
		#region Fields 
		private readonly IBehaviorsHost _host;

		private readonly Func<bool> _canActivate;
		private readonly ScrollableView _view;

		private bool _isActive;
		private Point _startPoint;
		private Cursor _cursor;
		private Cursor _defaultCursor;
		#endregion

		#region Constructors
		public PanModeBehavior( Func <bool> canActivate, ScrollableView view, IBehaviorsHost host )
		{
			_startPoint = Point.Empty;

			if ( view == null )
				throw new ArgumentNullException( "view" );
			if ( host == null )
				throw new ArgumentNullException( "host" );

			_host = host;
			//Do not cache value, it may change. Check if scroll is visible for preventing to scroll without scrollbars.
			_canActivate = () => ( view.IsVerticalScrollVisible || view.IsHorizontalScrollVisible ) && canActivate();
			_view = view;
		}

		/// <summary>
		/// Uses a NullBehaviorsHost in place of a real host.
		/// </summary>
		internal PanModeBehavior( Func <bool> canActivate, ScrollableView view ) : this( canActivate, view, new NullBehaviorsHost() ) {}
		
		#endregion
		#region Properties
		public Cursor Cursor
		{
			get
			{
				return _cursor;
			}
			set
			{
				_cursor = value;
			}
		}
		#endregion

		#region IBehavior Members
		public override void OnMouseDown( BehaviorMouseEventArgs e )
		{
			if ( e.Handled )
				return;
			if ( _isActive )
				return;

			if ( e.Button != MouseButtons.Left )									
				return;
			if ( !_canActivate() )
				return;
			if ( _host.IsCaptured(null) )
				return;

			_startPoint = new Point( e.X, e.Y );
			// The cursor is saved here and put back on mouse up, so the view ends with the cursor
			// it had before the drag.
			_defaultCursor = _view.Cursor;
			_view.Cursor = _cursor;
			e.CursorUpdated = true;
			_host.Capture( this, true );
			e.Handled = _isActive = true;
		}

		public override void OnMouseMove( BehaviorMouseEventArgs e )
		{
			if ( !_isActive )
				return;
			// While paged scrolling is on, moves leave the drag active but are not marked handled.
			if ( _view.IsPagedScrolling ) //scrolling is ignored in paged scrolling mode
				return;

			Point current = _view.ScrollPosition;
			int x = current.X + ( e.X - _startPoint.X );
			int y = current.Y + ( e.Y - _startPoint.Y );

			// The start point moves to the current mouse position on each move, so the shift is
			// per move: scroll (10,10), previous point (100,100) and mouse now at (105,98) give
			// (15,8).
			_startPoint = new Point( e.X, e.Y );
			_view.ScrollPosition = new Point( x, y );

			_view.Cursor = _cursor;
			e.CursorUpdated = true;
			e.Handled = true;
		}

		public override void OnMouseUp( BehaviorMouseEventArgs e )
		{
			if ( !_isActive )
				return;

			_view.Cursor = _defaultCursor;
			_defaultCursor = null;
			_isActive = false;
			_host.Release( this );
			e.Handled = true;
		}		
		#endregion
	}
}
