/*
 * Reads raw TrueType table data for a GDI+ Font through GDI's GetFontData. The constructor selects
 * the font's HFONT into the HDC of a 1×1 bitmap's Graphics and keeps that HDC for the reader's
 * lifetime. Both ReadTable overloads and Tables query through it, and Dispose undoes the setup in
 * reverse. Construction throws when GDI cannot return data for the font, after one retry with a
 * symbol charset replaced.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using GrapeCity.ActiveReports.Export.Pdf.Win.AR.PDFRender;
using CalroRenamics.JaldaFen.PdfEngine.PdfUtil;
using CalroRenamics.JaldaFen.PdfEngine;

namespace GrapeCity.ActiveReports.Export.Pdf.Section.PDFRender
{
    internal sealed class GdiTtfReader : ITtfReader
    {
        private const int SymbolCharset = 2;
        private const int DefaultCharset = 1;

        public GdiTtfReader(Font font)
        {
            _hFontPtr = (SafeGdiObject) font.ToHfont();
            _bitmap = new Bitmap(1, 1);
            _refGraphics = Graphics.FromImage(_bitmap);
            _hdc = _refGraphics.GetHdc();
            // The previous font is kept in _oldFont so Dispose can select it back before the HDC
            // is released.
            _oldFont = PdfUnsafe.SelectObject(_hdc, (IntPtr) _hFontPtr);
            CheckCanReadData(_hdc, font, out _cachedFont);
        }

        private void CheckCanReadData(IntPtr hdc, Font font, out IntPtr newFont)
        {
            newFont = IntPtr.Zero;
            // Asking for table 0 with a zero-length buffer returns the size of the whole font
            // data, or GDI_ERROR (uint.MaxValue) when the data cannot be read.
            if (PdfUnsafe.GetFontDataSize(hdc, 0, 0, IntPtr.Zero, 0) != uint.MaxValue)
            {
                return;
            }

            PdfUnsafe.LOGFONT logFont = new PdfUnsafe.LOGFONT();
            font.ToLogFont(logFont, _refGraphics);
            // A symbol-charset font is recreated with the default charset and selected into the
            // HDC. If its data becomes readable, the new handle stays selected and is deleted in
            // Dispose.
            if (logFont.lfCharSet == SymbolCharset)
            {
                logFont.lfCharSet = DefaultCharset;
                newFont = PdfUnsafe.CreateFontIndirect(logFont);
                if (newFont != IntPtr.Zero)
                {
                    PdfUnsafe.SelectObject(hdc, newFont);
                    if (PdfUnsafe.GetFontDataSize(hdc, 0, 0, IntPtr.Zero, 0) != uint.MaxValue)
                    {
                        return;
                    }
                }
            }

            if (string.IsNullOrEmpty(font.Name))
            {
                throw new InvalidOperationException("Cannot read the file");
            }

            throw new InvalidOperationException("Cannot read the file for font: " + font.Name);
        }

        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }

            _disposed = true;
            // Selecting the old font back first detaches the HFONT from the HDC before the handles
            // are released.
            if ((IntPtr) _hFontPtr != IntPtr.Zero)
            {
                PdfUnsafe.SelectObject(_hdc, _oldFont);
                _refGraphics.ReleaseHdc(_hdc);
                _refGraphics.Dispose();
                _hFontPtr.Dispose();
                if (_cachedFont != IntPtr.Zero)
                {
                    PdfUnsafe.DeleteObject(_cachedFont);
                }

                _bitmap.Dispose();
            }
        }

        public byte[] ReadTable(TtfTableId tableId)
        {
            // GDI_ERROR here means the table is absent or unreadable, which gives null instead of
            // an exception. A table of size zero gives an empty array.
            uint size = PdfUnsafe.GetFontDataSize(_hdc, (int) tableId, 0, IntPtr.Zero, 0);
            if (size == uint.MaxValue)
            {
                return null;
            }

            return ReadTable(tableId, 0, (int) size);
        }

        public byte[] ReadTable(TtfTableId tableId, int offset, int len)
        {
            // A zero length returns an empty array without calling GDI.
            if (len == 0)
            {
                return new byte[0];
            }

            byte[] data = new byte[len];
            if (PdfUnsafe.GetFontData(_hdc, (int) tableId, offset, data, len) == uint.MaxValue)
            {
                throw new InvalidOperationException("Failed to read font data");
            }

            return data;
        }

        public IList<TableEntry> Tables
        {
            get
            {
                if (_tables != null)
                {
                    return _tables;
                }

                // Reads the 12-byte offset table at the start of the font: a 4-byte version, with
                // the table count at offset 4.
                byte[] dir = ReadTable(TtfTableId.Common, 0, 12);
                if (dir.Length != 12)
                {
                    throw new ArgumentException("Invalid file format");
                }

                var dirTag = Mot.GetLONG(dir, 0);
                // 0x00010000 is the TrueType sfnt version, so fonts carrying any other signature
                // are rejected.
                if (dirTag != 0x00010000)
                {
                    throw new ArgumentException("Invalid file format (signature)");
                }

                var num = Mot.GetUSHORT(dir, 4);
                // Table records follow the header at 16 bytes each; for example, 12 tables means
                // 192 bytes read from offset 12.
                var dataTabs = ReadTable(TtfTableId.Common, 12, num*16);
                if (num*16 != dataTabs.Length)
                {
                    throw new ArgumentException("Invalid file format (tables catalog)");
                }

                var tableEntries = new List<TableEntry>();
                for (var i = 0; i < num; i++)
                {
                    var tabEntry = new TableEntry(dataTabs, i*16);
                    tableEntries.Add(tabEntry);
                }

                // Once parsed successfully, the list is cached read-only and reused on later
                // calls.
                return _tables = tableEntries.AsReadOnly();
            }
        }

        private readonly Bitmap _bitmap;
        private readonly Graphics _refGraphics;
        private readonly IntPtr _hdc;
        private readonly IntPtr _oldFont;
        private readonly IntPtr _cachedFont;
        private readonly SafeGdiObject _hFontPtr;
        private bool _disposed;
        private IList<TableEntry> _tables;
    }
}
