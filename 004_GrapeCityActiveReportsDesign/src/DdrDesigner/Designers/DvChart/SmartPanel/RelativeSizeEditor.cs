/*
 * Shows editors for a component's MaxHeight and MaxWidth, plus Height and Width when the component
 * is an ItemDesignerBase that exposes a Height property. The editors are added directly as
 * children and positioned by hand in ArrangeItems, which runs at the end of construction and again
 * on every resize. It splits them into two columns at half the container's width around a gutter,
 * then sets the container's height to fit the last row.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.ObjectLinkUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.ObjectLinkUI.Editors;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	using IServiceProvider = System.IServiceProvider;
	using GrapeCity.ActiveReports.Design.Controls;
	using System;
	using System.Windows.Forms;
	using GrapeCity.ActiveReports.Design.Resources.SmartPanels;

	internal sealed class RelativeSizeEditor : DesignerActionContainer
	{
		readonly TypedValueEditor _MaxHeightEditor;
		readonly TypedValueEditor _MaxWidthEditor;
		readonly TypedValueEditor _HeightEditor;
		readonly TypedValueEditor _WidthEditor;

		public RelativeSizeEditor(IServiceProvider provider, object component) : base(provider, showLabels: false)
		{
			// Width is added based only on whether Height is found. If the check fails, both
			// fields stay null, and ArrangeItems takes that as the signal to use the one-row
			// layout.
			if (component is ItemDesignerBase item && item.GetProperties().Find("Height", true) != null)
			{
				_HeightEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, Resources.SmartPanels.DvChart.HeightLabel, component, "Height");
				_WidthEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, Resources.SmartPanels.DvChart.WidthLabel, component, "Width");
				Controls.Add(_HeightEditor);
				Controls.Add(_WidthEditor);
			}
			_MaxHeightEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, Resources.SmartPanels.DvChart.MaxHeightLabel, component, "MaxHeight");
			_MaxWidthEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, Resources.SmartPanels.DvChart.MaxWidthLabel, component, "MaxWidth");

			Controls.Add(_MaxHeightEditor);
			Controls.Add(_MaxWidthEditor);
			ArrangeItems();
		}

		/// <summary>
		/// Example: with Width 300 and a gutter of 10, each editor is 150 - 5 = 145 wide, the left
		/// column sits at 0 and the right at 155, leaving a 10-pixel gap. Integer division makes
		/// odd gutters shrink: with a gutter of 9, each editor is 146 wide, the right column starts
		/// at 154, and the gap is 8.
		/// </summary>
		private void ArrangeItems()
		{

			if(_HeightEditor != null)
			{
				int hVerticalGutter = LayoutUtils.GetGutter(ControlRendering, _HeightEditor, _WidthEditor);

				_HeightEditor.Top = 0;
				_HeightEditor.Width = Width / 2 - hVerticalGutter / 2;
				_HeightEditor.Left = 0;

				_WidthEditor.Top = 0;
				_WidthEditor.Width = Width / 2 - hVerticalGutter / 2;
				_WidthEditor.Left = Width / 2 + hVerticalGutter / 2;

				// The row of maximums starts below the Width editor, so the first row's height is
				// taken from that editor alone.
				_MaxHeightEditor.Top = _WidthEditor.Bottom;
				_MaxHeightEditor.Width = Width / 2 - hVerticalGutter / 2;
				_MaxHeightEditor.Left = 0;

				_MaxWidthEditor.Top = _WidthEditor.Bottom;
				_MaxWidthEditor.Width = Width / 2 - hVerticalGutter / 2;
				_MaxWidthEditor.Left = Width / 2 + hVerticalGutter / 2;
			}
			else
            {
				int hVerticalGutter = LayoutUtils.GetGutter(ControlRendering, _MaxHeightEditor, _MaxWidthEditor);

				_MaxHeightEditor.Top = 0;
				_MaxHeightEditor.Width = Width / 2 - hVerticalGutter / 2;
				_MaxHeightEditor.Left = 0;

				_MaxWidthEditor.Top = 0;
				_MaxWidthEditor.Width = Width / 2 - hVerticalGutter / 2;
				_MaxWidthEditor.Left = Width / 2 + hVerticalGutter / 2;
			}			
			// The MaxWidth editor sits in the last row in both layouts, so its bottom edge gives
			// the height needed to show every editor.
			Height = _MaxWidthEditor.Bottom;
		}

		/// <summary>
		/// Re-runs the layout so both columns keep half the new width each.
		/// </summary>
		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			ArrangeItems();
		}
	}
}
