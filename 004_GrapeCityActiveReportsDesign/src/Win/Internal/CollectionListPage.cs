/*
 * Shows the items of an ItemListModel in a list box, with optional Add/Remove buttons and up/down
 * move buttons chosen by the model's AvailableActions flags. OnListChanged mirrors the model's
 * list changes into the list box, and OnSelectedIndexChanged pushes the user's selection back into
 * the model's SelectedItem. A flag set during OnListChanged stops the selection events raised by
 * those list-box edits from writing back to the model. The layout is built in the constructor
 * before BindToModel runs.
 */
using global::GrapeCity.ActiveReports.Design.DataBindingWizard;
using global::GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using global::GrapeCity.ActiveReports.Viewer.Win;
using global::System;
using global::System.ComponentModel;
using global::System.Linq.Expressions;
using global::System.Windows.Forms;
using global::GrapeCity.ActiveReports.Design.Win.Internal;
using global::GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
  internal partial class CollectionListPage<T0> : BindingPanel where T0 : ActiveModel
  {
    public CollectionListPage(ItemListModel<T0> viewModel, ControlFactory ui, string memberPath = null, bool isBtnSingleRow = false)
      : base(ui)
    {
      // The display member defaults to "Name", and a null or whitespace memberPath keeps that
      // default.
      this._displayMemberPath = "Name";
      if (!string.IsNullOrWhiteSpace(memberPath))
        this._displayMemberPath = memberPath;
      this._viewModel = viewModel ?? throw new ArgumentNullException("viewModel");
      this.InitializeComponent(isBtnSingleRow);
      this.BindToModel();
    }

    private void OnListChanged(object sender, ListChangedEventArgs e)
    {
      this._preventSelectedIndexUpdate = true;
      switch (e.ListChangedType)
      {
        case ListChangedType.ItemAdded:
          // An item appended at the end is added. Otherwise it is inserted at NewIndex, so
          // NewIndex 2 in a model of 5 items goes before the list box's current third entry.
          if (e.NewIndex == this._viewModel.Items.Count - 1)
          {
            this._itemsList.Items.Add((object) this._viewModel.Items[e.NewIndex]);
            break;
          }
          this._itemsList.Items.Insert(e.NewIndex, (object) this._viewModel.Items[e.NewIndex]);
          break;
        case ListChangedType.ItemChanged:
          this._itemsList.Items[e.OldIndex] = (object) this._viewModel.Items[e.OldIndex];
          break;
        case ListChangedType.ItemDeleted:
          this._itemsList.Items.RemoveAt(e.NewIndex);
          break;
      }
      this._preventSelectedIndexUpdate = false;
    }

    private void OnSelectedIndexChanged(object sender, EventArgs e)
    {
      if (this._preventSelectedIndexUpdate)
        return;
      this._viewModel.SelectedItem = (T0) this._itemsList.SelectedItem;
    }

    private void InitializeComponent(bool isBtnSingleRow = false)
    {
      this.SuspendLayout();
      this.Margin = Padding.Empty;
      this.Padding = Padding.Empty;
      this._itemsList = ControlFactory.ListBox(this._displayMemberPath, true, true);
      this._itemsList.Margin = new Padding(1, 1, 1, this.ContainsActionsRow() ? 5 : 1);
      this._itemsList.AccessibleName = "List";
      this._addButton = ControlFactory.Button(DataBindingWizardResources.AddCaption);
      this._addButton.Dock = DockStyle.Top;
      this._addButton.Height = 25;
      this._addButton.Margin = new Padding(0, 0, 6, 0);
      this._addButton.Visible = this._viewModel.AvailableActions.HasFlag((Enum) CollectionEditorAction.Add);
      this._addButton.Name = "DefaultFocus";
      this._removeButton = ControlFactory.Button(DataBindingWizardResources.RemoveCaption);
      this._removeButton.Dock = DockStyle.Top;
      this._removeButton.Height = 25;
      this._removeButton.Margin = new Padding(6, 0, 0, 0);
      this._removeButton.Visible = this._viewModel.AvailableActions.HasFlag((Enum) CollectionEditorAction.Remove);
      TableLayoutPanel actionsLayout = new TableLayoutPanel()
      {
        RowCount = 1,
        ColumnCount = 2
      };
      actionsLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50f));
      actionsLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50f));
      actionsLayout.Dock = DockStyle.Top;
      actionsLayout.Padding = Padding.Empty;
      actionsLayout.Margin = Padding.Empty;
      actionsLayout.Font = DefaultFontFactory.ApplicationDefaultFont;
      actionsLayout.Controls.Add((Control) this._addButton, 0, 0);
      actionsLayout.Controls.Add((Control) this._removeButton, 1, 0);
      TableLayoutPanel listLayout = new TableLayoutPanel();
      listLayout.ColumnCount = 1;
      listLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
      listLayout.Dock = DockStyle.Fill;
      listLayout.RowCount = 2;
      listLayout.Margin = Padding.Empty;
      listLayout.Padding = Padding.Empty;
      listLayout.Font = DefaultFontFactory.ApplicationDefaultFont;
      listLayout.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
      listLayout.Controls.Add((Control) this._itemsList, 0, 0);
      if (this.ContainsActionsRow())
      {
        listLayout.RowStyles.Add(new RowStyle(SizeType.Absolute, (float) (isBtnSingleRow ? 25 : 50)));
        listLayout.Controls.Add((Control) actionsLayout, 0, 1);
      }
      if (this._viewModel.AvailableActions.HasFlag((Enum) CollectionEditorAction.Move))
        this.AddMovePanel(listLayout);
      this.Controls.Add((Control) listLayout);
      this.ResumeLayout(true);
    }

    private void AddMovePanel(TableLayoutPanel container)
    {
      // Widens the grid by one fixed 40-pixel column and puts the up/down buttons in its top row,
      // beside the list.
      ++container.ColumnCount;
      container.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 40f));
      TableLayoutPanel layout = ControlFactory.TableLayoutEditors(new ColumnStyle[1]
      {
        ControlFactory.ColumnPercent(100f)
      }, new Control[][]
      {
        new Control[1]{ (Control) (this._upButton = ControlFactory.Button("↑")) },
        new Control[1]{ (Control) (this._downButton = ControlFactory.Button("↓")) },
        new Control[1]{ ControlFactory.RowGap() }
      });
      this._upButton.Margin = new Padding(5, 0, 0, 0);
      this._downButton.Margin = new Padding(5, 0, 0, 0);
      container.Controls.Add((Control) layout, container.ColumnCount - 1, 0);
    }

    private bool ContainsActionsRow()
    {
      // The actions row exists when either Remove or Add is available.
      if (!this._viewModel.AvailableActions.HasFlag((Enum) CollectionEditorAction.Remove))
        return this._viewModel.AvailableActions.HasFlag((Enum) CollectionEditorAction.Add);
      return true;
    }
  }
}
