/*
 * Builds two designer panels for a bullet chart report item. One holds property editors for the
 * Value and TargetValue properties, and the other holds a name editor and a ToolTip editor. Each
 * panel passes its designer and a panel key to the base class. Its constructor then creates
 * editors against Designer.ReportItem and adds them as one stacked control while layout is
 * suspended.
 */
using System.Collections.Generic;
using System.Windows.Forms;

using GrapeCity.ActiveReports.Dashboard.Design;
using GrapeCity.ActiveReports.Design.Resources.Dashboard;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class BulletChartDataPanel : BulletChartPanelBase
    {
        //----------------------------------------------------------------------
        public BulletChartDataPanel(
         BulletChartDesigner designerComponent) : base(designerComponent, "Data_Panel")
        {
            // This runs after the base constructor has finished, and the editors below read
            // ServiceProvider and Designer.
            InitializeControls();
        }

        //----------------------------------------------------------------------
        private void InitializeControls()
        {
            // Each editor is tied to the report item through a property name string, so the string
            // must match the item's property name exactly.
            var valueExpressionEditor = new PropertyEditor(
                ServiceProvider,
                Resources.BulletChartSmartPanelValueLabel,
                Designer.ReportItem,
                "Value");

            var targetValueExpressionEditor = new PropertyEditor(
                ServiceProvider,
                Resources.BulletChartSmartPanelTargetValueLabel,
                Designer.ReportItem,
                "TargetValue");

            // The stack is added inside the using block, so layout resumes only when the suspender
            // is disposed, after the control is in place.
            using (new LayoutSuspender(this, true))
            {
                Controls.Add(
                 Stack(valueExpressionEditor, targetValueExpressionEditor));
            }
        }
    }

    //--------------------------------------------------------------------------
    internal sealed class GeneralPanel2 : BulletChartPanelBase
    {
        //----------------------------------------------------------------------
        public GeneralPanel2(
         BulletChartDesigner designerComponent) : base(designerComponent, "General_Panel")
        {
            InitializeControls();
        }

        //----------------------------------------------------------------------
        private void InitializeControls()
        {
            // The name editor comes from a base helper rather than a PropertyEditor, so the item's
            // name is edited through its own control.
            var nameControl = CreateReportItemNameEditor(Designer.ReportItem);

            var tooltipControl = new PropertyEditor(
                ServiceProvider,
                Resources.BulletChartSmartPanelTooltipLabel,
                Designer.ReportItem,
                "ToolTip");

            using (new LayoutSuspender(this, true))
            {
                // Only this Stack call passes a leading true; the data panel's call passes just
                // the two editors.
                Controls.Add(
                 Stack(true, nameControl, tooltipControl));
            }
        }
    }
}
