/*
 * Follows a drag along the ruler's vertical axis and reports the selected span for a band index
 * chosen by the caller. The constructor records the starting cursor point in ruler coordinates and
 * builds a zero-height strip inset from the ruler's left and right edges. It takes mouse capture
 * through an invisible zero-size control. Every move clamps Y, rebuilds the strip between the
 * start point and the cursor, sets Ruler.Selection and calls OnRulerSelection. Release or Escape
 * ends capture and disposes the control, and calls OnRulerSelectionHide when the strip ever
 * changed.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner
{
    internal sealed class HandleVSelectionTracking : Control
    {
        private readonly float _end;
        private readonly Ruler _ruler;
        private readonly float _start;
        private RectangleF _clientRect;
        private bool _hasMoved;
        private readonly Point _init;
        /// <summary>
        /// Supplied by the caller and forwarded unchanged to both ruler events; the constructor
        /// always overwrites the -1 initializer.
        /// </summary>
        private readonly int _band = -1;
        private RectangleF _selection;

        public HandleVSelectionTracking(Ruler ruler, float start, float end, int band)
        {
            _ruler = ruler;
            _band = band;
            _init = Cursor.Position;
            _init = _ruler.PointToClient(_init);
            _start = start;
            _end = end;
            _selection = RectangleF.Empty;

            _clientRect = _ruler.ClientRectangle;
            _selection = _clientRect;
            _selection.Y = _init.Y;
            _selection.Height = 0;
            // The strip starts 5 pixels from the left and is 9 pixels narrower, so a 24-pixel-wide
            // ruler gives a strip from X 5 to 20.
            _selection.X += 5;
            _selection.Width -= 9;
            // Top moves down by Corner while Height stays the same, so Bottom - Corner in the
            // clamp equals the ruler's original bottom.
            _clientRect.Y += _ruler.Corner;

            Initialize();
        }

        private void Initialize()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.SupportsTransparentBackColor | ControlStyles.UserPaint, true);
            BackColor = Color.Transparent;
            Size = new Size(0, 0);
            CreateControl();
            Capture = true;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            Point pt = Cursor.Position;
            pt = _ruler.PointToClient(pt);
            // Capture can be lost without a mouse-up arriving; the tracker then disposes itself
            // without notifying the ruler.
            if (!Capture)
            {
                Cursor.Current = Cursors.Default;
                DestroyHandle();
                Dispose();
                return;
            }
            RectangleF rc = _selection;

            // Example: with start 10, end 200 and a shifted client top of 18, a cursor at Y 5 is
            // clamped to 18.
            if (pt.Y < Math.Max(_start, _clientRect.Top))
                pt.Y = (int)Math.Max(_start, _clientRect.Top);
            if (pt.Y > Math.Min(_end, (_clientRect.Bottom - _ruler.Corner)))
                pt.Y = (int)Math.Min(_end, (_clientRect.Bottom - _ruler.Corner));

            // When the drag goes upward, the strip's top is placed at the cursor; when it goes
            // downward, the top stays at the start point. Either way Height is never negative.
            if (pt.Y < _init.Y)
            {
                rc.Y = pt.Y;
                rc.Height = _init.Y - pt.Y;
            }
            else
            {
                rc.Y = _init.Y;
                rc.Height = pt.Y - _init.Y;
            }

            // Only an actual change repaints the ruler and raises the event, so moves that clamp
            // to the same position do nothing.
            if (rc != _selection)
            {
                Rectangle rcOld = Rectangle.Round(_selection);

                if (rcOld.Y < 0) rcOld.Y = 0;
                rcOld = _ruler.RectangleToScreen(rcOld);
                if (_selection.Height != 0)
                    _ruler.Selection = _selection;
                Rectangle rcNew = Rectangle.Round(rc);
                rcNew = _ruler.RectangleToScreen(rcNew);
                if (rcNew.Y < 0) rcNew.Y = 0;
                if (rc.Height != 0)
                    _ruler.Selection = rc;
                _hasMoved = true;
                _ruler.OnRulerSelection(rcOld, rcNew, _band);
                _selection = rc;
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            HideSelection();
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (Keys.Escape == e.KeyData)
            {
                HideSelection();
            }
        }

        private void HideSelection()
        {
            Capture = false;
            Cursor.Current = Cursors.Default;
            DestroyHandle();
            Dispose();
            // Subscribers hear about hiding only if a selection was actually shown.
            if (_hasMoved)
            {
                _ruler.Selection = RectangleF.Empty;
                _ruler.OnRulerSelectionHide(_band);
            }
        }
    }
}
