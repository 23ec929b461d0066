/*
 * Parses delimited text import lines and turns their fields into values for scale database tables,
 * with extra handling for batch price changes and multi-line descriptions. ParseLine splits a line
 * into start and length spans using the delimiter chosen in the import settings. GetStringValue
 * and the description helpers then read those spans, and a description can consume several columns
 * by advancing the shared field index passed by ref. For batch price changes,
 * InitBatchPriceChangeFields sets a default column order, ReadBatchPriceColumnTitles can replace
 * it from a title row, CheckBatchPriceFields confirms the mandatory columns, and
 * PostProcessBatchPriceImport splits parsed rows into header and PLU records. m_aImpFields, the
 * column-to-field mapping, is the state these steps share.
 */
using System;
using System.IO;
using System.Collections;

using Teltavik.Slp.Setup;
using Teltavik.Slp.ScaleDb;
using SlpDB = Teltavik.Slp.ScaleDb.SlpDb;
using Teltavik.Slp.Utils;
using Teltavik.Slp.Resource;
using Teltavik.Slp.SlpApp;

using System.Linq;
using System.Text;

namespace Teltavik.Slp.AppLogic
{
	public partial class TextImport
	{
		/// <summary>
		/// Client used to look up PLU summaries for label widths and to decorate imported
		/// descriptions for allergens.
		/// </summary>
		public SlpClient m_SlpClient;
		public SlpSetupImport m_ImportSettings;			// General import settings
		public MemoryStream m_MemoryStream = null;		// Holds the CSV before conversion to byte[]
		public string m_sErrorMsg = "";
		public string m_sErrorLine = "";
		public int m_nErrorLineNo;
		private bool m_bIncludeEmzPriceField = false;

		/// <summary>
		/// Indexed by column position; a null entry marks a title column with no matching field,
		/// and readers skip it or return an empty string for it.
		/// </summary>
		protected ArrayList m_aImpFields = new ArrayList();			// ImportField objects array
		protected ArrayList m_aImpSelfFields = new ArrayList();		// ImportField objects array for ID4 convert to Self Presets
		/// <summary>
		/// Table being imported, compared by GetLabelWidth, GetSlpFieldDef, the description font
		/// defaults and the title checks; the Is... properties instead read the table id in
		/// m_ImportSettings.
		/// </summary>
		protected SlpDataTableId m_nImportData;
		protected SlpProdTableId m_nImportProd;
		/// <summary>
		/// Position in a record's value list of the record number, read as an int PLU number when
		/// deriving a default label width.
		/// </summary>
		protected int m_nRecNoIdx;
		/// <summary>
		/// -1 means the text has no label width column; otherwise the value at this position is
		/// used as a label size number.
		/// </summary>
		protected int m_nLabelWidthIdx = -1;
		/// <summary>
		/// -1 means no department column, so GetLabelWidth fetches the department from the PLU
		/// summary instead.
		/// </summary>
		protected int m_nDeptIdx = -1;
		private ArrayList m_aNet4ScaleList = new ArrayList();
		private ArrayList m_aOtherScaleList = new ArrayList();

		public TextImport(SlpClient slpClient, SlpSetupImport importSettings)
		{
			// The constructor only stores its arguments; field mappings are filled by later calls.
			m_ImportSettings = importSettings;
			m_SlpClient = slpClient;
		}

		/// <summary>
		/// Each of these properties compares the table id configured in the import settings with
		/// one table id.
		/// </summary>
		protected bool IsBatchPriceImport { get { return (m_ImportSettings.m_nImportData == (int)SlpDataTableId.PriceChanges); } }
		protected bool IsKeyboardImport { get { return (m_ImportSettings.m_nImportData == (int)SlpDataTableId.Keyboard); } }
		protected bool IsUni7PresetsImport { get { return (m_ImportSettings.m_nImportData == (int)SlpDataTableId.Uni7Presets); } }
		protected bool IsUni3PresetsImport { get { return (m_ImportSettings.m_nImportData == (int)SlpDataTableId.Uni3Presets); } }
		protected bool IsUni3SelfPresetsImport { get { return (m_ImportSettings.m_nImportData == (int)SlpDataTableId.Uni3SelfPresets); } }
		protected bool IsNet4PresetsImport { get { return (m_ImportSettings.m_nImportData == (int)SlpDataTableId.Net4Presets); } }
		protected bool IsNet4PresetDefLayoutImport { get { return (m_ImportSettings.m_nImportData == (int)SlpDataTableId.Net4PresetDefLayout); } }
		protected bool IsCampaignImport { get { return (m_ImportSettings.m_nImportData == (int)SlpDataTableId.Campaigns); } }
		protected bool IsLabelSpecifitionImport { get { return (m_ImportSettings.m_nImportData == (int)SlpDataTableId.LabelSpecificationSettings); } }
		protected bool IsCassetteImport { get { return (m_ImportSettings.m_nImportData == (int)SlpDataTableId.Cassette); } }
		protected bool IsIzBlendImport { get { return (m_ImportSettings.m_nImportData == (int)SlpDataTableId.IzBlend); } }
		protected bool IsIzInstructionImport { get { return (m_ImportSettings.m_nImportData == (int)SlpDataTableId.IzInstruction); } }
		protected bool IsPriceImport { get { return (m_ImportSettings.m_nImportData == (int)SlpDataTableId.IzPluPrice); } }			// PLU Price [m] 501
		protected bool IsMkdPriceImport { get { return (m_ImportSettings.m_nImportData == (int)SlpDataTableId.ProdPriceMarkdown); } }	// Mark Down Price [m] 502
		protected bool IsIzTransactionImport { get { return (m_ImportSettings.m_nImportData == (int)SlpDataTableId.IzTransaction); } }
		/// <summary>
		/// True only for a custom text import when EU comms is on or the country version is EU.
		/// </summary>
		protected bool IsEUNutrition { get { return ((Utils.SlpUtils.IsEUComms() || SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion == SlpCountryVersion.EU) && m_ImportSettings.m_nImportData == (int)SlpDataTableId.CustomText); } }
		protected bool IsCustomer { get { return (m_ImportSettings.m_nImportData == (int)SlpDataTableId.Customer); } }
		protected bool IsExchangeRate { get { return (m_ImportSettings.m_nImportData == (int)SlpDataTableId.ExchangeRate); } }

		/// <summary>
		/// Fills default field ids only when none are configured, so a user-defined field list is
		/// never overwritten; other import types leave the list as it was, possibly null.
		/// </summary>
		public void InitPriceFields()
		{
			if (m_ImportSettings.m_aFieldIds != null && m_ImportSettings.m_aFieldIds.Count > 0) { return; }

			// Use format "Product ID or PLU No.,Price 1" for Price Import
			if (IsPriceImport)
			{
				// The list is created here because the settings may hold null rather than an empty
				// list.
				if (m_ImportSettings.m_aFieldIds == null) { m_ImportSettings.m_aFieldIds = new SlpArrayList(); }
				m_ImportSettings.m_aFieldIds.Add((int)(SlpApp.PLU_FIELDS.PLUNO));
				m_ImportSettings.m_aFieldIds.Add((int)(SlpApp.PLU_FIELDS.UNITPRICE));
			}
			// Use "Product ID or PLU No.,Mark Down Price" for Mark Down Price Import
			if (IsMkdPriceImport)
			{
				if (m_ImportSettings.m_aFieldIds == null) { m_ImportSettings.m_aFieldIds = new SlpArrayList(); }
				// Markdown rows carry three columns: PLU number, item, then markdown price.
				m_ImportSettings.m_aFieldIds.Add((int)(SlpApp.PLU_FIELDS.PLUNO));
				m_ImportSettings.m_aFieldIds.Add((int)(SlpApp.PLU_FIELDS.ITEM));
				m_ImportSettings.m_aFieldIds.Add((int)(SlpApp.PLU_FIELDS.MKDPRICE));
			}
		}

		public static void InitBatchPriceChangeFields(SlpDbTable priceChangeTable, SlpDbTable priceChangePluTable, ref ArrayList aImpFields)
		{
			// Replaces the list contents with ten fields in a fixed order;
			// ReadBatchPriceColumnTitles matches titles to entries by this same position, so the
			// order here and its name table must change together.
			aImpFields.Clear();

			// Predefined column/field headings
			aImpFields.Add(new ImportField(priceChangeTable.GetField((int)SlpApp.PRICECHANGE_FIELDS.PRICECHANGE_NO), priceChangeTable));
			aImpFields.Add(new ImportField(priceChangeTable.GetField((int)SlpApp.PRICECHANGE_FIELDS.PRICECHANGE_NAME), priceChangeTable));
			aImpFields.Add(new ImportField(priceChangePluTable.GetField((int)SlpApp.PRICECHANGE_PLU_FIELDS.PLUNO), priceChangePluTable));
			aImpFields.Add(new ImportField(priceChangePluTable.GetField((int)SlpApp.PRICECHANGE_PLU_FIELDS.PRICE), priceChangePluTable));
			aImpFields.Add(new ImportField(priceChangeTable.GetField((int)SlpApp.PRICECHANGE_FIELDS.START_TIME), priceChangeTable));
			aImpFields.Add(new ImportField(priceChangeTable.GetField((int)SlpApp.PRICECHANGE_FIELDS.END_TIME), priceChangeTable));
			aImpFields.Add(new ImportField(priceChangePluTable.GetField((int)SlpApp.PRICECHANGE_PLU_FIELDS.PRICEZONE), priceChangePluTable));
			aImpFields.Add(new ImportField(priceChangeTable.GetField((int)SlpApp.PRICECHANGE_FIELDS.REPEAT_TYPE), priceChangeTable));
			aImpFields.Add(new ImportField(priceChangeTable.GetField((int)SlpApp.PRICECHANGE_FIELDS.START_DAYS), priceChangeTable));
			aImpFields.Add(new ImportField(priceChangeTable.GetField((int)SlpApp.PRICECHANGE_FIELDS.END_DAYS), priceChangeTable));
		}

		/// <summary>
		/// For BatchPriceChange import read column titles
		/// </summary>
		public SlpErrCode ReadBatchPriceColumnTitles(StreamReader streamReader, SlpDbTable priceChangeTable, SlpDbTable priceChangePluTable)
		{
			// Without a title row the current mapping is kept; an empty stream also returns OK
			// with the mapping unchanged.
			SlpErrCode errCode = SlpErrCode.OK;
			if (m_ImportSettings.m_bColumnTitles == false)
			{
				return SlpErrCode.OK;
			}

			// Reading consumes the title row, so later reads from the same reader start at the
			// first data row.
			string sTitleLine = streamReader.ReadLine();
			if (sTitleLine == null)
			{
				return SlpErrCode.OK;
			}
			char[] aChars = sTitleLine.ToCharArray();

			ArrayList aTemp = new ArrayList();
			ArrayList aFieldIdxs;
			ArrayList aFieldLengths;
			// ParseLine fails only on an empty line, which is reported as a format error.
			if (!ParseLine(aChars, out aFieldIdxs, out aFieldLengths))
			{
				return SlpErrCode.TextFormatError;
			}

			// Position j of a name selects m_aImpFields[j]; for example a title "plu_no"
			// uppercases to PLU_NO at position 2 and reuses the PLU number field.
			string[] aNames = new string[] { "SALES_NO", "SALES_NAME", "PLU_NO", "NEW_PRICE", "START_DATE", "END_DATE", "PRICE_ZONE", "REPEAT_TYPE", "START_DOW", "END_DOW" };
			int i, j;
			bool bFound = false;
			for (i = 0; i < aFieldIdxs.Count; i++)
			{
				string sTitle = new string(aChars, (int)aFieldIdxs[i], (int)aFieldLengths[i]);
				bFound = false;

				// Bounded by m_aImpFields.Count, so names beyond the current mapping's length
				// cannot match by position.
				for (j = 0; bFound == false && j < aNames.Length && j < m_aImpFields.Count; j++)
				{
					bFound = (sTitle.ToUpper() == aNames[j]);
					if (bFound)
					{
						aTemp.Add(m_aImpFields[j]);
					}
				}
				// Falls back to matching the title against each header table field and then each
				// PLU table field; the header table wins if both would match.
				if (bFound == false)
				{
					for (j = 0; bFound == false && j < priceChangeTable.m_aFields.Count; j++)
					{
						SlpDbField field = (SlpDbField)priceChangeTable.m_aFields[j];
						bFound = SlpUtils.IsMatchingField(field, sTitle, SlpDataTableId.PriceChanges);
						if (bFound)
						{
							aTemp.Add(new ImportField(field, priceChangeTable));
						}
					}
				}
				if (bFound == false)
				{
					for (j = 0; bFound == false && j < priceChangePluTable.m_aFields.Count; j++)
					{
						SlpDbField field = (SlpDbField)priceChangePluTable.m_aFields[j];
						bFound = SlpUtils.IsMatchingField(field, sTitle, SlpDataTableId.PriceChangePlus);
						if (bFound)
						{
							aTemp.Add(new ImportField(field, priceChangePluTable));
						}
					}
				}
				if (bFound == false)
				{
					aTemp.Add(null);		// No match, but still need to include blank ImportField object
				}
			}
			// A successful parse gives at least one title, so the mapping becomes one entry per
			// title column, nulls included.
			if (aTemp.Count > 0)
			{
				m_aImpFields = aTemp;
			}

			return errCode;
		}

		/// <summary>
		/// PostProcessBatchPriceImport: called after importing batch price, used to
		/// split the imported records into price change records and price change PLU records,
		/// with a single price change record per price change number.
		/// </summary>
		protected SlpErrCode PostProcessBatchPriceImport(ArrayList aRecords, SlpDbTable priceChangeTable, SlpDbTable priceChangePluTable,
			out ArrayList aPriceCngFieldIds, out ArrayList aPriceCngPluFieldIds, out ArrayList aPriceCngRecords, out ArrayList aPriceCngPluRecords)
		{
			// Outputs stay null if the method returns before they are built.
			SlpErrCode errCode = SlpErrCode.OK;
			aPriceCngFieldIds = null;
			aPriceCngPluFieldIds = null;
			aPriceCngRecords = null;
			aPriceCngPluRecords = null;

			int i;
			int nPriceChangeNoIdx = -1;

			try
			{
				//----------------------------
				// Find PriceChangeNo column
				// And populate aPriceCngFieldIds and aPriceCngPluFieldIds
				//----------------------------
				ArrayList aDataColumns = new ArrayList();
				// Only non-null data fields are kept, and each row's values are read by their
				// position among these data columns, not by raw title position.
				foreach (ImportField field in m_aImpFields)
				{
					if (field == null || !field.IsDataField) { continue; }
					aDataColumns.Add(field);

					if (field.m_Table == priceChangeTable && field.m_DbField.m_nFieldId == (int)SlpApp.PRICECHANGE_FIELDS.PRICECHANGE_NO)
					{
						nPriceChangeNoIdx = aDataColumns.Count - 1;
					}
				}
				// Rows cannot be grouped without a price change number column.
				if (nPriceChangeNoIdx < 0)
				{
					return SlpErrCode.TextFormatError;
				}

				aPriceCngFieldIds = new ArrayList();
				aPriceCngPluFieldIds = new ArrayList();

				// Leads the PLU field list because each PLU record gets the price change number
				// prepended below.
				aPriceCngPluFieldIds.Add((int)SlpApp.PRICECHANGE_PLU_FIELDS.PRICECHANGE_NO);

				foreach (ImportField field in aDataColumns)
				{
					if (field.m_Table == priceChangeTable)
					{
						aPriceCngFieldIds.Add(field.m_DbField.m_nFieldId);
					}
					else if (field.m_Table == priceChangePluTable)
					{
						aPriceCngPluFieldIds.Add(field.m_DbField.m_nFieldId);
					}
				}

				// --------------------------------------------------------
				// Fields we may need to add later on
				bool bAddTimeType = false;
				// A missing repeat type is appended to the header fields, and each new header
				// record gets nTimeType appended in the same order.
				if (!aPriceCngFieldIds.Contains((int)SlpApp.PRICECHANGE_FIELDS.REPEAT_TYPE))
				{
					aPriceCngFieldIds.Add((int)SlpApp.PRICECHANGE_FIELDS.REPEAT_TYPE);
					bAddTimeType = true;
				}

				int nCopySdowIdx = -1;		// Location of StartDate, copied as EndDate when no EndDate is given
				int nTimeType = 0;
				// A start time without a repeat type means a one-off schedule; with neither
				// column, the repeat type is None.
				if (aPriceCngFieldIds.Contains((int)SlpApp.PRICECHANGE_FIELDS.START_TIME))
				{
					nTimeType = (int)SlpApp.ScheduleRepeatType.OnceOnly;
					if (!aPriceCngFieldIds.Contains((int)SlpApp.PRICECHANGE_FIELDS.END_TIME))
					{
						// Index into the header field list, which also indexes header record
						// values because both are appended in the same order. Example: columns
						// SALES_NO, PLU_NO, NEW_PRICE, START_DATE give header ids [NO, START_TIME,
						// REPEAT_TYPE, END_TIME], so nCopySdowIdx is 1 and each record becomes
						// [no, start, OnceOnly, start].
						nCopySdowIdx = aPriceCngFieldIds.IndexOf((int)SlpApp.PRICECHANGE_FIELDS.START_TIME);
						aPriceCngFieldIds.Add((int)SlpApp.PRICECHANGE_FIELDS.END_TIME);
					}
				}
				else
				{
					nTimeType = (int)SlpApp.ScheduleRepeatType.None;
				}

				// --------------------------------------------------------
				aPriceCngRecords = new ArrayList();
				aPriceCngPluRecords = new ArrayList();
				ArrayList aPriceChangeNos = new ArrayList();

				foreach (ArrayList aRecordValues in aRecords)
				{
					// for each record row in the .csv
					int nPriceChangeNo = (int)aRecordValues[nPriceChangeNoIdx];

					// True only the first time a price change number appears, so header values
					// from later rows with the same number are dropped while every row still
					// yields a PLU record.
					bool bContainsPriceChangeNo = !aPriceChangeNos.Contains(nPriceChangeNo);
					if (bContainsPriceChangeNo)
					{
						aPriceChangeNos.Add(nPriceChangeNo);
					}

					ArrayList aPriceCngRecord = null;
					if (bContainsPriceChangeNo)
					{
						aPriceCngRecord = new ArrayList();
					}
					ArrayList aPriceCngPluRecord = new ArrayList();
					aPriceCngPluRecord.Add(nPriceChangeNo);

					// for each field in the record
					for (i = 0; i < aDataColumns.Count; i++)
					{
						ImportField field = (ImportField)aDataColumns[i];
						// Header fields on repeat rows are skipped entirely.
						if (bContainsPriceChangeNo && field.m_Table == priceChangeTable)
						{
							aPriceCngRecord.Add(aRecordValues[i]);
						}
						else if (field.m_Table == priceChangePluTable)
						{
							aPriceCngPluRecord.Add(aRecordValues[i]);
						}
					}

					if (bContainsPriceChangeNo)
					{
						// These appends follow the same order as the field ids added above: repeat
						// type first, then the copied end time.
						if (bAddTimeType)
						{
							aPriceCngRecord.Add(nTimeType);
						}
						if (nCopySdowIdx >= 0)
						{
							aPriceCngRecord.Add(aPriceCngRecord[nCopySdowIdx]);
						}
						aPriceCngRecords.Add(aPriceCngRecord);
					}

					aPriceCngPluRecords.Add(aPriceCngPluRecord);
				}
			}
			catch (Exception ex)
			{
				// Any exception, such as a row shorter than the data column list, is logged and
				// its message is kept in m_sErrorMsg; outputs may already be partly filled.
				errCode = SlpErrCode.TextFormatError;
				SlpClient.m_EventLog.LogException(ex);
				m_sErrorMsg = ex.Message;
			}

			return errCode;
		}

		protected SlpErrCode CheckBatchPriceFields(SlpDbTable priceChangeTable, SlpDbTable priceChangePluTable, out string sMsg)
		{
			SlpErrCode errCode = SlpErrCode.OK;

			// Slots hold, in order: price change number in the header table, PLU number, and price
			// in the PLU table.
			bool[] bPosFound = new bool[3] { false, false, false };
			sMsg = "";

			foreach (ImportField field in m_aImpFields)
			{
				if (field == null || !field.IsDataField) { continue; }
				if (field.m_Table == priceChangeTable)
				{
					bPosFound[0] |= (field.m_DbField.m_nFieldId == (int)SlpApp.PRICECHANGE_FIELDS.PRICECHANGE_NO);
				}
				else if (field.m_Table == priceChangePluTable)
				{
					bPosFound[1] |= (field.m_DbField.m_nFieldId == (int)SlpApp.PRICECHANGE_PLU_FIELDS.PLUNO);
					bPosFound[2] |= (field.m_DbField.m_nFieldId == (int)SlpApp.PRICECHANGE_PLU_FIELDS.PRICE);
				}
			}

			// Check mandatory fields
			foreach (bool bFound in bPosFound)
			{
				if (bFound == false)
				{
					// One shared resource message covers any missing mandatory column.
					sMsg = ResourceManage.GetString("MsgMandatoryMissingInImport");
					return SlpErrCode.TextFormatError;
				}
			}
			return errCode;
		}

		/// <summary>
		/// GetDelimiter: Returns the delimiter char for ParseLine()
		/// </summary>
		/// <returns></returns>
		protected char GetDelimiter()
		{
			// Unknown formats fall back to comma; only the comma delimiter enables quoted-field
			// handling in ParseLine.
			switch (m_ImportSettings.m_TextFormat)
			{
				case TextFormat.comma:
				default:
					return ',';

				case TextFormat.tab:
					return (char)0x09;

				case TextFormat.VertLine:
					return '|';
			}
		}

		/// <summary>
		/// Returns the label description width for the record being imported
		/// </summary>
		/// <returns></returns>
		protected int GetLabelWidth(ArrayList aRecordValues)
		{
			// Checked in priority order: sell-by label with automatic function on a PLU import
			// uses the current label format; then a label width column; then a default size by PLU
			// and department; else the general default width.
			if (SlpUtils.GetSetting(SlpSettingId.SELLBY_LABEL)
				&& SlpUtils.GetSetting(SlpSettingId.AUTOMATIC_FUNCTION)
				&& m_nImportData == SlpDataTableId.IzPlu)
			{
				return SlpClient.m_Setup.m_LabelSizeSettings.GetLabelSize(m_SlpClient.m_DbDef.m_nLabelFormatNo).m_nDescWidth;
			}
			if (m_nLabelWidthIdx >= 0)
			{
				// The column value is taken as a label size number, and must be a boxed int.
				return SlpClient.m_Setup.m_LabelSizeSettings.GetLabelSize((int)aRecordValues[m_nLabelWidthIdx]).m_nDescWidth;
			}
			else if (m_nImportData == SlpDataTableId.IzPlu ||				// Text PLU import
				(SlpUtils.IsNzAust && m_nImportData == SlpDataTableId.Ingredients))		// NZ Background data import
			{
				int nPluNo = (int)aRecordValues[m_nRecNoIdx];
				int nDeptNo = 0;
				if (m_nDeptIdx >= 0)
				{
					// Department column value, which must be an int.
					nDeptNo = (int)aRecordValues[m_nDeptIdx];
				}
				else
				{
					// Fetch department code if not included in import text
					PluSummary pluSummary = m_SlpClient.GetPluSummary(nPluNo);
					if (pluSummary != null)
					{
						// Without a summary the department stays 0 for the default size lookup.
						nDeptNo = pluSummary.m_nDeptCode;
					}
				}
				return SlpClient.m_Setup.m_LabelSizeSettings.GetDefaultLabelSize(nPluNo, nDeptNo).m_nDescWidth;
			}
			return SlpClient.m_Setup.m_LabelSizeSettings.m_nDefaultDescWidth;
		}

		/// <summary>
		/// Converts "ID/ENQ" style multi-line string to Teltavik "Label printer" or "Scale Printing" format.
		/// </summary>
		/// <param name="nFieldIdx"></param>
		/// <returns></returns>
		protected string GetTeltavikIdEnqDescText(ref int nFieldIdx, char[] aChars, ArrayList aFieldIdxs, ArrayList aFieldLengths, ArrayList aRecordValues)
		{
			// Reads one column only and does not advance nFieldIdx.
			return SlpDescTextUtils.ConvertIdEnq2SlpDescription(new string(aChars, (int)aFieldIdxs[nFieldIdx], (int)aFieldLengths[nFieldIdx]));
		}

		/// <summary>
		/// Deal with multiple-line description fields:
		///  Description line 1  |  Font setting  |  Description line 2  | [Bold line 1]  |  [Bold line 2]
		/// </summary>
		/// <param name="nFieldIdx"></param>
		/// <param name="aChars"></param>
		protected string GetLineByLineDescText(ref int nFieldIdx, char[] aChars, ArrayList aFieldIdxs, ArrayList aFieldLengths, ArrayList aRecordValues)
		{
			// Each description line takes a group of columns: a font column for the font formats,
			// a bold flag column for the font-and-type format, then the text. The loop runs to the
			// end of the record, so description columns must be last.
			int nLine;
			int nFont;
			int i;
			int nLastDescField = -1;

			string sDescText = "";
			// Eight bold flags per line; they are reset per line only in the font-and-type format,
			// otherwise earlier values carry over.
			bool[] aBold = new bool[8];

			for (i = 0; i < aBold.Length; i++)
			{
				aBold[i] = false;
			}

			// Length of the text to keep; trailing empty lines beyond it are cut off at the end.
			nLastDescField = 0;
			nLine = 0;

			while (nFieldIdx < aFieldIdxs.Count)
			{
				if (m_ImportSettings.m_DescTextFormat == DescTextFormat.LineByLineWithFont || m_ImportSettings.m_DescTextFormat == DescTextFormat.LineByLineWithFontAndType)
				{
					// Convert font values
					if (Int32.TryParse(new string(aChars, (int)aFieldIdxs[nFieldIdx], (int)aFieldLengths[nFieldIdx]), out nFont) == false)
					{
						// A non-numeric font column falls back to the default font for this table
						// and line number.
						nFont = SlpDescTextUtils.GetDefaultFont(m_nImportData, nLine, -1);
					}
					nFieldIdx++;
				}
				else
				{
					nFont = SlpDescTextUtils.GetDefaultFont(m_nImportData, nLine, -1);
				}

				// Convert bold values
				if (m_ImportSettings.m_DescTextFormat == DescTextFormat.LineByLineWithFontAndType && nFieldIdx < aFieldIdxs.Count)
				{
					string sBold = new string(aChars, (int)aFieldIdxs[nFieldIdx], (int)aFieldLengths[nFieldIdx]);
					char[] aSubChars = sBold.ToCharArray();

					for (i = 0; i < aBold.Length; i++)
					{
						aBold[i] = false;
					}
					// Positions 0 to 6 map to flags 0 to 6, with 'Y' or 'y' setting a flag; from
					// position 7 on a 'Y' sets the flag one index higher, but only when that index
					// exists.
					for (i = 0; i < aSubChars.Length && i < aBold.Length; i++)
					{
						if (i >= 7) // add for FIV
						{
							if ((aBold.Length > i + 1) && ((aSubChars[i] == 'Y') || (aSubChars[i] == 'y')))
							{
								aBold[i + 1] = true;
							}
						}
						else if ((aSubChars[i] == 'Y') || (aSubChars[i] == 'y'))
						{
							aBold[i] = true;
						}
					}

					nFieldIdx++;
				}

				if (m_ImportSettings.m_DescTextFormat == DescTextFormat.SINGLE_LINE_AND_BOLD)	// A backward combatibility for old text files before SLP3 (AKA EPrint3.3)
				{
					// Only the first line's bold flag is taken from the scale font settings in
					// this format.
					aBold[0] = SlpApp.theApp.theSetup.m_ScaleFontSettings.m_bPluDefaultBold;
				}

				// Append line of content
				if (nFieldIdx < aFieldIdxs.Count)
				{
					// The EPrint1 style encoding is used only for Taiwan country versions with
					// customer code CHINESE, scale comms on and the font format without a type
					// column.
					bool bChineseDesc = (SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion == SlpCountryVersion.TAIWAN_EPRINT1 || SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion == SlpCountryVersion.Taiwan)	// Taiwan new EPrint1 Taiwan
						&& SlpApp.theApp.theSetup.m_GeneralSettings.m_sCustomerCode.ToUpper() == "CHINESE"
						&& SlpUtils.GetSetting(SlpSettingId.SCALE_COMMS) && m_ImportSettings.m_DescTextFormat == DescTextFormat.LineByLineWithFont;
					if (bChineseDesc)
					{
						sDescText = AppendDescLine(sDescText, aChars, (int)aFieldIdxs[nFieldIdx], (int)aFieldLengths[nFieldIdx], nFont);
					}
					else
					{
						sDescText = SlpDescTextUtils.AppendDescLine(sDescText, new string(aChars, (int)aFieldIdxs[nFieldIdx], (int)aFieldLengths[nFieldIdx]), nFont, aBold, GetLabelWidth(aRecordValues));
					}

					// Set next expected field index
					if (nLine == 0 || (int)aFieldLengths[nFieldIdx] > 0)
					{
						nLastDescField = sDescText.Length;
					}
					nFieldIdx++;
				}

				nLine++;
			}

			// Trim off trailing empty lines
			sDescText = sDescText.Substring(0, nLastDescField);

			return sDescText;
		}

		/// <summary>
		/// Append Chinese Desc Line for EPrint1
		/// </summary>
		/// <param name="sDescText">already created desciption text </param>
		/// <param name="nLength"> letter length for append</param>
		/// <param name="nFont"> font(line) number</param>
		/// <returns></returns>
		private string AppendDescLine(string sDescText, char[] aChars, int nFieldIdx, int nLength, int nFont)
		{
			// nFieldIdx here is a character offset into aChars, not a field index.
			string sOneChar = "";

			SlpScaleFont font = SlpApp.theApp.theSetup.m_ScaleFontSettings.GetFont(nFont);
			int sizeChar = 0;
			int sizeMarkSize = 0;

			// Fonts 0 to 5 have fixed size codes for ASCII and non-ASCII runs; any other font uses
			// its m_nAc4000Code for both.
			if (nFont == 0)
			{
				sizeChar = 1;
				sizeMarkSize = 5;
			}
			else if (nFont == 1)
			{
				sizeChar = 3;
				sizeMarkSize = 6;
			}
			else if (nFont == 2)
			{
				sizeChar = 26;
				sizeMarkSize = 71;
			}
			else if (nFont == 3)
			{
				sizeChar = 10;
				sizeMarkSize = 12;
			}
			else if (nFont == 4)
			{
				sizeChar = 13;
				sizeMarkSize = 14;
			}
			else if (nFont == 5)
			{
				sizeChar = 36;
				sizeMarkSize = 15;
			}
			else
			{
				sizeChar = font.m_nAc4000Code;
				sizeMarkSize = font.m_nAc4000Code;
			}
			// no letter
			if (nLength <= 1)
			{
				if (nLength == 1)
				{
					sOneChar = new string(aChars, nFieldIdx, nLength);
				}
				if (ChkIsAsc(aChars[nFieldIdx]) == true)
				{
					// Prefixes are literal backslash-x text with a two-digit hex size, such as
					// \x0d\x01 for an ASCII run in font 0.
					sOneChar = "\\x0d\\x" + sizeChar.ToString("X2") + sOneChar;
				}
				else
				{
					sOneChar = "\\x0d\\x" + sizeMarkSize.ToString("X2") + sOneChar;
				}
				return sDescText + sOneChar;
			}

			// analize
			ArrayList aLine = new ArrayList();
			int nLineNum = nFieldIdx;
			bool bIsAsc = ChkIsAsc(aChars[nFieldIdx]);
			int nLetterNum = 1;	// letter(byte) num

			for (int i = nFieldIdx + 1; i < nFieldIdx + nLength; i++)
			{

				if (ChkIsAsc(aChars[i]) == bIsAsc)
				{
					nLetterNum++;
				}
				else
				{
					sOneChar = new string(aChars, (int)nLineNum, (int)nLetterNum);
					if (bIsAsc)
					{
						sOneChar = "A" + sOneChar;
					}
					else
					{
						sOneChar = "B" + sOneChar;
					}
					bIsAsc = ChkIsAsc(aChars[i]);
					nLineNum = i;
					nLetterNum = 1;
					aLine.Add(sOneChar);
					sOneChar = "";
				}
			}
			// last one
			if (sOneChar == "")
			{
				sOneChar = new string(aChars, (int)nLineNum, (int)nLetterNum);
				if (bIsAsc)
				{
					sOneChar = "A" + sOneChar;
				}
				else
				{
					sOneChar = "B" + sOneChar;
				}
				aLine.Add(sOneChar);
			}

			// create desciption text
			string sTempText = "";
			bool bIsBeginning = true;
			foreach (string aLineText in aLine)
			{
				// The first run gets the \x0d prefix and later runs get \x14; for "AB中" in font 0
				// this yields \x0d\x01AB\x14\x05中.
				if (aLineText.Substring(0, 1) == "A")
				{
					// asc
					if (bIsBeginning == true)
					{
						sTempText = sTempText + "\\x0d\\x" + sizeChar.ToString("X2")
									+ aLineText.Substring(1);
						bIsBeginning = false;
					}
					else
					{
						sTempText = sTempText + "\\x14\\x" + sizeChar.ToString("X2")
									+ aLineText.Substring(1);
					}
				}
				else
				{
					// Not asc
					if (bIsBeginning == true)
					{
						sTempText = sTempText + "\\x0d\\x" + sizeMarkSize.ToString("X2")
									+ aLineText.Substring(1);
						bIsBeginning = false;
					}
					else
					{
						sTempText = sTempText + "\\x14\\x" + sizeMarkSize.ToString("X2")
									+ aLineText.Substring(1);
					}
				}
			}
			return sDescText + sTempText;
		}
		/// <summary>
		///  |  0-127(ASCII) :true
		///  |  OVER 128     :FALSE
		/// </summary>
		/// <param name="cChar">1 char</param>
		/// <returns></returns>
		private bool ChkIsAsc(char cChar)
		{
			bool bIs = false;
			// Tests the UTF-16 code unit, so any character above 127 counts as non-ASCII.
			if( (0<= Convert.ToInt32(cChar)) && (Convert.ToInt32(cChar) <= 127) )
			{
				bIs = true;
			}
			return bIs;
		}

		/// <summary>
		/// Returns a string value to be written into the general data table
		/// </summary>
		/// <param name="nFieldIdx"></param>
		/// <param name="aChars"></param>
		/// <param name="aFieldIdxs"></param>
		/// <param name="aFieldLengths"></param>
		/// <param name="aRecordValues"></param>
		/// <returns></returns>            
		protected string GetStringValue(ref int nFieldIdx, char[] aChars, ArrayList aFieldIdxs, ArrayList aFieldLengths, ArrayList aRecordValues)
		{
			// An unmatched column yields an empty string.
			ImportField field = (ImportField)m_aImpFields[nFieldIdx];
			if (field == null) { return ""; }

			// Long binary fields, except in store settings imports, are treated as descriptions.
			// In line-by-line mode they can consume several columns, advancing nFieldIdx for the
			// caller.
			if (field.m_DbField != null
				 && field.m_DbField.m_nType == dbType.dbLongBinary
				 && m_ImportSettings.m_nImportData != (int)SlpDataTableId.StoreSettings)
			{
				string result = string.Empty;
				if (m_ImportSettings.IsLineByLine) { result = GetLineByLineDescText(ref nFieldIdx, aChars, aFieldIdxs, aFieldLengths, aRecordValues); }	// In SLP3 (3.3), text can either be single-line, or this multi-line field per text file row.
				else if (m_ImportSettings.IsTeltavikIdEnq) { result = GetTeltavikIdEnqDescText(ref nFieldIdx, aChars, aFieldIdxs, aFieldLengths, aRecordValues); }
				else if (m_ImportSettings.m_TextFormat != TextFormat.comma || aChars[(int)aFieldIdxs[nFieldIdx]] != '\"') { result = new string(aChars, (int)aFieldIdxs[nFieldIdx], (int)aFieldLengths[nFieldIdx]); }
				else if ((int)aFieldLengths[nFieldIdx] >= 2) { result = new string(aChars, (int)aFieldIdxs[nFieldIdx] + 1, (int)aFieldLengths[nFieldIdx] - 2); }

				// A non-empty description is replaced by the allergen-decorated text from the
				// client's out parameter.
				if (result != string.Empty) { m_SlpClient.DecorateDescriptionForAllergen(m_nImportData, result, out string ingredient); return ingredient; }
				return result;
			}
			else
			{
				// In comma format, a span starting with a quote has its first and last characters
				// dropped, as with a quoted first field that ParseLine leaves intact. For example,
				// "abc" with quotes (length 5) becomes abc, and a quoted span shorter than 2
				// yields an empty string.
				if (m_ImportSettings.m_TextFormat != TextFormat.comma || aChars[(int)aFieldIdxs[nFieldIdx]] != '\"') { return new string(aChars, (int)aFieldIdxs[nFieldIdx], (int)aFieldLengths[nFieldIdx]); }
				else if ((int)aFieldLengths[nFieldIdx] >= 2) { return new string(aChars, (int)aFieldIdxs[nFieldIdx] + 1, (int)aFieldLengths[nFieldIdx] - 2); }
			}
			return "";
		}
		// Determine new line / next field
		private static bool IsEndOfField(char[] aChars, int nIdx, char cDelim, bool bIsQuoteField)
		{
			// Outside quotes the delimiter ends a field; inside a comma-quoted field only a quote
			// directly followed by a comma does, so commas inside the quotes are kept.
			if (bIsQuoteField == false && aChars[nIdx] == cDelim)
			{
				return true;
			}
			else if (bIsQuoteField == true && cDelim == ',')
			{
				if (aChars[nIdx] == '"')
				{
					if (nIdx + 1 < aChars.Length && aChars[nIdx + 1] == cDelim)
					{
						return true;
					}
				}
			}

			return false;
		}

		public bool ParseLine(char[] aChars, out ArrayList aFieldIdxs, out ArrayList aFieldLens)
		{
			// Uses the delimiter from the current import settings.
			return ParseLine(aChars, GetDelimiter(), out aFieldIdxs, out aFieldLens);
		}

		/// <summary>
		/// ParseLine() : Parses a line of text into arraylists of the index and length of each field
		/// </summary>
		/// <param name="aChars"></param>
		/// <param name="aFieldIdxs"></param>
		/// <param name="aFieldLens"></param>
		/// <returns></returns>
		public static bool ParseLine(char[] aChars, char cDelim, out ArrayList aFieldIdxs, out ArrayList aFieldLens)
		{
			aFieldIdxs = new ArrayList();
			aFieldLens = new ArrayList();

			// An empty line is the only case that returns false.
			if (aChars.Length == 0) { return false; }

			bool bIsQuoteField = false;
			// The first field starts at 0 and is never treated as quoted, so its quotes stay in
			// the span.
			aFieldIdxs.Add(0);
			int i;

			int nFieldStart = 0;
			for (i = 0; i < aChars.Length; i++)
			{
				if (IsEndOfField(aChars, i, cDelim, bIsQuoteField))
				{
					aFieldLens.Add(i - nFieldStart);
					// Skips the closing quote so that i rests on the delimiter that follows it.
					if (bIsQuoteField) { i++; }

					// A quote right after a comma opens a quoted field; the span starts after that
					// quote. Example: 1,"a,b",2 gives spans (0,1), (3,3) and (8,1).
					if (cDelim == ',' && i + 1 < aChars.Length && aChars[i + 1] == '\"')		// open quote
					{
						bIsQuoteField = true;
						i++;
					}
					else
					{
						bIsQuoteField = false;
					}

					// If not end of line, record beginning of next field
					if (i + 1 < aChars.Length)
					{
						aFieldIdxs.Add(i + 1);
						nFieldStart = i + 1;
					}
				}
			}

			// last field
			if (aFieldLens.Count < aFieldIdxs.Count)
			{
				// A quoted last field loses its closing quote from the length; for 1,"x" the last
				// span is (3,1).
				if (bIsQuoteField == true && i >= nFieldStart + 1 && aChars[i - 1] == '\"')
				{
					aFieldLens.Add(i - nFieldStart - 1);
				}
				else
				{
					aFieldLens.Add(i - nFieldStart);
				}
			}

			return true;
		}

		protected SlpField GetSlpFieldDef(int nFieldId)
		{
			// Returns the field definitions from settings for PLU, store and tray imports, and
			// null for every other table.
			switch (m_nImportData)
			{
				case SlpDataTableId.IzPlu:
					return SlpClient.m_Setup.m_aPluFields.GetSlpField(nFieldId);
				case SlpDataTableId.StoreSettings:
					return SlpClient.m_Setup.m_aStoreFields.GetSlpField(nFieldId);
				case SlpDataTableId.Tray:
					return SlpClient.m_Setup.m_aTrayFields.GetSlpField(nFieldId);
				default:
					return null;
			}
		}

		protected bool IsPriceZoneTitle(string sTitle)			// Match, ignore case
		{
			// Only a PLU import recognises the price zone tag from general settings, compared
			// without regard to case.
			return m_nImportData == SlpDataTableId.IzPlu &&
				sTitle.ToUpper() == (SlpApp.theApp.theSetup.m_GeneralSettings.m_sImportZoneTag.ToUpper());
		}

		protected bool IsPriceZoneFlagTitle(string sTitle)			// Match, ignore case
		{
			// The zone flag column also needs the PRICE_ZONE_FIELD setting to be on.
			return m_nImportData == SlpDataTableId.IzPlu &&
				sTitle.ToUpper() == (SlpApp.theApp.theSetup.m_GeneralSettings.m_sImportZoneFlagTag.ToUpper()) &&
				SlpUtils.GetSetting(SlpSettingId.PRICE_ZONE_FIELD);
		}

		protected bool IsPriceMasterTitle(string sTitle)		// Match, ignore case
		{
			// Matches the fixed title PriceMaster, ignoring case, on PLU imports only.
			return m_nImportData == SlpDataTableId.IzPlu &&
				sTitle.ToUpper() == ("PriceMaster".ToUpper());
		}

		protected bool IsCommandTitle(string sTitle)
		{
			// The command tag is matched, ignoring case, for any import table.
			return (sTitle.ToUpper() == (SlpApp.theApp.theSetup.m_GeneralSettings.m_sImportCmdTag.ToUpper()));
		}

	}
}
