/*
 * A preview form that shows, pages through, prints and exports the Paid In/Out report, one page at
 * a time. The caller fills the public lists first: header lines, record groups, per-group scale
 * and option values, and export rows. On Load, GetPageList works out how many pages each group
 * needs. Each render then calls GetDisplayData to pick that page's rows and draws them with
 * PaidInOutTable. The current preview and print pages are kept in static counters that all
 * instances share. The Prev and Next buttons, Load and DoPrint each build a fresh PrintDocument
 * from the page setup dialog's settings.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Management;
using System.Windows.Forms;
using Teltavik.Slp.Resource;
using Teltavik.Slp.UI.WinControls;
using Teltavik.Slp.Utils;
using System.Drawing.Printing;

namespace Teltavik.Slp.SlpClientTools
{
    /// <summary>
    /// Paid In/Out 打印预览窗体
    /// </summary>
    public class PaidInOutPreControl : FormEx
    {
        private System.Windows.Forms.PrintPreviewControl printPreviewControl;
        private ButtonEx buttonClose;
        private ButtonEx buttonExport;
        private ButtonEx buttonPrint;
        private ButtonEx buttonNext;
        private ButtonEx buttonPrev;

        private PageSetupDialog pageSetupDialog;
        private PrintDocument printDocument;

        /// <summary>
        /// Header lines; entry 0 is the title. When the scale or option lists are non-empty,
        /// entries 2, 3 and 4 are overwritten for each page, so the list then needs at least five
        /// entries.
        /// </summary>
        public ArrayList aHeader;
        /// <summary>
        /// One ArrayList of rows per group, where each row is an ArrayList of cells; indexes line
        /// up with aScaleNames, aOptNos and aOptNames.
        /// </summary>
        public ArrayList aRecords;
        /// <summary>
        /// Total page count across all groups, set by GetPageList.
        /// </summary>
        private int nPageCount;
        /// <summary>
        /// Number of pages for each group, in the same order as aRecords.
        /// </summary>
        private ArrayList swPageList;
        public ArrayList aResults;
        public ArrayList m_aFields;
        public ArrayList aExportList;
        /// <summary>
        /// Landscape flag carried to and from the page setup dialog by DoSetup and
        /// PageSettingSetup.
        /// </summary>
        public bool m_bPageSetting;
        /// <summary>
        /// Either empty or holding one value per group index; when non-empty, it also reduces the
        /// rows that fit on a page in GetDisplayData.
        /// </summary>
        public ArrayList aScaleNames;
        public ArrayList aOptNames;
        public ArrayList aOptNos;

        private System.ComponentModel.Container components;

        /// <summary>
        /// Static counters are shared by every instance and persist after the form closes; Load
        /// resets pagePreview and DoPrint resets pagePrint.
        /// </summary>
        public static int pagePreview = 1;
        public static int pagePrint = 1;

        /// <summary>
        /// 構造器
        /// </summary>
        public PaidInOutPreControl()
        {
            InitializeComponent();

            // 異なる言語の "Text" を変更する
            ResourceManage.ChangeControlText(this.Controls);
        }

        #region " コード ジェネレータにより生成されたコード "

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

        /// <summary>
        /// Places the buttons along the top and the preview below them at y=39, anchored on all
        /// sides. pageSetupDialog is bound to the initial printDocument here, but Load and the
        /// buttons swap in new documents later.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PaidInOutPreControl));
            this.printPreviewControl = new System.Windows.Forms.PrintPreviewControl();
            this.buttonClose = new ButtonEx();
            this.buttonExport = new ButtonEx();
            this.buttonPrint = new ButtonEx();
            this.buttonNext = new ButtonEx();
            this.buttonPrev = new ButtonEx();
            this.pageSetupDialog = new PageSetupDialog();
            this.printDocument = new System.Drawing.Printing.PrintDocument();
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
            this.printPreviewControl.TabIndex = 3;
            this.printPreviewControl.Zoom = 0.75;
            //
            // buttonClose
            // 
            this.buttonClose.BackImage = null;
            this.buttonClose.ButtonType = ButtonEx.ButtonTypes.Close;
            this.buttonClose.Image = ((System.Drawing.Image)(resources.GetObject("buttonClose.Image")));
            this.buttonClose.Location = new System.Drawing.Point(722, 5);
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.Size = new System.Drawing.Size(62, 30);
            this.buttonClose.TabIndex = 19;
            this.buttonClose.Text = "&Close";
            this.buttonClose.UseVisualStyleBackColor = false;
            this.buttonClose.Click += new System.EventHandler(this.buttonClose_Click);
            // 
            // buttonExport
            // 
            this.buttonExport.BackImage = null;
            this.buttonExport.ButtonType = ButtonEx.ButtonTypes.Export;
            this.buttonExport.Image = ((System.Drawing.Image)(resources.GetObject("buttonExport.Image")));
            this.buttonExport.Location = new System.Drawing.Point(212, 5);
            this.buttonExport.Name = "buttonExport";
            this.buttonExport.Size = new System.Drawing.Size(62, 30);
            this.buttonExport.TabIndex = 18;
            this.buttonExport.Text = "&Export...";
            this.buttonExport.UseVisualStyleBackColor = false;
            this.buttonExport.Click += new System.EventHandler(this.buttonExport_Click);
            // 
            // buttonPrint
            // 
            this.buttonPrint.BackImage = null;
            this.buttonPrint.ButtonType = ButtonEx.ButtonTypes.Print;
            this.buttonPrint.Image = ((System.Drawing.Image)(resources.GetObject("buttonPrint.Image")));
            this.buttonPrint.Location = new System.Drawing.Point(144, 5);
            this.buttonPrint.Name = "buttonPrint";
            this.buttonPrint.Size = new System.Drawing.Size(62, 30);
            this.buttonPrint.TabIndex = 17;
            this.buttonPrint.Text = "&Print";
            this.buttonPrint.UseVisualStyleBackColor = false;
            this.buttonPrint.Click += new System.EventHandler(this.buttonPrint_Click);
            // 
            // buttonNext
            // 
            this.buttonNext.BackImage = null;
            this.buttonNext.ButtonType = ButtonEx.ButtonTypes.Next;
            this.buttonNext.Image = ((System.Drawing.Image)(resources.GetObject("buttonNext.Image")));
            this.buttonNext.Location = new System.Drawing.Point(76, 5);
            this.buttonNext.Name = "buttonNext";
            this.buttonNext.Size = new System.Drawing.Size(62, 30);
            this.buttonNext.TabIndex = 16;
            this.buttonNext.Text = "&Next Page >>";
            this.buttonNext.UseVisualStyleBackColor = false;
            this.buttonNext.Click += new System.EventHandler(this.buttonNext_Click);
            // 
            // buttonPrev
            // 
            this.buttonPrev.BackImage = null;
            this.buttonPrev.ButtonType = ButtonEx.ButtonTypes.Previous;
            this.buttonPrev.Image = ((System.Drawing.Image)(resources.GetObject("buttonPrev.Image")));
            this.buttonPrev.Location = new System.Drawing.Point(8, 5);
            this.buttonPrev.Name = "buttonPrev";
            this.buttonPrev.Size = new System.Drawing.Size(62, 30);
            this.buttonPrev.TabIndex = 15;
            this.buttonPrev.Text = "<< Pre&v Page";
            this.buttonPrev.UseVisualStyleBackColor = false;
            this.buttonPrev.Click += new System.EventHandler(this.buttonPrev_Click);
            // 
            // pageSetupDialog
            // 
            this.pageSetupDialog.Document = this.printDocument;

            // 
            // PaidInOutPreControl
            // 
            this.ClientSize = new System.Drawing.Size(790, 572);
            this.Controls.Add(this.buttonClose);
            this.Controls.Add(this.buttonExport);
            this.Controls.Add(this.buttonPrint);
            this.Controls.Add(this.buttonNext);
            this.Controls.Add(this.buttonPrev);
            this.Controls.Add(this.printPreviewControl);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "PaidInOutPreControl";
            this.Text = "PaidInOutPreControl";
            this.Load += new System.EventHandler(this.PaidInOutPreControl_Load);
            this.ResumeLayout(false);

        }
        #endregion
        private void PaidInOutPreControl_Load(object sender, EventArgs e)
        {
            // Must run before the preview renders, because PdPreviewPage reads swPageList and
            // nPageCount. It uses the orientation of the current printDocument, which DoSetup sets
            // from the dialog.
            this.GetPageList();
            PaidInOutPreControl.pagePreview = 1;
            printDocument = new System.Drawing.Printing.PrintDocument();
            printDocument.DefaultPageSettings = pageSetupDialog.PageSettings;
            printDocument.PrintPage += new PrintPageEventHandler(this.PdPreviewPage);
            printPreviewControl.Document = printDocument;
            // Forces the preview control to call PdPreviewPage again for the current pagePreview.
            printPreviewControl.InvalidatePreview();
            printPreviewControl.Show();

        }

        /// <summary>
        /// Renders only the page in pagePreview; HasMorePages is always false, so the control shows
        /// a single page, and the navigation buttons are enabled according to that position.
        /// </summary>
        private void PdPreviewPage(object sender, PrintPageEventArgs ev)
        {
            System.Drawing.Graphics g = ev.Graphics;
            // Drawing units become millimetres, so the table's layout constants are in mm.
            g.PageUnit = System.Drawing.GraphicsUnit.Millimeter;
            int height;
            int width;
            // PaperSize is in hundredths of an inch, portrait-oriented; height and width are
            // swapped for landscape.
            if (!printDocument.DefaultPageSettings.Landscape)
            {
                height = printDocument.DefaultPageSettings.PaperSize.Height;
                width = printDocument.DefaultPageSettings.PaperSize.Width;
            }
            else
            {
                height = printDocument.DefaultPageSettings.PaperSize.Width;
                width = printDocument.DefaultPageSettings.PaperSize.Height;
            }
            PaidInOutTable table = new PaidInOutTable();
            bool adHeader = true;
            ArrayList aRecord = this.GetDisplayData(ref adHeader, PaidInOutPreControl.pagePreview);
            if (adHeader)
            {
                table.DrawHeaderCondition(g, aHeader);
            }
            table.DrawDataBody(g, aRecord, adHeader);
            System.Drawing.Font font = Teltavik.Slp.Utils.SlpUtils.GetReportFont(12f);
            System.Drawing.SolidBrush brush1 = new System.Drawing.SolidBrush(System.Drawing.Color.Black);

            // height / 100 is integer division before the scaling to mm. For A4 portrait (827 x
            // 1169), 1169 / 100 = 11, and 11 × 25.4 rounds to 279, so the footer sits at y = 274
            // and the date at x = 203 - 50 = 153.
            g.DrawString("Page: " + PaidInOutPreControl.pagePreview.ToString() + "/Total: " + nPageCount.ToString(), font, brush1, 10f, (System.Convert.ToInt32(height / 100 * 25.4) - 5));
            g.DrawString("Printed: " + System.DateTime.Now.ToShortDateString(), font, brush1, (System.Convert.ToInt32(width / 100 * 25.4) - 50), (System.Convert.ToInt32(height / 100 * 25.4) - 5));
            ev.HasMorePages = false;
            // Next is enabled only while later pages exist; buttonNext_Click relies on this
            // because it has no upper bound.
            if (nPageCount > PaidInOutPreControl.pagePreview)
            {
                this.buttonNext.Enabled = true;
            }
            else
            {
                this.buttonNext.Enabled = false;
            }
            if (PaidInOutPreControl.pagePreview > 1)
            {
                this.buttonPrev.Enabled = true;
            }
            else
            {
                this.buttonPrev.Enabled = false;
            }

            this.Refresh();

        }
        /// <summary>
        /// Same layout as the preview, but the footer is 15 mm above the bottom. It steps pagePrint
        /// and sets HasMorePages until the last page. With nPageCount = 3, pages 1 and 2 ask for
        /// more and page 3 ends the job.
        /// </summary>
        private void PdPrintPage(object sender, PrintPageEventArgs ev)
        {
            System.Drawing.Graphics g = ev.Graphics;
            g.PageUnit = System.Drawing.GraphicsUnit.Millimeter;
            int height;
            int width;
            if (!printDocument.DefaultPageSettings.Landscape)
            {
                height = printDocument.DefaultPageSettings.PaperSize.Height;
                width = printDocument.DefaultPageSettings.PaperSize.Width;
            }
            else
            {
                height = printDocument.DefaultPageSettings.PaperSize.Width;
                width = printDocument.DefaultPageSettings.PaperSize.Height;
            }
            PaidInOutTable table = new PaidInOutTable();
            bool adHeader = true;
            ArrayList aRecord = this.GetDisplayData(ref adHeader,PaidInOutPreControl.pagePrint);
            if (adHeader)
            {
                table.DrawHeaderCondition(g, aHeader);
            }
            table.DrawDataBody(g, aRecord, adHeader);
            System.Drawing.Font font = Teltavik.Slp.Utils.SlpUtils.GetReportFont(12f);
            System.Drawing.SolidBrush brush1 = new System.Drawing.SolidBrush(System.Drawing.Color.Black);

            g.DrawString("Page: " + PaidInOutPreControl.pagePrint.ToString() + "/Total: " + nPageCount.ToString(), font, brush1, 10f, (System.Convert.ToInt32(height / 100 * 25.4) - 15));
            g.DrawString("Printed: " + System.DateTime.Now.ToShortDateString(), font, brush1, (System.Convert.ToInt32(width / 100 * 25.4) - 50), (System.Convert.ToInt32(height / 100 * 25.4) - 15));
            if (nPageCount > 1 && PaidInOutPreControl.pagePrint < nPageCount)
            {
                PaidInOutPreControl.pagePrint++;
                ev.HasMorePages = true;
            }
            else
            {
                ev.HasMorePages = false;
            }

            this.Refresh();

        }

        /// <summary>
        /// Adds up pages group by group until the running total reaches or passes the requested
        /// page; k is left at that group's index. It then returns that page's slice of the group
        /// and sets adHeader to false for continuation slices, so no header is drawn on them.
        /// </summary>
        private ArrayList GetDisplayData( ref bool adHeader,int nPreviewPrint )
        {
            ArrayList aDisplayRecord = new ArrayList();
            int swPageCount = 0;
            int k = 0;

            // Rows per first page: 19 in landscape and 28 in portrait, less one for each non-empty
            // list among aScaleNames, aOptNos and aOptNames. With all three non-empty, the values
            // are 16 and 25.
            int optNO = 19;
            int label = 28;
            if (this.aScaleNames.Count > 0)
            {
                optNO -= 1;
                label -= 1;
            }
            if (this.aOptNos.Count > 0)
            {
                optNO -= 1;
                label -= 1;
            }
            if (this.aOptNames.Count > 0)
            {
                optNO -= 1;
                label -= 1;
            }

            for (k = 0; k < swPageList.Count; k++)
            {
                int swPage = System.Convert.ToInt32(swPageList[k]);
                swPageCount += swPage;

                ArrayList arrData = (ArrayList)aRecords[k];
                int i = 0;
                if (!printDocument.DefaultPageSettings.Landscape)
                {
                    // Portrait trace with label = 25 and swPageList [1, 2]. Page 1 stops at k=0
                    // with a sum of 1 and returns the whole group. Page 2 passes k=0, reaches k=1
                    // with a sum of 3 > 2 and returns rows 0–24. Page 3 hits k=1 with 3 == 3 and
                    // returns rows 25 onward without a header.
                    if (swPageCount == nPreviewPrint)
                    {
                        if (swPage == 2) // 2P
                        {
                            for (i = label; i < arrData.Count; i++)
                            {
                                aDisplayRecord.Add((System.Collections.ArrayList)arrData[i]);
                                adHeader = false;
                            }
                        
                        }
                        else
                        {
                            // Returns the group's own list rather than a copy.
                            aDisplayRecord = arrData;
                        }
                        break;
                    }
                    else if (swPageCount > nPreviewPrint)
                    {
                        for (i = 0; i < label; i++)
                        {
                            aDisplayRecord.Add((System.Collections.ArrayList)arrData[i]);
                        }
                        break;
                    }
                }
                else
                {//横向打印
                    if (swPageCount == nPreviewPrint)
                    {
                        if (swPage == 3) // 3P
                        {
                            // Third landscape page: every row after the first optNO + 23 rows.
                            for (i = optNO + 23; i < arrData.Count; i++)
                            {
                                aDisplayRecord.Add((System.Collections.ArrayList)arrData[i]);
                                adHeader = false;
                            }

                        }
                        else if (swPage == 2) // 2P
                        {
                            for (i = optNO; i < arrData.Count; i++)
                            {
                                aDisplayRecord.Add((System.Collections.ArrayList)arrData[i]);
                                adHeader = false;
                            }
                        }
                        else
                        {
                            aDisplayRecord = arrData;
                        }
                        break;
                    }
                    else if (swPageCount > nPreviewPrint)
                    {
                       
                        // In a three-page group, a total one past the request means the middle
                        // page, which holds rows optNO through optNO+22. Any other earlier page is
                        // the group's first page, holding rows 0 to optNO-1.
                        if (swPage == 3 && (swPageCount - nPreviewPrint == 1))
                        {
                            for (i = optNO; i < optNO + 23; i++)
                            {
                                aDisplayRecord.Add((System.Collections.ArrayList)arrData[i]);
                                adHeader = false;
                            }
                        }
                        else
                        {
                            for (i = 0; i < optNO; i++)
                            {
                                aDisplayRecord.Add((System.Collections.ArrayList)arrData[i]);
                            }
                        }
                        break;
                        
                    }
                }
            }

            if (aScaleNames.Count > 0)
            {
                aHeader[2] = aScaleNames[k].ToString();
            }
            if (aOptNos.Count > 0)
            {
                aHeader[3] = aOptNos[k].ToString();
            }
            if (aOptNames.Count > 0)
            {
                aHeader[4] = aOptNames[k].ToString();
            }

            return aDisplayRecord;
        }

        /// <summary>
        /// Works out each group's page count from its row count, using thresholds of 19 and 28
        /// reduced only for non-empty aOptNos and aOptNames. Portrait: more than label rows gives 2
        /// pages. Landscape: more than optNO+23 rows gives 3, and more than optNO gives 2. Example:
        /// both lists non-empty gives optNO = 17, so 45 rows exceed 40 and take 3 pages.
        /// </summary>
        private void GetPageList()
        {
            int PageCount = 0;
            ArrayList swPageL = new ArrayList();



            int optNO = 19;
            int label = 28;

            if (this.aOptNos.Count > 0)
            {
                optNO -= 1;
                label -= 1;
            }
            if (this.aOptNames.Count > 0)
            {
                optNO -= 1;
                label -= 1;
            }

            foreach (ArrayList ar in aRecords)
            {
                if (!printDocument.DefaultPageSettings.Landscape)
                {
                    if (ar.Count > label)
                    {
                        swPageL.Add(2);
                        PageCount += 2;
                    }
                    else
                    {
                        swPageL.Add(1);
                        PageCount += 1;
                    }
                }
                else
                {
                    if (ar.Count > optNO + 23)
                    {
                        swPageL.Add(3);
                        PageCount += 3;
                    }
                    else if (ar.Count > optNO)
                    {
                        swPageL.Add(2);
                        PageCount += 2;
                    }
                    else
                    {
                        swPageL.Add(1);
                        PageCount += 1;
                    }
                }
            }

            swPageList = swPageL;
            nPageCount = PageCount;
        }

        //判断是否有打印机
        public bool PrinterExist()
        {
            // Counts printers reported by the WMI Win32_Printer class.
            ManagementClass MC = new ManagementClass("Win32_Printer");
            int nPrinter = MC.GetInstances().Count;

            if (nPrinter > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 關閉按鈕事件
        /// </summary>
        private void buttonClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void buttonPrev_Click(object sender, EventArgs e)
        {
            // Stops at page 1, then rebuilds the document so the preview renders the new page.
            if (PaidInOutPreControl.pagePreview > 1)
            {
                PaidInOutPreControl.pagePreview--;
            }
            printDocument = new System.Drawing.Printing.PrintDocument();
            printDocument.DefaultPageSettings = pageSetupDialog.PageSettings;
            printDocument.PrintPage += new PrintPageEventHandler(this.PdPreviewPage);
            printPreviewControl.Document = printDocument;
            printPreviewControl.InvalidatePreview();
        }
        private void buttonNext_Click(object sender, EventArgs e)
        {

            PaidInOutPreControl.pagePreview++;
            printDocument = new System.Drawing.Printing.PrintDocument();
            printDocument.DefaultPageSettings = pageSetupDialog.PageSettings;
            printDocument.PrintPage += new PrintPageEventHandler(this.PdPreviewPage);
            printPreviewControl.Document = printDocument;
            printPreviewControl.InvalidatePreview();
        }
       
        private void buttonPrint_Click(object sender, EventArgs e)
        {
            this.DoPrint();
        }

        public void DoPrint()
        {
            try
            {
                // Printing always starts from page 1; PdPrintPage then advances the counter for
                // each page.
                PaidInOutPreControl.pagePrint = 1;
                printDocument = new System.Drawing.Printing.PrintDocument();
                printDocument.DefaultPageSettings = pageSetupDialog.PageSettings;
                printDocument.PrintPage += new PrintPageEventHandler(this.PdPrintPage);
                printDocument.Print();
            }
            catch
            {
                // On any exception, the controller is told to end the print job.
                printDocument.PrintController.OnEndPrint(printDocument, new PrintEventArgs());
                //takeover the stop print from the system and do our own.
            }
        }


        private void buttonExport_Click(object sender, EventArgs e)
        {
            string  fileTitle = "";

            //Show the File Dialog.
            SaveFileDialog dlgSave = new SaveFileDialog();
            dlgSave.Filter = ResourceManage.GetString("TitleTextFilter");

            if (dlgSave.ShowDialog() != DialogResult.OK)
            {
                return;
            }

            fileTitle = dlgSave.FileName;
            System.IO.FileStream objFileStream = null;
            System.IO.StreamWriter objStreamWriter = null;

            string exportRecord = "";
            int flag = -1;
            int j = 0;
            try
            {

                #region output records to file
                // Create mode overwrites an existing file of the same name.
                objFileStream = new System.IO.FileStream(fileTitle, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.None);
                // Encoding.Default writes in the system's default code page.
                objStreamWriter = new System.IO.StreamWriter(objFileStream, System.Text.Encoding.Default);

                // Each export row becomes one line of comma-joined cell text. The trailing comma
                // is trimmed, so an empty row makes Substring(0, -1) throw; the catch shows that
                // in a message box and stops the export.
                foreach (ArrayList ar in aExportList)
                {
                    exportRecord = "";
                    for (j = 0; j < ar.Count; j++)
                    {
                        if (j == flag)
                        {
                            exportRecord = exportRecord + "\"" + ar[j].ToString().Replace("\r\n"," ") + "\",";
                        }
                        else
                        {
                            exportRecord = exportRecord + ar[j].ToString() + ",";
                        }
                    }
                    objStreamWriter.WriteLine(exportRecord.Substring(0, exportRecord.Length - 1));
                    
                }

                #endregion
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                //close write
                if (objStreamWriter != null)
                {
                    objStreamWriter.Close();
                }
                if (objFileStream != null)
                {
                    objFileStream.Close();
                }
            }
            return;
        
        }
        public void DoSetup()
        {
            // Margins are locked, the stored landscape flag is pushed into the dialog, and the
            // flag is read back after the dialog closes whatever button was pressed; printDocument
            // then picks up the settings.
            this.pageSetupDialog.AllowMargins = false ;
            this.pageSetupDialog.PageSettings.Landscape = this.m_bPageSetting;
            pageSetupDialog.ShowDialog();
            this.m_bPageSetting = this.pageSetupDialog.PageSettings.Landscape;
            this.printDocument.DefaultPageSettings = this.pageSetupDialog.PageSettings;

        }
        public void PageSettingSetup()
        {
            // Applies the stored landscape flag to the dialog settings without showing the dialog.
            this.pageSetupDialog.PageSettings.Landscape = this.m_bPageSetting;

        }

    }
}
