/*
 * Toolbar for stepping through preview pages. The constructor gives the four arrow buttons their
 * icons, and BindToModel wires the page text box and the buttons to a PageSetupViewModel.
 * BindToModel throws on a null model, so it must be called only once the view model exists.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.ActiveReports.Viewer.Common.Properties;
using GrapeCity.Viewer.Common.ViewModel;

namespace GrapeCity.ActiveReports.Viewer.Common.Views.PageSetupViews
{
    internal partial class PreviewNavigationToolStrip : ToolStrip
    {
        public PreviewNavigationToolStrip()
        {
            InitializeComponent();
            // These assignments must run after InitializeComponent, which creates the buttons, and
            // they replace any image the designer resources applied.
            tsbFirstPage.Image = global::GrapeCity.ActiveReports.Viewer.Common.Properties.Resources.CmdIcon_firstpage;
            tsbPrevPage.Image = global::GrapeCity.ActiveReports.Viewer.Common.Properties.Resources.CmdIcon_previouspage;
            tsbNextPage.Image = global::GrapeCity.ActiveReports.Viewer.Common.Properties.Resources.CmdIcon_nextpage;
            tsbLastPage.Image = global::GrapeCity.ActiveReports.Viewer.Common.Properties.Resources.CmdIcon_lastpage;
        }

        public void BindToModel(PageSetupViewModel viewModel)
        {
            if (viewModel == null)
            {
                throw new ArgumentNullException(nameof(viewModel));
            }

            // The setter lambda writes the model's page text into the box; edits go back to the
            // model only through the KeyDown handler below.
            tstbCurrent.Bind(viewModel, m => m.CurrentPageAndCount, (box, s) => box.Text = s);
            tstbCurrent.KeyDown += (_, e) =>
            {
                // Typed text reaches the model only when Return is pressed, so the model is not
                // updated on every keystroke.
                if (e.KeyCode == Keys.Return)
                {
                    viewModel.CurrentPageAndCount = tstbCurrent.Text;
                }
            };
            tsbFirstPage.Bind(viewModel.GoFirstPage);
            tsbPrevPage.Bind(viewModel.GoPreviousPage);
            tsbNextPage.Bind(viewModel.GoNextPage);
            tsbLastPage.Bind(viewModel.GoLastPage);
        }
    }
}
