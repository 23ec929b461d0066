/*
 * Shows a DesignCollection's item designers in a list view together with a toolbar and optional
 * per-item editor controls, and keeps the three in step. Initialize must be called once after
 * construction: it builds the controls, fills the list in collection order, and only then starts
 * mirroring the collection's add, delete and move notifications into the list view by index. The
 * list view's selection is the only selection state; SelectedIndex and SelectedItem map it back to
 * the collection by position, so rows and collection entries must stay in the same order. Property
 * edits from the item editors, or ones reported by the component change service, refresh the text
 * of the selected rows.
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
    internal class CollectionEditor<TItem, TDesigner> :
        DesignerActionContainer,
        INonSortableCollectionWithAddEditor
        where TDesigner : class, IItemDesigner<TItem>
    {
        /// <summary>
        /// Created in InitializeComponents, so this is null until Initialize runs; CanDelete and
        /// SelectedIndex both allow for that.
        /// </summary>
        private ListView _listView;
        private readonly DesignCollection<TItem, TDesigner> _collection;
        /// <summary>
        /// Built from CreateItemEditors and rebuilt by RefreshItemEditors; their Enabled state
        /// follows whether a row is selected.
        /// </summary>
        private Control[] _itemEditors;
        private readonly string _toolbarTitleText = string.Empty;
        private IComponentChangeService _changeService;
        /// <summary>
        /// Kept so that Dispose can detach this same anonymous delegate from the change service.
        /// </summary>
        private ComponentChangedEventHandler _componentChangedHandler;

        /// <summary>
        /// Names of the designer properties shown in each row, one column per name in order. When
        /// the list is empty, a row shows the designer's ToString instead. A component change to
        /// any property named here refreshes the selected rows.
        /// </summary>
        public List<string> DisplayMembers { get; } = new();

        public CollectionEditor(IServiceProvider serviceProvider, DesignCollection<TItem, TDesigner> collection) : this(serviceProvider, collection, string.Empty)
        {
        }

        public CollectionEditor(IServiceProvider serviceProvider, DesignCollection<TItem, TDesigner> collection, string toolbarTitleText) : base(serviceProvider, true)
        {
            _toolbarTitleText = toolbarTitleText;
            _collection = collection;
            var changeService = ServiceProvider.FindService<IComponentChangeService>();
            if (changeService != null)
            {
                _changeService = changeService;
                // A refresh happens only for a component in this collection whose changed member
                // is one of the displayed properties. A change with a null Member is ignored.
                changeService.ComponentChanged += _componentChangedHandler = delegate(object sender, ComponentChangedEventArgs args)
                {
                    if (_collection.Contains(args.Component))
                    {
                        if (args.Member != null)
                        {
                            if (DisplayMembers.Contains(args.Member.Name))
                            {
                                UpdateSelectedItems();
                            }
                        }
                    }
                };
            }
        }

        public void Initialize()
        {
            InitializeComponents();
            UpdateListView();
            UpdateItemEditors();
            // From here on, the list view is updated only by these incremental notifications, so
            // it relies on the rows added above matching the collection one-to-one.
            _collection.ListChanged += OnCollectionChanged;
        }

        private void OnCollectionChanged(object sender, ListChangedEventArgs listChangedEventArgs)
        {
            switch (listChangedEventArgs.ListChangedType)
            {
                case ListChangedType.ItemAdded:
                    // The new row is appended, but the selection goes to the last row and not to
                    // NewIndex. Select() focuses the list view first. Changing the selection fires
                    // SelectedIndexChanged, which refreshes the toolbar and the item editors.
                    AddItemToList(_collection[listChangedEventArgs.NewIndex]);
                    _listView.Select();
                    _listView.SelectedItems.Clear();
                    _listView.SelectedIndices.Add(_collection.Count - 1);
                    break;
                case ListChangedType.ItemDeleted:
                    // After the removal, the previous row is selected, or row 0 when row 0 was
                    // deleted. For example, deleting row 3 of 5 selects row 2, and deleting row 0
                    // selects the new row 0. Nothing is selected once the list is empty.
                    _listView.SelectedIndices.Clear();
                    var items = _listView.Items;
                    var newIndex = listChangedEventArgs.NewIndex;
                    items.RemoveAt(newIndex);
                    var i = newIndex > 0 ? newIndex - 1 : newIndex;
                    if (items.Count > 0)
                        _listView.SelectedIndices.Add(i);
                    break;
                case ListChangedType.ItemMoved:
                    _listView.SelectedIndices.Clear();
                    // The same ListViewItem object is moved, so its Tag designer and its text
                    // travel with it. For example, OldIndex 2 and NewIndex 1 removes row 2,
                    // reinserts it at 1 and reselects it there.
                    var lvItem = _listView.Items[listChangedEventArgs.OldIndex];
                    _listView.Items.RemoveAt(listChangedEventArgs.OldIndex);
                    _listView.Items.Insert(listChangedEventArgs.NewIndex, lvItem);
                    _listView.SelectedIndices.Add(listChangedEventArgs.NewIndex);
                    break;
            }
        }

        /// <summary>
        /// Each display member is looked up by exact, case-sensitive name through TypeDescriptor
        /// and converted to a string. The first value becomes the row text and the rest become
        /// sub-items.
        /// </summary>
        protected virtual ListViewItem ToNestedViewItem(TDesigner itemDesigner)
        {
            return
                DisplayMembers.Count > 0
                    ? new ListViewItem(
                        DisplayMembers
                            .Select(x => TypeDescriptor.GetProperties(itemDesigner)
                                .Find(x, false)
                                .GetConvertedValue<string>(itemDesigner)).ToArray())
                    : new ListViewItem(itemDesigner.ToString());
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            LayoutNestedView(_listView);
        }

        /// <summary>
        /// Only column 0 is sized, to the view's full width, which matches the single-column view
        /// that InitializeNestedView builds by default.
        /// </summary>
        protected virtual void LayoutNestedView(ListView view)
        {
            if (_listView.Columns.Count > 0)
                _listView.Columns[0].Width = _listView.Width;
        }

        private void UpdateListView()
        {
            foreach (var item in _collection)
                AddItemToList(item);
        }

        /// <summary>
        /// The base class yields no editors, so only the toolbar and list appear. Subclasses return
        /// controls that AddItemEditors adds to this container.
        /// </summary>
        protected virtual IEnumerable<Control> CreateItemEditors()
        {
            return Enumerable.Empty<Control>();
        }

        protected CollectionToolbar Toolbar { get; private set; }

        /// <summary>
        /// Controls.Clear drops any existing children, so the toolbar-and-list group comes first,
        /// followed by the item editors.
        /// </summary>
        private void InitializeComponents()
        {
            Toolbar = new CollectionToolbar(this, _toolbarTitleText, ServiceProvider);
            _listView = InitializeNestedView();
            // Every selection change re-evaluates the toolbar buttons (for example, through
            // CanDelete) and rebinds the item editors to the new selection.
            _listView.SelectedIndexChanged += delegate
            {
                Toolbar.UpdateButtonState();
                UpdateItemEditors();
            };
            _listView.Height = _listView.Height;
            _listView.HeaderStyle = ColumnHeaderStyle.None;
            var group = new AssociatedControlGroup(Toolbar, _listView, ServiceProvider);
            Controls.Clear();
            Controls.Add(group);
            AddItemEditors();
        }

        protected virtual ListView InitializeNestedView()
        {
            var nestedView = new ListViewEx(ServiceProvider)
            {
                MultiSelect = false,
                View = View.Details,
                BorderStyle = BorderStyle.None,
                FullRowSelect = true,
            };
            nestedView.Columns.Add(string.Empty);
            return nestedView;
        }

        /// <summary>
        /// TypedValueEditors report value changes back here, so the selected rows' text can be
        /// rebuilt from their designers.
        /// </summary>
        private void AddItemEditors()
        {
            _itemEditors = CreateItemEditors().ToArray();
            if (_itemEditors.Length > 0)
                Controls.AddRange(_itemEditors);
            foreach (var editor in _itemEditors.OfType<TypedValueEditor>())
                editor.ValueChanged += UpdateSelectedItems;
        }

        /// <summary>
        /// Each old editor is unsubscribed before it is removed, so discarded editors stop calling
        /// UpdateSelectedItems. A fresh set is then requested from CreateItemEditors.
        /// </summary>
        private void RefreshItemEditors()
        {
            foreach (var control in _itemEditors)
            {
                if (control is TypedValueEditor editor)
                    editor.ValueChanged -= UpdateSelectedItems;
                Controls.Remove(control);
            }
            AddItemEditors();
        }

        private void UpdateSelectedItems(object sender, EventArgs args)
        {
            UpdateSelectedItems();
        }

        /// <summary>
        /// Each selected row is rebuilt from its Tag designer, and the texts are copied into the
        /// existing ListViewItem, which keeps its position and Tag. Only the sub-items that both
        /// rows have are copied.
        /// </summary>
        private void UpdateSelectedItems()
        {
            foreach (ListViewItem listViewItem in _listView.SelectedItems)
            {
                var newListViewItem = ToNestedViewItem((TDesigner)listViewItem.Tag);
                listViewItem.Text = newListViewItem.Text;
                for (var i = 0; i < listViewItem.SubItems.Count && i < newListViewItem.SubItems.Count; i++)
                {
                    var subItem = listViewItem.SubItems[i];
                    var newSubItem = newListViewItem.SubItems[i];
                    subItem.Text = newSubItem.Text;
                }
            }
        }

        private void UpdateItemEditors()
        {
            // Editors are enabled only while a row is selected. Layout is suspended around the
            // rebind, so the controls are laid out once.
            var state = SelectedItem != null;
            SuspendLayout();
            foreach (var control in _itemEditors)
                control.Enabled = state;
            OnUpdateItemEditors(SelectedItem);
            ResumeLayout();
        }

        /// <summary>
        /// With a selection, each visible TypedValueEditor, and each item in a visible
        /// TableLayoutContainer, is rebound to the same property name on the newly selected
        /// designer; hidden editors keep their old binding. Without a selection, nothing is rebound
        /// unless the collection is empty. In that case the editors are recreated and the visible
        /// TypedValueEditors are disabled.
        /// </summary>
        protected virtual void OnUpdateItemEditors(TDesigner selectedItem)
        {
            if (selectedItem != null)
            {
                foreach (var i in _itemEditors.OfType<TypedValueEditor>().Where(i => i.Visible == true))
                {
                    i.ComponentProperty = ComponentProperty.Create(selectedItem, i.ComponentProperty.PropertyName);
                }
                var tables = _itemEditors.OfType<TableLayoutContainer>().Where(i => i.Visible == true);
                foreach (var table in tables)
                {
                    foreach (var ce in table.Items)
                    {
                        ce.ComponentProperty = ComponentProperty.Create(selectedItem, ce.ComponentProperty.PropertyName);
                    }
                }
            }
            else
            {
                if (_collection.Count == 0)
                {
                    RefreshItemEditors();
                    var editors = _itemEditors.OfType<TypedValueEditor>().Where(i => i.Visible == true);
                    foreach (var i in editors)
                    {
                        i.Enabled = false;
                    }
                }
            }
        }

        private void OnItemChanged()
        {
            ItemChanged?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Resolved by position: row i is treated as collection entry i. No selection, or an index
        /// outside the collection, gives null.
        /// </summary>
        protected TDesigner SelectedItem
        {
            get
            {
                return SelectedIndex >= 0 && SelectedIndex < _collection.Count ? _collection[SelectedIndex] : default;
            }
        }

        protected DesignCollection<TItem, TDesigner> Collection { get { return _collection; } }

        protected int SelectedIndex
        {
            get
            {
                // Returns -1 both before Initialize and when nothing is selected. Only the first
                // selected index is used.
                return _listView?.SelectedIndices.Count > 0 ? _listView.SelectedIndices[0] : -1;
            }
        }

        private void AddItemToList(TDesigner designer)
        {
            // The designer is stored in Tag so that UpdateSelectedItems can rebuild the row from
            // it later.
            _listView.Items.Add(ToNestedViewItem(designer)).Tag = designer;
        }

        /// <summary>
        /// The list row is removed and a neighbouring row selected by OnCollectionChanged, in
        /// response to RemoveWithNotify, not here.
        /// </summary>
        public void Delete()
        {
            if (!CanDelete)
                return;
            if (_listView.SelectedIndices.Count == 0)
                return;
            var index = _listView.SelectedIndices[0];
            var item = _collection[index];
            _collection.RemoveWithNotify(item);
            OnItemChanged();
        }

        public bool CanDelete
        {
            get { return _listView != null && _listView.SelectedIndices.Count > 0; }
        }

        public ICollection GetEntries()
        {
            return _collection;
        }

        public event EventHandler ItemChanged;

        /// <summary>
        /// If the count is unchanged, no item was added and ItemChanged is not raised. The new row
        /// itself appears through the ItemAdded notification.
        /// </summary>
        public void AddItem()
        {
            var initialCount = _collection.Count;
            _collection.AddWithNotify();
            if (initialCount == _collection.Count)
                return;
            var item = _collection[_collection.Count - 1];
            OnItemChanged();
        }

        protected override void Dispose(bool isDisposing)
        {
            base.Dispose(isDisposing);
            if (_collection != null)
            {
                // Unhooks the ListChanged handler and the ComponentChanged handler added in the
                // constructor.
                _collection.ListChanged -= OnCollectionChanged;
            }
            if (_changeService != null && _componentChangedHandler != null)
                _changeService.ComponentChanged -= _componentChangedHandler;
        }
    }
}
