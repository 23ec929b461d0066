/*
 * Previews, prints and exports a report described by an XML data file. Setting XmlData loads the
 * file into memory, and Load then deletes the file. Preview draws one page at a time. After each
 * draw it records where the table stopped, and the Next button stores that value in counterData as
 * the start row of the following page. Printing resets its own counters and draws pages until the
 * last element reports nothing more to draw. Page setup comes from pageSetupDialog, and each
 * render or print builds a new PrintDocument from it. pagePreview and pagePrint are static, so
 * they are shared by every instance of the form.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Printing;
using System.Xml;
using System.IO;
using System.Management;
using Teltavik.Slp.Resource;
using Teltavik.Slp.UI.WinControls;
using Teltavik.Slp.Utils;



namespace Teltavik.Slp.SlpClientTools
{
	/// <summary>
	/// PreviewControl のサマリ説明です。
	/// </summary>
	public class PreviewControl : FormEx
	{
		private  ButtonEx buttonPrev;
		private  ButtonEx buttonNext;
		private  ButtonEx buttonPrint;
		private  ButtonEx buttonExport;
		private  ButtonEx buttonClose;
		private  System.Drawing.Printing.PrintDocument printDocument;
		private  System.Windows.Forms.PrintPreviewControl printPreviewControl;
		private  System.Windows.Forms.PageSetupDialog pageSetupDialog;
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// This is the one-based page shown in preview. It also serves as the index into
		/// counterData.
		/// </summary>
		public  static int pagePreview = 1;
		/// <summary>
		/// This is the page number printed in the footer during DoPrint, which resets it to 1.
		/// </summary>
		public  static int pagePrint = 1;
	
		//カードフォーマットファイル名
		private string xmlFormat  ="";
		//プリントデータテンポラリファイル名
		private string xmlData = "";
		/// <summary>
		/// Both page handlers read the children of its "root" element.
		/// </summary>
		private XmlDocument dataXml = new XmlDocument();
		/// <summary>
		/// Next sets this to false and the preview's Paint event sets it back to true. Clicks that
		/// arrive before the preview repaints are therefore ignored.
		/// </summary>
		private bool m_bIsVisible = true;

		//エキスポートデータ項目格納配列
		private ArrayList fieldNames = null;
		//エキスポートデータレコード格納配列
		private ArrayList records = null;
		public  int imageCol;
		/// <summary>
		/// Every parsed element receives this. When it is non-null, Load hides the export button.
		/// </summary>
		public  ArrayList imageData;

		/// <summary>
		/// DoPrint sets this, so that only the first page of a print run forces the table to start
		/// at row 0.
		/// </summary>
		private bool bFirstPage;
		/// <summary>
		/// The index is the preview page number and the value is the table row count that page
		/// starts from.
		/// </summary>
		private ArrayList counterData;
		/// <summary>
		/// This holds the table's MyCount after the last preview draw that reported more data.
		/// </summary>
		private int nCurrentCount;
		#region プロパティ

		public string XmlData
		{
			get { return xmlData;}
			// The file is read at once, so a missing or malformed file throws here. It must be set
			// before the form loads, because Load deletes the file.
			set 
			{ 
				xmlData = value; 
				dataXml.Load(xmlData);
			}
		}
		
		public ArrayList FieldNames
		{
			set { this.fieldNames = value; }
		}
			
		public ArrayList Records
		{
			set { this.records = value; }
		}
		
		public string XmlFormat
		{
			get{return xmlFormat;}
			set{xmlFormat=value;}
		}
			
		#endregion
		public PreviewControl()
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();

			// The control texts can only be translated after InitializeComponent has created the
			// controls.
			ResourceManage.ChangeControlText(this.Controls);
		}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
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
		/// デザイナサポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PreviewControl));
			this.printPreviewControl = new System.Windows.Forms.PrintPreviewControl();
			this.printDocument = new System.Drawing.Printing.PrintDocument();
			this.buttonPrev = new Teltavik.Slp.UI.WinControls.ButtonEx();
			this.buttonNext = new Teltavik.Slp.UI.WinControls.ButtonEx();
			this.buttonPrint = new Teltavik.Slp.UI.WinControls.ButtonEx();
			this.buttonExport = new Teltavik.Slp.UI.WinControls.ButtonEx();
			this.buttonClose = new Teltavik.Slp.UI.WinControls.ButtonEx();
			this.pageSetupDialog = new System.Windows.Forms.PageSetupDialog();
			this.SuspendLayout();
			// 
			// printPreviewControl
			// 
			this.printPreviewControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.printPreviewControl.AutoZoom = false;
			this.printPreviewControl.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
			this.printPreviewControl.Location = new System.Drawing.Point(0, 39);
			this.printPreviewControl.Name = "printPreviewControl";
			this.printPreviewControl.Size = new System.Drawing.Size(792, 534);
			this.printPreviewControl.TabIndex = 2;
			this.printPreviewControl.Zoom = 0.75;
			this.printPreviewControl.Paint += new System.Windows.Forms.PaintEventHandler(this.printPreviewControl_Paint);
			// 
			// buttonPrev
			// 
			this.buttonPrev.BackImage = null;
			this.buttonPrev.ButtonType = Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.Cancel | Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.Up | Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.Ok | Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.Left;
			this.buttonPrev.Image = ((System.Drawing.Image)(resources.GetObject("buttonPrev.Image")));
			this.buttonPrev.Location = new System.Drawing.Point(8, 5);
			this.buttonPrev.Name = "buttonPrev";
			this.buttonPrev.Size = new System.Drawing.Size(62, 30);
			this.buttonPrev.TabIndex = 10;
			this.buttonPrev.Text = "<< Pre&v Page";
			this.buttonPrev.UseVisualStyleBackColor = false;
			this.buttonPrev.Click += new System.EventHandler(this.buttonPrev_Click);
			// 
			// buttonNext
			// 
			this.buttonNext.BackImage = null;
			this.buttonNext.ButtonType = ((Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes)((Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.Cancel | Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.Up | Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.Ok | Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.Right)));
			this.buttonNext.Image = ((System.Drawing.Image)(resources.GetObject("buttonNext.Image")));
			this.buttonNext.Location = new System.Drawing.Point(76, 5);
			this.buttonNext.Name = "buttonNext";
			this.buttonNext.Size = new System.Drawing.Size(62, 30);
			this.buttonNext.TabIndex = 11;
			this.buttonNext.Text = "&Next Page >>";
			this.buttonNext.UseVisualStyleBackColor = false;
			this.buttonNext.Click += new System.EventHandler(this.buttonNext_Click);
			// 
			// buttonPrint
			// 
			this.buttonPrint.BackImage = null;
			this.buttonPrint.ButtonType = ((Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes)((Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.Cancel | Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.Print | Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.Ok)));
			this.buttonPrint.Image = ((System.Drawing.Image)(resources.GetObject("buttonPrint.Image")));
			this.buttonPrint.Location = new System.Drawing.Point(144, 5);
			this.buttonPrint.Name = "buttonPrint";
			this.buttonPrint.Size = new System.Drawing.Size(62, 30);
			this.buttonPrint.TabIndex = 12;
			this.buttonPrint.Text = "&Print";
			this.buttonPrint.UseVisualStyleBackColor = false;
			this.buttonPrint.Click += new System.EventHandler(this.buttonPrint_Click);
			// 
			// buttonExport
			// 
			this.buttonExport.BackImage = null;
			this.buttonExport.ButtonType = ((Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes)((((Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.Modify | Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.Cancel) 
				| Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.Up) 
				| Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.Ok)));
			this.buttonExport.Image = ((System.Drawing.Image)(resources.GetObject("buttonExport.Image")));
			this.buttonExport.Location = new System.Drawing.Point(212, 5);
			this.buttonExport.Name = "buttonExport";
			this.buttonExport.Size = new System.Drawing.Size(62, 30);
			this.buttonExport.TabIndex = 13;
			this.buttonExport.Text = "&Export...";
			this.buttonExport.UseVisualStyleBackColor = false;
			this.buttonExport.Click += new System.EventHandler(this.buttonExport_Click);
			// 
			// buttonClose
			// 
			this.buttonClose.BackImage = null;
			this.buttonClose.ButtonType = ((Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes)((Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.Insert | Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.Up | Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.Exit)));
			this.buttonClose.Image = ((System.Drawing.Image)(resources.GetObject("buttonClose.Image")));
			this.buttonClose.Location = new System.Drawing.Point(720, 5);
			this.buttonClose.Name = "buttonClose";
			this.buttonClose.Size = new System.Drawing.Size(62, 30);
			this.buttonClose.TabIndex = 14;
			this.buttonClose.Text = "&Close";
			this.buttonClose.UseVisualStyleBackColor = false;
			this.buttonClose.Click += new System.EventHandler(this.buttonClose_Click);
			// 
			// pageSetupDialog
			// 
			this.pageSetupDialog.Document = this.printDocument;
			// 
			// PreviewControl
			// 
			this.AcceptButton = this.buttonClose;
			this.ClientSize = new System.Drawing.Size(790, 572);
			this.Controls.Add(this.buttonClose);
			this.Controls.Add(this.buttonExport);
			this.Controls.Add(this.buttonPrint);
			this.Controls.Add(this.buttonNext);
			this.Controls.Add(this.buttonPrev);
			this.Controls.Add(this.printPreviewControl);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "PreviewControl";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Preview";
			this.Load += new System.EventHandler(this.PreviewControl_Load);
			this.ResumeLayout(false);

		}
		#endregion
		private void PreviewControl_Load(object sender, System.EventArgs e)
		{
		
			nCurrentCount = 0;
		
			//プレビューページのための初期化
			pagePreview =1;
			// A fresh document bound to PdPreviewPage makes the preview render page pagePreview
			// with the current page settings.
			printDocument = new PrintDocument();
			printDocument.DefaultPageSettings = pageSetupDialog.PageSettings;
			printDocument.PrintPage+=new PrintPageEventHandler(this.PdPreviewPage);
			printPreviewControl.Document = printDocument;
			printPreviewControl.InvalidatePreview();
			printPreviewControl.Show();
			counterData = new ArrayList();
			
			// Two zeros make counterData[1] exist for page 1, so page 1 starts at row 0. Index 0
			// is padding.
			counterData.Add(0);
			counterData.Add(0);
			
			if (imageData != null)
			{
				buttonExport.Visible = false;
			}
			//一時ファイルが存在しているなら

			if(System.IO.File.Exists(xmlData))
			{
				System.IO.File.Delete(xmlData);
			}

		}

		private void buttonClose_Click(object sender, System.EventArgs e)
		{
			Close();
		}
		
		/// <summary>
		/// Draws only page pagePreview and never asks for more pages. Any exception is swallowed,
		/// leaving the page as drawn so far.
		/// </summary>
		private void PdPreviewPage(object sender, PrintPageEventArgs ev) 
		{

			try
			{
		
				System.Drawing.Graphics graphics = ev.Graphics;
				graphics.PageUnit = GraphicsUnit.Millimeter;

				bool blnResult = false;
				PrintElement pe = null;

				int nRptHeight, nRptWidth;
				// PaperSize is in hundredths of an inch, and width and height are swapped for
				// landscape.
				if (printDocument.DefaultPageSettings.Landscape == false)
				{
					nRptHeight = printDocument.DefaultPageSettings.PaperSize.Height;
					nRptWidth = printDocument.DefaultPageSettings.PaperSize.Width;
				}
				else
				{
					nRptHeight = printDocument.DefaultPageSettings.PaperSize.Width;
					nRptWidth = printDocument.DefaultPageSettings.PaperSize.Height;
				}
			
				//各要素の解析、描画

				foreach (XmlNode  node in dataXml["root"].ChildNodes)
				{
					pe = Parser.CreateElement(node,new PaperSize("",nRptWidth,nRptHeight),this.XmlFormat);
					pe.imageData = imageData;

					if (node.Name == "table")
					{
						((Table) pe).MyCount = Convert.ToInt32(counterData[pagePreview]);
					}
					
					// Only the result of the last element survives the loop, and it decides
					// whether Next is enabled.
					blnResult = pe.Draw(graphics);
							
					if (blnResult == true && node.Name == "table")
					{
						nCurrentCount = ((Table) pe).MyCount;
					}
				}


				//ページフットの描画
				Font font = SlpUtils.GetReportFont(12);
				Brush brush = new SolidBrush(Color.Black);
						
				//ページ番号
				graphics.DrawString(ResourceManage.GetString("Page:")+ " " + pagePreview.ToString() + ResourceManage.GetString("/Total:")+ " " + pe.totalPage.ToString(),font,brush,10,Convert.ToInt32(nRptHeight/100*25.4)-5);
				//出力日
				graphics.DrawString(ResourceManage.GetString("Printed:")+ " " + System.DateTime.Now.ToShortDateString(),font,brush,Convert.ToInt32(nRptWidth/100*25.4)-50,Convert.ToInt32(nRptHeight/100*25.4)-5);
				
				//Nextボタンの制御
				if (blnResult == true)
					buttonNext.Enabled = true;
				else
					buttonNext.Enabled = false;

				//Previewボタンの制御
				if (pagePreview > 1)
					buttonPrev.Enabled = true;
				else
					buttonPrev.Enabled = false;

				//次のページはないです。

				ev.HasMorePages = false;
				Refresh();
			}
			catch
			{

			}
		}
		
		/// <summary>
		/// Each call draws the next printed page. HasMorePages follows the last element's result,
		/// so printing continues while that element still reports more data.
		/// </summary>
		private void PdPrintPage(object sender, PrintPageEventArgs ev) 
		{
			
			try
			{
			
				System.Drawing.Graphics graphics = ev.Graphics;
				graphics.PageUnit = GraphicsUnit.Millimeter;

				bool blnResult = false;
				PrintElement pe = null;

				int nRptHeight, nRptWidth;
				if (printDocument.DefaultPageSettings.Landscape == false)
				{
					nRptHeight = printDocument.DefaultPageSettings.PaperSize.Height;
					nRptWidth = printDocument.DefaultPageSettings.PaperSize.Width;
				}
				else
				{
					nRptHeight = printDocument.DefaultPageSettings.PaperSize.Width;
					nRptWidth = printDocument.DefaultPageSettings.PaperSize.Height;
				}
			
				//各要素の解析、描画

				foreach (XmlNode  node in dataXml["root"].ChildNodes)
				{
					pe = Parser.CreateElement(node,new PaperSize("",nRptWidth,nRptHeight),this.XmlFormat);
					pe.imageData = imageData;
				
					// Only the first page's table is forced to row 0. Later pages keep whatever
					// count Parser gives them.
					if (bFirstPage == true && node.Name == "table")
					{
						bFirstPage = false;
						((Table) pe).MyCount = 0;
					}
					blnResult = pe.Draw(graphics);
				}


				//ページフットの描画
				Font font = SlpUtils.GetReportFont(12);
				Brush brush = new SolidBrush(Color.Black);
						
				//ページ番号
				graphics.DrawString(ResourceManage.GetString("Page:")+ " " + pagePrint.ToString() + ResourceManage.GetString("/Total:")+ " " + pe.totalPage.ToString(),font,brush,10,Convert.ToInt32(nRptHeight/100*25.4)-5);
				//出力日
				graphics.DrawString(ResourceManage.GetString("Printed:")+ " " + System.DateTime.Now.ToShortDateString(),font,brush,Convert.ToInt32(nRptWidth/100*25.4)-50,Convert.ToInt32(nRptHeight/100*25.4)-5);

				
				//次ページのプロセスへページ番号を追加した

				if (blnResult == true)
					pagePrint += 1;
					
				ev.HasMorePages = blnResult;
				Refresh();
			}
			catch
			{

			}
		}
		
		/// <summary>
		/// Stays on page 1 at the lower bound, then rebuilds the document so the preview redraws.
		/// </summary>
		private void buttonPrev_Click(object sender, System.EventArgs e)
		{
			//イベント
		
			if (pagePreview > 1)
			{
				pagePreview -= 1;
			}

			printDocument = new PrintDocument();
			printDocument.DefaultPageSettings = pageSetupDialog.PageSettings;
			printDocument.PrintPage+=new PrintPageEventHandler(this.PdPreviewPage);
			printPreviewControl.Document = printDocument;
			printPreviewControl.InvalidatePreview();
		}

		private void buttonNext_Click(object sender, System.EventArgs e)
		{
			//イベント

			if (m_bIsVisible == false)
				return;

			
			// For example, if page 1's table stopped at 30 rows, CountPages stores 30 at
			// counterData[2], and page 2 then starts from 30.
			pagePreview += 1;

			CountPages(pagePreview);
						
			printDocument = new PrintDocument();
			printDocument.DefaultPageSettings = pageSetupDialog.PageSettings;
			printDocument.PrintPage+=new PrintPageEventHandler(this.PdPreviewPage);
			printPreviewControl.Document = printDocument;
			printPreviewControl.InvalidatePreview();

			m_bIsVisible = false;
		}
		/// <summary>
		/// Appends when the page is one past the end and otherwise overwrites. Revisiting a page
		/// therefore replaces its start row with the value from the latest render.
		/// </summary>
		private void CountPages(int page)
		{
			if(page > counterData.Count -1)
			{
				counterData.Add(nCurrentCount);
			}
			else
			{
				counterData[page] = nCurrentCount;
			}
		}
		
		/// <summary>
		/// Writes a header row and then one line per record. Only the "Description" column is
		/// quoted, and its CRLF line breaks become spaces. nCol stays -1 when no such column
		/// exists.
		/// </summary>
		private void buttonExport_Click(object sender, System.EventArgs e)
		{
			if (fieldNames == null || records == null) 
			{
				return;
			}
			
			string sFileName = "";
			//save file
			SaveFileDialog saveFileDialog = new SaveFileDialog();
		
			saveFileDialog.Filter = ResourceManage.GetString("TitleTextFilter");//"CSV File (*.CSV)|*.CSV";
		
			if(saveFileDialog.ShowDialog() != DialogResult.OK)
			{
		
				return;
			}
			sFileName = saveFileDialog.FileName;

			FileStream fileStream = null;
			StreamWriter strw = null;
			String szLine = "";
			String szRecord = "";
			int    nCol = -1;
			try
			{
				fileStream = new FileStream(sFileName, FileMode.Create, FileAccess.Write, FileShare.None);
				//encoding=Shift_JIS
				strw = new StreamWriter(fileStream, System.Text.Encoding.Default);
					
				for(int i=0; i<fieldNames.Count; i++)
				{
					if(fieldNames[i].ToString().Trim()=="Description")
					{
						nCol = i;
					}
					szLine += fieldNames[i].ToString() + ",";
				}
				// Drops the trailing comma. With no field names Substring throws, the user is
				// shown the error, and the file is left empty.
				strw.WriteLine(szLine.Substring(0, szLine.Length - 1));

				foreach(ArrayList rec in records)
				{
					szRecord = "";
					for(int i=0; i<rec.Count; i++)
					{
						if(i==nCol)
						{
							szRecord += "\"" + rec[i].ToString().Replace("\r\n", " ") + "\",";
						}
						else
						{
							szRecord = szRecord + rec[i].ToString() + ",";
						}
					}
					// An empty record makes Substring get -1 and throw. The message box is shown,
					// and the rows already written stay in the file.
					strw.WriteLine(szRecord.Substring(0, szRecord.Length - 1));
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			finally
			{
				if (strw != null)
				{
					// Closing the StreamWriter also closes the underlying FileStream.
					strw.Close();
				}
				if (fileStream != null)
				{
					fileStream.Close();
				}
			}
		}

		private void buttonPrint_Click(object sender, System.EventArgs e)
		{
			DoPrint();
		}
		
		/// <summary>
		/// Prints straight to the default printer without a print dialog, then removes the
		/// temporary data file if it still exists.
		/// </summary>
		public void DoPrint()
		{
			
			try
			{
				bFirstPage = true;
				pagePrint = 1;
				printDocument = new PrintDocument();
				printDocument.DefaultPageSettings = pageSetupDialog.PageSettings;
			
				printDocument.PrintPage+=new PrintPageEventHandler(this.PdPrintPage);
				printDocument.Print();

				if(System.IO.File.Exists(xmlData))
				{
					System.IO.File.Delete(xmlData);
				}
			}
			catch
			{			
				// On failure, the document's print controller is told the job has ended.
				printDocument.PrintController.OnEndPrint(printDocument, new PrintEventArgs()); 
			}
		}
		


		
		/// <summary>
		/// This holds the landscape choice carried between DoSetup and PageSettingSetup calls.
		/// </summary>
		public  bool  m_bPageSetting = false;
		public  void  DoSetup()
		{
			//プリントはレイアウトで提供される。

			pageSetupDialog.AllowMargins = false;

			pageSetupDialog.PageSettings.Landscape = m_bPageSetting;
			// The dialog result is not checked, so the orientation is read back whether or not the
			// user confirmed.
			pageSetupDialog.ShowDialog();

			m_bPageSetting = pageSetupDialog.PageSettings.Landscape;

			printDocument.DefaultPageSettings = pageSetupDialog.PageSettings;
		}

		public void DoSalesTranListPageSetup(bool isLandScape)
		{
			// Only the current printDocument is changed. Load, Prev, Next and DoPrint each build a
			// new one from pageSetupDialog, which replaces this setting.
			printDocument.DefaultPageSettings.Landscape = isLandScape;
		}
		
		public  void  PageSettingSetup()
		{
			pageSetupDialog.PageSettings.Landscape = m_bPageSetting;
		}

		//プリンターを確認する

		public  bool PrinterExist()
		  {
			// Queries WMI for Win32_Printer instances and returns true when at least one printer
			// is installed.
			ManagementClass mgmtClass = new ManagementClass("Win32_Printer"); 

			if (mgmtClass.GetInstances().Count > 0)
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		private void printPreviewControl_Paint(object sender, PaintEventArgs e)
		{
			// A completed repaint re-enables handling of the Next button.
			m_bIsVisible = true;
		}
	
	}

	/// <summary>
	/// Catches exceptions from the base end-of-page and end-of-print steps and sets Cancel instead
	/// of letting them propagate.
	/// </summary>
	public class MyPrintController : StandardPrintController 
	{
	  public MyPrintController() :base() {}

	  public override void OnEndPrint(PrintDocument document, PrintEventArgs e) 
	  {
		  
		  try
		  {
			  base.OnEndPrint(document, e);
		  }
		  catch
		  {				
			  e.Cancel = true; 
		  }
	  }

	  public override void OnEndPage(PrintDocument document, PrintPageEventArgs e) 
	  {
		  try
		  {
			  base.OnEndPage(document, e);
		  }
		  catch 
		  {			
			  e.Cancel = true; 
		  }
	  }
	}
}
