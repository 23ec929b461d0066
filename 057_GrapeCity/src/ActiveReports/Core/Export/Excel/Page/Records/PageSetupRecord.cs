/*
 * Maps the page setup record between a sheet's PageSetup object and its binary form, reading and
 * writing the same fixed field order. Both methods pack the boolean options into one 16-bit flags
 * word, so a bit changed in Write needs the matching change in Read.
 */
using System.IO;
using GrapeCity.SharpCells;
using Biff = GrapeCity.SharpCells.Implementation.Biff;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	/// <summary>
	/// Page setup Record implementation.
	/// </summary>
	/// <remarks>
	/// See BIFF8 page 384.
	/// </remarks>
	internal class PageSetupRecord : BiffRecord2
	{
		public PageSetupRecord() : base((Biff.RecordId)(short)161) {}
		public override void Read(RecordManager manager, RecordContext context)
		{
			SheetContext sc = (SheetContext)context;
			BinaryReader br = manager.BinaryReader;
			
			// Skips the record length; the caller has already consumed the record id.
			br.ReadUInt16();
			PageSetup ps = sc.Sheet.PageSetup;
			ps.PaperSize = (PaperSize)br.ReadUInt16();
			ps.Zoom = br.ReadUInt16();
			ps.FirstPageNumber = br.ReadUInt16();
			ps.FitToPagesWide = br.ReadUInt16();
			ps.FitToPagesTall = br.ReadUInt16();
			ushort flags = br.ReadUInt16();
			ushort res = br.ReadUInt16();
			// Skips a second resolution word; only the first one is kept as PrintQuality.
			br.ReadUInt16();
			ps.PrintQuality = res;
			ps.HeaderMargin = br.ReadDouble();
			ps.FooterMargin = br.ReadDouble();
			// Skips the trailing copies word.
			br.ReadUInt16();
			ps.Order = (Order)((flags & 0x0001) == 0 ? 0 : 1);
			ps.PageOrientation = ((flags & 0x0002) != 0 ? PageOrientation.Portrait : PageOrientation.Landscape);
			ps.IsModified = (flags & 0x0004) != 0;
			ps.BlackAndWhite = (flags & 0x0008) != 0;
			ps.Draft = (flags & 0x0010) != 0;
			ps.PrintNotes = (flags & 0x0020) != 0;
			if(ps.PrintNotes)
			{
				if((flags & 0x200) != 0)
					ps.PrintComments = PrintLocation.SheetEnd;
				else
					ps.PrintComments = PrintLocation.InPlace;
			}
			else
				ps.PrintComments = PrintLocation.NoComments;
			
			// The error mode sits in bits 10-11, so flags 0x0800 give errorBits 2.
			int errorBits = ((int)(flags & 0xC00)) >> 10;
			// Bit 0x80 marks an explicit first page number. Without it, -1 stands for automatic
			// numbering, which Write turns back into 1 with the bit clear.
			if ((flags & 0x80) == 0)
				ps.FirstPageNumber = -1;
			
			ps.PrintError = (PrintError)errorBits;
            // When bit 0x0004 is set, the paper size, zoom, quality and orientation read above are
            // overwritten with fixed values.
            if (ps.IsModified)
            {
                // some crazy MS Excel behavriour
                ps.PaperSize = PaperSize.A4;
                ps.Zoom = 100;
                ps.PrintQuality = 300;
                ps.PageOrientation = PageOrientation.Portrait;
            }
		}
		public override void Write(RecordManager manager, RecordContext context)
		{
			BinaryWriter bw = manager.BinaryWriter;
			SheetContext sc = (SheetContext)context;
			PageSetup ps = sc.Sheet.PageSetup;
			ushort flags = 0;

            // Sheets whose Kind is 0 get bit 0x0004, the same bit Read maps to IsModified.
            if (sc.Sheet.Kind == 0)
				flags = 0x0004;//FitToPages flag
			
			if(ps.Order == Order.OverThenDown)
				flags |= 0x0001;
			if(ps.PageOrientation == PageOrientation.Portrait)
				flags |= 0x0002;
			if(ps.BlackAndWhite)
				flags |= 0x0008;
			if(ps.Draft)
				flags |= 0x0010;
			if(ps.PrintNotes)
				flags |= 0x0020;
			if(ps.PrintNotes)
				if(ps.PrintComments == PrintLocation.SheetEnd)
					flags |= 0x0200;
			
			// PrintError goes back into bits 10-11, mirroring Read.
			ushort error = (ushort)((ushort)ps.PrintError << 10);
			flags |= error;

			bw.Write(this.Id);
			// The length is 34 bytes: nine 16-bit words plus two 8-byte margins.
			bw.Write((short)34);
			bw.Write((short)ps.PaperSize);
			bw.Write((short)ps.Zoom);
			// Bit 0x80 is added here, before flags is written below, so this branch must stay
			// ahead of that write.
			if(ps.FirstPageNumber != -1)
			{
				bw.Write((short)ps.FirstPageNumber);
				flags |= 0x080;
			}
			else
				bw.Write((short)1);
			bw.Write((short)ps.FitToPagesWide);
			bw.Write((short)ps.FitToPagesTall);
			bw.Write((short)flags);
			bw.Write((short)ps.PrintQuality);
			// The quality value fills both resolution words.
			bw.Write((short)ps.PrintQuality);
			bw.Write((double)ps.HeaderMargin);
			bw.Write((double)ps.FooterMargin);
			bw.Write((short)1);
		}
	}
}
