/*
 * Holds every setup section of the application as public fields, and SlpSerialize saves or
 * restores them in one fixed order gated by archive version. UpdateSetupObject lets callers swap a
 * whole section by SlpSetupType. A parallel array, m_aSetupObjects, maps each setup type value to
 * the section object that is current for it. RefreshSetupArray rebuilds that array after every
 * swap, so it has to run whenever a field is replaced. UpdateSupportedFunctions derives this
 * instance's operation, data-table and report permission lists from the scale models present, and
 * the three Is...Supported checks AND those lists with the general settings' lists. Static helpers
 * compare database settings and end sessions when those settings change.
 */
using System;
using System.Collections;
using Teltavik.Slp.Resource;
using Teltavik.Slp.Utils;
using Teltavik.Slp.ScaleDb;


namespace Teltavik.Slp.Setup
{

	/// <summary>
	/// Class that contains all setup settings
	/// </summary>
	[Serializable()]
	public class SlpSetup : SlpSetupContainer
	{
		public const int		nMaxPriceZone = 99999;
		public const int		nMaxPriceZoneStandard = 9999; // used in WPL5000 and IQ5000
		/// <summary>
		/// Highest archive version this class writes. Each section in SlpSerialize is gated on the
		/// version CheckVersion returns, and the last gate is "greater than 125", so at 126 every
		/// section is written and read. A new section needs a higher value here and a gate on that
		/// number, placed after the existing sections so that older archives still read in the same
		/// order.
		/// </summary>
		public const int		CURRENT_VERSION = 126;
		/// <summary>
		/// Indexed by the integer value of SlpSetupType: slot n holds the object currently stored
		/// in the field for type n, or null for values that no section is registered under.
		/// RefreshSetupArray fills it, and UpdateSetupObject keeps it in step after each accepted
		/// swap.
		/// </summary>
		public ArrayList		m_aSetupObjects = new ArrayList();	// Keep backup of the setup objects
		/// <summary>
		/// One SlpLock per setup type slot, 47 in all, each created with m_LockTimeout in the
		/// constructor. IsSetupLocked indexes this list by SlpSetupType value, so a type whose
		/// value is 47 or more has no lock, and the ArrayList indexer then throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		public ArrayList		m_aSetupLocks = new ArrayList();

		// setup objects
		public	SlpGeneralSetup			m_GeneralSettings = new SlpGeneralSetup();
		/// <summary>
		/// Single PLU import definition, serialized from version 104 on. For archives at version
		/// 120 or below, SlpSerialize gives it a fixed name and passes it to
		/// m_PluImportSettingList.UpdatePluImportDef instead of reading the list.
		/// </summary>
		public SlpSetupPluImport		m_PluImportSettings = new SlpSetupPluImport();
		public SlpSetupImport			m_Import = new SlpSetupImport();
		public SlpSetupExport			m_Export = new SlpSetupExport();
		public	SlpSetupItemImport		m_ItemImportSettings = new SlpSetupItemImport();
		public SlpFieldList				m_aItemFields = new SlpFieldList();
		public SlpCampaignSettings		m_CampaignSettings = new SlpCampaignSettings();
		public SlpSetupMenuProtects		m_MenuProtects = new SlpSetupMenuProtects();
		public SlpSetupLabelTypeList	m_aLabelTypes = new SlpSetupLabelTypeList();
		public SlpSetupStringNos		m_aStingNo = new SlpSetupStringNos();
		public SlpSetupEmails			m_Emails = new SlpSetupEmails();
		public SlpSetupCustLog			m_CustLog = new SlpSetupCustLog();
		public SlpScaleSettings			m_ScaleSettings = new SlpScaleSettings();
		public SlpFieldList				m_aPluFields = new SlpFieldList();
		public SlpFieldList				m_aSalesTransDataFields = new SlpFieldList();
		public SlpFieldList				m_aStoreFields = new SlpFieldList();
		public SlpFieldList				m_aTrayFields = new SlpFieldList();
		public SlpFieldList				m_aWmNanoTrayFields = new SlpFieldList();
		public SlpFieldList				m_aWMAITrayFields = new SlpFieldList();
		public SlpFieldList				m_aWMMICROTrayFields = new SlpFieldList();
		public SlpFieldList				m_aProductionFields = new SlpFieldList();
		/// <summary>
		/// Replaced through UpdateSetupObject, which first compares the incoming object with the
		/// global current settings via IfNeedClose, then creates databases and possibly ends
		/// sessions.
		/// </summary>
		public SlpDbSettings			m_dbSettings = new SlpDbSettings();
		public SlpUsers					m_UserSettings = new SlpUsers();
		public SlpFontSettings			m_ScaleFontSettings = new SlpFontSettings();
		public SlpLabelSizeSettings		m_LabelSizeSettings = new SlpLabelSizeSettings();
		public SlpPresetKeySetup		m_PresetKeySettings = new SlpPresetKeySetup();
		public DefaultKbdList			m_DefaultKeyboards = new DefaultKbdList();
		public SlpApp.ScheduledOpList	m_ScheduledOps = new SlpApp.ScheduledOpList();
		public SlpImportDefs			m_ImportDefs = new SlpImportDefs();
		public SlpExportDefs			m_ExportDefs = new SlpExportDefs();
		/// <summary>
		/// List of SlpFieldValue entries, each a numeric code with a name. AddCommsErrorCddes
		/// merges a fixed set of six codes into it around serialization for archive versions above
		/// 118.
		/// </summary>
		public SlpArrayList				m_CommsErrorCodes = new SlpArrayList();
		public SlpArrayList				m_ScaleErrorCodes = new SlpArrayList();
		public SlpArrayList				m_PricePolicies = new SlpArrayList();
		public SlpSetupLabelList		m_LabelFormatSetup = new SlpSetupLabelList();
		public SlpSetupScaleConfigList	m_ScaleConfigSetup = new SlpSetupScaleConfigList();
		public SlpSetupUni7ScaleConfigList m_ScaleConfigUni7Setup = new SlpSetupUni7ScaleConfigList();
		/// <summary>
		/// The WMAI, UNI10, UNI9, UNI8 and WM-Micro configurations share the
		/// SlpSetupNet4ScaleConfigList type. UpdateSetupObject's type check therefore cannot tell
		/// them apart, and the SlpSetupType argument alone picks the field.
		/// </summary>
		public SlpSetupNet4ScaleConfigList	m_ScaleConfigWmaiSetup = new SlpSetupNet4ScaleConfigList();
		public SlpSetupNet4ScaleConfigList	m_ScaleConfigUni10Setup = new SlpSetupNet4ScaleConfigList();
		public SlpSetupNet4ScaleConfigList	m_ScaleConfigUni9Setup = new SlpSetupNet4ScaleConfigList();
		public SlpSetupNet4ScaleConfigList	m_ScaleConfigUni8Setup = new SlpSetupNet4ScaleConfigList();
		/// <summary>
		/// The UNI3 configuration uses the same list class as UNI7, and UpdateSetupObject checks it
		/// against that class.
		/// </summary>
		public SlpSetupUni7ScaleConfigList m_ScaleConfigUni3Setup = new SlpSetupUni7ScaleConfigList();
		public SlpSetupNet4ScaleConfigList	m_ScaleConfigWmMicroSetup = new SlpSetupNet4ScaleConfigList();
		public SlpSetupLogoList			m_LogoSetup = new SlpSetupLogoList();
		/// <summary>
		/// These three lists hold what the connected scale models allow, and
		/// UpdateSupportedFunctions rewrites them from scratch. IsOperationSupported and its two
		/// sibling checks need both these lists and the same-named lists in m_GeneralSettings to be
		/// true. The three lists are not registered in m_aSetupObjects and are not serialized by
		/// SlpSerialize.
		/// </summary>
		public SlpSettingItemList		m_aOperationPermissions = new SlpSettingItemList("Operation", 43, false);
		public SlpSettingItemList		m_aDataPermissions = new SlpSettingItemList("DataTable", 177, true);
		public SlpSettingItemList		m_aReportPermissions = new SlpSettingItemList("Report", 41, true);
		public SlpSetupProdReport		m_SlpSetupProdReport = new SlpSetupProdReport();
		public SlpSetupTransactionProd	m_SlpSetupProdTransaction = new SlpSetupTransactionProd();
		public SlpSetupIzTransactionProd	m_SlpSetupIzProdTransaction = new SlpSetupIzTransactionProd();
		public SlpSetupTransactionProdForCSV m_SlpSetupProdTransactionDataForCSV = new SlpSetupTransactionProdForCSV();
		/// <summary>
		/// Holds the PLU text import definitions and fills the PluTextImport slot of the setup
		/// array. For archives at version 120 or below it is not read; it receives
		/// m_PluImportSettings through UpdatePluImportDef instead.
		/// </summary>
		public SlpSetupPluImportList m_PluImportSettingList = new SlpSetupPluImportList();	// for adding PLU Text List
		/// <summary>
		/// Neither serialized by SlpSerialize nor registered in m_aSetupObjects.
		/// </summary>
		public SlpUser					m_SlpUserSettings = new SlpUser();		// Current user Setup (for display only)

		// constructor
		//
		// Purpose:
		//	this module creates & initializes a 
		//	SetupSetup object
		//
		public SlpSetup()
		{
			// update the setups list
			RefreshSetupArray();

			// add setup locks
			for(int pos = 0; pos < 47; pos++)
				m_aSetupLocks.Add(new SlpLock(m_LockTimeout));
		}

		// SlpSerialize
		//
		// Purpose:
		//	This module saves to or restores from
		//	an archive this object plus its children.
		//
		// Args:
		//	ar:		archive from/to which this object
		//			will be serialized
		//
		public override void		SlpSerialize(SlpArchive ar)
		{
			// Reused for every trace line; it is only filled and logged when storing.
			string		strTrace = string.Empty;
			// nVersion is the version this code knows. nExVersion is the version the archive
			// actually uses, and every section gate below tests nExVersion, not nVersion.
			int			nVersion = CURRENT_VERSION;		// Get the current version number
			int			nExVersion = ar.CheckVersion(nVersion);		// get the version that will uses for serialization

			// Published on the application object for the length of this call, so code reading
			// m_nSetupVersion during the child SlpSerialize calls sees the archive's version. It
			// is set back to CURRENT_VERSION at the end.
			SlpApp.theApp.m_nSetupVersion = nExVersion;		// Setup version number will be used in serializing
			
			// Before each section is stored, the writer's current stream offset is logged in hex,
			// e.g. an offset of 416 is logged as "start position= 0x1A0". Loading skips these
			// traces, so BinWriter is only touched when storing.
			if(ar.IsStoring())
			{
				strTrace = string.Format("  Save the GeneralSettings (start position= 0x{0:X})", ar.BinWriter.BaseStream.Position);
				SlpApp.theApp.m_EventLog.LogMessage(strTrace);
			}
			// The sections from here through m_DefaultKeyboards have no gate and exist in every
			// archive version. Store and load must walk the same sequence step for step, because
			// each child reads back what was written at its own position in the stream.
			m_GeneralSettings.SlpSerialize(ar);
			if(ar.IsStoring())
			{
				strTrace = string.Format("  Save the ScaleSettings (start position= 0x{0:X})", ar.BinWriter.BaseStream.Position);
				SlpApp.theApp.m_EventLog.LogMessage(strTrace);
			}
			m_ScaleSettings.SlpSerialize(ar);
			if(ar.IsStoring())
			{
				strTrace = string.Format("  Save the PluFields (start position= 0x{0:X})", ar.BinWriter.BaseStream.Position);
				SlpApp.theApp.m_EventLog.LogMessage(strTrace);
			}
			m_aPluFields.SlpSerialize(ar);
			if(ar.IsStoring())
			{
				strTrace = string.Format("  Save the StoreFields (start position= 0x{0:X})", ar.BinWriter.BaseStream.Position);
				SlpApp.theApp.m_EventLog.LogMessage(strTrace);
			}
			m_aStoreFields.SlpSerialize(ar);
			if(ar.IsStoring())
			{
				strTrace = string.Format("  Save the TrayFields (start position= 0x{0:X})", ar.BinWriter.BaseStream.Position);
				SlpApp.theApp.m_EventLog.LogMessage(strTrace);
			}
			m_aTrayFields.SlpSerialize(ar);
			if(ar.IsStoring())
			{
				strTrace = string.Format("  Save the ProductionFields (start position= 0x{0:X})", ar.BinWriter.BaseStream.Position);
				SlpApp.theApp.m_EventLog.LogMessage(strTrace);
			}
			m_aProductionFields.SlpSerialize(ar);
			if(ar.IsStoring())
			{
				strTrace = string.Format("  Save the DbSettings (start position= 0x{0:X})", ar.BinWriter.BaseStream.Position);
				SlpApp.theApp.m_EventLog.LogMessage(strTrace);
			}
			m_dbSettings.SlpSerialize(ar);
			if(ar.IsStoring())
			{
				strTrace = string.Format("  Save the UserSettings (start position= 0x{0:X})", ar.BinWriter.BaseStream.Position);
				SlpApp.theApp.m_EventLog.LogMessage(strTrace);
			}
			m_UserSettings.SlpSerialize(ar);
			if(ar.IsStoring())
			{
				strTrace = string.Format("  Save the ScaleFontSettings (start position= 0x{0:X})", ar.BinWriter.BaseStream.Position);
				SlpApp.theApp.m_EventLog.LogMessage(strTrace);
			}
			m_ScaleFontSettings.SlpSerialize(ar);
			if(ar.IsStoring())
			{
				strTrace = string.Format("  Save the PresetKeySettings (start position= 0x{0:X})", ar.BinWriter.BaseStream.Position);
				SlpApp.theApp.m_EventLog.LogMessage(strTrace);
			}
			m_PresetKeySettings.SlpSerialize(ar);
			if(ar.IsStoring())
			{
				strTrace = string.Format("  Save the LabelSizeSettings (start position= 0x{0:X})", ar.BinWriter.BaseStream.Position);
				SlpApp.theApp.m_EventLog.LogMessage(strTrace);
			}
			m_LabelSizeSettings.SlpSerialize(ar);
			if(ar.IsStoring())
			{
				strTrace = string.Format("  Save the KeyboardSettings (start position= 0x{0:X})", ar.BinWriter.BaseStream.Position);
				SlpApp.theApp.m_EventLog.LogMessage(strTrace);
			}
			m_DefaultKeyboards.SlpSerialize(ar);

			// Sections added at version 101 are skipped completely for older archives. When
			// loading such an archive, these three fields keep their constructed defaults.
			if(nExVersion >= 101)
			{
				if(ar.IsStoring())
				{
					strTrace = string.Format("  Save the ScheduledOps (start position= 0x{0:X})", ar.BinWriter.BaseStream.Position);
					SlpApp.theApp.m_EventLog.LogMessage(strTrace);
				}
				m_ScheduledOps.SlpSerialize(ar);
				if(ar.IsStoring())
				{
					strTrace = string.Format("  Save the ImportDefs (start position= 0x{0:X})", ar.BinWriter.BaseStream.Position);
					SlpApp.theApp.m_EventLog.LogMessage(strTrace);
				}
				m_ImportDefs.SlpSerialize(ar);
				if(ar.IsStoring())
				{
					strTrace = string.Format("  Save the ExportDefs (start position= 0x{0:X})", ar.BinWriter.BaseStream.Position);
					SlpApp.theApp.m_EventLog.LogMessage(strTrace);
				}
				m_ExportDefs.SlpSerialize(ar);
			}

			// Error code lists exist from version 102. The comms list is merged with the fixed
			// codes on one side or the other of its own serialization, depending on direction.
			if(nExVersion >= 102)
			{
				// When storing at a version above 118, the fixed comms codes are merged in before
				// writing, so the archive contains them.
				if(ar.IsStoring() && nExVersion > 118)
					AddCommsErrorCddes();
				if(ar.IsStoring())
				{
					strTrace = string.Format("  Save the CommsErrorCodes (start position= 0x{0:X})", ar.BinWriter.BaseStream.Position);
					SlpApp.theApp.m_EventLog.LogMessage(strTrace);
				}
				m_CommsErrorCodes.SlpSerialize(ar);
				// When loading a version above 118, the merge runs after reading, so codes missing
				// from the archive are added to the loaded list. At 118 or below no merge happens
				// in either direction.
				if(ar.IsLoading() && nExVersion > 118)
					AddCommsErrorCddes();

				if(ar.IsStoring())
				{
					strTrace = string.Format("  Save the ScaleErrorCodes (start position= 0x{0:X})", ar.BinWriter.BaseStream.Position);
					SlpApp.theApp.m_EventLog.LogMessage(strTrace);
				}
				m_ScaleErrorCodes.SlpSerialize(ar);
			}
			// Price policies exist from version 103 onward.
			if(nExVersion >= 103)
			{
				if(ar.IsStoring())
				{
					strTrace = string.Format("  Save the PricePolicies (start position= 0x{0:X})", ar.BinWriter.BaseStream.Position);
					SlpApp.theApp.m_EventLog.LogMessage(strTrace);
				}
				m_PricePolicies.SlpSerialize(ar);
			}

			// From version 104 these five sections follow in this order; each depends on the
			// previous one having consumed exactly its own bytes.
			if(nExVersion >= 104)
			{
				if(ar.IsStoring())
				{
					strTrace = string.Format("  Save the PluImportSettings (start position= 0x{0:X})", ar.BinWriter.BaseStream.Position);
					SlpApp.theApp.m_EventLog.LogMessage(strTrace);
				}
				m_PluImportSettings.SlpSerialize(ar);
				if(ar.IsStoring())
				{
					strTrace = string.Format("  Save the Emails (start position= 0x{0:X})", ar.BinWriter.BaseStream.Position);
					SlpApp.theApp.m_EventLog.LogMessage(strTrace);
				}
				m_Emails.SlpSerialize(ar);
				if(ar.IsStoring())
				{
					strTrace = string.Format("  Save the CustomLog (start position= 0x{0:X})", ar.BinWriter.BaseStream.Position);
					SlpApp.theApp.m_EventLog.LogMessage(strTrace);
				}
				m_CustLog.SlpSerialize(ar);

				if(ar.IsStoring())
				{
					strTrace = string.Format("  Save the ImportSettings (start position= 0x{0:X})", ar.BinWriter.BaseStream.Position);
					SlpApp.theApp.m_EventLog.LogMessage(strTrace);
				}
				m_Import.SlpSerialize(ar);
				if(ar.IsStoring())
				{
					strTrace = string.Format("  Save the ExportSettings (start position= 0x{0:X})", ar.BinWriter.BaseStream.Position);
					SlpApp.theApp.m_EventLog.LogMessage(strTrace);
				}
				m_Export.SlpSerialize(ar);
			}

			// Campaign settings exist from version 107.
			if(nExVersion >= 107)
			{
				if(ar.IsStoring())
				{
					strTrace = string.Format("  Save the CampaignSettings (start position= 0x{0:X})", ar.BinWriter.BaseStream.Position);
					SlpApp.theApp.m_EventLog.LogMessage(strTrace);
				}
				m_CampaignSettings.SlpSerialize(ar);
			}

			// From version 108 the scale configuration, label format and logo lists follow, in
			// this order.
			if(nExVersion >= 108)
			{
				if(ar.IsStoring())
				{
					strTrace = string.Format("  Save the ScaleConfigSetup (start position= 0x{0:X})", ar.BinWriter.BaseStream.Position);
					SlpApp.theApp.m_EventLog.LogMessage(strTrace);
				}
				m_ScaleConfigSetup.SlpSerialize(ar);
				if(ar.IsStoring())
				{
					strTrace = string.Format("  Save the LabelFormatSetup (start position= 0x{0:X})", ar.BinWriter.BaseStream.Position);
					SlpApp.theApp.m_EventLog.LogMessage(strTrace);
				}
				m_LabelFormatSetup.SlpSerialize(ar);
				if(ar.IsStoring())
				{
					strTrace = string.Format("  Save the LogoSetup (start position= 0x{0:X})", ar.BinWriter.BaseStream.Position);
					SlpApp.theApp.m_EventLog.LogMessage(strTrace);
				}
				m_LogoSetup.SlpSerialize(ar);
			}

			// From version 109 menu protection, label types and string numbers follow.
			if(nExVersion >= 109)
			{
				if(ar.IsStoring())
				{
					strTrace = string.Format("  Save the MenuProtects (start position= 0x{0:X})", ar.BinWriter.BaseStream.Position);
					SlpApp.theApp.m_EventLog.LogMessage(strTrace);
				}
				m_MenuProtects.SlpSerialize(ar);

				if(ar.IsStoring())
				{
					strTrace = string.Format("  Save the LabelTypes (start position= 0x{0:X})", ar.BinWriter.BaseStream.Position);
					SlpApp.theApp.m_EventLog.LogMessage(strTrace);
				}
				m_aLabelTypes.SlpSerialize(ar);
				if(ar.IsStoring())
				{
					strTrace = string.Format("  Save the StringNo (start position= 0x{0:X})", ar.BinWriter.BaseStream.Position);
					SlpApp.theApp.m_EventLog.LogMessage(strTrace);
				}
				m_aStingNo.SlpSerialize(ar);
			}

			// The production report setup exists from version 110.
			if(nExVersion >= 110)
			{
				if(ar.IsStoring())
				{
					strTrace = string.Format("  Save the SetupProdReport (start position= 0x{0:X})", ar.BinWriter.BaseStream.Position);
					SlpApp.theApp.m_EventLog.LogMessage(strTrace);
				}
				m_SlpSetupProdReport.SlpSerialize(ar);
			}
			// Runs for archives at version 110 or below, on store as well as on load, when the
			// country version is NZ. It acts on the PLU field list after that list has been
			// serialized above.
			if(nExVersion <= 110)
			{
				if(m_GeneralSettings.m_nCountryVersion == SlpCountryVersion.NZ)
					m_aPluFields.InitNzPluSkipSend();
			}

			// Load-only renumbering for archives older than 109: PLU field select ids and scale
			// filter types are remapped. Ids 30..50 move to 101..121, ids 12..19 move to 22..29,
			// and all other ids stay as they are.
			if(nExVersion<109 && ar.IsLoading())
			{
				int		nFieldID = 0;
				foreach(SlpField Field in m_aPluFields.m_aFields)
				{
					nFieldID = Field.m_nSelectId;
					// Example: id 35 becomes 101+35-30 = 106, and id 50 becomes 121. The second
					// test reads the original id kept in nFieldID, and the two ranges do not
					// overlap, so no id is shifted twice.
					if(nFieldID>=30 && nFieldID<=50)		// Shift the price fields to start at 101
						Field.m_nSelectId = 101+nFieldID-30;
					// Example: id 15 becomes 22+15-12 = 25, and id 19 becomes 29.
					if(nFieldID>=12 && nFieldID<=19)		// Shift the origin fields to start at 22
						Field.m_nSelectId = 22+nFieldID-12;
				}
				// Scale filters hold the same field ids in m_nFilterType and get the identical
				// remap, so filters and PLU fields keep referring to matching ids.
				foreach(SlpScaleDef sdef in m_ScaleSettings.m_aScaleDefs)
				{
					foreach(SlpRecordRange Filter in sdef.m_aFilters)
					{
						nFieldID = Filter.m_nFilterType;
						if(nFieldID>=30 && nFieldID<=50)		// Shift the price fields to start at 101
							Filter.m_nFilterType = 101+nFieldID-30;
						if(nFieldID>=12 && nFieldID<=19)		// Shift the origin fields to start at 22
							Filter.m_nFilterType = 22+nFieldID-12;
					}
				}
			}
			
			// From here most gates are strict "greater than" tests: "> 111" means the section
			// exists from version 112 on.
			if(nExVersion > 111)
			{
				if(ar.IsStoring())
				{
					strTrace = string.Format("  Save the SalesTransDataFields (start position= 0x{0:X})", ar.BinWriter.BaseStream.Position);
					SlpApp.theApp.m_EventLog.LogMessage(strTrace);
				}
				m_aSalesTransDataFields.SlpSerialize(ar);
			}
			if(nExVersion > 112)
			{
				if(ar.IsStoring())
				{
					strTrace = string.Format("  Save the SetupProdTransaction (start position= 0x{0:X})", ar.BinWriter.BaseStream.Position);
					SlpApp.theApp.m_EventLog.LogMessage(strTrace);
				}
				m_SlpSetupProdTransaction.SlpSerialize(ar);
			}
			// The UNI7 scale configuration exists from version 114.
			if(nExVersion > 113)
			{
				if(ar.IsStoring())
				{
					strTrace = string.Format("  Save the ScaleConfigUni7Setup (start position= 0x{0:X})", ar.BinWriter.BaseStream.Position);
					SlpApp.theApp.m_EventLog.LogMessage(strTrace);
				}
				m_ScaleConfigUni7Setup.SlpSerialize(ar);
			}
			if(nExVersion > 115)
			{
				if(ar.IsStoring())
				{
					strTrace = string.Format("  Save the WmNanoTrayFields (start position= 0x{0:X})", ar.BinWriter.BaseStream.Position);
					SlpApp.theApp.m_EventLog.LogMessage(strTrace);
				}
				m_aWmNanoTrayFields.SlpSerialize(ar);
			}
			if(nExVersion > 116)
			{
				if(ar.IsStoring())
				{
					strTrace = string.Format("  Save the WMAITrayFields (start position= 0x{0:X})", ar.BinWriter.BaseStream.Position);
					SlpApp.theApp.m_EventLog.LogMessage(strTrace);
				}
				m_aWMAITrayFields.SlpSerialize(ar);
			}
			// From version 118 three scale configuration lists follow: WMAI, UNI9, then UNI3.
			if(nExVersion > 117)
			{
				if(ar.IsStoring())
				{
					strTrace = string.Format("  Save the ScaleConfigWmaiSetup (start position= 0x{0:X})", ar.BinWriter.BaseStream.Position);
					SlpApp.theApp.m_EventLog.LogMessage(strTrace);
				}
				m_ScaleConfigWmaiSetup.SlpSerialize(ar);
				
				if(ar.IsStoring())
				{
					strTrace = string.Format("  Save the ScaleConfigUni9Setup (start position= 0x{0:X})", ar.BinWriter.BaseStream.Position);
					SlpApp.theApp.m_EventLog.LogMessage(strTrace);
				}
				m_ScaleConfigUni9Setup.SlpSerialize(ar);
				
				if(ar.IsStoring())
				{
					strTrace = string.Format("  Save the ScaleConfigUni3Setup (start position= 0x{0:X})", ar.BinWriter.BaseStream.Position);
					SlpApp.theApp.m_EventLog.LogMessage(strTrace);
				}
				m_ScaleConfigUni3Setup.SlpSerialize(ar);
			}
			// From version 119 the item import settings, item fields and IZ transaction setup
			// follow.
			if(nExVersion > 118)
			{
				if(ar.IsStoring())
				{
					strTrace = string.Format("  Save the ItemImportSettings (start position= 0x{0:X})", ar.BinWriter.BaseStream.Position);
					SlpApp.theApp.m_EventLog.LogMessage(strTrace);
				}
				m_ItemImportSettings.SlpSerialize(ar);
				if(ar.IsStoring())
				{
					strTrace = string.Format("  Save the ItemFields (start position= 0x{0:X})", ar.BinWriter.BaseStream.Position);
					SlpApp.theApp.m_EventLog.LogMessage(strTrace);
				}
				m_aItemFields.SlpSerialize(ar);
				if(ar.IsStoring())
				{
					strTrace = string.Format("  Save the SetupIzProdTransaction (start position= 0x{0:X})", ar.BinWriter.BaseStream.Position);
					SlpApp.theApp.m_EventLog.LogMessage(strTrace);
				}
				m_SlpSetupIzProdTransaction.SlpSerialize(ar);
			}
			// Archives before version 120 have no CSV transaction section. The else branch builds
			// its defaults with Initialization instead, on store as well as on load.
			if(nExVersion > 119)
			{
				if(ar.IsStoring())
				{
					strTrace = string.Format("  Save the SetupProdTransactionDataForCSV (start position= 0x{0:X})", ar.BinWriter.BaseStream.Position);
					SlpApp.theApp.m_EventLog.LogMessage(strTrace);
				}
				m_SlpSetupProdTransactionDataForCSV.SlpSerialize(ar);
			}
			else
			{
				m_SlpSetupProdTransactionDataForCSV.Initialization();
			}
			// The PLU import list is serialized from version 121 on.
			if(nExVersion > 120)		// for adding PLU Text List
			{
				if(ar.IsStoring())
				{
					strTrace = string.Format("  Save the PluImportSettingList (start position= 0x{0:X})", ar.BinWriter.BaseStream.Position);
					SlpApp.theApp.m_EventLog.LogMessage(strTrace);
				}
				m_PluImportSettingList.SlpSerialize(ar);
			}
			else
			{
				// Archives at version 120 or below carry only the single import definition, so it
				// gets this fixed name and is handed to the list through UpdatePluImportDef.
				m_PluImportSettings.m_sName = "Custom PLU Import 1";
				m_PluImportSettingList.UpdatePluImportDef(m_PluImportSettings);
			}

			// IQ5000
			if(nExVersion < 122)
			{
				// default : only Cat. only
				m_aPluFields.GetSlpField((int)SlpDataFieldId.slpPluPieceWeightFlag).m_nFieldUpdateFlag = 0;
			}

			// Version 122 exactly takes neither the piece-weight flag reset above (which needs a
			// version below 122) nor this section (which needs a version above 122).
			if(nExVersion > 122)
			{
				if(ar.IsStoring())
				{
					strTrace = string.Format("  Save the ScaleConfigUni8Setup (start position= 0x{0:X})", ar.BinWriter.BaseStream.Position);
					SlpApp.theApp.m_EventLog.LogMessage(strTrace);
				}
				m_ScaleConfigUni8Setup.SlpSerialize(ar);
			}
			else
			{
				// Runs whenever the gate fails, whether storing or loading, and leaves an empty
				// configuration list. The UNI10 and WM-Micro sections below follow the same
				// pattern.
				m_ScaleConfigUni8Setup.m_aScaleConfigSetups = new SlpArrayList();		// initialize for the case when no data exit.
			}

			// IQ5000:feature
			if(nExVersion > 123)
			{
				if(ar.IsStoring())
				{
					strTrace = string.Format("  Save the ScaleConfigUni10Setup (start position= 0x{0:X})", ar.BinWriter.BaseStream.Position);
					SlpApp.theApp.m_EventLog.LogMessage(strTrace);
				}
				m_ScaleConfigUni10Setup.SlpSerialize(ar);
			}
			else
			{
				m_ScaleConfigUni10Setup.m_aScaleConfigSetups = new SlpArrayList();		// initialize for the case when no data exit.
			}

			// enhance WMMicro
			if(nExVersion > 124)
			{
				if(ar.IsStoring())
				{
					strTrace = string.Format("  Save the WmMicroTrayFields (start position= 0x{0:X})", ar.BinWriter.BaseStream.Position);
					SlpApp.theApp.m_EventLog.LogMessage(strTrace);
				}
				// WM-Micro tray fields exist from version 125; below that the field keeps whatever
				// it held, with no reset.
				m_aWMMICROTrayFields.SlpSerialize(ar);
			}

			// This last gate passes for version 126, CURRENT_VERSION.
			if(nExVersion > 125)
			{
				if(ar.IsStoring())
				{
					strTrace = string.Format("  Save the ScaleConfigWmMicroSetup (start position= 0x{0:X})", ar.BinWriter.BaseStream.Position);
					SlpApp.theApp.m_EventLog.LogMessage(strTrace);
				}
				m_ScaleConfigWmMicroSetup.SlpSerialize(ar);
			}
			else
			{
				m_ScaleConfigWmMicroSetup.m_aScaleConfigSetups = new SlpArrayList();		// initialize for the case when no data exit.
			}

			// Resets the application-wide value to CURRENT_VERSION, not to whatever it held before
			// this call.
			SlpApp.theApp.m_nSetupVersion = nVersion; 	// Restore  original version number
		}

		/// <summary>
		/// Makes sure comms error codes 1, 2, 3, 4, 11 and 12 are in m_CommsErrorCodes, each named
		/// through ResourceManage. A code already present, matched by m_nValue, is left as it is,
		/// so a second call adds nothing. Every entry already in the list must be an SlpFieldValue,
		/// because each one is cast for the comparison.
		/// </summary>
		public void	AddCommsErrorCddes()
		{
			// The two arrays are parallel: ErrorNames[i] names ErrorCodes[i], so they must keep
			// the same length and order.
			int[]	ErrorCodes = new int[]{1,2,3,4,11,12};
			string[] ErrorNames = new string[]{	ResourceManage.GetString("Memory full."),
													ResourceManage.GetString("Record size is too large."),
													ResourceManage.GetString("Record format is incorrect or does not match to definition file format."),
													ResourceManage.GetString("Specified record does not exist or is not available."),
													ResourceManage.GetString("Invalid character type."),
													ResourceManage.GetString("Invalid data range.")};

			for(int nPos = 0; nPos < ErrorCodes.Length; nPos++)
			{
				// nInsPos only works as a found flag here: it stays -1 when the code is absent and
				// becomes 0 on a match.
				int		nInsPos = -1;
				for(int ErrPos = 0; m_CommsErrorCodes.Count > ErrPos; ErrPos++)
				{
					if(((SlpFieldValue)m_CommsErrorCodes[ErrPos]).m_nValue == ErrorCodes[nPos])
					{
						nInsPos = 0;
						break;
					}
				}
				if(0 > nInsPos)
				{
					SlpFieldValue	ErrCode = new SlpFieldValue();
				
					ErrCode.m_nValue = ErrorCodes[nPos];
					ErrCode.m_sName = ErrorNames[nPos];
					// Inserts at nPos, the code's position in the fixed array. Example: if the
					// list holds only code 3, code 1 goes to index 0, code 2 to index 1, code 3 is
					// skipped, and codes 4, 11 and 12 go to indexes 3, 4 and 5, giving 1, 2, 3, 4,
					// 11, 12.
					m_CommsErrorCodes.Insert(nPos, ErrCode);
				}
			}
		}

		// RefreshSetupArray
		//
		// Purpose:
		//	This module refreshes the setup array.
		//
		// Args: none
		//
		public void					RefreshSetupArray()
		{
			// Points each SlpSetupType slot of m_aSetupObjects at the field that currently holds
			// that section. When a type's value lies beyond the end of the array, the array first
			// grows with null slots, e.g. an empty array and a type value of 3 gets four nulls,
			// then slot 3 is set. It must run after any field is replaced, or the slot keeps
			// pointing at the old object.
			UpdateSetupArrayItem(SlpSetupType.GeneralSettings,	m_GeneralSettings );
			UpdateSetupArrayItem(SlpSetupType.ScaleSettings,	m_ScaleSettings );
			UpdateSetupArrayItem(SlpSetupType.PluFields,		m_aPluFields );
			UpdateSetupArrayItem(SlpSetupType.StoreFields,		m_aStoreFields );
			UpdateSetupArrayItem(SlpSetupType.TrayFields,		m_aTrayFields );
			UpdateSetupArrayItem(SlpSetupType.WmNanoTrayFields,	m_aWmNanoTrayFields );
			UpdateSetupArrayItem(SlpSetupType.WMAITrayFields,	m_aWMAITrayFields );
			UpdateSetupArrayItem(SlpSetupType.WMMICROTrayFields,	m_aWMMICROTrayFields );
			UpdateSetupArrayItem(SlpSetupType.ProductionFields, m_aProductionFields );
			UpdateSetupArrayItem(SlpSetupType.dbSettings,		m_dbSettings );
			UpdateSetupArrayItem(SlpSetupType.UserSettings,		m_UserSettings );
			UpdateSetupArrayItem(SlpSetupType.ScaleFontSettings, m_ScaleFontSettings);
			UpdateSetupArrayItem(SlpSetupType.LabelSizeSettings, m_LabelSizeSettings );
			UpdateSetupArrayItem(SlpSetupType.PresetKeySettings, m_PresetKeySettings);
			UpdateSetupArrayItem(SlpSetupType.DefaultKeyboards,	m_DefaultKeyboards );
			UpdateSetupArrayItem(SlpSetupType.ScheduledOps,		m_ScheduledOps );
			UpdateSetupArrayItem(SlpSetupType.ImportDefs,		m_ImportDefs );
			UpdateSetupArrayItem(SlpSetupType.ExportDefs,		m_ExportDefs );
			UpdateSetupArrayItem(SlpSetupType.CommsErrorCodes,	m_CommsErrorCodes );
			UpdateSetupArrayItem(SlpSetupType.ScaleErrorCodes,	m_ScaleErrorCodes );
			UpdateSetupArrayItem(SlpSetupType.PricePolicies,	m_PricePolicies );
			// The PluTextImport slot holds the whole import list, not the single
			// m_PluImportSettings definition.
			UpdateSetupArrayItem(SlpSetupType.PluTextImport,	m_PluImportSettingList );
			UpdateSetupArrayItem(SlpSetupType.Email,			m_Emails);
			UpdateSetupArrayItem(SlpSetupType.CustLog,			m_CustLog);
			UpdateSetupArrayItem(SlpSetupType.TextImport,		m_Import );
			UpdateSetupArrayItem(SlpSetupType.TextExport,		m_Export );

			// Every scale configuration list is registered under its own setup type, including the
			// five that share the Net4 list class.
			UpdateSetupArrayItem(SlpSetupType.LabelFormat, 		m_LabelFormatSetup );
			UpdateSetupArrayItem(SlpSetupType.ScaleConfig, 		m_ScaleConfigSetup );
			UpdateSetupArrayItem(SlpSetupType.ScaleUni7Config, 	m_ScaleConfigUni7Setup );
			UpdateSetupArrayItem(SlpSetupType.ScaleWmaiConfig, 	m_ScaleConfigWmaiSetup );
			UpdateSetupArrayItem(SlpSetupType.ScaleWmMicroConfig, 	m_ScaleConfigWmMicroSetup );
			UpdateSetupArrayItem(SlpSetupType.ScaleUni10Config, 	m_ScaleConfigUni10Setup );
			UpdateSetupArrayItem(SlpSetupType.ScaleUni9Config, 	m_ScaleConfigUni9Setup );
			UpdateSetupArrayItem(SlpSetupType.ScaleUni8Config, 	m_ScaleConfigUni8Setup );
			UpdateSetupArrayItem(SlpSetupType.ScaleUni3Config, 	m_ScaleConfigUni3Setup );
			UpdateSetupArrayItem(SlpSetupType.CampaignFlag,			m_CampaignSettings );
			UpdateSetupArrayItem(SlpSetupType.MenuProtect,			m_MenuProtects );
			UpdateSetupArrayItem(SlpSetupType.LabelType,			m_aLabelTypes );
			UpdateSetupArrayItem(SlpSetupType.StringNo,				m_aStingNo );
			UpdateSetupArrayItem(SlpSetupType.ProdReportField,		m_SlpSetupProdReport );
			UpdateSetupArrayItem(SlpSetupType.SalesTransDataField,	m_aSalesTransDataFields );
			UpdateSetupArrayItem(SlpSetupType.ProdTransactionField,	m_SlpSetupProdTransaction );
			UpdateSetupArrayItem(SlpSetupType.ItemTextImport,		m_ItemImportSettings );
			UpdateSetupArrayItem(SlpSetupType.ItemFields,			m_aItemFields );
			UpdateSetupArrayItem(SlpSetupType.IzProdTransactionField,m_SlpSetupIzProdTransaction );
			UpdateSetupArrayItem(SlpSetupType.ProdTransactionDataFieldForCSV,m_SlpSetupProdTransactionDataForCSV );
		}

		// UpdateSetupArrayItem
		//
		// Purpose:
		//	This module updates a setup item in the setup array
		//
		// Args:
		//	nSetupType:		setup type to update
		//	setupObject:	new value to assign to setup object
		//
		private void				UpdateSetupArrayItem(SlpSetupType nSetupType, object setupObject)
		{
			// extend setup array (if necessary)
			while((int)nSetupType >= m_aSetupObjects.Count)
				m_aSetupObjects.Add(null);
			// update setup array
			m_aSetupObjects[(int)nSetupType] = setupObject;
		}

		// UpdateSetupObject
		//
		// Purpose:
		//	This module updates a setup object with a specific object type.
		//
		// Returns:
		//	error code:		(SlpErrCode.OK):		ok
		//					(SlpErrCode.InvalidParameter):	invalid parameter
		//	
		// Args:
		//	nSetupType:		setup type to update
		//	setupObject:	new value to assign to setup object
		//
		public SlpErrCode			UpdateSetupObject(SlpSetupType nSetupType, object setupObject)
		{
			// Swaps one section by setup type and returns OK. It returns InvalidParameter if the
			// type has no case or if the object's runtime type is not exactly the expected class.
			// GetType() has to match exactly, so a subclass instance is refused, and a null
			// setupObject throws NullReferenceException at the check. A refused call leaves the
			// field and the setup array untouched.
			SlpErrCode	ec = SlpErrCode.OK;

			// update setup object in the object array
			switch(nSetupType)
			{
				case SlpSetupType.GeneralSettings:
					if(setupObject.GetType() != typeof(SlpGeneralSetup))
						return SlpErrCode.InvalidParameter;
					m_GeneralSettings = (SlpGeneralSetup)setupObject;
					// Event logging is switched on or off from the new settings' log level: any
					// level other than none enables it.
					SlpApp.theApp.m_EventLog.m_bIsEnabled = (m_GeneralSettings.m_nEventLogLevel != EventLogLevel.none);
					SlpUtils.LogAndBackupDirAuthentication();
					break;
				case SlpSetupType.ScaleSettings:
					if(setupObject.GetType() != typeof(SlpScaleSettings))
						return SlpErrCode.InvalidParameter;
					((SlpScaleSettings)setupObject).SetFileScaleInfo(m_ScaleSettings.m_aScaleDefs);
					// The SetFileScaleInfo call just before this line hands the current
					// m_aScaleDefs to the incoming settings, so it has to come before this
					// assignment drops the old object.
					m_ScaleSettings = (SlpScaleSettings)setupObject;
					// Reads the scale settings through the global setup object. That is this
					// instance's new settings only when this instance is SlpApp.theApp.theSetup.
					SlpApp.theApp.theScales.RefreshEnabledFlag(SlpApp.theApp.theSetup.m_ScaleSettings);
					m_dbSettings.CheckScaleAssignments();
					break;
				case SlpSetupType.PluFields:
					if(setupObject.GetType() != typeof(SlpFieldList))
						return SlpErrCode.InvalidParameter;
					m_aPluFields = (SlpFieldList)setupObject;
					break;
				case SlpSetupType.StoreFields:
					if(setupObject.GetType() != typeof(SlpFieldList))
						return SlpErrCode.InvalidParameter;
					m_aStoreFields = (SlpFieldList)setupObject;
					break;
				case SlpSetupType.TrayFields:
					if(setupObject.GetType() != typeof(SlpFieldList))
						return SlpErrCode.InvalidParameter;
					m_aTrayFields = (SlpFieldList)setupObject;
					break;
				case SlpSetupType.WmNanoTrayFields:
					if(setupObject.GetType() != typeof(SlpFieldList))
						return SlpErrCode.InvalidParameter;
					m_aWmNanoTrayFields = (SlpFieldList)setupObject;
					break;
				case SlpSetupType.WMAITrayFields:
					if(setupObject.GetType() != typeof(SlpFieldList))
						return SlpErrCode.InvalidParameter;
					m_aWMAITrayFields = (SlpFieldList)setupObject;
					break;
				case SlpSetupType.ProductionFields:
					if(setupObject.GetType() != typeof(SlpFieldList))
						return SlpErrCode.InvalidParameter;
					m_aProductionFields = (SlpFieldList)setupObject;
					break;
				case SlpSetupType.dbSettings:
					if(setupObject.GetType() != typeof(SlpDbSettings))
						return SlpErrCode.InvalidParameter;

					// IfNeedClose compares against SlpApp.theApp.theSetup.m_dbSettings, so it is
					// evaluated before the assignment. Afterwards the global settings may already
					// be the new object, and the comparison would find no change.
					bool isNeedClose = IfNeedClose((SlpDbSettings)setupObject);
					m_dbSettings = (SlpDbSettings)setupObject;
					// After the swap, databases are created for the new settings and scale
					// assignments are rechecked. Sessions are ended only when IfNeedClose found a
					// difference.
					m_dbSettings.CreateDatabases();
					m_dbSettings.CheckScaleAssignments();
					if(isNeedClose)
						LogoutAllSession();
					break;
				case SlpSetupType.UserSettings:
					if(setupObject.GetType() != typeof(SlpUsers))
						return SlpErrCode.InvalidParameter;
					m_UserSettings = (SlpUsers)setupObject;
					// Users are rechecked against whatever database settings are current in
					// m_dbSettings at this point.
					m_UserSettings.CheckDbAssignments();
					break;
				case SlpSetupType.ScaleFontSettings:
					if(setupObject.GetType() != typeof(SlpFontSettings))
						return SlpErrCode.InvalidParameter;
					m_ScaleFontSettings = (SlpFontSettings)setupObject;
					// The new font settings are compacted right after the swap; campaign settings
					// get the same treatment below.
					m_ScaleFontSettings.Compact();
					break;
				case SlpSetupType.LabelSizeSettings:
					if(setupObject.GetType() != typeof(SlpLabelSizeSettings))
						return SlpErrCode.InvalidParameter;
					m_LabelSizeSettings = (SlpLabelSizeSettings)setupObject;
					break;
				case SlpSetupType.PresetKeySettings:
					if(setupObject.GetType() != typeof(SlpPresetKeySetup))
						return SlpErrCode.InvalidParameter;
					m_PresetKeySettings = (SlpPresetKeySetup)setupObject;
					break;
				case SlpSetupType.DefaultKeyboards:
					if(setupObject.GetType() != typeof(DefaultKbdList))
						return SlpErrCode.InvalidParameter;
					m_DefaultKeyboards = (DefaultKbdList)setupObject;
					break;
				case SlpSetupType.ScheduledOps:
					if(setupObject.GetType() != typeof(SlpApp.ScheduledOpList))
						return SlpErrCode.InvalidParameter;
					m_ScheduledOps = (SlpApp.ScheduledOpList)setupObject;
					break;
				case SlpSetupType.ImportDefs:
					if(setupObject.GetType() != typeof(SlpImportDefs))
						return SlpErrCode.InvalidParameter;
					m_ImportDefs = (SlpImportDefs)setupObject;
					break;
				case SlpSetupType.ExportDefs:
					if(setupObject.GetType() != typeof(SlpExportDefs))
						return SlpErrCode.InvalidParameter;
					m_ExportDefs = (SlpExportDefs)setupObject;
					break;
				case SlpSetupType.CommsErrorCodes:
					if(setupObject.GetType() != typeof(SlpArrayList))
						return SlpErrCode.InvalidParameter;
					m_CommsErrorCodes = (SlpArrayList)setupObject;
					break;
				case SlpSetupType.ScaleErrorCodes:
					if(setupObject.GetType() != typeof(SlpArrayList))
						return SlpErrCode.InvalidParameter;
					m_ScaleErrorCodes = (SlpArrayList)setupObject;
					break;
				case SlpSetupType.PricePolicies:
					if(setupObject.GetType() != typeof(SlpArrayList))
						return SlpErrCode.InvalidParameter;
					m_PricePolicies = (SlpArrayList)setupObject;
					break;
				case SlpSetupType.PluTextImport:
					if(setupObject.GetType() != typeof(SlpSetupPluImportList))
						return SlpErrCode.InvalidParameter;
					m_PluImportSettingList = (SlpSetupPluImportList)setupObject;
					break;
				case SlpSetupType.Email:
					if(setupObject.GetType() != typeof(SlpSetupEmails))
						return SlpErrCode.InvalidParameter;
					m_Emails = (SlpSetupEmails)setupObject;
					break;
				case SlpSetupType.CustLog:
					if(setupObject.GetType() != typeof(SlpSetupCustLog))
						return SlpErrCode.InvalidParameter;
					m_CustLog = (SlpSetupCustLog)setupObject;
					break;
				case SlpSetupType.TextImport:
					if(setupObject.GetType() != typeof(SlpSetupImport))
						return SlpErrCode.InvalidParameter;
					m_Import = (SlpSetupImport)setupObject;
					break;
				case SlpSetupType.TextExport:
					if(setupObject.GetType() != typeof(SlpSetupExport))
						return SlpErrCode.InvalidParameter;
					m_Export = (SlpSetupExport)setupObject;
					break;
				case SlpSetupType.LabelFormat:
					if(setupObject.GetType() != typeof(SlpSetupLabelList))
						return SlpErrCode.InvalidParameter;
					m_LabelFormatSetup = (SlpSetupLabelList)setupObject;
					break;
				case SlpSetupType.ScaleConfig:
					if(setupObject.GetType() != typeof(SlpSetupScaleConfigList))
						return SlpErrCode.InvalidParameter;
					m_ScaleConfigSetup = (SlpSetupScaleConfigList)setupObject;
					break;
				case SlpSetupType.ScaleUni7Config:
					if(setupObject.GetType() != typeof(SlpSetupUni7ScaleConfigList))
						return SlpErrCode.InvalidParameter;
					m_ScaleConfigUni7Setup = (SlpSetupUni7ScaleConfigList)setupObject;
					break;
				case SlpSetupType.ScaleWmaiConfig:
					// The Net4-typed cases all accept the same class, so a list passed under
					// ScaleUni10Config is stored in the UNI10 field whichever model it was built
					// for.
					if(setupObject.GetType() != typeof(SlpSetupNet4ScaleConfigList))
						return SlpErrCode.InvalidParameter;
					m_ScaleConfigWmaiSetup = (SlpSetupNet4ScaleConfigList)setupObject;
					break;
				case SlpSetupType.ScaleUni10Config:
					if(setupObject.GetType() != typeof(SlpSetupNet4ScaleConfigList))
						return SlpErrCode.InvalidParameter;
					m_ScaleConfigUni10Setup = (SlpSetupNet4ScaleConfigList)setupObject;
					break;
				case SlpSetupType.ScaleUni9Config:
					if(setupObject.GetType() != typeof(SlpSetupNet4ScaleConfigList))
						return SlpErrCode.InvalidParameter;
					m_ScaleConfigUni9Setup = (SlpSetupNet4ScaleConfigList)setupObject;
					break;
				case SlpSetupType.ScaleUni8Config:
					if(setupObject.GetType() != typeof(SlpSetupNet4ScaleConfigList))
						return SlpErrCode.InvalidParameter;
					m_ScaleConfigUni8Setup = (SlpSetupNet4ScaleConfigList)setupObject;
					break;
				case SlpSetupType.CampaignFlag:
					if(setupObject.GetType() != typeof(SlpCampaignSettings))
						return SlpErrCode.InvalidParameter;
					m_CampaignSettings = (SlpCampaignSettings)setupObject;
					m_CampaignSettings.Compact();
					break;
				case SlpSetupType.MenuProtect:
					if(setupObject.GetType() != typeof(SlpSetupMenuProtects))
						return SlpErrCode.InvalidParameter;
					m_MenuProtects = (SlpSetupMenuProtects)setupObject;
					break;
				case SlpSetupType.LabelType:
					if(setupObject.GetType() != typeof(SlpSetupLabelTypeList))
						return SlpErrCode.InvalidParameter;
					m_aLabelTypes = (SlpSetupLabelTypeList)setupObject;
					break;
				case SlpSetupType.StringNo:
					if(setupObject.GetType() != typeof(SlpSetupStringNos))
						return SlpErrCode.InvalidParameter;
					m_aStingNo = (SlpSetupStringNos)setupObject;
					break;
				case SlpSetupType.ProdReportField:
					if(setupObject.GetType() != typeof(SlpSetupProdReport))
						return SlpErrCode.InvalidParameter;
					m_SlpSetupProdReport =  (SlpSetupProdReport)setupObject;
					break;
				case SlpSetupType.SalesTransDataField:
					if(setupObject.GetType() != typeof(SlpFieldList))
						return SlpErrCode.InvalidParameter;
					m_aSalesTransDataFields = (SlpFieldList)setupObject;
					break;
				case SlpSetupType.ProdTransactionField:
					if(setupObject.GetType() != typeof(SlpSetupTransactionProd))
						return SlpErrCode.InvalidParameter;
					m_SlpSetupProdTransaction =  (SlpSetupTransactionProd)setupObject;
					break;
				case SlpSetupType.ScaleUni3Config:
					if(setupObject.GetType() != typeof(SlpSetupUni7ScaleConfigList))
						return SlpErrCode.InvalidParameter;
					m_ScaleConfigUni3Setup = (SlpSetupUni7ScaleConfigList)setupObject;
					break;
				case SlpSetupType.IzProdTransactionField:
					if(setupObject.GetType() != typeof(SlpSetupIzTransactionProd))
						return SlpErrCode.InvalidParameter;
					m_SlpSetupIzProdTransaction =  (SlpSetupIzTransactionProd)setupObject;
					break;
				case SlpSetupType.ItemTextImport:
					if(setupObject.GetType() != typeof(SlpSetupItemImport))
						return SlpErrCode.InvalidParameter;
					m_ItemImportSettings = (SlpSetupItemImport)setupObject;
					break;
				case SlpSetupType.ItemFields:
					if(setupObject.GetType() != typeof(SlpFieldList))
						return SlpErrCode.InvalidParameter;
					m_aItemFields = (SlpFieldList)setupObject;
					break;
				case SlpSetupType.ProdTransactionDataFieldForCSV:
					if(setupObject.GetType() != typeof(SlpSetupTransactionProdForCSV))
						return SlpErrCode.InvalidParameter;
					m_SlpSetupProdTransactionDataForCSV =  (SlpSetupTransactionProdForCSV)setupObject;
					break;
				case SlpSetupType.ScaleWmMicroConfig:
					if(setupObject.GetType() != typeof(SlpSetupNet4ScaleConfigList))
						return SlpErrCode.InvalidParameter;
					m_ScaleConfigWmMicroSetup = (SlpSetupNet4ScaleConfigList)setupObject;
					break;
				case SlpSetupType.WMMICROTrayFields:
					if(setupObject.GetType() != typeof(SlpFieldList))
						return SlpErrCode.InvalidParameter;
					m_aWMMICROTrayFields = (SlpFieldList)setupObject;
					break;
				// Types without a case here return InvalidParameter before RefreshSetupArray runs.
				default:
					return SlpErrCode.InvalidParameter;
			}

			// refresh the setup array
			RefreshSetupArray();
			
			// ec is never changed from OK, because every failure returns early.
			return ec;
		}

		// IsSetupLocked
		//
		// Purpose:
		//	This module tells, if a setup type is locked or not.
		//	
		// Args:
		//	nSetupType:		setup type
		//
		public bool					IsSetupLocked(SlpSetupType nSetupType)
		{
			// Casts the slot to SlpLock and reports its IsLocked state. This is valid only for
			// setup types whose value is below 47, the number of locks the constructor creates.
			return ((SlpLock)m_aSetupLocks[(int)nSetupType]).IsLocked;
		}

		public bool		IsNutritionEnabled
		{
			// Reads only the general settings' data permission for the nutrition table, not this
			// instance's model-derived list. It can therefore be true while IsDataSupported for
			// the same table is false.
			get { return m_GeneralSettings.m_aDataPermissions.GetSetting((int)SlpDataTableId.slpPluNutriInfo); }
		}

		public bool	IsSinglePriceMaster
		{
			// Reads the single-price-master flag from the general settings' setting list.
			get { return m_GeneralSettings.m_aSettings.GetSetting((int)SlpSettingId.slpSinglePriceMaster); }
		}

		public bool IsZoneField(int nFieldId)
		{
			// Delegates to the general settings current at call time, so it follows the last
			// GeneralSettings swap.
			return m_GeneralSettings.IsZoneField(nFieldId);
		}

		public bool SysTypeExist(SlpScaleModel nModel)
		{
			// Delegates to the scale settings current at call time, so the answer follows the last
			// ScaleSettings swap. UpdateSupportedFunctions relies on it for every model block.
			return m_ScaleSettings.SysTypeExist(nModel);
		}

		public bool SysTypeOnlyExist(SlpScaleModel nModel)
		{
			return m_ScaleSettings.SysTypeOnlyExist(nModel);
		}

		// for IzScale
		public bool SysTypeIzScaleSpecificationExist(ScaleSpecification nSpec)
		{
			return m_ScaleSettings.SysTypeIzScaleSpecificationExist(nSpec);
		}

		// for IzScale
		public bool SysTypeIzScaleSpecificationOnlyExist(ScaleSpecification nSpec)
		{
			return m_ScaleSettings.SysTypeIzScaleSpecificationOnlyExist(nSpec);
		}

		// IsOperationSupported
		//
		// Purpose:
		//	This module check if an operation is supported
		//
		// Args:
		//	nOperation:		operation id
		//
		public bool IsOperationSupported(SlpOperationId nOperation)
		{
			// True only when both this instance's model-derived list and the general settings'
			// list allow the operation. Example: with only IPEMZ scales configured,
			// UpdateSupportedFunctions leaves full load disabled here, so this returns false
			// whatever the general setting says.
			return	m_aOperationPermissions.GetSetting((int)nOperation) && 
				m_GeneralSettings.m_aOperationPermissions.GetSetting((int)nOperation);
		}

		// IsDataSupported
		//
		// Purpose:
		//	This module check if an datatable is supported
		//
		// Args:
		//	nDataTable:		datatable id
		//
		public bool IsDataSupported(SlpDataTableId nTableId)
		{
			// Same AND of the two lists as for operations, indexed by data table id.
			return	m_aDataPermissions.GetSetting((int)nTableId) && 
				m_GeneralSettings.m_aDataPermissions.GetSetting((int)nTableId);
		}

		// IsReportSupported
		//
		// Purpose:
		//	This module check if a report id is supported
		//
		// Args:
		//	nReportId:		report id
		//
		public bool IsReportSupported(SlpReportId nReportId)
		{
			// Same AND of the two lists as for operations, indexed by report id.
			return	m_aReportPermissions.GetSetting((int)nReportId) && 
				m_GeneralSettings.m_aReportPermissions.GetSetting((int)nReportId);
		}

		// UpdateSupportedFunctions
		//
		// Purpose:
		//	This module updates all functions that are selectable
		//  by a user, depending on the connected weighing machines
		//
		// Args: none
		//
		public void			UpdateSupportedFunctions()
		{
			// Rebuilds the three model-derived permission lists from scratch in a fixed order.
			// First come baseline defaults, then one block per scale model present, then overrides
			// for all configurations, then removals for the lite build. The model blocks mostly
			// add permissions; the WPL5000 block and the AC3000 origin-data reset can clear them.
			// Later steps overwrite earlier ones, so moving a block changes the result. At the end
			// the production report and transaction lists are reinitialized and their decimal
			// digits realigned.
			int		nPos;

			// First Enable everything
			for(nPos = 0; nPos < m_aOperationPermissions.Count; nPos++)
			{
				// Baseline for operations: everything allowed, then the six operations below are
				// withheld until a model block grants them again.
				m_aOperationPermissions.SetSetting(nPos, true);
			}

			// Disable the operations that are not supported
			m_aOperationPermissions.SetSetting((int)SlpOperationId.slpOperationFullLoad, false);
			m_aOperationPermissions.SetSetting((int)SlpOperationId.slpOperationDelta, false);
			m_aOperationPermissions.SetSetting((int)SlpOperationId.slpOperationMenuDelta, false);
			m_aOperationPermissions.SetSetting((int)SlpOperationId.slpOperationRecallStoredRecord, false);
			m_aOperationPermissions.SetSetting((int)SlpOperationId.slpOperationTransferPluInfo, false);
			m_aOperationPermissions.SetSetting((int)SlpOperationId.slpOperationConsolidateOffers,false);

			// First Disable everything
			for(nPos = 0; nPos < m_aDataPermissions.Count; nPos++)
			{
				// Baseline for data tables is the reverse: all off, with four tables switched on
				// for every configuration.
				m_aDataPermissions.SetSetting(nPos, false);
			}
			// Enable commonly used options
			m_aDataPermissions.SetSetting((int)SlpDataTableId.slpPluData, true);		// PLU
			m_aDataPermissions.SetSetting((int)SlpDataTableId.slpPluTexts, true);		// One Bti
			m_aDataPermissions.SetSetting((int)SlpDataTableId.slpPluPromoText, true);	// Three BTIS
			m_aDataPermissions.SetSetting((int)SlpDataTableId.slpGraphicsData, true);	// Graphics


			// First Disable everything
			for(nPos = 0; nPos < m_aReportPermissions.Count; nPos++)
			{
				// Reports also start all off, with three menu-block reports switched on.
				m_aReportPermissions.SetSetting(nPos, false);
			}

			// Report - Menu Block
			m_aReportPermissions.SetSetting((int)SlpReportId.slpReportMenuPluBlock, true);
			m_aReportPermissions.SetSetting((int)SlpReportId.slpReportPluMenuBlock, true);
			m_aReportPermissions.SetSetting((int)SlpReportId.slpReportMenuMenuUsage, true);

			// for SLP2000
			if(SysTypeExist(SlpScaleModel.IPEMZ))
			{
				// PLU
				for(nPos = 0; nPos < m_aDataPermissions.Count; nPos++)
				{
					// Capability loop: every data table id from 0 up to Count is cast to
					// SlpDataTableId and enabled if the model supports sending it. Only true is
					// written, so an unsupported table keeps whatever an earlier block set. The
					// same loop recurs in later blocks with a different model.
					if(SlpScaleDef.IsScaleOpSupported(
						SlpScaleModel.IPEMZ, 
						SlpScaleOp.slpScaleOpSend, 
						(SlpDataTableId)nPos))
					{
						m_aDataPermissions.SetSetting(nPos, true);
					}
				}
				// Report
				for(nPos = (int)SlpReportId.slpReportPluMenuLock; 
					nPos < (int)SlpReportId.slpReportScaleMemoryUtilization; nPos++)
				{
					// Reports from slpReportPluMenuLock up to slpReportScaleMemoryUtilization are
					// enabled as a numeric range. This block uses <, which leaves out the
					// memory-utilization report; the UNI, AC4000, AstraXT, AC3000, SR2000 and UNI7
					// blocks use <= and include it. Every integer between the two ids is treated
					// as a report id.
					m_aReportPermissions.SetSetting(nPos, true);
				}

				m_aReportPermissions.SetSetting((int)SlpReportId.slpReportProductionSummary, true);
				// The upload report is added here only when SlpUtils.IsEUComms is true. The later
				// UNI7/IPEMZ rule can still add it for European country versions.
				if(SlpUtils.IsEUComms())
				{
					m_aReportPermissions.SetSetting((int)SlpReportId.slpReportPluUpload, true);
				}

			}


			// for WMAI
			if(SysTypeExist(SlpScaleModel.WMAI))
			{
				// Unlike the IPEMZ block, WMAI grants all six operations withheld by the baseline.
				m_aOperationPermissions.SetSetting((int)SlpOperationId.slpOperationFullLoad, true);
				m_aOperationPermissions.SetSetting((int)SlpOperationId.slpOperationDelta, true);
				m_aOperationPermissions.SetSetting((int)SlpOperationId.slpOperationMenuDelta, true);
				m_aOperationPermissions.SetSetting((int)SlpOperationId.slpOperationRecallStoredRecord, true);
				m_aOperationPermissions.SetSetting((int)SlpOperationId.slpOperationTransferPluInfo, true);
				m_aOperationPermissions.SetSetting((int)SlpOperationId.slpOperationConsolidateOffers, true);

				// PLU
				for(nPos = 0; nPos < m_aDataPermissions.Count; nPos++)
				{
					if(SlpScaleDef.IsScaleOpSupported(
						SlpScaleModel.WMAI, 
						SlpScaleOp.slpScaleOpSend, 
						(SlpDataTableId)nPos))
					{
						m_aDataPermissions.SetSetting(nPos, true);
					}
				}

				// for ANAME / CONSUMER
				m_aDataPermissions.SetSetting((int)SlpDataTableId.slpPluANameData, true);
				m_aDataPermissions.SetSetting((int)SlpDataTableId.slpPluConsumerData, true);

				// Report
				for(nPos = (int)SlpReportId.slpReportPluMenuLock; 
					nPos < (int)SlpReportId.slpReportScaleMemoryUtilization; nPos++)
				{
					m_aReportPermissions.SetSetting(nPos, true);
				}

				m_aReportPermissions.SetSetting((int)SlpReportId.slpReportProductionSummary, true);
				m_aReportPermissions.SetSetting((int)SlpReportId.slpReportPluUpload, true);
				m_aReportPermissions.SetSetting((int)SlpReportId.slpReportTraceabilityFunctSelf, true);
				m_aReportPermissions.SetSetting((int)SlpReportId.slpReportPluOrigin, true);
			}

			// for WM-Micro
			if(SysTypeExist(SlpScaleModel.WMMICRO))
			{
				// WM-Micro repeats the WMAI grants and also forces the origin data table on.
				m_aOperationPermissions.SetSetting((int)SlpOperationId.slpOperationFullLoad, true);
				m_aOperationPermissions.SetSetting((int)SlpOperationId.slpOperationDelta, true);
				m_aOperationPermissions.SetSetting((int)SlpOperationId.slpOperationMenuDelta, true);
				m_aOperationPermissions.SetSetting((int)SlpOperationId.slpOperationRecallStoredRecord, true);
				m_aOperationPermissions.SetSetting((int)SlpOperationId.slpOperationTransferPluInfo, true);
				m_aOperationPermissions.SetSetting((int)SlpOperationId.slpOperationConsolidateOffers, true);

				// PLU
				for(nPos = 0; nPos < m_aDataPermissions.Count; nPos++)
				{
					if(SlpScaleDef.IsScaleOpSupported(
						SlpScaleModel.WMMICRO, 
						SlpScaleOp.slpScaleOpSend, 
						(SlpDataTableId)nPos))
					{
						m_aDataPermissions.SetSetting(nPos, true);
					}
				}

				// for ANAME / CONSUMER / Origin
				m_aDataPermissions.SetSetting((int)SlpDataTableId.slpPluANameData, true);
				m_aDataPermissions.SetSetting((int)SlpDataTableId.slpPluConsumerData, true);
				m_aDataPermissions.SetSetting((int)SlpDataTableId.slpPluOriginData, true);

				// Report
				for(nPos = (int)SlpReportId.slpReportPluMenuLock; 
					nPos < (int)SlpReportId.slpReportScaleMemoryUtilization; nPos++)
				{
					m_aReportPermissions.SetSetting(nPos, true);
				}

				m_aReportPermissions.SetSetting((int)SlpReportId.slpReportProductionSummary, true);
				m_aReportPermissions.SetSetting((int)SlpReportId.slpReportPluUpload, true);
				m_aReportPermissions.SetSetting((int)SlpReportId.slpReportTraceabilityFunctSelf, true);
				m_aReportPermissions.SetSetting((int)SlpReportId.slpReportPluOrigin, true);
			}

			// for AstraRT
			if(SysTypeExist(SlpScaleModel.UNI10))
			{
				// The UNI10, UNI9 and UNI8 blocks run the same capability loop, each with its own
				// model value. UNI10 grants all six withheld operations; UNI9 and UNI8 grant four,
				// leaving PLU info transfer and offer consolidation to other blocks.
				for(nPos = 0; nPos < m_aDataPermissions.Count; nPos++)
				{
					if(SlpScaleDef.IsScaleOpSupported(
						SlpScaleModel.UNI10, 
						SlpScaleOp.slpScaleOpSend, 
						(SlpDataTableId)nPos))
					{
						m_aDataPermissions.SetSetting(nPos, true);
					}
				}
				m_aDataPermissions.SetSetting((int)SlpDataTableId.slpPluANameData, true);
				m_aDataPermissions.SetSetting((int)SlpDataTableId.slpPluConsumerData, true);
				m_aOperationPermissions.SetSetting((int)SlpOperationId.slpOperationFullLoad, true);
				m_aOperationPermissions.SetSetting((int)SlpOperationId.slpOperationDelta, true);
				m_aOperationPermissions.SetSetting((int)SlpOperationId.slpOperationMenuDelta, true);
				m_aOperationPermissions.SetSetting((int)SlpOperationId.slpOperationRecallStoredRecord, true);
				m_aOperationPermissions.SetSetting((int)SlpOperationId.slpOperationTransferPluInfo, true);
				m_aOperationPermissions.SetSetting((int)SlpOperationId.slpOperationConsolidateOffers, true);

				// Inclusive range here, so the memory-utilization report is enabled for this
				// model.
				for(nPos = (int)SlpReportId.slpReportPluMenuLock; 
					nPos <= (int)SlpReportId.slpReportScaleMemoryUtilization; nPos++)
				{
					m_aReportPermissions.SetSetting(nPos, true);
				}

				// The UNI blocks also add upload, zip code, origin, the price-menu summary and
				// detail reports, duplicate and invalid records, price signs, missing PLUs and
				// self traceability; the lite build removes part of these again near the end.
				m_aReportPermissions.SetSetting((int)SlpReportId.slpReportPluUpload, true);
				m_aReportPermissions.SetSetting((int)SlpReportId.slpReportPluZipCode, true);
				m_aReportPermissions.SetSetting((int)SlpReportId.slpReportPluOrigin, true);
				m_aReportPermissions.SetSetting((int)SlpReportId.slpReportOrigPricePluMenuRptSummary, true);
				m_aReportPermissions.SetSetting((int)SlpReportId.slpReportOrigPricePluMenuRptDetail, true);
				m_aReportPermissions.SetSetting((int)SlpReportId.slpReportRedPricePluMenuRptSummary, true);
				m_aReportPermissions.SetSetting((int)SlpReportId.slpReportRedPricePluMenuRptDetail, true);
				m_aReportPermissions.SetSetting((int)SlpReportId.slpReportRemPricePluMenuRptSummary, true);
				m_aReportPermissions.SetSetting((int)SlpReportId.slpReportRemPricePluMenuRptDetail, true);
				m_aReportPermissions.SetSetting((int)SlpReportId.slpReportExtraPricePluMenuRptSummary, true);
				m_aReportPermissions.SetSetting((int)SlpReportId.slpReportExtraPricePluMenuRptDetail, true);
				m_aReportPermissions.SetSetting((int)SlpReportId.slpReportDuplicateRecords, true);
				m_aReportPermissions.SetSetting((int)SlpReportId.slpReportInvalidRecords, true);
				m_aReportPermissions.SetSetting((int)SlpReportId.slpReportPriceSigns, true);
				m_aReportPermissions.SetSetting((int)SlpReportId.slpReportMenuMissingPlus, true);
				m_aReportPermissions.SetSetting((int)SlpReportId.slpReportTraceabilityFunctSelf, true);
			}

			// for AstraRT
			if(SysTypeExist(SlpScaleModel.UNI9))
			{
				for(nPos = 0; nPos < m_aDataPermissions.Count; nPos++)
				{
					if(SlpScaleDef.IsScaleOpSupported(
						SlpScaleModel.UNI9, 
						SlpScaleOp.slpScaleOpSend, 
						(SlpDataTableId)nPos))
					{
						m_aDataPermissions.SetSetting(nPos, true);
					}
				}
				m_aDataPermissions.SetSetting((int)SlpDataTableId.slpPluANameData, true);
				m_aDataPermissions.SetSetting((int)SlpDataTableId.slpPluConsumerData, true);
				m_aOperationPermissions.SetSetting((int)SlpOperationId.slpOperationFullLoad, true);
				m_aOperationPermissions.SetSetting((int)SlpOperationId.slpOperationDelta, true);
				m_aOperationPermissions.SetSetting((int)SlpOperationId.slpOperationMenuDelta, true);
				m_aOperationPermissions.SetSetting((int)SlpOperationId.slpOperationRecallStoredRecord, true);
				for(nPos = (int)SlpReportId.slpReportPluMenuLock; 
					nPos <= (int)SlpReportId.slpReportScaleMemoryUtilization; nPos++)
				{
					m_aReportPermissions.SetSetting(nPos, true);
				}

				m_aReportPermissions.SetSetting((int)SlpReportId.slpReportPluUpload, true);
				m_aReportPermissions.SetSetting((int)SlpReportId.slpReportPluZipCode, true);
				m_aReportPermissions.SetSetting((int)SlpReportId.slpReportPluOrigin, true);
				m_aReportPermissions.SetSetting((int)SlpReportId.slpReportOrigPricePluMenuRptSummary, true);
				m_aReportPermissions.SetSetting((int)SlpReportId.slpReportOrigPricePluMenuRptDetail, true);
				m_aReportPermissions.SetSetting((int)SlpReportId.slpReportRedPricePluMenuRptSummary, true);
				m_aReportPermissions.SetSetting((int)SlpReportId.slpReportRedPricePluMenuRptDetail, true);
				m_aReportPermissions.SetSetting((int)SlpReportId.slpReportRemPricePluMenuRptSummary, true);
				m_aReportPermissions.SetSetting((int)SlpReportId.slpReportRemPricePluMenuRptDetail, true);
				m_aReportPermissions.SetSetting((int)SlpReportId.slpReportExtraPricePluMenuRptSummary, true);
				m_aReportPermissions.SetSetting((int)SlpReportId.slpReportExtraPricePluMenuRptDetail, true);
				m_aReportPermissions.SetSetting((int)SlpReportId.slpReportDuplicateRecords, true);
				m_aReportPermissions.SetSetting((int)SlpReportId.slpReportInvalidRecords, true);
				m_aReportPermissions.SetSetting((int)SlpReportId.slpReportPriceSigns, true);
				m_aReportPermissions.SetSetting((int)SlpReportId.slpReportMenuMissingPlus, true);
				m_aReportPermissions.SetSetting((int)SlpReportId.slpReportTraceabilityFunctSelf, true);
			}

			// for AstraRT
			if(SysTypeExist(SlpScaleModel.UNI8))
			{
				for(nPos = 0; nPos < m_aDataPermissions.Count; nPos++)
				{
					if(SlpScaleDef.IsScaleOpSupported(
						SlpScaleModel.UNI8, 
						SlpScaleOp.slpScaleOpSend, 
						(SlpDataTableId)nPos))
					{
						m_aDataPermissions.SetSetting(nPos, true);
					}
				}
				m_aDataPermissions.SetSetting((int)SlpDataTableId.slpPluANameData, true);
				m_aDataPermissions.SetSetting((int)SlpDataTableId.slpPluConsumerData, true);
				m_aOperationPermissions.SetSetting((int)SlpOperationId.slpOperationFullLoad, true);
				m_aOperationPermissions.SetSetting((int)SlpOperationId.slpOperationDelta, true);
				m_aOperationPermissions.SetSetting((int)SlpOperationId.slpOperationMenuDelta, true);
				m_aOperationPermissions.SetSetting((int)SlpOperationId.slpOperationRecallStoredRecord, true);
				for(nPos = (int)SlpReportId.slpReportPluMenuLock; 
					nPos <= (int)SlpReportId.slpReportScaleMemoryUtilization; nPos++)
				{
					m_aReportPermissions.SetSetting(nPos, true);
				}
				m_aReportPermissions.SetSetting((int)SlpReportId.slpReportPluUpload, true);
				m_aReportPermissions.SetSetting((int)SlpReportId.slpReportPluZipCode, true);
				m_aReportPermissions.SetSetting((int)SlpReportId.slpReportPluOrigin, true);
				m_aReportPermissions.SetSetting((int)SlpReportId.slpReportOrigPricePluMenuRptSummary, true);
				m_aReportPermissions.SetSetting((int)SlpReportId.slpReportOrigPricePluMenuRptDetail, true);
				m_aReportPermissions.SetSetting((int)SlpReportId.slpReportRedPricePluMenuRptSummary, true);
				m_aReportPermissions.SetSetting((int)SlpReportId.slpReportRedPricePluMenuRptDetail, true);
				m_aReportPermissions.SetSetting((int)SlpReportId.slpReportRemPricePluMenuRptSummary, true);
				m_aReportPermissions.SetSetting((int)SlpReportId.slpReportRemPricePluMenuRptDetail, true);
				m_aReportPermissions.SetSetting((int)SlpReportId.slpReportExtraPricePluMenuRptSummary, true);
				m_aReportPermissions.SetSetting((int)SlpReportId.slpReportExtraPricePluMenuRptDetail, true);
				m_aReportPermissions.SetSetting((int)SlpReportId.slpReportDuplicateRecords, true);
				m_aReportPermissions.SetSetting((int)SlpReportId.slpReportInvalidRecords, true);
				m_aReportPermissions.SetSetting((int)SlpReportId.slpReportPriceSigns, true);
				m_aReportPermissions.SetSetting((int)SlpReportId.slpReportMenuMissingPlus, true);
				m_aReportPermissions.SetSetting((int)SlpReportId.slpReportTraceabilityFunctSelf, true);
			}
		
			// for WPL-5000
			if(SysTypeExist(SlpScaleModel.WPL5000))
			{
				// PLU
				for(nPos = 0; nPos < m_aDataPermissions.Count; nPos++)
				{
					// WPL5000 is the one capability loop with an else. When
					// SysTypeOnlyExist(WPL5000) is true, each unsupported table is written false,
					// including baseline tables and tables enabled by the IPEMZ, WMAI, WM-Micro
					// and UNI blocks above. Blocks after this one can enable them again.
					if(SlpScaleDef.IsScaleOpSupported(
						SlpScaleModel.WPL5000, 
						SlpScaleOp.slpScaleOpSend, 
						(SlpDataTableId)nPos))
					{
						m_aDataPermissions.SetSetting(nPos, true);
					}
					else if(SysTypeOnlyExist(SlpScaleModel.WPL5000))
					{
						// Runs only for tables WPL5000 cannot receive, and only under the
						// SysTypeOnlyExist condition.
						m_aDataPermissions.SetSetting(nPos, false);
					}
				}

				// WPL5000, WMAI
				for(nPos = (int)SlpReportId.slpReportPluMenuLock; 
					nPos < (int)SlpReportId.slpReportScaleMemoryUtilization; nPos++)
				{
					// Exclusive range again, as in the IPEMZ, WMAI and WM-Micro blocks.
					m_aReportPermissions.SetSetting(nPos, true);
				}

				m_aReportPermissions.SetSetting((int)SlpReportId.slpReportProductionSummary, true);
			}

			// for AC4000
			if( (SysTypeExist(SlpScaleModel.AC4000)) ||
				((SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion != SlpCountryVersion.China) && SysTypeExist(SlpScaleModel.BC4000)) )
			{
				// Entered for AC4000, or for BC4000 under any country version other than China;
				// BC4000 under China takes the AstraXT block below instead. The capability loop
				// tests the AC4000 model, not BC4000 itself.
				m_aOperationPermissions.SetSetting((int)SlpOperationId.slpOperationFullLoad, true);
				m_aOperationPermissions.SetSetting((int)SlpOperationId.slpOperationDelta, true);
				m_aOperationPermissions.SetSetting((int)SlpOperationId.slpOperationMenuDelta, true);
				m_aOperationPermissions.SetSetting((int)SlpOperationId.slpOperationRecallStoredRecord, true);
				// PLU
				for(nPos = 0; nPos < m_aDataPermissions.Count; nPos++)
				{
					if(SlpScaleDef.IsScaleOpSupported(
						SlpScaleModel.AC4000, 
						SlpScaleOp.slpScaleOpSend, 
						(SlpDataTableId)nPos))
					{
						m_aDataPermissions.SetSetting(nPos, true);
					}
				}

				// WPL5000, WMAI
				for(nPos = (int)SlpReportId.slpReportPluMenuLock; 
					nPos <= (int)SlpReportId.slpReportScaleMemoryUtilization; nPos++)
				{
					m_aReportPermissions.SetSetting(nPos, true);
				}
				m_aReportPermissions.SetSetting((int)SlpReportId.slpReportProductionSummary, true);

				// piecewt.cat for France
				for(nPos = (int)SlpReportId.slpReportPluMenuPieceWt;
					nPos <= (int)SlpReportId.slpReportMenuUsageNutritional; ++nPos)
				{
					// Enables every report id from slpReportPluMenuPieceWt through
					// slpReportMenuUsageNutritional, inclusive.
					m_aReportPermissions.SetSetting(nPos, true);
				}
			}
			// Independent of the block above: BC4000 under any of the six listed country versions
			// also gets the parametric nutrition table.
			if( SysTypeExist(SlpScaleModel.BC4000))
			{
				if (( SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion == SlpCountryVersion.WesternEurope ) ||
					( SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion == SlpCountryVersion.EastEurope ) ||
					( SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion == SlpCountryVersion.Cyrille ) ||
					( SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion == SlpCountryVersion.Greece ) ||
					( SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion == SlpCountryVersion.Baltic ) ||
					( SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion == SlpCountryVersion.Turkey ) )
				{
					m_aDataPermissions.SetSetting((int)SlpDataTableId.slpPluParametricNutriInfo, true);
				}
			}
			
			// for AstraXT, BC4000 and AC4000XT
			if(SysTypeExist(SlpScaleModel.AstraXT) || SysTypeExist(SlpScaleModel.AC4000XT) 
				|| ((SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion == SlpCountryVersion.China)
				&& SysTypeExist(SlpScaleModel.BC4000)))
			{
				// AstraXT, AC4000XT and BC4000 under China all take this block, and capability is
				// tested with the AC4000XT model for each of them.
				m_aOperationPermissions.SetSetting((int)SlpOperationId.slpOperationFullLoad, true);
				m_aOperationPermissions.SetSetting((int)SlpOperationId.slpOperationDelta, true);
				m_aOperationPermissions.SetSetting((int)SlpOperationId.slpOperationMenuDelta, true);
				m_aOperationPermissions.SetSetting((int)SlpOperationId.slpOperationRecallStoredRecord, true);

				// PLU
				for(nPos = 0; nPos < m_aDataPermissions.Count; nPos++)
				{
					if(SlpScaleDef.IsScaleOpSupported(
						SlpScaleModel.AC4000XT, 
						SlpScaleOp.slpScaleOpSend, 
						(SlpDataTableId)nPos))
					{
						m_aDataPermissions.SetSetting(nPos, true);
					}
				}
				// The nutrition table is added only when an AstraXT is present, not for AC4000XT
				// or BC4000 alone.
				if(SysTypeExist(SlpScaleModel.AstraXT))
				{
					m_aDataPermissions.SetSetting((int)SlpDataTableId.slpPluNutriInfo, true);
				}
				// Report
				for(nPos = (int)SlpReportId.slpReportPluMenuLock; 
					nPos <= (int)SlpReportId.slpReportScaleMemoryUtilization; nPos++)
				{
					m_aReportPermissions.SetSetting(nPos, true);
				}
				m_aReportPermissions.SetSetting((int)SlpReportId.slpReportProductionSummary, true);
			}

			// for AC3000
			if((SysTypeExist(SlpScaleModel.AC3000)) || (SysTypeExist(SlpScaleModel.MSCU4)))
			{
				// PLU
				for(nPos = 0; nPos < m_aDataPermissions.Count; nPos++)
				{
					// AC3000 and MSCU4 share this block, both tested against AC3000 capability.
					if(SlpScaleDef.IsScaleOpSupported(
						SlpScaleModel.AC3000, 
						SlpScaleOp.slpScaleOpSend, 
						(SlpDataTableId)nPos))
					{
						m_aDataPermissions.SetSetting(nPos, true);
					}
				}
				// These two country checks run after the capability loop. The first forces the PLU
				// text table on, and the second forces origin data off even if AC3000 supports it.
				// A later capability loop, such as SR2000's or UNI7's, can turn origin data back
				// on.
				if (SlpUtils.IsNzAust == true)	// for original AC3000 PLU IF P-9040 only " NZ & AUST "
				{
					m_aDataPermissions.SetSetting((int)SlpDataTableId.slpPluTexts, true);
				}
				if (SlpUtils.IsZalviMex == true)	// for original AC3000 PLU IF P-9040 only " FS ANZ "
				{
					m_aDataPermissions.SetSetting((int)SlpDataTableId.slpPluOriginData, false);
				}

				// WPL5000, WMAI
				for(nPos = (int)SlpReportId.slpReportPluMenuLock; 
					nPos <= (int)SlpReportId.slpReportScaleMemoryUtilization; nPos++)
				{
					m_aReportPermissions.SetSetting(nPos, true);
				}
				m_aReportPermissions.SetSetting((int)SlpReportId.slpReportProductionSummary, true);
			}
			// for SR-2000
			if(SysTypeExist(SlpScaleModel.SR2000))
			{
				// PLU
				for(nPos = 0; nPos < m_aDataPermissions.Count; nPos++)
				{
					if(SlpScaleDef.IsScaleOpSupported(
						SlpScaleModel.SR2000, 
						SlpScaleOp.slpScaleOpSend, 
						(SlpDataTableId)nPos))
					{
						m_aDataPermissions.SetSetting(nPos, true);
					}
				}
				// SR2000 gets only full load and recall, not delta or menu delta.
				m_aOperationPermissions.SetSetting((int)SlpOperationId.slpOperationFullLoad, true);
				m_aOperationPermissions.SetSetting((int)SlpOperationId.slpOperationRecallStoredRecord, true);
				for(nPos = (int)SlpReportId.slpReportPluMenuLock; nPos <= (int)SlpReportId.slpReportScaleMemoryUtilization; nPos++)
				{
					m_aReportPermissions.SetSetting(nPos, true);
				}
				m_aReportPermissions.SetSetting((int)SlpReportId.slpReportPluOrigin, true);
				m_aReportPermissions.SetSetting((int)SlpReportId.slpReportPluZipCode, true);
			}
			// for UNI-7
			if(SysTypeExist(SlpScaleModel.UNI7))
			{
				// PLU
				for(nPos = 0; nPos < m_aDataPermissions.Count; nPos++)
				{
					if(SlpScaleDef.IsScaleOpSupported(
						SlpScaleModel.UNI7, 
						SlpScaleOp.slpScaleOpSend, 
						(SlpDataTableId)nPos))
					{
						m_aDataPermissions.SetSetting(nPos, true);
					}
				}
				// Operation
				m_aOperationPermissions.SetSetting((int)SlpOperationId.slpOperationFullLoad, true);
				m_aOperationPermissions.SetSetting((int)SlpOperationId.slpOperationDelta, true);
				m_aOperationPermissions.SetSetting((int)SlpOperationId.slpOperationMenuDelta, true);
				m_aOperationPermissions.SetSetting((int)SlpOperationId.slpOperationRecallStoredRecord, true);

				// for ANAME / CONSUMER
				m_aDataPermissions.SetSetting((int)SlpDataTableId.slpPluANameData, true);
				m_aDataPermissions.SetSetting((int)SlpDataTableId.slpPluConsumerData, true);

				// Report
				for(nPos = (int)SlpReportId.slpReportPluMenuLock; 
					nPos <= (int)SlpReportId.slpReportScaleMemoryUtilization; nPos++)
				{
					m_aReportPermissions.SetSetting(nPos, true);
				}

				m_aReportPermissions.SetSetting((int)SlpReportId.slpReportPluOrigin, true);
				m_aReportPermissions.SetSetting((int)SlpReportId.slpReportOrigPricePluMenuRptSummary, true);
				m_aReportPermissions.SetSetting((int)SlpReportId.slpReportOrigPricePluMenuRptDetail, true);
				m_aReportPermissions.SetSetting((int)SlpReportId.slpReportRedPricePluMenuRptSummary, true);
				m_aReportPermissions.SetSetting((int)SlpReportId.slpReportRedPricePluMenuRptDetail, true);
				m_aReportPermissions.SetSetting((int)SlpReportId.slpReportRemPricePluMenuRptSummary, true);
				m_aReportPermissions.SetSetting((int)SlpReportId.slpReportRemPricePluMenuRptDetail, true);
				m_aReportPermissions.SetSetting((int)SlpReportId.slpReportExtraPricePluMenuRptSummary, true);
				m_aReportPermissions.SetSetting((int)SlpReportId.slpReportExtraPricePluMenuRptDetail, true);
				m_aReportPermissions.SetSetting((int)SlpReportId.slpReportDuplicateRecords, true);
				m_aReportPermissions.SetSetting((int)SlpReportId.slpReportInvalidRecords, true);
				m_aReportPermissions.SetSetting((int)SlpReportId.slpReportTraceabilityFunctSelf, true);
			}

			// Cross-model rule: the upload report is on for any UNI7, or for IPEMZ under a country
			// version that SlpUtils.IsEuropeCountry accepts.
			if(SysTypeExist(SlpScaleModel.UNI7) ||
				(SysTypeExist(SlpScaleModel.IPEMZ) &&
				SlpUtils.IsEuropeCountry(SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion)))
			{
				m_aReportPermissions.SetSetting((int)SlpReportId.slpReportPluUpload, true);
			}

			// Same shape for the zip code report, with SR2000 in place of IPEMZ.
			if(SysTypeExist(SlpScaleModel.UNI7) || 
				(SysTypeExist(SlpScaleModel.SR2000) && 
				SlpUtils.IsEuropeCountry(SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion)))
			{
				m_aReportPermissions.SetSetting((int)SlpReportId.slpReportPluZipCode, true);
			}

			// for IZ-7000/B
			if(SysTypeExist(SlpScaleModel.IZ7000))
			{
				// IZ7000 grants only the delta operation here. Its further data tables are set in
				// a second IZ7000 block after the lite removals.
				m_aOperationPermissions.SetSetting((int)SlpOperationId.slpOperationDelta, true);
				// the indicator tables the model takes, and their reports
				for(nPos = 0; nPos < m_aDataPermissions.Count; nPos++)
				{
					if(SlpScaleDef.IsScaleOpSupported(SlpScaleModel.IZ7000, SlpScaleOp.slpScaleOpSend, (SlpDataTableId)nPos))
					{
						m_aDataPermissions.SetSetting(nPos, true);
					}
				}
				// Two IZ reports are added alongside the capability loop's tables.
				m_aReportPermissions.SetSetting((int)SlpReportId.IzProductionTotals, true);
				m_aReportPermissions.SetSetting((int)SlpReportId.IzItemList, true);
			}

			// add for WM-AI
			m_aDataPermissions.SetSetting((int)SlpDataTableId.slpPluLabelParameterData, true);
			m_aDataPermissions.SetSetting((int)SlpDataTableId.slpPluPciFlag1Data, true);
			m_aDataPermissions.SetSetting((int)SlpDataTableId.slpUDCharData, true);

			// Disable for all because we don't support
			m_aReportPermissions.SetSetting((int)SlpReportId.slpReportFontHardVersion, false);
			m_aReportPermissions.SetSetting((int)SlpReportId.slpReportFontPurchases, false);
			m_aReportPermissions.SetSetting((int)SlpReportId.slpReportIPLVersion, false);
			m_aReportPermissions.SetSetting((int)SlpReportId.slpReportScaleModelVersion, false);
			m_aReportPermissions.SetSetting((int)SlpReportId.slpReportTraceabilityProdSetting, false);
			m_aReportPermissions.SetSetting((int)SlpReportId.slpReportTraceabilityRetailSetting, false);

			// Forced on for every configuration, including the production summary that several
			// blocks already set.
			m_aReportPermissions.SetSetting((int)SlpReportId.slpReportPluMenuSummary, true);
			m_aReportPermissions.SetSetting((int)SlpReportId.slpReportPriceChange, true);
			m_aReportPermissions.SetSetting((int)SlpReportId.slpReportProductionSummary, true);

			// The lite build removes ten price-menu, duplicate and invalid record reports last,
			// overriding the UNI and UNI7 blocks that granted them.
			if(SlpApp.theApp.m_bIsLiteVersion)
			{
				m_aReportPermissions.SetSetting((int)SlpReportId.slpReportOrigPricePluMenuRptSummary, false);
				m_aReportPermissions.SetSetting((int)SlpReportId.slpReportOrigPricePluMenuRptDetail, false);
				m_aReportPermissions.SetSetting((int)SlpReportId.slpReportRedPricePluMenuRptSummary, false);
				m_aReportPermissions.SetSetting((int)SlpReportId.slpReportRedPricePluMenuRptDetail, false);
				m_aReportPermissions.SetSetting((int)SlpReportId.slpReportRemPricePluMenuRptSummary, false);
				m_aReportPermissions.SetSetting((int)SlpReportId.slpReportRemPricePluMenuRptDetail, false);
				m_aReportPermissions.SetSetting((int)SlpReportId.slpReportExtraPricePluMenuRptSummary, false);
				m_aReportPermissions.SetSetting((int)SlpReportId.slpReportExtraPricePluMenuRptDetail, false);
				m_aReportPermissions.SetSetting((int)SlpReportId.slpReportDuplicateRecords, false);
				m_aReportPermissions.SetSetting((int)SlpReportId.slpReportInvalidRecords, false);
			}

			// Program scaling is allowed for every configuration.
			m_aOperationPermissions.SetSetting((int)SlpOperationId.slpOperationProgramScaling, true);

			// Second IZ7000 block: it runs after the lite removals, so these tables and block
			// reports are on for IZ7000 in any build.
			if(SysTypeExist(SlpScaleModel.IZ7000))
			{
				m_aDataPermissions.SetSetting((int)SlpDataTableId.slpPluIzPackIndicator, true);
				m_aDataPermissions.SetSetting((int)SlpDataTableId.slpPluIzLastSellIndicator, true);
				m_aDataPermissions.SetSetting((int)SlpDataTableId.slpPluIzMeatWinCostData, true);
				m_aDataPermissions.SetSetting((int)SlpDataTableId.slpPluIzWeightCheckData, true);
				m_aDataPermissions.SetSetting((int)SlpDataTableId.slpPluIzTolerAdjustData, true);
				m_aDataPermissions.SetSetting((int)SlpDataTableId.slpPluIzIngredientsData, true);
				m_aDataPermissions.SetSetting((int)SlpDataTableId.slpPluIzPackingDateData, true);
				m_aDataPermissions.SetSetting((int)SlpDataTableId.slpPluIzBlIndicatorData, true);
				m_aDataPermissions.SetSetting((int)SlpDataTableId.slpPluIzBlTextData, true);
				m_aDataPermissions.SetSetting((int)SlpDataTableId.slpPluIzSelfLifeData, true);	// For PriceSign Border
				m_aDataPermissions.SetSetting((int)SlpDataTableId.slpPluIzLicNoData, true);
				m_aDataPermissions.SetSetting((int)SlpDataTableId.slpPluIzExLicNoData, true);
				m_aDataPermissions.SetSetting((int)SlpDataTableId.slpPluIzPriceSignFormatNoData, true);
				m_aDataPermissions.SetSetting((int)SlpDataTableId.slpPluIzBlockNumberData, true);
				m_aDataPermissions.SetSetting((int)SlpDataTableId.slpDepartment, true);
				m_aDataPermissions.SetSetting((int)SlpDataTableId.slpPluIzCommonNoData, true);
				m_aDataPermissions.SetSetting((int)SlpDataTableId.slpPluBlockOffData, true);
				// Report
				m_aReportPermissions.SetSetting((int)SlpReportId.slpReportBlockPluMenuRptSummary, true);
				m_aReportPermissions.SetSetting((int)SlpReportId.slpReportBlockPluMenuRptDetail, true);
			}

			// The IZ transaction setup is reinitialized on every call, whatever models are
			// present.
			m_SlpSetupIzProdTransaction.Initialization();

			// Special for CSV liasing GS-Micro
			if(SysTypeExist(SlpScaleModel.BC4000) && 
				SlpUtils.IsHKChina)
			{
					// BC4000 together with SlpUtils.IsHKChina adds the graphics group, piece
					// weight and graphics page index tables.
					m_aDataPermissions.SetSetting((int)SlpDataTableId.slpGraphicsGroup, true);
					m_aDataPermissions.SetSetting((int)SlpDataTableId.slpPluPieceWtData, true);
					m_aDataPermissions.SetSetting((int)SlpDataTableId.slpGraphicsPageIndex, true);
			}

			// The one place in this method that writes m_GeneralSettings' permissions rather than
			// this instance's lists. Data permission index 22 follows SlpUtils.IsNzAust, and since
			// the supported checks AND both lists, this decides that index for every model.
			if(SlpUtils.IsNzAust)
				m_GeneralSettings.m_aDataPermissions.SetSetting(22, true);
			else
				m_GeneralSettings.m_aDataPermissions.SetSetting(22, false);

			// Production Report
			m_SlpSetupProdReport.Initialization();
			// The report and transaction lists are reinitialized before SetProdRptFieldsDecPtDigit
			// runs, so the digits it sets land on the fresh lists.
			m_SlpSetupProdTransaction.Initialization();
			m_SlpSetupProdTransactionDataForCSV.Initialization();

			// decPplace is need be included meat_total Field.
			SetProdRptFieldsDecPtDigit();
		}

		/// <summary>
		/// Copies decimal-place counts from five PLU field definitions onto matching production
		/// report and transaction fields. Apart from slpPluProdAWeight and slpPluProdAPrice, every
		/// lookup here, including the PLU ones, is used without a null check.
		/// </summary>
		private void SetProdRptFieldsDecPtDigit()
		{
			// The zero initialisers are overwritten by the PLU lookups below.
			int	UnitPriceDecPlace =0;
			int	SellByWeightDecPlace =0;
			int	TotalCountDecPlace =0;
			int	TotalWeightDecPlace =0;
			int	UnitWeightDecPlace =0;

			// Sources: unit price digits from slpPluUnitPrice, sell-by-weight digits from
			// slpPluPackWtPackWt, count digits from slpPluFourthPackWt, total-weight digits from
			// slpPluPackWtMeanPackWts and unit-weight digits from slpPluATaraWt.
			SlpField	field =m_aPluFields.GetSlpField((int)SlpDataFieldId.slpPluUnitPrice);
			UnitPriceDecPlace =field.m_nDecPtDigits;
			field =m_aPluFields.GetSlpField((int)SlpDataFieldId.slpPluPackWtPackWt);
			SellByWeightDecPlace =field.m_nDecPtDigits;
			field =m_aPluFields.GetSlpField((int)SlpDataFieldId.slpPluFourthPackWt);
			TotalCountDecPlace =field.m_nDecPtDigits;
			field =m_aPluFields.GetSlpField((int)SlpDataFieldId.slpPluPackWtMeanPackWts);
			TotalWeightDecPlace =field.m_nDecPtDigits;
			field =m_aPluFields.GetSlpField((int)SlpDataFieldId.slpPluATaraWt);
			UnitWeightDecPlace =field.m_nDecPtDigits;

			// Each guarded assignment leaves the target equal to the source. The test is true
			// whenever the two differ, and when both are zero the assignment changes nothing.
			// Example: with a source of 2 and a target of 0 or 3, the result is 2. The VAT tax
			// value takes the tare weight's digit count.
			field =m_SlpSetupProdReport.m_aVatTotalFields.GetSlpField((int)SlpProdReportFieldId.slpVatTaxPluTaxValue);
			if ((0 == field.m_nDecPtDigits)||(field.m_nDecPtDigits != UnitWeightDecPlace))
				field.m_nDecPtDigits =UnitWeightDecPlace;
			// The transaction total-packs field takes the mean pack weight's digit count.
			field =m_SlpSetupProdTransaction.m_aTransactionProdFields.GetSlpField((int)SlpTransactionProdFieldId.slpTransactionDisplayingDataTransactTotalPpacks);
			if ((0 == field.m_nDecPtDigits)||(field.m_nDecPtDigits != TotalWeightDecPlace))
				field.m_nDecPtDigits =TotalWeightDecPlace;

			// From here the count, price and total fields take the unit price's decimal places,
			// e.g. a unit price with 2 digits gives the batch total count 2 digits.
			field =m_SlpSetupProdReport.m_aBatchProdFields.GetSlpField((int)SlpProdReportFieldId.slpBatchProdTotalCount);
			if ((0 == field.m_nDecPtDigits)||(field.m_nDecPtDigits != UnitPriceDecPlace))
				field.m_nDecPtDigits =UnitPriceDecPlace;
			field =m_SlpSetupProdReport.m_aHourlyProdFields.GetSlpField((int)SlpProdReportHourlyFieldId.slpHourlyProdTotalCount);
			if ((0 == field.m_nDecPtDigits)||(field.m_nDecPtDigits != UnitPriceDecPlace))
				field.m_nDecPtDigits =UnitPriceDecPlace;
			field =m_SlpSetupProdReport.m_aPluProdFields.GetSlpField((int)SlpProdReportPluFieldId.slpPluProdTotalCount);
			if ((0 == field.m_nDecPtDigits)||(field.m_nDecPtDigits != UnitPriceDecPlace))
				field.m_nDecPtDigits =UnitPriceDecPlace;
			// Every integer id from slpPluProdExtensionPrice1 through slpPluProdExtensionPrice5,
			// inclusive, is looked up and aligned to the unit price digits.
			for (int i=(int)SlpProdReportPluFieldId.slpPluProdExtensionPrice1; i<=(int)SlpProdReportPluFieldId.slpPluProdExtensionPrice5; i++)
			{
				field =m_SlpSetupProdReport.m_aPluProdExtensionFields.GetSlpField(i);
				if ((0 == field.m_nDecPtDigits)||(field.m_nDecPtDigits != UnitPriceDecPlace))
					field.m_nDecPtDigits =UnitPriceDecPlace;
			}
			field =m_SlpSetupProdReport.m_aMarkdownPluTotalFields.GetSlpField((int)SlpMarkdownPluTotalFieldId.slpMarkdownPluTotalTotalCount);
			if ((0 == field.m_nDecPtDigits)||(field.m_nDecPtDigits != UnitPriceDecPlace))
				field.m_nDecPtDigits =UnitPriceDecPlace;
			field =m_SlpSetupProdReport.m_aOperatorProdFields.GetSlpField((int)SlpProdReportOperatorFieldId.slpOperatorProdTotalCount);
			if ((0 == field.m_nDecPtDigits)||(field.m_nDecPtDigits != UnitPriceDecPlace))
				field.m_nDecPtDigits =UnitPriceDecPlace;
			field =m_SlpSetupProdReport.m_aOperatorProdFields.GetSlpField((int)SlpProdReportOperatorFieldId.slpOperatorProdTransactionCount);
			if ((0 == field.m_nDecPtDigits)||(field.m_nDecPtDigits != UnitPriceDecPlace))
				field.m_nDecPtDigits =UnitPriceDecPlace;
			field =m_SlpSetupProdReport.m_aOperatorProdFields.GetSlpField((int)SlpProdReportOperatorFieldId.slpOperatorProdPackCount);
			if ((0 == field.m_nDecPtDigits)||(field.m_nDecPtDigits != UnitPriceDecPlace))
				field.m_nDecPtDigits =UnitPriceDecPlace;
			field =m_SlpSetupProdReport.m_aOperatorProdFields.GetSlpField((int)SlpProdReportOperatorFieldId.slpOperatorProdWeightedCount);
			if ((0 == field.m_nDecPtDigits)||(field.m_nDecPtDigits != UnitPriceDecPlace))
				field.m_nDecPtDigits =UnitPriceDecPlace;
			field =m_SlpSetupProdReport.m_aOperatorProdFields.GetSlpField((int)SlpProdReportOperatorFieldId.slpOperatorProdOperatorTotalCount);
			if ((0 == field.m_nDecPtDigits)||(field.m_nDecPtDigits != UnitPriceDecPlace))
				field.m_nDecPtDigits =UnitPriceDecPlace;
			field =m_SlpSetupProdReport.m_aOperatorProdFields.GetSlpField((int)SlpProdReportOperatorFieldId.slpOperatorProdTotalPrice);
			if ((0 == field.m_nDecPtDigits)||(field.m_nDecPtDigits != UnitPriceDecPlace))
				field.m_nDecPtDigits =UnitPriceDecPlace;
			field =m_SlpSetupProdReport.m_aTraceabilityProdFields.GetSlpField((int)SlpTraceabilityProdFieldId.slpTraceabilityProdTotalCount);
			if ((0 == field.m_nDecPtDigits)||(field.m_nDecPtDigits != UnitPriceDecPlace))
				field.m_nDecPtDigits =UnitPriceDecPlace;
			field =m_SlpSetupProdTransaction.m_aTransactionProdFields.GetSlpField((int)SlpTransactionProdFieldId.slpTransactionDisplayingDataStorePack);
			if ((0 == field.m_nDecPtDigits)||(field.m_nDecPtDigits != UnitPriceDecPlace))
				field.m_nDecPtDigits =UnitPriceDecPlace;

			field =m_SlpSetupProdReport.m_aReturnedPluTotalFields.GetSlpField((int)SlpProdReportReturnedPluFieldId.slpReturnedPluTotalTotalPacks);
			if ((0 == field.m_nDecPtDigits)||(field.m_nDecPtDigits != UnitPriceDecPlace))
				field.m_nDecPtDigits =UnitPriceDecPlace;
			field =m_SlpSetupProdReport.m_aDepositReturnedTotalFields.GetSlpField((int)SlpProdReportDepositReturnFieldId.slpDepositReturnedTotalTotalCount);
			if ((0 == field.m_nDecPtDigits)||(field.m_nDecPtDigits != UnitPriceDecPlace))
				field.m_nDecPtDigits =UnitPriceDecPlace;
			field =m_SlpSetupProdReport.m_aVatTotalFields.GetSlpField((int)SlpProdReportFieldId.slpVatTaxPluIndexNumber);
			if ((0 == field.m_nDecPtDigits)||(field.m_nDecPtDigits != UnitPriceDecPlace))
				field.m_nDecPtDigits =UnitPriceDecPlace;
			field =m_SlpSetupProdReport.m_aVatTotalFields.GetSlpField((int)SlpProdReportFieldId.slpVatTaxPluTaxCount);
			if ((0 == field.m_nDecPtDigits)||(field.m_nDecPtDigits != UnitPriceDecPlace))
				field.m_nDecPtDigits =UnitPriceDecPlace;
			field =m_SlpSetupProdReport.m_aVatTotalFields.GetSlpField((int)SlpProdReportFieldId.slpVatTaxPluTaxTotal);
			if ((0 == field.m_nDecPtDigits)||(field.m_nDecPtDigits != UnitPriceDecPlace))
				field.m_nDecPtDigits =UnitPriceDecPlace;
			field =m_SlpSetupProdReport.m_aCouponPriceFields.GetSlpField((int)SlpProdReportFieldId.slpCouponPriceCouponPrice);
			if ((0 == field.m_nDecPtDigits)||(field.m_nDecPtDigits != UnitPriceDecPlace))
				field.m_nDecPtDigits =UnitPriceDecPlace;
			field =m_SlpSetupProdReport.m_aMinusPluFields.GetSlpField((int)SlpProdReportFieldId.slpMinusPluTotalCount);
			if ((0 == field.m_nDecPtDigits)||(field.m_nDecPtDigits != UnitPriceDecPlace))
				field.m_nDecPtDigits =UnitPriceDecPlace;
			field =m_SlpSetupProdReport.m_aOperatorVoidTotalFields.GetSlpField((int)SlpProdReportFieldId.slpOperatorVoidTotalTransactionTotal);
			if ((0 == field.m_nDecPtDigits)||(field.m_nDecPtDigits != UnitPriceDecPlace))
				field.m_nDecPtDigits =UnitPriceDecPlace;
			field =m_SlpSetupProdReport.m_aPluVoidTotalFields.GetSlpField((int)SlpProdReportPluVoidTotalFieldId.slpPluVoidTotalTransactionTotal);
			if ((0 == field.m_nDecPtDigits)||(field.m_nDecPtDigits != UnitPriceDecPlace))
				field.m_nDecPtDigits =UnitPriceDecPlace;
						
			// Pack Count DecPoint Places
			field =m_SlpSetupProdReport.m_aBatchProdFields.GetSlpField((int)SlpProdReportFieldId.slpBatchProdPreprintCount);
			// Pack, preprint, recall, void and transaction counts take the decimal places of
			// slpPluFourthPackWt.
			if ((0 == field.m_nDecPtDigits)||(field.m_nDecPtDigits != TotalCountDecPlace))
				field.m_nDecPtDigits =TotalCountDecPlace;
			field =m_SlpSetupProdReport.m_aHourlyProdFields.GetSlpField((int)SlpProdReportHourlyFieldId.slpHourlyProdPreprintCount);
			if ((0 == field.m_nDecPtDigits)||(field.m_nDecPtDigits != TotalCountDecPlace))
				field.m_nDecPtDigits =TotalCountDecPlace;
			field =m_SlpSetupProdReport.m_aPluProdFields.GetSlpField((int)SlpProdReportPluFieldId.slpPluProdPreprintCount);
			if ((0 == field.m_nDecPtDigits)||(field.m_nDecPtDigits != TotalCountDecPlace))
				field.m_nDecPtDigits =TotalCountDecPlace;
			field =m_SlpSetupProdReport.m_aMarkdownPluTotalFields.GetSlpField((int)SlpMarkdownPluTotalFieldId.slpMarkdownPluTotalTransactionCount);
			if ((0 == field.m_nDecPtDigits)||(field.m_nDecPtDigits != TotalCountDecPlace))
				field.m_nDecPtDigits =TotalCountDecPlace;
			field =m_SlpSetupProdReport.m_aOperatorProdFields.GetSlpField((int)SlpProdReportOperatorFieldId.slpOperatorProdIndepCount);
			if ((0 == field.m_nDecPtDigits)||(field.m_nDecPtDigits != TotalCountDecPlace))
				field.m_nDecPtDigits =TotalCountDecPlace;
			field =m_SlpSetupProdReport.m_aOperatorProdFields.GetSlpField((int)SlpProdReportOperatorFieldId.slpOperatorProdLabeledByHand);
			if ((0 == field.m_nDecPtDigits)||(field.m_nDecPtDigits != TotalCountDecPlace))
				field.m_nDecPtDigits =TotalCountDecPlace;
			field =m_SlpSetupProdReport.m_aOperatorProdFields.GetSlpField((int)SlpProdReportOperatorFieldId.slpOperatorProdRecallCount);
			if ((0 == field.m_nDecPtDigits)||(field.m_nDecPtDigits != TotalCountDecPlace))
				field.m_nDecPtDigits =TotalCountDecPlace;
			field =m_SlpSetupProdReport.m_aOperatorProdFields.GetSlpField((int)SlpProdReportOperatorFieldId.slpOperatorProdVoidCount);
			if ((0 == field.m_nDecPtDigits)||(field.m_nDecPtDigits != TotalCountDecPlace))
				field.m_nDecPtDigits =TotalCountDecPlace;
			field =m_SlpSetupProdReport.m_aTraceabilityProdFields.GetSlpField((int)SlpTraceabilityProdFieldId.slpTraceabilityProdCount);
			if ((0 == field.m_nDecPtDigits)||(field.m_nDecPtDigits != TotalCountDecPlace))
				field.m_nDecPtDigits =TotalCountDecPlace;
			field =m_SlpSetupProdTransaction.m_aTransactionProdFields.GetSlpField((int)SlpTransactionProdFieldId.slpTransactionDisplayingDataPieceCount);
			if ((0 == field.m_nDecPtDigits)||(field.m_nDecPtDigits != TotalCountDecPlace))
				field.m_nDecPtDigits =TotalCountDecPlace;
			field =m_SlpSetupProdReport.m_aReturnedPluTotalFields.GetSlpField((int)SlpProdReportReturnedPluFieldId.slpReturnedPluTotalCount);
			if ((0 == field.m_nDecPtDigits)||(field.m_nDecPtDigits != TotalCountDecPlace))
				field.m_nDecPtDigits =TotalCountDecPlace;
			field =m_SlpSetupProdReport.m_aDepositReturnedTotalFields.GetSlpField((int)SlpProdReportDepositReturnFieldId.slpDepositReturnedTotalTotalPacks);
			if ((0 == field.m_nDecPtDigits)||(field.m_nDecPtDigits != TotalCountDecPlace))
				field.m_nDecPtDigits =TotalCountDecPlace;
			field =m_SlpSetupProdReport.m_aCouponPriceFields.GetSlpField((int)SlpProdReportFieldId.slpCouponPriceCouponCount);
			if ((0 == field.m_nDecPtDigits)||(field.m_nDecPtDigits != TotalCountDecPlace))
				field.m_nDecPtDigits =TotalCountDecPlace;
			field =m_SlpSetupProdReport.m_aMinusPluFields.GetSlpField((int)SlpProdReportFieldId.slpMinusPluCount);
			if ((0 == field.m_nDecPtDigits)||(field.m_nDecPtDigits != TotalCountDecPlace))
				field.m_nDecPtDigits =TotalCountDecPlace;
			field =m_SlpSetupProdReport.m_aOperatorVoidTotalFields.GetSlpField((int)SlpProdReportFieldId.slpOperatorVoidTotalTransactionCount);
			if ((0 == field.m_nDecPtDigits)||(field.m_nDecPtDigits != TotalCountDecPlace))
				field.m_nDecPtDigits =TotalCountDecPlace;
			field =m_SlpSetupProdReport.m_aPluVoidTotalFields.GetSlpField((int)SlpProdReportPluVoidTotalFieldId.slpPluVoidTotalTransactionCount);
			if ((0 == field.m_nDecPtDigits)||(field.m_nDecPtDigits != TotalCountDecPlace))
				field.m_nDecPtDigits =TotalCountDecPlace;

			// Sell By Weight DecPoint Places
			field =m_SlpSetupProdReport.m_aBatchProdFields.GetSlpField((int)SlpProdReportFieldId.slpBatchProdWeightSetting);
			// Weight fields: under the NZ country version the digit count is fixed at 3 whatever
			// the PLU field says; otherwise it follows slpPluPackWtPackWt. Example: a pack weight
			// with 2 digits gives 2 outside NZ and 3 under NZ.
			if (SlpCountryVersion.NZ == SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion)
			{ // Follow NZ
				field.m_nDecPtDigits =3;
			}
			else
			{
				if ((0 == field.m_nDecPtDigits)||(field.m_nDecPtDigits != SellByWeightDecPlace))
					field.m_nDecPtDigits =SellByWeightDecPlace;
			}
			field =m_SlpSetupProdReport.m_aHourlyProdFields.GetSlpField((int)SlpProdReportHourlyFieldId.slpHourlyProdWeightSetting);
			if (SlpCountryVersion.NZ == SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion)
			{ // Follow NZ
				field.m_nDecPtDigits =3;
			}
			else
			{
				if ((0 == field.m_nDecPtDigits)||(field.m_nDecPtDigits != SellByWeightDecPlace))
					field.m_nDecPtDigits =SellByWeightDecPlace;
			}
			field =m_SlpSetupProdReport.m_aHourlyProdFields.GetSlpField((int)SlpProdReportHourlyFieldId.slpHourlyProdMeatWeight);
			if (SlpCountryVersion.NZ == SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion)
			{ // Follow NZ
				field.m_nDecPtDigits =3;
			}
			else
			{
				if ((0 == field.m_nDecPtDigits)||(field.m_nDecPtDigits != SellByWeightDecPlace))
					field.m_nDecPtDigits =SellByWeightDecPlace;
			}
			field =m_SlpSetupProdReport.m_aHourlyProdFields.GetSlpField((int)SlpProdReportHourlyFieldId.slpHourlyProdManualWeight);
			if (SlpCountryVersion.NZ == SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion)
			{ // Follow NZ
				field.m_nDecPtDigits =3;
			}
			else
			{
				if ((0 == field.m_nDecPtDigits)||(field.m_nDecPtDigits != SellByWeightDecPlace))
					field.m_nDecPtDigits =SellByWeightDecPlace;
			}
			field =m_SlpSetupProdReport.m_aHourlyProdFields.GetSlpField((int)SlpProdReportHourlyFieldId.slpHourlyProdRecallWeight);
				if (SlpCountryVersion.NZ == SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion)
			{ // Follow NZ
				field.m_nDecPtDigits =3;
			}
			else
			{
				if ((0 == field.m_nDecPtDigits)||(field.m_nDecPtDigits != SellByWeightDecPlace))
					field.m_nDecPtDigits =SellByWeightDecPlace;
			}
			field =m_SlpSetupProdReport.m_aHourlyProdFields.GetSlpField((int)SlpProdReportHourlyFieldId.slpHourlyProdIndepWeight);
			if (SlpCountryVersion.NZ == SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion)
			{ // Follow NZ
				field.m_nDecPtDigits =3;
			}
			else
			{
				if ((0 == field.m_nDecPtDigits)||(field.m_nDecPtDigits != SellByWeightDecPlace))
					field.m_nDecPtDigits =SellByWeightDecPlace;
			}
			field =m_SlpSetupProdReport.m_aPluProdFields.GetSlpField((int)SlpProdReportPluFieldId.slpPluProdFixedWeight);
			if (SlpCountryVersion.NZ == SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion)
			{ // Follow NZ
				field.m_nDecPtDigits =3;
			}
			else
			{
				if ((0 == field.m_nDecPtDigits)||(field.m_nDecPtDigits != SellByWeightDecPlace))
					field.m_nDecPtDigits =SellByWeightDecPlace;
			}
			// Only these two lookups check for a null field; when one is missing it is skipped.
			field =m_SlpSetupProdReport.m_aPluProdFields.GetSlpField((int)SlpProdReportPluFieldId.slpPluProdAWeight);
			if (field != null)
			{
				if (SlpCountryVersion.NZ == SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion)
				{ // Follow NZ
					field.m_nDecPtDigits =3;
				}
				else
				{
					if ((0 == field.m_nDecPtDigits)||(field.m_nDecPtDigits != SellByWeightDecPlace))
							field.m_nDecPtDigits =SellByWeightDecPlace;
				}
			}
			field =m_SlpSetupProdReport.m_aPluProdFields.GetSlpField((int)SlpProdReportPluFieldId.slpPluProdAPrice);
			if (field != null)
			{
				if (SlpCountryVersion.NZ == SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion)
				{ // Follow NZ
					field.m_nDecPtDigits =3;
				}
				else
				{
					if ((0 == field.m_nDecPtDigits)||(field.m_nDecPtDigits != SellByWeightDecPlace))
						field.m_nDecPtDigits =SellByWeightDecPlace;
				}
			}
			field =m_SlpSetupProdReport.m_aPluProdFields.GetSlpField((int)SlpProdReportPluFieldId.slpPluProdWeighedWeight);
			if (SlpCountryVersion.NZ == SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion)
			{ // Follow NZ
				field.m_nDecPtDigits =3;
			}
			else
			{
				if ((0 == field.m_nDecPtDigits)||(field.m_nDecPtDigits != SellByWeightDecPlace))
					field.m_nDecPtDigits =SellByWeightDecPlace;
			}
			field =m_SlpSetupProdReport.m_aPluProdFields.GetSlpField((int)SlpProdReportPluFieldId.slpPluProdIndepWeight);
			if (SlpCountryVersion.NZ == SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion)
			{ // Follow NZ
				field.m_nDecPtDigits =3;
			}
			else
			{
				if ((0 == field.m_nDecPtDigits)||(field.m_nDecPtDigits != SellByWeightDecPlace))
					field.m_nDecPtDigits =SellByWeightDecPlace;
			}
			field =m_SlpSetupProdReport.m_aMarkdownPluTotalFields.GetSlpField((int)SlpMarkdownPluTotalFieldId.slpMarkdownPluTotalTransactionWeight);
			if (SlpCountryVersion.NZ == SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion)
			{ // Follow NZ
				field.m_nDecPtDigits =3;
			}
			else
			{
				if ((0 == field.m_nDecPtDigits)||(field.m_nDecPtDigits != SellByWeightDecPlace))
					field.m_nDecPtDigits =SellByWeightDecPlace;
			}
			field =m_SlpSetupProdReport.m_aOperatorProdFields.GetSlpField((int)SlpProdReportOperatorFieldId.slpOperatorProdFixedWeight);
			if (SlpCountryVersion.NZ == SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion)
			{ // Follow NZ
				field.m_nDecPtDigits =3;
			}
			else
			{
				if ((0 == field.m_nDecPtDigits)||(field.m_nDecPtDigits != SellByWeightDecPlace))
					field.m_nDecPtDigits =SellByWeightDecPlace;
			}
			field =m_SlpSetupProdReport.m_aOperatorProdFields.GetSlpField((int)SlpProdReportOperatorFieldId.slpOperatorProdWeightedWeight);
			if (SlpCountryVersion.NZ == SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion)
			{ // Follow NZ
				field.m_nDecPtDigits =3;
			}
			else
			{
				if ((0 == field.m_nDecPtDigits)||(field.m_nDecPtDigits != SellByWeightDecPlace))
					field.m_nDecPtDigits =SellByWeightDecPlace;
			}
			field =m_SlpSetupProdReport.m_aTraceabilityProdFields.GetSlpField((int)SlpTraceabilityProdFieldId.slpTraceabilityProdFixedWeight);
			if (SlpCountryVersion.NZ == SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion)
			{ // Follow NZ
				field.m_nDecPtDigits =3;
			}
			else
			{
				if ((0 == field.m_nDecPtDigits)||(field.m_nDecPtDigits != SellByWeightDecPlace))
					field.m_nDecPtDigits =SellByWeightDecPlace;
			}
			// The transaction weight follows the pack weight digits even under NZ, unlike the
			// report weight fields around it.
			field =m_SlpSetupProdTransaction.m_aTransactionProdFields.GetSlpField((int)SlpTransactionProdFieldId.slpTransactionDisplayingDataTransactWeight);
			if ((0 == field.m_nDecPtDigits)||(field.m_nDecPtDigits != SellByWeightDecPlace))
				field.m_nDecPtDigits =SellByWeightDecPlace;
			// The returned, deposit-returned and minus PLU weight totals follow the same NZ rule
			// as the other report weights.
			field =m_SlpSetupProdReport.m_aReturnedPluTotalFields.GetSlpField((int)SlpProdReportReturnedPluFieldId.slpReturnedPluTotalTotalWeight);
			if (SlpCountryVersion.NZ == SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion)
			{ // Follow NZ
				field.m_nDecPtDigits =3;
			}
			else
			{
				if ((0 == field.m_nDecPtDigits)||(field.m_nDecPtDigits != SellByWeightDecPlace))
					field.m_nDecPtDigits =SellByWeightDecPlace;
			}
			field =m_SlpSetupProdReport.m_aDepositReturnedTotalFields.GetSlpField((int)SlpProdReportDepositReturnFieldId.slpDepositReturnedTotalTotalWeight);
			if (SlpCountryVersion.NZ == SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion)
			{ // Follow NZ
				field.m_nDecPtDigits =3;
			}
			else
			{
				if ((0 == field.m_nDecPtDigits)||(field.m_nDecPtDigits != SellByWeightDecPlace))
					field.m_nDecPtDigits =SellByWeightDecPlace;
			}
			field =m_SlpSetupProdReport.m_aMinusPluFields.GetSlpField((int)SlpProdReportFieldId.slpMinusPluTotalWeight);
			if (SlpCountryVersion.NZ == SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion)
			{ // Follow NZ
				field.m_nDecPtDigits =3;
			}
			else
			{
				if ((0 == field.m_nDecPtDigits)||(field.m_nDecPtDigits != SellByWeightDecPlace))
					field.m_nDecPtDigits =SellByWeightDecPlace;
			}
		}

		// IfNeedClose
		//
		// Purpose:
		//	This module tells if all the sessions need to be closed according to new dataBase settings.
		//	If the old settings and the new settings are different, it needs to close all the sessions
		//	before updating the new settings.
		//
		// Args:	the SlpDbSettings from the new settings
		//			
		// Return: the result of checking
		//
		public static bool IfNeedClose(SlpDbSettings newDbSettings)
		{
			// Static: compares the candidate settings with SlpApp.theApp.theSetup.m_dbSettings,
			// not with this instance, so it has to be called before the global settings are
			// replaced. ret collects differences so every comparison runs; only a mode change or a
			// department count change returns at once. Once the mode matches, any mode other than
			// single DB or department returns false.
			bool ret = false;

			// Compare DbMode
			if(newDbSettings.m_nMode != SlpApp.theApp.theSetup.m_dbSettings.m_nMode)
			{
				// Example: switching from single DB to department mode returns true here without
				// comparing any rows.
				return true;
			}

			// Compare only one row in SlpDbSettings when SlpDbMode is in slpDbModeSingleDb mode
			if(SlpApp.theApp.theSetup.m_dbSettings.m_nMode == SlpDbMode.slpDbModeSingleDb)
			{
				// In single DB mode only the single-file definition is compared: engine, data
				// source and database name. C# string != is an ordinal, case-sensitive comparison,
				// so renaming "Shop" to "shop" counts as a change.
				SlpDbDef newSingleFileDbDef = newDbSettings.GetSingleFileDbDef();
				SlpDbDef oldSingleFileDbDef = SlpApp.theApp.theSetup.m_dbSettings.GetSingleFileDbDef();

				if(newSingleFileDbDef.m_nDbEngine != oldSingleFileDbDef.m_nDbEngine)
				{
					ret = true;
				}
				if(newSingleFileDbDef.m_sDataSource != oldSingleFileDbDef.m_sDataSource)
				{
					ret = true;
				}
				if(newSingleFileDbDef.m_sDbName != oldSingleFileDbDef.m_sDbName)
				{
					ret = true;
				}
			}

			// Department Mode
			if(SlpApp.theApp.theSetup.m_dbSettings.m_nMode == SlpDbMode.slpDbModeDepartment)
			{
				// A different number of definitions needs closing. With equal counts the
				// definitions are compared pairwise by position, so the same definitions in
				// another order count as a change.
				if(newDbSettings.Count != SlpApp.theApp.theSetup.m_dbSettings.Count)
				{
					return true;
				}

				// Compare the DbSettings rows of new and old one by one 
				for(int idx = 0; idx < newDbSettings.m_aDbDefs.Count; ++idx)
				{
					// Pairs the old and new definitions by index.
					SlpDbDef newDbDef = (SlpDbDef)newDbSettings.m_aDbDefs[idx];
					SlpDbDef oldDbDef = (SlpDbDef)SlpApp.theApp.theSetup.m_dbSettings.m_aDbDefs[idx];

					// Compare Database Engine
					if(newDbDef.m_nDbEngine != oldDbDef.m_nDbEngine)
					{
						ret = true;
					}

					// Compare Db Name
					if(newDbDef.m_sDbName != oldDbDef.m_sDbName)
					{
						ret = true;
					}

					// Compare Data Source Name
					if(newDbDef.m_sDataSource != oldDbDef.m_sDataSource)
					{
						ret = true;
					}

					// Compare the number of the scales assigned
					if(newDbDef.m_aScales.Count != oldDbDef.m_aScales.Count)
					{
						// A differing number of assigned scales is a change on its own.
						ret = true;
					}

					// Compare each scale
					for(int scaleIdx = 0; scaleIdx < newDbDef.m_aScales.Count; ++scaleIdx)
					{
						// With equal counts, every new scale is looked up in the old list with
						// Contains. Example: old scales 1,2 and new scales 2,1 count as unchanged,
						// while 1,3 is a change.
						if(!oldDbDef.m_aScales.Contains(newDbDef.m_aScales[scaleIdx]))
						{
							ret = true;
						}
					}
				}
			} // End of Department Mode

			// False only when no compared property differed.
			return ret;
		}

		// LogoutAllSession
		//
		// Purpose:
		//	This module logs out all the sessions of the application except the scheduler session.
		//
		// Args: None
		//
		public static void LogoutAllSession() 
		{
			// A stand-alone application returns without ending anything.
			if(SlpApp.theApp.m_bStandAlone)
				return;

			// Walks the session list from its end, so if EndSession removes an entry, the indexes
			// still to be visited stay valid.
			for(int idx = SlpApp.theApp.theSessions.Count - 1; idx >= 0; --idx)
			{
				SlpApp.SlpSession sess = (SlpApp.SlpSession)SlpApp.theApp.theSessions[idx];

				// End session except scheduler
				if(sess.m_nDbIdx >= 0 && sess.m_sUserName != "Scheduler")
				{
					// Ends only sessions with a non-negative database index whose user name is not
					// exactly "Scheduler"; the comparison is case-sensitive.
					SlpApp.theApp.EndSession(sess.m_nId);
				}
			}
		}
	}
}
