/*
 * Paints and drives the glyphs of the smart panel's behavior service. The nested AdornerWindow
 * control draws every glyph of every adorner the service holds. It hit-tests a mouse press against
 * them, remembers the glyph under the press, and forwards the press, double-click, move and
 * release to that glyph's Behavior. Capture starts on the first move with the left button held;
 * while it is on, moves go to the remembered glyph and the service is invalidated after each one.
 * The remembered glyph is cleared on every press and release, so a drag lasts from one press until
 * its release.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
    internal sealed partial class SmartPanelBehaviorService : IDisposable
    {
        /// <summary>
        /// A named list type for the service's adorners.
        /// </summary>
        internal sealed class SmartPanelAdornersCollection : List<SmartPanelAdorner> { }

        #region AdornerWindow
        private sealed partial class AdornerWindow : Control
        {
            /// <summary>
            /// The Win32 WM_LBUTTONDOWN message id.
            /// </summary>
            private const int WmLButtonDown = 0x0201;

            /// <summary>
            ///Конструктор
            /// </summary>
            public AdornerWindow(SmartPanelBehaviorService behaviorService)
            {
                _behaviorService = behaviorService;
                // Double buffering, with all painting done in WM_PAINT, keeps dragged handles from
                // flickering.
                SetStyle(ControlStyles.UserPaint | ControlStyles.StandardClick | ControlStyles.StandardDoubleClick |
                         ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
            }

            /// <summary>
            /// Обработчик события Resize. Перерисовываю адорнер
            /// </summary>
            protected override void OnResize(EventArgs e)
            {
                base.OnResize(e);
                // Repaints the whole client area, so the glyphs are redrawn after a size change.
                Invalidate();
            }

            /// <summary>
            /// Перерисовка клиентской области
            /// </summary>
            protected override void OnPaint(PaintEventArgs pevent)
            {
                if (BehaviorService.Adorners.Count == 0)
                    return;

                // Limits drawing to the invalid region for this paint pass.
                pevent.Graphics.SetClip(pevent.ClipRectangle);
                foreach (SmartPanelAdorner adorner in BehaviorService.Adorners)
                {
                    DrawGlyphs(pevent.Graphics, adorner);
                }
            }

            /// <summary>
            /// Draws glyphs from the last to the first, so a glyph earlier in the list ends up on
            /// top. This matches HitTestAdorners, which checks from the first. Null entries are
            /// removed during the loop. Each glyph is clipped to its ClipBounds, and the clip is
            /// reset afterwards.
            /// </summary>
            private static void DrawGlyphs(Graphics graphics, SmartPanelAdorner adorner)
            {
                if (graphics == null || adorner == null) return;
                if (adorner.Glyphs.Count == 0) return; 
                for (int i = adorner.Glyphs.Count - 1; i >= 0 && adorner.Glyphs.Count > 0; --i)
                {
                    Glyph glyph = adorner.Glyphs[i];
                    if (glyph == null)
                    {
                        if (adorner.Glyphs.Count > 0)
                            adorner.Glyphs.RemoveAt(i);
                    }
                    else
                    {
                        try
                        {
                            graphics.SetClip(glyph.ClipBounds);
                            glyph.Paint(new PaintEventArgs(graphics, glyph.ClipBounds));
                        }
                        catch (Exception ex)
                        {
                            // If a glyph's Paint throws, the error text is drawn in its place and
                            // the loop continues with the other glyphs.
                            DumpStack(graphics, glyph.Bounds, ex);
                        }
                        finally
                        {
                            graphics.ResetClip();
                        }
                    }
                }
            }

            /// <summary>
            /// Обработчик нажатия на кнопку мыши над адорнером.
            /// Запоминаем глиф, над которым нажали, и передаём ему событие.
            /// </summary>
            protected override void OnMouseDown(MouseEventArgs e)
			{
                // Any earlier glyph and capture are dropped before the hit test. If no glyph is
                // hit, nothing is remembered and later moves and releases reach no glyph.
                _lastClickedGlyph = null;

                StopCapture();

                Point pt = new Point(e.X, e.Y);
                Cursor res = HitTestAdorners(pt, null, out Glyph glyph, true);

                if (res == null)
                    return;

                if (glyph == null)
                    return;

                _lastClickedGlyph = glyph;

                glyph.Behavior.OnMouseDown(glyph, e.Button, new Point(e.X, e.Y));

                // On a double click the glyph receives OnMouseDown first and then
                // OnMouseDoubleClick.
                if (e.Clicks == 2)
                    glyph.Behavior.OnMouseDoubleClick(glyph, e.Button, new Point(e.X, e.Y));                

                Cursor = res;
			}

            /// <summary>
            /// Останавливает все виды захватов.
            /// </summary>
            private void StopCapture()
			{
                _lastClickedGlyph = null;

                Capture = false;
			}

            /// <summary>
            /// При захвате перемещает глифы, при нажатой левой кнопке запускает захват.
            /// </summary>
            protected override void OnMouseMove(MouseEventArgs e)
			{
                // The first move with the left button held only starts capture and is not
                // forwarded. Later moves go to the glyph.
                if (Capture)
                {
                    MoveGlyphs(e);

                    return; 
                }

                if ((e.Button & MouseButtons.Left) == MouseButtons.Left)
                    StartCapture();
			}

            /// <summary>
            /// Запускает захват
            /// </summary>
            private void StartCapture()
            {
                Capture = true;
            }

            private void MoveGlyphs(MouseEventArgs e)
            {
                if (_lastClickedGlyph != null)
                {
                    if (_lastClickedGlyph.Behavior != null)
                    {
                        // Each forwarded move invalidates the service so the glyph is redrawn at
                        // its new position.
                        _lastClickedGlyph.Behavior.OnMouseMove(_lastClickedGlyph, e.Button, new Point(e.X, e.Y));
                        BehaviorService.Invalidate();
                    }
                }
            }

            /// <summary>
            /// Обработчик отпускания кнопки мыши. Передает событие в активный Glyph - 
            /// тот, над которым кликнули.
            /// </summary>
            protected override void OnMouseUp(MouseEventArgs e)
            {
                // The finally block clears the remembered glyph even if the behavior throws, so no
                // later move reaches it.
                try
                {
                    if (_lastClickedGlyph != null)
                    {
                        _lastClickedGlyph.Behavior.OnMouseUp(_lastClickedGlyph, e.Button);
                    }

                    BehaviorService.Invalidate();
                }
                finally
                {
                    _lastClickedGlyph = null;

                    base.OnMouseUp(e);
                }
            }

            protected override void WndProc(ref Message m)
            {
                // A new left press while capture is on drops the capture before normal processing,
                // so the press starts from an uncaptured state.
                if (m.Msg == WmLButtonDown)
                {
                    if (Capture)
                        StopCapture();
                }
                base.WndProc(ref m);
            }

            #region Hit test

            /// <summary>
            /// Walks the adorners in order and their glyphs from index 0, skipping excluded glyphs.
            /// It returns the cursor of the first glyph whose test is non-null and hands that glyph
            /// back through the out parameter. With no hit, both are null.
            /// </summary>
            private Cursor HitTestAdorners(Point pt, GlyphCollection exclude, out Glyph glyph, bool hitSelectionTest)
            {
                glyph = null;

                if (BehaviorService.Adorners == null || BehaviorService.Adorners.Count == 0)
                    return null;

                foreach (SmartPanelAdorner adorner in BehaviorService.Adorners)
                {
                    if (adorner.Glyphs != null && adorner.Glyphs.Count > 0)
                    {
                        for (int i = 0; i < adorner.Glyphs.Count; i++)
                        {
                            Glyph ptrGlyph = adorner.Glyphs[i];

                            if (exclude != null && (exclude.Contains(ptrGlyph) || IsGlyphCovered(ptrGlyph, exclude, pt))) continue;

                            Cursor cursor;
                            if ((cursor = HitTestGlyph(ptrGlyph, pt, hitSelectionTest)) != null)
                            {
                                glyph = ptrGlyph;
                                return cursor;
                            }
                        }
                    }
                }

                return null;
            }

            private static Cursor HitTestGlyph(Glyph glyph, Point pt, bool hitSelectionTest)
            {
                if (glyph == null) return null;
                // The selection test is used when hitSelectionTest is true; otherwise the plain
                // hit test is used.
                return hitSelectionTest ? glyph.GetHitSelectionTest(pt) : glyph.GetHitTest(pt);
            }

            private static bool IsGlyphCovered(Glyph glyph, GlyphCollection exclude, Point pt)
            { 
                // Returns false for every input, so in HitTestAdorners only membership in exclude
                // skips a glyph.
                return false;
            }

            #endregion

            #region Support Routines

            /// <summary>
            /// Fills the glyph bounds with white and gives them a black border. It then writes the
            /// exception message and stack trace inset by 2 pixels and disposes the font
            /// afterwards.
            /// </summary>
            private static void DumpStack(Graphics graphics, Rectangle bounds, Exception ex)
            {
                using (var font = new Font(FontFamily.GenericSansSerif.Name, 8))
                {
                    graphics.FillRectangle(Brushes.White, bounds);
                    ControlPaint.DrawBorder(graphics, bounds, Color.Black, ButtonBorderStyle.Solid);
                    RectangleF rect = bounds;
                    rect.Inflate(-2, -2);
                    var message = ex.Message + "\r\n" + ex.StackTrace;
                    graphics.DrawString(message, font, Brushes.Black, rect);
                }
            }

            #endregion

            public SmartPanelBehaviorService BehaviorService => _behaviorService;

            public void UpdateAdornerInternal()
			{
                // In WinForms OnSizeChanged also runs OnResize, so this repaints the window
                // without an actual size change.
                OnSizeChanged(new EventArgs());
            }
		}
		#endregion
	}
}
