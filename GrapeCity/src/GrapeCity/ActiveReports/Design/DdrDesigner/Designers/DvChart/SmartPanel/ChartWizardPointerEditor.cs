/*
 * Edits the end expression of the first pointer on the chart's selected plot, adding a pointer
 * when the plot has none. The constructor finds or adds the pointer, then builds a heading label
 * and a typed value editor bound to the pointer's End property, and places both in the panel. Once
 * parented, the panel listens for its designer action page becoming active and rebuilds the editor
 * then if it still has no pointer. The listener is dropped when the handle is destroyed, and
 * layout is applied on resize.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DataWindowControls;
using GrapeCity.ActiveReports.PageReportModel.DV;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	internal class ChartWizardPointerEditor : ChartWizardFieldEditorBase
	{
		bool _subscribedOnIsActive;
		PointerDesigner _pointer;

		protected Services.UI.DesignerActionUI.Controls.ControlGroupHeadingLabel _label;
		protected Services.UI.DesignerActionUI.Controls.TypedValueEditor _fieldValue;



		public ChartWizardPointerEditor(IServiceProvider a, DvChartDesigner b) : base(a, b)
		{
			// Every step is null-conditional, so a missing designer, plot, config or empty pointer
			// list leaves _pointer null and leads to a pointer being added below.
			_pointer = ChartDesigner?.SelectedPlot?.Config?.Pointers?.FirstOrDefault();
			_label = new Services.UI.DesignerActionUI.Controls.ControlGroupHeadingLabel(ServiceProvider)
			{
				Text = Resources.DvChartSmartPanel.GaugePointerLabel
			};

			if (_pointer == null)
			{
				ChartDesigner.AddPointerToPlot("0");
			}

			// The pointer is read again after the add so the editor binds to the newly created
			// pointer rather than to null.
			_pointer = ChartDesigner?.SelectedPlot?.Config?.Pointers?.FirstOrDefault();
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			AccessibleName = "PointerPanel";
			_fieldValue = new Services.UI.DesignerActionUI.Controls.TypedValueEditor(
				ServiceProvider,
				Services.UI.DesignerActionUI.Controls.LayoutStyle.LabelAbove,
				Resources.DvChartSmartPanel.ExpressionLabel,
				_pointer,
				nameof(GrapeCity.ActiveReports.PageReportModel.DV.Pointer.End));
			_fieldValue.AccessibleName = "FieldValuePanel";
			RebuildLayout();
		}

		void UnsubscribeOnIsActive()
		{
			var page = Parent as Services.UI.DesignerActionUI.DesignerActionPage;
			if (_subscribedOnIsActive)
			{
				if (page != null)
				{
					page.IsActiveChanged -= AsDesignerActionPage_IsActiveChanged;
					_subscribedOnIsActive = false;
				}
			}
		}

		void SubscribeOnIsActive()
		{
			// Detaching first keeps at most one handler attached even when the parent changes
			// several times.
			UnsubscribeOnIsActive();
			var page = Parent as Services.UI.DesignerActionUI.DesignerActionPage;
			if (!_subscribedOnIsActive)
			{
				if (page != null)
				{
					page.IsActiveChanged += AsDesignerActionPage_IsActiveChanged;
					_subscribedOnIsActive = true;
				}
			}
		}

		protected override void OnParentChanged(EventArgs a)
		{
			base.OnParentChanged(a);
			SubscribeOnIsActive();
		}

		protected override void OnHandleDestroyed(EventArgs a)
		{
			base.OnHandleDestroyed(a);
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
				// The editor spans half the panel less half the indent: with Width 400 and
				// indention 20 it is 200 - 10 = 190 wide, starting at 20.
				_fieldValue.Width = Width / 2 - (indention / 2);
				_fieldValue.Left = indention;
				Height = _fieldValue.Bottom;
			}
		}

		protected override void OnResize(EventArgs a)
		{
			base.OnResize(a);
			ArrangeItems();
		}


		void AsDesignerActionPage_IsActiveChanged(object a, EventArgs b)
		{
			var page = Parent as Services.UI.DesignerActionUI.DesignerActionPage;
			// A missing page counts as active, so an unparented panel still refreshes.
			if (page == null || page.IsActive)
			{
				if (_pointer == null)
				{
					RecreateFieldValue();
					RebuildLayout();
				}
			}
		}



		void RecreateFieldValue()
		{
			_fieldValue = new Services.UI.DesignerActionUI.Controls.TypedValueEditor(
				ServiceProvider,
				Services.UI.DesignerActionUI.Controls.LayoutStyle.LabelAbove,
				Resources.DvChartSmartPanel.ExpressionLabel,
				_pointer,
				nameof(GrapeCity.ActiveReports.PageReportModel.DV.Pointer.End));
		}

		void RebuildLayout()
		{
			using (new SuspendLayoutTransaction(this, true))
			{
				Controls.Clear();
				Controls.Add(_label);
				Controls.Add(_fieldValue);
			}
		}
	}
}
