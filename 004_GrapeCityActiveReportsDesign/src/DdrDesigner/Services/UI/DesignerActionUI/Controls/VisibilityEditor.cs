/*
 * Builds a designer action panel for editing an item's visibility. It has an initial-visibility
 * section offering Visible, Hidden or Expression, and a checkbox that enables a toggle item
 * editor. Both sections read and write through a shared visibility wrapper. An _isInitialized flag
 * keeps the change handlers from acting while controls are built and synced from the wrapper.
 * ResetComponent rebinds to a new wrapper by clearing and rebuilding the child controls.
 */
using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources.SmartPanels;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls
{
	internal class VisibilityEditor : DesignerActionContainer
	{
		#region Fields

		private CheckBoxEx toggleVisibilityBox;
		private TypedValueEditor toggleItemEditor;
		private Tools.VisibilityWrapper _visibilityWrapper;
		private InitialVisibilityEditor _initialVisibilityEditor;
		private AssociatedControlGroup toggleVisibilityAssociatedControlGroup;
		/// <summary>
		/// Stays false while InitializeComponent runs, so setting Checked in UpdateUI does not
		/// reach the handler that clears ToggleItem.
		/// </summary>
		private bool _isInitialized;

		#endregion

		public VisibilityEditor(IServiceProvider serviceProvider, Tools.VisibilityWrapper visibilityWrapper) :
			base(serviceProvider)
		{
			_visibilityWrapper = visibilityWrapper;

			InitializeComponent();
		}

		public void ResetComponent(Tools.VisibilityWrapper visibilityWrapper)
		{
			_visibilityWrapper = visibilityWrapper;
			InitializeComponent();
		}

		protected void InitializeComponent()
		{
			AccessibleName = "InnerVisibilityPanel";
			_isInitialized = false;

			Controls.Clear();

			using (new SuspendLayoutTransaction(this, true))
			{
				toggleVisibilityBox = new CheckBoxEx(ServiceProvider);
				toggleItemEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel, Common.ReportItem, _visibilityWrapper, "ToggleItem");
				_initialVisibilityEditor = new InitialVisibilityEditor(ServiceProvider, _visibilityWrapper);
				toggleVisibilityAssociatedControlGroup = new AssociatedControlGroup(toggleVisibilityBox, toggleItemEditor, ServiceProvider);

				toggleVisibilityAssociatedControlGroup.AccessibleName = "toggleVisibilityBoxPanel";
				toggleVisibilityBox.Text = Common.ToggleVisibilityLabel;
				toggleVisibilityBox.CheckedChanged += toggleVisibilityBox_CheckedChanged;

				toggleVisibilityAssociatedControlGroup.Indentions = 1;

				Controls.Add(_initialVisibilityEditor);
				Controls.Add(toggleVisibilityAssociatedControlGroup);
			}

			UpdateUI();

			_isInitialized = true;
		}

		#region Private Methods

		private void UpdateUI()
		{
			// An empty ToggleItem means no toggle: an empty value leaves the box unchecked and the
			// editor disabled, and any other value checks the box and enables the editor.
			toggleVisibilityBox.Checked = toggleItemEditor.Enabled = (_visibilityWrapper.ToggleItem != string.Empty);
		}

		#endregion

		#region Event Handling

		private void toggleVisibilityBox_CheckedChanged(object sender, EventArgs e)
		{
			if (!_isInitialized)
				return;

			toggleItemEditor.Enabled = toggleVisibilityBox.Checked;
			// Unchecking clears the value in the editor that was created for the wrapper's
			// ToggleItem property.
			if (!toggleVisibilityBox.Checked)
				toggleItemEditor.Value = string.Empty;
		}

		#endregion

		/// <summary>
		/// Maps the wrapper's Hidden expression to three radio choices: a literal true means
		/// Hidden, a literal false means Visible, and anything else means Expression.
		/// </summary>
		[ToolboxItem(false)]
		internal sealed class InitialVisibilityEditor : DesignerActionContainer
		{
			#region Fields

			LabelEx visibilityLabel;
			private TypedValueEditor visibilityExpressionEditor;
			RadioButtonEx expressionButton;
			RadioButtonEx visibleButton;
			RadioButtonEx hiddenButton;
			private readonly IVisibilityWrapper _visibilityWrapper;
			private AssociatedControlGroup visibilityExpressionControlGroup;
			private bool _isInitialized;

			#endregion

			public InitialVisibilityEditor(IServiceProvider serviceProvider, IVisibilityWrapper visibilityWrapper) : base(serviceProvider)
			{
				_visibilityWrapper = visibilityWrapper;

				InitializeComponent();

				// InitializeComponent sets the flag to true at its end, so it is reset here to
				// stop UpdateUI's Checked assignments from writing back to the wrapper.
				_isInitialized = false;
				UpdateUI();
				_isInitialized = true;
			}

			#region UpdateUI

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
					visibilityExpressionEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel, Common.ReportItem, _visibilityWrapper, "Hidden");
					visibilityExpressionEditor.AccessibleName = "ExpressionPanel";
					visibilityExpressionControlGroup = new AssociatedControlGroup(expressionButton, visibilityExpressionEditor, ServiceProvider);
					visibilityExpressionControlGroup.AccessibleName = "ControlGroupExpressionPanel";

					visibilityLabel.Text = Common.InitialVisibility;
					hiddenButton.Text = Common.Hidden;
					hiddenButton.CheckedChanged += hiddenButton_CheckedChanged;
					hiddenButton.Indentions = 1;
					visibleButton.Text = Common.Visible;
					visibleButton.CheckedChanged += visibleButton_CheckedChanged;
					visibleButton.Indentions = 1;
					expressionButton.Text = Common.Expression;
					expressionButton.CheckedChanged += expressionButton_CheckedChanged;
					visibilityExpressionControlGroup.Indentions = 1;

					Controls.Add(visibilityLabel);
					Controls.Add(visibleButton);
					Controls.Add(hiddenButton);
					Controls.Add(visibilityExpressionControlGroup);
				}

				_isInitialized = true;
			}

			private void UpdateUI()
			{
				// Both sides are lowercased, so "TRUE" and "true" both select Hidden.
				hiddenButton.Checked = _visibilityWrapper.Hidden.Expression.ToLower() == bool.TrueString.ToLower();
				visibleButton.Checked = _visibilityWrapper.Hidden.Expression.ToLower() == bool.FalseString.ToLower();
				// Any Hidden text that matches neither literal selects Expression.
				expressionButton.Checked = !visibleButton.Checked && !hiddenButton.Checked;

				visibilityExpressionEditor.Enabled = expressionButton.Checked;

				if (expressionButton.Checked)
					visibilityExpressionEditor.ValueAsExpression = _visibilityWrapper.Hidden;
			}

			#endregion

			#region Event Handling

			private void hiddenButton_CheckedChanged(object sender, EventArgs e)
			{
				if (!_isInitialized)
					return;

				if (hiddenButton.Checked)
				{
					// The literal is written to both the wrapper and the editor so they agree, and
					// the other buttons are then unchecked by hand.
					_visibilityWrapper.Hidden = ExpressionInfo.FromString(bool.TrueString);
					visibilityExpressionEditor.Enabled = false;
					visibilityExpressionEditor.ValueAsExpression = ExpressionInfo.FromString(bool.TrueString);
					expressionButton.Checked = false;
					visibleButton.Checked = false;
				}
			}

			private void visibleButton_CheckedChanged(object sender, EventArgs e)
			{
				if (!_isInitialized)
					return;

				if (visibleButton.Checked)
				{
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
					return;

				visibilityExpressionEditor.Enabled = expressionButton.Checked;

				if (expressionButton.Checked)
				{
					// The editor shows the current Hidden value, which may still be the literal
					// left by an earlier Hidden or Visible choice.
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
