/*
 * Writes scale database tables to delimited text files. DoExport is the entry point. It sends
 * batch price lists, the SeAsia format and several special tables to other exporters. For other
 * tables it loads or builds a DataTable, chooses the columns and opens the output file with a
 * configured encoding. It then writes an optional title line and one line per sorted row, or one
 * line per price zone for PLU exports. InsertZoneField and GetZoneData supply the zone column,
 * OutputLineByLineTitles and OutputLineByLineValue expand multi-line description text, and
 * PriceMasterDataTableSet appends values from four side tables; every method shares the client and
 * settings passed to the constructor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Text; 
using System.IO; 
using Teltavik.Slp.Setup;
using Teltavik.Slp.Utils;
using Teltavik.Slp.Resource;
using Teltavik.Slp.ScaleDb;

namespace Teltavik.Slp.AppLogic
{
	/// <summary>
	/// Exports scale database tables to delimited text files.
	/// </summary> 
	public class TextExport
	{ 
		// member var
		public SlpClient					m_SlpClient = null;				
		/// <summary>
		/// Export options read by every method; DoExport also switches on m_bPriceZone in this
		/// object when a single zone is chosen, so the change outlives the call.
		/// </summary>
		public SlpSetupExport				m_ExportSettings = null;

		/// <summary>
		/// Field id given to the synthetic PriceZone column; wherever a field carries this id,
		/// DoExport writes the current zone number instead of reading table data.
		/// </summary>
		public const int nZoneFieldIdx = -9;
		/// <summary>
		/// When true, DoExport reads the sales transaction table whatever m_nExportData holds, and
		/// keeps only the rows whose keys are listed in aKeyArray.
		/// </summary>
		public bool bIsSalesTranExport = false;
		/// <summary>
		/// Primary key values used to filter sales transactions when bIsSalesTranExport is set, one
		/// object[] per wanted row; DoExport iterates it without a null check in that mode.
		/// </summary>
		public ArrayList aKeyArray = null;

		/// <summary>
		/// Only stores the two references; nothing is read or written until an export method runs.
		/// </summary>
		public TextExport(SlpClient slpClient, SlpSetupExport exportSettings) 
		{ 
			m_ExportSettings = exportSettings;
			m_SlpClient = slpClient;	 
		} 

		/// <summary>
		/// Adds the synthetic PriceZone column to a PLU field list in place; returns OK, or
		/// InternalSoftError after logging an exception.
		/// </summary>
		public SlpErrCode InsertZoneField(ref ArrayList aDbFieldList)
		{
			SlpErrCode	nErrCode = SlpErrCode.OK;
			bool bFound = false;
			SlpDbField aDbField = null;

			// The column is added only when every zone is exported (m_nPriceZone is 0); with a
			// single chosen zone the list is left as it is and OK is returned, so no zone column
			// appears.
			if (m_ExportSettings.m_nPriceZone != 0)  return nErrCode;

			try
			{
				aDbField = new SlpDbField("PriceZone",dbType.dbDecimal, nZoneFieldIdx, 0);
				// Column index 0 is only a marker: the title and body loops in DoExport skip
				// fields with a negative index, and the body recognises this field by
				// nZoneFieldIdx and never reads column 0 for it.
				aDbField.m_nColumnIdx = 0;
				for (int i=0; !bFound && i < aDbFieldList.Count; i++)
				{
					SlpDbField aDbEntry = (SlpDbField)aDbFieldList[i];
					// The zone column goes right after the first entry whose field id is 0.
					// Example: [id 0, Name, Price] becomes [id 0, PriceZone, Name, Price]; the
					// Insert/Add split covers the case where that entry is last.
					if (aDbEntry != null && aDbEntry.m_nFieldId == 0) // 0 is FileNameField, m_nColumnIdx = 0, it's a PLU table
					{
						bFound = true;
						if ((i+1) < aDbFieldList.Count)
							aDbFieldList.Insert(i+1, aDbField);
						else
							aDbFieldList.Add(aDbField);
					}
				}
				// Without an id-0 entry the zone column becomes the first column.
				if (!bFound) aDbFieldList.Insert(0, aDbField);
			}
			catch (Exception e)
			{
				nErrCode = SlpErrCode.InternalSoftError;
				SlpClient.m_EventLog.LogException(e);
			}
			return nErrCode;
		}

		#region GetZoneData
		/// <summary>
		/// Get zone data and generate some information.
		/// Parameter htZoneIDs is a hash table with PLU no as key and a ArrayList as item. The ArrayList stores a ordered zone number. 
		/// If m_nPriceZone is '0' this ArrayList stores all used zone number andsorted, else store m_nPriceZone. 
		/// e.g.:<br/>
		/// (htZoneIDs[0020] = {1, 3, 5}), htZoneData[0020] = {{0020, 1, 501, 300},{0020, 1, 503, 001},{0020, 3, 501, 320},{0020, 3, 503, 002},{0020, 5, 501, 340},{0020, 5, 503, 003}}) <br/>
		/// (htZoneIDs[0002] = { 0 }, htZoneData[0020] = {{0002, 001, 501, 250},{0002, 002, 501, 253},{0002, 004, 501, 257},{0002, 004, 501, 260}}) <br/>
		/// PLU 0020 has been sold with zone 1 in sylum 300 and sold with label type 1, zone 3 in sylum 320 and sold with label type 2, zone 5 in sylum 340 and sold with label type 2.<br/>
		/// PLU 0002 has been sold by starmark in different Starmark IDs with different sytum and different label type.<br/>
		/// </summary>
		/// <param name="htZoneData">OUTPUT a hash table with PLU no as key and a ArrayList as item. The ArrayList stores some 4 number with structure {PLU no, zone no, field type, value}.</param>
		/// <param name="htZoneIDs">OUTPUT a hash table with PLU no as key and a ArrayList as item. The ArrayList stores a ordered zone number.</param>
		/// <returns>Error Code</returns>
		public SlpErrCode GetZoneData(out Hashtable htZoneData, out Hashtable htZoneIDs)
		{
			SlpErrCode	nErrCode = SlpErrCode.OK;
			htZoneData = null;
			htZoneIDs = null;
			
			try
			{
				DataTable ZoneData = null;
				SlpDbTable slpTable = m_SlpClient.GetTable(SlpDataTableId.PriceZone);
				if (slpTable == null)
				{
					nErrCode = SlpErrCode.InternalSoftError;
					return nErrCode;
				}

				// Reads every row of the price zone table at once; a non-OK code from the read is
				// returned as is, with both outputs still null.
				nErrCode = slpTable.Get(out ZoneData); // all data which stored in table PLUZoneLabelInfoTable
				if (nErrCode != SlpErrCode.OK) return nErrCode;
				if (ZoneData == null || ZoneData.Rows == null)
				{
					nErrCode = SlpErrCode.InternalSoftError;
					return nErrCode;
				}

				ArrayList zoneDatas = null;
				htZoneData = new Hashtable();
				ArrayList zoneIDs = null;
				htZoneIDs = new Hashtable();
				foreach(DataRow row in ZoneData.Rows)
				{
					// Rows are grouped by PLU number, the hash key of both outputs; the first row
					// seen for a PLU creates its value list and its zone list.
					long lPLUNo = slpTable.GetNumericValue(row, (int)SlpApp.PRICEZONE_FIELDS.PLUNO);
					if (htZoneData.ContainsKey(lPLUNo))
					{
						zoneDatas = (ArrayList)htZoneData[lPLUNo];
						zoneIDs = (ArrayList)htZoneIDs[lPLUNo];
					}
					else
					{
						zoneDatas = new ArrayList();
						htZoneData.Add(lPLUNo, zoneDatas);
						zoneIDs = new ArrayList();
						// Each zone list starts with the configured zone, so with one zone
						// selected it holds just that value, and in all-zone mode (0) it holds 0
						// followed by the zones found below.
						zoneIDs.Add(m_ExportSettings.m_nPriceZone);
						htZoneIDs.Add(lPLUNo, zoneIDs);
					}
					
					SlpApp.PriceZoneValue zoneValues = new SlpApp.PriceZoneValue();
					zoneValues.nPluNo = lPLUNo;
					zoneValues.nZone = slpTable.GetNumericValue(row, (int)SlpApp.PRICEZONE_FIELDS.ZONE);
					zoneValues.nFieldId = slpTable.GetNumericValue(row, (int)SlpApp.PRICEZONE_FIELDS.FIELD_ID);
					zoneValues.nValue = slpTable.GetNumericValue(row, (int)SlpApp.PRICEZONE_FIELDS.VALUE);
					zoneDatas.Add(zoneValues);
					// Distinct zones are collected only in all-zone mode. Example: rows for one
					// PLU with zones 3, 1, 3 give three entries in the value list and the zone
					// list {0, 3, 1}, which the sort below turns into {0, 1, 3}.
					if (m_ExportSettings.m_nPriceZone == 0 && !zoneIDs.Contains(zoneValues.nZone))
					{
						zoneIDs.Add(zoneValues.nZone);
					}
				}

				if (htZoneIDs.Count > 0)
				{
					foreach (ArrayList aux in htZoneIDs.Values)
					{
						// Sorting makes DoExport write each PLU's zone lines in ascending zone
						// order.
						aux.Sort(); // sort nZones for current pluno
					}
				}
			}
			catch (Exception e)
			{
				nErrCode = SlpErrCode.InternalSoftError;
				SlpClient.m_EventLog.LogException(e);
			}

			// On failure htZoneData is reset to null; DoExport stops the export whenever this
			// method does not return OK, so neither output is used then.
			if (nErrCode != SlpErrCode.OK) htZoneData = null;
			return nErrCode;
		}
		#endregion //#region GetZoneData

		/// <summary>
		/// Output CSV Line by Line Format Title
		/// </summary> 
		protected void OutputLineByLineTitles(bool bFirst, string sDelim, 
			StreamWriter streamWriter)
		{
			int i;
			string sLine;
			// bFirst tells whether these titles open the line; when false a delimiter is written
			// before the first title.
			if (bFirst) sLine = "";
			else sLine = sDelim;

			// Writes MAXLINE title groups, one per description line. With LineByLineSize, a comma
			// and bFirst true the output starts Font1,FontType1,Line1,Font2,...; LineByLine leaves
			// out the FontType titles; any other format writes only Line1, Line2, and so on.
			// OutputLineByLineValue writes its cells in this same order, so both must change
			// together.
			for (i=0; i < SlpDescTextUtils.MAXLINE; i++)
			{
				if (m_ExportSettings.m_DescTextFormat == DescTextFormat.LineByLine ||
					m_ExportSettings.m_DescTextFormat == DescTextFormat.LineByLineSize)
				{
					sLine = sLine + string.Format("Font{0}", (i + 1));
					streamWriter.Write(sLine);
					sLine = sDelim;
				}
				if (m_ExportSettings.m_DescTextFormat == DescTextFormat.LineByLineSize)
				{
					sLine = sLine + string.Format("FontType{0}", (i + 1));
					streamWriter.Write(sLine);
					sLine = sDelim;
				}
				sLine = sLine + string.Format("Line{0}", (i + 1));
				streamWriter.Write(sLine);
				sLine = sDelim;
			}
		}

		/// <summary>
		/// Output CSV Line by Line Format Value
		/// </summary> 
		public void OutputLineByLineValue(bool bFirst, string sDelim, 
			StreamWriter streamWriter, string sDescText)
		{
			int i, j, nLevel;
			bool [] aFontStyleMask;
			string sLine, sData;

			// sDescText must not be null; DoExport turns a DBNull description into an empty string
			// before calling. GetNextLineText reads from this char array and advances startIndex
			// past each line it returns.
			char [] sDescTextArray = sDescText.ToCharArray(); // Convert a String to char[]
			if (bFirst) sLine = "";
			else sLine = sDelim;

			int startIndex = 0;
			for (i=0; i < SlpDescTextUtils.MAXLINE; i++)
			{
				// Runs MAXLINE passes whatever the text holds, so the cell count always matches
				// the title groups; each pass fills one group.
				sData = SlpDescTextUtils.GetNextLineText(sDescTextArray, ref startIndex, out nLevel, out aFontStyleMask);
				if (m_ExportSettings.m_DescTextFormat == DescTextFormat.LineByLine ||  
					m_ExportSettings.m_DescTextFormat == DescTextFormat.LineByLineSize)
				{
					// The Font cell holds the level returned for the line and is written only when
					// the line has text; otherwise the cell stays empty.
					if (sData != "") 
					{ 
						sLine = sLine + nLevel; 
						streamWriter.Write(sLine); 
					}
					else streamWriter.Write(sLine); 
					sLine = sDelim;
				}
				if (m_ExportSettings.m_DescTextFormat == DescTextFormat.LineByLineSize)
				{
					if (sData != "")
					{
						sLine = sDelim;
						// The FontType cell is one Y or N per entry of aFontStyleMask, skipping
						// the SlpFontAttribute.Unknown index. Example: a mask of true, false, true
						// with Unknown at index 1 gives YY.
						for (j=0; j < aFontStyleMask.Length; j++)
						{
							if (j != (int)SlpFontAttribute.Unknown)
							{
								if (aFontStyleMask[j]) sLine = sLine + "Y";
								else  sLine = sLine + "N";
							}
						}
						streamWriter.Write(sLine);
					}
					else streamWriter.Write(sLine); 
					sLine = sDelim;
				}

				// The line text is quoted only for comma output; tab and vertical-line output
				// write it bare.
				if (sDelim == ",") streamWriter.Write(sLine + "\"" + sData + "\"");
				else streamWriter.Write(sLine + sData);
				sLine = sDelim;
			}
		}

		#region DoExportAllBatchPrices
		/// <summary>
		/// ExportAllBatchPrices: Export all data with out filter from tables:<br/>
		/// SlpDataTableId.PRINTWAITLIST and<br/>
		/// SlpDataTableId.PRINTWAITLISTPLUS<br/>
		/// </summary>
		public SlpErrCode DoExportAllBatchPrices()
		{
			// Both tables are fetched up front and handed on; the plus table supplies the child
			// rows read for each PRINTWAITLIST row.
			SlpDbTable tablePriceChanges = m_SlpClient.GetTable(SlpDataTableId.PRINTWAITLIST); //#define SLP_PRINTWAITLIST_TABLE 110
			SlpDbTable tablePriceChangePlus = m_SlpClient.GetTable(SlpDataTableId.PRINTWAITLISTPLUS); //#define SLP_PRINTWAITLISTPLUS_TABLE 509
			DataTable ExpBatchRows;
			ArrayList expBatchRowsList = new ArrayList();

			// All PRINTWAITLIST rows are exported unfiltered; collecting them into a list lets
			// this share DoExportBatchPriceChange with callers that pass a filtered list.
			tablePriceChanges.Get(out ExpBatchRows);
			foreach (DataRow expBatchRow in ExpBatchRows.Rows)
			{
				expBatchRowsList.Add(expBatchRow); 
			}
			
			// The result, including any error code, comes from DoExportBatchPriceChange.
			return DoExportBatchPriceChange(expBatchRowsList, tablePriceChanges, tablePriceChangePlus);
		}

		/// <summary>
		/// DoExportBatchPriceChangeWithFilter: Export selected data with filter.<br/>
		/// </summary>
		/// <param name="aExpBatchRows">
		/// SlpDataTableId.PRINTWAITLIST filtered rows which will be exported.
		/// </param>
		/// <param name="tablePriceChanges">SlpDataTableId.PRINTWAITLIST</param>
		/// <param name="tablePriceChangePlus">SlpDataTableId.PRINTWAITLISTPLUS</param>
		public SlpErrCode DoExportBatchPriceChange(ArrayList aExpBatchRows, SlpDbTable tablePriceChanges, SlpDbTable tablePriceChangePlus)
		{
			SlpErrCode	nErrCode = SlpErrCode.OK;
			FileStream	streamOutFile = null;
			StreamWriter streamWriter = null;
			string sDelim = ",";
			
			try
			{
				// This export always uses a comma, whatever m_TextFormat says, so its byte and
				// text fields are always quoted.
				sDelim = ",";
				// Log
				string sLogStr;
				sLogStr = ResourceManage.GetString("LogTextExport");
				sLogStr = string.Format(sLogStr, 
                        m_SlpClient.m_sUserName, 
                        SlpUtils.GetSlpDataTableName((SlpDataTableId)m_ExportSettings.m_nExportData),  
                        m_ExportSettings.m_sFilePath);
				SlpClient.m_EventLog.LogMessage(sLogStr);
				m_SlpClient.WriteServerLog(sLogStr); 
				// Log

				streamOutFile  = new FileStream(m_ExportSettings.m_sFilePath, FileMode.Create, FileAccess.Write, FileShare.None);
				// Encoding choice, first match wins: UTF-8 or Unicode when the export/import
				// setting asks for it, UTF-8 for one customer code when m_nExportData is 1,
				// otherwise the encoding tied to the configured country version. DoExport has a
				// matching chain.
				Encoding fileEncoding = null;
				if(SlpUtils.IsExportImportByUTF8())
					fileEncoding = Encoding.UTF8;
				else if (SlpUtils.IsExportImportByUniCode())
					fileEncoding = Encoding.Unicode;
				else if (SlpApp.theApp.theSetup.m_GeneralSettings.m_sCustomerCode == "THDNQ" && m_ExportSettings.m_nExportData == 1)
					fileEncoding = Encoding.UTF8;
				else
					fileEncoding = SlpDescTextUtils.GetEncoding(SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion);
				// Log
				sLogStr = string.Format("  Write file encoding Info: [CodePage] = {0}, [WebName] = {1}, [EncodingName] = {2}", 
					fileEncoding.CodePage, 
					fileEncoding.WebName,
					fileEncoding.EncodingName); 
				SlpClient.m_EventLog.LogMessage(sLogStr);
				m_SlpClient.WriteServerLog(sLogStr); 
				// Log	
				streamWriter = new StreamWriter(streamOutFile, fileEncoding);
				ArrayList aDbFieldList01 = new ArrayList();
				// The combined list holds ImportField entries that carry both their source table
				// and column index; entries with a negative column index are left out of both the
				// title line and the data lines.
				TextImport.InitBatchPriceChangeFields(tablePriceChanges, tablePriceChangePlus, ref aDbFieldList01);
				DataTable childRows;
				object val;
				string sLeftEscape, sRightEscape;
				
				// Output Column Titles line
				// We will output the column titles in both cases, for user to know the
				// column names where the data come from.
				bool bFirst = true;
				// The title line is always written here; m_bColumnTitles is not consulted.
				foreach (ImportField importField in aDbFieldList01)
				{
					if (importField.m_DbField.m_nColumnIdx >= 0)
					{
						if (bFirst)
							streamWriter.Write(importField.m_DbField.m_sName);
						else
							streamWriter.Write(sDelim + importField.m_DbField.m_sName);
						bFirst = false;
					}
				}
				streamWriter.WriteLine("");

				// Each parent row is joined to its child rows by record number, and one output
				// line is written per child row; a parent with no children, or whose child lookup
				// fails, produces no line.
				foreach (DataRow dRow in aExpBatchRows)
				{
					long recordNo = tablePriceChanges.GetRecordNo(dRow);
					// nErrCode is overwritten for each parent row, so unless an exception occurs
					// the method returns the code of the last lookup.
					nErrCode = tablePriceChangePlus.GetChildRows(recordNo, out childRows);
					if (nErrCode == SlpErrCode.OK && childRows != null)
					{
						foreach (DataRow dChileRow in childRows.Rows)
						{
							bFirst = true;
							foreach (ImportField importField in aDbFieldList01)
							{
								if (importField.m_DbField.m_nColumnIdx >= 0)
								{
									if (bFirst) sLeftEscape = "";
									else sLeftEscape = sDelim;
									sRightEscape = "";
									if (sDelim == ",")
									{
										if (importField.m_DbField.m_nType == dbType.dbByte
											|| importField.m_DbField.m_nType == dbType.dbText)
										{
											sLeftEscape = sLeftEscape + "\"";
											sRightEscape = sRightEscape + "\"";
										}
									}
									// Fields owned by the PRINTWAITLIST table take the parent
									// row's value, which therefore repeats on every child line;
									// all other fields come from the child row.
									if (importField.m_Table == tablePriceChanges)
										val = dRow.ItemArray[importField.m_DbField.m_nColumnIdx];
									else
										val = dChileRow.ItemArray[importField.m_DbField.m_nColumnIdx];
									// val.ToString() writes a DBNull value as an empty cell.
									streamWriter.Write(sLeftEscape + val.ToString() + sRightEscape);
									bFirst = false;	
								}
							}
							streamWriter.WriteLine("");		  
						}
					}
				}
			}
			catch (Exception e)
			{
				nErrCode = SlpErrCode.InternalSoftError;
				SlpClient.m_EventLog.LogException(e);
			}
			finally
			{
				// Closing the writer flushes its buffered text before the stream is closed. Both
				// closes run on success and on failure, so a failed export can leave a partly
				// written file.
				if (streamWriter != null) 
					streamWriter.Close();
				if (streamOutFile != null)
					streamOutFile.Close();
			}
			return nErrCode;
		}
		#endregion //#region DoExportAllBatchPrices

		private SlpErrCode DoExportSeAsia(ExportProgressShow progress)
		{
			SlpErrCode nErrCode = SlpErrCode.OK;
			// Hands PriceChanges, PLU and both message tables to ExportSeAsia; any other table id
			// returns OK without writing a file.
			ExportSeAsia expSeAsia = new ExportSeAsia(m_SlpClient, m_ExportSettings);
			if (m_ExportSettings.m_nExportData == (int)SlpDataTableId.PriceChanges)
			{
				nErrCode = expSeAsia.DoExportPriceChange(progress);
			}
			else if (m_ExportSettings.m_nExportData == (int)SlpDataTableId.PLU)
			{
				nErrCode = expSeAsia.DoExportPLU(progress);
			}
			else if (m_ExportSettings.m_nExportData == (int)SlpDataTableId.SCMMESSAGETYPE1 
				|| m_ExportSettings.m_nExportData == (int)SlpDataTableId.SCMMESSAGETYPE2)
			{
				nErrCode = expSeAsia.DoExportMessage(progress);
			}
			return nErrCode;
		}

		/// <summary>
		/// Export selected data.
		/// m_ExportSettings.m_nExportData: type of data to be exported.
		/// m_ExportSettings.m_sFilePath: file store all exported data.
		/// m_ExportSettings.m_TextFormat: delimited type [|, ,, \t]
		/// m_ExportSettings.m_bPriceZone:
		/// m_ExportSettings.m_nPriceZone : '0', all zone is exported.
		///                                '>0', only one zone.
		/// m_ExportSettings.m_bColumnTitles: whether column title is exported.
		/// m_ExportSettings.IsLineByLine: The format of DescriptionText. 
		///                                When is false, descriptiontext is written to a column.
		/// <br/>
		/// Form, Cut, Wrap, Size Line byLine: looked up from PLU table <br/>
		/// Export Message <br/>
		/// </summary>
		/// <param name="progress">whether a progress bar is shown when exporting.</param>
		public SlpErrCode DoExport(ExportProgressShow progress)
		{
			SlpErrCode nErrCode = SlpErrCode.OK;;
			FileStream streamOutFile = null;
			StreamWriter streamWriter = null;
			string sDelim = ",";

			// These two cases return before the delimiter switch and outside the try, so no
			// failure mail is sent from this method for them.
			if (m_ExportSettings.m_nExportData == (int)SlpDataTableId.PRINTWAITLIST)
			{
				return DoExportAllBatchPrices();
			}
			else if(m_ExportSettings.m_TextFormat == TextFormat.SeAsia)
			{
				return DoExportSeAsia(progress);
			}

			try
			{  
				string sLeftEscape, sRightEscape;
				object val;

				// An unknown m_TextFormat throws inside the try, so the caller gets
				// InternalSoftError and a notification mail is sent instead of the exception
				// propagating.
				switch (m_ExportSettings.m_TextFormat)
				{
					case TextFormat.comma:
						sDelim = ",";
						break;
					case TextFormat.tab:
						sDelim = "\t";
						break;
					case TextFormat.VertLine:
						sDelim = "|";
						break;
					default:
						throw new Exception(string.Format("Invalid text format: {0}", (int)m_ExportSettings.m_TextFormat));
				}				 

				DataTable dataTable = null;
				ArrayList fieldList = null;
				SlpDbTable slpTable = null;
				ArrayList aDbFieldListPriceMaster = null;
				string tmpstring = "";

				// Log
				string sLogStr;
				sLogStr = ResourceManage.GetString("LogTextExport");

				// Handled ids: below 500, the Net4PresetDefLayout id, and production ids strictly
				// between 1000 and nDataTableIdLimit. For any other id dataTable and fieldList
				// stay null and the check after this block throws 'Invalid export data type'.
				if (((int)m_ExportSettings.m_nExportData < 500)
					|| ((int)m_ExportSettings.m_nExportData == (int)SlpDataTableId.Net4PresetDefLayout)
					|| ((1000 < m_ExportSettings.m_nExportData) && (m_ExportSettings.m_nExportData < SlpTableFactory.nDataTableIdLimit)))
				{
					if (1000 < m_ExportSettings.m_nExportData && m_ExportSettings.m_nExportData < SlpTableFactory.nDataTableIdLimit)
					{
						// Production tables are addressed as 1000 plus their SlpProdTableId, so an
						// id of 1005 reads production table 5.
						SlpProdTableId slpProdTableId = (SlpProdTableId) (m_ExportSettings.m_nExportData - 1000);
						m_SlpClient.GetProdDataTable(slpProdTableId, out slpTable, out dataTable);


						sLogStr = string.Format(sLogStr, m_SlpClient.m_sUserName, 
							SlpUtils.GetSlpProdTableName(slpProdTableId), m_ExportSettings.m_sFilePath);
					}
					else if (m_ExportSettings.m_nExportData == (int)SlpDataTableId.Keyboard)
					{
						// The keyboard table is loaded and the log text formatted, but
						// TextExportKbd does the export, and the method returns before the shared
						// log message below is written.
						slpTable = m_SlpClient.GetTable((SlpDataTableId) m_ExportSettings.m_nExportData);
						if (slpTable == null)
						{
							throw new Exception(string.Format("m_SlpClient.GetTable({0}) returned null", (int)m_ExportSettings.m_nExportData));
						}

						slpTable.Get(out dataTable);

						sLogStr = string.Format(sLogStr, 
							m_SlpClient.m_sUserName, 
							SlpUtils.GetSlpDataTableName((SlpDataTableId)m_ExportSettings.m_nExportData),  
							m_ExportSettings.m_sFilePath);

						TextExportKbd textExportKbd = new TextExportKbd(m_SlpClient, m_ExportSettings);
						textExportKbd.m_sDelim = sDelim;

						// For this and every delegated exporter below, OK and TextFormatError both
						// count as success and return OK; any other code becomes an exception, so
						// the catch block logs it and sends the failure mail.
						nErrCode = textExportKbd.DoKbdExport(progress);

						// if nErrCode == SLPERR_OK, means have exported new kdb file out.
						if (nErrCode == SlpErrCode.OK || nErrCode == SlpErrCode.TextFormatError)
							return SlpErrCode.OK;
						else
							throw new Exception(string.Format("Export table {0} is failed.", (int)m_ExportSettings.m_nExportData));
					}
					else if (m_ExportSettings.m_nExportData == (int)SlpDataTableId.Uni7Presets)
					{	
						// V5.1.0 Re-edit
						TextExportUni7Kdb textExportKbdUni7 = new TextExportUni7Kdb(m_SlpClient, m_ExportSettings);
						textExportKbdUni7.m_sDelim = sDelim;

						nErrCode = textExportKbdUni7.DoUni7KbdExport(progress);

						// if nErrCode == SLPERR_OK, means have exported new kdb file out.
						if (nErrCode == SlpErrCode.OK || nErrCode == SlpErrCode.TextFormatError)
							return SlpErrCode.OK;
						else
							throw new Exception(string.Format("Export table {0} is failed.", (int)m_ExportSettings.m_nExportData));
					}
					else if (m_ExportSettings.m_nExportData == (int)SlpDataTableId.KDBUNI2OMPROPERTIESTABLE
						|| m_ExportSettings.m_nExportData == (int)SlpDataTableId.KDBUNI2TOPPROPERTIESTABLE)
					{
						TextExportUni3Kdb textExportKbdUni3 = new TextExportUni3Kdb(m_SlpClient, m_ExportSettings);
						textExportKbdUni3.m_sDelim = sDelim;

						nErrCode = textExportKbdUni3.DoUni3KbdExport(progress);

						if (nErrCode == SlpErrCode.OK || nErrCode == SlpErrCode.TextFormatError)
							return SlpErrCode.OK;
						else
							throw new Exception(string.Format("Export table {0} is failed.", (int)m_ExportSettings.m_nExportData));
					}
					else if (m_ExportSettings.m_nExportData == (int)SlpDataTableId.Net4Presets)
					{	// V5.1.0 table Net4, V5.1b Add
						TextExportNet4Kdb textExportKbdNet4 = new TextExportNet4Kdb(m_SlpClient, m_ExportSettings);
						textExportKbdNet4.m_sDelim = sDelim;

						nErrCode = textExportKbdNet4.DoNet4KbdExport(progress);

						// if nErrCode == SLPERR_OK, means have exported new kdb file out.
						if (nErrCode == SlpErrCode.OK || nErrCode == SlpErrCode.TextFormatError)
							return SlpErrCode.OK;
						else
							throw new Exception(string.Format("Export table {0} is failed.", (int)m_ExportSettings.m_nExportData));
					}
					else if (m_ExportSettings.m_nExportData == (int)SlpDataTableId.Net4PresetDefLayout)
					{	// V5.1.1 Added
						TextExportNet4PresetLayout exAfx = new TextExportNet4PresetLayout(m_SlpClient, m_ExportSettings);
						exAfx.m_sDelim = sDelim;

						nErrCode = exAfx.DoNet4PresetLayoutExport(progress);

						if (nErrCode == SlpErrCode.OK || nErrCode == SlpErrCode.TextFormatError)
							return SlpErrCode.OK;
						else
							throw new Exception(string.Format("Export table {0} is failed.", (int)m_ExportSettings.m_nExportData));
					}
					else if((SlpUtils.IsEUComms() 
						|| (SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion == SlpCountryVersion.Bulgaria))
						&& m_ExportSettings.m_nExportData == (int)SlpDataTableId.Nutrition)
					{	// V5.4.1 Added
						TextExportEuNutrition exportEuNutrition = new TextExportEuNutrition(m_SlpClient, m_ExportSettings);
						exportEuNutrition.m_sDelim = sDelim;

						nErrCode = exportEuNutrition.DoEuNutritionExport(progress);

						if (nErrCode == SlpErrCode.OK || nErrCode == SlpErrCode.TextFormatError)
							return SlpErrCode.OK;
						else
							throw new Exception(string.Format("Export table {0} is failed.", (int)m_ExportSettings.m_nExportData));
					}
					else if (m_ExportSettings.m_nExportData == (int)SlpDataTableId.Scheme)
					{	// V5.1.0 made a new part to export scheme(Form settings), right button make kdb
						TextExportScheme exportScheme = new TextExportScheme(m_SlpClient, m_ExportSettings);
						exportScheme.m_sDelim = sDelim;

						nErrCode = exportScheme.DoSchemeExport(progress);

						if (nErrCode == SlpErrCode.OK || nErrCode == SlpErrCode.TextFormatError)
							return SlpErrCode.OK;
						else
							throw new Exception(string.Format("Export table {0} is failed.", (int)m_ExportSettings.m_nExportData));
					}
					else if (m_ExportSettings.m_nExportData == (int)SlpDataTableId.Traceability)
					{	// V5.2.2 made a new part to export scheme(Traceability), right button make kdb
						TextExportTraceability exportTraceability = new TextExportTraceability(m_SlpClient, m_ExportSettings);
						exportTraceability.m_sDelim = sDelim;

						nErrCode = exportTraceability.DoTraceabilityExport(progress);

						if (nErrCode == SlpErrCode.OK || nErrCode == SlpErrCode.TextFormatError)
							return SlpErrCode.OK;
						else
							throw new Exception(string.Format("Export table {0} is failed.", (int)m_ExportSettings.m_nExportData));
					}
					else if (m_ExportSettings.m_nExportData == (int)SlpDataTableId.CassetteSettings)
					{	// V5.0.2, CassetteSetting(TeraStar)
						TextExportCassetteSetting exportCassSetting = new TextExportCassetteSetting(m_SlpClient, m_ExportSettings);
						exportCassSetting.m_sDelim = sDelim;

						nErrCode = exportCassSetting.DoCassetteSettingExport(progress);

						if (nErrCode == SlpErrCode.OK || nErrCode == SlpErrCode.TextFormatError)
							return SlpErrCode.OK;
						else
							throw new Exception(string.Format("Export table {0} is failed.", (int)m_ExportSettings.m_nExportData));
					}
					else if (m_ExportSettings.m_nExportData == (int)SlpDataTableId.LabelSpecificationSettings)
					{	// V5.1.0, LabelSpecifition(TeraStar)
						TextExportLabelSpecifitionSetting exportLabelSpecSetting = new TextExportLabelSpecifitionSetting(m_SlpClient, m_ExportSettings);
						exportLabelSpecSetting.m_sDelim = sDelim;

						nErrCode = exportLabelSpecSetting.DoLabelSpecifitionSettingExport(progress);

						if (nErrCode == SlpErrCode.OK || nErrCode == SlpErrCode.TextFormatError)
							return SlpErrCode.OK;
						else
							throw new Exception(string.Format("Export table {0} is failed.", (int)m_ExportSettings.m_nExportData));
					}
					else if (m_ExportSettings.m_nExportData == (int)SlpDataTableId.IZGENERICCUSTOMERTABLE)
					{	// V5.8.0, CustomerSetting V1.0
						TextExportCustomer exportCustomer = new TextExportCustomer(m_SlpClient, m_ExportSettings);
						exportCustomer.m_sDelim = sDelim;

						nErrCode = exportCustomer.DoCustomerExport(progress);

						if (nErrCode == SlpErrCode.OK || nErrCode == SlpErrCode.TextFormatError)
							return SlpErrCode.OK;
						else
							throw new Exception(string.Format("Export table {0} is failed.", (int)m_ExportSettings.m_nExportData));
					}
					else if (m_ExportSettings.m_nExportData == (int)SlpDataTableId.ExchangeRate)
					{	// V5.8.2, ExchangeRateSetting
						TextExportExchangeRate exportResultType = new TextExportExchangeRate(m_SlpClient, m_ExportSettings);
						exportResultType.m_sDelim = sDelim;

						nErrCode = exportResultType.DoExchangeRateExport(progress);

						if (nErrCode == SlpErrCode.OK || nErrCode == SlpErrCode.TextFormatError)
							return SlpErrCode.OK;
						else
							throw new Exception(string.Format("Export table {0} is failed.", (int)m_ExportSettings.m_nExportData));
					}
					else
					{
						// Sales transactions come from the separate transaction table, chosen
						// either by the flag or by the SalesTransactionData id.
						if (bIsSalesTranExport || m_ExportSettings.m_nExportData == (int)SlpDataTableId.SalesTransactionData)
						{
							slpTable = m_SlpClient.GetSTranTable(SlpSTranTableId.SalesTransactionData);
						}
						else
						{
							slpTable = m_SlpClient.GetTable((SlpDataTableId) m_ExportSettings.m_nExportData);
						}
	
						if (slpTable == null)
						{
							throw new Exception(string.Format("m_SlpClient.GetTable({0}) returned null", (int)m_ExportSettings.m_nExportData));
						}
						if (bIsSalesTranExport)
						{
							slpTable.slpDbServer = m_SlpClient.m_DbServer;
							slpTable.SessionId = m_SlpClient.m_nSessionId;
							slpTable.GetSTran(out dataTable);
							
							foreach (SlpDbField entry in slpTable.m_aFields)
							{
								if (entry != null)
								{
									// Column positions are looked up by name in the returned
									// DataTable; a field whose name is missing gets -1 and is then
									// skipped by the title and body loops.
									entry.m_nColumnIdx = dataTable.Columns.IndexOf(entry.m_sName);
								}
							}

							// Build DataTable depending on SalesTran_2
							DataTable OutputDataTable = new DataTable();
							// Copy followed by clearing the rows keeps the schema, including the
							// primary key that Rows.Contains and Rows.Find need.
							OutputDataTable = dataTable.Copy();
							OutputDataTable.Rows.Clear();
						
							// Each aKeyArray entry is matched against the primary key; keys with
							// no matching row are skipped, so only the listed transactions are
							// exported.
							foreach(object[] tmpobject in aKeyArray)
							{
								if (dataTable.Rows.Contains(tmpobject))
								{
									DataRow tmpRow = OutputDataTable.NewRow();
									tmpRow = dataTable.Rows.Find(tmpobject);
									OutputDataTable.ImportRow(tmpRow);
								}
							}
							dataTable = new DataTable();
							dataTable = OutputDataTable.Copy();
						}
					
						else if (m_ExportSettings.m_nExportData == (int)SlpDataTableId.SalesTransactionData)
						{
							slpTable.slpDbServer = m_SlpClient.m_DbServer;
							slpTable.SessionId = m_SlpClient.m_nSessionId;
							slpTable.GetSTran(out dataTable);
							foreach (SlpDbField entry in slpTable.m_aFields)
							{
								if (entry != null)
								{
									entry.m_nColumnIdx = dataTable.Columns.IndexOf(entry.m_sName);
								}
							}
						}
						// Triple Station Issue
						else if (m_ExportSettings.m_nExportData == (int)SlpDataTableId.IzBlend)
						{
							// The blend export merges the blend table with its automatic blend
							// data into one flat table, which is then written like any other
							// table.
							SlpDbTable blendTable = slpTable;
							SlpDbTable blendAuTable = m_SlpClient.GetTable(SlpDataTableId.IzBlendData);
							if (blendAuTable == null)
							{
								throw new Exception(string.Format("m_SlpClient.GetTable({0}) returned null", SlpDataTableId.IzBlendData));		
							}

							DataTable dataBlendTable;
							blendTable.Get(out dataBlendTable);
							DataTable dataBlendAuTable;
							blendAuTable.Get(out dataBlendAuTable);

							// make the new DataTable
							slpTable = new SlpApp.IzTableBlend();
							// The merged field list copies the blend fields, then appends each
							// automatic field except the id-0 key, shifting its id by
							// blendTable.FieldCnt and putting its column at the next free
							// position. Example: with FieldCnt 6 and six blend fields, automatic
							// field id 3 becomes id 9 at column 6.
							slpTable.m_aFields = new ArrayList(blendTable.m_aFields); // copy all the blend fields
							int nFieldsBelendTable = slpTable.m_aFields.Count;
							foreach (SlpDbField field in blendAuTable.m_aFields)
							{ // add all of the automatic blend fields
								if (field.m_nFieldId != 0) // 0 == filename field
								{
									SlpDbField newField = new SlpDbField(field.m_sName, field.m_nType, 
										field.m_nFieldId + blendTable.FieldCnt, field.m_nSize);
									newField.m_nColumnIdx = slpTable.m_aFields.Count;
									slpTable.m_aFields.Add(newField);
								}
							}

							// The column layout mirrors the field list: blend columns first, then
							// automatic columns without the key column. Values are placed by field
							// column index, so the automatic table's non-key columns must be in
							// the same order as its non-key fields.
							dataTable = new DataTable("IzBlendAll");
							foreach (DataColumn column in dataBlendTable.Columns) // make a structure with the blend table
							{
								DataColumn cp = new DataColumn(column.ColumnName, column.DataType, column.Expression, column.ColumnMapping);
								dataTable.Columns.Add(cp);
							}
							// Field 0 of the automatic table names the column that holds the
							// owning blend record number; it is used both to drop that column and
							// to build the row filter.
							string BlendAuFileKeyFieldName = blendAuTable.GetField(0).m_sName;
							foreach (DataColumn column in dataBlendAuTable.Columns) // add the blend automatic table structure 
							{
								if (!column.ColumnName.Equals(BlendAuFileKeyFieldName))
								{
									DataColumn cp = new DataColumn(column.ColumnName, column.DataType, column.Expression, column.ColumnMapping);
									dataTable.Columns.Add(cp);
								}
							}
							dataTable.Clear();

							// A blend row with no automatic rows yields one output row with the
							// automatic columns left empty; otherwise it yields one row per
							// automatic row, each starting from a copy of the blend values.
							foreach (DataRow blendMRow in dataBlendTable.Rows) // create 1..n rows from each blend manual row
							{				
								DataRow allRow = dataTable.NewRow();
								
								foreach (SlpDbField field in slpTable.m_aFields)
								{
									if (field.m_nColumnIdx >= 0 && field.m_nColumnIdx < nFieldsBelendTable)
									{
										allRow[field.m_nColumnIdx] = blendMRow[field.m_nColumnIdx];
									}
								}
								
								// The filter compares the key column with the blend row's record
								// number, giving text like 'KeyName = 17' with the number
								// unquoted.
								string sFilter = string.Format("{0} = {1}", BlendAuFileKeyFieldName,
									blendTable.GetRecordNo(blendMRow));
								DataRow[] blendAuRowList = dataBlendAuTable.Select(sFilter);
								if (blendAuRowList.Length == 0)
								{
									dataTable.Rows.Add(allRow);
								}
								else
								{
									foreach (DataRow blendAuRow in blendAuRowList)
									{
										DataRow allAuRow = dataTable.NewRow();
										// CopyRowValues returning false aborts the whole export
										// with 'Invalid export data type'.
										if (!slpTable.CopyRowValues(allAuRow, allRow))
										{
											throw new Exception(string.Format("Invalid export data type: {0}", (int)m_ExportSettings.m_nExportData));
										}
										
										foreach (SlpDbField field in slpTable.m_aFields)
										{
											if (field.m_nColumnIdx >= nFieldsBelendTable
												&& dataTable.Columns.Count > field.m_nColumnIdx)
											{
												// Subtracting blendTable.FieldCnt undoes the shift
												// made when the field was added (9 - 6 = 3 in the
												// example above) and locates the source column in
												// the automatic row.
												int BlendAuColumnIdx = blendAuTable.GetFieldColumnIdx(
													field.m_nFieldId - blendTable.FieldCnt);
												allAuRow[field.m_nColumnIdx] = blendAuRow[BlendAuColumnIdx];
											}
										}
										dataTable.Rows.Add(allAuRow);
									}
								}
							} // foreach
						} // IZBLENDPROPERTIESTABLE
						else if (m_ExportSettings.m_nExportData == (int)SlpDataTableId.IzInstruction)
						{
							// The instruction export flattens three tables: each S row, its N
							// rows, and for each N row its PN rows, as named by the variables
							// here.
							SlpDbTable instructionSTable = slpTable;
							SlpDbTable instructionNTable = m_SlpClient.GetTable(SlpDataTableId.IZPLUNUTRITMANPROPERTIESTABLE);
							if (instructionNTable == null)
							{
								throw new Exception(string.Format("m_SlpClient.GetTable({0}) returned null", SlpDataTableId.IZPLUNUTRITMANPROPERTIESTABLE));		
							}
							SlpDbTable instructionPNTable = m_SlpClient.GetTable(SlpDataTableId.IZPLUNUTRITMANLINESPROPERTIESTABLE);
							if (instructionPNTable == null)
							{
								throw new Exception(string.Format("m_SlpClient.GetTable({0}) returned null", SlpDataTableId.IZPLUNUTRITMANLINESPROPERTIESTABLE));		
							}

							DataTable dataInstructionSTable;
							instructionSTable.Get(out dataInstructionSTable);
							DataTable dataInstructionNTabel;
							instructionNTable.Get(out dataInstructionNTabel);
							DataTable dataInstructionPNTable;
							instructionPNTable.Get(out dataInstructionPNTable);

							// make the new DataTable
							slpTable = new SlpApp.IzTableInstruction();
							// Field ids are shifted into separate ranges: N fields by the S
							// FieldCnt, and PN fields by the S and N FieldCnt together. With S
							// FieldCnt 5 and N FieldCnt 4, PN field 2 becomes 11 and is mapped
							// back by subtracting 9.
							slpTable.m_aFields = new ArrayList(instructionSTable.m_aFields); // copy all the Instruction fields
							int nFieldsSIntructionTable = slpTable.m_aFields.Count;
							foreach (SlpDbField field in instructionNTable.m_aFields)
							{ // add IZPLUNUTRITMANPROPERTIESTABLE fields
								if (field.m_nFieldId != 0) // 0 == filename field
								{
									SlpDbField newField = new SlpDbField(field.m_sName, field.m_nType, 
										field.m_nFieldId + instructionSTable.FieldCnt, field.m_nSize);
									newField.m_nColumnIdx = slpTable.m_aFields.Count;
									slpTable.m_aFields.Add(newField);
								}
							}
							// nFieldsPNIntructionTable marks where the PN block starts. PN fields
							// 0 and 1 hold the parent record and line numbers used in the filter
							// below, so, like the N key, they are not exported.
							int nFieldsPNIntructionTable = slpTable.m_aFields.Count;
							foreach (SlpDbField field in instructionPNTable.m_aFields)
							{ // add IZPLUNUTRITMANLINESPROPERTIESTABLE fields
								if (field.m_nFieldId != 0 && field.m_nFieldId != 1)
								{	// not keys
									SlpDbField newField = new SlpDbField(field.m_sName, field.m_nType, 
										field.m_nFieldId + instructionSTable.FieldCnt + instructionNTable.FieldCnt, field.m_nSize);
									newField.m_nColumnIdx = slpTable.m_aFields.Count;
									slpTable.m_aFields.Add(newField);
								}
							}
							
							// Columns are laid out in the same three blocks, and the same order,
							// as the merged field list.
							dataTable = new DataTable("IzInstructionAll");
							foreach (DataColumn column in dataInstructionSTable.Columns) // make a structure with the Instruction table
							{
								DataColumn cp = new DataColumn(column.ColumnName, column.DataType, column.Expression, column.ColumnMapping);
								dataTable.Columns.Add(cp);
							}
							string instructionNStableFileKeyFieldName = instructionNTable.GetField(0).m_sName;
							foreach (DataColumn column in dataInstructionNTabel.Columns) // add the IZPLUNUTRITMANPROPERTIESTABLE structure 
							{
								if (!column.ColumnName.Equals(instructionNStableFileKeyFieldName))
								{
									DataColumn cp = new DataColumn(column.ColumnName, column.DataType, column.Expression, column.ColumnMapping);
									dataTable.Columns.Add(cp);
								}
							}
							string instructionPNTableFileKeyFieldName = instructionPNTable.GetField(0).m_sName;
							string instructionPNTableFileKeyLineNoFieldName = instructionPNTable.GetField(1).m_sName;
							foreach (DataColumn column in dataInstructionPNTable.Columns) // add the IZPLUNUTRITMANLINESPROPERTIESTABLE structure 
							{
								if (!column.ColumnName.Equals(instructionPNTableFileKeyFieldName)
									&& !column.ColumnName.Equals(instructionPNTableFileKeyLineNoFieldName))
								{
									DataColumn cp = new DataColumn(column.ColumnName, column.DataType, column.Expression, column.ColumnMapping);
									dataTable.Columns.Add(cp);
								}
							}
							dataTable.Clear();

							// Expansion per S row: with no N rows, one row with only S values;
							// otherwise each N row gives one row when it has no PN rows, or one
							// row per PN row, each copying the values collected so far.
							foreach (DataRow rowS in dataInstructionSTable.Rows) // create 1..n rows from each Instruction row
							{				
								DataRow allRow = dataTable.NewRow();
								
								foreach (SlpDbField field in slpTable.m_aFields)
								{
									if (field.m_nColumnIdx >= 0 && field.m_nColumnIdx < nFieldsSIntructionTable)
									{
										allRow[field.m_nColumnIdx] = rowS[field.m_nColumnIdx];
									}
								}
								
								// N rows belong to the S row whose record number appears in the N
								// key column.
								string sFilter = string.Format("{0} = {1}", instructionNStableFileKeyFieldName,
									instructionSTable.GetRecordNo(rowS));
								DataRow[] instructionNrowList = dataInstructionNTabel.Select(sFilter);
								if (instructionNrowList.Length == 0)
								{
									dataTable.Rows.Add(allRow);
								}
								else
								{
									foreach (DataRow rowN in instructionNrowList)
									{
										DataRow allNRow = dataTable.NewRow();
										if (!slpTable.CopyRowValues(allNRow, allRow))
										{
											throw new Exception(string.Format("Invalid export data type: {0}", (int)m_ExportSettings.m_nExportData));
										}
										
										foreach (SlpDbField field in slpTable.m_aFields)
										{
											if (field.m_nColumnIdx >= nFieldsSIntructionTable
												&& field.m_nColumnIdx < nFieldsPNIntructionTable
												&& dataTable.Columns.Count > field.m_nColumnIdx)
											{
												int instructionNColumnIdx = instructionNTable.GetFieldColumnIdx(
													field.m_nFieldId - instructionSTable.FieldCnt);
												allNRow[field.m_nColumnIdx] = rowN[instructionNColumnIdx];
											}
										}
										
										// extract all the lines
										long parentRecordNo;
										long parentLineNo;
										// GetRecordNo with a line number returns the N row's
										// record and line numbers, which together select its PN
										// rows, e.g. '(K = 12) and (L = 3)'.
										parentRecordNo = instructionNTable.GetRecordNo(rowN, out parentLineNo);
										string sFilterN = string.Format("({0} = {1}) and ({2} = {3})",
											instructionPNTableFileKeyFieldName, parentRecordNo,
											instructionPNTableFileKeyLineNoFieldName, parentLineNo);
										DataRow[] instructionPNrowList = dataInstructionPNTable.Select(sFilterN);
										if (instructionPNrowList.Length == 0)
										{
											dataTable.Rows.Add(allNRow);
										}
										else
										{
											foreach (DataRow rowPN in instructionPNrowList)
											{
												DataRow allPNRow = dataTable.NewRow();
												if (!slpTable.CopyRowValues(allPNRow, allNRow))
												{
													throw new Exception(string.Format("Invalid export data type: {0}", (int)m_ExportSettings.m_nExportData));
												}
										
												foreach (SlpDbField field in slpTable.m_aFields)
												{
													if (field.m_nColumnIdx >= nFieldsPNIntructionTable
														&& dataTable.Columns.Count > field.m_nColumnIdx)
													{
														// PN values are read from their own table, with the
														// field id mapped back by subtracting both FieldCnt
														// offsets.
														int instructionNColumnIdx = instructionPNTable.GetFieldColumnIdx(
															field.m_nFieldId - (instructionSTable.FieldCnt + instructionNTable.FieldCnt));
														allPNRow[field.m_nColumnIdx] = rowPN[instructionNColumnIdx];
													}
												}
												dataTable.Rows.Add(allPNRow);
											}
										}
									} // foreach N
								}
							} // foreach
						} // IZINSTRUCTIONPROPERTIESTABLE
						// < Triple Station Issue
						else
						{
							// Every other table is read whole, with its own field list.
							slpTable.Get(out dataTable);
						}
					
						sLogStr = string.Format(sLogStr, m_SlpClient.m_sUserName, 
							SlpUtils.GetSlpDataTableName((SlpDataTableId)m_ExportSettings.m_nExportData),  
							m_ExportSettings.m_sFilePath);
					}
					// Only the shared-table path reaches this point; each delegating branch above
					// has already returned or thrown.
					SlpClient.m_EventLog.LogMessage(sLogStr);
					m_SlpClient.WriteServerLog(sLogStr); // Log

					// With an explicit field id list, the columns follow its order and ids missing
					// from the table are dropped; the export-master-id column of the generic
					// output table is never written.
					if (m_ExportSettings.m_aFieldIds != null)
					{
						fieldList = new ArrayList();
						foreach (int fieldId in (ArrayList)m_ExportSettings.m_aFieldIds)
						{
							int i;
							int nNumFieldInTable = slpTable.m_aFields.Count;
							bool bFound = false;
							SlpDbField dbField = null;
							for (i=0; !bFound && i<nNumFieldInTable; i++)
							{
								dbField = (SlpDbField)slpTable.m_aFields[i];
								bFound = dbField.m_nFieldId == fieldId;
							}
							// V5.6.0 IZGradeExport
							if(slpTable.m_nTableIdx == (int)SlpDataTableId.GENERICOUTPUTTABLE  
								&& dbField.m_nFieldId == (int)GenericOutputFields.EXPORTMASTERIDASCOLUMN)
							{
								// no include ExportMasterIDAsColumn in csv
							}
							else
							{
								if (bFound)	fieldList.Add(dbField);
							}
						}

						ArrayList aDbFieldListPriceMasterPropertyNames = new ArrayList();
						string sLeftHeaders = "";
						string sRightHeaders = "";
						string sPropHeader = "";
						string sPriceMasterPropertyName = "";
						// Price master columns come only from requested PLU setup fields that are
						// in the price master, never the PLU number. Each field adds one header to
						// each of four groups, suffixed _2 to _5, matching the four tables
						// PriceMasterDataTableSet writes in that order.
						if (SlpUtils.EnabledPriceMaster())
						{
							aDbFieldListPriceMaster = new ArrayList();

							foreach (int fieldId in (ArrayList)m_ExportSettings.m_aFieldIds)
							{
								for (int i = 0; i < ((ArrayList)SlpClient.m_Setup.m_aPluFields.m_aFields).Count; i++)
								{
									SlpField dbField = (SlpField)((ArrayList)SlpClient.m_Setup.m_aPluFields.m_aFields)[i];
									if (dbField.m_nId == fieldId)
									{
										if (!dbField.IsInPriceMaster() || dbField.m_nId == (int)SlpApp.PLU_FIELDS.PLUNO)
										{
											// A field that is outside the price master, or is the
											// PLU number, ends the search for this id without
											// adding anything.
											break;
										}

										aDbFieldListPriceMasterPropertyNames.Add(dbField.m_sDbName);
										if (sLeftHeaders == "")
										{
											sLeftHeaders = dbField.m_sDbName + "_" + 2;
										}
										else
										{
											// These header lists are joined with the delimiter
											// the export uses.
											sLeftHeaders = sLeftHeaders + sDelim + dbField.m_sDbName + "_" + 2;
										}
										if (sRightHeaders == "")
										{
											sRightHeaders = dbField.m_sDbName + "_" + 3;
										}
										else
										{
											sRightHeaders = sRightHeaders + sDelim + dbField.m_sDbName + "_" + 3;
										}
										if (sPropHeader == "")
										{
											sPropHeader = dbField.m_sDbName + "_" + 4;
										}
										else
										{
											sPropHeader = sPropHeader + sDelim + dbField.m_sDbName + "_" + 4;
										}
										if (sPriceMasterPropertyName == "")
										{
											sPriceMasterPropertyName = dbField.m_sDbName + "_" + 5;
										}
										else
										{
											sPriceMasterPropertyName = sPriceMasterPropertyName + sDelim + dbField.m_sDbName + "_" + 5;
										}
 
										aDbFieldListPriceMaster.Add(dbField);
										break;
									}
								}
							}

							// The four groups are joined with the export delimiter. Example with
							// Price and Tare and a comma:
							// Price_2,Tare_2,Price_3,Tare_3,Price_4,Tare_4,Price_5,Tare_5.
							tmpstring = sLeftHeaders + sDelim + sRightHeaders + sDelim + sPropHeader + sDelim + sPriceMasterPropertyName;
						}

					}
					else
					{
						// Without a field id list all table fields are exported as a new list, so
						// later insertion and reordering leave slpTable.m_aFields in its order;
						// the DEALAU table omits its key-number field.
						if (slpTable.m_nTableIdx != ((int)SlpDataTableId.DEALAUPROPERTIESTABLE))
						{
							fieldList = new ArrayList(slpTable.m_aFields);
						}
						else
						{
							// V5.1 Hide Key NO: PLU & Key No is PK
							fieldList = new ArrayList();
							foreach (SlpDbField entry in slpTable.m_aFields)
							{
								if (entry.m_nFieldId != PLUKeyNoFields.KEYNO)
								{
									fieldList.Add(entry);
								}
							}
						}
					}

					// In line-by-line mode the first text field, except in the SENDAD table, is
					// moved to the end, so its expanded Font/FontType/Line columns follow all
					// others. Example: [PLU, Desc, Price] becomes [PLU, Price, Desc].
					if (m_ExportSettings.IsLineByLine)
					{	// Only if export PLU data, DescriptionText will output as Line by Line
						SlpDbField OldDbField = null;
						for (int i=0; i< fieldList.Count; i++)
						{
							SlpDbField DbField = (SlpDbField)fieldList[i];
							// V5.2R4 No SeAsia LineByLine description text (DescTextLBLS)
							if (DbField.m_nType == dbType.dbText && slpTable.m_nTableIdx != (int)SlpDataTableId.SENDADPROPERTIESTABLE)
							{
								OldDbField = DbField;
								break;
							}
						}
						if (OldDbField != null) // Adjust ("Description" Order in FieldList)
						{
							fieldList.Remove(OldDbField);
							fieldList.Add(OldDbField);  
						}
					}
				}

				// Table ids outside the handled ranges, or a read that leaves dataTable null, end
				// here before any file is created.
				if (nErrCode != SlpErrCode.OK
					|| dataTable == null || fieldList == null)
				{
					throw new Exception(string.Format("Invalid export data type: {0}", (int)m_ExportSettings.m_nExportData));
				}

				// Open File
				streamOutFile  = new FileStream(m_ExportSettings.m_sFilePath, FileMode.Create, FileAccess.Write, FileShare.None);
				// Same encoding chain as DoExportBatchPriceChange, except that the
				// customer-specific UTF-8 case tests for the PLU table id.
				Encoding fileEncoding = null;
				if(SlpUtils.IsExportImportByUTF8())
					fileEncoding = Encoding.UTF8;
				else if (SlpUtils.IsExportImportByUniCode())
					fileEncoding = Encoding.Unicode;
				else if (SlpApp.theApp.theSetup.m_GeneralSettings.m_sCustomerCode == "THDNQ" 
					&& m_ExportSettings.m_nExportData == (int)SlpDataTableId.PLU)
					fileEncoding = Encoding.UTF8;
				else
					fileEncoding = SlpDescTextUtils.GetEncoding(SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion); // Addition for Vietnam, Poland, China
				// Log
				sLogStr = string.Format("  Write file encoding Info: [CodePage] = {0}, [WebName] = {1}, [EncodingName] = {2}", 
					fileEncoding.CodePage, 
					fileEncoding.WebName,
					fileEncoding.EncodingName); 
				SlpClient.m_EventLog.LogMessage(sLogStr);
				m_SlpClient.WriteServerLog(sLogStr); // Log	
				streamWriter = new StreamWriter(streamOutFile, fileEncoding);

				// Choosing a single zone switches zone mode on in the shared settings object.
				if(m_ExportSettings.m_nPriceZone > 0)
				{	
					m_ExportSettings.m_bPriceZone = true;
				}
				// Only PLU exports get a zone column, and InsertZoneField adds it only when
				// m_nPriceZone is 0.
				if (m_ExportSettings.m_bPriceZone && m_ExportSettings.m_nExportData == (int)SlpDataTableId.PLU)
				{	
					InsertZoneField(ref fieldList);
				}
				
				// The title line appears only when m_bColumnTitles is set; a field with a negative
				// column index gets no title, matching the body.
				if (m_ExportSettings.m_bColumnTitles && fieldList != null)
				{	
					
					bool bFirst = true;
					foreach (SlpDbField entry in fieldList)
					{
						if (entry.m_nColumnIdx >= 0)
						{
							// For this transaction export ReadDate is renamed Day on the field
							// object itself, so the TimeHour check below also matches it.
							if (SlpUtils.IsQuaraLia 
								&& m_ExportSettings.m_nExportData == (int) (1000 + SlpProdTableId.TransactionProd)
								&& entry.m_sName == "ReadDate")
								entry.m_sName = "Day";
							
							// The line-by-line text field expands into its grouped titles; in
							// price-master mode the price master headers are written first, each
							// group run led by a delimiter.
							if (entry.m_nType == dbType.dbText && m_ExportSettings.IsLineByLine
								&& slpTable.m_nTableIdx != (int)SlpDataTableId.SENDADPROPERTIESTABLE) // DescTextLBLS
							{
								// V5.2R4 No SeAsia lbl description text (DescTextLBLS)
								if (SlpUtils.EnabledPriceMaster() && aDbFieldListPriceMaster != null)
								{
									streamWriter.Write(sDelim + tmpstring); 
								}
								OutputLineByLineTitles(bFirst, sDelim, streamWriter);
							}
							else if (bFirst)
								streamWriter.Write(entry.m_sName);
							else
								streamWriter.Write(sDelim + entry.m_sName);
							bFirst = false;
						}
						// Add TimeHour column for the sales transaction export
						if (SlpUtils.IsQuaraLia 
							&& m_ExportSettings.m_nExportData == (int) (1000 + SlpProdTableId.TransactionProd)
							&& entry.m_sName == "Day")
						{
							// TimeHour follows Day because the body splits each date value into a
							// date cell and an hour-range cell.
							streamWriter.Write(sDelim + "TimeHour");
						}
					}	// foreach
					// Outside line-by-line mode, for export id 1, the price master headers close
					// the title line, matching the values appended after each body line's fields.
					if (m_ExportSettings.m_nExportData == 1 && SlpUtils.EnabledPriceMaster() && !m_ExportSettings.IsLineByLine
						&& aDbFieldListPriceMaster != null)
					{ 
						streamWriter.Write(sDelim + tmpstring);
						streamWriter.WriteLine("");
					}
					else 
					{
						streamWriter.WriteLine("");
					}
				}

				// V5.1 Copy to array to sort
				ArrayList aux = new ArrayList();
				// Rows are copied into a list so they can be sorted. The IzTransaction production
				// table has its own comparer, blend and instruction sort on their merged key
				// columns, traceability on columns 0 and 1, and every other table uses the default
				// comparer.
				foreach (DataRow row in dataTable.Rows)
				{
					aux.Add(row);
				}
				if (1000 < m_ExportSettings.m_nExportData && m_ExportSettings.m_nExportData == 1000 + (int)SlpProdTableId.IzTransaction)
				{
					aux.Sort(new DataIzTranRowComparer());
				}
				else if (m_ExportSettings.m_nExportData == (int)SlpDataTableId.IzBlend)
				{
					aux.Sort(new DataRowComparerEx(GetKeyIndexsIzBlend(slpTable)));
				}
				else if (m_ExportSettings.m_nExportData == (int)SlpDataTableId.IzInstruction)
				{
					aux.Sort(new DataRowComparerEx(GetKeyIndexsIzInstruction(slpTable)));
				}
				else if(m_ExportSettings.m_nExportData == (int)SlpDataTableId.Traceability)
				{
					aux.Sort(new DataRowComparerEx2(GetKeyIndexsTraceabilityData()));
				}
				else
				{
					aux.Sort(new Utils.DataRowComparer());
				}

				// DataBody
				if (progress == null)
				{                                       
					// Direct export path. zoneIDList starts as {0}, so non-zone exports write
					// exactly one line per row.
					Hashtable htZoneData = null;
					Hashtable htZoneIDs = null;
					ArrayList zoneIDList = new ArrayList();
					if (m_ExportSettings.m_bPriceZone && m_ExportSettings.m_nExportData == (int)SlpDataTableId.PLU)
					{
						// In zone mode an unreadable zone table aborts the export.
						if (GetZoneData(out htZoneData, out htZoneIDs) != SlpErrCode.OK)
						{
							throw new Exception("Zone data could not be read");
						}
					}
					else
					{
						zoneIDList.Add(0);
					}				
 
					foreach (DataRow row in aux)
					{
						ArrayList ZoneData = null;
						if (htZoneData != null)
						{
							// The row's record number serves as its PLU number for the zone
							// lookup; a PLU without zone rows gets one line with the configured
							// zone and its decimal values taken from the row.
							long lPluNo = slpTable.GetRecordNo(row);
							if (htZoneData.ContainsKey(lPluNo))
							{
								ZoneData = (ArrayList)htZoneData[lPluNo];
							}
							zoneIDList.Clear();
							if (htZoneIDs.ContainsKey(lPluNo))
							{
								zoneIDList = (ArrayList)htZoneIDs[lPluNo];
							}
							else
							{
								zoneIDList.Add(m_ExportSettings.m_nPriceZone);
							}
						}
						// One output line per zone: a PLU with zone list {0, 1, 3} is written
						// three times, with the zone column showing 0, 1 and 3 and zoned decimal
						// fields taking each zone's value.
						foreach (int nZoneNo in zoneIDList)
						{
							bool bFirst = true;
							foreach (SlpDbField entry in fieldList)
							{
								if (entry.m_nColumnIdx >= 0)
								{
									if (bFirst) sLeftEscape = "";
									else sLeftEscape = sDelim;
									sRightEscape = "";
									// With a comma, byte and text fields are wrapped in quotes;
									// the opening quote follows the delimiter inside sLeftEscape.
									if (sDelim == ",")
									{
										if (entry.m_nType == dbType.dbByte 
											|| entry.m_nType == dbType.dbText)
										{
											sLeftEscape = sLeftEscape + "\"";
											sRightEscape = sRightEscape + "\"";
										}
									}
									
									// The synthetic zone column writes the current zone number
									// instead of row data.
									if (entry.m_nFieldId == nZoneFieldIdx) // Add Zone No
									{
										streamWriter.Write(sLeftEscape + nZoneNo.ToString() + sRightEscape); 
									}
									else if (entry.m_nType == dbType.dbText 
										&& m_ExportSettings.IsLineByLine
										&& slpTable.m_nTableIdx != (int)SlpDataTableId.SENDADPROPERTIESTABLE)
									{
										// For export id 1 in price-master mode, the price master
										// values are written just before the expanded description,
										// mirroring the title order.
										if (m_ExportSettings.m_nExportData == 1 && SlpUtils.EnabledPriceMaster() && aDbFieldListPriceMaster != null)
										{ // open it to get the back ground value "LeftDESC"
											PriceMasterDataTableSet((Int32)row[0], aDbFieldListPriceMaster, sDelim, streamWriter);
										}

										// V5.2R4 No SeAsia lbl description text (DescTextLBLS)
										// Write DESCTEXT on the left scale
										val = row.ItemArray[entry.m_nColumnIdx];
										// A DBNull description becomes empty text, so the
										// line-by-line writer still emits its full set of cells.
										if (val.Equals(System.DBNull.Value))
											val = string.Empty;
										OutputLineByLineValue(bFirst, sDelim, streamWriter, (string)val);
									}
									else
									{
										// When this PLU has zone rows, decimal fields take their
										// value from GetNumericZoneValue for the current zone
										// instead of from the row.
										if (ZoneData != null 
											&& (entry.m_nType == dbType.dbDecimal 
											|| entry.m_nType == dbType.dbDecimal
											|| entry.m_nType == dbType.dbDecimal))
										{
											int nValue = slpTable.GetNumericZoneValue(row, ZoneData, entry.m_nFieldId, nZoneNo);
											streamWriter.Write(sLeftEscape + nValue.ToString() + sRightEscape); 														
										}
										else if (entry.m_nType == dbType.dbDecimal)
										{
											// Other decimal fields are formatted by GetDecString;
											// DBNull is written as an empty cell.
											val = row.ItemArray[entry.m_nColumnIdx];
											string str = "";
											if (!val.Equals(System.DBNull.Value))
											{	// V5.1 4 --> 10 for truncate 0011 into 11
												// bug fix for whose price long in plu file was '0'
												str = SlpConvert.GetDecString(val.ToString()); 
											}
											streamWriter.Write(sLeftEscape +  str + sRightEscape); 
										}
										else
										{	// V5.6.0 ExportData Setting
											val = row.ItemArray[entry.m_nColumnIdx];
											DateTime dateTime;
											// When IsQuaraLia holds and the transaction production
											// table is exported, any value that parses as a date
											// becomes two parts: yyyy/MM/dd and an hour range, so
											// a time of 14:35 gives 14:00~14:59.
											if (SlpUtils.IsQuaraLia 
												&& m_ExportSettings.m_nExportData 
												== (int) (1000 + SlpProdTableId.TransactionProd)
												&& DateTime.TryParse(val.ToString(), out dateTime))
											{
												string sTDate = dateTime.ToString("yyyy/MM/dd");
												string sTTime = string.Format(dateTime.ToString("HH") + ":00~" + dateTime.ToString("HH") + ":59");
												// In the first column the two parts are joined by a
												// literal comma whatever the delimiter; elsewhere
												// the current sLeftEscape is placed between them.
												if (bFirst)
												{
													streamWriter.Write(sLeftEscape 
														+  sTDate + "," + sTTime + sRightEscape);  
												}
												else
												{
													streamWriter.Write(sLeftEscape 
														+  sTDate + sLeftEscape + sTTime + sRightEscape);  
												}
											}
											else 
											{
												streamWriter.Write(sLeftEscape +  val.ToString() + sRightEscape); 
											}
										}
									}
									bFirst = false;
								}
							}	// foreach
							// Outside line-by-line mode, price master values end each line of
							// export id 1.
							if (m_ExportSettings.m_nExportData == 1 && SlpUtils.EnabledPriceMaster() && !m_ExportSettings.IsLineByLine
								&& aDbFieldListPriceMaster != null)
							{ 
								PriceMasterDataTableSet((Int32)row[0], aDbFieldListPriceMaster, sDelim, streamWriter);
							}
							streamWriter.WriteLine("");
						}
					}
				}
				else
				{
					// With a progress dialog, this method writes no data rows itself. The dialog
					// receives dataTable, not the sorted list aux, and this path reads no zone
					// data.
					progress.m_TextExport = this;
					progress.m_SlpClient = m_SlpClient;
					progress.m_slpTable = slpTable;
					progress.m_DataTable = dataTable;
					progress.m_TableId = (SlpDataTableId)m_ExportSettings.m_nExportData;
					progress.m_StreamWriter = streamWriter;
					progress.m_aDbFieldList = fieldList; // Actual fields to export
					progress.m_aDbFieldListPriceMaster = aDbFieldListPriceMaster; // PriceMaster information for currently exported fields
					progress.m_sDelim = sDelim;
					// The writer and stream are closed in finally once ShowDialog returns, so all
					// writing has to be done while the dialog is open.
					progress.ShowDialog();
				}
			}
			catch (Exception e)
			{
				// Every failure inside the try ends here: it is logged, reported as
				// InternalSoftError and announced by a notification mail.
				nErrCode = SlpErrCode.InternalSoftError;
				SlpClient.m_EventLog.LogException(e);
				// Failure notice mail
				string sSubject = "Text Export Error";
				string sMainMessage = "Text Export Error:\r\n";
				sMainMessage = sMainMessage 
					+ "Time:" + DateTime.Now.ToString("yyyy/MM/dd hh:mm:ss")
					+ "\r\nText Export Error / File Name:" + m_ExportSettings.m_sFilePath;
				string sSendResult = SlpApp.theApp.theSetup.m_Emails.SendNotifyMail(SlpEmailTrigger.OfflineScaleCheck, sSubject, sMainMessage);
				// The SendNotifyMail result is read as follows: empty means sent, '1' means
				// nothing was sent, and any other text is written to the server log as it stands.
				if (sSendResult == "") // Sent Successfully
				{
					m_SlpClient.WriteServerLog(ResourceManage.GetString("Mail Sent OK"));
				}
				else if (sSendResult == "1") // Sent Nothing Because of Threshold Value(5%) or Empty Addresses
				{
					m_SlpClient.WriteServerLog(ResourceManage.GetString("No Mail Send "));
				}
				else
				{
					m_SlpClient.WriteServerLog(sSendResult);
				}
			}
			finally
			{
				// The writer is closed before the stream on every path that entered the try,
				// including the progress path.
				if (streamWriter != null) 
					streamWriter.Close();
				if (streamOutFile != null)
					streamOutFile.Close();
			}
			return nErrCode;
		}

		public ArrayList GetKeyIndexsTraceabilityData()
		{
			// Traceability rows are sorted on columns 0 and 1.
			return new ArrayList() { 0, 1 };
		}

		public ArrayList GetKeyIndexsIzBlend(SlpDbTable dbTableMerged)
		{
			// The sort keys are the names of the blend table's field 0 and the blend data table's
			// field 1, mapped to their positions in the merged table built by DoExport.
			SlpDbTable dbTableB = m_SlpClient.GetTable(SlpDataTableId.IzBlend);
			SlpDbTable dbTableA = m_SlpClient.GetTable(SlpDataTableId.IzBlendData);
			var keyFields = new List<string>() { dbTableB.GetField(0).m_sName, dbTableA.GetField(1).m_sName };
			return new ArrayList(GetFieldColumnIndexList(dbTableMerged, keyFields));
		}

		public ArrayList GetKeyIndexsIzInstruction(SlpDbTable dbTableMerged)
		{
			SlpDbTable dbTableB = m_SlpClient.GetTable(SlpDataTableId.IzInstruction);
			SlpDbTable dbTableA = m_SlpClient.GetTable(SlpDataTableId.IZPLUNUTRITMANPROPERTIESTABLE);
			var keyFields = new List<string>() { dbTableB.GetField(0).m_sName, dbTableA.GetField(1).m_sName };
			return new ArrayList(GetFieldColumnIndexList(dbTableMerged, keyFields));
		}

		private List<int> GetFieldColumnIndexList(SlpDbTable dbTable, List<string> sFieldNameList)
		{
			// Returns one index per name, in the same order; a name with no matching field stays
			// -1, and when two fields share a name the later one wins.
			List<int> fieldColumnIndex = new List<int>();
			foreach (string s in sFieldNameList)
			{
				fieldColumnIndex.Add(-1);
			}
			foreach (SlpDbField field in dbTable.m_aFields)
			{
				for (int i = 0; sFieldNameList.Count > i; i++)
				{
					string sRefField = sFieldNameList[i];
					if (field.m_sName.Equals(sRefField))
					{
						fieldColumnIndex[i] = field.m_nColumnIdx;
					}
				}
			}
			return fieldColumnIndex;
		}

		/// <summary>
		/// Appends, for one PLU, a delimiter-led value for each price master field from four tables
		/// in turn. DoExport passes the PLU number as (Int32)row[0], so column 0 must hold an
		/// Int32.
		/// </summary>
		private void PriceMasterDataTableSet(Int32 plu_No, ArrayList aDbFieldListPriceMaster
			, string m_sDelim, StreamWriter m_StreamWriter)
		{
			string sLeftEscape;
			string sRightEscape;
			object val;
			SlpDbTable slpTable = null;
			SlpDbTable slpTableT = null;
			SlpDbTable slpTableAF = null;
			SlpDbTable slpTableDC = null;
			SlpDbTable slpTableSD = null;
			DataTable dataTable01 = null;
			DataTable dataTable02 = null;
			DataTable dataTable03 = null;
			DataTable dataTable04 = null;
			DataTable dataTable = null;

			ArrayList aDbFieldPriceMaster = aDbFieldListPriceMaster;

			// Each table is read for this PLU number alone, and the loop below needs all four.
			slpTableAF = m_SlpClient.GetTable(SlpDataTableId.IZAREAFUNCTIONTABLE);
			slpTableAF.Get((long)plu_No, out dataTable01);

			slpTableDC = m_SlpClient.GetTable(SlpDataTableId.IZDATEOFCHANGETABLE);
			slpTableDC.Get((long)plu_No, out dataTable02);

			slpTableSD = m_SlpClient.GetTable(SlpDataTableId.IZSCHEMETABLE);
			slpTableSD.Get((long)plu_No, out dataTable03);

			slpTableT = m_SlpClient.GetTable(SlpDataTableId.IZTDMESSTABLE);
			slpTableT.Get((long)plu_No, out dataTable04);


			// i runs from 2 to 5 so the output groups match the _2 to _5 headers:
			// IZAREAFUNCTIONTABLE, IZDATEOFCHANGETABLE, IZSCHEMETABLE, then IZTDMESSTABLE. With
			// fields Price and Tare the output is ,P2,T2,P3,T3,P4,T4,P5,T5.
			for (int i = 2; i < 6; i++)
			{
                switch (i)
                {
					case 2:
						dataTable = dataTable01;
						slpTable = slpTableAF;
						break;
					case 3:
						dataTable = dataTable02;
						slpTable = slpTableDC;
						break;
					case 4:
						dataTable = dataTable03;
						slpTable = slpTableSD;
						break;
					case 5:
						dataTable = dataTable04;
						slpTable = slpTableT;
						break;
				}

				DataRow row = null;

				// When a table has rows for the PLU, only the first row is used.
				if (dataTable != null && dataTable.Rows.Count > 0)
				{
					// Read to put datas (Extra DataTable)
					row = dataTable.Rows[0];
				}
				else
				{
					// Write(InsertRow) PriceMaster
					if (dataTable == null)
						slpTable.Get(out dataTable);
					// With no rows, a new row filled with defaults for this PLU supplies the
					// values and is never added to the table; a null result is first replaced by
					// the whole table so NewRow has a schema.
					row = dataTable.NewRow();
					slpTable.SetDefaults(row, plu_No);
				}

				foreach (SlpField dbField in aDbFieldPriceMaster)
				{
					// Fields with a negative id are skipped.
					if (dbField.m_nId >= 0)
					{
						sLeftEscape = m_sDelim;
						sRightEscape = "";
						if (m_sDelim == ",")
						{
							if (dbField.m_nType == dbType.dbByte
								|| dbField.m_nType == dbType.dbText)
							{
								sLeftEscape = sLeftEscape + "\"";
								sRightEscape = sRightEscape + "\"";
							}
						}

						// Decimal fields are written as the integer from GetNumericValue, and all
						// other types as text from GetStringValue; with a comma delimiter, byte
						// and text fields are quoted.
						if (dbField.m_nType == dbType.dbDecimal || dbField.m_nType == dbType.dbDecimal
							|| dbField.m_nType == dbType.dbDecimal)
						{
							int nValue = slpTable.GetNumericValue(row, dbField.m_nId);
							m_StreamWriter.Write(sLeftEscape + nValue.ToString() + sRightEscape);
						}
						else if (dbField.m_nType == dbType.dbDecimal)
						{
							val = slpTable.GetNumericValue(row, dbField.m_nId);
							string str = "";
							if (!val.Equals(DBNull.Value))
							{               // V5.1 4 --> 10 for truncate 0011 into 11
											// bug fix for whose price long in plu file was '0'
								str = SlpConvert.GetDecString(
									val.ToString());
							}
							m_StreamWriter.Write(sLeftEscape + str + sRightEscape);
						}
						else
						{
							val = slpTable.GetStringValue(row, dbField.m_nId);
							m_StreamWriter.Write(sLeftEscape + val.ToString() + sRightEscape);
						}
					}
				}
			}
		}
	}
}
