using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Drawing.Design;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Resources.Ddr;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;
using Length = GrapeCity.ActiveReports.PageReportModel.Length;
using ICM = System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	using DesignerActionPropertyItem = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionPropertyItem;
	using DesignerActionHeaderItem = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionHeaderItem;
	using DesignerActionItemCollection = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionItemCollection;
	using DesignerActionItem = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionItem;
	using DesignerActionList = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionList;
	/// <summary>
	/// Base designer for report items.
	/// </summary>
	public abstract class ReportItemDesigner : ReportComponentDesigner
	{
		/// <summary>
		/// Gets whether layout element can be placed inside an element of this type (e.g. to report part).
		/// If not - designer will be disabled inside the buffered layout.
		/// </summary>
		protected internal virtual bool IsAllowedInsideReportPart { get; } = true;

		#region private member variables
		/// <summary>
		/// Cached zero length of the designer culture.
		/// </summary>
		protected static GrapeCity.ActiveReports.PageReportModel.Length _zeroLength;
		private SectionDesigner _bodyDesigner;
		/// <summary>
		/// True if the style of report item has been changed.
		/// </summary>
		protected bool _styleChanged;
		private bool _isTransparent;
		private readonly static TypeConverterAttribute LayerNameTypeConverterAttribute = new TypeConverterAttribute(typeof(LayerNameConverter));

		private IExpressionEvaluatorService _expressionEvaluatorService;
		private bool _locationSyncPending = false;
		private bool _sizeSyncPending = false;
		private StyleDesigner _styleDesigner;

		/// <summary>
		/// When true the resize glyph will not generate actual size property so that we don't
		/// end up with the component being resized when we don't want it to be.
		/// </summary>
		protected bool _suppressOnSizeNotifications = false;

		#endregion

		internal override StyleDesigner StyleDesigner
		{
			get
			{
				return _styleDesigner;
			}
		}

		static ReportItemDesigner()
		{
			DesignerCultureService service = GlobalServices.Instance.GetService(typeof(DesignerCultureService)) as DesignerCultureService;
			// The default size for new items is registered once for the whole type, and only when
			// the culture service is available at type load.
			if (service != null)
				service.AddPreferableComponentSize(typeof(ReportItemDesigner), new DesignSize(service.ReportItemDefaultWidth, service.ReportItemDefaultHeight));
		}

		/// <summary>
		/// Base Initialization
		/// </summary>
		protected ReportItemDesigner()
		{
			// The proxies must exist before the shadow properties are initialized from them.
			AddShadowProxies();
			InitializeShadowProperties();
		}

		/// <summary>
		/// Component Initialization
		/// </summary>
		public override void Initialize(IComponent component)
		{
			base.Initialize(component);
			// Without a site there is no name to copy and no services to use, so the rest of the
			// setup is skipped.
			if (ReportItem.Site == null)
				return;
			// The model name is kept equal to the site name. An empty DataElementName defaults to
			// that name.
			ReportItem.Name = ReportItem.Site.Name;
			if (string.IsNullOrEmpty(ReportItem.DataElementName))
				ReportItem.DataElementName = ReportItem.Name;

			_styleDesigner = new StyleDesigner(ReportItem, StyleProperties ?? new Styles[0], ReportItem is GrapeCity.ActiveReports.PageReportModel.Line);
			this.InitializeStyleDesigner();
			RegisterStyles(ReportItem);
			AttachEvents();

			ActionLists.Add(new ReportItemActionList(this));

			// Starting with the dirty flag set makes the first IsTransparentItem call evaluate the
			// style.
			_styleChanged = true;
		}

		/// <summary>
		/// Geting design size of item if only width or height is defined.
		/// Used for FPL reports.
		/// </summary>
		/// <param name="fixedSize">Fixed size of parent DataRegion/DataRow/DataColumn.</param>
		protected DesignSize RestrictFixedSize(DesignSize fixedSize)
		{
			// Only FPL reports outside a grid parent use a fixed size. Everything else gets
			// DesignSize.Empty, which callers read as no fixed size.
			if (!ReportDesignHelpers.IsFplReport(Component) || IsParentGrid)
				return DesignSize.Empty;

			// During undo the stored values are trusted as they are. Only the minimum is applied,
			// and then the dimensions the component already fills are zeroed.
			if (UndoService.UndoInProgress)
				return UpdateFixedSize(ReportDesignHelpers.RestrictAtMinSize(fixedSize, DesignSize.Empty), ComponentSize);

			var rcd = Parent;
			if (rcd != null && rcd.MaximalSize != DesignSize.Empty)
			{
				var verticalOffset = 0;
				var horizontalOffset = 0;
				// On a fixed page the item's display position includes the page margins, so they
				// are removed before measuring how much room is left up to the maximal size.
				if (rcd.Component is GrapeCity.ActiveReports.PageReportModel.FixedPage && ReportDesigner != null)
				{
					var ps = ReportDesigner.Margins;
					verticalOffset = ConversionService.ToDisplayHeight(ps.Top);
					horizontalOffset = ConversionService.ToDisplayWidth(ps.Left);
				}
				var loc = ConversionService.ToDesignPoint(new Point(Left - horizontalOffset, Top - verticalOffset), DesignerCultureService.DefaultLengthUnit);
				var maxSize = new DesignSize(rcd.MaximalSize.Width - loc.Left, rcd.MaximalSize.Height - loc.Top);
				var res = ReportDesignHelpers.RestrictAtMaxSize(fixedSize, maxSize);
				// Dimensions that come out undefined or close to zero after clamping become Empty,
				// meaning that dimension is not fixed.
				fixedSize = new DesignSize(
					res.Width.IsUndefined || ReportDesignHelpers.ApproxEquals(res.Width, GrapeCity.ActiveReports.PageReportModel.Length.Zero) ? GrapeCity.ActiveReports.PageReportModel.Length.Empty : res.Width,
					res.Height.IsUndefined || ReportDesignHelpers.ApproxEquals(res.Height, GrapeCity.ActiveReports.PageReportModel.Length.Zero) ? GrapeCity.ActiveReports.PageReportModel.Length.Empty : res.Height);
			}
			var realSize = ConversionService.ToDesignSize(Size, DesignerCultureService.DefaultLengthUnit);
			fixedSize = ReportDesignHelpers.RestrictAtMinSize(fixedSize, realSize);
			// A fixed dimension no larger than the real size has no effect, so it is stored as
			// zero. For example, a 2in fixed width on a 2in item becomes 0.
			if (ReportDesignHelpers.ApproxLessOrEquals(fixedSize.Width, realSize.Width))
				fixedSize = new DesignSize(DesignerCultureService.ZeroLength, fixedSize.Height);
			if (ReportDesignHelpers.ApproxLessOrEquals(fixedSize.Height, realSize.Height))
				fixedSize = new DesignSize(fixedSize.Width, DesignerCultureService.ZeroLength);

			return fixedSize;
		}

		/// <summary>
		/// Updating design size of item if only width or height is defined.
		/// Used for FPL reports.
		/// </summary>
		/// <param name="fixedSize">Fixed size of parent DataRegion/DataRow/DataColumn.</param>
		/// <param name="componentSize">Current size of component.</param>
		protected DesignSize UpdateFixedSize(DesignSize fixedSize, DesignSize componentSize)
		{
			if (!ReportDesignHelpers.IsFplReport(Component) || IsParentGrid)
				return DesignSize.Empty;

			// Same rule as in RestrictFixedSize, but compared with the given component size: a
			// dimension the component already covers is zeroed.
			if (ReportDesignHelpers.ApproxGreaterOrEquals(componentSize.Width, fixedSize.Width))
				fixedSize = new DesignSize(DesignerCultureService.ZeroLength, fixedSize.Height);
			if (ReportDesignHelpers.ApproxGreaterOrEquals(componentSize.Height, fixedSize.Height))
				fixedSize = new DesignSize(fixedSize.Width, DesignerCultureService.ZeroLength);

			return fixedSize;
		}

		/// <summary>
		/// Invalidates display area of fixed size.
		/// </summary>
		/// <param name="e">Event arguments.</param>
		/// <param name="component">Component to invalidate area with.</param>
		protected void InvalidateFixedSizeArea(ComponentChangedEventArgs e, IComponent component = null)
		{
			if (e == null || (component != null && e.Component != component))
				return;

			// For a FixedSize change, or a size change in an FPL report, the larger of the old and
			// new fixed size is invalidated. This way the area left by a shrinking frame is
			// repainted too.
			if ((ReportDesignHelpers.GetSynchSize(e.Member) && ReportDesignHelpers.IsFplReport(Component) && e.OldValue is DesignSize) || (e.Member != null && e.Member.Name == "FixedSize"))
			{
				var os = (DesignSize)e.OldValue;
				var ns = (DesignSize)e.NewValue;
				var oldFixedSize = new DesignSize(os.Width < ns.Width ? ns.Width : os.Width, os.Height < ns.Height ? ns.Height : os.Height);
				ReportDesignHelpers.InvalidateOldFixedSizeBounds(Component as GrapeCity.ActiveReports.PageReportModel.DataRegion, oldFixedSize, ControlGlyph, BehaviorService, ConversionService);
				BehaviorService.Invalidate(ControlGlyph.Bounds);
			}
		}

		#region ReportItem API
		/// <summary>
		/// Current position. Used for snapping.
		/// </summary>
		protected internal virtual DesignPoint CurrentLocation
		{
			get
			{
				var boundsOffset = GetBoundsOffset();
				var boundsLocation = Bounds.Location;
				boundsLocation.Offset(-boundsOffset.X, -boundsOffset.Y);
				boundsLocation.X = Math.Max(0, boundsLocation.X);
				boundsLocation.Y = Math.Max(0, boundsLocation.Y);

				var horizontalBehavior = (DesignSurfaceConstraintsService)GetService(typeof(DesignSurfaceConstraintsService));
				// Snap-line moves keep exact conversions. Grid moves use the rounded design
				// length, matching SynchronizeWithDesigner.
				var x = horizontalBehavior.IsSnappingToLine
					? ConversionService.DisplayXToDesignX(boundsLocation.X, ComponentLeft.OriginalUnit)
					: ConversionService.XToRoundedDesignLength(boundsLocation.X, ComponentLeft.OriginalUnit);
				var y = horizontalBehavior.IsSnappingToLine
					? ConversionService.DisplayYToDesignY(boundsLocation.Y, ComponentTop.OriginalUnit)
					: ConversionService.YToRoundedDesignLength(boundsLocation.Y, ComponentTop.OriginalUnit);
				return new DesignPoint(x, y);
			}
		}
		#endregion

		/// <summary>
		/// Called after the designer and its child designers are initialized with the associated Component. 
		/// </summary>
		protected virtual void InitializeStyleDesigner()
		{
		}

		void AttachEvents()
		{
			if (UndoService != null)
				UndoService.Undone += new EventHandler(OnUndone);
		}

		void DetachEvents()
		{
			if (UndoService != null)
				UndoService.Undone -= new EventHandler(OnUndone);
		}

		/// <summary>
		/// Handles and Undone events and synchronizes if need be.
		/// </summary>
		protected virtual void OnUndone(object sender, EventArgs e)
		{
			// Both flags are copied and cleared before the sync runs. A sync started from here
			// therefore starts with clean flags, and a request recorded during it is not lost or
			// replayed twice.
			if (!_locationSyncPending && !_sizeSyncPending)
				return;
			var locationPending = _locationSyncPending;
			var sizePending = _sizeSyncPending;
			_locationSyncPending = false;
			_sizeSyncPending = false;
			SynchronizeWithComponent(locationPending, sizePending);
		}

		/// <summary>
		/// Determines if a property should be shown or not.
		/// </summary>
		protected override bool IsApplicable(string propertyName)
		{
			switch (propertyName)
			{
				case "PageBreakAtStart":
				case "PageBreakAtEnd":
				case "KeepTogether":
					return !ReportDesignHelpers.IsFplReport(ReportItem);
			}
			return base.IsApplicable(propertyName);
		}

		/// <summary>
		/// Determines if the designer has an overlapped sibling
		/// </summary>
		internal override bool IsOverlapped
		{
			get
			{
				return Parent != null && Parent.IsItemOverlapped(ReportItem);
			}
		}

		#region Shadowed properties

		/// <summary>
		/// Gets a reference to the report item.
		/// </summary>
		protected internal virtual GrapeCity.ActiveReports.PageReportModel.ReportItem ReportItem
		{
			get
			{
				return this.Component as GrapeCity.ActiveReports.PageReportModel.ReportItem;
			}
		}

		/// <summary>
		/// Calculates the report item's top.
		/// </summary>
		public override GrapeCity.ActiveReports.PageReportModel.Length ComponentTop { get { return ReportItem.Top; } }

		/// <summary>
		/// Calculates the report item's left.
		/// </summary>
		public override GrapeCity.ActiveReports.PageReportModel.Length ComponentLeft { get { return ReportItem.Left; } }

		/// <summary>
		/// Calculates the report item's width.
		/// </summary>
		public override GrapeCity.ActiveReports.PageReportModel.Length ComponentWidth
		{
			get
			{
				// The computed size is written back only when it is defined and positive.
				// Undefined or zero values are returned to the caller but never stored in the
				// report item.
				Length cWidth = DeterminComponentWidth(ReportItem);
				if (ReportItem.Width != cWidth)
				{
					if (!cWidth.IsUndefined)
					{
						if (cWidth > GrapeCity.ActiveReports.PageReportModel.Length.Zero)
						{
							ReportItem.Width = cWidth;
						}
					}
				}
				return cWidth;
			}
		}

		/// <summary>
		/// Calculates the report item's height.
		/// </summary>
		public override GrapeCity.ActiveReports.PageReportModel.Length ComponentHeight
		{
			get
			{
				Length cHeight = DetermineComponentHeight(ReportItem);
				if (ReportItem.Height != cHeight)
				{
					if (!cHeight.IsUndefined)
					{
						if (cHeight > GrapeCity.ActiveReports.PageReportModel.Length.Zero)
						{
							ReportItem.Height = cHeight;
						}
					}
				}
				return cHeight;
			}
		}

		/// <summary>
		/// Allows us to programmatically access the prefered component size (i.e. default size)
		/// </summary>
		/// <returns>The default size for the control.</returns>
		public DesignSize GetPreferableComponentSize()
		{
			return DesignerCultureService.GetPreferableComponentSize(this.GetType());
		}

		/// <summary>
		/// Allows us to programatically access the prefered component size (i.e. default size)
		/// </summary>
		/// <param name="type"></param>
		/// <returns></returns>
		protected internal DesignSize GetPreferableComponentSize(Type type)
		{
			return DesignerCultureService.GetPreferableComponentSize(type);
		}

		#endregion

		/// <summary>
		/// Initializes the component's default values.
		/// </summary>
		public virtual void InitializeComponentDefaults()
		{
		}

		internal virtual void SynchronizeWithDesigner(bool snapToGridIfNeeded)
		{
			// as of v3.0, the designer's grid does not match with
			// the grid shown by the client (in this case at 0.25" where
			// the designer is at 0.02", so we need to just set the values
			// and then sync back from the client. So one layout cycle will
			// be lost, but that's not a problem. (will be refreshed from client)


			// This function is always called when there's a mouse event
			// that caused a control position/size change.
			// Hence, we can always snap the position to the desiger grid
			// which will make it more readable than displaying the client-side
			// snap position with longer decimal fractions

			// --- Glyphs never trigger mouse events.
			StartTransaction();
			// Validation and OnSizeChanged are suppressed while the shadow properties are written.
			// Otherwise each write would re-enter the layout and resize handling mid-update. The
			// finally block restores both flags even when a setter throws.
			SuppressValidation = true;
			_suppressOnSizeNotifications = true;
			try
			{
				// record the UI changes.

				// location of designer vs. report item
				var providedOffset = GetBoundsOffset();

				// UI layer - provides a size and a location. 
				var loc = Bounds.Location; // we're not in a tentative location, so use the bounds
				loc.Offset(-providedOffset.X, -providedOffset.Y);	// get rid of the bounds offset						

				// validate the glyph's location (keep it within limits)
				loc.X = Math.Max(0, loc.X);
				loc.Y = Math.Max(0, loc.Y);

				var oldTop = ComponentTop;
				var oldLeft = ComponentLeft;

				var newLeft = ComponentLeft;
				var behaviorService = ReportDesignHelpers.GetService<DesignSurfaceConstraintsService>(Component.Site, "error");
				if (loc.X != ConversionService.ToDisplayWidth(ComponentLeft))
				{
					if (!snapToGridIfNeeded)
					{
						if (behaviorService.MoveResult.HorizontalSnapPoint != null
							&& (behaviorService.MoveResult.HorizontalSnapPoint.SnapLineType == GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.SnapLines.SnapLineType.BoundLeft
							|| behaviorService.MoveResult.HorizontalSnapPoint.SnapLineType == GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.SnapLines.SnapLineType.BoundRight)
							)
						{
							// A bound snap line gives an offset relative to the current left, so
							// it is added to the stored value and not converted from display
							// pixels. This avoids rounding drift from the pixel round trip.
							newLeft = behaviorService.MoveResult.HorizontalSnapPoint.OffsetLeft + newLeft;
						}
						else
						{
							newLeft = ConversionService.DisplayXToDesignX(loc.X, ComponentLeft.OriginalUnit);
							newLeft = ConversionService.AdjustToSnapToGridLength(newLeft);
						}
					}
					else
					{
						newLeft = ConversionService.XToRoundedDesignLength(loc.X, ComponentLeft.OriginalUnit);
						newLeft = ConversionService.AdjustToSnapToGridLength(newLeft);
					}
				}
				var deltaLeft = oldLeft - newLeft;

				var newTop = ComponentTop;
				if (loc.Y != ConversionService.ToDisplayHeight(ComponentTop))
				{
					if (!snapToGridIfNeeded)
					{
						if (behaviorService.MoveResult.VerticalSnapPoint != null
							&& (behaviorService.MoveResult.VerticalSnapPoint.SnapLineType == GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.SnapLines.SnapLineType.BoundTop
							|| behaviorService.MoveResult.VerticalSnapPoint.SnapLineType == GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.SnapLines.SnapLineType.BoundBottom)
							)
						{
							newTop = behaviorService.MoveResult.VerticalSnapPoint.OffsetTop + newTop;
						}
						else
						{
							newTop = ConversionService.DisplayYToDesignY(loc.Y, ComponentLeft.OriginalUnit);
							newTop = ConversionService.AdjustToSnapToGridLength(newTop);
						}
					}
					else
					{
						newTop = ConversionService.YToRoundedDesignLength(loc.Y, ComponentTop.OriginalUnit);
						newTop = ConversionService.AdjustToSnapToGridLength(newTop);
					}
				}
				var deltaTop = oldTop - newTop;

				// cumulate the size
				var newWidth = ComponentWidth;
				var newHeight = ComponentHeight;
				if (Bounds.Width != ConversionService.ToDisplayWidth(ComponentWidth) && !IsParentGrid)
				{
					// resize right
					if (!ReportDesignHelpers.ApproxEquals(deltaLeft, Length.Zero))
						newWidth = ComponentWidth + deltaLeft;
					else
					{
						// pure move
						if (!snapToGridIfNeeded)
						{
							if (behaviorService.MoveResult.HorizontalSnapPoint != null && !behaviorService.MoveResult.HorizontalSnapPoint.IsEmpty)
							{
								// When an edge snapped, the width is taken from the snap point's
								// own left and right. This keeps the snapped width exact and
								// avoids rebuilding it from rounded display coordinates.
								newWidth = behaviorService.MoveResult.HorizontalSnapPoint.ComponentRight - behaviorService.MoveResult.HorizontalSnapPoint.ComponentLeft;
							}
							else
							{
								newWidth = UpdateWidthFromDesigner(providedOffset);
							}
						}
						else
						{
							newWidth = UpdateWidthFromDesigner(providedOffset);
						}
					}
				}

				if (Bounds.Height != ConversionService.ToDisplayHeight(ComponentHeight) && !IsParentGrid)
				{
					// resize down
					if (!ReportDesignHelpers.ApproxEquals(deltaTop, Length.Zero))
						newHeight = ComponentHeight + deltaTop;
					else
					{
						// pure move
						if (!snapToGridIfNeeded)
						{
							if (behaviorService.MoveResult.VerticalSnapPoint != null && !behaviorService.MoveResult.VerticalSnapPoint.IsEmpty)
							{
								newHeight = behaviorService.MoveResult.VerticalSnapPoint.ComponentBottom - behaviorService.MoveResult.VerticalSnapPoint.ComponentTop;
							}
							else
							{
								newHeight = UpdateHeightFromDesigner(providedOffset);
							}
						}
						else
						{
							newHeight = UpdateHeightFromDesigner(providedOffset);
						}
					}
				}

				// check that there are changes (otherwise we get faulty events generated successively)
				bool locationHasChanged = newLeft != oldLeft || newTop != oldTop || newLeft == _zeroLength || newTop == _zeroLength;
				bool sizeHasChanged = newWidth != ComponentWidth || newHeight != ComponentHeight;

				// have one event track both resizing (if mouse pointer pos > (0,0))
				// and moving. Otherwise events are sent separately (will use up two event
				// cycles)
				if (ReportDesignHelpers.GreaterThenZero(deltaTop) || ReportDesignHelpers.GreaterThenZero(deltaLeft))
				{
					if (locationHasChanged)
						SetShadowProperty("ComponentLocation", new DesignPoint(newLeft, newTop));
					if (sizeHasChanged)
						SetShadowProperty("ComponentSize", ReportDesignHelpers.EnsureSize(new DesignSize(newWidth, newHeight)));
				}
				else
				{
					if (sizeHasChanged)
						SetShadowProperty("ComponentSize", ReportDesignHelpers.EnsureSize(new DesignSize(newWidth, newHeight)));
					if (locationHasChanged)
						SetShadowProperty("ComponentLocation", new DesignPoint(newLeft, newTop));
				}
			}
			finally
			{
				_suppressOnSizeNotifications = false;
				SuppressValidation = false;
				// EndTransaction runs last, after the flags are cleared, so the whole move and
				// resize forms one undo unit.
				EndTransaction();
			}
		}

		/// <summary>
		/// Sycnhronize the designer with the underlying report item, but keeps snapping/clipping 
		/// to the grid - use for undo/redo so that the report item remains in grid coords 
		/// (that the user already saw once).
		/// </summary>
		/// <param name="snapToGridIfNeeded"></param>
		protected void SynchronizeGridUIWithDesigner(bool snapToGridIfNeeded)
		{
			// as of v3.0, the designer's grid does not match with
			// the grid shown by the client (in this case at 0.25" where
			// the designer is at 0.02", so we need to just set the values
			// and then sync back from the client. So one layout cycle will
			// be lost, but that's not a problem. (will be refreshed from client)


			// This function is always called when there's a mouse event
			// that caused a control position/size change.
			// Hence, we can always snap the position to the desiger grid
			// which will make it more readable than displaying the client-side
			// snap position with longer decimal fractions

			// --- Glyphs never trigger mouse events.
			StartTransaction();
			SuppressValidation = true;
			_suppressOnSizeNotifications = true;
			try
			{
				// record the UI changes.

				// location of designer vs. report item
				var providedOffset = GetBoundsOffset();

				// UI layer - provides a size and a location. 
				var loc = Bounds.Location; // we're not in a tentative location, so use the bounds
				loc.Offset(-providedOffset.X, -providedOffset.Y);	// get rid of the bounds offset						

				// validate the glyph's location (keep it within limits)
				loc.X = Math.Max(0, loc.X);
				loc.Y = Math.Max(0, loc.Y);

				var oldTop = ComponentTop;
				var oldLeft = ComponentLeft;

				var newLeft = ComponentLeft;
				if (loc.X != ConversionService.ToDisplayWidth(ComponentLeft))
				{
					if (!snapToGridIfNeeded)
						newLeft = ConversionService.DisplayXToDesignX(loc.X, ComponentLeft.OriginalUnit);
					else
						newLeft = ConversionService.XToRoundedDesignLength(loc.X, ComponentLeft.OriginalUnit);
				}
				var deltaLeft = oldLeft - newLeft;

				var newTop = ComponentTop;
				if (loc.Y != ConversionService.ToDisplayHeight(ComponentTop))
				{
					if (!snapToGridIfNeeded)
						newTop = ConversionService.DisplayYToDesignY(loc.Y, ComponentLeft.OriginalUnit);
					else
						newTop = ConversionService.YToRoundedDesignLength(loc.Y, ComponentTop.OriginalUnit);
				}
				var deltaTop = oldTop - newTop;

				// cumulate the size
				var newWidth = ComponentWidth;
				var newHeight = ComponentHeight;
				if (Bounds.Width != ConversionService.ToDisplayWidth(ComponentWidth) && !IsParentGrid)
				{
					// resize right
					if (!ReportDesignHelpers.ApproxEquals(deltaLeft, Length.Zero))
						newWidth = ComponentWidth + deltaLeft;
					else
					{
						// pure move
						if (!snapToGridIfNeeded)
							newWidth = ConversionService.DisplayXToDesignX(Bounds.Width + Bounds.Left - providedOffset.X, ComponentWidth.OriginalUnit) - ComponentLeft;
						else
							newWidth = ConversionService.XToRoundedDesignLength(Bounds.Width + Bounds.Left - providedOffset.X, ComponentWidth.OriginalUnit) - ComponentLeft;
					}
				}

				if (Bounds.Height != ConversionService.ToDisplayHeight(ComponentHeight) && !IsParentGrid)
				{
					// resize down
					if (!ReportDesignHelpers.ApproxEquals(deltaTop, Length.Zero))
						newHeight = ComponentHeight + deltaTop;
					else
					{
						// pure move
						if (!snapToGridIfNeeded)
							newHeight = ConversionService.DisplayYToDesignY(Bounds.Height + Bounds.Top - providedOffset.Y, ComponentHeight.OriginalUnit) - ComponentTop;
						else
							newHeight = ConversionService.YToRoundedDesignLength(Bounds.Height + Bounds.Top - providedOffset.Y, ComponentHeight.OriginalUnit) - ComponentTop;
					}
				}

				// check that there are changes (otherwise we get faulty events generated successively)
				bool locationHasChanged = newLeft != oldLeft || newTop != oldTop || newLeft == _zeroLength || newTop == _zeroLength;
				bool sizeHasChanged = newWidth != ComponentWidth || newHeight != ComponentHeight;

				// have one event track both resizing (if mouse pointer pos > (0,0))
				// and moving. Otherwise events are sent separately (will use up two event
				// cycles)
				if (ReportDesignHelpers.GreaterThenZero(deltaTop) || ReportDesignHelpers.GreaterThenZero(deltaLeft))
				{
					if (locationHasChanged)
						SetShadowProperty("ComponentLocation", new DesignPoint(newLeft, newTop));
					if (sizeHasChanged)
						SetShadowProperty("ComponentSize", ReportDesignHelpers.EnsureSize(new DesignSize(newWidth, newHeight)));
				}
				else
				{
					if (sizeHasChanged)
						SetShadowProperty("ComponentSize", ReportDesignHelpers.EnsureSize(new DesignSize(newWidth, newHeight)));
					if (locationHasChanged)
						SetShadowProperty("ComponentLocation", new DesignPoint(newLeft, newTop));
				}
			}
			finally
			{
				_suppressOnSizeNotifications = false;
				SuppressValidation = false;
				EndTransaction();
			}
		}

		/// <summary>
		/// Updates the shadow properties with the values from the referenced component.
		/// </summary>
		public override void SynchronizeWithDesigner()
		{
			SynchronizeWithDesigner(true);
		}

		internal Point GetBoundsOffset()
		{
			var parent = Parent as IReportItemCompositeDesigner;
			// the designer is not yet sited, so GetDesignerPosition will fail, store intermediate results.
			var providedOffset = Point.Empty;
			if (parent != null)
				parent.GetDesignerPosition(ReportItem, out providedOffset);

			// Each edge that already maps exactly onto the model value is re-based onto the
			// control's own edges. This stops a pixel-rounded offset from turning into a spurious
			// model change. The parent offset is returned so that callers can subtract it.
			var exactDesignLeft = (Left - providedOffset.X) == ConversionService.ToDisplayWidth(ComponentLeft);
			var exactDesignRight = (Right - providedOffset.X) == ConversionService.ToDisplayWidth(ComponentLeft + ComponentWidth);
			var exactDesignTop = (Top - providedOffset.Y) == ConversionService.ToDisplayHeight(ComponentTop);
			var exactDesignBottom = (Bottom - providedOffset.Y) == ConversionService.ToDisplayHeight(ComponentTop + ComponentHeight);

			// adjust the bounds wrt correspondig equals between designer and report items
			var b = this.Bounds;
			if (exactDesignLeft)
			{
				b.Width = b.Right - this.Left;
				b.X = this.Left;
			}
			if (exactDesignRight)
				b.Width = (this.Right - b.Left);
			if (exactDesignTop)
			{
				b.Height = b.Bottom - this.Top;
				b.Y = this.Top;
			}
			if (exactDesignBottom)
				b.Height = this.Bottom - b.Top;
			this.Bounds = b;
			return providedOffset;
		}

		private Length UpdateWidthFromDesigner(Point providedOffset)
		{
			var newWidth = ConversionService.XToRoundedDesignLength(Bounds.Width + Bounds.Left - providedOffset.X, ComponentWidth.OriginalUnit) - ComponentLeft;
			newWidth = ConversionService.AdjustToSnapToGridLength(newWidth);
			return newWidth;
		}

		private Length UpdateHeightFromDesigner(Point providedOffset)
		{
			var newHeight = ConversionService.YToRoundedDesignLength(Bounds.Height + Bounds.Top - providedOffset.Y, ComponentHeight.OriginalUnit) - ComponentTop;
			newHeight = ConversionService.AdjustToSnapToGridLength(newHeight);
			return newHeight;
		}

		internal void DoAlignToGrid()
		{
			SuppressValidation = true;
			_suppressOnSizeNotifications = true;
			try
			{
				// Only the location is aligned. The size stays as it is, and this path does not
				// open a transaction.
				SetShadowProperty("ComponentLocation", ConversionService.AlignToGrid(ComponentLocation));
			}
			finally
			{
				_suppressOnSizeNotifications = false;
				SuppressValidation = false;
			}
		}

		internal void DoSizeToGrid()
		{
			var location = ComponentLocation;
			var size = ComponentSize;

			var topLeft = ConversionService.AlignToGrid(location);
			// Both corners are aligned and the size is taken from their difference, so both edges
			// land on the grid. Location and size are written together in one call.
			var bottomRight = ConversionService.AlignToGrid(new DesignPoint(location.Left + size.Width, location.Top + size.Height));

			var newSize = ConversionService.ResizeToGrid(new DesignSize(bottomRight.Left - topLeft.Left, bottomRight.Top - topLeft.Top));
			SuppressValidation = true;
			_suppressOnSizeNotifications = true;
			try
			{
				SetShadowProperties(new Dictionary<String, object>
				{
					{"ComponentLocation", topLeft},
					{"ComponentSize", newSize},
				});

			}
			finally
			{
				_suppressOnSizeNotifications = false;
				SuppressValidation = false;
			}
		}

		/// <summary>
		/// Updates the referenced component with the values from the shadow properties.
		/// </summary>
		public override void SynchronizeWithComponent()
		{
			SynchronizeWithComponent(true, true);
		}

		/// <summary>
		/// Updates the referenced component with the values from the size and/or location shadow property.
		/// </summary>
		private void SynchronizeWithComponent(bool synchLocation, bool synchSize)
		{
			// During undo the component values are still being restored one by one, so syncing now
			// would move the glyph to half-restored bounds. The request is only recorded in the
			// pending flags, and OnUndone replays it once the whole undo has finished.
			if (UndoService != null && UndoService.UndoInProgress)
			{
				if (synchLocation)
				{
					_locationSyncPending = true;
				}
				if (synchSize)
				{
					_sizeSyncPending = true;
				}
				return;
			}

			// hold onto the rect so we can invalidate it
			var original = ReportDesignHelpers.GetOuterClientRectangle(ControlGlyph.ComponentDesigner as ReportComponentDesigner);
			var old = ControlGlyph.Bounds;
			original = Rectangle.Union(original, old);

			var b = Bounds;
			var parent = Parent as IReportItemCompositeDesigner;
			if (parent != null)
			{
				// have the parent do the moving for us since
				// the bounds are relative to the parent container, so we need
				// to adjust for the translation.
				parent.RePositionInContainer(ReportItem, synchLocation, synchSize);
			}
			else
			{
				// in this case it is quick and easy to move this component
				if (synchLocation)
				{
					b.Location = ConversionService.ToDisplayPoint(ComponentLeft, ComponentTop);
				}
				if (synchSize)
				{
					b.Size = ConversionService.ToDisplaySize(ComponentWidth, ComponentHeight);
				}
				Bounds = b;
			}
			original = Rectangle.Union(original, ControlGlyph.Bounds);
			// The invalidated area covers the old and new bounds plus the selection frame on each
			// side and the fixed size frame, so no leftover adorners are drawn.
			original.Inflate(ControlBodyGlyph.SelectionFrameSize.Width * 2, ControlBodyGlyph.SelectionFrameSize.Height * 2);
			original.Size += FixedSizeGlyph.FixedSizeFrameSize;

			// invalidate the rectangle occupied by the control
			BehaviorService.Invalidate(original);

		}

		/// <summary>
		/// restricts the provided location to be extending no more than the previously set maximal
		/// location, i.e. left+width > maxLeft or top+height > maxTop 
		/// Also restricts the location to be not negative.
		/// </summary>
		/// <param name="componentLocation"></param>
		/// <returns></returns>
		internal virtual DesignPoint ValidateComponentLocation(DesignPoint componentLocation)
		{
			componentLocation = ReportDesignHelpers.RestrictAtMaxLocation(componentLocation, MaximalLocation);
			componentLocation = ReportDesignHelpers.RestrictAtMinLocation(componentLocation);
			return componentLocation;
		}

		// test-specific methods
		internal void OnComponentChanged_TESTONLY(object sender, ComponentChangedEventArgs e)
		{
			this.OnComponentChanged(sender, e);
		}

		/// <summary>
		/// Handles changes of the item's layout, z-order and referenced data sets.
		/// </summary>
		protected override void OnComponentChanged(object sender, ComponentChangedEventArgs e)
		{
			if (e != null && e.Component == this.Component && e.Member != null)
			{
				// determine if the changed value was due to 
				// a location change or a resizing operation

				// changes due to resize yield size being adapted
				// to accommodate children (after this step, synchronisation
				// with the UI layer has to take place for size, not also for location)
				bool synchSize = ReportDesignHelpers.GetSynchSize(e.Member);
				bool synchLocation = ReportDesignHelpers.GetSynchLocation(e.Member);

				if (synchSize || synchLocation)
				{
					var eventType = (synchSize ? LayoutChangeType.ControlSize : LayoutChangeType.ControlMove); // these two are actually not meaningfully decomposed by VSL
					// abort if (nothing changed or the stopper property gives "no")
					if (!this.RaiseLayoutChanging(eventType,
												  this.ComponentName,
												  e.NewValue,
												  e.OldValue))
					{
						// reset the values to the original
						PropertyDescriptor p = e.Member as PropertyDescriptor;
						if (p != null)
						{
							p.SetValue(this.Component, e.OldValue);
							// sync back the UI. (still show the changes)
							SynchronizeWithComponent(synchLocation, synchSize);
						}

						// exit !
						return;
					}

					var cpd = Parent as IReportItemCompositeDesigner;
					// When validation is suppressed, an internal sync is running and the parent
					// must not resize to fit children again. That would fight the values just
					// written.
					if (cpd != null && !SuppressValidation && ReportDesignHelpers.ShouldAccommodateChildren(Parent))
						cpd.SetBounds(new DesignPoint(ComponentLeft, ComponentTop), new DesignSize(ComponentWidth, ComponentHeight));
					SynchronizeWithComponent(synchLocation, synchSize);

					// Move only for the main report when ContentPlaceHolder present in report
					var report = ReportDesignHelpers.GetReportDefinition(Component);
					// An item whose report has a master report is a content report, and the peers
					// around its content placeholder must not be shifted.
					var isReportPart = report != null && report.Report != null && !string.IsNullOrEmpty(report.Report.MasterReport);

					// Peers are moved only for the three size members, each building old and new
					// full sizes from the part that changed.
					if (cpd != null && synchSize && ReportDesignHelpers.ContainsChildContentPlaceHolder(this) && !isReportPart)
					{	
						if(e.Member.Name == "ComponentSize")
							BehaviorService.MovePeers(this, (DesignSize)e.OldValue, (DesignSize)e.NewValue);
						else if(e.Member.Name == "Width")
							BehaviorService.MovePeers(this, new DesignSize((Length)e.OldValue, ComponentHeight), new DesignSize((Length)e.NewValue, ComponentHeight));
						else if(e.Member.Name == "Height")
							BehaviorService.MovePeers(this, new DesignSize(ComponentWidth, (Length)e.OldValue), new DesignSize(ComponentWidth, (Length)e.NewValue));
					}

					RaiseLayoutChanged(eventType);
				}
				else if (e != null && e.Member.Name == "ZIndex")
				{
					if (!this.RaiseLayoutChanging(LayoutChangeType.ControlZOrder,
									  this.ComponentName,
									  e.NewValue,
									  e.OldValue))
					{
						// reset the values to the original
						PropertyDescriptor p = e.Member as PropertyDescriptor;
						if (p != null)
						{
							p.SetValue(this.Component, e.OldValue);
							// sync back the UI. (show they are reverted)
							SynchronizeWithComponent(false, false);
						}
						return;
					}

					// ZIndex has changed
					// we need to reorder the RCDs in the parent RCD, since
					// controls have no ZIndex (nevermind the order of the components enum)
					var parentRID = Parent as IReportItemContainerDesigner;
					var rid = Parent as ReportComponentDesigner;
					// need to reorder
					if (rid != null)
					{
						if (parentRID != null && parentRID.Designers != null)
						{
							// A container keeps its own Z order. Removing the designer and adding
							// it again lets AddToLayoutContainer place it by ZIndex, and the
							// default adorner keeps it visible in between.
							parentRID.Designers.Remove(this);
							// remove from z order, to make Parent NOT care about it.
							BehaviorService.AddToDefaultAdorner(this);
							// add to collection in the orderly fashion dictated by the Z-Index
							parentRID.Designers.AddToLayoutContainer(this);
						}
						else
						{
							// this one doesn't keep track of ZOrder, so do it ourselves
							rid.Controls.Remove(this);
							// remove from z order, to make Parent NOT care about it.
							BehaviorService.AddToDefaultAdorner(this);
							// we have to place it according to the set ZIndex.
							rid.Controls.Add(this);

							bool allReadyPlaced = false;
							// The list is searched from the end for the first sibling whose ZIndex
							// is greater than or equal to this one, and the designer is placed
							// right after it. If there is no such sibling and the ZIndex is not
							// zero, it goes to index 0.
							for (int i = rid.Controls.Count - 1; i >= 0; i--)
							{
								var other = rid.Controls[i] as ReportItemDesigner;
								if (other != null && other.ReportItem != null)
								{
									// bigger number in the Z index means less to the front
									// (e.g. no small control covering a bigger control with z=2;z=1;...)
									// therefore set in front of designers with lower or equal Z-Index
									if (other != this
										&& other.ReportItem.ZIndex >= this.ReportItem.ZIndex)
									{
										if (i < rid.Controls.Count - 1)
											rid.Controls.SetChildIndex(this, i + 1);
										allReadyPlaced = true;
										break;
									}
								}
							}
							// With a ZIndex of zero and no sibling matched, the item stays last,
							// as it was added.
							if (allReadyPlaced == false && this.ReportItem.ZIndex != 0)
								rid.Controls.SetChildIndex(this, 0);
						}

					// default adorner has changed, so invalidate
					BehaviorService.Invalidate(rid.ControlGlyph.Bounds);
					}

					RaiseLayoutChanged(LayoutChangeType.ControlZOrder);
				}
			}
			#region dataset deletion stuff
			// if the component deleted regards a datasets, we need to check for data regions that refer to the dataset
			// by name, and clear if that's the case.
			else if (this.Component is GrapeCity.ActiveReports.PageReportModel.DataRegion && e != null 
				&& e.Component is GrapeCity.ActiveReports.PageReportModel.IDataSet
				&& e.Member != null && e.Member.Name == "ComponentName")
			{
				// Data regions follow a data set rename by comparing with the old name. A region
				// bound to a different set is not touched.
				if(((GrapeCity.ActiveReports.PageReportModel.DataRegion)this.Component).DataSetName == e.OldValue.ToString())
					((GrapeCity.ActiveReports.PageReportModel.DataRegion)this.Component).DataSetName = e.NewValue.ToString();
			}
				// handle dataset deletion - then we're deleting a dataset, not changing properties
				// on the dataset
			else if (this.Component is GrapeCity.ActiveReports.PageReportModel.DataRegion && e != null
				&& e.OldValue is GrapeCity.ActiveReports.PageReportModel.DataSetCollection && e.NewValue is GrapeCity.ActiveReports.PageReportModel.DataSetCollection)
			{
				GrapeCity.ActiveReports.PageReportModel.DataSetCollection oldCollection = e.OldValue as GrapeCity.ActiveReports.PageReportModel.DataSetCollection;
				GrapeCity.ActiveReports.PageReportModel.DataSetCollection newCollection = e.NewValue as GrapeCity.ActiveReports.PageReportModel.DataSetCollection;

				GrapeCity.ActiveReports.PageReportModel.IDataSet oldSet = oldCollection.Cast<GrapeCity.ActiveReports.PageReportModel.IDataSet>().FirstOrDefault(a => a.Name == ((GrapeCity.ActiveReports.PageReportModel.DataRegion)this.Component).DataSetName);
				GrapeCity.ActiveReports.PageReportModel.IDataSet newSet = newCollection.Cast<GrapeCity.ActiveReports.PageReportModel.IDataSet>().FirstOrDefault(a => a.Name == ((GrapeCity.ActiveReports.PageReportModel.DataRegion)this.Component).DataSetName);
				// The name is cleared only when the data set existed before the collection change
				// and is gone after it. A data set that is added or kept leaves the name alone.
				if (oldSet != null && newSet == null)
					((GrapeCity.ActiveReports.PageReportModel.DataRegion)this.Component).DataSetName = string.Empty;
			}
			#endregion

			base.OnComponentChanged(sender, e);
		}

		/// <summary>
		/// Determines the height of the item if it is not specified in the report definition.
		/// </summary>
		/// <param name="reportItem">The report item.</param>
		/// <returns></returns>
		private static Length DetermineComponentHeight(GrapeCity.ActiveReports.PageReportModel.ReportItem reportItem)
		{
			// The zero length depends on the designer culture and is resolved lazily, only once
			// the culture service is available. Until then it stays undefined and is returned as
			// such.
			if (_zeroLength.IsUndefined)
			{
				var cltService = GlobalServices.Instance.GetService(typeof(DesignerCultureService)) as DesignerCultureService;
				if (cltService != null)
					_zeroLength = cltService.ZeroLength;
			}

			if (reportItem == null)
				return _zeroLength;

			if (reportItem.Height.IsUndefined)
			{
				// A line has no box of its own, so an undefined height counts as zero.
				if (reportItem is GrapeCity.ActiveReports.PageReportModel.Line)
					return _zeroLength;

				// An undefined height fills the rest of the section, measured down from the item's
				// top. For example, a 3in body and a 1in top give 2in.
				if (reportItem.Parent is GrapeCity.ActiveReports.PageReportModel.Body)
					return ((reportItem.Parent as GrapeCity.ActiveReports.PageReportModel.Body).Height - reportItem.Top);

				if (reportItem.Parent is GrapeCity.ActiveReports.PageReportModel.PageHeaderFooter)
					return ((reportItem.Parent as GrapeCity.ActiveReports.PageReportModel.PageHeaderFooter).Height - reportItem.Top);
				
				// Cells and grid-like parents set the size themselves, so zero is returned instead
				// of filling the parent.
				if (reportItem.Parent is GrapeCity.ActiveReports.PageReportModel.TableCell 
					|| reportItem.Parent is GrapeCity.ActiveReports.PageReportModel.Matrix
					|| reportItem.Parent is GrapeCity.ActiveReports.PageReportModel.Tablix)
				{	
					return _zeroLength;
				}

				// For nested items the parent's own size may be undefined too, so it is resolved
				// recursively and then reduced by this item's offset.
				if (reportItem.Parent is GrapeCity.ActiveReports.PageReportModel.ReportItem)
				{
					var h = DetermineComponentHeight(reportItem.Parent as GrapeCity.ActiveReports.PageReportModel.ReportItem) - reportItem.Top;
					return h;
				}
			}
			return reportItem.Height;
		}

		/// <summary>
		/// Determines the width of the item if it is not specified in the report definition.
		/// </summary>
		/// <param name="reportItem">The report item.</param>
		/// <returns></returns>
		private static Length DeterminComponentWidth(GrapeCity.ActiveReports.PageReportModel.ReportItem reportItem)
		{

			if (_zeroLength.IsUndefined)
			{
				var cltService = GlobalServices.Instance.GetService(typeof(DesignerCultureService)) as DesignerCultureService;
				if (cltService != null)
					_zeroLength = cltService.ZeroLength;
			}
			if (reportItem == null)
				return _zeroLength;

			if (reportItem.Width.IsUndefined)
			{
				if (reportItem is GrapeCity.ActiveReports.PageReportModel.Line)
					return _zeroLength;

				if (reportItem.Parent is GrapeCity.ActiveReports.PageReportModel.Body
					|| reportItem.Parent is GrapeCity.ActiveReports.PageReportModel.PageHeaderFooter)
				{
					// Width is taken from the report section and not from the container, because
					// Body and page headers do not hold their own width here.
					var reportSection = ReportDesignHelpers.GetReportSection(reportItem);
					if (reportSection == null)
						return _zeroLength;
					return (reportSection.Width - reportItem.Left);
				}

				if (reportItem.Parent is GrapeCity.ActiveReports.PageReportModel.TableCell 
					|| reportItem.Parent is GrapeCity.ActiveReports.PageReportModel.Matrix
					|| reportItem.Parent is GrapeCity.ActiveReports.PageReportModel.Tablix)
				{
					return _zeroLength;
				}

				if (reportItem.Parent is GrapeCity.ActiveReports.PageReportModel.ReportItem)
				{
					var w = (DeterminComponentWidth(reportItem.Parent as GrapeCity.ActiveReports.PageReportModel.ReportItem) - reportItem.Left);
					return w;
				}
			}
			return reportItem.Width;
		}

		/// <summary>
		/// Get fixed size of component.
		/// Used for FPL reports.
		/// </summary>
		/// <param name="fixedWidth">Width of fixed layout.</param>
		/// <param name="fixedHeight">Height of fixed layout.</param>
		protected DesignSize GetComponentFixedSize(Length fixedWidth, Length fixedHeight)
		{
			if (fixedWidth.IsUndefined)
				fixedWidth = ReportItem.Width;
			if (fixedHeight.IsUndefined)
				fixedHeight = ReportItem.Height;
			var fixedSize = new DesignSize(fixedWidth, fixedHeight);
			fixedSize = ReportDesignHelpers.RestrictAtMinSize(fixedSize, ComponentSize);
			// A zero input dimension means it is not fixed. In that case the value raised to at
			// least the component size is used, and a non-zero input is kept as given.
			return new DesignSize(
				fixedWidth != GrapeCity.ActiveReports.PageReportModel.Length.Zero ? fixedWidth : fixedSize.Width,
				fixedHeight != GrapeCity.ActiveReports.PageReportModel.Length.Zero ? fixedHeight : fixedSize.Height);
		}

		/// <summary>
		/// Copy specified properties from report item in specified component
		/// </summary>
		/// <param name="fromItem">Report item from which properties will be copied</param>
		public virtual void CopyReportItemProperties(GrapeCity.ActiveReports.PageReportModel.ReportItem fromItem)
		{
		}

		/// <summary>
		/// Component changed due to sizing/resizing of glyph.
		/// </summary>
		protected override void OnSizeChanged(EventArgs e)
		{
			// Size changes made during an internal sync must not be handled as user resizes.
			if (_suppressOnSizeNotifications)
				return;
			base.OnSizeChanged(e);
		}

		/// <summary>
		/// Invalidates the control area for the OuterClientRectangle. Is used when the controls bounds are 
		/// changed without the use of the resizing or moving glyphs. 
		/// </summary>
		protected virtual void UpdateControlGlyph()
		{
			if (ReportItem == null || ControlGlyph == null)
				return;
			var original = ControlGlyph.Bounds;
			original.Inflate(ControlBodyGlyph.SelectionFrameSize.Width * 2, ControlBodyGlyph.SelectionFrameSize.Height * 2);
			original.Size += FixedSizeGlyph.FixedSizeFrameSize;

			// invalidate the rectangle occupied by the control
			BehaviorService.Invalidate(original);
		}

		#region Private Implementation

		internal SectionDesigner BodyDesigner
		{
			get
			{
				if (this._bodyDesigner == null)
				{
					if (this.Component != null)
					{
						if (this.Component.Site != null)
						{
							var mRIDesignerHost = this.Component.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
							if (mRIDesignerHost != null)
							{
								GrapeCity.ActiveReports.PageReportModel.Body body = null;
								foreach (var comp in mRIDesignerHost.Container.Components)
								{
									body = comp as GrapeCity.ActiveReports.PageReportModel.Body;
									if (body != null)
									{
										break;
									}
								}
								this._bodyDesigner = mRIDesignerHost.GetDesigner(body) as SectionDesigner;
							}
						}
					}
				}
				// The designer is looked up only once, on the first call that finds a site and a
				// designer host, and is then cached. If no Body component exists, the host is
				// asked for the designer of null and the result is cached only when it is not
				// null, so later calls try again.
				return this._bodyDesigner;
			}
		}

		internal bool ParentSectionIsBody
		{
			get
			{
				var pRI = this.Parent;
				// The loop walks up to the nearest section, or to the top-most parent, and tests
				// whether it is the body. It assumes that Parent is set.
				while (pRI.Parent != null && !(pRI is SectionDesigner))
					pRI = pRI.Parent;
				return pRI is BodyDesigner;
			}
		}

		/// <summary>
		///  Report has Dataset and DataSource.
		/// </summary>
		protected internal bool HasReportData
		{
			get
			{
				var report = GetReportDefinition().Report;
				// Data counts as present when at least one data set exists, together with a data
				// source or a shared data set on the first data set.
				return report.DataSets.Count > 0 && (report.DataSources.Count > 0 || report.DataSets[0].SharedDataSet != null);
			}
		}

		/// <summary>
		/// Suppresses Location validation.
		/// </summary>
		internal bool SuppressComponentLocationValidation { get; set; }

		/// <summary>
		/// Gets the BackgroundImage object.
		/// </summary>
		protected override GrapeCity.ActiveReports.PageReportModel.BackgroundImage BackgroundImage
		{
			get
			{
				if (this.ReportItem == null)
					return null;
				
				var expBGImg = this.ReportItem.Style.BackgroundImage;
				// The item's own image is used only when it is not inherited and all of its parts
				// are set. Otherwise a copy of the computed style image is returned.
				if (expBGImg.Source != ImageSource.Inherited)
				{
					if (!expBGImg.Value.IsInheritedValue() && !expBGImg.MIMEType.IsInheritedValue() && !expBGImg.BackgroundRepeat.IsInheritedValue())
						return expBGImg;
				}

				// if none, get it from the designer, whosever it is
				if (this.StyleDesigner != null)
				{
					IBackgroundImage backgroundImage = this.StyleDesigner.ComputedStyle.BackgroundImage;
					return new GrapeCity.ActiveReports.PageReportModel.BackgroundImage
					{
						Source = backgroundImage.Source,
						Value = backgroundImage.Value,
						MIMEType = backgroundImage.MIMEType,
						BackgroundRepeat = backgroundImage.BackgroundRepeat
					};
				}
				return null;
			}
		}

		#region Shadowed properties

		/// <summary>
		/// Gets the location of the report item
		/// </summary>
		[ShadowProperty("PropertyLocation", "PropertyLocationDescription")]
		[ICM.Category("Layout")]
		[ICM.DisplayName("Location")]
		protected virtual DesignPoint ComponentLocation
		{
			// An item whose glyph cannot move reports 0in,0in, and writes to it are ignored, so
			// the location stays fixed at the report part level.
			get
			{
				// if this is part of a ReportPart, then we need to disallow making
				// editing the location at the designer level, since that part depends on it being
				// positioned top/left at the report part level
				if (this.ControlGlyph != null)
					if (!this.ControlGlyph.Behavior.CanMoveGlyph(this.ControlGlyph))
						return new DesignPoint(new GrapeCity.ActiveReports.PageReportModel.Length("0in"), new GrapeCity.ActiveReports.PageReportModel.Length("0in"));


				return new DesignPoint(ReportItem.Left, ReportItem.Top);
			}
			set
			{
				// if this is part of a ReportPart, then we need to disallow making
				// editing the location at the designer level, since that part depends on it being
				// positioned top/left at the report part level
				if (this.ControlGlyph != null)
					if (!this.ControlGlyph.Behavior.CanMoveGlyph(this.ControlGlyph))
						return;

				// Max-location clamping can be turned off through
				// SuppressComponentLocationValidation. The minimum is not enforced in this setter.
				if (!SuppressComponentLocationValidation)
					value = ReportDesignHelpers.RestrictAtMaxLocation(value, MaximalLocation);
				
				ReportItem.Left = value.Left;
				ReportItem.Top = value.Top;
			}
		}

		/// <summary>
		/// Gets/sets the size of the report item.
		/// </summary>
		[ShadowProperty("PropertySize", "PropertySizeDescription")]
		[ICM.Category("Layout")]
		[ICM.DisplayName("Size")]
		protected virtual DesignSize ComponentSize
		{
			get
			{
				return new DesignSize(ComponentWidth, ComponentHeight);
			}
			set
			{
				// Max is applied before min, so min wins when the two conflict. A container's size
				// is also kept large enough for its children, except during undo.
				value = RestrictToMinMaxSize(value);

				ReportItem.Width = value.Width;
				ReportItem.Height = value.Height;
			}
		}

		internal DesignSize RestrictToMinMaxSize(DesignSize size)
		{
			var newValue = size;
			newValue = ReportDesignHelpers.RestrictAtMaxSize(this, newValue, MaximalSize);
			newValue = ReportDesignHelpers.RestrictAtMinSize(newValue, MinimalSize);

			if ((this is IReportItemContainerDesigner) && !UndoService.UndoInProgress)
				newValue = ReportDesignHelpers.ValidateMinBounds(this as IReportItemContainerDesigner, newValue);
			return newValue;
		}

		/// <summary>
		/// Gets/sets the name of the report item.
		/// </summary>
		[ShadowProperty("PropertyName", "PropertyNameDescription")]
		[ICM.Category("Design")]
		[ICM.DisplayName("Name")]
		[ICM.ParenthesizePropertyName(true)]
		protected internal virtual string ComponentName
		{
			get
			{
				if (ReportItem.Site == null)
					return String.Empty;

				return ReportItem.Site.Name;
			}
			set
			{
				// One of many checks is that the other report item provides a unique name
				if (ReportItem == null || ReportItem.Site == null || this.GetDesignerHost() == null)
					return;

				var nameService = ReportItem.Site.GetService(typeof(INameCreationService)) as INameCreationService;

				if (nameService != null)
					nameService.ValidateName(value);
				// The host's name service may accept names that are not valid identifiers, so the
				// CLR identifier check is run as well.
				if (!ReportDesignHelpers.IsValidCLRIdentifier(value))
				{
					throw new ArgumentException(String.Format(CommonResources.ErrorInvalidReportItemName, value));
				}

				string oldname = ReportItem.Site.Name;
				// The comparison is case-sensitive, so a change only in case still goes through
				// the rename. The duplicate check then ignores a clash that differs from the old
				// name only by case.
				if (String.Compare(oldname, value, false, System.Globalization.CultureInfo.InvariantCulture) != 0)
				{

					// check that value doesn't exist (no duplicates please)
					bool existURL = ReportDesignHelpers.NameExists(nameService, ReportItem.Site.Container, value, ReportItem);
					// unless we rename it from xyz to xYz
					if (existURL && String.Compare(oldname, value, true, System.Globalization.CultureInfo.InvariantCulture) != 0)
					{
						throw new ArgumentException(String.Format(CommonResources.ErrorDuplicateName, value));
					}
					// OnRename runs before the site is renamed, so overrides still see the old
					// site name.
					OnRename(oldname, value);
					ReportItem.Site.Name = value; // if this fails, it is likely because the name contains invalid character
					// The site may change the name it is given. In that case it is forced back to
					// the requested value, so the site name and the item name stay equal, and
					// listeners get the rename notification.
					if (ReportItem.Site.Name != value)
					{
						// generic code leads to replacement of - or spaces with underscore ! which is not so nice
						// -> leads to disjunct names (ReportItem.Name, ReportItem.Site.Name,...)
						// so need to set the name again including this modification.
						// However, since this will occur for all properties, and ReportItem.Site.Name is only of
						// minor interest, do it at the lowest level.
						ReportDesignHelpers.HackSiteName(ReportItem.Site, value);
						NotificationService.OnComponentRename(this.ReportItem, oldname, value);
					}
				}
				// This runs even when the name did not change, keeping ReportItem.Name equal to
				// the site name.
				ReportItem.Name = value; // always update, if at the end of the days it doesn't work, we had
				// an error at the earler step. No try/catch needed.
				// Yet always needed since the component name always equals the PageReportModel's ReportItem name

				// Refresh the properties in the Properties Window.
				SelectionService.SetSelectedComponents(new ReportItem[] { ReportItem }, ICM.Design.SelectionTypes.Replace);

			}
		}

		/// <summary>
		/// Get/Set visibility properties.
		/// </summary>
		[ShadowProperty("PropertyVisibility", "PropertyVisibilityDescription")]
		[ICM.Category("Appearance")]
		[ICM.DisplayName("Visibility")]
		protected DesignVisibility ComponentVisibility
		{
			get { return new DesignVisibility(ReportItem.Visibility.Hidden, ReportItem.Visibility.ToggleItem); }
			set
			{
				ReportItem.Visibility.Hidden = value.Hidden;
				ReportItem.Visibility.ToggleItem = value.ToggleItem;
			}
		}

		/// <summary>
		/// Add shadow property proxies
		/// </summary>
		private void AddShadowProxies()
		{
			// The TextBox instance only supplies property metadata for the proxies. It is never
			// added to the report.
			GrapeCity.ActiveReports.PageReportModel.ReportItem ri = new GrapeCity.ActiveReports.PageReportModel.TextBox();
			AddProperty(ri, x => x.ToolTip,
			            new DescriptionAttribute(CommonResources.PropertyToolTipDescription),
			            new DisplayNameAttribute(CommonResources.PropertyToolTip));

			AddProperty(ri, x => x.Bookmark,
			            new DescriptionAttribute(CommonResources.PropertyBookmarkDescription),
			            new DisplayNameAttribute(CommonResources.PropertyBookmark));

			AddProperty(ri, x => x.Label,
						new DescriptionAttribute(CommonResources.PropertyLabelDescription),
						new DisplayNameAttribute(CommonResources.PropertyLabel));

			AddProperty(ri, x => x.DataElementName,
			            Categories.Data,
			            new DescriptionAttribute(CommonResources.PropertyDataElementNameDescription),
			            new DisplayNameAttribute(CommonResources.PropertyDataElementName));
			
			AddProperty(ri, x => x.DataElementOutput,
						Categories.Data,
						new DescriptionAttribute(CommonResources.PropertyDataElementOutputDescription),
						new DisplayNameAttribute(CommonResources.PropertyDataElementOutput));
			AddProperty(ri, x => x.Parent,
			            Categories.Layout,
			            ReadOnlyAttribute.Yes,
			            BrowsableAttribute.No,
			            new DescriptionAttribute(CommonResources.PropertyParentDescription),
			            new DisplayNameAttribute(CommonResources.PropertyParent));

			// LayerName is declared on the designer and not on the item, and the action list
			// passes the designer as its target.
			AddProperty(this, x => x.LayerName,
			            Categories.Design, new System.ComponentModel.DefaultValueAttribute("default"),
			            LayerNameTypeConverterAttribute,
			            new DescriptionAttribute(CommonResources.PropertyLayerNameDescription),
			            new DisplayNameAttribute(CommonResources.PropertyLayerName));

		}

		/// <summary>
		/// Get/Set layer name.
		/// </summary>
		public string LayerName
		{
			get
			{
				return this.ReportItem.LayerName;
			}
			set
			{
				// need to make sure that the component selector no longer points at the
				// references property grid's component selector is updated manually (deep down)
				SelectionService.SetSelectedComponents(new System.ComponentModel.IComponent[] { });
				this.ReportItem.LayerName = value;

				// The layer is applied to every item nested anywhere below, so the whole container
				// moves to the layer.
				var ris = GetReportItems(this.ReportItem as GrapeCity.ActiveReports.PageReportModel.IReportComponentContainer);
				foreach (GrapeCity.ActiveReports.PageReportModel.ReportItem ri in ris)
				{
					ri.LayerName = value;
				}
			}
		}

		static IEnumerable<GrapeCity.ActiveReports.PageReportModel.ReportItem> GetReportItems(GrapeCity.ActiveReports.PageReportModel.IReportComponentContainer container)
		{
			if (container == null)
				yield break;

			foreach (var item in container.Components)
			{
				var ri = item as GrapeCity.ActiveReports.PageReportModel.ReportItem;
				if (ri != null)
				{
					yield return ri;
				}

				// Containers are recursed whether or not they are report items themselves, so
				// items inside non-item containers are found too.
				var ric = item as GrapeCity.ActiveReports.PageReportModel.IReportComponentContainer;
				foreach (var ri2 in GetReportItems(ric))
                {
					yield return ri2;
                }
			}
		}

		private sealed class ReportItemActionList : DesignerActionList
		{
			private readonly ReportItemDesigner designer;

			/// <summary>
			/// The base constructor receives null when the designer is null. The explicit check
			/// then throws, so no list is made without a designer.
			/// </summary>
			public ReportItemActionList(ReportItemDesigner designer)
				: base(designer == null ? null : designer.Component)
			{
				if (designer == null)
					throw new ArgumentNullException("component");

				this.designer = designer;
			}

			public override DesignerActionItemCollection GetSortedActionItems()
			{
				var items = new DesignerActionItemCollection();
				items.Add(new DesignerActionHeaderItem("Design"));
				items.Add(new DesignerActionHeaderItem("Layout"));

				foreach (PropertyDescriptor o in designer.ShadowProperties.PropertyDescriptors)
				{
					// Designer-declared properties bind to the designer instance and the rest bind
					// to the report item.
					if (ReportComponentDesigner.IsDesignerProperty(o, typeof(GrapeCity.ActiveReports.PageReportModel.ReportItem)))
					items.Add(new DesignerActionPropertyItem(o, (o.ComponentType == typeof(ReportItemDesigner)) ? (IComponent)designer : designer.ReportItem));
				}

				foreach (var designerActionItem in designer.GetGeneralActionList(this))
				{
					items.Add(designerActionItem);
				}
				InferCommandItems(this, items);
				return items;
			}

			[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 40)]
			private CommandStatus OnSnapToGrid(ICollection paramsIn, out ICollection paramsOut)
			{
				paramsOut = null;

				designer.SynchronizeWithDesigner();
				designer.UpdateControlGlyph();
				return CommandStatus.NoError;
			}

			[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 5)]
			private CommandStatus OnAlignToGrid(ICollection paramsIn, out ICollection paramsOut)
			{
				paramsOut = null;

				designer.DoAlignToGrid();

				// invalidates rectangle of created report item
				designer.UpdateControlGlyph();
				return CommandStatus.NoError;
			}

			[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 39)]
			private CommandStatus OnSizeToGrid(ICollection paramsIn, out ICollection paramsOut)
			{
				paramsOut = null;

				designer.DoSizeToGrid();

				// invalidates rectangle of created report item
				designer.UpdateControlGlyph();
				return CommandStatus.NoError;
			}
		}

		#endregion
		/// <summary>
		/// Returns the list of general action items.
		/// </summary>
		/// <remarks>Commands are defined using the <see cref="UICommandAttribute"/>.</remarks>
		/// <param name="designerActionList"><see cref="DesignerActionList"/> object that is used to create
		/// <see cref="DesignerActionMethodItem"/> and store commands.</param>
		/// <returns>List of actions.</returns>
		protected internal virtual List<DesignerActionItem> GetGeneralActionList(DesignerActionList designerActionList)
		{
			return new List<DesignerActionItem>
				{
					// Add create report part command to ReportItems "general" section in smart panel like in SQL Server
					CreateDesignActionItem(designerActionList, "CreateReportPart", CommonResources.MenuCreateReportPart,
						new CommandHandler(CreateReportPart), UIContexts.ReportsUICommandsGroup, 374,
						new CommandStateProvider(commandId => new CommandState(CanBeReportPart(), CheckCreateReportPartCommandEnabled(), false)))
				};
		}

		/// <summary>
		/// Creates a report part from the incoming report item.
		/// </summary>
		/// <param name="paramsIn"><see cref="ICollection"/> of input parameters.</param>
		/// <param name="paramsOut"><see cref="ICollection"/> of output parameters.</param>
		/// <returns>Status of the command.</returns>
		protected internal CommandStatus CreateReportPart(ICollection paramsIn, out ICollection paramsOut)
		{
			paramsOut = null;
			if (!CanBeReportPart())
				return CommandStatus.UnsupportedCommand;

			// check for potential issue with creating report part from current report item
			string ex;
			if (!CanCreateReportPart(out ex))
				return CommandStatus.CreateExecutionError(ex);

			// initialize a new report part of currently selected type
			try
			{
				// A part is returned only when no existing part has the same item name. Otherwise
				// paramsOut stays null, and the command still reports NoError.
				var reportPart = AsReportPart();
				// if command is invoked from context menu then we need to check reportPart (it may be null)
				// and does a part with the same name already exist
				if (reportPart != null && !this.ReportDesigner.Report.ReportParts.Any(a => a.ReportItemName == reportPart.ReportItemName))
					paramsOut = new[] { reportPart };
			}
			catch (Exception e)
			{
				return CommandStatus.CreateExecutionError(e.Message);
			}
			return CommandStatus.NoError;
		}

		/// <summary>
		/// Gets whether only specific report items can be converted to report parts.
		/// </summary>
		/// <returns></returns>
		protected internal virtual bool CanBeReportPart()
		{
			// Only direct children of the body can become report parts, and only when the report
			// supports libraries.
			return Parent is BodyDesigner && this.ReportDesigner.CanBeLibrary();
		}

		/// <summary>
		/// Create report part from the report item.
		/// </summary>
		/// <returns></returns>
		protected internal virtual ReportPart AsReportPart()
		{
			return ReportPartUtils.ConvertReportItemToReportPart(ReportItem, this.ReportDesigner.Report.ReportParts);
		}

		/// <summary>
		/// Gets whether the report item can be converted to report part.
		/// </summary>
		/// <returns>True if report item is valid for report part, else -- false.</returns>
		private bool CheckCreateReportPartCommandEnabled()
		{
			return CanBeReportPart() && CheckItemNameForReportPart();
		}

		/// <summary>
		/// Gets whether the report item can be converted to report part.
		/// </summary>
		/// <param name="ex">Description of check failure.</param>
		/// <returns>True if the item ia valid, else -- false.</returns>
		private bool CanCreateReportPart(out string ex)
		{
			// report part with the same name exist
			if (!CheckItemNameForReportPart())
			{
				ex = GrapeCity.ActiveReports.Design.Resources.Ddr.Resources.NotUniqueItemName;
				return false;
			}

			ex = null;
			// Every nested designer is checked recursively. A single item that is not allowed
			// inside a report part fails the whole conversion.
			if (!HasChildren)
				// no children - nothing to check
				return true;

			// check children
			return CheckReportItemsForReportPart(Controls.Cast<ReportItemDesigner>(), out ex);
		}

		/// <summary>
		/// Checks a items for whether they are suitable to create report part from.
		/// </summary>
		/// <param name="items">An collection of report items to check.</param>
		/// <param name="ex">Description of check failure.</param>
		/// <returns>True if the item ia valid, else -- false.</returns>
		private bool CheckReportItemsForReportPart(IEnumerable<ReportItemDesigner> items, out string ex)
		{
			ex = null;
			foreach (var r in items)
			{
				if (r.HasChildren && !CheckReportItemsForReportPart(r.Controls.Cast<ReportItemDesigner>(), out ex))
					return false;

				// check for unsupported report item
				if (r.IsAllowedInsideReportPart)
					continue;

				// The message names the type of the offending component, taken from the first
				// failing item found.
				ex = string.Format(GrapeCity.ActiveReports.Design.Resources.Ddr.Resources.NotAllowedInsideReportPart, r.Component.GetType().Name);
				return false;
			}

			return true;
		}

		/// <summary>
		/// Gets whether the name of the report item is unique across report parts collection of the report.
		/// </summary>
		/// <returns>True if containing report doesn't have a report part with such name, else -- false.</returns>
		private bool CheckItemNameForReportPart()
		{
			return !ReportDesigner.Report.ReportParts.Any(a => string.Equals(a.ReportItemName, ReportItem.Name));
		}

		private DesignerActionItem CreateDesignActionItem(DesignerActionList designerActionList, string commandName, string menuText, CommandHandler invokeHandler, Guid commandSet, int commandID, CommandStateProvider availabilityChecker)
		{
			return new CommandActionItem(designerActionList, commandName, menuText, commandSet, commandID, invokeHandler, availabilityChecker);
		}

		/// <summary>
		/// Called during a rename operation of a report item.
		/// </summary>
		/// <param name="oldName">The old name.</param>
		/// <param name="newName">The new name for the control.</param>
		protected internal virtual void OnRename(string oldName, string newName)
		{
		}

		internal bool IsTransparentItem()
		{
			// The result is cached until a style change sets _styleChanged again. The flag is
			// cleared before evaluation, so an early return also keeps false until the next style
			// change.
			if (!this._styleChanged)
				return this._isTransparent;
			this._styleChanged = false;

			if (this.ExpressionEvaluatorService == null)
				return false;

			var ri = this.Component as GrapeCity.ActiveReports.PageReportModel.ReportItem;
			if (ri == null)
				return false;

			GrapeCity.Enterprise.Data.Expressions.ExpressionInfo backgroundColor = ri.Style.BackgroundColor;
			// An inherited background color is resolved from the computed style. Only an alpha of
			// 0 counts as transparent.
			if (backgroundColor.IsInheritedValue() && this.StyleDesigner != null)
				backgroundColor = this.StyleDesigner.ComputedStyle.BackgroundColor;
			var backgroundColorStr = Convert.ToString(this.ExpressionEvaluatorService.Evaluate(backgroundColor));
			this._isTransparent = ReportDesignHelpers.ColorFromString(backgroundColorStr).A == 0;
			return this._isTransparent;
		}

		internal bool IsParentsTransparent()
		{
			// Items placed directly on the body count as having transparent parents.
			if (this.BodyDesigner == this.Parent)
				return true;

			var r = this.Parent;
			while (r != null)
			{
				if (!r.IsTransparent)
					return false;

				// When the chain of transparent parents reaches the body, what counts is whether
				// the body draws a background image.
				if (this.BodyDesigner == r.Parent)
					return this.BodyDesigner.DesignBackgroundImage != null;
				r = r.Parent;
			}
			return true;
		}

		IExpressionEvaluatorService ExpressionEvaluatorService
		{
			get {
				if (_expressionEvaluatorService == null)
				{
					if (Component != null)
					{
						if (Component.Site != null)
						{
							_expressionEvaluatorService = Component.Site.GetService(typeof(IExpressionEvaluatorService)) as IExpressionEvaluatorService;
						}
					}
				}
				return _expressionEvaluatorService; 
			}
		}

		/// <summary>
		/// Disposes the object.
		/// </summary>
		/// <param name="disposing">Whether to perform managed cleanup.</param>
		protected override void Dispose(bool disposing)
		{
			// The guard makes repeated Dispose calls harmless. Undo events are detached only on
			// explicit dispose, and the base is always disposed.
			if (_isDisposed)
				return;

			try
			{
				if (disposing)
					DetachEvents();

				_isDisposed = true;
			}
			finally
			{ 
				base.Dispose(disposing);
			}
		}

		private bool _isDisposed;
		#endregion
	}
}
