/*
 * When reading, fills context.Sst with the strings from the SST record. When writing, reaching
 * this record triggers final assembly of the workbook. Formula sheets build their areas, then
 * their contents, then autofit. Then come shapes, the SST and ExtSst, optional external link data,
 * the BoundSheet records, the globals EOF and every sheet's stream. The SST is split into Continue
 * records, and each chunk's length is patched through a DeferredOffset.
 */
using System;
using System.Collections;
using System.IO;
using System.Diagnostics;

using GrapeCity.SharpCells;
using GrapeCity.SharpCells.Implementation.Biff;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
    internal class SharedStringTableRecordHandler : BiffRecordHandler
    {
        public SharedStringTableRecordHandler()
            : base(RecordId.Sst)
        {
        }

        #region BiffRecordHandler Members

        public override void Process(BiffWriteContext context)
        {
            if (context.Reading)
            {
                context.PushState();
                processRead(context);
            }
            else
            {
                // All three passes run over the whole list in turn, so every formula sheet has its
                // areas before any sheet builds contents.
                for (int i = 0; i < context.Sheets.Count; i ++)
                {
                    if (context.Sheets[i] is FormulaSheet)
                        ((FormulaSheet)context.Sheets[i]).BuildAreas(context);
                }

                // Contents are built from a snapshot, so sheets added to context.Sheets during
                // BuildContents are not visited in that pass.
                ArrayList sheets = new ArrayList(context.Sheets.Count);

                for (int i = 0; i < context.Sheets.Count; i ++)
                {
                    sheets.Add(context.Sheets[i]);
                }
            
                // Only FormulaSheet entries build their contents here; other sheets are skipped.
                for (int i = 0; i < sheets.Count; i++)
                {
                    if (sheets[i] is FormulaSheet)
                        ((FormulaSheet)sheets[i]).BuildContents(context);
                }

                for (int i = 0; i < context.Sheets.Count; i++)
                {
                    if (context.Sheets[i] is FormulaSheet)
                        ((FormulaSheet)context.Sheets[i]).ProcessAutofit();
                }

                // Shapes are written only when at least one sheet has result shapes.
                this.processShapesWrite(context);
                // workbook globals
                this.processSstWrite(context);
                this.processExtSstWrite(context);
                // Set when a SupBook record was read, so external link data is written back only
                // in that case.
                if (context.ExternalData != null)
                    this.processExternalDataWrite(context);
                // workbook globals end
                this.processBoundSheetPost(context);
            }
        }

        private void processExternalDataWrite(BiffWriteContext context)
        {
            BinaryWriter bw = context.Output;
			SupBookData edb = SupBookData.FromExternalDataBlock(context.ExternalData);
			edb.ToStream(bw, context.Sheets);
        }

        private void processShapesWrite(BiffWriteContext context)
        {
            bool shapesExist = false;
            for (int i = 0; i < context.Sheets.Count; i++)
            {
                if (context.Sheets[i].ResultShapes.Count > 0)
                {
                    shapesExist = true;
                    break;
                }
            }

            if (shapesExist)
                ResultShapesWriter.Write(context);
        }

        private void processExtSstWrite(BiffWriteContext context)
        {
            context.ExtSst.Write(context.Output);
        }

        /// <summary>
        /// Each BoundSheet record leaves a slot for its stream offset, which
        /// UpdateBoundSheetPosition can fill in. Sheets[0] supplies the globals EOF, so at least
        /// one sheet must exist.
        /// </summary>
        private void processBoundSheetPost(BiffWriteContext context)
        {
            for (int i = 0; i < context.Sheets.Count; i++)
            {
                context.Sheets[i].WriteBoundSheetRecord(context);
            }
            context.Sheets[0].WriteEof(context);
            for (int i = 0; i < context.Sheets.Count; i++)
            {
                // The index is set before each Write so the sheet being written is current in the
                // context.
                context.CurrentSheetIndex = i;
                context.Sheets[i].Write(context);
            }

            context.EndOfWorkbookStream = true;
        }

        private void processRead(BiffWriteContext context)
        {
            BinaryReader br = context.Input;

            // Skips the record length and the total count; only the unique count drives the loop.
            br.ReadInt16();
            br.ReadInt32();
            int uniqueCount = br.ReadInt32();
            string value;

            for (int i = 0; i < uniqueCount; i++)
            {
                value = BiffStringIO.ReadN2UnicodeString(br);
                context.Sst.Add(value);
            }
        }

        private DeferredOffset theoreticalSstCountPatch;

        private void processSstWrite(BiffWriteContext context)
        {
            BinaryWriter stream = context.Output;
            stream.Write((ushort)Id);
            // Remembers where the length goes; the zero written next is patched when the chunk
            // closes.
            theoreticalSstCountPatch = new DeferredOffset(stream.BaseStream.Position);
            int count = context.Sst.Count;
            // now it's ByteCount
            stream.Write((short)0);
			// strings_totalCount
			stream.Write((int)count);
			// strings_uniqueCount 
			stream.Write((int)count);
            // Each string is estimated at 3 bytes plus 2 per character, starting from the 8 count
            // bytes. Once the estimate passes 0x2020 (8224), the open length is patched and a
            // Continue record starts with the overflowing string. With 100-character strings (203
            // bytes each), 8 + 40*203 = 8128 fits, but the 41st gives 8331 and opens a Continue
            // record with recordLength 203.
            int recordLength = 8;
            for (int i = 0; i < count; i++)
            {
                recordLength += 3 + context.Sst[i].Length * 2;

                if (recordLength > 0x2020)
                {
                    recordLength = 3 + context.Sst[i].Length * 2;
                    theoreticalSstCountPatch.WriteInt16(stream);
                    // CONTINUE record
                    stream.Write((ushort)0x3C);
                    theoreticalSstCountPatch = new DeferredOffset(stream.BaseStream.Position);
                    stream.Write((short)0);
                }

                BiffStringIO.WriteUnicodeString(stream, context.Sst[i]);
            }
            // Patches the length of the last open chunk.
            theoreticalSstCountPatch.WriteInt16(stream);
        }

        #endregion
    }
}
