/*
 * Builds the page that edits the selected axis's label font and padding, and rebuilds it whenever
 * that axis raises TypeChanged. The subscribed axis is kept in _axis so that a rebuild can move
 * the handler and disposal can remove it, even after the selection changes.
 */
using GDI = System.Drawing;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources.SmartPanels;
using GrapeCity.ActiveReports.PageReportModel;
using ChartAxis = GrapeCity.ActiveReports.PageReportModel.DV.Axis;
using Res = GrapeCity.ActiveReports.Design.Resources.SmartPanels;


namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	internal class ChartAxisLabelsAppearancePage : ChartPageBase
	{
		StyleFontEditor _styleFontEditor;
		ControlGroupHeadingLabel _paddingEditorLabel;
		PaddingEditControl _paddingEditor;
		AxisDesigner _axis;

		public ChartAxisLabelsAppearancePage(DvChartDesigner chartDesigner)
			: base(chartDesigner, false, "AxisLabelsAppearance_Panel")
		{
			InitializeComponent();
		}

		/// <summary>
		/// The handler on the previous _axis is removed first in case the selection moved. Removing
		/// it from the current axis before adding it keeps exactly one subscription when
		/// Axis_TypeChanged reruns this method on the same axis.
		/// </summary>
		void InitializeComponent()
		{
			var axis = ChartDesigner.SelectedItem as AxisDesigner;
			if (_axis != null)
				_axis.TypeChanged -= Axis_TypeChanged;
			axis.TypeChanged -= Axis_TypeChanged;
			axis.TypeChanged += Axis_TypeChanged;
			_axis = axis;

			_styleFontEditor = new StyleFontEditor(ServiceProvider, axis.LabelStyle, Chart, true, true, true);

			_paddingEditorLabel = new ControlGroupHeadingLabel(ServiceProvider) { Text = Res.DvChart.PaddingGroupLabel };

			_paddingEditor = new PaddingEditControl(ServiceProvider, axis.LabelStyle.Padding);

			using (new SuspendLayoutTransaction(this))
			{
				Controls.Clear();
				Controls.Add(Stack(true, new Control[] {
					_styleFontEditor,
					_paddingEditorLabel,
					_paddingEditor
				}));
				AutoScroll = true;
			}
		}

		/// <summary>
		/// Unsubscribes from the axis this page subscribed to, even if the selection has since moved.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			var axis = _axis;
			if (axis != null)
			{
				axis.TypeChanged -= Axis_TypeChanged;
			}
			base.Dispose(disposing);
		}

		private void Axis_TypeChanged(object sender, EventArgs e)
		{
			InitializeComponent();
		}

		public override Guid UserContext
		{
			get
			{
				return Win.Internal.SmartPanelContexts.DvChartPlotLabelsGeneralContext;
			}
		}
	}
}
