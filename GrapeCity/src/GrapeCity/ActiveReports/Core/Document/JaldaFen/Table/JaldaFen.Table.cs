/*
 * Holds the cells of a table row in a list and keeps each cell tied to its owning table. It also
 * describes per-cell padding, the site object that links a cell to its table, and a table column.
 * CellCollection wraps each added cell in a CellSite and fills in a missing border from the row.
 * At design time it tells the table about added and removed cells and relays the cells' property
 * changes. Binary, quick and XML serialization all write a type name before each cell. On load
 * they rebuild that name in the PageCell namespace and fall back to PageCell when no type is
 * found. Column exposes its own ISite and forwards container, design-mode and service lookups to
 * an optional parent site. It keeps its look and width in a lazily created ColumnAttributes.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Xml;

using GrapeCity.ActiveReports.Core.Document.Support;

namespace GrapeCity.ActiveReports.Core.Document.JaldaFen.Table
{
    #region CellCollection
    /// <summary>
    ///   Table のセルを追加/削除できるコレクション クラス
    /// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
    public class CellCollection : System.Collections.CollectionBase, IQuickSerializable, IDisposable
    {
        #region Private

        /// <summary>
        /// Raised with "Insert", "Remove" or "Clear" when the list changes. It also relays cell
        /// property changes through PropertyChangedHandler.
        /// </summary>
        internal PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Owning table. It is copied into each cell's CellSite, and its RunTime flag decides
        /// whether the table is notified and whether border and property-change wiring happens on
        /// insert.
        /// </summary>
        private BaseTable table;
        private Row row;
		/// <summary>
		/// disposing is true only while Dispose clears the list, so OnClear and OnClearComplete
		/// skip their notifications during teardown.
		/// </summary>
		protected bool disposed = false, disposing = false;
		/// <summary>
		/// Assembly that cell types are created from on load; it is looked up on first use and then
		/// reused.
		/// </summary>
		private Assembly asm;
		#endregion

        #region CellCollection

        public CellCollection()
        {
        }

		/// <summary>
		/// Runs at most once. It disposes every cell first and only then empties the list, so the
		/// cells are still reachable while they release their own resources.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (!disposed)
				{
					// Set before List.Clear so the clear hooks return early instead of calling the
					// table or raising "Clear".
					this.disposing = true;
					for(int i = 0; i < List.Count; i++)
					{
						(List[i] as ITableCell).Dispose();
					}
					// The second and third steps run only if no cell's Dispose threw; otherwise
					// disposed stays false and a later call would try again.
					List.Clear();
					this.disposed = true;
					this.disposing = false;
				}
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

        #endregion

        #region Table

        /// <summary>
        /// Write-only. Besides storing the table, it re-points every existing cell's CellSite at
        /// it, so cells added before the owner was known still report the right table.
        /// </summary>
        internal BaseTable Table
        {
            set
            {
                table = value;
                int coll_count = List.Count;
                // Each cell's Site is cast to CellSite, so every cell in the list must already
                // have gone through OnInsertComplete, which creates that site.
                for (int counter = 0; counter < coll_count; counter++)
                {
                    ((CellSite)(List[counter] as IInternalTableCell).Site).Table = table;
                }
			}
        }

        #endregion

        #region Row

        /// <summary>
        /// Write-only. It stores the row and takes the table from row.Table, then updates every
        /// cell site as the Table setter does. A null value throws at row.Table.
        /// </summary>
        internal Row Row
        {
            set
            {
                row = value;
                table = row.Table;
                int coll_count = List.Count;

                for (int counter = 0; counter < coll_count; counter++)
                {
                    ((CellSite)(List[counter] as IInternalTableCell).Site).Table = table;
                }
            }
        }

        #endregion


        #region Save

        /// <summary>
        /// Writes the cell count as an Int32 and then, for each cell, a type-name string followed
        /// by the cell's own data. Load reads the same layout back in the same order.
        /// </summary>
        internal void Save(BinaryWriter writer, short fileVersion)
        {
            int coll_count = List.Count;
            writer.Write(coll_count);
            for (int counter = 0; counter < coll_count; counter++)
            {
                var cell = List[counter] as IInternalTableCell;
                // The type name comes first so that Load can create the right cell class before
                // handing the reader to it.
                writer.Write(GetTypeToSave(cell));
                cell.Save(writer, fileVersion);
            }
        }

        /// <summary>
        /// Returns the cell's full type name. A cell whose type lives outside the executing
        /// assembly is saved under the PageCell name, because Load only creates types from this
        /// assembly.
        /// </summary>
        private string GetTypeToSave(IInternalTableCell cell)
        {
            var cellType = cell.GetType();
            if (cellType.Assembly.FullName != Assembly.GetExecutingAssembly().FullName)
                cellType = typeof(GrapeCity.ActiveReports.Document.Section.PageCell);
            return cellType.FullName;
        }

        #endregion

            #region Load

        /// <summary>
        /// Replaces the whole contents with the cells read from the stream. Each Add goes through
        /// OnInsertComplete, so sites and events are wired as for added cells.
        /// </summary>
        internal void Load(BinaryReader reader, short fileVersion, IImageConverterService imageConverterService)
        {
            List.Clear();
            if (asm == null)
                asm = Assembly.GetExecutingAssembly();
            int coll_count = reader.ReadInt32();
            for (int counter = 0; counter < coll_count; counter++)
            {
                var typeFullName = reader.ReadString();
                var newTypeName = typeFullName;
                // Only the part of the name from the last dot on is kept and moved into PageCell's
                // namespace. For example, "X.Y.Z" keeps ".Z" and becomes that namespace plus ".Z".
                // A name with no dot, or with a dot only at index 0, is used as read.
                var lastDot = typeFullName.LastIndexOf('.');
                if(lastDot > 0)
                {
                    var typeName = typeFullName.Substring(lastDot);
                    newTypeName = typeof(GrapeCity.ActiveReports.Document.Section.PageCell).Namespace + typeName;
                }
                // CreateInstance returns null when no type of that name exists in the executing
                // assembly, and a PageCell is built instead. The stream is then read as that
                // cell's data.
                var cell = asm.CreateInstance(newTypeName) as IInternalTableCell ?? new GrapeCity.ActiveReports.Document.Section.PageCell();
                cell.Load(reader, fileVersion, imageConverterService);
                List.Add(cell);
            }
        }

		/// <summary>
		/// Uses the same layout as Save but always passes version 13, so QuickLoad must read with
		/// that same value.
		/// </summary>
		void IQuickSerializable.QuickSave(BinaryWriter writer)
		{
			int coll_count = List.Count;
			writer.Write(coll_count);

			for (int counter = 0; counter < coll_count; counter++)
			{
				var cell = List[counter] as IInternalTableCell;
				writer.Write(GetTypeToSave(cell));
				cell.Save(writer, 13);
			}
		}

		/// <summary>
		/// Mirror of Load for the quick format. It reads each cell with version 13 and no image
		/// converter, so it matches only data written by QuickSave.
		/// </summary>
		void IQuickSerializable.QuickLoad(DeviceInfo deviceInfo, BinaryReader reader)
		{
			List.Clear();
			if (asm == null)
				asm = Assembly.GetExecutingAssembly();
			int coll_count = reader.ReadInt32();

			for (int counter = 0; counter < coll_count; counter++)
			{
				var typeFullName = reader.ReadString();
                var newTypeName = typeFullName;
                var lastDot = typeFullName.LastIndexOf('.');
                if(lastDot > 0)
                {
                    var typeName = typeFullName.Substring(lastDot);
                    newTypeName = typeof(GrapeCity.ActiveReports.Document.Section.PageCell).Namespace + typeName;
                }
				var cell = asm.CreateInstance(newTypeName) as IInternalTableCell ?? new GrapeCity.ActiveReports.Document.Section.PageCell();
				cell.Load(reader, 13, null);
				List.Add(cell);
			}
		}

#endregion

        #region WriteXml/ReadXml

        /// <summary>
        /// Writes a CellCount attribute and one child element per cell, named "Cell" plus its
        /// index. For example, three cells give Cell0, Cell1 and Cell2, each with a CellFullName
        /// attribute and the cell's own content.
        /// </summary>
        internal bool WriteXml(XmlElement cellsNode)
        {
			XmlElement cellNode;
			IInternalTableCell cell;

			int cellCount = List.Count;
			AttributeHelper.WriteInt32Attr(cellsNode, "CellCount", cellCount);

			for (int indexCell = 0; indexCell < cellCount; indexCell++)
			{
				cellNode =cellsNode.OwnerDocument.CreateElement("Cell" + indexCell.ToString());
				cellsNode.AppendChild(cellNode);
                cell = List[indexCell] as IInternalTableCell;
                AttributeHelper.WriteStringAttr(cellNode, "CellFullName", GetTypeToSave(cell));
				cell.WriteXml(cellNode);	//invoked every item's WriteXml	
		    }
			return true;
		}

        /// <summary>
        /// Rebuilds the list from the CellCount attribute and the child elements read in order.
        /// Type names are remapped the same way Load remaps them.
        /// </summary>
        internal bool ReadXml(XmlNode cellsNode)
        {
			string typeName = string.Empty;
            
			List.Clear();
			if (asm == null)
				asm = Assembly.GetExecutingAssembly();

			int cellCount = 0;
			// If the attribute is absent, cellCount is expected to stay 0, leaving the list empty.
			AttributeHelper.ReadInt32(cellsNode, "CellCount", ref cellCount);
			// Children are walked by sibling order rather than by their Cell0, Cell1… names, so
			// the element order in the XML sets the cell order.
			XmlNode cellNode = cellsNode.FirstChild;
			for (int indexCell = 0; indexCell < cellCount; indexCell++)
			{
                // typeName is declared outside the loop, so if a node lacks CellFullName the
                // previous cell's type name is expected to carry over.
                AttributeHelper.ReadString(cellNode, "CellFullName", ref typeName);
                var newTypeName = typeName;
                var lastDot = typeName.LastIndexOf('.');
                if(lastDot > 0)
                {
                    var typeShortName = typeName.Substring(lastDot);
                    newTypeName = typeof(GrapeCity.ActiveReports.Document.Section.PageCell).Namespace + typeShortName;
                }
				IInternalTableCell cell = asm.CreateInstance(newTypeName) as IInternalTableCell ?? new GrapeCity.ActiveReports.Document.Section.PageCell();
				cell.ReadXml(cellNode);
				List.Add(cell);
				cellNode = cellNode.NextSibling;
			}
			return true;
		}
        #endregion

        #region Properties & Methods

    	public ITableCell this[int index]
        {
			get
			{
				return (ITableCell)List[index];
			}
        }

        /// <summary>
        ///   指定された要素がこのコレクションに含まれているかどうかを確認します。
        /// </summary>
        /// 
        /// <param name="value">
        ///   このコレクションに含まれているかどうかを確認するオブジェクト。
        /// </param>
        /// 
        ///<returns>
        ///   指定された要素がこのコレクションに含まれている場合は true。それ以外の場合は false。
        ///</returns>
        public bool Contains(ITableCell value)
        {
            return (List.Contains(value));
        }

        /// <summary>
        ///   このコレクションの内容を、指定した配列の指定したインデックスからコピーします。
        /// </summary>
        /// 
        /// <param name="values">
        ///   このコレクションに含まれている要素のコピーの貯蔵先となる、ITableCell の 1 次元の配列。
        /// </param>
        /// 
        /// <param name="index">
        ///   指定した配列へのコピーの開始として使用される、配列の 0 から始まるインデックス。
        /// </param>
        public void CopyTo(ITableCell[] values, int index)
        {
            // These locks use the inner list as the monitor. Other members that touch List without
            // locking, such as the indexer and ToString, are not covered by them.
            lock (List)
            {
                List.CopyTo(values, index);
            }
        }

        /// <summary>
        ///   指定された要素が検出された場合は、
        ///   コレクション内の指定された要素のインデックス。
        /// </summary>
        /// 
        /// <param name="value">
        ///   コレクション内で探すオブジェクト。
        /// </param>
        /// 
        /// <returns>
        ///   コレクション内の value のインデックス、見つからない場合は -1。
        /// </returns>
        public int IndexOf(ITableCell value)
        {
            int return_val = 0;
            lock (List)
            {
                return_val = List.IndexOf(value);
            }
            return return_val;
        }

        /// <summary>
        ///   コレクションの末尾に項目を追加します。
        /// </summary>
        /// 
        /// <param name="value">
        ///   このコレクションに追加する ITableCell。
        /// </param>
        public int Add(ITableCell value)
        {
            int return_val = -1;

            lock (List)
            {
                // When the row has a border and the new cell has none, the cell gets its own
                // Border filled by copying the row's. Cells that already have a border keep it.
                if (row != null)
                {
                    if (row.Border != null)
                    {
                        if (value.Attributes.Border == null)
                        {
                            value.Attributes.Border = new Border();
                            row.Border.CopyTo(value.Attributes.Border);
                        }
                    }
                }
                // List.Add triggers OnInsertComplete, which creates the cell's CellSite and may
                // notify the table. The returned value is the cell's index.
                return_val = List.Add(value);
            }
            return return_val;
        }

        /// <summary>
        /// Runs the same border fill as Add for each array element and appends the cells in array
        /// order.
        /// </summary>
        public void AddRange(ITableCell[] cells)
        {
            lock (List)
            {
                for (int counter = 0; counter < cells.Length; counter++)
                {
                    var cell = cells[counter];
                    if (row != null && row.Border != null)
                    {
                        if (cell.Attributes.Border == null)
                        {
                            cell.Attributes.Border = new Border();
                            row.Border.CopyTo(cell.Attributes.Border);
                        }
                    }
                    List.Add(cell);
                }
            }
        }

        /// <summary>
        /// Copies from another collection by index. The cells are shared, not cloned, so the same
        /// cell objects end up in both collections.
        /// </summary>
        public void AddRange(CellCollection cells)
        {
            lock (List)
            {
                for (int counter = 0; counter < cells.Count; counter++)
                {
                    var cell = cells[counter];
                    if (row != null && row.Border != null)
                    {
                        if (cell.Attributes.Border == null)
                        {
                            cell.Attributes.Border = new Border();
                            row.Border.CopyTo(cell.Attributes.Border);
                        }
                    }
                    List.Add(cell);
                }
            }
        }

        /// <summary>
        ///   指定されたインデックス位置にあるコレクションに項目を挿入します。
        /// </summary>
        /// 
        /// <param name="index">
        ///   新しい要素を挿入する位置の、0 から始まるインデックス。
        /// </param>
        /// 
        /// <param name="value">
        ///   このコレクションに挿入する ITableCell。
        /// </param>
        public void Insert(Int32 index, ITableCell value)
        {
            lock (List)
            {
                if (row != null && row.Border != null)
                {
                    if (value.Attributes.Border == null)
                    {
                        value.Attributes.Border = new Border();
                        row.Border.CopyTo(value.Attributes.Border);
                    }
                }
                List.Insert(index, value);
            }
        }

        /// <summary>
        /// index is advanced after each insert so the cells keep their source order. For example,
        /// inserting [a, b] at 2 puts a at 2 and b at 3.
        /// </summary>
        public void InsertRange(int index, CellCollection cells)
        {
            lock (List)
            {
                for (int counter = 0; counter < cells.Count; counter++)
                {
                    var cell = cells[counter];
                    if (row != null && row.Border != null)
                    {
                        if (cell.Attributes.Border == null)
                        {
                            cell.Attributes.Border = new Border();
                            row.Border.CopyTo(cell.Attributes.Border);
                        }
                    }
                    List.Insert(index, cell);
                    index++;
                }
            }
        }

        /// <summary>
        /// Array form of InsertRange, with the same border fill and the same order rule.
        /// </summary>
        public void InsertRange(int index, ITableCell[] cells)
        {
            lock (List)
            {
                for (int counter = 0; counter < cells.Length; counter++)
                {
                    var cell = cells[counter];
                    if (row != null && row.Border != null)
                    {
                        if (cell.Attributes.Border == null)
                        {
                            cell.Attributes.Border = new Border();
                            row.Border.CopyTo(cell.Attributes.Border);
                        }
                    }
                    List.Insert(index, cell);
                    index++;
                }
            }
        }

        /// <summary>
        ///   コレクションから最初に出現する特定のオブジェクトを削除します。
        /// </summary>
        /// 
        /// <param name="value">
        ///   コレクションから削除する オブジェクト。
        /// </param>
        public void Remove(Object value)
        {
            // When value is not in the list, nothing is removed and no Remove notification is
            // raised.
            int pos = 0;
            lock (List)
            {
                pos = List.IndexOf(value);

                if (-1 != pos)
                {
                    List.Remove(value);
                }
            }
        }


        #endregion

        #region Events

        /// <summary>
        /// 追加完了時の処理
        /// </summary>
        /// <param name="index">追加された場所</param>
        /// <param name="value">追加された値</param>
        protected override void OnInsertComplete(int index, Object value)
        {
			// Both casts are taken from the same object: cll is used for setting the site and cl
			// for notifications and borders.
			IInternalTableCell cll = value as IInternalTableCell;
            ITableCell cl = value as ITableCell;
            // Any exception from the table's OnCellAdded or from creating the site is caught and
            // dropped. The cell then stays in the list even if its site was never set.
            try
            {
                if (table != null)
                {
                    if (!table.RunTime)
                    {
                        table.OnCellAdded(cl);
                    }
                }
                // Each insert gives the cell a new CellSite bound to the current table, which may
                // be null if no table has been set yet.
                cll.Site = new CellSite(table, cl);
            }
            catch (Exception )
            {
            }

            if (table != null)
            {
                // At run time a cell with no border shares the row's border object by reference
                // rather than copying it. Cells added through Add with a bordered row already have
                // a copied border here.
                if (table.RunTime)
                {
                    if (cl.Attributes.Border == null && row != null)
                    {
                        cl.Attributes.Border = row.Attributes.Border;
                    }
                }
                else
                {
                    // At design time the collection subscribes to the cell's changes, so edits to
                    // any cell reach PropertyChanged through PropertyChangedHandler.
                    cl.PropertyChanged += new PropertyChangedEventHandler(PropertyChangedHandler);
                    // リスト追加イベント発行
                    if (PropertyChanged != null)
                        PropertyChanged(this, new PropertyChangedEventArgs("Insert"));
                }
            }

        }

        /// <summary>
        /// 削除完了時の処理
        /// </summary>
        /// <param name="index">削除された場所</param>
        /// <param name="value">削除された値</param>
        protected override void OnRemoveComplete(int index, Object value)
        {
            // The table is notified only at design time, but the handler is detached and "Remove"
            // is raised in every case.
            if (table != null)
            {
                if (!table.RunTime)
                {
                    table.OnCellRemoved((ITableCell)value);
                }
            }
            ((ITableCell)value).PropertyChanged -= new PropertyChangedEventHandler(PropertyChangedHandler);

            // リスト削除イベント発行
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs("Remove"));
        }

        /// <summary>
        /// Runs before the list is emptied, so every cell can still be read and reported to the
        /// table as removed. It is skipped while Dispose is clearing.
        /// </summary>
        protected override void OnClear()
        {
            if (disposing )
                return;

            if (table != null)
            {
                if (!table.RunTime)
                {
                    for (int counter = 0; counter < List.Count; counter++)
                    {
                        table.OnCellRemoved(List[counter] as ITableCell);
                    }

                }
            }
        }

        /// <summary>
        /// Raises "Clear" after the list is empty, but only outside Dispose.
        /// </summary>
        protected override void OnClearComplete( )
        {
            if (disposing)
                return;
            // リストクリアイベント発行
            if (!disposing)
            {
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("Clear"));
            }
        }
        #endregion

        #region ToString()

        /// <summary>
        /// Joins each cell's ToString with no separator, so an empty collection gives an empty
        /// string.
        /// </summary>
        public override string ToString()
        {
            string strAll = "";

            for (int counter = 0; counter < List.Count; counter++)
            {
                ITableCell cell = List[counter] as ITableCell;
                strAll += cell.ToString();
            }
            return strAll;
        }

        #endregion

        #region PropertyChangedHandler

        /// <summary>
        /// Forwards a cell's change with the cell as sender. It does so only while a table is set
        /// and its layout is not suspended; otherwise the change is dropped, not queued.
        /// </summary>
        private void PropertyChangedHandler(object sender, PropertyChangedEventArgs e)
        {
            if (PropertyChanged != null)
            {
                if (table != null)
                {
                    if (!table.IsLayoutSuspended)
                    {
                        PropertyChanged(sender, e);
                    }
                }
            }
        }

        #endregion

		#region ShallowClone

		/// <summary>
		/// Builds a new collection with the same table but no row, so Add does no border fill. Each
		/// cell is replaced by its ShallowClone.
		/// </summary>
		internal CellCollection ShallowClone()
		{
			// Each added clone goes through OnInsertComplete, so it gets a new CellSite for the
			// copied table.
			CellCollection cells = new CellCollection();
			cells.table = table;
			for (int counter = 0; counter < List.Count; counter++)
			{
				var cell = List[counter] as IInternalTableCell;
				cells.Add(cell.ShallowClone() as ITableCell);
			}
			return cells;
		}

		#endregion
        #region Clone()

		/// <summary>
		/// Same as ShallowClone but uses each cell's Clone. The result has no row, so later adds to
		/// it get no row border.
		/// </summary>
		public CellCollection Clone()
		{
            
			CellCollection cells = new CellCollection();
			cells.table = table;
			for(int counter = 0; counter < List.Count; counter++)
			{
				ITableCell cell = List[counter] as ITableCell;
				cells.Add(cell.Clone());
			}
			return cells;
		}
		#endregion
    }


    #endregion

    #region CellPadding
    /// <summary>
    /// セルのパディングのクラス
    /// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
    public class CellPadding : Padding
    {
        #region Private

        /// <summary>
        /// Defaults to true, matching the DefaultValue attribute on SameAsWholeTable.
        /// </summary>
        bool sameAsWholeTable = true;

        #endregion Private

        #region Public

        #region SameAsWholeTable
        /// <summary>
        ///   テーブル全体と同じパディングを使用するかどうか
        /// </summary>
        [DefaultValue(true)]
        public bool SameAsWholeTable
        {
            get
            {
                return sameAsWholeTable;

            }
            // Raises PropertyChanged only when the value actually changes, so setting the same
            // value twice gives one event at most.
            set
            {
                if (sameAsWholeTable != value)
                {
                    sameAsWholeTable = value;
                    if (PropertyChanged != null)
                        PropertyChanged(this, new PropertyChangedEventArgs("SameAsWholeTable"));
                }
            }
        }
        #endregion SameAsWholeTable

        #endregion Public

        #region WriteXml/ReadXml

        /// <summary>
        /// Writes the base padding attributes and then adds SameAsWholeTable to the same element.
        /// </summary>
        internal bool WriteXml(XmlElement controlNode)
        {
            base.WriteXml(controlNode);

            // SameAsWholeTable		
            AttributeHelper.WriteBoolAttr(controlNode, "SameAsWholeTable", sameAsWholeTable);
            return true;
        }

        internal bool ReadXml(XmlNode controlNode)
        {
            base.ReadXml(controlNode);

            // SameAsWholeTable		
            AttributeHelper.ReadBool(controlNode, "SameAsWholeTable", ref sameAsWholeTable);
            return true;
        }

        #endregion

        #region Save / Load

        /// <summary>
        /// Writes the base padding first and then one bool. Load must read in this same order, or
        /// the following data would be misaligned.
        /// </summary>
        internal override void Save(BinaryWriter writer, short fileVersion)
        {
            base.Save(writer, fileVersion);
            writer.Write(sameAsWholeTable);
		}

        /// <summary>
        /// Reads the base padding and then the bool, mirroring Save.
        /// </summary>
        internal override void Load(BinaryReader reader, short fileVersion)
        {
            base.Load(reader, fileVersion);
            sameAsWholeTable = reader.ReadBoolean();
        }

        #endregion Save/Load
    }
    #endregion 
}
namespace GrapeCity.ActiveReports.Core.Document.Support
{
	/// <summary>
	/// Links one cell to its table. CellCollection creates one per inserted cell and re-targets its
	/// Table when the collection's table or row changes.
	/// </summary>
	internal class CellSite : GrapeCity.ActiveReports.Core.Document.JaldaFen.Table.ICellSite, IDisposable
	{
		protected bool isDisposed ;
		internal GrapeCity.ActiveReports.Core.Document.JaldaFen.Table.BaseTable table;
		private GrapeCity.ActiveReports.Core.Document.JaldaFen.Table.ITableCell tableCell;

		public CellSite(GrapeCity.ActiveReports.Core.Document.JaldaFen.Table.BaseTable table,
			GrapeCity.ActiveReports.Core.Document.JaldaFen.Table.ITableCell tableCell):base()
		{
			this.table = table;
			this.tableCell = tableCell;
		}

		public GrapeCity.ActiveReports.Core.Document.JaldaFen.Table.BaseTable Table
		{
			get
			{
				return table;
			}
			set
			{
				table = value;
			}
		}

		public GrapeCity.ActiveReports.Core.Document.JaldaFen.Table.ITableCell TableCell
		{
			get
			{
				return tableCell;
			}
		}


		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Clears both references once. Later calls do nothing, and afterwards Table and TableCell
		/// return null.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				if ( !this.isDisposed)
				{
					this.table = null;
					this.tableCell = null;
					this.isDisposed = true;
				}
			}
		}
    }
}
namespace GrapeCity.ActiveReports.Core.Document.JaldaFen.Table
{
    #region Column

    /// <summary>
    /// A table column that acts as its own component site. Its look and width live in
    /// ColumnAttributes, and container, design mode and services come from an optional parent site.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    [ToolboxItem(false)]
    public class Column : IComponent, IDisposable, ISite, IServiceProvider
    {
        #region Private
		internal PropertyChangedEventHandler PropertyChanged;
		private BaseTable table;
        private ColumnAttributes attributes;
        /// <summary>
        /// True for a column built by ShallowClone, whose attributes object is shared with the
        /// source column.
        /// </summary>
        private bool shallowClone;

		private bool disposed = false;
		private EventHandler disposedEventHandler;

		private string name = "Column";
		private ISite parentSite = null;
        #endregion

        #region Column

        /// <summary>
        /// Reading Attributes here creates the attributes object with no table yet and sets its
        /// width unit to inches. Table is expected to be assigned afterwards.
        /// </summary>
        public Column()
        {
            this.Attributes.Width.Type = UnitType.Inches;
            this.Attributes.PropertyChanged += new PropertyChangedEventHandler(OnPropertyChanged);
        }
		
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		
		/// <summary>
		/// Disposes the attributes only when this column owns them. A shallow clone just drops its
		/// reference, so the source column's shared attributes stay usable. Disposed is raised
		/// once, on the first call.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if( disposing )
			{
				if( !disposed )
				{
					if (this.attributes != null)
					{
						if (!shallowClone)
						{
							this.attributes.PropertyChanged -= new PropertyChangedEventHandler(OnPropertyChanged);
							this.attributes.Dispose();
						}
						this.attributes= null;
					}
					if (this.disposedEventHandler != null)
					{
						this.disposedEventHandler(this, EventArgs.Empty);
					}
					this.disposed = true;
				}
			}
		}
        #endregion
        #region ParentSite
        internal virtual ISite ParentSite
        {
            set
            {
                this.parentSite = value;
            }
            get
            {
                return this.parentSite;
            }
        }
        #endregion
        #region ISite implementation

        /// <summary>
        /// The column is always its own site, and assignments through IComponent.Site are ignored.
        /// </summary>
        ISite IComponent.Site
        {
            get
            {
                return this;
            }
            set
            {
            }
        }

		/// <summary>
		/// Gets the component associated with the <see cref='IComponent'/>.
		/// </summary>
		IComponent ISite.Component 
        {
			get { return this; }
        }

		/// <summary>
		/// Gets the container for the Column. Returns a null if not container is associated with the Column.
		/// </summary>
		IContainer ISite.Container 
        {
            // With no parent site the column has no container. Otherwise the parent's container is
            // returned.
            get 
            { 
                if (this.parentSite == null)
                {
                    return null;
                }
                else
                {
                    return this.parentSite.Container; 
                }
            }
        }

		/// <summary>
		/// Determines if the Column is in design mode. 
		/// </summary>
		bool ISite.DesignMode 
        {
            get 
            { 
                // With no parent site the column reports that it is not in design mode.
                if (this.parentSite == null)
                {
                    return false;
                }
                else
                {
                    return this.parentSite.DesignMode; 
                }
            }
        }

		/// <summary>
		/// Gets or sets the name of the Column. 
		/// </summary>
		string ISite.Name 
        {
			get { return this.name; }
			set { this.name = value; }
        }

		/// <summary>
		/// Gets a service object of the given type.
		/// </summary>
		object IServiceProvider.GetService(Type serviceType) 
        {
            // Services are looked up only through the parent site, and the lookup returns null
            // when there is none.
            if (this.parentSite == null)
            {
                return null;
            }
            else
            {
                return this.parentSite.GetService(serviceType);
            }
        }
        #endregion
        #region Appearance category

        #region Font

        /// <summary>
        ///   Font of the column.
        ///   列のフォント。
        /// </summary>
        [DefaultValue(typeof(GrapeCity.ActiveReports.Document.Drawing.Font), "Arial")]
        [Category("Appearance")]
        public GrapeCity.ActiveReports.Document.Drawing.Font Font
        {
            get
            {
                return Attributes.Font;
            }
            set
            {
                Attributes.Font = value;
            }
        }
        #endregion Font

        #region BackColor

        /// <summary>
        ///   Background Color of column.
        ///   列の背景色。
        /// </summary>
        [DefaultValue(typeof(Color), "Transparent")]
        [Category("Appearance")]
        public Color BackColor
        {
            get
            {
                return Attributes.BackColor;
            }
            set
            {
                Attributes.BackColor = value;
            }
        }

        #endregion BackColor

        #region ForeColor

        /// <summary>
        ///   Foreground color of column.
        ///   列の前景色。
        /// </summary>
        [DefaultValue(typeof(Color), "Black")]
        [Category("Appearance")]
        public Color ForeColor
        {
            get
            {
                return Attributes.ForeColor;
            }
            set
            {
                Attributes.ForeColor = value;
            }
        }

        #endregion ForeColor

        #region Width
        /// <summary>
        ///   The width of the column in inches; -1 sets an automatic width.
        ///   列の幅（インチ）。-1 の場合は自動幅になります。
        /// </summary>
        [DefaultValue(.25f)]
        [Category("Layout")]
        public float Width
        {
            get
            {
				return this.Attributes.Width.Value;
            }
            set
            {
				// -1 switches the unit to Auto and stores -1; any other value is stored as inches.
				// For example, 2 gives 2 inches, while -1 gives an automatic width and the getter
				// returns -1.
				if( value == -1 )
				{
					this.Attributes.Width.Type = UnitType.Auto;
					this.Attributes.Width.Value = -1;
				}
				else
				{
                    this.Attributes.Width.Type = UnitType.Inches;
					this.Attributes.Width.Value = value;
				}

            }
        }
        #endregion Width

        #region Border
        /// <summary>
        ///   列の境界線
        /// </summary>
        [Category("Appearance")]
        public Border Border
        {
            get
            {
                return Attributes.Border;
            }
            set
            {
                Attributes.Border = value;
            }
        }
        #endregion Border
        #endregion Appearance category

        #region Table

        /// <summary>
        /// Write-only. It stores the table and passes it on to the attributes if they already
        /// exist. If they do not, the Attributes getter picks up the table when it creates them.
        /// </summary>
        internal BaseTable Table
        {
            set
            {
                table = value;
                if (attributes != null)
                {
                    attributes.table = table;
                }
            }
        }

        #endregion

        #region Attributes

        /// <summary>
        /// Created on first access with back-references to this column and its current table. The
        /// constructor already accesses it, so it is normally never null afterwards.
        /// </summary>
        [Browsable(false)]
        public ColumnAttributes Attributes
        {
            get
            {
                if (attributes == null)
                {
                    attributes = new ColumnAttributes();
                    attributes.column = this;
                    attributes.table = table;
                }
                return attributes;
            }
        }

        #endregion

        #region Save
        /// <summary>
        /// The column's binary form is exactly its attributes' binary form.
        /// </summary>
        internal void Save(BinaryWriter writer, short fileVersion)
        {
            Attributes.Save(writer, fileVersion);
        }
        #endregion

        #region Load
        internal void Load(BinaryReader reader, short fileVersion)
        {
            Attributes.Load(reader, fileVersion);
        }
        #endregion

        #region WriteXml/ReadXml

        /// <summary>
        /// The column writes no element of its own; its attributes are written straight into the
        /// element it is given.
        /// </summary>
        internal bool WriteXml(XmlElement rowNode)
        {
            Attributes.WriteXml(rowNode);
            return true;
        }

        internal bool ReadXml(XmlNode rowNode)
        {
            Attributes.ReadXml(rowNode);
            return true;
        }

        #endregion

		#region Disposed
		/// <summary>
		/// Component Disposed event.
		/// </summary>
		[Browsable(false)]
		public event EventHandler Disposed
		{
			// Adds the handler without a lock: it combines delegates and retries the
			// compare-exchange until no other thread has changed the field in between.
			add
			{
				EventHandler handlerTemp = disposedEventHandler;
				EventHandler handlerOld;
				do
				{
					handlerOld = handlerTemp;
					EventHandler handlerNew = (EventHandler) Delegate.Combine(handlerOld, value);
					handlerTemp = Interlocked.CompareExchange<EventHandler>(ref disposedEventHandler, handlerNew, handlerOld);
				}while (handlerTemp != handlerOld);
			}
			remove
			{
				// Same retry loop as add, but removing the handler. Removing a handler that was
				// never added leaves the delegate unchanged.
				EventHandler handlerTemp = disposedEventHandler;
				EventHandler handlerOld;
				do
				{
					handlerOld = handlerTemp;
					EventHandler handlerNew = (EventHandler) Delegate.Remove(handlerOld, value);
					handlerTemp = Interlocked.CompareExchange<EventHandler>(ref disposedEventHandler, handlerNew, handlerOld);
				}while (handlerTemp != handlerOld);
			}
		} 
		#endregion

		#region ShallowClone

		/// <summary>
		/// The new column shares this column's attributes object instead of copying it. The
		/// attributes' own column and table back-references still point at the source column.
		/// </summary>
		internal Column ShallowClone()
		{
			Column column = new Column();
            if (attributes != null)
            {
                column.attributes = attributes;
            }
			// The table is assigned to the field directly, so the attributes the constructor
			// created are not updated. For the shared attributes that is intended, since they
			// already carry the source column's table.
			column.table = table;
            column.shallowClone = true;
			return column;
		}

		#endregion

		#region Clone
		
		/// <summary>
		/// Gives the new column its own copy of the attributes, so changes to the clone do not
		/// affect this column.
		/// </summary>
		internal Column Clone()
		{
			Column column = new Column();
			if (attributes != null)
			{
				column.attributes = attributes.Clone();
			}
			column.table = table;
			// Re-applies the width through the setter, so a stored -1 becomes Auto again and any
			// other value is set back to inches.
			column.Width = Width;
			
			return column;
		}

		#endregion
        #region OnPropertyChanged
        /// <summary>
        /// Subscribed to the constructor's attributes. It does nothing, so attribute changes are
        /// not passed on from the column itself.
        /// </summary>
        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }
        #endregion
    }

    #endregion
}
