/*
 * Base for category panels: it creates the heading label from the given text and, on each resize,
 * lays out the label above two side-by-side columns, with the field editor on the left and the
 * sort editor on the right. Arrangement is skipped while _fieldValue is still null, since a resize
 * can arrive before a derived constructor has built the editors.
 */
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Dashboards.Smartpanel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.Property;
using System;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	internal class ChartWizardCategoryEditorBase : ChartWizardFieldEditorBase
	{
		public ChartWizardCategoryEditorBase(IServiceProvider serviceProvider, DvChartDesigner designer, string labelText) : base(serviceProvider, designer)
		{
			_label = new ControlGroupHeadingLabel(ServiceProvider) { Text = labelText };
		}

		protected virtual void ArrangeItems()
		{
			if (_fieldValue != null)
			{
				// Example with Width 400, indention 10 and gutter 8, using integer division: each
				// column is 400/2 - 4 - 5 = 191 wide. The field spans 10 to 201, and the sort
				// editor starts at 200 + 4 + 5 = 209 and ends at 400, leaving exactly the 8-pixel
				// gutter between them.
				var indention = LayoutUtils.GetIndention(ControlRendering, _label);
				var gutter = LayoutUtils.GetGutter(ControlRendering, _fieldValue, _sort);

				_label.Top = 0;
				_label.Width = Width;
				_label.Left = indention;

				_fieldValue.Top = _label.Bottom;
				_fieldValue.Width = Width / 2 - (gutter / 2) - (indention / 2);
				_fieldValue.Left = indention;

				_sort.Top = _label.Bottom;
				_sort.Width = Width / 2 - (gutter / 2) - (indention / 2);
				_sort.Left = Width / 2 + (gutter / 2) + (indention / 2);

				// The panel height ends at the field editor's bottom; the sort editor shares its
				// Top.
				Height = _fieldValue.Bottom;
			}
		}

		protected override void OnResize(EventArgs args)
		{
			base.OnResize(args);

			ArrangeItems();
		}
	}
}
