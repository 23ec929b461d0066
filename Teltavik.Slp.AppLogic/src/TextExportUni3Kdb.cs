/*
 * Writes UNI3 keyboard presets and their keys to a delimited text file, one line per key row.
 * DoUni3KbdExport fetches the preset and key tables, builds the column list with
 * IniExportFieldList, writes optional titles, then hands off to WriteKbdDataToFile, which walks
 * the keyboards and calls WriteLineDataToFile for each key row. When self-service presets are
 * exported or a single keyboard is chosen, a second column list kept in m_aDbFieldListSelf is used
 * for the self-service key rows. GetScaleInfo fills the two added scale columns from the
 * application's scale settings.
 */
using System;
using System.IO;
using System.Collections;
using System.Data;
using System.Text;

using Teltavik.Slp.Setup;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Resource;
using Teltavik.Slp.Utils;


namespace Teltavik.Slp.AppLogic
{
	/// <summary>
	/// Summary description for TextExportUni3Kdb.
	/// </summary>
	public class TextExportUni3Kdb : TextExport
	{
		/// <summary>
		/// Holds the message of the last exception caught by DoUni3KbdExport; nothing clears it, so
		/// it keeps an earlier message until another exception replaces it.
		/// </summary>
		public String m_sErrorMsg = "";
		/// <summary>
		/// Separator written between columns in both titles and data; when it is a comma, text
		/// values are wrapped in double quotes.
		/// </summary>
		public String m_sDelim = "";
		/// <summary>
		/// Column list for self-service key rows; DoUni3KbdExport builds it only when self presets
		/// are exported or a single keyboard is chosen, and WriteKbdDataToFile reads it only under
		/// the same condition, so it must be built before that call.
		/// </summary>
		private ArrayList   m_aDbFieldListSelf;			// to UNI3kbd

		public TextExportUni3Kdb( SlpClient slpClient, SlpSetupExport exportSettings ): 
					base( slpClient, exportSettings )
		{
		}

		// --------------------------
		// Main export method
		// --------------------------

		public SlpErrCode		DoUni3KbdExport( ExportProgressShow progress)
		{
			SlpErrCode		nResult = SlpErrCode.OK;
			String			sLogStr;
			FileStream		fs = null;
			StreamWriter	aStream = null;
			SlpDbTable		uni3KdbTable = null;
			SlpDbTable		uni3KbdKeysTable = null;
			SlpDbTable		uni3kbdKeysTable = null;
			SlpDbTable		uni3KdbTableSelf = null;
			ArrayList		aDbFieldList = null;

			// Refuses the export before any table is read or file created when the client does not
			// allow updates of the chosen data table.
			if( !m_SlpClient.IsDataUpdateSupported( (SlpDataTableId)m_ExportSettings.m_nExportData ) )
			{
				return SlpErrCode.OperationNotAllowed;
			}
			try
			{
				// The preset and key tables are always needed; a missing table throws, and the
				// catch below turns that into SetupLoadError.
				uni3KdbTable = m_SlpClient.GetTable(SlpDataTableId.Uni3Presets);
				if( uni3KdbTable == null )
				{
					throw new Exception( string.Format("m_SlpClient.GetTable({0}) returned null", m_ExportSettings.m_nExportData) );
				}
				uni3KbdKeysTable = m_SlpClient.GetTable(SlpDataTableId.Uni3PresetKeys);
				if( uni3KbdKeysTable == null )
				{
					throw new Exception( string.Format("m_SlpClient.GetTable({0}) returned null", m_ExportSettings.m_nExportData) );
				}
					
				// The self-service tables are fetched only in this case; otherwise they stay null
				// and WriteKbdDataToFile tests the same condition before using them.
				if(m_ExportSettings.m_nExportData == (int)SlpDataTableId.Uni3SelfPresets || m_ExportSettings.m_bIsSingleKeyboard == true)
				{
					// UNI3kbd-self-layout
					uni3KdbTableSelf = m_SlpClient.GetTable(SlpDataTableId.Uni3SelfPresets);
					if( uni3KdbTableSelf == null )
					{
						throw new Exception( string.Format("m_SlpClient.GetTable({0}) returned null", m_ExportSettings.m_nExportData) );
					}
					uni3kbdKeysTable = m_SlpClient.GetTable(SlpDataTableId.Uni3SelfServicePresetKeys);
					if( uni3kbdKeysTable == null )
					{
						throw new Exception( string.Format("m_SlpClient.GetTable({0}) returned null", m_ExportSettings.m_nExportData) );
					}
				}

				// Records the user, the table name and the target path in both the event log and
				// the server log before anything is written.
				sLogStr = ResourceManage.GetString( "LogTextExport" );
				sLogStr = String.Format( sLogStr, m_SlpClient.m_sUserName, 
					SlpUtils.GetSlpDataTableName((SlpDataTableId)m_ExportSettings.m_nExportData ), m_ExportSettings.m_sFilePath );

				SlpClient.m_EventLog.LogMessage(  sLogStr );
				m_SlpClient.WriteServerLog(sLogStr);

				IniExportFieldList(uni3KdbTable, uni3KbdKeysTable, SlpDataTableId.Uni3Presets, out aDbFieldList);
				// An empty list throws here, before the file is opened, so no output file is
				// created.
				if(aDbFieldList.Count <= 0)
				{
					throw new Exception( string.Format("Initialization field list is failed {0}", aDbFieldList.Count) );
				}

				if(m_ExportSettings.m_nExportData == (int)SlpDataTableId.Uni3SelfPresets || m_ExportSettings.m_bIsSingleKeyboard == true)
				{	// initialize fieldlist for UNI3kbd-self-layout
					IniExportFieldList(uni3KdbTableSelf, uni3kbdKeysTable, SlpDataTableId.Uni3SelfPresets, out m_aDbFieldListSelf);
					if(m_aDbFieldListSelf.Count <= 0)
					{
						throw new Exception( string.Format("Initialization field list is failed {0}", m_aDbFieldListSelf.Count) );
					}
				}

				// FileMode.Create replaces any existing file at the path.
				fs = new FileStream( m_ExportSettings.m_sFilePath, FileMode.Create, FileAccess.Write, FileShare.Write );

				System.Text.Encoding fileEncoding = null;

				// Encoding is chosen in this order: UTF-8, then UTF-16 little-endian
				// (Encoding.Unicode), else the encoding SlpDescTextUtils gives for the configured
				// country version.
				if( SlpUtils.IsExportImportByUTF8() )
				{
					fileEncoding = System.Text.Encoding.UTF8;
				}
				else if( SlpUtils.IsExportImportByUniCode() )
				{
					fileEncoding = System.Text.Encoding.Unicode;
				}
				else
				{
					fileEncoding = SlpDescTextUtils.GetEncoding( SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion );
				}

				aStream = new StreamWriter( fs, fileEncoding );

				// Write column titles
				if ( m_ExportSettings.m_bColumnTitles && aDbFieldList != null )
				{
					// Titles come from the main column list only and are never quoted; the first
					// has no separator in front, every later one is prefixed with m_sDelim.
					bool    bFirst = true;
					foreach ( SlpDbField aDbField in aDbFieldList )
					{
						// Start a new line for each wordwrapped string field (Message, Description or Footer, etc...)
						if ( aDbField.m_nType == dbType.dbText && m_ExportSettings.IsLineByLine )
						{
							// In line-by-line mode a text column's title comes from
							// OutputLineByLineTitles instead of its field name.
							OutputLineByLineTitles( bFirst, m_sDelim, aStream );
						}
						else
						{
							String	sLine;

							if ( bFirst )
							{
								sLine = aDbField.m_sName;
							}
							else
							{
								sLine = m_sDelim+aDbField.m_sName;
							}

							aStream.Write( sLine );
						}

						bFirst = false;
					}

					aStream.WriteLine( "" );
				}

				// Error codes returned here, not only exceptions, reach the error log below.
				nResult = WriteKbdDataToFile(uni3KdbTable, uni3KbdKeysTable, uni3KdbTableSelf, uni3kbdKeysTable, aDbFieldList, aStream);
			}
			catch( Exception e )
			{
				// nResult is only assigned from WriteKbdDataToFile's return, so any exception
				// caught here still finds it OK and reports SetupLoadError.
				if( nResult == SlpErrCode.OK )
				{
					nResult = SlpErrCode.SetupLoadError;
				}
				SlpClient.m_EventLog.LogException(e);
				m_sErrorMsg = e.Message;
			}
			finally
			{
				if( aStream != null )
				{
					// Closing the writer first flushes its buffered text into the file before the
					// stream is closed.
					aStream.Close();
				}
				if( fs != null )
				{
					fs.Close();
				}
			}
				
			if( nResult != SlpErrCode.OK )
			{
				sLogStr = ResourceManage.GetString( "LogTextExportError" );
				sLogStr = String.Format( sLogStr, SlpUtils.GetErrorMessage( nResult ) );

				SlpClient.m_EventLog.LogMessage(  sLogStr );
				m_SlpClient.WriteServerLog(sLogStr);
			}

			return nResult;
		}

		/// <summary>
		/// Builds the column order: key-table fields, then two scale columns when all keyboards are
		/// exported, then the preset table's second field in front. Trace with key fields K0, K1,
		/// K2 for all keyboards: [K0,K1,ScaleId,Scale,K2], then [Name,K0,K1,ScaleId,Scale,K2]; in
		/// single-keyboard mode K0 is skipped, giving [Name,K1,K2]. Insert(2) needs at least two
		/// key fields, otherwise it throws ArgumentOutOfRangeException, which DoUni3KbdExport
		/// catches.
		/// </summary>
		private void IniExportFieldList(SlpDbTable uni3KdbTable, SlpDbTable uni3KbdKeysTable, SlpDataTableId DbId, out ArrayList aDbFieldList)
		{
			aDbFieldList = new ArrayList();
			aDbFieldList.Clear();

			SlpDbFieldExtend dbFieldExtended = null;
			int nKbdKeysStart = 0;

			if(m_ExportSettings.m_bIsSingleKeyboard == true)
			{
				nKbdKeysStart = 1;		// start index from 1, to skip the 'Keyboard' field
			}
			else
			{
				nKbdKeysStart = 0;		// start index from 0
			}
			SlpDbField dbField = null;
			//0. Fields in IDEMP_SCALE_KEYBOARD_RECORD_V_KEYBOARD table are skipped

			for (int i = nKbdKeysStart; i < uni3KbdKeysTable.m_aFields.Count; i++)
			{
				dbField = (SlpDbField)uni3KbdKeysTable.m_aFields[i];
				dbFieldExtended = new SlpDbFieldExtend(dbField.m_sName, dbField.m_nType, 
						dbField.m_nFieldId, dbField.m_nSize);
				dbFieldExtended.m_nColumnIdx = dbField.m_nColumnIdx;
				// Key columns carry the caller's table id, which tells WriteLineDataToFile to read
				// them from the key row by column index.
				dbFieldExtended.m_nDataTableId = DbId;
				aDbFieldList.Add(dbFieldExtended);
			}

			if (m_ExportSettings.m_bIsSingleKeyboard == false)
			{
				// Scale columns have no source column; the TableError id marks them so
				// WriteLineDataToFile fills them from GetScaleInfo.
				dbField = new SlpDbField( "ScaleId", dbType.dbInteger, -1, 5 );
				dbFieldExtended = new SlpDbFieldExtend(dbField.m_sName, dbField.m_nType, 
					dbField.m_nFieldId, dbField.m_nSize);
				dbFieldExtended.m_nColumnIdx = dbField.m_nColumnIdx;
				dbFieldExtended.m_nDataTableId = SlpDataTableId.TableError;
				aDbFieldList.Insert(2, dbFieldExtended);

				dbField = new SlpDbField( "Scale", dbType.dbText, -1, 5 );
				dbFieldExtended = new SlpDbFieldExtend(dbField.m_sName, dbField.m_nType, 
					dbField.m_nFieldId, dbField.m_nSize);
				dbFieldExtended.m_nColumnIdx = dbField.m_nColumnIdx;
				dbFieldExtended.m_nDataTableId = SlpDataTableId.TableError;
				aDbFieldList.Insert(3, dbFieldExtended);		// insert after 'Scaleid'
			}

			//1. The 'Name' field of IDEMP_SCALE_KEYBOARD_RECORD_V_1_6 becomes the first column
			dbField = (SlpDbField)uni3KdbTable.m_aFields[1];	// Name, nColumnIdx = 1
			dbFieldExtended = new SlpDbFieldExtend(dbField.m_sName, dbField.m_nType, 
				dbField.m_nFieldId, dbField.m_nSize);
			dbFieldExtended.m_nColumnIdx = dbField.m_nColumnIdx;
			// A field whose name is Name is written as the keyboard name in WriteLineDataToFile,
			// whatever its table tag.
			dbFieldExtended.m_nDataTableId = SlpDataTableId.Uni3Presets;
			aDbFieldList.Insert(0, dbFieldExtended);
		}

		/// <summary>
		/// Writes one key row as one line, walking the column list in order. Each value is the
		/// keyboard name, a cell of the row by column index, or a GetScaleInfo result; a column
		/// with any other table tag ends the method with InvalidTableName.
		/// </summary>
		private SlpErrCode WriteLineDataToFile(DataRow row, ArrayList aDbFieldList, StreamWriter streamWriter, bool bFirst, int nTypeOrPages, String sName)
		{
			string	sDelim = "";
			string	sQuote = "";

		    int		nScaleId = 0;
			string	sScaleName = "";

			object oField;

			foreach ( SlpDbFieldExtend dbField in aDbFieldList )
			{
				if( bFirst )
				{
					sDelim = "";
				}
				else
				{
					sDelim = m_sDelim;
				}
				sQuote = "";
				// With a comma separator a text value gets an opening quote glued to the separator
				// and a closing quote after it, for example ,"Apples"; other separators write
				// values bare.
				if (m_sDelim == ",")
				{
					if( dbField.m_nType == dbType.dbText || dbField.m_nType == dbType.dbText )
					{
						//field type is string, quote it
						sDelim += "\"";
						sQuote = "\"";
					}
				}
				if(dbField.m_sName == "Name")
				{
					oField = sName;
				}
				else if( dbField.m_nDataTableId == SlpDataTableId.Uni3Presets ||dbField.m_nDataTableId == SlpDataTableId.Uni3SelfPresets)
				{
					oField = row[dbField.m_nColumnIdx];
				}
				else if( dbField.m_nDataTableId == SlpDataTableId.TableError)
				{
					// The row's first column is used as the keyboard number; with no matching
					// scale, ScaleId is written as 0 and Scale as an empty value.
					GetScaleInfo( Convert.ToInt32(row[0]), ref nScaleId, ref sScaleName);
					if (dbField.m_sName == "ScaleId" )
					{
						oField = nScaleId;
						if(oField == null)
						{
							oField = 0;
						}
					}
					else
					{
						oField = sScaleName;
						if(oField == null)
						{
							oField = "";
						}
					}
				}
				else
				{
					return SlpErrCode.InvalidTableName;
				}

				if ( dbField.m_nType == dbType.dbText && m_ExportSettings.IsLineByLine )
				{
					// Line-by-line output receives the plain separator, not the quoted one built
					// above.
					OutputLineByLineValue( bFirst, m_sDelim, streamWriter, oField.ToString() );
				}
				else if( oField.ToString() == "" )
				{
					// An empty value is written as one space, so a comma-separated text column
					// becomes ," " and a numeric one becomes , followed by a space.
					streamWriter.Write( sDelim + " "+ sQuote);
				}
				else
				{
					if( dbField.m_nType == dbType.dbText )
					{
						string sTemp = oField.ToString();
						// Newlines become tabs so a multi-line text keeps the record on one output
						// line.
						sTemp = sTemp.Replace("\n", "\t");
						streamWriter.Write( sDelim + sTemp + sQuote );
					}
					else
					{
						streamWriter.Write( sDelim + oField.ToString() + sQuote );
					}
				}

				// From the second column on, every value is preceded by the separator.
				bFirst = false;
			}
			streamWriter.WriteLine( "" );

			return SlpErrCode.OK;
		}

		/// <summary>
		/// Reads either the chosen keyboard or all keyboards and, for each one kept, writes a line
		/// per key row and then, in self-service or single-keyboard mode, a line per self-service
		/// key row. Any non-OK code from a table read or a line write stops the walk and is
		/// returned.
		/// </summary>
		private SlpErrCode WriteKbdDataToFile(SlpDbTable uni3KdbTable, SlpDbTable uni3kbdKeysTable, SlpDbTable uni3SelfKdbTable, SlpDbTable uni3SelfKbdKeysTable,
			ArrayList aDbFieldList, StreamWriter streamWriter)
		{
			SlpErrCode  nResult = SlpErrCode.OK;
			DataTable	aDataTable;
			DataTable	aDataTableKeys;
			DataTable	aDataTableSelf;
			DataTable	aDataTableSelfKeys;
			bool		bColumnTitle = true;

			// A keyboard number of zero or less reads every keyboard, even in single-keyboard
			// mode.
			if(m_ExportSettings.m_bIsSingleKeyboard == true && m_ExportSettings.m_nKeyboardNo > 0)
			{
				nResult = uni3KdbTable.Get( (long)(m_ExportSettings.m_nKeyboardNo), out aDataTable );
			}
			else
			{
				nResult = uni3KdbTable.Get( out aDataTable );
			}
			// With no keyboard rows, nothing beyond the titles is written and MissingRow is
			// returned.
			if ( aDataTable == null || aDataTable.Rows.Count <= 0)
			{
				return SlpErrCode.MissingRow;
			}

			//Export by iterating through the uni3kdb table
			foreach ( DataRow row in aDataTable.Rows )
			{
				int nUni3Kdb_KeyNo = Convert.ToInt32(row[0]);
				string	sUni3Kdb_Name = row[1].ToString();
				int		nKeyboardType;
				// Column 2 holds the keyboard type; a null type counts as 0.
				if (row[2] is System.DBNull)
				{
					nKeyboardType = 0;
				}
				else
				{
					nKeyboardType = Convert.ToInt32(row[2]);
				}
				// Unless one keyboard is chosen, a preset export skips type 1 and a self-service
				// export skips type 0, so type 1 keyboards appear only in the self-service export
				// and type 0 only in the preset export.
				if (m_ExportSettings.m_nExportData == (int)SlpDataTableId.Uni3Presets)
				{
					if((nKeyboardType == 1) && (m_ExportSettings.m_bIsSingleKeyboard == false))
					{
						continue;
					}
				}
				else if (m_ExportSettings.m_nExportData == (int)SlpDataTableId.Uni3SelfPresets)
				{
					if((nKeyboardType == 0) && (m_ExportSettings.m_bIsSingleKeyboard == false))
					{
						continue;
					}
				}

				//Get the one entry in the skeyboard tables
				nResult = uni3kbdKeysTable.Get( nUni3Kdb_KeyNo, out aDataTableKeys );
				if( nResult != SlpErrCode.OK )
				{
					return nResult;
				}
				// A keyboard with no key rows writes no line and the export goes on with the next one;
				// a single keyboard with no key rows ends it with this code.
				if ( aDataTableKeys == null || aDataTableKeys.Rows.Count <= 0)
				{
					if (m_ExportSettings.m_bIsSingleKeyboard == true && m_ExportSettings.m_nKeyboardNo > 0)
						return SlpErrCode.MissingRow;
					continue;
				}

				foreach ( DataRow rowKeys in aDataTableKeys.Rows )
				{
					// Passed as true for every row, so each line starts without a leading
					// separator.
					bColumnTitle = true;

					nResult = WriteLineDataToFile(rowKeys, aDbFieldList, streamWriter, bColumnTitle, nUni3Kdb_KeyNo, sUni3Kdb_Name);
					if (nResult != SlpErrCode.OK)
					{
						return nResult;
					}
				}

				if(m_ExportSettings.m_nExportData == (int)SlpDataTableId.Uni3SelfPresets
					|| m_ExportSettings.m_bIsSingleKeyboard == true)
				{
					// uni3kdb-self-layout
					nResult = uni3SelfKdbTable.Get( nUni3Kdb_KeyNo, out aDataTableSelf );
					if( nResult != SlpErrCode.OK )
					{
						return nResult;
					}
					// A keyboard without a self-service preset row writes no self-service lines.
					if ( aDataTableSelf.Rows.Count > 0)
					{
						int	nUni3Kdb_LabelUnitNum = Convert.ToInt32(aDataTableSelf.Rows[0][0]);

						nResult = uni3SelfKbdKeysTable.Get( nUni3Kdb_KeyNo, out aDataTableSelfKeys );
						if( nResult != SlpErrCode.OK )
						{
							return nResult;
						}
						foreach ( DataRow rowKeys in aDataTableSelfKeys.Rows )
						{
							bColumnTitle = true;
							// Self-service key rows use the second column list, whose key columns
							// come from the self-service key table.
							nResult = WriteLineDataToFile(rowKeys, m_aDbFieldListSelf, streamWriter, bColumnTitle, nUni3Kdb_LabelUnitNum, sUni3Kdb_Name);
							if (nResult != SlpErrCode.OK)
							{
								return nResult;
							}
						}
					}
				}
			}
			return nResult;
		}

		/// <summary>
		/// Returns the first scale set up as a PSA_UNI3 model with m_bUNI_3 set and this keyboard
		/// id; with no match both outputs stay 0 and empty and it returns false.
		/// </summary>
		private bool GetScaleInfo( int nKeyNo, ref int nScaleId, ref string sScaleName )
		{
			nScaleId = 0;
			sScaleName = "";

			ArrayList aSlpScaleDefs = SlpApp.theApp.theSetup.m_ScaleSettings.m_aScaleDefs;

			foreach ( SlpScaleDef scaleDef in aSlpScaleDefs )
			{
				if(scaleDef.m_nModel == SlpScaleModel.PSA_UNI3 && scaleDef.m_bUNI_3 && (scaleDef.m_nKeyboardId == nKeyNo))
				{
					nScaleId = scaleDef.m_nId;
					sScaleName = scaleDef.m_sName;
					return true;
				}
			}
			
			return false;
		}
	}
}
