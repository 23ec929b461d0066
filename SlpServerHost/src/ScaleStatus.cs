/*
 * Shows a fixed-size dialog that lists scale status through a ScaleStatusControl and refreshes it
 * every 4.5 seconds from a timer. Each refresh hands the control whatever client
 * ServerHost.m_SlpClient currently holds. The Test Link button pings the selected enabled scales
 * and shows a progress dialog while it runs. During the test it disables ServerHost's static tray
 * menu items and re-enables them afterwards. Closing the dialog stops the timer, re-enables the
 * Scale Status menu item and shuts down the shared client if it has a session.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using Teltavik.Slp.Resource;
using Teltavik.Slp.UI.WinControls;
using Teltavik.Slp.AppLogic;
using Teltavik.Slp.Setup;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.SlpClientTools;

namespace SlpServerHost
{
	public class ScaleStatus : FormEx
	{
		private ScaleStatusControl scaleStatusControl1;
		private Teltavik.Slp.UI.WinControls.ButtonEx buttonTestLink;
		private System.Windows.Forms.Timer timer1;
		private System.ComponentModel.IContainer components;
		private Teltavik.Slp.UI.WinControls.ButtonEx buttonHide;

		public ScaleStatus()
		{


			InitializeComponent();
			// This must run after InitializeComponent, because the Controls collection is only
			// filled there.
			ResourceManage.ChangeControlText(this.Controls);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ScaleStatus));
            this.scaleStatusControl1 = new Teltavik.Slp.SlpClientTools.ScaleStatusControl();
            this.buttonTestLink = new Teltavik.Slp.UI.WinControls.ButtonEx();
            this.buttonHide = new Teltavik.Slp.UI.WinControls.ButtonEx();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // scaleStatusControl1
            // 
            this.scaleStatusControl1.Location = new System.Drawing.Point(8, 9);
            this.scaleStatusControl1.Name = "scaleStatusControl1";
            this.scaleStatusControl1.Size = new System.Drawing.Size(576, 286);
            this.scaleStatusControl1.TabIndex = 1;
            // 
            // buttonTestLink
            // 
            this.buttonTestLink.BackImage = null;
            this.buttonTestLink.ButtonType = ((Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes)(((((Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.ButtonType_3) 
            | Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.ButtonType_16) 
            | Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.ButtonType_32) 
            | Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.ButtonType_128)));
            this.buttonTestLink.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buttonTestLink.Image = ((System.Drawing.Image)(resources.GetObject("buttonTestLink.Image")));
            this.buttonTestLink.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.buttonTestLink.Location = new System.Drawing.Point(520, 304);
            this.buttonTestLink.Name = "buttonTestLink";
            this.buttonTestLink.Size = new System.Drawing.Size(62, 30);
            this.buttonTestLink.TabIndex = 5;
            this.buttonTestLink.Text = "&Test Link";
            this.buttonTestLink.UseVisualStyleBackColor = false;
            this.buttonTestLink.Click += new System.EventHandler(this.buttonTestLink_Click);
            // 
            // buttonHide
            // 
            this.buttonHide.BackImage = null;
            this.buttonHide.ButtonType = ((Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes)((Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.ButtonType_3 | Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.ButtonType_32)));
            this.buttonHide.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buttonHide.Image = ((System.Drawing.Image)(resources.GetObject("buttonHide.Image")));
            this.buttonHide.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.buttonHide.Location = new System.Drawing.Point(452, 304);
            this.buttonHide.Name = "buttonHide";
            this.buttonHide.Size = new System.Drawing.Size(62, 30);
            this.buttonHide.TabIndex = 6;
            this.buttonHide.Text = "&Close";
            this.buttonHide.UseVisualStyleBackColor = false;
            this.buttonHide.Click += new System.EventHandler(this.buttonHide_Click);
            // 
            // timer1
            // 
            this.timer1.Enabled = true;
            this.timer1.Interval = 4500;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // ScaleStatus
            // 
            this.ClientSize = new System.Drawing.Size(592, 341);
            this.Controls.Add(this.buttonHide);
            this.Controls.Add(this.buttonTestLink);
            this.Controls.Add(this.scaleStatusControl1);
            this.Font = new System.Drawing.Font("Tahoma", 9F);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ScaleStatus";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "SLP-V Scale Status";
            this.ResumeLayout(false);
            this.Closing += new System.ComponentModel.CancelEventHandler(this.ScaleStatus_Closing);

		}
		#endregion
		public void RefreshScale()
		{
            try
            {
                // Switching the timer off and on again restarts its 4500 ms countdown, so the next
                // tick comes a full interval after this refresh ends. If the refresh throws, the
                // empty catch leaves the timer disabled.
                timer1.Enabled = false;
                // The client is read again on every refresh because ServerHost replaces it or sets
                // it to null when login, the service check or the status check fails.
                scaleStatusControl1.m_SlpClient = ServerHost.m_SlpClient;
                scaleStatusControl1.RefreshScaleStatusList();
                timer1.Enabled = true;
            }
            catch { }
		}

		private void buttonTestLink_Click(object sender, System.EventArgs e)
		{
            // Server Status and Exit stay disabled while the modal progress dialog runs. They are
            // re-enabled after the try block, even when the test throws.
            ServerHost.menuItemServerStatus.Enabled = false;

            ServerHost.menuItemExit.Enabled = false;

            try
            {
                //test link;
                SlpScaleSts scaleSts;
                ArrayList aScale = new ArrayList();
                foreach (int nIndex in scaleStatusControl1.SelectedIndices)
                {
                    // This check stops an index past the end of m_scaleStsList from reaching the
                    // cast.
                    if (nIndex < scaleStatusControl1.m_scaleStsList.Count)
                    {
                        scaleSts = (SlpScaleSts)scaleStatusControl1.m_scaleStsList[nIndex];
                        // Disabled scales in the selection are dropped. If none are left, no
                        // request is sent, but the list and the tray icon are still refreshed.
                        if (scaleSts.m_bIsEnabled)
                        {
                            aScale.Add(scaleSts.m_nId);
                        }
                    }
                }
                //send ping to scale		
                if (aScale.Count > 0)
                {
                    int nRequestId;
                    ArrayList aCmd = new ArrayList();
                    SlpScaleCmd cmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpSendNonDb, 0, 0, 0);
                    aCmd.Add(cmd);
                    // The progress dialog opens only when RequestScaleOp returns 0. It follows
                    // that request through nRequestId, and its error display is turned off.
                    if (ServerHost.m_SlpClient.RequestScaleOp(aScale, aCmd, out nRequestId) == 0)
                    {
                        ScaleCommsProgSimple dlg = new ScaleCommsProgSimple();
                        dlg.m_bShowError = false;
                        dlg.m_nRequestId = nRequestId;
                        dlg.m_SlpClient = ServerHost.m_SlpClient;
                        dlg.ShowDialog();
                    }
                }
                // After the dialog closes, the list is reloaded and the tray icon is recomputed
                // from the new scale states.
                RefreshScale();
                ServerHost.CheckScaleStatus();
            }
            catch { }
            ServerHost.menuItemServerStatus.Enabled = true;

            ServerHost.menuItemExit.Enabled = true;
		}

		private void buttonHide_Click(object sender, System.EventArgs e)
		{
            try
            {
                // Close raises Closing, so the cleanup in ScaleStatus_Closing runs here too.
                this.Close();
            }
            catch { }
		}

		private void timer1_Tick(object sender, EventArgs e)
		{
			RefreshScale();
		}

		private void ScaleStatus_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			timer1.Enabled = false;
			ServerHost.menuItemScaleStatus.Enabled = true;
			if (ServerHost.m_SlpClient != null)
			{
				// A session id of -1 counts as having no session, so Shutdown is called only on a
				// client that is logged in.
				if (ServerHost.m_SlpClient.m_nSessionId !=-1  )
					ServerHost.m_SlpClient.Shutdown();
			}
			
		}
	}
}
