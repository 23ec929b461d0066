/*
 * Hosts a panel for editing one interactive filter view model, with a title, a mode switch, two
 * editors and Apply/Cancel buttons. Assigning Filter drops the previous model's subscriptions,
 * binds the buttons to the model's commands and passes its by-value and by-condition parts to the
 * two editors. The radio buttons and the model's CurrentUiMode update each other: a user click
 * writes the mode, a mode change checks the radios, and UpdateFilterModeUI shows the matching
 * editor. GetElements gathers colorable elements for theming.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.ActiveReports.Viewer.Common.ViewModel.Interactivity;
using GrapeCity.ActiveReports.Viewer.Win.Controls;
using GrapeCity.ActiveReports.Viewer.Win.Globalization;
using GrapeCity.ActiveReports.Viewer.Win.Theming;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.Viewer.Common.ViewModel.Interactivity;
using Color = System.Drawing.Color;
using Point = System.Drawing.Point;
using Size = System.Drawing.Size;

namespace GrapeCity.ActiveReports.Viewer.Win.Views
{
    internal sealed class InteractiveFilterView : UserControl, IColorableControl
    {
        private InteractiveFilterViewModel _filter;
        private IContainer components;
        private Panel panelFilterContent;
        private ByValueFilterView byValueView;
        private ByConditionFilterView byConditionView;
        private Panel panelFilterMode;
        private RadioButton rbByCondition;
        private RadioButton rbByValue;
        private Label lblFilterTitle;
        private TableLayoutPanel panelButtons;
        private ModernUIButton btnApply;
        private ModernUIButton btnCancel;
        /// <summary>
        /// Collects the subscriptions made in BindFilter; UnbindFilter disposes it and installs a
        /// new, empty collection, so each binding starts fresh.
        /// </summary>
        private DisposablesCollection _listeners = new DisposablesCollection();
        /// <summary>
        /// Starts as Light, matching the designer's button padding of (2,5,2,5), so SetMode(Light)
        /// on a new instance changes nothing.
        /// </summary>
        private UITheme _mode = UITheme.Light;

        public InteractiveFilterView()
        {
            InitializeComponent();
            LocalizeComponent();
        }

        public InteractiveFilterViewModel Filter
        {
            get => _filter;
            set
            {
                // Reassigning the same model returns early rather than tearing down and
                // re-creating its subscriptions.
                if (_filter == value)
                {
                    return;
                }

                UnbindFilter();
                _filter = value;
                BindFilter();
            }
        }

        public void SetMode(UITheme mode)
        {
            if (_mode == mode)
            {
                return;
            }

            _mode = mode;
            SuspendLayout();
            btnApply.SetMode(mode);
            btnCancel.SetMode(mode);
            // Non-Light themes widen the horizontal padding from 2 to 4 pixels per side.
            panelButtons.Padding = _mode == UITheme.Light ? new Padding(2, 5, 2, 5) : new Padding(4, 5, 4, 5);
            ResumeLayout(false);
        }

        private void LocalizeComponent()
        {
            btnApply.Text = ViewerStrings.InteractivityPaneView_btnApplyText;
            btnCancel.Text = ViewerStrings.InteractivityPaneView_btnCancelText;
            lblFilterTitle.Text = ViewerStrings.InteractivityPaneView_lblFilterTitleText;
            rbByValue.Text = ViewerStrings.InteractivityPaneView_rbByValueText;
            rbByCondition.Text = ViewerStrings.InteractivityPaneView_rbByConditionText;
        }

        public IEnumerable<ColorableElement> GetElements()
        {
            // Combines this control's own background and text elements with those of the buttons,
            // both editors and the three panels.
            return new[]
                {
                    new ColorableElement { ControlType = ControlType.Panel, ElementType = ElementType.Background, ApplyColor = color => BackColor = color },
                    new ColorableElement { ControlType = ControlType.Panel, ElementType = ElementType.Text, ApplyColor = color => ForeColor = color }
                }
                .Concat(btnApply.GetComponentElements())
                .Concat(btnCancel.GetComponentElements())
                .Concat(byValueView.GetElements())
                .Concat(byConditionView.GetElements())
                .Concat(panelFilterMode.GetComponentElements())
                .Concat(panelFilterContent.GetComponentElements())
                .Concat(panelButtons.GetComponentElements());
        }

        public IEnumerable<IColorableControl> GetChildControls()
        {
            // Returns no children, since GetElements already includes the editors' elements
            // directly.
            return Enumerable.Empty<IColorableControl>();
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Action<IColorableControl> ReApplyColors { get; set; }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                components?.Dispose();
                // Releases the model subscriptions so the model no longer calls into a disposed
                // control.
                UnbindFilter();
            }

            base.Dispose(disposing);
        }

        private void UnbindFilter()
        {
            _listeners.Dispose();
            _listeners = new DisposablesCollection();
        }

        private void BindFilter()
        {
            if (_filter != null)
            {
                Enabled = true;
                lblFilterTitle.Text = _filter.DisplayName;

                _listeners.Add(btnApply.Bind(_filter.ApplyCommand));
                _listeners.Add(btnCancel.Bind(_filter.CancelCommand));

                byValueView.Filter = _filter.ByValue;
                byConditionView.Filter = _filter.ByCondition;

                panelFilterMode.Visible = _filter.ShowModeSwitchVisible;

                // Each mode change checks exactly one radio and refreshes visibility. The
                // resulting CheckedChanged events reach OnFilterModeRadioChanged, which writes
                // back the same mode.
                _listeners.Add(_filter.Bind(f => f.CurrentUiMode, this, (c, mode) =>
                {
                    rbByValue.Checked = mode == FilterUiMode.ByValue;
                    rbByCondition.Checked = mode == FilterUiMode.ByCondition;
                    UpdateFilterModeUI();
                }));
            }
            else
            {
                // With no model, the whole control is disabled and the default title is restored.
                Enabled = false;
                lblFilterTitle.Text = ViewerStrings.InteractivityPaneView_lblFilterTitleText;
                byValueView.Filter = null;
                byConditionView.Filter = null;
            }

            // Runs in both branches so editor visibility follows the radios even when no model is
            // set.
            UpdateFilterModeUI();
        }

        private void OnFilterModeRadioChanged(object sender, EventArgs e)
        {
            if (_filter == null)
            {
                return;
            }

            // A switch raises CheckedChanged twice, once on the unchecked radio and once on the
            // newly checked one. Testing Checked skips the unchecking event, so the mode is
            // written once.
            if (sender == rbByValue && rbByValue.Checked)
            {
                _filter.CurrentUiMode = FilterUiMode.ByValue;
            }
            else if (sender == rbByCondition && rbByCondition.Checked)
            {
                _filter.CurrentUiMode = FilterUiMode.ByCondition;
            }
        }

        private void UpdateFilterModeUI()
        {
            // Visibility follows the radio rather than the model, so exactly one editor is shown
            // even without a filter.
            bool showValue = rbByValue.Checked;
            byValueView.Visible = showValue;
            byConditionView.Visible = !showValue;
        }

        /// <summary>
        /// Builds the layout. WinForms docks controls in reverse of the order they were added, so
        /// the title docks to the top first. The mode panel docks under it, the buttons dock to the
        /// bottom, and the content panel fills what remains.
        /// </summary>
        private void InitializeComponent()
        {
            panelFilterContent = new Panel();
            byValueView = new ByValueFilterView();
            byConditionView = new ByConditionFilterView();
            panelFilterMode = new Panel();
            rbByCondition = new RadioButton();
            rbByValue = new RadioButton();
            lblFilterTitle = new Label();
            panelButtons = new TableLayoutPanel();
            btnApply = new ModernUIButton();
            btnCancel = new ModernUIButton();
            panelFilterContent.SuspendLayout();
            panelFilterMode.SuspendLayout();
            panelButtons.SuspendLayout();
            SuspendLayout();
            //
            // panelFilterContent
            //
            panelFilterContent.Controls.Add(byValueView);
            panelFilterContent.Controls.Add(byConditionView);
            panelFilterContent.Dock = DockStyle.Fill;
            panelFilterContent.Location = new Point(0, 73);
            panelFilterContent.Margin = new Padding(4, 5, 4, 5);
            panelFilterContent.Name = "panelFilterContent";
            panelFilterContent.Size = new Size(375, 204);
            panelFilterContent.TabIndex = 2;
            //
            // byValueView
            //
            byValueView.Dock = DockStyle.Fill;
            byValueView.Filter = null;
            byValueView.Location = new Point(0, 0);
            byValueView.Margin = new Padding(6, 8, 6, 8);
            byValueView.Name = "byValueView";
            byValueView.ReApplyColors = null;
            byValueView.Size = new Size(375, 204);
            byValueView.TabIndex = 0;
            //
            // byConditionView
            //
            byConditionView.Dock = DockStyle.Fill;
            byConditionView.Filter = null;
            byConditionView.Location = new Point(0, 0);
            byConditionView.Margin = new Padding(6, 8, 6, 8);
            byConditionView.Name = "byConditionView";
            byConditionView.Padding = new Padding(3, 8, 3, 8);
            byConditionView.ReApplyColors = null;
            byConditionView.Size = new Size(375, 204);
            byConditionView.TabIndex = 1;
            byConditionView.Visible = false;
            //
            // panelFilterMode
            //
            panelFilterMode.Controls.Add(rbByCondition);
            panelFilterMode.Controls.Add(rbByValue);
            panelFilterMode.Dock = DockStyle.Top;
            panelFilterMode.Location = new Point(0, 30);
            panelFilterMode.Margin = new Padding(4, 5, 4, 5);
            panelFilterMode.Name = "panelFilterMode";
            panelFilterMode.Padding = new Padding(4, 5, 4, 5);
            panelFilterMode.Size = new Size(375, 43);
            panelFilterMode.TabIndex = 1;
            //
            // rbByCondition
            //
            rbByCondition.AutoSize = true;
            rbByCondition.Location = new Point(128, 8);
            rbByCondition.Margin = new Padding(4, 5, 4, 5);
            rbByCondition.Name = "rbByCondition";
            rbByCondition.Size = new Size(123, 24);
            rbByCondition.TabIndex = 1;
            rbByCondition.Text = "By Condition";
            rbByCondition.UseVisualStyleBackColor = true;
            rbByCondition.CheckedChanged += OnFilterModeRadioChanged;
            //
            // rbByValue
            //
            rbByValue.AutoSize = true;
            rbByValue.Checked = true;
            rbByValue.Location = new Point(9, 8);
            rbByValue.Margin = new Padding(4, 5, 4, 5);
            rbByValue.Name = "rbByValue";
            rbByValue.Size = new Size(97, 24);
            rbByValue.TabIndex = 0;
            rbByValue.TabStop = true;
            rbByValue.Text = "By Value";
            rbByValue.UseVisualStyleBackColor = true;
            rbByValue.CheckedChanged += OnFilterModeRadioChanged;
            //
            // lblFilterTitle
            //
            lblFilterTitle.AutoSize = true;
            lblFilterTitle.Dock = DockStyle.Top;
            lblFilterTitle.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Bold, GraphicsUnit.Point, 0);
            lblFilterTitle.Location = new Point(0, 0);
            lblFilterTitle.Margin = new Padding(4, 0, 4, 0);
            lblFilterTitle.Name = "lblFilterTitle";
            lblFilterTitle.Padding = new Padding(4, 5, 4, 5);
            lblFilterTitle.Size = new Size(61, 30);
            lblFilterTitle.TabIndex = 0;
            lblFilterTitle.Text = "Filter";
            //
            // panelButtons
            //
            panelButtons.AutoSize = true;
            panelButtons.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
            panelButtons.ColumnStyles.Add(new ColumnStyle());
            panelButtons.ColumnStyles.Add(new ColumnStyle());
            panelButtons.Controls.Add(btnApply, 2, 0);
            panelButtons.Controls.Add(btnCancel, 1, 0);
            panelButtons.Dock = DockStyle.Bottom;
            panelButtons.Location = new Point(0, 277);
            panelButtons.Margin = new Padding(4, 5, 4, 5);
            panelButtons.Name = "panelButtons";
            panelButtons.Padding = new Padding(2, 5, 2, 5);
            panelButtons.Size = new Size(375, 55);
            panelButtons.TabIndex = 3;
            //
            // btnApply
            //
            btnApply.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            btnApply.BackColor = Color.FromArgb(32, 95, 120);
            btnApply.FlatStyle = FlatStyle.Flat;
            btnApply.ForeColor = Color.White;
            btnApply.Location = new Point(277, 10);
            btnApply.Margin = new Padding(4, 5, 4, 5);
            btnApply.Name = "btnApply";
            btnApply.Size = new Size(90, 35);
            btnApply.TabIndex = 1;
            btnApply.Text = "Apply";
            btnApply.UseVisualStyleBackColor = true;
            //
            // btnCancel
            //
            btnCancel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            btnCancel.BackColor = Color.FromArgb(32, 95, 120);
            btnCancel.FlatStyle = FlatStyle.Flat;
            btnCancel.ForeColor = Color.White;
            btnCancel.Location = new Point(179, 10);
            btnCancel.Margin = new Padding(4, 5, 4, 5);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size(90, 35);
            btnCancel.TabIndex = 0;
            btnCancel.Text = "Cancel";
            btnCancel.UseVisualStyleBackColor = true;
            //
            // InteractiveFilterView
            //
            AutoScaleDimensions = new SizeF(9f, 20f);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(panelFilterContent);
            Controls.Add(panelButtons);
            Controls.Add(panelFilterMode);
            Controls.Add(lblFilterTitle);
            Margin = new Padding(4, 5, 4, 5);
            Name = "InteractiveFilterView";
            Size = new Size(375, 332);
            panelFilterContent.ResumeLayout(false);
            panelFilterMode.ResumeLayout(false);
            panelFilterMode.PerformLayout();
            panelButtons.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
