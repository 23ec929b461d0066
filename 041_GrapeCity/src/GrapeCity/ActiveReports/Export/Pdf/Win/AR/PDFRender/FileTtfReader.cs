using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace GrapeCity.ActiveReports.Export.Pdf.Win.AR.PDFRender
{
    /// <summary>
    /// Gives an access to tables of a True Type font file.
    /// </summary>
    internal sealed class FileTtfReader : ITtfReader
    {
        private const int TableEntryLength = 16;
        private readonly Dictionary<TtfTableId, TableEntry> _tableMap;
        private readonly IList<TableEntry> _tables;
        private Stream _stream;

        /// <summary>
        /// Initializes the new instance.
        /// </summary>
        /// <param name="file">The file to read tables from</param>
        public FileTtfReader(FileInfo file) : this(file != null ? file.Open(FileMode.Open, FileAccess.Read, FileShare.Read) : null, 0)
        {
        }

        /// <summary>
        /// Initializes the new instance.
        /// </summary>
        /// <param name="stream">An input stream to read tables from</param>
        /// <param name="tableCatalogOffset">The starting offset from the beginning of the file</param>
        /// <exception cref="ArgumentNullException">If <paramref name="stream"/> is <b>null</b>.</exception>
        /// <exception cref="ArgumentException">If <paramref name="tableCatalogOffset"/> is negative.</exception>
        public FileTtfReader(Stream stream, int tableCatalogOffset)
        {
            if(stream == null)
                throw new ArgumentNullException("stream");

            if(tableCatalogOffset < 0)
                throw new ArgumentException("Out of range", "tableCatalogOffset");

            _stream = stream;
            // The offset table is read from this position; for a plain font file it is 0.
            _stream.Position = tableCatalogOffset;

            // Read in the data of the Offset table:
            var fixData = new byte[12];
            if (_stream.Read(fixData, 0, fixData.Length) != fixData.Length)
                throw new ArgumentException("Invalid file format");

            // Only the 0x00010000 signature is accepted, so fonts carrying any other sfnt version
            // are rejected.
            if (Mot.GetLONG(fixData, 0) != 0x00010000)
                throw new ArgumentException("Invalid file format (signature)");

            ushort tables = Mot.GetUSHORT(fixData, OffsetTable.NumberOfTablesOffset);

            // Now, read in the table dictionary:
            var dictData = new byte[tables * TableEntryLength];
            if (stream.Read(dictData, 0, dictData.Length) != dictData.Length)
                throw new ArgumentException("Invalid file format (tables catalog)");

            _tableMap = new Dictionary<TtfTableId, TableEntry>();
            for (int i = 0; i < tables; i++)
            {
                var entry = new TableEntry(dictData, i * TableEntryLength);
                // Add throws if the font lists the same table tag twice.
                _tableMap.Add(entry.TableId, entry);
            }
            _tables = new List<TableEntry>(_tableMap.Values).AsReadOnly();
        }

        #region Implementation of ITtfReader

        /// <summary>
        /// Dispose resources.
        /// </summary>
        public void Dispose()
        {
            if(_stream != null)
            {
                _stream.Close();
                _stream = null;
            }
        }

        /// <summary>
        /// Read entire data from a table.
        /// </summary>
        /// <param name="tableId">The table identifier</param>
        /// <returns>A block of data if the table exists or <b>null</b> otherwise.</returns>
        public byte[] ReadTable(TtfTableId tableId)
        {
            TableEntry tableEntry;
            if(!_tableMap.TryGetValue(tableId, out tableEntry))
                return null;
            // With offset 0, the whole table is read.
            return ReadTable(tableId, 0, (int)tableEntry.Length);
        }

        /// <summary>
        /// Reads at most <paramref name="len"/> bytes from the file starting at <paramref name="offset"/>
        /// </summary>
        /// <param name="tableId">The table identifier</param>
        /// <param name="offset">The start offset in the table</param>
        /// <param name="len">A maximum number of bytes to read</param>
        /// <returns>The bytes read or <b>null</b> if the table does not exists in the font file.</returns>
        public byte[] ReadTable(TtfTableId tableId, int offset, int len)
        {
            TableEntry tableEntry;
            if(!_tableMap.TryGetValue(tableId, out tableEntry))
                return null;

            // The length is clamped to what remains of the table. For example, a 100-byte table
            // read at offset 90 for 20 bytes returns 10 bytes. An offset past the end makes len
            // negative, and the array allocation then throws.
            len = Math.Min(((int)tableEntry.Length) - offset, len);

            var buffer = new byte[len];
            _stream.Position = tableEntry.Offset + offset;
            // A single Read call is made and its count is not checked, so a short read leaves zero
            // bytes at the tail of the buffer.
            _stream.Read(buffer, 0, len);
            return buffer;
        }

        /// <summary>
        /// Gets a list of font file tables.
        /// </summary>
        public IList<TableEntry> Tables
        {
            get { return _tables; }
        }

        #endregion
    }
}
