/*
 * Shows one data region option as a focusable button that wraps a clickable panel with the
 * option's caption, description, image and an optional hint. Clicks, double-clicks and hover on
 * the panel's children are routed back to this control. It then runs the option's Select command,
 * plus Next on double-click, and repaints. A binding on the model's Selected flag moves focus here
 * and makes the background paint a 2-pixel border while the option is selected. Disposing the
 * button also disposes the model's image and the bindings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Common.Internal;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
internal class DataRegionButton : Control
{
    private readonly DesignControlFactory _ui;
    private readonly Color _focusBorderColor = SystemColors.ControlDark;
    private readonly Color _hoverColor = SystemColors.Control;
    private readonly List<IDisposable> bindings = new List<IDisposable>();

    private readonly DataRegionOption _viewModel;

    internal DataRegionButton(DataRegionOption viewModel, DesignControlFactory ui,bool optionEnabled)
    {
        this.SetAutoSizeMode(AutoSizeMode.GrowAndShrink);

        _ui = ui;
        _viewModel = viewModel;
        AccessibleName = _viewModel.DataRegionType.ToString();
        InitializeComponent(optionEnabled);
        BindToModel();
    }

    public override bool AutoSize
    {
        get { return base.AutoSize; }
        set { base.AutoSize = value; }
    }

    /// <summary>
    /// The hint is passed only when the option is disabled. Each direct child is enabled only if
    /// this button is enabled and either the option is enabled or the child is a LinkLabel, so
    /// links stay usable on a disabled option. Handlers are hooked on the panel and its direct
    /// children only, not on deeper controls.
    /// </summary>
    private void InitializeComponent(bool optionEnabled)
    {
        SuspendLayout();
        Margin = new Padding(3);

        DoubleBuffered = true;
        SetStyle(ControlStyles.Selectable, true);
        TabStop = true;

        var panel = DesignControlFactory.WideClickablePanelWithIcon(
            _viewModel.Caption, _viewModel.Description, _viewModel.Image,
            optionEnabled ? null : _viewModel.Hint);
        Controls.Add(panel);

        SetChildrenHandlers(panel);

        foreach (Control item in panel.Controls)
        {
            SetChildrenHandlers(item);
            item.Enabled = Enabled && (item is LinkLabel || optionEnabled);
        }
        ResumeLayout(true);
    }

    /// <summary>
    /// Navigation keys trigger a repaint so the focus look redraws, but whether the key counts as
    /// input is still left to the base class.
    /// </summary>
    protected override bool IsInputKey(Keys keyData)
    {
        if (TabStop)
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
    /// The border follows the model's Selected flag, not keyboard focus.
    /// </summary>
    protected override void OnPaintBackground(PaintEventArgs e)
    {
        base.OnPaintBackground(e);
        if (_viewModel.Selected)
        {
            using (var pen = new Pen(_focusBorderColor, 2) { DashStyle = DashStyle.Solid })
            {
                e.Graphics.DrawRectangle(pen, ClientRectangle);
            }
        }
    }

    /// <summary>
    /// Forwarding a child's mouse enter and leave to this control makes hovering anywhere over the
    /// panel highlight the whole button.
    /// </summary>
    private void SetChildrenHandlers(Control child)
    {
        child.Click += ChildOnClick;
        child.MouseEnter += (_, e) => OnMouseEnter(e);
        child.MouseLeave += (_, e) => OnMouseLeave(e);
        child.DoubleClick += ChildOnDoubleClick;
        if (child is LinkLabel label1)
            label1.LinkClicked += Link_LinkClicked;
    }

    /// <summary>
    /// Starts the link's LinkData string through the shell; any exception from the launch is caught
    /// and ignored.
    /// </summary>
    private void Link_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
    {
        try
        {
            Process.Start(new ProcessStartInfo
            {
                FileName = e.Link.LinkData as string,
                UseShellExecute = true
            });
        }
        catch
        {
        }
    }

    /// <summary>
    /// When Selected becomes true, the button takes focus and is selected. Select() goes through
    /// the override below, which runs the model's Select command when that command can execute.
    /// Refresh repaints the border in either case.
    /// </summary>
    public void BindToModel()
    {
        ClearBindings();
        bindings.AddRange(new SingleControlEnumerable<IDisposable>(
            this.Bind(_viewModel, m => m.Selected, (rbtn, st) =>
            {
                if (_viewModel.Selected)
                {
                    rbtn.Focus();
                    rbtn.Select();
                }
                rbtn.Refresh();
            })
        ));
    }

    private void ClearBindings()
    {
        bindings.ForEach(binding => binding?.Dispose());
        bindings.Clear();
    }

    /// <summary>
    /// Tab or programmatic selection is refused when the Select command cannot execute, so focus
    /// does not land on an option that cannot be chosen.
    /// </summary>
    protected override void Select(bool directed, bool forward)
    {
        if (!_viewModel.Select.CanExecute(null))
            return;
        base.Select(directed, forward);
        _viewModel.Select.Execute(null);
        Invalidate();
    }

    private void ChildOnClick(object sender, EventArgs e)
    {
        if (!_viewModel.Select.CanExecute(null))
            return;
        _viewModel.Select.Execute(null);
        Invalidate();
    }

    private void ChildOnDoubleClick(object sender, EventArgs e)
    {
        if (!_viewModel.Select.CanExecute(null))
            return;
        _viewModel.Select.Execute(null);
        _viewModel.Next?.Execute(null);
        Invalidate();
    }

    /// <summary>
    /// Hover coloring is skipped, and the base event is not raised, when either this control or its
    /// model is disabled.
    /// </summary>
    protected override void OnMouseEnter(EventArgs e)
    {
        if (!Enabled || !_viewModel.Enabled)
            return;
        BackColor = _hoverColor;
        base.OnMouseEnter(e);
    }

    protected override void OnMouseLeave(EventArgs e)
    {
        if (!Enabled || !_viewModel.Enabled)
            return;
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

    /// <summary>
    /// The button owns the model's image and disposes it together with its bindings.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && _viewModel.Image != null)
            _viewModel.Image.Dispose();
        if (disposing)
            ClearBindings();
        base.Dispose(disposing);
    }

    /// <summary>
    /// Width is whatever is proposed, and height is the tallest child's preferred height; for
    /// example, children preferring 40 and 56 give 56. With no children, the base size is used.
    /// </summary>
    public override Size GetPreferredSize(Size proposedSize)
    {
        var controls = Controls.OfType<Control>();
        return controls.Any()
            ? new Size(proposedSize.Width, controls.Max(c => c.GetPreferredSize(proposedSize).Height))
            : base.GetPreferredSize(proposedSize);
    }
}
}
