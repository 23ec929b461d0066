/*
 * Keeps a report item's model values (Left, Top, Width, Height, name, visibility, layer) and its
 * designer's on-screen Bounds in step, in both directions. Moves and resizes made in the UI go
 * through SynchronizeWithDesigner or SynchronizeGridUIWithDesigner. These turn display pixels into
 * design lengths, using snap lines, rounding or the grid, and write them through the
 * ComponentLocation and ComponentSize shadow properties inside a transaction. Model changes come
 * back through OnComponentChanged into SynchronizeWithComponent, which moves Bounds and repaints
 * the glyph area. While an undo runs, that sync is deferred through pending flags that the Undone
 * handler replays. The class also restricts fixed sizes for FPL reports, reorders siblings on
 * ZIndex changes, follows dataset renames and removals, builds the smart-tag action list and
 * report parts, and caches whether the item's background is transparent.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.SnapLines;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Utility;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Resources.Ddr;
using GrapeCity.ActiveReports.Design.Resources.Gallery;
using GrapeCity.ActiveReports.Design.Win.EditorUI;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.Win.TypeConverters;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.Enterprise.Data.Expressions;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DesignerActionItem = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionItem;
using DesignerActionItemCollection = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionItemCollection;
using DesignerActionList = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionList;
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
    /// <summary>
    /// Defines the design-time behavior for a <see cref="ReportItem"/>.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public abstract class ReportItemDesigner : ReportComponentDesigner
    {
        /// <summary>
        /// Created once in the static constructor, before any instance constructor runs, so
        /// AddShadowProxies can attach it to the LayerName shadow property.
        /// </summary>
        private static readonly TypeConverterAttribute LayerNameTypeConverterAttribute;
        /// <summary>
        /// Static and shared by every instance. It is filled lazily from
        /// DesignerCultureService.ZeroLength by DetermineComponentHeight and DeterminComponentWidth
        /// while it is still undefined. Both sync methods also compare against it, so an item
        /// sitting at zero on either axis always counts as having a changed location.
        /// </summary>
        private static Length _zeroLength;
        /// <summary>
        /// Created in Initialize (only when the item has a site) and rebuilt by Reinitialize. It
        /// stays null until then, and BackgroundImage and IsTransparentItem check for that.
        /// </summary>
        private StyleDesigner _styleDesigner;
        /// <summary>
        /// Lazy cache filled by the BodyDesigner property. It is stored only once a designer was
        /// actually found, so a failed lookup is retried on the next access.
        /// </summary>
        private SectionDesigner _bodyDesigner;
        /// <summary>
        /// Set, together with _sizeSyncPending, when SynchronizeWithComponent is called during an
        /// undo. OnUndone reads both flags, clears them and replays the sync once the undo has
        /// finished.
        /// </summary>
        private bool _locationSyncPending;
        private bool _sizeSyncPending;
        /// <summary>
        /// True only while this designer is itself writing location or size. During that window
        /// OnSizeChanged does not forward the event to the base class.
        /// </summary>
        private bool _suppressOnSizeNotifications;
        /// <summary>
        /// Makes Dispose idempotent. A second call returns before the base Dispose runs again.
        /// </summary>
        private bool _isDisposed;

        /// <summary>
        /// Initializes a new instance of the <see cref="ReportItemDesigner"/> class.
        /// </summary>
        protected ReportItemDesigner()
        {
            // Read by CheckReportItemsForReportPart on every descendant designer. A subclass can
            // clear it to block report part creation for any ancestor that contains it.
            IsAllowedInsideReportPart = true;
            // Runs in the constructor, before Initialize attaches a component. The ReportItem
            // properties are therefore registered against a new TextBox instance rather than
            // against ReportItem.
            AddShadowProxies();
            InitializeShadowProperties();
        }

        /// <summary>
        /// Initializes the designer with the specified component.
        /// </summary>
        /// <param name="component">The <see cref="IComponent" /> to associate with the designer.</param>
        public override void Initialize(IComponent component)
        {
            // The base call comes first because ReportItem and the services used below come from
            // the component it attaches.
            base.Initialize(component);

            // Without a site the designer stays partly set up: no style designer, no Undone
            // subscription, no action list and no name sync.
            if (ReportItem.Site is null)
                return;

            // The model name mirrors the site name. DataElementName is only defaulted to that name
            // when it is empty, so a value that is already set is kept.
            ReportItem.Name = ReportItem.Site.Name;
            if (string.IsNullOrEmpty(ReportItem.DataElementName))
                ReportItem.DataElementName = ReportItem.Name;
            // Initialize StyleDesigner
            _styleDesigner = new StyleDesigner(
                ReportItem, StyleProperties ?? new Styles[0], ReportItem is Line);
            // The virtual hook runs right after the style designer exists, so subclasses can
            // configure it before styles are registered.
            InitializeStyleDesigner();

            RegisterStyles(ReportItem);

            // Subscribes to UndoService.Undone, which lets OnUndone replay syncs that were
            // deferred during an undo. Dispose removes the subscription.
            AttachEvents();

            ActionLists.Add(new ReportItemActionList(this));

            // Forces the first IsTransparentItem call to evaluate the background color instead of
            // returning the default cached false.
            _styleChanged = true;
        }

        /// <summary>
        /// Rebuilds only the style state. Unlike Initialize it does not subscribe to events or add
        /// an action list, so calling it repeatedly adds no duplicate Undone handlers. It does
        /// assume ReportItem is available.
        /// </summary>
        internal void Reinitialize()
        {
            _styleDesigner = new StyleDesigner(ReportItem, StyleProperties ?? Array.Empty<Styles>(), ReportItem is Line);
            InitializeStyleDesigner();
            RegisterStyles(ReportItem);
            _styleChanged = true;
        }

        /// <summary>
        /// Smart-tag list for the item. It shows shadow properties under the Design and Layout
        /// headers, then the general commands, then the grid commands declared by the UICommand
        /// methods below.
        /// </summary>
        private sealed class ReportItemActionList : DesignerActionList
        {
            private readonly ReportItemDesigner designer;

            /// <summary>
            /// The null-conditional passes null to the base constructor instead of throwing a
            /// NullReferenceException there, so the explicit check below is what reports a null
            /// designer.
            /// </summary>
            public ReportItemActionList(ReportItemDesigner designer) : base(designer?.Component)
            {
                if (designer == null)
                    throw new ArgumentNullException("component");

                this.designer = designer;
            }

            public override DesignerActionItemCollection GetSortedActionItems()
            {
                // Create a new DesignerActionItemCollection.
                var items = new DesignerActionItemCollection();

                // The two headers are added first. The property items that follow are meant to be
                // grouped under them by their Category attributes.
                items.Add(new ActionHeaderItem("Design"));
                items.Add(new ActionHeaderItem("Layout"));

                // Each shadow property descriptor that IsDesignerProperty accepts for ReportItem
                // becomes a property item. Descriptors it rejects are left out of the smart tag.
                foreach (PropertyDescriptor property in designer.ShadowProperties.PropertyDescriptors)
                {
                    if (!IsDesignerProperty(property, typeof(ReportItem)))
                        continue;

                    // Only descriptors whose ComponentType is exactly ReportItemDesigner, such as
                    // LayerName, are bound to the designer. All others are read and written on the
                    // ReportItem.
                    items.Add(new PropertyActionItem(property,
                        property.ComponentType == typeof(ReportItemDesigner) ? designer : (IComponent)designer.ReportItem));
                }

                foreach (var item in designer.GetGeneralActionList(this))
                    items.Add(item);

                // InferCommandItems is handed this list and the collection last, after the
                // property items and the general action items have been added.
                InferCommandItems(this, items);

                return items;
            }

            /// <summary>
            /// Re-reads the current Bounds with synchLocation true, so position and size are
            /// rounded and then adjusted to the grid, and then repaints the glyph area. It always
            /// reports NoError and returns no output.
            /// </summary>
            [UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 40)]
            private CommandStatus OnSnapToGrid(ICollection paramsIn, out ICollection paramsOut)
            {
                paramsOut = null;
                designer.SynchronizeWithDesigner();
                designer.UpdateControlGlyph();
                return CommandStatus.NoError;
            }

            /// <summary>
            /// Moves only the location onto the grid and leaves the size unchanged, then repaints
            /// the glyph area.
            /// </summary>
            [UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 5)]
            private CommandStatus OnAlignToGrid(ICollection paramsIn, out ICollection paramsOut)
            {
                paramsOut = null;
                designer.DoAlignToGrid();
                designer.UpdateControlGlyph();
                return CommandStatus.NoError;
            }

            /// <summary>
            /// Aligns both the top-left and the bottom-right corners to the grid, then repaints.
            /// The size is therefore what changes to match the grid.
            /// </summary>
            [UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 39)]
            private CommandStatus OnSizeToGrid(ICollection paramsIn, out ICollection paramsOut)
            {
                paramsOut = null;
                designer.DoSizeToGrid();
                designer.UpdateControlGlyph();
                return CommandStatus.NoError;
            }
        }

        /// <summary>
        /// Null until Initialize has run for a sited item.
        /// </summary>
        internal override StyleDesigner StyleDesigner => _styleDesigner;

        /// <summary>
        /// Sets fixed size and validates it.
        /// </summary>
        /// <param name="fixedSize">Raw fixed size.</param>
        /// <returns>Restricted fixed size.</returns>
        protected DesignSize RestrictFixedSize(DesignSize fixedSize)
        {
            // Fixed size only applies to FPL reports whose parent is not a grid. Every other case
            // yields DesignSize.Empty.
            if (!Component.IsFplReport() || IsParentGrid)
                return DesignSize.Empty;
            // During an undo the position stored on the parent may be stale, so only the lower
            // bound (Empty) is applied. UpdateFixedSize then zeroes any dimension that the current
            // component size already covers.
            if (UndoService.UndoInProgress) // If we are undoing, comparison with the parent wouldn't make any sense.
                return UpdateFixedSize(fixedSize.RestrictAtMinSize(DesignSize.Empty), ComponentSize);
            var parentDesigner = Parent;
            if (parentDesigner != null && parentDesigner.MaximalSize != DesignSize.Empty)
            {
                // Page margins are subtracted only when the parent is a FixedPage. That makes the
                // position relative to the page's content area, which is the area MaximalSize
                // measures.
                var deltaTop = 0;
                var deltaLeft = 0;
                if (parentDesigner.Component is FixedPage && ReportDesigner != null)
                {
                    var margins = ReportDesigner.Margins;
                    deltaTop = ConversionService.ToDisplayHeight(margins.Top);
                    deltaLeft = ConversionService.ToDisplayWidth(margins.Left);
                }

                var pos =
                    ConversionService.ToDesignPoint(
                        new System.Drawing.Point(Left - deltaLeft, Top - deltaTop),
                        DesignerCultureService.DefaultLengthUnit);
                // The room left inside the parent is its maximal size minus this item's position.
                // For example, a parent maximal width of 5in with the item at left 3in leaves at
                // most 2in of fixed width.
                var maxComponentSize = new DesignSize(parentDesigner.MaximalSize.Width - pos.Left,
                    parentDesigner.MaximalSize.Height - pos.Top);
                var validatedFixedSize = fixedSize.RestrictAtMaxSize(maxComponentSize);
                // After the max restriction, an undefined or approximately zero dimension becomes
                // Length.Empty, meaning "no fixed size" on that axis.
                fixedSize =
                    new DesignSize((validatedFixedSize.Width.IsUndefined ||
                                    Component.ApproxEquals(validatedFixedSize.Width, Length.Zero))
                            ? Length.Empty
                            : validatedFixedSize.Width,
                        (validatedFixedSize.Height.IsUndefined ||
                         Component.ApproxEquals(validatedFixedSize.Height, Length.Zero))
                            ? Length.Empty
                            : validatedFixedSize.Height);
            }

            var controlSize = ConversionService.ToDesignSize(Size, DesignerCultureService.DefaultLengthUnit);
            // A fixed size smaller than the control is raised to the control's size. The checks
            // below then zero any dimension that does not exceed the control.
            fixedSize = fixedSize.RestrictAtMinSize(controlSize);

            // A fixed dimension is kept only when it is strictly larger than the control. With a
            // 2in wide control, a fixed width of 1.5in is raised to 2in and then zeroed, while 3in
            // stays 3in if the parent leaves room for it.
            if (fixedSize.Width.ApproxLessOrEquals(controlSize.Width))
                fixedSize = new DesignSize(DesignerCultureService.ZeroLength, fixedSize.Height);


            if (fixedSize.Height.ApproxLessOrEquals(controlSize.Height))
                fixedSize = new DesignSize(fixedSize.Width, DesignerCultureService.ZeroLength);

            return fixedSize;
        }

        /// <summary>
        /// Resets a <see cref="GrapeCity.ActiveReports.Design.DdrDesigner.Tools.DesignSize"/> structure which represents a fixed width and height of
        /// <see cref="T:GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportItemDesigner"/> to zero values if this fixed width and height become less or equals to 
        /// width and height of the <see cref="T:GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportItemDesigner">item</see> object.
        /// </summary>
        /// <param name="fixedSize">Fixed width and height.</param>
        /// <param name="componentSize">Width and height of the <see cref="T:GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportItemDesigner">item</see>.</param>
        /// <returns>Updated fixed width and height.</returns>
        protected DesignSize UpdateFixedSize(DesignSize fixedSize, DesignSize componentSize)
        {
            // Same guard as RestrictFixedSize: outside FPL reports, or inside a grid, there is no
            // fixed size.
            if (!Component.IsFplReport() || IsParentGrid)
                return DesignSize.Empty;

            // A dimension that the component already reaches or exceeds is cleared to ZeroLength.
            // For example, a 2in component with a 2in fixed width gets width 0, while a 3in fixed
            // width is kept.
            if (componentSize.Width.ApproxGreaterOrEquals(fixedSize.Width))
                fixedSize = new DesignSize(DesignerCultureService.ZeroLength, fixedSize.Height);

            if (componentSize.Height.ApproxGreaterOrEquals(fixedSize.Height))
                fixedSize = new DesignSize(fixedSize.Width, DesignerCultureService.ZeroLength);

            return fixedSize;
        }

        /// <summary>
        /// Invalidates the <see cref="T:GrapeCity.ActiveReports.Design.DdrDesigner.Tools.DesignSize"/> structure which represents the previous value of the fixed size.
        /// </summary>
        /// <param name="e">An instance of <see cref="T:System.ComponentModel.Design.ComponentChangedEventArgs"/> which provides member information on the event property.</param>
        /// <param name="component">The current component of the item.</param>
        protected void InvalidateFixedSizeArea(ComponentChangedEventArgs e, IComponent component = null)
        {
            // Ignores a null event, and also ignores a change to another component when a specific
            // component was passed as a filter.
            if (e is null || component is { } && !ReferenceEquals(e.Component, component))
                return;

            // Reacts either to a size-syncing member on an FPL report whose old value is a
            // DesignSize, or to the FixedSize member itself. Because && binds tighter than ||, the
            // FixedSize test stands on its own.
            if (e.Member.GetSynchSize() && Component.IsFplReport() && e.OldValue is DesignSize ||
                e.Member != null && e.Member.Name == "FixedSize")
            {
                var oldValue = (DesignSize)e.OldValue;
                var value = (DesignSize)e.NewValue;
                // Takes the larger of the old and new size on each axis, so the repainted area
                // covers both frames. For example, old 3x2 and new 2x4 give 3x4.
                var fixedSizeValue = new DesignSize(
                    oldValue.Width < value.Width ? value.Width : oldValue.Width,
                    oldValue.Height < value.Height ? value.Height : oldValue.Height);
                (Component as DataRegion).InvalidateOldFixedSizeBounds(fixedSizeValue, ControlGlyph, BehaviorService,
                    ConversionService);
                // After the data region has invalidated the old fixed-size bounds, the control
                // glyph itself is also repainted.
                BehaviorService.Invalidate(ControlGlyph.Bounds);
            }
        }

        #region Implementation of abstract members

        /// <summary>
        /// Gets the current location of the component in design units.
        /// </summary>
        protected internal virtual DesignPoint CurrentLocation
        {
            // Derives a design location from Bounds without writing it anywhere. GetBoundsOffset
            // may still adjust Bounds as a side effect.
            get
            {
                // The parent composite offset is removed so the location is relative to the
                // parent. Negative results are clamped to zero, so an item dragged to x = -5
                // reports left 0.
                var boundsOffset = GetBoundsOffset();
                System.Drawing.Point newBoundsLocation = Bounds.Location;
                newBoundsLocation.Offset(-boundsOffset.X, -boundsOffset.Y);
                newBoundsLocation.X = Math.Max(0, newBoundsLocation.X);
                newBoundsLocation.Y = Math.Max(0, newBoundsLocation.Y);

                var snappingService = (SnappingService)GetService(typeof(SnappingService));
                // When a snap line is active the pixel position is converted exactly, so the item
                // lands on the line. Otherwise it is rounded. Either way the item's original unit
                // is kept.
                Length newLeft = snappingService.IsSnappingToLine
                    ? ConversionService.DisplayXToDesignX(newBoundsLocation.X, ComponentLeft.OriginalUnit)
                    : ConversionService.XToRoundedDesignLength(newBoundsLocation.X, ComponentLeft.OriginalUnit);
                Length newTop = snappingService.IsSnappingToLine
                    ? ConversionService.DisplayYToDesignY(newBoundsLocation.Y, ComponentTop.OriginalUnit)
                    : ConversionService.YToRoundedDesignLength(newBoundsLocation.Y, ComponentTop.OriginalUnit);

                return new DesignPoint(newLeft, newTop);
            }
        }

        /// <summary>
        /// Called after the <see cref="StyleDesigner"/> is created.
        /// </summary>
        protected virtual void InitializeStyleDesigner()
        {
        }

        #endregion

        #region Event handling logic

        /// <summary>
        /// Subscribes only if an undo service exists. With none, the pending flags are never set
        /// either, because SynchronizeWithComponent checks the same service.
        /// </summary>
        private void AttachEvents()
        {
            if (UndoService != null)
                UndoService.Undone += OnUndone;
        }

        /// <summary>
        /// Counterpart of AttachEvents, called from Dispose so the undo service does not keep this
        /// designer alive.
        /// </summary>
        private void DetachEvents()
        {
            if (UndoService != null)
                UndoService.Undone -= OnUndone;
        }

        /// <summary>
        /// Called after any undo finishes. It replays only the parts of the sync that
        /// SynchronizeWithComponent deferred while the undo was in progress.
        /// </summary>
        protected virtual void OnUndone(object sender, EventArgs e)
        {
            if (!_locationSyncPending && !_sizeSyncPending)
                return;

            // Both flags are copied and cleared before the call, so a nested sync that hits
            // another undo in progress can set them again without the new request being lost.
            var locationPending = _locationSyncPending;
            var sizePending = _sizeSyncPending;
            _locationSyncPending = false;
            _sizeSyncPending = false;
            SynchronizeWithComponent(locationPending, sizePending);
        }

        protected override bool IsApplicable(string propertyName)
        {
            switch (propertyName)
            {
                // Page break and keep-together options are hidden for FPL reports and shown for
                // other reports. Every other property name is left to the base rule.
                case "PageBreakAtStart":
                case "PageBreakAtEnd":
                case "KeepTogether":
                    return !ReportItem.IsFplReport();

                default:
                    return base.IsApplicable(propertyName);
            }
        }

        #endregion Event handling logic

        /// <summary>
        /// False when there is no parent. Otherwise the parent decides whether this item overlaps a
        /// sibling.
        /// </summary>
        internal override bool IsOverlapped => Parent != null && Parent.IsItemOverlapped(ReportItem);

        /// <summary>
        /// Null when the component is not a ReportItem. Most members below dereference it without a
        /// check, so they need a ReportItem component.
        /// </summary>
        protected internal virtual ReportItem ReportItem => Component as ReportItem;

        /// <summary>
        /// Returns the top of the component.
        /// </summary>
        public override Length ComponentTop
           => ReportItem.Top;

        /// <summary>
        /// Returns the left of the component.
        /// </summary>
        public override Length ComponentLeft
            => ReportItem.Left;

        /// <summary>
        /// Returns the width of the component.
        /// </summary>
        public override Length ComponentWidth
        {
            get
            {
                // The getter has a side effect. A resolved, positive width that differs from the
                // model is written back into ReportItem.Width. For example, an undefined width in
                // a 6in section with Left 1in stores 5in. Zero, negative or undefined results are
                // returned but never stored.
                Length result = DeterminComponentWidth(ReportItem);
                if (ReportItem.Width != result && !result.IsUndefined && result > Length.Zero)
                    ReportItem.Width = result;
                return result;
            }
        }

        /// <summary>
        /// Returns the height of the component.
        /// </summary>
        public override Length ComponentHeight
        {
            get
            {
                // Same write-back rule as ComponentWidth. An undefined height in a 4in body with
                // Top 1in becomes 3in, and that value is stored in the model.
                Length result = DetermineComponentHeight(ReportItem);
                if (ReportItem.Height != result && !result.IsUndefined && result > Length.Zero)
                    ReportItem.Height = result;
                return result;
            }
        }

        /// <summary>
        /// Runs once per type load. It registers the culture service's default item size as the
        /// preferable size for ReportItemDesigner, which GetPreferableComponentSize later reads. If
        /// the service is missing, nothing is registered.
        /// </summary>
        static ReportItemDesigner()
        {
            LayerNameTypeConverterAttribute = new TypeConverterAttribute(typeof(LayerNameConverter));
            if (GlobalServices.Instance.GetService((typeof(DesignerCultureService))) is DesignerCultureService service)
                service.AddPreferableComponentSize(typeof(ReportItemDesigner), new DesignSize(
                    service.ReportItemDefaultWidth, service.ReportItemDefaultHeight));
        }

        /// <summary>
        /// Returns the preferable component size for the type.
        /// </summary>
        /// <returns> Type size. </returns>
        public DesignSize GetPreferableComponentSize() => DesignerCultureService.GetPreferableComponentSize(GetType());

        /// <summary>
        /// Returns the preferable component size for the type.
        /// </summary>
        /// <returns> Type size. </returns>
        protected internal DesignSize GetPreferableComponentSize(Type type) =>
            DesignerCultureService.GetPreferableComponentSize(type);

        /// <summary>
        /// Initializes the component's defaults.
        /// </summary>
        public virtual void InitializeComponentDefaults()
        {
        }

        /// <summary>
        /// Main UI-to-model path. It reads the control's Bounds and writes ComponentLocation and
        /// ComponentSize. synchLocation true means rounded values adjusted to the grid. False means
        /// an interactive drag, where active snap lines take priority.
        /// </summary>
        internal virtual void SynchronizeWithDesigner(bool synchLocation)
        {
            // The transaction wraps both shadow property writes. EndTransaction in the finally
            // block closes it even if a setter throws.
            StartTransaction();

            // SuppressValidation stops OnComponentChanged from asking the parent to accommodate
            // its children while these writes are in progress.
            SuppressValidation = true;
            _suppressOnSizeNotifications = true;
            try
            {
                // Calculate the current location
                var boundsOffset = GetBoundsOffset();
                System.Drawing.Point newBoundsLocation = Bounds.Location;
                newBoundsLocation.Offset(-boundsOffset.X, -boundsOffset.Y);
                newBoundsLocation.X = Math.Max(0, newBoundsLocation.X);
                newBoundsLocation.Y = Math.Max(0, newBoundsLocation.Y);

                Length curTop = ComponentTop;
                Length curLeft = ComponentLeft;
                Length newLeft = ComponentLeft;
                var snappingService =
                    Component.Site.GetService<SnappingService>("error");
                // The left is recomputed only when the pixel X differs from the model's left in
                // display units. Otherwise newLeft keeps the current value.
                if (newBoundsLocation.X != ConversionService.ToDisplayWidth(ComponentLeft))
                    if (!synchLocation)
                    {
                        // During a drag, a BoundLeft or BoundRight snap adds the snap point's
                        // OffsetLeft to the current left. Any other case converts the pixel
                        // exactly and then adjusts it to the grid.
                        if (snappingService.MoveResult.HorizontalSnapPoint != null &&
                            (snappingService.MoveResult.HorizontalSnapPoint.SnapLineType ==
                             SnapLineType.BoundLeft ||
                             snappingService.MoveResult.HorizontalSnapPoint.SnapLineType ==
                             SnapLineType.BoundRight))
                            newLeft = snappingService.MoveResult.HorizontalSnapPoint.OffsetLeft + newLeft;
                        else
                        {
                            newLeft = ConversionService.DisplayXToDesignX(newBoundsLocation.X,
                                ComponentLeft.OriginalUnit);
                            newLeft = ConversionService.AdjustToSnapToGridLength(newLeft);
                        }
                    }
                    else
                    {
                        newLeft =
                            ConversionService.XToRoundedDesignLength(newBoundsLocation.X, ComponentLeft.OriginalUnit);
                        newLeft = ConversionService.AdjustToSnapToGridLength(newLeft);
                    }

                // Positive when the left edge moved left. For example, a left of 2in moved to
                // 1.5in gives 0.5in, which is added to the width below so the right edge stays in
                // place.
                Length deltaX = curLeft - newLeft;
                Length newTop = ComponentTop;
                // Vertical counterpart of the horizontal step: BoundTop and BoundBottom snaps add
                // OffsetTop; otherwise the pixel Y is converted and adjusted to the grid.
                if (newBoundsLocation.Y != ConversionService.ToDisplayHeight(ComponentTop))
                    if (!synchLocation)
                    {
                        if (snappingService.MoveResult.VerticalSnapPoint != null &&
                            (snappingService.MoveResult.VerticalSnapPoint.SnapLineType ==
                                 SnapLineType.BoundTop ||
                             snappingService.MoveResult.VerticalSnapPoint.SnapLineType ==
                                 SnapLineType.BoundBottom))
                            newTop = snappingService.MoveResult.VerticalSnapPoint.OffsetTop + newTop;
                        else
                        {
                            newTop = ConversionService.DisplayYToDesignY(newBoundsLocation.Y,
                                ComponentLeft.OriginalUnit);
                            newTop = ConversionService.AdjustToSnapToGridLength(newTop);
                        }
                    }
                    else
                    {
                        newTop = ConversionService.YToRoundedDesignLength(newBoundsLocation.Y, ComponentTop.OriginalUnit);
                        newTop = ConversionService.AdjustToSnapToGridLength(newTop);
                    }

                // Positive when the top edge moved up. The height grows by this amount below.
                Length deltaY = curTop - newTop;

                Length newWidth = ComponentWidth;
                Length newHeight = ComponentHeight;

                // Inside a grid parent the size is never taken from the UI. Only the location can
                // change.
                if (!IsParentGrid)
                {
                    // When the left edge moved, the width absorbs the move: 3in + 0.5in gives
                    // 3.5in. Otherwise a drag snap point sets the width from its ComponentRight
                    // minus ComponentLeft, and in all remaining cases the width comes from the
                    // right edge in pixels.
                    if (Bounds.Width != ConversionService.ToDisplayWidth(ComponentWidth))
                    {
                        if (!deltaX.ApproxEquals(Length.Zero))
                            newWidth = ComponentWidth + deltaX;
                        else if (!synchLocation)
                        {
                            if (snappingService.MoveResult.HorizontalSnapPoint != null &&
                                !snappingService.MoveResult.HorizontalSnapPoint.IsEmpty)
                                newWidth =
                                    snappingService.MoveResult.HorizontalSnapPoint.ComponentRight -
                                    snappingService.MoveResult.HorizontalSnapPoint.ComponentLeft;
                            else
                                newWidth = UpdateWidthFromDesigner(boundsOffset);
                        }
                        else newWidth = UpdateWidthFromDesigner(boundsOffset);
                    }

                    // Same choice for height: a top-edge move changes the height by deltaY, a
                    // vertical snap point gives ComponentBottom minus ComponentTop, and otherwise
                    // the bottom edge in pixels decides.
                    if (Bounds.Height != ConversionService.ToDisplayHeight(ComponentHeight))
                    {
                        if (!deltaY.ApproxEquals(Length.Zero))
                            newHeight = ComponentHeight + deltaY;
                        else if (!synchLocation)
                        {
                            if (snappingService.MoveResult.VerticalSnapPoint != null &&
                                !snappingService.MoveResult.VerticalSnapPoint.IsEmpty)
                                newHeight =
                                    snappingService.MoveResult.VerticalSnapPoint.ComponentBottom -
                                    snappingService.MoveResult.VerticalSnapPoint.ComponentTop;
                            else
                                newHeight = UpdateHeightFromDesigner(boundsOffset);
                        }
                        else newHeight = UpdateHeightFromDesigner(boundsOffset);
                    }
                }

                // An item at zero on either axis always counts as moved, so its location is
                // written again even when the values did not change.
                var currentLocationChanged =
                    newLeft != curLeft || newTop != curTop || newLeft == _zeroLength ||
                    newTop == _zeroLength;
                var currentSizeChanged = newWidth != ComponentWidth || newHeight != ComponentHeight;

                // The order of the writes depends on the direction. When the item moved left or
                // up, the location is written before the size. Otherwise the size goes first. Each
                // setter applies its own restriction while the other value is still in its state
                // at that moment.
                if (deltaY.GreaterThenZero() || deltaX.GreaterThenZero())
                {
                    if (currentLocationChanged)
                        SetShadowProperty("ComponentLocation", new DesignPoint(newLeft, newTop));

                    if (currentSizeChanged)
                        SetShadowProperty("ComponentSize", new DesignSize(newWidth, newHeight).EnsureSize());
                }
                else
                {
                    if (currentSizeChanged)
                        SetShadowProperty("ComponentSize", new DesignSize(newWidth, newHeight).EnsureSize());

                    if (currentLocationChanged)
                        SetShadowProperty("ComponentLocation", new DesignPoint(newLeft, newTop));
                }
            }
            finally
            {
                // These resets run in finally, so a throwing setter cannot leave size
                // notifications or validation suppressed.
                _suppressOnSizeNotifications = false;
                SuppressValidation = false;
                EndTransaction();
            }
        }

        /// <summary>
        /// Variant of SynchronizeWithDesigner for grid UI. It uses no snap lines and no grid
        /// adjustment. snapToGridIfNeeded only chooses rounded conversion over exact conversion.
        /// </summary>
        protected void SynchronizeGridUIWithDesigner(bool snapToGridIfNeeded)
        {
            StartTransaction();

            SuppressValidation = true;
            _suppressOnSizeNotifications = true;
            try
            {
                // Calculate the current location
                System.Drawing.Point boundsOffset = GetBoundsOffset();
                System.Drawing.Point newBoundsLocation = Bounds.Location;
                newBoundsLocation.Offset(-boundsOffset.X, -boundsOffset.Y);
                newBoundsLocation.X = Math.Max(0, newBoundsLocation.X);
                newBoundsLocation.Y = Math.Max(0, newBoundsLocation.Y);

                Length curTop = ComponentTop;
                Length curLeft = ComponentLeft;
                Length newLeft = ComponentLeft;
                // The left is recomputed only when the pixel X no longer matches the model. It is
                // rounded when snapToGridIfNeeded is set and converted exactly otherwise.
                if (newBoundsLocation.X != ConversionService.ToDisplayWidth(ComponentLeft))
                    if (!snapToGridIfNeeded)
                    {
                        newLeft = ConversionService.DisplayXToDesignX(newBoundsLocation.X,
                            ComponentLeft.OriginalUnit);
                    }
                    else
                    {
                        newLeft =
                            ConversionService.XToRoundedDesignLength(newBoundsLocation.X, ComponentLeft.OriginalUnit);
                    }

                // As in SynchronizeWithDesigner, a positive deltaX means the left edge moved left,
                // and the width grows by that amount.
                Length deltaX = curLeft - newLeft;
                Length newTop = ComponentTop;
                if (newBoundsLocation.Y != ConversionService.ToDisplayHeight(ComponentTop))
                    if (!snapToGridIfNeeded)
                    {
                        newTop = ConversionService.DisplayYToDesignY(newBoundsLocation.Y, ComponentLeft.OriginalUnit);
                    }
                    else
                    {
                        newTop = ConversionService.YToRoundedDesignLength(newBoundsLocation.Y, ComponentTop.OriginalUnit);
                    }

                Length deltaY = curTop - newTop;

                Length newWidth = ComponentWidth;
                Length newHeight = ComponentHeight;

                if (!IsParentGrid)
                {
                    // With the left edge fixed, the width is the right edge in pixels converted to
                    // design units minus ComponentLeft. For example, Bounds.Left 110, Width 200
                    // and offset 10 give a right edge at 300 pixels.
                    if (Bounds.Width != ConversionService.ToDisplayWidth(ComponentWidth))
                    {
                        if (!deltaX.ApproxEquals(Length.Zero))
                        {
                            newWidth = ComponentWidth + deltaX;
                        }
                        else if (!snapToGridIfNeeded)
                        {
                            newWidth =
                                (ConversionService.DisplayXToDesignX(Bounds.Width + Bounds.Left - boundsOffset.X,
                                    ComponentWidth.OriginalUnit) - ComponentLeft);
                        }
                        else
                        {
                            newWidth =
                                (ConversionService.XToRoundedDesignLength(Bounds.Width + Bounds.Left - boundsOffset.X,
                                    ComponentWidth.OriginalUnit) - ComponentLeft);
                        }
                    }

                    // Vertical counterpart: a top-edge move changes the height by deltaY.
                    // Otherwise the height is taken from the bottom edge in pixels minus
                    // ComponentTop.
                    if (Bounds.Height != ConversionService.ToDisplayHeight(ComponentHeight))
                    {
                        if (!deltaY.ApproxEquals(Length.Zero))
                        {
                            newHeight = ComponentHeight + deltaY;
                        }
                        else if (!snapToGridIfNeeded)
                        {
                            newHeight =
                                (ConversionService.DisplayYToDesignY(Bounds.Height + Bounds.Top - boundsOffset.Y,
                                    ComponentHeight.OriginalUnit) - ComponentTop);
                        }
                        else
                        {
                            newHeight =
                                (ConversionService.YToRoundedDesignLength(Bounds.Height + Bounds.Top - boundsOffset.Y,
                                    ComponentHeight.OriginalUnit) - ComponentTop);
                        }
                    }
                }

                // Same rule as the other sync: an item at zero on either axis always has its
                // location rewritten.
                var currentLocationChanged =
                    newLeft != curLeft
                    || newTop != curTop
                    || newLeft == _zeroLength
                    || newTop == _zeroLength;
                var currentSizeChanged = newWidth != ComponentWidth || newHeight != ComponentHeight;

                // Same write order as SynchronizeWithDesigner: location first when the item moved
                // left or up, size first otherwise.
                if (deltaY.GreaterThenZero() || deltaX.GreaterThenZero())
                {
                    if (currentLocationChanged)
                        SetShadowProperty("ComponentLocation", new DesignPoint(newLeft, newTop));

                    if (currentSizeChanged)
                        SetShadowProperty("ComponentSize", new DesignSize(newWidth, newHeight).EnsureSize());
                }
                else
                {
                    if (currentSizeChanged)
                        SetShadowProperty("ComponentSize", new DesignSize(newWidth, newHeight).EnsureSize());

                    if (currentLocationChanged)
                        SetShadowProperty("ComponentLocation", new DesignPoint(newLeft, newTop));
                }
            }
            finally
            {
                // Always restored, and the transaction always ends, even if a setter throws.
                _suppressOnSizeNotifications = false;
                SuppressValidation = false;
                EndTransaction();
            }
        }

        /// <summary>
        /// Synchronizes the bounds of the control with the controlDesigner.
        /// </summary>
        public override void SynchronizeWithDesigner()
            => SynchronizeWithDesigner(synchLocation: true);

        #region Private helper methods

        /// <summary>
        /// Returns the parent composite designer's position for this item, or Point.Empty when the
        /// parent is not composite. Callers subtract it from Bounds. As a side effect Bounds is
        /// reassigned.
        /// </summary>
        internal Point GetBoundsOffset()
        {
            var parent = Parent as IReportItemCompositeDesigner;
            var parentBoundsOffset = Point.Empty;
            parent?.GetDesignerPosition(ReportItem, out parentBoundsOffset);

            // Each flag checks whether a control edge, less the parent offset, already matches the
            // model's edge in display units.
            var offsetLeft = Left - parentBoundsOffset.X == ConversionService.ToDisplayWidth(ComponentLeft);
            var offsetRight = Right - parentBoundsOffset.X ==
                              ConversionService.ToDisplayWidth(ComponentLeft + ComponentWidth);
            var offsetTop = Top - parentBoundsOffset.Y == ConversionService.ToDisplayHeight(ComponentTop);
            var offsetBottom = Bottom - parentBoundsOffset.Y ==
                               ConversionService.ToDisplayHeight(ComponentTop + ComponentHeight);

            var newBounds = Bounds;
            // For each matching edge, that side of Bounds is re-anchored to the control's edge.
            // Width or height is changed so the opposite side stays where it was.
            if (offsetLeft)
            {
                newBounds.Width = newBounds.Right - Left;
                newBounds.X = Left;
            }

            if (offsetRight)
                newBounds.Width = Right - newBounds.Left;

            if (offsetTop)
            {
                newBounds.Height = newBounds.Bottom - Top;
                newBounds.Y = Top;
            }

            if (offsetBottom)
                newBounds.Height = Bottom - newBounds.Top;

            // Bounds is always reassigned, even when no edge matched.
            Bounds = newBounds;

            return parentBoundsOffset;
        }

        /// <summary>
        /// The right edge in pixels (Bounds.Left + Bounds.Width, less the parent offset) is rounded
        /// to a design length, ComponentLeft is subtracted, and the result is adjusted to the grid.
        /// With 100 display units per inch, Left 100 and Width 200 give a 3in right edge, so a 1in
        /// left yields 2in.
        /// </summary>
        private Length UpdateWidthFromDesigner(Point boundsOffset)
        {
            Length newWidth = ConversionService.XToRoundedDesignLength(
                                  Bounds.Width + Bounds.Left - boundsOffset.X, ComponentWidth.OriginalUnit) -
                              ComponentLeft;
            newWidth = ConversionService.AdjustToSnapToGridLength(newWidth);
            return newWidth;
        }

        /// <summary>
        /// Vertical twin of UpdateWidthFromDesigner: the bottom edge in pixels minus ComponentTop,
        /// adjusted to the grid.
        /// </summary>
        private Length UpdateHeightFromDesigner(Point boundsOffset)
        {
            Length newHeight = ConversionService.YToRoundedDesignLength(
                                   Bounds.Height + Bounds.Top - boundsOffset.Y, ComponentHeight.OriginalUnit) -
                               ComponentTop;
            newHeight = ConversionService.AdjustToSnapToGridLength(newHeight);
            return newHeight;
        }

        /// <summary>
        /// Writes only the location and opens no transaction. Suppression is reset in finally.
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

        /// <summary>
        /// Aligns both corners independently and takes their difference as the new size. If
        /// AlignToGrid moves (0.3, 0.3) to (0.25, 0.25) and the corner (1.3, 1.3) to (1.25, 1.25),
        /// the size passed to ResizeToGrid is 1x1.
        /// </summary>
        internal void DoSizeToGrid()
        {
            DesignPoint location = ComponentLocation;
            DesignSize size = ComponentSize;

            DesignPoint newLocation = ConversionService.AlignToGrid(location);

            DesignPoint newRightPosition =
                ConversionService.AlignToGrid(new DesignPoint(location.Left + size.Width, location.Top + size.Height));
            DesignSize newSize =
                ConversionService.ResizeToGrid(
                    new DesignSize(newRightPosition.Left - newLocation.Left, newRightPosition.Top - newLocation.Top));
            SuppressValidation = true;
            _suppressOnSizeNotifications = true;
            try
            {
                // Both values go through one SetShadowProperties call instead of two separate
                // writes.
                SetShadowProperties(new Dictionary<string, object>()
                    {{"ComponentLocation", newLocation}, {"ComponentSize", newSize}});
            }
            finally
            {
                _suppressOnSizeNotifications = false;
                SuppressValidation = false;
            }
        }
        #endregion

        /// <summary>
        /// Synchronizes the controlDesigner with the Component.
        /// </summary>
        public override void SynchronizeWithComponent() => SynchronizeWithComponent(syncLocation: true, syncSize: true);

        /// <summary>
        /// Model-to-UI path. It places the control from the model, or lets a composite parent place
        /// it, and then repaints both the old and the new area.
        /// </summary>
        private void SynchronizeWithComponent(bool syncLocation, bool syncSize)
        {
            // During an undo, model values may be partly restored, so the request is only
            // recorded. OnUndone replays it after the undo finishes.
            if (UndoService != null && UndoService.UndoInProgress)
            {
                if (syncLocation)
                    _locationSyncPending = true;

                if (syncSize)
                    _sizeSyncPending = true;
                return;
            }

            // The old glyph area is captured before the move, so the space the item leaves is
            // repainted too.
            Rectangle parentBounds = ((ControlGlyph.ComponentDesigner as ReportComponentDesigner).GetOuterClientRectangle());
            Rectangle bounds = ControlGlyph.Bounds;
            parentBounds = Rectangle.Union(parentBounds, bounds);

            Rectangle b = Bounds;

            // Grids and cell ranges place their own children. Only a non-composite parent lets
            // this designer set Bounds directly.
            if (Parent is IReportItemCompositeDesigner parent)
            {
                // Set location for all designers (grids and ranges of cells).
                parent.RePositionInContainer(ReportItem, syncLocation, syncSize);
            }
            else
            {
                if (syncLocation)
                    b.Location = ConversionService.ToDisplayPoint(ComponentLeft, ComponentTop);
                if (syncSize)
                    b.Size = ConversionService.ToDisplaySize(ComponentWidth, ComponentHeight);
                Bounds = b;
            }

            // The union of the old and new areas is grown by twice the selection frame and the
            // fixed-size frame, so the adornments drawn around the glyph are also repainted.
            parentBounds = Rectangle.Union(parentBounds, ControlGlyph.Bounds);
            parentBounds.Inflate(ControlBodyGlyph.SelectionFrameSize.Width * 2,
                ControlBodyGlyph.SelectionFrameSize.Height * 2);
            parentBounds.Size += FixedSizeGlyph.FixedSizeFrameSize;
            BehaviorService.Invalidate(parentBounds);
        }

        /// <summary>
        /// Clamps to MaximalLocation first and then to the minimum location. When the two conflict,
        /// the minimum wins.
        /// </summary>
        internal virtual DesignPoint ValidateComponentLocation(DesignPoint value)
        {
            value = value.RestrictAtMaxLocation(MaximalLocation);
            value = value.RestrictAtMinLocation();
            return value;
        }

        /// <summary>
        /// Internal entry point that forwards straight to OnComponentChanged.
        /// </summary>
        internal void OnComponentChanged_TESTONLY(object sender, ComponentChangedEventArgs e)
            => OnComponentChanged(sender, e);

        protected override void OnComponentChanged(object sender, ComponentChangedEventArgs e)
        {
            // Only member changes on this designer's own component are handled here. Dataset
            // changes on other components are handled in the branches below.
            if (e != null && e.Component == Component && e.Member != null) //PropertyDescriptor
            {
                bool changesSize = e.Member.GetSynchSize();
                bool changesLocation = e.Member.GetSynchLocation();
                if (changesSize || changesLocation)
                {
                    // When a member syncs both size and location, it is reported as a size change.
                    var changedType = changesSize
                        ? LayoutChangeType.ControlSize
                        : LayoutChangeType.ControlLocation;
                    // A listener can veto the layout change. The old value is then written back
                    // through the descriptor, the control is re-synced, and the base handler is
                    // skipped.
                    if (!RaiseLayoutChanging(changedType, ComponentName, e.NewValue, e.OldValue))
                    {
                        if (e.Member is PropertyDescriptor { } property)
                        {
                            property.SetValue(Component, e.OldValue);
                            SynchronizeWithComponent(changesLocation, changesSize);
                        }

                        return;
                    }

                    // Only a composite parent continues past this point. With any other parent the
                    // method returns without re-syncing, raising LayoutChanged or calling the base
                    // handler.
                    IReportItemCompositeDesigner parent = Parent as IReportItemCompositeDesigner;
                    if (parent == null)
                        return;
                    // Skipped while a designer-side sync is writing values (SuppressValidation),
                    // so the parent grows to fit only after direct model edits.
                    if (!SuppressValidation && Parent.ShouldAccommodateChildren())
                        parent.SetBounds(new DesignPoint(ComponentLeft, ComponentTop),
                            new DesignSize(ComponentWidth, ComponentHeight));
                    SynchronizeWithComponent(changesLocation, changesSize);
                    // A report with a MasterReport set counts as a subreport here. Peers are not
                    // moved inside it.
                    var reportDefinition = Component.GetReportDefinition();
                    var isSubReport = reportDefinition != null
                                      && !string.IsNullOrEmpty(reportDefinition.Report?.MasterReport);
                    // Moves peers only when the item contains a child content placeholder. A
                    // single Width or Height change is turned into a full size using the current
                    // other dimension.
                    if (changesSize && DesignerHelper.ContainsChildContentPlaceHolder(this) && !isSubReport)
                    {
                        if (e.Member.Name == "ComponentSize")
                            BehaviorService.MovePeers(this, (DesignSize)e.OldValue, (DesignSize)e.NewValue);
                        else if (e.Member.Name == nameof(Width))
                            BehaviorService.MovePeers(this, new DesignSize((Length)e.OldValue, ComponentHeight),
                                new DesignSize((Length)e.NewValue, ComponentHeight));
                        else if (e.Member.Name == nameof(Height))
                            BehaviorService.MovePeers(this, new DesignSize(ComponentWidth, (Length)e.OldValue),
                                new DesignSize(ComponentWidth, (Length)e.NewValue));
                    }

                    RaiseLayoutChanged(changedType);
                }

                else if (e.Member.Name == nameof(ReportItem.ZIndex))
                {
                    // A ZIndex veto restores the old value and repaints without moving or resizing
                    // anything.
                    if (!RaiseLayoutChanging(LayoutChangeType.ControlZOrder, ComponentName, e.NewValue, e.OldValue))
                    {
                        if (e.Member is PropertyDescriptor property)
                        {
                            property.SetValue(Component, e.OldValue);
                            SynchronizeWithComponent(syncLocation: false, syncSize: false);
                        }

                        return;
                    }

                    //Update order of elements
                    var container = Parent as IReportItemContainerDesigner;
                    var parentDesigner = Parent;
                    if (parentDesigner != null)
                    {
                        // A container with its own designer list re-adds this designer through
                        // AddToLayoutContainer. Otherwise the control is re-added to the end of
                        // the parent's Controls and then moved to its place.
                        if (container?.Designers != null)
                        {
                            container.Designers.Remove(this);
                            BehaviorService.AddToDefaultAdorner(this);
                            container.Designers.AddToLayoutContainer(this);
                        }
                        else
                        {
                            parentDesigner.Controls.Remove(this);
                            BehaviorService.AddToDefaultAdorner(this);
                            parentDesigner.Controls.Add(this);
                            bool found = false;
                            // Scans from the last control toward the first for a sibling with a
                            // ZIndex greater than or equal to this one, then places this control
                            // right after it. For example, siblings at 0 (ZIndex 1) and 1 (ZIndex
                            // 3), with this one (ZIndex 2) appended at 2: the scan stops at index
                            // 1 and sets index 2.
                            for (int i = parentDesigner.Controls.Count - 1; i >= 0; i--)
                            {
                                var childDesigner = parentDesigner.Controls[i] as ReportItemDesigner;
                                if (childDesigner == null || childDesigner.ReportItem == null || childDesigner == container || childDesigner == this)
                                    continue;
                                if (childDesigner.ReportItem.ZIndex >= ReportItem.ZIndex)
                                {
                                    if (i < parentDesigner.Controls.Count - 1)
                                        parentDesigner.Controls.SetChildIndex(this, i + 1);
                                    found = true;
                                    break;
                                }
                            }

                            // When no such sibling exists and ZIndex is not 0, this control moves
                            // to index 0.
                            if (!found && ReportItem.ZIndex != 0)
                                parentDesigner.Controls.SetChildIndex(this, 0);
                        }

                        BehaviorService.Invalidate(parentDesigner.ControlGlyph.Bounds);
                    }

                    RaiseLayoutChanged(LayoutChangeType.ControlZOrder);
                }
            }

            // OnComponentRename.
            else if (Component is DataRegion && e != null && e.Component is IDataSet && e.Member != null &&
                     e.Member.Name == "ComponentName")
            {
                if (((DataRegion)Component).DataSetName == e.OldValue.ToString())
                    ((DataRegion)Component).DataSetName = e.NewValue.ToString();
            }
            // OnComponentRemove.
            else if (Component is DataRegion && e != null && e.OldValue is DataSetCollection && e.NewValue is DataSetCollection)
            {
                DataSetCollection newSets = e.OldValue as DataSetCollection;
                DataSetCollection existingSets = e.NewValue as DataSetCollection;
                IDataSet newDataSet = newSets.Cast<IDataSet>().FirstOrDefault(a => ((DataRegion)Component).DataSetName == a.Name);
                IDataSet existingDataSet = existingSets.Cast<IDataSet>().FirstOrDefault(a => ((DataRegion)Component).DataSetName == a.Name);
                if (newDataSet != null && existingDataSet == null)
                    (Component as DataRegion).DataSetName = string.Empty;
            }
            // Reached by every path that did not return early, including changes to members that
            // are not layout-related.
            base.OnComponentChanged(sender, e);
        }

        /// <summary>
        /// Resolves an undefined height from the container. Body and PageHeaderFooter give the
        /// parent height minus Top. A parent ReportItem is resolved recursively, so a child at Top
        /// 0.5in in a 3in resolved rectangle gets 2.5in. Lines and table or matrix children get
        /// zero. Any other parent leaves the height undefined.
        /// </summary>
        private static Length DetermineComponentHeight(ReportItem item)
        {
            // The static zero length is filled on first use, and only if the culture service is
            // registered.
            if (_zeroLength.IsUndefined)
                if (GlobalServices.Instance.GetService(typeof(DesignerCultureService)) is DesignerCultureService service)
                    _zeroLength = service.ZeroLength;

            if (item == null)
                return _zeroLength;

            if (item.Height.IsUndefined)
            {
                if (item is Line)
                    return _zeroLength;

                if (item.Parent is Body)
                    return (item.Parent as Body).Height - item.Top;

                if (item.Parent is PageHeaderFooter)
                    return (item.Parent as PageHeaderFooter).Height - item.Top;

                if (item.Parent is TableCell || item.Parent is Matrix || item.Parent is Tablix)
                    return _zeroLength;

                if (item.Parent is ReportItem)
                {
                    Length result = DetermineComponentHeight(item.Parent as ReportItem) - item.Top;
                    return result;
                }
            }

            return item.Height;
        }

        /// <summary>
        /// Width counterpart of DetermineComponentHeight. Body and PageHeaderFooter use the report
        /// section's width minus Left, and a missing section yields zero.
        /// </summary>
        private static Length DeterminComponentWidth(ReportItem item)
        {
            if (_zeroLength.IsUndefined)
                if (GlobalServices.Instance.GetService(typeof(DesignerCultureService)) is DesignerCultureService service)
                    _zeroLength = service.ZeroLength;

            if (item == null)
                return _zeroLength;

            if (item.Width.IsUndefined)
            {
                if (item is Line)
                    return _zeroLength;

                if (item.Parent is Body || item.Parent is PageHeaderFooter)
                {
                    var section = item.GetReportSection();
                    if (section == null)
                        return _zeroLength;
                    return section.Width - item.Left;
                }

                if (item.Parent is TableCell || item.Parent is Matrix || item.Parent is Tablix)
                    return _zeroLength;

                if (item.Parent is ReportItem)
                {
                    Length result = DeterminComponentWidth(item.Parent as ReportItem) - item.Left;
                    return result;
                }
            }

            return item.Width;
        }

        /// <summary>
        /// Gets <see cref="GrapeCity.ActiveReports.PageReportModel.Length"/> structures which represent a fixed width and height of the <see cref="T:GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportItemDesigner">item</see> object.
        /// </summary>
        /// <param name="fixedWidth">Fixed width of the <see cref="T:GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportItemDesigner">item</see>.</param>
        /// <param name="fixedHeight">Fixed height of the <see cref="T:GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportItemDesigner">item</see>.</param>
        /// <returns>Component size.</returns>
        protected DesignSize GetComponentFixedSize(Length fixedWidth, Length fixedHeight)
        {
            // Undefined inputs fall back to the item's own width or height. Only the inputs that
            // are exactly zero take the value raised to at least ComponentSize. For example, a
            // fixed width of 0 with a 2in component gives 2in, while 1in stays 1in.
            if (fixedWidth.IsUndefined)
                fixedWidth = ReportItem.Width;

            if (fixedHeight.IsUndefined)
                fixedHeight = ReportItem.Height;

            DesignSize fixedSize = new DesignSize(fixedWidth, fixedHeight);
            fixedSize = fixedSize.RestrictAtMinSize(ComponentSize);

            return new DesignSize(
                fixedWidth != Length.Zero ? fixedWidth : fixedSize.Width,
                fixedHeight != Length.Zero ? fixedHeight : fixedSize.Height);
        }

        /// <summary>
        /// Empty hook for subclasses that copy type-specific properties from another item.
        /// </summary>
        public virtual void CopyReportItemProperties(ReportItem fromItem)
        {
        }

        /// <summary>
        /// Size changes caused by this designer's own writes are not passed to the base class.
        /// </summary>
        protected override void OnSizeChanged(EventArgs e)
        {
            if (!_suppressOnSizeNotifications)
                base.OnSizeChanged(e);
        }

        /// <summary>
        /// Repaints the same enlarged glyph area as SynchronizeWithComponent, without moving
        /// anything. The grid commands call it after their changes.
        /// </summary>
        protected virtual void UpdateControlGlyph()
        {
            if (ReportItem == null || ControlGlyph == null)
                return;

            System.Drawing.Rectangle controlGlyphBounds = ControlGlyph.Bounds;
            controlGlyphBounds.Inflate(ControlBodyGlyph.SelectionFrameSize.Width * 2,
                ControlBodyGlyph.SelectionFrameSize.Height * 2);
            controlGlyphBounds.Size += FixedSizeGlyph.FixedSizeFrameSize;
            BehaviorService.Invalidate(controlGlyphBounds);
        }

        internal SectionDesigner BodyDesigner
        {
            get
            {
                // Finds the first Body among the designer host's components and caches its
                // SectionDesigner.
                if (_bodyDesigner is null)
                {
                    if (Component != null)
                        if (Component.Site != null)
                            if (Component.Site.GetService(typeof(IDesignerHost)) is IDesignerHost service)
                            {
                                Body body = null;
                                foreach (var item in service.Container.Components)
                                {
                                    body = item as Body;
                                    if (body != null)
                                        break;
                                }
                                _bodyDesigner = (service.GetDesigner(body) as SectionDesigner);
                            }
                }
                return _bodyDesigner;
            }
        }

        /// <summary>
        /// Walks up from the parent until it reaches a SectionDesigner or the root, then reports
        /// whether that section is the body.
        /// </summary>
        internal bool ParentSectionIsBody
        {
            get
            {
                ReportComponentDesigner section = this.Parent;
                while (section.Parent != null && !(section is SectionDesigner))
                {
                    section = section.Parent;
                }
                return section is BodyDesigner;
            }
        }
        /// <summary>
        /// True when the report has at least one dataset and either has a data source or its first
        /// dataset references a shared dataset. One dataset, no data sources and a set
        /// SharedDataSet give true.
        /// </summary>
        internal protected bool HasReportData
        {
            get
            {
                var report = GetReportDefinition().Report;
                return report.DataSets.Count > 0 && (report.DataSources.Count > 0 || report.DataSets[0].SharedDataSet != null);
            }
        }

        /// <summary>
        /// The item's own background image is used when its source is not External and its value,
        /// MIME type and repeat are all set on the item itself. Otherwise the computed style's four
        /// fields are copied into a new instance.
        /// </summary>
        protected override global::GrapeCity.ActiveReports.PageReportModel.BackgroundImage BackgroundImage
        {
            get
            {
                if (ReportItem == null)
                    return null;
                var ret = ReportItem.Style.BackgroundImage;
                if (ret.Source != ImageSource.External &&
                    !ret.Value.IsInheritedValue() && !ret.MIMEType.IsInheritedValue() && !ret.BackgroundRepeat.IsInheritedValue())
                    return ret;
                if (StyleDesigner != null)
                {
                    var original = StyleDesigner.ComputedStyle.BackgroundImage;
                    return new BackgroundImage { Source = original.Source, Value = original.Value, MIMEType = original.MIMEType, BackgroundRepeat = original.BackgroundRepeat };
                }

                return null;
            }
        }

        #region Implementation of shadow properties

        /// <summary>
        /// Gets or sets the component location.
        /// </summary>
        [ShadowProperty("PropertyLocation", "PropertyLocationDescription")]
        [Category("Layout")]
        [DisplayName("Location")]
        protected virtual DesignPoint ComponentLocation
        {
            // When the glyph behavior does not allow moving, the location reads as 0in, 0in and
            // writes are ignored.
            get
            {
                if (ControlGlyph != null)
                    if (!ControlGlyph.Behavior.CanMoveGlyph(ControlGlyph))
                        return new DesignPoint(new Length("0in"), new Length("0in"));
                return new DesignPoint(ReportItem.Left, ReportItem.Top);
            }
            set
            {
                if (ControlGlyph != null)
                    if (!ControlGlyph.Behavior.CanMoveGlyph(ControlGlyph))
                        return;
                // Only the maximum is enforced here. ValidateComponentLocation is the path that
                // also applies the minimum.
                if (!SuppressComponentLocationValidation)
                    value = value.RestrictAtMaxLocation(MaximalLocation);
                ReportItem.Left = value.Left;
                ReportItem.Top = value.Top;
            }
        }

        /// <summary>
        /// Gets or sets the component size.
        /// </summary>
        [ShadowProperty("PropertySize", "PropertySizeDescription")]
        [Category("Layout")]
        [DisplayName("Size")]
        protected virtual DesignSize ComponentSize
        {
            // Reads through ComponentWidth and ComponentHeight, so it can also write resolved
            // sizes back into the model.
            get
            {
                return new DesignSize(ComponentWidth, ComponentHeight);
            }
            set
            {
                value = RestrictToMinMaxSize(value);

                ReportItem.Width = value.Width;
                ReportItem.Height = value.Height;
            }
        }

        /// <summary>
        /// Validates the size making it less then the maximum size and more then the minimum size.
        /// </summary>
        /// <param name="value"> The size to validate. </param>
        /// <returns> Validated size. </returns>
        internal DesignSize RestrictToMinMaxSize(DesignSize value)
        {
            // The maximum is applied first and the minimum second, so MinimalSize wins when the
            // two conflict. Container designers are further limited so their children still fit,
            // except during an undo.
            value = DesignerHelper.RestrictAtMaxSize(this, value, MaximalSize);
            value = value.RestrictAtMinSize(MinimalSize);
            if (this is IReportItemContainerDesigner && !UndoService.UndoInProgress)
                value = DesignerHelper.ValidateMinBounds(this as IReportItemContainerDesigner, value);
            return value;
        }

        /// <summary>
        /// Gets or sets the Name of the component.
        /// </summary>
        [ShadowProperty("PropertyName", "PropertyNameDescription")]
        [Category("Design")]
        [DisplayName("Name")]
        [ParenthesizePropertyName(true)]
        protected internal virtual string ComponentName
        {
            // Reads as an empty string for an unsited item.
            get
            {
                if (ReportItem.Site == null)
                    return string.Empty;
                return ReportItem.Site.Name;
            }
            set
            {
                // Writes are ignored for an unsited item or when no designer host is available.
                if (ReportItem == null || ReportItem.Site is null || GetDesignerHost() == null)
                    return;

                var nameService = ReportItem.Site.GetService(typeof(INameCreationService)) as INameCreationService;
                if (nameService != null)
                    nameService.ValidateName(value);
                // The name service may reject the name. After that, a name that is not a valid CLR
                // identifier throws an ArgumentException with the formatted message.
                if (!value.IsValidCLRIdentifier())
                    throw new ArgumentException(string.Format(CommonResources.ErrorInvalidReportItemName, value));

                string oldName = ReportItem.Site.Name;
                // The duplicate check and rename only run when the names differ case-sensitively.
                // Names that differ only in case skip the duplicate check, so renaming textBox1 to
                // TextBox1 is allowed.
                if (string.Compare(oldName, value, false, System.Globalization.CultureInfo.InvariantCulture) != 0)
                {
                    if (nameService.NameExists(ReportItem.Site.Container, value, ReportItem) &&
                        string.Compare(oldName, value, true, System.Globalization.CultureInfo.InvariantCulture) != 0)
                        throw new ArgumentException(string.Format(CommonResources.ErrorDuplicateName, value));

                    // OnRename runs before the site name changes. If the site keeps its old name
                    // after the assignment, HackSiteName forces the new name and the rename is
                    // broadcast.
                    OnRename(oldName, value);
                    ReportItem.Site.Name = value;
                    if (ReportItem.Site.Name != value)
                    {
                        ReportItem.Site.HackSiteName(value);
                        NotificationService.OnComponentRename(ReportItem, oldName, value);
                    }
                }

                // The model name is set on every successful write, even when the site name was
                // unchanged.
                ReportItem.Name = value;

                // Ensures PropertyDescriptor Component Name property is updated in the ReportItemDesigner PropertyGrid
                SelectionService.SetSelectedComponents(new ReportItem[] { ReportItem }, SelectionTypes.Replace);
            }
        }

        /// <summary>
        /// Gets or sets the visibility of the component.
        /// </summary>
        [ShadowProperty("PropertyVisibility", "PropertyVisibilityDescription")]
        [Category("Appearance")]
        [DisplayName("Visibility")]
        protected DesignVisibility ComponentVisibility
        {
            // Exposes the item's Hidden and ToggleItem values as one DesignVisibility, and writes
            // both back on set.
            get
            {
                return new DesignVisibility(ReportItem.Visibility.Hidden, ReportItem.Visibility.ToggleItem);
            }
            set
            {
                ReportItem.Visibility.Hidden = value.Hidden;
                ReportItem.Visibility.ToggleItem = value.ToggleItem;
            }
        }

        /// <summary>
        /// Registers the item-level properties shown in the property grid. Parent is read-only and
        /// not browsable. LayerName is bound to the designer, with default value "default" and the
        /// layer name converter.
        /// </summary>
        private void AddShadowProxies()
        {
            ReportItem reportItem = new PageReportModel.TextBox();
            AddProperty
            (
                reportItem,
                x => x.ToolTip,
                new Attribute[]
                {
                    new DescriptionAttribute(CommonResources.PropertyToolTipDescription),
                    new DisplayNameAttribute(CommonResources.PropertyToolTip),
                }
            );
            AddProperty
            (
                reportItem,
                x => x.Bookmark,
                new Attribute[]
                {
                    new DescriptionAttribute(CommonResources.PropertyBookmarkDescription),
                    new DisplayNameAttribute(CommonResources.PropertyBookmark),
                }
            );
            AddProperty
            (
                reportItem,
                x => x.Label,
                new Attribute[]
                {
                    new DescriptionAttribute(CommonResources.PropertyLabelDescription),
                    new DisplayNameAttribute(CommonResources.PropertyLabel),
                }
            );
            AddProperty
            (
                reportItem,
                x => x.DataElementName,
                new Attribute[]
                {
                    Categories.Data,
                    new DescriptionAttribute(CommonResources.PropertyDataElementNameDescription),
                    new DisplayNameAttribute(CommonResources.PropertyDataElementName)
                }
            );
            AddProperty
            (
                reportItem,
                x => x.DataElementOutput,
                new Attribute[]
                {
                    Categories.Data,
                    new DescriptionAttribute(CommonResources.PropertyDataElementOutputDescription),
                    new DisplayNameAttribute(CommonResources.PropertyDataElementOutput),
                }
            );
            AddProperty
            (
                reportItem,
                x => x.Parent,
                new Attribute[]
                {
                    Categories.Layout,
                    ReadOnlyAttribute.Yes,
                    BrowsableAttribute.No,
                    new DescriptionAttribute(CommonResources.PropertyParentDescription),
                    new DisplayNameAttribute(CommonResources.PropertyParent),
                }
            );
            AddProperty
            (
                this,
                x => x.LayerName,
                new Attribute[]
                {
                    Categories.Design,
                    new DefaultValueAttribute("default"),
                    LayerNameTypeConverterAttribute,
                    new DescriptionAttribute(CommonResources.PropertyLayerNameDescription),
                    new DisplayNameAttribute(CommonResources.PropertyLayerName)
                }
            );
        }

        /// <summary>
        /// The setter clears the selection first. It then applies the layer to the item and to
        /// every nested report item when the item is a container, so a rectangle holding a textbox
        /// and a table moves all of them.
        /// </summary>
        public string LayerName
        {
            get => ReportItem.LayerName;
            set
            {
                SelectionService.SetSelectedComponents(new IComponent[0]);
                ReportItem.LayerName = value;
                foreach (var item in GetReportItems(ReportItem as IReportComponentContainer))
                    item.LayerName = value;
            }
        }

        /// <summary>
        /// Returns one command, CreateReportPart. Its state comes from CanBeReportPart and from
        /// CheckCreateReportPartCommandEnabled, which also requires the item name to be unused by
        /// any report part.
        /// </summary>
        protected internal virtual List<DesignerActionItem> GetGeneralActionList(
            DesignerActionList designerActionList)
        {
            return new List<DesignerActionItem>
            {
                CreateDesignActionItem(designerActionList, nameof(CreateReportPart), CommonResources.MenuCreateReportPart,
                     CreateReportPart, DesignUIContexts.ReportsUICommandsGroup, 374, _ =>
                     new CommandState(CanBeReportPart(), CheckCreateReportPartCommandEnabled(), false))
            };
        }

        /// <summary>
        /// Unsupported when the item cannot be a part. A name conflict or a disallowed descendant
        /// returns an error status with its message.
        /// </summary>
        protected internal CommandStatus CreateReportPart(ICollection paramsIn, out ICollection paramsOut)
        {
            paramsOut = null;
            if (!CanBeReportPart()) return CommandStatus.UnsupportedCommand;
            if (!CanCreateReportPart(out var error)) return CommandStatus.CreateExecutionError(error);

            // Conversion failures become an error status that carries the exception message. A
            // part is returned in paramsOut only when no existing part already uses the same item
            // name. Otherwise the result is NoError with a null output.
            try
            {
                ReportPart part = AsReportPart();
                if (part != null &&
                    !ReportDesigner.Report.ReportParts.Any(a => a.ReportItemName == part.ReportItemName))
                    paramsOut = new[] { part };
            }
            catch (Exception ex)
            {
                return CommandStatus.CreateExecutionError(ex.Message);
            }

            return CommandStatus.NoError;
        }

        /// <summary>
        /// Only items placed directly in the body of a report that can be a library qualify.
        /// </summary>
        protected internal virtual bool CanBeReportPart()
        {
            return Parent is BodyDesigner && ReportDesigner.CanBeLibrary();
        }

        protected internal virtual ReportPart AsReportPart()
        {
            return ReportPartUtils.ConvertReportItemToReportPart(ReportItem, ReportDesigner.Report.ReportParts);
        }

        private bool CheckCreateReportPartCommandEnabled()
        {
            return CanBeReportPart() && CheckItemNameForReportPart();
        }

        /// <summary>
        /// Checks name uniqueness first. An item without children passes. Otherwise every
        /// descendant designer is checked recursively.
        /// </summary>
        private bool CanCreateReportPart(out string error)
        {
            if (!CheckItemNameForReportPart())
            {
                error = Resources.Ddr.Resources.NotUniqueItemName;
                return false;
            }

            error = null;
            if (!HasChildren) return true;

            return CheckReportItemsForReportPart(Controls.Cast<ReportItemDesigner>(), out error);
        }

        /// <summary>
        /// Checks each item's descendants before the item itself. The first failure stops the walk,
        /// and its message names the component type.
        /// </summary>
        private bool CheckReportItemsForReportPart(IEnumerable<ReportItemDesigner> items, out string error)
        {
            error = null;
            foreach (var itemDesigner in items)
            {
                if (itemDesigner.HasChildren && !CheckReportItemsForReportPart(itemDesigner.Controls.Cast<ReportItemDesigner>(), out error)) return false;
                if (!itemDesigner.IsAllowedInsideReportPart)
                {
                    error = string.Format(Resources.Ddr.Resources.NotAllowedInsideReportPart, itemDesigner.Component.GetType().Name);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// string.Equals compares ordinally and case-sensitively, so TextBox1 and textbox1 count as
        /// different names.
        /// </summary>
        private bool CheckItemNameForReportPart()
        {
            return !ReportDesigner.Report.ReportParts.Any(a => string.Equals(a.ReportItemName, ReportItem.Name));
        }


        private DesignerActionItem CreateDesignActionItem(DesignerActionList designerActionList, string memberName, string displayName, CreateReportPartHandler execute,
            Guid group, int menuId, CommandStateQuery queryStatus)
        {
            return new CommandActionItem(designerActionList, memberName, displayName, group, menuId, execute, queryStatus);
        }
        #endregion Implementation of shadow properties

        protected internal virtual void OnRename(string oldName, string newName)
        {
        }

        /// <summary>
        /// _isTransparent caches the last result of IsTransparentItem. _styleChanged marks the
        /// cache stale and is set by Initialize and Reinitialize.
        /// </summary>
        bool _isTransparent, _styleChanged;

        internal bool IsTransparentItem()
        {
            // The cached answer is reused until a style change marks it stale. The flag is cleared
            // before evaluating, so an early false return leaves the old cached value for later
            // calls.
            if (!_styleChanged)
                return _isTransparent;
            _styleChanged = false;
            if (ExpressionEvaluatorService is null)
                return false;
            if (!(Component is ReportItem reportItem))
                return false;
            // An inherited background color is taken from the computed style. The evaluated
            // expression counts as transparent when the parsed color has alpha 0.
            ExpressionInfo backgroundColor = reportItem.Style.BackgroundColor;
            if (backgroundColor.IsInheritedValue() && StyleDesigner != null)
                backgroundColor = StyleDesigner.ComputedStyle.BackgroundColor;

            string color = Convert.ToString(ExpressionEvaluatorService.Evaluate(backgroundColor));
            _isTransparent = color.ColorFromString().A == 0;
            return _isTransparent;
        }

        private IExpressionEvaluatorService _expressionEvaluatorService;
        /// <summary>
        /// Looked up from the component's site and cached once it is found. It stays null without a
        /// site.
        /// </summary>
        private IExpressionEvaluatorService ExpressionEvaluatorService
        {
            get
            {
                if (_expressionEvaluatorService is null)
                {
                    if (Component != null)
                        if (Component.Site != null)
                            _expressionEvaluatorService = Component.Site.GetService(typeof(IExpressionEvaluatorService)) as IExpressionEvaluatorService;
                }
                return _expressionEvaluatorService;
            }
        }

        /// <summary>
        /// True when the parent is the body. Otherwise any non-transparent ancestor gives false.
        /// Reaching the child of the body returns whether the body has a design background image. A
        /// chain that ends without reaching the body gives true.
        /// </summary>
        internal bool IsParentsTransparent()
        {
            if (BodyDesigner == Parent)
                return true;
            ReportComponentDesigner cur = Parent;
            while (cur != null)
            {
                if (!cur.IsTransparent)
                    return false;
                if (BodyDesigner == cur.Parent)
                    return BodyDesigner.DesignBackgroundImage != null;
                cur = cur.Parent;
            }

            return true;
        }

        /// <summary>
        /// Depth-first, lazy and in document order. A child that is both a ReportItem and a
        /// container is yielded before its own descendants. A null container yields nothing.
        /// </summary>
        private static IEnumerable<ReportItem> GetReportItems(IReportComponentContainer container)
        {
            if (container != null)
            {
                foreach (var child in container.Components)
                {
                    if (child is ReportItem)
                        yield return child as ReportItem;
                    var container2 = child as IReportComponentContainer;
                    if (container2 != null)
                        foreach (var child2 in GetReportItems(container2))
                            yield return child2;
                }
            }
        }

        /// <summary>
        /// True when at least one of the named shadow properties is registered. An empty argument
        /// list gives false.
        /// </summary>
        internal bool HasAny(params string[] properties)
        {
            return properties.Any(p => ShadowProperties.Contains(p));
        }

        protected override void Dispose(bool disposing)
        {
            // A second call returns at once, so neither DetachEvents nor the base Dispose runs
            // twice.
            if (_isDisposed)
                return;
            try
            {
                // The undo handler is removed only on explicit disposal. The base Dispose runs in
                // finally either way.
                if (disposing)
                    DetachEvents();

                _isDisposed = true;
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
    }
}
