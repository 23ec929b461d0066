using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.IO;
using System.Text;
using GrapeCity.ActiveReports.Core.Document;
using GrapeCity.ActiveReports.Core.Document.JaldaFen.Table;
using GrapeCity.ActiveReports.Core.Document.Utility;
using GrapeCity.ActiveReports.Core.Document.Support;

namespace GrapeCity.ActiveReports.Document.Section
{
	/// <summary>
	/// Encapsulates the Table stored in the Canvases CanvasItemCollection. The
	/// Table class holds the table rows and columns as well as the
	/// table attributes.
	/// </summary>
	public class Table : CanvasItem
	{
		/// <summary>
		/// Create a Table CanvasItem. The Table CanvasItem is normally created by
		/// the Canvas class when it creates the Table during report generation.
		/// </summary>
		internal Table( IImageConverterService imageConverterService, DeviceInfo deviceInfo )
			: base( CanvasType.Table )
		{
			_imageConverterService = imageConverterService;
			_deviceInfo = deviceInfo;
			table = new BaseTable( deviceInfo );
			table.RunTime = true;
			table.FixedWidth = true; // run-time reports use fixed width.
			table.TableLayout = TableLayoutType.FixedLayout; // are always table layout fixed.
		}

		/// <summary>
		/// Clones the CanvasItem.
		/// </summary>
		public override CanvasItem Clone()
		{
			// The copy goes through a full write and read in format version 8, so every field that
			// Write emits is carried over and the clone gets its own row and attribute objects.
			MemoryStream stm = new MemoryStream();
			BinaryWriter writer = new BinaryWriter(stm, System.Text.Encoding.Unicode);
			Write(writer,8);
			Table clone = new Table(_imageConverterService, _deviceInfo);
			stm.Position = 0;
			var reader = new BinaryReader(stm, System.Text.Encoding.Unicode);
			// ReadForClone reads the base CanvasItem data first, matching the order in which Write
			// emitted it.
			clone.ReadForClone(reader, 8);
			return clone;
		}

		#region Resource cleanup
		public override void Dispose()
		{
			// The inner table is set to null after disposal, so any later use of this item fails
			// instead of touching a disposed table.
			this.table.Dispose();
			this.table = null;
			base.Dispose();
		}
		#endregion

		/// <summary>
		/// Gets or sets the Bounds of the Table. This is not the actual size of the table but
		/// the containers size.
		/// </summary>
		public RectangleF Bounds
		{
			get { return this.bounds; }
			set
			{
				// It appears that the only supported use of Bounds for Table is for drilldown. In
				// this case we only want to update the width and height and not the X, Y.
				table.ContainersWidth = value.Width;
				// Only the container size is passed to the inner table; X and Y are kept in bounds
				// alone.
				table.ContainersHeight = value.Height;
				this.bounds = value;
			}
		}

		// backing store
		RectangleF bounds;

		/// <summary>
		/// Gets or sets the border lines of the table.
		/// </summary>
		[EditorBrowsable( EditorBrowsableState.Never )]
		public System.Collections.ArrayList BorderLines
		{
			get { return this.table.BorderLines; }
			set { this.table.BorderLines = value; }
		}

		/// <summary>
		/// Gets the collection of LayoutColumns for the table.
		/// </summary>
		internal LayoutColumnCollection LayoutColumns
		{
			get { return this.table.LayoutColumns; }
		}

		/// <summary>
		/// Gets the collection of LayoutRows for the table.
		/// </summary>
		internal LayoutRowCollection LayoutRows
		{
			get { return this.table.LayoutRows; }
		}

		internal BaseTable BaseTable => table;

		/// <summary>
		/// Gets the collection of RowDescriptors for the table.
		/// Returns the collection of RowDescriptors for the table.
		/// </summary>
		[EditorBrowsable( EditorBrowsableState.Never )]
		public RowCollection Rows
		{
			get
			{
				return table.Rows;
			}
		}

		/// <summary>
		/// Gets the Attributes for the table.
		/// </summary>
		[EditorBrowsable( EditorBrowsableState.Never )]
		public TableAttributes Attributes
		{
			get
			{
				return this.table.Attributes;
			}
		}

		public override string ToString()
		{
			return string.Format( "Table CanvasItem\r\n{0}", this.table.ToString() );
		}

		internal static Table CreateRead( BinaryReader reader, short fileVersion, IImageConverterService imageConverterService )
		{
			Table table = new Table(imageConverterService, DeviceInfo.Default);
			table.Read( reader, fileVersion );
			return table;
		}

		#region Binary I/O
		internal override void Read( BinaryReader reader, short fileVersion )
		{
			// Versions before 3 start with an Int32 length prefix that Write back-patches; reading
			// skips it because the fields that follow are self-delimiting.
			if(fileVersion < 3)
				reader.ReadInt32(); // length

			Attributes.Load( reader, fileVersion );
			Rows.Load( reader, fileVersion, _imageConverterService );

			if ( fileVersion < 3 )
			{
				// Old versions store positions as Int32 twips, current ones as Single inches.
				this.bounds.X = Globals.TwipsToInchesX( reader.ReadInt32() );
				this.bounds.Y = Globals.TwipsToInchesY( reader.ReadInt32() );
				// Old files hold Right and Bottom in these two slots, as Write emits them, and
				// they are turned back into Width and Height.
				this.bounds.Width = Globals.TwipsToInchesX( reader.ReadInt32() ) - this.bounds.X;
				this.bounds.Height = Globals.TwipsToInchesY( reader.ReadInt32() ) - this.bounds.Y;
			}
			else
			{
				this.bounds.X = reader.ReadSingle();
				this.bounds.Y = reader.ReadSingle();
				this.bounds.Width = reader.ReadSingle();
				this.bounds.Height = reader.ReadSingle();
			}
			this.Bounds = this.bounds;

			// Existing border lines are cleared first, so reading into a reused table never
			// appends duplicates.
			this.table.BorderLines.Clear();
			BorderLine bl = null;
			// Read the border lines
			int count = reader.ReadInt32();
			for ( int i = 0; i < count; ++i )
			{
				bl = new BorderLine();
				bl.Read( reader, fileVersion );
				this.table.BorderLines.Add( bl );
			}
		}

		/// <summary>
		/// Reads the data for the Clone() operation, including the base CanvasItem data.
		/// </summary>
		private void ReadForClone( BinaryReader reader, short fileVersion )
		{
			// Unlike CreateRead, the clone path must consume the base CanvasItem data, because
			// Write always emits it first.
			base.Read( reader, fileVersion );

			this.Read( reader, fileVersion );
		}

		internal override void Write( BinaryWriter writer, short fileVersion )
		{
			base.Write( writer, fileVersion );

			long sizePos = 0;
			int length = 0;

			if(fileVersion < 3)
			{
				// The position is remembered and a zero placeholder written, so the real length
				// can be patched in once the body is known.
				sizePos = writer.BaseStream.Position;
				writer.Write(length);
			}

			Attributes.Save( writer, fileVersion );
			Rows.Save( writer, fileVersion );

			if ( fileVersion < 3 )
			{
				writer.Write( Globals.InchesToTwipsX( this.bounds.X ) );
				writer.Write( Globals.InchesToTwipsY( this.bounds.Y ) );
				writer.Write( Globals.InchesToTwipsX( this.bounds.Right ) );
				writer.Write( Globals.InchesToTwipsY( this.bounds.Bottom ) );
			}
			else
			{
				writer.Write( this.bounds.X );
				writer.Write( this.bounds.Y );
				writer.Write( this.bounds.Width );
				writer.Write( this.bounds.Height );
			}
			int borderLinesCount = table.BorderLines.Count;
			writer.Write( borderLinesCount );
			for ( int i = 0; i < borderLinesCount; i++ )
			{
				((BorderLine)table.BorderLines[i]).Write( writer, fileVersion );
			}

			if(fileVersion < 3)
			{
				long endPos = writer.BaseStream.Position;
				// The length counts from the start of the placeholder itself, so it includes its
				// own four bytes.
				length = (int)(endPos - sizePos);
				writer.BaseStream.Position = sizePos;
				writer.Write(length);
				// The stream is returned to the end, so the next item is written after this one
				// and does not overwrite it.
				writer.BaseStream.Position = endPos;
			}
		}
		#endregion

		private BaseTable table;
		private readonly DeviceInfo _deviceInfo;
		private readonly IImageConverterService _imageConverterService;

	}
}
