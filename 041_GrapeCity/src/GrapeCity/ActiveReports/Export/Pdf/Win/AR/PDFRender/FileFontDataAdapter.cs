/*
 * Reads a TrueType font for PDF export from a file, or from an offset within one. Each
 * CreateReader call opens its own read-only stream inside a FileTtfReader, which closes that
 * stream on dispose. CheckRetrieveFontData uses one reader to fill the inherited code pages and
 * metrics a single time. Later calls return early because the code pages are already set.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using GrapeCity.ActiveReports.Export.Pdf.Section.PDFRender;

namespace GrapeCity.ActiveReports.Export.Pdf.Win.AR.PDFRender
{
    /// <summary>
    /// Reads TTF fonts from a file
    /// </summary>
    internal sealed class FileFontDataAdapter : FontDataAdapter
    {
        private readonly FilePointer _fontFile;

        /// <summary>
        /// Initializes the new instance.
        /// </summary>
        public FileFontDataAdapter(FilePointer pointer)
        {
            _fontFile = pointer;
        }

        /// <summary>
        /// Initializes the new instance.
        /// </summary>
        /// <param name="fontFile">The file info. Can't be null</param>
        /// <exception cref="ArgumentNullException">If <paramref name="fontFile"/> is <b>null</b>.</exception>
        public FileFontDataAdapter(FileInfo fontFile)
        {
            if(fontFile == null)
                throw new ArgumentNullException("fontFile");

            _fontFile = new FilePointer(fontFile);
        }

        #region Overrides
        /// <summary>
        /// Gets a file reader interface to the font data.
        /// </summary>
        /// <returns></returns>
        public override ITtfReader CreateReader()
        {
            // Opens the file for shared reading and starts the table directory at the pointer's
            // offset. The caller owns the returned reader and must dispose it to close the stream.
            var reader = new FileTtfReader(_fontFile.File.Open(FileMode.Open, FileAccess.Read, FileShare.Read), _fontFile.Offset);
            return reader;
        }

        protected override void CheckRetrieveFontData()
        {
            if (_codePages != null)
                return;

            using(var reader = CreateReader())
            {
                _codePages = GetCodePages(reader);
                _metrics = new TtfOutlineMetric(reader);
            }
        }

        /// <summary>
        /// Dispose resources.
        /// </summary>
        public override void Dispose()
        {
        }

        #endregion

        /// <summary>
        /// Retrieves a list with supported code pages from the font file.
        /// </summary>
        /// <param name="reader">The file reader interface. Can't be null.</param>
        /// <returns>The list with supported code pages identifiers.</returns>
        internal static IList<int> GetCodePages(ITtfReader reader)
        {
            var ids = new List<int>();

            var os2Data = reader.ReadTable(TtfTableId.OS2);
            long rangeBits = 0;
            if (os2Data != null)
            {
                var version = Mot.GetUSHORT(os2Data, 0);
                int lowPart = 0;
                int highPart = 0;
                if (version > 0)
                {
                    // The two 32-bit code-page range words at offsets 78 and 82 exist only from
                    // OS/2 version 1. Version 0 leaves both at zero, so no code pages are
                    // reported.
                    lowPart = Mot.GetLONG(os2Data, 78);
                    highPart = Mot.GetLONG(os2Data, 82);
                }
                // Masking the low word stops sign extension. A lowPart of -2147483648 (bit 31 set)
                // adds 0x80000000, not a value with all upper bits set.
                rangeBits = ((long)highPart << 32) + ((long)lowPart & 0xFFFFFFFFL);
            }

            long rangeBit = 1;
            for (int i = 0; i < 64; i++)
            {
                // Bit i of the 64-bit mask maps to CodePagesList[i]; set bits whose entry is zero
                // are skipped.
                if ((rangeBits & rangeBit) != 0 && CodePagesList[i] != 0)
                {
                    ids.Add(CodePagesList[i]);
                }
                rangeBit <<= 1;
            }
            return ids.AsReadOnly();
        }

        /// <summary>
        /// True type font metrics.
        /// </summary>
        internal sealed class TtfOutlineMetric : OutlineMetricBase
        {
            public TtfOutlineMetric(ITtfReader reader)
            {
                if (reader == null)
                    throw new ArgumentNullException("reader");

                // Read in the "HEAD" table:
                var arr = reader.ReadTable(TtfTableId.HEAD);
                if (arr == null)
                    throw new Exception("Invalid TTF file, no HEAD table");

                // Units per em come from head offset 18. Every value scaled below uses x * 1000 /
                // emSquare, so xMax 2048 with emSquare 2048 gives 1000, and an emSquare of zero
                // throws DivideByZeroException.
                int emSquare = EMSquare = Mot.GetSHORT(arr, 18);
                short xMin = Mot.GetSHORT(arr, 36);
                short yMin = Mot.GetSHORT(arr, 38);
                short xMax = Mot.GetSHORT(arr, 40);
                short yMax = Mot.GetSHORT(arr, 42);

                // The rectangle's top holds yMax and its bottom holds yMin, so the box keeps the
                // font's upward y axis.
                FontBBox = Rectangle.FromLTRB(xMin * 1000 / emSquare, yMax * 1000 / emSquare, xMax * 1000 / emSquare, yMin * 1000 / emSquare);

                // Read in the "HHEA" table:
                arr = reader.ReadTable(TtfTableId.HHEA);
                if (arr == null)
                    throw new Exception("Invalid TTF file, no HHEA table");

                Ascent = Mot.GetSHORT(arr, 4) * 1000 / emSquare;
                DescentOrg = Mot.GetSHORT(arr, 6) * 1000 / emSquare;
                // The hhea descender is normally negative; DescentOrg keeps the sign and Descent
                // keeps the magnitude.
                Descent = Math.Abs(DescentOrg);
                LineGap = Mot.GetSHORT(arr, 8) * 1000 / emSquare;

                var caretRise = Mot.GetSHORT(arr, 18);
                var caretRun = Mot.GetSHORT(arr, 20);

                // Read in the "POST" table:
                arr = reader.ReadTable(TtfTableId.POST);
                if (arr == null)
                {
                    // Without a post table, the angle comes from the hhea caret slope: rise 1 and
                    // run 0 give 0 degrees, which is upright text.
                    ItalicAngle = Convert.ToInt32(-Math.Atan2(caretRun, caretRise) * 180 / Math.PI);
                }
                else
                {
                    var angleInt = Mot.GetSHORT(arr, 4);
                    var angleDecMantissa = Mot.GetUSHORT(arr, 6);

                    // Takes the integer part at post offset 4 plus the fraction word at offset 6,
                    // rounded to whole degrees. The underline values below stay in font units,
                    // unscaled.
                    ItalicAngle = Convert.ToInt32(angleInt + (angleDecMantissa / 16384.0d));
                    UnderscorePosition = Mot.GetSHORT(arr, 8);
                    UnderscoreSize = Mot.GetSHORT(arr, 10);
                    FixedPitch = (Mot.GetLONG(arr, 12) != 0);
                }

                // Read in the "OS/2" table:
                arr = reader.ReadTable(TtfTableId.OS2);
                if (arr == null)
                    throw new Exception("Invalid TTF file, no OS/2 table");

                var ver = Mot.GetUSHORT(arr, 0);
                StrikeOutSize = Mot.GetSHORT(arr, 26);
                StrikeOutPosition = Mot.GetSHORT(arr, 28);

                FirstChar = 32;
                LastChar = 255;

                // sCapHeight at offset 88 exists only from OS/2 version 2; older tables get 700
                // per 1000.
                if (ver > 1)
                {
                    CapHeight = Mot.GetSHORT(arr, 88) * 1000 / emSquare;
                }
                else
                {
                    CapHeight = 700; /*assume*/
                }

                // Indicate that initialization is good:
                Valid = true;
            }
        }

    }
}
