/*
 * Behaves as a reader for a font with no tables: every read returns null, and Tables returns an
 * empty list.
 */
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Export.Pdf.Win.AR.PDFRender
{
    internal sealed class NullTtfReader : ITtfReader
    {
        /// <summary>
        /// One shared instance exists because the constructor is private. The empty Dispose lets it
        /// be disposed any number of times.
        /// </summary>
        public static ITtfReader Instance = new NullTtfReader();

        private NullTtfReader()
        {
        }

        #region Implementation of ITtfReader

        public void Dispose()
        {
        }

        public byte[] ReadTable(TtfTableId tableId)
        {
            return null;
        }

        public byte[] ReadTable(TtfTableId tableId, int offset, int len)
        {
            return null;
        }

        public IList<TableEntry> Tables
        {
            get { return new TableEntry[0]; }
        }
#endregion
    }
}
