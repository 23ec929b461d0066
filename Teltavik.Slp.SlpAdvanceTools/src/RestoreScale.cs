/*
 * Shows a modal dialog in which the user picks which categories of scale data to restore, and
 * returns the picks as codes in the public aCheckNum list. The caller sets m_nModel, and m_bIsUni3
 * for the tab-page models, before the form loads. Load then selects standard restore and builds a
 * layout for the model: either it shows and labels a run of the 34 designer check boxes, or it
 * replaces them with a TabEx of generated check boxes, each tagged with a ScaleReceiveID. The
 * three radio buttons choose standard restore, full restore or custom selection; the two preset
 * modes disable Select All and Clear All, and custom mode turns them back on. The init, mode,
 * select, clear and read-back dispatchers all test the model in the same order, so each model
 * stays with one family of helpers. When OK is clicked, the ticked boxes are turned into that
 * model's codes and appended to aCheckNum before the dialog closes.
 */
#define TRACE
using Teltavik.Slp.Resource;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Setup;
using Teltavik.Slp.Utils;
using Teltavik.Slp.UI.WinControls;
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Teltavik.Slp.SlpAdvanceTools
{
	/// <summary>
	/// Summary description for RestoreScale.
	/// </summary>
	public class RestoreScale : FormEx
	{
		/// <summary>
		/// groupBox1 holds the three mode radio buttons and the Select All and Clear All buttons,
		/// and it stays on the form for every model. groupBox2 holds all 34 designer check boxes.
		/// It is emptied and removed when a tab-page layout is built, so its boxes matter only for
		/// the fixed-layout models.
		/// </summary>
		private GroupBoxEx groupBox1;
		private GroupBoxEx groupBox2;
		/// <summary>
		/// radioButton1 selects standard restore (DoMode1) and radioButton2 selects full restore
		/// (DoMode2). radioButton3 selects custom mode, which runs DoMode1 and then re-enables
		/// Select and Clear. The three share groupBox1, so checking one unchecks the others, and
		/// one change raises CheckedChanged on two buttons.
		/// </summary>
		private RadioButtonEx radioButton1;
		private RadioButtonEx radioButton2;
		private RadioButtonEx radioButton3;
		/// <summary>
		/// buttonOK carries DialogResult.OK, so the dialog closes with OK after its Click handler
		/// has filled aCheckNum. buttonCancel carries DialogResult.Cancel and has no handler, so
		/// cancelling adds nothing to aCheckNum.
		/// </summary>
		private ButtonEx buttonOK;
		private ButtonEx buttonCancel;
		private ButtonEx buttonSelect;
		private ButtonEx buttonClear;
		/// <summary>
		/// The designer check boxes form a grid with rows about 25 pixels apart, starting at y=21.
		/// checkBox1 to checkBox10 sit in the column at x=24, checkBox11 to 20 at x=306, checkBox21
		/// to 30 at x=588, and checkBox31 to 34 in the top four rows at x=870. All start hidden.
		/// Each fixed-layout Initial method shows a run that starts at checkBox1, so a box's number
		/// fixes both its place on screen and the code its model returns for it.
		/// </summary>
		private CheckBoxEx checkBox30;
		private CheckBoxEx checkBox20;
		private CheckBoxEx checkBox10;
		private CheckBoxEx checkBox29;
		private CheckBoxEx checkBox19;
		private CheckBoxEx checkBox9;
		private CheckBoxEx checkBox28;
		private CheckBoxEx checkBox18;
		private CheckBoxEx checkBox8;
		private CheckBoxEx checkBox27;
		private CheckBoxEx checkBox17;
		private CheckBoxEx checkBox7;
		private CheckBoxEx checkBox26;
		private CheckBoxEx checkBox16;
		private CheckBoxEx checkBox6;
		private CheckBoxEx checkBox25;
		private CheckBoxEx checkBox15;
		private CheckBoxEx checkBox5;
		private CheckBoxEx checkBox34;
		private CheckBoxEx checkBox24;
		private CheckBoxEx checkBox14;
		private CheckBoxEx checkBox4;
		private CheckBoxEx checkBox33;
		private CheckBoxEx checkBox23;
		private CheckBoxEx checkBox13;
		private CheckBoxEx checkBox3;
		private CheckBoxEx checkBox32;
		private CheckBoxEx checkBox22;
		private CheckBoxEx checkBox12;
		private CheckBoxEx checkBox2;
		private CheckBoxEx checkBox31;
		private CheckBoxEx checkBox21;
		private CheckBoxEx checkBox11;
		private CheckBoxEx checkBox1;
		/// <summary>
		/// Holds the selected category codes after OK. The value type depends on the model: one
		/// enum type per fixed-layout model, and ints from ScaleReceiveID for tab-page models.
		/// </summary>
		public ArrayList aCheckNum = new System.Collections.ArrayList();
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// This must be set before the form loads, because every layout and mode dispatch branches
		/// on it.
		/// </summary>
		public SlpScaleModel m_nModel;
		/// <summary>
		/// Only affects the tab-page models. It must be set before load to change which receive IDs
		/// are offered.
		/// </summary>
		public bool m_bIsUni3 = false;
		/// <summary>
		/// The constructor builds and localizes only the static controls. The model-specific layout
		/// waits for Load, so m_nModel and m_bIsUni3 can be set on the new instance any time before
		/// the dialog is shown.
		/// </summary>
		public RestoreScale()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// This runs after InitializeComponent so that designer text is replaced by localized
			// text. Boxes labelled later in the Initial* methods are localized separately.
			ResourceManage.ChangeControlText(Controls);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only managed components are released when disposing. The base class handles the
			// window handle either way.
			if( disposing )
			{
				// InitializeComponent never assigns components, so it is still null here. The
				// check keeps Dispose from calling through a null reference.
				if(components != null)
				{
					components.Dispose();
				}
			}
			// When disposing is true, the form's Dispose also disposes the controls still in its
			// Controls collection. That includes a TabEx added by IniCheckBoxPage.
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RestoreScale));
			this.groupBox1 = new Teltavik.Slp.UI.WinControls.GroupBoxEx();
			this.buttonClear = new Teltavik.Slp.UI.WinControls.ButtonEx();
			this.buttonSelect = new Teltavik.Slp.UI.WinControls.ButtonEx();
			this.radioButton3 = new Teltavik.Slp.UI.WinControls.RadioButtonEx();
			this.radioButton2 = new Teltavik.Slp.UI.WinControls.RadioButtonEx();
			this.radioButton1 = new Teltavik.Slp.UI.WinControls.RadioButtonEx();
			this.groupBox2 = new Teltavik.Slp.UI.WinControls.GroupBoxEx();
			this.checkBox30 = new Teltavik.Slp.UI.WinControls.CheckBoxEx();
			this.checkBox20 = new Teltavik.Slp.UI.WinControls.CheckBoxEx();
			this.checkBox10 = new Teltavik.Slp.UI.WinControls.CheckBoxEx();
			this.checkBox29 = new Teltavik.Slp.UI.WinControls.CheckBoxEx();
			this.checkBox19 = new Teltavik.Slp.UI.WinControls.CheckBoxEx();
			this.checkBox9 = new Teltavik.Slp.UI.WinControls.CheckBoxEx();
			this.checkBox28 = new Teltavik.Slp.UI.WinControls.CheckBoxEx();
			this.checkBox18 = new Teltavik.Slp.UI.WinControls.CheckBoxEx();
			this.checkBox8 = new Teltavik.Slp.UI.WinControls.CheckBoxEx();
			this.checkBox27 = new Teltavik.Slp.UI.WinControls.CheckBoxEx();
			this.checkBox17 = new Teltavik.Slp.UI.WinControls.CheckBoxEx();
			this.checkBox7 = new Teltavik.Slp.UI.WinControls.CheckBoxEx();
			this.checkBox26 = new Teltavik.Slp.UI.WinControls.CheckBoxEx();
			this.checkBox16 = new Teltavik.Slp.UI.WinControls.CheckBoxEx();
			this.checkBox6 = new Teltavik.Slp.UI.WinControls.CheckBoxEx();
			this.checkBox25 = new Teltavik.Slp.UI.WinControls.CheckBoxEx();
			this.checkBox15 = new Teltavik.Slp.UI.WinControls.CheckBoxEx();
			this.checkBox5 = new Teltavik.Slp.UI.WinControls.CheckBoxEx();
			this.checkBox34 = new Teltavik.Slp.UI.WinControls.CheckBoxEx();
			this.checkBox24 = new Teltavik.Slp.UI.WinControls.CheckBoxEx();
			this.checkBox14 = new Teltavik.Slp.UI.WinControls.CheckBoxEx();
			this.checkBox4 = new Teltavik.Slp.UI.WinControls.CheckBoxEx();
			this.checkBox33 = new Teltavik.Slp.UI.WinControls.CheckBoxEx();
			this.checkBox23 = new Teltavik.Slp.UI.WinControls.CheckBoxEx();
			this.checkBox13 = new Teltavik.Slp.UI.WinControls.CheckBoxEx();
			this.checkBox3 = new Teltavik.Slp.UI.WinControls.CheckBoxEx();
			this.checkBox32 = new Teltavik.Slp.UI.WinControls.CheckBoxEx();
			this.checkBox22 = new Teltavik.Slp.UI.WinControls.CheckBoxEx();
			this.checkBox12 = new Teltavik.Slp.UI.WinControls.CheckBoxEx();
			this.checkBox2 = new Teltavik.Slp.UI.WinControls.CheckBoxEx();
			this.checkBox31 = new Teltavik.Slp.UI.WinControls.CheckBoxEx();
			this.checkBox21 = new Teltavik.Slp.UI.WinControls.CheckBoxEx();
			this.checkBox11 = new Teltavik.Slp.UI.WinControls.CheckBoxEx();
			this.checkBox1 = new Teltavik.Slp.UI.WinControls.CheckBoxEx();
			this.buttonOK = new Teltavik.Slp.UI.WinControls.ButtonEx();
			this.buttonCancel = new Teltavik.Slp.UI.WinControls.ButtonEx();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox1
			// 
			this.groupBox1.BackColor = System.Drawing.Color.WhiteSmoke;
			this.groupBox1.Controls.Add(this.buttonClear);
			this.groupBox1.Controls.Add(this.buttonSelect);
			this.groupBox1.Controls.Add(this.radioButton3);
			this.groupBox1.Controls.Add(this.radioButton2);
			this.groupBox1.Controls.Add(this.radioButton1);
			this.groupBox1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
			this.groupBox1.Location = new System.Drawing.Point(16, 11);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(1146, 108);
			this.groupBox1.TabIndex = 0;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Restore Mode";
			// 
			// buttonClear
			// 
			this.buttonClear.BackImage = null;
			this.buttonClear.ButtonType = Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.Clear;
			this.buttonClear.Image = ((System.Drawing.Image)(resources.GetObject("buttonClear.Image")));
			this.buttonClear.Location = new System.Drawing.Point(1067, 63);
			this.buttonClear.Name = "buttonClear";
			this.buttonClear.Size = new System.Drawing.Size(62, 30);
			this.buttonClear.TabIndex = 4;
			this.buttonClear.Text = "Clear All";
			this.buttonClear.UseVisualStyleBackColor = false;
			this.buttonClear.Click += new System.EventHandler(this.buttonClear_Click);
			// 
			// buttonSelect
			// 
			this.buttonSelect.BackImage = null;
			this.buttonSelect.ButtonType = Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.Select;
			this.buttonSelect.Image = ((System.Drawing.Image)(resources.GetObject("buttonSelect.Image")));
			this.buttonSelect.Location = new System.Drawing.Point(998, 63);
			this.buttonSelect.Name = "buttonSelect";
			this.buttonSelect.Size = new System.Drawing.Size(62, 30);
			this.buttonSelect.TabIndex = 3;
			this.buttonSelect.Text = "Select All";
			this.buttonSelect.UseVisualStyleBackColor = false;
			this.buttonSelect.Click += new System.EventHandler(this.buttonSelect_Click);
			// 
			// radioButton3
			// 
			this.radioButton3.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.radioButton3.Location = new System.Drawing.Point(24, 71);
			this.radioButton3.Name = "radioButton3";
			this.radioButton3.Size = new System.Drawing.Size(536, 22);
			this.radioButton3.TabIndex = 2;
			this.radioButton3.Text = "Custom(Select restore data below)";
			this.radioButton3.CheckedChanged += new System.EventHandler(this.radioButton3_CheckedChanged);
			// 
			// radioButton2
			// 
			this.radioButton2.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.radioButton2.Location = new System.Drawing.Point(24, 48);
			this.radioButton2.Name = "radioButton2";
			this.radioButton2.Size = new System.Drawing.Size(536, 22);
			this.radioButton2.TabIndex = 1;
			this.radioButton2.Text = "Special full restore(e.g.after replacing scale main curcuit board)";
			this.radioButton2.CheckedChanged += new System.EventHandler(this.radioButton2_CheckedChanged);
			// 
			// radioButton1
			// 
			this.radioButton1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.radioButton1.Location = new System.Drawing.Point(24, 25);
			this.radioButton1.Name = "radioButton1";
			this.radioButton1.Size = new System.Drawing.Size(536, 22);
			this.radioButton1.TabIndex = 0;
			this.radioButton1.Text = "Standard restore or scale-to-scale copy";
			this.radioButton1.CheckedChanged += new System.EventHandler(this.radioButton1_CheckedChanged);
			// 
			// groupBox2
			// 
			this.groupBox2.BackColor = System.Drawing.Color.WhiteSmoke;
			this.groupBox2.Controls.Add(this.checkBox30);
			this.groupBox2.Controls.Add(this.checkBox20);
			this.groupBox2.Controls.Add(this.checkBox10);
			this.groupBox2.Controls.Add(this.checkBox29);
			this.groupBox2.Controls.Add(this.checkBox19);
			this.groupBox2.Controls.Add(this.checkBox9);
			this.groupBox2.Controls.Add(this.checkBox28);
			this.groupBox2.Controls.Add(this.checkBox18);
			this.groupBox2.Controls.Add(this.checkBox8);
			this.groupBox2.Controls.Add(this.checkBox27);
			this.groupBox2.Controls.Add(this.checkBox17);
			this.groupBox2.Controls.Add(this.checkBox7);
			this.groupBox2.Controls.Add(this.checkBox26);
			this.groupBox2.Controls.Add(this.checkBox16);
			this.groupBox2.Controls.Add(this.checkBox6);
			this.groupBox2.Controls.Add(this.checkBox25);
			this.groupBox2.Controls.Add(this.checkBox15);
			this.groupBox2.Controls.Add(this.checkBox5);
			this.groupBox2.Controls.Add(this.checkBox34);
			this.groupBox2.Controls.Add(this.checkBox24);
			this.groupBox2.Controls.Add(this.checkBox14);
			this.groupBox2.Controls.Add(this.checkBox4);
			this.groupBox2.Controls.Add(this.checkBox33);
			this.groupBox2.Controls.Add(this.checkBox23);
			this.groupBox2.Controls.Add(this.checkBox13);
			this.groupBox2.Controls.Add(this.checkBox3);
			this.groupBox2.Controls.Add(this.checkBox32);
			this.groupBox2.Controls.Add(this.checkBox22);
			this.groupBox2.Controls.Add(this.checkBox12);
			this.groupBox2.Controls.Add(this.checkBox2);
			this.groupBox2.Controls.Add(this.checkBox31);
			this.groupBox2.Controls.Add(this.checkBox21);
			this.groupBox2.Controls.Add(this.checkBox11);
			this.groupBox2.Controls.Add(this.checkBox1);
			this.groupBox2.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
			this.groupBox2.Location = new System.Drawing.Point(16, 125);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(1146, 282);
			this.groupBox2.TabIndex = 1;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "Data to restore";
			// 
			// checkBox30
			// 
			this.checkBox30.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.checkBox30.Location = new System.Drawing.Point(588, 246);
			this.checkBox30.Name = "checkBox30";
			this.checkBox30.Size = new System.Drawing.Size(262, 23);
			this.checkBox30.TabIndex = 33;
			this.checkBox30.Visible = false;
			// 
			// checkBox20
			// 
			this.checkBox20.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.checkBox20.Location = new System.Drawing.Point(306, 246);
			this.checkBox20.Name = "checkBox20";
			this.checkBox20.Size = new System.Drawing.Size(262, 22);
			this.checkBox20.TabIndex = 32;
			this.checkBox20.Visible = false;
			// 
			// checkBox10
			// 
			this.checkBox10.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.checkBox10.Location = new System.Drawing.Point(24, 246);
			this.checkBox10.Name = "checkBox10";
			this.checkBox10.Size = new System.Drawing.Size(262, 22);
			this.checkBox10.TabIndex = 31;
			this.checkBox10.Visible = false;
			// 
			// checkBox29
			// 
			this.checkBox29.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.checkBox29.Location = new System.Drawing.Point(588, 221);
			this.checkBox29.Name = "checkBox29";
			this.checkBox29.Size = new System.Drawing.Size(262, 22);
			this.checkBox29.TabIndex = 30;
			this.checkBox29.Visible = false;
			// 
			// checkBox19
			// 
			this.checkBox19.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.checkBox19.Location = new System.Drawing.Point(306, 221);
			this.checkBox19.Name = "checkBox19";
			this.checkBox19.Size = new System.Drawing.Size(262, 22);
			this.checkBox19.TabIndex = 29;
			this.checkBox19.Visible = false;
			// 
			// checkBox9
			// 
			this.checkBox9.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.checkBox9.Location = new System.Drawing.Point(24, 221);
			this.checkBox9.Name = "checkBox9";
			this.checkBox9.Size = new System.Drawing.Size(262, 22);
			this.checkBox9.TabIndex = 28;
			this.checkBox9.Visible = false;
			// 
			// checkBox28
			// 
			this.checkBox28.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.checkBox28.Location = new System.Drawing.Point(588, 196);
			this.checkBox28.Name = "checkBox28";
			this.checkBox28.Size = new System.Drawing.Size(262, 23);
			this.checkBox28.TabIndex = 27;
			this.checkBox28.Visible = false;
			// 
			// checkBox18
			// 
			this.checkBox18.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.checkBox18.Location = new System.Drawing.Point(306, 196);
			this.checkBox18.Name = "checkBox18";
			this.checkBox18.Size = new System.Drawing.Size(262, 23);
			this.checkBox18.TabIndex = 26;
			this.checkBox18.Visible = false;
			// 
			// checkBox8
			// 
			this.checkBox8.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.checkBox8.Location = new System.Drawing.Point(24, 196);
			this.checkBox8.Name = "checkBox8";
			this.checkBox8.Size = new System.Drawing.Size(262, 23);
			this.checkBox8.TabIndex = 25;
			this.checkBox8.Visible = false;
			// 
			// checkBox27
			// 
			this.checkBox27.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.checkBox27.Location = new System.Drawing.Point(588, 171);
			this.checkBox27.Name = "checkBox27";
			this.checkBox27.Size = new System.Drawing.Size(262, 22);
			this.checkBox27.TabIndex = 24;
			this.checkBox27.Visible = false;
			// 
			// checkBox17
			// 
			this.checkBox17.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.checkBox17.Location = new System.Drawing.Point(306, 171);
			this.checkBox17.Name = "checkBox17";
			this.checkBox17.Size = new System.Drawing.Size(262, 22);
			this.checkBox17.TabIndex = 23;
			this.checkBox17.Visible = false;
			// 
			// checkBox7
			// 
			this.checkBox7.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.checkBox7.Location = new System.Drawing.Point(24, 171);
			this.checkBox7.Name = "checkBox7";
			this.checkBox7.Size = new System.Drawing.Size(262, 22);
			this.checkBox7.TabIndex = 22;
			this.checkBox7.Visible = false;
			// 
			// checkBox26
			// 
			this.checkBox26.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.checkBox26.Location = new System.Drawing.Point(588, 147);
			this.checkBox26.Name = "checkBox26";
			this.checkBox26.Size = new System.Drawing.Size(262, 21);
			this.checkBox26.TabIndex = 21;
			this.checkBox26.Visible = false;
			// 
			// checkBox16
			// 
			this.checkBox16.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.checkBox16.Location = new System.Drawing.Point(306, 147);
			this.checkBox16.Name = "checkBox16";
			this.checkBox16.Size = new System.Drawing.Size(262, 21);
			this.checkBox16.TabIndex = 20;
			this.checkBox16.Visible = false;
			// 
			// checkBox6
			// 
			this.checkBox6.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.checkBox6.Location = new System.Drawing.Point(24, 147);
			this.checkBox6.Name = "checkBox6";
			this.checkBox6.Size = new System.Drawing.Size(262, 21);
			this.checkBox6.TabIndex = 19;
			this.checkBox6.Visible = false;
			// 
			// checkBox25
			// 
			this.checkBox25.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.checkBox25.Location = new System.Drawing.Point(588, 121);
			this.checkBox25.Name = "checkBox25";
			this.checkBox25.Size = new System.Drawing.Size(262, 22);
			this.checkBox25.TabIndex = 18;
			this.checkBox25.Visible = false;
			// 
			// checkBox15
			// 
			this.checkBox15.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.checkBox15.Location = new System.Drawing.Point(306, 121);
			this.checkBox15.Name = "checkBox15";
			this.checkBox15.Size = new System.Drawing.Size(262, 22);
			this.checkBox15.TabIndex = 17;
			this.checkBox15.Visible = false;
			// 
			// checkBox5
			// 
			this.checkBox5.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.checkBox5.Location = new System.Drawing.Point(24, 121);
			this.checkBox5.Name = "checkBox5";
			this.checkBox5.Size = new System.Drawing.Size(262, 22);
			this.checkBox5.TabIndex = 16;
			this.checkBox5.Visible = false;
			// 
			// checkBox34
			// 
			this.checkBox34.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.checkBox34.Location = new System.Drawing.Point(870, 96);
			this.checkBox34.Name = "checkBox34";
			this.checkBox34.Size = new System.Drawing.Size(259, 22);
			this.checkBox34.TabIndex = 15;
			this.checkBox34.Visible = false;
			// 
			// checkBox24
			// 
			this.checkBox24.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.checkBox24.Location = new System.Drawing.Point(588, 96);
			this.checkBox24.Name = "checkBox24";
			this.checkBox24.Size = new System.Drawing.Size(262, 22);
			this.checkBox24.TabIndex = 14;
			this.checkBox24.Visible = false;
			// 
			// checkBox14
			// 
			this.checkBox14.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.checkBox14.Location = new System.Drawing.Point(306, 96);
			this.checkBox14.Name = "checkBox14";
			this.checkBox14.Size = new System.Drawing.Size(262, 22);
			this.checkBox14.TabIndex = 13;
			this.checkBox14.Visible = false;
			// 
			// checkBox4
			// 
			this.checkBox4.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.checkBox4.Location = new System.Drawing.Point(24, 96);
			this.checkBox4.Name = "checkBox4";
			this.checkBox4.Size = new System.Drawing.Size(262, 22);
			this.checkBox4.TabIndex = 12;
			this.checkBox4.Visible = false;
			// 
			// checkBox33
			// 
			this.checkBox33.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.checkBox33.Location = new System.Drawing.Point(870, 71);
			this.checkBox33.Name = "checkBox33";
			this.checkBox33.Size = new System.Drawing.Size(259, 22);
			this.checkBox33.TabIndex = 11;
			this.checkBox33.Visible = false;
			// 
			// checkBox23
			// 
			this.checkBox23.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.checkBox23.Location = new System.Drawing.Point(588, 71);
			this.checkBox23.Name = "checkBox23";
			this.checkBox23.Size = new System.Drawing.Size(262, 22);
			this.checkBox23.TabIndex = 10;
			this.checkBox23.Visible = false;
			// 
			// checkBox13
			// 
			this.checkBox13.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.checkBox13.Location = new System.Drawing.Point(306, 71);
			this.checkBox13.Name = "checkBox13";
			this.checkBox13.Size = new System.Drawing.Size(262, 22);
			this.checkBox13.TabIndex = 9;
			this.checkBox13.Visible = false;
			// 
			// checkBox3
			// 
			this.checkBox3.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.checkBox3.Location = new System.Drawing.Point(24, 71);
			this.checkBox3.Name = "checkBox3";
			this.checkBox3.Size = new System.Drawing.Size(262, 22);
			this.checkBox3.TabIndex = 8;
			this.checkBox3.Visible = false;
			// 
			// checkBox32
			// 
			this.checkBox32.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.checkBox32.Location = new System.Drawing.Point(870, 46);
			this.checkBox32.Name = "checkBox32";
			this.checkBox32.Size = new System.Drawing.Size(259, 22);
			this.checkBox32.TabIndex = 7;
			this.checkBox32.Visible = false;
			// 
			// checkBox22
			// 
			this.checkBox22.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.checkBox22.Location = new System.Drawing.Point(588, 46);
			this.checkBox22.Name = "checkBox22";
			this.checkBox22.Size = new System.Drawing.Size(262, 22);
			this.checkBox22.TabIndex = 6;
			this.checkBox22.Visible = false;
			// 
			// checkBox12
			// 
			this.checkBox12.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.checkBox12.Location = new System.Drawing.Point(306, 46);
			this.checkBox12.Name = "checkBox12";
			this.checkBox12.Size = new System.Drawing.Size(262, 22);
			this.checkBox12.TabIndex = 5;
			this.checkBox12.Visible = false;
			// 
			// checkBox2
			// 
			this.checkBox2.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.checkBox2.Location = new System.Drawing.Point(24, 46);
			this.checkBox2.Name = "checkBox2";
			this.checkBox2.Size = new System.Drawing.Size(262, 22);
			this.checkBox2.TabIndex = 4;
			this.checkBox2.Visible = false;
			// 
			// checkBox31
			// 
			this.checkBox31.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.checkBox31.Location = new System.Drawing.Point(870, 21);
			this.checkBox31.Name = "checkBox31";
			this.checkBox31.Size = new System.Drawing.Size(259, 22);
			this.checkBox31.TabIndex = 3;
			this.checkBox31.Visible = false;
			// 
			// checkBox21
			// 
			this.checkBox21.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.checkBox21.Location = new System.Drawing.Point(588, 21);
			this.checkBox21.Name = "checkBox21";
			this.checkBox21.Size = new System.Drawing.Size(262, 22);
			this.checkBox21.TabIndex = 2;
			this.checkBox21.Visible = false;
			// 
			// checkBox11
			// 
			this.checkBox11.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.checkBox11.Location = new System.Drawing.Point(306, 21);
			this.checkBox11.Name = "checkBox11";
			this.checkBox11.Size = new System.Drawing.Size(262, 22);
			this.checkBox11.TabIndex = 1;
			this.checkBox11.Visible = false;
			// 
			// checkBox1
			// 
			this.checkBox1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.checkBox1.Location = new System.Drawing.Point(24, 21);
			this.checkBox1.Name = "checkBox1";
			this.checkBox1.Size = new System.Drawing.Size(262, 22);
			this.checkBox1.TabIndex = 0;
			this.checkBox1.Visible = false;
			// 
			// buttonOK
			// 
			this.buttonOK.BackImage = null;
			this.buttonOK.ButtonType = Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.OK;
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Image = ((System.Drawing.Image)(resources.GetObject("buttonOK.Image")));
			this.buttonOK.Location = new System.Drawing.Point(521, 459);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(62, 30);
			this.buttonOK.TabIndex = 2;
			this.buttonOK.Text = "OK";
			this.buttonOK.UseVisualStyleBackColor = false;
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.BackImage = null;
			this.buttonCancel.ButtonType = Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.Cancel;
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Image = ((System.Drawing.Image)(resources.GetObject("buttonCancel.Image")));
			this.buttonCancel.Location = new System.Drawing.Point(589, 459);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(62, 30);
			this.buttonCancel.TabIndex = 3;
			this.buttonCancel.Text = "Cancel";
			this.buttonCancel.UseVisualStyleBackColor = false;
			// 
			// RestoreScale
			// 
			this.ClientSize = new System.Drawing.Size(1173, 501);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox1);
			this.Font = new System.Drawing.Font("Tahoma", 9F);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "RestoreScale";
			this.ShowInTaskbar = false;
			this.Text = "Restore Scale Data";
			this.Load += new System.EventHandler(this.RestoreScale_Load);
			this.groupBox1.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
		#region Private Methods AC4000
		/// 初始化AC4000机种复选项
		private void InitialAC4000()
		{
			// Shows checkBox1 to checkBox26: all of the first and second columns and the top six
			// rows of the third. The label each box gets here must line up with the AC4000Enum
			// member that IsCheckedAC4000 adds for the same box number, because nothing else links
			// a label to its code.
			checkBox1.Visible = true;
			checkBox2.Visible = true;
			checkBox3.Visible = true;
			checkBox4.Visible = true;
			checkBox5.Visible = true;
			checkBox6.Visible = true;
			checkBox7.Visible = true;
			checkBox8.Visible = true;
			checkBox9.Visible = true;
			checkBox10.Visible = true;
			checkBox11.Visible = true;
			checkBox12.Visible = true;
			checkBox13.Visible = true;
			checkBox14.Visible = true;
			checkBox15.Visible = true;
			checkBox16.Visible = true;
			checkBox17.Visible = true;
			checkBox18.Visible = true;
			checkBox19.Visible = true;
			checkBox20.Visible = true;
			checkBox21.Visible = true;
			checkBox22.Visible = true;
			checkBox23.Visible = true;
			checkBox24.Visible = true;
			checkBox25.Visible = true;
			checkBox26.Visible = true;

			// string.Format with one {0} passes the looked-up text through unchanged. The one
			// difference is that a null from GetString becomes an empty label instead of a null
			// Text.
			checkBox1.Text	= string.Format("{0}",ResourceManage.GetString("PLUs"));
			checkBox2.Text	= string.Format("{0}",ResourceManage.GetString("Store Name/Address"));
			checkBox3.Text	= string.Format("{0}",ResourceManage.GetString("Extra Messages"));
			// For NZ/Australia, the fourth category is labelled Ingredients, but it still returns
			// Extra_Messages2.
			if(SlpUtils.IsNzAust)
			{
				checkBox4.Text	= string.Format("{0}",ResourceManage.GetString("Ingredients"));
			}
			else
			{
				checkBox4.Text	= string.Format("{0}",ResourceManage.GetString("Extra Messages #2"));
			}
			
			// For NZ/Australia, Extra Messages #3 is disabled. Every select path forces it
			// unticked, so it is never returned there.
			if(SlpUtils.IsNzAust)
			{
				checkBox5.Enabled = false;
			}
			checkBox5.Text	= string.Format("{0}",ResourceManage.GetString("Extra Messages #3"));
			checkBox6.Text	= string.Format("{0}",ResourceManage.GetString("Coupons"));
			checkBox7.Text	= string.Format("{0}",ResourceManage.GetString("Preset Keys"));
			checkBox8.Text	= string.Format("{0}",ResourceManage.GetString("Campaigns"));
			checkBox9.Text	= string.Format("{0}",ResourceManage.GetString("Advertising Messages"));
			checkBox10.Text	= string.Format("{0}",ResourceManage.GetString("Operators"));
			checkBox11.Text	= string.Format("{0}",ResourceManage.GetString("Nutrition"));
			checkBox12.Text	= string.Format("{0}",ResourceManage.GetString("Department"));
			checkBox13.Text	= string.Format("{0}",ResourceManage.GetString("Group"));
			checkBox14.Text	= string.Format("{0}",ResourceManage.GetString("Labels"));
			checkBox15.Text	= string.Format("{0}",ResourceManage.GetString("Logos"));
			checkBox16.Text	= string.Format("{0}",ResourceManage.GetString("Field Titles"));
			checkBox17.Text	= string.Format("{0}",ResourceManage.GetString("Batch Print"));
			checkBox18.Text	= string.Format("{0}",ResourceManage.GetString("PLU Production"));
			checkBox19.Text	= string.Format("{0}",ResourceManage.GetString("Hourly Production"));
			checkBox20.Text	= string.Format("{0}",ResourceManage.GetString("Depart. Production"));
			checkBox21.Text	= string.Format("{0}",ResourceManage.GetString("Group Production"));
			checkBox22.Text	= string.Format("{0}",ResourceManage.GetString("Operator Production"));
			checkBox23.Text	= string.Format("{0}",ResourceManage.GetString("Batch Production"));
			checkBox24.Text	= string.Format("{0}",ResourceManage.GetString("Thermal Head Data"));
			checkBox25.Text	= string.Format("{0}",ResourceManage.GetString("Error Log"));
			// Boxes 17 to 26 cover batch print, the six production totals, thermal head data, the
			// error log and the scale configuration. Standard restore leaves all of these
			// unticked, so only full restore or a custom pick includes them.
			checkBox26.Text	= string.Format("{0}",ResourceManage.GetString("Scale Configuration"));
		}
		/// AC4000机种操作功能1
		private void DoAC4000Mode1()
		{
			//全不选
			ClearAllAC4000();
			//按钮不可选择
			buttonSelect.Enabled	= false;
			// Disabling Select All and Clear All locks the preset. Only
			// radioButton3_CheckedChanged turns them back on.
			buttonClear.Enabled		= false;
			
			//项目全选择
			checkBox1.Checked = true;
			// Standard restore ticks the master-data boxes checkBox1 to checkBox16, PLUs through
			// Field Titles. ClearAllAC4000 ran first, so boxes 17 to 26 end up unticked even if an
			// earlier full restore had ticked them.
			checkBox2.Checked = true;
			checkBox3.Checked = true;
			checkBox4.Checked = true;
			// This matches the disabled state set in InitialAC4000, so a disabled box is never
			// ticked.
			if(SlpUtils.IsNzAust)
			{
				checkBox5.Checked = false;
			}
			else
			{
				checkBox5.Checked = true;
			}
			checkBox6.Checked = true;
			checkBox7.Checked = true;
			checkBox8.Checked = true;
			checkBox9.Checked = true;
			checkBox10.Checked = true;
			checkBox11.Checked = true;
			checkBox12.Checked = true;
			checkBox13.Checked = true;
			checkBox14.Checked = true;
			checkBox15.Checked = true;
			checkBox16.Checked = true;
		}
		/// AC4000机种操作功能2
		private void DoAC4000Mode2()
		{
			//按钮不可选择
			buttonSelect.Enabled = false;
			buttonClear.Enabled  = false;
			// Full restore needs no clear first, because SelectAllAC4000 sets all 26 boxes. The
			// only difference is that checkBox5 is set to false for NZ/Australia.
			SelectAllAC4000();
		}
		/// 将AC4000项目全选
		private void SelectAllAC4000()
		{
			//数据项目全选
			checkBox1.Checked = true;
			// Used both by full restore and by the Select All button in custom mode. It covers
			// exactly the 26 boxes that InitialAC4000 shows, so no hidden box gets ticked.
			checkBox2.Checked = true;
			checkBox3.Checked = true;
			checkBox4.Checked = true;
			if(SlpUtils.IsNzAust)
			{
				checkBox5.Checked = false;
			}
			else
			{
				checkBox5.Checked = true;
			}
			checkBox6.Checked = true;
			checkBox7.Checked = true;
			checkBox8.Checked = true;
			checkBox9.Checked = true;
			checkBox10.Checked = true;
			checkBox11.Checked = true;
			checkBox12.Checked = true;
			checkBox13.Checked = true;
			checkBox14.Checked = true;
			checkBox15.Checked = true;
			checkBox16.Checked = true;
			checkBox17.Checked = true;
			checkBox18.Checked = true;
			checkBox19.Checked = true;
			checkBox20.Checked = true;
			checkBox21.Checked = true;
			checkBox22.Checked = true;
			checkBox23.Checked = true;
			checkBox24.Checked = true;
			checkBox25.Checked = true;
			checkBox26.Checked = true;
		}
		/// 将AC4000项目全不选
		private void ClearAllAC4000()
		{
			//数据项目全不选
			checkBox1.Checked = false;
			// Clears all 26 AC4000 boxes, including checkBox5 when it is disabled. Standard
			// restore calls this first to drop ticks left by an earlier mode, and the Clear All
			// button calls it in custom mode.
			checkBox2.Checked = false;
			checkBox3.Checked = false;
			checkBox4.Checked = false;
			checkBox5.Checked = false;
			checkBox6.Checked = false;
			checkBox7.Checked = false;
			checkBox8.Checked = false;
			checkBox9.Checked = false;
			checkBox10.Checked = false;
			checkBox11.Checked = false;
			checkBox12.Checked = false;
			checkBox13.Checked = false;
			checkBox14.Checked = false;
			checkBox15.Checked = false;
			checkBox16.Checked = false;
			checkBox17.Checked = false;
			checkBox18.Checked = false;
			checkBox19.Checked = false;
			checkBox20.Checked = false;
			checkBox21.Checked = false;
			checkBox22.Checked = false;
			checkBox23.Checked = false;
			checkBox24.Checked = false;
			checkBox25.Checked = false;
			checkBox26.Checked = false;
		}
		/// 判断AC4000哪些项目被选择
		private void IsCheckedAC4000()
		{
			// Turns each ticked box into its AC4000Enum code, in box order. Example: with
			// checkBox1, checkBox3 and checkBox14 ticked, it appends PLUs, Extra_Messages and
			// Labels. Sort then puts them in order of the enum's underlying numbers, which may
			// differ from box order.
			if(this.checkBox1.Checked)
			{
				this.aCheckNum.Add(AC4000Enum.PLUs);
			}
			if(this.checkBox2.Checked)
			{
				this.aCheckNum.Add(AC4000Enum.Store_Name_Address);
			}
			if(this.checkBox3.Checked)
			{
				this.aCheckNum.Add(AC4000Enum.Extra_Messages);
			}
			if(this.checkBox4.Checked)
			{
				this.aCheckNum.Add(AC4000Enum.Extra_Messages2);
			}
			if(this.checkBox5.Checked)
			{
				this.aCheckNum.Add(AC4000Enum.Extra_Messages3);
			}
			if(this.checkBox6.Checked)
			{
				this.aCheckNum.Add(AC4000Enum.Coupons);
			}
			if(this.checkBox7.Checked)
			{
				this.aCheckNum.Add(AC4000Enum.PresetKeys);
			}
			if(this.checkBox8.Checked)
			{
				this.aCheckNum.Add(AC4000Enum.Campaigns);
			}
			if(this.checkBox9.Checked)
			{
				this.aCheckNum.Add(AC4000Enum.Advertising_Messages);
			}
			if(this.checkBox10.Checked)
			{
				this.aCheckNum.Add(AC4000Enum.Operators);
			}
			if(this.checkBox11.Checked)
			{
				this.aCheckNum.Add(AC4000Enum.Nutrition);
			}
			if(this.checkBox12.Checked)
			{
				this.aCheckNum.Add(AC4000Enum.Department);
			}
			if(this.checkBox13.Checked)
			{
				this.aCheckNum.Add(AC4000Enum.Group);
			}
			if(this.checkBox14.Checked)
			{
				this.aCheckNum.Add(AC4000Enum.Labels);
			}
			if(this.checkBox15.Checked)
			{
				this.aCheckNum.Add(AC4000Enum.Logos);
			}
			if(this.checkBox16.Checked)
			{
				this.aCheckNum.Add(AC4000Enum.Field_Titles);
			}
			if(this.checkBox17.Checked)
			{
				// checkBox17 is labelled Batch Print and returns Batch_Prints. checkBox18 to
				// checkBox23 return the six production totals in the same order as their labels.
				this.aCheckNum.Add(AC4000Enum.Batch_Prints);
			}

			if(this.checkBox18.Checked)
			{
				this.aCheckNum.Add(AC4000Enum.PLU_Productions);
			}
			if(this.checkBox19.Checked)
			{
				this.aCheckNum.Add(AC4000Enum.Hourly_Productions);
			}
			if(this.checkBox20.Checked)
			{
				this.aCheckNum.Add(AC4000Enum.Department_Productions);
			}
			if(this.checkBox21.Checked)
			{
				this.aCheckNum.Add(AC4000Enum.Group_Productions);
			}
			if(this.checkBox22.Checked)
			{
				this.aCheckNum.Add(AC4000Enum.Operator_Productions);
			}
			if(this.checkBox23.Checked)
			{
				this.aCheckNum.Add(AC4000Enum.Batch_Productions);
			}
			if(this.checkBox24.Checked)
			{
				this.aCheckNum.Add(AC4000Enum.THERMAL_HEAD_DATA);
			}
			if(this.checkBox25.Checked)
			{
				this.aCheckNum.Add(AC4000Enum.ERROR_LOG);
			}
			if(this.checkBox26.Checked)
			{
				this.aCheckNum.Add(AC4000Enum.SCALE_CONFIGURATION);
			}
			
			// The entries are all AC4000Enum values, so Sort compares like types. Mixing enum
			// types or ints in the ArrayList would make Sort throw.
			this.aCheckNum.Sort();
		}
		#endregion
		#region Private Methods AC4000XT
		/// 初始化AC4000XT机种复选项
		private void InitialAC4000XT()
		{
			// Shows checkBox1 to checkBox21. This layout has no Department or Group boxes and only
			// three production boxes, so shared categories sit at other box numbers than in the
			// AC4000 layout. For example, Labels is checkBox12 here but checkBox14 there. The
			// labels set here must match the AC4000XT_Receive_Enum mapping in IsCheckedAC4000XT.
			checkBox1.Visible = true;
			checkBox2.Visible = true;
			checkBox3.Visible = true;
			checkBox4.Visible = true;
			checkBox5.Visible = true;
			checkBox6.Visible = true;
			checkBox7.Visible = true;
			checkBox8.Visible = true;
			checkBox9.Visible = true;
			checkBox10.Visible = true;
			checkBox11.Visible = true;
			checkBox12.Visible = true;
			checkBox13.Visible = true;
			checkBox14.Visible = true;
			checkBox15.Visible = true;
			checkBox16.Visible = true;
			checkBox17.Visible = true;
			checkBox18.Visible = true;
			checkBox19.Visible = true;
			checkBox20.Visible = true;
			checkBox21.Visible = true;
			// Weight Rank (checkBox22) is shown, ticked and returned only when EnableSlpVFunc is
			// set.
			if(SlpUtils.EnableSlpVFunc)
			{
				checkBox22.Visible = true;
			}

			checkBox1.Text	= string.Format("{0}",ResourceManage.GetString("PLUs"));
			checkBox2.Text	= string.Format("{0}",ResourceManage.GetString("Store Name/Address"));
			checkBox3.Text	= string.Format("{0}",ResourceManage.GetString("Extra Messages"));
			checkBox4.Text	= string.Format("{0}",ResourceManage.GetString("Extra Messages #2"));
			checkBox5.Text	= string.Format("{0}",ResourceManage.GetString("Extra Messages #3"));
			checkBox6.Text	= string.Format("{0}",ResourceManage.GetString("Coupons"));
			checkBox7.Text	= string.Format("{0}",ResourceManage.GetString("Preset Keys"));
			checkBox8.Text	= string.Format("{0}",ResourceManage.GetString("Campaigns"));
			checkBox9.Text	= string.Format("{0}",ResourceManage.GetString("Advertising Messages"));
			checkBox10.Text	= string.Format("{0}",ResourceManage.GetString("Operators"));
			checkBox11.Text	= string.Format("{0}",ResourceManage.GetString("Nutrition"));
			checkBox12.Text	= string.Format("{0}",ResourceManage.GetString("Labels"));
			checkBox13.Text	= string.Format("{0}",ResourceManage.GetString("Logos"));
			checkBox14.Text	= string.Format("{0}",ResourceManage.GetString("Field Titles"));
			checkBox15.Text	= string.Format("{0}",ResourceManage.GetString("Batch Print"));
			checkBox16.Text	= string.Format("{0}",ResourceManage.GetString("PLU Production"));
			checkBox17.Text	= string.Format("{0}",ResourceManage.GetString("Hourly Production"));
			checkBox18.Text	= string.Format("{0}",ResourceManage.GetString("Operator Production"));
			checkBox19.Text	= string.Format("{0}",ResourceManage.GetString("Thermal Head Data"));
			checkBox20.Text	= string.Format("{0}",ResourceManage.GetString("Error Log"));
			checkBox21.Text	= string.Format("{0}",ResourceManage.GetString("Scale Configuration"));
			// Only the Weight Rank label depends on EnableSlpVFunc. When the flag is off,
			// checkBox22 stays hidden and keeps whatever text it already had.
			if(SlpUtils.EnableSlpVFunc)
			{
				checkBox22.Text	= string.Format("{0}",ResourceManage.GetString("Weight Rank"));
			}
		}
		/// AC4000XT机种操作功能1
		private void DoAC4000XTMode1()
		{
			//全不选
			ClearAllAC4000XT();
			//按钮不可选择
			buttonSelect.Enabled	= false;
			// As in the other fixed layouts, disabling Select All and Clear All locks the standard
			// preset until custom mode is chosen.
			buttonClear.Enabled		= false;
			//项目全选择
			checkBox1.Checked = true;
			// Standard restore ticks checkBox1 to checkBox14, PLUs through Field Titles. Batch
			// print, production, thermal head data, error log and scale configuration in
			// checkBox15 to checkBox21 stay clear after ClearAllAC4000XT. Weight Rank is the one
			// box outside that run that the standard set includes, and only while EnableSlpVFunc
			// is on.
			checkBox2.Checked = true;
			checkBox3.Checked = true;
			checkBox4.Checked = true;
			checkBox5.Checked = true;
			checkBox6.Checked = true;
			checkBox7.Checked = true;
			checkBox8.Checked = true;
			checkBox9.Checked = true;
			checkBox10.Checked = true;
			checkBox11.Checked = true;
			checkBox12.Checked = true;
			checkBox13.Checked = true;
			checkBox14.Checked = true;
			if(SlpUtils.EnableSlpVFunc)
			{
				checkBox22.Checked = true;
			}
		}
		/// AC4000XT机种操作功能2
		private void DoAC4000XTMode2()
		{
			//按钮不可选择
			buttonSelect.Enabled = false;
			buttonClear.Enabled  = false;
			// Full restore ticks all 21 boxes, plus Weight Rank when EnableSlpVFunc is on. It does
			// not clear first because every shown box is set to true.
			SelectAllAC4000XT();
		}
		/// 将AC4000XT项目全选
		private void SelectAllAC4000XT()
		{
			//数据项目全选
			checkBox1.Checked = true;
			checkBox2.Checked = true;
			checkBox3.Checked = true;
			checkBox4.Checked = true;
			checkBox5.Checked = true;
			checkBox6.Checked = true;
			checkBox7.Checked = true;
			checkBox8.Checked = true;
			checkBox9.Checked = true;
			checkBox10.Checked = true;
			checkBox11.Checked = true;
			checkBox12.Checked = true;
			checkBox13.Checked = true;
			checkBox14.Checked = true;
			checkBox15.Checked = true;
			checkBox16.Checked = true;
			checkBox17.Checked = true;
			checkBox18.Checked = true;
			checkBox19.Checked = true;
			checkBox20.Checked = true;
			checkBox21.Checked = true;
			// checkBox22 is ticked only when InitialAC4000XT made it visible, so a hidden Weight
			// Rank box never adds a code.
			if(SlpUtils.EnableSlpVFunc)
			{
				checkBox22.Checked = true;
			}
		}
		/// 将AC4000XT项目全不选
		private void ClearAllAC4000XT()
		{
			//数据项目全不选
			checkBox1.Checked = false;
			checkBox2.Checked = false;
			checkBox3.Checked = false;
			checkBox4.Checked = false;
			checkBox5.Checked = false;
			checkBox6.Checked = false;
			checkBox7.Checked = false;
			checkBox8.Checked = false;
			checkBox9.Checked = false;
			checkBox10.Checked = false;
			checkBox11.Checked = false;
			checkBox12.Checked = false;
			checkBox13.Checked = false;
			checkBox14.Checked = false;
			checkBox15.Checked = false;
			checkBox16.Checked = false;
			checkBox17.Checked = false;
			checkBox18.Checked = false;
			checkBox19.Checked = false;
			checkBox20.Checked = false;
			checkBox21.Checked = false;
			// The shown code ticks checkBox22 only under this same flag. Skipping it when the flag
			// is off therefore still leaves it unticked.
			if(SlpUtils.EnableSlpVFunc)
			{
				checkBox22.Checked = false;
			}
		}
		/// 判断AC4000XT哪些项目被选择
		private void IsCheckedAC4000XT()
		{
			// Maps checkBox1 to checkBox21 to AC4000XT_Receive_Enum codes in box order, then sorts
			// them by enum value. Example: ticking checkBox12 and checkBox19 yields Labels and
			// THERMAL_HEAD_DATA.
			if(this.checkBox1.Checked)
			{
				this.aCheckNum.Add(AC4000XT_Receive_Enum.PLUs);
			}
			if(this.checkBox2.Checked)
			{
				this.aCheckNum.Add(AC4000XT_Receive_Enum.Store_Name_Address);
			}
			if(this.checkBox3.Checked)
			{
				this.aCheckNum.Add(AC4000XT_Receive_Enum.Extra_Messages);
			}
			if(this.checkBox4.Checked)
			{
				this.aCheckNum.Add(AC4000XT_Receive_Enum.Extra_Messages2);
			}
			if(this.checkBox5.Checked)
			{
				this.aCheckNum.Add(AC4000XT_Receive_Enum.Extra_Messages3);
			}
			if(this.checkBox6.Checked)
			{
				this.aCheckNum.Add(AC4000XT_Receive_Enum.Coupons);
			}
			if(this.checkBox7.Checked)
			{
				this.aCheckNum.Add(AC4000XT_Receive_Enum.PresetKeys);
			}
			if(this.checkBox8.Checked)
			{
				this.aCheckNum.Add(AC4000XT_Receive_Enum.Campaigns);
			}
			if(this.checkBox9.Checked)
			{
				this.aCheckNum.Add(AC4000XT_Receive_Enum.Advertising_Messages);
			}
			if(this.checkBox10.Checked)
			{
				this.aCheckNum.Add(AC4000XT_Receive_Enum.Operators);
			}
			if(this.checkBox11.Checked)
			{
				this.aCheckNum.Add(AC4000XT_Receive_Enum.Nutrition);
			}
			if(this.checkBox12.Checked)
			{
				this.aCheckNum.Add(AC4000XT_Receive_Enum.Labels);
			}
			if(this.checkBox13.Checked)
			{
				this.aCheckNum.Add(AC4000XT_Receive_Enum.Logos);
			}
			if(this.checkBox14.Checked)
			{
				this.aCheckNum.Add(AC4000XT_Receive_Enum.Field_Titles);
			}
			if(this.checkBox15.Checked)
			{
				this.aCheckNum.Add(AC4000XT_Receive_Enum.Batch_Prints);
			}
			if(this.checkBox16.Checked)
			{
				this.aCheckNum.Add(AC4000XT_Receive_Enum.PLU_Productions);
			}
			if(this.checkBox17.Checked)
			{
				this.aCheckNum.Add(AC4000XT_Receive_Enum.Hourly_Productions);
			}
			if(this.checkBox18.Checked)
			{
				this.aCheckNum.Add(AC4000XT_Receive_Enum.Operator_Productions);
			}
			if(this.checkBox19.Checked)
			{
				this.aCheckNum.Add(AC4000XT_Receive_Enum.THERMAL_HEAD_DATA);
			}
			if(this.checkBox20.Checked)
			{
				this.aCheckNum.Add(AC4000XT_Receive_Enum.ERROR_LOG);
			}
			if(this.checkBox21.Checked)
			{
				this.aCheckNum.Add(AC4000XT_Receive_Enum.SCALE_CONFIGURATION);
			}
			// Weight Rank is read only under EnableSlpVFunc, the same test that shows the box, so
			// this code can never come from a hidden box.
			if(SlpUtils.EnableSlpVFunc)
			{
				if(this.checkBox22.Checked)
				{
					this.aCheckNum.Add(AC4000XT_Receive_Enum.WEIGHT_RANK);
				}
			}
			// All entries are AC4000XT_Receive_Enum values, so Sort can compare them.
			this.aCheckNum.Sort();
		}
		#endregion
		#region Private Methods SR2000
		/// 初始化SR2000机种复选项
		private void InitialSR2000()
		{
			// Shows checkBox1 to checkBox24, and checkBox25 to checkBox27 outside EU comms. Pop
			// Messages, five Free Message boxes and Free Message Name take checkBox10 to
			// checkBox16. IsCheckedSR2000 maps these labels to codes whose names differ from the
			// labels.
			checkBox1.Visible = true;
			checkBox2.Visible = true;
			checkBox3.Visible = true;
			checkBox4.Visible = true;
			checkBox5.Visible = true;
			checkBox6.Visible = true;
			checkBox7.Visible = true;
			checkBox8.Visible = true;
			checkBox9.Visible = true;
			checkBox10.Visible = true;
			checkBox11.Visible = true;
			checkBox12.Visible = true;
			checkBox13.Visible = true;
			checkBox14.Visible = true;
			checkBox15.Visible = true;
			checkBox16.Visible = true;
			checkBox17.Visible = true;
			checkBox18.Visible = true;
			checkBox19.Visible = true;
			checkBox20.Visible = true;
			checkBox21.Visible = true;
			checkBox22.Visible = true;
			checkBox23.Visible = true;
			checkBox24.Visible = true;
			// The last three SR2000 categories are hidden under EU comms. SelectAll and IsChecked
			// use the same condition, so those codes are never returned there.
			if(!SlpUtils.IsEUComms())
			{
				checkBox25.Visible = true;
				checkBox26.Visible = true;
				checkBox27.Visible = true;
			}

			checkBox1.Text	= string.Format("{0}",ResourceManage.GetString("PLUs"));
			checkBox2.Text	= string.Format("{0}",ResourceManage.GetString("Store Name/Address"));
			checkBox3.Text	= string.Format("{0}",ResourceManage.GetString("Extra Messages"));
			if(SlpUtils.IsNzAust)
			{
				checkBox4.Text	= string.Format("{0}",ResourceManage.GetString("Ingredients"));
			}
			else
			{
				checkBox4.Text	= string.Format("{0}",ResourceManage.GetString("Extra Messages #2"));
			}
			
			if(SlpUtils.IsNzAust)
			{
				checkBox5.Enabled = false;
			}
			checkBox5.Text	= string.Format("{0}",ResourceManage.GetString("Extra Messages #3"));
			checkBox6.Text	= string.Format("{0}",ResourceManage.GetString("Coupons"));
			checkBox7.Text	= string.Format("{0}",ResourceManage.GetString("Preset Keys"));
			checkBox8.Text	= string.Format("{0}",ResourceManage.GetString("Campaigns"));
			checkBox9.Text	= string.Format("{0}",ResourceManage.GetString("Advertising Messages"));
			// Labelled Pop Messages, but IsCheckedSR2000 returns SR2000CONST.EtiketInfo for this
			// box.
			checkBox10.Text	= string.Format("{0}",ResourceManage.GetString("Pop Messages"));
			checkBox11.Text	= string.Format("{0}",ResourceManage.GetString("Free Message #1"));
			checkBox12.Text	= string.Format("{0}",ResourceManage.GetString("Free Message #2"));
			checkBox13.Text	= string.Format("{0}",ResourceManage.GetString("Free Message #3"));
			checkBox14.Text	= string.Format("{0}",ResourceManage.GetString("Free Message #4"));
			checkBox15.Text	= string.Format("{0}",ResourceManage.GetString("Free Message #5"));
			checkBox16.Text	= string.Format("{0}",ResourceManage.GetString("Free Message Name"));
			checkBox17.Text	= string.Format("{0}",ResourceManage.GetString("Operators"));
			checkBox18.Text	= string.Format("{0}",ResourceManage.GetString("Nutrition"));
			checkBox19.Text	= string.Format("{0}",ResourceManage.GetString("Department"));
			checkBox20.Text	= string.Format("{0}",ResourceManage.GetString("Group"));
			checkBox21.Text	= string.Format("{0}",ResourceManage.GetString("Labels"));
			checkBox22.Text	= string.Format("{0}",ResourceManage.GetString("Logos"));
			checkBox23.Text	= string.Format("{0}",ResourceManage.GetString("Scale Configuration"));
			checkBox24.Text	= string.Format("{0}",ResourceManage.GetString("Key Image"));
			checkBox25.Text	= string.Format("{0}",ResourceManage.GetString("CassetteSetting"));
			checkBox26.Text	= string.Format("{0}",ResourceManage.GetString("LabelSpec"));
			checkBox27.Text	= string.Format("{0}",ResourceManage.GetString("AdMsgCombo"));
		}
		/// SR2000机种操作功能1
		private void DoSR2000Mode1()
		{
			//全不选
			ClearAllSR2000();
			//按钮不可选择
			buttonSelect.Enabled	= false;
			buttonClear.Enabled		= false;
			//项目全选择
			checkBox1.Checked = true;
			// Standard restore ticks checkBox1 to checkBox22, PLUs through Logos. Scale
			// Configuration in checkBox23, Key Image in checkBox24 and the three non-EU boxes stay
			// clear after ClearAllSR2000.
			checkBox2.Checked = true;
			checkBox3.Checked = true;
			checkBox4.Checked = true;
			if(SlpUtils.IsNzAust)
			{
				checkBox5.Checked = false;
			}
			else
			{
				checkBox5.Checked = true;
			}
			checkBox6.Checked = true;
			checkBox7.Checked = true;
			checkBox8.Checked = true;
			checkBox9.Checked = true;
			checkBox10.Checked = true;
			checkBox11.Checked = true;
			checkBox12.Checked = true;
			checkBox13.Checked = true;
			checkBox14.Checked = true;
			checkBox15.Checked = true;
			checkBox16.Checked = true;
			checkBox17.Checked = true;
			checkBox18.Checked = true;
			checkBox19.Checked = true;
			checkBox20.Checked = true;
			checkBox21.Checked = true;
			checkBox22.Checked = true;
		}
		/// SR2000机种操作功能2
		private void DoSR2000Mode2()
		{
			//按钮不可选择
			buttonSelect.Enabled = false;
			buttonClear.Enabled  = false;
			// Full restore ticks every visible SR2000 box: checkBox1 to checkBox24, and checkBox25
			// to checkBox27 outside EU comms. checkBox5 stays unticked for NZ/Australia.
			SelectAllSR2000();
		}
		/// 将SR2000项目全选
		private void SelectAllSR2000()
		{
			//数据项目全选
			checkBox1.Checked = true;
			checkBox2.Checked = true;
			checkBox3.Checked = true;
			checkBox4.Checked = true;
			if(SlpUtils.IsNzAust)
			{
				checkBox5.Checked = false;
			}
			else
			{
				checkBox5.Checked = true;
			}
			checkBox6.Checked = true;
			checkBox7.Checked = true;
			checkBox8.Checked = true;
			checkBox9.Checked = true;
			checkBox10.Checked = true;
			checkBox11.Checked = true;
			checkBox12.Checked = true;
			checkBox13.Checked = true;
			checkBox14.Checked = true;
			checkBox15.Checked = true;
			checkBox16.Checked = true;
			checkBox17.Checked = true;
			checkBox18.Checked = true;
			checkBox19.Checked = true;
			checkBox20.Checked = true;
			checkBox21.Checked = true;
			checkBox22.Checked = true;
			checkBox23.Checked = true;
			checkBox24.Checked = true;
			// Boxes 25 to 27 are ticked only when InitialSR2000 showed them, so EU comms never
			// gets these three codes through Select All.
			if(!SlpUtils.IsEUComms())
			{
				checkBox25.Checked = true;
				checkBox26.Checked = true;
				checkBox27.Checked = true;
			}
		}
		/// 将SR2000项目全不选
		private void ClearAllSR2000()
		{
			//数据项目全不选
			checkBox1.Checked = false;
			// Clears all 27 boxes without the EU test. For checkBox25 to checkBox27 this makes no
			// difference to the result, because IsCheckedSR2000 reads them only under the same
			// condition that shows them.
			checkBox2.Checked = false;
			checkBox3.Checked = false;
			checkBox4.Checked = false;
			checkBox5.Checked = false;
			checkBox6.Checked = false;
			checkBox7.Checked = false;
			checkBox8.Checked = false;
			checkBox9.Checked = false;
			checkBox10.Checked = false;
			checkBox11.Checked = false;
			checkBox12.Checked = false;
			checkBox13.Checked = false;
			checkBox14.Checked = false;
			checkBox15.Checked = false;
			checkBox16.Checked = false;
			checkBox17.Checked = false;
			checkBox18.Checked = false;
			checkBox19.Checked = false;
			checkBox20.Checked = false;
			checkBox21.Checked = false;
			checkBox22.Checked = false;
			checkBox23.Checked = false;
			checkBox24.Checked = false;
			checkBox25.Checked = false;
			checkBox26.Checked = false;
			checkBox27.Checked = false;
		}
		/// 判断SR2000哪些项目被选择
		private void IsCheckedSR2000()
		{
			// Maps each ticked SR2000 box to its SR2000CONST code. Example: ticking checkBox11 and
			// checkBox16 appends Extra_Message1 and ExtraMessageName. These singular Extra_Message
			// codes are separate from the Extra_Messages codes that checkBox3 to checkBox5 return.
			if(this.checkBox1.Checked)
			{
				this.aCheckNum.Add(SR2000CONST.PLUs);
			}
			if(this.checkBox2.Checked)
			{
				this.aCheckNum.Add(SR2000CONST.Store_Name_Address);
			}
			if(this.checkBox3.Checked)
			{
				this.aCheckNum.Add(SR2000CONST.Extra_Messages);
			}
			if(this.checkBox4.Checked)
			{
				this.aCheckNum.Add(SR2000CONST.Extra_Messages2);
			}
			if(this.checkBox5.Checked)
			{
				this.aCheckNum.Add(SR2000CONST.Extra_Messages3);
			}
			if(this.checkBox6.Checked)
			{
				this.aCheckNum.Add(SR2000CONST.Coupons);
			}
			if(this.checkBox7.Checked)
			{
				this.aCheckNum.Add(SR2000CONST.PresetKeys);
			}
			if(this.checkBox8.Checked)
			{
				this.aCheckNum.Add(SR2000CONST.Campaigns);
			}
			if(this.checkBox9.Checked)
			{
				this.aCheckNum.Add(SR2000CONST.Advertising_Messages);
			}
			if(this.checkBox10.Checked)
			{
				this.aCheckNum.Add(SR2000CONST.EtiketInfo);
			}
			if(this.checkBox11.Checked)
			{
				this.aCheckNum.Add(SR2000CONST.Extra_Message1);
			}
			if(this.checkBox12.Checked)
			{
				this.aCheckNum.Add(SR2000CONST.Extra_Message2);
			}
			if(this.checkBox13.Checked)
			{
				this.aCheckNum.Add(SR2000CONST.Extra_Message3);
			}
			if(this.checkBox14.Checked)
			{
				this.aCheckNum.Add(SR2000CONST.Extra_Message4);
			}
			if(this.checkBox15.Checked)
			{
				this.aCheckNum.Add(SR2000CONST.Extra_Message5);
			}
			if(this.checkBox16.Checked)
			{
				this.aCheckNum.Add(SR2000CONST.ExtraMessageName);
			}
			if(this.checkBox17.Checked)
			{
				this.aCheckNum.Add(SR2000CONST.Operators);
			}
			if(this.checkBox18.Checked)
			{
				this.aCheckNum.Add(SR2000CONST.Nutrition);
			}
			if(this.checkBox19.Checked)
			{
				this.aCheckNum.Add(SR2000CONST.Department);
			}
			if(this.checkBox20.Checked)
			{
				this.aCheckNum.Add(SR2000CONST.Group);
			}
			if(this.checkBox21.Checked)
			{
				this.aCheckNum.Add(SR2000CONST.Labels);
			}
			if(this.checkBox22.Checked)
			{
				this.aCheckNum.Add(SR2000CONST.Logos);
			}
			if(this.checkBox23.Checked)
			{
				this.aCheckNum.Add(SR2000CONST.SCALE_CONFIGURATION);
			}
			if(this.checkBox24.Checked)
			{
				// checkBox24 is labelled Key Image and returns KeyImageStore.
				this.aCheckNum.Add(SR2000CONST.KeyImageStore);
			}
			// This matches the visibility rule in InitialSR2000. Note that checkBox26 maps to
			// DOTSUPPORT although its label key is LabelSpec.
			if(!SlpUtils.IsEUComms())
			{
				if (this.checkBox25.Checked)
				{
					this.aCheckNum.Add(SR2000CONST.CASSETTESETTING);
				}
				if (this.checkBox26.Checked)
				{
					this.aCheckNum.Add(SR2000CONST.DOTSUPPORT);
				}
				if (this.checkBox27.Checked)
				{
					this.aCheckNum.Add(SR2000CONST.ADMSGCOMBO);
				}
			}
			// All entries are SR2000CONST values. They are sorted so the returned codes are in
			// ascending order, not in check box order.
			this.aCheckNum.Sort();
		}
		#endregion
		#region Private Methods AstraXT
		/// 初始化AstraXT机种复选项
		private void InitialAstraXT()
		{
			// Shows checkBox1 to checkBox22. The layout follows AC4000XT up to Operator Production
			// in checkBox18, then inserts the U/P overwrite variant at checkBox19. That pushes
			// Thermal Head Data, Error Log and Scale Configuration down to checkBox20 to
			// checkBox22.
			checkBox1.Visible = true;
			checkBox2.Visible = true;
			checkBox3.Visible = true;
			checkBox4.Visible = true;
			checkBox5.Visible = true;
			checkBox6.Visible = true;
			checkBox7.Visible = true;
			checkBox8.Visible = true;
			checkBox9.Visible = true;
			checkBox10.Visible = true;
			checkBox11.Visible = true;
			checkBox12.Visible = true;
			checkBox13.Visible = true;
			checkBox14.Visible = true;
			checkBox15.Visible = true;
			checkBox16.Visible = true;
			checkBox17.Visible = true;
			checkBox18.Visible = true;
			checkBox19.Visible = true;
			checkBox20.Visible = true;
			checkBox21.Visible = true;
			checkBox22.Visible = true;

			checkBox1.Text	= string.Format("{0}",ResourceManage.GetString("PLUs"));
			checkBox2.Text	= string.Format("{0}",ResourceManage.GetString("Store Name/Address"));
			checkBox3.Text	= string.Format("{0}",ResourceManage.GetString("Extra Messages"));
			checkBox4.Text	= string.Format("{0}",ResourceManage.GetString("Extra Messages #2"));
			checkBox5.Text	= string.Format("{0}",ResourceManage.GetString("Extra Messages #3"));
			checkBox6.Text	= string.Format("{0}",ResourceManage.GetString("Coupons"));
			checkBox7.Text	= string.Format("{0}",ResourceManage.GetString("Preset Keys"));
			checkBox8.Text	= string.Format("{0}",ResourceManage.GetString("Campaigns"));
			checkBox9.Text	= string.Format("{0}",ResourceManage.GetString("Advertising Messages"));
			checkBox10.Text	= string.Format("{0}",ResourceManage.GetString("Operators"));
			checkBox11.Text	= string.Format("{0}",ResourceManage.GetString("Nutrition"));
			checkBox12.Text	= string.Format("{0}",ResourceManage.GetString("Labels"));
			checkBox13.Text	= string.Format("{0}",ResourceManage.GetString("Logos"));
			checkBox14.Text	= string.Format("{0}",ResourceManage.GetString("Field Titles"));
			checkBox15.Text	= string.Format("{0}",ResourceManage.GetString("Batch Print"));
			checkBox16.Text	= string.Format("{0}",ResourceManage.GetString("PLU Production"));
			checkBox17.Text	= string.Format("{0}",ResourceManage.GetString("Hourly Production"));
			checkBox18.Text	= string.Format("{0}",ResourceManage.GetString("Operator Production"));
			// This is a separate category from Operator Production and maps to
			// Operator_Productions_UPrice.
			checkBox19.Text	= string.Format("{0}",ResourceManage.GetString("Operator Prod.(U/P Overwrite)"));
			checkBox20.Text	= string.Format("{0}",ResourceManage.GetString("Thermal Head Data"));
			checkBox21.Text	= string.Format("{0}",ResourceManage.GetString("Error Log"));
			checkBox22.Text	= string.Format("{0}",ResourceManage.GetString("Scale Configuration"));
		}
		/// AstraXT机种操作功能1
		private void DoAstraXTMode1()
		{
			//全不选
			ClearAllAstraXT();
			//按钮不可选择
			buttonSelect.Enabled	= false;
			buttonClear.Enabled		= false;
			//项目全选择
			checkBox1.Checked = true;
			// Standard restore ticks checkBox1 to checkBox14, PLUs through Field Titles. Batch
			// print, the three production boxes, thermal head data, error log and scale
			// configuration stay clear after ClearAllAstraXT.
			checkBox2.Checked = true;
			checkBox3.Checked = true;
			checkBox4.Checked = true;
			checkBox5.Checked = true;
			checkBox6.Checked = true;
			checkBox7.Checked = true;
			checkBox8.Checked = true;
			checkBox9.Checked = true;
			checkBox10.Checked = true;
			checkBox11.Checked = true;
			checkBox12.Checked = true;
			checkBox13.Checked = true;
			checkBox14.Checked = true;
		}
		/// AstraXT机种操作功能2
		private void DoAstraXTMode2()
		{
			//按钮不可选择
			buttonSelect.Enabled = false;
			buttonClear.Enabled  = false;
			// Full restore ticks all 22 AstraXT boxes. This layout has no boxes that depend on a
			// region or feature flag.
			SelectAllAstraXT();
		}
		/// 将AstraXT项目全选
		private void SelectAllAstraXT()
		{
			//数据项目全选
			checkBox1.Checked = true;
			// Sets all 22 boxes with no regional exception, because InitialAstraXT never disables
			// checkBox5.
			checkBox2.Checked = true;
			checkBox3.Checked = true;
			checkBox4.Checked = true;
			checkBox5.Checked = true;
			checkBox6.Checked = true;
			checkBox7.Checked = true;
			checkBox8.Checked = true;
			checkBox9.Checked = true;
			checkBox10.Checked = true;
			checkBox11.Checked = true;
			checkBox12.Checked = true;
			checkBox13.Checked = true;
			checkBox14.Checked = true;
			checkBox15.Checked = true;
			checkBox16.Checked = true;
			checkBox17.Checked = true;
			checkBox18.Checked = true;
			checkBox19.Checked = true;
			checkBox20.Checked = true;
			checkBox21.Checked = true;
			checkBox22.Checked = true;
		}
		/// 将AstraXT项目全不选
		private void ClearAllAstraXT()
		{
			//数据项目全不选
			checkBox1.Checked = false;
			// Clears all 22 boxes. Standard restore runs this before its preset, and Clear All
			// runs it in custom mode.
			checkBox2.Checked = false;
			checkBox3.Checked = false;
			checkBox4.Checked = false;
			checkBox5.Checked = false;
			checkBox6.Checked = false;
			checkBox7.Checked = false;
			checkBox8.Checked = false;
			checkBox9.Checked = false;
			checkBox10.Checked = false;
			checkBox11.Checked = false;
			checkBox12.Checked = false;
			checkBox13.Checked = false;
			checkBox14.Checked = false;
			checkBox15.Checked = false;
			checkBox16.Checked = false;
			checkBox17.Checked = false;
			checkBox18.Checked = false;
			checkBox19.Checked = false;
			checkBox20.Checked = false;
			checkBox21.Checked = false;
			checkBox22.Checked = false;
		}
		/// 判断AstraXT哪些项目被选择
		private void IsCheckedAstraXT()
		{
			// Maps checkBox1 to checkBox22 to AST_ReceiveEnum codes and sorts them. Example:
			// ticking checkBox18 and checkBox19 appends Operator_Productions and
			// Operator_Productions_UPrice as two separate codes.
			if(this.checkBox1.Checked)
			{
				this.aCheckNum.Add(AST_ReceiveEnum.PLUs);
			}
			if(this.checkBox2.Checked)
			{
				this.aCheckNum.Add(AST_ReceiveEnum.Store_Name_Address);
			}
			if(this.checkBox3.Checked)
			{
				this.aCheckNum.Add(AST_ReceiveEnum.Extra_Messages);
			}
			if(this.checkBox4.Checked)
			{
				this.aCheckNum.Add(AST_ReceiveEnum.Extra_Messages2);
			}
			if(this.checkBox5.Checked)
			{
				this.aCheckNum.Add(AST_ReceiveEnum.Extra_Messages3);
			}
			if(this.checkBox6.Checked)
			{
				this.aCheckNum.Add(AST_ReceiveEnum.Coupons);
			}
			if(this.checkBox7.Checked)
			{
				this.aCheckNum.Add(AST_ReceiveEnum.PresetKeys);
			}
			if(this.checkBox8.Checked)
			{
				this.aCheckNum.Add(AST_ReceiveEnum.Campaigns);
			}
			if(this.checkBox9.Checked)
			{
				this.aCheckNum.Add(AST_ReceiveEnum.Advertising_Messages);
			}
			if(this.checkBox10.Checked)
			{
				this.aCheckNum.Add(AST_ReceiveEnum.Operators);
			}
			if(this.checkBox11.Checked)
			{
				this.aCheckNum.Add(AST_ReceiveEnum.Nutrition);
			}
			if(this.checkBox12.Checked)
			{
				this.aCheckNum.Add(AST_ReceiveEnum.Labels);
			}
			if(this.checkBox13.Checked)
			{
				this.aCheckNum.Add(AST_ReceiveEnum.Logos);
			}
			if(this.checkBox14.Checked)
			{
				this.aCheckNum.Add(AST_ReceiveEnum.Field_Titles);
			}
			if(this.checkBox15.Checked)
			{
				this.aCheckNum.Add(AST_ReceiveEnum.Batch_Prints);
			}

			if(this.checkBox16.Checked)
			{
				this.aCheckNum.Add(AST_ReceiveEnum.PLU_Productions);
			}
			if(this.checkBox17.Checked)
			{
				this.aCheckNum.Add(AST_ReceiveEnum.Hourly_Productions);
			}
			if(this.checkBox18.Checked)
			{
				this.aCheckNum.Add(AST_ReceiveEnum.Operator_Productions);
			}
			if(this.checkBox19.Checked)
			{
				this.aCheckNum.Add(AST_ReceiveEnum.Operator_Productions_UPrice);
			}
			if(this.checkBox20.Checked)
			{
				this.aCheckNum.Add(AST_ReceiveEnum.THERMAL_HEAD_DATA);
			}
			if(this.checkBox21.Checked)
			{
				this.aCheckNum.Add(AST_ReceiveEnum.ERROR_LOG);
			}
			if(this.checkBox22.Checked)
			{
				this.aCheckNum.Add(AST_ReceiveEnum.SCALE_CONFIGURATION);
			}
			// All entries are AST_ReceiveEnum values, so Sort can compare them.
			this.aCheckNum.Sort();
		}
		#endregion
		#region Private Methods Omni4000
		/// 初始化Omni4000机种复选项
		private void InitialOmni4000()
		{	
			// Shows checkBox1 to checkBox23. The seven EU-only boxes are the lower seven rows of
			// the third column, from checkBox24 at y=96 down to checkBox30 at y=246, below Labels,
			// Logos and Scale Configuration in checkBox21 to checkBox23. This layout has no Preset
			// Keys, Operators or production boxes, and adds Presets, Category Presets and Trays.
			checkBox1.Visible = true;
			checkBox2.Visible = true;
			checkBox3.Visible = true;
			checkBox4.Visible = true;
			checkBox5.Visible = true;
			checkBox6.Visible = true;
			checkBox7.Visible = true;
			checkBox8.Visible = true;
			checkBox9.Visible = true;
			checkBox10.Visible = true;
			checkBox11.Visible = true;
			checkBox12.Visible = true;
			checkBox13.Visible = true;
			checkBox14.Visible = true;
			checkBox15.Visible = true;
			checkBox16.Visible = true;
			checkBox17.Visible = true;
			checkBox18.Visible = true;
			checkBox19.Visible = true;
			checkBox20.Visible = true;
			checkBox21.Visible = true;
			checkBox22.Visible = true;
			checkBox23.Visible = true;
			// These are hidden explicitly so that only the EU branch below can show them.
			checkBox24.Visible = false;
			checkBox25.Visible = false;
			checkBox26.Visible = false;
			checkBox27.Visible = false;
			checkBox28.Visible = false;
			checkBox29.Visible = false;
			checkBox30.Visible = false;

			checkBox1.Text	= string.Format("{0}",ResourceManage.GetString("PLUs"));
			checkBox2.Text	= string.Format("{0}",ResourceManage.GetString("Store Name/Address"));
			checkBox3.Text	= string.Format("{0}",ResourceManage.GetString("Extra Messages"));
			if(SlpUtils.IsNzAust)
			{
				checkBox4.Text	= string.Format("{0}",ResourceManage.GetString("Ingredients"));
			}
			else
			{
				checkBox4.Text	= string.Format("{0}",ResourceManage.GetString("Extra Messages #2"));
			}
			if(SlpUtils.IsNzAust)
			{
				checkBox5.Enabled = false;
			}
			checkBox5.Text	= string.Format("{0}",ResourceManage.GetString("Extra Messages #3"));
			checkBox6.Text	= string.Format("{0}",ResourceManage.GetString("Coupons"));
			// checkBox7 is Campaigns here, while the other fixed layouts put Preset Keys at
			// checkBox7. Code that works by box number must not assume the layouts match.
			checkBox7.Text	= string.Format("{0}",ResourceManage.GetString("Campaigns"));
			// Labelled Pop Messages, but IsCheckedOmni4000 returns Advertising_Messages for this
			// box.
			checkBox8.Text	= string.Format("{0}",ResourceManage.GetString("Pop Messages"));
			checkBox9.Text	= string.Format("{0}",ResourceManage.GetString("Department"));
			checkBox10.Text	= string.Format("{0}",ResourceManage.GetString("Group"));
			// The resource keys for these boxes contain a tab character, so the keys must match
			// exactly.
			checkBox11.Text	= string.Format("{0}",ResourceManage.GetString("Free Messages\t#1"));
			checkBox12.Text	= string.Format("{0}",ResourceManage.GetString("Free Messages\t#2"));
			checkBox13.Text	= string.Format("{0}",ResourceManage.GetString("Free Messages\t#3"));
			checkBox14.Text	= string.Format("{0}",ResourceManage.GetString("Free Messages\t#4"));
			checkBox15.Text	= string.Format("{0}",ResourceManage.GetString("Free Messages\t#5"));
			checkBox16.Text	= string.Format("{0}",ResourceManage.GetString("Free Messages\tName"));
			checkBox17.Text	= string.Format("{0}",ResourceManage.GetString("Nutrition"));
			checkBox18.Text	= string.Format("{0}",ResourceManage.GetString("Presets"));
			checkBox19.Text	= string.Format("{0}",ResourceManage.GetString("Category Presets"));
			checkBox20.Text	= string.Format("{0}",ResourceManage.GetString("Trays"));
			checkBox21.Text	= string.Format("{0}",ResourceManage.GetString("Labels"));
			checkBox22.Text	= string.Format("{0}",ResourceManage.GetString("Logos"));
			checkBox23.Text	= string.Format("{0}",ResourceManage.GetString("Scale Configuration"));
			//2010/08/20;
			if(SlpUtils.IsEUComms())
			{
				// Under EU comms, seven extra categories appear. Only mode 1, mode 2 and Select
				// All tick them, and each does so under the same EU test.
				checkBox24.Visible = true;
				checkBox25.Visible = true;
				checkBox26.Visible = true;
				checkBox27.Visible = true;
				checkBox28.Visible = true;
				checkBox29.Visible = true;
				checkBox30.Visible = true;
				checkBox24.Text	= string.Format("{0}",ResourceManage.GetString("Cooking Time"));
				checkBox25.Text	= string.Format("{0}",ResourceManage.GetString("Scheme"));
				checkBox26.Text	= string.Format("{0}",ResourceManage.GetString("Gen"));
				checkBox27.Text	= string.Format("{0}",ResourceManage.GetString("Lookup Table"));
				checkBox28.Text	= string.Format("{0}",ResourceManage.GetString("Lookup Data"));
				checkBox29.Text	= string.Format("{0}",ResourceManage.GetString("Traceability Data"));
				checkBox30.Text	= string.Format("{0}",ResourceManage.GetString("Mince Traceability Data"));
			}
		}
		/// Omni4000机种操作功能1
		private void DoOmni4000Mode1()
		{
			//全不选
			ClearAllOmni4000();
			//按钮不可选择
			buttonSelect.Enabled	= false;
			buttonClear.Enabled		= false;
			//项目全选择
			checkBox1.Checked = true;
			// Standard restore ticks checkBox1 to checkBox22, but not Scale Configuration in
			// checkBox23. It then ticks the EU boxes 24 to 30 when they are shown. Scale
			// Configuration is therefore restored only by full restore or a custom pick.
			checkBox2.Checked = true;
			checkBox3.Checked = true;
			checkBox4.Checked = true;
			if(SlpUtils.IsNzAust)
			{
				checkBox5.Checked = false;
			}
			else
			{
				checkBox5.Checked = true;
			}
			checkBox6.Checked = true;
			checkBox7.Checked = true;
			checkBox8.Checked = true;
			checkBox9.Checked = true;
			checkBox10.Checked = true;
			checkBox11.Checked = true;
			checkBox12.Checked = true;
			checkBox13.Checked = true;
			checkBox14.Checked = true;
			checkBox15.Checked = true;
			checkBox16.Checked = true;
			checkBox17.Checked = true;
			checkBox18.Checked = true;
			checkBox19.Checked = true;
			checkBox20.Checked = true;
			checkBox21.Checked = true;
			checkBox22.Checked = true;
			//2010/08/20;
			if(SlpUtils.IsEUComms())
			{
				checkBox24.Checked = true;
				checkBox25.Checked = true;
				checkBox26.Checked = true;
				checkBox27.Checked = true;
				checkBox28.Checked = true;
				checkBox29.Checked = true;
				checkBox30.Checked = true;
			}
		}
		/// Omni4000机种操作功能2
		private void DoOmni4000Mode2()
		{
			//按钮不可选择
			buttonSelect.Enabled = false;
			buttonClear.Enabled  = false;
			// Full restore ticks checkBox1 to checkBox23, and checkBox24 to checkBox30 under EU
			// comms. checkBox5 stays clear for NZ/Australia.
			SelectAllOmni4000();
		}
		/// 将Omni4000项目全选
		private void SelectAllOmni4000()
		{
			//数据项目全选
			checkBox1.Checked = true;
			checkBox2.Checked = true;
			checkBox3.Checked = true;
			checkBox4.Checked = true;
			if(SlpUtils.IsNzAust)
			{
				checkBox5.Checked = false;
			}
			else
			{
				checkBox5.Checked = true;
			}
			checkBox6.Checked = true;
			checkBox7.Checked = true;
			checkBox8.Checked = true;
			checkBox9.Checked = true;
			checkBox10.Checked = true;
			checkBox11.Checked = true;
			checkBox12.Checked = true;
			checkBox13.Checked = true;
			checkBox14.Checked = true;
			checkBox15.Checked = true;
			checkBox16.Checked = true;
			checkBox17.Checked = true;
			checkBox18.Checked = true;
			checkBox19.Checked = true;
			checkBox20.Checked = true;
			checkBox21.Checked = true;
			checkBox22.Checked = true;
			checkBox23.Checked = true;
			//2010/08/20;
			if(SlpUtils.IsEUComms())
			{
				checkBox24.Checked = true;
				checkBox25.Checked = true;
				checkBox26.Checked = true;
				checkBox27.Checked = true;
				checkBox28.Checked = true;
				checkBox29.Checked = true;
				checkBox30.Checked = true;
			}
		}
		/// 将Omni4000项目全不选
		private void ClearAllOmni4000()
		{
			//数据项目全不选
			checkBox1.Checked = false;
			checkBox2.Checked = false;
			checkBox3.Checked = false;
			checkBox4.Checked = false;
			checkBox5.Checked = false;
			checkBox6.Checked = false;
			checkBox7.Checked = false;
			checkBox8.Checked = false;
			checkBox9.Checked = false;
			checkBox10.Checked = false;
			checkBox11.Checked = false;
			checkBox12.Checked = false;
			checkBox13.Checked = false;
			checkBox14.Checked = false;
			checkBox15.Checked = false;
			checkBox16.Checked = false;
			checkBox17.Checked = false;
			checkBox18.Checked = false;
			checkBox19.Checked = false;
			checkBox20.Checked = false;
			checkBox21.Checked = false;
			checkBox22.Checked = false;
			checkBox23.Checked = false;
			//2010/08/20;
			if(SlpUtils.IsEUComms())
			{
				// The EU boxes are cleared only under EU comms. Elsewhere no shown path ticks
				// them, so they are already clear.
				checkBox24.Checked = false;
				checkBox25.Checked = false;
				checkBox26.Checked = false;
				checkBox27.Checked = false;
				checkBox28.Checked = false;
				checkBox29.Checked = false;
				checkBox30.Checked = false;
			}
		}
		/// 判断Omni4000哪些项目被选择
		private void IsCheckedOmni4000()
		{
			// Maps each ticked Omni4000 box to its Omni4000_Receive_Enum code. Example: ticking
			// checkBox8, checkBox11 and checkBox23 appends Advertising_Messages, Free_Messages_No1
			// and SCALE_CONFIGURATION, and Sort then orders them by enum value.
			if(this.checkBox1.Checked)
			{
				this.aCheckNum.Add(Omni4000_Receive_Enum.PLUs);
			}
			if(this.checkBox2.Checked)
			{
				this.aCheckNum.Add(Omni4000_Receive_Enum.Store_Name_Address);
			}
			if(this.checkBox3.Checked)
			{
				this.aCheckNum.Add(Omni4000_Receive_Enum.Extra_Messages);
			}
			if(this.checkBox4.Checked)
			{
				this.aCheckNum.Add(Omni4000_Receive_Enum.Extra_Messages2);
			}
			if(this.checkBox5.Checked)
			{
				this.aCheckNum.Add(Omni4000_Receive_Enum.Extra_Messages3);
			}
			if(this.checkBox6.Checked)
			{
				this.aCheckNum.Add(Omni4000_Receive_Enum.Coupons);
			}
			if(this.checkBox7.Checked)
			{
				this.aCheckNum.Add(Omni4000_Receive_Enum.Campaigns);
			}
			if(this.checkBox8.Checked)
			{
				this.aCheckNum.Add(Omni4000_Receive_Enum.Advertising_Messages);
			}
			if(this.checkBox9.Checked)
			{
				this.aCheckNum.Add(Omni4000_Receive_Enum.Department);
			}
			if(this.checkBox10.Checked)
			{
				this.aCheckNum.Add(Omni4000_Receive_Enum.Group);
			}
			if(this.checkBox11.Checked)
			{
				this.aCheckNum.Add(Omni4000_Receive_Enum.Free_Messages_No1);
			}
			if(this.checkBox12.Checked)
			{
				this.aCheckNum.Add(Omni4000_Receive_Enum.Free_Messages_No2);
			}
			if(this.checkBox13.Checked)
			{
				this.aCheckNum.Add(Omni4000_Receive_Enum.Free_Messages_No3);
			}
			if(this.checkBox14.Checked)
			{
				this.aCheckNum.Add(Omni4000_Receive_Enum.Free_Messages_No4);
			}
			if(this.checkBox15.Checked)
			{
				this.aCheckNum.Add(Omni4000_Receive_Enum.Free_Messages_No5);
			}
			if(this.checkBox16.Checked)
			{
				this.aCheckNum.Add(Omni4000_Receive_Enum.Free_Messages_Name);
			}
			if(this.checkBox17.Checked)
			{
				this.aCheckNum.Add(Omni4000_Receive_Enum.Nutrition);
			}
			if(this.checkBox18.Checked)
			{
				this.aCheckNum.Add(Omni4000_Receive_Enum.Presets);
			}
			if(this.checkBox19.Checked)
			{
				this.aCheckNum.Add(Omni4000_Receive_Enum.Category_Presets);
			}
			if(this.checkBox20.Checked)
			{
				this.aCheckNum.Add(Omni4000_Receive_Enum.Trays);
			}
			if(this.checkBox21.Checked)
			{
				this.aCheckNum.Add(Omni4000_Receive_Enum.Labels);
			}
			if(this.checkBox22.Checked)
			{
				this.aCheckNum.Add(Omni4000_Receive_Enum.Logos);
			}
			if(this.checkBox23.Checked)
			{
				this.aCheckNum.Add(Omni4000_Receive_Enum.SCALE_CONFIGURATION);
			}
			//2010/08/20;
			if(this.checkBox24.Checked)
			{
				// checkBox24 to checkBox30 are read without the EU test. Outside EU comms they are
				// hidden and the shown code never ticks them, so they add nothing there.
				this.aCheckNum.Add(Omni4000_Receive_Enum.Cooking_Time);
			}
			if(this.checkBox25.Checked)
			{
				this.aCheckNum.Add(Omni4000_Receive_Enum.Scheme);
			}
			if(this.checkBox26.Checked)
			{
				this.aCheckNum.Add(Omni4000_Receive_Enum.Gen);
			}
			if(this.checkBox27.Checked)
			{
				this.aCheckNum.Add(Omni4000_Receive_Enum.Lookup_Table);
			}
			if(this.checkBox28.Checked)
			{
				this.aCheckNum.Add(Omni4000_Receive_Enum.Lookup_Data);
			}
			if(this.checkBox29.Checked)
			{
				this.aCheckNum.Add(Omni4000_Receive_Enum.Traceability_Data);
			}
			if(this.checkBox30.Checked)
			{
				this.aCheckNum.Add(Omni4000_Receive_Enum.Mince_Traceability_Data);
			}
			// All entries are Omni4000_Receive_Enum values, so Sort can compare them.
			this.aCheckNum.Sort();
		}
		#endregion
		#region Private Methods Net4
		/// 初始化NET4相关项目
		private void InitialNet4()
		{
			// The fixed designer check boxes are discarded for these models. Any code that touches
			// checkBox1..checkBox34 afterwards acts on controls that are no longer on the form.
			groupBox2.Controls.Clear();
			// groupBox2 covered the area from y=125 down. The TabEx that IniCheckBoxPage adds at
			// (18,128) takes its place.
			this.Controls.Remove(groupBox2);
			// NET4, COMS, RSNET4 and EC4MCPT build pages with their own model. Every other model
			// reaching this method, which in DoInitial can only be NET3, is built as NET3.
			if (m_nModel == SlpScaleModel.NET4) 
			{
				// Each branch passes the actual NET variant, so IncludeInBackup filters the
				// receive IDs for that exact model.
				IniCheckBoxPage(SlpScaleModel.NET4);
			} 
			else if (m_nModel == SlpScaleModel.COMS)
			{
				IniCheckBoxPage(SlpScaleModel.COMS);
			}
			else if (m_nModel == SlpScaleModel.RSNET4)
			{
				IniCheckBoxPage(SlpScaleModel.RSNET4);
			}
            //8038用
            else if (m_nModel == SlpScaleModel.EC4MCPT)
            {
                IniCheckBoxPage(SlpScaleModel.EC4MCPT);
            }
            else 
			{
				IniCheckBoxPage(SlpScaleModel.NET3);
			}
		}
		/// 生成Net4項目Check Box控件
		private CheckBoxEx GetNet4CheckBoxCtrl(string sName, int nIdx, Size size, Point point, ScaleReceiveID nScaleRcvId)
		{
			// The Tag holds the boxed ScaleReceiveID. IsCheckedUni7,
			// UpdateCheckBoxCheckedStatus(int) and UpdateCheckBoxCheckedStatusNet4 all cast it
			// back, so every check box placed on a tab page must carry one.
			CheckBoxEx vCheckBox = new CheckBoxEx();
			vCheckBox.Location = point;
			// The name and TabIndex come from the running index across all pages. For example, the
			// 31st box is named checkbox30 and sits on page 2.
			vCheckBox.Name = "checkbox" + nIdx.ToString();
			vCheckBox.Size = size;
			vCheckBox.TabIndex = nIdx;
			vCheckBox.Text = sName;
			vCheckBox.Tag = nScaleRcvId;
			// This is the standard-restore default for the NET family. Unlike GetCheckBoxCtrl, it
			// also pre-ticks NUTRITION, the HDD and SW2 system info entries, all masters and
			// additional language data, but not NOTICE or WLANKEY1. Keep this list in step with
			// UpdateCheckBoxCheckedStatusNet4.
			switch(nScaleRcvId)
			{   
				case ScaleReceiveID.PLU:
				case ScaleReceiveID.MEAT:
				case ScaleReceiveID.ADVERTISE:
				case ScaleReceiveID.COUPON:
				case ScaleReceiveID.LABEL:
				case ScaleReceiveID.LOGO:
				case ScaleReceiveID.OPERATOR:
				case ScaleReceiveID.CAMPAIGN:
				case ScaleReceiveID.ADMESSAGE:
				case ScaleReceiveID.POPMESSAGE:
				case ScaleReceiveID.EXTRA4:
				case ScaleReceiveID.EXTRA5:
				case ScaleReceiveID.EXTRANAME:
				case ScaleReceiveID.PLUCASHIER:			// Direct PLU Classification
				case ScaleReceiveID.NUTRITION:			// Nutrition
				case ScaleReceiveID.EXTRA1:				// Extra Message1
				case ScaleReceiveID.EXTRA2:				// Extra Message2
				case ScaleReceiveID.EXTRA3:				// Extra Message3
				case ScaleReceiveID.SHOP:				// Shop/Store Information
				case ScaleReceiveID.GTYPE7DEP:			// Department 7 Digit(Weigh Type)
				case ScaleReceiveID.GTYPE7GROUP:		// Group 7 Digit(Weigh Type)
				case ScaleReceiveID.CLOCK:				// Set Clock
				case ScaleReceiveID.LABELABT:			// Label Abort
				case ScaleReceiveID.STARTIMAGE:			// Start Scale Image
				case ScaleReceiveID.BTLANGUAGE:			// Button Language Sw2 Set
				case ScaleReceiveID.LNLANGUAGE:			// Label Language Sw1 Set
				case ScaleReceiveID.SAFETYSWITCH:		// Safety Switch Set
				case ScaleReceiveID.MACHINENUM:			// Machine No.
				case ScaleReceiveID.SCLOKPRICELIMIT:	// Scale Selling Price Limit
				case ScaleReceiveID.SCLOKWEIGHTLIMIT:	// Scale Weight Limit
				case ScaleReceiveID.SCLOKPIECELIMIT:	// Scale Piece Limit
				case ScaleReceiveID.HDD_INFO_NET: // STORE HDD INFORMATION
				case ScaleReceiveID.SEND_SYSTEM_INFO_SW2_NET: // SYSTEM INFORMATION SW2 DATA
				case ScaleReceiveID.SYSTEM_INFO_SW2_NET:	
				case ScaleReceiveID.ALL_MASTER_BACKUP_RESTORE_INFO_NET: // ALL MASTERS
				case ScaleReceiveID.LANGUAGE_BACKUP_RESTORE_INFO_NET: // ADDITIONAL LANGUAGE DATA
					// These IDs start ticked. This is what the user sees right after Load, because
					// the first mode-1 update ran before any tab page existed.
					vCheckBox.Checked = true;
					break;
				default:
					// Every other ID that IncludeInBackup accepts for the model starts unticked.
					vCheckBox.Checked = false;
					break;
			}
			return vCheckBox;
		}
		/// Net4机种操作功能1
		private void DoNet4Mode1()
		{
			// Re-applies the NET pre-tick list to every generated box. During Load no TabEx exists
			// yet, so only the button disabling below takes effect, and the factory supplies the
			// first ticks.
			UpdateCheckBoxCheckedStatusNet4(1);
			//按钮不可选择
			buttonSelect.Enabled	= false;
			buttonClear.Enabled		= false;
		}
		/// Net4机种操作功能2
		private void DoNet4Mode2()
		{
			// Full restore ticks every generated box, including those outside the standard list,
			// through the same helper that Select All uses.
			UpdateCheckBoxCheckedStatus(true);
			//按钮不可选择
			buttonSelect.Enabled = false;
			buttonClear.Enabled  = false;
		}
		/// 根据设置项目Net4的ChekBox控件选择状态
		private void UpdateCheckBoxCheckedStatusNet4(int nType)
		{
			// A null result means the tab pages have not been built yet, which happens during the
			// first DoMode1 call from Load.
			TabEx tabControl = GetTabControl();
			if (tabControl == null) return;
			// The TabEx's child controls are its TabPages, and each page's children are the
			// generated check boxes. The two nested loops therefore reach every box on every page.
			foreach (Control vControl in tabControl.Controls)
			{
				if (vControl is TabPage)
				{
					foreach (Control vChildControl in vControl.Controls)
					{
						if (vChildControl is CheckBoxEx)
						{
							// Any nType other than 1 leaves every box unchanged.
							if (1 == nType)
							{	
								// This list must match GetNet4CheckBoxCtrl so that returning to
								// standard mode restores the same ticks as the initial build.
								switch ((int)((CheckBoxEx)vChildControl).Tag)
								{
									//数据项目全选
									case (int)ScaleReceiveID.PLU:					// PLU
									case (int)ScaleReceiveID.MEAT:					// Ingredient
									case (int)ScaleReceiveID.PLUCASHIER:			// Direct PLU Classification
									case (int)ScaleReceiveID.ADVERTISE:				// Extra Message
									case (int)ScaleReceiveID.NUTRITION:				// Nutrition
									case (int)ScaleReceiveID.COUPON:				// VirtualCoupon
									case (int)ScaleReceiveID.EXTRA1:				// Extra Message1
									case (int)ScaleReceiveID.EXTRA2:				// Extra Message2
									case (int)ScaleReceiveID.EXTRA3:				// Extra Message3
									case (int)ScaleReceiveID.EXTRA4:
									case (int)ScaleReceiveID.EXTRA5:
									case (int)ScaleReceiveID.EXTRANAME:
									case (int)ScaleReceiveID.LABEL:
									case (int)ScaleReceiveID.LOGO:
									case (int)ScaleReceiveID.OPERATOR:
									case (int)ScaleReceiveID.CAMPAIGN:
									case (int)ScaleReceiveID.ADMESSAGE:
									case (int)ScaleReceiveID.POPMESSAGE:
									case (int)ScaleReceiveID.SHOP:					// Shop/Store Information
									case (int)ScaleReceiveID.GTYPE7DEP:				// Department 7 Digit(Weigh Type)
									case (int)ScaleReceiveID.GTYPE7GROUP:			// Group 7 Digit(Weigh Type)
									case (int)ScaleReceiveID.CLOCK:					// Set Clock
									case (int)ScaleReceiveID.LABELABT:				// Label Abort
									case (int)ScaleReceiveID.STARTIMAGE:			// Start Scale Image
									case (int)ScaleReceiveID.BTLANGUAGE:			// Button Language Sw2 Set
									case (int)ScaleReceiveID.LNLANGUAGE:			// Label Language Sw1 Set
									case (int)ScaleReceiveID.SAFETYSWITCH:			// Safety Switch Set
									case (int)ScaleReceiveID.MACHINENUM:			// Machine No.
									case (int)ScaleReceiveID.SCLOKPRICELIMIT:		// Scale Selling Price Limit
									case (int)ScaleReceiveID.SCLOKWEIGHTLIMIT:		// Scale Weight Limit
									case (int)ScaleReceiveID.SCLOKPIECELIMIT:		// Scale Piece Limit
									case (int)ScaleReceiveID.HDD_INFO_NET: // STORE HDD INFORMATION
									case (int)ScaleReceiveID.SYSTEM_INFO_SW2_NET: // SYSTEM INFORMATION SW2 DATA
									case (int)ScaleReceiveID.SEND_SYSTEM_INFO_SW2_NET: // SYSTEM INFORMATION SW2 DATA
									case (int) ScaleReceiveID.ALL_MASTER_BACKUP_RESTORE_INFO_NET: // ALL MASTERS
									case (int)ScaleReceiveID.LANGUAGE_BACKUP_RESTORE_INFO_NET: // ADDITIONAL LANGUAGE DATA
									((CheckBoxEx)vChildControl).Checked	= true;
										break;
									//数据项目全不选
									default:
										((CheckBoxEx)vChildControl).Checked = false;
										// IDs outside the list are cleared. A box ticked in full
										// restore or custom mode goes back to unticked when
										// standard restore is chosen again.
										break;
								}
							}
						}
					}
				}
			}
		}
		#endregion
		#region Private Methods UNI7
		/// 初始化UNI7相关项目
		private void InitialUni7()
		{
			// Same teardown as InitialNet4, then the pages are built for UNI7. IncludeInBackup
			// filters for UNI7, and GetCheckBoxCtrl supplies the pre-ticks.
			groupBox2.Controls.Clear();
			this.Controls.Remove(groupBox2);
			IniCheckBoxPage(SlpScaleModel.UNI7);
		}
		/// <summary>
		/// Replaces groupBox2 with a TabEx of generated check boxes, one for each receive ID the
		/// model backs up. Boxes fill a page column by column, ten to a column and three columns to
		/// a page, and a new page starts when the next box would need a fourth column. InitialUni7,
		/// InitialWpl5000 and InitialNet4 each call it once per dialog, before any status update or
		/// read-back can see the boxes.
		/// </summary>
		private void IniCheckBoxPage(SlpScaleModel nModel)
		{
			// The form width is tied to groupBox1 so that the tab control, which is given the same
			// width, fits with a margin.
			this.Width = groupBox1.Width + 30;
			TabEx tabControl = new TabEx();
			tabControl.Location = new System.Drawing.Point(18, 128);
			tabControl.Multiline = true;
			tabControl.Name = "tabControl1";
			tabControl.SelectedIndex = 0;
			// GetTabPage derives the page size from this size, so Size must be set before the
			// first page is created. A control 1146 wide and 310 tall gives pages of 1106 by 285.
			tabControl.Size = new System.Drawing.Size(groupBox1.Width, 310);
			tabControl.TabIndex = 0;
			int nTabPageIdx = 1;
			TabPage vTabPage = GetTabPage(tabControl, nTabPageIdx);
			tabControl.TabPages.Add(vTabPage);
			// The first page is selected so that it is the one shown when the dialog opens, even
			// after later pages are added.
			tabControl.SelectedTab = vTabPage;
			
			// Until the TabEx is added here, GetTabControl returns null, so every update and
			// read-back method returns without doing anything.
			this.Controls.Add(tabControl);
			int nIndex = 0;
			// Boxes are 180 by 24. GetPoint places them 25 pixels apart vertically and at x=29,
			// 211 and 395, which leaves a 1-pixel gap between rows and 2 to 4 pixels between
			// columns.
			Size NetSize = new Size(180, 24);
			//初始化初始化位置
			int nCol = 0;
			int nRow = 0;
			// Walks every receive ID below SCALE_RECEIVE_ID_NUM. Only IDs that
			// SlpScaleBackup.IncludeInBackup accepts for this model get a box, and the order of
			// the boxes follows the enum order.
			for (int i = 0; i < (int) ScaleReceiveID.SCALE_RECEIVE_ID_NUM; i++) 
			{
				// SYSTEM_INFORMATION_SW1 is never offered for restore on any tab-page model.
				if (i == (int)ScaleReceiveID.SYSTEM_INFORMATION_SW1)
				{
					continue;
				}
                //Uni3 Restore processing: スケール機能モードビット 
                if(m_bIsUni3 && (i == (int)ScaleReceiveID.WLANKEY1))
				{
					// With m_bIsUni3 set, WLANKEY1, NOTICE, KEYTYPE and OPTIONFUNC are skipped
					// before IncludeInBackup is consulted, so they get no box whatever that method
					// returns. The pre-tick entries for NOTICE and WLANKEY1 then never match any
					// box.
					continue;
				}
                if (m_bIsUni3 && (i == (int)ScaleReceiveID.NOTICE))
                {
                    continue;
                }
                if (m_bIsUni3 && (i == (int)ScaleReceiveID.KEYTYPE))
                {
                    continue;
                }
                //Uni3 Restore processing: アヒルド ロドウア 
                if (m_bIsUni3 && (i == (int)ScaleReceiveID.OPTIONFUNC))
                {
                    continue;
                }
                // DATE_TIME and TOUCH_CALIBRATION are offered only when m_bIsUni3 is set.
                if(!m_bIsUni3 && (i == (int)ScaleReceiveID.DATE_TIME || i == (int)ScaleReceiveID.TOUCH_CALIBRATION))
				{
					continue;
				}
				// SCALECONFIGURATION is excluded here. IsCheckedUni7 adds it back when
				// SYSTEM_INFO_SW2 is ticked.
				if (SlpScaleBackup.IncludeInBackup(nModel, (ScaleReceiveID) i) && i != (int) ScaleReceiveID.SCALECONFIGURATION) 
				{
					// Each page holds 3 blocks of 10 boxes, so 30 per page. When the third block
					// fills, a new tab page starts and both counters reset. Example: the 31st
					// accepted ID lands on page 2 at the top of the first block.
					if (nRow == 3) 
					{
						// nRow reaches 3 only after the 30th box on a page, so this check runs
						// just before the 31st, 61st and later boxes are placed.
						nTabPageIdx++;
						vTabPage = GetTabPage(tabControl, nTabPageIdx);
						tabControl.TabPages.Add(vTabPage);
						nCol = 0;
						nRow = 0;
					}
					// UNI7, the NET family and the remaining models (WPL5000) differ only in which
					// IDs each factory pre-ticks.
					if (nModel == SlpScaleModel.UNI7) 
					{
						// The resource key is the enum member name, so renaming a ScaleReceiveID
						// member changes the label lookup.
						vTabPage.Controls.Add(GetCheckBoxCtrl(string.Format("{0}",ResourceManage.GetString(Enum.GetName(typeof(ScaleReceiveID), (ScaleReceiveID) i))), nIndex, NetSize, GetPoint(nCol, nRow), (ScaleReceiveID) i));
					} 
					else if ((nModel == SlpScaleModel.NET4) || (nModel == SlpScaleModel.RSNET4) || (nModel == SlpScaleModel.EC4MCPT) || (nModel == SlpScaleModel.COMS) || (nModel == SlpScaleModel.NET3))
					{
						// The NET family uses its own pre-tick list. The model passed here is
						// whichever of NET4, COMS, RSNET4, EC4MCPT or NET3 InitialNet4 chose.
						vTabPage.Controls.Add(GetNet4CheckBoxCtrl(string.Format("{0}", ResourceManage.GetString(Enum.GetName(typeof(ScaleReceiveID), (ScaleReceiveID)i))), nIndex, NetSize, GetPoint(nCol, nRow), (ScaleReceiveID)i));
					} 
					else
					{
						// Reached for WPL5000 from InitialWpl5000, and for any other model this
						// method is given that is neither UNI7 nor in the NET family.
						vTabPage.Controls.Add(GetWpl5000CheckBoxCtrl(string.Format("{0}",ResourceManage.GetString(Enum.GetName(typeof(ScaleReceiveID), (ScaleReceiveID) i))), nIndex, NetSize, GetPoint(nCol, nRow), (ScaleReceiveID) i));
					}
					// nIndex keeps counting across pages, so box names and TabIndex values stay
					// unique within the dialog.
					nCol++;
					// After 10 boxes in one block, nCol wraps to 0 and nRow moves to the next
					// block.
					if (nCol % 10 == 0) 
					{
						// Example: after the 10th box nCol becomes 10, so it wraps to 0 and nRow
						// becomes 1. The 11th box then goes to GetPoint(0, 1), which is x=211,
						// y=23.
						nCol = 0;
						nRow++;
					}
					nIndex++;
				}
			}
		}
		private TabPage GetTabPage(TabEx tabControl, int nTabPageIdx)
		{
			// The page title is looked up with a page-number suffix, so a resource key is needed
			// for each page count that can occur.
			TabPage vTabPage = new TabPage(ResourceManage.GetString("Data to Restore " + nTabPageIdx.ToString()));
			// The page is placed at (2,2) and sized 40 pixels narrower and 25 shorter than the tab
			// control. For the 1146 by 310 control built in IniCheckBoxPage, that gives 1106 by
			// 285.
			vTabPage.Location = new System.Drawing.Point(2, 2);
			vTabPage.Size = new Size(tabControl.Size.Width - 40, tabControl.Size.Height - 25);
			return vTabPage;
		}
		private bool IsNeedAddTabPage(int nRow, Size pageSize)
		{
			// Returns true when the space left below row nRow on a page of the given height is
			// less than one 25-pixel row. Example: on a 285-pixel page, row 9 leaves 285 − (23 +
			// 225) = 37 and returns false, while row 10 leaves 12 and returns true. Ten rows
			// therefore fit.
			int nStart = 23, nHight = 24, nGap = 1;
			if ((pageSize.Height - (nStart + nRow * (nHight + nGap))) < (nHight + nGap)) 
			{
				return true;
			}
			return false;
		}
		/// 生成UNI7項目Check Box控件
		private CheckBoxEx GetCheckBoxCtrl(string sName, int nIdx, Size size, Point point, ScaleReceiveID nScaleRcvId)
		{
			// Builds one UNI7 box with the same name, index and Tag scheme as GetNet4CheckBoxCtrl.
			// Only the list of IDs that start ticked differs.
			CheckBoxEx vCheckBox = new CheckBoxEx();
			vCheckBox.Location = point;
			vCheckBox.Name = "checkbox" + nIdx.ToString();
			vCheckBox.Size = size;
			vCheckBox.TabIndex = nIdx;
			vCheckBox.Text = sName;
			vCheckBox.Tag = nScaleRcvId;
			// The UNI7 standard-restore default. It must match the list in
			// UpdateCheckBoxCheckedStatus(int) so that re-selecting standard mode gives the same
			// ticks as the initial build.
			switch(nScaleRcvId)
			{   
				case ScaleReceiveID.PLU:
				case ScaleReceiveID.MEAT:
				case ScaleReceiveID.ADVERTISE:
				case ScaleReceiveID.COUPON:
				case ScaleReceiveID.LABEL:
				case ScaleReceiveID.LOGO:
				case ScaleReceiveID.OPERATOR:
				case ScaleReceiveID.CAMPAIGN:
				case ScaleReceiveID.ADMESSAGE:
				case ScaleReceiveID.POPMESSAGE:
				case ScaleReceiveID.EXTRA4:
				case ScaleReceiveID.EXTRA5:
				case ScaleReceiveID.EXTRANAME:
				case ScaleReceiveID.PLUCASHIER:			// Direct PLU Classification
				case ScaleReceiveID.EXTRA1:				// Extra Message1
				case ScaleReceiveID.EXTRA2:				// Extra Message2
				case ScaleReceiveID.EXTRA3:				// Extra Message3
				case ScaleReceiveID.SHOP:				// Shop/Store Information
				case ScaleReceiveID.GTYPE7DEP:			// Department 7 Digit(Weigh Type)
				case ScaleReceiveID.GTYPE7GROUP:		// Group 7 Digit(Weigh Type)
				case ScaleReceiveID.CLOCK:				// Set Clock
				case ScaleReceiveID.LABELABT:			// Label Abort
				case ScaleReceiveID.STARTIMAGE:			// Start Scale Image
				case ScaleReceiveID.BTLANGUAGE:			// Button Language Sw2 Set
				case ScaleReceiveID.LNLANGUAGE:			// Label Language Sw1 Set
				case ScaleReceiveID.SAFETYSWITCH:		// Safety Switch Set
				case ScaleReceiveID.MACHINENUM:			// Machine No.
				case ScaleReceiveID.SCLOKPRICELIMIT:	// Scale Selling Price Limit
				case ScaleReceiveID.SCLOKWEIGHTLIMIT:	// Scale Weight Limit
				case ScaleReceiveID.SCLOKPIECELIMIT:	// Scale Piece Limit
				case ScaleReceiveID.NOTICE:
				case ScaleReceiveID.WLANKEY1:
					// When m_bIsUni3 is set, NOTICE and WLANKEY1 never reach this factory, so only
					// the rest of this list can start ticked.
					vCheckBox.Checked = true;
					break;
				default:
					vCheckBox.Checked = false;
					break;
			}
			return vCheckBox;
		}
		/// 生成項目的坐標点
		private Point GetPoint(int nRow, int nCol)
		{
			// The first argument is the vertical slot, and y = 23 + slot × 25. The second argument
			// picks the column's x: 29, 211, 395 or 565. Example: GetPoint(4, 1) returns (211,
			// 123).
			int nHight = 24, nWidth = 0, nStart = 23, nLeft = 29, nLeft1 = 211, nLeft2 = 395, nLeft3 = 565, nLeft4 = 10, nSpace = 1;
			// A second argument outside 0..3 leaves nLeft4 at its initial 10.
			switch (nCol)
			{
				case 0:
					nLeft4	= nLeft;
					break;
				case 1:
					nLeft4	= nLeft1;
					break;
				case 2:
					nLeft4	= nLeft2;
					break;
				case 3:
					nLeft4	= nLeft3;
					break;
			}
			// nWidth holds the vertical coordinate of the box, not a width.
			nWidth	= nStart + nRow * (nHight + nSpace);
			return new System.Drawing.Point(nLeft4, nWidth);	
		}
		/// UNI7机种操作功能1
		private void DoUni7Model()
		{
			// Standard restore for UNI7 re-applies the GetCheckBoxCtrl pre-tick list. During Load
			// this returns early, and only the button disabling applies.
			UpdateCheckBoxCheckedStatus(1);
			//按钮不可选择
			buttonSelect.Enabled	= false;
			buttonClear.Enabled		= false;
		}
		/// UNI7机种操作功能2
		private void DoUni7Mode2()
		{
			// Full restore ticks every generated UNI7 box, on every page, whatever its ID.
			UpdateCheckBoxCheckedStatus(true);
			//按钮不可选择
			buttonSelect.Enabled = false;
			buttonClear.Enabled  = false;
		}
		/// 判断UNI7哪些项目被选择
		private void IsCheckedUni7()
		{
			// Shared by UNI7, WPL5000 and the NET family. Pages and their boxes are walked in
			// creation order, so the ints come out in ascending ScaleReceiveID order, with
			// SCALECONFIGURATION placed straight after SYSTEM_INFO_SW2 whatever its own value.
			// Example: with PLU and SYSTEM_INFO_SW2 ticked, three ints are appended.
			TabEx tabControl = GetTabControl();
			if (tabControl == null) return;
			// Only check boxes placed directly on a TabPage are read, which matches how
			// IniCheckBoxPage places them.
			foreach (Control vControl in tabControl.Controls)
			{
				if (vControl is TabPage)
				{
					foreach (Control vChildControl in vControl.Controls)
					{
						if (vChildControl is CheckBoxEx)
						{
							if (((CheckBoxEx)vChildControl).Checked)
							{
								// SCALECONFIGURATION never gets its own check box, because
								// IniCheckBoxPage skips it. It is added here only as a companion
								// of SYSTEM_INFO_SW2, so ticking that box returns both codes. The
								// codes are added as ints and, unlike the fixed-layout models, the
								// list is not sorted.
								aCheckNum.Add((int)((ScaleReceiveID)((CheckBoxEx)vChildControl).Tag));
								if(((ScaleReceiveID)((CheckBoxEx)vChildControl).Tag) == ScaleReceiveID.SYSTEM_INFO_SW2)
								{
									aCheckNum.Add((int)ScaleReceiveID.SCALECONFIGURATION);
								}
							}
						}
					}
				}
			}
		}
		/// 将UNI7项目全选
		private void SelectAllUni7()
		{
			// Select All for every tab-page model, not just UNI7. It ticks every generated box on
			// every page.
			UpdateCheckBoxCheckedStatus(true);
		}
		/// 将UNI7项目全不选
		private void ClearAllUni7()
		{
			// Clear All for every tab-page model. It unticks every generated box, including those
			// standard restore would tick.
			UpdateCheckBoxCheckedStatus(false);
		}
		/// 取得restore UNI7项目Tab control控件
		private TabEx GetTabControl()
		{
			// Returns the first TabEx directly on the form. Only one is ever added, by
			// IniCheckBoxPage.
			foreach (Control vControl in this.Controls)
			{
				// Returns null before IniCheckBoxPage has run, and for the fixed-layout models,
				// which never add a TabEx. That is why every caller checks for null.
				if (vControl is TabEx) return (TabEx)vControl;
			}
			return null;
		}
		/// 取得restore UNI7项目Tab page控件
		private TabPage GetTabPage(TabEx tabControl)
		{
			// Returns the first TabPage of the given control, or null when it has none.
			foreach (Control vControl in tabControl.Controls)
			{
				if (vControl is TabPage) return (TabPage)vControl;
			}
			return null;
		}
		/// 根据设置项目UNI7的ChekBox控件选择状态
		private void UpdateCheckBoxCheckedStatus(bool bIsChecked)
		{
			// Sets every generated box on every page to the same state, whatever its Tag.
			TabEx tabControl = GetTabControl();
			if (tabControl == null) return;
			foreach (Control vControl in tabControl.Controls)
			{
				if (vControl is TabPage)
				{
					foreach (Control vChildControl in vControl.Controls)
					{
						if (vChildControl is CheckBoxEx)
						{
							((CheckBoxEx)vChildControl).Checked	= bIsChecked;
						}
					}
				}
			}
		}
		/// 根据设置项目UNI7的ChekBox控件选择状态
		private void UpdateCheckBoxCheckedStatus(int nType)
		{
			// The UNI7 standard-restore update, matching the list in GetCheckBoxCtrl. Boxes whose
			// ID is not listed are cleared.
			TabEx tabControl = GetTabControl();
			if (tabControl == null) return;
			foreach (Control vControl in tabControl.Controls)
			{
				if (vControl is TabPage)
				{
					foreach (Control vChildControl in vControl.Controls)
					{
						if (vChildControl is CheckBoxEx)
						{
							// Only nType 1 is acted on, and any other value leaves the boxes as
							// they are.
							if (1 == nType)
							{
								// The Tag holds a ScaleReceiveID. Unboxing it straight to int
								// works only because the enum's underlying type is int.
								switch ((int)((CheckBoxEx)vChildControl).Tag)
								{
									//数据项目全选
									case (int)ScaleReceiveID.PLU:					// PLU
									case (int)ScaleReceiveID.MEAT:					// Ingredient
									case (int)ScaleReceiveID.PLUCASHIER:			// Direct PLU Classification
									case (int)ScaleReceiveID.ADVERTISE:				// Extra Message
									case (int)ScaleReceiveID.COUPON:				// VirtualCoupon
									case (int)ScaleReceiveID.EXTRA1:				// Extra Message1
									case (int)ScaleReceiveID.EXTRA2:				// Extra Message2
									case (int)ScaleReceiveID.EXTRA3:				// Extra Message3
									case (int)ScaleReceiveID.EXTRA4:
									case (int)ScaleReceiveID.EXTRA5:
									case (int)ScaleReceiveID.EXTRANAME:
									case (int)ScaleReceiveID.LABEL:
									case (int)ScaleReceiveID.LOGO:
									case (int)ScaleReceiveID.OPERATOR:
									case (int)ScaleReceiveID.CAMPAIGN:
									case (int)ScaleReceiveID.ADMESSAGE:
									case (int)ScaleReceiveID.POPMESSAGE:
									case (int)ScaleReceiveID.SHOP:					// Shop/Store Information
									case (int)ScaleReceiveID.GTYPE7DEP:				// Department 7 Digit(Weigh Type)
									case (int)ScaleReceiveID.GTYPE7GROUP:			// Group 7 Digit(Weigh Type)
									case (int)ScaleReceiveID.CLOCK:					// Set Clock
									case (int)ScaleReceiveID.LABELABT:				// Label Abort
									case (int)ScaleReceiveID.STARTIMAGE:			// Start Scale Image
									case (int)ScaleReceiveID.BTLANGUAGE:			// Button Language Sw2 Set
									case (int)ScaleReceiveID.LNLANGUAGE:			// Label Language Sw1 Set
									case (int)ScaleReceiveID.SAFETYSWITCH:			// Safety Switch Set
									case (int)ScaleReceiveID.MACHINENUM:			// Machine No.
									case (int)ScaleReceiveID.SCLOKPRICELIMIT:		// Scale Selling Price Limit
									case (int)ScaleReceiveID.SCLOKWEIGHTLIMIT:		// Scale Weight Limit
									case (int)ScaleReceiveID.SCLOKPIECELIMIT:		// Scale Piece Limit
									case (int)ScaleReceiveID.NOTICE:
									case (int)ScaleReceiveID.WLANKEY1:
										((CheckBoxEx)vChildControl).Checked = true;
										break;
									//数据项目全不选
									default:
										((CheckBoxEx)vChildControl).Checked = false;
										break;
								}
							}
						}
					}
				}
			}
		}
		#endregion
		#region Private Methods WPL5000
		/// <summary>
		/// Same teardown as InitialUni7, but the pages are built for WPL5000, so IncludeInBackup
		/// filters for that model and GetWpl5000CheckBoxCtrl supplies the pre-ticks.
		/// </summary>
		void InitialWpl5000()
		{
			groupBox2.Controls.Clear();
			this.Controls.Remove(groupBox2);
			IniCheckBoxPage(SlpScaleModel.WPL5000);
		}

		private void DoWpl5000Mode1()
		{
			// WPL5000 standard restore re-applies the WPL5000 pre-tick list and locks Select and
			// Clear. During Load the update returns early because no tab control exists yet.
			UpdateWpl5000CheckBoxCheckedStatus(1);
			//按钮不可选择
			buttonSelect.Enabled	= false;
			buttonClear.Enabled		= false;
		}

		private void DoWpl5000Mode2()
		{
			// WPL5000 full restore uses the shared helper that ticks every box, the same one UNI7
			// and the NET family use.
			UpdateCheckBoxCheckedStatus(true);
			//按钮不可选择
			buttonSelect.Enabled	= false;
			buttonClear.Enabled		= false;
		}

		private CheckBoxEx GetWpl5000CheckBoxCtrl(string sName, int nIdx, Size size, Point point, ScaleReceiveID nScaleRcvId)
		{
			// Builds a WPL5000 box with the same name, index and Tag scheme as the other
			// factories, so IsCheckedUni7 can read it back.
			CheckBoxEx vCheckBox = new CheckBoxEx();
			vCheckBox.Location = point;
			vCheckBox.Name = "checkbox" + nIdx.ToString();
			vCheckBox.Size = size;
			vCheckBox.TabIndex = nIdx;
			vCheckBox.Text = sName;
			vCheckBox.Tag = nScaleRcvId;
			// This list is the same as GetCheckBoxCtrl's. WPL5000 differs from UNI7 only in which
			// IDs IncludeInBackup returns.
			switch(nScaleRcvId)
			{   
				case ScaleReceiveID.PLU:
				case ScaleReceiveID.MEAT:
				case ScaleReceiveID.ADVERTISE:
				case ScaleReceiveID.COUPON:
				case ScaleReceiveID.LABEL:
				case ScaleReceiveID.LOGO:
				case ScaleReceiveID.OPERATOR:
				case ScaleReceiveID.CAMPAIGN:
				case ScaleReceiveID.ADMESSAGE:
				case ScaleReceiveID.POPMESSAGE:
				case ScaleReceiveID.EXTRA4:
				case ScaleReceiveID.EXTRA5:
				case ScaleReceiveID.EXTRANAME:
				case ScaleReceiveID.PLUCASHIER:			// Direct PLU Classification
				case ScaleReceiveID.EXTRA1:				// Extra Message1
				case ScaleReceiveID.EXTRA2:				// Extra Message2
				case ScaleReceiveID.EXTRA3:				// Extra Message3
				case ScaleReceiveID.SHOP:				// Shop/Store Information
				case ScaleReceiveID.GTYPE7DEP:			// Department 7 Digit(Weigh Type)
				case ScaleReceiveID.GTYPE7GROUP:		// Group 7 Digit(Weigh Type)
				case ScaleReceiveID.CLOCK:				// Set Clock
				case ScaleReceiveID.LABELABT:			// Label Abort
				case ScaleReceiveID.STARTIMAGE:			// Start Scale Image
				case ScaleReceiveID.BTLANGUAGE:			// Button Language Sw2 Set
				case ScaleReceiveID.LNLANGUAGE:			// Label Language Sw1 Set
				case ScaleReceiveID.SAFETYSWITCH:		// Safety Switch Set
				case ScaleReceiveID.MACHINENUM:			// Machine No.
				case ScaleReceiveID.SCLOKPRICELIMIT:	// Scale Selling Price Limit
				case ScaleReceiveID.SCLOKWEIGHTLIMIT:	// Scale Weight Limit
				case ScaleReceiveID.SCLOKPIECELIMIT:	// Scale Piece Limit
				case ScaleReceiveID.NOTICE:
				case ScaleReceiveID.WLANKEY1:
					vCheckBox.Checked = true;
					break;
				default:
					vCheckBox.Checked = false;
					break;
			}
			return vCheckBox;
		}

		private void UpdateWpl5000CheckBoxCheckedStatus(int nType)
		{
			// Walks every page's boxes in the same way as the UNI7 and NET updates. An nType other
			// than 1 leaves every box as it is.
			TabEx tabControl = GetTabControl();
			if (tabControl == null) return;
			foreach (Control vControl in tabControl.Controls)
			{
				if (vControl is TabPage)
				{
					foreach (Control vChildControl in vControl.Controls)
					{
						if (vChildControl is CheckBoxEx)
						{
							if (1 == nType)
							{
								// This must stay identical to the list in GetWpl5000CheckBoxCtrl.
								switch ((int)((CheckBoxEx)vChildControl).Tag)
								{
									//数据项目全选
									case (int)ScaleReceiveID.PLU:					// PLU
									case (int)ScaleReceiveID.MEAT:					// Ingredient
									case (int)ScaleReceiveID.PLUCASHIER:			// Direct PLU Classification
									case (int)ScaleReceiveID.ADVERTISE:				// Extra Message
									case (int)ScaleReceiveID.COUPON:				// VirtualCoupon
									case (int)ScaleReceiveID.EXTRA1:				// Extra Message1
									case (int)ScaleReceiveID.EXTRA2:				// Extra Message2
									case (int)ScaleReceiveID.EXTRA3:				// Extra Message3
									case (int)ScaleReceiveID.EXTRA4:
									case (int)ScaleReceiveID.EXTRA5:
									case (int)ScaleReceiveID.EXTRANAME:
									case (int)ScaleReceiveID.LABEL:
									case (int)ScaleReceiveID.LOGO:
									case (int)ScaleReceiveID.OPERATOR:
									case (int)ScaleReceiveID.CAMPAIGN:
									case (int)ScaleReceiveID.ADMESSAGE:
									case (int)ScaleReceiveID.POPMESSAGE:
									case (int)ScaleReceiveID.SHOP:					// Shop/Store Information
									case (int)ScaleReceiveID.GTYPE7DEP:				// Department 7 Digit(Weigh Type)
									case (int)ScaleReceiveID.GTYPE7GROUP:			// Group 7 Digit(Weigh Type)
									case (int)ScaleReceiveID.CLOCK:					// Set Clock
									case (int)ScaleReceiveID.LABELABT:				// Label Abort
									case (int)ScaleReceiveID.STARTIMAGE:			// Start Scale Image
									case (int)ScaleReceiveID.BTLANGUAGE:			// Button Language Sw2 Set
									case (int)ScaleReceiveID.LNLANGUAGE:			// Label Language Sw1 Set
									case (int)ScaleReceiveID.SAFETYSWITCH:			// Safety Switch Set
									case (int)ScaleReceiveID.MACHINENUM:			// Machine No.
									case (int)ScaleReceiveID.SCLOKPRICELIMIT:		// Scale Selling Price Limit
									case (int)ScaleReceiveID.SCLOKWEIGHTLIMIT:		// Scale Weight Limit
									case (int)ScaleReceiveID.SCLOKPIECELIMIT:		// Scale Piece Limit
									case (int)ScaleReceiveID.NOTICE:
									case (int)ScaleReceiveID.WLANKEY1:
										((CheckBoxEx)vChildControl).Checked = true;
										break;
									//数据项目全不选
									default:
										((CheckBoxEx)vChildControl).Checked = false;
										break;
								}
							}
						}
					}
				}
			}
		}
		#endregion
		#region Public Methods
		/// <summary>
		/// True only for a BC4000 for which SlpUtils.IsChinaBc4000 is false. Each dispatcher tests
		/// this in its first branch and IsChinaBc4000 in its second, so a BC4000 lands in exactly
		/// one of the two.
		/// </summary>
		private bool IsNonChinaBc4000(SlpScaleModel nModel)
		{
			// A BC4000 goes to the AC4000 layout unless IsChinaBc4000 holds, in which case it goes
			// to AC4000XT.
			return (nModel == SlpScaleModel.BC4000 && !SlpUtils.IsChinaBc4000(nModel));
		}
		/// 初始化操作
		private void DoInitial()
		{
			// The branch order here must be the same in DoInitial, DoMode1, DoMode2, IsChecked,
			// SelectAll and ClearAll. A model sent to one layout at init must use that same
			// layout's handlers. A model matching no branch gets no check boxes, and OK returns an
			// empty list.
			if(m_nModel == SlpScaleModel.AC1000 || IsNonChinaBc4000(m_nModel))
			{
				// An AC1000, or a BC4000 that IsChinaBc4000 rejects, gets the 26-box AC4000
				// layout.
				InitialAC4000();//AC4000
			}
			else if(m_nModel == SlpScaleModel.AC1000XT || SlpUtils.IsChinaBc4000(m_nModel))
			{
				// SlpUtils.IsChinaBc4000 is tested here for every model not matched above, not
				// only for BC4000.
				InitialAC4000XT();//AC4000XT
			}
            else if(m_nModel == SlpScaleModel.SR2000)
			{
				InitialSR2000();//SR2000
			}
			else if(m_nModel == SlpScaleModel.AstraXT)
			{
				InitialAstraXT();//AstraXT
			}
			else if(m_nModel == SlpScaleModel.OMNI4000)
			{
				InitialOmni4000();//Omni4000
			}
			else if(m_nModel == SlpScaleModel.UNI7)
			{
				InitialUni7();//UNI7
			}
			else if(m_nModel == SlpScaleModel.WPL5000)
			{
				InitialWpl5000();
			}
			else if (m_nModel == SlpScaleModel.NET4 || m_nModel == SlpScaleModel.RSNET4 || m_nModel == SlpScaleModel.EC4MCPT || m_nModel == SlpScaleModel.COMS || m_nModel == SlpScaleModel.NET3) 
			{
				// All five NET variants share one init path, and InitialNet4 tells them apart
				// again when it builds the pages.
				InitialNet4();
			}
		}
		/// 操作功能1
		private void DoMode1()
		{
			// Standard restore. It runs from radioButton1 and radioButton3, and first from Load
			// before DoInitial, when the fixed-layout boxes are still hidden and the tab-page
			// boxes do not exist yet.
			if(m_nModel == SlpScaleModel.AC1000 || IsNonChinaBc4000(m_nModel))
			{
				DoAC4000Mode1();//AC4000
			}
			else if(m_nModel == SlpScaleModel.AC1000XT || SlpUtils.IsChinaBc4000(m_nModel))
			{
				DoAC4000XTMode1();//AC4000XT
			}
			else if(m_nModel == SlpScaleModel.SR2000)
			{
				DoSR2000Mode1();//SR2000
			}
			else if(m_nModel == SlpScaleModel.AstraXT)
			{
				DoAstraXTMode1();//AstraXT
			}
			else if(m_nModel == SlpScaleModel.OMNI4000)
			{
				DoOmni4000Mode1();//Omni4000
			}
			else if (m_nModel == SlpScaleModel.UNI7) 
			{
				// DoUni7Model is UNI7's mode-1 handler.
				DoUni7Model();
			} 
			else if(m_nModel == SlpScaleModel.WPL5000)
			{
				DoWpl5000Mode1();
			}
            else if (m_nModel == SlpScaleModel.NET4 || m_nModel == SlpScaleModel.RSNET4 || m_nModel == SlpScaleModel.EC4MCPT || m_nModel == SlpScaleModel.COMS || m_nModel == SlpScaleModel.NET3) 
			{
				DoNet4Mode1();
			}
		}
		/// 操作功能2
		private void DoMode2()
		{
			// Full restore, reached only through radioButton2.
			if(m_nModel == SlpScaleModel.AC1000 || IsNonChinaBc4000(m_nModel))
			{
				DoAC4000Mode2();//AC4000
			}
			else if(m_nModel == SlpScaleModel.AC1000XT || SlpUtils.IsChinaBc4000(m_nModel))
			{
				DoAC4000XTMode2();//AC4000XT
			}
			else if(m_nModel == SlpScaleModel.SR2000)
			{
				DoSR2000Mode2();//SR2000
			}
			else if(m_nModel == SlpScaleModel.AstraXT)
			{
				DoAstraXTMode2();//AstraXT
			}
			else if(m_nModel == SlpScaleModel.OMNI4000)
			{
				DoOmni4000Mode2();//Omni4000
			}
			else if (m_nModel == SlpScaleModel.UNI7) 
			{
				DoUni7Mode2();
			}
			else if(m_nModel == SlpScaleModel.WPL5000)
			{
				DoWpl5000Mode2();
			}
            else if (m_nModel == SlpScaleModel.NET4 || m_nModel == SlpScaleModel.RSNET4 || m_nModel == SlpScaleModel.EC4MCPT || m_nModel == SlpScaleModel.COMS || m_nModel == SlpScaleModel.NET3) 
			{
				DoNet4Mode2();
			}
		}
		/// 判断哪些项目被选择
		private void IsChecked()
		{
			// Called only from the OK handler. Fixed layouts append typed enum or SR2000CONST
			// codes and sort them, while the tab-page models append unsorted ints through
			// IsCheckedUni7.
			if(m_nModel == SlpScaleModel.AC1000 || IsNonChinaBc4000(m_nModel))
			{
				IsCheckedAC4000();//AC4000
			}
			else if(m_nModel == SlpScaleModel.AC1000XT || SlpUtils.IsChinaBc4000(m_nModel))
			{
				IsCheckedAC4000XT();//AC4000XT
			}
			else if(m_nModel == SlpScaleModel.SR2000)
			{
				IsCheckedSR2000();//SR2000
			}
			else if(m_nModel == SlpScaleModel.AstraXT)
			{
				IsCheckedAstraXT();//AstraXT
			}
			else if(m_nModel == SlpScaleModel.OMNI4000)
			{
				IsCheckedOmni4000();//Omni4000
			}
            else if (m_nModel == SlpScaleModel.UNI7 || m_nModel == SlpScaleModel.NET4 || m_nModel == SlpScaleModel.RSNET4 || m_nModel == SlpScaleModel.EC4MCPT || m_nModel == SlpScaleModel.COMS || m_nModel == SlpScaleModel.NET3) 
			{
				IsCheckedUni7();
			}
			else if (m_nModel == SlpScaleModel.WPL5000)
			{
				// WPL5000 reads back through the same method as UNI7, because its boxes also carry
				// ScaleReceiveID Tags.
				IsCheckedUni7();
			}
		}
		/// 将相应机种项目全选
		private void SelectAll()
		{
			// Target of the Select All button. For the models handled here the button is enabled
			// only in custom mode, so this runs on top of the mode-1 ticks.
			if(m_nModel == SlpScaleModel.AC1000 || IsNonChinaBc4000(m_nModel))
			{
				SelectAllAC4000();//AC4000
			}
			else if(m_nModel == SlpScaleModel.AC1000XT || SlpUtils.IsChinaBc4000(m_nModel))
			{
				SelectAllAC4000XT();//AC4000XT
			}
			else if(m_nModel == SlpScaleModel.SR2000)
			{
				SelectAllSR2000();//SR2000
			}
			else if(m_nModel == SlpScaleModel.AstraXT)
			{
				SelectAllAstraXT();//AstraXT
			}
			else if(m_nModel == SlpScaleModel.OMNI4000)
			{
				SelectAllOmni4000();//Omni4000
			}
            else if (m_nModel == SlpScaleModel.UNI7 || m_nModel == SlpScaleModel.WPL5000 || m_nModel == SlpScaleModel.NET4 || m_nModel == SlpScaleModel.RSNET4 || m_nModel == SlpScaleModel.EC4MCPT || m_nModel == SlpScaleModel.COMS || m_nModel == SlpScaleModel.NET3) 
			{
				SelectAllUni7();
			}
		}
		/// 将相应机种项目全不选
		private void ClearAll()
		{
			// Target of the Clear All button. For fixed layouts, these are the same ClearAll
			// methods that mode 1 runs as its first step.
			if(m_nModel == SlpScaleModel.AC1000 || IsNonChinaBc4000(m_nModel))
			{
				ClearAllAC4000();//AC4000
			}
			else if(m_nModel == SlpScaleModel.AC1000XT || SlpUtils.IsChinaBc4000(m_nModel))
			{
				ClearAllAC4000XT();//AC4000XT
			}
			else if(m_nModel == SlpScaleModel.SR2000)
			{
				ClearAllSR2000();//SR2000
			}
			else if(m_nModel == SlpScaleModel.AstraXT)
			{
				ClearAllAstraXT();//AstraXT
			}
			else if(m_nModel == SlpScaleModel.OMNI4000)
			{
				ClearAllOmni4000();//Omni4000
			}
            else if (m_nModel == SlpScaleModel.UNI7 || m_nModel == SlpScaleModel.WPL5000 || m_nModel == SlpScaleModel.NET4 || m_nModel == SlpScaleModel.RSNET4 || m_nModel == SlpScaleModel.EC4MCPT || m_nModel == SlpScaleModel.COMS || m_nModel == SlpScaleModel.NET3) 
			{
				ClearAllUni7();
			}
		}
		#endregion
		#region Event
		private void buttonSelect_Click(object sender, System.EventArgs e)
		{
			// Select All in custom mode. The model dispatcher decides which set of boxes is
			// ticked.
			SelectAll();
		}

		private void buttonClear_Click(object sender, System.EventArgs e)
		{
			// Clear All in custom mode. The model dispatcher decides which boxes are cleared.
			ClearAll();
		}
		/// 单击[OK]按钮所处理的事件
		private void buttonOK_Click(object sender, System.EventArgs e)
		{
			// This fills aCheckNum just before the OK button's DialogResult closes the form. The
			// caller reads the public list afterwards, and it is empty if nothing was ticked.
			IsChecked();
		}

		private void radioButton1_CheckedChanged(object sender, System.EventArgs e)
		{
			// A CheckedChanged event also fires for the button being unchecked, so only the newly
			// checked one acts.
			if(radioButton1.Checked)
			{
				// This also runs during Load, when RestoreScale_Load sets this button checked
				// before DoInitial has built the layout.
				DoMode1();//模式1
			}
		}

		private void radioButton2_CheckedChanged(object sender, System.EventArgs e)
		{
			if(radioButton2.Checked)
			{
				// Switching to full restore does not clear first, because DoMode2 sets every box
				// the layout shows.
				DoMode2();//模式2
			}
		}

		private void radioButton3_CheckedChanged(object sender, System.EventArgs e)
		{
			// Custom mode starts from the standard ticks and then re-enables Select/Clear, which
			// both other modes disable.
			if(radioButton3.Checked)
			{
				// DoMode1 disables Select and Clear, so they are re-enabled after it rather than
				// before.
				DoMode1();//模式1
				this.buttonSelect.Enabled = true;
				this.buttonClear.Enabled = true;
			}
		}

		/// 主窗口Load方法
		private void RestoreScale_Load(object sender, System.EventArgs e)
		{
			// This runs before DoInitial, so the first DoMode1 call meets the designer check boxes
			// before they are shown or labelled. For the tab-page models it runs before any TabEx
			// exists, so the status update returns early. The standard pre-ticks then come from
			// the Get*CheckBoxCtrl factories when the boxes are created. The Select/Clear buttons
			// are still disabled by this first call.
			radioButton1.Checked = true;
			// Builds the model-specific layout. For tab-page models this removes groupBox2 and
			// adds a TabEx. Every later lookup through GetTabControl depends on that.
			DoInitial();
		}
		#endregion
	}
}
