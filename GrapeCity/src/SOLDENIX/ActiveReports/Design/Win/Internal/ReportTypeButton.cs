/*
 * Draws one report type as a focusable tile with an image, a bold caption and a description,
 * backed by a ReportTypeButtonViewModel. Clicking, tabbing to or focusing the tile runs the view
 * model's Select command, and a double click also runs Next. A binding on the model's Selected
 * value focuses the tile and repaints it, and OnPaintBackground draws a border only while Selected
 * is true. Child controls forward clicks and mouse enter and leave events to the tile, so hover
 * coloring and selection work anywhere on the surface.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
  /// <summary>
  /// ReportTypeButton represents report type button
  /// </summary>
  /// <seealso cref="Control" />
  internal class ReportTypeButton : Control
  {
    private readonly ReportTypeButtonViewModel _viewModel;
    private readonly ControlFactory _ui;
    private PictureBox _pictureBox;
    private Label _titleLabel;
    private Label _descriptionLabel;
    /// <summary>
    /// Kept so ClearBindings can dispose the bindings on rebind and on Dispose.
    /// </summary>
    private List<IDisposable> bindings = new List<IDisposable>();

    private Color _focusBorderColor = SystemColors.ControlDark;
    private Color _hoverColor = SystemColors.Control;

    /// <summary>
    /// Initializes a new instance of the <see cref="ReportTypeButton"/> class.
    /// </summary>
    /// <param name="viewModel">The view model.</param>
    /// <param name="platformUi">The platform specific UI.</param>
    internal ReportTypeButton(ReportTypeButtonViewModel viewModel, ControlFactory platformUi)
    {
      _ui = platformUi;
      _viewModel = viewModel;
      AccessibleName = _viewModel.ReportType.ToString();
      InitializeComponent();

      BindToModel();
    }



    /// <summary>
    /// The picture spans all four rows, and the two 50% rows around the auto-sized caption and
    /// description rows center the text vertically. Handlers are attached to the layout and its
    /// direct children so that clicks on them still reach the tile.
    /// </summary>
    private void InitializeComponent()
    {
      SuspendLayout();

      Margin = new Padding(3);
      DoubleBuffered = true;

      SetStyle(ControlStyles.Selectable, true);
      TabStop = true;

      _pictureBox = new PictureBox();
      _pictureBox.Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Bottom;
      _pictureBox.Margin = new Padding(7);
      _pictureBox.Size = new Size(34, 39);
      _pictureBox.MaximumSize = new Size(34, 39);
      _pictureBox.SizeMode = PictureBoxSizeMode.CenterImage;
      _pictureBox.Image = _viewModel.Image;

      var layout = new TableLayoutPanel()
      {
        Dock = DockStyle.Fill,
        RowStyles =
              {
          new RowStyle(SizeType.Percent, 50f),
          new RowStyle(SizeType.AutoSize),
          new RowStyle(SizeType.AutoSize),
          new RowStyle(SizeType.Percent, 50f)
        },
        Margin = Padding.Empty,
        Padding = Padding.Empty,
        ColumnStyles =
              {
          new ColumnStyle(SizeType.AutoSize),
          new ColumnStyle(SizeType.Percent, 100f)
        },
        BackColor = Color.Transparent
      };

      _titleLabel = ControlFactory.Label(_viewModel.Caption, (a) => { a.Font = new Font(ControlFactory.TextFont, FontStyle.Bold); a.Dock = DockStyle.Fill; a.AutoEllipsis = true; a.TabStop = false; });
      _descriptionLabel = ControlFactory.Label(_viewModel.Description, (a) => { a.Dock = DockStyle.Fill; a.AutoEllipsis = true; a.TabStop = false; });

      layout.Controls.Add(_pictureBox, 0, 0);
      layout.SetRowSpan(_pictureBox, 4);

      layout.Controls.Add(_titleLabel, 1, 1);
      layout.Controls.Add(_descriptionLabel, 1, 2);

      Controls.Add(layout);

      // descent's event handlers
      SetChildrenHandlers(layout);
      foreach (Control item in layout.Controls)
      {
        SetChildrenHandlers(item);
      }

      ResumeLayout(true);
    }

    /// <summary>
    /// Arrow keys and Tab only trigger a repaint here. The result still comes from the base class,
    /// so these keys are not claimed as input.
    /// </summary>
    protected override bool IsInputKey(Keys keyData)
    {
      if (TabStop)
      {
        switch (keyData)
        {
          case Keys.Right:
          case Keys.Tab:
          case Keys.Left:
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
    /// The border reflects the model's selection, not keyboard focus.
    /// </summary>
    protected override void OnPaintBackground(PaintEventArgs e)
    {
      base.OnPaintBackground(e);
      if (_viewModel.Selected)
      {
        using (var dashedPen = new Pen(_focusBorderColor, 2f) { DashStyle = DashStyle.Solid })
        {
          e.Graphics.DrawRectangle(dashedPen, this.ClientRectangle);
        }
      }
    }

    private void SetChildrenHandlers(Control control)
    {
      control.Click += ChildOnClick;
      // Forwarding to this control's overrides applies the hover color while the pointer is over a
      // child.
      control.MouseEnter += (a, b) => OnMouseEnter(b);
      control.MouseLeave += (a, b) => OnMouseLeave(b);
      control.DoubleClick += ChildOnDoubleClick;
    }

    /// <summary>
    /// Binds controls to declared properties in view model.
    /// </summary>
    public void BindToModel()
    {
      ClearBindings();

      bindings.AddRange(new IDisposable[] {
        this.Bind(_viewModel, m => m.Selected, (c, state) =>
        {
          if (_viewModel.Selected)
          {
            // A newly selected tile takes focus. Refresh runs either way, so a tile that loses
            // selection also loses its border.
            c.Focus();
            c.Select();
          }
          c.Refresh();
        })
      });
    }

    private void ClearBindings()
    {
      // Null entries are skipped.
      bindings.ForEach(a => { if (a != null) a.Dispose(); });
      bindings.Clear();
    }

    /// <summary>
    /// Activates the control and selects the report type in the view model.
    /// </summary>
    /// <param name="directed">true to specify the direction of the control to select.</param>
    /// <param name="forward">true to move forward in the tab order.</param>
    protected override void Select(bool directed, bool forward)
    {
      base.Select(directed, forward);
      // Selecting the tile through keyboard navigation also selects its report type in the model.
      _viewModel.Select.Execute(null);
      Invalidate();
    }

    private void ChildOnClick(object sender, EventArgs e)
    {
      _viewModel.Select.Execute(null);
      Invalidate();
    }

    private void ChildOnDoubleClick(object sender, EventArgs e)
    {
      _viewModel.Select.Execute(null);
      // A double click selects the report type and then advances with Next.
      _viewModel.Next.Execute(null);
      Invalidate();
    }

    protected override void OnMouseEnter(EventArgs e)
    {
      BackColor = _hoverColor;
      base.OnMouseEnter(e);
    }

    protected override void OnMouseLeave(EventArgs e)
    {
      BackColor = _ui.Colors.Window;
      base.OnMouseLeave(e);
    }

    protected override void OnGotFocus(EventArgs e)
    {
      Refresh();
      base.OnGotFocus(e);
    }

    protected override void OnLostFocus(EventArgs e)
    {
      Refresh();
      base.OnLostFocus(e);
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && _viewModel.Image != null)
      {
        // The tile disposes the view model's image when it is disposed.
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
