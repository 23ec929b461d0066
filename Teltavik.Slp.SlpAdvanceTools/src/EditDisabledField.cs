/*
 * Lists the label units in the label editor's format that are disabled or have print id 0, and
 * lets the user edit or delete them. The caller sets m_EditLabelForm and m_SlpClient before
 * showing the form; every unit, shape and lookup comes from m_EditLabelForm.panelDesign. Each row
 * keeps the unit's index in m_aUnits in a hidden first column, and nSelectedId carries that index
 * between the list click, Edit, Delete and doEdit. Rows for reserved units are recorded in
 * m_aListViewIDs, and editing one of them first asks for a unit type through SelectUnitType. A
 * confirmed edit marks the unit valid, resizes its shape and repaints the design panel.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Setup;
using Teltavik.Slp.AppLogic;

namespace Teltavik.Slp.SlpAdvanceTools
{
	/// <summary>
	/// Summary description for EditDisabledField.
	/// </summary>
	public class EditDisabledField : UI.WinControls.FormEx
	{
		#region Data Members
		public SlpClient m_SlpClient;
		/// <summary>
		/// Source of the label format, its units, the shape list and the setup lookups; it must be
		/// set before the form loads.
		/// </summary>
		public EditLabel m_EditLabelForm;
		/// <summary>
		/// unitType and printId are shared scratch state: RefreshList overwrites them for every
		/// unit it scans, so the handlers re-read them for the selected unit before doEdit uses
		/// unitType.
		/// </summary>
		SlpUnitType unitType;
		SlpPrintID printId;
		/// <summary>
		/// Index into m_aUnits of the chosen row, or -1 when there is nothing to edit.
		/// </summary>
		int nSelectedId;
		SlpArrayList m_aPrintIDs = new SlpArrayList();
		/// <summary>
		/// Unit indexes of rows shown as reserved; Edit and double-click check the selected index
		/// against this list.
		/// </summary>
		ArrayList m_aListViewIDs = new ArrayList();
		#endregion 
		private UI.WinControls.ListViewEx listView1;
		private UI.WinControls.ButtonEx buttonClose;
		private UI.WinControls.ButtonEx buttonEdit;
		private UI.WinControls.ButtonEx buttonDelete;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components;

		#region Constructors and Destructors
		public EditDisabledField()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// Runs after InitializeComponent so that the controls it walks already exist.
			Resource.ResourceManage.ChangeControlText(this.Controls);
		}

		#endregion

		#region WindowsFormController Methods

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

		#region WinControl Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditDisabledField));
			this.listView1 = new UI.WinControls.ListViewEx();
			this.buttonClose = new UI.WinControls.ButtonEx();
			this.buttonEdit = new UI.WinControls.ButtonEx();
			this.buttonDelete = new UI.WinControls.ButtonEx();
			this.SuspendLayout();
			// 
			// listView1
			// 
			this.listView1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.listView1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
			this.listView1.FullRowSelect = true;
			this.listView1.Location = new System.Drawing.Point(9, 7);
			this.listView1.Name = "listView1";
			this.listView1.Size = new System.Drawing.Size(392, 294);
			this.listView1.TabIndex = 0;
			this.listView1.UseCompatibleStateImageBehavior = false;
			this.listView1.View = System.Windows.Forms.View.Details;
			this.listView1.DoubleClick += new System.EventHandler(this.listView1_DoubleClick);
			this.listView1.Click += new System.EventHandler(this.listView1_Click);
			// 
			// buttonClose
			// 
			this.buttonClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonClose.BackImage = null;
			this.buttonClose.ButtonType = ((UI.WinControls.ButtonEx.ButtonTypes)(UI.WinControls.ButtonEx.ButtonTypes.ExitButton | UI.WinControls.ButtonEx.ButtonTypes.InformationButton));
			this.buttonClose.Image = ((System.Drawing.Image)(resources.GetObject("buttonClose.Image")));
			this.buttonClose.Location = new System.Drawing.Point(408, 7);
			this.buttonClose.Name = "buttonClose";
			this.buttonClose.Size = new System.Drawing.Size(62, 30);
			this.buttonClose.TabIndex = 1;
			this.buttonClose.Text = "Close";
			this.buttonClose.UseVisualStyleBackColor = false;
			this.buttonClose.Click += new System.EventHandler(this.buttonClose_Click);
			// 
			// buttonEdit
			// 
			this.buttonEdit.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonEdit.BackImage = null;
			this.buttonEdit.ButtonType = UI.WinControls.ButtonEx.ButtonTypes.DesignButton;
			this.buttonEdit.Image = ((System.Drawing.Image)(resources.GetObject("buttonEdit.Image")));
			this.buttonEdit.Location = new System.Drawing.Point(408, 43);
			this.buttonEdit.Name = "buttonEdit";
			this.buttonEdit.Size = new System.Drawing.Size(62, 30);
			this.buttonEdit.TabIndex = 2;
			this.buttonEdit.Text = "Edit";
			this.buttonEdit.UseVisualStyleBackColor = false;
			this.buttonEdit.Click += new System.EventHandler(this.buttonEdit_Click);
			// 
			// buttonDelete
			// 
			this.buttonDelete.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonDelete.BackImage = null;
			this.buttonDelete.ButtonType = UI.WinControls.ButtonEx.ButtonTypes.DeleteButton;
			this.buttonDelete.Image = ((System.Drawing.Image)(resources.GetObject("buttonDelete.Image")));
			this.buttonDelete.Location = new System.Drawing.Point(408, 79);
			this.buttonDelete.Name = "buttonDelete";
			this.buttonDelete.Size = new System.Drawing.Size(62, 30);
			this.buttonDelete.TabIndex = 3;
			this.buttonDelete.Text = "Delete";
			this.buttonDelete.UseVisualStyleBackColor = false;
			this.buttonDelete.Click += new System.EventHandler(this.buttonDelete_Click);
			// 
			// EditDisabledField
			// 
			this.ClientSize = new System.Drawing.Size(480, 311);
			this.Controls.Add(this.buttonDelete);
			this.Controls.Add(this.buttonEdit);
			this.Controls.Add(this.buttonClose);
			this.Controls.Add(this.listView1);
			this.Font = new System.Drawing.Font("Tahoma", 9F);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "EditDisabledField";
			this.ShowInTaskbar = false;
			this.Text = "Edit Disabled Fields";
			this.Load += new System.EventHandler(this.EditDisabledField_Load);
			this.ResumeLayout(false);

		}
		#endregion

		#region Event Handle
		/// <summary>
		/// Event method when the edit disabled field dialog open.
		/// </summary>
		private void EditDisabledField_Load(object sender, System.EventArgs e)
		{
			// Columns must exist before RefreshList adds two-part rows.
			initList();
			RefreshList();
			if (this.listView1.Items.Count == 0)
			{
				this.buttonEdit.Enabled =  false;
				this.buttonDelete.Enabled = false;
				nSelectedId = -1;
			}
		}

		/// <summary>
		/// Event method when the Close button clicked.
		/// </summary>
		private void buttonClose_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		/// <summary>
		/// Event method when the Edit button clicked.
		/// </summary>
		private void buttonEdit_Click(object sender, System.EventArgs e)
		{
			if (nSelectedId == -1 || this.listView1.SelectedItems.Count == 0)
				return;
			refreshSelectedItem();
			// If the selected unit is a reserved row, the user first picks a unit type and print
			// id; cancelling that picker abandons the edit.
			foreach (int i in m_aListViewIDs)
			{
				if (i == nSelectedId)
				{
					using (SelectUnitType frmSelectUnitType = new SelectUnitType())
					{
						frmSelectUnitType.m_aLabelConfig = this.m_EditLabelForm.m_SlpSetupLabel;
						if (frmSelectUnitType.ShowDialog() != DialogResult.OK)
							return;
						printId = frmSelectUnitType.printID;
						unitType = frmSelectUnitType.unitType;
						break;
					}
				}
			}
			this.doEdit();
			// doEdit has already rebuilt the list; this reselects the first row or, when the list
			// is empty, disables both buttons.
			if (this.listView1.Items.Count > 0)
			{
				listView1.Items[0].Focused = true;
				listView1.Items[0].Selected = true;
			}
			else
			{
				nSelectedId = -1;
				this.buttonEdit.Enabled =  false;
				this.buttonDelete.Enabled = false;
			}
		}

		/// <summary>
		/// Refresh selected item on ListView
		/// </summary>
		private void refreshSelectedItem()
		{
			// The hidden column text is the unit's position, so a row whose Id reads "3" refers to
			// m_aUnits[3].
			nSelectedId = Int32.Parse(this.listView1.SelectedItems[0].Text);
			printId = this.m_EditLabelForm.panelDesign.SetupLabel.GetPrintId(((SlpLabelUnit)this.m_EditLabelForm.panelDesign.LabelFormat.m_aUnits[nSelectedId]).m_nPrintId);
			unitType = this.m_EditLabelForm.panelDesign.SetupLabel.GetUnitType(((SlpLabelUnit)this.m_EditLabelForm.panelDesign.LabelFormat.m_aUnits[nSelectedId]).m_nUnitType);
		}

		/// <summary>
		/// Event method when the Delete button clicked.
		/// </summary>
		private void buttonDelete_Click(object sender, System.EventArgs e)
		{
			if (nSelectedId == -1 || this.listView1.SelectedItems.Count == 0)
				return;
			refreshSelectedItem();
			// RemoveAt shifts every later unit down one place: deleting unit 2 turns unit 3 into
			// unit 2. RefreshList then renumbers the rows.
			this.m_EditLabelForm.panelDesign.LabelFormat.m_aUnits.RemoveAt(nSelectedId);
			this.RefreshList();
			if (this.listView1.Items.Count == 0)
			{
				this.buttonEdit.Enabled =  false;
				this.buttonDelete.Enabled = false;
				nSelectedId = -1;
				return;
			}
			this.buttonEdit.Enabled =  true;
			this.buttonDelete.Enabled = true;
			listView1.Items[0].Focused = true;
			listView1.Items[0].Selected = true;
		}
		#endregion 

		#region Private procedure

		/// <summary>
		/// Edit the selected unit.
		/// </summary>
		private void doEdit()
		{
			try
			{
				using (EditLabelUnit editUnitDlg = new EditLabelUnit())
				{                
					editUnitDlg.m_SlpClient = this.m_SlpClient;
					int nQuantityOrder;

					SlpLabelUnit unit = (SlpLabelUnit)this.m_EditLabelForm.panelDesign.LabelFormat.m_aUnits[nSelectedId];
					editUnitDlg.m_aSubLabelNames = this.m_EditLabelForm.panelDesign.LabelFormat.m_aSubLabelNames;
					// When GetPropByType returns 9999, the quantity-order property is reset to 0
					// before the dialog sees the unit.
					if (unit.GetPropByType(SlpLabelProp.LP_QUANTITYORDER, out nQuantityOrder) == 9999)
						unit.SetPropByType(SlpLabelProp.LP_QUANTITYORDER, 0);
					editUnitDlg.m_Unit = unit;
					editUnitDlg.m_UnitType = unitType;
					editUnitDlg.m_LabelFormat = this.m_EditLabelForm.panelDesign.LabelFormat;
				
					// On cancel the list is rebuilt, but the unit stays invalid and the design
					// panel is not repainted.
					if (editUnitDlg.ShowDialog()!= DialogResult.OK)
					{
						this.RefreshList();
						return;
					}
					// After OK the unit goes through RefreshRect, OnImport, SetMinSize for its
					// type, CheckRect against the label header's size, and ResetRect, in that
					// order, before it is flagged valid.
					editUnitDlg.m_Unit.RefreshRect();
					editUnitDlg.m_Unit.OnImport();
					//Set min size
					editUnitDlg.m_Unit.SetMinSize(editUnitDlg.m_UnitType);
					//Set y position
					editUnitDlg.m_Unit.CheckRect(new Size(this.m_EditLabelForm.panelDesign.LabelFormat.m_Header.m_nWidth,this.m_EditLabelForm.panelDesign.LabelFormat.m_Header.m_nHeight));
					editUnitDlg.m_Unit.ResetRect();
					((SlpLabelUnit)this.m_EditLabelForm.panelDesign.LabelFormat.m_aUnits[nSelectedId]).m_bIsValid = true;
					FactoryNull  fNull = new FactoryNull(this.m_EditLabelForm.panelDesign);
					// Only the first shape wrapping this unit is resized to match it.
					foreach (Shape shape in this.m_EditLabelForm.panelDesign.ShapeList)
					{
						if (unit.Equals(shape.LabelUnit)==true)
						{
							//we change the size in the unit if we change it, see the unititem inside the shape.
							shape.SetShapeSize();
							break;
						}
					}
					
				}
				// A unit that is now valid leaves the list, unless its print id is still 0.
				this.RefreshList();
				RefreshPanel();
			}
			catch
			{
			}
		}

		/// <summary>
		/// Refresh the label field panel
		/// </summary>
		private void RefreshPanel()
		{
			// nSelectedId still points at the edited unit, since rebuilding the list does not
			// change m_aUnits.
			SlpLabelUnit unit = (SlpLabelUnit)this.m_EditLabelForm.panelDesign.LabelFormat.m_aUnits[nSelectedId];
			SetSelectedShape(unit);
			RefreshAllItems();
			m_EditLabelForm.panelDesign.Invalidate();
		}

		/// <summary>
		/// Refresh all items on the label form .
		/// </summary>
		private void RefreshAllItems()
		{
			foreach (Shape shape in m_EditLabelForm.panelDesign.ShapeList)
			{
				shape.Invalidate();
			}
		}

		/// <summary>
		/// Set the edit item to selected item and refresh label paint.
		/// </summary>
		/// <param name="unit">The edit item </param>
		private void SetSelectedShape(SlpLabelUnit unit)
		{
			foreach (Shape shape in m_EditLabelForm.panelDesign.ShapeList)
			{
				if (unit.Equals(shape.LabelUnit) == true)
				{
					shape.SelectFlag = true;
					shape.Visible = true;
					break;
				}
			}
		}

		/// <summary>
		/// Refresh the disabled field list.
		/// </summary>
		private void RefreshList()
		{
			try
			{
				// nIndex advances for every unit, listed or not, so it always equals the unit's
				// position in m_aUnits; the increment before continue keeps this true for skipped
				// units.
				int nIndex = 0;
				this.listView1.Items.Clear();
				this.m_aListViewIDs.Clear();
				ListViewItem LVItem;
				String[] sTemp = new String[2];

				// Example: units [valid with print id 5, invalid, valid SubFormat with print id 0,
				// invalid] produce rows 1 and 3 only.
				foreach (SlpLabelUnit unit in this.m_EditLabelForm.panelDesign.LabelFormat.m_aUnits)
				{
					if (!unit.m_bIsValid || unit.m_nPrintId == 0)
					{
						unitType = this.m_EditLabelForm.panelDesign.SetupLabel.GetUnitType(unit.m_nUnitType);
						printId = this.m_EditLabelForm.panelDesign.SetupLabel.GetPrintId(unit.m_nPrintId);
						if(unit.m_bIsValid && unitType != null && unitType.m_nItemType == SlpItemType.SubFormat)
						{
							nIndex++;
							continue;
						}
						// Row text takes three forms. It shows type and print names with the
						// position; the type name with "Unknow" when the print id is not found; or
						// plain "Reserved" when the type is not found, which always counts as a
						// reserved row. A known type counts as reserved only when its item type is
						// Reserved and its name is "Reserved".
						if (unitType != null && printId != null)
						{	
							sTemp[0] = nIndex.ToString();
							sTemp[1] = unitType.m_sName + " - " + printId.m_sName + " (X=" +unit.m_Rect.X.ToString()+",Y="+unit.m_Rect.Y.ToString()+")";
							if (unitType.m_nItemType == SlpItemType.Reserved && unitType.m_sName == "Reserved")
							{
								this.m_aListViewIDs.Add(nIndex);
							}
						}
						else if (unitType != null && printId == null)
						{
							sTemp[0] = nIndex.ToString();
							sTemp[1] = unitType.m_sName + " - " + "Unknow" + " (X=" +unit.m_Rect.X.ToString()+",Y="+unit.m_Rect.Y.ToString()+")";
							if (unitType.m_nItemType == SlpItemType.Reserved && unitType.m_sName == "Reserved")
							{
								this.m_aListViewIDs.Add(nIndex);
							}
						}
						else
						{
							sTemp[0] = nIndex.ToString();
							sTemp[1] = "Reserved" + " (X=" +unit.m_Rect.X.ToString()+",Y="+unit.m_Rect.Y.ToString()+")";
							this.m_aListViewIDs.Add(nIndex);
						}
						LVItem = new ListViewItem(sTemp);
						this.listView1.Items.Add(LVItem);

					}
					nIndex++;
				}
				if (this.listView1.Items.Count!=0)
				{
					listView1.Items[0].Selected = true;
					listView1.Items[0].Focused = true;
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// initialize the ListView
		/// </summary>
		private void initList()
		{
			this.listView1.Columns.Clear();
			// Add columns
			// First column for ID, width 0 for hide it
			this.listView1.Columns.Add("Id", 0, HorizontalAlignment.Left);

			// The Id column added just before has width 0, so it is hidden, yet its text is what
			// the handlers parse as the unit index.
			this.listView1.Columns.Add("Name", 250, HorizontalAlignment.Left);
		}
		#endregion

		#region Event Handle
		/// <summary>
		/// Event method when double click the listView
		/// </summary>
		private void listView1_DoubleClick(object sender, System.EventArgs e)
		{

			// Unlike Edit, a reserved row here takes only the unit type from SelectUnitType;
			// printId stays the one looked up from the unit.
			nSelectedId = Int32.Parse(this.listView1.SelectedItems[0].Text);
			printId = this.m_EditLabelForm.panelDesign.SetupLabel.GetPrintId(((SlpLabelUnit)this.m_EditLabelForm.panelDesign.LabelFormat.m_aUnits[nSelectedId]).m_nPrintId);
			unitType = this.m_EditLabelForm.panelDesign.SetupLabel.GetUnitType(((SlpLabelUnit)this.m_EditLabelForm.panelDesign.LabelFormat.m_aUnits[nSelectedId]).m_nUnitType);
			foreach (int i in m_aListViewIDs)
			{
				if (i == nSelectedId)
				{
					using (SelectUnitType frmSelectUnitType = new SelectUnitType())
					{
						frmSelectUnitType.m_aLabelConfig = this.m_EditLabelForm.m_SlpSetupLabel;
						if (frmSelectUnitType.ShowDialog() != DialogResult.OK)
							return;
						unitType = frmSelectUnitType.unitType;
						break;
					}
				}
			}
			doEdit();
			if (this.listView1.Items.Count > 0)
			{
				listView1.Items[0].Focused = true;
				listView1.Items[0].Selected = true;
			}
			else
			{
				nSelectedId = -1;
				this.buttonEdit.Enabled =  false;
				this.buttonDelete.Enabled = false;
			}
		}
		#endregion 


		private void listView1_Click(object sender, System.EventArgs e)
		{
			// Records the clicked row's unit index and re-enables Edit and Delete, which Load and
			// Delete disable when the list is empty.
			nSelectedId = Int32.Parse(this.listView1.SelectedItems[0].Text);
			this.buttonEdit.Enabled =  true;
			this.buttonDelete.Enabled = true;
		}

		#endregion
	}
}
