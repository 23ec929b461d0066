/*
 * Builds the axis title page: a title text editor, a font editor and a padding editor for the
 * selected axis. All are stacked under a heading in a single scrolling column.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Design.DdrDesigner.Extensability.UI;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.PageReportModel.DV;
using GrapeCity.ActiveReports.Design.DdrDesigner.EventSink;
using GrapeCity.ActiveReports.Design.DdrDesigner.Dialog;
using GrapeCity.ActiveReports.Internal;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
    internal class ChartAxisTitlePage : ChartPageBase
    {
        public ChartAxisTitlePage(DvChartDesigner chartDesigner) 
            : base(chartDesigner, false, "AxisTitle_Panel")
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// The font and padding editors work directly on axis.TitleStyle, so an AxisDesigner must
        /// be selected. Stack returns one control holding all five, and AutoScroll lets the page
        /// scroll when that column is taller than the panel.
        /// </summary>
        private void InitializeComponent()
        {
            this._headingLabel = new Services.UI.DesignerActionUI.Controls.ChildPanelHeadingLabel(this.ServiceProvider);

            AxisDesigner axis = this.ChartDesigner.SelectedItem as AxisDesigner;

            ComponentProperty axisTitle = ComponentProperty.Create(axis, "Title");
            this._axisTitle = new Services.UI.DesignerActionUI.Controls.TypedValueEditor(this.ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.TitleTextLabel, axisTitle);

            this._styleFontEditor = new Services.UI.DesignerActionUI.Controls.StyleFontEditor(this.ServiceProvider, axis.TitleStyle, this.Chart, true, true, true);

            this._paddingEditorLabel = new Services.UI.DesignerActionUI.Controls.ControlGroupHeadingLabel(this.ServiceProvider);
            this._paddingEditorLabel.Text = DvChartSmartPanel.PaddingGroupLabel;
            this._paddingEditor = new Designers.PaddingEditControl(this.ServiceProvider, axis.TitleStyle.Padding);

            this._headingLabel.Text = DvChartSmartPanel.TitlePageHeading;

            using (new Controls.SuspendLayoutTransaction(this))
            {
                this.Controls.Clear();
                this.Controls.Add(Stack(true, this._headingLabel, this._axisTitle, this._styleFontEditor, this._paddingEditorLabel, this._paddingEditor));

                this.AutoScroll = true;
            }
        }

        public override Guid UserContext
        {
            get { return SmartPanelContexts.DvChartAxisTitleContext; }
        }
    }
}
