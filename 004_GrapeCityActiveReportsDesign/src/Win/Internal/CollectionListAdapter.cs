/*
 * Mirrors an ItemListModel's Items into a ListBox and keeps the selection in step in both
 * directions, with Add and Remove buttons and optional up/down buttons bound to the model's
 * commands. The constructor builds the layout before BindToModel runs, because binding needs the
 * buttons to exist. Changes to the model list are applied to the list box one index at a time. A
 * flag stops list box updates that come from the model from being written back as a new selection.
 * The event unsubscriptions are registered as a binding, so disposing the control detaches them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq.Expressions;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.ActiveReports.Viewer.Win;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class CollectionListAdapter<T> : BindableControl
		where T : ActiveModel
	{
		private string _displayMemberPath = "Name";
		private bool _preventSelectedIndexUpdate;
		protected Button _addButton;
		protected Button _removeButton;
		protected Button _upButton;
		protected Button _downButton;
		protected ListBox _itemsList;
		protected ItemListModel<T> _viewModel;

		public CollectionListAdapter(ItemListModel<T> viewModel, DesignControlFactory ui, string displayMemberPath = null, bool excludeBottomBlankIndent = false)
			: base(ui)
		{
			if (!string.IsNullOrWhiteSpace(displayMemberPath))
			{
				_displayMemberPath = displayMemberPath;
			}

			_viewModel = viewModel ?? throw new ArgumentNullException(nameof(viewModel));

			InitializeComponent(excludeBottomBlankIndent);
			BindToModel();
		}

		private void BindToModel()
		{
			// The up and down buttons are only created in AddMovePanel when Move is available, so
			// without this check the fields would still be null here.
			if (_viewModel.AvailableActions.HasFlag(CollectionEditorAction.Move))
			{
				AddBindings(
					_upButton.Bind(_viewModel.MoveUpCommand),
					_downButton.Bind(_viewModel.MoveDownCommand));
			}

			AddBindings(_addButton.Bind(_viewModel.AddCommand),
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

			// The initial selection is set before SelectedIndexChanged is subscribed, so it is not
			// written back to the model.
			_itemsList.SelectedItem = _viewModel.SelectedItem;
			_viewModel.Items.ListChanged += OnListChanged;
			_itemsList.SelectedIndexChanged += OnSelectedIndexChanged;

			AddBindings(new GrapeCity.Viewer.Common.Implementation.DisposeAction<object>(_ =>
			{
				_viewModel.Items.ListChanged -= OnListChanged;
				_itemsList.SelectedIndexChanged -= OnSelectedIndexChanged;
			}, null));
		}

		private void OnListChanged(object sender, ListChangedEventArgs args)
		{
			_preventSelectedIndexUpdate = true;
			switch (args.ListChangedType)
			{
				case ListChangedType.ItemAdded:
					// When the new index is the last one (for example NewIndex 3 with Count 4),
					// the item is appended. Otherwise it is inserted at the same position, so the
					// list box keeps the same order as Items.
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
				case ListChangedType.ItemDeleted:
					// Any other change type, such as Reset or ItemMoved, matches no case and
					// leaves the list box unchanged.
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

			_viewModel.SelectedItem = (T)_itemsList.SelectedItem;
		}

		/// <summary>
		/// When Add or Remove is available, the list's bottom margin becomes 5 and an action row is
		/// added. That row is 50 pixels high, or 25 when excludeBottomBlankIndent is set.
		/// </summary>
		private void InitializeComponent(bool excludeBottomBlankIndent = false)
		{
			this.SuspendLayout();

			this.Margin = Padding.Empty;
			this.Padding = Padding.Empty;

			_itemsList = DesignControlFactory.ListBox(_displayMemberPath, true, true);
			_itemsList.Margin = new Padding(1, 1, 1, !this.ContainsActionsRow() ? 1 : 5);
			_itemsList.AccessibleName = "List";
			
			#region addButton
			_addButton = DesignControlFactory.Button(DataBindingWizardResources.AddCaption);
			_addButton.Dock = DockStyle.Top;
			_addButton.Height = 25;
			_addButton.Margin = new Padding(0, 0, 6, 0);
			_addButton.Visible = _viewModel.AvailableActions.HasFlag(CollectionEditorAction.Add);
			_addButton.Name = "DefaultFocus";
			#endregion

			#region removeButton
			_removeButton = DesignControlFactory.Button(DataBindingWizardResources.RemoveCaption);
			_removeButton.Dock = DockStyle.Top;
			_removeButton.Height = 25;
			_removeButton.Margin = new Padding(6, 0, 0, 0);
			_removeButton.Visible = _viewModel.AvailableActions.HasFlag(CollectionEditorAction.Remove);
			#endregion

			#region actionsLayout
			var actionsLayout = new TableLayoutPanel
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
			actionsLayout.Controls.Add(_addButton, 0, 0);
			actionsLayout.Controls.Add(_removeButton, 1, 0);
			#endregion

			var mainLayout = new TableLayoutPanel
			{
				ColumnCount = 1,
				ColumnStyles =
				{
					new ColumnStyle(SizeType.Percent, 100)
				},
				Dock = DockStyle.Fill,
				RowCount = 2,
				Margin = Padding.Empty,
				Padding = Padding.Empty,
				Font = DefaultFontFactory.ApplicationDefaultFont
			};
			mainLayout.RowStyles.Add(new RowStyle(SizeType.Percent, 100));
			mainLayout.Controls.Add(_itemsList, 0, 0);

			if (this.ContainsActionsRow())
			{
				mainLayout.RowStyles.Add(new RowStyle(SizeType.Absolute, excludeBottomBlankIndent ? 25 : 50));
				mainLayout.Controls.Add(actionsLayout, 0, 1);
			}

			if (_viewModel.AvailableActions.HasFlag(CollectionEditorAction.Move))
			{
				AddMovePanel(mainLayout);
			}

			this.Controls.Add(mainLayout);
			this.ResumeLayout(true);
		}

		private void AddMovePanel(TableLayoutPanel mainLayout)
		{
			// Adds a fixed 40-pixel column for the arrow buttons, which sit in row 0 beside the
			// list.
			++mainLayout.ColumnCount;
			mainLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 40));

			TableLayoutPanel movePanel = DesignControlFactory.TableLayoutEditors(
				new[] { DesignControlFactory.ColumnPercent(100) },
				new[]
				{
					new Control[] { (_upButton = DesignControlFactory.Button("↑")) },
					new Control[] { (_downButton = DesignControlFactory.Button("↓")) },
					new Control[] { DesignControlFactory.RowGap(0) }
				});

			_upButton.Margin = new Padding(5, 0, 0, 0);
			_downButton.Margin = new Padding(5, 0, 0, 0);
			mainLayout.Controls.Add(movePanel, mainLayout.ColumnCount - 1, 0);
		}

		private bool ContainsActionsRow()
		{
			return _viewModel.AvailableActions.HasFlag(CollectionEditorAction.Remove) ||
			       _viewModel.AvailableActions.HasFlag(CollectionEditorAction.Add);
		}
	}
}
