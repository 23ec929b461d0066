/*
 * Edits an Excel data set's options: its name, whether it reads a sheet, table or named range,
 * which source from a list, and four row and column checkboxes. InitializeComponent builds the
 * controls once, and the name row is included only when _showNamePanel is set. OnSetViewModel then
 * binds them two-way to an ExcelDataSetViewModel, fills the list from Sources and hooks selection
 * changes. Selection moves from the list to Source through a handler and from Source back to the
 * list through UpdateSource, with _internalUpdate guarding the way back.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Viewer.Common.Internal;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
  internal class ExcelSourceOptionsControl : ViewModelControl<ExcelDataSetViewModel>
  {
    TextBox _nameTextBox;
    RadioButton _sheetRadioButton;
    RadioButton _namedRangeRadioButton;
    RadioButton _tableRadioButton;
    ListBox _valuesList;
    CheckBoxEx _skipEmptyRowsCheckBox;
    CheckBoxEx _skipHiddenRowsCheckBox;
    CheckBoxEx _skipHiddenColumnsCheckBox;
    CheckBoxEx _firstRowIsHeaderCheckBox;
    /// <summary>
    /// Set while UpdateSource changes the list selection, so the selection handler doesn't write
    /// that change back into Source.
    /// </summary>
    bool _internalUpdate;
    /// <summary>
    /// Read only by InitializeComponent, so the constructor must set it before that call.
    /// </summary>
    bool _showNamePanel;

    /// <summary>
    /// With showNamePanel false the name row is left out of the layout, but _nameTextBox is still
    /// created and bound.
    /// </summary>
    public ExcelSourceOptionsControl(ControlFactory ui, bool showNamePanel = true) : base(ui) 
    { 
      _showNamePanel = showNamePanel;
      InitializeComponent(); 
    }

    private void InitializeComponent()
    {
      SuspendLayout();
      Padding = Padding.Empty;
      Margin = Padding.Empty;
      var dataSetPanel = ControlFactory.TableLayoutEditors(
        new ColumnStyle[] { ControlFactory.ColumnAuto(), ControlFactory.ColumnFill() },
        new[] { new Control[] { ControlFactory.Label(DataBindingWizardResources.DataSetNameHeader), _nameTextBox = ControlFactory.FocusedTextBox(null, false) } });

      var dataOriginPanel = ControlFactory.TableLayoutEditors(
        new ColumnStyle[] { ControlFactory.ColumnFill(), ControlFactory.ColumnFill(), ControlFactory.ColumnAuto(), ControlFactory.ColumnFill() },
        new[]
        {
          new Control[]
          {
            _sheetRadioButton = ControlFactory.RadioButton(DataBindingWizardResources.ExcelSheetSourceType),
            _tableRadioButton = ControlFactory.RadioButton(DataBindingWizardResources.ExcelTableSourceType),
            _namedRangeRadioButton = ControlFactory.RadioButton(DataBindingWizardResources.ExcelNamedRangeSourceType)
          }
        });

      _valuesList = new ListBox() { Dock = DockStyle.Fill, Margin = new Padding(0, 0, 1, 0) };

      var paramsPanel = ControlFactory.TableLayoutEditors(
        new ColumnStyle[] { ControlFactory.ColumnPercent(51), ControlFactory.ColumnPercent(49) },
        new[]
        {
          new Control[] { _firstRowIsHeaderCheckBox = Ui.CheckBox(DataBindingWizardResources.ExcelFirstRowIsHeader), _skipHiddenRowsCheckBox = Ui.CheckBox(DataBindingWizardResources.ExcelSkipHiddenRows) },
          new Control[] { _skipEmptyRowsCheckBox = Ui.CheckBox(DataBindingWizardResources.ExcelSkipEmptyRows), _skipHiddenColumnsCheckBox = Ui.CheckBox(DataBindingWizardResources.ExcelSkipHiddenColumns) }
        });
      paramsPanel.Dock = DockStyle.Bottom;
      paramsPanel.Margin = new Padding(0, 0, 0, 56);
      TableLayoutPanel layout = _showNamePanel ?
        ControlFactory.VStack(dataSetPanel, ControlFactory.RowGap(), dataOriginPanel, ControlFactory.RowGap(), _valuesList, ControlFactory.RowGap(), paramsPanel) :
        ControlFactory.VStack(ControlFactory.RowGap(), dataOriginPanel, ControlFactory.RowGap(), _valuesList, ControlFactory.RowGap(), paramsPanel);
      Controls.Add(layout);
      ResumeLayout(true);
    }

    protected override void OnSetViewModel(ExcelDataSetViewModel viewModel)
    {
      if (viewModel != null)
      {
        // The name box's background follows IsDataSetNameValid, and each radio button binds its
        // own bool property rather than one shared origin value.
        AddBindings(
          viewModel.TwoWayBind(_nameTextBox, vm => vm.DataSetName, (vm, val) => vm.DataSetName = val),
          viewModel.Bind(vm => vm.IsDataSetNameValid, _nameTextBox, (textBox, isValid) => textBox.BackColor = isValid
            ? ControlFactory.ValidBackgroundColor
            : ControlFactory.InvalidBackgroundColor),
          viewModel.TwoWayBind(_skipHiddenColumnsCheckBox, vm => vm.SkipHiddenColumns, (vm, val) => vm.SkipHiddenColumns = val, new CheckBoxAdapter(_skipHiddenColumnsCheckBox)),
          viewModel.TwoWayBind(_skipHiddenRowsCheckBox, vm => vm.SkipHiddenRows, (vm, val) => vm.SkipHiddenRows = val, new CheckBoxAdapter(_skipHiddenRowsCheckBox)),
          viewModel.TwoWayBind(_skipEmptyRowsCheckBox, vm => vm.SkipEmptyRows, (vm, val) => vm.SkipEmptyRows = val, new CheckBoxAdapter(_skipEmptyRowsCheckBox)),
          viewModel.TwoWayBind(_firstRowIsHeaderCheckBox, vm => vm.FirstRowIsHeader, (vm, val) => vm.FirstRowIsHeader = val, new CheckBoxAdapter(_firstRowIsHeaderCheckBox)),
          viewModel.TwoWayBind(_sheetRadioButton, vm => vm.SheetType, (vm, val) => vm.SheetType = val, new RadioButtonAdapter(_sheetRadioButton)),
          viewModel.TwoWayBind(_namedRangeRadioButton, vm => vm.NamedRangeType, (vm, val) => vm.NamedRangeType = val, new RadioButtonAdapter(_namedRangeRadioButton)),
          viewModel.TwoWayBind(_tableRadioButton, vm => vm.TableType, (vm, val) => vm.TableType = val, new RadioButtonAdapter(_tableRadioButton)));

        // An empty selection writes null to Source.
        EventHandler selectionChanged = (s, e) => { if (!_internalUpdate) viewModel.Source = _valuesList.SelectedItem?.ToString(); };
        // The list is filled before the handler is attached, so selection changes caused by
        // filling it don't reach Source.
        _valuesList.DataSource = viewModel.Sources;
        _valuesList.SelectedIndexChanged += selectionChanged;

        // Registering the unsubscribe with the other bindings ties the selection handler's
        // lifetime to theirs. The second binding moves the list selection to match Source whenever
        // Source changes.
        AddBindings(
          new ActionDisposable<object>(_ => _valuesList.SelectedIndexChanged -= selectionChanged, null),
          viewModel.Bind(vm => vm.Source, _valuesList, UpdateSource));
      }
      else
      {
        // Without a view model, the name box is cleared and its invalid colouring removed.
        _nameTextBox.Text = string.Empty;
        _nameTextBox.BackColor = ControlFactory.ValidBackgroundColor;
      }
    }

    /// <summary>
    /// Selects the list item that equals source. With items Sheet1 and Sheet2 and source "sheet2",
    /// Sheet2 is selected. The SelectedIndexChanged this raises is then ignored, because
    /// _internalUpdate is set.
    /// </summary>
    private void UpdateSource(ListBox sourcesList, string source)
    {
      // A call made during its own selection change returns at once.
      if (_internalUpdate)
        return;
      _internalUpdate = true;
      try
      {
        // Only string items can match, and any other item is skipped.
        foreach (var item in sourcesList.Items)
        {
          // Matching ignores case and uses the invariant culture. The first match wins, and no
          // match leaves the current selection as it is.
          if (item is string s && s.Equals(source, StringComparison.InvariantCultureIgnoreCase))
          {
            sourcesList.SelectedItem = item;
            break;
          }
        }
      }
      finally
      {
        // Reset in finally so a failing selection can't leave the handler permanently muted.
        _internalUpdate = false;
      }
    }
  }
}
