/*
 * Drives BIFF record reading and writing over one stream, and the static GetManager methods accept
 * only BIFF8. Each record read or write looks up a serializer by record id from the factory and
 * passes it the manager plus a Context. After a known record is written, the unrecognized records
 * the context kept under that id are written back raw. The binary reader, writer and formula
 * formatter are created on first use and reused. Formula tokens go through one static 64-slot
 * serializer table that all managers share.
 */
using GrapeCity.SharpCells.Implementation.Formulas;
using System;
using System.Collections;
using System.Globalization;
using System.IO;

namespace GrapeCity.SharpCells.Implementation.Biff
{
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public abstract class SerializationManager
	{
		#region Fields
		private static UnknownTokenSerializer[] formulaTokenSerializers = null;

		#region Data
		private RecordSerializerFactory recordSerializerFactory;
		private BinaryReader binaryReader;
		private Stream stream;
		private BinaryWriter binaryWriter;
		private FormulaFormatter formulaFormatter;
		#endregion
		#endregion

		#region External access
		internal abstract BiffExternalData CreateBiffExternalData();

		/// <summary>
		/// Excel7 and WorkbookNormal both map to the BIFF8 manager; any other format throws
		/// ArgumentOutOfRangeException with a message taken from the resource strings.
		/// </summary>
		public static SerializationManager GetManager(FileFormat fileFormat, Stream stream)
		{
			if (fileFormat == FileFormat.Excel7 || fileFormat == FileFormat.WorkbookNormal)
			{
				return new Biff8SerializationManager(stream);
			}
			else
			{
				throw new ArgumentOutOfRangeException(string.Format(CultureInfo.InvariantCulture, ResourceStrings.GetString("UnsupportedBiff"), "serialization manager"));
			}
		}

		/// <summary>
		/// Only version 8 is accepted; for example, 5 throws ArgumentOutOfRangeException.
		/// </summary>
		public static SerializationManager GetManager(int biffVersion, Stream stream)
		{
			if (biffVersion == 8)
			{
				return new Biff8SerializationManager(stream);
			}
			else
			{
				throw new ArgumentOutOfRangeException(string.Format(CultureInfo.InvariantCulture, ResourceStrings.GetString("UnsupportedBiff"), "serialization manager"));
			}
		}
		#endregion

		#region Construction
		/// <summary>
		/// Filled by the constructor and handed out through DeniedRecords; the entries are boxed
		/// shorts, so Contains must be given a short, because a boxed int of the same value does
		/// not match.
		/// </summary>
		System.Collections.ArrayList deniedRecords = new System.Collections.ArrayList();
		internal SerializationManager(RecordSerializerFactory recordSerializerFactory, Stream stream)
		{
			// Both arguments are required; a null for either throws ArgumentNullException before
			// any field is set.
			if (recordSerializerFactory == null || stream == null)
			{
				throw new ArgumentNullException(string.Format(CultureInfo.InvariantCulture, ResourceStrings.GetString("InternalError"), 112, "Invalid data in serialization manager constructor"));
			}

			this.recordSerializerFactory = recordSerializerFactory;
			this.stream = stream;

			// Six fixed ids, cast to short to match the id width that GetSerializer takes.
			deniedRecords.Add((short)237);
			deniedRecords.Add((short)4198);
			deniedRecords.Add((short)2130);
			deniedRecords.Add((short)2128);
			deniedRecords.Add((short)2131);
			deniedRecords.Add((short)2155);
		}
		#endregion

		#region Helpers
		/// <summary>
		/// Builds the shared table on first access and returns that same array on later calls, for
		/// every manager.
		/// </summary>
		private static UnknownTokenSerializer[] FormulaTokenSerializers
		{
			get
			{
				if (formulaTokenSerializers == null)
				{
					formulaTokenSerializers = CreateSerializationManagers();
				}

				return formulaTokenSerializers;
			}
		}
		/// <summary>
		/// Slot index is the low six bits of a normalized token id (see GetFormulaTokenSerializer);
		/// a null slot means no serializer, so the lookup returns null for those ids.
		/// </summary>
		private static UnknownTokenSerializer[] CreateSerializationManagers()
		{
			UnknownTokenSerializer[] serializers = new UnknownTokenSerializer[64];

			//
			// Initialize token serializers
			//
			OperationTokenSerializer opSer = new OperationTokenSerializer();
			// One instance of each of these serializers is placed in several slots; for example,
			// refSer fills 36, 42 and 44.
			ReferenceTokenSerializer refSer = new ReferenceTokenSerializer();
			AreaTokenSerializer areaSer = new AreaTokenSerializer();
			NullOperandTokenSerializer nullOperandSer = new NullOperandTokenSerializer();
			IntegerTokenSerializer intSer = new IntegerTokenSerializer();
			NameTokenSerializer nameSer = new NameTokenSerializer();
			Reference3DTokenSerializer ref3DSer = new Reference3DTokenSerializer();
			Area3DTokenSerializer area3DSer = new Area3DTokenSerializer();
			MemAreaTokenSerializer memAreaSer = new MemAreaTokenSerializer();

			serializers[0] = null;
			serializers[1] = nullOperandSer; // ptgExp
			serializers[2] = nullOperandSer; // ptgTbl
			serializers[3] = opSer; // ptgAdd
			serializers[4] = opSer; // ptgSub
			serializers[5] = opSer; // ptgMul
			serializers[6] = opSer; // ptgDiv
			serializers[7] = opSer; // ptgPower
			serializers[8] = opSer; // ptgConcat
			serializers[9] = opSer; // ptgLT
			serializers[10] = opSer; // ptgLE
			serializers[11] = opSer; // ptgEQ
			serializers[12] = opSer; // ptgGE
			serializers[13] = opSer; // ptgGT
			serializers[14] = opSer; // ptgNE
			serializers[15] = opSer; // ptgIsect
			serializers[16] = opSer; // ptgUnion
			serializers[17] = opSer; // ptgRange
			serializers[18] = opSer; // ptgUplus
			serializers[19] = opSer; // ptgUminus
			serializers[20] = opSer; // ptgPercent
			serializers[21] = opSer; // ptgParen
			serializers[22] = opSer; // ptgMissArg
			serializers[23] = new StringTokenSerializer(); // ptgStr
			serializers[24] = null; // NA
			serializers[25] = new ExtendedTokenSerializer();
			serializers[26] = null; // NA
			serializers[27] = null; // NA
			serializers[28] = new ErrTokenSerializer(); // ptgErr
			serializers[29] = new BoolTokenSerializer(); // tPtgBool
			serializers[30] = new IntTokenSerializer(); // ptgInt
			serializers[31] = new NumberTokenSerializer(); // ptgNum
			serializers[32] = intSer; // ptgArray
			serializers[33] = new TFuncTokenSerializer(); // tPtgFunc 
			serializers[34] = new TFuncVarTokenSerializer(); // tPtgFuncVar
			serializers[35] = nameSer; // ptgName
			serializers[36] = refSer; // ptgRef
			serializers[37] = areaSer; // ptgArea
			serializers[38] = memAreaSer; // ptgMemArea
			serializers[39] = null; // ptgMemErr
			serializers[40] = null; // ptgMemNoMem
			serializers[41] = memAreaSer; // ptgMemFunc
			serializers[42] = refSer; // ptgRefErr
			serializers[43] = areaSer; // ptgAreaErr
			// Slots 44 to 46 reuse the reference, area and mem-area serializers of slots 36 to 38.
			serializers[44] = refSer;
			serializers[45] = areaSer;
			serializers[46] = memAreaSer;
			serializers[47] = null;
			serializers[48] = null;
			serializers[49] = null;
			serializers[50] = null;
			serializers[51] = null;
			serializers[52] = null;
			serializers[53] = null;
			serializers[54] = null;
			serializers[55] = null;
			serializers[56] = null;
			serializers[57] = new LiteralTokenSerializer();
			// Slots 58 to 61 alternate: 58 and 60 take the 3D reference serializer, and 59 and 61
			// the 3D area serializer.
			serializers[58] = ref3DSer;
			serializers[59] = area3DSer;
			serializers[60] = ref3DSer;
			serializers[61] = area3DSer;
			serializers[62] = null;
			serializers[63] = null;

			return serializers;
		}
		#endregion
		#region Data
		/// <summary>
		/// Gets the BIFF version handled by the serialization manager
		/// </summary>
		public virtual int BiffVersion
		{
			get
			{
				return 0;
			}
		}

		/// <summary>
		/// Gets the record serializer for the specified record id
		/// </summary>
		internal RecordSerializer GetSerializer(short id)
		{
			// Delegates to the factory given at construction; ReadRecord and WriteRecord call the
			// result directly, with no null check.
			return recordSerializerFactory.GetSerializer(id);
		}

		/// <summary>
		/// Gets binary reader object over the serialized stream.
		/// </summary>
		public BinaryReader BinaryReader
		{
			get
			{
				// Created over the constructor's stream on first use and then reused, so every
				// read shares one reader and the stream's position.
				if (binaryReader == null)
				{
					binaryReader = new BinaryReader(stream);
				}
				return binaryReader;
			}
		}

		/// <summary>
		/// Gets binary writer object over the serialized stream.
		/// </summary>
		public BinaryWriter BinaryWriter
		{
			get
			{
				// Created once on first use; WriteAllUnrecognizedRecords also writes through this
				// writer, so known and replayed records share one output position.
				if (binaryWriter == null)
				{
					binaryWriter = new BinaryWriter(stream);
				}
				return binaryWriter;
			}
		}
		internal void WriteRecord(RecordId id, Context context)
		{
			// The known record is written first, so the replayed unrecognized records land right
			// behind it in the output.
			GetSerializer((short)id).Write(this, context);
			WriteAllUnrecognizedRecords(id, context);
		}
		internal void WriteAllUnrecognizedRecords(RecordId lastKnown, Context context)
		{
			// Restore yields the records kept under this id, or null when there are none; each
			// record is written as its id, then its size, then its raw data.
			ArrayList storage = context.Storage.Restore((short)lastKnown);
			if (storage != null)
			{
				for (int i = 0; i < storage.Count; i++)
				{
					StorageOfUnrecognizedRecords.UnrecognizedRecord rec = (StorageOfUnrecognizedRecords.UnrecognizedRecord)storage[i];
					BinaryWriter.Write(rec.Id);
					BinaryWriter.Write(rec.Size);
					BinaryWriter.Write(rec.Data);
				}
			}
		}

		internal void ReadRecord(RecordId id, Context context)
		{
			// Unlike WriteRecord, this does not touch stored unrecognized records.
			GetSerializer((short)id).Read(this, context);
		}
		internal virtual WorksheetWriteDirector GetWorksheetWriteDirector()
		{
			// The base director uses the BIFF8 continuation strategy; the method is virtual so
			// that a subclass can supply another.
			return new WorksheetWriteDirector(new Biff8RecordContStrategy());
		}
		internal virtual ChartWorkbookWriteDirector GetChartWriteDirector()
		{
			return new ChartWorkbookWriteDirector();
		}
		/// <summary>
		/// Creates formula formatter for serialization manager
		/// </summary>
		/// <returns>Formula formatter</returns>
		internal virtual FormulaFormatter CreateFormulaFormatter()
		{
			return new FormulaFormatter();
		}
		/// <summary>
		/// Gets the formula formatter for the specific excel version
		/// </summary>
		internal FormulaFormatter FormulaFormatter
		{
			get
			{
				// Created through the virtual CreateFormulaFormatter on first access, so an
				// override picks the formatter type once per manager.
				if (formulaFormatter == null)
				{
					formulaFormatter = CreateFormulaFormatter();
				}
				return formulaFormatter;
			}
		}
		#endregion
		#region Dinied Records

		public ArrayList DeniedRecords
		{
			get
			{
				// Returns the live list rather than a copy, so callers that add or remove entries
				// change it for this manager.
				return deniedRecords;
			}
		}
		#endregion
		internal virtual UnknownTokenSerializer GetFormulaTokenSerializer(FormulaTokenId id)
		{
			byte nId = (byte)id;
			// Trace: 0x44 has bit 0x40 set, so it becomes 0x44|0x20 = 0x64, and 0x64 & 0x3F = 0x24
			// = 36, the reference slot; 0x24 maps straight to 36. Without the OR, 0x44 & 0x3F
			// would give 4, an operator slot.
			byte nNormalizedId = (byte)((((nId) & 0x40) != 0) ? ((nId) | 0x20) : (nId));
			int id2 = nNormalizedId & 0x3F; // 63
			return FormulaTokenSerializers[id2];
		}
	}
}
