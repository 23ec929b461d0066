/*
 * Edits a DesignCollection of item designers in a DataGridView, with a CollectionToolbar above the
 * grid. The grid is bound through GridViewCollectionAdapter, which sends every grid add, insert,
 * remove and replace to the collection's notifying methods and passes the collection's ListChanged
 * back to the grid. Columns are never generated automatically: after construction the caller adds
 * one per property with AddColumn, which picks a combo box column or a text column from the
 * property's descriptor. The grid's selection feeds the toolbar's adapter, and a value the grid
 * fails to store is reported through UserMessageProvider.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DataWindowControls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources.Ddr;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common.SmartPanel.Base
{
    internal class DataGridCollectionEditor<TItem, TDesigner> : LayoutContainerPanel
        where TDesigner : class, IItemDesigner<TItem>
    {
        private readonly DataGridView _gridView;
        private readonly CollectionToolbar _collectionToolbar;
        /// <summary>
        /// Added to a combo box's height to give the grid's row height, so a combo editor fits in a
        /// row; for example, a 21-pixel combo box gives 24-pixel rows.
        /// </summary>
        private const int ComboBoxSpacing = 3;
        private readonly DesignCollection<TItem, TDesigner> _designCollection;
        private TDesigner _componentPrototype;

        public DataGridCollectionEditor(IServiceProvider sp, DesignCollection<TItem, TDesigner> collection, string title = null)
            : base(sp)
        {
            _designCollection = collection ?? throw new ArgumentNullException(nameof(collection));
            _gridView = new DataGridEx(ServiceProvider);
            var collectionAdapter = new SortableCollectionAdapter<TItem, TDesigner>(collection);
            _collectionToolbar = new CollectionToolbar(collectionAdapter, title, _serviceProvider);
            _gridView.SelectionChanged += (by, args) =>
            {
                // The first selected cell's row supplies the item; with no selected cell, the
                // null-conditional chain gives the toolbar null.
                collectionAdapter.SelectedItem = (TDesigner)_gridView.SelectedCells.OfType<DataGridViewCell>().FirstOrDefault()?.OwningRow?.DataBoundItem;
            };

            // BindGrid clears the columns, so AddColumn calls only take effect after the
            // constructor has run both steps.
            InitializeComponent();
            BindGrid();
        }

        private void InitializeComponent()
        {
            using (new SuspendLayoutTransaction(this))
            {
                this.Controls.Clear();
                _gridView.Dock = DockStyle.Fill;
                _gridView.Location = new Point(0, 0);
                _gridView.Name = "DataGridEx";
                _gridView.RowHeadersWidth = 20;
                _gridView.TabIndex = 0;
                _gridView.DataError += OnSetValueFailed;
                this.Controls.Add(_collectionToolbar);
                this.Controls.Add(_gridView);
            }
        }

        private void BindGrid()
        {
            // The grid is hidden while it is rebound and is shown again in the finally block, even
            // if a step throws.
            _gridView.Hide();
            try
            {
                _gridView.Columns.Clear();
                // With generation off, the grid shows only the columns added through AddColumn.
                _gridView.AutoGenerateColumns = false;
                _gridView.DataSource = new GridViewCollectionAdapter(_designCollection);
                _gridView.RowTemplate.Height = new ComboBox().Height + ComboBoxSpacing;
            }
            finally
            {
                _gridView.Show();
            }
        }

        /// <summary>
        /// Puts the toolbar across the top at its own height and gives the grid the rest; for
        /// example, a 300×200 client area with a 25-pixel toolbar puts the grid at y 25, 300 wide
        /// and 175 high.
        /// </summary>
        protected override void OnLayout(LayoutEventArgs levent)
        {
            var width = ClientRectangle.Width;
            var height = ClientRectangle.Height;
            var pos = 0;
            _collectionToolbar.SetBounds(0, pos, width, _collectionToolbar.Height);
            pos = _collectionToolbar.Bottom;
            _gridView.SetBounds(0, pos, width, height - pos);
        }

        /// <summary>
        /// A new item is created only to read its property descriptors and to give the type
        /// converter an instance. A name that matches no property throws
        /// ArgumentOutOfRangeException, and the header defaults to the property's display name.
        /// </summary>
        public void AddColumn(string propertyName, string header = null)
        {
            var prototype = _designCollection.CreateInstance(typeof(TItem));
            var pd = TypeDescriptor.GetProperties(prototype).OfType<PropertyDescriptor>().FirstOrDefault(p => p.Name == propertyName);
            if (pd == null)
                throw new ArgumentOutOfRangeException(nameof(propertyName));
            header = header ?? pd.DisplayName;
            var tdc = new TdContext(ServiceProvider, prototype) { PropertyDescriptor = pd };
            // The checks run in order. A converter with standard values wins, so an ExpressionInfo
            // property whose converter lists standard values gets those values and not the
            // expression entry.
            if (pd.Converter != null && pd.Converter.GetStandardValuesSupported(tdc))
            {
                DataGridViewColumn column =
                    new DataGridViewComboboxColumnEx(_serviceProvider)
                    {
                        DataPropertyName = propertyName,
                        HeaderText = header,
                        AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill,
                        DropDownStyle = pd.Converter.GetStandardValuesExclusive(tdc) ? ComboBoxStyle.DropDownList : ComboBoxStyle.DropDown,
                        DropDownItems = pd.Converter.GetStandardValues(tdc).Cast<object>().ToArray()
                    };
                _gridView.Columns.Add(column);
            }
            else if (pd.PropertyType == typeof(GrapeCity.Enterprise.Data.Expressions.ExpressionInfo))
            {
                // Expression properties get a free-text combo box whose single listed entry is the
                // ValueExpression resource text.
                DataGridViewColumn column =
                    new DataGridViewComboboxColumnEx(_serviceProvider)
                    {
                        DataPropertyName = propertyName,
                        HeaderText = header,
                        AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill,
                        DropDownStyle = ComboBoxStyle.DropDown,
                        DropDownItems = new object[] { Resources.Ddr.Resources.ValueExpression }
                    };
                _gridView.Columns.Add(column);
            }
            else
            {
                // Any other property is edited as text, through the column that reads and writes
                // observable shadow properties directly.
                DataGridViewColumn column =
                    new DataGridViewTextBoxColumnEx()
                    {
                        DataPropertyName = propertyName,
                        HeaderText = header,
                        AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill
                    };
                _gridView.Columns.Add(column);
            }
        }

        /// <summary>
        /// Handling DataError keeps the grid from showing its own error dialog. The exception's
        /// message is posted as an error for the grid, and then an empty message of kind None is
        /// posted for the same grid.
        /// </summary>
        private void OnSetValueFailed(object sender, DataGridViewDataErrorEventArgs e)
        {
            var errorMessage = new UserMessage(MessageKind.Error, e.Exception.Message, _gridView);
            UserMessageProvider.SetMessage(errorMessage);
            errorMessage = new UserMessage(MessageKind.None, string.Empty, _gridView);
            UserMessageProvider.SetMessage(errorMessage);
        }

        /// <summary>
        /// Minimal context for asking a converter about standard values. Services come from the
        /// editor's provider, Instance is the prototype item, Container stays null, and change
        /// notifications are accepted and ignored.
        /// </summary>
        private class TdContext : ITypeDescriptorContext
        {
            private readonly IServiceProvider _serviceProvider;
            private readonly object _obj;

            public TdContext(IServiceProvider serviceProvider, object obj)
            {
                _serviceProvider = serviceProvider;
                _obj = obj;
            }

            public object GetService(Type serviceType)
            {
                return _serviceProvider.GetService(serviceType);
            }

            public bool OnComponentChanging()
            {
                return true;
            }

            public void OnComponentChanged()
            {
                return;
            }

            public IContainer Container { get; }

            public PropertyDescriptor PropertyDescriptor { get; set; }

            public object Instance { get => _obj; }
        }

        /// <summary>
        /// Presents the DesignCollection to the grid as an IBindingList. Grid edits go to the
        /// collection's notifying methods, and ListChanged subscriptions are handed straight to the
        /// collection.
        /// </summary>
        private class GridViewCollectionAdapter : IBindingList, ICancelAddNew
        {
            private readonly DesignCollection<TItem, TDesigner> _collection;

            public object SyncRoot { get; } = new object();

            public GridViewCollectionAdapter(DesignCollection<TItem, TDesigner> collection)
            {
                _collection = collection ?? throw new ArgumentNullException(nameof(collection));
            }

            public System.Collections.IEnumerator GetEnumerator() => _collection.GetEnumerator();
            /// <summary>
            /// Only a TDesigner[] array can be copied into; the cast throws for any other array
            /// type.
            /// </summary>
            public void CopyTo(Array array, int index) => _collection.CopyTo((TDesigner[])array, index);
            public int Count => _collection.Count;
            public bool IsSynchronized { get; }

            public int Add(object value)
            {
                _collection.AddWithNotify((TDesigner)value);
                return _collection.Count - 1;
            }

            public void Clear() => _collection.ClearWithNotify();
            /// <summary>
            /// Returns false for null or for a non-TDesigner value instead of throwing, unlike
            /// IndexOf, Insert and Remove, whose casts throw.
            /// </summary>
            public bool Contains(object value) => (value as TDesigner) is TDesigner && _collection.Contains((TDesigner)value);

            public int IndexOf(object value) => _collection.IndexOf((TDesigner)value);
            public void Insert(int index, object value) => _collection.InsertWithNotify(index, (TDesigner)value);
            public void Remove(object value) => _collection.RemoveWithNotify((TDesigner)value);

            public void RemoveAt(int index) => _collection.RemoveWithNotify(_collection[index]);

            public bool IsFixedSize => false;

            public bool IsReadOnly => false;

            public object this[int index]
            {
                get => _collection[index];
                // A replacement is done as a notified remove followed by a notified insert at the
                // same index.
                set
                {
                    _collection.RemoveWithNotify(_collection[index]);
                    _collection.InsertWithNotify(index, (TDesigner)value);
                }
            }

            /// <summary>
            /// Index and sort requests are accepted and ignored, and Find reports no match, so the
            /// collection keeps its own order.
            /// </summary>
            public void AddIndex(PropertyDescriptor property)
            {
            }

            /// <summary>
            /// The item is created and added to the collection as soon as the grid starts a new
            /// row.
            /// </summary>
            public object AddNew() => _collection.AddWithNotify();

            public void ApplySort(PropertyDescriptor property, ListSortDirection direction)
            {
            }

            public int Find(PropertyDescriptor property, object key) => -1;

            public void RemoveIndex(PropertyDescriptor property)
            {
            }

            public void RemoveSort()
            {
            }

            public bool AllowEdit => true;

            public bool AllowNew => true;

            public bool AllowRemove => true;

            public event ListChangedEventHandler ListChanged
            {
                add
                {
                    _collection.ListChanged += value;
                }
                remove
                {
                    _collection.ListChanged -= value;
                }
            }

            public bool IsSorted { get; }

            public ListSortDirection SortDirection { get; }

            public PropertyDescriptor SortProperty { get; }

            public bool SupportsChangeNotification => true;

            public bool SupportsSearching => false;

            public bool SupportsSorting => true;

            /// <summary>
            /// A new row that the user abandons is removed from the collection again. EndNew has
            /// nothing to do, because AddNew already added the item.
            /// </summary>
            public void CancelNew(int itemIndex) => _collection.RemoveWithNotify(_collection[itemIndex]);

            public void EndNew(int itemIndex)
            {
            }
        }
    }
}
