/*
 * Drives a WinForms print job while showing a progress dialog on its own STA thread. When printing
 * starts in an interactive session, the controller works out how many pages to expect and creates
 * a BackgroundThread, which builds a PrintingStatus form and runs a message loop for it. Each page
 * start polls the thread's Canceled flag, raising PrintAborted and cancelling the page when it is
 * set, or otherwise posts a label update to the dialog; each page end raises PrintingProgress and
 * advances the page counter. GDI, invalid-printer and security errors are caught by WithTryCatch,
 * and the end of printing closes the dialog.
 */
using System;
using System.ComponentModel;
using System.Drawing.Printing;
using System.Security;
using System.Threading;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Win.Internal;
using GrapeCity.ActiveReports.Printing;

namespace GrapeCity.ActiveReports.Win.Printing;

/// <summary>
/// Describes the PrintController that is used when owner form is specified in Document.Print method.
/// </summary>
[EditorBrowsable(EditorBrowsableState.Never)]
[Obsolete("This class is obsolete. All needed functionality can be found in Document class")]
public class ActiveReportPrintControllerWithStatusDialog : StandardPrintController, IDisposable, IDelegateProvider, IStatusDialogController
{
	/// <summary>
	/// Owns the status dialog and its thread; other threads reach the dialog only through
	/// BeginInvoke, and this object serves as the lock that orders Stop against dialog creation in
	/// Run.
	/// </summary>
	internal class BackgroundThread
	{
		private ActiveReportPrintControllerWithStatusDialog m_theParent;

		private PrintingStatus m_printStatus;

		/// <summary>
		/// Set by Stop when no dialog window exists yet, so Run either returns before creating the
		/// dialog or skips its message loop.
		/// </summary>
		private bool m_bAlreadyStopped;

		private bool m_bCancel;

		private Thread m_theThread;

		private string m_strDocName;

		private int m_nToPage;

		internal BackgroundThread(ActiveReportPrintControllerWithStatusDialog theParent, string strDocName, int toPage)
		{
			m_theParent = theParent;
			m_strDocName = strDocName;
			m_nToPage = toPage;
			m_theThread = new Thread(Run);
			// The dialog thread takes the caller's UI culture, falling back to en-US, and must be
			// STA for Windows Forms to work on it.
			m_theThread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture ?? new System.Globalization.CultureInfo("en-US");
			m_theThread.ApartmentState = ApartmentState.STA;
			m_theThread.Start();
		}

		public bool Canceled
		{
			get
			{
				return m_bCancel;
			}
			set
			{
				m_bCancel = value;
			}
		}

		/// <summary>
		/// If the dialog window exists, Close is posted to its thread, which ends the
		/// Application.Run loop; otherwise the flag tells Run not to start the loop.
		/// </summary>
		internal void Stop()
		{
			lock (this)
			{
				try
				{
					if (m_printStatus != null && m_printStatus.IsHandleCreated)
					{
						m_printStatus.BeginInvoke(new MethodInvoker(m_printStatus.Close));
					}
					else
					{
						m_bAlreadyStopped = true;
					}
				}
				catch (SecurityException)
				{
				}
			}
		}

		/// <summary>
		/// Must run on the dialog thread: it is called directly inside Run and otherwise only
		/// through UpdateLabel's BeginInvoke.
		/// </summary>
		private void ThreadUnsafeUpdateLabel()
		{
			if (m_printStatus != null)
			{
				m_printStatus.CurrentPage(m_theParent.CurrentPage);
			}
		}

		/// <summary>
		/// Does nothing before the window handle exists, so page starts that come that early simply
		/// skip their label update.
		/// </summary>
		internal void UpdateLabel()
		{
			if (m_printStatus != null)
			{
				try
				{
					if (m_printStatus.IsHandleCreated)
					{
						m_printStatus.BeginInvoke(new MethodInvoker(ThreadUnsafeUpdateLabel));
					}
				}
				catch (SecurityException)
				{
				}
			}
		}

		private void Run()
		{
			try
			{
				lock (this)
				{
					try
					{
						if (m_bAlreadyStopped)
						{
							return;
						}
						m_printStatus = new PrintingStatus(this, m_strDocName, m_nToPage);
						ThreadUnsafeUpdateLabel();
						if (m_printStatus != null)
						{
							m_printStatus.Visible = true;
						}
					}
					catch (SecurityException)
					{
					}
				}
				if (!m_bAlreadyStopped)
				{
					// Blocks this thread in the dialog's message loop until the form closes.
					Application.Run(m_printStatus);
				}
			}
			finally
			{
				// Disposing under the same lock means Stop never works on a dialog that is partway
				// through being torn down.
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

	/// <summary>
	/// Starts at 1 and is reset in OnStartPrint; each page end reports it through PrintingProgress
	/// and then increments it.
	/// </summary>
	private int pageNumber = 1;

	private BackgroundThread backgroundThread;

	/// <summary>
	///     Occurs when the printing has been aborted by user.
	/// </summary>
	public event PrintAbortedEventHandler PrintAborted;

	/// <summary>
	///     Occurs when the page printed.
	/// </summary>
	public event PrintProgressEventHandler PrintingProgress;

	/// <summary>
	/// Hands out the PrintingProgress subscribers, or an empty array when there are none.
	/// </summary>
	Delegate[] IDelegateProvider.GetDelegates()
	{
		if (this.PrintingProgress == null)
		{
			return new Delegate[0];
		}
		return this.PrintingProgress.GetInvocationList();
	}

	/// <summary>
	/// Disposes the object
	/// </summary>
	void IDisposable.Dispose()
	{
		// Only drops the reference; it does not close the dialog, which Stop or OnEndPrint does.
		backgroundThread = null;
	}

	internal void Stop()
	{
		if (backgroundThread != null)
		{
			backgroundThread.Stop();
		}
	}

	internal int CurrentPage => pageNumber;

	/// <summary>
	/// False whenever no dialog thread exists, such as in a non-interactive session or after an
	/// error cleared the field.
	/// </summary>
	bool IStatusDialogController.IsCanceled => backgroundThread?.Canceled ?? false;

	void IStatusDialogController.OnStartPrint(System.Drawing.Printing.PrinterSettings printerSettings, string documentName)
	{
		int printCount = 0;
		// Example: SomePages with FromPage 3 and ToPage 7 gives printCount 7 - 3 + 1 = 5 and
		// resets the counter to 1; AllPages uses MaximumPage as the count; any other range leaves
		// the count at 0 and the counter at FromPage.
		pageNumber = printerSettings.FromPage;
		// With no interactive user no dialog thread is made, so cancellation is never seen and
		// label updates are skipped.
		if (SystemInformation.UserInteractive)
		{
			switch (printerSettings.PrintRange)
			{
			case System.Drawing.Printing.PrintRange.AllPages:
				pageNumber = 1;
				printCount = printerSettings.MaximumPage;
				break;
			case System.Drawing.Printing.PrintRange.SomePages:
				printCount = printerSettings.ToPage - pageNumber + 1;
				pageNumber = 1;
				break;
			}
			backgroundThread = new BackgroundThread(this, documentName, printCount);
		}
	}

	/// <summary>
	/// Called before the document is printed.
	/// </summary>
	/// <param name="prnDoc">The document being printed.</param>
	/// <param name="ppea">A <see cref="T:System.Drawing.Printing.PrintEventArgs"/> that contains the event data.</param>
	public override void OnStartPrint(System.Drawing.Printing.PrintDocument prnDoc, System.Drawing.Printing.PrintEventArgs ppea)
	{
		WithTryCatch(displayDialog: true, delegate
		{
			if (!prnDoc.PrinterSettings.IsValid)
			{
				// An invalid printer shows a message and cancels the job before the base
				// controller starts it.
				MessageBox.Show("Printer settings are invalid.", Form.ActiveForm?.Text ?? "ActiveReports");
				ppea.Cancel = true;
			}
			else
			{
				((IStatusDialogController)this).OnStartPrint(prnDoc.PrinterSettings, prnDoc.DocumentName);
				base.OnStartPrint(prnDoc, ppea);
			}
		});
	}

	void IStatusDialogController.OnStartPage()
	{
		if (backgroundThread != null)
		{
			if (backgroundThread.Canceled)
			{
				if (this.PrintAborted != null)
				{
					this.PrintAborted(this, EventArgs.Empty);
				}
			}
			else
			{
				backgroundThread.UpdateLabel();
			}
		}
	}

	/// <summary>
	/// Called before each page is printed.
	/// </summary>
	/// <param name="prnDoc">The document being printed.</param>
	/// <param name="ppea">A <see cref="T:System.Drawing.Printing.PrintPageEventArgs"/> that contains the event data.</param>
	/// <returns>The graphics context to use for customization of the page being printed.</returns>
	public override System.Drawing.Graphics OnStartPage(System.Drawing.Printing.PrintDocument prnDoc, System.Drawing.Printing.PrintPageEventArgs ppea)
	{
		// Only when both dimensions are non-positive is the page cancelled outright, returning no
		// graphics context.
		if (ppea.PageBounds.Width <= 0 && ppea.PageBounds.Height <= 0)
		{
			ppea.Cancel = true;
			return null;
		}
		bool returnNull = false;
		WithTryCatch(displayDialog: false, delegate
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
						// Checking ppea.Cancel first keeps PrintAborted from firing again for a
						// page that is already cancelled.
						if (!ppea.Cancel)
						{
							ppea.Cancel = true;
							if (this.PrintAborted != null)
							{
								this.PrintAborted(this, EventArgs.Empty);
							}
						}
					}
					else
					{
						backgroundThread.UpdateLabel();
					}
				}
			}
		});
		// Invalid printer settings return null instead of asking the base controller for a
		// graphics context.
		if (!returnNull)
		{
			return base.OnStartPage(prnDoc, ppea);
		}
		return null;
	}

	void IStatusDialogController.OnEndPage()
	{
		if (backgroundThread != null && backgroundThread.Canceled && this.PrintAborted != null)
		{
			this.PrintAborted(this, EventArgs.Empty);
		}
		if (this.PrintingProgress != null)
		{
			this.PrintingProgress(this, new PrintProgressEventArgs(pageNumber));
		}
		pageNumber++;
	}

	/// <summary>
	/// Called after each page is printed.
	/// </summary>
	/// <param name="prnDoc">The document being printed.</param>
	/// <param name="ppea">A <see cref="T:System.Drawing.Printing.PrintPageEventArgs"/> that contains the event data.</param>
	public override void OnEndPage(System.Drawing.Printing.PrintDocument prnDoc, System.Drawing.Printing.PrintPageEventArgs ppea)
	{
		WithTryCatch(displayDialog: false, delegate
		{
			if (!prnDoc.PrinterSettings.IsValid)
			{
				ppea.Cancel = true;
			}
			else
			{
				if (backgroundThread != null && backgroundThread.Canceled)
				{
					if (!ppea.Cancel)
					{
						ppea.Cancel = true;
						if (this.PrintAborted != null)
						{
							this.PrintAborted(this, EventArgs.Empty);
						}
					}
				}
				// Progress for the page is raised only after the base controller has ended it.
				base.OnEndPage(prnDoc, ppea);
				if (this.PrintingProgress != null)
				{
					this.PrintingProgress(this, new PrintProgressEventArgs(pageNumber));
				}
				pageNumber++;
			}
		});
	}

	void IStatusDialogController.OnEndPrint()
	{
		if (backgroundThread != null && backgroundThread.Canceled && this.PrintAborted != null)
		{
			this.PrintAborted(this, EventArgs.Empty);
		}
		if (backgroundThread != null)
		{
			backgroundThread.Stop();
		}
	}

	/// <summary>
	/// Called after the document has printed.
	/// </summary>
	/// <param name="prnDoc">The document being printed.</param>
	/// <param name="ppea">A <see cref="T:System.Drawing.Printing.PrintEventArgs"/> that contains the event data.</param>
	public override void OnEndPrint(System.Drawing.Printing.PrintDocument prnDoc, System.Drawing.Printing.PrintEventArgs ppea)
	{
		WithTryCatch(displayDialog: false, delegate
		{
			if (!prnDoc.PrinterSettings.IsValid)
			{
				ppea.Cancel = true;
			}
			else
			{
				if (backgroundThread != null && backgroundThread.Canceled)
				{
					if (!ppea.Cancel)
					{
						ppea.Cancel = true;
						if (this.PrintAborted != null)
						{
							this.PrintAborted(this, EventArgs.Empty);
						}
					}
				}
				base.OnEndPrint(prnDoc, ppea);
				if (backgroundThread != null)
				{
					backgroundThread.Stop();
				}
			}
		});
	}

	private void ReportErrorWithAbortThread(Exception e)
	{
		if (backgroundThread != null)
		{
			backgroundThread.Stop();
			backgroundThread = null;
		}
		MessageBox.Show(e.Message, Form.ActiveForm?.Text ?? "ActiveReports");
	}

	/// <summary>
	/// Only Win32Exception, InvalidPrinterException and SecurityException are handled; with
	/// displayDialog true the dialog thread is stopped and the message shown, otherwise they are
	/// swallowed, and any other exception reaches the caller.
	/// </summary>
	private void WithTryCatch(bool displayDialog, Action<bool> action)
	{
		Action<Exception> handler = displayDialog ? new Action<Exception>(ReportErrorWithAbortThread) : new Action<Exception>(delegate
		{
		});
		try
		{
			action(obj: false);
		}
		catch (Win32Exception ex)
		{
			handler(ex);
		}
		catch (InvalidPrinterException ex2)
		{
			handler(ex2);
		}
		catch (SecurityException ex3)
		{
			handler(ex3);
		}
	}
}
