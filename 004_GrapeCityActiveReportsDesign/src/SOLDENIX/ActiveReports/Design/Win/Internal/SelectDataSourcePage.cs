/*
 * A wizard page that stacks a heading above the tile panel for picking a data source, and passes
 * its view model to that panel.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
  using System.Drawing;
  using System.Windows.Forms;
    using GrapeCity.ActiveReports.Design.DataBindingWizard;

    /// <exclude/>
    internal partial class SelectDataSourcePage : BindingPanelBase
    {
    #region Constructors (1)

        public SelectDataSourcePage(SelectDataSourceViewModel viewModel, BindingContext ui) : base(ui)
        {
            this._viewModel = viewModel;
            InitializeComponent();
        }

    #endregion Constructors

    #region Methods (1)

    #region Private Methods (1)

        private void InitializeComponent()
        {
            SuspendLayout();
            Padding = Padding.Empty;
            Margin = new Padding(0, 3, 0, 3);
            AutoScaleMode = AutoScaleMode.Dpi;
            AutoScaleDimensions = new SizeF(96F, 96F);

            Label chooseDataSourceLabel = Ui.Header(DataBindingWizardResources.SelectDataSourceTitle);
            DataSourceTypePanel dataSourcesList = new DataSourceTypePanel(this._viewModel, Ui)
            {
                Dock = DockStyle.Fill,
                Margin = new Padding(0, 3, 0, 3)
            };

            TableLayoutPanel wizardPanel = Ui.VStack(chooseDataSourceLabel, dataSourcesList);
            Controls.Add(wizardPanel);
            ResumeLayout(true);
        }

    #endregion Private Methods

    #endregion Methods
    }
}
