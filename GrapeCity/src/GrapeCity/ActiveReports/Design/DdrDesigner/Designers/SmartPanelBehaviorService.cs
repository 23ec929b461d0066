/*
 * Hosts a Windows Forms control that paints glyphs grouped into adorners and sends mouse input to
 * the behavior of the glyph under the pointer. The service owns the window, the adorner list and a
 * default adorner created with it, and callers add or remove glyphs there and then invalidate.
 * Within an adorner, painting runs from the last glyph to the first while hit testing runs from
 * the first, so the glyph drawn on top is the one found. A mouse-down picks a glyph, moves with
 * the left button held take capture and go to that glyph's behavior, and mouse-up ends the
 * sequence.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Diagnostics;
using System.ComponentModel.Design;
using Microsoft.Win32;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
    internal sealed class SmartPanelBehaviorService : IDisposable
    {
        /// <summary>
        /// Created in the constructor and set to null by Dispose; every Invalidate overload and
        /// UpdateAdorner go through it.
        /// </summary>
        private AdornerWindow _adornerWindow;
        private bool _isDisposed;
        private readonly SmartPanelAdornersCollection _adorners;
        /// <summary>
        /// Added as the first entry of the adorner list, so it is painted before any adorner added
        /// later.
        /// </summary>
        private readonly SmartPanelAdorner _defaultAdorner;

        public SmartPanelBehaviorService()
        {
            _adornerWindow = new AdornerWindow(this);
            _adorners = new SmartPanelAdornersCollection();
            _defaultAdorner = new SmartPanelAdorner(this);
            _adorners.Add(_defaultAdorner);
        }

        public void Dispose()
        {
            if (_isDisposed)
                return;

            if (_adornerWindow != null)
            {
                _adornerWindow.Dispose();
                _adornerWindow = null;
            }
            _isDisposed = true;
        }

        public Control AdornerWindowControl
        {
            get { return _adornerWindow; }
        }

        public SmartPanelAdornersCollection Adorners
        {
            get { return _adorners; }
        }

        /// <summary>
        /// A null glyph or one already present is ignored, so the glyph appears at most once here
        /// and is not painted twice.
        /// </summary>
        public void AddToDefaultAdorner(Glyph a)
        {
            if (_defaultAdorner == null || _defaultAdorner.Glyphs == null)
                return;
            if (a == null)
                return;
            if (!_defaultAdorner.Glyphs.Contains(a))
                _defaultAdorner.Glyphs.Add(a);
        }

        public void RemoveFromDefaultAdorner(Glyph a)
        {
            if (_defaultAdorner == null || _defaultAdorner.Glyphs == null)
                return;
            if (a == null)
                return;
            if (_defaultAdorner.Glyphs.Contains(a))
                _defaultAdorner.Glyphs.Remove(a);

        }

        public void Invalidate()
        {
            _adornerWindow.Invalidate(true);
        }

        public void Invalidate(Rectangle a)
        {
            _adornerWindow.Invalidate(a, true);
        }
        public void Invalidate(Region a)
        {
            _adornerWindow.Invalidate(a, true);
        }

        /// <summary>
        /// Runs the window's base size-changed handling, which raises its SizeChanged event.
        /// </summary>
        public void UpdateAdorner()
        {
            _adornerWindow.UpdateAdornerInternal();
        }

        private sealed class AdornerWindow : Control
        {
            private readonly SmartPanelBehaviorService _behaviorService;

            /// <summary>
            /// Set on a hit at mouse-down and used for later moves and the mouse-up. It is cleared
            /// when capture stops or the button is released.
            /// </summary>
            private Glyph _lastClickedGlyph;
            public AdornerWindow(SmartPanelBehaviorService a)
            {
                _behaviorService = a;
                // The window does all its drawing in OnPaint, skips the separate background erase
                // and paints double-buffered, which limits flicker.
                SetStyle(ControlStyles.UserPaint | ControlStyles.StandardClick | ControlStyles.StandardDoubleClick | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
            }

            protected override void OnResize(EventArgs a)
            {
                base.OnResize(a);
                this.Invalidate();
            }

            public SmartPanelBehaviorService BehaviorService { get { return _behaviorService; } }

            protected override void OnPaint(PaintEventArgs a)
            {
                if (this.BehaviorService.Adorners.Count==0)
                    return;

                a.Graphics.SetClip(a.ClipRectangle);

                foreach (SmartPanelAdorner adorner in this.BehaviorService.Adorners)
                {
                    DrawGlyphs(a.Graphics, adorner);
                }
            }

            private static void DrawGlyphs(Graphics a, SmartPanelAdorner b)
            {
                if (a == null || b == null)
                    return;

                if (b.Glyphs.Count == 0)
                    return;

                // Going backward puts glyph 0 on top: with three glyphs the order is 2, 1, 0. It
                // also lets RemoveAt(i) drop a null entry without shifting glyphs not yet visited.
                for (int i = b.Glyphs.Count - 1; i >=0 && b.Glyphs.Count > 0 ; i--)
                {
                    Glyph glyph = b.Glyphs[i];
                    if (glyph == null)
                    {
                        if(b.Glyphs.Count > 0)
                            b.Glyphs.RemoveAt(i);
                        continue;
                    }
                    try
                    {
                        a.SetClip(glyph.ClipBounds);
                        glyph.Paint(new PaintEventArgs(a, glyph.ClipBounds));
                    }
                    catch (Exception e)
                    {
                        // A glyph that throws while painting shows the exception in its bounds
                        // instead, and the loop goes on with the remaining glyphs.
                        DumpStack(a, glyph.Bounds, e);
                    }
                    finally
                    {
                        // Clears clipping entirely, so each glyph starts unclipped before setting
                        // its own bounds.
                        a.ResetClip();
                    }
                }
            }

            protected override void OnMouseDown(MouseEventArgs a)
            {
                _lastClickedGlyph = null;
                // Drops any earlier capture and clicked glyph before hit testing, so a press on
                // empty space leaves nothing selected.
                this.StopCapture();

                Point ptSender = new Point(a.X, a.Y);
                Glyph glyph;
                // No exclusion set and true means every glyph is tested with the selection hit
                // test. The cursor is non-null only on a hit.
                Cursor cursor = HitTestAdorners(ptSender, null, out glyph, true);

                if (cursor == null)
                    return;

                if (glyph == null)
                    return;

                _lastClickedGlyph = glyph;
                glyph.Behavior.OnMouseDown(glyph, a.Button, new Point(a.X, a.Y));

                // On a double click the behavior receives OnMouseDown first and then
                // OnMouseDoubleClick at the same point.
                if (a.Clicks == 2)
                    glyph.Behavior.OnMouseDoubleClick(glyph, a.Button, new Point(a.X, a.Y));

                this.Cursor = cursor;
            }

            private void StopCapture()
            {
                _lastClickedGlyph = null;
                this.Capture = false;
            }

            protected override void OnMouseMove(MouseEventArgs a)
            {
                // The first move with the left button held only turns capture on, so forwarding to
                // the glyph starts with the next move.
                if (this.Capture)
                {
                    this.MoveGlyphs(a);
                    return;
                }

                if ((a.Button & MouseButtons.Left) == MouseButtons.Left)
                    this.StartCapture();
            }

            private void StartCapture()
            {
                this.Capture = true;
            }

            private void MoveGlyphs(MouseEventArgs a)
            {
                if (_lastClickedGlyph != null)
                {
                    if (_lastClickedGlyph.Behavior != null)
                    {
                        _lastClickedGlyph.Behavior.OnMouseMove(_lastClickedGlyph, a.Button, new Point(a.X, a.Y));
                        // Repaints the whole window so that whatever the behavior changed during
                        // the move shows.
                        BehaviorService.Invalidate();
                    }
                }
            }

            protected override void OnMouseUp(MouseEventArgs a)
            {
                try
                {
                    if (_lastClickedGlyph != null)
                    {
                        _lastClickedGlyph.Behavior.OnMouseUp(_lastClickedGlyph, a.Button);
                    }
                    BehaviorService.Invalidate();
                }
                finally
                {
                    // Cleared in finally, so a behavior that throws in OnMouseUp still ends the
                    // sequence.
                    _lastClickedGlyph = null;
                    base.OnMouseUp(a);
                }
            }

            protected override void WndProc(ref Message a)
            {
                // If this message arrives while capture is on, capture is dropped and the clicked
                // glyph cleared before base handling runs.
                if (a.Msg == 0x201)
                {
                    if (this.Capture)
                    {
                        this.StopCapture();
                    }

                }
                base.WndProc(ref a);
            }

            /// <summary>
            /// Scans adorners in list order and each adorner's glyphs from index 0, and returns the
            /// first cursor a glyph's hit test yields, with that glyph in c. Glyphs in b are
            /// skipped, and d selects the selection hit test. If nothing is hit, the result is null
            /// and c is null.
            /// </summary>
            private Cursor HitTestAdorners(Point a, GlyphCollection b, out Glyph c, bool d)
            {
                c = null;
                if (this.BehaviorService.Adorners == null || this.BehaviorService.Adorners.Count == 0)
                    return null;

                foreach (SmartPanelAdorner adorner in this.BehaviorService.Adorners)
                {
                    if (adorner.Glyphs != null && adorner.Glyphs.Count > 0)
                    {
                        for (int i = 0; i < adorner.Glyphs.Count; i++)
                        {
                            Glyph currentAdornedGlyph = adorner.Glyphs[i];

                            if (b != null && (b.Contains(currentAdornedGlyph) || IsGlyphCovered(currentAdornedGlyph, b, a)))
                                continue;

                            Cursor cursor;
                            if ((cursor = HitTestGlyph(currentAdornedGlyph, a, d)) != null)
                            {
                                c = currentAdornedGlyph;
                                return cursor;
                            }
                        }
                    }
                }
                return null;
            }

            private static Cursor HitTestGlyph(Glyph a, Point b, bool c)
            {
                if (a == null)
                    return null;

                return (!c) ? a.GetHitTest(b) : a.GetHitSelectionTest(b);
            }

            private static bool IsGlyphCovered(Glyph a, GlyphCollection b, Point c)
            {
                return false;
            }

            /// <summary>
            /// Fills the glyph bounds white, draws a black border and writes the message and stack
            /// trace inset by 2 pixels.
            /// </summary>
            private static void DumpStack(Graphics a, Rectangle b, Exception c)
            {
                using (Font font = new Font(FontFamily.GenericSansSerif.Name, 8f))
                {
                    a.FillRectangle(Brushes.White, b);
                    ControlPaint.DrawBorder(a, b, Color.Black, ButtonBorderStyle.Solid);
                    RectangleF writeRect = b;
                    writeRect.Inflate(-2, -2);
                    string text = c.Message + "\r\n" + c.StackTrace;
                    a.DrawString(text, font, Brushes.Black, writeRect);
                }
            }

            public void UpdateAdornerInternal()
            {
                base.OnSizeChanged(new EventArgs());
            }
        }

        /// <summary>
        /// The list order is the order in which adorners are painted and hit-tested.
        /// </summary>
        internal sealed class SmartPanelAdornersCollection : List<SmartPanelAdorner>
        {

            public SmartPanelAdornersCollection()
            {
            }
        }

    }
}
