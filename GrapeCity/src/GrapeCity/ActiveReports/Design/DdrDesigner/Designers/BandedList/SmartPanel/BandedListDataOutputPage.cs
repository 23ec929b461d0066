/*
 * Shows a single editor for the banded list's data element name and output on a smart panel page.
 * The constructor hands the base page its panel key and then builds and adds the editor.
 */
using System;
using System.ComponentModel.Design;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.BandedList.SmartPanel
{
    /// <summary>
    /// Settings page for the banded list's data element name and output, hosted in the smart panel.
    /// </summary>
    internal sealed class BandedListDataOutputPage : BandedListPageBase
    {
        private ElementNameAndOutputEditor _elementNameEditor;


        public BandedListDataOutputPage(BandedListDesigner smartTag)
            :
            base(smartTag, "DataOutput_Panel")
        {
            InitializeComponent();
        }

        #region Editors
        /// <summary>
        /// The editor is built from the base page's ServiceProvider and ReportItem, so this runs
        /// only after the base constructor has finished.
        /// </summary>
        private void InitializeComponent()
        {
            _elementNameEditor = new ElementNameAndOutputEditor(ServiceProvider, ReportItem, true, true);
            using(new SuspendLayoutTransaction(this))
            {
                Controls.Add(_elementNameEditor);
            }
        }
        #endregion
        public override Guid UserContext => SmartPanelContexts.BandedListSPDataOutputContext;
    }
}
