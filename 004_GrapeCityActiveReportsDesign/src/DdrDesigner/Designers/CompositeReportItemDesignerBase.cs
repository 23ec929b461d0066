/*
 * Places and sizes report items that live inside one or more container glyphs of a composite
 * report item on the design surface. Each child designer control is positioned at its item's
 * Left/Top converted to display pixels, plus the offset of its container glyph relative to this
 * designer (GetGlyphOffset). These positions are recomputed on layout and on request. Adding,
 * transferring and replacing items go through the default container glyph selected by
 * DefaultGlyphIndex. ValidateBounds then grows the item to enclose its children, and SetBounds
 * passes that growth up to parent composite designers. The body glyph fills a window-coloured
 * background everywhere except over the container glyphs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Base;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FixedPage;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using DesignerActionItemCollection = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionItemCollection;

#pragma warning disable 1591
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
    /// <summary>
    /// This base class should be used as the base for designers of report components that have one or more containers that
    /// can contain many other report items. It manipulates the positions and locations of those items within the containers.
    /// </summary>
    internal abstract class CompositeReportItemDesignerBase : ReportItemDesigner, IReportItemCompositeDesigner, IDisposable
    {
        /// <summary>
        /// Set once Dispose has run, so later Dispose calls return at once without touching the
        /// glyphs or the base class again.
        /// </summary>
        private bool _isDisposed;
        /// <summary>
        /// The collection instance is fixed for the designer's lifetime, and DefaultGlyph indexes
        /// this field directly.
        /// </summary>
        private readonly GlyphCollection _containerGlyphs;
        /// <summary>
        /// Created lazily by the ControlGlyph getter.
        /// </summary>
        private Glyph _controlGlyph;

        protected CompositeReportItemDesignerBase()
        {
            // Created up front so GetDefaultGlyphs, Dispose and the lookups can enumerate it
            // before any glyph has been added.
            _containerGlyphs = new GlyphCollection();
        }

        // Set up the actions
        public override void Initialize(IComponent component)
        {
            base.Initialize(component);
            // The action list reads this designer's shadow properties each time its items are
            // requested, so it is registered after base initialization.
            ActionLists.Add(new CompositeActionList(this));
        }

        protected internal virtual GlyphCollection ContainerGlyphs
        {
            get { return _containerGlyphs; }
        }

        public override GlyphCollection GetDefaultGlyphs()
        {
            // A new collection is built on each call, so callers that change the result do not
            // alter ContainerGlyphs.
            var glyphs = new GlyphCollection();
            glyphs.AddRange(this.ContainerGlyphs);
            glyphs.Add(this.ControlGlyph);
            return glyphs;
        }

        public override Glyph ControlGlyph
        {
            get
            {
                // Built on first access, which passes the current BehaviorService to the glyph, so
                // that service must be available by then.
                if (_controlGlyph == null)
                {
                    _controlGlyph = new ReportItemBodyGlyph(BehaviorService, this);
                }
                return _controlGlyph;
            }
        }

        /// <summary>
        /// Body glyph of the composite item; it paints the background only in the area not covered
        /// by container glyphs, then delegates to the base painting.
        /// </summary>
        protected internal class ReportItemBodyGlyph : ControlBodyGlyph
        {
            private readonly CompositeReportItemDesignerBase designer;

            public ReportItemBodyGlyph(BehaviorService behaviorService, CompositeReportItemDesignerBase designer) : base(
                behaviorService, designer, null)
            {
                if (designer == null)
                    throw new ArgumentNullException(nameof(designer));

                this.designer = designer;
                // Each body glyph gets its own ReportItemBodyBehavior instance.
                Behavior = new ReportItemBodyBehavior();
            }

            public override void Paint(PaintEventArgs pe)
            {
                // When PaintSelectionOnly returns true, the background fill is skipped and only
                // the base painting runs.
                if (!PaintSelectionOnly(pe))
                {
                    // The clip is narrowed below, so the graphics state is saved here and restored
                    // in the finally block. Later painting then sees the original clip even if the
                    // fill throws.
                    GraphicsState state = pe.Graphics.Save();
                    try
                    {
                        foreach (Glyph cg in designer.ContainerGlyphs)
                        {
                            // Every container glyph rectangle is cut out of the clip. For example,
                            // a body holding two side-by-side containers gets background only in
                            // the margins and gaps around them.
                            pe.Graphics.SetClip(cg.Bounds, CombineMode.Exclude);
                        }
                        // Skips the fill when nothing of the body remains visible, for example
                        // when the containers cover the whole body.
                        if (pe.Graphics.Clip.IsVisible(ControlBounds))
                        {
                            // A fresh brush is created per paint and disposed right after the
                            // fill.
                            using (Brush bg = GetBackgroundBrush())
                            {
                                pe.Graphics.FillRectangle(bg, ControlBounds);
                            }
                        }
                    }
                    finally
                    {
                        pe.Graphics.Restore(state);
                    }
                }
                base.Paint(pe);
            }

            private static Brush GetBackgroundBrush()
            {
                // Uses the system Window colour, so the background follows the current Windows
                // colour scheme.
                return new SolidBrush(Color.FromKnownColor(KnownColor.Window));
            }
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            // Only a layout pass aimed at this designer itself repositions the children; layout
            // events reported for other controls return early.
            if (!ReferenceEquals(levent.AffectedControl, this))
                return;

            UpdateChildDesignerLocations();
        }

        /// <summary>
        /// Recomputes every child control's location from its report item's Left/Top. Controls that
        /// are not ReportItemDesigner instances, or whose item lies in no container glyph, keep
        /// their current location.
        /// </summary>
        protected void UpdateChildDesignerLocations()
        {
            foreach (Control control in Controls)
            {
                if (!(control is ReportItemDesigner reportItemDesigner))
                    continue;

                Glyph containerGlyph = GetContainerGlyphForItem(reportItemDesigner.ReportItem);
                if (containerGlyph == null)
                    continue;

                var componentLeft = reportItemDesigner.ReportItem.Left;
                var componentTop = reportItemDesigner.ReportItem.Top;

                // A line may have a negative width or height, meaning its end lies left of or
                // above its start, so the control's corner is start plus extent. Example: Left
                // 1000 twips with Width -400 twips places the control at 600 twips.
                if (reportItemDesigner is LineDesigner)
                {
                    if (reportItemDesigner.ReportItem.Width.ToTwips() < 0)
                    {
                        componentLeft += reportItemDesigner.ReportItem.Width;
                    }
                    if (reportItemDesigner.ReportItem.Height.ToTwips() < 0)
                    {
                        componentTop += reportItemDesigner.ReportItem.Height;
                    }
                }

                var pointPosition = ConversionService.ToDisplayPoint(componentLeft, componentTop);
                var offset = GetGlyphOffset(containerGlyph);
                // The container offset is already in display pixels relative to this designer, so
                // it is added to the converted point without further conversion.
                Point newPosition = new Point(offset.X + pointPosition.X, offset.Y + pointPosition.Y);

                if (control.Location == newPosition)
                    continue;

                control.Location = newPosition;
            }
        }

        /// <summary>
        /// Which member of the glyph collection holds the default container.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        internal virtual int DefaultGlyphIndex { get { return 0; } set { } }

        /// <summary>
        /// Returns null when DefaultGlyphIndex is past the end of the collection or the glyph at
        /// that index is not a ContainerGlyph; Add, CanAccept and ReplaceItem treat null as
        /// "nothing can be placed".
        /// </summary>
        internal ContainerGlyph DefaultGlyph
        {
            get
            {
                if (this.ContainerGlyphs == null || _containerGlyphs.Count <= this.DefaultGlyphIndex)
                {
                    return null;
                }
                return _containerGlyphs[this.DefaultGlyphIndex] as ContainerGlyph;
            }
        }

        /// <summary>
        /// Returns a container glyph holding the given report item or null.
        /// </summary>
        /// <param name="reportItem">The report item to look up.</param>
        protected ContainerGlyph GetContainerGlyphForItem(ReportItem reportItem)
        {
            if (reportItem == null)
            {
                return null;
            }
            // The foreach casts each entry to ContainerGlyph, so any other glyph type in
            // ContainerGlyphs throws InvalidCastException here. When several containers hold the
            // item, the first one wins.
            foreach (ContainerGlyph glyph in this.ContainerGlyphs)
            {
                if (glyph.Container.Contains(reportItem))
                {
                    return glyph;
                }
            }
            return null;
        }

        /// <summary>
        /// Adds an existing item at the given location to the default container. Bounds are
        /// revalidated only after the container accepts it, so a refused item never resizes this
        /// designer.
        /// </summary>
        bool IReportItemCompositeDesigner.Add(ReportItem reportItem, DesignPoint location)
        {
            if (DefaultGlyph == null || !DefaultGlyph.Container.Add(reportItem, location))
            {
                return false;
            }
            ValidateBounds();
            return true;
        }

        /// <summary>
        /// Passes default location and size, leaving their interpretation to the container's Add
        /// overload.
        /// </summary>
        public virtual ReportItem Add(Type reportItemType)
        {
            return Add(reportItemType, default(DesignPoint), default(DesignSize));
        }

        public virtual ReportItem Add(Type reportItemType, DesignPoint location, DesignSize size)
        {
            // The type is cast to object so the container's object-taking CanAccept overload
            // decides whether this item type is allowed.
            if (DefaultGlyph == null || !DefaultGlyph.Container.CanAccept((object)reportItemType))
            {
                return null;
            }
            ReportItem instance = DefaultGlyph.Container.Add(reportItemType, location, size);
            // Bounds are revalidated only when the container actually created an instance; on
            // failure null is returned and the size stays the same.
            if (instance != null)
            {
                ValidateBounds();
            }
            return instance;
        }

        /// <summary>
        /// Removes the item from the first container that holds it and returns false when no
        /// container does. The designer is not resized afterwards, and SetBounds can only grow it
        /// in any case.
        /// </summary>
        public virtual bool Delete(ReportItem item)
        {
            foreach (ContainerGlyph glyph in this.ContainerGlyphs)
            {
                if (glyph.Container.Contains(item))
                {
                    return glyph.Container.Delete(item);
                }
            }
            return false;
        }

        public virtual bool Contains(ReportItemDesigner itemDesigner)
        {
            // Asks DesignerUtilities about the designer parent relationship instead of searching
            // the container glyphs.
            return DesignerUtilities.IsParentOf(this, itemDesigner);
        }

        protected override void OnControlRemoved(ControlEventArgs e)
        {
            // Before base handling, the removed control's designer is taken off the behavior
            // service's default adorner. A control that is not a ReportComponentDesigner is passed
            // on as null.
            if (BehaviorService != null)
                BehaviorService.RemoveFromDefaultAdorner(e.Control as ReportComponentDesigner);

            base.OnControlRemoved(e);
        }

        protected override void OnScaleChanged(object sender, EventArgs e)
        {
            if (ContainerGlyphs != null)
            {
                // OfType skips glyphs that are not containers, so each container can refresh its
                // items' visuals for the new scale before the base class reacts.
                foreach (var containerGlyph in ContainerGlyphs.OfType<ContainerGlyph>())
                {
                    containerGlyph.Container.UpdateContainedItemVisuals();
                }
            }

            base.OnScaleChanged(sender, e);
        }

        public virtual CompositionCapabilities CanAccept(Point point, object data)
        {
            // The point must fall inside the default container's bounds; points over the body or
            // over other containers are refused whatever the data is.
            if (DefaultGlyph == null || !DefaultGlyph.Bounds.Contains(point))
            {
                return new CompositionCapabilities(false, false);
            }
            return CanAccept(data);
        }

        public virtual CompositionCapabilities CanAccept(object data)
        {
            if (DefaultGlyph == null)
            {
                return new CompositionCapabilities(false, false);
            }

            // Refused when there is no data or no designer host, or when the data holds a content
            // placeholder that this designer may not accept.
            if (data == null || !(GetDesignerHost() is IDesignerHost designerHost) || (DesignerUtilities.DataContainsContentPlaceHolder(designerHost, data) && !DesignerUtilities.CanAcceptContentPlaceHolders(designerHost, this)))
            {
                return new CompositionCapabilities(false);
            }

            return new CompositionCapabilities(DefaultGlyph.Container.CanAccept(data));
        }

        /// <summary>
        /// Builds the union of every container's minimal child bounds, in this item's coordinates,
        /// and asks SetBounds to enclose it.
        /// </summary>
        public virtual void ValidateBounds()
        {
            Point offset;
            Length minimalComponentLeft = new Length();
            Length minimalComponentTop = new Length();
            Length minimalComponentRight = new Length();
            Length minimalComponentBottom = new Length();
            DesignPoint minimalLocation;
            DesignSize minimalSize;

            foreach (ContainerGlyph containerGlyph in this.ContainerGlyphs)
            {
                containerGlyph.Container.GetMinimalBounds(out minimalLocation, out minimalSize);
                offset = GetGlyphOffset(containerGlyph);
                // The glyph offset is in display pixels, so it is converted to a rounded design
                // length in the unit of the minimal location before being added. Example: an
                // offset worth 100 twips plus a child minimum at 200 twips gives 300 twips.
                minimalLocation = new DesignPoint(
                    minimalLocation.Left + ConversionService.XToRoundedDesignLength(offset.X, minimalLocation.Left.OriginalUnit),
                    minimalLocation.Top + ConversionService.YToRoundedDesignLength(offset.Y, minimalLocation.Top.OriginalUnit));
                // The Lengths start undefined, so the first container sets all four edges and
                // later containers only widen them. Example: containers spanning 300–800 and
                // 900–1500 twips give left 300 and right 1500.
                if (minimalComponentLeft.IsUndefined || minimalComponentLeft > minimalLocation.Left)
                {
                    minimalComponentLeft = minimalLocation.Left;
                }
                if (minimalComponentTop.IsUndefined || minimalComponentTop > minimalLocation.Top)
                {
                    minimalComponentTop = minimalLocation.Top;
                }
                if (minimalComponentRight.IsUndefined || minimalLocation.Left + minimalSize.Width > minimalComponentRight)
                {
                    minimalComponentRight = minimalLocation.Left + minimalSize.Width;
                }
                if (minimalComponentBottom.IsUndefined || minimalLocation.Top + minimalSize.Height > minimalComponentBottom)
                {
                    minimalComponentBottom = minimalLocation.Top + minimalSize.Height;
                }
            }
            // Width and height span the children exactly. Example: children spanning
            // 2000 twips across request a width of 2000 twips, but SetBounds can only grow the
            // item, never shrink it.
            SetBounds(
                new DesignPoint(minimalComponentLeft, minimalComponentTop),
                new DesignSize(minimalComponentRight - minimalComponentLeft, minimalComponentBottom - minimalComponentTop));
        }

        /// <summary>
        /// Sets the component bounds to the specified location and size.
        /// </summary>
        /// <param name="location">The desired new location.</param>
        /// <param name="size">The desired new size.</param>
        public virtual void SetBounds(DesignPoint location, DesignSize size)
        {
            // The bounds needed are location plus size measured from this item's origin, and they
            // are compared only against the current size, so the item can grow but never shrink.
            // Example: height 1000 with Top 200 and Height 1000 gives a lower bound of 1200, so
            // the height becomes 1200.
            Length lowerBound = location.Top + size.Height;
            Length rightBound = location.Left + size.Width;
            if (!(ComponentHeight < lowerBound || ComponentWidth < rightBound))
            {
                // Already large enough in both directions, so no property is set and nothing
                // reaches the parent.
                return;
            }
            Length newHeight = ComponentHeight < lowerBound ? lowerBound : ComponentHeight;
            Length newWidth = ComponentWidth < rightBound ? rightBound : ComponentWidth;
            string propertyName = "ComponentSize";
            size = new DesignSize(newWidth, newHeight);
            // The new size is written through the "ComponentSize" shadow property and not directly
            // onto the report item.
            SetShadowProperty(propertyName, size);
            if (ReportItem.Parent != null && GetDesignerHost().GetDesigner(ReportItem.Parent) is IReportItemCompositeDesigner parentDesigner)
            {
                // Growing can make this item overflow its own parent, so a composite parent is
                // asked to enclose this item's position and new size. This repeats up the chain
                // until an item has no composite parent.
                parentDesigner.SetBounds(new DesignPoint(this.ReportItem.Left, this.ReportItem.Top), size);
            }
        }

        /// <summary>
        /// Uses the same grow-only rule as SetBounds, but passes the growth upward through
        /// NotifyChildBoundsUpdate, so parents are notified through that method and not through
        /// SetBounds.
        /// </summary>
        public virtual void NotifyChildBoundsUpdate(ReportItem childItem, DesignPoint location, DesignSize size)
        {
            Length lowerBound = location.Top + size.Height;
            Length rightBound = location.Left + size.Width;
            if (!(ComponentHeight < lowerBound || ComponentWidth < rightBound))
            {
                return;
            }
            Length newHeight = ComponentHeight < lowerBound ? lowerBound : ComponentHeight;
            Length newWidth = ComponentWidth < rightBound ? rightBound : ComponentWidth;
            string propertyName = "ComponentSize";
            size = new DesignSize(newWidth, newHeight);
            SetShadowProperty(propertyName, size);
            if (ReportItem.Parent != null && GetDesignerHost().GetDesigner(ReportItem.Parent) is IReportItemCompositeDesigner parentDesigner)
            {
                parentDesigner.NotifyChildBoundsUpdate(this.ReportItem, new DesignPoint(this.ReportItem.Left, this.ReportItem.Top), size);
            }
        }

        /// <summary>
        /// Moves (moveOrCopy true) or copies the given items into the default container. The offset
        /// shiftedCoordinates is subtracted from each item's current on-screen position. Returns
        /// true once the source designer is found, even if every item was then skipped.
        /// </summary>
        public virtual bool TransferItems(ReportItemCollection reportItems, Point shiftedCoordinates, bool moveOrCopy)
        {
            if (reportItems == null)
            {
                throw new ArgumentNullException("reportItems");
            }
            if (reportItems.Count == 0 || reportItems[0].Parent == null)
            {
                return false;
            }
            IDesignerHost designerHost = this.GetDesignerHost();
            // The source container designer is taken from the first item only, and every moved
            // item is deleted through it.
            IReportItemCompositeDesigner parentDesigner = DesignerUtilities.GetParentContainerDesigner(designerHost, reportItems[0]);
            if (parentDesigner == null)
            {
                return false;
            }

            foreach (Object o in reportItems)
            {
                if (o is ReportItem item)
                {
                    ReportItemDesigner itemDesigner = designerHost.GetDesigner(item) as ReportItemDesigner;
                    if (itemDesigner != null)
                    {
                        var currentControlLocation = itemDesigner.ControlGlyph.Bounds.Location;
                        SerializedLocalizationResources sourceResources = null;
                        Dictionary<string, ReportItem> sourceItemsMapping = null;
                        ReportItem reportItem;
                        if (moveOrCopy)
                        {
                            reportItem = item;
                            // A move vetoed through RaiseLayoutChanging skips just this item; the
                            // rest are still processed.
                            if (!RaiseLayoutChanging(LayoutChangeType.ControlMove, reportItem.Name, reportItem, null))
                            {
                                continue;
                            }
                            // Localization resources and the name mapping are captured before the
                            // item is deleted, so they can be reapplied once it is re-added to
                            // this designer.
                            sourceResources = DesignerUtilities.GetSerializedLocalizationResources(item);
                            sourceItemsMapping = DesignerUtilities.GetItemsMapForLocalizationResources(sourceResources, reportItem);
                            parentDesigner.Delete(item);
                        }
                        else
                        {
                            ReportItem item2 = DesignerUtilities.CopyItemRecursively(item);
                            reportItem = item2;
                            // Skips the item when copying fails or when the add is vetoed.
                            if (item2 == null || !RaiseLayoutChanging(LayoutChangeType.ControlAdd, reportItem.Name, reportItem, null))
                            {
                                continue;
                            }
                        }
                        // Example: a glyph at display (150, 80) with shiftedCoordinates (50, 30)
                        // gives a new display location of (100, 50).
                        Point newLocation = new Point(currentControlLocation.X - shiftedCoordinates.X, currentControlLocation.Y - shiftedCoordinates.Y);
                        DesignPoint dLocation;
                        // Pass new location thru our designer to make sure the report item will move to the correct new position
                        if (DesignerUtilities.GetService<IDesignSurfaceConstraintsService>(itemDesigner.ControlGlyph.Component.Site, "Unable to retrieve IDesignSurfaceConstraintsService").IsSnappingToLine)
                        {
                            // With line snapping on, the display point is converted exactly into
                            // this item's units; otherwise ToGridPoint aligns it to the design
                            // grid.
                            var designLeft = ConversionService.DisplayXToDesignX(newLocation.X, ComponentLeft.OriginalUnit);
                            var designTop = ConversionService.DisplayYToDesignY(newLocation.Y, ComponentTop.OriginalUnit);
                            dLocation = new DesignPoint(designLeft, designTop);
                        }
                        else
                        {
                            dLocation = ConversionService.ToGridPoint(newLocation);
                        }
                        // The item's own designer (the source item's designer when copying) gets
                        // to adjust the location before it is stored.
                        DesignPoint validatedComponentLocation = itemDesigner.ValidateComponentLocation(dLocation);
                        reportItem.Left = validatedComponentLocation.Left;
                        reportItem.Top = validatedComponentLocation.Top;

                        // Clamping runs before the item joins the container, so it enters already
                        // inside MaximalSize.
                        FixLocationAndSize(reportItem);
                        DefaultGlyph.Container.ReportItems.Add(reportItem);
                        // Fetched again because the item in its new container is the one to
                        // synchronize, and for a copy the earlier designer belonged to the source
                        // item.
                        itemDesigner = (designerHost.GetDesigner(reportItem) as ReportItemDesigner);
                        if (moveOrCopy)
                        {
                            DesignerUtilities.ApplyLocalizationResources(sourceResources, reportItem, sourceItemsMapping);
                        }
                        if (itemDesigner != null)
                        {
                            itemDesigner.SynchronizeWithDesigner();
                            RaiseLayoutChanged(moveOrCopy ? LayoutChangeType.ControlMove : LayoutChangeType.ControlAdd);
                        }
                    }
                }
            }

            // Resizes once after all items are placed, not per item.
            this.ValidateBounds();

            if (BehaviorService != null)
            {
                BehaviorService.Invalidate(this.ControlGlyph.Bounds);
            }

            if (SelectionService != null)
            {
                // The selection is replaced with the passed collection.
                SelectionService.SetSelectedComponents(reportItems, SelectionTypes.Replace);
            }

            return true;
        }

        /// <summary>
        /// Fit item inside parent
        /// </summary>
        /// <param name="newItem">report item</param>
        protected virtual void FixLocationAndSize(ReportItem newItem)
        {
            // Moves the item left or up so its right and bottom edges fit within MaximalSize,
            // keeping its size. Example: max width 5000 with Left 4500 and Width 1000 gives Left
            // 4000.
            DesignSize maximalSize = this.MaximalSize;
            if (newItem.Left + newItem.Width > maximalSize.Width)
            {
                newItem.Left = maximalSize.Width - newItem.Width;
            }
            if (newItem.Top + newItem.Height > maximalSize.Height)
            {
                newItem.Top = maximalSize.Height - newItem.Height;
            }
        }

        /// <summary>
        /// Return position of  ReportItemDesigner  corrected  for offsets of glyphs inside parent designer.
        /// </summary>
        /// <param name="item">ReportItem </param>
        /// <param name="containerOffset">Could contains offset of container for returned  location</param>
        /// <returns>Location of ReportItemDesigner with corrected offset.</returns>
        public virtual Point GetDesignerPosition(ReportItem item, out Point containerOffset)
        {
            // The out offset stays empty whenever an empty point is returned.
            containerOffset = Point.Empty;
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            Glyph containerGlyph = this.GetContainerGlyphForItem(item);
            if (containerGlyph == null)
            {
                return Point.Empty;
            }
            // The designer must also be a child control of this designer; otherwise the result is
            // empty.
            ReportItemDesigner itemDesigner = GetItemDesigner(item);
            if (itemDesigner == null)
            {
                return Point.Empty;
            }
            containerOffset = this.GetGlyphOffset(containerGlyph);
            // Returns the control's actual Location, which already includes the container offset.
            // The separate offset lets callers subtract it again.
            return itemDesigner.Location;
        }

        /// <summary>
        /// Return position of report item designer component control corrected for offsets of glyphs inside parent designer.
        /// </summary>
        /// <param name="item">ReportItem </param>
        /// <param name="containerOffset">Could contains offset of container for returned  location</param>
        /// <returns>Location of designer control for report item with corrected offset</returns>
        public virtual Point GetComponentPosition(ReportItem item, out Point containerOffset)
        {
            // Unlike GetDesignerPosition, this computes the position from the component's
            // Left/Top. It therefore differs from the control location for lines with negative
            // extents, which UpdateChildDesignerLocations shifts.
            containerOffset = Point.Empty;
            if (item == null) throw new ArgumentNullException("item");

            ReportItemDesigner reportItemDesigner = this.GetItemDesigner(item);
            if (reportItemDesigner == null)
            {
                return Point.Empty;
            }

            Glyph containerGlyph = this.GetContainerGlyphForItem(item);
            // An item outside every container still gets a position, measured with a zero offset
            // from this designer's origin.
            if (containerGlyph != null)
            {
                containerOffset = this.GetGlyphOffset(containerGlyph);
            }

            Point gridOrigin = ConversionService.ToDisplayPoint(reportItemDesigner.ComponentLeft, reportItemDesigner.ComponentTop);
            gridOrigin.Offset(containerOffset.X, containerOffset.Y);

            return gridOrigin;
        }

        /// <summary>
        /// Update the position of a report item designer with respect to its container
        /// glyph offsets and other display mechanisms.
        /// </summary>
        /// <param name="item">The item to update.</param>
        /// <param name="updateLocation">True if its location is to be updated.</param>
        /// <param name="updateSize">True if its size is to be updated.</param>
        public virtual void RePositionInContainer(ReportItem item, bool updateLocation, bool updateSize)
        {
            // Location and size are recomputed independently from the designer's component values,
            // and only for designers that are child controls of this one.
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }
            Glyph containerGlyph = this.GetContainerGlyphForItem(item);
            if (containerGlyph == null)
            {
                return;
            }
            ReportItemDesigner designer = GetDesignerHost().GetDesigner(item) as ReportItemDesigner;
            if (designer == null)
            {
                return;
            }
            if (!this.Controls.Contains(designer))
            {
                return;
            }
            Rectangle bounds = designer.Bounds;
            if (updateLocation)
            {
                Point point = ConversionService.ToDisplayPoint(designer.ComponentLeft, designer.ComponentTop);
                Point glyphOffset = GetGlyphOffset(containerGlyph);
                bounds.Location = new Point(glyphOffset.X + point.X, glyphOffset.Y + point.Y);
            }
            if (updateSize)
            {
                bounds.Size = ConversionService.ToDisplaySize(designer.ComponentWidth, designer.ComponentHeight);
            }
            // Bounds are assigned in a single call, so a combined move and resize is applied at
            // once.
            designer.Bounds = bounds;
        }

        public virtual void ReplaceItem(ReportItem oldInstance, ReportItem newInstance)
        {
            // An old instance found in no container, or a null one, falls back to the default
            // container.
            ContainerGlyph containerGlyph = this.GetContainerGlyphForItem(oldInstance) ?? this.DefaultGlyph;
            if (containerGlyph != null)
            {
                IDesignerHost designerHost = GetDesignerHost();
                FixedPageDesigner fplDesigner = DesignerUtilities.GetFplDesigner(this);
                if (oldInstance != null)
                {
                    containerGlyph.Container.Delete(oldInstance);
                    bool originalRemoveAllResources = false;
                    // Resources are removed when there is no replacement or when the replacement
                    // differs in type or name. Example: a same-type, same-name replacement keeps
                    // them.
                    bool flag = newInstance == null || (oldInstance.GetType() != newInstance.GetType()) || (oldInstance.Name != newInstance.Name);
                    if (fplDesigner != null)
                    {
                        originalRemoveAllResources = fplDesigner.RemoveAllResources;
                        // The fixed-page designer's flag is switched only for the duration of the
                        // destroy and restored in finally, even if destruction throws.
                        fplDesigner.RemoveAllResources = flag;
                    }

                    try
                    {
                        DesignerUtilities.DestroyRecursively(designerHost, oldInstance, fplDesigner, flag);
                    }
                    finally
                    {
                        if (fplDesigner != null)
                        {
                            fplDesigner.RemoveAllResources = originalRemoveAllResources;
                        }
                    }
                }
                if (newInstance != null)
                {
                    // The new instance is sited with the designer host before insertion, then
                    // placed at its own ZIndex.
                    DesignerUtilities.SiteReportComponent(designerHost, newInstance);
                    containerGlyph.Container.Insert(newInstance, newInstance.ZIndex);
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (_isDisposed) return;
            try
            {
                // Container glyphs that implement IDisposable are disposed only on explicit
                // disposal; base.Dispose runs in finally even if one of them throws.
                if (disposing)
                {
                    foreach (Glyph glyph in ContainerGlyphs)
                    {
                        if (glyph is IDisposable disposable) disposable.Dispose();
                    }
                }
                _isDisposed = true;
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// Converts a glyph's adorner-window bounds into coordinates relative to this designer.
        /// Example: designer at (200, 100) and glyph at (210, 130) give (10, 30). A non-null glyph
        /// needs BehaviorService to be set.
        /// </summary>
        internal Point GetGlyphOffset(Glyph glyph)
        {
            if (glyph == null)
            {
                return Point.Empty;
            }
            Point offset = BehaviorService.ControlToAdornerWindow(this);
            Point location = glyph.Bounds.Location;
            location.Offset(-offset.X, -offset.Y);
            return location;
        }

        /// <summary>
        /// Returns null unless the item's designer is a ReportItemDesigner that is also a child
        /// control of this designer.
        /// </summary>
        private ReportItemDesigner GetItemDesigner(ReportItem item)
        {
            if (GetDesignerHost().GetDesigner(item) is not ReportItemDesigner designer)
                return null;

            if (!Controls.Contains(designer))
                return null;

            return designer;
        }

        /// <summary>
        /// Resolves the designer of the Report held by the root PageReport, or null when there is
        /// no host or the root is not a PageReport.
        /// </summary>
        protected ReportDesigner GetReportDesigner()
        {
            IDesignerHost designerHost = GetDesignerHost();
            if (designerHost == null)
                return null;

            if (!(designerHost.RootComponent is PageReport pageReport))
                return null;

            return designerHost.GetDesigner(pageReport.Report) as ReportDesigner;
        }

        /// <summary>
        /// Builds the smart-tag items from this designer's shadow properties, then adds the
        /// inferred command items.
        /// </summary>
        private sealed class CompositeActionList : ReportItemCommandHandler
        {
            private readonly CompositeReportItemDesignerBase designer;

            public CompositeActionList(CompositeReportItemDesignerBase designer)
                : base(designer)
            {
                this.designer = designer;
            }

            public override DesignerActionItemCollection GetSortedActionItems()
            {
                var items = new DesignerActionItemCollection();

                if (designer.ReportItem != null)
                {
                    var reportItemType = designer.ReportItem.GetType();

                    foreach (PropertyDescriptor propertyDescriptor in designer.ShadowProperties.PropertyDescriptors)
                    {
                        // Only shadow properties that count as designer properties for the report
                        // item's runtime type are offered.
                        if (!ReportComponentDesigner.IsDesignerProperty(propertyDescriptor, reportItemType))
                            continue;

                        // Properties declared on this designer type are bound to the designer, and
                        // all others are bound to the report item itself.
                        var component = typeof(CompositeReportItemDesignerBase).IsAssignableFrom(propertyDescriptor.ComponentType)
                            ? (IComponent)designer
                            : designer.ReportItem;

                        items.Add(new PropertyDescriptorActionItem(propertyDescriptor, component));
                    }
                }

                InferCommandItems(this, items);

                return items;
            }
        }
    }
}
