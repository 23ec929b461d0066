/*
 * Converts between a sheet's left, center and right header texts and one marked string. Write
 * prefixes the parts with &L, &C and &R. Read splits the stored string at those markers.
 */
using System.IO;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	/// <summary>
	/// Summary description for PageHeaderRecord.
	/// </summary>
	internal class PageHeaderRecord:BiffRecord2
	{
		public PageHeaderRecord() : base(GrapeCity.SharpCells.Implementation.Biff.RecordId.HeaderRecord)
		{
		}

        #region Write & Read

        public override void Read(RecordManager manager, RecordContext context)
        {
            BinaryReader br = manager.BinaryReader;
            SheetContext xlsheet = (SheetContext)context;

            short length = br.ReadInt16();

            // A length of 0 means the record has no string, so the header settings keep their
            // current values.
            if (length != 0)
            {
                string str = BiffStringHelper.ReadN2UnicodeString(br);
                string left, center, right;
                this.SplitHeader(str, out center, out left, out right);

                xlsheet.Sheet.PageSetup.CenterHeader = center;
                xlsheet.Sheet.PageSetup.LeftHeader   = left;
                xlsheet.Sheet.PageSetup.RightHeader  = right;
            }
        }

        /// <summary>
        /// Each character goes to the section named by the last &amp;L, &amp;C or &amp;R marker,
        /// matched in either case. Characters before any marker, and an ampersand with its
        /// following character otherwise, are dropped. "&amp;Cx&amp;Ly" gives center "x" and left
        /// "y".
        /// </summary>
        private void SplitHeader(string header, out string center, out string left, out string right)
        {
            System.IO.StringReader sr = new StringReader(header);
            // Starts at a value other than -1 so the loop body runs; StringReader.Read yields -1
            // once the text is exhausted.
            int pos = 32;//space symbol
            char currPos = ' ';
            center = string.Empty;
            left = string.Empty;
            right = string.Empty;
            while (pos != -1)
            {
                pos = sr.Read();
                if (pos == '&')
                {
                    pos = sr.Read();
                    switch (pos)
                    {
                        case 'C':
                        case 'c':
                            currPos = 'c';
                            break;
                        case 'R':
                        case 'r':
                            currPos = 'r';
                            break;
                        case 'L':
                        case 'l':
                            currPos = 'l';
                            break;
                    }
                }
                else if (pos != -1)
                {
                    switch (currPos)
                    {
                        case 'c':
                            center += ((char)pos).ToString();
                            break;
                        case 'l':
                            left += ((char)pos).ToString();
                            break;
                        case 'r':
                            right += ((char)pos).ToString();
                            break;
                    }
                }
            }

        }

        public override void Write(RecordManager manager, RecordContext context)
        {
            BinaryWriter bw = manager.BinaryWriter;
            PageSetup setup = ((SheetContext)context).Sheet.PageSetup;
            // Null parts become empty, so with no header text the joined string is just the three
            // markers.
            string footer = "&L" + setup.LeftHeader + "&C" + setup.CenterHeader + "&R" + setup.RightHeader;

            bw.Write(this.Id);
            // Length 6 means all three parts are empty; the record then holds only a zero length.
            if (footer.Length != 6)
            {
                // The length written is the character bytes plus 3.
                bw.Write((short)(BiffStringHelper.UnicodeCountBytes(footer) + 3));
                BiffStringHelper.WriteN2UnicodeString(bw, footer);
            }
            else
                bw.Write((short) 0);
        }

        #endregion
	}
}
