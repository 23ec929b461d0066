using System.Drawing.Printing;
using System.Threading;
using System;
using System.Diagnostics.CodeAnalysis;
using GrapeCity.ActiveReports.Printing;

// ReSharper disable once CheckNamespace
namespace GrapeCity.ActiveReports.Win.Printing
{
	using PrintEventArgs = System.Drawing.Printing.PrintEventArgs;
	using PrintPageEventArgs = System.Drawing.Printing.PrintPageEventArgs;
    #region ActiveReportPrintController
    /// <summary>
    /// PrintController for active reports.
    /// </summary>
    /// <remarks>Use this controller to print report without PrintPreview form.</remarks>
    /// <example>[C#]
    /// printDocument1.Print();
    /// </example>
    [Obsolete("This class is obsolete. All needed functionality can be found in Document class")]
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "<Pending>")]
    public class ActiveReportPrintController : StandardPrintController, IDisposable, GrapeCity.ActiveReports.Win.Internal.IDelegateSource
    {
        private int pageNumber;
        private PrintProgressEventHandler _printingProgress;

        /// <summary>
        /// Do not use this event. Use GrapeCity.ActiveReports.Printing.PrintController instead.
        /// </summary>
        public event PrintAbortedEventHandler PrintAborted
        {
            add { }
            remove { }
        }

        /// <summary>
        /// Occurs when page is printed. Just like for <see cref="GrapeCity.ActiveReports.Printing.PrintController"/> but with 1 argument and return void. 
        /// </summary>
        /// <value> The value of this event is an PrintProgressEventHandler representing the method that handles the event.</value>
        public event PrintProgressEventHandler PrintingProgress
        {
            add
            {
                // A lock-free add loop: it retries until no other thread has swapped the delegate
                // between the read and the exchange.
                PrintProgressEventHandler op2;
                PrintProgressEventHandler op1 = _printingProgress;
                do
                {
                    op2 = op1;
                    PrintProgressEventHandler op3 = (PrintProgressEventHandler)Delegate.Combine(op2, value);
                    op1 = Interlocked.CompareExchange(ref _printingProgress, op3, op2);
                }
                while (op1 != op2);
            }
            remove
            {
                PrintProgressEventHandler op2;
                PrintProgressEventHandler op1 = _printingProgress;
                do
                {
                    op2 = op1;
                    PrintProgressEventHandler op3 = (PrintProgressEventHandler)Delegate.Remove(op2, value);
                    op1 = Interlocked.CompareExchange(ref _printingProgress, op3, op2);
                }
                while (op1 != op2);
            }
        }

        void IDisposable.Dispose()
        {
        }

        Delegate[] GrapeCity.ActiveReports.Win.Internal.IDelegateSource.GetDelegates()
        {
            return _printingProgress == null ? new Delegate[0] : _printingProgress.GetInvocationList();
        }

        /// <summary>
        /// Gets or sets a value indicating whether printing should be canceled.
        /// </summary>
        public bool Cancel { get; set; }

        /// <summary>
        /// Called by print system when page printing is completed.
        /// </summary>
        public override void OnEndPage(PrintDocument prnDoc, PrintPageEventArgs ppea)
        {
            // The Cancel flag is applied before the base call so that cancelling takes effect on
            // this page.
            ppea.Cancel = Cancel;
            base.OnEndPage(prnDoc, ppea);
            // Progress reports the index of the page just ended; the counter only advances when
            // the page was not cancelled.
            _printingProgress?.Invoke(this, new PrintProgressEventArgs(pageNumber));
            if (!ppea.Cancel)
                pageNumber++;
        }

        /// <summary>
        /// Called by print system when each page has started printing.
        /// </summary>
        public override System.Drawing.Graphics OnStartPage(PrintDocument prnDoc, PrintPageEventArgs ppea)
        {
            // A page whose width and height are both non-positive is cancelled without creating a
            // graphics surface.
            if (ppea.PageBounds.Width <= 0 && ppea.PageBounds.Height <= 0)
            {
                ppea.Cancel = true;
                return null;
            }
            ppea.Cancel = Cancel;
            return base.OnStartPage(prnDoc, ppea);
        }
    }
    #endregion
}
