/*
 * Shows a dialog for viewing or editing one cassette record held in an SlpDataBlock. The caller
 * fills m_dataCassette, m_ScaleConfig and m_bIsModifyData before showing it. On load, the cassette
 * fields are filtered against the scale configuration and sorted, the cassette number is shown,
 * and a two-column FieldEditPanelCustom is built over the filtered list. The panel reads values
 * through editPanelCassette_OnGetValue and pushes edits back through the two change handlers.
 * Those handlers write straight into m_dataCassette, so bIsOk only reports which button closed the
 * form.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Teltavik.Slp.Setup;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.SlpClientTools;



namespace Teltavik.Slp.SlpAdvanceTools
{
	/// <summary>
	/// Summary description for EditCassette.
	/// </summary>
	public class EditCassette : UI.WinControls.FormEx
	{
		private UI.WinControls.ButtonEx buttonCancel;
		private UI.WinControls.ButtonEx buttonOk;
		private UI.WinControls.LabelTitleEx label1;
		private UI.WinControls.LabelTitleEx labelCassetteNo;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components;
		#region Data member
		public int nCassetteNo;
		public bool bIsOk = false;
		/// <summary>
		/// Mirrors the value of field 96 whenever the edit panel reads or changes it.
		/// </summary>
		public int m_nLabelNo = 0;
		public SlpDataBlock m_dataCassette = null;
		public SlpScaleConfig m_ScaleConfig = null;
		/// <summary>
		/// When false, the form becomes read-only: after the panel is built, the non-label controls
		/// inside it are disabled.
		/// </summary>
		public bool m_bIsModifyData = true;
		/// <summary>
		/// Filtered field list built by InitialFieldList; GreateEditPanel hands this same list
		/// object to the edit panel.
		/// </summary>
		private SlpFieldList m_aSlpFieldList = new SlpFieldList();
		/// <summary>
		/// Created with the form but only placed, sized and wired up in GreateEditPanel during
		/// Load.
		/// </summary>
		private FieldEditPanelCustom editPanelCassette = new FieldEditPanelCustom();
		#endregion

		
		#region Construction
		public EditCassette()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}
		#endregion

		#region protected procedure
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion

		#region WinControl Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditCassette));
			this.buttonCancel = new UI.WinControls.ButtonEx();
			this.buttonOk = new UI.WinControls.ButtonEx();
			this.label1 = new UI.WinControls.LabelTitleEx();
			this.labelCassetteNo = new UI.WinControls.LabelTitleEx();
			this.SuspendLayout();
			// 
			// buttonCancel
			// 
			this.buttonCancel.BackImage = null;
			this.buttonCancel.ButtonType = ((UI.WinControls.ButtonEx.ButtonTypes)(UI.WinControls.ButtonEx.ButtonTypes.ExitButton | UI.WinControls.ButtonEx.ButtonTypes.InformationButton));
			this.buttonCancel.Image = ((System.Drawing.Image)(resources.GetObject("buttonCancel.Image")));
			this.buttonCancel.Location = new System.Drawing.Point(393, 296);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(62, 30);
			this.buttonCancel.TabIndex = 1;
			this.buttonCancel.Text = "Cancel";
			this.buttonCancel.UseVisualStyleBackColor = false;
			this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
			// 
			// buttonOk
			// 
			this.buttonOk.BackImage = null;
			this.buttonOk.ButtonType = ((UI.WinControls.ButtonEx.ButtonTypes)((((UI.WinControls.ButtonEx.ButtonTypes.ExitButton | UI.WinControls.ButtonEx.ButtonTypes.InformationButton) 
            | UI.WinControls.ButtonEx.ButtonTypes.ModifyButton) 
            | UI.WinControls.ButtonEx.ButtonTypes.OK)));
			this.buttonOk.Image = ((System.Drawing.Image)(resources.GetObject("buttonOk.Image")));
			this.buttonOk.Location = new System.Drawing.Point(325, 296);
			this.buttonOk.Name = "buttonOk";
			this.buttonOk.Size = new System.Drawing.Size(62, 30);
			this.buttonOk.TabIndex = 0;
			this.buttonOk.Text = "OK";
			this.buttonOk.UseVisualStyleBackColor = false;
			this.buttonOk.Click += new System.EventHandler(this.buttonOk_Click);
			// 
			// label1
			// 
			this.label1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.label1.Location = new System.Drawing.Point(7, 15);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(94, 18);
			this.label1.TabIndex = 33;
			this.label1.Text = "Cassete No.";
			// 
			// labelCassetteNo
			// 
			this.labelCassetteNo.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.labelCassetteNo.Location = new System.Drawing.Point(109, 15);
			this.labelCassetteNo.Name = "labelCassetteNo";
			this.labelCassetteNo.Size = new System.Drawing.Size(158, 18);
			this.labelCassetteNo.TabIndex = 33;
			this.labelCassetteNo.Text = "Cassete No. value";
			// 
			// EditCassette
			// 
			this.ClientSize = new System.Drawing.Size(774, 333);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOk);
			this.Controls.Add(this.labelCassetteNo);
			this.Font = new System.Drawing.Font("Tahoma", 9F);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "EditCassette";
			this.ShowInTaskbar = false;
			this.Text = "Cassette Settings";
			this.Load += new System.EventHandler(this.EditCassette_Load);
			this.ResumeLayout(false);

		}
		#endregion

		#region Button Event
		/// <summary>
		/// Handle the event when the EditCassette form is shown
		/// </summary>
		private void EditCassette_Load(object sender, System.EventArgs e)
		{
			try
			{
				this.StartPosition = FormStartPosition.CenterParent;
				this.MaximizeBox = false;
				this.MinimizeBox = false;
				InitialFieldList();
				//Sort Field list
				SlpFieldComparer varFieldSort =  new SlpFieldComparer();
				varFieldSort.m_bConsiderDispSetting = true;
				if (this.m_aSlpFieldList != null)
					this.m_aSlpFieldList.m_aFields.Sort(varFieldSort);

				//Display Cassete NO
				this.labelCassetteNo.Text =this.m_dataCassette.GetObjectValue(110).ToString();

				//Create EditPanel
				GreateEditPanel(2);
				// Must run after GreateEditPanel, because RefreshEditPanel walks the controls the
				// panel has just created.
				if (!m_bIsModifyData)
				{	
					this.RefreshEditPanel(this.editPanelCassette);
				}
				// Centres the two 62-pixel buttons: for a form 800 wide, OK starts at 315 and
				// Cancel at 410, leaving 33 pixels between them.
				buttonOk.Left = this.Width / 2 - 85;
				buttonCancel.Left = this.Width / 2 + 10;

			}
			catch
			{
			}
		}

		private void buttonOk_Click(object sender, System.EventArgs e)
		{
			// Edits were already written into m_dataCassette by the panel handlers; this flag only
			// tells the caller the user confirmed.
			bIsOk = true;
			this.Close();
		}

		private void buttonCancel_Click(object sender, System.EventArgs e)
		{
			bIsOk = false;
			this.Close();
		}
		#endregion	

		#region private procedure
		/// <summary>
		/// Initialize the field list
		/// </summary>
		private void InitialFieldList()
		{
			bool canUpdate = false;
			// Cleared first so that building the list again does not add fields twice.
			this.m_aSlpFieldList.m_aFields.Clear();
			foreach (SlpField field in this.m_ScaleConfig.m_ScaleConfigSetup.m_aCassetteFields.m_aFields)
			{
				canUpdate = false;
				// A cassette field qualifies only if its id also appears among the cassette comms
				// fields.
				foreach (ScaleConfigCommsField commField in this.m_ScaleConfig.m_ScaleConfigSetup.m_aCassetteCommsFields)
				{
					if (commField.m_nFieldId == field.m_nId)
					{						
						canUpdate = true;
						break;
					}
				}
				// Displayed, enabled and comms-listed fields are kept, with machine-type rules for
				// three ids: with machine type 1, field 109 is kept and fields 99 and 50 are
				// dropped; with any other machine type it is the reverse.
				if (field.m_bIsDisplay && field.m_bIsEnabled && canUpdate)
				{
					if (field.m_nId == 109)
					{
						if (this.m_ScaleConfig.GetMachineType() == 1)
							this.m_aSlpFieldList.m_aFields.Add(field);
					}
					else if (field.m_nId == 99)
					{
						if (this.m_ScaleConfig.GetMachineType() != 1)
							this.m_aSlpFieldList.m_aFields.Add(field);
					}
					else if (field.m_nId == 50)
					{
						if (this.m_ScaleConfig.GetMachineType() != 1)
							this.m_aSlpFieldList.m_aFields.Add(field);
					}
					else
						this.m_aSlpFieldList.m_aFields.Add(field);
				}
			}
		}

		/// <summary>
		/// Create field edit pane
		/// </summary>
		/// <param name="m_nNumColumn">Num of edit box should be shown</param>
		private void GreateEditPanel(int m_nNumColumn)
		{
			//Location
			this.editPanelCassette.Location = new Point(2, 35);

			//Size
			this.editPanelCassette.Size = new Size(this.Width - 10, (this.Height - this.editPanelCassette.Location.Y));

			//FieldList
			this.editPanelCassette.m_FieldList = this.m_aSlpFieldList;
			// m_FieldList is assigned before this, and NumColumns after it, all before InitFields
			// builds the controls.
			this.Controls.Add(this.editPanelCassette);
			this.editPanelCassette.IsUserDefCtrlBackColor = true;
			this.editPanelCassette.ControlBackColor = KnownColor.Control;
			this.editPanelCassette.NumColumns = m_nNumColumn;

			//Register Event
			this.editPanelCassette.OnGetValue += new FieldEditPanelCustom.OnGetValueDelegate(editPanelCassette_OnGetValue);
			this.editPanelCassette.OnNumericValueChanged += new FieldEditPanelCustom.OnNumericValueChangedDelegate(editPanelCassette_OnNumericValueChanged);
			this.editPanelCassette.OnTextValueChanged += new FieldEditPanelCustom.OnTextValueChangedDelegate(editPanelCassette_OnTextValueChanged);
			// Called after the three handlers are attached, so any values the panel requests while
			// building reach editPanelCassette_OnGetValue.
			this.editPanelCassette.InitFields();			
		}

		/// <summary>
		/// Event handle when get field value.
		/// </summary>
		/// <param name="field">The field which will request do value.</param>
		/// <returns>field value</returns>
		private object editPanelCassette_OnGetValue(SlpField field)
		{
			int nValue;
			int nControlType = field.GetFlag((int)SlpField.MEMBER.CONTROL_TYPE);
			try
			{
				// Only masked numeric fields get a value, cast from the data block's object to
				// int; other control types get null, and any failure shows a message and also gets
				// null.
				if (nControlType == (int)SlpField.CONTROL_TYPE.MASKEDIT_NUMERIC)
				{
					nValue = (int)m_dataCassette.GetObjectValue(field.m_nId);
					if (field.m_nId == 96 )
						this.m_nLabelNo = nValue;
					return nValue;					
				}
			}
			catch(Exception ex)
			{
				MessageBox.Show(Enum.GetName(typeof(CONFIG_FIELDS), field.m_nId) + "GetValue" +  ex.Message.ToString());
			}
			return null;
		}

		/// <summary>
		/// Handle the event when the value of edit field changed
		/// </summary>
		/// <param name="field">The field which changed. </param>
		/// <param name="sValue">The new field value.</param>
		private void editPanelCassette_OnTextValueChanged(SlpField field, ref string sValue)
		{
			try
			{
				// Only text field 7 is stored; text changes to any other field are not written to
				// the data block.
				if (field.m_nId == 7)
				{
					m_dataCassette.SetValue(field.m_nId, sValue);
				}				
			}
			catch(Exception ex)
			{
				MessageBox.Show(Enum.GetName(typeof(CONFIG_FIELDS), field.m_nId) + "ChangedText" +  ex.Message.ToString());
			}
		}

		/// <summary>
		/// Handle the event the the value of numeric field changed
		/// </summary>
		/// <param name="field">The field which changed.</param>
		/// <param name="nValue">The new field value</param>
		private bool editPanelCassette_OnNumericValueChanged(SlpField field, ref int nValue)
		{
			int	nControlType = field.GetFlag((int)SlpField.MEMBER.CONTROL_TYPE);
			try
			{
				// Numeric edits go into the data block at once; the handler returns true even when
				// the write throws and a message is shown.
				if (nControlType == (int)SlpField.CONTROL_TYPE.MASKEDIT_NUMERIC)
				{
					if (field.m_nId == 96 )
						this.m_nLabelNo = nValue;
					m_dataCassette.SetValue(field.m_nId, nValue);
				}				
			}
			catch(Exception ex)
			{
				MessageBox.Show(Enum.GetName(typeof(CONFIG_FIELDS), field.m_nId) + "ChangedValue" +  ex.Message.ToString());
			}
			return true;
		}

		/// <summary>
		/// Disable all controls
		/// </summary>
		/// <param name="editPanel">Field editing panel.</param>
		private void RefreshEditPanel(FieldEditPanelCustom editPanel)
		{
			if (editPanel == null)
				return;
			// Walks three levels below the panel (its children, their children and theirs) and
			// changes only controls at the third level.
			foreach (Control ctlFather in editPanel.Controls)
			{				
				foreach (Control ctl in ctlFather.Controls)
				{
					foreach (Control childCtl in ctl.Controls)
					{									
						String[] sControlName; 
						// The last dot-separated part of the full type name is compared, so a
						// control whose type is named Label keeps its state while other controls
						// are disabled.
						sControlName = childCtl.GetType().ToString().Split('.');
						if (sControlName[sControlName.Length -1]!="Label" && sControlName[sControlName.Length -1]!="Label")
							childCtl.Enabled = false;
					}
				}
			}
		}
		#endregion		 

	}
}
