using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Text;
using GrapeCity.ActiveReports.Core;
using GrapeCity.ActiveReports.Core.Document;
using GrapeCity.ActiveReports.Core.Document.JaldaFen.Table;
using GrapeCity.ActiveReports.Core.Document.Utilities;
using GrapeCity.ActiveReports.Core.Document.Utility;

namespace GrapeCity.ActiveReports.Document.Section
{
	/// <summary>
	/// Represents a table drawn on a page.
	/// </summary>
	public class Table : CanvasItem
	{
		private RectangleF bounds;
		private BaseTable table;
		private readonly DeviceInfo _deviceInfo;
		private readonly IImageConverterService _imageConverterService;

		/// <summary>
		/// The inner table is set to fixed width and fixed layout at run time, so the saved column
		/// sizes are used as stored and are not recomputed.
		/// </summary>
		internal Table(IImageConverterService imageConverterService, DeviceInfo deviceInfo) : base(CanvasType.Table)
		{
			_imageConverterService = imageConverterService;
			_deviceInfo = deviceInfo;
			table = new BaseTable(deviceInfo);
			table.RunTime = true;
			table.FixedWidth = true;
			table.TableLayout = TableLayoutType.FixedLayout;
		}

		/// <summary>
		/// Creates a clone
		/// </summary>
		public override CanvasItem Clone()
		{
			// The clone is made by a round trip through format version 8, so every field that
			// Write emits at that version is copied deeply.
			MemoryStream memoryStream = new MemoryStream();
			BinaryWriter bwin = new BinaryWriter(memoryStream, Encoding.Unicode);
			Write(bwin, 8);
			Table retTable = new Table(_imageConverterService, _deviceInfo);
			memoryStream.Position = 0;
			BinaryReader bread = new BinaryReader(memoryStream, Encoding.Unicode);
			// ReadForClone also reads the base header, because Write put one at the front of the
			// stream and plain Read does not expect it.
			retTable.ReadForClone(bread, 8);
			return retTable;
		}

		/// <summary>
		/// Releases resources
		/// </summary>
		public override void Dispose()
		{
			table.Dispose();
			table = null;
			base.Dispose();
		}

		/// <summary>
		/// Gets or sets the bounds of the Table (in inches)
		/// </summary>
		public RectangleF Bounds
		{
			get { return bounds; }
			set
			{
				// The inner table's container size follows the bounds, so set Bounds instead of
				// the bounds field when the size changes.
				table.ContainersWidth = value.Width;
				table.ContainersHeight = value.Height;
				bounds = value;
			}
		}

		/// <summary>
		/// Gets or sets the border lines of the table.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public ArrayList BorderLines
		{
			get { return table.BorderLines; }
			set { table.BorderLines = value; }
		}

		internal ColumnLayout LayoutColumns => table.LayoutColumns;

		internal LayoutRowCollection LayoutRows => table.LayoutRows;

		internal BaseTable BaseTable
		{
			get { return table; }
		}

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public RowCollection Rows
		{
			get { return table.Rows; }
		}

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public TableAttributes Attributes
		{
			get { return table.Attributes; }
		}

		/// <summary>
		/// Inherited from Object
		/// </summary>
		public override string ToString()
		{
			return string.Format("Table CanvasItem\r\n{0}", table.ToString());
		}

		/// <summary>
		/// Static convenience method to create an object of the correct type, then pass it the binary reader for reconstruction
		/// </summary>
		internal static Table CreateRead(BinaryReader reader, short fileVersion, IImageConverterService imageConverterService)
		{
			Table table = new Table(imageConverterService, DeviceInfo.Default);
			table.Read(reader, fileVersion);
			return table;
		}

		/// <summary>
		/// Reconstructs the object from the binary reader
		/// </summary>
		internal override void Read(BinaryReader reader, short fileVersion)
		{
			if (fileVersion < 3)
			{
				// Before version 3 a byte-length prefix comes first; it is read and skipped, since
				// the data that follows is parsed field by field.
				reader.ReadInt32();
			}
			Attributes.Load(reader, fileVersion);
			Rows.Load(reader, fileVersion, _imageConverterService);
			if (fileVersion < 3)
			{
				// Older formats store positions as integer twips, and they are converted to inches
				// on load.
				bounds.X = Globals.TwipsToInchesX(reader.ReadInt32());
				bounds.Y = Globals.TwipsToInchesY(reader.ReadInt32());
				bounds.Width = Globals.TwipsToInchesX(reader.ReadInt32()) - bounds.X;
				bounds.Height = Globals.TwipsToInchesY(reader.ReadInt32()) - bounds.Y;
			}
			else
			{
				bounds.X = reader.ReadSingle();
				bounds.Y = reader.ReadSingle();
				bounds.Width = reader.ReadSingle();
				bounds.Height = reader.ReadSingle();
			}
			Bounds = bounds;

			// The border lines are cleared first, so reading into an existing table replaces its
			// lines instead of adding to them.
			table.BorderLines.Clear();
			BorderLine b;
			int len = reader.ReadInt32();
			for (int i = 0; i < len; i++)
			{
				b = new BorderLine();
				b.Read(reader, fileVersion);
				table.BorderLines.Add(b);
			}
		}

		private void ReadForClone(BinaryReader reader, short fileVersion)
		{
			base.Read(reader, fileVersion);
			this.Read(reader, fileVersion);
		}

		/// <summary>
		/// The overridden method will prepare the binary writer
		/// to save the object in a sequence by the binary reader.
		/// </summary>
		internal override void Write(BinaryWriter writer, short fileVersion)
		{
			base.Write(writer, fileVersion);

			long posBefore = 0;
			int iByteLengthOfDataWritten = 0;

			if (fileVersion < 3)
			{
				// Before version 3 a length slot is reserved here and filled in at the end with
				// the byte count from this slot to the end of the item, slot included.
				posBefore = writer.BaseStream.Position;
				//iByteLengthOfDataWritten is just a place holder for now. We will have to calculate actual value after writing has completed.
				writer.Write(iByteLengthOfDataWritten);
			}
			Attributes.Save(writer, fileVersion);
			Rows.Save(writer, fileVersion);

			if (fileVersion < 3)
			{
				writer.Write(Globals.InchesToTwipsX(bounds.X));
				writer.Write(Globals.InchesToTwipsY(bounds.Y));
				// Old formats store Right and Bottom where newer ones store Width and Height, and
				// Read converts these two values back into Width and Height.
				writer.Write(Globals.InchesToTwipsX(bounds.Right));
				writer.Write(Globals.InchesToTwipsY(bounds.Bottom));
			}
			else
			{
				writer.Write(bounds.X);
				writer.Write(bounds.Y);
				writer.Write(bounds.Width);
				writer.Write(bounds.Height);
			}

			int nLen = table.BorderLines.Count;
			writer.Write(nLen);
			for (int i = 0; i < nLen; i++)
			{
				(table.BorderLines[i] as BorderLine).Write(writer, fileVersion);
			}

			if (fileVersion < 3)
			{
				long posAfter = writer.BaseStream.Position;

				iByteLengthOfDataWritten = (int)(posAfter - posBefore);

				// The writer seeks back to fill in the length slot and then returns to the end, so
				// the base stream must be seekable for old versions.
				writer.BaseStream.Position = posBefore;

				writer.Write(iByteLengthOfDataWritten);
				//go back to original position
				writer.BaseStream.Position = posAfter;
			}
		}
	}
}
