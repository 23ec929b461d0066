/*
 * Shows a smart panel page for the title of the legend selected in the chart designer: a heading,
 * an editor bound to the legend's Title property and a font editor for its TitleStyle, stacked
 * vertically by the base class.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using StackLayoutManager = GrapeCity.ActiveReports.Design.Controls.StackLayoutManager;
using StackLayoutDirection = GrapeCity.ActiveReports.Design.Controls.StackLayoutDirection;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
    using StyleFontEditor = GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.StyleFontEditor;
    /// <summary>
    /// Data Visualization chart legend Title designer action page in the smart panel
    /// </summary>
    internal class ChartLegendTitlePage : ChartPageBase
    {
        private ChildPanelHeadingLabel _headingLabel;
        private TypedValueEditor _typedValueChartTitle;
        private StyleFontEditor _styleFontEditor;

        public ChartLegendTitlePage(DvChartDesigner designer)
            : base(designer, "Title_Panel")
        {
            InitializeComponent();
        }

        /// <summary>
        /// Needs the selected item to be a LegendDesigner; otherwise selectedLegend is null and
        /// reading TitleStyle throws. Controls are added top to bottom in display order.
        /// </summary>
        private void InitializeComponent()
        {
            var selectedLegend = ChartDesigner.SelectedItem as LegendDesigner;

            var titleProperty = ComponentProperty.Create(selectedLegend, "Title");

            this._typedValueChartTitle = new TypedValueEditor(this.ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.TitleTextLabel, titleProperty);

            this._headingLabel = new ChildPanelHeadingLabel(ServiceProvider);

            this._styleFontEditor = new StyleFontEditor(
                this.ServiceProvider,
                selectedLegend.TitleStyle,
                this.Chart,
                true,
                true,
                true);

            using (new GrapeCity.ActiveReports.Design.Controls.SuspendLayoutTransaction(this))
            {
                this.Controls.Clear();
                this._headingLabel.Text = DvChartSmartPanel.TitlePageHeading;
                this.Controls.Add(this._headingLabel);
                this.Controls.Add(this._typedValueChartTitle);
                this.Controls.Add(this._styleFontEditor);
            }
        }

        /// <inheritdoc />
        public override Guid UserContext
        {
            get
            {
                return SmartPanelContexts.DvChartLegendTitleContext;
            }
        }
    }
}
