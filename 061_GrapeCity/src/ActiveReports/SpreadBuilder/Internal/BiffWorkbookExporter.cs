/*
 * Serializes an in-memory workbook into a BIFF8 workbook stream held in a compound document.
 * Export first caches the workbook, its XF index map and its color translation table in fields. It
 * then writes one "Workbook" stream: the globals records (BOF, protection, fonts, formats, XFs,
 * styles, palette, bound sheets, shared strings, an optional drawing group, EOF) and then one
 * substream per sheet. Several records are written with zero placeholders that are patched later
 * by seeking back: bound-sheet offsets once every sheet exists, and each sheet's index entries
 * once its rows are written. When a workbook password is set, the finished stream is encrypted in
 * place as the last step.
 */
namespace GrapeCity.ActiveReports.SpreadBuilder.Internal
{
    using GrapeCity.CompoundDocument;
    using GrapeCity.SpreadBuilder;
    using GrapeCity.SpreadBuilder.Cells;
    using GrapeCity.SpreadBuilder.Imaging;
    using GrapeCity.SpreadBuilder.Printing;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Drawing;
    using System.Globalization;
    using System.IO;
    using System.Text;

    /// <summary>
    /// Keeps per-export state in instance fields that ExportPart1 overwrites, so one instance must
    /// not run two exports at the same time.
    /// </summary>
    internal sealed class BiffWorkbookExporter : BiffWriterBase
    {
        /// <summary>
        /// Maps the workbook's internal XF indexes to the indexes under which XF records are
        /// written. Every cell, row and column XF reference goes through this table before it is
        /// written.
        /// </summary>
        private ushort[] xfIndexMap;
        /// <summary>
        /// Maps internal color codes to palette positions. Every use adds 8 to the looked-up value,
        /// so a map entry of 2 is written as color index 10.
        /// </summary>
        private ushort[] colorMap;
        /// <summary>
        /// Set by ExportPart1; every writer method reads this and fileFormat rather than taking
        /// them as arguments.
        /// </summary>
        private Workbook workbook;
        private FileFormat fileFormat;
        /// <summary>
        /// Forty bytes written unchanged ahead of the moniker length, both in cell hyperlink
        /// records and in the hyperlink property of picture shapes.
        /// </summary>
        private static readonly byte[] Excel_Hyperlink_Magic = new byte[] { 
            0xd0, 0xc9, 0xea, 0x79, 0xf9, 0xba, 0xce, 0x11, 140, 130, 0, 170, 0, 0x4b, 0xa9, 11,
            2, 0, 0, 0, 3, 0, 0, 0, 0xe0, 0xc9, 0xea, 0x79, 0xf9, 0xba, 0xce, 0x11,
            140, 130, 0, 170, 0, 0x4b, 0xa9, 11
         };
        /// <summary>
        /// Size of a cell hyperlink record's fixed part: 8 bytes of row and column bounds, the 40
        /// bytes of Excel_Hyperlink_Magic and a 4-byte moniker length, 52 in all. The moniker's own
        /// byte count is added to it.
        /// </summary>
        private static readonly ushort HYPERLINK_DATALEN = 0x34;
        /// <summary>
        /// Sixteen bytes appended after each cell hyperlink's URL terminator and counted into the
        /// moniker length.
        /// </summary>
        internal static readonly byte[] excel_hyperlink_serialGUID = new byte[] { 
            0x79, 0x58, 0x81, 0xf4, 0x3b, 0x1d, 0x7f, 0x48, 0xaf, 0x2c, 130, 0x5d, 0xc4, 0x85, 0x27, 0x63
         };
        /// <summary>
        /// Four zero bytes written after the GUID in each cell hyperlink.
        /// </summary>
        internal static readonly byte[] excel_hyperlink_serialVersion = new byte[4];
        /// <summary>
        /// Four bytes that end each cell hyperlink moniker.
        /// </summary>
        internal static readonly byte[] excel_hyperlink_uriFlags = new byte[] { 0xa5, 0xab, 0, 0 };

        /// <summary>
        /// A relative path is resolved against the current working directory, and FileMode.Create
        /// replaces an existing file. The stream overload calls ExportPart1 again, which only sets
        /// the same four fields a second time.
        /// </summary>
        public void Export(Workbook workbook, string path)
        {
            this.ExportPart1(workbook);
            if (!Path.IsPathRooted(path))
            {
                path = Path.GetFullPath(path);
            }
            using (FileStream stream = new FileStream(path, FileMode.Create, FileAccess.ReadWrite, FileShare.Read))
            {
                this.Export(workbook, stream);
            }
        }

        /// <summary>
        /// Builds the whole compound document in memory-backed storage and writes it to
        /// outputStream only after every record succeeded. A failure leaves outputStream untouched,
        /// and the storage is disposed in every case.
        /// </summary>
        public void Export(Workbook workbook, Stream outputStream)
        {
            this.ExportPart1(workbook);
            // Biff8 uses a RootFileStream storage; any other format gets a RootStorage.
            CompoundStorage storage = CompoundStorageFactory.CreateStorage((workbook.FileFormat == FileFormat.Biff8) ? StorageType.RootFileStream : StorageType.RootStorage);
            try
            {
                this.CreateCompdocStreams(storage);
                storage.WriteToStream(outputStream);
            }
            finally
            {
                if (storage != null)
                {
                    storage.Dispose();
                }
            }
        }

        /// <summary>
        /// The writer uses leaveOpen so that disposing it does not close the storage stream, which
        /// WriteToStream still needs. Encoding.Unicode only matters for char and string overloads,
        /// and the writer methods here write byte arrays they encode themselves.
        /// </summary>
        private void CreateCompdocStreams(CompoundStorage storage)
        {
            string name = "Workbook";
            using (BinaryWriter writer = new BinaryWriter(storage.CreateStream(name), Encoding.Unicode, true))
            {
                this.WriteWorkbookStream(writer);
            }
        }

        /// <summary>
        /// Must run before any write method, because all of them read these four fields.
        /// </summary>
        private void ExportPart1(Workbook workbook)
        {
            this.workbook = workbook;
            this.fileFormat = workbook.FileFormat;
            this.xfIndexMap = workbook.UniqueXfIndexList;
            this.colorMap = workbook.ColorTranslationTable;
        }

        /// <summary>
        /// Writes the globals, then the sheets, wrapping a failure in either phase in a
        /// SpreadBuilderException whose message names the phase. The salt produced by
        /// RSwriteFilePass is handed to the encryptor. Encryption runs only for Biff8 with a
        /// non-empty password and starts after the last record is written, so it works over the
        /// finished stream through the same writer.
        /// </summary>
        private void WriteWorkbookStream(BinaryWriter writer)
        {
            byte[] encryptionSalt;
            string password;
            try
            {
                this.RSwriteBiff8Workbook(writer, out encryptionSalt);
            }
            catch (Exception exception)
            {
                throw new SpreadBuilderException(string.Format(Resources.ErrorWritingWorkbookGlobals, exception.Message), exception);
            }
            try
            {
                this.RSwriteSheets(writer);
            }
            catch (Exception exception2)
            {
                throw new SpreadBuilderException(string.Format(Resources.ErrrorWritingSheetsCollection, exception2.Message), exception2);
            }
            password = this.workbook.Security.Password;
            if (this.fileFormat == FileFormat.Biff8)
            {
                if (!string.IsNullOrEmpty(password))
                {
                    Biff8Encryptor encryptor = new Biff8Encryptor(writer, password, encryptionSalt);
                    encryptor.EncryptionBiff8Stream();
                }
            }
        }

        /// <summary>
        /// Writes a 20-byte BOF record: ID 0x809, length 16, then version 0x600, the substream
        /// type, two fixed 16-bit values that are the same for every format, a zero dword and num2.
        /// Chart, macro sheet, VB module and workspace types are rejected, and any format other
        /// than Biff8 throws. The catch wraps every failure, these included, in an IOException.
        /// </summary>
        private static void MinimumWriteBofRecord(BinaryWriter writer, BofTypes bt, FileFormat fileFmt)
        {
            uint num2 = 0x600;
            try
            {
                if (bt == BofTypes.CHART)
                {
                    throw new NotImplementedException(string.Format(Resources.BofTypeNotSupported, bt.ToString()));
                }
                if (bt == BofTypes.MACROSHEET)
                {
                    throw new NotImplementedException(string.Format(Resources.BofTypeNotSupported, bt.ToString()));
                }
                if (bt == BofTypes.VBMODULE)
                {
                    throw new NotImplementedException(string.Format(Resources.BofTypeNotSupported, bt.ToString()));
                }
                if (bt == BofTypes.WORKSPACEFILE)
                {
                    throw new NotImplementedException(string.Format(Resources.BofTypeNotSupported, bt.ToString()));
                }
                ushort paraNum = 0x809;
                ushort value = 0x10;
                writer.Write(paraNum);
                writer.Write(value);
                if (fileFmt == FileFormat.Biff8)
                {
                    writer.Write((ushort) 0x600);
                }
                else
                {
                    throw new VersionNotImplementedException(string.Format(Resources.BeginningOfFileNotSupported, fileFmt.ToString()));
                }
                ushort num5 = (ushort) bt;
                writer.Write(num5);
                if (fileFmt == FileFormat.Biff8)
                {
                    num5 = 0x10d3;
                }
                else
                {
                    num5 = 0x10d3;
                }
                writer.Write(num5);
                if (fileFmt == FileFormat.Biff8)
                {
                    num5 = 0x7cd;
                }
                else
                {
                    num5 = 0x7cd;
                }
                writer.Write(num5);
                uint num6 = 0;
                writer.Write(num6);
                writer.Write(num2);
            }
            catch (Exception exception)
            {
                throw new IOException(Resources.UnexpectedErrorBofRecord, exception);
            }
        }

        /// <summary>
        /// Writes a complete record with an empty body in four bytes: a 16-bit ID and a zero 16-bit
        /// length.
        /// </summary>
        private static void MinimumWriteEOFRecord(BinaryWriter writer)
        {
            byte[] buffer2 = new byte[] { 10, 0, 0, 0 };
            writer.Write(buffer2);
        }

        /// <summary>
        /// Writes the globals substream in a fixed record order, with each record wrapped so that a
        /// failure names the record that failed. The bound-sheet records must precede
        /// RSwriteSheets, which patches their offsets, and the shared string table comes after
        /// them.
        /// </summary>
        private void RSwriteBiff8Workbook(BinaryWriter writer, out byte[] data)
        {
            // Stored on the workbook because RSwriteBiff8RowBlocks makes every index entry
            // relative to this position.
            this.workbook.WorkBookGlobalsBOFOffset = writer.Seek(0, SeekOrigin.Current);
            try
            {
                MinimumWriteBofRecord(writer, BofTypes.WORKBOOKGLOBALS, this.fileFormat);
            }
            catch (Exception exception)
            {
                throw new SpreadBuilderException(string.Format(Resources.ErrorWorkbookGlobalsBof, exception.Message), exception);
            }
            try
            {
                this.RSwriteFilePass(writer, this.workbook.Security.Password, out data);
            }
            catch (Exception exception2)
            {
                throw new SpreadBuilderException(string.Format(Resources.ErrorWorkbookFilePass, exception2.Message), exception2);
            }
            try
            {
                this.RSwriteAuthorRecord(writer, this.workbook.Author);
            }
            catch (Exception exception3)
            {
                throw new SpreadBuilderException(string.Format(Resources.ErrorWorkbookGlobalsAccessRecord, exception3.Message), exception3);
            }
            try
            {
                this.RSwriteFileSharingRecord(writer, this.workbook.Security.WritePassword, this.workbook.Security.ReadOnlyRecommended, this.workbook.Security.ProtectedBy);
            }
            catch (Exception exception4)
            {
                throw new SpreadBuilderException(string.Format(Resources.ErrorWorkbookFileSharing, exception4.Message), exception4);
            }
            try
            {
                this.RSwriteCodePage(writer);
            }
            catch (Exception exception5)
            {
                throw new SpreadBuilderException(string.Format(Resources.ErrorWorkbookGlobalsCodePage, exception5.Message), exception5);
            }
            try
            {
                RSwriteDoubleStreamFile(writer, this.workbook.WriteDoubleStreamFileRec);
            }
            catch (Exception exception6)
            {
                throw new SpreadBuilderException(string.Format(Resources.ErrorWorkbookGlobalsDsf, exception6.Message), exception6);
            }
            try
            {
                RSwriteTabIds(writer, this.workbook.Sheets.Count);
            }
            catch (Exception exception7)
            {
                throw new SpreadBuilderException(string.Format(Resources.ErrorWorkbookGlobalsTabId, exception7.Message), exception7);
            }
            try
            {
                this.RSwriteProtectWindows(writer, this.workbook.ProtectWorkbookWindows);
            }
            catch (Exception exception8)
            {
                throw new SpreadBuilderException(string.Format(Resources.ErrorWorkbookGlobalWindowProtect, exception8.Message), exception8);
            }
            try
            {
                this.RSwriteProtectStructure(writer, this.workbook.ProtectWorkBookStructure);
            }
            catch (Exception exception9)
            {
                throw new SpreadBuilderException(string.Format(Resources.ErrorWorkbookGlobalProtect, exception9.Message), exception9);
            }
            // The password record is written only when window or structure protection is on, and
            // RSwritePassword still skips it when the password is empty.
            if (this.workbook.ProtectWorkbookWindows || this.workbook.ProtectWorkBookStructure)
            {
                try
                {
                    this.RSwritePassword(writer, this.workbook.ProtectWorkbookPassword);
                }
                catch (Exception exception10)
                {
                    throw new SpreadBuilderException(string.Format(Resources.ErrorWorkbookGlobalPassword, exception10.Message), exception10);
                }
            }
            try
            {
                this.RSwriteWindow1(writer, this.workbook.Sheets);
            }
            catch (Exception exception11)
            {
                throw new SpreadBuilderException(string.Format(Resources.ErrorWorkbookGlobalWindow1, exception11.Message), exception11);
            }
            try
            {
                this.RSwriteBiff8FontTable(writer, this.workbook.m_fonts);
            }
            catch (Exception exception12)
            {
                throw new SpreadBuilderException(string.Format(Resources.ErrorWorkbookGlobalFontRecords, exception12.Message), exception12);
            }
            try
            {
                this.RSwriteBiff8FormatTable(writer, this.workbook.m_formats);
            }
            catch (Exception exception13)
            {
                throw new SpreadBuilderException(string.Format(Resources.ErrorWorkbookGlobalFormat, exception13.Message), exception13);
            }
            try
            {
                this.RSwriteExtendedFormatCellStyleTable(writer, this.workbook.XFRecords);
            }
            catch (Exception exception14)
            {
                throw new SpreadBuilderException(string.Format(Resources.ErrorWorkbookGlobalXf, exception14.Message), exception14);
            }
            try
            {
                this.RSwriteStyles(writer, this.workbook.GetBuiltInStyles());
            }
            catch (Exception exception15)
            {
                throw new SpreadBuilderException(string.Format(Resources.ErrorWorkbookGlobalsStyle, exception15.Message), exception15);
            }
            try
            {
                this.RSwritePalette(writer, this.workbook.m_paletteColors);
            }
            catch (Exception exception16)
            {
                throw new SpreadBuilderException(string.Format(Resources.ErrorWorkbookGlobalsStyle, exception16.Message), exception16);
            }
            try
            {
                this.RSwriteBoundSheets(writer);
            }
            catch (Exception exception17)
            {
                throw new SpreadBuilderException(string.Format(Resources.ErrorWorkbookGlobalBoundSheet, exception17.Message), exception17);
            }
            try
            {
                this.RSwriteSharedStringTable(writer, this.workbook.SharedStrings);
            }
            catch (Exception exception18)
            {
                throw new SpreadBuilderException(Resources.ErrorWritingSharedStringTable, exception18);
            }
            if (this.fileFormat == FileFormat.Biff8)
            {
                // RSwriteBiff8MSODrawingGroup fills mapCRC, and sheets later look up blip
                // positions in it. Clearing it first rebuilds it from scratch for each export. The
                // drawing group is written only when GetSheetslinemetaCount is non-zero.
                this.workbook.mapCRC.Clear();
                if (this.workbook.GetSheetslinemetaCount() != 0)
                {
                    this.RSwriteBiff8MSODrawingGroup(writer);
                }
            }
            try
            {
                MinimumWriteEOFRecord(writer);
            }
            catch (Exception exception19)
            {
                throw new SpreadBuilderException(string.Format(Resources.ErrorWorkbookGlobalEof, exception19.Message), exception19);
            }
        }

        /// <summary>
        /// Nothing is written for a null or empty password, even when protection is on. The
        /// password is stored only as the verifier from CreatePasswordVerifier1, never as text.
        /// </summary>
        private void RSwritePassword(BinaryWriter writer, string password)
        {
            if (string.IsNullOrEmpty(password))
            {
                return;
            }
            writer.Write((ushort) 0x13);
            writer.Write((ushort) 2);
            writer.Write(PasswordVerifier.CreatePasswordVerifier1(password));
        }

        /// <summary>
        /// Writes nothing when the workbook has no sheets. Each record has a 4-byte stream-offset
        /// placeholder, 2 option bytes, a 1-byte character count, a flag byte of 1 for UTF-16, and
        /// the name. The length is 8 plus the name bytes, so "Sheet1" (12 bytes) gives 20.
        /// </summary>
        private void RSwriteBoundSheets(BinaryWriter writer)
        {
            if (this.workbook.Sheets.Count > 0)
            {
                ushort recordId = 0x85;
                ushort length = 0;
                string name = "";
                int offset = 0;
                foreach (DDSheet sheet in this.workbook.Sheets)
                {
                    name = sheet.Name;
                    // The character count is written as a single byte, so the name is cut to 255
                    // characters.
                    if (name.Length > 0xff)
                    {
                        name = name.Substring(0, 0xff);
                    }
                    byte[] nameBytes = Encoding.Unicode.GetBytes(name);
                    length = (ushort) (8 + nameBytes.Length);
                    writer.Write(recordId);
                    writer.Write(length);
                    // Records the position of the offset field itself, not the record start, so
                    // the later patch in RSwriteSheets overwrites only these four bytes.
                    offset = (int) writer.BaseStream.Seek(0L, SeekOrigin.Current);
                    sheet.BoundSheetOffset = offset;
                    writer.Write((uint) 0);
                    ushort options = 0;
                    writer.Write(options);
                    writer.Write((byte) name.Length);
                    byte unicodeFlag = 1;
                    writer.Write(unicodeFlag);
                    writer.Write(nameBytes);
                }
            }
        }

        /// <summary>
        /// Reads selectedIndexes[0], so the list must hold at least one entry. The first selected
        /// sheet becomes both the active sheet and the first visible tab, and the number of
        /// selected tabs is the list's count. Window position, size, options and tab ratio are
        /// fixed. The payload is 18 bytes of nine 16-bit fields.
        /// </summary>
        private void RSwriteWindow1(BinaryWriter writer, DDSheets sheets)
        {
            IList<int> selectedIndexes = sheets.GetAndInitSelectedIndexes();
            short selectedCount = (short) selectedIndexes.Count;
            short firstSelected = (short) selectedIndexes[0];
            ushort recordId = 0x3d;
            ushort length = 0x12;
            ushort horizontalPosition = 0;
            ushort verticalPosition = 0;
            ushort windowWidth = 0x2c4c;
            ushort windowHeight = 0x1c89;
            ushort options = 0x38;
            ushort activeSheet = (ushort) firstSelected;
            ushort firstVisibleTab = (ushort) firstSelected;
            ushort selectedTabCount = (ushort) selectedCount;
            ushort tabRatio = 0x14e;
            writer.Write(recordId);
            writer.Write(length);
            writer.Write(horizontalPosition);
            writer.Write(verticalPosition);
            writer.Write(windowWidth);
            writer.Write(windowHeight);
            writer.Write(options);
            writer.Write(activeSheet);
            writer.Write(firstVisibleTab);
            writer.Write(selectedTabCount);
            writer.Write(tabRatio);
        }

        /// <summary>
        /// Writes nothing when the structure is not locked, so whenever the record is written its
        /// flag is 1.
        /// </summary>
        private void RSwriteProtectStructure(BinaryWriter writer, bool locked)
        {
            if (locked)
            {
                ushort recordType = 0x12;
                ushort recordLength = 2;
                ushort flag = 0;
                if (locked)
                {
                    flag = 1;
                }
                writer.Write(recordType);
                writer.Write(recordLength);
                writer.Write(flag);
            }
        }

        /// <summary>
        /// Unlike structure protection, this record is written on every export, with a flag of 1 or
        /// 0.
        /// </summary>
        private void RSwriteProtectWindows(BinaryWriter writer, bool locked)
        {
            ushort recordType = 0x19;
            ushort recordLength = 2;
            ushort flag = 0;
            if (locked)
            {
                flag = 1;
            }
            else
            {
                flag = 0;
            }
            writer.Write(recordType);
            writer.Write(recordLength);
            writer.Write(flag);
        }

        /// <summary>
        /// Written only for more than one sheet. The length is 2 bytes per sheet, and the IDs are 0
        /// to n-1 in sheet order: 3 sheets give length 6 and values 0, 1, 2.
        /// </summary>
        private void RSwriteTabIds(BinaryWriter writer, int nSheets)
        {
            if (nSheets > 1)
            {
                ushort recordType = 0x13d;
                ushort recordLength = (ushort) (2 * nSheets);
                writer.Write(recordType);
                writer.Write(recordLength);
                for (ushort i = 0; i < nSheets; i = (ushort) (i + 1))
                {
                    writer.Write(i);
                }
            }
        }

        /// <summary>
        /// Written only when WriteDoubleStreamFileRec is true, and its flag is then 0.
        /// </summary>
        private void RSwriteDoubleStreamFile(BinaryWriter writer, bool fixedValue)
        {
            if (fixedValue)
            {
                ushort recordType = 0x161;
                ushort recordLength = 2;
                ushort flag = 0;
                writer.Write(recordType);
                writer.Write(recordLength);
                writer.Write(flag);
            }
        }

        /// <summary>
        /// The code page comes from the current thread culture, so the same workbook exported under
        /// different system cultures can carry different code pages.
        /// </summary>
        private void RSwriteCodePage(BinaryWriter writer)
        {
            ushort recordType = 0x42;
            ushort recordLength = 2;
            writer.Write(recordType);
            writer.Write(recordLength);
            ushort value = (ushort) CultureInfo.CurrentCulture.TextInfo.ANSICodePage;
            writer.Write(value);
        }

        /// <summary>
        /// Biff8 only. It is skipped when read-only is not recommended and no write password is
        /// set. The name falls back to DEFAULT_PROTECTEDBY and is capped at 109 (0x6d) characters.
        /// The length is 4 + 2n + 3 bytes (flag, verifier, count, UTF-16 flag byte, then the name),
        /// so a 5-character name gives 17.
        /// </summary>
        private void RSwriteFileSharingRecord(BinaryWriter writer, string writeProtectPassword, bool shareRecommended, string sharingSign)
        {
            if (this.fileFormat == FileFormat.Biff8)
            {
                if (!shareRecommended)
                {
                    if (string.IsNullOrEmpty(writeProtectPassword))
                    {
                        return;
                    }
                }
                ushort recordType = 0x5b;
                string str = string.IsNullOrEmpty(sharingSign) ? SheetConversions.DEFAULT_PROTECTEDBY : sharingSign;
                // Computed with Math.Min before the string is cut at 521, so the count written
                // matches the characters actually emitted.
                ushort nameLength = (ushort) Math.Min(0x6d, str.Length);
                ushort recordLength = (ushort) ((4 + (nameLength * 2)) + 3);
                writer.Write(recordType);
                writer.Write(recordLength);
                writer.Write((ushort) (shareRecommended ? 1 : 0));
                // A verifier of 0 is written when there is no write password but the record is
                // present because read-only is recommended.
                ushort passwordVerifier = string.IsNullOrEmpty(writeProtectPassword) ? ((ushort) 0) : PasswordVerifier.CreatePasswordVerifier1(writeProtectPassword);
                writer.Write(passwordVerifier);
                writer.Write(nameLength);
                writer.Write((byte) 1);
                if (str.Length > 0x6d)
                {
                    str = str.Substring(0, 0x6d);
                }
                byte[] buffer = Encoding.Unicode.GetBytes(str);
                writer.Write(buffer);
            }
        }

        /// <summary>
        /// The author text is padded with spaces to 54 characters, or cut to 54, so that the record
        /// holds exactly 0x70 bytes.
        /// </summary>
        private void RSwriteAuthorRecord(BinaryWriter writer, string author)
        {
            // A null or empty author is replaced with DEFAULT_AUTHOR. For non-Biff8 formats
            // nothing is written.
            author = string.IsNullOrEmpty(author) ? SheetConversions.DEFAULT_AUTHOR : author;
            if (this.fileFormat == FileFormat.Biff8)
            {
                try
                {
                    ushort recordType = 0x5c;
                    ushort recordLength = 0x70;
                    // The string is written in UTF-16, so its character count must stay within the
                    // record: 54 characters take 3 + 108 bytes, and one space byte makes 0x70.
                    StringBuilder builder = new StringBuilder(author, 0x70);
                    if (builder.Length > 54)
                    {
                        builder.Length = 54;
                    }
                    builder.Append(' ', 54 - builder.Length);
                    writer.Write(recordType);
                    writer.Write(recordLength);
                    writer.Write(UnicodeStringWriter.GetStringBytes(builder.ToString()));
                    writer.Write((byte) 0x20);
                }
                catch (Exception exception)
                {
                    // Any failure while building or writing the record surfaces as an IOException
                    // carrying the original as inner exception.
                    throw new IOException(Resources.ErrorWriteAccess, exception);
                }
            }
        }

        /// <summary>
        /// Writes a record only for Biff8 with a non-empty password; otherwise the salt stays null
        /// and the caller skips encryption. The declared 54-byte payload is three 16-bit values of
        /// 1, a fresh random 16-byte salt, and the two buffers from GenerateVerifier, which must
        /// together be 32 bytes for the length to hold. The salt is returned so that Biff8Encryptor
        /// uses the same one.
        /// </summary>
        private void RSwriteFilePass(BinaryWriter writer, string password, out byte[] encryptionSalt)
        {
            encryptionSalt = null;
            if ((this.fileFormat == FileFormat.Biff8) && !string.IsNullOrEmpty(password))
            {
                ushort num = 0x2f;
                ushort num2 = 0x36;
                writer.Write(num);
                writer.Write(num2);
                ushort num3 = 1;
                writer.Write(num3);
                ushort num4 = 1;
                ushort num5 = 1;
                writer.Write(num4);
                writer.Write(num5);
                encryptionSalt = PasswordEncryptor.GenerateRandomBytes(0x10);
                writer.Write(encryptionSalt);
                byte[] buffer;
                byte[] buffer2;
                // The RC4 key for the verifier is derived from the salt and password with block
                // number 0.
                EncryptionHelper.GenerateVerifier(EncryptionHelper.GetRC4Key(encryptionSalt, password, 0), out buffer, out buffer2);
                writer.Write(buffer);
                writer.Write(buffer2);
            }
        }

        /// <summary>
        /// Writes the shared string table as one record followed by as many continuation records as
        /// needed. Each record body is built in `output` and flushed when nearly full. Each string
        /// gets a 2-byte character count, a flag byte of 1 for UTF-16, and its UTF-16 bytes. A
        /// string split across records restarts with a single flag byte and no count.
        /// </summary>
        private void write_cStrA_to(BinaryWriter bw, SharedStringTable2 strTbl)
        {
            byte[] bytes = null;
            bool done = false;
            bool isFirstRecord = true;
            MemoryStream output = new MemoryStream(0x2023);
            int offset = 0;
            // Body limit of 8215 bytes for the first record, which also carries 8 bytes of counts.
            // Later records are allowed 8223, so no record payload exceeds 8223 bytes.
            int limit = 0x2017;
            string current = null;
            short length = 0;
            StringEnumerator si = strTbl.Values.GetEnumerator();
            if (si.MoveNext())
            {
                current = si.Current;
                length = (short) current.Length;
                bytes = Encoding.Unicode.GetBytes(current);
                offset = 0;
            }
            // Each pass writes as much of the current string as fits, moves to the next string
            // once the current one is finished, and flushes when the body is nearly full or the
            // strings run out.
            while (!done)
            {
                if ((bytes != null) && (offset < bytes.Length))
                {
                    if (offset == 0)
                    {
                        output.WriteByte((byte) length);
                        output.WriteByte((byte) (length >> 8));
                        output.WriteByte(1);
                    }
                    else
                    {
                        output.WriteByte(1);
                    }
                    // The count is limited by the bytes left in the string and the room left in
                    // the body, then rounded down to even so a UTF-16 code unit is never split.
                    // Example: a 10-character string (20 bytes) starting at position 8200 gets its
                    // 3-byte header, 12 bytes fit (reaching 8215), the record is flushed, and the
                    // other 8 bytes open the next continuation after one flag byte.
                    int count = (int) Math.Min((long) (bytes.Length - offset), (long) (limit - output.Position));
                    if ((count > 0) && ((count % 2) != 0))
                    {
                        count--;
                    }
                    output.Write(bytes, offset, count);
                    offset += count;
                }
                // A string counts as finished when there is none (empty table) or when all its
                // bytes are out. The loop ends when the enumerator has no next value.
                bool stringDone = false;
                if (bytes == null)
                {
                    stringDone = true;
                }
                else if (offset == bytes.Length)
                {
                    stringDone = true;
                }
                if (stringDone)
                {
                    done = !si.MoveNext();
                    if (!done)
                    {
                        current = si.Current;
                        bytes = Encoding.Unicode.GetBytes(current);
                        offset = 0;
                        length = (short) current.Length;
                    }
                }
                // Flushing at limit - 5 leaves at least 6 bytes free whenever a new string starts,
                // so its 3-byte header is never separated from its first code unit.
                if ((output.Position >= (limit - 5)) || done)
                {
                    // The first flush writes the table header: ID 0xfc, length 8 plus the body,
                    // then Values.Count twice as 32-bit totals. It then raises the limit. An empty
                    // table still produces one record of length 8 with both counts 0.
                    if (isFirstRecord)
                    {
                        bw.Write((short) 0xfc);
                        bw.Write((short) (8L + output.Position));
                        bw.Write(strTbl.Values.Count);
                        bw.Write(strTbl.Values.Count);
                        limit = 0x201f;
                        isFirstRecord = false;
                    }
                    else
                    {
                        // Every later flush is a continuation record with ID 60 and just the body
                        // length.
                        bw.Write((short) 60);
                        bw.Write((short) output.Position);
                    }
                    // GetBuffer avoids a copy, and only the first Position bytes are valid.
                    // Resetting Position reuses the same buffer for the next record.
                    bw.Write(output.GetBuffer(), 0, (int) output.Position);
                    output.Position = 0L;
                }
            }
        }

        /// <summary>
        /// Writes a fixed 10-byte payload: the string count cast to 16 bits, the absolute stream
        /// position where the table began, and two fixed 16-bit values. No per-bucket entries
        /// follow.
        /// </summary>
        private void write_extsst(BinaryWriter bw, SharedStringTable2 strTbl, long sstOffset)
        {
            bw.Write((short) 0xff);
            bw.Write((short) 10);
            bw.Write((short) strTbl.Values.Count);
            bw.Write((int) sstOffset);
            bw.Write((short) 12);
            bw.Write((short) 0);
        }

        private void RSwriteSharedStringTable(BinaryWriter writer, SharedStringTable2 strTbl)
        {
            // Captured before the table is written so the offset points at its header.
            long sstOffset = writer.BaseStream.Seek(0L, SeekOrigin.Current);
            this.write_cStrA_to(writer, strTbl);
            this.write_extsst(writer, strTbl, sstOffset);
        }

        /// <summary>
        /// Writes one record per built-in style: ID 0x293 and length 4, followed by XF index, style
        /// number and level. The declared 4 bytes depend on the sizes of those BuiltInStyle fields.
        /// </summary>
        private void RSwriteStyles(BinaryWriter writer, IEnumerable styles)
        {
            foreach (BuiltInStyle recordFormatTable in styles)
            {
                writer.Write((ushort) 0x293);
                ushort num = 4;
                writer.Write(num);
                writer.Write(recordFormatTable.indexXF);
                writer.Write(recordFormatTable.builtInStyleNo);
                writer.Write(recordFormatTable.level);
            }
        }

        /// <summary>
        /// Writes the XF record with ID 0xe0 and declared length 20 for Biff8 (16 otherwise),
        /// followed by the nine fields as they stand on the XfRecord. The caller has already
        /// translated the color fields.
        /// </summary>
        private void RSwriteStyleXFTable(BinaryWriter writer, XfRecord xf)
        {
            writer.Write((ushort) 0xe0);
            if (this.fileFormat == FileFormat.Biff8)
            {
                writer.Write((ushort) 20);
            }
            else
            {
                writer.Write((ushort) 0x10);
            }
            writer.Write(xf.FontIndex);
            writer.Write(xf.FormatIndex);
            writer.Write(xf.TypeFlags);
            writer.Write(xf.AlignmentFlags);
            writer.Write(xf.AttributeFlags);
            writer.Write(xf.BorderStyles);
            writer.Write(xf.LeftRightBorderColors);
            writer.Write(xf.TopBottomBorderColors);
            writer.Write(xf.PatternColors);
        }

        /// <summary>
        /// Only WrittenRecords are emitted. Each color field is replaced by its palette index (8 +
        /// colorMap) just for the write and then restored, so the XfRecord objects keep their
        /// internal color codes and a second export translates from the same values.
        /// </summary>
        private void RSwriteExtendedFormatCellStyleTable(BinaryWriter bw, XfRecordCollection exf)
        {
            foreach (XfRecord fn in exf.WrittenRecords)
            {
                ushort leftBorderColor = fn.LeftBorderColor;
                ushort rightBorderColor = fn.RightBorderColor;
                ushort topBorderColor = fn.TopBorderColor;
                ushort bottomBorderColor = fn.BottomBorderColor;
                ushort patternForeColor = fn.PatternForeColor;
                ushort patternBackColor = fn.PatternBackColor;
                ushort diagonalBorderColor = fn.DiagonalBorderColor;
                fn.LeftBorderColor = (ushort) (8 + this.colorMap[fn.LeftBorderColor]);
                fn.RightBorderColor = (ushort) (8 + this.colorMap[fn.RightBorderColor]);
                fn.TopBorderColor = (ushort) (8 + this.colorMap[fn.TopBorderColor]);
                fn.BottomBorderColor = (ushort) (8 + this.colorMap[fn.BottomBorderColor]);
                fn.DiagonalBorderColor = (ushort) (8 + this.colorMap[fn.DiagonalBorderColor]);
                fn.PatternForeColor = (ushort) (8 + this.colorMap[fn.PatternForeColor]);
                fn.PatternBackColor = (ushort) (8 + this.colorMap[fn.PatternBackColor]);
                this.RSwriteStyleXFTable(bw, fn);
                fn.LeftBorderColor = leftBorderColor;
                fn.RightBorderColor = rightBorderColor;
                fn.TopBorderColor = topBorderColor;
                fn.BottomBorderColor = bottomBorderColor;
                fn.PatternForeColor = patternForeColor;
                fn.PatternBackColor = patternBackColor;
                fn.DiagonalBorderColor = diagonalBorderColor;
            }
        }

        /// <summary>
        /// Skips the first eight entries of the collection and writes one record per remaining
        /// format string. The payload is the 2-byte format ID, the character count as one byte plus
        /// a zero byte, a flag byte of 1, and the UTF-16 text. The length is text bytes + 5, so
        /// "0.00%" gives 15. Non-Biff8 formats throw.
        /// </summary>
        private void RSwriteBiff8FormatTable(BinaryWriter writer, FormatRecordCollection fmtTable)
        {
            int count = fmtTable.Count;
            if (this.fileFormat == FileFormat.Biff8)
            {
                for (int i = 8; i < count; i++)
                {
                    string s = fmtTable.FormatStrings[i];
                    ushort formatId = fmtTable.Ids[i];
                    writer.Write((ushort) 0x41e);
                    ushort recordLength = (ushort) Encoding.Unicode.GetByteCount(s);
                    recordLength = (ushort) (recordLength + 5);
                    writer.Write(recordLength);
                    writer.Write(formatId);
                    writer.Write((byte) s.Length);
                    writer.Write((byte) 0);
                    writer.Write((byte) 1);
                    writer.Write(Encoding.Unicode.GetBytes(s));
                }
                return;
            }
            throw new VersionNotImplementedException(Resources.FormatRecordDoNotSupportThisVersion);
        }

        /// <summary>
        /// The payload is sixteen bytes of fixed fields plus the UTF-16 face name, so "Arial" gives
        /// a length of 26. cch and the flag byte of 1 mark the name as UTF-16.
        /// </summary>
        private void RSwriteBiff8FontRecord(BinaryWriter writer, FontRecord rb)
        {
            writer.Write((ushort) 0x31);
            ushort num = 0;
            num = (ushort) (0x10 + Encoding.Unicode.GetByteCount(rb.rgch_FontName));
            writer.Write(num);
            writer.Write(rb.dyHeight);
            writer.Write(rb.grbit);
            writer.Write(rb.icv);
            writer.Write(rb.bls);
            writer.Write((ushort) rb.sss);
            writer.Write((byte) rb.uls);
            writer.Write(rb.bFamily);
            writer.Write(rb.bCharSet);
            writer.Write(rb.reserved);
            writer.Write(rb.cch);
            writer.Write((byte) 1);
            writer.Write(Encoding.Unicode.GetBytes(rb.rgch_FontName));
        }

        /// <summary>
        /// Color goes through the palette map unless it equals 0x7fff, which is passed on
        /// unchanged. Italic, strikeout, outline and shadow set grbit bits 0x02, 0x08, 0x10 and
        /// 0x20. Weight goes to bls, so boldness travels there rather than in grbit. The character
        /// count is the face name length cast to a byte.
        /// </summary>
        private void RSwriteBiff8Font(BinaryWriter writer, FontDefinition src)
        {
            FontRecord qr = new FontRecord();
            qr.bCharSet = (byte) src.lfCharSet;
            if (!src.colorIndex.Equals((ushort) 0x7fff))
            {
                qr.icv = (ushort) (8 + this.colorMap[src.colorIndex]);
            }
            else
            {
                qr.icv = src.colorIndex;
            }
            qr.dyHeight = src.lfHeight;
            qr.bFamily = 0;
            qr.grbit = 0;
            if (src.lfItalic)
            {
                qr.grbit |= 2;
            }
            if (src.lfStrikeOut)
            {
                qr.grbit |= 8;
            }
            if (src.bOutline)
            {
                qr.grbit |= 0x10;
            }
            if (src.bShadow)
            {
                qr.grbit |= 0x20;
            }
            qr.cch = (byte) src.lfFaceName.Length;
            qr.sss = (GrapeCity.SpreadBuilder.Style.BiffFont_ScriptStyles) src.superSubscript;
            qr.uls = (GrapeCity.SpreadBuilder.Style.BiffFont_UnderlineStyles) src.underlineStyle;
            qr.rgch_FontName = src.lfFaceName;
            qr.bls = src.lfWeight;
            qr.reserved = 0;
            this.RSwriteBiff8FontRecord(writer, qr);
        }

        /// <summary>
        /// Every entry is written in list order except the one at position 4, which never produces
        /// a record.
        /// </summary>
        private void RSwriteBiff8FontTable(BinaryWriter writer, FontTable bft)
        {
            List<FontDefinition> lfs = bft.Fonts;
            for (int i = 0; i < lfs.Count; i++)
            {
                if (4 != i)
                {
                    this.RSwriteBiff8Font(writer, lfs[i]);
                }
            }
        }

        /// <summary>
        /// An empty list writes nothing. The length is 2 + 4 per color, so 56 colors give 226. Each
        /// color is written as red, green and blue bytes plus a zero byte.
        /// </summary>
        private void RSwritePalette(BinaryWriter writer, IList<PaletteColor> colorList)
        {
            ushort count = (ushort) colorList.Count;
            if (count != 0)
            {
                ushort length = (ushort) (2 + (4 * count));
                writer.Write((ushort) 0x92);
                writer.Write(length);
                writer.Write(count);
                for (int i = 0; i < count; i++)
                {
                    PaletteColor color = colorList[i];
                    writer.Write(ColorChannels.GetRValue(color));
                    writer.Write(ColorChannels.GetGValue(color));
                    writer.Write(ColorChannels.GetBValue(color));
                    writer.Write((byte) 0);
                }
            }
        }

        /// <summary>
        /// Writes every sheet substream, then patches each bound-sheet placeholder with its sheet's
        /// BOF position and seeks back to the end so later writes append. It depends on
        /// RSwriteBoundSheets having set BoundSheetOffset. Seek positions are passed as int.
        /// </summary>
        private void RSwriteSheets(BinaryWriter writer)
        {
            long position;
            foreach (DDSheet sheet in this.workbook.Sheets)
            {
                this.RSwriteBiff8Sheet(writer, sheet);
            }
            position = writer.Seek(0, SeekOrigin.Current);
            foreach (DDSheet sheet2 in this.workbook.Sheets)
            {
                writer.Seek(sheet2.BoundSheetOffset, SeekOrigin.Begin);
                writer.Write(sheet2.SheetOffset);
            }
            writer.Seek((int) position, SeekOrigin.Begin);
        }

        /// <summary>
        /// A sheet substream is written in this order: BOF, index, page breaks, calculation flags,
        /// page setup, column info, dimensions with rows and cells, line objects, drawing records,
        /// window settings, hyperlinks, merged cells, EOF. SheetOffset holds the BOF position for
        /// RSwriteSheets to patch in.
        /// </summary>
        private void RSwriteBiff8Sheet(BinaryWriter writer, DDSheet curSheet)
        {
            curSheet.SheetOffset = (uint) writer.Seek(0, SeekOrigin.Current);
            MinimumWriteBofRecord(writer, BofTypes.WORKSHEET, this.fileFormat);
            try
            {
                this.RSwriteBiff8IndexRecord(writer, curSheet);
            }
            catch (Exception exception)
            {
                throw new SpreadBuilderException(string.Format(Resources.SheetIndexError, curSheet.Name), exception);
            }
            try
            {
                this.RSwritePageBreaks(writer, curSheet.PageBreaksHorizontal, BiffRecordID.HorizontalPageBreaks);
                this.RSwritePageBreaks(writer, curSheet.PageBreaksVertical, BiffRecordID.VerticalPageBreaks);
            }
            catch (Exception exception2)
            {
                throw new SpreadBuilderException(string.Format(Resources.SheetPageBreakError, curSheet.Name), exception2);
            }
            this.RSwriteBiff8Calculation(writer, curSheet);
            this.RSwriteBiff8PageSetup(writer, curSheet.PageSetup);
            try
            {
                this.RSwriteBiff8ColInfoList(writer, curSheet.ColInfos);
            }
            catch (Exception exception3)
            {
                throw new SpreadBuilderException(string.Format(Resources.SheetColInfoError, curSheet.Name), exception3);
            }
            this.RSwriteBiff8RowBlocks(writer, curSheet);
            this.RSwriteSheetlinemeta(writer, curSheet.m_linelist, curSheet);
            if (this.fileFormat == FileFormat.Biff8)
            {
                // RSwriteBiff8MSODrawingAtLast writes the containers together with shape 0. The
                // loop then writes shapes 1 to num-1, images first and then lines, since an index
                // at or past the image count selects a line.
                int num = curSheet.CountMSOObj();
                if (num != 0)
                {
                    try
                    {
                        this.RSwriteBiff8MSODrawingAtLast(writer, curSheet);
                    }
                    catch (Exception exception4)
                    {
                        throw new SpreadBuilderException(string.Format(Resources.SheetDrawingLineError, curSheet.Name), exception4);
                    }
                    for (int i = 1; i < num; i++)
                    {
                        this.RSwriteBiff8Obj(writer, curSheet, i);
                    }
                }
            }
            // The window record has ID 0x23e and 18 bytes: options, top row, left column, header
            // color, two scale values and a reserved dword.
            writer.Write((ushort) 0x23e);
            writer.Write((ushort) 0x12);
            WindowRecord pWnd2 = curSheet.Window2;
            if (curSheet.DisplayGridLines)
            {
                pWnd2.options |= Window2Flags.DisplayGrid;
            }
            else
            {
                // The mask names every flag except DisplayGrid, so only that bit is cleared. The
                // result is stored back on the sheet so its Window2 matches what was written.
                pWnd2.options &= 
                    Window2Flags.DisplayFormula | 
                    Window2Flags.DisplayRowColHeaders | 
                    Window2Flags.FreezePanes | 
                    Window2Flags.DisplayZeroValues | 
                    Window2Flags.DefaultHeader | 
                    Window2Flags.IsArabic | 
                    Window2Flags.DisplayOutline | 
                    Window2Flags.ForzenNoSplits | 
                    Window2Flags.IsSelected | 
                    Window2Flags.IsPaged | 
                    Window2Flags.Reserved;
            }
            curSheet.Window2 = pWnd2;
            writer.Write((ushort) pWnd2.options);
            writer.Write(pWnd2.rwTop);
            writer.Write(pWnd2.colLeft);
            writer.Write((uint) pWnd2.rgbHdr);
            writer.Write(pWnd2.wScaleSLV);
            writer.Write(pWnd2.wScaleNormal);
            writer.Write((uint) pWnd2.reserved);
            this.RSwriteBiff8Hyperlinks(writer, curSheet);
            if ((curSheet.FixedMergedCells != null) && (curSheet.FixedMergedCells.Count > 0))
            {
                this.RSwriteFixedMergeCellsGroup(writer, curSheet.FixedMergedCells);
            }
            MinimumWriteEOFRecord(writer);
        }

        /// <summary>
        /// Splits the list into records of at most 1024 areas. Each record has a 2-byte count plus
        /// 8 bytes per area, so 2500 areas give records of 1024, 1024 and 452, the first with
        /// length 8194. An empty list writes nothing.
        /// </summary>
        private void RSwriteFixedMergeCellsGroup(BinaryWriter writer, IList<MergeArea> mergedCellsList)
        {
            int num = mergedCellsList.Count;
            int i = 0;
            while (i < num)
            {
                int k = Math.Min(num - i, 0x400);
                writer.Write((ushort) 0xe5);
                writer.Write((ushort) (2 + (k * 8)));
                writer.Write((ushort) k);
                for (int j = i; j < (i + k); j++)
                {
                    this.RSwriteBiff8RefU(writer, mergedCellsList[j]);
                }
                i += k;
            }
        }

        /// <summary>
        /// Writes the row range and then the column range, in the sizes of MergeArea's fields.
        /// </summary>
        private void RSwriteBiff8RefU(BinaryWriter writer, MergeArea refU)
        {
            writer.Write(refU.RowFrom);
            writer.Write(refU.RowTo);
            writer.Write(refU.ColumnFrom);
            writer.Write(refU.ColumnTo);
        }

        private void RSwriteBiff8Hyperlinks(BinaryWriter writer, DDSheet pSheet)
        {
            int next;
            int count = pSheet.m_hyperlinkStrings.Count;
            for (int i = 0; i < count; i = next)
            {
                string str = pSheet.m_hyperlinkStrings[i];
                int monikerLength = ((Encoding.Unicode.GetByteCount(str) + excel_hyperlink_serialGUID.Length) + excel_hyperlink_serialVersion.Length) + excel_hyperlink_uriFlags.Length;
                monikerLength += 2;
                writer.Write((ushort) 440);
                writer.Write((ushort) (HYPERLINK_DATALEN + monikerLength));
                writer.Write((ushort) pSheet.m_hyperlinkrow[i]);
                writer.Write((ushort) pSheet.m_hyperlinkrow[i]);
                writer.Write((ushort) pSheet.m_hyperlinkcol[i]);
                writer.Write((ushort) pSheet.m_hyperlinkcol[i]);
                writer.Write(Excel_Hyperlink_Magic);
                writer.Write((uint) monikerLength);
                writer.Write(Encoding.Unicode.GetBytes(str));
                writer.Write((ushort) 0);
                writer.Write(excel_hyperlink_serialGUID);
                writer.Write(excel_hyperlink_serialVersion);
                writer.Write(excel_hyperlink_uriFlags);
                next = i + 1;
            }
        }

        /// <summary>
        /// Turns inclusive bounds into exclusive last row and column: rows 0–9 and columns 0–3
        /// become 0, 10, 0, 4.
        /// </summary>
        private DimensionsRecord RSswap_cellmark_from_RangeLXYXY(CellBounds d)
        {
            DimensionsRecord cm = new DimensionsRecord();
            cm.firstRow = (uint) d.FirstRow;
            cm.lastRow = (uint) (d.LastRow + 1);
            cm.firstColumn = (ushort) d.FirstColumn;
            cm.lastColumn = (ushort) (d.LastColumn + 1);
            cm.reserved = 0;
            return cm;
        }

        /// <summary>
        /// Writes the dimensions, then each row followed at once by its cells. After every 32 rows,
        /// and after a final partial group, it writes a block marker whose position is collected in
        /// `list`. If the sheet has an index record, the placeholders are overwritten with those
        /// positions minus WorkBookGlobalsBOFOffset. For 70 rows, markers follow rows 32, 64 and
        /// 70, giving 3 entries to match ceil(70/32) placeholders.
        /// </summary>
        private void RSwriteBiff8RowBlocks(BinaryWriter writer, DDSheet curSheet)
        {
            this.RSwriteBiff8CellDimension(writer, this.RSswap_cellmark_from_RangeLXYXY(curSheet.GetDimensions()));
            List<uint> list = new List<uint>();
            ushort[] rowSizes = new ushort[0x20];
            writer.Seek(0, SeekOrigin.Current);
            int rowsInBlock = 0;
            long position;
            foreach (SheetRow block in curSheet.BiffRows)
            {
                rowsInBlock++;
                this.RSwriteBiff8RowBlock(writer, block);
                // Every row is counted as 20 bytes, the size of its own record (4 header plus 16
                // body), not including its cells.
                rowSizes[rowsInBlock - 1] = 20;
                if (0x20 == rowsInBlock)
                {
                    this.RSwriteBiff8CellRowBlocksAtomically(writer, list, rowSizes, rowsInBlock);
                    rowsInBlock = 0;
                }
            }
            if (rowsInBlock > 0)
            {
                this.RSwriteBiff8CellRowBlocksAtomically(writer, list, rowSizes, rowsInBlock);
            }
            position = writer.Seek(0, SeekOrigin.Current);
            if (curSheet.BWriteanIndexRecord)
            {
                writer.Seek((int) curSheet.IndexRecordOffset, SeekOrigin.Begin);
                if (curSheet.BiffRows.Count != 0)
                {
                    for (int i = 0; i < list.Count; i++)
                    {
                        uint relativeOffset = 0;
                        uint globalsOffset = 0;
                        uint dbCellOffset = list[i];
                        globalsOffset = (uint) this.workbook.WorkBookGlobalsBOFOffset;
                        relativeOffset = dbCellOffset - globalsOffset;
                        writer.Write(relativeOffset);
                    }
                }
            }
            writer.Seek((int) position, SeekOrigin.Begin);
        }

        /// <summary>
        /// The row payload is 16 bytes: row number, first column, last column + 1, height, two zero
        /// words, rowFlags, dirtyState and the mapped XF index. The row's cell records follow it
        /// directly.
        /// </summary>
        private void RSwriteBiff8RowBlock(BinaryWriter writer, SheetRow block)
        {
            ushort num = this.xfIndexMap[block.xfIndex];
            writer.Write((ushort) 520);
            writer.Write((ushort) 0x10);
            writer.Write((ushort) block.RowNumber);
            writer.Write((ushort) block.BiffCells.FirstColumn());
            writer.Write((ushort) (block.BiffCells.LastColumn() + 1));
            writer.Write((ushort) block.height);
            writer.Write((ushort) 0);
            writer.Write((ushort) 0);
            writer.Write(block.rowFlags);
            writer.Write(block.dirtyState);
            writer.Write(num);
            this.write_cells_within_a_block(writer, block.BiffCells, block.RowNumber);
        }

        /// <summary>
        /// Records the marker's position in pos for the later index patch. The length is 4 + 2 per
        /// row. The first field is the sum of the row sizes, then each size follows, so 32 rows
        /// give length 68 and a first field of 640.
        /// </summary>
        private void RSwriteBiff8CellRowBlocksAtomically(BinaryWriter writer, ICollection<uint> pos, ushort[] DBcellArr, int DBcellCount)
        {
            long position = 0L;
            position = writer.Seek(0, SeekOrigin.Current);
            pos.Add((uint) position);
            int rowsSize = 0;
            for (int i = 0; i < DBcellCount; i++)
            {
                rowsSize += DBcellArr[i];
            }
            writer.Write((ushort) 0xd7);
            ushort recordLength = (ushort) (4 + (2 * DBcellCount));
            writer.Write(recordLength);
            writer.Write((uint) rowsSize);
            int index = 0;
            while (index < DBcellCount)
            {
                writer.Write(DBcellArr[index]);
                index++;
            }
        }

        private void write_cells_within_a_block(BinaryWriter writer, CellCollection cell_within_block, int rownum)
        {
            foreach (BiffCellBase gp in cell_within_block)
            {
                this.write_cell_to(writer, gp, rownum);
            }
        }

        /// <summary>
        /// Dispatches on CellValueType; any other type throws. The returned payload length is
        /// ignored by write_cells_within_a_block.
        /// </summary>
        private ushort write_cell_to(BinaryWriter bw, BiffCellBase c, int rownum)
        {
            switch (c.CellValueType)
            {
                case CellValueTypes.Blank:
                    return this.write_blank_cell_to(bw, c as BiffBlankCell, rownum);

                case CellValueTypes.Error:
                    return this.write_error_cell_to(bw, c as BiffBoolErrCell, rownum);

                case CellValueTypes.SharedString:
                    return this.write_str_cell_to(bw, c as BiffLabelCell, rownum);

                case CellValueTypes.Boolean:
                    return this.write_bool_cell_to(bw, c as BiffBoolCell, rownum);

                case CellValueTypes.Number:
                    return this.write_number_cell_to(bw, c as BiffNumberCell, rownum);
            }
            throw new Exception("Cannot export unsupported cell.");
        }

        /// <summary>
        /// The payload is 10 bytes: row, column, mapped XF and a 32-bit index. MapCodeToIndex turns
        /// the cell's string code into its position in the written table. Non-Biff8 formats throw.
        /// </summary>
        private ushort write_str_cell_to(BinaryWriter bw, BiffLabelCell cStr, int rownum)
        {
            if (this.fileFormat == FileFormat.Biff8)
            {
                bw.Write((ushort) 0xfd);
                ushort recordLength = 10;
                bw.Write(recordLength);
                bw.Write((ushort) rownum);
                bw.Write((ushort) cStr.Column);
                ushort xfindex = this.xfIndexMap[cStr.XFIndex];
                bw.Write(xfindex);
                int stringIndex = this.workbook.SharedStrings.MapCodeToIndex(cStr.SharedStringIndex);
                bw.Write(stringIndex);
                return recordLength;
            }
            throw new VersionNotImplementedException(Resources.VersionNotImplBiffCellLabel);
        }

        /// <summary>
        /// The payload is 14 bytes: row, column, mapped XF and the value as an 8-byte IEEE double.
        /// </summary>
        private ushort write_number_cell_to(BinaryWriter bw, BiffNumberCell cNum, int rownum)
        {
            ushort recordType = 0x203;
            ushort recordLength = 14;
            bw.Write(recordType);
            bw.Write(recordLength);
            bw.Write((ushort) rownum);
            bw.Write((ushort) cNum.Column);
            ushort xfindex = this.xfIndexMap[cNum.XFIndex];
            bw.Write(xfindex);
            double valueDouble = cNum.ValueNumber;
            bw.Write(valueDouble);
            return recordLength;
        }

        /// <summary>
        /// Errors and booleans share record ID 0x205. The last byte is 1 for an error and 0 for a
        /// boolean, and the error code is cast to one byte.
        /// </summary>
        private ushort write_error_cell_to(BinaryWriter bw, BiffBoolErrCell cErr, int rownum)
        {
            ushort recordType = 0x205;
            ushort recordLength = 8;
            bw.Write(recordType);
            bw.Write(recordLength);
            bw.Write((ushort) rownum);
            bw.Write((ushort) cErr.Column);
            ushort xfindex = this.xfIndexMap[cErr.XFIndex];
            bw.Write(xfindex);
            byte valError = (byte) cErr.ValueError;
            bw.Write(valError);
            bw.Write((byte) 1);
            return recordLength;
        }

        private ushort write_bool_cell_to(BinaryWriter bw, BiffBoolCell cBool, int rownum)
        {
            ushort recordType = 0x205;
            ushort recordLength = 8;
            bw.Write(recordType);
            bw.Write(recordLength);
            bw.Write((ushort) rownum);
            bw.Write((ushort) cBool.Column);
            ushort xfindex = this.xfIndexMap[cBool.XFIndex];
            bw.Write(xfindex);
            byte valBool = 0;
            if (cBool.ValueBool)
            {
                valBool = 1;
            }
            bw.Write(valBool);
            bw.Write((byte) 0);
            return recordLength;
        }

        /// <summary>
        /// The payload is 6 bytes: row, column and mapped XF only.
        /// </summary>
        private ushort write_blank_cell_to(BinaryWriter bw, BiffBlankCell cBlank, int rownum)
        {
            ushort recordType = 0x201;
            ushort recordLength = 6;
            bw.Write(recordType);
            bw.Write(recordLength);
            bw.Write((ushort) rownum);
            bw.Write((ushort) cBlank.Column);
            ushort xfindex = this.xfIndexMap[cBlank.XFIndex];
            bw.Write(xfindex);
            return recordLength;
        }

        /// <summary>
        /// The 14-byte payload is first row and exclusive last row as 32-bit values, then first and
        /// exclusive last column as 16-bit values, then a zero word.
        /// </summary>
        private void RSwriteBiff8CellDimension(BinaryWriter writer, DimensionsRecord pCellMarks)
        {
            writer.Write((ushort) 0x200);
            writer.Write((ushort) 14);
            writer.Write(pCellMarks.firstRow);
            writer.Write(pCellMarks.lastRow);
            writer.Write(pCellMarks.firstColumn);
            writer.Write(pCellMarks.lastColumn);
            writer.Write((ushort) 0);
        }

        private void RSwriteBiff8ColInfoList(BinaryWriter writer, ColumnInfoCollection clist)
        {
            List<ColumnInfo> items = new List<ColumnInfo>();
            // Compact fills items with the collection's column ranges, and one record is written
            // per item.
            clist.Compact(items);
            foreach (ColumnInfo da in items)
            {
                this.RSswriteColinfo(writer, da);
            }
            items.Clear();
        }

        private void RSswriteColinfo(BinaryWriter writer, ColumnInfo colInfor)
        {
            // The mapped XF index is stored back on the ColumnInfo before writing. The 11-byte
            // payload ends with a zero byte.
            colInfor.xfIndex = this.xfIndexMap[colInfor.xfIndex];
            writer.Write((ushort) 0x7d);
            writer.Write((ushort) 0xb);
            writer.Write((ushort) colInfor.firstColumn);
            writer.Write((ushort) colInfor.lastColumn);
            writer.Write(colInfor.width);
            writer.Write(colInfor.xfIndex);
            writer.Write(colInfor.Flags);
            writer.Write((byte) 0);
        }

        /// <summary>
        /// Margins are written only when AreMarginsDirty, as four records (left, right, top,
        /// bottom) reusing one MarginRecord. Values in points are divided by 72 to give inches, so
        /// 54 becomes 0.75. The setup record is written only when IsSetupRecordDirty.
        /// </summary>
        private void RSwriteBiff8PageSetup(BinaryWriter writer, PageSetup pageSetup)
        {
            if (pageSetup.AreMarginsDirty())
            {
                MarginRecord margin;
                try
                {
                    margin = new MarginRecord(BiffRecordID.LeftMargin);
                    margin.Value = ((double) pageSetup.LeftMargin) / 72.0;
                    this.RSwriteMargin(writer, margin);
                    margin.RecordID = BiffRecordID.RightMargin;
                    margin.Value = ((double) pageSetup.RightMargin) / 72.0;
                    this.RSwriteMargin(writer, margin);
                    margin.RecordID = BiffRecordID.TopMargin;
                    margin.Value = ((double) pageSetup.TopMargin) / 72.0;
                    this.RSwriteMargin(writer, margin);
                    margin.RecordID = BiffRecordID.BottomMargin;
                    margin.Value = ((double) pageSetup.BottomMargin) / 72.0;
                    this.RSwriteMargin(writer, margin);
                }
                catch (Exception exception)
                {
                    throw new SpreadBuilderException(Resources.ErrorSerializingMargins, exception);
                }
            }
            if (pageSetup.IsSetupRecordDirty())
            {
                try
                {
                    short paperSize = 0;
                    // The setup payload is 34 bytes: paper size, zoom, first page, fit width, fit
                    // height, flags, two resolution values of 600, header and footer margins as
                    // doubles in inches, and a copy count of 1.
                    writer.Write((ushort) 0xa1);
                    writer.Write((ushort) 0x22);
                    paperSize = (short) pageSetup.PaperSize;
                    writer.Write(paperSize);
                    writer.Write(pageSetup.Zoom);
                    // -32768 marks an automatic first page number: 1 is written and flag 0x80 is
                    // left clear. Any other value is written as is and sets 0x80.
                    if (-32768 == pageSetup.FirstPageNumber)
                    {
                        writer.Write((short) 1);
                    }
                    else
                    {
                        writer.Write(pageSetup.FirstPageNumber);
                    }
                    writer.Write(pageSetup.FitToPagesWide);
                    writer.Write(pageSetup.FitToPagesTall);
                    // Flag bits are 0x01 for over-then-down order, 0x02 for portrait, 0x08 for
                    // black and white, 0x10 for draft, 0x20 for notes and 0x80 for an explicit
                    // first page. Landscape, down-then-over, no options and an automatic first
                    // page give 0.
                    ushort flags = 0;
                    if (PagePrintOrder.OverThenDown == pageSetup.Order)
                    {
                        flags = (ushort) (flags | 1);
                    }
                    if (PagePrintOrientation.Portrait == pageSetup.Orientation)
                    {
                        flags = (ushort) (flags | 2);
                    }
                    if (pageSetup.BlackAndWhite)
                    {
                        flags = (ushort) (flags | 8);
                    }
                    if (pageSetup.Draft)
                    {
                        flags = (ushort) (flags | 0x10);
                    }
                    if (pageSetup.PrintNotes)
                    {
                        flags = (ushort) (flags | 0x20);
                    }
                    if (-32768 != pageSetup.FirstPageNumber)
                    {
                        flags = (ushort) (flags | 0x80);
                    }
                    writer.Write(flags);
                    writer.Write((ushort) 600);
                    writer.Write((ushort) 600);
                    writer.Write((double) (pageSetup.HeaderMargin / 72.0));
                    writer.Write((double) (pageSetup.FooterMargin / 72.0));
                    writer.Write((ushort) 1);
                }
                catch (Exception exception2)
                {
                    throw new SpreadBuilderException(Resources.ErrorWritingSerupRecord, exception2);
                }
            }
        }

        private void RSwriteMargin(BinaryWriter writer, MarginRecord margin)
        {
            // Writes one margin as its record ID, length 8 and the value as a double.
            writer.Write((short) margin.RecordID);
            writer.Write((short) 8);
            writer.Write((double) margin.Value);
        }

        private void RSwriteBiff8Calculation(BinaryWriter writer, DDSheet curSheet)
        {
            // Bits 0x01, 0x40, 0x80 and 0x400 are set on every sheet (0x4C1), and 0x100 is added
            // when FitToPage is on, giving 0x5C1.
            ushort num = 0;
            num = (ushort) (num | 1);
            num = (ushort) (num | 0x40);
            num = (ushort) (num | 0x80);
            if (curSheet.PageSetup.FitToPage)
            {
                num = (ushort) (num | 0x100);
            }
            num = (ushort) (num | 0x400);
            writer.Write((ushort) 0x81);
            writer.Write((ushort) 2);
            writer.Write(num);
        }

        private void RSwritePageBreaks(BinaryWriter writer, PageBreaks pageBreaks, BiffRecordID recHorizontalOrVertical)
        {
            // Only the horizontal and vertical page-break IDs are accepted; any other ID throws
            // ArgumentException.
            if ((recHorizontalOrVertical != BiffRecordID.HorizontalPageBreaks) && (recHorizontalOrVertical != BiffRecordID.VerticalPageBreaks))
            {
                throw new ArgumentException(Resources.SpecifyPageBreaks, "recHorizontalOrVertical");
            }
            int count = pageBreaks.Count;
            if (count != 0)
            {
                // Sorts the sheet's collection in place before writing. The length is 2 + 6 per
                // break, so 3 breaks give 20, and no breaks write no record.
                pageBreaks.Sort();
                writer.Write((ushort) recHorizontalOrVertical);
                ushort recordLength = (ushort) (2 + (6 * count));
                writer.Write(recordLength);
                writer.Write((ushort) count);
                for (int i = 0; i < count; i++)
                {
                    PageBreaks.PageBreak @break = pageBreaks[i];
                    writer.Write(@break.priority);
                    writer.Write(@break.secStart);
                    writer.Write(@break.secEnd);
                }
            }
        }

        /// <summary>
        /// The index record is written before the rows, when block positions are not yet known. Its
        /// fixed 16 bytes are a reserved dword, first row, exclusive last row and a reserved dword.
        /// It then adds one zero placeholder per 32-row block, so 70 rows give 3 blocks and length
        /// 28. IndexRecordOffset points at the first placeholder for RSwriteBiff8RowBlocks. With no
        /// rows, the rows are 0 and 0 and no placeholders follow.
        /// </summary>
        private void RSwriteBiff8IndexRecord(BinaryWriter writer, DDSheet curSheet)
        {
            ushort firstRow = 0;
            ushort lastRow = 0;
            ushort entrySize = 4;
            ushort rowFieldSize = 4;
            ushort recordLength = (ushort) (4 + rowFieldSize + rowFieldSize + 4);
            ushort blockCount = 0;
            RowCollection biffRows = curSheet.BiffRows;
            blockCount = (ushort) Math.Ceiling((double) (((double) biffRows.Count) / 32.0));
            if (biffRows.Count != 0)
            {
                recordLength = (ushort) (recordLength + ((ushort) (blockCount * entrySize)));
            }
            if (biffRows.Count != 0)
            {
                firstRow = (ushort) biffRows.GetFirstRowIndex();
                lastRow = (ushort) (biffRows.GetLastRowIndex() + 1);
            }
            else
            {
                firstRow = 0;
                lastRow = 0;
            }
            writer.Write((ushort) 0x20b);
            writer.Write(recordLength);
            writer.Write((uint) 0);
            if (this.fileFormat == FileFormat.Biff8)
            {
                writer.Write((uint) firstRow);
                writer.Write((uint) lastRow);
            }
            else
            {
                writer.Write(firstRow);
                writer.Write(lastRow);
            }
            writer.Write((uint) 0);
            curSheet.IndexRecordOffset = (uint) writer.Seek(0, SeekOrigin.Current);
            if (biffRows.Count != 0)
            {
                for (int i = 0; i < blockCount; i++)
                {
                    writer.Write((uint) 0);
                }
            }
        }

        /// <summary>
        /// Builds the workbook-level drawing group in memory, then splits it into records. The
        /// first pass walks every image, keeps one copy per CRC, deflates EMF data and keeps PNG
        /// bytes raw, and collects each stored image's data and size. The second pass writes the
        /// headers, one store entry per distinct image, and the fixed trailing property records.
        /// </summary>
        private void RSwriteBiff8MSODrawingGroup(BinaryWriter writer)
        {
            ObjectImage pic;
            int num8 = 0;
            List<byte[]> blipDataList = new List<byte[]>();
            List<uint> blipSizeList = new List<uint>();
            uint item;
            byte[] buffer;
            int emfCount = 0;
            int pngCount = 0;
            int metaCount = this.workbook.GetSheetsmetaCount();
            for (int i = 0; i < metaCount; i++)
            {
                pic = this.workbook.GetOBJImageAt(i);
                int size = this.workbook.mapCRC.GetSize();
                this.workbook.mapCRC.AddToMap(pic);
                // An unchanged map size means an image with the same CRC is already present. The
                // duplicate is skipped, so each distinct image is stored once.
                if (this.workbook.mapCRC.GetSize() == size)
                {
                    continue;
                }
                if (pic.ImageType == MSOBLIPTYPE.msoblipEMF)
                {
                    MemoryStream ms = new MemoryStream(pic.pmf);
                    MemoryStream stream2 = DeflateExtensions.Compress(ms);
                    // A deflated result of 6 bytes or less is treated as a failed compression and
                    // throws.
                    if (stream2.Length <= 6L)
                    {
                        throw new CompressionException(string.Format(Resources.ErrorCompressingMetafile, stream2.Length.ToString()));
                    }
                    buffer = stream2.ToArray();
                    item = (uint) buffer.Length;
                    blipDataList.Add(buffer);
                    blipSizeList.Add(item);
                    emfCount++;
                    num8 += (int) item;
                    stream2.Close();
                    ms.Close();
                    continue;
                }
                if (pic.ImageType == MSOBLIPTYPE.msoblipPNG)
                {
                    item = (uint) pic.pmf.Length;
                    blipDataList.Add(pic.pmf);
                    blipSizeList.Add(item);
                    pngCount++;
                    num8 += (int) item;
                    continue;
                }
                throw new SpreadBuilderException(Resources.UnexceptedImageType);
            }
            int count = this.workbook.mapCRC.GetSize();
            int num3 = this.workbook.GetCountofSheetswithOBJ_metasorOBJ_lines();
            // The capacity is the exact byte count written below: 32 for the group header,
            // group-info header and 16-byte body; 8 for the blip store header when images exist;
            // 50 for the two trailing property records (8+18 and 8+16); 102 per EMF (8+36+8+50)
            // and 69 per PNG (8+36+8+17); the image bytes; and 8 per drawing sheet. The outer
            // length is therefore capacity - 8.
            int num9 = (count != 0) ? 8 : 0;
            int num21 = 0x66 * emfCount;
            num21 += 0x45 * pngCount;
            int capacity = (((0x20 + num9) + 0x32) + num21) + num8;
            capacity += num3 * 8;
            MemoryStream output = new MemoryStream(capacity);
            BinaryWriter groupWriter = new BinaryWriter(output);
            EscherHeader ge = new EscherHeader();
            DrawingGroupRecord brief = new DrawingGroupRecord();
            ge.ver = 15;
            ge.inst = 0;
            ge.fbt = 0xf000;
            ge.cbLength = (uint) (capacity - 8);
            this.RSwriteMsofbh(groupWriter, ge);
            ge.ver = 0;
            ge.cbLength = (uint) (0x10 + (8 * num3));
            ge.fbt = 0xf006;
            this.RSwriteMsofbh(groupWriter, ge);
            // The group info records the drawing sheet count as group ID, the last used shape
            // index + 1, cluster count + 1, saved shape total and saved drawing count.
            brief.spidMax.groupId = (uint) num3;
            brief.spidMax.shapeIndex = (ushort) (1 + this.workbook.getNumberofOBJ_metasandOBJ_linesOnLastSheetWithOBJ_metasandOBJ_lines());
            brief.cidcl = (uint) (num3 + 1);
            brief.cspSaved = (uint) (num3 + this.workbook.GetSheetslinemetaCount());
            brief.cdgSaved = (uint) num3;
            this.RSwriteFculection(groupWriter, brief);
            // Writes one 8-byte pair per drawing sheet: the group number j and that group's child
            // shape ID + 1.
            for (int j = 1; j <= num3; j++)
            {
                groupWriter.Write(j);
                groupWriter.Write(this.workbook.GetChildSpidFromGroupSpid(j) + 1);
            }
            if (count != 0)
            {
                ge.ver = 15;
                ge.inst = (ushort) count;
                ge.fbt = 0xf001;
                // The blip store length is the per-image overheads plus all stored image bytes.
                uint num11 = (uint) (0x45 * pngCount);
                num11 += (uint) (0x66 * emfCount);
                ge.cbLength = (uint) (num11 + num8);
                this.RSwriteMsofbh(groupWriter, ge);
                ge.ver = 2;
                ge.inst = 6;
                ge.fbt = 0xf007;
                EscherHeader ge2 = new EscherHeader();
                ge2.ver = 0;
                BlipPngRecord pngRecord = new BlipPngRecord();
                BlipEmfRecord obj2 = new BlipEmfRecord();
                obj2.m_fFilter = 0xfe;
                obj2.m_fCompression = MSOBLIPCOMPRESSION.msocompressionDeflate;
                obj2.m_ptSize.X = 0;
                obj2.m_ptSize.Y = 0;
                int num13 = 0x319c;
                // Relies on GetImageAt(k) returning images in the order they were added, so index
                // k matches blipDataList and blipSizeList from the first pass.
                for (int k = 0; k < count; k++)
                {
                    pic = this.workbook.mapCRC.GetImageAt(k);
                    byte[] buffer3 = blipDataList[k];
                    uint num15 = blipSizeList[k];
                    BlipStoreEntry id = new BlipStoreEntry();
                    if (pic.ImageType == MSOBLIPTYPE.msoblipEMF)
                    {
                        ge.inst = (byte) pic.ImageType;
                        // For an EMF, the entry length covers the data, the 50-byte metafile
                        // header, the 36-byte store entry and the 8-byte inner header. id.size
                        // counts only the inner header, metafile header and data.
                        ge.cbLength = ((num15 + 50) + 0x24) + 8;
                        id.btWin32 = MSOBLIPTYPE.msoblipEMF;
                        id.btMacOS = MSOBLIPTYPE.msoblipPICT;
                        id.size = (num15 + 50) + 8;
                        ge2.fbt = 0xf01a;
                        ge2.inst = 980;
                        ge2.cbLength = (uint) (buffer3.Length + 50);
                    }
                    else if (pic.ImageType == MSOBLIPTYPE.msoblipPNG)
                    {
                        ge.inst = (byte) pic.ImageType;
                        // For a PNG, the same layout uses a 17-byte header in place of the 50-byte
                        // metafile header.
                        ge.cbLength = ((num15 + 0x11) + 0x24) + 8;
                        id.btWin32 = MSOBLIPTYPE.msoblipPNG;
                        id.btMacOS = MSOBLIPTYPE.msoblipPNG;
                        id.size = (num15 + 0x11) + 8;
                        ge2.fbt = 0xf01e;
                        ge2.inst = 0x6e0;
                        ge2.cbLength = num15 + 0x11;
                    }
                    this.RSwriteMsofbh(groupWriter, ge);
                    byte[] image_crc = pic.GetCRC();
                    id.rgbUid = (byte[]) image_crc.Clone();
                    id.tag = 0xff;
                    id.cRef = this.workbook.GetRefCount(image_crc);
                    id.foDelay = 0;
                    id.usage = MSOBLIPUSAGE.msoblipUsageDefault;
                    id.cbName = 0;
                    id.unused2 = 0;
                    id.unused3 = 0;
                    this.RSwriteMsooffsetinblipstore(groupWriter, id);
                    this.RSwriteMsofbh(groupWriter, ge2);
                    if (pic.ImageType == MSOBLIPTYPE.msoblipEMF)
                    {
                        obj2.m_rgbUid = (byte[]) image_crc.Clone();
                        obj2.m_cb = pic.pmf.Length;
                        obj2.m_cbSave = (int) num15;
                        obj2.m_rcBounds = pic.bounds;
                        // The stored size is the bounds width and height each multiplied by 12700,
                        // the same factor used for line weights below.
                        obj2.m_ptSize.X = pic.bounds.Width * num13;
                        obj2.m_ptSize.Y = pic.bounds.Height * num13;
                        this.RSwriteExplodedmetafileobject(groupWriter, obj2);
                    }
                    else if (pic.ImageType == MSOBLIPTYPE.msoblipPNG)
                    {
                        pngRecord.m_rgbUid = (byte[]) image_crc.Clone();
                        this.RSwriteFileobject(groupWriter, pngRecord);
                    }
                    groupWriter.Write(buffer3);
                }
            }
            ge.ver = 3;
            ge.inst = 3;
            ge.fbt = 0xf00b;
            ge.cbLength = 0x12;
            this.RSwriteMsofbh(groupWriter, ge);
            // These eighteen fixed bytes are the body of the property record whose header declared
            // length 0x12.
            byte[] array = new byte[] { 
                0xbf, 0, 8, 0, 8, 0, 0x81, 1, 9, 0, 0, 8, 0xc0, 1, 0x40, 0,
                0, 8
             };
            groupWriter.Write(array);
            ge.ver = 0;
            ge.inst = 4;
            ge.fbt = 0xf11e;
            ge.cbLength = 0x10;
            this.RSwriteMsofbh(groupWriter, ge);
            // These four dwords are the 16-byte body of the record whose header declared length
            // 0x10.
            groupWriter.Write(0x800000d);
            groupWriter.Write(0x800000c);
            groupWriter.Write(0x8000017);
            groupWriter.Write(0x100000f7);
            // Splits the buffer into chunks of at most 8224 bytes. The first chunk goes out as a
            // drawing-group record and the rest as continuation records, so 20000 bytes give 8224,
            // 8224 and 3552.
            BiffRecordID recordID = BiffRecordID.MsoDrawingGroup;
            byte[] buffer5 = output.ToArray();
            long remaining = buffer5.Length;
            long chunkSize = 0x2020;
            long offset = 0L;
            while (remaining != 0L)
            {
                chunkSize = Math.Min(chunkSize, remaining);
                writer.Write((ushort) recordID);
                writer.Write((ushort) chunkSize);
                writer.Write(buffer5, (int) offset, (int) chunkSize);
                offset += chunkSize;
                remaining -= chunkSize;
                recordID = BiffRecordID.Continue;
            }
            groupWriter.Close();
        }

        /// <summary>
        /// Writes the drawing record for shape idx (1 or more), then its object record. An idx
        /// below the image count selects that image; otherwise the line at idx minus the image
        /// count is used. The length is 58 plus the property blob: shape container header 8, shape
        /// header 8 + 8 body, anchor header 8 + 2 move flags + 16 anchor, and client-data header 8.
        /// </summary>
        private void RSwriteBiff8Obj(BinaryWriter writer, DDSheet pSheet, int idx)
        {
            List<ObjectImage> imagesList = pSheet.imagesList;
            ObjectImage item = null;
            LineObject sl = new LineObject();
            int num3;
            if (idx >= imagesList.Count)
            {
                sl = pSheet.m_linelist[idx - imagesList.Count];
                num3 = sl.MsofbtOPTSize;
            }
            else
            {
                item = imagesList[idx];
                num3 = item.MsofbtOPTSize;
            }
            ushort num4 = 0xec;
            writer.Write(num4);
            num4 = (ushort) (0x3a + num3);
            writer.Write(num4);
            EscherHeader msofbh = new EscherHeader();
            msofbh.ver = 15;
            msofbh.inst = 0;
            msofbh.fbt = 0xf004;
            msofbh.cbLength = (uint) (0x32 + num3);
            this.RSwriteMsofbh(writer, msofbh);
            ShapeProperties2 opsfbt = new ShapeProperties2();
            msofbh.ver = 2;
            if (item != null)
            {
                // The shape record's instance value is 0x4b for a picture and 20 for a line.
                msofbh.inst = 0x4b;
            }
            else
            {
                msofbh.inst = 20;
            }
            msofbh.fbt = 0xf00a;
            msofbh.cbLength = 8;
            this.RSwriteMsofbh(writer, msofbh);
            opsfbt.spid.groupId = (uint) this.workbook.GetGroupIDFromSheetPtr(pSheet);
            // The shape index is idx + 1, matching the index 1 given to shape 0 in
            // RSwriteBiff8MSODrawingAtLast.
            opsfbt.spid.shapeIndex = (ushort) (idx + 1);
            opsfbt.fHaveAnchor = true;
            opsfbt.fHaveSpt = true;
            if (item == null)
            {
                // Flip flags are set only for lines, derived from the tail's iqu value.
                opsfbt.fFlipH = ShapeAnchorMapper.map_iqu_to_fFlipH(sl.tail.iqu);
                opsfbt.fFlipV = ShapeAnchorMapper.map_iqu_to_fFlipV(sl.tail.iqu);
            }
            this.RS_FSP_write(writer, opsfbt);
            if (item != null)
            {
                writer.Write(item.MsofbtOPT);
            }
            else
            {
                writer.Write(sl.MsofbtOPT);
            }
            msofbh.ver = 0;
            msofbh.inst = 0;
            msofbh.fbt = 0xf010;
            msofbh.cbLength = 0x12;
            this.RSwriteMsofbh(writer, msofbh);
            ClientAnchor anchor = new ClientAnchor();
            if (item != null)
            {
                num4 = ShapeAnchorMapper.transform_fmove_tobiff8(item);
                anchor.colL = item.head.colL;
                anchor.dxL = item.head.dxL;
                anchor.rwT = item.head.rwT;
                anchor.dyT = item.head.dyT;
                anchor.colR = item.head.colR;
                anchor.dxR = item.head.dxR;
                anchor.rwB = item.head.rwB;
                anchor.dyB = item.head.dyB;
            }
            else
            {
                num4 = ShapeAnchorMapper.transform_fmove_tobiff8(sl);
                anchor.colL = sl.head.colL;
                anchor.dxL = sl.head.dxL;
                anchor.rwT = sl.head.rwT;
                anchor.dyT = sl.head.dyT;
                anchor.colR = sl.head.colR;
                anchor.dxR = sl.head.dxR;
                anchor.rwB = sl.head.rwB;
                anchor.dyB = sl.head.dyB;
            }
            writer.Write(num4);
            this.RS_write_ClientAnchor(writer, anchor);
            msofbh.fbt = 0xf011;
            msofbh.cbLength = 0;
            this.RSwriteMsofbh(writer, msofbh);
            // The object record (ID 0x5d) follows, and its object ID idx + 1 matches the shape
            // index.
            num4 = 0x5d;
            writer.Write(num4);
            num4 = (ushort) (idx + 1);
            if (item != null)
            {
                this.RSimagesnotefill(writer, num4);
                return;
            }
            this.RS_linesnotefill(writer, num4);
        }

        /// <summary>
        /// The 38-byte picture object is a 22-byte common sub-record of type 8, two 6-byte
        /// sub-records and a 4-byte end marker.
        /// </summary>
        private void RSimagesnotefill(BinaryWriter writer, ushort idx)
        {
            writer.Write((ushort) 38);
            this.RS_FtCmo(writer, 8, idx);
            this.RS_write_FtCf(writer);
            this.RS_write_FtPioGrbit(writer);
            this.RS_write_FtEnd(writer);
        }

        /// <summary>
        /// The 26-byte line object is a 22-byte common sub-record of type 1 plus a 4-byte end
        /// marker.
        /// </summary>
        private void RS_linesnotefill(BinaryWriter writer, ushort idx)
        {
            writer.Write((ushort) 26);
            this.RS_FtCmo(writer, 1, idx);
            this.RS_write_FtEnd(writer);
        }

        /// <summary>
        /// The first pass builds the property blob of every image, with blip index equal to its
        /// mapCRC position + 1, and of every line, summing their sizes. It then writes one drawing
        /// record holding the sheet's containers, the group shape and shape 0, followed by shape
        /// 0's object record. At least one image or line is needed; the caller checks CountMSOObj,
        /// and with neither linesList[0] would throw.
        /// </summary>
        private void RSwriteBiff8MSODrawingAtLast(BinaryWriter writer, DDSheet pSheet)
        {
            ObjectImage item;
            LineObject sl = new LineObject();
            List<LineObject> linesList = pSheet.m_linelist;
            int count = pSheet.imagesList.Count;
            int num2 = 0;
            int idx = 0;
            while (idx < count)
            {
                item = pSheet.imagesList[idx];
                byte[] cRC = item.GetCRC();
                try
                {
                    this.RS_write_msofbtblip_into_sheetlevelstorage(item, (uint) (this.workbook.mapCRC.map(cRC) + 1));
                }
                catch (Exception exception)
                {
                    throw new SpreadBuilderException(string.Format(Resources.MsofbtOptData, pSheet.Name), exception);
                }
                num2 += item.MsofbtOPTSize;
                idx++;
            }
            count = linesList.Count;
            for (idx = 0; idx < count; idx++)
            {
                sl = linesList[idx];
                try
                {
                    this.RS_write_SheetlineSp(sl);
                }
                catch (Exception exception2)
                {
                    throw new SpreadBuilderException(string.Format(Resources.MsofbtOptData, pSheet.Name), exception2);
                }
                num2 += sl.MsofbtOPTSize;
            }
            int num4 = 0;
            if (pSheet.imagesList.Count != 0)
            {
                item = pSheet.imagesList[0];
                num4 = item.MsofbtOPTSize;
            }
            else
            {
                sl = linesList[0];
                num4 = sl.MsofbtOPTSize;
                item = null;
            }
            BiffRecordID id = BiffRecordID.MsoDrawing;
            writer.Write((ushort) id);
            // The record length is 138 (0x8a) plus shape 0's property size. That is 80 bytes of
            // container and group data (8, 8+8, 8, 8, 8+16, 8+8) plus the 58 fixed bytes of one
            // shape.
            writer.Write((ushort) (0x8a + num4));
            EscherHeader msofbh = new EscherHeader();
            msofbh.ver = 15;
            msofbh.inst = 0;
            msofbh.fbt = 0xf002;
            // Total size of the drawing container's body across this record and the later
            // per-shape records: 130 + every property size + 58 per further shape. One image with
            // a 60-byte blob and one line with 90 gives 130 + 150 + 58 = 338.
            int num5 = (0x82 + num2) + (0x3a * ((linesList.Count + pSheet.imagesList.Count) - 1));
            msofbh.cbLength = (uint) num5;
            this.RSwriteMsofbh(writer, msofbh);
            msofbh.ver = 0;
            msofbh.inst = (ushort) this.workbook.GetGroupIDFromSheetPtr(pSheet);
            msofbh.fbt = 0xf008;
            msofbh.cbLength = 8;
            this.RSwriteMsofbh(writer, msofbh);
            // The shape count includes the group shape, so it is CountMSOObj + 1, and the last
            // shape ID uses CountMSOObj as its index.
            int num7 = pSheet.CountMSOObj() + 1;
            writer.Write(num7);
            ShapeIdRecord iT = new ShapeIdRecord();
            iT.groupId = msofbh.inst;
            iT.shapeIndex = (ushort) pSheet.CountMSOObj();
            this.RSwriteFculection(writer, iT);
            msofbh.ver = 15;
            msofbh.inst = 0;
            msofbh.fbt = 0xf003;
            // The group container's length excludes the drawing header (8), its 8-byte body and
            // the group container's own header (8), hence num5 - 24.
            msofbh.cbLength = (uint) (num5 - 0x18);
            this.RSwriteMsofbh(writer, msofbh);
            msofbh.fbt = 0xf004;
            msofbh.cbLength = 40;
            this.RSwriteMsofbh(writer, msofbh);
            msofbh.ver = 1;
            msofbh.fbt = 0xf009;
            msofbh.cbLength = 0x10;
            this.RSwriteMsofbh(writer, msofbh);
            // Rectangle.Empty writes four zero ints as the group's 16-byte bounds.
            Rectangle empty = Rectangle.Empty;
            writer.Write(empty.Left);
            writer.Write(empty.Top);
            writer.Write(empty.Right);
            writer.Write(empty.Bottom);
            msofbh.ver = 2;
            msofbh.fbt = 0xf00a;
            msofbh.cbLength = 8;
            this.RSwriteMsofbh(writer, msofbh);
            // The group shape itself takes shape index 0, and real shapes start at 1.
            iT.shapeIndex = 0;
            this.RSwriteFculection(writer, iT);
            byte[] buffer2 = new byte[] { 5, 0, 0, 0 };
            writer.Write(buffer2);
            msofbh.ver = 15;
            msofbh.inst = 0;
            msofbh.fbt = 0xf004;
            msofbh.cbLength = (uint) (50 + num4);
            this.RSwriteMsofbh(writer, msofbh);
            msofbh.ver = 2;
            if (item != null)
            {
                msofbh.inst = 0x4b;
            }
            else
            {
                msofbh.inst = 20;
            }
            msofbh.fbt = 0xf00a;
            msofbh.cbLength = 8;
            this.RSwriteMsofbh(writer, msofbh);
            ShapeProperties2 opsfbt = new ShapeProperties2();
            opsfbt.spid.groupId = iT.groupId;
            opsfbt.spid.shapeIndex = 1;
            opsfbt.fHaveAnchor = true;
            opsfbt.fHaveSpt = true;
            if (item == null)
            {
                opsfbt.fFlipH = ShapeAnchorMapper.map_iqu_to_fFlipH(sl.tail.iqu);
                opsfbt.fFlipV = ShapeAnchorMapper.map_iqu_to_fFlipV(sl.tail.iqu);
            }
            this.RS_FSP_write(writer, opsfbt);
            if (item != null)
            {
                writer.Write(item.MsofbtOPT);
            }
            else
            {
                writer.Write(sl.MsofbtOPT);
            }
            msofbh.ver = 0;
            msofbh.inst = 0;
            msofbh.fbt = 0xf010;
            msofbh.cbLength = 0x12;
            this.RSwriteMsofbh(writer, msofbh);
            ClientAnchor anchor = new ClientAnchor();
            ushort moveFlags;
            if (item != null)
            {
                moveFlags = ShapeAnchorMapper.transform_fmove_tobiff8(item);
                anchor.colL = item.head.colL;
                anchor.dxL = item.head.dxL;
                anchor.rwT = item.head.rwT;
                anchor.dyT = item.head.dyT;
                anchor.colR = item.head.colR;
                anchor.dxR = item.head.dxR;
                anchor.rwB = item.head.rwB;
                anchor.dyB = item.head.dyB;
            }
            else
            {
                moveFlags = ShapeAnchorMapper.transform_fmove_tobiff8(sl);
                anchor.colL = sl.head.colL;
                anchor.dxL = sl.head.dxL;
                anchor.rwT = sl.head.rwT;
                anchor.dyT = sl.head.dyT;
                anchor.colR = sl.head.colR;
                anchor.dxR = sl.head.dxR;
                anchor.rwB = sl.head.rwB;
                anchor.dyB = sl.head.dyB;
            }
            writer.Write(moveFlags);
            this.RS_write_ClientAnchor(writer, anchor);
            msofbh.fbt = 0xf011;
            msofbh.cbLength = 0;
            this.RSwriteMsofbh(writer, msofbh);
            id = BiffRecordID.Obj;
            writer.Write((ushort) id);
            if (item != null)
            {
                this.RSimagesnotefill(writer, 1);
                return;
            }
            this.RS_linesnotefill(writer, 1);
        }

        /// <summary>
        /// For each line, sets tail.icv to 8 plus its palette map value cast to a byte, then writes
        /// an object record with object index i + 1. A failure is wrapped with the sheet's name.
        /// These records come before the sheet's drawing records.
        /// </summary>
        private void RSwriteSheetlinemeta(BinaryWriter writer, IList<LineObject> linesList, DDSheet sheetptr)
        {
            LineObject sl;
            int count = linesList.Count;
            for (int i = 0; i < count; i++)
            {
                sl = linesList[i];
                sl.tail.icv = (byte) (8 + ((byte) this.colorMap[sl.colorIndex]));
                try
                {
                    this.RS_write_linesObj(writer, sl, (uint) (i + 1));
                }
                catch (Exception exception)
                {
                    throw new SpreadBuilderException(string.Format(Resources.SheetLineError, sheetptr.Name), exception);
                }
            }
        }

        /// <summary>
        /// Writes the end marker as four zero bytes.
        /// </summary>
        private void RS_write_FtEnd(BinaryWriter writer)
        {
            writer.Write(0);
        }

        /// <summary>
        /// The dword packs sub-record ID 7 with length 2, and the two data bytes follow.
        /// </summary>
        private void RS_write_FtCf(BinaryWriter writer)
        {
            writer.Write(0x20007);
            writer.Write((ushort) 0xffff);
        }

        private void RS_write_FtPioGrbit(BinaryWriter writer)
        {
            writer.Write(0x20008);
            writer.Write((ushort) 0);
        }

        /// <summary>
        /// The dword packs sub-record ID 0x15 with length 18. The 18 bytes are object type, object
        /// ID, a fixed option value and 12 zero bytes.
        /// </summary>
        private void RS_FtCmo(BinaryWriter writer, ushort id, ushort idx)
        {
            writer.Write(0x120015);
            int num = id;
            writer.Write((ushort) num);
            writer.Write(idx);
            num = 24593;
            writer.Write((ushort) num);
            writer.Write(0);
            writer.Write(0);
            writer.Write(0);
        }

        /// <summary>
        /// Writes the store entry fields in order: both blip types as bytes, the 16-byte CRC, tag,
        /// size, reference count, delay offset, usage and three one-byte trailing fields.
        /// </summary>
        private void RSwriteMsooffsetinblipstore(BinaryWriter writer, BlipStoreEntry fbse)
        {
            writer.Write((byte) fbse.btWin32);
            writer.Write((byte) fbse.btMacOS);
            writer.Write(fbse.rgbUid);
            writer.Write(fbse.tag);
            writer.Write(fbse.size);
            writer.Write(fbse.cRef);
            writer.Write(fbse.foDelay);
            writer.Write((byte) fbse.usage);
            writer.Write(fbse.cbName);
            writer.Write(fbse.unused2);
            writer.Write(fbse.unused3);
        }

        /// <summary>
        /// Writes the max shape ID, then the cluster count, saved shape count and saved drawing
        /// count.
        /// </summary>
        private void RSwriteFculection(BinaryWriter writer, DrawingGroupRecord DggContainerFileControl)
        {
            this.RSwriteFculection(writer, DggContainerFileControl.spidMax);
            writer.Write(DggContainerFileControl.cidcl);
            writer.Write(DggContainerFileControl.cspSaved);
            writer.Write(DggContainerFileControl.cdgSaved);
        }

        /// <summary>
        /// Packs the shape index into the low 10 bits and the group ID above them, so group 2 and
        /// index 3 give 0x803. The shape index must stay below 1024 to keep the group bits intact.
        /// </summary>
        private void RSwriteFculection(BinaryWriter writer, ShapeIdRecord spContainerInfo)
        {
            uint num = 0;
            num |= spContainerInfo.shapeIndex;
            num |= spContainerInfo.groupId << 10;
            writer.Write(num);
        }

        /// <summary>
        /// Builds the 16-bit property ID as pid, plus 0x4000 when fBid and 0x8000 when fComplex, so
        /// a pid of 0x104 with fBid gives 0x4104. The 32-bit op follows.
        /// </summary>
        private void write_sp_opts_to(BinaryWriter writer, OptProperty option)
        {
            ushort num = 0;
            num |= option.pid;
            if (option.fBid)
            {
                num |= 0x4000;
            }
            else
            {
                num &= 0xbfff;
            }
            if (option.fComplex)
            {
                num |= 0x8000;
            }
            else
            {
                num &= 0x7fff;
            }
            writer.Write(num);
            writer.Write(option.op);
        }

        /// <summary>
        /// Flag bits 0 to 11 are group, child, patriarch, deleted, OLE, master, flipH, flipV,
        /// connector, anchor, background and spt. The OR constants also set high bits, but the
        /// final mask keeps only the low 12. Anchor and spt give 0xA00, and adding flipH gives
        /// 0xA40.
        /// </summary>
        private void RS_FSP_write(BinaryWriter writer, ShapeProperties2 sp)
        {
            this.RSwriteFculection(writer, sp.spid);
            uint num = 0;
            if (sp.fGroup)
            {
                num |= 0xfffff001;
            }
            else
            {
                num &= 0xffe;
            }
            if (sp.fChild)
            {
                num |= 0xfffff002;
            }
            else
            {
                num &= 0xffd;
            }
            if (sp.fPatriarch)
            {
                num |= 0xfffff004;
            }
            else
            {
                num &= 0xffb;
            }
            if (sp.fDeleted)
            {
                num |= 0xfffff008;
            }
            else
            {
                num &= 0xff7;
            }
            if (sp.fOleShape)
            {
                num |= 0xfffff010;
            }
            else
            {
                num &= 0xfef;
            }
            if (sp.fHaveMaster)
            {
                num |= 0xfffff020;
            }
            else
            {
                num &= 0xfdf;
            }
            if (sp.fFlipH)
            {
                num |= 0xfffff040;
            }
            else
            {
                num &= 0xfbf;
            }
            if (sp.fFlipV)
            {
                num |= 0xfffff080;
            }
            else
            {
                num &= 0xf7f;
            }
            if (sp.fConnector)
            {
                num |= 0xfffff100;
            }
            else
            {
                num &= 0xeff;
            }
            if (sp.fHaveAnchor)
            {
                num |= 0xfffff200;
            }
            else
            {
                num &= 0xdff;
            }
            if (sp.fBackground)
            {
                num |= 0xfffff400;
            }
            else
            {
                num &= 0xbff;
            }
            if (sp.fHaveSpt)
            {
                num |= 0xfffff800;
            }
            else
            {
                num &= 0x7ff;
            }
            num &= 0xfff;
            writer.Write(num);
        }

        /// <summary>
        /// Writes the top-left column, offset, row and offset, then the same for the bottom-right
        /// corner. Columns and rows are cast to 16 bits.
        /// </summary>
        private void RS_write_ClientAnchor(BinaryWriter writer, ClientAnchor mfd)
        {
            writer.Write((ushort) mfd.colL);
            writer.Write(mfd.dxL);
            writer.Write((ushort) mfd.rwT);
            writer.Write(mfd.dyT);
            writer.Write((ushort) mfd.colR);
            writer.Write(mfd.dxR);
            writer.Write((ushort) mfd.rwB);
            writer.Write(mfd.dyB);
        }

        /// <summary>
        /// The first word carries the version in its low 4 bits and the instance above, so version
        /// 15 with instance 0 gives 0x000F and version 2 with instance 0x4b gives 0x04B2. Instance
        /// bits beyond 12 are lost in the ushort cast.
        /// </summary>
        private void RSwriteMsofbh(BinaryWriter writer, EscherHeader msofbh)
        {
            ushort num = 0;
            num |= (ushort) (msofbh.ver & 15);
            num |= (ushort) (msofbh.inst << 4);
            writer.Write(num);
            num = msofbh.fbt;
            writer.Write(num);
            writer.Write(msofbh.cbLength);
        }

        /// <summary>
        /// The CRC is written only when set. Then come the uncompressed size, bounds, size, saved
        /// size, compression byte and filter byte.
        /// </summary>
        private void RSwriteExplodedmetafileobject(BinaryWriter writer, BlipEmfRecord Explodedmetafileobject)
        {
            if (Explodedmetafileobject.m_rgbUid != null)
            {
                writer.Write(Explodedmetafileobject.m_rgbUid);
            }
            writer.Write(Explodedmetafileobject.m_cb);
            writer.Write(Explodedmetafileobject.m_rcBounds.Left);
            writer.Write(Explodedmetafileobject.m_rcBounds.Top);
            writer.Write(Explodedmetafileobject.m_rcBounds.Right);
            writer.Write(Explodedmetafileobject.m_rcBounds.Bottom);
            writer.Write(Explodedmetafileobject.m_ptSize.X);
            writer.Write(Explodedmetafileobject.m_ptSize.Y);
            writer.Write(Explodedmetafileobject.m_cbSave);
            writer.Write((byte) Explodedmetafileobject.m_fCompression);
            writer.Write(Explodedmetafileobject.m_fFilter);
        }

        /// <summary>
        /// A tag of 0 is replaced by 0xff on the record itself before it is written.
        /// </summary>
        private void RSwriteFileobject(BinaryWriter writer, BlipPngRecord fbse)
        {
            writer.Write(fbse.m_rgbUid);
            if (fbse.m_bTag == 0)
            {
                fbse.m_bTag = 0xff;
            }
            writer.Write(fbse.m_bTag);
        }

        /// <summary>
        /// Writes the object count as an int, then type, ID, option flags, the anchor, macro length
        /// and a zero word.
        /// </summary>
        private void RS_write_Anchor(BinaryWriter writer, AnchorRecord anchor)
        {
            writer.Write((int) anchor.cObj);
            writer.Write(anchor.OT);
            writer.Write(anchor.id);
            this.RS_write_ObjectOptions(writer, anchor.grbit);
            writer.Write((ushort) anchor.colL);
            writer.Write(anchor.dxL);
            writer.Write((ushort) anchor.rwT);
            writer.Write(anchor.dyT);
            writer.Write((ushort) anchor.colR);
            writer.Write(anchor.dxR);
            writer.Write((ushort) anchor.rwB);
            writer.Write(anchor.dyB);
            writer.Write(anchor.cbMacro);
            writer.Write((ushort) 0);
        }

        /// <summary>
        /// Bits 0, 1, 2, 4, 7, 8, 9 and 10 hold select, autosize, move, locked, grouped, hidden,
        /// visible and print. Bits 3, 5 and 6 are cleared, and the final mask keeps 11 bits. Move
        /// plus visible gives 0x204.
        /// </summary>
        private void RS_write_ObjectOptions(BinaryWriter writer, ObjectOptionFlags options)
        {
            ushort num = 0;
            if (options.fSel)
            {
                num |= 1;
            }
            else
            {
                num &= 0xfffe;
            }
            if (options.fAutoSize)
            {
                num |= 2;
            }
            else
            {
                num &= 0xfffd;
            }
            if (options.fMove)
            {
                num |= 4;
            }
            else
            {
                num &= 0xfffb;
            }
            num &= 0xfff7;
            if (options.fLocked)
            {
                num |= 0x10;
            }
            else
            {
                num &= 0xffef;
            }
            num &= 0xffdf;
            num &= 0xffbf;
            if (options.fGrouped)
            {
                num |= 0x80;
            }
            else
            {
                num &= 0xff7f;
            }
            if (options.fHidden)
            {
                num |= 0x100;
            }
            else
            {
                num &= 0xfeff;
            }
            if (options.fVisible)
            {
                num |= 0x200;
            }
            else
            {
                num &= 0xfdff;
            }
            if (options.fPrint)
            {
                num |= 0x400;
            }
            else
            {
                num &= 0xfbff;
            }
            num &= 0x7ff;
            writer.Write(num);
        }

        /// <summary>
        /// Sets the anchor's object count and ID to index before writing. The 42-byte record is the
        /// anchor, a zero dword and the line tail.
        /// </summary>
        private void RS_write_linesObj(BinaryWriter writer, LineObject sl, uint index)
        {
            ushort id = (ushort) index;
            sl.head.cObj = index;
            sl.head.id = id;
            ushort length = 0x2a;
            writer.Write((ushort) 0x5d);
            writer.Write(length);
            this.RS_write_Anchor(writer, sl.head);
            writer.Write((uint) 0);
            this.RS_write_LineTail(writer, sl.tail);
        }

        /// <summary>
        /// Builds an image's property record in memory and stores it on image.MsofbtOPT. The header
        /// is written first as a placeholder, then rewritten with the property count and a length
        /// of total bytes - 8 once the body is known. Two properties (blip index and name) are
        /// present in every blob; crop, fill, line and hyperlink properties are added as needed.
        /// </summary>
        private void RS_write_msofbtblip_into_sheetlevelstorage(ObjectImage image, uint blipIndex)
        {
            MemoryStream stream = new MemoryStream();
            BinaryWriter optWriter = new BinaryWriter(stream, Encoding.Unicode);
            int start = (int) optWriter.Seek(0, SeekOrigin.Current);
            EscherHeader msofbh = new EscherHeader();
            uint propertyCount = 2;
            msofbh.ver = 3;
            msofbh.fbt = 0xf00b;
            this.RSwriteMsofbh(optWriter, msofbh);
            OptProperty option = new OptProperty();
            // Each crop edge is written only when non-zero, as a fixed-point value.
            if (image.cropFromTop != 0f)
            {
                option.pid = 0x100;
                option.fBid = false;
                option.fComplex = false;
                option.op = BitConverter.ToUInt32(SheetConversions.ToFixedPointBytes(image.cropFromTop), 0);
                this.write_sp_opts_to(optWriter, option);
                propertyCount++;
            }
            if (image.cropFromBottom != 0f)
            {
                option.pid = 0x101;
                option.fBid = false;
                option.fComplex = false;
                option.op = BitConverter.ToUInt32(SheetConversions.ToFixedPointBytes(image.cropFromBottom), 0);
                this.write_sp_opts_to(optWriter, option);
                propertyCount++;
            }
            if (image.cropFromLeft != 0f)
            {
                option.pid = 0x102;
                option.fBid = false;
                option.fComplex = false;
                option.op = BitConverter.ToUInt32(SheetConversions.ToFixedPointBytes(image.cropFromLeft), 0);
                this.write_sp_opts_to(optWriter, option);
                propertyCount++;
            }
            if (image.cropFromRight != 0f)
            {
                option.pid = 0x103;
                option.fBid = false;
                option.fComplex = false;
                option.op = BitConverter.ToUInt32(SheetConversions.ToFixedPointBytes(image.cropFromRight), 0);
                this.write_sp_opts_to(optWriter, option);
                propertyCount++;
            }
            option.pid = 0x104;
            option.fComplex = false;
            option.fBid = true;
            // The blip index comes from the caller as the image's mapCRC position + 1.
            option.op = blipIndex;
            this.write_sp_opts_to(optWriter, option);
            string blipName = "PNGTEST\0";
            option.pid = 0x105;
            option.fBid = true;
            option.fComplex = true;
            // The name is a complex property: op holds its byte length (16 for the 8 characters
            // here), and the name bytes are appended after all simple properties.
            option.op = (uint) Encoding.Unicode.GetByteCount(blipName);
            this.write_sp_opts_to(optWriter, option);
            // Fill properties are written only when fls is 1. The last value packs 0x10 into both
            // 16-bit halves, giving 0x00100010.
            if (image.tail.fls == 1)
            {
                option.pid = 0x180;
                option.fBid = false;
                option.fComplex = false;
                option.op = 0;
                this.write_sp_opts_to(optWriter, option);
                propertyCount++;
                option.pid = 0x181;
                option.fBid = false;
                option.fComplex = false;
                option.op = image.biff8backcolor.val;
                this.write_sp_opts_to(optWriter, option);
                propertyCount++;
                option.pid = 0x1bf;
                option.fBid = false;
                option.fComplex = false;
                byte[] fillBytes = new byte[4];
                byte[] fillHalf = BitConverter.GetBytes((short) 0x10);
                fillHalf.CopyTo(fillBytes, 0);
                fillHalf.CopyTo(fillBytes, 2);
                option.op = BitConverter.ToUInt32(fillBytes, 0);
                this.write_sp_opts_to(optWriter, option);
                propertyCount++;
            }
            if (image.lineWidth > 0)
            {
                option.pid = 0x1c0;
                option.fBid = false;
                option.fComplex = false;
                option.op = image.biff8linecolor.val;
                this.write_sp_opts_to(optWriter, option);
                propertyCount++;
                option.pid = 0x1c4;
                option.fBid = false;
                option.fComplex = false;
                option.op = 0;
                this.write_sp_opts_to(optWriter, option);
                propertyCount++;
                option.pid = 0x1cb;
                option.fBid = false;
                option.fComplex = false;
                // Converts pixels to EMUs as width/96 inch times 914400, so 2 px gives 19050.
                option.op = (uint) ((image.lineWidth / 96f) * 914400f);
                this.write_sp_opts_to(optWriter, option);
                propertyCount++;
                option.pid = 0x1ce;
                option.fBid = false;
                option.fComplex = false;
                option.op = (uint) image.biff8linestyle;
                this.write_sp_opts_to(optWriter, option);
                propertyCount++;
                option.pid = 0x1ff;
                option.fBid = false;
                option.fComplex = false;
                byte[] lineBytes = new byte[4];
                // Packs 0x18 into both 16-bit halves, giving 0x00180018.
                byte[] lineHalf = BitConverter.GetBytes((short) 0x18);
                lineHalf.CopyTo(lineBytes, 0);
                lineHalf.CopyTo(lineBytes, 2);
                option.op = BitConverter.ToUInt32(lineBytes, 0);
                this.write_sp_opts_to(optWriter, option);
                propertyCount++;
            }
            string hyperlink = image.m_hyperlink;
            if (hyperlink.Length != 0)
            {
                option.pid = 0x382;
                option.fBid = true;
                option.fComplex = true;
                option.op = (uint) ((hyperlink.Length * 2) + 0x2e);
                this.write_sp_opts_to(optWriter, option);
                propertyCount++;
            }
            if (hyperlink.Length != 0)
            {
                option = new OptProperty();
                option.pid = 0x3bf;
                option.fBid = false;
                option.fComplex = false;
                option.op = 0x80008;
                this.write_sp_opts_to(optWriter, option);
                propertyCount++;
            }
            optWriter.Write(Encoding.Unicode.GetBytes(blipName));
            if (hyperlink.Length != 0)
            {
                optWriter.Write(Excel_Hyperlink_Magic);
                // The terminator is appended so the written length and bytes both include it.
                hyperlink = hyperlink + "\0";
                optWriter.Write(hyperlink.Length * 2);
                optWriter.Write(Encoding.Unicode.GetBytes(hyperlink));
            }
            int end = (int) optWriter.Seek(0, SeekOrigin.Current);
            msofbh.cbLength = (uint) (end - 8);
            msofbh.inst = (ushort) propertyCount;
            // Rewrites the header in place at the start. The header size is unchanged, so the
            // stream length stays the same.
            optWriter.Seek(start, SeekOrigin.Begin);
            this.RSwriteMsofbh(optWriter, msofbh);
            image.MsofbtOPT = stream.ToArray();
            stream.Close();
        }

        /// <summary>
        /// Builds a line's property blob in memory. The instance count starts at 8 for the
        /// properties written for every line, and each optional dash or arrowhead property adds
        /// one. MsofbtOPTSize stores the full size, header included.
        /// </summary>
        private void RS_write_SheetlineSp(LineObject sl)
        {
            MemoryStream stream = new MemoryStream();
            BinaryWriter optWriter = new BinaryWriter(stream);
            long start = optWriter.Seek(0, SeekOrigin.Current);
            EscherHeader msofbh = new EscherHeader();
            msofbh.ver = 3;
            msofbh.inst = 8;
            msofbh.fbt = 0xf00b;
            this.RSwriteMsofbh(optWriter, msofbh);
            OptProperty option = new OptProperty();
            option.pid = 0xbf;
            option.op = 0x80008;
            this.write_sp_opts_to(optWriter, option);
            option = new OptProperty();
            option.pid = 0x144;
            option.op = 4;
            this.write_sp_opts_to(optWriter, option);
            option = new OptProperty();
            option.pid = 0x17f;
            option.op = 0x10000;
            this.write_sp_opts_to(optWriter, option);
            option = new OptProperty();
            option.pid = 0x1bf;
            option.op = 0x110000;
            this.write_sp_opts_to(optWriter, option);
            option = new OptProperty();
            option.pid = 0x1c0;
            option.op = (uint) sl.biff8linecolor;
            this.write_sp_opts_to(optWriter, option);
            option = new OptProperty();
            option.pid = 0x1cb;
            // The weight is multiplied by 12700, so 2 gives 25400.
            option.op = (uint) (sl.biff8lineweight * 12700);
            this.write_sp_opts_to(optWriter, option);
            int lineStyle = sl.biff8linestyle;
            // Styles 0 and 12 write no dash property. Style 11 is written as 2 and adds an extra
            // 0x1d7 property of 0. Other styles are written as is.
            switch (lineStyle)
            {
                case 0:
                case 12:
                    break;

                default:
                    option = new OptProperty();
                    option.pid = 0x1ce;
                    if (11 == lineStyle)
                    {
                        option.op = 2;
                    }
                    else
                    {
                        option.op = (uint) lineStyle;
                    }
                    this.write_sp_opts_to(optWriter, option);
                    msofbh.inst++;
                    break;
            }
            if (11 == lineStyle)
            {
                option = new OptProperty();
                option.pid = 0x1d7;
                option.op = 0;
                this.write_sp_opts_to(optWriter, option);
                msofbh.inst++;
            }
            // A start arrow adds style, width and length, three properties in all, and an end
            // arrow does the same.
            if (sl.hasstartAH())
            {
                option = new OptProperty();
                option.pid = 0x1d0;
                option.op = sl.ah.startstyle;
                this.write_sp_opts_to(optWriter, option);
                msofbh.inst++;
            }
            if (sl.hasendAH())
            {
                option = new OptProperty();
                option.pid = 0x1d1;
                option.op = sl.ah.endstyle;
                this.write_sp_opts_to(optWriter, option);
                msofbh.inst++;
            }
            if (sl.hasstartAH())
            {
                option = new OptProperty();
                option.pid = 0x1d2;
                option.op = sl.ah.startwidth;
                this.write_sp_opts_to(optWriter, option);
                msofbh.inst++;
                option = new OptProperty();
                option.pid = 0x1d3;
                option.op = sl.ah.startlength;
                this.write_sp_opts_to(optWriter, option);
                msofbh.inst++;
            }
            if (sl.hasendAH())
            {
                option = new OptProperty();
                option.pid = 0x1d4;
                option.op = sl.ah.endwidth;
                this.write_sp_opts_to(optWriter, option);
                msofbh.inst++;
                option = new OptProperty();
                option.pid = 0x1d5;
                option.op = sl.ah.endlength;
                this.write_sp_opts_to(optWriter, option);
                msofbh.inst++;
            }
            option = new OptProperty();
            option.pid = 0x1ff;
            option.op = 0x180018;
            this.write_sp_opts_to(optWriter, option);
            option = new OptProperty();
            option.pid = 0x3bf;
            option.op = 0x80000;
            this.write_sp_opts_to(optWriter, option);
            // The size is measured before rewinding, so it covers the whole blob.
            sl.MsofbtOPTSize = (int) optWriter.Seek(0, SeekOrigin.Current);
            optWriter.Seek((int) start, SeekOrigin.Begin);
            msofbh.cbLength = (uint) (sl.MsofbtOPTSize - 8);
            this.RSwriteMsofbh(optWriter, msofbh);
            sl.MsofbtOPT = stream.ToArray();
            optWriter.Close();
        }

        /// <summary>
        /// Writes the tail fields in order, followed by a zero byte.
        /// </summary>
        private void RS_write_LineTail(BinaryWriter writer, LineTailRecord tail)
        {
            writer.Write(tail.icv);
            writer.Write(tail.lns);
            writer.Write(tail.lnw);
            writer.Write(tail.fAuto);
            writer.Write(tail.es);
            writer.Write(tail.iqu);
            writer.Write((byte) 0);
        }

        /// <summary>
        /// The fields stay unset until an Export call runs ExportPart1.
        /// </summary>
        public BiffWorkbookExporter() {}
    }
}
