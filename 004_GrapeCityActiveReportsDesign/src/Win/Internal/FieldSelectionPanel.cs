/*
 * Lets the user pick a query (data set) from a combo box and choose its fields in a checked list
 * whose first entry is a select-all item. Choosing a data set asks the view model to update its
 * fields. A binding on Fields then rebuilds the list and re-checks the names found in
 * SelectedFields. Every check change keeps the select-all entry in step and writes the checked
 * field names back to SelectedFields. The _needCheckSelectAll flag is switched off while the code
 * itself sets checks, so those changes do not loop back through the handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using static GrapeCity.ActiveReports.Design.Win.Internal.ControlFactory;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
  internal partial class FieldSelectionPanel : BindingPanel
  {
    public FieldSelectionPanel(DataBindingViewModel viewModel, ControlFactory ui, string title)
      : base(ui)
    {
      _viewModel = viewModel;
      _title = title;

      InitializeComponent();
      BindToModel();
    }

    public FieldSelectionPanel(DataBindingViewModel viewModel, IServiceProvider serviceProvider, string title)
      : this(viewModel, new ControlFactory(serviceProvider), title)
    {
    }

    public void BindToModel()
    {
      ClearBindings();

      Bindings.Add(_checkedListBox.Bind(_viewModel, m => m.Fields, UpdateFields));
    }

    #region Requirement methods
    /// <summary>
    /// Items are matched by their display text, and a selected field whose name is not in the list
    /// is skipped.
    /// </summary>
    private void SetCheckedState()
    {
      foreach (var viewModelCheckedField in _viewModel.SelectedFields)
      {
        int indexFoundItem = -1;
        for (int i = 0; i < _checkedListBox.Items.Count; i++)
        {
          if (viewModelCheckedField.Name == _checkedListBox.Items[i].ToString())
          {
            indexFoundItem = i;
            break;
          }
        }
        if (indexFoundItem <= -1) continue;
        _checkedListBox.SetItemChecked(indexFoundItem, true);
      }
    }

    /// <summary>
    /// ItemCheck fires before the box's state changes, so the new state comes from e.NewValue
    /// rather than from GetItemChecked.
    /// </summary>
    void OnCheckBoxItemChecked(object sender, ItemCheckEventArgs e)
    {
      if (_needCheckSelectAll)
      {
        var indexChecked = e.Index;
        var isChecked = e.NewValue == CheckState.Checked;
        if (indexChecked > 0)
        {
          OnFieldChecked(indexChecked, isChecked);
        }
        else
        {
          // Turning the flag off stops the ItemCheck events raised by the loop below from each
          // recomputing the select-all state and SelectedFields.
          _needCheckSelectAll = false;
          for (var i = 1; i < _checkedListBox.Items.Count; i++)
          {
            _checkedListBox.SetItemChecked(i, isChecked);
          }
          _needCheckSelectAll = true;
        }
        UpdateSelectedFieldsInViewModel(indexChecked, isChecked);
      }
    }

    /// <summary>
    /// The item being changed has not been applied yet, so isChecked stands in for it. With items
    /// [All, A, B] where B is checked, checking A gives [A, B]. SelectedFields keeps the order of
    /// Fields, filtered to the checked names.
    /// </summary>
    private void UpdateSelectedFieldsInViewModel(int indexChecked, bool isChecked)
    {
      var checkedItems = new List<string>(_checkedListBox.CheckedItems.Count);
      for (var i = 1; i < _checkedListBox.Items.Count; i++)
      {
        if (i == indexChecked)
        {
          if (isChecked)
          {
            checkedItems.Add(_checkedListBox.Items[i].ToString());
          }

          continue;
        }

        if (_checkedListBox.GetItemChecked(i))
        {
          checkedItems.Add(_checkedListBox.Items[i].ToString());
        }
      }

      _viewModel.SelectedFields = _viewModel.Fields.Where(f => checkedItems.Contains(f.Name)).ToList();
    }

    /// <summary>
    /// Select-all ends up checked only when the new item is checked and every other field is
    /// already checked. With [All, A, B] where A is checked, checking B checks All, and unchecking
    /// any field clears it.
    /// </summary>
    private void OnFieldChecked(int current, bool isChecked)
    {
      var checkedAll = isChecked;
      if (checkedAll)
      {
        for (var i = 1; i < _checkedListBox.Items.Count; i++)
        {
          if (i == current)
          {
            continue;
          }

          if (!_checkedListBox.GetItemChecked(i))
          {
            checkedAll = false;
            break;
          }
        }
      }

      if (_checkedListBox.GetItemChecked(0) != checkedAll)
      {
        _needCheckSelectAll = false;
        _checkedListBox.SetItemChecked(0, checkedAll);
        _needCheckSelectAll = true;
      }
    }

    #endregion

    /// <summary>
    /// The flag is set before the ItemCheck handler is attached, so the first checks already go
    /// through the handler.
    /// </summary>
    private void InitializeComponent()
    {
      SuspendLayout();

      AutoScaleMode = AutoScaleMode.Dpi;
      AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);

      _needCheckSelectAll = true;

      _checkedListBox = CheckedListBox(
        checkOnClick: true, multiColumn: true
      );
      (_checkedListBox as CheckedListBox)!.ItemCheck += OnCheckBoxItemChecked;

      _querySelector = CreateQuerySelector();
      (_querySelector as Control)!.Name = "DefaultFocus";

      Control header = Header(_title);
      header.Margin = new Padding(4, 0, 0, 0);

      var tables = TableLayoutEditors(new[]
        {
          ColumnPercent(10),
          ColumnFill()
        },
        new Control[][]
        {
          new Control[] { Label(DataBindingWizardResources.QueryCaption), _querySelector },
          new Control[] { Label(DataBindingWizardResources.FieldsCaption), _checkedListBox }
        }
      );

      (tables as Control)!.Dock = DockStyle.Fill;
      (_querySelector as Control)!.Margin = new Padding(3, DefaultMarginValue, 3, DefaultMarginValue);

      var tablePanel = VStack(new Control[] { header, tables });
      (tablePanel as Control)!.Dock = DockStyle.Fill;
      Controls.Add(tablePanel as Control);

      ResumeLayout();
    }

    /// <summary>
    /// When fields is null the list stays empty, with no select-all entry. Checks restored by
    /// SetCheckedState raise ItemCheck and rewrite SelectedFields.
    /// </summary>
    private void UpdateFields(CheckedListBox lb, ISchemaField[] fields)
    {
      lb.Items.Clear();
      if (fields != null)
      {
        DrawCheckBoxes(fields.Select(f => f.Name).ToArray());
      }

      SetCheckedState();
    }

    private ComboBox CreateQuerySelector()
    {
      var qs = ComboBox(false, false);
      if (_viewModel != null && _viewModel.DataSets != null)
        qs.Items.AddRange(_viewModel.DataSets.ToArray());

      qs.DisplayMember = "DataSetName";
      qs.SelectedValueChanged += OnSelectDataSet;

      // Picking the first data set here raises SelectedValueChanged, which calls OnSelectDataSet.
      if (qs.Items.Count > 0)
        qs.SelectedIndex = 0;

      return qs;
    }

    private void OnSelectDataSet(object sender, EventArgs e)
    {
      // The string passed is the selected item's ToString(), not the DisplayMember text.
      if (sender is ComboBox cb)
        _viewModel.UpdateFieldsByDataSet(cb.SelectedItem.ToString());
    }

    private void DrawCheckBoxes(string[] fields)
    {
      // The select-all caption must sit at index 0, because the check handlers treat index 0 as
      // select-all and start field loops at 1.
      var listCheckedBoxItems = new List<string>(fields.Length + 1) { DataBindingWizardResources.SelectAllCheckBoxCaption };
      listCheckedBoxItems.AddRange(fields);
      _checkedListBox.Items.AddRange(listCheckedBoxItems.ToArray());
    }
  }
}
