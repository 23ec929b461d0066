/*
 * Converts between a sheet's three footer parts and one string marked with &L, &C and &R. Write
 * joins the parts behind those markers. Read splits the stored string back by walking it one
 * character at a time.
 */
using System.IO;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
    /// <summary>
    /// Summary description for PageFooterRecord.
    /// </summary>
    internal class PageFooterRecord : BiffRecord2
    {
        public PageFooterRecord()
            : base(GrapeCity.SharpCells.Implementation.Biff.RecordId.FooterRecord)
        {
        }

        public override void Read(RecordManager manager, RecordContext context)
        {
            BinaryReader br = manager.BinaryReader;
            SheetContext xlsheet = (SheetContext)context;

            short length = br.ReadInt16();

            // A zero length means no string follows, and the current footers are left unchanged.
            if (length != 0)
            {
                string str = BiffStringHelper.ReadN2UnicodeString(br);
                string left, center, right;
                this.SplitFooter(str, out center, out left, out right);

                xlsheet.Sheet.PageSetup.CenterFooter = center;
                xlsheet.Sheet.PageSetup.LeftFooter   = left;
                xlsheet.Sheet.PageSetup.RightFooter  = right;
            }
        }

        /// <summary>
        /// Characters after &amp;C, &amp;L or &amp;R, in either case, go to that section. Text
        /// before the first marker is dropped, and an ampersand followed by any other character
        /// drops both characters. "&amp;Lab&amp;Rc" gives left "ab", right "c", center empty.
        /// </summary>
        private void SplitFooter(string footer, out string center, out string left, out string right)
        {
            System.IO.StringReader sr = new System.IO.StringReader(footer);
            // Any value other than -1 enters the loop; Read returns -1 at the end of the string.
            int pos = 32;//space symbol
            char currPos = ' ';
            center = string.Empty;
            left = string.Empty;
            right = string.Empty;
            while (pos != -1)
            {
                pos = sr.Read();
                if(pos == '&')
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
            // Null parts concatenate as empty strings.
            string footer = "&L" + setup.LeftFooter + "&C" + setup.CenterFooter + "&R" + setup.RightFooter;

            bw.Write(this.Id);
            // Six characters are the three markers alone, so this branch is skipped exactly when
            // all three parts are empty, and a zero length is written.
            if (footer.Length != 6)
            {
                // The length adds 3 to the byte count of the characters.
                bw.Write((short)(BiffStringHelper.UnicodeCountBytes(footer) + 3));
                BiffStringHelper.WriteN2UnicodeString(bw, footer);
            }
            else
                bw.Write((short)0);
        }
    }
}
