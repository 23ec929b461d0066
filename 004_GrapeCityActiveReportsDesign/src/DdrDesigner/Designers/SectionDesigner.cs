/*
 * Provides the abstract design surface for one report section. A LayoutPanel child control
 * represents the section area, a ReportItemDesignerCollection manages the designers of the items
 * placed in it, and the nested SectionBehavior turns mouse and drag tracking into section resizes
 * with auto-scrolling. Initialize must run before the layout, sync and item methods, because it
 * creates the item collection, finds the root ReportDefinitionDesigner and registers the panel
 * adorner. Sizes pass between model Lengths and display pixels through ConversionService:
 * SynchronizeWithDesigner writes the panel size into the model, and SynchronizeWithComponent reads
 * it back. Any size change is passed to the other sections through the root designer, and
 * LayoutPanelGlyph paints the section on the adorner layer.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportSections;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	internal abstract class SectionDesigner : ReportComponentDesigner, IReportItemContainerDesigner, IDataSetItemDropHost, IReportItemCompositeDesigner, IWizardProvider
	{
		#region fields
		/// <summary>
		/// One-pixel border allowance: it is added below the panel for the control height and used
		/// to widen the paint and clip rectangles past the panel bounds.
		/// </summary>
		protected const int XBorderWidth = 1;
		/// <summary>
		/// Thickness in pixels of the strips along the bottom and right edges where GetHitTest
		/// reports a resize cursor.
		/// </summary>
		protected const int ThresholdHitTest = 2;
		private readonly LayoutPanel _layoutPanel;
		private readonly SectionBehavior _behavior;
		/// <summary>
		/// Set in Initialize from the host's root component; it stays null if there is no host or
		/// no ReportDefinitionDesigner, and members such as Verbs, CanAccept(data) and
		/// ResizeSection dereference it unchecked.
		/// </summary>
		protected ReportDefinitionDesigner _rootDesigner;
		/// <summary>
		/// When true, IsTransparentItem evaluates the background color again instead of returning
		/// the cached _isTransparent; Initialize sets it so the first call always evaluates.
		/// </summary>
		private bool _styleChanged;
		private bool _isTransparent;
		/// <summary>
		/// Makes designerContainer.EnsureBounds run only on the first FixLayout call.
		/// </summary>
		private bool fixedExtents;
		/// <summary>
		/// Created in Initialize and set back to null on Dispose; UpdateVisuals checks for null,
		/// but most delegating members assume it exists.
		/// </summary>
		private ReportItemDesignerCollection designerContainer;
		#endregion

		#region ctor
		protected SectionDesigner()
		{
			// The behavior has no auto-scroller until Initialize calls Initilaize on it with the
			// root designer.
			_behavior = new SectionBehavior(this);

			// The panel builds its Adorner from this designer's BehaviorService, but it is only
			// added to Controls and its adorner registered in Initialize.
			_layoutPanel = new LayoutPanel(this);

			_layoutPanel.BackColor = Color.Transparent;
		}
		#endregion

		#region Dispose

		private bool isDisposed;

		/// <summary>
		/// Repeated calls return at once because of isDisposed. Managed cleanup removes the panel
		/// adorner, disposes the item designer collection and detaches the selection handler;
		/// base.Dispose runs in the finally block even if this cleanup throws.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (isDisposed)
				return;
			try
			{
				if (disposing)
				{
					if (BehaviorService != null)
					{
						if (_layoutPanel != null)
							BehaviorService.Adorners.Remove(_layoutPanel.PanelAdorner);
					}
					if (designerContainer != null)
					{
						designerContainer.Dispose();
						designerContainer = null;
					}
					if (NotificationService != null)
						NotificationService.SelectionChanged -= SynchronizeSelectionHandler;
				}
				isDisposed = true;
			}
			finally
			{
				base.Dispose(true);
			}
		}

		#endregion

		#region Properties

		/// <summary>
		/// A section is its own coordinate origin, so its left and top are always the default
		/// Length.
		/// </summary>
		public override Length ComponentLeft
		{
			get { return default; }
		}

		public override Length ComponentTop
		{
			get { return default; }
		}

		public override Length ComponentWidth
		{
			// Falls back to the default Length when the component has no resolvable ReportSection.
			get { return ReportSection?.Width ?? default; }
		}

		internal virtual void SetComponentWidth(Length value) {
			ReportSection.Width = value;
		}

		protected abstract string InternalName { get; }

		/// <summary>
		/// 16pt in unscaled display pixels; ResizeSection adds it to both deltas it passes to
		/// UpdateAllSections.
		/// </summary>
		internal static int EmptySpaceLength
		{
			get
			{
				return ConversionService.ToDisplayWidthUnscaled(new Length("16pt"));
			}
		}

		protected ReportSection ReportSection
		{
			get
			{
				return DesignerUtilities.GetReportSection(Component);
			}
		}

		/// <summary>
		/// Null when there is no designer host or the section's designer is not a
		/// ReportSectionDesigner.
		/// </summary>
		protected ReportSectionDesigner ReportSectionDesigner
		{
			get { return GetDesignerHost()?.GetDesigner(ReportSection) as ReportSectionDesigner; }
		}

		/// <summary>
		/// Does nothing before Initialize. Layout is suspended so that repositioning the panel and
		/// changing the width produce one layout pass.
		/// </summary>
		internal void UpdateVisuals()
		{
			if (designerContainer == null)
				return;

			SuspendLayout();
			try
			{
				FixLayout();
				Width = GetPreferedWidth();
			}
			finally
			{
				ResumeLayout(true);
			}
		}

		/// <summary>
		/// IsDirty stays true while this runs so that LayoutPanel.ScaleControl, which calls
		/// FixLayout only when the panel is not dirty, does not re-enter because of the size
		/// changes made here.
		/// </summary>
		internal void FixLayout()
		{
			_layoutPanel.IsDirty = true;
			if (!fixedExtents)
			{
				designerContainer.EnsureBounds();
				fixedExtents = true;
			}
			// The panel is pinned at the origin and sized from the component's extents converted
			// to display pixels.
			_layoutPanel.Left = 0;
			_layoutPanel.Top = 0;
			_layoutPanel.Width = ConversionService.ToDisplayWidth(ComponentWidth);
			_layoutPanel.Height = ConversionService.ToDisplayWidth(ComponentHeight);
			_layoutPanel.IsDirty = false;
		}

		public override void SynchronizeWithDesigner()
		{
			// The panel's pixel size is turned into a design size snapped to the grid, expressed
			// in the unit the component width already uses.
			var displaySize = ConversionService.DisplaySizeToDesignSizeWithGridSpacing(_layoutPanel.Size, ComponentWidth.OriginalUnit);
			displaySize = DesignerUtilities.RestrictAtMaxSize(displaySize, MaximalSize);
			Size compSize = ConversionService.ToDisplaySize(displaySize.Width, displaySize.Height);
			// The shadow "ComponentSize" property receives the snapped model size, and the panel
			// is then set to that size's pixel equivalent so that panel and model agree.
			SetShadowProperty("ComponentSize", displaySize);
			_layoutPanel.Size = compSize;
		}

		/// <summary>
		/// Pulls the model size into the view and reports how much the outer control changed; for
		/// example, a designer going from 400x200 to 450x200 pixels calls UpdateAllSections(50, 0).
		/// </summary>
		public override void SynchronizeWithComponent()
		{
			_layoutPanel.Size = ConversionService.ToDisplaySize(ComponentWidth, ComponentHeight);

			var preSize = Size;

			Size = new Size(GetPreferedWidth(), GetPreferedHeight());
			UpdateAllSections(Size.Width - preSize.Width, Size.Height - preSize.Height);
		}

		internal bool IsFirst
		{
			// True only when this designer is the first child control of its parent; the glyph
			// then draws a top border line. IsLast is set from outside and selects the bottom
			// cursor and border.
			get { return Parent != null && Parent.Controls.IndexOf(this) == 0; }
		}

		internal bool IsLast { get; set; }

		protected LayoutPanel Panel
		{
			get { return _layoutPanel; }
		}

		/// <summary>
		/// Virtual so that derived designers can redirect it; MakeSameWidth copies this value from
		/// another section.
		/// </summary>
		protected virtual int PanelWidth
		{
			get { return _layoutPanel.Width; }
			set { _layoutPanel.Width = value; }
		}

		protected new Control Parent
		{
			get { return base.Parent; }
		}

		/// <summary>
		/// The parent of the ReportSection as a page report model Report, or null; CreateWizard
		/// looks up the designer of this object.
		/// </summary>
		GrapeCity.ActiveReports.PageReportModel.Report Report
		{
			get
			{
				var reportSection = DesignerUtilities.GetReportSection(Component);

				return (reportSection as ReportComponent)?.Parent as GrapeCity.ActiveReports.PageReportModel.Report;
			}
		}

		/// <summary>
		/// Normally the LayoutPanelGlyph created by CreateLayoutPanelGlyphs, since DefaultGlyph is
		/// the first glyph on the panel adorner; null when there are no glyphs.
		/// </summary>
		public override Glyph ControlGlyph
		{
			get
			{
				if (_layoutPanel == null)
					return base.ControlGlyph;
				return _layoutPanel.DefaultGlyph;
			}
		}

		/// <summary>
		/// Returns true (allow) when there is no EudService; otherwise the service can veto the
		/// change by setting result to false.
		/// </summary>
		internal override bool RaiseLayoutChanging(LayoutChangeType changeType, string name, object newValue, object oldValue)
		{
			bool result = true;
			if (EudService != null)
				EudService.OnLayoutChanging(changeType, SelectionType.Section, name, newValue, oldValue, String.Empty, String.Empty, ref result);
			return result;
		}

		#endregion //Properties

		/// <summary>
		/// Hides all verbs by returning null in MultiSection and Dashboard modes; _rootDesigner
		/// must already be set.
		/// </summary>
		public override DesignerVerbCollection Verbs
		{
			get
			{
				if (_rootDesigner.Mode != GrapeCity.ActiveReports.Design.DesignMode.MultiSection && _rootDesigner.Mode != GrapeCity.ActiveReports.Design.DesignMode.Dashboard)
				{
					return base.Verbs;
				}
				return null;
			}
		}

		/// <summary>
		/// Style changes only invalidate the background cache. A "ComponentSize" change of this
		/// designer's own Body or PageHeaderFooter is reported as ReportWidth if the width changed,
		/// otherwise as SectionHeight named by InternalName. For example, 6in x 2in becoming 6in x
		/// 3in reports SectionHeight with old 2in and new 3in. On a veto the old value is written
		/// back, the view is resynced, and the base handler is skipped.
		/// </summary>
		protected override void OnComponentChanged(object sender, ComponentChangedEventArgs e)
		{
			if (e.Member != null)
			{
				if (IsComponentStyleDesigner(e.Component))
				{
					SetBackgroundCacheDirty();
				}
				else if (e.Component is Body || e.Component is PageHeaderFooter)
				{
					if (string.Compare(e.Member.Name, "ComponentSize", false, CultureInfo.InvariantCulture) == 0)
					{
						if (e.Component == (object)Component)
						{
							var oldSize = (DesignSize)e.OldValue;
							var newSize = (DesignSize)e.NewValue;
							bool widthChanged = oldSize.Width != newSize.Width;
							LayoutChangeType changeType = widthChanged ? LayoutChangeType.ReportWidth : LayoutChangeType.SectionHeight;
							string name = widthChanged ? null : InternalName;
							Length oldValue = widthChanged ? oldSize.Width : oldSize.Height;
							Length newValue = widthChanged ? newSize.Width : newSize.Height;
							if (!RaiseLayoutChanging(changeType, name, newValue, oldValue))
							{
								if (e.Member is PropertyDescriptor descriptor)
								{
									descriptor.SetValue(Component, e.OldValue);
									SynchronizeWithComponent();
								}
								return;
							}
							RaiseLayoutChanged(changeType);
						}
						SetBackgroundCacheDirty();
					}
				}
			}
			base.OnComponentChanged(sender, e);
		}

		/// <summary>
		/// Assumes Initialize has created designerContainer.
		/// </summary>
		protected override void OnScaleChanged(object sender, EventArgs e)
		{
			designerContainer.UpdateContainedItemVisuals();
			base.OnScaleChanged(sender, e);
		}

		/// <summary>
		/// The order matters: base.Initialize assigns Component, which the item collection and the
		/// glyphs depend on. The panel starts at zero size until designerContainer.UpdateVisuals
		/// and FixLayout size it.
		/// </summary>
		public override void Initialize(IComponent component)
		{
			base.Initialize(component);
			Text = Component.Site.Name;

			_layoutPanel.InitializeGlyphs();

			designerContainer = new ReportItemDesignerCollection(_layoutPanel, Component as IRdlContainer);

			_layoutPanel.Left = 0;
			_layoutPanel.Top = 0;
			_layoutPanel.Width = 0;
			_layoutPanel.Height = 0;

			Controls.Add(_layoutPanel);

			_rootDesigner = null;
			var host = GetDesignerHost();
			if (host != null)
			{
				_rootDesigner = host.GetDesigner(host.RootComponent) as ReportDefinitionDesigner;
			}
			// Without a root designer the behavior keeps no auto-scroller and the panel adorner is
			// never registered.
			if (_rootDesigner == null)
			{
				return;
			}
			_behavior.Initilaize(_rootDesigner);
			BehaviorService.Adorners.Add(_layoutPanel.PanelAdorner);
			designerContainer.UpdateVisuals();
			_styleChanged = true;
		}

		/// <summary>
		/// Virtual so that derived designers can supply other glyphs; whatever comes first becomes
		/// DefaultGlyph and therefore ControlGlyph.
		/// </summary>
		protected virtual GlyphCollection CreateLayoutPanelGlyphs(LayoutPanel panel)
		{
			return new GlyphCollection
			{
				new LayoutPanel.LayoutPanelGlyph(panel, this)
			};
		}

		#region Implements IReportItemContainerDesigner
		ReportItemDesignerCollection IReportItemContainerDesigner.Designers
		{
			get { return Designers; }
		}
		#endregion

		internal bool IsAutoScrollingEnabled
		{
			get { return _behavior.IsEnabled; }
			set { _behavior.IsEnabled = value; }
		}

		/// <summary>
		/// Adds the one-pixel border below the section; for example, 100 display pixels of
		/// component height gives 101. GetPreferedWidth adds nothing.
		/// </summary>
		internal int GetPreferedHeight()
		{
			return ConversionService.ToDisplayHeight(ComponentHeight) + XBorderWidth;
		}

		internal virtual int GetPreferedWidth()
		{
			return ConversionService.ToDisplayWidth(ComponentWidth);
		}

		/// <summary>
		/// Compares the outer control widths, not the panel widths.
		/// </summary>
		internal bool IsSameWidth(SectionDesigner sectionDesigner)
		{
			if (sectionDesigner == this)
				return true;
			if (sectionDesigner == null || sectionDesigner._layoutPanel == null || _layoutPanel == null)
				return false;
			return Width == sectionDesigner.Width;
		}

		/// <summary>
		/// Copies both the panel width (through the virtual PanelWidth) and the outer control
		/// width.
		/// </summary>
		internal void MakeSameWidth(SectionDesigner sectionDesigner)
		{
			if (sectionDesigner == this)
				return;
			if (sectionDesigner == null || sectionDesigner._layoutPanel == null || _layoutPanel == null)
				return;
			PanelWidth = sectionDesigner.PanelWidth;
			Width = sectionDesigner.Width;
		}

		/// <summary>
		/// Adds up the heights, in twips, of the sibling SectionDesigners that come before this one
		/// in the parent's Controls order. For example, a body after a 1440-twip header gets (0,
		/// 1440).
		/// </summary>
		internal override SizeF GetReportOffset()
		{
			if (Parent == null)
				return new SizeF();
			var emmediateOffset = Parent.Controls.OfType<SectionDesigner>()
				.TakeWhile(designer => designer != this).Aggregate(0f, (acc, designer) => acc + designer.ComponentHeight.ToTwips());
			return new SizeF(0, emmediateOffset);
		}

		#region IWizardProvider

		/// <summary>
		/// Returns null when there is no host or the Report has no ReportDesigner.
		/// </summary>
		public IWizardNavigator CreateWizard()
		{
			IDesignerHost designerHost = GetDesignerHost();
			if (designerHost == null)
				return null;
			var designer = designerHost.GetDesigner(this.Report) as ReportDesigner;
			if (designer == null)
				return null;
			return ReportSmartPanelBuilder.BuildMainSmartPanel(designer);
		}

		#endregion

		#region IReportItemContainer
		internal ReportItemDesignerCollection Designers
		{
			get { return designerContainer; }
		}

		/// <summary>
		/// The item operations below all forward to the ReportItemDesignerCollection and need
		/// Initialize to have run.
		/// </summary>
		bool IReportItemCompositeDesigner.Add(ReportItem reportItem, DesignPoint location)
		{
			return Designers.Add(reportItem, location);
		}

		public virtual ReportItem Add(Type reportItemType)
		{
			return Designers.Add(reportItemType);
		}

		public virtual ReportItem Add(Type reportItemType, DesignPoint location, DesignSize size)
		{
			return Designers.Add(reportItemType, location, size);
		}

		/// <summary>
		/// Dropped data sets are silently ignored when CanAccept returns false.
		/// </summary>
		void IDataSetItemDropHost.Add(IDataSet dataSet, DesignPoint location)
		{
			if (CanAccept())
				Designers.Add(dataSet, location);
		}

		/// <summary>
		/// Hook for derived designers to refuse data-set drops; the base accepts all of them.
		/// </summary>
		protected virtual bool CanAccept()
		{
			return true;
		}

		bool IDataSetItemDropHost.CanAccept()
		{
			return CanAccept();
		}

		public bool Delete(ReportItem item)
		{
			return Designers.Remove(item);
		}

		public bool Contains(ReportItemDesigner itemDesigner)
		{
			return Designers.Contains(itemDesigner);
		}

		/// <summary>
		/// Refuses everything when DesignerUtilities.IsFplReport is true for the root designer's
		/// PageReport; the Point overload ignores the point.
		/// </summary>
		public CompositionCapabilities CanAccept(object data)
		{
			if (DesignerUtilities.IsFplReport(_rootDesigner.PageReport))
				return new CompositionCapabilities(false);
			return Designers.CanAccept(data);
		}

		public CompositionCapabilities CanAccept(Point point, object data)
		{
			return CanAccept(data);
		}

		public void ValidateBounds()
		{
			Designers.ValidateBounds();
		}

		public void SetBounds(DesignPoint location, DesignSize size)
		{
			Designers.EnsureBounds(location, size);
		}

		public virtual void NotifyChildBoundsUpdate(ReportItem childItem, DesignPoint location, DesignSize size)
		{
			Designers.NotifyChildBoundsUpdate(childItem, location, size);
		}

		public bool TransferItems(ReportItemCollection reportItems, Point offset, bool move)
		{
			return Designers.TransferItems(reportItems, offset, move);
		}

		public Point GetDesignerPosition(ReportItem item, out Point containerOffset)
		{
			return Designers.GetDesignerPosition(item, out containerOffset);
		}

		public Point GetComponentPosition(ReportItem item, out Point containerOffset)
		{
			return Designers.GetComponentPosition(item, out containerOffset);
		}

		public void RePositionInContainer(ReportItem item, bool updateLocation, bool updateSize)
		{
			Designers.RePositionInContainer(item, updateLocation, updateSize);
		}

		public void ReplaceItem(ReportItem oldInstance, ReportItem newInstance)
		{
			Designers.ReplaceItem(oldInstance, newInstance);
		}
		#endregion

		/// <summary>
		/// The screen point is converted to client coordinates; the component is returned only when
		/// the point falls inside the panel.
		/// </summary>
		internal object SectionAt(Point p)
		{
			var point = PointToClient(p);

			if (_layoutPanel.Bounds.Contains(point))
			{
				return Component;
			}
			return null;
		}

		/// <summary>
		/// Converts a screen point to panel-relative pixels, then divides by ScalingFactor to
		/// remove zoom. For example, 101 pixels at a factor of 2 gives 50.5, which Math.Round's
		/// default to-even rounding makes 50.
		/// </summary>
		internal Point PointToSection(Point p)
		{
			Point pt = PointToClient(p);
			Point sectionPoint;
			sectionPoint = new Point(pt.X - _layoutPanel.Bounds.X, pt.Y - _layoutPanel.Bounds.Y);

			return new Point((int)Math.Round(sectionPoint.X / ConversionService.ScalingFactor), (int)Math.Round(sectionPoint.Y / ConversionService.ScalingFactor));
		}

		private void UpdateAllSections(int deltaX, int deltaY)
		{
			_rootDesigner.UpdateAllSections(this, deltaX, deltaY);
		}

		/// <summary>
		/// The width must reach the right edge of the items in every other section. It returns 0
		/// with no sections and the given width when there is one; for example, width 300 with
		/// another section's items reaching 420 returns 420.
		/// </summary>
		private int GetMinimalReportWidth(int sectionWidth)
		{
			var sections = _rootDesigner.GetAllSections();
			if (sections == null || sections.Count == 0)
				return 0;
			if (sections.Count == 1)
				return sectionWidth;
			var preferedWidth = sectionWidth;
			foreach (SectionDesigner sectionDesigner in sections)
			{
				if (sectionDesigner == this)
					continue;
				Rectangle bounds = sectionDesigner.GetMinimumDesignersBounds();
				if (bounds.Right > preferedWidth)
					preferedWidth = bounds.Right;
			}
			return preferedWidth;
		}

		/// <summary>
		/// Forwards each capture, mouse and drag event to the AutoScrollBehavior when enabled and
		/// initialized, then to the base. The mouse handlers stop early when the auto-scroller
		/// reports the event handled.
		/// </summary>
		internal class SectionBehavior : DesignerBehavior
		{
			#region fields
			AutoScrollBehavior _autoScroller;
			private readonly SectionDesigner _sectionDesigner;
			#endregion

			#region ctor
			public SectionBehavior(SectionDesigner sectionDesigner)
			{
				_sectionDesigner = sectionDesigner;
			}
			#endregion

			#region PublicMethods
			public void Initilaize(ReportDefinitionDesigner rootDesigner)
			{
				_autoScroller = new AutoScrollBehavior(rootDesigner, OnAutoScroll);
				IsEnabled = true;
			}
			#endregion

			public bool IsEnabled { get; set; }

			/// <summary>
			/// Called by the auto-scroller with a growth delta; axes the tracking capabilities do
			/// not allow are zeroed. For example, vertical-only sizing turns (10, 20) into (0, 20).
			/// </summary>
			private void OnAutoScroll(Size delta)
			{
				if (!IsEnabled)
					return;
				SizeMoveCapabilities capabilities = TrackingInfo.Capabilities;
				if ((capabilities & SizeMoveCapabilities.CanSizeHorizontally) == 0)
					delta.Width = 0;
				if ((capabilities & SizeMoveCapabilities.CanSizeVertically) == 0)
					delta.Height = 0;
				if (delta.IsEmpty)
					return;

				ResizeSection(_sectionDesigner, _sectionDesigner._layoutPanel.Size + delta);
			}

			internal override void OnMouseSizeCapture(Glyph glyph, SizeMoveEventArgs captureEvent)
			{
				if (IsEnabled)
					if (_autoScroller != null)
						_autoScroller.OnMouseSizeCapture(glyph, captureEvent);
				base.OnMouseSizeCapture(glyph, captureEvent);
			}

			public override void OnLoseCapture(Glyph glyph, EventArgs eventArgs)
			{
				if (IsEnabled)
					if (_autoScroller != null)
						_autoScroller.OnLoseCapture(glyph, eventArgs);
				base.OnLoseCapture(glyph, eventArgs);
			}

			public override bool OnMouseDown(Glyph glyph, MouseButtons button, Point mouseLoc)
			{
				if (IsEnabled)
					if (_autoScroller != null)
						if (_autoScroller.OnMouseDown(glyph, button, mouseLoc))
							return true;
				return base.OnMouseDown(glyph, button, mouseLoc);
			}

			public override bool OnMouseUp(Glyph glyph, MouseButtons button)
			{
				if (IsEnabled)
					if (_autoScroller != null)
						if (_autoScroller.OnMouseUp(glyph, button))
							return true;
				return base.OnMouseUp(glyph, button);
			}

			public override bool OnMouseMove(Glyph glyph, MouseButtons button, Point mouseLocation)
			{
				if (IsEnabled)
					if (_autoScroller != null)
						if (_autoScroller.OnMouseMove(glyph, button, mouseLocation))
							return true;
				return base.OnMouseMove(glyph, button, mouseLocation);
			}

			public override void OnDragEnter(Glyph glyph, DragEventArgs eventArgs)
			{
				if (IsEnabled)
					if (_autoScroller != null)
						_autoScroller.OnDragEnter(glyph, eventArgs);
				base.OnDragEnter(glyph, eventArgs);
			}

			public override void OnDragDrop(Glyph glyph, DragEventArgs eventArgs)
			{
				if (IsEnabled)
					if (_autoScroller != null)
						_autoScroller.OnDragDrop(glyph, eventArgs);
				base.OnDragDrop(glyph, eventArgs);
			}

			public override void OnDragOver(Glyph glyph, DragEventArgs e)
			{
				if (IsEnabled)
					if (_autoScroller != null)
						_autoScroller.OnDragOver(glyph, e);
				base.OnDragOver(glyph, e);
			}

			public override void OnDragLeave(Glyph glyph, EventArgs eventArgs)
			{
				if (IsEnabled)
					if (_autoScroller != null)
						_autoScroller.OnDragLeave(glyph, eventArgs);
				base.OnDragLeave(glyph, eventArgs);
			}

			/// <summary>
			/// Acts only while a size is being tracked and the glyph belongs to a SectionDesigner;
			/// the target size is the model's display size plus the tracked deltas.
			/// </summary>
			protected override bool ResizeComponentDesigner(Glyph glyph, Point location)
			{
				SectionDesigner designChangeAnchor;
				if (!TrackingInfo.TrackSize || glyph == null || (designChangeAnchor = glyph.ComponentDesigner as SectionDesigner) == null)
					return false;
				Size panelSize = GetNewPanelSize(designChangeAnchor, location);
				return ResizeSection(designChangeAnchor, panelSize);
			}

			/// <summary>
			/// Returns false when the requested size equals the current one, or when the size
			/// clamped to fit the items and the widest other section equals it. The control height
			/// adds XBorderWidth, and both deltas sent to the root include EmptySpaceLength.
			/// </summary>
			private static bool ResizeSection(SectionDesigner designer, Size newSize)
			{
				var oldSize = designer._layoutPanel.Size;
				if (oldSize == newSize)
					return false;
				var minDesignersBounds = designer.Designers.EnsureFitMinimalDesignersBounds(new Rectangle(designer._layoutPanel.Location, newSize));
				Size minSafeSize = minDesignersBounds.Size;
				minSafeSize.Width = designer.GetMinimalReportWidth(minSafeSize.Width);
				if (minSafeSize == oldSize)
					return false;
				newSize = minSafeSize;
				designer._layoutPanel.Size = newSize;
				if (oldSize.Height != newSize.Height)
					designer.Height = newSize.Height + XBorderWidth;
				if (oldSize.Width != newSize.Width)
					designer.Width = newSize.Width;
				designer.UpdateAllSections(newSize.Width - oldSize.Width + EmptySpaceLength, newSize.Height - oldSize.Height + EmptySpaceLength);
				return true;
			}

			/// <summary>
			/// Starts from the model size rather than the panel size, so the deltas always apply to
			/// the last committed extents.
			/// </summary>
			private Size GetNewPanelSize(SectionDesigner designer, Point location)
			{
				if (designer == null)
					return new Size();
				Size size = designer.ConversionService.ToDisplaySize(designer.ComponentWidth, designer.ComponentHeight);
				int dx = TrackingInfo.GetHorizontalSizeChange(location);
				int dy = TrackingInfo.GetVerticalSizeChange(location);
				return size + new Size(dx, dy);
			}

			/// <summary>
			/// Returns None for a null or locked glyph. An HSplit cursor, which GetHitTest gives on
			/// the bottom edge of non-last sections, limits sizing to the vertical axis.
			/// </summary>
			internal override SizeMoveCapabilities GetSizeMoveCapabilities(Glyph glyph, Point micePosition, Cursor cursor)
			{
				if (glyph == null)
					return SizeMoveCapabilities.None;
				if (GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.Behavior.GetDesignerLock(glyph))
					return SizeMoveCapabilities.None;
				if (cursor == Cursors.HSplit)
					return SizeMoveCapabilities.CanSizeVertically;
				return base.GetSizeMoveCapabilities(glyph, micePosition, cursor);
			}
		}

		/// <summary>
		/// Virtual so derived designers can report other bounds; GetMinimalReportWidth calls it on
		/// the other sections.
		/// </summary>
		protected virtual Rectangle GetMinimumDesignersBounds()
		{
			return Designers.GetMinimumDesignersBounds();
		}

		/// <summary>
		/// Returns the larger of the requested width and the widest minimum width among the other
		/// sections, using the complete size for a BodyDesigner; the width comes back unchanged
		/// when there is no section list.
		/// </summary>
		protected Length ValidateReportWidth(Length width)
		{
			var allSections = _rootDesigner.GetAllSections();
			if (allSections == null)
				return width;
			Length maxRequiredWidth = Length.Zero;
			foreach (SectionDesigner sectionDesigner in allSections)
			{
				if (sectionDesigner == this)
					continue;
				var designSize = DesignerUtilities.ValidateMinBounds(sectionDesigner, new DesignSize());
				if (sectionDesigner is BodyDesigner bodyDesigner)
					designSize = bodyDesigner.GetCompleteSize(designSize);
				if (maxRequiredWidth < designSize.Width)
					maxRequiredWidth = designSize.Width;
			}
			if (maxRequiredWidth > width)
				return maxRequiredWidth;
			return width;
		}

		/// <summary>
		/// Opaque user painting means the control paints no background of its own; the visible
		/// section comes from LayoutPanelGlyph on the adorner. A null section leaves PanelAdorner
		/// null.
		/// </summary>
		protected internal sealed class LayoutPanel : Panel
		{
			private readonly SectionDesigner section;

			public Adorner PanelAdorner { get; private set; }

			public bool IsDirty { get; set; }

			public LayoutPanel(SectionDesigner section)
			{
				IsDirty = true;
				if (section == null)
					return;
				this.section = section;
				PanelAdorner = new Adorner(section.BehaviorService);
				SetStyle(ControlStyles.UserPaint | ControlStyles.Opaque | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint, true);
				UpdateStyles();
			}

			/// <summary>
			/// The glyphs are cleared first so that calling this again does not add duplicates.
			/// </summary>
			public void InitializeGlyphs()
			{
				PanelAdorner.Glyphs.Clear();
				PanelAdorner.Glyphs.AddRange(section.CreateLayoutPanelGlyphs(this));
			}

			public Glyph DefaultGlyph
			{
				get
				{
					if (PanelAdorner.Glyphs.Count == 0)
						return null;
					return PanelAdorner.Glyphs[0];
				}
			}

			/// <summary>
			/// After WinForms scales the panel, the layout is rebuilt from the model, except while
			/// FixLayout itself is changing the size.
			/// </summary>
			protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
			{
				base.ScaleControl(factor, specified);
				if (!IsDirty)
				{
					SuspendLayout();
					section.FixLayout();
					ResumeLayout();
				}
			}

			/// <summary>
			/// Hit-tests and paints the section in adorner-window coordinates, with the owning
			/// SectionDesigner's behavior as its Behavior.
			/// </summary>
			public sealed class LayoutPanelGlyph : Glyph
			{
				private readonly LayoutPanel panel;
				private ReportComponentDesigner _designer;

				public LayoutPanelGlyph(LayoutPanel panel, ReportComponentDesigner designer) : base(panel.section._behavior)
				{
					this.panel = panel;
					_designer = designer;
				}

				public override Control ComponentDesigner
				{
					get { return panel.section; }
				}

				public override Rectangle Bounds
				{
					get
					{
						// Empty while the section is not parented; otherwise it is the panel
						// rectangle mapped into the adorner window.
						if (panel.section.Parent == null)
							return new Rectangle();
						Rectangle bounds = panel.section.BehaviorService.ControlRectInAdornerWindow(panel);
						return bounds;
					}
				}

				public override Rectangle ClipBounds
				{
					get {
						// Widened by one pixel on the left and right and one below, to include
						// border lines drawn outside Bounds; for example, (10,20,100,50) becomes
						// (9,20,102,51).
						Rectangle rect = Bounds;
						rect.X -= XBorderWidth;
						rect.Width += 2 * XBorderWidth;
						rect.Height += XBorderWidth;
						return rect;
					}
				}

				public override IComponent Component
				{
					get { return panel?.section.Component; }
				}

				/// <summary>
				/// On the 2-pixel strip starting one pixel above the bottom, a protected item gets
				/// the plain cursor, the last section gets SizeNS and any other section gets
				/// HSplit. The right strip gives SizeWE unless the section is in a master report.
				/// Both checks are skipped for Fpl reports.
				/// </summary>
				public override Cursor GetHitTest(Point p)
				{
					if (panel.section != null && !DesignerUtilities.IsFplReport(Component))
					{
						var isInMasterReport = panel.section.MasterContentService != null && DesignerUtilities.IsInMasterReport(panel.section.MasterContentService);
						var isProtected = DesignerUtilities.IsItemProtected(panel.section.MasterContentService, panel.section.Component as IReportComponent);

						Rectangle r = new Rectangle(Bounds.Left, Bounds.Bottom - 1, Bounds.Width, ThresholdHitTest);
						if (r.Contains(p))
						{
							if (isProtected)
								return Behavior.Cursor;
							return panel.section.IsLast ? Cursors.SizeNS : Cursors.HSplit;
						}
						r = new Rectangle(Bounds.Right - 1, Bounds.Top, ThresholdHitTest, Bounds.Height);
						if (r.Contains(p) && !isInMasterReport)
							return Cursors.SizeWE;
					}
					if (!Bounds.Contains(p))
						return null;
					return Behavior.Cursor;
				}

				public override void Paint(PaintEventArgs pe)
				{
					if (panel.section.Parent == null)
						return;
					if (pe == null)
						return;
					// Skips painting when a clip is set and the section lies wholly outside it.
					if (!pe.Graphics.IsClipEmpty && !pe.Graphics.IsVisible(Bounds))
						return;

					var isProtected = DesignerUtilities.IsItemProtected(panel.section.MasterContentService, panel.section.Component as IReportComponent);

					// Protected sections use the disabled color; others use the section's brush,
					// falling back to the window color.
					Color color = isProtected ? DesignerUtilities.DefaultDisabledBackgroundColor : panel.section.BackgroundBrush?.Color ?? SystemColors.Window;
					SolidBrush sb = new SolidBrush(color);
					RectangleF prevClip = pe.Graphics.ClipBounds;

					try
					{
						if (!pe.ClipRectangle.IsEmpty)
						{
							pe.Graphics.SetClip(pe.ClipRectangle, System.Drawing.Drawing2D.CombineMode.Intersect);
						}
						// The fill rectangle covers one extra pixel right and down so that it
						// meets the border lines.
						Rectangle sectionBounds = Bounds;
						sectionBounds.Width += XBorderWidth;
						sectionBounds.Height += XBorderWidth;
						pe.Graphics.FillRectangle(sb, sectionBounds);
						panel.section.UpdateBackgroundCache(pe.Graphics, sectionBounds);
						panel.section.DesignBackgroundImage?.DrawUnscaled(pe.Graphics, _designer.MetricsProvider, sectionBounds.X, sectionBounds.Y);

						if (panel.section.ReportDesigner != null && panel.section.ReportDesigner.DrawGrid)
						{
							// The grid is drawn in section-local coordinates, and the saved
							// graphics state undoes the translation.
							System.Drawing.Drawing2D.GraphicsState gs = pe.Graphics.Save();
							try
							{
								pe.Graphics.TranslateTransform(sectionBounds.Left, sectionBounds.Top);
								DesignerUtilities.DrawGrid(pe.Graphics, new Rectangle(0, 0, sectionBounds.Width, sectionBounds.Height), panel.section.ReportDesigner, color, panel.section.ConversionService, true);
							}
							finally
							{
								pe.Graphics.Restore(gs);
							}
						}

						// The top line is drawn only for the first section and the bottom line
						// only for the last; the left line is one pixel outside the fill and the
						// right line on its edge.
						using (Pen p = CreateBorderPen())
						{
							if (panel.section.IsFirst)
								pe.Graphics.DrawLine(p, sectionBounds.Left, sectionBounds.Top, sectionBounds.Right, sectionBounds.Top);
							pe.Graphics.DrawLine(p, sectionBounds.Left - XBorderWidth, sectionBounds.Top, sectionBounds.Left - XBorderWidth, sectionBounds.Bottom);
							pe.Graphics.DrawLine(p, sectionBounds.Right, sectionBounds.Top, sectionBounds.Right, sectionBounds.Bottom);
							if (panel.section.IsLast)
								pe.Graphics.DrawLine(p, sectionBounds.Left, sectionBounds.Bottom, sectionBounds.Right, sectionBounds.Bottom);
						}

						// Sections other than the last get a dashed separator one pixel above
						// their bottom edge.
						if (!panel.section.IsLast)
						{
							using (Pen p = new Pen(ControlPaint.Dark(Color.Silver))
							{
								DashStyle = System.Drawing.Drawing2D.DashStyle.Dash
							})
							{
								pe.Graphics.DrawLine(p, sectionBounds.Left, sectionBounds.Bottom - XBorderWidth, sectionBounds.Right, sectionBounds.Bottom - XBorderWidth);
							}
						}
						
						Region clip = pe.Graphics.Clip;
						pe.Graphics.SetClip(sectionBounds, System.Drawing.Drawing2D.CombineMode.Intersect);
						pe.Graphics.Clip = clip;
					}
					finally
					{
						// The clip from before painting is restored even if drawing throws.
						pe.Graphics.SetClip(prevClip, System.Drawing.Drawing2D.CombineMode.Replace);
						sb.Dispose();
					}
				}

				internal override void DrawShadow(Rectangle frame)
				{
				}

				/// <summary>
				/// Dotted black when not hosted in Visual Studio, solid black when hosted; the
				/// caller disposes the pen.
				/// </summary>
				private Pen CreateBorderPen()
				{
					if (!panel.section._rootDesigner.VSHosted)
						return new Pen(Color.Black, 1f) { DashStyle = System.Drawing.Drawing2D.DashStyle.Dot };
					return new Pen(Color.Black, 1) { DashStyle = System.Drawing.Drawing2D.DashStyle.Solid };
				}

				/// <summary>
				/// Combines the snap glyphs of every contained item designer so that snapping can
				/// target items in this section.
				/// </summary>
				internal override System.Collections.Generic.IEnumerable<Glyph> GetAllSnapGlyphs()
				{
					return panel.section.Designers.Cast<ReportItemDesigner>().SelectMany(d => d.ControlGlyph.GetAllSnapGlyphs());
				}
			}
		}

		#region border
		protected bool IsStyleChanged
		{
			get { return _styleChanged; }
			set { _styleChanged = value; }
		}

		/// <summary>
		/// Gets wheter report section has 'transparent' background (i.e. no background specified)
		/// </summary>
		/// <returns>Returns wheter section background can be treated as transparent</returns>
		protected bool IsTransparentItem()
		{
			// The result is cached until _styleChanged is set again. Empty, the literal two-quote
			// string and Color.Transparent's ToString text ("Color [Transparent]") count as
			// transparent, compared case-insensitively.
			if (_styleChanged)
			{
				_styleChanged = false;

				string color = Convert.ToString(Evaluator.Evaluate(StyleDesigner.ComputedStyle.BackgroundColor));
				if (string.IsNullOrEmpty(color) || string.Compare(color, "\"\"", true, CultureInfo.InvariantCulture) == 0 || string.Compare(color, Color.Transparent.ToString(), true, CultureInfo.InvariantCulture) == 0)
				{
					_isTransparent = true;
				}
				else
				{
					_isTransparent = false;
				}
			}
			return _isTransparent;
		}
		#endregion

		#region Size functions

		/// <summary>
		/// double.MaxValue on both axes, so RestrictAtMaxSize in SynchronizeWithDesigner sets no
		/// practical limit.
		/// </summary>
		protected internal override DesignSize MaximalSize
		{
			get
			{
				return new DesignSize(new Length(double.MaxValue, default(Length.Unit)), new Length(double.MaxValue, default(Length.Unit)));
			}
		}

		/// <summary>
		/// n columns plus n-1 gaps; for example, 3 columns of 1440 twips with 360 spacing give 4320
		/// + 720 = 5040 twips, in the column width's unit.
		/// </summary>
		internal static Length CalculateCompleteSectionWidth(Length columnWidth, Length columnSpacing, int columnCount)
		{
			return Length.FromTwips(columnWidth.ToTwips() * columnCount + columnSpacing.ToTwips() * (columnCount - 1), columnWidth.OriginalUnit);
		}

		/// <summary>
		/// The inverse of CalculateCompleteSectionWidth, rounded to display units; for example,
		/// 5040 twips, 360 spacing and 3 columns give (5040 - 720) / 3 = 1440 before rounding.
		/// </summary>
		internal Length CalculateColumnWidth(Length completeWidth, Length columnSpacing, int columnCount)
		{
			return Length.FromTwips(ConversionService.RoundToHorizontalDisplayUnits((completeWidth.ToTwips() - columnSpacing.ToTwips() * (columnCount - 1)) / columnCount), completeWidth.OriginalUnit);
		}
		#endregion

		/// <summary>
		/// False without a component or a primary selection; otherwise nested containers are
		/// searched depth-first for any selected component.
		/// </summary>
		internal bool ContainsSelection()
		{
			if (Component == null) return false;

			if (SelectionService.PrimarySelection == null) return false;

			return Component is IReportComponentContainer icontainer && ContainsSelection(icontainer);
		}

		private bool ContainsSelection(IReportComponentContainer componentContainer)
		{
			foreach (object o in componentContainer.Components)
			{
				if (SelectionService.GetComponentSelected(o))
					return true;

				if (o is IReportComponentContainer reportComponentContainer &&
					ContainsSelection(reportComponentContainer))
				{
					return true;
				}
			}

			return false;
		}
	}
}
