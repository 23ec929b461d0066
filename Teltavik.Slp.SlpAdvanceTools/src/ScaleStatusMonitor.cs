/*
 * Shows a live status table of the scales known to an SlpClient and lets the user refresh links,
 * enable or disable scales, open remote diagnostics and read a scale's configuration. The form has
 * to be an MDI child of ConfigManager, because nearly every handler casts ParentForm to it to
 * reach the status bar, the toolbars, the test-link flag and the RefreshSetup event. Two WinForms
 * timers drive it: timer1 redraws the view from data the client already holds and logs status
 * changes, and timer2 is the optional auto-refresh that sends new GetScaleInfo requests through
 * DoRequest. The static first-run flag holds the action buttons behind an "Initializing…" overlay
 * until a SlpTimer created on activation reports a timeout. After that, timer1 switches to the
 * refresh interval from the general settings.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;

using Teltavik.Slp.AppLogic;
using Teltavik.Slp.UI.CommandBars;
using Teltavik.Slp.UI.WinControls;
using Teltavik.Slp.Resource;
using Teltavik.Slp.Setup;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Utils;
using Teltavik.Slp.SlpClientTools;

namespace Teltavik.Slp.SlpAdvanceTools
{
    public class ScaleStatusMonitor : FormEx
    {
        // members
        private System.Windows.Forms.Timer timer1;
        /// <summary>
        /// Set by the owner before the form loads; Load reads it at once to pick remote-server
        /// layout, to fill the view and to show the database name.
        /// </summary>
        public SlpClient m_SlpClient;
        private ButtonEx buttonEnable;
        private ButtonEx buttonTest;
        private ButtonEx buttonRemoteDgn;
        /// <summary>
        /// Parsed configuration for generic models, filled by GetScaleConfigData only after a
        /// successful conversion and handed to ScaleConfigDialog.
        /// </summary>
        private SlpScaleConfig m_ScaleConfig;
        private SlpSetupScaleConfig m_ScaleConfigSetup;
        /// <summary>
        /// Parsed Uni7/Uni3 configuration; GetUni7ScaleConfigData replaces it only when
        /// ConvertFromScale returns OK.
        /// </summary>
        private SlpScaleUni7Config m_ScaleUni7Config;
        private SlpSetupUni7ScaleConfig m_ScaleUni7ConfigSetup;
        /// <summary>
        /// Parsed configuration for the Net4 model group; GetNet4ScaleConfigDataAdjust layers the
        /// ScaleConfigData2 blob onto whatever object this holds, so the base parse must run first.
        /// </summary>
        private SlpScaleNet4Config m_ScaleNet4Config;
        private SlpSetupNet4ScaleConfig m_ScaleNet4ConfigSetup;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Timer timer2;
        /// <summary>
        /// True while the icon view is shown, false for the list view; RefreshScaleIcon and
        /// RefreshScaleLst set it, and every selection lookup branches on it.
        /// </summary>
        private bool viewFlg;
        /// <summary>
        /// Current scale status list, reloaded from the view on every refresh; LogScaleStatusChange
        /// compares it with m_OldScaleStsList.
        /// </summary>
        private SlpArrayList m_ScaleStsList;
        private CheckBoxEx checkBox;
        private NumericUpDown numericUpDown;
        private ButtonEx buttonScaleConfigData;
        /// <summary>
        /// Whether the client supports GetScaleInfoInstant; when false, Load disables all actions
        /// and RefreshButtons leaves the two selection-dependent buttons as they are.
        /// </summary>
        private bool bisShow = true;
        /// <summary>
        /// Static, so the first-run state is shared by every instance of this form in the process;
        /// once a timeout clears it, later instances skip the initializing overlay and the
        /// first-run timer.
        /// </summary>
        private static bool bFirstRunTime = true;
        private ScaleStatusControlIView scaleStatusControlIView;
        private ImageList imageList1;
        /// <summary>
        /// Bare window title saved in Load, so each tick can append the current database name
        /// without stacking suffixes.
        /// </summary>
        private string thisTitle = "";
        private Button button1;
        /// <summary>
        /// First-run timeout timer, created in setTimer from the Activated handler; timer1_Tick
        /// reads it only while bFirstRunTime is true.
        /// </summary>
        private SlpTimer timer;

        /// <summary>
        /// Baseline list for change logging; Load fills it with every scale's status id set to -1,
        /// so the first comparison logs each scale's status.
        /// </summary>
        private SlpArrayList m_OldScaleStsList = new SlpArrayList();

        /// <summary>
        /// Eight column headers for the list view, in the same order as the columns RefreshScaleLst
        /// fills: name, id, status, enabled, connected, error count, last error date and error
        /// text.
        /// </summary>
        private string[] aHead = new string[] { ResourceManage.GetString("columnHead0"), 
                                                      ResourceManage.GetString("ID") , 
                                                      ResourceManage.GetString("Status") ,
                                                      ResourceManage.GetString("Enabled?"),
                                                      ResourceManage.GetString("Connected"),
                                                      ResourceManage.GetString("# Errors"),
                                                      ResourceManage.GetString("Last Error"),
                                                      ResourceManage.GetString("columnHeadError")
                                                      };

        /// <summary>
        /// Header text passed to RefreshScaleStatusLst; RefreshScaleLst appends aHead to it on each
        /// call.
        /// </summary>
        private ArrayList aColHead = new ArrayList();
        /// <summary>
        /// Pixel widths for the eight columns, filled once in Load in the order of aHead.
        /// </summary>
        private ArrayList aColHeadWidth = new ArrayList();
        /// <summary>
        /// Auto-refresh period in milliseconds, always computed as the numeric control's seconds
        /// times 1000, e.g. 10 seconds gives 10000.
        /// </summary>
        private int nTimeInterval = 10000;
        /// <summary>
        /// Lock held by DoRequest while it issues requests, sleeps and redraws the view.
        /// </summary>
        private object syncObject = new Object();

        /// <summary>
        /// ResourceManage.ChangeControlText runs after InitializeComponent because it needs the
        /// controls to exist before it can translate their text.
        /// </summary>
        public ScaleStatusMonitor()
        {
            InitializeComponent();
            ResourceManage.ChangeControlText(Controls);
        }

        /// <summary>
        /// Disposes the designer container, which owns both timers and the image list, before the
        /// base form releases its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        // IDE define


        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ScaleStatusMonitor));
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.buttonTest = new Teltavik.Slp.UI.WinControls.ButtonEx();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.buttonEnable = new Teltavik.Slp.UI.WinControls.ButtonEx();
            this.buttonRemoteDgn = new Teltavik.Slp.UI.WinControls.ButtonEx();
            this.timer2 = new System.Windows.Forms.Timer(this.components);
            this.numericUpDown = new System.Windows.Forms.NumericUpDown();
            this.checkBox = new Teltavik.Slp.UI.WinControls.CheckBoxEx();
            this.buttonScaleConfigData = new Teltavik.Slp.UI.WinControls.ButtonEx();
            this.scaleStatusControlIView = new Teltavik.Slp.SlpAdvanceTools.ScaleStatusControlIView();
            this.button1 = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown)).BeginInit();
            this.SuspendLayout();
            // 
            // timer1
            // 
            this.timer1.Interval = 5000;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // buttonTest
            // 
            this.buttonTest.BackImage = null;
            this.buttonTest.ButtonType = ((Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes)((Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.TEST | Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.APPLY)));
            this.buttonTest.Image = ((System.Drawing.Image)(resources.GetObject("buttonTest.Image")));
            this.buttonTest.Location = new System.Drawing.Point(169, 421);
            this.buttonTest.Name = "buttonTest";
            this.buttonTest.Size = new System.Drawing.Size(62, 30);
            this.buttonTest.TabIndex = 3;
            this.buttonTest.Text = "&Refresh Link";
            this.buttonTest.UseVisualStyleBackColor = false;
            this.buttonTest.Click += new System.EventHandler(this.buttonTest_Click);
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
            // buttonEnable
            // 
            this.buttonEnable.BackImage = null;
            this.buttonEnable.ButtonType = ((Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes)((Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.APPLY | Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.MOVE)));
            this.buttonEnable.Image = ((System.Drawing.Image)(resources.GetObject("buttonEnable.Image")));
            this.buttonEnable.Location = new System.Drawing.Point(346, 421);
            this.buttonEnable.Name = "buttonEnable";
            this.buttonEnable.Size = new System.Drawing.Size(62, 30);
            this.buttonEnable.TabIndex = 4;
            this.buttonEnable.Text = "&Enable/Disable";
            this.buttonEnable.UseVisualStyleBackColor = false;
            this.buttonEnable.Click += new System.EventHandler(this.buttonEnable_Click);
            // 
            // buttonRemoteDgn
            // 
            this.buttonRemoteDgn.BackImage = null;
            this.buttonRemoteDgn.ButtonType = ((Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes)((Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.APPLY | Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.TEST)));
            this.buttonRemoteDgn.Image = ((System.Drawing.Image)(resources.GetObject("buttonRemoteDgn.Image")));
            this.buttonRemoteDgn.Location = new System.Drawing.Point(523, 421);
            this.buttonRemoteDgn.Name = "buttonRemoteDgn";
            this.buttonRemoteDgn.Size = new System.Drawing.Size(62, 30);
            this.buttonRemoteDgn.TabIndex = 7;
            this.buttonRemoteDgn.Text = "Remote &Diagnostics";
            this.buttonRemoteDgn.UseVisualStyleBackColor = false;
            this.buttonRemoteDgn.Click += new System.EventHandler(this.buttonRemoteDgn_Click);
            // 
            // timer2
            // 
            this.timer2.Interval = 10000;
            this.timer2.Tick += new System.EventHandler(this.timer2_Tick);
            // 
            // numericUpDown
            // 
            this.numericUpDown.BackColor = System.Drawing.SystemColors.ScrollBar;
            this.numericUpDown.Enabled = false;
            this.numericUpDown.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.numericUpDown.Location = new System.Drawing.Point(571, 393);
            this.numericUpDown.Maximum = new decimal(new int[] {
            200,
            0,
            0,
            0});
            this.numericUpDown.Minimum = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.numericUpDown.Name = "numericUpDown";
            this.numericUpDown.Size = new System.Drawing.Size(64, 21);
            this.numericUpDown.TabIndex = 2;
            this.numericUpDown.Value = new decimal(new int[] {
            10,
            0,
            0,
            0});
            // 
            // checkBox
            // 
            this.checkBox.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.checkBox.Location = new System.Drawing.Point(297, 388);
            this.checkBox.Name = "checkBox";
            this.checkBox.Size = new System.Drawing.Size(274, 30);
            this.checkBox.TabIndex = 1;
            this.checkBox.Text = "Auto-refresh status every";
            this.checkBox.CheckedChanged += new System.EventHandler(this.checkchange);
            this.checkBox.Click += new System.EventHandler(this.checkBox_Click);
            // 
            // buttonScaleConfigData
            // 
            this.buttonScaleConfigData.BackImage = null;
            this.buttonScaleConfigData.ButtonType = ((Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes)(((Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.MOVE | Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.CONFIG)
                        | Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.DATA)));
            this.buttonScaleConfigData.Image = ((System.Drawing.Image)(resources.GetObject("buttonScaleConfigData.Image")));
            this.buttonScaleConfigData.Location = new System.Drawing.Point(700, 421);
            this.buttonScaleConfigData.Name = "buttonScaleConfigData";
            this.buttonScaleConfigData.Size = new System.Drawing.Size(62, 30);
            this.buttonScaleConfigData.TabIndex = 8;
            this.buttonScaleConfigData.Text = "Scale &Config Data";
            this.buttonScaleConfigData.UseVisualStyleBackColor = false;
            this.buttonScaleConfigData.Click += new System.EventHandler(this.buttonScaleConfigData_Click);
            // 
            // scaleStatusControlIView
            // 
            this.scaleStatusControlIView.Dock = System.Windows.Forms.DockStyle.Top;
            this.scaleStatusControlIView.EnableSort = true;
            this.scaleStatusControlIView.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.scaleStatusControlIView.GridLines = false;
            this.scaleStatusControlIView.Location = new System.Drawing.Point(0, 0);
            this.scaleStatusControlIView.MultiSelect = false;
            this.scaleStatusControlIView.Name = "scaleStatusControlIView";
            this.scaleStatusControlIView.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.scaleStatusControlIView.Size = new System.Drawing.Size(944, 380);
            this.scaleStatusControlIView.TabIndex = 0;
            this.scaleStatusControlIView.Click += new System.EventHandler(this.scaleStatusControlIView_Click);
            // 
            // button1
            // 
            this.button1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.button1.Location = new System.Drawing.Point(350, 205);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(244, 53);
            this.button1.TabIndex = 53;
            this.button1.Text = "Initializing…";
            this.button1.Visible = false;
            // 
            // ScaleStatusMonitor
            // 
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(944, 463);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.scaleStatusControlIView);
            this.Controls.Add(this.buttonScaleConfigData);
            this.Controls.Add(this.checkBox);
            this.Controls.Add(this.numericUpDown);
            this.Controls.Add(this.buttonTest);
            this.Controls.Add(this.buttonEnable);
            this.Controls.Add(this.buttonRemoteDgn);
            this.Font = new System.Drawing.Font("Tahoma", 9F);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "ScaleStatusMonitor";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Scale Communication Status Monitor";
            this.Activated += new System.EventHandler(this.ScaleStatusMonitor_Activated);
            this.Closing += new System.ComponentModel.CancelEventHandler(this.ScaleStatusMonitor_Closing);
            this.Deactivate += new System.EventHandler(this.ScaleStatusMonitor_Deactivate);
            this.Load += new System.EventHandler(this.ScaleStatusMonitor_Load);
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown)).EndInit();
            this.ResumeLayout(false);

        }

        #region Public Static Methods

        /// <summary>
        /// Sets up the parent's menus and toolbars for this view. Only the Receive button can end
        /// up enabled, and only when the client supports both RequestScaleOp and ScaleConfig data
        /// updates. Every label, logo and send action is disabled or hidden, and so is every item
        /// on toolBarEx2. The view flag ticks either the icon-view or the list-view menu entry.
        /// Static so it can run with an explicit ConfigManager and client; the Activated handler
        /// calls it on every activation.
        /// </summary>
        public static void DoActiveMenuToolBar(bool bViewFlag, ref ConfigManager configManager, SlpClient client)
        {
            // adjust menu / toolbar
            bool supported = client.IsOperationSupported(SlpOperationId.RequestScaleOp) && client.IsDataUpdateSupported(SlpDataTableId.ScaleConfig);

            // bViewFlag true means icon view, matching viewFlg, so the icon menu item is checked
            // and the list item cleared.
            if (bViewFlag)
            {
                configManager.menuIconView.Checked = true;
                configManager.menuLstView.Checked = false;
            }
            else
            {
                configManager.menuIconView.Checked = false;
                configManager.menuLstView.Checked = true;
            }

            //disable button ect
            configManager.toolBarNewLabel.Enabled = false;
            configManager.toolBarEditLabel.Enabled = false;
            configManager.toolBarListUnit.Enabled = false;
            configManager.toolBarNewLogo.Enabled = false;
            configManager.toolBarEditLogo.Enabled = false;
            configManager.toolBarListLogo.Enabled = false;
            configManager.toolBarSend.Enabled = false;
            // Receive is the one toolbar action left to depend on the client; every other toolbar
            // action is switched off for this view.
            configManager.toolBarReceive.Enabled = supported;


            // Disabling the toolbar alone may not grey its items, so each item is also disabled in
            // the loop.
            configManager.toolBarEx2.Enabled = false;
            foreach (ToolBarItem item in configManager.toolBarEx2.Items)
            {
                item.Enabled = false;
            }

            //unvisibel enable
            configManager.menuItemEdit.Visible = false;
            configManager.menuItemInsert.Visible = false;
            configManager.menuItemLabel.Visible = false;
            configManager.menuItemLogo.Visible = false;
            configManager.menuItemTitles.Visible = false;
            // The edit, insert, label, logo and title menus are hidden rather than disabled, and
            // sending to a scale is blocked while this form is active.
            configManager.menuSendToScale.Enabled = false;

            // scale scenes
            configManager.menuCommsTab1.Visible = false;
            configManager.menuDelLabOnScale.Visible = false;
            configManager.menuDelTitleOnScale.Visible = false;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// send test link request
        /// </summary>
        private void DoTestScaleConnection()
        {

            // Collects the ids of every scale in the list-view backing list, in either view mode,
            // and asks for fresh status for all of them; timer1 is paused around the request so a
            // redraw tick cannot run in the middle of it.
            ArrayList aScales = new ArrayList();
            timer1.Enabled = false;

            // request test options
            foreach (SlpScaleSts item in scaleStatusControlIView.m_scaleStsListLst)
            {
                aScales.Add(item.m_nId);
            }
            DoRequest(aScales);

            // After the request, timer1 resumes only if the scale-list refresh setting allows it,
            // no matter whether it was running before.
            timer1.Enabled = SlpUtils.EnabledScaleListRefresh();

        }

        /// <summary>
        /// Runs once when the form loads. It sets the layout for remote or local mode, fills the
        /// view, sets column widths and sends the first status request for every scale. It then
        /// restores the saved auto-refresh choice in stand-alone mode and disables actions when
        /// instant scale info is unsupported. Finally it shows the database name in the title, puts
        /// up the initializing overlay and subscribes to the parent's RefreshSetup event.
        /// </summary>
        private void ScaleStatusMonitor_Load(object sender, EventArgs e)
        {
            SlpScaleSts scaleSts;

            ArrayList aScales = new ArrayList();

            // A remote server gets no auto-refresh controls, so the view grows from 380 to 405
            // pixels high to take their space; locally, the check box is enabled.
            if (m_SlpClient.m_bIsRemoteServer)
            {
                checkBox.Visible = false;
                numericUpDown.Visible = false;
                scaleStatusControlIView.Size = new Size(scaleStatusControlIView.Size.Width, 405);
            }
            else
            {
                checkBox.Enabled = true;
            }

            // The view needs the client before GetScaleList can return anything, so this
            // assignment must stay ahead of the list fetch.
            scaleStatusControlIView.m_SlpClient = m_SlpClient;
            scaleStatusControlIView.GetScaleList(out m_ScaleStsList);
            // Eight widths, one for each entry of aHead; adding or removing a column means
            // changing both lists together.
            aColHeadWidth.Add(240);
            aColHeadWidth.Add(35);
            aColHeadWidth.Add(115);
            aColHeadWidth.Add(75);
            aColHeadWidth.Add(100);
            aColHeadWidth.Add(65);
            aColHeadWidth.Add(85);
            aColHeadWidth.Add(197);
            scaleStatusControlIView.SetColWidths(aColHeadWidth);

            // Each scale's id goes into the first request, and its status id is reset to -1 before
            // it becomes the change-log baseline, so the first timer1 tick reports a change for
            // every scale.
            for (int i = 0; i < m_ScaleStsList.Count; i++)
            {
                scaleSts = (SlpScaleSts)m_ScaleStsList[i];
                aScales.Add(scaleSts.m_nId);
                scaleSts.m_nStatusId = -1;
                m_OldScaleStsList.Add(scaleSts);
            }

            // The request comes first so RefreshScale shows data that includes it, and the first
            // row is then selected so the selection-based checks have a target.
            DoRequest(aScales);
            RefreshScale();
            scaleStatusControlIView.SetSelectedIndex(0);
            // Auto-refresh stays off here; only timer1 runs, at its designer interval of 5000 ms,
            // until the first-run phase ends.
            timer2.Enabled = false;
            timer1.Enabled = true;

            // Setting Checked to true fires checkchange, which starts timer2 and runs an immediate
            // connection test. The saved interval is assigned only afterwards, so the first timer2
            // period uses the control's default of 10 seconds, and later ticks read the restored
            // value.
            if (SlpApp.theApp.m_bStandAlone)
            {
                if (SlpApp.theApp.theSetup.m_GeneralSettings.m_brefScaleStatu)
                {
                    checkBox.Checked = true;
                    numericUpDown.Value = SlpApp.theApp.theSetup.m_GeneralSettings.m_nNumRef;
                }
                else
                {
                    checkBox.Checked = false;
                }
            }

            // Without instant scale info, every action button and the auto-refresh controls are
            // disabled, and RefreshButtons will not turn the selection-dependent ones back on.
            bisShow = m_SlpClient.IsOperationSupported(SlpOperationId.GetScaleInfoInstant);

            if (!bisShow)
            {
                buttonEnable.Enabled = false;
                buttonRemoteDgn.Enabled = false;
                buttonTest.Enabled = false;
                buttonScaleConfigData.Enabled = false;
                checkBox.Enabled = false;
                numericUpDown.Enabled = false;
            }

            //display the current database name
            thisTitle = this.Text;
            // The bare title is kept in thisTitle so timer1_Tick can rebuild this text with a
            // newer database name.
            this.Text = this.Text + " - " + m_SlpClient.GetDBName;

            // During the first run this shows the "Initializing…" overlay and disables the
            // buttons; the timeout branch in timer1_Tick calls it again to hide them.
            btnControl();

            ((ConfigManager)(ParentForm)).RefreshSetup += new EventHandler(OnRefreshSetupEvent);
        }

        /// <summary>
        /// Enables or disables every selected scale with one EnableScales call. The direction comes
        /// from the selection: bToggle is always true, so each selected scale overwrites bEnable
        /// with the inverse of its own state, and the last one processed decides for all of them.
        /// On success each scale change is written to the event log and a status refresh follows
        /// without a link test. On failure the error code is shown. Any exception is logged and
        /// reported as an internal error.
        /// </summary>
        private void buttonEnable_Click(object sender, EventArgs e)
        {
            try
            {
                SlpScaleSts scaleSts;
                bool bToggle = true;
                bool bEnable = true;
                ArrayList aScales = new ArrayList();
                ArrayList enabledScaleList = new ArrayList();
                // timer1 is paused while the change is sent and re-enabled at the end according to
                // the refresh setting.
                timer1.Enabled = false;

                // List mode resolves each selected row to a status object by matching the row's id
                // (column 1) and name (column 0) against the backing list.
                if (!viewFlg)
                {
                    foreach (int nSelectedIndex in scaleStatusControlIView.LstSelectedIndices)
                    {
                        if (nSelectedIndex < scaleStatusControlIView.m_scaleStsListLst.Count)
                        {
                            if (viewFlg)
                            {
                                scaleSts = (SlpScaleSts)scaleStatusControlIView.m_scaleStsListIcon[nSelectedIndex];
                            }
                            else
                            {
                                int Id = int.Parse(scaleStatusControlIView.LstItems[nSelectedIndex].SubItems[1].Text);
                                string Name = scaleStatusControlIView.LstItems[nSelectedIndex].SubItems[0].Text;
                                // Starts from the first element so scaleSts is always assigned; if
                                // no element matches both id and name, the loop leaves the last
                                // element in scaleSts.
                                scaleSts = (SlpScaleSts)scaleStatusControlIView.m_scaleStsListLst[0];

                                for (int j = 0; j < scaleStatusControlIView.m_scaleStsListLst.Count; j++)
                                {
                                    scaleSts = (SlpScaleSts)scaleStatusControlIView.m_scaleStsListLst[j];
                                    if ((scaleSts.m_nId == Id) && (scaleSts.m_sName == Name))
                                    {
                                        break;
                                    }
                                }
                            }


                            if (bToggle)
                            {
                                bEnable = !scaleSts.m_bIsEnabled;
                            }

                            aScales.Add(scaleSts.m_nId);
                            enabledScaleList.Add(scaleSts);
                        }
                    }
                }
                else
                {
                    // Icon mode takes status objects straight from the icon backing list by
                    // selected index.
                    foreach (int nSelectedIndex in scaleStatusControlIView.IconSelectedIndices)
                    {
                        if (nSelectedIndex < scaleStatusControlIView.m_scaleStsListLst.Count)
                        {
                            if (viewFlg)
                            {
                                scaleSts = (SlpScaleSts)scaleStatusControlIView.m_scaleStsListIcon[nSelectedIndex];
                            }
                            else
                            {
                                int Id = int.Parse(scaleStatusControlIView.LstItems[nSelectedIndex].SubItems[1].Text);
                                string Name = scaleStatusControlIView.LstItems[nSelectedIndex].SubItems[0].Text;
                                scaleSts = (SlpScaleSts)scaleStatusControlIView.m_scaleStsListLst[0];

                                for (int j = 0; j < scaleStatusControlIView.m_scaleStsListLst.Count; j++)
                                {
                                    scaleSts = (SlpScaleSts)scaleStatusControlIView.m_scaleStsListLst[j];
                                    if ((scaleSts.m_nId == Id) && (scaleSts.m_sName == Name))
                                    {
                                        break;
                                    }
                                }
                            }

                            if (bToggle)
                            {
                                bEnable = !scaleSts.m_bIsEnabled;
                            }

                            aScales.Add(scaleSts.m_nId);
                            enabledScaleList.Add(scaleSts);
                        }
                    }
                }

                // With nothing selected, no request is sent and only the timer is restored.
                if (aScales.Count > 0)
                {
                    SlpErrCode res;
                    res = m_SlpClient.EnableScales(aScales, bEnable);
                    ((ConfigManager)(ParentForm)).m_bIsTestLink = false;
                    if (res == SlpErrCode.OK)
                    {
                        string sCONLOG = string.Empty;
                        // Writes one log line for each affected scale, with its id and address,
                        // worded for the direction that was applied.
                        foreach (SlpScaleSts Scale in enabledScaleList)
                        {
                            if (bEnable)
                            {
                                sCONLOG = string.Format("[Scale Network Status] Enabled the scale {0}({1}).", Scale.m_nId, Scale.m_sAddress);
                            }
                            else
                            {
                                sCONLOG = string.Format("[Scale Network Status] Disabled the scale {0}({1}).", Scale.m_nId, Scale.m_sAddress);

                            }
                            SlpClient.m_EventLog.LogMessage(sCONLOG);
                        }
                        // Refreshes every scale's status so the view shows the new enabled state.
                        DoTestScaleConnection();
                    }
                    else
                    {
                        ClientUtils.ShowErrorMessage(res);
                    }
                }
                timer1.Enabled = SlpUtils.EnabledScaleListRefresh();
            }
            catch (Exception error)
            {
                SlpClient.m_EventLog.LogException(error);
                ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError, error.Message);
            }
        }

        /// <summary>
        /// Starts a full link test. Setting the parent's m_bIsTestLink makes DoRequest add a
        /// TestLink command, and the wait cursor and disabled button are undone by RefreshScale,
        /// which treats the wait cursor as the sign that a test is in progress.
        /// </summary>
        private void buttonTest_Click(object sender, EventArgs e)
        {
            try
            {
                timer1.Enabled = true;
                this.Cursor = Cursors.WaitCursor;
                buttonTest.Enabled = false;
                ((ConfigManager)(ParentForm)).m_bIsTestLink = true;
                DoTestScaleConnection();
            }
            catch (Exception error)
            {
                SlpClient.m_EventLog.LogException(error);
                ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError, error.Message);
            }
        }

        /// <summary>
        /// Runs the periodic redraw. It reloads the view, resets the status bar if DoRequest left
        /// its busy message, logs status changes and keeps the title's database name current. The
        /// timer is disabled on entry so it cannot tick again during this work. The first-run
        /// branch relies on the Activated handler having already created the first-run timer.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            timer1.Enabled = false;

            try
            {
                RefreshScale();
                ConfigManager configManager = (ConfigManager)ParentForm;

                // Only the exact "Refreshing scale data..." text is replaced, so a message some
                // other part of the parent wrote is left alone.
                if (configManager.statusBar.Text == ResourceManage.GetString("Refreshing scale data..."))
                {
                    configManager.statusBar.Text = ResourceManage.GetString("stringIdle");
                }

                LogScaleStatusChange();

                // When the first-run timer expires, the overlay is hidden and the flag cleared,
                // and timer1 switches to the configured interval in seconds; e.g. a setting of 30
                // gives 30000 ms.
                if (bFirstRunTime && timer.IsTimedOut())
                {
                    btnControl();
                    bFirstRunTime = false;
                    timer1.Interval = SlpApp.theApp.theSetup.m_GeneralSettings.m_nScaleListRefreshInterval * 1000;
                }

                // update the database name in the top form info bar
                this.Text = thisTitle + " - " + m_SlpClient.GetDBName;
            }
            catch (Exception error)
            {
                SlpClient.m_EventLog.LogException(error);
                ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError, error.Message);
            }

            // During the first run the timer always restarts so it can detect the timeout;
            // afterwards the refresh setting decides.
            if (bFirstRunTime)
            {
                timer1.Enabled = true;
            }
            else
            {
                timer1.Enabled = SlpUtils.EnabledScaleListRefresh();
            }
        }

        /// <summary>
        /// Stops both timers first so no tick runs against a closing form. It then closes the
        /// related MDI children, saves the auto-refresh choice and interval in stand-alone mode,
        /// unhooks the parent's RefreshSetup handler and clears the client's scale error log.
        /// </summary>
        private void ScaleStatusMonitor_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {

            timer1.Enabled = false;
            timer2.Enabled = false;

            //close the relate form.
            CloseRelateForm();

            if (SlpApp.theApp.m_bStandAlone)
            {
                // Stores the check state and the interval in seconds (10 to 200), which Load reads
                // back next time in stand-alone mode.
                SlpApp.theApp.theSetup.m_GeneralSettings.m_brefScaleStatu = checkBox.Checked;
                SlpApp.theApp.theSetup.m_GeneralSettings.m_nNumRef = (int)numericUpDown.Value;
                SlpApp.theApp.theSetup.UpdateSetupObject(SlpSetupType.GeneralSettings, SlpApp.theApp.theSetup);
            }

            ((ConfigManager)(ParentForm)).RefreshSetup -= new EventHandler(OnRefreshSetupEvent);

            m_SlpClient.ClearScaleElog(-1, true, false, true);
        }

        /// <summary>
        /// Linear search of the list-view backing list by id; returns the first match or null when
        /// no scale has that id.
        /// </summary>
        private SlpScaleSts GetScaleStatus(int scaleId)
        {
            foreach (SlpScaleSts item in scaleStatusControlIView.m_scaleStsListLst)
            {
                if (item.m_nId == scaleId)
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Opens remote diagnostics for the first selected scale. Auto-refresh is paused first by
        /// disabling timer2, after its interval is re-read from the control. The dialog type
        /// depends on the scale: RemoteDiagnostics when the head status is not valid or the model
        /// is Uni_7_Elite, otherwise RemoteDiagnostics1. An empty selection makes the index access
        /// throw, which the catch logs and reports.
        /// </summary>
        private void buttonRemoteDgn_Click(object sender, EventArgs e)
        {
            try
            {
                timer2.Interval = (int)numericUpDown.Value * 1000;
                timer2.Enabled = false;

                ArrayList scaleIds = new ArrayList();
                SlpScaleSts scaleSts;

                if (!viewFlg)
                {
                    // List mode matches the first selected row's id and name against the backing
                    // list, keeping the last element if nothing matches.
                    int Id = int.Parse(scaleStatusControlIView.LstItems[scaleStatusControlIView.LstSelectedIndices[0]].SubItems[1].Text);
                    string Name = scaleStatusControlIView.LstItems[scaleStatusControlIView.LstSelectedIndices[0]].SubItems[0].Text;
                    scaleSts = (SlpScaleSts)scaleStatusControlIView.m_scaleStsListLst[0];

                    for (int i = 0; i < scaleStatusControlIView.m_scaleStsListLst.Count; i++)
                    {
                        scaleSts = (SlpScaleSts)scaleStatusControlIView.m_scaleStsListLst[i];
                        if ((scaleSts.m_nId == Id) && (scaleSts.m_sName == Name))
                        {
                            break;
                        }
                    }
                }
                else
                {
                    scaleSts = (SlpScaleSts)scaleStatusControlIView.m_scaleStsListIcon[scaleStatusControlIView.IconSelectedIndices[0]];
                }

                // The dialog is given a one-element id list holding just this scale.
                scaleIds.Add(scaleSts.m_nId);

                if (!(scaleSts.m_ScaleInfo.m_bIsHeadStsValid) || (scaleSts.m_nModel == SlpScaleModel.Uni_7_Elite))
                {
                    // The dialog is modal and disposed by the using block once it closes.
                    using (RemoteDiagnostics rd = new RemoteDiagnostics())
                    {
                        rd.m_SlpClient = m_SlpClient;
                        rd.scaleSts = scaleSts;
                        rd.aScales = scaleIds;
                        rd.ShowDialog();
                    }
                }
                else
                {
                    using (RemoteDiagnostics1 rd = new RemoteDiagnostics1())
                    {
                        rd.m_SlpClient = m_SlpClient;
                        rd.scaleSts = scaleSts;
                        rd.aScales = scaleIds;
                        rd.ShowDialog();
                    }
                }
            }
            catch (Exception error)
            {
                SlpClient.m_EventLog.LogException(error);
                ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError, error.Message);
            }
        }

        /// <summary>
        /// Redraws whichever view is active, ends a pending link test by restoring the cursor and
        /// the test button, updates the action buttons for the current selection, and then asks the
        /// parent to refresh its other children in light of this form.
        /// </summary>
        private void RefreshScale()
        {
            if (viewFlg)
            {
                RefreshScaleIcon();
            }
            else
            {
                RefreshScaleLst();
            }

            // The wait cursor is only set by buttonTest_Click, so this check ends a link test the
            // first time any refresh runs after it.
            if (this.Cursor == Cursors.WaitCursor)
            {
                this.Cursor = Cursors.Default;
                buttonTest.Enabled = true;
            }

            RefreshButtons();

            ((ConfigManager)(this.ParentForm)).RefreshChildren(this);
        }

        /// <summary>
        /// Reloads the status list and redraws the icon view, then records icon mode in viewFlg. An
        /// empty list returns early and leaves both the view and viewFlg unchanged.
        /// </summary>
        public void RefreshScaleIcon()
        {
            scaleStatusControlIView.GetScaleList(out m_ScaleStsList);

            if (m_ScaleStsList.Count < 1)
            {
                return;
            }

            // The control is hidden and shown again before the icons are redrawn.
            scaleStatusControlIView.Visible = false;
            scaleStatusControlIView.Visible = true;
            scaleStatusControlIView.RefreshScaleStatusIcon();
            viewFlg = true;
        }

        /// <summary>
        /// Builds an eight-column string grid, one row per scale, and hands it to the list view,
        /// which then sorts it. Error columns come from the client's scale error log: the total
        /// count, the date of the newest entry, and either the entry's message or a lookup by error
        /// id, depending on the model. An empty status list returns early, and any exception leaves
        /// the view as it was.
        /// </summary>
        public void RefreshScaleLst()
        {

            scaleStatusControlIView.GetScaleList(out m_ScaleStsList);

            if (m_ScaleStsList.Count < 1)
            {
                return;
            }

            int cols = aHead.Length;

            foreach (string item in aHead)
            {
                aColHead.Add(item);
            }

            // Rows equal the scale count and columns equal the eight headers; unset cells stay
            // null.
            string[,] lvItem = new string[(int)m_ScaleStsList.Count, cols];

            SlpScaleSts scaleSts;
            int i = 0;

            try
            {
                int j = 0;

                for (i = 0; i < m_ScaleStsList.Count; i++)
                {
                    scaleSts = (SlpScaleSts)m_ScaleStsList[i];
                    lvItem[i, 0] = scaleSts.m_sName;
                    lvItem[i, 1] = scaleSts.m_nId.ToString();
                    lvItem[i, 2] = scaleSts.m_nStatusId.ToString();
                    lvItem[i, 3] = SlpUtils.GetYesNoString(scaleSts.m_bIsEnabled);
                    lvItem[i, 4] = SlpUtils.GetYesNoString(scaleSts.m_bIsConnected);

                    SlpArrayList aScaleElog;
                    // The error-log list is fetched again for every scale row; if the fetch fails,
                    // that row's three error columns stay null.
                    if (m_SlpClient.GetScaleElogList(out aScaleElog) == SlpErrCode.OK)
                    {
                        SlpScaleElog scaleElog = GetScaleErrorLog(aScaleElog, scaleSts.m_nId);
                        if (scaleElog != null)
                        {
                            // A return of -1 means the scale's log has no entries, and the count
                            // cell is then left unset; e.g. entries with counts 3 and 2 put "5" in
                            // the cell.
                            j = GetScaleNumErrors(scaleElog);
                            if (j != -1)
                            {
                                lvItem[i, 5] = j.ToString();
                            }

                            SlpScaleElogEntry lastScaleElogEntry = GetScaleLastEntry(scaleElog);
                            if (lastScaleElogEntry != null)
                            {
                                lvItem[i, 6] = lastScaleElogEntry.m_dtLastEvent.ToShortDateString();
                                // These six models carry a ready message text in the log entry;
                                // every other model has its error id turned into text by
                                // SlpUtils.GetScaleErrorString.
                                if ((scaleSts.m_nModel == SlpScaleModel.UNI7) || (scaleSts.m_nModel == SlpScaleModel.UNI9) ||
                                    (scaleSts.m_nModel == SlpScaleModel.WMAI) || (scaleSts.m_nModel == SlpScaleModel.Uni_7_Elite) ||
                                    (scaleSts.m_nModel == SlpScaleModel.UNI10) || (scaleSts.m_nModel == SlpScaleModel.WMMICRO))
                                {
                                    lvItem[i, 7] = lastScaleElogEntry.m_sErrorMsg;
                                }
                                else
                                {
                                    lvItem[i, 7] = SlpUtils.GetScaleErrorString(lastScaleElogEntry.m_nErrorId);
                                }
                            }
                        }
                        else
                        {
                            // A scale with no log at all gets empty strings, so its error columns
                            // show blank.
                            lvItem[i, 5] = "";
                            lvItem[i, 6] = "";
                            lvItem[i, 7] = "";
                        }
                    }
                }

                if (lvItem.Length > 0)
                {
                    // Redrawing in list mode sets viewFlg to false, so later refreshes and
                    // selection lookups use the list view.
                    scaleStatusControlIView.RefreshScaleStatusLst(cols, aColHead, lvItem, 2, 3);
                    scaleStatusControlIView.listScaleLst_Sort();
                    viewFlg = false;
                }
                else
                {
                    scaleStatusControlIView.RefreshScaleStatusIcon();
                    viewFlg = true;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Adds up m_nCount over every log entry. An empty log returns -1, not 0, so callers can
        /// tell "no entries" from a zero total; with entries, the sum starts from 0.
        /// </summary>
        private int GetScaleNumErrors(SlpScaleElog scaleElog)
        {
            int nErrors = 0;

            if (scaleElog.m_aScaleErrors.Count == 0)
            {
                nErrors = -1;
            }
            int i;
            SlpScaleElogEntry entry;

            for (i = 0; i < scaleElog.m_aScaleErrors.Count; i++)
            {
                entry = (SlpScaleElogEntry)scaleElog.m_aScaleErrors[i];
                nErrors = nErrors + entry.m_nCount;
            }

            return nErrors;
        }

        /// <summary>
        /// Returns the entry with the latest m_dtLastEvent, or null for an empty log. The
        /// comparison is strict, so when two entries share the latest time, the earlier one in the
        /// list is kept.
        /// </summary>
        private SlpScaleElogEntry GetScaleLastEntry(SlpScaleElog scaleElog)
        {
            SlpScaleElogEntry entry;

            if (scaleElog.m_aScaleErrors.Count > 0)
            {
                entry = (SlpScaleElogEntry)scaleElog.m_aScaleErrors[0];
                SlpScaleElogEntry curEntry;
                for (int i = 1; i < scaleElog.m_aScaleErrors.Count; i++)
                {
                    curEntry = (SlpScaleElogEntry)scaleElog.m_aScaleErrors[i];

                    if (DateTime.Compare(Convert.ToDateTime(entry.m_dtLastEvent), Convert.ToDateTime(curEntry.m_dtLastEvent)) < 0)
                    {
                        entry = curEntry;
                    }
                }
            }
            else
            {
                entry = null;
            }

            return entry;
        }

        /// <summary>
        /// Scans the whole list without stopping, so if two logs share an id the last one wins;
        /// returns null when none matches.
        /// </summary>
        private SlpScaleElog GetScaleErrorLog(SlpArrayList aScaleElog, int nId)
        {
            SlpScaleElog elog = null;

            foreach (SlpScaleElog item in aScaleElog)
            {
                if (item.m_nId == nId)
                {
                    elog = item;
                }
            }

            return elog;
        }

        /// <summary>
        /// Auto-refresh tick: re-reads the interval so a change to the numeric control takes effect
        /// from the next period, e.g. 45 gives 45000 ms, then requests fresh status for every scale
        /// in the backing list.
        /// </summary>
        private void timer2_Tick(object sender, EventArgs e)
        {
            ArrayList aScales = new ArrayList();

            timer2.Enabled = false;

            nTimeInterval = (int)numericUpDown.Value * 1000;
            timer2.Interval = nTimeInterval;
            timer2.Enabled = true;

            foreach (SlpScaleSts Scale in scaleStatusControlIView.m_scaleStsListLst)
            {
                aScales.Add(Scale.m_nId);
            }

            DoRequest(aScales);
            // DoRequest disables timer2 while it works, so the timer has to be re-enabled after
            // the call or auto-refresh would stop after one tick.
            timer2.Enabled = true;
        }

        /// <summary>
        /// Sends one command with no extra parameters for the given scales; the returned status and
        /// command id are not examined.
        /// </summary>
        private void SingleRequestScaleOp(SlpScaleOp op, SlpNonDbScaleOp nonDbOp, ArrayList aScales)
        {
            int dummyCmdId;
            ArrayList aCmds = new ArrayList();
            aCmds.Add(new SlpScaleCmd(op, (int)nonDbOp, 0, 0));
            m_SlpClient.RequestScaleOp(aScales, aCmds, out dummyCmdId);
        }

        /// <summary>
        /// Sends the status requests for the given scales and redraws the view. An empty list does
        /// nothing. It pauses timer2 and shows a busy message that timer1_Tick later clears.
        /// TestLink goes first only while the parent's test-link flag is set, followed by four
        /// GetScaleInfo requests. It then blocks the calling thread for one second before
        /// RefreshScale reads the results. Callers that want auto-refresh to continue must
        /// re-enable timer2 themselves.
        /// </summary>
        public void DoRequest(ArrayList aScales)
        {

            if (aScales.Count > 0)
            {
                timer2.Interval = (int)numericUpDown.Value * 1000;
                timer2.Enabled = false;

                // The lock is taken after timer2 is stopped and released in finally, so an
                // exception in a request or in the redraw cannot leave it held.
                Monitor.Enter(syncObject);

                try
                {
                    ((ConfigManager)(this.ParentForm)).statusBar.Text = ResourceManage.GetString("Refreshing scale data...");
                    if (((ConfigManager)(this.ParentForm)).m_bIsTestLink)
                    {
                        SingleRequestScaleOp(SlpScaleOp.TestLink, SlpNonDbScaleOp.NoOp, aScales);
                    }

                    SingleRequestScaleOp(SlpScaleOp.GetScaleInfo, SlpNonDbScaleOp.AppStatus, aScales);
                    SingleRequestScaleOp(SlpScaleOp.GetScaleInfo, SlpNonDbScaleOp.GetAppScaleCommsPcTime, aScales);
                    SingleRequestScaleOp(SlpScaleOp.GetScaleInfo, SlpNonDbScaleOp.GetAppScaleInfoTime, aScales);
                    SingleRequestScaleOp(SlpScaleOp.GetScaleInfo, SlpNonDbScaleOp.GetAppScaleConfigTime, aScales);

                    // The one-second wait gives the requests time to bring data back before the
                    // view is rebuilt; it runs on the UI thread, so the form does not respond
                    // during it.
                    Thread.Sleep(1000);
                    RefreshScale();
                }
                finally
                {
                    Monitor.Exit(syncObject);
                }
            }

        }

        /// <summary>
        /// Fires on every change to the check state, including the one Load makes when restoring
        /// the setting. Checking it enables the interval control, starts timer2 at the current
        /// seconds times 1000, and runs an immediate status request for all scales. Unchecking it
        /// disables the control and stops timer2.
        /// </summary>
        private void checkchange(object sender, EventArgs e)
        {
            if (checkBox.Checked == true)
            {
                numericUpDown.Enabled = true;
                nTimeInterval = (int)numericUpDown.Value * 1000;
                timer2.Interval = nTimeInterval;
                timer2.Start();
                DoTestScaleConnection();
                timer2.Enabled = true;

            }
            else
            {
                numericUpDown.Enabled = false;
                timer2.Stop();
            }
        }

        private void checkBox_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Logs a StatusChange event for each scale whose status id differs from its baseline
        /// entry, matched by scale id, and for each scale with no baseline entry, which is logged
        /// as changing from status -1. Afterwards the current list becomes the baseline for the
        /// next call. Scales that have disappeared are not logged, and any exception skips both the
        /// logging and the baseline update.
        /// </summary>
        private void LogScaleStatusChange()
        {
            try
            {
                // check for the additions
                for (int i = 0; i < m_ScaleStsList.Count; i++)
                {
                    int j, foundIndex, oldStsId, stsId;
                    string sOldSts, sSts, sWhole;
                    bool bFound;
                    SlpScaleSts scaleSts = (SlpScaleSts)m_ScaleStsList[i];
                    foundIndex = -1;
                    bFound = false;

                    // find the corresponding old scale 
                    SlpScaleSts oldScaleSts;
                    // The search stops at the first baseline entry with the same id, so duplicate
                    // ids are compared only with their first match.
                    for (j = 0; !bFound && j < m_OldScaleStsList.Count; j++)
                    {
                        oldScaleSts = (SlpScaleSts)m_OldScaleStsList[j];
                        if (scaleSts.m_nId == oldScaleSts.m_nId)
                        {
                            foundIndex = j;
                            bFound = true;
                        }
                    }

                    // change in status
                    if (bFound)
                    {
                        oldScaleSts = (SlpScaleSts)m_OldScaleStsList[foundIndex];
                        oldStsId = scaleStatusControlIView.GetScaleStatusId(oldScaleSts);
                        stsId = scaleStatusControlIView.GetScaleStatusId(scaleSts);

                        // check if id changed
                        if (oldStsId != stsId)
                        {
                            sOldSts = scaleStatusControlIView.GetScaleStatusStr(oldStsId);
                            sSts = scaleStatusControlIView.GetScaleStatusStr(stsId);
                            // The message format comes from resources and gets the address, id,
                            // old status text and new status text, in that order.
                            sWhole = string.Format(ResourceManage.GetString("stringFormat"), scaleSts.m_sAddress, scaleSts.m_nId, sOldSts, sSts);
                            SlpClient.m_EventLog.LogAppEvent((int)SlpIViewEvent.StatusChange, sWhole);
                        }
                    }

                    // newly added
                    else if (!bFound)
                    {
                        oldStsId = -1;
                        sOldSts = scaleStatusControlIView.GetScaleStatusStr(oldStsId);

                        stsId = scaleStatusControlIView.GetScaleStatusId(scaleSts);
                        sSts = scaleStatusControlIView.GetScaleStatusStr(stsId);
                        sWhole = string.Format(ResourceManage.GetString("stringFormat"), scaleSts.m_sAddress, scaleSts.m_nId, sOldSts, sSts);
                        SlpClient.m_EventLog.LogAppEvent((int)SlpIViewEvent.StatusChange, sWhole);
                    }
                }

                // The list object itself becomes the baseline, so the next comparison uses what
                // this tick saw.
                m_OldScaleStsList = m_ScaleStsList;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Closes and disposes the parent's MDI children of the four types tied to scale
        /// monitoring, so they do not outlive this form.
        /// </summary>
        private void CloseRelateForm()
        {

            foreach (Form frm in ((ConfigManager)(this.ParentForm)).MdiChildren)
            {
                if (frm is ScaleErrLog ||
                    frm is BackupRestore ||
                    frm is ServiceJournal ||
                    frm is ScaleProgramUpdate)
                {
                    frm.Close();
                    frm.Dispose();
                }
            }
        }

        /// <summary>
        /// Reads a scale's configuration and shows it for editing. The selected scale must pass
        /// IsScaleConfigEnabled. A receive of the ScaleConfig table is then requested, plus
        /// ScaleConfigData2 for the five Net4-family models, and the code waits in a progress
        /// dialog that must report Finished. The returned blob is parsed by model family and shown
        /// in the matching dialog. Only the generic family reports a parse failure to the user; the
        /// others skip their dialog silently. Exceptions are reported as a scale-configuration
        /// error.
        /// </summary>
        private void buttonScaleConfigData_Click(object sender, EventArgs e)
        {
            try
            {
                SlpScaleSts scaleSts = null;

                // Auto-refresh is paused for the length of the exchange by disabling timer2, after
                // its interval is refreshed from the control.
                timer2.Interval = (int)numericUpDown.Value * 1000;
                timer2.Enabled = false;

                if (!IsScaleConfigEnabled(ref scaleSts))
                {
                    return;
                }
                if (scaleSts == null)
                {
                    return;
                }

                ArrayList aScales = new ArrayList();
                aScales.Add(scaleSts.m_nId);

                // final thing to do - get the scale data!
                ArrayList aCmds = new ArrayList();
                SlpScaleCmd cmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpReceive, (int)SlpDataTableId.ScaleConfig, 0, 0);
                aCmds.Add(cmd);
                // These five models keep a second configuration table, so it is requested in the
                // same operation as the main one.
                if ((scaleSts.m_nModel == SlpScaleModel.UNI9) || (scaleSts.m_nModel == SlpScaleModel.WMAI) ||
                   (scaleSts.m_nModel == SlpScaleModel.Uni_7_Elite) || (scaleSts.m_nModel == SlpScaleModel.UNI10) ||
                   (scaleSts.m_nModel == SlpScaleModel.WMMICRO))
                {
                    cmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpReceive, (int)SlpDataTableId.ScaleConfigData2, 0, 0);
                    aCmds.Add(cmd);
                }

                // get the required data
                int cmdId;
                SlpErrCode res = m_SlpClient.RequestScaleOp(aScales, aCmds, out cmdId);

                if (res == SlpErrCode.OK)
                {
                    // show progress bar
                    using (ScaleCommsProgress progress = new ScaleCommsProgress())
                    {
                        progress.m_nRequestId = cmdId;
                        progress.m_SlpClient = m_SlpClient;
                        progress.ShowDialog();
                        // Cancelling or failing the transfer ends the action before any stored
                        // data is read.
                        if (progress.m_Result != SlpScaleCmdStatus.Finished)
                        {
                            return;
                        }
                    }
                }
                else
                {
                    ClientUtils.ShowErrorMessage(res);
                    return;
                }

                // get the setup returned
                if (scaleSts.m_nModel == SlpScaleModel.UNI7)  // Uni7
                {
                    // m_bUNI_3 chooses between the Uni3 and Uni7 setup tables for parsing; both
                    // cases use the same dialog.
                    if (scaleSts.m_bUNI_3)
                    {
                        res = GetUni7ScaleConfigData(scaleSts, true);

                        if (res == SlpErrCode.OK)
                        {
                            using (ScaleUni7ConfigDialog scaleConfigDlg = new ScaleUni7ConfigDialog())
                            {
                                scaleConfigDlg.m_SlpClient = m_SlpClient;
                                scaleConfigDlg.m_ScaleConfig = m_ScaleUni7Config;
                                scaleConfigDlg.ShowDialog();
                            }
                        }
                    }
                    else
                    {
                        res = GetUni7ScaleConfigData(scaleSts, false);

                        if (res == SlpErrCode.OK)
                        {
                            using (ScaleUni7ConfigDialog scaleConfigDlg = new ScaleUni7ConfigDialog())
                            {
                                scaleConfigDlg.m_SlpClient = m_SlpClient;
                                scaleConfigDlg.m_ScaleConfig = m_ScaleUni7Config;
                                scaleConfigDlg.ShowDialog();
                            }
                        }
                    }

                }
                else if ((scaleSts.m_nModel == SlpScaleModel.UNI9) || (scaleSts.m_nModel == SlpScaleModel.WMAI) ||
                     (scaleSts.m_nModel == SlpScaleModel.Uni_7_Elite) || (scaleSts.m_nModel == SlpScaleModel.UNI10) ||
                     (scaleSts.m_nModel == SlpScaleModel.WMMICRO))
                {
                    // The Net4 family parses the main blob first and applies the ScaleConfigData2
                    // adjustment only if that succeeds, because the adjustment changes
                    // m_ScaleNet4Config in place.
                    res = GetNet4ScaleConfigData(scaleSts, false);
                    if (res == SlpErrCode.OK)
                    {
                        res = GetNet4ScaleConfigDataAdjust(scaleSts);
                    }

                    if (res == SlpErrCode.OK)
                    {
                        using (ScaleNet4ConfigDialog scaleConfigDlg = new ScaleNet4ConfigDialog())
                        {
                            scaleConfigDlg.m_SlpClient = m_SlpClient;
                            scaleConfigDlg.m_ScaleConfig = m_ScaleNet4Config;
                            scaleConfigDlg.m_SlpScaleSts = scaleSts;
                            scaleConfigDlg.ShowDialog();
                        }
                    }

                }
                else
                {
                    res = GetScaleConfigData(scaleSts);

                    if (res == SlpErrCode.OK)
                    {
                        using (ScaleConfigDialog scaleConfigDlg = new ScaleConfigDialog())
                        {
                            scaleConfigDlg.m_SlpClient = m_SlpClient;
                            scaleConfigDlg.m_ScaleConfig = m_ScaleConfig;
                            scaleConfigDlg.m_SlpScaleSts = scaleSts;
                            scaleConfigDlg.ShowDialog();
                        }
                    }
                    else
                    {
                        ClientUtils.ShowErrorMessage(res);
                    }
                }
            }
            catch (Exception error)
            {
                SlpClient.m_EventLog.LogException(error);
                ClientUtils.ShowErrorMessage(SlpErrCode.ERR_SCALECONFIG, error.Message);
            }
        }

        /// <summary>
        /// Decides whether the selected scale's configuration can be read, and passes the resolved
        /// status object back through scaleSts. It returns false when nothing is selected, the
        /// index is past the status list, the model is one of the three that do not support config
        /// transfer, or the scale is not enabled, connected and assigned to the database. Otherwise
        /// four checks must all pass: scale-op support, GetSetupDataset support, data support in
        /// setup, and the user's permission for ScaleConfig. Any exception gives false.
        /// </summary>
        private bool IsScaleConfigEnabled(ref SlpScaleSts scaleSts)
        {
            try
            {
                int nSelectedIndex;
                if (viewFlg)
                {
                    if (scaleStatusControlIView.IconSelectedIndices.Count == 0)
                    {
                        return false;
                    }
                    nSelectedIndex = scaleStatusControlIView.IconSelectedIndices[0];
                }
                else
                {
                    if (scaleStatusControlIView.LstSelectedIndices.Count == 0)
                    {
                        return false;
                    }
                    nSelectedIndex = scaleStatusControlIView.LstSelectedIndices[0];
                }

                if (nSelectedIndex >= m_ScaleStsList.Count)
                {
                    return false;
                }

                // The id and name are always read from the list-view items, even in icon mode, so
                // both views have to keep the same item order for this lookup to find the right
                // scale.
                int Id = int.Parse(scaleStatusControlIView.LstItems[nSelectedIndex].SubItems[1].Text);
                string Name = scaleStatusControlIView.LstItems[nSelectedIndex].SubItems[0].Text;
                scaleSts = (SlpScaleSts)scaleStatusControlIView.m_scaleStsListLst[0];

                for (int i = 0; i < scaleStatusControlIView.m_scaleStsListLst.Count; i++)
                {
                    scaleSts = (SlpScaleSts)scaleStatusControlIView.m_scaleStsListLst[i];
                    if ((scaleSts.m_nId == Id) && (scaleSts.m_sName == Name))
                    {
                        break;
                    }
                }

                //Check if the model Supports data up/download of configuration
                if (scaleSts.m_nModel == SlpScaleModel.CL_5000J ||
                    scaleSts.m_nModel == SlpScaleModel.CL7200 ||
                    scaleSts.m_nModel == SlpScaleModel.CL_3000J)
                {
                    return false;
                }

                if (scaleSts.m_bIsEnabled && scaleSts.m_bIsConnected && m_SlpClient.IsScaleAssignedToDb(scaleSts.m_nId))
                {
                    ArrayList aScales = new ArrayList();
                    aScales.Add(scaleSts.m_nId);

                    if ((SlpClient.m_Setup.m_ScaleSettings.IsScaleOpSupported(SlpScaleOp.slpScaleOpReceive, SlpDataTableId.ScaleConfig, aScales)) &&
                        (m_SlpClient.IsOperationSupported(SlpOperationId.GetSetupDataset)) &&
                        SlpApp.theApp.theSetup.IsDataSupported(SlpDataTableId.ScaleConfig) &&
                        m_SlpClient.m_UserSettings.m_aDataPermissions.GetSetting((int)SlpDataTableId.ScaleConfig))
                    {
                        return true;
                    }
                }
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// Decides whether remote diagnostics applies to the selected scale, which must be enabled
        /// and connected and must not be a CL7200, and the client must support remote status
        /// requests. Excelink and CL_3000J never qualify. CL_5000J qualifies only with the UK
        /// country version, and every other model qualifies. Selection rules and exception handling
        /// match IsScaleConfigEnabled.
        /// </summary>
        private bool IsRemoteDiagEnabled()
        {

            try
            {
                int nSelectedIndex;
                if (viewFlg)
                {
                    if (scaleStatusControlIView.IconSelectedIndices.Count == 0)
                    {
                        return false;
                    }
                    nSelectedIndex = scaleStatusControlIView.IconSelectedIndices[0];
                }
                else
                {
                    if (scaleStatusControlIView.LstSelectedIndices.Count == 0)
                    {
                        return false;
                    }
                    nSelectedIndex = scaleStatusControlIView.LstSelectedIndices[0];
                }

                if (nSelectedIndex >= m_ScaleStsList.Count)
                {
                    return false;
                }

                int Id = int.Parse(scaleStatusControlIView.LstItems[nSelectedIndex].SubItems[1].Text);
                string Name = scaleStatusControlIView.LstItems[nSelectedIndex].SubItems[0].Text;
                SlpScaleSts scaleSts = (SlpScaleSts)scaleStatusControlIView.m_scaleStsListLst[0];

                for (int i = 0; i < scaleStatusControlIView.m_scaleStsListLst.Count; i++)
                {
                    scaleSts = (SlpScaleSts)scaleStatusControlIView.m_scaleStsListLst[i];
                    if ((scaleSts.m_nId == Id) && (scaleSts.m_sName == Name))
                    {
                        break;
                    }
                }

                if (scaleSts.m_bIsEnabled && scaleSts.m_bIsConnected &&
                    scaleSts.m_nModel != SlpScaleModel.CL7200)
                {
                    if (!m_SlpClient.IsOperationSupported(Setup.SlpOperationId.RequestRemoteScaleStatus))
                    {
                        return false;
                    }

                    if (scaleSts.m_nModel == SlpScaleModel.Excelink)
                    {
                        return false;
                    }
                    if (scaleSts.m_nModel == SlpScaleModel.CL_3000J)
                    {
                        return false;
                    }
                    if ((scaleSts.m_nModel == SlpScaleModel.CL_5000J) &&
                        (SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion == SlpCountryVersion.eCountryVersion_UK))
                    {
                        return true;
                    }

                    if (scaleSts.m_nModel != SlpScaleModel.CL_5000J)
                    {
                        return true;
                    }
                }
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// Finds the stored configuration record whose Id equals the scale's data-set id and parses
        /// its blob with the Uni3 or Uni7 setup for the model. m_ScaleUni7Config is replaced only
        /// on a successful parse. A null status gives ERR_SCALE_CONFIG_DATA_UNSUPPORTED, a model
        /// with no setup gives ERR_SCALECONFIG_MODEL_UNSUPPORTED, and no matching record gives
        /// ERR_NORECORDSAFFECTED.
        /// </summary>
        private SlpErrCode GetUni7ScaleConfigData(SlpScaleSts scaleSts, bool m_bIsUni3)
        {
            SlpErrCode res = SlpErrCode.OK;

            if (scaleSts == null)
            {
                return SlpErrCode.ERR_SCALE_CONFIG_DATA_UNSUPPORTED;
            }

            ArrayList aRec;
            int scaleCfgId;
            res = m_SlpClient.GetDataSetId(scaleSts.m_nId, true, out scaleCfgId);
            if (res != SlpErrCode.OK)
            {
                return res;
            }

            // All ScaleConfig records are loaded and searched in memory; a failed read returns the
            // client's own error code.
            res = m_SlpClient.GetAllRecords(SlpDataTableId.ScaleConfig, null, out aRec);
            if ((res != SlpErrCode.OK) || (aRec == null))
            {
                return res;
            }

            foreach (ArrayList rec in aRec)
            {
                //retrieve the hex data in order to parse data
                if (scaleCfgId == (int)rec[(int)ScaleConfigFieldPosition.Id])
                {
                    byte[] blobData = (byte[])rec[(int)ScaleConfigFieldPosition.ConfigData];
                    if (m_bIsUni3)
                    {
                        m_ScaleUni7ConfigSetup = SlpApp.theApp.theSetup.m_ScaleConfigUni3Setup.GetSetupForScale(scaleSts.m_nModel);
                    }
                    else
                    {
                        m_ScaleUni7ConfigSetup = SlpApp.theApp.theSetup.m_ScaleConfigUni7Setup.GetSetupForScale(scaleSts.m_nModel);
                    }

                    if (m_ScaleUni7ConfigSetup == null)
                    {
                        return SlpErrCode.ERR_SCALECONFIG_MODEL_UNSUPPORTED;
                    }

                    SlpScaleUni7Config scaleConfig = new SlpScaleUni7Config(m_ScaleUni7ConfigSetup);

                    res = scaleConfig.ConvertFromScale(blobData, blobData.Length, scaleSts.m_nModel);

                    if (res != SlpErrCode.OK)
                    {
                        return res;
                    }

                    m_ScaleUni7Config = scaleConfig;
                    return res;
                }
            }
            return SlpErrCode.ERR_NORECORDSAFFECTED;
        }

        /// <summary>
        /// Applies the scale's ScaleConfigData2 blob to the already-parsed m_ScaleNet4Config. These
        /// records are matched by scale id, whereas main config records are matched by data-set id.
        /// It must run after GetNet4ScaleConfigData has succeeded. With no parsed config it returns
        /// ERR_SCALECONFIG_MODEL_UNSUPPORTED, and when the scale has no record it returns
        /// ERR_NORECORDSAFFECTED.
        /// </summary>
        private SlpErrCode GetNet4ScaleConfigDataAdjust(SlpScaleSts scaleSts)
        {
            SlpErrCode res = SlpErrCode.OK;

            if (scaleSts == null)
            {
                return SlpErrCode.ERR_SCALE_CONFIG_DATA_UNSUPPORTED;
            }

            ArrayList aRec;

            res = m_SlpClient.GetAllRecords(SlpDataTableId.ScaleConfigData2, null, out aRec);
            if ((res != SlpErrCode.OK) || (aRec == null))
            {
                return res;
            }

            foreach (ArrayList rec in aRec)
            {
                //retrieve the hex data in order to parse data
                if (scaleSts.m_nId == (int)rec[(int)ScaleConfig2FieldPosition.ScaleID])
                {
                    byte[] blobData = (byte[])rec[(int)ScaleConfig2FieldPosition.ConfigData];

                    if (m_ScaleNet4Config == null)
                    {
                        return SlpErrCode.ERR_SCALECONFIG_MODEL_UNSUPPORTED;
                    }

                    // not a fatal err
                    m_ScaleNet4Config.ConvertFromScaleAdjust(blobData, blobData.Length, scaleSts.m_nModel);
                    return res;
                }
            }
            return SlpErrCode.ERR_NORECORDSAFFECTED;
        }

        /// <summary>
        /// Parses the main configuration blob for the five Net4-family models, each with its own
        /// setup table, and stores the result in m_ScaleNet4Config only when ConvertFromScale
        /// succeeds. The record lookup and error codes follow GetUni7ScaleConfigData.
        /// </summary>
        private SlpErrCode GetNet4ScaleConfigData(SlpScaleSts scaleSts, bool m_bIsUni3)
        {
            SlpErrCode res = SlpErrCode.OK;
            if (scaleSts == null)
            {
                return SlpErrCode.ERR_SCALE_CONFIG_DATA_UNSUPPORTED;
            }

            ArrayList aRec;
            int scaleCfgId;
            res = m_SlpClient.GetDataSetId(scaleSts.m_nId, true, out scaleCfgId);
            if (res != SlpErrCode.OK)
            {
                return res;
            }

            res = m_SlpClient.GetAllRecords(SlpDataTableId.ScaleConfig, null, out aRec);
            if ((res != SlpErrCode.OK) || (aRec == null))
            {
                return res;
            }

            foreach (ArrayList rec in aRec)
            {
                //retrieve the hex data in order to parse data
                if (scaleCfgId == (int)rec[(int)ScaleConfigFieldPosition.Id])
                {
                    byte[] blobData = (byte[])rec[(int)ScaleConfigFieldPosition.ConfigData];
                    if (scaleSts.m_nModel == SlpScaleModel.WMAI)
                    {
                        m_ScaleNet4ConfigSetup = SlpApp.theApp.theSetup.m_ScaleConfigWmaiSetup.GetSetupForScale(scaleSts.m_nModel);
                    }
                    else if (scaleSts.m_nModel == SlpScaleModel.UNI9)
                    {
                        m_ScaleNet4ConfigSetup = SlpApp.theApp.theSetup.m_ScaleConfigUni9Setup.GetSetupForScale(scaleSts.m_nModel);

                    }
                    else if (scaleSts.m_nModel == SlpScaleModel.Uni_7_Elite)
                    {
                        m_ScaleNet4ConfigSetup = SlpApp.theApp.theSetup.m_ScaleConfigUni8Setup.GetSetupForScale(scaleSts.m_nModel);
                    }
                    else if (scaleSts.m_nModel == SlpScaleModel.UNI10)
                    {
                        m_ScaleNet4ConfigSetup = SlpApp.theApp.theSetup.m_ScaleConfigUni10Setup.GetSetupForScale(scaleSts.m_nModel);
                    }
                    else if (scaleSts.m_nModel == SlpScaleModel.WMMICRO)
                    {
                        m_ScaleNet4ConfigSetup = SlpApp.theApp.theSetup.m_ScaleConfigWmMicroSetup.GetSetupForScale(scaleSts.m_nModel);
                    }

                    if (m_ScaleNet4ConfigSetup == null)
                    {
                        return SlpErrCode.ERR_SCALECONFIG_MODEL_UNSUPPORTED;
                    }

                    SlpScaleNet4Config scaleConfig = new SlpScaleNet4Config(m_ScaleNet4ConfigSetup);

                    res = scaleConfig.ConvertFromScale(blobData, blobData.Length, scaleSts.m_nModel);

                    if (res != SlpErrCode.OK)
                    {
                        return res;
                    }

                    m_ScaleNet4Config = scaleConfig;
                    return res;
                }
            }
            return SlpErrCode.ERR_NORECORDSAFFECTED;
        }

        /// <summary>
        /// Generic-model counterpart of the Uni7 and Net4 loaders, using the general ScaleConfig
        /// setup. It also catches its own exceptions: it logs them, shows an internal error and
        /// returns InternalSoftError.
        /// </summary>
        private SlpErrCode GetScaleConfigData(SlpScaleSts scaleSts)
        {
            SlpErrCode res = SlpErrCode.OK;

            try
            {
                if (scaleSts == null)
                {
                    return SlpErrCode.ERR_SCALE_CONFIG_DATA_UNSUPPORTED;
                }

                ArrayList aRec;
                int scaleCfgId;

                res = m_SlpClient.GetDataSetId(scaleSts.m_nId, true, out scaleCfgId);
                if (res != SlpErrCode.OK)
                {
                    return res;
                }

                res = m_SlpClient.GetAllRecords(SlpDataTableId.ScaleConfig, null, out aRec);
                if ((res != SlpErrCode.OK) || (aRec == null))
                {
                    return res;
                }

                foreach (ArrayList rec in aRec)
                {
                    //retrieve the hex data in order to parse data
                    if (scaleCfgId == (int)rec[(int)ScaleConfigFieldPosition.Id])
                    {
                        byte[] blobData = (byte[])rec[(int)ScaleConfigFieldPosition.ConfigData];
                        m_ScaleConfigSetup = SlpApp.theApp.theSetup.m_ScaleConfigSetup.GetSetupForScale(scaleSts.m_nModel);

                        if (m_ScaleConfigSetup == null)
                        {
                            return SlpErrCode.ERR_SCALECONFIG_MODEL_UNSUPPORTED;
                        }

                        SlpScaleConfig scaleConfig = new SlpScaleConfig(m_ScaleConfigSetup);

                        //handle the return value

                        res = scaleConfig.ConvertFromScale(blobData, blobData.Length, scaleSts.m_nModel);

                        if (res != SlpErrCode.OK)
                        {
                            return res;
                        }

                        m_ScaleConfig = scaleConfig;
                        return res;
                    }
                }
                return SlpErrCode.ERR_NORECORDSAFFECTED;
            }
            catch (Exception error)
            {
                SlpClient.m_EventLog.LogException(error);
                ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError, error.Message);
                return SlpErrCode.InternalSoftError;
            }
        }

        /// <summary>
        /// On every activation it reapplies this view's menu and toolbar state to the parent and
        /// sets the status bar to idle; while the first run is still pending, it also creates the
        /// first-run timer.
        /// </summary>
        private void ScaleStatusMonitor_Activated(object sender, EventArgs e)
        {
            ConfigManager configManager = (ConfigManager)(ParentForm);
            DoActiveMenuToolBar(viewFlg, ref configManager, m_SlpClient);
            //change status bar
            configManager.statusBar.Text = ResourceManage.GetString("stringIdle");
            setTimer();
        }

        private void scaleStatusControlIView_Click(object sender, EventArgs e)
        {
            RefreshButtons();
        }

        /// <summary>
        /// Enables the config and diagnostics buttons only when the current selection qualifies,
        /// and Enable/Disable whenever instant scale info is supported. It does nothing during the
        /// first run, so the buttons btnControl disabled stay disabled until the overlay is
        /// removed.
        /// </summary>
        private void RefreshButtons()
        {
            SlpScaleSts scaleSts = null;

            if (bFirstRunTime)
            {
                return;
            }
            if (bisShow)
            {
                buttonScaleConfigData.Enabled = IsScaleConfigEnabled(ref scaleSts);
                buttonRemoteDgn.Enabled = IsRemoteDiagEnabled();
            }
            buttonEnable.Enabled = m_SlpClient.IsOperationSupported(SlpOperationId.GetScaleInfoInstant);
        }

        /// <summary>
        /// Leaving the form hands the parent's status bar back to the "ready" message.
        /// </summary>
        private void ScaleStatusMonitor_Deactivate(object sender, EventArgs e)
        {
            ((ConfigManager)(this.ParentForm)).statusBar.Text = ResourceManage.GetString("MsgStatusBarReady");
        }
        /// <summary>
        /// start the first-run timer
        /// </summary>
        private void setTimer()
        {
            // The timer is created only while the first run is pending, and each activation in
            // that phase replaces it with a new SlpTimer(6000).
            if (bFirstRunTime)
            {
                timer = new SlpTimer(6000);
            }
        }

        /// <summary>
        /// Toggles the "Initializing…" overlay and sets the four action buttons to the opposite of
        /// its visibility: the call from Load shows it and disables them, and the one at first-run
        /// timeout hides it and enables them. It does nothing after the first run or when instant
        /// scale info is unsupported. Refresh repaints at once so the change shows before the next
        /// long operation.
        /// </summary>
        private void btnControl()
        {
            if (!bFirstRunTime)
            {
                return;
            }

            if (m_SlpClient.IsOperationSupported(SlpOperationId.GetScaleInfoInstant))
            {
                button1.Visible = !button1.Visible;
                buttonTest.Enabled = !button1.Visible;
                buttonEnable.Enabled = !button1.Visible;
                buttonRemoteDgn.Enabled = !button1.Visible;
                buttonScaleConfigData.Enabled = !button1.Visible;
                this.Refresh();
            }
        }

        /// <summary>
        /// refresh list timer
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void OnRefreshSetupEvent(object sender, EventArgs e)
        {
            // Applies the refresh interval from the general settings, in seconds times 1000, and
            // lets EnabledScaleListRefresh decide whether timer1 keeps running.
            timer1.Interval = SlpApp.theApp.theSetup.m_GeneralSettings.m_nScaleListRefreshInterval * 1000;
            timer1.Enabled = SlpUtils.EnabledScaleListRefresh();
        }
        #endregion
    }
}

////end of file ScaleStatusMonitor.cs
