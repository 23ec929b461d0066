/*
 * Holds a net4 scale configuration in two forms. One form is a set of raw byte blocks sized from a
 * setup object and saved through an archive. The other is a text image exchanged with the scale as
 * CRLF-terminated lines: the first line lists field ids, each after a colon, and later lines list
 * comma-separated values. The ConvertFromScale methods cache the raw bytes and parse them into
 * field and value lists, and the ConvertToScale methods rebuild a cache from a field list and its
 * first value row. The main and Adjust halves each keep their own cache and lists and share only
 * the setup object.
 */
using System; 
using System.IO;
using System.Collections;
using Teltavik.Slp.Utils; 
using Teltavik.Slp.Setup; 

namespace Teltavik.Slp.ScaleDb 
{
	//SLP Scale Configuration 
	//------------------------
	// net4 Scale Config. 
	[Serializable()]  
	public class SlpScaleNet4Config : ISlpSetupItem
	{
		/// <summary>
		/// Supplies the block sizes for the setup-based constructor and the field definitions that
		/// GetField and GetFieldAdjust use to decide which values get quotes.
		/// </summary>
		public SlpSetupNet4ScaleConfig m_ScaleConfigSetup;
		public byte[] m_aKeyLockDisplayKey;
		public byte[] m_aKeyLockFuncKey;
		public byte[] m_aKeyLockStrokeKey;
		public byte[] m_aPluOverride;
		public byte[] m_aDataDistributionData;
		public byte[] m_aDataDistributionMachine;
		public byte[] m_aPresetReportCumu;
		public byte[] m_aPresetReportDaily;
		public byte[] m_aPresetReportWeekly;
        public byte[] m_aDataStorageTotalAdd;
        public byte[] m_aTotalPrintSetting;
		public SlpDataBlock m_Data = new SlpDataBlock();
		public SlpDataBlock m_Machine = new SlpDataBlock();
		/// <summary>
		/// Raw text image of the main configuration: read from file, copied in by ConvertFromScale
		/// or rebuilt by ConvertToScale.
		/// </summary>
		public byte[] m_aAllDataCache;
        /// <summary>
        /// Adjust counterpart of m_aAllDataCache, filled by the matching Adjust methods.
        /// </summary>
        public byte[] m_aAllDataCache_Adjust;

		/// <summary>
		/// Field id strings parsed from the first line of the main image, in order; their positions
		/// line up with the values in each row of m_aValueList.
		/// </summary>
		public ArrayList m_aFieldList = new ArrayList();
		/// <summary>
		/// One entry per value line; each entry is itself an ArrayList of value strings with
		/// surrounding quotes removed.
		/// </summary>
		public ArrayList m_aValueList = new ArrayList();
		public ArrayList m_aFieldListAdjust = new ArrayList();
		public ArrayList m_aValueListAdjust = new ArrayList();

		//-----------------------------------------------
		// Function : SlpScaleNet4Config (File Contructor)
		//
		// Description : Constructs a configuration object from
		//               the given configuration files
		//
        public SlpScaleNet4Config(string sFileName, string sAdjustFileName)
		{
			// Load the configuration from a file. Will throw
			// an exception if it cannot be loaded.
			if (LoadFromFile(sFileName, sAdjustFileName) != SlpErrCode.OK)
                throw new Exception("Error loading scale config from file");
		}

		//-----------------------------------------------
		// Function : SlpScaleNet4Config
		//
		// Description : Constructs a configuration object
		//
		public SlpScaleNet4Config()
		{
		}

		//-----------------------------------------------
		// Function : SlpScaleNet4Config (Non-default Contructor)
		//
		// Description : Constructs a configuration object
		//
		public SlpScaleNet4Config(SlpSetupNet4ScaleConfig net4ConfigSetup)
		{
			// The setup is kept by reference and its size fields must already be set, because
			// every block below takes its length from it.
			m_ScaleConfigSetup = net4ConfigSetup;

			// Allocate space for the other items.
			m_aDataDistributionData = new byte[m_ScaleConfigSetup.m_nDataDisDataSize];
			m_aDataDistributionMachine = new byte[m_ScaleConfigSetup.m_nDataDisMachineSize];
			m_aKeyLockDisplayKey = new byte[m_ScaleConfigSetup.m_nKeyLockDisplaySize];
			m_aKeyLockFuncKey = new byte[m_ScaleConfigSetup.m_nKeyLockFunctionSize];
			m_aKeyLockStrokeKey = new byte[m_ScaleConfigSetup.m_nKeyLockStrokeSize];
			m_aPluOverride = new byte[m_ScaleConfigSetup.m_nPluSize];
			m_aPresetReportCumu = new byte[m_ScaleConfigSetup.m_nPresetReportCumuSize];
			m_aPresetReportDaily = new byte[m_ScaleConfigSetup.m_nPresetReportDailySize];
			m_aPresetReportWeekly = new byte[m_ScaleConfigSetup.m_nPresetReportWeeklySize];
			m_aDataStorageTotalAdd = new byte[m_ScaleConfigSetup.m_nDataStorageTotalSize];
			m_aTotalPrintSetting = new byte[m_ScaleConfigSetup.m_nTotalPrintSettingSize];
			// Both caches start as 8192 zero bytes, the same capacity the ConvertToScale builders
			// write into.
			m_aAllDataCache = new byte[8192];
			m_aAllDataCache_Adjust = new byte[8192];
		}

		/// <summary>
		/// Fills both caches from disk, returning OK, FileNotExist or SetupLoadError; the file
		/// constructor throws on any result other than OK.
		/// </summary>
		public SlpErrCode LoadFromFile(string sFileName, string sAdjustFileName)
		{
			SlpErrCode nErr = SlpErrCode.OK;
			FileStream file = null;
			BinaryReader reader = null;
			FileStream fileAdjust = null;
			BinaryReader readerAdjust = null;

			// Both files must exist; if either is missing nothing is read and both caches keep
			// their current contents.
			if (!File.Exists(sFileName) || !File.Exists(sAdjustFileName))
			{
				// Config file doesn't exist use default
				return SlpErrCode.FileNotExist;
			}

			try
			{
				file = new FileStream(sFileName, FileMode.Open, FileAccess.Read);
				reader = new BinaryReader(file);
				// The whole file is read in one call, so the cache length equals the file length
				// rather than a fixed 8192.
				m_aAllDataCache = reader.ReadBytes((int)file.Length);
				reader.Close();

				fileAdjust = new FileStream(sAdjustFileName, FileMode.Open, FileAccess.Read);
				readerAdjust = new BinaryReader(fileAdjust);
				m_aAllDataCache_Adjust = readerAdjust.ReadBytes((int)fileAdjust.Length);
				readerAdjust.Close();

				// Decoding happens only after both files are read, and only when the setting is
				// on, so the caches hold the decoded bytes from this point on.
				if (SlpUtils.GetSetting(SlpSettingId.EncryptScaleConfigFile))
				{
					m_aAllDataCache = SlpEncode.Decode(m_aAllDataCache);
					m_aAllDataCache_Adjust = SlpEncode.Decode(m_aAllDataCache_Adjust);
				}
			}
			catch (Exception e)
			{
				// Any failure is logged and reported as SetupLoadError; if the first file was read
				// before the failure, m_aAllDataCache has already been replaced.
				SlpApp.theApp.m_EventLog.LogException(e);
				nErr = SlpErrCode.SetupLoadError;
			}

			return nErr;
		}

		//-----------------------------------------------
		// Function : SlpSerialize
		//
		// Description : serializes scale configuration data
		// to/from the specified archive.
		//
		public void SlpSerialize(SlpArchive ar)
		{
			// Check version number
			ar.CheckVersion(100);

			// ISlpSetupItem
			ISlpSetupItem ssi = m_ScaleConfigSetup;
			// The setup item goes through the archive by ref, so on load the field is replaced by
			// whatever object the archive produces.
			ar.SerializeSetupItem(ref ssi);
			m_ScaleConfigSetup = (SlpSetupNet4ScaleConfig)ssi;

			// Now the configuration items.
			// Variable length data requires us to serialize the size
			// first then the data.
			// For the size we need to do a bit of tricky to avoid expanding
			// the buffers unecessarily.
			int nDDSize = 0;
			int nDDMSize = 0;
			int nKDLSize = 0;
			int nKFSize = 0;
			int nKSSize = 0;
			int nPluSize = 0;
			int nPrintDSize = 0;
			int nPrintWSize = 0;
			int nPrintCSize = 0;
			int nDataStorageSize = 0;
			int nPrintSetting = 0;
			int i;

			if (ar.IsLoading())
			{
				// The eleven sizes are read in a fixed order, which must match the write order in
				// the else branch exactly, or every block below would get the wrong length.
				ar.SerializeInt32(ref nKFSize);
				ar.SerializeInt32(ref nKSSize);
				ar.SerializeInt32(ref nKDLSize);
				ar.SerializeInt32(ref nPluSize);
				ar.SerializeInt32(ref nPrintDSize);
				ar.SerializeInt32(ref nPrintWSize);
				ar.SerializeInt32(ref nPrintCSize);
				ar.SerializeInt32(ref nDDSize);
				ar.SerializeInt32(ref nDDMSize);
				ar.SerializeInt32(ref nDataStorageSize);
                ar.SerializeInt32(ref nPrintSetting);

				// Now we know the sizes so allocate the space.
				m_aDataDistributionData = new byte[nDDSize];
				m_aDataDistributionMachine = new byte[nDDMSize];
				m_aKeyLockDisplayKey = new byte[nKDLSize];
				m_aKeyLockFuncKey = new byte[nKFSize];
				m_aKeyLockStrokeKey = new byte[nKSSize];
				m_aPluOverride = new byte[nPluSize];
				m_aPresetReportCumu = new byte[nPrintCSize];
				m_aPresetReportDaily = new byte[nPrintDSize];
				m_aPresetReportWeekly = new byte[nPrintWSize];
				m_aDataStorageTotalAdd = new byte[nDataStorageSize];
                m_aTotalPrintSetting = new byte[nPrintSetting];
				// The caches and the parsed field and value lists are not part of the archive;
				// after loading, the caches are reset to 8192 zero bytes.
				m_aAllDataCache = new byte[8192];
				m_aAllDataCache_Adjust = new byte[8192];
			}
			else
			{
				// When saving, each size is the current array length, so the archive records
				// whatever the blocks hold now rather than the setup sizes.
				nDDSize = m_aDataDistributionData.Length;
				nDDMSize = m_aDataDistributionMachine.Length;
				nKDLSize = m_aKeyLockDisplayKey.Length;
				nKFSize = m_aKeyLockFuncKey.Length;
				nKSSize = m_aKeyLockStrokeKey.Length;
				nPluSize = m_aPluOverride.Length;
				nPrintCSize = m_aPresetReportCumu.Length;
				nPrintDSize = m_aPresetReportDaily.Length;
				nPrintWSize = m_aPresetReportWeekly.Length;
				nDataStorageSize = m_aDataStorageTotalAdd.Length;
                nPrintSetting = m_aTotalPrintSetting.Length;

				ar.SerializeInt32(ref nKFSize);
				ar.SerializeInt32(ref nKSSize);
				ar.SerializeInt32(ref nKDLSize);
				ar.SerializeInt32(ref nPluSize);
				ar.SerializeInt32(ref nPrintDSize);
				ar.SerializeInt32(ref nPrintWSize);
				ar.SerializeInt32(ref nPrintCSize);
				ar.SerializeInt32(ref nDDSize);
				ar.SerializeInt32(ref nDDMSize);
				ar.SerializeInt32(ref nDataStorageSize);
                ar.SerializeInt32(ref nPrintSetting);
			}

			// The bytes follow in the same order as the sizes; the same loops serve loading and
			// saving because SerializeByte works by ref on each element.
			for (i = 0; i < nKFSize; i++)
				ar.SerializeByte(ref m_aKeyLockFuncKey[i]);

			for (i = 0; i < nKSSize; i++)
				ar.SerializeByte(ref m_aKeyLockStrokeKey[i]);

			for (i = 0; i < nKDLSize; i++)
				ar.SerializeByte(ref m_aKeyLockDisplayKey[i]);

			for (i = 0; i < nPluSize; i++)
				ar.SerializeByte(ref m_aPluOverride[i]);

			for (i = 0; i < nPrintDSize; i++)
				ar.SerializeByte(ref m_aPresetReportDaily[i]);

			for (i = 0; i < nPrintWSize; i++)
				ar.SerializeByte(ref m_aPresetReportWeekly[i]);

			for (i = 0; i < nPrintCSize; i++)
                ar.SerializeByte(ref m_aPresetReportCumu[i]);

			for (i = 0; i < nDDSize; i++)
				ar.SerializeByte(ref m_aDataDistributionData[i]);

			for (i = 0; i < nDDMSize; i++)
				ar.SerializeByte(ref m_aDataDistributionMachine[i]);

			for (i = 0; i < nDataStorageSize; i++)
				ar.SerializeByte(ref m_aDataStorageTotalAdd[i]);


			for (i = 0; i < nPrintSetting; i++)
                ar.SerializeByte(ref m_aTotalPrintSetting[i]);

			// Serialize the user's database
			m_Data.SlpSerialize(ar);
		}

		/// <summary>
		/// Copies the first nDataSize bytes into the main cache, then cuts them into
		/// CRLF-terminated lines: the first line goes to GetFieldsIdList and each later line to
		/// GetValueList, which can end the scan by returning false. Both lists are replaced on
		/// every call, and the method always returns OK.
		/// </summary>
		public SlpErrCode ConvertFromScale(byte[] aScaleData, int nDataSize, SlpScale scale)
		{
			SlpCommsSerialize ar = new SlpCommsSerialize((byte[])aScaleData, nDataSize, true, scale, null, SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion);

			// Only the first nDataSize bytes are cached, and the line scan below covers the same
			// bytes.
			m_aAllDataCache = new byte[nDataSize];
			for (int i = 0; i < nDataSize; i++)
			{
				m_aAllDataCache[i] = (byte)aScaleData[i];
			}

			int nFirst = 0;
			int nFirstLine = 1;
			m_aFieldList = new ArrayList();
			m_aValueList = new ArrayList();
			// The loop stops one byte early so that nIndex + 1 is always in range when testing for
			// CR LF.
			for (int nIndex = 0; nIndex + 1 < nDataSize; nIndex++)
			{
				if ((aScaleData[nIndex] == 13) && (aScaleData[nIndex + 1] == 10))
				{
					// The slice runs from nFirst through the LF. For "\r\n" at 10 and then at 20,
					// the first slice is bytes 0 to 11 and the next is bytes 10 to 21.
					byte[] byte1 = new byte[nIndex - nFirst + 2];
					Array.Copy(aScaleData, nFirst, byte1, 0, (nIndex - nFirst) + 2);
					// nFirst is set to the CR, not past the LF, so every slice after the first
					// begins with the previous line's CR LF; GetValueList skips those two bytes.
					nFirst = nIndex;

					if (nFirstLine == 1)
					{
						GetFieldsIdList(byte1, ref  m_aFieldList);
						nFirstLine++;
					}
					else
					{
						if (GetValueList(byte1, ref m_aValueList) == false)
							break;
					}

				}
			}
			return SlpErrCode.OK;
		}

		/// <summary>
		/// Same line-scanning parse as ConvertFromScale, writing into the Adjust cache and the
		/// Adjust field and value lists.
		/// </summary>
		public SlpErrCode ConvertFromScaleAdjust(byte[] aScaleData, int nDataSize, SlpScale scale)
		{
			SlpCommsSerialize ar = new SlpCommsSerialize((byte[])aScaleData, nDataSize, true, scale, null, SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion);

			m_aAllDataCache_Adjust = new byte[nDataSize];
			for (int i = 0; i < nDataSize; i++)
			{
				m_aAllDataCache_Adjust[i] = (byte)aScaleData[i];
			}

			int nFirst = 0;
			int nFirstLine = 1;
			m_aFieldListAdjust = new ArrayList();
			m_aValueListAdjust = new ArrayList();
			for (int nIndex = 0; nIndex + 1 < nDataSize; nIndex++)
			{
				if ((aScaleData[nIndex] == 13) && (aScaleData[nIndex + 1] == 10))
				{
					byte[] byte1 = new byte[nIndex - nFirst + 2];
					Array.Copy(aScaleData, nFirst, byte1, 0, (nIndex - nFirst) + 2);
					nFirst = nIndex;

					if (nFirstLine == 1)
					{
						GetFieldsIdList(byte1, ref  m_aFieldListAdjust);
						nFirstLine++;
					}
					else
					{
						if (GetValueList(byte1, ref m_aValueListAdjust) == false)
							break;
					}

				}
			}
			return SlpErrCode.OK;
		}

		/// <summary>
		/// Adds each field id to the list: the text between the most recent colon and the next
		/// comma or CR. For ":12,:34\r\n", the colon at 0 and comma at 3 give start 1 and length 2,
		/// so "12", then "34".
		/// </summary>
		private void GetFieldsIdList(byte[] byteFields, ref ArrayList fieldIdlist)
		{
			int nFirst = 0;
			string sFields = "0000";
			for (int nIndex = 0; nIndex < byteFields.Length; nIndex++)
			{
				if (byteFields[nIndex] == ':')
				{
					nFirst = nIndex;
				}

				// The CR test checks that the next index exists before reading it, so a slice
				// ending in a bare CR adds nothing for that field.
				if ((byteFields[nIndex] == ',') || (byteFields[nIndex] == 13 && byteFields.Length > (nIndex + 1) && byteFields[nIndex + 1] == 10))
				{
					int i = nFirst + 1;
					sFields = SlpConvert.Ascii2String(System.Text.Encoding.UTF8, byteFields, ref i, (nIndex - nFirst) - 1);
					fieldIdlist.Add(sFields);
				}
			}

		}

		/// <summary>
		/// Splits one line into values and appends them as one row to valueList; returns false only
		/// for slices shorter than three bytes.
		/// </summary>
		private bool GetValueList(byte[] databytes, ref ArrayList valueList)
		{
			if (databytes.Length < 3)
				return false;

			int nFirst = 0;
			string sValue = "";
			ArrayList singleList = new ArrayList();

			if (databytes[0] == 13 && databytes[1] == 10)
			{
				nFirst = 2;
			}

			// The loop starts at 1 so a leading CR from the previous line is not mistaken for this
			// line's terminator.
			for (int nIndex = 1; nIndex < databytes.Length; nIndex++)
			{
				if (databytes[nIndex] == ',')
				{
					int i = nFirst;
					sValue = SlpConvert.Ascii2String(System.Text.Encoding.UTF8, databytes, ref i, (nIndex - nFirst));
					// A value that opens with a quote but does not yet close with one keeps nFirst
					// where it is, so the next comma lengthens it: for "a,b" the first pass gives
					// the text "a with its opening quote, and the second gives "a,b" in quotes,
					// which is then stripped to a,b.
					if (sValue != "" && sValue.Substring(0, 1) == "\"" && sValue.Substring(sValue.Length - 1, 1) != "\"")
						continue; //is "\,\"xxx" , something like this, need to get next ',' to get real value
					nFirst = nIndex + 1;
					if (sValue == "\"\"")
						sValue = "";
					// Strips the first and last characters of any quoted value longer than one
					// character; a pair of quotes alone has already become empty.
					if (sValue.Length > 1 && sValue.Substring(0, 1) == "\"")
						sValue = sValue.Substring(1, sValue.Length - 2);
					singleList.Add(sValue);
				}
				// The line's closing CR LF ends the last value, which is added before the whole
				// row goes into valueList.
				if (databytes[nIndex] == 13 && databytes.Length > (nIndex + 1) && databytes[nIndex + 1] == 10)
				{
					int i = nFirst;
					sValue = SlpConvert.Ascii2String(System.Text.Encoding.UTF8, databytes, ref i, (nIndex - nFirst));
					if (sValue == "\"\"")
						sValue = "";
					if (sValue.Length > 1 && sValue.Substring(0, 1) == "\"")
						sValue = sValue.Substring(1, sValue.Length - 2);
					singleList.Add(sValue);
					valueList.Add(singleList);
				}
			}
			return true;

		}


		/// <summary>
		/// Builds a throwaway SlpNet4Scale for the given model, with an empty name and the
		/// configured comms log size, and parses through the SlpScale overload.
		/// </summary>
		public SlpErrCode ConvertFromScale(byte[] aScaleData, int nDataSize, SlpScaleModel nModel)
		{
			SlpNet4Scale thisScale = new SlpNet4Scale(new SlpNet4ScaleDef(nModel), "", SlpApp.theApp.theSetup.m_GeneralSettings.m_nMaxCommsLogSize);
			return ConvertFromScale(aScaleData, nDataSize, thisScale);
		}

		public SlpErrCode ConvertFromScaleAdjust(byte[] aScaleData, int nDataSize, SlpScaleModel nModel)
		{
			SlpNet4Scale thisScale = new SlpNet4Scale(new SlpNet4ScaleDef(nModel), "", SlpApp.theApp.theSetup.m_GeneralSettings.m_nMaxCommsLogSize);
			return ConvertFromScaleAdjust(aScaleData, nDataSize, thisScale);
		}
		/// <summary>
		/// Builds the Adjust text image from the Adjust field list and only the first value row,
		/// using the same layout as ConvertToScale; an empty value list, a non-numeric field id or
		/// output over 8192 bytes throws inside the try and yields InternalSoftError.
		/// </summary>
		public SlpErrCode ConvertToScale_Adjust()
		{
			SlpErrCode nErr = SlpErrCode.OK;
			int nBufferIndex = 0;
			try
			{
				byte[] buf = new byte[8192];
				byte m_wColon = (byte)Convert.ToInt32(':');
				byte m_wComma = (byte)Convert.ToInt32(',');

				for (int nField = 0; nField < m_aFieldListAdjust.Count; nField++)
				{
					buf[nBufferIndex++] = m_wColon;
					string sField = m_aFieldListAdjust[nField].ToString();
					for (int nFieldIndex = 0; nFieldIndex < sField.Length; nFieldIndex++)
					{
						char c = sField[nFieldIndex];
						// Each char becomes one byte taken from its character code, so the image
						// is written one byte per character.
						buf[nBufferIndex++] = (byte)Convert.ToInt32(c);
					}
					if (nField != m_aFieldListAdjust.Count - 1)
						buf[nBufferIndex++] = m_wComma;
				}
				buf[nBufferIndex++] = 13;
				buf[nBufferIndex++] = 10;
				ArrayList arrayFirstValue = (ArrayList)m_aValueListAdjust[0];
				for (int nValue = 0; nValue < arrayFirstValue.Count; nValue++)
				{
					string sValue = arrayFirstValue[nValue].ToString();
					// Quotes are added only for fields whose Adjust definition is text; ids not
					// found default to integer and are written without quotes.
					if (GetFieldAdjust(m_aFieldListAdjust[nValue].ToString()).m_nType == dbType.dbText)
						sValue = "\"" + sValue + "\"";
					for (int nValueIndex = 0; nValueIndex < sValue.Length; nValueIndex++)
					{
						char c = sValue[nValueIndex];
						buf[nBufferIndex++] = (byte)Convert.ToInt32(c);
					}
					if (nValue != arrayFirstValue.Count - 1)
						buf[nBufferIndex++] = m_wComma;
				}
				buf[nBufferIndex++] = 13;
				buf[nBufferIndex++] = 10;

				// The cache is cut to exactly the bytes written, ending with the final CR LF.
				m_aAllDataCache_Adjust = new byte[nBufferIndex];
				Array.Copy(buf, m_aAllDataCache_Adjust, m_aAllDataCache_Adjust.Length);
			}
			catch
			{
				nErr = SlpErrCode.InternalSoftError;
			}


			return nErr;
		}

		/// <summary>
		/// Writes ":id" entries joined by commas, then CR LF, then the first value row with text
		/// fields in quotes, then CR LF. With fields 12 and 34 and values 5 and ab, where 34 is
		/// text, the image is the fields line followed by a line holding 5 and ab in quotes.
		/// </summary>
		public SlpErrCode ConvertToScale()
		{
			SlpErrCode nErr = SlpErrCode.OK;
			int nBufferIndex = 0;
			try
			{
				byte[] buf = new byte[8192];
				byte m_wColon = (byte)Convert.ToInt32(':');
				byte m_wComma = (byte)Convert.ToInt32(',');

				for (int nField = 0; nField < m_aFieldList.Count; nField++)
				{
					buf[nBufferIndex++] = m_wColon;
					string sField = m_aFieldList[nField].ToString();
					for (int nFieldIndex = 0; nFieldIndex < sField.Length; nFieldIndex++)
					{
						char c = sField[nFieldIndex];
						buf[nBufferIndex++] = (byte)Convert.ToInt32(c);
					}
					if (nField != m_aFieldList.Count - 1)
						buf[nBufferIndex++] = m_wComma;
				}
				buf[nBufferIndex++] = 13;
				buf[nBufferIndex++] = 10;
				ArrayList arrayFirstValue = (ArrayList)m_aValueList[0];
				for (int nValue = 0; nValue < arrayFirstValue.Count; nValue++)
				{
					string sValue = arrayFirstValue[nValue].ToString();
                    // Field type comes from GetField, whose fallback is text, so values of unknown
                    // ids are quoted here.
                    if (GetField(m_aFieldList[nValue].ToString()).m_nType == dbType.dbText)
					    sValue = "\"" + sValue + "\"";
					for (int nValueIndex = 0; nValueIndex < sValue.Length; nValueIndex++)
					{
						char c = sValue[nValueIndex];
						buf[nBufferIndex++] = (byte)Convert.ToInt32(c);
					}
					if (nValue != arrayFirstValue.Count - 1)
						buf[nBufferIndex++] = m_wComma;
				}
				buf[nBufferIndex++] = 13;
				buf[nBufferIndex++] = 10;

				// This cache is one byte longer than what was written, leaving a zero byte after
				// the final CR LF.
				m_aAllDataCache = new byte[nBufferIndex + 1];
				Array.Copy(buf, m_aAllDataCache, m_aAllDataCache.Length);
			}
			catch
			{
				nErr = SlpErrCode.InternalSoftError;
			}


			return nErr;
		}

		/// <summary>
		/// Matches by numeric config field id, first in the general system fields and then in each
		/// machine distribution entry's three fields; Convert.ToInt32 throws on a non-numeric id.
		/// </summary>
		private SlpField GetField(string sFieldId)
		{
			foreach (SlpField field in m_ScaleConfigSetup.m_aGeneralFieldsSystem.m_aFields)
			{
				if (field.m_nConfigFieldId == Convert.ToInt32(sFieldId))
					return field;
			}

			for (int i = 0; i < m_ScaleConfigSetup.m_aDataDistributionMachineFields.Count; i++)
			{
				SlpSetupNet4ScaleConfig.m_aDataDisMachineChild tempChild = (SlpSetupNet4ScaleConfig.m_aDataDisMachineChild)m_ScaleConfigSetup.m_aDataDistributionMachineFields[i];
				if (tempChild.MachineNo.m_nConfigFieldId == Convert.ToInt32(sFieldId))
					return tempChild.MachineNo;
				if (tempChild.SendFlag.m_nConfigFieldId == Convert.ToInt32(sFieldId))
					return tempChild.SendFlag;
				if (tempChild.MachineAddr.m_nConfigFieldId == Convert.ToInt32(sFieldId))
					return tempChild.MachineAddr;
			}

			// When no definition matches, a text field with id 1 is returned, so callers never
			// receive null.
			return new SlpField() { m_nId = 1, m_nType = dbType.dbText };
		}

		/// <summary>
		/// Looks only in the general Adjust fields and, unlike GetField, falls back to an integer
		/// field.
		/// </summary>
		private SlpField GetFieldAdjust(string sFieldId)
		{
			foreach (SlpField field in m_ScaleConfigSetup.m_aGeneralFieldsAdjust.m_aFields)
			{
				if (field.m_nConfigFieldId == Convert.ToInt32(sFieldId))
					return field;
			}

			return new SlpField() { m_nId = 1, m_nType = dbType.dbInteger };
		}

		public SlpErrCode ConvertToScale(byte[] aScaleData, int nDataSize, SlpScale scale)
		{
            // The buffer is wrapped with the flag false, where the ConvertFromScale methods pass
            // true, and handed to ConvertFormat with the main field and value lists.
            SlpCommsSerialize ar = new SlpCommsSerialize((byte[])aScaleData, nDataSize, false, scale, null, SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion);
			return ConvertFormat(ar, m_aFieldList, m_aValueList);
		}

		public SlpErrCode ConvertToScale(byte[] aScaleData,int nDataSize, SlpScaleModel nModel, out SlpCommsSerialize commsSerialize)
		{
			// Builds a scale for the model as the ConvertFromScale overload does, and returns the
			// archive through the out parameter so the caller can use it after ConvertFormat.
			SlpNet4Scale thisScale = new SlpNet4Scale(new SlpNet4ScaleDef(nModel), "", SlpApp.theApp.theSetup.m_GeneralSettings.m_nMaxCommsLogSize);
            SlpCommsSerialize ar = new SlpCommsSerialize((byte[])aScaleData, nDataSize, false, thisScale, null, SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion);
			SlpErrCode nErr = ConvertFormat(ar, m_aFieldList, m_aValueList);
			commsSerialize = ar;
			return nErr;
		}

		public SlpErrCode ConvertFormat(SlpCommsSerialize ar, ArrayList afieldIdList, ArrayList aValueList)
		{
			return SlpErrCode.OK;
		}
	}

}
