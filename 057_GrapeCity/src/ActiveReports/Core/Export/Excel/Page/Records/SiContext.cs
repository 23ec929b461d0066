/*
 * Holds the sheet-level contexts that carry the current sheet, its index, a position and a pane
 * index between record serializers, plus the simple fixed-value, empty and style serializers.
 * SheetContext and SheetPaneContext follow one pattern: when created from a context of their own
 * type they get a proxy that reads the parent's state, and otherwise they own fresh state. Style
 * records move named and built-in styles between the workbook's SharedStrings collection and its
 * XF table.
 */
using System.IO;
using System.Globalization;
using Biff = GrapeCity.SharpCells.Implementation.Biff;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	/// <summary>
	/// Defines interface for sheet context.
	/// </summary>
	internal class SheetContext : WorkbookContext
	{
		private SheetState sheetState;
		/// <summary>
		/// A nested SheetContext reads Sheet, SheetIndex and Pos from its parent. Setting Sheet or
		/// SheetIndex through it throws, while Pos writes through to the parent.
		/// </summary>
		public SheetContext(RecordContext context) : base(context)
		{
			SheetContext sc = context as SheetContext;
			if(sc != null)
                this.sheetState = new ProxySheetState(sc);
			else
				this.sheetState = new OwnedSheetState();
		}

		/// <summary>
		/// Stored raw records come from the current sheet's Records, so Sheet must be set before
		/// WriteStoredRecords uses this context.
		/// </summary>
		public override RecordStore Storage
		{
			get{return Sheet.Records;}
		}

		/// <summary>
		/// Sheet interface.
		/// </summary>
		public Worksheet3 Sheet 
		{
			get{return sheetState.Sheet;} 
			set{sheetState.Sheet = value;} 
		}
		public int SheetIndex
		{
			get{return sheetState.SheetIndex;}
			set{sheetState.SheetIndex = value;}
		}
		public int Pos
		{
			get{return sheetState.Pos;} 
			set{sheetState.Pos = value;}
		}

		#region private interface
		private abstract class SheetState
		{
			public abstract Worksheet3 Sheet {get; set;}
			public abstract int SheetIndex {get; set;}
			public abstract int Pos {get; set;}
		}
	
		private class OwnedSheetState : SheetState 
		{
			public override Worksheet3 Sheet 
			{
				get {return this.sheet;}
				set {this.sheet = value;}
			}

			public override int SheetIndex 
			{
				get {return this.sheetIndex;}
				set {this.sheetIndex = value;}
			}
			public override int Pos
			{
				get
				{
					return this.pos;
				}
				set
				{
					this.pos = value;
				}
			}

			private Worksheet3 sheet;
			/// <summary>
			/// -1 marks a sheet index that has not been set yet.
			/// </summary>
			private int sheetIndex = -1;
			private int pos = 2;
		}

		private class ProxySheetState : SheetState 
		{
			private SheetContext owner;

			public ProxySheetState(SheetContext sc)
			{
				this.owner = sc;
			}
			public override Worksheet3 Sheet 
			{
				get 
				{
					return this.owner.Sheet;
				}
				set 
				{
					throw new System.InvalidOperationException(
						string.Format(CultureInfo.InvariantCulture, ResourceStrings.GetString("InternalError"), 102, "Invalid usage of Sheet property in proxy Sheet Context"));
				}
			}
			public override int SheetIndex
			{
				get
				{
					return this.owner.SheetIndex;
				}
				set
				{
					throw new System.InvalidOperationException(
						string.Format(CultureInfo.InvariantCulture, ResourceStrings.GetString("InternalError"), 102, "Invalid usage of Sheet Index property in proxy Sheet Context"));
				}
			}
			public override int Pos
			{
				get
				{
					return this.owner.Pos;
				}
				set
				{
					// Unlike Sheet and SheetIndex, Pos may be set through a proxy, and doing so
					// changes the parent's value.
					this.owner.Pos = value;
				}
			}
		}

		#endregion
	}

	/// <summary>
	/// Defines context for indexed sheet.
	/// </summary>
	internal class SheetPaneContext : SheetContext
	{
		private PaneState paneState;
		/// <summary>
		/// Uses the same split for Index. A nested pane context reads its parent's Index, and
		/// setting it throws NotSupportedException rather than InvalidOperationException.
		/// </summary>
		public SheetPaneContext(RecordContext context) : base(context)
		{
			SheetPaneContext siic = context as SheetPaneContext;
			if(siic != null)
                this.paneState = new ProxyPaneState(siic);
			else
				this.paneState = new OwnedPaneState();
		}

		public int Index 
		{
			get{return paneState.Index;} 
			set{paneState.Index = value;} 
		}

		#region private interface
		private abstract class PaneState
		{
			public abstract int Index {get; set;}
		}
	
		private class OwnedPaneState : PaneState 
		{
			public override int Index 
			{
				get {return this.index;}
				set {this.index = value;}
			}

			/// <summary>
			/// -1 until an index is assigned.
			/// </summary>
			private int index = -1;
		}

		private class ProxyPaneState : PaneState 
		{
			private SheetPaneContext owner;

			public ProxyPaneState(SheetPaneContext siic)
			{
				this.owner = siic;
			}
			public override int Index 
			{
				get 
				{
					return this.owner.Index;
				}
				set 
				{
					throw new System.NotSupportedException(
						string.Format(CultureInfo.InvariantCulture, ResourceStrings.GetString("InternalError"), 113, "Invalid usage of Index property in proxy Sheet Indexed Item Context"));
				}
			}
		}
		#endregion
	}

	/// <summary>
	/// Serializer for records with simple content.
	/// </summary>
	internal class ShortValueRecord : BiffRecord2
	{
		/// <summary>
		/// Holds the value to write, and Read replaces it. Because the group shares one instance
		/// per id, a value that was read is what later writes emit.
		/// </summary>
		protected short value;
		protected const short size = 2; 
		protected const short trueValue = 1; 
		protected const short falseValue = 0; 

        /// <summary>
		/// The constructor.
		/// </summary>
		/// <param name="id">The id.</param>
		/// <param name="value">The value.</param>
		public ShortValueRecord(Biff.RecordId id, short value) : base(id)
		{
            this.value = value;
		}
		public override void Read(RecordManager manager, RecordContext context)
		{
			// Skips the length word, then reads the 16-bit value.
			manager.BinaryReader.ReadInt16();
			value = manager.BinaryReader.ReadInt16();
		}
		public override void Write(RecordManager manager, RecordContext context)
		{
			manager.BinaryWriter.Write(this.Id);
			manager.BinaryWriter.Write((short)size);
			manager.BinaryWriter.Write(value); 
		}
	}

	/// <summary>
	/// The most simple record - the record with no content.
	/// </summary>
	internal sealed class EmptyRecord : BiffRecord2
	{
		public EmptyRecord(Biff.RecordId id) : base(id)
		{
		}
		public override void Read(RecordManager manager, RecordContext context)
		{
			// Consumes the zero length word; the record has no body.
			manager.BinaryReader.ReadInt16();
		}
		public override void Write(RecordManager manager, RecordContext context)
		{
			manager.BinaryWriter.Write(this.Id);
			manager.BinaryWriter.Write((short)0);
		}
	}

	/// <summary>
	/// Style serializer/deserilizer.
	/// </summary>
	/// <remarks>
	/// BIFF8 page: 571.
	/// </remarks>
	internal class StyleRecord : BiffRecord2
	{
		private const short size = 4;
		public StyleRecord() : base((Biff.RecordId)(short)659){}
		private void ReadBuiltInStyle(BinaryReader br, WorkbookContext manager, ushort num)
		{
			byte type = br.ReadByte();
			byte level = br.ReadByte();
			// Built-in style ids index this table; a record with an id above 9 is ignored.
			if(type > 9) return;
			// The type byte indexes this ten-entry name table.
			string name = new string[] {BuiltInStyleParser.Normal, "RowLevel_", "ColLevel_", BuiltInStyleParser.Comma, BuiltInStyleParser.Currency, BuiltInStyleParser.Percent, BuiltInStyleParser.Comma0, BuiltInStyleParser.Currency0, "Hyperlink", "FollowedHyperlink"}[type]; 
			// Outline-level styles append the level plus one, so type 1 with level byte 0 gives
			// "RowLevel_1".
			if(type == 1 || type == 2) name += (level + 1).ToString(manager.Workbook.CultureInfo);
			// A built-in style already present under that name is left unchanged.
			if(manager.Workbook.SharedStrings.Contains(name) == false)
				manager.Workbook.SharedStrings.CreateBuiltInStyle(name, (CellFormat2)manager.Workbook.XfTable[num]);
		}
		private void ReadUserStyle(BinaryReader br, WorkbookContext manager, ushort num)
		{
			// A user style carries its name after the XF word and binds that name to XF entry num.
			string name = BiffStringHelper.ReadN2UnicodeString(br);
			manager.Workbook.SharedStrings.Create(name);
            manager.Workbook.SharedStrings[name].StyleXf = (CellFormat2)manager.Workbook.XfTable[num];
		}
		public override void Read(RecordManager manager, RecordContext context)
		{
			WorkbookContext hi = (WorkbookContext)context;
			BinaryReader br = manager.BinaryReader;
			
			br.ReadInt16();
			ushort raw = br.ReadUInt16();

			// Bit 0x8000 marks a built-in style, and in both cases the low 12 bits are the XF
			// index.
			if((raw & 0x8000) != 0)
				ReadBuiltInStyle(br, hi, (ushort)(raw & 0xfff)); 
			else
				ReadUserStyle(br, hi, (ushort)(raw & 0xfff));
		}
		public override void Write(RecordManager manager, RecordContext context)
		{
			/*
			 * 1 	0 	0: Normal
			 * 1 	1 	0: RowLevel_$n ($n is the outline level -1, e.g., RowLevel_0 for level 1)
			 * 1 	2 	0: ColLevel_$n ($n is the outline level -1, e.g., ColLevel_0 for level 1)
			 * 
			 * 1 	3 	0: Comma
			 * 1 	4 	0: Currency
			 * 1 	5 	0: Percent
			 * 1 	6 	0: Comma [0]
			 * 1 	7 	0: Currency [0]
			 */
			IndexedWorkbookContext hi = (IndexedWorkbookContext)context;
			// The context must be an IndexedWorkbookContext, whose Index selects the style.
			StyleBase s = hi.Workbook.SharedStrings[hi.Index];
			switch(s)
			{
				case BuiltInCellStyle bSid:
					WriteBuiltInStyle(manager.BinaryWriter, bSid);
					return;
				case NamedStyle uSid:
					WriteUserStyle(manager.BinaryWriter, uSid);
					return;
				// Any style that is neither built-in nor named throws.
				default:
					throw new System.ApplicationException(
						string.Format(CultureInfo.InvariantCulture, ResourceStrings.GetString("InternalError"), 114, "Can't write not user and not built-in style"));
			}
		}
		private void WriteUserStyle(BinaryWriter bw, NamedStyle x)
		{
			// The length counts 2 bytes per name character plus 5, so a 5-character name gives 15.
			// It must match what the XF word and WriteN2UnicodeString emit.
			short dataLength = (short)(x.Name.Length * 2 + 5);
			
			// 0x293 equals 659, the same id StyleRecord registers.
			bw.Write((short)0x293);
			bw.Write(dataLength);
			bw.Write((ushort)x.StyleXf.Index); //xfindex
			BiffStringHelper.WriteN2UnicodeString(bw, x.Name);
		}
		private void WriteBuiltInStyle(BinaryWriter bw, BuiltInCellStyle x)
		{
			// The XF index with bit 0x8000 set marks the style as built-in, mirroring Read.
			ushort flags = (ushort)x.StyleXf.Index;
			flags |= 0x8000;

			bw.Write((short)659);
			// A size of 4 counts the flags word, the style byte and the level, so Level must
			// serialize as one byte.
			bw.Write((short)size);
			bw.Write(flags);
			bw.Write((byte)x.Style);
			bw.Write(x.Level);
		}		
	}
}
