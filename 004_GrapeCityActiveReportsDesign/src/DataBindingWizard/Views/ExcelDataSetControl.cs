/*
 * Edits one Excel data set view model. The view has an optional name row, three radio buttons for
 * the source kind, a list of available sources, and four options for rows and columns.
 * OnSetViewModel binds the controls to a non-null model. For a null model it only resets the name
 * box. Selection in the source list is synced both ways. A view-model change selects the matching
 * list item through UpdateSource. A user selection writes back to Source, except while the
 * _internalUpdate flag is set, which stops the two directions from feeding each other.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Viewer.Common.Internal;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Views
{
    internal class ExcelDataSetControl : CollectionItemEditor<ExcelDataSetViewModel>
    {
        private TextBox _nameTextBox;
        private RadioButton _sheetRadioButton, _namedRangeRadioButton, _tableRadioButton;
        private ListBox _valuesList;
        private CheckBoxEx _skipEmptyRowsCheckBox,
            _skipHiddenRowsCheckBox,
            _skipHiddenColumnsCheckBox,
            _firstRowIsHeaderCheckBox;
        /// <summary>
        /// True only while UpdateSource is changing the list selection. The SelectedIndexChanged
        /// handler checks it so a selection made from the view model is not written back as a user
        /// change.
        /// </summary>
        private bool _internalUpdate;
        private bool _showNamePanel;

        /// <summary>
        /// When showNamePanel is false, the name row is left out of the layout.
        /// </summary>
        public ExcelDataSetControl(DataWizardUiFactory ui, bool showNamePanel = true) : base(ui)
        {
            _showNamePanel = showNamePanel;
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();

            Padding = Padding.Empty;
            Margin = Padding.Empty;

            var namePanel = DataWizardUiFactory.TableLayoutEditors(new[]
            {
                DataWizardUiFactory.ColumnAuto(),
                DataWizardUiFactory.ColumnFill()
            },
            new[]
            {
                new Control[]
                {
                    DataWizardUiFactory.Label(DataBindingWizardResources.DataSetNameHeader),
                    _nameTextBox = DataWizardUiFactory.FocusedTextBox(),
                }
            });

            var sourcePanel = DataWizardUiFactory.TableLayoutEditors(new[]
            {
                DataWizardUiFactory.ColumnFill(),
                DataWizardUiFactory.ColumnFill(),
                DataWizardUiFactory.ColumnAuto(),
                DataWizardUiFactory.ColumnFill()
            },
            new[]
            {
                new Control[]
                {
                    _sheetRadioButton = DataWizardUiFactory.RadioButton(DataBindingWizardResources.ExcelSheetSourceType), 
                    _tableRadioButton = DataWizardUiFactory.RadioButton(DataBindingWizardResources.ExcelTableSourceType), 
                    _namedRangeRadioButton = DataWizardUiFactory.RadioButton(DataBindingWizardResources.ExcelNamedRangeSourceType), 
                }
            });

            _valuesList = new ListBox() { Dock = DockStyle.Fill, Margin = new Padding(0, 0, 1, 0) };

            var skipEmptyRow = DataWizardUiFactory.TableLayoutEditors(new[]
            {
                DataWizardUiFactory.ColumnPercent(51),
                DataWizardUiFactory.ColumnPercent(49),
            },
            new[]
            {
                new Control[]
                {
                    _firstRowIsHeaderCheckBox = Ui.CheckBox(DataBindingWizardResources.ExcelFirstRowIsHeader), 
                    _skipHiddenRowsCheckBox = Ui.CheckBox(DataBindingWizardResources.ExcelSkipHiddenRows), 
                },
                new Control[]
                {
                    _skipEmptyRowsCheckBox = Ui.CheckBox(DataBindingWizardResources.ExcelSkipEmptyRows), 
                    _skipHiddenColumnsCheckBox = Ui.CheckBox(DataBindingWizardResources.ExcelSkipHiddenColumns), 
                }
            });

            skipEmptyRow.Dock = DockStyle.Bottom;
            skipEmptyRow.Margin = new Padding(0, 0, 0, 56);

            TableLayoutPanel layout;

            if (_showNamePanel)
            {
                layout = DataWizardUiFactory.VStack(new Control[]
                {
                    namePanel,
                    DataWizardUiFactory.RowGap(0),
                    sourcePanel,
                    DataWizardUiFactory.RowGap(0),
                    _valuesList,
                    DataWizardUiFactory.RowGap(0),
                    skipEmptyRow
                });
            }
            else
            {
                layout = DataWizardUiFactory.VStack(new Control[]
                {
                    DataWizardUiFactory.RowGap(0),
                    sourcePanel,
                    DataWizardUiFactory.RowGap(0),
                    _valuesList,
                    DataWizardUiFactory.RowGap(0),
                    skipEmptyRow
                });
            }

            Controls.Add(layout);

            this.ResumeLayout(true);
        }

        protected override void OnSetViewModel(ExcelDataSetViewModel viewModel)
        {
            // For a null model no bindings are added; the name box is cleared and shown with the
            // valid background colour.
            if (viewModel != null)
            {
                // The name box background follows IsDataSetNameValid, switching between the valid
                // and invalid colours.
                AddBindings(
                viewModel.TwoWayBind(_nameTextBox, m => m.DataSetName, (t, v) => t.DataSetName = v),
                viewModel.Bind(m => m.IsDataSetNameValid, _nameTextBox,
                (c, v) => c.BackColor = v ? DataWizardUiFactory.ValidBackgroundColor : DataWizardUiFactory.InvalidBackgroundColor),

                viewModel.TwoWayBind(_skipHiddenColumnsCheckBox, m => m.SkipHiddenColumns, (m, c) => m.SkipHiddenColumns = c
                , new CheckBoxAdapter(_skipHiddenColumnsCheckBox)),

                viewModel.TwoWayBind(_skipHiddenRowsCheckBox, m => m.SkipHiddenRows, (m, c) => m.SkipHiddenRows = c
                , new CheckBoxAdapter(_skipHiddenRowsCheckBox)),

                viewModel.TwoWayBind(_skipEmptyRowsCheckBox, m => m.SkipEmptyRows, (m, c) => m.SkipEmptyRows = c
                , new CheckBoxAdapter(_skipEmptyRowsCheckBox)),

                viewModel.TwoWayBind(_firstRowIsHeaderCheckBox, m => m.FirstRowIsHeader, (m, c) => m.FirstRowIsHeader = c
                , new CheckBoxAdapter(_firstRowIsHeaderCheckBox)),

                viewModel.TwoWayBind(_sheetRadioButton, m => m.SheetType, (m, rb) => m.SheetType = rb,
                new RadioButtonAdapter(_sheetRadioButton)),

                viewModel.TwoWayBind(_namedRangeRadioButton, m => m.NamedRangeType, (m, rb) => m.NamedRangeType = rb, 
                new RadioButtonAdapter(_namedRangeRadioButton)),

                viewModel.TwoWayBind(_tableRadioButton, m => m.TableType, (m, rb) => m.TableType = rb,
                new RadioButtonAdapter(_tableRadioButton)));

                // Assigned before the handler is attached, so selection changes raised while the
                // list fills do not write to Source.
                _valuesList.DataSource = viewModel.Sources;
                EventHandler selectedIndexChanged = (sender, args) =>
                {
                    if (!_internalUpdate)
                    {
                        // If nothing is selected, SelectedItem is null and Source is set to null.
                        viewModel.Source = _valuesList.SelectedItem?.ToString();
                    }
                };
                _valuesList.SelectedIndexChanged += selectedIndexChanged;
                // The handler's removal is registered alongside the bindings, so it is detached
                // together with them. The Source binding routes view-model changes through
                // UpdateSource.
                AddBindings(
                    new GrapeCity.Viewer.Common.Implementation.DisposeAction<object>(_ => _valuesList.SelectedIndexChanged -= selectedIndexChanged, null),
                    viewModel.Bind(vm => vm.Source, _valuesList, (listControl, source) => UpdateSource(listControl, source))
                );
            }
            else
            {
                _nameTextBox.Text = string.Empty;
                _nameTextBox.BackColor = DataWizardUiFactory.ValidBackgroundColor;
            }
        }

        /// <summary>
        /// Selects the first string item that equals selectedSource under an invariant,
        /// case-insensitive comparison. For example, "sheet1" selects "Sheet1". If nothing matches,
        /// the current selection stays as it is.
        /// </summary>
        private void UpdateSource(ListBox listControl, string selectedSource)
        {
            // Guards against re-entry while a selection change from this method is in progress.
            if (_internalUpdate) return;
            _internalUpdate = true;
            try
            {
                foreach (var item in listControl.Items)
                {
                    if (item is string itemAsString && itemAsString.Equals(selectedSource, StringComparison.InvariantCultureIgnoreCase))
                    {
                        listControl.SelectedItem = item;
                        break;
                    }
                }
            }
            finally
            {
                // Reset in finally so the flag is cleared even if setting the selection throws.
                _internalUpdate = false;
            }
        }
    }
}
