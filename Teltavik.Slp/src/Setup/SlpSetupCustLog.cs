/*
 * Keeps nine text logs, each set by an enable flag, a path and a keep-days count, and writes,
 * rotates and trims them. The Write methods append tab-separated lines under FileShare.Read and,
 * except WritePluOldPrice, return early when their flag is off and add a header only when the file
 * was absent. CompactAllLogFile drops dated lines older than each keep-days window; BackupAllLog
 * moves each log to a dated copy and sweeps copies over a week old. WritePluOldPrice appends to a
 * fixed PluOldPrice.txt that GetOldPrice searches by PLU and minute while WriteImportPluLog runs,
 * after which that file is deleted.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using Teltavik.Slp.Resource;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Utils;

namespace Teltavik.Slp.Setup
{
	/// <summary>
	/// SlpSetupCustLog zÉ}CXgÌÊmðª·éNXÅ·B
	/// </summary>
	[Serializable]
	public class SlpSetupCustLog : ISlpSetupItem
	{		
		/// <summary>
		/// PLUÌÀWÝðoÍ·éÉÇÝÄÆé
		/// </summary>
		public bool m_bPluUpdate;
		/// <summary>
		/// PLUÌÀWÝðoÍ·éÌptX
		/// </summary>
		public string m_sPluUpdatePath="";

		/// <summary>
		/// PLUÌÒðoÍ·éÉÇÝÄÆé
		/// </summary>
		public bool m_bPluImport;
		/// <summary>
		/// PLUÌÒðoÍ·éÌptX
		/// </summary>
		public string m_sPluImportPath="";

		/// <summary>
		///PLUÌMðoÍ·éÉÇÝÄÆé
		/// </summary>
		public bool m_bPluSend;
		/// <summary>
		/// PLUÌMðoÍ·éÌptX
		/// </summary>
		public string m_sPluSendPath="";

		/// <summary>
		/// ¤iÌÀWÝðoÍ·éÉÇÝÄÆé
		/// </summary>
		public bool m_bItemUpdate;
		/// <summary>
		/// ¤iÌÀWÝðoÍ·éÌptX
		/// </summary>
		public string m_sItemUpdatePath="";

		/// <summary>
		/// ¤iÌÒðoÍ·éÉÇÝÄÆé
		/// </summary>
		public bool m_bItemImport;
		/// <summary>
		/// ¤iÌÒðoÍ·éÌptX
		/// </summary>
		public string m_sItemImportPath="";

		/// <summary>
		///¤iÌMðoÍ·éÉÇÝÄÆé
		/// </summary>
		public bool m_bItemSend;
		/// <summary>
		/// ¤iÌMðoÍ·éÌptX
		/// </summary>
		public string m_sItemSendPath="";

		/// <summary>
		/// eL¾ÌÒXVðoÍ·éÉÇÝÄÆé
		/// </summary>
		public bool m_bTextImportSummary;
		/// <summary>
		/// eL¾ÌÒXVoÍ·éÌptX
		/// </summary>
		public string m_sTextImportSummaryPath="";

		/// <summary>
		/// eL¾ÌÒÚ×œoÍ·éÉÇÝÄÆé
		/// </summary>
		public bool m_bTextImportSend; 
		/// <summary>
		/// eL¾ÌÒÚ×ªoÍ·éÌptX
		/// </summary>
		public string m_sTextImportSendPath="";

		/// <summary>
		/// ¢ÝƒÌXe[^Xðoà·éÉÇÝÄÆé
		/// </summary>
		public bool m_bScaleStatus;
		/// <summary>
		/// ¢ÝƒÌXe[^Xðo·éÌptX
		/// </summary>
		public string m_sScaleStatusPath="";

		/// <summary>
		/// PLUÌÀWÝðLÂúÔiúj
		/// </summary>
		public int m_nPluUpdateKeepDays = 3;

		/// <summary>
		/// PLUÌÒðLÂúÔiúj
		/// </summary>
		public int m_nPluImportKeepDays = 3;

		/// <summary>
		/// PLUÌðLÂúÔiúj
		/// </summary>
		public int m_nPluSendKeepDays = 3;

		/// <summary>
		/// ¤iÌÀWÝðLÂúÔiúj
		/// </summary>
		public int m_nItemUpdateKeepDays = 3;

		/// <summary>
		/// ¤iÌÒðLÂúÔiúj
		/// </summary>
		public int m_nItemImportKeepDays = 3;

		/// <summary>
		/// ¤iÌðLÂúÔiúj
		/// </summary>
		public int m_nItemSendKeepDays = 3;

		/// <summary>
		/// eLÌÒXVðLÂúÔiúj
		/// </summary>
		public int m_nTextImportSummaryKeepDays = 3;

		/// <summary>
		/// eLÌÒðLÂúÔiúj
		/// </summary>
		public int m_nTextImportSendKeepDays = 3;

		/// <summary>
		/// ¢ÝƒÌXe[^Xð·oøú
		/// </summary>
		public int m_nScaleStatusKeepDays;

		#region public function

		/// <summary>
		/// Archives below 105 carry no item log settings; loading one leaves the item flags, paths
		/// and keep days at their initial values of off, empty and 3.
		/// </summary>
		private const int SERIAL_VERSION = 105;
		/// <summary>
		/// ùè±ÂlVAChðs¤xbh
		/// </summary>
		/// <param name="ar">VAChÝè</param>
		public void SlpSerialize(SlpArchive ar)
		{
			// (serialize version)
			int ver = ar.CheckVersion(SERIAL_VERSION);

			// (member variables)
			ar.SerializeBoolean(ref this.m_bPluUpdate);
			// The six flags, then six paths, then six keep-day counts form the archive layout;
			// saving and loading must visit them in this same order.
			ar.SerializeBoolean(ref this.m_bPluImport);
			ar.SerializeBoolean(ref this.m_bPluSend);
			ar.SerializeBoolean(ref this.m_bTextImportSummary);
			ar.SerializeBoolean(ref this.m_bTextImportSend);
			ar.SerializeBoolean(ref this.m_bScaleStatus);

			ar.SerializeString(ref this.m_sPluUpdatePath);
			ar.SerializeString(ref this.m_sPluImportPath);
			ar.SerializeString(ref this.m_sPluSendPath);
			ar.SerializeString(ref this.m_sTextImportSummaryPath);
			ar.SerializeString(ref this.m_sTextImportSendPath);
			ar.SerializeString(ref this.m_sScaleStatusPath);

			ar.SerializeInt32(ref this.m_nPluUpdateKeepDays);
			ar.SerializeInt32(ref this.m_nPluImportKeepDays);
			ar.SerializeInt32(ref this.m_nPluSendKeepDays);
			ar.SerializeInt32(ref this.m_nTextImportSummaryKeepDays);
			ar.SerializeInt32(ref this.m_nTextImportSendKeepDays);
    		ar.SerializeInt32(ref m_nScaleStatusKeepDays);

			// Item settings sit at the end of the stream so that archives written before version
			// 105 can still be read up to this point.
			if(ver>=105)
			{
				ar.SerializeBoolean(ref this.m_bItemUpdate);
				ar.SerializeBoolean(ref this.m_bItemImport);
				ar.SerializeBoolean(ref this.m_bItemSend);

				ar.SerializeString(ref this.m_sItemUpdatePath);
				ar.SerializeString(ref this.m_sItemImportPath);
				ar.SerializeString(ref this.m_sItemSendPath);

				ar.SerializeInt32(ref this.m_nItemUpdateKeepDays);
				ar.SerializeInt32(ref this.m_nItemImportKeepDays);
				ar.SerializeInt32(ref this.m_nItemSendKeepDays);
			}

		}

		
		/// <summary>
		/// gÌOíbN
		/// </summary>
		public void BackupAllLog()
		{
			// Each of the nine paths is handled on its own; failures are absorbed inside
			// BackupAndClearLog, so one bad path does not stop the rest.
			BackupAndClearLog(this.m_sPluUpdatePath);
			BackupAndClearLog(this.m_sPluImportPath);
			BackupAndClearLog(this.m_sPluSendPath);
			BackupAndClearLog(this.m_sTextImportSummaryPath);
			BackupAndClearLog(this.m_sTextImportSendPath);
			BackupAndClearLog(this.m_sScaleStatusPath);
			BackupAndClearLog(this.m_sItemUpdatePath);
			BackupAndClearLog(this.m_sItemImportPath);
			BackupAndClearLog(this.m_sItemSendPath);
		}
		
		
		/// <summary>
		/// w¥ÌOt@CðObNÇÝoµµÄAtH_É#_ú.OÆµÄ£µÄo·éB
		/// nïÝ¢ÝÌÀOtH_ðíœ·éÆ«Évp·éB
		/// </summary>
		/// <param name="sPath">OÌptX</param>
		private void BackupAndClearLog(string sPath)
		{
			string sYM = "";	// nïÝ¢ÝÌÀOÉªÁÄ³étH_Ì¥ûOÌt2006-07-15
			string sDstFileName = "";

			try
			{
				// Á¹¶ð¶Ýµ½ÌªÇ¢©
				string sPattern = "*." + sPath.Substring(sPath.Length - 3, 3);
				// The pattern takes the last three characters of the path as the extension:
				// "C:\Logs\PluSend.txt" gives "*.txt", so every file with that extension in the
				// folder is checked, whichever log it came from.
				foreach (string sFile in System.IO.Directory.GetFiles(System.IO.Path.GetDirectoryName(sPath), sPattern  ))
				{
					try
					{
						// A backup name ends in a ten-character yyyy-MM-dd date plus a
						// four-character extension, so the date starts 14 characters from the end;
						// names that do not parse, such as the live log itself, throw and are
						// skipped.
						DateTime dt = System.Convert.ToDateTime( sFile.Substring(sFile.Length-14, 10) );

						// A copy is deleted once today is more than seven days past its date: one
						// dated eight days ago goes, one dated seven days ago stays.
						if (DateTime.Compare(DateTime.Now.Date, dt.Date.AddDays(7)) > 0)
						{
							System.IO.File.Delete(sFile);
						}
					}
					catch
					{
					}
				}
                // Â²×
				if(System.IO.File.Exists(sPath))
				{
					// Zero-padded year-month-day, matching the ten characters the sweep above
					// parses.
					sYM = DateTime.Now.Year.ToString() + "-" + DateTime.Now.Month.ToString().PadLeft(2,'0') + "-" + DateTime.Now.Day.ToString().PadLeft(2,'0');
					// The date goes before the last four characters: "C:\Logs\PluSend.txt" becomes
					// "C:\Logs\PluSend" plus the date plus ".txt".
					sDstFileName = sPath.Substring(0, sPath.Length-4) + sYM + sPath.Substring(sPath.Length -4, 4);
					// Overwriting lets a second backup on the same day replace the first; deleting
					// the original makes the next write start a new file with a header.
					System.IO.File.Copy(sPath, sDstFileName, true);
					System.IO.File.Delete(sPath);
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// PLUMíðoÍ·é
		/// </summary>
		/// <param name="aAllRow">oÍèð¢é©</param>
		public SlpErrCode WritePluSendLog( ArrayList aAllRow)
		{
			// Callers can tell a disabled log from a failed write by this return code.
			if (!this.m_bPluSend)
			{
				return SlpErrCode.OperationNotSupported;
			}

			FileStream fs = null;
			StreamWriter sw = null;
			SlpErrCode rt = SlpErrCode.OK;

			try
			{
				// t@CpXÌæŸ
				string sPath = this.m_sPluSendPath;
				bool bFirst = false;
				// Decided before the file is created below, so a header is still written into the
				// file this call creates.
				if (!System.IO.File.Exists(sPath)) 
				{
					bFirst = true;
				}
				// An empty path returns FileNotExist; the finally block still runs, with both
				// streams still null.
				if(sPath == "") return SlpErrCode.FileNotExist;

				// À¶¶Ì©Ç¢©
				if( !System.IO.Directory.Exists( System.IO.Path.GetDirectoryName(sPath) ) ) System.IO.Directory.CreateDirectory( System.IO.Path.GetDirectoryName(sPath) );
				// The directory and an empty file are created first, so the append open below does
				// not fail on a new location.
				if (!System.IO.File.Exists(sPath)) 
				{
					System.IO.File.CreateText(sPath).Close();
				}

				// tHgðjĂAÇÁ·é
				fs = new FileStream(sPath, FileMode.Append, FileAccess.Write, FileShare.Read);
				sw = new StreamWriter(fs);
				
				string sLine = "";
				if( bFirst )
				{
					sLine = "Date\tDataType\tDataNo\tScaleName\tUnitPrice\tSalesMode\tShelfLife\tDescription";
					sw.WriteLine(sLine);
				}

				foreach(ArrayList aRow in aAllRow )
				{
					sLine = "";
					foreach( string s in aRow )
					{
						// Every value is followed by a tab, so {"a", "b"} is written as "a\tb\t".
						// Each element is cast to string; any other type throws and ends the loop.
						sLine += s + "\t";
					}

					sw.WriteLine( sLine );
				}
			}
			catch(Exception exp)
			{
				// Rows written before the failure stay in the file once the streams are closed.
				SlpApp.theApp.m_EventLog.LogException(exp);
				rt = SlpErrCode.InternalSoftError;
			}
			finally
			{
				if (sw != null) 
				{
					sw.Close();
				}
				if (fs != null) 
				{
					fs.Close();
				}
			}

			return rt;
		}

		/// <summary>
		/// ¤iMíðoÍ·é
		/// </summary>
		/// <param name="aAllRow">oÍèð¢é©</param>
		public SlpErrCode WriteItemSendLog( ArrayList aAllRow)
		{
			// Follows the same steps as WritePluSendLog, against the item send path with an item
			// header.
			if (!this.m_bItemSend)
			{
				return SlpErrCode.OperationNotSupported;
			}

			FileStream fs = null;
			StreamWriter sw = null;
			SlpErrCode rt = SlpErrCode.OK;

			try
			{
				// t@CpXÌæŸ
				string sPath = this.m_sItemSendPath;
				bool bFirst = false;
				if (!System.IO.File.Exists(sPath)) 
				{
					bFirst = true;
				}
				if(sPath == "") return SlpErrCode.FileNotExist;

				// À¶¶Ì©Ç¢©
				if( !System.IO.Directory.Exists( System.IO.Path.GetDirectoryName(sPath) ) ) System.IO.Directory.CreateDirectory( System.IO.Path.GetDirectoryName(sPath) );
				if (!System.IO.File.Exists(sPath)) 
				{
					System.IO.File.CreateText(sPath).Close();
				}

				// tHgðjĂAÇÁ·é
				fs = new FileStream(sPath, FileMode.Append, FileAccess.Write, FileShare.Read);
				sw = new StreamWriter(fs);
				
				string sLine = "";
				if( bFirst )
				{
					sLine = "Date\tDataType\tDataNo\tScaleName\tItemNo\tItemCode\tItemName";
					sw.WriteLine(sLine);
				}

				foreach(ArrayList aRow in aAllRow )
				{
					sLine = "";
					foreach( string s in aRow )
					{
						sLine += s + "\t";
					}

					sw.WriteLine( sLine );
				}
			}
			catch(Exception exp)
			{
				SlpApp.theApp.m_EventLog.LogException(exp);
				rt = SlpErrCode.InternalSoftError;
			}
			finally
			{
				if (sw != null) 
				{
					sw.Close();
				}
				if (fs != null) 
				{
					fs.Close();
				}
			}

			return rt;
		}

		/// <summary>
		/// eL¾ÌÒt@CðoÍ·é
		/// </summary>
		/// <param name="sDbName">foname</param>
		/// <param name="sImportFile">ÒoÍµ½t@C¼</param>
		/// <param name="nModifyCount">ÒoÍµ½PLU</param>
		/// <param name="nDeletionCount">íœµ½PLU</param>
		/// <param name="scaleStsList">ScaleÌXg</param>
		public void WriteImportSummaryLog(string sDbName, string sImportFile, int nModifyCount, int nDeletionCount, SlpArrayList scaleStsList)
		{
			if (!this.m_bTextImportSummary)
			{
				return;
			}

			FileStream fs = null;
			StreamWriter sw = null;
		
			try
			{
				// t@CpXÌæŸ
				string sPath = this.m_sTextImportSummaryPath;
				// This method creates no directory; any failure opening or writing, such as a
				// missing folder, ends in the empty catch with nothing reported.
				bool bFirst = false;
				if (!System.IO.File.Exists(sPath)) 
				{
					bFirst = true;
				}

				// À¶¶Ì©Ç¢©
				fs = new FileStream(sPath, FileMode.Append, FileAccess.Write, FileShare.Read);
				sw = new StreamWriter(fs);

				// Every record, changed or deleted, counts toward what each scale should receive.
				int nTotalCount = nModifyCount + nDeletionCount;
				
				string sLine = "";
				if( bFirst )
				{
					sLine = "Date\tText File\tTo Database\tScale Name\tRecord Imported\tRecord Deleted\tRecord Send\tRecord Unsend";
					sw.WriteLine(sLine);
				}

				foreach(SlpScaleSts scaleSts in scaleStsList)
				{
					// A connected scale is logged as sent all and unsent none; a disconnected one
					// as the reverse. With 5 modified and 2 deleted, a connected scale gets "7\t0"
					// and a disconnected one "0\t7".
					sLine = DateTime.Now.ToString() + "\t"
						+ sImportFile + "\t"
						+ sDbName + "\t"
						+ scaleSts.m_sName + "\t"
						+ nModifyCount.ToString() + "\t"
						+ nDeletionCount.ToString() + "\t"
						+ (scaleSts.m_bIsConnected ? nTotalCount.ToString() : "0") + "\t"
						+ (scaleSts.m_bIsConnected ? "0" : nTotalCount.ToString());

					sw.WriteLine( sLine );
				}
			}
			catch
			{}
			finally
			{
				if (sw != null) 
				{
					sw.Close();
				}
				if (fs != null) 
				{
					fs.Close();
				}
			}
		}

		/// <summary>
		/// ¢ÝƒÌXe[^SðoÍ·é
		/// </summary>
		/// <param name="aScaleStsList">¢ÝƒÌXe[^Xð¢é©AVAL</param>
		public SlpErrCode WriteScaleStatusLog( SlpArrayList scaleStsList )
		{
			if (!this.m_bScaleStatus)
			{
				return SlpErrCode.OperationNotSupported;
			}

			FileStream fs = null;
			StreamWriter sw = null;
		
			SlpErrCode rt = SlpErrCode.OK;

			try
			{
				// t@CpXÌæŸ
				string sPath = this.m_sScaleStatusPath;
				bool bFirst = false;
				if (!System.IO.File.Exists(sPath)) 
				{
					bFirst = true;
				}
				// A keep-days value of 0 deletes the file on every call, so it holds only the
				// latest snapshot with a fresh header.
				if(this.m_nScaleStatusKeepDays==0)
				{
					if (System.IO.File.Exists(sPath)) 
					{
						System.IO.File.Delete(sPath);
					}
					bFirst = true;
				}

				// tHgðjĂAÇÁ·é
				fs = new FileStream(sPath, FileMode.Append, FileAccess.Write, FileShare.Read);
				sw = new StreamWriter(fs);
				
				string sLine = "";
				string sTotalLine = "";

				if( bFirst )
				{
					sLine = "DateTime\tScale No\tLink Status\tEnable|Disable";
					sw.WriteLine(sLine);
				}

				// Doubles let the offline rate below divide without integer truncation.
				double dCountTotal = 0;			// Total INTÌScale
				double dCountEnabled = 0;		// EnableRAOÌScale
				double dCountDisabled = 0;		// DisableOÌScale

				double dCountEnabledOffLine = 0; // EnableLOINÌScale	
				double dCountDisabledOffLine = 0;// DisableLOINÌScale
				
				foreach( SlpScaleSts sts in scaleStsList )
				{
					dCountTotal++;
					if(sts.m_bIsEnabled == true) 
					{
						dCountEnabled++; 
						if(sts.m_bIsConnected == false) dCountEnabledOffLine++;
					}
					else
					{
						dCountDisabled++; 
						if(sts.m_bIsConnected == false) dCountDisabledOffLine++;
					}

					// Fields are joined by "|\t"; CompactLogFile trims the trailing '|' from the
					// first field so these timestamps still parse.
					sLine = DateTime.Now.ToString() + "|\t" + sts.m_sName + "|\t"
					+ (sts.m_bIsConnected ? ResourceManage.GetString("OnLine") : ResourceManage.GetString("OffLine")) + "|\t"
					+ (sts.m_bIsEnabled ? ResourceManage.GetString("Enabled") : ResourceManage.GetString("Disabled"));
			
					// Lines are gathered into one string and written together after the summary is
					// built.
					sTotalLine = sTotalLine + sLine + "\r\n";
				}
		
				//^OÌTotalLogð@CÉÇÁ·é
				sTotalLine = sTotalLine + "\r\n\r\n";
				// The summary lines carry no timestamp, so CompactLogFile fails to parse them and
				// drops them when it trims this log.
				sTotalLine = sTotalLine + ResourceManage.GetString("Total:") + dCountTotal.ToString() + " " + ResourceManage.GetString("Scale(s)") + "\r\n";
				sTotalLine = sTotalLine + dCountEnabledOffLine.ToString() + " " + ResourceManage.GetString("scales are enabled but offline. >>>>> Please check these offline scales!") +  "\r\n";
				sTotalLine = sTotalLine + dCountDisabledOffLine.ToString() + " " + ResourceManage.GetString("scales are disabled and offline.") + "\r\n";		
				// The rate counts only enabled scales: 10 scales with 2 disabled and 3 enabled but
				// offline give 3/(10-2)*100 = 37.5. With no enabled scales the divisor is zero and
				// double division yields NaN rather than throwing.
				sTotalLine = sTotalLine + ResourceManage.GetString("Offline Rate") + "=" + dCountEnabledOffLine.ToString() + "/(" + dCountTotal.ToString() + "-" + dCountDisabled.ToString() + ")=" + (dCountEnabledOffLine/(dCountTotal - dCountDisabled)*100).ToString() + "%";

				sw.WriteLine(sTotalLine);
				sw.WriteLine();
			}
			catch(Exception exp)
			{
				SlpApp.theApp.m_EventLog.LogException(exp);
				rt = SlpErrCode.InternalSoftError;
			}
			finally
			{
				if (sw != null) 
				{
					sw.Close();
				}
				if (fs != null) 
				{
					fs.Close();
				}
			}

			return rt;

		}

		/// <summary>
		/// PLUÌÏX_éÉÇÝÄÆéÆÊ¶«·éB
		/// 
		/// PLUOÝ¢Ì¿iÌ½ßÉ·ÅØÌOðæé·éB
		/// </summary>
		public void WritePluOldPrice(DataRow newRow, DataRow oldRow)
		{
			FileStream fs = null;
			StreamWriter sw = null;
		
			try
			{
				// Writes without any enable flag to a fixed file under the work directory;
				// WriteImportPluLog reads it through GetOldPrice and then deletes it.
				fs = new FileStream(SlpApp.theApp.m_sWorkDirectory + "\\Logs\\PluOldPrice.txt", FileMode.Append, FileAccess.Write, FileShare.Read);
				sw = new StreamWriter(fs);

				string sLine = "";
				string sOldPrice;
				string sPluNo;
				string sPrice;
				// A missing row leaves its price as "0"; when both rows are present, the PLU
				// number comes from newRow.
				sOldPrice = "0";
				sPluNo = "0";
				sPrice = "0";
				if(oldRow != null)
				{
					sOldPrice = oldRow["UnitPrice"].ToString();
					sPluNo = oldRow["Plu_No"].ToString();
				}

				if(newRow != null)
				{
					sPrice = newRow["UnitPrice"].ToString();
					sPluNo = newRow["Plu_No"].ToString();
				}

				// Four columns, time, PLU, new price and old price; GetOldPrice matches on the
				// first two and returns the fourth.
				sLine = DateTime.Now.ToString() + "\t" + sPluNo + "\t" + sPrice + "\t" + sOldPrice;
				sw.WriteLine(sLine);
			}
			catch
			{}
			finally
			{
				if (sw != null) sw.Close();
				if (fs != null) fs.Close();
			}
		}

		/// <summary>
		/// PLUÌÏXüðoÍ·é
		/// </summary>
		/// <param name="row">Úğ¢éIuWFNg</param>
		public void WritePluUpdateLog(DataRow row)
		{
			if (!this.m_bPluUpdate)
			{
				return;
			}

			FileStream fs = null;
			StreamWriter sw = null;
		
			try
			{
				// t@CpXÌæŸ
				string sPath = this.m_sPluUpdatePath;
				bool bFirst = false;
				if (!System.IO.File.Exists(sPath)) 
				{
					bFirst = true;
				}

				// À¶¶Ì©Ç¢©
				fs = new FileStream(sPath, FileMode.Append, FileAccess.Write, FileShare.Read);
				sw = new StreamWriter(fs);



				string sLine = "";
				if( bFirst )
				{
					sLine = "Date\tPLU\tUnitPrice\tSalesMode\tShelfLife\tDescription";
					sw.WriteLine(sLine);
				}

				// The row's DescText passes through SlpDescTextUtils.GetFirstLine before it is
				// written as the last field.
				sLine = DateTime.Now.ToString()
					+ "\t" + row["Plu_No"].ToString()
					+ "\t" + row["UnitPrice"]?.ToString()
					+ "\t" 
					+ "\t" + row["SalesMode"].ToString()
					+ "\t" + row["ShelfLife"].ToString()
					+ "\t" + SlpDescTextUtils.GetFirstLine(row["DescText"].ToString());

				sw.WriteLine(sLine);
			}
			catch
			{}
			finally
			{
				if (sw != null) sw.Close();
				if (fs != null) fs.Close();
			}
		}

		/// <summary>
		/// Ìq´üðoÍ·é
		/// </summary>
		/// <param name="row">Úğ¢éIuWFNg</param>
		public void WriteItemUpdateLog(DataRow row)
		{
			if (!this.m_bItemUpdate)
			{
				return;
			}

			FileStream fs = null;
			StreamWriter sw = null;
		
			try
			{
				// t@CpXÌæŸ
				string sPath = this.m_sItemUpdatePath;
				bool bFirst = false;
				if (!System.IO.File.Exists(sPath)) 
				{
					bFirst = true;
				}

				// À¶¶Ì©Ç¢©
				fs = new FileStream(sPath, FileMode.Append, FileAccess.Write, FileShare.Read);
				sw = new StreamWriter(fs);



				string sLine = "";
				if( bFirst )
				{
					sLine = "Date\tItemNo\tItemCode\tItemName";
					sw.WriteLine(sLine);
				}

				// Writes one line per call with the item number, code and name from the row.
				sLine = DateTime.Now.ToString()
					+ "\t" + row["Item_No"].ToString()
					+ "\t" + row["ItemCode"]?.ToString()
					+ "\t" + row["ItemName"]?.ToString();

				sw.WriteLine(sLine);
			}
			catch
			{}
			finally
			{
				if (sw != null) sw.Close();
				if (fs != null) fs.Close();
			}
		}

		/// <summary>
		/// eLÌÒðoÍ·æénXÌÚ×ðoÍ·é
		/// </summary>
		/// <param name="aAllRow">oÍèð¢é©</param>
		/// <param name="scaleStsList">ScaleÌêo</param>
		public void WriteImportSendLog( ArrayList aAllRow, ArrayList scaleStsList )
		{
			if (!this.m_bTextImportSend)
			{
				return;
			}
			
			// Nothing is written unless at least one scale is disconnected.
			bool bFound = false;
			foreach(object o in scaleStsList)
			{
				SlpScaleSts sts = (SlpScaleSts)o;
				if( !sts.m_bIsConnected)
				{
					bFound = true;
					break;
				}
			}

			if( !bFound )
			{
				return;
			}

			FileStream fs = null;
			StreamWriter sw = null;
		
			try
			{
				// t@CpXÌæŸ
				string sPath = this.m_sTextImportSendPath;
				bool bFirst = false;
				if (!System.IO.File.Exists(sPath)) 
				{
					bFirst = true;
				}

				// À¶¶Ì©Ç¢©
				fs = new FileStream(sPath, FileMode.Append, FileAccess.Write, FileShare.Read);
				sw = new StreamWriter(fs);

				
				string sLine = "";
				if( bFirst )
				{
					sLine = "Date\tScale\tImport File\tTo Database\tPlu\tUnitPrice\tSalesMode\tShelfLife\tDescription";
					sw.WriteLine(sLine);
				}

				foreach(SlpScaleSts scaleSts in scaleStsList)
				{
					if( !scaleSts.m_bIsConnected)
					{
						// Every row is repeated for each disconnected scale: 2 offline scales and
						// 3 rows give 6 lines, each prefixed with the time and the scale name.
						foreach(ArrayList aRow in aAllRow )
						{
							sLine = DateTime.Now.ToString() + "\t" + scaleSts.m_sName + "\t";
							foreach( string s in aRow )
							{
								sLine += s + "\t";
							}

							sw.WriteLine( sLine );
						}
					}
				}
			}
			catch
			{}
			finally
			{
				if (sw != null) sw.Close();
				if (fs != null) fs.Close();
			}
		}
		
		/// <summary>
		/// PLUÒt@CÌOðoÍ·é
		/// GÒÂè
		///
		/// PLUOÝ¢Ì¿iÌ½ßÉ·ÅØÌOðæé·éB
		/// </summary>
		/// <param name="aAllRow">oÍèð¢é©</param>
		public void WriteImportPluLog( ArrayList aAllRow )
		{
			if (!this.m_bPluImport)
			{
				return;
			}

			FileStream fs = null;
			StreamWriter sw = null;
		
			try
			{
				// t@CpXÌæŸ
				string sPath = this.m_sPluImportPath;
				bool bFirst = false;
				if (!System.IO.File.Exists(sPath)) 
				{
					bFirst = true;
				}

				fs = new FileStream(sPath, FileMode.Append, FileAccess.Write, FileShare.Read);
				sw = new StreamWriter(fs);

				string sLine = "";
				if( bFirst )
				{
					sLine = "Date\tImport File\tTo Database\tPlu\tOldPrice\tNewPrice\tSalesMode\tShelfLife\tDescription";
					sw.WriteLine(sLine);
				}

				foreach(ArrayList aRow in aAllRow )
				{
					sLine = DateTime.Now.ToString() + "\t";
					for(int i = 0;i<aRow.Count;i++)
					{
						sLine += aRow[i].ToString() + "\t";

						// After the value at index 2, the PLU number under the header, the old
						// price is inserted, so row {file, db, plu, price, ...} becomes file, db,
						// plu, old price, price, and so on.
						if(i==2)
						{
							// The lookup uses the current time, so it finds only prices that
							// WritePluOldPrice recorded within this same clock minute.
							sLine += GetOldPrice(DateTime.Now,aRow[i].ToString()) + "\t";
						}
					}
					sw.WriteLine(sLine);
				}
			}
			catch
			{}
			finally
			{
				if (sw != null) sw.Close();
				if (fs != null) fs.Close();
				// Runs even after a failure, so each import consults only prices recorded since
				// the previous one; when the log is disabled this is never reached and the file is
				// left in place.
				if (System.IO.File.Exists(SlpApp.theApp.m_sWorkDirectory + "\\Logs\\PluOldPrice.txt"))
				{
					System.IO.File.Delete(SlpApp.theApp.m_sWorkDirectory + "\\Logs\\PluOldPrice.txt");
				}
			}
		}
		
		/// <summary>
		/// ¤iÒt@CÌOðoÍ·é
		/// GÒÂè
		///
		/// PLUOÝ¢Ì¿iÌ½ßÉ·ÅØÌOðæé·éB
		/// </summary>
		/// <param name="aAllRow">oÍèð¢é©</param>
		public void WriteImportItemLog( ArrayList aAllRow )
		{
			if (!this.m_bItemImport)
			{
				return;
			}

			FileStream fs = null;
			StreamWriter sw = null;
		
			try
			{
				// t@CpXÌæŸ
				string sPath = this.m_sItemImportPath;
				bool bFirst = false;
				if (!System.IO.File.Exists(sPath)) 
				{
					bFirst = true;
				}

				fs = new FileStream(sPath, FileMode.Append, FileAccess.Write, FileShare.Read);
				sw = new StreamWriter(fs);

				string sLine = "";
				if( bFirst )
				{
					sLine = "Date\tImport File\tTo Database\tItemNo\tItemCode\tItemName";
					sw.WriteLine(sLine);
				}

				foreach(ArrayList aRow in aAllRow )
				{
					sLine = DateTime.Now.ToString() + "\t";
					for(int i = 0;i<aRow.Count;i++)
					{
						sLine += aRow[i].ToString() + "\t";
					}
					sw.WriteLine(sLine);
				}
			}
			catch
			{}
			finally
			{
				if (sw != null) sw.Close();
				if (fs != null) fs.Close();
			}
		}

		/// <summary>
		/// PÉ´ÁÄEðŸÁ½PÉ®ê¥nß©çIxÄÎÊÅê¹èOÌÏXÌOð¢Œ·B	
		/// </summary>
		/// <param name="oldTime">¢ÉíèÒðIt@CÌÏXç¶²ã</param>
		/// <param name="sPluNo">PLU</param>
		/// <returns>PrimUpper</returns>
		private string GetOldPrice(DateTime oldTime, string sPluNo)
		{
			// "0" is returned when the file is absent, nothing matches or reading fails.
			string sPrice = "0";
			string sFileName = SlpApp.theApp.m_sWorkDirectory + "\\Logs\\PluOldPrice.txt";

			

			if(!System.IO.File.Exists(sFileName)) return sPrice;

			FileStream fs = null;
			StreamReader sr = null;

			string sLine = "";
			try
			{
				fs = new FileStream(sFileName, FileMode.Open, FileAccess.Read, FileShare.Read);		
				sr = new StreamReader(fs);
				 
				while ((sLine = sr.ReadLine()) != null)
				{
					string[] sArrLine = sLine.Split('\t');
					// This parse sits outside the inner try; a bad timestamp goes to the outer
					// catch, which ends the search and returns "0".
					DateTime dtTemp = System.Convert.ToDateTime(sArrLine[0].ToString());
					
					try
					{
						//Ì1.ÉæéC³E·ÅØÌæ¾
						if(dtTemp.Date.CompareTo(oldTime.Date) == 0 &&
							dtTemp.Hour == oldTime.Hour &&
							dtTemp.Minute == oldTime.Minute &&
							sArrLine[1].ToString() == sPluNo)
						{
							// The first matching line wins: for a PLU priced twice in one minute,
							// the earlier recorded old price is returned.
							sPrice = sArrLine[3].ToString();
							return sPrice;
						}
					}
					catch
					{
						return sPrice;
					}
				}
			}
			catch
			{}
			finally
			{
				if (sr != null) sr.Close();
				if (fs != null) fs.Close();
			}
			return sPrice;
		}

		/// <summary>
		/// gÌOðLÂúÔiújÉííµÄk·éB
		/// ûÌÚ×oÍApPLUMíðLÂúÔiújÌÝA»êÈO¢ÌÅQĜÂ·éB
		/// äK¥ÍLÂúÔiújÅížªlOÜ¶éV¢tOÅüèA
		/// Xð¶¶·éBúð±¦½ãÍt@CpXÆø­Ö¦A
		/// ¶µ½Xt@CíœASÄÌª±Ì\bh©çÄÎêé±ÆÉÈéB
		/// </summary>
		public void CompactAllLogFile()
		{
			// Each log is trimmed on its own; a missing file returns at once inside
			// CompactLogFile.
			this.CompactLogFile(m_sPluSendPath, m_nPluSendKeepDays);
			this.CompactLogFile(m_sTextImportSummaryPath, m_nTextImportSummaryKeepDays);

			this.CompactLogFile(m_sScaleStatusPath, m_nScaleStatusKeepDays);
			this.CompactLogFile(m_sPluImportPath, m_nPluImportKeepDays);
			this.CompactLogFile(m_sPluUpdatePath, m_nPluUpdateKeepDays);
			this.CompactLogFile(m_sTextImportSendPath, m_nTextImportSendKeepDays);

			this.CompactLogFile(m_sItemSendPath, m_nItemSendKeepDays);
			this.CompactLogFile(m_sItemImportPath, m_nItemImportKeepDays);
			this.CompactLogFile(m_sItemUpdatePath, m_nItemUpdateKeepDays);

		}
		

		/// <summary>
		/// êÂÌOÌÌíèúÂO¢Ì­·éB
		/// </summary>
		/// <param name="sFileName">sFileName</param>
		/// <param name="nKeepDays">nKeepDays</param>
		private void CompactLogFile(string sFileName, int nKeepDays)
		{
			//f[^tt@CªÈ¯êÎ½¿ÉIíÁ½é©¦½Í­(^æˆÈ)
			if( !System.IO.File.Exists(sFileName)) return;

			FileStream fsSrc = null;
			FileStream fsDst = null;
			StreamReader sr = null;
			StreamWriter sw = null;

			string sLine = "";
			bool bCompleted = false;
			try
			{
				fsSrc = new FileStream(sFileName, FileMode.Open, FileAccess.Read, FileShare.Read);
				// Kept lines are written to a sibling ".tmp" file opened with FileShare.None, so
				// the original is replaced only after a full pass.
				fsDst = new FileStream(sFileName + ".tmp", FileMode.Create, FileAccess.Write, FileShare.None);			
				sr = new StreamReader(fsSrc);
				sw = new StreamWriter(fsDst);

				// Ws­Ä©çÚ×oÍ·é
				sLine = sr.ReadLine();
				// Ü¶foÍŠ
				sw.WriteLine(sLine);
				// eP[^ÌŠÚ×
				while ((sLine = sr.ReadLine()) != null)
				{
					string[] sArrLine = sLine.Split('\t');
					try
					{
						// The trim lets the scale status format, whose first field ends in '|',
						// parse like the others; lines that do not parse, including blank and
						// summary lines, are dropped.
						DateTime dtTemp = System.Convert.ToDateTime(sArrLine[0].ToString().TrimEnd('|'));

						// s¶Aú`FbNµÄ©ðù«Ü
						if( dtTemp.Date.CompareTo( DateTime.Now.Date.AddDays(0 - nKeepDays) ) > 0 )
						{
							// A line stays when its date is later than today minus keep days: with
							// 3, lines from today and the two days before stay. With 0 no
							// past-dated line remains.
							sw.WriteLine(sLine);
						}
					}
					catch
					{
					}
				}
				bCompleted = true;
			}
			catch
			{}
			finally
			{
				// à«ª·×ÄOÁÄçì¬
				if (sr != null) sr.Close();
				if (fsSrc != null) fsSrc.Close();
				// The writer must be closed to flush the kept lines into the .tmp file, and the
				// source closed to release its handle, before File.Copy can overwrite it.
				if (sw != null) sw.Close();
				if (fsDst != null) fsDst.Close();

				// Runs only after a complete pass, so the log is replaced only when every line
				// was read.
				if (bCompleted)
				{
					System.IO.File.Copy(sFileName + ".tmp", sFileName, true);
					System.IO.File.Delete(sFileName + ".tmp");
				}
			}
		}

		#endregion
	}
}
