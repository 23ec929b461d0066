/*
 * Builds outgoing scale messages for a PLU row. It covers full Net4 PLU records, the Net4 field-id
 * line, and the price change and markdown messages of the other scale models. GetScaleSendDataNet4
 * and GetMkdPriceChangeData run price items 1 to 5 through SerializeScaleDataNET4. That method
 * writes values in the same order that GetSendFieldsIdNet4 writes field codes: both use the four
 * fixed codes, m_aNet4FieldsBefore, the 0058 or 10058 slot and m_aNet4FieldsAfter, and both drop
 * skipped fields through GetFieldNet4Flag. The price change methods pick a message number and
 * serializer from ar.Model, the country version and settings, report it through nMsgNo, and return
 * false with nMsgNo 0 for models they don't handle.
 */
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Setup;
using Teltavik.Slp.Utils;
using System;
using System.Collections;
using System.Data;

namespace Teltavik.Slp.SlpApp
{
	public partial class PluTable : SlpDbTable
	{
		/// <summary>
		/// Returns false only when the SupportSending4DigitLogo setting is on, the model is UNI7,
		/// WMAI or WMMICRO, and zone field 53, 54 or 96 for nPriceZone is above 999, i.e. needs
		/// four digits. With the setting off, or for any other model, it returns true without
		/// reading the row. Example: field 54 at 1000 gives false, while 999 in all three gives
		/// true.
		/// </summary>
		private bool CheckLogoNo4digit(SlpScaleModel nModel, DataRow row, ArrayList aZoneValues, int nPriceZone)
		{
			bool bRes = true;
			// Check "4 digit logo" numbers when transferring PLU to scale, only if the setting is enabled.
			if (!SlpUtils.GetSetting(SlpSettingId.SupportSending4DigitLogo))
			{
				return true;
			}
			switch (nModel)
			{
				case SlpScaleModel.UNI7:
				case SlpScaleModel.WMAI:
				case SlpScaleModel.WMMICRO:
					// The else-if chain stops at the first field over 999, so later fields are not
					// read once one has failed.
					if (GetNumericZoneValue(row, aZoneValues, 53, nPriceZone) > 999) { bRes = false; }
					else if (GetNumericZoneValue(row, aZoneValues, 54, nPriceZone) > 999) { bRes = false; }
					else if (GetNumericZoneValue(row, aZoneValues, 96, nPriceZone) > 999) { bRes = false; }
					break;
			}
			return bRes;
		}
		/// <summary>
		/// Reads the zone rows and price rows for nRecNo and runs the logo check before anything is
		/// serialized, so a failed check writes nothing and returns false with nMsgNo 0. The check
		/// is given ar.m_Scale.m_nModel but the switch uses ar.Model. A UNI7 that passes the check
		/// still reaches the default case and returns false.
		/// </summary>
		public override bool GetScaleSendDataNet4(
			 SlpCommsSerialize ar,					// Serilize object
			 DataRow row,						// Current table row
			 long nRecNo,						// Source row no
			 int nScaleId,
			 out int nMsgNo
			)
		{
			// Zone values are fetched once here and shared by the check and every record written
			// in the loop below.
			ArrayList aZoneValues = GetZoneRows(ar, nRecNo);
			ArrayList aPriceRows = GetPriceRows(ar, nRecNo);
			if (!CheckLogoNo4digit(ar.m_Scale.m_nModel, row, aZoneValues, ar.m_Scale.m_nPriceZone))
			{
				nMsgNo = 0;
				return false;
			}
			switch (ar.Model)
			{
				case SlpScaleModel.UNI9:
				case SlpScaleModel.UNI8:
				case SlpScaleModel.UNI10:
				case SlpScaleModel.WMAI:
				case SlpScaleModel.WMMICRO:
					{
						nMsgNo = 1;
						// Writes item 1 (the PLU) and then items 2 to 5. With IsSinglePriceMaster
						// set, only item 1 goes out. Price items with no usable row are dropped
						// inside SerializeScaleDataNET4, so fewer than five records may be written
						// while nMsgNo stays 1.
						for (int nItem = 1; nItem < 6; nItem++)
						{
							if (theApp.theSetup.IsSinglePriceMaster && nItem > 1)
								break;
							SerializeScaleDataNET4(ar, row, aZoneValues, aPriceRows, nScaleId, nItem);
						}
					}
					break;
				default:
					{
						nMsgNo = 0;
						return false; // Unsupported operation.
					}
			}

			return true;
		}
		/// <summary>
		/// Turns a field code into its index in PLUFIELDSIDLIST by comparing ToString of each
		/// entry, then looks that index up among the setup's PLU fields. It returns that field's
		/// m_nFieldUpdateFlag and sets bSkip from the model family. If the code or the setup field
		/// is not found, the flag is 0 and bSkip stays false, so the field is sent.
		/// </summary>
		private int GetFieldNet4Flag(SlpCommsSerialize ar, String sVal, out bool bSkip)
		{
			int nFieldId = -1;
			bSkip = false;
			for (int nId = 0; nId < PLUFIELDSIDLIST.Length; nId++)
			{
				if (sVal == PLUFIELDSIDLIST[nId].ToString())
				{
					nFieldId = nId;
					break;
				}
			}
			int nFlag = 0;
			foreach (SlpField oField in theApp.theSetup.m_aPluFields.m_aFields)
			{
				if (oField.m_nId == nFieldId)
				{
					// UNI9, UNI8 and UNI10 read the Net4 skip setting. Every other model, such as
					// WMAI and WMMICRO, reads the AI skip setting.
					if (ar.m_Scale.m_nModel == SlpScaleModel.UNI9 || ar.m_Scale.m_nModel == SlpScaleModel.UNI8 || ar.m_Scale.m_nModel == SlpScaleModel.UNI10)
					{
						bSkip = oField.m_bSkipSendNet4;
					}
					else
					{
						bSkip = oField.m_bSkipSendAI;
					}
					nFlag = oField.m_nFieldUpdateFlag;
					break;
				}
			}
			return nFlag;
		}
		/// <summary>
		/// Codes 0029 and 0103 borrow the skip and update flags of 0024 and 0102 for the lookup
		/// only. The original code sVal is still what gets written. SerializeScaleDataNET4 applies
		/// the same mapping, so the field-id line and the records skip the same fields.
		/// </summary>
		private void SerializeFieldId(SlpCommsSerialize ar, String sVal, bool bIncFlag)
		{
			bool bSkip = false;
			String sFieldId = sVal;
			if (sFieldId == "0029")
			{
				sFieldId = "0024";
			}
			if (sFieldId == "0103")
			{
				sFieldId = "0102";
			}
			int nFlag = GetFieldNet4Flag(ar, sFieldId, out bSkip);
			if (!bSkip)
			{
				SerializeFieldsId(ar, sVal, bIncFlag, nFlag);
			}
		}
		/// <summary>
		/// Codes written after 0020, 0021, 0022 and 0100 and before the 0058 or 10058 slot. Both
		/// GetSendFieldsIdNet4 and SerializeScaleDataNET4 read this array, so any edit changes the
		/// field-id line and the records together and keeps them aligned.
		/// </summary>
		private static readonly String[] m_aNet4FieldsBefore = { "0023", "0024", "0025", "0028", "0029", "0030", "0032", "0033",
								   "2558", "2559", "0037", "0042", "0043", "3732", "3734", "3735",
								   "0050", "0051", "0052", "0053", "0054", "2560", "2561", "2562",
								   "2563", "2564", "2565", "2566", "2567", "2568", "2569" };
		/// <summary>
		/// Codes written after the 0058 or 10058 slot, shared the same way as m_aNet4FieldsBefore.
		/// Each code here either maps to a PLU field index, gets a substituted value, or is written
		/// as 0 in a record.
		/// </summary>
		private static readonly String[] m_aNet4FieldsAfter = { "0038", "2570", "2571", "2572", "2573", "2574", "2575", "2576",
								  "2802", "2803", "2804", "2577", "2578", "2579", "2580", "2581",
								  "2582", "2583", "2586", "3848", "0090", "3849", "3736", "3850",
								  "3738", "3851", "3739", "3852", "3740", "0101", "0102", "0103",
								  "0104", "0105", "0106", "0107", "0108", "0109", "0110", "0111",
								  "0112", "0113", "0114", "0115", "0116", "0117", "0118", "2591",
								  "2592", "2593", "2594", "0120", "0122", "2595", "0124", "0125",
								  "2596", "2798", "0061", "0066", "0126", "0127", "0128", "0133",
								  "0063", "0151", "4934", "0039", "0040", "0041", "0044", "0045",
								  "0067", "4936", "2352", "2840", "4439", "2353", "2354", "3242",
								  "3265", "30303", "30304" };
		/// <summary>
		/// Writes the line of field codes that precedes the records. A price change with
		/// ShowMarkdownPriceChange off writes only codes 4003 to 4007, with bIncFlag false and flag
		/// 0, and returns. Otherwise it writes the full PLU field list with per-field update flags
		/// from the setup. Both paths end with CR LF and return true.
		/// </summary>
		public override bool GetSendFieldsIdNet4(SlpCommsSerialize ar, SlpScaleCmd cmd)
		{
			if (cmd.m_nOp == SlpScaleOp.slpScaleOpPriceChange && !SlpUtils.GetSetting(SlpSettingId.ShowMarkdownPriceChange))
			{
				String[] aPriceFields = { "4003", "4004", "4005", "4006", "4007" };
				foreach (String sField in aPriceFields)
				{
					SerializeFieldsId(ar, sField, false, 0);
				}
				ar.WriteByteValue(13);
				ar.WriteByteValue(10);
				return true;
			}

			// 0020 and 0100 are written with bIncFlag false, while 0021, 0022 and all later codes
			// pass true.
			SerializeFieldId(ar, "0020", false);
			SerializeFieldId(ar, "0021", true);
			SerializeFieldId(ar, "0022", true);
			SerializeFieldId(ar, "0100", false);

			String[] aFieldsBefore = m_aNet4FieldsBefore;
			foreach (String sField in aFieldsBefore)
			{
				SerializeFieldId(ar, sField, true);
			}

			// The same country and model test picks 10058 in SerializeScaleDataNET4. Changing one
			// without the other would shift every later value against its code.
			bool bTaiwanOrHongKong = theApp.theSetup.m_GeneralSettings.m_nCountryVersion == SlpCountryVersion.Taiwan ||
									 theApp.theSetup.m_GeneralSettings.m_nCountryVersion == SlpCountryVersion.HongKong;
			if (bTaiwanOrHongKong && (ar.Model == SlpScaleModel.WMAI || ar.Model == SlpScaleModel.WMMICRO))
			{
				SerializeFieldId(ar, "10058", true);
			}
			else
			{
				SerializeFieldId(ar, "0058", true);
			}

			String[] aFieldsAfter = m_aNet4FieldsAfter;
			foreach (String sField in aFieldsAfter)
			{
				SerializeFieldId(ar, sField, true);
			}

			// Bytes 13 and 10 (CR LF) end the field-id line, matching the end of each record.
			ar.WriteByteValue(13);
			ar.WriteByteValue(10);
			return true;
		}

		/// <summary>
		/// Writes one Net4 PLU record for price item nItem (1 the PLU itself, 2 to 5 the price
		/// masters) in the field order of GetSendFieldsIdNet4, leaving out the fields it leaves
		/// out. The record layout is inferred: it opens like the other Net4 records (1 to write,
		/// the department, the PLU number, the item), and a field code's position in
		/// PLUFIELDSIDLIST is the PLU field it carries. The date, time, open price, forced tare
		/// and second label flags go out as GetUni7DateFlag converts them (it is the conversion
		/// that SetNet4DateFlags reverses); 0029, which shares its send flag with the date flag
		/// 0024, is the shelf life flag, and 10058 carries the field of 0058. A price master
		/// without a used row is not sent.
		/// </summary>
		public SlpErrCode SerializeScaleDataNET4(SlpCommsSerialize ar, DataRow row, ArrayList aZoneValues, ArrayList aPriceRows, int nScaleId, int nItem)
		{
			SlpErrCode nErrCode = SlpErrCode.OK;
			try
			{
				int nZone = ar.m_Scale.m_nPriceZone;
				SlpDbTable priceTable = null;
				DataRow priceRow = null;
				// A price master (items 2 to 5) uses aPriceRows[nItem - 1] and child table nItem -
				// 1. Example: nItem 3 reads aPriceRows[2] and m_aChildTables[2]. A missing index,
				// a null row, or column 1 of that row at 0 or below returns OK with nothing
				// written.
				if (nItem > 1)
				{
					if (aPriceRows == null || nItem - 1 >= aPriceRows.Count || aPriceRows[nItem - 1] == null)
						return nErrCode;
					priceTable = ((SlpDbServerTable)ar.m_Table.m_aChildTables[nItem - 1]).m_clientTable;
					priceRow = (DataRow)aPriceRows[nItem - 1];
					if (priceTable.GetNumericValue(priceRow, 1) <= 0)
						return nErrCode;
				}

				int nPackDateFlag, nPackDateSourceFlag, nPackTimeFlag, nPackTimeSourceFlag, nExpiryTimeFlag, nShelfLifeFlag;
				int nExpiryTimeSourceFlag, nShelfLife, nBestBefore, nBestBeforeFlag, nOpenPriceFlag, nForcedTareFlag, n2ndLabelFlag;
				// All converted flag values are computed once per record here and substituted for
				// their fields in the loop.
				GetUni7DateFlag(nScaleId, row, aZoneValues, nZone,
					out nPackDateFlag, out nPackDateSourceFlag, out nPackTimeFlag, out nPackTimeSourceFlag, out nExpiryTimeFlag, out nShelfLifeFlag,
					out nExpiryTimeSourceFlag, out nShelfLife, out nBestBefore, out nBestBeforeFlag,
					out nOpenPriceFlag, out nForcedTareFlag, out n2ndLabelFlag);

				bool bTaiwanOrHongKong = theApp.theSetup.m_GeneralSettings.m_nCountryVersion == SlpCountryVersion.Taiwan ||
										 theApp.theSetup.m_GeneralSettings.m_nCountryVersion == SlpCountryVersion.HongKong;
				// Rebuilds the exact code order that GetSendFieldsIdNet4 wrote, so the nth value
				// lines up with the nth code.
				ArrayList aFieldIds = new ArrayList();
				aFieldIds.AddRange(new String[] { "0020", "0021", "0022", "0100" });
				aFieldIds.AddRange(m_aNet4FieldsBefore);
				aFieldIds.Add(bTaiwanOrHongKong && (ar.Model == SlpScaleModel.WMAI || ar.Model == SlpScaleModel.WMMICRO) ? "10058" : "0058");
				aFieldIds.AddRange(m_aNet4FieldsAfter);

				foreach (String sFieldId in aFieldIds)
				{
					bool bSkip;
					// Only bSkip is used here. The 0029 to 0024 and 0103 to 0102 mapping is the
					// same one SerializeFieldId applies, so a field dropped from the field-id line
					// is also dropped here.
					GetFieldNet4Flag(ar, sFieldId == "0029" ? "0024" : (sFieldId == "0103" ? "0102" : sFieldId), out bSkip);
					if (bSkip)
						continue;

					// The code's position in PLUFIELDSIDLIST is used as the field index, with
					// 10058 looked up as 0058. A code not found gives -1, and GetField(-1) then
					// decides the value.
					int nFieldId = Array.IndexOf(PLUFIELDSIDLIST, sFieldId == "10058" ? "0058" : sFieldId);
					// Values chosen by code rather than by field: 0020 is always 1, 0021 is the
					// department from GetNet4DeptNo for this scale, 0100 is nItem, and 0029 is the
					// shelf life flag. Code 0022 goes on to the general path.
					switch (sFieldId)
					{
						case "0020": SerializeEmzValueDirect(ar, 1); continue;
						case "0021": SerializeEmzValueDirect(ar, GetNet4DeptNo(nScaleId)); continue;
						case "0100": SerializeEmzValueDirect(ar, nItem); continue;
						case "0029": SerializeEmzValueDirect(ar, nShelfLifeFlag); continue;
					}
					// Fields whose raw column value is replaced by the converted flag or value
					// from GetUni7DateFlag.
					switch (nFieldId)
					{
						case (int)PLU_FIELDS.DATEFLG: SerializeEmzValueDirect(ar, nPackDateFlag); continue;
						case (int)PLU_FIELDS.TFLAG: SerializeEmzValueDirect(ar, nPackTimeFlag); continue;
						case (int)PLU_FIELDS.EXPTIMEFLAG: SerializeEmzValueDirect(ar, nExpiryTimeFlag); continue;
						case (int)PLU_FIELDS.BESTBEFOREFLAG: SerializeEmzValueDirect(ar, nBestBeforeFlag); continue;
						case (int)PLU_FIELDS.SHELFLIFE: SerializeEmzValueDirect(ar, nShelfLife); continue;
						case (int)PLU_FIELDS.BESTBEFORE: SerializeEmzValueDirect(ar, nBestBefore); continue;
						case (int)PLU_FIELDS.OPENPRICE: SerializeEmzValueDirect(ar, nOpenPriceFlag); continue;
						case (int)PLU_FIELDS.FORCEDTARE: SerializeEmzValueDirect(ar, nForcedTareFlag); continue;
						case (int)PLU_FIELDS.SECONDPRINTFLAG: SerializeEmzValueDirect(ar, n2ndLabelFlag); continue;
					}

					// General path. A field unknown to this table writes 0. A text or long binary
					// field writes a quoted, comma-terminated UTF-8 string from the PLU row for
					// every item, including price masters. A numeric field comes from the price
					// row when the price table has it, and otherwise from the zone value for the
					// scale's price zone.
					SlpDbField field = GetField(nFieldId);
					if (field == null)
					{
						SerializeEmzValueDirect(ar, 0);
					}
					else if (field.m_nType == dbType.dbText || field.m_nType == dbType.dbLongBinary)
					{
						// Long binary text is capped at nMaxDescLengthUni9 and plain text at the
						// field's own size.
						int nMaxLen = field.m_nType == dbType.dbLongBinary ? nMaxDescLengthUni9 : field.m_nSize;
						ar.WriteUTF8Value("\"" + SlpConvert.WriteNet4Description(GetStringValue(row, nFieldId), nMaxLen) + "\",");
					}
					else if (priceRow != null && priceTable.GetField(nFieldId) != null)
					{
						SerializeEmzValueDirect(ar, priceTable.GetNumericValue(priceRow, nFieldId));
					}
					else
					{
						SerializeEmzValueDirect(ar, GetNumericZoneValue(row, aZoneValues, nFieldId, nZone));
					}
				}
				// CR LF closes the record.
				ar.WriteByteValue(13);
				ar.WriteByteValue(10);
			}
			catch (Exception e)
			{
				// An exception is logged and reported as InternalSoftError instead of being
				// thrown. GetScaleSendDataNet4 and GetMkdPriceChangeData do not read the returned
				// code.
				theApp.m_EventLog.LogException(e);
				nErrCode = SlpErrCode.InternalSoftError;
			}
			return nErrCode;
		}

		/// <summary>
		/// Chooses the price change message for ar.Model. Where ShowMarkdownPriceChange is on,
		/// AC4000, BC4000, AC4000XT, AstraXT, AC3000 and UNI7 send a full record message. Otherwise
		/// they send a short message of PLU number (column 0) and zone field 62. IPEMZ, MSCU4,
		/// SR2000 and WPL5000 ignore that setting. Net4 models are not handled here and return
		/// false.
		/// </summary>
		public bool GetPriceChangeData(
			 SlpCommsSerialize ar,					// Serilize object
			 DataRow row,						// Current table row
			 ArrayList aZoneValues,				// Current row Zone values
			 ArrayList aPriceRows,					// Retail pack price rows
			 long nRecNo,						// Source row no
			 out int nMsgNo)
		{
			int nPriceZone = ar.m_Scale.m_nPriceZone;
			switch (ar.Model)
			{
				case SlpScaleModel.IPEMZ:
					{
						// IPEMZ always uses message 1001, and the country picks the layout: Taiwan
						// and Hong Kong first, then EU comms or Finland, then the plain WM4000
						// layout.
						nMsgNo = 1001;
						if (ar.m_nCountryVersion == SlpCountryVersion.Taiwan ||
							 ar.m_nCountryVersion == SlpCountryVersion.HongKong)
						{
							SerializeScaleDataEmz(ar, row, aZoneValues, aPriceRows);
						}
						else if (SlpUtils.IsEUComms(ar) ||
							 ar.m_nCountryVersion == SlpCountryVersion.Finland)
						{
							SerializeScaleDataWM4000EU(ar, row, aZoneValues, aPriceRows);
						}
						else
						{
							SerializeScaleDataWM4000(ar, row, aZoneValues, aPriceRows);
						}
					}
					break;
				case SlpScaleModel.AC4000:
					{
						if (SlpUtils.GetSetting(SlpSettingId.ShowMarkdownPriceChange))
						{
							nMsgNo = 1001;
							SerializeScaleDataAc4000(ar, row, aZoneValues);
						}
						else
						{
							nMsgNo = 1040;
							SerializeEmzValue(ar, row, 0);
							SerializeEmzValue(ar, row, aZoneValues, 62, nPriceZone);
						}
					}
					break;
				case SlpScaleModel.BC4000:
					{
						if (SlpUtils.GetSetting(SlpSettingId.ShowMarkdownPriceChange))
						{
							nMsgNo = 1001;
							// The China BC4000 overrides the 1001 set just above with message 30
							// in the AstraXt layout.
							if (SlpUtils.IsChinaBc4000(ar.Model))
							{
								nMsgNo = 30;
								SerializeScaleDataAstraXt(ar, row, aZoneValues);
							}
							else
							{
								nMsgNo = 1001;
								SerializeScaleDataAc4000(ar, row, aZoneValues);
							}
						}
						else if (SlpUtils.IsChinaBc4000(ar.Model))
						{
							// Message 23 writes the PLU number and price as BCD values with width
							// 8, separated by one filler byte.
							nMsgNo = 23;
							SerializeBcdValue(ar, row, 0, 8);
							SerializeByteFiller(ar, 1);
							SerializeBcdValue(ar, row, aZoneValues, 62, 8, nPriceZone);
						}
						else
						{
							// Message 1040 is the short EMZ form: PLU number, then the zone price
							// field for nPriceZone.
							nMsgNo = 1040;
							SerializeEmzValue(ar, row, 0);
							SerializeEmzValue(ar, row, aZoneValues, 62, nPriceZone);
						}
					}
					break;
				case SlpScaleModel.AC4000XT:
					{
						if (SlpUtils.GetSetting(SlpSettingId.ShowMarkdownPriceChange))
						{
							nMsgNo = 30;
							SerializeScaleDataAstraXt(ar, row, aZoneValues);
						}
						else
						{
							nMsgNo = 23;
							SerializeBcdValue(ar, row, 0, 8);
							SerializeByteFiller(ar, 1);
							SerializeBcdValue(ar, row, aZoneValues, 62, 8, nPriceZone);
						}
					}
					break;
				case SlpScaleModel.AstraXT:
					{
						if (SlpUtils.GetSetting(SlpSettingId.ShowMarkdownPriceChange))
						{
							nMsgNo = 30;
							SerializeScaleDataAstraXt(ar, row, aZoneValues);
						}
                        else if (SlpUtils.GetSetting(SlpSettingId.UseAstraXtMsg23))
                        {
                            nMsgNo = 23;
                            SerializeBcdValue(ar, row, 0, 8);
                            SerializeByteFiller(ar, 1);
                            SerializeBcdValue(ar, row, aZoneValues, 62, 8, nPriceZone);
                        }
                        else
						{
							nMsgNo = 30;
							SerializeScaleDataAstraXt(ar, row, aZoneValues);
						}
					}
					break;
				case SlpScaleModel.AC3000:
					{
						if (SlpUtils.GetSetting(SlpSettingId.ShowMarkdownPriceChange))
						{
							nMsgNo = 65;
							SerializeScaleDataAc3000(ar, row, aZoneValues);
						}
						else if (ar.m_nCountryVersion == SlpCountryVersion.International)
						{
							nMsgNo = 31;
							ar.WriteValue("31");
							SerializeAsciiValue(ar, row, 0, 6);
							SerializeAsciiValue(ar, row, aZoneValues, 62, 6, nPriceZone);
						}
						else if (ar.m_nCountryVersion == SlpCountryVersion.Thailand
							 || ar.m_nCountryVersion == SlpCountryVersion.NZ)
						{
							nMsgNo = 66;
							ar.WriteValue("6602");
							SerializeAsciiValue(ar, row, 0, 6);
							SerializeAsciiValue(ar, row, aZoneValues, 62, 8, nPriceZone);
						}
						else if (ar.m_nCountryVersion == SlpCountryVersion.Indonesia)
						{
							nMsgNo = 31;
							ar.WriteValue("3101");
							SerializeAsciiValue(ar, row, 0, 6);
							SerializeAsciiValue(ar, row, aZoneValues, 62, 7, nPriceZone);
						}
						else
						{
							nMsgNo = 31;
							ar.WriteValue("3101");
							SerializeAsciiValue(ar, row, 0, 6);
							SerializeAsciiValue(ar, row, aZoneValues, 62, 6, nPriceZone);
						}
					}
					break;
				case SlpScaleModel.MSCU4:
					{
						nMsgNo = 31;
						ar.WriteValue("31");
						SerializeAsciiValue(ar, row, 0, 6);
						SerializeAsciiValue(ar, row, aZoneValues, 62, 6, nPriceZone);
					}
					break;
				case SlpScaleModel.SR2000:
					{
						nMsgNo = 1001;
						// The SR2000 CT variant also receives the price rows, while the plain
						// SR2000 layout uses only the row and zone values.
						if (SlpUtils.IsSr2000CT())
						{
							SerializeScaleDataSr2000CT(ar, row, aZoneValues, aPriceRows);
						}
						else
						{
							SerializeScaleDataSr2000(ar, row, aZoneValues);
						}
					}
					break;
				case SlpScaleModel.UNI7:
					{
						if (SlpUtils.GetSetting(SlpSettingId.ShowMarkdownPriceChange))
						{
							nMsgNo = 1001;
							SerializeScaleDataUni7(ar, row, aZoneValues);
						}
						else
						{
							nMsgNo = 1040;
							SerializeEmzValue(ar, row, 0);
							SerializeEmzValue(ar, row, aZoneValues, 62, nPriceZone);
						}
					}
					break;
				case SlpScaleModel.WPL5000:
					{
						nMsgNo = 1001;
						// WPL5000 is the only case that reads rows by nRecNo, fetching its own WPL
						// rows instead of using aPriceRows.
						ArrayList aWPLRows = GetWPLRows(ar, nRecNo);
						SerializeScaleDataWpl5000(ar, row, aZoneValues, aWPLRows);
					}
					break;
				default:
					{
						nMsgNo = 0;
						return false; // Unsupported operation.
					}
			}
			return true;
		}

		/// <summary>
		/// Always sends message 40 with no model check and always returns true. It writes one line
		/// for the PLU and then one line per price row 1 to 4 that exists. Each line holds 1, 1,
		/// the PLU number, a price index and a price, and ends with CR LF.
		/// </summary>
		public bool GetPriceChangeData3(
				 SlpCommsSerialize ar,					// Serilize object
				 DataRow row,						// Current table row
				 ArrayList aZoneValues,				// Current row Zone values
				 ArrayList aPriceRows,					// Retail pack price rows
				 long nRecNo,						// Source row no
				 out int nMsgNo)
		{
			int nPriceZone = ar.m_Scale.m_nPriceZone;

			nMsgNo = 40;
			// Every constant 1 written below comes from this variable.
			int temp = 1;
			SerializeEmzValueDirect(ar, temp); //update part
			SerializeEmzValueDirect(ar, temp); //go to price page 
			SerializeEmzValue(ar, row, 0); //plu
			SerializeEmzValueDirect(ar, temp); // de scaleprice = 1
			SerializeEmzValue(ar, row, aZoneValues, 62, nPriceZone); // price
			ar.WriteByteValue(13);
			ar.WriteByteValue(10);

			if (aPriceRows != null)
			{
				// Only indices 1 to 4 are read. Index 0 is not used here, and a short list or a
				// null entry simply sends fewer lines. Example: a Count of 3 sends lines for rows
				// 1 and 2 only.
				for (int iRow = 1; iRow < 5; iRow++)
				{
					if (iRow < aPriceRows.Count)
					{
						if (aPriceRows[iRow] != null)
						{
							DataRow childRow = (DataRow)aPriceRows[iRow];
							if (childRow != null)
							{
								SlpDbServerTable childTable = (SlpDbServerTable)ar.m_Table.m_aChildTables[iRow];

								SerializeEmzValueDirect(ar, temp);
								SerializeEmzValueDirect(ar, temp);
								SerializeEmzValue(ar, row, 0);
								// The child line writes its own index 1 to 4 where the PLU line
								// wrote 1, so row 1 and the PLU's own line both carry 1.
								SerializeEmzValueDirect(ar, iRow);
								// The child price comes from column 62 of the child row through
								// the child table's serializer, with no price zone applied.
								childTable.m_clientTable.SerializeEmzValue(ar, childRow, 62);

								ar.WriteByteValue(13);
								ar.WriteByteValue(10);
							}
						}
					}
				}
			}

			return true;
		}

		/// <summary>
		/// Same model dispatch as GetPriceChangeData with ShowMarkdownPriceChange off, but without
		/// reading that setting. Models with a short form always get it, and IPEMZ, SR2000 and
		/// WPL5000 still send their full record layouts.
		/// </summary>
		public bool GetPriceChangeData2(
			 SlpCommsSerialize ar,					// Serilize object
			 DataRow row,						// Current table row
			 ArrayList aZoneValues,				// Current row Zone values
			 ArrayList aPriceRows,					// Retail pack price rows
			 long nRecNo,						// Source row no
			 out int nMsgNo)
		{
			int nPriceZone = ar.m_Scale.m_nPriceZone;
			switch (ar.Model)
			{
				case SlpScaleModel.IPEMZ:
					{
						nMsgNo = 1001;
						if (ar.m_nCountryVersion == SlpCountryVersion.Taiwan ||
							 ar.m_nCountryVersion == SlpCountryVersion.HongKong)
						{
							SerializeScaleDataEmz(ar, row, aZoneValues, aPriceRows);
						}
						else if (SlpUtils.IsEUComms(ar) ||
							 ar.m_nCountryVersion == SlpCountryVersion.Finland)
						{
							SerializeScaleDataWM4000EU(ar, row, aZoneValues, aPriceRows);
						}
						else
						{
							SerializeScaleDataWM4000(ar, row, aZoneValues, aPriceRows);
						}
					}
					break;
				case SlpScaleModel.AC4000:
					{
						nMsgNo = 1040;
						SerializeEmzValue(ar, row, 0);
						SerializeEmzValue(ar, row, aZoneValues, 62, nPriceZone);
					}
					break;
				case SlpScaleModel.BC4000:
					{
						if (SlpUtils.IsChinaBc4000(ar.Model))
						{
							nMsgNo = 23;
							SerializeBcdValue(ar, row, 0, 8);
							SerializeByteFiller(ar, 1);
							SerializeBcdValue(ar, row, aZoneValues, 62, 8, nPriceZone);
						}
						else
						{
							nMsgNo = 1040;
							SerializeEmzValue(ar, row, 0);
							SerializeEmzValue(ar, row, aZoneValues, 62, nPriceZone);
						}
					}
					break;
				case SlpScaleModel.AC4000XT:
					{
						nMsgNo = 23;
						SerializeBcdValue(ar, row, 0, 8);
						SerializeByteFiller(ar, 1);
						SerializeBcdValue(ar, row, aZoneValues, 62, 8, nPriceZone);
					}
					break;
				case SlpScaleModel.AstraXT:
					{
						// The AstraXT sends BCD message 23 only when UseAstraXtMsg23 is on.
						// Otherwise it sends the message 30 record.
						if (SlpUtils.GetSetting(SlpSettingId.UseAstraXtMsg23))
						{
							nMsgNo = 23;
							SerializeBcdValue(ar, row, 0, 8);
							SerializeByteFiller(ar, 1);
							SerializeBcdValue(ar, row, aZoneValues, 62, 8, nPriceZone);
						}
						else
						{
							nMsgNo = 30;
							SerializeScaleDataAstraXt(ar, row, aZoneValues);
						}
					}
					break;
				case SlpScaleModel.AC3000:
					{
						// Country prefixes and price widths match the non-markdown branch of
						// GetPriceChangeData.
						if (ar.m_nCountryVersion == SlpCountryVersion.International)
						{
							nMsgNo = 31;
							ar.WriteValue("31");
							SerializeAsciiValue(ar, row, 0, 6);
							SerializeAsciiValue(ar, row, aZoneValues, 62, 6, nPriceZone);
						}
						else if (ar.m_nCountryVersion == SlpCountryVersion.Thailand
							 || ar.m_nCountryVersion == SlpCountryVersion.NZ)
						{
							nMsgNo = 66;
							ar.WriteValue("6602");
							SerializeAsciiValue(ar, row, 0, 6);
							SerializeAsciiValue(ar, row, aZoneValues, 62, 8, nPriceZone);
						}
						else if (ar.m_nCountryVersion == SlpCountryVersion.Indonesia)
						{
							nMsgNo = 31;
							ar.WriteValue("3101");
							SerializeAsciiValue(ar, row, 0, 6);
							SerializeAsciiValue(ar, row, aZoneValues, 62, 7, nPriceZone);
						}
						else
						{
							nMsgNo = 31;
							ar.WriteValue("3101");
							SerializeAsciiValue(ar, row, 0, 6);
							SerializeAsciiValue(ar, row, aZoneValues, 62, 6, nPriceZone);
						}
					}
					break;
				case SlpScaleModel.MSCU4:
					{
						nMsgNo = 31;
						ar.WriteValue("31");
						SerializeAsciiValue(ar, row, 0, 6);
						SerializeAsciiValue(ar, row, aZoneValues, 62, 6, nPriceZone);
					}
					break;
				case SlpScaleModel.SR2000:
					{
						nMsgNo = 1001;
						if (SlpUtils.IsSr2000CT())
						{
							SerializeScaleDataSr2000CT(ar, row, aZoneValues, aPriceRows);
						}
						else
						{
							SerializeScaleDataSr2000(ar, row, aZoneValues);
						}
					}
					break;
				case SlpScaleModel.UNI7:
					{
						nMsgNo = 1040;
						SerializeEmzValue(ar, row, 0);
						SerializeEmzValue(ar, row, aZoneValues, 62, nPriceZone);
					}
					break;
				case SlpScaleModel.WPL5000:
					{
						nMsgNo = 1001;
						ArrayList aWPLRows = GetWPLRows(ar, nRecNo);
						SerializeScaleDataWpl5000(ar, row, aZoneValues, aWPLRows);
					}
					break;
				default:
					{
						nMsgNo = 0;
						return false; // Unsupported operation.
					}
			}
			return true;
		}

		/// <summary>
		/// Markdown variant. Most models send their full record message. AC3000 and MSCU4 send a
		/// short markdown message using zone field 66 in place of 62. Net4 models write up to five
		/// SerializeScaleDataNET4 records exactly as GetScaleSendDataNet4 does, but without the
		/// four-digit logo check and without reading zone or price rows themselves.
		/// </summary>
		public bool GetMkdPriceChangeData(
			 SlpCommsSerialize ar,					// Serilize object
			 DataRow row,						// Current table row
			 ArrayList aZoneValues,				// Current row Zone values
			 ArrayList aPriceRows,					// Retail pack price rows
			 int nScaleId,
			 out int nMsgNo
			)
		{
			int nPriceZone = ar.m_Scale.m_nPriceZone;
			switch (ar.Model)
			{
				case SlpScaleModel.IPEMZ:
					{
						nMsgNo = 1001;
						if (ar.m_nCountryVersion == SlpCountryVersion.Taiwan ||
							 ar.m_nCountryVersion == SlpCountryVersion.HongKong)
						{
							SerializeScaleDataEmz(ar, row, aZoneValues, aPriceRows);
						}
						else if (SlpUtils.IsEUComms(ar) ||
							 ar.m_nCountryVersion == SlpCountryVersion.Finland)
						{
							SerializeScaleDataWM4000EU(ar, row, aZoneValues, aPriceRows);
						}
						else
						{
							SerializeScaleDataWM4000(ar, row, aZoneValues, aPriceRows);
						}
					}
					break;
				case SlpScaleModel.AC4000:
					{
						nMsgNo = 1001;
						SerializeScaleDataAc4000(ar, row, aZoneValues);
					}
					break;
				case SlpScaleModel.BC4000:
					{
						if (SlpUtils.IsChinaBc4000(ar.Model))
						{
							nMsgNo = 30;
							SerializeScaleDataAstraXt(ar, row, aZoneValues);
						}
						else
						{
							nMsgNo = 1001;
							SerializeScaleDataAc4000(ar, row, aZoneValues);
						}
					}
					break;
				case SlpScaleModel.AstraXT:
				case SlpScaleModel.AC4000XT:
					{
						nMsgNo = 30;
						SerializeScaleDataAstraXt(ar, row, aZoneValues);
					}
					break;
				case SlpScaleModel.AC3000:
					{
						if (ar.m_nCountryVersion == SlpCountryVersion.International)
						{
							nMsgNo = 32;
							ar.WriteValue("32");
							SerializeAsciiValue(ar, row, 0, 6);
							// The department from column 3 is sent one lower, written with width
							// 1. Example: department 4 is written as 3.
							int nDept = GetNumericValue(row, 3);
							SerializeAsciiValueDirect(ar, nDept - 1, 1);
							SerializeAsciiValue(ar, row, aZoneValues, 66, 5, nPriceZone);
						}
						else if (ar.m_nCountryVersion == SlpCountryVersion.Thailand
							 || ar.m_nCountryVersion == SlpCountryVersion.NZ)
						{
							nMsgNo = 67;
							ar.WriteValue("6702");
							SerializeAsciiValue(ar, row, 0, 6);
							int nDept = GetNumericValue(row, 3);
							SerializeAsciiValueDirect(ar, nDept - 1, 1);
							SerializeAsciiValue(ar, row, aZoneValues, 66, 6, nPriceZone);
						}
						else if (ar.m_nCountryVersion == SlpCountryVersion.Indonesia)
						{
							nMsgNo = 32;
							ar.WriteValue("3201");
							SerializeAsciiValue(ar, row, 0, 6);
							SerializeAsciiValue(ar, row, aZoneValues, 66, 6, nPriceZone);
						}
						else
						{
							nMsgNo = 32;
							ar.WriteValue("3201");
							SerializeAsciiValue(ar, row, 0, 6);
							int nDept = GetNumericValue(row, 3);
							SerializeAsciiValueDirect(ar, nDept - 1, 1);
							SerializeAsciiValue(ar, row, aZoneValues, 66, 5, nPriceZone);
						}
					}
					break;
				case SlpScaleModel.MSCU4:
					{
						nMsgNo = 32;
						ar.WriteValue("32");
						SerializeAsciiValue(ar, row, 0, 6);
						// MSCU4 sends zone field 3 as stored, with width 1 and without subtracting
						// one, ahead of field 66.
						SerializeAsciiValue(ar, row, aZoneValues, 3, 1, nPriceZone);
						SerializeAsciiValue(ar, row, aZoneValues, 66, 5, nPriceZone);
					}
					break;
				case SlpScaleModel.UNI7:
					{
						nMsgNo = 1001;
						SerializeScaleDataUni7(ar, row, aZoneValues);
					}
					break;
				case SlpScaleModel.WMAI:
				case SlpScaleModel.UNI9:
				case SlpScaleModel.UNI8:
				case SlpScaleModel.UNI10:
				case SlpScaleModel.WMMICRO:
					{
						// The loop matches GetScaleSendDataNet4: items 1 to 5, or only item 1 with
						// IsSinglePriceMaster, with price items that lack a usable row dropped
						// inside SerializeScaleDataNET4.
						nMsgNo = 1;
						for (int nItem = 1; nItem < 6; nItem++)
						{
							if (theApp.theSetup.IsSinglePriceMaster && nItem > 1)
								break;
							SerializeScaleDataNET4(ar, row, aZoneValues, aPriceRows, nScaleId, nItem);
						}
					}
					break;
				default:
					{
						nMsgNo = 0;
						return false; // Unsupported operation.
					}
			}
			return true;
		}
	}
}
