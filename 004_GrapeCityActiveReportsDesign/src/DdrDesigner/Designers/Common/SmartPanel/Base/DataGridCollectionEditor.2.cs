/*
 * Presents a DesignCollection of item designers as an editable grid with a collection toolbar
 * above it. The constructor wraps the same collection twice. A SortableCollectionAdapter feeds the
 * toolbar and is told the grid's current row through SelectionChanged. A GridViewCollectionAdapter
 * becomes the grid's data source and routes the grid's adds, inserts, removals and clears through
 * the collection's notifying methods. No columns are generated, so callers add each one with
 * AddColumn after construction; the property's type converter decides whether it gets a combo or a
 * text column.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DataWindowControls;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.Resources.Ddr;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common.SmartPanel.Base
{
    /// <summary>
    /// Controller bound to the DataGridViewCollection.
    /// </summary>
    /// <remarks>This class is used to present a DesignedCollection<TItem, TDesigner>
    /// as a DataGridViewItemCollection.  It provides all the implementation needed to
    /// automatically present the user an editable interface for the collection in a
    /// DataGridView.</remarks>
    /// <typeparam name="TItem">Collection item modelled by the designer</typeparam>
    /// <typeparam name="TDesigner">Collection item designer</typeparam>
    internal partial class DataGridCollectionEditor<TItem, TDesigner>
        : LayoutPanel2 where TDesigner : class, IItemDesigner<TItem>
    {
      /// <summary>
      /// The field assignments must come before InitializeComponent, which adds the grid and
      /// toolbar to the panel, and BindGrid comes last. A null collection throws
      /// ArgumentNullException before anything is created.
      /// </summary>
      public DataGridCollectionEditor(System.IServiceProvider serviceProvider, DesignCollection<TItem, TDesigner> collection, string text = null) : base(serviceProvider)
      {
        this._designCollection = collection ?? throw new global::System.ArgumentNullException("collection");
        this._gridView = new DataGridEx(this.ServiceProvider);
        // This adapter is captured by the selection handler below, so the toolbar and the grid
        // share one notion of the selected item.
        global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common.SmartPanel.Base.SortableCollectionAdapter<TItem, TDesigner> collectionAdapter = new global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common.SmartPanel.Base.SortableCollectionAdapter<TItem, TDesigner>(collection);
        this._collectionToolbar = new global::GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.CollectionToolbar(collectionAdapter, text, this._serviceProvider);
        this._gridView.SelectionChanged += new global::System.EventHandler((object sender, EventArgs e) =>
          {
            // Takes the first selected cell's row and its bound designer. The null-conditional
            // chain yields null when nothing is selected, which clears SelectedItem.
            collectionAdapter.SelectedItem = (TDesigner) global::System.Linq.Enumerable.FirstOrDefault(System.Linq.Enumerable.OfType<System.Windows.Forms.DataGridViewCell>(this._gridView.SelectedCells))?.OwningRow?.DataBoundItem;
            return;
          });
          this.InitializeComponent();
            this.BindGrid();
      }

        /// <summary>
        /// Clears the panel and adds the toolbar and then the grid. Data errors raised by cell
        /// edits go to OnSetValueFailed.
        /// </summary>
        private void InitializeComponent()
        {
            using (new SuspendLayoutTransaction(this))
            {
                this.Controls.Clear();

                this._gridView.Dock = DockStyle.Fill;
                this._gridView.Location = new Point(0, 0);
                this._gridView.Name = "DataGridEx";
                this._gridView.RowHeadersWidth = 20;
                this._gridView.TabIndex = 0;
                this._gridView.DataError += OnSetValueFailed;

                this.Controls.Add(this._collectionToolbar);
                this.Controls.Add(this._gridView);
            }
        }

        private void BindGrid()
        {
            // The grid is hidden while it is rebound, and the finally block shows it again even if
            // binding throws.
            this._gridView.Hide();
            try
            {
                this._gridView.Columns.Clear();
                // With auto-generation off, the grid shows only the columns that AddColumn adds.
                // Because Columns.Clear runs first, any column added before a rebind is removed.
                this._gridView.AutoGenerateColumns = false;
                this._gridView.DataSource = new GridViewCollectionAdapter(this._designCollection);

                // Rows are made 3 pixels taller than a default ComboBox, so combo cells fit. For
                // example, a 21-pixel combo gives 24-pixel rows.
                this._gridView.RowTemplate.Height = new ComboBox().Height + 3;
            }
            finally
            {
                this._gridView.Show();
            }
        }

        /// <summary>
        /// Lays out the children itself: the toolbar gets the full width at its own height, and the
        /// grid takes the rest. For example, a 300x200 client area with a 25-pixel toolbar puts the
        /// grid at y=25 with height 175.
        /// </summary>
        protected override void OnLayout(LayoutEventArgs levelArgs)
        {
            int width = this.ClientRectangle.Width;
            int height = this.ClientRectangle.Height;

            int top = 0;
            this._collectionToolbar.SetBounds(0, top, width, this._collectionToolbar.Height);
            top = this._collectionToolbar.Bottom;

            this._gridView.SetBounds(0, top, width, height - top);
        }

        /// <summary>
        /// The propertyName must equal a property name of the designer exactly, or
        /// ArgumentOutOfRangeException is thrown. When no displayName is given, the header falls
        /// back to the property's DisplayName.
        /// </summary>
        public void AddColumn(string propertyName, string displayName = null)
        {
            String text;
            text = propertyName;
            // A designer instance comes from the collection's own factory, so TypeDescriptor
            // reports the properties of a real designer rather than of the type alone.
            TDesigner newItem = this._designCollection.CreateInstance(typeof (TItem));
            PropertyDescriptor propertyDescriptor = System.Linq.Enumerable.FirstOrDefault(System.Linq.Enumerable.OfType<PropertyDescriptor>(TypeDescriptor.GetProperties(newItem)), (PropertyDescriptor c) =>
            {
              return c.Name == text;
            });
            if (propertyDescriptor == null)
            {
              throw new ArgumentOutOfRangeException("propertyName");
            }
            displayName = displayName ?? propertyDescriptor.DisplayName;

            // The context lets the converter reach services and the instance when it decides
            // whether standard values exist and what they are.
            TdContext context = new TdContext(this.ServiceProvider, newItem) { PropertyDescriptor = propertyDescriptor };

            // A property with standard values gets a combo column. The combo is DropDownList when
            // the values are exclusive and an editable DropDown otherwise.
            if (propertyDescriptor.Converter != null && propertyDescriptor.Converter.GetStandardValuesSupported(context))
            {
                var columnEx = new DataGridViewComboboxColumnEx(this._serviceProvider)
                {
                    DataPropertyName = propertyName,
                    HeaderText = displayName,
                    AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill,
                    DropDownStyle = propertyDescriptor.Converter.GetStandardValuesExclusive(context)
                        ? ComboBoxStyle.DropDownList
                        : ComboBoxStyle.DropDown,
                    DropDownItems = propertyDescriptor.Converter.GetStandardValues(context).Cast<object>().ToArray()
                };

                this._gridView.Columns.Add(columnEx);
            }
            else if (propertyDescriptor.PropertyType == typeof(ExpressionInfo))
            {
                DataGridViewComboboxColumnEx columnEx = new DataGridViewComboboxColumnEx(this._serviceProvider);
                    columnEx.DataPropertyName = propertyName;
                    columnEx.HeaderText = displayName;
                    columnEx.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                    columnEx.DropDownStyle = ComboBoxStyle.DropDown;
                    columnEx.DropDownItems = new object[1] {
                      Resources.ValueExpression
                };

                this._gridView.Columns.Add(columnEx);
            }
            else
            {
                // Every other property is edited as plain text.
                var columnEx = new DataGridViewTextBoxColumnEx
                {
                    DataPropertyName = propertyName,
                    HeaderText = displayName,
                    AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill
                };

                this._gridView.Columns.Add(columnEx);
            }
        }

        /// <summary>
        /// The exception message is posted as an error for the grid, and then a None message with
        /// empty text is posted for the same grid. The DataError arguments are not changed.
        /// </summary>
        private void OnSetValueFailed(object sender, global::System.Windows.Forms.DataGridViewDataErrorEventArgs dataGridViewDataErrorEventArgs)
        {
            UserMessage errorMessage = new UserMessage(MessageKind.Error, dataGridViewDataErrorEventArgs.Exception.Message, this._gridView);
            this.UserMessageProvider.SetMessage(errorMessage);

            UserMessage mSg = new UserMessage(MessageKind.None, string.Empty, this._gridView);
            this.UserMessageProvider.SetMessage(mSg);
        }

        private partial class TdContext : ITypeDescriptorContext, IServiceProvider
        {
            /// <summary>
            /// A minimal type-descriptor context for converter queries. Services are forwarded to
            /// the given provider, change notifications always allow the change and do nothing, and
            /// Container is never assigned, so it stays null.
            /// </summary>
            public TdContext(global::System.IServiceProvider serviceProvider, object obj) {
                this._serviceProvider = serviceProvider;
                this._obj = obj;
            }

            public object GetService(Type serviceType)
            {
                return this._serviceProvider.GetService(serviceType);
            }

            public bool OnComponentChanging()
            {
                return true;
            }

            public void OnComponentChanged()
            {
            }

            public IContainer Container { get; }
            public object Instance => this._obj;
            public PropertyDescriptor PropertyDescriptor { get; set; }
        }

        private partial class GridViewCollectionAdapter : IBindingList, ICollection, IEnumerable, IList, ICancelAddNew
        {
            /// <summary>
            /// Exposes the collection to DataGridView as an IBindingList. Its changes are made
            /// through the collection's WithNotify methods, and its ListChanged subscriptions are
            /// passed through to the collection. A null collection throws ArgumentNullException.
            /// </summary>
            public GridViewCollectionAdapter(global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DesignCollection<TItem, TDesigner> collection) {
                this.SyncRoot = new object();
                this._collection = collection ?? throw new global::System.ArgumentNullException("collection");
            }

            public IEnumerator GetEnumerator()
            {
                return this._collection.GetEnumerator();
            }

            public void CopyTo(Array array, int index)
            {
                _collection.CopyTo((TDesigner[]) array, index);
            }

            public int Count => this._collection.Count;

            /// <summary>
            /// The index reported for the added value is Count - 1, the last position.
            /// </summary>
            public int Add(object value)
            {
                this._collection.AddWithNotify((TDesigner) value);
                return this._collection.Count - 1;
            }

            public void Clear()
            {
                this._collection.ClearWithNotify();
            }

            public bool Contains(object value)
            {
                // A value that is not a TDesigner, including null, reports false instead of
                // failing the cast.
                return value is TDesigner ? this._collection.Contains((TDesigner) value) : false;
            }

            public int IndexOf(object value)
            {
                // Unlike Contains, a value of another type throws InvalidCastException here.
                return this._collection.IndexOf((TDesigner) value);
            }

            public void Insert(int index, object value)
            {
                this._collection.InsertWithNotify(index, (TDesigner) value);
            }

            public void Remove(object value)
            {
                this._collection.RemoveWithNotify((TDesigner) value);
            }

            public void RemoveAt(int index)
            {
                // The designer at the index is looked up first, because removal in the collection
                // is done by item.
                this._collection.RemoveWithNotify(this._collection[index]);
            }

            public bool IsFixedSize => false;
            public bool IsReadOnly => false;

            public object this[int index] {
                get {
                    return (object) this._collection[index];
                }
                // Replacing an item is done as a remove and then an insert at the same index, so
                // it takes two notifying calls.
                set {
                    this._collection.RemoveWithNotify(this._collection[index]);
                    this._collection.InsertWithNotify(index, (TDesigner) value);
                }
            }

            /** IBindingList **/

            public void AddIndex(PropertyDescriptor property)
            {
            }

            /// <summary>
            /// The grid calls this when the user starts a new row. The collection creates the
            /// designer and adds it at once, which is why EndNew has nothing to do and CancelNew
            /// has to remove it.
            /// </summary>
            public object AddNew()
            {
                TDesigner designer = this._collection.AddWithNotify();
                return designer;
            }

            public void ApplySort(PropertyDescriptor property, ListSortDirection direction)
            {
            }

            /// <summary>
            /// Searching is not supported, so every lookup reports -1.
            /// </summary>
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
            public bool SupportsChangeNotification => true;
            public bool SupportsSearching => false;
            public bool SupportsSorting => true;

            /** event handlers **/

            public event ListChangedEventHandler ListChanged {
                // Handlers attach directly to the collection's ListChanged event, so the grid
                // hears of any change the collection announces there.
                add { this._collection.ListChanged += value; }
                remove { this._collection.ListChanged -= value; }
            }

            /** ICancelAddNew **/

            public void CancelNew(int itemIndex)
            {
                // Abandoning a new row removes the designer that AddNew already added at that
                // index.
                this._collection.RemoveWithNotify(this._collection[itemIndex]);
            }

            public void EndNew(int itemIndex)
            {
            }
        }
    }
}
