/*
 * Prints pages through the standard print controller. A caller can stop printing through the
 * Cancel property and follow progress through the PrintingProgress event, whose handlers are also
 * handed out as delegates.
 */
using GrapeCity.ActiveReports.Printing;
using GrapeCity.ActiveReports.Win.Internal;
using System;
using System.Drawing.Printing;

namespace GrapeCity.ActiveReports.Win.Printing
{
	/// <summary>
	/// Print controller for handling progress and cancellation.
	/// </summary>
	[Obsolete("This class is obsolete. All needed functionality can be found in Document class", false)]
	public class ActiveReportPrintController : StandardPrintController, IDisposable, IDelegateProvider {
		/// <summary>
		/// Zero-based count of completed pages; it advances only for pages that were not cancelled.
		/// </summary>
		private int pageNumber;

		public event PrintAbortedEventHandler PrintAborted {
			add {
			}
			remove {
			}
		}

		public event PrintProgressEventHandler PrintingProgress;
		void IDisposable.Dispose(){
		}

		Delegate[] IDelegateProvider.GetDelegates() {
			if (PrintingProgress == null)
				return new Delegate[0];
			return PrintingProgress.GetInvocationList();
		}

		/// <summary>
		/// Indicates whether the document printing should be cancelled at OnEndPage() method.
		/// </summary>
		public bool Cancel {
			get;
			set;
		}

		/// <exclude />
		public override void OnEndPage(PrintDocument prnDoc, PrintPageEventArgs ppea)
		{
			ppea.Cancel = Cancel;
			base.OnEndPage(prnDoc, ppea);
			// Progress is raised after the base call even for a cancelled page, reporting the
			// count from before this page.
			PrintingProgress?.Invoke(this, new PrintProgressEventArgs(pageNumber));
			if (!ppea.Cancel)
				pageNumber++;
		}

		/// <exclude />
		public override System.Drawing.Graphics OnStartPage(PrintDocument prnDoc, PrintPageEventArgs ppea)
		{
			// A page whose width and height are both zero or negative is cancelled and gets no
			// graphics.
			if (ppea.PageBounds.Width <= 0 && ppea.PageBounds.Height <= 0) {
				ppea.Cancel = true;
				return null;
			}
			ppea.Cancel = Cancel;
			return base.OnStartPage(prnDoc, ppea);
		}
	}
}
