/*
 * Models chart formatting parts (trendlines, up bars, walls), typed cell values, and the binary
 * records that read and write a workbook stream as an id, a length and a payload. The format
 * classes create their border and interior objects only when first asked for them. The workbook
 * record classes derive from BiffRecord2 and get their reader, writer and target objects from a
 * RecordManager and a chain of RecordContext objects, which they cast to the kind they expect.
 * Nested CellRecordContext and SeriesContext objects share their parent's cell or series index.
 * ContinuedRecordData splits a long payload into chunks on write and joins them back on read.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using GrapeCity.SharpCells;
using GrapeCity.SharpCells.Implementation;
using GrapeCity.SharpCells.Implementation.Biff;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	/// <summary>
	/// Format settings of one chart trendline; each value is held as given, with no range checks,
	/// and the owning collection is kept so the trendline can remove itself.
	/// </summary>
	internal class Trendline
	{
		private  Workbook3           workbook;
		private  TrendlineCollection parent;
		private  long          backward;
		internal IBorders      border;
		private  bool          displayEquation;
		private  bool          displayRSquared;
		private  long          forward;
		private  long          index;
		private  double        intercept;
		private  bool          interceptIsAuto;
		private  string        name = "trend line";
		private  bool          nameIsAuto = true;
		private  long          order = 2L;
		private  long          period = 1L;
		private  TrendlineType type = TrendlineType.Linear;
		internal int           startIndex;
		internal int           endIndex;

		/// <summary>
		/// The int index is widened to long and stays fixed for the life of the object.
		/// </summary>
		public Trendline( Workbook3 workbook, int index, TrendlineCollection parent )
		{
			this.workbook = workbook;
			this.index = index;
			this.parent = parent;
		}

		public long Backward
		{
			get { return backward; }
			set { backward = value; }
		}

		public IBorders Border
		{
			get
			{
				// The border is created on first read and then reused, so changes through the
				// returned object persist.
				if ( border == null )
				{
					border = new AxisBorder( workbook );
				}
				return border;
			}
		}

		public bool DisplayEquation
		{
			get { return displayEquation; }
			set { displayEquation = value; }
		}

		public bool DisplayRSquared
		{
			get { return displayRSquared; }
			set { displayRSquared = value; }
		}

		public long Forward
		{
			get { return forward; }
			set { forward = value; }
		}

		/// <summary>
		/// Read-only; TrendlineCollection.Add assigns it as the collection count at creation time.
		/// </summary>
		public long Index
		{
			get { return index; }
		}

		public double Intercept
		{
			get { return intercept; }
			set { intercept = value; }
		}

		public bool InterceptIsAuto
		{
			get { return interceptIsAuto; }
			set { interceptIsAuto = value; }
		}

		public string Name
		{
			get { return name; }
			set { name = value; }
		}

		public bool NameIsAuto
		{
			get { return nameIsAuto; }
			set { nameIsAuto = value; }
		}

		public long Order
		{
			get { return order; }
			set { order = value; }
		}

		public long Period
		{
			get { return period; }
			set { period = value; }
		}

		public TrendlineType Type
		{
			get { return type; }
			set { type = value; }
		}

		/// <summary>
		/// Resets type, period, order, equation and R-squared display and backward to fixed values;
		/// forward, intercept, name and border are left as they are.
		/// </summary>
		public void ClearFormats()
		{
			type = TrendlineType.Linear;
			period = 1L;
			order = 1L;
			displayEquation = false;
			displayRSquared = false;
			backward = 0L;
		}

		/// <summary>
		/// Removes this object from its parent by reference; the trendlines that remain keep the
		/// Index values they were given at creation.
		/// </summary>
		public void Delete()
		{
			parent.RemoveTrendline( this );
		}
	}

	/// <summary>
	/// Ordered list of trendlines sharing one workbook; enumeration and indexing follow insertion
	/// order.
	/// </summary>
	internal class TrendlineCollection : IEnumerable
	{
		private Workbook3 workbook;
		private ArrayList trendlines = new ArrayList();

		public TrendlineCollection( Workbook3 workbook )
		{
			this.workbook = workbook;
		}

		internal void RemoveTrendline( Trendline trendline )
		{
			trendlines.Remove( trendline );
		}

		public long Count
		{
			get { return trendlines.Count; }
		}

		/// <summary>
		/// Builds the trendline through its property setters, so no value is checked, then appends
		/// it; the returned object is the one held in the list.
		/// </summary>
		public Trendline Add( TrendlineType type, long order, long period, long forward, long backward, double intercept, bool displayEquation, bool displayRSquared, string name )
		{
			// With two trendlines already present, the new one gets index 2.
			Trendline trendline = new Trendline( workbook, trendlines.Count, this );
			trendline.Type = type;
			trendline.Order = order;
			trendline.Period = period;
			trendline.Forward = forward;
			trendline.Backward = backward;
			trendline.Intercept = intercept;
			trendline.DisplayEquation = displayEquation;
			trendline.DisplayRSquared = displayRSquared;
			trendline.Name = name;
			trendlines.Add( trendline );
			return trendline;
		}

		public Trendline this[int index]
		{
			get { return trendlines[index] as Trendline; }
		}

		public IEnumerator GetEnumerator()
		{
			return trendlines.GetEnumerator();
		}
	}

	/// <summary>
	/// Formatting of up bars: border and interior are created on first access and reused after
	/// that.
	/// </summary>
	internal class UpBarsFormat
	{
		private  Workbook3 workbook;
		internal IBorders border;
		internal IInteriorFormat interior;

		public UpBarsFormat( Workbook3 workbook )
		{
			this.workbook = workbook;
		}

		public IBorders Border
		{
			get
			{
				if ( border == null )
				{
					border = new AxisBorder( workbook );
				}
				return border;
			}
		}

		public IInteriorFormat Interior
		{
			get
			{
				if ( interior == null )
				{
					interior = new InteriorFormat( workbook );
				}
				return interior;
			}
		}

		public string Name
		{
			get { return "UpBars"; }
		}
	}

	/// <summary>
	/// Formatting of chart walls, with the same on-demand creation of border and interior as the up
	/// bars.
	/// </summary>
	internal class WallsFormat
	{
		private  Workbook3 workbook;
		internal IBorders border;
		internal IInteriorFormat interior;

		internal WallsFormat( Workbook3 workbook )
		{
			this.workbook = workbook;
		}

		public IBorders Border
		{
			get
			{
				if ( border == null )
				{
					border = new AxisBorder( workbook );
				}
				return border;
			}
		}

		public IInteriorFormat Interior
		{
			get
			{
				if ( interior == null )
				{
					interior = new InteriorFormat( workbook );
				}
				return interior;
			}
		}

		public string Name
		{
			get { return "Walls"; }
		}

		/// <summary>
		/// Replaces both objects with fresh ones, so a border or interior fetched earlier no longer
		/// affects the walls.
		/// </summary>
		public void ClearFormats()
		{
			border = new AxisBorder( workbook );
			interior = new InteriorFormat( workbook );
		}
	}

	/// <summary>
	/// Value of an empty cell: Value reads as an empty string and any write to it throws.
	/// </summary>
	internal class BlankCellValue : CellValueBase
	{
		public override CellType CellType
		{
			get { return CellType.Blank; }
		}

		public override object Value
		{
			get { return string.Empty; }
			set { throw new NotSupportedException( string.Format( CultureInfo.InvariantCulture, ResourceStrings.GetString( "InvalidSet" ), "Value", GetType().FullName ) ); }
		}

		public BlankCellValue()
		{
		}
	}

	internal class BooleanCellValue : CellValueBase
	{
		private bool booleanValue;

		public BooleanCellValue( bool value )
		{
			booleanValue = value;
		}

		public override CellType CellType
		{
			get { return CellType.Boolean; }
		}

		public override object Value
		{
			get { return booleanValue; }
			set { booleanValue = (bool)value; }
		}
	}

	/// <summary>
	/// Base for the cell value kinds; by default reading or writing Value and FormulaR1C1 throws
	/// NotSupportedException, and subclasses override only what their kind supports.
	/// </summary>
	internal abstract class CellValueBase
	{
		public abstract CellType CellType { get; }

		public virtual object Value
		{
			get { throw new NotSupportedException( string.Format( CultureInfo.InvariantCulture, ResourceStrings.GetString( "InvalidGet" ), "Value is defined" ) ); }
			set { throw new NotSupportedException( string.Format( CultureInfo.InvariantCulture, ResourceStrings.GetString( "InvalidSet" ), "Value", GetType().FullName ) ); }
		}

		public virtual string Formula
		{
			// The default formula is the value's text, so for a subclass that does not override
			// Value the getter throws.
			get { return Value.ToString(); }
			set { Value = value; }
		}

		public virtual string FormulaR1C1
		{
			get { throw new NotSupportedException( string.Format( CultureInfo.InvariantCulture, ResourceStrings.GetString( "InvalidGet" ), "Formula is defined" ) ); }
			set { throw new NotSupportedException( string.Format( CultureInfo.InvariantCulture, ResourceStrings.GetString( "InvalidSet" ), "FormulaR1C1", GetType().FullName ) ); }
		}

		protected CellValueBase()
		{
		}
	}

	internal class ErrorCellValue : CellValueBase
	{
		/// <summary>
		/// Holds the error code as a BoolErr; the Value setter needs a boxed BoolErr or the cast
		/// throws.
		/// </summary>
		private BoolErr errorValue;

		public ErrorCellValue( BoolErr value )
		{
			errorValue = value;
		}

		public override CellType CellType
		{
			get { return CellType.Error; }
		}

		public override object Value
		{
			get { return errorValue; }
			set { errorValue = (BoolErr)value; }
		}
	}

	/// <summary>
	/// A cell holding a parsed formula together with the base cell it belongs to.
	/// </summary>
	internal class FormulaCellValue : CellValueBase
	{
		internal Formula2         formula;
		internal CellRange4.Cell  baseCell;

		public FormulaCellValue( Formula2 value, CellRange4.Cell baseCell )
		{
			formula = value;
			this.baseCell = baseCell;
		}

		public override CellType CellType
		{
			get { return CellType.Formula; }
		}

		public override string Formula
		{
			get { return formula.ToString(); }
			// Routes to the base setter, which assigns Value; this class does not override Value,
			// so the assignment throws NotSupportedException.
			set { base.Formula = value; }
		}

		public override string FormulaR1C1
		{
			// Renders the formula in R1C1 style using the current culture rather than the
			// invariant one.
			get { return formula.ToString( ReferenceStyle.R1C1, CultureInfo.CurrentCulture ); }
			set { base.FormulaR1C1 = value; }
		}
	}

	internal class LabelCellValue : CellValueBase
	{
		private string text;

		/// <summary>
		/// A null string is rejected here with ArgumentNullException, so a new label always starts
		/// with text.
		/// </summary>
		public LabelCellValue( string value )
		{
			if ( value == null )
			{
				throw new ArgumentNullException( string.Format( CultureInfo.InvariantCulture, ResourceStrings.GetString( "InternalError" ), 135, "can't create label for null string" ) );
			}
			text = value;
		}

		public override CellType CellType
		{
			get { return CellType.Label; }
		}

		public override object Value
		{
			get { return text; }
			set { text = (string)value; }
		}
	}

	/// <summary>
	/// Forwards Value and Formula reads and writes to the wrapped worksheet cell; FormulaR1C1 is
	/// not forwarded and keeps the throwing base behavior.
	/// </summary>
	internal class MergedCellValue : CellValueBase
	{
		private WorksheetCell impl;

		public MergedCellValue( WorksheetCell impl )
		{
			this.impl = impl;
		}

		public override object Value
		{
			get { return impl.Value; }
			set { impl.Value = value; }
		}

		public override string Formula
		{
			get { return impl.Formula; }
			set { impl.Formula = value; }
		}

		public override CellType CellType
		{
			get { return CellType.Merged; }
		}
	}

	internal class NumberCellValue : CellValueBase
	{
		private double number;

		public NumberCellValue( double value )
		{
			number = value;
		}

		public override object Value
		{
			get { return number; }
			// The setter unboxes, so only a boxed double is accepted; a boxed int or a string
			// throws InvalidCastException.
			set { number = (double)value; }
		}

		public override CellType CellType
		{
			get { return CellType.Number; }
		}
	}

	/// <summary>
	/// Contract for a link table that resolves external sheet and name references to text and adds
	/// or removes external sheets, using the given provider for sheet names.
	/// </summary>
	internal abstract class LinkTableBase
	{
		public abstract string GetUniformString( int externSheetIndex, ISheetNameProvider provider );
		public abstract string GetName( int externSheetIndex, int nameIndex, ISheetNameProvider provider );
		public abstract ExternalReferenceManager ToExternalDataBlock( ISheetNameProvider provider );
		public abstract int CreateExternalSheet( ExternalReference reference, ISheetNameProvider provider );
		public abstract int DeleteExternalSheet( ExternalReference reference, ISheetNameProvider provider );

		protected LinkTableBase()
		{
		}
	}

	/// <summary>
	/// A raw record: a 16-bit id plus an uninterpreted payload, written back exactly as stored.
	/// </summary>
	internal class BiffRecord : ICloneable
	{
		public RecordId recordId;
		public byte[]   Data;

		public BiffRecord( ushort id, byte[] data )
		{
			recordId = (RecordId)id;
			Data = data;
		}

		public BiffRecord( short id, byte[] data )
		{
			recordId = (RecordId)id;
			Data = data;
		}

		/// <summary>
		/// Expects the stream to be placed just after the id: it reads a 16-bit length, then that
		/// many payload bytes.
		/// </summary>
		public BiffRecord( ushort id, BinaryReader br )
		{
			recordId = (RecordId)id;
			int length = br.ReadUInt16();
			Data = br.ReadBytes( length );
		}

		/// <summary>
		/// Output layout is id (2 bytes), payload length (2 bytes), payload; the length is cast to
		/// short, so the header holds the true length only for payloads that fit in 16 bits.
		/// </summary>
		public virtual void Write( BinaryWriter bw )
		{
			bw.Write( (short)recordId );
			bw.Write( (short)Data.Length );
			bw.Write( Data );
		}

		public virtual object Clone()
		{
			// Clone copies the byte array, so edits to the clone's payload do not reach the source
			// record.
			return new BiffRecord( (short)recordId, (byte[])Data.Clone() );
		}
	}

	internal class BiffRecordCollection : ICloneable, IEnumerable
	{
		private ArrayList records = new ArrayList();

		public BiffRecordCollection()
		{
		}

		/// <summary>
		/// Deep copy: every source record is cloned, so the two collections share no record
		/// objects.
		/// </summary>
		public BiffRecordCollection( BiffRecordCollection anotherRecords )
		{
			for ( int i = 0; i < anotherRecords.Count; i++ )
			{
				Add( (BiffRecord)((ICloneable)anotherRecords.records[i]).Clone() );
			}
		}

		public object Clone()
		{
			return new BiffRecordCollection( this );
		}

		/// <summary>
		/// The key must be a boxed short; a boxed int or ushort makes the unboxing cast throw.
		/// </summary>
		public BiffRecord Add( object key, object value )
		{
			BiffRecord record = new BiffRecord( (short)key, (byte[])value );
			records.Add( record );
			return record;
		}

		public BiffRecord Add( BiffRecord newRecord )
		{
			records.Add( newRecord );
			return newRecord;
		}

		public BiffRecord this[int index]
		{
			get { return records[index] as BiffRecord; }
		}

		/// <summary>
		/// The count is truncated to 16 bits, so more than 65535 records would wrap around.
		/// </summary>
		public ushort Count
		{
			get { return (ushort)records.Count; }
		}

		public void Write( BinaryWriter bw )
		{
			for ( int i = 0; i < records.Count; i++ )
			{
				((BiffRecord)records[i]).Write( bw );
			}
		}

		/// <summary>
		/// Reads exactly count records, each as a 16-bit id, 16-bit length and payload, and stops
		/// there without looking for an end marker.
		/// </summary>
		public void Read( ushort count, BinaryReader br )
		{
			for ( int i = 0; i < count; i++ )
			{
				short id = br.ReadInt16();
				short length = br.ReadInt16();
				byte[] data = br.ReadBytes( length );
				Add( id, data );
			}
		}

		public IEnumerator GetEnumerator()
		{
			return records.GetEnumerator();
		}
	}

	/// <summary>
	/// Record for a cell that holds only formatting: on read it sets the cell's format index, on
	/// write it emits row, column and format.
	/// </summary>
	internal class BlankCellRecord : BiffRecord2
	{
		public BlankCellRecord() : base( RecordId.Blank )
		{
		}

		public override void Read( RecordManager manager, RecordContext context )
		{
			// Outside a worksheet context the whole record is skipped through EatRecord, so the
			// stream stays aligned.
			if ( context is WorksheetContext )
			{
				WorksheetContext worksheetContext = (WorksheetContext)context;
				BinaryReader reader = manager.BinaryReader;
				// Skips the record length; the payload is read field by field.
				reader.ReadUInt16();
				ushort row = reader.ReadUInt16();
				ushort column = reader.ReadUInt16();
				ushort format = reader.ReadUInt16();
				worksheetContext.Worksheet.GetOrCreateCell( row, column ).Format.Reset( format );
				return;
			}
			BiffRecord2.EatRecord( manager );
		}

		public override void Write( RecordManager manager, RecordContext context )
		{
			BinaryWriter writer = manager.BinaryWriter;
			writer.Write( Id );
			// Payload length 6 covers three 16-bit fields: row, column and format index.
			writer.Write( (short)6 );
			WorksheetCell cell = ((CellRecordContext)context).Cell;
			writer.Write( (ushort)cell.Row );
			writer.Write( (ushort)cell.Column );
			writer.Write( (ushort)cell.Format.Index );
		}
	}

	/// <summary>
	/// A record whose payload is one 16-bit flag, written as 1 or 0.
	/// </summary>
	internal class BooleanRecordBase : BiffRecord2
	{
		protected bool  booleanValue;
		protected const short  size     =  2;
		protected const short  trueValue =  1;
		protected const short  falseValue = 0;

		public BooleanRecordBase( RecordId id ) : this( id, false )
		{
		}

		public BooleanRecordBase( RecordId id, bool value ) : base( id )
		{
			booleanValue = value;
		}

		public override void Read( RecordManager manager, RecordContext context )
		{
			manager.BinaryReader.ReadInt16();
			short rawValue = manager.BinaryReader.ReadInt16();
			// Any nonzero value reads as true, for example 2 gives true.
			booleanValue = rawValue != 0;
		}

		public override void Write( RecordManager manager, RecordContext context )
		{
			manager.BinaryWriter.Write( Id );
			manager.BinaryWriter.Write( size );
			manager.BinaryWriter.Write( booleanValue ? trueValue : falseValue );
		}
	}

	internal class BoolErrRecord : BiffRecord2
	{
		public BoolErrRecord() : base( RecordId.BoolErr )
		{
		}

		/// <summary>
		/// Reads row, column, format, a value byte and an error flag; when the flag is 1 the byte
		/// is stored as a BoolErr, otherwise a byte of 1 means true and anything else false.
		/// </summary>
		public override void Read( RecordManager manager, RecordContext context )
		{
			WorksheetContext worksheetContext = (WorksheetContext)context;
			BinaryReader reader = manager.BinaryReader;
			ushort length = reader.ReadUInt16();
			int row = reader.ReadUInt16();
			int column = reader.ReadUInt16();
			int format = reader.ReadUInt16();
			byte rawValue = reader.ReadByte();
			bool isError = reader.ReadByte() == 1;
			// The eight fixed bytes are already used, so any remaining length - 8 bytes are
			// skipped to keep the reader aligned.
			reader.ReadBytes( length - 8 );
			WorksheetCell cell = worksheetContext.Worksheet.GetOrCreateCell( row, column );
			if ( isError )
			{
				cell.Value = (BoolErr)rawValue;
			}
			else
			{
				cell.Value = rawValue == 1;
			}
			cell.Format.Reset( format );
		}

		/// <summary>
		/// Writes one record for a Boolean or Error cell; any other cell type returns before the id
		/// is written, so no bytes are emitted for it.
		/// </summary>
		public override void Write( RecordManager manager, RecordContext context )
		{
			BinaryWriter writer = manager.BinaryWriter;
			WorksheetCell cell = ((CellRecordContext)context).Cell;
			byte rawValue;
			byte isError = 0;
			if ( cell.CellType == CellType.Boolean )
			{
				rawValue = (byte)((bool)cell.Value ? 1 : 0);
			}
			else if ( cell.CellType == CellType.Error )
			{
				isError = 1;
				rawValue = (byte)(BoolErr)cell.Value;
			}
			else
			{
				return;
			}
			writer.Write( Id );
			// Length 8: row, column and format as 16-bit values plus the value byte and the flag
			// byte.
			writer.Write( (ushort)8 );
			writer.Write( (ushort)cell.Row );
			writer.Write( (ushort)cell.Column );
			writer.Write( (ushort)cell.Format.Index );
			writer.Write( rawValue );
			writer.Write( isError );
		}
	}

	internal class BottomMarginRecord : BiffRecord2
	{
		public BottomMarginRecord() : base( RecordId.BottomMargin )
		{
		}

		public override void Read( RecordManager manager, RecordContext context )
		{
			// Skips the length and reads the margin as an 8-byte double straight into the sheet's
			// page setup.
			manager.BinaryReader.ReadInt16();
			((SheetContext)context).Sheet.PageSetup.BottomMargin = manager.BinaryReader.ReadDouble();
		}

		public override void Write( RecordManager manager, RecordContext context )
		{
			manager.BinaryWriter.Write( Id );
			manager.BinaryWriter.Write( (short)8 );
			manager.BinaryWriter.Write( ((SheetContext)context).Sheet.PageSetup.BottomMargin );
		}
	}

	internal class BoundSheetRecord : BiffRecord2
	{
		public BoundSheetRecord() : base( RecordId.BoundSheet )
		{
		}

		/// <summary>
		/// Writes one sheet entry for the sheet at the context's Index, taking the code name as the
		/// sheet name.
		/// </summary>
		public override void Write( RecordManager manager, RecordContext context )
		{
			IndexedWorkbookContext workbookContext = (IndexedWorkbookContext)context;
			Worksheet3 sheet = workbookContext.Workbook.Sheets[workbookContext.Index];
			manager.BinaryWriter.Write( Id );
			// The length is 8 bytes (the four-byte placeholder, the visibility and type bytes and
			// the two-byte string header) plus two bytes per character of the code name, as
			// WriteN1UnicodeString writes it.
			manager.BinaryWriter.Write( (short)(8 + 2 * sheet.CodeName.Length) );
			// Keeps the stream offset of the four-byte zero written next, keyed by sheet index, so
			// that placeholder can be found again in the output.
			workbookContext.BoundSheetPositions.Add( workbookContext.Index, manager.BinaryWriter.BaseStream.Position );
			manager.BinaryWriter.Write( 0 );
			byte sheetType = 0;
			byte visibility;
			SheetType kind = sheet.Kind;
			// XOR on a zero byte just sets bits: the default Kind gives type 2, Excel4MacroSheet
			// gives 1, and any other kind stays 0.
			if ( kind != default( SheetType ) )
			{
				if ( kind == SheetType.Excel4MacroSheet )
				{
					sheetType ^= 1;
				}
			}
			else
			{
				sheetType ^= 2;
			}
			// Visible sheets keep 0; hidden gives 1 and very hidden gives 2.
			visibility = 0;
			switch ( sheet.Visibility )
			{
				case SheetVisibility.SheetHidden:
					visibility = 1;
					break;
				case SheetVisibility.SheetVeryHidden:
					visibility = 2;
					break;
			}
			// BOUNDSHEET keeps the visibility byte before the sheet type byte.
			manager.BinaryWriter.Write( visibility );
			manager.BinaryWriter.Write( sheetType );
			BiffStringHelper.WriteN1UnicodeString( manager.BinaryWriter, sheet.CodeName );
		}
	}

	/// <summary>
	/// Payload that may be longer than one record; it is written as chunks of at most 8224 bytes
	/// and read back by joining the follow-on chunks.
	/// </summary>
	internal class ContinuedRecordData
	{
		protected byte[] data;

		public ContinuedRecordData( byte[] data )
		{
			this.data = data;
		}

		public ContinuedRecordData()
		{
		}

		public virtual void Write( BinaryWriter bw, RecordId id )
		{
			// The chunk count is Length / 8224 + 1; the first chunk carries the caller's id and
			// each later one carries id 60.
			for ( int i = 0; i < data.Length / 8224 + 1; i++ )
			{
				if ( i == 0 )
				{
					bw.Write( (short)id );
				}
				else
				{
					bw.Write( (short)60 );
				}
				// Each full chunk takes 8224 bytes and the last takes the rest; for 10000 bytes
				// that gives 8224 then 1776, and empty data still writes one header with length 0.
				int length = data.Length - (i + 1) * 8224 > 0 ? 8224 : data.Length - i * 8224;
				bw.Write( (ushort)length );
				bw.Write( data, i * 8224, length );
			}
		}

		/// <summary>
		/// Expects the stream just past the first record id; it appends the first payload and then
		/// every following chunk whose id is 60 or constId.
		/// </summary>
		public byte[] Read( BinaryReader br, ushort constId )
		{
			MemoryStream stream = new MemoryStream();
			BinaryWriter writer = new BinaryWriter( stream );
			writer.Write( br.ReadBytes( br.ReadUInt16() ) );
			short nextId = br.ReadInt16();
			while ( nextId == 60 || nextId == constId )
			{
				writer.Write( br.ReadBytes( br.ReadUInt16() ) );
				nextId = br.ReadInt16();
			}
			// The loop has already read the id of the next record; stepping back 2 bytes lets the
			// caller read that id again.
			br.BaseStream.Position -= 2L;
			data = stream.ToArray();
			return data;
		}

		/// <summary>
		/// Works like Read, but each chunk with id 60 starts with an options byte that is taken off
		/// its length.
		/// </summary>
		public byte[] ReadStrings( BinaryReader br, ushort constId )
		{
			MemoryStream stream = new MemoryStream();
			BinaryWriter writer = new BinaryWriter( stream );
			writer.Write( br.ReadBytes( br.ReadUInt16() ) );
			short nextId = br.ReadInt16();
			while ( nextId == 60 || nextId == constId )
			{
				ushort length = br.ReadUInt16();
				if ( nextId == 60 )
				{
					byte options = br.ReadByte();
					length--;
					// An options byte of 0 or 1 is dropped; larger values are kept in the joined
					// data.
					if ( options > 1 )
					{
						writer.Write( options );
					}
				}
				writer.Write( br.ReadBytes( length ) );
				nextId = br.ReadInt16();
			}
			br.BaseStream.Position -= 2L;
			data = stream.ToArray();
			return data;
		}
	}

	/// <summary>
	/// Worksheet context that also carries the cell being read or written.
	/// </summary>
	internal class CellRecordContext : WorksheetContext
	{
		abstract class CellHolder
		{
			public abstract WorksheetCell Cell { get; set; }
		}
		
		class OwnCellHolder : CellHolder
		{
			WorksheetCell cell;

			public override WorksheetCell Cell 
			{
				get { return cell; }
				set { cell = value; }
			}
		}

		class ProxyCellHolder : CellHolder
		{
			CellRecordContext context;

			public ProxyCellHolder( CellRecordContext cc ) 
			{
				context = cc;
			}

			public override WorksheetCell Cell 
			{
				get { return context.Cell; }
				// A nested context may only read its parent's cell; assigning through it throws
				// NotSupportedException.
				set { throw new System.NotSupportedException( string.Format( CultureInfo.InvariantCulture , ResourceStrings.GetString( "InternalError" ) , 102 , "Invalid usage of Cell property in proxy Cell Context" ) ); }
			}
		}
		private CellHolder cellHolder;

		/// <summary>
		/// When the parent is itself a CellRecordContext, this context reads that parent's cell
		/// instead of keeping its own, so nested contexts always see the outermost cell.
		/// </summary>
		public CellRecordContext( RecordContext context ) : base( context )
		{
			CellRecordContext cellContext = context as CellRecordContext;
			if ( cellContext != null )
			{
				cellHolder = new ProxyCellHolder( cellContext );
				return;
			}
			cellHolder = new OwnCellHolder();
		}

		public WorksheetCell Cell
		{
			get { return cellHolder.Cell; }
			set { cellHolder.Cell = value; }
		}
	}

	internal class ChartContext : SheetContext
	{
		public ChartContext( RecordContext context ) : base( context )
		{
		}

		public ChartSheet Chart
		{
			get { return (ChartSheet)Sheet; }
			set { Sheet = value; }
		}
	}

	/// <summary>
	/// Chart context that carries the index of the current series; nested series contexts share one
	/// index.
	/// </summary>
	internal class SeriesContext : ChartContext
	{
		abstract class IndexHolder
		{
			public abstract int Index { get; set; }
		}
		
		class OwnIndexHolder : IndexHolder
		{
			/// <summary>
			/// Starts at -1 until a record assigns a series index.
			/// </summary>
			int index = -1;

			public override int Index 
			{
				get { return index; }
				set { index = value; }
			}
		}

		class ProxyIndexHolder : IndexHolder
		{
			SeriesContext context;

			public ProxyIndexHolder( SeriesContext ciic )
			{
				context = ciic;
			}

			public override int Index
			{
				get { return context.Index; }
				// Unlike the cell proxy, writes pass through too, so setting the index on a nested
				// context changes the parent's index.
				set { context.Index = value; }
			}
		}
		private IndexHolder indexHolder;

		/// <summary>
		/// Creating a SeriesContext from another SeriesContext links both to the same index
		/// storage.
		/// </summary>
		public SeriesContext( RecordContext context ) : base( context )
		{
			SeriesContext seriesContext = context as SeriesContext;
			if ( seriesContext != null )
			{
				indexHolder = new ProxyIndexHolder( seriesContext );
				return;
			}
			indexHolder = new OwnIndexHolder();
		}

		public int Index
		{
			get { return indexHolder.Index; }
			set { indexHolder.Index = value; }
		}
	}

	internal class ChartReader
	{
		private ChartStreamReader reader;

		public ChartReader( ChartStreamReader reader )
		{
			this.reader = reader;
		}

		/// <summary>
		/// Reads chart records until id 10, which is consumed; ids 4098, 4197 and 574 go to
		/// dedicated serializers, registered ids go to their serializer, and any other record is
		/// read raw.
		/// </summary>
		public virtual void Read( RecordManager manager, ChartContext context )
		{
			short recordId, length;
			byte[] data;
			// The last id handled by a registered serializer, or -1 before any; raw records are
			// stored against it as their position anchor.
			short previousRecordId = -1;
			BiffRecord2 record;
			// A single series context is used for the whole loop, so every registered serializer
			// shares one series index.
			SeriesContext seriesContext = new SeriesContext( context );
			while ( (recordId = manager.BinaryReader.ReadInt16()) != 10 )
			{
				if ( recordId == 4098 )
				{
					ChartRecordSerializer.Read( manager.BinaryReader, context.Chart );
				}
				else if ( recordId == 4197 )
				{
					SeriesIndexSerializer.Read( context.Chart, manager.BinaryReader );
				}
				else if ( recordId == 574 )
				{
					ChartShapesSerializer.Read( context.Chart.Shapes2, manager.BinaryReader );
				}
				else if ( (record = manager.GetSerializer( recordId )) != null )
				{
					// Registered records get the series context rather than the plain chart
					// context, so they can read and set the current index.
					record.Read( manager, seriesContext );
					previousRecordId = recordId;
				}
				else
				{
					// An unknown record's length and payload are always consumed, and are kept in
					// storage only when its id is not in the denied set.
					length = manager.BinaryReader.ReadInt16();
					data = manager.BinaryReader.ReadBytes( length );
					if ( !manager.DeniedRecords.Contains( recordId ) )
					{
						context.Storage.Store( recordId, length, previousRecordId, data );
					}
				}
			}
		}
	}

	internal class ChartStreamReader
	{
		public ChartStreamReader()
		{
		}

		public virtual void ReadBof( RecordManager manager, ChartContext context )
		{
			// Hands the BOF record to the manager's registered reader with the chart context.
			manager.ReadRecord( RecordId.BofBiff8, context );
		}

		/// <summary>
		/// Reads the next id and lets its registered serializer read the record; for id 4098, or an
		/// id with no serializer, only the id is consumed.
		/// </summary>
		public virtual void ReadHeader( RecordManager manager, ChartContext context )
		{
			short recordId = manager.BinaryReader.ReadInt16();
			BiffRecord2 record = manager.GetSerializer( recordId );
			if ( recordId != 4098 )
			{
				if ( record != null )
				{
					record.Read( manager, context );
				}
			}
		}

		/// <summary>
		/// Reads nothing; the base type leaves chart reading to the other methods.
		/// </summary>
		public virtual void ReadChart( RecordManager manager, ChartContext context )
		{
		}
	}

	internal class ChartComposer
	{
		public ChartComposer()
		{
		}

		/// <summary>
		/// Writes a whole chart substream in fixed order: BOF, page setup records, chart data,
		/// dimensions, series indices, shapes, then EOF.
		/// </summary>
		public virtual void Compose( RecordManager manager, ChartContext context )
		{
			manager.WriteRecord( RecordId.BofBiff8, context );
			manager.WriteRecord( RecordId.Header, context );
			manager.WriteRecord( RecordId.Footer, context );
			manager.WriteRecord( RecordId.HCenter, context );
			manager.WriteRecord( RecordId.VCenter, context );
			manager.WriteRecord( RecordId.Setup, context );
			manager.WriteRecord( RecordId.Unknown51, context );
			manager.WriteRecord( RecordId.Units, context );
			ChartRecordSerializer.Write( manager.BinaryWriter, context.Chart );
			manager.WriteRecord( RecordId.Dimensions, context );
			SeriesIndexSerializer.Write( context.Chart, manager.BinaryWriter );
			ChartShapesSerializer.Write( context.Chart.Shapes2, manager.BinaryWriter );
			manager.WriteRecord( RecordId.Eof, context );
		}
	}

	internal class ColumnInfoRecord : BiffRecord2
	{
		public ColumnInfoRecord() : base( RecordId.ColInfo )
		{
		}

		/// <summary>
		/// Reads one column range and assigns a single shared ColumnInfo object to every column in
		/// it, so a later change to one of these columns changes them all.
		/// </summary>
		public override void Read( RecordManager manager, RecordContext context )
		{
			WorksheetContext worksheetContext = (WorksheetContext)context;
			BinaryReader reader = manager.BinaryReader;
			short length = reader.ReadInt16();
			short firstColumn = reader.ReadInt16();
			short lastColumn = reader.ReadInt16();
			ushort width = reader.ReadUInt16();
			ushort format = reader.ReadUInt16();
			ushort options = reader.ReadUInt16();
			Worksheet4.ColumnInfo info = new Worksheet4.ColumnInfo( worksheetContext.Worksheet );
			info.Width = width;
			info.Xf.Reset( format );
			// Bit 4096 is collapsed, bit 1 is hidden and bits 8 to 10 hold the outline level;
			// options 4609 gives hidden, collapsed and level 2.
			info.Collapsed = (options & 4096) != 0;
			info.Hidden = (options & 1) != 0;
			info.OutLevel = (options & 1792) >> 8;
			// Both ends are included: columns 2 to 4 add three entries.
			for ( int column = firstColumn; column < lastColumn + 1; column++ )
			{
				worksheetContext.Worksheet.ColumnInfos.Add( column, info );
			}
			// The ten bytes already read are the five 16-bit fields after the length; anything
			// beyond them is skipped.
			reader.ReadBytes( length - 10 );
		}

		/// <summary>
		/// Writes the single column at the context's Index as a range whose first and last column
		/// are that same index.
		/// </summary>
		public override void Write( RecordManager manager, RecordContext context )
		{
			IndexedWorksheetContext worksheetContext = (IndexedWorksheetContext)context;
			BinaryWriter writer = manager.BinaryWriter;
			writer.Write( Id );
			writer.Write( (short)12 );
			Worksheet4.ColumnInfo info = worksheetContext.Worksheet.ColumnInfos[worksheetContext.Index];
			writer.Write( (short)worksheetContext.Index );
			writer.Write( (short)worksheetContext.Index );
			writer.Write( (short)info.Width );
			writer.Write( (short)info.Xf.Index );
			// Packs options the reverse way of Read: outline level 2 with hidden set gives 0x0201.
			ushort options = (ushort)(info.OutLevel << 8);
			if ( info.Hidden )
			{
				options |= 1;
			}
			if ( info.Collapsed )
			{
				options |= 4096;
			}
			writer.Write( options );
			// A fixed trailing 16-bit field completes the declared length of 12 bytes.
			writer.Write( (short)4 );
		}
	}

	/// <summary>
	/// Base of the context chain passed to record readers and writers; each context keeps its
	/// parent, and subclasses say where unknown records are stored.
	/// </summary>
	[EditorBrowsable( EditorBrowsableState.Never )]
	internal abstract class RecordContext
	{
		private RecordContext parent;

		public abstract RecordStore Storage { get; }

		public RecordContext( RecordContext parent )
		{
			this.parent = parent;
		}

		public RecordContext Parent
		{
			get { return parent; }
		}
	}

	internal class ChartSettingsRecord : BiffRecord2
	{
		public ChartSettingsRecord() : base( RecordId.Country )
		{
		}

		/// <summary>
		/// Payload is two 16-bit values, both fixed at 1, ignoring the context.
		/// </summary>
		public override void Write( RecordManager manager, RecordContext context )
		{
			manager.BinaryWriter.Write( Id );
			manager.BinaryWriter.Write( (short)4 );
			manager.BinaryWriter.Write( (short)1 );
			manager.BinaryWriter.Write( (short)1 );
		}
	}

	internal class AxisSettingsRecord : BiffRecord2
	{
		public AxisSettingsRecord() : base( RecordId.DefaultRowHeight )
		{
		}

		/// <summary>
		/// Payload is two fixed 16-bit values, 0 and 255; the context is not used.
		/// </summary>
		public override void Write( RecordManager manager, RecordContext context )
		{
			manager.BinaryWriter.Write( Id );
			manager.BinaryWriter.Write( (short)4 );
			manager.BinaryWriter.Write( (short)0 );
			manager.BinaryWriter.Write( (short)255 );
		}
	}

	/// <summary>
	/// Write-only record whose payload is one 8-byte double, given when the record is built.
	/// </summary>
	internal class DoubleRecord : BiffRecord2
	{
		private double doubleValue;

		public DoubleRecord( RecordId id, double value ) : base( id )
		{
			doubleValue = value;
		}

		public override void Write( RecordManager manager, RecordContext context )
		{
			manager.BinaryWriter.Write( Id );
			manager.BinaryWriter.Write( (short)8 );
			manager.BinaryWriter.Write( doubleValue );
		}
	}

	/// <summary>
	/// Font record that writes its name as ANSI text; reading through this type throws because
	/// ReadText is not supported.
	/// </summary>
	internal class AnsiFontRecord : FontRecordBase
	{
		public AnsiFontRecord()
		{
		}

		protected override void WriteText( BinaryWriter writer, string text )
		{
			BiffStringHelper.WriteAnsiString( writer, text );
		}

		protected override int GetByteCount( string text )
		{
			return BiffStringHelper.AnsiCountBytes( text );
		}

		protected override string ReadText( BinaryReader reader )
		{
			throw new NotSupportedException();
		}
	}

	/// <summary>
	/// Reads and writes the font record; subclasses choose how the name is encoded and counted.
	/// </summary>
	internal abstract class FontRecordBase : BiffRecord2
	{
		protected const short boldnessBold   = 700;
		protected const short boldnessNormal = 400;

		protected abstract void WriteText( BinaryWriter writer, string text );
		protected abstract int GetByteCount( string text );
		protected abstract string ReadText( BinaryReader reader );

		public FontRecordBase() : base( RecordId.Font )
		{
		}

		/// <summary>
		/// Rebuilds a cached format from the record and registers it in the font table, then moves
		/// the context index on to the next font.
		/// </summary>
		public override void Read( RecordManager manager, RecordContext context )
		{
			IndexedWorkbookContext workbookContext = (IndexedWorkbookContext)context;
			BinaryReader reader = manager.BinaryReader;
			reader.ReadInt16();
			// Height is stored in twentieths of a point; 240 reads as size 12, and integer
			// division drops any fraction.
			int size = reader.ReadInt16() / 20;
			short options = reader.ReadInt16();
			int colorIndex = BiffIndexMapper.TransformIndexFromBiff( reader.ReadInt16() );
			bool bold = reader.ReadInt16() == boldnessBold;
			short escapement = reader.ReadInt16();
			// Escapement 2 means subscript and 1 means superscript; any other value gives neither.
			bool subscript = escapement == 2;
			bool superscript = escapement == 1;
			UnderlineStyle underline = (UnderlineStyle)reader.ReadByte();
			reader.ReadByte();
			reader.ReadByte();
			reader.ReadByte();
			string name = ReadText( reader );
			bool italic = (options & 2) != 0;
			bool strikethrough = (options & 8) != 0;
			FormatCache.CachedFormat format = new FormatCache.CachedFormat( Background.Automatic, bold, colorIndex, name, italic, false, false, size, strikethrough, subscript, superscript, underline );
			workbookContext.Workbook.FontTable.GetStyle( format );
			workbookContext.Index++;
			// After incrementing, an index of 4 is moved to 5, so the counter goes 3 to 5 and
			// never lands on 4.
			if ( workbookContext.Index == 4 )
			{
				workbookContext.Index++;
			}
		}

		/// <summary>
		/// Writes the font at the context's Index, with height, attribute flags, color, weight,
		/// escapement, underline and name.
		/// </summary>
		public override void Write( RecordManager manager, RecordContext context )
		{
			BinaryWriter writer = manager.BinaryWriter;
			writer.Write( Id );
			IndexedWorkbookContext workbookContext = (IndexedWorkbookContext)context;
			Font2 font = workbookContext.Workbook.FontTable[workbookContext.Index];
			// The 14 fixed bytes after the length are height, attributes, color, weight and
			// escapement (2 each), underline and three pad bytes (1 each); the name's byte count
			// is added on.
			writer.Write( (short)(14 + GetByteCount( font.FontStyle )) );
			writer.Write( (short)(font.Size * 20d) );
			FontAttributes attributes = default( FontAttributes );
			if ( (bool)font.Italic )
			{
				attributes |= FontAttributes.Italic;
			}
			if ( (bool)font.OutlineFont )
			{
				attributes |= FontAttributes.Outline;
			}
			if ( (bool)font.Shadow )
			{
				attributes |= FontAttributes.Shadow;
			}
			if ( (bool)font.Strikethrough )
			{
				attributes |= FontAttributes.Strikeout;
			}
			writer.Write( (short)attributes );
			writer.Write( (short)BiffIndexMapper.TransformIndexToBiff( font.ColorIndex ) );
			if ( (bool)font.Bold )
			{
				writer.Write( boldnessBold );
			}
			else
			{
				writer.Write( boldnessNormal );
			}
			// Subscript adds 2 and superscript adds 1, so a font with both set writes 3, which
			// Read turns into neither.
			short escapement = 0;
			if ( (bool)font.Subscript )
			{
				escapement += 2;
			}
			if ( (bool)font.Superscript )
			{
				escapement++;
			}
			writer.Write( escapement );
			writer.Write( (byte)font.Underline );
			writer.Write( GetFirstExtraByte( font ) );
			writer.Write( GetSecondExtraByte( font ) );
			writer.Write( (byte)0 );
			WriteText( writer, font.FontStyle );
		}

		/// <summary>
		/// Both extra bytes are always written as 0; the font argument is not read.
		/// </summary>
		protected byte GetFirstExtraByte( Font2 font )
		{
			return 0;
		}

		protected byte GetSecondExtraByte( Font2 font )
		{
			return 0;
		}
	}
}
