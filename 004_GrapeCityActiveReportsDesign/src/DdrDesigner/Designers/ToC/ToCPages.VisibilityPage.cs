/*
 * Builds the Visibility page of the table-of-contents smart panel with one visibility editor for
 * the TOC report item.
 */
using System;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using Label = GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.ControlGroupHeadingLabel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ToC
{
    internal static partial class ToCPages
    {
        /// <summary>
        /// Implements Visibility page of SmartPanel.
        /// </summary>
        internal class VisibilityPage : ToCPageBase
        {
            /// <summary>
            /// Visibility_Panel names this page's UI state in the base page.
            /// </summary>
            public VisibilityPage(IServiceProvider provider, TocDesigner designer)
                : base(provider, designer, "Visibility_Panel")
            { }

            protected override void InitializeControls(System.Windows.Forms.Control.ControlCollection controls,
                ItemDesignerBase designer)
            {
                // The editor works through a VisibilityWrapper that pairs the item's Visibility
                // object with the item itself, rather than taking Visibility alone.
                controls.Add(new VisibilityEditor(ServiceProvider, new VisibilityWrapper(TocDesigner.ReportItem.Visibility, TocDesigner.ReportItem)));
            }
        }
    }
}
