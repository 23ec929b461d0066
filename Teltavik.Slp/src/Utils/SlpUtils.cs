// Written for the build: the helper class that the first commit's files call as SlpUtils (country,
// customer and model checks, settings, file and directory helpers, bitmap packing). Only the
// members that this project's files use, with their behaviour worked out from the callers.
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using ICSharpCode.SharpZipLib.Zip.Compression;
using ICSharpCode.SharpZipLib.Zip.Compression.Streams;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;
using ICSharpCode.SharpZipLib.Zip;
using Teltavik.Slp.Resource;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Setup;

namespace Teltavik.Slp.Utils
{
	public class SlpUtils
	{
		private const int nThumbnailSize = 64;

		#region settings and country

		private static SlpGeneralSetup General
		{
			get { return SlpApp.theApp.theSetup.m_GeneralSettings; }
		}

		private static SlpCountryVersion Country
		{
			get { return General.m_nCountryVersion; }
		}

		private static bool IsCustomer(string sCode)
		{
			string s = General.m_sCustomerCode;
			return s != null && s.Trim().ToUpper() == sCode;
		}

		public static bool GetSetting(SlpSettingId nId)
		{
			return General.m_aSettings.GetSetting((int)nId);
		}

		public static bool IsNzAust
		{
			get { return Country == SlpCountryVersion.NZ || Country == SlpCountryVersion.Australia; }
		}

		public static bool IsUsaCanada
		{
			get { return Country == SlpCountryVersion.USA || Country == SlpCountryVersion.Canada; }
		}

		public static bool IsSthAmerica
		{
			get { return Country == SlpCountryVersion.SouthAmerica; }
		}

		public static bool IsArgentina
		{
			get { return Country == SlpCountryVersion.Argentina; }
		}

		public static bool IsHKChina
		{
			get { return Country == SlpCountryVersion.HongKong || Country == SlpCountryVersion.China; }
		}

		public static bool IsAusAlreza
		{
			get { return Country == SlpCountryVersion.Australia && IsCustomer("ALREZA"); }
		}

		public static bool IsAusCostco
		{
			get { return Country == SlpCountryVersion.Australia && IsCustomer("COSTCO"); }
		}

		public static bool IsTaiwanAlrezaMeatCutTest
		{
			get { return Country == SlpCountryVersion.Taiwan && IsCustomer("ALREZA"); }
		}

		public static bool IsZalviMex
		{
			get { return IsCustomer("ZALVIMEX"); }
		}

		public static bool IsSurefire
		{
			get { return IsCustomer("SUREFIRE"); }
		}

		public static bool IsCyvoZa
		{
			get { return IsCustomer("CYVOZA"); }
		}

		public static bool IsIndonesiaRaltetro
		{
			get { return Country == SlpCountryVersion.Indonesia && IsCustomer("RALTETRO"); }
		}

		public static bool IsMscu2000
		{
			get { return IsCustomer("MSCU2000"); }
		}

		public static bool IsPosFeed
		{
			get { return IsCustomer("POSFEED"); }
		}

		public static bool IsArPelsanix
		{
			get { return IsCustomer("CRRFRAR"); }
		}

		public static bool IsArRenbenex
		{
			get { return IsCustomer("JMBDCAR"); }
		}

		public static bool IsAltaRel
		{
			get { return IsCustomer("PNGDCPT"); }
		}

		public static bool IsQuaraLia
		{
			get { return IsCustomer("AVEIOENT"); }
		}

		public static bool IsZentaViaDta
		{
			get { return IsCustomer("SCALEDTA"); }
		}

		/// <summary>The ZentaVia customer in the Baltic version (Latvia).</summary>
		public static bool IsZentaViaDtaLatvia
		{
			get { return IsCustomer("SCALEDTA_LATVIA"); }
		}

		public static bool IsCPSWHO
		{
			get { return IsCustomer("CPSWHO"); }
		}

		/// <summary>Hong Kong with IP-EMZ scales, which keep their transactions as production data.</summary>
		public static bool IsIPEMZHK
		{
			get { return Country == SlpCountryVersion.HongKong && SlpApp.theApp.theSetup.m_ScaleSettings.SysTypeExist(SlpScaleModel.IPEMZ); }
		}

		/// <summary>The extra functions of the V version, for Thailand only.</summary>
		public static bool EnableSlpVFunc
		{
			get { return Country == SlpCountryVersion.Thailand && GetSetting(SlpSettingId.EnableSlpVFunctionsThailandOnly); }
		}

		public static bool IsUseCategoryKeys
		{
			get { return SlpApp.theApp.theSetup.m_ScaleSettings.SysTypeExist(SlpScaleModel.UNI7); }
		}

		public static bool IsEuropeCountry(SlpCountryVersion nCountry)
		{
			switch (nCountry)
			{
				case SlpCountryVersion.Iceland:
				case SlpCountryVersion.Sweden:
				case SlpCountryVersion.WesternEurope:
				case SlpCountryVersion.Hungary:
				case SlpCountryVersion.Baltic:
				case SlpCountryVersion.EastEurope:
				case SlpCountryVersion.Cyrille:
				case SlpCountryVersion.Greece:
				case SlpCountryVersion.Finland:
				case SlpCountryVersion.Turkey:
					return true;
			}
			return false;
		}

		/// <summary>True when the scale of this stream talks the European protocol.</summary>
		public static bool IsEUComms(SlpCommsSerialize ar)
		{
			return IsEuropeCountry(ar.m_nCountryVersion);
		}

		/// <summary>True when the country of the setup talks the European protocol.</summary>
		public static bool IsEUComms()
		{
			return IsEuropeCountry(Country);
		}

		public static bool IsUSAComms()
		{
			return IsUsaCanada;
		}

		public static bool IsDigiComms()
		{
			return Country == SlpCountryVersion.Japan;
		}

		public static bool IsSr2000CT()
		{
			return IsNzAust && SlpApp.theApp.theSetup.m_ScaleSettings.SysTypeExist(SlpScaleModel.SR2000);
		}

		public static bool IsExportImportByUTF8()
		{
			return GetSetting(SlpSettingId.ExportImportByUTF8);
		}

		public static bool IsExportImportByUniCode()
		{
			return GetSetting(SlpSettingId.ExportImportByUniCode);
		}

		public static string GetCountryName(SlpCountryVersion nCountry)
		{
			return GetResourceName(nCountry.ToString());
		}

		/// <summary>The scale list refreshes by itself when an interval is set.</summary>
		public static bool EnabledScaleListRefresh()
		{
			return General.m_nScaleListRefreshInterval > 0;
		}

		/// <summary>PLU exports carry the price master columns, read from the IZ price master tables, when an IZ7000
		/// scale is configured and the setup does not keep a single price master.</summary>
		public static bool EnabledPriceMaster()
		{
			return IsFTPComms() && !GetSetting(SlpSettingId.IsSinglePriceMaster);
		}

		/// <summary>True when a scale of the setup is sent its files by FTP (IZ7000).</summary>
		public static bool IsFTPComms()
		{
			return SlpApp.theApp.theSetup.m_ScaleSettings.SysTypeExist(SlpScaleModel.IZ7000);
		}

		#endregion

		#region scale models

		public static bool IsChinaBc4000(SlpScaleModel nModel)
		{
			return nModel == SlpScaleModel.BC4000 && (Country == SlpCountryVersion.China || Country == SlpCountryVersion.HongKong);
		}

		public static bool IsChinaBc4000(int nModel)
		{
			return IsChinaBc4000((SlpScaleModel)nModel);
		}

		public static bool IsNonChinaBc4000(SlpScaleModel nModel)
		{
			return nModel == SlpScaleModel.BC4000 && !IsChinaBc4000(nModel);
		}

		public static bool IsThailandBc4000(SlpScaleModel nModel)
		{
			return nModel == SlpScaleModel.BC4000 && Country == SlpCountryVersion.Thailand;
		}

		public static bool IsNzBc4000(SlpScaleModel nModel)
		{
			return nModel == SlpScaleModel.BC4000 && Country == SlpCountryVersion.NZ;
		}

		public static bool IsUsaCanadaBc4kAc4k(SlpScaleModel nModel)
		{
			return IsUsaCanada && IsAcOrBc4000(nModel);
		}

		public static bool IsAcOrBc4000(SlpScaleModel nModel)
		{
			return nModel == SlpScaleModel.AC4000 || nModel == SlpScaleModel.BC4000;
		}

		/// <summary>The Astra protocol (BCD record numbers in message 0).</summary>
		public static bool IsAstraComms(SlpScaleModel nModel)
		{
			return nModel == SlpScaleModel.AstraXT || nModel == SlpScaleModel.AC4000XT || IsChinaBc4000(nModel);
		}

		/// <summary>The WM4000 is the IPEMZ model sold in Europe.</summary>
		public static bool IsWm4000(SlpScaleModel nModel)
		{
			return nModel == SlpScaleModel.IPEMZ && IsEuropeCountry(Country);
		}

		public static bool IsUni7(SlpScaleModel nModel)
		{
			return nModel == SlpScaleModel.UNI7;
		}

		public static bool IsWpl5000(SlpScaleModel nModel)
		{
			return nModel == SlpScaleModel.WPL5000;
		}

		public static bool IsSR2000Uni7(SlpScaleModel nModel)
		{
			return nModel == SlpScaleModel.SR2000 || nModel == SlpScaleModel.UNI7;
		}

		/// <summary>The models driven by the Net4 protocol.</summary>
		public static bool IsNet4Scale(SlpScaleModel nModel)
		{
			switch (nModel)
			{
				case SlpScaleModel.WMAI:
				case SlpScaleModel.UNI9:
				case SlpScaleModel.UNI8:
				case SlpScaleModel.UNI10:
				case SlpScaleModel.WMMICRO:
					return true;
			}
			return false;
		}

		/// <summary>Models whose labels can link a second label (label numbers from 100).</summary>
		public static bool IsSupportLinkLabel(SlpScaleModel nModel)
		{
			return nModel == SlpScaleModel.SR2000 || nModel == SlpScaleModel.UNI7 || IsNet4Scale(nModel);
		}

		/// <summary>Models that take one logo at a time (Net4 and UNI-7) instead of the whole logo table.</summary>
		public static bool IsSupportedOnebyOneLogo(SlpScaleModel nModel)
		{
			return IsNet4Scale(nModel) || IsUni7(nModel);
		}

		/// <summary>
		/// Models that apply a scale configuration only after a reset key: the 4000 series
		/// keyboard scales, and a UNI-7 used as a UNI-3.
		/// </summary>
		public static bool NeedSendResetKey(SlpScaleModel nModel, bool bIsUni3)
		{
			return IsAcOrBc4000(nModel) || IsAstraComms(nModel) || (IsUni7(nModel) && bIsUni3);
		}

		public static string Get880AutoMachineTypeName(MachineTypeOf880Auto nType)
		{
			return GetResourceName(nType.ToString());
		}

		public static string GetScaleModelName(SlpScaleModel nModel)
		{
			return nModel.ToString();
		}

		#endregion

		#region tables and names

		public static bool IsKeyboardTable(SlpDataTableId nTableId)
		{
			return nTableId == SlpDataTableId.Keyboard || nTableId == SlpDataTableId.KeyboardKeys;
		}

		/// <summary>True for a main table that has child tables sent with it.</summary>
		public static bool HasChildTable(SlpDataTableId nTableId)
		{
			switch (nTableId)
			{
				case SlpDataTableId.PLU:
				case SlpDataTableId.Keyboard:
				case SlpDataTableId.IndexPresets:
				case SlpDataTableId.CategoryPresets:
				case SlpDataTableId.Campaigns:
				case SlpDataTableId.PriceChanges:
				case SlpDataTableId.SrPresets:
				case SlpDataTableId.Uni7Presets:
				case SlpDataTableId.Uni7SelfPresets:
				case SlpDataTableId.Uni3Presets:
				case SlpDataTableId.Uni3SelfPresets:
				case SlpDataTableId.Net4Presets:
				case SlpDataTableId.Scheme:
				case SlpDataTableId.Traceability:
				case SlpDataTableId.Customer:
				case SlpDataTableId.IzBlend:
				case SlpDataTableId.IzInstruction:
					return true;
			}
			return false;
		}

		public static string GetSlpDataTableName(SlpDataTableId nTableId)
		{
			return GetResourceName(nTableId.ToString());
		}

		public static string GetSlpSetupTypeName(SlpSetupType nSetupType)
		{
			return GetResourceName(nSetupType.ToString());
		}

		public static string GetDataOpTypeName(DataOpType nOp)
		{
			return GetResourceName(nOp.ToString());
		}

		public static string GetSlpProdTableName(SlpProdTableId nTableId)
		{
			return GetResourceName(nTableId.ToString());
		}

		public static string GetRemoteOperationName(SlpRemoteOpeStatus nStatus)
		{
			return GetResourceName(nStatus.ToString());
		}

		public static string GetYesNoString(bool bValue)
		{
			return GetResourceName(bValue ? "Yes" : "No");
		}

		/// <summary>The text of a comms error code a scale reported; the number when there is none.</summary>
		public static string GetScaleCommsErrorString(int nErrorId)
		{
			return GetNumberedText("ScaleCommsError", nErrorId);
		}

		/// <summary>The text of an error code in a scale's own error log; the number when there is none.</summary>
		public static string GetScaleErrorString(int nErrorId)
		{
			return GetNumberedText("ScaleError", nErrorId);
		}

		private static string GetNumberedText(string sPrefix, int nId)
		{
			string sKey = sPrefix + nId.ToString();
			string s = ResourceManage.GetString(sKey);
			return string.IsNullOrEmpty(s) || s == sKey ? nId.ToString() : s;
		}

		/// <summary>True when the name is the field's column name or its title, case and spaces aside.</summary>
		public static bool IsMatchingField(SlpDbField field, string sName, SlpDataTableId nTableId)
		{
			if (field == null || string.IsNullOrEmpty(sName))
				return false;
			string sWanted = sName.Trim();
			return string.Equals(field.m_sName, sWanted, StringComparison.OrdinalIgnoreCase)
				|| string.Equals(GetResourceName(field.m_sName), sWanted, StringComparison.OrdinalIgnoreCase);
		}

		public static string GetErrorMessage(SlpErrCode nErrCode)
		{
			return GetResourceName(nErrCode.ToString());
		}

		private static string GetResourceName(string sKey)
		{
			string s = ResourceManage.GetString(sKey);
			return string.IsNullOrEmpty(s) ? sKey : s;
		}

		public static string GetWin32ErrorMessage(int nError)
		{
			return new System.ComponentModel.Win32Exception(nError).Message;
		}

		public static string GetInstallPath()
		{
			return ResourceManage.GetInstallPath();
		}

		/// <summary>Only the production transaction fields that have a column are exported.</summary>
		public static bool IsAvailableProductionTransactionField(SlpField field)
		{
			return field != null && field.m_nId >= 0;
		}

		#endregion

		#region numbers

		public static bool LimitCheck(int nValue, int nMin, int nMax)
		{
			return nValue >= nMin && nValue <= nMax;
		}

		public static bool LimitCheck(long nValue, long nMin, long nMax)
		{
			return nValue >= nMin && nValue <= nMax;
		}

		public static bool CheckBit(int nFlags, int nBit)
		{
			return (nFlags & (1 << nBit)) != 0;
		}

		public static int SetBit(int nFlags, int nBit, bool bValue)
		{
			return bValue ? (nFlags | (1 << nBit)) : (nFlags & ~(1 << nBit));
		}

		/// <summary>Price types 2 and 3 are the percent markdowns.</summary>
		public static bool IsPercentMarkdown(int nPriceType)
		{
			return nPriceType == 2 || nPriceType == 3;
		}

		/// <summary>A price in cents as text with two decimals; a weighed price (nUsePrice 0) gets "/kg".</summary>
		public static string GetFormattedPrice(int nUnitPrice, int nUsePrice)
		{
			string s = (nUnitPrice / 100.0).ToString("0.00");
			return nUsePrice == 0 ? s + "/kg" : s;
		}

		/// <summary>Appends the modulus 10 check digit (weights 3 and 1 from the right) to a code of digits.</summary>
		public static string SetModulus10Weight3(string sCode)
		{
			int nSum = 0;
			bool bWeight3 = true;
			for (int i = sCode.Length - 1; i >= 0; i--)
			{
				if (!char.IsDigit(sCode[i]))
					continue;
				int n = sCode[i] - '0';
				nSum += bWeight3 ? n * 3 : n;
				bWeight3 = !bWeight3;
			}
			return sCode + ((10 - nSum % 10) % 10).ToString();
		}

		#endregion

		#region files

		public static bool CopyFile(string sSource, string sDest, bool bOverwrite)
		{
			try
			{
				File.Copy(sSource, sDest, bOverwrite);
				return true;
			}
			catch (Exception e)
			{
				SlpApp.theApp.m_EventLog.LogException(e);
				return false;
			}
		}

		public static bool DeleteFile(string sFile)
		{
			try
			{
				if (File.Exists(sFile))
					File.Delete(sFile);
				return true;
			}
			catch (Exception e)
			{
				SlpApp.theApp.m_EventLog.LogException(e);
				return false;
			}
		}

		public static bool DeleteDirectory(string sDir)
		{
			try
			{
				if (Directory.Exists(sDir))
					Directory.Delete(sDir, true);
				return true;
			}
			catch (Exception e)
			{
				SlpApp.theApp.m_EventLog.LogException(e);
				return false;
			}
		}

		public static byte[] GetByteFromFile(string sFile)
		{
			return File.Exists(sFile) ? File.ReadAllBytes(sFile) : null;
		}

		private static string GetBackupDir(string sFile)
		{
			string sDir = General.m_sBackupDir;
			if (string.IsNullOrEmpty(sDir))
				sDir = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(sFile)), "Backup");
			return sDir;
		}

		/// <summary>
		/// Copies the file into the backup folder under its name and the current date and time;
		/// with bPurge, backups of it older than nKeepDays are deleted.
		/// </summary>
		public static bool BackupFile(string sFile, int nKeepDays, bool bPurge)
		{
			if (!File.Exists(sFile))
				return false;
			string sDir = GetBackupDir(sFile);
			Directory.CreateDirectory(sDir);
			string sName = Path.GetFileNameWithoutExtension(sFile);
			string sExt = Path.GetExtension(sFile);
			bool bSaved = CopyFile(sFile, Path.Combine(sDir, string.Format("{0}{1:yyyyMMddHHmmss}{2}", sName, DateTime.Now, sExt)), true);
			if (bPurge)
				DeleteOldFiles(sDir, sName + "*" + sExt, nKeepDays, true);
			return bSaved;
		}

		/// <summary>Backs up the currency conversion file that stands beside the database.</summary>
		public static bool BackupCurrencyConvertFile(string sDbName, int nKeepDays, bool bPurge)
		{
			string sFile = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(sDbName)), "CurrencyConvert.csv");
			return File.Exists(sFile) && BackupFile(sFile, nKeepDays, bPurge);
		}

		/// <summary>Deletes files matching the pattern last written more than nKeepDays ago.</summary>
		public static void DeleteOldFiles(string sDir, string sPattern, int nKeepDays, bool bLog)
		{
			if (nKeepDays <= 0 || !Directory.Exists(sDir))
				return;
			DateTime limit = DateTime.Now.AddDays(-nKeepDays);
			foreach (string sFile in Directory.GetFiles(sDir, sPattern))
			{
				if (File.GetLastWriteTime(sFile) < limit)
				{
					DeleteFile(sFile);
					if (bLog)
						SlpApp.theApp.m_EventLog.LogMessage("Deleted old file " + sFile);
				}
			}
		}

		/// <summary>Deletes files matching the pattern created more than nKeepDays ago.</summary>
		public static void DeleteOldFilesByOsDate(string sDir, string sPattern, int nKeepDays)
		{
			if (!Directory.Exists(sDir))
				return;
			DateTime limit = DateTime.Now.AddDays(-nKeepDays);
			foreach (string sFile in Directory.GetFiles(sDir, sPattern))
			{
				if (File.GetCreationTime(sFile) < limit)
					DeleteFile(sFile);
			}
		}

		/// <summary>Deletes old log files from the log folder.</summary>
		public static void DeleteOldFiles2()
		{
			string sDir = General.m_sLogDir;
			if (!string.IsNullOrEmpty(sDir))
				DeleteOldFiles(sDir, "*.log", General.m_nEventLogKeepDays, false);
		}

		public static void DeleteOldDirectories(string sDir, string sPattern, int nKeepDays)
		{
			if (nKeepDays <= 0 || !Directory.Exists(sDir))
				return;
			DateTime limit = DateTime.Now.AddDays(-nKeepDays);
			foreach (string sSub in Directory.GetDirectories(sDir, sPattern))
			{
				if (Directory.GetLastWriteTime(sSub) < limit)
					DeleteDirectory(sSub);
			}
		}

		/// <summary>
		/// Connects a network folder with a user and password. Returns 0 on success, else the
		/// Win32 error code.
		/// </summary>
		public static int NetworkAuthentication(string sRemotePath, string sUser, string sPassword)
		{
			if (string.IsNullOrEmpty(sUser) || !sRemotePath.StartsWith(@"\\"))
				return 0;
			Win32Api.NETRESOURCE nr = new Win32Api.NETRESOURCE();
			nr.dwType = 1;	// RESOURCETYPE_DISK
			nr.lpRemoteName = sRemotePath.TrimEnd('\\');
			try
			{
				int nRes = Win32Api.WNetAddConnection2(ref nr, sPassword, sUser, 0);
				return nRes == 1219 ? 0 : nRes;	// ERROR_SESSION_CREDENTIAL_CONFLICT: already connected
			}
			catch (Exception)
			{
				return Directory.Exists(sRemotePath) ? 0 : 53;	// ERROR_BAD_NETPATH
			}
		}

		/// <summary>Connects the log and backup folders when they are on the network.</summary>
		public static void LogAndBackupDirAuthentication()
		{
			// The folders carry no credentials of their own; a network folder is used as the
			// process's user reaches it, so only its presence is checked and logged.
			foreach (string sDir in new string[] { General.m_sLogDir, General.m_sBackupDir })
			{
				if (!string.IsNullOrEmpty(sDir) && sDir.StartsWith(@"\\") && !Directory.Exists(sDir) && SlpApp.theApp.m_EventLog != null)
					SlpApp.theApp.m_EventLog.LogMessage("Cannot reach folder " + sDir);
			}
		}

		/// <summary>The font control that starts a message line of the table in its default font.</summary>
		public static string GetDefaultMsgFont(SlpDataTableId nTableId)
		{
			return SlpDescTextUtils.GetScaleFontString(SlpDescTextUtils.GetDefaultFont(nTableId, 0));
		}

		/// <summary>The font control that starts the first PLU name line in its default font.</summary>
		public static string GetDefaultPluFont()
		{
			return GetDefaultMsgFont(SlpDataTableId.PLU);
		}

		/// <summary>The extension of a file without its dot ("BMP" for "a.BMP").</summary>
		public static string GetFileExtFromPath(string sPath)
		{
			return Path.GetExtension(sPath).TrimStart('.');
		}

		/// <summary>The file name without folder and extension.</summary>
		public static string GetFileNameFromPath(string sPath)
		{
			return Path.GetFileNameWithoutExtension(sPath);
		}

		public static string GetFolderNameFromPath(string sPath)
		{
			return Path.GetDirectoryName(sPath);
		}

		/// <summary>Unpacks the zip file into the folder.</summary>
		public static void ZipToFile(string sZipFile, string sFolder)
		{
			new FastZip().ExtractZip(sZipFile, sFolder, null);
		}

		private static string TransactionDataDir
		{
			get { return Path.Combine(SlpApp.theApp.m_sWorkDirectory, "TransactionData"); }
		}

		/// <summary>Packs the transaction CSV files into a zip named after their first and last date.</summary>
		public static void DoZipTransactionData()
		{
			try
			{
				if (!Directory.Exists(TransactionDataDir))
					return;
				FileZipCreate zip = FileZipCreate.ZipFileInstance();
				zip.FileDirectoryPath = TransactionDataDir;
				string sName = zip.GetZipFileName();
				if (sName == null)
					return;
				zip.ZipFileCreateName = Path.Combine(TransactionDataDir, sName + ".zip");
				zip.ZipFileCreate();
			}
			catch (Exception e)
			{
				SlpApp.theApp.m_EventLog.LogException(e);
			}
		}

		/// <summary>Deletes the transaction zips past the keep days.</summary>
		public static void DoRemoveZipFile()
		{
			try
			{
				FileZipCreate zip = FileZipCreate.ZipFileInstance();
				zip.FileDirectoryPath = TransactionDataDir;
				zip.RemoveZipFile();
			}
			catch (Exception e)
			{
				SlpApp.theApp.m_EventLog.LogException(e);
			}
		}

		/// <summary>Deletes the transaction CSV files once this week's zip of them has been made.</summary>
		public static void DoRemoveTransactionCsv()
		{
			try
			{
				FileZipCreate zip = FileZipCreate.ZipFileInstance();
				zip.FileDirectoryPath = TransactionDataDir;
				if (Directory.Exists(TransactionDataDir) && zip.ConfirmZip((DayOfWeek)General.m_nStartDayOfWeek))
					zip.DelAllDirFiles();
			}
			catch (Exception e)
			{
				SlpApp.theApp.m_EventLog.LogException(e);
			}
		}

		/// <summary>
		/// Deletes the sales transactions older than the transaction keep days from every loaded
		/// sales-transaction database, as SlpDbServer.CompactSalesTransData does for a stand-alone db.
		/// </summary>
		public static void DoKeepSalesTransDatas()
		{
			try
			{
				DateTime limit = DateTime.Now.Date - new TimeSpan(General.m_nTransactionDataKeepDays, 0, 0, 0);
				lock (SlpApp.theApp.theSTranDbs)
				{
					foreach (SlpApp.SlpSTranDb db in SlpApp.theApp.theSTranDbs)
					{
						if (db == null || db.m_tableTableSalesTransactionData == null)
							continue;
						SlpDbServerTable table = (SlpDbServerTable)db.m_aTables[db.m_tableTableSalesTransactionData.m_nTableIdx];
						SlpDbField field = db.m_tableTableSalesTransactionData.GetField(SlpFieldID.SALES_DATE_TIME);
						System.Data.DataRow[] rows = table.GetDataTable().Select(
							String.Format("{0} < '{1}'", field.m_sName, limit.ToShortDateString()));
						if (rows.Length == 0)
							continue;
						foreach (System.Data.DataRow row in rows)
							row.Delete();
						table.UpdateChanges(false, "", 0);
					}
				}
			}
			catch (Exception e)
			{
				SlpApp.theApp.m_EventLog.LogException(e);
			}
		}

		/// <summary>
		/// Sets the last write time of each custom log file to now once an import has written its
		/// entries, so the files show the import's end. The progress window of the import, when one
		/// is shown, handles its pending messages first.
		/// </summary>
		public static void RewriteCustomLogLastWriteTime(Form progress)
		{
			if (progress != null)
				Application.DoEvents();
			try
			{
				SlpSetupCustLog log = SlpApp.theApp.theSetup.m_CustLog;
				DateTime now = DateTime.Now;
				foreach (string sPath in new string[] { log.m_sPluUpdatePath, log.m_sPluImportPath, log.m_sPluSendPath,
					log.m_sItemUpdatePath, log.m_sItemImportPath, log.m_sItemSendPath, log.m_sTextImportSummaryPath,
					log.m_sTextImportSendPath, log.m_sScaleStatusPath })
				{
					if (!String.IsNullOrEmpty(sPath) && File.Exists(sPath))
						File.SetLastWriteTime(sPath, now);
				}
			}
			catch (Exception e)
			{
				SlpApp.theApp.m_EventLog.LogException(e);
			}
		}

		#endregion

		#region windows and fonts

		/// <summary>True while a form is open in the Visual Studio designer.</summary>
		public static bool IsInDesignMode()
		{
			return LicenseManager.UsageMode == LicenseUsageMode.Designtime
				|| Process.GetCurrentProcess().ProcessName == "devenv";
		}

		/// <summary>The family the printed reports and lists use.</summary>
		private static FontFamily ReportFontFamily
		{
			get { return FontFamily.GenericSansSerif; }
		}

		public static Font GetReportFont(float fSize)
		{
			return new Font(ReportFontFamily, fSize);
		}

		public static Font GetReportFont(float fSize, FontStyle style, GraphicsUnit unit)
		{
			return new Font(ReportFontFamily, fSize, style, unit);
		}

		/// <summary>Moves the font to the report family, its size changed by nSizeDelta points.</summary>
		public static void ModifyFonts(ref Font font, int nSizeDelta)
		{
			if (font == null)
				return;
			font = new Font(ReportFontFamily, Math.Max(1f, font.Size + nSizeDelta), font.Style, font.Unit);
		}

		public static void ModifyFonts(TextBox textBox)
		{
			Font font = textBox.Font;
			ModifyFonts(ref font, 0);
			textBox.Font = font;
		}

		/// <summary>Refuses a typed character that the scales' text encoding of the country cannot carry.</summary>
		public static void OnKeypress(object sender, KeyPressEventArgs e)
		{
			if (char.IsControl(e.KeyChar))
				return;
			Encoding enc = Encoding.GetEncoding(SlpDescTextUtils.GetEncoding(Country).CodePage,
				EncoderFallback.ExceptionFallback, DecoderFallback.ExceptionFallback);
			try
			{
				enc.GetBytes(new char[] { e.KeyChar });
			}
			catch (EncoderFallbackException)
			{
				e.Handled = true;
			}
		}

		/// <summary>An image from its stored bytes (a copy, so the bytes need not stay open); null when empty.</summary>
		public static Image GetImageFromBytes(byte[] aData)
		{
			if (aData == null || aData.Length == 0)
				return null;
			using (MemoryStream ms = new MemoryStream(aData))
			using (Image image = Image.FromStream(ms))
				return new Bitmap(image);
		}

		#endregion

		#region bitmaps

		/// <summary>Packs bitmap bytes with deflate; null when the input is empty or packing fails.</summary>
		public static byte[] CompressBitmap(byte[] aData)
		{
			if (aData == null || aData.Length == 0)
				return null;
			try
			{
				using (MemoryStream ms = new MemoryStream())
				{
					using (DeflaterOutputStream ds = new DeflaterOutputStream(ms, new Deflater(Deflater.BEST_COMPRESSION)))
					{
						ds.IsStreamOwner = false;
						ds.Write(aData, 0, aData.Length);
					}
					return ms.ToArray();
				}
			}
			catch (Exception)
			{
				return null;
			}
		}

		public static byte[] DecompressBitmap(byte[] aData)
		{
			if (aData == null)
				return null;
			using (MemoryStream msOut = new MemoryStream())
			{
				using (InflaterInputStream ins = new InflaterInputStream(new MemoryStream(aData)))
				{
					ins.CopyTo(msOut);
				}
				return msOut.ToArray();
			}
		}

		private static void CreateImageFile(string sFileName, byte[] aData)
		{
			string sDir = Path.GetDirectoryName(Path.GetFullPath(sFileName));
			Directory.CreateDirectory(sDir);
			File.WriteAllBytes(sFileName, aData ?? new byte[0]);
		}

		public static void CreateImageFileNet4(string sFileName, byte[] aData)
		{
			CreateImageFile(sFileName, aData);
		}

		public static void CreateImageFileUni8(string sFileName, byte[] aData)
		{
			CreateImageFile(sFileName, aData);
		}

		public static void CreateImageFileUni10(string sFileName, byte[] aData)
		{
			CreateImageFile(sFileName, aData);
		}

		/// <summary>A small PNG of the image in the file, kept in proportion.</summary>
		private static byte[] CreateThumbnailData(string sFileName, int nSize)
		{
			using (Image image = Image.FromFile(sFileName))
			{
				double f = Math.Min((double)nSize / image.Width, (double)nSize / image.Height);
				int w = Math.Max(1, (int)(image.Width * f));
				int h = Math.Max(1, (int)(image.Height * f));
				using (Bitmap thumb = new Bitmap(w, h))
				{
					using (Graphics g = Graphics.FromImage(thumb))
						g.DrawImage(image, 0, 0, w, h);
					using (MemoryStream ms = new MemoryStream())
					{
						thumb.Save(ms, ImageFormat.Png);
						return ms.ToArray();
					}
				}
			}
		}

		public static byte[] CreateThumbnailDataNet4(string sFileName)
		{
			return CreateThumbnailData(sFileName, nThumbnailSize);
		}

		public static byte[] CreateThumbnailDataUni8(string sFileName)
		{
			return CreateThumbnailData(sFileName, nThumbnailSize);
		}

		public static byte[] CreateThumbnailDataUni10(string sFileName)
		{
			return CreateThumbnailData(sFileName, nThumbnailSize);
		}

		#endregion
	}
}
