using GrapeCity.ActiveReports.Printing;
using System.ComponentModel;
using System.Drawing.Printing;

namespace GrapeCity.ActiveReports.Win.Printing
{
	/// <summary>
	/// Represents the ActiveReports printing class that controls how a document is printed.
	/// </summary>
    [EditorBrowsable( EditorBrowsableState.Never )]
    [System.Obsolete( "This class is obsolete. All needed functionality can be found in Document class" )]
    public class ActiveReportPrintController : StandardPrintController, System.IDisposable, Internal.IDelegateProvider, IStatusDialogController
	{	
		/// <summary>
		/// Indicates if printing has been cancelled.
		/// </summary>
		public bool Cancel { get; set; }

		///<summary>
		///Occurs when printing is cancelled
		///</summary>
		public  event PrintAbortedEventHandler PrintAborted
        {
            // Handlers added here are discarded, so this event never fires.
            add
            {
            }
            remove
            {
            }
        }

		///<summary>
		///Occurs when printing is in progress
		///</summary>
		public event PrintProgressEventHandler PrintingProgress;

        void IStatusDialogController.OnStartPrint(PrinterSettings printerSettings, string documentName)
        {
            // not implemented
        }

        void IStatusDialogController.OnEndPrint()
        {
            // not implemented
        }

        void System.IDisposable.Dispose()
        {
            // not implemented
        }

        /// <summary>
        /// Returns an empty array rather than null when there are no subscribers.
        /// </summary>
        System.Delegate[] Internal.IDelegateProvider.GetDelegates()
        {
            if (this.PrintingProgress == null)
                return new System.Delegate[0];

            return PrintingProgress.GetInvocationList();
        }

        /// <summary>
        /// Mirrors the public Cancel property.
        /// </summary>
        bool IStatusDialogController.IsCanceled
        {
            get
            {
                return this.Cancel;
            }
        }

        /// <summary>
        /// Zero-based count of finished pages. Progress reports the value before it is incremented,
        /// so the first page reports 0.
        /// </summary>
        private int pageNumber;

        /// <summary>
        /// This interface path always advances the count. The public override advances it only for
        /// pages that were not cancelled.
        /// </summary>
        void IStatusDialogController.OnEndPage()
        {
            if (this.PrintingProgress != null)
                PrintingProgress(this, new PrintProgressEventArgs(pageNumber));

            pageNumber++;
        }

        /// <summary>
        /// Called when the printing of a page has ended.
        /// </summary>
        /// <param name="prnDoc">The PrintDocument whose events are tracked by this controller.</param>
        /// <param name="ppea">A PrintPageEventArgs that contains the event data.</param>
        public override void OnEndPage(PrintDocument prnDoc, PrintPageEventArgs ppea)
        {
            // Cancel is copied before base.OnEndPage, so a cancel set while a page was drawing
            // stops the job at this page.
            ppea.Cancel = Cancel;

            base.OnEndPage(prnDoc, ppea);

            if (this.PrintingProgress != null)
                PrintingProgress( this, new PrintProgressEventArgs( pageNumber ) );

            // A cancelled page still raises progress, but with the same number, and the count does
            // not advance.
            if (!ppea.Cancel)
                pageNumber++;
        }

        void IStatusDialogController.OnStartPage()
        {
            // not implemented
        }

        /// <summary>
        /// Called before a page is printed.
        /// </summary>
        /// <param name="prnDoc">The PrintDocument whose events are tracked by this controller.</param>
        /// <param name="ppea">A PrintPageEventArgs that contains the event data.</param>
        /// <returns>The Graphics object to draw the page on, or null if the page is skipped.</returns>
        public override System.Drawing.Graphics OnStartPage(PrintDocument prnDoc, PrintPageEventArgs ppea)
        {
            // stop printing if page's width and height are equal to zero
            if (ppea.PageBounds.Width <= 0 && ppea.PageBounds.Height <= 0)
            {
                // Printing stops only when width and height are both non-positive. A page with
                // just one zero dimension still prints.
                ppea.Cancel = true;
                return null;
            }

            // A pending Cancel also stops the job before this page is drawn.
            ppea.Cancel = Cancel;
            return base.OnStartPage( prnDoc, ppea );
        }
    }
}
