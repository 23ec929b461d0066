/*
 * Builds the Data Output page of the table-of-contents smart panel from a single editor for the
 * report item's element name and output settings.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Core;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ToC
{
    internal static partial class ToCPages
    {
        /// <summary>
        /// Implements Data Output page of SmartPanel.
        /// </summary>
        internal class DataOutputPage : ToCPageBase
        {
            public DataOutputPage(IServiceProvider provider, TocDesigner designer)
                : base(provider, designer, "DataOutput_Panel")
            { }

            protected override void InitializeControls(Control.ControlCollection controls, ItemDesignerBase designer)
            {
                // The editor is bound to the stored TocDesigner's report item; the designer
                // parameter is not read.
                controls.Add(new ElementNameAndOutputEditor(ServiceProvider, TocDesigner.ReportItem, true, true));
            }
        }
    }

}
