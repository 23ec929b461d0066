/*
 * Builds the Categories section of the chart grouping step: a titled group box with a two-row
 * table holding a group-by combo box filled from the view model's fields and a sorting combo box
 * filled from its sorting values. The constructor must create the controls before BindToModel
 * runs, because BindToModel binds each combo box two-way to the view model's GroupBy and
 * SortingValue through typed combo box adapters.
 */
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.Chart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.ActiveReports.Viewer.Common.Internal;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Views.Grouping.Chart
{
    internal class ChartDataGroupingsCategories : DataWizardPanel
    {
        private readonly ChartDataGroupingsCategoriesViewModel _viewModel;
        private ComboBox _groupBy;
        private ComboBox _sorting;

        public ChartDataGroupingsCategories(ChartDataGroupingsCategoriesViewModel viewModel, DataWizardUiFactory ui) : base(ui)
        {
            _viewModel = viewModel;
            InitializeComponent();
            BindToModel();
        }

        /// <summary>
        /// Replaces the name given during construction with DefaultFocus, the same name
        /// TableColumnsControl gives its header text box; if the combo box was never created, this
        /// does nothing.
        /// </summary>
        public void SetFocusName()
        {
            if(_groupBy != null) {
                _groupBy.Name = "DefaultFocus";
            }
        }

        private void InitializeComponent()
        {
            SuspendLayout();
            Dock = DockStyle.Top;
            Padding = new Padding(0, 0, 0, 33);
            AutoScaleMode = AutoScaleMode.Dpi;
            AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);

            _groupBy = CreateComboBox(_viewModel.Fields.Cast<object>().ToArray());
            _groupBy.Name = "Categories_GroupBy_Name";
            _groupBy.AccessibleName = "Categories_GroupBy";

            _sorting = CreateComboBox(_viewModel.SortingValues.Cast<object>().ToArray());
            _sorting.AccessibleName = "Categories_Sorting";

            TableLayoutPanel contentPanel = new TableLayoutPanel
            {
                RowCount = 2,
                ColumnCount = 3,
                AutoSize = true,
                Dock = DockStyle.Top,
                Margin = Padding.Empty,
                Padding = new Padding(0, 0, 0, 24)
            };
            contentPanel.RowStyles.Add(DataWizardUiFactory.RowAuto());
            contentPanel.RowStyles.Add(DataWizardUiFactory.RowAuto());

            contentPanel.ColumnStyles.Add(DataWizardUiFactory.Column(125));
            contentPanel.ColumnStyles.Add(DataWizardUiFactory.ColumnAuto());
            contentPanel.ColumnStyles.Add(DataWizardUiFactory.ColumnFill());

            contentPanel.Controls.Add(CreateLabel(DataBindingWizardResources.GroupByCaption), 0, 0);
            contentPanel.Controls.Add(CreateLabel(DataBindingWizardResources.SortingCaption), 0, 1);

            contentPanel.Controls.Add(_groupBy, 1, 0);
            contentPanel.Controls.Add(_sorting, 1, 1);

            GroupBox groupBox = DataWizardUiFactory.Group(DataBindingWizardResources.CategoriesTitle, contentPanel);
            groupBox.Font = DataWizardUiFactory.TextFont;
            groupBox.Dock = DockStyle.Top;
            groupBox.AutoSize = true;

            Controls.Add(groupBox);

            ResumeLayout();
        }

        private Label CreateLabel(string title) => DataWizardUiFactory.Label(title, l =>
        {
            l.Padding = ViewSettings.GroupRadioButtonMargin;
            l.Dock = DockStyle.Top;
            l.AutoSize = true;
        });

        private ComboBox CreateComboBox(object[] items)
        {
            ComboBox comboBox = DataWizardUiFactory.ComboBox(false, false);
            comboBox.DisplayMember = nameof(GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.SortingItem.Name);
            comboBox.Width = 360;
            comboBox.Margin = ViewSettings.GroupComboBoxMargin;
            comboBox.Dock = DockStyle.Top;
            comboBox.Items.AddRange(items);

            return comboBox;
        }

        private void BindToModel()
        {
            // Clearing first means that if BindToModel runs again, the panel holds only these two
            // bindings and none of the earlier ones.
            ClearBindings();

            AddBindings(
                _groupBy.TwoWayBind(_viewModel, m => m.GroupBy, (vm, value) => vm.GroupBy = value, new ComboBoxValueAdapter<ISchemaField>(_groupBy)),
                _sorting.TwoWayBind(_viewModel, m => m.SortingValue, (vm, value) => vm.SortingValue = value, new ComboBoxValueAdapter<SortingItem>(_sorting))
            );
        }
    }
}
