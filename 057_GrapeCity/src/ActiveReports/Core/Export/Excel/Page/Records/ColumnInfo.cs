/*
 * Describes one column's width, XF index and option flags, exposes the outline level held in those
 * flags, and writes itself as a ColInfo record covering only that column.
 */
namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
    using System.IO;

    internal class ColumnInfo
    {
        private static int DefaultWidth = 0x924;
        private static ushort DefaultXf = 0x0000;
        public int Column; // Column Number
        public int ColumnWidth; // Column Width
        public ushort Xf; // XF Record
        public ushort Grbit; // Option Flags
        public bool AutoFit;

        public ColumnInfo(int column, int columnWidth, ushort xf, ushort grbit, bool autofit)
        {
            this.Column = column;
            this.ColumnWidth = columnWidth;
            this.Xf = xf;
            this.Grbit = grbit;
            this.AutoFit = autofit;
        }

        public ColumnInfo(int column)
            : this(column, DefaultWidth, DefaultXf, 0x0000, false)
        {
        }

        /// <summary>
        /// The outline level lives in bits 8 to 10 of Grbit; for example, Grbit 0x0300 gives 3. The
        /// setter clears those bits with 0xF8FF and ORs in the shifted value, so values must stay
        /// within 0 to 7 to leave the other flags intact.
        /// </summary>
        public int OutlineLevel
        {
            get
            {
                return (this.Grbit & 0x700) >> 8;
            }

            set
            {
                this.Grbit &= 0xF8FF;
                this.Grbit |= (ushort)(value << 8);
            }
        }

        /// <summary>
        /// First and last column are both Column, so each instance emits its own 16-byte record: 4
        /// bytes of header and 12 of data.
        /// </summary>
        public void Write(BinaryWriter bw)
        {
            // 1 record
            bw.Write((ushort)0x7D); // BIFF ID
            bw.Write((ushort)12); // Data Length

            // 12 bytes
            bw.Write((ushort)this.Column); // First Column
            bw.Write((ushort)this.Column); // Last Column
            bw.Write((ushort)this.ColumnWidth); // Column Width
            bw.Write(this.Xf); // XF Record
            bw.Write(this.Grbit); // Option Flags
            bw.Write((ushort)0); // Not Used
        }

        public ColumnInfo Clone()
        {
            return new ColumnInfo(
                this.Column,
                this.ColumnWidth,
                this.Xf,
                this.Grbit,
                this.AutoFit);
        }
    }
}
