using GrapeCity.ActiveReports.Core.Document.Support;
using System.ComponentModel;
using System.IO;

namespace GrapeCity.ActiveReports.Core.Document.JaldaFen.Table
{
	#region Rows Block
	/// <summary>
	/// Represents a footer row inside a table.
	/// </summary>
	[System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
	public class FooterRow : Row
	{
		private bool repeatOnNewPage;
		/// <summary>
		/// Initializes an empty instance of the <see cref="FooterRow"/> class.
		/// </summary>
		public FooterRow()
		{
		}

		/// <summary>
		/// Initializes an instance of the <see cref="FooterRow"/> class with the specified visibility type.
		/// </summary>
		public FooterRow(int type) : base(type)
		{
		}
		/// <summary>
		/// Gets or sets value determining whether to repeat this row on all new pages.
		/// </summary>
		public bool RepeatOnNewPage
		{
			get
			{
				return repeatOnNewPage;
			}
			set
			{
				if (repeatOnNewPage != value)
				{
					repeatOnNewPage = value;
					if (this.PropertyChanged != null)
						PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("RepeatOnNewPage"));
				}
			}
		}
		internal override void Save(System.IO.BinaryWriter writer, short fileVersion)
		{
			// The repeat flag follows the base row data; Load must read it in the same place.
			base.Save(writer, fileVersion);
			writer.Write(repeatOnNewPage);
		}
		internal override void Load(System.IO.BinaryReader reader, short fileVersion, IImageConverterService imageConverterService)
		{
			base.Load(reader, fileVersion, imageConverterService);
			repeatOnNewPage = reader.ReadBoolean();
		}
		/// <summary>
		/// The QuickSave layout must match QuickLoad: base data, then the repeat flag.
		/// </summary>
		protected internal override void QuickSave(System.IO.BinaryWriter writer)
		{
			base.QuickSave(writer);
			writer.Write(repeatOnNewPage);
		}
		/// <summary>
		/// Loads attributes of the current object.
		/// </summary>
		/// <param name="deviceInfo">Document generation parameters.</param>
		/// <param name="reader"><see cref="BinaryReader"/> to use.</param>
		protected internal override void QuickLoad(DeviceInfo deviceInfo, BinaryReader reader)
		{
			base.QuickLoad(deviceInfo, reader);
			repeatOnNewPage = reader.ReadBoolean();
		}

		/// <summary>
		/// Only attributes, the flag and cells are written, so ReadXml must find Cells as the first
		/// child.
		/// </summary>
		internal override bool WriteXml(System.Xml.XmlElement rowNode)
		{
			Attributes.WriteXml(rowNode);
			AttributeHelper.WriteBoolAttr(rowNode, "RepeatOnNewPage", repeatOnNewPage);
			System.Xml.XmlElement cellsNode = rowNode.OwnerDocument.CreateElement("Cells");
			rowNode.AppendChild(cellsNode);
			Cells.WriteXml(cellsNode);
			return true;
		}
		internal override bool ReadXml(System.Xml.XmlNode rowNode)
		{
			Attributes.ReadXml(rowNode);
			// A missing attribute leaves the current flag value unchanged.
			AttributeHelper.ReadBool(rowNode, "RepeatOnNewPage", ref repeatOnNewPage);
			// Cells are assumed to be the first child, as WriteXml writes them.
			System.Xml.XmlNode cellsNode = rowNode.FirstChild;
			Cells.ReadXml(cellsNode);
			return true;
		}
		/// <summary>
		/// Gets a shallow copy of the current <see cref="FooterRow"/>.
		/// </summary>
		public override Row ShallowClone()
		{
			// Shares Attributes and table with the source; setting RepeatOnNewPage here raises no
			// event, since the clone has no listeners yet.
			FooterRow footerRow = new FooterRow
			{
				Cloned = true,
				table = this.table,
				Cells = this.Cells.ShallowClone(),
				Attributes = this.Attributes,
				InternalShallowClone = true,
				RepeatOnNewPage = repeatOnNewPage
			};
			return footerRow;
		}

		/// <summary>
		/// Gets a deep copy of the current <see cref="FooterRow"/>.
		/// </summary>
		public override Row Clone()
		{
			// Deep copy: cells and attributes are cloned, while the table reference is shared.
			FooterRow row = new FooterRow();
			row.Cloned = true;
			row.table = this.table;
			row.Cells = this.Cells.Clone();
			if (this.Attributes != null)
			{
				row.Attributes.PropertyChanged -= row.OnPropertyChanged;
				row.Attributes = this.Attributes.Clone();
				row.Attributes.row = row;
				row.Attributes.PropertyChanged += row.OnPropertyChanged;
			}
			row.repeatOnNewPage = repeatOnNewPage;
			return row;
		}
	}

	/// <summary>
	/// Represents a header row inside a table.
	/// </summary>
	[System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
	public class HeaderRow : Row
	{
		private bool repeatOnNewPage;
		/// <summary>
		/// Initializes an empty instance of the <see cref="HeaderRow"/> class.
		/// </summary>
		public HeaderRow()
		{
		}

		/// <summary>
		/// Initializes an instance of the <see cref="HeaderRow"/> class with the specified visibility type.
		/// </summary>
		public HeaderRow(int type) : base(type)
		{
		}
		/// <summary>
		/// Gets or sets value determining whether to repeat this row on all new pages.
		/// </summary>
		public bool RepeatOnNewPage
		{
			get
			{
				return repeatOnNewPage;
			}
			set
			{
				if (repeatOnNewPage != value)
				{
					repeatOnNewPage = value;
					if (this.PropertyChanged != null)
						PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("RepeatOnNewPage"));
				}
			}
		}
		/// <summary>
		/// Same layout as FooterRow: the repeat flag is written after the base row data.
		/// </summary>
		internal override void Save(System.IO.BinaryWriter writer, short fileVersion)
		{
			base.Save(writer, fileVersion);
			writer.Write(repeatOnNewPage);
		}
		internal override void Load(System.IO.BinaryReader reader, short fileVersion, IImageConverterService imageConverterService)
		{
			base.Load(reader, fileVersion, imageConverterService);
			repeatOnNewPage = reader.ReadBoolean();
		}
		protected internal override void QuickSave(System.IO.BinaryWriter writer)
		{
			base.QuickSave(writer);
			writer.Write(repeatOnNewPage);
		}
		/// <summary>
		/// Loads attributes of the current object.
		/// </summary>
		/// <param name="deviceInfo">Document generation parameters.</param>
		/// <param name="reader"><see cref="BinaryReader"/> to use.</param>
		protected internal override void QuickLoad(DeviceInfo deviceInfo, BinaryReader reader)
		{
			base.QuickLoad(deviceInfo, reader);
			repeatOnNewPage = reader.ReadBoolean();
		}

		/// <summary>
		/// Cells must stay the first child node, since ReadXml reads FirstChild.
		/// </summary>
		internal override bool WriteXml(System.Xml.XmlElement rowNode)
		{
			Attributes.WriteXml(rowNode);
			AttributeHelper.WriteBoolAttr(rowNode, "RepeatOnNewPage", repeatOnNewPage);
			System.Xml.XmlElement cellsNode = rowNode.OwnerDocument.CreateElement("Cells");
			rowNode.AppendChild(cellsNode);
			Cells.WriteXml(cellsNode);
			return true;
		}
		internal override bool ReadXml(System.Xml.XmlNode rowNode)
		{
			Attributes.ReadXml(rowNode);
			AttributeHelper.ReadBool(rowNode, "RepeatOnNewPage", ref repeatOnNewPage);
			System.Xml.XmlNode cellsNode = rowNode.FirstChild;
			Cells.ReadXml(cellsNode);
			return true;
		}
		/// <summary>
		/// Gets a shallow copy of the current <see cref="HeaderRow"/>.
		/// </summary>
		public override Row ShallowClone()
		{
			// Shares Attributes and table with the source row, like FooterRow.ShallowClone.
			HeaderRow headerRow = new HeaderRow
			{
				Cloned = true,
				table = this.table,
				Cells = this.Cells.ShallowClone(),
				Attributes = this.Attributes,
				InternalShallowClone = true,
				RepeatOnNewPage = repeatOnNewPage
			};
			return headerRow;
		}

		/// <summary>
		/// Gets a deep copy of the current <see cref="HeaderRow"/>.
		/// </summary>
		public override Row Clone()
		{
			// Deep copy of cells and attributes with the same table reference.
			HeaderRow row = new HeaderRow();
			row.Cloned = true;
			row.table = this.table;
			row.Cells = this.Cells.Clone();
			if (this.Attributes != null)
			{
				row.Attributes.PropertyChanged -= row.OnPropertyChanged;
				row.Attributes = this.Attributes.Clone();
				row.Attributes.row = row;
				row.Attributes.PropertyChanged += row.OnPropertyChanged;
			}
			row.repeatOnNewPage = repeatOnNewPage;
			return row;
		}
	}

	#endregion
}

namespace GrapeCity.ActiveReports.Core.Document.Support
{
	internal class HorizontalLine : System.IDisposable
	{
		private System.Drawing.RectangleF bounds;

		protected bool isDisposed;

		/// <summary>
		/// Both cell lists are created only when first read, so lines that never use them allocate
		/// nothing.
		/// </summary>
		private System.Collections.ArrayList lowerCells;

		private HorizontalLine nextLine;

		private HorizontalLine prevLine;

		private System.Collections.ArrayList upperCells;

		public HorizontalLine()
		{
		}

		// We might populate this list later, lazy initialize
		public System.Collections.ArrayList UpperCells
		{
			get
			{
				if (upperCells == null)
				{
					upperCells = new System.Collections.ArrayList();
				}
				return upperCells;
			}
		}

		// We might populate this list later, lazy initialize
		public System.Collections.ArrayList LowerCells
		{
			get
			{
				if (lowerCells == null)
				{
					lowerCells = new System.Collections.ArrayList();
				}
				return lowerCells;
			}
		}

		public HorizontalLine PrevLine
		{
			get
			{
				return prevLine;
			}
			set
			{
				prevLine = value;
			}
		}

		public HorizontalLine NextLine
		{
			get
			{
				return nextLine;
			}
			set
			{
				nextLine = value;
			}
		}

		public System.Drawing.RectangleF Bounds
		{
			get
			{
				return bounds;
			}
			set
			{
				bounds = value;
			}
		}

		public void Dispose()
		{
			Dispose(true);
			System.GC.SuppressFinalize(this);
		}

		protected virtual void Dispose( bool disposing )
		{
			// The lists and links are dropped once only; a disposed line cannot be reused the way
			// a Reset line can.
			if (disposing)
			{
				if (!isDisposed)
				{
					// Clear the cell lists
					if (upperCells != null)
					{
						upperCells.Clear();
						upperCells = null;
					}
					if (lowerCells != null)
					{
						lowerCells.Clear();
						lowerCells = null;
					}
					// Unlink me from the chain
					prevLine = null;
					nextLine = null;
					isDisposed = true;
				}
			}
		}

		/// <summary>
		/// Unlike Dispose, the lists are kept and emptied so the line can be reused; both neighbour
		/// links are cut.
		/// </summary>
		public void Reset()
		{
			if (upperCells != null)
			{
				upperCells.Clear();
			}
			if (lowerCells != null)
			{
				lowerCells.Clear();
			}
			bounds = System.Drawing.RectangleF.Empty;
			// Only this line's links are cleared; neighbours still pointing here must be fixed by
			// the caller.
			prevLine = null;
			nextLine = null;
		}

		public override string ToString()
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			sb.AppendFormat("\tHorizontal Line, Bounds {0}\r\n", bounds);
			if (upperCells != null)
				sb.AppendFormat("\tUpper Cell Count: {0}\r\n", upperCells.Count);
			if (lowerCells != null)
				sb.AppendFormat("\tLower Cell Count: {0}\r\n", lowerCells.Count);
			return sb.ToString();
		}
	}
}
