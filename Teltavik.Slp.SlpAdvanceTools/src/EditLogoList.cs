/*
 * Shows the logos under a tree node as a scrollable list on the form, and prints the same list as
 * a report. Each Paint draws the logos straight onto the form. Their size is turned from printer
 * dots into screen pixels through the scale model's millimetre-per-dot factors. The first Paint
 * also records one text row and one resized image per logo, in two parallel lists. Print and Print
 * Preview bind those lists to a hidden grid, which DataGridViewPrinter draws page by page.
 * m_bufferTreeNode and m_nModel must be set before the form paints, and printing only has rows
 * after at least one paint.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Resources;
using System.IO;
using System.Data;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Text;
using System.Globalization;
using Teltavik.Slp.Utils;
using Teltavik.Slp.Setup;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.SlpClientTools;
using Teltavik.Slp.UI.WinControls;
using Teltavik.Slp.Resource;

namespace Teltavik.Slp.SlpAdvanceTools
{
	public class EditLogoList : Teltavik.Slp.UI.WinControls.FormEx
	{
		#region Private Members
		/// <summary>
		/// Holds the logo currently being drawn; DrawLogoList reassigns it for each child node.
		/// </summary>
		private SlpLogo m_SlpLogo = new SlpLogo();
		/// <summary>
		/// Byte length of the current logo's image data, filled through GetImageData's out
		/// parameter and shown as KB.
		/// </summary>
		private long m_nLogoLength= 0;
		private int m_nIsCompressData = 0;
		/// <summary>
		/// Refreshed from the label setup for m_nModel before each millimetre calculation, because
		/// XmmPerDot and YmmPerDot read it.
		/// </summary>
		private bool m_bIs12DotPrinter = false;
		private System.Windows.Forms.MainMenu mainMenu1;
		/// <summary>
		/// Node whose child nodes carry SlpLogo objects in their Tag. The caller must set it before
		/// the form paints.
		/// </summary>
		public System.Windows.Forms.TreeNode	m_bufferTreeNode = null;
		private DataGridViewPrinter MyDataGridViewPrinter;
		private System.Drawing.Printing.PrintDocument printDocument1;
		private Teltavik.Slp.UI.Menus.MenuItemEx menuFile;
		private Teltavik.Slp.UI.Menus.MenuItemEx menuPrintSetup;
		private Teltavik.Slp.UI.Menus.MenuItemEx menuPrintPreview;
		private Teltavik.Slp.UI.Menus.MenuItemEx menuPrint;
		private System.Windows.Forms.PrintPreviewDialog	printPreviewDialog1;
		private System.Windows.Forms.PageSetupDialog	pageSetupDialog1;
		/// <summary>
		/// Column captions in grid order: index 0 is the text column and index 1 the image column.
		/// </summary>
		private ArrayList m_aFieldNameList = new ArrayList();
		/// <summary>
		/// One ArrayList per logo row: the text cell, then a "@~@" marker plus row number that
		/// InitDataGridView replaces with the image.
		/// </summary>
		private ArrayList m_aDataList = new ArrayList();
		private System.Windows.Forms.ImageList imageList1;
		/// <summary>
		/// Paint runs many times, so the row and image lists are filled only while this is true, on
		/// the first paint.
		/// </summary>
		private bool m_bFirstDraw = true;

		private System.ComponentModel.IContainer components;
		/// <summary>
		/// en-US number format, so sizes always use a dot as decimal separator whatever the UI
		/// culture is.
		/// </summary>
		private NumberFormatInfo nfi = new CultureInfo("en-US", false).NumberFormat;
		private Font boldTimesFont = new Font("Arial", 10, FontStyle.Bold);
		private Font DetailFont = new Font("Arial", 10);
		private Font TitleFont = new Font("Arial", 20, FontStyle.Bold);
		/// <summary>
		/// Parallel to m_aDataList: entry k holds a one-element ArrayList with the PNG-free byte
		/// array of row k's resized logo, or null when the logo failed to decode.
		/// </summary>
		private ArrayList m_aImageList = new ArrayList();
		private System.Windows.Forms.DataGridView dataGridView1;
		/// <summary>
		/// Selects the millimetre-per-dot factors and the model name printed in the report title.
		/// </summary>
		public SlpScaleModel m_nModel;
		#endregion 变量定义
		#region Constructors/Destructor
		public EditLogoList()
		{
			//
			// Windows 窗体设计器支持所必需的
			//
			InitializeComponent();

            // Runs after InitializeComponent so the controls whose text it changes already exist.
            ResourceManage.ChangeControlText(Controls);
		}
		/// <summary>
		/// 清理所有正在使用的资源。
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose (disposing);
		}
		#region Component Designer generated code
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditLogoList));
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
			this.mainMenu1 = new System.Windows.Forms.MainMenu(this.components);
			this.menuFile = new Teltavik.Slp.UI.Menus.MenuItemEx();
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.menuPrintSetup = new Teltavik.Slp.UI.Menus.MenuItemEx();
			this.menuPrintPreview = new Teltavik.Slp.UI.Menus.MenuItemEx();
			this.menuPrint = new Teltavik.Slp.UI.Menus.MenuItemEx();
			this.printDocument1 = new System.Drawing.Printing.PrintDocument();
			this.printPreviewDialog1 = new System.Windows.Forms.PrintPreviewDialog();
			this.pageSetupDialog1 = new System.Windows.Forms.PageSetupDialog();
			this.dataGridView1 = new System.Windows.Forms.DataGridView();
			((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
			this.SuspendLayout();
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuFile});
			// 
			// menuFile
			// 
			this.menuFile.ClickHandler = null;
			this.menuFile.Icon = null;
			this.menuFile.IconTransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
			this.menuFile.ImageIndex = -1;
			this.menuFile.ImageList = this.imageList1;
			this.menuFile.Index = 0;
			this.menuFile.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuPrintSetup,
            this.menuPrintPreview,
            this.menuPrint});
			this.menuFile.Operation = null;
			this.menuFile.ShortcutText = "";
			this.menuFile.Text = "File";
			// 
			// imageList1
			// 
			this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
			this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
			this.imageList1.Images.SetKeyName(0, "");
			this.imageList1.Images.SetKeyName(1, "");
			this.imageList1.Images.SetKeyName(2, "");
			this.imageList1.Images.SetKeyName(3, "");
			this.imageList1.Images.SetKeyName(4, "");
			this.imageList1.Images.SetKeyName(5, "");
			this.imageList1.Images.SetKeyName(6, "");
			this.imageList1.Images.SetKeyName(7, "");
			this.imageList1.Images.SetKeyName(8, "");
			this.imageList1.Images.SetKeyName(9, "");
			this.imageList1.Images.SetKeyName(10, "");
			this.imageList1.Images.SetKeyName(11, "");
			this.imageList1.Images.SetKeyName(12, "");
			this.imageList1.Images.SetKeyName(13, "");
			this.imageList1.Images.SetKeyName(14, "");
			// 
			// menuPrintSetup
			// 
			this.menuPrintSetup.ClickHandler = null;
			this.menuPrintSetup.Icon = null;
			this.menuPrintSetup.IconTransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
			this.menuPrintSetup.ImageIndex = 11;
			this.menuPrintSetup.ImageList = this.imageList1;
			this.menuPrintSetup.Index = 0;
			this.menuPrintSetup.Operation = null;
			this.menuPrintSetup.ShortcutText = "";
			this.menuPrintSetup.Text = "Print Setup";
			this.menuPrintSetup.Click += new System.EventHandler(this.menuPrintSetup_Click);
			// 
			// menuPrintPreview
			// 
			this.menuPrintPreview.ClickHandler = null;
			this.menuPrintPreview.Icon = null;
			this.menuPrintPreview.IconTransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
			this.menuPrintPreview.ImageIndex = 10;
			this.menuPrintPreview.ImageList = this.imageList1;
			this.menuPrintPreview.Index = 1;
			this.menuPrintPreview.Operation = null;
			this.menuPrintPreview.ShortcutText = "";
			this.menuPrintPreview.Text = "Print Preview";
			this.menuPrintPreview.Click += new System.EventHandler(this.menuPrintPreview_Click);
			// 
			// menuPrint
			// 
			this.menuPrint.ClickHandler = null;
			this.menuPrint.Icon = null;
			this.menuPrint.IconTransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
			this.menuPrint.ImageIndex = 7;
			this.menuPrint.ImageList = this.imageList1;
			this.menuPrint.Index = 2;
			this.menuPrint.Operation = null;
			this.menuPrint.ShortcutText = "";
			this.menuPrint.Text = "Print";
			this.menuPrint.Click += new System.EventHandler(this.menuPrint_Click);
			// 
			// printDocument1
			// 
			this.printDocument1.PrintPage += new System.Drawing.Printing.PrintPageEventHandler(this.printDocument1_PrintPage);
			// 
			// printPreviewDialog1
			// 
			this.printPreviewDialog1.AutoScrollMargin = new System.Drawing.Size(0, 0);
			this.printPreviewDialog1.AutoScrollMinSize = new System.Drawing.Size(0, 0);
			this.printPreviewDialog1.ClientSize = new System.Drawing.Size(400, 300);
			this.printPreviewDialog1.Document = this.printDocument1;
			this.printPreviewDialog1.Enabled = true;
			this.printPreviewDialog1.Icon = ((System.Drawing.Icon)(resources.GetObject("printPreviewDialog1.Icon")));
			this.printPreviewDialog1.Name = "printPreviewDialog1";
			this.printPreviewDialog1.Visible = false;
			// 
			// dataGridView1
			// 
			this.dataGridView1.AllowUserToAddRows = false;
			this.dataGridView1.AllowUserToDeleteRows = false;
			this.dataGridView1.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
			this.dataGridView1.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCells;
			this.dataGridView1.BackgroundColor = System.Drawing.SystemColors.ControlLightLight;
			dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
			dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
			dataGridViewCellStyle1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
			dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
			dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
			dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
			this.dataGridView1.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
			this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dataGridView1.Location = new System.Drawing.Point(362, 125);
			this.dataGridView1.Name = "dataGridView1";
			this.dataGridView1.ReadOnly = true;
			this.dataGridView1.RowHeadersVisible = false;
			dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
			this.dataGridView1.RowsDefaultCellStyle = dataGridViewCellStyle2;
			this.dataGridView1.RowTemplate.Height = 21;
			this.dataGridView1.Size = new System.Drawing.Size(34, 22);
			this.dataGridView1.TabIndex = 0;
			this.dataGridView1.Visible = false;
			// 
			// EditLogoList
			// 
			this.AutoScroll = true;
			this.ClientSize = new System.Drawing.Size(692, 495);
			this.Controls.Add(this.dataGridView1);
			this.Font = new System.Drawing.Font("Tahoma", 9F);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Menu = this.mainMenu1;
			this.Name = "EditLogoList";
			this.ShowInTaskbar = false;
			this.Text = "EditLogoList";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.EditLogoList_Closing);
			this.Load += new System.EventHandler(this.EditLogoList_Load);
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.EditLogoList_Paint);
			((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion

		private void EditLogoList_Load(object sender, System.EventArgs e)
		{
			this.BackColor = Color.White;
			// Widens the window beyond the designer size to fit the 760-pixel-wide list.
			ClientSize = new Size(820, 495);
			m_aFieldNameList.Clear();
            // Column order must match InitDataGridView and InitPrintDocument, which both treat
            // column 1 as the image column.
            m_aFieldNameList.Add(ResourceManage.GetString("Logo Information"));
			m_aFieldNameList.Add(ResourceManage.GetString("Logo"));
		}

		private void EditLogoList_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			Graphics g	= e.Graphics;
			// AutoScrollPosition is negative once the form scrolls, so this offset lets
			// DrawLogoList work in document coordinates.
			Matrix m	= new Matrix(1,0,0,1,AutoScrollPosition.X,AutoScrollPosition.Y);
			g.Transform	= m;
			int height  = 60;
			// The list starts 60 pixels down, and the call returns the y where the last row ended.
			DrawLogoList(g, ref height);
			// Sets the scrollable extent from the drawn height, so the scrollbars track the number
			// of logos.
			AutoScrollMinSize = new Size(785, height + 10);
		}

		private void EditLogoList_Closing(object sender, CancelEventArgs e)
		{
		}
		#endregion // Constructor
		#region Private Methods
		/// <summary>
		/// True for the scale models whose X resolution is 0.125 mm per dot when no 12-dot printer
		/// applies.
		/// </summary>
		private bool IsEmzScale
		{
			get { return (m_nModel == SlpScaleModel.NCJ_AEMZ_300 || 
					m_nModel == SlpScaleModel.NCJ_HEMZ_300MP || m_nModel == SlpScaleModel.SLP_200_Series
					|| m_nModel == SlpScaleModel.SLP_220_Series || m_nModel == SlpScaleModel.NCJ_HEMZ_600MP
					|| m_nModel == SlpScaleModel.SLP_320_Series
					|| m_nModel == SlpScaleModel.SLP_300_Series
					|| m_nModel == SlpScaleModel.SLP_620_Series
					|| m_nModel == SlpScaleModel.SLP_PLUS_300_Series || m_nModel == SlpScaleModel.SLP_PLUS_200_Series); }
		}

		/// <summary>
		/// Horizontal millimetres per printer dot. The 12-dot models give 0.083 only when
		/// m_bIs12DotPrinter is set; otherwise EMZ models and NCJ_AEZ_400MP use 0.125, and any
		/// other model 0.135.
		/// </summary>
		private float XmmPerDot
		{
			get { 
				if ((m_nModel == SlpScaleModel.SLP_200_Series || m_nModel == SlpScaleModel.SLP_320_Series || m_nModel == SlpScaleModel.SLP_620_Series || m_nModel == SlpScaleModel.SLP_PLUS_300_Series || m_nModel == SlpScaleModel.SLP_PLUS_200_Series || m_nModel == SlpScaleModel.SLP_520_Series) && m_bIs12DotPrinter)
					return 0.083f;

				if (IsEmzScale)
					return 0.125F;	// EMZ is 200dpi

				return m_nModel == SlpScaleModel.NCJ_AEZ_400MP ? 0.125F : 0.135F;
			}
		}

		/// <summary>
		/// Vertical millimetres per dot, checked top-down so the first matching model wins. For
		/// example, SLP_320_Series gives 0.083 with a 12-dot printer and 0.125 without; an unlisted
		/// model falls through to 0.15.
		/// </summary>
		private float YmmPerDot
		{
			get { 
				if ((m_nModel == SlpScaleModel.SLP_200_Series || m_nModel == SlpScaleModel.SLP_320_Series || m_nModel == SlpScaleModel.SLP_620_Series || m_nModel == SlpScaleModel.SLP_PLUS_300_Series || m_nModel == SlpScaleModel.SLP_PLUS_200_Series || m_nModel == SlpScaleModel.SLP_520_Series) && m_bIs12DotPrinter)
					return 0.083f;
				
				if ((m_nModel == SlpScaleModel.SLP_320_Series || m_nModel == SlpScaleModel.SLP_620_Series || m_nModel == SlpScaleModel.SLP_PLUS_300_Series || m_nModel == SlpScaleModel.SLP_520_Series) && !m_bIs12DotPrinter)
					return 0.125f;

				if (m_nModel == SlpScaleModel.NCJ_HEMZ_300MP)
					return 0.1375f;

				if (m_nModel == SlpScaleModel.NCJ_AEMZ_300)
					return 0.141F;

				if (m_nModel == SlpScaleModel.SLP_220_Series || m_nModel == SlpScaleModel.SLP_200_Series)
					return 0.125F;

				if (m_nModel == SlpScaleModel.NCJ_AEZ_400MP)
					return 0.1375F;

				if (m_nModel == SlpScaleModel.NCJ_HEMZ_600MP)
					return 0.141f;

				return 0.15F;
			}
		}

		private void menuPrintSetup_Click(object sender, System.EventArgs e)
		{
			pageSetupDialog1.Document = printDocument1;
			pageSetupDialog1.ShowDialog();
			// Copies the dialog's page settings back to the document so that later previews and
			// prints use them.
			printDocument1.DefaultPageSettings = pageSetupDialog1.PageSettings;
		}

		private void menuPrintPreview_Click(object sender, System.EventArgs e)
		{
			// The grid and printer are rebuilt on each call from the lists collected during the
			// first paint.
			InitDataGridView();
			this.InitPrintDocument();
			printPreviewDialog1.WindowState = FormWindowState.Maximized;
			printPreviewDialog1.PrintPreviewControl.Zoom = 1;
			// Finds the preview dialog's built-in toolbar by name and hides its print button; if
			// the lookup fails, the toolbar is left unchanged.
			ToolStrip toolStrip = printPreviewDialog1.Controls["toolStrip1"] as ToolStrip;
			if (toolStrip != null)
			{
				toolStrip.Items["printToolStripButton"].Visible = false;
			}
			printPreviewDialog1.ShowDialog();
		}

		private void menuPrint_Click(object sender, System.EventArgs e)
		{
			InitDataGridView();
			this.InitPrintDocument();
			printDocument1.Print();
		}

		private void printDocument1_PrintPage(object sender, System.Drawing.Printing.PrintPageEventArgs e)
		{
			// DataGridViewPrinter returns true while rows remain, so the print job requests
			// another page.
			if(MyDataGridViewPrinter.DrawDataGridView(e.Graphics))
			{
				e.HasMorePages = true;
			}
		}
		#endregion
		#region 打印数据
		private string GetDbPathString()
		{
			// Uses the first database definition, at index 0, for the file line of the header.
			SlpDbDef def = SlpApp.theApp.theSetup.m_dbSettings.GetDbDef(0);
			if(def != null)
			{
                return ResourceManage.GetString("File") + ": " + def.m_sDbName;
			}
			else
			{
                return ResourceManage.GetString("File") + ": " + ResourceManage.GetString("Unknow");
			}
		}

		private void DrawLogoList(Graphics g, ref int y)
		{
			int X			= 160;
			int nWidth		= 0;
			int nHeight		= 0;
			double nWidthByMM	= 0;
			double nHeightByMM	= 0;
			double nKByte		= 0;
			nfi.NumberDecimalDigits = 2;
			SizeF size = g.MeasureString("1", DetailFont);
			// The cast binds before the multiply. For example, a line height of 15.3 becomes 16,
			// then 96: room for the six text lines of a row.
			int nTitleHeight = (int)(size.Height+0.9)*6;
			int nRectHeight = 0;
			bool bError = false;
			int nRowNo = 0;
			g.DrawString(ResourceManage.GetString("MsgLogoListTitle"), TitleFont, Brushes.Black, 320, 20);
			g.DrawString(GetDbPathString(), DetailFont, Brushes.Black, new Point(20, y));
			y += 15;
			g.DrawString(ResourceManage.GetString("Date") + " :" + DateTime.Now.ToLongDateString(), DetailFont, Brushes.Black, new Point(20, y));
			y += 25;
			for (int j = 0; j < m_bufferTreeNode.GetNodeCount(false); j++)
			{
				if(m_bufferTreeNode.Nodes[j].Tag != null && m_bufferTreeNode.Nodes[j].Tag is SlpLogo)
				{
					bool bIsNormalLogo = true;
					m_SlpLogo = (SlpLogo) m_bufferTreeNode.Nodes[j].Tag;
					MemoryStream m = null;
					string strSizeMM = "";
					string strSizeDot = "";
					string strLogSize = "";
					try
					{
						// GetImageData also fills m_nLogoLength. The stream is kept open so the
						// image can be decoded a second time below.
						m = new MemoryStream(m_SlpLogo.GetImageData(out m_nLogoLength, out m_nIsCompressData));
						using (Bitmap b = (Bitmap) Image.FromStream(m))
						{
							nWidth= b.Size.Width;
							nHeight= b.Size.Height;	// 图像原来高度
						}
					}
					catch
					{
						bError = true;
						bIsNormalLogo = false;
					}
					if (bIsNormalLogo)
					{
						// For example, 3072 bytes gives 3.00 KB once formatted with two decimals.
						nKByte= m_nLogoLength / 1024.0;
						// Images of 1×1 dot or smaller still get a size in dots, but an empty
						// millimetre text.
						if (nWidth <= 1 && nHeight <= 1)
						{
							// m_bIs12DotPrinter must be refreshed before XmmPerDot and YmmPerDot
							// are read.
							m_bIs12DotPrinter = SlpApp.theApp.theSetup.m_LabelFormatSetup.GetSetupForScale(m_nModel).m_bIs12DotPrinter;
							nWidthByMM = nWidth * XmmPerDot;
							nHeightByMM = nHeight * YmmPerDot;
							strSizeMM = "";
						}
						else
						{
							// 计算mm大小
							SlpSetupLabel setup = SlpApp.theApp.theSetup.m_LabelFormatSetup.GetSetupForScale(m_nModel);
							m_bIs12DotPrinter = setup.m_bIs12DotPrinter;
							// For example, 400 dots at 0.125 mm per dot gives 50.00 mm.
							nWidthByMM = nWidth * XmmPerDot;
							nHeightByMM = nHeight * YmmPerDot;
							strSizeMM = string.Format("{0}", nWidthByMM.ToString("N", nfi)) + " x " + 
								string.Format("{0}", nHeightByMM.ToString("N", nfi)) + "mm";
						}
						strSizeDot = nWidth.ToString() + " x " + nHeight.ToString() + " dots";
						strLogSize = string.Format("{0}", nKByte.ToString("N", nfi)) + " KB";
						// The first decode read the stream to its end, so it is rewound before the
						// image is decoded again.
						m.Position = 0;
						using (Image image = Image.FromStream(m))
						{
							// Millimetres become 96-dpi screen pixels: 50 mm / 25.4 × 96 = 188.98,
							// rounded up to 189.
							nWidth = (int)Math.Ceiling(nWidthByMM / 25.4 * 96.0);
							nHeight = (int)Math.Ceiling(nHeightByMM / 25.4 * 96.0);
							g.InterpolationMode = InterpolationMode.HighQualityBicubic;
							// Centres the image on x = 510, the middle of the right-hand box from
							// 260 to 760. A 189-pixel-wide logo starts at 160 + 255 = 415.
							g.DrawImage(image, X+(700 - nWidth)/2, y+10, nWidth, nHeight); // 打印Logo
							if (m_bFirstDraw)
							{
								ArrayList array = new ArrayList();
								// The stored copy is redrawn at the screen pixel size, so the
								// printed report uses the same scaled size as the form.
								using (Image imageNew = new Bitmap(nWidth, nHeight))
								{
									using (Graphics gg = Graphics.FromImage(imageNew))
									{
										gg.InterpolationMode = InterpolationMode.HighQualityBicubic;
										gg.DrawImage(image, 0, 0, nWidth, nHeight);
									}
									ImageConverter converter = new ImageConverter();
									byte[] buffer = (byte[])converter.ConvertTo(imageNew, typeof(byte[]));
									array.Add(buffer);
									m_aImageList.Add(array);
								}
							}
						}
					}
					g.DrawString("Logo " + m_SlpLogo.m_nLogoNo.ToString(), boldTimesFont, Brushes.Black, new Point(20, y+10));
					g.DrawString(m_SlpLogo.m_sLogoName, DetailFont, Brushes.Black, new RectangleF(20, y+25, 240, 30));
					if (bIsNormalLogo)
					{
						g.DrawString(strSizeMM, DetailFont, Brushes.Black, new Point(20, y+55));
						g.DrawString(strSizeDot, DetailFont, Brushes.Black, new Point(20, y+70));
						g.DrawString(strLogSize, DetailFont, Brushes.Black, new Point(20, y+85));
					}
					// The row is as tall as the taller of the text block and the drawn image plus
					// a margin. For example, text 96 against image 189 gives 209.
					if (nTitleHeight > nHeight)
					{
						nRectHeight = nTitleHeight + 5;
					}
					else
					{
						nRectHeight = nHeight+20;
					}
					using (Pen pen = new Pen(Color.Black, 1))
					{
						RectangleF[] rects = new RectangleF[2]{
																  new RectangleF(10, y, 250, nRectHeight),
																  new RectangleF(260, y, 500, nRectHeight)};
						g.DrawRectangles(pen, rects);
					}
					y += nRectHeight;
					nRowNo++;
					if (m_bFirstDraw)
					{
						// A logo that did not decode keeps its place in m_aImageList with no image, so
						// rows and images stay paired and that row shows no logo.
						if (!bIsNormalLogo)
						{
							// A logo that failed to decode gets a null entry here, so m_aImageList
							// stays index-aligned with m_aDataList.
							ArrayList placeholder = new ArrayList();
							placeholder.Add(null);
							m_aImageList.Add(placeholder);
						}
						ArrayList list = new ArrayList();
						list.Add("Logo " + m_SlpLogo.m_nLogoNo.ToString() + "\r\n" + m_SlpLogo.m_sLogoName + "\r\n" + strSizeMM + "\r\n" + strSizeDot + "\r\n" + strLogSize);
						// Marker that InitDataGridView recognises by its "@~@" prefix and replaces
						// with the row's image.
						list.Add("@~@" + nRowNo.ToString());
						m_aDataList.Add(list);
					}
				}
			}
			bool bFirstDraw = m_bFirstDraw;
			m_bFirstDraw = false;
			// The warning appears only once, on the first paint, not on every repaint.
			if (bError && bFirstDraw)
			{
				MessageBox.Show(ResourceManage.GetString("The logo list contains one or more invalid logos. Delete them and add correct logo again."),
					SlpApp.theApp.sSoftName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}

		private void InitPrintDocument()
		{
			printDocument1.DocumentName = "Customers Report";
			// Margins are in hundredths of an inch, so half an inch on each side and 0.7 inch at
			// the bottom.
			printDocument1.DefaultPageSettings.Margins = new Margins(50, 50, 50, 70);
			string strTitle = string.Format("{0}\r\n{1}: {2}", ResourceManage.GetString("MsgLogoListTitle"),
				ResourceManage.GetString("Scale Model"), Teltavik.Slp.Utils.SlpUtils.GetScaleModelName(m_nModel));
			MyDataGridViewPrinter = new DataGridViewPrinter(dataGridView1, printDocument1, 
				false, true, strTitle, SlpUtils.GetReportFont(12, FontStyle.Bold, GraphicsUnit.Point),
				Color.Black, true);
			MyDataGridViewPrinter.m_bIsImage = true;
			MyDataGridViewPrinter.m_aImageList = m_aImageList;
			// Tells the printer to draw images from m_aImageList in column 1, matching the image
			// column of the grid.
			MyDataGridViewPrinter.m_nImageCol = 1;
		}

		private void InitDataGridView()
		{
			DataTable dt = new DataTable();
			int i;
			for (i = 0; i<m_aFieldNameList.Count; i++)
			{
				DataColumn colId;
				if (i == 1)
				{
					// Column 1 holds Image values; every other column holds strings.
					colId = new DataColumn(m_aFieldNameList[i].ToString(), typeof(Image));
				}
				else
				{
					colId = new DataColumn(m_aFieldNameList[i].ToString(), typeof(string));
				}
				dt.Columns.Add(colId);
			}
			// Indexes m_aImageList in step with the rows, so row k takes image entry k.
			int image = 0;
			foreach (ArrayList array in m_aDataList)
			{
				DataRow row = dt.NewRow();
				for (i = 0; i < array.Count;i++)
				{
					// A cell is treated as an image only when images exist and its text starts
					// with "@~@" followed by at least one character.
					if (m_aImageList != null && m_aImageList.Count > 0 && 
						array[i].ToString().Length > 3 && array[i].ToString().Substring(0, 3) == "@~@")
					{
						ArrayList list = (ArrayList)m_aImageList[image];
						byte[] buffer = (byte[])list[0];
						row[i] = GetImageFromBytes(buffer);
					}
					else
					{
						row[i] = array[i].ToString();
					}
				}
				// Advances once per row, even for rows without a marker, to keep rows and images
				// paired.
				image++;
				dt.Rows.Add(row);
			}
			// Binding the DataTable creates the grid's columns, so column alignment can only be
			// set after this line.
			this.dataGridView1.DataSource = dt;
			for (i = 0; i < this.dataGridView1.Columns.Count; i++)
			{
				if (i == 1)
				{
					dataGridView1.Columns[i].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
				}
				else
				{
					dataGridView1.Columns[i].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
				}
			}
		}
		private Image GetImageFromBytes(byte[] bytes)
		{
			MemoryStream stream = null;
			try
			{
				stream = new MemoryStream(bytes);
				// Image.FromStream needs its stream for the image's whole lifetime. Copying into a
				// new Bitmap lets the stream be closed in the finally block.
				using (Image img = Image.FromStream(stream))
				{
					return new Bitmap(img);
				}
			}
			catch
			{
				// A null buffer (a logo that failed to decode) or bytes that cannot be decoded
				// give a null image.
				return null;
			}
			finally
			{
				if (stream != null)
				{
					stream.Close();
				}
			}
		}
		#endregion
	}
}
