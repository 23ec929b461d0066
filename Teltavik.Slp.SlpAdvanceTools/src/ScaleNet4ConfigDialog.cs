/*
 * Edits a scale's configuration in a tabbed dialog, then saves it to a pair of .cfg files, dumps
 * it as a text report, or uploads it to selected scales. On load, InitArrayList sorts the setup's
 * field definitions into per-category SlpFieldLists: real system and adjust fields, plus synthetic
 * on/off fields that each address one character of a packed string value. InitForm then pages each
 * list into tabs of up to 36 fields, with numeric Tags in blocks of ten per category that the
 * Export* methods later filter on. The edit panels read and write values only through the
 * OnGetValue, OnNumericValueChanged and OnTextValueChanged handlers. These look up a field's
 * config id in m_aFieldList or m_aFieldListAdjust and use the same index in the first list of
 * m_aValueList or m_aValueListAdjust. A snapshot in m_ScaleConfigbak is what Reset restores, and
 * loading a file replaces both the working data and that snapshot before rebuilding every tab.
 */
using System;
using System.Collections;
using System.Data;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Teltavik.Slp.AppLogic;
using Teltavik.Slp.UI.WinControls;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Setup;
using Teltavik.Slp.Resource;
using Teltavik.Slp.SlpClientTools;
using Teltavik.Slp.Utils;

namespace Teltavik.Slp.SlpAdvanceTools
{
	/// <summary>
	/// Summary description for ScaleNet4ConfigDialog.
	/// </summary>
	public class ScaleNet4ConfigDialog : Teltavik.Slp.UI.WinControls.FormEx
	{
		/// <summary>
		/// Client connection used to list selectable scales, look up data-set ids, write the
		/// configuration table and request the upload; DoSendToScale also asks it whether scale
		/// operations are supported at all.
		/// </summary>
		public SlpClient m_SlpClient;
		/// <summary>
		/// Working configuration that every edit handler writes into. It must be set before the
		/// form loads, because the Load handler reads its setup at once. Only element 0 of its
		/// m_aValueList and m_aValueListAdjust is used here; each is parallel by index to
		/// m_aFieldList and m_aFieldListAdjust.
		/// </summary>
		public SlpScaleNet4Config m_ScaleConfig;
		/// <summary>
		/// Status of the scale the dialog was opened for. Its address names the default output
		/// files, and a null value falls back to "Scale". Its model drives the conversion of loaded
		/// files, and its id bounds the second upload command.
		/// </summary>
		public SlpScaleSts m_SlpScaleSts;

		/// <summary>
		/// First entry of the data-distribution machine list; its field names label the machine
		/// columns and its SendFlag values fill every row's combo box.
		/// </summary>
		private SlpSetupNet4ScaleConfig.m_aDataDisMachineChild m_MachineSetting;
		/// <summary>
		/// Snapshot of the configuration taken at open and again after each successful file load;
		/// DoResetValues copies it back into m_ScaleConfig.
		/// </summary>
		private SlpScaleNet4Config m_ScaleConfigbak;

        /// <summary>
        /// Running Tag counter for generated tab pages. Each Init* page builder first sets it to
        /// its category base (0, 10, 20 up to 90, then 120, 130 and 140) and increments it per
        /// page. The Export* methods select pages by the matching ranges, so a base changed here
        /// must be changed there as well.
        /// </summary>
        private int m_nPageCount;

		private System.ComponentModel.IContainer components = null;
		private ButtonEx buttonDump2File;
		private ButtonEx buttonLoadData;
		private ButtonEx buttonSaveData;
		private ButtonEx buttonResetValues;
		private ButtonEx buttonSend2Scale;
		private ButtonEx buttonClose;
		/// <summary>
		/// Holds every generated page. It is cleared before each rebuild, and the Export* methods
		/// read the displayed text back out of it.
		/// </summary>
		private TabEx tabMain;

		#region m_FieldList
        /// <summary>
        /// Per-category field lists that InitArrayList fills and the Init* page builders render.
        /// The setup and misc lists hold real system fields and adjustSettingList holds real adjust
        /// fields; the others hold synthetic one-character fields built by the Add* methods.
        /// </summary>
        private SlpFieldList setupsettinglist = new SlpFieldList();
		private SlpFieldList miscSettingList = new SlpFieldList();
		private SlpFieldList keyLockDisplayList = new SlpFieldList();
		private SlpFieldList keyLockFuncList = new SlpFieldList();
		private SlpFieldList keyLockStrokeList = new SlpFieldList();
		private SlpFieldList pluOverwriteList = new SlpFieldList();
		private SlpFieldList presetReportCumuList = new SlpFieldList();
		private SlpFieldList presetReportDailyList = new SlpFieldList();
		private SlpFieldList presetReportWeeklyList = new SlpFieldList();
		private SlpFieldList DataStorageTotalList = new SlpFieldList();
		private SlpFieldList DataDisDataList = new SlpFieldList();
		private SlpArrayList DataMachineList = new SlpArrayList();
		private SlpFieldList TotalPrintSettingList = new SlpFieldList();
		private SlpFieldList adjustSettingList = new SlpFieldList();
		#endregion

		private ArrayList m_aOtherFieldIdList = new ArrayList();
		/// <summary>
		/// Every FieldEditNet4PanelCustom created by AddTabPage, kept so DoResetValues can refresh
		/// their values; it is emptied before a file load rebuilds the tabs.
		/// </summary>
		private ArrayList m_aPanelList = new ArrayList();
		public ScaleNet4ConfigDialog()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// The field lists must be built before InitForm pages them. The backup is taken after the
		/// pages exist and holds the values present when the dialog opened, until a file load
		/// replaces it.
		/// </summary>
		private void ScaleNet4ConfigDialog_Load(object sender, EventArgs e)
		{
			// remove all tabpages
			tabMain.TabPages.Clear();

			// init all array lists
			InitArrayList();
			// init form components
			InitForm();
			
			// back scale config data
			m_ScaleConfigbak = new SlpScaleNet4Config(m_ScaleConfig.m_ScaleConfigSetup);
			CopyConfigDataToBak(m_ScaleConfig, m_ScaleConfigbak);
		}

		private void SaveToFile()
		{
			StringBuilder sb = new StringBuilder();
			for (int k = 0; k < m_ScaleConfig.m_aFieldList.Count && k < 200; k++)
			{
				sb.Append(m_ScaleConfig.m_aFieldList[k].ToString() + ",");
			}

			string v1 = sb.ToString();
			sb = new StringBuilder();
			for (int k = 200; k < m_ScaleConfig.m_aFieldList.Count; k++)
			{
				sb.Append(m_ScaleConfig.m_aFieldList[k].ToString() + ",");
			}

			string v2 = sb.ToString();
			sb = new StringBuilder();
			for (int k = 0; k < m_ScaleConfig.m_aFieldList.Count && k < 200; k++)
			{
				sb.Append(((ArrayList)m_ScaleConfig.m_aValueList[0])[k].ToString() + ",");
			}

			string v3 = sb.ToString();
			sb = new StringBuilder();
			for (int k = 200; k < m_ScaleConfig.m_aFieldList.Count; k++)
			{
				sb.Append(((ArrayList)m_ScaleConfig.m_aValueList[0])[k].ToString() + ",");
			}

			string v4 = sb.ToString();
			using (FileStream fs = new FileStream("E:\\tmp\\aaa.csv", FileMode.Create))
			{
				using (StreamWriter sw = new StreamWriter(fs))
				{
					sw.WriteLine(v1);
					sw.WriteLine(v3);
					sw.WriteLine(v2);
					sw.WriteLine(v4);
					sw.WriteLine("");
					sw.WriteLine("");
				}
			}
		}

		/// <summary>
		/// Loads a .cfg pair picked by the user. If it yields any fields, that data becomes both
		/// the working configuration and the reset baseline, and all tabs are rebuilt from it.
		/// </summary>
		private void buttonLoadData_Click(object sender, System.EventArgs e)
		{
			using (OpenFileDialog myFileOpen = new System.Windows.Forms.OpenFileDialog())
			{
				myFileOpen.RestoreDirectory = true;
				myFileOpen.Filter = "Config files (*.cfg)|*.cfg|All files (*.*)|*.*";

				// A cancelled dialog or a blank file name leaves everything unchanged.
				if (myFileOpen.ShowDialog() != DialogResult.OK || myFileOpen.FileName.Trim() == "") return;

				SlpScaleNet4Config config_data = DoLoadConfigDataFromFile(myFileOpen.FileName);
				// A null result means a file was missing or reading failed, and a result with no
				// fields in either list is rejected the same way. Both checks run before anything
				// is cleared, so a bad file leaves the current tabs and values intact.
				if (config_data == null || ((config_data.m_aFieldList.Count == 0) && (config_data.m_aFieldListAdjust.Count == 0)))
				{
					SlpClient.m_EventLog.LogError("Failed to load the system master. There is a possibility that the system master file and the encryption of SLP settings do not match.");
					MessageBox.Show(ResourceManage.GetString("LoadConfigDataFileFailed"), SlpApp.theApp.sSoftName);
					return;
				}

				// The old pages and panels go first, so InitForm starts from an empty tab control
				// and DoResetValues only refreshes panels that belong to the new pages.
				tabMain.TabPages.Clear();
				if (m_aPanelList.Count > 0) m_aPanelList.Clear();
				// Copying into the existing objects keeps their m_ScaleConfigSetup; only the data
				// block, field lists and value lists are taken from the file.
				CopyConfigDataToBak(config_data, m_ScaleConfig);
				CopyConfigDataToBak(config_data, m_ScaleConfigbak);
			}

			// The lists and pages are rebuilt after the file dialog has been disposed, from the
			// freshly copied m_ScaleConfig.
			InitArrayList();
			InitForm();
		}

		/// <summary>
		/// Saves the working configuration as two files: the chosen name, and a sibling in the same
		/// folder with "_Adjust" inserted before the extension.
		/// </summary>
		private void buttonSaveData_Click(object sender, System.EventArgs e)
		{
			using (SaveFileDialog myFileSave = new System.Windows.Forms.SaveFileDialog())
			{
				string strIP = GetIpAddress();
				myFileSave.FileName = strIP + "_Config.cfg";
				myFileSave.Filter = "Config Files(*.cfg)|*.cfg|All Files(*.*)|*.*";
				myFileSave.OverwritePrompt = true;
				if (myFileSave.ShowDialog() == DialogResult.OK)
				{
					// Example: "Scale_Config.cfg" gives "Scale_Config_Adjust.cfg".
					// DoLoadConfigDataFromFile derives the same pair, so either file of a saved
					// pair can be opened later.
					string adjustFile = Path.GetFileNameWithoutExtension(myFileSave.FileName) + "_Adjust.cfg";
					adjustFile = Path.Combine(Path.GetDirectoryName(myFileSave.FileName), adjustFile);
					DoSaveConfigData2File(myFileSave.FileName, adjustFile);
				}
			}
		}

		/// <summary>
		/// Shows a wait cursor while the backup is restored and every panel and the machine page
		/// are refreshed.
		/// </summary>
		private void buttonResetValues_Click(object sender, System.EventArgs e)
		{
			Cursor.Current = Cursors.WaitCursor;
			DoResetValues();
			Cursor.Current = Cursors.Default;
		}

		/// <summary>
		/// Writes a fixed-width text report. The default name is built from the scale address plus
		/// "_Config.txt", so with no scale status it is "Scale_Config.txt".
		/// </summary>
		private void buttonDump2File_Click(object sender, System.EventArgs e)
		{
			using (SaveFileDialog myFileSave = new System.Windows.Forms.SaveFileDialog())
			{
				string strIP = GetIpAddress();
				myFileSave.FileName = strIP + "_Config.txt";
				myFileSave.Filter = "Text Files(*.txt)|*.txt|All Files(*.*)|*.*";
				myFileSave.OverwritePrompt = true;
				if (myFileSave.ShowDialog() == DialogResult.OK)
				{
					DumpFile(myFileSave.FileName);
				}
			}
		}

		/// <summary>
		/// Offers only scales of the configuration's model. Any result other than OK, including the
		/// UserCancel returned when the confirmation prompt is declined, is passed to
		/// ClientUtils.ShowErrorMessage.
		/// </summary>
		private void buttonSend2Scale_Click(object sender, System.EventArgs e)
		{
			using (SelectScalesSortedList myScalesDialog = new SelectScalesSortedList(m_SlpClient, (int)m_ScaleConfig.m_ScaleConfigSetup.m_nModel))
			{				
				if (myScalesDialog.ShowDialog() != DialogResult.OK) return;
				SlpErrCode nErrCode = DoSendToScale(myScalesDialog.m_SelectScales);
				if (nErrCode == SlpErrCode.OK)
				{
					MessageBox.Show(ResourceManage.GetString("Uni7ConfigSendCompleted"), SlpApp.theApp.sSoftName);
				}
				else
				{
					ClientUtils.ShowErrorMessage(nErrCode);
				}
			}
		}

		/// <summary>
		/// Replaces aDes's data block, both field lists and both first value lists with copies of
		/// aSrc's. Hashtable and ArrayList Clone are shallow, so elements are shared, but the edit
		/// handlers replace list elements by index instead of changing them, so edits to one copy
		/// do not appear in the other. aSrc needs an element at index 0 in both value lists, and
		/// aDes ends up holding exactly one value list of each kind.
		/// </summary>
		private void CopyConfigDataToBak(SlpScaleNet4Config aSrc, SlpScaleNet4Config aDes)
		{
			SlpDataBlock t_Datablock = new SlpDataBlock();
			// The data block is rebuilt around a cloned hashtable, so adding or removing keys in
			// one configuration does not touch the other.
			SlpTypeHashtable t_TypeHashtable = new SlpTypeHashtable((Hashtable)((Hashtable)aSrc.m_Data.m_aData).Clone());
			t_Datablock.m_aData = t_TypeHashtable;
			aDes.m_Data = t_Datablock;
			aDes.m_aFieldList = (ArrayList)aSrc.m_aFieldList.Clone();
			aDes.m_aFieldListAdjust = (ArrayList)aSrc.m_aFieldListAdjust.Clone();
			ArrayList tempValueList = (ArrayList)aSrc.m_aValueList[0];
			aDes.m_aValueList.Clear();
			aDes.m_aValueList.Add(tempValueList.Clone());

			ArrayList tempValueListAdjust = (ArrayList)aSrc.m_aValueListAdjust[0];
			aDes.m_aValueListAdjust.Clear();
			aDes.m_aValueListAdjust.Add(tempValueListAdjust.Clone());
		}

		/// <summary>
		/// Rebuilds the category field lists from m_ScaleConfig's setup definitions. It must run
		/// before InitForm and again after any change of configuration data, because the page
		/// builders only read these lists.
		/// </summary>
		private void InitArrayList()
		{
			// init SetupSetting
			((ArrayList)setupsettinglist.m_aFields).Clear();
			((ArrayList)miscSettingList.m_aFields).Clear();

			// distribute all normal configure fields to different list

			//parse m_ScaleConfigSetup.m_aConfigField to process this variable.
			foreach (SlpField field in ((ArrayList)(m_ScaleConfig.m_ScaleConfigSetup.m_aGeneralFieldsSystem.m_aFields)))
			{
				// Fields that are hidden or disabled in the setup definition get no editor.
				if ((field.m_bIsDisplay == false) || (field.m_bIsEnabled == false))
					continue;

				bool find = false;
				// A field also needs a matching comms entry (its m_nId equal to the entry's
				// m_nFieldId); fields without one are skipped. This is a linear scan per field.
				foreach (ScaleConfigNet4CommsField tempCommsField in ((ArrayList)(m_ScaleConfig.m_ScaleConfigSetup.m_aConfigCommsFieldsSystem)))
				{
					if (field.m_nId == tempCommsField.m_nFieldId)
					{
						find = true;
						break;
					}
				}

				if (find == false)
					continue;

				// Flag 0 sorts real fields into a category: 1 goes to the setup pages and 2 to the
				// misc pages. Any other value is dropped here; values 3 to 13 are the ones the
				// Add* methods give to synthetic fields.
				switch (field.GetFlag(0))
				{
					case 1:
						((ArrayList)setupsettinglist.m_aFields).Add(field);
						break;
					case 2:
						((ArrayList)miscSettingList.m_aFields).Add(field);
						break;

					default:
						break;
				}
			}

			// Only the setup and adjust lists are sorted, with the comparer told to take display
			// settings into account; the misc list keeps the order of the source definitions.
			SlpFieldComparer myFieldComparer = new SlpFieldComparer();
			myFieldComparer.m_bConsiderDispSetting = true;
			((ArrayList)setupsettinglist.m_aFields).Sort(myFieldComparer);
			((ArrayList)adjustSettingList.m_aFields).Clear();
			// Adjust fields pass the same display, enabled and comms-entry filters against the
			// adjust definitions, but are not split by flag.
			foreach (SlpField field in ((ArrayList)(m_ScaleConfig.m_ScaleConfigSetup.m_aGeneralFieldsAdjust.m_aFields)))
			{
				if (field.m_bIsDisplay == false || field.m_bIsEnabled == false)
					continue;
				bool find = false;
				foreach (ScaleConfigNet4CommsField tempCommsField in ((ArrayList)(m_ScaleConfig.m_ScaleConfigSetup.m_aConfigCommsFieldsAdjust)))
				{
					if (field.m_nId == tempCommsField.m_nFieldId)
					{
						find = true;
						break;
					}
				}
				if (find == false)
					continue;
				((ArrayList)adjustSettingList.m_aFields).Add(field);
			}
			((ArrayList)adjustSettingList.m_aFields).Sort(myFieldComparer);

			// add plu overwrite to list
			if (((ArrayList)m_ScaleConfig.m_ScaleConfigSetup.m_aPluFields).Count > 0) AddPluFieldtoFieldList();
			// add KeyLock display item to list			
			if (((ArrayList)m_ScaleConfig.m_ScaleConfigSetup.m_aKeyLockDisplayFields).Count > 0) AddKeyLockdisplayFieldList();
			// add KeyLock func item to list
			if (((ArrayList)m_ScaleConfig.m_ScaleConfigSetup.m_aKeyLockFunctionFields).Count > 0) AddKeyLockFunctionFieldList();
			// add KeyLock stroke item to list
			if (((ArrayList)m_ScaleConfig.m_ScaleConfigSetup.m_aKeyLockStrokeFields).Count > 0) AddKeyLockStrokeFieldList();
			// add Data distribution data item to list				
			if (((ArrayList)m_ScaleConfig.m_ScaleConfigSetup.m_aDataDistributionDataFields).Count > 0) AddDataDisDataFieldList();
			// add Preset report cumulative				
			if (((ArrayList)m_ScaleConfig.m_ScaleConfigSetup.m_aPresetReportCumuFields).Count > 0) AddPresetReportCumuFieldList();
			// add Preset report daily				
			if (((ArrayList)m_ScaleConfig.m_ScaleConfigSetup.m_aPresetReportDailyFields).Count > 0) AddPresetReportDailyFieldList();
			// add Preset report weekly				
			if (((ArrayList)m_ScaleConfig.m_ScaleConfigSetup.m_aPresetReportWeeklyFields).Count > 0) AddPresetReportWeeklyFieldList();
			// add DataStorage total add item to list				
			if (((ArrayList)m_ScaleConfig.m_ScaleConfigSetup.m_aDataStorageTotalFields).Count > 0) AddDataStorageTotalFieldList();
			// add total print setting item to list				
			if (((ArrayList)m_ScaleConfig.m_ScaleConfigSetup.m_aDataTotalPrintSettingFields).Count > 0) AddTotalPrintSettingFieldList();
		}

		/// <summary>
		/// Turns each entry of m_aPluFields into a synthetic YES/NO field. The entry's m_nValue
		/// becomes both m_nId and m_nSeqNo, which is the character index inside the string value of
		/// config field m_nPluID that the field reads (OnGetValue uses m_nSeqNo) and writes
		/// (OnNumericValueChanged uses m_nId). Example: an entry with m_nValue 2 reads '1' from a
		/// stored value "0010" and so shows YES.
		/// </summary>
		private void AddPluFieldtoFieldList()
		{
			((ArrayList)pluOverwriteList.m_aFields).Clear();
			m_aOtherFieldIdList.Add(m_ScaleConfig.m_ScaleConfigSetup.m_nPluID);
			foreach (SlpFieldValue pluField in ((ArrayList)(m_ScaleConfig.m_ScaleConfigSetup.m_aPluFields)))
			{
				SlpField myTempField = new SlpField();
				myTempField.m_nId = pluField.m_nValue;
				myTempField.m_sName = pluField.m_sName;
				myTempField.m_nSeqNo = pluField.m_nValue;
				// Flag 6 routes this field to the per-character branch in the value handlers, and
				// it also keeps InitArrayList's flag switch from treating it as a setup or misc
				// field.
				myTempField.SetFlag(0, 6);
				myTempField.m_bIsDisplay = true;
				myTempField.m_nType = dbType.dbByte;
				// Every field in this category points at the same config field, so they all share
				// one stored string and differ only in which character they address.
				myTempField.m_nConfigFieldId = m_ScaleConfig.m_ScaleConfigSetup.m_nPluID;

				SlpFieldValue tempValueOff = new SlpFieldValue();
				// The two choices are 0 and 1 because the handlers convert a single '0' or '1'
				// character to and from these numbers; only the labels differ between categories.
				tempValueOff.m_nValue = 0;
				tempValueOff.m_sName = "NO";
				((ArrayList)myTempField.m_aValues).Add(tempValueOff);

				SlpFieldValue tempValueOn = new SlpFieldValue();
				tempValueOn.m_nValue = 1;
				tempValueOn.m_sName = "YES";
				((ArrayList)myTempField.m_aValues).Add(tempValueOn);
				// Size 1 matches the single character each synthetic field occupies in the packed
				// value.
				myTempField.m_nSize = 1;

				((ArrayList)pluOverwriteList.m_aFields).Add(myTempField);
			}
		}
		/// <summary>
		/// Same construction as the PLU fields, with flag 3 and OFF/ON labels, addressing
		/// characters of the config field m_nKeyLockDisplayID.
		/// </summary>
		private void AddKeyLockdisplayFieldList()
		{
			((ArrayList)keyLockDisplayList.m_aFields).Clear();
			m_aOtherFieldIdList.Add(m_ScaleConfig.m_ScaleConfigSetup.m_nKeyLockDisplayID);
			foreach (SlpFieldValue pluField in ((ArrayList)(m_ScaleConfig.m_ScaleConfigSetup.m_aKeyLockDisplayFields)))
			{
				SlpField myTempField = new SlpField();
				myTempField.m_nId = pluField.m_nValue;
				myTempField.m_sName = pluField.m_sName;
				myTempField.m_nSeqNo = pluField.m_nValue;
				myTempField.SetFlag(0, 3);
				myTempField.m_bIsDisplay = true;
				myTempField.m_nType = dbType.dbByte;
				myTempField.m_nConfigFieldId = m_ScaleConfig.m_ScaleConfigSetup.m_nKeyLockDisplayID;

				SlpFieldValue tempValueOff = new SlpFieldValue();
				tempValueOff.m_nValue = 0;
				tempValueOff.m_sName = "OFF";
				((ArrayList)myTempField.m_aValues).Add(tempValueOff);

				SlpFieldValue tempValueOn = new SlpFieldValue();
				tempValueOn.m_nValue = 1;
				tempValueOn.m_sName = "ON";
				((ArrayList)myTempField.m_aValues).Add(tempValueOn);
				myTempField.m_nSize = 1;

				((ArrayList)keyLockDisplayList.m_aFields).Add(myTempField);
			}
		}
		/// <summary>
		/// Same construction with flag 4 and OFF/ON labels, over the string value of
		/// m_nKeyLockFunctionID.
		/// </summary>
		private void AddKeyLockFunctionFieldList()
		{
			((ArrayList)keyLockFuncList.m_aFields).Clear();
			m_aOtherFieldIdList.Add(m_ScaleConfig.m_ScaleConfigSetup.m_nKeyLockFunctionID);
			foreach (SlpFieldValue pluField in ((ArrayList)(m_ScaleConfig.m_ScaleConfigSetup.m_aKeyLockFunctionFields)))
			{
				SlpField myTempField = new SlpField();
				myTempField.m_nId = pluField.m_nValue;
				myTempField.m_sName = pluField.m_sName;
				myTempField.m_nSeqNo = pluField.m_nValue;
				myTempField.SetFlag(0, 4);
				myTempField.m_bIsDisplay = true;
				myTempField.m_nType = dbType.dbByte;
				myTempField.m_nConfigFieldId = m_ScaleConfig.m_ScaleConfigSetup.m_nKeyLockFunctionID;

				SlpFieldValue tempValueOff = new SlpFieldValue();
				tempValueOff.m_nValue = 0;
				tempValueOff.m_sName = "OFF";
				((ArrayList)myTempField.m_aValues).Add(tempValueOff);

				SlpFieldValue tempValueOn = new SlpFieldValue();
				tempValueOn.m_nValue = 1;
				tempValueOn.m_sName = "ON";
				((ArrayList)myTempField.m_aValues).Add(tempValueOn);
				myTempField.m_nSize = 1;

				((ArrayList)keyLockFuncList.m_aFields).Add(myTempField);
			}
		}
		/// <summary>
		/// Same construction with flag 5 and OFF/ON labels, over the string value of
		/// m_nKeyLockStrokeID.
		/// </summary>
		private void AddKeyLockStrokeFieldList()
		{
			((ArrayList)keyLockStrokeList.m_aFields).Clear();
			m_aOtherFieldIdList.Add(m_ScaleConfig.m_ScaleConfigSetup.m_nKeyLockStrokeID);
			foreach (SlpFieldValue pluField in ((ArrayList)(m_ScaleConfig.m_ScaleConfigSetup.m_aKeyLockStrokeFields)))
			{
				SlpField myTempField = new SlpField();
				myTempField.m_nId = pluField.m_nValue;
				myTempField.m_sName = pluField.m_sName;
				myTempField.m_nSeqNo = pluField.m_nValue;
				myTempField.SetFlag(0, 5);
				myTempField.m_bIsDisplay = true;
				myTempField.m_nType = dbType.dbByte;
				myTempField.m_nConfigFieldId = m_ScaleConfig.m_ScaleConfigSetup.m_nKeyLockStrokeID;

				SlpFieldValue tempValueOff = new SlpFieldValue();
				tempValueOff.m_nValue = 0;
				tempValueOff.m_sName = "OFF";
				((ArrayList)myTempField.m_aValues).Add(tempValueOff);

				SlpFieldValue tempValueOn = new SlpFieldValue();
				tempValueOn.m_nValue = 1;
				tempValueOn.m_sName = "ON";
				((ArrayList)myTempField.m_aValues).Add(tempValueOn);
				myTempField.m_nSize = 1;

				((ArrayList)keyLockStrokeList.m_aFields).Add(myTempField);
			}
		}
		/// <summary>
		/// Same construction with flag 7 and NO/YES labels, over the string value of
		/// m_nDataDisDataID.
		/// </summary>
		private void AddDataDisDataFieldList()
		{
			((ArrayList)DataDisDataList.m_aFields).Clear();
			m_aOtherFieldIdList.Add(m_ScaleConfig.m_ScaleConfigSetup.m_nDataDisDataID);
			foreach (SlpFieldValue pluField in ((ArrayList)(m_ScaleConfig.m_ScaleConfigSetup.m_aDataDistributionDataFields)))
			{
				SlpField myTempField = new SlpField();
				myTempField.m_nId = pluField.m_nValue;
				myTempField.m_sName = pluField.m_sName;
				myTempField.m_nSeqNo = pluField.m_nValue;
				myTempField.SetFlag(0, 7);
				myTempField.m_bIsDisplay = true;
				myTempField.m_nType = dbType.dbByte;
				myTempField.m_nConfigFieldId = m_ScaleConfig.m_ScaleConfigSetup.m_nDataDisDataID;

				SlpFieldValue tempValueOff = new SlpFieldValue();
				tempValueOff.m_nValue = 0;
				tempValueOff.m_sName = "NO";
				((ArrayList)myTempField.m_aValues).Add(tempValueOff);

				SlpFieldValue tempValueOn = new SlpFieldValue();
				tempValueOn.m_nValue = 1;
				tempValueOn.m_sName = "YES";
				((ArrayList)myTempField.m_aValues).Add(tempValueOn);
				myTempField.m_nSize = 1;

				((ArrayList)DataDisDataList.m_aFields).Add(myTempField);
			}
		}
		/// <summary>
		/// Same construction with flag 9 and NO PRINT/PRINT labels, over the string value of
		/// m_nPresetReportCumuID.
		/// </summary>
		private void AddPresetReportCumuFieldList()
		{
			((ArrayList)presetReportCumuList.m_aFields).Clear();
			m_aOtherFieldIdList.Add(m_ScaleConfig.m_ScaleConfigSetup.m_nPresetReportCumuID);
			foreach (SlpFieldValue pluField in ((ArrayList)(m_ScaleConfig.m_ScaleConfigSetup.m_aPresetReportCumuFields)))
			{
				SlpField myTempField = new SlpField();
				myTempField.m_nId = pluField.m_nValue;
				myTempField.m_sName = pluField.m_sName;
				myTempField.m_nSeqNo = pluField.m_nValue;
				myTempField.SetFlag(0, 9);
				myTempField.m_bIsDisplay = true;
				myTempField.m_nType = dbType.dbByte;
				myTempField.m_nConfigFieldId = m_ScaleConfig.m_ScaleConfigSetup.m_nPresetReportCumuID;

				SlpFieldValue tempValueOff = new SlpFieldValue();
				tempValueOff.m_nValue = 0;
				tempValueOff.m_sName = "NO PRINT";
				((ArrayList)myTempField.m_aValues).Add(tempValueOff);

				SlpFieldValue tempValueOn = new SlpFieldValue();
				tempValueOn.m_nValue = 1;
				tempValueOn.m_sName = "PRINT";
				((ArrayList)myTempField.m_aValues).Add(tempValueOn);
				myTempField.m_nSize = 1;

				((ArrayList)presetReportCumuList.m_aFields).Add(myTempField);
			}
		}
		/// <summary>
		/// Same construction with flag 10 and NO PRINT/PRINT labels, over the string value of
		/// m_nPresetReportDailyID.
		/// </summary>
		private void AddPresetReportDailyFieldList()
		{
			((ArrayList)presetReportDailyList.m_aFields).Clear();
			m_aOtherFieldIdList.Add(m_ScaleConfig.m_ScaleConfigSetup.m_nPresetReportDailyID);
			foreach (SlpFieldValue pluField in ((ArrayList)(m_ScaleConfig.m_ScaleConfigSetup.m_aPresetReportDailyFields)))
			{
				SlpField myTempField = new SlpField();
				myTempField.m_nId = pluField.m_nValue;
				myTempField.m_sName = pluField.m_sName;
				myTempField.m_nSeqNo = pluField.m_nValue;
				myTempField.SetFlag(0, 10);
				myTempField.m_bIsDisplay = true;
				myTempField.m_nType = dbType.dbByte;
				myTempField.m_nConfigFieldId = m_ScaleConfig.m_ScaleConfigSetup.m_nPresetReportDailyID;

				SlpFieldValue tempValueOff = new SlpFieldValue();
				tempValueOff.m_nValue = 0;
				tempValueOff.m_sName = "NO PRINT";
				((ArrayList)myTempField.m_aValues).Add(tempValueOff);

				SlpFieldValue tempValueOn = new SlpFieldValue();
				tempValueOn.m_nValue = 1;
				tempValueOn.m_sName = "PRINT";
				((ArrayList)myTempField.m_aValues).Add(tempValueOn);
				myTempField.m_nSize = 1;

				((ArrayList)presetReportDailyList.m_aFields).Add(myTempField);
			}

		}
		/// <summary>
		/// Same construction with flag 11 and NO PRINT/PRINT labels, over the string value of
		/// m_nPresetReportWeeklyID.
		/// </summary>
		private void AddPresetReportWeeklyFieldList()
		{
			((ArrayList)presetReportWeeklyList.m_aFields).Clear();
			m_aOtherFieldIdList.Add(m_ScaleConfig.m_ScaleConfigSetup.m_nPresetReportWeeklyID);
			foreach (SlpFieldValue pluField in ((ArrayList)(m_ScaleConfig.m_ScaleConfigSetup.m_aPresetReportWeeklyFields)))
			{
				SlpField myTempField = new SlpField();
				myTempField.m_nId = pluField.m_nValue;
				myTempField.m_sName = pluField.m_sName;
				myTempField.m_nSeqNo = pluField.m_nValue;
				myTempField.SetFlag(0, 11);
				myTempField.m_bIsDisplay = true;
				myTempField.m_nType = dbType.dbByte;
				myTempField.m_nConfigFieldId = m_ScaleConfig.m_ScaleConfigSetup.m_nPresetReportWeeklyID;

				SlpFieldValue tempValueOff = new SlpFieldValue();
				tempValueOff.m_nValue = 0;
				tempValueOff.m_sName = "NO PRINT";
				((ArrayList)myTempField.m_aValues).Add(tempValueOff);

				SlpFieldValue tempValueOn = new SlpFieldValue();
				tempValueOn.m_nValue = 1;
				tempValueOn.m_sName = "PRINT";
				((ArrayList)myTempField.m_aValues).Add(tempValueOn);
				myTempField.m_nSize = 1;

				((ArrayList)presetReportWeeklyList.m_aFields).Add(myTempField);
			}
		}
		/// <summary>
		/// Same construction with flag 12 and NO PRINT/PRINT labels, over the string value of
		/// m_nDataStorageTotalID.
		/// </summary>
		private void AddDataStorageTotalFieldList()
		{
			((ArrayList)DataStorageTotalList.m_aFields).Clear();
			m_aOtherFieldIdList.Add(m_ScaleConfig.m_ScaleConfigSetup.m_nDataStorageTotalID);
			foreach (SlpFieldValue pluField in ((ArrayList)(m_ScaleConfig.m_ScaleConfigSetup.m_aDataStorageTotalFields)))
			{
				SlpField myTempField = new SlpField();
				myTempField.m_nId = pluField.m_nValue;
				myTempField.m_sName = pluField.m_sName;
				myTempField.m_nSeqNo = pluField.m_nValue;
				myTempField.SetFlag(0, 12);
				myTempField.m_bIsDisplay = true;
				myTempField.m_nType = dbType.dbByte;
				myTempField.m_nConfigFieldId = m_ScaleConfig.m_ScaleConfigSetup.m_nDataStorageTotalID;

				SlpFieldValue tempValueOff = new SlpFieldValue();
				tempValueOff.m_nValue = 0;
				tempValueOff.m_sName = "NO PRINT";
				((ArrayList)myTempField.m_aValues).Add(tempValueOff);

				SlpFieldValue tempValueOn = new SlpFieldValue();
				tempValueOn.m_nValue = 1;
				tempValueOn.m_sName = "PRINT";
				((ArrayList)myTempField.m_aValues).Add(tempValueOn);
				myTempField.m_nSize = 1;

				((ArrayList)DataStorageTotalList.m_aFields).Add(myTempField);
			}
		}
		/// <summary>
		/// Same construction with flag 13 and NO PRINT/PRINT labels, over the string value of
		/// m_nTotalPrintSettingID.
		/// </summary>
		private void AddTotalPrintSettingFieldList()
		{
			((ArrayList)TotalPrintSettingList.m_aFields).Clear();
			m_aOtherFieldIdList.Add(m_ScaleConfig.m_ScaleConfigSetup.m_nTotalPrintSettingID);
			foreach (SlpFieldValue pluField in ((ArrayList)(m_ScaleConfig.m_ScaleConfigSetup.m_aDataTotalPrintSettingFields)))
			{
				SlpField myTempField = new SlpField();
				myTempField.m_nId = pluField.m_nValue;
				myTempField.m_sName = pluField.m_sName;
				myTempField.m_nSeqNo = pluField.m_nValue;
				myTempField.SetFlag(0, 13);
				myTempField.m_bIsDisplay = true;
				myTempField.m_nType = dbType.dbByte;
				myTempField.m_nConfigFieldId = m_ScaleConfig.m_ScaleConfigSetup.m_nTotalPrintSettingID;

				SlpFieldValue tempValueOff = new SlpFieldValue();
				tempValueOff.m_nValue = 0;
				tempValueOff.m_sName = "NO PRINT";
				((ArrayList)myTempField.m_aValues).Add(tempValueOff);

				SlpFieldValue tempValueOn = new SlpFieldValue();
				tempValueOn.m_nValue = 1;
				tempValueOn.m_sName = "PRINT";
				((ArrayList)myTempField.m_aValues).Add(tempValueOn);
				myTempField.m_nSize = 1;

				((ArrayList)TotalPrintSettingList.m_aFields).Add(myTempField);
			}
		}

		/// <summary>
		/// Puts one edit panel for fieldList on a new page of tabMain, wires its value callbacks to
		/// this dialog and registers it for reset.
		/// </summary>
		private void AddTabPage(TabPage tabPage, FieldEditNet4PanelCustom fieldEditPanel, SlpFieldList fieldList, int m_nNumColumn)
		{
			try
			{
				// The page is added to tabMain first and the panel is then sized from the page's
				// width and height, less 10 pixels in each direction.
				tabMain.TabPages.Add(tabPage);
				fieldEditPanel.Size = new System.Drawing.Size(tabPage.Width - 10, tabPage.Height - 10);
				fieldEditPanel.m_FieldList = fieldList;
				tabPage.Controls.Add(fieldEditPanel);

				fieldEditPanel.IsUserDefCtrlBackColor = true;
				fieldEditPanel.ControlBackColor = KnownColor.Control;
				fieldEditPanel.NumColumns = m_nNumColumn;

				// The value callbacks are attached before InitFields runs, so the panel can
				// already read values from m_ScaleConfig while it builds its editors.
				fieldEditPanel.OnGetValue += new FieldEditNet4PanelCustom.OnGetValueDelegate(fieldEditPanel_OnGetValue);
				fieldEditPanel.OnNumericValueChanged += new FieldEditNet4PanelCustom.OnNumericValueChangedDelegate(fieldEditPanel_OnNumericValueChanged);
				fieldEditPanel.OnTextValueChanged += new FieldEditNet4PanelCustom.OnTextValueChangedDelegate(fieldEditPanel_OnTextValueChanged);

				// Registering the panel lets DoResetValues refresh it after the backup is
				// restored.
				m_aPanelList.Add(fieldEditPanel);
				// finally, initialize the field panel
				fieldEditPanel.InitFields();

			}
			catch (Exception ex)
			{
				// Any failure is reported with the tab's text in front of the exception message;
				// the page may already have been added to tabMain by then.
				MessageBox.Show(tabPage.Text + ex.Message.ToString(), SlpApp.theApp.sSoftName);
			}
		}
		/// <summary>
		/// Supplies the current value of a field to an edit panel. The field is matched by its
		/// m_nConfigFieldId against m_aFieldListAdjust first and then m_aFieldList, comparing both
		/// as strings, and the value at the same index of the first value list is used. A match in
		/// the main list wins over an adjust match.
		/// </summary>
		private object fieldEditPanel_OnGetValue(SlpField field)
		{ 
			object tempValue = null;
			int t_flag = field.GetFlag(0);

			for (int i = 0; i < m_ScaleConfig.m_aFieldListAdjust.Count; i++)
			{
				if (field.m_nConfigFieldId.ToString() == m_ScaleConfig.m_aFieldListAdjust[i].ToString())
				{
					// Byte, integer and short integer values are returned as Int32; other types
					// are passed back as stored.
					if (field.m_nType == dbType.dbByte || field.m_nType == dbType.dbInteger || field.m_nType == dbType.dbShortInt)
					{
						tempValue = Convert.ToInt32(((ArrayList)m_ScaleConfig.m_aValueListAdjust[0])[i]);
						break;
					}
					else
					{
						tempValue = ((ArrayList)m_ScaleConfig.m_aValueListAdjust[0])[i];
					}

					break;
				}
			}

			for (int i = 0; i < m_ScaleConfig.m_aFieldList.Count; i++)
			{
				if (field.m_nConfigFieldId.ToString() == m_ScaleConfig.m_aFieldList[i].ToString())
				{
					// Flags 1 and 2 are real fields and return the whole stored value. The
					// synthetic flags return the single character at m_nSeqNo converted to a
					// number, so m_nSeqNo must be smaller than the length of the stored string.
					switch (t_flag)
					{
						case 1:
						case 2:
							if (field.m_nType == dbType.dbByte || field.m_nType == dbType.dbInteger || field.m_nType == dbType.dbShortInt)
							{
								tempValue = Convert.ToInt32(((ArrayList)m_ScaleConfig.m_aValueList[0])[i]);
							}
							else
							{
								tempValue = ((ArrayList)m_ScaleConfig.m_aValueList[0])[i];
							}

							return tempValue;
						case 3:
							// Example: stored value "10110" and m_nSeqNo 2 give the character '1',
							// which converts to 1 and selects the second choice.
							return Convert.ToInt32(((ArrayList)m_ScaleConfig.m_aValueList[0])[i].ToString()[field.m_nSeqNo].ToString());
						case 4:
							return Convert.ToInt32(((ArrayList)m_ScaleConfig.m_aValueList[0])[i].ToString()[field.m_nSeqNo].ToString());
						case 5:
							return Convert.ToInt32(((ArrayList)m_ScaleConfig.m_aValueList[0])[i].ToString()[field.m_nSeqNo].ToString());
						case 6:
							return Convert.ToInt32(((ArrayList)m_ScaleConfig.m_aValueList[0])[i].ToString()[field.m_nSeqNo].ToString());
						case 7:
							return Convert.ToInt32(((ArrayList)m_ScaleConfig.m_aValueList[0])[i].ToString()[field.m_nSeqNo].ToString());
						case 9:
							return Convert.ToInt32(((ArrayList)m_ScaleConfig.m_aValueList[0])[i].ToString()[field.m_nSeqNo].ToString());
						case 10:
							return Convert.ToInt32(((ArrayList)m_ScaleConfig.m_aValueList[0])[i].ToString()[field.m_nSeqNo].ToString());
						case 11:
							return Convert.ToInt32(((ArrayList)m_ScaleConfig.m_aValueList[0])[i].ToString()[field.m_nSeqNo].ToString());
						case 12:
							return Convert.ToInt32(((ArrayList)m_ScaleConfig.m_aValueList[0])[i].ToString()[field.m_nSeqNo].ToString());
						case 13:
							return Convert.ToInt32(((ArrayList)m_ScaleConfig.m_aValueList[0])[i].ToString()[field.m_nSeqNo].ToString());
						// A matched field with any other flag, such as 8, reads as 0.
						default:
							return 0;
					}
				}
			}

			// Reached only when the id is not in the main list: the adjust value if one matched,
			// otherwise null.
			return tempValue;
		}
		private void fieldEditPanel_OnDateTimeValueChanged(SlpField field, ref System.DateTime dateValue)
		{
		}
		/// <summary>
		/// Stores a numeric edit back into m_ScaleConfig and always accepts it by returning true.
		/// </summary>
		private bool fieldEditPanel_OnNumericValueChanged(SlpField field, ref int nValue)
		{
			int t_flag = field.GetFlag(0);
			switch (t_flag)
			{
				case 1:
				case 2:
					// Real fields (flags 1 and 2) are written to the first matching entry in the
					// adjust list and to the first matching entry in the main list, mirroring the
					// two lists OnGetValue reads.
					for (int i = 0; i < m_ScaleConfig.m_aFieldListAdjust.Count; i++)
					{
						if (field.m_nConfigFieldId.ToString() == m_ScaleConfig.m_aFieldListAdjust[i].ToString())
						{
							((ArrayList)m_ScaleConfig.m_aValueListAdjust[0])[i] = nValue;
							break;
						}
					}

					for (int i = 0; i < m_ScaleConfig.m_aFieldList.Count; i++)
					{
						if (field.m_nConfigFieldId.ToString() == m_ScaleConfig.m_aFieldList[i].ToString())
						{
							((ArrayList)m_ScaleConfig.m_aValueList[0])[i] = nValue;
							break;
						}
					}
					break;
				default:
					// Synthetic fields rewrite one character of the shared string value in the
					// main list only. Example: value "0000", m_nId 1 and nValue 1 become "0100".
					for (int i = 0; i < m_ScaleConfig.m_aFieldList.Count; i++)
					{
						if (field.m_nConfigFieldId.ToString() == m_ScaleConfig.m_aFieldList[i].ToString())
						{
							ArrayList tmparraylist = (ArrayList)m_ScaleConfig.m_aValueList[0];
							string tmpString = tmparraylist[i].ToString();
							char[] tmpArray = tmpString.ToCharArray();
							char[] tmpchar = nValue.ToString().ToCharArray();
							// Only the first character of nValue's text is taken, which covers the
							// 0 and 1 choices; m_nId must lie inside the existing string, because
							// the array is not extended.
							tmpArray[field.m_nId] = tmpchar[0];
							tmpString = new string(tmpArray);
							tmparraylist[i] = tmpString;
							break;
						}
					}
					break;
			}

			return true;
		}
		/// <summary>
		/// Stores a text edit as a string in the first matching entry of both the adjust and the
		/// main list, whatever the field's flag is.
		/// </summary>
		private void fieldEditPanel_OnTextValueChanged(SlpField field, ref string sValue)
		{
			int t_flag = field.GetFlag(0);
			for (int i = 0; i < m_ScaleConfig.m_aFieldListAdjust.Count; i++)
			{
				if (field.m_nConfigFieldId.ToString() == m_ScaleConfig.m_aFieldListAdjust[i].ToString())
				{
					((ArrayList)m_ScaleConfig.m_aValueListAdjust[0])[i] = sValue;
					break;
				}
			}

			for (int i = 0; i < m_ScaleConfig.m_aFieldList.Count; i++)
			{
				if (field.m_nConfigFieldId.ToString() == m_ScaleConfig.m_aFieldList[i].ToString())
				{
					((ArrayList)m_ScaleConfig.m_aValueList[0])[i] = sValue;
					break;
				}
			}
		}

		/// <summary>
		/// Builds the pages in this order, which is also the tab order. Each builder returns
		/// without a page when its list is empty, and the machine page gets a new tab because no
		/// page is passed in.
		/// </summary>
		private void InitForm()
		{
			InitSetupPage();
			InitMiscPage();
			InitPluPage();
			InitKeyLockDisplay();
			InitKeyLockFunc();
			InitKeyLockStroke();
			InitDataDisData();
			InitPresetReportDaily();
			InitPresetReportWeekly();
			InitPresetReportCumu();
			InitDataDisMachine(null);
			InitAdjustPage();
			InitDataTotalAdd();
			InitTotalPrintSetting();
		}
		/// <summary>
		/// Splits setupsettinglist into pages of 36 fields. tempFieldList collects one page's worth
		/// of fields and is handed to AddTabPage when the 36th field arrives or the list ends. Page
		/// Tags start at 0, which is the range ExportSetup reads.
		/// </summary>
		private void InitSetupPage()
		{
			if (((ArrayList)setupsettinglist.m_aFields).Count == 0)
				return;
			//setup
			string tabTitle = ResourceManage.GetString("Setup Settings");
			m_nPageCount = 0;
			int nPageNo = 1;
			SlpFieldList tempFieldList = new SlpFieldList();
			// Page titles get a " #n" suffix only when the fields need more than one page; exactly
			// 36 fields give a single untitled page.
			bool blongList = ((ArrayList)setupsettinglist.m_aFields).Count > 36 ? true : false;
			for (int i = 0; i < ((ArrayList)setupsettinglist.m_aFields).Count; i++)
			{
				// Trace: with nPageNo 1, indexes 0 to 34 are collected and index 35 completes page
				// #1 with 36 fields. Index 36 falls into the last branch, which starts page #2;
				// page #2 closes at index 71. For 80 fields the loop then leaves 72 to 79 for the
				// tail page #3.
				if (i < 36 * nPageNo - 1)
					((ArrayList)tempFieldList.m_aFields).Add(((ArrayList)setupsettinglist.m_aFields)[i]);
				else if (i == 36 * nPageNo - 1)
				{
					((ArrayList)tempFieldList.m_aFields).Add(((ArrayList)setupsettinglist.m_aFields)[i]);
					TabPage page;
					if(blongList)
						page = new TabPage(tabTitle + " #" + nPageNo.ToString());
					else
						page = new TabPage(tabTitle);
					page.Tag = m_nPageCount;
					m_nPageCount++;

					FieldEditNet4PanelCustom fieldEditPanel = new FieldEditNet4PanelCustom();
					AddTabPage(page, fieldEditPanel, tempFieldList, 2);
					((ArrayList)tempFieldList.m_aFields).Clear();
				}
				else
				{
					((ArrayList)tempFieldList.m_aFields).Clear();
					((ArrayList)tempFieldList.m_aFields).Add(((ArrayList)setupsettinglist.m_aFields)[i]);
					// The first index past a full page (36 times nPageNo) starts the next page
					// with this field and advances the page number used for the next boundary.
					nPageNo++;
				}
			}

			// Whatever is left after the last full page becomes a final, shorter page. If the
			// count is an exact multiple of 36, nothing remains and no extra page is made.
			if (((ArrayList)tempFieldList.m_aFields).Count > 0)
			{
				TabPage page;
				if (blongList)
					page = new TabPage(tabTitle + " #" + nPageNo.ToString());
				else
					page = new TabPage(tabTitle);
				page.Tag = m_nPageCount;
				m_nPageCount++;

				FieldEditNet4PanelCustom fieldEditPanel = new FieldEditNet4PanelCustom();
				AddTabPage(page, fieldEditPanel, tempFieldList, 2);
			}
		}
		/// <summary>
		/// Same 36-field paging for the misc fields, with Tags counting from 10 for ExportMisc.
		/// </summary>
		private void InitMiscPage()
		{
			//misc setting
			if (((ArrayList)miscSettingList.m_aFields).Count == 0)
				return;
			string tabTitle = ResourceManage.GetString("Misc Settings");
			m_nPageCount = 10;
			int nPageNo = 1;
			SlpFieldList tempFieldList = new SlpFieldList();
			bool blongList = ((ArrayList)miscSettingList.m_aFields).Count > 36 ? true : false;
			for (int i = 0; i < ((ArrayList)miscSettingList.m_aFields).Count; i++)
			{
				if (i < 36 * nPageNo - 1)
					((ArrayList)tempFieldList.m_aFields).Add(((ArrayList)miscSettingList.m_aFields)[i]);
				else if (i == 36 * nPageNo - 1)
				{
					((ArrayList)tempFieldList.m_aFields).Add(((ArrayList)miscSettingList.m_aFields)[i]);
					TabPage page;
					if (blongList)
						page = new TabPage(tabTitle + " #" + nPageNo.ToString());
					else
						page = new TabPage(tabTitle);
					page.Tag = m_nPageCount;
					m_nPageCount++;

					FieldEditNet4PanelCustom fieldEditPanel = new FieldEditNet4PanelCustom();
					AddTabPage(page, fieldEditPanel, tempFieldList, 2);
					((ArrayList)tempFieldList.m_aFields).Clear();
				}
				else
				{
					((ArrayList)tempFieldList.m_aFields).Clear();
					((ArrayList)tempFieldList.m_aFields).Add(((ArrayList)miscSettingList.m_aFields)[i]);
					nPageNo++;
				}
			}

			if (((ArrayList)tempFieldList.m_aFields).Count > 0)
			{
				TabPage page;
				if (blongList)
					page = new TabPage(tabTitle + " #" + nPageNo.ToString());
				else
					page = new TabPage(tabTitle);
				page.Tag = m_nPageCount;
				m_nPageCount++;

				FieldEditNet4PanelCustom fieldEditPanel = new FieldEditNet4PanelCustom();
				AddTabPage(page, fieldEditPanel, tempFieldList, 2);
			}
		}
		/// <summary>
		/// Same paging for the PLU overwrite fields, Tags from 20.
		/// </summary>
		private void InitPluPage()
		{
			// plu overwrite
			if (((ArrayList)pluOverwriteList.m_aFields).Count == 0)
				return;
			string tabTitle = ResourceManage.GetString("PLU Overwrite");
			m_nPageCount = 20;
			int nPageNo = 1;
			SlpFieldList tempFieldList = new SlpFieldList();
			bool blongList = ((ArrayList)pluOverwriteList.m_aFields).Count > 36 ? true : false;
			for (int i = 0; i < ((ArrayList)pluOverwriteList.m_aFields).Count; i++)
			{
				if (i < 36 * nPageNo - 1)
					((ArrayList)tempFieldList.m_aFields).Add(((ArrayList)pluOverwriteList.m_aFields)[i]);
				else if (i == 36 * nPageNo - 1)
				{
					((ArrayList)tempFieldList.m_aFields).Add(((ArrayList)pluOverwriteList.m_aFields)[i]);
					TabPage page;
					if (blongList)
						page = new TabPage(tabTitle + " #" + nPageNo.ToString());
					else
						page = new TabPage(tabTitle);
					page.Tag = m_nPageCount;
					m_nPageCount++;

					FieldEditNet4PanelCustom fieldEditPanel = new FieldEditNet4PanelCustom();
					AddTabPage(page, fieldEditPanel, tempFieldList, 2);
					((ArrayList)tempFieldList.m_aFields).Clear();
				}
				else
				{
					((ArrayList)tempFieldList.m_aFields).Clear();
					((ArrayList)tempFieldList.m_aFields).Add(((ArrayList)pluOverwriteList.m_aFields)[i]);
					nPageNo++;
				}
			}

			if (((ArrayList)tempFieldList.m_aFields).Count > 0)
			{
				TabPage page;
				if (blongList)
					page = new TabPage(tabTitle + " #" + nPageNo.ToString());
				else
					page = new TabPage(tabTitle);
				page.Tag = m_nPageCount;
				m_nPageCount++;

				FieldEditNet4PanelCustom fieldEditPanel = new FieldEditNet4PanelCustom();
				AddTabPage(page, fieldEditPanel, tempFieldList, 2);
			}
		}
		/// <summary>
		/// Same paging for key lock display fields, Tags from 30.
		/// </summary>
		private void InitKeyLockDisplay()
		{
			// key locck display
			if (((ArrayList)keyLockDisplayList.m_aFields).Count == 0)
				return;
			string tabTitle = ResourceManage.GetString("Key Lock:Display Key");
			int nPageNo = 1;
			m_nPageCount = 30;
			SlpFieldList tempFieldList = new SlpFieldList();
			bool blongList = ((ArrayList)keyLockDisplayList.m_aFields).Count > 36 ? true : false;
			for (int i = 0; i < ((ArrayList)keyLockDisplayList.m_aFields).Count; i++)
			{
				if (i < 36 * nPageNo - 1)
					((ArrayList)tempFieldList.m_aFields).Add(((ArrayList)keyLockDisplayList.m_aFields)[i]);
				else if (i == 36 * nPageNo - 1)
				{
					((ArrayList)tempFieldList.m_aFields).Add(((ArrayList)keyLockDisplayList.m_aFields)[i]);
					TabPage page;
					if (blongList)
						page = new TabPage(tabTitle + " #" + nPageNo.ToString());
					else
						page = new TabPage(tabTitle);
					page.Tag = m_nPageCount;
					m_nPageCount++;

					FieldEditNet4PanelCustom fieldEditPanel = new FieldEditNet4PanelCustom();
					AddTabPage(page, fieldEditPanel, tempFieldList, 2);
					((ArrayList)tempFieldList.m_aFields).Clear();
				}
				else
				{
					((ArrayList)tempFieldList.m_aFields).Clear();
					((ArrayList)tempFieldList.m_aFields).Add(((ArrayList)keyLockDisplayList.m_aFields)[i]);
					nPageNo++;
				}
			}

			if (((ArrayList)tempFieldList.m_aFields).Count > 0)
			{
				TabPage page;
				if (blongList)
					page = new TabPage(tabTitle + " #" + nPageNo.ToString());
				else
					page = new TabPage(tabTitle);
				page.Tag = m_nPageCount;
				m_nPageCount++;

				FieldEditNet4PanelCustom fieldEditPanel = new FieldEditNet4PanelCustom();
				AddTabPage(page, fieldEditPanel, tempFieldList, 2);
			}
		}
		/// <summary>
		/// Same paging for key lock function fields, Tags from 40.
		/// </summary>
		private void InitKeyLockFunc()
		{
			// key locck Function
			if (((ArrayList)keyLockFuncList.m_aFields).Count == 0)
				return;
			string tabTitle = ResourceManage.GetString("Key Lock:Function Key");
			int nPageNo = 1;
			m_nPageCount = 40;
			SlpFieldList tempFieldList = new SlpFieldList();
			bool blongList = ((ArrayList)keyLockFuncList.m_aFields).Count > 36 ? true : false;
			for (int i = 0; i < ((ArrayList)keyLockFuncList.m_aFields).Count; i++)
			{
				if (i < 36 * nPageNo - 1)
					((ArrayList)tempFieldList.m_aFields).Add(((ArrayList)keyLockFuncList.m_aFields)[i]);
				else if (i == 36 * nPageNo - 1)
				{
					((ArrayList)tempFieldList.m_aFields).Add(((ArrayList)keyLockFuncList.m_aFields)[i]);
					TabPage page;
					if (blongList)
						page = new TabPage(tabTitle + " #" + nPageNo.ToString());
					else
						page = new TabPage(tabTitle);
					page.Tag = m_nPageCount;
					m_nPageCount++;

					FieldEditNet4PanelCustom fieldEditPanel = new FieldEditNet4PanelCustom();
					AddTabPage(page, fieldEditPanel, tempFieldList, 2);
					((ArrayList)tempFieldList.m_aFields).Clear();
				}
				else
				{
					((ArrayList)tempFieldList.m_aFields).Clear();
					((ArrayList)tempFieldList.m_aFields).Add(((ArrayList)keyLockFuncList.m_aFields)[i]);
					nPageNo++;
				}
			}

			if (((ArrayList)tempFieldList.m_aFields).Count > 0)
			{
				TabPage page;
				if (blongList)
					page = new TabPage(tabTitle + " #" + nPageNo.ToString());
				else
					page = new TabPage(tabTitle);
				page.Tag = m_nPageCount;
				m_nPageCount++;

				FieldEditNet4PanelCustom fieldEditPanel = new FieldEditNet4PanelCustom();
				AddTabPage(page, fieldEditPanel, tempFieldList, 2);
			}
		}
		/// <summary>
		/// Same paging for key lock stroke fields, Tags from 50.
		/// </summary>
		private void InitKeyLockStroke()
		{
			// key locck Stroke
			if (((ArrayList)keyLockStrokeList.m_aFields).Count == 0)
				return;
			string tabTitle = ResourceManage.GetString("Key Lock:Stroke Key");
			int nPageNo = 1;
			m_nPageCount = 50;
			SlpFieldList tempFieldList = new SlpFieldList();
			bool blongList = ((ArrayList)keyLockStrokeList.m_aFields).Count > 36 ? true : false;
			for (int i = 0; i < ((ArrayList)keyLockStrokeList.m_aFields).Count; i++)
			{
				if (i < 36 * nPageNo - 1)
					((ArrayList)tempFieldList.m_aFields).Add(((ArrayList)keyLockStrokeList.m_aFields)[i]);
				else if (i == 36 * nPageNo - 1)
				{
					((ArrayList)tempFieldList.m_aFields).Add(((ArrayList)keyLockStrokeList.m_aFields)[i]);
					TabPage page;
					if (blongList)
						page = new TabPage(tabTitle + " #" + nPageNo.ToString());
					else
						page = new TabPage(tabTitle);
					page.Tag = m_nPageCount;
					m_nPageCount++;

					FieldEditNet4PanelCustom fieldEditPanel = new FieldEditNet4PanelCustom();
					AddTabPage(page, fieldEditPanel, tempFieldList, 2);
					((ArrayList)tempFieldList.m_aFields).Clear();
				}
				else
				{
					((ArrayList)tempFieldList.m_aFields).Clear();
					((ArrayList)tempFieldList.m_aFields).Add(((ArrayList)keyLockStrokeList.m_aFields)[i]);
					nPageNo++;
				}
			}

			if (((ArrayList)tempFieldList.m_aFields).Count > 0)
			{
				TabPage page;
				if (blongList)
					page = new TabPage(tabTitle + " #" + nPageNo.ToString());
				else
					page = new TabPage(tabTitle);
				page.Tag = m_nPageCount;
				m_nPageCount++;

				FieldEditNet4PanelCustom fieldEditPanel = new FieldEditNet4PanelCustom();
				AddTabPage(page, fieldEditPanel, tempFieldList, 2);
			}
		}
		/// <summary>
		/// Same paging for data-distribution data fields, Tags from 60.
		/// </summary>
		private void InitDataDisData()
		{
			// data distribution
			if (((ArrayList)DataDisDataList.m_aFields).Count == 0)
				return;
			string tabTitle = ResourceManage.GetString("Data Distribution:Data");
			int nPageNo = 1;
			m_nPageCount = 60;
			SlpFieldList tempFieldList = new SlpFieldList();
			bool blongList = ((ArrayList)DataDisDataList.m_aFields).Count > 36 ? true : false;
			for (int i = 0; i < ((ArrayList)DataDisDataList.m_aFields).Count; i++)
			{
				if (i < 36 * nPageNo - 1)
					((ArrayList)tempFieldList.m_aFields).Add(((ArrayList)DataDisDataList.m_aFields)[i]);
				else if (i == 36 * nPageNo - 1)
				{
					((ArrayList)tempFieldList.m_aFields).Add(((ArrayList)DataDisDataList.m_aFields)[i]);
					TabPage page;
					if (blongList)
						page = new TabPage(tabTitle + " #" + nPageNo.ToString());
					else
						page = new TabPage(tabTitle);
					page.Tag = m_nPageCount;
					m_nPageCount++;

					FieldEditNet4PanelCustom fieldEditPanel = new FieldEditNet4PanelCustom();
					AddTabPage(page, fieldEditPanel, tempFieldList, 2);
					((ArrayList)tempFieldList.m_aFields).Clear();
				}
				else
				{
					((ArrayList)tempFieldList.m_aFields).Clear();
					((ArrayList)tempFieldList.m_aFields).Add(((ArrayList)DataDisDataList.m_aFields)[i]);
					nPageNo++;
				}
			}

			if (((ArrayList)tempFieldList.m_aFields).Count > 0)
			{
				TabPage page;
				if (blongList)
					page = new TabPage(tabTitle + " #" + nPageNo.ToString());
				else
					page = new TabPage(tabTitle);
				page.Tag = m_nPageCount;
				m_nPageCount++;

				FieldEditNet4PanelCustom fieldEditPanel = new FieldEditNet4PanelCustom();
				AddTabPage(page, fieldEditPanel, tempFieldList, 2);
			}
		}
		/// <summary>
		/// Same paging for cumulative preset report fields, Tags from 70.
		/// </summary>
		private void InitPresetReportCumu()
		{
			// preset report cumulative
			if (((ArrayList)presetReportCumuList.m_aFields).Count == 0)
				return;
			string tabTitle = ResourceManage.GetString("Preset Report:Cumulative");
			int nPageNo = 1;
			m_nPageCount = 70;
			SlpFieldList tempFieldList = new SlpFieldList();
			bool blongList = ((ArrayList)presetReportCumuList.m_aFields).Count > 36 ? true : false;
			for (int i = 0; i < ((ArrayList)presetReportCumuList.m_aFields).Count; i++)
			{
				if (i < 36 * nPageNo - 1)
					((ArrayList)tempFieldList.m_aFields).Add(((ArrayList)presetReportCumuList.m_aFields)[i]);
				else if (i == 36 * nPageNo - 1)
				{
					((ArrayList)tempFieldList.m_aFields).Add(((ArrayList)presetReportCumuList.m_aFields)[i]);
					TabPage page;
					if (blongList)
						page = new TabPage(tabTitle + " #" + nPageNo.ToString());
					else
						page = new TabPage(tabTitle);
					page.Tag = m_nPageCount;
					m_nPageCount++;

					FieldEditNet4PanelCustom fieldEditPanel = new FieldEditNet4PanelCustom();
					AddTabPage(page, fieldEditPanel, tempFieldList, 2);
					((ArrayList)tempFieldList.m_aFields).Clear();
				}
				else
				{
					((ArrayList)tempFieldList.m_aFields).Clear();
					((ArrayList)tempFieldList.m_aFields).Add(((ArrayList)presetReportCumuList.m_aFields)[i]);
					nPageNo++;
				}
			}

			if (((ArrayList)tempFieldList.m_aFields).Count > 0)
			{
				TabPage page;
				if (blongList)
					page = new TabPage(tabTitle + " #" + nPageNo.ToString());
				else
					page = new TabPage(tabTitle);
				page.Tag = m_nPageCount;
				m_nPageCount++;

				FieldEditNet4PanelCustom fieldEditPanel = new FieldEditNet4PanelCustom();
				AddTabPage(page, fieldEditPanel, tempFieldList, 2);
				
			}
		}
		/// <summary>
		/// Same paging for daily preset report fields, Tags from 80.
		/// </summary>
		private void InitPresetReportDaily()
		{
			// preset report daily
			if (((ArrayList)presetReportDailyList.m_aFields).Count == 0)
				return;
			string tabTitle = ResourceManage.GetString("Preset Report:Daily");
			int nPageNo = 1;
			m_nPageCount = 80;
			SlpFieldList tempFieldList = new SlpFieldList();
			bool blongList = ((ArrayList)presetReportDailyList.m_aFields).Count > 36 ? true : false;
			for (int i = 0; i < ((ArrayList)presetReportDailyList.m_aFields).Count; i++)
			{
				if (i < 36 * nPageNo - 1)
					((ArrayList)tempFieldList.m_aFields).Add(((ArrayList)presetReportDailyList.m_aFields)[i]);
				else if (i == 36 * nPageNo - 1)
				{
					((ArrayList)tempFieldList.m_aFields).Add(((ArrayList)presetReportDailyList.m_aFields)[i]);
					TabPage page;
					if (blongList)
						page = new TabPage(tabTitle + " #" + nPageNo.ToString());
					else
						page = new TabPage(tabTitle);
					page.Tag = m_nPageCount;
					m_nPageCount++;

					FieldEditNet4PanelCustom fieldEditPanel = new FieldEditNet4PanelCustom();
					AddTabPage(page, fieldEditPanel, tempFieldList, 2);
					((ArrayList)tempFieldList.m_aFields).Clear();
				}
				else
				{
					((ArrayList)tempFieldList.m_aFields).Clear();
					((ArrayList)tempFieldList.m_aFields).Add(((ArrayList)presetReportDailyList.m_aFields)[i]);
					nPageNo++;
				}
			}

			if (((ArrayList)tempFieldList.m_aFields).Count > 0)
			{
				TabPage page;
				if (blongList)
					page = new TabPage(tabTitle + " #" + nPageNo.ToString());
				else
					page = new TabPage(tabTitle);
				page.Tag = m_nPageCount;
				m_nPageCount++;

				FieldEditNet4PanelCustom fieldEditPanel = new FieldEditNet4PanelCustom();
				AddTabPage(page, fieldEditPanel, tempFieldList, 2);
			}
		}
		/// <summary>
		/// Same paging for weekly preset report fields, Tags from 90.
		/// </summary>
		private void InitPresetReportWeekly()
		{
			// preset report weekly
			if (((ArrayList)presetReportWeeklyList.m_aFields).Count == 0)
				return;
			string tabTitle = ResourceManage.GetString("Preset Report:Weekly");
			int nPageNo = 1;
			m_nPageCount = 90;
			SlpFieldList tempFieldList = new SlpFieldList();
			bool blongList = ((ArrayList)presetReportWeeklyList.m_aFields).Count > 36 ? true : false;
			for (int i = 0; i < ((ArrayList)presetReportWeeklyList.m_aFields).Count; i++)
			{
				if (i < 36 * nPageNo - 1)
					((ArrayList)tempFieldList.m_aFields).Add(((ArrayList)presetReportWeeklyList.m_aFields)[i]);
				else if (i == 36 * nPageNo - 1)
				{
					((ArrayList)tempFieldList.m_aFields).Add(((ArrayList)presetReportWeeklyList.m_aFields)[i]);
					TabPage page;
					if (blongList)
						page = new TabPage(tabTitle + " #" + nPageNo.ToString());
					else
						page = new TabPage(tabTitle);
					page.Tag = m_nPageCount;
					m_nPageCount++;

					FieldEditNet4PanelCustom fieldEditPanel = new FieldEditNet4PanelCustom();
					AddTabPage(page, fieldEditPanel, tempFieldList, 2);
					((ArrayList)tempFieldList.m_aFields).Clear();
				}
				else
				{
					((ArrayList)tempFieldList.m_aFields).Clear();
					((ArrayList)tempFieldList.m_aFields).Add(((ArrayList)presetReportWeeklyList.m_aFields)[i]);
					nPageNo++;
				}
			}

			if (((ArrayList)tempFieldList.m_aFields).Count > 0)
			{
				TabPage page;
				if (blongList)
					page = new TabPage(tabTitle + " #" + nPageNo.ToString());
				else
					page = new TabPage(tabTitle);
				page.Tag = m_nPageCount;
				m_nPageCount++;

				FieldEditNet4PanelCustom fieldEditPanel = new FieldEditNet4PanelCustom();
				AddTabPage(page, fieldEditPanel, tempFieldList, 2);
			}
		}
		/// <summary>
		/// Same paging for adjust fields, Tags from 120 for ExportAdjust.
		/// </summary>
		private void InitAdjustPage()
		{
			// adjust
			if (((ArrayList)adjustSettingList.m_aFields).Count == 0)
				return;
			string tabTitle = ResourceManage.GetString("Adjust Settings");
			m_nPageCount = 120;
			int nPageNo = 1;
			SlpFieldList tempFieldList = new SlpFieldList();
			bool blongList = ((ArrayList)adjustSettingList.m_aFields).Count > 36 ? true : false;
			for (int i = 0; i < ((ArrayList)adjustSettingList.m_aFields).Count; i++)
			{
				if (i < 36 * nPageNo - 1)
					((ArrayList)tempFieldList.m_aFields).Add(((ArrayList)adjustSettingList.m_aFields)[i]);
				else if (i == 36 * nPageNo - 1)
				{
					((ArrayList)tempFieldList.m_aFields).Add(((ArrayList)adjustSettingList.m_aFields)[i]);
					TabPage page;
					if (blongList)
						page = new TabPage(tabTitle + " #" + nPageNo.ToString());
					else
						page = new TabPage(tabTitle);
					page.Tag = m_nPageCount;
					m_nPageCount++;

					FieldEditNet4PanelCustom fieldEditPanel = new FieldEditNet4PanelCustom();
					AddTabPage(page, fieldEditPanel, tempFieldList, 2);
					((ArrayList)tempFieldList.m_aFields).Clear();
				}
				else
				{
					((ArrayList)tempFieldList.m_aFields).Clear();
					((ArrayList)tempFieldList.m_aFields).Add(((ArrayList)adjustSettingList.m_aFields)[i]);
					nPageNo++;
				}
			}

			if (((ArrayList)tempFieldList.m_aFields).Count > 0)
			{
				TabPage page;
				if (blongList)
					page = new TabPage(tabTitle + " #" + nPageNo.ToString());
				else
					page = new TabPage(tabTitle);
				page.Tag = m_nPageCount;
				m_nPageCount++;

				FieldEditNet4PanelCustom fieldEditPanel = new FieldEditNet4PanelCustom();
				AddTabPage(page, fieldEditPanel, tempFieldList, 2);
			}
		}
		/// <summary>
		/// Same paging for data storage total fields, Tags from 130.
		/// </summary>
		private void InitDataTotalAdd()
		{
			// data total add
			if (((ArrayList)DataStorageTotalList.m_aFields).Count == 0)
				return;
			string tabTitle = ResourceManage.GetString("Data Stroage Total Add");
			m_nPageCount = 130;
			int nPageNo = 1;
			SlpFieldList tempFieldList = new SlpFieldList();
			bool blongList = ((ArrayList)DataStorageTotalList.m_aFields).Count > 36 ? true : false;
			for (int i = 0; i < ((ArrayList)DataStorageTotalList.m_aFields).Count; i++)
			{
				if (i < 36 * nPageNo - 1)
					((ArrayList)tempFieldList.m_aFields).Add(((ArrayList)DataStorageTotalList.m_aFields)[i]);
				else if (i == 36 * nPageNo - 1)
				{
					((ArrayList)tempFieldList.m_aFields).Add(((ArrayList)DataStorageTotalList.m_aFields)[i]);
					TabPage page;
					if (blongList)
						page = new TabPage(tabTitle + " #" + nPageNo.ToString());
					else
						page = new TabPage(tabTitle);
					page.Tag = m_nPageCount;
					m_nPageCount++;

					FieldEditNet4PanelCustom fieldEditPanel = new FieldEditNet4PanelCustom();
					AddTabPage(page, fieldEditPanel, tempFieldList, 2);
					((ArrayList)tempFieldList.m_aFields).Clear();
				}
				else
				{
					((ArrayList)tempFieldList.m_aFields).Clear();
					((ArrayList)tempFieldList.m_aFields).Add(((ArrayList)DataStorageTotalList.m_aFields)[i]);
					nPageNo++;
				}
			}

			if (((ArrayList)tempFieldList.m_aFields).Count > 0)
			{
				TabPage page;
				if (blongList)
					page = new TabPage(tabTitle + " #" + nPageNo.ToString());
				else
					page = new TabPage(tabTitle);
				page.Tag = m_nPageCount;
				m_nPageCount++;

				FieldEditNet4PanelCustom fieldEditPanel = new FieldEditNet4PanelCustom();
				AddTabPage(page, fieldEditPanel, tempFieldList, 2);
			}
		}
		/// <summary>
		/// Same paging for total print setting fields, Tags from 140.
		/// </summary>
		private void InitTotalPrintSetting()
		{
			// total print setting
			if (((ArrayList)TotalPrintSettingList.m_aFields).Count == 0)
				return;
			string tabTitle = ResourceManage.GetString("Total Print Setting");
			m_nPageCount = 140;
			int nPageNo = 1;
			SlpFieldList tempFieldList = new SlpFieldList();
			bool blongList = ((ArrayList)TotalPrintSettingList.m_aFields).Count > 36 ? true : false;
			for (int i = 0; i < ((ArrayList)TotalPrintSettingList.m_aFields).Count; i++)
			{
				if (i < 36 * nPageNo - 1)
					((ArrayList)tempFieldList.m_aFields).Add(((ArrayList)TotalPrintSettingList.m_aFields)[i]);
				else if (i == 36 * nPageNo - 1)
				{
					((ArrayList)tempFieldList.m_aFields).Add(((ArrayList)TotalPrintSettingList.m_aFields)[i]);
					TabPage page;
					if (blongList)
						page = new TabPage(tabTitle + " #" + nPageNo.ToString());
					else
						page = new TabPage(tabTitle);
					page.Tag = m_nPageCount;
					m_nPageCount++;

					FieldEditNet4PanelCustom fieldEditPanel = new FieldEditNet4PanelCustom();
					AddTabPage(page, fieldEditPanel, tempFieldList, 2);
					((ArrayList)tempFieldList.m_aFields).Clear();
				}
				else
				{
					((ArrayList)tempFieldList.m_aFields).Clear();
					((ArrayList)tempFieldList.m_aFields).Add(((ArrayList)TotalPrintSettingList.m_aFields)[i]);
					nPageNo++;
				}
			}

			if (((ArrayList)tempFieldList.m_aFields).Count > 0)
			{
				TabPage page;
				if (blongList)
					page = new TabPage(tabTitle + " #" + nPageNo.ToString());
				else
					page = new TabPage(tabTitle);
				page.Tag = m_nPageCount;
				m_nPageCount++;

				FieldEditNet4PanelCustom fieldEditPanel = new FieldEditNet4PanelCustom();
				AddTabPage(page, fieldEditPanel, tempFieldList, 2);
			}
		}
		/// <summary>
		/// Lays out the data-distribution machine table with plain controls instead of an edit
		/// panel. Passing null creates and adds a new page; RefreshMachinePage passes the existing,
		/// emptied page so the tab keeps its place. Nothing is built when the setup has no machine
		/// entries.
		/// </summary>
		private void InitDataDisMachine(TabPage tp1)  // 100
		{
			// data machine
			if (((ArrayList)m_ScaleConfig.m_ScaleConfigSetup.m_aDataDistributionMachineFields).Count > 0)
			{
				string tabTitle = ResourceManage.GetString("Data Distribution:Machine");
				// Only the first entry supplies the column header names and the send flag choices;
				// each row still reads and writes its own entry's fields.
				m_MachineSetting = (SlpSetupNet4ScaleConfig.m_aDataDisMachineChild)(((ArrayList)m_ScaleConfig.m_ScaleConfigSetup.m_aDataDistributionMachineFields)[0]);
				if (tp1 == null)
				{
					tp1 = new TabPage(tabTitle);
					// Tag 100 is how RefreshMachinePage finds this page again. It lies outside
					// every Export* Tag range, and the machine section of the dump is read from
					// the configuration instead.
					tp1.Tag = 100;
					tabMain.TabPages.Add(tp1);
				}
				Control d1 = new LabelTitleEx();
				d1.Text = m_MachineSetting.MachineNo.m_sName;
				d1.Size = new System.Drawing.Size(100, 20);
				d1.Location = new System.Drawing.Point(32, 14);
				d1.Parent = tp1;

				Control d2 = new LabelTitleEx();
				d2.Text = m_MachineSetting.SendFlag.m_sName;
				d2.Size = new System.Drawing.Size(100, 20);
				d2.Location = new System.Drawing.Point(152, 14);
				d2.Parent = tp1;

				Control d3 = new LabelTitleEx();
				d3.Text = m_MachineSetting.MachineAddr.m_sName;
				d3.Size = new System.Drawing.Size(110, 20);
				d3.Location = new System.Drawing.Point(288, 14);
				d3.Parent = tp1;

				// With more than 16 entries a second set of headers is drawn for the right-hand
				// column block.
				if (((ArrayList)m_ScaleConfig.m_ScaleConfigSetup.m_aDataDistributionMachineFields).Count > 16)
				{
					Control d4 = new LabelTitleEx();
					d4.Text = m_MachineSetting.MachineNo.m_sName;
					d4.Size = new System.Drawing.Size(100, 20);
					d4.Location = new System.Drawing.Point(488, 14);
					d4.Parent = tp1;

					Control d5 = new LabelTitleEx();
					d5.Text = m_MachineSetting.SendFlag.m_sName;
					d5.Size = new System.Drawing.Size(100, 20);
					d5.Location = new System.Drawing.Point(608, 14);
					d5.Parent = tp1;

					Control d6 = new LabelTitleEx();
					d6.Text = m_MachineSetting.MachineAddr.m_sName;
					d6.Size = new System.Drawing.Size(110, 20);
					d6.Location = new System.Drawing.Point(744, 14);
					d6.Parent = tp1;
				}

				// nCo1 is the row's y position; nCo2, nCo3 and nCo4 are the x positions of the
				// number, send flag and address controls.
				int nCo1 = 38;
				int nCo2 = 0;
				int nCo3 = 0;
				int nCo4 = 0;

				nCo2 = 32;
				nCo3 = 152;
				nCo4 = 288;
				for (int i = 0; i < ((ArrayList)m_ScaleConfig.m_ScaleConfigSetup.m_aDataDistributionMachineFields).Count; i++)
				{
					// Entries 0 to 15 use the left block. From entry 16 on, the right block is
					// used and y restarts at 38. Example: entry 16 sits at y 38, entry 17 at y 68,
					// and entry 32 continues downward to y 518.
					if (i > 15)
					{
						nCo2 = 488;
						nCo3 = 608;
						nCo4 = 744;
					}

					if (i == 16)
						nCo1 = 38;

					SlpSetupNet4ScaleConfig.m_aDataDisMachineChild me = (SlpSetupNet4ScaleConfig.m_aDataDisMachineChild)(((ArrayList)m_ScaleConfig.m_ScaleConfigSetup.m_aDataDistributionMachineFields)[i]);

					NumTextBoxCtrl d7 = new NumTextBoxCtrl();
					d7.Size = new System.Drawing.Size(90, 21);
					d7.Location = new System.Drawing.Point(nCo2, nCo1);
					d7.MinimumValue = 0;
					// Machine numbers are limited to 0 to 32.
					d7.MaximumValue = 32;
					d7.NumValue = Convert.ToInt32(GetMachineValue(me.MachineNo));
					d7.Tag = me.MachineNo;
					d7.Parent = tp1;
					// The handler is attached after NumValue is set, so filling the control does
					// not write the value back into m_ScaleConfig; the same order is used for the
					// combo box and the address box.
					d7.ValueChanged += new NumTextBoxCtrl.ValueChangedDelegate(tbNo_ValueChanged);

					ComboBoxEx myComboSendflag = new ComboBoxEx();
					myComboSendflag.Size = new System.Drawing.Size(112, 23);
					myComboSendflag.Location = new System.Drawing.Point(nCo3, nCo1);
					myComboSendflag.Tag = me.SendFlag;
					myComboSendflag.DropDownStyle = ComboBoxStyle.DropDownList;
					// The items come from the first entry's SendFlag, while MachineSelectChanged
					// maps the selected index through the row's own SendFlag, so every row's value
					// list must have the same order.
					foreach (SlpFieldValue myValue in ((ArrayList)m_MachineSetting.SendFlag.m_aValues))
					{
						myComboSendflag.Items.Add(myValue.m_sName);
					}

					// The stored number is turned into its label and looked up among the items;
					// IndexOf gives -1 when the label is absent, which leaves the box without a
					// selection. The (int) unboxing needs GetMachineValue to return an Int32,
					// which happens for byte or short integer fields and for ids that are not
					// found.
					myComboSendflag.SelectedIndex = myComboSendflag.Items.IndexOf(me.SendFlag.GetValueString((int)GetMachineValue(me.SendFlag)));
					myComboSendflag.SelectedIndexChanged += new EventHandler(MachineSelectChanged);
					myComboSendflag.Parent = tp1;

					TextBox d8 = new TextBox();
					d8.Size = new System.Drawing.Size(152, 11);
					d8.Location = new System.Drawing.Point(nCo4, nCo1);
					// The address is shown as text whatever its stored type.
					d8.Text = GetMachineValue(me.MachineAddr).ToString();
					d8.Tag = me.MachineAddr;
					d8.Parent = tp1;
					d8.TextChanged += new EventHandler(tbAddress_TextChanged);

					nCo1 = nCo1 + 30;
				}
			}
		}
		/// <summary>
		/// Reads a machine field's value from the main list by config id. Byte and short integer
		/// values come back as Int32 and any other type as its string form; an id that is not in
		/// the list gives the boxed integer 0.
		/// </summary>
		private object GetMachineValue(SlpField field)
		{
			for (int i = 0; i < m_ScaleConfig.m_aFieldList.Count; i++)
			{
				if (field.m_nConfigFieldId.ToString() == m_ScaleConfig.m_aFieldList[i].ToString())
				{
					return field.m_nType == dbType.dbShortInt || field.m_nType == dbType.dbByte
						? Convert.ToInt32(((ArrayList)m_ScaleConfig.m_aValueList[0])[i])
						: (object)((ArrayList)m_ScaleConfig.m_aValueList[0])[i].ToString();
				}
			}

			return 0;
		}

		/// <summary>
		/// Stores the chosen send flag: the selected index picks a value from the field's own value
		/// list, and that number is written to the first matching main-list entry.
		/// </summary>
		private void MachineSelectChanged(object sender, EventArgs e)
		{
			SlpField field = (SlpField)((ComboBoxEx)sender).Tag;
			int index = ((ComboBoxEx)sender).SelectedIndex;
			int value = field.GetValue(index).m_nValue;
			for (int i = 0; i < m_ScaleConfig.m_aFieldList.Count; i++)
			{
				if (field.m_nConfigFieldId.ToString() == m_ScaleConfig.m_aFieldList[i].ToString())
				{
					((ArrayList)m_ScaleConfig.m_aValueList[0])[i] = value;
					break;
				}
			}
		}

		/// <summary>
		/// Writes the address text into the main list on every text change, so the value is always
		/// current when saving, dumping or sending.
		/// </summary>
		private void tbAddress_TextChanged(object sender, EventArgs e)
		{
			SlpField field = (SlpField)((TextBox)sender).Tag;
			string sValue = ((TextBox)sender).Text;
			for (int i = 0; i < m_ScaleConfig.m_aFieldList.Count; i++)
			{
				if (field.m_nConfigFieldId.ToString() == m_ScaleConfig.m_aFieldList[i].ToString())
				{
					((ArrayList)m_ScaleConfig.m_aValueList[0])[i] = sValue;
					break;
				}
			}
		}

		/// <summary>
		/// Writes the new machine number into the first matching main-list entry.
		/// </summary>
		private void tbNo_ValueChanged(NumTextBoxCtrl sender, int nValue)
		{
			SlpField field = (SlpField)((Control)sender).Tag;
			for (int i = 0; i < m_ScaleConfig.m_aFieldList.Count; i++)
			{
				if (field.m_nConfigFieldId.ToString() == m_ScaleConfig.m_aFieldList[i].ToString())
				{
					((ArrayList)m_ScaleConfig.m_aValueList[0])[i] = nValue;
					break;
				}
			}
		}

		/// <summary>
		/// The backup must be copied into m_ScaleConfig before the panels refresh, because they
		/// read their values back through OnGetValue from m_ScaleConfig. The machine page has no
		/// panel, so it is rebuilt instead.
		/// </summary>
		void DoResetValues()
		{
			CopyConfigDataToBak(m_ScaleConfigbak, m_ScaleConfig);

			for (int i = 0; i < m_aPanelList.Count; i++)
			{
				FieldEditNet4PanelCustom editPanel = (FieldEditNet4PanelCustom)m_aPanelList[i];
				UpdateEditPanel(editPanel);
			}

			RefreshMachinePage();
		}

		/// <summary>
		/// Skips null entries; otherwise the panel reloads the values of its fields.
		/// </summary>
		void UpdateEditPanel(FieldEditNet4PanelCustom editPanel)
		{
			if (editPanel == null) return;
			editPanel.RefreshFieldValues();
		}

		/// <summary>
		/// Finds the machine page by its Tag of 100, strips its controls and lays them out again
		/// from m_ScaleConfig. Every Tag set in this class is an int, so the cast holds.
		/// </summary>
		void RefreshMachinePage()
		{
			for (int i = 0; i < tabMain.TabPages.Count; i++)
			{
				TabPage tp1 = (TabPage)tabMain.TabPages[i];
				if (tp1.Tag != null && (int)tp1.Tag == 100)
				{
					// Removing from the last control to the first keeps the remaining indexes
					// valid while the collection shrinks.
					for (int j = tp1.Controls.Count - 1; j >= 0; j--)
					{
						Control conTemp = tp1.Controls[j];
						tp1.Controls.Remove(conTemp);
					}
					InitDataDisMachine(tp1);
				}

			}
		}

		/// <summary>
		/// Prefix for default file names and the report header: the scale's address, or "Scale"
		/// when no status was given.
		/// </summary>
		private string GetIpAddress()
		{
			if (m_SlpScaleSts != null)
				return m_SlpScaleSts.m_sAddress;

			return "Scale";
		}

		/// <summary>
		/// Converts the working configuration into its cache buffers and writes the main and adjust
		/// caches to their two files, encoding both when the Encrypt setting is on. FileMode.Create
		/// overwrites existing files. If the second write fails, the first file has already been
		/// written; any exception is reported with its message.
		/// </summary>
		void DoSaveConfigData2File(string sFileName, string sFileNameAdjust)
		{
			try
			{
				Cursor.Current = Cursors.WaitCursor;

				// Both conversions run before anything is opened, so the caches written below
				// reflect the current edits.
				m_ScaleConfig.ConvertToScale();
				m_ScaleConfig.ConvertToScale_Adjust();

				using (FileStream fstream = new FileStream(sFileName, FileMode.Create, FileAccess.Write))
				{
					using (BinaryWriter binWriter = new BinaryWriter(fstream))
					{
						if (SlpUtils.GetSetting(SlpSettingId.Encrypt) == true)
						{
							binWriter.Write(SlpEncode.Encode(m_ScaleConfig.m_aAllDataCache));
						}
						else
						{
							binWriter.Write(m_ScaleConfig.m_aAllDataCache);
						}
					}
				}

				using (FileStream fstream = new FileStream(sFileNameAdjust, FileMode.Create, FileAccess.Write))
				{
					using (BinaryWriter binWriter = new BinaryWriter(fstream))
					{
						if (SlpUtils.GetSetting(SlpSettingId.Encrypt) == true)
						{
							binWriter.Write(SlpEncode.Encode(m_ScaleConfig.m_aAllDataCache_Adjust));
						}
						else
						{
							binWriter.Write(m_ScaleConfig.m_aAllDataCache_Adjust);
						}
					}
				}

				Cursor.Current = Cursors.Default;
				MessageBox.Show(ResourceManage.GetString("SaveConfigDataFileSuccessed"), SlpApp.theApp.sSoftName);
			}
			catch (Exception eE)
			{
				MessageBox.Show(ResourceManage.GetString("SaveConfigDataFileFailed") + eE.Message.ToString(), SlpApp.theApp.sSoftName);
			}
		}

		/// <summary>
		/// Resolves the main and adjust file pair from whichever of the two the user picked, then
		/// reads and converts both. Example: "Scale_Config.cfg" pairs with
		/// "Scale_Config_Adjust.cfg", and picking the latter maps back to the former.
		/// </summary>
		SlpScaleNet4Config DoLoadConfigDataFromFile(string sFileName)
		{
			SlpScaleNet4Config config_data = null;
			try
			{
				// Determine whether it is Adjust
				String sFile = Path.GetDirectoryName(sFileName) + "\\" + Path.GetFileNameWithoutExtension(sFileName) + "_Adjust.cfg";
				// The suffix check ignores case. When the adjust file itself was picked, the main
				// name is rebuilt by replacing "_Adjust.cfg" with ".cfg", and a missing main file
				// returns null without a message; the caller then reports the failure.
				if (Path.GetFileName(sFileName).EndsWith("_Adjust.cfg", StringComparison.CurrentCultureIgnoreCase))
				{
					sFile = sFileName;
					sFileName = sFileName.Substring(0, sFileName.Length - "_Adjust.cfg".Length) + ".cfg";
					if (!File.Exists(sFileName))
					{
						return null;
					}
				}
				// Process the conventional file that comes with it.
				if (!File.Exists(sFile))
				{
					// A missing adjust file is reported here, and the caller shows its own failure
					// message as well, since null is returned.
					MessageBox.Show(ResourceManage.GetString("Not Find Config Adjust Data File"), SlpApp.theApp.sSoftName);
					return null;
				}
				config_data = new SlpScaleNet4Config(sFileName, sFile);
				// Both conversions use the model of m_SlpScaleSts. Any exception is swallowed, so
				// the result is null if construction failed, or a partly filled object that the
				// caller checks by its field counts.
				config_data.ConvertFromScale(config_data.m_aAllDataCache, config_data.m_aAllDataCache.Length, this.m_SlpScaleSts.m_nModel);
				config_data.ConvertFromScaleAdjust(config_data.m_aAllDataCache_Adjust, config_data.m_aAllDataCache_Adjust.Length, this.m_SlpScaleSts.m_nModel);
			}
			catch
			{
			}
			return config_data;
		}

		/// <summary>
		/// Pads src on the right with c up to length characters; longer strings are returned whole,
		/// not cut. Example: "Tare" padded to 10 gives "Tare" followed by six spaces.
		/// </summary>
		string CharPadRight(string src, int length, char c)
		{
			if (src.Length > length)
				return src;
			else
				return src + new string(c, length - src.Length);
		}

		/// <summary>
		/// Writes a four-line header and then every section in a fixed order. Most sections are
		/// read from the text the panels currently display, while the machine section is read from
		/// m_ScaleConfig.
		/// </summary>
		void DumpFile(string sFileName)
		{
			string[] titleArr = new string[4];
			string sIP = GetIpAddress();
			titleArr[0] = "       Scale Configuration Data";
			// The embedded CRLF plus WriteLine's own line end leaves a blank line after the
			// underline and after the scale line.
			titleArr[1] = "       ------------------------\r\n";
			titleArr[2] = "  Printed: " + DateTime.Now.ToString();
			titleArr[3] = "  Scale: " + sIP + "\r\n";

			StringBuilder sb = new StringBuilder();
			// Sections follow this order in the report, which is not the tab order: setup, misc
			// and adjust come first, and the machine table comes last.
			ExportSetup(ref sb);
			ExportMisc(ref sb);
			ExportAdjust(ref sb);
			ExportPluOverwrite(ref sb);
			ExportKeyLockDisplay(ref sb);
			ExportKeyLockFunction(ref sb);
			ExportKeyLockStroke(ref sb);
			ExportDataDisData(ref sb);
			ExportPresetReportCumu(ref sb);
			ExportPresetReportDaily(ref sb);
			ExportPresetReportWeekly(ref sb);
			ExportDataStorageTotalAdd(ref sb);
			ExportTotalPrintSetting(ref sb);
			ExportDataMachine(ref sb);

			using (StreamWriter fstream = new StreamWriter(sFileName))
			{
				foreach (string v in titleArr)
				{
					fstream.WriteLine(v);
				}

				fstream.Write(sb.ToString());
			}
		}

		/// <summary>
		/// Prints the setup pages (Tags 0 to 8) as two columns by walking four levels of controls:
		/// page, panel, the panel's children, their children, and the innermost controls. Each
		/// innermost group is taken as label and value pairs, the first padded to 70 characters and
		/// the second to 10 and ended with CRLF.
		/// </summary>
		void ExportSetup(ref StringBuilder sb)
		{
			int nFirstWidth = 70; // key width
			int nSecondWidth = 10; // val width
								   // normal general configurations
			sb.Append("Setup Mode Settings\r\n");
			sb.Append("-------------------\r\n");
			for (int nPageNo = 0; nPageNo < tabMain.TabPages.Count; nPageNo++)
			{
				TabPage page = (TabPage)tabMain.TabPages[nPageNo];
				// The range admits at most nine setup pages; the misc range starts at 10.
				if (page.Tag != null && (int)page.Tag >= 0 && (int)page.Tag < 9)
				{
					foreach (Control con in page.Controls)
					{
						if (con is FieldEditNet4PanelCustom)
						{
							foreach (Control outcon in con.Controls)
							{
								foreach (Control innercon in outcon.Controls)
								{
									// The alternation restarts for each innermost group. A group
									// with an odd number of controls leaves its last label without
									// a line end, so the next text continues on that line.
									bool blFirstFont = true;
									foreach (Control lastcon in innercon.Controls)
									{
										if (blFirstFont)
										{
											sb.Append(CharPadRight(lastcon.Text, nFirstWidth, ' '));
											blFirstFont = !blFirstFont;
										}
										else
										{
											sb.Append(CharPadRight(lastcon.Text, nSecondWidth, ' ') + "\r\n");
											blFirstFont = !blFirstFont;
										}
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Same two-column walk for the adjust pages (Tags 120 to 128), preceded by two blank lines
		/// and a section heading.
		/// </summary>
		void ExportAdjust(ref StringBuilder sb)
		{
			int nFirstWidth = 70; // key width
			int nSecondWidth = 10; // val width
			sb.Append("\r\n");
			sb.Append("\r\n");
			sb.Append("Setup Adjust Settings\r\n");
			sb.Append("-------------------\r\n");
			for (int nPageNo = 0; nPageNo < tabMain.TabPages.Count; nPageNo++)
			{
				TabPage page = (TabPage)tabMain.TabPages[nPageNo];
				if (page.Tag != null && (int)page.Tag >= 120 && (int)page.Tag < 129)
				{
					foreach (Control con in page.Controls)
					{
						if (con is FieldEditNet4PanelCustom)
						{
							foreach (Control outcon in con.Controls)
							{
								foreach (Control innercon in outcon.Controls)
								{
									bool blFirstFont = true;
									foreach (Control lastcon in innercon.Controls)
									{
										if (blFirstFont)
										{
											sb.Append(CharPadRight(lastcon.Text, nFirstWidth, ' '));
											blFirstFont = !blFirstFont;
										}
										else
										{
											sb.Append(CharPadRight(lastcon.Text, nSecondWidth, ' ') + "\r\n");
											blFirstFont = !blFirstFont;
										}
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Same two-column walk for the misc pages, Tags 10 to 18.
		/// </summary>
		void ExportMisc(ref StringBuilder sb)
		{
			int nFirstWidth = 70; // key width
			int nSecondWidth = 10; // val width
			sb.Append("\r\n");
			sb.Append("\r\n");
			sb.Append("Misc Mode Settings\r\n");
			sb.Append("-------------------\r\n");
			for (int nPageNo = 0; nPageNo < tabMain.TabPages.Count; nPageNo++)
			{
				TabPage page = (TabPage)tabMain.TabPages[nPageNo];
				if (page.Tag != null && (int)page.Tag >= 10 && (int)page.Tag < 19)
				{
					foreach (Control con in page.Controls)
					{
						if (con is FieldEditNet4PanelCustom)
						{
							foreach (Control outcon in con.Controls)
							{
								foreach (Control innercon in outcon.Controls)
								{
									bool blFirstFont = true;
									foreach (Control lastcon in innercon.Controls)
									{
										if (blFirstFont)
										{
											sb.Append(CharPadRight(lastcon.Text, nFirstWidth, ' '));
											blFirstFont = !blFirstFont;
										}
										else
										{
											sb.Append(CharPadRight(lastcon.Text, nSecondWidth, ' ') + "\r\n");
											blFirstFont = !blFirstFont;
										}
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Same walk for the PLU overwrite pages, Tags 20 to 28.
		/// </summary>
		void ExportPluOverwrite(ref StringBuilder sb)
		{
			int nFirstWidth = 70; // key width
			int nSecondWidth = 10; // val width
			sb.Append("\r\n");
			sb.Append("\r\n");
			sb.Append("PLU Overwrite Settings\r\n");
			sb.Append("-------------------\r\n");
			for (int nPageNo = 0; nPageNo < tabMain.TabPages.Count; nPageNo++)
			{
				TabPage page = (TabPage)tabMain.TabPages[nPageNo];
				if (page.Tag != null && (int)page.Tag >= 20 && (int)page.Tag < 29)
				{
					foreach (Control con in page.Controls)
					{
						if (con is FieldEditNet4PanelCustom)
						{
							foreach (Control outcon in con.Controls)
							{
								foreach (Control innercon in outcon.Controls)
								{
									bool blFirstFont = true;
									foreach (Control lastcon in innercon.Controls)
									{
										if (blFirstFont)
										{
											sb.Append(CharPadRight(lastcon.Text, nFirstWidth, ' '));
											blFirstFont = !blFirstFont;
										}
										else
										{
											sb.Append(CharPadRight(lastcon.Text, nSecondWidth, ' ') + "\r\n");
											blFirstFont = !blFirstFont;
										}
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Same walk for the key lock display pages, Tags 30 to 38.
		/// </summary>
		void ExportKeyLockDisplay(ref StringBuilder sb)
		{
			int nFirstWidth = 70; // key width
			int nSecondWidth = 10; // val width
			sb.Append("\r\n");
			sb.Append("\r\n");
			sb.Append("KeyLock Display Settings\r\n");
			sb.Append("-------------------\r\n");
			for (int nPageNo = 0; nPageNo < tabMain.TabPages.Count; nPageNo++)
			{
				TabPage page = (TabPage)tabMain.TabPages[nPageNo];
				if (page.Tag != null && (int)page.Tag >= 30 && (int)page.Tag < 39)
				{
					foreach (Control con in page.Controls)
					{
						if (con is FieldEditNet4PanelCustom)
						{
							foreach (Control outcon in con.Controls)
							{
								foreach (Control innercon in outcon.Controls)
								{
									bool blFirstFont = true;
									foreach (Control lastcon in innercon.Controls)
									{
										if (blFirstFont)
										{
											sb.Append(CharPadRight(lastcon.Text, nFirstWidth, ' '));
											blFirstFont = !blFirstFont;
										}
										else
										{
											sb.Append(CharPadRight(lastcon.Text, nSecondWidth, ' ') + "\r\n");
											blFirstFont = !blFirstFont;
										}
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Same walk for the key lock function pages, Tags 40 to 48.
		/// </summary>
		void ExportKeyLockFunction(ref StringBuilder sb)
		{
			int nFirstWidth = 70; // key width
			int nSecondWidth = 10; // val width
			sb.Append("\r\n");
			sb.Append("\r\n");
			sb.Append("KeyLock Function Settings\r\n");
			sb.Append("-------------------\r\n");
			for (int nPageNo = 0; nPageNo < tabMain.TabPages.Count; nPageNo++)
			{
				TabPage page = (TabPage)tabMain.TabPages[nPageNo];
				if (page.Tag != null && (int)page.Tag >= 40 && (int)page.Tag < 49)
				{
					foreach (Control con in page.Controls)
					{
						if (con is FieldEditNet4PanelCustom)
						{
							foreach (Control outcon in con.Controls)
							{
								foreach (Control innercon in outcon.Controls)
								{
									bool blFirstFont = true;
									foreach (Control lastcon in innercon.Controls)
									{
										if (blFirstFont)
										{
											sb.Append(CharPadRight(lastcon.Text, nFirstWidth, ' '));
											blFirstFont = !blFirstFont;
										}
										else
										{
											sb.Append(CharPadRight(lastcon.Text, nSecondWidth, ' ') + "\r\n");
											blFirstFont = !blFirstFont;
										}
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Same walk for the key lock stroke pages, Tags 50 to 58.
		/// </summary>
		void ExportKeyLockStroke(ref StringBuilder sb)
		{
			int nFirstWidth = 70; // key width
			int nSecondWidth = 10; // val width
			sb.Append("\r\n");
			sb.Append("\r\n");
			sb.Append("KeyLock Stroke Settings\r\n");
			sb.Append("-------------------\r\n");
			for (int nPageNo = 0; nPageNo < tabMain.TabPages.Count; nPageNo++)
			{
				TabPage page = (TabPage)tabMain.TabPages[nPageNo];
				if (page.Tag != null && (int)page.Tag >= 50 && (int)page.Tag < 59)
				{
					foreach (Control con in page.Controls)
					{
						if (con is FieldEditNet4PanelCustom)
						{
							foreach (Control outcon in con.Controls)
							{
								foreach (Control innercon in outcon.Controls)
								{
									bool blFirstFont = true;
									foreach (Control lastcon in innercon.Controls)
									{
										if (blFirstFont)
										{
											sb.Append(CharPadRight(lastcon.Text, nFirstWidth, ' '));
											blFirstFont = !blFirstFont;
										}
										else
										{
											sb.Append(CharPadRight(lastcon.Text, nSecondWidth, ' ') + "\r\n");
											blFirstFont = !blFirstFont;
										}
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Same walk for the data-distribution data pages, Tags 60 to 68.
		/// </summary>
		void ExportDataDisData(ref StringBuilder sb)
		{
			int nFirstWidth = 70; // key width
			int nSecondWidth = 10; // val width
			sb.Append("\r\n");
			sb.Append("\r\n");
			sb.Append("DataDistribution Data Settings\r\n");
			sb.Append("-------------------\r\n");
			for (int nPageNo = 0; nPageNo < tabMain.TabPages.Count; nPageNo++)
			{
				TabPage page = (TabPage)tabMain.TabPages[nPageNo];
				if (page.Tag != null && (int)page.Tag >= 60 && (int)page.Tag < 69)
				{
					foreach (Control con in page.Controls)
					{
						if (con is FieldEditNet4PanelCustom)
						{
							foreach (Control outcon in con.Controls)
							{
								foreach (Control innercon in outcon.Controls)
								{
									bool blFirstFont = true;
									foreach (Control lastcon in innercon.Controls)
									{
										if (blFirstFont)
										{
											sb.Append(CharPadRight(lastcon.Text, nFirstWidth, ' '));
											blFirstFont = !blFirstFont;
										}
										else
										{
											sb.Append(CharPadRight(lastcon.Text, nSecondWidth, ' ') + "\r\n");
											blFirstFont = !blFirstFont;
										}
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Same walk for the cumulative preset report pages, Tags 70 to 78.
		/// </summary>
		void ExportPresetReportCumu(ref StringBuilder sb)
		{
			int nFirstWidth = 70; // key width
			int nSecondWidth = 10; // val width
			sb.Append("\r\n");
			sb.Append("\r\n");
			sb.Append("Preset Report Cumulative Settings\r\n");
			sb.Append("-------------------\r\n");
			for (int nPageNo = 0; nPageNo < tabMain.TabPages.Count; nPageNo++)
			{
				TabPage page = (TabPage)tabMain.TabPages[nPageNo];
				if (page.Tag != null && (int)page.Tag >= 70 && (int)page.Tag < 79)
				{
					foreach (Control con in page.Controls)
					{
						if (con is FieldEditNet4PanelCustom)
						{
							foreach (Control outcon in con.Controls)
							{
								foreach (Control innercon in outcon.Controls)
								{
									bool blFirstFont = true;
									foreach (Control lastcon in innercon.Controls)
									{
										if (blFirstFont)
										{
											sb.Append(CharPadRight(lastcon.Text, nFirstWidth, ' '));
											blFirstFont = !blFirstFont;
										}
										else
										{
											sb.Append(CharPadRight(lastcon.Text, nSecondWidth, ' ') + "\r\n");
											blFirstFont = !blFirstFont;
										}
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Same walk for the daily preset report pages, Tags 80 to 88.
		/// </summary>
		void ExportPresetReportDaily(ref StringBuilder sb)
		{
			int nFirstWidth = 70; // key width
			int nSecondWidth = 10; // val width
			sb.Append("\r\n");
			sb.Append("\r\n");
			sb.Append("Preset Report Daily Settings\r\n");
			sb.Append("-------------------\r\n");
			for (int nPageNo = 0; nPageNo < tabMain.TabPages.Count; nPageNo++)
			{
				TabPage page = (TabPage)tabMain.TabPages[nPageNo];
				if (page.Tag != null && (int)page.Tag >= 80 && (int)page.Tag < 89)
				{
					foreach (Control con in page.Controls)
					{
						if (con is FieldEditNet4PanelCustom)
						{
							foreach (Control outcon in con.Controls)
							{
								foreach (Control innercon in outcon.Controls)
								{
									bool blFirstFont = true;
									foreach (Control lastcon in innercon.Controls)
									{
										if (blFirstFont)
										{
											sb.Append(CharPadRight(lastcon.Text, nFirstWidth, ' '));
											blFirstFont = !blFirstFont;
										}
										else
										{
											sb.Append(CharPadRight(lastcon.Text, nSecondWidth, ' ') + "\r\n");
											blFirstFont = !blFirstFont;
										}
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Same walk for the weekly preset report pages, Tags 90 to 98.
		/// </summary>
		void ExportPresetReportWeekly(ref StringBuilder sb)
		{
			int nFirstWidth = 70; // key width
			int nSecondWidth = 10; // val width
			sb.Append("\r\n");
			sb.Append("\r\n");
			sb.Append("Preset Report Weekly Settings\r\n");
			sb.Append("-------------------\r\n");
			for (int nPageNo = 0; nPageNo < tabMain.TabPages.Count; nPageNo++)
			{
				TabPage page = (TabPage)tabMain.TabPages[nPageNo];
				if (page.Tag != null && (int)page.Tag >= 90 && (int)page.Tag < 99)
				{
					foreach (Control con in page.Controls)
					{
						if (con is FieldEditNet4PanelCustom)
						{
							foreach (Control outcon in con.Controls)
							{
								foreach (Control innercon in outcon.Controls)
								{
									bool blFirstFont = true;
									foreach (Control lastcon in innercon.Controls)
									{
										if (blFirstFont)
										{
											sb.Append(CharPadRight(lastcon.Text, nFirstWidth, ' '));
											blFirstFont = !blFirstFont;
										}
										else
										{
											sb.Append(CharPadRight(lastcon.Text, nSecondWidth, ' ') + "\r\n");
											blFirstFont = !blFirstFont;
										}
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Same walk for the data storage total pages, Tags 130 to 138.
		/// </summary>
		void ExportDataStorageTotalAdd(ref StringBuilder sb)
		{
			int nFirstWidth = 70; // key width
			int nSecondWidth = 10; // val width
			sb.Append("\r\n");
			sb.Append("\r\n");
			sb.Append("Data Storage Total Add Settings\r\n");
			sb.Append("-------------------\r\n");
			for (int nPageNo = 0; nPageNo < tabMain.TabPages.Count; nPageNo++)
			{
				TabPage page = (TabPage)tabMain.TabPages[nPageNo];
				if (page.Tag != null && (int)page.Tag >= 130 && (int)page.Tag < 139)
				{
					foreach (Control con in page.Controls)
					{
						if (con is FieldEditNet4PanelCustom)
						{
							foreach (Control outcon in con.Controls)
							{
								foreach (Control innercon in outcon.Controls)
								{
									bool blFirstFont = true;
									foreach (Control lastcon in innercon.Controls)
									{
										if (blFirstFont)
										{
											sb.Append(CharPadRight(lastcon.Text, nFirstWidth, ' '));
											blFirstFont = !blFirstFont;
										}
										else
										{
											sb.Append(CharPadRight(lastcon.Text, nSecondWidth, ' ') + "\r\n");
											blFirstFont = !blFirstFont;
										}
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Same walk for the total print setting pages, Tags 140 to 148.
		/// </summary>
		void ExportTotalPrintSetting(ref StringBuilder sb)
		{
			int nFirstWidth = 70; // key width
			int nSecondWidth = 10; // val width
			sb.Append("\r\n");
			sb.Append("\r\n");
			sb.Append("Total Print Settings\r\n");
			sb.Append("-------------------\r\n");
			for (int nPageNo = 0; nPageNo < tabMain.TabPages.Count; nPageNo++)
			{
				TabPage page = (TabPage)tabMain.TabPages[nPageNo];
				if (page.Tag != null && (int)page.Tag >= 140 && (int)page.Tag < 149)
				{
					foreach (Control con in page.Controls)
					{
						if (con is FieldEditNet4PanelCustom)
						{
							foreach (Control outcon in con.Controls)
							{
								foreach (Control innercon in outcon.Controls)
								{
									bool blFirstFont = true;
									foreach (Control lastcon in innercon.Controls)
									{
										if (blFirstFont)
										{
											sb.Append(CharPadRight(lastcon.Text, nFirstWidth, ' '));
											blFirstFont = !blFirstFont;
										}
										else
										{
											sb.Append(CharPadRight(lastcon.Text, nSecondWidth, ' ') + "\r\n");
											blFirstFont = !blFirstFont;
										}
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Prints the machine table from m_ScaleConfig instead of the page's controls, with three
		/// columns of 25 characters each. The send flag column shows the label of the stored number
		/// rather than the number itself.
		/// </summary>
		void ExportDataMachine(ref StringBuilder sb)
		{
			int nFirstWidth = 25; // key width
			sb.Append("\r\n");
			sb.Append("\r\n");
			sb.Append("Data Distribution Machine Settings\r\n");
			sb.Append("---------------------\r\n");

			sb.Append(CharPadRight("MachineNo.", nFirstWidth, ' ') + CharPadRight("Send Flag", nFirstWidth, ' ') + CharPadRight("Machine Address", nFirstWidth, ' ') + "\r\n");
			for (int i = 0; i < ((ArrayList)m_ScaleConfig.m_ScaleConfigSetup.m_aDataDistributionMachineFields).Count; i++)
			{
				SlpSetupNet4ScaleConfig.m_aDataDisMachineChild me = (SlpSetupNet4ScaleConfig.m_aDataDisMachineChild)(((ArrayList)m_ScaleConfig.m_ScaleConfigSetup.m_aDataDistributionMachineFields)[i]);

				sb.Append(CharPadRight(GetMachineValue(me.MachineNo).ToString(), nFirstWidth, ' ')
					+ CharPadRight(me.SendFlag.GetValueString(Convert.ToInt32(GetMachineValue(me.SendFlag))), nFirstWidth, ' ')
					+ CharPadRight(GetMachineValue(me.MachineAddr).ToString(), nFirstWidth, ' ') + "\r\n");
			}
		}

		/// <summary>
		/// Uploads the working configuration to each selected scale id in aScales. It returns
		/// OperationNotSupported or UserCancel before anything is sent, the first failing per-scale
		/// error code, the request error, InternalSoftError if the progress dialog ends unfinished,
		/// and OK otherwise.
		/// </summary>
		SlpErrCode DoSendToScale(ArrayList aScales)
		{
			// check whether the selected scale support this operation
			if (!SlpClient.m_Setup.m_ScaleSettings.IsScaleOpSupported(SlpScaleOp.Upload, SlpDataTableId.slpScaleCfgNet4_TmpTable, aScales)
				|| !m_SlpClient.IsOperationSupported(SlpOperationId.slpScaleOp))
			{
				return SlpErrCode.OperationNotSupported;
			}
			// ask for continue confirmation
			if (MessageBox.Show(ResourceManage.GetString("MsgSendConfigDataConfirm"), SlpApp.theApp.sSoftName, MessageBoxButtons.OKCancel) != DialogResult.OK)
				return SlpErrCode.UserCancel;

			// The caches are rebuilt from the current edits before any scale table is written.
			m_ScaleConfig.ConvertToScale();
			m_ScaleConfig.ConvertToScale_Adjust();

			SlpErrCode nErrCode;
			int nDataSetId;

			// Each scale gets a data-set id and then the configuration table. The first failure
			// returns at once, and scales earlier in the list keep the data already written to
			// them.
			foreach (int temp in aScales)
			{
				nErrCode = m_SlpClient.GetDataSetId(temp, true, out nDataSetId);
				if (nErrCode != SlpErrCode.OK)
				{
					return nErrCode;
				}

				nErrCode = m_SlpClient.UpdateNet4ScaleConfigTable(temp, nDataSetId, m_ScaleConfig);
				if (nErrCode != SlpErrCode.OK)
				{
					return nErrCode;
				}
			}

			ArrayList scaleCmds = new ArrayList();
			// The first command uploads the temporary configuration table with a record range of 1
			// to 1.
			SlpScaleCmd scalecmd = new SlpScaleCmd(SlpScaleOp.Upload, (int)(SlpDataTableId.slpScaleCfgNet4_TmpTable), 1, 1);

			scaleCmds.Add(scalecmd);

			//send XF commands to scale
			scalecmd = new SlpScaleCmd(SlpScaleOp.Upload, (int)(SlpDataTableId.slpScaleNet4Config_Table), (long)m_SlpScaleSts.m_nId, (long)m_SlpScaleSts.m_nId);

			scaleCmds.Add(scalecmd);
			int requestId;
			// One request covers all selected scales with both commands; its id is what the
			// progress dialog tracks.
			nErrCode = m_SlpClient.RequestScaleOp(aScales, scaleCmds, out requestId);
			if (nErrCode == SlpErrCode.OK)
			{
				//show progress bar
				using (ScaleCommsProgress myScaleCommsProgress = new ScaleCommsProgress())
				{
					myScaleCommsProgress.m_nRequestId = requestId;
					myScaleCommsProgress.m_SlpClient = m_SlpClient;
					myScaleCommsProgress.ShowDialog();
					// Any end state other than Finished, whether cancelled or failed, is reported
					// as InternalSoftError.
					if (myScaleCommsProgress.m_Result != SlpScaleCmdStatus.Finished)
						return SlpErrCode.InternalSoftError;
				}
			}
			else
			{
				return nErrCode;
			}

			return nErrCode;
		}

		/// <summary>
		/// Releases the designer's component container, if any, before the base form is disposed.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Designer layout: one row of buttons under the tab control, with each click handler wired
		/// here along with the Load handler that builds the pages. buttonClose carries
		/// DialogResult.Cancel, so it closes the form when it is shown modally without needing a
		/// click handler.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ScaleNet4ConfigDialog));
			this.buttonDump2File = new Teltavik.Slp.UI.WinControls.ButtonEx();
			this.buttonLoadData = new Teltavik.Slp.UI.WinControls.ButtonEx();
			this.buttonSaveData = new Teltavik.Slp.UI.WinControls.ButtonEx();
			this.buttonResetValues = new Teltavik.Slp.UI.WinControls.ButtonEx();
			this.buttonSend2Scale = new Teltavik.Slp.UI.WinControls.ButtonEx();
			this.buttonClose = new Teltavik.Slp.UI.WinControls.ButtonEx();
			this.tabMain = new Teltavik.Slp.UI.WinControls.TabEx();
			this.SuspendLayout();
			// buttonDump2File
			this.buttonDump2File.BackImage = null;
			this.buttonDump2File.ButtonType = Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.Dump;
			this.buttonDump2File.Image = ((System.Drawing.Image)(resources.GetObject("buttonDump2File.Image")));
			this.buttonDump2File.Location = new System.Drawing.Point(513, 651);
			this.buttonDump2File.Name = "buttonDump2File";
			this.buttonDump2File.Size = new System.Drawing.Size(62, 30);
			this.buttonDump2File.TabIndex = 23;
			this.buttonDump2File.Text = "&Dump to file ...";
			this.buttonDump2File.UseVisualStyleBackColor = false;
			this.buttonDump2File.Click += new System.EventHandler(this.buttonDump2File_Click);
			// buttonLoadData
			this.buttonLoadData.BackImage = null;
			this.buttonLoadData.ButtonType = Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.Load;
			this.buttonLoadData.Image = ((System.Drawing.Image)(resources.GetObject("buttonLoadData.Image")));
			this.buttonLoadData.Location = new System.Drawing.Point(96, 651);
			this.buttonLoadData.Name = "buttonLoadData";
			this.buttonLoadData.Size = new System.Drawing.Size(62, 30);
			this.buttonLoadData.TabIndex = 22;
			this.buttonLoadData.Text = "&Load Data";
			this.buttonLoadData.UseVisualStyleBackColor = false;
			this.buttonLoadData.Click += new System.EventHandler(this.buttonLoadData_Click);
			// buttonSaveData
			this.buttonSaveData.BackImage = null;
			this.buttonSaveData.ButtonType = Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.Save;
			this.buttonSaveData.Image = ((System.Drawing.Image)(resources.GetObject("buttonSaveData.Image")));
			this.buttonSaveData.Location = new System.Drawing.Point(235, 651);
			this.buttonSaveData.Name = "buttonSaveData";
			this.buttonSaveData.Size = new System.Drawing.Size(62, 30);
			this.buttonSaveData.TabIndex = 21;
			this.buttonSaveData.Text = "&Save Data";
			this.buttonSaveData.UseVisualStyleBackColor = false;
			this.buttonSaveData.Click += new System.EventHandler(this.buttonSaveData_Click);
			// buttonResetValues
			this.buttonResetValues.BackImage = null;
			this.buttonResetValues.ButtonType = Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.Reset;
			this.buttonResetValues.Image = ((System.Drawing.Image)(resources.GetObject("buttonResetValues.Image")));
			this.buttonResetValues.Location = new System.Drawing.Point(374, 651);
			this.buttonResetValues.Name = "buttonResetValues";
			this.buttonResetValues.Size = new System.Drawing.Size(62, 30);
			this.buttonResetValues.TabIndex = 20;
			this.buttonResetValues.Text = "&Reset Values";
			this.buttonResetValues.UseVisualStyleBackColor = false;
			this.buttonResetValues.Click += new System.EventHandler(this.buttonResetValues_Click);
			// buttonSend2Scale
			this.buttonSend2Scale.BackImage = null;
			this.buttonSend2Scale.ButtonType = Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.Send;
			this.buttonSend2Scale.Image = ((System.Drawing.Image)(resources.GetObject("buttonSend2Scale.Image")));
			this.buttonSend2Scale.Location = new System.Drawing.Point(652, 651);
			this.buttonSend2Scale.Name = "buttonSend2Scale";
			this.buttonSend2Scale.Size = new System.Drawing.Size(62, 30);
			this.buttonSend2Scale.TabIndex = 19;
			this.buttonSend2Scale.Text = "S&end to Scale...";
			this.buttonSend2Scale.UseVisualStyleBackColor = false;
			this.buttonSend2Scale.Click += new System.EventHandler(this.buttonSend2Scale_Click);
			// buttonClose
			this.buttonClose.BackImage = null;
			this.buttonClose.ButtonType = Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.Close;
			this.buttonClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonClose.Image = ((System.Drawing.Image)(resources.GetObject("buttonClose.Image")));
			this.buttonClose.Location = new System.Drawing.Point(791, 651);
			this.buttonClose.Name = "buttonClose";
			this.buttonClose.Size = new System.Drawing.Size(62, 30);
			this.buttonClose.TabIndex = 18;
			this.buttonClose.Text = "Close";
			this.buttonClose.UseVisualStyleBackColor = false;
			// tabMain
			this.tabMain.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
			this.tabMain.ItemSize = new System.Drawing.Size(0, 16);
			this.tabMain.Location = new System.Drawing.Point(18, 9);
			this.tabMain.Multiline = true;
			this.tabMain.Name = "tabMain";
			this.tabMain.SelectedIndex = 0;
			this.tabMain.Size = new System.Drawing.Size(936, 636);
			this.tabMain.TabIndex = 17;
			// ScaleNet4ConfigDialog
			this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(972, 690);
			this.Controls.Add(this.buttonDump2File);
			this.Controls.Add(this.buttonLoadData);
			this.Controls.Add(this.buttonSaveData);
			this.Controls.Add(this.buttonResetValues);
			this.Controls.Add(this.buttonSend2Scale);
			this.Controls.Add(this.buttonClose);
			this.Controls.Add(this.tabMain);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ScaleNet4ConfigDialog";
			this.ShowInTaskbar = false;
			this.Text = "Scale Config Data";
			this.Load += new System.EventHandler(this.ScaleNet4ConfigDialog_Load);
			this.ResumeLayout(false);
		}
		#endregion
	}
}
