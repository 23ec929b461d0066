/*
 * Builds the General page of the table-of-contents smart panel, which holds only a name and
 * tooltip editor for the TOC report item.
 */
using System;
using System.Runtime.ConstrainedExecution;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Core;
using GrapeCity.ActiveReports.Design.Core.Services.Theme;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Styles;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ToC
{
    internal static partial class ToCPages
    {
        internal class GeneralPage : ToCPageBase
        {
            /// <summary>
            /// General_Panel is the UI state name handed to the base page.
            /// </summary>
            public GeneralPage(IServiceProvider provider, TocDesigner designer)
                : base(provider, designer, "General_Panel")
            { }

            protected override void InitializeControls(Control.ControlCollection controls, ItemDesignerBase designer)
            {
                // The stored TocDesigner's report item is used; the designer argument goes unread.
                controls.Add(new ReportItemNameAndToolTipEditor(ServiceProvider, TocDesigner.ReportItem));
            }
        }
    }
}
