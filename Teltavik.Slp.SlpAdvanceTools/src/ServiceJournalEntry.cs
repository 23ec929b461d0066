/*
 * Shows a fixed dialog where a service person, summary and details are typed for one service
 * journal entry, and hands the result back through the public ssJournalEntry field, which the
 * caller reads after the form closes. OK copies the three boxes and the current time into that
 * entry. Cancel, or answering No when closing with unsaved edits, sets the field to null instead.
 * The m_bChanged flag ties the handlers together: every text edit sets it, OK clears it before
 * closing, and FormClosing reads it to decide whether to ask about saving.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

using Teltavik.Slp;
using Teltavik.Slp.Resource;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.UI.WinControls;

namespace Teltavik.Slp.SlpAdvanceTools
{
    /// <summary>
    /// Service Journal Entry Form
    /// </summary>
    public class ServiceJournalEntry : Teltavik.Slp.UI.WinControls.FormEx
    {
        private Teltavik.Slp.UI.WinControls.LabelTitleEx labelServicePerson;
        private Teltavik.Slp.UI.WinControls.LabelTitleEx labelDate;
        private Teltavik.Slp.UI.WinControls.LabelTitleEx labelSummary;
        private Teltavik.Slp.UI.WinControls.LabelTitleEx labelDetails;
        private Teltavik.Slp.UI.WinControls.LabelTitleEx labelNowTime;
        private System.Windows.Forms.TextBox textBoxServicePerson;
        private System.Windows.Forms.TextBox textBoxSummary;
        private System.Windows.Forms.TextBox textBoxDetails;
        private Teltavik.Slp.UI.WinControls.ButtonEx buttonOK;
        private Teltavik.Slp.UI.WinControls.ButtonEx buttonCancel;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components;
        /// <summary>
        /// service journal entry content. 
        /// </summary>
        public SlpServiceJournalEntry ssJournalEntry = new SlpServiceJournalEntry();
        /// <summary>
        /// Starts false because the constructor puts no text in any box, so opening the form alone
        /// never brings up the save prompt.
        /// </summary>
        private bool m_bChanged;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="sj">Service journal object</param>
        public ServiceJournalEntry(ServiceJournal sj)
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            // Shows the opening time for display only; no handler reads this label back.
            this.labelNowTime.Text = System.DateTime.Now.ToString();
            this.buttonOK.Focus();

            // Using Resource Manager to get strings
            this.labelServicePerson.Text = ResourceManage.GetString("lblServicePerson");
            this.labelDate.Text = ResourceManage.GetString("lblDate");
            this.labelSummary.Text = ResourceManage.GetString("lblSummary");
            this.labelDetails.Text = ResourceManage.GetString("lblDetails");
            // These calls must come after InitializeComponent so the resource strings overwrite
            // the designer's default label and button captions.
            this.buttonOK.Text = ResourceManage.GetString("btnOK");
            this.buttonCancel.Text = ResourceManage.GetString("btnCancel");            
        }		

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // Only managed components are released when disposing is true; the null check covers a
            // form whose designer code created no container.
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ServiceJournalEntry));
            this.labelServicePerson = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
            this.labelDate = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
            this.labelSummary = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
            this.labelDetails = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
            this.labelNowTime = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
            this.textBoxServicePerson = new System.Windows.Forms.TextBox();
            this.textBoxSummary = new System.Windows.Forms.TextBox();
            this.textBoxDetails = new System.Windows.Forms.TextBox();
            this.buttonOK = new Teltavik.Slp.UI.WinControls.ButtonEx();
            this.buttonCancel = new Teltavik.Slp.UI.WinControls.ButtonEx();
            this.SuspendLayout();
            // 
            // labelServicePerson
            // 
            this.labelServicePerson.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.labelServicePerson.Location = new System.Drawing.Point(8, 15);
            this.labelServicePerson.Name = "labelServicePerson";
            this.labelServicePerson.Size = new System.Drawing.Size(142, 30);
            this.labelServicePerson.TabIndex = 0;
            this.labelServicePerson.Text = "Service Person";
            // 
            // labelDate
            // 
            this.labelDate.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.labelDate.Location = new System.Drawing.Point(8, 45);
            this.labelDate.Name = "labelDate";
            this.labelDate.Size = new System.Drawing.Size(142, 21);
            this.labelDate.TabIndex = 1;
            this.labelDate.Text = "Date";
            // 
            // labelSummary
            // 
            this.labelSummary.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.labelSummary.Location = new System.Drawing.Point(8, 74);
            this.labelSummary.Name = "labelSummary";
            this.labelSummary.Size = new System.Drawing.Size(142, 21);
            this.labelSummary.TabIndex = 2;
            this.labelSummary.Text = "Summary";
            // 
            // labelDetails
            // 
            this.labelDetails.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.labelDetails.Location = new System.Drawing.Point(8, 104);
            this.labelDetails.Name = "labelDetails";
            this.labelDetails.Size = new System.Drawing.Size(142, 21);
            this.labelDetails.TabIndex = 3;
            this.labelDetails.Text = "Details";
            // 
            // labelNowTime
            // 
            this.labelNowTime.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.labelNowTime.Location = new System.Drawing.Point(149, 45);
            this.labelNowTime.Name = "labelNowTime";
            this.labelNowTime.Size = new System.Drawing.Size(235, 20);
            this.labelNowTime.TabIndex = 4;
            // 
            // textBoxServicePerson
            // 
            this.textBoxServicePerson.Location = new System.Drawing.Point(149, 15);
            this.textBoxServicePerson.Name = "textBoxServicePerson";
            this.textBoxServicePerson.Size = new System.Drawing.Size(235, 22);
            this.textBoxServicePerson.TabIndex = 5;
            this.textBoxServicePerson.TextChanged += new System.EventHandler(this.textBoxServicePerson_TextChanged);
            this.textBoxServicePerson.KeyDown += new System.Windows.Forms.KeyEventHandler(this.textBoxServicePerson_KeyDown);
            // 
            // textBoxSummary
            // 
            this.textBoxSummary.Location = new System.Drawing.Point(149, 74);
            this.textBoxSummary.Name = "textBoxSummary";
            this.textBoxSummary.Size = new System.Drawing.Size(323, 22);
            this.textBoxSummary.TabIndex = 6;
            this.textBoxSummary.TextChanged += new System.EventHandler(this.textBoxServicePerson_TextChanged);
            this.textBoxSummary.KeyDown += new System.Windows.Forms.KeyEventHandler(this.textBoxSummary_KeyDown);
            // 
            // textBoxDetails
            // 
            this.textBoxDetails.Location = new System.Drawing.Point(8, 125);
            this.textBoxDetails.Multiline = true;
            this.textBoxDetails.Name = "textBoxDetails";
            this.textBoxDetails.Size = new System.Drawing.Size(547, 148);
            this.textBoxDetails.TabIndex = 7;
            this.textBoxDetails.TextChanged += new System.EventHandler(this.textBoxServicePerson_TextChanged);
            // 
            // buttonOK
            // 
            this.buttonOK.BackImage = null;
            this.buttonOK.ButtonType = ((Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes)((((Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.Normal | Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.Focus) 
            | Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.MouseMove) 
            | Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.MouseDown)));
            this.buttonOK.Image = ((System.Drawing.Image)(resources.GetObject("buttonOK.Image")));
            this.buttonOK.Location = new System.Drawing.Point(493, 12);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(62, 30);
            this.buttonOK.TabIndex = 8;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = false;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.BackImage = null;
            this.buttonCancel.ButtonType = ((Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes)(((Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.Normal | Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.MouseMove) 
            | Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.MouseDown)));
            this.buttonCancel.Image = ((System.Drawing.Image)(resources.GetObject("buttonCancel.Image")));
            this.buttonCancel.Location = new System.Drawing.Point(493, 48);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(62, 30);
            this.buttonCancel.TabIndex = 9;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = false;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // ServiceJournalEntry
            // 
            this.ClientSize = new System.Drawing.Size(564, 284);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.textBoxDetails);
            this.Controls.Add(this.textBoxSummary);
            this.Controls.Add(this.textBoxServicePerson);
            this.Controls.Add(this.labelNowTime);
            this.Controls.Add(this.labelDetails);
            this.Controls.Add(this.labelSummary);
            this.Controls.Add(this.labelDate);
            this.Controls.Add(this.labelServicePerson);
            this.Font = new System.Drawing.Font("Tahoma", 9F);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ServiceJournalEntry";
            this.ShowInTaskbar = false;
            this.Text = "Service Journal Entry";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ServiceJournalEntry_FormClosing);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        private void buttonCancel_Click(object sender, System.EventArgs e)
        {
            // Setting the entry to null tells the caller the entry was discarded, and it also
            // stops FormClosing from asking to save it.
            ssJournalEntry = null;
            this.Close();
        }

        private void buttonOK_Click(object sender, System.EventArgs e)
        {
            // The saved time is taken at save, so it can differ from the opening time on screen.
            ssJournalEntry.m_dtDateTime = System.DateTime.Now;
            // Box text is copied as typed, so an empty box saves an empty string.
            ssJournalEntry.m_sServicePerson = textBoxServicePerson.Text;
            ssJournalEntry.m_sSummary = textBoxSummary.Text;
            ssJournalEntry.m_sDetails = textBoxDetails.Text;
            // Cleared before Close so FormClosing does not ask again about edits just saved.
            m_bChanged = false;
            this.Close();
        }

        private void textBoxServicePerson_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            // Enter saves at once from the single-line boxes; the multiline details box has no
            // KeyDown handler, so Enter there adds a new line.
            if(e.KeyCode == System.Windows.Forms.Keys.Return)
            {
                // Calls the OK handler directly, so Enter saves and closes exactly as a click
                // does; that handler uses neither the sender nor the key arguments.
                buttonOK_Click(this, e);
            }
        }

        private void textBoxSummary_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            // Same Enter-to-save rule as the service person box.
            if(e.KeyCode == System.Windows.Forms.Keys.Return)
            {
                buttonOK_Click(this, e);
            }        
        }

        /// <summary>
        /// Shared by all three text boxes; any edit marks the form as changed until OK saves it.
        /// </summary>
        private void textBoxServicePerson_TextChanged(object sender, System.EventArgs e)
        {
            m_bChanged = true;        
        }

        private void ServiceJournalEntry_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
        {
            // Asks only when a box was edited and Cancel was not pressed. Either answer lets the
            // form close; Yes copies the boxes into the entry and No discards the entry.
            if(m_bChanged && ssJournalEntry != null)
            {
                // The prompt text is a resource string, and its caption is the application's name.
                if(MessageBox.Show(ResourceManage.GetString("MsgSaveChanges"), 
                              SlpApp.theApp.sSoftName, MessageBoxButtons.YesNo) == 
                             DialogResult.Yes)
                {
                    // Stamped at close, not with the time shown in labelNowTime when the form opened.
                    ssJournalEntry.m_dtDateTime = System.DateTime.Now;
                    ssJournalEntry.m_sServicePerson = textBoxServicePerson.Text;
                    ssJournalEntry.m_sSummary = textBoxSummary.Text;
                    ssJournalEntry.m_sDetails = textBoxDetails.Text;
                }
                else
                {
                    // Null here matches Cancel, so the caller treats the typed text as discarded.
                    ssJournalEntry = null;
                }
            }        
        }


    }
}
