/*
 * Shows a checklist of sub-applications and returns the fixed names of the checked ones in
 * m_UpdateAppList. The constructor adds one item per SubApplicationId value, taking each item's
 * text from the resource string "SubApplicationId" plus the number. The list position of an item
 * therefore equals its enum value. The OK handler depends on that match: it turns each checked
 * index back into the enum through GetAppName. Select All and Clear All set every item's check
 * state. OK closes the form with DialogResult.OK only when at least one item is checked.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Teltavik.Slp.UI;
using Teltavik.Slp.Resource;
using Teltavik.Slp.UI.WinControls;

namespace Teltavik.Slp.SlpAdvanceTools
{
    /// <summary>
    /// SelectUpdateAppform surface.
    /// </summary>
    public class SelectUpdateApp : FormEx
    {
        private System.ComponentModel.IContainer components = null;
        private ButtonEx buttonCancel;
        private ButtonEx buttonClearAll;
        private LabelTitleEx labelTitleEx1;
        private CheckedListBoxEx listBoxApps;
        private ButtonEx buttonSelectAll;
        private ButtonEx buttonOK;

        /// <summary>
        /// Rebuilt from scratch on each OK click and read by the caller after the dialog returns
        /// OK.
        /// </summary>
        public List<string> m_UpdateAppList = new List<string>();

        /// <summary>
        ///List sub app SubApplicationId
        /// </summary>
        public enum SubApplicationId
        {
            /// <summary>
            /// The values run without gaps from 0 to 6, so WRAP is 2 and TAG is 6. List indices map
            /// to these values only because of this.
            /// </summary>
            FPGA = 0,
            ECPRINTER = 1,
            WRAP,
            CAMERA,
            POPPRINTER,
            UNDERPRINTER,
            TAG
        }

        public SelectUpdateApp()
        {
            //
            // Windows Required for form designer support.
            //
            InitializeComponent();
            ResourceManage.ChangeControlText(this.Controls);

            // Enum.GetValues returns the values in ascending order, so item 3 is CAMERA with
            // resource key "SubApplicationId3". Inserting a value with a gap or out of order would
            // break the match between index and enum value.
            foreach (int activeTypeId in Enum.GetValues(typeof(SubApplicationId)))
            {
                // Add list Sub Application
                listBoxApps.Items.Add(ResourceManage.GetString("SubApplicationId" + activeTypeId), false);
            }            

        }

        /// <summary>
        ///Select all click
        /// </summary>

        private void buttonSelectAll_Click(object sender, EventArgs e)
        {
            for(int i=0; i< listBoxApps.Items.Count; i++)
            {
                listBoxApps.SetItemChecked(i,true);
            }
        }

        /// <summary>
        ///Clear all click
        /// </summary>
        private void buttonClearAll_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < listBoxApps.Items.Count; i++)
            {
                listBoxApps.SetItemChecked(i, false);
            }
        }

        /// <summary>
        ///OK click set list update app.
        /// </summary>
        private void buttonOK_Click(object sender, EventArgs e)
        {
            try
            {
                // Clearing first means a second OK click does not keep names from an earlier
                // attempt. It also leaves the list empty if nothing is checked.
                m_UpdateAppList.Clear();
                // With nothing checked the form stays open and shows no message; the OK click has
                // no visible effect.
                if (listBoxApps.CheckedIndices.Count > 0)
                {                                      
                    // CheckedIndices gives ascending indices, so the names follow the enum order,
                    // not the order in which the user clicked items.
                    foreach(int appId in listBoxApps.CheckedIndices)
                    {                        
                        m_UpdateAppList.Add(GetAppName(appId)); 
                    }                                       
                    DialogResult = DialogResult.OK;
                    Close();
                }
            }
            catch (Exception err)
            {
                // Any exception is reported in a message box and the dialog stays open with
                // DialogResult unset.
                System.Windows.Forms.MessageBox.Show(err.Message);
            }
        }

        /// <summary>
        ///Cancel_Click
        /// </summary>
        private void buttonCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        ///Get app name from id.
        /// </summary>
        private string GetAppName(int id)
        {
            // An id with no matching case, for example 7, falls through the switch and returns
            // this empty string.
            string appName = string.Empty;
            // The cast does not check its range; out-of-range ids reach no case and give the empty
            // default.
            switch ((SelectUpdateApp.SubApplicationId)id)
            {
                case SelectUpdateApp.SubApplicationId.FPGA:
                    {
                        appName = "FPGA APP."; break;
                    }
                case SelectUpdateApp.SubApplicationId.ECPRINTER:
                    {
                        appName = "EC/PRINTER APP."; break;
                    }

                case SelectUpdateApp.SubApplicationId.WRAP:
                    {
                        appName = "WRAP APP."; break;
                    }

                case SelectUpdateApp.SubApplicationId.CAMERA:
                    {
                        appName = "CAMERA APP."; break;
                    }

                case SelectUpdateApp.SubApplicationId.POPPRINTER:
                    {
                        // The two pieces join to "POP PRINTER APP.", the same suffix pattern as
                        // the other names.
                        appName = "POP PRINTER " +
                            "APP."; break;
                    }
                case SelectUpdateApp.SubApplicationId.UNDERPRINTER:
                    {
                        appName = "UNDER PRINTER " +
                            "APP."; break;
                    }
                case SelectUpdateApp.SubApplicationId.TAG:
                    {
                        appName = "TAG APP."; break;
                    }
            }
            return appName;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectUpdateApp));
            this.buttonCancel = new Teltavik.Slp.UI.WinControls.ButtonEx();
            this.buttonClearAll = new Teltavik.Slp.UI.WinControls.ButtonEx();
            this.labelTitleEx1 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
            this.listBoxApps = new Teltavik.Slp.UI.WinControls.CheckedListBoxEx();
            this.buttonSelectAll = new Teltavik.Slp.UI.WinControls.ButtonEx();
            this.buttonOK = new Teltavik.Slp.UI.WinControls.ButtonEx();
            this.SuspendLayout();
            // 
            // buttonCancel
            // 
            this.buttonCancel.BackImage = null;
            this.buttonCancel.ButtonType = Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.Cancel;
            this.buttonCancel.Image = ((System.Drawing.Image)(resources.GetObject("buttonCancel.Image")));
            this.buttonCancel.Location = new System.Drawing.Point(175, 328);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(62, 30);
            this.buttonCancel.TabIndex = 5;
            this.buttonCancel.Text = "&Cancel";
            this.buttonCancel.UseVisualStyleBackColor = false;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // buttonClearAll
            // 
            this.buttonClearAll.BackImage = null;
            this.buttonClearAll.ButtonType = Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.ClearAll;
            this.buttonClearAll.Image = ((System.Drawing.Image)(resources.GetObject("buttonClearAll.Image")));
            this.buttonClearAll.ImageSize = new System.Drawing.Size(62, 30);
            this.buttonClearAll.Location = new System.Drawing.Point(260, 76);
            this.buttonClearAll.Name = "buttonClearAll";
            this.buttonClearAll.Size = new System.Drawing.Size(62, 30);
            this.buttonClearAll.TabIndex = 3;
            this.buttonClearAll.Text = "Clear All";
            this.buttonClearAll.UseVisualStyleBackColor = false;
            this.buttonClearAll.Click += new System.EventHandler(this.buttonClearAll_Click);
            // 
            // labelTitleEx1
            // 
            this.labelTitleEx1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.labelTitleEx1.Location = new System.Drawing.Point(9, 9);
            this.labelTitleEx1.Name = "labelTitleEx1";
            this.labelTitleEx1.Size = new System.Drawing.Size(319, 28);
            this.labelTitleEx1.TabIndex = 0;
            this.labelTitleEx1.Text = "Select the application to update.";
            // 
            // listBoxApps
            // 
            this.listBoxApps.CheckOnClick = true;
            this.listBoxApps.Font = new System.Drawing.Font("Tahoma", 9F);
            this.listBoxApps.FormattingEnabled = true;
            this.listBoxApps.Location = new System.Drawing.Point(12, 40);
            this.listBoxApps.Name = "listBoxApps";
            this.listBoxApps.Size = new System.Drawing.Size(242, 276);
            this.listBoxApps.TabIndex = 1;
            // 
            // buttonSelectAll
            // 
            this.buttonSelectAll.BackImage = null;
            this.buttonSelectAll.ButtonType = Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.SelectAll;
            this.buttonSelectAll.Image = ((System.Drawing.Image)(resources.GetObject("buttonSelectAll.Image")));
            this.buttonSelectAll.ImageSize = new System.Drawing.Size(62, 30);
            this.buttonSelectAll.Location = new System.Drawing.Point(260, 40);
            this.buttonSelectAll.Name = "buttonSelectAll";
            this.buttonSelectAll.Size = new System.Drawing.Size(62, 30);
            this.buttonSelectAll.TabIndex = 2;
            this.buttonSelectAll.Text = "Select All";
            this.buttonSelectAll.UseVisualStyleBackColor = false;
            this.buttonSelectAll.Click += new System.EventHandler(this.buttonSelectAll_Click);
            // 
            // buttonOK
            // 
            this.buttonOK.BackImage = null;
            this.buttonOK.ButtonType = Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.Ok;
            this.buttonOK.Image = ((System.Drawing.Image)(resources.GetObject("buttonOK.Image")));
            this.buttonOK.ImageSize = new System.Drawing.Size(62, 30);
            this.buttonOK.Location = new System.Drawing.Point(97, 328);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(62, 30);
            this.buttonOK.TabIndex = 4;
            this.buttonOK.Text = "&OK";
            this.buttonOK.UseVisualStyleBackColor = false;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // SelectUpdateApp
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(334, 370);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonSelectAll);
            this.Controls.Add(this.listBoxApps);
            this.Controls.Add(this.labelTitleEx1);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonClearAll);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "SelectUpdateApp";
            this.ShowInTaskbar = false;
            this.Text = "Select Update App.";
            this.ResumeLayout(false);

        }
    }
}
