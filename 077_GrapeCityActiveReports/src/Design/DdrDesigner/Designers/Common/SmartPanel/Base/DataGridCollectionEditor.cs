/*
 * Edits a design collection as a grid with a toolbar above it. The grid is bound to a private
 * IBindingList adapter that turns row adds, removals and replacements into the collection's
 * notifying calls and forwards the collection's ListChanged event. The toolbar works through a
 * SortableCollectionAdapter over the same collection, and grid selection feeds that adapter's
 * SelectedItem, which links the two views. Columns are not generated: callers add them one
 * property at a time with AddColumn after construction, and the column kind comes from the
 * property's converter or type. A text column class reads and writes row values through property
 * descriptors.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls.FitnessDataGridView;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DataWindowControls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources.Ddr;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.Enterprise.Data.Expressions;
using TD = System.ComponentModel.TypeDescriptor;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common.SmartPanel.Base
{
	internal class DataGridCollectionEditor<TItem, TDesigner> : ServiceAwareControl
		where TDesigner : class, IItemDesigner<TItem>
	{
		private readonly DataGridView _gridView;
		private readonly DesignCollection<TItem, TDesigner> _designCollection;
		private readonly CollectionToolbar _collectionToolbar;

		public DataGridCollectionEditor(IServiceProvider serviceProvider, DesignCollection<TItem, TDesigner> collection, string title = null)
			: base(serviceProvider)
		{
			// A null collection fails here, before any control is created.
			_designCollection = collection ?? throw new ArgumentNullException("collection");

			_gridView = new DataGridEx(ServiceProvider);
			var collectionAdapter = new SortableCollectionAdapter<TItem, TDesigner>(collection);

			_collectionToolbar = new CollectionToolbar(collectionAdapter, title, _serviceProvider);

			// The first selected cell's row decides the selected item. With no selection, or a row
			// with no bound item, the chain yields null and the adapter's SelectedItem becomes
			// null.
			_gridView.SelectionChanged += (_, __) =>
			{
				collectionAdapter.SelectedItem = (TDesigner)_gridView
					.SelectedCells
					.OfType<DataGridViewCell>()
					.FirstOrDefault()
					?.OwningRow
					?.DataBoundItem;
			};

			// This must run after the toolbar and grid exist, because it adds both of them to this
			// control.
			InitializeComponent();

			BindGrid();
		}
		/// <summary>
		/// Extra pixels added to a combo box's height to get the grid row height.
		/// </summary>
		private const int ComboBoxSpacing = 3;

		/// <summary>
		/// Positions set here are overridden by OnLayout, which puts the toolbar at the top and
		/// gives the grid the rest of the area. Conversion failures raised through DataError go to
		/// OnSetValueFailed.
		/// </summary>
		private void InitializeComponent()
		{
			using (new SuspendLayoutTransaction(this))
			{
				this.Controls.Clear();

				//
				// DataGridEx
				//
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

		/// <summary>
		/// Binds the grid with column generation turned off, so rows show only the columns added
		/// later through AddColumn.
		/// </summary>
		private void BindGrid()
		{
			_gridView.Hide();
			try
			{
				_gridView.Columns.Clear();
				_gridView.AutoGenerateColumns = false;
				_gridView.DataSource = new GridViewCollectionAdapter(_designCollection);
				// Rows are sized to fit a combo box editor: a combo box 21 pixels high gives rows
				// 24 pixels high.
				_gridView.RowTemplate.Height = new ComboBox().Height + ComboBoxSpacing;
			}
			finally
			{
				// The grid is shown again in finally, so an exception while binding does not leave
				// it hidden.
				_gridView.Show();
			}
		}

		/// <summary>
		/// Places both children by hand. With a 300 by 200 client area and a 25-pixel toolbar, the
		/// toolbar gets 0,0,300,25 and the grid gets 0,25,300,175.
		/// </summary>
		protected override void OnLayout(LayoutEventArgs levent)
		{
			int width = ClientRectangle.Width;
			int height = ClientRectangle.Height;
			int top = 0;

			_collectionToolbar.SetBounds(0, top, width, _collectionToolbar.Height);
			top = _collectionToolbar.Bottom;

			_gridView.SetBounds(0, top, width, height - top);
		}

		#region Item properties

		/// <summary>
		/// Appends a column bound to the TItem property named propertyName, choosing its kind in
		/// this order: a converter with standard values gives a combo column, an ExpressionInfo
		/// property gives an editable combo, and anything else gives a text column. The header
		/// defaults to the property's display name, and an unknown name throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		public void AddColumn(string propertyName, string header = null)
		{
			// A fresh instance is made so that its property descriptors and a converter context
			// can be inspected.
			var instance = _designCollection.CreateInstance(typeof(TItem));
			var propertyDescriptor = TD
				.GetProperties(instance)
				.OfType<PropertyDescriptor>()
				.FirstOrDefault(c => c.Name == propertyName)
				?? throw new ArgumentOutOfRangeException(nameof(propertyName));

			header = header ?? propertyDescriptor.DisplayName;

			// The converter is queried with this instance and descriptor, so its standard values
			// may depend on them.
			var context = new TdContext(ServiceProvider, instance) { PropertyDescriptor = propertyDescriptor };

			if (propertyDescriptor.Converter != null &&
				propertyDescriptor.Converter.GetStandardValuesSupported(context))
			{
				// Exclusive standard values restrict the combo to a drop-down list; otherwise free
				// text is allowed. The list of values is read once, when the column is added.
				var set = new DataGridViewComboboxColumnEx(_serviceProvider)
				{
					DataPropertyName = propertyName,
					HeaderText = header,
					AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill,
					DropDownStyle = propertyDescriptor.Converter.GetStandardValuesExclusive(context) ?
						ComboBoxStyle.DropDownList :
						ComboBoxStyle.DropDown,
					DropDownItems = propertyDescriptor
									.Converter
									.GetStandardValues(context)
									.Cast<object>()
									.ToArray()
				};
				_gridView.Columns.Add(set);
				return;
			}

			if (propertyDescriptor.PropertyType == typeof(ExpressionInfo))
			{
				var column = new DataGridViewComboboxColumnEx(_serviceProvider);
				column.DataPropertyName = propertyName;
				column.HeaderText = header;
				column.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
				column.DropDownStyle = ComboBoxStyle.DropDown;
				// The one suggested entry is the value-expression resource, and the DropDown style
				// still lets other text be typed.
				column.DropDownItems = new object[] { Resources.ValueExpression };
				_gridView.Columns.Add(column);
				return;
			}

			var defaultColumn = new DataGridViewTextBoxColumnEx
			{
				DataPropertyName = propertyName,
				HeaderText = header,
				AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill,
			};
			_gridView.Columns.Add(defaultColumn);
		}

		/// <summary>
		/// Posts the exception message as an error for the grid, then sets an empty message of kind
		/// None for the same control.
		/// </summary>
		private void OnSetValueFailed(object sender, DataGridViewDataErrorEventArgs e)
		{
			var message = new UserMessage(MessageKind.Error, e.Exception.Message, _gridView);
			UserMessageProvider.SetMessage(message);
			message = new UserMessage(MessageKind.None, string.Empty, _gridView);
			UserMessageProvider.SetMessage(message);
		}

		/// <summary>
		/// A minimal type descriptor context for converter queries. It reports the given instance
		/// and descriptor, passes service requests on, always allows changes and has no container.
		/// </summary>
		private class TdContext : ITypeDescriptorContext, IServiceProvider
		{
			private readonly IServiceProvider _serviceProvider;
			private readonly object _obj;

			public TdContext(IServiceProvider serviceProvider, object obj)
			{
				_serviceProvider = serviceProvider;
				_obj = obj;
			}

			public object GetService(Type serviceType) => _serviceProvider.GetService(serviceType);

			public bool OnComponentChanging() => true;

			public void OnComponentChanged()
			{
			}

			public IContainer Container { get; }

			public object Instance => _obj;

			public PropertyDescriptor PropertyDescriptor { get; set; }
		}
		#endregion

		/// <summary>
		/// Presents the design collection to the grid as an IBindingList that also implements
		/// ICancelAddNew. Writes go through the collection's WithNotify methods, and ListChanged
		/// subscriptions go straight to the collection, so the grid refreshes from the collection's
		/// own notifications. AddIndex, RemoveIndex, ApplySort and RemoveSort have empty bodies,
		/// and Find always returns -1.
		/// </summary>
		private class GridViewCollectionAdapter :
			IBindingList, ICancelAddNew
		{
			private readonly DesignCollection<TItem, TDesigner> _collection;

			public object SyncRoot { get; } = new object();

			public GridViewCollectionAdapter(DesignCollection<TItem, TDesigner> collection)
			{
				_collection = collection ?? throw new ArgumentNullException("collection");
			}

			IEnumerator IEnumerable.GetEnumerator() => _collection.GetEnumerator();

			/// <summary>
			/// The cast means the target array must have TDesigner elements; any other array type
			/// throws InvalidCastException.
			/// </summary>
			void ICollection.CopyTo(Array array, int index) => _collection.CopyTo((TDesigner[])array, index);

			int ICollection.Count => (_collection.Count);

			bool ICollection.IsSynchronized { get; }

			int IList.Add(object item)
			{
				// The returned index assumes the item was appended at the end: with 3 items before
				// the call, it returns 3.
				_collection.AddWithNotify((TDesigner)item);
				return _collection.Count - 1;
			}

			void IList.Clear() => _collection.ClearWithNotify();

			bool IList.Contains(object item) => (item is TDesigner tItem) && _collection.Contains(tItem);

			int IList.IndexOf(object item) => _collection.IndexOf((TDesigner)item);

			void IList.Insert(int index, object item) => _collection.InsertWithNotify(index, (TDesigner)item);

			void IList.Remove(object item) => _collection.RemoveWithNotify((TDesigner)item);

			/// <summary>
			/// Removal is done by item, after looking the item up at the given index.
			/// </summary>
			void IList.RemoveAt(int index) => _collection.RemoveWithNotify(_collection[index]);

			bool IList.IsFixedSize => false;

			bool IList.IsReadOnly => false;

			object IList.this[int index]
			{
				get => _collection[index];
				// Replacing a row is done as a removal followed by an insert at the same index,
				// which makes two notifying calls.
				set
				{
					_collection.RemoveWithNotify(_collection[index]);
					_collection.InsertWithNotify(index, (TDesigner)value);
				}
			}

			void IBindingList.AddIndex(PropertyDescriptor property)
			{
			}

			/// <summary>
			/// Backs the grid's new row: the collection creates and adds the item, and CancelNew
			/// removes it if the edit is abandoned.
			/// </summary>
			object IBindingList.AddNew() => _collection.AddWithNotify();

			void IBindingList.ApplySort(PropertyDescriptor property, ListSortDirection direction)
			{
			}

			int IBindingList.Find(PropertyDescriptor property, object key) => -1;

			void IBindingList.RemoveIndex(PropertyDescriptor property)
			{
			}

			void IBindingList.RemoveSort()
			{
			}

			bool IBindingList.AllowEdit => true;

			bool IBindingList.AllowNew => true;

			bool IBindingList.AllowRemove => true;

			bool IBindingList.IsSorted { get; }

			ListSortDirection IBindingList.SortDirection { get; }

			PropertyDescriptor IBindingList.SortProperty { get; }

			bool IBindingList.SupportsChangeNotification => true;

			bool IBindingList.SupportsSearching => false;

			bool IBindingList.SupportsSorting => true;

			event ListChangedEventHandler IBindingList.ListChanged
			{
				add => _collection.ListChanged += value;
				remove => _collection.ListChanged -= value;
			}

			/// <summary>
			/// Runs for an abandoned new row and removes the item that AddNew created at that
			/// index.
			/// </summary>
			void ICancelAddNew.CancelNew(int itemIndex)
			{
				_collection.RemoveWithNotify(_collection[itemIndex]);
			}

			/// <summary>
			/// Nothing is left to commit, because AddNew already put the item in the collection.
			/// </summary>
			void ICancelAddNew.EndNew(int itemIndex)
			{
			}
		}
	}

	/// <summary>
	/// A text column whose cells read and write row values through the row object's property
	/// descriptor instead of the grid's own value store.
	/// </summary>
	internal class DataGridViewTextBoxColumnEx : DataGridViewColumn
	{
		public DataGridViewTextBoxColumnEx() : base(new Cell())
		{
		}

		[System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
		public override DataGridViewCell CellTemplate
		{
			get => base.CellTemplate;
			set
			{
				// Only a template whose type is assignable from the private Cell type is accepted;
				// null is let through.
				if (value != null &&
					!value.GetType().IsAssignableFrom(typeof(Cell)))
				{
					throw new InvalidCastException("Must be a ComboboxCell");
				}
				base.CellTemplate = value;
			}
		}

		private class Cell : DataGridViewTextBoxCell
		{
			/// <summary>
			/// For a row inside the bound list, the value is written through the descriptor named
			/// by the column's DataPropertyName when that descriptor is an
			/// ObservableShadowProperty, and true is returned either way. Rows outside the list, or
			/// a grid without an IBindingList source, use the base storage. First throws if no
			/// property has that name.
			/// </summary>
			protected override bool SetValue(int rowIndex, object value)
			{
				var dataSource = DataGridView?.DataSource as IBindingList;
				if (dataSource != null)
				{
					if (rowIndex < dataSource.Count && rowIndex >= 0)
					{
						var obj = dataSource[rowIndex];
						var prop = TD
							.GetProperties(obj)
							.OfType<PropertyDescriptor>()
							.First(p => p.Name == OwningColumn.DataPropertyName);
						if (prop is ObservableShadowProperty)
						{
							prop.SetValue(obj, value);
						}
						return true;
					}
				}
				return base.SetValue(rowIndex, value);
			}

			protected override object GetValue(int rowIndex)
			{
				var dataSource = DataGridView?.DataSource as IBindingList;
				if (dataSource != null)
				{
					if (rowIndex < dataSource.Count && rowIndex >= 0)
					{
						var obj = dataSource[rowIndex];
						var prop = TD
							.GetProperties(obj)
							.OfType<PropertyDescriptor>()
							.First(p => p.Name == OwningColumn.DataPropertyName);
						if (prop is ObservableShadowProperty)
						{
							// The shown text comes from the converter when it can convert to
							// string, otherwise from ToString, and a null value gives null. Other
							// property kinds fall back to the base value.
							if (prop.Converter != null && prop.Converter.CanConvertTo(typeof(string)))
							{
								return prop.Converter.ConvertTo(prop.GetValue(obj), typeof(string));
							}
							return prop.GetValue(obj)?.ToString();
						}
					}
				}
				return base.GetValue(rowIndex);
			}
		}
	}
}
