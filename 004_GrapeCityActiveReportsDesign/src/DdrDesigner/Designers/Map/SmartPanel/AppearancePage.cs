/*
 * Adds a single shadow offset editor to the subitem appearance page, placed after whatever
 * controls the base page creates for the same designer.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map.SmartPanel.MapPages;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using System;
using System.Windows.Forms;
using MapResources = GrapeCity.ActiveReports.Design.Resources.MapSmartPanel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map.SmartPanel
{
    internal static class SubitemPages
    {
        public class AppearancePage : AppearancePage<SubItemDesigner>
        {
            public AppearancePage(IServiceProvider serviceProvider)
                : base(serviceProvider)
            {
            }

            protected override void InitializeControls(Control.ControlCollection controls, SubItemDesigner designer)
            {
                base.InitializeControls(controls, designer);
                // The table has one row of two cells, and the second cell is null, so the shadow
                // offset editor is the only editor in that row.
                AddTable(new TypedValueEditor[,]
                {
                    { CreateEditor(MapResources.ShadowOffsetLabel,designer,GrapeCity.ActiveReports.Design.Styles.ShadowOffset), null},
                });
            }
        }
    }
}
