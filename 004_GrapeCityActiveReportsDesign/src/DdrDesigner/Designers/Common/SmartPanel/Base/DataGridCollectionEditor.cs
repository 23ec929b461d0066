/*
 * Edits a DesignCollection of item designers in a grid, with a collection toolbar above it. The
 * grid is bound through a private IBindingList adapter that sends every edit to the collection's
 * notifying methods and forwards the collection's ListChanged event, so the grid and the
 * collection stay in step. Grid selection is pushed into a SortableCollectionAdapter shared with
 * the toolbar, so toolbar commands act on the selected row. Columns are not generated from the
 * item type; callers add each one with AddColumn after construction.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DataWindowControls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common.SmartPanel.Base
{
    internal class DataGridCollectionEditor<TItem, TDesigner>
        : ServiceDesignerPanel
        where TDesigner : class, IItemDesigner<TItem>
    {
        private readonly DataGridView _gridView;

        private readonly Services.UI.DesignerActionUI.Controls.CollectionToolbar _collectionToolbar;

        private const int ComboBoxSpacing = 3;

        private readonly DesignCollection<TItem, TDesigner> _designCollection;

        public DataGridCollectionEditor(IServiceProvider serviceProvider, DesignCollection<TItem, TDesigner> collection, string titleToolbar = null)
            : base(serviceProvider)
        {
            _designCollection = collection ?? throw new ArgumentNullException(nameof(collection));

            _gridView = new ReportViewerWinForms.UI.Controls.DataGridEx(ServiceProvider);

            //! SortableCollectionAdapter<TD> use reflection to get type of designer which mismatches for generated ItemDesigners
            var collectionAdapter = new SortableCollectionAdapter<TItem, TDesigner>(collection);
            _collectionToolbar = new Services.UI.DesignerActionUI.Controls.CollectionToolbar(collectionAdapter, titleToolbar, _serviceProvider);
            // Only the first selected cell's row counts. With nothing selected, the toolbar's
            // selection becomes null.
            _gridView.SelectionChanged += (sender, args) =>
            {
                collectionAdapter.SelectedItem = (TDesigner)_gridView.SelectedCells.OfType<DataGridViewCell>().FirstOrDefault()?.OwningRow?.DataBoundItem;
            };

            InitializeComponent();

            BindGrid();

        }

        /// <summary>
        /// Adds the toolbar and grid as children inside a SuspendLayoutTransaction; OnLayout sets
        /// their bounds explicitly.
        /// </summary>
        private void InitializeComponent()
        {
            using (new SuspendLayoutTransaction(this))
            {
                Controls.Clear();
                _gridView.Dock = DockStyle.Fill;
                _gridView.Location = new Point(0, 0);
                _gridView.Name = "DataGridEx";
                _gridView.RowHeadersWidth = 20;
                _gridView.TabIndex = 0;
                _gridView.DataError += OnSetValueFailed;

                Controls.Add(_collectionToolbar);
                Controls.Add(_gridView);
            }
        }

        /// <summary>
        /// Hiding the grid while the columns and data source change keeps it from showing
        /// half-bound; the finally block shows it again even if binding throws.
        /// </summary>
        private void BindGrid()
        {
            _gridView.Hide();
            try
            {
                _gridView.Columns.Clear();
                // With generation off, the grid shows only the columns created by AddColumn, in
                // the order of those calls.
                _gridView.AutoGenerateColumns = false;

                _gridView.DataSource = new GridViewCollectionAdapter(_designCollection);

                var comboBox = new ComboBox();
                // Rows are sized to fit the combo box editors used by combo columns. A throwaway
                // ComboBox supplies the default height, so a 21-pixel combo box gives 24-pixel
                // rows.
                _gridView.RowTemplate.Height = comboBox.Height + ComboBoxSpacing;
            }
            finally
            {
                _gridView.Show();
            }
        }

        /// <summary>
        /// Stacks the toolbar at its own height across the full width and gives the grid the rest.
        /// For a 300×200 client area and a 25-pixel toolbar, the grid gets bounds (0, 25, 300,
        /// 175).
        /// </summary>
        protected override void OnLayout(LayoutEventArgs levent)
        {
            int width = ClientRectangle.Width;
            int height = ClientRectangle.Height;
            
            int y = 0;

            _collectionToolbar.SetBounds(0, y, width, _collectionToolbar.Height);
            y = _collectionToolbar.Bottom;

            _gridView.SetBounds(0, y, width, height - y);
        }

        /// <summary>
        /// Adds one bound column for a named property of TItem and throws
        /// ArgumentOutOfRangeException when the instance exposes no property with that name.
        /// </summary>
        public void AddColumn(string propertyName, string headerText = null)
        {
            // A scratch instance supplies the property list and serves as the converter context's
            // Instance.
            var item = _designCollection.CreateInstance(typeof(TItem));

            var propertyDescriptor = TypeDescriptor.GetProperties(item)
                .OfType<PropertyDescriptor>()
                .FirstOrDefault(x => x.Name == propertyName);

            if (propertyDescriptor == null)
            {
                throw new ArgumentOutOfRangeException(nameof(propertyName));
            }

            headerText = headerText ?? propertyDescriptor.DisplayName;

            var context = new TdContext(ServiceProvider, item)
            {
                PropertyDescriptor = propertyDescriptor
            };

            // A converter that offers standard values yields a combo column. Exclusive values
            // force DropDownList; otherwise free text is allowed alongside the list.
            if (propertyDescriptor.Converter != null
                && propertyDescriptor.Converter.GetStandardValuesSupported(context))
            {
                var column = new DataGridViewComboboxColumnEx(_serviceProvider)
                {
                    DataPropertyName = propertyName,
                    HeaderText = headerText,
                    AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill,
                    DropDownStyle = propertyDescriptor.Converter.GetStandardValuesExclusive(context)
                        ? ComboBoxStyle.DropDownList
                        : ComboBoxStyle.DropDown,
                    DropDownItems = propertyDescriptor.Converter.GetStandardValues(context).Cast<object>().ToArray()
                };
                _gridView.Columns.Add(column);

            }
            else if (propertyDescriptor.PropertyType == typeof(ExpressionInfo))
            {
                var column = new DataGridViewComboboxColumnEx(_serviceProvider)
                {
                    DataPropertyName = propertyName,
                    HeaderText = headerText,
                    AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill,
                    DropDownStyle = ComboBoxStyle.DropDown,
                    DropDownItems = new object[]
                    {
                        Resources.Ddr.Resources.ValueExpression,
                    },
                };

                _gridView.Columns.Add(column);
            }
            else
            {
                // Every other property gets a text column whose cells route
                // ObservableShadowProperty values through the property descriptor.
                var column = new DataGridViewTextBoxColumnEx
                {
                    DataPropertyName = propertyName,
                    HeaderText = headerText,
                    AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill,
                };

                _gridView.Columns.Add(column);
            }
        }

        public new event DataGridViewBindingCompleteEventHandler DataBindingComplete
        {
            add { _gridView.DataBindingComplete += value; }
            remove { _gridView.DataBindingComplete -= value; }
        }

        public new event EventHandler CurrentCellDirtyStateChanged
        {
            add { _gridView.CurrentCellDirtyStateChanged += value; }
            remove { _gridView.CurrentCellDirtyStateChanged -= value; }
        }

        /// <summary>
        /// The exception text is posted as an error message tied to the grid, then a None message
        /// with empty text is posted for the same grid.
        /// </summary>
        private void OnSetValueFailed(object sender, DataGridViewDataErrorEventArgs args)
        {
            UserMessageProvider.SetMessage(new UserMessage(MessageKind.Error, args.Exception.Message, _gridView));
            UserMessageProvider.SetMessage(new UserMessage(MessageKind.None, string.Empty, _gridView));
        }

        /// <summary>
        /// Minimal ITypeDescriptorContext for querying converters. Services come from the editor's
        /// provider, the instance is the scratch item, Container stays null, and change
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
            }

            public IContainer Container { get; }
            public object Instance => _obj;
            public PropertyDescriptor PropertyDescriptor { get; set; }
        }

        /// <summary>
        /// Presents the DesignCollection to the grid as an IBindingList. Mutations go through
        /// WithNotify methods and ListChanged subscriptions are forwarded to the collection, so the
        /// grid refreshes from the collection's own notifications and no separate list is kept.
        /// </summary>
        private class GridViewCollectionAdapter : IBindingList, ICancelAddNew
        {
            private readonly DesignCollection<TItem, TDesigner> _collection;

            public object SyncRoot { get; } = new object();

            public GridViewCollectionAdapter(DesignCollection<TItem, TDesigner> collection)
            {
                _collection = collection ?? throw new ArgumentNullException(nameof(collection));
            }

            public IEnumerator GetEnumerator()
            {
                return _collection.GetEnumerator();
            }

            public void CopyTo(Array array, int index)
            {
                _collection.CopyTo((TDesigner[])array, index);
            }

            public int Count => _collection.Count;

            public bool IsSynchronized { get; }

            /// <summary>
            /// The returned index assumes AddWithNotify appends: with three items before the call,
            /// the new one is reported at index 3.
            /// </summary>
            public int Add(object value)
            {
                _collection.AddWithNotify((TDesigner)value);
                return _collection.Count - 1;
            }

            public void Clear()
            {
                _collection.ClearWithNotify();
            }

            public bool Contains(object value)
            {
                return value is TDesigner item && _collection.Contains(item);
            }

            public int IndexOf(object value)
            {
                return _collection.IndexOf((TDesigner)value);
            }

            public void Insert(int index, object value)
            {
                _collection.InsertWithNotify(index, (TDesigner)value);
            }

            public void Remove(object value)
            {
                _collection.RemoveWithNotify((TDesigner)value);
            }

            public void RemoveAt(int index)
            {
                _collection.RemoveWithNotify(_collection[index]);
            }

            public bool IsFixedSize => false;

            public bool IsReadOnly => false;

            public object this[int index]
            {
                get => _collection[index];
                // Replacing an entry is a removal followed by an insert at the same index, so it
                // raises two notifications. For index 1 in [A,B,C], the list passes through [A,C]
                // to [A,X,C].
                set
                {
                    _collection.RemoveWithNotify(_collection[index]);
                    _collection.InsertWithNotify(index, (TDesigner)value);
                }
            }

            public void AddIndex(PropertyDescriptor property)
            {

            }

            /// <summary>
            /// The grid calls this when the user starts its new row. The collection creates the
            /// designer itself, so the grid supplies no object.
            /// </summary>
            public object AddNew()
            {
                return _collection.AddWithNotify();
            }

            public void ApplySort(PropertyDescriptor property, ListSortDirection direction)
            {

            }

            public int Find(PropertyDescriptor property, object key)
            {
                return -1;
            }

            public void RemoveIndex(PropertyDescriptor property)
            {

            }

            public void RemoveSort()
            {
            }

            public bool AllowEdit => true;

            public bool AllowNew => true;

            public bool AllowRemove => true;

            public bool IsSorted { get; }

            public ListSortDirection SortDirection { get; }

            public PropertyDescriptor SortProperty { get; }

            public bool SupportsChangeNotification => true;

            public bool SupportsSearching => false;

            public bool SupportsSorting => true;

            public event ListChangedEventHandler ListChanged
            {
                add { _collection.ListChanged += value; }
                remove { _collection.ListChanged -= value; }
            }

            /// <summary>
            /// Called when the user abandons the new row, so the designer created by AddNew is
            /// removed again. EndNew keeps that designer and does nothing.
            /// </summary>
            public void CancelNew(int itemIndex)
            {
                _collection.RemoveWithNotify(_collection[itemIndex]);
            }

            public void EndNew(int itemIndex)
            {
            }
        }
    }
}
