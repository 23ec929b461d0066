/*
 * Edits a report item's Visibility settings through VisibilityWrapper. The wrapper's Hidden and
 * ToggleItem setters write to the underlying Visibility and raise a component-changed notification
 * for the report item, but only when the value actually differs. The outer editor ties a toggle
 * checkbox to the toggle item editor, and clearing the checkbox empties the toggle item. The
 * nested options panel maps three radio buttons onto the Hidden expression: "False" means visible,
 * "True" means hidden, and any other text means a custom expression shown in an editable field. An
 * _isInitialized flag makes the handlers ignore events raised while controls are being built.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;

using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using DashboardResources = GrapeCity.ActiveReports.Design.Resources.Dashboard.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal sealed partial class VisibilityEditor2 : StackPanel
    {
        private sealed partial class VisibilityWrapper
        {
            public VisibilityWrapper(Visibility info, ReportItem item)
            {
                _realVisibility = info;
                _reportItem = item;
            }

            /// <summary>
            /// The change service is looked up from the report item's site on first use and cached
            /// once found; it stays null while the item has no site.
            /// </summary>
            private IComponentChangeService ComponentChangeService
            {
                get
                {
                    if (_componentChangeService == null)
                    {
                        if (_reportItem != null && _reportItem.Site != null)
                        {
                            _componentChangeService = (IComponentChangeService)_reportItem.Site.GetService(typeof(IComponentChangeService));
                        }
                    }
                    return _componentChangeService;
                }
            }

            [TypeConverter(typeof(BooleanExpressionInfoConverter))]
            public ExpressionInfo Hidden
            {
                get { return _realVisibility.Hidden; }
                set
                {
                    // Assigning an equal value raises no change notification.
                    if (_realVisibility.Hidden != value)
                    {
                        _realVisibility.Hidden = value;
                        ComponentChangeService.OnComponentChanged(_reportItem, null, null, null);
                    }
                }
            }

            [TypeConverter(typeof(ToggleItemConverter))]
            public string ToggleItem
            {
                get { return _realVisibility.ToggleItem; }
                set
                {
                    if (_realVisibility.ToggleItem != value)
                    {
                        _realVisibility.ToggleItem = value;
                        ComponentChangeService.OnComponentChanged(_reportItem, null, null, null);
                    }
                }
            }
        }

        public VisibilityEditor2(IServiceProvider provider, ReportItem item)
        {
            _serviceProvider = provider;
            _reportItem = item;
            // The wrapper must exist before UpdateUI, which reads the toggle item through it.
            _visibilityWrapper = new VisibilityWrapper(this._reportItem.Visibility, this._reportItem);

            InitializeComponent();
            UpdateUI();
        }

        private void UpdateUI()
        {
            // A null or empty ToggleItem counts as no toggle, so the checkbox is cleared and the
            // item editor disabled.
            bool hasToggleItem = !string.IsNullOrEmpty(_visibilityWrapper.ToggleItem);
            toggleVisibilityBox.Checked = toggleItemEditor.Enabled = hasToggleItem;
        }

        private void toggleVisibilityBox_CheckedChanged(object sender, EventArgs e)
        {
            if (!_isInitialized)
            {
                return;
            }

            toggleItemEditor.Enabled = toggleVisibilityBox.Checked;

            if (!toggleVisibilityBox.Checked)
            {
                // Unchecking writes an empty toggle item through the editor, removing the toggle
                // rather than just greying it out.
                toggleItemEditor.Value = string.Empty;
            }
        }

        private sealed partial class VisibilityOptionsPanel : StackPanel
        {
            public VisibilityOptionsPanel(IServiceProvider serviceProvider, VisibilityWrapper visibilityWrapper)
            {
                _serviceProvider = serviceProvider ?? throw new ArgumentNullException(nameof(serviceProvider));
                _visibilityWrapper = visibilityWrapper ?? throw new ArgumentNullException(nameof(visibilityWrapper));

                InitializeComponent();
                UpdateUI();
            }

            /// <summary>
            /// _isInitialized stays false while the buttons are created, so their handlers ignore
            /// any events raised here.
            /// </summary>
            private void InitializeComponent()
            {
                _isInitialized = false;

                using (new LayoutSuspender(this))
                {
                    visibilityLabel = new LabelEx(_serviceProvider);
                    visibilityLabel.Text = DashboardResources.InitialVisibilityCaption;
                    this.Controls.Add(visibilityLabel);

                    btnVisible = new RadioButtonEx(_serviceProvider);
                    btnVisible.Margin = LayoutHelpers.UpdateMarginByIndent(Padding.Empty, btnVisible.ControlInfo, 1);
                    btnVisible.Dock = DockStyle.Top;
                    btnVisible.Text = DashboardResources.InitialVisibilityVisibleLabel;
                    btnVisible.CheckedChanged += new EventHandler(btnVisible_CheckedChanged);
                    this.Controls.Add(btnVisible);

                    btnHidden = new RadioButtonEx(_serviceProvider);
                    btnHidden.Margin = LayoutHelpers.UpdateMarginByIndent(Padding.Empty, btnHidden.ControlInfo, 1);
                    btnHidden.Dock = DockStyle.Top;
                    btnHidden.Text = DashboardResources.InitialVisibilityHiddenLabel;
                    btnHidden.CheckedChanged += new EventHandler(btnHidden_CheckedChanged);
                    this.Controls.Add(btnHidden);

                    btnExpression = new RadioButtonEx(_serviceProvider);
                    btnExpression.Margin = LayoutHelpers.UpdateMarginByIndent(Padding.Empty, btnExpression.ControlInfo, 1);
                    btnExpression.Dock = DockStyle.Top;
                    btnExpression.Text = DashboardResources.InitialVisibilityExpressionLabel;
                    btnExpression.CheckedChanged += new EventHandler(btnExpression_CheckedChanged);
                    this.Controls.Add(btnExpression);

                    visibilityExpressionEditor = new PropertyEditor(_serviceProvider, null, _visibilityWrapper, "Hidden");
                    visibilityExpressionEditor.Margin = Padding.Empty;
                    this.Controls.Add(visibilityExpressionEditor);
                }

                _isInitialized = true;
            }

            private void UpdateUI()
            {
                // The comparisons ignore case, so an expression of "true" checks Hidden and
                // "FALSE" checks Visible. An expression such as a field reference matches neither
                // and falls through to the expression case below.
                btnHidden.Checked = string.Compare(_visibilityWrapper.Hidden.Expression, bool.TrueString, StringComparison.OrdinalIgnoreCase) == 0;
                btnVisible.Checked = string.Compare(_visibilityWrapper.Hidden.Expression, bool.FalseString, StringComparison.OrdinalIgnoreCase) == 0;

                // The expression button is checked exactly when neither fixed state matched, and
                // only then is the editor enabled and filled with the current expression.
                visibilityExpressionEditor.Enabled = btnExpression.Checked = !btnVisible.Checked && !btnHidden.Checked;
                if (btnExpression.Checked)
                {
                    visibilityExpressionEditor.Value = _visibilityWrapper.Hidden;
                }
            }

            private void btnVisible_CheckedChanged(object sender, EventArgs e)
            {
                if (!_isInitialized)
                {
                    return;
                }

                if (btnVisible.Checked)
                {
                    btnHidden.Checked = btnExpression.Checked = false;
                    visibilityExpressionEditor.Enabled = false;
                    // Choosing Visible stores the literal False expression in the wrapper and
                    // shows it in the disabled editor.
                    visibilityExpressionEditor.Value = _visibilityWrapper.Hidden = ExpressionInfo.FromString(bool.FalseString);
                }
            }

            private void btnHidden_CheckedChanged(object sender, EventArgs e)
            {
                if (!_isInitialized)
                {
                    return;
                }

                if (btnHidden.Checked)
                {
                    btnVisible.Checked = btnExpression.Checked = false;
                    visibilityExpressionEditor.Enabled = false;
                    // Choosing Hidden stores the literal True expression the same way.
                    visibilityExpressionEditor.Value = _visibilityWrapper.Hidden = ExpressionInfo.FromString(bool.TrueString);
                }
            }

            private void btnExpression_CheckedChanged(object sender, EventArgs e)
            {
                if (!_isInitialized)
                {
                    return;
                }

                visibilityExpressionEditor.Enabled = btnExpression.Checked;

                if (btnExpression.Checked)
                {
                    btnVisible.Checked = btnHidden.Checked = false;
                    // Switching to Expression fills the editor with the current Hidden value,
                    // which after a Visible or Hidden choice is that literal, ready to be edited.
                    visibilityExpressionEditor.Value = _visibilityWrapper.Hidden;
                }
            }
        }
    }
}
