/*
 * Shows a status dialog on its own STA thread while System.Drawing printing runs, and adapts
 * System.Drawing page and printer settings to the ActiveReports printing interfaces. The
 * PrintDocument drives the controller through OnStartPrint, then OnStartPage and OnEndPage for
 * each page, then OnEndPrint. OnStartPrint sets the starting page number and, in interactive
 * sessions, starts a PrintBackgroundThread that shows the dialog. The page hooks read that
 * thread's Canceled flag to cancel printing and raise PrintAborted, send the page number to the
 * dialog and raise PrintingProgress; OnEndPrint closes the dialog. The wrapper classes forward
 * properties to the wrapped System.Drawing objects, converting margins, paper sizes and paper
 * sources.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.Globalization;
using System.Threading;
using System.Security.Permissions;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Printing;
using GrapeCity.ActiveReports.Win.Internal;

namespace GrapeCity.ActiveReports.Win.Printing
{
	using PrintEventArgs = System.Drawing.Printing.PrintEventArgs;
	using PrintPageEventArgs = System.Drawing.Printing.PrintPageEventArgs;
    /// <summary>Controls printing of a document and shows a status dialog with the page being printed.</summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    [Obsolete("This class is obsolete. All needed functionality can be found in Document class")]
	public class ActiveReportPrintControllerWithStatusDialog : System.Drawing.Printing.StandardPrintController, IDisposable, IDelegateSource
	{
		#region Private Members

		/// <summary>
		/// Created only by OnStartPrint in an interactive session; stays null otherwise, so each
		/// hook checks it before use.
		/// </summary>
		private PrintBackgroundThread backgroundThread;
		/// <summary>
		/// Counter of the page being printed, shared with the dialog through CurrentPage; OnEndPage
		/// reports it and then increments it.
		/// </summary>
		private int pageNumber = 1;

		#endregion

        #region Events

        /// <summary>
        /// Occurs when printing is aborted.
        /// </summary>
        public event PrintAbortedEventHandler PrintAborted;

        /// <summary>
        /// Occurs during printing showing the current page number.
        /// </summary>
        public event PrintProgressEventHandler PrintingProgress;

        #endregion

        /// <summary>
        /// Exposes the PrintingProgress subscribers, or an empty array when there are none, so
        /// callers never receive null.
        /// </summary>
        Delegate[] IDelegateSource.GetDelegates()
        {
            if (PrintingProgress == null)
                return new Delegate[0];
            else
                return PrintingProgress.GetInvocationList();
        }

		/// <summary>
		/// Only drops the thread reference; closing the dialog is done by Stop or OnEndPrint.
		/// </summary>
		void IDisposable.Dispose()
		{
			backgroundThread = null;
		}

		/// <summary>
		/// Forwards to the background thread so the dialog can be closed from outside the print
		/// hooks.
		/// </summary>
		internal void Stop()
		{
			if (backgroundThread != null)
				backgroundThread.Stop();
		}

		/// <summary>Returns the current page printed.</summary>
		/// <value>The current page.</value>
		internal int CurrentPage
		{

			// Read by the dialog thread when it refreshes its label.
			get
			{
				return pageNumber;
			}
		}

		/// <summary>Called when printing of the document starts.</summary>
		/// <param name="ppea">A System.Drawing.Printing.PrintEventArgs object.</param>
		/// <param name="prnDoc">The System.Drawing.Printing.PrintDocument object that is using this System.Drawing.Printing.PrintController object.</param>
		public override void OnStartPrint(PrintDocument prnDoc, PrintEventArgs ppea)
		{
			// Stays true when WithTryCatch swallows a printer exception before the callback
			// finishes, which cancels the print job below.
			bool startFailed = true;
			// Passing true makes a caught printer exception stop the dialog thread and show its
			// message to the user.
			this.WithTryCatch(true, a =>
			{
				if (!prnDoc.PrinterSettings.IsValid)
				{
					MessageBox.Show("Printer settings are invalid.", System.Windows.Forms.Form.ActiveForm?.Text ?? "ActiveReports");
					ppea.Cancel = true;
				}
				else
				{
					int numPages = 0;
					// Kept when the range is neither AllPages nor SomePages, or when the session
					// is not interactive; in those cases no page count is computed.
					pageNumber = prnDoc.PrinterSettings.FromPage;
					if (SystemInformation.UserInteractive)
					{
						switch (prnDoc.PrinterSettings.PrintRange)
						{
							case System.Drawing.Printing.PrintRange.AllPages:
								pageNumber = 1;
								// The dialog is given MaximumPage as the total page count.
								numPages = prnDoc.PrinterSettings.MaximumPage;
								break;
							case System.Drawing.Printing.PrintRange.SomePages:
								// Computed before pageNumber is reset, because it still holds
								// FromPage here; for FromPage 3 and ToPage 7 this gives 7 - 3 + 1
								// = 5 pages, counted from 1.
								numPages = prnDoc.PrinterSettings.ToPage - pageNumber + 1;
								pageNumber = 1;
								break;
						}
						// Starts the dialog thread at once; it is skipped in non-interactive
						// sessions such as services, where a window cannot be shown.
						backgroundThread = new PrintBackgroundThread(this, prnDoc.DocumentName, numPages);
					}

					base.OnStartPrint(prnDoc, ppea);
				}
				startFailed = false;
			});
			if (startFailed)
				ppea.Cancel = true;
		}

		/// <summary>Called immediately before the <paramref name="prnDoc" /> property invokes the <see cref="PrintPage" /> event.</summary>
		/// <param name="ppea">A <see cref="PrintPageEventArgs" />.</param>
		/// <param name="prnDoc">The <see cref="PrintDocument" /> object that is using this <see cref="PrintController" /> object to print a document.</param>
		/// <returns>The <see cref="Graphics" /> object on which to draw the page.</returns>
        public override Graphics OnStartPage(PrintDocument prnDoc, PrintPageEventArgs ppea)
		{
			// Cancels only when both dimensions are non-positive; a page with one valid dimension
			// still prints.
			if (ppea.PageBounds.Width <= 0 && ppea.PageBounds.Height <= 0)
			{
				ppea.Cancel = true;
				return null;
			}
			bool returnNull = false;
			// Printer exceptions here are swallowed without a message, and the method then falls
			// through to the base call.
			WithTryCatch(false, a =>
			{
				if (!prnDoc.PrinterSettings.IsValid)
				{
					ppea.Cancel = true;
					returnNull = true;
				}
				else
				{
					if (backgroundThread != null)
					{
						if (backgroundThread.Canceled)
						{
							// The check keeps PrintAborted from being raised when the page was
							// already cancelled elsewhere.
							if (!(ppea.Cancel))
							{
								ppea.Cancel = true;
								if (PrintAborted != null)
                                    PrintAborted(this, EventArgs.Empty);
							}
						}
						else
						{
							// Queues a label refresh on the dialog thread so it shows the page
							// about to be printed.
							backgroundThread.UpdateLabel();
						}
					}
				}
			});
			if (returnNull)
				return null;
			return base.OnStartPage(prnDoc, ppea);
		}

		/// <summary>Called when the <paramref name="prnDoc" /> property is about to raise the <paramref name="prnDoc" /> event for the printed page.</summary>
		/// <param name="ppea">A <see cref="PrintPageEventArgs" />.</param>
		/// <param name="prnDoc">The <see cref="PrintDocument" /> object that is using this <see cref="PrintController" /> object to print a document.</param>
		public override void OnEndPage(PrintDocument prnDoc, PrintPageEventArgs ppea)
		{
			WithTryCatch(false, a =>
			{
				if (!prnDoc.PrinterSettings.IsValid)
				{
					ppea.Cancel = true;
				}
				else
				{
					if (backgroundThread != null && backgroundThread.Canceled)
					{
						if (!(ppea.Cancel))
						{
							ppea.Cancel = true;
							if (PrintAborted != null)
								PrintAborted(this, EventArgs.Empty);
						}
					}
					// The base page end runs even when the job has just been cancelled.
					base.OnEndPage(prnDoc, ppea);
					if (PrintingProgress != null)
						PrintingProgress(this, new PrintProgressEventArgs(pageNumber));
					// The dialog's next refresh, in OnStartPage, then reads the number of the
					// following page.
					pageNumber++;
				}
			});
		}

		/// <summary>Called when the <paramref name="prnDoc" /> property invokes the <see cref="EndPrint" /> event.</summary>
		/// <param name="prnDoc">The <see cref="PrintDocument" /> object that is using this <see cref="PrintController" /> object to print a document.</param>
		/// <param name="ppea">A <see cref="PrintEventArgs" /> object.</param>
		public override void OnEndPrint(PrintDocument prnDoc, PrintEventArgs ppea)
		{
			WithTryCatch(false, a =>
			{
				if (!prnDoc.PrinterSettings.IsValid)
				{
					ppea.Cancel = true;
				}
				else
				{
					if (backgroundThread != null && backgroundThread.Canceled)
					{
						if (!(ppea.Cancel))
						{
							ppea.Cancel = true;
							if (PrintAborted != null)
								PrintAborted(this, EventArgs.Empty);
						}
					}
					base.OnEndPrint(prnDoc, ppea);
					// Closes the dialog after the base controller has finished the job.
					if (backgroundThread != null)
						backgroundThread.Stop();
				}
			});
		}

		/// <summary>
		/// Used only when WithTryCatch is called with reportError true; it stops and drops the
		/// dialog thread before showing the error, so the message box is not hidden behind the
		/// status window.
		/// </summary>
		private void ReportErrorWithAbortThread(Exception ex)
		{
			if (backgroundThread != null)
			{
				backgroundThread.Stop();
				backgroundThread = null;
			}
			MessageBox.Show(ex.Message, System.Windows.Forms.Form.ActiveForm?.Text ?? "ActiveReports");
		}
		/// <summary>
		/// Runs the callback and catches only Win32Exception, InvalidPrinterException and
		/// SecurityException; any other exception propagates to the print caller.
		/// </summary>
		private void WithTryCatch(bool reportError, Action<bool> callback)
		{
			// Reporter used when reportError is false: the exception is swallowed silently.
			void withDefaultReporter(Exception ex) { }
			var errorReport = reportError ? (Action<Exception>)ReportErrorWithAbortThread : withDefaultReporter;
			try
			{
				callback(false);
				return;
			}
			catch (Win32Exception w32ex)
			{
				errorReport(w32ex);
			}
			catch (InvalidPrinterException ipex)
			{
				errorReport(ipex);
			}
			catch (System.Security.SecurityException secEx)
			{
				errorReport(secEx);
			}
		}

        /// <summary>
        /// Owns the STA thread that creates the status form and runs its message loop; the
        /// controller talks to it only through Canceled, UpdateLabel and Stop.
        /// </summary>
        internal class PrintBackgroundThread
        {
            #region Private Members

            private ActiveReportPrintControllerWithStatusDialog m_theParent;
            private PrintStatusForm m_printStatus;
            /// <summary>
            /// Set by Stop when no form window exists yet, so Run skips creating or showing the
            /// form.
            /// </summary>
            private bool m_bAlreadyStopped;
            private bool m_bCancel;
            private Thread m_theThread;
            string m_strDocName;
            int m_nToPage;

            #endregion

            internal PrintBackgroundThread(ActiveReportPrintControllerWithStatusDialog parent, string docName, int toPage)
            {
                m_theParent = parent;
                m_strDocName = docName;
                m_nToPage = toPage;
                m_theThread = new Thread(Run);
                // Copies the caller's UI culture so the dialog text matches the application,
                // falling back to en-US when none is set.
                m_theThread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture ?? new CultureInfo("en-US");
                // WinForms windows need a single-threaded apartment, so this must be set before
                // Start.
                m_theThread.ApartmentState = ApartmentState.STA;
                m_theThread.Start();
            }

            /// <summary>
            /// The form receives this object at construction; the controller only reads the flag,
            /// on each page hook.
            /// </summary>
            public bool Canceled
            {
                set
                {
                    m_bCancel = value;
                }
                get
                {
                    return m_bCancel;
                }
            }

            internal void Stop()
            {
                // Locks on the same object as Run, so Stop either sees a form with a window or
                // sets the flag before Run checks it.
                lock (this)
                {
                    try
                    {
                        if (m_printStatus != null && m_printStatus.IsHandleCreated)
                        {
                            // Close is posted to the dialog thread because the form may only be
                            // touched there; closing ends Application.Run in Run.
                            m_printStatus.BeginInvoke(new MethodInvoker(m_printStatus.Close));
                        }
                        else
                        {
                            m_bAlreadyStopped = true;
                        }
                    }
                    catch (System.Security.SecurityException) { }
                }
            }

            /// <summary>
            /// Calls the form directly, so it must run on the dialog thread: from Run or through
            /// BeginInvoke.
            /// </summary>
            private void ThreadUnsafeUpdateLabel()
            {
                if (m_printStatus != null)
                    m_printStatus.CurrentPage(m_theParent.CurrentPage);
            }

            internal void UpdateLabel()
            {
                if (m_printStatus != null)
                {
                    try
                    {
                        // Without a window handle BeginInvoke cannot post, so the refresh is
                        // skipped until the form is shown.
                        if (m_printStatus.IsHandleCreated)
                            m_printStatus.BeginInvoke(new MethodInvoker(ThreadUnsafeUpdateLabel));
                    }
                    catch (System.Security.SecurityException) { }
                }
            }

            private void Run()
            {
                try
                {
                    // Every path through the body breaks, so the loop runs once; the lock makes
                    // creating and showing the form atomic with respect to Stop.
                    for (; ; )
                    {
                        lock (this)
                        {
                            try
                            {
                                if (m_bAlreadyStopped)
                                    break;
                                m_printStatus = new PrintStatusForm(this, m_strDocName, m_nToPage);
                                // Shows the current page in the label before the window becomes
                                // visible.
                                ThreadUnsafeUpdateLabel();
                                if (m_printStatus != null)
                                {
                                    m_printStatus.Visible = true;
                                }
                                break;
                            }
                            catch (System.Security.SecurityException) { break; }
                        }
                    }
                    // When Stop ran first, no message loop is started and the thread goes straight
                    // to cleanup.
                    if (!m_bAlreadyStopped)
                    {
                        // Blocks this thread in the form's message loop until the form closes.
                        Application.Run(m_printStatus);
                    }
                }
                finally
                {
                    // Disposes the form under the lock so Stop and UpdateLabel never reach a
                    // disposed form through the field.
                    lock (this)
                    {
                        if (m_printStatus != null)
                        {
                            m_printStatus.Dispose();
                            m_printStatus = null;
                        }
                    }
                }
            }
        }

	}
}
namespace GrapeCity.ActiveReports.Win.Internal {
    using System;
    using System.Linq;
    using System.Drawing;
    using System.Drawing.Printing;
    using System.ComponentModel;
    using System.Reflection;

    using GrapeCity.ActiveReports.Printing;

    /// <summary>
    /// Presents a System.Drawing PageSettings as an ActiveReports IPageSettings; writes go straight
    /// to the wrapped object.
    /// </summary>
    internal class PageSettingsWrapper : GrapeCity.ActiveReports.Printing.IPageSettings{
        private readonly System.Drawing.Printing.PageSettings _pageSettings;

        public PageSettingsWrapper(System.Drawing.Printing.PageSettings ps)
        {
            _pageSettings = ps;
        }

		public Rectangle Bounds => _pageSettings.Bounds;

		public bool Color
		{
			get
			{
				return _pageSettings.Color;
			}
			set
			{
				_pageSettings.Color = value;
			}
		}

		public float HardMarginX => _pageSettings.HardMarginX;

		public float HardMarginY => _pageSettings.HardMarginY;

		public bool Landscape
		{
			get
			{
				return _pageSettings.Landscape;
			}
			set
			{
				_pageSettings.Landscape = value;
			}
		}

		public GrapeCity.ActiveReports.Printing.Margins Margins
		{
			get
			{
				var gdiMargins = _pageSettings.Margins;
				// The object cast tests for a null reference without any overloaded equality
				// operator.
				if((object)gdiMargins == null)
				{
					return null;
				}
				return PrinterConversions.ToCommon(gdiMargins);
			}
			set
			{
				// A null value clears the wrapped margins instead of being converted.
				_pageSettings.Margins = (object)value != null ? PrinterConversions.ToGdi(value) : null;
			}
		}

		public GrapeCity.ActiveReports.Printing.PaperSize PaperSize
		{
			get
			{
				var gdiPaperKind = _pageSettings.PaperSize;
				if (gdiPaperKind == null)
				{
					return null;
				}
				return PrinterConversions.ToCommon(gdiPaperKind);
			}
			set
			{
				_pageSettings.PaperSize = (object)value != null ? PrinterConversions.ToGdi(value) : null;
			}
		}

		public GrapeCity.ActiveReports.Printing.PaperSource PaperSource
		{
			get
			{
				var gdiPaperKind = _pageSettings.PaperSource;
				if (gdiPaperKind == null)
				{
					return null;
				}
				// The paper source kind is converted by its raw numeric value, together with the
				// source name.
				return new GrapeCity.ActiveReports.Printing.PaperSource((GrapeCity.ActiveReports.Printing.PaperSourceKind)gdiPaperKind.RawKind, gdiPaperKind.SourceName);
			}
			set
			{
				if (value == null)
				{
					_pageSettings.PaperSource = null;
				}
				else
				{
					// Looks for a matching source among the printer's own sources so an existing
					// instance is assigned where possible.
					var paperSources = _pageSettings.PrinterSettings.PaperSources.Cast< System.Drawing.Printing.PaperSource>();
					var found = paperSources.FirstOrDefault(a => a.RawKind == value.RawKind && a.SourceName == value.SourceName);
					if (found == null)
					{
						// When the printer lists no source with that raw kind and name, a new one
						// is built from the given values.
						found = new System.Drawing.Printing.PaperSource();
						found.RawKind = value.RawKind;
						found.SourceName = value.SourceName;
					}
					_pageSettings.PaperSource = found;
				}
			}
		}

		public RectangleF PrintableArea => _pageSettings.PrintableArea;

		private IPrinterSettings _printerSettings;
		public GrapeCity.ActiveReports.Printing.IPrinterSettings PrinterSettings
		{
			get
			{
				// Created on first access and cached, so repeated reads return the same wrapper.
				return _printerSettings ?? (_printerSettings = new PrinterSettingsWrapper(_pageSettings.PrinterSettings));
			}
		}

		public override int GetHashCode()
        {
			// A constant hash is consistent with Equals, which can report a wrapper equal to a raw
			// PageSettings.
			return 0;
        }
		public override bool Equals(object other)
		{
			// Compares against a raw System.Drawing PageSettings by its own Equals; any other
			// object falls back to reference equality.
			if (other is System.Drawing.Printing.PageSettings pageSettings)
            {
                return _pageSettings.Equals(pageSettings);
            }
            return base.Equals(other);
		}
	}

    /// <summary>
    /// Presents a System.Drawing PrinterSettings as an ActiveReports IPrinterSettings, forwarding
    /// reads and writes.
    /// </summary>
    internal class PrinterSettingsWrapper : GrapeCity.ActiveReports.Printing.IPrinterSettings
    {
        private readonly System.Drawing.Printing.PrinterSettings _printerSettings;
		private PageSettingsWrapper _pageSettings;

        /// <summary>
        /// Gives code in this assembly the underlying object, for example to assign it back to a
        /// PrintDocument.
        /// </summary>
        internal System.Drawing.Printing.PrinterSettings InternalPrinterSettings => _printerSettings;

        public PrinterSettingsWrapper(System.Drawing.Printing.PrinterSettings ps)
        {
            _printerSettings = ps;
		}

		public bool CanDuplex => _printerSettings.CanDuplex;

		public bool Collate
		{
			get
			{
				return _printerSettings.Collate;
			}
			set
			{
				_printerSettings.Collate = value;
			}
		}

		public short Copies
		{
			get
			{
				return _printerSettings.Copies;
			}
			set
			{
				_printerSettings.Copies = value;
			}
		}

		public GrapeCity.ActiveReports.Printing.IPageSettings DefaultPageSettings
		{
			get
			{
				// Wraps the default page settings on first access and caches that wrapper.
				return _pageSettings ?? (_pageSettings = new PageSettingsWrapper(_printerSettings.DefaultPageSettings));
			}
		}

		public GrapeCity.ActiveReports.Printing.Duplex Duplex
		{
			get
			{
				// Converted between the two enums by numeric value.
				return (GrapeCity.ActiveReports.Printing.Duplex)_printerSettings.Duplex;
			}
			set
			{
				_printerSettings.Duplex = (System.Drawing.Printing.Duplex)value;
			}
		}

		public bool IsDefaultPrinter => _printerSettings.IsDefaultPrinter;

		public bool IsPlotter => _printerSettings.IsPlotter;

		public bool IsValid => _printerSettings.IsValid;

		public int LandscapeAngle => _printerSettings.LandscapeAngle;

		public int MaximumCopies => _printerSettings.MaximumCopies;

		public int MaximumPage
		{
			get
			{
				return _printerSettings.MaximumPage;
			}
			set
			{
				_printerSettings.MaximumPage = value;
			}
		}

		public int MinimumPage
		{
			get
			{
				return _printerSettings.MinimumPage;
			}
			set
			{
				_printerSettings.MinimumPage = value;
			}
		}

		public GrapeCity.ActiveReports.Printing.PaperSize[] PaperSizes
		{
			get
			{
				var paperSizes = _printerSettings.PaperSizes;
				// Builds a fresh converted array on each read; changing it does not affect the
				// printer.
				var sizes = new GrapeCity.ActiveReports.Printing.PaperSize[paperSizes.Count];
				for (int i = 0; i < paperSizes.Count; i++)
				{
					sizes[i] = PrinterConversions.ToCommon(paperSizes[i]);
				}
				return sizes;
			}
		}

		public GrapeCity.ActiveReports.Printing.PrintRange PrintRange
		{
			get
			{
				// Converted between the two enums by numeric value, in both directions.
				return (GrapeCity.ActiveReports.Printing.PrintRange)_printerSettings.PrintRange;
			}
			set
			{
				_printerSettings.PrintRange = (System.Drawing.Printing.PrintRange)value;
			}
		}

		public int FromPage
		{
			get
			{
				return _printerSettings.FromPage;
			}
			set
			{
				_printerSettings.FromPage = value;
			}
		}

		public int ToPage
		{
			get
			{
				return _printerSettings.ToPage;
			}
			set
			{
				_printerSettings.ToPage = value;
			}
		}

		public bool PrintToFile
		{
			get
			{
				return _printerSettings.PrintToFile;
			}
			set
			{
				_printerSettings.PrintToFile = value;
			}
		}

		public string PrintFileName
		{
			get
			{
				return _printerSettings.PrintFileName;
			}
			set
			{
				_printerSettings.PrintFileName = value;
			}
		}

		public string PrinterName
		{
			get
			{
				return _printerSettings.PrinterName;
			}
			set
			{
				_printerSettings.PrinterName = value;
			}
		}

		public GrapeCity.ActiveReports.Printing.PaperSourceCollection PaperSources
		{
			get
			{
				// Returns a new collection on each read, converting every printer source by raw
				// kind and name.
				return new GrapeCity.ActiveReports.Printing.PaperSourceCollection(_printerSettings.PaperSources.Cast<System.Drawing.Printing.PaperSource>().Select(a => new GrapeCity.ActiveReports.Printing.PaperSource((GrapeCity.ActiveReports.Printing.PaperSourceKind)a.RawKind, a.SourceName)).ToArray());
			}
		}

		public bool SupportsColor => _printerSettings.SupportsColor;

		public override int GetHashCode()
        {
            // A constant hash keeps Equals consistent when a wrapper is compared with a raw
            // PrinterSettings.
            return 0;
        }
        public override bool Equals(object other)
        {
			// Matches only a raw System.Drawing PrinterSettings; any other object falls back to
			// reference equality.
			if (other is System.Drawing.Printing.PrinterSettings printerSettings)
			{
				return _printerSettings.Equals(printerSettings);
			}
            return base.Equals(other);
        }
	}
}
