/*
 * Abstract base for template sheets: name, type, visibility, records kept before and after the
 * sheet contents, and shapes. Add sends records to the pre- or post-contents collection, depending
 * on ReadingPreConntents. It writes the BOF, EOF and BoundSheet records. WriteBoundSheetRecord
 * records where the stream offset sits, and UpdateBoundSheetPosition later fills that slot with
 * the current output position.
 */
using System;
using System.Collections;
using System.IO;
using GrapeCity.SharpCells.Implementation.Biff;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	internal abstract class WorksheetBase: ICloneable
	{
		public string Name;

		public BiffSheetType SheetType;
		public BiffSheetVisibility Visibility;

		public BiffRecordCollection PreContentsRecords = new BiffRecordCollection();

		internal BiffWriteContext context;

		/// <summary>
		/// Starts true, so records go to PreContentsRecords until something sets it false, as the
		/// series handler does.
		/// </summary>
		public bool ReadingPreConntents = true;

		public BiffRecordCollection PostContentsRecords = new BiffRecordCollection();

		private ArrayList shapesInternal;

		public ArrayList ResultShapes = new ArrayList();

		public int Index;

		private MsoDrawingRecord containerInternal;

		public WorksheetBase(BiffWriteContext context)
		{
			this.context = context;
		}

        abstract public object Clone();
        abstract public void WriteContents(BiffWriteContext context);
        abstract public void BuildContents(BiffWriteContext context);
        abstract public void Write(BiffWriteContext context);

        public void WriteEof(BiffWriteContext context)
		{
			context.Output.Write((short)RecordId.Eof);
			context.Output.Write((short) 0);
		}

        public void WriteBoundSheetRecord(BiffWriteContext context)
		{
			BinaryWriter stream = context.Output;

			stream.Write((short)RecordId.BoundSheet);
			// The record length is written as zero and patched after the name.
			DeferredOffset boundsheetPatch = new DeferredOffset(stream.BaseStream.Position);
			stream.Write((short)0);

			// Keyed by sheet name; writing the record again for the same name keeps only the
			// latest position.
			if (!context.BoundSheetPositions.Contains(this.Name))
				context.BoundSheetPositions.Add(this.Name, stream.BaseStream.Position);
			else
				context.BoundSheetPositions[this.Name] = stream.BaseStream.Position;

			// Stream offset slot, left at zero until UpdateBoundSheetPosition fills it.
			stream.Write((int)0);
			stream.Write((byte)this.Visibility);
			stream.Write((byte)this.SheetType);

			BiffStringIO.WriteN2AnsiString(stream, this.Name);

			boundsheetPatch.WriteInt16(stream);
		}

		public BiffRecord Add(short id, byte[] data)
		{
			if (ReadingPreConntents)
				return PreContentsRecords.Add(id, data);
			else
				return PostContentsRecords.Add(id, data);
		}

		public BiffRecord Add(BiffRecord newRecord)
		{
			if (ReadingPreConntents)
				return PreContentsRecords.Add(newRecord);
			else
				return PostContentsRecords.Add(newRecord);
		}

        public void WriteBof(BiffWriteContext context)
		{
            BinaryWriter output = context.Output;
			
			output.Write((ushort)RecordId.Bof);
			output.Write((short)0x10);
			output.Write((ushort)0x600);

			// The sub-type field is 0x20 for chart sheets and 0x10 for all others; every other
			// field is a constant.
			if (!IsChart)
				output.Write((ushort)0x10);
			else
				output.Write((ushort)0x20);

			output.Write((ushort)0xDBB);
			output.Write((ushort)0x7CC);
			output.Write(0xC141);
			output.Write(0x306);
		}

		public bool IsChart
		{
			get
			{
                return this.SheetType == BiffSheetType.Chart; 
            }
		}

        public void UpdateBoundSheetPosition(BiffWriteContext context)
		{
			// Must follow WriteBoundSheetRecord for this name, or the lookup returns null and the
			// unboxing throws. The position is cast to int, so it must fit in 32 bits, and the
			// stream is returned to where it was.
			long pos = context.Output.BaseStream.Position;
			context.Output.BaseStream.Position = (long)context.BoundSheetPositions[this.Name];
			context.Output.Write((int) pos);

			context.Output.BaseStream.Position = pos;
		}

		public ArrayList Shapes
		{
			get 
			{
				// Created on first access, so Shapes is never null.
				if (shapesInternal == null)
					shapesInternal = new ArrayList();
				return shapesInternal;
			}
		}

        public MsoDrawingRecord MsoDrawingContainer
		{
			get
			{
				// Created on first access, so callers always get a container.
				if (containerInternal == null)
                    containerInternal = new MsoDrawingRecord();
				return containerInternal;
			}
		}
	}
}
