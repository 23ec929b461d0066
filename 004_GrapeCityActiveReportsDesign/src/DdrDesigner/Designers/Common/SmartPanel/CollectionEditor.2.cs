/*
 * Lists the item designers of a DesignCollection in a single-select list view under a toolbar,
 * with optional item editors below for the selected item. Call Initialize once after construction.
 * It builds the controls, fills the list and then subscribes to ListChanged. After that the list
 * view follows the collection's add, delete and move notifications, and each selection change
 * refreshes the toolbar buttons and rebinds the item editors. When a listed component changes a
 * member named in DisplayMembers, the text of the selected rows is refreshed. Dispose removes both
 * event subscriptions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DataWindowControls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common.SmartPanel
{
	internal partial class CollectionEditor<TItem, TDesigner> : DesignerActionContainer, INonSortableCollectionWithAddEditor where TDesigner : class, IItemDesigner<TItem>
	{
		/// <summary>
		/// Kept together with the handler so Dispose can unsubscribe from the same service
		/// instance.
		/// </summary>
		private IComponentChangeService _componentChangeService;
		private ComponentChangedEventHandler _componentChangedHandler;
		public CollectionEditor(IServiceProvider serviceProvider, DesignCollection<TItem, TDesigner> collection) : this(serviceProvider, collection, string.Empty) { }

		public CollectionEditor(
			IServiceProvider serviceProvider,
			DesignCollection<TItem, TDesigner> collection,
			string toolbarTitleText) : base(serviceProvider, true)
		{
#pragma warning disable CS0618 // Type or member is obsolete
			DisplayMembers = new List<string>();
#pragma warning restore CS0618 // Type or member is obsolete
			_toolbarTitleText = toolbarTitleText;
			_collection = collection;

			var componentChangeService = ServiceProvider.FindService<IComponentChangeService>();
			if (componentChangeService != null)
			{
				_componentChangeService = componentChangeService;
				// Only the selected rows are rebuilt, and only when the changed member is one of
				// the displayed columns. Changes to other members leave the list text as it is.
				_componentChangedHandler = (o, e) =>
				{
					if (_collection.Contains(e.Component))
					{
						if (e.Member != null && DisplayMembers.Contains(e.Member.Name))
						{
							UpdateSelectedItems();
						}
					}
				};
				componentChangeService.ComponentChanged += _componentChangedHandler;
			}
		}

		public void Initialize()
		{
			InitializeComponents();
			UpdateListView();
			UpdateItemEditors();
			// The subscription comes last, so the list view already exists and holds the current
			// items when the first notification arrives.
			_collection.ListChanged += OnCollectionChanged;
		}

		private void OnCollectionChanged(object? sender, ListChangedEventArgs e)
		{
			switch (e.ListChangedType)
			{
				case ListChangedType.ItemAdded:
					// The row is appended at the end whatever e.NewIndex is, and the last row is
					// then selected. Selecting it raises SelectedIndexChanged, which binds the
					// editors to the new item.
					AddItemToList(_collection[e.NewIndex]);
					_listView.Select();
					_listView.SelectedItems.Clear();
					_listView.SelectedIndices.Add(_collection.Count - 1);
					break;

				case ListChangedType.ItemDeleted:
					_listView.SelectedIndices.Clear();
					var idx = e.NewIndex;
					_listView.Items.RemoveAt(idx);
					// The row above the deleted one gets the selection. For example, deleting
					// index 2 of 4 selects 1, while deleting index 0 selects the row that moves up
					// into 0, if any rows are left.
					var newSelectedIdx = idx > 0 ? idx - 1 : idx;
					if (_listView.Items.Count > 0)
					{
						_listView.SelectedIndices.Add(newSelectedIdx);
					}
					break;

				case ListChangedType.ItemMoved:
					_listView.SelectedIndices.Clear();
					// The existing ListViewItem is reinserted rather than rebuilt, so its Tag
					// still points to the same designer.
					var movedItem = _listView.Items[e.OldIndex];
					_listView.Items.RemoveAt(e.OldIndex);
					_listView.Items.Insert(e.NewIndex, movedItem);
					_listView.SelectedIndices.Add(e.NewIndex);
					break;
			}
		}

#pragma warning disable CS0618 // Type or member is obsolete
		public List<string> DisplayMembers { get; }
#pragma warning restore CS0618 // Type or member is obsolete

		protected virtual ListViewItem ToNestedViewItem(TDesigner itemDesigner)
		{
			// Each display member becomes a column, with the first value as the item text and the
			// rest as subitems. Property lookup is case-sensitive.
			if (DisplayMembers.Count > 0)
			{
				var properties = TypeDescriptor.GetProperties(itemDesigner);
				return new ListViewItem(DisplayMembers.Select(x => properties.Find(x, false).GetConvertedValue<string>(itemDesigner)).ToArray());
			}

			return new ListViewItem(itemDesigner.ToString());
		}

		protected override void OnLayout(LayoutEventArgs e)
		{
			base.OnLayout(e);
			LayoutNestedView(_listView);
		}

		protected virtual void LayoutNestedView(ListView listView)
		{
			if (_listView.Columns.Count > 0)
			{
				// Stretches the first column to the list width, so the single column of the
				// default view spans the whole row.
				_listView.Columns[0].Width = _listView.Width;
			}
		}

		private void UpdateListView()
		{
			foreach (var item in _collection)
			{
				AddItemToList(item);
			}
		}

		protected virtual IEnumerable<Control> CreateItemEditors() => Enumerable.Empty<Control>();

		private void InitializeComponents()
		{
			Toolbar = new CollectionToolbar(this, _toolbarTitleText, ServiceProvider);

			_listView = InitializeNestedView();
			_listView.SelectedIndexChanged += (o, e) =>
			{
				Toolbar.UpdateButtonState();
				UpdateItemEditors();
			};

			_listView.Height = _listView.Height;
			_listView.HeaderStyle = ColumnHeaderStyle.None;

			var toolBarGroup = new AssociatedControlGroup(Toolbar, _listView, ServiceProvider);
			// Any controls already on the container are replaced by the toolbar/list group, and
			// the item editors are then added after it.
			Controls.Clear();
			Controls.Add(toolBarGroup);

			AddItemEditors();
		}

		protected virtual ListView InitializeNestedView()
		{
			var listView = new ListViewEx(ServiceProvider);
			listView.MultiSelect = false;
			listView.View = View.Details;
			listView.BorderStyle = BorderStyle.None;
			listView.FullRowSelect = true;
			listView.Columns.Add(string.Empty);
			return listView;
		}

		private void AddItemEditors()
		{
			_itemEditors = CreateItemEditors().ToArray();
			if (_itemEditors.Length > 0)
			{
				Controls.AddRange(_itemEditors);
			}

			foreach (var editor in _itemEditors.OfType<TypedValueEditor>())
			{
				// An edit in a typed editor refreshes the selected row at once, so the list text
				// shows the new value.
				editor.ValueChanged += UpdateSelectedItems;
			}
		}

		/// <summary>
		/// Unhooks and removes the current editors and then asks CreateItemEditors for a new set.
		/// Overrides that yield new instances therefore get fresh controls.
		/// </summary>
		private void RefreshItemEditors()
		{
			foreach (var editor in _itemEditors)
			{
				if (editor is TypedValueEditor typedValueEditor)
				{
					typedValueEditor.ValueChanged -= UpdateSelectedItems;
				}

				Controls.Remove(editor);
			}
			AddItemEditors();
		}

		private void UpdateSelectedItems(object? sender, EventArgs e) => UpdateSelectedItems();

		private void UpdateSelectedItems()
		{
			foreach (ListViewItem listViewItem in _listView.SelectedItems)
			{
				// The row is rebuilt and its text copied into the existing item, so selection and
				// Tag stay in place. Subitems beyond the new item's count keep their old text.
				var newItem = ToNestedViewItem((TDesigner)listViewItem.Tag!);
				listViewItem.Text = newItem.Text;
				for (int i = 0; i < listViewItem.SubItems.Count; i++)
				{
					if (i >= newItem.SubItems.Count)
					{
						continue;
					}

					listViewItem.SubItems[i].Text = newItem.SubItems[i].Text;
				}
			}
		}

		private void UpdateItemEditors()
		{
			var enable = SelectedItem != null;
			// Layout is suspended while the editors are enabled or disabled and rebound, so the
			// form lays out only once.
			SuspendLayout();
			foreach (var editor in _itemEditors)
			{
				editor.Enabled = enable;
			}

			OnUpdateItemEditors(SelectedItem);
			ResumeLayout();
		}

		protected virtual void OnUpdateItemEditors(TDesigner? designer)
		{
			if (designer != null)
			{
				foreach (var editor in _itemEditors.OfType<TypedValueEditor>().
							 Where(e => e.Visible))
				{
					// The editor keeps its property name but is pointed at the newly selected
					// designer.
					editor.ComponentProperty = ComponentProperty.Create(designer, editor.ComponentProperty.Property.Name);
				}

				foreach (var editor in _itemEditors.OfType<TableLayoutContainer>().
							 Where(f => f.Visible).
							 SelectMany(g => g.Items))
				{
					editor.ComponentProperty = ComponentProperty.Create(designer, editor.ComponentProperty.Property.Name);
				}
			}
			else if (_collection.Count == 0)
			{
				// With the collection empty the editors are recreated and the visible typed
				// editors disabled. With items present but nothing selected, the caller has
				// already disabled them.
				RefreshItemEditors();
				foreach (var editor in _itemEditors.OfType<TypedValueEditor>().
							 Where(h => h.Visible))
				{
					editor.Enabled = false;
				}
			}
		}

		private void OnItemChanged()
		{
			ItemChanged?.Invoke(this, new EventArgs());
		}

		protected TDesigner? SelectedItem
		{
			get
			{
				if (_listView.SelectedIndices.Count == 0)
				{
					return null;
				}

				var selectedIndex = _listView.SelectedIndices[0];
				// An index outside the collection gives null rather than an exception.
				if (selectedIndex < 0 || selectedIndex >= _collection.Count)
				{
					return null;
				}

				return _collection[_listView.SelectedIndices[0]];
			}
		}

		protected DesignCollection<TItem, TDesigner> Collection => _collection;

		protected int SelectedIndex =>
		   _listView is { SelectedIndices.Count: > 0 } ? _listView.SelectedIndices[0] : -1;

		private void AddItemToList(TDesigner designer)
		{
			var item = _listView.Items.Add(ToNestedViewItem(designer));
			item.Tag = designer;
		}

		public void Delete()
		{
			if (!CanDelete)
			{
				return;
			}

			if (_listView.SelectedIndices.Count == 0)
			{
				return;
			}

			var idx = _listView.SelectedIndices[0];
			var itemDesigner = _collection[idx];
			// The row itself is removed by the ItemDeleted branch of OnCollectionChanged.
			// ItemChanged is raised afterwards.
			_collection.RemoveWithNotify(itemDesigner);
			OnItemChanged();
		}

		/// <summary>
		/// False until Initialize has created the list view.
		/// </summary>
		public bool CanDelete => _listView != null && _listView.SelectedIndices.Count > 0;

		public ICollection GetEntries() => _collection;

		public event EventHandler ItemChanged;

		public void AddItem()
		{
			int prevCount = _collection.Count;
			_collection.AddWithNotify();
			// If the add did not grow the collection, ItemChanged is not raised.
			if (prevCount == _collection.Count)
			{
				return;
			}
			_ = _collection[_collection.Count - 1];
			OnItemChanged();
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			if (_collection != null)
			{
				_collection.ListChanged -= OnCollectionChanged;
			}
			// The handler is cleared so a second Dispose call does not try to unsubscribe again.
			if (_componentChangeService != null && _componentChangedHandler != null)
			{
				_componentChangeService.ComponentChanged -= _componentChangedHandler;
				_componentChangedHandler = null;
			}
		}
	}
}
