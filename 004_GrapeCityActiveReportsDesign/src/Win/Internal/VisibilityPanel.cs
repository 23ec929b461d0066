/*
 * Edits a report item's visibility in the designer: whether it starts hidden, held as a boolean
 * expression, and which item toggles it. A wrapper over the item's Visibility object forwards
 * Hidden and ToggleItem. It raises a component-changed notification through the site's
 * IComponentChangeService only when a value actually differs. The outer panel enables the toggle
 * item editor only when a toggle item is set, and unchecking its box empties that editor. The
 * nested editor maps Hidden onto three radios: Visible stores "False", Hidden stores "True", and
 * Expression keeps a custom expression. It clears the other two radios by hand whenever one is
 * chosen.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources.Dashboard;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal sealed partial class VisibilityPanel : StackPanel
    {
        public VisibilityPanel(IServiceProvider serviceProvider, ReportItem reportItem)
        {
            _serviceProvider = serviceProvider;
            _reportItem = reportItem;
            // Edits made through the wrapper notify the designer that the report item changed.
            _visibilityWrapper =
                new VisibilityWrapper2(_reportItem.Visibility, _reportItem);

            InitializeComponent();
            // UpdateUI dereferences toggleVisibilityBox and toggleItemEditor, so they must exist
            // by this point.
            UpdateUI();
        }

        private sealed partial class VisibilityWrapper2
        {
            [TypeConverter(typeof(BooleanExpressionInfoConverter))]
            public ExpressionInfo Hidden
            {
                get => _realVisibility.Hidden;

                set
                {
                    // Comparing first means reassigning the same value raises no notification. The
                    // nulls passed for member, old value and new value report only that the item
                    // changed.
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
                get => _realVisibility.ToggleItem;

                set
                {
                    if (_realVisibility.ToggleItem != value)
                    {
                        _realVisibility.ToggleItem = value;
                        ComponentChangeService.OnComponentChanged(_reportItem, null, null, null);
                    }
                }
            }

            public VisibilityWrapper2(Visibility realVisibility, ReportItem reportItem)
            {
                _realVisibility = realVisibility;
                _reportItem = reportItem;
            }

            /// <summary>
            /// Resolved lazily from the report item's site and cached once found. If the item has
            /// no site, the field stays null, the debug assertion fires, and the lookup is retried
            /// on the next access.
            /// </summary>
            private System.ComponentModel.Design.IComponentChangeService ComponentChangeService
            {
                get
                {
                    if (_componentChangeService == null)
                    {
                        if (_reportItem != null && _reportItem.Site != null)
                        {
                            _componentChangeService =
                                (System.ComponentModel.Design.IComponentChangeService)_reportItem.Site.
                                    GetService(typeof(System.ComponentModel.Design.IComponentChangeService));
                        }

                        Debug.Assert(_componentChangeService != null);
                    }

                    return _componentChangeService;
                }
            }
        }

        private void UpdateUI()
        {
            // An empty ToggleItem counts as no toggle item, the same as null.
            bool isToggleItemNotNull = !string.IsNullOrEmpty(_visibilityWrapper.ToggleItem);

            // The checkbox state and the editor's enabled state are set together, so they always
            // match here.
            toggleVisibilityBox.Checked = toggleItemEditor.Enabled = isToggleItemNotNull;
        }

        private void toggleVisibilityBox_CheckedChanged(object sender, EventArgs e)
        {
            if (!_isInitialized)
                return;

            // The editor is usable only while the box is checked.
            toggleItemEditor.Enabled = toggleVisibilityBox.Checked;

            if (!toggleVisibilityBox.Checked)
                toggleItemEditor.Value = string.Empty;
        }

        private sealed partial class VisibilityEditor2 : StackPanel
        {
            public VisibilityEditor2(IServiceProvider serviceProvider, VisibilityWrapper2 visibilityWrapper)
            {
                _serviceProvider = serviceProvider ?? throw new ArgumentNullException(nameof(serviceProvider));
                _visibilityWrapper = visibilityWrapper ?? throw new ArgumentNullException(nameof(visibilityWrapper));

                InitializeComponent();
                // UpdateUI runs after the flag is set, so its Checked assignments do pass through
                // the radio handlers.
                UpdateUI();
            }

            /// <summary>
            /// The flag is false while the controls are built, so the radio handlers do nothing
            /// during that time.
            /// </summary>
            private void InitializeComponent()
            {
                _isInitialized = false;

                using (new LayoutSuspender(this))
                {
                    visibilityLabel = new LabelEx(_serviceProvider, null)
                    {
                        Text = GrapeCity.ActiveReports.Design.Resources.Dashboard.Resources.InitialVisibilityCaption
                    };
                    Controls.Add(visibilityLabel);

                    btnVisible = new RadioButtonEx(_serviceProvider);
                    btnVisible.Margin = MarginHelper.UpdateMarginByIndent(Padding.Empty, btnVisible.ControlInfo, 1);
                    btnVisible.Dock = DockStyle.Top;
                    btnVisible.Text = GrapeCity.ActiveReports.Design.Resources.Dashboard.Resources.InitialVisibilityVisibleLabel;
                    btnVisible.CheckedChanged += btnVisible_CheckedChanged;
                    Controls.Add(btnVisible);

                    btnHidden = new RadioButtonEx(_serviceProvider);
                    btnHidden.Margin = MarginHelper.UpdateMarginByIndent(Padding.Empty, btnHidden.ControlInfo, 1);
                    btnHidden.Dock = DockStyle.Top;
                    btnHidden.Text = GrapeCity.ActiveReports.Design.Resources.Dashboard.Resources.InitialVisibilityHiddenLabel;
                    btnHidden.CheckedChanged += btnHidden_CheckedChanged;
                    Controls.Add(btnHidden);

                    btnExpression = new RadioButtonEx(_serviceProvider);
                    btnExpression.Margin = MarginHelper.UpdateMarginByIndent(Padding.Empty, btnExpression.ControlInfo, 1);
                    btnExpression.Dock = DockStyle.Top;
                    btnExpression.Text = GrapeCity.ActiveReports.Design.Resources.Dashboard.Resources.InitialVisibilityExpressionLabel;
                    btnExpression.CheckedChanged += btnExpression_CheckedChanged;
                    Controls.Add(btnExpression);

                    visibilityExpressionEditor = new PropertyEditor(_serviceProvider, null, _visibilityWrapper, "Hidden")
                    {
                        Margin = Padding.Empty
                    };
                    Controls.Add(visibilityExpressionEditor);
                }

                _isInitialized = true;
            }

            private void UpdateUI()
            {
                // Hidden is compared case-insensitively with "True" and "False". Any other text,
                // e.g. "=Fields!X.Value > 0", leaves both radios unchecked, so btnExpression is
                // checked and the editor enabled.
                btnHidden.Checked =
                    string.Compare(
                        _visibilityWrapper.Hidden.Expression, bool.TrueString, StringComparison.OrdinalIgnoreCase) ==
                    0;

                btnVisible.Checked =
                    string.Compare(
                        _visibilityWrapper.Hidden.Expression, bool.FalseString, StringComparison.OrdinalIgnoreCase) ==
                    0;

                // Chained assignment: the Expression radio and the editor's enabled state take the
                // same value.
                visibilityExpressionEditor.Enabled = btnExpression.Checked = !(btnVisible.Checked || btnHidden.Checked);

                // The editor shows the current value only for a custom expression; for the fixed
                // options it is filled by the radio handlers.
                if (btnExpression.Checked)
                    visibilityExpressionEditor.Value = _visibilityWrapper.Hidden;
            }

            private void btnVisible_CheckedChanged(object sender, EventArgs e)
            {
                if (!_isInitialized)
                    return;

                if (btnVisible.Checked)
                {
                    // Clearing the other radios runs their handlers too, but with their buttons
                    // unchecked those do no more than disable the editor.
                    btnHidden.Checked = btnExpression.Checked = false;
                    visibilityExpressionEditor.Enabled = false;

                    // Writes the literal "False" (visible) to the wrapper, which raises the change
                    // notification, and shows the same value in the editor.
                    visibilityExpressionEditor.Value = _visibilityWrapper.Hidden =
                        ExpressionInfo.FromString(bool.FalseString);
                }
            }

            private void btnHidden_CheckedChanged(object sender, EventArgs e)
            {
                if (!_isInitialized)
                    return;

                if (btnHidden.Checked)
                {
                    btnVisible.Checked = btnExpression.Checked = false;
                    visibilityExpressionEditor.Enabled = false;

                    // Writes the literal "True" (hidden), mirroring the Visible case.
                    visibilityExpressionEditor.Value = _visibilityWrapper.Hidden =
                        ExpressionInfo.FromString(bool.TrueString);
                }
            }

            private void btnExpression_CheckedChanged(object sender, EventArgs e)
            {
                if (!_isInitialized)
                    return;

                // Unchecking this radio disables the editor. Checking it enables the editor
                // without resetting Hidden.
                visibilityExpressionEditor.Enabled = btnExpression.Checked;

                if (btnExpression.Checked)
                {
                    btnVisible.Checked = btnHidden.Checked = false;
                    // The current Hidden value, possibly "True" or "False", is loaded into the
                    // editor as the starting point for a custom expression.
                    visibilityExpressionEditor.Value = _visibilityWrapper.Hidden;
                }
            }
        }
    }
}
