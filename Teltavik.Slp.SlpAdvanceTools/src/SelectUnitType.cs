/*
 * A modal dialog lists the non-barcode unit types of a label configuration in two columns and
 * returns the one the user picks. Load builds the columns, then fills one row per unit type from
 * m_aLabelConfig.m_aUnitTypes, storing each row's item type in its ImageIndex. Clicking a row,
 * pressing OK or double-clicking casts that index back to an item type. OK and double-click then
 * search the same list for a unit type with that item type, store it in unitType and set
 * DialogResult to OK. Cancel sets DialogResult to Cancel and closes.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

using Teltavik.Slp.UI;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Resource;
using Teltavik.Slp.UI.WinControls;

namespace Teltavik.Slp.SlpAdvanceTools
{
    /// <summary>
    /// SelectUnitType の概要の説明です。
    /// </summary>
    public class SelectUnitType : FormEx
    {
        private ButtonEx buttonCancel;
        private ButtonEx buttonOK;

        /// <summary>
        /// Must be set before the dialog is shown, because Load walks its m_aUnitTypes.
        /// </summary>
        public SlpSetupLabel m_aLabelConfig;
        public SlpPrintID printID;
        /// <summary>
        /// The dialog's result, which the caller reads after an OK return; the dialog only ever
        /// assigns it inside doUnitType.
        /// </summary>
        public SlpUnitType unitType;
        private ArrayList aPrintIDs = new ArrayList();
        /// <summary>
        /// Holds the picked item type, not the unit type; clicking a row sets it. Until a row is
        /// clicked it holds SlpItemType's zero value.
        /// </summary>
        private SlpItemType itemType;
        private ListViewEx listView1;
    /// <summary>
    /// 必要なデザイナ変数です。
    /// </summary>
    private System.ComponentModel.Container components = null;
        //
        // Constructor
        //
        public SelectUnitType()
        {
            //
            // Windows フォーム デザイナ サポートに必要です。
            //
            InitializeComponent();
            // Runs after InitializeComponent so that the designer-created controls already exist
            // when they are passed to ResourceManage.
            ResourceManage.ChangeControlText(this.Controls);
        }

        /// <summary>
        /// 使用されているすべてのリソースをクリーンアップします。
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows フォーム デザイナで生成されたコード
        /// <summary>
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectUnitType));
            this.buttonCancel = new Teltavik.Slp.UI.WinControls.ButtonEx();
            this.buttonOK = new Teltavik.Slp.UI.WinControls.ButtonEx();
            this.listView1 = new Teltavik.Slp.UI.WinControls.ListViewEx();
            this.SuspendLayout();
            // 
            // buttonCancel
            // 
            this.buttonCancel.BackImage = null;
            this.buttonCancel.ButtonType = Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.Cancel;
            this.buttonCancel.Image = ((System.Drawing.Image)(resources.GetObject("buttonCancel.Image")));
            this.buttonCancel.Location = new System.Drawing.Point(260, 43);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(62, 30);
            this.buttonCancel.TabIndex = 12;
            this.buttonCancel.Text = "&Cancel";
            this.buttonCancel.UseVisualStyleBackColor = false;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // buttonOK
            // 
            this.buttonOK.BackImage = null;
            this.buttonOK.ButtonType = Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.Ok;
            this.buttonOK.Image = ((System.Drawing.Image)(resources.GetObject("buttonOK.Image")));
            this.buttonOK.Location = new System.Drawing.Point(260, 7);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(62, 30);
            this.buttonOK.TabIndex = 11;
            this.buttonOK.Text = "&OK";
            this.buttonOK.UseVisualStyleBackColor = false;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // listView1
            // 
            this.listView1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.listView1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.listView1.FullRowSelect = true;
            this.listView1.Location = new System.Drawing.Point(6, 7);
            this.listView1.Name = "listView1";
            this.listView1.Size = new System.Drawing.Size(240, 295);
            this.listView1.TabIndex = 13;
            this.listView1.UseCompatibleStateImageBehavior = false;
            this.listView1.View = System.Windows.Forms.View.Details;
            this.listView1.DoubleClick += new System.EventHandler(this.listView1_DoubleClick);
            this.listView1.Click += new System.EventHandler(this.listView1_Click);
            // 
            // SelectUnitType
            // 
            this.ClientSize = new System.Drawing.Size(334, 326);
            this.Controls.Add(this.listView1);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Font = new System.Drawing.Font("Tahoma", 9F);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "SelectUnitType";
            this.ShowInTaskbar = false;
            this.Text = "Select Unit Type";
            this.Load += new System.EventHandler(this.SelectUnitType_Load);
            this.ResumeLayout(false);

        }
        #endregion
        private void SelectUnitType_Load(object sender, System.EventArgs e)
        {
            // Columns are cleared and re-added first, so the two strings of each row land under a
            // group column and a name column.
            initList();

            this.MaximizeBox = false;
            this.MinimizeBox = false;
            // These window settings are applied at load time, on top of whatever the designer code
            // set.
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.StartPosition = FormStartPosition.CenterParent;

            this.Text = ResourceManage.GetString("SelectUnitType");
            RefreshUnitTypeListBox();
        }
        private void initList()
        {
            listView1.Columns.Clear();
            listView1.Columns.Add(ResourceManage.GetString("TitleGroup"), 110);
            listView1.Columns.Add(ResourceManage.GetString("TitleName"), 110);
        }
        private void RefreshUnitTypeListBox()
        {
            ListViewItem item;
            // One array is reused for every row; the ListViewItem(string[]) constructor builds its
            // own subitems from the strings, so overwriting the array on the next pass leaves
            // earlier rows unchanged.
            string[] sItem = new string[2];

            listView1.Items.Clear();

            // Barcode types are never listed, so they cannot be picked here.
            foreach (SlpUnitType ut in m_aLabelConfig.m_aUnitTypes)
            {
                // For example, a list of three unit types whose second is a barcode yields two
                // rows.
                if (ut.m_nItemType == SlpItemType.Barcode)
                    continue;

                sItem[0] = ut.m_sName;
                sItem[1] = ut.m_sChildName;
                item = new ListViewItem(sItem);
                listView1.Items.Add(item);
                // ImageIndex carries the item type as an int, and the click handlers cast it back.
                // The icon index and the item type must stay in step.
                listView1.Items[listView1.Items.Count - 1].ImageIndex = (Int32)ut.m_nItemType;
            }
        }
        private void buttonOK_Click(object sender, EventArgs e)
        {
            // With nothing selected, OK does nothing and the dialog stays open.
            if (listView1.SelectedItems.Count == 0)
                return;
            itemType = (SlpItemType)listView1.SelectedItems[0].ImageIndex;
            doUnitType();
        }
        private void buttonCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }
        private void listView1_Click(object sender, System.EventArgs e)
        {
            itemType = (SlpItemType)listView1.SelectedItems[0].ImageIndex;
        }
        /// <summary>
        /// Takes the first unit type whose item type matches, so two entries sharing an item type
        /// resolve to the earlier one. If none match, unitType keeps its previous value. Setting
        /// DialogResult closes the modal dialog.
        /// </summary>
        private void doUnitType()
        {
            foreach (SlpUnitType st in m_aLabelConfig.m_aUnitTypes)
            {
                if (st.m_nItemType == itemType)
                {
                    unitType = st;
                    break;
                }
            }
            DialogResult = DialogResult.OK;
        }
        private void listView1_DoubleClick(object sender, System.EventArgs e)
        {
            // Double-clicking a row picks it and confirms it in one step, by the same route as OK.
            itemType = (SlpItemType)listView1.SelectedItems[0].ImageIndex;
            doUnitType();
        }
    }
}
