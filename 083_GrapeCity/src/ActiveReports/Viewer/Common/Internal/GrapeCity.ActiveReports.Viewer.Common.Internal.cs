/*
 * Prints a document's pages, tiling each page across as many paper sheets as its size needs.
 * GetPrintPages renders every page index in the printer's range, and SplitPage cuts each page into
 * PrintPage tiles that carry an offset and an orientation. Print either feeds these tiles through
 * the PrintDocument events or hands them to a Direct2D PrintJob. The event path shares one
 * enumerator, which is advanced once before printing and then once per PrintPage event. Both paths
 * can run on a separate STA thread and report failures to the printer's error handler.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.Linq;
using System.Numerics;
using System.Security;
using System.Threading;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.ActiveReports.ReportsCore.Tools;
using GrapeCity.ActiveReports.Win.Printing;
using GrapeCity.Documents.Drawing;
using Point = GrapeCity.Viewer.Common.Point;
using Size = GrapeCity.Viewer.Common.Size;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
  [EditorBrowsable(EditorBrowsableState.Never)]
  public sealed class DocumentPrinter
  {
    public const double PaperSizeEpsilon = 0.01;
    private readonly IDocumentRenderer _documentRenderer;
    private readonly Printer _printer;
    private readonly bool _useDirect2DPrinting;
    private float _hardMarginX;
    private float _hardMarginY;
    /// <summary>
    /// Shared by Print, OnQueryPageSettings and OnPrintPage; Current is the tile about to be
    /// printed.
    /// </summary>
    private IEnumerator<PrintPage> _pagesEnumerator;

    public DocumentPrinter(IDocumentRenderer documentRenderer, Printer printer, bool useDirect2DPrinting)
    {
      this._documentRenderer = documentRenderer;
      this._printer = printer;
      this._useDirect2DPrinting = useDirect2DPrinting;
    }

    public void Print(bool async)
    {
      if (this._useDirect2DPrinting)
      {
        this.PrintD2D(async);
      }
      else
      {
        ThreadStart threadStart = (ThreadStart) (() =>
        {
          try
          {
            this._pagesEnumerator = (IEnumerator<DocumentPrinter.PrintPage>) this.GetPrintPages().GetEnumerator();
            // Advancing before Print makes Current valid for the first QueryPageSettings and
            // PrintPage events. An empty range returns here with nothing sent to the printer, and
            // finally still unhooks the handlers.
            if (!this._pagesEnumerator.MoveNext())
              return;
            // Hard margins are read once from the default page settings and then applied to every
            // sheet in OnPrintPage.
            this._hardMarginX = ((PrintDocument) this._printer).DefaultPageSettings.HardMarginX;
            this._hardMarginY = ((PrintDocument) this._printer).DefaultPageSettings.HardMarginY;
            ((PrintDocument) this._printer).QueryPageSettings += new QueryPageSettingsEventHandler(this.OnQueryPageSettings);
            ((PrintDocument) this._printer).PrintPage += new PrintPageEventHandler(this.OnPrintPage);
            ((PrintDocument) this._printer).Print();
          }
          catch (Exception ex)
          {
            this._printer.HandleAsyncPrintingError(ex);
          }
          finally
          {
            ((PrintDocument) this._printer).PrintPage -= new PrintPageEventHandler(this.OnPrintPage);
            ((PrintDocument) this._printer).QueryPageSettings -= new QueryPageSettingsEventHandler(this.OnQueryPageSettings);
          }
        });
        if (async)
        {
          Thread thread = new Thread(threadStart);
          // Apartment state must be set before Start. The synchronous branch runs the same
          // delegate on the caller's thread.
          thread.SetApartmentState(ApartmentState.STA);
          thread.Start();
        }
        else
          threadStart();
      }
    }

    private void OnQueryPageSettings(object sender, QueryPageSettingsEventArgs e)
    {
      // Raised before each sheet: the sheet is turned landscape when the upcoming tile came from a
      // landscape page, and portrait when there is no current tile.
      DocumentPrinter.PrintPage current = this._pagesEnumerator.Current;
      PageSettings pageSettings = e.PageSettings;
      int num;
      if (current == null)
        num = 0;
      else
        num = current.Landscape ? 1 : 0;
      pageSettings.Landscape = num != 0;
    }

    private IEnumerable<PageView> GetPageViewsInRange()
    {
      // AllPages starts at index 0, while other ranges convert the 1-based FromPage to a 0-based
      // index, so FromPage 2 and ToPage 3 yield indices 1 and 2. Pages are rendered lazily, one
      // per enumeration step.
      for (int pageIndex = this._printer.PrinterSettings.PrintRange == PrintRange.AllPages ? 0 : this._printer.PrinterSettings.FromPage - 1; !this.IsPageInRange(pageIndex); ++pageIndex)
        yield return this._documentRenderer.RenderPage(pageIndex);
    }

    internal IEnumerable<DocumentPrinter.PrintPage> GetPrintPages()
    {
      PaperSize paperSize1 = ((PrintDocument) this._printer).DefaultPageSettings.PaperSize;
      Size paperSize2 = new Size((double) paperSize1.Width, (double) paperSize1.Height);
      // PaperSize is in hundredths of an inch, so scaling by 0.01 gives inches; e.g. 850 by 1100
      // becomes 8.5 by 11.
      Size paperSizeInInches = paperSize2.Scale(0.01, 0.01);
      return this.GetPageViewsInRange().SelectMany<PageView, DocumentPrinter.PrintPage>((Func<PageView, IEnumerable<DocumentPrinter.PrintPage>>) (pageView => DocumentPrinter.SplitPage(pageView, paperSizeInInches)));
    }

    /// <summary>
    /// Returns true once pageIndex is past the last page to print: MaximumPage for all pages,
    /// ToPage for some pages (ToPage 3 stops at index 3, after indices up to 2). Any other range
    /// ends at MaximumPage, the last page of the document.
    /// </summary>
    private bool IsPageInRange(int pageIndex)
    {
      switch (this._printer.PrinterSettings.PrintRange)
      {
        case PrintRange.AllPages:
          return pageIndex >= this._printer.PrinterSettings.MaximumPage;
        case PrintRange.SomePages:
          return pageIndex >= this._printer.PrinterSettings.ToPage;
        default:
          return pageIndex >= this._printer.PrinterSettings.MaximumPage;
      }
    }

    private void OnPrintPage(object sender, PrintPageEventArgs ppea)
    {
      try
      {
        if (ppea == null || ppea.Graphics == null)
          return;
        // The Graphics origin sits at the printable area, so translating back by the hard margins
        // puts the tile's origin at the paper edge.
        if ((double) this._hardMarginX > 0.0 || (double) this._hardMarginY > 0.0)
          ppea.Graphics.TranslateTransform(-this._hardMarginX, -this._hardMarginY);
        this._pagesEnumerator.Current.Render(ppea.Graphics);
      }
      catch (SecurityException ex)
      {
      }
      finally
      {
        // Advancing in finally skips a tile even when its rendering threw. HasMorePages turns
        // false once the tiles run out, which ends the job.
        ppea.HasMorePages = this._pagesEnumerator.MoveNext();
      }
    }

    internal static IEnumerable<DocumentPrinter.PrintPage> SplitPage(PageView pageView, Size paperSize)
    {
      IOrientedPageView orientedPageView = pageView as IOrientedPageView;
      // A landscape page swaps the paper's width and height, so tiling runs against the rotated
      // sheet.
      bool flag = orientedPageView != null && orientedPageView.Orientation.GetValueOrDefault() == PageSetup.Orientation.Landscape;
      if (flag)
        paperSize = new Size(paperSize.Height, paperSize.Width);
      Size size1 = pageView.Size;
      // Tiles run row by row, each offset by whole sheets. The 0.01 inch tolerance keeps a page a
      // hair larger than the paper off an extra sheet: an 8.5 by 22 page on 8.5 by 11 paper gives
      // offsets (0,0) and (0,-11), while 8.5 by 11.005 gives one sheet.
      for (double top = 0.0; size1.Height - top > 0.01; top += paperSize.Height)
      {
        for (double left = 0.0; size1.Width - left > 0.01; left += paperSize.Width)
          yield return new DocumentPrinter.PrintPage(pageView, new Point(-left, -top), flag);
      }
    }

    private void PrintD2D(bool async)
    {
      ThreadStart threadStart = (ThreadStart) (() =>
      {
        try
        {
          this._hardMarginX = ((PrintDocument) this._printer).DefaultPageSettings.HardMarginX;
          this._hardMarginY = ((PrintDocument) this._printer).DefaultPageSettings.HardMarginY;
          PrintJob printJob = new PrintJob()
          {
            PrinterSettings = this._printer.PrinterSettings,
            PageSettings = ((PrintDocument) this._printer).DefaultPageSettings,
            PrintJobName = ((PrintDocument) this._printer).DocumentName,
            HardMarginX = this._hardMarginX,
            HardMarginY = this._hardMarginY
          };
          // When the print controller is a status dialog controller, job events and cancellation
          // go to it. Otherwise the null-conditional calls do nothing and IsCanceled is always
          // false.
          IStatusDialogController dialogController = this._printer.PrintController as IStatusDialogController;
          printJob.OnPrintStart = (Action) (() => dialogController?.OnStartPrint(this._printer.PrinterSettings, ((PrintDocument) this._printer).DocumentName));
          printJob.OnPrintEnd = (Action) (() => dialogController?.OnEndPrint());
          printJob.OnPageStart = (Action) (() => dialogController?.OnStartPage());
          printJob.OnPageEnd = (Action) (() => dialogController?.OnEndPage());
          printJob.IsCanceled = (Func<bool>) (() => dialogController?.IsCanceled ?? false);
          // GetPrintPages is passed unevaluated, so pages are rendered as the job consumes them.
          printJob.Print(this.GetPrintPages());
        }
        catch (OperationCanceledException ex)
        {
        }
        catch (Exception ex)
        {
          // A cancelled job ends quietly in the catch above; any other failure goes to the
          // printer's handler, as in the PrintDocument path.
          this._printer.HandleAsyncPrintingError(ex);
        }
      });
      if (async)
      {
        Thread thread = new Thread(threadStart);
        thread.SetApartmentState(ApartmentState.STA);
        thread.Start();
      }
      else
        threadStart();
    }

    /// <summary>
    /// One sheet's share of a page: Offset is the negated position, in inches, of the tile inside
    /// the page.
    /// </summary>
    internal sealed class PrintPage
    {
      public readonly bool Landscape;
      public readonly PageView PageView;
      public readonly Point Offset;

      public PrintPage(PageView pageView, Point offset, bool landscape)
      {
        this.Landscape = landscape;
        this.PageView = pageView;
        this.Offset = offset;
      }

      public void Render(System.Drawing.Graphics graphics)
      {
        IGraphicsRenderer pageView = this.PageView as IGraphicsRenderer;
        if (pageView == null)
          return;
        // The transform is cloned and restored after drawing so one tile's offset does not carry
        // into the next. Multiplying by 100 turns inch offsets into hundredths of an inch, the
        // unit of the paper size and hard margins.
        Matrix transform = graphics.Transform.Clone();
        graphics.TranslateTransform((float) this.Offset.X * 100f, (float) this.Offset.Y * 100f);
        pageView.Render(graphics);
        graphics.Transform = transform;
      }

      public void Render(GcGraphics graphics)
      {
        IGcGraphicsRenderer pageView = this.PageView as IGcGraphicsRenderer;
        if (pageView == null)
          return;
        Matrix3x2 transform = graphics.Transform;
        // Same tiling for GcGraphics: the translation is composed with the current transform, and
        // the previous transform is restored after rendering.
        graphics.Transform = Matrix3x2.Multiply(transform, Matrix3x2.CreateTranslation((float) this.Offset.X * 100f, (float) this.Offset.Y * 100f));
        pageView.Render(graphics, ImageConverterService.InstanceExport);
        graphics.Transform = transform;
      }
    }
  }
}
