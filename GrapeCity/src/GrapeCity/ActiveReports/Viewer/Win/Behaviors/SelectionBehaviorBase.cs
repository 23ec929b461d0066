/*
 * Base for rubber-band selection on a page of a BehavioralView, driven by the left mouse button or
 * a touch pan. Begin hit-tests the point, stores it as Start, switches to a cross cursor, sets the
 * pane's SelectionFrame to a zero-size rectangle in page coordinates and takes host capture.
 * Moving rebuilds the frame from Start to the current point while it stays on the same page. End
 * reports the final frame, restores the cursor, clears the frame and releases capture. Subclasses
 * receive every frame change through OnSelectionFrameChanged and the finished frame through
 * OnSelectionFinished. Pane must already be set through getModels before a selection begins.
 */
using System;
using System.Linq;
using GrapeCity.ActiveReports.Viewer.Win.Controls;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;
using Point = System.Drawing.Point;

namespace GrapeCity.ActiveReports.Viewer.Win.Behaviors
{
    internal abstract class SelectionBehaviorBase : BehaviorBase
	{
		#region Fields 
		private readonly IBehaviorsHost _host;

		protected readonly Func<bool> CanActivate;
		protected readonly BehavioralView View;

		protected bool IsActive;
		protected BehavioralView.HitTestInfo Start;
        protected Cursor Cursor;

	    protected ReportPaneModel Pane;
        protected ViewerModel Viewer;

	    #endregion

		#region Constructors
		protected SelectionBehaviorBase( Func <bool> canActivate, BehavioralView view, Action<Action<ViewerModel, ReportPaneModel>> getModels, IBehaviorsHost host )
		{
			if ( getModels == null )
				throw new ArgumentNullException( "getModels" );

			CanActivate = canActivate;
			View = view;
		    // A null host is replaced with a NullBehaviorsHost, so later calls need no null check.
		    _host = host ?? new NullBehaviorsHost();
		    // Viewer and Pane are assigned only when getModels invokes this callback with the two
		    // models.
		    getModels( (vm,pane) =>
		        {
		            Viewer = vm;
		            Pane = pane;
		        } );
        }
		#endregion

		#region IBehavior Members
		public override void OnMouseDown( BehaviorMouseEventArgs e )
		{
			if ( e.Handled )
				return;
            if (e.Button != MouseButtons.Left)
                return;
            if (!CanActivate())
				return;
            // SelectionBegin also returns true when the hit test finds nothing, so a press off the
            // pages is still marked handled without starting a selection.
            if ( SelectionBegin( e.Location,e ) )
				e.Handled = true;
		}

		#region Common logic
	    private void FireSelectionChanged( BehaviorMouseEventArgs e )
	    {
	        OnSelectionFrameChanged( CurrentSelectionFrame, e );
	    }

	    protected Frame CurrentSelectionFrame
	    {
	        get
	        {
	            return Pane.SelectionFrame;
	        }
	    }
		#endregion

		public override void OnMouseMove( BehaviorMouseEventArgs e )
		{
			if  ( e.Handled )
				return;

			if ( SelectionMoving( e.Location, e ) )
			{
				e.Handled = true;
                // CursorUpdated is set together with Handled whenever a selection is in progress,
                // including moves off the page or onto another page.
                e.CursorUpdated = true;
			}
		}

		private bool SelectionBegin( Point p, BehaviorMouseEventArgs e )
		{
            if (_host.IsCaptured(null))
                return false;

			var sel = View.HitTest( p.X, p.Y );
		    // An empty hit test reports success but leaves IsActive false, so no move or release
		    // is processed afterwards.
		    if  ( sel.IsEmpty )
				return true;

			Start = sel;
            Cursor = View.Cursor;
            View.Cursor = Cursors.Cross;
            
            // Only page name required, no coordinates and zoom was taken into account
            // Page name is used to capture selection-mouse events and stop it working outside the page sheet
            // Start coordinates should be same as current frame coordinates that can be updated only in frame changed event
            var startPoint = PagePointFromView( sel.Point );
            Pane.SelectionFrame = new Frame( sel.PageIndex, new Rect( startPoint.X, startPoint.Y, 0, 0 ) );
	        // Subclasses see the zero-size frame at once, before capture is taken.
	        FireSelectionChanged( e );
	        _host.Capture( this, true );
	        IsActive = true;
            return true;
		}

		private bool SelectionMoving( Point p, BehaviorMouseEventArgs e )
		{
			if ( !IsActive )
				return false;

            var sel = View.HitTest( p.X, p.Y );
            // Points outside any page keep the last frame and still count as handled.
            if ( sel.IsEmpty )
				return true;

			if ( Start.PageIndex != sel.PageIndex )
				return true; // Do nothing if another page is under cursor now.
			
			var startPoint = PagePointFromView( Start.Point );
            var endPoint = PagePointFromView( sel.Point );

            // Min and max order the corners, so the frame never has negative size: start (30,40)
            // and end (10,60) give a frame at (10,40) of size 20 by 20.
            var x0 = Math.Min( startPoint.X, endPoint.X );
            var x1 = Math.Max( startPoint.X, endPoint.X );
            var y0 = Math.Min( startPoint.Y, endPoint.Y );
            var y1 = Math.Max( startPoint.Y, endPoint.Y );

            var rect = RectangleF.FromLTRB( x0, y0, x1, y1 );
            var innerSelection = new Rect( rect.X, rect.Y, rect.Width, rect.Height );

            Pane.SelectionFrame = new Frame( sel.PageIndex, innerSelection );

			FireSelectionChanged( e );
			return true;
		}
        
        private bool SelectionEnd( Point point, BehaviorMouseEventArgs e )
		{
            if ( !IsActive )
				return false;

            // OnSelectionFinished is called before the frame is cleared, so subclasses get the
            // final frame; moving the call after the reset would hand them Frame.Empty.
            OnSelectionFinished(CurrentSelectionFrame, e);

			View.Cursor = Cursor;
			IsActive = false;
			Start = BehavioralView.HitTestInfo.Empty;

            Pane.SelectionFrame = Frame.Empty;
			_host.Release( this );
			return true;
		}

        public override void OnMouseUp(BehaviorMouseEventArgs e)
        {
            // Unlike press and move, release ignores e.Handled, so an active selection ends on any
            // mouse up.
            if (SelectionEnd(e.Location, e))
                e.Handled = true;
        }
        #endregion
        #region Gestures Handling
        public override void OnGesture( GestureEventArgs e )
		{
			if ( e.Handled )
				return;
            if (!CanActivate())
                return;

			if ( e.GestureType == GestureType.Pan )
			{
				if ( ProcessPanGesture( e ) )
					e.Handled = true;
			}
		}

        /// <summary>
        /// Placeholder passed through to the subclass callbacks for touch input: no button, zero
        /// clicks, location (0,0) and no keys. It is shared by every instance.
        /// </summary>
        private static readonly BehaviorMouseEventArgs MouseEventArgsEmpty =
            new BehaviorMouseEventArgs(new MouseEventArgs(MouseButtons.None, 0, 0, 0, 0), Keys.None);

		private bool ProcessPanGesture( GestureEventArgs e )
		{
			if ( e.IsBegin )
                return SelectionBegin( e.Location, MouseEventArgsEmpty );
			if ( e.IsEnd )
                return SelectionEnd( e.Location, MouseEventArgsEmpty );
		    return SelectionMoving( e.Location, MouseEventArgsEmpty );
		}

		#endregion
        protected abstract void OnSelectionFrameChanged(Frame frame, BehaviorMouseEventArgs mouseEvent);
        
        protected abstract void OnSelectionFinished(Frame frame, BehaviorMouseEventArgs mouseEvent);
    }
}
