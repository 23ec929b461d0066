/*
 * Shows a view model's item collection in a list box, with add and remove buttons and optional
 * up/down buttons bound to its commands, and keeps both sides in step. Collection changes are
 * replayed into the list box, and the user's selection is written back to the view model's
 * SelectedItem. A shared flag stops selection changes made from code from echoing back. Event
 * handlers are unsubscribed through a binding that is disposed with the panel.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Viewer.Win;
using GrapeCity.ActiveReports.Viewer.Common.Internal;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Views
{
	internal class CollectionItemsPanel<TViewModel> : DataWizardPanel where TViewModel : ActiveModel
	{
		private string _displayMemberPath = "Name";
		/// <summary>
		/// Set while the list box is changed from code, so OnSelectedIndexChanged ignores the
		/// events that result.
		/// </summary>
		private bool _preventSelectedIndexUpdate;
		protected CollectionItemsViewModel<TViewModel> _viewModel;
		protected Button _addButton, _removeButton;
		protected Button _upButton, _downButton;
		protected ListBox _itemsList;

		public CollectionItemsPanel(CollectionItemsViewModel<TViewModel> viewModel, DataWizardUiFactory ui, string displayMemberPath = null, bool excludeBottomBlankIndent = false) : base(ui)
		{
			if (!string.IsNullOrWhiteSpace(displayMemberPath))
			{
				_displayMemberPath = displayMemberPath;
			}

			_viewModel = viewModel ?? throw new ArgumentNullException(nameof(viewModel));
			// The controls must exist before BindToModel, which binds and fills them.
			InitializeComponent(excludeBottomBlankIndent);
			BindToModel();
		}

		private void BindToModel()
		{
			if (_viewModel.AvailableActions.HasFlag(CollectionEditorAction.Move))
			{
				AddBindings(
						_upButton.Bind(_viewModel.MoveUpCommand),
						_downButton.Bind(_viewModel.MoveDownCommand)
				);
			}

			AddBindings(
				_addButton.Bind(_viewModel.AddCommand),
				_removeButton.Bind(_viewModel.DeleteCommand),
				_viewModel.Listen(x => x.SelectedItem, () =>
				{
					_preventSelectedIndexUpdate = true;
					_itemsList.SelectedItem = _viewModel.SelectedItem;
					_preventSelectedIndexUpdate = false;
				})
			);

			foreach (var item in _viewModel.Items)
			{
				_itemsList.Items.Add(item);
			}

			// This is set before SelectedIndexChanged is subscribed, so the initial selection is
			// not written back to the view model.
			_itemsList.SelectedItem = _viewModel.SelectedItem;

			_viewModel.Items.ListChanged += OnListChanged;
			_itemsList.SelectedIndexChanged += OnSelectedIndexChanged;

			AddBindings(
					new GrapeCity.Viewer.Common.Implementation.DisposeAction<object>(_ =>
					{
						_viewModel.Items.ListChanged -= OnListChanged;
						_itemsList.SelectedIndexChanged -= OnSelectedIndexChanged;
					}, null));
		}

		private void OnListChanged(object sender, ListChangedEventArgs args)
		{
			_preventSelectedIndexUpdate = true;
			// Other change types, such as Reset or ItemMoved, leave the list box as it is.
			switch (args.ListChangedType)
			{
				case ListChangedType.ItemAdded:
					// Example: after an add, Count is 3; a NewIndex of 2 appends, while a NewIndex
					// of 0 inserts at the top.
					if (args.NewIndex == _viewModel.Items.Count - 1)
					{
						_itemsList.Items.Add(_viewModel.Items[args.NewIndex]);
					}
					else
					{
						_itemsList.Items.Insert(args.NewIndex, _viewModel.Items[args.NewIndex]);
					}
					break;

				case ListChangedType.ItemChanged:
					_itemsList.Items[args.NewIndex] = _viewModel.Items[args.NewIndex];
					break;

				// Without the flag, removing the selected entry would push a null selection to the
				// view model.
				case ListChangedType.ItemDeleted:
					_itemsList.Items.RemoveAt(args.NewIndex);
					break;
			}
			_preventSelectedIndexUpdate = false;
		}

		private void OnSelectedIndexChanged(object sender, EventArgs args)
		{
			if (_preventSelectedIndexUpdate)
			{
				return;
			}

			_viewModel.SelectedItem = (TViewModel)_itemsList.SelectedItem;
		}

		private void InitializeComponent(bool excludeBottomBlankIndent = false)
		{
			SuspendLayout();
			Margin = Padding.Empty;
			Padding = Padding.Empty;

			_itemsList = DataWizardUiFactory.ListBox(_displayMemberPath, true, true);
			_itemsList.Margin = new Padding(1, 1, 1, !ContainsActionsRow() ? 1 : 5);
			_itemsList.AccessibleName = "List";

			_addButton = DataWizardUiFactory.Button(DataBindingWizardResources.AddCaption);
			_addButton.Dock = DockStyle.Top;
			_addButton.Height = 25;
			_addButton.Margin = new Padding(0, 0, 6, 0);
			_addButton.Visible = _viewModel.AvailableActions.HasFlag(CollectionEditorAction.Add);
			_addButton.Name = "DefaultFocus";

			_removeButton = DataWizardUiFactory.Button(DataBindingWizardResources.RemoveCaption);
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
					new ColumnStyle(SizeType.Percent, 50),
					new ColumnStyle(SizeType.Percent, 50)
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
				ColumnStyles = { new ColumnStyle(SizeType.Percent, 100) },
				Dock = DockStyle.Fill,
				RowCount = 2,
				Margin = Padding.Empty,
				Padding = Padding.Empty,
				Font = DefaultFontFactory.ApplicationDefaultFont
			};
			layout.RowStyles.Add(new RowStyle(SizeType.Percent, 100));
			layout.Controls.Add(_itemsList, 0, 0);


			if (ContainsActionsRow())
			{
				layout.RowStyles.Add(new RowStyle(SizeType.Absolute, excludeBottomBlankIndent ? 25 : 50));
				layout.Controls.Add(actionsPanel, 0, 1);
			}

			if (_viewModel.AvailableActions.HasFlag(CollectionEditorAction.Move))
			{
				AddMovePanel(layout);
			}

			Controls.Add(layout);
			ResumeLayout(true);
		}

		private void AddMovePanel(TableLayoutPanel mainLayout)
		{
			// The main layout has one column, so the move buttons get a second, 40-pixel column
			// beside the list, in row 0.
			mainLayout.ColumnCount++;
			mainLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 40));

			var moveButtonsPanel = DataWizardUiFactory.TableLayoutEditors(
				new[] { DataWizardUiFactory.ColumnPercent(100) },
				new[]
				{
				new Control[] { _upButton = DataWizardUiFactory.Button("↑") },
				new Control[] { _downButton = DataWizardUiFactory.Button("↓") },
				new Control[] { DataWizardUiFactory.RowGap(0) },
				});

			_upButton.Margin = new Padding(5, 0, 0, 0);
			_downButton.Margin = new Padding(5, 0, 0, 0);

			mainLayout.Controls.Add(moveButtonsPanel, mainLayout.ColumnCount - 1, 0);
		}

		/// <summary>
		/// An action row exists when Add or Remove is allowed, and it also gives the list a larger
		/// bottom margin.
		/// </summary>
		private bool ContainsActionsRow()
		{
			return _viewModel.AvailableActions.HasFlag(CollectionEditorAction.Remove) ||
					_viewModel.AvailableActions.HasFlag(CollectionEditorAction.Add);
		}
	}
}
