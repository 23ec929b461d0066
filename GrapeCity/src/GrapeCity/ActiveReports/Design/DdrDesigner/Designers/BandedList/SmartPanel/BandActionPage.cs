/*
 * Builds a smart-panel page for editing the action of the band currently selected in the banded
 * list designer. Construction gets the selected band, wraps it and its Action in a DesignAction,
 * and fills the page with one ActionEditor docked to fill.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.BandedList.SmartPanel
{
    internal sealed class BandActionPage : BandedListPageBase
    {
        private ActionEditor _actionEditor;

        /// <summary>
        /// Initializes a new instance of the <see cref="BandActionPage"/> class given a <see cref="BandedListDesigner"/> instance.
        /// </summary>
        /// <param name="designer">The <see cref="BandedListDesigner"/>associated with the banded list.</param>
        public BandActionPage(BandedListDesigner designer)
            : base(designer, "Navigation_Panel")
        {
            InitializeComponent();
        }

        /// <summary>
        /// Throws when no band is selected, so the page can only be built while a band is selected.
        /// The stack layout manager goes into ComponentsToDispose so that it is disposed with the
        /// page.
        /// </summary>
        private void InitializeComponent()
        {
            Band selectedBand = BandedListDesigner.GetSelectedBand();
            if (selectedBand == null)
            {
                throw new Exception("There are no bands selected.");
            }
            _actionEditor = new ActionEditor(ServiceProvider, new DesignAction(BandedListDesigner.BandedListComponent.Site, selectedBand, selectedBand.Action), false);

            using (new SuspendLayoutTransaction(this))
            {
                Controls.Clear();

                _actionEditor.Dock = DockStyle.Fill;

                Controls.Add(_actionEditor);

                ComponentsToDispose.Add(new StackLayoutManager(this, ServiceProvider));
            }
        }

        /// <summary>
        /// Returns the User Context.
        /// </summary>
        public override Guid UserContext
        {
            get
            {
                // This is the same navigation context that BandedListNavigationPage reports.
                return SmartPanelContexts.BandedListSPNavigationContext;
            }
        }
    }
}
