// Written for the build: the general settings setup object, which the first commit uses through
// SlpSetup.m_GeneralSettings but does not hold. Only the members that this project's files use;
// the file layout of SlpSerialize is this class's own (version 100).
using System;
using System.Collections;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.SlpApp;

namespace Teltavik.Slp.Setup
{
	/// <summary>
	/// General server settings: country, log and keep-days settings, limits, import tags, price
	/// zones and the permission lists.
	/// </summary>
	[Serializable]
	public class SlpGeneralSetup : ISlpSetupItem
	{
		private const int nCurrentVersion = 102;

		/// <summary>
		/// Which data table operation each scale model can do by comms, indexed [table id, model];
		/// 'y' means supported. Every table up to the child table end is supported on every model.
		/// </summary>
		public static char[,] aCommsOpMatrix = MakeMatrix((int)SlpDataTableId.SlpChildTable_End, (int)SlpScaleModel.SlpScaleModel_End);

		/// <summary>
		/// Which receive operation that has no data table (ScaleReceiveID) each model can do,
		/// indexed [receive id, model].
		/// </summary>
		public static char[,] aCommsNonDbOpMatrix = MakeMatrix((int)ScaleReceiveID.ScaleReceiveID_End, (int)SlpScaleModel.SlpScaleModel_End);

		public SlpCountryVersion	m_nCountryVersion = SlpCountryVersion.International;
		public SlpScaleModel		m_nDefaultScaleModel = SlpScaleModel.AC4000;
		public EventLogLevel		m_nEventLogLevel = EventLogLevel.consise;
		public SlpTranFileNameFormat m_nTranFileNameFormat = SlpTranFileNameFormat.StandardName;
		public string				m_sCustomerCode = "";
		public string				m_sTitleName = "";
		public string				m_sLogDir = "";
		public string				m_sBackupDir = "";
		public string				m_sZalviMexPosFileName = "";
		public string				m_sImportCmdTag = "";
		public string				m_sImportCmdUpd = "";
		public string				m_sImportCmdDel = "";
		public string				m_sImportZoneTag = "";
		public string				m_sImportZoneFlagTag = "";

		public int					m_nMaxCommsLogSize = 1000000;
		public int					m_nCommunicationTimeout = 30;
		public int					m_nScaleReplyTimeout = 10;
		public int					m_nAnswerFileCheckTimeout = 30;
		public int					m_nLinkCheckInterval = 60;
		public bool					m_bCheckScaleStatus = false;		// the server host pings the scales every m_nCheckScaleTime minutes
		public int					m_nCheckScaleTime = 5;
		public int					m_nScaleListRefreshInterval = 0;	// seconds; 0 = the scale list does not refresh itself
		public int					m_nStartDayOfWeek = 0;				// first day of the week (DayOfWeek, 0 = Sunday)
		public int					m_nAutoBackupDays = 0;
		public int					m_nDbBackupKeepDays = 30;
		public int					m_nEventLogKeepDays = 30;
		public int					m_nServiceJournalKeepDays = 30;
		public int					m_nTransactionDataKeepDays = 30;
		public int					m_nHourlyProdDataKeepDays = 30;
		public int					m_nTraceabilityProdDataKeepDays = 30;
		public int					m_nMarkdownPluTotalDataKeepDays = 30;
		public int					m_nReturnedPluTotalDataKeepDays = 30;
		public int					m_nDepositReturnedTotalDataKeepDays = 30;
		public int					m_nVatTotalDataKeepDays = 30;
		public int					m_nOperatorVoidTotalDataKeepDays = 30;
		public int					m_nPluVoidTotalDataKeepDays = 30;
		public int					m_nDrawerReportDataKeepDays = 30;
		public int					m_nPaidInOutDataKeepDays = 30;

		public int					m_nMaxPluNo = 999999;
		public int					m_nMaxStoreNo = 99;
		public int					m_nMaxScrollMsgNo = 99;
		public int					m_nPluLineNo = 0;
		public int					m_nWarehouseNo = 0;
		public int					m_nWPLMode = 0;
		public int					m_nWPLPriceMasterRec = 0;
		public int					m_nWPLDeliveryTruckRec = 0;

		public int					m_nNumExMsg1 = 0;
		public int					m_nNumExMsg2 = 0;
		public int					m_nNumExMsg3 = 0;
		public int					m_nNumCoupon = 0;
		public int					m_nNumExMsgDigits = 4;
		public MsgTextType			m_MapExMsg1 = MsgTextType.None;
		public MsgTextType			m_MapExMsg2 = MsgTextType.None;
		public MsgTextType			m_MapExMsg3 = MsgTextType.None;
		public MsgTextType			m_MapCoupon = MsgTextType.None;

		public bool					m_bUseMsg28forXT = false;
		public bool					m_bEnableVitaminsMinerals = false;
		public SlpDataTableId		m_nVitaminsMineralsLink = SlpDataTableId.none;
		public bool					checkBoxIzCsvCheck = false;

		/// <summary>Price zones that vary per zone, and the zone names and groups.</summary>
		public SlpArrayList			m_aZoneFields = new SlpArrayList();
		public SlpArrayList			m_aZoneNames = new SlpArrayList();
		public SlpArrayList			m_aZoneGroups = new SlpArrayList();

		// Read by SlpMain (092): the menu item selected at the start, the logo file shown beside the
		// menu, and the day the transaction data was last zipped ("yyyy-MM-dd").
		public string				m_sDefaultDispMenu = "";
		public string				m_sLogoIconPath = "";
		public string				m_sRunTranDate = "";

		public SlpSettingItemList	m_aSettings = new SlpSettingItemList("Setting", 84, false);
		public SlpSettingItemList	m_aOperationPermissions = new SlpSettingItemList("Operation", 43, true);
		public SlpSettingItemList	m_aDataPermissions = new SlpSettingItemList("DataTable", 177, true);
		public SlpSettingItemList	m_aReportPermissions = new SlpSettingItemList("Report", 41, true);
		public SlpSettingItemList	m_aScaleStatusPermissions = new SlpSettingItemList("ScaleStatus", (int)ScaleStatusButtons.ScaleStatusFunctions_End, true);

		// Settings the text and host imports of Teltavik.Slp.AppLogic read (not stored in the archive):
		public string				m_sImportCmdAdd = "";				// command tag of an added record (beside m_sImportCmdUpd, m_sImportCmdDel)
		public string				m_sCoolDeptNo = "";					// departments (comma list) the COOL host import takes
		public bool					m_bCoolSkipTare = false;
		public bool					m_bCoolImpExtraMsgNo = false;
		public int					m_nCoolFmtNo = 0;					// second label format of a COOL PLU
		public string				m_nChangeBefore = "1";				// currency conversion: rate of the old currency
		public string				m_sChangeLater = "1";				// rate of the new currency
		public string				m_nDigitNumber = "0";				// decimal places after the conversion
		public int					m_nBackup = 0;						// rounding: 0 normal, 1 down, 2 up, 3 to 0/3/5/8
		public string				m_sCurrency = "";					// currency unit of the exported sales totals
		public bool					m_bFirstRow = false;				// the exported sales totals file starts with a title line

		// Window settings of the label and configuration tool (stored from version 102):
		public bool					m_bToolBarChkSts = true;			// main toolbar shown
		public bool					m_bToolBarSubLblChkSts = true;		// sub-label toolbar shown
		public bool					m_bStatusBarChkSts = true;			// status bar shown
		public bool					m_bAllTitleSts = false;				// library shows all titles, not only the product titles
		public bool					m_brefScaleStatu = false;			// scale status monitor refreshes itself
		public int					m_nNumRef = 10;						// its refresh interval (10 to 200)

		/// <summary>True when price zone fields are set up.</summary>
		public bool IsPriceZonesEnabled
		{
			get { return m_aZoneFields.Count > 0; }
		}

		/// <summary>True when the price zone groups setting is on.</summary>
		public bool IsPriceZoneGroupEnabled
		{
			get { return m_aSettings.GetSetting((int)SlpSettingId.EnablePriceZoneGroup); }
		}

		private static char[,] MakeMatrix(int nRows, int nCols)
		{
			char[,] a = new char[nRows, nCols];
			for (int i = 0; i < nRows; i++)
				for (int j = 0; j < nCols; j++)
					a[i, j] = 'y';
			return a;
		}

		public bool IsLogDebug
		{
			get { return m_nEventLogLevel == EventLogLevel.debug; }
		}

		public bool IsLogDetails
		{
			get { return m_nEventLogLevel == EventLogLevel.verbose || m_nEventLogLevel == EventLogLevel.debug; }
		}

		public bool IsLogSummary
		{
			get { return m_nEventLogLevel != EventLogLevel.none; }
		}

		public bool IsAsianCountry
		{
			get
			{
				switch (m_nCountryVersion)
				{
					case SlpCountryVersion.Thailand:
					case SlpCountryVersion.HongKong:
					case SlpCountryVersion.Indonesia:
					case SlpCountryVersion.China:
					case SlpCountryVersion.Phillipines:
					case SlpCountryVersion.Taiwan:
					case SlpCountryVersion.Singapore:
					case SlpCountryVersion.Malaysia:
					case SlpCountryVersion.Japan:
					case SlpCountryVersion.India:
					case SlpCountryVersion.Vietnam:
					case SlpCountryVersion.Cambodia:
						return true;
				}
				return false;
			}
		}

		public bool IsOperationSupported(SlpOperationId nOperation)
		{
			return m_aOperationPermissions.GetSetting((int)nOperation);
		}

		/// <summary>True when the PLU field holds one value per price zone.</summary>
		public bool IsZoneField(int nFieldId)
		{
			return m_aZoneFields.Contains(nFieldId);
		}

		/// <summary>The name of a price zone, or "Zone n" when it has none.</summary>
		public string GetZoneName(int nZone)
		{
			if (nZone > 0 && nZone <= m_aZoneNames.Count && !string.IsNullOrEmpty((string)m_aZoneNames[nZone - 1]))
				return (string)m_aZoneNames[nZone - 1];
			return string.Format("Zone {0}", nZone);
		}

		/// <summary>The configured price zones, 1 to the number of zone names, with their names.</summary>
		public ArrayList m_aPriceZones
		{
			get
			{
				ArrayList aZones = new ArrayList();
				for (int nZone = 1; nZone <= m_aZoneNames.Count; nZone++)
					aZones.Add(new SlpFieldValue(nZone, GetZoneName(nZone)));
				return aZones;
			}
		}

		/// <summary>The price zones of the zone group with this id; empty when there is none.</summary>
		public ArrayList GetZoneIDListByGroup(int nZoneGroupID)
		{
			ArrayList aZones = new ArrayList();
			foreach (SlpZoneGroup group in m_aZoneGroups)
			{
				if (group.m_nZoneGroupID == nZoneGroupID)
					aZones.AddRange(group.m_aPriceZones);
			}
			return aZones;
		}

		/// <summary>Called when the settings have been replaced; turns the event log on or off.</summary>
		public void OnUpdateSetup()
		{
			if (SlpApp.theApp.m_EventLog != null)
				SlpApp.theApp.m_EventLog.m_bIsEnabled = (m_nEventLogLevel != EventLogLevel.none);
		}

		public void SlpSerialize(SlpArchive ar)
		{
			int nVersion = ar.CheckVersion(nCurrentVersion);
			int n = (int)m_nCountryVersion;		ar.SerializeInt32(ref n);	m_nCountryVersion = (SlpCountryVersion)n;
			n = (int)m_nDefaultScaleModel;		ar.SerializeInt32(ref n);	m_nDefaultScaleModel = (SlpScaleModel)n;
			n = (int)m_nEventLogLevel;			ar.SerializeInt32(ref n);	m_nEventLogLevel = (EventLogLevel)n;
			n = (int)m_nTranFileNameFormat;		ar.SerializeInt32(ref n);	m_nTranFileNameFormat = (SlpTranFileNameFormat)n;
			n = (int)m_MapExMsg1;				ar.SerializeInt32(ref n);	m_MapExMsg1 = (MsgTextType)n;
			n = (int)m_MapExMsg2;				ar.SerializeInt32(ref n);	m_MapExMsg2 = (MsgTextType)n;
			n = (int)m_MapExMsg3;				ar.SerializeInt32(ref n);	m_MapExMsg3 = (MsgTextType)n;
			n = (int)m_MapCoupon;				ar.SerializeInt32(ref n);	m_MapCoupon = (MsgTextType)n;
			n = (int)m_nVitaminsMineralsLink;	ar.SerializeInt32(ref n);	m_nVitaminsMineralsLink = (SlpDataTableId)n;

			ar.SerializeString(ref m_sCustomerCode);
			ar.SerializeString(ref m_sTitleName);
			ar.SerializeString(ref m_sLogDir);
			ar.SerializeString(ref m_sBackupDir);
			ar.SerializeString(ref m_sZalviMexPosFileName);
			ar.SerializeString(ref m_sImportCmdTag);
			ar.SerializeString(ref m_sImportCmdUpd);
			ar.SerializeString(ref m_sImportCmdDel);
			ar.SerializeString(ref m_sImportZoneTag);
			ar.SerializeString(ref m_sImportZoneFlagTag);

			ar.SerializeInt32(ref m_nMaxCommsLogSize);
			ar.SerializeInt32(ref m_nCommunicationTimeout);
			ar.SerializeInt32(ref m_nScaleReplyTimeout);
			ar.SerializeInt32(ref m_nAnswerFileCheckTimeout);
			ar.SerializeInt32(ref m_nLinkCheckInterval);
			ar.SerializeInt32(ref m_nAutoBackupDays);
			ar.SerializeInt32(ref m_nDbBackupKeepDays);
			ar.SerializeInt32(ref m_nEventLogKeepDays);
			ar.SerializeInt32(ref m_nServiceJournalKeepDays);
			ar.SerializeInt32(ref m_nTransactionDataKeepDays);
			ar.SerializeInt32(ref m_nHourlyProdDataKeepDays);
			ar.SerializeInt32(ref m_nTraceabilityProdDataKeepDays);
			ar.SerializeInt32(ref m_nMarkdownPluTotalDataKeepDays);
			ar.SerializeInt32(ref m_nReturnedPluTotalDataKeepDays);
			ar.SerializeInt32(ref m_nDepositReturnedTotalDataKeepDays);
			ar.SerializeInt32(ref m_nVatTotalDataKeepDays);
			ar.SerializeInt32(ref m_nOperatorVoidTotalDataKeepDays);
			ar.SerializeInt32(ref m_nPluVoidTotalDataKeepDays);
			ar.SerializeInt32(ref m_nDrawerReportDataKeepDays);
			ar.SerializeInt32(ref m_nPaidInOutDataKeepDays);
			ar.SerializeInt32(ref m_nMaxPluNo);
			ar.SerializeInt32(ref m_nMaxStoreNo);
			ar.SerializeInt32(ref m_nMaxScrollMsgNo);
			ar.SerializeInt32(ref m_nPluLineNo);
			ar.SerializeInt32(ref m_nWarehouseNo);
			ar.SerializeInt32(ref m_nWPLMode);
			ar.SerializeInt32(ref m_nWPLPriceMasterRec);
			ar.SerializeInt32(ref m_nWPLDeliveryTruckRec);
			ar.SerializeInt32(ref m_nNumExMsg1);
			ar.SerializeInt32(ref m_nNumExMsg2);
			ar.SerializeInt32(ref m_nNumExMsg3);
			ar.SerializeInt32(ref m_nNumCoupon);
			ar.SerializeInt32(ref m_nNumExMsgDigits);
			ar.SerializeInt32(ref m_nScaleListRefreshInterval);
			ar.SerializeInt32(ref m_nStartDayOfWeek);
			ar.SerializeBoolean(ref m_bUseMsg28forXT);
			ar.SerializeBoolean(ref m_bEnableVitaminsMinerals);
			ar.SerializeBoolean(ref checkBoxIzCsvCheck);

			m_aZoneFields.SlpSerialize(ar);
			m_aZoneNames.SlpSerialize(ar);
			m_aZoneGroups.SlpSerialize(ar);
			m_aSettings.SlpSerialize(ar);
			m_aOperationPermissions.SlpSerialize(ar);
			m_aDataPermissions.SlpSerialize(ar);
			m_aReportPermissions.SlpSerialize(ar);
			if (nVersion >= 101)
			{
				ar.SerializeBoolean(ref m_bCheckScaleStatus);
				ar.SerializeInt32(ref m_nCheckScaleTime);
			}
			if (nVersion >= 102)
			{
				ar.SerializeBoolean(ref m_bToolBarChkSts);
				ar.SerializeBoolean(ref m_bToolBarSubLblChkSts);
				ar.SerializeBoolean(ref m_bStatusBarChkSts);
				ar.SerializeBoolean(ref m_bAllTitleSts);
				ar.SerializeBoolean(ref m_brefScaleStatu);
				ar.SerializeInt32(ref m_nNumRef);
			}
		}
	}
}
