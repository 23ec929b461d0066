/*
 * Stacks a header over the categories and series grouping editors, each added only when the model
 * reports it available; the first one added calls SetFocusName.
 */
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class ChartGroupingsPanel : BindableControl
    {
        public ChartGroupingsPanel(ChartDataViewModel viewModel, DesignControlFactory ui) : base(ui)
        {
            InitializeComponent(viewModel);
        }

        private void InitializeComponent(ChartDataViewModel viewModel)
        {
            SuspendLayout();
            Dock = DockStyle.Fill;
            AutoScaleMode = AutoScaleMode.Dpi;
            AutoScaleDimensions = new SizeF(96, 96);

            TableLayoutPanel pairs =
                new TableLayoutPanel { RowCount = 3, ColumnCount = 1, Dock = DockStyle.Fill, Margin = Padding.Empty, Padding = Padding.Empty };
            pairs.RowStyles.Add(DesignControlFactory.RowAuto());
            pairs.RowStyles.Add(DesignControlFactory.RowAuto());
            pairs.RowStyles.Add(DesignControlFactory.RowAuto());

            var label = DesignControlFactory.Header(DataBindingWizardResources.ChartDataGroupingsTitle);
            label.Margin = Padding.Empty;
            pairs.Controls.Add(label, 0, 0);

            var row = 1;
            if (viewModel.IsCategoriesAvailable)
            {
                var viewer = new CategoriesPanel(viewModel.CategoriesViewModel, Ui)
                { AutoSize = true };
                viewer.SetFocusName();
                pairs.Controls.Add(viewer, 0, row);
                row++;
            }

            if (viewModel.IsSeriesAvailable)
            {
                var viewer =
                    new SeriesGroupingEditor(viewModel.SeriesViewModel, Ui)
                    { AutoSize = true };

                if (!viewModel.IsCategoriesAvailable)
                    viewer.SetFocusName();

                pairs.Controls.Add(viewer, 0, row);
                row++;
            }

            Controls.Add(pairs);
            ResumeLayout(true);
        }
    }
}
