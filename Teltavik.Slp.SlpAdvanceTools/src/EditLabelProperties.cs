/*
 * A modal dialog that edits the header and background image settings of one label format. The
 * caller must set m_LabelFormat, m_LabelSetup and m_SlpClient before showing it, because the Load
 * handler reads them. Load copies the format's values into the controls, and the OK click writes
 * them back into the same m_LabelFormat object. A background image number picked through
 * SelectBkgBmp is held in nBkgImage and is written back only if it was changed and the show box is
 * checked.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using Teltavik.Slp.AppLogic;
using Teltavik.Slp.Resource;
using Teltavik.Slp.Setup;
using Teltavik.Slp.Utils;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.UI.WinControls;

namespace Teltavik.Slp.SlpAdvanceTools
{
    public class EditLabelProperties : FormEx
    {
        public SlpClient m_SlpClient;
        public SlpLabelFormat m_LabelFormat;
        /// <summary>
        /// Set only when SelectImage returns OK, so that OK overwrites the format's image number
        /// only after a new pick.
        /// </summary>
        bool bModified = false;
        /// <summary>
        /// Image number being edited, where -1 means none is assigned; Load copies it from the
        /// format.
        /// </summary>
        int nBkgImage = -1;
        public SlpSetupLabel m_LabelSetup;
        private LabelTitleEx label1;
        private System.Windows.Forms.TextBox textName;
        private LabelTitleEx label2;
        private LabelTitleEx label4;
        private LabelTitleEx label6;
        private LabelTitleEx label12;
        private LabelTitleEx label13;
        private LabelTitleEx label5;
        public SlpClientTools.NumTextBox numLabelNo;
        private SlpClientTools.NumTextBox numLabelHeight;
        private SlpClientTools.NumTextBox numLabelWidth;
        private ButtonEx buttonOK;
        private ButtonEx buttonCancel;
        private GroupBoxEx groupBgImage;
        private SlpClientTools.NumTextBox numBmpHeight;
        private SlpClientTools.NumTextBox numOffsetWidth;
        private LabelTitleEx label14;
        private SlpClientTools.NumTextBox numOffsetHeight;
        private SlpClientTools.NumTextBox numBmpWidth;
        private LabelTitleEx label15;
        private LabelTitleEx label16;
        private LabelTitleEx label17;
        private LabelTitleEx label18;
        private LabelTitleEx label19;
        private CheckBoxEx checkShowBmp;
        private ButtonEx buttonAddBkgImage;
        private GroupBoxEx groupOrientation;
        private RadioButtonEx radioOrientReverse;
        private RadioButtonEx radioOrientNormal;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        public EditLabelProperties()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            // Runs after InitializeComponent because it needs the controls to already exist in
            // this.Controls.
            ResourceManage.ChangeControlText( this.Controls);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if (components != null) 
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditLabelProperties));
            this.label1 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
            this.textName = new System.Windows.Forms.TextBox();
            this.label2 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
            this.label4 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
            this.numLabelHeight = new Teltavik.Slp.SlpClientTools.NumTextBox();
            this.numLabelWidth = new Teltavik.Slp.SlpClientTools.NumTextBox();
            this.label6 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
            this.numLabelNo = new Teltavik.Slp.SlpClientTools.NumTextBox();
            this.label12 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
            this.label13 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
            this.label5 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
            this.buttonOK = new Teltavik.Slp.UI.WinControls.ButtonEx();
            this.buttonCancel = new Teltavik.Slp.UI.WinControls.ButtonEx();
            this.groupBgImage = new Teltavik.Slp.UI.WinControls.GroupBoxEx();
            this.numBmpHeight = new Teltavik.Slp.SlpClientTools.NumTextBox();
            this.numOffsetWidth = new Teltavik.Slp.SlpClientTools.NumTextBox();
            this.label14 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
            this.numOffsetHeight = new Teltavik.Slp.SlpClientTools.NumTextBox();
            this.numBmpWidth = new Teltavik.Slp.SlpClientTools.NumTextBox();
            this.label15 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
            this.label16 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
            this.label17 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
            this.label18 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
            this.label19 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
            this.checkShowBmp = new Teltavik.Slp.UI.WinControls.CheckBoxEx();
            this.buttonAddBkgImage = new Teltavik.Slp.UI.WinControls.ButtonEx();
            this.groupOrientation = new Teltavik.Slp.UI.WinControls.GroupBoxEx();
            this.radioOrientNormal = new Teltavik.Slp.UI.WinControls.RadioButtonEx();
            this.radioOrientReverse = new Teltavik.Slp.UI.WinControls.RadioButtonEx();
            this.groupBgImage.SuspendLayout();
            this.groupOrientation.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.label1.Location = new System.Drawing.Point(24, 8);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(90, 18);
            this.label1.TabIndex = 0;
            this.label1.Text = "Name";
            // 
            // textName
            // 
            this.textName.Location = new System.Drawing.Point(114, 8);
            this.textName.MaxLength = 30;
            this.textName.Name = "textName";
            this.textName.Size = new System.Drawing.Size(200, 22);
            this.textName.TabIndex = 1;
            this.textName.TextChanged += new System.EventHandler(this.textName_TextChanged);
            // 
            // label2
            // 
            this.label2.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.label2.Location = new System.Drawing.Point(24, 118);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(377, 27);
            this.label2.TabIndex = 10;
            this.label2.Text = "* Height does not include label gap";
            // 
            // label4
            // 
            this.label4.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.label4.Location = new System.Drawing.Point(24, 88);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(90, 30);
            this.label4.TabIndex = 6;
            this.label4.Text = "Label Size";
            // 
            // numLabelHeight
            // 
            this.numLabelHeight.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.numLabelHeight.Location = new System.Drawing.Point(114, 88);
            this.numLabelHeight.Name = "numLabelHeight";
            this.numLabelHeight.NumValue = 0;
            this.numLabelHeight.Size = new System.Drawing.Size(71, 21);
            this.numLabelHeight.TabIndex = 7;
            this.numLabelHeight.Text = "0";
            // 
            // numLabelWidth
            // 
            this.numLabelWidth.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.numLabelWidth.Location = new System.Drawing.Point(226, 88);
            this.numLabelWidth.Name = "numLabelWidth";
            this.numLabelWidth.NumValue = 0;
            this.numLabelWidth.Size = new System.Drawing.Size(70, 21);
            this.numLabelWidth.TabIndex = 9;
            this.numLabelWidth.Text = "0";
            // 
            // label6
            // 
            this.label6.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.label6.Location = new System.Drawing.Point(24, 37);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(90, 19);
            this.label6.TabIndex = 2;
            this.label6.Text = "Label No.";
            // 
            // numLabelNo
            // 
            this.numLabelNo.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.numLabelNo.Location = new System.Drawing.Point(114, 37);
            this.numLabelNo.Name = "numLabelNo";
            this.numLabelNo.NumValue = 0;
            this.numLabelNo.Size = new System.Drawing.Size(71, 21);
            this.numLabelNo.TabIndex = 3;
            this.numLabelNo.Text = "0";
            // 
            // label12
            // 
            this.label12.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.label12.Location = new System.Drawing.Point(116, 66);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(71, 20);
            this.label12.TabIndex = 4;
            this.label12.Text = "Height*";
            // 
            // label13
            // 
            this.label13.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.label13.Location = new System.Drawing.Point(226, 66);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(70, 20);
            this.label13.TabIndex = 5;
            this.label13.Text = "Width";
            // 
            // label5
            // 
            this.label5.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.label5.Location = new System.Drawing.Point(201, 88);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(18, 19);
            this.label5.TabIndex = 8;
            this.label5.Text = "x";
            // 
            // buttonOK
            // 
            this.buttonOK.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.buttonOK.BackImage = null;
            this.buttonOK.ButtonType = ((Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes)((((Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.Ok | Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.TextFilter) 
            | Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.UseImage) 
            | Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.AffectSpelling)));
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.buttonOK.Image = ((System.Drawing.Image)(resources.GetObject("buttonOK.Image")));
            this.buttonOK.Location = new System.Drawing.Point(132, 431);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(62, 30);
            this.buttonOK.TabIndex = 15;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = false;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.buttonCancel.BackImage = null;
            this.buttonCancel.ButtonType = ((Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes)(((Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.Cancel | Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.UseImage) 
            | Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.AffectSpelling)));
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.buttonCancel.Image = ((System.Drawing.Image)(resources.GetObject("buttonCancel.Image")));
            this.buttonCancel.Location = new System.Drawing.Point(223, 431);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(62, 30);
            this.buttonCancel.TabIndex = 16;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = false;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // groupBgImage
            // 
            this.groupBgImage.BackColor = System.Drawing.Color.WhiteSmoke;
            this.groupBgImage.Controls.Add(this.numBmpHeight);
            this.groupBgImage.Controls.Add(this.numOffsetWidth);
            this.groupBgImage.Controls.Add(this.label14);
            this.groupBgImage.Controls.Add(this.numOffsetHeight);
            this.groupBgImage.Controls.Add(this.numBmpWidth);
            this.groupBgImage.Controls.Add(this.label15);
            this.groupBgImage.Controls.Add(this.label16);
            this.groupBgImage.Controls.Add(this.label17);
            this.groupBgImage.Controls.Add(this.label18);
            this.groupBgImage.Controls.Add(this.label19);
            this.groupBgImage.Controls.Add(this.checkShowBmp);
            this.groupBgImage.Controls.Add(this.buttonAddBkgImage);
            this.groupBgImage.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.groupBgImage.Location = new System.Drawing.Point(11, 213);
            this.groupBgImage.Name = "groupBgImage";
            this.groupBgImage.Size = new System.Drawing.Size(387, 205);
            this.groupBgImage.TabIndex = 12;
            this.groupBgImage.TabStop = false;
            this.groupBgImage.Text = "Background Image";
            // 
            // numBmpHeight
            // 
            this.numBmpHeight.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.numBmpHeight.Location = new System.Drawing.Point(163, 63);
            this.numBmpHeight.Name = "numBmpHeight";
            this.numBmpHeight.NumValue = 0;
            this.numBmpHeight.Size = new System.Drawing.Size(71, 21);
            this.numBmpHeight.TabIndex = 3;
            this.numBmpHeight.Text = "0";
            // 
            // numOffsetWidth
            // 
            this.numOffsetWidth.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.numOffsetWidth.Location = new System.Drawing.Point(278, 118);
            this.numOffsetWidth.Name = "numOffsetWidth";
            this.numOffsetWidth.NumValue = 0;
            this.numOffsetWidth.Size = new System.Drawing.Size(72, 21);
            this.numOffsetWidth.TabIndex = 10;
            this.numOffsetWidth.Text = "0";
            // 
            // label14
            // 
            this.label14.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.label14.Location = new System.Drawing.Point(256, 122);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(16, 18);
            this.label14.TabIndex = 9;
            this.label14.Text = "x";
            // 
            // numOffsetHeight
            // 
            this.numOffsetHeight.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.numOffsetHeight.Location = new System.Drawing.Point(163, 118);
            this.numOffsetHeight.Name = "numOffsetHeight";
            this.numOffsetHeight.NumValue = 0;
            this.numOffsetHeight.Size = new System.Drawing.Size(71, 21);
            this.numOffsetHeight.TabIndex = 8;
            this.numOffsetHeight.Text = "0";
            // 
            // numBmpWidth
            // 
            this.numBmpWidth.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.numBmpWidth.Location = new System.Drawing.Point(278, 64);
            this.numBmpWidth.Name = "numBmpWidth";
            this.numBmpWidth.NumValue = 0;
            this.numBmpWidth.Size = new System.Drawing.Size(72, 21);
            this.numBmpWidth.TabIndex = 5;
            this.numBmpWidth.Text = "0";
            // 
            // label15
            // 
            this.label15.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.label15.Location = new System.Drawing.Point(17, 122);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(140, 18);
            this.label15.TabIndex = 7;
            this.label15.Text = "Bitmap offset";
            // 
            // label16
            // 
            this.label16.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.label16.Location = new System.Drawing.Point(17, 64);
            this.label16.Name = "label16";
            this.label16.Size = new System.Drawing.Size(140, 19);
            this.label16.TabIndex = 2;
            this.label16.Text = "Bitmap size";
            // 
            // label17
            // 
            this.label17.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.label17.Location = new System.Drawing.Point(17, 154);
            this.label17.Name = "label17";
            this.label17.Size = new System.Drawing.Size(333, 48);
            this.label17.TabIndex = 11;
            this.label17.Text = "(0,0) aligns to top left of label. Positive values offset bitmap above and to the" +
    " left";
            // 
            // label18
            // 
            this.label18.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.label18.Location = new System.Drawing.Point(17, 95);
            this.label18.Name = "label18";
            this.label18.Size = new System.Drawing.Size(333, 19);
            this.label18.TabIndex = 6;
            this.label18.Text = "Set zero to align to label size";
            // 
            // label19
            // 
            this.label19.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.label19.Location = new System.Drawing.Point(256, 65);
            this.label19.Name = "label19";
            this.label19.Size = new System.Drawing.Size(16, 19);
            this.label19.TabIndex = 4;
            this.label19.Text = "x";
            // 
            // checkShowBmp
            // 
            this.checkShowBmp.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.checkShowBmp.Location = new System.Drawing.Point(23, 26);
            this.checkShowBmp.Name = "checkShowBmp";
            this.checkShowBmp.Size = new System.Drawing.Size(259, 21);
            this.checkShowBmp.TabIndex = 0;
            this.checkShowBmp.Text = "Show backgound image?";
            this.checkShowBmp.CheckedChanged += new System.EventHandler(this.checkShowBmp_CheckedChanged);
            // 
            // buttonAddBkgImage
            // 
            this.buttonAddBkgImage.BackImage = null;
            this.buttonAddBkgImage.ButtonType = ((Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes)((Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.Cat | Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.UseImage)));
            this.buttonAddBkgImage.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.buttonAddBkgImage.Image = ((System.Drawing.Image)(resources.GetObject("buttonAddBkgImage.Image")));
            this.buttonAddBkgImage.Location = new System.Drawing.Point(288, 22);
            this.buttonAddBkgImage.Name = "buttonAddBkgImage";
            this.buttonAddBkgImage.Size = new System.Drawing.Size(62, 30);
            this.buttonAddBkgImage.TabIndex = 1;
            this.buttonAddBkgImage.Text = "Assign Image ...";
            this.buttonAddBkgImage.UseVisualStyleBackColor = false;
            this.buttonAddBkgImage.Click += new System.EventHandler(this.buttonAddBkgImage_Click);
            // 
            // groupOrientation
            // 
            this.groupOrientation.Controls.Add(this.radioOrientNormal);
            this.groupOrientation.Controls.Add(this.radioOrientReverse);
            this.groupOrientation.Location = new System.Drawing.Point(11, 149);
            this.groupOrientation.Name = "groupOrientation";
            this.groupOrientation.Size = new System.Drawing.Size(387, 58);
            this.groupOrientation.TabIndex = 11;
            this.groupOrientation.TabStop = false;
            this.groupOrientation.Text = "Orientation";
            // 
            // radioOrientNormal
            // 
            this.radioOrientNormal.Checked = true;
            this.radioOrientNormal.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.radioOrientNormal.Location = new System.Drawing.Point(23, 18);
            this.radioOrientNormal.Name = "radioOrientNormal";
            this.radioOrientNormal.Size = new System.Drawing.Size(168, 31);
            this.radioOrientNormal.TabIndex = 0;
            this.radioOrientNormal.TabStop = true;
            this.radioOrientNormal.Text = "Normal";
            this.radioOrientNormal.UseVisualStyleBackColor = true;
            // 
            // radioOrientReverse
            // 
            this.radioOrientReverse.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.radioOrientReverse.Location = new System.Drawing.Point(198, 18);
            this.radioOrientReverse.Name = "radioOrientReverse";
            this.radioOrientReverse.Size = new System.Drawing.Size(168, 31);
            this.radioOrientReverse.TabIndex = 1;
            this.radioOrientReverse.Text = "Reverse";
            this.radioOrientReverse.UseVisualStyleBackColor = true;
            // 
            // EditLabelProperties
            // 
            this.ClientSize = new System.Drawing.Size(413, 474);
            this.Controls.Add(this.groupOrientation);
            this.Controls.Add(this.groupBgImage);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label13);
            this.Controls.Add(this.label12);
            this.Controls.Add(this.numLabelNo);
            this.Controls.Add(this.numLabelHeight);
            this.Controls.Add(this.textName);
            this.Controls.Add(this.numLabelWidth);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.label4);
            this.Font = new System.Drawing.Font("Tahoma", 9F);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "EditLabelProperties";
            this.ShowInTaskbar = false;
            this.Text = "Edit Label Properties";
            this.Load += new System.EventHandler(this.EditLabelProperties_Load);
            this.groupBgImage.ResumeLayout(false);
            this.groupBgImage.PerformLayout();
            this.groupOrientation.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
		#endregion
		
		/// <summary>
		/// Returns without opening the picker when the format has no library. On OK it stores the
		/// pick and checks the show box; nBkgImage is set first, so the CheckedChanged handler does
		/// not open the picker a second time.
		/// </summary>
		void SelectImage()
		{
			SelectBkgBmp selBackgroundBmp=new SelectBkgBmp();
			if(m_LabelFormat.m_cfgDataSet.m_Library == null) return;
			selBackgroundBmp.m_Library=m_LabelFormat.m_cfgDataSet.m_Library;
			selBackgroundBmp.m_nBkgBmpNo=this.nBkgImage;
			selBackgroundBmp.m_SlpClient=m_SlpClient;
			if(selBackgroundBmp.ShowDialog()==DialogResult.OK)
			{
				nBkgImage = selBackgroundBmp.m_nBkgBmpNo;
				bModified = true;
				checkShowBmp.Checked = true;
			}
		}

		private void EditLabelProperties_Load(object sender, System.EventArgs e)
		{
			// All six size and offset fields show one decimal digit.
			numLabelHeight.m_nDecPtDigits = numLabelWidth.m_nDecPtDigits = 1;
			numBmpHeight.m_nDecPtDigits = numBmpWidth.m_nDecPtDigits = 1;
			numOffsetHeight.m_nDecPtDigits = numOffsetWidth.m_nDecPtDigits = 1;
			numLabelHeight.m_nMinValue = numLabelWidth.m_nMinValue = 0;
            // Limits come from m_LabelSetup, so it must be assigned before the form loads.
            numLabelWidth.m_nMaxValue = m_LabelSetup.m_nMaxLabelWidth;
			numLabelHeight.m_nMaxValue = m_LabelSetup.m_nMaxLabelHeight;
			numLabelWidth.NumValue = m_LabelFormat.m_Header.m_nWidth;
			numLabelHeight.NumValue = m_LabelFormat.m_Header.m_nHeight;
			numLabelNo.NumValue = m_LabelFormat.m_Header.m_nFormatNo;
			numBmpHeight.NumValue = m_LabelFormat.m_BmpSize.Height;	
			numBmpWidth.NumValue = m_LabelFormat.m_BmpSize.Width;
			numOffsetHeight.NumValue = m_LabelFormat.m_BmpOffset.Height;	
			numOffsetWidth.NumValue = m_LabelFormat.m_BmpOffset.Width;		
			textName.Text = m_LabelFormat.m_sLabelName;
			nBkgImage = m_LabelFormat.m_nBkgImage;
			// Only a number above zero checks the box, so an image number of 0 loads unchecked.
			checkShowBmp.Checked = nBkgImage>0;
			// For models other than JEL, the orientation group is hidden and the background group
			// moves up into its place. The form shrinks by the gap between the two groups; with
			// the designer positions, 213 - 149 = 64 pixels.
			if(m_LabelFormat.m_nModel != SlpScaleModel.JEL)
			{
				this.Height -= ( groupBgImage.Location.Y - groupOrientation.Location.Y);
				groupOrientation.Visible = false;
				groupBgImage.Location = new System.Drawing.Point(groupBgImage.Location.X, groupOrientation.Location.Y);
			}
			// A rotation of 2 shows as Reverse, and any other value shows as Normal.
			if(m_LabelFormat.m_Header.m_nRotation == 2)
			{
				radioOrientReverse.Checked = true;
			}
			else
			{
				radioOrientNormal.Checked = true;
			}
			// The number is shown read-only, but OK still writes it back unchanged.
			numLabelNo.ReadOnly = true;
		}

		private void buttonAddBkgImage_Click(object sender, System.EventArgs e)
		{
			SelectImage();
		}

		private void buttonOK_Click(object sender, System.EventArgs e)
		{
				try
				{
					m_LabelFormat.m_Header.m_nFormatNo = numLabelNo.NumValue;
					m_LabelFormat.m_Header.m_nHeight = numLabelHeight.NumValue;
					m_LabelFormat.m_Header.m_nWidth = numLabelWidth.NumValue;
					m_LabelFormat.m_sLabelName = textName.Text;
					m_LabelFormat.m_BmpSize = new Size(numBmpWidth.NumValue, numBmpHeight.NumValue);
					m_LabelFormat.m_BmpOffset = new Size(numOffsetWidth.NumValue, numOffsetHeight.NumValue);
					// Rotation depends on the model: the listed models always get 0, JEL gets 0 or
					// 2 from the radio buttons, and any other model gets 1.
					switch(m_LabelFormat.m_nModel)
					{
						case SlpScaleModel.DSI :
						case SlpScaleModel.DSW :
						case SlpScaleModel.PCS:
						case SlpScaleModel.DSM:
                        case SlpScaleModel.IM_PL:
						case SlpScaleModel.M:
						case SlpScaleModel.DP1:
							m_LabelFormat.m_Header.m_nRotation = 0;
							break;
						case SlpScaleModel.JEL :
							if(radioOrientNormal.Checked)
							{
								m_LabelFormat.m_Header.m_nRotation = 0;
							}
							else
							{
								m_LabelFormat.m_Header.m_nRotation = 2;
							}
							break;
						default :
							m_LabelFormat.m_Header.m_nRotation = 1;
							break;
					}
					// An unchecked box clears the image to -1. A checked box keeps the existing
					// number unless a new one was picked.
					if(checkShowBmp.Checked)
					{
						if(bModified)
						{
							m_LabelFormat.m_nBkgImage = this.nBkgImage;
						}
					}
					else
					{
						m_LabelFormat.m_nBkgImage = -1;
					}
				}
				catch
				{
				}
		}

		/// <summary>
		/// The button's DialogResult is already Cancel, so the dialog returns Cancel either way.
		/// </summary>
		private void buttonCancel_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		/// <summary>
		/// Checking the box while no image is assigned opens the picker at once.
		/// </summary>
		private void checkShowBmp_CheckedChanged(object sender, System.EventArgs e)
		{
			if(checkShowBmp.Checked && nBkgImage==-1)
			{
				this.SelectImage();
			}
		}

		/// <summary>
		/// Runs SlpConvert.ConvertToBig5 on the text and assigns the result back only if it
		/// differs. Comparing first avoids assigning Text, and re-raising this event, when nothing
		/// changed. The saved caret position is restored because assigning Text moves the caret.
		/// </summary>
		private void textName_TextChanged(object sender, System.EventArgs e)
		{
			string sData = textName.Text;
			string sNew = sData;
			int nStartPos = textName.SelectionStart;
			SlpConvert.ConvertToBig5(ref sData);
			if(sData!= sNew)
			{
				textName.Text = sData;
				textName.SelectionStart = nStartPos;
			}
		}
	}
}
