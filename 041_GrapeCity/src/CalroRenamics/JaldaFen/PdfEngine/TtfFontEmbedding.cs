/*
 * Builds TrueType font data for embedding, either as the complete font read through a GDI-backed
 * reader or as a subset that keeps only the glyphs a character list needs. GetFullFontFile reads
 * the raw font, uses GetFontData to cut one font out of a font collection, and gathers the Unicode
 * cmap, units per em and per-glyph advance widths. CreatePartialFontFile finds glyphs through the
 * format 4 cmap and follows composite glyphs to their components. It then writes a new font stream
 * table by table, reserving the table directory first and filling it in last. Both paths return a
 * TtfEmbeddingInfo that carries the stream together with the cmap, the symbol flag and the widths.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using CalroRenamics.JaldaFen.Ttf;
using GrapeCity.ActiveReports.Export.Pdf.Win.AR.PDFRender;
using GrapeCity.ActiveReports.Export.Pdf.Section.PDFRender;

namespace CalroRenamics.JaldaFen.PdfEngine
{
	internal sealed class TtfFontEmbedding
	{
		/// <summary>
		/// These name the component flag bits of a composite glyph record; the parsing loop in
		/// CreatePartialFontFile tests the same bit values as literals (1, 32, 8, 64 and 128).
		/// </summary>
		private const short ARG_1_AND_2_ARE_WORDS     = 0x0001;  /* 1 bit */
		private const short MORE_COMPONENTS           = 0x0020;  /* 1 bit */
		private const short WE_HAVE_A_SCALE           = 0x0008;  /* 1 bit */
		private const short WE_HAVE_A_TWO_BY_TWO      = 0x0080;  /* 1 bit */
		private const short WE_HAVE_AN_X_AND_Y_SCALE	 = 0x0040;  /* 1 bit */

        /// <summary>
        /// Carries the result of either embedding path: the font bytes plus the data read from
        /// them.
        /// </summary>
        public sealed class TtfEmbeddingInfo
        {
            public string NameInFontFile = "";
            /// <summary>
            /// GetFullFontFile rewinds this stream to position 0, but CreatePartialFontFile leaves
            /// it positioned at its end, so readers of a subset must seek back first.
            /// </summary>
            public MemoryStream Stream;
            public bool IsSymbolFont;
            /// <summary>
            /// True when a Microsoft Unicode format 4 cmap was found (full font), or when the
            /// subset is a symbol font or its characters cannot all be encoded in Windows-1252.
            /// </summary>
            public bool RequiresCidMapping = false;
            public MsUnicodeFormat4 CmapMs4;
            public int UnitsPerEm;
            /// <summary>
            /// Parallel to AdvanceGlyphs: AdvanceWidths[i] is the advance, in font units, of glyph
            /// AdvanceGlyphs[i].
            /// </summary>
            public int[] AdvanceWidths;
            public int[] AdvanceGlyphs;
        }
  
		
		/// <summary>
		/// Returns null if any table read throws, and throws if the read succeeds but yields no
		/// cmap; other missing tables only leave the matching info fields unset.
		/// </summary>
		public static TtfEmbeddingInfo GetFullFontFile( Font font ) 
		{
			using ( ITtfReader reader = new GdiTtfReader( font ) )
			{
                MemoryStream stream;
                byte[] cmapData, headData, hheaData, hmtxData, maxpData;
                try
                {
                    // The bytes read for the TTCF id go through GetFontData, which returns them
                    // unchanged unless they form a font collection, in which case only the font
                    // whose name matches is kept.
                    stream = new MemoryStream(GetFontData(reader.ReadTable(TtfTableId.TTCF), font.Name));
                    stream.Position = 0;
                    cmapData = reader.ReadTable(TtfTableId.CMAP);
                    headData = reader.ReadTable(TtfTableId.HEAD);
                    hheaData = reader.ReadTable(TtfTableId.HHEA);
                    hmtxData = reader.ReadTable(TtfTableId.HMTX);
                    maxpData = reader.ReadTable(TtfTableId.MAXP);
                }
                catch (Exception)
                {
                    return null;
                }

                // This check comes after the try block, so a missing cmap raises an exception
                // instead of returning null.
                if ( cmapData == null ) 
				{
					throw new Exception("Failed to read TTF file, or no CMAP table found");
				}
				
				var cmap = new CMapTable(cmapData, 0);
				var ms4 = cmap.GetMSUnicodeFormat4();
				var info = new TtfEmbeddingInfo {
					Stream = stream,
					IsSymbolFont = ms4 != null && ms4.bSymbolFont,
					RequiresCidMapping = (ms4 != null),
					CmapMs4 = ms4
				};

                if (headData != null)
                {
                    // unitsPerEm is the big-endian 16-bit value at byte 18 of the head table.
                    info.UnitsPerEm = Mot.GetUSHORT(headData, 18);
                }

                // Widths are filled only when all three tables are present; otherwise
                // AdvanceWidths and AdvanceGlyphs stay null.
                if (hheaData != null && hmtxData != null && maxpData != null)
				{
					var mp = new MaxpTable();
					mp.Read( maxpData, 0 );
					info.AdvanceWidths = new int[mp.numGlyphs];
					info.AdvanceGlyphs = new int[mp.numGlyphs];
					// numberOfHMetrics sits at byte 34 of hhea; hmtx holds that many 4-byte
					// records (advance then side bearing).
					int numHMetrics = Mot.GetUSHORT(hheaData, 34);
					for ( int i = 0; i < mp.numGlyphs; i++ )
					{
						info.AdvanceGlyphs[i] = i; 
                        // Glyphs past the last metric record reuse its advance: with numHMetrics
                        // 3, glyph 5 reads the record at byte (min(5,2))*4 = 8.
                        info.AdvanceWidths[i] = Mot.GetUSHORT(hmtxData, Math.Min(i, numHMetrics - 1) * 4);
					}
				}
				return info;
			}
		}

        /// <summary>
        /// Walks the collection header (tag at 0, font count at 8, per-font offsets from 12), and
        /// in each font's table directory finds its name table. It then compares every name record
        /// string with fontName. The first match is copied out as a standalone font. Null or empty
        /// input yields an empty array, and no match returns the input unchanged.
        /// </summary>
        private static byte[] GetFontData(byte[] fontData, string fontName)
        {
            if (fontData == null || fontData.Length == 0)
                return new byte[0];

            //check the file must be a collection of fonts
            if (Mot.GetULONG(fontData, 0) != Mot.GetULONG(Encoding.ASCII.GetBytes("ttcf"), 0))
            {
                // A plain font file (no ttcf tag) is returned as is.
                return fontData;
            }

            uint nFonts = Mot.GetULONG(fontData, 0x08);
            for (int i = 0; i < nFonts; ++i)
            {
                int offset = (int)Mot.GetULONG(fontData, 0x0c + i * 4);

                // Each font's offset table holds numTables at +4, and its 16-byte table records
                // start at +12 (tag, checksum, offset at +8, length at +12).
                ushort nTables = Mot.GetUSHORT(fontData, offset + 0x04);
                for (int j = 0; j < nTables; ++j)
                {
                    if (Mot.GetULONG(fontData, offset + 0x0C + j * 16) == Mot.GetULONG(Encoding.ASCII.GetBytes("name"), 0))
                    {
                        //get the name offset
                        int nameOffset = (int)Mot.GetULONG(fontData, offset + 0x14 + j * 16);

                        // The name table has count at +2 and the string storage offset at +4; its
                        // 12-byte name records start at +6.
                        ushort count = Mot.GetUSHORT(fontData, nameOffset + 0x02);
                        ushort stringOffset = Mot.GetUSHORT(fontData, nameOffset + 0x04);

                        //loop the name table
                        for (int k = 0; k < count; ++k)
                        {
                            // Within a record, platform is at +0, encoding at +2, length at +8 and
                            // string offset at +10; the name ID is not checked, so any record
                            // whose text equals fontName matches.
                            ushort platformID = Mot.GetUSHORT(fontData, nameOffset + 0x06 + k * 0x0C);
                            ushort encodingID = Mot.GetUSHORT(fontData, nameOffset + 0x08 + k * 0x0C);
                            ushort length = Mot.GetUSHORT(fontData, nameOffset + 0x0E + k * 0x0C);

                            // String offsets in name records are relative to the storage area,
                            // which is itself relative to the name table start.
                            int stringOffset1 = nameOffset + stringOffset + Mot.GetUSHORT(fontData, nameOffset + 0x10 + k * 0x0C);

                            // Platforms 0 and 3, and platform 2 with encoding 1, hold UTF-16BE
                            // strings; all others are read as ASCII.
                            bool isUnicode = platformID == 0 || platformID == 3 || platformID == 2 && encodingID == 1;
                            if ((isUnicode ? ReadUnicodeString(fontData, stringOffset1, length) : ReadStandardString(fontData, stringOffset1, length)) == fontName)
                            {
                                //copy the data to new memory stream

                                //calc total length
                                int dataLength = nTables * 16;
                                // Every table except the last is padded to a 4-byte boundary. For
                                // two tables of lengths 5 and 7 the size is 2*16 + 8 + 7 = 47,
                                // giving a 59-byte font.
                                for (int l = 0; l < nTables; ++l)
                                {
                                    int length1 = (int)Mot.GetULONG(fontData, offset + 0x18 + l * 16);
                                    dataLength += l < nTables - 1 ? (length1 + 3) & ~3 : length1;
                                }
                                byte[] newFontData = new byte[12 + dataLength];
                                // Copies the 12-byte offset table and the directory unchanged;
                                // only the table offsets are rewritten below.
                                Array.Copy(fontData, offset, newFontData, 0, 12 + nTables * 16);
                                int pos = 12 + nTables * 16;
                                for (int l = 0; l < nTables; ++l)
                                {
                                    int temp1 = (int)Mot.GetULONG(fontData, offset + 0x14 + l * 16);
                                    int length1 = (int)Mot.GetULONG(fontData, offset + 0x18 + l * 16);
                                    // The new offset field is at 12 + l*16 + 8 in the copied
                                    // directory; checksums and lengths keep their source values.
                                    Mot.SetULONG(newFontData, 0x14 + l * 16, (uint)pos);
                                    // Tables are packed in directory order. In the example above
                                    // the first starts at 44, ends at 49 and is padded to 52,
                                    // where the second starts.
                                    Array.Copy(fontData, temp1, newFontData, pos, length1);
                                    pos += length1;
                                    if (l < nTables - 1)
                                    {
                                        while ((pos & 3) != 0)
                                        {
                                            newFontData[pos] = 0;
                                            pos++;
                                        }
                                    }
                                }
                                return newFontData;
                            }
                        }
                        // Only the first name table of each font is searched before moving on to
                        // the next font in the collection.
                        break;
                    }
                }
            }
            return fontData;
        }

        /// <summary>
        /// Decodes as ASCII.
        /// </summary>
        private static string ReadStandardString(byte[] data, int offset, int length)
        {
            return System.Text.Encoding.ASCII.GetString(data, offset, length);
        }

        /// <summary>
        /// Decodes big-endian UTF-16 code units; an odd byte length drops the last byte.
        /// </summary>
        private static string ReadUnicodeString(byte[] data, int offset, int length)
        {
            length /= 2;
            
            StringBuilder stringBuilder = new StringBuilder(length);
            for (int i = 0; i < length; i++)
            {
                int num = (data[offset] << 8) + data[offset + 1];
                offset += 2;
                stringBuilder.Append((char)num);
            }
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Returns false for an empty list, for any code above 0xFFFF, or for any character
        /// Win1252Encode rejects with -1.
        /// </summary>
        private static bool CanEncodeWinAnsi(IList<uint> charList)
        {
            if (charList.Count == 0)
                return false;
            foreach (uint ch in charList)
            {
                if (ch > 65535)
                    return false;
                if (Win1252.Win1252Encode((char)ch) == -1)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Returns null when maxp, head, loca or glyf is missing, or when the cmap has no format 4
        /// subtable, and throws when no cmap can be read. An empty charList with buildEmpty false
        /// keeps every glyph. Otherwise only the glyphs for the characters (after glyphMap
        /// substitution), their components and glyphs 0 and 1 are kept. Glyph numbers are
        /// preserved: dropped glyphs stay in loca with zero length, so maxp and hmtx are written
        /// unchanged.
        /// </summary>
        public static TtfEmbeddingInfo CreatePartialFontFile(string newFontName, IList<uint> charList, ITtfReader reader, IDictionary<ushort, ushort> glyphMap, bool buildEmpty)
        {
            List<TtfTableId> tables = new List<TtfTableId> { TtfTableId.CVT, TtfTableId.FPGM, TtfTableId.HHEA, TtfTableId.HMTX, TtfTableId.PREP, TtfTableId.GLYF, 
                TtfTableId.LOCA, TtfTableId.CMAP, TtfTableId.POST, TtfTableId.OS2, TtfTableId.HEAD, TtfTableId.MAXP, TtfTableId.NAME };

            // Only tables that are in the fixed list and present in the source are written; this
            // dictionary's size becomes the output table count.
            Dictionary<TtfTableId, TableEntry> dictionary = new Dictionary<TtfTableId, TableEntry>();
            foreach (TableEntry entry in reader.Tables)
            {
                if (tables.Contains(entry.TableId))
                    dictionary.Add(entry.TableId, entry);
            }
            var embeddingInfo = new TtfEmbeddingInfo();
            byte[] cmapData;
            if ((cmapData = reader.ReadTable(TtfTableId.CMAP)) == null)
                throw new Exception("Failed to read TTF file, or no CMAP table found");
            if (!dictionary.ContainsKey(TtfTableId.MAXP) || !dictionary.ContainsKey(TtfTableId.HEAD) || (!dictionary.ContainsKey(TtfTableId.LOCA)  || !dictionary.ContainsKey(TtfTableId.GLYF)))
                return null;
            CMapTable cmapTable = new CMapTable(cmapData, 0);
            List<int> indexList = new List<int>();
            HashSet<int> intSet = new HashSet<int>();
            MaxpTable maxpTable = new MaxpTable();
            byte[] maxpData = reader.ReadTable(TtfTableId.MAXP);
            maxpTable.Read(maxpData, 0);
            int glyphCount = maxpTable.numGlyphs;
            // Sorting lets the OS/2 first and last character fields be taken from the two ends of
            // the list, and gives the partial cmap ascending codes.
            if (charList.Count > 0)
            {
                List<uint> uintList = new List<uint>(charList);
                uintList.Sort();
                charList = uintList;
            }

            MsUnicodeFormat4 msUnicodeFormat4 = cmapTable.GetMSUnicodeFormat4();
            if (msUnicodeFormat4 != null)
            {
                bool bSymbolFont = msUnicodeFormat4.bSymbolFont;
                int count = charList.Count;
                // An empty list with buildEmpty false means the whole font: every glyph index is
                // kept.
                if (count == 0 && !buildEmpty)
                {
                    for (int index = 0; index < glyphCount; ++index)
                    {
                        indexList.Add(index);
                        intSet.Add(index);
                    }
                }
                else
                {
                    indexList.Add(0);
                    intSet.Add(0);
                    indexList.Add(1);
                    intSet.Add(1);
                    for (int index1 = 0; index1 < count; ++index1)
                    {
                        int glyphIndex = msUnicodeFormat4.GetGlyphIndex(charList[index1]);
                        ushort mappedIndex;
                        // A glyphMap entry replaces the glyph the cmap gives for a character with
                        // another glyph.
                        if (glyphMap != null && glyphMap.TryGetValue((ushort)glyphIndex, out mappedIndex))
                            glyphIndex = mappedIndex;
                        // Unmapped characters (-1) and glyphs already selected are skipped, so
                        // indexList has no duplicates and intSet mirrors it.
                        if (glyphIndex != -1 && !intSet.Contains(glyphIndex))
                        {
                            indexList.Add(glyphIndex);
                            intSet.Add(glyphIndex);
                        }
                    }
                }
                // && binds tighter than ||, so symbol fonts always need CID mapping, while other
                // fonts need it only when buildEmpty is false and the characters do not all fit
                // Windows-1252.
                embeddingInfo.RequiresCidMapping = bSymbolFont || !CanEncodeWinAnsi(charList) && !buildEmpty;
                if (embeddingInfo.RequiresCidMapping)
                    dictionary.Remove(TtfTableId.CMAP);
                var memoryStream = new MemoryStream();
                int count1 = dictionary.Count;
                new OffsetTable(count1).Write(memoryStream);
                // Zero bytes reserve room for the 16-byte directory records, which are written at
                // offset 12 once all table positions are known.
                var buffer = new byte[16 * count1];
                memoryStream.Write(buffer, 0, buffer.Length);
                var directoryBuilder = new DirectoryBuilder();
                var tempMemoryStream = new MemoryStream();
                // indexToLocFormat 1 means loca holds 32-bit offsets; otherwise it holds 16-bit
                // offsets stored as half the byte offset.
                bool isLongOffset = new HeadTable(reader.ReadTable(TtfTableId.HEAD), 0).indexToLocFormat == 1;
                var list = new List<uint>();
                byte[] locaData = reader.ReadTable(TtfTableId.LOCA);
                uint glyfOffset = 0;
                // When every glyph is kept, glyf is read once and glyphs are addressed by their
                // start offset; otherwise each glyph is read separately and starts at 0.
                byte[] fontProgram = charList.Count == 0 && !buildEmpty ? reader.ReadTable(TtfTableId.GLYF) : null;
                // indexList.Count is read on every pass, so component glyphs appended below are
                // scanned too, which brings in nested composites. For example, if glyph 36 is
                // built from glyphs 3 and 80, both are appended and then checked.
                for (int index1 = 0; index1 < indexList.Count; ++index1)
                {
                    int index2 = indexList[index1];
                    uint start, end;
                    if (isLongOffset)
                    {
                        start = Mot.GetULONG(locaData, 4 * index2);
                        end = Mot.GetULONG(locaData, 4 * (index2 + 1));
                    }
                    else
                    {
                        start = 2U * Mot.GetUSHORT(locaData, 2 * index2);
                        end = 2U * Mot.GetUSHORT(locaData, 2 * (index2 + 1));
                    }

                    var length1 = end - start;
                    var fontProgram1 = fontProgram ?? reader.ReadTable(TtfTableId.GLYF, (int)start, (int)length1);
                    var glyphPos = (int)(fontProgram == null ? 0U : start);
                    // A glyph whose numberOfContours is -1 is composite; empty glyphs (zero
                    // length) are skipped.
                    if (fontProgram1.Length != 0 && glyphPos < fontProgram1.Length && Mot.GetSHORT(fontProgram1, glyphPos) == -1)
                    {
                        // Skips numberOfContours and the four bounding box values to reach the
                        // first component record.
                        glyphPos += 10;
                        short componentFlags;
                        do
                        {
                            componentFlags = Mot.GetSHORT(fontProgram1, glyphPos);
                            glyphPos += 2;
                            ushort componentGlyph = Mot.GetUSHORT(fontProgram1, glyphPos);
                            if (!intSet.Contains(componentGlyph))
                            {
                                indexList.Add(componentGlyph);
                                intSet.Add(componentGlyph);
                            }
                            glyphPos += 2;
                            // Bit 1 set means the two offset arguments are 16-bit words (4 bytes);
                            // otherwise they are bytes (2 bytes).
                            if (((int)componentFlags & 1) != 0)
                            {
                                glyphPos += 4;
                            }
                            else
                            {
                                glyphPos += 2;
                            }
                            // Bits 8, 64 and 128 select a single scale (2 bytes), separate x and y
                            // scales (4 bytes) or a 2x2 matrix (8 bytes).
                            if (((int)componentFlags & 8) != 0)
                            {
                                glyphPos += 2;
                            }
                            else if (((int)componentFlags & 64) != 0)
                            {
                                glyphPos += 4;
                            }
                            else if (((int)componentFlags & 128) != 0)
                            {
                                glyphPos += 8;
                            }
                        }
                        while (((int)componentFlags & 32) != 0);
                    }
                }
                // Glyph data is written in glyph-index order, and each index gets a loca entry.
                // With 4 glyphs, keeping 0 and 2 of lengths 10 and 20, the offsets are 0, 10, 10,
                // 30 and the final entry adds 30.
                for (int index2 = 0; index2 < glyphCount; ++index2)
                {
                    if (intSet.Contains(index2))
                    {
                        uint start, end;
                        if (isLongOffset)
                        {
                            start = Mot.GetULONG(locaData, 4 * index2);
                            end = Mot.GetULONG(locaData, 4 * (index2 + 1));
                        }
                        else
                        {
                            start = 2U * Mot.GetUSHORT(locaData, 2 * index2);
                            end = 2U * Mot.GetUSHORT(locaData, 2 * (index2 + 1));
                        }
                        uint glyphLength = end - start;
                        byte[] glyphData = reader.ReadTable(TtfTableId.GLYF, (int)start, (int)glyphLength);
                        list.Add(glyfOffset);
                        glyfOffset += glyphLength;
                        tempMemoryStream.Write(glyphData, 0, (int)glyphLength);
                    }
                    else
                        list.Add(glyfOffset);
                }
                // The closing entry gives loca its glyphCount + 1 offsets, so the last glyph's
                // length can be computed.
                list.Add(glyfOffset);
                TableEntry tableEntry;
                // The name table is rebuilt so the subset carries newFontName instead of the
                // source font's names, with a fixed Regular style string.
                if (dictionary.TryGetValue(TtfTableId.NAME, out tableEntry))
                {
                    var nameTableBuilder = new NameTableBuilder();
                    nameTableBuilder.Add(1, 0, 0, 3, newFontName);
                    nameTableBuilder.Add(1, 0, 0, 4, newFontName);
                    nameTableBuilder.Add(1, 0, 0, 6, newFontName);
                    nameTableBuilder.Add(3, 1, 1033, 1, newFontName);
                    nameTableBuilder.Add(3, 1, 1033, 2, "Regular");
                    nameTableBuilder.Add(3, 1, 1033, 3, newFontName);
                    nameTableBuilder.Add(3, 1, 1033, 4, newFontName);
                    nameTableBuilder.Add(3, 1, 1033, 6, newFontName);

                    var array = nameTableBuilder.BuildTable();
                    var length2 = (uint)array.Length;
                    // Each directory record reuses the source table's tag and checksum, with the
                    // position and length of the newly written data.
                    directoryBuilder.Add(tableEntry.Tag, tableEntry.Checksum, (uint)memoryStream.Position, length2);
                    memoryStream.Write(array, 0, (int)length2);
                    WriteDwordAlign(memoryStream);
                }
                byte[] data;
                if (dictionary.TryGetValue(TtfTableId.CVT, out tableEntry))
                {
                    var position = (uint)memoryStream.Position;
                    data = reader.ReadTable(TtfTableId.CVT);
                    directoryBuilder.Add(tableEntry.Tag, tableEntry.Checksum, position, (uint)data.Length);
                    memoryStream.Write(data, 0, data.Length);
                    WriteDwordAlign(memoryStream);
                }
                if (dictionary.TryGetValue(TtfTableId.FPGM, out tableEntry))
                {
                    var position = (uint)memoryStream.Position;
                    data = reader.ReadTable(TtfTableId.FPGM);
                    directoryBuilder.Add(tableEntry.Tag, tableEntry.Checksum, position, (uint)data.Length);
                    memoryStream.Write(data, 0, data.Length);
                    WriteDwordAlign(memoryStream);
                }
                var data1 = reader.ReadTable(TtfTableId.HHEA);
                var data2 = reader.ReadTable(TtfTableId.HMTX);
                if (dictionary.TryGetValue(TtfTableId.HHEA, out tableEntry))
                {
                    var position = (uint)memoryStream.Position;
                    directoryBuilder.Add(tableEntry.Tag, tableEntry.Checksum, position, tableEntry.Length);
                    // numberOfHMetrics from hhea, as in GetFullFontFile.
                    int uShort = Mot.GetUSHORT(data1, 34);
                    byte[] data3 = new byte[maxpTable.numGlyphs * 4];
                    // Expands hmtx into one 4-byte record per glyph, filling glyphs past
                    // numberOfHMetrics with a copy of the last record so any glyph index can be
                    // looked up directly.
                    Array.Copy(data2, 0, data3, 0, uShort * 4);
                    int glyphsWithoutMetrics = maxpTable.numGlyphs - uShort;
                    int destinationIndex = uShort * 4;
                    int sourceIndex = (uShort - 1) * 4;
                    for (int sourceIndex1 = 0; sourceIndex1 < glyphsWithoutMetrics; sourceIndex1++)
                    {
                        Array.Copy(data3, sourceIndex, data3, destinationIndex, 4);
                        destinationIndex += 4;
                    }
                    // Gathers the metric records of the kept glyphs in indexList order, so record
                    // i belongs to AdvanceGlyphs[i].
                    byte[] destinationArray1 = new byte[indexList.Count * 4];
                    destinationIndex = 0;
                    for (int index2 = 0; index2 < indexList.Count; ++index2)
                    {
                        int sourceIndex1 = indexList[index2];
                        Array.Copy(data3, sourceIndex1 * 4, destinationArray1, destinationIndex, 4);
                        destinationIndex += 4;
                    }
                    int num5 = 0;
                    sourceIndex = (indexList.Count - 1) * 4;
                    // Counts trailing records whose advance bytes equal the previous record's.
                    for (int index2 = 1; index2 < indexList.Count && destinationArray1[sourceIndex] == destinationArray1[sourceIndex - 4] && destinationArray1[sourceIndex + 1] == destinationArray1[sourceIndex - 4 + 1]; ++index2)
                    {
                        sourceIndex -= 4;
                        ++num5;
                    }
                    // The count is reset to zero here, so num6 equals indexList.Count and
                    // destinationArray2 holds every 4-byte record of destinationArray1.
                    num5 = 0;
                    var num6 = indexList.Count - num5;
                    byte[] destinationArray2 = new byte[num6 * 4 + num5 * 2];
                    Array.Copy(destinationArray1, 0, destinationArray2, 0, num6 * 4);
                    destinationIndex = num6 * 4;
                    sourceIndex = num6 * 4 + 2;
                    for (int index2 = 0; index2 < num5; ++index2)
                    {
                        destinationArray2[destinationIndex] = destinationArray1[sourceIndex];
                        destinationArray2[destinationIndex + 1] = destinationArray1[sourceIndex + 1];
                        destinationIndex += 2;
                        sourceIndex += 4;
                    }
                    embeddingInfo.AdvanceWidths = new int[indexList.Count];
                    for (int index2 = 0; index2 < indexList.Count; ++index2)
                        embeddingInfo.AdvanceWidths[index2] = Mot.GetUSHORT(destinationArray2, index2 * 4);
                    embeddingInfo.AdvanceGlyphs = indexList.ToArray();
                    // The hhea bytes are written unchanged, and hmtx below is written whole, which
                    // stays valid because glyph numbering is not changed.
                    memoryStream.Write(data1, 0, data1.Length);
                    WriteDwordAlign(memoryStream);
                }
                if (dictionary.TryGetValue(TtfTableId.HMTX, out tableEntry))
                {
                    var position = (uint)memoryStream.Position;
                    directoryBuilder.Add(tableEntry.Tag, tableEntry.Checksum, position, (uint)data2.Length);
                    memoryStream.Write(data2, 0, data2.Length);
                    WriteDwordAlign(memoryStream);
                }
                if (dictionary.TryGetValue(TtfTableId.PREP, out tableEntry))
                {
                    var position = (uint)memoryStream.Position;
                    byte[] data3 = reader.ReadTable(TtfTableId.PREP);
                    directoryBuilder.Add(tableEntry.Tag, tableEntry.Checksum, position, (uint)data3.Length);
                    memoryStream.Write(data3, 0, data3.Length);
                    WriteDwordAlign(memoryStream);
                }
                if (dictionary.TryGetValue(TtfTableId.GLYF, out tableEntry))
                {
                    var position = (uint)memoryStream.Position;
                    byte[] data3 = tempMemoryStream.ToArray();
                    var length2 = (uint)data3.Length;
                    directoryBuilder.Add(tableEntry.Tag, tableEntry.Checksum, position, length2);
                    memoryStream.Write(data3, 0, (int)length2);
                    WriteDwordAlign(memoryStream);
                }
                if (dictionary.TryGetValue(TtfTableId.LOCA, out tableEntry))
                {
                    var position = (uint)memoryStream.Position;
                    // loca has list.Count entries of 4 or 2 bytes depending on the format taken
                    // from head.
                    var locaLength = isLongOffset ? (uint)(list.Count * 4) : (uint)(list.Count * 2);
                    directoryBuilder.Add(tableEntry.Tag, tableEntry.Checksum, position, locaLength);
                    for (int index2 = 0; index2 < list.Count; ++index2)
                    {
                        uint locaOffset = list[index2];
                        if (isLongOffset)
                        {
                            memoryStream.WriteByte((byte)(((int)locaOffset >> 24) & byte.MaxValue));
                            memoryStream.WriteByte((byte)(((int)locaOffset >> 16) & byte.MaxValue));
                            memoryStream.WriteByte((byte)(((int)locaOffset >> 8) & byte.MaxValue));
                            memoryStream.WriteByte((byte)((int)locaOffset & byte.MaxValue));
                        }
                        else
                        {
                            // Short loca stores half the byte offset; source offsets in this
                            // format are doubled values, so the summed offsets stay even.
                            locaOffset /= 2U;
                            memoryStream.WriteByte((byte)(((int)locaOffset >> 8) & byte.MaxValue));
                            memoryStream.WriteByte((byte)((int)locaOffset & byte.MaxValue));
                        }
                    }
                    WriteDwordAlign(memoryStream);
                }
                // Present only when CID mapping is not needed.
                if (dictionary.TryGetValue(TtfTableId.CMAP, out tableEntry))
                {
                    var msUnicodeFormat41 = cmapTable.GetMSUnicodeFormat4();
                    var intList = new List<int>();
                    for (int index2 = 0; index2 < charList.Count; ++index2)
                    {
                        int glyphIndex = msUnicodeFormat41.GetGlyphIndex(charList[index2]);
                        ushort mappedIndex;
                        if (glyphMap != null && glyphMap.TryGetValue((ushort)glyphIndex, out mappedIndex))
                            glyphIndex = mappedIndex;
                        // Characters without a glyph map to glyph 0.
                        if (glyphIndex == -1)
                            glyphIndex = 0;
                        intList.Add(glyphIndex);
                    }
                    // When the whole font is kept, the source format 4 subtable is written as is;
                    // otherwise a new one maps only the listed characters.
                    MsUnicodeFormat4 newCMapEncoding = charList.Count == 0 && !buildEmpty ? msUnicodeFormat41 : MsUnicodeFormat4.CreatePartialTable(charList, intList);
                    WriteCmapTableN(tableEntry, memoryStream, directoryBuilder, newCMapEncoding);
                }
                if (dictionary.TryGetValue(TtfTableId.POST, out tableEntry))
                {
                    var position = (uint)memoryStream.Position;
                    // The source post table is replaced with the builder's empty one.
                    var postTableBuilder = PostTableBuilder.CreateEmptyPostTable();
                    var size = postTableBuilder.Size;
                    directoryBuilder.Add(tableEntry.Tag, tableEntry.Checksum, position, size);
                    memoryStream.Write(postTableBuilder.Data, 0, (int)postTableBuilder.Size);
                    WriteDwordAlign(memoryStream);
                }
                if (dictionary.TryGetValue(TtfTableId.OS2, out tableEntry))
                {
                    var position = (uint)memoryStream.Position;
                    byte[] data3 = reader.ReadTable(TtfTableId.OS2);
                    directoryBuilder.Add(tableEntry.Tag, tableEntry.Checksum, position, (uint)data3.Length);
                    if (charList.Count != 0)
                    {
                        // usFirstCharIndex (offset 64) and usLastCharIndex (offset 66) are set to
                        // the smallest and largest listed codes, since charList is sorted; the
                        // cast keeps only the low 16 bits.
                        Mot.SetUSHORT(data3, 64, (ushort)charList[0]);
                        Mot.SetUSHORT(data3, 66, (ushort)charList[charList.Count - 1]);
                    }
                    memoryStream.Write(data3, 0, data3.Length);
                    WriteDwordAlign(memoryStream);
                }
                if (dictionary.TryGetValue(TtfTableId.HEAD, out tableEntry))
                {
                    var position = (uint)memoryStream.Position;
                    byte[] data3 = reader.ReadTable(TtfTableId.HEAD);
                    // Same head offset 18 as in GetFullFontFile.
                    embeddingInfo.UnitsPerEm = Mot.GetUSHORT(data3, 18);
                    directoryBuilder.Add(tableEntry.Tag, tableEntry.Checksum, position, (uint)data3.Length);
                    memoryStream.Write(data3, 0, data3.Length);
                    WriteDwordAlign(memoryStream);
                }
                if (dictionary.TryGetValue(TtfTableId.MAXP, out tableEntry))
                {
                    var position = (uint)memoryStream.Position;
                    // maxp keeps the source numGlyphs, matching the full-length loca and hmtx.
                    var length2 = (uint)maxpData.Length;
                    directoryBuilder.Add(tableEntry.Tag, tableEntry.Checksum, position, length2);
                    memoryStream.Write(maxpData, 0, (int)length2);
                    WriteDwordAlign(memoryStream);
                }

                // The directory is written into the space reserved after the 12-byte offset table,
                // then the position is restored to the end of the data.
                var position1 = memoryStream.Position;
                memoryStream.Position = 12L;
                var buffer2 = directoryBuilder.BuildTable();
                memoryStream.Write(buffer2, 0, buffer2.Length);
                memoryStream.Position = position1;
                tempMemoryStream.Close();
                embeddingInfo.Stream = memoryStream;
                embeddingInfo.IsSymbolFont = bSymbolFont;
                embeddingInfo.CmapMs4 = msUnicodeFormat4;
                return embeddingInfo;
            }
            // Without a format 4 Unicode subtable no subset is built.
            return null;
        }

		
		/// <summary>
		/// Pads with zero bytes to the next multiple of 4; subtraction binds tighter than &amp;, so
		/// at position 13 it writes (4-13)&amp;3 = 3 bytes, reaching 16.
		/// </summary>
		private static void WriteDwordAlign(Stream ttfStream) 
		{
			if ((ttfStream.Position & 3) != 0) 
			{
				var num = (int)(4L - ttfStream.Position & 3);
				for (var i = 0; i < num; i++) 
				{
					ttfStream.WriteByte( 0 );
				}
			}
		}


        /// <summary>
        /// Writes a cmap with two subtables: a Macintosh (platform 1, encoding 0) format 0 table at
        /// offset 20 whose 256 glyph ids are all zero, then the Windows Unicode (platform 3,
        /// encoding 1) format 4 table at offset 282. The directory length is derived from the
        /// format 4 length plus the header and a 256-byte block.
        /// </summary>
        private static void WriteCmapTableN(TableEntry entry, Stream ttfStream, DirectoryBuilder directoryBuilder, MsUnicodeFormat4 newCMapEncoding)
        {
            const int startOffset = 20;
            var position = (uint)ttfStream.Position;
            var length = 20 + newCMapEncoding.length + 0x100;
            directoryBuilder.Add(entry.Tag, entry.Checksum, position, (uint)length);
            // Version 0, then 2 encoding records.
            ttfStream.WriteByte( 0);
            ttfStream.WriteByte( 0);
            ttfStream.WriteByte( 0);
            ttfStream.WriteByte( 2);
            ttfStream.WriteByte( 0);
            ttfStream.WriteByte( 1);
            ttfStream.WriteByte( 0);
            ttfStream.WriteByte( 0);
            ttfStream.WriteByte( ((startOffset >> 24) & 0xFF));
            ttfStream.WriteByte( ((startOffset >> 16) & 0xFF));
            ttfStream.WriteByte( ((startOffset >> 8) & 0xFF));
            ttfStream.WriteByte( (startOffset & 0xFF));
            // Platform 3, encoding 1, and below its offset: 20 plus the 262-byte format 0
            // subtable.
            ttfStream.WriteByte( 0);
            ttfStream.WriteByte( 3);
            ttfStream.WriteByte( 0);
            ttfStream.WriteByte( 1);

            const int offsetNew = startOffset + 262;
            ttfStream.WriteByte( ((offsetNew >> 24) & 0xFF));
            ttfStream.WriteByte( ((offsetNew >> 16) & 0xFF));
            ttfStream.WriteByte( ((offsetNew >> 8) & 0xFF));
            ttfStream.WriteByte( (offsetNew & 0xFF));

            // Format 0 subtable header: format 0, length 262 (0x0106), language 0, then 256 glyph
            // ids.
            ttfStream.WriteByte( 0);
            ttfStream.WriteByte( 0);
            ttfStream.WriteByte( 1);
            ttfStream.WriteByte( 6);
            ttfStream.WriteByte( 0);
            ttfStream.WriteByte( 0);
            for (var i = 0; i < 0x100; i++)
            {
                ttfStream.WriteByte( 0);
            }
            newCMapEncoding.Write( ttfStream );
            WriteDwordAlign( ttfStream );

        }
	}
}
