/*
 * Holds a cmap format 4 subtable as parallel per-segment arrays, maps character codes to glyph
 * indices, and can build and serialize a reduced table. CMapTable fills the fields from font data,
 * and CreatePartialTable builds them from sorted character and glyph lists. Write emits the fields
 * in the same order the reader expects. Lookups return -1 for any code not covered, and the posSeg
 * overload lets a caller resume a segment scan where the last match was found.
 */
using System;
using System.IO;
using System.Collections.Generic;

using GrapeCity.ActiveReports.Export.Pdf.Win.AR.PDFRender;

namespace CalroRenamics.JaldaFen.Ttf
{
	/// <summary>
	/// Type 4 Encoding table: used for Unicode BMP (&lt;=0xFFFF)
	/// </summary>
	internal class MsUnicodeFormat4
	{
		/// <summary>
		/// Set when the subtable's encodingID was 0. Lookup then also matches codes against
		/// segments whose start has 0xF0 as its high byte.
		/// </summary>
		public bool bSymbolFont;

        public ushort[]	endCount;

        public ushort entrySelector;
        public ushort format;
        // This is the array, GlyphIndices
        public ushort[]	glyphIdArray;

        public short[] idDelta;
        public ushort[]	idRangeOffset;
        public ushort language;
        public ushort length;
        public ushort rangeShift;
        public ushort searchRange;
        public ushort segCountX2;
        public ushort[]	startCount;

		public int SegmentCount
		{
			get
			{
				return (int)segCountX2/2;
			}
		}

		/// <summary>
		/// There is no bounds check, so segmentIndex must be below SegmentCount.
		/// </summary>
		public void GetCharRange(int segmentIndex, out ushort start, out ushort end)
		{
			start	=	startCount[segmentIndex];
			end		=	endCount[segmentIndex];
		}

        public virtual int GetGlyphIndex(uint ch)
        {
            int posSeg = 0;
            return GetGlyphIndex(ch, ref posSeg);
		}

        /// <summary>
        /// Scans segments linearly starting at posSeg, so a posSeg past the right segment misses it
        /// and yields -1. On success posSeg is set to the matching segment; on failure it is left
        /// as passed in.
        /// </summary>
        public virtual int GetGlyphIndex(uint ch, ref int posSeg)
        {
            if (ch > 0xFFFF) return -1; // fail - format 12 table

            int segCount = segCountX2 / 2;
            int glyphIndex = -1;
            int seg;
            for (seg = posSeg; seg < segCount; seg++)
            {
                ushort code = (ushort) ch;
                // For symbol fonts a code such as 0x41 becomes 0xF041 when tested against a
                // segment starting at 0xF0xx. code is recomputed for each segment, so other
                // segments see the plain value.
                if (bSymbolFont && (startCount[seg] & 0xFF00) == 0xF000) code |= 0xF000;

                ushort end = endCount[seg]; 
                ushort start = startCount[seg];

                if (code >= start && code <= end)
                {
                    if (idRangeOffset[seg] == 0)
                    {
                        // Direct mapping: glyph = code + idDelta modulo 65536. E.g. start 0x20,
                        // idDelta -29 and code 0x21 give offset 3 and glyph 4.
                        int offset = start + idDelta[seg];
                        offset &= 0xFFFF;
                        glyphIndex = (int)(code - start + offset);

                        break;
                    }

                    // glyphIdArray[] holds all glyph indices sequentially, so we need to calculate the 
                    // right glyph index.  
                    int iseg = seg + ((int)idRangeOffset[seg] / 2) - segCount + (code - start);
                    // iseg turns the idRangeOffset byte distance into a glyphIdArray index,
                    // because idRangeOffset[seg] sits segCount - seg words before glyphIdArray.
                    // With segCount 3, seg 1 and idRangeOffset 4, the index is code - start. An
                    // index past the array moves on to the next segment.
                    if (iseg < glyphIdArray.Length)
                    {
                        // success!
                        glyphIndex = (int)((glyphIdArray[iseg] +
                                            idDelta[seg]) & 0xFFFF);
                        break;
                    }
                }
            }

            if (glyphIndex != -1) posSeg = seg;
            return glyphIndex;
        }

        // This assumes wchars is sorted, non-decreasing
        public static MsUnicodeFormat4 CreatePartialTable(IList<uint> charList, IList<int> glyphList)
        {
            // endIndices holds the first list index of each run, segSize the run length, and
            // segStart the run's last list index.
            var endIndices = new List<ushort>();
            var segSize = new List<ushort>();
            var segStart = new List<ushort>();

            MsUnicodeFormat4 encodeInfo;

            for (int startIndex = 0; startIndex < charList.Count; )
            {
                // Find out the contiguous chars and glyphIndices
                int	lastIndex	=	startIndex;
                // How many are there in this segment?
                int	count		=	1;
                // A run grows while both the low 16 bits of the character and the glyph index go
                // up by exactly 1. E.g. chars 65,66,67,70 with glyphs 10,11,12,20 give runs of 3
                // and 1.
                for ( ; lastIndex < charList.Count - 1 ; lastIndex++) 
                { 
                    // Check that current wchar and glyph index are contiguous
                    if ( ((ushort)charList[lastIndex] + 1 != (ushort)charList[lastIndex+1])
                    || (glyphList[lastIndex] + 1 != glyphList[lastIndex+1]) )
                        break; 
                    count++;
                }
                
                endIndices.Add((ushort)startIndex);
                segSize.Add((ushort)count);
                segStart.Add((ushort)lastIndex);
                
                startIndex += count;
            }

            // One extra segment is added for the 0xFFFF terminator, so the example above has 3
            // segments.
            ushort numSeg = (ushort)(endIndices.Count + 1);

            // length is in bytes: 8 words of header and pad, four words per segment, plus 8 bytes
            // for the four glyphIdArray entries, so 3 segments give 48.
            encodeInfo = new MsUnicodeFormat4
                             {
                                 format = 4,
                                 language = 0,
                                 endCount = new ushort[numSeg],
                                 startCount = new ushort[numSeg],
                                 idDelta = new short[numSeg],
                                 idRangeOffset = new ushort[numSeg],
                                 glyphIdArray = new ushort[4],
                                 length = (ushort)(2 * (8 + 4 * numSeg) + 8),
                                 segCountX2 = (ushort)(numSeg * 2)
                             };
            

            // calculate searchRange, entrySelector & rangeShift
            ushort testSegNum = numSeg;
            // Each set bit j of numSeg overwrites the result, so the highest bit wins:
            // entrySelector = floor(log2 numSeg) and searchRange = 2 * 2^entrySelector. For 5
            // segments that gives entrySelector 2, searchRange 8 and rangeShift 10 - 8 = 2.
            ushort testSearchRange = 2;
            int j = 0;
            for (; j < 16; j++)
            {
                if ((testSegNum & 0x0001) == 1)
                { 
                    encodeInfo.entrySelector = (ushort)j;
                    encodeInfo.searchRange = testSearchRange;
                }
                testSegNum >>= 1;
                testSearchRange <<= 1;
            }
            encodeInfo.rangeShift = (ushort)(numSeg * 2 - encodeInfo.searchRange);

            // Fill in last four bytes of glyphIdArray
            encodeInfo.glyphIdArray[0]	= 0;
            // These fixed words fill the four glyphIdArray slots counted in length. No segment
            // reads them, since every idRangeOffset is set to 0.
            encodeInfo.glyphIdArray[1]	= 0xD001;
            encodeInfo.glyphIdArray[2]	= 0x3600; 
            encodeInfo.glyphIdArray[3]	= 0;

            for (j = 0 ; j < numSeg - 1 ; j++)
            {
                encodeInfo.startCount[j] = (ushort)charList[endIndices[j]];
                encodeInfo.endCount[j] = (ushort)(encodeInfo.startCount[j] + segSize[j] - 1);
                int glyphIndex = 24 + segStart[j]*2;
                int offset = 2 * (8 + 3*numSeg + j);
                // Every segment maps through idDelta; e.g. the run 65 to 67 starting at glyph 10
                // gets delta -55.
                int delta = glyphList[endIndices[j]] - encodeInfo.startCount[j];
                if ((delta >= -32767) && (delta <= 32767))
                {
                    encodeInfo.idDelta[j]		= (short)delta;
                    encodeInfo.idRangeOffset[j]	= 0;
                } 
                else
                {
                    encodeInfo.idRangeOffset[j]	= 0;
                    // Deltas beyond the short range wrap, which lookup undoes because it works
                    // modulo 65536. Char 10 to glyph 40000 gives delta 39990, stored as -25546,
                    // and (10 - 25546) & 0xFFFF is 40000 again.
                    encodeInfo.idDelta[j]		= unchecked((short)delta);
                }
            }

            // Last segment is mandatory
            encodeInfo.startCount[numSeg-1]		= 0xffff;
            encodeInfo.endCount[numSeg-1]		= 0xffff;
            encodeInfo.idRangeOffset[numSeg-1]	= 0;
            // The terminator maps 0xFFFF with delta 1, which wraps to glyph 0.
            encodeInfo.idDelta[numSeg-1]		= 1;

            return encodeInfo;
        }

		/// <summary>
		/// Writes fields in the same order and sizes that CMapTable.GetMsUnicodeFormat4 reads them,
		/// so length must already agree with the array sizes.
		/// </summary>
		public void Write(Stream stm)
		{
			Mot.WriteUSHORT(stm, format);
			Mot.WriteUSHORT(stm, length);  
			Mot.WriteUSHORT(stm, language);
			Mot.WriteUSHORT(stm, segCountX2); 
			Mot.WriteUSHORT(stm, searchRange);
			Mot.WriteUSHORT(stm, entrySelector);
			Mot.WriteUSHORT(stm, rangeShift);

			int j;
			int numSeg = segCountX2/2;
			for( j = 0 ; j < numSeg ; j++)
				Mot.WriteUSHORT(stm, endCount[j]);

			// These two zero bytes are the reserved pad between endCount and startCount.
			stm.WriteByte(0);
			stm.WriteByte(0);
		
			for( j = 0 ; j < numSeg ; j++)
				Mot.WriteUSHORT(stm, startCount[j]);

			for( j = 0 ; j < numSeg ; j++)
				Mot.WriteSHORT(stm, idDelta[j]);

			for( j = 0 ; j < numSeg ; j++)
				Mot.WriteUSHORT(stm, idRangeOffset[j]);

			for(j = 0 ; j < glyphIdArray.Length ; j++)
				Mot.WriteUSHORT(stm, glyphIdArray[j]);
		}
	}
}
