/*
 * Writes UNI7 keyboard presets, their keys and their footer keys to a delimited text file, one
 * line per key row. DoUni7KbdExport fetches four tables, builds one column list with
 * IniExportFieldList, writes optional titles, then WriteKbdDataToFile walks every keyboard and
 * calls WriteLineDataToFile for each key and footer key row. The column list starts with the
 * preset type field, which WriteKbdDataToFile removes after the titles are written, because
 * WriteLineDataToFile writes the type, or the footer key number, as the first value itself.
 * GetScaleInfo fills the added scale columns from the application's scale settings.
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
	/// Summary description for TextExportUni7Kdb.
	/// </summary>
	public class TextExportUni7Kdb : TextExport
	{
		/// <summary>
		/// Message of the last exception caught during an export; nothing clears it when a later
		/// export succeeds.
		/// </summary>
		public String	m_sErrorMsg = "";
		/// <summary>
		/// Column separator for titles and data; a comma makes text values quoted.
		/// </summary>
		public string	m_sDelim = "";

		public TextExportUni7Kdb(SlpClient slpClient, SlpSetupExport exportSettings) : base(slpClient, exportSettings)
		{
		}

		public SlpErrCode DoUni7KbdExport(ExportProgressShow progress)
		{
			SlpErrCode  nResult = SlpErrCode.OK;
			FileStream fs = null;
			StreamWriter streamWriter = null;
			SlpDbTable uni7KdbTable = null;
			SlpDbTable uni7KbdKeysTable = null;
			SlpDbTable uni7kbdCodesTable = null;
			SlpDbTable uni7FooterKeysTable = null;
			ArrayList aDbFieldList = null;

			String sLogStr;

			// Check that this file can be exported
			if( !m_SlpClient.IsDataUpdateSupported( (SlpDataTableId)m_ExportSettings.m_nExportData ) )
			{
				return SlpErrCode.OperationNotAllowed;
			}

			try
			{
				uni7KdbTable = m_SlpClient.GetTable( SlpDataTableId.Uni7Presets );
				if( uni7KdbTable == null )
				{
					throw new Exception( string.Format("m_SlpClient.GetTable({0}) returned null", m_ExportSettings.m_nExportData) );
				}
				uni7KbdKeysTable = m_SlpClient.GetTable( SlpDataTableId.Uni7PresetKeys );
				if( uni7KbdKeysTable == null )
				{
					throw new Exception( string.Format("m_SlpClient.GetTable({0}) returned null", m_ExportSettings.m_nExportData) );
				}
					
				// All four tables are required; the self-preset table supplies the footer header
				// row and the self-service key table the footer key rows.
				uni7kbdCodesTable = m_SlpClient.GetTable( SlpDataTableId.Uni7SelfPresets );
				if( uni7kbdCodesTable == null )
				{
					throw new Exception( string.Format("m_SlpClient.GetTable({0}) returned null", m_ExportSettings.m_nExportData) );
				}
				uni7FooterKeysTable = m_SlpClient.GetTable( SlpDataTableId.Uni7SelfServicePresetKeys );
				if( uni7FooterKeysTable == null )
				{
					throw new Exception( string.Format("m_SlpClient.GetTable({0}) returned null", m_ExportSettings.m_nExportData) );
				}

				sLogStr = ResourceManage.GetString( "LogTextExport" );
				sLogStr = String.Format( sLogStr, m_SlpClient.m_sUserName, 
					SlpUtils.GetSlpDataTableName((SlpDataTableId)m_ExportSettings.m_nExportData ), m_ExportSettings.m_sFilePath );

				SlpClient.m_EventLog.LogMessage(  sLogStr );
				m_SlpClient.WriteServerLog(sLogStr);

				// An empty list throws before the file is opened, so no output file is created.
				IniExportFieldList(uni7KdbTable, uni7KbdKeysTable, out aDbFieldList);
				if(aDbFieldList.Count <= 0)
				{
					throw new Exception( string.Format("Initialization field list is failed {0}", aDbFieldList.Count) );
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

				streamWriter = new StreamWriter( fs, fileEncoding );

				// Write column titles
				if ( m_ExportSettings.m_bColumnTitles && aDbFieldList != null )
				{
					// Titles are written while the type field is still first in the list, so the
					// first title names the value each data line starts with.
					bool    bFirst = true;
					foreach ( SlpDbField aDbField in aDbFieldList )
					{
						// Start a new line for each wordwrapped string field (Message, Description or Footer, etc...)
						if ( aDbField.m_nType == dbType.dbText && m_ExportSettings.IsLineByLine )
						{
							// In line-by-line mode a text column's title comes from
							// OutputLineByLineTitles instead of its field name.
							OutputLineByLineTitles( bFirst, m_sDelim, streamWriter );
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

							streamWriter.Write( sLine );
						}

						bFirst = false;
					}

					streamWriter.WriteLine( "" );
				}

				nResult = WriteKbdDataToFile(uni7KdbTable, uni7KbdKeysTable, uni7kbdCodesTable, uni7FooterKeysTable, aDbFieldList, streamWriter);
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
				if( streamWriter != null )
				{
					// Closing the writer first flushes its buffered text into the file before the
					// stream is closed.
					streamWriter.Close();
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
		/// Builds the column list from the type field, key fields, optional scale columns and the
		/// name field. Trace with key fields K0, K1, K2 for all keyboards: [Type,K0,K1,K2], then
		/// ScaleId at 2 and Scale at 3 give [Type,K0,ScaleId,Scale,K1,K2], then Name at 2 gives
		/// [Type,K0,Name,ScaleId,Scale,K1,K2]. In single-keyboard mode K0 is skipped and the result
		/// is [Type,K1,Name,K2].
		/// </summary>
		private void IniExportFieldList(SlpDbTable uni7KdbTable, SlpDbTable uni7KbdKeysTable, out ArrayList aDbFieldList)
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
			// add all the fields for the IDEMP_SCALE_KEYBOARD_RECORD_V_2_2 table
			SlpDbField dbField = (SlpDbField)uni7KdbTable.m_aFields[2];		//nType
			dbFieldExtended = new SlpDbFieldExtend(dbField.m_sName, dbField.m_nType, 
				dbField.m_nFieldId, dbField.m_nSize);
			dbFieldExtended.m_nColumnIdx = dbField.m_nColumnIdx;
			dbFieldExtended.m_nDataTableId = SlpDataTableId.Uni7Presets;
			aDbFieldList.Add(dbFieldExtended);
			
			for (int i = nKbdKeysStart; i < uni7KbdKeysTable.m_aFields.Count; i++)
			{
				dbField = (SlpDbField)uni7KbdKeysTable.m_aFields[i];
				dbFieldExtended = new SlpDbFieldExtend(dbField.m_sName, dbField.m_nType, 
						dbField.m_nFieldId, dbField.m_nSize);
				dbFieldExtended.m_nColumnIdx = dbField.m_nColumnIdx;
				// Key columns are tagged with the preset table id, so WriteLineDataToFile reads
				// them from the key row by column index.
				dbFieldExtended.m_nDataTableId = SlpDataTableId.Uni7Presets;
				aDbFieldList.Add(dbFieldExtended);
			}

			if (m_ExportSettings.m_bIsSingleKeyboard == false)
			{
				// Both scale columns are tagged TableError so WriteLineDataToFile fills them from
				// GetScaleInfo.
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

			//Name
			dbField = (SlpDbField)uni7KdbTable.m_aFields[1];	// Name, nColumnIdx = 1
			dbFieldExtended = new SlpDbFieldExtend(dbField.m_sName, dbField.m_nType, 
				dbField.m_nFieldId, dbField.m_nSize);
			dbFieldExtended.m_nColumnIdx = dbField.m_nColumnIdx;
			dbFieldExtended.m_nDataTableId = SlpDataTableId.Uni7Presets;
			// Insert(2) needs at least two entries already in the list, otherwise it throws
			// ArgumentOutOfRangeException, which DoUni7KbdExport catches.
			aDbFieldList.Insert(2, dbFieldExtended);
		}

		/// <summary>
		/// Writes one line: nTypeOrPages first with no separator, then every column in list order,
		/// each preceded by the separator since bFirst is forced to false. With a tab separator and
		/// type 3, a line reads 3, a tab, the key number and so on. Values come from the keyboard
		/// name, the row's item array by column index, or GetScaleInfo; any other tag returns
		/// InvalidTableName.
		/// </summary>
		private SlpErrCode WriteLineDataToFile(DataRow row, ArrayList aDbFieldList, StreamWriter streamWriter, bool bFirst, int nTypeOrPages, String sName)
		{
			string	sDelim = "";
			string	sQuote = "";

		    int nScaleId = 0;
			string sScaleName = "";

			streamWriter.Write(sDelim + nTypeOrPages.ToString() + sQuote );
			bFirst = false;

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
				// and a closing quote after it, for example ,"Apples".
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
				else if( dbField.m_nDataTableId == SlpDataTableId.Uni7Presets)
				{
					oField = row.ItemArray[dbField.m_nColumnIdx];
				}
				else if( dbField.m_nDataTableId == SlpDataTableId.TableError)
				{
					// The row's first column is used as the keyboard number; with no matching
					// scale, the outputs are 0 and an empty name.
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
					// An empty value is written as one space, still inside quotes for
					// comma-separated text.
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

				bFirst = false;
			}
			streamWriter.WriteLine( "" );

			return SlpErrCode.OK;
		}

		/// <summary>
		/// Removes the type column, then for each keyboard writes its key rows with the keyboard
		/// type first and its footer key rows with the footer key number first. Because it removes
		/// an entry from the caller's list, it must run only once per list built by
		/// IniExportFieldList.
		/// </summary>
		private SlpErrCode WriteKbdDataToFile(SlpDbTable uni7KdbTable, SlpDbTable uni7kbdKeysTable, SlpDbTable uni7SelfKdbTable, SlpDbTable uni7SelfKbdKeysTable,
			ArrayList aDbFieldList, StreamWriter streamWriter)
		{
			SlpErrCode  nResult = SlpErrCode.OK;
			DataTable	aDataTable;
			DataTable	aDataTableKeys;
			DataTable	aDataTableSelf;
			DataTable	aDataTableSelfKeys;
			bool		bColumnTitle = true;

			aDbFieldList.RemoveAt(0);	// skip the "Type" field

			// A keyboard number of zero or less reads every keyboard, even in single-keyboard
			// mode.
			if(m_ExportSettings.m_bIsSingleKeyboard == true && m_ExportSettings.m_nKeyboardNo > 0)
			{
				nResult = uni7KdbTable.Get( (long)(m_ExportSettings.m_nKeyboardNo), out aDataTable );
			}
			else
			{
				nResult = uni7KdbTable.Get( out aDataTable );
			}
			// With no keyboard rows, nothing beyond the titles is written and MissingRow is
			// returned.
			if ( aDataTable == null || aDataTable.Rows.Count <= 0)
			{
				return SlpErrCode.MissingRow;
			}

			//Export by iterating through the uni7kdb table
			foreach ( DataRow row in aDataTable.Rows )
			{
				int nUni7Kdb_KeyNo = Convert.ToInt32(row[0]);
				string	sUni7Kdb_Name = row[1].ToString();
				int nType = 0;
				// Any failure converting column 2, a null type included, leaves the type at 0; no
				// keyboard is filtered out by type here.
				try
				{
					nType = Convert.ToInt32(row[2]);
				}
				catch
				{
					nType = 0;
				}

				//Get the one entry in the skeyboard tables
				nResult = uni7kbdKeysTable.Get( nUni7Kdb_KeyNo, out aDataTableKeys );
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
					bColumnTitle = true;

					// bColumnTitle is true for every row, but WriteLineDataToFile ignores it and
					// always separates the columns after the leading type value.
					nResult = WriteLineDataToFile(rowKeys, aDbFieldList, streamWriter, bColumnTitle, nType, sUni7Kdb_Name);
					if (nResult != SlpErrCode.OK)
					{
						return nResult;
					}
				}

				// uni7kdb-self-footer
				nResult = uni7SelfKdbTable.Get( nUni7Kdb_KeyNo, out aDataTableSelf );
				if( nResult != SlpErrCode.OK )
				{
					return nResult;
				}
				// The footer part runs for every keyboard; without a footer header row no footer
				// lines are written, otherwise column 2 of its first row gives the number written
				// at the start of each footer line.
				if ( aDataTableSelf.Rows.Count > 0)
				{
					int nUni7Kdb_FooterKeyNo = Convert.ToInt32(aDataTableSelf.Rows[0][2]);

					nResult = uni7SelfKbdKeysTable.Get( nUni7Kdb_KeyNo, out aDataTableSelfKeys );
					if( nResult != SlpErrCode.OK )
					{
						return nResult;
					}
					foreach ( DataRow rowKeys in aDataTableSelfKeys.Rows )
					{
						bColumnTitle = true;
						// Footer key rows share the main column list, so their cells are read at
						// the same column indexes as key rows.
						nResult = WriteLineDataToFile(rowKeys, aDbFieldList, streamWriter, bColumnTitle, nUni7Kdb_FooterKeyNo, sUni7Kdb_Name);
						if (nResult != SlpErrCode.OK)
						{
							return nResult;
						}
					}
				}
			}
			return nResult;
		}

		/// <summary>
		/// Returns the first scale whose keyboard id matches, whatever its model; with no match the
		/// outputs are 0 and empty and it returns false.
		/// </summary>
		private bool GetScaleInfo( int nKeyNo, ref int nScaleId, ref string sScaleName )
		{
			nScaleId = 0;
			sScaleName = "";

			ArrayList aSlpScaleDefs = SlpApp.theApp.theSetup.m_ScaleSettings.m_aScaleDefs;

			foreach ( SlpScaleDef scaleDef in aSlpScaleDefs )
			{
				if(scaleDef.m_nKeyboardId == nKeyNo)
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
