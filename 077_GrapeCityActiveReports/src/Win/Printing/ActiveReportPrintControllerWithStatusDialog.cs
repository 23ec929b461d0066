/*
 * Drives printing through the standard print controller while an optional progress dialog runs on
 * its own STA thread. OnStartPrint works out the page count and, only in interactive sessions,
 * starts the BackgroundThread that shows the dialog. OnStartPage and OnEndPage poll its Canceled
 * flag to cancel the job and raise PrintAborted, post label updates to it and raise
 * PrintingProgress, and OnEndPrint closes it. Each step runs inside WithTryCatch, which absorbs
 * printer and security errors. pageNumber is shared with the dialog thread, which reads it through
 * CurrentPage.
 */
using GrapeCity.ActiveReports.Printing;
using GrapeCity.ActiveReports.Win.Internal;
using System;
using System.ComponentModel;
using System.Drawing.Printing;
using System.Globalization;
using System.Security;
using System.Threading;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Win.Printing
{
	/// <summary>
	/// Print controller for handling progress and cancellation.
	/// </summary>
	[Obsolete("This class is obsolete. All needed functionality can be found in Document class", false)]
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public class ActiveReportPrintControllerWithStatusDialog : StandardPrintController, IDisposable, IDelegateProvider {
		/// <summary>
		/// Page number reported to the dialog and to progress handlers; OnStartPrint resets it and
		/// OnEndPage advances it after every page.
		/// </summary>
		private int pageNumber = 1;
		/// <summary>
		/// Null in non-interactive sessions, after Dispose, or after an error was reported, so
		/// every use checks for null.
		/// </summary>
		private BackgroundThread backgroundThread = null;

		public event PrintAbortedEventHandler PrintAborted;
		public event PrintProgressEventHandler PrintingProgress;

		Delegate[] IDelegateProvider.GetDelegates() {
			if (PrintingProgress == null)
				return new Delegate[0];
			return PrintingProgress.GetInvocationList();
		}
		void IDisposable.Dispose() {
			backgroundThread = null;
		}

		internal void Stop() {
			if (backgroundThread != null)
				backgroundThread.Stop();
		}

		internal int CurrentPage {
			get {
				return pageNumber;
			}
		}

		/// <exclude />
		public override void OnStartPrint(PrintDocument prnDoc, PrintEventArgs ppea) {
			WithTryCatch(true, (a) => {
				if (prnDoc.PrinterSettings.IsValid == false) {
					MessageBox.Show("Printer settings are invalid.", Form.ActiveForm?.Text ?? "ActiveReports");
					ppea.Cancel = true;
					return;
				}

				int pageCount = 0;
				pageNumber = prnDoc.PrinterSettings.FromPage;

				if (SystemInformation.UserInteractive == true) {
					// Example: SomePages with FromPage 3 and ToPage 5 gives a count of 3 and
					// numbering restarts at 1; other ranges leave the count at 0 and keep FromPage
					// as the start.
					switch (prnDoc.PrinterSettings.PrintRange) {
						case PrintRange.AllPages:
							pageNumber = 1;
							pageCount = prnDoc.PrinterSettings.MaximumPage;
							break;
						case PrintRange.SomePages:
							pageCount = prnDoc.PrinterSettings.ToPage - pageNumber + 1;
							pageNumber = 1;
							break;
						default:
							break;
					}
					// The count is handed to the dialog thread as its last page, and the thread
					// starts at once.
					backgroundThread = new BackgroundThread(this, prnDoc.DocumentName, pageCount);
				}

				base.OnStartPrint(prnDoc, ppea);
			});
		}

		/// <exclude />
		public override System.Drawing.Graphics OnStartPage(PrintDocument prnDoc, PrintPageEventArgs ppea) {
			if (ppea.PageBounds.Width <= 0 && ppea.PageBounds.Height <= 0) {
				ppea.Cancel = true;
				return null;
			}

			// A lambda cannot return from this method, so the flag carries the decision out; if
			// WithTryCatch absorbs an error, the flag stays false and the base page is still
			// started.
			bool returnNull = false;
			WithTryCatch(false, (a) => {
				if (prnDoc.PrinterSettings.IsValid == false) {
					ppea.Cancel = true;
					returnNull = true;
					return;
				}
				if (backgroundThread != null) {
					if (backgroundThread.Canceled) {
						// PrintAborted is raised only when this check is what cancels the page,
						// not when the page was already cancelled.
						if (ppea.Cancel == false) {
							ppea.Cancel = true;
							PrintAborted?.Invoke(this, EventArgs.Empty);
						}
					}
					else {
						backgroundThread.UpdateLabel();
					}
				}
			});

			return returnNull == false ? base.OnStartPage(prnDoc, ppea) : null;
		}

		/// <exclude />
		public override void OnEndPage(PrintDocument prnDoc, PrintPageEventArgs ppea) {
			WithTryCatch(false, (a) => {
				if (prnDoc.PrinterSettings.IsValid == false) {
					ppea.Cancel = true;
					return;
				}

				if (backgroundThread != null && backgroundThread.Canceled) {
					if (ppea.Cancel == false) {
						ppea.Cancel = true;
						PrintAborted?.Invoke(this, EventArgs.Empty);
					}
				}

				base.OnEndPage(prnDoc, ppea);
				PrintingProgress?.Invoke(this, new PrintProgressEventArgs(pageNumber));
				// Advanced even when the page was cancelled.
				pageNumber++;
			});
		}

		/// <exclude />
		public override void OnEndPrint(PrintDocument prnDoc, PrintEventArgs ppea) {
			WithTryCatch(false, (a) => {
				if (prnDoc.PrinterSettings.IsValid == false) {
					ppea.Cancel = true;
					return;
				}

				if (backgroundThread != null && backgroundThread.Canceled) {
					if (ppea.Cancel == false) {
						ppea.Cancel = true;
						PrintAborted?.Invoke(this, EventArgs.Empty);
					}
				}

				base.OnEndPrint(prnDoc, ppea);
				// Closes the dialog once the job has ended, whether it finished or was aborted.
				if (backgroundThread != null)
					backgroundThread.Stop();
			});
		}

		/// <summary>
		/// Stops the dialog and drops the reference before the message box, so later steps see no
		/// dialog.
		/// </summary>
		private void ReportErrorWithAbortThread(Exception ex) {
			if (backgroundThread != null) {
				backgroundThread.Stop();
				backgroundThread = null;
			}
			MessageBox.Show(ex.Message, Form.ActiveForm?.Text ?? "ActiveReports");
		}

		/// <summary>
		/// Only Win32, invalid-printer and security exceptions are caught, and any other exception
		/// propagates to the caller. With showMessageOnException false, these three are swallowed
		/// silently, as in OnStartPage, OnEndPage and OnEndPrint.
		/// </summary>
		private void WithTryCatch(bool showMessageOnException, Action<bool> proc) {
			Action<Exception> errorProc = showMessageOnException ? ReportErrorWithAbortThread : (e) => {};

			try {
				proc(false);
			} catch (Win32Exception e) {
				errorProc(e);
			} catch (InvalidPrinterException e) {
				errorProc(e);
			} catch (SecurityException e) {
				errorProc(e);
			}
		}

		/// <summary>
		/// Owns the status dialog and the STA thread that runs its message loop. The print thread
		/// reaches it only through Stop, UpdateLabel and the Canceled flag, and lock(this) keeps
		/// Stop from racing the dialog's creation and disposal in Run.
		/// </summary>
		internal class BackgroundThread {
			private ActiveReportPrintControllerWithStatusDialog m_theParent;
			private PrintStatusForm m_printStatus;
			/// <summary>
			/// Set by Stop when no dialog handle exists yet, telling Run not to create the dialog
			/// or run its message loop.
			/// </summary>
			private bool m_bAlreadyStopped;
			private bool m_bCancel;
			private Thread m_theThread;
			private string m_strDocName;
			private int m_nToPage;

			internal BackgroundThread(ActiveReportPrintControllerWithStatusDialog parent, string docName, int toPage) {
				m_theParent = parent;
				m_strDocName = docName;
				m_nToPage = toPage;
				m_theThread = new Thread(new ThreadStart(this.Run));
				// The new thread inherits the caller's UI culture, falling back to en-US. STA is
				// set because WinForms forms need a single-threaded apartment for their message
				// loop.
				m_theThread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture ?? new CultureInfo("en-US");
				m_theThread.ApartmentState = ApartmentState.STA;
				m_theThread.Start();
			}

			public bool Canceled {
				get {
					return m_bCancel;
				}
				set {
					m_bCancel = value;
				}
			}

			internal void Stop() {
				lock (this) {
					try {
						// Controls must be touched on their own thread, so Close is posted to the
						// dialog thread; without a handle there is nothing to post to, so the flag
						// makes Run give up instead.
						if (m_printStatus != null && m_printStatus.IsHandleCreated) {
							m_printStatus.BeginInvoke(new MethodInvoker(m_printStatus.Close));
						}
						else {
							m_bAlreadyStopped = true;
						}
					}
					catch (SecurityException) {
						// BeginInvoke throws Security exception if not granted ManageUserInterface permission.
						// If host not granted this, just not update status dialog window.
					}
				}
			}

			/// <summary>
			/// Must run on the dialog thread: UpdateLabel posts it there, and Run calls it directly
			/// on that thread.
			/// </summary>
			private void ThreadUnsafeUpdateLabel() {
				if (m_printStatus != null) {
					m_printStatus.CurrentPage(m_theParent.CurrentPage);
				}
			}

			internal void UpdateLabel() {
				if (m_printStatus != null) {
					try {
						if (m_printStatus.IsHandleCreated) {
							m_printStatus.BeginInvoke(new MethodInvoker(this.ThreadUnsafeUpdateLabel));
						}
					}
					catch (SecurityException) {
						// BeginInvoke throws Security exception if not granted ManageUserInterface permission.
						// If host not granted this, just not update status dialog window.
					}
				}
			}
			/// <summary>
			/// The loop body runs once: it either returns after an earlier Stop, or creates and
			/// shows the dialog under the lock and breaks. Application.Run then blocks until the
			/// dialog closes, and the finally disposes it under the lock so a later Stop finds no
			/// dialog.
			/// </summary>
			private void Run() {
				try {
					while (true) {
						bool lockTaken = false;

						try {
							Monitor.Enter(this, ref lockTaken);

							if (m_bAlreadyStopped) return;
							m_printStatus = new PrintStatusForm(this, m_strDocName, m_nToPage);
							ThreadUnsafeUpdateLabel();
							if (m_printStatus != null) m_printStatus.Visible = true;
							break;
						}
						catch (SecurityException) {
							break;
						}
						finally {
							if (lockTaken) {
								Monitor.Exit(this);
							}
						}
					}
					// If Stop arrived after creation but before the handle existed, the flag is
					// set and the message loop is skipped; the finally still disposes the form.
					if (!m_bAlreadyStopped)
						Application.Run(m_printStatus);
				}
				finally {
					lock (this) {
						if (m_printStatus != null) {
							m_printStatus.Dispose();
							m_printStatus = null;
						}
					}
				}
			}
		}
	}
}
