/*
 * Lets the user view and edit one scale configuration held in m_ScaleConfig, which the caller must
 * set, together with m_SlpClient, before the form loads. On load, InitArrayList sorts the setup's
 * fields into per-group lists and reads the machine records. InitForm then turns each group into
 * tab pages of up to 36 fields, with each group's pages tagged from its own base number, and a
 * backup copy is taken. Field panels read values through fieldEditPanel_OnGetValue and write edits
 * straight back into m_ScaleConfig through the change handlers. The buttons send the config to
 * chosen scales, save or load it as a file, restore the backup, or dump the page contents as text.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.Resources;

using Teltavik.Slp.AppLogic;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Setup;
using Teltavik.Slp.UI.WinControls;
using Teltavik.Slp.Resource;
using Teltavik.Slp.SlpClientTools;
using Teltavik.Slp.Utils;
using System.Text;
using System.IO;

namespace Teltavik.Slp.SlpAdvanceTools
{
    /// <summary>
    /// Summary description for ScaleUni7ConfigDialog.
    /// </summary>
    public class ScaleUni7ConfigDialog : FormEx
	{
        /// <summary>
        /// Holds every page. The groups are told apart by the page Tag values, not by tab position:
        /// field pages use tags 0 to 99 and the machine page uses 100. The Export methods and
        /// RefreshMachinePage2 find their pages only by these tags.
        /// </summary>
        private TabEx tabMain;
        /// <summary>
        /// One list is handed to every field panel as its m_aFieldOffset, so all panels share the
        /// same instance. The dialog itself only passes it on and never reads it.
        /// </summary>
        ArrayList m_aFieldOffset = new ArrayList();
        /// <summary>
        /// Every field panel made by AddTabPage is appended here in creation order, and
        /// DoResetValues walks this list to refresh them. The machine page is built without a field
        /// panel, so it is not in this list and is refreshed separately.
        /// </summary>
        ArrayList m_aPanelList = new ArrayList();
        ButtonEx buttonSend2Scale;
        ButtonEx buttonClose;
        /// <summary>
        /// Public, and set by the caller before the dialog is shown. Checking operation support,
        /// getting data-set ids, sending and fetching the scale status list all go through this
        /// client.
        /// </summary>
        public SlpClient m_SlpClient;
        /// <summary>
        /// Public, and set by the caller before the form loads, because the Load handler reads its
        /// setup section and data block at once. It is the live store: every edit on the pages is
        /// written into it, and both sending and saving use it as it stands at that moment.
        /// </summary>
        public SlpScaleUni7Config m_ScaleConfig;
        /// <summary>
        /// Optional. When it is not null, its address names the default save and dump files.
        /// Otherwise GetIpAddress builds the address from the config's own IP value.
        /// </summary>
        public SlpScaleSts m_SlpScaleSts;
        /// <summary>
        /// Backup of the config, created in the Load handler and overwritten after each successful
        /// file load. Reset Values copies it back over m_ScaleConfig.
        /// </summary>
        SlpScaleUni7Config m_ScaleConfigbak;
        /// <summary>
        /// Used as a running tag counter. Each Init page method sets it to its group's base and
        /// adds one for each page it makes, so its value only means something inside one such call.
        /// </summary>
        int m_nPageCount = 0;//First PageTab is the setup mode parameter,start from 0.

        /// <summary>
        /// Machine count as last read from, or written to, config value 0. It is updated on load,
        /// after a file load, after a reset that finds machine records, and after the machine edit
        /// dialog closes.
        /// </summary>
        int m_nMaxMachineCount = 0;
        /// <summary>
        /// Fields per tab page. It also decides whether a group's page titles get a " #n" suffix,
        /// which happens only when the group has more fields than this.
        /// </summary>
        const int m_nMaxSelectedFunctionCount = 36;

        /// <summary>
        /// Gate for pageChanged. It is false until the pages exist, and a file load sets it false
        /// again while the tabs are cleared and rebuilt.
        /// </summary>
        bool m_bIsRefreshTabpage = false;
        /// <summary>
        /// Template for the machine page, taken from the first entry of the setup's machine fields.
        /// It is assigned only when that list is not empty. Only the machine page builders and the
        /// Edit button handler read its three members.
        /// </summary>
        SlpSetupUni7ScaleConfig.m_aDataDisMachineChild m_MachineSetting;

        /// <summary>
        /// Text of the machine page's three columns: machine number, send flag and address. Index 0
        /// holds each column title and index n holds machine n. MachineSelectChanged and
        /// ExportDataMachine both depend on that layout.
        /// </summary>
        ArrayList m_sMachineInfo1 = new ArrayList();
        ArrayList m_sMachineInfo2 = new ArrayList();
        ArrayList m_sMachineInfo3 = new ArrayList();
        /// <summary>
        /// Emptied after a file load and after Reset Values.
        /// </summary>
        ArrayList m_aMachineDelete = new ArrayList();
        /// <summary>
        /// Scale address for the dump heading. It stays empty until Dump to file is used, and it is
        /// set just before DumpFile runs.
        /// </summary>
        string m_sIpAdrr = "";
        ButtonEx buttonLoadData;
        ButtonEx buttonSaveData;
        ButtonEx buttonResetValues;
        ButtonEx buttonDump2File;
        /// <summary>
        /// Designer component container, disposed with the form when it is not null.
        /// </summary>
        private System.ComponentModel.Container components;

        /// <summary>
        /// One field list per group. They are filled by InitArrayList and its Add...FieldList
        /// helpers, then paged into tabs by InitForm. The setup and misc lists are cleared on every
        /// build. The others are cleared only inside their own helper, which runs only when the
        /// setup lists options for that group.
        /// </summary>
        SlpFieldList  setupsettinglist       = new SlpFieldList();
        SlpFieldList  miscSettingList        = new SlpFieldList();
        SlpFieldList  keyLockDisplayList     = new SlpFieldList();
        SlpFieldList  keyLockFuncList        = new SlpFieldList();
        SlpFieldList  keyLockStrokeList      = new SlpFieldList();
        SlpFieldList  pluOverwriteList       = new SlpFieldList();
        SlpFieldList  presetReportCumuList   = new SlpFieldList();
        SlpFieldList  presetReportDailyList  = new SlpFieldList();
        SlpFieldList  presetReportWeeklyList = new SlpFieldList();
        SlpFieldList  DataDisDataList        = new SlpFieldList();
        /// <summary>
        /// One 8-byte array per machine record, in the same order as in the config's machine area.
        /// This same list object is given to the Edit dialog, and afterwards it is written back
        /// into the config.
        /// </summary>
        SlpArrayList  DataMachineList        = new SlpArrayList();

        /// <summary>
        /// Builds the designer controls and passes their texts through
        /// ResourceManage.ChangeControlText. The pages are not built here but in the Load handler,
        /// because they depend on m_ScaleConfig and the constructor does not set it.
        /// </summary>
        public ScaleUni7ConfigDialog()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
            ResourceManage.ChangeControlText(this.Controls);
            //Owner Draw Tabcontrol
            tabMain.DrawMode = TabDrawMode.OwnerDrawFixed;
            // Owner drawing is needed so drawItem can style the selected tab differently.
            tabMain.DrawItem += new DrawItemEventHandler(this.drawItem);
            // The handler is attached now, but it does nothing until m_bIsRefreshTabpage is set
            // after the pages exist.
            tabMain.SelectedIndexChanged += new EventHandler(this.pageChanged);
        }

        /// <summary>
        /// With OwnerDrawFixed set, the tab captions are drawn only by this handler, each inside
        /// its own bounds. The family comes from the form's font and the size from the tab
        /// control's font.
        /// </summary>
        private void drawItem(object sender ,DrawItemEventArgs e)
        {       
            // The guard keeps TabPages[e.Index] from being read when the tab control has no pages.
            if(tabMain.TabPages.Count > 0)
            {
                // The tab name is used as the selection marker, not the index. pageChanged keeps
                // it in step with the selected tab.
                if (tabMain.TabPages[e.Index].Name == "aaa")
                {
                    // With the designer's tab font of 9 points, the selected caption is drawn at
                    // 8.5 points bold and the other captions at 8.8 points regular. A new Font
                    // object is created on every draw call.
                    e.Graphics.DrawString(tabMain.TabPages[e.Index].Text, new Font(this.Font.FontFamily, tabMain.Font.Size - 0.5f, FontStyle.Bold), Brushes.Blue, (RectangleF)e.Bounds);
                }
                else
                {
                    e.Graphics.DrawString(tabMain.TabPages[e.Index].Text, new Font(this.Font.FontFamily, tabMain.Font.Size - 0.2f), Brushes.Black, (RectangleF)e.Bounds);
                }
            }
        }

        /// <summary>
        /// Moves the "aaa" marker to the newly selected tab and redraws, so drawItem highlights
        /// that tab.
        /// </summary>
        private void pageChanged(object sender, EventArgs e)
        {
            // Before the pages are built, and while a file is being loaded, tab changes are
            // ignored.
            if (!m_bIsRefreshTabpage)
                return;

            // Numbering starts at 1 and counts only the tabs that are not selected. With four tabs
            // and the second one selected, the others become bbb1, bbb2 and bbb3.
            int i = 1;
            // The selected tab is renamed "aaa" and every other tab gets a unique "bbb" name.
            // drawItem then highlights only the selected tab.
            this.tabMain.SelectedTab.Name = "aaa";
            foreach (TabPage page in this.tabMain.TabPages)
            {
                if (page != this.tabMain.SelectedTab)
                {
                    page.Name = "bbb" + i.ToString();
                    i++;
                }
            }
            // Refresh redraws every tab header, so the previously selected tab loses its highlight
            // at once.
            this.tabMain.Refresh();        
        }  
 
		/// <summary>
		/// Disposes the designer container, then lets the base form release its controls.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
                if (components != null)
                    components.Dispose();
            }
			base.Dispose( disposing );
		}

        #region Windows Form Designer generated code
		/// <summary>
		/// Designer layout. The Close button has no Click handler and closes the dialog through its
		/// Cancel DialogResult. The other five buttons and the form's Load event are wired here.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ScaleUni7ConfigDialog));
            this.tabMain = new TabEx();
            this.buttonSend2Scale = new ButtonEx();
            this.buttonClose = new ButtonEx();
            this.buttonLoadData = new ButtonEx();
            this.buttonSaveData = new ButtonEx();
            this.buttonResetValues = new ButtonEx();
            this.buttonDump2File = new ButtonEx();
            this.SuspendLayout();
            // 
            // tabMain
            // 
            this.tabMain.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.tabMain.ItemSize = new System.Drawing.Size(0, 16);
            this.tabMain.Location = new System.Drawing.Point(16, 8);
            this.tabMain.Multiline = true;
            this.tabMain.Name = "tabMain";
            this.tabMain.SelectedIndex = 0;
            this.tabMain.Size = new System.Drawing.Size(936, 636);
            this.tabMain.TabIndex = 0;
            // 
            // buttonSend2Scale
            // 
            this.buttonSend2Scale.BackImage = null;
            this.buttonSend2Scale.ButtonType = ((Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes)((Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.Send | Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.SaveAs)));
            this.buttonSend2Scale.Image = ((System.Drawing.Image)(resources.GetObject("buttonSend2Scale.Image")));
            this.buttonSend2Scale.Location = new System.Drawing.Point(650, 650);
            this.buttonSend2Scale.Name = "buttonSend2Scale";
            this.buttonSend2Scale.Size = new System.Drawing.Size(62, 30);
            this.buttonSend2Scale.TabIndex = 12;
            this.buttonSend2Scale.Text = "S&end to Scale...";
            this.buttonSend2Scale.UseVisualStyleBackColor = false;
            this.buttonSend2Scale.Click += new System.EventHandler(this.buttonSend2Scale_Click);
            // 
            // buttonClose
            // 
            this.buttonClose.BackImage = null;
            this.buttonClose.ButtonType = ((Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes)((Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.Save | Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.SaveAs)));
            this.buttonClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonClose.Image = ((System.Drawing.Image)(resources.GetObject("buttonClose.Image")));
            this.buttonClose.Location = new System.Drawing.Point(789, 650);
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.Size = new System.Drawing.Size(62, 30);
            this.buttonClose.TabIndex = 11;
            this.buttonClose.Text = "Close";
            this.buttonClose.UseVisualStyleBackColor = false;
            // 
            // buttonLoadData
            // 
            this.buttonLoadData.BackImage = null;
            this.buttonLoadData.ButtonType = ((Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes)((Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.Load | Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.SaveAs)));
            this.buttonLoadData.Image = ((System.Drawing.Image)(resources.GetObject("buttonLoadData.Image")));
            this.buttonLoadData.Location = new System.Drawing.Point(94, 650);
            this.buttonLoadData.Name = "buttonLoadData";
            this.buttonLoadData.Size = new System.Drawing.Size(62, 30);
            this.buttonLoadData.TabIndex = 15;
            this.buttonLoadData.Text = "&Load Data";
            this.buttonLoadData.UseVisualStyleBackColor = false;
            this.buttonLoadData.Click += new System.EventHandler(this.buttonLoadData_Click);
            // 
            // buttonSaveData
            // 
            this.buttonSaveData.BackImage = null;
            this.buttonSaveData.ButtonType = ((Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes)((Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.Cancel | Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.SaveAs)));
            this.buttonSaveData.Image = ((System.Drawing.Image)(resources.GetObject("buttonSaveData.Image")));
            this.buttonSaveData.Location = new System.Drawing.Point(233, 650);
            this.buttonSaveData.Name = "buttonSaveData";
            this.buttonSaveData.Size = new System.Drawing.Size(62, 30);
            this.buttonSaveData.TabIndex = 14;
            this.buttonSaveData.Text = "&Save Data";
            this.buttonSaveData.UseVisualStyleBackColor = false;
            this.buttonSaveData.Click += new System.EventHandler(this.buttonSaveData_Click);
            // 
            // buttonResetValues
            // 
            this.buttonResetValues.BackImage = null;
            this.buttonResetValues.ButtonType = ((Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes)((Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.Del | Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.SaveAs)));
            this.buttonResetValues.Image = ((System.Drawing.Image)(resources.GetObject("buttonResetValues.Image")));
            this.buttonResetValues.Location = new System.Drawing.Point(372, 650);
            this.buttonResetValues.Name = "buttonResetValues";
            this.buttonResetValues.Size = new System.Drawing.Size(62, 30);
            this.buttonResetValues.TabIndex = 13;
            this.buttonResetValues.Text = "&Reset Values";
            this.buttonResetValues.UseVisualStyleBackColor = false;
            this.buttonResetValues.Click += new System.EventHandler(this.buttonResetValues_Click);
            // 
            // buttonDump2File
            // 
            this.buttonDump2File.BackImage = null;
            this.buttonDump2File.ButtonType = ((Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes)((Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.Dump | Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.SaveAs)));
            this.buttonDump2File.Image = ((System.Drawing.Image)(resources.GetObject("buttonDump2File.Image")));
            this.buttonDump2File.Location = new System.Drawing.Point(511, 650);
            this.buttonDump2File.Name = "buttonDump2File";
            this.buttonDump2File.Size = new System.Drawing.Size(62, 30);
            this.buttonDump2File.TabIndex = 16;
            this.buttonDump2File.Text = "&Dump to file ...";
            this.buttonDump2File.UseVisualStyleBackColor = false;
            this.buttonDump2File.Click += new System.EventHandler(this.buttonDump2File_Click);
            // 
            // ScaleUni7ConfigDialog
            // 
            this.ClientSize = new System.Drawing.Size(974, 692);
            this.Controls.Add(this.buttonDump2File);
            this.Controls.Add(this.buttonLoadData);
            this.Controls.Add(this.buttonSaveData);
            this.Controls.Add(this.buttonResetValues);
            this.Controls.Add(this.buttonSend2Scale);
            this.Controls.Add(this.buttonClose);
            this.Controls.Add(this.tabMain);
            this.Font = new System.Drawing.Font("Tahoma", 9F);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ScaleUni7ConfigDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Scale Config Data";
            this.Load += new System.EventHandler(this.ScaleUni7ConfigDialog_Load);
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Builds the field lists and pages from m_ScaleConfig, marks the first tab as selected,
        /// and then takes the backup that Reset Values restores.
        /// </summary>
        private void ScaleUni7ConfigDialog_Load(object sender, EventArgs e)
        {//编辑页面
            // Pages are added in InitForm. The flag is set only after that, so page changes during
            // the build do not rename tabs.
            tabMain.TabPages.Clear();
            
            // InitArrayList must run first. It fills the group lists, m_MachineSetting and
            // DataMachineList, and InitForm reads all of them.
            InitArrayList();
            
            InitForm();

            // With no pages at all the flag stays false, so pageChanged never acts.
            if (tabMain.TabPages.Count > 0)
            {
                // drawItem draws the tab named "aaa" in bold blue. This marks the first page as
                // selected before any selection change has happened.
                tabMain.TabPages[0].Name = "aaa";
                tabMain.Refresh();
                m_bIsRefreshTabpage = true;
            }

            // The backup is built from the same setup as the config, so its arrays have the same
            // lengths before the copy. Reset Values restores from this backup.
            m_ScaleConfigbak = new SlpScaleUni7Config(m_ScaleConfig.m_ScaleConfigSetup);
            CopyConfigDataToBak(m_ScaleConfig, m_ScaleConfigbak);
            // Config value 0 is the number of machines. It is read after the copy, from the live
            // config.
            m_nMaxMachineCount = m_ScaleConfig.m_Data.GetNumericValue(0);
        }

        /// <summary>
        /// Copies one config's nine byte sections and its data values into another config whose
        /// arrays already exist. Despite its name it is used in three directions: config to backup
        /// at load, backup to config on reset, and loaded file to config.
        /// </summary>
        private void CopyConfigDataToBak(SlpScaleUni7Config aSrc,SlpScaleUni7Config aDes)
        {

            // The byte arrays are copied element by element into arrays the destination already
            // owns. Each destination array must therefore be at least as long as the source array.
            // buttonLoadData_Click checks the model and every section size before it copies.
            for (int ID = 0; ID < aSrc.m_aDataDistributionData.Length; ID++)
                aDes.m_aDataDistributionData[ID] = aSrc.m_aDataDistributionData[ID];

            for (int ID = 0; ID < aSrc.m_aDataDistributionMachine.Length; ID++)
                aDes.m_aDataDistributionMachine[ID] = aSrc.m_aDataDistributionMachine[ID];

            for (int ID = 0; ID < aSrc.m_aKeyLockDisplayKey.Length; ID++)
                aDes.m_aKeyLockDisplayKey[ID] = aSrc.m_aKeyLockDisplayKey[ID];

            for (int ID = 0; ID < aSrc.m_aKeyLockFuncKey.Length; ID++)
                aDes.m_aKeyLockFuncKey[ID] = aSrc.m_aKeyLockFuncKey[ID];

            for (int ID = 0; ID < aSrc.m_aKeyLockStrokeKey.Length; ID++)
                aDes.m_aKeyLockStrokeKey[ID] = aSrc.m_aKeyLockStrokeKey[ID];

            for (int ID = 0; ID < aSrc.m_aPluOverride.Length; ID++)
                aDes.m_aPluOverride[ID] = aSrc.m_aPluOverride[ID];

            for (int ID = 0; ID < aSrc.m_aPresetReportCumu.Length; ID++)
                aDes.m_aPresetReportCumu[ID] = aSrc.m_aPresetReportCumu[ID];

            for (int ID = 0; ID < aSrc.m_aPresetReportDaily.Length; ID++)
                aDes.m_aPresetReportDaily[ID] = aSrc.m_aPresetReportDaily[ID];

            for (int ID = 0; ID < aSrc.m_aPresetReportWeekly.Length; ID++)
                aDes.m_aPresetReportWeekly[ID] = aSrc.m_aPresetReportWeekly[ID];

            // The destination's data block object is replaced by a new one that holds only the
            // cloned table.
            SlpDataBlock m_Data = new SlpDataBlock();
            // Only the hashtable is cloned. The destination gets its own table, so editing
            // m_ScaleConfig later does not change the backup's values. The objects stored in the
            // table are shared between both tables.
            SlpTypeHashtable m_aData = new SlpTypeHashtable((Hashtable)((Hashtable)aSrc.m_Data.m_aData).Clone());
            m_Data.m_aData = m_aData;
            aDes.m_Data = m_Data;
        }

        /// <summary>
        /// Rebuilds the group field lists and the machine record list from m_ScaleConfig. It runs
        /// at load and after a file load, and in both cases before InitForm.
        /// </summary>
        private void InitArrayList() 
        {
            //distinguish different function group: Setup ,Misc,Plu etc
            setupsettinglist.m_aFields.Clear();
            miscSettingList.m_aFields.Clear();
            // Only general fields go to the setup and misc lists. The other groups are built from
            // their own setup lists further down.
            foreach (SlpField field in m_ScaleConfig.m_ScaleConfigSetup.m_aGeneralFields.m_aFields)
            {
                if (field.m_bIsDisplay && field.m_bIsEnabled)
                {
                    bool flag = false;
                    // A general field is shown only if it is visible, enabled and listed among the
                    // fields the scale exchanges. Flag 1 puts it on the setup pages and flag 2 on
                    // the misc pages.
                    foreach (ScaleConfigUni7CommsField config in m_ScaleConfig.m_ScaleConfigSetup.m_aConfigCommsFields)
                    {
                        if (field.m_nId == (int)config.m_nFieldId)
                        {
                            flag = true;
                            break;
                        }
                    }
                    if (flag)
                    {
                        // A field whose slot-0 flag is neither 1 nor 2 joins neither list, even
                        // though it passed the display, enabled and comms checks.
                        if (field.GetFlag(0) == 1)
                        {
                            setupsettinglist.m_aFields.Add(field);
                        }
                        if (field.GetFlag(0) == 2)
                        {
                            miscSettingList.m_aFields.Add(field);
                        }
                    }
                }
            }
             
            //PLU Overwrite
            if (m_ScaleConfig.m_ScaleConfigSetup.m_aPluFields.Count > 0)
            {
                AddPluFieldtoFieldList();
            }

            //KeyLock DisplayKeyList
            if (m_ScaleConfig.m_ScaleConfigSetup.m_aKeyLockDisplayFields.Count > 0)
            {
                AddKeyLockdisplayFieldList();
            }

            //KeyLock Function List
            if (m_ScaleConfig.m_ScaleConfigSetup.m_aKeyLockFunctionFields.Count > 0)
            {
                AddKeyLockFunctionFieldList();
            }

            //KeyLock StrokeKey
            if (m_ScaleConfig.m_ScaleConfigSetup.m_aKeyLockStrokeFields.Count > 0)
            {
                AddKeyLockStrokeFieldList();
            }

            //DataDistribution Data
            if (m_ScaleConfig.m_ScaleConfigSetup.m_aDataDistributionDataFields.Count > 0)
            {
                AddDataDisDataFieldList();
            }

            //PreSet Report Cumulative
            if (m_ScaleConfig.m_ScaleConfigSetup.m_aPresetReportCumuFields.Count > 0)
            {
                AddPresetReportCumuFieldList();
            }

            //Preset Report Daily
            if (m_ScaleConfig.m_ScaleConfigSetup.m_aPresetReportDailyFields.Count > 0)
            {
                AddPresetReportDailyFieldList();
            }

            //Preset Report Weekly
            if (m_ScaleConfig.m_ScaleConfigSetup.m_aPresetReportWeeklyFields.Count > 0)
            {
                AddPresetReportWeeklyFieldList();
            }

            // The list is emptied even when the setup has no machine fields. In that case the
            // machine page is not built at all.
            DataMachineList.Clear();
            if (m_ScaleConfig.m_ScaleConfigSetup.m_aDataDistributionMachineFields.Count > 0)
            {   //DataDistribution Machine
                // This is the template that names the three machine columns and supplies the send-flag
                // choices used when the machine page is built.
                m_MachineSetting = (SlpSetupUni7ScaleConfig.m_aDataDisMachineChild)m_ScaleConfig.m_ScaleConfigSetup.m_aDataDistributionMachineFields[0];
                //Init ArrayList of Machine
                for (int i = 1; i <= 32; i++)
                {
                    // Records are read in order, and the first one whose machine-number byte is 0
                    // ends the list. At most 32 records of 8 bytes are read, covering bytes
                    // 0..255.
                    if (m_ScaleConfig.m_aDataDistributionMachine[8 * i - 8] == 0)
                        break;
                    // Each record is copied out, so the page and the Edit dialog work on these
                    // copies. MachineSelectChanged and buttonOperationClick write their changes
                    // back into the config themselves.
                    byte[] sMachine = new byte[8] {	
                            m_ScaleConfig.m_aDataDistributionMachine[8 * i - 8],
							m_ScaleConfig.m_aDataDistributionMachine[8 * i - 7],
                            m_ScaleConfig.m_aDataDistributionMachine[8 * i - 6],
                            m_ScaleConfig.m_aDataDistributionMachine[8 * i - 5],
                            m_ScaleConfig.m_aDataDistributionMachine[8 * i - 4],
                            m_ScaleConfig.m_aDataDistributionMachine[8 * i - 3],
                            m_ScaleConfig.m_aDataDistributionMachine[8 * i - 2],
                            m_ScaleConfig.m_aDataDistributionMachine[8 * i - 1]
                            };
                    DataMachineList.Add(sMachine);
                }
            }
        }

        /// <summary>
        /// Turns each weekly report option listed in the setup into a one-byte field with the
        /// choices NO PRINT and PRINT, keeping the setup's order. The list is cleared first, so
        /// running it again does not add fields twice.
        /// </summary>
        private void AddPresetReportWeeklyFieldList()
        {
            presetReportWeeklyList.m_aFields.Clear();
            foreach (SlpFieldValue fieldValue in m_ScaleConfig.m_ScaleConfigSetup.m_aPresetReportWeeklyFields)
            {
                SlpField field = new SlpField();
                // The option's value is used both as the field id and as the index into the weekly
                // report array, which the panel uses through OnGetValue and OnNumericValueChanged.
                field.m_nId = fieldValue.m_nValue;
                field.m_sName = fieldValue.m_sName;
                field.m_nSeqNo = fieldValue.m_nValue;
                // Each Add...FieldList method stamps its own group flag into slot 0. The value
                // handlers switch on this flag to pick the array to use.
                field.SetFlag(0, 11);
                field.m_bIsDisplay = true;
                // The field type is short integer, although each field is one byte. The numeric
                // handler casts the value to byte when it stores it.
                field.m_nType = dbType.dbShortInt;
                SlpFieldValue value1 = new SlpFieldValue();
                value1.m_nValue = 0;
                value1.m_sName = "NO PRINT";
                field.m_aValues.Add(value1);
                SlpFieldValue value2 = new SlpFieldValue();
                value2.m_nValue = 1;
                value2.m_sName = "PRINT";
                field.m_aValues.Add(value2);
                // Each field is one byte with two choices, 0 or 1.
                field.m_nSize = 1;
                presetReportWeeklyList.m_aFields.Add(field);
            }
        }

        /// <summary>
        /// Same construction as the weekly helper, for the daily report options. The fields are
        /// tagged FieldFlags.FLAGDAILYPRT, so reads and writes go to m_aPresetReportDaily.
        /// </summary>
        private void AddPresetReportDailyFieldList()	
        {
            presetReportDailyList.m_aFields.Clear();
			foreach(SlpFieldValue fieldValue in m_ScaleConfig.m_ScaleConfigSetup.m_aPresetReportDailyFields)
			{
				SlpField field=new SlpField();
				field.m_nId      = fieldValue.m_nValue;
				field.m_sName    = fieldValue.m_sName;
				field.m_nSeqNo   = fieldValue.m_nValue;
				field.SetFlag(0, (int)FieldFlags.FLAGDAILYPRT);
				field.m_bIsDisplay = true;
				field.m_nType    = dbType.dbShortInt;
				SlpFieldValue value1=new SlpFieldValue();
				value1.m_nValue = 0;
				value1.m_sName  = "NO PRINT";
				field.m_aValues.Add(value1);
				SlpFieldValue value2=new SlpFieldValue();
				value2.m_nValue = 1;
				value2.m_sName  = "PRINT";
				field.m_aValues.Add(value2);				
                field.m_nSize = 1;
                presetReportDailyList.m_aFields.Add(field);
			}
        }     

        /// <summary>
        /// Same construction for the cumulative report options. The fields are tagged
        /// FieldFlags.FLAGCUMPRT, so reads and writes go to m_aPresetReportCumu.
        /// </summary>
        private void AddPresetReportCumuFieldList()	
        {
            presetReportCumuList.m_aFields.Clear();
			foreach(SlpFieldValue fieldValue in m_ScaleConfig.m_ScaleConfigSetup.m_aPresetReportCumuFields)
			{
				SlpField field=new SlpField();
				field.m_nId      = fieldValue.m_nValue;
				field.m_sName    = fieldValue.m_sName;
				field.m_nSeqNo   = fieldValue.m_nValue;
				field.SetFlag(0, (int)FieldFlags.FLAGCUMPRT);
                field.m_bIsDisplay = true;
				field.m_nType    = dbType.dbShortInt;
				SlpFieldValue value1=new SlpFieldValue();
				value1.m_nValue = 0;
				value1.m_sName  = "NO PRINT";
				field.m_aValues.Add(value1);
				SlpFieldValue value2=new SlpFieldValue();
				value2.m_nValue = 1;
				value2.m_sName  = "PRINT";
				field.m_aValues.Add(value2);				
                field.m_nSize = 1;
                presetReportCumuList.m_aFields.Add(field);
			}
        }

        /// <summary>
        /// Same construction for the data-distribution options, but with the choices NO and YES.
        /// The fields are tagged FieldFlags.FLAGDATADISTIBUTION, so values go to
        /// m_aDataDistributionData.
        /// </summary>
        private void AddDataDisDataFieldList()	
        {
            DataDisDataList.m_aFields.Clear();
			foreach(SlpFieldValue fieldValue in m_ScaleConfig.m_ScaleConfigSetup.m_aDataDistributionDataFields)
			{
				SlpField field=new SlpField();
				field.m_nId      = fieldValue.m_nValue;
				field.m_sName    = fieldValue.m_sName;
				field.m_nSeqNo   = fieldValue.m_nValue;
				field.SetFlag(0, (int)FieldFlags.FLAGDATADISTIBUTION);
				field.m_bIsDisplay = true;
				field.m_nType    = dbType.dbShortInt;
				SlpFieldValue value1=new SlpFieldValue();
				value1.m_nValue = 0;
				value1.m_sName  = "NO";
				field.m_aValues.Add(value1);
				SlpFieldValue value2=new SlpFieldValue();
				value2.m_nValue = 1;
				value2.m_sName  = "YES";
				field.m_aValues.Add(value2);				
                field.m_nSize = 1;
                DataDisDataList.m_aFields.Add(field);
			}
        }

        /// <summary>
        /// Same construction for the stroke key options, with the choices OFF and ON. The fields
        /// are tagged FieldFlags.FLAGKEYLOCKSTROKE, so values go to m_aKeyLockStrokeKey.
        /// </summary>
        private void AddKeyLockStrokeFieldList()	
        {
            keyLockStrokeList.m_aFields.Clear();
			foreach(SlpFieldValue fieldValue in m_ScaleConfig.m_ScaleConfigSetup.m_aKeyLockStrokeFields)
			{
				SlpField field=new SlpField();
				field.m_nId      = fieldValue.m_nValue;
				field.m_sName    = fieldValue.m_sName;
				field.m_nSeqNo   = fieldValue.m_nValue;
				field.SetFlag(0, (int)FieldFlags.FLAGKEYLOCKSTROKE);
				field.m_bIsDisplay = true;
				field.m_nType    = dbType.dbShortInt;
				SlpFieldValue value1=new SlpFieldValue();
				value1.m_nValue = 0;
				value1.m_sName  = "OFF";
				field.m_aValues.Add(value1);
				SlpFieldValue value2=new SlpFieldValue();
				value2.m_nValue = 1;
				value2.m_sName  = "ON";
				field.m_aValues.Add(value2);				
                field.m_nSize = 1;
                keyLockStrokeList.m_aFields.Add(field);
			}
        }     

        /// <summary>
        /// Same construction for the function key options, with OFF and ON. The fields are tagged
        /// FieldFlags.FLAGKEYLOCKFUNC, so values go to m_aKeyLockFuncKey.
        /// </summary>
        private void AddKeyLockFunctionFieldList()	
        {
            keyLockFuncList.m_aFields.Clear();
			foreach(SlpFieldValue fieldValue in m_ScaleConfig.m_ScaleConfigSetup.m_aKeyLockFunctionFields)
			{
				SlpField field=new SlpField();
				field.m_nId      = fieldValue.m_nValue;
				field.m_sName    = fieldValue.m_sName;
				field.m_nSeqNo   = fieldValue.m_nValue;
				field.SetFlag(0, (int)FieldFlags.FLAGKEYLOCKFUNC);
				field.m_bIsDisplay = true;
				field.m_nType    = dbType.dbShortInt;
				SlpFieldValue value1=new SlpFieldValue();
				value1.m_nValue = 0;
				value1.m_sName  = "OFF";
				field.m_aValues.Add(value1);
				SlpFieldValue value2=new SlpFieldValue();
				value2.m_nValue = 1;
				value2.m_sName  = "ON";
				field.m_aValues.Add(value2);				
                field.m_nSize = 1;
                keyLockFuncList.m_aFields.Add(field);
			}
        }  

        /// <summary>
        /// Same construction for the display key options, with OFF and ON. The fields are tagged
        /// FieldFlags.FLAGKEYLOCKDISPLAY, so values go to m_aKeyLockDisplayKey.
        /// </summary>
        private void AddKeyLockdisplayFieldList()	
        {
            keyLockDisplayList.m_aFields.Clear();
			foreach(SlpFieldValue fieldValue in m_ScaleConfig.m_ScaleConfigSetup.m_aKeyLockDisplayFields)
			{
				SlpField field=new SlpField();
				field.m_nId      = fieldValue.m_nValue;
				field.m_sName    = fieldValue.m_sName;
				field.m_nSeqNo   = fieldValue.m_nValue;
				field.SetFlag(0, (int)FieldFlags.FLAGKEYLOCKDISPLAY);
				field.m_bIsDisplay = true;
				field.m_nType    = dbType.dbShortInt;
				SlpFieldValue value1=new SlpFieldValue();
				value1.m_nValue = 0;
				value1.m_sName  = "OFF";
				field.m_aValues.Add(value1);
				SlpFieldValue value2=new SlpFieldValue();
				value2.m_nValue = 1;
				value2.m_sName  = "ON";
				field.m_aValues.Add(value2);				
                field.m_nSize = 1;
                keyLockDisplayList.m_aFields.Add(field);
			}
        }

        /// <summary>
        /// Same construction for the PLU options, with NO and YES. The fields are tagged
        /// FieldFlags.FLAGPLUOVERWRITE, so values go to m_aPluOverride.
        /// </summary>
        private void AddPluFieldtoFieldList()
        {
            pluOverwriteList.m_aFields.Clear();
            foreach (SlpFieldValue fieldValue in m_ScaleConfig.m_ScaleConfigSetup.m_aPluFields)
            {
                SlpField field = new SlpField();
                field.m_nId = fieldValue.m_nValue;
                field.m_sName = fieldValue.m_sName;
                field.m_nSeqNo = fieldValue.m_nValue;
                field.SetFlag(0, (int)FieldFlags.FLAGPLUOVERWRITE);
                field.m_bIsDisplay = true;
                field.m_nType = dbType.dbShortInt;
                SlpFieldValue value1 = new SlpFieldValue();
                value1.m_nValue = 0;
                value1.m_sName = "NO";
                field.m_aValues.Add(value1);
                SlpFieldValue value2 = new SlpFieldValue();
                value2.m_nValue = 1;
                value2.m_sName = "YES";
                field.m_aValues.Add(value2);
                field.m_nSize = 1;
                pluOverwriteList.m_aFields.Add(field);
            }
        }

        /// <summary>
        /// Page order in the tabs is setup, misc, PLU, the three key-lock groups, data-distribution
        /// data, daily, weekly, cumulative, and then the machines. Tag bases follow the numbers in
        /// these comments, not this order.
        /// </summary>
        private void InitForm() 
        {
            //page0:  setup 0 -- 9
            InitSetupPage();
            //page1:  misc  10 -- 19
            InitMiscPage();
            //page2:  Plu   20 -- 29
            InitPluPage();
            //page3:  Key Lock Display Key  30 -- 39
            InitKeyLockDisplay();
            //page4 KeyLock Function Key	40 -- 49
            InitKeyLockFunc();
            //page5: Key Lock Stroke Key	50 -- 59
            InitKeyLockStroke();
            //page6: Data Distribution Data	60 -- 69
            InitDataDisData();
            //page7: PreSet Report Daily  80 -- 89
            InitPresetReportDaily();
            //page8: PreSet Report Weekly	90 -- 99
            InitPresetReportWeekly();
            //page9: PreSet Report Cumulative	70 -- 79
            InitPresetReportCumu();           
            //page10: Data Dis Machine  100
            InitDataDisMachine();

        }

        /// <summary>
        /// Builds the machine page by hand rather than with a field panel. It adds column titles,
        /// an Edit button, and one row of three controls for each record in DataMachineList. The
        /// page is skipped when the setup lists no machine fields, and the titles and Edit button
        /// appear even when there are no records.
        /// </summary>
        private void InitDataDisMachine()
        {
            if (m_ScaleConfig.m_ScaleConfigSetup.m_aDataDistributionMachineFields.Count > 0)
            {
                m_sMachineInfo1.Clear();
                m_sMachineInfo2.Clear();
                m_sMachineInfo3.Clear();

                // The title is looked up through ResourceManage, as are the other page titles.
                string title = ResourceManage.GetString("Data Distribution:Machine");
                System.Drawing.Font fontSource = new System.Drawing.Font("Arial", 8);

                TabPage page = null;

                page = new TabPage(title);
                page.Font = fontSource;
                // Tag 100 marks the machine page. RefreshMachinePage2 looks for this tag to find
                // the page and rebuild its rows.
                page.Tag = 100;
                this.tabMain.TabPages.Add(page);

                //Seprate line
                Panel panel = new Panel();
                // The separator is as tall as the page minus 40 pixels and sits at x = 460,
                // between the left and right machine columns.
                panel.Size = new System.Drawing.Size(1, page.Height - 40);
                panel.BackColor = System.Drawing.Color.Black;
                panel.Location = new System.Drawing.Point(460, 20);
                panel.Parent = page;
                //Machine first Column

                LabelTitleEx m0 = new LabelTitleEx();
                m0.Text = m_MachineSetting.MachineNo.m_sName;
                m0.Size = new System.Drawing.Size(100, 20);
                m0.Location = new System.Drawing.Point(32, 14);
                m0.Parent = page;
                // Index 0 of each m_sMachineInfo list holds the column title. The dump writes
                // these lists row by row, so the title line comes first.
                m_sMachineInfo1.Add(m0.Text);

                LabelTitleEx m1 = new LabelTitleEx();
                m1.Text = m_MachineSetting.SendFlag.m_sName;
                m1.Size = new System.Drawing.Size(100, 20);
                m1.Location = new System.Drawing.Point(152, 14);
                m1.Parent = page;
                m_sMachineInfo2.Add(m1.Text);

                LabelTitleEx m2 = new LabelTitleEx();
                m2.Text = m_MachineSetting.MachineAddr.m_sName;
                m2.Size = new System.Drawing.Size(100, 20);
                m2.Location = new System.Drawing.Point(288, 14);
                m2.Parent = page;
                m_sMachineInfo3.Add(m2.Text);

                // Edit... opens the machine list editor. The number and address boxes are
                // read-only, so machines can only be added, removed or readdressed through that
                // editor.
                ButtonEx button = new ButtonEx();
                button.ButtonType = ButtonEx.ButtonTypes.Edit;
                button.Text = ResourceManage.GetString("Edit...");
                button.Size = new System.Drawing.Size(62, 30);
                button.Location = new System.Drawing.Point(780, 10);
                button.Parent = page;
                button.Click += new System.EventHandler(buttonOperationClick);

                //Init ArrayList of Machine
                if (DataMachineList.Count == 0)
                    return;
                //Machine Before added in second column.
                int y = 38;
                int x = 0;
                int w = 0;
                int z = 0;
                // MachineNumeric is the 1-based row number. It is stored in each row control's
                // Tag, and MachineSelectChanged uses it to find both the record and its config
                // offset.
                int MachineNumeric = 1;

                foreach (byte[] DbMachineList in DataMachineList)
                {
                    if (DbMachineList.Length == 0)
                        return;

                    // Machines 1..16 fill the left half of the page and machines 17..32 fill the
                    // right half, beyond the separator at x = 460.
                    if (MachineNumeric > 16)
                    {
                        x = 488;	//Machine Number
                        w = 608;	//Send Flag
                        z = 744;	//IP Address
                    }
                    else
                    {
                        x = 32;	//Machine Number
                        w = 152;	//Send Flag
                        z = 288;	//IP Address
                    }

                    TextBox txtNo = new TextBox();
                    txtNo.Size = new System.Drawing.Size(90, 21);
                    txtNo.Location = new System.Drawing.Point(x, y);
                    txtNo.ReadOnly = true;
                    // The machine number is shown as the decimal value of byte 0, so a byte of 12
                    // is shown as "12".
                    txtNo.Text = DbMachineList[0].ToString();

                    txtNo.Tag = MachineNumeric;
                    txtNo.Parent = page;
                    m_sMachineInfo1.Add(txtNo.Text);

                    ComboBoxEx cmbSend = new ComboBoxEx();
                    cmbSend.Size = new System.Drawing.Size(112, 23);
                    cmbSend.Location = new System.Drawing.Point(w, y);
                    cmbSend.Tag = MachineNumeric;
                    cmbSend.DropDownStyle = ComboBoxStyle.DropDownList;


                    // The combo items follow the template's send-flag values in order, so combo
                    // index i is the i-th listed choice.
                    foreach (SlpFieldValue sendflagString in m_MachineSetting.SendFlag.m_aValues)
                        cmbSend.Items.Add(sendflagString.m_sName);
                    // The row's send-flag byte is turned into its display name and then matched
                    // against the combo items. If the value has no matching name, IndexOf returns
                    // -1 and nothing is selected.
                    cmbSend.SelectedIndex = cmbSend.Items.IndexOf(m_MachineSetting.SendFlag.GetValueString((int)DbMachineList[1])); ;
                    // The handler is attached only after the initial selection is set, so filling
                    // the combo does not write back into the config.
                    cmbSend.SelectedIndexChanged += new System.EventHandler(this.MachineSelectChanged);
                    cmbSend.Parent = page;
                    // The combo's current text is what the dump later prints for this row. If no
                    // item matched the stored value, that text is empty.
                    m_sMachineInfo2.Add(cmbSend.Text);

                    FormatTextBox txtIP = new FormatTextBox();
                    txtIP.Size = new System.Drawing.Size(152, 21);
                    txtIP.Location = new System.Drawing.Point(z, y);
                    txtIP.Tag = MachineNumeric;

                    txtIP.ListSeparator = ".";
                    txtIP.FormatTxt = "000.000.000.000";
                    // InitialControl is called twice: first with no value once the format is set,
                    // and then again with the 12-character address string.
                    txtIP.InitialControl();

                    byte[] sip = new byte[4];
                    int tmpoffset = 4;
                    // Bytes 4..7 of the record hold the IP address. Nl2Long reads them as one
                    // number from offset 4, and Long2nl splits that number back into the four
                    // octets shown.
                    long tmplongip = SlpConvert.Nl2Long(DbMachineList, ref tmpoffset);
                    SlpConvert.Long2nl(sip, System.Convert.ToInt64(tmplongip), 0);

                    // Each octet is padded on the left to three characters, so octets 10, 0, 0 and
                    // 25 give " 10  0  0 25". That is twelve characters, one for each digit place
                    // in the format.
                    txtIP.InitialControl(sip[0].ToString().PadLeft(3, ' ') + sip[1].ToString().PadLeft(3, ' ') + sip[2].ToString().PadLeft(3, ' ') + sip[3].ToString().PadLeft(3, ' '));
                    txtIP.ReadOnly = true;
                    txtIP.Parent = page;
                    m_sMachineInfo3.Add(txtIP.Text);
                    // The row counter moves on only after all three controls have taken its value
                    // as their Tag.
                    MachineNumeric++;

                    y = y + 30;
                    // Machine 17 starts again at the top row of the right half. Rows are 30 pixels
                    // apart, so machine 16 sits at y = 38 + 15 * 30 = 488.
                    if (MachineNumeric == 17)
                        y = 38;
                }
            }
        }

        /// <summary>
        /// Writes a changed send-flag choice both to the record copy in DataMachineList and to the
        /// config's machine area, and then updates the dump text. The combo index itself becomes
        /// the stored byte.
        /// </summary>
        private void MachineSelectChanged(Object sender, EventArgs e)
        {
            int MachineNumeric = (int)((ComboBoxEx)sender).Tag;
            int SelectedID = ((ComboBoxEx)sender).SelectedIndex;
            // Each machine takes 8 bytes, and the send flag is byte 1 of its record. The combo Tag
            // is the 1-based machine number, so 8 * n - 7 is that byte's offset. For machine 3
            // this is 17, which is 16 + 1.
            int m_nId = MachineNumeric * 8 - 7;
            ((Byte[])DataMachineList[MachineNumeric - 1])[1] = (Byte)SelectedID;
            m_ScaleConfig.m_aDataDistributionMachine[(m_nId)] = (Byte)SelectedID;
            // Row n's text sits at index n, because index 0 holds the column title. The bound
            // check skips the update when the list is shorter than that.
            if (MachineNumeric < m_sMachineInfo2.Count)
                m_sMachineInfo2[MachineNumeric] = ((ComboBoxEx)sender).Text;
        }
        /// <summary>
        /// Pages the weekly report fields the same way InitSetupPage pages the setup fields, with
        /// tags from 90 and the title "Preset Report:Weekly". With 40 fields it makes page "#1"
        /// with 36 fields tagged 90 and page "#2" with 4 fields tagged 91.
        /// </summary>
        private void InitPresetReportWeekly()
        {
            if (presetReportWeeklyList.m_aFields.Count == 0)
            {
                return;
            }

            string title = ResourceManage.GetString("Preset Report:Weekly");
            int nextPageNo = 1;
            m_nPageCount = 90;
            SlpFieldList tmpList = new SlpFieldList();
            bool isPlural = presetReportWeeklyList.m_aFields.Count > m_nMaxSelectedFunctionCount ? true : false;
            for (int i = 0; i < presetReportWeeklyList.m_aFields.Count; i++)
            {
                if (i < m_nMaxSelectedFunctionCount * nextPageNo - 1)
                {
                    tmpList.m_aFields.Add(presetReportWeeklyList.m_aFields[i]);
                }
                else if (i == (m_nMaxSelectedFunctionCount * nextPageNo - 1))
                {
                    tmpList.m_aFields.Add(presetReportWeeklyList.m_aFields[i]);
                    TabPage page = isPlural ? (new TabPage(title + " #" + nextPageNo.ToString())) : (new TabPage(title));
                    page.Tag = m_nPageCount;
                    m_nPageCount++;
                    FieldEditUni7PanelCustom fieldEditPanel = new FieldEditUni7PanelCustom();
                    // Every group page is a two-column field panel.
                    AddTabPage(page, fieldEditPanel, tmpList, 2);
                    tmpList.m_aFields.Clear();
                }
                else
                {
                    tmpList.m_aFields.Clear();
                    tmpList.m_aFields.Add(presetReportWeeklyList.m_aFields[i]);
                    nextPageNo++;
                }
            }

            if (tmpList.m_aFields.Count > 0)
            {
                TabPage page = isPlural ? (new TabPage(title + " #" + nextPageNo.ToString())) : (new TabPage(title));
                page.Tag = m_nPageCount;
                m_nPageCount++;
                FieldEditUni7PanelCustom fieldEditPanel = new FieldEditUni7PanelCustom();
                AddTabPage(page, fieldEditPanel, tmpList, 2);
            }
        }

        /// <summary>
        /// Pages the daily report fields like InitSetupPage, with tags from 80. Exactly 36 fields
        /// give one page with the plain title, tagged 80, because isPlural needs more than 36.
        /// </summary>
        private void InitPresetReportDaily()
        {
            if (presetReportDailyList.m_aFields.Count == 0)
            {
                return;
            }

            string title = ResourceManage.GetString("Preset Report:Daily");
            int nextPageNo = 1;
            m_nPageCount = 80;
            SlpFieldList tmpList = new SlpFieldList();
            bool isPlural = presetReportDailyList.m_aFields.Count > m_nMaxSelectedFunctionCount ? true : false;
            for (int i = 0; i < presetReportDailyList.m_aFields.Count; i++)
            {
                if (i < m_nMaxSelectedFunctionCount * nextPageNo - 1)
                {
                    tmpList.m_aFields.Add(presetReportDailyList.m_aFields[i]);
                }
                else if (i == (m_nMaxSelectedFunctionCount * nextPageNo - 1))
                {
                    tmpList.m_aFields.Add(presetReportDailyList.m_aFields[i]);
                    TabPage page = isPlural ? (new TabPage(title + " #" + nextPageNo.ToString())) : (new TabPage(title));
                    page.Tag = m_nPageCount;
                    m_nPageCount++;
                    FieldEditUni7PanelCustom fieldEditPanel = new FieldEditUni7PanelCustom();
                    AddTabPage(page, fieldEditPanel, tmpList, 2);
                    tmpList.m_aFields.Clear();
                }
                else
                {
                    tmpList.m_aFields.Clear();
                    tmpList.m_aFields.Add(presetReportDailyList.m_aFields[i]);
                    nextPageNo++;
                }
            }

            if (tmpList.m_aFields.Count > 0)
            {
                TabPage page = isPlural ? (new TabPage(title + " #" + nextPageNo.ToString())) : (new TabPage(title));
                page.Tag = m_nPageCount;
                m_nPageCount++;
                FieldEditUni7PanelCustom fieldEditPanel = new FieldEditUni7PanelCustom();
                AddTabPage(page, fieldEditPanel, tmpList, 2);
            }
        }

        /// <summary>
        /// Pages the cumulative report fields with tags from 70. InitForm calls this after the
        /// daily and weekly methods, so its tabs come after theirs although its tags are lower.
        /// </summary>
        private void InitPresetReportCumu()
        {
            if (presetReportCumuList.m_aFields.Count == 0)
            {
                return;
            }

            string title = ResourceManage.GetString("Preset Report:Cumulative");
            int nextPageNo = 1;
            m_nPageCount = 70;
            SlpFieldList tmpList = new SlpFieldList();
            bool isPlural = presetReportCumuList.m_aFields.Count > m_nMaxSelectedFunctionCount ? true : false;
            for (int i = 0; i < presetReportCumuList.m_aFields.Count; i++)
            {
                if (i < m_nMaxSelectedFunctionCount * nextPageNo - 1)
                {
                    tmpList.m_aFields.Add(presetReportCumuList.m_aFields[i]);
                }
                else if (i == (m_nMaxSelectedFunctionCount * nextPageNo - 1))
                {
                    tmpList.m_aFields.Add(presetReportCumuList.m_aFields[i]);
                    TabPage page = isPlural ? (new TabPage(title + " #" + nextPageNo.ToString())) : (new TabPage(title));
                    page.Tag = m_nPageCount;
                    m_nPageCount++;
                    FieldEditUni7PanelCustom fieldEditPanel = new FieldEditUni7PanelCustom();
                    AddTabPage(page, fieldEditPanel, tmpList, 2);
                    tmpList.m_aFields.Clear();
                }
                else 
                {
                    tmpList.m_aFields.Clear();
                    tmpList.m_aFields.Add(presetReportCumuList.m_aFields[i]);
                    nextPageNo++;
                }
            }

            if (tmpList.m_aFields.Count > 0)
            {
                TabPage page = isPlural ? (new TabPage(title + " #" + nextPageNo.ToString())) : (new TabPage(title));
                page.Tag = m_nPageCount;
                m_nPageCount++;
                FieldEditUni7PanelCustom fieldEditPanel = new FieldEditUni7PanelCustom();
                AddTabPage(page, fieldEditPanel, tmpList, 2);
            }
        }

        /// <summary>
        /// Pages the data-distribution fields with tags from 60. With 73 fields it makes pages of
        /// 36, 36 and 1 field, tagged 60, 61 and 62 and titled "#1" to "#3".
        /// </summary>
        private void InitDataDisData()
        {
            if (DataDisDataList.m_aFields.Count == 0)
            {
                return;
            }

            string title = ResourceManage.GetString("Data Distribution:Data");
            int nextPageNo = 1;
            m_nPageCount = 60;
            SlpFieldList tmpList = new SlpFieldList();
            bool isPlural = DataDisDataList.m_aFields.Count > m_nMaxSelectedFunctionCount ? true : false;
            for (int i = 0; i < DataDisDataList.m_aFields.Count; i++)
            {
                if (i < m_nMaxSelectedFunctionCount * nextPageNo - 1)
                {
                    tmpList.m_aFields.Add(DataDisDataList.m_aFields[i]);
                }
                else if (i == (m_nMaxSelectedFunctionCount * nextPageNo - 1))
                {
                    tmpList.m_aFields.Add(DataDisDataList.m_aFields[i]);
                    TabPage page = isPlural ? (new TabPage(title + " #" + nextPageNo.ToString())) : (new TabPage(title));
                    page.Tag = m_nPageCount;
                    m_nPageCount++;
                    FieldEditUni7PanelCustom fieldEditPanel = new FieldEditUni7PanelCustom();
                    AddTabPage(page, fieldEditPanel, tmpList, 2);
                    tmpList.m_aFields.Clear();
                }
                else
                {
                    tmpList.m_aFields.Clear();
                    tmpList.m_aFields.Add(DataDisDataList.m_aFields[i]);
                    nextPageNo++;
                }
            } 

            if (tmpList.m_aFields.Count > 0)
            {
                TabPage page = isPlural ? (new TabPage(title + " #" + nextPageNo.ToString())) : (new TabPage(title));
                page.Tag = m_nPageCount;
                m_nPageCount++;
                FieldEditUni7PanelCustom fieldEditPanel = new FieldEditUni7PanelCustom();
                AddTabPage(page, fieldEditPanel, tmpList, 2);
            }
        }

        /// <summary>
        /// Pages the stroke key fields with tags from 50 and the title "Key Lock:Stroke Key".
        /// </summary>
        private void InitKeyLockStroke()
        {
            if (keyLockStrokeList.m_aFields.Count == 0)
            {
                return;
            }

            string title = ResourceManage.GetString("Key Lock:Stroke Key");
            int nextPageNo = 1;
            m_nPageCount = 50;
            SlpFieldList tmpList = new SlpFieldList();
            bool isPlural = keyLockStrokeList.m_aFields.Count > m_nMaxSelectedFunctionCount ? true : false;
            for (int i = 0; i < keyLockStrokeList.m_aFields.Count; i++)
            {
                if (i < m_nMaxSelectedFunctionCount * nextPageNo - 1)
                {
                    tmpList.m_aFields.Add(keyLockStrokeList.m_aFields[i]);
                }
                else if (i == (m_nMaxSelectedFunctionCount * nextPageNo - 1))
                {
                    tmpList.m_aFields.Add(keyLockStrokeList.m_aFields[i]);
                    TabPage page = isPlural ? (new TabPage(title + " #" + nextPageNo.ToString())) : (new TabPage(title));
                    page.Tag = m_nPageCount;
                    m_nPageCount++;
                    FieldEditUni7PanelCustom fieldEditPanel = new FieldEditUni7PanelCustom();
                    AddTabPage(page, fieldEditPanel, tmpList, 2);
                    tmpList.m_aFields.Clear();
                }
                else
                {
                    tmpList.m_aFields.Clear();
                    tmpList.m_aFields.Add(keyLockStrokeList.m_aFields[i]);
                    nextPageNo++;
                }
            }

            if (tmpList.m_aFields.Count > 0)
            {
                TabPage page = isPlural ? (new TabPage(title + " #" + nextPageNo.ToString())) : (new TabPage(title));
                page.Tag = m_nPageCount;
                m_nPageCount++;
                FieldEditUni7PanelCustom fieldEditPanel = new FieldEditUni7PanelCustom();
                AddTabPage(page, fieldEditPanel, tmpList, 2);
            }
        }

        /// <summary>
        /// Pages the function key fields with tags from 40 and the title "Key Lock:Function Key".
        /// </summary>
        private void InitKeyLockFunc()
        {
            if (keyLockFuncList.m_aFields.Count == 0)
            {
                return;
            }

            string title = ResourceManage.GetString("Key Lock:Function Key");
            int nextPageNo = 1;
            m_nPageCount = 40;
            SlpFieldList tmpList = new SlpFieldList();
            bool isPlural = keyLockFuncList.m_aFields.Count > m_nMaxSelectedFunctionCount ? true : false;
            for (int i = 0; i < keyLockFuncList.m_aFields.Count; i++)
            {
                if (i < m_nMaxSelectedFunctionCount * nextPageNo - 1)
                {
                    tmpList.m_aFields.Add(keyLockFuncList.m_aFields[i]);
                }
                else if (i == (m_nMaxSelectedFunctionCount * nextPageNo - 1))
                {
                    tmpList.m_aFields.Add(keyLockFuncList.m_aFields[i]);
                    TabPage page = isPlural ? (new TabPage(title + " #" + nextPageNo.ToString())) : (new TabPage(title));
                    page.Tag = m_nPageCount;
                    m_nPageCount++;
                    FieldEditUni7PanelCustom fieldEditPanel = new FieldEditUni7PanelCustom();
                    AddTabPage(page, fieldEditPanel, tmpList, 2);
                    tmpList.m_aFields.Clear();
                }
                else
                {
                    tmpList.m_aFields.Clear();
                    tmpList.m_aFields.Add(keyLockFuncList.m_aFields[i]);
                    nextPageNo++;
                }
            }

            if (tmpList.m_aFields.Count > 0)
            {
                TabPage page = isPlural ? (new TabPage(title + " #" + nextPageNo.ToString())) : (new TabPage(title));
                page.Tag = m_nPageCount;
                m_nPageCount++;
                FieldEditUni7PanelCustom fieldEditPanel = new FieldEditUni7PanelCustom();
                AddTabPage(page, fieldEditPanel, tmpList, 2);
            }
        }

        /// <summary>
        /// Pages the display key fields with tags from 30 and the title "Key Lock:Display Key".
        /// </summary>
        private void InitKeyLockDisplay()
        {
            if (keyLockDisplayList.m_aFields.Count == 0)
            {
                return;
            }

            string title = ResourceManage.GetString("Key Lock:Display Key");
            int nextPageNo = 1;
            m_nPageCount = 30;
            SlpFieldList tmpList = new SlpFieldList();
            bool isPlural = keyLockDisplayList.m_aFields.Count > m_nMaxSelectedFunctionCount ? true : false;
            for (int i = 0; i < keyLockDisplayList.m_aFields.Count; i++)
            {
                if (i < m_nMaxSelectedFunctionCount * nextPageNo - 1)
                {
                    tmpList.m_aFields.Add(keyLockDisplayList.m_aFields[i]);
                }
                else if (i == (m_nMaxSelectedFunctionCount * nextPageNo - 1))
                {
                    tmpList.m_aFields.Add(keyLockDisplayList.m_aFields[i]);
                    TabPage page = isPlural ? (new TabPage(title + " #" + nextPageNo.ToString())) : (new TabPage(title));
                    page.Tag = m_nPageCount;
                    m_nPageCount++;
                    FieldEditUni7PanelCustom fieldEditPanel = new FieldEditUni7PanelCustom();
                    AddTabPage(page, fieldEditPanel, tmpList, 2);
                    tmpList.m_aFields.Clear();
                }
                else
                {
                    tmpList.m_aFields.Clear();
                    tmpList.m_aFields.Add(keyLockDisplayList.m_aFields[i]);
                    nextPageNo++;
                }
            }

            if (tmpList.m_aFields.Count > 0)
            {
                TabPage page = isPlural ? (new TabPage(title + " #" + nextPageNo.ToString())) : (new TabPage(title));
                page.Tag = m_nPageCount;
                m_nPageCount++;
                FieldEditUni7PanelCustom fieldEditPanel = new FieldEditUni7PanelCustom();
                AddTabPage(page, fieldEditPanel, tmpList, 2);
            }
        }

        /// <summary>
        /// Pages the PLU fields with tags from 20 and the title "PLU Overwrite".
        /// </summary>
        private void InitPluPage()
        { 
            if (pluOverwriteList.m_aFields.Count == 0)
            {
                return;
            }

            string title = ResourceManage.GetString("PLU Overwrite");
            m_nPageCount = 20;
            int nextPageNo = 1;
            SlpFieldList tmpList = new SlpFieldList();
            bool isPlural = pluOverwriteList.m_aFields.Count > m_nMaxSelectedFunctionCount ? true : false;
            for (int i = 0; i < pluOverwriteList.m_aFields.Count; i++)
            {
                if (i < m_nMaxSelectedFunctionCount * nextPageNo - 1)
                {
                    tmpList.m_aFields.Add(pluOverwriteList.m_aFields[i]);
                }
                else if (i == (m_nMaxSelectedFunctionCount * nextPageNo - 1))
                {
                    tmpList.m_aFields.Add(pluOverwriteList.m_aFields[i]);
                    TabPage page = isPlural ? (new TabPage(title + " #" + nextPageNo.ToString())) : (new TabPage(title));
                    page.Tag = m_nPageCount;
                    m_nPageCount++;
                    FieldEditUni7PanelCustom fieldEditPanel = new FieldEditUni7PanelCustom();
                    AddTabPage(page, fieldEditPanel, tmpList, 2);
                    tmpList.m_aFields.Clear();
                }
                else
                {
                    tmpList.m_aFields.Clear();
                    tmpList.m_aFields.Add(pluOverwriteList.m_aFields[i]);
                    nextPageNo++;
                }
            }

            if (tmpList.m_aFields.Count > 0)
            {
                TabPage page = isPlural ? (new TabPage(title + " #" + nextPageNo.ToString())) : (new TabPage(title));
                page.Tag = m_nPageCount;
                m_nPageCount++;
                FieldEditUni7PanelCustom fieldEditPanel = new FieldEditUni7PanelCustom();
                AddTabPage(page, fieldEditPanel, tmpList, 2);
            }
        }

        /// <summary>
        /// Pages setupsettinglist into tabs of up to 36 fields. Unlike most groups, it checks
        /// whether the config's data block has values rather than whether its own list has fields.
        /// An empty list still yields no page, because the loop adds nothing and the final flush is
        /// skipped.
        /// </summary>
        private void InitSetupPage()
        {
            // The setup and misc pages are skipped when the data block holds no values.
            if (m_ScaleConfig.m_Data.m_aData.Count == 0)
            {
                return;
            }

            string title = ResourceManage.GetString("Setup Settings");
            // Each group's page tags start at its own base: 0 for setup, 10 for misc, and so on up
            // to 90. The Export methods find a group's pages by the range base .. base + 8, so one
            // group may use at most nine pages, which is 324 fields, before its tags run into the
            // next group's range.
            m_nPageCount = 0;
            int nextPageNo = 1;
            SlpFieldList tmpList = new SlpFieldList();
            // The " #n" suffix is used only when the group needs more than one page. Exactly 36
            // fields gives a single page with the plain title.
            bool isPlural = setupsettinglist.m_aFields.Count > m_nMaxSelectedFunctionCount ? true : false;
            for (int i = 0; i < setupsettinglist.m_aFields.Count; i++)
            {
                // Pages hold 36 fields each (m_nMaxSelectedFunctionCount). While i is below 36 *
                // nextPageNo - 1, the field only joins the current page. At i == 36 * nextPageNo -
                // 1 the 36th field is added and the page is flushed. The next index, 36 *
                // nextPageNo, falls to the else branch and starts a new page. For 80 fields this
                // gives page #1 with fields 0..35, page #2 with 36..71 and page #3 with 72..79,
                // tagged 0, 1 and 2.
                if (i < m_nMaxSelectedFunctionCount * nextPageNo - 1)
                {
                    tmpList.m_aFields.Add(setupsettinglist.m_aFields[i]);
                }
                else if (i == (m_nMaxSelectedFunctionCount * nextPageNo - 1))
                {
                    tmpList.m_aFields.Add(setupsettinglist.m_aFields[i]);
                    TabPage page = isPlural ? (new TabPage(title + " #" + nextPageNo.ToString())) : (new TabPage(title));
                    page.Tag = m_nPageCount;
                    m_nPageCount++;
                    FieldEditUni7PanelCustom fieldEditPanel = new FieldEditUni7PanelCustom();
                    AddTabPage(page, fieldEditPanel, tmpList, 2);
                    tmpList.m_aFields.Clear();
                }
                else
                {
                    tmpList.m_aFields.Clear();
                    tmpList.m_aFields.Add(setupsettinglist.m_aFields[i]);
                    nextPageNo++;
                }
            }

            // This flushes the last, partly filled page. When the field count is an exact multiple
            // of 36 the list was already cleared at the last flush, so no empty page is added.
            if (tmpList.m_aFields.Count > 0)
            {
                TabPage page = isPlural ? (new TabPage(title + " #" + nextPageNo.ToString())) : (new TabPage(title));
                page.Tag = m_nPageCount;
                m_nPageCount++;
                FieldEditUni7PanelCustom fieldEditPanel = new FieldEditUni7PanelCustom();
                AddTabPage(page, fieldEditPanel, tmpList, 2);
            }
        }

        /// <summary>
        /// Pages miscSettingList with tags from 10, following the same rules as InitSetupPage,
        /// including the check on the data block.
        /// </summary>
        private void InitMiscPage()
        {        
            if (m_ScaleConfig.m_Data.m_aData.Count == 0)
            {
                return;
            }

            string title = ResourceManage.GetString("Misc Settings");
            m_nPageCount = 10;
            int nextPageNo = 1;
            SlpFieldList tmpList = new SlpFieldList();
            bool isPlural = miscSettingList.m_aFields.Count > m_nMaxSelectedFunctionCount ? true : false;
            for (int i = 0; i < miscSettingList.m_aFields.Count; i++)
            {
                if (i < m_nMaxSelectedFunctionCount * nextPageNo - 1)
                {
                    tmpList.m_aFields.Add(miscSettingList.m_aFields[i]);
                }
                else if (i == (m_nMaxSelectedFunctionCount * nextPageNo - 1))
                {
                    tmpList.m_aFields.Add(miscSettingList.m_aFields[i]);
                    TabPage page = isPlural ? (new TabPage(title + " #" + nextPageNo.ToString())) : (new TabPage(title));
                    page.Tag = m_nPageCount;
                    m_nPageCount++;
                    FieldEditUni7PanelCustom fieldEditPanel = new FieldEditUni7PanelCustom();
                    AddTabPage(page, fieldEditPanel, tmpList, 2);
                    tmpList.m_aFields.Clear();
                }
                else
                {
                    tmpList.m_aFields.Clear();
                    tmpList.m_aFields.Add(miscSettingList.m_aFields[i]);
                    nextPageNo++;
                }
            }

            if (tmpList.m_aFields.Count > 0)
            {
                TabPage page = isPlural ? (new TabPage(title + " #" + nextPageNo.ToString())) : (new TabPage(title));
                page.Tag = m_nPageCount;
                m_nPageCount++;
                FieldEditUni7PanelCustom fieldEditPanel = new FieldEditUni7PanelCustom();
                AddTabPage(page, fieldEditPanel, tmpList, 2);
            }
        }

        /// <summary>
        /// Adds one page holding one field panel, wires the panel to this dialog's value handlers,
        /// records the panel, and lets it build its controls. The number of columns comes from the
        /// caller, and every caller passes 2.
        /// </summary>
        private void AddTabPage(TabPage tabPage, FieldEditUni7PanelCustom fieldEditPanel, SlpFieldList fieldList, int m_nNumColumn)
        {
            try
            {
                // The page joins the tab control before the panel is sized from the page's Width
                // and Height.
                tabMain.TabPages.Add(tabPage);

                // The panel is 10 pixels smaller than the page in each direction.
                fieldEditPanel.Size = new System.Drawing.Size(tabPage.Width - 10, tabPage.Height - 10);
                // The panel keeps a reference to fieldList and does not copy it. The caller clears
                // tmpList right after this call, so InitFields must read the fields before that
                // happens.
                fieldEditPanel.m_FieldList = fieldList;
                tabPage.Controls.Add(fieldEditPanel);            

                fieldEditPanel.IsUserDefCtrlBackColor = true;
                fieldEditPanel.ControlBackColor = KnownColor.Control;
                fieldEditPanel.NumColumns = m_nNumColumn;
                // All panels share one offset list owned by the dialog.
                fieldEditPanel.m_aFieldOffset = m_aFieldOffset;

                // Every panel gets the same four handlers, so every page reads and writes
                // m_ScaleConfig through the same code, chosen by each field's group flag.
                fieldEditPanel.OnGetValue += new FieldEditUni7PanelCustom.OnGetValueDelegate(fieldEditPanel_OnGetValue);
                fieldEditPanel.OnNumericValueChanged += new FieldEditUni7PanelCustom.OnNumericValueChangedDelegate(fieldEditPanel_OnNumericValueChanged);
                fieldEditPanel.OnTextValueChanged += new FieldEditUni7PanelCustom.OnTextValueChangedDelegate(fieldEditPanel_OnTextValueChanged);
                fieldEditPanel.OnDateTimeValueChanged+=new FieldEditUni7PanelCustom.OnDateTimeValueChangedDelegate(fieldEditPanel_OnDateTimeValueChanged);

                // The panels are recorded so that Reset Values can refresh every page from the
                // restored config.
                m_aPanelList.Add(fieldEditPanel);
                // InitFields runs last, after the handlers are attached and the panel is recorded.
                // Any value reads or change events it raises therefore reach this dialog.
                fieldEditPanel.InitFields();
            }
            catch (System.Exception ex)
            {
                // If a page fails, the error is shown and the page stays in the tab control, but
                // the remaining pages are still built.
                MessageBox.Show(tabPage.Text + ex.Message.ToString(), SlpApp.theApp.sSoftName);
            }   
        }

        /// <summary>
        /// Supplies a field's current value to its panel from the store named by the field's group
        /// flag.
        /// </summary>
        private object fieldEditPanel_OnGetValue(SlpField field)
        {
            object value = null;
            // Slot 0 holds the group flag. For array groups it was set when the field was built.
            // Setup and misc fields keep the flag they came with.
            int InitMode = field.GetFlag(0);
            try
            {
                // The flag set on the field when it was built selects the backing store. m_nId is
                // the key into the data block, or the index into the group's byte array.
                switch (InitMode)
                {
                    //Setup Mode
                    case (int)FieldFlags.FLAGSETUP:
                        // Setup and misc fields are looked up by id in the keyed data block, so
                        // the returned object is of whatever type that block stores for the id.
                        value = m_ScaleConfig.m_Data.m_aData[field.m_nId];
                        break;
                    //Misc Mode
                    case (int)FieldFlags.FLAGMISC:
                        value = m_ScaleConfig.m_Data.m_aData[field.m_nId];                  
                        break;
                    //PLU Override
                    case (int)FieldFlags.FLAGPLUOVERWRITE:
                        // The array groups return one byte, boxed, taken at the field's id.
                        value = m_ScaleConfig.m_aPluOverride[field.m_nId];
                        break;
                    //KeyLock DisplayKeylist
                    case (int)FieldFlags.FLAGKEYLOCKDISPLAY:
                        value = m_ScaleConfig.m_aKeyLockDisplayKey[field.m_nId];
                        break;
                    //KeyLock FunctionKey
                    case (int)FieldFlags.FLAGKEYLOCKFUNC:
                        value = m_ScaleConfig.m_aKeyLockFuncKey[field.m_nId];
                        break;					
                    //KeyLock Stroke Key
                    case (int)FieldFlags.FLAGKEYLOCKSTROKE:
                        value = m_ScaleConfig.m_aKeyLockStrokeKey[field.m_nId];
                        break;	
                    //DataDistribution Data
                    case (int)FieldFlags.FLAGDATADISTIBUTION:
                        value = m_ScaleConfig.m_aDataDistributionData[field.m_nId];
                        break;	
                    //PreSet Report Cumulative
                    case (int)FieldFlags.FLAGCUMPRT:
                        value = m_ScaleConfig.m_aPresetReportCumu[field.m_nId];
                        break;	
                    //Preset Report Daily
                    case (int)FieldFlags.FLAGDAILYPRT:
                        value = m_ScaleConfig.m_aPresetReportDaily[field.m_nId];
                        break;	
                    //Preset Report Weekly
                    case (int)FieldFlags.FLAGWEEKLYPRT:
                        value = m_ScaleConfig.m_aPresetReportWeekly[field.m_nId];
                        break;	
                    // A field whose flag matches no group reads as 0.
                    default:
                        value = 0;
                        break;
                }

            }
            catch
            {
            }
            // The value is still null here if the lookup threw, for example when m_nId is past the
            // end of its array.
            return value;
        }

        private void fieldEditPanel_OnDateTimeValueChanged(SlpField field, ref DateTime dateValue)
        {

        }
      

        /// <summary>
        /// Stores an edited numeric value in the store chosen by the field's group flag. Returning
        /// false rejects the value. Every other path returns true, including a flag that matches no
        /// group, which stores nothing.
        /// </summary>
        private bool fieldEditPanel_OnNumericValueChanged(SlpField field, ref int nValue)
        {
            int InitMode = field.GetFlag(0);
            if (InitMode == (int)FieldFlags.FLAGSETUP ||
                InitMode == (int)FieldFlags.FLAGMISC)
            {
                // Only the setup and misc fields go into the keyed data block. Every other group
                // stores a single byte at index m_nId in its own array.
                int nMax = field.m_aValues.Count;
                //When the passwd is set ,Check if the value is valid input    
                if (field.m_nId == (int)ScaleConfigUni7ID.SCALE_SET_LOCK_NENT)
                {
                    // For the lock setting, 1 and 2 are refused with a message and the config is
                    // left unchanged. The value 0 and any other value pass.
                    if (nValue == 1 || nValue == 2)
                    {
                        MessageBox.Show(ResourceManage.GetString("Invalid input value"), SlpApp.theApp.sSoftName);
                        return false;
                    }
                }
                // SetValue is keyed by field id in the same block that OnGetValue reads, so the
                // panel sees the new value on its next read.
                m_ScaleConfig.m_Data.SetValue(field.m_nId, nValue);
            }

            if (InitMode == (int)FieldFlags.FLAGPLUOVERWRITE)
            {
                // The cast keeps only the low byte. These fields are built with just the values 0
                // and 1.
                m_ScaleConfig.m_aPluOverride[field.m_nId] = (byte)nValue;
            }
            
            if (InitMode == (int)FieldFlags.FLAGKEYLOCKDISPLAY)
            {
                m_ScaleConfig.m_aKeyLockDisplayKey[field.m_nId] = (byte)nValue;
            }

            if (InitMode == (int)FieldFlags.FLAGKEYLOCKFUNC)
            {
                m_ScaleConfig.m_aKeyLockFuncKey[field.m_nId] = (byte)nValue;
            }

            if (InitMode == (int)FieldFlags.FLAGKEYLOCKSTROKE)
            {
                m_ScaleConfig.m_aKeyLockStrokeKey[field.m_nId] = (byte)nValue;
            }

            if (InitMode == (int)FieldFlags.FLAGCUMPRT)
            {
                m_ScaleConfig.m_aPresetReportCumu[field.m_nId] = (byte)nValue;
            }

            if (InitMode == (int)FieldFlags.FLAGDAILYPRT)
            {
                m_ScaleConfig.m_aPresetReportDaily[field.m_nId] = (byte)nValue;
            }

            if (InitMode == (int)FieldFlags.FLAGWEEKLYPRT)
            {
                m_ScaleConfig.m_aPresetReportWeekly[field.m_nId] = (byte)nValue;
            }
            
            if (InitMode == (int)FieldFlags.FLAGDATADISTIBUTION)
            {
                m_ScaleConfig.m_aDataDistributionData[field.m_nId] = (byte)nValue;
            }
            return true;
        }

        private bool fieldEditPanel_OnSetNumericValue(SlpField field, int nValue)
        {
            return true;
        }

        /// <summary>
        /// Stores edited text for setup and misc fields only. Text edits for the other groups are
        /// not stored.
        /// </summary>
        private void fieldEditPanel_OnTextValueChanged(SlpField field, ref string sValue)
        {
            int InitMode = field.GetFlag(0);
            if (InitMode == (int)FieldFlags.FLAGSETUP ||
                InitMode == (int)FieldFlags.FLAGMISC)
            {
                // For the address and mask style fields the text path does not store anything.
                // Their values come in through the numeric path, which writes them into the data
                // block.
                if (!IsFormatDisplay(field))
                {
                    m_ScaleConfig.m_Data.SetValue(field.m_nId, sValue);
                }
            }
        }

        /// <summary>
        /// Returns true only for the five ids of the address, mask and similar settings, whose text
        /// the text handler keeps out of the data block.
        /// </summary>
        private bool IsFormatDisplay(SlpField field)
        {
            bool bDisplayFormat = false;
            if (field.m_nId == (int)ScaleConfigUni7ID.SCALE_SET_SUB_MASKV ||
                field.m_nId == (int)ScaleConfigUni7ID.SCALE_SET_IPADDR ||
                field.m_nId == (int)ScaleConfigUni7ID.SCALE_SET_SELV ||
                field.m_nId == (int)ScaleConfigUni7ID.SCALE_SET_SEL ||
                field.m_nId == (int)ScaleConfigUni7ID.SCALE_SET_DEFSEL)
                bDisplayFormat = true;

            return bDisplayFormat;
        }

        //change Hex Str to Num
        private Byte Hex2Num(string sHex)
        {
            // Hex digits are read from right to left and any other character is ignored. For
            // example, "1F" gives 1 * 16 + 15 = 31.
            double i = 0;
            for (int n = sHex.Length - 1; n >= 0; n--)
            {
                // A digit '0' to '9' adds its value times 16 raised to its place, counted from the
                // right and starting at 0.
                if (System.Convert.ToChar(sHex.Substring(n, 1)) >= 48 && System.Convert.ToChar(sHex.Substring(n, 1)) <= 57)//'0'-'9'
                {
                    i = i + System.Convert.ToInt32(sHex.Substring(n, 1)) * Math.Pow(16, (sHex.Length - n - 1));
                }
                // 'a' to 'f' and 'A' to 'F' map to 10 to 15. In "Ab", the 'b' adds 11 and the 'A'
                // adds 10 * 16, which gives 171.
                if (System.Convert.ToChar(sHex.Substring(n, 1)) >= 97 && System.Convert.ToChar(sHex.Substring(n, 1)) <= 102)//'a'-'f'
                {
                    i = i + System.Convert.ToInt32(10 + System.Convert.ToChar(sHex.Substring(n, 1)) - 97) * Math.Pow(16, (sHex.Length - n - 1));
                }
                if (System.Convert.ToChar(sHex.Substring(n, 1)) >= 65 && System.Convert.ToChar(sHex.Substring(n, 1)) <= 70)//'A'-'F'
                {
                    i = i + System.Convert.ToInt32(10 + System.Convert.ToChar(sHex.Substring(n, 1)) - 65) * Math.Pow(16, (sHex.Length - n - 1));
                }
            }
            // The sum is returned as a byte, so only inputs of up to two hex digits fit.
            return (Byte)i;
        }

        /// <summary>
        /// Lets the user pick target scales, sends the config to them, and reports the outcome. On
        /// success it shows a completion message chosen by the Uni3 setting and logs one event per
        /// scale.
        /// </summary>
        private void buttonSend2Scale_Click(object sender, System.EventArgs e)
        {
            // The selection dialog is given the config's model, and the config's Uni3 setting is
            // passed along on the next line.
            SelectScalesSortedList SelScaleDlg = new SelectScalesSortedList(m_SlpClient, (int)m_ScaleConfig.m_ScaleConfigSetup.m_nModel);
            SelScaleDlg.m_bIsUserForUni3 = m_ScaleConfig.m_ScaleConfigSetup.m_bIsUserForUni3;
            if (SelScaleDlg.ShowDialog() != DialogResult.OK)
                return;

            SlpErrCode err = DoSendToScale(SelScaleDlg.m_SelectScales);
            // Success is logged once for each selected scale that has a matching status entry.
            if (err == SlpErrCode.OK)
            {
                string sMessage = ResourceManage.GetString("Uni7ConfigSendCompleted");
                if (m_ScaleConfig.m_ScaleConfigSetup.m_bIsUserForUni3)
                    sMessage = ResourceManage.GetString("Uni3ConfigSendCompleted");

                MessageBox.Show(sMessage, SlpApp.theApp.sSoftName);
                LogScaleStatus(SelScaleDlg.m_SelectScales);
            }
            else 
            {
                // Any other result, including a cancel at the confirmation prompt, is passed to
                // ClientUtils.ShowErrorMessage.
                ClientUtils.ShowErrorMessage(err);
            }
        }

        /// <summary>
        /// Runs the send in steps, and any step can end it early: support checks, user
        /// confirmation, writing the config into each scale's data set, the send request with its
        /// progress dialog, and for some models a reset command.
        /// </summary>
        private SlpErrCode DoSendToScale(ArrayList aScales)
        {
            int iRequestId;
            int iData;

            SlpErrCode err = SlpErrCode.OK;
            try
            {
                // Nothing is sent unless every selected scale supports the send for this table and
                // the client supports the operation.
                if (!SlpClient.m_Setup.m_ScaleSettings.IsScaleOpSupported(SlpScaleOp.slpScaleOpSend, SlpDataTableId.ScaleConfigUni7, aScales)
                    || !m_SlpClient.IsOperationSupported(SlpOperationId.CFGUNI7))
                    return SlpErrCode.OperationNotAllowed;

                if (MessageBox.Show(ResourceManage.GetString("MsgSendConfigDataConfirm"), SlpApp.theApp.sSoftName, MessageBoxButtons.OKCancel) != DialogResult.OK)
                    return SlpErrCode.UserCancel;

                // The config is written to each scale's data set before the send. The first
                // failure stops the loop and returns that error, so scales later in the list are
                // not updated.
                foreach (int Id in aScales)
                {
                    // The returned iData identifies the data set that the table update on the next
                    // step writes to.
                    err = m_SlpClient.GetDataSetId(Id, true, out iData);
                    if (err != SlpErrCode.OK)
                        return err;

                    err = m_SlpClient.UpdateUni7ScaleConfigTable(iData, m_ScaleConfig);
                    if (err != SlpErrCode.OK)
                        return err;
                }

                // One send request covers all selected scales. The returned request id lets the
                // progress dialog follow it.
                err = m_SlpClient.SendToScale(aScales, SlpDataTableId.ScaleConfigUni7, 1L, 1L, out iRequestId);
                if (err == SlpErrCode.OK)
                {
                    ScaleCommsProgress ScaleProgressDlg = new ScaleCommsProgress();
                    ScaleProgressDlg.m_nRequestId = iRequestId;
                    ScaleProgressDlg.m_SlpClient = m_SlpClient;
                    // ShowDialog blocks until the progress dialog closes, and m_Result is read
                    // only after that.
                    ScaleProgressDlg.ShowDialog();

                    // A progress result other than Others is reported as no response, and in that
                    // case the reset step is skipped.
                    if (ScaleProgressDlg.m_Result != SlpScaleCmdStatus.Others)
                        return SlpErrCode.RES_SCALE_NO_RESPONSE;
                }
                else
                {
                    return err;
                }

                // Only the models that need it get a reset command after a send that worked. The
                // request's result becomes the method's result.
                if (SlpUtils.NeedSendResetKey(m_ScaleConfig.m_ScaleConfigSetup.m_nModel, 
                                              m_ScaleConfig.m_ScaleConfigSetup.m_bIsUserForUni3))
                {
                    SlpScaleCmd m_ScaleCmd = new SlpScaleCmd(SlpScaleOp.RES, 
                                  (int)SlpResetModeCode.SCALE_MODE_RESET, 1L, 1L);
                    ArrayList ScaleCmds = new ArrayList();
                    ScaleCmds.Add(m_ScaleCmd);
                    // Only this request's result is returned. Its progress is not shown.
                    err = m_SlpClient.RequestScaleOp(aScales, ScaleCmds, out iRequestId);
                 }


            }
            catch (Exception e)
            {
                // Any exception from the steps above is logged and shown here, and the caller
                // receives InternalSoftError.
                SlpClient.m_EventLog.LogException(e);
                ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError, e.Message);
                err = SlpErrCode.InternalSoftError;
            }

            return err;
        }

        /// <summary>
        /// Writes one application event for each selected scale, using the address and id from the
        /// current status list. If the list cannot be fetched, nothing is logged and no message is
        /// shown.
        /// </summary>
        private void LogScaleStatus(ArrayList sScales)
        {
            SlpArrayList m_ScalesSts;
            SlpErrCode err = m_SlpClient.GetScaleStatusList(out m_ScalesSts);
            if (err != SlpErrCode.OK)
                return;

            foreach (int id in sScales)
            {
                foreach (SlpScaleSts sts in m_ScalesSts)
                {
                    // The inner loop stops at the first status with a matching id, so each scale
                    // is logged at most once.
                    if (sts.m_nId == id)
                    {
                        string sEvent = string.Format(ResourceManage.GetString("LogSendConfigData"), sts.m_sAddress, sts.m_nId);
                        SlpClient.m_EventLog.LogAppEvent(0, sEvent);
                        break;
                    }
                }

            }
        }

        /// <summary>
        /// Returns the scale address used in default file names and in the dump heading.
        /// </summary>
        private string GetIpAddress() 
        {
            if (m_SlpScaleSts != null)
                return m_SlpScaleSts.m_sAddress;

            Object value = m_ScaleConfig.m_Data.GetObjectValue((int)ScaleConfigUni7ID.SCALE_SET_IPADDR);
            byte[] IPAdrr = new byte[4];
            //Long 2 nl
            SlpConvert.Long2nl(IPAdrr, System.Convert.ToInt64(value), 0);
            return IPAdrr[0].ToString().Trim() + "." + IPAdrr[1].ToString().Trim() + "." + IPAdrr[2].ToString().Trim() + "." + IPAdrr[3].ToString().Trim();
        }

        /// <summary>
        /// Asks for a target file, suggesting "&lt;address&gt;_Config.cfg", and writes the whole
        /// config there. Nothing is written if the dialog is cancelled.
        /// </summary>
        private void buttonSaveData_Click(object sender, System.EventArgs e)
        {
            SaveFileDialog saveDialog = new SaveFileDialog();
            string tmpAdress = GetIpAddress();
            saveDialog.FileName = tmpAdress + "_Config.cfg";
            saveDialog.Filter = "Config Files(*.cfg)|*.cfg|All Files(*.*)|*.*";
            saveDialog.OverwritePrompt = true;

            if (saveDialog.ShowDialog() == DialogResult.OK)
            {
                DoSaveConfigData2File(saveDialog.FileName);
            }

            saveDialog.Dispose();
        }

        /// <summary>
        /// Reads a config file and refuses it unless it matches this scale's model and section
        /// sizes. Otherwise it copies the file into m_ScaleConfig and rebuilds every page.
        /// </summary>
        private void buttonLoadData_Click(object sender, System.EventArgs e)
        {
            OpenFileDialog OpenDialog = new OpenFileDialog();
            OpenDialog.RestoreDirectory = true;
            OpenDialog.Filter = "Config files (*.cfg)|*.cfg|All files (*.*)|*.*";

            // A cancelled dialog or a blank file name ends the load here without a message.
            if (OpenDialog.ShowDialog() != DialogResult.OK || OpenDialog.FileName.Trim() == "")
            {
                return;
            }

            // A null result means the file constructor threw, for whatever reason.
            SlpScaleUni7Config tmpConfig = DoLoadConfigDataFromFile(OpenDialog.FileName);
            if (tmpConfig == null)
            {
                MessageBox.Show(ResourceManage.GetString("LoadConfigDataFileFailed"), SlpApp.theApp.sSoftName);
                return;
            }

            // The file must match the current scale in model and in every section size. Otherwise
            // the array copy into m_ScaleConfig would not line up, so the load is refused before
            // anything changes.
            if ((tmpConfig.m_ScaleConfigSetup.m_nModel != m_ScaleConfig.m_ScaleConfigSetup.m_nModel) ||
                (tmpConfig.m_ScaleConfigSetup.m_nDataDisDataSize != m_ScaleConfig.m_ScaleConfigSetup.m_nDataDisDataSize) ||
                (tmpConfig.m_ScaleConfigSetup.m_nDataDisMachineSize != m_ScaleConfig.m_ScaleConfigSetup.m_nDataDisMachineSize) ||
                (tmpConfig.m_ScaleConfigSetup.m_nKeyLockDisplaySize != m_ScaleConfig.m_ScaleConfigSetup.m_nKeyLockDisplaySize) ||
                (tmpConfig.m_ScaleConfigSetup.m_nKeyLockFunctionSize != m_ScaleConfig.m_ScaleConfigSetup.m_nKeyLockFunctionSize) ||
                (tmpConfig.m_ScaleConfigSetup.m_nKeyLockStrokeSize != m_ScaleConfig.m_ScaleConfigSetup.m_nKeyLockStrokeSize) ||
                (tmpConfig.m_ScaleConfigSetup.m_nPluSize != m_ScaleConfig.m_ScaleConfigSetup.m_nPluSize) ||
                (tmpConfig.m_ScaleConfigSetup.m_nPresetReportCumuSize != m_ScaleConfig.m_ScaleConfigSetup.m_nPresetReportCumuSize) ||
                (tmpConfig.m_ScaleConfigSetup.m_nPresetReportDailySize != m_ScaleConfig.m_ScaleConfigSetup.m_nPresetReportDailySize) ||
                (tmpConfig.m_ScaleConfigSetup.m_nPresetReportWeeklySize != m_ScaleConfig.m_ScaleConfigSetup.m_nPresetReportWeeklySize))
            {
                MessageBox.Show( ResourceManage.GetString("ScaleTypeDifference"), SlpApp.theApp.sSoftName);
                return;
            }

            // The flag is cleared before the tabs are cleared and rebuilt, so pageChanged does not
            // rename pages while the tab set is changing.
            m_bIsRefreshTabpage = false;
            tabMain.TabPages.Clear();
            // The loaded values are copied into m_ScaleConfig, and the pages are rebuilt from
            // them. The backup is then overwritten as well, so after a load Reset Values goes back
            // to the file's contents and not to the values the dialog opened with.
            CopyConfigDataToBak(tmpConfig, m_ScaleConfig);
            InitArrayList();
            InitForm();
            CopyConfigDataToBak(m_ScaleConfig, m_ScaleConfigbak);
            // The machine count is read again from the freshly copied data block.
            m_nMaxMachineCount = m_ScaleConfig.m_Data.GetNumericValue(0);
            m_aMachineDelete.Clear();
            if (tabMain.TabPages.Count > 0)
            {
                m_bIsRefreshTabpage = true;
                // Selecting tab 0 with the flag already true lets pageChanged rename the tabs. The
                // "aaa" name is then set again, so the first tab is marked even if no selection
                // event fired.
                tabMain.SelectedIndex = 0;
                tabMain.TabPages[0].Name = "aaa";
                tabMain.Refresh();
            } 
        }

        /// <summary>
        /// Returns the config read by the SlpScaleUni7Config file constructor, or null if that
        /// constructor throws.
        /// </summary>
        private SlpScaleUni7Config DoLoadConfigDataFromFile(string sFileName)
        {
            SlpScaleUni7Config m_tmpConfig = null;
            try
            {
                // Any exception while the file is read gives null, and the caller reports that the
                // load failed.
                m_tmpConfig = new SlpScaleUni7Config(sFileName);
            }
            catch
            {
            }
            return m_tmpConfig;
        }

        /// <summary>
        /// Restores the backup under a wait cursor, which is set back to the default afterwards.
        /// </summary>
        private void buttonResetValues_Click(object sender, System.EventArgs e)
        {
            System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;
            DoResetValues();
            // After a reset the list of deleted machines is emptied, in the same way as after a
            // file load.
            m_aMachineDelete.Clear();
            System.Windows.Forms.Cursor.Current = Cursors.Default;
        }
        /// <summary>
        /// Asks for a text file, suggesting "&lt;address&gt;_Config.txt", and writes the dump there
        /// if a name is chosen.
        /// </summary>
        private void buttonDump2File_Click(object sender, System.EventArgs e)
        {
            SaveFileDialog saveDialog = new SaveFileDialog();
            // The address is kept in m_sIpAdrr because DumpFile puts it in the report heading.
            m_sIpAdrr = GetIpAddress(); ;
            saveDialog.FileName = m_sIpAdrr + "_Config.txt";
            saveDialog.Filter = "Text Files(*.txt)|*.txt|All Files(*.*)|*.*";
            saveDialog.OverwritePrompt = true;
 
            if (saveDialog.ShowDialog() == DialogResult.OK)
            {
                DumpFile(saveDialog.FileName);
            }

            saveDialog.Dispose();
        }

        /// <summary>
        /// Writes a four-line heading and then every section collected in sBuilder. The text is
        /// taken from the controls on the pages, so it shows the values as displayed rather than
        /// values read from the config.
        /// </summary>
        private void DumpFile(string sFileName)
        {
            string[] sTitle = new string[4];
            sTitle[0]="       Scale Configuration Data";
            sTitle[1]="       ------------------------\r\n";
            // The print time uses the default date and time format of the current culture.
            sTitle[2]="  Printed: " + System.DateTime.Now.ToString();
            sTitle[3]="  Scale: " + m_sIpAdrr + "\r\n";

            StringBuilder sBuilder = new StringBuilder();

            // The sections are written in a fixed order, and each one is found by its page-tag
            // range, not by tab order.
            ExportSetup(ref sBuilder);

            ExportMisc(ref sBuilder);

            ExportPluOverwrite(ref sBuilder);

            ExportKeyLockDisplay(ref sBuilder);

            ExportKeyLockFunction(ref sBuilder);

            ExportKeyLockStroke(ref sBuilder);

            ExportDataDisData(ref sBuilder);

            ExportPresetReportCumu(ref sBuilder);

            ExportPresetReportDaily(ref sBuilder);

            ExportPresetReportWeekly(ref sBuilder);

            ExportDataMachine(ref sBuilder);

            // StreamWriter creates the file or overwrites an existing one, and the using block
            // disposes it even if a write throws.
            using ( StreamWriter sw = new StreamWriter(sFileName))
            {
                foreach(string s in sTitle)
                {
                    sw.WriteLine(s);
                }
                sw.Write(sBuilder.ToString());
                sw.Close();
            }
        }

        /// <summary>
        /// Appends the setup section by reading the controls inside every field panel on the pages
        /// tagged 0 to 8. It relies on each panel holding containers whose inner controls alternate
        /// between a name and a value.
        /// </summary>
        private void ExportSetup(ref StringBuilder sb)
        {
            int iFirstColumnLen = 70;
            int iSecColumnLen   = 10;

            sb.Append("Setup Mode Settings\r\n");
            sb.Append("-------------------\r\n");

            for (int i = 0; i < this.tabMain.TabPages.Count; i++)
            {
                TabPage page = this.tabMain.TabPages[i];

                // Pages are picked by tag, not by tab position, because the daily and weekly pages
                // are added before the cumulative ones.
                if (page.Tag != null && (int)page.Tag >= 0 && (int)(page.Tag) < 9)
                {
                    // Only FieldEditUni7PanelCustom controls are read. Anything else on the page
                    // is ignored.
                    foreach (Control ctrl in page.Controls)
                    {
                        if (ctrl is FieldEditUni7PanelCustom)
                        {
                            // find the second panel for the name and value
                            foreach (Control firstPanel in ctrl.Controls)
                            {

                                foreach (Control panel in firstPanel.Controls)
                                {
                                    bool bFirstLable = true;
                                    foreach (Control label in panel.Controls)
                                    {
                                        // The name and value alternate, with names padded to 70
                                        // columns and values to 10. A panel with an odd number of
                                        // controls leaves its last line without "\r\n".
                                        if (bFirstLable)
                                        {
                                            // A name "Beep" gets 66 spaces to fill 70 columns. The
                                            // value that follows, for example "ON", gets 8 spaces
                                            // to fill 10 columns and then a line break.
                                            sb.Append(CharPadRight(label.Text, iFirstColumnLen, ' '));
                                            bFirstLable = !bFirstLable;
                                        }
                                        else
                                        {
                                            sb.Append(CharPadRight(label.Text, iSecColumnLen, ' ') + "\r\n");
                                            bFirstLable = !bFirstLable;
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
        /// Same walk as ExportSetup, over the pages tagged 10 to 18, after two blank lines and its
        /// own heading.
        /// </summary>
        private void ExportMisc(ref StringBuilder sb)
        {
            int iFirstColumnLen = 70;
            int iSecColumnLen = 10;

            sb.Append("\r\n");
            sb.Append("\r\n");
            sb.Append("Misc Mode Settings\r\n");
            sb.Append("-------------------\r\n");

            for (int i = 0; i < this.tabMain.TabPages.Count; i++)
            {
                TabPage page = this.tabMain.TabPages[i];

                if (page.Tag != null && (int)page.Tag >= 10 && (int)(page.Tag) < 19)
                {
                    foreach (Control ctrl in page.Controls)
                    {
                        if (ctrl is FieldEditUni7PanelCustom)
                        {
                            // find the second panel for the name and value
                            foreach (Control firstPanel in ctrl.Controls)
                            {

                                foreach (Control panel in firstPanel.Controls)
                                {
                                    bool bFirstLable = true;
                                    foreach (Control label in panel.Controls)
                                    {
                                        if (bFirstLable)
                                        {
                                            sb.Append(CharPadRight(label.Text, iFirstColumnLen, ' '));
                                            bFirstLable = !bFirstLable;
                                        }
                                        else
                                        {
                                            sb.Append(CharPadRight(label.Text, iSecColumnLen, ' ') + "\r\n");
                                            bFirstLable = !bFirstLable;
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
        /// Same walk over the PLU pages, tagged 20 to 28.
        /// </summary>
        private void ExportPluOverwrite(ref StringBuilder sb)
        {
            int iFirstColumnLen = 70;
            int iSecColumnLen = 10;

            sb.Append("\r\n");
            sb.Append("\r\n");
            sb.Append("PLU Overwrite Settings\r\n");
            sb.Append("-------------------\r\n");

            for (int i = 0; i < this.tabMain.TabPages.Count; i++)
            {
                TabPage page = this.tabMain.TabPages[i];

                if (page.Tag != null && (int)page.Tag >= 20 && (int)(page.Tag) < 29)
                {
                    foreach (Control ctrl in page.Controls)
                    {
                        if (ctrl is FieldEditUni7PanelCustom)
                        {
                            // find the second panel for the name and value
                            foreach (Control firstPanel in ctrl.Controls)
                            {

                                foreach (Control panel in firstPanel.Controls)
                                {
                                    bool bFirstLable = true;
                                    foreach (Control label in panel.Controls)
                                    {
                                        if (bFirstLable)
                                        {
                                            sb.Append(CharPadRight(label.Text, iFirstColumnLen, ' '));
                                            bFirstLable = !bFirstLable;
                                        }
                                        else
                                        {
                                            sb.Append(CharPadRight(label.Text, iSecColumnLen, ' ') + "\r\n");
                                            bFirstLable = !bFirstLable;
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
        /// Same walk over the display key pages, tagged 30 to 38.
        /// </summary>
        private void ExportKeyLockDisplay(ref StringBuilder sb)
        {
            int iFirstColumnLen = 70;
            int iSecColumnLen = 10;

            sb.Append("\r\n");
            sb.Append("\r\n");
            sb.Append("KeyLock Display Settings\r\n");
            sb.Append("-------------------\r\n");

            for (int i = 0; i < this.tabMain.TabPages.Count; i++)
            {
                TabPage page = this.tabMain.TabPages[i];

                if (page.Tag != null && (int)page.Tag >= 30 && (int)(page.Tag) < 39)
                {
                    foreach (Control ctrl in page.Controls)
                    {
                        if (ctrl is FieldEditUni7PanelCustom)
                        {
                            // find the second panel for the name and value
                            foreach (Control firstPanel in ctrl.Controls)
                            {

                                foreach (Control panel in firstPanel.Controls)
                                {
                                    bool bFirstLable = true;
                                    foreach (Control label in panel.Controls)
                                    {
                                        if (bFirstLable)
                                        {
                                            sb.Append(CharPadRight(label.Text, iFirstColumnLen, ' '));
                                            bFirstLable = !bFirstLable;
                                        }
                                        else
                                        {
                                            sb.Append(CharPadRight(label.Text, iSecColumnLen, ' ') + "\r\n");
                                            bFirstLable = !bFirstLable;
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
        /// Same walk over the function key pages, tagged 40 to 48.
        /// </summary>
        private void ExportKeyLockFunction(ref StringBuilder sb)
        {
            int iFirstColumnLen = 70;
            int iSecColumnLen = 10;

            sb.Append("\r\n");
            sb.Append("\r\n");
            sb.Append("KeyLock Function Settings\r\n");
            sb.Append("-------------------\r\n");

            for (int i = 0; i < this.tabMain.TabPages.Count; i++)
            {
                TabPage page = this.tabMain.TabPages[i];

                if (page.Tag != null && (int)page.Tag >= 40 && (int)(page.Tag) < 49)
                {
                    foreach (Control ctrl in page.Controls)
                    {
                        if (ctrl is FieldEditUni7PanelCustom)
                        {
                            // find the second panel for the name and value
                            foreach (Control firstPanel in ctrl.Controls)
                            {

                                foreach (Control panel in firstPanel.Controls)
                                {
                                    bool bFirstLable = true;
                                    foreach (Control label in panel.Controls)
                                    {
                                        if (bFirstLable)
                                        {
                                            sb.Append(CharPadRight(label.Text, iFirstColumnLen, ' '));
                                            bFirstLable = !bFirstLable;
                                        }
                                        else
                                        {
                                            sb.Append(CharPadRight(label.Text, iSecColumnLen, ' ') + "\r\n");
                                            bFirstLable = !bFirstLable;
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
        /// Same walk over the stroke key pages, tagged 50 to 58.
        /// </summary>
        private void ExportKeyLockStroke(ref StringBuilder sb)
        {
            int iFirstColumnLen = 70;
            int iSecColumnLen = 10;

            sb.Append("\r\n");
            sb.Append("\r\n");
            sb.Append("KeyLock Stroke Settings\r\n");
            sb.Append("-------------------\r\n");

            for (int i = 0; i < this.tabMain.TabPages.Count; i++)
            {
                TabPage page = this.tabMain.TabPages[i];

                if (page.Tag != null && (int)page.Tag >= 50 && (int)(page.Tag) < 59)
                {
                    foreach (Control ctrl in page.Controls)
                    {
                        if (ctrl is FieldEditUni7PanelCustom)
                        {
                            // find the second panel for the name and value
                            foreach (Control firstPanel in ctrl.Controls)
                            {

                                foreach (Control panel in firstPanel.Controls)
                                {
                                    bool bFirstLable = true;
                                    foreach (Control label in panel.Controls)
                                    {
                                        if (bFirstLable)
                                        {
                                            sb.Append(CharPadRight(label.Text, iFirstColumnLen, ' '));
                                            bFirstLable = !bFirstLable;
                                        }
                                        else
                                        {
                                            sb.Append(CharPadRight(label.Text, iSecColumnLen, ' ') + "\r\n");
                                            bFirstLable = !bFirstLable;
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
        /// Same walk over the data-distribution pages, tagged 60 to 68.
        /// </summary>
        private void ExportDataDisData(ref StringBuilder sb)
        {
            int iFirstColumnLen = 70;
            int iSecColumnLen = 10;

            sb.Append("\r\n");
            sb.Append("\r\n");
            sb.Append("DataDistribution Data Settings\r\n");
            sb.Append("-------------------\r\n");

            for (int i = 0; i < this.tabMain.TabPages.Count; i++)
            {
                TabPage page = this.tabMain.TabPages[i];

                if (page.Tag != null && (int)page.Tag >= 60 && (int)(page.Tag) < 69)
                {
                    foreach (Control ctrl in page.Controls)
                    {
                        if (ctrl is FieldEditUni7PanelCustom)
                        {
                            // find the second panel for the name and value
                            foreach (Control firstPanel in ctrl.Controls)
                            {

                                foreach (Control panel in firstPanel.Controls)
                                {
                                    bool bFirstLable = true;
                                    foreach (Control label in panel.Controls)
                                    {
                                        if (bFirstLable)
                                        {
                                            sb.Append(CharPadRight(label.Text, iFirstColumnLen, ' '));
                                            bFirstLable = !bFirstLable;
                                        }
                                        else
                                        {
                                            sb.Append(CharPadRight(label.Text, iSecColumnLen, ' ') + "\r\n");
                                            bFirstLable = !bFirstLable;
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
        /// Same walk over the cumulative report pages, tagged 70 to 78. It is written before the
        /// daily and weekly sections, which differs from the tab order.
        /// </summary>
        private void ExportPresetReportCumu(ref StringBuilder sb)
        {
            int iFirstColumnLen = 70;
            int iSecColumnLen = 10;

            sb.Append("\r\n");
            sb.Append("\r\n");
            sb.Append("Preset Report Cumulative Settings\r\n");
            sb.Append("-------------------\r\n");

            for (int i = 0; i < this.tabMain.TabPages.Count; i++)
            {
                TabPage page = this.tabMain.TabPages[i];

                if (page.Tag != null && (int)page.Tag >= 70 && (int)(page.Tag) < 79)
                {
                    foreach (Control ctrl in page.Controls)
                    {
                        if (ctrl is FieldEditUni7PanelCustom)
                        {
                            // find the second panel for the name and value
                            foreach (Control firstPanel in ctrl.Controls)
                            {

                                foreach (Control panel in firstPanel.Controls)
                                {
                                    bool bFirstLable = true;
                                    foreach (Control label in panel.Controls)
                                    {
                                        if (bFirstLable)
                                        {
                                            sb.Append(CharPadRight(label.Text, iFirstColumnLen, ' '));
                                            bFirstLable = !bFirstLable;
                                        }
                                        else
                                        {
                                            sb.Append(CharPadRight(label.Text, iSecColumnLen, ' ') + "\r\n");
                                            bFirstLable = !bFirstLable;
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
        /// Same walk over the daily report pages, tagged 80 to 88.
        /// </summary>
        private void ExportPresetReportDaily(ref StringBuilder sb)
        {
            int iFirstColumnLen = 70;
            int iSecColumnLen = 10;

            sb.Append("\r\n");
            sb.Append("\r\n");
            sb.Append("Preset Report Daily Settings\r\n");
            sb.Append("-------------------\r\n");

            for (int i = 0; i < this.tabMain.TabPages.Count; i++)
            {
                TabPage page = this.tabMain.TabPages[i];

                if (page.Tag != null && (int)page.Tag >= 80 && (int)(page.Tag) < 89)
                {
                    foreach (Control ctrl in page.Controls)
                    {
                        if (ctrl is FieldEditUni7PanelCustom)
                        {
                            // find the second panel for the name and value
                            foreach (Control firstPanel in ctrl.Controls)
                            {

                                foreach (Control panel in firstPanel.Controls)
                                {
                                    bool bFirstLable = true;
                                    foreach (Control label in panel.Controls)
                                    {
                                        if (bFirstLable)
                                        {
                                            sb.Append(CharPadRight(label.Text, iFirstColumnLen, ' '));
                                            bFirstLable = !bFirstLable;
                                        }
                                        else
                                        {
                                            sb.Append(CharPadRight(label.Text, iSecColumnLen, ' ') + "\r\n");
                                            bFirstLable = !bFirstLable;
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
        /// Same walk over the weekly report pages, tagged 90 to 98.
        /// </summary>
        private void ExportPresetReportWeekly(ref StringBuilder sb)
        {
            int iFirstColumnLen = 70;
            int iSecColumnLen = 10;

            sb.Append("\r\n");
            sb.Append("\r\n");
            sb.Append("Preset Report Weekly Settings\r\n");
            sb.Append("-------------------\r\n");

            for (int i = 0; i < this.tabMain.TabPages.Count; i++)
            {
                TabPage page = this.tabMain.TabPages[i];

                if (page.Tag != null && (int)page.Tag >= 90 && (int)(page.Tag) < 99)
                {
                    foreach (Control ctrl in page.Controls)
                    {
                        if (ctrl is FieldEditUni7PanelCustom)
                        {
                            // find the second panel for the name and value
                            foreach (Control firstPanel in ctrl.Controls)
                            {

                                foreach (Control panel in firstPanel.Controls)
                                {
                                    bool bFirstLable = true;
                                    foreach (Control label in panel.Controls)
                                    {
                                        if (bFirstLable)
                                        {
                                            sb.Append(CharPadRight(label.Text, iFirstColumnLen, ' '));
                                            bFirstLable = !bFirstLable;
                                        }
                                        else
                                        {
                                            sb.Append(CharPadRight(label.Text, iSecColumnLen, ' ') + "\r\n");
                                            bFirstLable = !bFirstLable;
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
        /// Writes the machine table from the three m_sMachineInfo lists, padding each cell to 25
        /// columns. If the machine page was never built, only the heading is written.
        /// </summary>
        private void ExportDataMachine(ref StringBuilder sb)
        {
            int iLen = 25;
            sb.Append("\r\n");
            sb.Append("\r\n");
            sb.Append("DataDistribution Machine Settings\r\n");
            sb.Append("---------------------\r\n");

            if (m_sMachineInfo1.Count == 0)
                return;
            // The three lists grow together, one entry per machine plus the title entry, so the
            // same index gives one row.
            for (int i = 0; i < m_sMachineInfo1.Count; i++)
                sb.Append(CharPadRight(m_sMachineInfo1[i].ToString(), iLen, ' ') + CharPadRight(m_sMachineInfo2[i].ToString(), iLen, ' ') + CharPadRight(m_sMachineInfo3[i].ToString(), iLen, ' ') + "\r\n");
        }

        /// <summary>
        /// Pads src on the right with c up to length, so "ON" with length 10 becomes "ON" followed
        /// by eight spaces. Longer text is returned whole rather than cut.
        /// </summary>
        private string CharPadRight(string src, int length, char c)
        {
            if (src.Length > length)
                return src;
            return src + new string(c, (length - src.Length));
        }

        /// <summary>
        /// Serializes m_ScaleConfig into the file through SlpArchive, then reports success or
        /// failure in a message box.
        /// </summary>
        private void DoSaveConfigData2File(string sFileName) 
        {
            try
            {
                System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;

                // FileMode.OpenOrCreate opens an existing file in place rather than truncating it,
                // and writing starts at its beginning.
                FileStream fs = new FileStream(sFileName, FileMode.OpenOrCreate, FileAccess.Write); 
                SlpArchive ar = new SlpArchive(new BinaryWriter(fs));

                // The whole configuration, including its setup section, is serialized. The size
                // check on load depends on that setup being part of the file.
                m_ScaleConfig.SlpSerialize(ar);

                System.Windows.Forms.Cursor.Current = Cursors.Default;
                // Closing the archive finishes the write, and the success message follows only
                // after it returns.
                ar.Close();
                MessageBox.Show(ResourceManage.GetString("SaveConfigDataFileSuccessed"), SlpApp.theApp.sSoftName);
            }
            catch (System.Exception e)
            {
                MessageBox.Show(ResourceManage.GetString("SaveConfigDataFileFailed") + e.Message.ToString(), SlpApp.theApp.sSoftName);
            }
        }

        private void DoResetValues()
        {
            // The backup taken at load, or after the last file load, is copied back over the live
            // config, and then every page is redrawn from it.
            CopyConfigDataToBak(m_ScaleConfigbak, m_ScaleConfig);
            for (int i = 0; i < m_aPanelList.Count; i++)
            {
                // Each panel reads its values again through OnGetValue, which now returns the
                // restored values.
                FieldEditUni7PanelCustom fieldEditPanel = (FieldEditUni7PanelCustom)m_aPanelList[i];
                UpdateEditPanel(fieldEditPanel);            
            }
            // The machine page is rebuilt separately because it has no field panel in
            // m_aPanelList.
            RefreshMachinePage();
        }

        /// <summary>
        /// Null entries are skipped. Any other panel reloads the values it displays.
        /// </summary>
        private void UpdateEditPanel(FieldEditUni7PanelCustom editPanel)
        {
            if (editPanel != null)
            {
                editPanel.RefreshFieldValues();
            }
        }
        /// <summary>
        /// Reads the machine records from the config again in the same way InitArrayList does, then
        /// rebuilds the machine rows.
        /// </summary>
        private void RefreshMachinePage()
        {
            DataMachineList.Clear();
            if (m_ScaleConfig.m_ScaleConfigSetup.m_aDataDistributionMachineFields.Count > 0)
            {
                //Init ArrayList of Machine
                for (int i = 1; i <= 32; i++)
                {
                    // The first record whose first byte is 0 ends the read. If machine 3's byte 16
                    // is 0, only two records are read.
                    if (m_ScaleConfig.m_aDataDistributionMachine[8 * i - 8] == 0)
                        break;
                    byte[] sMachine = new byte[8] {	
												m_ScaleConfig.m_aDataDistributionMachine[8 * i - 8],
												m_ScaleConfig.m_aDataDistributionMachine[8 * i - 7],
                                                m_ScaleConfig.m_aDataDistributionMachine[8 * i - 6],
                                                m_ScaleConfig.m_aDataDistributionMachine[8 * i - 5],
                                                m_ScaleConfig.m_aDataDistributionMachine[8 * i - 4],
                                                m_ScaleConfig.m_aDataDistributionMachine[8 * i - 3],
                                                m_ScaleConfig.m_aDataDistributionMachine[8 * i - 2],
                                                m_ScaleConfig.m_aDataDistributionMachine[8 * i - 1]
                                                };
                    DataMachineList.Add(sMachine);
                }
            }
            // With no machine records the rows are not rebuilt, so the page keeps its current
            // rows.
            if (DataMachineList.Count == 0)
                return;
            // The machine count is read again from config value 0 after the restore.
            m_nMaxMachineCount = m_ScaleConfig.m_Data.GetNumericValue(0);
            RefreshMachinePage2();

        }
        /// <summary>
        /// Opens the machine editor with the template's column names and send-flag choices. It then
        /// rewrites the config's machine area and count from the list and rebuilds the rows. The
        /// dialog result is not checked, so the write-back runs however the editor was closed.
        /// </summary>
        private void buttonOperationClick(Object sender, EventArgs e)
        {
            // The edit dialog receives DataMachineList itself, so its changes show up in that list
            // once ShowDialog returns.
            EditMachineList form = new EditMachineList();
            form.m_MachineList = DataMachineList;
            form.m_sIPAdd = m_MachineSetting.MachineAddr.m_sName;
            form.m_sMachineNo = m_MachineSetting.MachineNo.m_sName;
            form.m_sSendflag = m_MachineSetting.SendFlag.m_sName;
            ArrayList aValueDescribe = new ArrayList();
            ArrayList aValue = new ArrayList();
            // The names and values are passed as two parallel lists, where entry i of each
            // describes the same send-flag choice.
            foreach (SlpFieldValue FieldValue in m_MachineSetting.SendFlag.m_aValues)
            {
                aValueDescribe.Add(FieldValue.m_sName);
                aValue.Add(FieldValue.m_nValue);
            }
            form.m_aSelected = aValueDescribe;
            form.m_aSelectedVal = aValue;

            form.ShowDialog();

            // The whole machine area is zeroed before the edited list is written back. A zero
            // first byte ends the list when it is read again, so machines that were deleted do not
            // reappear.
            for (int i = 0; i < m_ScaleConfig.m_aDataDistributionMachine.Length; i++)
            {
                m_ScaleConfig.m_aDataDistributionMachine[i] = 0;
            }              

            m_nMaxMachineCount = DataMachineList.Count;
            // Config value 0 holds the machine count. It is kept equal to the number of records
            // written below.
            m_ScaleConfig.m_Data.SetValue(0, m_nMaxMachineCount);

            int j = 0;
            // Records are packed from offset 0 without gaps, 8 bytes per machine in
            // DataMachineList order.
            for (int i = 0; i < DataMachineList.Count; i++)
            {
                // Machine i is written to offsets 8i to 8i+7, so the third machine (i = 2) fills
                // bytes 16 to 23.
                m_ScaleConfig.m_aDataDistributionMachine[j] = ((Byte[])DataMachineList[i])[0]; j++;
                m_ScaleConfig.m_aDataDistributionMachine[j] = ((Byte[])DataMachineList[i])[1]; j++;
                m_ScaleConfig.m_aDataDistributionMachine[j] = ((Byte[])DataMachineList[i])[2]; j++;
                m_ScaleConfig.m_aDataDistributionMachine[j] = ((Byte[])DataMachineList[i])[3]; j++;
                m_ScaleConfig.m_aDataDistributionMachine[j] = ((Byte[])DataMachineList[i])[4]; j++;
                m_ScaleConfig.m_aDataDistributionMachine[j] = ((Byte[])DataMachineList[i])[5]; j++;
                m_ScaleConfig.m_aDataDistributionMachine[j] = ((Byte[])DataMachineList[i])[6]; j++;
                m_ScaleConfig.m_aDataDistributionMachine[j] = ((Byte[])DataMachineList[i])[7]; j++;
            }
            RefreshMachinePage2();
        }      
        /// <summary>
        /// Removes the row controls from the page tagged 100 and adds them again from
        /// DataMachineList, using the same layout and rules as InitDataDisMachine. If no page has
        /// tag 100, nothing changes.
        /// </summary>
        private void RefreshMachinePage2()
        {
            foreach (TabPage page in this.tabMain.TabPages)
            {
                if (page.Tag != null && (int)page.Tag == 100)
                {
                    // The loop walks backwards because removing a control shifts the indexes of
                    // the controls after it.
                    for (int i = page.Controls.Count - 1; i >= 0; i--)
                    {
                        Control ctrltmp = page.Controls[i];
                        // Only the per-machine row controls (text boxes, combos and format boxes)
                        // are removed. Buttons, panels and labels are kept, including the Edit
                        // button and the separator panel.
                        if (ctrltmp != null && !((ctrltmp is System.Windows.Forms.Button) || (ctrltmp is System.Windows.Forms.Panel) ||
                                             (ctrltmp is System.Windows.Forms.Label) || (ctrltmp is ButtonEx) || (ctrltmp is LabelEx)))
                        {
                            page.Controls.Remove(ctrltmp);
                        }
                    }

                    //Keep only the column titles before the machine rows are added again
                    if (m_sMachineInfo1.Count > 1)
                        m_sMachineInfo1.RemoveRange(1, m_sMachineInfo1.Count - 1);
                    if (m_sMachineInfo2.Count > 1)
                        m_sMachineInfo2.RemoveRange(1, m_sMachineInfo2.Count - 1);
                    if (m_sMachineInfo3.Count > 1)
                        m_sMachineInfo3.RemoveRange(1, m_sMachineInfo3.Count - 1);

                    //Machine Before added in second column.
                    int y = 38;
                    int x = 0;
                    int w = 0;
                    int z = 0;
                    int MachineNumeric = 1;

                    foreach (byte[] DbMachineList in DataMachineList)
                    {
                        // A record that is not exactly 8 bytes long stops the rebuild, so the rows
                        // already added stay and the rest are skipped.
                        if (DbMachineList.Length != 8)
                            return;

                        if (MachineNumeric > 16)
                        {
                            x = 488;	//Machine Number
                            w = 608;	//Send Flag
                            z = 744;	//IP Address
                        }
                        else
                        {
                            x = 32;	//Machine Number
                            w = 152;	//Send Flag
                            z = 288;	//IP Address
                        }

                        TextBox txtNo = new TextBox();
                        txtNo.Size = new System.Drawing.Size(90, 21);
                        txtNo.Location = new System.Drawing.Point(x, y);
                        txtNo.ReadOnly = true;

                        txtNo.Text = DbMachineList[0].ToString();
                        txtNo.Tag = MachineNumeric;
                        txtNo.Parent = page;
                        m_sMachineInfo1.Add(txtNo.Text);

                        ComboBoxEx cmbSend = new ComboBoxEx();
                        cmbSend.Size = new System.Drawing.Size(112, 23);
                        cmbSend.Location = new System.Drawing.Point(w, y);
                        cmbSend.Tag = MachineNumeric;
                        cmbSend.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;

                        foreach (SlpFieldValue sendflagString in m_MachineSetting.SendFlag.m_aValues)
                            cmbSend.Items.Add(sendflagString.m_sName);
                        // As in the first build, the selection is set before the handler is
                        // attached, so the rebuild does not write anything back into the config.
                        cmbSend.SelectedIndex = cmbSend.Items.IndexOf(m_MachineSetting.SendFlag.GetValueString((int)DbMachineList[1]));
                        cmbSend.SelectedIndexChanged += new System.EventHandler(this.MachineSelectChanged);
                        cmbSend.Parent = page;
                        m_sMachineInfo2.Add(cmbSend.Text);

                        FormatTextBox txtIP = new FormatTextBox();
                        txtIP.Size = new System.Drawing.Size(152, 21);
                        txtIP.Location = new System.Drawing.Point(z, y);
                        txtIP.Tag = MachineNumeric;
                        txtIP.ListSeparator = ".";
                        txtIP.FormatTxt = "000.000.000.000";
                        txtIP.InitialControl();

                        byte[] sip = new byte[4];
                        int tmpoffset = 4;
                        long tmplongip = SlpConvert.Nl2Long(DbMachineList, ref tmpoffset);
                        SlpConvert.Long2nl(sip, System.Convert.ToInt64(tmplongip), 0);

                        txtIP.InitialControl(sip[0].ToString().PadLeft(3, ' ') + sip[1].ToString().PadLeft(3, ' ') + sip[2].ToString().PadLeft(3, ' ') + sip[3].ToString().PadLeft(3, ' '));
                        txtIP.ReadOnly = true;
                        txtIP.Parent = page;
                        m_sMachineInfo3.Add(txtIP.Text);
                        MachineNumeric++;

                        // Rows are 30 pixels apart, and the 17th machine goes back to y = 38 in
                        // the right-hand column.
                        y = y + 30;
                        if (MachineNumeric == 17)
                            y = 38;                      
                    }

                }
               
            }
        }

    }
}
