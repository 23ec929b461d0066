/*
 * Copies a rectangle of the screen under a ScrollableView to the clipboard as a bitmap, selected
 * by a left-button drag or a touch pan. Begin takes host capture and puts both corners at the
 * start point. Each move hands the new frame to the view through SnapshotRectangle and invalidates
 * an area covering the old and new frames. End releases capture, clips the selection to the view's
 * display rectangle and, when something remains, copies those pixels and briefly flashes the
 * region. _active ties the three steps together, and screen rectangles are scaled by the ratio of
 * physical to logical screen height before any pixels are read.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Win.Controls;
using System.Threading;

namespace GrapeCity.ActiveReports.Viewer.Win.Behaviors
{
    internal class SnapshotModeBehavior : BehaviorBase
    {
        #region Fields 
        private readonly Func<bool> _canEnter;
        private readonly ScrollableView _whereToDraw;
        private readonly IBehaviorsHost _host;

        /// <summary>
        /// Точка начала рамки выделения. Координаты заданы относительно клиентской области контрола whereToDraw.
        /// </summary>
        private Point _startPoint;
        /// <summary>
        /// Точка конца рамки выделения. Координаты заданы относительно клиентской области контрола whereToDraw.
        /// </summary>
        private Point _endPoint;

        private bool _active;

        private Rectangle? _selectionRectangle;

        /// <summary>
        /// GetDeviceCaps reads a device value for the given device context; only the two indexes in
        /// DeviceCap are requested.
        /// </summary>
        [DllImport("gdi32.dll")]
        private static extern int GetDeviceCaps(IntPtr hdc, DeviceCap nIndex);

        /// <summary>
        /// VERTRES gives the logical vertical resolution and DESKTOPVERTRES the physical one;
        /// GetScalingFactor divides the second by the first.
        /// </summary>
        private enum DeviceCap
        {
            VERTRES = 10,
            DESKTOPVERTRES = 117
        }

        #endregion

        #region Constructors
        public SnapshotModeBehavior( Func<bool> canEnter, ScrollableView owner, IBehaviorsHost host )
        {
            if ( canEnter == null )
                throw new ArgumentNullException( "canEnter" );
            if ( owner == null )
                throw new ArgumentNullException( "owner" );
            if ( host == null )
                throw new ArgumentNullException( "host" );

            _canEnter = canEnter;
            _whereToDraw = owner;
            _host = host;
        }
        #endregion

        #region Properties
        private bool CanEnter
        {
            get
            {
                return _canEnter();
            }
        }
        #endregion

        #region TWSsnapshotMode Members

        public override void OnMouseDown( BehaviorMouseEventArgs args )
        {
            if ( args.Handled )
                return;
            if ( args.Button != MouseButtons.Left )
                return;
            if ( !CanEnter )
                return;
            if ( SnapshotBegin( args.Location ) )
                args.Handled = true;
        }

        /// <summary>
        /// Mouse up and move check neither Handled nor CanEnter; they act only while a snapshot is
        /// active.
        /// </summary>
        public override void OnMouseUp( BehaviorMouseEventArgs args )
        {
            if ( SnapshotEnd( args.Location ) )
                args.Handled = true;
        }

        public override void OnMouseMove( BehaviorMouseEventArgs args )
        {
            if ( SnapshotMoving( args.Location ) )
                args.Handled = true;
        }

        public override void OnGesture( GestureEventArgs e )
        {
            // Gestures are gated by CanEnter in every phase, while the mouse path checks it only
            // on press.
            if ( !CanEnter )
                return;
            if ( e.Handled )
                return;

            if ( e.GestureType == GestureType.Pan )
            {
                if ( ProcessPanGesture( e ) )
                {
                    e.Handled = true;
                }
            }
        }

        #endregion

        #region Implementation

        private bool ProcessPanGesture( GestureEventArgs e )
        {
            if ( e.IsBegin )
                return SnapshotBegin( e.Location );

            if ( e.IsEnd )
                return SnapshotEnd( e.Location );

            return SnapshotMoving( e.Location );
        }

        private bool SnapshotBegin( Point where )
        {
            // A capture held by any behavior blocks a new snapshot.
            if  ( _host.IsCaptured() )
                return false;

            _host.Capture( this );
            _active = true;
            // Both corners start at the press point, so the old rectangle on the first move has
            // zero size.
            _startPoint = _endPoint = where;   
            _whereToDraw.Cursor = Cursors.Cross;
            return true;
        }

        private bool SnapshotMoving( Point where )
        {
            if ( !_active )
                return false;

            // где было
            var oldrect = CreateSelectionRectangle(_startPoint, _endPoint);
            // The old frame grows by 5 pixels and the new one by 2, so the invalidated union also
            // clears the edges of the previous frame: old corners (10,10)-(50,50) and new
            // (10,10)-(60,40) invalidate (5,5)-(62,55).
            oldrect.Inflate( 5, 5 );

            // где стало
            var newrect = CreateSelectionRectangle( _startPoint, where );
            newrect.Inflate( 2, 2 );            
            var rect = Rectangle.Union( oldrect, newrect );
            // The view is given the new rectangle already grown by 2 pixels.
            _whereToDraw.SnapshotRectangle = newrect;
            _whereToDraw.Invalidate( rect, true );

            // фиксируем конец рамки
            _endPoint = where;

            return true;
        }

        private bool SnapshotEnd( Point where )
        {
            if  ( !_active )
                return false;

            // Capture is released before the copy, the flash and the repaint.
            _host.Release( this );

            _endPoint = where;
            _active = false;

            var sel = CreateSelectionRectangle( _startPoint, _endPoint );
            // Intersect leaves an empty rectangle when the selection lies outside the display
            // area, and the area test below then skips the copy.
            sel.Intersect( _whereToDraw.DisplayRectangle );
            // A drag with zero width or height, such as a click without movement, copies nothing.
            if ( sel.Width * sel.Height != 0 )
            {
                CopySelectionToClipboard( _whereToDraw, sel );

                var rect = _whereToDraw.RectangleToScreen( sel );
                var scaledRectangle = ScaleToScreen(rect);

                // Two reversible fills on the same screen rectangle invert the pixels and then
                // restore them; the 100 ms sleep between them blocks the calling thread so the
                // flash stays visible.
                ControlPaint.FillReversibleRectangle( scaledRectangle, Color.Transparent );
                Thread.Sleep( 100 );
                ControlPaint.FillReversibleRectangle( scaledRectangle, Color.Transparent );
            }
            // Clearing SnapshotRectangle and invalidating the selection grown by 5 pixels removes
            // the frame, whether or not anything was copied.
            _whereToDraw.SnapshotRectangle = null;
            sel.Inflate( 5, 5 );
            _whereToDraw.Invalidate( sel, true );
            return true;
        }

        private static Rectangle CreateSelectionRectangle( Point pt1, Point pt2 )
        {
            // The corners are put in order so any drag direction works: (50,80) and (10,20) give X
            // 10, Y 20, width 40 and height 60.
            var p1 = new Point( Math.Min( pt1.X, pt2.X ), Math.Min( pt1.Y, pt2.Y ) );
            var p2 = new Point( Math.Max( pt1.X, pt2.X ), Math.Max( pt1.Y, pt2.Y ) );
            var r = new Rectangle( p1, new Size( p2.X - p1.X, p2.Y - p1.Y ) );
            return r;
        }

        private static void CopySelectionToClipboard( Control expectedControl, Rectangle controlCoords )
        {
            // Client coordinates become screen coordinates and are then scaled, and the bitmap
            // takes the scaled size before CopyFromScreen fills it from that location.
            var selection = expectedControl.RectangleToScreen( controlCoords );
            selection = ScaleToScreen(selection);
            using ( Bitmap bmp = new Bitmap( selection.Width, selection.Height ) )
            {
                using ( Graphics g = Graphics.FromImage( bmp ) )
                {
                    g.CopyFromScreen( selection.Location, Point.Empty, selection.Size );
                    Clipboard.SetImage( bmp );
                }
            }
        }

        private static Rectangle ScaleToScreen( Rectangle rectangle )
        {
            // Every field is multiplied by the same factor and truncated toward zero: with factor
            // 1.5, (101, 40, 200, 51) becomes (151, 60, 300, 76).
            var factor = GetScalingFactor();

            rectangle.X = (int) ( rectangle.X * factor );
            rectangle.Y = (int) ( rectangle.Y * factor );
            rectangle.Width = (int) ( rectangle.Width * factor );
            rectangle.Height = (int) ( rectangle.Height * factor );

            return rectangle;
        }

        private static float GetScalingFactor()
        {
            // A Graphics made for the zero window handle supplies the screen device context for
            // the two GetDeviceCaps calls.
            using ( var g = Graphics.FromHwnd( IntPtr.Zero ) )
            {
                var desktop = g.GetHdc();
                var logicalScreenHeight = GetDeviceCaps( desktop, DeviceCap.VERTRES );
                var physicalScreenHeight = GetDeviceCaps( desktop, DeviceCap.DESKTOPVERTRES );

                // The ratio is physical over logical height: 1080 physical lines reported as 720
                // logical give 1.5, and equal values give 1.
                return physicalScreenHeight / (float)logicalScreenHeight;
            }
        }

        #endregion
    }
}
