/*
 * Edits one scale's configuration in a tabbed dialog, and can send it to scales, save it to a
 * binary file, dump it as text or reload it from a file. On Load, IniForm snapshots m_ScaleConfig
 * into m_ScaleConfigBak and sorts the setup's general fields into per-page lists by their page
 * flag. It shows a tab only when that tab's list has fields, and builds each tab around a
 * FieldEditPanelCustom. The panels read values through fieldEditPanel_OnGetValue and write edits
 * back through the three value-changed callbacks, which convert between display form and the
 * config's data block, ROM switch bytes and PLU file bytes. The caller must set m_SlpClient and
 * m_ScaleConfig before the form loads.
 */
using System;
using System.Drawing;
using System.IO;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.AppLogic;
using Teltavik.Slp.Setup;
using Teltavik.Slp.SlpClientTools;
using Teltavik.Slp.Utils;
using Teltavik.Slp.UI.WinControls;
using Teltavik.Slp.Resource;

namespace Teltavik.Slp.SlpAdvanceTools
{
	/// <summary>
	/// Summary description for ScaleConfigDialog.
	/// </summary>
	public class ScaleConfigDialog : Teltavik.Slp.UI.WinControls.FormEx
	{
		private Teltavik.Slp.UI.WinControls.TabEx tabControl1;
		private Teltavik.Slp.UI.WinControls.ButtonEx buttonClose;
		private Teltavik.Slp.UI.WinControls.ButtonEx buttonSend2Scale;
		private Teltavik.Slp.UI.WinControls.ButtonEx buttonResetValues;
		private Teltavik.Slp.UI.WinControls.ButtonEx buttonDump2File;
	
		/// <summary>
		/// Client connection used for the permission lookup on Load, operation-support checks,
		/// database updates, sending and event logging.
		/// </summary>
		public SlpClient m_SlpClient;
		/// <summary>
		/// Working configuration that every panel callback reads and writes; it must be assigned
		/// before the form is shown.
		/// </summary>
		public SlpScaleConfig m_ScaleConfig = null;
		/// <summary>
		/// Snapshot taken by IniForm before any editing; DoResetValues copies it back into
		/// m_ScaleConfig.
		/// </summary>
		public SlpScaleConfig m_ScaleConfigBak = null;
		/// <summary>
		/// When set, GetIpAddress takes the address from here instead of decoding it from the
		/// config data.
		/// </summary>
		public SlpScaleSts			m_SlpScaleSts;
		private SlpSetupScaleConfig m_SlpSetupScaleConfig = null;
		/// <summary>
		/// Send to Scale is enabled only while this is true, together with the modify permission
		/// and DIRECT_STORE support.
		/// </summary>
		public bool m_bMaster = true;
		/// <summary>
		/// Overwritten on Load from the user's permission for the ScaleConfig table; when false,
		/// RefreshButtons disables every panel input.
		/// </summary>
		public bool m_bIsModifyData = true;
		public int m_nDataSetId = -1;
		public TabPage PagePluFile;
		public TabPage PagePluFile01;
		public TabPage PageRomSwitch1;
		public TabPage PageRomSwitch2;
		public TabPage PageCassette;
		public TabPage PageTcpIpSet;
		public TabPage PageSetup1;
		public TabPage PageSetup2;
		/// <summary>
		/// Cassette number parsed by btEdit_Click from the Selected Cassette box; it is 0 when the
		/// box does not hold an integer.
		/// </summary>
		private int m_nSelectedCassetteNo;
		public TabPage PageMisc;
		public TabPage PageProgramSelect;
		/// <summary>
		/// Holds one SlpFieldOffset (id and original sequence number) for each FUNC_KEY_1
		/// expansion, and the same list object is handed to every panel.
		/// </summary>
		private ArrayList m_aFieldOffset = new ArrayList();
		/// <summary>
		/// Sequence number of the FUNC_KEY_1 field at expansion time; the generated flag fields map
		/// to byte index seqNo minus this base.
		/// </summary>
		private int m_nFuncKeyFlagsSeqNo = 0;
		/// <summary>
		/// Set by GetIpAddress just before a dump or save; DumpFile prints it in the report title.
		/// </summary>
		private string m_sIpAdrr = "";

		
		private Teltavik.Slp.SlpClientTools.FieldEditPanelCustom editPanelRomSwitch1;
		private Teltavik.Slp.SlpClientTools.FieldEditPanelCustom editPanelRomSwitch2;
		private Teltavik.Slp.SlpClientTools.FieldEditPanelCustom editPanelPluFile;
		private Teltavik.Slp.SlpClientTools.FieldEditPanelCustom editPanelPluFile01;
		private Teltavik.Slp.SlpClientTools.FieldEditPanelCustom editPanelProgSel;
		private Teltavik.Slp.SlpClientTools.FieldEditPanelCustom editPanelMiscSet;
		private Teltavik.Slp.SlpClientTools.FieldEditPanelCustom editPanelTcpIpSet;
		private Teltavik.Slp.SlpClientTools.FieldEditPanelCustom editPanelSetup1;
		private Teltavik.Slp.SlpClientTools.FieldEditPanelCustom editPanelSetup2;

		/// <summary>
		/// Tab visibility flags, recomputed by IniForm before InitializeTabPage reads them.
		/// </summary>
		public bool TcpIpSetPage = true;
		public bool SetupPage = true;
		public bool MiscPage = true;
		public bool PLUFileSelectionPage = true;
		public bool RomSwitchSetPage = true;
		public bool ProgramSelectPage = true;
		public bool CassettePage = true;
		
		/// <summary>
		/// Layout constants for the hand-built cassette page, in pixels.
		/// </summary>
		private const int nStartPostionX = 4;
		private const int nStartPostionY = 4;
		private const int nSpacing = 20;
		private const int nLabelSizeW = 200;
		private const int nLabelSizeH = 29;
		private const int nValueSizeW = 80;
		private const int nValueSizeH = 24;

		/// <summary>
		/// Field lists feeding the panels; the 1 and 2 variants hold the two halves when a page is
		/// too long for one tab.
		/// </summary>
		private SlpFieldList		m_aPluFielSelect = new SlpFieldList();
		private SlpFieldList		m_aPluFielSelect01 = new SlpFieldList();
		private SlpFieldList		m_aTcpIpSettings = new SlpFieldList();
		private SlpFieldList		m_aProgSelect = new SlpFieldList();
		private SlpFieldList		m_aSetupModeSettings = new SlpFieldList();
		private SlpFieldList		m_aSetupModeSettings1 = new SlpFieldList();
		private SlpFieldList		m_aSetupModeSettings2 = new SlpFieldList();
		private SlpFieldList		m_aMiscSettings = new SlpFieldList();
		private SlpFieldList		m_aRomSwitch1 = new SlpFieldList();
		private SlpFieldList		m_aRomSwitch2 = new SlpFieldList();

		private System.Windows.Forms.ImageList imageList1;
		private System.ComponentModel.IContainer components;
		private Teltavik.Slp.UI.WinControls.ButtonEx buttonSaveData;
		private Teltavik.Slp.UI.WinControls.ButtonEx buttonLoadData;

		public ScaleConfigDialog()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// Must follow InitializeComponent because it walks the controls created there.
			ResourceManage.ChangeControlText(this.Controls);

		}

		protected override void Dispose( bool disposing )
		{
			// Releases the designer's component container, which owns imageList1, only on an
			// explicit dispose.
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ScaleConfigDialog));
			this.tabControl1 = new TabEx();
			this.buttonClose = new ButtonEx();
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.buttonDump2File = new ButtonEx();
			this.buttonResetValues = new ButtonEx();
			this.buttonSend2Scale = new ButtonEx();
			this.buttonSaveData = new ButtonEx();
			this.buttonLoadData = new ButtonEx();
			this.SuspendLayout();
			// 
			// tabControl1
			// 
			this.tabControl1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
			this.tabControl1.ItemSize = new System.Drawing.Size(0, 16);
			this.tabControl1.Location = new System.Drawing.Point(7, 7);
			this.tabControl1.Multiline = true;
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.Size = new System.Drawing.Size(633, 637);
			this.tabControl1.TabIndex = 0;
			// 
			// buttonClose
			// 
			this.buttonClose.BackImage = null;
			this.buttonClose.ButtonType = ((Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes)(((Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.IS_RECT | Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.IF_TEXT) 
				| Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.AA_CLOSE)));
			this.buttonClose.Image = ((System.Drawing.Image)(resources.GetObject("buttonClose.Image")));
			this.buttonClose.Location = new System.Drawing.Point(560, 650);
			this.buttonClose.Name = "buttonClose";
			this.buttonClose.Size = new System.Drawing.Size(62, 30);
			this.buttonClose.TabIndex = 5;
			this.buttonClose.Text = "Close";
			this.buttonClose.UseVisualStyleBackColor = false;
			this.buttonClose.Click += new System.EventHandler(this.buttonClose_Click);
			// 
			// imageList1
			// 
			this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
			this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
			this.imageList1.Images.SetKeyName(0, "");
			this.imageList1.Images.SetKeyName(1, "");
			this.imageList1.Images.SetKeyName(2, "");
			this.imageList1.Images.SetKeyName(3, "");
			// 
			// buttonDump2File
			// 
			this.buttonDump2File.BackImage = null;
			this.buttonDump2File.ButtonType = ((Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes)(((Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.IS_RECT | Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.IF_TEXT) 
				| Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.AA_DUMP)));
			this.buttonDump2File.Image = ((System.Drawing.Image)(resources.GetObject("buttonDump2File.Image")));
			this.buttonDump2File.Location = new System.Drawing.Point(453, 650);
			this.buttonDump2File.Name = "buttonDump2File";
			this.buttonDump2File.Size = new System.Drawing.Size(62, 30);
			this.buttonDump2File.TabIndex = 8;
			this.buttonDump2File.Text = "&Dump to file ...";
			this.buttonDump2File.UseVisualStyleBackColor = false;
			this.buttonDump2File.Click += new System.EventHandler(this.buttonDump2File_Click);
			// 
			// buttonResetValues
			// 
			this.buttonResetValues.BackImage = null;
			this.buttonResetValues.ButtonType = ((Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes)(((Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.IS_RECT | Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.IF_TEXT) 
				| Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.AA_UNDO)));
			this.buttonResetValues.Image = ((System.Drawing.Image)(resources.GetObject("buttonResetValues.Image")));
			this.buttonResetValues.Location = new System.Drawing.Point(240, 650);
			this.buttonResetValues.Name = "buttonResetValues";
			this.buttonResetValues.Size = new System.Drawing.Size(62, 30);
			this.buttonResetValues.TabIndex = 9;
			this.buttonResetValues.Text = "&Reset Values";
			this.buttonResetValues.UseVisualStyleBackColor = false;
			this.buttonResetValues.Click += new System.EventHandler(this.buttonResetValues_Click);
			// 
			// buttonSend2Scale
			// 
			this.buttonSend2Scale.BackImage = null;
			this.buttonSend2Scale.ButtonType = ((Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.AA_TABLE | (Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.IS_RECT | Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.AA_CONFIRM)));
			this.buttonSend2Scale.Image = ((System.Drawing.Image)(resources.GetObject("buttonSend2Scale.Image")));
			this.buttonSend2Scale.Location = new System.Drawing.Point(347, 650);
			this.buttonSend2Scale.Name = "buttonSend2Scale";
			this.buttonSend2Scale.Size = new System.Drawing.Size(62, 30);
			this.buttonSend2Scale.TabIndex = 10;
			this.buttonSend2Scale.Text = "S&end to Scale...";
			this.buttonSend2Scale.UseVisualStyleBackColor = false;
			this.buttonSend2Scale.Click += new System.EventHandler(this.buttonSend2Scale_Click);
			// 
			// buttonSaveData
			// 
			this.buttonSaveData.BackImage = null;
			this.buttonSaveData.ButtonType = ((Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes)(((Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.IS_RECT | Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.IF_TEXT) 
				| Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.AA_PICTURE_S)));
			this.buttonSaveData.Image = ((System.Drawing.Image)(resources.GetObject("buttonSaveData.Image")));
			this.buttonSaveData.Location = new System.Drawing.Point(133, 650);
			this.buttonSaveData.Name = "buttonSaveData";
			this.buttonSaveData.Size = new System.Drawing.Size(62, 30);
			this.buttonSaveData.TabIndex = 11;
			this.buttonSaveData.Text = "&Save Data...";
			this.buttonSaveData.UseVisualStyleBackColor = false;
			this.buttonSaveData.Click += new System.EventHandler(this.buttonSaveData_Click);
			// 
			// buttonLoadData
			// 
			this.buttonLoadData.BackImage = null;
			this.buttonLoadData.ButtonType = ((Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes)(((Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.IS_RECT | Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.IF_TEXT) 
				| Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.AA_DATA_FLOW)));
			this.buttonLoadData.Image = ((System.Drawing.Image)(resources.GetObject("buttonLoadData.Image")));
			this.buttonLoadData.Location = new System.Drawing.Point(27, 650);
			this.buttonLoadData.Name = "buttonLoadData";
			this.buttonLoadData.Size = new System.Drawing.Size(62, 30);
			this.buttonLoadData.TabIndex = 12;
			this.buttonLoadData.Text = "&Load Data...";
			this.buttonLoadData.UseVisualStyleBackColor = false;
			this.buttonLoadData.Click += new System.EventHandler(this.buttonLoadData_Click);
			// 
			// ScaleConfigDialog
			// 
			this.ClientSize = new System.Drawing.Size(652, 692);
			this.Controls.Add(this.buttonLoadData);
			this.Controls.Add(this.buttonSaveData);
			this.Controls.Add(this.buttonSend2Scale);
			this.Controls.Add(this.buttonResetValues);
			this.Controls.Add(this.buttonDump2File);
			this.Controls.Add(this.buttonClose);
			this.Controls.Add(this.tabControl1);
			this.Font = new System.Drawing.Font("Tahoma", 9F);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "ScaleConfigDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Scale Configuration Dialog";
			this.Load += new System.EventHandler(this.ScaleConfigDialog_Load);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Cassettes are cleared before the copy, and DoCopyScaleConfigData rebuilds them from the
		/// backup's cassette comms fields.
		/// </summary>
		private void DoResetValues()
		{
			m_ScaleConfig.m_aCassette.Clear();
			DoCopyScaleConfigData(m_ScaleConfig, m_ScaleConfigBak);
			// Panels only show new values after this refresh.
			UpdateEditPanels();
		}

		private void buttonClose_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		/// <summary>
		/// The order is required. The backup is taken before any edit, and CassettePage is computed
		/// before InitializeArrayList because that method reads it to set cassette fields' edit
		/// flags. The page lists are filled before the Check methods test them for emptiness, and
		/// they are sorted before InitializeTabPage splits and binds them. Load from file calls
		/// this again, so the backup then holds the loaded values.
		/// </summary>
		private void IniForm()
		{		
			// The backup is built on this same setup object, so both configs share one field
			// definition set.
			m_SlpSetupScaleConfig = m_ScaleConfig.m_ScaleConfigSetup;
			m_ScaleConfigBak = new SlpScaleConfig(m_SlpSetupScaleConfig);
			DoCopyScaleConfigData(m_ScaleConfigBak, m_ScaleConfig);
			CassettePage = CheckCassette();
			InitializeArrayList();
			GetPluFileList();
			TcpIpSetPage = CheckTcpIp();		
			SetupPage = CheckSetupMode();		
			MiscPage = CheckMiscSet();		
			PLUFileSelectionPage = CheckPluFile();
			RomSwitchSetPage = CheckRomSwitch();
			ProgramSelectPage = CheckProgramSelect();
			SortAllFields();
			InitializeTabPage();
			RefreshButtons();
		}
		
		private void ScaleConfigDialog_Load(object sender, System.EventArgs e)
		{
			// The permission setting is cast straight to bool.
			m_bIsModifyData = (bool)m_SlpClient.m_UserSettings.m_aDataPermissions.GetSetting((int)SlpDataTableId.ScaleConfig);
			StartPosition = FormStartPosition.CenterParent;
			MaximizeBox = false;
			MinimizeBox = false;
			IniForm();
		}

		/// <summary>
		/// Tabs are appended in a fixed order (TCP/IP, Setup, Program Select, PLU, Cassette, Misc,
		/// ROM switch), and only for flags IniForm left true.
		/// </summary>
		private void InitializeTabPage()
		{

			if(TcpIpSetPage)
			{
				PageTcpIpSet = new TabPage(ResourceManage.GetString("TCP/IP Settings"));
				editPanelTcpIpSet = new FieldEditPanelCustom();
				AddTabPage(PageTcpIpSet, editPanelTcpIpSet, m_aTcpIpSettings, 2);
				// Walks panel, then group, then control. Only controls whose runtime type name
				// ends in exactly "Label" stay enabled, so the TCP/IP tab is read-only whatever
				// the permission.
				foreach(Control cPanel in editPanelTcpIpSet.Controls)
				{
					foreach(Control cGroup in cPanel.Controls)
					{
						foreach(Control c in cGroup.Controls)
						{
							string[] strArray = c.GetType().ToString().Split('.');
							if(strArray[strArray.Length -1] != "Label" && strArray[strArray.Length -1] != "Label")
							{
								c.Enabled = false;
							}
						}
					}
				}
			}

			
			if(SetupPage)
			{
				// More than 32 displayed-and-enabled setup fields gives two tabs; for example 40
				// such fields produce Setup Mode Settings #1 and #2.
				if(DisItemsCount(m_aSetupModeSettings) <= 32)
				{
					PageSetup1 = new TabPage(ResourceManage.GetString("Setup Mode Settings"));
					editPanelSetup1 = new FieldEditPanelCustom();
					AddTabPage(PageSetup1, editPanelSetup1, m_aSetupModeSettings, 2);
				}
				else
				{
					// Splits the sorted m_aSetupModeSettings into the two halves, so SortAllFields
					// must already have run.
					GetFromSetupModeSetList();
					PageSetup1 = new TabPage(ResourceManage.GetString("Setup Mode Settings #1"));
					editPanelSetup1 = new FieldEditPanelCustom();
					AddTabPage(PageSetup1, editPanelSetup1, m_aSetupModeSettings1, 2);
					PageSetup2 = new TabPage(ResourceManage.GetString("Setup Mode Settings #2"));
					editPanelSetup2 = new FieldEditPanelCustom();
					AddTabPage(PageSetup2, editPanelSetup2, m_aSetupModeSettings2, 2);
				}
			}			

			if(ProgramSelectPage)
			{
				PageProgramSelect = new TabPage(ResourceManage.GetString("Program Select (B09)"));
				editPanelProgSel = new FieldEditPanelCustom();
				AddTabPage(PageProgramSelect, editPanelProgSel, m_aProgSelect, 2);
			}

			if(PLUFileSelectionPage)
			{
				if(m_aPluFielSelect01 != null)
				{
					PagePluFile = new TabPage(ResourceManage.GetString("Plu File selection(B08) #1"));
				}
				else
				{
					PagePluFile = new TabPage(ResourceManage.GetString("Plu File selection(B08)")); 
				}
				editPanelPluFile = new FieldEditPanelCustom();
				AddTabPage(PagePluFile, editPanelPluFile, m_aPluFielSelect, 2);
				if(m_aPluFielSelect01 != null)
				{
					// Reuses PagePluFile for the second tab, so after this the field refers to the
					// #2 page.
					PagePluFile = new TabPage(ResourceManage.GetString("Plu File selection(B08) #2")); 
					editPanelPluFile01 = new FieldEditPanelCustom();
					AddTabPage(PagePluFile, editPanelPluFile01, m_aPluFielSelect01, 2);
				}
			}

			if(CassettePage)
			{
				// Built by hand instead of with a FieldEditPanelCustom, because each cassette row
				// needs its own Edit button.
				CreateCassettePage();
			}
			
			if(MiscPage)
			{
				PageMisc = new TabPage(ResourceManage.GetString("Misc. Settings"));
				editPanelMiscSet = new FieldEditPanelCustom();
				AddTabPage(PageMisc, editPanelMiscSet, m_aMiscSettings, 2);
			}

			if(RomSwitchSetPage)
			{
				// Uses two tabs when the displayed-and-enabled ROM switch fields exceed half of
				// m_nRomSwitchSize; for example, size 64 with 40 such fields gives two pages. The
				// single-page case binds the setup's own list directly.
				if(DisItemsCount(this.m_SlpSetupScaleConfig.m_aRomSwitchFields) <= this.m_SlpSetupScaleConfig.m_nRomSwitchSize /2)
				{
					PageRomSwitch1 = new TabPage(ResourceManage.GetString("ROM Switch Settings"));
					editPanelRomSwitch1 = new FieldEditPanelCustom();
					AddTabPage(PageRomSwitch1, editPanelRomSwitch1, m_SlpSetupScaleConfig.m_aRomSwitchFields, 2);
				}
				else
				{
					GetFromRomSwitchList();
					PageRomSwitch1 = new TabPage(ResourceManage.GetString("ROM Switch Settings #1"));
					editPanelRomSwitch1 = new FieldEditPanelCustom();
					AddTabPage(PageRomSwitch1, editPanelRomSwitch1, m_aRomSwitch1, 2);
					PageRomSwitch2 = new TabPage(ResourceManage.GetString("ROM Switch Settings #2"));
					editPanelRomSwitch2 = new FieldEditPanelCustom();
					AddTabPage(PageRomSwitch2, editPanelRomSwitch2, m_aRomSwitch2, 2);
				}
			}
		}

		/// <summary>
		/// The cassette tab needs all four conditions: some cassette block holds data, the setup
		/// defines cassette fields, the setup's cassette count is positive, and the model is BC400
		/// or a non-China BC4000 according to SlpUtils.
		/// </summary>
		private bool CheckCassette()
		{
			bool bSts1 = false;//Cassette data
			bool bSts2 = false;//ConfigCassetteFields
			bool bSts3 = false;//Cassette No exists!
			bool bSts4 = false;//BC400 or non-China BC4000

			bSts4 = (m_ScaleConfig.m_ScaleConfigSetup.m_nModel == SlpScaleModel.SLP_MODEL_BC400) || SlpUtils.IsNonChinaBc4000(m_ScaleConfig.m_ScaleConfigSetup.m_nModel);
						
			foreach(SlpDataBlock dataBlock in m_ScaleConfig.m_aCassette)
			{
				if(dataBlock.m_aData.Count > 0)
				{
					bSts1 = true;
					break;
				}
			}
			if(m_ScaleConfig.m_ScaleConfigSetup.m_aCassetteFields.m_aFields.Count  > 0)
			{
				bSts2 = true;
			}
			if(m_ScaleConfig.m_ScaleConfigSetup.m_nNumCassettes > 0)
			{
				bSts3 = true;
			}
			// Non-short-circuit &, but every operand is an already computed bool, so the result is
			// the same as with &&.
			return bSts1 & bSts2 & bSts3 & bSts4;
		}

		/// <summary>
		/// Unlike the other checks, this one reads the setup's ROM switch list directly, because
		/// ROM switch fields are not sorted into page lists by InitializeArrayList.
		/// </summary>
		private bool CheckRomSwitch()
		{
			bool bSts = false;

			if( m_ScaleConfig.m_ScaleConfigSetup.m_aRomSwitchFields.m_aFields.Count > 0)
			{
				bSts = true;
			}
			return bSts;
		}

		/// <summary>
		/// This check and the three after it only report whether InitializeArrayList put anything
		/// into their page list.
		/// </summary>
		private bool CheckTcpIp()
		{
			bool bSts = false;
			if(m_aTcpIpSettings.m_aFields.Count > 0)
			{
				bSts = true;
			}
			return bSts;
		}

		private bool CheckSetupMode()
		{
			bool bSts = false;
			if(m_aSetupModeSettings.m_aFields.Count > 0)
			{
				bSts = true;
			}
			return bSts;
		}

		private bool CheckMiscSet()
		{
			bool bSts = false;
			if(m_aMiscSettings.m_aFields.Count > 0)
			{
				bSts = true;
			}
			return bSts;
		}

		/// <summary>
		/// Depends on GetPluFileList having filled the list first.
		/// </summary>
		private bool CheckPluFile()
		{
			bool bSts = false;
			if(m_aPluFielSelect.m_aFields.Count >0)
			{
				bSts = true;
			}
			return bSts;
		}
	
		private bool CheckProgramSelect()
		{
			bool bSts = false;
			if(m_aProgSelect.m_aFields.Count >0)
			{
				bSts = true;
			}
			return bSts;
		}

		/// <summary>
		/// Rows are laid out 31 pixels apart at y = 4 + 31 × (n + 1), so cassette 1 sits at y 66
		/// and cassette 2 at y 97, below the selected-cassette row at y 4 and the header row at y
		/// 38. Headers, the text box and each row's number label get TabIndex 0, while the
		/// label-number label and the Edit button get the cassette number. GetLabelObject and
		/// btEdit_Click depend on that mapping.
		/// </summary>
		private void CreateCassettePage()
		{
			PageCassette = new TabPage("Cassette Settings");
			tabControl1.TabPages.Add(PageCassette);
			LabelTitleEx labelCassetteNo1 = new LabelTitleEx();
			labelCassetteNo1.Text = "Selected Cassette:";
			labelCassetteNo1.TabIndex = 0;
			labelCassetteNo1.Location = new Point(nStartPostionX, nStartPostionY);
			labelCassetteNo1.Size = new Size(nLabelSizeW, nLabelSizeH);
			PageCassette.Controls.Add(labelCassetteNo1);

			LabelTitleEx labelCassetteNo2 = new LabelTitleEx();
			labelCassetteNo2.Text = "Cassette No:";
			labelCassetteNo2.TabIndex = 0;
			labelCassetteNo2.Location = new Point(nStartPostionX, nStartPostionY + 34);
			labelCassetteNo2.Size = new Size(nLabelSizeW, nLabelSizeH);
			PageCassette.Controls.Add(labelCassetteNo2);


			//Add label to display Lable No
			LabelTitleEx LableLabelNo = new LabelTitleEx();
			LableLabelNo.Text = "Label No:";
			LableLabelNo.TabIndex = 0;
			LableLabelNo.Location = new Point(nStartPostionX + nLabelSizeW, nStartPostionY + 34);
			LableLabelNo.Size = new Size(nLabelSizeW, nLabelSizeH);
			PageCassette.Controls.Add(LableLabelNo);
			

			//Add value to display SelectedCassette
			TextBox textBoxSelectedCassette = new TextBox();
			textBoxSelectedCassette.Name = "txtSelectedCassette";
			// Starts from the config's SELECTED_CASSETTE value; the box is editable only with
			// modify permission.
			textBoxSelectedCassette.Text =  System.Convert.ToString(m_ScaleConfig.m_Data.GetObjectValue((int)CONFIG_FIELDS.SELECTED_CASSETTE));
			textBoxSelectedCassette.TabIndex = 0;
			textBoxSelectedCassette.Location = new Point(nStartPostionX + nLabelSizeW, nStartPostionY);
			textBoxSelectedCassette.Size = new Size(nValueSizeW, nValueSizeH);
			textBoxSelectedCassette.Enabled = m_bIsModifyData;
			textBoxSelectedCassette.TextChanged += new EventHandler(txtSelectedCassette_TextChanged);
			PageCassette.Controls.Add(textBoxSelectedCassette);


			for(int i = 0; i< m_ScaleConfig.m_aCassette.Count; i++)
			{
				int nCassetteNo = i + 1;
				LabelTitleEx label = new LabelTitleEx();
				label.Text = nCassetteNo.ToString();
				label.TabIndex = 0;
				label.Location = new Point(nStartPostionX, nStartPostionY + 31 * (nCassetteNo+1));
				label.Size = new Size(nLabelSizeW, nLabelSizeH);
				PageCassette.Controls.Add(label);
				
				//Add value to display label No
				LabelTitleEx labelLabelNo = new LabelTitleEx();
				// Shows the LABEL_NO value of cassette n; OpenCassetteEdit rewrites this text
				// after an accepted edit.
				labelLabelNo.Text = System.Convert.ToString(((SlpDataBlock)m_ScaleConfig.m_aCassette[nCassetteNo-1]).GetObjectValue((int)CONFIG_FIELDS.LABEL_NO)); 
				labelLabelNo.TabIndex = nCassetteNo ;
				labelLabelNo.Location = new Point(nStartPostionX + nLabelSizeW, nStartPostionY + 31 * (nCassetteNo+1));
				labelLabelNo.Size = new Size(nLabelSizeW, nLabelSizeH);
				PageCassette.Controls.Add(labelLabelNo);


				//Add button to edit the Cassette data
				ButtonEx buttonEdit = new ButtonEx();
				buttonEdit.ButtonType = ButtonEx.ButtonTypes.IF_TEXT | ButtonEx.ButtonTypes.IS_RECT | ButtonEx.ButtonTypes.AA_EXPAND;
				buttonEdit.Name = "btEdit" + nCassetteNo.ToString();
				buttonEdit.Text = "Edit...";
				buttonEdit.TabIndex = nCassetteNo ;
				buttonEdit.Location = new Point(nStartPostionX + nLabelSizeW*2, nStartPostionY + 31 * (nCassetteNo+1));
				buttonEdit.Size = new Size(62, 30);
				buttonEdit.Click += new EventHandler(btEdit_Click);
				PageCassette.Controls.Add(buttonEdit);
			}			
		}

		/// <summary>
		/// Returns the first LabelTitleEx whose TabIndex matches. For n ≥ 1 that is the
		/// label-number label of cassette n, because number labels and headers carry TabIndex 0.
		/// Returns null when none matches.
		/// </summary>
		private LabelTitleEx GetLabelObject(TabPage page, int nTabIndex)
		{
			foreach( Control c in page.Controls )
			{
				if( c is LabelTitleEx )
				{
					if(c.TabIndex == nTabIndex)
					{
						return (LabelTitleEx)c;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Ignores text that is not an integer or falls outside 1..cassette count; with 3
		/// cassettes, "4" does nothing and "2" loads cassette 2. The handler only copies cassette
		/// values into the setup pages and does not write the typed number into SELECTED_CASSETTE.
		/// </summary>
		private void txtSelectedCassette_TextChanged(object sender, System.EventArgs e)
		{
			foreach( Control c in PageCassette.Controls )
			{
				if(c.Name == "txtSelectedCassette")
				{
					int nSelectedCassetteNo;
					if(!int.TryParse(((TextBox)c).Text.Trim(), out nSelectedCassetteNo))
						return;
					if(nSelectedCassetteNo > m_ScaleConfig.m_aCassette.Count || nSelectedCassetteNo < 1)
						return;
					UpdaCassetteData(nSelectedCassetteNo);
					break;
				}
			}
		}

		/// <summary>
		/// For each cassette field whose id also exists among the general fields, copies the
		/// selected cassette's non-null value into the main data block, then refreshes the panels
		/// so the setup pages show that cassette's values.
		/// </summary>
		private void UpdaCassetteData(int nSelectCassetteNo)
		{
			bool bCommsField = false;
			SlpDataBlock dataTmp = (SlpDataBlock)m_ScaleConfig.m_aCassette[nSelectCassetteNo - 1];
			foreach(SlpField field in m_ScaleConfig.m_ScaleConfigSetup.m_aCassetteFields.m_aFields)
			{
				foreach(SlpField commsField in m_ScaleConfig.m_ScaleConfigSetup.m_aGeneralFields.m_aFields)
				{
					if(commsField.m_nId == field.m_nId)
					{
						bCommsField = true;
						break;
					}
				}		
				if(bCommsField == true)
				{
					if(dataTmp.GetObjectValue(field.m_nId) != null ) 
					{
						m_ScaleConfig.m_Data.SetValue(field.m_nId, dataTmp.GetObjectValue(field.m_nId));
					}
					// Reset after every match so the next cassette field starts unmatched.
					bCommsField = false;
				}
			}
		
			UpdateEditPanels();
		}

		/// <summary>
		/// The reverse of UpdaCassetteData, writing main-data values for shared ids into the first
		/// cassette only. It does nothing when there are no cassettes. DoSendToScale calls it for
		/// China BC4000 models before storing.
		/// </summary>
		private void CopySetupPageToCassette()
		{
			bool bCommsField = false;
			if(m_ScaleConfig.m_aCassette.Count == 0)
				return;
			SlpDataBlock dataTmp = (SlpDataBlock)m_ScaleConfig.m_aCassette[0];
			foreach(SlpField field in m_ScaleConfig.m_ScaleConfigSetup.m_aCassetteFields.m_aFields)
			{
				foreach(SlpField commsField in m_ScaleConfig.m_ScaleConfigSetup.m_aGeneralFields.m_aFields)
				{
					if(commsField.m_nId == field.m_nId)
					{
						bCommsField = true;
						break;
					}
				}		
				if(bCommsField == true)
				{
					dataTmp.SetValue(field.m_nId, m_ScaleConfig.m_Data.GetObjectValue(field.m_nId));
					bCommsField = false;
				}
			}
		}

		/// <summary>
		/// TryParse sets m_nSelectedCassetteNo to 0 when the text is not a number, so no row then
		/// counts as the selected cassette.
		/// </summary>
		private void btEdit_Click(object sender, System.EventArgs e)
		{
			foreach( Control c in PageCassette.Controls )
			{
				if(c.Name == "txtSelectedCassette")
				{
					int.TryParse(((TextBox)c).Text.Trim(), out m_nSelectedCassetteNo);
					break;
				}
			}

			// Finds the row by the focused control with a positive TabIndex. This relies on the
			// clicked Edit button holding focus and on its TabIndex being its cassette number.
			foreach( Control c in PageCassette.Controls )
			{
				if(c.TabIndex > 0)
				{
					if(c.Focused)
					{
						OpenCassetteEdit(c.TabIndex, m_nSelectedCassetteNo);
						return;
					}
				}
			}
		}
  
		/// <summary>
		/// The editor works on the live cassette block. dataTmp keeps a copy of its entries so that
		/// a cancel can put the old block back.
		/// </summary>
		private void OpenCassetteEdit(int nSelected, int nSelectedCassetteNo)
		{
			// Cassette Settings
			EditCassette cassetteEdit = new EditCassette();
			cassetteEdit.nCassetteNo = nSelected;
			cassetteEdit.m_ScaleConfig = m_ScaleConfig;
			cassetteEdit.m_bIsModifyData = m_bIsModifyData;
	        
			SlpDataBlock dataTmp = new SlpDataBlock();

			cassetteEdit.m_dataCassette = (SlpDataBlock)m_ScaleConfig.m_aCassette[nSelected - 1];
			int nTemp = 0;

			// Copies Count non-null entries, scanning integer keys upward and stepping past null
			// slots with nTemp. For example, with keys 0, 1 and 3, i = 2 finds slot 2 empty, moves
			// nTemp to 1 and copies slot 3.
			for(int i = 0; i < cassetteEdit.m_dataCassette.m_aData.Count; i++)
			{
				bool bGetValue = false;
				while(!bGetValue)
				{
					if(cassetteEdit.m_dataCassette.m_aData[i + nTemp] != null)
					{
						dataTmp.m_aData[i + nTemp] =cassetteEdit.m_dataCassette.m_aData[i + nTemp];
						bGetValue = true;
					}
					else
					{
						nTemp ++;
					}
				}
			}

			cassetteEdit.ShowDialog(); 
			if(cassetteEdit.bIsOk)
			{
				// After OK, the row's label-number text is updated. The main data is reloaded only
				// when the edited cassette is the one selected in the text box.
				LabelTitleEx c = GetLabelObject(this.PageCassette, nSelected);
				if(c!= null)
					c.Text = System.Convert.ToString(cassetteEdit.m_nLabelNo);

				if(nSelected == nSelectedCassetteNo)
				{
					UpdaCassetteData(nSelectedCassetteNo);
				}
			}
			else
			{
				// After cancel, the slot gets the pre-edit snapshot, which discards whatever the
				// editor changed in the live block.
				m_ScaleConfig.m_aCassette.RemoveAt(nSelected - 1);
				m_ScaleConfig.m_aCassette.Insert(nSelected - 1, dataTmp);
			}
		}

		private void buttonResetValues_Click(object sender, System.EventArgs e)
		{
			System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
			DoResetValues();
			System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
		}

		/// <summary>
		/// Copies source into target in four independent try blocks, so a failure in one part shows
		/// a message and the remaining parts are still copied.
		/// </summary>
		private void DoCopyScaleConfigData(SlpScaleConfig scaleConfigTarget, SlpScaleConfig scaleConfigSource)
		{	
			try
			{
				// Each target cassette is rebuilt holding only the cassette comms fields, read as
				// numeric values.
				scaleConfigTarget.m_aCassette.Clear();
				foreach(SlpDataBlock source in scaleConfigSource.m_aCassette)
				{
					SlpDataBlock dataTmp = new SlpDataBlock();
					foreach(ScaleConfigCommsField field in scaleConfigSource.m_ScaleConfigSetup.m_aCassetteCommsFields)
					{
						int nTemp = source.GetNumericValue(field.m_nFieldId);
						dataTmp.SetValue(field.m_nFieldId, nTemp);
					}

					scaleConfigTarget.m_aCassette.Add(dataTmp);
				}
			}
			catch(Exception ex)
			{
				MessageBox.Show(ResourceManage.GetString("CopyScaleConfigCassetteErr") + ex.Message.ToString(), SlpApp.theApp.sSoftName);
			}			

			
			try
			{
				int nTemp = 0;
				// Uses the same gap-skipping key walk as OpenCassetteEdit to copy Count non-null
				// entries.
				for(int i = 0; i < scaleConfigSource.m_Data.m_aData.Count; i++)
				{

					bool bGetValue = false;
					while(!bGetValue)
					{
						if(scaleConfigSource.m_Data.m_aData[i + nTemp] != null)
						{
							
							// Array values are copied into new byte arrays, so the target and
							// source do not share arrays. This matters because the FUNC_KEY_1
							// handler writes single bytes into the stored array. An array value of
							// any other element type would fail this cast.
							if(scaleConfigSource.m_Data.m_aData[i + nTemp].GetType().IsArray)
							{
								byte[] sourceArray = (byte[])scaleConfigSource.m_Data.m_aData[i + nTemp];
								byte[] desArray = new byte[sourceArray.Length];
								for(int j =0; j < sourceArray.Length; j ++)
								{
									desArray[j] = sourceArray[j];
								}

								scaleConfigTarget.m_Data.m_aData[i + nTemp] = desArray;
							}
							else
							{
								scaleConfigTarget.m_Data.m_aData[i + nTemp] = scaleConfigSource.m_Data.m_aData[i + nTemp];
							}
						
							bGetValue = true;
						}
						else
						{
							nTemp ++;
						}
					}
				}
			}
			catch(Exception ex)
			{
				MessageBox.Show(ResourceManage.GetString("CopyScaleConfigDataErr") + ex.Message.ToString(), SlpApp.theApp.sSoftName);
			}	
			
			try
			{
				// Element-wise copy into the target's existing array; a shorter target array ends
				// in the caught exception.
				for(int i = 0; i < scaleConfigSource.m_aRomSwitches.Length; i++)
				{
					
					scaleConfigTarget.m_aRomSwitches[i] = scaleConfigSource.m_aRomSwitches[i];
				}
			}
			catch(Exception ex)
			{
				MessageBox.Show(ResourceManage.GetString("CopyScaleConfigRomSwitchesErr") + ex.Message.ToString(), SlpApp.theApp.sSoftName);
			}

			try
			{
				for(int i = 0; i < scaleConfigSource.m_aPluFile.Length; i++)
				{
					scaleConfigTarget.m_aPluFile[i] = scaleConfigSource.m_aPluFile[i];
				}
			}
			catch(Exception ex)
			{
				MessageBox.Show(ResourceManage.GetString("CopyScaleConfigPluFileErr") + ex.Message.ToString(), SlpApp.theApp.sSoftName);
			}	
		}

		/// <summary>
		/// Clears both PLU lists and refills them from the setup. When there are more fields than
		/// half of m_nPluFileSize, they are split by position. For size 32 with 20 fields,
		/// positions 0 to 16 (17 fields) go to the first list and 17 to 19 to the second. Otherwise
		/// all fields go to the first list.
		/// </summary>
		private void GetPluFileList()
		{
			if(m_aPluFielSelect != null)
			{
				m_aPluFielSelect.m_aFields.Clear();
			}

			if(m_aPluFielSelect01 != null)
			{
				m_aPluFielSelect01.m_aFields.Clear();
			}
	

			if(m_SlpSetupScaleConfig.m_aPluFileFields.Count > m_SlpSetupScaleConfig.m_nPluFileSize / 2)
			{
				int nTemp = 0;
				foreach(SlpFieldValue sValue in m_SlpSetupScaleConfig.m_aPluFileFields)
				{
					SlpSetupScaleConfigList dataList = new SlpSetupScaleConfigList();
					if(nTemp <= m_SlpSetupScaleConfig.m_nPluFileSize / 2)
					{
						dataList.AddPluFileField(this.m_aPluFielSelect, sValue, ConfigUiPage.PLUFileSelection);
					}
					else
					{
						dataList.AddPluFileField(this.m_aPluFielSelect01, sValue, ConfigUiPage.PLUFileSelection);
					}

					nTemp ++;
				}
			}
			else
			{
				foreach(SlpFieldValue sValue in m_SlpSetupScaleConfig.m_aPluFileFields)
				{
					SlpSetupScaleConfigList dataList = new SlpSetupScaleConfigList();
					dataList.AddPluFileField(this.m_aPluFielSelect, sValue, ConfigUiPage.PLUFileSelection);
				}
			}
		}

		//Count display fields on page
		private int DisItemsCount(SlpFieldList fieldList)
		{
			int nTemp = 0;
			foreach(SlpField field in fieldList.m_aFields)
			{
				if(field.m_bIsDisplay == true && field.m_bIsEnabled == true)
				{
					nTemp ++;
				}
			}
			return nTemp;
		}

		//Get RomSwitchList
		private void GetFromRomSwitchList()
		{
			m_aRomSwitch1.m_aFields.Clear();
			m_aRomSwitch2.m_aFields.Clear();
			int nTemp = 0;
			foreach(SlpField field in m_SlpSetupScaleConfig.m_aRomSwitchFields.m_aFields)
			{
				if(nTemp < m_SlpSetupScaleConfig.m_aRomSwitchFields.m_aFields.Count / 2)
				{
					m_aRomSwitch1.m_aFields.Add(field);
				}
				else
				{
					m_aRomSwitch2.m_aFields.Add(field);
				}
				nTemp ++;
			}
		}

		//Set RomSwitchList
		private void SetToRomSwitchList()
		{
			m_SlpSetupScaleConfig.m_aRomSwitchFields.m_aFields.Clear();
			foreach(SlpField field in m_aRomSwitch1.m_aFields)
			{
				m_SlpSetupScaleConfig.m_aRomSwitchFields.m_aFields.Add(field);
			}
			foreach(SlpField field in m_aRomSwitch2.m_aFields)
			{
				m_SlpSetupScaleConfig.m_aRomSwitchFields.m_aFields.Add(field);
			}
		}

		//Get SetupModeSetList
		private void GetFromSetupModeSetList()
		{
			m_aSetupModeSettings1.m_aFields.Clear();
			m_aSetupModeSettings2.m_aFields.Clear();
			int nTemp = 0;
			foreach(SlpField field in m_aSetupModeSettings.m_aFields)
			{
				bool bAdd = true;

				if(field.m_nId == (int)CONFIG_FIELDS.NON_YARGE_MODEL)
					bAdd = (this.m_ScaleConfig.GetMachineType() == (int)SlpScaleDataDefine.MACHINE_TYPE_BC4000);
				if(field.m_nId == (int)CONFIG_FIELDS.NON_YARGE_MODEL_2)
					bAdd = (this.m_ScaleConfig.GetMachineType() != (int)SlpScaleDataDefine.MACHINE_TYPE_BC4000);
				if(field.m_nId == (int)CONFIG_FIELDS.NON_YARGE_MODEL_3)
					bAdd = (this.m_ScaleConfig.GetMachineType() != (int)SlpScaleDataDefine.MACHINE_TYPE_BC4000);

				if(bAdd)
				{
					if(nTemp < m_aSetupModeSettings.m_aFields.Count / 2)
					{
						m_aSetupModeSettings1.m_aFields.Add(field);
					}
					else
					{
						m_aSetupModeSettings2.m_aFields.Add(field);
					}
				}
				nTemp ++;
			}
		}

		/// <summary>
		/// Sorts each general field into a page list by its page flag (flag 0). A field is sorted
		/// only if it is enabled, displayed and listed among the config comms fields. Fields with
		/// other page flags, such as ROM switch or PLU, are left out here. The fields are the
		/// setup's own objects, so edit flags and sequence numbers changed here persist in the
		/// setup.
		/// </summary>
		private void InitializeArrayList()
		{
			bool bGenFuncKeyFlagsField = false;
			bool bIsEdit = false;
			int nIndex = 0;
			int nFields = 0;

			m_aTcpIpSettings.m_aFields.Clear();
			m_aSetupModeSettings.m_aFields.Clear();
			m_aProgSelect.m_aFields.Clear();
			m_aMiscSettings.m_aFields.Clear();

			foreach(SlpField field in m_SlpSetupScaleConfig.m_aGeneralFields.m_aFields)
			{
				bool bCommsField = false;
				
				// The six best-before month, day and minute parts get no rows of their own;
				// OnGetValue shows them inside the combined year and hour fields.
				if(field.m_nId != (int)CONFIG_FIELDS.BEST_BEFORE_MTH1 &&
					field.m_nId != (int)CONFIG_FIELDS.BEST_BEFORE_DAY1 &&
					field.m_nId != (int)CONFIG_FIELDS.BEST_BEFORE_TIME1_MIN &&
					field.m_nId != (int)CONFIG_FIELDS.BEST_BEFORE_MTH2 &&
					field.m_nId != (int)CONFIG_FIELDS.BEST_BEFORE_DAY2 &&
					field.m_nId != (int)CONFIG_FIELDS.BEST_BEFORE_TIME2_MIN)
				{
					foreach(ScaleConfigCommsField commsField in m_ScaleConfig.m_ScaleConfigSetup.m_aConfigCommsFields)
					{
						if(commsField.m_nFieldId == field.m_nId)
						{
							bCommsField = true;
							break;
						}
					}
		
					foreach(SlpField cassetteField in m_SlpSetupScaleConfig.m_aCassetteFields.m_aFields)
					{
						if(cassetteField.m_nId == field.m_nId)
						{
							if(m_ScaleConfig.m_ScaleConfigSetup.m_nModel == SlpScaleModel.SLP_MODEL_BC400 )
							{
								// On BC400, cassette fields are editable only when there is no
								// cassette tab.
								field.m_bIsEdit = ! CassettePage;										
							}
							else
							{
								if(CassettePage == true)
								{
									// bIsEdit stays false, so on other models cassette fields
									// become read-only whenever the cassette tab is shown. Without
									// the tab, their flag is left unchanged.
									field.m_bIsEdit = bIsEdit;										
								}
							}
						}
					}

					if(field.m_bIsEnabled && field.m_bIsDisplay && bCommsField )
					{
						int nPageFlag = field.GetFlag(0);
						if(field.m_nId == (int)CONFIG_FIELDS.FUNC_KEY_1)
						{
							// FUNC_KEY_1 is replaced by one Enable/Disable field per display
							// value, and the original field itself goes into no list.
							nFields = GenFuncKeyFlagsField(field, nPageFlag);
							SlpFieldOffset fieldOffset = new SlpFieldOffset();
							fieldOffset.m_nId = field.m_nId;
							fieldOffset.m_nOffset = field.m_nSeqNo;
							m_aFieldOffset.Add(fieldOffset);
							nIndex = nPageFlag;
							bGenFuncKeyFlagsField = true;
						}
						else
						{
							// After the expansion, later fields on the same page with a higher
							// sequence number move back by the generated count to stay after the
							// flags. With base 10 and 5 generated fields (10 to 14), a field at 11
							// becomes 16. Only fields met after FUNC_KEY_1 in list order are
							// moved.
							if(bGenFuncKeyFlagsField == true)
							{									
								if(nIndex == nPageFlag)
								{
									if(field.m_nSeqNo > m_nFuncKeyFlagsSeqNo)
									{
										field.m_nSeqNo += nFields;	
									}
								}							
							}
							
							if(nPageFlag == (int)ConfigUiPage.TcpIpSet)
							{
								m_aTcpIpSettings.m_aFields.Add(field); 
							}

							else if(nPageFlag == (int)ConfigUiPage.MiscPage)
							{
								m_aMiscSettings.m_aFields.Add(field);
							}

							else if(nPageFlag == (int)ConfigUiPage.SetupPage)
							{
								m_aSetupModeSettings.m_aFields.Add(field);
							}

							else if(nPageFlag == (int)ConfigUiPage.ProgramSelect)
							{
								m_aProgSelect.m_aFields.Add(field);
							}
						}
					}
				}
			}

		}

		/// <summary>
		/// Sorts every page list with the display-aware comparer so the panels lay fields out in
		/// sequence order.
		/// </summary>
		private void SortAllFields()
		{
			SlpFieldComparer slpFieldComparer = new SlpFieldComparer();
			slpFieldComparer.m_bConsiderDispSetting = true;
			
			if(m_aTcpIpSettings != null)
			{
				m_aTcpIpSettings.m_aFields.Sort(slpFieldComparer);
			}

			if(m_aSetupModeSettings != null)
			{
				m_aSetupModeSettings.m_aFields.Sort(slpFieldComparer);
			}
			
			if(m_aProgSelect != null)
			{
				m_aProgSelect.m_aFields.Sort(slpFieldComparer);
			}
			// Misc page
			if(m_aMiscSettings != null)
			{
				m_aMiscSettings.m_aFields.Sort(slpFieldComparer);
			}
			
			if(m_aPluFielSelect != null)
			{
				m_aPluFielSelect.m_aFields.Sort(slpFieldComparer);
			}
			if(m_aPluFielSelect01 != null)
			{
				m_aPluFielSelect01.m_aFields.Sort(slpFieldComparer);
			}

			if(m_aSetupModeSettings1 != null)
			{
				m_aSetupModeSettings1.m_aFields.Sort(slpFieldComparer);
			}
			if(m_aSetupModeSettings2 != null)
			{
				m_aSetupModeSettings2.m_aFields.Sort(slpFieldComparer);
			}

			//Rom Switch
			if(m_aRomSwitch1 != null)
			{
				m_aRomSwitch1.m_aFields.Sort(slpFieldComparer);
			}

			if(m_aRomSwitch2 != null)
			{
				m_aRomSwitch2.m_aFields.Sort(slpFieldComparer);
			}

		}
		
		/// <summary>
		/// Looks up column 1 of the field's column definitions and returns 0 without adding
		/// anything if there is none. Otherwise it creates one field per display value with the
		/// same id, consecutive sequence numbers from the original, and choices Disable = 0 and
		/// Enable = 1. Each goes into the page list that matches nPageNo, and the method returns
		/// how many were made.
		/// </summary>
		private int GenFuncKeyFlagsField(SlpField field, int nPageNo)
		{
			int nRecordCount = 0;
			SlpFieldColumn aFunctionColumn = m_SlpSetupScaleConfig.m_aFieldColumns.GetSlpFieldColumn(field.m_nId, 1);
			if(aFunctionColumn == null)
				return nRecordCount;

			// Saved as the base for the byte-index mapping in
			// fieldEditPanel_OnNumericValueChanged.
			m_nFuncKeyFlagsSeqNo = field.m_nSeqNo;
			foreach(SlpFieldValue sValue in aFunctionColumn.m_aDisplayValue)
			{
				SlpField newField = new SlpField(2);
				newField.m_nId = field.m_nId;
				newField.m_sName = sValue.m_sName;
				newField.m_nSeqNo = field.m_nSeqNo + 	nRecordCount;
				newField.m_bIsEnabled = field.m_bIsEnabled;
				newField.m_bIsDisplay = field.m_bIsDisplay;
				newField.m_bIsBcd = field.m_bIsBcd;
				newField.m_nType = field.m_nType;
				newField.SetFlag(0, nPageNo);
				newField.m_bIsEdit = field.m_bIsEdit;
				SlpFieldValue sFiledValue1 = new SlpFieldValue();
				sFiledValue1.m_nValue = 0;
				sFiledValue1.m_sName = "Disable";
				newField.m_aValues.Add(sFiledValue1);
				SlpFieldValue sFiledValue2 = new SlpFieldValue();
				sFiledValue2.m_nValue = 1;
				sFiledValue2.m_sName = "Enable";
				newField.m_aValues.Add(sFiledValue2);

				if(nPageNo == (int)ConfigUiPage.TcpIpSet)
				{
					m_aTcpIpSettings.m_aFields.Add(newField); 
				}

				else if(nPageNo == (int)ConfigUiPage.MiscPage)
				{
					m_aMiscSettings.m_aFields.Add(newField);
				}

				else if(nPageNo == (int)ConfigUiPage.SetupPage)
				{
					m_aSetupModeSettings.m_aFields.Add(newField);
				}

				else if(nPageNo == (int)ConfigUiPage.ProgramSelect)
				{
					m_aProgSelect.m_aFields.Add(newField);
				}

				nRecordCount ++;
			}
			return nRecordCount;
		}

		/// <summary>
		/// Adds the page, then places a panel 10 pixels smaller each way, binds the field list and
		/// shared offset list, and wires the value callbacks. InitFields runs last, after the
		/// callbacks are attached. Any exception is shown with the page title in front.
		/// </summary>
		private void AddTabPage(TabPage tabPage, FieldEditPanelCustom fieldEditPanel, SlpFieldList fieldList, int m_nNumColumn)
		{
			try
			{
				tabControl1.TabPages.Add(tabPage);
				fieldEditPanel.Size = new System.Drawing.Size(tabPage.Width - 10,tabPage.Height - 10);
				fieldEditPanel.m_FieldList = fieldList;
				tabPage.Controls.Add(fieldEditPanel);
				fieldEditPanel.IsUserDefCtrlBackColor = true;
				fieldEditPanel.ControlBackColor = System.Drawing.KnownColor.Control;
				fieldEditPanel.NumColumns = m_nNumColumn;
				fieldEditPanel.m_aFieldOffset = m_aFieldOffset;
				fieldEditPanel.OnGetValue += new FieldEditPanelCustom.OnGetValueDelegate(fieldEditPanel_OnGetValue);
				fieldEditPanel.OnNumericValueChanged += new FieldEditPanelCustom.OnNumericValueChangedDelegate(this.fieldEditPanel_OnNumericValueChanged);
				fieldEditPanel.OnTextValueChanged += new FieldEditPanelCustom.OnTextValueChangedDelegate(this.fieldEditPanel_OnTextValueChanged);
				fieldEditPanel.OnDateTimeValueChanged += new FieldEditPanelCustom.OnDateTimeValueChangedDelegate(this.fieldEditPanel_OnDateTimeValueChanged);
				fieldEditPanel.InitFields();
			}
			catch(Exception ex)
			{
				MessageBox.Show(tabPage.Text + ex.Message.ToString());
			}
		}

		/// <summary>
		/// Linear search of the general fields by id; returns null when no field matches.
		/// </summary>
		private SlpField GetSlpField(int fieldId)
		{
			foreach(SlpField field in m_ScaleConfig.m_ScaleConfigSetup.m_aGeneralFields.m_aFields)
			{
				if(field.m_nId == fieldId)
				{
					return field;
				}
			}
			return null;
		}

		/// <summary>
		/// Returns the value a panel displays, choosing by page flag. ROM switch and PLU fields
		/// read the byte at index m_nId. Pallet-weight pages return null. Date and time fields are
		/// assembled into strings, and everything else comes straight from the data block. An
		/// exception shows a message and returns null.
		/// </summary>
		private object fieldEditPanel_OnGetValue(SlpField field)
		{
			int nValue;
			object objValue;
			int nPageFlag = field.GetFlag(0);
			try
			{
				if(nPageFlag == (int)ConfigUiPage.RomSwitchSet)
				{
					nValue = this.m_ScaleConfig.m_aRomSwitches[field.m_nId];
					// Hex-flagged ROM switches without a choice list show their hex digits as a
					// decimal number; byte 0x25 (37) becomes "25" and then 25.
					if(field.GetFlag(1) == 1 && field.m_aValues.Count == 0)
					{
						nValue = System.Convert.ToInt32(System.Convert.ToString(nValue, 16));
					}
					

					return nValue;
				}
				else if(nPageFlag == (int)ConfigUiPage.PLUFileSelection)
				{
					nValue = this.m_ScaleConfig.m_aPluFile[field.m_nId];
					return nValue;
				}
				else if(nPageFlag != (int)ConfigUiPage.PAGE_PALLETWT)
				{
					if(nPageFlag == (int)ConfigUiPage.SetupPage)
					{
						// PLU Date code
						if(field.m_nId == (int)CONFIG_FIELDS.PLUR_FIXED_YR || field.m_nId == (int)CONFIG_FIELDS.KG_PLUR_FIXED_YR )
						{
							object obj = this.m_ScaleConfig.m_Data.GetObjectValue(field.m_nId);
							if(obj == null || (int)obj == 0 || System.Convert.ToString(obj).Trim() == "")
							{
								obj = "1900" + "-" + "1" + "-" + "1";
								return obj;
							}
							else
							{
								string strTmp = obj.ToString();
								string year = (string)strTmp.Substring(strTmp.Length - 4);
								int month = System.Convert.ToInt32(strTmp.Substring(strTmp.Length - 6, 2));
								string day = (string)strTmp.Substring(0,strTmp.Length - 6);
								objValue = System.Convert.ToString(year ) + "-" +  System.Convert.ToString(month ) + "-" +  System.Convert.ToString(day );


								return objValue;
							}
						}

						// PLU Date code time
						else if(field.m_nId == (int)CONFIG_FIELDS.PLUR_FIXED_TIME || field.m_nId == (int)CONFIG_FIELDS.KG_PLUR_FIXED_TIME)
						{
							object obj = this.m_ScaleConfig.m_Data.GetObjectValue(field.m_nId);
							if(obj == null || System.Convert.ToString(obj).Trim() == "" || (int)obj == 0)
							{
								obj = "00" + ":" + "00";
								return obj;
							}
							else
							{
								// Stored as hour followed by two-digit minutes. Padding to three
								// digits keeps a one-digit hour, so 930 gives "9:30" and 5 gives
								// "005", then "0:05".
								string strTmp = obj.ToString().PadLeft(3, '0');
								string hour = (string)strTmp.Substring(0, strTmp.Length - 2);
								object min = strTmp.Substring(strTmp.Length - 2);
								objValue = System.Convert.ToString(hour) + ":" + System.Convert.ToString(min);
								return objValue;
							}
						}
					}
					// Joins year, month and day from three separate data keys into "Y-M-D". Any
					// null, zero or blank part is replaced by its field's default value.
					if(field.m_nId == (int)CONFIG_FIELDS.BEST_BEFORE_YR1 ||
						field.m_nId == (int)CONFIG_FIELDS.BEST_BEFORE_YR2)
					{
						object YY = m_ScaleConfig.m_Data.GetObjectValue(field.m_nId);
						object MM = null;
						object DD = null;
						if(YY == null || (int)YY == 0 || System.Convert.ToString(YY).Trim() == "")
						{
							YY = field.m_nDefaultValue;
						}

						SlpField sMMField = null;
						SlpField sDDField = null;

						if(field.m_nId == (int)CONFIG_FIELDS.BEST_BEFORE_YR1)
						{
							MM = m_ScaleConfig.m_Data.GetObjectValue((int)CONFIG_FIELDS.BEST_BEFORE_MTH1);
							DD = m_ScaleConfig.m_Data.GetObjectValue((int)CONFIG_FIELDS.BEST_BEFORE_DAY1);
							sMMField = this.GetSlpField((int)CONFIG_FIELDS.BEST_BEFORE_MTH1);
							sDDField = this.GetSlpField((int)CONFIG_FIELDS.BEST_BEFORE_DAY1);
						}
						else
						{
							MM = m_ScaleConfig.m_Data.GetObjectValue((int)CONFIG_FIELDS.BEST_BEFORE_MTH2);
							DD = m_ScaleConfig.m_Data.GetObjectValue((int)CONFIG_FIELDS.BEST_BEFORE_DAY2);
							sMMField = this.GetSlpField((int)CONFIG_FIELDS.BEST_BEFORE_MTH2);
							sDDField = this.GetSlpField((int)CONFIG_FIELDS.BEST_BEFORE_DAY2);
						}
						
						if(MM == null || (int)MM == 0 || System.Convert.ToString(MM).Trim() == "")
						{
							MM = sMMField.m_nDefaultValue;
						}
						if(DD == null || (int)DD == 0 || System.Convert.ToString(DD).Trim() == "")
						{
							DD = sDDField.m_nDefaultValue;
						}
						objValue = System.Convert.ToString(YY) + "-" +  System.Convert.ToString(MM ) + "-" +  System.Convert.ToString(DD);
					}
					else if(field.m_nId == (int)CONFIG_FIELDS.BEST_BEFORE_TIME1 ||
						field.m_nId == (int)CONFIG_FIELDS.BEST_BEFORE_TIME2)
					{
						object HH = m_ScaleConfig.m_Data.GetObjectValue(field.m_nId);
						object MM = null;
						// Unlike the date parts, a zero hour is kept; only a null or blank hour
						// falls back to the default.
						if(HH == null || System.Convert.ToString(HH ).Trim() == "")
						{
							HH = field.m_nDefaultValue;
						}
						SlpField sMMField = null;
						if(field.m_nId == (int)CONFIG_FIELDS.BEST_BEFORE_TIME1)
						{
							MM = m_ScaleConfig.m_Data.GetObjectValue((int)CONFIG_FIELDS.BEST_BEFORE_TIME1_MIN);
							sMMField = this.GetSlpField((int)CONFIG_FIELDS.BEST_BEFORE_TIME1_MIN);
						}
						else
						{
							MM = m_ScaleConfig.m_Data.GetObjectValue((int)CONFIG_FIELDS.BEST_BEFORE_TIME2_MIN);
							sMMField = this.GetSlpField((int)CONFIG_FIELDS.BEST_BEFORE_TIME2_MIN);
						}
						if(MM == null || System.Convert.ToString(MM ) == "" )
						{
							MM = sMMField.m_nDefaultValue;
						}
						objValue = System.Convert.ToString(HH) + ":" +  System.Convert.ToString(MM );
					}
					else
					{
						objValue = this.m_ScaleConfig.m_Data.GetObjectValue(field.m_nId);
					}
					return objValue;
				}
			}
			catch(Exception ex)
			{
				MessageBox.Show(Enum.GetName(typeof(CONFIG_FIELDS), field.m_nId) +  "GetValue" + ex.Message.ToString());
			}
			return null;
		}

		
		/// <summary>
		/// Converts edited text into the stored form. Any exception is swallowed, and because
		/// SetValue is the last step in each branch, the previous value then stays.
		/// </summary>
		private void fieldEditPanel_OnTextValueChanged(SlpField field, ref string sValue)
		{
			try
			{
				
				// Dash-separated hex bytes; "0A-ff-" splits into "0A", "ff" and "", which store as
				// bytes 10, 255 and 0.
				if(field.m_nId == (int)CONFIG_FIELDS.AD_KEY_RANGES)
				{
					string[] strTmp = null;
					byte[] byteTmp = null;
					strTmp = sValue.Split('-');
					byteTmp = new byte[strTmp.Length];
					for(int i = 0; i < strTmp.Length; i ++)
					{
						if(strTmp[i].Trim()  == "")
						{
							strTmp[i] = "0";
						}
						byteTmp[i] = Hex2Num(strTmp[i].Trim());
					}
					m_ScaleConfig.m_Data.SetValue(field.m_nId, byteTmp);
				}
				else if(IsFormatDisplay(field))
				{
					long nTemp = 0;
					string[] strTmp = null;
					byte[] byteTmp = new byte[4];
					strTmp = sValue.Split('.');
					for(int i =0; i < strTmp.Length; i ++)
					{
						if(strTmp[i].Trim()  == "")
						{
							strTmp[i] = "0";
						}
						byteTmp[i] = (byte)System.Convert.ToInt64(strTmp[i].ToString());
					}
					int nIndex = 0;
					nTemp = SlpConvert.Nl2Long(byteTmp,ref nIndex);
					m_ScaleConfig.m_Data.SetValue(field.m_nId, nTemp);
				}
				else
				{
					m_ScaleConfig.m_Data.SetValue(field.m_nId, sValue);
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Reads hex digits from the right, weighting each by 16 to the power of its position.
		/// Characters outside 0-9, a-f and A-F add nothing but still take a position. "1F" gives 1
		/// × 16 + 15 = 31, and "zz" gives 0.
		/// </summary>
		private byte Hex2Num(string sHex)
		{
			double d = 0;
			for(int i = sHex.Length - 1;i >=0;i --)
			{
				if(System.Convert.ToChar(sHex.Substring(i, 1)) >= (char)48 && System.Convert.ToChar(sHex.Substring(i , 1)) <= (char)57)
				{
					d += System.Convert.ToInt32(sHex.Substring(i, 1)) * System.Math.Pow(16 , (sHex.Length - i - 1));
				}
				if(System.Convert.ToChar(sHex.Substring(i, 1)) >= (char)97 && System.Convert.ToChar(sHex.Substring(i , 1)) <= (char)102)
				{
					d += System.Convert.ToInt32(10 + System.Convert.ToChar(sHex.Substring(i, 1)) - (char)97) * System.Math.Pow(16 , (sHex.Length - i - 1));
				}
				if(System.Convert.ToChar(sHex.Substring(i, 1)) >= (char)65 && System.Convert.ToChar(sHex.Substring(i, 1)) <= (char)70)
				{
					d += System.Convert.ToInt32(10 + System.Convert.ToChar(sHex.Substring(i, 1)) - (char)65) * System.Math.Pow(16 , (sHex.Length - i - 1));
				}
			}
			return (byte)d;
		}

		/// <summary>
		/// Splits a picker value into the stored parts. Best-before year, month and day go to id,
		/// id + 1 and id + 2, and hour and minute to id and id + 1, so the part ids must follow the
		/// main id numerically.
		/// </summary>
		private void fieldEditPanel_OnDateTimeValueChanged(SlpField field, ref System.DateTime dateValue)
		{
			try
			{
				if(field.m_nId == (int)CONFIG_FIELDS.BEST_BEFORE_YR1 ||
					field.m_nId == (int)CONFIG_FIELDS.BEST_BEFORE_YR2 )
				{
					int nYear = dateValue.Year;
					int nMonth = dateValue.Month;
					int nDay = dateValue.Day;
					m_ScaleConfig.m_Data.SetValue(field.m_nId, nYear);
					m_ScaleConfig.m_Data.SetValue(field.m_nId + 1, nMonth);
					m_ScaleConfig.m_Data.SetValue(field.m_nId + 2, nDay);
				}
				else if(field.m_nId == (int)CONFIG_FIELDS.BEST_BEFORE_TIME1 ||
					field.m_nId == (int)CONFIG_FIELDS.BEST_BEFORE_TIME2)
				{
					int nHour = dateValue.Hour;
					int nMin = dateValue.Minute;
					m_ScaleConfig.m_Data.SetValue(field.m_nId, nHour);
					m_ScaleConfig.m_Data.SetValue(field.m_nId + 1, nMin);
				}
				// PLU Date code
				else if(field.m_nId == (int)CONFIG_FIELDS.PLUR_FIXED_YR ||
						field.m_nId == (int)CONFIG_FIELDS.KG_PLUR_FIXED_YR)
				{
					int nYear = dateValue.Year;
					int nMonth = dateValue.Month;
					int nDay = dateValue.Day;
					object objValue = null;
					// Packs the PLU date as day, zero-padded month and year, the form OnGetValue
					// splits; 5 March 2024 becomes "5" + "03" + "2024", so 5032024.
					if(nMonth < 10)
					{
						objValue = System.Convert.ToInt32(nDay.ToString() + "0" + nMonth.ToString() + nYear.ToString());
					}
					else
					{
						objValue = System.Convert.ToInt32(nDay.ToString() + nMonth.ToString() + nYear.ToString());
					}
					m_ScaleConfig.m_Data.SetValue(field.m_nId, objValue);
				}
				else if(field.m_nId == (int)CONFIG_FIELDS.PLUR_FIXED_TIME ||
					field.m_nId == (int)CONFIG_FIELDS.KG_PLUR_FIXED_TIME)
				{
					int nHour = dateValue.Hour;
					int nMin = dateValue.Minute;
					object objValue = null;
					// Packs the time as hour and two-digit minutes; 9:05 becomes 905 and 14:30
					// becomes 1430.
					if(nMin < 10)
					{
						objValue = System.Convert.ToInt32(nHour.ToString() + "0" + nMin.ToString());
					}
					else
					{
						objValue = System.Convert.ToInt32(nHour.ToString() + nMin.ToString());
					}
					m_ScaleConfig.m_Data.SetValue(field.m_nId, objValue);
				}

			}
			catch(Exception ex)
			{
				MessageBox.Show(Enum.GetName(typeof(CONFIG_FIELDS), field.m_nId) + "ChangedDateTime" + ex.Message.ToString());
			}
		}	

		/// <summary>
		/// Writes a numeric edit to its store by field kind and always returns true. nValue is
		/// passed by reference, so a hex conversion here changes the caller's value and the value
		/// passed to the BC400 cassette update.
		/// </summary>
		private bool fieldEditPanel_OnNumericValueChanged(SlpField field, ref int nValue)
		{
			int nPageFlag = field.GetFlag(0);
			try
			{
				if(field.m_nId == (int)CONFIG_FIELDS.FUNC_KEY_1)
				{
					byte[] byteTmp = (byte[])m_ScaleConfig.m_Data.GetObjectValue(field.m_nId);
					// Generated FUNC_KEY_1 flags each own one byte of the stored array. With base
					// 10, the field at sequence 12 writes byte 2, and the array is then stored
					// back.
					byteTmp[field.m_nSeqNo - m_nFuncKeyFlagsSeqNo] = (byte)nValue;
					m_ScaleConfig.m_Data.SetValue(field.m_nId, byteTmp);
				}
				else if(nPageFlag == (int)ConfigUiPage.RomSwitchSet)
				{
					if(field.GetFlag(1) == 1 && field.m_aValues.Count == 0)
					{
						// Reads the typed decimal digits as hex, the inverse of the display in
						// OnGetValue; typing 25 stores 0x25, which is 37.
						nValue = Hex2Num(nValue.ToString());
					}
					m_ScaleConfig.m_aRomSwitches[field.m_nId] = (byte)nValue;
				}
				else if(nPageFlag == (int)ConfigUiPage.PLUFileSelection)
				{
					m_ScaleConfig.m_aPluFile[field.m_nId] = (byte)nValue;
				}
				else if(nPageFlag != (int)ConfigUiPage.PAGE_PALLETWT)
				{
					m_ScaleConfig.m_Data.SetValue(field.m_nId, nValue);
				}
				// On BC400, every numeric edit is also passed to the config's cassette update.
				if(m_ScaleConfig.m_ScaleConfigSetup.m_nModel == SlpScaleModel.SLP_MODEL_BC400)
				{
					m_ScaleConfig.UpdateCassetteData(field, nValue);
				}

			}
			catch(Exception ex)
			{
				MessageBox.Show(Enum.GetName(typeof(CONFIG_FIELDS), field.m_nId) + "ChangedNumeric" + ex.Message.ToString());
			}
			return true;
		}

		/// <summary>
		/// Matches by enum name, not number: a field counts when its CONFIG_FIELDS name equals the
		/// name of any FormatDisFields value from 0 up to MAXNUM − 1.
		/// </summary>
		private bool IsFormatDisplay(SlpField field)
		{
			bool bTemp = false;
			for(int i = 0; i < (int)FormatDisFields.MAXNUM; i ++)
			{
				if (Enum.GetName(typeof(FormatDisFields), i) == Enum.GetName(typeof(CONFIG_FIELDS), field.m_nId)) 
				{
					bTemp = true;
					break;
				}
			}
			return bTemp;
		}
		
		/// <summary>
		/// Only ids below 2000 are written, through the SetValue overload that takes the value
		/// first and the field second.
		/// </summary>
		private bool fieldEditPanel_OnSetNumericValue(SlpField field, int nValue)
		{
			try
			{
				if (field.m_nId < 2000)
				{
					m_ScaleConfig.m_Data.SetValue(nValue, field);
				}
			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.Message.ToString()); 
			}
			return true;
		}
		
		/// <summary>
		/// Null panels are skipped because only the tabs that were built have panels.
		/// </summary>
		private void UpdateEditPanel(FieldEditPanelCustom editPanel)
		{
			if(editPanel != null)
			{
				editPanel.RefreshFieldValues();
			}
		}

		private void UpdateEditPanels()
		{
			UpdateEditPanel(this.editPanelRomSwitch1);
			UpdateEditPanel(this.editPanelRomSwitch2);
			UpdateEditPanel(this.editPanelPluFile);
			UpdateEditPanel(this.editPanelProgSel);
			UpdateEditPanel(this.editPanelMiscSet);
			UpdateEditPanel(this.editPanelTcpIpSet);
			UpdateEditPanel(this.editPanelSetup1);
			UpdateEditPanel(this.editPanelSetup2);
		   
		}

		/// <summary>
		/// Puts each page-list field object back into the setup's general list at the position of
		/// the first entry with the same id.
		/// </summary>
		private void UpdateArrayList(SlpFieldList aFieldList)
		{
			foreach(SlpField tmpField in aFieldList.m_aFields)
			{
				int nIndex = 0;
				foreach(SlpField field in m_SlpSetupScaleConfig.m_aGeneralFields.m_aFields)
				{
					if(field.m_nId == tmpField.m_nId)
					{
						m_SlpSetupScaleConfig.m_aGeneralFields.m_aFields[nIndex] = tmpField;
						break;
					}
					nIndex ++;
				}
			}			
		}

		private void UpdateArrayLists()
		{
			UpdateArrayList(m_aTcpIpSettings);
			UpdateArrayList(m_aProgSelect);
			UpdateArrayList(m_aSetupModeSettings);
			UpdateArrayList(m_aMiscSettings);
		}

		/// <summary>
		/// The scale picker is limited to the current model; a success message and log entries
		/// follow only a fully successful send.
		/// </summary>
		private void buttonSend2Scale_Click(object sender, System.EventArgs e)
		{
			SelectScalesSortedList scaleSelectionDialog = new SelectScalesSortedList(m_SlpClient, (int)this.m_SlpSetupScaleConfig.m_nModel);
			if(scaleSelectionDialog.ShowDialog() != DialogResult.OK)
				return;

			SlpErrCode sts = DoSendToScale(scaleSelectionDialog.m_SelectScales);
			if(sts == SlpErrCode.ERR_NONE)
			{
				MessageBox.Show(ResourceManage.GetString("MsgSendConfigDataOk"), SlpApp.theApp.sSoftName);
				LogScaleStatus(scaleSelectionDialog.m_SelectScales);
			}
			else
			{
				ClientUtils.ShowErrorMessage(sts);
			}
		}

		/// <summary>
		/// Logs one event per selected scale found in the status list, with its address and id.
		/// Nothing is logged if the list cannot be fetched.
		/// </summary>
		private void LogScaleStatus(ArrayList sScales)
		{
			SlpArrayList aScaleStsList;

			SlpErrCode sts = m_SlpClient.GetScaleStatusList(out aScaleStsList);
			if(sts != SlpErrCode.ERR_NONE)
				return;
			foreach(int nScaleId in sScales)
			{
				foreach(SlpScaleSts scaleSts in aScaleStsList)
				{
					if(scaleSts.m_nId == nScaleId)
					{
						string sMsg = string.Format(ResourceManage.GetString("LogSendConfigData"), scaleSts.m_sAddress, scaleSts.m_nId);
						SlpClient.m_EventLog.LogAppEvent(0, sMsg);	
						break;
					}
				}
			}
		}

		/// <summary>
		/// Runs in this order: support check, user confirmation, and for China BC4000 a copy of the
		/// setup values into cassette 1. Then it stores the config in each scale's data set,
		/// stopping at the first failure so earlier scales keep the update. It then sends and waits
		/// on the progress dialog, and finally sends an ON key command when the model needs it.
		/// Exceptions are logged and reported as InternalSoftError.
		/// </summary>
		private SlpErrCode DoSendToScale(ArrayList aScales)
		{
			int nDataTable, nDataSetId;
			SlpErrCode sts = SlpErrCode.ERR_NONE;

			try
			{
				if(SlpClient.m_Setup.m_ScaleSettings.IsScaleOpSupported(SlpScaleOp.slpScaleOpSend, SlpDataTableId.ScaleConfig, aScales) == false ||
					m_SlpClient.IsOperationSupported(SlpOperationId.DIRECT_STORE) == false)
				{
					return SlpErrCode.OperationNotSupported;
				}

				if(MessageBox.Show(ResourceManage.GetString("MsgSendConfigDataConfirm"), SlpApp.theApp.sSoftName, MessageBoxButtons.OKCancel) != DialogResult.OK)
				{
					return SlpErrCode.UserCancel;
				}

				if(SlpUtils.IsChinaBc4000(this.m_ScaleConfig.m_ScaleConfigSetup.m_nModel) == true)
				{
					CopySetupPageToCassette();
				}

				// update configuration data in database
				foreach(int nScaleId in aScales)
				{
					sts = m_SlpClient.GetDataSetId(nScaleId,  true, out nDataSetId);
					if(sts != SlpErrCode.ERR_NONE)
					{
						return sts;
					}
				
					sts = m_SlpClient.UpdateScaleConfigTable(nDataSetId, m_ScaleConfig);
					if(sts != SlpErrCode.ERR_NONE)
						return sts;
				}
			
				// On success, nDataTable receives the request id that the progress dialog tracks.
				sts = m_SlpClient.SendToScale(aScales, SlpDataTableId.ScaleConfig, 1, 1, out nDataTable);
				if(sts == SlpErrCode.ERR_NONE)
				{
					ScaleCommsProgress commsProgressDialog = new ScaleCommsProgress();
					commsProgressDialog.m_nRequestId = nDataTable;
					commsProgressDialog.m_SlpClient = this.m_SlpClient;
					commsProgressDialog.ShowDialog();
					if(commsProgressDialog.m_Result != SlpScaleCmdStatus.Finished)
					{
						return SlpErrCode.ScaleCommsError;
					}
				}
				else
				{
					return sts;
				}

				// The status of this key request becomes the method's result.
				if(SlpUtils.NeedSendResetKey(m_ScaleConfig.m_ScaleConfigSetup.m_nModel, false) == true)
				{
					SlpScaleCmd cmd = new SlpScaleCmd(SlpScaleOp.KEY,(int)SlpClientKey.ON_KEY_DEF, 1,1);
					ArrayList aPluData = new ArrayList();
					aPluData.Add(cmd);
					sts = m_SlpClient.RequestScaleOp(aScales, aPluData, out nDataTable);
				}
			}
			catch(Exception e)
			{
				SlpClient.m_EventLog.LogException(e);
				ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError, e.Message);
				return SlpErrCode.InternalSoftError;
			}		
			return sts;
		}

		private bool DoSetNumericValue(SlpField field, int nValue)
		{
			nValue = m_ScaleConfig.m_Data.GetNumericValue(field.m_nId);
			return true;
		}

		/// <summary>
		/// Suggests "&lt;address&gt;_Config.txt" and, after writing, offers to open the file.
		/// </summary>
		private void buttonDump2File_Click(object sender, System.EventArgs e)
		{
			System.Windows.Forms.SaveFileDialog saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
			m_sIpAdrr = GetIpAddress();
			saveFileDialog1.FileName = m_sIpAdrr + "_Config.txt";
			saveFileDialog1.Filter = "Text Files(*.txt)|*.txt|All Files(*.*)|*.*";			
			saveFileDialog1.OverwritePrompt = true;
			if(saveFileDialog1.ShowDialog() == DialogResult.OK)
			{
				DumpFile(saveFileDialog1.FileName);
				if(MessageBox.Show(this, ResourceManage.GetString("MsgAskViewFile"), SlpApp.theApp.sSoftName, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
				{
					ViewFile(saveFileDialog1.FileName);
				}
				else
				{
					return;
				}
			}
			saveFileDialog1.Dispose();
		}

		/// <summary>
		/// Returns the status address when one is known. Otherwise it splits the numeric value
		/// stored under key 43 into four bytes with SlpConvert.Long2nl and joins them with dots.
		/// </summary>
		private string GetIpAddress()
		{
			if(m_SlpScaleSts != null)
			{
				return m_SlpScaleSts.m_sAddress;
			}

			object obj = m_ScaleConfig.m_Data.GetObjectValue(43);
			byte[] b = new byte[4];
			SlpConvert.Long2nl(b, System.Convert.ToInt64(obj), 0);
			return b[0].ToString().Trim() + "." + 
				b[1].ToString().Trim() + "." + 
				b[2].ToString().Trim() + "." + 
				b[3].ToString().Trim();
		}		

		/// <summary>
		/// Writes the title, then the ROM, PLU, Program Select, TCP/IP, Misc, Setup and Cassette
		/// sections. A null section, meaning its tab was not built, is skipped; the cassette
		/// section is always written.
		/// </summary>
		private void DumpFile(string strFileName)
		{
			string[] sTitle = new string[4];
			sTitle[0] = "       Scale Configuration Data";
			sTitle[1] = "       ------------------------\r\n";
			sTitle[2] = "  Printed: " + DateTime.Now.ToString();
			sTitle[3] = "  Scale: " + m_sIpAdrr +"\r\n";
			string[] sRom = null;
			string[] sPLU =  null;
			string[] sTCP = null;
			string[] sProg = null;
			string[] sMisc =  null;
			string[] sSetup = null;
			string[] sCassette =  null;

			sRom = ExportRom();
			sPLU = ExportPLU();
			sTCP = ExportTCP();																 
			sProg = ExportProg();
			sMisc = ExportMisc();

			sSetup = ExportSetup();

			sCassette = ExportCassette();

			using(StreamWriter sw = new	StreamWriter(strFileName))
			{
				foreach(string sText in sTitle)
				{
					sw.WriteLine(sText);
				}

				if(null !=sRom)
				{
					foreach(string sText in sRom)
					{
						sw.WriteLine(sText);
					}
				}

				if(null != sPLU)
				{
					foreach(string sText in sPLU)
					{
						sw.WriteLine(sText);
					}
				}

				if(null != sProg)
				{
					foreach(string sText in sProg)
					{
						sw.WriteLine(sText);
					}
				}
				if(null != sTCP)
				{
					foreach(string sText in sTCP)
					{
						sw.WriteLine(sText);
					}
				}
				if(null != sMisc)
				{
					foreach(string sText in sMisc)
					{
						sw.WriteLine(sText); 
					}
				}

				if(null != sSetup)
				{
					foreach(string sText in sSetup)
					{
						sw.WriteLine(sText);
					}
				}

				foreach(string sText in sCassette)
				{
					sw.WriteLine(sText);
				}

				// Redundant with the using block, which disposes the writer anyway.
				sw.Close();
			}
		}

		/// <summary>
		/// Reads the text the panel controls currently show, not the config data. Inside each group
		/// the controls alternate name then value: a name is padded to 50 characters and a value to
		/// 10 followed by CRLF. Returns null when there is no ROM switch tab.
		/// </summary>
		public string[] ExportRom()
		{
			int nMaxLength1 = 50;
			int nMaxLength2 = 10;

			if(editPanelRomSwitch1 != null)
			{
				string[] sRomSwitch;
				
				if(editPanelRomSwitch2 != null)
				{
					sRomSwitch = new string[4];
					
				}
				else
				{
					sRomSwitch = new string[3];
				}

				sRomSwitch[0] = "ROM Switch Settings";
				sRomSwitch[1] = "-------------------";
				
				string sTemp = "";

				foreach(Control c in editPanelRomSwitch1.Controls)
				{
					foreach(Control c1 in c.Controls)
					{
						bool chose = true;
					
						foreach(Control c2 in c1.Controls)
						{
							if(chose)
							{
								sTemp = sTemp + CharPadRight(c2.Text, nMaxLength1, ' ');
								chose = !chose;
							}
							else
							{
								sTemp = sTemp + CharPadRight(c2.Text, nMaxLength2, ' ') + "\r\n";
								chose = !chose;
							}
						}
					}
					// Text from the second panel is appended to the same sTemp, so this element
					// holds only page 1 while element 3 holds the accumulated text.
					sRomSwitch[2] = sTemp;
				}

				if(editPanelRomSwitch2 != null)
				{
					foreach(Control c in editPanelRomSwitch2.Controls)
					{
						foreach(Control c1 in c.Controls)
						{
							bool chose = true;
							foreach(Control c2 in c1.Controls)
							{
								if(chose)
								{
									sTemp = sTemp + CharPadRight(c2.Text, nMaxLength1, ' ');
									chose = !chose;

								}
								else
								{
									sTemp = sTemp + CharPadRight(c2.Text, nMaxLength2, ' ') + "\r\n";
									chose = !chose;
								}
							}
						}
						sRomSwitch[3] = sTemp;
					}
				}

				return sRomSwitch;
			}
			return null;
		}

		/// <summary>
		/// Same walk and layout as ExportRom, applied to the one or two Setup panels.
		/// </summary>
		public string[] ExportSetup()
		{
			int nMaxLength1 = 50;
			int nMaxLength2 = 10;

			if(editPanelSetup1 != null)
			{
				string[] sRomSwitch;
				
				if(editPanelSetup2 != null)
				{
					sRomSwitch = new string[4];
					
				}
				else
				{
					sRomSwitch = new string[3];
				}

				sRomSwitch[0] = "Setup Mode Settings";
				sRomSwitch[1] = "-------------------";
				
				string sTemp = "";

				foreach(Control c in editPanelSetup1.Controls)
				{
					foreach(Control c1 in c.Controls)
					{
						bool chose = true;
					
						foreach(Control c2 in c1.Controls)
						{
							if(chose)
							{
								sTemp = sTemp + CharPadRight(c2.Text, nMaxLength1, ' ');
								chose = !chose;
							}
							else
							{
								sTemp = sTemp + CharPadRight(c2.Text, nMaxLength2, ' ') + "\r\n";
								chose = !chose;
							}
						}
					}
					sRomSwitch[2] = sTemp;
				}

				if(editPanelSetup2 != null)
				{
					foreach(Control c in editPanelSetup2.Controls)
					{
						foreach(Control c1 in c.Controls)
						{
							bool chose = true;
							foreach(Control c2 in c1.Controls)
							{
								if(chose)
								{
									sTemp = sTemp + CharPadRight(c2.Text, nMaxLength1, ' ');
									chose = !chose;

								}
								else
								{
									sTemp = sTemp + CharPadRight(c2.Text, nMaxLength2, ' ') + "\r\n";
									chose = !chose;
								}
							}
						}
						sRomSwitch[3] = sTemp;
					}
				}

				return sRomSwitch;
			}
			return null;
		}

		/// <summary>
		/// Same walk as the other exports. Every value control must carry its SlpField in Tag,
		/// because that Tag is read to spot the date and time fields.
		/// </summary>
		public string[] ExportMisc()
		{
			int nMaxLength1 = 50;
			int nMaxLength2 = 10;
	
			if(editPanelMiscSet != null)
			{
				string[] editPanelMiscSettings = new string[3];
				editPanelMiscSettings[0] = "Misc. Settings";
				editPanelMiscSettings[1] = "-------------------";

				string sTemp = "";

				foreach(Control c in editPanelMiscSet.Controls)
				{
					foreach(Control c1 in c.Controls)
					{
						bool chose = true;
						foreach(Control c2 in c1.Controls)
						{
							if(chose)
							{
								sTemp = sTemp + CharPadRight(c2.Text, nMaxLength1, ' ');
								chose = !chose;

							}
							else
							{
								SlpField field = (SlpField)c2.Tag;
								
								if(field.m_nId == (int)CONFIG_FIELDS.BEST_BEFORE_YR1 ||
									field.m_nId == (int)CONFIG_FIELDS.BEST_BEFORE_YR2 ||
									field.m_nId == (int)CONFIG_FIELDS.BEST_BEFORE_TIME1 ||
									field.m_nId == (int)CONFIG_FIELDS.BEST_BEFORE_TIME2 )
								{
									// Best-before pickers are written from Value in a fixed
									// yyyy-MM-dd or HH:mm form, whatever format the picker
									// displays.
									System.Windows.Forms.DateTimePicker dTmp = (DateTimePicker)c2;
									if(field.m_nId == (int)CONFIG_FIELDS.BEST_BEFORE_YR1)
									{
										sTemp = sTemp + CharPadRight(dTmp.Value.ToString("yyyy-MM-dd"), nMaxLength2, ' ') + "\r\n";
									}
									else if(field.m_nId == (int)CONFIG_FIELDS.BEST_BEFORE_YR2)
									{
										sTemp = sTemp + CharPadRight(dTmp.Value.ToString("yyyy-MM-dd"), nMaxLength2, ' ') + "\r\n";
									}
									else if(field.m_nId == (int)CONFIG_FIELDS.BEST_BEFORE_TIME1)
									{
										sTemp = sTemp + CharPadRight(dTmp.Value.ToString("HH:mm"), nMaxLength2, ' ') + "\r\n";
									}
									else if(field.m_nId == (int)CONFIG_FIELDS.BEST_BEFORE_TIME2)
									{
										sTemp = sTemp + CharPadRight(dTmp.Value.ToString("HH:mm"), nMaxLength2, ' ') + "\r\n";
									}
								}
								else
								{
									sTemp = sTemp + CharPadRight(c2.Text, nMaxLength2, ' ') + "\r\n";
								}
								
								chose = !chose;
							}
						}
					}
					editPanelMiscSettings[2] = sTemp;
				}

				return editPanelMiscSettings;
			}
			return null;
		}	

		public string[] ExportProg()
		{
			int nMaxLength1 = 50;
			int nMaxLength2 = 10;
			
			if(editPanelProgSel != null)
			{
				string[] sProg = new string[3];
				sProg[0] = "Program Select Settings";
				sProg[1] = "-------------------";
				string sTemp = "";

				foreach(Control c in editPanelProgSel.Controls)
				{
					foreach(Control c1 in c.Controls)
					{
						bool chose = true;
						foreach(Control c2 in c1.Controls)
						{
							if(chose)
							{
								sTemp = sTemp + CharPadRight(c2.Text, nMaxLength1, ' ');
								chose = !chose;

							}
							else
							{
								sTemp = sTemp + CharPadRight(c2.Text, nMaxLength2, ' ') + "\r\n";
								chose = !chose;
							}
						}
					}
					sProg[2] = sTemp;
				}
				return sProg;
			}
			return null;
		}

		/// <summary>
		/// Both PLU panels append to one buffer and write it into element 2, so the second page's
		/// rows follow the first's. Returns null only when neither panel exists.
		/// </summary>
		public string[] ExportPLU()
		{
			int nMaxLength1 = 50;
			int nMaxLength2 = 10;

			string[] sPLU = new string[3];
			sPLU[0] = "PLU File Selection";
			sPLU[1] = "------------------";

			string sTemp = "";

			if(editPanelPluFile != null)
			{
				
				foreach(Control c in editPanelPluFile.Controls)
				{
					foreach(Control c1 in c.Controls)
					{
						bool chose = true;
						foreach(Control c2 in c1.Controls)
						{
							if(chose)
							{
								sTemp = sTemp + CharPadRight(c2.Text, nMaxLength1, ' ');
								chose = !chose;
							}
							else
							{
								sTemp = sTemp + CharPadRight(c2.Text, nMaxLength2, ' ') + "\r\n";
								chose = !chose;
							}
						}
					}
					sPLU[2] = sTemp;
				}

			}

			if(editPanelPluFile01 != null)
			{
				foreach(Control c in editPanelPluFile01.Controls)
				{
					foreach(Control c1 in c.Controls)
					{
						bool chose = true;
						foreach(Control c2 in c1.Controls)
						{
							if(chose)
							{
								sTemp = sTemp + CharPadRight(c2.Text, nMaxLength1, ' ');
								chose = !chose;
							}
							else
							{
								sTemp = sTemp + CharPadRight(c2.Text, nMaxLength2, ' ') + "\r\n";
								chose = !chose;
							}
						}
					}
					sPLU[2] = sTemp;
				}

			}

			if(editPanelPluFile == null && editPanelPluFile01 == null)
			{
				sPLU = null;

			}
			return sPLU;
		}
		
		/// <summary>
		/// Same label-value walk for the TCP/IP panel; the read-only state of its controls does not
		/// affect their Text.
		/// </summary>
		public string[] ExportTCP()
		{
			if(editPanelTcpIpSet != null)
			{
				int nMaxLength1 = 50;
				int nMaxLength2 = 10;

				string[] sTCP = new string[3];
				sTCP[0] = "TCP/IP Settings";
				sTCP[1] = "------------------";

				string sTemp = "";

				foreach(Control c in editPanelTcpIpSet.Controls)
				{
					foreach(Control c1 in c.Controls)
					{
						bool chose = true;
						foreach(Control c2 in c1.Controls)
						{
							if(chose)
							{
								sTemp = sTemp + CharPadRight(c2.Text, nMaxLength1, ' ');
								chose = !chose;
							}
							else
							{
								sTemp = sTemp + CharPadRight(c2.Text, nMaxLength2, ' ') + "\r\n";
								chose = !chose;
							}
						}
					}
					sTCP[2] = sTemp;
				}
				return sTCP;

			}
			return null;
		}

		/// <summary>
		/// Reads the cassette blocks directly, not the UI. Each cassette produces a header with its
		/// number, a dash line and one padded row per cassette field. With no cassettes, only the
		/// two heading lines remain.
		/// </summary>
		public string[] ExportCassette()
		{
			int nMaxLength1 = 50;
			int nMaxLength2 = 10;

			string[] sCassetteSettings = new string[m_ScaleConfig.m_aCassette.Count + 2];
			sCassetteSettings[0] = "Cassette Settings";
			sCassetteSettings[1] = "------------------";
					
		
			int j = 2;
			for(int i = 0; i < m_ScaleConfig.m_aCassette.Count; i ++)
			{
				int nNo = i + 1;
				string sTemp1 = "";

				sTemp1 = CharPadRight("Cassette No:", nMaxLength1, ' ') + CharPadRight(nNo.ToString(), nMaxLength2, ' ') + "\r\n";
				sTemp1 = sTemp1 + "-------------------------------------------------------" + "\r\n";
				SlpDataBlock dataTmp = (SlpDataBlock) m_ScaleConfig.m_aCassette[i];
				
				foreach(SlpField field in m_ScaleConfig.m_ScaleConfigSetup.m_aCassetteFields.m_aFields)
				{
					string s1 = CharPadRight(field.m_sName, nMaxLength1, ' ');
					string s2 = CharPadRight(System.Convert.ToString(dataTmp.GetObjectValue(field.m_nId)), nMaxLength2, ' ');
					sTemp1 = sTemp1 + s1 + s2 + "\r\n";
				}
			
				sCassetteSettings[j] = sTemp1;
				j ++;
			}

			return sCassetteSettings;
		}

		private void ViewFile(string dir)
		{
			// Replacing FileName means the file opens through its shell association, not through
			// the "notepad" given to the constructor.
			System.Diagnostics.ProcessStartInfo start = new System.Diagnostics.ProcessStartInfo("notepad");
			start.FileName = dir;
			start.UseShellExecute = true;
			System.Diagnostics.Process.Start(start);
		}

		private string CharPadLeft(string src, int length, char c)
		{
			if(src.Length > length)
				return src;
			return new string(c, length - src.Length) + src;
		}

		/// <summary>
		/// Pads with c up to length, so ("Abc", 6) gives "Abc   ". Longer strings are returned
		/// whole, not truncated, which pushes the value column right.
		/// </summary>
		private string CharPadRight(string src, int length, char c)
		{
			if (src.Length > length)
				return src;
			return src + new string(c, length - src.Length);	
		}

		/// <summary>
		/// In read-only mode, all panel inputs are disabled and Reset is off. Send also needs
		/// master mode and DIRECT_STORE support.
		/// </summary>
		private void RefreshButtons()
		{
			if(!m_bIsModifyData)
			{
				RefreshEditPanels();
			}
			buttonResetValues.Enabled = m_bIsModifyData;
			buttonSend2Scale.Enabled = m_bIsModifyData && this.m_bMaster && m_SlpClient.IsOperationSupported(SlpOperationId.DIRECT_STORE);

		}

		private void RefreshEditPanels()
		{
			RefreshEditPanel(editPanelRomSwitch1);
			RefreshEditPanel(editPanelRomSwitch2);
			RefreshEditPanel(editPanelPluFile);
			RefreshEditPanel(editPanelPluFile01);
			RefreshEditPanel(editPanelProgSel);
			RefreshEditPanel(editPanelMiscSet);
			RefreshEditPanel(editPanelTcpIpSet);
			RefreshEditPanel(editPanelSetup1);
			RefreshEditPanel(editPanelSetup2);
		}

		/// <summary>
		/// Uses the same rule as the TCP/IP tab: only controls whose runtime type name ends exactly
		/// in "Label" stay enabled.
		/// </summary>
		private void RefreshEditPanel(FieldEditPanelCustom editPanel)
		{
			if(editPanel == null)
				return;
			foreach(Control cPanel in editPanel.Controls)
			{
				foreach(Control cGroup in cPanel.Controls)
				{
					foreach(Control c in cGroup.Controls)
					{
						string[] strArray = c.GetType().ToString().Split('.');
						if(strArray[strArray.Length -1] != "Label" && strArray[strArray.Length -1] != "Label")
						{
							c.Enabled = false;
						}
					}
				}
			}	
		}

		private void buttonLoadData_Click(object sender, System.EventArgs e)
		{
			OpenFileDialog dlg = new OpenFileDialog();
			dlg.RestoreDirectory = true;
			dlg.Filter = "Config files (*.cfg)|*.cfg|All files (*.*)|*.*";
			// A cancelled dialog or a blank file name ends silently.
			if( dlg.ShowDialog() != DialogResult.OK || dlg.FileName.Trim() == "")
				return;

			SlpScaleConfig aScaleConfig = DoLoadConfigDataFromFile(dlg.FileName);			
			if(aScaleConfig == null)
			{
				MessageBox.Show(ResourceManage.GetString("LoadConfigDataFileFailed"), SlpApp.theApp.sSoftName);
				return;
			}

			// The loaded file must match the current model, PLU file size and ROM switch size;
			// otherwise it is rejected and nothing changes.
			if(aScaleConfig.m_ScaleConfigSetup.m_nModel != this.m_ScaleConfig.m_ScaleConfigSetup.m_nModel ||
				aScaleConfig.m_ScaleConfigSetup.m_nPluFileSize != this.m_ScaleConfig.m_ScaleConfigSetup.m_nPluFileSize ||
				aScaleConfig.m_ScaleConfigSetup.m_nRomSwitchSize != this.m_ScaleConfig.m_ScaleConfigSetup.m_nRomSwitchSize)
			{
				MessageBox.Show(ResourceManage.GetString("ScaleTypeDifference"), SlpApp.theApp.sSoftName);
				return;
			}
			
			// Tabs are cleared before IniForm rebuilds them from the loaded data, and IniForm also
			// takes a new backup, so Reset afterwards returns to the loaded values.
			this.tabControl1.TabPages.Clear();
			CopyConfigDataToBak(aScaleConfig, m_ScaleConfig);
			IniForm();
		}

		/// <summary>
		/// Any exception while reading the file gives null, which the caller reports as a load
		/// failure.
		/// </summary>
		private SlpScaleConfig DoLoadConfigDataFromFile(string sFileName)
		{
			SlpScaleConfig aScaleConfig = null;
			try
			{
				aScaleConfig = new SlpScaleConfig(sFileName);
			}
			catch
			{
			}
			return aScaleConfig;
		}

		/// <summary>
		/// Suggests "&lt;address&gt;_Config.cfg"; the address comes from GetIpAddress.
		/// </summary>
		private void buttonSaveData_Click(object sender, System.EventArgs e)
		{
			System.Windows.Forms.SaveFileDialog saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
			m_sIpAdrr = GetIpAddress();
			saveFileDialog1.FileName = m_sIpAdrr + "_Config.cfg";
			saveFileDialog1.Filter = "Config Files(*.cfg)|*.cfg|All Files(*.*)|*.*";			
			saveFileDialog1.OverwritePrompt = true;
			if(saveFileDialog1.ShowDialog() == DialogResult.OK)
			{
				DoSaveConfigData2File(saveFileDialog1.FileName);
			}
			saveFileDialog1.Dispose();
		}

		private void DoSaveConfigData2File(string sFileName)
		{
			try
			{
				System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
				// FileMode.Create replaces an existing file of the same name.
				BinaryWriter bw = new BinaryWriter(new System.IO.FileStream(sFileName, FileMode.Create, FileAccess.Write));
				SlpArchive slpArchive = new SlpArchive(bw);
				m_ScaleConfig.SlpSerialize(slpArchive);
				System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
				slpArchive.Close();
				MessageBox.Show(ResourceManage.GetString("SaveConfigDataFileSuccessed"), SlpApp.theApp.sSoftName);
			}
			catch (Exception e)
			{
				MessageBox.Show(ResourceManage.GetString("SaveConfigDataFileFailed") + e.Message.ToString(), SlpApp.theApp.sSoftName);		
			}
		}

		/// <summary>
		/// Copies aSrc into aDes, whatever the method name suggests. ROM switch and PLU bytes are
		/// copied into aDes's existing arrays. The data table is shallow-cloned into a new block,
		/// so entries added or replaced later in one table do not appear in the other. Cassette
		/// blocks are added as the same objects, not copies.
		/// </summary>
		private void CopyConfigDataToBak(SlpScaleConfig aSrc, SlpScaleConfig aDes)
		{
			int nTemp = 0;
			for(nTemp = 0; nTemp < aSrc.m_aRomSwitches.Length; nTemp ++)
			{
				aDes.m_aRomSwitches[nTemp] = aSrc.m_aRomSwitches[nTemp];
			}
			for(nTemp = 0; nTemp < aSrc.m_aPluFile.Length; nTemp ++)
			{
				aDes.m_aPluFile[nTemp] = aSrc.m_aPluFile[nTemp];
			}
			SlpDataBlock tmpData = new SlpDataBlock();
			SlpTypeHashtable aHashtable = new SlpTypeHashtable((Hashtable)(aSrc.m_Data.m_aData).Clone());
			tmpData.m_aData = aHashtable;
			aDes.m_Data = tmpData;
			aDes.m_aCassette.Clear();
			foreach(SlpDataBlock cassette in aSrc.m_aCassette)
			{
				aDes.m_aCassette.Add(cassette);
			}
		}
	
	}
}
