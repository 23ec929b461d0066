/*
 * Implements a modal dialog for editing one unit of a label format: its print ID, unit type,
 * sub-label visibility and numeric properties. The caller fills the public fields before showing
 * it. On load, InitIdAndType fills the print ID and unit type pickers, and RefreshUnit builds the
 * field list that FieldEditPanel shows. ShowFieldOnForm filters that list by scale model, item
 * type and print ID. While the user edits, the panel calls back into the OnGetValue,
 * OnSetNumericValue, OnNumericValueChanged and OnCheckValueUsed handlers, which read and write
 * m_Unit.m_UnitData directly. OK validates the input, copies the sub-label choices and the picker
 * selections onto m_Unit, and sets DialogResult.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using System.Collections.Generic;

using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Setup;
using Teltavik.Slp.UI.Behavior;
using Teltavik.Slp.UI.WinControls;
using Teltavik.Slp.Utils;

using ResourceManage = Teltavik.Slp.Resource.ResourceManage;
using SlpApp = Teltavik.Slp.SlpApp;
using SlpClient = Teltavik.Slp.AppLogic.SlpClient;
using FieldEditPanel = Teltavik.Slp.SlpClientTools.FieldEditPanel;
using Orientation = Teltavik.Slp.ScaleDb.Orientation;

namespace Teltavik.Slp.SlpAdvanceTools
{
    /// <summary>
    /// Dialog form; the caller supplies the unit to edit and its context through public fields, and
    /// reads the edited m_Unit back afterwards.
    /// </summary>
    public	class	EditLabelUnit	:		FormEx
    {
        /// <summary>
        /// Client session; the permission checks in IsSimpleMode and Load read it, so it must be
        /// assigned before the form loads.
        /// </summary>
        public	SlpClient				m_SlpClient;
        /// <summary>
        /// Unit being edited. The property handlers change its data as values are entered, so edits
        /// reach it before OK is pressed.
        /// </summary>
        public	SlpLabelUnit			m_Unit;
        /// <summary>
        /// Type descriptor of the unit. It supplies the property IDs listed in the panel, the
        /// selectable item codes and the font needs.
        /// </summary>
        public	SlpUnitType				m_UnitType;
        /// <summary>
        /// Print ID the unit is tied to; it may be null. When null, the print ID picker lists every
        /// print ID whose default item type matches one of the unit type's item codes.
        /// </summary>
        public	SlpPrintID				m_PrintID;
        /// <summary>
        /// Label format holding the unit; its header size, model, titles, logos and sibling formats
        /// drive layout checks and value lists.
        /// </summary>
        public	SlpLabelFormat			m_LabelFormat;
        public SlpArrayList             m_aPrintIDs = new SlpArrayList();

        /// <summary>
        /// Position of the unit within the label; it is only shown, in labelSeqNo.
        /// </summary>
        public	int						m_nSeqNo;
        /// <summary>
        /// Captions for the eight sub-label check boxes, index 0 to 7. RefreshUnit reads all eight,
        /// so each slot should be filled.
        /// </summary>
        public	string[]				m_aSubLabelNames = new string[8];
        public SlpArrayList m_aFieldTitle = new SlpArrayList();
        /// <summary>
        /// True until the field titles have been edited once. RefreshUnit then refreshes the
        /// existing panel fields instead of building them again.
        /// </summary>
        private bool m_bIsInit = true;
        /// <summary>
        /// Title mode passed to the edit panel. RefreshUnit sets 1 for an ItemCode unit on an Emz
        /// scale and 2 for one on an AC4000/Astra scale; otherwise it stays 0.
        /// </summary>
        private byte m_nFlg;

        /// <summary>
        /// Current orientation. It starts from the unit and follows changes to the Orientation
        /// field, so CheckOutsideLabel swaps width and height for the 90 and 270 degree settings.
        /// </summary>
        private Orientation m_Orientation = Orientation.OrientNormal;
        public ButtonEx buttonEditFieldTitle;
        private FieldEditPanel editPanel;
        private ButtonEx buttonOK;
        private ButtonEx buttonCancel;
        private GroupBoxEx groupDispSubLabel;
        private CheckBoxEx checkBoxSubLabel8;
        private CheckBoxEx checkBoxSubLabel7;
        private CheckBoxEx checkBoxSubLabel6;
        private CheckBoxEx checkBoxSubLabel5;
        private CheckBoxEx checkBoxSubLabel4;
        private CheckBoxEx checkBoxSubLabel3;
        private CheckBoxEx checkBoxSubLabel2;
        private CheckBoxEx checkBoxSubLabel1;
        private GroupBoxEx groupBox1;
        private GroupBoxEx groupBox2;
        private LabelTitleEx label3;
        private LabelTitleEx labelSeqNo;
        private LabelTitleEx label1;
        private LabelTitleEx label2;
        private LabelTitleEx labelUnitType;
        private LabelTitleEx labelPrintId;
        private ComboBoxEx comboBoxUnitType;
        private ComboBoxEx comboBoxPrintId;
        private ImageList imageList1;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Print IDs in the same order as comboBoxPrintId items, so a combo index selects the
        /// matching SlpPrintID in SaveIdAndType.
        /// </summary>
        private SlpArrayList m_aPrintIdList = new SlpArrayList();
        /// <summary>
        /// Item code values in the same order as comboBoxUnitType items; SaveIdAndType maps the
        /// selected index back through it.
        /// </summary>
        private SlpArrayList m_aUnitTypeList = new SlpArrayList();

        /// <summary>
        /// Builds the controls first, so ChangeControlText finds every child control in
        /// this.Controls.
        /// </summary>
        public EditLabelUnit()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            Resource.ResourceManage.ChangeControlText(this.Controls);
        }

        /// <summary>
        /// Disposes the designer container, which owns imageList1, before the base form disposes
        /// the controls.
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

        /// <summary>
        /// Designer layout. buttonOK has no DialogResult, so the dialog stays open until
        /// buttonOK_Click sets one. The Cancel button closes it through DialogResult.Cancel and
        /// CancelButton. Both combo boxes and their value labels start hidden; InitIdAndType and
        /// SetUnitTypeList decide which of each pair to show.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditLabelUnit));
            this.buttonOK = new Teltavik.Slp.UI.WinControls.ButtonEx();
            this.buttonCancel = new Teltavik.Slp.UI.WinControls.ButtonEx();
            this.groupDispSubLabel = new Teltavik.Slp.UI.WinControls.GroupBoxEx();
            this.checkBoxSubLabel8 = new Teltavik.Slp.UI.WinControls.CheckBoxEx();
            this.checkBoxSubLabel7 = new Teltavik.Slp.UI.WinControls.CheckBoxEx();
            this.checkBoxSubLabel6 = new Teltavik.Slp.UI.WinControls.CheckBoxEx();
            this.checkBoxSubLabel5 = new Teltavik.Slp.UI.WinControls.CheckBoxEx();
            this.checkBoxSubLabel4 = new Teltavik.Slp.UI.WinControls.CheckBoxEx();
            this.checkBoxSubLabel3 = new Teltavik.Slp.UI.WinControls.CheckBoxEx();
            this.checkBoxSubLabel2 = new Teltavik.Slp.UI.WinControls.CheckBoxEx();
            this.checkBoxSubLabel1 = new Teltavik.Slp.UI.WinControls.CheckBoxEx();
            this.groupBox1 = new Teltavik.Slp.UI.WinControls.GroupBoxEx();
            this.editPanel = new Teltavik.Slp.SlpClientTools.FieldEditPanel();
            this.groupBox2 = new Teltavik.Slp.UI.WinControls.GroupBoxEx();
            this.comboBoxPrintId = new Teltavik.Slp.UI.WinControls.ComboBoxEx();
            this.comboBoxUnitType = new Teltavik.Slp.UI.WinControls.ComboBoxEx();
            this.labelUnitType = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
            this.labelPrintId = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
            this.label2 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
            this.label1 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
            this.labelSeqNo = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
            this.label3 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
            this.buttonEditFieldTitle = new Teltavik.Slp.UI.WinControls.ButtonEx();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.groupDispSubLabel.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonOK
            // 
            this.buttonOK.BackImage = null;
            this.buttonOK.ButtonType = Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.OK;
            this.buttonOK.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.buttonOK.Image = ((System.Drawing.Image)(resources.GetObject("buttonOK.Image")));
            this.buttonOK.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.buttonOK.Location = new System.Drawing.Point(327, 462);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(62, 30);
            this.buttonOK.TabIndex = 1;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = false;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.BackImage = null;
            this.buttonCancel.ButtonType = Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.Cancel;
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.buttonCancel.Image = ((System.Drawing.Image)(resources.GetObject("buttonCancel.Image")));
            this.buttonCancel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.buttonCancel.Location = new System.Drawing.Point(395, 462);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(62, 30);
            this.buttonCancel.TabIndex = 2;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = false;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // groupDispSubLabel
            // 
            this.groupDispSubLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
						| System.Windows.Forms.AnchorStyles.Left) 
						| System.Windows.Forms.AnchorStyles.Right)));
            this.groupDispSubLabel.BackColor = System.Drawing.Color.WhiteSmoke;
            this.groupDispSubLabel.Controls.Add(this.checkBoxSubLabel8);
            this.groupDispSubLabel.Controls.Add(this.checkBoxSubLabel7);
            this.groupDispSubLabel.Controls.Add(this.checkBoxSubLabel6);
            this.groupDispSubLabel.Controls.Add(this.checkBoxSubLabel5);
            this.groupDispSubLabel.Controls.Add(this.checkBoxSubLabel4);
            this.groupDispSubLabel.Controls.Add(this.checkBoxSubLabel3);
            this.groupDispSubLabel.Controls.Add(this.checkBoxSubLabel2);
            this.groupDispSubLabel.Controls.Add(this.checkBoxSubLabel1);
            this.groupDispSubLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.groupDispSubLabel.Location = new System.Drawing.Point(424, 7);
            this.groupDispSubLabel.Name = "groupDispSubLabel";
            this.groupDispSubLabel.Size = new System.Drawing.Size(352, 109);
            this.groupDispSubLabel.TabIndex = 7;
            this.groupDispSubLabel.TabStop = false;
            this.groupDispSubLabel.Text = "Display in Sub-Label";
            // 
            // checkBoxSubLabel8
            // 
            this.checkBoxSubLabel8.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.checkBoxSubLabel8.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.checkBoxSubLabel8.Location = new System.Drawing.Point(186, 79);
            this.checkBoxSubLabel8.Name = "checkBoxSubLabel8";
            this.checkBoxSubLabel8.Size = new System.Drawing.Size(156, 19);
            this.checkBoxSubLabel8.TabIndex = 7;
            this.checkBoxSubLabel8.Text = "Sub-Label 8";
            // 
            // checkBoxSubLabel7
            // 
            this.checkBoxSubLabel7.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.checkBoxSubLabel7.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.checkBoxSubLabel7.Location = new System.Drawing.Point(186, 58);
            this.checkBoxSubLabel7.Name = "checkBoxSubLabel7";
            this.checkBoxSubLabel7.Size = new System.Drawing.Size(156, 19);
            this.checkBoxSubLabel7.TabIndex = 6;
            this.checkBoxSubLabel7.Text = "Sub-Label 7";
            // 
            // checkBoxSubLabel6
            // 
            this.checkBoxSubLabel6.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.checkBoxSubLabel6.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.checkBoxSubLabel6.Location = new System.Drawing.Point(186, 37);
            this.checkBoxSubLabel6.Name = "checkBoxSubLabel6";
            this.checkBoxSubLabel6.Size = new System.Drawing.Size(156, 19);
            this.checkBoxSubLabel6.TabIndex = 5;
            this.checkBoxSubLabel6.Text = "Sub-Label 6";
            // 
            // checkBoxSubLabel5
            // 
            this.checkBoxSubLabel5.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.checkBoxSubLabel5.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.checkBoxSubLabel5.Location = new System.Drawing.Point(186, 16);
            this.checkBoxSubLabel5.Name = "checkBoxSubLabel5";
            this.checkBoxSubLabel5.Size = new System.Drawing.Size(156, 19);
            this.checkBoxSubLabel5.TabIndex = 4;
            this.checkBoxSubLabel5.Text = "Sub-Label 5";
            // 
            // checkBoxSubLabel4
            // 
            this.checkBoxSubLabel4.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.checkBoxSubLabel4.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.checkBoxSubLabel4.Location = new System.Drawing.Point(10, 79);
            this.checkBoxSubLabel4.Name = "checkBoxSubLabel4";
            this.checkBoxSubLabel4.Size = new System.Drawing.Size(156, 19);
            this.checkBoxSubLabel4.TabIndex = 3;
            this.checkBoxSubLabel4.Text = "Sub-Label 4";
            // 
            // checkBoxSubLabel3
            // 
            this.checkBoxSubLabel3.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.checkBoxSubLabel3.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.checkBoxSubLabel3.Location = new System.Drawing.Point(10, 58);
            this.checkBoxSubLabel3.Name = "checkBoxSubLabel3";
            this.checkBoxSubLabel3.Size = new System.Drawing.Size(156, 19);
            this.checkBoxSubLabel3.TabIndex = 2;
            this.checkBoxSubLabel3.Text = "Sub-Label 3";
            // 
            // checkBoxSubLabel2
            // 
            this.checkBoxSubLabel2.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.checkBoxSubLabel2.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.checkBoxSubLabel2.Location = new System.Drawing.Point(10, 37);
            this.checkBoxSubLabel2.Name = "checkBoxSubLabel2";
            this.checkBoxSubLabel2.Size = new System.Drawing.Size(156, 19);
            this.checkBoxSubLabel2.TabIndex = 1;
            this.checkBoxSubLabel2.Text = "Sub-Label 2";
            // 
            // checkBoxSubLabel1
            // 
            this.checkBoxSubLabel1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.checkBoxSubLabel1.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.checkBoxSubLabel1.Location = new System.Drawing.Point(10, 16);
            this.checkBoxSubLabel1.Name = "checkBoxSubLabel1";
            this.checkBoxSubLabel1.Size = new System.Drawing.Size(156, 19);
            this.checkBoxSubLabel1.TabIndex = 0;
            this.checkBoxSubLabel1.Text = "Sub-Label 1";
            // 
            // groupBox1
            // 
            this.groupBox1.BackColor = System.Drawing.Color.WhiteSmoke;
            this.groupBox1.Controls.Add(this.editPanel);
            this.groupBox1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.groupBox1.Location = new System.Drawing.Point(4, 119);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(772, 329);
            this.groupBox1.TabIndex = 8;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Properties";
            // 
            // editPanel
            // 
            this.editPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
						| System.Windows.Forms.AnchorStyles.Left) 
						| System.Windows.Forms.AnchorStyles.Right)));
            this.editPanel.AutoScroll = true;
            this.editPanel.ControlBackColor = System.Drawing.KnownColor.ActiveBorder;
            this.editPanel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.editPanel.IsModified = false;
            this.editPanel.Location = new System.Drawing.Point(8, 15);
            this.editPanel.Name = "editPanel";
            this.editPanel.Size = new System.Drawing.Size(754, 303);
            this.editPanel.TabIndex = 0;
            this.editPanel.OnNumericValueChanged += new Teltavik.Slp.SlpClientTools.FieldEditPanel.OnNumericValueChangedDelegate(this.editPanel_OnNumericValueChanged);
            this.editPanel.OnGetValue += new Teltavik.Slp.SlpClientTools.FieldEditPanel.OnGetValueDelegate(this.editPanel_OnGetValue);
            this.editPanel.OnBrowse += new Teltavik.Slp.SlpClientTools.FieldEditPanel.OnBrowseDelegate(this.editPanel_OnBrowse);
            this.editPanel.OnCheckValueUsed += new Teltavik.Slp.SlpClientTools.FieldEditPanel.OnCheckValueUsedDelegate(this.editPanel_OnCheckValueUsed);
            this.editPanel.OnSetNumericValue += new Teltavik.Slp.SlpClientTools.FieldEditPanel.OnSetNumericValueDelegate(this.editPanel_OnSetNumericValue);
            // 
            // groupBox2
            // 
            this.groupBox2.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
						| System.Windows.Forms.AnchorStyles.Left) 
						| System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox2.BackColor = System.Drawing.Color.WhiteSmoke;
            this.groupBox2.Controls.Add(this.comboBoxPrintId);
            this.groupBox2.Controls.Add(this.comboBoxUnitType);
            this.groupBox2.Controls.Add(this.labelUnitType);
            this.groupBox2.Controls.Add(this.labelPrintId);
            this.groupBox2.Controls.Add(this.label2);
            this.groupBox2.Controls.Add(this.label1);
            this.groupBox2.Controls.Add(this.labelSeqNo);
            this.groupBox2.Controls.Add(this.label3);
            this.groupBox2.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.groupBox2.Location = new System.Drawing.Point(4, 7);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(400, 109);
            this.groupBox2.TabIndex = 9;
            this.groupBox2.TabStop = false;
            // 
            // comboBoxPrintId
            // 
            this.comboBoxPrintId.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxPrintId.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.comboBoxPrintId.ItemHeight = 15;
            this.comboBoxPrintId.Location = new System.Drawing.Point(194, 43);
            this.comboBoxPrintId.Name = "comboBoxPrintId";
            this.comboBoxPrintId.Size = new System.Drawing.Size(192, 23);
            this.comboBoxPrintId.TabIndex = 13;
            this.comboBoxPrintId.Visible = false;
            this.comboBoxPrintId.SelectedValueChanged += new System.EventHandler(this.comboBoxPrintId_SelectedValueChanged);
            // 
            // comboBoxUnitType
            // 
            this.comboBoxUnitType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxUnitType.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.comboBoxUnitType.ItemHeight = 15;
            this.comboBoxUnitType.Location = new System.Drawing.Point(194, 15);
            this.comboBoxUnitType.Name = "comboBoxUnitType";
            this.comboBoxUnitType.Size = new System.Drawing.Size(192, 23);
            this.comboBoxUnitType.TabIndex = 12;
            this.comboBoxUnitType.Visible = false;
            this.comboBoxUnitType.SelectedValueChanged += new System.EventHandler(this.comboBoxUnitType_SelectedValueChanged);
            // 
            // labelUnitType
            // 
            this.labelUnitType.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.labelUnitType.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.labelUnitType.Location = new System.Drawing.Point(184, 23);
            this.labelUnitType.Name = "labelUnitType";
            this.labelUnitType.Size = new System.Drawing.Size(142, 25);
            this.labelUnitType.TabIndex = 11;
            this.labelUnitType.Visible = false;
            // 
            // labelPrintId
            // 
            this.labelPrintId.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.labelPrintId.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.labelPrintId.Location = new System.Drawing.Point(184, 56);
            this.labelPrintId.Name = "labelPrintId";
            this.labelPrintId.Size = new System.Drawing.Size(152, 22);
            this.labelPrintId.TabIndex = 10;
            this.labelPrintId.Visible = false;
            // 
            // label2
            // 
            this.label2.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.label2.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.label2.Location = new System.Drawing.Point(16, 43);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(172, 16);
            this.label2.TabIndex = 9;
            this.label2.Text = "Print ID";
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.label1.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.label1.Location = new System.Drawing.Point(16, 15);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(172, 25);
            this.label1.TabIndex = 8;
            this.label1.Text = "Unit Type";
            // 
            // labelSeqNo
            // 
            this.labelSeqNo.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.labelSeqNo.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.labelSeqNo.Location = new System.Drawing.Point(168, 69);
            this.labelSeqNo.Name = "labelSeqNo";
            this.labelSeqNo.Size = new System.Drawing.Size(216, 17);
            this.labelSeqNo.TabIndex = 7;
            // 
            // label3
            // 
            this.label3.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.label3.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.label3.Location = new System.Drawing.Point(16, 69);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(172, 17);
            this.label3.TabIndex = 6;
            this.label3.Text = "Seq. No. in Label:";
            // 
            // buttonEditFieldTitle
            // 
            this.buttonEditFieldTitle.BackImage = null;
            this.buttonEditFieldTitle.ButtonType = Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.Standard;
            this.buttonEditFieldTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.buttonEditFieldTitle.Image = ((System.Drawing.Image)(resources.GetObject("buttonEditFieldTitle.Image")));
            this.buttonEditFieldTitle.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.buttonEditFieldTitle.Location = new System.Drawing.Point(711, 462);
            this.buttonEditFieldTitle.Name = "buttonEditFieldTitle";
            this.buttonEditFieldTitle.Size = new System.Drawing.Size(62, 30);
            this.buttonEditFieldTitle.TabIndex = 10;
            this.buttonEditFieldTitle.Text = "Edit Field Title...";
            this.buttonEditFieldTitle.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.buttonEditFieldTitle.UseVisualStyleBackColor = false;
            this.buttonEditFieldTitle.Visible = false;
            this.buttonEditFieldTitle.Click += new System.EventHandler(this.buttonEditFieldTitle_Click);
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "");
            // 
            // EditLabelUnit
            // 
            this.AcceptButton = this.buttonOK;
            this.AutoScroll = true;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(784, 504);
            this.Controls.Add(this.buttonEditFieldTitle);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.groupDispSubLabel);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Font = new System.Drawing.Font("Tahoma", 9F);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "EditLabelUnit";
            this.ShowInTaskbar = false;
            this.Text = "EditLabelUnit";
            this.Load += new System.EventHandler(this.EditLabelUnit_Load);
            this.groupDispSubLabel.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// True when the user lacks the advanced label edit permission; ShowFieldOnForm then also
        /// hides fields whose flag 0 is set.
        /// </summary>
        private bool IsSimpleMode
        {
            get{ return !m_SlpClient.m_UserSettings.m_aOperationPermissions.GetSetting((int)SlpOperationId.LabelEditAdvanced);	}
        }

        /// <summary>
        /// Decides whether a property of the unit type appears in the edit panel. The checks run in
        /// order and the first matching rule hides the field. A field is hidden if it is not marked
        /// for display, is a filler property, or has only one possible value. Item-type rules
        /// follow, and they differ between Emz and other scales.
        /// </summary>
        private bool ShowFieldOnForm(SlpField field)
        {
            if (!field.m_bIsDisplay)		return false;
            // Only applies in simple mode; users with advanced permission see flagged fields too.
            if (IsSimpleMode && (field.GetFlag(0) != 0))return false;

            if (m_Unit.m_LabelSetup.IsFiller((SlpLabelProp)field.m_nId))
                return false;

            // With only one allowed value there is nothing to choose. The value is written into
            // the unit data here, as a side effect, so the hidden field still holds a valid
            // setting.
            if (field.m_aValues.Count == 1)
            {
                SlpFieldValue fv = (SlpFieldValue)field.m_aValues[0];
                m_Unit.m_UnitData.SetValue(m_Unit.m_LabelSetup.GetFieldPropId(field),fv.m_nValue);
                return false;
            }

            // Linked type 8 hides the label number and format fields on every scale model, before
            // the model-specific rules.
            if (m_Unit.m_nLinkedType == 8)
            {
                switch((SlpLabelProp)field.m_nId)
                {
                    case SlpLabelProp.ItemCodeLabelNo1:
                    case SlpLabelProp.ItemCodeLabelNo2:
                    case SlpLabelProp.FormatNo:
                    case SlpLabelProp.BwaOffsetForMetIC:
                        return false;
                }
            }

            // Non-Emz path. Every case here ends at the return true below, so the shared switch at
            // the end of the method is reached only by Emz scales.
            if (!m_Unit.m_LabelSetup.IsEmzScale)
            {
                // A filler print ID hides price, format and shroud fields whatever the item type.
                if(m_PrintID != null && m_PrintID.m_nSpecialMeaning == SlpPrintIdMeaning.Filler)
                {
                    switch((SlpLabelProp)field.m_nId)
                    {
                        case SlpLabelProp.DestDept:
                        case SlpLabelProp.RetailPriceIndicator:
                        case SlpLabelProp.RetailPriceColspan:
                        case SlpLabelProp.FormatNo:
                        case SlpLabelProp.RetailPriceRowspan:
                        case SlpLabelProp.ShroudSelect:
                        case SlpLabelProp.ShroudValue:
                        case SlpLabelProp.WPriceMontaSelect:
                            return false;
                    }
                }
                // Per item type, hide properties that the type does not use on this scale family.
                // Types not listed show all their remaining fields.
                switch (m_UnitType.m_nItemType)
                {
                    case SlpItemType.DateUnit:
                        switch((SlpLabelProp)field.m_nId)
                        {
                            case SlpLabelProp.RetailPriceIndicator:
                            case SlpLabelProp.DescTableId:
                                return false;
                        }
                        break;
                    case SlpItemType.DescriptionUnit:
                        switch((SlpLabelProp)field.m_nId)
                        {
                            case SlpLabelProp.RetailPriceIndicator:
                            case SlpLabelProp.RetailPriceColspan:
                            case SlpLabelProp.FormatNo:
                            case SlpLabelProp.RetailPriceRowspan:
                            case SlpLabelProp.ShroudSelect:
                            case SlpLabelProp.ShroudValue:
                                return false;
                        }
                        break;
                    case SlpItemType.NutritionalUnit:
                        switch((SlpLabelProp)field.m_nId)
                        {
                            case SlpLabelProp.RetailPriceSelect:
                            case SlpLabelProp.RetailPriceIndicator:
                            case SlpLabelProp.RetailPriceColspan:
                            case SlpLabelProp.FormatNo:
                            case SlpLabelProp.RetailPriceRowspan:
                                return false;
                        }
                        break;
                    case SlpItemType.ItemCodeFlex:
                    case SlpItemType.PriceUnit:
                        switch((SlpLabelProp)field.m_nId)
                        {
                            case SlpLabelProp.RetailPriceSelect:
                            case SlpLabelProp.RetailPriceIndicator:
                            case SlpLabelProp.RetailPriceColspan:
                            case SlpLabelProp.FormatNo:
                            case SlpLabelProp.RetailPriceRowspan:
                            case SlpLabelProp.ShroudValue:
                                return false;
                        }
                        break;
                    case SlpItemType.ItemCode:
                        switch((SlpLabelProp)field.m_nId)
                        {
                            case SlpLabelProp.RetailPriceSelect:
                            case SlpLabelProp.RetailPriceIndicator:
                            case SlpLabelProp.RetailPriceColspan:
                            case SlpLabelProp.FormatNo:
                            case SlpLabelProp.RetailPriceRowspan:
                            case SlpLabelProp.ShroudValue:
                            case SlpLabelProp.UnitPackFormat:
                                return false;
                        }
                        break;
                    case SlpItemType.GraphicUnit:
                        switch((SlpLabelProp)field.m_nId)
                        {
                            case SlpLabelProp.TimeDigits:
                            case SlpLabelProp.RetailPriceIndicator:
                            case SlpLabelProp.RetailPriceColspan:
                            case SlpLabelProp.FormatNo:
                                return false;
                        }
                        break;
                    case SlpItemType.QrCodeUnit:
                        switch((SlpLabelProp)field.m_nId)
                        {
                            case SlpLabelProp.RetailPriceSelect:
                            case SlpLabelProp.RetailPriceIndicator:
                            case SlpLabelProp.RetailPriceColspan:
                            case SlpLabelProp.FormatNo:
                            case SlpLabelProp.RetailPriceRowspan:
                                return false;
                        }
                        break;
                    case SlpItemType.SalesDate:
                        switch((SlpLabelProp)field.m_nId)
                        {
                            case SlpLabelProp.RetailPriceIndicator:
                            case SlpLabelProp.RetailPriceColspan:
                                return false;
                        }
                        break;
                    default: break;
                }
                // Non-Emz fields that passed every rule are shown.
                return true;
            }
            else
            {
                // Emz path: a filler print ID hides only the format number.
                if ((m_PrintID != null) && (m_PrintID.m_nSpecialMeaning == SlpPrintIdMeaning.Filler) && (field.m_nId == (int) SlpLabelProp.FormatNo))
                    return false;

                switch (m_UnitType.m_nItemType)
                {
                    case SlpItemType.DateUnit:
                        if (field.m_nId == (int) SlpLabelProp.DescTableId)
                        {
                            // On Emz the date unit's description table is hidden unless the label
                            // model is Emz and the linked type is not 53.
                            if (m_LabelFormat.m_nModel != SlpScaleModel.EmzScale || m_Unit.m_nLinkedType == 53)
                                return false;
                        }
                        break;
                    case SlpItemType.DescriptionUnit:
                        if (field.m_nId == (int) SlpLabelProp.FormatNo)
                            return false;
                        break;
                    case SlpItemType.NutritionalUnit:
                    case SlpItemType.PriceUnit:
                        switch((SlpLabelProp)field.m_nId)
                        {
                            case SlpLabelProp.RetailPriceSelect:
                                // Nutritional and price units share this case. Retail price select
                                // stays visible only for a nutritional unit on an Emz model.
                                if (m_LabelFormat.m_nModel != SlpScaleModel.EmzScale || m_UnitType.m_nItemType != SlpItemType.NutritionalUnit)
                                    return false;
                                break;
                            case SlpLabelProp.FormatNo:
                                return false;
                        }
                        break;
                    case SlpItemType.ItemCodeFlex:
                        switch((SlpLabelProp)field.m_nId)
                        {
                            case SlpLabelProp.RetailPriceSelect:
                                // For ItemCodeFlex on Emz, retail price select is kept only when
                                // the linked type is 8.
                                if (m_LabelFormat.m_nModel != SlpScaleModel.EmzScale || m_Unit.m_nLinkedType != 8)
                                    return false;
                                break;
                            case SlpLabelProp.FormatNo:
                                return false;
                        }
                        break;
                    case SlpItemType.ItemCode:
                        switch((SlpLabelProp)field.m_nId)
                        {
                            case SlpLabelProp.RetailPriceSelect:
                            case SlpLabelProp.FormatNo:
                            case SlpLabelProp.UnitPackFormat:
                                return false;
                        }
                        break;
                    case SlpItemType.GraphicUnit:
                        switch((SlpLabelProp)field.m_nId)
                        {
                            case SlpLabelProp.TextData:
                            case SlpLabelProp.TimeDigits:
                            case SlpLabelProp.FormatNo:
                                return false;
                        }
                        break;
                    case SlpItemType.QrCodeUnit:
                        switch((SlpLabelProp)field.m_nId)
                        {
                            case SlpLabelProp.RetailPriceSelect:
                                if (m_LabelFormat.m_nModel != SlpScaleModel.EmzScale)
                                    return false;
                                break;
                            case SlpLabelProp.FormatNo:
                                return false;
                        }
                        break;
                    default: break;
                }
            }
            // Emz only: the price span, indicator and shroud fields are hidden for every item
            // type.
            switch ((SlpLabelProp)field.m_nId)
            {
                case SlpLabelProp.RetailPriceRowspan: 
                case SlpLabelProp.RetailPriceColspan:
                case SlpLabelProp.RetailPriceIndicator:
                case SlpLabelProp.ShroudSelect:
                case SlpLabelProp.ShroudValue:
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Browse callback: it supplies no selection and always reports success with value 0.
        /// </summary>
        private bool editPanel_OnBrowse(SlpField field,int nOldValue, out int nValue)
        {
            nValue = 0;
            return true;
        }

        /// <summary>
        /// Supplies the panel with the stored value for a field. A barcode unit's bar height is
        /// shown as the stored value plus the barcode type's adjustment, so the user sees the full
        /// height.
        /// </summary>
        private object editPanel_OnGetValue(SlpField field)
        {
            if ((field.m_nId == (int) SlpLabelProp.BarHeight) && (m_Unit is SlpBarcodeUnit))
            {
                return (m_Unit.m_UnitData.GetNumericValue(m_Unit.m_LabelSetup.GetFieldPropId(field)) + 
                                                        m_Unit.GetAdjustBarHeightValue(((SlpBarcodeUnit)m_Unit).m_BarcodeType));
            }

            return m_Unit.m_UnitData.GetNumericValue(m_Unit.m_LabelSetup.GetFieldPropId(field));
        }

        /// <summary>
        /// Inverse of editPanel_OnGetValue. For a barcode unit the adjustment is subtracted before
        /// storing bar height, so values round-trip. With an adjustment of 5, stored 100 shows as
        /// 105, and entering 110 stores 105. Other fields are stored as entered.
        /// </summary>
        private bool editPanel_OnSetNumericValue(SlpField field, int nValue)
        {
            if ((field.m_nId == (int) SlpLabelProp.BarHeight) && (m_Unit is SlpBarcodeUnit))
            {
                m_Unit.m_UnitData.SetValue(m_Unit.m_LabelSetup.GetFieldPropId(field),
                            (nValue - m_Unit.GetAdjustBarHeightValue(((SlpBarcodeUnit)m_Unit).m_BarcodeType)));
            }
            else
            {
                m_Unit.m_UnitData.SetValue(m_Unit.m_LabelSetup.GetFieldPropId(field),nValue);
            }
            return true;
        }

        /// <summary>
        /// Fills m_aUnitTypeList from the unit type's item codes and remembers the entry whose
        /// value equals the unit's linked type. Two or more choices show the combo box; otherwise a
        /// read-only label shows the matching entry's name, or the unit type name when none
        /// matches.
        /// </summary>
        private void SetUnitTypeList()
        {
            SlpFieldValue sfvDef = null;
            m_aUnitTypeList.Clear();
            foreach(SlpFieldValue fv in m_UnitType.m_aItemCodes)
            {
                m_aUnitTypeList.Add(fv);
                if(fv.m_nValue == m_Unit.m_nLinkedType)
                {
                    sfvDef = fv;
                }
            }

            // A description unit on a non-Emz scale never offers a choice of unit type.
            if(m_UnitType.m_nItemType == SlpItemType.DescriptionUnit && !m_Unit.m_LabelSetup.IsEmzScale)
            {
                m_aUnitTypeList.Clear();
            }

            // A graphic inset print ID with an ItemCodeFlex unit also gets the fixed label instead
            // of the combo box.
            if (m_PrintID != null && m_PrintID.m_nSpecialMeaning == SlpPrintIdMeaning.GraphicInset && m_UnitType.m_nItemType == SlpItemType.ItemCodeFlex)
            {
                m_aUnitTypeList.Clear();
            }

            if (m_aUnitTypeList.Count < 2)
            {
                comboBoxUnitType.Visible = false;
                labelUnitType.Visible = true;
                
                if (sfvDef != null)
                {
                    labelUnitType.Text = sfvDef.m_sName;
                }
                else
                {
                    labelUnitType.Text = m_UnitType.m_sName;
                }
            }
            else
            {
                labelUnitType.Visible = false;
                comboBoxUnitType.Visible = true;
                comboBoxUnitType.Items.Clear();
                foreach(SlpFieldValue fv in m_aUnitTypeList)
                {
                    comboBoxUnitType.Items.Add(fv.m_sName);
                }
                // IndexOf returns -1 when no item code matched the linked type, which leaves the
                // combo box with no selection.
                comboBoxUnitType.SelectedIndex = m_aUnitTypeList.IndexOf(sfvDef);
            }
        }

        /// <summary>
        /// Copies the picker choices back onto m_Unit, called from OK after validation. A visible
        /// print ID combo sets both the print ID and the linked ID from the selected entry.
        /// Otherwise the fixed m_PrintID supplies only the print ID, so m_PrintID must not be null
        /// whenever the combo box is hidden.
        /// </summary>
        private void SaveIdAndType()
        {
            int nSelIndex;
            if(comboBoxPrintId.Visible)
            {
                nSelIndex = comboBoxPrintId.SelectedIndex;
                if(nSelIndex >= 0 && nSelIndex <= m_Unit.m_LabelSetup.m_aPrintIDs.Count - 1)
                {
                    SlpPrintID pi = (SlpPrintID)m_aPrintIdList[nSelIndex];
                    m_Unit.m_nPrintId = pi.m_nPrintID;
                    m_Unit.m_nLinkedId = pi.m_nPrintID;
                }
            }
            else
            {
                m_Unit.m_nPrintId = m_PrintID.m_nPrintID;
            }

            // The unit type is written only when the combo box is visible and has a selection; a
            // fixed unit type keeps its current values.
            if(comboBoxUnitType.Visible)
            {
                nSelIndex = comboBoxUnitType.SelectedIndex;
                if(nSelIndex >= 0 && nSelIndex <= m_aUnitTypeList.Count - 1)
                {
                    SlpFieldValue fv = (SlpFieldValue)m_aUnitTypeList[nSelIndex];
                    m_Unit.m_nUnitType = fv.m_nValue;
                    m_Unit.m_nLinkedType = fv.m_nValue;

                    // For barcode units the selected item code also sets the barcode type, but
                    // only when that value names a member of BarcodeType.
                    if ((m_Unit is SlpBarcodeUnit) && (Enum.IsDefined(typeof(SlpBarcodeUnit.BarcodeType), fv.m_nValue)))
                    {
                        ((SlpBarcodeUnit) m_Unit).m_BarcodeType = (SlpBarcodeUnit.BarcodeType)fv.m_nValue;
                    }
                }
            }
        }

        /// <summary>
        /// Sets up the print ID picker and the sequence number label; the unit type picker is set
        /// up first by SetUnitTypeList. Any exception ends setup silently, so the form still opens
        /// with whatever controls were filled by then.
        /// </summary>
        private void InitIdAndType()
        {
            try
            {
                SetUnitTypeList();

                // Item types that are not tied to a print ID may use any print ID, so all of them
                // are listed and the unit's current one is selected.
                if (m_LabelFormat.IsNonIdSpecificItemType(m_UnitType.m_nItemType))
                {
                    labelPrintId.Visible = false;
                    comboBoxPrintId.Visible = true;
                    comboBoxPrintId.Items.Clear();
                    foreach(SlpPrintID pi in m_Unit.m_LabelSetup.m_aPrintIDs)
                    {
                        comboBoxPrintId.Items.Add(pi.m_sName);
                        m_aPrintIdList.Add(pi);
                        if(pi.m_nPrintID == m_Unit.m_nPrintId)
                        {
                            comboBoxPrintId.SelectedIndex = comboBoxPrintId.Items.Count - 1;
                        }
                    }
                }
                else
                {
                    // A fixed print ID is shown as plain text; no choice is offered.
                    if(m_PrintID != null)
                    {
                        comboBoxPrintId.Visible = false;
                        labelPrintId.Visible = true;
                        labelPrintId.Text = m_PrintID.m_sName;
                    }
                    else
                    {
                        comboBoxPrintId.Visible = true;
                        labelPrintId.Visible = false;
                        comboBoxPrintId.Items.Clear();
                        // With no fixed print ID, only print IDs whose default item type is one of
                        // this unit type's item codes are offered. Suppose the item codes are 10
                        // and 11: a print ID with default type 11 is listed and one with type 12
                        // is skipped.
                        foreach(SlpPrintID pi in m_Unit.m_LabelSetup.m_aPrintIDs)
                        {
                            bool bFlag = true;
                            ArrayList aValues = new ArrayList();
                            foreach(SlpFieldValue fv in m_UnitType.m_aItemCodes)
                            {
                                aValues.Add(fv.m_nValue);
                            }

                            if(aValues.Contains(pi.m_nDefaultItemType))
                            {
                                bFlag = false;
                            }

                            if(!bFlag)
                            {
                                comboBoxPrintId.Items.Add(pi.m_sName);
                                m_aPrintIdList.Add(pi);
                                // If several listed entries carry the unit's print ID, the last
                                // one added stays selected.
                                if(pi.m_nPrintID == m_Unit.m_nPrintId)
                                {
                                    comboBoxPrintId.SelectedIndex = comboBoxPrintId.Items.Count - 1;
                                }
                            }
                        }
                    }
                }
                labelSeqNo.Text = m_nSeqNo.ToString();
            }
            catch
            {
            }
        }

        /// <summary>
        /// True for properties that must not be edited. On non-Emz models the two printer detection
        /// settings are locked.
        /// </summary>
        private bool IsFixedProp(SlpField field)
        {
            if (m_LabelFormat.m_nModel != SlpScaleModel.EmzScale)
            {
                switch (field.m_nId)
                {
                    case (int) SlpLabelProp.PrinterDetect:
                    case (int) SlpLabelProp.PrinterDetectThreshold:
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Enables or disables the panel's editors by IsFixedProp. It walks three levels of nested
        /// controls inside editPanel and casts any Tag it finds at that depth to SlpField, so only
        /// field editors may carry a Tag there.
        /// </summary>
        private void RefreshUnitPanel()
        {
            foreach(Control panel in editPanel.Controls)
            {
                foreach(Control c in panel.Controls)
                {
                    foreach(Control ce in c.Controls)
                    {
                        if(ce.Tag != null)
                        {
                            SlpField field = (SlpField)ce.Tag;
                            ce.Enabled = !IsFixedProp(field);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds the field list for the edit panel and loads the current values. It is called on
        /// load with isInit true, which creates the field controls. After a field title edit it is
        /// called with false, which marks the panel as being re-edited and only refreshes its
        /// values. It also restores the sub-label captions and checks and the orientation from
        /// m_Unit.
        /// </summary>
        private void RefreshUnit(bool isInit)
        {
            // ItemCode units take field titles from the label format: an Emz scale also shows the
            // title editor button; an AC4000/Astra scale passes a copy of the data set's titles.
            if(m_UnitType.m_nItemType == SlpItemType.ItemCode && m_Unit.m_LabelSetup.IsEmzScale)
            {
                buttonEditFieldTitle.Visible = true;
                m_nFlg = 1;
                editPanel.m_aFieldTitle = m_LabelFormat.m_aTitles;
            }
            else if(m_UnitType.m_nItemType == SlpItemType.ItemCode && m_Unit.m_LabelSetup.IsAc4000AstraScale)
            {
                m_nFlg = 2;
                editPanel.m_aFieldTitle1 = new ArrayList(m_LabelFormat.m_cfgDataSet.m_aTitles);
                if(m_Unit.m_LabelSetup.IsAstraScale)
                {
                    editPanel.m_bIsAstraScale = true;
                }
            }
            SlpArrayList arrProp = new SlpArrayList();

            // Each property ID of the unit type that resolves to a field and passes
            // ShowFieldOnForm is added. Logo and LabelFormatOffset get copies with value lists
            // built from the data set, so the shared field definitions are left unchanged.
            foreach(int i in m_UnitType.m_aProperties)
            {
                SlpField field = m_Unit.m_LabelSetup.GetProperty(i);
                if(field != null && ShowFieldOnForm(field))
                {
                    if(field.m_nId == (int) SlpLabelProp.Logo)
                    {
                        // Logo choices start with value 0, named Default Logo, followed by one
                        // entry per logo in the data set, named by number and logo name. The
                        // field's own values are used only when the data set has no logo list.
                        SlpField slpField = new SlpField(field);
                        slpField.m_aValues.Clear();
                        SlpImageIdValue idv = new SlpImageIdValue();
                        idv.m_nValue = 0;
                        idv.m_sName = "Default Logo";
                        idv.m_aLogoImage = null;
                        slpField.m_aValues.Add(idv);
                        
                        if(m_LabelFormat.m_cfgDataSet.m_aLogos != null)
                        {
                            for(int y = 0; y < m_LabelFormat.m_cfgDataSet.m_aLogos.Count; y++)
                            {
                                SlpLogo logo = (SlpLogo)m_LabelFormat.m_cfgDataSet.m_aLogos[y];
                                SlpImageIdValue idVal = new SlpImageIdValue();
                                idVal.m_nValue = logo.m_nLogoNo;
                                idVal.m_sName = logo.m_nLogoNo.ToString() + ": " + logo.m_sLogoName;
                                idVal.m_aLogoImage = null;
                                slpField.m_aValues.Add(idVal);
                            }
                        }
                        else
                        {
                            slpField.m_aValues.AddRange(field.m_aValues);
                        }
                        
                        arrProp.Add(slpField);
                    }
                    else if(field.m_nId == (int) SlpLabelProp.LabelFormatOffset)
                    {
                        // Format offset choices list every other label format in the data set by
                        // number and name, leaving out the current one. Suppose formats 1, 2 and 3
                        // exist and the current one is 2: the list is 1 and 3. Format 1 becomes
                        // the default and is stored if the unit's value is still 0.
                        SlpField slpField = new SlpField(field);
                        slpField.m_aValues.Clear();
                        int nPropId = m_Unit.m_LabelSetup.GetFieldPropId(slpField);
                        if(m_LabelFormat.m_cfgDataSet.m_aLabelFormats != null)
                        {
                            for(int y = 0; y < m_LabelFormat.m_cfgDataSet.m_aLabelFormats.Count; y++)
                            {
                                SlpLabelFormat lf = (SlpLabelFormat)m_LabelFormat.m_cfgDataSet.m_aLabelFormats[y];
                                if(lf.m_Header.m_nFormatNo != m_LabelFormat.m_Header.m_nFormatNo)
                                {
                                    SlpFieldValue format = new SlpFieldValue();
                                    format.m_nValue = lf.m_Header.m_nFormatNo;
                                    format.m_sName = string.Format("{0}: {1}",lf.m_Header.m_nFormatNo,lf.m_sLabelName);
                                    slpField.m_aValues.Add(format);
                                    if(slpField.m_aValues.Count == 1)
                                    {
                                        slpField.m_nDefaultValue = lf.m_Header.m_nFormatNo;
                                        if(m_Unit.m_UnitData.GetNumericValue(nPropId) == 0)
                                        {
                                            m_Unit.m_UnitData.SetValue(nPropId,lf.m_Header.m_nFormatNo);
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            slpField.m_aValues.AddRange(field.m_aValues);
                        }

                        arrProp.Add(slpField);
                    }
                    else
                    {
                        arrProp.Add(field);
                    }
                }
            }
            // The flag and field list must be set before InitFields or RefreshFieldValues, which
            // read them.
            editPanel.m_nFlg = m_nFlg;
            editPanel.m_FieldList = new SlpFieldList();
            editPanel.m_FieldList.m_aFields = arrProp;
            editPanel.IsUserDefCtrlBackColor = true;
            editPanel.NumColumns = 2;
            if(isInit)
            {
                editPanel.InitFields();
            }
            else
            {
                editPanel.m_bIsEditField = true;
            }
            editPanel.RefreshFieldValues();
            // Must run after the panel has built and refreshed its controls, since it walks the
            // panel's child controls.
            RefreshUnitPanel();

            checkBoxSubLabel1.Text = m_aSubLabelNames[0];
            checkBoxSubLabel2.Text = m_aSubLabelNames[1];
            checkBoxSubLabel3.Text = m_aSubLabelNames[2];
            checkBoxSubLabel4.Text = m_aSubLabelNames[3];
            checkBoxSubLabel5.Text = m_aSubLabelNames[4];
            checkBoxSubLabel6.Text = m_aSubLabelNames[5];
            checkBoxSubLabel7.Text = m_aSubLabelNames[6];
            checkBoxSubLabel8.Text = m_aSubLabelNames[7];

            checkBoxSubLabel1.Checked = m_Unit.m_aDispSubLabels[0];
            checkBoxSubLabel2.Checked = m_Unit.m_aDispSubLabels[1];
            checkBoxSubLabel3.Checked = m_Unit.m_aDispSubLabels[2];
            checkBoxSubLabel4.Checked = m_Unit.m_aDispSubLabels[3];
            checkBoxSubLabel5.Checked = m_Unit.m_aDispSubLabels[4];
            checkBoxSubLabel6.Checked = m_Unit.m_aDispSubLabels[5];
            checkBoxSubLabel7.Checked = m_Unit.m_aDispSubLabels[6];
            checkBoxSubLabel8.Checked = m_Unit.m_aDispSubLabels[7];
            m_Orientation = m_Unit.m_nOrientation;
        }

        /// <summary>
        /// Load sequence: apply the theme colour, place each value label exactly over its combo box
        /// so the visible one of each pair sits in the same place, and align label3 with the
        /// sequence number. The pickers and field panel are filled next. Last, everything is
        /// read-only if the user lacks label format data permission or the client does not support
        /// advanced label editing.
        /// </summary>
        private void EditLabelUnit_Load(object sender, System.EventArgs e)
        {
            System.Drawing.Color sc = SlpColor.DefaultBackColor;
            editPanel.ControlBackColor = sc.ToKnownColor();

            labelUnitType.Location = comboBoxUnitType.Location;
            labelPrintId.Location = comboBoxPrintId.Location;
            int x = label3.Location.X;
            int y = labelSeqNo.Location.Y;
            Point pt = new Point(x,y);
            label3.Location = pt;
            InitIdAndType();
            RefreshUnit(this.m_bIsInit);
            if (!m_SlpClient.m_UserSettings.m_aDataPermissions.GetSetting((int)SlpDataTableId.LabelFormat) 
                || !m_SlpClient.IsOperationSupported(SlpOperationId.LabelEditAdvanced))
            {
                editPanel.Enabled = false;
                comboBoxPrintId.Enabled = false;
                comboBoxUnitType.Enabled = false;
                buttonEditFieldTitle.Enabled = false;
                checkBoxSubLabel1.Enabled = false;
                checkBoxSubLabel2.Enabled = false;
                checkBoxSubLabel3.Enabled = false;
                checkBoxSubLabel4.Enabled = false;
                checkBoxSubLabel5.Enabled = false;
                checkBoxSubLabel6.Enabled = false;
                checkBoxSubLabel7.Enabled = false;
                checkBoxSubLabel8.Enabled = false;
            }
        }

        /// <summary>
        /// Validates the input, then commits it to m_Unit and closes the dialog with OK. Any failed
        /// check returns early, leaving the dialog open.
        /// </summary>
        private void buttonOK_Click(object sender, System.EventArgs e)
        {
            // Pushes pending panel edits into the unit data first, so the digit check below reads
            // the value just entered.
            editPanel.UpdateFieldValues();

            if (m_Unit is SlpBarcodeUnit)
            {
                int nUnitType = 0;
                if (comboBoxUnitType.Visible && comboBoxUnitType.SelectedIndex >= 0)
                {
                    // The chosen item code is looked up by combo index in m_aItemCodes; when the
                    // combo box is hidden or has no selection, the first item code is used.
                    nUnitType = ((SlpFieldValue)m_UnitType.m_aItemCodes[comboBoxUnitType.SelectedIndex]).m_nValue;
                }
                else 
                {
                    nUnitType = ((SlpFieldValue)m_UnitType.m_aItemCodes[0]).m_nValue;
                }
                // For unit type 50 the barcode digit count must be non-zero, and must be even
                // unless the country version is FarEast. Each failure shows a message and focuses
                // the digits field.
                if (nUnitType == 50)
                {
                    foreach (int nPropId in m_UnitType.m_aProperties)
                    {
                        SlpField field = m_Unit.m_LabelSetup.GetProperty(nPropId);
                        if (field.m_nId == (int)SlpLabelProp.BarNoOfDigits)
                        {
                            int nDigits = m_Unit.m_UnitData.GetNumericValue(nPropId);
                            
                            if (nDigits == 0)
                            {
                                MessageBox.Show(Teltavik.Slp.Resource.ResourceManage.GetString("Input a value except 0 in Barcode Digits (Code 128 only)"), Teltavik.Slp.SlpApp.theApp.sSoftName);
                                editPanel.SetNumTextFocus(field);
                                return;
                            }
                            else if (nDigits % 2 != 0 && SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion != SlpCountryVersion.FarEast)
                            {
                                MessageBox.Show(Teltavik.Slp.Resource.ResourceManage.GetString("Please input even number in number of Disits(Code 128 only)"), Teltavik.Slp.SlpApp.theApp.sSoftName);
                                editPanel.SetNumTextFocus(field);
                                return;
                            }
                        }
                    }
                }
            }

            bool bChecked = false;

            // At least one sub-label must be checked. Every child of groupDispSubLabel is cast to
            // CheckBoxEx, so only check boxes may be placed in that group.
            foreach (object control in this.groupDispSubLabel.Controls)
            {
                if (((CheckBoxEx)control).Checked)
                {
                    bChecked = true;
                    break;
                }
            }
            if (!bChecked)
            {
                MessageBox.Show(ResourceManage.GetString("MsgNeedOneSubLabel"));
                return;
            }

            m_Unit.m_aDispSubLabels[0] = checkBoxSubLabel1.Checked;
            m_Unit.m_aDispSubLabels[1] = checkBoxSubLabel2.Checked;
            m_Unit.m_aDispSubLabels[2] = checkBoxSubLabel3.Checked;
            m_Unit.m_aDispSubLabels[3] = checkBoxSubLabel4.Checked;
            m_Unit.m_aDispSubLabels[4] = checkBoxSubLabel5.Checked;
            m_Unit.m_aDispSubLabels[5] = checkBoxSubLabel6.Checked;
            m_Unit.m_aDispSubLabels[6] = checkBoxSubLabel7.Checked;
            m_Unit.m_aDispSubLabels[7] = checkBoxSubLabel8.Checked;
            SaveIdAndType();

            // A non-ID-specific unit left with print ID 0 needs confirmation. The sub-label flags
            // and IDs written above have already been applied to m_Unit when the user cancels
            // here.
            if (m_LabelFormat.IsNonIdSpecificItemType(m_UnitType.m_nItemType) && m_Unit.m_nPrintId == 0)
            {
                if (MessageBox.Show(ResourceManage.GetString("MsgDisableField"), SlpApp.theApp.sSoftName, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) != DialogResult.OK)
                {
                    return;
                }                
            }
            // Setting DialogResult closes the modal dialog.
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Shows an out-of-label message when nValue lies outside [nMinValue, nMaxValue]. The
        /// limits are multiplied by 10 and passed as whole and hundredths parts. A limit of 605
        /// gives 6050, shown as 60 and 50.
        /// </summary>
        private bool CheckPosition(SlpField prop, int nMinValue, int nMaxValue, int nValue)
        {
            string s = "";
            if (nValue < nMinValue || nValue > nMaxValue)
            {
                long Value = (long)(100.0 * nMinValue / 10);
                long Value1 = (long)(100.0 * nMaxValue / 10);
                s = string.Format(ResourceManage.GetString("LogUnitPositionDetail"), Value / 100, Value % 100, Value1 / 100, Value1 % 100);
                MessageBox.Show(ResourceManage.GetString("MsgOutsideLabel") + s, SlpApp.theApp.sSoftName);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Range check for a numeric field, called from the value-changed handler. Position fields
        /// are checked against the label size and other fields against their own min and max. The
        /// unit's minimum size with the new value is then compared with the label. Returns false
        /// after showing a message when any check fails.
        /// </summary>
        private bool CheckOutsideLabel(SlpField prop, int nValue)
        {
            ArrayList aLogoIds = m_Unit.GetActiveLogoList();
            bool bIsTextIds;
            if (!m_Unit.m_LabelSetup.IsEmzScale)
            {
                bIsTextIds = (m_Unit.GetActiveTextIdList() != null);
            }
            else
            {
                bIsTextIds = true;
            }

            int nWidth, nHeight;
            string s = "";
            // At 90 or 270 degrees the unit's width runs along the label's height. A 400 by 300
            // label is then checked as 300 wide and 400 tall.
            if (m_Orientation == Orientation.Orient90 || m_Orientation == Orientation.Orient270)
            {
                nHeight = m_LabelFormat.m_Header.m_nWidth;
                nWidth = m_LabelFormat.m_Header.m_nHeight;
            }
            else
            {
                nWidth = m_LabelFormat.m_Header.m_nWidth;
                nHeight = m_LabelFormat.m_Header.m_nHeight;
            }

            // On BC4000 models the usable width is also capped at the model's maximum unit width.
            if (m_LabelFormat.m_LabelSetup.m_nModel == SlpScaleModel.BC4000
                && nWidth > m_LabelFormat.m_LabelSetup.m_nMaxUnitWidth_BC4000)
            {
                nWidth = m_LabelFormat.m_LabelSetup.m_nMaxUnitWidth_BC4000;
            }

            switch ((SlpLabelProp)prop.m_nId)
            {
                // X and bar width units are checked against the unrotated header width, and Y and
                // line Y1 against the header height. Sizes and end positions use the rotated and
                // capped dimensions.
                case SlpLabelProp.BarWidthUnits:
                case SlpLabelProp.X:
                    return CheckPosition(prop, 0, m_LabelFormat.m_Header.m_nWidth, nValue);
                case SlpLabelProp.Y:
                case SlpLabelProp.LineY1:
                    return CheckPosition(prop, 0, m_LabelFormat.m_Header.m_nHeight, nValue);
                case SlpLabelProp.BarHeight:
                case SlpLabelProp.Height:
                case SlpLabelProp.YendPos:
                    return CheckPosition(prop, 0, nHeight, nValue);
                case SlpLabelProp.LineX1: 
                case SlpLabelProp.Width:
                case SlpLabelProp.XendPos:
                    return CheckPosition(prop, 0, nWidth, nValue);
                case SlpLabelProp.ItemCodeLabelNo2:
                    // Item code label 2 accepts 0 up to its maximum. When the maximum is below the
                    // minimum, there is no limit.
                    if (nValue >=0 && nValue <= prop.m_nMaxValue || prop.m_nMaxValue < prop.m_nMinValue)
                    {
                        break;
                    }
                    else
                    {
                        s = string.Format(ResourceManage.GetString("LogLimitMinMaxValue"), prop.m_nMinValue, prop.m_nMaxValue);
                        MessageBox.Show(ResourceManage.GetString("MsgOutOfRange") + s, SlpApp.theApp.sSoftName);
                        if (nValue < 0)
                        {
                            nValue = 0;
                        }
                        if (nValue > prop.m_nMaxValue)
                        {
                            nValue = Convert.ToInt32(prop.m_nMaxValue);
                        }
                        return false;
                    }
                default:
                    // Other fields are range-checked only when their maximum is not below their
                    // minimum.
                    if (nValue < prop.m_nMinValue || nValue > prop.m_nMaxValue)
                    {
                        if (prop.m_nMaxValue >= prop.m_nMinValue)
                        {
                            s = string.Format(ResourceManage.GetString("LogLimitMinMaxValue"), prop.m_nMinValue, prop.m_nMaxValue);
                            MessageBox.Show(ResourceManage.GetString("MsgOutOfRange") + s, SlpApp.theApp.sSoftName);
                            if (nValue < prop.m_nMinValue)
                            {
                                nValue = Convert.ToInt32(prop.m_nMinValue);
                            }
                            if (nValue > prop.m_nMaxValue)
                            {
                                nValue = Convert.ToInt32(prop.m_nMaxValue);
                            }
                            return false;
                        }
                    }
                    break;
            }
            // The new value is written only for the size calculation. The old value is put back
            // right after SetMinSize, so this check leaves the unit data unchanged.
            if (m_UnitType != null)
            {
                //Check if exceed label size
                int oldValue = m_Unit.m_UnitData.GetNumericValue(m_Unit.m_LabelSetup.GetFieldPropId(prop));
                m_Unit.m_UnitData.SetValue(m_Unit.m_LabelSetup.GetFieldPropId(prop), nValue);
                // Field titles from the label format are copied onto the unit first, so they count
                // toward the minimum size on Emz and AC4000/Astra scales.
                if (m_LabelFormat.m_LabelSetup.IsEmzScale && m_LabelFormat.m_aTitles != null)
                {
                    m_Unit.m_aEmzTitles = m_LabelFormat.m_aTitles;
                }
                if (m_LabelFormat.m_LabelSetup.IsAc4000AstraScale && m_LabelFormat.m_aTitles != null)
                {
                    m_Unit.m_aEmzTitles = m_LabelFormat.m_aTitles;
                }
                Size size = m_Unit.SetMinSize(m_UnitType);
                m_Unit.m_UnitData.SetValue(m_Unit.m_LabelSetup.GetFieldPropId(prop), oldValue);
                if (size.Height > nHeight || size.Width > nWidth)
                {
                    MessageBox.Show(ResourceManage.GetString("MsgOutsideLabel"), SlpApp.theApp.sSoftName);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Called by the panel when a number changes; the result of CheckOutsideLabel becomes the
        /// return value. An orientation choice updates m_Orientation first, so this check and later
        /// ones use the new rotation.
        /// </summary>
        private bool editPanel_OnNumericValueChanged(FieldEditPanel panel,SlpField field, ref int nValue)
        {
            if (m_Unit.m_LabelSetup.GetFieldPropId(field) == (int)SlpLabelProp.Orientation && field.HasValueList)
            {
                SlpFieldValue v = field.GetValue(nValue);
                if (v is SlpOrientValue)
                {
                    m_Orientation = ((SlpOrientValue)v).m_nOrientation;
                }
            }

            // For unit type 50 the digit count warnings match those in buttonOK_Click. Here they
            // only inform the user and focus the field; the value still goes on to the range
            // check.
            if(field.m_nId == (int) SlpLabelProp.BarNoOfDigits)
            {
                int nUnitType = 0;
                if (comboBoxUnitType.Visible && comboBoxUnitType.SelectedIndex >= 0)
                {
                    nUnitType = ((SlpFieldValue)m_UnitType.m_aItemCodes[comboBoxUnitType.SelectedIndex]).m_nValue;
                }
                else 
                {
                    nUnitType = ((SlpFieldValue)m_UnitType.m_aItemCodes[0]).m_nValue;
                }
                if (nUnitType == 50)
                {
                    if (nValue == 0)
                    {
                        MessageBox.Show(ResourceManage.GetString("Input a value except 0 in Barcode Digits (Code 128 only)"), SlpApp.theApp.sSoftName);
                        editPanel.SetNumTextFocus(field);
                    }
                    else if (nValue % 2 != 0 && SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion != SlpCountryVersion.FarEast)
                    {
                        MessageBox.Show(ResourceManage.GetString("Please input even number in number of Disits(Code 128 only)"), SlpApp.theApp.sSoftName);
                        editPanel.SetNumTextFocus(field);
                    }
                }
            }
            if (!CheckOutsideLabel(field, nValue))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Opens the field title editor for the label format. A clone of the format is converted to
        /// the scale's byte layout, sized (units per label + 1) times the unit packet size; 40
        /// units of 64 bytes gives 41 * 64 = 2624 bytes. On overflow an error is shown and nothing
        /// is applied. Changed titles are stored, and RefreshUnit runs in re-edit mode.
        /// </summary>
        private void buttonEditFieldTitle_Click(object sender, System.EventArgs e)
        {
            using(LabelFieldTitleList list = new LabelFieldTitleList())
            {
                list.m_SlpClient = this.m_SlpClient;
                list.m_aFieldTitle = this.m_LabelFormat.m_aTitles;
                list.ShowDialog();
                SlpErrCode r = SlpErrCode.OK;
                SlpLabelFormat lf = m_LabelFormat.Clone();
                SlpCommsSerialize s = null;
                byte[] buf = new byte[(lf.m_LabelSetup.m_nUnitPerLabel+1)*lf.m_LabelSetup.m_nUnitPacketSize];
                r = lf.ConvertToScale(buf, buf.Length, lf.m_nModel, out s);
                if (r == SlpErrCode.SieOverflow)
                {
                    Teltavik.Slp.SlpClientTools.ClientUtils.ShowErrorMessage(r, ResourceManage.GetString("MsgOverflowUnitAndFieldTitle"));
                    return;
                }
                if (!list.m_bIsModified)
                {
                    return;
                }

                this.m_LabelFormat.m_aTitles = list.m_aFieldTitle;
                // From now on RefreshUnit keeps the existing panel fields and only refreshes their
                // values.
                m_bIsInit = false;
                RefreshUnit(m_bIsInit);
            }
        }

        private void comboBoxPrintId_SelectedValueChanged(object sender, System.EventArgs e)
        {
        }

        private void comboBoxUnitType_SelectedValueChanged(object sender, System.EventArgs e)
        {
        }

        private void buttonCancel_Click(object sender, System.EventArgs e)
        {
        }

        /// <summary>
        /// Filters the font choices the panel offers. A font is rejected when it lacks the alpha,
        /// numeric or fixed-text support that the unit type needs. Filler and logo map print IDs
        /// allow only the Mixed and Alphanumeric fonts. Values of other fields are always allowed.
        /// </summary>
        private bool editPanel_OnCheckValueUsed(SlpField field, SlpFieldValue fieldValue)
        {
            if(field.m_nId == (int) SlpLabelProp.FontId)
            {
                SlpFontValue value = (SlpFontValue)fieldValue;
                if(m_UnitType.NeedsAlphaFont() && !value.m_bAlphaOK)
                {
                    return false;
                }
                if(m_UnitType.NeedsNumericFont() && !value.m_bNumberOK)
                {
                    return false;
                }
                if(m_UnitType.NeedsFixedTextFont() && !value.m_bFixedTextOK)
                {
                    return false;
                }
                if(m_PrintID != null)
                {
                    SlpPrintIdMeaning nMeaning = m_PrintID.m_nSpecialMeaning;
                    if (((nMeaning == SlpPrintIdMeaning.Filler) ||
                          (nMeaning == SlpPrintIdMeaning.LogoMap)) &&
                          (value.m_nValue != (int) SlpFontValue.FontId.Mixed) &&
                          (value.m_nValue != (int) SlpFontValue.FontId.Alphanumeric))
                    {
                        return false;
                    }
                }
            }
            return true;
        }
    }
}
