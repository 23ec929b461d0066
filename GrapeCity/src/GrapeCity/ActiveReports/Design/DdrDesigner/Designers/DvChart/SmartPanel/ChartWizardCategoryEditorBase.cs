/*
 * Shared base for the wizard's category panels. It creates the group heading from the given text
 * and, on each resize, places the heading on top with the field and sort editors side by side
 * beneath it.
 */
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using System;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	internal class ChartWizardCategoryEditorBase : ChartWizardFieldEditorBase
	{
		protected ControlGroupHeadingLabel _label;
		protected TypedValueEditor _fieldValue;
		protected TypedValueEditor _sort;

		public ChartWizardCategoryEditorBase(IServiceProvider serviceProvider, DvChartDesigner designer, string categoryLabel)
			: base(serviceProvider, designer)
		{
			_label = new ControlGroupHeadingLabel(ServiceProvider) { Text = categoryLabel };
		}

		protected virtual void ArrangeItems()
		{
			// Subclasses create the editors after this constructor runs, so a resize before then
			// is skipped. Example: Width 400, indent 10 and gutter 8 give each editor a width of
			// 191, with the field at left 10 and the sort at left 209.
			if (_fieldValue != null)
			{
				var standardIndention = LayoutUtils.GetIndention(ControlRendering, _label);
				var gutter = LayoutUtils.GetGutter(ControlRendering, _fieldValue, _sort);

				_label.Top = 0;
				_label.Width = Width;
				_label.Left = standardIndention;

				_fieldValue.Top = _label.Bottom;
				_fieldValue.Width = Width / 2 - gutter / 2 - standardIndention / 2;
				_fieldValue.Left = standardIndention;

				_sort.Top = _label.Bottom;
				_sort.Width = Width / 2 - gutter / 2 - standardIndention / 2;
				_sort.Left = Width / 2 + gutter / 2 + standardIndention / 2;

				Height = _fieldValue.Bottom;
			}
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			ArrangeItems();
		}
	}
}
