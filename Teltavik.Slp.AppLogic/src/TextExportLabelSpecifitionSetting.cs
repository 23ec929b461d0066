/*
 * Writes label specification settings together with their label specifications to a delimited text
 * file, one line per specification row, with the owning settings row's columns repeated on each
 * line. DoLabelSpecifitionSettingExport checks permission, fetches both tables, builds the column
 * list with IniExportFieldList, opens the file in the selected encoding, writes an optional title
 * row and then calls WriteLabelSpecifitionDataToFile with the open writer. The column list fixes
 * both header order and cell order, and a settings row with no specifications still gets one line
 * whose specification cells are empty.
 */
using System;
using System.Collections;
using System.IO;
using System.Data;
using Microsoft.VisualBasic;

using Teltavik.Slp;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Setup;
using Teltavik.Slp.Resource;
using Teltavik.Slp.Utils;
namespace Teltavik.Slp.AppLogic
{

	public class TextExportLabelSpecifitionSetting:TextExport
	{
		/// <summary>
		/// Set from the exception caught in the export method and never cleared here.
		/// </summary>
		public string m_sErrorMsg = "";
		/// <summary>
		/// Column separator; not assigned in this class, and a comma also turns on double quotes
		/// for text cells.
		/// </summary>
		public string m_sDelim = "";

		public TextExportLabelSpecifitionSetting(SlpClient slpClient,SlpSetupExport exportSettings):base(slpClient,exportSettings)
		{
		}

		/// <summary>
		/// Output all LableSpecifition to a csv file
		/// </summary>
		public SlpErrCode DoLabelSpecifitionSettingExport(ExportProgressShow progress)
		{
			SlpErrCode nErr = SlpErrCode.OK;
			string sMsg = "";
			FileStream fs = null;
			StreamWriter sw = null ;
			SlpDbTable pLabelSpecifitionSettingDbTable = null;
			SlpDbTable pLabelSpecifitionDbTable = null;
			System.Collections.ArrayList aDbFieldList = null;
			bool bFirst = false;
			// Checked before any file is opened, so a refused export leaves an existing file as it
			// was.
			if( m_SlpClient.IsDataUpdateSupported( (SlpDataTableId)m_ExportSettings.m_nExportData ) == false )
			{
				return SlpErrCode.OperationNotAllowed;				
			}
			try
			{
				pLabelSpecifitionSettingDbTable = m_SlpClient.GetTable( SlpDataTableId.LabelSpecificationSettings );
				if( pLabelSpecifitionSettingDbTable == null )
				{
					throw new Exception(string.Format( "m_SlpClient.GetTable({0}) returned null" , m_ExportSettings.m_nExportData ));
				}
				pLabelSpecifitionDbTable = m_SlpClient.GetTable( SlpDataTableId.LabelSpecifications );
				if( pLabelSpecifitionDbTable == null )
				{
					throw new Exception(string.Format( "m_SlpClient.GetTable({0}) returned null" , m_ExportSettings.m_nExportData ));
				}

				// Output Start EventLog
				sMsg = ResourceManage.GetString("LogTextExport");
				sMsg = string.Format(sMsg,m_SlpClient.m_sUserName,
					SlpUtils.GetSlpDataTableName((SlpDataTableId)m_ExportSettings.m_nExportData),
					m_ExportSettings.m_sFilePath);
				SlpClient.m_EventLog.LogMessage(sMsg);
				m_SlpClient.WriteServerLog(sMsg);

				//Initialization field list for export
				IniExportFieldList(pLabelSpecifitionSettingDbTable, pLabelSpecifitionDbTable, out aDbFieldList);
				// An empty column list raises here, before the output file is created.
				if (aDbFieldList.Count <= 0)
				{
					throw new Exception(string.Format("Initialization field list is failed {0}",aDbFieldList.Count ));
				}
				// FileMode.Create truncates an existing file, so a later failure leaves a partial
				// file.
				fs = new FileStream(m_ExportSettings.m_sFilePath ,System.IO.FileMode.Create, System.IO.FileAccess.Write,System.IO.FileShare.Write);
				System.Text.Encoding encoding  = null;
				if( SlpUtils.IsExportImportByUTF8() == true )
				{
					encoding = System.Text.Encoding.UTF8;
				}
				else if( SlpUtils.IsExportImportByUniCode() == true )
				{
					encoding = System.Text.Encoding.Unicode;
				}
				else
				{
					encoding = SlpDescTextUtils.GetEncoding(SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion);
				}
				sw = new System.IO.StreamWriter(fs,encoding);

				// The title row uses the same column list and delimiter rule as the data rows, so
				// the headers line up with the cells.
				if (m_ExportSettings.m_bColumnTitles == true && aDbFieldList != null)
				{
					bFirst = true; // SPC-3493.
					// Write out the Column Titles if needed
					for(int i = 0;i<aDbFieldList.Count;i++)
					{
						SlpDbField field = (SlpDbField)aDbFieldList[i];
						if (field.m_nType == dbType.dbText && m_ExportSettings.IsLineByLine == true )
						{
							// SPC-3493.
							OutputLineByLineTitles( bFirst , m_sDelim , sw );
						}
						else if (bFirst)
						{
							sw.Write(field.m_sName);
						}
						else
						{
							sw.Write(m_sDelim + field.m_sName);
						}
						bFirst = false;
					}
					sw.WriteLine("");
				}

				//Outpout Table Data
				nErr = WriteLabelSpecifitionDataToFile(pLabelSpecifitionSettingDbTable, pLabelSpecifitionDbTable,aDbFieldList,sw);

			}
			catch(Exception e)
			{
				// A failed specification Get throws a message-less Exception that lands here and
				// maps to DbUpdateError.
				if (nErr == SlpErrCode.OK)
				{
					nErr = SlpErrCode.DbUpdateError;
				}
				SlpClient.m_EventLog.LogException(e);
				this.m_sErrorMsg = e.Message;
			}
			finally
			{
				// The writer is closed before the stream so buffered text is flushed first.
				if (sw != null) sw.Close();
				if (fs != null) fs.Close();
			}

			if (nErr != SlpErrCode.OK)
			{
				sMsg = ResourceManage.GetString("LogTextExportError");
				sMsg = string.Format(sMsg,SlpUtils.GetErrorMessage(nErr));
				SlpClient.m_EventLog.LogMessage(sMsg);
				m_SlpClient.WriteServerLog(sMsg);
			}
			return(nErr);

		}
		/// <summary>
		/// Initialization field list for export
		/// </summary>
		private void IniExportFieldList(SlpDbTable _LabelSpecifitionSettingTable,SlpDbTable _LabelSpecifitionTable,
			out System.Collections.ArrayList _FieldList)
		{
			// Settings columns come first, index 0 included, followed by specification columns,
			// which gives the header order.
			_FieldList = new System.Collections.ArrayList();
			_FieldList.Clear();
			SlpDbFieldExtend field = null;
			SlpDbField tempField= null;
			for (int i = 0; i < _LabelSpecifitionSettingTable.m_aFields.Count; i++)
			{
				tempField = (SlpDbField)_LabelSpecifitionSettingTable.m_aFields[i];
				field = new SlpDbFieldExtend(tempField.m_sName,tempField.m_nType,
					tempField.m_nFieldId,tempField.m_nSize);
				field.m_nColumnIdx = tempField.m_nColumnIdx;  
				field.m_nDataTableId = SlpDataTableId.LabelSpecificationSettings;
				_FieldList.Add(field);
			}

			foreach (SlpDbField kbdField in _LabelSpecifitionTable.m_aFields)
			{
				// GroupNo is dropped by exact name match.
				if (kbdField.m_sName != "GroupNo")
				{
					field = new SlpDbFieldExtend(kbdField.m_sName,kbdField.m_nType,
						kbdField.m_nFieldId ,kbdField.m_nSize);
					field.m_nColumnIdx = kbdField.m_nColumnIdx;  
					field.m_nDataTableId = SlpDataTableId.LabelSpecifications;
					_FieldList.Add(field);
				}
			}


		}
		//Export data to text file
		private SlpErrCode WriteLabelSpecifitionDataToFile(SlpDbTable _LabelSpecifitionSettingTable,
			SlpDbTable _LabelSpecifitionTable,
			System.Collections.ArrayList _FieldList,
			StreamWriter streamWriter)
		{

			SlpErrCode nErr = SlpErrCode.OK;
			DataTable Ds = null;
			DataTable DtLabelSpecifition = null;
			object val;
			string sTemp = "";
			bool bFirst = false;

			// A failed settings read returns its code directly, after any title row was already
			// written.
			nErr = _LabelSpecifitionSettingTable.Get(out Ds);
			if (nErr!= SlpErrCode.OK)
			{
				return nErr;
			}
			foreach(DataRow dr in Ds.Rows)
			{
				// The first column, parsed from its text, is the key for the specification lookup;
				// non-numeric text throws and ends as DbUpdateError.
				int nKey = Convert.ToInt32(dr.ItemArray[0].ToString());
				_LabelSpecifitionSettingTable.GetStringValue(Ds.Rows[0], 1);	// Set Name

				nErr = _LabelSpecifitionTable.Get(nKey,out DtLabelSpecifition);
				if (nErr != SlpErrCode.OK)
				{
					throw new Exception();
				}				
				if (DtLabelSpecifition.Rows.Count > 0)
				{
					foreach(DataRow dr1 in DtLabelSpecifition.Rows)
					{
						bFirst = true;
						foreach(SlpDbFieldExtend field in _FieldList)
						{
							// A negative column index emits nothing, not even a delimiter.
							if (field.m_nColumnIdx >= 0)
							{
								if (bFirst)
								{
									sTemp = "";
								}
								else
								{
									sTemp = m_sDelim;
								}
								string sTemp1 = "";
								if (m_sDelim == ",")
								{
									if (field.m_nType == dbType.dbText || field.m_nType == dbType.dbText)
									{
										sTemp = sTemp + "\"";
										sTemp1 = sTemp1 + "\"";
									}
								}
								// Settings columns read the settings row dr and specification
								// columns read dr1, so settings values repeat on every
								// specification line.
								if (field.m_nDataTableId == SlpDataTableId.LabelSpecificationSettings)
								{
									val = dr.ItemArray[field.m_nColumnIdx];
								}
								else if (field.m_nDataTableId == SlpDataTableId.LabelSpecifications)
								{
									val = dr1.ItemArray[field.m_nColumnIdx];
								}
								else
								{
									return SlpErrCode.InternalSoftError;
								}
								// SPC-3493.
								if (field.m_nType == dbType.dbText && m_ExportSettings.IsLineByLine == true )
								{
									// The (string) cast needs a string value; a DBNull in such a
									// column throws InvalidCastException and ends as
									// DbUpdateError.
									OutputLineByLineValue(bFirst, m_sDelim, streamWriter, (string)val ); 
								}
								else
								{
									// SPC-3483
									streamWriter.Write(sTemp + val.ToString() + sTemp1);
								}
								bFirst = false;
							}
						}
						streamWriter.WriteLine("");
					}
				}
				else
				{
					// A settings row with no specifications still writes exactly one line.
					bFirst = true;
					foreach(SlpDbFieldExtend field in _FieldList)
					{
						if (field.m_nColumnIdx >= 0)
						{
							if (bFirst)
							{
								sTemp = "";
							}
							else
							{
								sTemp = m_sDelim;
							}
							string sTemp1 = "";
							if (m_sDelim == ",")
							{
								if (field.m_nType == dbType.dbText || field.m_nType == dbType.dbText)
								{
									sTemp = sTemp + "\"";
									sTemp1 = sTemp1 + "\"";
								}
							}
							if (field.m_nDataTableId == SlpDataTableId.LabelSpecificationSettings)
							{
								val = dr.ItemArray[field.m_nColumnIdx];
							}
							else if (field.m_nDataTableId == SlpDataTableId.LabelSpecifications)
							{
								// Specification cells are empty here; with a comma separator a
								// text cell becomes "".
								val = "";
							}
							else
							{
								return SlpErrCode.InternalSoftError;
							}
							// SPC-3493.
							if (field.m_nType == dbType.dbText  && m_ExportSettings.IsLineByLine == true )
							{
								OutputLineByLineValue(bFirst, m_sDelim, streamWriter, (string)val); 
							}
							else
							{
								streamWriter.Write(sTemp + val.ToString() + sTemp1);
							}
							bFirst = false;
						}
					}
					streamWriter.WriteLine("");
				}
			}

			// Reaching here means every Get returned OK, so nErr is OK.
			return(nErr);

		}
	}
}
