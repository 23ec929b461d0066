/*
 * Builds and parses the per-worksheet Escher drawing data carried in MsoDrawing records. On write,
 * the call for shape index 0 converts all of the sheet's shapes into one buffered Escher stream
 * and records a position after each shape. Every call, including that first one, then emits the
 * buffered bytes for its own index, followed by a generated object record or the records kept for
 * a read shape. On read, EscherReadContainer walks the nested Escher headers and turns every shape
 * container after the first in each DgContainer into a DrawingShape2 on the sheet. It then
 * attaches the following object record, and possibly the records after it, to the last shape. The
 * thread-static shouldAdd flag carries the skip-first-shape state across the recursive calls.
 */
using System.Collections;
using System.IO;
using GrapeCity.SharpCells;
using GrapeCity.SharpCells.Implementation;
using GrapeCity.SharpCells.Implementation.Biff;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records 
{
	internal class DrawingRecord : BiffRecord2
	{
		/// <summary>
		/// This value is ORed into the BIFF color index written for line-color option 0x1C0.
		/// </summary>
		private const int lineColorConst = 0x8000000;
		/// <summary>
		/// These are the shape flags written for every generated shape; flipVertFlag is added for
		/// flipped lines.
		/// </summary>
		private const uint defaultShapeFlags = 0xA00;
		private const uint flipVertFlag = 0x80;
		/// <summary>
		/// For conversion of points to units
		/// </summary>
		private const int unitsPerPoint = 12700;
		/// <summary>
		/// This starts false on each thread. Reading a 0xF002 container resets it to false, the
		/// first 0xF004 container then only sets it to true, and each later one is added as a
		/// shape.
		/// </summary>
		[System.ThreadStatic]
		private static bool shouldAdd;
		/// <summary>
		/// Record types in this list are parsed recursively as containers; other records are either
		/// captured as shapes or skipped.
		/// </summary>
		private static readonly ushort[] containers = {0xF000, 0xF002, 0xF003, 0xF005};
		
        public DrawingRecord() : base(RecordId.MsoDrawing)
		{
		}

		/// <summary>
		/// Writes the 16 zero bytes that form the body of the 0xF009 record, whose length is given
		/// as 0x10.
		/// </summary>
		private static void WriteCellAnchor(BinaryWriter writer)
		{
			writer.Write(0);
			writer.Write(0);
			writer.Write(0);
			writer.Write(0);
		}

		private static bool isContainer(ushort o)
		{
			return System.Array.IndexOf(containers, o) != -1;
		}
        
		/// <summary>
		/// Combines the id with spId shifted left 10 into one 32-bit value; for example, id 3 with
		/// spId 2 gives 0x803.
		/// </summary>
		private static void EscherWriteHeader(BinaryWriter writer, int id, int spId)
		{
			uint _id = (uint)id;
			_id = _id | (uint)spId << 10;
			writer.Write(_id);
		}

		private static void EscherWriteRecordHeader(BinaryWriter writer, int options, int recordType, int length)
		{
			writer.Write((ushort) options);
			writer.Write((ushort) recordType);
			writer.Write((uint) length);
		}

		/// <summary>
		/// Resets the buffer and writes the DgContainer, the Dg, the SpgrContainer and the main
		/// shape, then each sheet shape in list order. After each sheet shape it records the stream
		/// position, and EscherWriteShape later reads those slices with GetRecord. The two
		/// container lengths are patched last.
		/// </summary>
		private static void ConvertToEscherFormat(RecordBuffer drawingContext, ArrayList shapes, int startId)
		{
			drawingContext.ResetToWrite();

			System.IO.BinaryWriter writer = drawingContext.Writer;

			// DgContainer
			EscherWriteRecordHeader(writer, 15, 0xF002, 0);

			OffsetPatcher sizeRecorder = new OffsetPatcher(writer.BaseStream.Position - 4);

			// Dg
			EscherWriteRecordHeader(writer, startId << 4, 0xF008, 8);
			writer.Write(shapes.Count + 1);
			// The last shape id is shapes.Count combined with the drawing id, because sheet shapes
			// are numbered 1 to Count.
			EscherWriteHeader(writer, shapes.Count, startId);

			// SpgrContainer
			EscherWriteRecordHeader(writer, 15, 0xF003, 0);
			
			OffsetPatcher sizeRecorder1 = new OffsetPatcher(writer.BaseStream.Position - 4);

			// The main shape comes before every sheet shape and takes the drawing id with low bits
			// 0.
			EscherWriteMainShape(writer, startId);

			for (int i = 0; i < shapes.Count; i++)
			{
				DrawingShape shape = (DrawingShape) shapes[i];

				// Shapes read from a file write their own captured bytes instead of generated
				// records.
				if (shape is DrawingShape2)
				{
					((DrawingShape2) shape).Write(writer);
				}
				else
				{
					EscherWriteRecordHeader(writer, 15, 0xF004, 0);
					
					OffsetPatcher sizeRecorder2 = new OffsetPatcher(writer.BaseStream.Position - 4);
					
					EscherWriteRecordHeader(writer, (ushort)shape.ShapeType, 0xF00A, 8);

					// The id is i + 1 because the main shape holds number 0.
					EscherWriteHeader(writer, i + 1, startId);
					
					uint flags = defaultShapeFlags;
					if (shape is LineShape && (shape as LineShape).Flip)
					{
						flags |= flipVertFlag;
					}
					writer.Write(flags);
					
					EscherWritePrimaryOpt(writer, shape);
					sizeRecorder2.WriteInt32(writer);
				}

				// Only the end of each sheet shape is recorded, so the container headers and the
				// main shape come before the first recorded position.
				drawingContext.AddPosition(writer.BaseStream.Position);
			}

			// The inner SpgrContainer is patched before the outer DgContainer, matching how they
			// nest.
			sizeRecorder1.WriteInt32(writer);
			sizeRecorder.WriteInt32(writer);
		}

		/// <summary>
		/// The 0x28 container length equals 40 bytes: an 8-byte header with a 16-byte anchor, plus
		/// an 8-byte header with an 8-byte body. The body holds the drawing id in the upper bits
		/// and the value 5.
		/// </summary>
		private static void EscherWriteMainShape(BinaryWriter writer, int drawingId)
		{
			EscherWriteRecordHeader(writer, 15, 0xF004, 0x28);
				EscherWriteRecordHeader(writer, 1, 0xF009, 0x10);
					WriteCellAnchor(writer);

				EscherWriteRecordHeader(writer, 2, 0xF00A, 0x8);
					uint _flags = 0u;
					_flags |= (uint) (drawingId << 10);
					writer.Write(_flags);
					writer.Write(5);
		}

		/// <summary>
		/// Writes the option record for a line or an image with a zero length, then patches that
		/// length by hand. After that it appends the client anchor. The square-cap line branch
		/// writes 11 options, and the other branches write 8.
		/// </summary>
		private static void EscherWritePrimaryOpt(BinaryWriter writer, DrawingShape image)
		{
			long sizePos = 0;
			switch (image.ShapeType)
			{
				case ShapeType.Line:
					LineShape shape = image as LineShape;
					if (shape != null)
					{
						if (shape.LineCap == ShapeLineCap.Square)
						{
							EscherWriteRecordHeader(writer, 179, 0xF00B, 0);
							// sizePos points at the 32-bit length field of the header just
							// written.
							sizePos = writer.BaseStream.Position - sizeof(uint);
							EscherWriteOption(writer, 0xBF, 262148);
							EscherWriteOption(writer, 0x17F, 65536);
							EscherWriteOption(writer, 0x1BF, 1048576);
							// The color is the mapped BIFF index ORed with 0x8000000.
							EscherWriteOption(writer, 0x1C0,
								 BiffIndexMapper.TransformIndexToBiff(shape.ColorIndex) | lineColorConst);
							// Width in points times 12700, rounded; a 0.75 pt line gives 9525.
							EscherWriteOption(writer, 0x1CB,
								 (int) System.Math.Round(shape.LineWidth*unitsPerPoint));
							EscherWriteOption(writer, 0x1CE, (int) shape.LineDashing);
							EscherWriteOption(writer, 0x1D7, (int) shape.LineCap);
							EscherWriteOption(writer, 0x1FF, 0x180018);

							EscherWriteOption(writer, 0x303, 0);

							EscherWriteOption(writer, 0xC308, (int) 42);
							EscherWriteOption(writer, 0x3BF, 0x20000);
						}
						else
						{
							EscherWriteRecordHeader(writer, 131, 0xF00B, 0);
							sizePos = writer.BaseStream.Position - sizeof(uint);
							EscherWriteOption(writer, 0xBF, 0x80008);
							EscherWriteOption(writer, 0x144, 4);
							EscherWriteOption(writer, 0x17F, 65536);
							EscherWriteOption(writer, 0x1BF, 1048576);
							EscherWriteOption(writer, 0x1C0,
								 BiffIndexMapper.TransformIndexToBiff(shape.ColorIndex) | lineColorConst);
							EscherWriteOption(writer, 0x1CB,
								 (int) System.Math.Round(shape.LineWidth*unitsPerPoint));
							EscherWriteOption(writer, 0x1CE, (int) shape.LineDashing);
							EscherWriteOption(writer, 0x1FF, 0x100010);
						}
					}
					break;
				case ShapeType.Image:
					EscherWriteRecordHeader(writer, 131, 0xF00B, 0);
					sizePos = writer.BaseStream.Position - sizeof (uint);
					EscherWriteOption(writer, 0x004, 0);
					// The image option holds ImageIndex + 1, so index 0 is written as 1.
					EscherWriteOption(writer, 0x4104, ((PictureShape)image).ImageIndex + 1);
					
					EscherWriteOption(writer, 0x181, 0);
					EscherWriteOption(writer, 0x1BF, 0);
					EscherWriteOption(writer, 0x1C0, 0);
					EscherWriteOption(writer, 0x1CB, 0);
					EscherWriteOption(writer, 0x1CE, 0);
					EscherWriteOption(writer, 0x1FF, 0);
					break;
			}

			long curPos = writer.BaseStream.Position;
			// Each option takes 6 bytes, so 8 options give a length of 48 and 11 options give 66.
			long size = curPos - sizePos -
			            sizeof (uint); // the option block size is known only after writing, so it is recorded retrospectively
			writer.BaseStream.Position = sizePos;
			writer.Write((uint)size);
			writer.BaseStream.Position = curPos;

			EscherWriteClientAnchor(writer, image);
		}

		/// <summary>
		/// Writes an 18-byte anchor body: a 16-bit flag (0 for pictures, 2 otherwise) followed by
		/// eight 16-bit values for the first column, left offset, first row, top offset, last
		/// column, right offset, last row and bottom offset. An empty 0xF011 record follows it.
		/// </summary>
		private static void EscherWriteClientAnchor(BinaryWriter writer, DrawingShape im)
		{
			EscherWriteRecordHeader(writer, 0, 0xF010, 18);
			writer.Write((ushort) (((object) im is PictureShape) ? 0 : 2));
			writer.Write((ushort) im.FirstColumn);
			writer.Write((ushort) im.LeftInCell);
			writer.Write((ushort) im.FirstRow);
			writer.Write((ushort) im.TopInCell);
			writer.Write((ushort) im.LastColumn);
			writer.Write((ushort) im.RightInCell);
			writer.Write((ushort) im.LastRow);
			writer.Write((ushort) im.BottomInCell);

			EscherWriteRecordHeader(writer, 0, 0xF011, 0);
		}

		/// <summary>
		/// Each option is a 16-bit id followed by a 32-bit value, 6 bytes in all.
		/// </summary>
		private static void EscherWriteOption(BinaryWriter writer, int opt, int data)
		{
			writer.Write((ushort) opt);
			writer.Write((uint) data);
		}

		public override void Write(RecordManager manager, RecordContext context)
		{
			IndexedWorksheetContext worksheetContext = (IndexedWorksheetContext) context;
			EscherWriteShape(manager.BinaryWriter, worksheetContext.Worksheet, worksheetContext.Index);
		}

		private static void EscherWriteShape(BinaryWriter writer, Worksheet4 sheet, int shapeIndex)
		{
			RecordBuffer drawing = sheet.DrawingObjectsCollection;

			// Index 0 rebuilds the whole buffer for the sheet, so each sheet's calls must begin
			// with index 0; later indexes only read from that buffer. The drawing id is
			// sheet.Index + 1.
			if (shapeIndex == 0)
			{
				ConvertToEscherFormat(drawing, sheet.Shapes, sheet.Index + 1);
			}

			byte[] shape = drawing.GetRecord(shapeIndex);
			writer.Write((ushort) RecordId.MsoDrawing);
			writer.Write((ushort) shape.Length);
			writer.Write(shape);
			
			// Shapes read from a file replay the records captured after them, and generated shapes
			// get an object record whose id matches their Escher shape number.
			if (sheet.Shapes[shapeIndex] is DrawingShape2)
				((DrawingShape2) sheet.Shapes[shapeIndex]).AdditionalRecords.Write(writer);
			else
				WriteClientDataOfShape(shapeIndex + 1, writer); // Write ClientData
		}

		/// <summary>
		/// Writes an object record (id 0x5D) of length 26: five 16-bit fields, which are 10 bytes,
		/// plus 16 zero bytes. shapeId is the shape's index + 1.
		/// </summary>
		private static void WriteClientDataOfShape(int shapeId, BinaryWriter writer)
		{
			writer.Write((ushort) 0x5D); //ObjRecord
			writer.Write((short) 26);
			writer.Write((short) 21);
			writer.Write((short) 18);
			writer.Write((short) 30);
			writer.Write((short) shapeId);
			writer.Write((ushort) 24593);
			writer.Write(0);
			writer.Write(0);
			writer.Write(0);
			writer.Write(0);
		}
		
		public override void Read(RecordManager manager, RecordContext context)
		{
			WorksheetContext worksheetContext = (WorksheetContext) context;
			EscherReadContainer(manager.BinaryReader, worksheetContext.Worksheet);
		}

		/// <summary>
		/// Runs only when the object record's first byte is 0x15 and its fifth byte is 0x05. In
		/// that case it peeks at the next record id. A 0x809 record whose third data byte is 0x20
		/// is kept on the last shape, together with every following record up to and including the
		/// next 0xA record.
		/// </summary>
		private static void EscherReadClientData(BinaryReader reader, Worksheet4 sheet, BiffRecord lastrecord)
		{
			if (lastrecord.Data.Length > 4)
			{
				if (lastrecord.Data[0] == 0x15)
				{
					if (lastrecord.Data[4] == 0x05)
					{
						short id = reader.ReadInt16();
						if (id == 0x809)
						{
							BiffRecord containerProperties = new BiffRecord(id, reader.ReadBytes(reader.ReadUInt16()));

							if (containerProperties.Data.Length > 2 && containerProperties.Data[2] == 0x20)
							{
								((DrawingShape2) sheet.Shapes[sheet.Shapes.Count - 1]).AdditionalRecords.Add(containerProperties);

								while ((id = reader.ReadInt16()) != 0xA)
								{
									BiffRecord additional = new BiffRecord(id, reader.ReadBytes(reader.ReadUInt16()));
									((DrawingShape2) sheet.Shapes[sheet.Shapes.Count - 1]).AdditionalRecords.Add(additional);
								}
								{
									// This reads the data of the 0xA record that ended the loop,
									// so the terminator is stored as well.
									BiffRecord additional = new BiffRecord(id, reader.ReadBytes(reader.ReadUInt16()));
									((DrawingShape2) sheet.Shapes[sheet.Shapes.Count - 1]).AdditionalRecords.Add(additional);
								}
							}
							else
							{
								reader.BaseStream.Position -= containerProperties.Data.Length + 2;
							}
						}
						else
						{
							// The 2-byte id is rewound so the next record is read normally.
							reader.BaseStream.Position -= 2;
						}
					}
				}
			}
		}
		/// <summary>
		/// Reading recursively shape properties until reach the end of container
		/// </summary>
		/// <param name="reader">Current reader</param>
		/// <param name="sheet">Target worksheet</param>
		private static void EscherReadContainer(BinaryReader reader, Worksheet4 sheet)
		{
			// This is the MsoDrawing payload length, and the recursive walk below consumes exactly
			// that many bytes.
			int recordSize = reader.ReadUInt16(); //size of the container
			EscherReadContainer(reader, sheet, ref recordSize);
			// Peeks at the next record id and keeps the record only if it is the object record.
			// The last shape on the sheet must be a DrawingShape2.
			if (reader.ReadUInt16() == 0x5D) // expecting ObjRecord
			{
				BiffRecord lastrecord = new BiffRecord(0x5D, reader.ReadBytes(reader.ReadUInt16()));
				((DrawingShape2) sheet.Shapes[sheet.Shapes.Count - 1]).AdditionalRecords.Add(lastrecord);

				EscherReadClientData(reader, sheet, lastrecord);
			}
			else // oops, it's not
			{
				reader.BaseStream.Position -= 2; // position recovery
			}
		}

		/// <summary>
		/// recordSize is shared by ref across all recursion levels. Each header subtracts 8 and
		/// each captured or skipped body subtracts its size. Every level therefore stops when the
		/// outer record's bytes are used up, and a container's own length field is never checked.
		/// </summary>
		private static void EscherReadContainer(BinaryReader reader, Worksheet4 sheet, ref int recordSize)
		{
			while (recordSize > 0)
			{
				reader.ReadUInt16();
				ushort opt = reader.ReadUInt16();
				int length = reader.ReadInt32();

				recordSize = recordSize - 8;

				if (isContainer(opt))
				{
					// A new DgContainer resets the flag, so its first 0xF004 container is skipped;
					// on write, that position holds the main shape.
					if (opt == 0xF002)
						shouldAdd = false;
					EscherReadContainer(reader, sheet, ref recordSize);
				}
				else if (opt == 0xF004)
				{
					if (shouldAdd)
					{
						// The reader is moved back over the 8 header bytes so DrawingShape2
						// receives the header together with the body.
						reader.BaseStream.Position -= 8;
						// The body size is capped at the bytes left in the record; for example, a
						// length of 100 with only 60 bytes remaining reads 68 bytes. Shapes that
						// fail IsValid are dropped, but their bytes are still consumed.
						int toRead = System.Math.Min(recordSize, length);
						DrawingShape2 sp = new DrawingShape2(reader.ReadBytes(toRead + 8));
						if (sp.IsValid)
							sheet.Shapes.Add(sp);

						recordSize = recordSize - toRead;
					}
					else
					{
						shouldAdd = true;
					}
				}
				else
				{
					reader.ReadBytes(length);
					recordSize = recordSize - (ushort) length;
				}
			}
		}
	}
}
