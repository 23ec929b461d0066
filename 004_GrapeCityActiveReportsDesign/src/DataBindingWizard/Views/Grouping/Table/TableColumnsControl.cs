/*
 * Edits one table column in the grouping wizard: its header text, alignment, format, sorting and
 * five summary checkboxes (sum, count, min, average, max), laid out as labelled rows with the
 * checkboxes in a nested two-column panel. When a view model is set, each combo box list is
 * refilled from it and preselects its first item. Every editor is then bound two-way to the
 * matching view model property, and the checkboxes are enabled according to the column's field
 * type. A null view model clears the combo box selections and adds no bindings.
 */
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping;
using GrapeCity.ActiveReports.Viewer.Common.Internal;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Views.Grouping.Table
{
    internal class TableColumnsControl : CollectionItemEditor<TableColumnViewModel>
    {
        private TextBox _headerTextTextbox;
        private ComboBox _alignmentComboBox;
        private ComboBox _formatComboBox;
        private ComboBox _sortingComboBox;
        private CheckBox _sumCheckBox;
        private CheckBox _countCheckBox;
        private CheckBox _minCheckBox;
        private CheckBox _averageCheckBox;
        private CheckBox _maxCheckBox;       
        /// <summary>
        /// Holds the column currently being edited; BindToModel sets it and UpdateSummaries reads
        /// it, and it is null when no column is set.
        /// </summary>
        private TableColumnViewModel _viewModel;

        public TableColumnsControl(DataWizardUiFactory ui) : base(ui)
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            SuspendLayout();
            Margin = Padding.Empty;
            Padding = Padding.Empty;
            AutoScaleMode = AutoScaleMode.Dpi;
            AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            DoubleBuffered = true;

            TableLayoutPanel layout = CreateLayout();
            Controls.Add(layout);

            ResumeLayout(true);
        }

        private TableLayoutPanel CreateLayout()
        {
            _headerTextTextbox = DataWizardUiFactory.TextBox();
            // This is the same name the chart categories panel gives its group-by combo in
            // SetFocusName; from here, tab indices 1 to 9 run down the rows and then through the
            // checkboxes in the order sum, count, min, average, max.
            _headerTextTextbox.Name = "DefaultFocus";
            _headerTextTextbox.TabIndex = 1;

            _alignmentComboBox = DataWizardUiFactory.ComboBox();
            _alignmentComboBox.TabIndex = 2;

            _formatComboBox = DataWizardUiFactory.ComboBox();
            _formatComboBox.TabIndex = 3;

            _sortingComboBox = DataWizardUiFactory.ComboBox();
            _sortingComboBox.DisplayMember = nameof(SortingItem.Name);
            _sortingComboBox.TabIndex = 4;

            TableLayoutPanel summariesPanel = CreateSummariesPanel();

            TableLayoutPanel layout = DataWizardUiFactory.TableLayoutEditors(
                new[] { DataWizardUiFactory.ColumnAuto(), DataWizardUiFactory.ColumnPercent(100) },
                new[] { new Control[] { DataWizardUiFactory.Label(DataBindingWizardResources.TableColumnsHeaderTextLabel), _headerTextTextbox },
                        new Control[] { DataWizardUiFactory.Label(DataBindingWizardResources.TableColumnsAlignmentLabel),  _alignmentComboBox},
                        new Control[] { DataWizardUiFactory.Label(DataBindingWizardResources.TableColumnsFormatLabel), _formatComboBox },
                        new Control[] { DataWizardUiFactory.Label(DataBindingWizardResources.SortingLabel), _sortingComboBox },
                        new Control[] { DataWizardUiFactory.Label(DataBindingWizardResources.TableColumnsSummariesLabel), summariesPanel } });
            layout.Dock = DockStyle.Fill;
            return layout;
        }
        private TableLayoutPanel CreateSummariesPanel()
        {
            _sumCheckBox = DataWizardUiFactory.DefaultCheckBox(DataBindingWizardResources.TableColumnsSumCheckbox, DockStyle.Fill);
            _sumCheckBox.TabIndex = 5;
            _countCheckBox = DataWizardUiFactory.DefaultCheckBox(DataBindingWizardResources.TableColumnsCountCheckbox, DockStyle.Fill);
            _countCheckBox.TabIndex = 6;
            _minCheckBox = DataWizardUiFactory.DefaultCheckBox(DataBindingWizardResources.TableColumnsMinCheckbox, DockStyle.Top);
            _minCheckBox.TabIndex = 7;
            _averageCheckBox = DataWizardUiFactory.DefaultCheckBox(DataBindingWizardResources.TableColumnsAverageCheckbox, DockStyle.Fill);
            _averageCheckBox.TabIndex = 8;
            _maxCheckBox = DataWizardUiFactory.DefaultCheckBox(DataBindingWizardResources.TableColumnsMaxCheckbox, DockStyle.Top);
            _maxCheckBox.TabIndex = 9;

            // The first tuple index splits the boxes into two groups, with sum, count and min
            // sharing index 0 and average and max sharing index 1; the two column styles divide
            // the panel 30 to 70 percent.
            return DataWizardUiFactory.DefaultTableLayout(2, 
                _ => DataWizardUiFactory.DefaultRowStyle,
                columnStyles =>
                {
                    columnStyles.Add(DataWizardUiFactory.ColumnPercent(30));
                    columnStyles.Add(DataWizardUiFactory.ColumnPercent(70));
                },
                (_sumCheckBox, 0, 0),
                (_countCheckBox, 0, 1),
                (_minCheckBox, 0, 2),
                (_averageCheckBox, 1, 0),
                (_maxCheckBox, 1, 1));
        }

        protected override void OnSetViewModel(TableColumnViewModel viewModel)
        {
            // Binding must come first because UpdateSummaries reads _viewModel, which only
            // BindToModel assigns.
            BindToModel(viewModel);
            UpdateSummaries();
        }

        private void UpdateSummaries()
        {
            // With a null view model the boxes keep their current state.
            if (_viewModel == null)
            {
                return;
            }
            // For example, a date column enables max and min but disables sum and average, while a
            // numeric column enables all four; a column that is neither leaves only count enabled,
            // which is enabled for every non-null view model.
            _maxCheckBox.Enabled = _viewModel.IsNumericFieldType || _viewModel.IsDateFieldType; 
            _sumCheckBox.Enabled = _viewModel.IsNumericFieldType;
            _minCheckBox.Enabled = _viewModel.IsNumericFieldType || _viewModel.IsDateFieldType;
            _averageCheckBox.Enabled = _viewModel.IsNumericFieldType;

            _countCheckBox.Enabled = true;
        }

        private void BindToModel(TableColumnViewModel viewModel)
        {

            _viewModel = viewModel;

            if (viewModel != null)
            {
                // Each list is rebuilt from the new view model before binding, so no items from a
                // previously edited column remain; selecting index 0 is skipped for an empty list,
                // where it would throw.
                _sortingComboBox.Items.Clear();
                _sortingComboBox.Items.AddRange(viewModel.SortingValues.Cast<object>().ToArray());
                if (_sortingComboBox.Items.Count > 0)
                {
                    _sortingComboBox.SelectedIndex = 0;
                }

                _formatComboBox.Items.Clear();
                _formatComboBox.Items.AddRange(viewModel.FormatNames);
                if (_formatComboBox.Items.Count > 0)
                {
                    _formatComboBox.SelectedIndex = 0;
                }

                _alignmentComboBox.Items.Clear();
                _alignmentComboBox.Items.AddRange(viewModel.AlignmentNames);
                if (_alignmentComboBox.Items.Count > 0)
                {
                    _alignmentComboBox.SelectedIndex = 0;
                }

                // Each binding pairs a control with a view model getter and setter through an
                // adapter matched to the value type: SortingItem for sorting, string for format
                // and alignment, the text for the header box and the checked state for the five
                // summary boxes.
                AddBindings(
                    viewModel.TwoWayBind(_sortingComboBox, m => m.SortingValue, (m, cb) => m.SortingValue = cb, new ComboBoxValueAdapter<SortingItem>(_sortingComboBox)),
                    viewModel.TwoWayBind(_formatComboBox, m=>m.FormatType, (m,cb) => m.FormatType=cb, new ComboBoxValueAdapter<string>(_formatComboBox)),
                    viewModel.TwoWayBind(_alignmentComboBox, m=>m.AlignmentType, (m,cb) => m.AlignmentType=cb, new ComboBoxValueAdapter<string>(_alignmentComboBox)),
                    viewModel.TwoWayBind(_headerTextTextbox, m => m.HeaderText, (m, cb) => m.HeaderText = cb, new TextBoxAdapter(_headerTextTextbox)),
                    viewModel.TwoWayBind(_sumCheckBox, m=>m.IncludeSum, (m,cb)=>m.IncludeSum=cb, new CheckBoxAdapter(_sumCheckBox)),
                    viewModel.TwoWayBind(_countCheckBox, m=>m.IncludeCount, (m,cb)=>m.IncludeCount=cb, new CheckBoxAdapter(_countCheckBox)),
                    viewModel.TwoWayBind(_minCheckBox, m=>m.IncludeMin, (m,cb)=>m.IncludeMin=cb, new CheckBoxAdapter(_minCheckBox)),
                    viewModel.TwoWayBind(_averageCheckBox, m=>m.IncludeAverage, (m,cb)=>m.IncludeAverage=cb, new CheckBoxAdapter(_averageCheckBox)),
                    viewModel.TwoWayBind(_maxCheckBox, m=>m.IncludeMax, (m,cb)=>m.IncludeMax=cb, new CheckBoxAdapter(_maxCheckBox)));
            }
            else
            {
                // Without a column the combo boxes show no selection, but their old item lists,
                // the header text and the checkbox states stay as they were.
                _sortingComboBox.SelectedItem = null;
                _formatComboBox.SelectedItem = null;
                _alignmentComboBox.SelectedItem = null;
            }
        }
    }
}
