/*
 * Shows a chart's series grouping options inside one titled group: a group-by field, a sort order
 * and, when the model allows it, a layout type chosen with radio buttons. The constructor builds
 * the controls from the model's Fields and SortingValues and then binds them, so the model has to
 * be ready before construction. BindToModel clears any earlier bindings and two-way binds each
 * control to the ChartSeriesViewModel. The layout binding is added only when IsLayoutTypeAvailable
 * has created the radio panel.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    using Design.DataBindingWizard.ViewModels.Grouping.Chart;
    using ActiveReports.Design.DataBindingWizard;
    using Design.DdrDesigner.Services.Infrastructure.ReportData;
    using System.Linq;
    using System.Windows.Forms;
    using Viewer.Common.Internal;

    internal class SeriesGroupingEditor : BindableControl
    {
        #region Private members

        private readonly ChartSeriesViewModel _viewModel;

        private ComboBox _groupBy;

        private ComboBox _sorting;

        private TableLayoutPanel _layoutType;

        #endregion

        public SeriesGroupingEditor(ChartSeriesViewModel viewModel, DesignControlFactory ui) : base(ui)
        {
            _viewModel = viewModel;
            InitializeComponent();
            BindToModel();
        }

        /// <summary>
        /// Sets a DefaultFocus for the editor
        /// </summary>
        public void SetFocusName()
        {
            // Replaces the Series_GroupBy_Name given during construction with DefaultFocus;
            // nothing happens before the combo box exists.
            if (_groupBy != null)
            {
                _groupBy.Name = "DefaultFocus";
            }
        }

        private void InitializeComponent()
        {
            SuspendLayout();

            Dock = DockStyle.Top;
            AutoScaleMode = AutoScaleMode.Dpi;
            AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            _groupBy = CreateComboBox(_viewModel.Fields.Cast<object>().ToArray());
            _groupBy.Name = "Series_GroupBy_Name";
            _groupBy.AccessibleName = "Series_GroupBy";
            _sorting = CreateComboBox(_viewModel.SortingValues.Cast<object>().ToArray());
            _sorting.AccessibleName = "Series_Sorting";

            var layoutPanel = new TableLayoutPanel
            {
                RowCount = 3,
                ColumnCount = 3,
                AutoSize = true,
                Dock = DockStyle.Top,
                Margin = Padding.Empty,
                Padding = Padding.Empty
            };
            layoutPanel.RowStyles.Add(DesignControlFactory.RowAuto());
            layoutPanel.RowStyles.Add(DesignControlFactory.RowAuto());
            layoutPanel.RowStyles.Add(DesignControlFactory.RowAuto());
            layoutPanel.ColumnStyles.Add(DesignControlFactory.Column(125));
            layoutPanel.ColumnStyles.Add(DesignControlFactory.ColumnAuto());
            layoutPanel.ColumnStyles.Add(DesignControlFactory.ColumnFill());

            layoutPanel.Controls.Add(CreateLabel(DataBindingWizardResources.GroupByCaption, LayoutConstants.GroupRadioButtonMargin), 0, 0);
            layoutPanel.Controls.Add(CreateLabel(DataBindingWizardResources.SortingCaption, LayoutConstants.GroupRadioButtonMargin), 0, 1);
            layoutPanel.Controls.Add(_groupBy, 1, 0);
            layoutPanel.Controls.Add(_sorting, 1, 1);

            if (_viewModel.IsLayoutTypeAvailable)
            {
                AddGroupingType(layoutPanel);
            }

            var group = DesignControlFactory.Group(DataBindingWizardResources.SeriesTitle, layoutPanel);
            group.Font = DesignControlFactory.TextFont;
            group.Dock = DockStyle.Top;
            group.AutoSize = true;

            Controls.Add(group);

            ResumeLayout();
        }

        /// <summary>
        /// Fills row 2 of the outer three-column table, with the label in column 0 and the radio
        /// panel in column 1.
        /// </summary>
        private void AddGroupingType(TableLayoutPanel table)
        {
            table.Controls.Add(CreateLabel(DataBindingWizardResources.LayoutTypeCaption, new Padding(1)), 0, 2);
            
            // Two rows are declared here; when a third radio button is added at row 2, the panel
            // adds a row to hold it.
            _layoutType = new TableLayoutPanel
            {
                RowCount = 2,
                ColumnCount = 1,
                AutoSize = true,
                Dock = DockStyle.Top,
                Margin = Padding.Empty,
                Padding = new Padding(0, 0, 0, 4)
            };

            _layoutType.RowStyles.Add(DesignControlFactory.RowAuto());
            _layoutType.RowStyles.Add(DesignControlFactory.RowAuto());
            _layoutType.ColumnStyles.Add(DesignControlFactory.ColumnFill());

            var button = CreateRadioButton(DataBindingWizardResources.LayoutTypeCluster, LayoutConstants.GroupRadioButtonMargin);
            _layoutType.Controls.Add(button, 0, 0);
            button = CreateRadioButton(DataBindingWizardResources.LayoutTypeStack, LayoutConstants.GroupRadioButtonMargin);
            _layoutType.Controls.Add(button, 0, 1);
            // The percentage stack option is offered only when the model allows it, so the panel
            // holds either two or three radio buttons.
            if (_viewModel.IsPercentageStackLayoutAvailable)
            {
                button = CreateRadioButton(DataBindingWizardResources.LayoutTypePercentageStack, LayoutConstants.GroupRadioButtonMargin);
                _layoutType.Controls.Add(button, 0, 2);
            }

            table.Controls.Add(_layoutType, 1, 2);
        }

        private Label CreateLabel(string title, Padding padding)
        {
            return DesignControlFactory.Label(title, label =>
            {
                label.Padding = padding;
                label.Dock = DockStyle.Top;
            });
        }

        private RadioButton CreateRadioButton(string title, Padding padding)
        {
            return DesignControlFactory.RadioButton(title, rb =>
            {
                rb.Margin = Padding.Empty;
                rb.Padding = padding;
                rb.Dock = DockStyle.Top;
            });
        }

        /// <summary>
        /// The items are the model's own objects, and DisplayMember shows each one's Name property.
        /// </summary>
        private ComboBox CreateComboBox(object[] items)
        {
            var comboBox = DesignControlFactory.ComboBox(false, false);
            comboBox.DisplayMember = "Name";
            comboBox.Width = 360;
            comboBox.Margin = LayoutConstants.GroupComboBoxMargin;
            comboBox.Dock = DockStyle.Top;
            comboBox.Items.AddRange(items);

            return comboBox;
        }

        private void BindToModel()
        {
            // Clearing first stops repeated calls from stacking duplicate bindings on the same
            // controls.
            ClearBindings();

            AddBindings(
                _groupBy.TwoWayBind(_viewModel,
                    m => m.GroupBy,
                    (vm, value) => vm.GroupBy = value,
                    new ComboBoxValueAdapter<ISchemaField>(_groupBy)),
                _sorting.TwoWayBind(_viewModel,
                    m => m.SortingValue,
                    (vm, value) => vm.SortingValue = value,
                    new ComboBoxValueAdapter<SortingOption>(_sorting)));

            // _layoutType is null unless this flag was true during construction, so the flag must
            // read the same here as it did then.
            if (_viewModel.IsLayoutTypeAvailable)
            {
                AddBindings(
                    _layoutType.TwoWayBind(_viewModel,
                        m => m.LayoutType,
                        (vm, value) => vm.LayoutType = value,
                        new RadioButtonsContainerAdapter<LayoutType>(_layoutType)));
            }
        }
    }
}
