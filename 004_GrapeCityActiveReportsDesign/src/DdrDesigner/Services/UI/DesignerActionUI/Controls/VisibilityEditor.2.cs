/*
 * Smart-panel editors for a report item's visibility. VisibilityEditor ties a check box to a
 * toggle-item editor. Clearing the box also clears the toggle item. The nested
 * InitialVisibilityEditor offers three radio choices, Visible, Hidden or Expression, over the
 * wrapper's Hidden expression. It writes the literal "True" or "False" for the first two, and
 * opens a typed expression editor for anything else. Both editors share an _isInitialized flag
 * that makes their CheckedChanged handlers do nothing while the controls are being built.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.Enterprise.Data.Expressions;
using CheckBoxEx = GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls.CheckBoxEx;
using DesignerActionPanel = GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls.DesignerActionPanel;
using GroupBoxEx = GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls.GroupBoxEx;
using LabelEx = GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls.LabelEx;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls
{
    internal partial class VisibilityEditor : DesignerActionContainer
    {
        #region Constructor
        public VisibilityEditor(IServiceProvider serviceProvider, VisibilityWrapper visibilityWrapper)
            : base(serviceProvider)
        {
          // The wrapper is stored before InitializeComponent runs, so the controls built there can
          // bind to it.
          _visibilityWrapper = visibilityWrapper;
          InitializeComponent();
        }

        #endregion

        #region Methods

        public void ResetComponent(VisibilityWrapper visibilityWrapper)
        {
          // Rebinds the editor to another wrapper by rebuilding its controls from scratch rather
          // than patching the existing ones.
          _visibilityWrapper = visibilityWrapper;
          InitializeComponent();
        }

        /// <summary>
        /// Set check state regarding the current visibility state.
        /// </summary>
        private void UpdateUI()
        {
            // Any ToggleItem other than the empty string checks the box and enables the editor; an
            // empty one leaves both off.
            toggleVisibilityBox.Checked = toggleItemEditor.Enabled = _visibilityWrapper.ToggleItem != string.Empty;
        }

        /// <summary>
        /// Enables the toggle item editor when the toggleVisibilityBox is checked and clears the toggle item when it is unchecked.
        /// </summary>
        private void toggleVisibilityBox_CheckedChanged(object sender, EventArgs e)
        {
          // Events raised while the controls are still being built are ignored, so construction
          // cannot clear the toggle item.
          if (!_isInitialized)
            return;
          toggleItemEditor.Enabled = toggleVisibilityBox.Checked;
          // Unchecking removes the toggle link: the value is reset to empty, which UpdateUI then
          // reads as "no toggle".
          if (!toggleVisibilityBox.Checked)
            toggleItemEditor.Value = string.Empty;
        }
        #endregion

        [ToolboxItem(false)]
        internal sealed partial class InitialVisibilityEditor : DesignerActionContainer
        {
            #region Constructors

            public InitialVisibilityEditor(IServiceProvider serviceProvider, IVisibilityWrapper visibilityWrapper)
                : base(serviceProvider)
            {
                // The wrapper must be set first and the controls built before UpdateUI, which
                // reads both.
                _visibilityWrapper = visibilityWrapper;
                InitializeComponent();
                UpdateUI();
            }

            #endregion

            #region Methods

            /// <summary>
            /// Rebuilds all child controls inside a layout suspension. _isInitialized stays false
            /// meanwhile so the handlers wired here ignore any events. The expression editor is
            /// bound to the wrapper's Hidden property by name. It is paired with the Expression
            /// radio button in an AssociatedControlGroup, and that group is indented instead of the
            /// button.
            /// </summary>
            private void InitializeComponent()
            {
                AccessibleName = "InitialVisibilityPanel";
                _isInitialized = false;
                Controls.Clear();
                using (new SuspendLayoutTransaction(this, true))
                {
                    visibilityLabel = new LabelEx(ServiceProvider, null);

                    visibleButton = new RadioButtonEx(ServiceProvider);
                    hiddenButton = new RadioButtonEx(ServiceProvider);
                    expressionButton = new RadioButtonEx(ServiceProvider);
                    visibilityExpressionEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel, CommonSmartPanel.ReportItem, _visibilityWrapper, nameof(_visibilityWrapper.Hidden));
                    visibilityExpressionEditor.AccessibleName = "ExpressionPanel";
                    visibilityExpressionControlGroup = new AssociatedControlGroup(expressionButton, visibilityExpressionEditor, ServiceProvider);
                    visibilityExpressionControlGroup.AccessibleName = "ControlGroupExpressionPanel";

                    visibilityLabel.Text = CommonSmartPanel.InitialVisibility;

                    hiddenButton.Text = CommonSmartPanel.Hidden;
                    hiddenButton.CheckedChanged += new EventHandler(hiddenButton_CheckedChanged);
                    hiddenButton.Indentions = 1;

                    visibleButton.Text = CommonSmartPanel.Visible;
                    visibleButton.CheckedChanged += new EventHandler(visibleButton_CheckedChanged);
                    visibleButton.Indentions = 1;

                    expressionButton.Text = CommonSmartPanel.Expression;
                    expressionButton.CheckedChanged += new EventHandler(expressionButton_CheckedChanged);
                    visibilityExpressionControlGroup.Indentions = 1;
                    Controls.Add(visibilityLabel);
                    Controls.Add(visibleButton);
                    Controls.Add(hiddenButton);
                    Controls.Add(visibilityExpressionControlGroup);
                }
                _isInitialized = true;
            }

            /// <summary>
            /// Sets check, enable state regarding the current visibility state.
            /// </summary>
            private void UpdateUI()
            {
                // The comparison ignores case, so "true" or "TRUE" selects Hidden and "false"
                // selects Visible. Because _isInitialized is already true here, each Checked
                // assignment runs the matching handler.
                hiddenButton.Checked = _visibilityWrapper.Hidden.Expression.ToLower() == bool.TrueString.ToLower();
                visibleButton.Checked = _visibilityWrapper.Hidden.Expression.ToLower() == bool.FalseString.ToLower();
                // Any other expression, such as a field reference, selects Expression mode.
                expressionButton.Checked = !visibleButton.Checked && !hiddenButton.Checked;
                visibilityExpressionEditor.Enabled = expressionButton.Checked;
                // The editor shows the wrapper's expression only in Expression mode; the literal
                // modes set the editor text in their handlers.
                if (expressionButton.Checked)
                    visibilityExpressionEditor.ValueAsExpression = _visibilityWrapper.Hidden;
            }

            private void hiddenButton_CheckedChanged(object sender, EventArgs e)
            {
                if (!_isInitialized)
                    return;
                // A CheckedChanged event is fired for both the old and new checked items.
                // To prevent the double update, we only perform an update for the new item.
                if (hiddenButton.Checked)
                {
                    // Writes the literal "True" (bool.TrueString) into Hidden. The disabled editor
                    // mirrors it so the shown expression matches the stored one.
                    _visibilityWrapper.Hidden = ExpressionInfo.FromString(bool.TrueString);
                    visibilityExpressionEditor.Enabled = false;
                    visibilityExpressionEditor.ValueAsExpression = ExpressionInfo.FromString(bool.TrueString);

                    // The expression button sits inside the control group, a different parent from
                    // the other two buttons, so all the others are unchecked explicitly.
                    expressionButton.Checked = false;
                    visibleButton.Checked = false;
                }
            }

            private void visibleButton_CheckedChanged(object sender, EventArgs e)
            {
                if (!_isInitialized)
                    return;
                // A CheckedChanged event is fired for both the old and new checked items.
                // To prevent the double update, we only perform an update for the new item.
                if (visibleButton.Checked)
                {
                    // The same steps as hiddenButton_CheckedChanged, but with the literal "False",
                    // which makes the item visible.
                    _visibilityWrapper.Hidden = ExpressionInfo.FromString(bool.FalseString);
                    visibilityExpressionEditor.Enabled = false;
                    visibilityExpressionEditor.ValueAsExpression = ExpressionInfo.FromString(bool.FalseString);

                    expressionButton.Checked = false;
                    hiddenButton.Checked = false;
                }
            }

            /// <summary>
            /// The editor's enabled state follows the button on both check and uncheck. Only on
            /// check is the current Hidden expression loaded for editing, and are the other two
            /// buttons cleared.
            /// </summary>
            private void expressionButton_CheckedChanged(object sender, EventArgs e)
            {
                if (!_isInitialized)
                    return;
                // A CheckedChanged event is fired for both the old and new checked items.
                // To prevent the double update, we only perform an update for the new item.
                visibilityExpressionEditor.Enabled = expressionButton.Checked;
                if (expressionButton.Checked)
                {
                    visibilityExpressionEditor.Value = _visibilityWrapper.Hidden;
                    hiddenButton.Checked = visibleButton.Checked = false;
                    visibleButton.Checked = false;
                    hiddenButton.Checked = false;
                }
            }

            #endregion
        }
    }
}
