/*
 * Lists either default item types or print IDs, depending on the mode passed to the constructor,
 * and records the chosen one. In DefaultItemType mode each code in m_aDefaultItemTypes becomes a
 * row named after the first unit type in m_aUnitTypes with that default code. In PrintId mode each
 * entry of m_aPrintIDs becomes a row. Each row keeps its code as a second subitem, and
 * SelectPrintID parses it back into m_SelectedDefaultItemType or m_SelectedPrintID. The caller
 * fills the lists before showing the form.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Teltavik.Slp.Resource;
using Teltavik.Slp.Setup;
using Teltavik.Slp.SlpClientTools;
using Teltavik.Slp.Utils;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.UI.WinControls;


namespace Teltavik.Slp.SlpAdvanceTools
{
	public class SelectPrintId : FormEx
	{
		/// <summary>
		/// Chooses which list the load handler shows and which result field SelectPrintID fills.
		/// </summary>
		public enum SelectType : int
		{
			PrintId = 0,
			DefaultItemType = 1
		}

		private SelectType m_SelectType = SelectType.PrintId;

		public Teltavik.Slp.Setup.SlpArrayList m_aUnitTypes = null;
		/// <summary>
		/// Stays -1 until a default item type is chosen.
		/// </summary>
		public int m_SelectedDefaultItemType = -1;
		public Teltavik.Slp.ScaleDb.SlpPrintID m_SelectedPrintID = null;
		public System.Collections.ArrayList m_aDefaultItemTypes = new System.Collections.ArrayList();
		public System.Collections.ArrayList m_aPrintIDs = new System.Collections.ArrayList();

		private Teltavik.Slp.UI.WinControls.ButtonEx buttonCancel;
		private Teltavik.Slp.UI.WinControls.ButtonEx buttonSelect;
		private Teltavik.Slp.UI.WinControls.ListViewEx listPrintId;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.ComponentModel.Container components = null;

		
		public SelectPrintId( SelectType selType )
		{
			InitializeComponent();
			
			m_SelectType = selType;
			if( selType == SelectType.DefaultItemType )
			{
				this.Text = "SelectUnitType";
			}
			else
			{
				this.Text = "SelectPrintId";
			}
			ResourceManage.ChangeControlText( this.Controls );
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( SelectPrintId ) );
			this.buttonCancel = new Teltavik.Slp.UI.WinControls.ButtonEx();
			this.buttonSelect = new Teltavik.Slp.UI.WinControls.ButtonEx();
			this.listPrintId = new Teltavik.Slp.UI.WinControls.ListViewEx();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.SuspendLayout();
			//
			// buttonCancel
			//
			this.buttonCancel.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right ) ) );
			this.buttonCancel.BackImage = null;
			this.buttonCancel.ButtonType = ( (Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes)( 35 ) );
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Image = ( (System.Drawing.Image)( resources.GetObject( "buttonCancel.Image" ) ) );
			this.buttonCancel.Location = new System.Drawing.Point( 284, 46 );
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size( 62, 30 );
			this.buttonCancel.TabIndex = 5;
			this.buttonCancel.Text = "&Cancel";
			this.buttonCancel.UseVisualStyleBackColor = false;
			//
			// buttonSelect
			//
			this.buttonSelect.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right ) ) );
			this.buttonSelect.BackImage = null;
			this.buttonSelect.ButtonType = ( (Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes)( 159 ) );
			this.buttonSelect.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonSelect.Image = ( (System.Drawing.Image)( resources.GetObject( "buttonSelect.Image" ) ) );
			this.buttonSelect.Location = new System.Drawing.Point( 284, 10 );
			this.buttonSelect.Name = "buttonSelect";
			this.buttonSelect.Size = new System.Drawing.Size( 62, 30 );
			this.buttonSelect.TabIndex = 4;
			this.buttonSelect.Text = "&Select";
			this.buttonSelect.UseVisualStyleBackColor = false;
			this.buttonSelect.Click += new System.EventHandler( this.buttonSelect_Click );
			//
			// listPrintId
			//
			this.listPrintId.Anchor = ( ( (System.Windows.Forms.AnchorStyles)( ( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom )
				| System.Windows.Forms.AnchorStyles.Left )
				| System.Windows.Forms.AnchorStyles.Right ) ) ) );
			this.listPrintId.Columns.AddRange( new System.Windows.Forms.ColumnHeader[] {
																						   this.columnHeader1} );
			this.listPrintId.Font = new System.Drawing.Font( "Microsoft Sans Serif", 9F );
			this.listPrintId.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			this.listPrintId.HideSelection = false;
			this.listPrintId.Location = new System.Drawing.Point( 7, 10 );
			this.listPrintId.MultiSelect = false;
			this.listPrintId.Name = "listPrintId";
			this.listPrintId.Size = new System.Drawing.Size( 271, 345 );
			this.listPrintId.TabIndex = 0;
			this.listPrintId.UseCompatibleStateImageBehavior = false;
			this.listPrintId.View = System.Windows.Forms.View.Details;
			this.listPrintId.SelectedIndexChanged += new System.EventHandler( this.listPrintId_SelectedIndexChanged );
			this.listPrintId.DoubleClick += new System.EventHandler( this.listPrintId_DoubleClick );
			//
			// columnHeader1
			//
			this.columnHeader1.Width = 200;
			//
			// SelectPrintId
			//
			this.AcceptButton = this.buttonSelect;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size( 350, 363 );
			this.Controls.Add( this.listPrintId );
			this.Controls.Add( this.buttonCancel );
			this.Controls.Add( this.buttonSelect );
			this.Font = new System.Drawing.Font( "Tahoma", 9F );
			this.Icon = ( (System.Drawing.Icon)( resources.GetObject( "$this.Icon" ) ) );
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SelectPrintId";
			this.ShowInTaskbar = false;
			this.Text = "Select Print ID";
			this.Load += new System.EventHandler( this.SelectPrintId_Load );
			this.ResumeLayout( false );
		}
		#endregion

		//Shows items
		private void SelectPrintId_Load( object sender, System.EventArgs e )
		{
			//Init
			string[] aStrings = new string[2];
			listPrintId.Items.Clear();


			//Add strings
			if( m_SelectType == SelectType.DefaultItemType )
			{
				// Rows follow the order of the codes; a code with no matching unit type gets no
				// row, and break keeps only the first match.
				foreach( int unitTypeCode in m_aDefaultItemTypes )
				{
					foreach( SlpUnitType unitType in m_aUnitTypes )
					{
						if( unitType.m_nDefaultCode == unitTypeCode )
						{
							aStrings[0] = unitType.m_sChildName;
							// The code sits in a second subitem with no column header, so it is
							// not shown but SelectPrintID can read it back.
							aStrings[1] = unitTypeCode.ToString();
							ListViewItem newItem = new ListViewItem( aStrings );
							listPrintId.Items.Add( newItem );
							break;
						}
					}
				}
			}
			else
			{
				foreach( SlpPrintID printID in m_aPrintIDs )
				{
					aStrings[0] = printID.m_sName;
					aStrings[1] = printID.m_nPrintID.ToString();
					ListViewItem newItem = new ListViewItem( aStrings );
					listPrintId.Items.Add( newItem );
				}
			}

			//For moving default selected
			if( listPrintId.Items.Count > 0 )
			{
				// Preselecting the first row fires SelectedIndexChanged, which enables the Select
				// button.
				listPrintId.Items[0].Selected = true;
			}
		}

		//Selects item
		private void buttonSelect_Click( object sender, System.EventArgs e )
		{
			// buttonSelect has DialogResult OK, so the form closes with OK after this records the
			// choice.
			SelectPrintID();
		}

		//Checks if item of PrintID list is selectd
		private void listPrintId_SelectedIndexChanged( object sender, System.EventArgs e )
		{
			// Select is enabled only while a row is selected.
			buttonSelect.Enabled = ( listPrintId.SelectedItems.Count > 0 );
		}

		//Selects ItemType or PrintID
		private void listPrintId_DoubleClick( object sender, System.EventArgs e )
		{
			SelectPrintID();
			// Double-clicking closes the dialog with OK right after recording the clicked row.
			this.DialogResult = DialogResult.OK;
		}

		//Selects ItemType or PrintID
		private void SelectPrintID()
		{
			// With nothing selected, both result fields keep their earlier values.
			if( listPrintId.SelectedItems.Count == 0 )
			{
				return;
			}
			if( m_SelectType == SelectType.DefaultItemType )
			{
				m_SelectedDefaultItemType = Int32.Parse( listPrintId.SelectedItems[0].SubItems[1].Text );
			}
			else
			{
				int nPrintIdNo = Convert.ToInt32( listPrintId.SelectedItems[0].SubItems[1].Text );
				// The loop does not break, so if several print IDs share the number, the last one
				// wins.
				foreach( SlpPrintID printId in m_aPrintIDs )
				{
					if( printId.m_nPrintID == nPrintIdNo )
					{
						m_SelectedPrintID = printId;
					}
				}
			}
		}
	}
}
