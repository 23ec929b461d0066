/*
 * Builds the legend appearance page, with border, font and fill editors bound to either a global
 * legend designer or a per-legend designer. Passing false to the base skips its stack layout
 * manager, because this page adds its own Stack.
 */
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	internal partial class ChartLegendAppearancePage : ChartPageBase
	{
		public ChartLegendAppearancePage(DvChartDesigner chartDesigner, bool isGlobal) : base(chartDesigner, false, "Appearance_Panel")
		{
			this.InitializeComponent(isGlobal);
		}
		private void InitializeComponent(bool isGlobal)
		{
			IComponent selectedItem = base.ChartDesigner.SelectedItem;
			string text = isGlobal ? string.Empty : ((LegendDesigner)selectedItem).Component.Type.ToString();
			StyleDesignerEx textStyle = isGlobal ? ((GlobalLegendDesigner)selectedItem).TextStyle : ((LegendDesigner)selectedItem).TextStyle;
			LineStyleDesigner border = isGlobal ? ((GlobalLegendDesigner)selectedItem).Border : ((LegendDesigner)selectedItem).Border;
			StyleDesigner backgroundColor = isGlobal ? ((GlobalLegendDesigner)selectedItem).BackgroundColor : ((LegendDesigner)selectedItem).BackgroundColor;
			this._headingLabel = new ChildPanelHeadingLabel(ServiceProvider)
			{
				Text = DvChartSmartPanel.AppearancePageHeading
			};
			this._styleBorderEditor = new LineStyleEditor(ServiceProvider, border, DvChartSmartPanel.BorderGroupLabel);
			this._styleFontEditor = new StyleFontEditor(ServiceProvider, textStyle, this.Chart, true, true, true);
			this._styleFillEditor = new StyleBackgroundFillEditor(ServiceProvider, backgroundColor, this.Chart, true, false);
			List<Control> list = new List<Control>
			{
				this._headingLabel,
				this._styleBorderEditor,
				this._styleFontEditor,
				this._styleFillEditor
			};
			if (text == "Shape" || text == "Size")
			{
				DesignerActionPanel.PropertyInfo item = new DesignerActionPanel.PropertyInfo
				{
					Component = selectedItem,
					Label = DvChartSmartPanel.IconColorLabel,
					PropertyName = "IconColor"
				};
				list.Add(base.Row(1, new DesignerActionPanel.PropertyInfo[]
				{
					item
				}));
			}
			using (new SuspendLayoutTransaction(this))
			{
				base.Controls.Clear();
				base.Controls.Add(base.Stack(true, list.ToArray()));
			}
		}
		public override Guid UserContext
		{
			get
			{
				return SmartPanelContexts.DvChartLegendAppearanceContext;
			}
		}
	}
}
