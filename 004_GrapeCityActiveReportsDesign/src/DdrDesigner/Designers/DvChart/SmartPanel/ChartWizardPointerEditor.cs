/*
 * Smart-panel editor for a gauge pointer. On construction it takes the selected plot's first
 * pointer, adding one with "0" if the plot has none, and binds a labelled expression editor to
 * that pointer's "End" property. The heading label and the editor are stacked vertically, and the
 * panel's height follows the editor. While its parent is a DesignerActionPage, it listens for that
 * page's activation and can rebuild the editor when the page becomes active.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerUICommandHandlers;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	internal class ChartWizardPointerEditor : ChartWizardFieldEditorBase
	{
		public ChartWizardPointerEditor(IServiceProvider serviceProvider, DvChartDesigner chartDesigner)
			: base(serviceProvider, chartDesigner)
		{
			_pointer = ChartDesigner?.SelectedPlot?.Config.Pointers.FirstOrDefault();
			_label = new ControlGroupHeadingLabel(ServiceProvider)
			{
				Text = DvChartSmartPanel.GaugePointerLabel,
			};
			if (_pointer == null)
			{
				ChartDesigner.AddPointerToPlot("0");
			}
			// The pointer is read again after AddPointerToPlot so the editor binds to the newly
			// added pointer instead of the earlier null result.
			_pointer = ChartDesigner?.SelectedPlot?.Config.Pointers.FirstOrDefault();
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			AccessibleName = "PointerPanel";
			_fieldValue = new TypedValueEditor(ServiceProvider,
				LayoutStyle.LabelAbove, DvChartSmartPanel.ExpressionLabel, _pointer, "End")
			{
				AccessibleName = "FieldValuePanel",
			};

			RebuildLayout();
		}

		/// <summary>
		/// Records whether the handler is attached to the parent page, so it is neither added twice
		/// nor removed when it was never attached.
		/// </summary>
		private bool _subscribedOnIsActive;

		private void UnsubscribeOnIsActive()
		{
			var asDesignerActionPage = Parent as DesignerActionPage;
			if (_subscribedOnIsActive)
			{
				if (asDesignerActionPage != null)
				{
					asDesignerActionPage.IsActiveChanged -=
						AsDesignerActionPage_IsActiveChanged;

					_subscribedOnIsActive = false;
				}
			}
		}

		private void SubscribeOnIsActive()
		{
			// Detaching first means that repeated parent changes leave at most one handler on the
			// current page.
			UnsubscribeOnIsActive();

			var asDesignerActionPage = Parent as DesignerActionPage;
			if (!_subscribedOnIsActive)
			{
				if (asDesignerActionPage != null)
				{
					asDesignerActionPage.IsActiveChanged +=
						AsDesignerActionPage_IsActiveChanged;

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
				int indention = LayoutUtils.GetIndention(ControlRendering, _label);

				_label.Top = 0;
				_label.Width = Width;
				_label.Left = indention;

				// The editor sits under the heading at half the width less half the indent. With
				// Width 300 and indention 20, it is 140 wide at Left 20.
				_fieldValue.Top = _label.Bottom;
				_fieldValue.Width = Width / 2 - indention / 2;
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
			var asDesignerActionPage = Parent as DesignerActionPage;
			// Nothing is rebuilt while the parent page is inactive, and nothing is rebuilt when a
			// pointer is already held.
			if (asDesignerActionPage != null && !asDesignerActionPage.IsActive)
			{
				return;
			}
			if (_pointer != null)
			{
				return;
			}
			RecreateFieldValue();
			RebuildLayout();
		}

		private void RecreateFieldValue()
		{
			_fieldValue = new TypedValueEditor(ServiceProvider,
				LayoutStyle.LabelAbove, DvChartSmartPanel.ExpressionLabel, _pointer, "End");
		}

		private void RebuildLayout()
		{
			// The label and the editor are re-added in a fixed order, label first, while layout is
			// suspended.
			using (new SuspendLayoutTransaction(this, true))
			{
				Controls.Clear();
				Controls.Add(_label);
				Controls.Add(_fieldValue);
			}
		}
	}
}
