/*
 * Provides a dialog for assigning configuration data sets to scales and sending the matching
 * setting tables to each scale. On load it collects the scales assigned to the database, lists the
 * undeleted config data set rows in the selection list, and builds one row per scale on the second
 * tab: a label plus either a combo box or a button. Picking a combo entry sends the four setting
 * tables filtered by the chosen data set to that scale, then stores the new data set number in the
 * scale settings setup object. The lists m_aScales and m_aScaleConfigCtrls are matched by index,
 * so a control's position identifies its scale.
 */
using System;
using System.Data;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Teltavik.Slp.Setup;
using Teltavik.Slp.Utils;
using Teltavik.Slp.SlpClientTools;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.UI.WinControls;
using Teltavik.Slp.Resource;
using Teltavik.Slp.AppLogic;

namespace Teltavik.Slp.SlpAdvanceTools
{
	/// <summary>
	/// Summary description for AssignScaleData.
	/// </summary>
	public class AssignScaleData : FormEx
	{
		/// <summary>
		/// Scales shown in the dialog, refilled by RefreshScaleSetup; its order matches
		/// m_aScaleConfigCtrls.
		/// </summary>
		public ArrayList m_aScales = new ArrayList();
		/// <summary>
		/// The caller must assign this, m_table and m_dataTable before the form loads, because the
		/// Load handler uses all three.
		/// </summary>
		public SlpClient m_SlpClient;
		public SlpConfigDataSet m_ConfigDataSet;
		public SlpDbTable m_table;
		public DataTable m_dataTable;
		public SlpDbTable m_tableLabelFormat;
		/// <summary>
		/// Undeleted rows of m_dataTable, sorted; both the selection list and every combo box read
		/// rows from this list.
		/// </summary>
		private ArrayList m_aConfigSetRows = new ArrayList();
		/// <summary>
		/// One combo box or button per scale, added in the same order as m_aScales, so index i
		/// belongs to scale i.
		/// </summary>
		private ArrayList m_aScaleConfigCtrls = new ArrayList();
		/// <summary>
		/// Data set number chosen in a combo box; GetTableRecCount filters records by it when it is
		/// above zero.
		/// </summary>
		private int m_nSendConfigDataSetId = 0;

		#region Form desginer generated fields

		private TabEx tabControl1;
		private TabPage tabPageScales;
		private Panel panelScaleList;
		private Teltavik.Slp.UI.WinControls.LabelTitleEx labelScale;
		private TabPage tabPageConfigDataSet;
		private Teltavik.Slp.UI.WinControls.LabelTitleEx labelConfigDataSet;
		private Teltavik.Slp.SlpClientTools.SelectionListControl selectionListScaleData;

		// Required designer variable.
		private System.ComponentModel.Container components = null;

		#endregion Form desginer generated fields

		#region Public interface

		public AssignScaleData()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			//
			// covert UI words
			//
			ResourceManage.ChangeControlText(Controls);
	
			// Three columns filled by GetItemData: name with country version, model, and
			// assignment status.
			selectionListScaleData.m_aColumns.Add(new SelectionListCtrlColumn(50, ResourceManage.GetString("TitleName")));
			selectionListScaleData.m_aColumns.Add(new SelectionListCtrlColumn(24, ResourceManage.GetString("TitleType")));
			selectionListScaleData.m_aColumns.Add(new SelectionListCtrlColumn(24, ResourceManage.GetString("TitleStatus")));
			selectionListScaleData.m_nSelectMode = SelectionListMode.Copy | SelectionListMode.Delete |SelectionListMode.Edit;
			// The list calls GetItemData with rising indexes to fill its rows.
			selectionListScaleData.GetItemData = new SelectionListControl.GetItemDataDelegate(this.GetItemData);
		}

		#endregion Public interface

		#region protected void Dispose(bool disposing)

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
		#endregion Dispose

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AssignScaleData));
			this.tabControl1 = new Teltavik.Slp.UI.WinControls.TabEx();
			this.tabPageConfigDataSet = new System.Windows.Forms.TabPage();
			this.selectionListScaleData = new Teltavik.Slp.SlpClientTools.SelectionListControl();
			this.tabPageScales = new System.Windows.Forms.TabPage();
			this.panelScaleList = new System.Windows.Forms.Panel();
			this.labelScale = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.labelConfigDataSet = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.tabControl1.SuspendLayout();
			this.tabPageConfigDataSet.SuspendLayout();
			this.tabPageScales.SuspendLayout();
			this.panelScaleList.SuspendLayout();
			this.SuspendLayout();
			// 
			// tabControl1
			// 
			this.tabControl1.Controls.Add(this.tabPageConfigDataSet);
			this.tabControl1.Controls.Add(this.tabPageScales);
			this.tabControl1.Font = new System.Drawing.Font("Tahoma", 9F);
			this.tabControl1.ItemSize = new System.Drawing.Size(0, 17);
			this.tabControl1.Location = new System.Drawing.Point(0, 0);
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.Size = new System.Drawing.Size(467, 403);
			this.tabControl1.TabIndex = 0;
			// 
			// tabPageConfigDataSet
			// 
			this.tabPageConfigDataSet.BackColor = System.Drawing.Color.WhiteSmoke;
			this.tabPageConfigDataSet.Controls.Add(this.selectionListScaleData);
			this.tabPageConfigDataSet.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
			this.tabPageConfigDataSet.Location = new System.Drawing.Point(4, 21);
			this.tabPageConfigDataSet.Name = "tabPageConfigDataSet";
			this.tabPageConfigDataSet.Size = new System.Drawing.Size(459, 378);
			this.tabPageConfigDataSet.TabIndex = 0;
			this.tabPageConfigDataSet.Text = "ConfigDataSet";
			// 
			// selectionListScaleData
			// 
			this.selectionListScaleData.BackColor = System.Drawing.Color.WhiteSmoke;
			this.selectionListScaleData.DataTableId = Teltavik.Slp.Setup.SlpDataTableId.ScaleConfig;
			this.selectionListScaleData.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
			this.selectionListScaleData.Location = new System.Drawing.Point(6, 6);
			this.selectionListScaleData.Name = "selectionListScaleData";
			this.selectionListScaleData.Size = new System.Drawing.Size(450, 372);
			this.selectionListScaleData.TabIndex = 0;
			// 
			// tabPageScales
			// 
			this.tabPageScales.BackColor = System.Drawing.Color.WhiteSmoke;
			this.tabPageScales.Controls.Add(this.panelScaleList);
			this.tabPageScales.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
			this.tabPageScales.Location = new System.Drawing.Point(4, 21);
			this.tabPageScales.Name = "tabPageScales";
			this.tabPageScales.Size = new System.Drawing.Size(192, 75);
			this.tabPageScales.TabIndex = 1;
			this.tabPageScales.Text = "Assign to Scales";
			// 
			// panelScaleList
			// 
			this.panelScaleList.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right;
			this.panelScaleList.AutoScroll = true;
			this.panelScaleList.BackColor = System.Drawing.Color.WhiteSmoke;
			this.panelScaleList.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.panelScaleList.Controls.Add(this.labelScale);
			this.panelScaleList.Controls.Add(this.labelConfigDataSet);
			this.panelScaleList.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
			this.panelScaleList.Location = new System.Drawing.Point(13, 15);
			this.panelScaleList.Name = "panelScaleList";
			this.panelScaleList.Size = new System.Drawing.Size(165, 47);
			this.panelScaleList.TabIndex = 0;
			// 
			// labelScale
			// 
			this.labelScale.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.labelScale.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.labelScale.Location = new System.Drawing.Point(12, 6);
			this.labelScale.Name = "labelScale";
			this.labelScale.Size = new System.Drawing.Size(186, 22);
			this.labelScale.TabIndex = 0;
			this.labelScale.Text = "Scale";
			// 
			// labelConfigDataSet
			// 
			this.labelConfigDataSet.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.labelConfigDataSet.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.labelConfigDataSet.Location = new System.Drawing.Point(212, 7);
			this.labelConfigDataSet.Name = "labelConfigDataSet";
			this.labelConfigDataSet.Size = new System.Drawing.Size(186, 22);
			this.labelConfigDataSet.TabIndex = 0;
			this.labelConfigDataSet.Text = "ConfigDataSet";
			// 
			// AssignScaleData
			// 
			this.ClientSize = new System.Drawing.Size(473, 406);
			this.Controls.Add(this.tabControl1);
			this.Font = new System.Drawing.Font("Tahoma", 9F);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AssignScaleData";
			this.ShowInTaskbar = false;
			this.Text = "Scale Data";
			this.Load += new System.EventHandler(this.AssignScaleData_Load);
			this.tabControl1.ResumeLayout(false);
			this.tabPageConfigDataSet.ResumeLayout(false);
			this.tabPageScales.ResumeLayout(false);
			this.panelScaleList.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion


		/// <summary>
		/// Returns true when any listed scale has the given model, false for an empty list.
		/// </summary>
		private bool SysTypeExist(SlpScaleModel nModel)
		{
			foreach (SlpScaleDef scaleDef in m_aScales)
			{
				if (scaleDef.m_nModel == nModel)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Rebuilds the sorted row list from the data table.
		/// </summary>
		private void InitConfigDataRows()
		{
			m_aConfigSetRows.Clear();

			foreach (DataRow row in m_dataTable.Rows)
			{
				// Deleted rows are skipped because reading their current values throws in ADO.NET.
				if (row.RowState != DataRowState.Deleted)
				{
					m_aConfigSetRows.Add(row);
				}
			}
			
			// The order comes from DbRowComparer, so list indexes and combo entries follow one
			// shared sort.
			m_aConfigSetRows.Sort(new DbRowComparer(m_table));
		}

		/// <summary>
		/// Refills one scale's combo with a leading "none" entry followed by the data sets matching
		/// the scale's model and the current country version, and preselects the scale's current
		/// data set.
		/// </summary>
		private void RefreshComboBox(ComboBoxEx comboBox, SlpScaleDef scale)
		{
			// The handler is detached so that clearing the items and setting SelectedIndex here do
			// not send data to the scale.
			comboBox.SelectedIndexChanged -= new EventHandler(this.comboScaleConfigDataSet_SelectedIndexChanged);

			comboBox.Items.Clear();
			comboBox.Items.Add(ResourceManage.GetString("TitleNoConfigDataAssigned"));
			comboBox.SelectedIndex = 0;

			int i = 0;
			// n is the combo index of the next added entry; entry n maps to aCfgIdMaps[n - 1]
			// because entry 0 is the "none" item.
			int n = 1;
			ArrayList aCfgIdMaps = new ArrayList();
			for (i = 0; i < m_aConfigSetRows.Count; i++)
			{
				DataRow row = m_aConfigSetRows[i] as DataRow;
				if ((int)scale.m_nModel == m_table.GetNumericValue(row, (int)Teltavik.Slp.SlpApp.ConfigDataSetTable.DataFields.Model) && m_table.GetNumericValue(row, (int)Teltavik.Slp.SlpApp.ConfigDataSetTable.DataFields.CountryVersion) == (int)SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion)
				{					
					SlpFieldValue field = new SlpFieldValue();
					field.m_nValue = m_table.GetNumericValue(row, (int)Teltavik.Slp.SlpApp.ConfigDataSetTable.DataFields.DataSet_No);
					field.m_sName = m_table.GetStringValue(row, (int)Teltavik.Slp.SlpApp.ConfigDataSetTable.DataFields.Name) + "-" + 
						Enum.GetName(typeof(SlpCountryVersion), m_table.GetNumericValue(row, (int)Teltavik.Slp.SlpApp.ConfigDataSetTable.DataFields.CountryVersion));
					comboBox.Items.Add(field.m_sName);
					// If several matching rows share the scale's data set number, the last one
					// stays selected; with no match, entry 0 stays selected.
					if (scale.m_nConfigDataSetId == m_table.GetNumericValue(row, (int)Teltavik.Slp.SlpApp.ConfigDataSetTable.DataFields.DataSet_No))
					{
						comboBox.SelectedIndex = n;
					}

					aCfgIdMaps.Add(field);
					n++;
				}
			}

			// The selection handler reads data set numbers from this list through the Tag.
			comboBox.Tag = aCfgIdMaps;

			comboBox.SelectedIndexChanged += new EventHandler(this.comboScaleConfigDataSet_SelectedIndexChanged);		
		}

		/// <summary>
		/// Builds a row of controls for each scale under the header labels, in m_aScales order.
		/// </summary>
		private void InitScalePage()
		{
			LabelTitleEx label;
			ComboBoxEx comboBox;
			ButtonEx button;
			// Rows are spaced by the header height plus 5: a header 22 high at Y 6 puts the first
			// row at 33 and the second at 60.
			int nOffsetY = labelScale.Size.Height + 5;
			int nLocY = labelScale.Location.Y + nOffsetY;

			for (int i = 0; i < m_aScales.Count; i++)
			{
				SlpScaleDef scaleDef = (SlpScaleDef)m_aScales[i];

				label = new LabelTitleEx();
				label.Location = new Point(labelScale.Location.X, nLocY);	
				label.Size = labelScale.Size;	
				label.Text = scaleDef.m_sName;
				panelScaleList.Controls.Add(label);
				// FZ_1 scales get a button instead of a combo box; the button still takes an index
				// in m_aScaleConfigCtrls so positions stay aligned.
				if (scaleDef.m_nModel == SlpScaleModel.FZ_1)
				{
					button = new ButtonEx();
					button.Location = new Point(labelConfigDataSet.Location.X, nLocY);
					button.Size = labelConfigDataSet.Size;
					button.Click += new System.EventHandler(this.buttonScaleKbd_Clicked);
					button.Text = ResourceManage.GetString( "TitleAssignConfigData");
					panelScaleList.Controls.Add(button);	
					m_aScaleConfigCtrls.Add(button);
				}
				else
				{
					comboBox = new ComboBoxEx();
					comboBox.Location = new Point(labelConfigDataSet.Location.X, nLocY);
					comboBox.Size = labelConfigDataSet.Size;
					comboBox.DropDownStyle = ComboBoxStyle.DropDownList;
					comboBox.SelectedIndexChanged += new EventHandler(this.comboScaleConfigDataSet_SelectedIndexChanged);

					// The combo box is usable only when the client supports updating at least one
					// of the four setting tables it sends.
					comboBox.Enabled = m_SlpClient.IsDataUpdateSupported(SlpDataTableId.DB_WEIGHTSETTING) || m_SlpClient.IsDataUpdateSupported(SlpDataTableId.DB_METEISETTING) ||
						m_SlpClient.IsDataUpdateSupported(SlpDataTableId.DB_PRINTERCONTROLSETTING) || m_SlpClient.IsDataUpdateSupported(SlpDataTableId.DB_MISCSCALECFGDATA);

					RefreshComboBox(comboBox, scaleDef);

					panelScaleList.Controls.Add(comboBox);
					m_aScaleConfigCtrls.Add(comboBox);
				}
				nLocY += nOffsetY;
			}
		}

		/// <summary>
		/// Refills every combo box from the current row list; buttons are skipped.
		/// </summary>
		private void RefreshScalePage()
		{
			for (int i = 0; i < m_aScales.Count; i++)
			{
				if (i < m_aScaleConfigCtrls.Count && m_aScaleConfigCtrls[i] is ComboBoxEx)
				{
					ComboBoxEx comboBox =  (ComboBoxEx)m_aScaleConfigCtrls[i];
					SlpScaleDef scaleDef = (SlpScaleDef)m_aScales[i];

					RefreshComboBox(comboBox, scaleDef);
				}
			}
		
		}

		/// <summary>
		/// Replaces m_aScales with the scales from the scale settings that the client reports as
		/// assigned to the database.
		/// </summary>
		private void RefreshScaleSetup()
		{
			object oObject = null;
			SlpErrCode nErrCode;

			nErrCode = m_SlpClient.GetSetupObject(SlpSetupType.ScaleSettings, false, out oObject);
			
			m_aScales.Clear();
			foreach (SlpScaleDef scaleDef in ((SlpScaleSettings)oObject).m_aScaleDefs)
			{
				if(m_SlpClient.IsScaleAssignedToDb(scaleDef.m_nId))
				{
					m_aScales.Add(scaleDef);
				}
			}
		}

		/// <summary>
		/// Reloads the scale list and repaints the selection list, then returns true.
		/// </summary>
		private bool AssignDataToScale(SlpScaleDef scaleDef, int nConfigDataSetId, int nMachineId)
		{
			RefreshScaleSetup();
			selectionListScaleData.RefreshItems();
			return true;
		}

		#region method GetItemData
		/// <summary>
		/// Fills the display strings for row nIdx of the selection list and returns false once nIdx
		/// passes the last row.
		/// </summary>
		public bool GetItemData(int nIdx, ref string[] aStrings, ref object listViewItemTag)
		{
			// The row list is rebuilt on every call, so the list always shows the current table
			// contents.
			InitConfigDataRows();
			
			//
			// pre-condition check:
			//
			if (nIdx >= m_aConfigSetRows.Count)
			{
				return false;
			}

			//
			// display name
			//
			DataRow row = (DataRow)(m_aConfigSetRows[nIdx]);
			aStrings[0] = m_table.GetStringValue(row, (int)Teltavik.Slp.SlpApp.ConfigDataSetTable.DataFields.Name) + "-" + 
				Enum.GetName(typeof(SlpCountryVersion), m_table.GetNumericValue(row, (int)Teltavik.Slp.SlpApp.ConfigDataSetTable.DataFields.CountryVersion));

			//
			// display model
			//
			int nModel = m_table.GetNumericValue(row, (int)Teltavik.Slp.SlpApp.ConfigDataSetTable.DataFields.Model);
			// Model values 0 through 16 are shown by their SlpScaleModel name; any other value
			// shows blank.
			if (nModel >= 0 && nModel < 17)
			{
				aStrings[1] = Enum.GetName(typeof(SlpScaleModel), nModel);
			}
			else
			{
				aStrings[1] = "";
			}

			int nDataSetId = m_table.GetNumericValue(row, (int)Teltavik.Slp.SlpApp.ConfigDataSetTable.DataFields.DataSet_No);
			// The status defaults to "no config data assigned" and becomes "InUse" plus the name
			// of the first scale whose data set number equals this row's.
			aStrings[2] = ResourceManage.GetString("TitleNoConfigDataAssigned");
			foreach(SlpScaleDef def in m_aScales)
			{
				if (def.m_nModel == Teltavik.Slp.Setup.SlpScaleModel.FZ_1)
				{
					if (def.m_nConfigDataSetId == nDataSetId)
					{
						aStrings[2] = ResourceManage.GetString("InUse") + def.m_sName;
						break;
					}
				}
				else
				{
					if (def.m_nConfigDataSetId == nDataSetId)
					{
						aStrings[2] = ResourceManage.GetString("InUse") + def.m_sName;
						break;
					}
				}
				
			}

			//
			// no other setting 
			//
			return true;
		}
		#endregion method GetItemData

		/// <summary>
		/// Runs in a fixed order: scales first and rows second, because InitScalePage builds a
		/// control per scale and RefreshComboBox reads the row list.
		/// </summary>
		private void AssignScaleData_Load(object sender, EventArgs e)
		{
			RefreshScaleSetup();
			InitConfigDataRows();
			InitScalePage();
			selectionListScaleData.RefreshItems();
			selectionListScaleData.DataTableId = (SlpDataTableId)m_table.m_nTableIdx;
			selectionListScaleData.m_SlpClient = m_SlpClient;
			selectionListScaleData.RefeshBtEnable();
		}

		/// <summary>
		/// Sends the chosen data set to the scale that owns the changed combo box, then saves the
		/// new assignment in the scale settings.
		/// </summary>
		private void comboScaleConfigDataSet_SelectedIndexChanged(object sender, EventArgs e)
		{
			int i;
			ComboBoxEx comboBox = null;
			SlpScaleDef scaleDef = null;
			// The sender's position in the control list gives the scale index; a control past the
			// end of m_aScales is ignored.
			for (i = 0; i < m_aScaleConfigCtrls.Count; i++)
			{
				if ((m_aScaleConfigCtrls[i] == sender) && (i < m_aScales.Count))
				{
					comboBox = (ComboBoxEx)m_aScaleConfigCtrls[i];
					scaleDef = (SlpScaleDef)m_aScales[i];
					break;
				}
			}

			if (comboBox == null || scaleDef == null)
			{
				return;
			}

			int nComboIndex = comboBox.SelectedIndex;
			int nDataSetId = -1;
			// Entry 0 maps to 0, which makes GetTableRecCount fall back to the first data set
			// matching the model; entry 2, for example, maps to the number stored in Tag[1].
			if (nComboIndex == 0)
			{
				nDataSetId = 0;
			}
			else
			{
				nDataSetId = ((SlpFieldValue)((ArrayList)comboBox.Tag)[nComboIndex-1]).m_nValue;
			}
			
			if (nDataSetId >= 0)
			{
				ArrayList arrayList = new ArrayList();
				arrayList.Add(SlpDataTableId.DB_WEIGHTSETTING);
				arrayList.Add(SlpDataTableId.DB_PRINTERCONTROLSETTING);
				arrayList.Add(SlpDataTableId.DB_MISCSCALECFGDATA);
				arrayList.Add(SlpDataTableId.DB_METEISETTING);

				// The number is stored before sending because GetTableRecCount reads this field
				// rather than taking a parameter.
				m_nSendConfigDataSetId = nDataSetId;
				// The scale definition and setup object are updated only after the send request is
				// accepted.
				if (SendDataToScale(arrayList, scaleDef))
				{
					scaleDef.m_nConfigDataSetId = nDataSetId;

					//
					// get setup object
					//
					int nSetupObjectIndex = 0;
					object oObject = null;

					// Unlike RefreshScaleSetup, this passes true, and the LockSetupObject call
					// with false after PutSetupObject ends that hold.
					m_SlpClient.GetSetupObject(SlpSetupType.ScaleSettings, true, out oObject);

					//
					// search the right setup item index
					//
					foreach(SlpScaleDef itemDef in ((SlpScaleSettings)oObject).m_aScaleDefs)
					{
						// Counts the entries before the matching scale id to find the slot that
						// receives the updated definition.
						if (itemDef.m_nId == scaleDef.m_nId)
						{
							break;
						}
						nSetupObjectIndex++;
					}

					//
					// update the right setup item
					//
					((SlpScaleSettings)oObject).m_aScaleDefs[nSetupObjectIndex] = scaleDef;
					
					//
					// put the updated data
					//
					m_SlpClient.PutSetupObject(SlpSetupType.ScaleSettings, oObject);

					//
					// unlock the sysrtem
					//
					m_SlpClient.LockSetupObject(SlpSetupType.ScaleSettings, false);
				}
			}
		
		}

		/// <summary>
		/// Builds one send command per table for a single scale, covering the record range of the
		/// chosen data set, and shows a progress dialog while the request runs.
		/// </summary>
		private bool SendDataToScale(ArrayList aTables, SlpScaleDef scale)
		{
			int nRequestId;
			ArrayList aMachineIds = new ArrayList();
			ArrayList aMachineModels = new ArrayList();
			ArrayList aCmds = new ArrayList();
			aMachineIds.Add(scale.m_nId);
			aMachineModels.Add(scale.m_nModel);
			ArrayList aMachIds = new ArrayList();
			ArrayList aSandbyMachIds = new ArrayList();
			int i = 0;
			foreach (SlpScaleModel m in aMachineModels)
			{
				if (m == SlpScaleModel.FZ_2)
				{
					aSandbyMachIds.Add(int.Parse(aMachineIds[i].ToString()));
				}
				else
				{
					aMachIds.Add(int.Parse(aMachineIds[i].ToString()));
				}
				i++;
			}
			

			// With one model in the list, this yields one command per table: four commands for the
			// combo handler's list.
			foreach (SlpDataTableId tableId in aTables)
			{
				foreach (SlpScaleModel m in aMachineModels)
				{
					int nStartRecNo = 0, nEndRecNo = 0;
					
					GetTableRecCount(tableId, m, ref nStartRecNo, ref nEndRecNo);

					aCmds.Add(new SlpScaleCmd(SlpScaleOp.slpScaleOpSend, (int)tableId, nStartRecNo, nEndRecNo));
				}
			}
			// Returns true when RequestScaleOp returns OK, after the modal progress dialog closes;
			// otherwise it shows the error and returns false.
			SlpErrCode nErrCode = m_SlpClient.RequestScaleOp(aMachineIds, aCmds, out nRequestId);
			if (nErrCode == SlpErrCode.OK)
			{
				using (ScaleCommsProgress progress = new ScaleCommsProgress())
				{
					progress.m_nRequestId = nRequestId;
					progress.m_SlpClient = this.m_SlpClient;
					progress.ShowDialog();
				}
			
				return true;
			}
			else
			{
				ClientUtils.ShowErrorMessage(nErrCode);
				return false;
			}
		
		}

		/// <summary>
		/// Sets the first and last record numbers of the active data set in a table and returns how
		/// many records belong to it; an absent table returns 0 and leaves both outputs as the
		/// caller set them.
		/// </summary>
		private int GetTableRecCount(SlpDataTableId nTableId,SlpScaleModel model, ref int nStartRecNo, ref int nEndRecNo)
		{
			
			SlpDbTable table = m_SlpClient.GetTable(nTableId);
			if (table == null) 
			{
				return 0;
			}
			int nDataSetNo = 0;
			ArrayList aRecords;
            int nStart = 0;
            int nEnd = 0;
			m_SlpClient.GetAllRecords(nTableId, null, out aRecords);
            // A selected data set above zero wins; otherwise the first config data set for this
            // model and country version is used, or -1 if none is found.
            nDataSetNo = m_nSendConfigDataSetId > 0 ? m_nSendConfigDataSetId : GetDataSetId(model);
            aRecords = GetTableRecCount(aRecords, nDataSetNo, nTableId);
            if (aRecords.Count > 0)
            {
                //
                // Sort the record list by its ID, 1st key
                //
                IComparer comparer = new ArrayComparerByNumeric(0);
                // Records are sorted by their first column, the record number, so the first and
                // last entries give the range.
                aRecords.Sort(comparer);

                //
                // determine the record ID start and end number
                //
                ArrayList oLastRecord = aRecords[aRecords.Count - 1] as ArrayList;

                nStart = Convert.ToInt32((aRecords[0] as ArrayList)[0]);
                nEnd = Convert.ToInt32(oLastRecord[0]);
            }
            nStartRecNo = nStart;
            // The end is capped at the table's MaxRecNo; with no matching records both outputs are
            // 0.
            nEndRecNo = ((int)Math.Min(table.MaxRecNo, nEnd));

            return aRecords.Count;
        }

        /// <summary>
        /// Returns the number of the first config data set record matching the model and the
        /// current country version, or -1 when none matches or the fetch fails.
        /// </summary>
        private int GetDataSetId(SlpScaleModel slpModel)
		{
			int nDataSetId = -1;
			ArrayList aRecords;
			if (m_SlpClient.GetAllRecords(SlpDataTableId.ConfigDataSet, null, out aRecords) == SlpErrCode.OK)
			{
				foreach(ArrayList aRecord in aRecords)
				{
					if( Convert.ToInt32(aRecord[(int)Teltavik.Slp.SlpApp.ConfigDataSetTable.DataFields.CountryVersion]) == (int)SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion &&
						slpModel == (SlpScaleModel)aRecord[(int)Teltavik.Slp.SlpApp.ConfigDataSetTable.DataFields.Model])
					{
						return Convert.ToInt32(aRecord[(int)Teltavik.Slp.SlpApp.ConfigDataSetTable.DataFields.DataSet_No]);
					}
				}
			}

			return nDataSetId;
		}
		/// <summary>
		/// Keeps the records whose data set column equals nDataSetNo, reading column 2 for the
		/// weight, printer control and METEI tables, column 1 for the misc table, and column 0 for
		/// any other table.
		/// </summary>
		private ArrayList GetTableRecCount(ArrayList aRecords, int nDataSetNo, SlpDataTableId slpTableId)
		{
			int nIndex = 0;
			ArrayList aRecodsInSet = new ArrayList();
			switch(slpTableId)
			{
				case SlpDataTableId.DB_METEISETTING:
					nIndex = 2;
					break;
				case SlpDataTableId.DB_WEIGHTSETTING:
					nIndex = 2;
					break;
				case SlpDataTableId.DB_PRINTERCONTROLSETTING:
					nIndex = 2;
					break;
				case SlpDataTableId.DB_MISCSCALECFGDATA:
					nIndex = 1;
					break;
			}

			foreach(ArrayList aRecord in aRecords)
			{
				if (Convert.ToInt32(aRecord[nIndex]) == nDataSetNo)
				{
					aRecodsInSet.Add(aRecord);
				}
			}
			
			return aRecodsInSet;
		}

		/// <summary>
		/// Finds the scale behind the clicked button by its position in the control list, the same
		/// lookup the combo handler uses.
		/// </summary>
		private void buttonScaleKbd_Clicked(object sender, EventArgs e)
		{
			int i;
			SlpScaleDef scaleDef = null;
			for (i = 0; i < m_aScaleConfigCtrls.Count; i++)
			{
				if ((m_aScaleConfigCtrls[i] == sender) && (i < m_aScales.Count))
				{
					scaleDef = (SlpScaleDef)m_aScales[i];
					break;
				}
			}

		}

	}
}
