/*
 * Shows the units of one label format as rows in a list view, and lets the user edit them, delete
 * them or dump them to a text file. When an EditLabel designer form is attached, the list
 * selection and the designer's shape selection are kept in step through each shape's LabelUnit and
 * SelectFlag, and edits and deletes also go through the designer panel. Without a designer, edits
 * open an EditLabelUnit dialog instead. Row texts come from GetItemStrings, which InitUnitList
 * uses to rebuild the rows and RefreshUnitList uses to rewrite existing rows in place.
 * m_labelFormat must be set before the form loads, and edits and deletes set m_bIsModified so that
 * closing can report the label to the LibraryManager.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using System.IO;

using Teltavik.Slp.AppLogic;
using Teltavik.Slp.Resource;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Setup;
using Teltavik.Slp.SlpApp;
using Teltavik.Slp.SlpClientTools;
using Teltavik.Slp.UI.WinControls;
using Teltavik.Slp.UI.CommandBars;

namespace Teltavik.Slp.SlpAdvanceTools
{
	/// <summary>
	/// Summary description for EditLabelUnitList.
	/// </summary>
	public class EditLabelUnitList : FormEx
	{
		/// <summary>
		/// Each row's Tag holds its SlpLabelUnit, and every lookup between rows, units and designer
		/// shapes goes through that Tag.
		/// </summary>
		private ListViewEx listViewUnitList;
		private System.Windows.Forms.ColumnHeader colNo;
		private System.Windows.Forms.ColumnHeader colX;
		private System.Windows.Forms.ColumnHeader colY;
		private System.Windows.Forms.ColumnHeader colWidth;
		private System.Windows.Forms.ColumnHeader colHeight;
		private System.Windows.Forms.ColumnHeader colUnitType;
		private System.Windows.Forms.ColumnHeader colPrintId;
		private ButtonEx buttonClose;
		private System.Windows.Forms.ColumnHeader colData;
		private ButtonEx buttonEdit;
		private ButtonEx buttonDelete;
		/// <summary>
		/// Supplies the user's data permissions, which decide at load whether Delete is enabled.
		/// </summary>
		public SlpClient m_SlpClient;
		/// <summary>
		/// The label whose units are listed; SetSelectItem can replace it with the designer panel's
		/// own label format.
		/// </summary>
		public  SlpLabelFormat m_labelFormat = null;
		/// <summary>
		/// When null the form runs standalone and edits use the EditLabelUnit dialog; when set, its
		/// panelDesign is the target for selection, edits and deletes.
		/// </summary>
		public EditLabel m_EditLabelForm = null;
		/// <summary>
		/// Supplies the text-id list for the standalone edit dialog and is told about changes when
		/// the form closes.
		/// </summary>
		public LibraryManager m_LibraryManager = null;
		/// <summary>
		/// Positions in each row's string array, in the same order as the list view columns; the
		/// eight entries are why row arrays are created with length 8.
		/// </summary>
		enum ListIndex
		{
			LstNo = 0,
			LstX,
			LstY,
			LstWidth,
			LstHeight,
			LstUnitType,
			LstPrintId,
			LstData,
		};
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
    private ButtonEx buttonDump2File;
    private System.Windows.Forms.ImageList imageList1;
    /// <summary>
    /// Set by edits and deletes and read on closing to decide whether OnLabelUpdated is called.
    /// </summary>
    public bool m_bIsModified = false;

		public EditLabelUnitList()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Header and button texts are replaced with resource strings, so Dump2File later
			// writes these translated header texts into the file.
			ResourceManage.ChangeControlText(Controls);
			foreach(ColumnHeader col in listViewUnitList.Columns)
			{
				col.Text = ResourceManage.GetString(col.Text);
			}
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
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditLabelUnitList));
      this.listViewUnitList = new Teltavik.Slp.UI.WinControls.ListViewEx();
      this.colNo = new System.Windows.Forms.ColumnHeader();
      this.colX = new System.Windows.Forms.ColumnHeader();
      this.colY = new System.Windows.Forms.ColumnHeader();
      this.colWidth = new System.Windows.Forms.ColumnHeader();
      this.colHeight = new System.Windows.Forms.ColumnHeader();
      this.colUnitType = new System.Windows.Forms.ColumnHeader();
      this.colPrintId = new System.Windows.Forms.ColumnHeader();
      this.colData = new System.Windows.Forms.ColumnHeader();
      this.buttonClose = new Teltavik.Slp.UI.WinControls.ButtonEx();
      this.imageList1 = new System.Windows.Forms.ImageList(this.components);
      this.buttonEdit = new Teltavik.Slp.UI.WinControls.ButtonEx();
      this.buttonDelete = new Teltavik.Slp.UI.WinControls.ButtonEx();
      this.buttonDump2File = new Teltavik.Slp.UI.WinControls.ButtonEx();
      this.SuspendLayout();
      // 
      // listViewUnitList
      // 
      this.listViewUnitList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colNo,
            this.colX,
            this.colY,
            this.colWidth,
            this.colHeight,
            this.colUnitType,
            this.colPrintId,
            this.colData});
      this.listViewUnitList.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
      this.listViewUnitList.FullRowSelect = true;
      this.listViewUnitList.HideSelection = false;
      this.listViewUnitList.Location = new System.Drawing.Point(6, 7);
      this.listViewUnitList.MultiSelect = false;
      this.listViewUnitList.Name = "listViewUnitList";
      this.listViewUnitList.Size = new System.Drawing.Size(796, 341);
      this.listViewUnitList.TabIndex = 0;
      this.listViewUnitList.UseCompatibleStateImageBehavior = false;
      this.listViewUnitList.View = System.Windows.Forms.View.Details;
      this.listViewUnitList.DoubleClick += new System.EventHandler(this.listViewUnitList_DoubleClick);
      this.listViewUnitList.KeyUp += new System.Windows.Forms.KeyEventHandler(this.listViewUnitList_KeyUp);
      this.listViewUnitList.Click += new System.EventHandler(this.listViewUnitList_Click);
      // 
      // colNo
      // 
      this.colNo.Text = "No.";
      this.colNo.Width = 35;
      // 
      // colX
      // 
      this.colX.Text = "X";
      // 
      // colY
      // 
      this.colY.Text = "Y";
      // 
      // colWidth
      // 
      this.colWidth.Text = "Width";
      // 
      // colHeight
      // 
      this.colHeight.Text = "Height";
      // 
      // colUnitType
      // 
      this.colUnitType.Text = "Unit Type";
      this.colUnitType.Width = 100;
      // 
      // colPrintId
      // 
      this.colPrintId.Text = "Print ID";
      this.colPrintId.Width = 100;
      // 
      // colData
      // 
      this.colData.Text = "Data";
      this.colData.Width = 300;
      // 
      // buttonClose
      // 
      this.buttonClose.BackImage = null;
      this.buttonClose.ButtonType = ((Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes)((Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.FontResource | Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.FontImage)));
      this.buttonClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.buttonClose.Image = ((System.Drawing.Image)(resources.GetObject("buttonClose.Image")));
      this.buttonClose.Location = new System.Drawing.Point(633, 354);
      this.buttonClose.Name = "buttonClose";
      this.buttonClose.Size = new System.Drawing.Size(62, 30);
      this.buttonClose.TabIndex = 8;
      this.buttonClose.Text = "&Close";
      this.buttonClose.UseVisualStyleBackColor = false;
      this.buttonClose.Click += new System.EventHandler(this.buttonClose_Click);
      // 
      // imageList1
      // 
      this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
      this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
      this.imageList1.Images.SetKeyName(0, "");
      this.imageList1.Images.SetKeyName(1, "");
      this.imageList1.Images.SetKeyName(2, "");
      this.imageList1.Images.SetKeyName(3, "");
      // 
      // buttonEdit
      // 
      this.buttonEdit.BackImage = null;
      this.buttonEdit.ButtonType = ((Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes)((Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.ToolBarButton | Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.FontImage)));
      this.buttonEdit.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.buttonEdit.Image = ((System.Drawing.Image)(resources.GetObject("buttonEdit.Image")));
      this.buttonEdit.Location = new System.Drawing.Point(102, 354);
      this.buttonEdit.Name = "buttonEdit";
      this.buttonEdit.Size = new System.Drawing.Size(62, 30);
      this.buttonEdit.TabIndex = 9;
      this.buttonEdit.Text = "&Edit...";
      this.buttonEdit.UseVisualStyleBackColor = false;
      this.buttonEdit.Click += new System.EventHandler(this.buttonEdit_Click);
      // 
      // buttonDelete
      // 
      this.buttonDelete.BackImage = null;
      this.buttonDelete.ButtonType = ((Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes)((Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.ToolBarButton | Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.FontResource)));
      this.buttonDelete.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.buttonDelete.Image = ((System.Drawing.Image)(resources.GetObject("buttonDelete.Image")));
      this.buttonDelete.Location = new System.Drawing.Point(279, 354);
      this.buttonDelete.Name = "buttonDelete";
      this.buttonDelete.Size = new System.Drawing.Size(62, 30);
      this.buttonDelete.TabIndex = 10;
      this.buttonDelete.Text = "&Delete";
      this.buttonDelete.UseVisualStyleBackColor = false;
      this.buttonDelete.Click += new System.EventHandler(this.buttonDelete_Click);
      // 
      // buttonDump2File
      // 
      this.buttonDump2File.BackImage = null;
      this.buttonDump2File.ButtonType = ((Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes)((Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.ToolBarButton | Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.FontImage)));
      this.buttonDump2File.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.buttonDump2File.Image = ((System.Drawing.Image)(resources.GetObject("buttonDump2File.Image")));
      this.buttonDump2File.Location = new System.Drawing.Point(456, 354);
      this.buttonDump2File.Name = "buttonDump2File";
      this.buttonDump2File.Size = new System.Drawing.Size(62, 30);
      this.buttonDump2File.TabIndex = 11;
      this.buttonDump2File.Text = "Dump to &File...";
      this.buttonDump2File.UseVisualStyleBackColor = false;
      this.buttonDump2File.Click += new System.EventHandler(this.buttonDump2File_Click);
      // 
      // EditLabelUnitList
      // 
      this.ClientSize = new System.Drawing.Size(806, 396);
      this.Controls.Add(this.buttonClose);
      this.Controls.Add(this.buttonDump2File);
      this.Controls.Add(this.buttonDelete);
      this.Controls.Add(this.buttonEdit);
      this.Controls.Add(this.listViewUnitList);
      this.Font = new System.Drawing.Font("Tahoma", 9F);
      this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
      this.Name = "EditLabelUnitList";
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
      this.Text = "Label Unit List";
      this.Load += new System.EventHandler(this.EditLabelUnitList_Load);
      this.Activated += new System.EventHandler(this.EditLabelUnitList_Activated);
      this.Closing += new System.ComponentModel.CancelEventHandler(this.EditLabelUnitList_Closing);
      this.ResumeLayout(false);

		}
		#endregion

		private void EditLabelUnitList_Load(object sender, System.EventArgs e)
		{
			this.StartPosition = FormStartPosition.CenterParent;
			listViewUnitList.MultiSelect = false;

			// The permission for the LabelFormat table gates both the Delete button and, through
			// the Enabled check in KeyUp, the Delete key.
			buttonDelete.Enabled = m_SlpClient.m_UserSettings.m_aDataPermissions.GetSetting((int)SlpDataTableId.LabelFormat);

			this.Text = this.Text + " - " + m_labelFormat.m_sLabelName;
			// Rows are built here, so m_labelFormat must already be assigned.
			InitUnitList();

			if(m_EditLabelForm != null)
			{
				listViewUnitList.Focus();
				// Passing false makes SetSelectItem refresh the rows just built instead of
				// rebuilding them, then select the row of the designer's current shape.
				SetSelectItem(m_EditLabelForm.panelDesign, false);
			}
		}

    /// <summary>
    /// Assign the shape object of label unit for redraw.
    /// </summary>
    /// <param name="unit"></param>
    /// <returns>shape object. NULL is Fault.</returns>
    public Shape GetShape(SlpLabelUnit unit)
    {
      // Returns null when no shape in the designer refers to the unit.
      Shape shape = null;

      foreach (Shape s in m_EditLabelForm.panelDesign.ShapeList)
      {
        if (unit.Equals(s.LabelUnit))
        {
          shape = s;
          break;
        }
      }
      return shape;
    }

		/// <summary>
		/// Selects the matching shape and clears the flag on all others; the return value counts
		/// every shape visited, not the matches, so three shapes with one match return 3.
		/// </summary>
		public int SetSelectedShape(SlpLabelUnit unit)
		{
			int ret=0;

			foreach(Shape s in m_EditLabelForm.panelDesign.ShapeList)
			{

				if(  unit.Equals(s.LabelUnit) )
				{
					s.SelectFlag = true;
				}
				else
				{
					s.SelectFlag = false;
				}
				ret++;
			}
			return ret;
		}

		/// <summary>
		/// Returns the first shape whose SelectFlag is set, or null when none is selected.
		/// </summary>
		private Shape GetSelectedShape(ArrayList shapeList)
		{
			Shape shape=null;

			foreach(Shape s in shapeList)
			{
				if(s.SelectFlag)
				{
					s.SelectFlag = true;
					shape = s;
					break;
				}
			}
			return shape;
		}


		/// <summary>
		/// Reads the designer's selected shape before reloading the rows, because the reload only
		/// needs the shape reference to find its row again.
		/// </summary>
		public void SetSelectItem(PanelDesign panelDesign, bool bInitList)
		{
			Shape selectShape;

			selectShape = GetSelectedShape(panelDesign.ShapeList);
			// Takes the label format from the panel, so the list follows whatever label the
			// designer currently holds.
			m_labelFormat = panelDesign.LabelFormat;
			if (bInitList)
				InitUnitList();
			else
				RefreshUnitList();
			if (selectShape != null)
			{
				SetSelectItem(m_labelFormat.m_aUnits, selectShape);
			}
		}

		/// <summary>
		/// The list view is single-select, so setting Selected on the matching row drops any
		/// earlier selection; EnsureVisible scrolls the row into view.
		/// </summary>
		private void SetSelectItem(SlpArrayList aUnits, Shape shape)
		{
			foreach (ListViewItem item in listViewUnitList.Items)
			{
				if ( ((SlpLabelUnit)item.Tag).Equals(shape.LabelUnit) )
				{
					item.Selected = true;
					item.Focused = true;
					item.EnsureVisible();
				}
			}
		}

		private void listViewUnitList_DoubleClick(object sender, System.EventArgs e)
		{
			DoEditUnit();
		}

		private void listViewUnitList_Click(object sender, System.EventArgs e)
		{
			SetPanelDesignSelectedItem();
		}

		/// <summary>
		/// Moves the designer selection to the unit and then repaints every shape and the panel, so
		/// both old and new selection marks are redrawn.
		/// </summary>
		private void DoRefreshSelectItem(SlpLabelUnit unit)
		{
			SetSelectedShape(unit);
			RefreshAllItems();
			m_EditLabelForm.panelDesign.Invalidate();
		}

		private void RefreshAllItems()
		{
			foreach(Shape s in m_EditLabelForm.panelDesign.ShapeList)
			{
				s.Invalidate();
			}
		}

		/// <summary>
		/// Handled on key-up, so for Up and Down the list view has already moved its selection
		/// before it is copied to the designer.
		/// </summary>
		private void listViewUnitList_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Return)
			{
				DoEditUnit();
			}
			else if (e.KeyCode == Keys.Down)
			{
				SetPanelDesignSelectedItem();
			}
			else if (e.KeyCode == Keys.Up)
			{
				SetPanelDesignSelectedItem();
			}
			else if (e.KeyCode == Keys.Delete)
			{
				if (buttonDelete.Enabled)
					DoDeleteUnit();
			}
			else
			{
				return;
			}
		}

		private void buttonClose_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		private void buttonEdit_Click(object sender, System.EventArgs e)
		{
			DoEditUnit();
		}

		private void buttonDelete_Click(object sender, System.EventArgs e)
		{
			DoDeleteUnit();
		}

		private void buttonDump2File_Click(object sender, System.EventArgs e)
		{
			DoDump2File();
		}

		/// <summary>
		/// Does nothing when there is no designer or no row is selected.
		/// </summary>
		private void SetPanelDesignSelectedItem()
		{
			if(m_EditLabelForm == null)
				return;

			SlpLabelUnit unit = GetSelectedUnitInListView();
			if(unit == null)
				return;

			DoRefreshSelectItem(unit);
		}

		private SlpLabelUnit GetSelectedUnitInListView()
		{
			foreach (ListViewItem item in listViewUnitList.Items)
			{
				if (item.Selected == true) 
				{
					return (SlpLabelUnit)item.Tag;
				}
			}
			return null;
		}

		/// <summary>
		/// Replaces a row's Tag after the matching row is found by unit equality; returns false
		/// when no row holds the old unit.
		/// </summary>
		private bool SetUnitInListView(SlpLabelUnit oldUnit, SlpLabelUnit newUnit)
		{
			foreach (ListViewItem item in listViewUnitList.Items)
			{
				if (oldUnit.Equals(item.Tag))
				{
					item.Tag = newUnit;
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Fills aStrings in place with the eight column texts for one unit; a false return tells
		/// the caller to leave this unit's row out or unchanged.
		/// </summary>
		public bool GetItemStrings(int nIdx, SlpLabelUnit unit, ref String[] aStrings)
		{
			try
			{
				// Row numbers are padded to two digits, e.g. 7 gives "07", while 123 stays "123".
				aStrings[(int)ListIndex.LstNo] = nIdx.ToString().PadLeft(2,'0');
		
				SlpUnitType unitType = m_labelFormat.m_LabelSetup.GetUnitType(unit.m_nUnitType);
				int x=0,t1=0, w=0,t2=0, h=0,t3=0, p=0,t4=0, txtid=0,t6=0, fontid=0,t5=0;
				// Looks up the property flag values for X, Y, width, height, font id and text id,
				// so that they can be matched against the unit type's property list below.
				t1 = m_labelFormat.m_LabelSetup.GetProperty(SlpLabelProp.X).GetFlag(1);
				t2 = m_labelFormat.m_LabelSetup.GetProperty(SlpLabelProp.Y).GetFlag(1);
				t3 = m_labelFormat.m_LabelSetup.GetProperty(SlpLabelProp.Width).GetFlag(1);
				t4 = m_labelFormat.m_LabelSetup.GetProperty(SlpLabelProp.Height).GetFlag(1);
				t5 = m_labelFormat.m_LabelSetup.GetProperty(SlpLabelProp.SLP_LABEL_UNIT_FONT_ID).GetFlag(1);
				t6 = m_labelFormat.m_LabelSetup.GetProperty( SlpLabelProp.TextId).GetFlag( 1);
				// Only properties that the unit type declares are read; any value not found stays
				// 0.
				foreach (int nFlag in unitType.m_aProperties)
				{
					if (nFlag == t1)
					{
						x = unit.m_UnitData.GetNumericValue( nFlag);
					}
					else if (nFlag == t2)
					{
						h = unit.m_UnitData.GetNumericValue( nFlag);
					}
					else if (nFlag == t3)
					{
						w = unit.m_UnitData.GetNumericValue( nFlag);
					}
					else if (nFlag == t4)
					{
						p = unit.m_UnitData.GetNumericValue( nFlag);
					}
					else if (nFlag == t5)
					{
						fontid = unit.m_UnitData.GetNumericValue( nFlag);
					}
					else if (nFlag == t6)
					{
						txtid = unit.m_UnitData.GetNumericValue( nFlag);
					}
				}
				// If either size value is missing, both width and height come from the unit's
				// rectangle so that the two stay consistent.
				if (w == 0 || p == 0)
				{
					w = unit.m_Rect.Width;
					p = unit.m_Rect.Height;
				}
				// Values are stored in tenths, so 125 is shown as "12.5" and 40 as "4.0".
				aStrings[(int)ListIndex.LstX] = Convert.ToString(x/10)+"."+Convert.ToString(x%10);
				aStrings[(int)ListIndex.LstY] = Convert.ToString(h/10)+"."+Convert.ToString(h%10);
				aStrings[(int)ListIndex.LstWidth] = Convert.ToString(w/10)+"."+Convert.ToString(w%10);
				aStrings[(int)ListIndex.LstHeight] = Convert.ToString(p/10)+"."+Convert.ToString(p%10);

				int nMeaning;
				int nLinkedType = 0;
				SlpPrintID printID = m_labelFormat.m_LabelSetup.GetPrintId(unit.m_nPrintId);
				if (printID == null)
				{
					aStrings[(int)ListIndex.LstPrintId] = ResourceManage.GetString("Unknown");
					nMeaning = -1;
				}
				else
				{
					// A non-text unit with print id 0 gets no row.
					if (unitType.m_nItemType != SlpItemType.SLP_UNIT_TYPE_TEXT && printID.m_nPrintID == 0)
						return false;

					nMeaning = (int)printID.m_nSpecialMeaning;
					aStrings[(int)ListIndex.LstPrintId] = printID.m_sName;
				}

        // For numeric units that are not counters, the first item code that differs from the item
        // type is used; for example, with codes 3 and 7 and item type 3, the linked type is 7.
        if (unitType.m_nItemType == SlpItemType.Numeric &&
          nMeaning !=(int)SpecialMeaningCode.SLP_SPECIAL_COUNTER)
        {
          foreach (SlpFieldValue fieldValue in unitType.m_aItemCodes)
          {
            if (fieldValue.m_nValue != (int)unitType.m_nItemType)
            {
              nLinkedType = fieldValue.m_nValue;
              break;
            }
          }
        }
        else
        {
          // Otherwise the unit's own linked type is used only if the unit type lists it; if not,
          // it stays 0.
          foreach (SlpFieldValue fieldValue in unitType.m_aItemCodes)
          {
            if (fieldValue.m_nValue == unit.m_nLinkedType)
            {
              nLinkedType = fieldValue.m_nValue;
              break;
            }
          }
        }

		    // No break here, so when several codes match, the last one's name is shown; if none
		    // match, the column stays null.
		    foreach (SlpFieldValue fieldValue in unitType.m_aItemCodes)
				{
					if (fieldValue.m_nValue == nLinkedType)
					{
						aStrings[(int)ListIndex.LstUnitType] = fieldValue.m_sName;
					}
				}

        // Barcodes show no data text; other units show their font name and, for fixed text, the
        // text they print.
        if (unit is SlpBarcodeUnit)
          aStrings[(int)ListIndex.LstData] = "";
        else
        {
          foreach (SlpFieldValue prop in m_labelFormat.m_LabelSetup.GetProperty(SlpLabelProp.SLP_LABEL_UNIT_FONT_ID).m_aValues)
          {
            if (prop.m_nValue == fontid)
            {
              aStrings[(int)ListIndex.LstData] = "Font = " + prop.m_sName;
              break;
            }
          }

          // Fixed-text units append the text behind their text id, which comes from the master
          // library manager's active text list for this label.
          if (unit is SlpFixedTextUnit)
          {
            LibraryManager oLibManager = ((ConfigManager)this.MdiParent).GetMasterLibraryManagerForm();
            SlpArrayList ary = null;
            if (oLibManager != null)
              ary = (SlpArrayList)oLibManager.GetActiveTextIdList(m_labelFormat);
            if (ary != null)
            {
              // On EMZ scales, a text id is first looked up in the unit setup's third unit
              // property, and only then used as a 1-based index into the text list, e.g. id 3
              // reads ary[2].
              if (m_labelFormat.m_LabelSetup.IsEmzScale)
              {
                string sTextInfo = "";
                if (txtid > 0)
                {
                  foreach (SlpFieldValue skyCode in (SlpArrayList)((SlpField)unit.m_LabelSetup.m_aUnitProperties[2]).m_aValues)
                  {
                    if (txtid == skyCode.m_nValue)
                    {
                      sTextInfo = ",Text = \"" + skyCode.m_sName + "\"";
                      break;
                    }
                  }
                  if ((sTextInfo == "") && (txtid-1 < ary.Count) && ary[txtid-1].ToString() != "")
                  {
                    sTextInfo = ",Text = \"" + ary[txtid-1].ToString() + "\"";
                  }
                }
                if (sTextInfo != "")
                {
                  aStrings[(int)ListIndex.LstData] += sTextInfo;
                }
              }
              else
              {
                // On other scales, the text list holds titles matched by title number; blank
                // titles add nothing.
                foreach (SlpFieldTitle title in ary)
                {
                  if ((title.m_nTitleNo == txtid) && (title.m_strTitleText.Trim() != ""))
                  {
                    aStrings[(int)ListIndex.LstData] += ",Text = \"" + title.m_strTitleText + "\"";
                    break;
                  }
                }
              }
            }
          }
        }
			}
			catch(Exception ex)
			{
				// Any failure while building the strings is logged, and the unit is treated like
				// one that gets no row.
				SlpClient.m_EventLog.LogException( ex);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Rebuilds all rows from m_labelFormat.m_aUnits, skipping invalid units and units that
		/// GetItemStrings rejects.
		/// </summary>
		public void InitUnitList()
		{
			listViewUnitList.Items.Clear();
			int nIdx = 1;

			foreach(SlpLabelUnit unit in m_labelFormat.m_aUnits)
			{
				if(! unit.m_bIsValid)
					continue;

				string[] strings = new String[8];
				if (GetItemStrings(nIdx, unit, ref strings))
				{
					ListViewItem item = new ListViewItem(strings);
					item.Tag = unit;
					listViewUnitList.Items.Add(item);
					// Numbering counts only the rows added, so valid units A, invalid B and valid
					// C become rows 01 and 02.
					nIdx++;
				}
			}
		}

		/// <summary>
		/// Rewrites the texts of existing rows without adding or removing any, so units added to or
		/// removed from the label need InitUnitList instead.
		/// </summary>
		public void RefreshUnitList()
		{
			int nIdx = 1;

			foreach(ListViewItem item in listViewUnitList.Items)
			{
				SlpLabelUnit unit = (SlpLabelUnit)item.Tag;

				string[] strings = new String[8];
				if (GetItemStrings(nIdx, unit, ref strings))
				{
					for(int i=0; i<8 && i<item.SubItems.Count; i++)
					{
						item.SubItems[i].Text = strings[i];
					}
				}
				// The number advances even when a row's strings fail, unlike InitUnitList, so the
				// numbers still follow the row positions.
				nIdx++;
			}
		}

		private void DoEditUnit()
		{
			SlpLabelUnit selectUnit;

			selectUnit = GetSelectedUnitInListView();

			if(selectUnit == null)
				return;

			if(m_EditLabelForm != null)
			{
				Shape shape = GetShape(selectUnit);

        // The designer panel shows and applies the property editing for the shape; its modified
        // flag is then copied into this form's own flag.
        m_EditLabelForm.panelDesign.SetShapeProperty(shape);

        RefreshAllItems();
				m_EditLabelForm.panelDesign.Invalidate( );
				if (m_EditLabelForm.panelDesign.m_bIsModified)
				{
					m_bIsModified = true;
				}
			}
			else
			{
				// Standalone mode: the dialog edits the unit object in place and gets the print
				// id, unit type and text titles from the same label setup the rows use.
				EditLabelUnit formSpecs = new EditLabelUnit();
				formSpecs.m_aSubLabelNames = m_labelFormat.m_aSubLabelNames;

				formSpecs.m_SlpClient    = m_SlpClient;
				formSpecs.m_PrintID     = m_labelFormat.m_LabelSetup.GetPrintId(selectUnit.m_nPrintId);
				formSpecs.m_UnitType    = m_labelFormat.m_LabelSetup.GetUnitType(selectUnit.m_nUnitType);
				formSpecs.m_Unit        = selectUnit;
				formSpecs.m_LabelFormat = m_labelFormat;
				formSpecs.m_aFieldTitle = (SlpArrayList)m_LibraryManager.GetActiveTextIdList(m_labelFormat);

				// Cancelling leaves both the modified flag and the rows unchanged.
				if(formSpecs.ShowDialog() != DialogResult.OK)
					return;
				m_bIsModified = true;
				RefreshUnitList();
			}
		}

		private void DoDeleteUnit()
		{
			SlpLabelUnit selectUnit;

			selectUnit = GetSelectedUnitInListView();

			if(selectUnit == null)
				return;

			if (MessageBox.Show(this, ResourceManage.GetString("MsgIsDelSelectedItem"), SlpApp.theApp.sSoftName, 
				MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
			{
				return;
			}

			// The unit is removed from the label model first, and the rows are rebuilt from it
			// before the designer's shape is removed.
			m_labelFormat.m_aUnits.Remove(selectUnit);
			m_bIsModified = true;
			InitUnitList();
			if (m_EditLabelForm != null)
			{
				// DeleteShape acts on the designer's own selection, so the matching shape is
				// selected first.
				SetSelectedShape(selectUnit);
				m_EditLabelForm.panelDesign.DeleteShape();
        m_EditLabelForm.panelDesign.m_bIsModified = true;
        RefreshAllItems();
				m_EditLabelForm.panelDesign.Invalidate( );
			}
			// Selects the first remaining row so that Delete can be pressed again without
			// clicking.
			if (listViewUnitList.Items.Count > 0)
			{
				listViewUnitList.Items[0].Selected = true;
			}
		}

		/// <summary>
		/// The save dialog asks before overwriting; any exception while writing or viewing is
		/// logged rather than shown.
		/// </summary>
		private void DoDump2File()
		{
			try
			{
				SaveFileDialog dlgSaveFile= new SaveFileDialog();
				dlgSaveFile.Filter = "Text Files(*.txt)|*.txt|All Files(*.*)|*.*";
				dlgSaveFile.OverwritePrompt = true;
				if (dlgSaveFile.ShowDialog() == DialogResult.OK)
				{
					Dump2File(dlgSaveFile.FileName);
					if (MessageBox.Show(this, ResourceManage.GetString("MsgAskViewFile"), SlpApp.theApp.sSoftName, 
						MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
					{
						ViewFile(dlgSaveFile.FileName);
					}
				}
				dlgSaveFile.Dispose();
			}
			catch (Exception ex)
			{
				SlpClient.m_EventLog.LogException( ex);
			}
		}

		private void Dump2File(String sFile)
		{
			string title;
			string formatspec;
			// One output line per unit in the label; entries that GetLabelContents does not fill
			// stay null and are written as empty lines.
			string[] strlist = new String[((ArrayList)m_labelFormat.m_aUnits).Count];
			int nColItemLength=35;
			int nColCoordinatesLength=10;

			// The title and format line already end in CRLF, and WriteLine adds another, so each
			// is followed by a blank line.
			title = "       Label Field List  - "+m_labelFormat.m_sLabelName+"\r\n";
			formatspec = " Label No. "+m_labelFormat.m_Header.m_nFormatNo.ToString()
				+"  :  Width = "+m_labelFormat.m_Header.m_nWidth.ToString()+"mm "
				+"Height = "+m_labelFormat.m_Header.m_nHeight.ToString()+"mm\r\n";

			// The dump has no Unit Type column: the header and each row both skip it, so the
			// columns still line up.
			string strlbUnit= CharPadRight( colNo.Text, nColCoordinatesLength, ' ')
				+ CharPadRight( colX.Text, nColCoordinatesLength, ' ')
				+ CharPadRight( colY.Text, nColCoordinatesLength, ' ')
				+ CharPadRight( colWidth.Text, nColCoordinatesLength, ' ')
				+ CharPadRight( colHeight.Text, nColCoordinatesLength, ' ')
				+ CharPadRight( colPrintId.Text, nColItemLength, ' ')
				+ CharPadRight( colData.Text, nColItemLength, ' ') +"\r\n";

			ArrayList aLines = new ArrayList();
			SlpArrayList aTexts = (SlpArrayList)((ConfigManager)this.MdiParent).GetMasterLibraryManagerForm().GetActiveTextIdList(m_labelFormat);
			// The row strings come from the label format itself, using the same ListIndex layout
			// as the list view, not from the rows on screen.
			m_labelFormat.GetLabelContents(ref aLines, aTexts);

			if(aLines.Count > 0)
			{
				int i=0;
				foreach(string[] item in aLines)
				{
					strlist[i] = CharPadRight( item[(int)ListIndex.LstNo], nColCoordinatesLength, ' ')
								+ CharPadRight( item[(int)ListIndex.LstX], nColCoordinatesLength, ' ')
								+ CharPadRight( item[(int)ListIndex.LstY], nColCoordinatesLength, ' ')
								+ CharPadRight( item[(int)ListIndex.LstWidth], nColCoordinatesLength, ' ')
								+ CharPadRight( item[(int)ListIndex.LstHeight], nColCoordinatesLength, ' ')
								+ CharPadRight( item[(int)ListIndex.LstPrintId], nColItemLength, ' ')
								+ CharPadRight( item[(int)ListIndex.LstData], nColItemLength, ' ');
					
					i++;
				}
			}

			using (StreamWriter sw = new StreamWriter( sFile))
			{
				sw.WriteLine( title); 		
				sw.WriteLine( formatspec); 		
				sw.WriteLine( strlbUnit); 		

				if(strlist != null)
				{
					foreach(string str in strlist)
						sw.WriteLine( str);
				}
			}
		}

		/// <summary>
		/// FileName replaces "notepad" before the start, so with UseShellExecute the shell opens
		/// the file with the program associated with its extension.
		/// </summary>
		private void ViewFile(String dir)
		{
			System.Diagnostics.ProcessStartInfo info  = 
				new System.Diagnostics.ProcessStartInfo("notepad");

			info.FileName = dir;
			info.UseShellExecute=true; 

			System.Diagnostics.Process proc = new System.Diagnostics.Process();
			proc.StartInfo = info;
			proc.Start();
		}

		/// <summary>
		/// Pads a string on the right side with a specified character
		/// </summary>
		/// <param name="src">Source string to be padded</param>
		/// <param name="length">Total length to which the string must be padded</param>
		/// <param name="c">Padding character</param>
		/// <returns>The padded string</returns>
		private string CharPadRight(string src, int length, char c)
		{
			// Strings longer than the width are returned whole, so an over-long field pushes the
			// following columns right; "X" at width 10 becomes "X" followed by nine spaces.
			if (src.Length > length)
			{
				return src;
			}
			return src + new String(c, length - src.Length);
		}

		private void EditLabelUnitList_Activated(object sender, System.EventArgs e)
		{
			DoActiveMenuToolBar();
		}

		/// <summary>
		/// While this form is active, the parent window allows only the unit-list toolbar button
		/// and the Edit menu, and disables every item on the second toolbar.
		/// </summary>
		private void DoActiveMenuToolBar()
		{
			// Assumes the parent form is a ConfigManager; the cast throws otherwise.
			ConfigManager configForm = (ConfigManager)this.ParentForm;

			configForm.toolBarNewLabel.Enabled = false;
			configForm.toolBarEditLabel.Enabled = false;
			configForm.toolBarListUnit.Enabled = true;

			configForm.toolBarNewLogo.Enabled = false;
			configForm.toolBarEditLogo.Enabled = false;
			configForm.toolBarListLogo.Enabled = false;
			configForm.toolBarSend.Enabled = false;

			configForm.toolBarEx2.Enabled = false;
			foreach (object o in configForm.toolBarEx2.Items)
			{
				((ToolBarItem)o).Enabled = false;
			}

			configForm.menuItemEdit.Visible = true;
			configForm.menuItemInsert.Visible = false;
			configForm.menuItemLabel.Visible = false;
			configForm.menuItemLogo.Visible = false;
			configForm.menuItemTitles.Visible = false;
		}

		private void btTest_Click(object sender, System.EventArgs e)
		{
			AssignScaleData formSpecs = new AssignScaleData();

			formSpecs.m_SlpClient = m_SlpClient;
			formSpecs.m_table     = m_SlpClient.GetTable(SlpDataTableId.ST_SCALE_DETAIL);
			formSpecs.m_tableLabelFormat = m_SlpClient.GetTable(SlpDataTableId.LabelFormat);

			DataTable                  dataTable = null;
			SlpErrCode                 errCode;

			errCode = formSpecs.m_table.Get(out dataTable);
			if (errCode != SlpErrCode.OK)
			{
				ClientUtils.ShowErrorMessage(errCode);
				return;
			}
			formSpecs.m_dataTable = dataTable;
			formSpecs.ShowDialog();
		}

		/// <summary>
		/// The label is reported as updated only when a library manager is set and something was
		/// edited or deleted.
		/// </summary>
		private void EditLabelUnitList_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if (m_LibraryManager != null && m_bIsModified)
			{
				m_LibraryManager.OnLabelUpdated(m_labelFormat);
			}
		}
	}
}
