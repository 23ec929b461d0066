/*
 * Edits the End expression of the selected plot's first pointer in a gauge chart, shown as a
 * heading above one expression editor. If the plot has no pointer, the constructor asks the chart
 * designer to add one with the expression "0", then reads the list again before binding the editor
 * to the pointer's End property. On a designer action page the panel listens for activation
 * changes and may rebuild its editor, and each resize rearranges heading and editor.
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
	/// Panel to edit the Gauge Pointer properties.
	/// </summary>
	internal class ChartWizardPointerEditor : ChartWizardFieldEditorBase
	{
		private bool _subscribedOnIsActive;
		private PointerDesigner _pointer;
		protected ControlGroupHeadingLabel _label;
		protected TypedValueEditor _fieldValue;

		public ChartWizardPointerEditor(IServiceProvider serviceProvider, DvChartDesigner chartDesigner) : base(serviceProvider, chartDesigner)
		{
			this._pointer = ChartDesigner?.SelectedPlot?.Config.Pointers.FirstOrDefault();
			this._label = new ControlGroupHeadingLabel(ServiceProvider)
			{
				Text = DvChartSmartPanel.GaugePointerLabel
			};

			if (_pointer == null)
			{
				// Adding a pointer changes the plot's list, so the lookup below is repeated to
				// pick up the new entry.
				ChartDesigner.AddPointerToPlot((ExpressionInfo)"0");
			}

			this._pointer = ChartDesigner?.SelectedPlot?.Config.Pointers.FirstOrDefault();
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.AccessibleName = "PointerPanel";

			_fieldValue = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.ExpressionLabel, this._pointer, "End");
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
			// Nothing is rebuilt while the hosting page is inactive or while a pointer is already
			// held.
			if ((page != null && !page.IsActive) || _pointer != null)
			{
				return;
			}

			RecreateFieldValue();

			RebuildLayout();
		}

		private void RecreateFieldValue()
		{
			_fieldValue = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove,
				DvChartSmartPanel.ExpressionLabel, _pointer, "End");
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
