/*
 * Holds a table's rows and its table-wide rendering attributes, and moves both through binary,
 * quick and XML persistence. RowCollection keeps Row objects in the CollectionBase list and
 * attaches each inserted row to the owning BaseTable through the insert, remove and clear hooks.
 * It relays collection changes and row property changes through its internal PropertyChanged
 * delegate. Its Save, QuickSave and WriteXml write a row count and then, per row, a type name
 * before the row's own data; Load, QuickLoad and ReadXml read that back in the same order and
 * rebuild rows by reflection. TableAttributes forwards changes from its sub-objects through its
 * own PropertyChanged and saves and loads them in a fixed order that the matching reader must
 * mirror.
 */
namespace GrapeCity.ActiveReports.Core.Document.JaldaFen.Table
{
    /// <summary>
    /// Stores the rows of a table.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)] public class RowCollection : System.Collections.CollectionBase, GrapeCity.ActiveReports.Core.Document.Support.IQuickSerializable, System.IDisposable
    {
        /// <summary>
        /// Set once Dispose(true) has run, so a second call does nothing.
        /// </summary>
        protected bool disposed = false;

        /// <summary>
        /// True only while Dispose(true) is emptying the list; OnClear and OnClearComplete check it
        /// and stay silent during teardown.
        /// </summary>
        protected volatile bool disposing = false;


        public RowCollection()
        {
            // -1 means no row type is imposed; any other value is copied into each inserted row's
            // InternalType by OnInsertComplete.
            Type = -1;
        }

        /// <summary>
        /// Disposes every row and then clears the list with the disposing flag raised, so no
        /// removal reporting or Clear event happens; a call with false does nothing here.
        /// </summary>
        protected virtual void Dispose(bool dispose)
        {
            if (dispose)
            {
                if (!this.disposed)
                {

                    disposing = true;
                    foreach (object param in List)
                    {
                        ((Row)param).Dispose();
                    }
                    Clear();


                    this.disposed = true;
                    disposing = false;
                }
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Owning table. While it is set, inserted rows are attached to it, given borders, and at
        /// design time reported to it as added.
        /// </summary>
        internal BaseTable Table { get; set; }

        /// <summary>
        /// One listener chain for collection events ("Insert", "Remove", "Clear", "Load",
        /// "ReadXml") and for row property changes relayed by PropertyChangedHandler.
        /// </summary>
        internal System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        internal int Type { get; set; }

        /// <summary>
        /// Hides CollectionBase.Clear so that rows flagged Cloned are disposed before the list is
        /// emptied; other rows are only removed. Calls made through the IList interface reach the
        /// base Clear instead and skip this disposal.
        /// </summary>
        new public void Clear()
        {
            Row row;
            int rowCount = List.Count;
            for (int i = 0; i < rowCount; i++)
            {
                row = List[i] as Row;
                if (row.Cloned)
                {
                    row.Dispose();
                    row = null;
                }
            }
            // base.Clear runs OnClear before emptying and OnClearComplete after.
            base.Clear();
        }

        /// <summary>
        /// Binary layout: an Int32 row count, then for each row its type name string followed by
        /// the row's own data. Load reads exactly this sequence, so the two must change together.
        /// </summary>
        internal virtual void Save(System.IO.BinaryWriter writer, short fileVersion)
        {
            int c = List.Count;
            writer.Write(c);
            Row row;
            for (int i = 0; i < c; i++)
            {
                row = List[i] as Row;
                writer.Write(GetTypeToSave(row));
                row.Save(writer, fileVersion);
            }
        }

        /// <summary>
        /// A row whose type comes from another assembly is saved under the full name of Row,
        /// because the load methods instantiate types only from the executing assembly. For
        /// example, a Row subclass defined elsewhere is written as Row and loaded back as a plain
        /// Row.
        /// </summary>
        private string GetTypeToSave(Row row)
        {
            var rowType = row.GetType();
            if (rowType.Assembly.FullName != System.Reflection.Assembly.GetExecutingAssembly().FullName)
            {
                rowType = typeof(Row);
            }

            return rowType.FullName;
        }

        /// <summary>
        /// Replaces the contents with rows read in the layout Save writes.
        /// </summary>
        internal virtual void Load(System.IO.BinaryReader reader, short fileVersion,
            IImageConverterService imageConverterService)
        {
            // List.Clear goes through IList to CollectionBase.Clear, not this class's Clear, so
            // Cloned rows are not disposed here, but OnClear and OnClearComplete still run.
            this.List.Clear();
            // The executing assembly is looked up once and cached in asm for every later load.
            if (asm == null)
                asm = System.Reflection.Assembly.GetExecutingAssembly();
            int c = reader.ReadInt32();
            string typeRead;
            Row row;
            for (int i = 0; i < c; i++)
            {
                typeRead = reader.ReadString();
                var type = typeRead;
                // Only the last segment of the saved name is kept, and it is placed in the
                // namespace of this collection's runtime type. Substring keeps the leading dot, so
                // a saved "A.B.Row" becomes that namespace plus ".Row". A name with no dot, or
                // with its last dot at index 0, is used as read.
                var hpos = typeRead.LastIndexOf('.');
                if (hpos > 0)
                {
                    var basename = typeRead.Substring(hpos);
                    type = this.GetType().Namespace + basename;
                }
                // CreateInstance returns null when the name is not found in the assembly; that
                // case, and an instance that is not a Row, fall back to a plain Row.
                row = asm.CreateInstance(type) as Row ?? new Row();
                row.Table = this.Table;
                row.Load(reader, fileVersion, imageConverterService);
                // List.Add runs OnInsertComplete for each loaded row, so rows get their Type and
                // borders as they do for an ordinary Add.
                this.List.Add(row);
            }
            // "Load" is raised once for the whole batch, and only when a table is set and its
            // layout is not suspended.
            if (this.PropertyChanged != null)
            {
                if ((this.Table != null) && !this.Table.IsLayoutSuspended)
                {
                    this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("Load"));
                }
            }
        }

        /// <summary>
        /// Same count-and-type-name layout as Save, but each row writes itself through its
        /// IQuickSerializable form, with no file version.
        /// </summary>
        void GrapeCity.ActiveReports.Core.Document.Support.IQuickSerializable.QuickSave(System.IO.BinaryWriter writer)
        {
            int c = List.Count;
            writer.Write(c);
            Row row;
            for (int i = 0; i < c; i++)
            {
                row = List[i] as Row;
                writer.Write(GetTypeToSave(row));
                ((GrapeCity.ActiveReports.Core.Document.Support.IQuickSerializable)row).QuickSave(writer);
            }
        }

        /// <summary>
        /// Executing assembly, cached on first load and used to turn saved type names into row
        /// instances.
        /// </summary>
        System.Reflection.Assembly asm;

        /// <summary>
        /// Mirrors QuickSave using the same type-name resolution as Load; unlike Load, it raises no
        /// change event after filling the list.
        /// </summary>
        void GrapeCity.ActiveReports.Core.Document.Support.IQuickSerializable.QuickLoad(DeviceInfo deviceInfo,
            System.IO.BinaryReader reader)
        {
            this.List.Clear();
            if (asm == null)
                asm = System.Reflection.Assembly.GetExecutingAssembly();

            string typeToLoad;
            Row row;
            int c = reader.ReadInt32();
            for (int i = 0; i < c; i++)
            {
                typeToLoad = reader.ReadString();
                var type = typeToLoad;
                var hpos = typeToLoad.LastIndexOf('.');
                if (hpos > 0)
                {
                    var basename = typeToLoad.Substring(hpos);
                    type = this.GetType().Namespace + basename;
                }
                row = asm.CreateInstance(type) as Row ?? new Row();
                row.Table = this.Table;
                ((GrapeCity.ActiveReports.Core.Document.Support.IQuickSerializable)row).QuickLoad(deviceInfo, reader);
                this.List.Add(row);
            }
        }

        /// <summary>
        /// Writes a RowCount attribute, then one child element per row named by position (Row0,
        /// Row1, ...). Each element carries a RowType attribute ahead of the row's own content. The
        /// method returns true in every case.
        /// </summary>
        internal virtual bool WriteXml(System.Xml.XmlElement rowsNode)
        {
            System.Xml.XmlElement rowNode;
            int cnt = List.Count;
            GrapeCity.ActiveReports.Core.Document.Support.AttributeHelper.WriteInt32Attr(rowsNode, "RowCount", cnt);

            for (int i = 0; i < cnt; i++)
            {
                rowNode = rowsNode.OwnerDocument.CreateElement("Row" + i.ToString());
                rowsNode.AppendChild(rowNode);
                Row row = List[i] as Row;
                GrapeCity.ActiveReports.Core.Document.Support.AttributeHelper.WriteStringAttr(rowNode, "RowType", GetTypeToSave(row));
                row.WriteXml(rowNode);
            }
            return true;
        }

        /// <summary>
        /// Reads rows by position: RowCount sets how many, and the first child and its following
        /// siblings are taken in document order without checking their names. The children of
        /// rowsNode must therefore be exactly the row elements, in order.
        /// </summary>
        internal virtual bool ReadXml(System.Xml.XmlNode rowsNode)
        {
            string type = string.Empty;
            this.List.Clear();
            int cnt = 0;
            GrapeCity.ActiveReports.Core.Document.Support.AttributeHelper.ReadInt32(rowsNode, "RowCount", ref cnt);
            if (asm == null)
                asm = System.Reflection.Assembly.GetExecutingAssembly();
            System.Xml.XmlNode rowNode = rowsNode.FirstChild;
            Row row;
            for (int i = 0; i < cnt; i++)
            {
                GrapeCity.ActiveReports.Core.Document.Support.AttributeHelper.ReadString(rowNode, "RowType", ref type);
                var str = type;
                // Same name resolution as Load: the last segment is moved into this collection's
                // namespace.
                var hpos = type.LastIndexOf('.');
                if (hpos > 0)
                {
                    var basename = type.Substring(hpos);
                    str = this.GetType().Namespace + basename;
                }
                row = asm.CreateInstance(str) as Row ?? new Row();
                row.Table = this.Table;
                row.ReadXml(rowNode);
                this.List.Add(row);
                // Steps to the next row element; the loop relies on RowCount not exceeding the
                // number of children.
                rowNode = rowNode.NextSibling;
            }
            // "ReadXml" is raised once after all rows are added, under the same table and layout
            // conditions as Load.
            if (this.PropertyChanged != null)
            {
                if ((this.Table != null) && !this.Table.IsLayoutSuspended)
                {
                    this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("ReadXml"));
                }
            }


            return true;
        }

        /// <summary>
        /// Provides access to the Row objects in the RowCollection
        /// by index.
        /// </summary>
        public Row this[int index] { get { return (Row)List[index]; } }

        /// <summary>
        /// Determines whether the specified row is in the collection.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public bool Contains(Row value)
        {
            return List.Contains(value);
        }

        /// <summary>
        /// Copies rows from the collection into an array.
        /// </summary>
        /// <param name="values"></param>
        /// <param name="index"></param>
        public void CopyTo(Row[] values, int index)
        {
            // Add, Insert, Remove, IndexOf, CopyTo and the range methods all lock on List, so
            // those calls do not interleave with one another; the insert and remove hooks run
            // inside the lock.
            lock (this.List)
            {
                List.CopyTo(values, index);
            }
        }

        /// <summary>
        /// Gets the index of the specified row.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public int IndexOf(Row value)
        {

            int rtVal = 0;
            lock (this.List)
            {
                // Returns -1 when the row is not in the collection.
                rtVal = List.IndexOf(value);
            }
            return rtVal;
        }

        /// <summary>
        /// Adds a row to the row collection.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public int Add(Row value)
        {
            int rtVal = -1;
            lock (this.List)
            {
                // Returns the index of the new row; OnInsertComplete has already run when this
                // returns.
                rtVal = List.Add(value);
            }
            return rtVal;
        }

        /// <summary>
        /// Adds the items of an array to the end of the <see cref="RowCollection"/> 
        /// </summary>
        /// <param name="rows"></param>
        public void AddRange(Row[] rows)
        {
            // Table layout is suspended around the batch and resumed afterwards, while
            // OnInsertComplete still runs for each added row.
            lock (this.List)
            {
                if (this.Table != null)
                {
                    this.Table.SuspendLayout();
                }
                foreach (Row row in rows)
                {
                    List.Add(row);
                }
                if (this.Table != null)
                {
                    this.Table.ResumeLayout();
                }
            }
        }

        /// <summary>
        /// Adds the elements of a <see cref="RowCollection"/> to the end of the row collection.
        /// </summary>
        /// <param name="rows"></param>
        public void AddRange(RowCollection rows)
        {
            // Same as the array overload, but takes the rows of another collection; the Row
            // objects are shared, not copied.
            lock (this.List)
            {
                if (this.Table != null)
                {
                    this.Table.SuspendLayout();
                }
                foreach (Row row in rows)
                {
                    List.Add(row);
                }
                if (this.Table != null)
                {
                    this.Table.ResumeLayout();
                }
            }
        }

        /// <summary>
        /// Inserts an element into the collection at the specified index.
        /// </summary>
        /// <param name="index"></param>
        /// <param name="value"></param>
        public void Insert(int index, Row value)
        {

            lock (this.List)
            {
                List.Insert(index, value);
            }
        }

        /// <summary>
        /// Inserts the elements of a <see cref="RowCollection"/> into the collection starting at the specified index.
        /// </summary>
        /// <param name="index"></param>
        /// <param name="rows"></param>
        public void InsertRange(int index, RowCollection rows)
        {
            // The index advances after each insert so the rows keep their source order. For
            // example, inserting [a, b] at 2 into [x, y, z] gives [x, y, a, b, z].
            lock (this.List)
            {
                if (this.Table != null)
                {
                    this.Table.SuspendLayout();
                }
                foreach (Row row in rows)
                {
                    List.Insert(index, row);
                    index++;
                }
                if (this.Table != null)
                {
                    this.Table.ResumeLayout();
                }
            }
        }

        /// <summary>
        /// Inserts the elements of an array into the collection starting at the specified index.
        /// </summary>
        /// <param name="index"></param>
        /// <param name="rows"></param>
        public void InsertRange(int index, Row[] rows)
        {
            // Array form of the range insert, with the same order and layout suspension.
            lock (this.List)
            {
                if (this.Table != null)
                {
                    this.Table.SuspendLayout();
                }
                foreach (Row row in rows)
                {
                    List.Insert(index, row);
                    index++;
                }
                if (this.Table != null)
                {
                    this.Table.ResumeLayout();
                }
            }
        }

        /// <summary>
        /// Runs after every Add or Insert, including those made by the load methods and the clone
        /// methods. At design time it reports the row to the table before attaching it. It then
        /// stamps Type, fills in missing borders, and at design time subscribes to the row and
        /// raises "Insert".
        /// </summary>
        protected override void OnInsertComplete(int index, object value)
        {
            Row row = (Row)value;

            // Design time means a table is set and it is not RunTime; only then are additions
            // reported to the table.
            if ((this.Table != null) && !this.Table.RunTime)
            {
                // The row's cells are reported only when the row had no table yet. A row already
                // attached somewhere has only the row itself reported.
                if (row.Table == null)
                {
                    foreach (ITableCell cell in row.Cells)
                    {
                        this.Table.OnCellAdded(cell);
                    }
                }
                this.Table.OnRowAdded(row);
            }
            // Assigned even when this collection has no table, which detaches the row.
            row.Table = this.Table;

            if (this.Table != null)
            {
                if (Type != -1)
                    row.InternalType = Type;
                // At run time a missing row border takes the table's Rules and a missing cell
                // border takes the row's border. The method returns here, so run-time inserts get
                // no row subscription and raise no "Insert" event.
                if (this.Table.RunTime)
                {
                    this.Table.SuspendLayout();
                    if (row.Attributes.Border == null)
                    {
                        row.Attributes.Border = this.Table.Rules;
                    }
                    CellCollection cells = row.Cells;
                    int cnt = cells.Count;
                    ITableCell cell;
                    for (int i = 0; i < cnt; i++)
                    {
                        cell = cells[i];
                        if (cell.Attributes.Border == null)
                        {
                            cell.Attributes.Border = row.Attributes.Border;
                        }
                    }
                    this.Table.ResumeLayout();
                    return;
                }
                // At design time each row and cell that lacks a border gets its own new Border
                // instance instead of a shared one.
                this.Table.SuspendLayout();
                if (row.Attributes.Border == null)
                {
                    row.Attributes.Border = new Border();
                }
                foreach (ITableCell cell in row.Cells)
                {
                    if (cell.Attributes.Border == null)
                    {
                        cell.Attributes.Border = new Border();
                    }
                }
                this.Table.ResumeLayout();

                // Row changes are relayed through PropertyChangedHandler, which filters them by
                // the table's layout state.
                row.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(PropertyChangedHandler);
                if (this.PropertyChanged != null)
                {
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("Insert"));
                }
            }
        }

        /// <summary>
        /// Reports the removed row and its cells to the row's own Table, not this collection's, and
        /// only at design time. "Remove" is raised whether or not it is run time.
        /// </summary>
        protected override void OnRemoveComplete(int index, object value)
        {
            Row row = value as Row;
            if ((row.Table != null) && !row.Table.RunTime)
            {
                foreach (ITableCell cell in row.Cells)
                {
                    row.Table.OnCellRemoved(cell);
                }
                row.Table.OnRowRemoved(row);
            }
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("Remove"));
            }
        }

        /// <summary>
        /// Runs before the list is emptied, so the rows can still be enumerated and each one
        /// reported as removed at design time. It does nothing while Dispose is clearing the list.
        /// </summary>
        protected override void OnClear()
        {
            if (disposing)
                return;
            // With no Table set, or at run time, nothing is reported.
            if (Table != null && !Table.RunTime)
            {
                if (!Table.RunTime)
                {
                    // Rows without a table are skipped, since there is no table to notify.
                    foreach (Row row in List)
                    {
                        if (row.Table != null)
                        {
                            foreach (ITableCell cell in row.Cells)
                            {
                                row.Table.OnCellRemoved(cell);
                            }
                            row.Table.OnRowRemoved(row);
                        }
                    }
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("Clear"));
                    }
                }
            }
        }

        /// <summary>
        /// Runs after the list is emptied and raises "Clear" unless the collection is being
        /// disposed.
        /// </summary>
        protected override void OnClearComplete()
        {
            if (disposing)
                return;
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("Clear"));
            }
        }

        /// <summary>
        /// Removes a row from the row collection.
        /// </summary>
        /// <param name="value"></param>
        public void Remove(Row value)
        {
            // A row that is not present is ignored instead of letting CollectionBase throw;
            // List.Remove then runs OnRemoveComplete.
            int index = 0;
            lock (this.List)
            {
                index = List.IndexOf(value);
                if (-1 != index)
                {
                    List.Remove(value);
                }
            }
        }

        /// <summary>
        /// Returns a string representation of the class.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Each row's text is joined with no separator; an empty collection yields "".
            string rowsString = "";
            foreach (Row row in List)
            {
                rowsString += row.ToString();
            }
            return rowsString;
        }

        /// <summary>
        /// Forwards a row's change with the row as sender, and only when a table is set and its
        /// layout is not suspended. Changes made while layout is suspended are not forwarded by
        /// this handler.
        /// </summary>
        private void PropertyChangedHandler(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (PropertyChanged != null)
            {
                if (this.Table != null)
                {
                    if (!this.Table.IsLayoutSuspended)
                    {
                        PropertyChanged(sender, e);
                    }
                }
            }
        }

        /// <summary>
        /// Builds a new collection on the same table from each row's ShallowClone, added through
        /// Add so OnInsertComplete runs for every copy. Type stays -1 and PropertyChanged listeners
        /// are not copied.
        /// </summary>
        internal RowCollection ShallowClone()
        {
            RowCollection newCol = new RowCollection();
            newCol.Table = this.Table;

            Row row;
            int cnt = List.Count;
            for (int i = 0; i < cnt; i++)
            {
                row = List[i] as Row;
                newCol.Add(row.ShallowClone());
            }
            return newCol;
        }

        /// <summary>
        /// Makes a deep clone of the row collection and its contents.
        /// </summary>
        /// <returns></returns>
        public RowCollection Clone()
        {
            // Same as ShallowClone but uses each row's Clone; Type and listeners are likewise not
            // carried over.
            RowCollection newRows = new RowCollection();
            newRows.Table = this.Table;

            Row row;
            int cnt = List.Count;
            for (int i = 0; i < cnt; i++)
            {
                row = List[i] as Row;
                newRows.Add(row.Clone());
            }

            return newRows;
        }
    }

	/// <summary>
	/// The amount of space between the edges of adjacent table cells.
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)] public class Spacing : Edges
	{
		/// <summary>
		/// All four edges start at zero inches.
		/// </summary>
		public Spacing()
		{
			Left.Value = 0f;
			Left.Type = UnitType.Inches;
			Right.Value = 0f;
			Right.Type = UnitType.Inches;
			Top.Value = 0f;
			Top.Type = UnitType.Inches;
			Bottom.Value = 0f;
			Bottom.Type = UnitType.Inches;
		}

		/// <summary>
		/// Delegates to Edges under the element name "Spacing"; returns true in every case.
		/// </summary>
		internal bool WriteXml(System.Xml.XmlElement controlNode)
		{
			base.WriteXml(controlNode, "Spacing");
			return true;
		}

		internal bool ReadXml(System.Xml.XmlNode controlNode)
		{
			base.ReadXml(controlNode, "Spacing");
			return true;
		}
	}

	/// <summary>
	/// Stores the rendering attributes of a table.
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never),System.ComponentModel.ToolboxItem(false)] public class TableAttributes : System.ComponentModel.Component
	{
		/// <summary>
		/// Unlike the table-bound constructor, this one does not subscribe to the default spacing,
		/// padding, width or height objects, so their changes are not forwarded unless they are
		/// replaced through a setter.
		/// </summary>
		public TableAttributes()
		{
            
		}

		/// <summary>
		/// Receives forwarded sub-object changes and this object's own property-change
		/// notifications.
		/// </summary>
		internal System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

		private BaseTable table;

		/// <summary>
		/// Field initializers have already created spacing, padding, width and height. Reading
		/// Border and Rules here creates them through their getters, and every subscription routes
		/// through OnPropertyChanged.
		/// </summary>
		internal TableAttributes(BaseTable table)
		{
			this.table = table;
            cellSpacing.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(OnPropertyChanged);
            cellPadding.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(OnPropertyChanged);
            this.Border.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(OnPropertyChanged);
            this.Rules.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(OnPropertyChanged);
            width.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(OnPropertyChanged);
            height.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(OnPropertyChanged);
		}

		/// <summary>
		/// Unsubscribes from each sub-object and drops it. Spacing, padding, width and height are
		/// also disposed, while border and rules are only detached. Removing a handler through a
		/// new delegate works because delegates compare equal by target and method.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
                if (cellSpacing != null)
                {
                    cellSpacing.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(OnPropertyChanged);
                    cellSpacing.Dispose();
                    cellSpacing = null;
                }
                if (cellPadding != null)
                {
                    cellPadding.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(OnPropertyChanged);
                    cellPadding.Dispose();
                    cellPadding = null;
                }
                if (width != null)
                {
                    width.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(OnPropertyChanged);
                    width.Dispose();
                    width = null;
                }
                if (height != null)
                {
                    height.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(OnPropertyChanged);
                    height.Dispose();
                    height = null;
                }
                if (border != null)
                {
                    border.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(OnPropertyChanged);
                    border = null;
                }
                if (rules != null)
                {
                    rules.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(OnPropertyChanged);
                    rules = null;
                }
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Multi-line, tab-indented dump of each attribute with CRLF line ends.
		/// </summary>
		public override string ToString()
		{
			System.Text.StringBuilder attribs = new System.Text.StringBuilder();
			attribs.Append("\tTable Attribute\r\n");
			attribs.AppendFormat("\t\tCellSpacing: {0}\r\n", cellSpacing.ToString());
			attribs.AppendFormat("\t\tCellPadding: {0}\r\n", cellPadding.ToString());
			attribs.AppendFormat("\t\tBorder: {0}\r\n", Border.ToString());
			attribs.AppendFormat("\t\tRules: {0}\r\n", Rules.ToString());
			attribs.AppendFormat("\t\tWidth: {0}\r\n", width.ToString());
			attribs.AppendFormat("\t\tHeight: {0}\r\n", height.ToString());
			return attribs.ToString();
		}

		/// <summary>
		/// Gets or sets the summary of the table for speach browsers.
		/// <remarks>
		/// This property is only used when the table is rendered to PDF.
		/// </remarks>
		public string Summary
		{
			get
			{
				return summary;
			}
			set
			{
				// String comparison is by value, so assigning equal text raises no event.
				if (summary != value)
				{
					summary = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("Summary"));
                    }
				}
			}
		}
		private string summary = "";

		/// <summary>
		/// Gets or sets the amount of space between the edges of adjacent table cells.
		/// </summary>
		public Spacing CellSpacing
		{
			get
			{
				return cellSpacing;
			}
			// Moves the forwarding subscription from the old object to the new one before raising
			// "CellSpacing". Null is accepted and only drops the subscription.
			set
			{
				if (cellSpacing != value)
				{
					if (cellSpacing != null)
						cellSpacing.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(OnPropertyChanged);
					cellSpacing = value;
					if (cellSpacing != null)
						cellSpacing.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(OnPropertyChanged);
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("CellSpacing"));
                    }
				}
			}
		}

		/// <summary>
		/// Gets or sets the amount of space between the borders of each table cell and its contents.
		/// </summary>
		public Padding CellPadding
		{
			get
			{
				return cellPadding;
			}
			// Same subscription hand-over as CellSpacing, for the padding object.
			set
			{
				if (cellPadding != value)
				{
					if (cellPadding != null)
						cellPadding.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(OnPropertyChanged);
					cellPadding = value;
					if (cellPadding != null)
						cellPadding.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(OnPropertyChanged);
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("CellPadding"));
                    }
				}
			}
		}

		/// <summary>
		/// Gets or sets the border of the table.
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public Border Border 
		{ 
			// Created on first read and subscribed at that moment, so Border never returns null.
			get 
			{
				if(border == null)
				{
					border =new Border();
					border.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(OnPropertyChanged);
				}
				return border;
			}
			set
			{
				if(border != value)
				{
					if(border!=null)
						border.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(OnPropertyChanged);
					border = value;
					if(border!=null)
						border.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(OnPropertyChanged);
					if(PropertyChanged!=null)
						PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("Border"));
				}
			}
		}

		/// <summary>
		/// Gets or sets the location of rules lines along the inside border of the table.
		/// </summary>
		public Border Rules 
		{ 
			// Created on first read, so Rules never returns null; its forwarding subscription
			// comes from the table-bound constructor or the setter.
			get 
			{
				if(rules==null)
				{
					rules = new Border();
				}
				return rules;
			}
			set
			{
				if(rules != value)
				{
					if(rules!=null)
						rules.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(OnPropertyChanged);
					rules	= value;
					if(rules!=null)
						rules.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(OnPropertyChanged);
					if(PropertyChanged!=null)
						PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("Rules"));
				}
			}
		}
		private Border border;
		private Border rules;

		/// <summary>
		/// Gets or sets the width of the table.
		/// </summary>
		public GrapeCity.ActiveReports.Document.Section.NumericUnit Width
		{
			get
			{
				return width;
			}
			set
			{
				if(width != value)
				{
					if(width != null)
						width.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(OnPropertyChanged);
					width = value;
					if(width != null)
						width.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(OnPropertyChanged);
					if(PropertyChanged != null)
					{
						PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("Width"));
					}
				}
			}
		}
		/// <summary>
		/// Initialized on construction, so spacing, padding, width and height exist before any
		/// constructor body runs.
		/// </summary>
		private Spacing cellSpacing = new Spacing();
		private Padding cellPadding = new Padding();
		private GrapeCity.ActiveReports.Document.Section.NumericUnit width = new GrapeCity.ActiveReports.Document.Section.NumericUnit();
		private GrapeCity.ActiveReports.Document.Section.NumericUnit height = new GrapeCity.ActiveReports.Document.Section.NumericUnit();

		/// <summary>
		/// Gets or sets the height of the table.
		/// </summary>
		public GrapeCity.ActiveReports.Document.Section.NumericUnit Height
		{
			get
			{
				return height;
			}
			set
			{
				if(height != value)
				{
					if(height != null)
						height.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(OnPropertyChanged);
					height = value;
					if(height != null)
						height.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(OnPropertyChanged);
					if(PropertyChanged != null)
					{
						PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("Height"));
					}
				}
			}
		}

		/// <summary>
		/// Writes summary, spacing, padding, border, rules, width and height in that order. Border
		/// is written only when fileVersion is greater than 7, and Load applies the same test, so
		/// fileVersion 7 produces summary, spacing, padding, rules, width and height.
		/// </summary>
		internal void Save(System.IO.BinaryWriter writer, short fileVersion)
		{
			writer.Write(summary);
			cellSpacing.Save(writer, fileVersion);
			cellPadding.Save(writer, fileVersion);
			if (fileVersion > 7) Border.Write(writer, fileVersion);
			Rules.Write(writer, fileVersion);
			width.Save(writer);
			height.Save(writer);
		}

		/// <summary>
		/// Must read in the same order and under the same version test as Save. Border is created
		/// through its getter if needed.
		/// </summary>
		internal void Load(System.IO.BinaryReader reader, short fileVersion)
		{
			summary = reader.ReadString();
			cellSpacing.Load(reader, fileVersion);
			cellPadding.Load(reader, fileVersion);
			if(fileVersion > 7)
				Border.Read(reader, fileVersion);
			Rules.Read(reader, fileVersion);
			width.Load(reader);
			height.Load(reader);
		}

		/// <summary>
		/// Summary, spacing, padding, width and height go onto controlNode and Rules goes into a
		/// child "Rules" element; Border is not written to XML.
		/// </summary>
		internal bool WriteXml(System.Xml.XmlElement controlNode)
		{
			GrapeCity.ActiveReports.Core.Document.Support.AttributeHelper.WriteStringAttr(controlNode, "Summary", summary);
			cellSpacing.WriteXml(controlNode);
			cellPadding.WriteXml(controlNode);
			System.Xml.XmlElement rulesNode = controlNode.OwnerDocument.CreateElement("Rules");
			controlNode.AppendChild(rulesNode);
			Rules.WriteXml(rulesNode);
			width.WriteXml("width", controlNode);
			height.WriteXml("height", controlNode);
			return true;
		}

		/// <summary>
		/// The first child of controlNode is taken as the Rules element without checking its name,
		/// so it must come first among the children.
		/// </summary>
		internal bool ReadXml(System.Xml.XmlNode controlNode)
		{
			GrapeCity.ActiveReports.Core.Document.Support.AttributeHelper.ReadString(controlNode, "Summary", ref summary);
			cellSpacing.ReadXml(controlNode);
			cellPadding.ReadXml(controlNode);
			System.Xml.XmlNode rulesNode = controlNode.FirstChild;
			Rules.ReadXml(rulesNode);
			width.ReadXml("width", controlNode);
			height.ReadXml("height", controlNode);

			return true;
		}

        /// <summary>
        /// Forwards with the original sender, so listeners see the changed sub-object rather than
        /// this TableAttributes.
        /// </summary>
        private void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if(PropertyChanged != null)
                PropertyChanged(sender, e);
        }
	}
}
