/*
 * Reads and writes protocol fields in a byte buffer for one scale, using a single cursor,
 * m_nOffset, that every Read/Write/Skip method moves forward past the bytes it handled. The
 * constructor picks the text encoding once, from the scale model or else from the country version.
 * Description methods then choose a low-level SlpConvert routine based on model, country version
 * and customer code; some routes split the text on literal "\x0d" and "\x14" markers and write
 * each piece separately. Several routes also run byte conversions on the shared buffer.
 * SkipFiller, CopyFiller and SkipValue act according to the read/write direction given at
 * construction.
 */
using System;
using System.Text;
using Teltavik.Slp.Setup;

using Teltavik.Slp.ScaleDb;

namespace Teltavik.Slp.Utils
{
	/// <summary>
	/// Summary description for SlpCommsSerialize.
	/// </summary>
	public class SlpCommsSerialize
	{
		public const byte CR = 0x0D;
		public const byte LF = 0x0A;

		/// <summary>
		/// Shared buffer that every method indexes directly at m_nOffset. Writers assume it is
		/// large enough for the field being written.
		/// </summary>
		public byte[] m_aData;
		/// <summary>
		/// Used length for reads. IsEndOfData, GetByteData and ReadIdEnqDescription are bounded by
		/// it, while the ReadBinValue overloads stop at m_aData.Length instead.
		/// </summary>
		public int m_nDataSize;
		// current read offset
		public int m_nOffset;

		public SlpScale m_Scale;
		public SlpDbServerTable m_Table;
		/// <summary>
		/// Chooses the encoding and the UNI7 write branches. Most other branches read the country
		/// version from the global general settings instead of this field.
		/// </summary>
		public SlpCountryVersion m_nCountryVersion;
		/// <summary>
		/// Per-model text encoding used by most fields. m_uTF8Encoding is kept apart so UTF-8
		/// fields and UNI7 compatibility mode can always encode as UTF-8, whatever the model.
		/// </summary>
		Encoding m_encoding = null;
		Encoding m_uTF8Encoding = null;
		
		/// <summary>
		/// Fixed at construction. The filler and skip methods use it to decide whether to fill
		/// bytes or only move the cursor.
		/// </summary>
		bool m_bIsReading = true;

		public SlpCommsSerialize(byte[] aData, int nDataSize, bool bIsReading, SlpScale scale, SlpDbServerTable table, SlpCountryVersion nCountryVersion)
		{
			m_aData = aData;
			m_nDataSize = nDataSize;
			m_bIsReading = bIsReading;
			m_Scale = scale;
			m_Table = table;
			m_nCountryVersion = nCountryVersion;
			// Each of these models uses UTF-8 for all text. Any other model takes its encoding
			// from the country version and model.
			if( m_Scale.m_nModel == SlpScaleModel.WMAI || m_Scale.m_nModel == SlpScaleModel.UNI9 || m_Scale.m_nModel == SlpScaleModel.UNI8 || 
				m_Scale.m_nModel == SlpScaleModel.UNI10 || m_Scale.m_nModel == SlpScaleModel.WMMICRO )
			{
				m_encoding = Encoding.UTF8;
				
			}
			else
			{
				m_encoding = SlpDescTextUtils.GetEncoding( nCountryVersion, Model);
			}
			m_uTF8Encoding = Encoding.UTF8;
		}

		/// <summary>
		/// Returns the cursor, not m_nDataSize, so after a sequence of writes it is the number of
		/// bytes produced.
		/// </summary>
		public int DataSize
		{
			get {return m_nOffset;}
		}
		public SlpScaleModel Model
		{
			get { return m_Scale.m_nModel;}
		}
		public bool IsReading
		{
			get { return m_bIsReading;}
		}
		public bool IsWriting
		{
			get { return !m_bIsReading; }
		}
		public bool IsEndOfData
		{
			get { return (m_nOffset>=m_nDataSize); }
		}

        /// <summary>
        /// Each byte is turned into its decimal string, and only the first character of that string
        /// is encoded. For example, byte 7 writes '7' and byte 200 writes '2'. The result is one
        /// output byte per input byte.
        /// </summary>
        public void WriteBinAsciiValue(byte[] bytes)
        {
            System.Text.Encoding enc = System.Text.Encoding.Default;
		    for(int i=0; i < bytes.Length; i++) 
            {
              String str = bytes[i].ToString();

              byte[] res = new byte[2];
              enc.GetBytes( str, 0, 1, res, 0 );

              m_aData[m_nOffset] = (byte)res[0];
              m_nOffset++;
            }
        }

        /// <summary>
        /// Copies the bytes raw at the cursor, with no encoding.
        /// </summary>
        public void WriteBinValue(byte[] bytes)
        {
		    for(int i=0; i < bytes.Length; i++) 
            {
              m_aData[m_nOffset] = bytes[i];
              m_nOffset++;
            }
        }

        /// <summary>
        /// Takes everything from the cursor to the physical end of the array, not to m_nDataSize.
        /// The cursor is left at m_aData.Length.
        /// </summary>
        public byte[] ReadBinValue()
        {
            byte[] rdbytes = new byte[(m_aData.Length - m_nOffset)];
            int i;
            for(i=m_nOffset; i < m_aData.Length; i++) {
              rdbytes[i - m_nOffset] = m_aData[i];
            }

            m_nOffset = i;

            return rdbytes;
        }
        /// <summary>
        /// Copies at most nLength bytes, stopping early at the array end. The returned array always
        /// has nLength entries, with trailing zeros if it was cut short. The cursor moves only by
        /// the bytes actually copied.
        /// </summary>
        public byte[] ReadBinValue(int nLength)
        {
            byte[] rdbytes = new byte[nLength];
            int i;
            for (i = m_nOffset; i < m_aData.Length && i < m_nOffset + nLength; i++) 
            {
              rdbytes[i - m_nOffset] = m_aData[i];
            }

            m_nOffset = i;

            return rdbytes;
        }

		/// <summary>
		/// nLength acts as an end index, not a count. For example, (2, 6) returns 4 bytes taken
		/// from indices 2 to 5. Slots past m_nDataSize stay zero, and the cursor is not moved.
		/// </summary>
		public byte[] GetByteData(int nStart, int nLength)
		{
			byte[] pData = new byte[nLength - nStart];
			for (int i = nStart; i<m_nDataSize && i < nLength; i++)
				pData[i - nStart] = m_aData[i];

			return pData;
		}
		/// <summary>
		/// BCD packs two digits per byte, rounded up. For example, nLen 5 advances the cursor by
		/// (5+1)/2 = 3 bytes.
		/// </summary>
		public void WriteBcdValue(int nValue, int nLen)
		{
			SlpConvert.Num2Bcd(m_aData, nValue, m_nOffset, nLen);
			m_nOffset += (nLen+1)/2;
		}


		/// <summary>
		/// Keeps only the low 8 bits, so -1 is stored as 0xFF.
		/// </summary>
		public void WriteByteValue(int nValue)
		{
			m_aData[m_nOffset] = (byte)nValue;
			m_nOffset++;
		}

		public void WriteByteValueforMinus(int nValue)
		{
			m_aData[m_nOffset] = (byte)nValue;
            m_nOffset++;
		}

        /// <summary>
        /// Only E3000/IPEMZ with country Canada and customer code CHINESE or KOREAN (compared in
        /// upper case) use the alternative reader. All other cases use the standard one.
        /// </summary>
        public bool ReadAc4000Description(out string sValue)
        {
            bool bReturn=false;
            if ((Model == SlpScaleModel.E3000) || (Model == SlpScaleModel.IPEMZ))
            {
                if (Teltavik.Slp.SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion == SlpCountryVersion.Canada)
                {
                    if ((Teltavik.Slp.SlpApp.theApp.theSetup.m_GeneralSettings.m_sCustomerCode.ToUpper() == "CHINESE")
                        || (Teltavik.Slp.SlpApp.theApp.theSetup.m_GeneralSettings.m_sCustomerCode.ToUpper() == "KOREAN"))
                    {
                        bReturn=  SlpConvert.ReadAc4000Description2(m_encoding, m_aData, ref m_nOffset, out sValue);
						// The alternative reader's result is overwritten, so this route returns
						// true whatever it read.
						bReturn = true;
                        return bReturn;
                    }
                }
            }
			bReturn = SlpConvert.ReadAc4000Description(m_encoding, m_aData, ref m_nOffset, out sValue);

			return bReturn;
        }

        /// <summary>
        /// Cuts sline at each literal four-character "\x14" marker. The first piece is prefixed
        /// with sAdd and later pieces get the marker back. For example, "a\x14b" with sAdd "P"
        /// yields "Pa" and "\x14b". The text after the last marker is always added, so callers pass
        /// only strings that contain the marker.
        /// </summary>
        private void SplitSubString(ref System.Collections.ArrayList arrayList, string sline, string sAdd)
        {
			int i = sline.IndexOf("\\x14");
			string sline2 = sline;
			bool bFlag = true;

			while(sline2.IndexOf("\\x14") !=-1)
			{
				string sline3 = sline2.Substring(0, sline2.IndexOf("\\x14"));

				if (bFlag == true)
				{
					arrayList.Add(sAdd + sline3);
					bFlag = false;
				}
				else
				{
					arrayList.Add("\\x14" + sline3);
				}
				// Adding 4 skips the four characters of the marker itself.
				sline2 = sline2.Substring(sline2.IndexOf("\\x14") + 4);
			}
			
			arrayList.Add("\\x14" + sline2);
			
        }

        /// <summary>
        /// Splits on literal "\x0d" markers and gives every segment a "\x0d" prefix, including any
        /// text before the first marker. Trace: "\x0dAB\x0dCD" gives "\x0dAB" then "\x0dCD". A
        /// doubled marker keeps one extra marker in sAdd. A value with no marker, or an empty one,
        /// adds nothing, so callers that loop over the result write no bytes for it.
        /// </summary>
        private void SplitDescript(ref System.Collections.ArrayList arrayList, string svalue)
        {
			string sAddvalue = svalue;
			if (svalue != "")
			{
				int i = svalue.IndexOf("\\x0d");
				while(i !=-1)
				{
					string sAdd="";
					string sValue="";
					if (sAddvalue.IndexOf("\\x0d") ==0)
					{
						// A leading marker is dropped here because every added segment gets its
						// own "\x0d" prefix back.
						sAddvalue = sAddvalue.Substring(4);
					}
					if (sAddvalue.IndexOf("\\x0d") == 0)
					{
						sAdd ="\\x0d";
						sAddvalue = sAddvalue.Substring(4);
					}
					// Segments that also hold "\x14" are split further, so each sub-piece can be
					// written with its own encoding.
					if (sAddvalue.IndexOf("\\x0d") > 0)
					{
						sValue = sAddvalue.Substring(0, sAddvalue.IndexOf("\\x0d"));
						if (sValue.IndexOf("\\x14")>=0)
						{
							SplitSubString(ref arrayList, sValue, "\\x0d" + sAdd);
						}
						else
						{
							arrayList.Add("\\x0d" + sAdd + sValue);
						}
						sAddvalue = sAddvalue.Substring(sAddvalue.IndexOf("\\x0d"));
					}
					else if (sAddvalue.IndexOf("\\x0d") < 0)
					{
						sValue = sAddvalue;
						if (sValue.IndexOf("\\x14")>=0)
						{
							SplitSubString(ref arrayList, sValue, "\\x0d" + sAdd);
						}
						else
						{
							arrayList.Add("\\x0d" + sAdd + sValue);
						}
					}
					else
					{
						// Reached when a marker still leads after two have been removed. One more
						// is dropped so the loop keeps moving forward.
						sAddvalue = sAddvalue.Substring(4);
					}
					i = sAddvalue.IndexOf("\\x0d");
				}

			}
        }
        /// <summary>
        /// For E3000/IPEMZ, Canada, CHINESE or KOREAN, the value is split into marked segments and
        /// written one at a time with the same nMaxLen. Segments with double-byte characters use
        /// the scale encoding. Other segments are written in code page 1252 and then converted in
        /// place over the bytes just written. The method returns the last segment's result, or
        /// false if nothing was split out.
        /// </summary>
        public bool WriteAc4000Description(string sValue, int nMaxLen)
        {
            bool bWrite;
			bool bReturn = false;

            if ((Model == SlpScaleModel.E3000) || (Model == SlpScaleModel.IPEMZ))
            {
                if (Teltavik.Slp.SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion == SlpCountryVersion.Canada)
                {
                    if ((Teltavik.Slp.SlpApp.theApp.theSetup.m_GeneralSettings.m_sCustomerCode.ToUpper() == "CHINESE")
                        || (Teltavik.Slp.SlpApp.theApp.theSetup.m_GeneralSettings.m_sCustomerCode.ToUpper() == "KOREAN"))
                    {
                        System.Collections.ArrayList arrayList_MultiSigns = new System.Collections.ArrayList();
                        SplitDescript(ref arrayList_MultiSigns, sValue);

                        if (arrayList_MultiSigns.Count  > 0)
                        {
                            for (int cnt = 0; cnt < arrayList_MultiSigns.Count; cnt++)
                            {
                                if (SlpConvert.IsIncludeDoubleByteFont(arrayList_MultiSigns[cnt].ToString()) == true)
                                {
                                    bReturn = SlpConvert.WriteAc4000Description(m_encoding, m_aData, ref m_nOffset, arrayList_MultiSigns[cnt].ToString(), nMaxLen, out bWrite);
                                }
                                else
                                {
                                    Encoding encoding = Encoding.GetEncoding(1252);
                                    // The start of the segment is saved so the conversion covers
                                    // only the bytes this write produced.
                                    int nOffset = m_nOffset;
                                    bReturn = SlpConvert.WriteAc4000Description2(encoding, m_aData, ref m_nOffset, arrayList_MultiSigns[cnt].ToString(), nMaxLen, out bWrite);
                                    // When the byte 4 past the segment start is 0xF2, conversion
                                    // starts 5 bytes later, leaving those leading bytes untouched.
                                    if (m_aData[nOffset + 4] == 0xf2) { nOffset += 5; }
                                    SlpConvert.CovertCodePage1252(ref m_aData, nOffset, m_nOffset, false);


                                }
                            }
                        }
                        return bReturn;
                    }
                }
            }

            bReturn = SlpConvert.WriteAc4000Description(m_encoding, m_aData, ref m_nOffset, sValue, nMaxLen, out bWrite);

			return bReturn;
        }

        /// <summary>
        /// UNI7 in compatibility mode reads UTF-8. Otherwise the buffer (passed by ref) is run
        /// through the euro-symbol conversion first. Canada with CHINESE first also runs the 1252
        /// conversion from the cursor to the array end. Because these conversions act on m_aData
        /// itself, reading the same region twice repeats them. E3000/IPEMZ with Canada and
        /// CHINESE/KOREAN use the second reader; everything else falls through to the standard
        /// reader.
        /// </summary>
        public bool ReadSr2000Description(out string sValue)
        {
            if (Model == SlpScaleModel.UNI7)
            {
                if (Teltavik.Slp.SlpApp.theApp.theSetup.m_GeneralSettings.m_aSettings.GetSetting((int)IWSettings.UNI7CompatMode))
                {
                    return SlpConvert.ReadUni7Description(m_uTF8Encoding, m_aData, ref m_nOffset, out sValue);
                }
                else
                {
                    // The Canada check here reads the global settings, while
                    // WriteSr2000Description tests m_nCountryVersion. The two can differ if the
                    // object was built with another country.
                    if ((Teltavik.Slp.SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion == SlpCountryVersion.Canada)
                        && (Teltavik.Slp.SlpApp.theApp.theSetup.m_GeneralSettings.m_sCustomerCode.ToUpper() == "CHINESE"))
                    {
                        SlpConvert.CovertCodePage1252(ref m_aData, m_nOffset, m_aData.Length, true);
                        SlpConvert.ConvertUni7EuroSymbol(ref m_aData, true);
                        return SlpConvert.ReadUni7Description2(m_encoding, m_aData, ref m_nOffset, out sValue);
                    }
                    
                    SlpConvert.ConvertUni7EuroSymbol(ref m_aData, true);
                    return SlpConvert.ReadUni7Description(m_encoding, m_aData, ref m_nOffset, out sValue);
                }
            }

            if ((Model == SlpScaleModel.E3000) || (Model == SlpScaleModel.IPEMZ))
            { 
                if (Teltavik.Slp.SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion == SlpCountryVersion.Canada)
                {
                    if ( ( Teltavik.Slp.SlpApp.theApp.theSetup.m_GeneralSettings.m_sCustomerCode.ToUpper() == "CHINESE")
                        || ( Teltavik.Slp.SlpApp.theApp.theSetup.m_GeneralSettings.m_sCustomerCode.ToUpper() == "KOREAN"))
                    {                    
                        return SlpConvert.ReadSr2000Description2(m_encoding, m_aData, ref m_nOffset, out sValue);
                    }
                }
            }
            return SlpConvert.ReadSr2000Description(m_encoding, m_aData, ref m_nOffset, out sValue);
        }
		// Read Field Name dor WPL5000
		public bool ReadWPL5000Description(out string sValue)
		{
			return SlpConvert.ReadWPL5000Description(m_encoding, m_aData, ref m_nOffset, out sValue);
		}
		/// <summary>
		/// UNI7 in compatibility mode writes UTF-8 and returns at once. Otherwise one of three
		/// routes runs, and the euro-symbol conversion is then applied over the buffer. Canada with
		/// CHINESE splits the text like the E3000 route, but plain segments use code page 28591
		/// before the 1252 conversion. Finland with its customer code writes each segment with the
		/// scale encoding. E3000/IPEMZ mirror WriteAc4000Description with the Sr2000 writers.
		/// </summary>
		public bool WriteSr2000Description(string sValue, int nMaxLen)
        {
            bool bWrite;
			bool bReturn = false;

			if (Model == SlpScaleModel.UNI7)
			{
				if (Teltavik.Slp.SlpApp.theApp.theSetup.m_GeneralSettings.m_aSettings.GetSetting((int)IWSettings.UNI7CompatMode))
				{
					return SlpConvert.WriteUni7Description(m_uTF8Encoding, m_aData, ref m_nOffset, sValue, nMaxLen, out bWrite);
				}
				else
				{
                    if ( ( m_nCountryVersion == SlpCountryVersion.Canada ) 
                        && ( Teltavik.Slp.SlpApp.theApp.theSetup.m_GeneralSettings.m_sCustomerCode.ToUpper() == "CHINESE" ) )
                    {

                        System.Collections.ArrayList arrayList_MultiSigns = new System.Collections.ArrayList();
                        SplitDescript(ref arrayList_MultiSigns, sValue);

                        if (arrayList_MultiSigns.Count  > 0)
                        {
                            for (int cnt = 0; cnt < arrayList_MultiSigns.Count; cnt++)
                            {
                                if (SlpConvert.IsIncludeDoubleByteFont(arrayList_MultiSigns[cnt].ToString()) == true)
                                {
                                    bReturn = SlpConvert.WriteUni7Description2(m_encoding, m_aData, ref m_nOffset, arrayList_MultiSigns[cnt].ToString(), nMaxLen, out bWrite);
                                }
                                else
                                {
                                    Encoding encoding = Encoding.GetEncoding(28591) ;
                                    int nOffset = m_nOffset;
                                    bReturn = SlpConvert.WriteUni7Description(encoding, m_aData, ref m_nOffset, arrayList_MultiSigns[cnt].ToString(), nMaxLen, out bWrite);
                                    // Same 0xF2 check as the E3000 routes. A match moves the
                                    // conversion start 5 bytes past the segment start.
                                    if (m_aData[nOffset + 4] == 0xf2) { nOffset +=  5; }
                                    SlpConvert.CovertCodePage1252(ref m_aData, nOffset, m_nOffset, false);
                                }
                            }
                        }

                    }
                    else if (m_nCountryVersion == SlpCountryVersion.Finland && Teltavik.Slp.SlpApp.theApp.theSetup.m_GeneralSettings.m_sCustomerCode.ToUpper() == "SCALEDTA")
                    {
                        System.Collections.ArrayList arrayList_MultiSigns = new System.Collections.ArrayList();
                        SplitDescript(ref arrayList_MultiSigns, sValue);

                        if (arrayList_MultiSigns.Count  > 0)
                        {
                            for (int cnt = 0; cnt < arrayList_MultiSigns.Count; cnt++)
                            {
                                int nOffset = m_nOffset;
                                bReturn = SlpConvert.WriteUni7Description(m_encoding, m_aData, ref m_nOffset, arrayList_MultiSigns[cnt].ToString(), nMaxLen, out bWrite);
                                // Only the bytes this segment just wrote are scanned. Any 0x7F
                                // among them becomes a space.
                                for(int i=nOffset; i<m_nOffset; i++)
                                {
                                    if (m_aData[i] == 0x7f)
                                        m_aData[i]= (byte)' ';
                                }
                            }
                        }
                    }
					else
					{
						// No split here, so the whole value is written as one description limited
						// to nMaxLen.
						bReturn = SlpConvert.WriteUni7Description(m_encoding, m_aData, ref m_nOffset, sValue, nMaxLen, out bWrite);
					}

                    // Runs after whichever write route ran, so every non-compatibility UNI7 write
                    // gets the euro conversion.
                    SlpConvert.ConvertUni7EuroSymbol(ref m_aData, false);

				}

				// On the split routes this is the last segment's result, or false when splitting
				// produced no segments.
				return bReturn;
			}
			if ((Model == SlpScaleModel.E3000) || (Model == SlpScaleModel.IPEMZ))
			{
                if (Teltavik.Slp.SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion == SlpCountryVersion.Canada)
                {
                    if ((Teltavik.Slp.SlpApp.theApp.theSetup.m_GeneralSettings.m_sCustomerCode.ToUpper() == "CHINESE")
                        || (Teltavik.Slp.SlpApp.theApp.theSetup.m_GeneralSettings.m_sCustomerCode.ToUpper() == "KOREAN"))
                    {
                        System.Collections.ArrayList arrayList_MultiSigns = new System.Collections.ArrayList();
                        SplitDescript(ref arrayList_MultiSigns, sValue);

                        if (arrayList_MultiSigns.Count  > 0)
                        {
                            for (int cnt = 0; cnt < arrayList_MultiSigns.Count; cnt++)
                            {
                                if (SlpConvert.IsIncludeDoubleByteFont(arrayList_MultiSigns[cnt].ToString()) == true)
                                {
                                    bReturn = SlpConvert.WriteSr2000Description(m_encoding, m_aData, ref m_nOffset, arrayList_MultiSigns[cnt].ToString(), nMaxLen, out bWrite);
                                }
                                else
                                {
                                    Encoding encoding = Encoding.GetEncoding(1252);
                                    int nOffset = m_nOffset;
                                    bReturn = SlpConvert.WriteSr2000Description2(encoding, m_aData, ref m_nOffset, arrayList_MultiSigns[cnt].ToString(), nMaxLen, out bWrite);
                                    if (m_aData[nOffset + 4] == 0xf2) { nOffset += 5; }
                                    SlpConvert.CovertCodePage1252(ref m_aData, nOffset, m_nOffset, false);
                                }
                            }
                        }
                        return bReturn;
                    }
                }
            }
            
            // Default for all other models and settings: the unsplit value with the scale
            // encoding.
            return SlpConvert.WriteSr2000Description(m_encoding, m_aData, ref m_nOffset, sValue, nMaxLen, out bWrite);
        }

		// Write Field Name dor WPL5000
		public bool WriteWPL5000Description(string sValue, int nMaxLen)
		{
			bool bWrite;
			return SlpConvert.WriteWPL5000Description(m_encoding, m_aData, ref m_nOffset, sValue, nMaxLen, out bWrite);
		}

        public bool ReadAstraXtDescription(out string sValue)
        {
            return SlpConvert.ReadAstraXtDescription(m_encoding, m_aData, ref m_nOffset, out sValue);
        }

		// AIP-224 change logic to protect 15 character
		public bool ReadAstraXtField(int nLen, out string sValue)
		{			
			return SlpConvert.ReadAstraXtField(m_encoding, m_aData, ref m_nOffset, nLen, out sValue);
		}

		public bool WriteAstraXtFldTtlDescription(string sValue, int nMaxLen, SlpScaleModel nModel)
		{	// AIPE00120050
            // In Asian-country setups the text is converted with GetFullChar for the scale
            // encoding before writing. WriteAstraXtDescription and WriteBc4000Description do the
            // same.
            if (Teltavik.Slp.SlpApp.theApp.theSetup.m_GeneralSettings.IsAsianCountry)
                sValue = SlpConvert.GetFullChar(sValue, m_encoding);

			bool bWrite;
			return SlpConvert.WriteAstraXtFldTtlDescription(m_encoding, m_aData, ref m_nOffset, sValue, nMaxLen, out bWrite, nModel);
		}

		public bool WriteAstraXtDescription(string sValue, int nMaxLen)
		{
            if (Teltavik.Slp.SlpApp.theApp.theSetup.m_GeneralSettings.IsAsianCountry)
                sValue = SlpConvert.GetFullChar(sValue, m_encoding);

			bool bWrite;
			return SlpConvert.WriteAstraXtDescription(m_encoding, m_aData, ref m_nOffset, sValue, nMaxLen, out bWrite);
		}

        public bool WriteAstraXtField(string sValue, int nMaxLen)
        {
            bool bWrite;
            return SlpConvert.WriteAstraXtField(m_encoding, m_aData, ref m_nOffset, sValue, nMaxLen, out bWrite);
        }

		public bool WriteBc4000Description(string sValue, int nMaxLen)
		{		
            if (Teltavik.Slp.SlpApp.theApp.theSetup.m_GeneralSettings.IsAsianCountry)
                sValue = SlpConvert.GetFullChar(sValue, m_encoding);

			bool bWrite;
			return SlpConvert.WriteBc4000Description(m_encoding, m_aData, ref m_nOffset, sValue, nMaxLen, out bWrite);
		}

		public bool ReadIdEnqDescription(out string sValue)
		{
			// The bytes left before m_nDataSize are passed as the limit, so the reader cannot run
			// past the used data.
			return SlpConvert.ReadIdEnqDescription(m_encoding, m_aData, ref m_nOffset, m_nDataSize - m_nOffset, out sValue);
		}

		public bool WriteIdEnqDescription(string sValue, int nMaxLen)
		{
			bool bWrite;
			return SlpConvert.WriteIdEnqDescription(m_encoding, m_aData, ref m_nOffset, sValue, nMaxLen, out bWrite);
		}

        public void WriteUTF8Value(string str)
        {
			// Encodes the whole string with no length cap and advances by the UTF-8 byte count.
			m_nOffset += m_uTF8Encoding.GetBytes(str, 0, str.Length, m_aData, m_nOffset);
        }
		public void WriteUTF8ValueDoubleQuotes(string str)
		{
			string strValue = str;
			strValue = "\"" + strValue + "\"";
			// Uses the encoding of the global country version, not m_encoding. The quotes are
			// encoded along with the text.
			Encoding encoding = SlpDescTextUtils.GetEncoding( Teltavik.Slp.SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion);
			m_nOffset += encoding.GetBytes(strValue, 0, strValue.Length, m_aData, m_nOffset);
        }

		public void WriteValue(string str)
		{
			// In UNI7 non-compatibility mode, the euro conversion below runs over the whole
			// buffer, not only these bytes.
			m_nOffset += m_encoding.GetBytes(str, 0, str.Length, m_aData, m_nOffset);

			if (Model == SlpScaleModel.UNI7 && ((Teltavik.Slp.SlpApp.theApp.theSetup.m_GeneralSettings.m_aSettings.GetSetting((int)IWSettings.UNI7CompatMode)) == false))
				SlpConvert.ConvertUni7EuroSymbol(ref m_aData, false);
		}

		// AIP-255NKVD
		public void WriteValue(string str, int nMaxLen)
		{
			// All bytes are encoded into the buffer, but the cursor moves by at most nMaxLen. For
			// example, 12 bytes with nMaxLen 10 advances by 10, and the next field overwrites the
			// 2 extra bytes. Here the euro conversion covers only the nLen bytes written.
			int nLen = m_encoding.GetBytes(str, 0, str.Length, m_aData, m_nOffset);
			if (Model == SlpScaleModel.UNI7 && ((Teltavik.Slp.SlpApp.theApp.theSetup.m_GeneralSettings.m_aSettings.GetSetting((int)IWSettings.UNI7CompatMode)) == false))
				SlpConvert.ConvertUni7EuroSymbol(ref m_aData, m_nOffset, nLen, false);

			if (nLen > nMaxLen)
				m_nOffset = m_nOffset + nMaxLen;
			else
				m_nOffset += nLen;
		}
        
        public void WriteUTF8Value(string str, int nMaxLen)
        {
            // Same capping as WriteValue(string, int), using UTF-8. Bytes past nMaxLen are left
            // for the next field to overwrite.
            int nLen = m_uTF8Encoding.GetBytes(str, 0, str.Length, m_aData, m_nOffset);

			if (nLen > nMaxLen)
				m_nOffset = m_nOffset + nMaxLen;
			else
				m_nOffset += nLen;
        }

        /// <summary>
        /// Fixed-width field. nMaxLen bytes are zeroed first, so a shorter string ends up
        /// zero-padded, and the cursor always moves exactly nMaxLen.
        /// </summary>
        public void WriteUTF8Value2(string str, int nMaxLen)
        {
            for (int i = 0; i < nMaxLen; i++)
            {
                m_aData[m_nOffset + i] = 0x00;
            }
            m_uTF8Encoding.GetBytes(str, 0, str.Length, m_aData, m_nOffset);
            m_nOffset = m_nOffset + nMaxLen;
        }

		public void WriteTWValue(string str, int nMaxLen)
		{
            // Every byte the conversion returns is copied, and only the cursor advance is capped
            // at nMaxLen.
            byte[] nUTotalByte = SlpConvert.WriteTWUnicode(str, m_encoding, nMaxLen);
            int nUTotalByteLen = nUTotalByte.Length;

            for (int i = 0; i < nUTotalByteLen; i++)
			{
                m_aData[m_nOffset + i] = nUTotalByte[i];
			}

			if (nUTotalByteLen > nMaxLen)
				m_nOffset = m_nOffset + nMaxLen;
			else
				m_nOffset += nUTotalByteLen;
		}

		/// <summary>
		/// Fixed-width field in the scale encoding: zeroed to nLen, then encoded, then the cursor
		/// moves exactly nLen.
		/// </summary>
		public void WriteAsciiStringValue(string sValue, int nLen) 
		{
			for (int i = 0; i < nLen; i++)
			{
				m_aData[(m_nOffset + i)] = 0;
			}
			m_encoding.GetBytes(sValue, 0, sValue.Length, m_aData, m_nOffset);

			m_nOffset = m_nOffset + nLen;
		}

		public void WriteAsciiValue(int nValue, char cFiller, int nLen)
		{
			// The converter advances the cursor itself through the ref argument.
			SlpConvert.Num2Ascii(m_encoding, m_aData, nValue, cFiller, ref m_nOffset, nLen);
		}

		public void WriteAsciiValue2(int nValue, char cFiller, int nLen)
		{
			SlpConvert.Num2Ascii2(m_encoding, m_aData, nValue, cFiller, ref m_nOffset, nLen);
		}

		public bool ReadNumValue(ref int nValue)
		{
			return SlpConvert.ReadEmzNumField(m_encoding, m_aData, ref m_nOffset, ref nValue);
		}

        public bool ReadUTF8StringValue(ref string sValue)
        {
            return SlpConvert.ReadUTF8StringField(m_uTF8Encoding, m_aData, ref m_nOffset, ref sValue);
        }

        public bool ReadUTF8StringValue2(ref string sValue, int nLen)
        {
            bool bReturn = true;
            // Always reports success, whatever string is returned.
            sValue = SlpConvert.ReadUTF8String(m_uTF8Encoding, m_aData, ref m_nOffset, nLen);
            return bReturn;
        }

		public bool ReadStringValue(ref string sValue)
		{
			// The euro conversion runs on the buffer before the field is decoded, matching the
			// conversion done on UNI7 writes.
			if (Model == SlpScaleModel.UNI7 && ((Teltavik.Slp.SlpApp.theApp.theSetup.m_GeneralSettings.m_aSettings.GetSetting((int)IWSettings.UNI7CompatMode)) == false))
				SlpConvert.ConvertUni7EuroSymbol(ref m_aData, true);

			return SlpConvert.ReadEmzStringField(m_encoding, m_aData, ref m_nOffset, ref sValue);
		}

		public bool ReadNumStringValue(ref string sValue)
		{
			return SlpConvert.ReadEmzNumStringField(m_encoding, m_aData, ref m_nOffset, ref sValue);
		}

		public bool ReadBcdValue(ref int nValue, int nLen)
		{
			// Bcd2Num advances the cursor through ref, so unlike WriteBcdValue the advance is left
			// to the converter. Always reports success.
			nValue = SlpConvert.Bcd2Num(m_aData, ref m_nOffset, nLen);
			return true;
		}


		public bool ReadByteValue(ref int nValue)
		{
			nValue = m_aData[m_nOffset];
			m_nOffset ++;
			return true;
		}

		public bool ReadHexValue(byte[] bt, ref long nValue, int nLen)
		{
			// Reads from the passed array bt, not m_aData, yet still advances this object's
			// cursor. bt is expected to share the buffer's layout.
			nValue = SlpConvert.Hex2Num(bt, ref m_nOffset, nLen);
			return true;
		}

		public bool ReadAsciiValue(ref int nValue, int nLen)
		{
			nValue = SlpConvert.Ascii2Num(m_encoding, m_aData, ref m_nOffset, nLen);
			return true;
		}

		public bool ReadAsciiStringValue(ref string sValue, int nLen)
		{
			sValue = SlpConvert.Ascii2String(m_encoding, m_aData, ref m_nOffset, nLen);
			return true;
		}

		public void SkipFiller(int nValue, int nLen)
		{
			// When writing, fills nLen bytes with the low byte of nValue. When reading, it only
			// skips them.
			if (IsWriting)
				for(int i=0; i<nLen; i++)
					m_aData[m_nOffset + i] = (byte)nValue;

			m_nOffset += nLen;
		}

		public void CopyFiller(ref byte[] aSrc, int nLen)
		{
			// Both arrays are indexed at the same positions, so aSrc must be laid out like
			// m_aData. Writing copies from aSrc into the buffer; reading copies back out into
			// aSrc.
			if (IsWriting)
				for(int i=m_nOffset; i<m_nOffset + nLen;  i++)
					m_aData[i] = aSrc[i];
			else
				for(int i=m_nOffset; i<m_nOffset + nLen;  i++)
					aSrc[i] = m_aData[i];				

			m_nOffset += nLen;
		}

		// skip any possible value
		public void SkipValue(int nLen)
		{
			// nLen means different things by direction. When writing it is a byte count, filled
			// with commas. When reading it is a number of fields, each skipped by SkipEmzField.
			if (IsWriting)
			{
				for(int i=0; i<nLen; i++)
					m_aData[m_nOffset + i] = (byte)','; // use default string filler
					
				m_nOffset += nLen;
			}
			else
			{
				for(int i=0; i<nLen; i++)
					SlpConvert.SkipEmzField(m_encoding, m_aData, ref m_nOffset);
			}
		}
	}
}
