/*
 * Shows a slice action's slicers as a grid with Name, Type and Value columns that fills the whole
 * panel. The grid edits value.Slicers directly, and OnLayout resizes it to the client area on each
 * layout pass.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common.SmartPanel.Base;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common.SmartPanel
{
	internal partial class SliceActionEditor : LayoutPanel2
	{
		public SliceActionEditor(IServiceProvider serviceProvider, DesignSliceAction value)
			: base(serviceProvider)
		{
			_sliceActionsEditor = new DataGridCollectionEditor<global::GrapeCity.ActiveReports.PageReportModel.Slicer, DesignSlicer>(serviceProvider, value.Slicers, CommonSmartPanel.SliceActionEditor_SlicersTitle);
			_sliceActionsEditor.AddColumn("Name", CommonSmartPanel.SliceActionEditor_SlicerName);
			_sliceActionsEditor.AddColumn("Type", CommonSmartPanel.SliceActionEditor_SlicerType);
			_sliceActionsEditor.AddColumn("Value", CommonSmartPanel.SliceActionEditor_SlicerValue);

			Controls.Add(_sliceActionsEditor);
		}

		protected override void OnLayout(LayoutEventArgs e)
		{
			var width = ClientRectangle.Width;
			var height = ClientRectangle.Height;
			_sliceActionsEditor.SetBounds(0, 0, width, height);
		}
	}
}
