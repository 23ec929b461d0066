/*
 * Hosts a small print bar that renders an XML report, read from a file path, through a
 * PrintDocument either straight to the printer or inside a preview dialog. The XmlData setter
 * loads the file into dataXml, and PdPrintPage draws each page from it: it rebuilds elements from
 * every child of the root through Parser.CreateElement with the format string, lets them draw,
 * then adds a page and date footer. FieldNames and Records hold the rows that the Export button,
 * added to the preview dialog, writes out as comma-separated text. The static pageCounter is reset
 * by Preview and Print and advanced per page, so every instance shares it; both methods delete the
 * XML file afterwards.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Security.Permissions;
using System.Resources;

using System.Data.SqlClient;
using System.Data.OleDb;

using System.Xml;
using System.Drawing.Printing;
using Teltavik.Slp.UI.WinControls;
using Teltavik.Slp.Utils;
using Teltavik.Slp.Resource;

namespace Teltavik.Slp.SlpClientTools
{
    /// <summary>
    /// IBOffline Print 사용을 위한 User Control
    /// </summary>
    public class PrintControl : System.Windows.Forms.UserControl
    {
        private ButtonEx buttonSetup;
        private Teltavik.Slp.UI.WinControls.LabelTitleEx labelStatus;
        private System.Drawing.Printing.PrintDocument printDocument;
        private System.Windows.Forms.PrintPreviewDialog printPreviewDialog;
        private System.Windows.Forms.PageSetupDialog pageSetupDialog;
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Filled by the XmlData setter and read by PdPrintPage, which expects a "root" element.
        /// </summary>
        private XmlDocument dataXml = new System.Xml.XmlDocument();
        private string xmlFormat;
        private string xmlData;
        private ArrayList fieldNames = null;
        private ArrayList records = null;

        public int imageCol = 0;
        /// <summary>
        /// Handed to every element PdPrintPage builds; while set, it also hides the Export button
        /// in the preview.
        /// </summary>
        public ArrayList imageData = null;

        /// <summary>
        /// XML Data
        /// </summary>
        public string XmlData
        {
            get { return xmlData; }
            set
            {
                xmlData = value;
                try
                {
                    // XmlDocument.Load takes a file path or URL, so XmlData names a file, which
                    // Preview and Print delete after use. Success and failure both blank the
                    // status label.
                    dataXml.Load(xmlData);
                    this.labelStatus.Text = "";
                }
                catch (Exception)
                {
                    this.labelStatus.Text = "";
                }
            }
        }

        /// <summary>
        /// ExportData의 FieldName
        /// </summary>
        public ArrayList FieldNames
        {
            set
            {
                fieldNames = value;
            }
        }

        /// <summary>
        /// ExportData에 사용 됨
        /// </summary>
        public ArrayList Records
        {
            set
            {
                records = value;
            }
        }

        /// <summary>
        /// Print Format
        /// </summary>
        public string XmlFormat
        {
            get { return xmlFormat; }
            set { xmlFormat = value; }
        }

        /// <summary>
        /// 생성자
        /// </summary>
        public PrintControl()
        {
            InitializeComponent();
            // printPreviewDialog_Load adds the Export button to the preview dialog.
            this.printPreviewDialog.Load += new EventHandler(printPreviewDialog_Load);
        }

        /// <summary>
        /// Print Preview 실행
        /// </summary>
        public void Preview()
        {
            try
            {
                // Resets the shared page number so the rendered preview counts from 1.
                PrintControl.pageCounter = 1;
                // Clicks the sixth entry of each toolbar drop-down menu in the preview dialog. A
                // menu with fewer than six entries throws, and the outer catch then ends Preview
                // without showing the dialog.
                foreach (Control control in this.printPreviewDialog.Controls)
                {
                    if (control is ToolBar)
                    {
                        foreach (ToolBarButton tbb in ((ToolBar)control).Buttons)
                        {
                            if (tbb.DropDownMenu != null)
                            {
                                tbb.DropDownMenu.MenuItems[5].PerformClick();
                            }
                        }
                    }
                }


                // Sizes the dialog to the primary screen's working area less 15 pixels each way,
                // so 1920x1040 becomes 1905x1025. The view starts at the first page.
                this.printPreviewDialog.Height = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Height - 15;
                this.printPreviewDialog.Width = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Width - 15;
                this.printPreviewDialog.PrintPreviewControl.StartPage = 0;

                try
                {
                    System.Drawing.Printing.PrinterSettings printerSetting = new System.Drawing.Printing.PrinterSettings();

                    // Printers that report at most two paper sources get the standard controller,
                    // and all others get MyPrintController. Either one is wrapped so that a status
                    // dialog shows progress.
                    if (printerSetting.PaperSources.Count <= 2)
                    {
                        System.Drawing.Printing.StandardPrintController controller = new System.Drawing.Printing.StandardPrintController();
                        this.printDocument.PrintController = new System.Windows.Forms.PrintControllerWithStatusDialog(controller);
                    }
                    else
                    {
                        MyPrintController mpController = new MyPrintController();
                        this.printDocument.PrintController = new System.Windows.Forms.PrintControllerWithStatusDialog(mpController);
                    }

                    // Mono's PrintPreviewControl prints into a PrintControllerWithStatusDialog it finds on the document,
                    // but takes the pages from its own controller, which it puts there (and leaves) only in place of
                    // another kind: under Mono the document goes to it, and comes back, with a plain printer controller.
                    bool bMono = Type.GetType("Mono.Runtime") != null;
                    if (bMono)
                        this.printDocument.PrintController = new System.Drawing.Printing.StandardPrintController();
                    this.printPreviewDialog.ShowDialog();
                    if (bMono)
                        this.printDocument.PrintController = new System.Drawing.Printing.StandardPrintController();
                }
                catch
                {
                    // Calls the current controller's end-of-print step directly when showing or
                    // rendering the preview throws.
                    this.printDocument.PrintController.OnEndPrint(this.printDocument, new System.Drawing.Printing.PrintEventArgs());
                }

                // Runs whether or not the inner block threw, and removes the file that XmlData
                // named.
                if (File.Exists(this.xmlData))
                    File.Delete(this.xmlData);
            }
            catch
            {
            }

        }

        /// <summary>
        /// 인쇄를 실행 합니다.
        /// </summary>
        public void Print()
        {
            try
            {
                // Print sends pages through the current controller. The XML file is deleted only
                // when Print returns without throwing; otherwise the controller's end-of-print
                // step is called instead.
                PrintControl.pageCounter = 1;
                this.printDocument.Print();
                if (File.Exists(this.xmlData))
                    File.Delete(this.xmlData);
            }
            catch
            {
                this.printDocument.PrintController.OnEndPrint(this.printDocument, new System.Drawing.Printing.PrintEventArgs());
            }
        }
        #region Component Designer generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

		/// <summary>
		/// Required method for Designer support.
		/// </summary>
		private void InitializeComponent() {
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(PrintControl));
			this.buttonSetup = new ButtonEx();
			this.labelStatus = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.printDocument = new System.Drawing.Printing.PrintDocument();
			this.printPreviewDialog = new System.Windows.Forms.PrintPreviewDialog();
			this.pageSetupDialog = new System.Windows.Forms.PageSetupDialog();
			this.SuspendLayout();
			// 
			// buttonSetup
			// 
			this.buttonSetup.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonSetup.Location = new System.Drawing.Point(119, 6);
			this.buttonSetup.Name = "buttonSetup";
			this.buttonSetup.Size = new System.Drawing.Size(85, 26);
			this.buttonSetup.TabIndex = 9;
			this.buttonSetup.Text = "Print Setup";
			this.buttonSetup.Click += new System.EventHandler(this.buttonSetup_Click);
			// 
			// labelStatus
			// 
			this.labelStatus.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.labelStatus.Location = new System.Drawing.Point(8, 12);
			this.labelStatus.Name = "labelStatus";
			this.labelStatus.Size = new System.Drawing.Size(106, 20);
			this.labelStatus.TabIndex = 8;
			this.labelStatus.Text = "Report";
			// 
			// printDocument
			// 
			this.printDocument.PrintPage += new System.Drawing.Printing.PrintPageEventHandler(this.PdPrintPage);
			// 
			// printPreviewDialog
			// 
			this.printPreviewDialog.AutoScrollMargin = new System.Drawing.Size(0, 0);
			this.printPreviewDialog.AutoScrollMinSize = new System.Drawing.Size(0, 0);
			this.printPreviewDialog.ClientSize = new System.Drawing.Size(400, 300);
			this.printPreviewDialog.Document = this.printDocument;
			this.printPreviewDialog.Enabled = true;
			this.printPreviewDialog.Location = new System.Drawing.Point(289, 8);
			this.printPreviewDialog.MinimumSize = new System.Drawing.Size(375, 250);
			this.printPreviewDialog.Name = "printPreviewDialog";
			this.printPreviewDialog.TransparencyKey = System.Drawing.Color.Empty;
			this.printPreviewDialog.Visible = false;
			// 
			// pageSetupDialog
			// 
			this.pageSetupDialog.Document = this.printDocument;
			// 
			// PrintControl
			// 

			this.BackColor = System.Drawing.SystemColors.ControlLight;
			this.Controls.Add(this.buttonSetup);
			this.Controls.Add(this.labelStatus);
			this.Name = "PrintControl";
			this.Size = new System.Drawing.Size(208, 37);
			this.Load += new System.EventHandler(this.PrintControl_Load);
			this.ResumeLayout(false);

		}
		#endregion

        /// <summary>
        /// 페이지 카운터를 초기화 합니다.
        /// </summary>
        static public int pageCounter = 1;

        private void PdPrintPage(object sender, System.Drawing.Printing.PrintPageEventArgs ev)
        {
            try
            {
                Graphics g = ev.Graphics;
                // Everything below is placed in millimetres, which matches the sizes PrintElement
                // derives from the paper size.
                g.PageUnit = System.Drawing.GraphicsUnit.Millimeter;
                // Under Mono the strings are drawn in the surface's own unit: see PrintElement.monoUnitsPerMm.
                if (Type.GetType("Mono.Runtime") != null)
                {
                    // IsPreview picks the unit: a preview page is drawn in pixels at the Graphics'
                    // horizontal DPI, and paper in points at 72 per inch. For example, 72 / 25.4
                    // gives about 2.83 points per millimetre, and 96 DPI gives about 3.78 pixels.
                    bool bPreview = this.printDocument.PrintController.IsPreview;
                    PrintElement.monoUnit = bPreview ? GraphicsUnit.Pixel : GraphicsUnit.Point;
                    PrintElement.monoUnitsPerMm = (bPreview ? g.DpiX : 72f) / (float)PrintElement.INCH_MM;
                }
                bool hasMorePages = false;
                PrintElement xmlRoot = null;
                int paperSizeHeight;
                int paperSizeWidth;

                

                // PaperSize is in hundredths of an inch, and landscape swaps the two sides. A
                // paper size of 827 x 1169 printed landscape therefore yields width 1169 and
                // height 827.
                if (this.printDocument.DefaultPageSettings.Landscape)
                {
                    paperSizeHeight = this.printDocument.DefaultPageSettings.PaperSize.Width;
                    paperSizeWidth = this.printDocument.DefaultPageSettings.PaperSize.Height;
                }
                else
                {
                    paperSizeHeight = this.printDocument.DefaultPageSettings.PaperSize.Height;
                    paperSizeWidth = this.printDocument.DefaultPageSettings.PaperSize.Width;
                }

                // Every child of root is rebuilt and drawn, so hasMorePages and xmlRoot come from
                // the last child. With no child nodes, xmlRoot stays null, the footer line throws,
                // and the catch leaves HasMorePages false, which ends the job.
                foreach (XmlNode xmlNode in dataXml["root"].ChildNodes)
                {
                    //이부분에서 항상 root를 시작으로 XML을 재 생산 하므로 Total page를 제대로 계산 할수 없다.
                    xmlRoot = Parser.CreateElement(xmlNode, new PaperSize("", paperSizeWidth, paperSizeHeight), xmlFormat);
                    xmlRoot.imageData = this.imageData;
                    hasMorePages = xmlRoot.Draw(g);
                }

                Font printFont = SlpUtils.GetReportFont(12);

                SolidBrush brush = new SolidBrush(Color.Black);

                // The footer sits 5 mm above the bottom, with the height cut to whole inches by
                // integer division. For example, 1169 / 100 is 11, and 11 x 25.4 gives 279 mm, so
                // the text lands at 274 mm. The total shown is the last element's totalPage.
                PrintElement.DrawString(g, ResourceManage.GetString("Page:") + " " + PrintControl.pageCounter + ResourceManage.GetString("/Total:") + " " + xmlRoot.totalPage,
                    printFont,
                    brush,
                    (float)(10),
                    (float)(Convert.ToInt32(paperSizeHeight / 100 * 25.4) - 5));

                // The print date starts 50 mm left of the width, which is also cut to whole
                // inches. A width of 827 gives 8 inches, or 203 mm, so x is 153 mm.
                PrintElement.DrawString(g, ResourceManage.GetString("Printed:") + " " + DateTime.Now.ToShortDateString(),
                    printFont,
                    brush,
                    (float)(Convert.ToInt32(paperSizeWidth / 100 * 25.4) - 50),
                    (float)(Convert.ToInt32(paperSizeHeight / 100 * 25.4) - 5));

                // Advances only when another page follows, so the next PrintPage call shows the
                // next number.
                if (hasMorePages)
                {
                    PrintControl.pageCounter++;
                }

                ev.HasMorePages = hasMorePages;
            }
            catch (Exception)
            {
            }
            finally
            {
                // Reset on every exit so that DrawString calls made outside page drawing use their
                // coordinates unchanged.
                PrintElement.monoUnitsPerMm = 0;
            }
        }


        private void buttonSetup_Click(object sender, System.EventArgs e)
        {
            // Margins cannot be edited in this dialog.
            pageSetupDialog.AllowMargins = false;
            pageSetupDialog.ShowDialog();

            // Assigned whatever result the dialog returned.
            printDocument.DefaultPageSettings = pageSetupDialog.PageSettings;
        }

        private void PrintControl_Load(object sender, System.EventArgs e)
        {

        }

        private void printPreviewDialog_Load(object sender, EventArgs e)
        {
            

            // Built on each Load of the dialog. It is placed 200 pixels right of the last toolbar
            // button's left edge and 4 pixels down; with no toolbar, it keeps its default
            // location.
            Button export = new Button();
            export.Text = ResourceManage.GetString("Export");
            export.TextAlign = ContentAlignment.MiddleCenter;
            export.Size = new Size(70, 23);
            export.FlatStyle = FlatStyle.Popup;
            export.Click += new EventHandler(export_Click);

            foreach (Control control in printPreviewDialog.Controls)
            {
                if (control is ToolBar)
                {
                    ToolBar toolBar = (ToolBar)control;
                    int lastItemX = toolBar.Buttons[toolBar.Buttons.Count - 1].Rectangle.X;
                    export.Location = new Point(lastItemX + 200, 4);
                    break;
                }
            }
            printPreviewDialog.Controls.Add(export);

            export.BringToFront();
            // Hidden whenever imageData is set.
            if (imageData != null)
            {
                export.Visible = false;
            }
        }

        private void export_Click(object sender, EventArgs e)
        {
            // Does nothing until both FieldNames and Records have been set.
            if (fieldNames == null || records == null)
                return;

            string fileName = "";
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Filter = ResourceManage.GetString("TitleTextFilter");

            if (saveFileDialog.ShowDialog() != DialogResult.OK)
                return;

            fileName = saveFileDialog.FileName;

            FileStream outputStream = null;
            StreamWriter writer = null;
            string headers = "";
            string line = "";
            int desIndex = -1;
            int i = 0;

            try
            {
                // FileMode.Create truncates an existing file. The text is written in the system's
                // default encoding.
                outputStream = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.None);
                writer = new StreamWriter(outputStream, System.Text.Encoding.Default);

                for (i = 0; i < fieldNames.Count; i++)
                {
                    // Remembers the column whose trimmed name is Description (the last such column
                    // if there are several) so that its values get quoted.
                    if (fieldNames[i].ToString().Trim() == "Description")
                    {
                        desIndex = i;
                    }
                    headers += fieldNames[i].ToString() + ",";
                }

                // Drops the trailing comma. With no field names the string is empty, Substring
                // throws, and the catch returns, leaving the created file without a header.
                writer.WriteLine(headers.Substring(0, headers.Length - 1));

                foreach (ArrayList record in records)
                {
                    line = "";
                    for (i = 0; i < record.Count; i++)
                    {
                        if (i == desIndex)
                        {
                            // Values are matched to headers by position. The Description value is
                            // wrapped in double quotes, and each CRLF is replaced by the literal
                            // text \x0d\x0d so the record stays on one line. For example, A1 with
                            // "two\r\nlines" gives A1,"two\x0d\x0dlines", while other values are
                            // written unquoted.
                            line += "\"" + record[i].ToString().Replace("\r\n", "\\x0d\\x0d") + "\",";
                        }
                        else
                        {
                            line += record[i].ToString() + ",";
                        }
                    }
                    // An empty record leaves line empty, so Substring throws and the export ends
                    // at that row.
                    writer.WriteLine(line.Substring(0, line.Length - 1));
                }

            }
            catch (Exception)
            {
                // Any exception ends the export, and the finally block still closes the writer and
                // the stream.
                return;
            }
            finally
            {
                if (writer != null)
                    writer.Close();
                if (outputStream != null)
                    outputStream.Close();
            }
        }


        
    }
}
