using Teltavik.Slp.UI;
using Teltavik.Slp.UI.WinControls;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace SlpMain
{
    /// <summary>
    /// SLP-5のメインフォーム。
    /// </summary>
    public partial class MainForm : FormEx, IParentForm
    {
        #region -Designer-
        /// <summary>
        /// 画面部品の初期化。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(MainForm));
            this.splitContainerMenu = new SplitContainer();
            this.treeViewMenu = new TreeViewEx();
            this.pictureBox1 = new PictureBox();
            this.buttonClose = new ButtonEx();
            this.labelAlarm = new LabelTitleEx();
            this.timerAlarm = new Timer(this.components);
            this.splitter1 = new Splitter();
            this.imageListMenu = new ImageList(this.components);
            this.timerCheckScaleStatus = new Timer(this.components);
            this.splitContainerMenu.Panel1.SuspendLayout();
            this.splitContainerMenu.Panel2.SuspendLayout();
            this.splitContainerMenu.SuspendLayout();
            ((ISupportInitialize)this.pictureBox1).BeginInit();
            this.SuspendLayout();

            // splitContainerMenu
            this.splitContainerMenu.Dock = DockStyle.Left;
            this.splitContainerMenu.FixedPanel = FixedPanel.Panel2;
            this.splitContainerMenu.Font = new Font("Microsoft Sans Serif", 9F);
            this.splitContainerMenu.IsSplitterFixed = true;
            this.splitContainerMenu.Location = new Point(0, 0);
            this.splitContainerMenu.Name = "splitContainerMenu";
            this.splitContainerMenu.Orientation = Orientation.Horizontal;
            this.splitContainerMenu.Panel1.Controls.Add(this.treeViewMenu);
            this.splitContainerMenu.Panel1.Font = new Font("Microsoft Sans Serif", 9F);
            this.splitContainerMenu.Panel2.Controls.Add(this.pictureBox1);
            this.splitContainerMenu.Panel2.Controls.Add(this.buttonClose);
            this.splitContainerMenu.Panel2.Controls.Add(this.labelAlarm);
            this.splitContainerMenu.Panel2.Font = new Font("Microsoft Sans Serif", 9F);
            this.splitContainerMenu.Size = new Size(250, 700);
            this.splitContainerMenu.SplitterDistance = 581;
            this.splitContainerMenu.SplitterWidth = 1;
            this.splitContainerMenu.TabIndex = 0;

            // treeViewMenu
            this.treeViewMenu.BackColor = Color.WhiteSmoke;
            this.treeViewMenu.BorderStyle = BorderStyle.None;
            this.treeViewMenu.CausesValidation = false;
            this.treeViewMenu.Dock = DockStyle.Fill;
            this.treeViewMenu.Font = new Font("Microsoft Sans Serif", 9F);
            this.treeViewMenu.FullRowSelect = true;
            this.treeViewMenu.Location = new Point(0, 0);
            this.treeViewMenu.Name = "treeViewMenu";
            this.treeViewMenu.Size = new Size(250, 581);
            this.treeViewMenu.TabIndex = 1;
            this.treeViewMenu.AfterSelect += new TreeViewEventHandler(this.treeViewMenu_AfterSelect);
            this.treeViewMenu.GotFocus += new System.EventHandler(this.treeViewMenu_GotFocus);
            this.treeViewMenu.BeforeSelect += new TreeViewCancelEventHandler(this.treeViewMenu_BeforeSelect);

            // pictureBox1
            this.pictureBox1.Font = new Font("Microsoft Sans Serif", 9F);
            this.pictureBox1.Location = new Point(0, 3);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new Size(250, 100);
            this.pictureBox1.SizeMode = PictureBoxSizeMode.CenterImage;
            this.pictureBox1.TabIndex = 57;
            this.pictureBox1.TabStop = false;

            // buttonClose
            this.buttonClose.Anchor = AnchorStyles.Left;
            this.buttonClose.BackColor = Color.White;
            this.buttonClose.BackImage = null;
            this.buttonClose.ButtonType = ButtonEx.ButtonTypes.Exit;
            this.buttonClose.FlatStyle = FlatStyle.Flat;
            this.buttonClose.Image = (Image)resources.GetObject("buttonClose.Image");
            this.buttonClose.Location = new Point(181, 95);
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.Size = new Size(62, 30);
            this.buttonClose.TabIndex = 55;
            this.buttonClose.Text = "&Exit";
            this.buttonClose.UseVisualStyleBackColor = false;
            this.buttonClose.Click += new System.EventHandler(this.buttonClose_Click);

            // labelAlarm
            this.labelAlarm.Font = new Font("Tahoma", 9F, FontStyle.Bold);
            this.labelAlarm.Image = (Image)resources.GetObject("labelAlarm.Image");
            this.labelAlarm.ImeMode = ImeMode.NoControl;
            this.labelAlarm.Location = new Point(12, 159);
            this.labelAlarm.Name = "labelAlarm";
            this.labelAlarm.Size = new Size(32, 30);
            this.labelAlarm.TabIndex = 51;
            this.labelAlarm.Click += new System.EventHandler(this.labelAlarm_Click);

            // timerAlarm
            this.timerAlarm.Interval = 1000;
            this.timerAlarm.Tick += new System.EventHandler(this.timerAlarm_Tick);

            // splitter1
            this.splitter1.Enabled = false;
            this.splitter1.Font = new Font("Microsoft Sans Serif", 9F);
            this.splitter1.Location = new Point(250, 0);
            this.splitter1.Name = "splitter1";
            this.splitter1.Size = new Size(6, 700);
            this.splitter1.TabIndex = 2;
            this.splitter1.TabStop = false;

            // imageListMenu
            this.imageListMenu.ImageStream = (ImageListStreamer)resources.GetObject("imageListMenu.ImageStream");
            this.imageListMenu.TransparentColor = Color.Transparent;
            for (int i = 0; i <= 108; i++)
            {
                this.imageListMenu.Images.SetKeyName(i, "");
            }
            this.imageListMenu.Images.SetKeyName(109, "Currency.png");
            this.imageListMenu.Images.SetKeyName(110, "StampPrice.png");
            this.imageListMenu.Images.SetKeyName(111, "Tax.png");
            this.imageListMenu.Images.SetKeyName(112, "ReceiptSettings.png");
            this.imageListMenu.Images.SetKeyName(113, "Traceability Total.png");
            this.imageListMenu.Images.SetKeyName(114, "Discounted PLU Totals.png");
            this.imageListMenu.Images.SetKeyName(115, "DepositReturnedTotal.png");
            this.imageListMenu.Images.SetKeyName(116, "ReturnedPLUTotal.png");
            this.imageListMenu.Images.SetKeyName(117, "Paid In_Out01.png");
            this.imageListMenu.Images.SetKeyName(118, "VATTotal.png");
            this.imageListMenu.Images.SetKeyName(119, "Drawer Total.png");
            this.imageListMenu.Images.SetKeyName(120, "Operator Void Total.png");
            this.imageListMenu.Images.SetKeyName(121, "PLU Void Total.png");
            this.imageListMenu.Images.SetKeyName(122, "StampPriceTotal.png");
            this.imageListMenu.Images.SetKeyName(123, "SR & UNI-7 Preset Image.png");
            this.imageListMenu.Images.SetKeyName(124, "Receive Transaction Data.png");
            this.imageListMenu.Images.SetKeyName(125, "VirtualReceipt.png");
            this.imageListMenu.Images.SetKeyName(126, "icon9010.png");
            this.imageListMenu.Images.SetKeyName(127, "icon9020.png");
            this.imageListMenu.Images.SetKeyName(128, "icon9030.png");
            this.imageListMenu.Images.SetKeyName(129, "icon9040.png");
            this.imageListMenu.Images.SetKeyName(130, "114.png");
            this.imageListMenu.Images.SetKeyName(131, "_icon7040.png");
            this.imageListMenu.Images.SetKeyName(132, "icon0002.png");
            this.imageListMenu.Images.SetKeyName(133, "icon3040.png");
            this.imageListMenu.Images.SetKeyName(134, "BatchDaily.png");
            this.imageListMenu.Images.SetKeyName(135, "BatchTotal.png");
            this.imageListMenu.Images.SetKeyName(136, "BatchWeekly.png");
            this.imageListMenu.Images.SetKeyName(137, "Open.png");
            this.imageListMenu.Images.SetKeyName(138, "icon7660.png");
            this.imageListMenu.Images.SetKeyName(139, "icon7661.png");
            this.imageListMenu.Images.SetKeyName(140, "icon8840.png");
            this.imageListMenu.Images.SetKeyName(141, "NET4 Image.png");
            this.imageListMenu.Images.SetKeyName(142, "NET4 Preset.png");
            this.imageListMenu.Images.SetKeyName(143, "Setup Utility");
            this.imageListMenu.Images.SetKeyName(144, "PricerEANCodeList.png");
            this.imageListMenu.Images.SetKeyName(145, "UpdateAllPLUStoPricer-Server.png");
            this.imageListMenu.Images.SetKeyName(146, "AllergenSetting.png");
            this.imageListMenu.Images.SetKeyName(147, "Customer master.png");

            // timerCheckScaleStatus
            this.timerCheckScaleStatus.Interval = 10000;
            this.timerCheckScaleStatus.Tick += new System.EventHandler(this.timerCheckScaleStatus_Tick);

            // MainForm
            this.AutoScaleMode = AutoScaleMode.None;
            this.ClientSize = new Size(1016, 700);
            this.Controls.Add(this.splitter1);
            this.Controls.Add(this.splitContainerMenu);
            this.DoubleBuffered = true;
            this.Font = new Font("Tahoma", 9F);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.Icon = (Icon)resources.GetObject("$this.Icon");
            this.IsMdiContainer = true;
            this.MaximizeBox = false;
            this.Name = "MainForm";
            this.SizeGripStyle = SizeGripStyle.Hide;
            this.Text = "SLP-5";
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.splitContainerMenu.Panel1.ResumeLayout(false);
            this.splitContainerMenu.Panel2.ResumeLayout(false);
            this.splitContainerMenu.ResumeLayout(false);
            ((ISupportInitialize)this.pictureBox1).EndInit();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
