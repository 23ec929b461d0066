/*
 * Tracks a horizontal drag across a ruler so the user can select a span of it. The constructor
 * records where the drag began and builds a zero-width strip inside the ruler's client area. It
 * then creates an invisible zero-size control and gives it mouse capture, so that control receives
 * the following moves and the release. Each move clamps the cursor, rebuilds the strip between the
 * start point and the cursor, sets Ruler.Selection and raises the ruler's selection event with the
 * old and new screen rectangles. Mouse-up or Escape releases capture and disposes the tracker. If
 * the strip ever changed, it also clears the ruler selection and raises the hide event.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner
{
    internal sealed class HandleHSelectionTracking : Control
    {
        /// <summary>
        /// Fixed band index that horizontal tracking passes in both ruler events.
        /// </summary>
        private const int Band = -1;
        private readonly float _end;
        private readonly Ruler _ruler;
        private readonly float _start;
        private RectangleF _clientRect;
        private bool _hasMoved;
        private readonly Point _init;
        private RectangleF _selection;

        public HandleHSelectionTracking(Ruler ruler, float start, float end)
        {
            _ruler = ruler;
            _init = Cursor.Position;
            _init = _ruler.PointToClient(_init);
            _start = start;
            _end = end;
            _clientRect = _ruler.ClientRectangle;
            _selection = _clientRect;
            _selection.X = _init.X;
            _selection.Width = 0;
            // The strip is moved 5 pixels down and made 9 pixels shorter; on a 20-pixel-high ruler
            // it spans Y 5 to 16.
            _selection.Y += 5;
            _selection.Height -= 9;
            // Width is left unchanged, so Right also moves by Corner, and the clamp's Right -
            // Corner gives back the ruler's original right edge.
            _clientRect.X += _ruler.Corner;
            Initialize();
        }

        private void Initialize()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.SupportsTransparentBackColor | ControlStyles.UserPaint, true);
            BackColor = Color.Transparent;
            Size = new Size(0, 0);
            CreateControl();
            // Capture sends later mouse moves and the button release to this zero-size control,
            // even though the cursor is over the ruler.
            Capture = true;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            Point pt = Cursor.Position;
            pt = _ruler.PointToClient(pt);
            // When capture was lost without a mouse-up, the tracker disposes itself without
            // raising the hide event.
            if (!Capture)
            {
                Cursor.Current = Cursors.Default;
                DestroyHandle();
                Dispose();
                return;
            }
            RectangleF rc = _selection;
            if (pt.X < Math.Max(_start, _clientRect.Left))
                pt.X = (int)Math.Max(_start, _clientRect.Left);
            if (pt.X > Math.Min(_end, (_clientRect.Right - _ruler.Corner)))
                pt.X = (int)Math.Min(_end, (_clientRect.Right - _ruler.Corner));

            // Example: a drag that starts at X 100 with the cursor at 60 gives X 60 and width 40,
            // while the cursor at 130 gives X 100 and width 30.
            if (pt.X < _init.X)
            {
                rc.X = pt.X;
                rc.Width = _init.X - pt.X;
            }
            else
            {
                rc.X = _init.X;
                rc.Width = pt.X - _init.X;
            }

            if (rc != _selection)
            {
                Rectangle rcOld = Rectangle.Round(_selection);
                if (rcOld.X < 0) rcOld.X = 0;
                rcOld = _ruler.RectangleToScreen(rcOld);
                // A zero-width strip is not pushed to the ruler, so the first move away from the
                // start point only sets the new rectangle.
                if (0 != _selection.Width)
                    _ruler.Selection = _selection;
                Rectangle rcNew = Rectangle.Round(rc);
                rcNew = _ruler.RectangleToScreen(rcNew);
                if (rcNew.X < 0) rcNew.X = 0;
                if (0 != rc.Width)
                    _ruler.Selection = rc;
                _hasMoved = true;
                _ruler.OnRulerSelection(rcOld, rcNew, Band);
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
            // The hide event fires only after at least one move changed the selection.
            if (_hasMoved)
            {
                _ruler.Selection = RectangleF.Empty;
                _ruler.OnRulerSelectionHide(Band);
            }
        }
    }
}
