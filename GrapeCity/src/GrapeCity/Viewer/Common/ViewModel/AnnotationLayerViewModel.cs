/*
 * Builds the view-model for one page's annotation layer. It holds a read-only list of item
 * view-models, one for every annotation on the page, and a list of adorners for the book's
 * selected items when the selection is on this page and the pane is active. Outside the design
 * tool it listens to the book selection, the page's item collection and the pane's IsActive flag,
 * and rebuilds the affected list on each change. HitTest checks a point against adorner handles
 * first and item bounds second. Dispose releases the listeners and then every child view-model.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.Viewer.Common.Model.Annotations;
using System;
using System.Collections.Specialized;
using System.Diagnostics.CodeAnalysis;
using AnnotationCollection = System.Collections.ObjectModel.ReadOnlyCollection<GrapeCity.Viewer.Common.Model.Annotations.AnnotationItem>;

namespace GrapeCity.Viewer.Common.ViewModel
{
	public sealed class AnnotationLayerViewModel : ActiveModel, IDisposable
	{
		/// <summary>
		/// Result of HitTest; Item stays null when Handle is None.
		/// </summary>
		public sealed class HitTestInfo
		{
			public static HitTestInfo CreateEmpty() => new HitTestInfo { Handle = AdornerHandleType.None };

			public bool IsEmpty => Handle == AdornerHandleType.None;
			public AnnotationItem Item { get; internal set; }
			public AdornerHandleType Handle { get; internal set; }
		}

		/// <summary>
		/// Shared placeholder with no page items, no adorners and no listeners.
		/// </summary>
		public static readonly AnnotationLayerViewModel EmptyPage = new AnnotationLayerViewModel();

		private readonly AnnotationsPage _page;
		private IList<BorderedAdornerViewModel> _adorners;
		private IList<AnnotationItemViewModel> _items;
		private readonly DisposablesCollection _disposables = new DisposablesCollection();

		private AnnotationLayerViewModel()
		{
			_adorners = Array.Empty<BorderedAdornerViewModel>();
			_items = Array.Empty<AnnotationItemViewModel>();
			_page = AnnotationsPage.NullInstance;
		}

		internal AnnotationLayerViewModel(AnnotationBook book, int pageIndex)
			: this(book, pageIndex, null)
		{
		}

		internal AnnotationLayerViewModel(AnnotationBook book, int pageIndex, ReportPaneModel reportPaneModel)
		{
			_page = book.Pages[pageIndex];
			// With no pane model, the view always counts as active.
			Func<bool> isViewActive = () => reportPaneModel == null || reportPaneModel.IsActive;
			if (GrapeCity.ActiveReports.Viewer.Common.Internal.DesignToolState.NotInDesignTool)
			{
				_disposables.Add(
					book.Listen(b => b.Selection, () => CreateAdorners(book, pageIndex, isViewActive())),
					_page.ListenCollection(p => p.Items, (NotifyCollectionChangedEventArgs args) =>
					{
						// Old item view-models are disposed before they are replaced, so their
						// listeners on the items are released.
						foreach (AnnotationItemViewModel old in Items)
							old.Dispose();
						Items = _page.Items.Select(item => new AnnotationItemViewModel(item)).ToList().AsReadOnly();
					})
				);
				if (reportPaneModel != null)
					_disposables.Add(
						reportPaneModel.Listen(p => p.IsActive, () => CreateAdorners(book, pageIndex, reportPaneModel.IsActive))
					);
			}
			// This runs after the listeners are added. _adorners is still null here, so this first
			// call always sets either an empty array or the selection's adorners.
			CreateAdorners(book, pageIndex, isViewActive());
			_items = _page.Items.Select(item => new AnnotationItemViewModel(item)).ToList().AsReadOnly();
		}

		private void CreateAdorners(AnnotationBook book, int pageIndex, bool isPaneActive)
		{
			if (Adorners != null)
				Adorners.ForEach(a => a.Dispose());
			// Example: a selection on page 2 and a pageIndex of 3 give no adorners. A list that is
			// already empty is kept rather than replaced.
			if (book.Selection.IsEmpty || book.Selection.PageIndex != pageIndex || !isPaneActive)
			{
				if (Adorners == null || Adorners.Count != 0)
				{
					Adorners = new BorderedAdornerViewModel[0];
				}
			}
			else
			{
				Adorners = book.Selection.Items
					.Select(item => new BorderedAdornerViewModel(item))
					.ToList()
					.AsReadOnly();
			}
		}

		public IList<BorderedAdornerViewModel> Adorners
		{
			get { return _adorners; }
			private set { SetProperty(() => Adorners, ref _adorners, value); }
		}

		public IList<AnnotationItemViewModel> Items
		{
			get { return _items; }
			private set { SetProperty(() => Items, ref _items,value); }
		}

		public HitTestInfo HitTest(double x, double y)
		{
			// Adorners are tried first, so a handle of a selected item wins over any item beneath
			// it. Page items then match in collection order and always report Move, whatever the
			// item's edit caps.
			foreach (BorderedAdornerViewModel a in _adorners)
			{
				AdornerHandleType type = a.HitTest(x, y);
				if (type != AdornerHandleType.None)
				{
					return new HitTestInfo { Item = a.HostItem, Handle = type };
				}
			}
			foreach (AnnotationItem a in _page.Items)
			{
				if (a.Bounds.Contains(x, y))
				{
					return new HitTestInfo { Item = a, Handle = AdornerHandleType.Move };
				}
			}
			return new HitTestInfo { Handle = AdornerHandleType.None }; ;
		}

		public void Dispose()
		{
			_disposables.Dispose();
			foreach (AnnotationItemViewModel item in _items)
				item.Dispose();
			foreach (BorderedAdornerViewModel adorner in _adorners)
				adorner.Dispose();
		}
	}
}
