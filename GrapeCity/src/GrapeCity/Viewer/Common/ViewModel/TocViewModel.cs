namespace GrapeCity.Viewer.Common.ViewModel
{
	using TocTreeNode = GrapeCity.ActiveReports.Rendering.Components.ToC.TocTreeNode;
	using System;
	using System.ComponentModel;
	using GrapeCity.ActiveReports.Rendering.Components.ToC;
	using GrapeCity.Viewer.Common.Model;
	using GrapeCity.ActiveReports.Viewer.Common.Internal;

	/// <summary>
	/// The toc view model.
	/// </summary>
	public class TocViewModel : ActiveModel
	{
		private readonly ViewerModel _model;

		private object _contextMenu;
		/// <summary>
		/// The pane starts out expanded.
		/// </summary>
		private bool _expanded = true;
		private string _text;

		/// <summary>
		/// Initializes a new instance of the <see cref="TocViewModel"/> class.
		/// </summary>
		/// <param name="model">Viewer model</param>
		public TocViewModel(ViewerModel model)
		{
			if (model == null)
			{
				throw new ArgumentNullException(nameof(model));
			}

			this._model = model;
			// The listener is hooked up only at run time. At design time AllBookmarks is not
			// raised again when the bookmarks change.
			if (DesignToolState.NotInDesignTool)
			{
				this._model.Listen(
					a => a.Document,
					b => b.Bookmarks,
					() => this.RaisePropertyChanged(() => this.AllBookmarks));
			}

			// The commands read Report when they run, not when they are built, so they act on
			// whatever report the model holds then.
			this.ClearToc = new DelegateCommand(() => { this._model.Report.ClearBookmarks(); });
			this.RefreshToc = new DelegateCommand(() => { this._model.Report.RefreshBookmarks(); });
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="TocViewModel"/> class.
		/// A copy constructor for cloning view models.
		/// </summary>
		/// <param name="toc">
		/// The TOC.
		/// </param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected TocViewModel(TocViewModel toc)
			: this(toc._model)
		{
		}

		/// <summary>
		/// Gets all bookmarks.
		/// </summary>
		public TocTreeNode AllBookmarks => this._model.Document.Bookmarks;

		/// <summary>
		/// Gets or sets the selected bookmark.
		/// </summary>
		public TocTreeNode SelectedBookmark
		{
			// The getter always returns a fresh, unnamed node, so the binding never holds a
			// selection and picking the same bookmark again still reaches the setter.
			get => new TocTreeNode(string.Empty);
			set
			{
				// A null value or a node without a name does nothing. This also covers the empty
				// node the getter hands back.
				if (string.IsNullOrEmpty(value?.Name))
				{
					return;
				}

				// Bookmark pages are 1-based and the page index is 0-based, so page 3 selects
				// index 2. A bookmark with page 0 gives index -1.
				this._model.CurrentPane.CurrentPageIndex = value.Page - 1;
				this._model.CurrentPane.ScrollArea = value.Area;

				this.RaisePropertyChanged(() => this.SelectedBookmark);
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether expanded.
		/// </summary>
		public bool Expanded
		{
			get => this._expanded;
			set
			{
				this._expanded = value;
				this.RaisePropertyChanged(() => this.Expanded);
			}
		}

		/// <summary>
		/// Gets the clear toc.
		/// </summary>
		public IDelegateCommand ClearToc { get; private set; }

		/// <summary>
		/// Gets the refresh toc.
		/// </summary>
		public IDelegateCommand RefreshToc { get; private set; }

		/// <summary>
		/// Gets or sets the context menu.
		/// </summary>
		public object ContextMenu
		{
			get => this._contextMenu;
			set
			{
				this._contextMenu = value;
				this.RaisePropertyChanged(() => this.ContextMenu);
			}
		}

		/// <summary>
		/// Gets or sets the text.
		/// </summary>
		public string Text
		{
			get => this._text;
			set
			{
				this._text = value;
				this.RaisePropertyChanged(() => this.Text);
			}
		}
	}
}
