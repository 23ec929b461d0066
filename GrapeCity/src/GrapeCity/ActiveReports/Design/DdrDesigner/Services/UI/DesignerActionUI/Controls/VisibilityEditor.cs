/*
 * Builds a designer panel that edits a report item's visibility through one shared wrapper. A
 * nested editor sets Hidden to visible, hidden or an expression, and a check box enables an editor
 * for ToggleItem. Each container recreates its children in InitializeComponent, then fills them
 * from the wrapper in UpdateUI while an _isInitialized flag is false. That flag makes the
 * CheckedChanged handlers skip those programmatic changes, so only user clicks change the values.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls
{
    /// <summary>
    /// Provides ability to edit the initial visibility (Hidden) and ToggleItem properties
    /// of a report item
    /// </summary>
    internal class VisibilityEditor : DesignerActionContainer
    {
        private CheckBoxEx toggleVisibilityBox;
        private AssociatedControlGroup toggleVisibilityAssociatedControlGroup;
        private TypedValueEditor toggleItemEditor;
        private VisibilityWrapper _visibilityWrapper;
        private InitialVisibilityEditor _initialVisibilityEditor;
        /// <summary>
        /// Stays false while controls are rebuilt and synced, so the check box handler cannot clear
        /// ToggleItem during setup.
        /// </summary>
        private bool _isInitialized;

        public VisibilityEditor(IServiceProvider serviceProvider, VisibilityWrapper visibilityWrapper)
            : base(serviceProvider)
        {
            _visibilityWrapper = visibilityWrapper;
            InitializeComponent();
        }

        /// <summary>
        /// Rebinds to another wrapper by discarding and recreating every child control, not by
        /// updating the existing ones.
        /// </summary>
        public void ResetComponent(VisibilityWrapper visibilityWrapper)
        {
            _visibilityWrapper = visibilityWrapper;
            InitializeComponent();
        }

        /// <summary>
        /// Container clean and prepare for fill this with controls
        /// </summary>
        protected void InitializeComponent()
        {
            AccessibleName = "InnerVisibilityPanel";
            _isInitialized = false;
            this.Controls.Clear();

            using (new SuspendLayoutTransaction(this, true))
            {
                toggleVisibilityBox = new CheckBoxEx(this.ServiceProvider);

                toggleItemEditor = new TypedValueEditor(this.ServiceProvider, LayoutStyle.NoLabel,
                    CommonSmartPanel.ReportItem, _visibilityWrapper, "ToggleItem");

                _initialVisibilityEditor = new InitialVisibilityEditor(ServiceProvider, _visibilityWrapper);

                toggleVisibilityAssociatedControlGroup = new AssociatedControlGroup(toggleVisibilityBox,
                    toggleItemEditor, ServiceProvider);
                toggleVisibilityAssociatedControlGroup.AccessibleName = "toggleVisibilityBoxPanel";

                toggleVisibilityBox.Text = CommonSmartPanel.ToggleVisibilityLabel;
                toggleVisibilityBox.CheckedChanged += toggleVisibilityBox_CheckedChanged;

                toggleVisibilityAssociatedControlGroup.Indentions = 1;

                this.Controls.Add(_initialVisibilityEditor);
                this.Controls.Add(toggleVisibilityAssociatedControlGroup);
            }
            UpdateUI();
            _isInitialized = true;
        }

        /// <summary>
        /// Updates state of controls in container
        /// </summary>
        private void UpdateUI()
        {
            // The box is checked and the editor enabled only for a non-empty ToggleItem; this runs
            // before _isInitialized is set, so the handler does not react.
            toggleVisibilityBox.Checked = toggleItemEditor.Enabled = _visibilityWrapper.ToggleItem != string.Empty;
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
                // Unchecking resets the ToggleItem editor to an empty string, which UpdateUI reads
                // as having no toggle item.
                toggleItemEditor.Value = string.Empty;
            }
        }

        [ToolboxItem(false)]
        internal sealed class InitialVisibilityEditor : DesignerActionContainer
        {
            private readonly IVisibilityWrapper _visibilityWrapper;
            private AssociatedControlGroup visibilityExpressionControlGroup;
            private LabelEx visibilityLabel;
            private RadioButtonEx visibleButton;
            private RadioButtonEx hiddenButton;
            private RadioButtonEx expressionButton;
            private TypedValueEditor visibilityExpressionEditor;
            private bool _isInitialized;

            public InitialVisibilityEditor(IServiceProvider serviceProvider, IVisibilityWrapper visibilityWrapper)
                : base(serviceProvider)
            {
                _visibilityWrapper = visibilityWrapper;
                InitializeComponent();
                // InitializeComponent ends by setting the flag to true, so it is cleared again
                // here to keep UpdateUI from triggering the radio handlers.
                _isInitialized = false;
                UpdateUI();
                _isInitialized = true;
            }

            private void InitializeComponent()
            {
                AccessibleName = "InitialVisibilityPanel";
                _isInitialized = false;
                this.Controls.Clear();
                using (new SuspendLayoutTransaction(this, true))
                {
                    visibilityLabel = new LabelEx(ServiceProvider, null);
                    visibleButton = new RadioButtonEx(ServiceProvider);
                    hiddenButton = new RadioButtonEx(ServiceProvider);
                    expressionButton = new RadioButtonEx(ServiceProvider);

                    visibilityExpressionEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel, CommonSmartPanel.ReportItem, _visibilityWrapper, nameof(IVisibilityWrapper.Hidden));
                    visibilityExpressionEditor.AccessibleName = "ExpressionPanel";
                    visibilityExpressionControlGroup = new AssociatedControlGroup(expressionButton, visibilityExpressionEditor, ServiceProvider);
                    visibilityExpressionControlGroup.AccessibleName = "ControlGroupExpressionPanel";

                    visibilityLabel.Text = CommonSmartPanel.InitialVisibility;
                    hiddenButton.Text = CommonSmartPanel.Hidden;

                    hiddenButton.CheckedChanged += hiddenButton_CheckedChanged;
                    hiddenButton.Indentions = 1;
                    visibleButton.Text = CommonSmartPanel.Visible;
                    visibleButton.CheckedChanged += visibleButton_CheckedChanged;
                    visibleButton.Indentions = 1;

                    expressionButton.Text = CommonSmartPanel.Expression;
                    expressionButton.CheckedChanged += expressionButton_CheckedChanged;
                    visibilityExpressionControlGroup.Indentions = 1;
                    this.Controls.Add(visibilityLabel);
                    this.Controls.Add(visibleButton);
                    this.Controls.Add(hiddenButton);
                    this.Controls.Add(visibilityExpressionControlGroup);
                }
                _isInitialized = true;
            }

            /// <summary>
            /// Updates state of controls in container
            /// </summary>
            private void UpdateUI()
            {
                // Matching ignores case: an expression of "TRUE" checks Hidden, "false" checks
                // Visible, and anything else, such as a field expression, falls through to
                // Expression.
                hiddenButton.Checked = _visibilityWrapper.Hidden.Expression.ToLower() == bool.TrueString.ToLower();
                visibleButton.Checked = _visibilityWrapper.Hidden.Expression.ToLower() == bool.FalseString.ToLower();
                expressionButton.Checked = !visibleButton.Checked && !hiddenButton.Checked;
                visibilityExpressionEditor.Enabled = expressionButton.Checked;
                if (expressionButton.Checked == true)
                {
                    visibilityExpressionEditor.ValueAsExpression = _visibilityWrapper.Hidden;
                }
            }

            private void hiddenButton_CheckedChanged(object sender, EventArgs e)
            {
                if (!_isInitialized)
                {
                    return;
                }
                // Only a button that becomes checked acts; the unchecks below re-enter the other
                // handlers, which then do nothing.
                if (hiddenButton.Checked)
                {
                    // Writes the constant True to the wrapper and shows the same value in the now
                    // disabled expression editor.
                    _visibilityWrapper.Hidden = ExpressionInfo.FromString(bool.TrueString);
                    visibilityExpressionEditor.Enabled = false;
                    visibilityExpressionEditor.ValueAsExpression = ExpressionInfo.FromString(bool.TrueString);
                    // expressionButton sits inside visibilityExpressionControlGroup rather than
                    // this panel, and the handlers uncheck the other buttons explicitly.
                    expressionButton.Checked = false;
                    visibleButton.Checked = false;
                }
            }

            private void visibleButton_CheckedChanged(object sender, EventArgs e)
            {
                if (!_isInitialized)
                {
                    return;
                }
                if (visibleButton.Checked)
                {
                    // Same steps as the Hidden case, with the constant False.
                    _visibilityWrapper.Hidden = ExpressionInfo.FromString(bool.FalseString);
                    visibilityExpressionEditor.Enabled = false;
                    visibilityExpressionEditor.ValueAsExpression = ExpressionInfo.FromString(bool.FalseString);
                    expressionButton.Checked = false;
                    hiddenButton.Checked = false;
                }
            }

            private void expressionButton_CheckedChanged(object sender, EventArgs e)
            {
                if (!_isInitialized)
                {
                    return;
                }
                visibilityExpressionEditor.Enabled = expressionButton.Checked;
                if (expressionButton.Checked)
                {
                    // Copies the current Hidden value into the editor but does not change the
                    // wrapper, so Hidden keeps its last constant, for example True, at this point.
                    visibilityExpressionEditor.Value = _visibilityWrapper.Hidden;
                    this.hiddenButton.Checked = visibleButton.Checked = false;
                    this.visibleButton.Checked = false;
                    this.hiddenButton.Checked = false;
                }
            }
        }
    }
}
