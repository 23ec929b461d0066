/*
 * Shows a DesignCollection of item designers as a list under a toolbar, followed by optional
 * per-item editor controls that subclasses supply. Initialize must run once after construction. It
 * builds the controls, adds one row per designer, and only then subscribes to ListChanged, which
 * from then on mirrors adds, deletes and moves into the rows and their selection. A selection
 * change rebinds the item editors to the selected designer. Component-change notifications and
 * editor value changes rewrite the selected rows' text, and Dispose drops both subscriptions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DataWindowControls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common.SmartPanel
{
    internal class CollectionEditor<TItem, TDesigner> : DesignerActionContainer,
        INonSortableCollectionWithAddEditor
        where TDesigner : class, IItemDesigner<TItem>
    {
        private ListView _listView;
        private readonly DesignCollection<TItem, TDesigner> _collection;
        /// <summary>
        /// Null until Initialize creates the editors, so the update methods below cannot run before
        /// it.
        /// </summary>
        private Control[] _itemEditors;
        private IComponentChangeService _componentChangeService;
        /// <summary>
        /// Kept so Dispose can unsubscribe the same delegate instance that was added.
        /// </summary>
        private ComponentChangedEventHandler _componentChangedHandler;

        /// <summary>
        /// Property names read from each designer to build a row's columns; when the list is empty,
        /// a row shows the designer's ToString. Only changes to these members refresh row text, and
        /// the names must be added before Initialize builds the rows.
        /// </summary>
        public List<string> DisplayMembers { get; }

        public CollectionEditor(IServiceProvider serviceProvider, DesignCollection<TItem, TDesigner> collection)
            : this(serviceProvider, collection, string.Empty)
        {
        }

        public CollectionEditor(IServiceProvider serviceProvider, DesignCollection<TItem, TDesigner> collection, string toolbarText)
            : base(serviceProvider, true)
        {
            _toolbarTitleText = string.Empty;
            DisplayMembers = new List<string>();
            _toolbarTitleText = toolbarText;
            _collection = collection;
            // Without this service, property changes made elsewhere do not refresh the rows.
            _componentChangeService = ServiceProviderExtensions.FindService<IComponentChangeService>(ServiceProvider);
            if (_componentChangeService != null)
                _componentChangeService.ComponentChanged += _componentChangedHandler = (s, args) =>
                {
                    // Acts only on components in this collection and on members listed in
                    // DisplayMembers. The refresh then rewrites the text of the selected rows.
                    if (((IEnumerable<object>)_collection).Contains(args.Component))
                    {
                        if (args.Member != null && DisplayMembers.Contains(args.Member.Name))
                            UpdateSelectedItems();
                    }
                };
        }

        private readonly string _toolbarTitleText;

        /// <summary>
        /// Order matters. The list and editors must exist before they are filled and bound, and
        /// subscribing last keeps the initial fill from passing through OnCollectionChanged.
        /// </summary>
        public void Initialize()
        {
            InitializeComponents();
            UpdateListView();
            UpdateItemEditors();
            _collection.ListChanged += OnCollectionChanged;
        }

        private void OnCollectionChanged(object sender, ListChangedEventArgs e)
        {
            switch (e.ListChangedType)
            {
                case ListChangedType.ItemAdded:
                    // The new row is built from the item at e.NewIndex and appended to the list.
                    // Selecting the last index then highlights that row, which raises
                    // SelectedIndexChanged and binds the editors to it.
                    AddItemToList(_collection[e.NewIndex]);
                    _listView.Select();
                    _listView.SelectedItems.Clear();
                    _listView.SelectedIndices.Add(_collection.Count - 1);
                    break;
                case ListChangedType.ItemDeleted:
                    _listView.SelectedIndices.Clear();
                    var deleteIndex = e.NewIndex;
                    _listView.Items.RemoveAt(deleteIndex);
                    // Selection moves to the previous row. Deleting index 3 selects 2; deleting
                    // index 0 keeps index 0, now the row that slid up; an emptied list gets no
                    // selection.
                    var selectedIndex = deleteIndex > 0 ? deleteIndex - 1 : deleteIndex;
                    if (_listView.Items.Count > 0)
                        _listView.SelectedIndices.Add(selectedIndex);
                    break;
                case ListChangedType.ItemMoved:
                    _listView.SelectedIndices.Clear();
                    // The existing ListViewItem is moved rather than rebuilt, so its Tag still
                    // refers to the same designer. For OldIndex 2 and NewIndex 0, the row is
                    // removed at 2, inserted at 0 and selected again.
                    var itemMoved = _listView.Items[e.OldIndex];
                    _listView.Items.RemoveAt(e.OldIndex);
                    _listView.Items.Insert(e.NewIndex, itemMoved);
                    _listView.SelectedIndices.Add(e.NewIndex);
                    break;
            }
        }

        /// <summary>
        /// With DisplayMembers Name and Value, each property is found on the designer by exact name
        /// and converted to a string, giving the row text and one sub-item.
        /// </summary>
        protected virtual ListViewItem ToNestedViewItem(TDesigner item)
        {
            if (DisplayMembers.Count > 0)
            {
                var properties = TypeDescriptor.GetProperties(item);
                return new ListViewItem(DisplayMembers
                    .Select(d => GrapeCity.ActiveReports.Design.Win.Internal.PropertyDescriptorExtensions.GetConvertedValue<string>(properties.Find(d, false), item)).ToArray());
            }
            return new ListViewItem(item.ToString());
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            LayoutNestedView(_listView);
        }

        protected virtual void LayoutNestedView(ListView listView)
        {
            if (_listView.Columns.Count > 0)
                _listView.Columns[0].Width = _listView.Width;
        }

        private void UpdateListView()
        {
            foreach (var item in _collection)
            {
                AddItemToList(item);
            }
        }

        protected virtual IEnumerable<Control> CreateItemEditors()
        {
            return Enumerable.Empty<Control>();
        }

        protected CollectionToolbar Toolbar { get; private set; }

        private void InitializeComponents()
        {
            Toolbar = new CollectionToolbar(this, _toolbarTitleText, ServiceProvider);
            _listView = InitializeNestedView();
            _listView.SelectedIndexChanged += (s, e) =>
            {
                Toolbar.UpdateButtonState();
                UpdateItemEditors();
            };
            _listView.Height = _listView.Height;
            _listView.HeaderStyle = ColumnHeaderStyle.None;

            var group = new AssociatedControlGroup(Toolbar, _listView, ServiceProvider);
            // Existing children are removed first, so the toolbar-and-list group is the first
            // control and the item editors come after it.
            Controls.Clear();
            Controls.Add(group);
            AddItemEditors();
        }

        protected virtual ListView InitializeNestedView()
        {
            return new ListViewEx(ServiceProvider)
            {
                MultiSelect = false,
                View = System.Windows.Forms.View.Details,
                BorderStyle = BorderStyle.None,
                FullRowSelect = true,
                Columns = { string.Empty }
            };
        }

        private void AddItemEditors()
        {
            // ToArray enumerates CreateItemEditors once, so editors that are yielded lazily are
            // created here. Each TypedValueEditor then refreshes the selected rows whenever its
            // value changes.
            _itemEditors = CreateItemEditors().ToArray();
            if (_itemEditors.Length > 0)
                Controls.AddRange(_itemEditors);

            foreach (var editor in _itemEditors.OfType<TypedValueEditor>())
                editor.ValueChanged += UpdateSelectedItems;
        }

        /// <summary>
        /// Unsubscribes and removes the current editors before asking CreateItemEditors for new
        /// instances, so the old editors stop updating rows.
        /// </summary>
        private void RefreshItemEditors()
        {
            foreach (var itemEditor in _itemEditors)
            {
                if (itemEditor is TypedValueEditor editor)
                    editor.ValueChanged -= UpdateSelectedItems;

                Controls.Remove(itemEditor);
            }
            AddItemEditors();
        }

        private void UpdateSelectedItems(object sender, EventArgs e)
        {
            UpdateSelectedItems();
        }

        /// <summary>
        /// Builds a fresh row from the designer stored in Tag and copies its texts onto the
        /// existing row, up to the smaller of the two sub-item counts. The existing row keeps its
        /// selection and its Tag.
        /// </summary>
        private void UpdateSelectedItems()
        {
            foreach (ListViewItem listViewItem in _listView.SelectedItems)
            {
                var designer = (TDesigner) listViewItem.Tag;
                var item = ToNestedViewItem(designer);
                listViewItem.Text = item.Text;
                for (var i = 0; i < listViewItem.SubItems.Count && i < item.SubItems.Count; i++)
                {
                    var listViewItemSubItem = listViewItem.SubItems[i];
                    var itemSubItem = item.SubItems[i];
                    listViewItemSubItem.Text = itemSubItem.Text;
                }
            }
        }

        private void UpdateItemEditors()
        {
            // All editors are enabled only while a row is selected. Layout is suspended so that
            // enabling and rebinding cause a single layout pass.
            var hasSelectedItem = SelectedItem != null;
            SuspendLayout();
            foreach (var editElement in _itemEditors)
                editElement.Enabled = hasSelectedItem;

            OnUpdateItemEditors(SelectedItem);
            ResumeLayout();
        }

        /// <summary>
        /// Each visible TypedValueEditor, and each item of a visible TableLayoutContainer, is
        /// rebound to the property of the same name on the selected designer, so each editor must
        /// already carry a ComponentProperty. When nothing is selected and the collection is empty,
        /// the editors are recreated and the visible value editors are disabled.
        /// </summary>
        protected virtual void OnUpdateItemEditors(TDesigner item)
        {
            if (item != null)
            {
                foreach (var editor in _itemEditors.OfType<TypedValueEditor>().Where(editor => editor.Visible))
                    editor.ComponentProperty = ComponentProperty.Create(item, editor.ComponentProperty.Property.Name);

                foreach (var editor in _itemEditors.OfType<TableLayoutContainer>().Where(editor => editor.Visible)
                             .SelectMany(editor => editor.Items))
                    editor.ComponentProperty = ComponentProperty.Create(item, editor.ComponentProperty.Property.Name);
            }
            else if (_collection.Count == 0)
            {
                RefreshItemEditors();
                foreach (var editor in _itemEditors.OfType<TypedValueEditor>().Where(editor => editor.Visible))
                    editor.Enabled = false;
            }
        }

        public event EventHandler ItemChanged;

        private void OnItemChanged()
        {
            ItemChanged?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Returns the designer at the first selected index, or null when nothing is selected or
        /// the index lies outside the collection. The rows and the collection are expected to share
        /// the same order.
        /// </summary>
        protected TDesigner SelectedItem
        {
            get
            {
                if (_listView.SelectedIndices.Count > 0)
                {
                    var index = _listView.SelectedIndices[0];
                    if (index >= 0 && index < _collection.Count)
                        return _collection[index];
                }
                return null;
            }
        }

        protected DesignCollection<TItem, TDesigner> Collection => _collection;

        protected int SelectedIndex
        {
            get
            {
                if (_listView == null || _listView.SelectedIndices.Count <= 0)
                    return -1;
                return _listView.SelectedIndices[0];
            }
        }

        private void AddItemToList(TDesigner item)
        {
            var nestedItem = _listView.Items.Add(ToNestedViewItem(item));
            nestedItem.Tag = item;
        }

        public void Delete()
        {
            if (!CanDelete)
                return;
            if (_listView.SelectedIndices.Count == 0)
                return;
            var i = _listView.SelectedIndices[0];
            var item = _collection[i];
            // The list rows are not touched here; they change only through OnCollectionChanged
            // when the collection reports the removal.
            _collection.RemoveWithNotify(item);
            OnItemChanged();
        }

        public bool CanDelete => _listView != null && _listView.SelectedIndices.Count > 0;

        public ICollection GetEntries()
        {
            return _collection;
        }

        public void AddItem()
        {
            var currentCount = _collection.Count;
            _collection.AddWithNotify();
            if (currentCount == _collection.Count)
                return;

            var newItem = _collection[_collection.Count - 1];
            OnItemChanged();
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            // The collection and the service hold references to this editor through its handlers.
            // Unsubscribing stops them from calling into a disposed control.
            if (_collection != null)
                _collection.ListChanged -= OnCollectionChanged;
            if (_componentChangeService != null)
                _componentChangeService.ComponentChanged -= _componentChangedHandler;
        }
    }
}
