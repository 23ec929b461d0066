using System;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Core.Document;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.Viewer.Common.Rdf;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;


namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
	/// <summary>
	/// Specifies a base class for loading an .rdf document as a ReportModelBase.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public abstract class RdfDocumentReportBase : ReportModelBase
	{
		/// <summary>
		/// Loads the document with a specified <see cref="SectionDocument" /> implementation.
		/// </summary>
		/// <param name="document">A specific <see cref="SectionDocument" /> implementation.</param>
		protected abstract void LoadDocument(SectionDocument document);

		/// <summary>
		/// Represents the synchronization context on which the report model is loaded and to which the results are posted upon the load completion, cancellation, or if there is an error.
		/// </summary>
		protected readonly SynchronizationContext _context;

		readonly IDocumentConsumer _consumer;
		AsyncLoader? _reportLoader;
		bool _disposed;

		/// <summary>
		/// Initializes a new instance of the <see cref="RdfDocumentReportBase" />.
		/// </summary>
		/// <param name="context">The synchronization context to use to invoke the <see cref="OnLoadFinished"/> and <see cref="IDocumentConsumer"/> methods.</param>
		/// <param name="consumer">The document consumer.</param>
		/// <exception cref="ArgumentNullException">
		/// The value of the <paramref name="context"/> parameter is <c>null</c>. <br />
		/// The value of the <paramref name="consumer"/> parameter is <c>null</c>.
		/// </exception>
		protected RdfDocumentReportBase(SynchronizationContext context, IDocumentConsumer consumer)
		{
			if (context == null) throw new ArgumentNullException(nameof(context));
			if (consumer == null) throw new ArgumentNullException(nameof(consumer));
			_context = context;
			_consumer = consumer;
		}

		/// <summary>
		/// Disposes of the <see cref="RdfDocumentReportBase"/> instance.
		/// </summary>
		public override void Dispose()
		{
			// Set before the loader is disposed so posted updates that run afterwards are ignored.
			_disposed = true;
			if (_reportLoader != null)
				_reportLoader.Dispose();
			base.Dispose();
		}

		/// <summary>
		/// Gets or sets <see cref="SectionDocument" />.
		/// </summary>
		public SectionDocument? Document { get; protected set; }

		/// <summary>
		/// Sets a new report model data to be shown in the viewer.
		/// </summary>
		/// <param name="model">The report model data to be shown in the viewer.</param>
		protected void SetDocument(DocumentModel model)
		{
			_consumer.Document = model;
		}

		/// <summary>
		/// Handles an error raised by the given exception e.
		/// </summary>
		/// <param name="e">An error to handle.</param>
		protected void HandleError(Exception e) => HandleError(_consumer, e);

		/// <summary>
		/// Creates the <see cref="IDelegateCommand"/> object.
		/// </summary>
		protected override IDelegateCommand CreateExecuteCommand()
		{
			// Loading can't be restarted while a load is in progress.
			return new DelegateCommand(LoadImpl, () => LoadState != LoadState.InProgress);
		}

		/// <summary>
		/// Creates a <see cref="SectionDocument"/> section document.
		/// </summary>
		/// <returns>The created <see cref="SectionDocument"/> section document instance.</returns>
		protected virtual SectionDocument CreateDocument()
		{
			Document = new SectionDocument();
			return Document;
		}

		/// <summary>
		/// Cancels an asynchronous report load.
		/// </summary>
		protected override void CancelLoad()
		{
			base.CancelLoad();
			if (_reportLoader != null)
				_reportLoader.CancelAsync();
		}

		/// <summary>
		/// Gracefully stops the report loading.
		/// </summary>
		protected virtual void GracefullyStopReportLoading()
		{
		}


		/// <summary>
		/// Gets whether the <see cref="SectionDocument" />  of the report is changeable so that the report load can be asynchronous.
		/// </summary>
		protected virtual bool IsDocumentChangeable => true;

		/// <summary>
		/// Loads the report.
		/// </summary>
		void LoadImpl()
		{
			// Sent synchronously so the wait message is on before the page handler checks it.
			_context.Send(_ => _consumer.ShowWaitMessage = true, null);
			LoadState = LoadState.NotStarted;

			var index = 0;
			var maxPageSize = Size.Empty;
			var isModelSet = false;

			var document = CreateDocument();
			var model = new RdfDocumentModel(document) { TotalPageCount = MaxTotalPageCount };
			// CreateDocument or the model setup may have set LoadState to Error; loading stops
			// without attaching handlers.
			if (LoadState == LoadState.Error) return;

			// Posting by default lets the load thread go on rendering while the UI catches up; a
			// document that can't change is loaded on the calling thread, so updates are sent
			// synchronously instead.
			var postMethod = (Action<SendOrPostCallback, object>)_context.Post;
			if (!IsDocumentChangeable)
				postMethod = _context.Send;

			// Runs on each page-collection change. Index and maxPageSize persist across calls so
			// only pages added since the last call are measured.
			ChangedEventHandler h = (s, e) =>
			{
				if (_reportLoader?.PendingCancellation == true)
					return;

				var count = document.Pages.Count;
				maxPageSize = CalcMaxPageSize(document, count, maxPageSize, ref index);
				if (!isModelSet && count > 0)
				{
					postMethod(_ => SetDocument(model), null);
					isModelSet = true;
				}

				if (_consumer.ShowWaitMessage && count > 0)
					postMethod(_ => _consumer.ShowWaitMessage = false, null);

				postMethod(_ => SetPageCountAndSize(model, count, maxPageSize), null);
				// Stops loading once exactly NumberOfPages pages exist; a NumberOfPages of zero
				// means no limit.
				if (count == NumberOfPages && NumberOfPages != 0)
					_reportLoader?.CancelAsync();
			};

			document.Pages.Changed += h;
			LoadState = LoadState.InProgress;
			ExtractBookmarksAction = () => model.Bookmarks = document.ExtractBookmarks() ?? new Rendering.Components.ToC.TocTreeNode(string.Empty);
			ClearBookmarksAction = () => model.Bookmarks = new Rendering.Components.ToC.TocTreeNode(string.Empty);

			if (!IsDocumentChangeable)
			{
				// While the load blocks this thread, pumping messages on each page change keeps
				// the UI responsive.
				ChangedEventHandler stubChangedEventHandler = (sender, args) =>
				{
					Application.DoEvents();
				};
				document.Pages.Changed += stubChangedEventHandler;
				LoadDocument(document);
				document.Pages.Changed -= stubChangedEventHandler;
				// Runs the page handler once by hand, because page changes during the blocking
				// load went only to the stub.
				h(null, EventArgs.Empty);
				postMethod(_ => OnLoadFinished(false, model, document.Pages, h, true), null);
				if (!isModelSet)
					postMethod(_ => SetDocument(model), null);
				return;
			}

			if (_reportLoader is null)
				_reportLoader = new AsyncLoader();
			_reportLoader.LoadAsync(
			() =>
			{
				LoadDocument(document);
				// Remeasures every page from the first after the load, so the final size covers
				// pages whose change events were skipped after a cancellation request.
				index = 0;
				maxPageSize = CalcMaxPageSize(model.Document, document.Pages.Count, model.MaxPageSize, ref index);
				var count = document.Pages.Count;
				postMethod(_ => SetPageCountAndSize(model, count, maxPageSize), null);
			},
			cancelled => postMethod(_ => OnLoadFinished(cancelled, model, document.Pages, h, isModelSet), null),
			(exception) => HandleError(_consumer, exception),
			GracefulShutdownTimeoutMs, GracefullyStopReportLoading);
		}
		/// <summary>
		/// Cancels at most once, then drops the loader so the next load creates a fresh one.
		/// </summary>
		protected void CallCancelAsync()
		{
			if (_reportLoader != null && !_reportLoader.PendingCancellation)
			{
				_reportLoader.CancelAsync();
				_reportLoader = null;
			}
		}
		void OnLoadFinished(bool cancelled, RdfDocumentModel model, PagesCollection pages, ChangedEventHandler h, bool isFirstPageReady)
		{
			_consumer.ShowWaitMessage = false;
			// Reported as Cancelled only when the page limit is set and was exceeded; any other
			// cancellation counts as Loaded.
			LoadState = cancelled && pages.Count > NumberOfPages && NumberOfPages != 0 ? LoadState.Cancelled : LoadState.Loaded;
			ExtractBookmarksAction();
			model.PageCount = model.TotalPageCount = pages.Count;
			// Detaches the handler so late page changes no longer post updates to the model.
			pages.Changed -= h;
			// Shows the document here only if no page had set it earlier and no cancellation is
			// pending.
			if (!isFirstPageReady && _reportLoader?.PendingCancellation == false)
			{
				SetDocument(model);
			}
		}

		/// <summary>
		/// Widens maxPageSize by every page from index up to count and leaves index at count, so a
		/// later call resumes where this one stopped. For example, pages 600x800 and 800x600 give
		/// 800x800.
		/// </summary>
		internal static Size CalcMaxPageSize(SectionDocument document, int count, Size maxPageSize, ref int index)
		{
			while (index < count)
			{
#pragma warning disable CA1062 // Validate arguments of public methods
				var page = document.Pages[index];
#pragma warning restore CA1062 // Validate arguments of public methods
				maxPageSize = new Size(Math.Max(maxPageSize.Width, (double) page.Width), Math.Max(maxPageSize.Height, (double) page.Height));
				index++;
			}

			return maxPageSize;
		}

		void SetPageCountAndSize(RdfDocumentModel model, int count, Size maxPageSize)
		{
			// Posted updates can arrive after disposal; they are dropped then.
			if (_disposed)
				return;
			// Never reports more pages than the document holds when the posted update runs; for
			// example, a posted count of 12 against 10 present pages gives 10.
			model.PageCount = model.Document != null ? Math.Min(model.Document.Pages.Count, count) : count;
			model.MaxPageSize = maxPageSize;
		}
	}
}
