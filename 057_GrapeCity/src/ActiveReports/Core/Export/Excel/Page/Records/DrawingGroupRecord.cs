/*
 * Serializes the workbook's drawing group as an Escher byte stream inside MsoDrawingGroup records,
 * and reads it back. Write builds the whole payload in a MemoryStream, writes container headers
 * with a zero length, and uses OffsetPatcher objects to fill those lengths once their contents are
 * written. The finished bytes then go out through ContinuedRecordData. When Workbook.Options is
 * null, the DggContainer and Dgg are generated from sheet and shape counts. Otherwise the
 * PreBlipData and PostBlipData kept by Read are replayed around a freshly written picture store.
 * Read stores the parsed DrawingGroup in Options and copies its UniqueImages into Properties,
 * which is the list the picture store is built from.
 */
using System.IO;
using GrapeCity.SharpCells.Implementation.Biff;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	internal class DrawingGroupRecord : BiffRecord2
	{
        public DrawingGroupRecord() : base(RecordId.MsoDrawingGroup)
		{
		}
		
		/// <summary>
		/// Writes the Dgg body in this order: a max shape id (drawingCount shifted left 10 with bit
		/// 0 set), then drawingCount + 1, then total shapes plus drawings, then the drawing count,
		/// then one pair per worksheet made of its 1-based number and its shape count + 1. Example:
		/// two sheets with 3 and 1 shapes give 0x801, 3, 6 and 2, followed by the pairs (1,4) and
		/// (2,2).
		/// </summary>
		private static void EscherWriteDgg(BinaryWriter writer, Workbook3 book, short shapeCount, short drawingCount)
		{
			uint maxShapeId = 1u;
			maxShapeId |= (uint) (drawingCount << 10);
			writer.Write(maxShapeId);
			writer.Write(drawingCount + 1);
			writer.Write((uint) (shapeCount + drawingCount));
			writer.Write((uint) drawingCount);

			for (int index = 0; index < drawingCount; index++)
			{
				writer.Write(index + 1);
				// Worksheets is indexed up to drawingCount - 1, so drawingCount must not exceed
				// the worksheet count; Write passes exactly that count.
				writer.Write((uint) (book.Worksheets[index].Shapes.Count + 1));
			}
		}

		/// <summary>
		/// Gathers the MsoDrawingGroup payload through ContinuedRecordData and wraps the resulting
		/// bytes in a DrawingGroup.
		/// </summary>
		public static DrawingGroup Read(BinaryReader mainbr)
		{
			ContinuedRecordData holder = new ContinuedRecordData();
			byte[] drawingGroupData = holder.Read(mainbr, (int) RecordId.MsoDrawingGroup);
			MemoryStream stream = new MemoryStream(drawingGroupData);
			DrawingGroup res = new DrawingGroup(stream.ToArray());
			
			return res;
		}
		
		public override void Write(RecordManager manager, RecordContext context)
		{
			MemoryStream stream = new MemoryStream();
			System.IO.BinaryWriter writer = manager.BinaryWriter;
			BinaryWriter rstream = new BinaryWriter(stream);
			
			WorkbookContext workbookContext = (WorkbookContext) context;
			
			// A null Options means no drawing group was read in, so the Dgg has to be built from
			// the current counts.
			if (workbookContext.Workbook.Options == null)
			{
				// The header is written with length 0. The patcher created next remembers the
				// offset of that length field, which is the stream position minus 4, and fills it
				// in after the contents are written.
				EscherWriteRecordHeader(rstream, 15, 0xF000, 0); // DggContainer
				
				//-------------------------
				OffsetPatcher dgSize = new OffsetPatcher(rstream.BaseStream.Position - 4);
				//-------------------------
				
				EscherWriteRecordHeader(rstream, 0, 0xF006, 0); // Dgg
				
				// The Dgg length gets the same treatment and is patched right after EscherWriteDgg
				// writes the body, before the picture store is appended.
				OffsetPatcher dgSize1 = new OffsetPatcher(rstream.BaseStream.Position - 4);
				// The total is kept in a short, matching the short parameter of EscherWriteDgg.
				short shapeCount = 0;
				for (int index = 0; index < workbookContext.Workbook.Worksheets.Count; index++)
					shapeCount += (short) workbookContext.Workbook.Worksheets[index].Shapes.Count;
				EscherWriteDgg(rstream, workbookContext.Workbook, shapeCount, (short) workbookContext.Workbook.Worksheets.Count);
				dgSize1.WriteInt32(rstream);
				//-------------------------
				
				EscherWriteSpGrContainer(rstream, workbookContext.Workbook);
				dgSize.WriteInt32(rstream);
			}
			else
			{
				//-------------------------
				OffsetPatcher dgSize = new OffsetPatcher(workbookContext.Workbook.Options.DggSizePosition);
				//-------------------------
				
				rstream.Write(workbookContext.Workbook.Options.PreBlipData);
				// DggSizePosition tells the patcher where the outer length field sits inside the
				// replayed PreBlipData.
				EscherWriteSpGrContainer(rstream, workbookContext.Workbook);
				rstream.Write(workbookContext.Workbook.Options.PostBlipData);
				
				//-------------------------
				dgSize.WriteInt32(rstream);
				//-------------------------
			}
			
			// The assembled payload is written as MsoDrawingGroup data through
			// ContinuedRecordData.
			ContinuedRecordData holder = new ContinuedRecordData(stream.ToArray());
			holder.Write(writer, RecordId.MsoDrawingGroup);
		}

		/// <summary>
		/// Writes a BStoreContainer holding one BSE entry per item in book.Properties, and writes
		/// nothing when the list is empty. The options word is 15 ORed with the item count, so 3
		/// items give 15 and 16 items give 31.
		/// </summary>
		private static void EscherWriteSpGrContainer(BinaryWriter writer, Workbook3 book)
		{
			if (book.Properties.Count > 0)
			{
				EscherWriteRecordHeader(writer, 15 | book.Properties.Count, 0xF001, 0); // BStoreContainer
				
				OffsetPatcher spgrSize = new OffsetPatcher(writer.BaseStream.Position - 4);

				for (int ind = 0; ind < book.Properties.Count; ind++)
				{
					EscherWriteSp(book.Properties[ind], writer);
				}
				
				spgrSize.WriteInt32(writer);
			}
		}
		
		/// <summary>
		/// Writes the four CRC values as 32-bit integers, 16 bytes in all. It runs twice per BSE
		/// entry.
		/// </summary>
		private static void EscherWriteData(BinaryWriter writer, ImageCrc data)
		{
			for (int i = 0; i <= 3; i++)
			{
				writer.Write((uint)data.Value[i].Value);
			}
		}

		/// <summary>
		/// Writes one BSE entry for a picture in this order: the header, a fixed type word, the
		/// CRC, a 255 marker, and a block of a size field, RefCount and 8 zero bytes. A nested
		/// 0xF01D record follows, holding the CRC again, a 255 byte and the raw image bytes. The
		/// three lengths are patched only after the image bytes are written, because only then are
		/// they known.
		/// </summary>
		private static void EscherWriteSp(PictureData im, BinaryWriter writer)
		{
			EscherWriteRecordHeader(writer, 82, 0xF007, 0); // BSE
			
			OffsetPatcher size = new OffsetPatcher(writer.BaseStream.Position - 4);

			writer.Write((ushort) 1285); //0x505
			EscherWriteData(writer, im.Crc);
			writer.Write((ushort) 255);

			//Saving size of BStoreContainerFileBlock
			CountOffsetPatcher blockSize = new CountOffsetPatcher(writer.BaseStream.Position);
			
			// This zero is the block size field. blockSize is anchored here, and its CountPosition
			// is set just after RefCount and the 8 zero bytes, so the value patched in is measured
			// from that point to the end of the image data.
			writer.Write(0U);
			writer.Write((uint)im.RefCount);
			writer.Write(0L);
			blockSize.CountPosition = writer.BaseStream.Position;
			
			EscherWriteRecordHeader(writer, 18080, 0xF01D, 0);
			
			OffsetPatcher containerSize = new OffsetPatcher(writer.BaseStream.Position - 4);

			EscherWriteData(writer, im.Crc);
			writer.Write((byte) 255);
			writer.Write(im.Data);

			// All three patches run after the image data is written, since each of the three
			// lengths includes the image bytes.
			size.WriteInt32(writer);
			containerSize.WriteInt32(writer);
			blockSize.WriteInt32(writer);
		}

		/// <summary>
		/// Writes the 8-byte Escher header: a 16-bit options value, a 16-bit record type and a
		/// 32-bit body length.
		/// </summary>
		private static void EscherWriteRecordHeader(BinaryWriter writer, int options, int recordType, int length)
		{
			writer.Write((ushort) options);
			writer.Write((ushort) recordType);
			writer.Write((uint) length);
		}
		
		/// <summary>
		/// After this runs, Options is non-null, so a later Write takes the replay branch instead
		/// of generating a new Dgg.
		/// </summary>
		public override void Read(RecordManager manager, RecordContext context)
		{
			System.IO.BinaryReader reader = manager.BinaryReader;
			WorkbookContext workbookContext = (WorkbookContext) context;
			
			workbookContext.Workbook.Options = Read(reader);

			for (int index = 0; index < workbookContext.Workbook.Options.UniqueImages.Count; index++)
				workbookContext.Workbook.Properties.Add(workbookContext.Workbook.Options.UniqueImages[index]);
		}
	}
}
