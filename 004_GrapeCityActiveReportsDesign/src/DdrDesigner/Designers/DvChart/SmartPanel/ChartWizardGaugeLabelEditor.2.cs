/*
 * Edits the text expression of the selected plot's first custom label in a gauge chart, shown as a
 * heading above one expression editor. If the plot has no custom label, the constructor asks the
 * chart designer to add one with the expression "Label", then reads the list again before binding
 * the editor to the label's Text property. On a designer action page the panel listens for
 * activation changes and may rebuild its editor, and each resize rearranges heading and editor.
 */
using System;
using System.Linq;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	/// <summary>
	/// Panel to edit the Gauge Label properties.
	/// </summary>
	internal class ChartWizardGaugeLabelEditor : ChartWizardFieldEditorBase
	{
		private bool _subscribedOnIsActive;
		private CustomLabelDesigner _gaugeLabel;
		protected ControlGroupHeadingLabel _label;
		protected TypedValueEditor _fieldValue;

		public ChartWizardGaugeLabelEditor(IServiceProvider serviceProvider, DvChartDesigner chartDesigner) : base(serviceProvider, chartDesigner)
		{
			this._gaugeLabel = ChartDesigner?.SelectedPlot?.Config.CustomLabels.FirstOrDefault();
			this._label = new ControlGroupHeadingLabel(ServiceProvider)
			{
				Text = DvChartSmartPanel.GaugeLabelLabel
			};

			if (_gaugeLabel == null)
			{
				// Adding a label changes the plot's list, so the lookup below is repeated to pick
				// up the new entry.
				ChartDesigner.AddCustomLabelToPlot((ExpressionInfo)"Label");
			}

			this._gaugeLabel = ChartDesigner?.SelectedPlot?.Config.CustomLabels.FirstOrDefault();
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.AccessibleName = "LabelPanel";

			_fieldValue = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.ExpressionLabel, _gaugeLabel, "Text");
			_fieldValue.AccessibleName = "FieldValuePanel";

			RebuildLayout();
		}

		private void UnsubscribeOnIsActive()
		{
			if (_subscribedOnIsActive && (Parent as DesignerActionPage) is var page && page != null)
			{
				page.IsActiveChanged -= AsDesignerActionPage_IsActiveChanged;
				_subscribedOnIsActive = false;
			}
		}

		private void SubscribeOnIsActive()
		{
			// Dropping any current handler first keeps at most one subscription, since this runs
			// on every parent change.
			UnsubscribeOnIsActive();
			if (!_subscribedOnIsActive && (Parent as DesignerActionPage) is var page && page != null)
			{
				page.IsActiveChanged += AsDesignerActionPage_IsActiveChanged;
				_subscribedOnIsActive = true;
			}
		}

		protected override void OnParentChanged(EventArgs e)
		{
			base.OnParentChanged(e);
			SubscribeOnIsActive();
		}

		protected override void OnHandleDestroyed(EventArgs e)
		{
			base.OnHandleDestroyed(e);
			UnsubscribeOnIsActive();
		}

		protected virtual void ArrangeItems()
		{
			if (_fieldValue != null)
			{
				var indention = LayoutUtils.GetIndention(ControlRendering, _label);

				_label.Top = 0;
				_label.Width = Width;
				_label.Left = indention;
				_fieldValue.Top = _label.Bottom;
				// The editor takes half the panel less half the indent: with Width 400 and indent
				// 20 it is 190 wide, starting at 20.
				_fieldValue.Width = (Width / 2) - (indention / 2);
				_fieldValue.Left = indention;
				Height = _fieldValue.Bottom;
			}
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);

			ArrangeItems();
		}

		private void AsDesignerActionPage_IsActiveChanged(object sender, EventArgs e)
		{
			var page = Parent as DesignerActionPage;
			// Nothing is rebuilt while the hosting page is inactive or while a label is already
			// held.
			if ((page != null && !page.IsActive) || _gaugeLabel != null)
			{
				return;
			}

			RecreateFieldValue();

			RebuildLayout();
		}

		private void RecreateFieldValue()
		{
			_fieldValue = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove,
				DvChartSmartPanel.ExpressionLabel, _gaugeLabel, "Text");
		}

		private void RebuildLayout()
		{
			// Clearing and re-adding inside one suspended-layout scope swaps in the current editor
			// without an intermediate layout pass.
			using (new SuspendLayoutTransaction(this, true))
			{
				Controls.Clear();
				Controls.Add(_label);
				Controls.Add(_fieldValue);
			}
		}
	}
}
