/*
 * Builds the sidebar's child panes (TOC, thumbnails, search, parameters, interactivity) from one
 * ViewerModel. Most visibility and enabled flags read and write that model directly. The TOC,
 * parameters and interactivity flags also depend on the document's bookmarks, the report's
 * parameters and the interactivity filters, and their setters are ignored when that content is
 * absent. Model subscriptions turn model changes into property-change notifications for these
 * flags. A report change resets the active tab to the first visible pane. Tabs map to indexes 0 to
 * 4 for index-based tab controls.
 */
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.Viewer.Common.ViewModel
{
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public class SidebarViewModel : ActiveModel, System.IDisposable
	{
		private readonly ViewerModel _viewerModel;

		public SidebarViewModel(IApplicationContext applicationContext, ViewerModel model)
		{
			if (model == null)
				throw new System.ArgumentNullException(nameof(model));

			_viewerModel = model;

			Toc = new TocViewModel(_viewerModel);
			ThumbnailsPane = new ThumbnailsViewModel(_viewerModel, applicationContext);
			SearchPane = new SearchPanelViewModel(_viewerModel, applicationContext);
			ParamsViewModel = new ParametersViewModel(_viewerModel);
			// This reads _viewerModel.Document at construction, so a document must already exist.
			// Later report or interactivity changes rebind the pane to the new document's
			// Interactivity.
			InteractivityPane = new ActiveReports.Viewer.Common.ViewModel.Interactivity.InteractivityPanelViewModel(_viewerModel.Document.Interactivity,new ViewerNavigationService(_viewerModel));

			if (DesignToolState.NotInDesignTool) //only if designtool is not running...
				SubscribeToModelChanges();
		}

		private void SubscribeToModelChanges()
		{
			// If parameters disappear while the Parameters tab is active, the sidebar falls back
			// to DefaultTab so no empty tab stays selected.
			_viewerModel.Listen(m => m.Report, r => r.HasParameters, () =>
			{
				if (!_viewerModel.Report.HasParameters && ActiveTab == SidebarTabs.Parameters)
				{
					ActiveTab = DefaultTab;
				}
				RaisePropertyChanged(() => ParamsPanelVisible);
				RaisePropertyChanged(() => ParamsPanelEnabled);
			});
			// A new report picks a fresh default tab and rebinds interactivity to the new
			// document.
			_viewerModel.Listen(m => m.Report, () =>
			{
				ActiveTab = DefaultTab;
				InteractivityPane.RebindModel(_viewerModel.Document.Interactivity);
			});
			// The TOC flags depend on whether the bookmark root has children, so they are
			// re-raised whenever the bookmark collection changes.
			_viewerModel.ListenCollection(m => m.Document, d => d.Bookmarks, (_) =>
			{
				RaisePropertyChanged(() => TocPanelVisible);
				RaisePropertyChanged(() => TocPanelEnabled);
			});
			_viewerModel.Listen(m => m.Document, d => d.Interactivity, () =>
			{
				InteractivityPane.RebindModel(_viewerModel.Document.Interactivity);
				RaisePropertyChanged(() => InteractivityPanelVisible);
				RaisePropertyChanged(() => InteractivityPanelEnabled);
			});
			_viewerModel.Listen(m => m.AutoExecuteWithDefaultParams, () =>
			{
				RaisePropertyChanged(() => AutoExecuteWithDefaultParams);
				RaisePropertyChanged(() => ParamsPanelVisible);
				RaisePropertyChanged(() => ParamsPanelEnabled);
			});
			// ActiveTab and ActiveTabIndex both derive from ActiveSidebarPane, so both are raised
			// when it changes.
			_viewerModel.Listen(m => m.ActiveSidebarPane, () =>  RaisePropertyChanged(() => ActiveTab));
			_viewerModel.Listen(m => m.ActiveSidebarPane, () => RaisePropertyChanged(() => ActiveTabIndex));
			_viewerModel.Listen(m => m.IsParamsPanelEnabled, () => RaisePropertyChanged(() => ParamsPanelEnabled));
			_viewerModel.Listen(m => m.IsParamsPanelVisible, () => RaisePropertyChanged(() => ParamsPanelVisible));
			_viewerModel.Listen(m => m.IsTocVisible, () => RaisePropertyChanged(() => TocPanelVisible));
			_viewerModel.Listen(m => m.IsTocEnabled, () => RaisePropertyChanged(() => TocPanelEnabled));
			_viewerModel.Listen(m => m.IsSearchPanelVisible, () => RaisePropertyChanged(() => SearchPanelVisible));
			_viewerModel.Listen(m => m.IsSearchPanelEnabled, () => RaisePropertyChanged(() => SearchPanelEnabled));
			_viewerModel.Listen(m => m.IsThumbnailPanelVisible, () => RaisePropertyChanged(() => ThumbnailPanelVisible));
			_viewerModel.Listen(m => m.IsThumbnailPanelEnabled, () => RaisePropertyChanged(() => ThumbnailPanelEnabled));
			_viewerModel.Listen(m => m.IsInteractivityPanelVisible, () => RaisePropertyChanged(() => InteractivityPanelVisible));
			_viewerModel.Listen(m => m.IsInteractivityPanelEnabled, () => RaisePropertyChanged(() => InteractivityPanelEnabled));
		}

		/// <summary>
		/// Disposes the interactivity pane created in the constructor.
		/// </summary>
		public void Dispose()
		{
			this.InteractivityPane?.Dispose(); 
		}

		/// <summary>
		/// Toc has a private setter, so this is the only way to swap the TOC pane after
		/// construction.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public void ReplaceTocViewModel(TocViewModel toc)
		{
			Toc = toc;
		}

		public TocViewModel Toc { get; private set; }

		public ThumbnailsViewModel ThumbnailsPane { get; private set; }

		public SearchPanelViewModel SearchPane { get; private set; }

		public ParametersViewModel ParamsViewModel { get; private set; }

		public ActiveReports.Viewer.Common.ViewModel.Interactivity.InteractivityPanelViewModel InteractivityPane { get; private set; }

		/// <summary>
		/// Visible only when the model flag is set and the bookmark root exists with children. A
		/// missing or leaf-only root yields false, and the setter leaves the model untouched in
		/// that case.
		/// </summary>
		public bool TocPanelVisible
		{
			get
			{
				var tocNode = _viewerModel.Document.Bookmarks;
				return _viewerModel.IsTocVisible && ((tocNode != null)? !tocNode.IsLeaf : false);
			}
			set
			{
				var tocNode = _viewerModel.Document.Bookmarks;
				if (tocNode != null)
				{
					if (!tocNode.IsLeaf)
						_viewerModel.IsTocVisible = value;
				}
			}
		}

		public bool TocPanelEnabled
		{
			get
			{
				var tocNode = _viewerModel.Document.Bookmarks;
				return _viewerModel.IsTocEnabled && ((tocNode !=null) ? !tocNode.IsLeaf : false);
			}
			set
			{
				var tocNode = _viewerModel.Document.Bookmarks;
				if (tocNode != null)
				{
					if (!tocNode.IsLeaf)
						_viewerModel.IsTocEnabled = value;
				}
			}
		}

		public bool ThumbnailPanelVisible
		{
			get { return _viewerModel.IsThumbnailPanelVisible; }
			set { _viewerModel.IsThumbnailPanelVisible = value; }
		}

		public bool ThumbnailPanelEnabled
		{
			get { return _viewerModel.IsThumbnailPanelEnabled; }
			set { _viewerModel.IsThumbnailPanelEnabled = value; }
		}

		public bool SearchPanelVisible
		{
			get { return _viewerModel.IsSearchPanelVisible; }
			set { _viewerModel.IsSearchPanelVisible = value; }
		}

		public bool SearchPanelEnabled
		{
			get { return _viewerModel.IsSearchPanelEnabled; }
			set { _viewerModel.IsSearchPanelEnabled = value; }
		}

		/// <summary>
		/// Requires parameters. Beyond that, the panel shows if its flag is set or if the report
		/// does not auto-execute with defaults. For example, HasParameters true, flag false and
		/// AutoExecute false gives true.
		/// </summary>
		public bool ParamsPanelVisible
		{
			get
			{
				return _viewerModel.Report.HasParameters && (_viewerModel.IsParamsPanelVisible || !AutoExecuteWithDefaultParams);
			}
			set
			{
				if (_viewerModel.Report.HasParameters)
					_viewerModel.IsParamsPanelVisible = value;
			}
		}

		public bool ParamsPanelEnabled
		{
			get { return _viewerModel.Report.HasParameters && (_viewerModel.IsParamsPanelEnabled || !AutoExecuteWithDefaultParams); }
			set { if (_viewerModel.Report.HasParameters) _viewerModel.IsParamsPanelEnabled = value; }
		}

		/// <summary>
		/// While the Interactivity tab is active it counts as visible even without filters, so the
		/// selected tab is not reported hidden.
		/// </summary>
		public bool InteractivityPanelVisible
		{
			get { return ActiveTab == SidebarTabs.Interactivity || (_viewerModel.IsInteractivityPanelVisible && InteractivityPane.HasFilters);}
			set {if(InteractivityPane.HasFilters) _viewerModel.IsInteractivityPanelVisible = value;}
		}

		public bool InteractivityPanelEnabled
		{
			get { return _viewerModel.IsInteractivityPanelEnabled && InteractivityPane.HasFilters; }
			set { if (InteractivityPane.HasFilters) _viewerModel.IsInteractivityPanelEnabled = value; }
		}

		public bool AutoExecuteWithDefaultParams
		{
			get { return _viewerModel.AutoExecuteWithDefaultParams; }
			set { _viewerModel.AutoExecuteWithDefaultParams = value; }
		}

		public SidebarTabs ActiveTab
		{
			get { return _viewerModel.ActiveSidebarPane; }
			set
			{
				_viewerModel.ActiveSidebarPane = value;
			}
		}

		/// <summary>
		/// This maps between the tab enum and positions 0 to 4, in the order used by the two
		/// converters below.
		/// </summary>
		public int ActiveTabIndex
		{
			get { return SidebarTabToIndex(ActiveTab); }
			set { ActiveTab = IndexToSidebar(value); }
		}

		private SidebarTabs IndexToSidebar(int index)
		{
			// An out-of-range index such as 7 returns the current tab, so setting ActiveTabIndex
			// to it leaves the selection as it was.
			if (index < 0 || index > 4)
				return ActiveTab;
			switch (index)
			{
				case 0:
					return SidebarTabs.Thumbs;
				case 1:
					return SidebarTabs.Toc;
				case 2:
					return SidebarTabs.Search;
				case 3:
					return SidebarTabs.Parameters;
				case 4:
					return SidebarTabs.Interactivity;
				default:
					return ActiveTab;
			}
		}

		private static int SidebarTabToIndex(SidebarTabs tab)
		{
			switch (tab)
			{
				case SidebarTabs.Thumbs:
					return 0;
				case SidebarTabs.Toc:
					return 1;
				case SidebarTabs.Search:
					return 2;
				case SidebarTabs.Parameters:
					return 3;
				case SidebarTabs.Interactivity:
					return 4;
			}
			// Tabs without a position, such as None, map to 0.
			return 0;
		}

		/// <summary>
		/// Returns the first visible pane in fixed priority order: thumbnails, TOC, search,
		/// parameters, interactivity. If none is visible it returns None. Because
		/// InteractivityPanelVisible is true while that tab is active, an active Interactivity tab
		/// with nothing else visible stays selected.
		/// </summary>
		private SidebarTabs DefaultTab
		{
			get
			{
				if (ThumbnailPanelVisible)
					return SidebarTabs.Thumbs;
				if (TocPanelVisible)
					return SidebarTabs.Toc;
				if (SearchPanelVisible)
					return SidebarTabs.Search;
				if (ParamsPanelVisible)
					return SidebarTabs.Parameters;
				if(InteractivityPanelVisible)
					return SidebarTabs.Interactivity;

				return SidebarTabs.None;
			}
		}

		private class ViewerNavigationService : Interactivity.INavigationService
		{
			private ViewerModel _model;

			public ViewerNavigationService(ViewerModel viewerModel)
			{
				_model = viewerModel;
			}

			/// <summary>
			/// Returns false for an unknown bookmark id. Otherwise it moves the current pane to the
			/// target page and then scrolls to the target area within it.
			/// </summary>
			public bool GoToBookmark(string bookmarkId)
			{
				var target = _model.Document.GetBookmark(bookmarkId);
				if (target == null)
					return false;
				_model.CurrentPane.CurrentPageIndex = target.TargetPage;
				_model.CurrentPane.ScrollArea = target.TargetArea;
				
				return true;
			}
		}
	}
}
