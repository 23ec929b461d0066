/*
 * Parses a TrueType cmap table from a byte array. The constructor first reads the version and
 * every encoding record, then decodes each platform 1 subtable into an AppleByteEncodeInfo and
 * each recognized platform 3 subtable into an MsUnicodeFormat4 or MsUnicodeFormat12, storing it in
 * that record's EncodeInfo. Subtable offsets are relative to the cmap start, so that start is kept
 * apart from the moving read cursor. Records of other platforms, and subtables that fail or have
 * an unrecognized format, keep a null EncodeInfo. Callers then fetch records by index or ask
 * GetMSUnicodeFormat4 for the preferred Microsoft mapping.
 */
using System;
using System.Collections;

using GrapeCity.ActiveReports.Export.Pdf.Win.AR.PDFRender;

namespace CalroRenamics.JaldaFen.Ttf
{
	internal sealed class CMapTable
	{
        readonly ArrayList encodingHeaders;

        public ushort EncodingCount;
        public ushort version;

		public CMapTable(byte[] data, int offset)
		{
			int cmapStart = offset;
			version = Mot.GetUSHORT(data, offset);
			offset += 2;

			EncodingCount = Mot.GetUSHORT(data, offset);
			offset += 2; 
           
			// Get the encoding headers
			encodingHeaders = new ArrayList();
            
			// Each encoding record is 8 bytes: platformID, encodingID and a 32-bit subtable
			// offset. All records are read before any subtable, because the second loop jumps to
			// subtables by offset.
			for(int i = 0 ; i < EncodingCount ; i++)
			{
				EncodingHeader encodeHead = new EncodingHeader();
	 
		
				encodeHead.platformID	= Mot.GetUSHORT(data, offset);
				offset += 2;
				
				encodeHead.encodingID	= Mot.GetUSHORT(data, offset);
				offset += 2;
				
				encodeHead.tableOffset	= Mot.GetULONG(data, offset);
				offset += 4; 
               
				encodingHeaders.Add(encodeHead);
			}
			
			// Get the information about the encodings stored.  
			for(int i = 0 ; i < EncodingCount ; i++)
			{
                EncodingHeader encHeader = (EncodingHeader)encodingHeaders[i];
                
				// Only platforms 1 and 3 get decoded; every other platformID leaves EncodeInfo
				// null.
				switch (encHeader.platformID)
				{ 
					case 0: // apple-unicode
                        continue;

                    case 1:	// apple-byte encoding
                        AppleByteEncodeInfo bi = GetAppleEncodeInfo(data, encHeader, cmapStart);
                        if  (bi == null) continue;
			  					            
			            encHeader.EncodeInfo = bi;

                        continue;

                    case 2: // isoascii
                        continue;

                    case 3: // MS-encoding
                        // tableOffset counts from the start of the cmap table, not from the start
                        // of data; e.g. cmap at 5000 with tableOffset 28 puts the subtable at
                        // 5028.
                        int pos = cmapStart + (int)(encHeader.tableOffset);
                        CreateMicrosoftEncodeInfo(encHeader, data, pos);
                        continue;
                    default:
                        continue;
                }
			}
		}

		public EncodingHeader EncodingHeaders(int index)
		{
			return (EncodingHeader) encodingHeaders[index];
		}

		public object GetEncoding(int index)
		{
			return EncodingHeaders(index).EncodeInfo;
		}

        /// <summary>
        /// Get the Apple encoding Info of the encoded data passed in
        /// </summary>
        static AppleByteEncodeInfo GetAppleEncodeInfo(byte[] data, EncodingHeader header, int tableStartOffset)
        {
           // Any exception while reading, such as the subtable running past the end of data, is
           // swallowed and null is returned, leaving that header's EncodeInfo null.
           try
            {
				AppleByteEncodeInfo byteInfo = new AppleByteEncodeInfo();
				int encodingOffset = tableStartOffset + (int)(header.tableOffset);

                byteInfo.Format = Mot.GetUSHORT(data, encodingOffset);
				encodingOffset += 2;
				
				byteInfo.Length = Mot.GetUSHORT(data, encodingOffset);
				encodingOffset += 2;
				
				byteInfo.Language = Mot.GetUSHORT(data, encodingOffset);
				encodingOffset += 2;
		         
				// Length: size of subtable in bytes including 2 bytes format and length field
				byteInfo.Length -= 6;
				// Length includes the 6 header bytes, so a Length of 262 copies 256 bytes.
				byteInfo.GlyphIDs = new byte[byteInfo.Length];
				Array.Copy(data, encodingOffset, byteInfo.GlyphIDs, 0, byteInfo.Length);
						   
				return byteInfo;
			}
            catch (Exception)
            {
            }

            return null;
		}

		/// <summary>
		/// Considers only platform 3 records. A format 12 result is returned through its
		/// MsUnicodeFormat4 base type, and null comes back when no platform 3 record has decoded
		/// data.
		/// </summary>
		public MsUnicodeFormat4 GetMSUnicodeFormat4()
		{
			int count = EncodingCount;
			MsUnicodeFormat4 format4 = null;
			for (int i = 0; i < count; i++)
			{
				EncodingHeader encHeader = (EncodingHeader)encodingHeaders[i];
				// The first platform 3 record is taken. A later one replaces it only if its
				// encodingID is 10, or if nothing non-null has been taken yet, e.g. when an
				// earlier record's EncodeInfo was null.
				if (encHeader.platformID == 3 && (format4 == null || encHeader.encodingID == 10))
					format4 = (MsUnicodeFormat4)encHeader.EncodeInfo;
			}

			return format4;
		}
  
        /// <summary>
        /// Determine the format of the microsoft encoding of the data given, and store that
        /// encoding's info in the EncodingHeader
        /// </summary>
        void CreateMicrosoftEncodeInfo(EncodingHeader header, byte[] data, int encodeTableOffset)
		{
			ushort encodingID	= header.encodingID;
			
			// encodingID picks the parser. IDs 0 and 1 go straight to the format 4 reader, IDs 2
			// to 6 and 10 are first checked for format 12, and any other ID leaves EncodeInfo
			// null.
			switch (encodingID)
			{
				case 0: //	missing symbol character set
				case 1: //   Unicode BMP (UCS-2) (non-surrogates)
				{
					ushort tableFormat = Mot.GetUSHORT(data, encodeTableOffset);	
					GetMsUnicodeFormat4(header, data, encodeTableOffset, tableFormat);
					return;
				}
				
				case 2: // shift-jis
 				case 3: // big5
				case 4: // PRC GB
				case 5: // korean
				case 6: // johab 
				case 10:// Unicode UCS-4
				{
					ushort tableFormat = Mot.GetUSHORT(data, encodeTableOffset); 
					switch (tableFormat) 
					{
						case 12: 
						{
							// Get number of groups in a file
							uint	groupCount	=	Mot.GetULONG(data, encodeTableOffset + 12);
							
							// Each group takes 12 bytes; the groups must fit in the data
							long	maxGroupCount	=	((long)data.Length - encodeTableOffset - 16) / 12;
							// The group count sits at +12, after format, reserved, length and
							// language, and groups start at +16. A count too large for the
							// remaining bytes leaves EncodeInfo null instead of reading past data;
							// e.g. 1000 bytes with the subtable at 100 allows at most
							// (1000-100-16)/12 = 73 groups.
							if (groupCount > maxGroupCount)
								return;
							
							// Read groups
							
							// Assume that groups are arranged in non-decreasing manner
							// (as per documentation)
							MsUnicodeFormat12 mu12 = new MsUnicodeFormat12((int)groupCount);
							int offset = encodeTableOffset + 16;
							for (uint m = 0; m < groupCount; ++m)
							{
								mu12.StartCharCode[m]	=	Mot.GetULONG(data, offset + 0);
								// End codes go into a List so that MsUnicodeFormat12.GetGlyphIndex
								// can binary search them, which only works if groups are sorted by
								// code.
								mu12.EndCount32.Add(
								    Mot.GetULONG(data, offset + 4));
								mu12.StartGlyphCode[m]	=	Mot.GetULONG(data, offset + 8);
								offset += 12;
							}
							header.EncodeInfo = mu12;
						}
						return;
					}
				}
                // Reached when a subtable for IDs 2 to 6 or 10 is not format 12; it then gets the
                // same format 4 attempt as IDs 0 and 1.
                break;
				
				default:
					return;
			}
			
			ushort tableFormat1 = Mot.GetUSHORT(data, encodeTableOffset);
			GetMsUnicodeFormat4(header, data, encodeTableOffset, tableFormat1);
		}

		/// <summary>
		/// Builds an MsUnicodeFormat4 only when tableFormat is 4; any other format leaves
		/// header.EncodeInfo unchanged. encodingID 0 marks the table as a symbol font, which
		/// changes how GetGlyphIndex matches codes.
		/// </summary>
		static void GetMsUnicodeFormat4(EncodingHeader header, byte[] data, int encodeTableOffset, ushort tableFormat)
		{
			if (tableFormat == 4)	// Format 4 table
			{
				MsUnicodeFormat4 ms4 = new MsUnicodeFormat4 { 
                    format = tableFormat, bSymbolFont = (header.encodingID == 0) };
				
				// The 14-byte header is seven 16-bit fields. segCountX2 holds twice the segment
				// count, so a value of 8 means 4 segments.
				ms4.length = Mot.GetUSHORT(data, encodeTableOffset + 2);
				ms4.language = Mot.GetUSHORT(data, encodeTableOffset + 4);
				ms4.segCountX2 = Mot.GetUSHORT(data, encodeTableOffset + 6);
				
				int nsegCount = ms4.segCountX2/2;
				ms4.searchRange = Mot.GetUSHORT(data, encodeTableOffset + 8);
				ms4.entrySelector = Mot.GetUSHORT(data, encodeTableOffset + 10);
				ms4.rangeShift = Mot.GetUSHORT(data, encodeTableOffset + 12);
				
				// Get endCount for each segment of characters
				ms4.endCount = new ushort[nsegCount];
				for (int j = 0 ; j < nsegCount ; j++)
					ms4.endCount[j] = Mot.GetUSHORT(data, encodeTableOffset + 14 + j*2);
				
				encodeTableOffset += (14 + nsegCount*2 + 2);	// 2 is for reservedPad field
				ms4.startCount = new ushort[nsegCount];
				
				for (int j = 0 ; j < nsegCount ; j++) 
					ms4.startCount[j] = Mot.GetUSHORT(data, encodeTableOffset + j*2);
				
				// Get delta & calculate idOffset for each segment
				encodeTableOffset += nsegCount*2;
				ms4.idDelta = new short[nsegCount];
				
				for (int j = 0 ; j < nsegCount ; j++) 
					ms4.idDelta[j] = Mot.GetSHORT(data, encodeTableOffset + j*2);
				
				encodeTableOffset += nsegCount*2;
				ms4.idRangeOffset = new ushort[nsegCount];
				
				for (int j = 0 ; j < nsegCount ; j++) 
					ms4.idRangeOffset[j] = Mot.GetUSHORT(data, encodeTableOffset + j*2);
				
				// Get array of glyph index
				encodeTableOffset += nsegCount*2;
				// length is in bytes, so length/2 counts 16-bit words, minus 8 (seven header
				// fields plus the pad) and four arrays of nsegCount words. E.g. length 40 with 2
				// segments leaves 20 - 8 - 8 = 4 glyph IDs.
				ms4.glyphIdArray = new ushort[ms4.length/2 - 8 - nsegCount*4];
				
				for (int j = 0 ; j < ms4.glyphIdArray.Length ; j++)
					ms4.glyphIdArray[j] = Mot.GetUSHORT(data, encodeTableOffset + j*2);
				
				header.EncodeInfo = ms4;
			} 
		}
	}
}
