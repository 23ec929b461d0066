/*
 * Hosts a label-format editor window inside a ConfigManager parent, where a palette of buttons
 * picks an item type and a PanelDesign surface places items of that type on the label. The public
 * fields (client, setup, label format, library manager) must be filled before the form loads.
 * EditLabel_Load then pushes the format into the design panel and shows the palette radio buttons
 * the setup allows. It also sets the host menus, applies permissions, sizes the window and clones
 * the format as a snapshot. Palette clicks only swap the panel's current factory; Activated
 * re-applies the host menus, and Closing either passes a modified label to the library manager or
 * restores it from the snapshot.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Teltavik.Slp.AppLogic;
using Teltavik.Slp.Setup;
using Teltavik.Slp.Utils;
using Teltavik.Slp.SlpClientTools;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.UI.WinControls;
using Teltavik.Slp.UI.CommandBars;


namespace Teltavik.Slp.SlpAdvanceTools
{
	public partial class EditLabel : Teltavik.Slp.UI.WinControls.FormEx
	{
		/// <summary>
		/// Read in Load, Activated and DoActiveMenuToolBar for permissions and supported
		/// operations, and handed to panelDesign, so it must be set before the form is shown.
		/// </summary>
		public SlpClient	m_SlpClient;
		/// <summary>
		/// When false, the Send toolbar button stays disabled whatever the client supports.
		/// </summary>
		public bool			m_bMaster = true;
		/// <summary>
		/// The label being edited; the design panel works on this same object, and Closing either
		/// saves it or rolls its fields back.
		/// </summary>
		public SlpLabelFormat	m_SlpLabelFormat;
		/// <summary>
		/// Receives the edited format when the user chooses to save on close.
		/// </summary>
		public LibraryManager 	m_LibraryManager;
		/// <summary>
		/// Overwritten with the header's format number each time RefreshLabelData runs.
		/// </summary>
		public int				m_nLabelFormatNo = 0;
		/// <summary>
		/// Supplies the unit types and print IDs that decide which palette radio buttons are shown,
		/// and is passed to panelDesign as its setup.
		/// </summary>
		public SlpSetupLabel	m_SlpSetupLabel;

		const string HEADER = "Label Edit : Label ";

		/// <summary>
		/// Stays null until EditLabel_Load finds a non-null label format to clone.
		/// </summary>
		private SlpLabelFormat  m_tmplabelFormat = null;

		/// <summary>
		/// The palette button currently drawn blue; null until the first click.
		/// </summary>
		private ButtonEx oldClickbtnEx = null;

		/// <summary>
		/// Holds the radio-button palette; its height is recomputed by RefreshRadioButton, and
		/// ResetFormSize reads its width and bottom.
		/// </summary>
		private Panel panelControl;
		public RadioButtonEx radioPointer;
		private RadioButtonEx radioText;
		private RadioButtonEx radioNumeric;
		private RadioButtonEx radioDate;
		private RadioButtonEx radioBarCode;
		private RadioButtonEx radioTitle;
		private RadioButtonEx radioLogo;
		private RadioButtonEx radioLineBox;
		private RadioButtonEx radioTime;
		public PanelDesign panelDesign;
		private RadioButtonEx radioUserDefined;
		private ImageList imageList1;
		private RadioButtonEx radioRegCode;
		private RadioButtonEx radioGraph;
		private System.Windows.Forms.Panel panelLabelEditArea;
		private System.Windows.Forms.Panel panel1;
		private ButtonEx buttonText;
		private ButtonEx buttonUserDefined;
		private ButtonEx buttonNumeric;
		private ButtonEx buttonTime;
		private ButtonEx buttonDate;
		private ButtonEx buttonLineBox;
		private ButtonEx buttonBarCode;
		private ButtonEx buttonLogo;
		private ButtonEx buttonTitle;
		private ButtonEx buttonLabelCombine;
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// The resource helper runs over the control tree after InitializeComponent, because the
		/// controls it walks must already exist.
		/// </summary>
		public EditLabel()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			Resource.ResourceManage.ChangeControlText(this.Controls);
		}		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only the explicit Dispose path releases the components container, which owns
			// imageList1.
			if( disposing )
			{
				if(components != null)
				{
                    components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Each radio button's Tag is read by RefreshRadioButton as an item-type number, with 99
		/// marking buttons it never shows. Every ButtonEx in panel1 routes its Click to
		/// OnButtonCheckedChanged.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditLabel));
            this.panelControl = new System.Windows.Forms.Panel();
            this.radioGraph = new Teltavik.Slp.UI.WinControls.RadioButtonEx();
            this.radioRegCode = new Teltavik.Slp.UI.WinControls.RadioButtonEx();
            this.radioUserDefined = new Teltavik.Slp.UI.WinControls.RadioButtonEx();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.radioTime = new Teltavik.Slp.UI.WinControls.RadioButtonEx();
            this.radioLineBox = new Teltavik.Slp.UI.WinControls.RadioButtonEx();
            this.radioLogo = new Teltavik.Slp.UI.WinControls.RadioButtonEx();
            this.radioTitle = new Teltavik.Slp.UI.WinControls.RadioButtonEx();
            this.radioBarCode = new Teltavik.Slp.UI.WinControls.RadioButtonEx();
            this.radioDate = new Teltavik.Slp.UI.WinControls.RadioButtonEx();
            this.radioNumeric = new Teltavik.Slp.UI.WinControls.RadioButtonEx();
            this.radioText = new Teltavik.Slp.UI.WinControls.RadioButtonEx();
            this.radioPointer = new Teltavik.Slp.UI.WinControls.RadioButtonEx();
            this.panelDesign = new Teltavik.Slp.SlpAdvanceTools.PanelDesign();
            this.panelLabelEditArea = new System.Windows.Forms.Panel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.buttonText = new Teltavik.Slp.UI.WinControls.ButtonEx();
            this.buttonUserDefined = new Teltavik.Slp.UI.WinControls.ButtonEx();
            this.buttonNumeric = new Teltavik.Slp.UI.WinControls.ButtonEx();
            this.buttonTime = new Teltavik.Slp.UI.WinControls.ButtonEx();
            this.buttonDate = new Teltavik.Slp.UI.WinControls.ButtonEx();
            this.buttonLineBox = new Teltavik.Slp.UI.WinControls.ButtonEx();
            this.buttonBarCode = new Teltavik.Slp.UI.WinControls.ButtonEx();
            this.buttonLogo = new Teltavik.Slp.UI.WinControls.ButtonEx();
            this.buttonTitle = new Teltavik.Slp.UI.WinControls.ButtonEx();
            this.buttonLabelCombine = new Teltavik.Slp.UI.WinControls.ButtonEx();
            this.panelControl.SuspendLayout();
            this.panelLabelEditArea.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelControl
            // 
            this.panelControl.BackColor = System.Drawing.Color.WhiteSmoke;
            this.panelControl.Controls.Add(this.radioGraph);
            this.panelControl.Controls.Add(this.radioRegCode);
            this.panelControl.Controls.Add(this.radioUserDefined);
            this.panelControl.Controls.Add(this.radioTime);
            this.panelControl.Controls.Add(this.radioLineBox);
            this.panelControl.Controls.Add(this.radioLogo);
            this.panelControl.Controls.Add(this.radioTitle);
            this.panelControl.Controls.Add(this.radioBarCode);
            this.panelControl.Controls.Add(this.radioDate);
            this.panelControl.Controls.Add(this.radioNumeric);
            this.panelControl.Controls.Add(this.radioText);
            this.panelControl.Controls.Add(this.radioPointer);
            this.panelControl.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.panelControl.Location = new System.Drawing.Point(9, 349);
            this.panelControl.Name = "panelControl";
            this.panelControl.Size = new System.Drawing.Size(94, 13);
            this.panelControl.TabIndex = 0;
            this.panelControl.Visible = false;
            // 
            // radioGraph
            // 
            this.radioGraph.Appearance = System.Windows.Forms.Appearance.Button;
            this.radioGraph.BackColor = System.Drawing.SystemColors.Control;
            this.radioGraph.Dock = System.Windows.Forms.DockStyle.Top;
            this.radioGraph.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.radioGraph.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.radioGraph.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.radioGraph.ImageIndex = 21;
            this.radioGraph.Location = new System.Drawing.Point(0, 377);
            this.radioGraph.Name = "radioGraph";
            this.radioGraph.Size = new System.Drawing.Size(94, 34);
            this.radioGraph.TabIndex = 13;
            this.radioGraph.Tag = "99";
            this.radioGraph.Text = "Graph";
            this.radioGraph.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.radioGraph.UseVisualStyleBackColor = false;
            this.radioGraph.Visible = false;
            // 
            // radioRegCode
            // 
            this.radioRegCode.Appearance = System.Windows.Forms.Appearance.Button;
            this.radioRegCode.BackColor = System.Drawing.SystemColors.Control;
            this.radioRegCode.Dock = System.Windows.Forms.DockStyle.Top;
            this.radioRegCode.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.radioRegCode.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.radioRegCode.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.radioRegCode.ImageIndex = 21;
            this.radioRegCode.Location = new System.Drawing.Point(0, 343);
            this.radioRegCode.Name = "radioRegCode";
            this.radioRegCode.Size = new System.Drawing.Size(94, 34);
            this.radioRegCode.TabIndex = 12;
            this.radioRegCode.Tag = "99";
            this.radioRegCode.Text = "RegCode";
            this.radioRegCode.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.radioRegCode.UseVisualStyleBackColor = false;
            this.radioRegCode.Visible = false;
            // 
            // radioUserDefined
            // 
            this.radioUserDefined.Appearance = System.Windows.Forms.Appearance.Button;
            this.radioUserDefined.BackColor = System.Drawing.SystemColors.Control;
            this.radioUserDefined.Dock = System.Windows.Forms.DockStyle.Top;
            this.radioUserDefined.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.radioUserDefined.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.radioUserDefined.ImageIndex = 8;
            this.radioUserDefined.ImageList = this.imageList1;
            this.radioUserDefined.Location = new System.Drawing.Point(0, 309);
            this.radioUserDefined.Name = "radioUserDefined";
            this.radioUserDefined.Size = new System.Drawing.Size(94, 34);
            this.radioUserDefined.TabIndex = 11;
            this.radioUserDefined.Tag = "8";
            this.radioUserDefined.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.radioUserDefined.UseVisualStyleBackColor = false;
            this.radioUserDefined.Visible = false;
            this.radioUserDefined.CheckedChanged += new System.EventHandler(this.OnRadioButtonCheckedChanged);
            this.radioUserDefined.Click += new System.EventHandler(this.radioUserDefined_Click);
            this.radioUserDefined.MouseEnter += new System.EventHandler(this.OnRadioButtonMouseEnter);
            this.radioUserDefined.MouseLeave += new System.EventHandler(this.OnRadioButtonMouseLeave);
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "");
            this.imageList1.Images.SetKeyName(1, "");
            this.imageList1.Images.SetKeyName(2, "");
            this.imageList1.Images.SetKeyName(3, "");
            this.imageList1.Images.SetKeyName(4, "");
            this.imageList1.Images.SetKeyName(5, "");
            this.imageList1.Images.SetKeyName(6, "");
            this.imageList1.Images.SetKeyName(7, "");
            this.imageList1.Images.SetKeyName(8, "");
            this.imageList1.Images.SetKeyName(9, "");
            // 
            // radioTime
            // 
            this.radioTime.Appearance = System.Windows.Forms.Appearance.Button;
            this.radioTime.BackColor = System.Drawing.SystemColors.Control;
            this.radioTime.Dock = System.Windows.Forms.DockStyle.Top;
            this.radioTime.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.radioTime.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.radioTime.ImageIndex = 7;
            this.radioTime.ImageList = this.imageList1;
            this.radioTime.Location = new System.Drawing.Point(0, 274);
            this.radioTime.Name = "radioTime";
            this.radioTime.Size = new System.Drawing.Size(94, 35);
            this.radioTime.TabIndex = 10;
            this.radioTime.Tag = "8";
            this.radioTime.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.radioTime.UseVisualStyleBackColor = false;
            this.radioTime.Visible = false;
            this.radioTime.CheckedChanged += new System.EventHandler(this.OnRadioButtonCheckedChanged);
            this.radioTime.Click += new System.EventHandler(this.radioTime_Click);
            this.radioTime.MouseEnter += new System.EventHandler(this.OnRadioButtonMouseEnter);
            this.radioTime.MouseLeave += new System.EventHandler(this.OnRadioButtonMouseLeave);
            // 
            // radioLineBox
            // 
            this.radioLineBox.Appearance = System.Windows.Forms.Appearance.Button;
            this.radioLineBox.BackColor = System.Drawing.SystemColors.Control;
            this.radioLineBox.Dock = System.Windows.Forms.DockStyle.Top;
            this.radioLineBox.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.radioLineBox.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.radioLineBox.ImageIndex = 6;
            this.radioLineBox.ImageList = this.imageList1;
            this.radioLineBox.Location = new System.Drawing.Point(0, 240);
            this.radioLineBox.Name = "radioLineBox";
            this.radioLineBox.Size = new System.Drawing.Size(94, 34);
            this.radioLineBox.TabIndex = 9;
            this.radioLineBox.Tag = "3";
            this.radioLineBox.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.radioLineBox.UseVisualStyleBackColor = false;
            this.radioLineBox.Visible = false;
            this.radioLineBox.CheckedChanged += new System.EventHandler(this.OnRadioButtonCheckedChanged);
            this.radioLineBox.Click += new System.EventHandler(this.radioLineBox_Click);
            this.radioLineBox.MouseEnter += new System.EventHandler(this.OnRadioButtonMouseEnter);
            this.radioLineBox.MouseLeave += new System.EventHandler(this.OnRadioButtonMouseLeave);
            // 
            // radioLogo
            // 
            this.radioLogo.Appearance = System.Windows.Forms.Appearance.Button;
            this.radioLogo.BackColor = System.Drawing.SystemColors.Control;
            this.radioLogo.Dock = System.Windows.Forms.DockStyle.Top;
            this.radioLogo.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.radioLogo.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.radioLogo.ImageIndex = 5;
            this.radioLogo.ImageList = this.imageList1;
            this.radioLogo.Location = new System.Drawing.Point(0, 206);
            this.radioLogo.Name = "radioLogo";
            this.radioLogo.Size = new System.Drawing.Size(94, 34);
            this.radioLogo.TabIndex = 8;
            this.radioLogo.Tag = "4";
            this.radioLogo.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.radioLogo.UseVisualStyleBackColor = false;
            this.radioLogo.Visible = false;
            this.radioLogo.CheckedChanged += new System.EventHandler(this.OnRadioButtonCheckedChanged);
            this.radioLogo.Click += new System.EventHandler(this.radioLogo_Click);
            this.radioLogo.MouseEnter += new System.EventHandler(this.OnRadioButtonMouseEnter);
            this.radioLogo.MouseLeave += new System.EventHandler(this.OnRadioButtonMouseLeave);
            // 
            // radioTitle
            // 
            this.radioTitle.Appearance = System.Windows.Forms.Appearance.Button;
            this.radioTitle.BackColor = System.Drawing.SystemColors.Control;
            this.radioTitle.Dock = System.Windows.Forms.DockStyle.Top;
            this.radioTitle.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.radioTitle.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.radioTitle.ImageIndex = 4;
            this.radioTitle.ImageList = this.imageList1;
            this.radioTitle.Location = new System.Drawing.Point(0, 171);
            this.radioTitle.Name = "radioTitle";
            this.radioTitle.Size = new System.Drawing.Size(94, 35);
            this.radioTitle.TabIndex = 7;
            this.radioTitle.Tag = "0";
            this.radioTitle.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.radioTitle.UseVisualStyleBackColor = false;
            this.radioTitle.Visible = false;
            this.radioTitle.CheckedChanged += new System.EventHandler(this.OnRadioButtonCheckedChanged);
            this.radioTitle.Click += new System.EventHandler(this.radioTitle_Click);
            this.radioTitle.MouseEnter += new System.EventHandler(this.OnRadioButtonMouseEnter);
            this.radioTitle.MouseLeave += new System.EventHandler(this.OnRadioButtonMouseLeave);
            // 
            // radioBarCode
            // 
            this.radioBarCode.Appearance = System.Windows.Forms.Appearance.Button;
            this.radioBarCode.BackColor = System.Drawing.SystemColors.Control;
            this.radioBarCode.Dock = System.Windows.Forms.DockStyle.Top;
            this.radioBarCode.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.radioBarCode.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.radioBarCode.ImageIndex = 9;
            this.radioBarCode.ImageList = this.imageList1;
            this.radioBarCode.Location = new System.Drawing.Point(0, 137);
            this.radioBarCode.Name = "radioBarCode";
            this.radioBarCode.Size = new System.Drawing.Size(94, 34);
            this.radioBarCode.TabIndex = 6;
            this.radioBarCode.Tag = "5";
            this.radioBarCode.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.radioBarCode.UseVisualStyleBackColor = false;
            this.radioBarCode.Visible = false;
            this.radioBarCode.CheckedChanged += new System.EventHandler(this.OnRadioButtonCheckedChanged);
            this.radioBarCode.Click += new System.EventHandler(this.radioBarCode_Click);
            this.radioBarCode.MouseEnter += new System.EventHandler(this.OnRadioButtonMouseEnter);
            this.radioBarCode.MouseLeave += new System.EventHandler(this.OnRadioButtonMouseLeave);
            // 
            // radioDate
            // 
            this.radioDate.Appearance = System.Windows.Forms.Appearance.Button;
            this.radioDate.BackColor = System.Drawing.SystemColors.Control;
            this.radioDate.Dock = System.Windows.Forms.DockStyle.Top;
            this.radioDate.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.radioDate.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.radioDate.ImageIndex = 3;
            this.radioDate.ImageList = this.imageList1;
            this.radioDate.Location = new System.Drawing.Point(0, 103);
            this.radioDate.Name = "radioDate";
            this.radioDate.Size = new System.Drawing.Size(94, 34);
            this.radioDate.TabIndex = 5;
            this.radioDate.Tag = "6";
            this.radioDate.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.radioDate.UseVisualStyleBackColor = false;
            this.radioDate.Visible = false;
            this.radioDate.CheckedChanged += new System.EventHandler(this.OnRadioButtonCheckedChanged);
            this.radioDate.Click += new System.EventHandler(this.radioDate_Click);
            this.radioDate.MouseEnter += new System.EventHandler(this.OnRadioButtonMouseEnter);
            this.radioDate.MouseLeave += new System.EventHandler(this.OnRadioButtonMouseLeave);
            // 
            // radioNumeric
            // 
            this.radioNumeric.Appearance = System.Windows.Forms.Appearance.Button;
            this.radioNumeric.BackColor = System.Drawing.SystemColors.Control;
            this.radioNumeric.Dock = System.Windows.Forms.DockStyle.Top;
            this.radioNumeric.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.radioNumeric.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.radioNumeric.ImageIndex = 2;
            this.radioNumeric.ImageList = this.imageList1;
            this.radioNumeric.Location = new System.Drawing.Point(0, 69);
            this.radioNumeric.Name = "radioNumeric";
            this.radioNumeric.Size = new System.Drawing.Size(94, 34);
            this.radioNumeric.TabIndex = 4;
            this.radioNumeric.Tag = "2";
            this.radioNumeric.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.radioNumeric.UseVisualStyleBackColor = false;
            this.radioNumeric.Visible = false;
            this.radioNumeric.CheckedChanged += new System.EventHandler(this.OnRadioButtonCheckedChanged);
            this.radioNumeric.Click += new System.EventHandler(this.radioNumeric_Click);
            this.radioNumeric.MouseEnter += new System.EventHandler(this.OnRadioButtonMouseEnter);
            this.radioNumeric.MouseLeave += new System.EventHandler(this.OnRadioButtonMouseLeave);
            // 
            // radioText
            // 
            this.radioText.Appearance = System.Windows.Forms.Appearance.Button;
            this.radioText.BackColor = System.Drawing.SystemColors.Control;
            this.radioText.Dock = System.Windows.Forms.DockStyle.Top;
            this.radioText.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.radioText.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.radioText.ImageIndex = 1;
            this.radioText.ImageList = this.imageList1;
            this.radioText.Location = new System.Drawing.Point(0, 34);
            this.radioText.Name = "radioText";
            this.radioText.Size = new System.Drawing.Size(94, 35);
            this.radioText.TabIndex = 3;
            this.radioText.Tag = "1";
            this.radioText.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.radioText.UseVisualStyleBackColor = false;
            this.radioText.Visible = false;
            this.radioText.CheckedChanged += new System.EventHandler(this.OnRadioButtonCheckedChanged);
            this.radioText.Click += new System.EventHandler(this.radioText_Click);
            this.radioText.MouseEnter += new System.EventHandler(this.OnRadioButtonMouseEnter);
            this.radioText.MouseLeave += new System.EventHandler(this.OnRadioButtonMouseLeave);
            // 
            // radioPointer
            // 
            this.radioPointer.Appearance = System.Windows.Forms.Appearance.Button;
            this.radioPointer.BackColor = System.Drawing.SystemColors.Control;
            this.radioPointer.Dock = System.Windows.Forms.DockStyle.Top;
            this.radioPointer.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.radioPointer.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.radioPointer.ImageIndex = 0;
            this.radioPointer.ImageList = this.imageList1;
            this.radioPointer.Location = new System.Drawing.Point(0, 0);
            this.radioPointer.Name = "radioPointer";
            this.radioPointer.Size = new System.Drawing.Size(94, 34);
            this.radioPointer.TabIndex = 2;
            this.radioPointer.Tag = "99";
            this.radioPointer.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.radioPointer.UseVisualStyleBackColor = false;
            this.radioPointer.Visible = false;
            this.radioPointer.CheckedChanged += new System.EventHandler(this.OnRadioButtonCheckedChanged);
            this.radioPointer.Click += new System.EventHandler(this.radioPointer_Click);
            this.radioPointer.MouseEnter += new System.EventHandler(this.OnRadioButtonMouseEnter);
            this.radioPointer.MouseLeave += new System.EventHandler(this.OnRadioButtonMouseLeave);
            // 
            // panelDesign
            // 
            this.panelDesign.BackColor = System.Drawing.Color.White;
            this.panelDesign.CurrentFactoryShape = null;
            this.panelDesign.DesignLayout = null;
            this.panelDesign.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.panelDesign.LabelFormat = null;
            this.panelDesign.Location = new System.Drawing.Point(0, 0);
            this.panelDesign.Name = "panelDesign";
            this.panelDesign.SetupLabel = null;
            this.panelDesign.Size = new System.Drawing.Size(365, 191);
            this.panelDesign.TabIndex = 1;
            this.panelDesign.ViewBorderLineFlag = true;
            this.panelDesign.ViewRulerFlag = true;
            // 
            // panelLabelEditArea
            // 
            this.panelLabelEditArea.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panelLabelEditArea.AutoScroll = true;
            this.panelLabelEditArea.BackColor = System.Drawing.Color.WhiteSmoke;
            this.panelLabelEditArea.Controls.Add(this.panelDesign);
            this.panelLabelEditArea.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.panelLabelEditArea.Location = new System.Drawing.Point(111, 4);
            this.panelLabelEditArea.Name = "panelLabelEditArea";
            this.panelLabelEditArea.Size = new System.Drawing.Size(819, 531);
            this.panelLabelEditArea.TabIndex = 2;
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.WhiteSmoke;
            this.panel1.Controls.Add(this.buttonLabelCombine);
            this.panel1.Controls.Add(this.buttonText);
            this.panel1.Controls.Add(this.buttonUserDefined);
            this.panel1.Controls.Add(this.buttonNumeric);
            this.panel1.Controls.Add(this.buttonTime);
            this.panel1.Controls.Add(this.buttonDate);
            this.panel1.Controls.Add(this.buttonLineBox);
            this.panel1.Controls.Add(this.buttonBarCode);
            this.panel1.Controls.Add(this.buttonLogo);
            this.panel1.Controls.Add(this.buttonTitle);
            this.panel1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.panel1.Location = new System.Drawing.Point(9, 4);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(94, 373);
            this.panel1.TabIndex = 21;
            // 
            // buttonText
            // 
            this.buttonText.BackImage = null;
            this.buttonText.ButtonType = Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.TypeB4;
            this.buttonText.Image = ((System.Drawing.Image)(resources.GetObject("buttonText.Image")));
            this.buttonText.Location = new System.Drawing.Point(17, 8);
            this.buttonText.Name = "buttonText";
            this.buttonText.Size = new System.Drawing.Size(62, 30);
            this.buttonText.TabIndex = 10;
            this.buttonText.Text = "Text";
            this.buttonText.UseVisualStyleBackColor = false;
            this.buttonText.Click += new System.EventHandler(this.OnButtonCheckedChanged);
            // 
            // buttonUserDefined
            // 
            this.buttonUserDefined.BackImage = null;
            this.buttonUserDefined.ButtonType = Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.TypeCE;
            this.buttonUserDefined.Image = ((System.Drawing.Image)(resources.GetObject("buttonUserDefined.Image")));
            this.buttonUserDefined.Location = new System.Drawing.Point(17, 296);
            this.buttonUserDefined.Name = "buttonUserDefined";
            this.buttonUserDefined.Size = new System.Drawing.Size(62, 30);
            this.buttonUserDefined.TabIndex = 18;
            this.buttonUserDefined.Text = "User";
            this.buttonUserDefined.UseVisualStyleBackColor = false;
            this.buttonUserDefined.Click += new System.EventHandler(this.OnButtonCheckedChanged);
            // 
            // buttonNumeric
            // 
            this.buttonNumeric.BackImage = null;
            this.buttonNumeric.ButtonType = Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.Type75;
            this.buttonNumeric.Image = ((System.Drawing.Image)(resources.GetObject("buttonNumeric.Image")));
            this.buttonNumeric.Location = new System.Drawing.Point(17, 44);
            this.buttonNumeric.Name = "buttonNumeric";
            this.buttonNumeric.Size = new System.Drawing.Size(62, 30);
            this.buttonNumeric.TabIndex = 11;
            this.buttonNumeric.Text = "Numeric";
            this.buttonNumeric.UseVisualStyleBackColor = false;
            this.buttonNumeric.Click += new System.EventHandler(this.OnButtonCheckedChanged);
            // 
            // buttonTime
            // 
            this.buttonTime.BackImage = null;
            this.buttonTime.ButtonType = Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.TypeC5;
            this.buttonTime.Image = ((System.Drawing.Image)(resources.GetObject("buttonTime.Image")));
            this.buttonTime.Location = new System.Drawing.Point(17, 260);
            this.buttonTime.Name = "buttonTime";
            this.buttonTime.Size = new System.Drawing.Size(62, 30);
            this.buttonTime.TabIndex = 17;
            this.buttonTime.Text = "Time";
            this.buttonTime.UseVisualStyleBackColor = false;
            this.buttonTime.Click += new System.EventHandler(this.OnButtonCheckedChanged);
            // 
            // buttonDate
            // 
            this.buttonDate.BackImage = null;
            this.buttonDate.ButtonType = Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.Type34;
            this.buttonDate.Image = ((System.Drawing.Image)(resources.GetObject("buttonDate.Image")));
            this.buttonDate.Location = new System.Drawing.Point(17, 80);
            this.buttonDate.Name = "buttonDate";
            this.buttonDate.Size = new System.Drawing.Size(62, 30);
            this.buttonDate.TabIndex = 12;
            this.buttonDate.Text = "Date";
            this.buttonDate.UseVisualStyleBackColor = false;
            this.buttonDate.Click += new System.EventHandler(this.OnButtonCheckedChanged);
            // 
            // buttonLineBox
            // 
            this.buttonLineBox.BackImage = null;
            this.buttonLineBox.ButtonType = Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.Type62;
            this.buttonLineBox.Image = ((System.Drawing.Image)(resources.GetObject("buttonLineBox.Image")));
            this.buttonLineBox.Location = new System.Drawing.Point(17, 224);
            this.buttonLineBox.Name = "buttonLineBox";
            this.buttonLineBox.Size = new System.Drawing.Size(62, 30);
            this.buttonLineBox.TabIndex = 16;
            this.buttonLineBox.Text = "LineBox";
            this.buttonLineBox.UseVisualStyleBackColor = false;
            this.buttonLineBox.Click += new System.EventHandler(this.OnButtonCheckedChanged);
            // 
            // buttonBarCode
            // 
            this.buttonBarCode.BackImage = null;
            this.buttonBarCode.ButtonType = Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.Type0F;
            this.buttonBarCode.Image = ((System.Drawing.Image)(resources.GetObject("buttonBarCode.Image")));
            this.buttonBarCode.Location = new System.Drawing.Point(17, 116);
            this.buttonBarCode.Name = "buttonBarCode";
            this.buttonBarCode.Size = new System.Drawing.Size(62, 30);
            this.buttonBarCode.TabIndex = 13;
            this.buttonBarCode.Text = "BarCode";
            this.buttonBarCode.UseVisualStyleBackColor = false;
            this.buttonBarCode.Click += new System.EventHandler(this.OnButtonCheckedChanged);
            // 
            // buttonLogo
            // 
            this.buttonLogo.BackImage = null;
            this.buttonLogo.ButtonType = Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.Type6D;
            this.buttonLogo.Image = ((System.Drawing.Image)(resources.GetObject("buttonLogo.Image")));
            this.buttonLogo.Location = new System.Drawing.Point(17, 188);
            this.buttonLogo.Name = "buttonLogo";
            this.buttonLogo.Size = new System.Drawing.Size(62, 30);
            this.buttonLogo.TabIndex = 15;
            this.buttonLogo.Text = "Logo";
            this.buttonLogo.UseVisualStyleBackColor = false;
            this.buttonLogo.Click += new System.EventHandler(this.OnButtonCheckedChanged);
            // 
            // buttonTitle
            // 
            this.buttonTitle.BackImage = null;
            this.buttonTitle.ButtonType = Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.TypeC6;
            this.buttonTitle.Image = ((System.Drawing.Image)(resources.GetObject("buttonTitle.Image")));
            this.buttonTitle.Location = new System.Drawing.Point(17, 152);
            this.buttonTitle.Name = "buttonTitle";
            this.buttonTitle.Size = new System.Drawing.Size(62, 30);
            this.buttonTitle.TabIndex = 14;
            this.buttonTitle.Text = "Title";
            this.buttonTitle.UseVisualStyleBackColor = false;
            this.buttonTitle.Click += new System.EventHandler(this.OnButtonCheckedChanged);
            // 
            // buttonLabelCombine
            // 
            this.buttonLabelCombine.BackImage = null;
            this.buttonLabelCombine.ButtonType = Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.TypeF9;
            this.buttonLabelCombine.Image = ((System.Drawing.Image)(resources.GetObject("buttonLabelCombine.Image")));
            this.buttonLabelCombine.ImageSize = new System.Drawing.Size(62, 30);
            this.buttonLabelCombine.Location = new System.Drawing.Point(17, 332);
            this.buttonLabelCombine.Name = "buttonLabelCombine";
            this.buttonLabelCombine.Size = new System.Drawing.Size(62, 30);
            this.buttonLabelCombine.TabIndex = 19;
            this.buttonLabelCombine.Text = "LabelCombine";
            this.buttonLabelCombine.UseVisualStyleBackColor = false;
            this.buttonLabelCombine.Click += new System.EventHandler(this.OnButtonCheckedChanged);
            // 
            // EditLabel
            // 
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(926, 533);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.panelLabelEditArea);
            this.Controls.Add(this.panelControl);
            this.Font = new System.Drawing.Font("Tahoma", 9F);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.Name = "EditLabel";
            this.ShowInTaskbar = false;
            this.Text = "Label Edit : ";
            this.Activated += new System.EventHandler(this.EditLabel_Activated);
            this.Closing += new System.ComponentModel.CancelEventHandler(this.EditLabel_Closing);
            this.Deactivate += new System.EventHandler(this.EditLabel_Deactivate);
            this.Load += new System.EventHandler(this.EditLabel_Load);
            this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.EditLabel_KeyUp);
            this.panelControl.ResumeLayout(false);
            this.panelLabelEditArea.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

		}
		/// <summary>
		/// KeyPreview is set in InitializeComponent, so this handler sees key releases before the
		/// focused child control does.
		/// </summary>
		private void EditLabel_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// Key releases with Shift held are swallowed here.
			if(e.Shift)
			{
				e.Handled = true;
				return;
			}

			// Key value 9 is Tab; after focus moves, the status bar is refreshed with no selected
			// item.
			if(e.KeyValue == 9)
			{
				panelDesign.RefreshStatusBar(null);
			}
		}

		/// <summary>
		/// Expects model nodes tagged with SlpScaleModel, their children tagged with
		/// ViewLibraryImages, and label entries tagged with SlpLabelFormat. A node with another tag
		/// type makes a cast throw, which the catch turns into ERR_DATA_CONFIG_FILE.
		/// </summary>
		private SlpErrCode UpdateTreeView(TreeView treeView)
		{
			SlpErrCode  nErrorCode = SlpErrCode.ERR_NONE;
			int			iFormatNo = 0, iformat_index;

			try
			{
				foreach(TreeNode model_node in treeView.Nodes)
				{
					// Only the model node whose tag equals the label's scale model is searched,
					// then its Label library node, for the entry with this format number.
					if(panelDesign.LabelFormat.m_nModel == (SlpScaleModel)model_node.Tag)
					{
						foreach(TreeNode label_node in model_node.Nodes)
						{
							if((LibraryManager.ViewLibraryImages)label_node.Tag == LibraryManager.ViewLibraryImages.Label)
							{
								// GetNodeCount(false) counts only direct children, so nested nodes
								// under a label entry are not searched.
								for(iformat_index=0;iformat_index<label_node.GetNodeCount(false);iformat_index++)
								{
									SlpLabelFormat format = (SlpLabelFormat)label_node.Nodes[iformat_index].Tag;
									iFormatNo = panelDesign.LabelFormat.m_Header.m_nFormatNo;
									if(format.m_Header.m_nFormatNo == iFormatNo)
									{
										// The first matching node is renamed and re-tagged with
										// the live label format, and the method returns. If no
										// node matches, nothing changes and ERR_NONE is returned.
										label_node.Nodes[iformat_index].Text = string.Format(LibraryManager.FORMAT_TITLE,
											iFormatNo, this.panelDesign.LabelFormat.m_sLabelName);
										// Re-tagging means later reads of this node get the edited
										// format object rather than the one the tree held before.
										label_node.Nodes[iformat_index].Tag = panelDesign.LabelFormat;
										return nErrorCode;
									}
								}
							}
						}
					}
				}
			}
			catch(Exception ex)
			{
				// Any exception while walking the tree is shown to the user and reported as a data
				// config file error rather than thrown.
				ClientUtils.ShowErrorMessage(SlpErrCode.ERR_DATA_CONFIG_FILE, ex.Message);
				nErrorCode = SlpErrCode.ERR_DATA_CONFIG_FILE;
			}

			return nErrorCode;
		}

		/// <summary>
		/// Buttons are only ever made visible here, never hidden, so running this twice would add
		/// their heights to the panel again.
		/// </summary>
		private void RefreshRadioButton()
		{
			// The panel grows by each shown button's height from a base of 5. For example, three
			// 34-pixel buttons give 5 + 102 = 107.
			panelControl.Height = 5;
			foreach(RadioButton radioButton in panelControl.Controls)
			{
				// The tag is a string set in the designer; a tag that is not an integer would make
				// Convert.ToInt32 throw.
				int nButtonIndex = Convert.ToInt32(radioButton.Tag);
				// Only tags 0 to 10 map to item types; the pointer, RegCode and Graph buttons
				// carry tag 99, so they are never shown by this loop.
				if(nButtonIndex >= 0 && nButtonIndex < 11)
				{
					// A button becomes visible for the first unit type whose item type matches its
					// tag. Item types that are not ID-specific show it at once. Otherwise at least
					// one print ID must list the unit's default code. The outer break stops at the
					// first match, shown or not.
					foreach( SlpUnitType unitType in m_SlpSetupLabel.m_aUnitTypes)
					{
						if(nButtonIndex == (int)unitType.m_nItemType)
						{
							if(m_SlpLabelFormat.IsNonIdSpecificItemType(unitType.m_nItemType))
							{
								radioButton.Visible				= true;
								panelControl.Height = panelControl.Height + radioButton.Height;
								break;
							}

							// An ID-specific item type is shown only if some print ID lists the
							// unit's default code; if none does, the button stays hidden.
							foreach(SlpPrintID oPrintId in m_SlpSetupLabel.m_aPrintIDs)
							{
								if(oPrintId.m_aDefaultItemTypeList.Contains(unitType.m_nDefaultCode))
								{
									radioButton.Visible  = true;
									panelControl.Height = panelControl.Height + radioButton.Height;
									break;
								}
							}
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Public so the label can be reloaded into the design panel; it also replaces the window
		/// caption with the label name.
		/// </summary>
		public void RefreshLabelData()
		{	
			SlpLabelHeader header = m_SlpLabelFormat.m_Header;

			m_nLabelFormatNo = header.m_nFormatNo;
			this.Text = m_SlpLabelFormat.m_sLabelName;

			panelDesign.m_SlpClient = m_SlpClient;
			// The active title list is rebuilt from the design panel before the format is assigned
			// to it, so the panel starts from titles it reports as in use.
			m_SlpLabelFormat.m_aTitles = panelDesign.GetActiveTextIdList(m_SlpLabelFormat);
			panelDesign.LabelFormat = m_SlpLabelFormat;
			panelDesign.SetupLabel = this.m_SlpSetupLabel;
			// The layout takes the label size from the header, so header width and height drive
			// the design surface dimensions.
			panelDesign.DesignLayout = new Layout(header.m_nWidth, header.m_nHeight, 
				m_SlpLabelFormat.m_sLabelName);
			// Sizing data is set before InitPanelDesign so the panel initialises against the new
			// layout.
			panelDesign.SetSizeData();
			panelDesign.InitPanelDesign();
		}

		# region Event Handlers

		private void EditLabel_Load(object sender, System.EventArgs e)
		{
			// Gives the design panel a back reference to this window before any label data is
			// pushed into it.
			panelDesign.m_Owner			= this;
			// Order matters: RefreshLabelData sets the layout and size of panelDesign, which
			// RefreshRadioButton and ResetFormSize then rely on.
			RefreshLabelData();
			RefreshRadioButton();

			// Casts ParentForm to ConfigManager, so the form must be hosted in that window when it
			// loads.
			RefreshMenuToolbar();
			// Without update permission on the menu text table, the field palette is disabled and
			// the design panel is made read-only, though the window still opens for viewing.
			if(!m_SlpClient.m_UserSettings.m_aDataPermissions.GetSetting((int)SlpDataTableId.SUP_MENU_MENU_TXT))
			{
				this.panelControl.Enabled = false;
				this.panelDesign.m_bCanUpdate = false;
			}

			ResetFormSize();
			if(m_SlpLabelFormat != null)
			{
				// The clone is the only snapshot the "No" branch in EditLabel_Closing can restore
				// from. If m_SlpLabelFormat were null here, that branch would fail, because
				// m_tmplabelFormat stays null.
				this.m_tmplabelFormat = m_SlpLabelFormat.Clone();
			}
		}

		/// <summary>
		/// Unlike EditLabel_Deactivate, this does not check for a missing host; ParentForm must be
		/// a ConfigManager. With the designer's 365 by 191 panel inside the edit area at (111, 4),
		/// the final size is 488 by 227 (476 + 12, 195 + 32).
		/// </summary>
		private void ResetFormSize()
		{
			// Get nessary width and height.
			int	scrWidth, wdtNeeded1, hgtNeeded1, hgtNeeded2;
			int	wdtNeeded,  hgtNeeded;
			int	locy, locx;
			
			ConfigManager main = (ConfigManager)this.ParentForm;
			
			// The width is capped at the host's client width less 25, and the height at its client
			// height less the rebar and any visible status bar. The size set just below is then
			// replaced by one derived only from the design panel, plus 12 and 32 for the frame.
			scrWidth	= main.ClientSize.Width			 - 25;
			hgtNeeded1	= main.ClientSize.Height - main.reBar1.Height;
			if(main.statusBar.Visible) hgtNeeded1 -= main.statusBar.Height;
			// The 20 and 30 add margins around the palette and design panel widths.
			wdtNeeded1 = panelControl.Width + 20 + panelDesign.Width + 30;
			if(panelControl.Bottom > panelDesign.Bottom)
				hgtNeeded2 = panelControl.Bottom + 50;
			else
				hgtNeeded2 = panelDesign.Bottom + 50;

			
			// Both picks take the smaller value, so the window is never sized beyond the host's
			// usable client area in this first pass.
			wdtNeeded = 	scrWidth<wdtNeeded1 ? scrWidth: wdtNeeded1;

			hgtNeeded =	hgtNeeded1 < hgtNeeded2 ? hgtNeeded1: hgtNeeded2;
			this.Size = new System.Drawing.Size(wdtNeeded - 5, hgtNeeded - 5);
			locy = this.panelLabelEditArea.Location.Y + this.panelDesign.Size.Height;
			locx = this.panelLabelEditArea.Location.X + this.panelDesign.Size.Width;
			this.Size = new Size(locx + 12,
				locy + 32);
		}

		/// <summary>
		/// Called once on load; DoActiveMenuToolBar repeats the menu part on each activation but
		/// does not touch the toolbar check marks.
		/// </summary>
		private void RefreshMenuToolbar()
		{
			ConfigManager	main = (ConfigManager)this.ParentForm;
			bool[] tmp = m_SlpLabelFormat.m_aDispSubLabels;

			main.menuViewUnitList1.Enabled		= true;
			// Field editing is enabled only for the 8210 model, WM4000 models, or FTP
			// communications. The same rule is repeated in DoActiveMenuToolBar, so both places
			// must change together.
			if(m_SlpLabelFormat.m_nModel == SlpScaleModel.SCALE_MODEL_8210 || 
			   Teltavik.Slp.Utils.SlpUtils.IsFTPComms()||
			   Teltavik.Slp.Utils.SlpUtils.IsWm4000(m_SlpLabelFormat.m_nModel))
			{
				main.menuEditField.Enabled	= true;
			}
			else
			{
				main.menuEditField.Enabled	= false;
			}

			main.menuEditProperty.Enabled		= true;
			main.menuDisableField.Enabled		= false;
			main.menuEditDisabled.Enabled		= true;
			main.menuDumpLblContent1.Enabled	= true;

			// Each of the first toolbar items is checked when the sub-label flag at its index is
			// true.
			foreach(ToolBarItem item in main.toolBarEx2.Items)
			{
				// Only the first eight toolbar items (index 0 to 7) mirror the sub-label display
				// flags. The loop stops at the first item past that, so m_aDispSubLabels needs at
				// least eight entries.
				if(item.Index > 7)
				{
					return;
				}
				if(tmp[item.Index])
				{
					item.Checked = (true);
				}
				else
				{
					item.Checked = (false);
				}
			}
		}

		/// <summary>
		/// Runs for every close attempt, and asks only when the design panel reports a
		/// modification.
		/// </summary>
		private void EditLabel_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{ 
			if(panelDesign.m_bIsModified)
			{
				DialogResult dlgResult = MessageBox.Show(Resource.ResourceManage.GetString("MsgSaveChanges"), 
					Teltavik.Slp.SlpApp.theApp.sSoftName,
					System.Windows.Forms.MessageBoxButtons.YesNoCancel);
				if (dlgResult == DialogResult.Yes)
				{
					// Saving hands the live, edited format object to the library manager and lets
					// the close go ahead.
					m_LibraryManager.OnLabelUpdated(m_SlpLabelFormat);
					e.Cancel = false;
				}
				else if (dlgResult == DialogResult.No)
				{
					// Declining the save copies each field back from the clone taken at load, so
					// the label object the caller holds returns to its loaded state. Any field
					// added to the label format must also be restored here, or edits to it survive
					// a "No".
					m_SlpLabelFormat.m_aDispSubLabels  = m_tmplabelFormat.m_aDispSubLabels;
					m_SlpLabelFormat.m_aUnits          = m_tmplabelFormat.m_aUnits;
					m_SlpLabelFormat.m_aSubLabelNames  = m_tmplabelFormat.m_aSubLabelNames;
					m_SlpLabelFormat.m_aTitles         = m_tmplabelFormat.m_aTitles;
					m_SlpLabelFormat.m_BmpOffset       = m_tmplabelFormat.m_BmpOffset;
					m_SlpLabelFormat.m_BmpSize          = m_tmplabelFormat.m_BmpSize;
					m_SlpLabelFormat.m_Grid             = m_tmplabelFormat.m_Grid;
					m_SlpLabelFormat.m_Header           = m_tmplabelFormat.m_Header;
					m_SlpLabelFormat.m_LabelOrigin      = m_tmplabelFormat.m_LabelOrigin;
					m_SlpLabelFormat.m_nBkgImage        = m_tmplabelFormat.m_nBkgImage;
					m_SlpLabelFormat.m_sLabelName       = m_tmplabelFormat.m_sLabelName;
				}
				else
				{
					// Cancel keeps the window open with the edits intact. When nothing is modified
					// the form closes without asking.
					e.Cancel = true;
				}
			}
		}

		/// <summary>
		/// Each radio handler builds a new factory for a single item type and installs it on the
		/// design panel; OnButtonCheckedChanged repeats the same mapping for the visible buttons.
		/// </summary>
		private void radioPointer_Click(object sender, System.EventArgs e)
		{
			// The pointer button sets a null factory, so clicks on the design select items instead
			// of placing new ones.
			BaseFactory factory = new FactoryNull(panelDesign);
			panelDesign.CurrentFactoryShape = factory;
		}

		private void radioText_Click(object sender, System.EventArgs e)
		{
			BaseFactory factory = new FactoryText(panelDesign, SlpItemType.FixedText);
			panelDesign.CurrentFactoryShape = factory;
		}
	
		private void radioNumeric_Click(object sender, System.EventArgs e)
		{
			BaseFactory factory = new FactoryText(panelDesign, SlpItemType.Numeric);
			panelDesign.CurrentFactoryShape = factory;
		}

		private void radioTitle_Click(object sender, System.EventArgs e)
		{
			BaseFactory factory = new FactoryText(panelDesign, SlpItemType.ITEM_TYPE_TITLE);
			panelDesign.CurrentFactoryShape = factory;
		}

		private void radioDate_Click(object sender, System.EventArgs e)
		{
			BaseFactory factory = new FactoryText(panelDesign, SlpItemType.ITEM_TYPE_PRINT_TIME);
			panelDesign.CurrentFactoryShape = factory;
		}

		private void radioBarCode_Click(object sender, System.EventArgs e)
		{
			BaseFactory factory = new FactoryText(panelDesign, SlpItemType.Barcode);
			panelDesign.CurrentFactoryShape = factory;
		}

		private void radioLogo_Click(object sender, System.EventArgs e)
		{
			BaseFactory factory = new FactoryText(panelDesign, SlpItemType.ITEM_TYPE_LOGO_NUMBER);
			panelDesign.CurrentFactoryShape = factory;
		}

		private void radioLineBox_Click(object sender, System.EventArgs e)
		{
			BaseFactory factory = new FactoryText(panelDesign, SlpItemType.Line);
			panelDesign.CurrentFactoryShape = factory;
		}

		private void radioTime_Click(object sender, System.EventArgs e)
		{
			BaseFactory factory = new FactoryText(panelDesign, SlpItemType.Time);
			panelDesign.CurrentFactoryShape = factory;
		}

		private void radioUserDefined_Click(object sender, System.EventArgs e)
		{
			BaseFactory factory = new FactoryText(panelDesign, SlpItemType.UserDefined);
			panelDesign.CurrentFactoryShape = factory;
		}

		/// <summary>
		/// Activation re-applies the host menus each time, since other child windows can change
		/// them while this one is inactive.
		/// </summary>
		private void EditLabel_Activated(object sender, System.EventArgs e)
		{
			DoActiveMenuToolBar();
		}

		/// <summary>
		/// The host's menu and toolbar state is fixed for label editing each time this runs,
		/// overriding whatever another window left.
		/// </summary>
		private void DoActiveMenuToolBar()
		{
			// Send is offered only on the master window, and only when the client supports both
			// sending and updating the menu text table.
			bool bEnabled = this.m_SlpClient.IsOperationSupported(SlpOperationId.SUP_OPERATION_SEND) &&
				this.m_SlpClient.IsDataUpdateSupported(SlpDataTableId.SUP_MENU_MENU_TXT);
			ConfigManager	main = (ConfigManager)this.ParentForm;

			main.menuViewUnitList1.Enabled		= true;
			if(m_SlpLabelFormat.m_nModel == SlpScaleModel.SCALE_MODEL_8210 || 
				Teltavik.Slp.Utils.SlpUtils.IsFTPComms()||
				Teltavik.Slp.Utils.SlpUtils.IsWm4000(m_SlpLabelFormat.m_nModel))
			{
				main.menuEditField.Enabled	= true;
			}
			else
			{
				main.menuEditField.Enabled	= false;
			}

			main.menuEditProperty.Enabled		= true;
			main.menuDisableField.Enabled		= false;
			main.menuEditDisabled.Enabled		= true;
			main.menuDumpLblContent1.Enabled	= true;

			// Creating or editing labels and logos from the toolbar is switched off while a label
			// editor is active; only the unit list stays available.
			main.toolBarNewLabel.Enabled	= false;
			main.toolBarEditLabel.Enabled	= false;
			main.toolBarListUnit.Enabled	= true;
			main.toolBarNewLogo.Enabled	= false;
			main.toolBarEditLogo.Enabled	= false;
			main.toolBarListLogo.Enabled	= false;
			if(m_bMaster)
				main.toolBarSend.Enabled		= bEnabled;
			else
				main.toolBarSend.Enabled		= false;
			main.toolBarEx2.Enabled = true;
			// Every item of the second toolbar is enabled; their checked state is left as
			// RefreshMenuToolbar set it.
			foreach(ToolBarItem toolbar in main.toolBarEx2.Items)
			{
				toolbar.Enabled = true;
			}

			// Only the Edit menu is shown while this window is active; the Insert, Label, Logo and
			// Titles menus are hidden.
			main.menuItemEdit.Visible = true;
			main.menuItemInsert.Visible = false;
			main.menuItemLabel.Visible = false;
			main.menuItemLogo.Visible = false;
			main.menuItemTitles.Visible = false;
		}

		/// <summary>
		/// A checked button keeps the pressed colour on hover, so the selection stays visible;
		/// unchecked ones get the hover colour.
		/// </summary>
		private void OnRadioButtonMouseEnter(object sender, System.EventArgs e)
		{
			if(sender is RadioButton)
			{
				RadioButton rad = (RadioButton)sender;
				if(rad.Checked)
					rad.BackColor = ColorUtil.VSNetPressedColor;
				else
					rad.BackColor = ColorUtil.VSNetSelectionColor;
			}
		}

		/// <summary>
		/// Leaving restores the plain control colour unless the button is the checked one.
		/// </summary>
		private void OnRadioButtonMouseLeave(object sender, System.EventArgs e)
		{
			if(sender is RadioButton)
			{
				RadioButton rad = (RadioButton)sender;
				if(rad.Checked)
					rad.BackColor = ColorUtil.VSNetPressedColor;
				else
					rad.BackColor = SystemColors.Control;
			}
		}

		/// <summary>
		/// Keeps the colours in step when checking moves from one radio button to another without a
		/// mouse event.
		/// </summary>
		private void OnRadioButtonCheckedChanged(object sender, System.EventArgs e)
		{
			if(sender is RadioButton)
			{
				RadioButton rad = (RadioButton)sender;
				if(rad.Checked)
					rad.BackColor = ColorUtil.VSNetPressedColor;
				else
					rad.BackColor = SystemColors.Control;
			}
		}

		private void EditLabel_Deactivate(object sender, System.EventArgs e)
		{
			ConfigManager	main = (ConfigManager)this.ParentForm;
			// ParentForm is null when the form has no container, so the status bar is only reset
			// when a host exists.
			if(main == null) return;

			main.statusBar.Text = Resource.ResourceManage.GetString("MsgStatusBarReady");
		}


		/// <summary>
		/// Wired to each button's Click event despite its name; it highlights the clicked button
		/// and selects the matching factory. A button whose Name matches none of the branches is
		/// still highlighted but leaves the current factory unchanged.
		/// </summary>
		private void OnButtonCheckedChanged(object sender, System.EventArgs e)
		{
			if(sender is ButtonEx)
			{
				ButtonEx btnEx = (ButtonEx)sender;
				btnEx.BaseColor = Color.Blue;
				// Only one palette button stays highlighted: the newly clicked one turns blue and
				// the previous one goes back to white.
				if(oldClickbtnEx != null && oldClickbtnEx != btnEx)
				{
					this.oldClickbtnEx.BaseColor= Color.White;
				}
				oldClickbtnEx = btnEx;

				// Buttons are told apart by Name, so renaming a button in the designer breaks its
				// mapping to an item type.
				if(btnEx.Name == this.buttonText.Name)
				{
					BaseFactory factory = new FactoryText(panelDesign, SlpItemType.FixedText);
					panelDesign.CurrentFactoryShape = factory;
				}
				else if(btnEx.Name == this.buttonNumeric.Name)
				{
					BaseFactory factory = new FactoryText(panelDesign, SlpItemType.Numeric);
					panelDesign.CurrentFactoryShape = factory;
				}
				else if(btnEx.Name == this.buttonDate.Name)
				{
					// The Date button creates a print-time item, the same type the hidden Date
					// radio uses.
					BaseFactory factory = new FactoryText(panelDesign, SlpItemType.ITEM_TYPE_PRINT_TIME);
					panelDesign.CurrentFactoryShape = factory;
				}
				else if(btnEx.Name == this.buttonBarCode.Name)
				{
					BaseFactory factory = new FactoryText(panelDesign, SlpItemType.Barcode);
					panelDesign.CurrentFactoryShape = factory;
				}
				else if(btnEx.Name == this.buttonTitle.Name)
				{
					BaseFactory factory = new FactoryText(panelDesign, SlpItemType.ITEM_TYPE_TITLE);
					panelDesign.CurrentFactoryShape = factory;
				}
				else if(btnEx.Name == this.buttonLogo.Name)
				{
					BaseFactory factory = new FactoryText(panelDesign, SlpItemType.ITEM_TYPE_LOGO_NUMBER);
					panelDesign.CurrentFactoryShape = factory;
				}
				else if(btnEx.Name == this.buttonLineBox.Name)
				{
					BaseFactory factory = new FactoryText(panelDesign, SlpItemType.Line);
					panelDesign.CurrentFactoryShape = factory;
				}
				else if(btnEx.Name == this.buttonTime.Name)
				{
					BaseFactory factory = new FactoryText(panelDesign, SlpItemType.Time);
					panelDesign.CurrentFactoryShape = factory;
				}
				else if(btnEx.Name == this.buttonUserDefined.Name)
				{
					BaseFactory factory = new FactoryText(panelDesign, SlpItemType.UserDefined);
					panelDesign.CurrentFactoryShape = factory;
				}
				else if(btnEx.Name == this.buttonLabelCombine.Name)
				{
					// The LabelCombine button places a label-name item.
					BaseFactory factory = new FactoryText(panelDesign, SlpItemType.ITEM_TYPE_LABELNAME);
					panelDesign.CurrentFactoryShape = factory;
				}

			}
		}

		#endregion

	}
}
