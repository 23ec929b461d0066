using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.Core.Document.Support;
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Xml;
using Font = GrapeCity.ActiveReports.Document.Drawing.Font;

namespace GrapeCity.ActiveReports.Core.Document.JaldaFen.Table
{
	#region ColumnAttributes Block

	/// <summary>
	/// An attribute object that allows you to set the attributes for 
	/// a column in a table.
	/// </summary>
	[System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
	public class ColumnAttributes : System.IDisposable
	{
		/// <summary>
		/// Set by the owning table and column; while either is null, colour and font changes reach
		/// no cells and only raise PropertyChanged.
		/// </summary>
		internal BaseTable table = null;
		internal Column column = null;

		/// <summary>
		/// Notifies the ColumnAttributes when one of its properties has changed.
		/// </summary>
		internal event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
		private Color backColor = Color.Transparent;
		private Color foreColor = Color.Black;
		private NumericUnit width = null;
		private Font font = new Font("Arial", 10);
		private Border border = null;
		/// <summary>
		/// Whether the Dispose method has been called.
		/// </summary>
		protected bool disposed = false;

		/// <summary>
		/// Cleanup unmanaged resources.
		/// </summary>
		/// <param name="disposing"></param>
		protected virtual void Dispose(bool disposing)
		{
			// Only managed work is done, so a finalizer call with disposing false does nothing;
			// the disposed flag makes repeat calls harmless.
			if (disposing)
			{
				if (!disposed)
				{
					if (width != null)
					{
						width.Dispose();
						width = null;
					}
					if (border != null)
					{
						// Unhooking first stops a border that outlives this object from raising
						// events through it.
						border.PropertyChanged -= new PropertyChangedEventHandler(OnPropertyChanged);
						border = null;
					}
					disposed = true;
				}
			}
		}
		/// <summary>
		/// Dispose the column's <see cref="Width"/> and <see cref="Border"/> objects.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			System.GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Gets or sets the width of the column.
		/// </summary>
		[System.ComponentModel.Category("Layout")]
		public NumericUnit Width
		{
			get
			{
				// Width is created on first read, so Save, WriteXml and the other callers that go
				// through Width never see null.
				if (width == null)
				{
					width = new NumericUnit();
				}
				return width;
			}
			set
			{
				if (width != value)
				{
					width = value;
					if (this.PropertyChanged != null)
						PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("Width"));
				}
			}
		}
		/// <summary>
		/// Gets or sets the border attributes of the column.
		/// </summary>
		[System.ComponentModel.Category("Appearance")]
		public Border Border
		{
			get
			{
				// Reading Border creates and hooks an empty border, so the null check in Save and
				// WriteXml must use the field, or every column would be written with a border.
				if (border == null)
				{
					border = new Border();
					border.PropertyChanged += new PropertyChangedEventHandler(this.OnPropertyChanged);
				}
				return border;
			}
			set
			{
				// The old border is unhooked before the swap so its later changes are not
				// forwarded; the event fires even when the same border is set again.
				if (border != null)
				{
					border.PropertyChanged -= new PropertyChangedEventHandler(this.OnPropertyChanged);
				}
				border = value;
				if (border != null)
				{
					border.PropertyChanged += new PropertyChangedEventHandler(this.OnPropertyChanged);
				}
				if (this.PropertyChanged != null)
					PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("Border"));
			}
		}
		/// <summary>
		/// Gets or sets back color.
		/// </summary>
		[System.ComponentModel.Category("Appearance"),
			DefaultValue(typeof(Color), "Transparent")]
		public Color BackColor
		{
			get
			{
				return backColor;
			}
			set
			{
				if (backColor != value)
				{
					backColor = value;
					if (column != null)
					{
						if (table != null)
						{
							int index = table.Columns.IndexOf(column);
							// An index of -1 means the column is not in this table.
							if (index != -1 && index < table.LayoutColumns.Count)
							{
								// Pushes the new back colour into every cell of the matching
								// layout column, so the column setting overrides per-cell colours.
								LayoutColumn cells = table.LayoutColumns[index];
								int iCount = cells.Count;
								for (int i = 0; i < iCount; i++)
								{
									(cells[i] as ITableCell).Attributes.BackColor = backColor;
								}
							}
						}
					}
					if (this.PropertyChanged != null)
						PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("BackColor"));
				}
			}
		}
		/// <summary>
		/// Gets or sets fore color.
		/// </summary>
		[System.ComponentModel.Category("Appearance"),
			DefaultValue(typeof(Color), "Black")]
		public Color ForeColor
		{
			get
			{
				return foreColor;
			}
			set
			{
				if (foreColor != value)
				{
					foreColor = value;
					if (column != null)
					{
						if (table != null)
						{
							int index = table.Columns.IndexOf(column);
							// Same index rule as BackColor.
							if (index != -1 && index < table.LayoutColumns.Count)
							{
								LayoutColumn cells = table.LayoutColumns[index];
								int iCount = cells.Count;
								for (int i = 0; i < iCount; i++)
								{
									(cells[i] as ITableCell).Attributes.ForeColor = foreColor;
								}
							}
						}
					}
					if (this.PropertyChanged != null)
						PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("ForeColor"));
				}
			}
		}
		/// <summary>
		/// Gets or sets font.
		/// </summary>
		[System.ComponentModel.Category("Appearance"),
			DefaultValue(typeof(Font), "Arial")]
		public Font Font
		{
			get
			{
				return font;
			}
			set
			{
				if (font != value)
				{
					font = value;
					if (column != null)
					{
						if (table != null)
						{
							int index = table.Columns.IndexOf(column);
							// Same index rule as BackColor; every cell in the column receives the
							// same Font instance, not a copy.
							if (index != -1 && index < table.LayoutColumns.Count)
							{
								LayoutColumn cells = table.LayoutColumns[index];
								int iCount = cells.Count;
								for (int i = 0; i < iCount; i++)
								{
									(cells[i] as ITableCell).Attributes.Font = font;
								}
							}
						}
					}
					if (this.PropertyChanged != null)
						PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("Font"));
				}
			}
		}
		/// <summary>
		/// Field order here must match Load exactly: width, border flag and border, back colour,
		/// fore colour, font. The file version is not used.
		/// </summary>
		internal void Save(System.IO.BinaryWriter writer, short fileVersion)
		{
			Width.Save(writer);
			// A boolean flag lets Load tell a missing border apart from a default one.
			if (border == null)
				writer.Write(false);
			else
			{
				writer.Write(true);
				border.Write(writer, 4);
			}
			writer.Write(backColor.ToArgb());
			writer.Write(foreColor.ToArgb());
			FontSerializer.WriteFont(font, writer);
		}
		/// <summary>
		/// Reads in the order Save writes; an existing border is reused and overwritten rather than
		/// replaced.
		/// </summary>
		internal void Load(System.IO.BinaryReader reader, short fileVersion)
		{
			Width.Load(reader);
			if (reader.ReadBoolean())
			{
				if (border == null)
				{
					border = new Border();
					border.PropertyChanged += new PropertyChangedEventHandler(this.OnPropertyChanged);
				}
				border.Read(reader, 4);
			}
			// Colours and font are set on the fields directly, so loading pushes nothing to cells
			// and raises no events.
			backColor = Color.FromArgb(reader.ReadInt32());
			foreColor = Color.FromArgb(reader.ReadInt32());
			font = FontSerializer.ReadFont(reader);
		}
		internal bool WriteXml(XmlElement collNode)
		{
			Width.WriteXml("width", collNode);
			// Uses the field, not Border, so reading does not create a border just to test for
			// one.
			if (border == null)
			{
				AttributeHelper.WriteBoolAttr(collNode, "BorderNull", true);
			}
			else
			{
				AttributeHelper.WriteBoolAttr(collNode, "BorderNull", false);
				this.Border.WriteXml(collNode);
			}
			// Transparent and empty colours are left out; ReadXml turns a missing BackColor back
			// into Transparent.
			if (!backColor.Equals(Color.Transparent) && backColor != Color.Empty)
				AttributeHelper.WriteColorAttr2(collNode, "BackColor", backColor);
			// A missing ForeColor reads back as Black, so a transparent or empty fore colour does
			// not survive a round trip.
			if (!foreColor.Equals(Color.Transparent) && foreColor != Color.Empty)
				AttributeHelper.WriteColorAttr2(collNode, "ForeColor", foreColor);
			if (font != null)
				AttributeHelper.WriteFontAttr(collNode, font);
			return true;
		}
		internal bool ReadXml(XmlNode collNode)
		{
			Width.ReadXml("width", collNode);
			// Defaults to true, so a node without BorderNull leaves the current border untouched.
			bool BorderNull = true;
			AttributeHelper.ReadBool(collNode, "BorderNull", ref BorderNull);
			if (!BorderNull)
			{
				if (border == null)
				{
					border = new Border();
					border.PropertyChanged += new PropertyChangedEventHandler(this.OnPropertyChanged);
				}
				border.ReadXml(collNode);
			}
			// One variable serves both reads; each branch sets its colour, so a leftover value
			// does no harm.
			int value = 0;
			if (AttributeHelper.ReadInt32(collNode, "BackColor", ref value))
				backColor = Color.FromArgb(value);
			else
				backColor = Color.Transparent;
			if (AttributeHelper.ReadInt32(collNode, "ForeColor", ref value))
				foreColor = Color.FromArgb(value);
			else
				foreColor = Color.Black;
			// A missing font falls back to Arial 10, matching the field's starting value.
			if (!AttributeHelper.ReadFontAttr(collNode, ref font))
				font = new Font("Arial", 10);
			return true;
		}
		/// <summary>
		/// The clone shares border and width with this object and has no table, no column and no
		/// event handlers; colours and font reset to the defaults.
		/// </summary>
		internal ColumnAttributes ShallowClone()
		{
			return new ColumnAttributes
			{
				border = this.border,
				width = this.width
			};
		}

		/// <summary>
		/// Copies only border and width; colours and font reset to the defaults. The clone's Border
		/// getter hooks its own handler before CopyTo, and width is read through the Width getter,
		/// so a width never read is created before it is cloned.
		/// </summary>
		internal ColumnAttributes Clone()
		{
			ColumnAttributes attributes = new ColumnAttributes();
			if (border != null)
			{
				border.CopyTo(attributes.Border);
			}
			attributes.width = Width.Clone();
			return attributes;
		}

		/// <summary>
		/// Re-raises border changes with this object as sender so listeners see one source.
		/// </summary>
		private void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if (this.PropertyChanged != null)
				PropertyChanged(this, e);
		}
	}

	#endregion

	#region ColumnCollection Block

	/// <summary>
	/// Maintains a collection of <see cref="Column"/> objects.
	/// </summary>
	[System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
	public class ColumnCollection : CollectionBase
	{
		internal BaseTable Table { get; set; }
		internal System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Initializes an empty instance of the <see cref="ColumnCollection"/> class.
		/// </summary>
		public ColumnCollection()
		{
		}

		/// <summary>
		/// Writes the information to a <see cref="System.IO.BinaryWriter"/>.
		/// </summary>
		/// <param name="writer">The <see cref="System.IO.BinaryWriter"/> to use.</param>
		/// <param name="fileVersion">The file version number for the save.</param>
		public void Save(System.IO.BinaryWriter writer, short fileVersion)
		{
			int count = List.Count;
			writer.Write(count);
			for (int i = 0; i < count; i++)
			{
				(List[i] as Column).Save(writer, fileVersion);
			}
		}
		/// <summary>
		/// Reads the information from a <see cref="System.IO.BinaryReader"/>.
		/// </summary>
		/// <param name="reader">The <see cref="System.IO.BinaryReader"/> to load from.</param>
		/// <param name="fileVersion">The file version number for the save.</param>
		public void Load(System.IO.BinaryReader reader, short fileVersion)
		{
			// Clear runs OnClearComplete, which tells the table about the old columns while it
			// still can.
			List.Clear();
			int count = reader.ReadInt32();
			for (int i = 0; i < count; i++)
			{
				Column row = new Column();
				// The table is set before Load so the column can reach it while reading.
				row.Table = this.Table;
				row.Load(reader, fileVersion);
				List.Add(row);
			}
			// A single "All" notice follows the whole load, and only when the table is not in a
			// suspended layout.
			if (PropertyChanged != null)
				if (this.Table != null && !this.Table.IsLayoutSuspended)
					PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("All"));
		}
		internal bool WriteXml(XmlElement columnsNode)
		{
			XmlElement childNode;
			int colCount = List.Count;
			AttributeHelper.WriteInt32Attr(columnsNode, "ColumnCount", colCount);
			for (int i = 0; i < colCount; i++)
			{
				// Child element names carry the position, but ReadXml reads children in document
				// order and ignores the names.
				childNode = columnsNode.OwnerDocument.CreateElement("Column" + i.ToString());
				columnsNode.AppendChild(childNode);
				(List[i] as Column).WriteXml(childNode);
			}
			return true;
		}
		internal bool ReadXml(XmlNode columnsNode)
		{
			List.Clear();
			int colCount = 0;
			// ColumnCount decides how many children are read; a missing attribute leaves it 0 and
			// the collection empty.
			AttributeHelper.ReadInt32(columnsNode, "ColumnCount", ref colCount);
			XmlNode childNode = columnsNode.FirstChild;
			for (int i = 0; i < colCount; i++)
			{
				Column col = new Column();
				col.Table = this.Table;
				col.ReadXml(childNode);
				List.Add(col);
				// Walks siblings in order, so any non-column child node in between would be read
				// as a column.
				childNode = childNode.NextSibling;
			}
			if (PropertyChanged != null)
				if (this.Table != null && !this.Table.IsLayoutSuspended)
					PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("All"));
			return true;
		}

		/// <summary>
		/// Gets the value at the specified index.
		/// </summary>
		public Column this[int index]
		{
			get
			{
				return (Column)List[index];
			}
		}
		/// <summary>
		/// Gets a value indicating whether a specified object
		/// is in the collection.
		/// </summary>
		public bool Contains(Column value)
		{
			return (List.Contains(value));
		}
		/// <summary>
		/// Copies all items in the collection to the specified array.
		/// </summary>
		/// <param name="values">The array the items are to be copied to.</param>
		/// <param name="index">The start index for the destination array.</param>
		public void CopyTo(Column[] values, int index)
		{
			lock (List)
			{
				List.CopyTo(values, index);
			}
		}
		/// <summary>
		/// Gets the index of the column which is equal to the value.
		/// </summary>
		public int IndexOf(Column value)
		{
			// Find the 0 based index of the column.
			int i = 0;
			lock (List)
			{
				i = List.IndexOf(value);
			}
			return i;
		}
		/// <summary>
		/// Adds the specified item to the end of the collection.
		/// </summary>
		public int Add(Column value)
		{
			int i = -1;
			lock (List)
			{
				// Table is also set again in OnInsertComplete; setting it here first means it is
				// in place before insertion.
				value.Table = this.Table;
				// Add the item.
				i = List.Add(value);
			}
			return i;
		}
		/// <summary>
		/// Appends an array of items to the end of the collection.
		/// </summary>
		public void AddRange(Column[] rows)
		{
			lock (List)
			{
				// Add the items.
				foreach (Column col in rows)
				{
					col.Table = this.Table;
					List.Add(col);
				}
			}
		}
		/// <summary>
		/// Appends the columns in the specified collection to the end of the collection.
		/// </summary>
		public void AddRange(ColumnCollection columns)
		{
			lock (List)
			{
				// Suspending layout makes PropertyChangedHandler drop column events during the
				// batch; Table must not be null here.
				Table.SuspendLayout();
				// Add the items.
				foreach (Column col in columns)
				{
					col.Table = this.Table;
					List.Add(col);
				}
				Table.ResumeLayout();
			}
		}
		/// <summary>
		/// Inserts an item into the collection.
		/// </summary>
		public void Insert(int index, Column value)
		{
			// Unlike Add, Table is not set here; OnInsertComplete sets it after the insert.
			lock (List)
			{
				// Insert the item.
				List.Insert(index, value);
			}
		}
		/// <summary>
		/// Inserts a collection of columns into the this collection.
		/// </summary>
		public void InsertRange(int index, ColumnCollection rows)
		{
			lock (List)
			{
				Table.SuspendLayout();
				// Insert the items.
				foreach (Column col in rows)
				{
					// Increasing the index keeps the inserted columns in their source order.
					List.Insert(index, col);
					++index;
				}
				Table.ResumeLayout();
			}
		}
		/// <summary>
		/// Inserts an array of objects into this collection.
		/// </summary>
		public void InsertRange(int index, Column[] rows)
		{
			lock (List)
			{
				Table.SuspendLayout();
				// Insert the items
				foreach (Column col in rows)
				{
					List.Insert(index, col);
					++index;
				}
				Table.ResumeLayout();
			}
		}
		/// <summary>
		/// Tasks that need to be completed after the insertion.
		/// </summary>
		/// <param name="index">The zero based index of value.</param>
		/// <param name="value">The value of the item to insert.</param>
		protected override void OnInsertComplete(int index, object value)
		{
			Column col = (Column)value;
			col.Table = this.Table;
			col.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(PropertyChangedHandler);
			if (this.Table != null)
			{
				// At run time the table is not told about added columns; the Insert notice is
				// still raised.
				if (!this.Table.RunTime)
					this.Table.OnColumnAdded(col);
			}
			if (PropertyChanged != null)
				PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("Insert"));
		}

		/// <summary>
		/// Tasks that need to be completed after the removal.
		/// </summary>
		/// <param name="index">The zero based index of value.</param>
		/// <param name="value">The value of the item to remove.</param>
		protected override void OnRemoveComplete(int index, object value)
		{
			Column col = (Column)value;
			// The handler removal matches the += in OnInsertComplete, so a removed column no
			// longer forwards changes.
			col.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(PropertyChangedHandler);
			if (this.Table != null)
			{
				if (!this.Table.RunTime)
					this.Table.OnColumnRemoved(col);
			}
			if (PropertyChanged != null)
				PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("Remove"));
		}
		private ArrayList clearedColumns = new ArrayList();
		/// <summary>
		/// Saves the columns before Clear empties the list.
		/// </summary>
		protected override void OnClear()
		{
			clearedColumns.Clear();
			clearedColumns.AddRange(InnerList);
		}
		/// <summary>
		/// Tasks that need to be performed after Clear has completed.
		/// </summary>
		protected override void OnClearComplete()
		{
			// CollectionBase calls this after the list is emptied, so the columns saved by OnClear
			// are used here.
			foreach (Column col in clearedColumns)
				col.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(PropertyChangedHandler);
			if (this.Table != null)
			{
				if (!this.Table.RunTime)
					foreach (Column col in clearedColumns)
					{
						this.Table.OnColumnRemoved(col);
					}
			}
			clearedColumns.Clear();
			if (PropertyChanged != null)
				PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("Clear"));
		}
		/// <summary>
		/// Removes a specific item from the collection.
		/// </summary>
		public void Remove(Column value)
		{
			int index = 0;
			lock (List)
			{
				// Make sure the item is in the collection.
				index = List.IndexOf(value);
				if (-1 != index)
				{
					// Remove the item.
					List.Remove(value);
				}
			}
		}
		/// <summary>
		/// Returns the string representation of the collection.
		/// </summary>
		public override string ToString()
		{
			string ret = "";
			foreach (Column col in List)
			{
				ret += col.ToString();
			}
			return ret;
		}
		private void PropertyChangedHandler(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			// Column changes pass on only when a table is set and its layout is not suspended.
			if (PropertyChanged != null)
				if (this.Table != null)
					if (!this.Table.IsLayoutSuspended)
						PropertyChanged(sender, e);
		}
		/// <summary>
		/// Gets a copy of the current <see cref="ColumnCollection"/>.
		/// </summary>
		public ColumnCollection Clone()
		{
			ColumnCollection clone = new ColumnCollection();
			// The clone shares the table; Add sets each cloned column's Table and hooks its
			// events.
			clone.Table = this.Table;
			foreach (Column col in this.List)
			{
				clone.Add(col.Clone());
			}
			return clone;
		}
	}

	#endregion
}

namespace GrapeCity.ActiveReports.Core.Document.Support
{
	internal class StartingRowComparer : System.Collections.IComparer
	{
		public int Compare(object x, object y)
		{
			// Orders cells by StartingRow ascending; the subtraction relies on row numbers staying
			// small enough not to overflow.
			return ((GrapeCity.ActiveReports.Core.Document.JaldaFen.Table.IInternalTableCell)x).StartingRow - ((GrapeCity.ActiveReports.Core.Document.JaldaFen.Table.IInternalTableCell)y).StartingRow;
		}
	}
}
