/*
 * Writes and reads Hlink records that tie a cell range to a hyperlink. Write classifies the
 * address as a URL, a file or an in-workbook link. It then writes the range, a fixed class-id
 * block, a type word for that kind, the display text and the kind-specific data, and patches the
 * 16-bit length last. Read parses the range and a flag word, reads the optional strings those
 * flags select, and detects URL or file data by a 16-byte class id. It then builds a
 * HyperlinkInfo, puts the display text in the first cell, and applies the 'Hyperlink' style to
 * every cell in the range.
 */
using System;
using System.Collections.Generic;
using System.IO;
using GrapeCity.SharpCells.Implementation.Biff;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	internal class HyperlinkRecord : BiffRecord2
	{
		/// <summary>
		/// These pairs are written ahead of URL and file data, and ReadLinkData compares against
		/// them to tell the two kinds apart.
		/// </summary>
		private long urlMonikerClsidLow = 0x11CEBAF979EAC9E0;
		private long urlMonikerClsidHigh = 0x0BA94B00AA00828C;
		private long fileMonikerClsidLow = 0x0000000000000303;
		private long fileMonikerClsidHigh = 0x46000000000000C0;

		/// <summary>
		/// These masks are tested against the flag word in Read. HasDescription spans two bits, so
		/// the test is true when either bit is set.
		/// </summary>
		internal class HyperlinkFlags
		{
            public HyperlinkFlags () {}
            public static uint Link = 0x00000001;
			public static uint AbsolutePath = 0x00000002;
			public static uint HasDescription = 0x00000014;
			public static uint TextMark = 0x00000008;
			public static uint TargetFrame = 0x00000080;
			public static uint UncPath = 0x00000100;
		}

		private enum HyperlinkType
		{
			Workbook,
			URL,
			File
		}
		
		public HyperlinkRecord() : base(RecordId.Hlink)
		{
		}
		
		/// <summary>
		/// Writes four 16-bit values in order: first row, last row, first column, last column.
		/// </summary>
		private void CreateRefWrapper(BinaryWriter writer, HyperlinkInfo hlink)
		{
			CellRange4 rangeRef = hlink.Location;

			writer.Write((short) rangeRef.Cell1.Row.Index);           // row1 (first row in the range)
			writer.Write((short) rangeRef.Cell2.Row.Index);           // row2 (last row in the range)
			writer.Write((short) rangeRef.Cell1.Col.Index);           // column1 (first column in the range)
			writer.Write((short) rangeRef.Cell2.Col.Index);           // column2 (last column in the range)
		}
		
		private void WriteStdLinkClsid(BinaryWriter writer)
		{
			writer.Write(unchecked((long)0x11CEBAF979EAC9D0));
			writer.Write(unchecked((long)840285271705551500));

			writer.Write(2);
		}

		private HyperlinkType GetHyperlinkType(string link)
		{
			char[] delimiters = {'.', ':', '\\'};
            foreach (string part in link.ToUpperInvariant().Split(delimiters))
            {
	            if (part == "WWW" || part == "HTTP" || part == "HTTPS" || part == "MAILTO" || part == "FTP")
					    return HyperlinkType.URL;
            }

            return link.Length == 0 ? HyperlinkType.Workbook : HyperlinkType.File;
		}

		private void WriteLinkType(BinaryWriter writer, HyperlinkInfo hlink)
		{
			// URL links get 23, file links 21 and workbook links 28. Read tests this word against
			// the HyperlinkFlags masks.
			int linkType = 0; 
				HyperlinkType hyperlinkType = GetHyperlinkType(hlink.Address);

				switch (hyperlinkType)
				{
					case HyperlinkType.URL:
						linkType = 23;
						break;

					case HyperlinkType.File:
						linkType = 21;
						break;

					case HyperlinkType.Workbook:
						linkType = 28;
						break;
				}

			writer.Write(linkType); // type of link: indicates subsequent data
		}
		
		public override void Write(RecordManager manager, RecordContext context)
		{
			IndexedWorksheetContext worksheetContext = (IndexedWorksheetContext) context;
			System.IO.BinaryWriter writer = manager.BinaryWriter;
			HyperlinkInfo link = (HyperlinkInfo) worksheetContext.Worksheet.Hyperlinks[worksheetContext.Index];
			
			writer.Write(Id);

			// The patcher marks the length field; the placeholder written next is overwritten once
			// the whole payload is known.
			OffsetPatcher sizeRecorder = new OffsetPatcher(writer.BaseStream.Position);
			writer.Write((short) 0);

			CreateRefWrapper(writer, link);
			WriteStdLinkClsid(writer);
			WriteLinkType(writer, link);
			
			BiffStringHelper.WriteN4UnicodeNoCompressionStringZeroTerminated(writer, link.TextToDisplay);
			WriteData(writer, link);

			sizeRecorder.WriteInt16(writer);
		}
		
		private void WriteData(System.IO.BinaryWriter writer, HyperlinkInfo link)
		{
			// The kind is recomputed from the same Address, so it agrees with the type word
			// already written.
			switch (GetHyperlinkType(link.Address))
			{
				case HyperlinkType.File:
					WriteLinkToFile(writer, link);
					break;

				case HyperlinkType.URL:
					WriteLinkToUrl(writer, link);
					break;

				case HyperlinkType.Workbook:
					WriteLinkToWorkbook(writer, link);
					break;
			}
		}

		private void WriteLinkToUrl(BinaryWriter writer, HyperlinkInfo link)
		{
			writer.Write(urlMonikerClsidLow);
			writer.Write(urlMonikerClsidHigh);
			BiffStringHelper.WriteN4UnicodeNoCompressionStringZeroTerminatedSizeInBytes(writer, link.Address);
		}

		private void WriteLinkToFile(System.IO.BinaryWriter writer, HyperlinkInfo link)
		{
			// The up-level count is always written as 0.
			int relativePathLevel = 0;

			writer.Write(fileMonikerClsidLow);
			writer.Write(fileMonikerClsidHigh);
			writer.Write((short) relativePathLevel);

			string str = link.Address;

			// The length includes the trailing zero byte, so "a.xls" gives 6. Each character is
			// written as its low byte only.
			writer.Write((int)(str.Length + 1));

		    for (int index = 0; index < str.Length; ++index) {
		        writer.Write((byte) str[index]);
		    }

		    writer.Write((byte) 0);
			writer.Write((long)0xDEADFFFF);
			
			writer.Write((long)(0));
			writer.Write((long)(0));
			writer.Write((int)(0));
		}

		private void WriteLinkToWorkbook(System.IO.BinaryWriter writer, HyperlinkInfo link)
		{
			// For a workbook link, only SubAddress is written after the display text.
			BiffStringHelper.WriteN4UnicodeNoCompressionStringZeroTerminated(writer, link.SubAddress);
		}

		public override void Read(RecordManager manager, RecordContext context)
		{
			System.IO.BinaryReader reader = manager.BinaryReader;
			WorksheetContext worksheetContext = (WorksheetContext) context;
			// pos is taken after the size field, so the skip at the end lands exactly at the end
			// of the record.
			short size = reader.ReadInt16();
			
			long pos = reader.BaseStream.Position;
			Worksheet4.CellRange linkRange = ReadRefWrapper(reader);

			// Skips the 16-byte class id and the 4-byte value that WriteStdLinkClsid writes.
			reader.ReadBytes(20);
			// This is the position where Write puts the type word. 23 (0x17) and 21 (0x15) set
			// only the description bits. 28 (0x1C) also sets 0x08, so for a workbook link the
			// SubAddress written after the text is read back as the "screen tip" string.
			int hasText = reader.ReadInt32();
			bool hasTargetFrame = (hasText & (int)HyperlinkFlags.TargetFrame) != 0;
			bool hasScreenTip = (hasText & (int)HyperlinkFlags.TextMark) != 0;
			bool hasDescription = (hasText & (int)HyperlinkFlags.HasDescription) != 0;
					
			string toDisplay = string.Empty;
			string subAddress = string.Empty;
			string address = string.Empty;

			if (hasDescription)
			{
				toDisplay = BiffStringHelper.ReadN4UnicodeString(reader);
			}

			if (hasTargetFrame)
			{
				BiffStringHelper.ReadN4UnicodeString(reader);
			}

			// An unknown class id gives an empty address and leaves the reader where it was.
			address = ReadLinkData(reader);

			if (hasScreenTip)
			{
				subAddress = BiffStringHelper.ReadN4UnicodeString(reader);
			}
			
			long newpos = reader.BaseStream.Position;
			// Skips whatever remains of the record: size minus the bytes consumed since pos.
			reader.ReadBytes((int)(size - newpos + pos));

			CellRange4 swRef = new CellRange4(new CellRange4.Cell(linkRange.FirstColumn, linkRange.FirstRow), new CellRange4.Cell(linkRange.LastColumn, linkRange.LastRow));
			HyperlinkInfo hlink = new HyperlinkInfo(worksheetContext.Worksheet, swRef);
			hlink.SubAddress = string.Empty;
			hlink.ScreenTip = subAddress;
			hlink.TextToDisplay = toDisplay;
			hlink.Address = address;
			
			// SubAddress is filled only for links without an address, which is how workbook links
			// written by this class come back.
			if (address.Length == 0)
			{
				hlink.SubAddress = subAddress;
			}
			
			Worksheet4 sheet = worksheetContext.Worksheet;
			
			// Only the first cell receives the text. The loop below gives every cell in the range
			// the style of the 'Hyperlink' entry in SharedStrings, which it expects to be present.
			sheet.GetCell(linkRange.FirstRow, linkRange.FirstColumn, true).Value = toDisplay;
			
			// Apply formatting
			for (int rowIndex = linkRange.FirstRow; rowIndex <= linkRange.LastRow; rowIndex++)
				for (int colIndex = linkRange.FirstColumn; colIndex <= linkRange.LastColumn; colIndex++)
					sheet.GetCell(rowIndex, colIndex, true).Format.Parent = sheet.Workbook.SharedStrings["Hyperlink"].StyleXf;

			worksheetContext.Worksheet.Hyperlinks.Add(hlink);
		}

		/// <summary>
		/// Reads 16 bytes as two 64-bit values and compares them with the file and URL class ids.
		/// If neither matches, it rewinds 16 bytes so those bytes are read again as the next field.
		/// </summary>
		private string ReadLinkData(BinaryReader reader)
		{
			long dw1 = reader.ReadInt64();
			long dw2 = reader.ReadInt64();

			if (dw1 == fileMonikerClsidLow && dw2 == fileMonikerClsidHigh)
        	{
	            return ReadLinkToFile(reader);
	        }
	        
	        if (dw1 == urlMonikerClsidLow && dw2 == urlMonikerClsidHigh)
	        {
	            return ReadLinkToUrl(reader);
	        }
	        
			reader.BaseStream.Position = reader.BaseStream.Position - 16;
			return string.Empty;
		}

		/// <summary>
		/// strlen is a byte count. 16-bit characters are collected until a zero character is read
		/// or the count reaches strlen, and the terminating zero is consumed.
		/// </summary>
		private static string ReadLinkToUrl(BinaryReader reader)
		{
			int strlen = reader.ReadInt32(); // Count the number of bytes in the array
			short ch;
			int count = 0;
			List<short> bytes = new List<short>();
			
			while ((ch = reader.ReadInt16()) != 0 && count < strlen)
			{
				count += 2;
				bytes.Add(ch);
			}
			
			string res = "";
			for (int i = 0; i < bytes.Count; ++i)
			{
				res += ((char) bytes[i]).ToString();
			}
	        
	        return res;
		}

		/// <summary>
		/// Reads the up-level count, the length-prefixed ANSI path, 24 bytes and a length-prefixed
		/// block. Against WriteLinkToFile's output, the 24 bytes and the final zero int cover the
		/// 28 bytes written after the path, so the block read is empty.
		/// </summary>
		private string ReadLinkToFile(BinaryReader reader)
		{
			reader.ReadInt16(); // cUp, number of up levels to ignore when path begins with ..\
	        int length = reader.ReadInt32();                          // cbAnsiPath, length of path
			string strPath = BiffStringHelper.ReadAnsiString(reader, length);
			
			reader.ReadBytes(24);                     // reserved
            reader.ReadBytes(reader.ReadInt32());

            // The stored length counts the trailing zero character, which is removed here.
            return strPath.Substring(0, strPath.Length - 1); // Remove last '\0' char
		}
		
		/// <summary>
		/// Reads the four 16-bit values in the order CreateRefWrapper writes them.
		/// </summary>
		private Worksheet4.CellRange ReadRefWrapper(System.IO.BinaryReader reader)
		{
			return new Worksheet4.CellRange(reader.ReadInt16(), reader.ReadInt16(),
				 reader.ReadInt16(), reader.ReadInt16());
		}
	}
}
