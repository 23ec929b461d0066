/*
 * Shows the units of m_LabelFormat in a SelectionListControl with four columns: 1-based number,
 * valid flag, unit type name and print ID name, the names looked up through
 * m_LabelFormat.m_LabelSetup. Adding a unit is refused. Editing opens EditLabelUnit on the unit
 * from the list, and deleting removes it after the user confirms. The Load handler adds the
 * columns and then refreshes the rows, so m_LabelFormat must be set before the form is shown.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Teltavik.Slp.Setup;
using Teltavik.Slp.Resource;
using Teltavik.Slp.SlpClientTools;
using Teltavik.Slp.AppLogic;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.UI.WinControls;

namespace Teltavik.Slp.SlpAdvanceTools
{
	/// <summary>
	/// CLASS NAME: SelectLabel
	/// FUNCTION  : Display the units of a label format for editing
	/// </summary>
	public class SelectLabel : FormEx
	{
		/// <summary>
		/// Passed on to each EditLabelUnit dialog opened by ShowDialog.
		/// </summary>
		public SlpClient m_SlpClient = null;
		/// <summary>
		/// Label format whose m_aUnits list is displayed and changed in place by delete.
		/// </summary>
		public SlpLabelFormat m_LabelFormat = null;
		private ButtonEx buttonLabProps; //Edit label's message
		private Teltavik.Slp.SlpClientTools.SelectionListControl selectionListControl1;
		private Container components = null;

		public SelectLabel()
		{
			InitializeComponent();
			ResourceManage.ChangeControlText( this.Controls );

            selectionListControl1.GetItemData = new SelectionListControl.GetItemDataDelegate( this.GetItemData );
            selectionListControl1.DoAdd = new SelectionListControl.DoAddDelegate( this.DoAdd );
            selectionListControl1.DoEdit = new SelectionListControl.DoEditDelegate( this.DoEdit );
            selectionListControl1.DoDelete = new SelectionListControl.DoDeleteDelegate( this.DoDelete );
            // Cancel calls Form.Close directly instead of setting a DialogResult.
            selectionListControl1.DoCancel = new SelectionListControl.DoCancelDelegate( this.Close );
            selectionListControl1.DoSelect = new SelectionListControl.DoSelectDelegate( this.DoSelect );
        }

		protected override void Dispose( bool disposing )
		{
			if( disposing && (components != null) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Designer Code
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( SelectLabel ) );
            this.buttonLabProps = new Teltavik.Slp.UI.WinControls.ButtonEx();
            this.selectionListControl1 = new Teltavik.Slp.SlpClientTools.SelectionListControl();
            this.SuspendLayout();

            this.buttonLabProps.BackImage = null;
            this.buttonLabProps.ButtonType = (Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes) 97;
            this.buttonLabProps.Font = new System.Drawing.Font( "Microsoft Sans Serif", 9F );
            this.buttonLabProps.Image = ((System.Drawing.Image) (resources.GetObject( "buttonLabProps.Image" ) ));
            this.buttonLabProps.Location = new System.Drawing.Point( 212, 5 );
            this.buttonLabProps.Name = "buttonLabProps";
            this.buttonLabProps.Size = new System.Drawing.Size( 62, 30 );
            this.buttonLabProps.TabIndex = 1;
            this.buttonLabProps.Text = "Label Properties";
            this.buttonLabProps.UseVisualStyleBackColor = false;
            this.buttonLabProps.Click += new EventHandler( this.buttonLabProps_Click );
            //
            // selectionListControl1
            //
            this.selectionListControl1.BackColor = System.Drawing.Color.WhiteSmoke;
            this.selectionListControl1.DataTableId = ( (Teltavik.Slp.Setup.SlpDataTableId)( 177 ) );
            this.selectionListControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.selectionListControl1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);

            this.selectionListControl1.Location = new System.Drawing.Point( 0, 0 );
            this.selectionListControl1.Name = "selectionListControl1";
            this.selectionListControl1.Size = new System.Drawing.Size( 655, 444 );
            this.selectionListControl1.TabIndex = 2;
            //
            // SelectLabel
            //
            this.ClientSize = new System.Drawing.Size( 655, 444 );
            this.Controls.Add( this.buttonLabProps );
            this.Controls.Add( this.selectionListControl1 );
            this.Font = new System.Drawing.Font( "Tahoma", 9F );
            this.Icon = ( ( System.Drawing.Icon )( resources.GetObject( "$this.Icon" ) ) );
            this.Name = "SelectLabel";
            this.ShowInTaskbar = false;
            this.Text = "EditLabel";
            this.Load += new EventHandler( this.EditLabel_Load );
            this.ResumeLayout( false );

		}
		#endregion

		//Get columns about Idx, Valid, Unit, Printid
		private void GetColumnData()
		{
			selectionListControl1.m_aColumns.Add( new Teltavik.Slp.SlpClientTools.SelectionListCtrlColumn( 15, ResourceManage.GetString( "TitleNo" ) ) );
			selectionListControl1.m_aColumns.Add( new Teltavik.Slp.SlpClientTools.SelectionListCtrlColumn( 20, ResourceManage.GetString( "TitleValid" ) ) );
			selectionListControl1.m_aColumns.Add( new Teltavik.Slp.SlpClientTools.SelectionListCtrlColumn( 30, ResourceManage.GetString( "TitleUnit" ) ) );
			selectionListControl1.m_aColumns.Add( new Teltavik.Slp.SlpClientTools.SelectionListCtrlColumn( 30, ResourceManage.GetString( "TitlePrintId" ) ) );
		}

		//Gets items data about Idx, Valid, Unit, Printid
		private bool GetItemData( int nIdx, ref string[] aStrings, ref object listViewItemTag )
		{
			// The array needs one slot for each of the four columns added in GetColumnData; a
			// smaller array yields no row.
			if( aStrings.Length < 4 )
			{
				return false;
			}
			if( nIdx < m_LabelFormat.m_aUnits.Count )
			{
				SlpLabelUnit unit = (SlpLabelUnit)m_LabelFormat.m_aUnits[nIdx];
				// Either lookup can return null; the unit is still listed, with "Unknown" in that
				// column.
				SlpUnitType unitType = m_LabelFormat.m_LabelSetup.GetUnitType( unit.m_nUnitType );
				SlpPrintID printId = m_LabelFormat.m_LabelSetup.GetPrintId( unit.m_nPrintId );

				// Row numbers are 1-based: the unit at index 0 shows as "1".
				aStrings[0] = Convert.ToString( nIdx + 1 );
				aStrings[1] = unit.m_bIsValid.ToString();
				if( unitType == null )
				{
					aStrings[2] = "Unknown";
				}
				else
				{
					aStrings[2] = unitType.m_sName;
				}
				if( printId == null )
				{
					aStrings[3] = "Unknown";
				}
				else
				{
					aStrings[3] = printId.m_sName;
				}
				return true;
			}
			return false;
		}

		//Adds a label unit currently not allowed
		private bool DoAdd( ref int nIdx, ref bool bIsNew )
		{
			// Returns false unconditionally, so the list never gains a unit from here.
			return false;
		}

		//Edits a label unit
		private bool DoEdit( ref int nIdx, ref bool bIsNew )
		{
			//Check
			bIsNew = false;
			// bIsNew is set before the range check, so it is false even when the edit is rejected.
			if( nIdx < 0 || nIdx >= m_LabelFormat.m_aUnits.Count )
			{
				return false;
			}

			//Edit
			SlpLabelUnit unit = (SlpLabelUnit)m_LabelFormat.m_aUnits[nIdx];
			// Returns true only if the edit dialog closes with OK.
			return ShowDialog( unit );
		}


        //Deletes a label unit
        private bool DoDelete(int nIdx)
        {
            if (nIdx < m_LabelFormat.m_aUnits.Count)
            {
                // Only an OK answer removes the unit; any other answer leaves m_aUnits untouched.
                if (MessageBox.Show(ResourceManage.GetString("MsgAskDelItem"), SlpApp.theApp.sSoftName, MessageBoxButtons.OKCancel) != DialogResult.OK)
                {
                    return false;
                }

                m_LabelFormat.m_aUnits.RemoveAt(nIdx);
                return true;
            }
            return false;
        }

        private void DoSelect()
        {
            // Closes the modal dialog with OK; no unit is recorded as the selection.
            DialogResult = DialogResult.OK;
        }


        //Shows dialog
        private bool ShowDialog(SlpLabelUnit unit)
		{
            SlpUnitType unitType = m_LabelFormat.m_LabelSetup.GetUnitType(unit.m_nUnitType);
            SlpPrintID printId = m_LabelFormat.m_LabelSetup.GetPrintId(unit.m_nPrintId);

            // A unit whose type or print ID cannot be resolved opens no editor and reports
            // failure.
            if (unitType == null || printId == null)
            {
                return false;
            }

            EditLabelUnit newSlpLabelUnit = new EditLabelUnit();
            newSlpLabelUnit.m_SlpClient = m_SlpClient;
            newSlpLabelUnit.m_UnitType = unitType;
            newSlpLabelUnit.m_PrintID = printId;
            newSlpLabelUnit.m_Unit = unit;
            if (newSlpLabelUnit.ShowDialog() == DialogResult.OK)
            {
                return true;
            }

            return false;
        }

        //Shows label info
		private void EditLabel_Load( object sender, System.EventArgs e )
		{
            // Columns must exist before RefreshItems, because GetItemData fills four strings per
            // row.
            GetColumnData();
            selectionListControl1.RefreshItems();
		}

		private void buttonLabProps_Click( object sender, System.EventArgs e )
		{
		}

	}
}
