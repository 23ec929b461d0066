/*
 * Lets the user manage the background bitmaps held in m_Library.m_aBkgBmps and pick one, reporting
 * its logo number in m_nBkgBmpNo. The constructor hands a SelectionListControl callbacks for row
 * text, add, edit, delete, cancel, select and selection change, so the list drives every change.
 * Add and edit both pass through InsertBkgBmp, which reads an image file, turns it into bytes,
 * compresses only BMP sources and stores an SlpLogo with a type code. On load the entry whose logo
 * number equals m_nBkgBmpNo is preselected. The preview panel paints the entry at m_nSelIdx,
 * decompressing type 1 data first. m_Library must be set before the form loads, because loading
 * and every callback read it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Teltavik.Slp.Resource;
using Teltavik.Slp.Setup;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.SlpClientTools;
using Teltavik.Slp.Utils;
using Teltavik.Slp.AppLogic;
using Teltavik.Slp.UI.WinControls;

namespace Teltavik.Slp.SlpAdvanceTools
{
	public class SelectBkgBmp : FormEx
	{
		/// <summary>
		/// Logo number of the chosen background: read on load to preselect a row, overwritten by
		/// DoSelect; -1 matches no entry.
		/// </summary>
		public int m_nBkgBmpNo = -1;
		/// <summary>
		/// Library whose m_aBkgBmps list is edited in place; add, edit and delete also set its
		/// m_bIsBkgBmpModified flag.
		/// </summary>
		public SlpConfigLibrary m_Library = null;
		public SlpClient m_SlpClient = null;
		private Panel panelPreview; //For format preview
		/// <summary>
		/// Index into m_aBkgBmps that panelPreview paints; any value outside the list leaves the
		/// panel blank.
		/// </summary>
		private int m_nSelIdx = -1; //For preview to know that the index of current selected bmp
		private SlpClientTools.SelectionListControl selectionList;
		private Container components = null;

		public SelectBkgBmp()
		{
			InitializeComponent();

			ResourceManage.ChangeControlText( this.Controls );

			// Adds the name and size columns; GetItemData fills one string per column in the same
			// order.
			this.GetColumnData();

			selectionList.m_nSelectMode = SelectionListMode.YESNOCANCEL;
			selectionList.GetItemData = new SelectionListControl.GetItemDataDelegate( this.GetItemData );
			selectionList.DoAdd = new SelectionListControl.DoAddDelegate( this.DoAdd );
			selectionList.DoEdit = new SelectionListControl.DoEditDelegate( this.DoEdit );
			selectionList.DoDelete = new SelectionListControl.DoDeleteDelegate( this.DoDelete );
			selectionList.DoCancel = new SelectionListControl.DoCancelDelegate( this.DoClose );
			selectionList.DoSelect = new SelectionListControl.DoSelectDelegate( this.DoSelect );
			selectionList.DoSelectedIndexChanged = new SelectionListControl.DoSelectedIndexChangedDelegate( this.DoSelectedIndexChanged );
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( SelectBkgBmp ) );
			this.panelPreview = new System.Windows.Forms.Panel();
			this.selectionList = new Teltavik.Slp.SlpClientTools.SelectionListControl();
			this.SuspendLayout();
			//
			// panelPreview
			//
			this.panelPreview.BackColor = System.Drawing.Color.WhiteSmoke;
			this.panelPreview.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.panelPreview.Font = new System.Drawing.Font( "Microsoft Sans Serif", 9F );
			this.panelPreview.Location = new System.Drawing.Point( 6, 13 );
			this.panelPreview.Name = "panelPreview";
			this.panelPreview.Size = new System.Drawing.Size( 200, 216 );
			this.panelPreview.TabIndex = 1;
			this.panelPreview.Paint += new System.Windows.Forms.PaintEventHandler( this.panelPreview_Paint );
			//
			// selectionList
			//
			this.selectionList.BackColor = System.Drawing.Color.WhiteSmoke;
			this.selectionList.DataTableId = ( (Teltavik.Slp.Setup.SlpDataTableId)( 177 ) );
			this.selectionList.Font = new System.Drawing.Font( "Microsoft Sans Serif", 9F );
			this.selectionList.Location = new System.Drawing.Point( 212, 13 );
			this.selectionList.Name = "selectionList";
			this.selectionList.Size = new System.Drawing.Size( 309, 224 );
			this.selectionList.TabIndex = 2;
			//
			// SelectBkgBmp
			//
			this.ClientSize = new System.Drawing.Size( 519, 234 );
			this.Controls.Add( this.selectionList );
			this.Controls.Add( this.panelPreview );
			this.Font = new System.Drawing.Font( "Tahoma", 9F );
			this.Icon = ( ( System.Drawing.Icon )( resources.GetObject( "$this.Icon" ) ) );
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SelectBkgBmp";
			this.ShowInTaskbar = false;
			this.Text = "SelectBkgBmp";
			this.Load += new System.EventHandler( this.SelectBkgBmp_Load );
			this.ResumeLayout( false );

		}
		#endregion

		//Store logo into the communications memory
		//nIdx: <0 - indicate to add logo; otherwise, nIdx indicate to edit logo
		private int InsertBkgBmp( int nIdx, string sPath )
		{
			// Type code stored in m_nIsCompressData: 1 for BMP, 2 for JPEG, 3 for GIF; the paint
			// handler decompresses only type 1.
			int type = 0;
			bool bIsCompress = true;

			string sFileExt = SlpUtils.GetFileExtFromPath( sPath );
			// Upper-casing makes the test case-insensitive, so "a.jpg" and "A.JPG" both give type
			// 2.
			sFileExt = sFileExt.ToUpper();
			if( sFileExt == "JPEG" || sFileExt == "JPG" )
			{
				type = 2;
				bIsCompress = false;
			}
			else if( sFileExt == "GIF" )
			{
				type = 3;
				bIsCompress = false;
			}
			else if( sFileExt == "BMP" )
			{
				type = 1;
				bIsCompress = true;
			}
			else
			{
				// Other extensions return -1 without decoding the file or touching the library;
				// DoAdd treats a negative result as failure.
				return -1;
			}

			// The file is decoded once its extension is accepted, so an unreadable image throws
			// here even for a supported extension.
			Image image = new Bitmap( sPath );

			// The decoded image is saved in BMP format to memory, read back as an Image and
			// converted to a byte array.
			MemoryStream ms = new MemoryStream();
			image.Save( ms, System.Drawing.Imaging.ImageFormat.Bmp );
			ImageConverter ic = new ImageConverter();
			// The one-byte starting value of imageBuffer only supplies the byte[] target type to
			// ConvertTo; both arrays are replaced below.
			byte[] imageBuffer = new byte[1];
			byte[] compressBuffer = new byte[1];
			imageBuffer = (byte[])ic.ConvertTo( System.Drawing.Image.FromStream( ms ), imageBuffer.GetType() );
			if( bIsCompress )
			{
				compressBuffer = SlpUtils.CompressBitmap( imageBuffer );
			}
			else
			{
				compressBuffer = imageBuffer;
			}

			SlpLogo aLogo = new SlpLogo();
			aLogo.m_nIsCompressData = type;
			aLogo.m_aLogoImage = compressBuffer;
			// The length is that of the stored bytes, so for BMP it is the compressed size shown
			// in the size column.
			aLogo.m_nLogoLength = compressBuffer.Length;
			aLogo.m_sLogoName = SlpUtils.GetFileNameFromPath( sPath );

			if( nIdx >= 0 ) //for Edit
			{
				// Editing replaces the entry in place but keeps its logo number, so m_nBkgBmpNo
				// still finds it.
				SlpLogo oldLogo = (SlpLogo)m_Library.m_aBkgBmps[nIdx];
				aLogo.m_nLogoNo = oldLogo.m_nLogoNo;
				m_Library.m_aBkgBmps[nIdx] = aLogo;
			}
			else  //for Add
			{
				//NOTE: each LogoNo will more than 0 and individual.
				aLogo.m_nLogoNo = 1; //from begin is 1
				// Finds the smallest unused positive logo number. Each hit bumps the candidate and
				// stops the scan, and the while loop rescans from the start. Example: with numbers
				// 1, 2, 4 in use, 1 hits and becomes 2, 2 hits and becomes 3, 3 scans clean, so
				// the result is 3.
				int j;
				bool bIsFind = false;
				while( !bIsFind )
				{
					bIsFind = true;
					for( j = 0; j < m_Library.m_aBkgBmps.Count && bIsFind; j++ )
					{
						if( ((SlpLogo)m_Library.m_aBkgBmps[j]).m_nLogoNo == aLogo.m_nLogoNo ) //nLogNo is used
						{
							aLogo.m_nLogoNo++; //find next
							bIsFind = false;
						}
					}
				}
				// The new logo is appended, so its index equals the count before Add and is
				// returned to the list control.
				nIdx = m_Library.m_aBkgBmps.Count;
				m_Library.m_aBkgBmps.Add( aLogo );
			}
			m_Library.m_bIsBkgBmpModified = true;

			return nIdx;
		}
		
		//Sets colunms info for showing
		private void GetColumnData()
		{
			selectionList.m_aColumns.Add( new SelectionListCtrlColumn( 60, ResourceManage.GetString( "TitleName" ) ) );
			selectionList.m_aColumns.Add( new SelectionListCtrlColumn( 30, ResourceManage.GetString( "TitleSize" ) ) );
		}
		
		//Gets the items' messages
		private bool GetItemData( int nIdx, ref string[] aStrings, ref object listViewItemTag )
		{
			if( nIdx < m_Library.m_aBkgBmps.Count )
			{
				SlpLogo aLogo = (SlpLogo)m_Library.m_aBkgBmps[nIdx];
				aStrings[0] = aLogo.m_sLogoName;
				// Sizes use 1000 bytes per KB, with three-digit zero padding on the remainder:
				// 12345 bytes shows "12.345KB", and 999 shows "0.999KB".
				aStrings[1] = string.Format( "{0}.{1:000}KB", aLogo.m_nLogoLength / 1000, aLogo.m_nLogoLength % 1000 );

				return true;
			}
			return false;
		}

		//Adds a logo
		private bool DoAdd( ref int nIdx, ref bool bIsNew )
		{
			OpenFileDialog dlg = new OpenFileDialog();
			dlg.Filter = "BMP files (*.bmp)|*.bmp|JPEG files (*.jpg)|*.jpg|GIF files (*.gif)|*.gif|All files (*.*)|*.*";
			// Cancelling the file dialog returns false and leaves nIdx and bIsNew unchanged.
			if( dlg.ShowDialog() != DialogResult.OK )
			{
				return false;
			}
			
			//Add logo
			int nLogoIdx = InsertBkgBmp( -1, dlg.FileName );
			// A negative index means the extension was rejected and nothing was added.
			if( nLogoIdx < 0 )
			{
				return false;
			}
			nIdx = nLogoIdx;
			bIsNew = true;
			
			return true;
		}

		//Edits a logo
		private bool DoEdit( ref int nIdx, ref bool bIsNew )
		{
			if( nIdx >= m_Library.m_aBkgBmps.Count )
			{
				return false;
			}
			
			OpenFileDialog dlg = new OpenFileDialog();
			dlg.Filter = "BMP files (*.bmp)|*.bmp|JPEG files (*.jpg)|*.jpg|GIF files (*.gif)|*.gif|All files (*.*)|*.*";
			if( dlg.ShowDialog() != DialogResult.OK )
			{
				return false;
			}
			
			//Edit logo
			InsertBkgBmp( nIdx, dlg.FileName );
			bIsNew = false;
			
			return true;
		}

		//Deletes a Logo
		private bool DoDelete( int nIdx )
		{
			//Confirm to user
			if( nIdx >= m_Library.m_aBkgBmps.Count )
			{
				return false;
			}
			// Removal needs the user's OK; Cancel leaves the list and the modified flag unchanged.
			if( MessageBox.Show( this, ResourceManage.GetString( "MsgConfirmToDelete" ),
				SlpApp.theApp.sSoftName, MessageBoxButtons.OKCancel ) != DialogResult.OK )
			{
				return false;
			}

			//Delete logo
			m_Library.m_aBkgBmps.RemoveAt( nIdx );
			m_Library.m_bIsBkgBmpModified = true;
			return true;
		}

		//Closes dialog
		private void DoClose()
		{
			this.Close();
		}

		//Selects a logo
		private void DoSelect()
		{
			// With no valid selection m_nBkgBmpNo keeps its previous value, yet the dialog still
			// closes with OK.
			if( selectionList.m_nSelectionIdx >= 0 && selectionList.m_nSelectionIdx <= m_Library.m_aBkgBmps.Count )
			{
				//Get logo
				SlpLogo logo = (SlpLogo)m_Library.m_aBkgBmps[selectionList.m_nSelectionIdx];
				// Stores the logo number, not the row index; SelectBkgBmp_Load maps the number
				// back to an index.
				m_nBkgBmpNo = logo.m_nLogoNo;
			}

			//Close
			this.DialogResult = DialogResult.OK;
		}
		
		//Sets index for previewing
		private void DoSelectedIndexChanged( int nIdx )
		{
			m_nSelIdx = nIdx;
			// Invalidate makes panelPreview repaint with the newly selected index.
			panelPreview.Invalidate();
		}

		private void SelectBkgBmp_Load( object sender, System.EventArgs e )
		{
			// The designer's table id is replaced by Logos before the list refreshes its buttons
			// and items.
			this.selectionList.DataTableId = SlpDataTableId.Logos;
			this.selectionList.m_SlpClient = m_SlpClient;

			//Init
			selectionList.RefeshBtEnable();
			selectionList.RefreshItems();

			//For display preview
			m_nSelIdx = -1;
			// Stops at the first entry with a matching logo number; if none matches, for example
			// when m_nBkgBmpNo is -1, no row is selected and the preview stays blank.
			for( int i = 0; i < m_Library.m_aBkgBmps.Count && m_nSelIdx < 0; i++ )
			{
				if( ((SlpLogo)m_Library.m_aBkgBmps[i]).m_nLogoNo == m_nBkgBmpNo )
				{
					m_nSelIdx = (int)i;
				}
			}
			if( m_nSelIdx >= 0 )
			{
				selectionList.SelectItem( m_nSelIdx );
			}
		}

		//Paints panelPreview
		private void panelPreview_Paint( object sender, System.Windows.Forms.PaintEventArgs e )
		{
			//Display the content
			if( m_nSelIdx >= 0 && m_nSelIdx < m_Library.m_aBkgBmps.Count )
			{
				SlpLogo image = (SlpLogo)m_Library.m_aBkgBmps[m_nSelIdx];
				if( image != null )
				{
					//Decompress logo
					int type = image.m_nIsCompressData;
					byte[] decompressBuffer = new byte[1];
					// Only BMP data was compressed on insert, so JPEG and GIF bytes are decoded as
					// stored.
					if( type == 1 )
					{
						decompressBuffer = SlpUtils.DecompressBitmap( image.m_aLogoImage );
					}
					else
					{
						decompressBuffer = image.m_aLogoImage;
					}

					Image logo = Image.FromStream( new System.IO.MemoryStream( decompressBuffer ) );
					// The image is stretched to the panel less a one-pixel margin on each side:
					// the 200x216 panel gives a 198x214 area at (1,1).
					RectangleF dstRect = new RectangleF( 1, 1, panelPreview.Size.Width - 2, panelPreview.Size.Height - 2 );
					e.Graphics.DrawImage( logo, dstRect );
				}
			}
		}
	}
}
