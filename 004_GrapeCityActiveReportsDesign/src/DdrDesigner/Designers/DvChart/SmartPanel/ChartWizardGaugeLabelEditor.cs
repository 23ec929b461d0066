/*
 * Edits the text expression of the selected plot's first custom label, showing a heading label
 * above one expression editor. The constructor has the designer add a custom label named "Label"
 * when the plot has none, then reads the first label again. RebuildLayout replaces the child
 * controls, and ArrangeItems positions them on resize. Each parent change subscribes the panel to
 * IsActiveChanged of the parent DesignerActionPage, and handle destruction unsubscribes it. The
 * handler recreates the editor and rebuilds the layout only when no label is held.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel.DV;
using GrapeCity.ActiveReports.Rendering.Components.DV;
using System;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Controls;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	internal partial class ChartWizardGaugeLabelEditor : ChartWizardFieldEditorBase
	{
		public ChartWizardGaugeLabelEditor(IServiceProvider provider, DvChartDesigner chartDesigner)
			: base(provider, chartDesigner)
		{
			// This first read decides whether a label must be added; if SelectedPlot is null,
			// _gaugeLabel is null here and a label is still requested.
			_gaugeLabel = ChartDesigner?.SelectedPlot?.Config.CustomLabels.FirstOrDefault();
			_label = new ControlGroupHeadingLabel(ServiceProvider)
				{
					Text = DvChartSmartPanel.GaugeLabelLabel
				};
			if(_gaugeLabel == null)
			{
				ChartDesigner.AddCustomLabelToPlot("Label");
			}
			// This second read picks up the label that was just added.
			_gaugeLabel = ChartDesigner?.SelectedPlot?.Config.CustomLabels.FirstOrDefault();
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			AccessibleName = "LabelPanel";
			_fieldValue = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.ExpressionLabel, _gaugeLabel, nameof(_gaugeLabel.Text)) { AccessibleName = "FieldValuePanel" };
			RebuildLayout();
		}

		private void UnsubscribeOnIsActive()
		{
			var designerActionPage = Parent as DesignerActionPage;
			// The flag is cleared only when the parent is a DesignerActionPage; under any other
			// parent it stays set.
			if (_subscribedOnIsActive)
			{
				if (designerActionPage != null)
				{
					designerActionPage.IsActiveChanged -= AsDesignerActionPage_IsActiveChanged;
					_subscribedOnIsActive = false;
				}
			}
		}

		private void SubscribeOnIsActive()
		{
			// Unsubscribing first keeps the handler from being attached twice to the same page.
			UnsubscribeOnIsActive();
			var designerActionPage = Parent as DesignerActionPage;
			if (!_subscribedOnIsActive)
			{
				if (designerActionPage != null)
				{
					designerActionPage.IsActiveChanged += AsDesignerActionPage_IsActiveChanged;
					_subscribedOnIsActive = true;
				}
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
				// Worked example: Width 400 and indention 20 place both controls at Left 20 and
				// give the editor a width of 200 - 10 = 190.
				var indention = LayoutUtils.GetIndention(ControlRendering, _label);

				_label.Top = 0;
				_label.Width = Width;
				_label.Left = indention;

				_fieldValue.Top = _label.Bottom ;
				_fieldValue.Width = Width / 2 - indention / 2;
				_fieldValue.Left = indention;

				// The panel height ends at the bottom of the editor, which sits directly below the
				// heading.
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
			var action = Parent as DesignerActionPage;
			// The property pattern is false for a null parent, so the handler continues under a
			// parent that is not a page; it stops when the page is inactive or a label is already
			// held.
			if((action is { IsActive: false }) || _gaugeLabel != null)
			{
				return;
			}
			RecreateFieldValue();
			RebuildLayout();
		}

		private void RecreateFieldValue()
		{
			// The new editor binds to the current _gaugeLabel, so RebuildLayout must follow to
			// replace the old editor in Controls.
			_fieldValue = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.ExpressionLabel, _gaugeLabel, nameof(_gaugeLabel.Text)) { AccessibleName = "FieldValuePanel" };
		}

		private void RebuildLayout()
		{
			// Clearing and re-adding the children happens while layout is suspended, so the
			// heading always comes before the editor.
			using(new SuspendLayoutTransaction(this, true))
			{
				Controls.Clear();
				Controls.Add(_label);
				Controls.Add(_fieldValue);
			}
		}
	}
}
