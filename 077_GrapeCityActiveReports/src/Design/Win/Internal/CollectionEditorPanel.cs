/*
 * Shows a view model's item collection in a list box and keeps the two in step in both directions.
 * Changes to the model's list are copied into the list box, and the user's selection is written
 * back to the model's SelectedItem. The constructor builds the layout first, then BindToModel
 * binds the buttons to commands and subscribes to events. Each binding is registered with the base
 * class, so disposing the panel undoes it. A flag mutes the selection handler while the panel
 * edits the list box itself.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.ActiveReports.Viewer.Win;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class CollectionEditorPanel<T> : PanelBase where T : ActiveModel
	{
		protected Button _addButton;
		protected Button _removeButton;
		protected Button _upButton;
		protected Button _downButton;
		protected ListBox _itemsList;
		protected CollectionEditor2<T> _viewModel;
		private string _displayMemberPath = nameof(ActiveModel.Name);
		/// <summary>
		/// While true, OnSelectedIndexChanged ignores events, so the panel's own list box edits
		/// don't echo back to the model.
		/// </summary>
		private bool _preventSelectedIndexUpdate;

		/// <summary>
		/// Collection editor control listing the items of a collection.
		/// </summary>
		/// <param name="displayMemberPath">Name of property that will be displayed in the list box.</param>
		public CollectionEditorPanel(CollectionEditor2<T> viewModel, ControlFactory ui, string displayMemberPath = null, bool compactMode = false) : base(ui)
		{
			if (!string.IsNullOrWhiteSpace(displayMemberPath))
			{
				_displayMemberPath = displayMemberPath;
			}
			_viewModel = viewModel ?? throw new ArgumentNullException(nameof(viewModel));
			// Must precede BindToModel, which uses the controls built here; the up and down
			// buttons exist only when Move is available.
			InitializeComponent(compactMode);

			BindToModel();
		}

		private void BindToModel()
		{
			if (_viewModel.AvailableActions.HasFlag(CollectionEditorAction.Move))
			{
				AddBindings(
					_upButton.Bind(_viewModel.MoveUpCommand),
					_downButton.Bind(_viewModel.MoveDownCommand));
			}

			AddBindings(
				_addButton.Bind(_viewModel.AddCommand),
				_removeButton.Bind(_viewModel.DeleteCommand),
				_viewModel.Listen(x => x.SelectedItem, () =>
				{
					_preventSelectedIndexUpdate = true;
					_itemsList.SelectedItem = _viewModel.SelectedItem;
					_preventSelectedIndexUpdate = false;
				}));

			foreach (var item in _viewModel.Items)
			{
				_itemsList.Items.Add(item);
			}

			// Runs before SelectedIndexChanged is subscribed, so setting the initial selection
			// does not write back to the model.
			_itemsList.SelectedItem = _viewModel.SelectedItem;

			_viewModel.Items.ListChanged += OnListChanged;
			_itemsList.SelectedIndexChanged += OnSelectedIndexChanged;

			// Wrapping the unsubscription as a disposable lets the base class's ClearBindings
			// detach both handlers on dispose.
			AddBindings(new ActionDisposable<object>(a =>
			{
				_viewModel.Items.ListChanged -= OnListChanged;
				_itemsList.SelectedIndexChanged -= OnSelectedIndexChanged;
			}, null));
		}

		private void OnListChanged(object sender, ListChangedEventArgs e)
		{
			_preventSelectedIndexUpdate = true;

			switch (e.ListChangedType)
			{
				case ListChangedType.ItemAdded:
					// Inserts at the model's index so positions stay aligned; for example, an item
					// added at index 2 of 5 goes to index 2, while one added at index 4 is
					// appended.
					if (e.NewIndex == _viewModel.Items.Count - 1)
						_itemsList.Items.Add(_viewModel.Items[e.NewIndex]);
					else
						_itemsList.Items.Insert(e.NewIndex, _viewModel.Items[e.NewIndex]);
					break;
				case ListChangedType.ItemChanged:
					// Replaces the entry at that position; list change types without a case here
					// leave the list box untouched.
					_itemsList.Items[e.OldIndex] = _viewModel.Items[e.OldIndex];
					break;
				case ListChangedType.ItemDeleted:
					// For a deletion, NewIndex holds the removed item's position.
					_itemsList.Items.RemoveAt(e.NewIndex);
					break;
			}

			_preventSelectedIndexUpdate = false;
		}

		private void OnSelectedIndexChanged(object sender, EventArgs e)
		{
			if (_preventSelectedIndexUpdate) return;
			_viewModel.SelectedItem = (T)_itemsList.SelectedItem;
		}

		private void InitializeComponent(bool compactMode = false)
		{
			SuspendLayout();
			Margin = Padding.Empty;
			Padding = Padding.Empty;

			_itemsList = ControlFactory.ListBox(_displayMemberPath, true, true);
			_itemsList.Margin = new Padding(1, 1, 1, ContainsActionsRow() ? 5 : 1);
			_itemsList.AccessibleName = "List";

			_addButton = ControlFactory.Button(DataBindingWizardResources.AddCaption);
			_addButton.Dock = DockStyle.Top;
			_addButton.Height = 25;
			_addButton.Margin = new Padding(0, 0, 6, 0);
			_addButton.Visible = _viewModel.AvailableActions.HasFlag(CollectionEditorAction.Add);
			_addButton.Name = "DefaultFocus";

			_removeButton = ControlFactory.Button(DataBindingWizardResources.RemoveCaption);
			_removeButton.Dock = DockStyle.Top;
			_removeButton.Height = 25;
			_removeButton.Margin = new Padding(6, 0, 0, 0);
			_removeButton.Visible = _viewModel.AvailableActions.HasFlag(CollectionEditorAction.Remove);

			var actionsPanel = new TableLayoutPanel
			{
				RowCount = 1,
				ColumnCount = 2,
				ColumnStyles =
				{
					new ColumnStyle(SizeType.Percent, 50f),
					new ColumnStyle(SizeType.Percent, 50f)
				},
				Dock = DockStyle.Top,
				Padding = Padding.Empty,
				Margin = Padding.Empty,
				Font = DefaultFontFactory.ApplicationDefaultFont
			};
			actionsPanel.Controls.Add(_addButton, 0, 0);
			actionsPanel.Controls.Add(_removeButton, 1, 0);

			var layout = new TableLayoutPanel
			{
				ColumnCount = 1,
				ColumnStyles = { new ColumnStyle(SizeType.Percent, 100f) },
				Dock = DockStyle.Fill,
				RowCount = 2,
				Margin = Padding.Empty,
				Padding = Padding.Empty,
				Font = DefaultFontFactory.ApplicationDefaultFont
			};
			layout.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
			layout.Controls.Add(_itemsList, 0, 0);

			if (ContainsActionsRow())
			{
				layout.RowStyles.Add(new RowStyle(SizeType.Absolute, compactMode ? 25 : 50));
				layout.Controls.Add(actionsPanel, 0, 1);
			}

			if (_viewModel.AvailableActions.HasFlag(CollectionEditorAction.Move))
			{
				AddMovePanel(layout);
			}

			Controls.Add(layout);
			ResumeLayout(true);
		}

		private void AddMovePanel(TableLayoutPanel layout)
		{
			// Adds a 40-pixel column to the right of the list, filled only in row 0.
			layout.ColumnCount++;
			layout.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 40f));

			TableLayoutPanel movePanel = ControlFactory.TableLayoutEditors(
				new ColumnStyle[] { ControlFactory.ColumnPercent(100) },
				new Control[][]
				{
					new Control[] { _upButton = ControlFactory.Button("↑") },
					new Control[] { _downButton = ControlFactory.Button("↓") },
					new Control[] { ControlFactory.RowGap(0) }
				});
			_upButton.Margin = new Padding(5, 0, 0, 0);
			_downButton.Margin = new Padding(5, 0, 0, 0);

			layout.Controls.Add(movePanel, layout.ColumnCount - 1, 0);
		}

		/// <summary>
		/// When true, an Add/Remove row is added below the list, and the list gets a bottom margin
		/// of 5 instead of 1.
		/// </summary>
		private bool ContainsActionsRow()
		{
			return _viewModel.AvailableActions.HasFlag(CollectionEditorAction.Remove)
				|| _viewModel.AvailableActions.HasFlag(CollectionEditorAction.Add);
		}
	}
}
