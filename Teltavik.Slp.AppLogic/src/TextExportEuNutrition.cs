/*
 * Exports the custom text table of the scale client to a delimited text file: one header line,
 * then one line per table row, each with 76 columns. DoEuNutritionExport checks that the client
 * supports the table, fetches it, logs the start, creates the file with the chosen encoding and
 * writes the header. It then passes the open writer to WriteToFile, which maps each column index
 * to a database field. Each nutrition content field packs three values into one string, and
 * GetContentValue cuts out one of them per column. Exceptions become an error code and a message
 * in m_sErrorMsg, and any non-OK result is logged after the writer and file are closed.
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
	TextNo	Num		Numéro du texte Blanc (int) 
	NutritionText1 	
			Texte	Valeur pour les champs « String » Context(1) 
	NutritionText2 	
			Texte	
	NutritionText3 	
			Texte	
	Title_0		
				Texte	Nom du champ du contenu 
	Content1_0 (Champs 0) 
				Texte	Valeur du contenu avec agrandissement à 1 


	Content2_0 (Champs 0) 
				Texte	Valeur du contenu avec agrandissement à 2 


	Content3_0 (Champs 0) 
				Texte	Valeur du contenu avec agrandissement à 3 
	Title_1		
				Texte	 



  */

	public class TextExportEuNutrition : TextExport
	{
		/// <summary>
		/// Set only in the catch block of DoEuNutritionExport to the caught exception's message;
		/// nothing here clears it at the start of a later export.
		/// </summary>
		public string	m_sErrorMsg = "";
		/// <summary>
		/// Written between adjacent columns in the header and in every data row; with the default
		/// empty string, columns are written back to back with nothing between them.
		/// </summary>
		public string	m_sDelim = "";

		/// <summary>
		/// Passes the client and export settings to TextExport; the methods below read them through
		/// m_SlpClient and m_ExportSettings.
		/// </summary>
		public TextExportEuNutrition(SlpClient slpClient, Setup.SlpSetupExport exportSettings)
			: base(slpClient, exportSettings)
		{
		}


		/// <summary>
		/// Returns OperationNotSupported before any file is created when the client cannot update
		/// custom texts; otherwise returns the code from WriteToFile, or InternalSoftError when an
		/// exception escapes, and writes every non-OK result to both logs.
		/// </summary>
		public Setup.SlpErrCode DoEuNutritionExport(ExportProgressShow progress)
		{
			Setup.SlpErrCode	nRetVal = Setup.SlpErrCode.OK;
			String				strLogMsg;
			FileStream			outFile = null;
			StreamWriter		streamWriter = null;
			ScaleDb.SlpDbTable	customTextTable = null; //main database table with custom text data

			// Support is checked for the CustomText table itself, before the file is opened, so an
			// unsupported client leaves an existing export file untouched.
			if (!m_SlpClient.IsDataUpdateSupported(Setup.SlpDataTableId.CustomText))
			{
				return Setup.SlpErrCode.OperationNotSupported;
			}

			try
			{
				// A null table is turned into an exception so it takes the same InternalSoftError
				// path as other failures; the message names the configured export data id, not
				// CustomText.
				customTextTable = m_SlpClient.GetTable(Setup.SlpDataTableId.CustomText);
				if (customTextTable == null)
					throw new Exception("m_SlpClient.GetTable(" + m_ExportSettings.m_nExportData + ") returned null");


				strLogMsg = Resource.ResourceManage.GetString("LogTextExport");
				// The table named in the start message comes from m_nExportData in the settings,
				// while the rows always come from CustomText.
				strLogMsg = String.Format(strLogMsg, m_SlpClient.m_sUserName, Utils.SlpUtils.GetSlpDataTableName((Setup.SlpDataTableId)m_ExportSettings.m_nExportData), m_ExportSettings.m_sFilePath);
				SlpClient.m_EventLog.LogMessage(strLogMsg);
				// Both logs get the start entry before the file is opened, so a failure to open
				// the file still leaves a start entry followed by an error entry.
				m_SlpClient.WriteServerLog(strLogMsg);


				// FileMode.Create replaces an existing file, so a failure after this point leaves
				// a partial or header-only file where the old one was.
				outFile = new FileStream(m_ExportSettings.m_sFilePath, FileMode.Create, FileAccess.Write, FileShare.Write);
				Encoding encdg = null;
				// UTF-8 is checked first, then Unicode (UTF-16 little-endian); both write a byte
				// order mark at the start of the new file. The country version from the general
				// settings decides the encoding only when neither mode is set.
				if (Utils.SlpUtils.IsExportImportByUTF8())
					encdg = Encoding.UTF8;
				else if (Utils.SlpUtils.IsExportImportByUniCode())
					encdg = Encoding.Unicode;
				else
					encdg = Utils.SlpDescTextUtils.GetEncoding(SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion);
				
				streamWriter = new StreamWriter(outFile, encdg);


				// bFirstField suppresses the delimiter before the first column only, so 76 names
				// are joined by 75 delimiters.
				bool	bFirstField = true;
				String	value = String.Empty;

				// table header
				for (int i = 0; i < 76; i++)
				{
					// Header names come from casting 0 to 75 to the import enum, so export columns
					// carry the names and order of TextImportEuNutrition.EuNutritionFields; an
					// index with no named member would print as its number.
					value = ((TextImportEuNutrition.EuNutritionFields)i).ToString();
					if (bFirstField)
						streamWriter.Write(value);
					else
						streamWriter.Write(m_sDelim + value);

					bFirstField = false;
				}
				// Header names are written unquoted, unlike the text values in data rows.
				streamWriter.WriteLine("");
				

				// A code that WriteToFile returns normally skips the catch block.
				// ExcludedByProfile for an empty table arrives after the header is already in the
				// file. An exception thrown inside WriteToFile leaves nRetVal at OK, so the catch
				// block turns it into InternalSoftError.
				nRetVal = WriteToFile(customTextTable, streamWriter);

			}
			catch (Exception ex)
			{
				// Only an OK value is replaced, so a code set before the exception is kept and a
				// failure is never reported as OK.
				if (nRetVal == Setup.SlpErrCode.OK)
					nRetVal = Setup.SlpErrCode.InternalSoftError;

				SlpClient.m_EventLog.LogException(ex);
				m_sErrorMsg = ex.Message;
			}
			finally
			{
				// Closing the writer flushes its buffered text. It is closed before the stream so
				// that the flush reaches a stream that is still open; closing the stream
				// afterwards has no further effect.
				if (streamWriter != null)
					streamWriter.Close();

				if (outFile != null)
					outFile.Close();
			}

			// Runs after the finally block, so the error entry is written once the file is closed,
			// both for caught exceptions and for codes returned by WriteToFile.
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
		/// Writes one line per row in the order the DataTable holds them, each with the same 76
		/// column positions as the header. Returns ExcludedByProfile when Get yields no DataTable
		/// or an empty one.
		/// </summary>
		private Setup.SlpErrCode WriteToFile(ScaleDb.SlpDbTable customTextTable, StreamWriter streamWriter)
		{
			Setup.SlpErrCode	nRetVal = Setup.SlpErrCode.OK;
			DataTable			dataTable = null;
			bool				bFirstField;
			String				strDeliminator = String.Empty;

			// When rows exist they are written whatever code Get returned, and that code becomes
			// the method's result; when none exist the code is replaced by ExcludedByProfile.
			nRetVal = customTextTable.Get(out dataTable);
			if ((dataTable == null) || (dataTable.Rows.Count <= 0))
				return Setup.SlpErrCode.ExcludedByProfile;

			foreach (DataRow dataRow in dataTable.Rows)
			{
				// Reset for each row so every line starts with a value rather than a delimiter.
				bFirstField = true;
				// Uses the same 0 to 75 range as the header loop, so a column lines up with its
				// header name as long as its index matches a case below.
				for (int i = 0; i < 76; i++)
				{
					// set deliminator 
					if (bFirstField)
						strDeliminator = String.Empty;
					else
						strDeliminator = m_sDelim;


					// Each index is compared with an EuNutritionFields value. Text values are
					// written between double quotes exactly as stored, and only the text number is
					// written without quotes.
					switch (i)
					{
						// The text number is read as a numeric value and converted with ToString;
						// it is the only data column without quotes.
						case (int)TextImportEuNutrition.EuNutritionFields.TextNo:
							streamWriter.Write(strDeliminator + customTextTable.GetNumericValue(dataRow, (int)SlpApp.CUSTOMTEXT_FIELDS.TEXT_NO).ToString());
							break;
						case (int)TextImportEuNutrition.EuNutritionFields.NutritionText1:
							streamWriter.Write(strDeliminator + "\""+customTextTable.GetStringValue(dataRow, (int)SlpApp.CUSTOMTEXT_FIELDS.CUSTOMTEXT_NO1)+"\"");
							break;
						case (int)TextImportEuNutrition.EuNutritionFields.NutritionText2:
							streamWriter.Write(strDeliminator + "\""+customTextTable.GetStringValue(dataRow, (int)SlpApp.CUSTOMTEXT_FIELDS.CUSTOMTEXT_NO2)+"\"");
							break;
						case (int)TextImportEuNutrition.EuNutritionFields.NutritionText3:
							streamWriter.Write(strDeliminator + "\""+customTextTable.GetStringValue(dataRow, (int)SlpApp.CUSTOMTEXT_FIELDS.CUSTOMTEXT_NO3)+"\"");
							break;
						// Each Title_n column is a field name read directly from an A, C or E
						// field. It is followed by three Content columns, the three blocks of the
						// matching B, D or F field with the same suffix; Title_0 uses A4, and
						// Content1_0 to Content3_0 are blocks 1 to 3 of B4.
						case (int)TextImportEuNutrition.EuNutritionFields.Title_0:
							streamWriter.Write(strDeliminator + "\""+customTextTable.GetStringValue(dataRow, (int)SlpApp.CUSTOMTEXT_FIELDS.CUSTOMTEXT_A4)+"\"");
							break;
						case (int)TextImportEuNutrition.EuNutritionFields.Content1_0:
							streamWriter.Write(strDeliminator + "\""+GetContentValue(customTextTable, dataRow, SlpApp.CUSTOMTEXT_FIELDS.CUSTOMTEXT_B4, 1)+"\"");
							break;
						case (int)TextImportEuNutrition.EuNutritionFields.Content2_0:
							streamWriter.Write(strDeliminator + "\""+GetContentValue(customTextTable, dataRow, SlpApp.CUSTOMTEXT_FIELDS.CUSTOMTEXT_B4, 2)+"\"");
							break;
						case (int)TextImportEuNutrition.EuNutritionFields.Content3_0:
							streamWriter.Write(strDeliminator + "\""+GetContentValue(customTextTable, dataRow, SlpApp.CUSTOMTEXT_FIELDS.CUSTOMTEXT_B4, 3)+"\"");
							break;

						// The groups step one suffix at a time: Title_1 uses A5 with B5, up to
						// Title_5 with A9 and B9.
						case (int)TextImportEuNutrition.EuNutritionFields.Title_1:
							streamWriter.Write(strDeliminator + "\""+customTextTable.GetStringValue(dataRow, (int)SlpApp.CUSTOMTEXT_FIELDS.CUSTOMTEXT_A5)+"\"");
							break;
						case (int)TextImportEuNutrition.EuNutritionFields.Content1_1:
							streamWriter.Write(strDeliminator + "\""+GetContentValue(customTextTable, dataRow, SlpApp.CUSTOMTEXT_FIELDS.CUSTOMTEXT_B5, 1)+"\"");
							break;
						case (int)TextImportEuNutrition.EuNutritionFields.Content2_1:
							streamWriter.Write(strDeliminator + "\""+GetContentValue(customTextTable, dataRow, SlpApp.CUSTOMTEXT_FIELDS.CUSTOMTEXT_B5, 2)+"\"");
							break;
						case (int)TextImportEuNutrition.EuNutritionFields.Content3_1:
							streamWriter.Write(strDeliminator + "\""+GetContentValue(customTextTable, dataRow, SlpApp.CUSTOMTEXT_FIELDS.CUSTOMTEXT_B5, 3)+"\"");
							break;

						case (int)TextImportEuNutrition.EuNutritionFields.Title_2:
							streamWriter.Write(strDeliminator + "\""+customTextTable.GetStringValue(dataRow, (int)SlpApp.CUSTOMTEXT_FIELDS.CUSTOMTEXT_A6)+"\"");
							break;
						case (int)TextImportEuNutrition.EuNutritionFields.Content1_2:
							streamWriter.Write(strDeliminator + "\""+GetContentValue(customTextTable, dataRow, SlpApp.CUSTOMTEXT_FIELDS.CUSTOMTEXT_B6, 1)+"\"");
							break;
						case (int)TextImportEuNutrition.EuNutritionFields.Content2_2:
							streamWriter.Write(strDeliminator + "\""+GetContentValue(customTextTable, dataRow, SlpApp.CUSTOMTEXT_FIELDS.CUSTOMTEXT_B6, 2)+"\"");
							break;
						case (int)TextImportEuNutrition.EuNutritionFields.Content3_2:
							streamWriter.Write(strDeliminator + "\""+GetContentValue(customTextTable, dataRow, SlpApp.CUSTOMTEXT_FIELDS.CUSTOMTEXT_B6, 3)+"\"");
							break;

						case (int)TextImportEuNutrition.EuNutritionFields.Title_3:
							streamWriter.Write(strDeliminator + "\""+customTextTable.GetStringValue(dataRow, (int)SlpApp.CUSTOMTEXT_FIELDS.CUSTOMTEXT_A7)+"\"");
							break;
						case (int)TextImportEuNutrition.EuNutritionFields.Content1_3:
							streamWriter.Write(strDeliminator + "\""+GetContentValue(customTextTable, dataRow, SlpApp.CUSTOMTEXT_FIELDS.CUSTOMTEXT_B7, 1)+"\"");
							break;
						case (int)TextImportEuNutrition.EuNutritionFields.Content2_3:
							streamWriter.Write(strDeliminator + "\""+GetContentValue(customTextTable, dataRow, SlpApp.CUSTOMTEXT_FIELDS.CUSTOMTEXT_B7, 2)+"\"");
							break;
						case (int)TextImportEuNutrition.EuNutritionFields.Content3_3:
							streamWriter.Write(strDeliminator + "\""+GetContentValue(customTextTable, dataRow, SlpApp.CUSTOMTEXT_FIELDS.CUSTOMTEXT_B7, 3)+"\"");
							break;

						case (int)TextImportEuNutrition.EuNutritionFields.Title_4:
							streamWriter.Write(strDeliminator + "\""+customTextTable.GetStringValue(dataRow, (int)SlpApp.CUSTOMTEXT_FIELDS.CUSTOMTEXT_A8)+"\"");
							break;
						case (int)TextImportEuNutrition.EuNutritionFields.Content1_4:
							streamWriter.Write(strDeliminator + "\""+GetContentValue(customTextTable, dataRow, SlpApp.CUSTOMTEXT_FIELDS.CUSTOMTEXT_B8, 1)+"\"");
							break;
						case (int)TextImportEuNutrition.EuNutritionFields.Content2_4:
							streamWriter.Write(strDeliminator + "\""+GetContentValue(customTextTable, dataRow, SlpApp.CUSTOMTEXT_FIELDS.CUSTOMTEXT_B8, 2)+"\"");
							break;
						case (int)TextImportEuNutrition.EuNutritionFields.Content3_4:
							streamWriter.Write(strDeliminator + "\""+GetContentValue(customTextTable, dataRow, SlpApp.CUSTOMTEXT_FIELDS.CUSTOMTEXT_B8, 3)+"\"");
							break;

						case (int)TextImportEuNutrition.EuNutritionFields.Title_5:
							streamWriter.Write(strDeliminator + "\""+customTextTable.GetStringValue(dataRow, (int)SlpApp.CUSTOMTEXT_FIELDS.CUSTOMTEXT_A9)+"\"");
							break;
						case (int)TextImportEuNutrition.EuNutritionFields.Content1_5:
							streamWriter.Write(strDeliminator + "\""+GetContentValue(customTextTable, dataRow, SlpApp.CUSTOMTEXT_FIELDS.CUSTOMTEXT_B9, 1)+"\"");
							break;
						case (int)TextImportEuNutrition.EuNutritionFields.Content2_5:
							streamWriter.Write(strDeliminator + "\""+GetContentValue(customTextTable, dataRow, SlpApp.CUSTOMTEXT_FIELDS.CUSTOMTEXT_B9, 2)+"\"");
							break;
						case (int)TextImportEuNutrition.EuNutritionFields.Content3_5:
							streamWriter.Write(strDeliminator + "\""+GetContentValue(customTextTable, dataRow, SlpApp.CUSTOMTEXT_FIELDS.CUSTOMTEXT_B9, 3)+"\"");
							break;
						// From Title_6 the title and content fields switch to C4..C9 with D4..D9,
						// and from Title_12 to E4..E9 with F4..F9. The 18 title groups thus cover
						// suffixes 4 to 9 of three field pairs.
						case (int)TextImportEuNutrition.EuNutritionFields.Title_6:
							streamWriter.Write(strDeliminator + "\""+customTextTable.GetStringValue(dataRow, (int)SlpApp.CUSTOMTEXT_FIELDS.CUSTOMTEXT_C4)+"\"");
							break;
						case (int)TextImportEuNutrition.EuNutritionFields.Content1_6:
							streamWriter.Write(strDeliminator + "\""+GetContentValue(customTextTable, dataRow, SlpApp.CUSTOMTEXT_FIELDS.CUSTOMTEXT_D4, 1)+"\"");
							break;
						case (int)TextImportEuNutrition.EuNutritionFields.Content2_6:
							streamWriter.Write(strDeliminator + "\""+GetContentValue(customTextTable, dataRow, SlpApp.CUSTOMTEXT_FIELDS.CUSTOMTEXT_D4, 2)+"\"");
							break;
						case (int)TextImportEuNutrition.EuNutritionFields.Content3_6:
							streamWriter.Write(strDeliminator + "\""+GetContentValue(customTextTable, dataRow, SlpApp.CUSTOMTEXT_FIELDS.CUSTOMTEXT_D4, 3)+"\"");
							break;

						case (int)TextImportEuNutrition.EuNutritionFields.Title_7:
							streamWriter.Write(strDeliminator + "\""+customTextTable.GetStringValue(dataRow, (int)SlpApp.CUSTOMTEXT_FIELDS.CUSTOMTEXT_C5)+"\"");
							break;
						case (int)TextImportEuNutrition.EuNutritionFields.Content1_7:
							streamWriter.Write(strDeliminator + "\""+GetContentValue(customTextTable, dataRow, SlpApp.CUSTOMTEXT_FIELDS.CUSTOMTEXT_D5, 1)+"\"");
							break;
						case (int)TextImportEuNutrition.EuNutritionFields.Content2_7:
							streamWriter.Write(strDeliminator + "\""+GetContentValue(customTextTable, dataRow, SlpApp.CUSTOMTEXT_FIELDS.CUSTOMTEXT_D5, 2)+"\"");
							break;
						case (int)TextImportEuNutrition.EuNutritionFields.Content3_7:
							streamWriter.Write(strDeliminator + "\""+GetContentValue(customTextTable, dataRow, SlpApp.CUSTOMTEXT_FIELDS.CUSTOMTEXT_D5, 3)+"\"");
							break;

						case (int)TextImportEuNutrition.EuNutritionFields.Title_8:
							streamWriter.Write(strDeliminator + "\""+customTextTable.GetStringValue(dataRow, (int)SlpApp.CUSTOMTEXT_FIELDS.CUSTOMTEXT_C6)+"\"");
							break;
						case (int)TextImportEuNutrition.EuNutritionFields.Content1_8:
							streamWriter.Write(strDeliminator + "\""+GetContentValue(customTextTable, dataRow, SlpApp.CUSTOMTEXT_FIELDS.CUSTOMTEXT_D6, 1)+"\"");
							break;
						case (int)TextImportEuNutrition.EuNutritionFields.Content2_8:
							streamWriter.Write(strDeliminator + "\""+GetContentValue(customTextTable, dataRow, SlpApp.CUSTOMTEXT_FIELDS.CUSTOMTEXT_D6, 2)+"\"");
							break;
						case (int)TextImportEuNutrition.EuNutritionFields.Content3_8:
							streamWriter.Write(strDeliminator + "\""+GetContentValue(customTextTable, dataRow, SlpApp.CUSTOMTEXT_FIELDS.CUSTOMTEXT_D6, 3)+"\"");
							break;

						case (int)TextImportEuNutrition.EuNutritionFields.Title_9:
							streamWriter.Write(strDeliminator + "\""+customTextTable.GetStringValue(dataRow, (int)SlpApp.CUSTOMTEXT_FIELDS.CUSTOMTEXT_C7)+"\"");
							break;
						case (int)TextImportEuNutrition.EuNutritionFields.Content1_9:
							streamWriter.Write(strDeliminator + "\""+GetContentValue(customTextTable, dataRow, SlpApp.CUSTOMTEXT_FIELDS.CUSTOMTEXT_D7, 1)+"\"");
							break;
						case (int)TextImportEuNutrition.EuNutritionFields.Content2_9:
							streamWriter.Write(strDeliminator + "\""+GetContentValue(customTextTable, dataRow, SlpApp.CUSTOMTEXT_FIELDS.CUSTOMTEXT_D7, 2)+"\"");
							break;
						case (int)TextImportEuNutrition.EuNutritionFields.Content3_9:
							streamWriter.Write(strDeliminator + "\""+GetContentValue(customTextTable, dataRow, SlpApp.CUSTOMTEXT_FIELDS.CUSTOMTEXT_D7, 3)+"\"");
							break;

						case (int)TextImportEuNutrition.EuNutritionFields.Title_10:
							streamWriter.Write(strDeliminator + "\""+customTextTable.GetStringValue(dataRow, (int)SlpApp.CUSTOMTEXT_FIELDS.CUSTOMTEXT_C8)+"\"");
							break;
						case (int)TextImportEuNutrition.EuNutritionFields.Content1_10:
							streamWriter.Write(strDeliminator + "\""+GetContentValue(customTextTable, dataRow, SlpApp.CUSTOMTEXT_FIELDS.CUSTOMTEXT_D8, 1)+"\"");
							break;
						case (int)TextImportEuNutrition.EuNutritionFields.Content2_10:
							streamWriter.Write(strDeliminator + "\""+GetContentValue(customTextTable, dataRow, SlpApp.CUSTOMTEXT_FIELDS.CUSTOMTEXT_D8, 2)+"\"");
							break;
						case (int)TextImportEuNutrition.EuNutritionFields.Content3_10:
							streamWriter.Write(strDeliminator + "\""+GetContentValue(customTextTable, dataRow, SlpApp.CUSTOMTEXT_FIELDS.CUSTOMTEXT_D8, 3)+"\"");
							break;

						case (int)TextImportEuNutrition.EuNutritionFields.Title_11:
							streamWriter.Write(strDeliminator + "\""+customTextTable.GetStringValue(dataRow, (int)SlpApp.CUSTOMTEXT_FIELDS.CUSTOMTEXT_C9)+"\"");
							break;
						case (int)TextImportEuNutrition.EuNutritionFields.Content1_11:
							streamWriter.Write(strDeliminator + "\""+GetContentValue(customTextTable, dataRow, SlpApp.CUSTOMTEXT_FIELDS.CUSTOMTEXT_D9, 1)+"\"");
							break;
						case (int)TextImportEuNutrition.EuNutritionFields.Content2_11:
							streamWriter.Write(strDeliminator + "\""+GetContentValue(customTextTable, dataRow, SlpApp.CUSTOMTEXT_FIELDS.CUSTOMTEXT_D9, 2)+"\"");
							break;
						case (int)TextImportEuNutrition.EuNutritionFields.Content3_11:
							streamWriter.Write(strDeliminator + "\""+GetContentValue(customTextTable, dataRow, SlpApp.CUSTOMTEXT_FIELDS.CUSTOMTEXT_D9, 3)+"\"");
							break;

						// Third pair of field letters begins here: Title_12 to Title_17 read
						// E4..E9 and split F4..F9.
						case (int)TextImportEuNutrition.EuNutritionFields.Title_12:
							streamWriter.Write(strDeliminator + "\""+customTextTable.GetStringValue(dataRow, (int)SlpApp.CUSTOMTEXT_FIELDS.CUSTOMTEXT_E4)+"\"");
							break;
						case (int)TextImportEuNutrition.EuNutritionFields.Content1_12:
							streamWriter.Write(strDeliminator + "\""+GetContentValue(customTextTable, dataRow, SlpApp.CUSTOMTEXT_FIELDS.CUSTOMTEXT_F4, 1)+"\"");
							break;
						case (int)TextImportEuNutrition.EuNutritionFields.Content2_12:
							streamWriter.Write(strDeliminator + "\""+GetContentValue(customTextTable, dataRow, SlpApp.CUSTOMTEXT_FIELDS.CUSTOMTEXT_F4, 2)+"\"");
							break;
						case (int)TextImportEuNutrition.EuNutritionFields.Content3_12:
							streamWriter.Write(strDeliminator + "\""+GetContentValue(customTextTable, dataRow, SlpApp.CUSTOMTEXT_FIELDS.CUSTOMTEXT_F4, 3)+"\"");
							break;

						case (int)TextImportEuNutrition.EuNutritionFields.Title_13:
							streamWriter.Write(strDeliminator + "\""+customTextTable.GetStringValue(dataRow, (int)SlpApp.CUSTOMTEXT_FIELDS.CUSTOMTEXT_E5)+"\"");
							break;
						case (int)TextImportEuNutrition.EuNutritionFields.Content1_13:
							streamWriter.Write(strDeliminator + "\""+GetContentValue(customTextTable, dataRow, SlpApp.CUSTOMTEXT_FIELDS.CUSTOMTEXT_F5, 1)+"\"");
							break;
						case (int)TextImportEuNutrition.EuNutritionFields.Content2_13:
							streamWriter.Write(strDeliminator + "\""+GetContentValue(customTextTable, dataRow, SlpApp.CUSTOMTEXT_FIELDS.CUSTOMTEXT_F5, 2)+"\"");
							break;
						case (int)TextImportEuNutrition.EuNutritionFields.Content3_13:
							streamWriter.Write(strDeliminator + "\""+GetContentValue(customTextTable, dataRow, SlpApp.CUSTOMTEXT_FIELDS.CUSTOMTEXT_F5, 3)+"\"");
							break;

						case (int)TextImportEuNutrition.EuNutritionFields.Title_14:
							streamWriter.Write(strDeliminator + "\""+customTextTable.GetStringValue(dataRow, (int)SlpApp.CUSTOMTEXT_FIELDS.CUSTOMTEXT_E6)+"\"");
							break;
						case (int)TextImportEuNutrition.EuNutritionFields.Content1_14:
							streamWriter.Write(strDeliminator + "\""+GetContentValue(customTextTable, dataRow, SlpApp.CUSTOMTEXT_FIELDS.CUSTOMTEXT_F6, 1)+"\"");
							break;
						case (int)TextImportEuNutrition.EuNutritionFields.Content2_14:
							streamWriter.Write(strDeliminator + "\""+GetContentValue(customTextTable, dataRow, SlpApp.CUSTOMTEXT_FIELDS.CUSTOMTEXT_F6, 2)+"\"");
							break;
						case (int)TextImportEuNutrition.EuNutritionFields.Content3_14:
							streamWriter.Write(strDeliminator + "\""+GetContentValue(customTextTable, dataRow, SlpApp.CUSTOMTEXT_FIELDS.CUSTOMTEXT_F6, 3)+"\"");
							break;

						case (int)TextImportEuNutrition.EuNutritionFields.Title_15:
							streamWriter.Write(strDeliminator + "\""+customTextTable.GetStringValue(dataRow, (int)SlpApp.CUSTOMTEXT_FIELDS.CUSTOMTEXT_E7)+"\"");
							break;
						case (int)TextImportEuNutrition.EuNutritionFields.Content1_15:
							streamWriter.Write(strDeliminator + "\""+GetContentValue(customTextTable, dataRow, SlpApp.CUSTOMTEXT_FIELDS.CUSTOMTEXT_F7, 1)+"\"");
							break;
						case (int)TextImportEuNutrition.EuNutritionFields.Content2_15:
							streamWriter.Write(strDeliminator + "\""+GetContentValue(customTextTable, dataRow, SlpApp.CUSTOMTEXT_FIELDS.CUSTOMTEXT_F7, 2)+"\"");
							break;
						case (int)TextImportEuNutrition.EuNutritionFields.Content3_15:
							streamWriter.Write(strDeliminator + "\""+GetContentValue(customTextTable, dataRow, SlpApp.CUSTOMTEXT_FIELDS.CUSTOMTEXT_F7, 3)+"\"");
							break;

						case (int)TextImportEuNutrition.EuNutritionFields.Title_16:
							streamWriter.Write(strDeliminator + "\""+customTextTable.GetStringValue(dataRow, (int)SlpApp.CUSTOMTEXT_FIELDS.CUSTOMTEXT_E8)+"\"");
							break;
						case (int)TextImportEuNutrition.EuNutritionFields.Content1_16:
							streamWriter.Write(strDeliminator + "\""+GetContentValue(customTextTable, dataRow, SlpApp.CUSTOMTEXT_FIELDS.CUSTOMTEXT_F8, 1)+"\"");
							break;
						case (int)TextImportEuNutrition.EuNutritionFields.Content2_16:
							streamWriter.Write(strDeliminator + "\""+GetContentValue(customTextTable, dataRow, SlpApp.CUSTOMTEXT_FIELDS.CUSTOMTEXT_F8, 2)+"\"");
							break;
						case (int)TextImportEuNutrition.EuNutritionFields.Content3_16:
							streamWriter.Write(strDeliminator + "\""+GetContentValue(customTextTable, dataRow, SlpApp.CUSTOMTEXT_FIELDS.CUSTOMTEXT_F8, 3)+"\"");
							break;

						case (int)TextImportEuNutrition.EuNutritionFields.Title_17:
							streamWriter.Write(strDeliminator + "\""+customTextTable.GetStringValue(dataRow, (int)SlpApp.CUSTOMTEXT_FIELDS.CUSTOMTEXT_E9)+"\"");
							break;
						case (int)TextImportEuNutrition.EuNutritionFields.Content1_17:
							streamWriter.Write(strDeliminator + "\""+GetContentValue(customTextTable, dataRow, SlpApp.CUSTOMTEXT_FIELDS.CUSTOMTEXT_F9, 1)+"\"");
							break;
						case (int)TextImportEuNutrition.EuNutritionFields.Content2_17:
							streamWriter.Write(strDeliminator + "\""+GetContentValue(customTextTable, dataRow, SlpApp.CUSTOMTEXT_FIELDS.CUSTOMTEXT_F9, 2)+"\"");
							break;
						case (int)TextImportEuNutrition.EuNutritionFields.Content3_17:
							streamWriter.Write(strDeliminator + "\""+GetContentValue(customTextTable, dataRow, SlpApp.CUSTOMTEXT_FIELDS.CUSTOMTEXT_F9, 3)+"\"");
							break;

						// An index that matches no case writes nothing, not even strDeliminator,
						// so that position adds neither a value nor a separator to the line.
						default:
							break;
					}

					// Cleared after index 0 whether or not anything was written for it, so later
					// columns always get a delimiter.
					bFirstField = false;
				}
				// Ends the row with the writer's default NewLine, which is Environment.NewLine,
				// the same ending the header line uses.
				streamWriter.WriteLine();

			}

			// Reached only when the table had rows; it returns the code that Get produced.
			return nRetVal;
		}


		/// <summary>
		/// Returns one of three 9-character blocks packed into a content field, with surrounding
		/// whitespace trimmed; nIndex 1, 2 or 3 picks the first, second or third block.
		/// </summary>
		private string GetContentValue(ScaleDb.SlpDbTable customTextTable, DataRow row, SlpApp.CUSTOMTEXT_FIELDS fieldId, int nIndex)
		{
			string	strReturn = customTextTable.GetStringValue(row, (int)fieldId);
			
			// value holds 3 blocks of 9 chars
			//   0 - 8	first 9 chars
			//   9 - 17 second 9 chars
			//  18 - 26 third 9 chars

			// init for min 27 chars
			strReturn = strReturn.PadLeft(27, ' ');


			// PadLeft widens only values shorter than 27 characters, adding spaces on the left, so
			// none of the Substring calls can run past the end. A short value therefore lands in
			// the last block: "12.5g" becomes 22 spaces plus "12.5g". Blocks 1 and 2 are then all
			// spaces and trim to "", and block 3 is "    12.5g", which gives "12.5g". For a value
			// longer than 27 characters, nothing after the 27th character is ever returned.
			switch(nIndex)
			{
				case 1:
					// Trim removes leading and trailing whitespace inside the block, so a number
					// aligned anywhere in its 9 characters comes out bare, and a block of spaces
					// becomes an empty string.
					strReturn = strReturn.Substring(0, 9).Trim();
					break;
				case 2:
					strReturn = strReturn.Substring(9, 9).Trim();
					break;
				case 3:
					strReturn = strReturn.Substring(18, 9).Trim();
					break;
				// An nIndex outside 1 to 3 gives an empty string rather than an exception;
				// WriteToFile passes only 1, 2 and 3.
				default:
					strReturn = "";
					break;
			}

			return strReturn;
		}


	}
}
