/*
 * Shows a view model's items in a list box with add and remove buttons, and keeps the list and the
 * model in step both ways: model list changes and model selection are copied into the list box,
 * and user selection is written back to the model. A flag blocks that write-back while the code
 * itself changes the list.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Viewer.Win;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// This userControl is used to edit a list of objects.
	/// Contains a list of items with the capability to add and remove items.
	/// </summary>
	internal partial class CollectionEditorPanel<T0> :
		BindingPanelBase where T0 : ActiveModel
	{
		private void OnDataSetsOnListChanged(object s, ListChangedEventArgs e)
		{
			this._preventSelectedIndexUpdate = true;
			switch (e.ListChangedType)
			{
				case ListChangedType.ItemAdded:
					// When the new index is the model's last position the item is appended;
					// otherwise it is inserted at that index, so the list box order matches the
					// model.
					if (e.NewIndex == (this._viewModel.Items.Count - 1))
					{
						this._itemsList.Items.Add(this._viewModel.Items[e.NewIndex]);
					}
					else this._itemsList.Items.Insert(e.NewIndex, this._viewModel.Items[e.NewIndex]);
					break;
				case ListChangedType.ItemChanged:
					this._itemsList.Items[e.OldIndex] = this._viewModel.Items[e.OldIndex];
					break;
				case ListChangedType.ItemDeleted:
					this._itemsList.Items.RemoveAt(e.NewIndex);
					break;
			}

			this._preventSelectedIndexUpdate = false;
		}

		private void OnDataSetsListOnSelectedIndexChanged(object s, EventArgs e)
		{
			if (this._preventSelectedIndexUpdate)
			{
				return;
			}
			this._viewModel.SelectedItem = (T0)this._itemsList.SelectedItem;
		}

		#region Ui
		private void InitializeComponent()
		{
			this.SuspendLayout();
			this.Margin = Padding.Empty;
			this.Padding = Padding.Empty;

			this._itemsList = new ListBox() { IntegralHeight = false, DisplayMember = this._displayName, Dock = DockStyle.Fill, Margin = new Padding(1, 1, 1, 5)};
			this._addButton = this.Ui.Button(GrapeCity.ActiveReports.Design.DataBindingWizard.DataBindingWizardResources.AddCaption);
			this._addButton.Dock = DockStyle.Top;
			this._addButton.Height = 25;
			this._addButton.Margin = new Padding(0, 0, 6, 0);
			this._addButton.Visible = this._viewModel.AvailableActions.HasFlag(CollectionEditorAction.Add);
			this._removeButton = this.Ui.Button(GrapeCity.ActiveReports.Design.DataBindingWizard.DataBindingWizardResources.RemoveCaption);
			this._removeButton.Dock = DockStyle.Top;
			this._removeButton.Height = 25;
			this._removeButton.Margin = new Padding(6, 0, 0, 0);
			this._removeButton.Visible = this._viewModel.AvailableActions.HasFlag(CollectionEditorAction.Remove);

			var OptionsTable = new TableLayoutPanel()
			{
				RowCount = 1,
				ColumnCount = 2,
			};
			OptionsTable.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50f));
			OptionsTable.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50f));
			OptionsTable.Dock = DockStyle.Top;
			OptionsTable.Padding = Padding.Empty;
			OptionsTable.Margin = Padding.Empty;
			OptionsTable.Font = DefaultFontFactory.ApplicationDefaultFont;
			OptionsTable.Controls.Add(this._addButton, 0, 0);
			OptionsTable.Controls.Add(this._removeButton, 1, 0);

			var CollectionEditor = new TableLayoutPanel()
			{
				ColumnCount = 1
			};
			CollectionEditor.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
			CollectionEditor.Dock = DockStyle.Fill;
			CollectionEditor.RowCount = 2;
			CollectionEditor.Margin = Padding.Empty;
			CollectionEditor.Padding = Padding.Empty;
			CollectionEditor.Font = DefaultFontFactory.ApplicationDefaultFont;
			CollectionEditor.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
			CollectionEditor.RowStyles.Add(new RowStyle(SizeType.Absolute, 50f));
			CollectionEditor.Controls.Add(this._itemsList, 0, 0);
			CollectionEditor.Controls.Add(OptionsTable, 0, 1);

			this.Controls.Add(CollectionEditor);

			this.ResumeLayout(true);
		}
		#endregion

		public CollectionEditorPanel(IDataSetCollection<T0> viewModel, BindingContext ui, string displayName) : base(ui)
		{
			// Falls back to the Name property as the list's display member when the given name is
			// null, empty or whitespace.
			this._displayName = "Name";
			if (!String.IsNullOrWhiteSpace(displayName))
			{
				this._displayName = displayName;
			}
			this._viewModel = viewModel;
			this.InitializeComponent();

			this.BindToModel();
		}

		private void OnSelectedDataSetPropertyChanged()
		{
			this._preventSelectedIndexUpdate = true;
			this._itemsList.SelectedItem = this._viewModel.SelectedItem;
			this._preventSelectedIndexUpdate = false;
		}
	}
}
