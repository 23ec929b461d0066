/*
 * Hosts a grid bound through a BindingSource to the model's Keys list, plus a Remove button. The
 * panel keeps a spare row: it adds a key when created and again whenever a cell in the last row
 * changes. It then resets the binding so the grid shows the new key.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
  internal class AdvancedOptionsPanel : Panel
  {
    private DataGridView _gridAdvancedOptions;
    private DataGridViewTextBoxColumn _name;
    private DataGridViewTextBoxColumn _value;
    private DataGridViewLinkColumn _variable;
    private const string GridPropertyName = "Name";
    private const string GridPropertyValue = "Value";
    /// <summary>
    /// Set once the first editing text box has received the autocomplete list of all available
    /// keys, so that list is attached only once per panel. Only the Name column uses suggestions.
    /// </summary>
    private bool advancedKeysInit;

    public AdvancedOptionsPanel(AdvancedOptionsModel vm)
    {
      this.ParentVM = vm;
      this.InitializeComponent();
    }

    private void InitializeComponent()
    {
      SuspendLayout();
      AutoScroll = true;
      _name = new DataGridViewTextBoxColumn();
      _value = new DataGridViewTextBoxColumn();
      _variable = new DataGridViewLinkColumn();
      _name.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
      _name.DataPropertyName = "Name";
      _name.HeaderText = GrapeCity.ActiveReports.Design.DataBindingWizard.DataBindingWizardResources.AdvancedPropertyNameCaption;
      _name.Name = "Name";
      _value.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
      _value.DataPropertyName = "Value";
      _value.HeaderText = GrapeCity.ActiveReports.Design.DataBindingWizard.DataBindingWizardResources.AdvancedPropertyValueCaption;
      _value.Name = "Value";
      _variable.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
      _variable.HeaderText = "";
      _variable.Name = "Variable";
      _variable.ReadOnly = true;
      _variable.Resizable = DataGridViewTriState.True;
      _variable.Text = GrapeCity.ActiveReports.Design.DataBindingWizard.DataBindingWizardResources.SelectParameterCaption;
      _variable.UseColumnTextForLinkValue = true;
      this._gridAdvancedOptions = ControlFactory.DataGridView((object) new BindingSource((object) this.ParentVM.Keys, (string) null), (Action<DataGridView>) (a =>
      {
        ((DataGridView) a).AutoGenerateColumns = false;
        ((DataGridView) a).Columns.AddRange((DataGridViewColumn) _name, (DataGridViewColumn) _value, (DataGridViewColumn) _variable);
        ((Control) a).Name = "gridAdvancedOptions";
        ((Control) a).TabIndex = 0;
        ((DataGridView) a).CellContentClick += new DataGridViewCellEventHandler((sender, args) =>
        {
          if (args.RowIndex < 0)
            return;
          if (((DataGridView) sender).Columns[args.ColumnIndex] is DataGridViewLinkColumn)
          {
            KeyValueItem dataBoundItem = this._gridAdvancedOptions.Rows[args.RowIndex].DataBoundItem as KeyValueItem;
            this.ParentVM?.SelectParameterCommand?.Execute(dataBoundItem?.Name);
          }
        });
        ((DataGridView) a).CellValueChanged += new DataGridViewCellEventHandler((sender, args) =>
        {
          if (args.RowIndex != this._gridAdvancedOptions.RowCount - 1)
            return;
          this.AddNewKey();
        });
        ((DataGridView) a).EditingControlShowing += new DataGridViewEditingControlShowingEventHandler((sender, args) =>
        {
          int columnIndex = this._gridAdvancedOptions.CurrentCell.ColumnIndex;
          if (columnIndex <= -1)
            return;
          if (args.Control is TextBox control)
          {
            control.AutoCompleteMode = this._gridAdvancedOptions.Columns[columnIndex].Name == "Name" ? AutoCompleteMode.SuggestAppend : AutoCompleteMode.None;
            if (this.advancedKeysInit)
              return;
            control.AutoCompleteCustomSource = this.GetAllAvailableKeys();
            control.AutoCompleteSource = AutoCompleteSource.CustomSource;
            this.advancedKeysInit = true;
          }
          else
            return;
        });
      }));
      Button wideButton = ControlFactory.WideButton(GrapeCity.ActiveReports.Design.DataBindingWizard.DataBindingWizardResources.RemoveCaption);
      wideButton.Click += new EventHandler((sender, args) =>
      {
        foreach (DataGridViewRow selectedRow in (IEnumerable) this._gridAdvancedOptions.SelectedRows)
        {
          if (selectedRow.Cells[0].Value != null || selectedRow.Cells[1].Value != null)
            this._gridAdvancedOptions.Rows.RemoveAt(selectedRow.Index);
        }
      });
      Control control1 = (Control) ControlFactory.VStack((Control) this._gridAdvancedOptions, (Control) wideButton);
      this.Controls.Add(control1);
      this.ResumeLayout(false);
      this.AddNewKey();
    }

    public AdvancedOptionsModel ParentVM { get; }

    private void AddNewKey()
    {
      this.ParentVM.AddNewKey();
      this.UpdateDataPanels();
    }

    private void UpdateDataPanels()
    {
      BindingSource dataSource = this._gridAdvancedOptions.DataSource as BindingSource;
      if (dataSource == null)
        return;
      dataSource.ResetBindings(false);
      this._gridAdvancedOptions.Refresh();
    }

    private AutoCompleteStringCollection GetAllAvailableKeys()
    {
      AutoCompleteStringCollection completeStringCollection = new AutoCompleteStringCollection();
      completeStringCollection.AddRange(this.ParentVM.AllAvailableKeys);
      return completeStringCollection;
    }
  }
}
