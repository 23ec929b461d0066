/*
 * A WinForms editor for choosing an Excel data source: an optional data set name, a source type
 * picked by radio buttons, a list of source entries, and four row and column options.
 * InitializeComponent builds the controls once, and OnSetViewModel later binds them to an
 * ExcelSourceModel. Text, check boxes and radio buttons use two-way bindings. The list takes its
 * items from the model's Sources and syncs its selection with the model's Source in both
 * directions. The shared _internalUpdate flag stops a selection made by code from being written
 * back to the model as if the user had made it.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Viewer.Common.Internal;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class ExcelSourceEditor : ViewModelEditorBase<ExcelSourceModel>
    {
        private TextBox _nameTextBox;
        private RadioButton _sheetRadioButton;
        private RadioButton _namedRangeRadioButton;
        private RadioButton _tableRadioButton;
        private ListBox _valuesList;
        private CheckBoxEx _skipEmptyRowsCheckBox;
        private CheckBoxEx _skipHiddenRowsCheckBox;
        private CheckBoxEx _skipHiddenColumnsCheckBox;
        private CheckBoxEx _firstRowIsHeaderCheckBox;
        /// <summary>
        /// True only while UpdateSource is setting SelectedItem, so the SelectedIndexChanged
        /// handler skips writing back to viewModel.Source during a change that came from the model.
        /// </summary>
        private bool _internalUpdate;
        /// <summary>
        /// Read only by InitializeComponent, so it must be assigned before that call, as the
        /// constructor does.
        /// </summary>
        private bool _showNamePanel;

        public ExcelSourceEditor(DesignControlFactory ui, bool showNamePanel = true) : base(ui)
        {
            _showNamePanel = showNamePanel;
            InitializeComponent();
        }

        /// <summary>
        /// The name panel is built even when _showNamePanel is false and is just left out of the
        /// stack, so _nameTextBox always exists for OnSetViewModel to bind or clear.
        /// </summary>
        private void InitializeComponent()
        {
            SuspendLayout();

            Padding = Padding.Empty;
            Margin = Padding.Empty;

            var namePanel = DesignControlFactory.TableLayoutEditors(new[] { DesignControlFactory.ColumnAuto(), DesignControlFactory.ColumnFill() }, new Control[][] {
                new Control[] {
                    DesignControlFactory.Label(DataBindingWizardResources.DataSetNameHeader),
                    _nameTextBox = DesignControlFactory.FocusedTextBox(),
                }
            });

            var radioPanel = DesignControlFactory.TableLayoutEditors(new[] { DesignControlFactory.ColumnFill(), DesignControlFactory.ColumnFill(), DesignControlFactory.ColumnAuto(), DesignControlFactory.ColumnFill() }, new Control[][] {
                new Control[] {
                    _sheetRadioButton = DesignControlFactory.RadioButton(DataBindingWizardResources.ExcelSheetSourceType),
                    _tableRadioButton = DesignControlFactory.RadioButton(DataBindingWizardResources.ExcelTableSourceType),
                    _namedRangeRadioButton = DesignControlFactory.RadioButton(DataBindingWizardResources.ExcelNamedRangeSourceType),
                },
            });

            _valuesList = new ListBox()
            {
                Dock = DockStyle.Fill,
                Margin = new Padding(0, 0, 1, 0)
            };

            var checkboxesPanel = DesignControlFactory.TableLayoutEditors(new[] { DesignControlFactory.ColumnPercent(51), DesignControlFactory.ColumnPercent(49) }, new Control[][] {
                new Control[] {
                    _firstRowIsHeaderCheckBox = Ui.CheckBox(DataBindingWizardResources.ExcelFirstRowIsHeader),
                    _skipHiddenRowsCheckBox = Ui.CheckBox(DataBindingWizardResources.ExcelSkipHiddenRows),
                },
                new Control[] {
                    _skipEmptyRowsCheckBox = Ui.CheckBox(DataBindingWizardResources.ExcelSkipEmptyRows),
                    _skipHiddenColumnsCheckBox = Ui.CheckBox(DataBindingWizardResources.ExcelSkipHiddenColumns),
                },
            });
            checkboxesPanel.Dock = DockStyle.Bottom;
            checkboxesPanel.Margin = new Padding(0, 0, 0, 56);

            var layout = _showNamePanel ? DesignControlFactory.VStack(namePanel, DesignControlFactory.RowGap(0), radioPanel, DesignControlFactory.RowGap(0), _valuesList, DesignControlFactory.RowGap(0), checkboxesPanel)
                : DesignControlFactory.VStack(DesignControlFactory.RowGap(0), radioPanel, DesignControlFactory.RowGap(0), _valuesList, DesignControlFactory.RowGap(0), checkboxesPanel);
            Controls.Add(layout);

            ResumeLayout(true);
        }

        /// <summary>
        /// A null model only resets the name box; the other controls keep whatever state they had.
        /// </summary>
        protected override void OnSetViewModel(ExcelSourceModel viewModel)
        {
            if (viewModel != null)
            {
                AddBindings(
                    ControlsBindExtensions.TwoWayBind(viewModel, _nameTextBox, m => m.DataSetName, (t, v) => t.DataSetName = v),
                    BindingExtensions.Bind(viewModel, m => m.IsDataSetNameValid, _nameTextBox, (c, v) => c.BackColor = v ? DesignControlFactory.ValidBackgroundColor : DesignControlFactory.InvalidBackgroundColor),
                    BindingExtensions.TwoWayBind(viewModel, _skipHiddenColumnsCheckBox, m => m.SkipHiddenColumns, (m, c) => m.SkipHiddenColumns = c, new CheckBoxAdapter(_skipHiddenColumnsCheckBox)),
                    BindingExtensions.TwoWayBind(viewModel, _skipHiddenRowsCheckBox, m => m.SkipHiddenRows, (m, c) => m.SkipHiddenRows = c, new CheckBoxAdapter(_skipHiddenRowsCheckBox)),
                    BindingExtensions.TwoWayBind(viewModel, _skipEmptyRowsCheckBox, m => m.SkipEmptyRows, (m, c) => m.SkipEmptyRows = c, new CheckBoxAdapter(_skipEmptyRowsCheckBox)),
                    BindingExtensions.TwoWayBind(viewModel, _firstRowIsHeaderCheckBox, m => m.FirstRowIsHeader, (m, c) => m.FirstRowIsHeader = c, new CheckBoxAdapter(_firstRowIsHeaderCheckBox)),
                    BindingExtensions.TwoWayBind(viewModel, _sheetRadioButton, m => m.SheetType, (m, rb) => m.SheetType = rb, new RadioButtonAdapter(_sheetRadioButton)),
                    BindingExtensions.TwoWayBind(viewModel, _namedRangeRadioButton, m => m.NamedRangeType, (m, rb) => m.NamedRangeType = rb, new RadioButtonAdapter(_namedRangeRadioButton)),
                    BindingExtensions.TwoWayBind(viewModel, _tableRadioButton, m => m.TableType, (m, rb) => m.TableType = rb, new RadioButtonAdapter(_tableRadioButton))
                );
                // Items come from the model's Sources; UpdateSource later matches them as strings.
                _valuesList.DataSource = viewModel.Sources;
                // The handler is kept in a local so the DisposableAction below can remove this
                // exact delegate instance.
                EventHandler onSourceSelected = (sender, args) =>
                {
                    if (!_internalUpdate)
                        viewModel.Source = _valuesList.SelectedItem?.ToString();
                };
                _valuesList.SelectedIndexChanged += onSourceSelected;
                // Registering the unsubscribe as a binding ties the event's lifetime to the other
                // bindings made here.
                AddBindings(
                    new DisposableAction<object>(_ => _valuesList.SelectedIndexChanged -= onSourceSelected, null),
                    BindingExtensions.Bind(viewModel, vm => vm.Source, _valuesList, (listControl, source) => UpdateSource(listControl, source))
                );
            }
            else
            {
                _nameTextBox.Text = string.Empty;
                _nameTextBox.BackColor = DesignControlFactory.ValidBackgroundColor;
            }
        }

        /// <summary>
        /// Selects the first string item equal to selectedSource, ignoring case under the invariant
        /// culture; for example a source of "sheet1" selects an item "Sheet1". If nothing matches,
        /// or selectedSource is null, the current selection stays unchanged.
        /// </summary>
        private void UpdateSource(ListBox listControl, string selectedSource)
        {
            // Guards against re-entry while a selection set here is raising events.
            if (_internalUpdate)
                return;

            _internalUpdate = true;
            try
            {
                foreach (var item in listControl.Items)
                {
                    if (item is string s && s.Equals(selectedSource, StringComparison.InvariantCultureIgnoreCase))
                    {
                        listControl.SelectedItem = item;
                        break;
                    }
                }
            }
            finally
            {
                // Cleared in finally so a failure while selecting cannot leave the list handler
                // permanently muted.
                _internalUpdate = false;
            }
        }
    }
}
