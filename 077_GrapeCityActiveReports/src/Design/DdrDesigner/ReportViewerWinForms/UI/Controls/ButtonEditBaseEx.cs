/*
 * Provides an abstract edit control with a drop button drawn beside its content area. The button
 * and content rectangles both come from ControlRendering using Flat, the DPI-scaled ButtonWidth
 * and ButtonAlign, so a change to any of these needs a repaint to show. The mouse handlers keep a
 * pressed flag that OnPaint passes to ControlRendering.DrawButton.
 */
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Win.Theming;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls
{
  internal abstract class ButtonEditBaseEx : EditBaseEx
  {
    /// <summary>
    /// True only while a left press that started over the button rectangle has not yet been
    /// released.
    /// </summary>
    private bool _isPressed;
    private ButtonAlign _buttonAlign;
    private int _buttonWidthAt96Dpi = 16;

    protected ButtonEditBaseEx(System.IServiceProvider serviceProvider, IThemeManager themeManager = null)
      : base(serviceProvider, themeManager)
    {
      _buttonAlign = ButtonAlign.Right;
    }

    public Rectangle GetButtonRect(Rectangle rect)
    {
      return ControlRendering.GetButtonRect(rect, Flat, ButtonWidth, ButtonAlign);
    }

    /// <summary>
    /// One pixel smaller than the client area in each dimension. For example, a 100x20 client gives
    /// 0,0,99,19, so outlines drawn along its Right and Bottom edges stay inside the control.
    /// </summary>
    protected Rectangle GetPaintRect()
    {
      return new Rectangle(0, 0, ClientRectangle.Width - 1, ClientRectangle.Height - 1);
    }

    protected override Rectangle GetContentRect()
    {
      return ControlRendering.GetContentRect(GetPaintRect(), Flat, ButtonWidth, ButtonAlign);
    }

    /// <summary>
    /// Cursor.Position is in screen coordinates, so it is converted to client coordinates before it
    /// is tested against the button rectangle.
    /// </summary>
    protected bool IsMouseOverButton => GetButtonRect(ClientRectangle).Contains(PointToClient(Cursor.Position));

    #region Properties

    public virtual ButtonAlign ButtonAlign
    {
      get { return _buttonAlign; }
      set
      {
        _buttonAlign = value;
        // GetContentRect depends on which side the button is on, so SetPosTextBox runs before the
        // repaint.
        SetPosTextBox();
        Invalidate();
      }
    }

    public virtual int ButtonWidth => ControlRendering.ScaleToCurrentDpiX(_buttonWidthAt96Dpi);

    #endregion Properties 

    #region Methods

    protected override void OnPaint(PaintEventArgs pe)
    {
      base.OnPaint(pe);
      Graphics g = pe.Graphics;
      Rectangle buttonRect = GetButtonRect(ClientRectangle);
      // Drawn after the base paint so the button sits on top. The control-wide highlight follows
      // focus or hover, while IsMouseOverButton supplies the button's own hot state.
      ControlRendering.DrawButton(g, buttonRect, null, _isPressed, Focused || IsMouseOver, IsMouseOverButton, Enabled, Flat, ControlRendering.Colors);
    }

    protected override void OnMouseDown(MouseEventArgs e)
    {
      base.OnMouseDown(e);
      if ((e.Button & MouseButtons.Left) > 0)
      {
        // A press that starts over the text area leaves the flag false, so the button looks
        // pressed only when the click lands on it.
        _isPressed = IsMouseOverButton;
        Focus();
        Invalidate();
      }
    }

    protected override void OnMouseUp(MouseEventArgs e)
    {
      base.OnMouseUp(e);
      if ((e.Button & MouseButtons.Left) > 0)
      {
        _isPressed = false;
        Invalidate();
      }
    }

    protected override void OnMouseMove(MouseEventArgs e)
    {
      base.OnMouseMove(e);
      // Only flat style repaints on every move, which keeps the button's hover look in step with
      // the pointer.
      if (Flat)
      {
        Invalidate();
      }
    }
    #endregion Methods
  }
}
