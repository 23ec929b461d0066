/*
 * Reads and writes the workbook's shared string table (SST). Write runs in two steps: FillSST
 * walks every worksheet cell of type Label or LabelSst, counting all occurrences into StringsCount
 * and adding each distinct text once to Sst, then WriteSST serializes Sst as one SST record plus
 * as many CONTINUE records as the chunk limits require. Read takes the record data as one byte
 * array and reads back as many strings as the stored distinct count.
 */
namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
    using System;
    using System.IO;
    using System.Collections.Generic;
    using GrapeCity.SharpCells;
    using GrapeCity.SharpCells.Implementation;
    using GrapeCity.SharpCells.Implementation.Biff;

    internal class SharedStringTableRecord : BiffRecord2
    {
        public SharedStringTableRecord()
            : base(RecordId.Sst)
        {
        }

        public override void Read(RecordManager manager, RecordContext context)
        {
            WorkbookContext context2 = (WorkbookContext)context;
            ContinuedRecordData abk = new ContinuedRecordData();
            // ReadStrings returns the SST body as one byte array, which is parsed through a
            // separate in-memory reader.
            byte[] data = abk.ReadStrings(manager.BinaryReader, (ushort)Id);
            global::System.IO.BinaryReader binaryReader = new global::System.IO.BinaryReader(new global::System.IO.MemoryStream(data));
            // Skips the total occurrence count; only the distinct count, written second by
            // WriteSST, drives the loop.
            binaryReader.ReadUInt32();
            uint num = binaryReader.ReadUInt32();
            int num2 = 0;
            while (num2 < num)
            {
                context2.Sst.Add(BiffStringHelper.ReadN2UnicodeString(binaryReader));
                num2++;
            }
        }

        public override void Write(RecordManager manager, RecordContext context)
        {
            WorkbookContext context2 = (WorkbookContext)context;
            FillSST(context2);
            WriteSST(manager, context2);
        }
        private static void FillSST(WorkbookContext context)
        {
            uint num = 0u;
            // Only sheets of kind Worksheet contribute; other sheet kinds are passed over.
            foreach (Worksheet3 item in context.Workbook.Sheets)
            {
                if (item.Kind == SheetType.Worksheet)
                {
                    Worksheet4 sheet = (Worksheet4)item;
                    foreach (SortedList<int, WorksheetCell> value2 in sheet.RowCellGroups)
                    {
                        foreach (WorksheetCell value3 in value2.Values)
                        {
                            if (value3.CellType == CellType.Label || value3.CellType == CellType.LabelSst)
                            {
                                // num counts every label cell, duplicates included: cells holding
                                // "A", "A" and "B" give StringsCount 3 and two Sst entries.
                                num++;
                                if (!context.Sst.Contains((string)value3.Value))
                                {
                                    context.Sst.Add((string)value3.Value);
                                }
                            }
                        }
                    }
                }
            }
            context.StringsCount = num;
        }
        private static void WriteSST(RecordManager manager, WorkbookContext grbit)
        {
            global::System.IO.MemoryStream memoryStream = new global::System.IO.MemoryStream();
            global::System.IO.BinaryWriter binaryWriter = new global::System.IO.BinaryWriter(memoryStream);
            grbit.StringPositions.Add(binaryWriter.BaseStream.Position);
            byte[] array = null;
            bool flag = false;
            bool flag2 = true;
            // memoryStream2 holds one record's payload at a time; it is copied into memoryStream
            // and rewound whenever it nears the limit in num.
            global::System.IO.MemoryStream memoryStream2 = new global::System.IO.MemoryStream(8227);
            int bytes = 0;
            // Payload limit: 8215 bytes for the first chunk, whose record also carries the two
            // 4-byte counts, then 8223 for each CONTINUE chunk once reset below.
            int num = 8215;
            global::System.Collections.Specialized.StringEnumerator enumerator = grbit.Sst.GetEnumerator();
            string current;
            short num2 = 0;
            // With an empty Sst, array stays null, the loop ends on its first pass and a lone SST
            // record with length 8 and both counts is written.
            if (enumerator.MoveNext())
            {
                current = enumerator.Current;
                num2 = (short)current.Length;
                array = global::System.Text.Encoding.Unicode.GetBytes(current);
                bytes = 0;
            }
            while (!flag)
            {
                // array.Length == 0 lets an empty string still write its 3-byte header and then
                // finish with zero bytes of text.
                if (array != null && (bytes < array.Length || array.Length == 0))
                {
                    // A string starting fresh gets its 16-bit character count and option byte 1
                    // (16-bit characters); a string resumed in a new chunk repeats only the option
                    // byte.
                    if (bytes == 0)
                    {
                        memoryStream2.WriteByte((byte)num2);
                        memoryStream2.WriteByte((byte)(num2 >> 8));
                        memoryStream2.WriteByte((byte)1);
                    }
                    else
                    {
                        memoryStream2.WriteByte((byte)1);
                    }
                    // Copies as many of the remaining UTF-16 bytes as fit below num; e.g. "ab" is
                    // 4 bytes, so after its 3 header bytes in a fresh first chunk all 4 fit.
                    int num3 = (int)global::System.Math.Min((long)(array.Length - bytes), (long)num - memoryStream2.Position);
                    // An odd count is cut by one byte so a UTF-16 character is never split across
                    // chunks.
                    if (num3 > 0 && num3 % 2 != 0)
                    {
                        num3--;
                    }
                    memoryStream2.Write(array, bytes, num3);
                    bytes += num3;
                }
                bool flag3 = false;
                if (array == null)
                {
                    flag3 = true;
                }
                else if (bytes == array.Length)
                {
                    flag3 = true;
                }
                // The current string is done, or there was none, so advance; flag ends the loop
                // once the enumerator runs out.
                if (flag3)
                {
                    flag = !enumerator.MoveNext();
                    if (!flag)
                    {
                        current = enumerator.Current;
                        array = global::System.Text.Encoding.Unicode.GetBytes(current);
                        bytes = 0;
                        num2 = (short)current.Length;
                    }
                }
                // Flush when 5 bytes of room or fewer remain, or when the strings are exhausted.
                if (memoryStream2.Position >= (long)(num - 5) || flag)
                {
                    // The first flush writes the SST header: id 252, length 8 plus payload, total
                    // count and distinct count; later flushes write CONTINUE records (id 60) with
                    // just the payload length.
                    if (flag2)
                    {
                        binaryWriter.Write((short)252);
                        binaryWriter.Write((short)(8L + memoryStream2.Position));
                        binaryWriter.Write((int)grbit.StringsCount);
                        binaryWriter.Write(grbit.Sst.Count);
                        // Later chunks carry no count fields, so they may grow to 8223 bytes.
                        num = 8223;
                        flag2 = false;
                    }
                    else
                    {
                        binaryWriter.Write((short)60);
                        binaryWriter.Write((short)memoryStream2.Position);
                    }
                    // GetBuffer avoids a copy; only the first Position bytes are valid because the
                    // stream is rewound rather than cleared.
                    binaryWriter.Write(memoryStream2.GetBuffer(), 0, (int)memoryStream2.Position);
                    memoryStream2.Position = 0L;
                }
            }
            // The whole SST and its CONTINUE records reach the manager's writer in one write at
            // the end.
            byte[] buffer = memoryStream.ToArray();
            manager.BinaryWriter.Write(buffer);
        }
    }
}
