using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Diagnostics;
using System.Drawing;
using System.Linq.Expressions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.ArDesigner;
using WGR = GrapeCity.Enterprise.Data.Expressions;
using System.Linq;
using DesignerActionItemCollection = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionItemCollection;
using DesignerActionHeaderItem = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionHeaderItem;
using DesignerActionPropertyItem = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionPropertyItem;
using DesignerActionUIService = GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUIService;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FixedPage
{
	/// <summary>
	/// Represents a designer for <see cref="PageReportModel.FixedPage"/> report component.
	/// </summary>
	[System.ComponentModel.ToolboxItem(false)]
	public sealed class FixedPageDesigner : CompositeReportItemDesignerBase, IWizardProvider
	{
		private IList<PageDescriptor> _pageDescriptors;
		private FixedPageGlyph _defaultControlGlyph;
		private bool _ignoreSizeChanged;
		private IComponentChangeService _changeService;
		private bool _repaintPending;
		private bool _selectPageInProgress;
		private ITabPagesService _tabPagesService;
		private bool _supressRaiseLayoutChangeEvents;

		#region Overriden properties and methods

		internal bool RemoveAllResources = true;

		/// <summary>
		/// Initializes a new instance of the <see cref="FixedPageDesigner"/> class.
		/// </summary>
		public FixedPageDesigner()
		{
			AddShadowProxies();
			ActivePageIndex = 0;
		}

		/// <inheritdoc/>
		public override Length ComponentWidth
		{
			get { return GetActivePageSize().Width; }
		}

		/// <inheritdoc/>
		public override Length ComponentHeight
		{
			get { return GetActivePageSize().Height; }
		}

		protected override void OnSizeChanged(EventArgs e)
		{
			Size = ConversionService.ToDisplaySize(ComponentWidth, ComponentHeight);
			base.OnSizeChanged(e);
		}

		/// <summary>
		/// Gets the associated <see cref="PageReportModel.FixedPage"/> smart panel
		/// report component.
		/// </summary>
		internal PageReportModel.FixedPage FixedPage { get; private set; }

		/// <summary>
		/// Creates a smart panel.
		/// </summary>
		public IWizardNavigator CreateWizard()
		{
			if (SmartPanelTarget == SmartPanelPage.GroupingPage)
			{
				SmartPanelTarget = SmartPanelPage.HomePage;
				return FixedPageWizard.BuildFixedPageGroupSmartPanel(this);
			}

			if (SmartPanelTarget == SmartPanelPage.HomePage)
				return FixedPageWizard.BuildFixedPageHomePage(this);

			return null;
		}

		/// <summary>
		/// Gets the associated <see cref="PageReportModel.FixedPage"/> report component.
		/// </summary>
		public new PageReportModel.FixedPage Component
		{
			get { return base.Component as PageReportModel.FixedPage; }
		}

		/// <summary>
		/// Gets or sets size of the report item.
		/// </summary>
		[ShadowProperty("PropertySize", "PropertySizeDescription")]
		[LocalizedCategory("Layout")]
		protected override DesignSize ComponentSize
		{
			get { return new DesignSize(ComponentWidth, ComponentHeight); }
			set
			{
				if (!UndoService.UndoInProgress)
					value = ReportDesignHelpers.RestrictAtMinSize(value, MinimalSize);

				ReportItem.Width = value.Width;
				ReportItem.Height = value.Height;

				SynchronizeWithComponent();
			}
		}

		/// <inheritdoc/>
		protected internal override DesignSize MaximalSize
		{
			get
			{
				var size = GetMarginBounds().Size;
				return new DesignSize(Length.FromTwips(size.Width, ReportItem.Width.OriginalUnit),
					Length.FromTwips(size.Height, ReportItem.Height.OriginalUnit));
			}
		}

		/// <inheritdoc/>
		internal override StyleDesigner StyleDesigner
		{
			get
			{
				if (_pageDescriptors == null)
					return null;

				if (ActivePageIndex >= 0 && ActivePageIndex < _pageDescriptors.Count)
				{
					var descriptor = _pageDescriptors[ActivePageIndex];
					return descriptor.StyleDesigner;
				}

				return null;
			}
		}

		/// <inheritdoc/>
		protected override PageReportModel.BackgroundImage BackgroundImage
		{
			get
			{
				PageReportModel.Page page = ActivePage;
				if (page == null)
					return null;

				var backgroundImage = page.Style.BackgroundImage;
				if (backgroundImage.Source != ImageSource.Inherited &&
					!backgroundImage.Value.IsInheritedValue() &&
					!backgroundImage.MIMEType.IsInheritedValue() &&
					!backgroundImage.BackgroundRepeat.IsInheritedValue())
				{
					return backgroundImage;
				}

				if (StyleDesigner != null)
				{
					var backgroundImageComputedStyle = StyleDesigner.ComputedStyle.BackgroundImage;
					return new PageReportModel.BackgroundImage()
					{
						Source = backgroundImageComputedStyle.Source,
						Value = backgroundImageComputedStyle.Value,
						MIMEType = backgroundImageComputedStyle.MIMEType,
						BackgroundRepeat = backgroundImageComputedStyle.BackgroundRepeat
					};
				}

				return null;
			}
		}

		/// <inheritdoc/>
		public override Color GetBackgroundColor()
		{
			if (StyleDesigner == null)
				return Color.Transparent;

			return ReportDesignHelpers.ColorFromString(Evaluator.EvaluateAsString(StyleDesigner.ComputedStyle.BackgroundColor));
		}
		#endregion

		#region Overriden members

		/// <inheritdoc/>
		public override Glyph ControlGlyph
		{
			get
			{
				if (_defaultControlGlyph == null)
					EnsureDefaultControlGlyphInitialized();

				return _defaultControlGlyph;
			}
		}

		/// <inheritdoc/>
		public override CompositionCapabilities CanAccept(Point point, object data)
		{
			return new CompositionCapabilities(ActivePageGlyph.GetHitTest(point) != null);
		}

		/// <inheritdoc/>
		public override CompositionCapabilities CanAccept(object data)
		{
			return new CompositionCapabilities(true);
		}

		/// <inheritdoc/>
		public override bool Contains(ReportItemDesigner itemDesigner)
		{
			return ActivePage.ReportItems.Contains(itemDesigner.ReportItem);
		}

		/// <inheritdoc/>
		public override void CopyReportItemProperties(PageReportModel.ReportItem fromItem)
		{
		}

		/// <inheritdoc/>
		protected internal override bool IsItemOverlapped(PageReportModel.ReportItem reportItem)
		{
			if (reportItem == null)
				return false;

			if (!(reportItem.Parent is PageReportModel.Page page))
				return false;

			foreach (PageReportModel.ReportItem item in page.ReportItems)
			{
				if (AreItemsOverlapped(item, reportItem, new PointF(0, 0)))
					return true;
			}

			return false;
		}

		/// <inheritdoc/>
		public override void ReplaceItem(ReportItem oldInstance, ReportItem newInstance)
		{
			if (GetContainerGlyphForItem(oldInstance) != null)
			{
				base.ReplaceItem(oldInstance, newInstance);
				return;
			}

			var host = GetDesignerHost();
			PageReportModel.Page container = null;
			if (oldInstance != null)
			{
				container = GetContainerPageForItem(oldInstance);

				if (container != null)
					Delete(container, oldInstance);
				else
					DefaultGlyph.Container.Delete(oldInstance);

				var restoreRemoveAllResources = RemoveAllResources;
				var setOverflowPlaceHolder = oldInstance.GetType() != newInstance.GetType() || oldInstance.Name != newInstance.Name;
				RemoveAllResources = setOverflowPlaceHolder;
				try
				{
					ReportDesignHelpers.DestroyRecursively(host, oldInstance, this, setOverflowPlaceHolder);
				}
				finally
				{
					RemoveAllResources = restoreRemoveAllResources;
				}
			}
			if (newInstance != null)
			{
				ReportDesignHelpers.SiteReportComponent(host, newInstance);
				if (container != null)
					Insert(container, newInstance, newInstance.ZIndex);
				else
					DefaultGlyph.Container.Insert(newInstance, newInstance.ZIndex);
			}
		}
		#endregion

	    private ITabPagesService TabPagesService
	    {
		    get
		    {
			    if (_tabPagesService == null)
			    {
				    _tabPagesService = Component.Site.GetService(typeof(ITabPagesService)) as ITabPagesService;

					Debug.Assert(_tabPagesService != null, "Invalid page designer, the .Site.GetService(typeof(ITabPagesService)) call failed");
			    }

				return _tabPagesService;
		    }
	    }

		#region Grid/Glyph
		internal PageGlyph ActivePageGlyph
		{
			get
			{
				if (ContainerGlyphs.Count == 0)
					EnsureContainerGlyphsInitialized();

				return ContainerGlyphs[0] as PageGlyph;
			}
		}
		#endregion

		#region Pages Handling
		internal PageDescriptor ActivePageDescriptor
		{
			get
			{
				if (_pageDescriptors == null || _pageDescriptors.Count == 0)
					return null;

				if (ActivePageIndex < 0 || ActivePageIndex >= _pageDescriptors.Count)
					return null;

				return _pageDescriptors[ActivePageIndex];
			}
		}

		internal PageReportModel.Page ActivePage
		{
			get { return FixedPage.Pages[ActivePageIndex]; }
		}

		private int ActivePageIndex { get; set; }

		void DestroyPages()
		{
			if (_pageDescriptors == null)
				return;

			var dh = GetDesignerHost();
			if (dh != null)
			{
				foreach (PageDescriptor pd in _pageDescriptors)
				{
					dh.DestroyComponent(pd);
				}
			}

			_pageDescriptors = null;
		}

		void DestroyReportItems()
		{
			if (FixedPage.Pages == null)
				return;

			var dh = GetDesignerHost();
			if (ReportItem.Site == null)
				return;

			if (dh != null)
			{
				foreach (PageReportModel.Page page in FixedPage.Pages)
				{
					foreach (PageReportModel.ReportItem reportItem in page.ReportItems)
					{
						ReportDesignHelpers.DestroyRecursively(dh, reportItem, this, true);
					}
				}
			}
		}

		internal void EnsurePageDescriptorsInitialized()
		{
			if (_pageDescriptors != null)
				DestroyPages();

			var host = (DesignerHost2)GetDesignerHost();

			host.PreventLayerNameChanges = true;
			try
			{
				_pageDescriptors = new PageDescriptor[FixedPage.Pages.Count];
				int pageIndex = 0;
				var designerHost = GetDesignerHost();
				var creationService = designerHost.GetService(typeof(INameCreationService)) as INameCreationService;
				foreach (PageReportModel.Page page in FixedPage.Pages)
				{
					var pd = designerHost.CreateComponent(typeof(PageDescriptor),
						creationService.CreateName(designerHost.Container, typeof(PageReportModel.Page))) as PageDescriptor;
					if (pd != null)
					{
						pd.Initialize(this, page);
						_pageDescriptors[pageIndex] = pd;
						if (page != ActivePage)
							BehaviorService.RemoveFromDefaultAdorner(this);
					}

					++pageIndex;
				}
			}
			finally
			{
				host.PreventLayerNameChanges = false;
			}
		}

		/// <inheritdoc/>
		public override void InitializeComponentDefaults()
		{
			EnsureContainerGlyphsInitialized();
			EnsurePageDescriptorsInitialized();
			UpdateRootDesignerSize();
		}

		internal void SynchronizeFixedPageWithPages(bool updateComponent, bool updatePageDescriptorSizes)
		{
			if (_ignoreSizeChanged)
				return;

			_ignoreSizeChanged = true;
			try
			{
				if (updatePageDescriptorSizes)
				{
					var designer = GetReportDesigner();
					SetBoundsInternal(designer.PageSizeInternal.Size);
				}

				if (updateComponent)
					UpdateReportItemAndNotify();
			}
			finally
			{
				_ignoreSizeChanged = false;
			}

			Repaint();
		}
		#endregion

		#region Init
		/// <inheritdoc/>
		public override void Initialize(IComponent component)
		{
			base.Initialize(component);
			AccessibleName = component.Site.Name;
			FixedPage = component as PageReportModel.FixedPage;
			ActionLists.Add(new FixedPageActionList(this));

			EnsureDefaultControlGlyphInitialized();
			EnsureContainerGlyphsInitialized();
			EnsurePageDescriptorsInitialized();
			UpdateRootDesignerSize();

			SelectionService.SetSelectedComponents(new PageDescriptor[] { ActivePageDescriptor });

			AttachEvents();
		}

		/// <inheritdoc/>
		protected override void InitializeStyleDesigner()
		{
			if (StyleDesigner != null)
				StyleDesigner.SetBordersNotExpandableTypeConverters();
		}

		/// <inheritdoc/>
		public override void ValidateBounds()
		{
		}

		/// <inheritdoc/>
		public override void SetBounds(DesignPoint location, DesignSize size)
		{
		}

		void SetBoundsInternal(DesignSize size)
		{
			SetShadowProperty("ComponentSize", size);
			if (Parent == null)
				return;

			var parentDesignerSize = (DesignSize)Parent.GetShadowProperty("ComponentSize");
			if (parentDesignerSize != size)
			{
				Parent.SetShadowProperty("ComponentSize", size);
			}
		}

		/// <inheritdoc/>
		public override void NotifyChildBoundsUpdate(PageReportModel.ReportItem childItem, DesignPoint location, DesignSize size)
		{
		}

		/// <inheritdoc/>
		protected override bool ShouldAddUndoUnit(ComponentChangedEventArgs e)
		{
			return base.ShouldAddUndoUnit(e) && e.Member.Name != "ComponentSize";
		}

		/// <inheritdoc/>
		protected override void OnComponentChanged(object sender, ComponentChangedEventArgs e)
		{
			_supressRaiseLayoutChangeEvents = true;
			base.OnComponentChanged(sender, e);

			if (e.Component == FixedPage && !_ignoreSizeChanged)
				Repaint();
			else if (_pageDescriptors != null && ActivePageIndex < _pageDescriptors.Count &&
					 e.Component == StyleDesigner)
			{
				DeleteRenderingObjects();
				BehaviorService.Invalidate();
			}
			else if (e.Component == Component)
			{
				SetBackgroundCacheDirty();
				Repaint();
			}
			else if (ReportDesignHelpers.GetSynchSize(e.Member) || ReportDesignHelpers.GetSynchLocation(e.Member) ||
				 e.Member != null && e.Member.Name == "EndPoint")
			{
				IDesignerHost dh = Component.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
				if (dh != null)
				{
					ReportItemDesigner designer = dh.GetDesigner(e.Component as IComponent) as ReportItemDesigner;
					if (designer != null && Contains(designer))
						ValidateBounds();
				}
			}
			else if (e.Member != null && e.Member.Name == "ComponentName")
			{
				IDesignerHost dh = Component.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
				if (dh != null)
				{
					ReportItemDesigner designer = dh.GetDesigner(e.Component as IComponent) as ReportItemDesigner;
					if (designer != null && Contains(designer))
						UpdateReportItemAndNotify();
				}
			}
			else if (e.Member != null && e.Member.Name == "ZIndex" && UndoService.UndoInProgress)
				EnsureContainerGlyphsInitialized();
			else if (e.Component != FixedPage && e.Member != null && e.Member.Name == "DataSetName" &&
				string.IsNullOrEmpty(DataSetName))
			{
				DataSetName = e.NewValue as string;
			}

			_supressRaiseLayoutChangeEvents = false;
		}

		/// <inheritdoc/>
		protected override void OnUndone(object sender, EventArgs e)
		{
			base.OnUndone(sender, e);
			if (!_repaintPending)
				return;

			_repaintPending = false;
			Repaint();
		}

		void Repaint()
		{
			if (UndoService != null && UndoService.UndoInProgress)
			{
				_repaintPending = true;
				return;
			}

			Refresh();
			BehaviorService.Invalidate();
		}

		/// <inheritdoc/>
		protected internal override void DeleteRenderingObjects()
		{
			base.DeleteRenderingObjects();
			SetBackgroundCacheDirty();
		}
		#endregion

		private IComponentChangeService ChangeService
		{
			get { return _changeService ?? (_changeService = Component.Site.GetService(typeof(IComponentChangeService)) as IComponentChangeService); }
		}

		private void UpdateReportItemAndNotify()
		{
			ChangeService.OnComponentChanged(FixedPage, null, null, null);
		}

		internal void UpdateChildDesignersPlacement()
		{
			UpdateChildDesignerLocations();
			UpdateReportItemAndNotify();
		}

		/// <summary>
		/// Raises the LayoutChanging event.
		/// </summary>
		internal override bool RaiseLayoutChanging(LayoutChangeType type, string name, object oldVal, object newVal)
		{
			return _supressRaiseLayoutChangeEvents || base.RaiseLayoutChanging(type, name, oldVal, newVal);
		}

		/// <summary>
		/// Raises the LayoutChanged event.
		/// </summary>
		internal override void RaiseLayoutChanged(LayoutChangeType type)
		{
			if (!_supressRaiseLayoutChangeEvents)
				base.RaiseLayoutChanged(type);
		}

		/// <summary>
		/// Searches the top level overflow items of all pages of FixedPage
		/// to find the overflow item that references the specified <paramref name="reportItem"/> by its overflow name.
		/// </summary>
		/// <param name="reportItem">The component that is referenced by its overflow name.</param>
		/// <returns>The overflow component that references <paramref name="reportItem"/>, or null.</returns>
		internal ReportItem FindReferencingOverflowItem(ReportItem reportItem)
		{
			var item = reportItem;
			var reportItems = FixedPage.Pages.SelectMany(page => ReportDesignHelpers.GetTopLevelOverflowItems(page));

			return reportItems.FirstOrDefault(i =>
				string.Compare(ReportDesignHelpers.GetOverflowName(i), item.Name, StringComparison.InvariantCulture) == 0);
		}

		/// <summary>
		/// Gets the origin overflow item of the specified <paramref name="overflow"/> item.
		/// </summary>
		/// <param name="overflow">Any item in the overflow chain.</param>
		/// <returns></returns>
		internal ReportItem GetOverflowOrigin(ReportItem overflow)
		{
			ReportItem originItem = null;

			while (overflow != null)
			{
				originItem = overflow;
				overflow = FindReferencingOverflowItem(originItem);
			}

			return originItem;
		}

		/// <inheritdoc/>
		protected internal override SizeF GetVisibleArea()
		{
			var visibleArea = base.GetVisibleArea();

			if (visibleArea.IsEmpty)
				return visibleArea;

			var l = ConversionService.HorizontalLengthToDisplayUnits(ReportDesigner.Margins.Left);
			var t = ConversionService.VerticalLengthToDisplayUnits(ReportDesigner.Margins.Top);
			var point = ConversionService.ToDesignPoint(new Point(l * 2, t * 2), ComponentWidth.OriginalUnit);
			return new SizeF(visibleArea.Width - point.Left.ToTwips(), visibleArea.Height - point.Top.ToTwips());
		}

		#region Shadow Properties

		[Category("Data")]
		[ShadowPropertyAttribute("PropertyDataSetName", "PropertyDataSetNameDescription")]
		[TypeConverter(typeof(DataSetNameConverter))]
		private string DataSetName
		{
			get { return FixedPage == null ? string.Empty : FixedPage.DataSetName; }
			set
			{
				if (FixedPage != null)
					FixedPage.DataSetName = value;
			}
		}

		private void AddShadowProxies()
		{
			var dummy = new PageReportModel.FixedPage();

			// Data group
			ShadowProperties.Remove("RepeatWith");
			AddProperty(dummy, x => x.Grouping, Categories.Data,
				new DescriptionAttribute(CommonResources.PropertyGroupingDescription),
				new DisplayNameAttribute(CommonResources.PropertyGrouping));
		}

		#endregion

		#region IDisposable members

		private bool _isDisposed;

		protected override void Dispose(bool disposing)
		{
			if (_isDisposed)
				return;

			try
			{
				if (disposing)
				{
					DetachEvents();
					DestroyPages();
					DestroyContainerGlyphs();
					DestroyReportItems();
				}

				_isDisposed = true;
			}
			finally
			{
				var designerHost = GetDesignerHost();
				var serviceContainer = designerHost?.GetService(typeof(IServiceContainer)) as IServiceContainer;
				UndoService undoService = null;
				if (serviceContainer != null)
					undoService = serviceContainer.GetService(typeof(UndoService)) as UndoService;

				RemoveAllResources = undoService == null || !undoService.UndoInProgress;
				try
				{
					base.Dispose(disposing);
				}
				finally
				{
					RemoveAllResources = true;
				}
			}
		}
		#endregion

		#region Page Events

		private void AttachEvents()
		{
			if (NotificationService != null)
			{
				NotificationService.ComponentAdded += ComponentAdded;
			}
		}

		private void ComponentAdded(object sender, ComponentEventArgs e)
		{
			if (e.Component == null || sender != Component)
				return;
			if (!(e.Component is PageReportModel.ReportItem))
				return;

			using (new ComponentUpdate(Component))
			{
				SynchronizeFixedPageWithPages(true, false);
			}
		}

		private void DetachEvents()
		{
			if (NotificationService != null)
			{
				NotificationService.ComponentAdded -= ComponentAdded;
			}
		}
		#endregion

		private void EnsureDefaultControlGlyphInitialized()
		{
			if (_defaultControlGlyph == null)
				_defaultControlGlyph = new FixedPageGlyph(this);
		}

		private void EnsureContainerGlyphsInitialized()
		{
			var host = (DesignerHost2)GetDesignerHost();
			host.PreventLayerNameChanges = true;
			try
			{
				PageGlyph activeGlyph = null;
				foreach (PageGlyph glyph in ContainerGlyphs)
				{
					if (glyph.PageIndex == ActivePageIndex)
					{
						activeGlyph = glyph;
						break;
					}
				}

				if (activeGlyph != null)
				{
					BehaviorService.RemoveFromDefaultAdorner(this);
					BehaviorService.AddToDefaultAdorner(this);
				}
				else
				{
					ClearContainerGlyphs();
					CreateContainerGlyphs();
				}

				UpdateChildDesignerLocations();
			}
			finally
			{
				host.PreventLayerNameChanges = false;
			}
		}

		private void CreateContainerGlyphs()
		{
			ContainerGlyphs.Add(new PageGlyph(this, ActivePageIndex));
			BehaviorService.AddToDefaultAdorner(this);
		}

		private PageReportModel.Page GetContainerPageForItem(ReportItem item)
		{
			foreach (PageReportModel.Page page in FixedPage.Pages)
			{
				if (page.ReportItems.Contains(item))
					return page;
			}

			return null;
		}

		private bool Delete(PageReportModel.Page page, ReportItem item)
		{
			if (item == null)
				throw new ArgumentNullException("item");
			if (!page.ReportItems.Contains(item))
				return false;
			if (!RaiseLayoutChanging(LayoutChangeType.ControlDelete, item.Name, null, item))
				return false;
			page.ReportItems.Remove(item);
			RaiseLayoutChanged(LayoutChangeType.ControlDelete);

			UpdateReportItemAndNotify();
			return true;
		}

		private bool Insert(PageReportModel.Page page, ReportItem item, int? zIndex)
		{
			if (item == null)
				throw new ArgumentNullException("item");
			if (page.ReportItems.Contains(item))
				return false;

			if (zIndex == null)
			{
				var nextZIndex = GetNextZindex(page);

				if (nextZIndex > 0)
					item.ZIndex = nextZIndex;

				page.ReportItems.Add(item);
			}
			else
			{
				var position = page.ReportItems.TakeWhile(rit => rit.ZIndex < zIndex).Count();
				page.ReportItems.Insert(position, item);
			}
			item.Parent = page;

			UpdateReportItemAndNotify();
			return true;
		}

		/// <summary>
		/// Gets next free z index on the page surface.
		/// </summary>
		/// <returns>
		/// Next free z index.
		/// </returns>
		private int GetNextZindex(PageReportModel.Page page)
		{
			var zIndex = 1;
			for (var i = 0; i < page.ReportItems.Count; ++i)
			{
				if (page.ReportItems[i] != null && page.ReportItems[i].ZIndex >= zIndex)
					zIndex = page.ReportItems[i].ZIndex + 1;
			}
			return zIndex;
		}

		private void ClearContainerGlyphs()
		{
			foreach (PageGlyph glyph in ContainerGlyphs)
			{
				glyph.DetachAdapter();
			}
			BehaviorService.RemoveFromDefaultAdorner(this);
			ContainerGlyphs.Clear();
			Controls.Clear();
		}

		private void DestroyContainerGlyphs()
		{
			foreach (PageGlyph glyph in ContainerGlyphs)
			{
				glyph.Dispose();
			}

			ClearContainerGlyphs();
		}

		internal DesignMargins GetActivePageMargins()
		{
			var defaultMargins = GetReportDesigner().Margins;
			return new DesignMargins(
				MarginValidator.MakeValid(ActivePage.LeftMargin, defaultMargins.Left),
				MarginValidator.MakeValid(ActivePage.RightMargin, defaultMargins.Right),
				MarginValidator.MakeValid(ActivePage.TopMargin, defaultMargins.Top),
				MarginValidator.MakeValid(ActivePage.BottomMargin, defaultMargins.Bottom));
		}

		internal DesignSize GetActivePageSize()
		{
			var defaultPageSize = GetReportDesigner().PageSizeInternal;
			return new DesignSize(
				MarginValidator.MakeValidAndNonZero(ActivePage.Width, defaultPageSize.Width),
				MarginValidator.MakeValidAndNonZero(ActivePage.Height, defaultPageSize.Height));
		}

		internal Rectangle GetMarginBounds(Rectangle r)
		{
			var bounds = r;
			var margins = GetActivePageMargins();
			bounds.X += ConversionService.ToDisplayWidth(margins.Left);
			bounds.Y += ConversionService.ToDisplayHeight(margins.Top);
			bounds.Width -= ConversionService.ToDisplayWidth(margins.Left + margins.Right);
			bounds.Height -= ConversionService.ToDisplayHeight(margins.Top + margins.Bottom);
			return bounds;
		}

		private RectangleF GetMarginBounds()
		{
			var margins = GetActivePageMargins();
			var pageSize = GetActivePageSize();
			return new RectangleF(margins.Left.ToTwips(), margins.Top.ToTwips(),
				pageSize.Width.ToTwips() - margins.Left.ToTwips() - margins.Right.ToTwips(),
				pageSize.Height.ToTwips() - margins.Top.ToTwips() - margins.Bottom.ToTwips());
		}

		internal DesignSize GetClientSize()
		{
			var margins = GetActivePageMargins();
			var pageSize = GetActivePageSize();

			return new DesignSize(pageSize.Width - margins.Left - margins.Right,
				pageSize.Height - margins.Top - margins.Bottom);
		}

		internal override SizeF GetReportOffsetForChild(PageReportModel.ReportComponent child)
		{
			return new SizeF(GetMarginBounds().Location);
		}

		internal void DuplicatePage(int index)
		{
			if (index < 0 || index > FixedPage.Pages.Count)
				return;

			var originalIndex = index == FixedPage.Pages.Count ? index - 1 : index;
			var originalPage = FixedPage.Pages[originalIndex];
			var duplicatedPage = new PageReportModel.Page();
			var host = (DesignerHost2)GetDesignerHost();
			host.PreventLayerNameChanges = true;
			var overflows = CreateDuplicate(host, originalPage, duplicatedPage);

			var restoreRepaintingDisabled = BehaviorService.RepaintingDisabled;
			try
			{
				RemoveAllResources = false;
				BehaviorService.RepaintingDisabled = true;
				using (new ComponentUpdate(Component))
				{
					FixedPage.Pages.Insert(index + 1, duplicatedPage);
					ClearContainerGlyphs();

					EnsurePageDescriptorsInitialized();
					UpdateReportItemAndNotify();

					SelectPage(index + 1);

					MaintainOverflowChains(originalPage, overflows);
				}
			}
			finally
			{
				BehaviorService.RepaintingDisabled = restoreRepaintingDisabled;
				RemoveAllResources = true;
				host.PreventLayerNameChanges = false;
			}
		}

		private static IDictionary<string, ReportItem> CreateDuplicate(DesignerHost2 host,
			IRdlContainer source, IRdlContainer target)
		{
			DuplicatePageSettings(source as PageReportModel.Page, target as PageReportModel.Page);

			var overflows = new Dictionary<string, ReportItem>();

			foreach (ReportItem reportItem in source.ReportItems)
			{
				var item = new SerializedReportItem(reportItem, null).DeserializeWithoutSiting(host);
				if (!ReplaceWithOph(host, source, target, item, overflows))
				{
					target.ReportItems.Add(item);
					if (item is OverflowPlaceHolder)
						overflows.Add(item.Name, item);
				}
			}

			return overflows;
		}

		private static void DuplicatePageSettings(Page source, Page target)
		{
			if (source == null || target == null)
				return;

			target.PaperOrientation = source.PaperOrientation;
			target.Style = ReportDesignHelpers.Clone(source.Style) as Style;
			target.Visibility = ReportDesignHelpers.Clone(source.Visibility) as Visibility;
			target.ThrowIfPlaceHoldersEmpty = source.ThrowIfPlaceHoldersEmpty;
			target.LeftMargin = source.LeftMargin;
			target.RightMargin = source.RightMargin;
			target.TopMargin = source.TopMargin;
			target.BottomMargin = source.BottomMargin;
			target.Width = source.Width;
			target.Height = source.Height;
		}

		/// <summary>
		/// <para>Checks the <paramref name="reportItem"/> component.</para>
		/// <para>Replaces a report item with a child dataregion with the OverflowPlaceHolder</para>
		/// <para>Finds child overflow items and adds them to the <paramref name="overflows"/> list</para>
		/// </summary>
		/// <param name="host">A designer host</param>
		/// <param name="root">This component's root container</param>
		/// <param name="parent">The container for the <paramref name="reportItem"/></param>
		/// <param name="reportItem">The report item</param>
		/// <param name="overflows">The list of overflows</param>
		/// <returns>True, if the <paramref name="reportItem"/> was removed from the <paramref name="parent"/>.</returns>
		private static bool ReplaceWithOph(DesignerHost2 host, IRdlContainer root,
			IRdlContainer parent, ReportItem reportItem, IDictionary<string, ReportItem> overflows)
		{
			if (reportItem == null)
				return false;

			if (ReportDesignHelpers.IsOverflowItem(reportItem))
			{
				var originItem = GetChildDataRegion(root, reportItem.Name);
				if (originItem != null)
				{
					var tablix = reportItem;
					reportItem = CreateOverflowPlaceHolder(host, tablix);
					overflows.Add(tablix.Name, reportItem);
					ReportDesignHelpers.DestroyComponentRecursively(tablix);
					parent.ReportItems.Remove(tablix);
					parent.ReportItems.Add(reportItem);
					return true;
				}
			}
			else
			{
				var renderingContainer = reportItem as IRdlContainer;
				if (renderingContainer != null)
				{
					var renderingChildren = renderingContainer.ReportItems.ToArray();
					foreach (var child in renderingChildren)
					{
						if (child is OverflowPlaceHolder)
							overflows.Add(child.Name, child);
						else ReplaceWithOph(host, root, renderingContainer, child, overflows);
					}
				}
			}
			return false;
		}
		/// <summary>
		/// Returns a child RI starting from a RI with the name specified
		/// </summary>
		/// <param name="parent">The parent of the child ri</param>
		/// <param name="riName">The child RI with the name specifies</param>
		/// <returns>A child RI</returns>
		private static ReportItem GetChildDataRegion(IRdlContainer parent, string riName)
		{
			if (parent == null || string.IsNullOrEmpty(riName))
				return null;

			foreach (ReportItem reportItem in parent.ReportItems)
			{
				if (ReportDesignHelpers.IsOverflowItem(reportItem))
				{
					if (string.Compare(reportItem.Name, riName, true) == 0)
						return reportItem;
				}
				else
				{
					var originItem = GetChildDataRegion(reportItem as IRdlContainer, riName);
					if (originItem != null)
						return originItem;
				}
			}
			return null;
		}

		private static ReportItem CreateOverflowPlaceHolder(DesignerHost2 host, ReportItem reportItem)
		{
			if (reportItem == null)
				return null;

			var size = ReportDesignHelpers.GetFixedSize(reportItem, new DesignSize(reportItem.Width, reportItem.Height));

			return new OverflowPlaceHolder
			{
				Name = host.GetNewComponentName(typeof(OverflowPlaceHolder)),
				LayerName = reportItem.LayerName,
				Width = size.Width,
				Height = size.Height,
				Left = reportItem.Left,
				Top = reportItem.Top
			};
		}

		private static void MaintainOverflowChains(IRdlContainer parent,
			IDictionary<string, ReportItem> overflows)
		{
			var unreferenced = new List<ReportItem>(overflows.Values);

			foreach (var overflow in overflows)
			{
				var tablix = ReportDesignHelpers.FindReportItemRecursively(parent.ReportItems, overflow.Key);
				if (tablix != null)
				{
					var overflowName = ReportDesignHelpers.GetOverflowName(tablix);
					if (!string.IsNullOrEmpty(overflowName))
					{
						if (overflows.TryGetValue(overflowName, out var referenced))
						{
							unreferenced.Remove(referenced);
							ReportDesignHelpers.SetOverflowName(overflow.Value, referenced.Name);
						}
					}
					else
					{
						ReportDesignHelpers.SetOverflowName(tablix, overflow.Value.Name);
					}
				}
			}
		}

		internal void DeletePage(int index, Action<int> selectPage)
		{
			if (index < 0 || index >= FixedPage.Pages.Count)
				return;

			var restoreRepaintingDisabled = BehaviorService.RepaintingDisabled;
			try
			{
				BehaviorService.RepaintingDisabled = true;
				using (new ComponentUpdate(Component))
				{
					if (ActivePageIndex > index || ActivePageIndex == Component.Pages.Count - 1)
						--ActivePageIndex;
					Component.Pages.RemoveAt(index);
					DestroyContainerGlyphs();

					selectPage(ActivePageIndex);

					EnsurePageDescriptorsInitialized();
					EnsureContainerGlyphsInitialized();
					UpdateReportItemAndNotify();
					UpdateRootDesignerSize();
				}
			}
			finally
			{
				BehaviorService.RepaintingDisabled = restoreRepaintingDisabled;
			}
		}

		private void DoDragDropPage(int oldIndex, int newIndex)
		{
			if (oldIndex < 0 || oldIndex >= FixedPage.Pages.Count || FixedPage.Pages.Count < 2)
				return;

			using (new ComponentUpdate(Component))
			{
				RemoveAllResources = false;

				try
				{
					var page = Component.Pages[oldIndex];
					Component.Pages.RemoveAt(oldIndex);
					Component.Pages.Insert(newIndex, page);

					ActivePageIndex = newIndex;
					ClearContainerGlyphs();

					EnsurePageDescriptorsInitialized();
					UpdateReportItemAndNotify();

					UpdateComponents();
				}
				finally
				{
					RemoveAllResources = true;
				}
			}
		}

		private void UpdateComponents()
		{
			var host = (DesignerHost2)GetDesignerHost();
			try
			{
				host.PreventLayerNameChanges = true;
				EnsureContainerGlyphsInitialized();
			}
			finally
			{
				host.PreventLayerNameChanges = false;
			}
		}

		private void SelectPage(int index)
		{
			if (index < 0 || index >= FixedPage.Pages.Count || _selectPageInProgress)
				return;

			try
			{
				_selectPageInProgress = true;

				var restoreRepaintingDisabled = BehaviorService.RepaintingDisabled;
				try
				{
					RemoveAllResources = false;
					BehaviorService.RepaintingDisabled = true;

					if (ActivePageIndex != index)
					{
						ActivePageIndex = index;
						EnsurePageDescriptorsInitialized();
						EnsureContainerGlyphsInitialized();
						TabPagesService.SelectTab(index);
						DeleteRenderingObjects();
						UpdateRootDesignerSize();
					}
					else if (TabPagesService.SelectedTabIndex != index)
					{
						TabPagesService.SelectTab(index);
					}
				}
				finally
				{
					BehaviorService.RepaintingDisabled = restoreRepaintingDisabled;
					RemoveAllResources = true;
				}

				BehaviorService.Invalidate();
				SelectionService.SetSelectedComponents(new PageDescriptor[] { ActivePageDescriptor }, SelectionTypes.Replace);
				Focus();
			}
			finally
			{
				_selectPageInProgress = false;
			}
		}

		internal void UpdateRootDesignerSize()
		{
			Size = ConversionService.ToDisplaySize(ComponentWidth, ComponentHeight);
			Location = ConversionService.ToDisplayPoint(ComponentLeft, ComponentTop);
			ReportDesigner.UpdateBodyDesignerSize(FixedPage);
		}

		private void InsertPage(int index)
		{
			if (index < 0 || index > FixedPage.Pages.Count)
				return;

			PageReportModel.Page page;

			var sourcePageIndex = index == FixedPage.Pages.Count ? index - 1 : index;

			page = FixedPage.Pages[sourcePageIndex];

			var newPage = new PageReportModel.Page();

			using (new ComponentUpdate(Component))
			{
				RemoveAllResources = false;
				try
				{
					Component.Pages.Insert(index, newPage);
					ClearContainerGlyphs();

					EnsurePageDescriptorsInitialized();
					UpdateReportItemAndNotify();
					UpdateRootDesignerSize();
				}
				finally
				{
					RemoveAllResources = true;
				}
			}
		}
		#region Inner Devisions

		private SmartPanelPage SmartPanelTarget { get; set; }

		internal IList<PageDescriptor> PageDescriptors
		{
			get
			{
				return _pageDescriptors;
			}
		}

		internal sealed class FixedPageContainerAdapter : ReportItemContainerAdapter
		{
			public FixedPageContainerAdapter(FixedPageDesigner designer, int pageIndex)
				: base(designer, designer.FixedPage.Pages[pageIndex].ReportItems)
			{
			}

			private void FixOverflowPlaceHolderSize(ref DesignSize size, ReportItem reportItem)
			{
				if (!(Designer is FixedPageDesigner designer))
					return;

				var overflow = designer.FindReferencingOverflowItem(reportItem);
				if (overflow == null)
					return;

				var origin = designer.GetOverflowOrigin(overflow);
				var originSize = new DesignSize(origin.Width, origin.Height);

				var minimalSize = new DesignSize(
					originSize.Width > size.Width ? originSize.Width : size.Width,
					originSize.Height > size.Height ? originSize.Height : size.Height);

				size = minimalSize;
			}

			private void FixLeftAndWidth(ref DesignPoint displayPosition, ref DesignSize displaySize, SizeF pageBounds)
			{
				var pointLeft = displayPosition.Left.ToTwips();
				var left = pointLeft;
				var pageSizeLeft = displaySize.Width.ToTwips();

				if (pageSizeLeft == 0f)
					pageSizeLeft = 2147483647;

				var neededSize = pageSizeLeft - (pageBounds.Width - pointLeft);

				if (neededSize > 0)
					left -= neededSize;

				if (left < 0)
				{
					left = 0;

					if (pageSizeLeft > pageBounds.Width)
						displaySize = new DesignSize(Length.FromTwips(pageBounds.Width, displaySize.Width.OriginalUnit), displaySize.Height);
				}

				if (pointLeft != left)
					displayPosition = new DesignPoint(Length.FromTwips(left, displayPosition.Left.OriginalUnit), displayPosition.Top);
			}

			private void FixTopAndHeight(ref DesignPoint displayPosition, ref DesignSize displaySize, SizeF pageBounds)
			{
				var pointTop = displayPosition.Top.ToTwips();
				var top = pointTop;
				var pageSizeTop = displaySize.Height.ToTwips();

				if (pageSizeTop == 0f)
					pageSizeTop = 2147483647;

				var neededSize = pageSizeTop - (pageBounds.Height - pointTop);

				if (neededSize > 0)
					top -= neededSize;

				if (top < 0)
				{
					top = 0;

					if (pageSizeTop > pageBounds.Height)
						displaySize = new DesignSize(displaySize.Width, Length.FromTwips(pageBounds.Height, displaySize.Height.OriginalUnit));
				}

				if (pointTop != top)
					displayPosition = new DesignPoint(displayPosition.Left, Length.FromTwips(top, displayPosition.Top.OriginalUnit));
			}

			internal override void FixLocationAndSize(ref DesignPoint displayPosition, ref DesignSize displaySize, ReportItem reportItem)
			{
				if (!(Designer is FixedPageDesigner designer))
					return;

				var pageBounds = designer.GetMarginBounds().Size;

				if (reportItem is OverflowPlaceHolder)
					FixOverflowPlaceHolderSize(ref displaySize, reportItem);

				if (reportItem is Line)
				{
					if (displaySize.Width.ToTwips() != 0f)
						FixLeftAndWidth(ref displayPosition, ref displaySize, pageBounds);

					if (displaySize.Height.ToTwips() != 0f)
						FixTopAndHeight(ref displayPosition, ref displaySize, pageBounds);
				}
				else
				{
					FixLeftAndWidth(ref displayPosition, ref displaySize, pageBounds);
					FixTopAndHeight(ref displayPosition, ref displaySize, pageBounds);
				}
			}
		}
		#endregion


		#region Inner Classes

		internal sealed class PageGlyph : ContainerGlyph
		{
			private readonly FixedPageDesigner _designer;

			internal PageGlyph(FixedPageDesigner designer, int pageIndex)
				: base(new PageBehavior(designer), designer, new FixedPageContainerAdapter(designer, pageIndex))
			{
				_designer = designer;
				PageIndex = pageIndex;
				AttachEvents();
			}

			internal DesignSize MinimalSize
			{
				get
				{
					DesignPoint location;
					DesignSize size;
					Container.GetMinimalBounds(out location, out size);
					return new DesignSize(location.Left + size.Width, location.Top + size.Height);
				}
			}

			internal PageReportModel.Page Page { get { return _designer.FixedPage.Pages[PageIndex]; } }

			internal int PageIndex { get; private set; }


			#region Events

			private void AttachEvents()
			{
				Container.ReportItems.ItemAdded += ReportItemAdded;
				Container.ReportItems.ItemRemoved += ReportItemRemoved;
			}

			private void DetachEvents()
			{
				Container.ReportItems.ItemAdded -= ReportItemAdded;
				Container.ReportItems.ItemRemoved -= ReportItemRemoved;
			}

			public void DetachAdapter()
			{
				if (Container != null)
				{
					DetachEvents();
					Container.Dispose(false);
				}
			}

			protected override void Dispose(bool disposing)
			{
				if (Container != null)
				{
					DetachEvents();
					Container.Dispose();
				}
				base.Dispose(disposing);
			}
			#endregion Events

			#region Overriden
			public override Rectangle Bounds
			{
				get
				{
					var start = _designer.BehaviorService.ControlToAdornerWindow(_designer);
					Length pageWidth;
					PageReportModel.Length pageHeight;
					pageWidth = GetPageSize(out pageHeight);

					var bounds = new Rectangle(start.X, start.Y,
						_designer.ConversionService.ToDisplayWidth(pageWidth),
						_designer.ConversionService.ToDisplayHeight(pageHeight));

					var defaultMargins = _designer.GetActivePageMargins();
					var leftMargin = (Page.LeftMargin.IsValid ? Page.LeftMargin : defaultMargins.Left);
					var topMargin = (Page.TopMargin.IsValid ? Page.TopMargin : defaultMargins.Top);
					var rightMargin = (Page.RightMargin.IsValid ? Page.RightMargin : defaultMargins.Right);
					var bottomMargin = (Page.BottomMargin.IsValid ? Page.BottomMargin : defaultMargins.Bottom);

					bounds.X += _designer.ConversionService.ToDisplayWidth(leftMargin);
					bounds.Y += _designer.ConversionService.ToDisplayHeight(topMargin);
					bounds.Width -= _designer.ConversionService.ToDisplayWidth(leftMargin + rightMargin);
					bounds.Height -= _designer.ConversionService.ToDisplayHeight(topMargin + bottomMargin);
					return bounds;
				}
			}

			private PageReportModel.Length GetPageSize(out PageReportModel.Length height)
			{
				var defaultSize = _designer.GetReportDesigner().PageSizeInternal;
				var width = Page.Width.IsValid ? Page.Width : defaultSize.Width;
				height = Page.Height.IsValid ? Page.Height : defaultSize.Height;
				return width;
			}

			public override void Paint(PaintEventArgs e)
			{
				Rectangle r = Bounds;
				_designer.UpdateBackgroundCache(e.Graphics, r);
				base.Paint(e);

				var image = _designer.DesignBackgroundImage;
				image?.DrawUnscaled(e.Graphics, _designer.MetricsProvider, r.X, r.Y);
				ControlPaint.DrawBorder(e.Graphics, r, Color.Black, ButtonBorderStyle.Dotted);
			}

			public override Control ComponentDesigner
			{
				get { return _designer; }
			}

			public override IComponent Component
			{
				get { return _designer.Component; }
			}

			public override Cursor GetHitTest(Point p)
			{
				if (!Bounds.Contains(p))
					return null;
				return Behavior.Cursor;
			}
			#endregion Overriden

			private void ReportItemAdded(object sender, PageReportModel.ReportItemCollectionEventArgs e)
			{
				if (e == null)
					return;

				if (!_designer.GetDesignerHost().Loading)
				{
					if (e.Value != null)
					{
						if (_designer.UndoService.CanAddUndoUnit)
							_designer.UndoService.AddUndoUnit(new ComponentAddRemoveUndoUnit(e.Value));
					}
				}
				_designer.UpdateReportItemAndNotify();
			}

			private void ReportItemRemoved(object sender, PageReportModel.ReportItemCollectionEventArgs e)
			{
				if (e == null)
					return;

				if (_designer.UndoService.CanAddUndoUnit)
					_designer.UndoService.AddUndoUnit(new ComponentAddRemoveUndoUnit(e.Value, false));
				_designer.UpdateReportItemAndNotify();
			}

			internal override object GetObjectAtPoint(Point p)
			{
				return _designer.ActivePageDescriptor;
			}

			public override Guid UIContext
			{
				get { return UIContexts.DefaultUIContext; }
			}

			internal bool ContainsSelection()
			{
				foreach (PageReportModel.ReportItem ri in Container.ReportItems)
				{
					if (_designer.SelectionService.GetComponentSelected(ri))
						return true;

					var riContainer = ri as PageReportModel.IReportComponentContainer;
					if (riContainer != null && ContainsSelection(riContainer))
						return true;
				}
				return false;
			}

			private bool ContainsSelection(PageReportModel.IReportComponentContainer container)
			{
				foreach (object component in container.Components)
				{
					if (_designer.SelectionService.GetComponentSelected(component))
						return true;

					var componentContainer = component as PageReportModel.IReportComponentContainer;
					if (componentContainer != null && ContainsSelection(componentContainer))
						return true;
				}
				return false;
			}

			internal override RectangleF GetComponentBoundsAsTwips()
			{
				return _designer.GetMarginBounds();
			}
		}

		internal sealed class FixedPageGlyph : ReportItemBodyGlyph
		{
			private readonly FixedPageDesigner _designer;
			private const int XBorderWidth = 1;

			internal FixedPageGlyph(FixedPageDesigner designer)
				: base(designer.BehaviorService, designer)
			{
				_designer = designer;
				Behavior = new FixedPageBehavior(designer);
			}

			public override Guid UIContext
			{
				get { return UIContexts.FixedPageUIContext; }
			}

			public override void Paint(PaintEventArgs pe)
			{
				var saveState = pe.Graphics.Save();
				var bounds = new Rectangle(ClipBounds.X, ClipBounds.Y - XBorderWidth,
					ClipBounds.Width, ClipBounds.Height + XBorderWidth);

				base.Paint(pe);

				using (var pen = new Pen(Color.Black, XBorderWidth)
				{
					DashStyle = System.Drawing.Drawing2D.DashStyle.Dot
				})
				{
					pe.Graphics.DrawLine(pen, bounds.X, bounds.Y, bounds.X + bounds.Width, bounds.Y);
				}

				pe.Graphics.Restore(saveState);
			}

			internal override object GetObjectAtPoint(Point p)
			{
				return _designer.ActivePageDescriptor;
			}

			internal override IEnumerable<Glyph> GetAllSnapGlyphs()
			{
				return _designer.ActivePageGlyph.GetAllSnapGlyphs();
			}
		}

		/// <summary>
		/// Represents the behavior class for the <see cref="FixedPageGlyph"/>.
		/// </summary>
		private sealed class FixedPageBehavior : ComponentResizeBehavior
		{
			private readonly FixedPageDesigner _designer;

			internal FixedPageBehavior(FixedPageDesigner designer)
			{
				_designer = designer;
			}

			public override bool CanMoveGlyph(Glyph g)
			{
				return false;
			}

			protected override void ResizeComponent(Glyph g)
			{
			}

			public override void OnKeyDown(Glyph g, KeyEventArgs e)
			{
				_designer.ActivePageGlyph.Behavior.OnKeyDown(_designer.ActivePageGlyph, e);
				base.OnKeyDown(g, e);
			}

			public override void OnDragOver(Glyph g, DragEventArgs e)
			{
				e.Effect = DragDropEffects.None;
			}

			protected override bool ResizeComponentDesigner(Glyph g, Point delta)
			{
				return true;
			}

			public override bool OnFieldSelected(Glyph g, IDataObject obj)
			{
				return _designer.ActivePageGlyph.Behavior.OnFieldSelected(g, obj);
			}

			public override bool OnMouseDown(Glyph g, MouseButtons button, Point cursor)
			{
				_designer.Focus();
				return base.OnMouseDown(g, button, cursor);
			}
		}

		private sealed class PageBehavior : SnapDragControlBehavior
		{
			private readonly FixedPageDesigner _designer;

			internal PageBehavior(FixedPageDesigner designer)
			{
				_designer = designer;
			}

			internal override bool CanAutoResizeGlyph(Glyph g)
			{
				return false;
			}

			public override void OnDragDrop(Glyph g, DragEventArgs e)
			{
				if (!DragDrop.Dragging || g == null || !(g is PageGlyph) || DragDrop.BehaviorService == null
					|| e == null || e.Data == null ||
					(e.AllowedEffect & (DragDropEffects.Copy | DragDropEffects.Move)) == 0)
				{
					base.OnDragDrop(g, e);
				}

				if (DragDrop.DataObjectNavigator != null && DragDrop.Glyphs == null &&
					DragDrop.ContainerGlyph?.ComponentDesigner != null)
				{
					var containerDesigner = DragDrop.ContainerGlyph.ComponentDesigner as IReportItemCompositeDesigner;
					if (DragDrop.DataObjectNavigator.ObjectCategory == DataObjectNavigator.Category.ReportData)
					{
						DragDropReportData(g, e, containerDesigner);
						return;
					}
				}

				base.OnDragDrop(g, e);
			}

			private void DragDropReportData(Glyph g, DragEventArgs e,
				IReportItemCompositeDesigner containerDesigner)
			{
				DefaultControlBehavior.ClearDraggedGlyphs(g);

				DragDrop = new DefaultControlBehavior.DragDropInfo(this, g, e, false);

				PageReportModel.ReportItem reportItem;
				ReportItemDesigner reportItemDesigner = null;

				if (containerDesigner == null)
				{
					reportItem = DragDrop.ContainerGlyph.Component as PageReportModel.ReportItem;
					reportItemDesigner = DragDrop.ContainerGlyph.ComponentDesigner as ReportItemDesigner;
				}
				else
				{
					Type itemType = DragDrop.DataObjectNavigator.GetObject() is EmbeddedImageCollection
						|| ReportDesignHelpers.IsDataSuitableForImage(DragDrop.DataObjectNavigator) ? typeof(PageReportModel.Image) : typeof(PageReportModel.TextBox);
					reportItem =
						containerDesigner.Add(itemType, _designer.ConversionService.ToGridPoint(DragDrop.PointInClient()), default(DesignSize));
				}

				if (reportItem != null && reportItem.Site != null)
				{
					var dh = reportItem.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
					if (dh != null)
					{
						reportItemDesigner = dh.GetDesigner(reportItem) as ReportItemDesigner;
					}
				}

				bool bDataSet = false;
				var data = DragDrop.DataObjectNavigator.GetObject();
				if (reportItemDesigner != null)
				{
					if (reportItemDesigner is ImageDesigner || (reportItemDesigner is TextItemDesigner &&
						(data is Report || data is ReportParameterCollection)))
					{
						bDataSet = ReportDesignHelpers.AdjustDataBinding(reportItemDesigner, DragDrop.DataObjectNavigator);
					}
				}

				if (!bDataSet && g != null)
					AssignDataToReportItem(reportItemDesigner, DragDrop.DataObjectNavigator);

				TrackingInfo = new DefaultControlBehavior.MouseTrackingInfo();
				DragDrop = new DefaultControlBehavior.DragDropInfo();
			}

			public override bool OnFieldSelected(Glyph g, IDataObject obj)
			{
				var reportItemDesigner = g.ComponentDesigner as ReportItemDesigner;
				if (reportItemDesigner == null)
					return base.OnFieldSelected(g, obj);

				if (g.Component == null || g.Component.Site == null)
					return base.OnFieldSelected(g, obj);

				var dos = g.Component.Site.GetService(typeof(DataObjectNavigatorService2)) as DataObjectNavigatorService2;
				if (dos == null)
					return base.OnFieldSelected(g, obj);

				var dataObjectNavigator = dos.GetDataObjectNavigator(obj);
				AssignDataToReportItem(reportItemDesigner, dataObjectNavigator);
				return true;
			}

			private void AssignDataToReportItem(ReportComponentDesigner rid, DataObjectNavigator dataObjectNavigator)
			{
				var expr = WGR.ExpressionInfo.FromString(string.Empty);

				var dataSet = dataObjectNavigator.GetObject() as IDataSet;
				SchemaField field = null;
				if (dataObjectNavigator.Nodes.Count > 0)
				{
					field = dataObjectNavigator.Nodes[0].GetObject() as SchemaField;
				}

				if (field != null)
					expr = (WGR.ExpressionInfo)("=" + ReportDesignHelpers.GenerateFieldValueExpression(field.Name));

				rid.StartTransaction();
				try
				{
					// make sure to set the dataset name to affect only the context
					// of the current page
					if (dataSet != null && string.IsNullOrEmpty(_designer.DataSetName))
						_designer.DataSetName = dataSet.Name;
					rid.SetShadowProperty("Value", expr);

					if (rid is ImageDesigner)
					{
						var imageSource = (field == null || field.DataType.IsArray) ?
							ImageSource.Database : ImageSource.Embedded;
						rid.SetShadowProperty("Source", imageSource);
						rid.SetShadowProperty("MIMEType", WGR.ExpressionInfo.FromString("image/bmp"));
					}
				}
				finally
				{
					rid.EndTransaction();
				}
			}

			protected override bool ResizeComponentDesigner(Glyph g, Point delta)
			{
				return true;
			}

			public override bool OnMouseDown(Glyph g, MouseButtons button, Point cursor)
			{
				_designer.Focus();
				return base.OnMouseDown(g, button, cursor);
			}
		}

		private sealed class FixedPageActionList : ReportItemCompositeCommands
		{
			private const string StandardCommandSet = "5efc7975-14bc-11cf-9b2b-00aa00573819";
			private const string ExtendedCommandSet = "15A1F97F-378D-43FA-BF6C-171F3B473B29";

			private readonly FixedPageDesigner _designer;
			private DataObjectNavigatorService2 _dataObjectService;
			private Designer _designerControl;

			internal FixedPageActionList(FixedPageDesigner designer)
				: base(designer)
			{
				if (designer == null)
					return;

				_designer = designer;
			}

			public override DesignerActionItemCollection GetSortedActionItems()
			{
				var items = new DesignerActionItemCollection
				{
					new DesignerActionHeaderItem("Appearance"),
					new DesignerActionHeaderItem("Data")
				};

				foreach (PropertyDescriptor pd in _designer.ShadowProperties.PropertyDescriptors)
				{
					if (!ReportComponentDesigner.IsDesignerProperty(pd, typeof(PageReportModel.FixedPage)) &&
						!ReportComponentDesigner.IsDesignerProperty(pd, typeof(FixedPageDesigner)))
						continue;

					items.Add(new DesignerActionPropertyItem(pd, pd.ComponentType == typeof(FixedPageDesigner)
						? (IComponent)_designer : _designer.FixedPage));
				}

				InferCommandItems(this, items);
				return items;
			}

			private DataObjectNavigatorService2 DataObjectService
			{
				get { return _dataObjectService ?? (_dataObjectService = GetService( typeof( DataObjectNavigatorService2 ) ) as DataObjectNavigatorService2); }
			}

			private Designer DesignerControl
			{
				get { return _designerControl ?? (_designerControl = GetService(typeof(IARDesignerService)) as Designer); }
			}

			protected override DesignSize GetComponentSize()
			{
				return _designer == null ? default(DesignSize) : _designer.GetClientSize();
			}

			#region Ordering
			[UICommand(StandardCommandSet, 11, "UpdateChangeZindexStatus")]
			private CommandStatus OnBringToFront(ICollection selectedObjects, out ICollection returnedObjects)
			{
				base.OnBringToFront(selectedObjects, out returnedObjects);
				_designer.EnsureContainerGlyphsInitialized();
				_designer.ActivePageGlyph.Container.AdjustChildIndices();
				return CommandStatus.NoError;
			}

			[UICommand(StandardCommandSet, 33, "UpdateChangeZindexStatus")]
			private CommandStatus OnSendToBack(ICollection selectedObjects, out ICollection returnedObjects)
			{
				base.OnSendToBack(selectedObjects, out returnedObjects);
				_designer.EnsureContainerGlyphsInitialized();
				_designer.ActivePageGlyph.Container.AdjustChildIndices();
				return CommandStatus.NoError;
			}

			private CommandState UpdateChangeZindexStatus(int i)
			{
				var isZindexSortingAllowed = false;
				if (SelectionService != null)
				{
					if (SelectionService.SelectionCount > 0)
					{

						if (DesignerHost != null)
						{
							isZindexSortingAllowed = true;

							var objs = SelectionService.GetSelectedComponents();
							foreach (var obj in objs)
							{
								if (!ReportDesignHelpers.CanLayoutComponent(DesignerHost, obj))
								{
									isZindexSortingAllowed = false;
									break;
								}
							}
						}
					}
				}
				return new CommandState(true, isZindexSortingAllowed, false);
			}
			#endregion

			#region Paste
			[UICommand(StandardCommandSet, 26, "UpdatePasteStatus")]
			private CommandStatus OnPaste(ICollection selectedObjects, out ICollection returnedObjects)
			{
				returnedObjects = null;
				_designer.StartTransaction();
				try
				{
					DeserializeClipboard(_designer.ActivePageGlyph);
				}
				finally
				{
					_designer.EndTransaction();
				}

				_designer.EnsureContainerGlyphsInitialized();
				return CommandStatus.NoError;
			}

			private void DeserializeClipboard(PageGlyph container)
			{
				if (container == null)
					return;

				if (DataObjectService == null)
					return;

				if (!DataObjectService.CheckDataObjectCategory(Clipboard.GetDataObject(),
					DataObjectNavigator.Category.ReportItem))
					return;

				var portableData = DataObjectService.GetDataObjectNavigator(Clipboard.GetDataObject());
				if (portableData == null || portableData.ObjectType != typeof(SerializedReportItemCollection))
					return;

				var serializedData = portableData.SerializedData as SerializedReportItemCollection;
				if (serializedData == null || serializedData.Count <= 0)
					return;

				var deserializedItems = new List<PageReportModel.ReportItem>();
				PageReportModel.ReportItem primarySelction = null;
				var primarySelectionIdx = 0;

				var designPoints = new Dictionary<PageReportModel.ReportItem, DesignPoint>();

				var designer = (FixedPageDesigner)container.ComponentDesigner;
				var pageSize = designer.GetClientSize();

				var allowAddreportItems = true;
				// Positions are computed while the items are being added and applied
				// after the whole deserialization has completed.
				LayoutChangingEventHandler layoutChanging = (a, args) =>
				{
					if (args.NewValue is PageReportModel.ReportItem item)
					{
						var point = GetDesignPoints(item, designer, pageSize);

						designPoints.Add(item, point);

						allowAddreportItems = args.AllowChange = !(point.Left < Length.Zero) &&
							!(point.Top < Length.Zero);
					}
				};

				if (DesignerControl != null)
				{
					DesignerControl.LayoutChanging += layoutChanging;
				}

				var page = _designer.ActivePage;
				using (
					var componentUpdate = new ComponentUpdate(page)
					)
				{
					for (var i = 0; i < serializedData.Count; ++i)
					{
						var serialized = serializedData[i];
						var reportItem = serialized.Deserialize(page);
						if (serialized == serializedData.PrimarySelection)
						{
							primarySelction = reportItem;
							primarySelectionIdx = i;
						}

						if (reportItem != null)
						{
							container.Container.Add(reportItem);
							deserializedItems.Add(reportItem);
						}

						if (!allowAddreportItems)
						{
							deserializedItems.Clear();
							componentUpdate.Rollback();
							break;
						}
					}
				}

				if (DesignerControl != null)
				{
					DesignerControl.LayoutChanging -= layoutChanging;
				}

				if (deserializedItems.Count > 0)
				{
					if (designPoints.Count > 0)
					{
						// Place items with saved positions.
						foreach (var reportItem in deserializedItems)
						{
							var newPoint = designPoints[reportItem];
							reportItem.Left = newPoint.Left;
							reportItem.Top = newPoint.Top;
						}
					}
					else
						PositionItems(deserializedItems, primarySelectionIdx, container);

					UpdateDeserializedItems(deserializedItems, designer, pageSize);
					SelectionService.SetSelectedComponents(deserializedItems, SelectionTypes.Replace);
					SelectionService.SetSelectedComponents(new[] { primarySelction }, SelectionTypes.MouseDown);
				}
			}

			protected override SizeF GetContainerSize(Glyph container)
			{
				var pageSize = _designer.GetClientSize();
				return new SizeF(pageSize.Width.ToTwips(), pageSize.Height.ToTwips());
			}

			protected override IEnumerable<PageReportModel.ReportItem> GetContainerChildren(Glyph container)
			{
				var page = container as PageGlyph;
				return page == null ? base.GetContainerChildren(container) : page.Page.ReportItems;
			}

			private void UpdateDeserializedItems(ICollection deserializedItems, FixedPageDesigner designer,
				DesignSize pageSize)
			{
				foreach (PageReportModel.ReportItem ri in deserializedItems)
				{
					var riDesigner = designer.GetDesignerHost().GetDesigner(ri) as ReportComponentDesigner;
					if (riDesigner == null)
						return;

					var rawRiSize = new DesignSize(ri.Width, ri.Height);
					var rawRiMinimalSize = ReportDesignHelpers.GetFixedSize(ri, rawRiSize);

					if (pageSize.Width < rawRiSize.Width || pageSize.Height < rawRiSize.Height)
					{
						if (rawRiSize.Height > pageSize.Height)
						{
							rawRiSize = new DesignSize(rawRiSize.Width, pageSize.Height);
						}

						if (rawRiSize.Width > pageSize.Width)
						{
							rawRiSize = new DesignSize(pageSize.Width, rawRiSize.Height);
						}

						riDesigner.SetShadowProperty("ComponentSize", rawRiSize);
					}

					if (riDesigner.ShadowProperties.Contains("FixedSize"))
					{
						if (pageSize.Width < rawRiMinimalSize.Width || pageSize.Height < rawRiMinimalSize.Height)
						{
							if (rawRiMinimalSize.Height > pageSize.Height)
							{
								rawRiMinimalSize = new DesignSize(rawRiMinimalSize.Width,
									pageSize.Height);
							}

							if (rawRiMinimalSize.Width > pageSize.Width)
							{
								rawRiMinimalSize = new DesignSize(pageSize.Width,
									rawRiMinimalSize.Height);
							}

							riDesigner.SetShadowProperty("FixedSize", rawRiMinimalSize);

						}
					}
				}
			}

			private DesignPoint GetDesignPoints(PageReportModel.ReportItem reportItem, FixedPageDesigner designer,
				DesignSize pageSize)
			{
				var rawRiSize = new DesignSize(reportItem.Width, reportItem.Height);
				var rawRiMinimalSize = ReportDesignHelpers.GetFixedSize(reportItem, rawRiSize);

				var top = reportItem.Top;
				if (reportItem.Top < designer.DesignerCultureService.ZeroLength)
					top = designer.DesignerCultureService.ZeroLength;

				if (reportItem.Top + rawRiMinimalSize.Height > pageSize.Height)
					top = pageSize.Height - rawRiMinimalSize.Height;

				var left = reportItem.Left;
				if (reportItem.Left < designer.DesignerCultureService.ZeroLength)
					left = designer.DesignerCultureService.ZeroLength;

				if (reportItem.Left + rawRiMinimalSize.Width > pageSize.Width)
					left = pageSize.Width - rawRiMinimalSize.Width;

				return new DesignPoint(left, top);
			}

			[UICommand(ExtendedCommandSet, 367, "UpdateInsertCommandStatus")]
			private CommandStatus OnInsertPage(ICollection parameters, out ICollection returnedParameters)
			{
				returnedParameters = null;

				var isAppend = false;
				try
				{
					if (parameters != null && parameters.Count > 0)
						isAppend = Convert.ToBoolean(new ArrayList(parameters)[0]);
				}
				catch (InvalidCastException)
				{
					throw;
				}

				var pageIndex = isAppend
					? _designer.FixedPage.Pages.Count
					: _designer.TabPagesService.SelectedTabIndex;

				_designer.TabPagesService.AddNewTab();

				_designer.InsertPage(pageIndex);
				_designer.SelectPage(pageIndex);

				return CommandStatus.NoError;
			}

			private CommandState UpdateInsertCommandStatus(int id)
			{
				var enabled = (DesignerControl.PageReportDesignerActions & PageReportDesignerActions.InsertPage) != 0;
				return new CommandState(enabled, enabled, false);
			}
			#endregion

			#region Select
			[UICommand(ExtendedCommandSet, 370, "UpdateSelectCommandStatus")]
			private CommandStatus OnSelectPage(ICollection parameters, out ICollection returnedParameters)
			{
				returnedParameters = null;

				if (parameters != null && parameters.Count > 0)
				{
					var arrayList = new ArrayList(parameters);
					try
					{
						var index = Convert.ToInt32(arrayList[0]);
						var force = arrayList.Count > 1 && Convert.ToBoolean(arrayList[1]);

						if (_designer.ActivePageIndex != index || force)
						{
							_designer.SelectPage(index);
						}
					}
					catch (InvalidCastException)
					{
						throw;
					}
				}

				return CommandStatus.NoError;
			}

			private CommandState UpdateSelectCommandStatus(int id)
			{
				return new CommandState(true, false);
			}
			#endregion

			#region DragDrop
			[UICommand(ExtendedCommandSet, 372, "UpdateDragDropCommandStatus")]
			private CommandStatus OnDragDropPage(ICollection parameters, out ICollection returnedParameters)
			{
				returnedParameters = null;

				if (parameters != null && parameters.Count > 0)
				{
					var arrayList = new ArrayList(parameters);
					try
					{
						var oldIndex = Convert.ToInt32(arrayList[0]);
						var newIndex = Convert.ToInt32(arrayList[1]);
						_designer.DoDragDropPage(oldIndex, newIndex);
					}
					catch (InvalidCastException)
					{
						throw;
					}
				}

				return CommandStatus.NoError;
			}

			private CommandState UpdateDragDropCommandStatus(int id)
			{
				return new CommandState(true, false);
			}
			#endregion

			#region Delete
			[UICommand(ExtendedCommandSet, 369, "UpdateDeletePageStatus")]
			private CommandStatus OnDeletePage(ICollection parameters, out ICollection returnedParameters)
			{
				returnedParameters = null;

				var pageIndex = _designer.TabPagesService.SelectedTabIndex;
				var pagesCount = _designer.FixedPage.Pages.Count;
				if (pageIndex < 0 || pageIndex >= pagesCount)
					return CommandStatus.NoError;

				if (pagesCount <= 1) // The report should contain at least one page.
					return CommandStatus.NoError;

				var doDelete = true;
				if (_designer.FixedPage.Pages[pageIndex].ReportItems.Count > 0)
				{
					doDelete = MessageBox.Show(CommonResources.FplDeletePage, CommonResources.FplDeletePageTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question)
						== DialogResult.Yes;
				}

				if (!doDelete)
					return CommandStatus.NoError;

				_designer.DeletePage(pageIndex,
					selectedIndex =>
					{
						_designer.SelectPage(selectedIndex);
					});

				SelectionService.SetSelectedComponents(new[] { _designer.ActivePageDescriptor });
				_designer.TabPagesService.RemoveTab(pageIndex);

				return CommandStatus.NoError;
			}

			private CommandState UpdateDeletePageStatus(int id)
			{
				var enabled = (DesignerControl.PageReportDesignerActions & PageReportDesignerActions.DeletePage) != 0;
				return new CommandState(enabled, enabled && _designer.FixedPage.Pages.Count > 1, false);
			}
			#endregion

			#region Duplicate		
			[UICommand(ExtendedCommandSet, 368, "UpdateDuplicateCommandStatus")]
			[UICommand(ExtendedCommandSet, 371, "UpdateDuplicateCommandStatus")]
			private CommandStatus OnDuplicatePage(ICollection parameters, out ICollection returnedParameters)
			{
				returnedParameters = null;
				var pageIndex = _designer.TabPagesService.SelectedTabIndex;
				_designer.TabPagesService.AddNewTab();
				_designer.DuplicatePage(pageIndex);
				return CommandStatus.NoError;
			}

			private CommandState UpdateDuplicateCommandStatus(int id)
			{
				var enabled = (DesignerControl.PageReportDesignerActions & PageReportDesignerActions.DuplicatePage) != 0;
				return new CommandState(enabled, enabled, false);
			}
			#endregion

			[UICommand(ExtendedCommandSet, 291)]
			[UICommand(StandardCommandSet, 397)]
			private CommandStatus OnEditAction(ICollection parameters, out ICollection returnedParameters)
			{
				var id = PeekExecutionContext() as CommandID;
				returnedParameters = null;
				if (id == null)
					return CommandStatus.UnsupportedCommand;

				if (id.ID == 397 || id.ID == 28)
				{
					_designer.SmartPanelTarget = SmartPanelPage.HomePage;
				}
				else if (id.ID == 291)
				{
					_designer.SmartPanelTarget = SmartPanelPage.GroupingPage;
				}

				if (Component != null && Component.Site != null)
				{
					var service = Component.Site.GetService(typeof(DesignerActionUIService)) as DesignerActionUIService;
					service?.ShowUI(Component);
				}

				return CommandStatus.NoError;
			}
		}

		private enum SmartPanelPage
		{
			HomePage,
			GroupingPage
		}
		#endregion
	}
}
