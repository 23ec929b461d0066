/*
 * Supplies the record layer for a BIFF8 stream: an abstract serializer base, a group that maps
 * each record id to one shared serializer instance, serializers for margins, cells, rows, scale
 * and selection, nested row-block contexts, and the RecordManager that owns the stream. Read
 * methods start at the length word because the id is already consumed; Write methods emit the id,
 * the length and the body. The manager dispatches ReadRecord and WriteRecord by id through the
 * group and, after writing, appends raw records stored under that id. It also maps formula token
 * codes to token serializers through a 64-slot table.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using Biff = GrapeCity.SharpCells.Implementation.Biff;
using GrapeCity.SharpCells.Implementation.Formulas;
using System.Globalization;
using CellsFileFormat = GrapeCity.SharpCells.FileFormat;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{	
	/// <summary>
	/// Base class for BIFF record serializer/deserializer.
	/// </summary>
	/// <remarks>
	/// See BIFF see Chapter - 'Record Serialization Model' for more details.
	/// </remarks>
	internal abstract class BiffRecord2
	{
		#region private fields
		protected const int RecordLimit = 8224;
		private short id;
		#endregion

		#region constructors
		protected BiffRecord2(Biff.RecordId recordId)
		{
			this.id = (short)recordId;
		}
		protected BiffRecord2(short recordId)
		{
			this.id = recordId;
		}
		#endregion

		#region public and protected section
		/// <summary>
		/// The id of binary record.
		/// </summary>
		public virtual short Id 
		{ 
			get
			{
				return id;
			}
		} 

		/// <summary>
		/// Reads binary represention from stream and populate an object graph. By default skips the record data. 
		/// </summary>
		/// <param name="manager"></param>
		/// <param name="context"></param>
		public virtual void Read(RecordManager manager, RecordContext context)
		{
			EatRecord(manager);
		}
		/// <summary>
		/// Write binary represention from object graph.
		/// </summary>
		/// <param name="manager"></param>
		/// <param name="context"></param>
		public abstract void Write(RecordManager manager, RecordContext context);

		/// <summary>
		/// Skips a record body. The caller must already have consumed the two-byte id, and the
		/// stream must support seeking. The default Read uses this, so records without their own
		/// Read are passed over.
		/// </summary>
		public static void EatRecord(RecordManager manager)
		{
			short length = manager.BinaryReader.ReadInt16();

			manager.BinaryReader.BaseStream.Seek(length, SeekOrigin.Current);
		}
		#endregion
	}

	/// <summary>
	/// Chache for record serializers.
	/// </summary>
	internal class BiffRecordGroup
	{
		/// <summary>
		/// Maps each boxed short id to one serializer instance that is reused for every record with
		/// that id. Any state a serializer keeps between Read and Write is therefore shared by all
		/// uses.
		/// </summary>
		private Hashtable serializers = new Hashtable(200);
		/// <summary>
		/// A later registration replaces an earlier one with the same id. A subclass constructor
		/// runs after this one, so it can override any default registered here.
		/// </summary>
		protected BiffRecordGroup()
		{
			Register(new EmptyRecord(Biff.RecordId.Eof)); 
			// ShortValueRecord entries carry the value they write, and their Read overwrites it
			// with the value read.
			Register(new ShortValueRecord(Biff.RecordId.InterfaceHdr, 1252)); 
			Register(new ShortValueRecord(Biff.RecordId.Mms, 0)); 
			Register(new EmptyRecord(Biff.RecordId.InterfaceEnd)); 
			Register(new ShortValueRecord(Biff.RecordId.CodePage, 1252)); 
			Register(new BooleanRecordBase((Biff.RecordId)(short)353, false)); 
			Register(new ShortValueRecord(Biff.RecordId.FNGroupCount, 14)); 
			Register(new WindowProtectRecord()); 
			Register(new ProtectRecord()); 
			Register(new SheetProtectionRecord()); 
			Register(new BooleanRecordBase((Biff.RecordId)(short)431, false)); 
			Register(new ShortValueRecord(Biff.RecordId.Prot4RevPass, 0)); 
			Register(new Window1Record()); 
			Register(new BooleanRecordBase((Biff.RecordId)(short)64, false)); 
			Register(new BooleanRecordBase((Biff.RecordId)(short)34, false)); 
			Register(new ShortValueRecord(Biff.RecordId.Precision, 1)); 
			Register(new BooleanRecordBase((Biff.RecordId)(short)439, false)); 
			Register(new BooleanRecordBase((Biff.RecordId)(short)218, false)); 
			Register(new AnsiFontRecord()); 
			Register(new AnsiNumberFormatRecord()); 
			Register(new StyleRecord()); 
			Register(new BooleanRecordBase((Biff.RecordId)(short)352, false)); 
			Register(new BoundSheetRecord()); 
			Register(new ChartSettingsRecord()); 
			Register(new ShortValueRecord(Biff.RecordId.CalcMode, 1)); 
			Register(new ShortValueRecord(Biff.RecordId.CalcCount, 100)); 
			Register(new ShortValueRecord(Biff.RecordId.RefMode, 1));
			Register(new BooleanRecordBase((Biff.RecordId)(short)17, false)); 
			Register(new DoubleRecord(Biff.RecordId.Delta, 0.001)); 
			Register(new BooleanRecordBase((Biff.RecordId)(short)95, true)); 
			Register(new BooleanRecordBase((Biff.RecordId)(short)130, true)); 
			Register(new OutlineLevelsRecord());
			Register(new AxisSettingsRecord()); 
			Register(new SheetPropertiesRecord()); 
			Register(new PageSetupRecord()); 
			Register(new ShortValueRecord(Biff.RecordId.DefColWidth, 8)); 
			Register(new SelectionRecord()); 
			Register(new RowRecord()); 
			Register(new NumberRecord()); 
			Register(new BlankCellRecord()); 
			Register(new BoolErrRecord()); 
			Register(new ShortValueRecord(Biff.RecordId.Unknown51, 3)); 
			Register(new ShortValueRecord(Biff.RecordId.Units, 0)); 
			Register(new Int32ValueRecord(Biff.RecordId.Scl, unchecked((int)0x00010001))); 
			Register(new ShortValueRecord(Biff.RecordId.SerToCrt, 0)); 
			Register(new ShortValueRecord(Biff.RecordId.Unknown4191, 0)); 
			Register(new DrawingRecord()); 
			Register(new DrawingGroupRecord()); 
			Register(new RkRecord()); 
			Register(new CellFormulaRecord()); 
			Register(new MultipleRkCellsRecord()); 
			Register(new MultipleBlankCellsRecord()); 
			Register(new ColumnInfoRecord()); 
			Register(new PaneRecord()); 
			Register(new ScaleRecord()); 
			Register(new PageHeaderRecord()); 
			Register(new PageFooterRecord()); 
			Register(new HorizontalCenterRecord()); 
			Register(new VerticalCenterRecord()); 
			Register(new LeftMarginRecord()); 
			Register(new RightMarginRecord()); 
			Register(new TopMarginRecord());
			Register(new BottomMarginRecord());
			Register(new PrintGridlinesRecord());
			Register(new PrintHeadingsRecord());
			Register(new ScenarioProtectRecord());
			Register(new ObjectProtectRecord());
		}

		/// <summary>
		/// Returns null for an id that was never registered, since Hashtable yields null for a
		/// missing key.
		/// </summary>
		public virtual BiffRecord2 GetSerializer(short id)
		{
			return (BiffRecord2)serializers[id];				
		}		

		protected void Register(BiffRecord2 serializer)
		{
			// A duplicate id replaces the existing entry instead of letting Hashtable.Add throw.
			if(serializers.Contains(serializer.Id))
			{
				serializers[serializer.Id] = serializer; //replace existed!
				return; 
			}
			serializers.Add(serializer.Id, serializer);
		}
	}

	/// <summary>
	/// Right margin record implementation.
	/// </summary>
	/// <remarks>
	/// See BIFF8, page 283.
	/// </remarks>
	internal class RightMarginRecord : BiffRecord2
	{
		public RightMarginRecord() : base((Biff.RecordId)(short)39){}
		public override void Read(RecordManager manager, RecordContext context)
		{
			BinaryReader reader = manager.BinaryReader;
			Worksheet3 sheet = ((SheetContext)context).Sheet;
			// Skips the length word that precedes the 8-byte margin value.
			reader.ReadInt16();
			sheet.PageSetup.RightMargin = reader.ReadDouble();
		}
		public override void Write(RecordManager manager, RecordContext context)
		{
			BinaryWriter writer = manager.BinaryWriter;
			writer.Write(this.Id);
			writer.Write((short)8);
			writer.Write(((SheetContext)context).Sheet.PageSetup.RightMargin);
		}
	}

	/// <summary>
	/// Represent Rk Record.
	/// </summary>
	/// <remarks>
	/// See BIFF8 page: 356.
	/// </remarks>
	internal class RkRecord : BiffRecord2
	{
		public RkRecord() : base((Biff.RecordId)(short)638) {}
		public override void Read(RecordManager manager, RecordContext context)
		{
			WorksheetContext cd = (WorksheetContext)context;
			BinaryReader br = manager.BinaryReader;
		
			// After the length come the row, the column, the format index and a 32-bit RK value,
			// which RkToDouble turns into a double.
			br.ReadInt16();
			short row = br.ReadInt16();
			short col = br.ReadInt16();
			ushort num = br.ReadUInt16();
			int rk =  br.ReadInt32();
		
			double val = BiffStringHelper.RkToDouble(rk);
		
			// Creates the cell if it does not exist yet and resets its format to the record's
			// format index.
			WorksheetCell c = cd.Worksheet.GetOrCreateCell(row, col);
			c.Value = val;
			c.Format.Reset(num);
		}
		/// <summary>
		/// This serializer only reads; writing through it throws NotSupportedException, naming the
		/// Number record instead.
		/// </summary>
		public override void Write(RecordManager manager, RecordContext context)
		{
			throw new NotSupportedException(
				string.Format(CultureInfo.InvariantCulture, ResourceStrings.GetString("InvalidUsage"), "Rk record", "Number record"));
		}
	}

	/// <summary>
	/// Row block context.
	/// </summary>
	internal class SheetBlockContext : WorksheetContext
	{
		private BlockState blockState;
		/// <summary>
		/// A context built from another SheetBlockContext gets a proxy that reads the parent's
		/// Index, RowPosition and CellPositions, so nested contexts share one block state. Setting
		/// Index or RowPosition through the proxy throws InvalidOperationException. Any other
		/// source context gets fresh owned state.
		/// </summary>
		public SheetBlockContext(RecordContext context) : base(context)
		{
			SheetBlockContext rc = context as SheetBlockContext;
			if(rc != null)
				this.blockState = new ProxyBlockState(rc);
			else
				this.blockState = new OwnedBlockState();
		}

		public int Index 
		{
			get{return blockState.Index;} 
			set{blockState.Index = value;} 
		}

		public long RowPosition
		{
			get{return blockState.RowPosition;}
			set{blockState.RowPosition = value;}
		}

		/// <summary>
		/// The proxy returns the owner's list itself, so positions added through a nested context
		/// land in the owner's list.
		/// </summary>
		public IList CellPositions
		{
			get{return blockState.CellPositions;}
		}

		#region private interface
		private abstract class BlockState
		{
			public abstract int Index {get; set;}
			public abstract IList CellPositions {get;}
			public abstract long RowPosition{get;set;}
		}
	
		private class OwnedBlockState : BlockState 
		{
			public override int Index 
			{
				get {return this.index;}
				set {this.index = value;}
			}
			public override IList CellPositions
			{
				get{return this.cellPositions;}
			}
			public override long RowPosition
			{
				get
				{
					return this.rowPosition;
				}
				set
				{
					this.rowPosition = value;
				}
			}

			/// <summary>
			/// -1 marks an index or row position that has not been set yet.
			/// </summary>
			private int index = -1;
			private ArrayList cellPositions = new ArrayList();
			private long rowPosition = -1;
		}

		private class ProxyBlockState : BlockState 
		{
			private SheetBlockContext owner;

			public ProxyBlockState(SheetBlockContext rc)
			{
				this.owner = rc;
			}
			public override int Index 
			{
				get 
				{
					return this.owner.Index;
				}
				set 
				{
					throw new InvalidOperationException(
						string.Format(CultureInfo.InvariantCulture, ResourceStrings.GetString("InternalError"), 110, "Invalid usage of Index property in proxy RowBlock Context"));
				}
			}
			public override IList CellPositions
			{
				get
				{
					return this.owner.CellPositions;
				}
			}	
			public override long RowPosition
			{
				get
				{
					return this.owner.RowPosition;
				}
				set
				{
					throw new InvalidOperationException(
						string.Format(CultureInfo.InvariantCulture, ResourceStrings.GetString("InternalError"), 111, "Invalid usage of RowPosition property in proxy RowBlock Context"));
				}
			}
		}
		#endregion
	}

	/// <summary>
	/// Row context.
	/// </summary>
	internal class RowBlockContext : SheetBlockContext
	{
		private RowState rowState;
		/// <summary>
		/// Uses the same owned/proxy split for Row. A nested RowBlockContext reads its parent's Row
		/// and may not set it, and through the base constructor it also shares the block state.
		/// </summary>
		public RowBlockContext(RecordContext context) : base(context)
		{
			RowBlockContext rc = context as RowBlockContext;
			if(rc != null)
				this.rowState = new ProxyRowState(rc);
			else
				this.rowState = new OwnedRowState();
		}

		public int Row 
		{
			get{return rowState.Row;} 
			set{rowState.Row = value;} 
		}

		#region private interface
		private abstract class RowState
		{
			public abstract int Row {get; set;}
		}
	
		private class OwnedRowState : RowState 
		{
			public override int Row 
			{
				get {return this.row;}
				set {this.row = value;}
			}

			/// <summary>
			/// -1 until a row is assigned.
			/// </summary>
			private int row = -1;
		}

		private class ProxyRowState : RowState 
		{
			private RowBlockContext owner;

			public ProxyRowState(RowBlockContext rc)
			{
				this.owner = rc;
			}
			public override int Row 
			{
				get 
				{
					return this.owner.Row;
				}
				set 
				{
					throw new InvalidOperationException(
						string.Format(CultureInfo.InvariantCulture, ResourceStrings.GetString("InternalError"), 102, "Invalid usage of Row property in proxy Row Context"));
				}
			}
		}
		#endregion
	}

	/// <summary>
	/// Row Serlizer.
	/// </summary>
	/// <remarks>
	/// See BIFF8 page: 340.
	/// </remarks>
	internal class RowRecord : BiffRecord2
	{
		private const short size = 16;
		public RowRecord() : base((Biff.RecordId)(short)520){}
		public override void Read(RecordManager manager, RecordContext context)
		{
			WorksheetContext ctx = (WorksheetContext)context;
			BinaryReader br = manager.BinaryReader;

			// Skips the length and reads the row number; the first-column and last-column words
			// after it are skipped.
			br.ReadInt16();
			ushort rowNumber = br.ReadUInt16();

			br.ReadUInt16();
			br.ReadUInt16();
			ushort height = br.ReadUInt16();

			// Skips two words before the flags.
			br.ReadUInt16();
			br.ReadUInt16();
			ushort flags = br.ReadUInt16(); 
			ushort formatIndex = br.ReadUInt16(); 
	
			Worksheet4.RowInfo rr = new Worksheet4.RowInfo(ctx.Worksheet);
			
			// Only the low 12 bits hold the format index; a zero index leaves the RowInfo's
			// default Xf untouched.
			if((formatIndex & 0x0FFF) != 0) 
				rr.Xf.Reset(formatIndex & 0x0FFF);
			rr.Height = height;
			rr.Collapsed = ((flags & 0x10) != 0);
			// The outline level is the low three bits, so its value lies from 0 to 7.
			rr.OutLevel = flags & 0x07;
			rr.Hidden = ((flags & 0x20) != 0);
			ctx.Worksheet.RowInfos.Add(rowNumber, rr);
		}
		public override void Write(RecordManager manager, RecordContext context)
		{
			RowBlockContext src = (RowBlockContext)context;
			BinaryWriter bw = manager.BinaryWriter;
			/////////////////////////////////////////
			SortedList<int, WorksheetCell> cells = src.Worksheet.GetRow(src.Row);
			// When this yields null, the defaults below are written: height 0xff, columns 0 to 1,
			// no flags and format 0.
			Worksheet4.RowInfo rr = src.Worksheet.RowInfos[src.Row];
			ushort flags = 0, formatIndex=0, height=0xff, firstColumn=0, lastColumn =1;
			if(rr!=null)
			{
				formatIndex = (ushort)rr.Xf.Index;
				height = (ushort)rr.Height;
				flags |= (ushort)rr.OutLevel;
				if(rr.Collapsed) flags |= 0x10;
				if(rr.Hidden) flags |= 0x20;
				// Bits 0x1C0 are set on every row that has row info, alongside the outline level,
				// collapsed and hidden bits.
				flags |= 0x000001C0;
			}
			
			if(cells != null)
			{
				// Assumes a non-null row list is non-empty and sorted by column, so the first and
				// last values bound the span; ROW stores one past the last column.
				firstColumn = (ushort)cells.Values[0].Column;
				lastColumn =(ushort)(cells.Values[cells.Count - 1].Column + 1);
			}
			/////////////////////////////////////////
			int rowNumber = src.Row;
			bw.Write(this.Id);
			// The length is 16 bytes: eight 16-bit fields.
			bw.Write((short)16);
			bw.Write((ushort)rowNumber);
			bw.Write(firstColumn);
			bw.Write(lastColumn);
			bw.Write(height);
			bw.Write((short)0); //A GrowRow
			bw.Write((short)0); //B GrowRow
			bw.Write(flags);
			bw.Write(formatIndex);
		}
	}

	/// <summary>
	/// Represent scenario protection record implementation.
	/// </summary>
	internal class ScenarioProtectRecord : BooleanRecordBase
	{
		public ScenarioProtectRecord() : base((Biff.RecordId)(short)221) {}
		public override void Read(RecordManager manager, RecordContext context)
		{
			base.Read (manager, context);
		}
		public override void Write(RecordManager manager, RecordContext context)
		{
			// Write ignores the model and always emits true.
			base.booleanValue = true;
			base.Write (manager, context);
		}
	}

	/// <summary>
	/// Represent SCL Record Implementation.
	/// </summary>
	/// <remarks>
	/// See BIFF8 page: 475
	/// </remarks>
	internal class ScaleRecord : BiffRecord2
	{
		public ScaleRecord() : base((Biff.RecordId)(short)160){}
		public override void Read(RecordManager manager, RecordContext context)
		{
			BinaryReader br = manager.BinaryReader;
		
			br.ReadInt16();
			// The zoom is stored as a fraction: num 3 and den 4 give (int)(0.75 * 100) = 75.
			ushort num =  br.ReadUInt16();
			ushort den =  br.ReadUInt16();
		
			SheetContext hi = (SheetContext)context;
			Worksheet3 sheet = hi.Sheet;
		
			// Applies to the last SheetViewSettings entry, so the record that adds that entry must
			// be read first; with an empty Shapes2 the index -1 is out of range.
			SheetViewSettings item = sheet.Shapes2[sheet.Shapes2.Count-1];
			if (item.SavedInPageBreakPreview)
			{
				item.ZoomInPageBreakPreview = ((int) ((((double) num) / ((double) den)) * 100));
			}
			else
			{
				item.ZoomInNormalView = ((int) ((((double) num) / ((double) den)) * 100));
			}
		}
		public override void Write(RecordManager manager, RecordContext context)
		{
			BinaryWriter bw = manager.BinaryWriter;
			SheetPaneContext hi = (SheetPaneContext)context;
			// Write picks the entry by the pane context's Index, whereas Read uses the last entry.
			SheetViewSettings item = hi.Sheet.Shapes2[hi.Index];

			bw.Write(this.Id);
			bw.Write((short)4);
			// Writes the zoom over a denominator of 100, so 75 is written as 75/100.
			bw.Write((short)(item.SavedInPageBreakPreview ? item.ZoomInPageBreakPreview : item.ZoomInNormalView));
			bw.Write((short)100);
		}
	}

	/// <summary>
	/// Selection record serializer.
	/// </summary>
	internal class SelectionRecord : BiffRecord2
	{
		public SelectionRecord() : base((Biff.RecordId)(short)29)	{}
		/// <summary>
		/// Writes a fixed 15-byte body (one byte, six words, two bytes) whatever the sheet holds.
		/// With no Read override, reading skips this record through EatRecord.
		/// </summary>
		public override void Write(RecordManager manager, RecordContext context)
		{
			BinaryWriter bw = manager.BinaryWriter;
			
			bw.Write((short)this.Id);
			bw.Write((short)15);
			bw.Write((byte)3);
			bw.Write((short)0);
			bw.Write((short)0);
			bw.Write((short)0);
			bw.Write((short)1);
			bw.Write((short)0);
			bw.Write((short)0);
			/*character*/bw.Write((byte)0);
			/*character*/bw.Write((byte)0);
		}
	}

	/// <summary>
	/// Defines interface for BIFF 97 serialization manager.
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never), SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
	internal abstract class RecordManager
	{
		#region private fields
        /// <summary>
        /// Built on first access through TokenSerializers and then held in this static field for
        /// all managers.
        /// </summary>
        private static FormulaTokenSerializer[] formulaTokenSerializers;
		private BiffRecordGroup manager;
		private BinaryReader m_br;
		private Stream m_s;
		private BinaryWriter m_bw;
		private FormulaSerializer formulaSerializer;
		#endregion

		/// <summary>
		/// Obtain serialization manager from stream based on header information.
		/// </summary>
		/// <param name="stream">The stream with data.</param>
		/// <returns>Serialization manager (BiffManager) for data.</returns>
		public static RecordManager GetManager(CellsFileFormat fileFormat, Stream stream)
		{
			// Both accepted formats get a Biff8Session; any other format throws
			// ArgumentOutOfRangeException.
			if(fileFormat == CellsFileFormat.Excel7 || fileFormat == CellsFileFormat.WorkbookNormal )
                return new Biff8Session(stream);
			else
                throw new ArgumentOutOfRangeException(
                    string.Format(CultureInfo.InvariantCulture, ResourceStrings.GetString("UnsupportedBiff"), "serialization manager"));
		}
		public static RecordManager GetManager(int biffVersion, Stream stream)
		{
			if(biffVersion == 8)
                return new Biff8Session(stream);
			else
                throw new ArgumentOutOfRangeException(
                    string.Format(CultureInfo.InvariantCulture, ResourceStrings.GetString("UnsupportedBiff"), "serialization manager"));
		}

		internal abstract LinkTableBase CreateExternalBookWriter();
		private  ArrayList deniedRecords = new ArrayList();
		/// <summary>
		/// Both arguments are required. The ids added after the null check fill the list exposed as
		/// DeniedRecords.
		/// </summary>
		internal RecordManager(BiffRecordGroup manager, Stream s)
		{
			if(manager == null || s == null)
                throw new ArgumentNullException(
                    string.Format(CultureInfo.InvariantCulture, ResourceStrings.GetString("InternalError"), 112, "Invalid data in serialization manager constructor"));
			
			this.manager = manager;
			m_s = s;
			this.deniedRecords.Add((short)0xED);
			this.deniedRecords.Add((short)0x1066);
			this.deniedRecords.Add((short)0x852);
			this.deniedRecords.Add((short)0x850);
			this.deniedRecords.Add((short)0x853);
			this.deniedRecords.Add((short)0x86B);
		}
		private static FormulaTokenSerializer[] TokenSerializers
		{
			get
			{
				if(formulaTokenSerializers == null)
					formulaTokenSerializers = CreateTokenSerializers();
				return formulaTokenSerializers;
			}
		}
		private static FormulaTokenSerializer[] CreateTokenSerializers()
		{
			// Slots are indexed by the 6-bit code produced in GetFormulaTokenSerializer, and a
			// null slot means that code has no serializer. One instance can serve several codes;
			// for example, referenceToken sits at 36, 42 and 44.
			FormulaTokenSerializer[] res = new FormulaTokenSerializer[64];
			
			OperatorTokenSerializer operatorToken = new OperatorTokenSerializer();
			ReferenceTokenSerializer referenceToken = new ReferenceTokenSerializer();
			AreaTokenSerializer areaToken = new AreaTokenSerializer();
			ArrayTokenSerializer arrayToken = new ArrayTokenSerializer();
			ExpressionTokenSerializer expressionToken = new ExpressionTokenSerializer();
			NameTokenSerializer nameToken = new NameTokenSerializer();
			Reference3dTokenSerializer reference3dToken = new Reference3dTokenSerializer();
			Area3dTokenSerializer area3dToken = new Area3dTokenSerializer();
			MemoryAreaTokenSerializer memoryAreaToken = new MemoryAreaTokenSerializer();

			res[0] = null;

			//classes 1
			res[1] = expressionToken;
			res[2] = expressionToken;
			res[3] = operatorToken;
			res[4] = operatorToken;
			res[5] = operatorToken;
			res[6] = operatorToken;
			res[7] = operatorToken;
			res[8] = operatorToken;
			res[9] = operatorToken;
			res[10] = operatorToken;
			res[11] = operatorToken;
			res[12] = operatorToken;
			res[13] = operatorToken;
			res[14] = operatorToken;
			res[15] = operatorToken;
			res[16] = operatorToken;
			res[17] = operatorToken;
			res[18] = operatorToken;
			res[19] = operatorToken;
			res[20] = operatorToken;
			res[21] = operatorToken;
			res[22] = operatorToken;
			res[23] = new StringTokenSerializer();
			res[24] = null;
			res[25] = new AttributeTokenSerializer();
			res[26] = null;
			res[27] = null;
			res[28] = new ErrorTokenSerializer();
			res[29] = new BooleanTokenSerializer();
			res[30] = new IntegerTokenSerializer();
			res[31] = new NumberTokenSerializer();
			res[32] = arrayToken;
			res[33] = new FunctionTokenSerializer();
			res[34] = new VariableFunctionTokenSerializer();
			res[35] = nameToken;

			//classes: 2
			res[36] = referenceToken;
			res[37] = areaToken;
			res[38] = memoryAreaToken;//(flagged)
			res[39] = null;
			res[40] = null;

			//classes: 3 (Flagged)
			res[41] = memoryAreaToken;
			res[42] = referenceToken;
			res[43] = areaToken;

			//classes: 4 
			res[44] = referenceToken;
			res[45] = areaToken;
			res[46] = memoryAreaToken;//(flagged)
			res[47] = null;
			res[48] = null;

			//classes: 5, 6, 7 and 9 - nulls (not defined)
			res[49] = null;
			res[50] = null;
			res[51] = null;
			res[52] = null;

			res[53] = null;
			res[54] = null;
			res[55] = null;
			res[56] = null;
			res[57] = new ExternalNameTokenSerializer();

			res[58] = reference3dToken;
			res[59] = area3dToken;
			res[60] = reference3dToken;
			res[61] = area3dToken;
			
			res[62] = null;
			res[63] = null;
			return res;
		}

		/// <summary>
		/// Return real biff version;
		/// </summary>
		public virtual int BiffVersion
		{
			// The base returns 0.
			get{return 0;}
		}
		internal BiffRecord2 GetSerializer(short s)
		{
			return manager.GetSerializer(s);
		}
		public BinaryReader BinaryReader
		{
			get
			{
				// The reader and the writer wrap the same stream, so they share its position.
				if(m_br == null) m_br = new BinaryReader(m_s);
				return m_br;
			}
		}
		public BinaryWriter BinaryWriter
		{
			get
			{
				if(m_bw == null) m_bw = new BinaryWriter(m_s);
				return m_bw;
			}
		}

		internal void WriteRecord(Biff.RecordId s, RecordContext context)
		{
			// The serializer writes first, and then raw records stored under the same id follow
			// it, so each stays next to the record it was kept with.
			GetSerializer((short)s).Write(this, context);
            WriteStoredRecords(s, context);
		}

		internal void WriteStoredRecords(Biff.RecordId s, RecordContext context)
		{
			// Stored entries are written verbatim as id, size and data; nothing is written when
			// Restore returns null.
			ArrayList records = context.Storage.Restore((short)s);
			if( records!= null)
			{
				foreach(RecordStore.RecordEntry record in records)
				{
					this.BinaryWriter.Write(record.Id);
					this.BinaryWriter.Write(record.Size);
					this.BinaryWriter.Write(record.Data);
				}
			}
		}
		internal void ReadRecord(Biff.RecordId s, RecordContext context)
		{
			GetSerializer((short)s).Read(this, context);
		}
		internal virtual SheetRecordWriterHost CreateSheetWriter()
		{
			return new SheetRecordWriterHost(new WorksheetSerializer());
		}

		internal virtual ChartComposer CreateChartComposer()
		{
			return new ChartComposer();
		}
		internal virtual FormulaSerializer CreateSheetReader()
		{
			return new FormulaSerializer();
		}
		internal FormulaSerializer Formulas
		{
			get
			{
				// Created once per manager through the virtual CreateSheetReader.
				if(formulaSerializer == null)
					formulaSerializer = CreateSheetReader();
				return formulaSerializer;
			}
		}

		/// <summary>
		/// Record types which cannot be used in the stream until the appropriate INTERFACEHDR record is encountered
		/// </summary>
		public ArrayList DeniedRecords
		{
			get
			{
				return this.deniedRecords;
			}
		}

		/// <summary>
		/// Find class id.
		/// </summary>
		/// <param name="type">formula token id.</param>
		/// <returns></returns>
		internal virtual FormulaTokenSerializer GetFormulaTokenSerializer(GrapeCity.SharpCells.Implementation.Formulas.FormulaTokenId type)
		{
			// Folds class variants onto one slot: when bit 0x40 is set, bit 0x20 is forced on, and
			// then the top two bits are dropped. Token 0x44 becomes 0x64 and then 0x24 (36,
			// referenceToken), the same slot as 0x24 itself.
			int ctypeVal = (byte)type;
			if( (ctypeVal & 0x40) != 0)
				ctypeVal |= 0x20;

			ctypeVal = ctypeVal & 0x3F;
			
			return TokenSerializers[ctypeVal];
		}
	}
}
