/*
 * Exports the exchange rate table to a text file with a one-column header and one line per row
 * holding the rate as a decimal number. DoExchangeRateExport checks support, fetches the table,
 * logs the start, creates the file with the chosen encoding and writes the header, then calls
 * WriteToFile. Exceptions become InternalSoftError, and any non-OK result is logged after the
 * writer and file are closed.
 */
using System;
using System.Text;
using System.IO;
using System.Data;

namespace Teltavik.Slp.AppLogic
{
	/*
	Titre de colonne
	Clé Nom	Type		Remarque
	ExchangeRate	Num	1/1 		Pas d’unité de devise (0=1/1). Cette unité de devise est changée vers l’unité de devise standard de la balance. Par exemple : Si =3, la valeur est changée à 0.001. 
  */

	public class TextExportExchangeRate : TextExport
	{
		/// <summary>
		/// Set only in the catch block of DoExchangeRateExport to the caught exception's message.
		/// </summary>
		public string	m_sErrorMsg = "";
		public string	m_sDelim = "";

		public TextExportExchangeRate(SlpClient slpClient, Setup.SlpSetupExport exportSettings)
			: base(slpClient, exportSettings)
		{
		}


		public Setup.SlpErrCode DoExchangeRateExport(ExportProgressShow progress)
		{
			Setup.SlpErrCode	nRetVal = Setup.SlpErrCode.OK;
			String				strLogMsg;
			FileStream			outFile = null;
			StreamWriter		streamWriter = null;
			ScaleDb.SlpDbTable	exchangeRateTable = null; //main database table with exchange rate data

			// Support is checked for the table id taken from the export settings, before the file
			// is created.
			if (!m_SlpClient.IsDataUpdateSupported((Setup.SlpDataTableId)m_ExportSettings.m_nExportData))
			{
				return Setup.SlpErrCode.OperationNotSupported;
			}

			try
			{
				exchangeRateTable = m_SlpClient.GetTable(Setup.SlpDataTableId.ExchangeRate);
				if (exchangeRateTable == null)
					throw new Exception("m_SlpClient.GetTable(" + m_ExportSettings.m_nExportData + ") returned null");


				strLogMsg = Resource.ResourceManage.GetString("LogTextExport");
				strLogMsg = String.Format(strLogMsg, m_SlpClient.m_sUserName, Utils.SlpUtils.GetSlpDataTableName((Setup.SlpDataTableId)m_ExportSettings.m_nExportData), m_ExportSettings.m_sFilePath);
				SlpClient.m_EventLog.LogMessage(strLogMsg);
				m_SlpClient.WriteServerLog(strLogMsg);


				outFile = new FileStream(m_ExportSettings.m_sFilePath, FileMode.Create, FileAccess.Write, FileShare.Write);
				Encoding encdg = null;
				if (Utils.SlpUtils.IsExportImportByUTF8())
					encdg = Encoding.UTF8;
				else if (Utils.SlpUtils.IsExportImportByUniCode())
					encdg = Encoding.Unicode;
				else
					encdg = Utils.SlpDescTextUtils.GetEncoding(SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion);
				
				streamWriter = new StreamWriter(outFile, encdg);


				String	value = String.Empty;

				// table header
				value = SlpApp.EXCHANGERATE_FIELDS.EXCHANGERATE.ToString();
				// Only the EXCHANGERATE field name is written as the header; the decimal position
				// has no column of its own because it is folded into the written value.
				streamWriter.Write(value);
				streamWriter.WriteLine("");
				
				nRetVal = WriteToFile(exchangeRateTable, streamWriter);

			}
			catch (Exception ex)
			{
				if (nRetVal == Setup.SlpErrCode.OK)
					nRetVal = Setup.SlpErrCode.InternalSoftError;

				SlpClient.m_EventLog.LogException(ex);
				m_sErrorMsg = ex.Message;
			}
			finally
			{
				if (streamWriter != null)
					streamWriter.Close();

				if (outFile != null)
					outFile.Close();
			}

			if (nRetVal != Setup.SlpErrCode.OK)
			{
				strLogMsg = Resource.ResourceManage.GetString("LogTextExportError");
				strLogMsg = String.Format(strLogMsg, Utils.SlpUtils.GetErrorMessage(nRetVal));
				SlpClient.m_EventLog.LogMessage(strLogMsg);
				m_SlpClient.WriteServerLog(strLogMsg);

			}

			return nRetVal;
		}

		/// <summary>
		/// Scales each stored integer rate by its own decimal position and writes one value per
		/// line. Returns ExcludedByProfile when there are no rows, which leaves a file holding only
		/// the header.
		/// </summary>
		private Setup.SlpErrCode WriteToFile(ScaleDb.SlpDbTable exchangeRateTable, StreamWriter streamWriter)
		{
			Setup.SlpErrCode	nRetVal = Setup.SlpErrCode.OK;
			DataTable			dataTable = null;
			int					iExchangeRate			= 0;
			int					iExchangeRateDecimals	= 0;
			double				fExchangeRate			= 0;
			String				strExchangeRate			= string.Empty;

			nRetVal = exchangeRateTable.Get(out dataTable);
			if ((dataTable == null) || (dataTable.Rows.Count <= 0))
				return Setup.SlpErrCode.ExcludedByProfile;

			foreach (DataRow dataRow in dataTable.Rows)
			{
				// Both columns are read by enum position from ItemArray and unboxed as int. A
				// stored value of any other type throws InvalidCastException, which
				// DoExchangeRateExport turns into InternalSoftError.
				iExchangeRate			= (int)dataRow.ItemArray[(int)SlpApp.EXCHANGERATE_FIELDS.EXCHANGERATE];
				iExchangeRateDecimals	= (int)dataRow.ItemArray[(int)SlpApp.EXCHANGERATE_FIELDS.DECIMALPOSITION];

				// For example, rate 12345 with 3 decimals gives 12345 × 10^-3 = 12.345, formatted
				// with "F3" as "12.345"; with 0 decimals the value is written as stored, e.g.
				// "12345".
				fExchangeRate = iExchangeRate * Math.Pow(10, iExchangeRateDecimals * -1);

				String sConverter = "F" + iExchangeRateDecimals.ToString();

				// ToString with a format string uses the current culture, so the decimal separator
				// follows the regional settings of the machine running the export.
				strExchangeRate = fExchangeRate.ToString(sConverter);

				// write to file
				streamWriter.Write(strExchangeRate);
				streamWriter.WriteLine();
			}

			return nRetVal;
		}
	}
}
