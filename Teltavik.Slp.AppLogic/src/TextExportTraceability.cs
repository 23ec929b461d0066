/*
 * Writes traceability records to a delimited text file, one line per traceability data row joined
 * to its parent record. DoTraceabilityExport loads the Traceability and TraceabilityData tables,
 * gets a fixed column order from GetExportFieldList, opens the file and writes an optional title
 * line. WriteToFile then sorts the parent rows, fetches each parent's child rows by a three-part
 * key and builds every line through GetValue. A parent without child rows still produces one line,
 * and errors are logged and returned as a status code.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;

using Teltavik.Slp;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Setup;
using Teltavik.Slp.Utils;
using Teltavik.Slp.Resource;

namespace Teltavik.Slp.AppLogic
{
    public class TextExportTraceability : TextExport
    {
        /// <summary>
        /// Message of the last caught exception; only the catch block assigns it.
        /// </summary>
        public string m_sErrorMsg = "";
        /// <summary>
        /// Column separator set by the caller; text quoting in GetValue does not depend on it.
        /// </summary>
        public string m_sDelim = ""; // delimiter char        

        #region Constructors
        public TextExportTraceability(SlpClient slpClient, SlpSetupExport exportSettings)
            : base(slpClient, exportSettings)
        {
            
        }
        #endregion///Constructors

        /// <summary>
        /// Export StandardTable
        /// </summary>
        public SlpErrCode DoTraceabilityExport(ExportProgressShow progress)
        {
            SlpErrCode code = SlpErrCode.OK;
            string strWrite = null;
            FileStream fileStream = null;
            StreamWriter streamWriter = null;
            SlpDbTable table = null;
            SlpDbTable childTable = null;
            ArrayList aDbFieldList = null;

            // Uses the table id from the export settings, so an unsupported table returns before
            // any file or log line is created.
            if (!m_SlpClient.IsDataUpdateSupported((SlpDataTableId)m_ExportSettings.m_nExportData))
            {
                return SlpErrCode.OperationNotSupported;
            }

            try
            {                
                table = m_SlpClient.GetTable(SlpDataTableId.Traceability);
                if (table == null)
                {
                    throw new Exception(string.Format("m_SlpClient.GetTable({0}) returned null", 
						m_ExportSettings.m_nExportData));
                }
                childTable = m_SlpClient.GetTable(SlpDataTableId.TraceabilityData);
                if (childTable == null)
                {
                    throw new Exception(string.Format("m_SlpClient.GetTable({0}) returned null", 
						m_ExportSettings.m_nExportData));
                }
                
                strWrite = ResourceManage.GetString("LogTextExport");
                strWrite = String.Format(strWrite, 
                                  m_SlpClient.m_sUserName,
                                  SlpUtils.GetSlpDataTableName((SlpDataTableId)m_ExportSettings.m_nExportData),
                                  m_ExportSettings.m_sFilePath);
                SlpClient.m_EventLog.LogMessage(strWrite);
                m_SlpClient.WriteServerLog(strWrite);

				// The order set here is used unchanged for the title line and for every data line.
				GetExportFieldList(table, childTable, out aDbFieldList);
                if (aDbFieldList.Count <= 0)
                {
                    throw new Exception(string.Format("Initialization field list is failed {0}", 
						aDbFieldList.Count));
                }

                fileStream = new FileStream(m_ExportSettings.m_sFilePath, 
										FileMode.Create, 
										FileAccess.Write, FileShare.Write);
				// The encoding is chosen as in the scheme export: UTF-8, then UTF-16, otherwise
				// the code page for the country version.
				Encoding uniEncoding = null;
				if (SlpUtils.IsExportImportByUTF8 ())
				{
					uniEncoding = Encoding.UTF8;
				}
				else if (SlpUtils.IsExportImportByUniCode ())
				{
					uniEncoding = Encoding.Unicode;
				}
				else
				{
					uniEncoding = SlpDescTextUtils.GetEncoding(SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion);
				}
                streamWriter = new StreamWriter(fileStream, uniEncoding);

                //Write Column Caption
                //
                if (m_ExportSettings.m_bColumnTitles 
					&& aDbFieldList != null)
                {
					// Titles are plain field names joined by the delimiter, without quoting.
					bool bFirst = true;
                    for (int i = 0; i < aDbFieldList.Count; i++)
                    {
						if (bFirst)
						{
							streamWriter.Write(((SlpDbFieldExtend)(aDbFieldList[i])).m_sName);
						}
						else
						{
							streamWriter.Write(m_sDelim + ((SlpDbFieldExtend)(aDbFieldList[i])).m_sName);
						}
						bFirst = false;
					}

                    streamWriter.WriteLine("");
                }
                
                //Export Data
                //
                code = WriteToFile(table, childTable, aDbFieldList, streamWriter);
            }
            catch (Exception e)
            {
				// Every exception arrives here with code still OK, so it is reported as
				// FileNotExist.
				if (code == SlpErrCode.OK)
				{
					code = SlpErrCode.FileNotExist;
				}
                SlpClient.m_EventLog.LogException(e);
                m_sErrorMsg = e.Message;
            }
            finally
            {
                // Closing the writer first flushes its buffer into the stream.
                if (streamWriter != null)
                {
                    streamWriter.Close();
                }
                if (fileStream != null)
                {
                    fileStream.Close();
                }
            }

			if (code != SlpErrCode.OK)
			{
				strWrite = ResourceManage.GetString("LogTextExportError");
				strWrite = String.Format(strWrite, SlpUtils.GetErrorMessage(code));
				SlpClient.m_EventLog.LogMessage(strWrite);
				m_SlpClient.WriteServerLog(strWrite);
			}

			return code;            
        }

        /// <summary>
        /// Get field list to export
        /// </summary>
        /// <param name="table"></param>
        /// <param name="childTable"></param>
        /// <param name="aDbFieldList"></param>
        private void GetExportFieldList(SlpDbTable table, SlpDbTable childTable,
										out ArrayList  aDbFieldList)
        {
            // Fixed order: lot number, GTIN and scheme number from the parent, then unit number
            // from the child. After that come parent fields from CARCASSWEIGHT and child fields
            // from ENABLEFLAG, each range ending before its _END marker. Each entry records its
            // source table so WriteToFile can choose which row to read.
            aDbFieldList = new ArrayList();
			SlpDbFieldExtend tmpField = null;

			tmpField = new SlpDbFieldExtend(SlpDataTableId.Traceability, 
											table.GetField((int)SlpApp.TRACEABILITY_FIELDS.LOTNO));
			aDbFieldList.Add(tmpField);

			tmpField = new SlpDbFieldExtend(SlpDataTableId.Traceability, 
											table.GetField((int)SlpApp.TRACEABILITY_FIELDS.GTIN));
			aDbFieldList.Add(tmpField);

			tmpField = new SlpDbFieldExtend(SlpDataTableId.Traceability, 
											table.GetField((int)SlpApp.TRACEABILITY_FIELDS.SCHEMENO));
			aDbFieldList.Add(tmpField);

			tmpField = new SlpDbFieldExtend(SlpDataTableId.TraceabilityData, 
											childTable.GetField((int)SlpApp.TRACEABILITYDATA_FIELDS.UNITNO));
			aDbFieldList.Add(tmpField);

			for (int i = (int)SlpApp.TRACEABILITY_FIELDS.CARCASSWEIGHT; 
				i < (int)SlpApp.TRACEABILITY_FIELDS.TRACEABILITY_FIELDS_END; i++)
			{
				tmpField = new SlpDbFieldExtend(SlpDataTableId.Traceability, 
												table.GetField(i));
				aDbFieldList.Add(tmpField);
			}

			for (int i = (int)SlpApp.TRACEABILITYDATA_FIELDS.ENABLEFLAG; 
				 i < (int)SlpApp.TRACEABILITYDATA_FIELDS.TRACEABILITYDATA_FIELDS_END; i++)
			{
				tmpField = new SlpDbFieldExtend(SlpDataTableId.TraceabilityData, 
												childTable.GetField(i));
				aDbFieldList.Add(tmpField);
			}
		}        

		private SlpErrCode WriteToFile(SlpDbTable table, SlpDbTable childTable,
							  ArrayList  aDbFieldList, StreamWriter streamWriter)
        {
            SlpErrCode code = SlpErrCode.OK;
            DataTable tableData = null;
			DataTable tableDataChild = null;
			ArrayList aKeyData = null;
			DataRow rowData = null;
			DataRow rowDataChild = null;
			bool bFirst = false;
			string sLine = string.Empty;
			SlpDbFieldExtend tmpField = null;

			// This Get's status is what the method returns; the child lookups below do not change
			// it.
			code = table.Get(out tableData);
			if (tableData == null || tableData.Rows.Count <= 0)
			{
				return SlpErrCode.MissingRow;
			}

			//Ordered by PartStdName, PartStdDescription, PartStdItemCode
			var tableRows = tableData.AsEnumerable ().OrderBy(e => e[0]).ThenBy(e => e[1]).ThenBy(e => e[2]).ToList();

			// Rows are processed in the order sorted by the values of the first three columns.
			for(int tableIndex = 0; tableIndex < tableRows.Count; tableIndex++ )
			{
				rowData = tableRows[tableIndex];

				// The child key is lot number and GTIN read as text plus scheme number read as a
				// number, in that order.
				aKeyData = new ArrayList();
				aKeyData.Add(table.GetStringValue(rowData, (int)SlpApp.TRACEABILITY_FIELDS.LOTNO));
				aKeyData.Add(table.GetStringValue(rowData, (int)SlpApp.TRACEABILITY_FIELDS.GTIN));
				aKeyData.Add(table.GetNumericValue(rowData, (int)SlpApp.TRACEABILITY_FIELDS.SCHEMENO));

				childTable.Get(aKeyData, out tableDataChild);

				// Each child row produces one line, and the parent columns repeat on every line.
				if (tableDataChild != null && tableDataChild.Rows.Count > 0)
				{
					for(int tableChildIndex = 0; tableChildIndex < tableDataChild.Rows.Count; tableChildIndex++)
					{
						rowDataChild = tableDataChild.Rows[tableChildIndex];
						bFirst = true;
						// sLine restarts at the first field and grows by delimiter plus value,
						// then is written whole once the field loop ends.
						for (int i = 0; i < aDbFieldList.Count; i++)
						{
							tmpField = ((SlpDbFieldExtend)aDbFieldList[i]);
							if (bFirst)
							{
								sLine = string.Empty;
							}
							else
							{
								sLine = sLine + m_sDelim;
							}

							if (tmpField.m_nDataTableId == SlpDataTableId.Traceability)
							{
								sLine = sLine + GetValue(rowData, tmpField);
							}
							else if (tmpField.m_nDataTableId == SlpDataTableId.TraceabilityData)
							{
								sLine = sLine + GetValue(rowDataChild, tmpField);
							}
							
							bFirst = false;
						}
						streamWriter.WriteLine(sLine);
					}
				}
				else
				{
					// A parent without child rows still gets one line: parent columns are filled,
					// UNITNO is written as 1 and other child columns stay empty between
					// delimiters. Example: with "," and text fields LOTNO "L7" and GTIN "123",
					// plus scheme number 4, the line starts "L7","123",4,1.
					bFirst = true;
					for (int i = 0; i < aDbFieldList.Count; i++)
					{
						tmpField = ((SlpDbFieldExtend)aDbFieldList[i]);
						if (bFirst)
						{
							sLine = string.Empty;
						}
						else
						{
							sLine = sLine + m_sDelim;
						}

						if (tmpField.m_nDataTableId == SlpDataTableId.Traceability)
						{
							sLine = sLine + GetValue(rowData, tmpField);
						}
						else if (tmpField.m_nDataTableId == SlpDataTableId.TraceabilityData 
							&& tmpField.m_nFieldId == (int)SlpApp.TRACEABILITYDATA_FIELDS.UNITNO)
						{
							sLine = sLine + "1";
						}

						bFirst = false;
					}
					streamWriter.WriteLine(sLine);
				}
			}

            return code;
        }

		private string GetValue(DataRow row, SlpDbFieldExtend field)
		{
			// The row is indexed by the field id, not a column index, and text values are wrapped
			// in double quotes whatever the delimiter; other types are written with ToString.
			string val = string.Empty;

			dbType type = field.m_nType;
			if (type == dbType.dbText ||
				type == dbType.dbText)
			{
				val = "\"" + row[field.m_nFieldId].ToString() + "\"";
			}
			else
			{
				val = row[field.m_nFieldId].ToString();
			}

			return val;
		}
    }
}
