/*
 * Provides the shared design-time behaviour for report items on the page report surface. It keeps
 * each item's model position and size (Left, Top, Width, Height as report lengths) in step with
 * the designer control's pixel Bounds in both directions. It also exposes shadow properties for
 * location, size, name, visibility and layer, and adds grid commands and a create-report-part
 * action. SynchronizeWithDesigner turns a drag or resize in display pixels into design lengths and
 * writes them through the ComponentLocation and ComponentSize shadow properties inside one
 * transaction, while OnComponentChanged reacts to model edits by calling SynchronizeWithComponent
 * to move and resize the control. During an undo, SynchronizeWithComponent only records pending
 * flags, and OnUndone replays them afterwards. The _suppressOnSizeNotifications and
 * SuppressValidation flags are raised around designer-driven writes so size events and validation
 * do not feed back into the same update.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.SnapLines;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using Res = GrapeCity.ActiveReports.Design.Resources.Ddr.Resources;
using DesignerActionItem = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionItem;
using DesignerActionList = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionList;
using DesignerActionItemCollection = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionItemCollection;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	/// <summary>
	/// Contract for specific report item designers.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	[CLSCompliant(false)]
	public abstract class ReportItemDesigner : ReportComponentDesigner
	{
		#region Fields

		/// <summary>
		/// Cached zero length, filled lazily from the designer culture service by
		/// DetermineComponentHeight and DeterminComponentWidth. It stays undefined until one of
		/// them finds the service. The synchronize methods compare new coordinates against it to
		/// force a location write when an item sits at zero.
		/// </summary>
		private static PageReportModel.Length _zeroLength;

		/// <summary>
		/// Designer of the report Body, found on the first read of BodyDesigner by scanning the
		/// host container and then cached.
		/// </summary>
		private SectionDesigner _bodyDesigner;
		/// <summary>
		/// Styles has been changed
		/// </summary>
		protected bool _styleChanged;
		/// <summary>
		/// Last result of IsTransparentItem; it is recomputed only while _styleChanged is true.
		/// </summary>
		private bool _isTransparent;
		/// <summary>
		/// Resolved lazily from the component's site by the ExpressionEvaluatorService property.
		/// </summary>
		private IExpressionEvaluatorService _expressionEvaluatorService;

		/// <summary>
		/// Set by SynchronizeWithComponent when a location or size sync is requested while an undo
		/// runs; OnUndone clears both flags and performs the deferred sync.
		/// </summary>
		private bool _locationSyncPending;
		private bool _sizeSyncPending;

		/// <summary>
		/// Created in Initialize and recreated by Reinitialize; it stays null for a component that
		/// has no site.
		/// </summary>
		private StyleDesigner _styleDesigner;

		/// <summary>
		/// Determines whether OnSizeChanged should be suppressed.
		/// </summary>
		protected bool _suppressOnSizeNotifications;

		#endregion

		#region StyleDesigner

		/// <summary>
		/// Exposes the style designer built in Initialize, or null before that or for an unsited
		/// component.
		/// </summary>
		internal override StyleDesigner StyleDesigner => _styleDesigner;

		#endregion

		#region Constructors
		/// <summary>
		/// Runs once for the type: builds the shared type converter attribute used by the LayerName
		/// shadow property, then registers the default report item width and height with the global
		/// culture service.
		/// </summary>
		static ReportItemDesigner()
		{
			LayerNameTypeConverterAttribute = new TypeConverterAttribute(typeof(LayerNameConverter));

			// Register preferable component size for ReportItem
			var designerCulture = GlobalServices.Instance.GetService(typeof(DesignerCultureService)) as DesignerCultureService;
			// When the global culture service is absent, no preferable size is registered for
			// ReportItemDesigner and later lookups through GetPreferableComponentSize get whatever
			// the service returns for an unknown type.
			designerCulture?.AddPreferableComponentSize(typeof(ReportItemDesigner), new DesignSize(designerCulture.ReportItemDefaultWidth, designerCulture.ReportItemDefaultHeight));
		}

		/// <summary>
		/// Instantiates an instance of ReportItemDesigner.
		/// </summary>
		protected ReportItemDesigner()
		{
			// Shadow proxies and properties are registered in the constructor, before Initialize
			// attaches a component, so the descriptors exist for every instance even if it is
			// never sited.
			AddShadowProxies();
			InitializeShadowProperties();
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Indicates whether the report item can be placed within 'reportpart' report item.
		/// </summary>
		protected internal virtual bool IsAllowedInsideReportPart { get; } = true;

		/// <summary>
		/// Initializes the designer with the specified component.
		/// </summary>
		/// <param name="component">The component to associate with <see cref="T:GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportComponentDesigner"/>.</param>
		public override void Initialize(IComponent component)
		{
			// Everything after the base call needs a site; an unsited component keeps its model
			// name and gets no style designer, undo subscription or action list.
			base.Initialize(component);
			if (ReportItem.Site == null)
				return;

			// The model Name mirrors the site name, and DataElementName falls back to that same
			// name only when it is null or empty, so an explicit element name is kept.
			ReportItem.Name = ReportItem.Site.Name;
			if ((string.IsNullOrEmpty(ReportItem.DataElementName)))
			{
				ReportItem.DataElementName = ReportItem.Name;
			}
			// StyleProperties may be null, in which case an empty style list is passed; the last
			// argument tells the style designer whether the item is a Line.
			_styleDesigner = new StyleDesigner(ReportItem, StyleProperties ?? new Styles[0], ReportItem is PageReportModel.Line);
			InitializeStyleDesigner();
			RegisterStyles(ReportItem);
			AttachEvents();
			// One ReportItemActionList is added per Initialize call, so calling Initialize twice
			// would add a second list; Reinitialize exists to refresh styles without that.
			ActionLists.Add(new ReportItemActionList(this));
			// Setting _styleChanged makes the first IsTransparentItem call evaluate the background
			// color instead of returning the default false.
			_styleChanged = true;
		}

		/// <summary>
		/// Rebuilds only the style state: unlike Initialize it does not touch the name, undo
		/// subscription or action lists, so it can run again on an initialized designer.
		/// </summary>
		internal void Reinitialize()
		{
			_styleDesigner = new StyleDesigner(ReportItem, StyleProperties ?? Array.Empty<Styles>(), ReportItem is PageReportModel.Line);
			InitializeStyleDesigner();
			RegisterStyles(ReportItem);
			_styleChanged = true;
		}

		/// <summary>
		/// Fixes the size.
		/// </summary>
		/// <param name="fixedSize">Size of the fixed.</param>
		/// <returns>DesignSize.</returns>
		protected DesignSize RestrictFixedSize(DesignSize fixedSize)
		{
			// Returns the empty size for items in non-FPL reports or inside a grid parent, meaning
			// fixed size does not apply there.
			if (!DesignerUtilities.IsFplReport(Component) || IsParentGrid)
				return DesignSize.Empty;

			// During an undo the requested fixed size is only floored at the empty size and then
			// cleared on any axis the current component size already reaches; container limits
			// below are skipped.
			if (UndoService.UndoInProgress)
				return UpdateFixedSize(DesignerUtilities.RestrictAtMinSize(fixedSize, DesignSize.Empty), ComponentSize);

			var container = Parent;

			// With a bounded parent, the fixed size is capped at the room between the item's
			// position and the parent's far edge. Example: parent maximal width 8in, item at 2in
			// gives at most 6in, so a 7in request becomes 6in.
			if (container != null && container.MaximalSize != DesignSize.Empty)
			{
				int top = 0;
				int left = 0;

				// For a FixedPage parent the page margins, converted to pixels, are subtracted
				// from the item's pixel position before it is converted to design units.
				if (container.Component is PageReportModel.FixedPage && ReportDesigner != null)
				{
					DesignMargins margins = ReportDesigner.Margins;
					top = ConversionService.ToDisplayHeight(margins.Top);
					left = ConversionService.ToDisplayWidth(margins.Left);
				}

				var maximalLocation = ConversionService.ToDesignPoint(new Point(Left - left, Top - top), DesignerCultureService.DefaultLengthUnit);

				var maximalSize = new DesignSize(container.MaximalSize.Width - maximalLocation.Left, container.MaximalSize.Height - maximalLocation.Top);
				var newFixedSize = DesignerUtilities.RestrictAtMaxSize(fixedSize, maximalSize);

				// A capped axis that comes out undefined or about zero is stored as Empty rather
				// than as a zero length.
				fixedSize = new DesignSize(newFixedSize.Width.IsUndefined || DesignerUtilities.ApproxEquals(newFixedSize.Width, PageReportModel.Length.Zero) ? PageReportModel.Length.Empty : newFixedSize.Width,
					 newFixedSize.Height.IsUndefined || DesignerUtilities.ApproxEquals(newFixedSize.Height, PageReportModel.Length.Zero) ? PageReportModel.Length.Empty : newFixedSize.Height);
			}

			// The lower bound is the control's current pixel Size in design units. Any axis that
			// ends at or below it is reset to ZeroLength, so a fixed size no larger than the item
			// itself is stored as zero. Example: item 1in wide, request 0.5in is raised to 1in
			// and, being equal, becomes zero.
			var minimalSize = ConversionService.ToDesignSize(Size, DesignerCultureService.DefaultLengthUnit);
			fixedSize = DesignerUtilities.RestrictAtMinSize(fixedSize, minimalSize);

			if (DesignerUtilities.ApproxLessOrEquals(fixedSize.Width, minimalSize.Width))
				fixedSize = new DesignSize(DesignerCultureService.ZeroLength, fixedSize.Height);
			if (DesignerUtilities.ApproxLessOrEquals(fixedSize.Height, minimalSize.Height))
				fixedSize = new DesignSize(fixedSize.Width, DesignerCultureService.ZeroLength);

			return fixedSize;
		}

		/// <summary>
		/// Fixes the size.
		/// </summary>
		/// <param name="fixedSize">Size of the fixed.</param>
		/// <param name="componentSize">Size of the component.</param>
		/// <returns>DesignSize.</returns>
		protected DesignSize UpdateFixedSize(DesignSize fixedSize, DesignSize componentSize)
		{
			// Clears each axis of the fixed size independently when the component already covers
			// it. Example: fixed 2in x 3in with component 2in x 1in gives zero width and keeps the
			// 3in height. Non-FPL reports and grid children get the empty size.
			if (!DesignerUtilities.IsFplReport(Component) || IsParentGrid)
				return DesignSize.Empty;

			if (DesignerUtilities.ApproxGreaterOrEquals(componentSize.Width, fixedSize.Width))
				fixedSize = new DesignSize(DesignerCultureService.ZeroLength, fixedSize.Height);

			if (DesignerUtilities.ApproxGreaterOrEquals(componentSize.Height, fixedSize.Height))
				fixedSize = new DesignSize(fixedSize.Width, DesignerCultureService.ZeroLength);

			return fixedSize;
		}

		/// <summary>
		/// Invalidates the old bounds of fixed size.
		/// </summary>
		/// <param name="e">The e.</param>
		/// <param name="component">The component.</param>
		protected void InvalidateFixedSizeArea(ComponentChangedEventArgs e, IComponent component = null)
		{
			// A null event is ignored, and when a component filter is passed, only changes to that
			// component are handled.
			if (e == null || component != null && !ReferenceEquals(e.Component, component))
				return;

			// Handles synchronized size changes on FPL reports whose old value is a DesignSize,
			// and every FixedSize change; both old and new values are cast to DesignSize, so such
			// a member must carry DesignSize values or the casts throw.
			if (DesignerUtilities.GetSynchSize(e.Member) && DesignerUtilities.IsFplReport(Component) && e.OldValue is DesignSize ||
				 e.Member != null && e.Member.Name == "FixedSize")
			{
				var oldSize = (DesignSize)e.OldValue;
				var newSize = (DesignSize)e.NewValue;
				// Takes the larger of the old and new size on each axis so the repaint covers both
				// the grown and the shrunk frame. Example: old 2x3 and new 4x1 give 4x3.
				var updatedSize = new DesignSize(oldSize.Width < newSize.Width ? newSize.Width : oldSize.Width,
				oldSize.Height < newSize.Height ? newSize.Height : oldSize.Height);

				DesignerUtilities.InvalidateOldFixedSizeBounds(Component as PageReportModel.DataRegion, updatedSize, ControlGlyph, BehaviorService, ConversionService);
				BehaviorService.Invalidate(ControlGlyph.Bounds);
			}
		}

		/// <summary>
		/// Gets the current location of the ReportItemDesigner.
		/// </summary>
		protected internal virtual DesignPoint CurrentLocation
		{
			// Takes the control Bounds location, removes a composite parent's offset, clamps
			// negatives to zero and converts pixels to design lengths in the component's original
			// units. GetBoundsOffset may also rewrite Bounds as a side effect.
			get
			{
				var offset = GetBoundsOffset();
				var location = Bounds.Location;
				location.Offset(-offset.X, -offset.Y);
				location.X = Math.Max(0, location.X);
				location.Y = Math.Max(0, location.Y);

				var errorService = (ErrorService)(GetService(typeof(ErrorService)));
				// While snapping to a snap line the exact pixel conversion is used; otherwise the
				// value is rounded, so ordinary moves land on rounded lengths.
				var left = errorService.IsSnappingToLine ? ConversionService.DisplayXToDesignX(location.X, ComponentLeft.OriginalUnit) : ConversionService.XToRoundedDesignLength(location.X, ComponentLeft.OriginalUnit);
				var top = errorService.IsSnappingToLine ? ConversionService.DisplayYToDesignY(location.Y, ComponentTop.OriginalUnit) : ConversionService.YToRoundedDesignLength(location.Y, ComponentTop.OriginalUnit);

				return new DesignPoint(left, top);
			}
		}

		/// <summary>
		/// Initializes the style designer. Called in Initialize.
		/// </summary>
		protected virtual void InitializeStyleDesigner()
		{ }

		/// <summary>
		/// Subscribed once in Initialize and removed in Dispose; when UndoService is null neither
		/// happens and deferred syncs are never replayed.
		/// </summary>
		private void AttachEvents()
		{
			if (UndoService != null)
				UndoService.Undone += OnUndone;
		}

		private void DetachEvents()
		{
			if (UndoService != null)
				UndoService.Undone -= OnUndone;
		}

		/// <summary>
		/// Called when an undo is Undone.
		/// Synchronize with the designer if needed.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		protected virtual void OnUndone(object sender, EventArgs e)
		{
			// Does nothing unless SynchronizeWithComponent deferred work during an undo. The flags
			// are copied and cleared before the call, so the replay starts clean; it defers again
			// only if UndoInProgress is still true.
			if (!_locationSyncPending && !_sizeSyncPending) return;

			var synchLocation = _locationSyncPending;
			var synchSize = _sizeSyncPending;

			_locationSyncPending = false;
			_sizeSyncPending = false;
			SynchronizeWithComponent(synchLocation, synchSize);
		}

		///<summary>
		///Determines whether the specified property is applicable and should be exposed to the user for modification.
		///</summary>
		///<param name="propertyName">The name of the property to check.</param>
		///<returns>
		/// <see langword="true"/> if the designer should expose the specified property to the user; otherwise,
		/// <see langword="false"/>.
		///</returns>
		protected override bool IsApplicable(string propertyName)
		{
			// Page break and keep-together properties are hidden for FPL reports and offered
			// otherwise; every other property is decided by the base designer.
			switch (propertyName)
			{
				case "PageBreakAtStart":
				case "PageBreakAtEnd":
				case "KeepTogether":
					return !DesignerUtilities.IsFplReport(ReportItem);
				default:
					return base.IsApplicable(propertyName);
			}
		}

		internal override bool IsOverlapped
		{
			get
			{
				// An item with no parent designer is never reported as overlapped; otherwise the
				// parent decides.
				return Parent != null && Parent.IsItemOverlapped(ReportItem);
			}
		}

		/// <summary>
		/// Gets the report item.
		/// </summary>
		protected internal virtual PageReportModel.ReportItem ReportItem => Component as PageReportModel.ReportItem;

		/// <summary>
		/// Gets the top of a component.
		/// </summary>
		public override PageReportModel.Length ComponentTop => ReportItem.Top;

		/// <summary>
		/// Gets the left of a component.
		/// </summary>
		public override PageReportModel.Length ComponentLeft => ReportItem.Left;

		/// <summary>
		/// Gets the width of a component.
		/// </summary>
		public override PageReportModel.Length ComponentWidth
		{
			get
			{
				// Reading this property can write the model: when the derived width differs from
				// the stored Width and is a defined positive length, it is stored back into
				// ReportItem.Width. A zero or undefined derived width is returned but not stored.
				PageReportModel.Length width = DeterminComponentWidth(ReportItem);
				if (ReportItem.Width != width)
				{
					if (!width.IsUndefined && width > PageReportModel.Length.Zero)
						ReportItem.Width = width;
				}
				return width;
			}
		}

		/// <summary>
		/// Gets the height of a component.
		/// </summary>
		public override PageReportModel.Length ComponentHeight
		{
			get
			{
				// Same rule as ComponentWidth: a defined positive derived height that differs from
				// the stored Height is written back into the model on read.
				PageReportModel.Length height = DetermineComponentHeight(ReportItem);
				if (ReportItem.Height != height)
				{
					if (!height.IsUndefined && height > PageReportModel.Length.Zero)
						ReportItem.Height = height;
				}
				return height;
			}
		}

		/// <summary>
		/// Gets the preferable size of a component.
		/// </summary>
		public DesignSize GetPreferableComponentSize()
		{
			// Looks up by the runtime designer type, so a subclass only gets a size registered for
			// its own type; the static constructor here registers one for ReportItemDesigner.
			return DesignerCultureService.GetPreferableComponentSize(GetType());
		}

		/// <summary>
		/// Gets the preferable size of a component by its type.
		/// </summary>
		protected internal DesignSize GetPreferableComponentSize(Type type)
		{
			return DesignerCultureService.GetPreferableComponentSize(type);
		}

		/// <summary>
		/// Initializes the component defaults.
		/// </summary>
		public virtual void InitializeComponentDefaults()
		{
		}
		#endregion

		#region Synchronize data

		/// <summary>
		/// Converts the control's pixel Bounds back into model Left, Top, Width and Height and
		/// writes any change through the shadow properties in one transaction. Validation and size
		/// notifications stay suppressed for the whole call and are restored in finally, even when
		/// a conversion throws.
		/// </summary>
		internal virtual void SynchronizeWithDesigner(bool snapToGridIfNeeded)
		{
			StartTransaction();
			SuppressValidation = true;
			_suppressOnSizeNotifications = true;

			try
			{
				// The composite offset is removed and negative coordinates clamped to zero, so a
				// control dragged past its container's top-left edge gets a location of zero.
				var offset = GetBoundsOffset();
				var location = Bounds.Location;
				location.Offset(-offset.X, -offset.Y);
				location.X = Math.Max(0, location.X);
				location.Y = Math.Max(0, location.Y);
				var prevTop = ComponentTop;
				var prevLeft = ComponentLeft;

				var left = ComponentLeft;
				var errorService = DesignerUtilities.GetService<ErrorService>(Component.Site, "error");
				// Left is recomputed only when the pixel X no longer matches the stored Left. For
				// an interactive move, a snap to a bound-left or bound-right line adds the snap
				// offset to the old Left, and otherwise the exact conversion is grid-adjusted. The
				// rounded path is used when snapToGridIfNeeded is true.
				if (location.X != ConversionService.ToDisplayWidth(ComponentLeft))
				{
					if (!snapToGridIfNeeded)
					{
						if (errorService.MoveResult.HorizontalSnapPoint != null && (errorService.MoveResult.HorizontalSnapPoint.SnapLineType == SnapLineType.BoundLeft || errorService.MoveResult.HorizontalSnapPoint.SnapLineType == SnapLineType.BoundRight))
							left = errorService.MoveResult.HorizontalSnapPoint.OffsetLeft + left;
						else
						{
							left = ConversionService.DisplayXToDesignX(location.X, ComponentLeft.OriginalUnit);
							left = ConversionService.AdjustToSnapToGridLength(left);
						}
					}
					else
					{
						left = ConversionService.XToRoundedDesignLength(location.X, ComponentLeft.OriginalUnit);
						left = ConversionService.AdjustToSnapToGridLength(left);
					}
				}

				// widthDelta is how far the left edge moved left. A resize from the left edge
				// changes Left and must grow Width by the same amount to keep the right edge.
				// Example: Left 2in to 1.5in gives a delta of 0.5in, and a 1in width becomes
				// 1.5in.
				var widthDelta = prevLeft - left;

				var top = ComponentTop;
				if (location.Y != ConversionService.ToDisplayHeight(ComponentTop))
				{
					if (!snapToGridIfNeeded)
					{
						// Only bound-top and bound-bottom snap lines shift Top by their offset;
						// any other snap type falls back to the pixel conversion plus grid
						// adjustment.
						if (errorService.MoveResult.VerticalSnapPoint != null && (errorService.MoveResult.VerticalSnapPoint.SnapLineType == SnapLineType.BoundTop || errorService.MoveResult.VerticalSnapPoint.SnapLineType == SnapLineType.BoundBottom))
							top = errorService.MoveResult.VerticalSnapPoint.OffsetTop + top;
						else
						{
							top = ConversionService.DisplayYToDesignY(location.Y, ComponentLeft.OriginalUnit);
							top = ConversionService.AdjustToSnapToGridLength(top);
						}
					}
					else
					{
						top = ConversionService.YToRoundedDesignLength(location.Y, ComponentTop.OriginalUnit);
						top = ConversionService.AdjustToSnapToGridLength(top);
					}
				}

				// heightDelta plays the same role for the top edge: a positive value means the top
				// moved up and the height grows by that amount.
				var heightDelta = prevTop - top;

				var width = ComponentWidth;
				var height = ComponentHeight;
				// Items in a grid parent keep their stored width and height here; only the
				// location is taken from Bounds.
				if (!IsParentGrid)
				{
					if (Bounds.Width != ConversionService.ToDisplayWidth(ComponentWidth))
					{
						// If the left edge moved, width follows from the delta. Otherwise it comes
						// from the right edge in Bounds, or, for an interactive resize with a
						// non-empty snap point, from the snap point's right minus left.
						if (!DesignerUtilities.ApproxEquals(widthDelta, PageReportModel.Length.Zero))
						{
							width = ComponentWidth + widthDelta;
						}
						else
						{
							if (!snapToGridIfNeeded)
							{
								if (errorService.MoveResult.HorizontalSnapPoint != null && !errorService.MoveResult.HorizontalSnapPoint.IsEmpty)
									width = errorService.MoveResult.HorizontalSnapPoint.ComponentRight - errorService.MoveResult.HorizontalSnapPoint.ComponentLeft;
								else
									width = UpdateWidthFromDesigner(offset);
							}
							else
								width = UpdateWidthFromDesigner(offset);
						}
					}

					if (Bounds.Height != ConversionService.ToDisplayHeight(ComponentHeight))
					{
						if (!DesignerUtilities.ApproxEquals(heightDelta, PageReportModel.Length.Zero))
						{
							height = ComponentHeight + heightDelta;
						}
						else
						{
							if (!snapToGridIfNeeded)
							{
								if (errorService.MoveResult.VerticalSnapPoint != null && !errorService.MoveResult.VerticalSnapPoint.IsEmpty)
									height = errorService.MoveResult.VerticalSnapPoint.ComponentBottom - errorService.MoveResult.VerticalSnapPoint.ComponentTop;
								else
									height = UpdateHeightFromDesigner(offset);
							}
							else
								height = UpdateHeightFromDesigner(offset);
						}
					}
				}

				// Location is also rewritten when either coordinate equals the cached zero length,
				// so an item at zero is written even without a visible move.
				var locationChanged = left != prevLeft || top != prevTop || left == _zeroLength || top == _zeroLength;
				var sizeChanged = width != ComponentWidth || height != ComponentHeight;

				// When the left or top edge moved left or up, location is set before size;
				// otherwise size is set before location. Sizes always pass through EnsureSize, and
				// each write goes through the restricting shadow setters.
				if (DesignerUtilities.GreaterThenZero(heightDelta) || DesignerUtilities.GreaterThenZero(widthDelta))
				{
					if (locationChanged)
						SetShadowProperty("ComponentLocation", new DesignPoint(left, top));
					if (sizeChanged)
						SetShadowProperty("ComponentSize", DesignerUtilities.EnsureSize(new DesignSize(width, height)));
				}
				else
				{
					if (sizeChanged)
						SetShadowProperty("ComponentSize", DesignerUtilities.EnsureSize(new DesignSize(width, height)));
					if (locationChanged)
						SetShadowProperty("ComponentLocation", new DesignPoint(left, top));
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
		/// Synchronizes the grid UI with designer.
		/// </summary>
		/// <param name="snapToGridIfNeeded">if set to <c>true</c> [snap to grid if needed].</param>
		protected void SynchronizeGridUIWithDesigner(bool snapToGridIfNeeded)
		{
			// Same conversion as SynchronizeWithDesigner without snap lines and without
			// AdjustToSnapToGridLength: pixel coordinates are converted exactly when
			// snapToGridIfNeeded is false and rounded when true. The write order and suppression
			// flags follow the same rules.
			StartTransaction();
			SuppressValidation = true;
			_suppressOnSizeNotifications = true;

			try
			{
				var offset = GetBoundsOffset();
				var location = Bounds.Location;
				location.Offset(-offset.X, -offset.Y);
				location.X = Math.Max(0, location.X);
				location.Y = Math.Max(0, location.Y);
				var prevTop = ComponentTop;
				var prevLeft = ComponentLeft;

				var left = ComponentLeft;
				if (location.X != ConversionService.ToDisplayWidth(ComponentLeft))
				{
					if (!snapToGridIfNeeded)
					{
						left = ConversionService.DisplayXToDesignX(location.X, ComponentLeft.OriginalUnit);
					}
					else
					{
						left = ConversionService.XToRoundedDesignLength(location.X, ComponentLeft.OriginalUnit);
					}
				}

				var widthDelta = prevLeft - left;

				var top = ComponentTop;
				if (location.Y != ConversionService.ToDisplayHeight(ComponentTop))
				{
					if (!snapToGridIfNeeded)
					{
						top = ConversionService.DisplayYToDesignY(location.Y, ComponentLeft.OriginalUnit);
					}
					else
					{
						top = ConversionService.YToRoundedDesignLength(location.Y, ComponentTop.OriginalUnit);
					}
				}

				var heightDelta = prevTop - top;

				var width = ComponentWidth;
				var height = ComponentHeight;
				if (!IsParentGrid)
				{
					if (Bounds.Width != ConversionService.ToDisplayWidth(ComponentWidth))
					{
						if (!DesignerUtilities.ApproxEquals(widthDelta, PageReportModel.Length.Zero))
						{
							width = ComponentWidth + widthDelta;
						}
						else
						{
							if (!snapToGridIfNeeded)
							{
								// The right edge in pixels, less the composite offset, is
								// converted to a design X and the stored Left is subtracted to
								// give the width.
								width = ConversionService.DisplayXToDesignX(Bounds.Width + Bounds.Left - offset.X, ComponentWidth.OriginalUnit) - ComponentLeft;
							}
							else
							{
								width = ConversionService.XToRoundedDesignLength(Bounds.Width + Bounds.Left - offset.X, ComponentWidth.OriginalUnit) - ComponentLeft;
							}
						}
					}

					if (Bounds.Height != ConversionService.ToDisplayHeight(ComponentHeight))
					{
						if (!DesignerUtilities.ApproxEquals(heightDelta, PageReportModel.Length.Zero))
						{
							height = ComponentHeight + heightDelta;
						}
						else
						{
							if (!snapToGridIfNeeded)
							{
								// Likewise the bottom edge, less the offset, minus the stored Top
								// gives the height.
								height = ConversionService.DisplayYToDesignY(Bounds.Height + Bounds.Top - offset.Y, ComponentHeight.OriginalUnit) - ComponentTop;
							}
							else
							{
								height = ConversionService.YToRoundedDesignLength(Bounds.Height + Bounds.Top - offset.Y, ComponentHeight.OriginalUnit) - ComponentTop;
							}
						}
					}
				}

				var locationChanged = left != prevLeft || top != prevTop || left == _zeroLength || top == _zeroLength;
				var sizeChanged = width != ComponentWidth || height != ComponentHeight;

				if (DesignerUtilities.GreaterThenZero(heightDelta) || DesignerUtilities.GreaterThenZero(widthDelta))
				{
					if (locationChanged)
						SetShadowProperty("ComponentLocation", new DesignPoint(left, top));
					if (sizeChanged)
						SetShadowProperty("ComponentSize", DesignerUtilities.EnsureSize(new DesignSize(width, height)));
				}
				else
				{
					if (sizeChanged)
						SetShadowProperty("ComponentSize", DesignerUtilities.EnsureSize(new DesignSize(width, height)));
					if (locationChanged)
						SetShadowProperty("ComponentLocation", new DesignPoint(left, top));
				}
			}
			finally
			{
				_suppressOnSizeNotifications = false;
				SuppressValidation = false;
				EndTransaction();
			}
		}

		///<summary>
		/// Synchronizes the designer with component changes.
		///</summary>
		public override void SynchronizeWithDesigner()
		{
			// The public overload always takes the rounded, grid-adjusted path.
			SynchronizeWithDesigner(true);
		}

		/// <summary>
		/// Returns the pixel offset of this item inside a composite parent, or zero without one,
		/// and rewrites Bounds as a side effect. Every caller relies on the offset being removed
		/// from Bounds coordinates before converting them.
		/// </summary>
		internal Point GetBoundsOffset()
		{
			var composity = Parent as IReportItemCompositeDesigner;
			var offset = Point.Empty;
			if (composity != null)
				composity.GetDesignerPosition(ReportItem, out offset);

			// Each flag tests whether that control edge, less the offset, already equals the model
			// edge converted to pixels; a matching edge of Bounds is then reset from the control's
			// own Left, Right, Top or Bottom while the opposite edge stays.
			var left = Left - offset.X == ConversionService.ToDisplayWidth(ComponentLeft);
			var right = Right - offset.X == ConversionService.ToDisplayWidth(ComponentLeft + ComponentWidth);
			var top = Top - offset.Y == ConversionService.ToDisplayHeight(ComponentTop);
			var bottom = Bottom - offset.Y == ConversionService.ToDisplayHeight(ComponentTop + ComponentHeight);

			var rect = Bounds;
			if (left)
			{
				rect.Width = rect.Right - Left;
				rect.X = Left;
			}
			if (right)
			{
				rect.Width = Right - rect.Left;
			}
			if (top)
			{
				rect.Height = rect.Bottom - Top;
				rect.Y = Top;
			}
			if (bottom)
			{
				rect.Height = Bottom - rect.Top;
			}
			Bounds = rect;
			return offset;
		}

		/// <summary>
		/// Width is the rounded design X of the right edge, less the offset, minus the stored Left,
		/// then grid-adjusted. Example: a right edge at 3in with Left 1in gives 2in before
		/// adjustment.
		/// </summary>
		private PageReportModel.Length UpdateWidthFromDesigner(Point offset)
		{
			var width = ConversionService.XToRoundedDesignLength(Bounds.Width + Bounds.Left - offset.X, ComponentWidth.OriginalUnit) - ComponentLeft;
			width = ConversionService.AdjustToSnapToGridLength(width);
			return width;
		}

		/// <summary>
		/// Height is the rounded design Y of the bottom edge, less the offset, minus the stored
		/// Top, then grid-adjusted.
		/// </summary>
		private PageReportModel.Length UpdateHeightFromDesigner(Point offset)
		{
			var height = ConversionService.YToRoundedDesignLength(Bounds.Height + Bounds.Top - offset.Y, ComponentHeight.OriginalUnit) - ComponentTop;
			height = ConversionService.AdjustToSnapToGridLength(height);
			return height;
		}

		/// <summary>
		/// Snaps only the location to the grid; the size is untouched. Unlike the synchronize
		/// methods it opens no transaction.
		/// </summary>
		internal void DoAlignToGrid()
		{
			SuppressValidation = true;
			_suppressOnSizeNotifications = true;
			try
			{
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
			//adjust width and height according to rounded location
			var oldLocation = ComponentLocation;
			var oldSize = ComponentSize;

			// Aligns the top-left and bottom-right corners to the grid separately and sizes to the
			// gap between them, so both edges land on grid lines. Example with a 0.25in grid: Left
			// 0.3in and width 1in give Left 0.25in and right 1.25in, so width 1in.
			var newLocation = ConversionService.AlignToGrid(oldLocation);
			var rightBottom = ConversionService.AlignToGrid(new DesignPoint(oldLocation.Left + oldSize.Width, oldLocation.Top + oldSize.Height));
			var newSize = ConversionService.ResizeToGrid(new DesignSize(rightBottom.Left - newLocation.Left, rightBottom.Top - newLocation.Top));

			SuppressValidation = true;
			_suppressOnSizeNotifications = true;
			try
			{
				var props = new Dictionary<string, object>
										{
											{"ComponentLocation", newLocation},
											{"ComponentSize", newSize}
										};
				// Location and size are handed over together in one SetShadowProperties call
				// rather than as two separate writes.
				SetShadowProperties(props);
			}
			finally
			{
				_suppressOnSizeNotifications = false;
				SuppressValidation = false;
			}
		}

		/// <summary>
		/// Synchronizes the designer with component changes.
		/// </summary>
		public override void SynchronizeWithComponent()
		{
			// The public overload always syncs both location and size.
			SynchronizeWithComponent(true, true);
		}

		private void SynchronizeWithComponent(bool location, bool size)
		{
			// While an undo runs, only the requested parts are recorded in the pending flags;
			// OnUndone performs them once the undo is finished.
			if (UndoService != null && UndoService.UndoInProgress)
			{
				if (location)
					_locationSyncPending = true;
				if (size)
					_sizeSyncPending = true;
				return;
			}

			// The invalidated area is the union of the frame before and after the move, grown by
			// twice the selection frame and the fixed-size frame, so no stale outline remains.
			var rect = DesignerUtilities.GetOuterClientRectangle(this.ControlGlyph.ComponentDesigner as ReportComponentDesigner);
			var glyphRect = ControlGlyph.Bounds;
			rect = Rectangle.Union(rect, glyphRect);

			var controlRect = Bounds;

			// A composite parent positions its own children. Otherwise only the requested parts,
			// location or size, are converted from model lengths to pixels and applied to Bounds.
			var composite = Parent as IReportItemCompositeDesigner;
			if (composite != null)
			{
				composite.RePositionInContainer(ReportItem, location, size);
			}
			else
			{
				if (location)
					controlRect.Location = ConversionService.ToDisplayPoint(ComponentLeft, ComponentTop);

				if (size)
					controlRect.Size = ConversionService.ToDisplaySize(ComponentWidth, ComponentHeight);

				Bounds = controlRect;
			}
			rect = Rectangle.Union(rect, ControlGlyph.Bounds);
			rect.Inflate(ControlBodyGlyph.SelectionFrameSize.Width * 2, ControlBodyGlyph.SelectionFrameSize.Height * 2);
			rect.Size += FixedSizeGlyph.FixedSizeFrameSize;
			BehaviorService.Invalidate(rect);
		}

		#endregion

		#region Restrict location

		/// <summary>
		/// Clamps a location first at MaximalLocation and then at the minimum, so when both bounds
		/// conflict the minimum wins.
		/// </summary>
		internal virtual DesignPoint ValidateComponentLocation(DesignPoint location)
		{
			location = DesignerUtilities.RestrictAtMaxLocation(location, MaximalLocation);
			location = DesignerUtilities.RestrictAtMinLocation(location);
			return location;
		}

		#endregion

		#region Shadow properties

		internal void OnComponentChanged_TESTONLY(object sender, ComponentChangedEventArgs e)
		{
			OnComponentChanged(sender, e);
		}

		/// <summary>
		/// This method is invoked when one of the properties previously registered using the Register method
		/// changes.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">A <see cref="T:System.ComponentModel.Design.ComponentChangedEventArgs"/> that contains the event data.</param>
		protected override void OnComponentChanged(object sender, ComponentChangedEventArgs e)
		{
			// Handles three kinds of change: layout or z-order changes on this item, a rename of a
			// data set, and replacement of the data set collection. The base handler runs after
			// any of them unless a layout listener vetoes the change.
			if (e != null && ReferenceEquals(e.Component, Component) && e.Member != null)
			{
				bool synchSize = DesignerUtilities.GetSynchSize(e.Member);
				bool synchLocation = DesignerUtilities.GetSynchLocation(e.Member);

				if (synchSize || synchLocation)
				{
					// A change that affects both size and location is reported as a size change.
					var layoutChangeType = synchSize ? LayoutChangeType.ControlSize : LayoutChangeType.ControlLocation;

					// If a LayoutChanging listener cancels, the old value is written back through
					// the property descriptor and the control is resynced; the method then returns
					// without calling the base handler.
					if (!RaiseLayoutChanging(layoutChangeType, ComponentName, e.NewValue, e.OldValue))
					{
						var descriptor = e.Member as PropertyDescriptor;
						if (descriptor != null)
						{
							descriptor.SetValue(Component, e.OldValue);
							SynchronizeWithComponent(synchLocation, synchSize);
						}
						return;
					}

					var composite = Parent as IReportItemCompositeDesigner;

					// Accommodating children and moving peers only apply inside composite parents.

					if (composite != null && !SuppressValidation && DesignerUtilities.ShouldAccommodateChildren(Parent))
					{
						composite.SetBounds(new DesignPoint(ComponentLeft, ComponentTop), new DesignSize(ComponentWidth, ComponentHeight));
					}

					SynchronizeWithComponent(synchLocation, synchSize);

					var report = DesignerUtilities.GetReportDefinition(Component);
					// An item whose report names a master report counts as a subreport, and then
					// peers are not moved.
					var isSubReport = report != null && report.Report != null && !string.IsNullOrEmpty(report.Report.MasterReport);

					// When the size changes inside a composite with a child content placeholder,
					// peers are moved by the old-to-new difference; Width and Height changes are
					// made into full sizes using the other current dimension.
					if (composite != null && synchSize && DesignerUtilities.ContainsChildContentPlaceHolder(this) && !isSubReport)
					{
						if (e.Member.Name == "ComponentSize")
						{
							BehaviorService.MovePeers(this, (DesignSize)e.OldValue, (DesignSize)e.NewValue);
						}
						else if (e.Member.Name == "Width")
						{
							BehaviorService.MovePeers(this, new DesignSize((PageReportModel.Length)e.OldValue, ComponentHeight), new DesignSize((PageReportModel.Length)e.NewValue, ComponentHeight));
						}
						else if (e.Member.Name == "Height")
						{
							BehaviorService.MovePeers(this, new DesignSize(ComponentWidth, (PageReportModel.Length)e.OldValue), new DesignSize(ComponentWidth, (PageReportModel.Length)e.NewValue));
						}
					}

					RaiseLayoutChanged(layoutChangeType);
				}
				else if (e.Member.Name == "ZIndex")
				{
					if (!RaiseLayoutChanging(LayoutChangeType.ControlZOrder, ComponentName, e.NewValue, e.OldValue))
					{
						var descriptor = e.Member as PropertyDescriptor;
						if (descriptor != null)
						{
							descriptor.SetValue(Component, e.OldValue);
							SynchronizeWithComponent(false, false);
						}
						return;
					}

					// Z-order changes re-add the control to the parent: through the layout
					// container when the parent keeps a designer list, otherwise through the
					// WinForms Controls collection, where the control is then reordered below.
					var composite = Parent as IReportItemContainerDesigner;
					var container = Parent;
					if (container != null)
					{
						if (composite != null && composite.Designers != null)
						{
							composite.Designers.Remove(this);
							BehaviorService.AddToDefaultAdorner(this);
							composite.Designers.AddToLayoutContainer(this);
						}
						else
						{
							container.Controls.Remove(this);
							BehaviorService.AddToDefaultAdorner(this);
							container.Controls.Add(this);
							var set = false;

							// Scanning from the end, the control is moved to just after the first
							// sibling with ZIndex at least its own. Example: [A z5, B z2, this z3]
							// becomes [A, this, B]. With no such sibling and a non-zero ZIndex it
							// goes to index 0.
							for (var i = container.Controls.Count - 1; i >= 0; i--)
							{
								var designer = container.Controls[i] as ReportItemDesigner;

								if (designer != null && designer.ReportItem != null &&
									(!ReferenceEquals(designer, this) && designer.ReportItem.ZIndex >= ReportItem.ZIndex))
								{
									if (i < container.Controls.Count - 1)
									{
										container.Controls.SetChildIndex(this, i + 1);
									}
									set = true;
									break;
								}
							}

							if (!set && ReportItem.ZIndex != 0)
							{
								container.Controls.SetChildIndex(this, 0);
							}
						}
						BehaviorService.Invalidate(container.ControlGlyph.Bounds);
					}
					RaiseLayoutChanged(LayoutChangeType.ControlZOrder);
				}
			}
			else if (Component is PageReportModel.DataRegion && e != null && e.Component is PageReportModel.IDataSet && e.Member != null && e.Member.Name == "ComponentName")
			{
				// A data set rename updates DataSetName only when this data region used the old
				// name.
				if (((PageReportModel.DataRegion)Component).DataSetName == e.OldValue.ToString())
				{
					((PageReportModel.DataRegion)Component).DataSetName = e.NewValue.ToString();
				}
			}
			else if (Component is PageReportModel.DataRegion && e != null && e.OldValue is PageReportModel.DataSetCollection && e.NewValue is PageReportModel.DataSetCollection)
			{
				// When the data set collection is replaced and the data set this region names
				// existed before but not after, DataSetName is cleared; a name found in neither
				// collection is left as is.
				var oldCollection = e.OldValue as PageReportModel.DataSetCollection;
				var newCollection = e.NewValue as PageReportModel.DataSetCollection;
				var oldDataSet = oldCollection?.Cast<PageReportModel.IDataSet>().FirstOrDefault(ds => ds.Name == ((PageReportModel.DataRegion)Component).DataSetName);
				var newDataSet = newCollection?.Cast<PageReportModel.IDataSet>().FirstOrDefault(ds => ds.Name == ((PageReportModel.DataRegion)Component).DataSetName);
				if (oldDataSet != null && newDataSet == null)
				{
					((PageReportModel.DataRegion)Component).DataSetName = string.Empty;
				}
			}
			base.OnComponentChanged(sender, e);
		}

		#endregion

		#region Defaults for component sizes
		/// <summary>
		/// Returns the stored Height when defined. Otherwise: zero for lines and for items in table
		/// cells, matrices and tablixes; section height minus Top in the body or a page header or
		/// footer; and, for nested items, the parent's derived height minus Top, recursively.
		/// </summary>
		private static PageReportModel.Length DetermineComponentHeight(PageReportModel.ReportItem reportItem)
		{
			// Get zero length from culture service if it is not initialized yet.
			if (_zeroLength.IsUndefined)
			{
				var cultureService = GlobalServices.Instance.GetService(typeof(DesignerCultureService)) as DesignerCultureService;
				if (cultureService != null)
					_zeroLength = cultureService.ZeroLength;
			}

			if (reportItem == null)
				return _zeroLength;

			// Example: in a 5in body an item at Top 1in with an undefined Height derives 4in, and
			// an item at Top 1in inside that one derives 3in.
			if (!reportItem.Height.IsUndefined)
				return reportItem.Height;

			if (reportItem is PageReportModel.Line)
				return _zeroLength;

			if (reportItem.Parent is PageReportModel.Body)
				return ((PageReportModel.Body)(reportItem.Parent)).Height - reportItem.Top;

			if (reportItem.Parent is PageReportModel.PageHeaderFooter)
				return ((PageReportModel.PageHeaderFooter)(reportItem.Parent)).Height - reportItem.Top;

			if (reportItem.Parent is PageReportModel.TableCell || reportItem.Parent is PageReportModel.Matrix || reportItem.Parent is PageReportModel.Tablix)
				return _zeroLength;

			if (reportItem.Parent is PageReportModel.ReportItem)
			{
				var height = DetermineComponentHeight(reportItem.Parent as PageReportModel.ReportItem) - reportItem.Top;
				return height;
			}

			return reportItem.Height;
		}

		/// <summary>
		/// Mirrors DetermineComponentHeight, except body and page header or footer items use the
		/// width of the section found by GetReportSection, falling back to zero when none is found.
		/// </summary>
		private static PageReportModel.Length DeterminComponentWidth(PageReportModel.ReportItem reportItem)
		{
			// Get zero length from culture service if it is not initialized yet.
			if (_zeroLength.IsUndefined)
			{
				var cultureService = GlobalServices.Instance.GetService(typeof(DesignerCultureService)) as DesignerCultureService;
				if (cultureService != null)
					_zeroLength = cultureService.ZeroLength;
			}

			if (reportItem == null)
				return _zeroLength;

			if (!reportItem.Width.IsUndefined)
				return reportItem.Width;

			if (reportItem is PageReportModel.Line)
				return _zeroLength;

			if (reportItem.Parent is PageReportModel.Body || reportItem.Parent is PageReportModel.PageHeaderFooter)
			{
				var reportSection = DesignerUtilities.GetReportSection(reportItem);
				return reportSection == null ? _zeroLength : reportSection.Width - reportItem.Left;
			}

			if (reportItem.Parent is PageReportModel.TableCell || reportItem.Parent is PageReportModel.Matrix || reportItem.Parent is PageReportModel.Tablix)
				return _zeroLength;

			if (reportItem.Parent is PageReportModel.ReportItem)
			{
				var width = DeterminComponentWidth(reportItem.Parent as PageReportModel.ReportItem) - reportItem.Left;
				return width;
			}

			return reportItem.Width;
		}

		/// <summary>
		/// Gets the component the fixed size.
		/// </summary>
		/// <param name="fixedWidth">Width of the fixed.</param>
		/// <param name="fixedHeight">Height of the fixed.</param>
		/// <return>Returns the FixedSize</return>
		protected DesignSize GetComponentFixedSize(PageReportModel.Length fixedWidth, PageReportModel.Length fixedHeight)
		{
			// Undefined axes fall back to the item's stored Width or Height. An axis that is
			// exactly zero is replaced by that axis floored at the current ComponentSize; any
			// non-zero axis is returned as given. Example: width 0 with a 2in component gives 2in.
			if (fixedWidth.IsUndefined)
			{
				fixedWidth = ReportItem.Width;
			}
			if (fixedHeight.IsUndefined)
			{
				fixedHeight = ReportItem.Height;
			}

			var updatedFixedSize = new DesignSize(fixedWidth, fixedHeight);
			updatedFixedSize = DesignerUtilities.RestrictAtMinSize(updatedFixedSize, ComponentSize);

			return new DesignSize(
				 fixedWidth != PageReportModel.Length.Zero ? fixedWidth : updatedFixedSize.Width,
				 fixedHeight != PageReportModel.Length.Zero ? fixedHeight : updatedFixedSize.Height);
		}

		/// <summary>
		/// Copies properties of the Source report item to current.
		/// </summary>
		/// <param name="fromItem">The source object to copy data from.</param>
		public virtual void CopyReportItemProperties(PageReportModel.ReportItem fromItem)
		{
		}

		/// <summary>
		/// Called when <see cref="P:System.Windows.Forms.Control.Size"/> property changed.
		/// Raises the SizeChanged event.
		/// </summary>
		/// <param name="e">An <see cref="T:System.EventArgs"/> that contains the event data.</param>
		protected override void OnSizeChanged(EventArgs e)
		{
			// SizeChanged is not raised while the designer is writing size itself, so the base
			// handler does not react to the designer's own sync.
			if (!_suppressOnSizeNotifications)
				base.OnSizeChanged(e); // notify base about changes
		}

		/// <summary>
		/// Updates the position and frame size of the ControlGlyph.
		/// </summary>
		protected virtual void UpdateControlGlyph()
		{
			// Repaints the glyph area grown by twice the selection frame plus the fixed-size
			// frame, so the selection and fixed-size outlines are redrawn; nothing is moved.
			if (ReportItem == null || ControlGlyph == null)
				return;

			var rect = ControlGlyph.Bounds;
			rect.Inflate(ControlBodyGlyph.SelectionFrameSize.Width * 2, ControlBodyGlyph.SelectionFrameSize.Height * 2);
			rect.Size += FixedSizeGlyph.FixedSizeFrameSize;
			BehaviorService.Invalidate(rect);
		}
		#endregion

		#region Helpers

		internal SectionDesigner BodyDesigner
		{
			get
			{
				// Scans the host container for the first Body component and caches its designer.
				// Without a site or host, null is returned and the lookup is repeated on the next
				// read.
				if (_bodyDesigner == null)
				{
					if (Component != null)
					{
						if (Component.Site != null)
						{
							var host = Component.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
							if (host != null)
							{
								PageReportModel.Body body = null;
								foreach (var comp in host.Container.Components)
								{
									body = comp as PageReportModel.Body;
									if (body != null) break;
								}
								_bodyDesigner = host.GetDesigner(body) as SectionDesigner;
							}
						}
					}
				}
				return _bodyDesigner;
			}
		}

		internal bool ParentSectionIsBody
		{
			get
			{
				// Walks up from the parent until a SectionDesigner or the root designer is
				// reached, then checks whether that designer is a BodyDesigner.
				var _parent = Parent;
				while (_parent.Parent != null && !(_parent is SectionDesigner))
				{
					_parent = _parent.Parent;
				}
				return _parent is BodyDesigner;
			}
		}

		protected internal bool HasReportData
		{
			get
			{
				// True when the report has at least one data set and either a data source or a
				// shared data set reference on the first data set.
				var rep = GetReportDefinition().Report;

				return rep.DataSets.Count > 0 && (rep.DataSources.Count > 0 || rep.DataSets[0].SharedDataSet != null);
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether [suppress component location validation].
		/// </summary>
		/// <value><c>true</c> if [suppress component location validation]; otherwise, <c>false</c>.</value>
		internal bool SuppressComponentLocationValidation { get; set; }

		#endregion

		#region UI specific merged properties

		/// <summary>
		/// Gets the background image taking into account image source
		/// </summary>
		protected override PageReportModel.BackgroundImage BackgroundImage
		{
			get
			{
				// Uses the item's own background image when its source is not External and its
				// value, MIME type and repeat are all set directly. Otherwise it returns a copy of
				// the computed style's image, including inherited values, or null without a style
				// designer.
				if (ReportItem == null)
					return null;
				var bg = ReportItem.Style.BackgroundImage;
				if (bg.Source != PageReportModel.ImageSource.External && (!bg.Value.IsInheritedValue() && !bg.MIMEType.IsInheritedValue() && !bg.BackgroundRepeat.IsInheritedValue()))
					return bg;

				if (StyleDesigner != null)
				{
					var computedBgi = StyleDesigner.ComputedStyle.BackgroundImage;
					return new PageReportModel.BackgroundImage
					{
						Source = computedBgi.Source,
						Value = computedBgi.Value,
						MIMEType = computedBgi.MIMEType,
						BackgroundRepeat = computedBgi.BackgroundRepeat
					};
				}

				return null;
			}
		}

		/// <summary>
		/// Gets or sets the top left location of the <see cref="T:GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportItemDesigner"/>.
		/// </summary>
		[ShadowProperty("PropertyLocation", "PropertyLocationDescription")]
		[Category("Layout")]
		[DisplayName("Location")]
		protected virtual DesignPoint ComponentLocation
		{
			get
			{
				// An item whose glyph cannot be moved reports location zero and silently ignores
				// writes.
				if(ControlGlyph != null)
				{
					if (!ControlGlyph.Behavior.CanMoveGlyph(ControlGlyph))
						return new DesignPoint(new PageReportModel.Length("0in"), new PageReportModel.Length("0in"));
				}
				return new DesignPoint(ReportItem.Left, ReportItem.Top);
			}
			set
			{
				if(ControlGlyph != null)
				{
					if (!ControlGlyph.Behavior.CanMoveGlyph(ControlGlyph))
						return;
				}
				// Unless SuppressComponentLocationValidation is set, the location is capped at
				// MaximalLocation; no minimum is applied in this setter.
				if (!SuppressComponentLocationValidation) value = DesignerUtilities.RestrictAtMaxLocation(value, MaximalLocation);
				ReportItem.Left = value.Left;
				ReportItem.Top = value.Top;
			}
		}

		/// <summary>
		/// Gets or sets the size of the ReportItemDesigner.
		/// </summary>
		[ShadowProperty("PropertySize", "PropertySizeDescription")]
		[Category("Layout")]
		[DisplayName("Size")]
		protected virtual DesignSize ComponentSize
		{
			get
			{
				return new DesignSize(ComponentWidth, ComponentHeight);
			}
			set
			{
				// The size is bounded by MaximalSize and MinimalSize, and for container designers
				// also by the bounds their children need, before being stored.
				value = RestrictToMinMaxSize(value);
				ReportItem.Width = value.Width;
				ReportItem.Height = value.Height;
			}
		}

		internal DesignSize RestrictToMinMaxSize(DesignSize size)
		{
			DesignSize result = size;
			// The maximum is applied first and the minimum second, so MinimalSize wins when the
			// two conflict.
			result = DesignerUtilities.RestrictAtMaxSize(this, result, MaximalSize);
			result = DesignerUtilities.RestrictAtMinSize(result, MinimalSize);

			// The container check is skipped during undo so that restored sizes are not altered.
			if (this is IReportItemContainerDesigner && !UndoService.UndoInProgress)
			{
				result = DesignerUtilities.ValidateMinBounds(this as IReportItemContainerDesigner, result);
			}
			return result;
		}

		/// <summary>
		/// Gets or sets the component-declared name to associate with <see cref="T:GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportComponentDesigner"/>.
		/// </summary>
		[ShadowProperty("PropertyName", "PropertyNameDescription")]
		[Category("Design")]
		[DisplayName("Name")]
		[ParenthesizePropertyName(true)]
		protected internal virtual string ComponentName
		{
			get
			{
				// Returns the empty string for an unsited item rather than the model Name.
				if (ReportItem.Site == null)
					return string.Empty;
				return ReportItem.Site.Name;
			}
			set
			{
				// The setter does nothing without an item, site or designer host. It validates
				// through the name creation service when one is present and requires a valid CLR
				// identifier, throwing ArgumentException otherwise.
				if (ReportItem == null || ReportItem.Site == null || GetDesignerHost() == null) return;
				var nameCreationService = ReportItem.Site.GetService(typeof(INameCreationService)) as INameCreationService;
				if (nameCreationService != null)
				{
					nameCreationService.ValidateName(value);
				}
				if (!DesignerUtilities.IsValidCLRIdentifier(value))
				{
					throw new ArgumentException(string.Format(CommonResources.ErrorInvalidReportItemName, value));
				}

				var oldName = ReportItem.Site.Name;
				// A name that differs only in letter case is not rejected as a duplicate, even
				// when NameExists reports a match.
				if (string.Compare(oldName, value, false, CultureInfo.InvariantCulture) != 0)
				{
					if (DesignerUtilities.NameExists(nameCreationService, ReportItem.Site.Container, value, ReportItem) &&
						 string.Compare(oldName, value, true, CultureInfo.InvariantCulture) != 0)
					{
						throw new ArgumentException(string.Format(CommonResources.ErrorDuplicateName, value));
					}

					// OnRename runs before the site name changes. If the site does not take the
					// new name, HackSiteName is used and the rename notification is sent
					// explicitly.
					OnRename(oldName, value);
					ReportItem.Site.Name = value;
					if (ReportItem.Site.Name != value)
					{
						DesignerUtilities.HackSiteName(ReportItem.Site, value);
						NotificationService.OnComponentRename(ReportItem, oldName, value);
					}
				}
				// ReportItem.Name is set and the item reselected on every call, including when the
				// name is unchanged.
				ReportItem.Name = value;
				SelectionService.SetSelectedComponents(new[] { ReportItem }, SelectionTypes.Replace);
			}
		}

		/// <summary>
		/// Gets or sets the visibility for the <see cref="T:GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportItemDesigner"/>.
		/// </summary>
		[ShadowProperty("PropertyVisibility", "PropertyVisibilityDescription")]
		[Category("Appearance")]
		[DisplayName("Visibility")]
		protected DesignVisibility ComponentVisibility
		{
			get
			{
				// Reads and writes Hidden and ToggleItem on the model's Visibility object
				// directly.
				return new DesignVisibility(ReportItem.Visibility.Hidden, ReportItem.Visibility.ToggleItem);
			}
			set
			{
				ReportItem.Visibility.Hidden = value.Hidden;
				ReportItem.Visibility.ToggleItem = value.ToggleItem;
			}
		}
		#endregion

		#region IDesignerShadowProperty

		private void AddShadowProxies()
		{
			// A TextBox instance is passed where AddProperty needs a ReportItem to name the
			// member; the entries take display names and descriptions from resources.
			PageReportModel.ReportItem dummy = new PageReportModel.TextBox();
			//base class
			AddProperty(dummy, x => x.ToolTip,
							new DescriptionAttribute(CommonResources.PropertyToolTipDescription),
							new DisplayNameAttribute(CommonResources.PropertyToolTip));

			AddProperty(dummy, x => x.Bookmark,
							new DescriptionAttribute(CommonResources.PropertyBookmarkDescription),
							new DisplayNameAttribute(CommonResources.PropertyBookmark));

			AddProperty(dummy, x => x.Label,
							 new DescriptionAttribute(CommonResources.PropertyLabelDescription),
							 new DisplayNameAttribute(CommonResources.PropertyLabel));

			AddProperty(dummy, x => x.DataElementName,
							 Categories.Data,
							 new DescriptionAttribute(CommonResources.PropertyDataElementNameDescription),
							 new DisplayNameAttribute(CommonResources.PropertyDataElementName));

			AddProperty(dummy, x => x.DataElementOutput,
							 Categories.Data,
							 new DescriptionAttribute(CommonResources.PropertyDataElementOutputDescription),
							 new DisplayNameAttribute(CommonResources.PropertyDataElementOutput));

			// Parent is registered as read-only and not browsable, so it is not offered for
			// editing.
			AddProperty(dummy, x => x.Parent,
								 Categories.Layout,
								 ReadOnlyAttribute.Yes,
								 BrowsableAttribute.No,
								 new DescriptionAttribute(CommonResources.PropertyParentDescription),
								 new DisplayNameAttribute(CommonResources.PropertyParent));

			// LayerName is registered on the designer itself, with default "default" and the
			// shared layer name converter.
			AddProperty(this, x => x.LayerName,
				 Categories.Design,
				 new DefaultValueAttribute("default"),
				 LayerNameTypeConverterAttribute,
				 new DescriptionAttribute(CommonResources.PropertyLayerNameDescription),
				 new DisplayNameAttribute(CommonResources.PropertyLayerName));
		}

		/// <summary>
		/// Gets layer name of a component.
		/// </summary>
		public string LayerName
		{
			get
			{
				return ReportItem.LayerName;
			}
			set
			{
				// The selection is cleared first, then the layer is applied to the item and to
				// every nested report item of a container, at any depth.
				SelectionService.SetSelectedComponents(new IComponent[0]);
				ReportItem.LayerName = value;
				foreach (var reportItem in GetReportItems(ReportItem as PageReportModel.IReportComponentContainer))
				{
					reportItem.LayerName = value;
				}
			}
		}

		#endregion

		#region ReportItemActionList

		/// <summary>
		/// Supplies the action items: Design and Layout headers, the designer's shadow properties
		/// that belong to ReportItem, and the general actions, plus the grid commands declared
		/// below.
		/// </summary>
		private sealed class ReportItemActionList : DesignerActionList
		{
			private const string StandardCommandSetGuid = "5efc7975-14bc-11cf-9b2b-00aa00573819";

			private readonly ReportItemDesigner designer;

			public ReportItemActionList(ReportItemDesigner designer)
				: base(designer == null ? null : designer.Component)
			{
				// Throws ArgumentNullException for a null designer; the base constructor has
				// already received null by then.
				if (designer == null)
				{
					throw new ArgumentNullException("component");
				}

				this.designer = designer;
			}

			public override DesignerActionItemCollection GetSortedActionItems()
			{
				var coll = new DesignerActionItemCollection();

				coll.Add(new PlainActionItem("Design"));
				coll.Add(new PlainActionItem("Layout"));

				foreach (PropertyDescriptor pd in designer.ShadowProperties.PropertyDescriptors)
				{
					if (!IsDesignerProperty(pd, typeof(PageReportModel.ReportItem))) continue;

					// Properties declared on ReportItemDesigner are edited on the designer, all
					// others on the model item.
					coll.Add(new PropertyDescriptorActionItem(pd, pd.ComponentType == typeof(ReportItemDesigner) ? (IComponent)designer : designer.ReportItem));
				}

				var items = designer.GetGeneralActionList(this);
				foreach (var item in items)
					coll.Add(item);

				InferCommandItems(this, coll);
				return coll;
			}

			/// <summary>
			/// The snap command calls the public SynchronizeWithDesigner, which takes the rounded,
			/// grid-adjusted path, and then repaints the glyph frame.
			/// </summary>
			[UICommand(StandardCommandSetGuid, 40)]
			private CommandStatus OnSnapToGrid(ICollection paramsIn, out ICollection paramsOut)
			{
				paramsOut = null;

				designer.SynchronizeWithDesigner();
				designer.UpdateControlGlyph();
				return CommandStatus.NoError;
			}

			/// <summary>
			/// Aligns only the location to the grid, then repaints the glyph frame.
			/// </summary>
			[UICommand(StandardCommandSetGuid, 5)]
			private CommandStatus OnAlignToGrid(ICollection paramsIn, out ICollection paramsOut)
			{
				paramsOut = null;

				designer.DoAlignToGrid();
				designer.UpdateControlGlyph();
				return CommandStatus.NoError;
			}

			/// <summary>
			/// Aligns both corners to the grid through DoSizeToGrid, then repaints the glyph frame.
			/// </summary>
			[UICommand(StandardCommandSetGuid, 39)]
			private CommandStatus OnSizeToGrid(ICollection paramsIn, out ICollection paramsOut)
			{
				paramsOut = null;

				designer.DoSizeToGrid();
				designer.UpdateControlGlyph();
				return CommandStatus.NoError;
			}
		}
		#endregion

		#region LayerName
		/// <summary>
		/// Gets all nested report items of the container.
		/// </summary>
		private static IEnumerable<PageReportModel.ReportItem> GetReportItems(PageReportModel.IReportComponentContainer container)
		{
			// Yields depth-first, each report item before its own nested items; a null or
			// non-container argument yields nothing.
			if (container == null)
				yield break;

			foreach (var component in container.Components)
			{
				if (component is PageReportModel.ReportItem reportItem)
				{
					yield return reportItem;
				}
				foreach (var childItem in GetReportItems(component as PageReportModel.IReportComponentContainer))
				{
					yield return childItem;
				}
			}
		}

		/// <summary>
		/// Built once in the static constructor and shared by every instance's LayerName
		/// registration.
		/// </summary>
		private static readonly TypeConverterAttribute LayerNameTypeConverterAttribute;

		#endregion

		#region Actions

		/// <summary>
		/// Creates general action items.
		/// </summary>
		protected internal virtual System.Collections.Generic.List<DesignerActionItem> GetGeneralActionList(DesignerActionList designerActionList)
		{
			// The create-report-part command state is computed on each update from CanBeReportPart
			// and CheckCreateReportPartCommandEnabled, the latter also requiring that no part uses
			// the item's name.
			return new System.Collections.Generic.List<DesignerActionItem>
				{
					CreateDesignActionItem(designerActionList, "CreateReportPart", CommonResources.MenuCreateReportPart, new MenuCommandHandler(CreateReportPart), CommandGroupIds.ReportsUICommandsGroup, 374, new CommandStateUpdater(id => new CommandState(CanBeReportPart(), CheckCreateReportPartCommandEnabled(), false))),
				};
		}

		/// <summary>
		/// Creates the report part.
		/// </summary>
		protected internal CommandStatus CreateReportPart(ICollection paramsIn, out ICollection paramsOut)
		{
			// Returns UnsupportedCommand when the item cannot be a report part, and an execution
			// error carrying the message from CanCreateReportPart when its checks fail.
			paramsOut = null;
			if (!CanBeReportPart())
				return CommandStatus.UnsupportedCommand;

			string errorMessage;
			if (!CanCreateReportPart(out errorMessage))
				return CommandStatus.CreateExecutionError(errorMessage);

			try
			{
				PageReportModel.ReportPart part = AsReportPart();
				// If a part for the same item name already exists, paramsOut stays null and
				// NoError is still returned; an exception during conversion becomes an execution
				// error with its message.
				if (part != null && !ReportDesigner.Report.ReportParts.Any(p => p.ReportItemName == part.ReportItemName))
				{
					paramsOut = new[] { part };
				}
			}
			catch (Exception ex)
			{
				return CommandStatus.CreateExecutionError(ex.Message);
			}

			return CommandStatus.NoError;
		}

		/// <summary>
		/// Indicates whether current item can be placed as <see cref="PageReportModel.ReportPart"/>
		/// </summary>
		protected internal virtual bool CanBeReportPart()
		{
			// Only items placed directly in the body, in a report that can be a library, can
			// become report parts.
			return Parent is BodyDesigner && ReportDesigner.CanBeLibrary();
		}

		/// <summary>
		/// Converts current item to <see cref="PageReportModel.ReportPart"/>
		/// </summary>
		protected internal virtual PageReportModel.ReportPart AsReportPart()
		{
			return Tools.ReportPartUtils.ConvertReportItemToReportPart(ReportItem, ReportDesigner.Report.ReportParts);
		}

		private bool CheckCreateReportPartCommandEnabled()
		{
			return CanBeReportPart() && CheckItemNameForReportPart();
		}

		private bool CanCreateReportPart(out string errorMessage)
		{
			// Fails with a name message when an existing part already uses the item's name;
			// otherwise child designers are checked recursively.
			if (!CheckItemNameForReportPart())
			{
				errorMessage = Res.NotUniqueItemName;
				return false;
			}

			errorMessage = null;
			if (!HasChildren)
				return true;

			return CheckReportItemsForReportPart(Controls.Cast<ReportItemDesigner>(), out errorMessage);
		}

		/// <summary>
		/// Checks depth-first; the first failing designer, nested or direct, sets a message naming
		/// its component type and stops the scan.
		/// </summary>
		private bool CheckReportItemsForReportPart(IEnumerable<ReportItemDesigner> designers, out string errorMessage)
		{
			errorMessage = null;
			foreach (var designer in designers)
			{
				if (designer.HasChildren && !CheckReportItemsForReportPart(designer.Controls.Cast<ReportItemDesigner>(), out errorMessage))
					return false;

				if (!designer.IsAllowedInsideReportPart)
				{
					errorMessage = string.Format(Res.NotAllowedInsideReportPart, designer.Component.GetType().Name);
					return false;
				}
			}
			return true;
		}

		private bool CheckItemNameForReportPart()
		{
			// The name comparison is ordinal and case-sensitive, so a part named with different
			// casing does not block the item.
			return !ReportDesigner.Report.ReportParts.Any(p => string.Equals(p.ReportItemName, ReportItem.Name));
		}

		/// <summary>
		/// Creates a standard ActionItem which contains references to a handler for calculation state to be used by a UI.
		/// </summary>
		private DesignerActionItem CreateDesignActionItem(DesignerActionList actionList, string name, string displayName, MenuCommandHandler handler, Guid groupGuid, int commandId, CommandStateUpdater statusUpdater)
		{
			return new StatusAwareMethodItem(actionList, name, displayName, groupGuid, commandId, handler, statusUpdater);
		}

		/// <summary>
		/// Invoked when the report item is renamed.
		/// </summary>
		protected internal virtual void OnRename(string oldName, string newName)
		{
		}

		#endregion
		/// <summary>
		/// Evaluates the background color expression once per style change, using the computed
		/// style when the item's own color is inherited, and treats a zero alpha as transparent.
		/// </summary>
		internal bool IsTransparentItem()
		{
			if (!_styleChanged)
				return _isTransparent;

			// The flag is cleared before the checks, so with no evaluator or item the method
			// returns false now and the previous cached value on later calls until the style
			// changes again.
			_styleChanged = false;

			if (ExpressionEvaluatorService == null)
				return false;

			var ri = Component as PageReportModel.ReportItem;

			if (ri == null)
				return false;

			var colorExpression = ri.Style.BackgroundColor;

			if (colorExpression.IsInheritedValue() && StyleDesigner != null)
				colorExpression = StyleDesigner.ComputedStyle.BackgroundColor;

			var rawColor = Convert.ToString(ExpressionEvaluatorService.Evaluate(colorExpression));
			_isTransparent = DesignerUtilities.ColorFromString(rawColor).A == 0;

			return _isTransparent;
		}

		internal bool IsParentsTransparent()
		{
			// A direct child of the body gives true. Otherwise any non-transparent ancestor gives
			// false, reaching the body's child gives whether the body has a design background
			// image, and a chain without the body gives true.
			if (BodyDesigner == Parent)
				return true;

			var parent = Parent;

			while (parent != null)
			{
				if (!parent.IsTransparent)
					return false;

				if (BodyDesigner == parent.Parent)
					return BodyDesigner.DesignBackgroundImage != null;

				parent = parent.Parent;
			}

			return true;
		}

		/// <summary>
		/// Resolved from the site on first use; while the site or service is missing it stays null
		/// and the lookup is retried on each read.
		/// </summary>
		private IExpressionEvaluatorService ExpressionEvaluatorService
		{
			get
			{
				if (_expressionEvaluatorService == null)
				{
					if (Component != null)
						if (Component.Site != null)
							_expressionEvaluatorService = Component.Site.GetService(typeof(IExpressionEvaluatorService)) as IExpressionEvaluatorService;
				}
				return _expressionEvaluatorService;
			}
		}

		/// <summary>
		/// True if any given name is a registered shadow property; an empty list gives false.
		/// </summary>
		internal bool HasAny(params string[] propertyNames)
		{
			return propertyNames.Any(prop => ShadowProperties.Contains(prop));
		}

		#region Dispose

		private bool _isDisposed;

		/// <summary>
		/// Releases the unmanaged resources used by the <see cref="T:System.Windows.Forms.Control"/> and its child controls and optionally releases the managed resources.
		/// </summary>
		/// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
		protected override void Dispose(bool disposing)
		{
			// Repeated calls return at once, so the undo handler is detached only once; the base
			// dispose runs in finally even if detaching throws.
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

		#endregion
	}
}
