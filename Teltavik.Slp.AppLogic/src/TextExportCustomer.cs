/*
 * Exports every customer to a delimited text file as one line per customer, followed by a fixed
 * block of 50 item slots. DoCustomerExport checks support, fetches the customer and customer-item
 * tables, logs the start, opens the file in the configured encoding, writes a header built from
 * the CUSTOMER_FIELDS and CUSTOMER_ITEMS_FIELDS enum names, and then calls WriteToFile for the
 * data lines. The header and data loops use the same bounds, so each line has the same column
 * count. Exceptions are reported as InternalSoftError with m_sErrorMsg set, and the streams are
 * closed in the finally block.
 */
using Teltavik.Slp.Resource;
using Teltavik.Slp.Setup;
using Teltavik.Slp.Utils;
using Teltavik.Slp.SlpApp;
using System;
using System.Data;
using System.IO;
using System.Text;
using Teltavik.Slp.ScaleDb;

namespace Teltavik.Slp.AppLogic
{
	/// <summary>
	/// クラス　TextExportCustomer
	/// </summary>
	public class TextExportCustomer: TextExport
	{
		/// <summary>
		/// Holds the message of the last exception caught by DoCustomerExport; it stays empty when
		/// no exception occurs.
		/// </summary>
		public string m_sErrorMsg = "";
		/// <summary>
		/// Column separator, which must be set before exporting; unlike the cassette export, text
		/// values are quoted whatever its value.
		/// </summary>
		public string m_sDelim = "";
		public TextExportCustomer(SlpClient slpClient, SlpSetupExport exportSettings)
			: base(slpClient, exportSettings)
		{
		}
		#region パブリック メソッド
		/// <summary>
		/// スケールの顧客情報をテキスト出力します
		/// </summary>
		public SlpErrCode DoCustomerExport(ExportProgressShow progress)
		{
			SlpErrCode nErrCode = 0;
			string sLogMsg;
			FileStream fs = null;
			StreamWriter stFSW = null;

			SlpDbTable customerTable = null;
			SlpDbTable customerItemTable = null;

			if (!m_SlpClient.IsDataUpdateSupported(SlpDataTableId.Customer))
			{
				return SlpErrCode.OperationNotSupported;
			}

			try
			{
				customerTable = m_SlpClient.GetTable(SlpDataTableId.Customer);
				if (customerTable == null)
				{
					throw new Exception(string.Format("m_SlpClient.GetTable({0}) returned null", m_ExportSettings.m_nExportData));
				}
				customerItemTable = m_SlpClient.GetTable(SlpDataTableId.CustomerItems);
				if (customerItemTable == null)
				{
					throw new Exception(string.Format("m_SlpClient.GetTable({0}) returned null", m_ExportSettings.m_nExportData));
				}

                sLogMsg = ResourceManage.GetString("LogTextExport");
                sLogMsg = string.Format(sLogMsg, m_SlpClient.m_sUserName, SlpUtils.GetSlpDataTableName((SlpDataTableId)m_ExportSettings.m_nExportData), m_ExportSettings.m_sFilePath);
                SlpClient.m_EventLog.LogMessage(sLogMsg);
                m_SlpClient.WriteServerLog(sLogMsg);
                //FileStreamオブジェクトの作成
                fs = new FileStream(m_ExportSettings.m_sFilePath, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.Write);
				Encoding encoding = null;
				if (SlpUtils.IsExportImportByUTF8())
				{
					encoding = Encoding.UTF8;
				}
				else if (SlpUtils.IsExportImportByUniCode())
				{
					encoding = Encoding.Unicode;
				}
				else
				{
					encoding = SlpDescTextUtils.GetEncoding(SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion);
				}
				//StreamWriterオブジェクトの作成
				stFSW = new StreamWriter(fs, encoding);

				// The header is written on every run, regardless of m_bColumnTitles; customer
				// columns use the enum names in enum order, up to but not including the end
				// marker.
				bool EOR = true;
				string strTemp = string.Empty;
				// ヘッダー書き込み
				for (int i = 0; i < (int)CUSTOMER_FIELDS.CUSTOMER_FIELDS_END; i++)
				{
					strTemp = ((CUSTOMER_FIELDS)i).ToString();
					if (EOR)
					{
						stFSW.Write(strTemp);
					}
					else
					{
						stFSW.Write(m_sDelim + strTemp);
					}
					EOR = false;
				}
				// Then come 50 groups of item column names, each suffixed with its two-digit slot
				// number, such as SEQNO01 through SEQNO50. Every item name is preceded by the
				// separator because the customer columns come first.
				for (int i = 1; i <= (int)50; i++)
				{
					for (int j = (int)CUSTOMER_ITEMS_FIELDS.SEQNO; j < (int)CUSTOMER_ITEMS_FIELDS.CUSTOMER_ITEMS_FIELDS_END; j++)
					{
						strTemp = ((CUSTOMER_ITEMS_FIELDS)j).ToString() + i.ToString().PadLeft(2, '0');
						stFSW.Write(m_sDelim + strTemp);
					}
				}
				stFSW.WriteLine("");

				// A MissingRow result still leaves the header line in the file.
				nErrCode = this.WriteToFile(customerTable, customerItemTable, stFSW);
			}
			catch (Exception e)
			{
				if (nErrCode == SlpErrCode.OK)
				{
					nErrCode = SlpErrCode.InternalSoftError;
				}

				SlpClient.m_EventLog.LogException(e);
				m_sErrorMsg = e.Message;
			}
			finally
			{
				//ファイルを閉じる
				if (stFSW != null)
					stFSW.Close();
				if (fs != null)
					fs.Close();
			}

			if (nErrCode != SlpErrCode.OK)
			{
				sLogMsg = ResourceManage.GetString("LogTextExportError");
				sLogMsg = string.Format(sLogMsg, SlpUtils.GetErrorMessage(nErrCode));
				SlpClient.m_EventLog.LogMessage(sLogMsg);
				m_SlpClient.WriteServerLog(sLogMsg);
			}
			return nErrCode;
		}
		#endregion

		#region プライベート メソッド

		/// <summary>
		/// スケールの顧客情報をテキストファイルに吐き出します
		/// </summary>
		private SlpErrCode WriteToFile(SlpDbTable customerTable, SlpDbTable customerItemsTable, StreamWriter streamWriter)
		{
			// For each customer row, writes the customer columns and then 50 item slots, looking
			// up the customer's items by its record number.
			SlpErrCode nErrCode = SlpErrCode.OK;
			DataTable dtCustomer = null;
			DataTable dtCustomerItems = null;

			//変数宣言
			bool EOR;
			long key;
			string formatOutputString = string.Empty;

			nErrCode = customerTable.Get(out dtCustomer);
			// Success is judged by the returned DataTable: a null or empty customer table gives
			// MissingRow.
			if (dtCustomer == null || dtCustomer.Rows.Count <= 0)
			{
				return SlpErrCode.MissingRow;
			}

			foreach (DataRow r in dtCustomer.Rows)
			{
				EOR = true;
				key = customerTable.GetRecordNo(r);
				customerItemsTable.Get(key, out dtCustomerItems);

				// Customer column i is read from ItemArray[i], and its type comes from
				// m_aFields[i]; text values are always quoted, so with a tab separator a
				// second-column name ABC becomes a tab followed by "ABC".
				for (int i = 0; i < (int)CUSTOMER_FIELDS.CUSTOMER_FIELDS_END; i++)
				{
					//データを編集してファイルに書き込む
					// ヘッダー情報
					if (EOR)
					{
						formatOutputString = string.Empty;
					}
					else
					{
						formatOutputString = m_sDelim;
					}
					SlpDbField dbfield = (SlpDbField)customerTable.m_aFields[i];
					if ((dbType.dbText == dbfield.m_nType) || (dbType.dbText == dbfield.m_nType))
					{
						formatOutputString = formatOutputString + "\"" + r.ItemArray[i].ToString() + "\"";
					}
					else
					{
						formatOutputString += r.ItemArray[i].ToString();
					}
					streamWriter.Write(formatOutputString);
					EOR = false;
				}

				// アイテム情報書き込み
				for (int i = 0; i < 50; i++)
				{
					// Slot i uses the i-th item row; slots past the item count write only the
					// separator. For example, three items fill slots 1–3 and leave slots 4–50 as
					// empty columns, and items beyond the 50th are not written.
					for (int j = (int)CUSTOMER_ITEMS_FIELDS.SEQNO; j < (int)CUSTOMER_ITEMS_FIELDS.CUSTOMER_ITEMS_FIELDS_END; j++)
					{
						formatOutputString = m_sDelim;
						if (i < dtCustomerItems.Rows.Count)
						{
							SlpDbField dbfield = (SlpDbField)customerItemsTable.m_aFields[j];
							if ((dbType.dbText == dbfield.m_nType) || (dbType.dbText == dbfield.m_nType))
							{
								formatOutputString = formatOutputString + "\"" + dtCustomerItems.Rows[i].ItemArray[j].ToString() + "\"";
							}
							else
							{
								formatOutputString += dtCustomerItems.Rows[i].ItemArray[j].ToString();
							}
						}
						streamWriter.Write(formatOutputString);
					}
				}
				streamWriter.WriteLine();
			}
			return nErrCode;
		}
		#endregion

	}
}
