/*
 * Presents a modal dialog in which the user picks which kinds of data (label formats, logos, field
 * titles) to receive from the selected scales, either every record or one record number for each
 * kind. The caller sets m_SlpClient, SelectedScales and ScalesModel before showing the form. Load
 * reads the first model to set the number ranges, and RefreshItmes asks the client which
 * operations it supports. On OK, one receive command per checked kind is queued and sent as a
 * single request, and a progress dialog runs until the request ends. The outcome is read back
 * through CommsRetSts, m_bOK and the three Checked flags.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using System.ComponentModel;
using Teltavik.Slp.UI.WinControls;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Setup;
using Teltavik.Slp.AppLogic;
using Teltavik.Slp.SlpClientTools;
using Teltavik.Slp;
using Teltavik.Slp.Resource;

namespace Teltavik.Slp.SlpAdvanceTools
{
	/// <summary>
	/// Summary description for ReceiveData.
	/// </summary>
	public class ReceiveData : FormEx
	{
		private ButtonEx buttonCancel;
		private ButtonEx buttonOk;
		private LabelTitleEx label4;

		/// <summary>
		/// Used for the capability checks, the request and the logo checks after it, so it must be
		/// assigned before the form loads.
		/// </summary>
		public SlpClient				m_SlpClient = null;
		/// <summary>
		/// Becomes true only when the progress dialog ends with Finished.
		/// </summary>
		public bool						m_bOK = false;
		/// <summary>
		/// Set when a command of this kind was queued, whether or not the request then succeeds;
		/// the same holds for the next two flags.
		/// </summary>
		private bool					m_bLabelFormat = false;
		private bool					m_bLogo = false;
		private bool					m_bFieldTitle = false;
		/// <summary>
		/// Status returned by RequestScaleOp; it stays ERR_NONE if OK is never pressed.
		/// </summary>
		private SlpErrCode				m_nSts = SlpErrCode.ERR_NONE;
		/// <summary>
		/// Scale ids; GetFilesRecNo casts the first element to int to find the receive folder.
		/// </summary>
		private ArrayList				aScales = new ArrayList();
		/// <summary>
		/// Only element 0 is read, and it decides the number ranges and whether the request is
		/// file-based for every selected scale.
		/// </summary>
		private ArrayList				aScalesModel = new ArrayList();
		/// <summary>
		/// Filled by buttonOk_Click and passed to RequestScaleOp as one batch.
		/// </summary>
		private ArrayList				aScaleCmds = new ArrayList();
		private SlpScaleModel			m_nModel;
		private NumTextBox numTextLabelNo;
		private CheckBoxEx chkboLogos;
		private CheckBoxEx chkboFieldTitles;
		private CheckBoxEx chkboFormats;
		private GroupBoxEx groupBox1;
		private CheckBoxEx checkAllLabels;
		private GroupBoxEx groupBox2;
		private CheckBoxEx checkAllLogos;
		private NumTextBox numTextLogoNo;
		private GroupBoxEx groupBox3;
		private CheckBoxEx checkAllTitles;
		private NumTextBox numTextTitleNo;
		private LabelTitleEx labelLabelNo;
		private LabelTitleEx labelLogoNo;
		private LabelTitleEx labelTitleNo;
		private System.ComponentModel.Container components = null;

		public SlpErrCode CommsRetSts
		{
			get
			{
				return m_nSts;
			}
		}

		public ArrayList SelectedScales
		{
			get
			{
				return aScales;
			}

			set
			{
				aScales = value;
			}
		}

		public ArrayList ScalesModel
		{
			get
			{
				return aScalesModel;
			}

			set
			{
				aScalesModel = value;
			}
		}

		public bool LabelChecked
		{
			get
			{
				return m_bLabelFormat;
			}
		}

		public bool LogoChecked
		{
			get
			{
				return m_bLogo;
			}
		}

		public bool TitleChecked
		{
			get
			{
				return m_bFieldTitle;
			}
		}

		public ReceiveData()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// Runs after InitializeComponent so that the controls whose text it replaces already
			// exist.
			ResourceManage.ChangeControlText(Controls);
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ReceiveData));
			this.buttonCancel = new Teltavik.Slp.UI.WinControls.ButtonEx();
			this.buttonOk = new Teltavik.Slp.UI.WinControls.ButtonEx();
			this.label4 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.numTextLabelNo = new Teltavik.Slp.SlpClientTools.NumTextBox();
			this.chkboLogos = new Teltavik.Slp.UI.WinControls.CheckBoxEx();
			this.chkboFieldTitles = new Teltavik.Slp.UI.WinControls.CheckBoxEx();
			this.chkboFormats = new Teltavik.Slp.UI.WinControls.CheckBoxEx();
			this.groupBox1 = new Teltavik.Slp.UI.WinControls.GroupBoxEx();
			this.labelLabelNo = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.checkAllLabels = new Teltavik.Slp.UI.WinControls.CheckBoxEx();
			this.groupBox2 = new Teltavik.Slp.UI.WinControls.GroupBoxEx();
			this.numTextLogoNo = new Teltavik.Slp.SlpClientTools.NumTextBox();
			this.labelLogoNo = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.checkAllLogos = new Teltavik.Slp.UI.WinControls.CheckBoxEx();
			this.groupBox3 = new Teltavik.Slp.UI.WinControls.GroupBoxEx();
			this.numTextTitleNo = new Teltavik.Slp.SlpClientTools.NumTextBox();
			this.labelTitleNo = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.checkAllTitles = new Teltavik.Slp.UI.WinControls.CheckBoxEx();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.groupBox3.SuspendLayout();
			this.SuspendLayout();
			// 
			// buttonCancel
			// 
			this.buttonCancel.BackImage = null;
			this.buttonCancel.ButtonType = Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.Cancel;
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Image = ((System.Drawing.Image)(resources.GetObject("buttonCancel.Image")));
			this.buttonCancel.Location = new System.Drawing.Point(341, 56);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(62, 30);
			this.buttonCancel.TabIndex = 4;
			this.buttonCancel.Text = "&Cancel";
			this.buttonCancel.UseVisualStyleBackColor = false;
			this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
			// 
			// buttonOk
			// 
			this.buttonOk.BackImage = null;
			this.buttonOk.ButtonType = Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.Ok;
			this.buttonOk.Image = ((System.Drawing.Image)(resources.GetObject("buttonOk.Image")));
			this.buttonOk.Location = new System.Drawing.Point(341, 20);
			this.buttonOk.Name = "buttonOk";
			this.buttonOk.Size = new System.Drawing.Size(62, 30);
			this.buttonOk.TabIndex = 3;
			this.buttonOk.Text = "&OK";
			this.buttonOk.UseVisualStyleBackColor = false;
			this.buttonOk.Click += new System.EventHandler(this.buttonOk_Click);
			// 
			// label4
			// 
			this.label4.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.label4.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.label4.Location = new System.Drawing.Point(11, 237);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(392, 57);
			this.label4.TabIndex = 9;
			this.label4.Text = "NoteInfoRecDataFromScale";
			// 
			// numTextLabelNo
			// 
			this.numTextLabelNo.Enabled = false;
			this.numTextLabelNo.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
			this.numTextLabelNo.Location = new System.Drawing.Point(124, 68);
			this.numTextLabelNo.Name = "numTextLabelNo";
			this.numTextLabelNo.NumValue = 0;
			this.numTextLabelNo.Size = new System.Drawing.Size(46, 21);
			this.numTextLabelNo.TabIndex = 2;
			this.numTextLabelNo.Text = "0";
			// 
			// chkboLogos
			// 
			this.chkboLogos.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.chkboLogos.Location = new System.Drawing.Point(11, 19);
			this.chkboLogos.Name = "chkboLogos";
			this.chkboLogos.Size = new System.Drawing.Size(166, 20);
			this.chkboLogos.TabIndex = 0;
			this.chkboLogos.Text = "Logos (bitmaps)";
			// 
			// chkboFieldTitles
			// 
			this.chkboFieldTitles.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.chkboFieldTitles.Location = new System.Drawing.Point(11, 19);
			this.chkboFieldTitles.Name = "chkboFieldTitles";
			this.chkboFieldTitles.Size = new System.Drawing.Size(166, 21);
			this.chkboFieldTitles.TabIndex = 0;
			this.chkboFieldTitles.Text = "Field Titles";
			// 
			// chkboFormats
			// 
			this.chkboFormats.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.chkboFormats.Location = new System.Drawing.Point(11, 19);
			this.chkboFormats.Name = "chkboFormats";
			this.chkboFormats.Size = new System.Drawing.Size(166, 21);
			this.chkboFormats.TabIndex = 0;
			this.chkboFormats.Text = "Label Formats";
			// 
			// groupBox1
			// 
			this.groupBox1.BackColor = System.Drawing.Color.WhiteSmoke;
			this.groupBox1.Controls.Add(this.labelLabelNo);
			this.groupBox1.Controls.Add(this.checkAllLabels);
			this.groupBox1.Controls.Add(this.chkboFormats);
			this.groupBox1.Controls.Add(this.numTextLabelNo);
			this.groupBox1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
			this.groupBox1.Location = new System.Drawing.Point(11, 13);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(194, 96);
			this.groupBox1.TabIndex = 0;
			this.groupBox1.TabStop = false;
			// 
			// labelLabelNo
			// 
			this.labelLabelNo.Enabled = false;
			this.labelLabelNo.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.labelLabelNo.Location = new System.Drawing.Point(23, 70);
			this.labelLabelNo.Name = "labelLabelNo";
			this.labelLabelNo.Size = new System.Drawing.Size(95, 19);
			this.labelLabelNo.TabIndex = 1;
			this.labelLabelNo.Text = "Label No.";
			// 
			// checkAllLabels
			// 
			this.checkAllLabels.Checked = true;
			this.checkAllLabels.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkAllLabels.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.checkAllLabels.Location = new System.Drawing.Point(23, 45);
			this.checkAllLabels.Name = "checkAllLabels";
			this.checkAllLabels.Size = new System.Drawing.Size(166, 19);
			this.checkAllLabels.TabIndex = 0;
			this.checkAllLabels.Text = "All Labels?";
			this.checkAllLabels.CheckedChanged += new System.EventHandler(this.checkAllLabels_CheckedChanged);
			// 
			// groupBox2
			// 
			this.groupBox2.BackColor = System.Drawing.Color.WhiteSmoke;
			this.groupBox2.Controls.Add(this.numTextLogoNo);
			this.groupBox2.Controls.Add(this.labelLogoNo);
			this.groupBox2.Controls.Add(this.checkAllLogos);
			this.groupBox2.Controls.Add(this.chkboLogos);
			this.groupBox2.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
			this.groupBox2.Location = new System.Drawing.Point(11, 121);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(194, 96);
			this.groupBox2.TabIndex = 1;
			this.groupBox2.TabStop = false;
			// 
			// numTextLogoNo
			// 
			this.numTextLogoNo.Enabled = false;
			this.numTextLogoNo.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
			this.numTextLogoNo.Location = new System.Drawing.Point(125, 70);
			this.numTextLogoNo.Name = "numTextLogoNo";
			this.numTextLogoNo.NumValue = 0;
			this.numTextLogoNo.Size = new System.Drawing.Size(46, 21);
			this.numTextLogoNo.TabIndex = 2;
			this.numTextLogoNo.Text = "0";
			// 
			// labelLogoNo
			// 
			this.labelLogoNo.Enabled = false;
			this.labelLogoNo.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.labelLogoNo.Location = new System.Drawing.Point(23, 70);
			this.labelLogoNo.Name = "labelLogoNo";
			this.labelLogoNo.Size = new System.Drawing.Size(90, 19);
			this.labelLogoNo.TabIndex = 1;
			this.labelLogoNo.Text = "Logo No.";
			// 
			// checkAllLogos
			// 
			this.checkAllLogos.Checked = true;
			this.checkAllLogos.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkAllLogos.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.checkAllLogos.Location = new System.Drawing.Point(23, 45);
			this.checkAllLogos.Name = "checkAllLogos";
			this.checkAllLogos.Size = new System.Drawing.Size(166, 19);
			this.checkAllLogos.TabIndex = 0;
			this.checkAllLogos.Text = "All Logos?";
			this.checkAllLogos.CheckedChanged += new System.EventHandler(this.checkAllLogos_CheckedChanged);
			// 
			// groupBox3
			// 
			this.groupBox3.BackColor = System.Drawing.Color.WhiteSmoke;
			this.groupBox3.Controls.Add(this.numTextTitleNo);
			this.groupBox3.Controls.Add(this.labelTitleNo);
			this.groupBox3.Controls.Add(this.checkAllTitles);
			this.groupBox3.Controls.Add(this.chkboFieldTitles);
			this.groupBox3.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
			this.groupBox3.Location = new System.Drawing.Point(209, 121);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.Size = new System.Drawing.Size(194, 96);
			this.groupBox3.TabIndex = 2;
			this.groupBox3.TabStop = false;
			// 
			// numTextTitleNo
			// 
			this.numTextTitleNo.Enabled = false;
			this.numTextTitleNo.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
			this.numTextTitleNo.Location = new System.Drawing.Point(131, 70);
			this.numTextTitleNo.Name = "numTextTitleNo";
			this.numTextTitleNo.NumValue = 0;
			this.numTextTitleNo.Size = new System.Drawing.Size(46, 21);
			this.numTextTitleNo.TabIndex = 2;
			this.numTextTitleNo.Text = "0";
			// 
			// labelTitleNo
			// 
			this.labelTitleNo.Enabled = false;
			this.labelTitleNo.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.labelTitleNo.Location = new System.Drawing.Point(23, 70);
			this.labelTitleNo.Name = "labelTitleNo";
			this.labelTitleNo.Size = new System.Drawing.Size(101, 19);
			this.labelTitleNo.TabIndex = 1;
			this.labelTitleNo.Text = "Title No.";
			// 
			// checkAllTitles
			// 
			this.checkAllTitles.Checked = true;
			this.checkAllTitles.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkAllTitles.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.checkAllTitles.Location = new System.Drawing.Point(23, 45);
			this.checkAllTitles.Name = "checkAllTitles";
			this.checkAllTitles.Size = new System.Drawing.Size(166, 19);
			this.checkAllTitles.TabIndex = 0;
			this.checkAllTitles.Text = "All Titles?";
			this.checkAllTitles.CheckedChanged += new System.EventHandler(this.checkAllTitles_CheckedChanged);
			// 
			// ReceiveData
			// 
			this.ClientSize = new System.Drawing.Size(420, 339);
			this.Controls.Add(this.groupBox3);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOk);
			this.Font = new System.Drawing.Font("Tahoma", 9F);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "ReceiveData";
			this.ShowInTaskbar = false;
			this.Text = "Receive Data from Scale";
			this.Load += new System.EventHandler(this.ReceiveData_Load);
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			this.groupBox3.ResumeLayout(false);
			this.groupBox3.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion

		private void ReceiveData_Load(object sender, System.EventArgs e)
		{
			MaximizeBox = false;
			MinimizeBox = false;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterScreen;

			// An empty ScalesModel throws here; m_nModel must be set before RefreshItmes, because
			// IsEmz reads it.
			m_nModel = (SlpScaleModel)aScalesModel[0];
			
			SlpSetupLabel pSetupLabel = SlpClient.m_Setup.m_LabelFormatSetup.GetSetupForScale(m_nModel);
					
			// With no setup for the model, the label range collapses to 0..0.
			if(pSetupLabel != null)
			{
				numTextLabelNo.m_nMinValue = pSetupLabel.m_nMinLabelNo;
				numTextLabelNo.m_nMaxValue = pSetupLabel.m_nMaxLabelNo;
			}
			else
			{
				numTextLabelNo.m_nMinValue = 0;
				numTextLabelNo.m_nMaxValue = 0;
			}
			numTextLabelNo.NumValue = numTextLabelNo.m_nMinValue;

			// Logo numbers use a fixed range of 1..9999, whatever the model.
			numTextLogoNo.m_nMinValue = 1;
			numTextLogoNo.m_nMaxValue = 9999;
			numTextLogoNo.NumValue = numTextLogoNo.m_nMinValue;

			numTextTitleNo.m_nMinValue = 1;
			// Titles fall back to a maximum of 200 when the model has no label setup.
			if(pSetupLabel != null)
				numTextTitleNo.m_nMaxValue = pSetupLabel.m_nMaxTitleNo;
			else
				numTextTitleNo.m_nMaxValue = 200;
			numTextTitleNo.NumValue = numTextTitleNo.m_nMinValue;

			if (Teltavik.Slp.SlpApp.theApp.IsSilkVersion())
			{
				groupBox3.Visible = false;
			}

			RefreshItmes();
		}

		/// <summary>
		/// The nine models listed here get the field-title option disabled even when the client
		/// supports GET_TITLE.
		/// </summary>
		private bool IsEmz
		{
			get { return(m_nModel == SlpScaleModel.SLP_EMZ || m_nModel == SlpScaleModel.SLP_XZ || m_nModel == SlpScaleModel.SLP_EJ || m_nModel == SlpScaleModel.SLP_MZ
				|| m_nModel == SlpScaleModel.SLP_C3 || m_nModel == SlpScaleModel.SLP_C5 || m_nModel == SlpScaleModel.SLP_W3 || m_nModel == SlpScaleModel.SLP_W5 
				|| m_nModel == SlpScaleModel.SLP_WC); } 
		}
			
		/// <summary>
		/// Each kind starts checked exactly when it is enabled. checkAllLogos starts checked and is
		/// disabled here, so logo requests always ask for all records.
		/// </summary>
		private void RefreshItmes()
		{
			//Format
			chkboFormats.Enabled = m_SlpClient.IsOperationSupported(SlpOperationId.GET_FORMAT);
			chkboFormats.Checked = chkboFormats.Enabled;
			checkAllLabels.Enabled = chkboFormats.Enabled;
			
			//Logo
			chkboLogos.Enabled = m_SlpClient.IsOperationSupported(SlpOperationId.GET_LOGO);
			chkboLogos.Checked = chkboLogos.Enabled;
			checkAllLogos.Enabled = false;
			
			//Title 
			chkboFieldTitles.Enabled = (IsEmz) ? false : m_SlpClient.IsOperationSupported(SlpOperationId.GET_TITLE);
			chkboFieldTitles.Checked = chkboFieldTitles.Enabled;
			checkAllTitles.Enabled = chkboFieldTitles.Enabled;
		}

		/// <summary>
		/// Counts the files of one kind in the first scale's receive folder and parses the number
		/// between the name prefix and the extension. It returns the file count and sets the refs
		/// to the smallest and largest numbers. If there are no files, no EMZ setup, or the table
		/// id is not handled, it returns 0 and leaves the refs unchanged. Example: files
		/// 01FOMT3.bin and 01FOMT12.bin give start 3, end 12, count 2.
		/// </summary>
		private int GetFilesRecNo(SlpDataTableId nTableId, ArrayList aScales, 
								  ref int nStartRecNo, ref int nEndRecNo)
		{
			string		sPath;
			string[]	FileEntries;
			int[]		aRecNos;
			int			nTotalRecNo = 0;
			
			// The explicit cast throws if the scale definition is not an SlpFileScaleDef.
			sPath = (( SlpFileScaleDef ) SlpClient.m_Setup.m_ScaleSettings.GetScaleDef((int)aScales[0]) ).m_sReceiveFolderPath;
			switch(nTableId)
			{
				case SlpDataTableId.LabelFormat:
					{
						//EMZ and EMX have different formats
						SlpSetupLabel pSetupLabel = SlpApp.theApp.theSetup.m_LabelFormatSetup.GetSetupForScale( SlpScaleModel.SLP_EMZ );
					
						if(pSetupLabel == null)
							return(nTotalRecNo);

						if(pSetupLabel.m_nMaxLabelNo < 100 ) //EMZ
						{
							FileEntries = System.IO.Directory.GetFiles(sPath,"01FOMT*.bin");
							if(FileEntries.Length == 0)
								return(nTotalRecNo);
							aRecNos = new int[FileEntries.Length];
							int nIndex =0;
							foreach(string fileName in FileEntries)
							{
								// Convert.ToInt32 throws if the text between 01FOMT and .BIN is
								// not a number.
								aRecNos[nIndex] = Convert.ToInt32(fileName.ToUpper().Substring(
									(fileName.ToUpper().LastIndexOf("01FOMT") + 6), (fileName.ToUpper().LastIndexOf(".BIN")- fileName.ToUpper().LastIndexOf("01FOMT") -6)));
								nIndex++;
							}
						}
						else //EMX
						{

							FileEntries = System.IO.Directory.GetFiles(sPath,"FOMT*.bin");
							if(FileEntries.Length == 0)
								return(nTotalRecNo);
							aRecNos = new int[FileEntries.Length];
							int nIndex =0;
							foreach(string fileName in FileEntries)
							{
								aRecNos[nIndex] = Convert.ToInt32(fileName.ToUpper().Substring(
									(fileName.ToUpper().LastIndexOf("FOMT") + 4), (fileName.ToUpper().LastIndexOf(".BIN")- fileName.ToUpper().LastIndexOf("FOMT") -4)));
								nIndex++;
							}
						}
						// Sorting the parsed integers puts 3 before 12, which a sort on the names
						// would not.
						Array.Sort(aRecNos);
						nStartRecNo = aRecNos[0];
						nEndRecNo = aRecNos[FileEntries.Length-1];
						nTotalRecNo = FileEntries.Length;
						break;
					}
				case SlpDataTableId.Logos:
					{
						FileEntries = System.IO.Directory.GetFiles(sPath,"01IM1*.BMP");
						if(FileEntries.Length == 0)
							return(nTotalRecNo);
						aRecNos = new int[FileEntries.Length];
						int nIndex =0;
						foreach(string fileName in FileEntries)
						{
							// For example, 01IM17.BMP yields record 7.
							aRecNos[nIndex] = Convert.ToInt32(fileName.ToUpper().Substring((fileName.ToUpper().LastIndexOf("01IM1")+5),
								(fileName.ToUpper().LastIndexOf(".BMP")-fileName.ToUpper().LastIndexOf("01IM1")) -5));
							nIndex ++;
						}
						Array.Sort(aRecNos);
						nStartRecNo = aRecNos[0];
						nEndRecNo = aRecNos[FileEntries.Length-1];
						nTotalRecNo = FileEntries.Length;
						break;
					}
			}
			return(nTotalRecNo);
		}
		
		private void buttonOk_Click(object sender, System.EventArgs e)
		{
			int nStartRecNo;
			int nEndRecNo;
			int nTotalRecNo = 0;
			int nRecNo = 0;
			bool bFilebased = false;
			//Format
			if(chkboFormats.Checked)
			{
				// Record 0 stands for all records; otherwise a single record is requested, with
				// start equal to end.
				if(checkAllLabels.Checked)
					nStartRecNo = 0;
				else
					nStartRecNo = numTextLabelNo.NumValue;
				nEndRecNo = nStartRecNo;
				// For SLP_EMZ the range is replaced by the one found in the receive folder. If no
				// files match, the refs keep the chosen value and nRecNo is 0.
				if((SlpScaleModel)aScalesModel[0] == SlpScaleModel.SLP_EMZ )
				{
					//Need to know which kinds of format they belong to, EMZ(<100) or EMX(up to 32000)
					nRecNo = GetFilesRecNo(SlpDataTableId.LabelFormat,aScales,ref nStartRecNo, ref nEndRecNo);
				}
				SlpScaleCmd pScaleCmd = null;
				pScaleCmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpReceive, (int)SlpDataTableId.LabelFormat,(long)nStartRecNo,(long)nEndRecNo);
				aScaleCmds.Add(pScaleCmd);
				m_bLabelFormat = true;
				// Only file counts add to the total, so it stays 0 for any model other than
				// SLP_EMZ.
				nTotalRecNo += nRecNo;
			}

			//Logo
			if(chkboLogos.Checked)
			{
				if(checkAllLogos.Checked)
					nStartRecNo = 0;
				else
					nStartRecNo = numTextLogoNo.NumValue;
				nEndRecNo = nStartRecNo;

				if((SlpScaleModel)aScalesModel[0] == SlpScaleModel.SLP_EMZ )
				{
					nRecNo = GetFilesRecNo(SlpDataTableId.Logos,aScales, 
						ref nStartRecNo, ref nEndRecNo);
				}
				SlpScaleCmd pScaleCmd = null;
				pScaleCmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpReceive, (int)SlpDataTableId.Logos,(long)nStartRecNo,(long)nEndRecNo);
				aScaleCmds.Add(pScaleCmd);
				m_bLogo = true;
				nTotalRecNo += nRecNo;
			}

			//Title 
			if(chkboFieldTitles.Checked)
			{
				// Titles never take a range or count from files.
				if(checkAllTitles.Checked)
					nStartRecNo = 0;
				else
					nStartRecNo = numTextTitleNo.NumValue;
				nEndRecNo = nStartRecNo;

				SlpScaleCmd pScaleCmd = null;
				pScaleCmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpReceive, (int)SlpDataTableId.FieldTitles,(long)nStartRecNo,(long)nEndRecNo);
				aScaleCmds.Add(pScaleCmd);
				m_bFieldTitle = true;
			}

			if((SlpScaleModel)aScalesModel[0] == SlpScaleModel.SLP_EMZ )
			{
				bFilebased = true;
			}
			else
			{
				bFilebased = false;
			}
			//receive the data from the scales and save them into databas
			int	nRequestId;
			// All queued commands go out in one request. On a nonzero status the progress dialog
			// is skipped and m_bOK stays false.
			m_nSts = m_SlpClient.RequestScaleOp(aScales,aScaleCmds,out nRequestId);
			if(m_nSts == SlpErrCode.ERR_NONE)
			{
				ScaleCommsProgress pScaleCommsProgress = new ScaleCommsProgress();
				pScaleCommsProgress.m_nRequestId = nRequestId;
				pScaleCommsProgress.m_bIsFilebased = bFilebased;
				// Both the received count and the total count get the same file count.
				pScaleCommsProgress.m_nFilebasedReceiveRec = nTotalRecNo;
				pScaleCommsProgress.m_nFilebasedTotalRec = nTotalRecNo;
				pScaleCommsProgress.m_SlpClient = m_SlpClient;
				pScaleCommsProgress.IsVisbleProgress = false;
				pScaleCommsProgress.ShowDialog();
				if(pScaleCommsProgress.m_Result == SlpScaleCmdStatus.Finished)
					m_bOK = true;
			}

			// This check runs whenever logos were requested, even if the request failed. SLP_EJ,
			// SLP_XZ and SLP_EM get the 24KB message, SLP_MZ gets the 511KB message, SLP_EMX gets
			// the plain message, and any other model gets none.
			if(chkboLogos.Checked)
			{
				if((m_SlpClient.IsLogoSizeTooLarge() || m_SlpClient.IsLogoBad()))
				{
					if(m_nModel == SlpScaleModel.SLP_EJ || m_nModel == SlpScaleModel.SLP_XZ || 
						m_nModel == SlpScaleModel.SLP_EM)
					{
						MessageBox.Show(
							ResourceManage.GetString("The data received from the scale contained one " +
							"or more invalid logos.\nThese were not saved in the database." + 
							"\nLogos must be monochrome bitmaps no larger than 24KB."),
							SlpApp.theApp.sSoftName, MessageBoxButtons.OK,
							MessageBoxIcon.Warning);
					}
					if(m_nModel ==SlpScaleModel.SLP_MZ)
					{
						MessageBox.Show(
							ResourceManage.GetString("The data received from the scale contained one or more invalid logos.\nThese were not saved in the database."+
							"\nLogos must be monochrome bitmaps no larger than 511KB."),
							SlpApp.theApp.sSoftName,
							MessageBoxButtons.OK,
							MessageBoxIcon.Warning);
					}
					if(m_nModel ==SlpScaleModel.SLP_EMX)
					{
						MessageBox.Show(
							ResourceManage.GetString("The data received from the scale contained one or more invalid logos.\nThese were not saved in the database."),
							SlpApp.theApp.sSoftName,
							MessageBoxButtons.OK,
							MessageBoxIcon.Warning);
					}
				}
			}
			// The form closes on every path; callers read m_bOK and CommsRetSts to learn the
			// outcome.
			Close();

		}

		private void buttonCancel_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		/// <summary>
		/// Ticking "all" disables the number entry and its label, and unticking enables them; the
		/// two handlers below do the same for logos and titles.
		/// </summary>
		private void checkAllLabels_CheckedChanged(object sender, System.EventArgs e)
		{
			labelLabelNo.Enabled = !checkAllLabels.Checked;
			numTextLabelNo.Enabled = !checkAllLabels.Checked;
		}

		private void checkAllLogos_CheckedChanged(object sender, System.EventArgs e)
		{
			labelLogoNo.Enabled = !checkAllLogos.Checked;
			numTextLogoNo.Enabled = !checkAllLogos.Checked;
		}

		private void checkAllTitles_CheckedChanged(object sender, System.EventArgs e)
		{
			labelTitleNo.Enabled = !checkAllTitles.Checked;
			numTextTitleNo.Enabled = !checkAllTitles.Checked;
		}

	}
}
