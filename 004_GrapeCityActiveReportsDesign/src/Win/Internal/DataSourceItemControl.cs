/*
 * Shows one data source as a focusable, clickable tile whose selection state lives in a
 * DataSourceItemViewModel. Clicks, double clicks and keyboard selection run the view model's
 * Select command, and a double click then also runs Next. A binding on the view model's Selected
 * property moves focus to the tile and repaints it, and painting draws a focus border only while
 * Selected is true. Hovering swaps the background between HoverColor and the factory's window
 * colour. On disposal the tile releases its binding and also disposes the view model's Image.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Common.Internal;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
  internal partial class DataSourceItemControl : ContainerControl
  {
    internal DataSourceItemControl(DataSourceItemViewModel viewModel, ControlFactory ui)
    {
      // The list must exist before BindToModel runs, because BindToModel first disposes and clears
      // whatever the list holds.
      bindings = new List<IDisposable>();

      FocusBorderColor = SystemColors.ControlDark;
      HoverColor = SystemColors.Control;
      _ui = ui;
      _viewModel = viewModel;

      AccessibleName = _viewModel.DataSource.ToString();
      InitializeComponent();
      BindToModel();
    }

    /// <summary>
    /// These icon handlers re-raise their event on the tile itself, so the tile's overrides run in
    /// the same way for the icon as for the tile.
    /// </summary>
    private void _iconBox_DoubleClick(object? sender, EventArgs e)
    {
      OnDoubleClick(e);
    }
    private void _iconBox_MouseEnter(object? sender, EventArgs e)
    {
      OnMouseEnter(e);
    }

    private void _iconBox_Click(object? sender, EventArgs e)
    {
      OnClick(e);
    }

    private void _iconBox_GotFocus(object? sender, EventArgs e)
    {
      OnGotFocus(e);
    }

    private void _iconBox_MouseLeave(object? sender, EventArgs e)
    {
      OnMouseLeave(e);
    }

    private void _iconBox_MouseHover(object? sender, EventArgs e)
    {
      OnMouseHover(e);
    }

    /// <summary>
    /// Tab and arrow keys only trigger a repaint so the focus border keeps up with keyboard
    /// navigation; the base class still decides whether the key counts as input.
    /// </summary>
    protected override bool IsInputKey(Keys keyData)
    {
      if (TabStop)
      {
        switch (keyData)
        {
          case Keys.Tab:
          case Keys.Left:
          case Keys.Right:
          case Keys.Up:
          case Keys.Down:
            Invalidate();
            break;
        }
      }

      return base.IsInputKey(keyData);
    }

    protected override void OnEnter(EventArgs e)
    {
      Invalidate();
      base.OnEnter(e);
    }

    protected override void OnLeave(EventArgs e)
    {
      Invalidate();
      base.OnLeave(e);
    }

    /// <summary>
    /// The 2-pixel pen is centred on the client rectangle's edge, so only about its inner half
    /// shows on the tile.
    /// </summary>
    private void DrawBorder(Graphics graphics)
    {
      using (var bPen = new Pen(FocusBorderColor, 2)
      {
        DashStyle = System.Drawing.Drawing2D.DashStyle.Solid
      })
        graphics.DrawRectangle(bPen, ClientRectangle);
    }

    protected override void OnPaintBackground(PaintEventArgs e)
    {
      base.OnPaintBackground(e);

      if (_viewModel.Selected)
      {
        DrawBorder(e.Graphics);
      }
    }

    public Color FocusBorderColor { get; }

    public Color HoverColor { get; }

    #region Binding

    /// <summary>
    /// Clearing first lets this be called again without stacking a second subscription on Selected.
    /// </summary>
    public void BindToModel()
    {
      ClearBindings();
      bindings.AddRange(new[]
      {
        this.Bind(_viewModel, m => m.Selected, (DataSourceItemControl self, bool v) =>
        {
          // The callback reads the view model's Selected rather than the value passed in, then
          // always refreshes so the border is drawn or erased right away.
          if (_viewModel.Selected)
          {
            self.Focus();
            self.Select();
          }
          self.Refresh();
        })
      });
    }

    private void ClearBindings()
    {
      bindings.ForEach(d => d?.Dispose());
      bindings.Clear();
    }
    #endregion

    protected override void OnClick(EventArgs e)
    {
      base.OnClick(e);
      _viewModel.Select.Execute(null);
      Invalidate();
    }

    /// <summary>
    /// Tab or arrow navigation reaches the tile through this override, so keyboard selection also
    /// marks the view model as selected.
    /// </summary>
    protected override void Select(bool directed, bool forward)
    {
      base.Select(directed, forward);
      _viewModel.Select.Execute(null);
      Invalidate();
    }

    protected override void OnMouseHover(EventArgs e)
    {
      Invalidate();
      base.OnMouseHover(e);
    }

    protected override void OnMouseEnter(EventArgs e)
    {
      BackColor = HoverColor;
      base.OnMouseEnter(e);
    }

    protected override void OnMouseLeave(EventArgs e)
    {
      BackColor = _ui.Colors.Window;
      base.OnMouseLeave(e);
    }

    protected override void OnGotFocus(EventArgs e)
    {
      base.Refresh();
      base.OnGotFocus(e);
    }

    protected override void OnDoubleClick(EventArgs e)
    {
      base.OnDoubleClick(e);
      // Select runs before Next, so Next acts on this tile's data source.
      _viewModel.Select.Execute(null);
      _viewModel.Next.Execute(null);
      Invalidate();
    }

    protected override void OnLostFocus(EventArgs e)
    {
      base.Refresh();
      base.OnLostFocus(e);
    }

    /// <summary>
    /// The tile disposes the view model's Image, so that image must not be used after the tile is
    /// disposed.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && _viewModel.Image != null)
      {
        _viewModel.Image.Dispose();
      }

      if (disposing)
      {
        ClearBindings();
      }

      base.Dispose(disposing);
    }
  }
}
