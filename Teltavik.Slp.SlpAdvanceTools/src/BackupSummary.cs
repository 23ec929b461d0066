/*
 * Shows how many records each kind of data holds, reading the counts from the list in m_aRecCounts
 * and laying them out by scale model. The caller fills m_aRecCounts and sets m_nModel before the
 * form loads, because BackupSummary_Load reads both and indexes the list directly. Several models
 * fill fixed pairs of designer labels with a category name and a count, and the Paint handler
 * draws a line between the two halves. For the PX, PR, CX2 and HX models, Load removes the
 * designer controls. It then builds tab pages whose rows come from SlpScaleBackup.IncludeInBackup,
 * using GetTabPage, IsNeedAddTabPage, GetLabelPoint and GetLabelCtrl.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using Teltavik.Slp.Resource;
using Teltavik.Slp.UI.WinControls;
using Teltavik.Slp.Setup;
using Teltavik.Slp.Utils;
using Teltavik.Slp.ScaleDb;

namespace Teltavik.Slp.SlpAdvanceTools
{
	/// <summary>
	/// Summary description for BackupSummary.
	/// </summary>
	public class BackupSummary : FormEx
	{
		/// <summary>
		/// The designer label fields come in pairs that share a number. The labelNameN fields sit
		/// at x 16 or 374 and the labelCountN fields at x 256 or 621 on the same row. Rows are 20
		/// pixels apart, starting at y 35. Only the pairs that a model's branch in
		/// BackupSummary_Load assigns ever get text.
		/// </summary>
		private LabelTitleEx label32;
		private LabelTitleEx label24;
		private ButtonEx buttonClose;
		private LabelTitleEx label1111;
		private LabelTitleEx label26fdf;
		private LabelTitleEx label28gf;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// In the designer layout, labelName1 to labelName18 fill the left column. labelName19 to
		/// labelName34 fill the right column from the top again, so row 19 sits beside row 1 at y
		/// 35.
		/// </summary>
		private LabelTitleEx labelName1;
		private LabelTitleEx labelName3;
		private LabelTitleEx labelName2;
		private LabelTitleEx labelName7;
		private LabelTitleEx labelName6;
		private LabelTitleEx labelName5;
		private LabelTitleEx labelName4;
		private LabelTitleEx labelCount7;
		private LabelTitleEx labelCount6;
		private LabelTitleEx labelCount5;
		private LabelTitleEx labelCount4;
		private LabelTitleEx labelCount3;
		private LabelTitleEx labelCount2;
		private LabelTitleEx labelCount1;
		private LabelTitleEx labelName25;
		private LabelTitleEx labelName24;
		private LabelTitleEx labelName23;
		private LabelTitleEx labelName22;
		private LabelTitleEx labelName21;
		private LabelTitleEx labelName20;
		private LabelTitleEx labelName19;
		private LabelTitleEx labelCount25;
		private LabelTitleEx labelCount24;
		private LabelTitleEx labelCount23;
		private LabelTitleEx labelCount22;
		private LabelTitleEx labelCount21;
		private LabelTitleEx labelCount20;
		private LabelTitleEx labelCount19;
		private LabelTitleEx labelCount15;
		private LabelTitleEx labelCount14;
		private LabelTitleEx labelCount13;
		private LabelTitleEx labelCount12;
		private LabelTitleEx labelCount11;
		private LabelTitleEx labelCount10;
		private LabelTitleEx labelCount9;
		private LabelTitleEx labelCount8;
		private LabelTitleEx labelCount33;
		private LabelTitleEx labelCount32;
		private LabelTitleEx labelCount31;
		private LabelTitleEx labelCount30;
		private LabelTitleEx labelCount29;
		private LabelTitleEx labelCount28;
		private LabelTitleEx labelCount27;
		private LabelTitleEx labelCount26;
		private LabelTitleEx labelName15;
		private LabelTitleEx labelName14;
		private LabelTitleEx labelName13;
		private LabelTitleEx labelName12;
		private LabelTitleEx labelName11;
		private LabelTitleEx labelName10;
		private LabelTitleEx labelName9;
		private LabelTitleEx labelName8;
		private LabelTitleEx labelName16;
		private LabelTitleEx labelCount34;
		private LabelTitleEx labelCount16;
		private LabelTitleEx labelName18;
		private LabelTitleEx labelCount18;
		private LabelTitleEx labelName17;
		private LabelTitleEx labelCount17;
		private LabelTitleEx labelName26;
		private LabelTitleEx labelName34;
		private LabelTitleEx labelName33;
		private LabelTitleEx labelName32;
		private LabelTitleEx labelName31;
		private LabelTitleEx labelName30;
		private LabelTitleEx labelName29;
		private LabelTitleEx labelName28;
		private LabelTitleEx labelName27;

		/// <summary>
		/// Record counts indexed by a fixed record-kind number, not by screen row. For example, the
		/// SM20 branch shows index 27 on row 8 and index 13 on row 10. The list must be long enough
		/// for the highest index a branch reads: 61 for SM20, 93 when EnableSlpVFunc is on in the
		/// DS85 branch, and 98 in the dynamic path. Otherwise the ArrayList indexer throws.
		/// </summary>
		public ArrayList m_aRecCounts;
		/// <summary>
		/// Defaults to SLP_SM20, so a caller that never sets the model gets the first branch of
		/// BackupSummary_Load.
		/// </summary>
		public SlpScaleModel m_nModel = SlpScaleModel.SLP_SM20;
		public bool m_bIsUni3 = false;

		/// <summary>
		/// InitializeComponent must run first so the designer labels exist when the form's Controls
		/// collection is passed to ResourceManage.ChangeControlText.
		/// </summary>
		public BackupSummary()
		{
			InitializeComponent();
            ResourceManage.ChangeControlText(Controls);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only the designer components container is released here. The labels and buttons are
			// children in Controls and are handled by base.Dispose.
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BackupSummary));
			this.label1111 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.labelName1 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.labelName3 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.labelName2 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.label28gf = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.labelName7 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.labelName6 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.labelName5 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.labelName4 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.labelCount7 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.labelCount6 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.labelCount5 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.labelCount4 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.labelCount3 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.labelCount2 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.labelCount1 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.label32 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.labelName25 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.labelName24 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.labelName23 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.labelName22 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.labelName21 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.labelName20 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.labelName19 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.label26fdf = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.labelCount25 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.labelCount24 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.labelCount23 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.labelCount22 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.labelCount21 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.labelCount20 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.labelCount19 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.label24 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.labelCount15 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.labelCount14 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.labelCount13 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.labelCount12 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.labelCount11 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.labelCount10 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.labelCount9 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.labelCount8 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.labelCount33 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.labelCount32 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.labelCount31 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.labelCount30 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.labelCount29 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.labelCount28 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.labelCount27 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.labelCount26 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.labelName15 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.labelName14 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.labelName13 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.labelName12 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.labelName11 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.labelName10 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.labelName9 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.labelName8 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.labelName34 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.labelName33 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.labelName32 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.labelName31 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.labelName30 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.labelName29 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.labelName28 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.labelName16 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.labelCount34 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.labelCount16 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.labelName18 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.labelCount18 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.labelName17 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.labelCount17 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.labelName27 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.labelName26 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.buttonClose = new Teltavik.Slp.UI.WinControls.ButtonEx();
			this.SuspendLayout();
			// 
			// label1111
			// 
			this.label1111.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.label1111.Location = new System.Drawing.Point(16, 12);
			this.label1111.Name = "label1111";
			this.label1111.Size = new System.Drawing.Size(219, 20);
			this.label1111.TabIndex = 0;
			this.label1111.Text = "Data";
			// 
			// labelName1
			// 
			this.labelName1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.labelName1.Location = new System.Drawing.Point(16, 35);
			this.labelName1.Name = "labelName1";
			this.labelName1.Size = new System.Drawing.Size(219, 20);
			this.labelName1.TabIndex = 4;
			// 
			// labelName3
			// 
			this.labelName3.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.labelName3.Location = new System.Drawing.Point(16, 75);
			this.labelName3.Name = "labelName3";
			this.labelName3.Size = new System.Drawing.Size(219, 20);
			this.labelName3.TabIndex = 12;
			// 
			// labelName2
			// 
			this.labelName2.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.labelName2.Location = new System.Drawing.Point(16, 55);
			this.labelName2.Name = "labelName2";
			this.labelName2.Size = new System.Drawing.Size(219, 20);
			this.labelName2.TabIndex = 8;
			// 
			// label28gf
			// 
			this.label28gf.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.label28gf.Location = new System.Drawing.Point(16, 12);
			this.label28gf.Name = "label28gf";
			this.label28gf.Size = new System.Drawing.Size(219, 20);
			this.label28gf.TabIndex = 0;
			this.label28gf.Text = "label1";
			// 
			// labelName7
			// 
			this.labelName7.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.labelName7.Location = new System.Drawing.Point(16, 155);
			this.labelName7.Name = "labelName7";
			this.labelName7.Size = new System.Drawing.Size(219, 20);
			this.labelName7.TabIndex = 28;
			// 
			// labelName6
			// 
			this.labelName6.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.labelName6.Location = new System.Drawing.Point(16, 135);
			this.labelName6.Name = "labelName6";
			this.labelName6.Size = new System.Drawing.Size(219, 20);
			this.labelName6.TabIndex = 24;
			// 
			// labelName5
			// 
			this.labelName5.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.labelName5.Location = new System.Drawing.Point(16, 115);
			this.labelName5.Name = "labelName5";
			this.labelName5.Size = new System.Drawing.Size(219, 20);
			this.labelName5.TabIndex = 20;
			// 
			// labelName4
			// 
			this.labelName4.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.labelName4.Location = new System.Drawing.Point(16, 95);
			this.labelName4.Name = "labelName4";
			this.labelName4.Size = new System.Drawing.Size(219, 20);
			this.labelName4.TabIndex = 16;
			// 
			// labelCount7
			// 
			this.labelCount7.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.labelCount7.Location = new System.Drawing.Point(256, 155);
			this.labelCount7.Name = "labelCount7";
			this.labelCount7.Size = new System.Drawing.Size(48, 20);
			this.labelCount7.TabIndex = 39;
			// 
			// labelCount6
			// 
			this.labelCount6.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.labelCount6.Location = new System.Drawing.Point(256, 135);
			this.labelCount6.Name = "labelCount6";
			this.labelCount6.Size = new System.Drawing.Size(48, 20);
			this.labelCount6.TabIndex = 38;
			// 
			// labelCount5
			// 
			this.labelCount5.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.labelCount5.Location = new System.Drawing.Point(256, 115);
			this.labelCount5.Name = "labelCount5";
			this.labelCount5.Size = new System.Drawing.Size(48, 20);
			this.labelCount5.TabIndex = 37;
			// 
			// labelCount4
			// 
			this.labelCount4.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.labelCount4.Location = new System.Drawing.Point(256, 95);
			this.labelCount4.Name = "labelCount4";
			this.labelCount4.Size = new System.Drawing.Size(48, 20);
			this.labelCount4.TabIndex = 36;
			// 
			// labelCount3
			// 
			this.labelCount3.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.labelCount3.Location = new System.Drawing.Point(256, 75);
			this.labelCount3.Name = "labelCount3";
			this.labelCount3.Size = new System.Drawing.Size(48, 20);
			this.labelCount3.TabIndex = 35;
			// 
			// labelCount2
			// 
			this.labelCount2.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.labelCount2.Location = new System.Drawing.Point(256, 55);
			this.labelCount2.Name = "labelCount2";
			this.labelCount2.Size = new System.Drawing.Size(48, 20);
			this.labelCount2.TabIndex = 34;
			// 
			// labelCount1
			// 
			this.labelCount1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.labelCount1.Location = new System.Drawing.Point(256, 35);
			this.labelCount1.Name = "labelCount1";
			this.labelCount1.Size = new System.Drawing.Size(48, 20);
			this.labelCount1.TabIndex = 33;
			// 
			// label32
			// 
			this.label32.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.label32.Location = new System.Drawing.Point(240, 12);
			this.label32.Name = "label32";
			this.label32.Size = new System.Drawing.Size(97, 20);
			this.label32.TabIndex = 32;
			this.label32.Text = "No. Record";
			// 
			// labelName25
			// 
			this.labelName25.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.labelName25.Location = new System.Drawing.Point(374, 155);
			this.labelName25.Name = "labelName25";
			this.labelName25.Size = new System.Drawing.Size(219, 20);
			this.labelName25.TabIndex = 47;
			// 
			// labelName24
			// 
			this.labelName24.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.labelName24.Location = new System.Drawing.Point(374, 135);
			this.labelName24.Name = "labelName24";
			this.labelName24.Size = new System.Drawing.Size(219, 20);
			this.labelName24.TabIndex = 46;
			// 
			// labelName23
			// 
			this.labelName23.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.labelName23.Location = new System.Drawing.Point(374, 115);
			this.labelName23.Name = "labelName23";
			this.labelName23.Size = new System.Drawing.Size(219, 20);
			this.labelName23.TabIndex = 45;
			// 
			// labelName22
			// 
			this.labelName22.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.labelName22.Location = new System.Drawing.Point(374, 95);
			this.labelName22.Name = "labelName22";
			this.labelName22.Size = new System.Drawing.Size(219, 20);
			this.labelName22.TabIndex = 44;
			// 
			// labelName21
			// 
			this.labelName21.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.labelName21.Location = new System.Drawing.Point(374, 75);
			this.labelName21.Name = "labelName21";
			this.labelName21.Size = new System.Drawing.Size(219, 20);
			this.labelName21.TabIndex = 43;
			// 
			// labelName20
			// 
			this.labelName20.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.labelName20.Location = new System.Drawing.Point(374, 55);
			this.labelName20.Name = "labelName20";
			this.labelName20.Size = new System.Drawing.Size(219, 20);
			this.labelName20.TabIndex = 42;
			// 
			// labelName19
			// 
			this.labelName19.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.labelName19.Location = new System.Drawing.Point(374, 35);
			this.labelName19.Name = "labelName19";
			this.labelName19.Size = new System.Drawing.Size(219, 20);
			this.labelName19.TabIndex = 41;
			// 
			// label26fdf
			// 
			this.label26fdf.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.label26fdf.Location = new System.Drawing.Point(374, 12);
			this.label26fdf.Name = "label26fdf";
			this.label26fdf.Size = new System.Drawing.Size(219, 20);
			this.label26fdf.TabIndex = 40;
			this.label26fdf.Text = "Data";
			// 
			// labelCount25
			// 
			this.labelCount25.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.labelCount25.Location = new System.Drawing.Point(621, 155);
			this.labelCount25.Name = "labelCount25";
			this.labelCount25.Size = new System.Drawing.Size(48, 20);
			this.labelCount25.TabIndex = 55;
			// 
			// labelCount24
			// 
			this.labelCount24.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.labelCount24.Location = new System.Drawing.Point(621, 135);
			this.labelCount24.Name = "labelCount24";
			this.labelCount24.Size = new System.Drawing.Size(48, 20);
			this.labelCount24.TabIndex = 54;
			// 
			// labelCount23
			// 
			this.labelCount23.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.labelCount23.Location = new System.Drawing.Point(621, 115);
			this.labelCount23.Name = "labelCount23";
			this.labelCount23.Size = new System.Drawing.Size(48, 20);
			this.labelCount23.TabIndex = 53;
			// 
			// labelCount22
			// 
			this.labelCount22.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.labelCount22.Location = new System.Drawing.Point(621, 95);
			this.labelCount22.Name = "labelCount22";
			this.labelCount22.Size = new System.Drawing.Size(48, 20);
			this.labelCount22.TabIndex = 52;
			// 
			// labelCount21
			// 
			this.labelCount21.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.labelCount21.Location = new System.Drawing.Point(621, 75);
			this.labelCount21.Name = "labelCount21";
			this.labelCount21.Size = new System.Drawing.Size(48, 20);
			this.labelCount21.TabIndex = 51;
			// 
			// labelCount20
			// 
			this.labelCount20.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.labelCount20.Location = new System.Drawing.Point(621, 55);
			this.labelCount20.Name = "labelCount20";
			this.labelCount20.Size = new System.Drawing.Size(48, 20);
			this.labelCount20.TabIndex = 50;
			// 
			// labelCount19
			// 
			this.labelCount19.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.labelCount19.Location = new System.Drawing.Point(621, 35);
			this.labelCount19.Name = "labelCount19";
			this.labelCount19.Size = new System.Drawing.Size(48, 20);
			this.labelCount19.TabIndex = 49;
			// 
			// label24
			// 
			this.label24.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.label24.Location = new System.Drawing.Point(597, 12);
			this.label24.Name = "label24";
			this.label24.Size = new System.Drawing.Size(113, 20);
			this.label24.TabIndex = 48;
			this.label24.Text = "No. Record";
			// 
			// labelCount15
			// 
			this.labelCount15.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.labelCount15.Location = new System.Drawing.Point(256, 315);
			this.labelCount15.Name = "labelCount15";
			this.labelCount15.Size = new System.Drawing.Size(48, 20);
			this.labelCount15.TabIndex = 79;
			// 
			// labelCount14
			// 
			this.labelCount14.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.labelCount14.Location = new System.Drawing.Point(256, 295);
			this.labelCount14.Name = "labelCount14";
			this.labelCount14.Size = new System.Drawing.Size(48, 20);
			this.labelCount14.TabIndex = 78;
			// 
			// labelCount13
			// 
			this.labelCount13.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.labelCount13.Location = new System.Drawing.Point(256, 275);
			this.labelCount13.Name = "labelCount13";
			this.labelCount13.Size = new System.Drawing.Size(48, 20);
			this.labelCount13.TabIndex = 77;
			// 
			// labelCount12
			// 
			this.labelCount12.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.labelCount12.Location = new System.Drawing.Point(256, 255);
			this.labelCount12.Name = "labelCount12";
			this.labelCount12.Size = new System.Drawing.Size(48, 20);
			this.labelCount12.TabIndex = 76;
			// 
			// labelCount11
			// 
			this.labelCount11.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.labelCount11.Location = new System.Drawing.Point(256, 235);
			this.labelCount11.Name = "labelCount11";
			this.labelCount11.Size = new System.Drawing.Size(48, 20);
			this.labelCount11.TabIndex = 75;
			// 
			// labelCount10
			// 
			this.labelCount10.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.labelCount10.Location = new System.Drawing.Point(256, 215);
			this.labelCount10.Name = "labelCount10";
			this.labelCount10.Size = new System.Drawing.Size(48, 20);
			this.labelCount10.TabIndex = 74;
			// 
			// labelCount9
			// 
			this.labelCount9.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.labelCount9.Location = new System.Drawing.Point(256, 195);
			this.labelCount9.Name = "labelCount9";
			this.labelCount9.Size = new System.Drawing.Size(48, 20);
			this.labelCount9.TabIndex = 73;
			// 
			// labelCount8
			// 
			this.labelCount8.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.labelCount8.Location = new System.Drawing.Point(256, 175);
			this.labelCount8.Name = "labelCount8";
			this.labelCount8.Size = new System.Drawing.Size(48, 20);
			this.labelCount8.TabIndex = 72;
			// 
			// labelCount33
			// 
			this.labelCount33.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.labelCount33.Location = new System.Drawing.Point(621, 315);
			this.labelCount33.Name = "labelCount33";
			this.labelCount33.Size = new System.Drawing.Size(48, 20);
			this.labelCount33.TabIndex = 87;
			// 
			// labelCount32
			// 
			this.labelCount32.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.labelCount32.Location = new System.Drawing.Point(621, 295);
			this.labelCount32.Name = "labelCount32";
			this.labelCount32.Size = new System.Drawing.Size(48, 20);
			this.labelCount32.TabIndex = 86;
			// 
			// labelCount31
			// 
			this.labelCount31.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.labelCount31.Location = new System.Drawing.Point(621, 275);
			this.labelCount31.Name = "labelCount31";
			this.labelCount31.Size = new System.Drawing.Size(48, 20);
			this.labelCount31.TabIndex = 85;
			// 
			// labelCount30
			// 
			this.labelCount30.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.labelCount30.Location = new System.Drawing.Point(621, 255);
			this.labelCount30.Name = "labelCount30";
			this.labelCount30.Size = new System.Drawing.Size(48, 20);
			this.labelCount30.TabIndex = 84;
			// 
			// labelCount29
			// 
			this.labelCount29.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.labelCount29.Location = new System.Drawing.Point(621, 235);
			this.labelCount29.Name = "labelCount29";
			this.labelCount29.Size = new System.Drawing.Size(48, 20);
			this.labelCount29.TabIndex = 83;
			// 
			// labelCount28
			// 
			this.labelCount28.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.labelCount28.Location = new System.Drawing.Point(621, 215);
			this.labelCount28.Name = "labelCount28";
			this.labelCount28.Size = new System.Drawing.Size(48, 20);
			this.labelCount28.TabIndex = 82;
			// 
			// labelCount27
			// 
			this.labelCount27.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.labelCount27.Location = new System.Drawing.Point(621, 195);
			this.labelCount27.Name = "labelCount27";
			this.labelCount27.Size = new System.Drawing.Size(48, 20);
			this.labelCount27.TabIndex = 81;
			// 
			// labelCount26
			// 
			this.labelCount26.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.labelCount26.Location = new System.Drawing.Point(621, 175);
			this.labelCount26.Name = "labelCount26";
			this.labelCount26.Size = new System.Drawing.Size(48, 20);
			this.labelCount26.TabIndex = 80;
			// 
			// labelName15
			// 
			this.labelName15.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.labelName15.Location = new System.Drawing.Point(16, 315);
			this.labelName15.Name = "labelName15";
			this.labelName15.Size = new System.Drawing.Size(219, 20);
			this.labelName15.TabIndex = 95;
			// 
			// labelName14
			// 
			this.labelName14.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.labelName14.Location = new System.Drawing.Point(16, 295);
			this.labelName14.Name = "labelName14";
			this.labelName14.Size = new System.Drawing.Size(219, 20);
			this.labelName14.TabIndex = 94;
			// 
			// labelName13
			// 
			this.labelName13.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.labelName13.Location = new System.Drawing.Point(16, 275);
			this.labelName13.Name = "labelName13";
			this.labelName13.Size = new System.Drawing.Size(219, 20);
			this.labelName13.TabIndex = 93;
			// 
			// labelName12
			// 
			this.labelName12.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.labelName12.Location = new System.Drawing.Point(16, 255);
			this.labelName12.Name = "labelName12";
			this.labelName12.Size = new System.Drawing.Size(219, 20);
			this.labelName12.TabIndex = 92;
			// 
			// labelName11
			// 
			this.labelName11.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.labelName11.Location = new System.Drawing.Point(16, 235);
			this.labelName11.Name = "labelName11";
			this.labelName11.Size = new System.Drawing.Size(219, 20);
			this.labelName11.TabIndex = 91;
			// 
			// labelName10
			// 
			this.labelName10.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.labelName10.Location = new System.Drawing.Point(16, 215);
			this.labelName10.Name = "labelName10";
			this.labelName10.Size = new System.Drawing.Size(219, 20);
			this.labelName10.TabIndex = 90;
			// 
			// labelName9
			// 
			this.labelName9.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.labelName9.Location = new System.Drawing.Point(16, 195);
			this.labelName9.Name = "labelName9";
			this.labelName9.Size = new System.Drawing.Size(219, 20);
			this.labelName9.TabIndex = 89;
			// 
			// labelName8
			// 
			this.labelName8.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.labelName8.Location = new System.Drawing.Point(16, 175);
			this.labelName8.Name = "labelName8";
			this.labelName8.Size = new System.Drawing.Size(219, 20);
			this.labelName8.TabIndex = 88;
			// 
			// labelName34
			// 
			this.labelName34.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.labelName34.Location = new System.Drawing.Point(374, 335);
			this.labelName34.Name = "labelName34";
			this.labelName34.Size = new System.Drawing.Size(219, 20);
			this.labelName34.TabIndex = 102;
			// 
			// labelName33
			// 
			this.labelName33.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.labelName33.Location = new System.Drawing.Point(374, 315);
			this.labelName33.Name = "labelName33";
			this.labelName33.Size = new System.Drawing.Size(219, 20);
			this.labelName33.TabIndex = 101;
			// 
			// labelName32
			// 
			this.labelName32.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.labelName32.Location = new System.Drawing.Point(374, 295);
			this.labelName32.Name = "labelName32";
			this.labelName32.Size = new System.Drawing.Size(219, 20);
			this.labelName32.TabIndex = 100;
			// 
			// labelName31
			// 
			this.labelName31.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.labelName31.Location = new System.Drawing.Point(374, 275);
			this.labelName31.Name = "labelName31";
			this.labelName31.Size = new System.Drawing.Size(219, 20);
			this.labelName31.TabIndex = 99;
			// 
			// labelName30
			// 
			this.labelName30.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.labelName30.Location = new System.Drawing.Point(374, 255);
			this.labelName30.Name = "labelName30";
			this.labelName30.Size = new System.Drawing.Size(219, 20);
			this.labelName30.TabIndex = 98;
			// 
			// labelName29
			// 
			this.labelName29.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.labelName29.Location = new System.Drawing.Point(374, 235);
			this.labelName29.Name = "labelName29";
			this.labelName29.Size = new System.Drawing.Size(219, 20);
			this.labelName29.TabIndex = 97;
			// 
			// labelName28
			// 
			this.labelName28.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.labelName28.Location = new System.Drawing.Point(374, 215);
			this.labelName28.Name = "labelName28";
			this.labelName28.Size = new System.Drawing.Size(219, 20);
			this.labelName28.TabIndex = 96;
			// 
			// labelName16
			// 
			this.labelName16.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.labelName16.Location = new System.Drawing.Point(16, 335);
			this.labelName16.Name = "labelName16";
			this.labelName16.Size = new System.Drawing.Size(219, 20);
			this.labelName16.TabIndex = 106;
			// 
			// labelCount34
			// 
			this.labelCount34.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.labelCount34.Location = new System.Drawing.Point(621, 335);
			this.labelCount34.Name = "labelCount34";
			this.labelCount34.Size = new System.Drawing.Size(48, 20);
			this.labelCount34.TabIndex = 105;
			// 
			// labelCount16
			// 
			this.labelCount16.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.labelCount16.Location = new System.Drawing.Point(256, 335);
			this.labelCount16.Name = "labelCount16";
			this.labelCount16.Size = new System.Drawing.Size(48, 20);
			this.labelCount16.TabIndex = 104;
			// 
			// labelName18
			// 
			this.labelName18.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.labelName18.Location = new System.Drawing.Point(16, 375);
			this.labelName18.Name = "labelName18";
			this.labelName18.Size = new System.Drawing.Size(219, 20);
			this.labelName18.TabIndex = 111;
			// 
			// labelCount18
			// 
			this.labelCount18.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.labelCount18.Location = new System.Drawing.Point(256, 375);
			this.labelCount18.Name = "labelCount18";
			this.labelCount18.Size = new System.Drawing.Size(48, 20);
			this.labelCount18.TabIndex = 110;
			// 
			// labelName17
			// 
			this.labelName17.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.labelName17.Location = new System.Drawing.Point(16, 355);
			this.labelName17.Name = "labelName17";
			this.labelName17.Size = new System.Drawing.Size(219, 20);
			this.labelName17.TabIndex = 109;
			// 
			// labelCount17
			// 
			this.labelCount17.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.labelCount17.Location = new System.Drawing.Point(256, 355);
			this.labelCount17.Name = "labelCount17";
			this.labelCount17.Size = new System.Drawing.Size(48, 20);
			this.labelCount17.TabIndex = 108;
			// 
			// labelName27
			// 
			this.labelName27.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.labelName27.Location = new System.Drawing.Point(374, 195);
			this.labelName27.Name = "labelName27";
			this.labelName27.Size = new System.Drawing.Size(219, 20);
			this.labelName27.TabIndex = 114;
			// 
			// labelName26
			// 
			this.labelName26.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.labelName26.Location = new System.Drawing.Point(374, 175);
			this.labelName26.Name = "labelName26";
			this.labelName26.Size = new System.Drawing.Size(219, 20);
			this.labelName26.TabIndex = 113;
			// 
			// buttonClose
			// 
			this.buttonClose.BackImage = null;
			this.buttonClose.ButtonType = Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.Normal;
			this.buttonClose.Image = ((System.Drawing.Image)(resources.GetObject("buttonClose.Image")));
			this.buttonClose.Location = new System.Drawing.Point(648, 456);
			this.buttonClose.Name = "buttonClose";
			this.buttonClose.Size = new System.Drawing.Size(62, 30);
			this.buttonClose.TabIndex = 115;
			this.buttonClose.Text = "Close";
			this.buttonClose.UseVisualStyleBackColor = false;
			this.buttonClose.Click += new System.EventHandler(this.buttonClose_Click);
			// 
			// BackupSummary
			// 
			this.ClientSize = new System.Drawing.Size(722, 498);
			this.Controls.Add(this.buttonClose);
			this.Controls.Add(this.labelName27);
			this.Controls.Add(this.labelName26);
			this.Controls.Add(this.labelName18);
			this.Controls.Add(this.labelCount18);
			this.Controls.Add(this.labelName17);
			this.Controls.Add(this.labelCount17);
			this.Controls.Add(this.labelName16);
			this.Controls.Add(this.labelCount34);
			this.Controls.Add(this.labelCount16);
			this.Controls.Add(this.labelName34);
			this.Controls.Add(this.labelName33);
			this.Controls.Add(this.labelName32);
			this.Controls.Add(this.labelName31);
			this.Controls.Add(this.labelName30);
			this.Controls.Add(this.labelName29);
			this.Controls.Add(this.labelName28);
			this.Controls.Add(this.labelName15);
			this.Controls.Add(this.labelName14);
			this.Controls.Add(this.labelName13);
			this.Controls.Add(this.labelName12);
			this.Controls.Add(this.labelName11);
			this.Controls.Add(this.labelName10);
			this.Controls.Add(this.labelName9);
			this.Controls.Add(this.labelName8);
			this.Controls.Add(this.labelCount33);
			this.Controls.Add(this.labelCount32);
			this.Controls.Add(this.labelCount31);
			this.Controls.Add(this.labelCount30);
			this.Controls.Add(this.labelCount29);
			this.Controls.Add(this.labelCount28);
			this.Controls.Add(this.labelCount27);
			this.Controls.Add(this.labelCount26);
			this.Controls.Add(this.labelCount15);
			this.Controls.Add(this.labelCount14);
			this.Controls.Add(this.labelCount13);
			this.Controls.Add(this.labelCount12);
			this.Controls.Add(this.labelCount11);
			this.Controls.Add(this.labelCount10);
			this.Controls.Add(this.labelCount9);
			this.Controls.Add(this.labelCount8);
			this.Controls.Add(this.labelCount25);
			this.Controls.Add(this.labelCount24);
			this.Controls.Add(this.labelCount23);
			this.Controls.Add(this.labelCount22);
			this.Controls.Add(this.labelCount21);
			this.Controls.Add(this.labelCount20);
			this.Controls.Add(this.labelCount19);
			this.Controls.Add(this.label24);
			this.Controls.Add(this.labelName25);
			this.Controls.Add(this.labelName24);
			this.Controls.Add(this.labelName23);
			this.Controls.Add(this.labelName22);
			this.Controls.Add(this.labelName21);
			this.Controls.Add(this.labelName20);
			this.Controls.Add(this.labelName19);
			this.Controls.Add(this.label26fdf);
			this.Controls.Add(this.labelCount7);
			this.Controls.Add(this.labelCount6);
			this.Controls.Add(this.labelCount5);
			this.Controls.Add(this.labelCount4);
			this.Controls.Add(this.labelCount3);
			this.Controls.Add(this.labelCount2);
			this.Controls.Add(this.labelCount1);
			this.Controls.Add(this.label32);
			this.Controls.Add(this.labelName7);
			this.Controls.Add(this.labelName6);
			this.Controls.Add(this.labelName5);
			this.Controls.Add(this.labelName4);
			this.Controls.Add(this.labelName3);
			this.Controls.Add(this.labelName2);
			this.Controls.Add(this.labelName1);
			this.Controls.Add(this.label1111);
			this.Controls.Add(this.label28gf);
			this.Font = new System.Drawing.Font("Tahoma", 9F);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "BackupSummary";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Backup File Summary";
			this.Load += new System.EventHandler(this.BackupSummary_Load);
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.BackupSummary_Paint);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Both the designer Close button and the one rebuilt in GenerateBackDataViewPage are wired
		/// to this handler.
		/// </summary>
		private void buttonClose_Click(object sender, EventArgs e)
		{
			Close();
		}

		/// <summary>
		/// Picks one branch by m_nModel and fills labelNameN with a localized category name and
		/// labelCountN with the matching entry of m_aRecCounts. Labels a branch does not assign
		/// keep their empty designer text, and a model that matches no branch leaves the whole grid
		/// blank. string.Format turns a null entry into an empty string, but an index past the end
		/// of the list throws out of Load.
		/// </summary>
		private void BackupSummary_Load(object sender, EventArgs e)
		{
			// An SM30 that SlpUtils.IsChinaBc4000 reports true for is excluded here on purpose, so
			// it falls through to the DS85 branch and its shorter list.
			if (m_nModel == SlpScaleModel.SLP_SM20 ||
				(m_nModel == SlpScaleModel.SLP_SM30 && !SlpUtils.IsChinaBc4000(m_nModel)))
			{
				this.labelName1.Text = string.Format("{0}", ResourceManage.GetString("PLUs"));
				this.labelName2.Text = string.Format("{0}", ResourceManage.GetString("Store Name/Address"));
				this.labelName3.Text = string.Format("{0}", ResourceManage.GetString("Extra Messages"));
				// Only the caption of row 4 changes with IsNzAust. The count still comes from
				// index 3 either way.
				if (SlpUtils.IsNzAust)
				{
					this.labelName4.Text = string.Format("{0}", ResourceManage.GetString("Ingredients"));
				}
				else
				{
					this.labelName4.Text = string.Format("{0}", ResourceManage.GetString("Extra Messages #2"));
				}
				this.labelName5.Text = string.Format("{0}", ResourceManage.GetString("Extra Messages #3"));
				this.labelName6.Text = string.Format("{0}", ResourceManage.GetString("Coupons"));
				this.labelName7.Text = string.Format("{0}", ResourceManage.GetString("Preset Keys"));
				this.labelName8.Text = string.Format("{0}", ResourceManage.GetString("Campaigns"));
				this.labelName9.Text = string.Format("{0}", ResourceManage.GetString("Advertising Messages"));
				this.labelName10.Text = string.Format("{0}", ResourceManage.GetString("Operators"));
				this.labelName11.Text = string.Format("{0}", ResourceManage.GetString("Nutrition"));
				this.labelName12.Text = string.Format("{0}", ResourceManage.GetString("Department"));
				this.labelName13.Text = string.Format("{0}", ResourceManage.GetString("Group"));
				this.labelName14.Text = string.Format("{0}", ResourceManage.GetString("Labels"));
				this.labelName15.Text = string.Format("{0}", ResourceManage.GetString("Logos"));
				this.labelName16.Text = string.Format("{0}", ResourceManage.GetString("Field Titles"));
				this.labelName17.Text = string.Format("{0}", ResourceManage.GetString("Batch Print"));
				this.labelName18.Text = string.Format("{0}", ResourceManage.GetString("PLU Production"));
				this.labelName19.Text = string.Format("{0}", ResourceManage.GetString("Hourly Production"));
				this.labelName20.Text = string.Format("{0}", ResourceManage.GetString("Department Production"));
				this.labelName21.Text = string.Format("{0}", ResourceManage.GetString("Group Production"));
				this.labelName22.Text = string.Format("{0}", ResourceManage.GetString("Operator Production"));
				this.labelName23.Text = string.Format("{0}", ResourceManage.GetString("Operator Prod.(U/P Overwrite)"));
				this.labelName24.Text = string.Format("{0}", ResourceManage.GetString("Batch Production"));
				this.labelName25.Text = string.Format("{0}", ResourceManage.GetString("Thermal Head Data"));
				this.labelName26.Text = string.Format("{0}", ResourceManage.GetString("Error Log"));
				this.labelName27.Text = string.Format("{0}", ResourceManage.GetString("Scale Configuration"));

				// The row order does not follow the index order. Rows 8 and 9 read 27 and 28, rows
				// 12 and 13 read 54 and 55, and rows 20 and 21 read 60 and 61, matching the
				// caption order set above. A change to either block must keep the other in step.
				this.labelCount1.Text = string.Format("{0}", m_aRecCounts[0]);
				this.labelCount2.Text = string.Format("{0}", m_aRecCounts[1]);
				this.labelCount3.Text = string.Format("{0}", m_aRecCounts[2]);
				this.labelCount4.Text = string.Format("{0}", m_aRecCounts[3]);
				this.labelCount5.Text = string.Format("{0}", m_aRecCounts[4]);
				this.labelCount6.Text = string.Format("{0}", m_aRecCounts[5]);
				this.labelCount7.Text = string.Format("{0}", m_aRecCounts[6]);
				this.labelCount8.Text = string.Format("{0}", m_aRecCounts[27]);
				this.labelCount9.Text = string.Format("{0}", m_aRecCounts[28]);
				this.labelCount10.Text = string.Format("{0}", m_aRecCounts[13]);
				this.labelCount11.Text = string.Format("{0}", m_aRecCounts[11]);
				this.labelCount12.Text = string.Format("{0}", m_aRecCounts[54]);
				this.labelCount13.Text = string.Format("{0}", m_aRecCounts[55]);
				this.labelCount14.Text = string.Format("{0}", m_aRecCounts[7]);
				this.labelCount15.Text = string.Format("{0}", m_aRecCounts[8]);
				this.labelCount16.Text = string.Format("{0}", m_aRecCounts[26]);
				this.labelCount17.Text = string.Format("{0}", m_aRecCounts[10]);
				this.labelCount18.Text = string.Format("{0}", m_aRecCounts[14]);
				this.labelCount19.Text = string.Format("{0}", m_aRecCounts[17]);
				this.labelCount20.Text = string.Format("{0}", m_aRecCounts[60]);
				this.labelCount21.Text = string.Format("{0}", m_aRecCounts[61]);
				this.labelCount22.Text = string.Format("{0}", m_aRecCounts[18]);
				this.labelCount23.Text = string.Format("{0}", m_aRecCounts[19]);
				this.labelCount24.Text = string.Format("{0}", m_aRecCounts[30]);
				this.labelCount25.Text = string.Format("{0}", m_aRecCounts[20]);
				this.labelCount26.Text = string.Format("{0}", m_aRecCounts[9]);
				this.labelCount27.Text = string.Format("{0}", m_aRecCounts[29]);
			}
			else if (m_nModel == SlpScaleModel.SLP_DS85 ||
				SlpUtils.IsChinaBc4000(m_nModel))
			{
				// This branch has no Department, Group, Department Production, Group Production or
				// Batch Production rows. From row 12 on, captions and indices shift up: row 12 is
				// Labels and reads index 7, where the SM20 branch reads index 54.
				this.labelName1.Text = string.Format("{0}", ResourceManage.GetString("PLUs"));
				this.labelName2.Text = string.Format("{0}", ResourceManage.GetString("Store Name/Address"));
				this.labelName3.Text = string.Format("{0}", ResourceManage.GetString("Extra Messages"));
				this.labelName4.Text = string.Format("{0}", ResourceManage.GetString("Extra Messages #2"));
				this.labelName5.Text = string.Format("{0}", ResourceManage.GetString("Extra Messages #3"));
				this.labelName6.Text = string.Format("{0}", ResourceManage.GetString("Coupons"));
				this.labelName7.Text = string.Format("{0}", ResourceManage.GetString("Preset Keys"));
				this.labelName8.Text = string.Format("{0}", ResourceManage.GetString("Campaigns"));
				this.labelName9.Text = string.Format("{0}", ResourceManage.GetString("Advertising Messages"));
				this.labelName10.Text = string.Format("{0}", ResourceManage.GetString("Operators"));
				this.labelName11.Text = string.Format("{0}", ResourceManage.GetString("Nutrition"));
				this.labelName12.Text = string.Format("{0}", ResourceManage.GetString("Labels"));
				this.labelName13.Text = string.Format("{0}", ResourceManage.GetString("Logos"));
				this.labelName14.Text = string.Format("{0}", ResourceManage.GetString("Field Titles"));
				this.labelName15.Text = string.Format("{0}", ResourceManage.GetString("Batch Print"));
				this.labelName16.Text = string.Format("{0}", ResourceManage.GetString("PLU Production"));
				this.labelName17.Text = string.Format("{0}", ResourceManage.GetString("Hourly Production"));
				this.labelName18.Text = string.Format("{0}", ResourceManage.GetString("Operator Production"));
				this.labelName19.Text = string.Format("{0}", ResourceManage.GetString("Operator Prod.(U/P Overwrite)"));
				this.labelName20.Text = string.Format("{0}", ResourceManage.GetString("Thermal Head Data"));
				this.labelName21.Text = string.Format("{0}", ResourceManage.GetString("Error Log"));
				this.labelName22.Text = string.Format("{0}", ResourceManage.GetString("Scale Configuration"));
				// The Weight Rank row exists only when EnableSlpVFunc is on, and its count reads
				// index 93. So in that case the list needs at least 94 entries.
				if (SlpUtils.EnableSlpVFunc)
				{
					this.labelName23.Text = string.Format("{0}", ResourceManage.GetString("Weight Rank"));
				}

				this.labelCount1.Text = string.Format("{0}", m_aRecCounts[0]);
				this.labelCount2.Text = string.Format("{0}", m_aRecCounts[1]);
				this.labelCount3.Text = string.Format("{0}", m_aRecCounts[2]);
				this.labelCount4.Text = string.Format("{0}", m_aRecCounts[3]);
				this.labelCount5.Text = string.Format("{0}", m_aRecCounts[4]);
				this.labelCount6.Text = string.Format("{0}", m_aRecCounts[5]);
				this.labelCount7.Text = string.Format("{0}", m_aRecCounts[6]);
				this.labelCount8.Text = string.Format("{0}", m_aRecCounts[27]);
				this.labelCount9.Text = string.Format("{0}", m_aRecCounts[28]);
				this.labelCount10.Text = string.Format("{0}", m_aRecCounts[13]);
				this.labelCount11.Text = string.Format("{0}", m_aRecCounts[11]);
				this.labelCount12.Text = string.Format("{0}", m_aRecCounts[7]);
				this.labelCount13.Text = string.Format("{0}", m_aRecCounts[8]);
				this.labelCount14.Text = string.Format("{0}", m_aRecCounts[26]);
				this.labelCount15.Text = string.Format("{0}", m_aRecCounts[10]);
				this.labelCount16.Text = string.Format("{0}", m_aRecCounts[14]);
				this.labelCount17.Text = string.Format("{0}", m_aRecCounts[17]);
				this.labelCount18.Text = string.Format("{0}", m_aRecCounts[18]);
				this.labelCount19.Text = string.Format("{0}", m_aRecCounts[19]);
				this.labelCount20.Text = string.Format("{0}", m_aRecCounts[20]);
				this.labelCount21.Text = string.Format("{0}", m_aRecCounts[9]);
				this.labelCount22.Text = string.Format("{0}", m_aRecCounts[29]);
				if (SlpUtils.EnableSlpVFunc)
				{
					this.labelCount23.Text = string.Format("{0}", m_aRecCounts[93]);
				}
			}
			else if (m_nModel == SlpScaleModel.SLP_DS60)
			{
				// DS60 shares rows 1 to 15 with the SM20 branch. From row 16 it shows message and
				// configuration kinds, reading indices 31, 34 to 38, 49, 29 and 63.
				this.labelName1.Text = string.Format("{0}", ResourceManage.GetString("PLUs"));
				this.labelName2.Text = string.Format("{0}", ResourceManage.GetString("Store Name/Address"));
				this.labelName3.Text = string.Format("{0}", ResourceManage.GetString("Extra Messages"));
				if (SlpUtils.IsNzAust)
				{
					this.labelName4.Text = string.Format("{0}", ResourceManage.GetString("Ingredients"));
				}
				else
				{
					this.labelName4.Text = string.Format("{0}", ResourceManage.GetString("Extra Messages #2"));
				}
				this.labelName5.Text = string.Format("{0}", ResourceManage.GetString("Extra Messages #3"));
				this.labelName6.Text = string.Format("{0}", ResourceManage.GetString("Coupons"));
				this.labelName7.Text = string.Format("{0}", ResourceManage.GetString("Preset Keys"));
				this.labelName8.Text = string.Format("{0}", ResourceManage.GetString("Campaigns"));
				this.labelName9.Text = string.Format("{0}", ResourceManage.GetString("Advertising Messages"));
				this.labelName10.Text = string.Format("{0}", ResourceManage.GetString("Operators"));
				this.labelName11.Text = string.Format("{0}", ResourceManage.GetString("Nutrition"));
				this.labelName12.Text = string.Format("{0}", ResourceManage.GetString("Department"));
				this.labelName13.Text = string.Format("{0}", ResourceManage.GetString("Group"));
				this.labelName14.Text = string.Format("{0}", ResourceManage.GetString("Labels"));
				this.labelName15.Text = string.Format("{0}", ResourceManage.GetString("Logos"));
				this.labelName16.Text = string.Format("{0}", ResourceManage.GetString("Pop Messages"));
				this.labelName17.Text = string.Format("{0}", ResourceManage.GetString("Free Message #1"));
				this.labelName18.Text = string.Format("{0}", ResourceManage.GetString("Free Message #2"));
				this.labelName19.Text = string.Format("{0}", ResourceManage.GetString("Free Message #3"));
				this.labelName20.Text = string.Format("{0}", ResourceManage.GetString("Free Message #4"));
				this.labelName21.Text = string.Format("{0}", ResourceManage.GetString("Free Message #5"));
				this.labelName22.Text = string.Format("{0}", ResourceManage.GetString("Free Message Name"));
				this.labelName23.Text = string.Format("{0}", ResourceManage.GetString("Scale Configuration"));
				this.labelName24.Text = string.Format("{0}", ResourceManage.GetString("Key Image"));
				// The last three rows appear only when IsEUComms returns false. The same condition
				// guards their counts below, so each caption is shown with its count.
				if (!SlpUtils.IsEUComms())
				{
					this.labelName25.Text = string.Format("{0}", ResourceManage.GetString("CassetteSetting"));
					this.labelName26.Text = string.Format("{0}", ResourceManage.GetString("LabelSpec"));
					this.labelName27.Text = string.Format("{0}", ResourceManage.GetString("AdMsgCombo"));
				}
				this.labelCount1.Text = string.Format("{0}", m_aRecCounts[0]);
				this.labelCount2.Text = string.Format("{0}", m_aRecCounts[1]);
				this.labelCount3.Text = string.Format("{0}", m_aRecCounts[2]);
				this.labelCount4.Text = string.Format("{0}", m_aRecCounts[3]);
				this.labelCount5.Text = string.Format("{0}", m_aRecCounts[4]);
				this.labelCount6.Text = string.Format("{0}", m_aRecCounts[5]);
				this.labelCount7.Text = string.Format("{0}", m_aRecCounts[6]);
				this.labelCount8.Text = string.Format("{0}", m_aRecCounts[27]);
				this.labelCount9.Text = string.Format("{0}", m_aRecCounts[28]);
				this.labelCount10.Text = string.Format("{0}", m_aRecCounts[13]);
				this.labelCount11.Text = string.Format("{0}", m_aRecCounts[11]);
				this.labelCount12.Text = string.Format("{0}", m_aRecCounts[54]);
				this.labelCount13.Text = string.Format("{0}", m_aRecCounts[55]);
				this.labelCount14.Text = string.Format("{0}", m_aRecCounts[7]);
				this.labelCount15.Text = string.Format("{0}", m_aRecCounts[8]);
				this.labelCount16.Text = string.Format("{0}", m_aRecCounts[31]);
				this.labelCount17.Text = string.Format("{0}", m_aRecCounts[34]);
				this.labelCount18.Text = string.Format("{0}", m_aRecCounts[35]);
				this.labelCount19.Text = string.Format("{0}", m_aRecCounts[36]);
				this.labelCount20.Text = string.Format("{0}", m_aRecCounts[37]);
				this.labelCount21.Text = string.Format("{0}", m_aRecCounts[38]);
				this.labelCount22.Text = string.Format("{0}", m_aRecCounts[49]);
				this.labelCount23.Text = string.Format("{0}", m_aRecCounts[29]);
				this.labelCount24.Text = string.Format("{0}", m_aRecCounts[63]);
				if (!SlpUtils.IsEUComms())
				{
					this.labelCount25.Text = string.Format("{0}", m_aRecCounts[64]);
					this.labelCount26.Text = string.Format("{0}", m_aRecCounts[65]);
					this.labelCount27.Text = string.Format("{0}", m_aRecCounts[66]);
				}
			}
			else if (m_nModel == SlpScaleModel.SLP_SP10H)
			{
				// Same rows and indices as the DS85 branch, without the Weight Rank row.
				this.labelName1.Text = string.Format("{0}", ResourceManage.GetString("PLUs"));
				this.labelName2.Text = string.Format("{0}", ResourceManage.GetString("Store Name/Address"));
				this.labelName3.Text = string.Format("{0}", ResourceManage.GetString("Extra Messages"));
				this.labelName4.Text = string.Format("{0}", ResourceManage.GetString("Extra Messages #2"));
				this.labelName5.Text = string.Format("{0}", ResourceManage.GetString("Extra Messages #3"));
				this.labelName6.Text = string.Format("{0}", ResourceManage.GetString("Coupons"));
				this.labelName7.Text = string.Format("{0}", ResourceManage.GetString("Preset Keys"));
				this.labelName8.Text = string.Format("{0}", ResourceManage.GetString("Campaigns"));
				this.labelName9.Text = string.Format("{0}", ResourceManage.GetString("Advertising Messages"));
				this.labelName10.Text = string.Format("{0}", ResourceManage.GetString("Operators"));
				this.labelName11.Text = string.Format("{0}", ResourceManage.GetString("Nutrition"));
				this.labelName12.Text = string.Format("{0}", ResourceManage.GetString("Labels"));
				this.labelName13.Text = string.Format("{0}", ResourceManage.GetString("Logos"));
				this.labelName14.Text = string.Format("{0}", ResourceManage.GetString("Field Titles"));
				this.labelName15.Text = string.Format("{0}", ResourceManage.GetString("Batch Print"));
				this.labelName16.Text = string.Format("{0}", ResourceManage.GetString("PLU Production"));
				this.labelName17.Text = string.Format("{0}", ResourceManage.GetString("Hourly Production"));
				this.labelName18.Text = string.Format("{0}", ResourceManage.GetString("Operator Production"));
				this.labelName19.Text = string.Format("{0}", ResourceManage.GetString("Operator Prod.(U/P Overwrite)"));
				this.labelName20.Text = string.Format("{0}", ResourceManage.GetString("Thermal Head Data"));
				this.labelName21.Text = string.Format("{0}", ResourceManage.GetString("Error Log"));
				this.labelName22.Text = string.Format("{0}", ResourceManage.GetString("Scale Configuration"));

				this.labelCount1.Text = string.Format("{0}", m_aRecCounts[0]);
				this.labelCount2.Text = string.Format("{0}", m_aRecCounts[1]);
				this.labelCount3.Text = string.Format("{0}", m_aRecCounts[2]);
				this.labelCount4.Text = string.Format("{0}", m_aRecCounts[3]);
				this.labelCount5.Text = string.Format("{0}", m_aRecCounts[4]);
				this.labelCount6.Text = string.Format("{0}", m_aRecCounts[5]);
				this.labelCount7.Text = string.Format("{0}", m_aRecCounts[6]);
				this.labelCount8.Text = string.Format("{0}", m_aRecCounts[27]);
				this.labelCount9.Text = string.Format("{0}", m_aRecCounts[28]);
				this.labelCount10.Text = string.Format("{0}", m_aRecCounts[13]);
				this.labelCount11.Text = string.Format("{0}", m_aRecCounts[11]);
				this.labelCount12.Text = string.Format("{0}", m_aRecCounts[7]);
				this.labelCount13.Text = string.Format("{0}", m_aRecCounts[8]);
				this.labelCount14.Text = string.Format("{0}", m_aRecCounts[26]);
				this.labelCount15.Text = string.Format("{0}", m_aRecCounts[10]);
				this.labelCount16.Text = string.Format("{0}", m_aRecCounts[14]);
				this.labelCount17.Text = string.Format("{0}", m_aRecCounts[17]);
				this.labelCount18.Text = string.Format("{0}", m_aRecCounts[18]);
				this.labelCount19.Text = string.Format("{0}", m_aRecCounts[19]);
				this.labelCount20.Text = string.Format("{0}", m_aRecCounts[20]);
				this.labelCount21.Text = string.Format("{0}", m_aRecCounts[9]);
				this.labelCount22.Text = string.Format("{0}", m_aRecCounts[29]);
			}
			else if (m_nModel == SlpScaleModel.SLP_S6)
			{
				// S6 puts Trays on row 9 reading index 59, where other models show Advertising
				// Messages from index 28. It has no Operators row, so every later row sits one
				// place higher than in the DS60 branch.
				this.labelName1.Text = string.Format("{0}", ResourceManage.GetString("PLUs"));
				this.labelName2.Text = string.Format("{0}", ResourceManage.GetString("Store Name/Address"));
				this.labelName3.Text = string.Format("{0}", ResourceManage.GetString("Extra Messages"));
				if (SlpUtils.IsNzAust)
				{
					this.labelName4.Text = string.Format("{0}", ResourceManage.GetString("Ingredients"));
				}
				else
				{
					this.labelName4.Text = string.Format("{0}", ResourceManage.GetString("Extra Messages #2"));
				}
				this.labelName5.Text = string.Format("{0}", ResourceManage.GetString("Extra Messages #3"));
				this.labelName6.Text = string.Format("{0}", ResourceManage.GetString("Coupons"));
				this.labelName7.Text = string.Format("{0}", ResourceManage.GetString("Preset Keys"));
				this.labelName8.Text = string.Format("{0}", ResourceManage.GetString("Campaigns"));
				this.labelName9.Text = string.Format("{0}", ResourceManage.GetString("Trays"));
				this.labelName10.Text = string.Format("{0}", ResourceManage.GetString("Nutrition"));
				this.labelName11.Text = string.Format("{0}", ResourceManage.GetString("Department"));
				this.labelName12.Text = string.Format("{0}", ResourceManage.GetString("Group"));
				this.labelName13.Text = string.Format("{0}", ResourceManage.GetString("Labels"));
				this.labelName14.Text = string.Format("{0}", ResourceManage.GetString("Logos"));
				this.labelName15.Text = string.Format("{0}", ResourceManage.GetString("Pop Messages"));
				this.labelName16.Text = string.Format("{0}", ResourceManage.GetString("Free Message #1"));
				this.labelName17.Text = string.Format("{0}", ResourceManage.GetString("Free Message #2"));
				this.labelName18.Text = string.Format("{0}", ResourceManage.GetString("Free Message #3"));
				this.labelName19.Text = string.Format("{0}", ResourceManage.GetString("Free Message #4"));
				this.labelName20.Text = string.Format("{0}", ResourceManage.GetString("Free Message #5"));
				this.labelName21.Text = string.Format("{0}", ResourceManage.GetString("Free Message Name"));
				this.labelName22.Text = string.Format("{0}", ResourceManage.GetString("Scale Configuration"));
				this.labelName23.Text = string.Format("{0}", ResourceManage.GetString("Category Presets"));
				// Unlike the DS60 branch, these extra rows appear only when IsEUComms returns
				// true. They read indices 71 to 77 in order.
				if (SlpUtils.IsEUComms())
				{
					this.labelName24.Text = string.Format("{0}", ResourceManage.GetString("Cooking Time"));
					this.labelName25.Text = string.Format("{0}", ResourceManage.GetString("Scheme"));
					this.labelName26.Text = string.Format("{0}", ResourceManage.GetString("Gen"));
					this.labelName27.Text = string.Format("{0}", ResourceManage.GetString("Lookup Table"));
					this.labelName28.Text = string.Format("{0}", ResourceManage.GetString("Lookup Data"));
					this.labelName29.Text = string.Format("{0}", ResourceManage.GetString("Traceability Data"));
					this.labelName30.Text = string.Format("{0}", ResourceManage.GetString("Mince Traceability Data"));
				}
				this.labelCount1.Text = string.Format("{0}", m_aRecCounts[0]);
				this.labelCount2.Text = string.Format("{0}", m_aRecCounts[1]);
				this.labelCount3.Text = string.Format("{0}", m_aRecCounts[2]);
				this.labelCount4.Text = string.Format("{0}", m_aRecCounts[3]);
				this.labelCount5.Text = string.Format("{0}", m_aRecCounts[4]);
				this.labelCount6.Text = string.Format("{0}", m_aRecCounts[5]);
				this.labelCount7.Text = string.Format("{0}", m_aRecCounts[6]);
				this.labelCount8.Text = string.Format("{0}", m_aRecCounts[27]);
				this.labelCount9.Text = string.Format("{0}", m_aRecCounts[59]);
				this.labelCount10.Text = string.Format("{0}", m_aRecCounts[11]);
				this.labelCount11.Text = string.Format("{0}", m_aRecCounts[54]);
				this.labelCount12.Text = string.Format("{0}", m_aRecCounts[55]);
				this.labelCount13.Text = string.Format("{0}", m_aRecCounts[7]);
				this.labelCount14.Text = string.Format("{0}", m_aRecCounts[8]);
				this.labelCount15.Text = string.Format("{0}", m_aRecCounts[31]);
				this.labelCount16.Text = string.Format("{0}", m_aRecCounts[34]);
				this.labelCount17.Text = string.Format("{0}", m_aRecCounts[35]);
				this.labelCount18.Text = string.Format("{0}", m_aRecCounts[36]);
				this.labelCount19.Text = string.Format("{0}", m_aRecCounts[37]);
				this.labelCount20.Text = string.Format("{0}", m_aRecCounts[38]);
				this.labelCount21.Text = string.Format("{0}", m_aRecCounts[49]);
				this.labelCount22.Text = string.Format("{0}", m_aRecCounts[29]);
				this.labelCount23.Text = string.Format("{0}", m_aRecCounts[58]);
				if (SlpUtils.IsEUComms())
				{
					this.labelCount24.Text = string.Format("{0}", m_aRecCounts[71]);
					this.labelCount25.Text = string.Format("{0}", m_aRecCounts[72]);
					this.labelCount26.Text = string.Format("{0}", m_aRecCounts[73]);
					this.labelCount27.Text = string.Format("{0}", m_aRecCounts[74]);
					this.labelCount28.Text = string.Format("{0}", m_aRecCounts[75]);
					this.labelCount29.Text = string.Format("{0}", m_aRecCounts[76]);
					this.labelCount30.Text = string.Format("{0}", m_aRecCounts[77]);
				}
			}
			else if ((m_nModel == SlpScaleModel.SLP_PX) ||
						(m_nModel == SlpScaleModel.SLP_PR2) ||
						(m_nModel == SlpScaleModel.SLP_PR3) ||
						(m_nModel == SlpScaleModel.SLP_PR4) ||
						(m_nModel == SlpScaleModel.SLP_CX2) ||
						(m_nModel == SlpScaleModel.SLP_HX) ||
						(m_nModel == SlpScaleModel.SLP_HX1))
			{
				// The Paint handler is detached first so its vertical line is not drawn over the
				// tab control. Removing a newly built delegate works because delegates compare
				// equal by target and method. ClearOldCtrl must run before
				// GenerateBackDataViewPage, because the new layout is added to the same Controls
				// collection.
				this.Paint -= new PaintEventHandler(this.BackupSummary_Paint);
				this.ClearOldCtrl();
				this.GenerateBackDataViewPage(m_nModel);
			}
		}

		/// <summary>
		/// Empties the form, including the designer Close button, which is why
		/// GenerateBackDataViewPage adds its own. The designer fields still refer to the removed
		/// labels.
		/// </summary>
		private void ClearOldCtrl()
		{
			this.Controls.Clear();
		}

		/// <summary>
		/// Walks record-kind numbers 0 to 98 and keeps those SlpScaleBackup.IncludeInBackup accepts
		/// for the model. Each kept item becomes a caption label and a count label, laid out two
		/// items per row across four columns. When a page runs out of height, a new page is started
		/// and filling resumes at row 0, column 0. The enum name of each number is used as the
		/// resource key for its caption.
		/// </summary>
		private void GenerateBackDataViewPage(SlpScaleModel nModel)
		{
			try
			{
				//聲明控件
				TabEx tabControl1 = new TabEx();
				// Multiline lets the tab headers wrap to more lines when there are many pages
				// instead of scrolling.
				tabControl1.Location = new System.Drawing.Point(5, 5);
				tabControl1.Multiline = true;
				tabControl1.Name = "tabControl1";
				tabControl1.SelectedIndex = 0;
                tabControl1.Size = new System.Drawing.Size(715, 450);
				tabControl1.TabIndex = 0;
                //添加控件实例化塌一页
				int nTabPageIdx = 1;
				// Page numbering starts at 1, so the first tab title ends in "1". The first page
				// is created and selected before any item is placed, so a model with no included
				// items still shows one empty page.
				TabPage tabPage = GetTabPage(nTabPageIdx);
				tabControl1.TabPages.Add(tabPage);
				tabControl1.SelectedTab = tabPage;
				//添加控件
				this.Controls.Add(tabControl1);
				//初始化控件并添加到塌一页，Label1标题和Label2的高度和宽度已固定
				//m_nControlID记录控件ID值
				int m_nControlID = 0;
				// size1 is for the caption label and size2 for the count label. These widths fit
				// the column starts in GetLabelPoint: 10 + 211 = 221 stays short of the count
				// column at 259.
				System.Drawing.Size size1 = new System.Drawing.Size(211, 24);
				System.Drawing.Size size2 = new System.Drawing.Size(58, 24);
				int nRow = 0;
				int nCol = 0;
				for (int nItem = 0; nItem < 99; nItem++)
				{
					// Number 95 is never given its own row. Its count is added to item 29's count
					// below instead.
					if (SlpScaleBackup.IncludeInBackup(nModel, (ScaleReceiveID)nItem) &&
						nItem != 95)
					{
						// Checked before each item is placed, not after. This only returns true
						// once nRow has advanced, so a page change always happens at the start of
						// a row, with nCol already 0.
						if (this.IsNeedAddTabPage(nRow, tabPage.Size))
						{
							nTabPageIdx++;
							tabPage = GetTabPage(nTabPageIdx);
							tabControl1.TabPages.Add(tabPage);
							nRow = 0;
							nCol = 0;
						}
						// The caption comes from ResourceManage.GetString applied to the
						// ScaleReceiveID member name for nItem. Renaming an enum member therefore
						// changes the lookup key.
						tabPage.Controls.Add(
							this.GetLabelCtrl(string.Format("{0}", ResourceManage.GetString(Enum.GetName(typeof(ScaleReceiveID),
							nItem))), m_nControlID, size1, this.GetLabelPoint(nRow, nCol)));
						nCol++;
						// Convert.ToInt32 requires each used entry to be convertible. A failure
						// jumps to the catch below, leaving the items placed so far on screen and
						// no Close button.
						int recordCount = Convert.ToInt32(this.m_aRecCounts[nItem]);
						// Example: entries 29 and 95 holding 12 and 3 show as 15 on item 29's row.
						if (nItem == 29)
						{
							recordCount = recordCount + Convert.ToInt32(this.m_aRecCounts[95]);
						}
						tabPage.Controls.Add(
							this.GetLabelCtrl(string.Format("{0}", recordCount), 
							m_nControlID, 
							size2, 
							this.GetLabelPoint(nRow, nCol)));
						nCol++;
						// Every item adds two columns, so nCol reaches 2 after the first item and
						// 4 after the second. The modulo then starts a new row. Item k on a page
						// lands at row k / 2, in columns 0 and 1 when k is even and 2 and 3 when
						// odd.
						if (nCol % 4 == 0)
						{
							nCol = 0;
							nRow++;
						}
						// The caption and count labels of one item share this number, so both get
						// the same Name "labelN" and TabIndex N. The counter also keeps running
						// across pages rather than restarting.
						m_nControlID++;
					}
				}
				//添加关闭按钮
				ButtonEx buttonClose = new ButtonEx();
				// Placed at the same spot and wired to the same handler as the designer button
				// that ClearOldCtrl removed. It is added to the form, not to a tab page.
				buttonClose.Location = new System.Drawing.Point(648, 456);
				buttonClose.Name = "buttonClose";
				buttonClose.Size = new System.Drawing.Size(62, 30);
				buttonClose.TabIndex = 115;
				buttonClose.ButtonType = ButtonEx.ButtonTypes.Normal;
				buttonClose.Text = "Close";
				buttonClose.Click += new System.EventHandler(this.buttonClose_Click);
				this.Controls.Add(buttonClose);
			}
			catch (Exception e)
			{
				// Any exception during building, such as a short m_aRecCounts, is shown as a
				// message box and the partly built form stays open.
				MessageBox.Show(e.Message.ToString());
			}
		}

		/// <summary>
		/// 创建Tab页
		/// </summary>
		/// <param name="nTabPageIdx">标题</param>
		private TabPage GetTabPage(int nTabPageIdx)
		{
			// Each page gets the four column headers from AddTitleLabel. A one-pixel-wide bordered
			// panel at x 357 stands in, on tab pages, for the line BackupSummary_Paint draws on
			// the designer layout.
			TabPage page = new TabPage(ResourceManage.GetString("Backup Data ") + nTabPageIdx.ToString());
            page.Location = new System.Drawing.Point(2, 2);
            page.Size = new System.Drawing.Size(710, 448);
			AddTitleLabel(page);
			Panel panelLine = new Panel();
			panelLine.BorderStyle = BorderStyle.FixedSingle;
			panelLine.Size = new System.Drawing.Size(1, 410);
			panelLine.Location = new System.Drawing.Point(357, 27);
			page.Controls.Add(panelLine);
			return page;
		}

		/// <summary>
		/// 检测添加Tab页是否由效
		/// </summary>
		/// <param name="nRow">当前行数</param>
		/// <param name="pageSize">Page的大小</param>
		/// <returns>true有效，否则无效</returns>
		private bool IsNeedAddTabPage(int nRow, Size pageSize)
		{
			// The page is full when the space below the top of row nRow is less than one row pitch
			// of 25 (24 plus 1). With a height of 448: row 16 leaves 448 − (23 + 400) = 25, which
			// still fits. Row 17 leaves 0, so a new page starts, giving 17 rows, or 34 items, per
			// page at that height.
			int nBasePoint = 23;
			int nItemHeight = 24;
			int nOffset = 1;

			// This uses a base of 23 while GetLabelPoint starts rows at 30, so the two methods
			// must change together to keep the last row on the page.
			if ((pageSize.Height - (nBasePoint + nRow * (nItemHeight + nOffset)) < (nItemHeight + nOffset)))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// 获取Label的点
		/// </summary>
		/// <param name="nRow">当前行数,起始为0行</param>
		/// <param name="nCol">当前列数，总共只有4列，起始为0列</param>
		/// <returns>Label坐标</returns>
		private Point GetLabelPoint(int nRow, int nCol)
		{
			// Columns 0 to 3 map to x 10, 259, 387 and 636, the same x values as the headers in
			// AddTitleLabel. Rows start at y 30 with a 25-pixel pitch. For example, row 2, column
			// 3 gives (636, 80). A column outside 0 to 3 keeps the starting x of 10.
			int nItemHeight = 24;
			int nBasePoint = 30;

			int nZeroCount = 10;
			int nZeroData = 259;

			int nTwoCount = 387;
			int nTwoData = 636;

			int nRelativeX = 10;
			int nRelativeY = 23;
			int nOffset = 1;

			switch (nCol)
			{                     
				case 0:
					nRelativeX = nZeroCount;
					break;

				case 1:
					nRelativeX = nZeroData;
					break;

				case 2:
					nRelativeX = nTwoCount;
					break;

				case 3:
					nRelativeX = nTwoData;
					break;
			}
			nRelativeY = nBasePoint + nRow * (nItemHeight + nOffset);
			return new Point(nRelativeX, nRelativeY);
		}

		/// <summary>
		/// 添加标题Label
		/// </summary>
		private void AddTitleLabel(TabPage page)
		{
			// The headers sit at y 5, above the first row at y 30, at the same x as the four
			// columns in GetLabelPoint. The caption headers read "Data" and the count headers read
			// "No. Record".
			LabelTitleEx labelTitle = new LabelTitleEx();
			labelTitle.Location = new System.Drawing.Point(10, 5);
			labelTitle.Name = "labelTitle";
			labelTitle.Size = new System.Drawing.Size(106, 24);
			labelTitle.TabIndex = 0;
			labelTitle.Text = "Data";

			LabelTitleEx labelTitle1 = new LabelTitleEx();
			labelTitle1.Location = new System.Drawing.Point(259, 5);
			labelTitle1.Name = "labelTitle1";
			labelTitle1.Size = new System.Drawing.Size(86, 24);
			labelTitle1.TabIndex = 0;
			labelTitle1.Text = "No. Record";

			LabelTitleEx labelTitle2 = new LabelTitleEx();
			labelTitle2.Location = new System.Drawing.Point(387, 5);
			labelTitle2.Name = "labelTitle2";
			labelTitle2.Size = new System.Drawing.Size(106, 24);
			labelTitle2.TabIndex = 0;
			labelTitle2.Text = "Data";

			LabelTitleEx labelTitle3 = new LabelTitleEx();
			labelTitle3.Location = new System.Drawing.Point(636, 5);
			labelTitle3.Name = "labelTitle3";
			labelTitle3.Size = new System.Drawing.Size(86, 24);
			labelTitle3.TabIndex = 0;
			labelTitle3.Text = "No. Record";

			page.Controls.Add(labelTitle);
			page.Controls.Add(labelTitle1);
			page.Controls.Add(labelTitle2);
			page.Controls.Add(labelTitle3);
		}

		/// <summary>
		/// 获取Label控件
		/// </summary>
		/// <param name="sLabelName">Label名称</param>
		/// <param name="nIdx">索引ID</param>
		/// <param name="size">控件大小</param>
		/// <param name="point">坐标</param>
		/// <returns>Label控件</returns>
		private LabelTitleEx GetLabelCtrl(string sLabelName, int nIdx, System.Drawing.Size size, Point point)
		{
			// nIdx sets both Name and TabIndex, so the caller controls uniqueness. In
			// GenerateBackDataViewPage, two labels share each value.
			LabelTitleEx label = new LabelTitleEx();
			label.Location = point;
			label.Name = "label" + nIdx.ToString();
			label.Size = size;
			label.TabIndex = nIdx;
			label.Text = sLabelName;
			return label;
		}

		private void BackupSummary_Paint(object sender, PaintEventArgs e)
		{
			// Draws the divider at x 355 between the left pairs (x 16 and 256) and the right pairs
			// (x 374 and 621). It is detached before the tab layout is built.
			e.Graphics.DrawLine(Pens.Black, 355, 10, 355, 480);
		}
    }
}
