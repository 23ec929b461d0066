using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FixedPage;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
    /// <summary>
    /// This class is placed in internal assembly and should not be used by any
    /// third party developers.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    [CLSCompliant(false)]
    public abstract class ReportItemContainerDesigner : ReportItemDesigner, IReportItemContainerDesigner
    {
        private ReportItemDesignerCollection designerContainer;
        private ContainerReportItemBodyGlyph controlGlyph;
        private bool isDisposed;

        #region Overrides

        /// <summary>
        /// Initializes the designer with the specified component.
        /// </summary>
        /// <param name="component">The <see cref="IComponent"/> to associate the designer with. This component must always be an instance of <see cref="ReportControl"/>.</param>
        public override void Initialize(IComponent component)
        {
            base.Initialize(component);
            // Initialize must run the base first, because RdlContainer reads ReportItem, which the
            // base sets up.
            this.designerContainer = new ReportItemDesignerCollection(this, this.RdlContainer);
            // Child visuals are built right away, so the glyphs exist before the first paint.
            this.designerContainer.UpdateVisuals();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Contains information about the content of container.
        /// </summary> 
        protected virtual IRdlContainer RdlContainer => this.ReportItem as IRdlContainer;

        /// <summary>
        /// Provides information about the content of container.
        /// </summary>
        ReportItemDesignerCollection IReportItemContainerDesigner.Designers { get { return this.Designers; } }

        /// <summary>
        /// Provides information about the content of container.
        /// </summary>
        internal ReportItemDesignerCollection Designers { get { return this.designerContainer; } }

        bool IReportItemCompositeDesigner.Add(ReportItem reportItem, DesignPoint location)
        {
            return this.Designers.Add(reportItem, location);
        }

        /// <summary>
        /// Adds a report item to the container.
        /// </summary>
        /// <param name="reportItemType">Type of report item designer to be added.</param>
        /// <returns>The created control instance or null.</returns>
        public ReportItem Add(Type reportItemType)
        {
            return this.Designers.Add(reportItemType);
        }

        /// <summary>
        /// Adds a report item to the container.
        /// </summary>
        /// <param name="designerType">Type of report item designer to be added.</param>
        /// <param name="location">The insertion point.</param>
        /// <param name="size">The designer size.</param>
        /// <returns>The created control instance or null.</returns>
        public virtual ReportItem Add(Type designerType, DesignPoint location, DesignSize size)
        {
            return this.Designers.Add(designerType, location, size);
        }

        void IDataSetItemDropHost.Add(IDataSet dataSet, DesignPoint location)
        {
            this.Designers.Add(dataSet, location);
        }

        /// <summary>
        /// Data sets can always be dropped here. Placement is handled by Designers.Add.
        /// </summary>
        bool IDataSetItemDropHost.CanAccept()
        {
            return true;
        }

        /// <summary>
        /// Deletes a child ReportItem from this container. Only ReportItems exist in container
        /// may be deleted. 
        /// Returns <c>true</c> on success.
        /// </summary>
        /// <param name="item">A <see cref="ReportItem"/> need to be removed.</param>
        /// <returns><c>true</c> if item was successfully removed; otherwise, <c>false</c>.</returns>
        public bool Delete(ReportItem item)
        {
            return this.Designers.Remove(item);
        }

        /// <summary>
        /// Indicates whether specified designer contained in container.
        /// </summary>
        /// <param name="itemDesigner">A <see cref="ReportItemDesigner"/> to check on.</param>
        /// <returns>
        /// <c>true</c> if specified designer contained in container; otherwise, <c>false</c>.
        /// </returns>
        public bool Contains(ReportItemDesigner itemDesigner)
        {
            return this.Designers.Contains(itemDesigner);
        }

        internal DesignSize Resize(ReportItem item)
        {
            return this.Designers.Resize(item);
        }

        /// <summary>
        /// Indicates whether specified item type can be added to the container.
        /// </summary>
        /// <param name="type">Type of report item to be checked for accepting.</param>
        /// <returns>
        /// <c>true</c> if item can be added to the container; otherwise, <c>false</c>.
        /// </returns>
        protected virtual bool CanAccept(Type type)
        {
            // Only the short type name is passed, so subclasses that filter by CanAcceptType match
            // on names such as a class name without its namespace.
            return this.CanAcceptType(type.Name);
        }

        /// <summary>
        /// By default any item type is accepted. Containers that restrict their content override
        /// this.
        /// </summary>
        internal virtual bool CanAcceptType(string typeName)
        {
            return true;
        }

        /// <summary>
        /// Indicates whether specified item type can be added to the container.
        /// </summary>
        /// <param name="data">Object data to check. Should be instance of type <see cref="Type"/> or ToolboxItem to support possibility of adding.</param>
        /// <returns>
        /// <c>true</c> if item can be added to the container; otherwise, <c>false</c>.
        /// </returns>
        public virtual CompositionCapabilities CanAccept(object data)
        {
            IDesignerHost designerHost;
            // A null drop or a missing designer host is always refused. Content placeholders are
            // refused only when this container may not hold them, and this check runs before any
            // type-specific one.
            if (data == null || (designerHost = this.GetDesignerHost()) == null ||
                (DesignerUtilities.DataContainsContentPlaceHolder(designerHost, data) && !DesignerUtilities.CanAcceptContentPlaceHolders(designerHost, this)))
                return new CompositionCapabilities(false);

            if (data is Type)
                return new CompositionCapabilities(this.CanAccept(data as Type));

            if (data is PageReportItem)
            {
                return new CompositionCapabilities(this.CanAcceptType((data as PageReportItem).Type));
            }

            if (data is DataObjectNavigator)
            {
                var navigator = data as DataObjectNavigator;
                // A library item carries a PageReportItem as its serialized data, so its type is
                // checked by name through CanAcceptType.
                if (navigator.ObjectCategory == DataObjectNavigator.Category.ReportsLibraryReportItem)
                {
                    var itemAccess = (PageReportItem)navigator.SerializedData;
                    if (!this.CanAcceptType(itemAccess.Type)) return new CompositionCapabilities(false);
                }
                if (navigator.ObjectCategory == DataObjectNavigator.Category.ReportItem)
                {
                    var itemType = navigator.ObjectType;
                    if (!this.CanAccept(itemType)) return new CompositionCapabilities(false);
                }

                // Every dragged glyph that has a component must be of an accepted type. One
                // rejected component refuses the whole drop. Glyphs with no component are skipped.
                var glyphs = navigator.GetObject() as GlyphCollection;
                if (glyphs != null && glyphs.Count > 0 && glyphs.OfType<Glyph>().Any(g => g.Component != null && !this.CanAccept(g.Component.GetType())))
                    return new CompositionCapabilities(false);
            }

            // After the checks above, the child collection makes the final decision.
            return this.Designers.CanAccept(data);
        }

        /// <summary>
        /// Indicates whether specified item type can be added to the container.
        /// </summary>
        /// <param name="point">Insertion point to add the item.</param>
        /// <param name="data">Object data to check. Should be instance of type <see cref="Type"/> or ToolboxItem to support possibility of adding.</param>
        /// <returns>
        /// <c>true</c> if item can be added to the container; otherwise, <c>false</c>.
        /// </returns>
        public virtual CompositionCapabilities CanAccept(Point point, object data)
        {
            if (CanAccept(data))
            {
                // Every data kind that is not a DataObjectNavigator reaches the final return and
                // is refused here, even when the container would otherwise accept it.
                if(data is DataObjectNavigator navigator)
                {
                    var glyphCollection = navigator.GetObject() as GlyphCollection;
                    if (glyphCollection == null)
                        return new CompositionCapabilities(true);

                    // The size limit is checked only for a single dragged component, because a
                    // group has no single size to compare against MaximalSize.
                    if(glyphCollection.Count > 1 || glyphCollection[0]?.Component == null)
                        return new CompositionCapabilities(true);

                    var component = glyphCollection[0].Component;

                    ReportItem reportItem = component as ReportItem;
                    // If the dragged component has no ReportItemDesigner in this host, the method
                    // falls through and refuses the drop.
                    var designer = this.GetDesignerHost().GetDesigner(reportItem) as ReportItemDesigner;
                    if (designer != null)
                    {
                        // The item must fit entirely inside MaximalSize. With a grid parent that
                        // means the container's own current width and height.
                        return new CompositionCapabilities(
                            designer.ComponentWidth <= this.MaximalSize.Width 
                            && designer.ComponentHeight <= this.MaximalSize.Height);
                    }
                }
            }

            return new CompositionCapabilities(false);
        }

        #endregion  

        #region IReportItemContainerDesigner Members

        /// <summary>
        /// Validates all bounds in container.
        /// </summary>
        public virtual void ValidateBounds()
        {
            this.Designers.ValidateBounds();
        } 

        /// <summary>
        /// Set control position and size info.
        /// </summary>
        public virtual void SetBounds(DesignPoint location, DesignSize size)
        {
            this.Designers.EnsureBounds(location, size);
        }

        /// <summary>
        /// A notification from child item when its size or position were changed.
        /// </summary>
        /// <param name="childItem">Child which bounds were changed.</param>
        /// <param name="location">New location of child item.</param>
        /// <param name="size">New size of child item.</param>
        public virtual void NotifyChildBoundsUpdate(ReportItem childItem, DesignPoint location, DesignSize size)
        {
            this.Designers.NotifyChildBoundsUpdate(childItem, location, size);
        }

        /// <summary>
        /// Trasfers items between two <see cref="IReportItemContainerDesigner"/>.
        /// </summary>  
        /// <param name="reportItems">Collection of report items to transfer.</param>
        /// <param name="offset">Location offset for moving specified elements.</param>
        /// <param name="move">Specifies whether transer is just copying or real moving.</param> 
        /// <returns><c>True</c> if transfer was successful otherwise <c>false</c>.</returns>
        public virtual bool TransferItems(ReportItemCollection reportItems, Point offset, bool move)
        {
            return this.Designers.TransferItems(reportItems, offset, move);
        }

        /// <summary>
        /// Obtains position of <c>ReportItem</c> designer element within container data structure.
        /// </summary>
        /// <param name="item">A <c>ReportItem</c> to get position for.</param>
        /// <param name="containerOffset">A global offset for ReportControl.</param>
        /// <returns>Location of item withing the container.</returns>
        public virtual Point GetDesignerPosition(ReportItem item, out Point containerOffset)
        {
            return this.Designers.GetDesignerPosition(item, out containerOffset);
        }

        /// <summary>
        /// Obtains position of element within container data structure.
        /// </summary>
        /// <param name="item">A element to get position for.</param>
        /// <param name="containerOffset">A global offset for ReportControl.</param>
        /// <returns>Location of element withing the container.</returns>
        public virtual Point GetComponentPosition(ReportItem item, out Point containerOffset)
        {
            return this.Designers.GetComponentPosition(item, out containerOffset);
        }

        /// <summary>
        /// Sets position from designer to element within container.
        /// </summary>
        public virtual void RePositionInContainer(ReportItem item, bool updateLocation, bool updateSize)
        {
            this.Designers.RePositionInContainer(item, updateLocation, updateSize);
        }
        
        public virtual void ReplaceItem(ReportItem oldInstance, ReportItem newInstance)
        {
            var fplDesigner = DesignerUtilities.GetFplDesigner(this);
            if (fplDesigner != null && oldInstance != null && newInstance != null)
            {
                // RemoveAllResources is forced on only when the replacement differs in type or
                // name. Its previous value is restored afterwards so that the setting does not
                // leak into later operations.
                var originalShouldRemoveUnused = fplDesigner.RemoveAllResources;
                fplDesigner.RemoveAllResources = oldInstance.GetType() != newInstance.GetType() || oldInstance.Name != newInstance.Name;
                // No try/finally wraps this call, so an exception here leaves RemoveAllResources
                // at its temporary value.
                this.Designers.ReplaceItem(oldInstance, newInstance);
                fplDesigner.RemoveAllResources = originalShouldRemoveUnused;
            }
            else
            {
                this.Designers.ReplaceItem(oldInstance, newInstance);
            }
        }        

        #endregion

        #region ReportDesigner overridables

        /// <summary>
        /// Gets minimal component size holding all of child <see cref="ReportItem">report items</see>.
        /// </summary> 
        protected internal override DesignSize MinimalSize
        {
            get
            {
                var contentSize = this.GetContentSize();
                return this.GetComponentMinSize(contentSize);
            }
        }

        /// <summary>
        /// Returns size that bounds all child items of the container.
        /// </summary>
        protected DesignSize GetContentSize()
        {
            // With no children the content size is empty rather than zero-length, so
            // GetComponentMinSize receives DesignSize.Empty.
            if (Designers.Count == 0)
                return DesignSize.Empty;

            var dWidth = DesignerCultureService.ZeroLength;
            var dHeight = DesignerCultureService.ZeroLength;

            foreach (var oItem in Designers)
            {
                var item = oItem as ReportItemDesigner;
                if (item == null) continue;

                // The content extent is the farthest right and bottom edge among the children. For
                // example, a child at left 1in with width 2in and another at left 2.5in with width
                // 1in give a width of 3.5in.
                var l = item.ComponentLeft + item.ComponentWidth;
                // The value is stored in the default unit through twips, so the width and height
                // share one unit whatever units the children use.
                if (l > dWidth) dWidth = Length.FromTwips(l.ToTwips(), DesignerCultureService.DefaultLengthUnit);

                var t = item.ComponentTop + item.ComponentHeight;
                if (t > dHeight) dHeight = Length.FromTwips(t.ToTwips(), DesignerCultureService.DefaultLengthUnit);
            }
            return new DesignSize(dWidth, dHeight);
        }

        /// <summary>
        /// By default the minimum size equals the content size. Subclasses can add borders or
        /// padding here.
        /// </summary>
        protected virtual DesignSize GetComponentMinSize(DesignSize contentSize)
        {
            return contentSize;
        }

        /// <summary>
        /// Gets maximal acceptable size of component.
        /// </summary>
        protected internal override DesignSize MaximalSize
        {
            get
            {
                // Inside a grid the container cannot grow beyond its current size. Elsewhere the
                // base limit applies.
                if (this.IsParentGrid)
                {
                    return new DesignSize(ComponentWidth, ComponentHeight);
                }

                return base.MaximalSize;
            }
        }

        #endregion

        #region ReportItemDesigner overridables

        /// <summary>
        /// Returns a <see cref="ControlBodyGlyph"/> object that represents the graphical user interface (GUI) for the control at design time.
        /// </summary>
        public override Glyph ControlGlyph => controlGlyph ?? (controlGlyph = new ContainerReportItemBodyGlyph(this));

        /// <summary>
        /// Performs all necessary actions on changing of any component item. 
        /// </summary>
        protected override void OnComponentChanged(object sender, ComponentChangedEventArgs e)
        {
            // A change on the component itself or on its style designer refreshes the background.
            // The style is marked as changed only when a specific member of the style designer
            // changed.
            if (e != null && (e.Component == this.Component || this.IsComponentStyleDesigner(e.Component)))
            {
                var styleChanged = e.Member != null && this.IsComponentStyleDesigner(e.Component);
                this.UpdateComponent(styleChanged);
            }
            // A style sheet change affects only items that have a style name. Their cached
            // computed style must be invalidated before the repaint so that it picks up the new
            // sheet.
            if (e != null && e.Component is StyleSheetDesigner && this.HasStyleName())
            {
                if (this.StyleDesigner != null)
                    this.StyleDesigner.InvalidateComputedStyle();
                this.UpdateComponent(true);
            }
            base.OnComponentChanged(sender, e);
        }

        /// <summary>
        /// Performs all necessary actions on changes of design surface scale.
        /// </summary> 
        protected override void OnScaleChanged(object sender, EventArgs e)
        {
            // The scale can change before Initialize has created the collection, or after Dispose
            // has cleared it.
            if (this.designerContainer != null)
            {
                this.designerContainer.UpdateContainedItemVisuals();
            }
            base.OnScaleChanged(sender, e);
        }

        #endregion

        #region Misc Methods

        /// <summary>
        /// Executes actions on changes of different component's state.
        /// </summary> 
        private void UpdateComponent(bool styleChanged)
        {
            // The flag is only ever set here, never cleared, so a later non-style update cannot
            // undo a pending style refresh.
            if (styleChanged)
                _styleChanged = true;
            this.SetBackgroundCacheDirty();
        }

        #endregion

        #region Dispose

        /// <summary>
        /// Releases the resources used by the <see cref="ReportItemDesigner"/> instance.
        /// </summary>
        /// <param name="disposing">Indicates whether Dispose is called from Dispose method (managed code) or from destructor (unmanaged code).</param>
        protected override void Dispose(bool disposing)
        {
            // Calling Dispose again does nothing, so the child collection is disposed at most
            // once.
            if (this.isDisposed) return;

            try
            {
                if (disposing)
                {
                    // Child designers are released only on an explicit dispose. A finalizer call
                    // skips them, because they are managed objects.
                    if (this.designerContainer != null)
                    {
                        this.designerContainer.Dispose();
                        this.designerContainer = null;
                    }
                }
                this.isDisposed = true;
            }
            finally
            {
                // The base dispose runs even if disposing the children throws.
                base.Dispose(disposing);
            }
        }

        #endregion

        internal class ContainerReportItemBodyGlyph : ControlBodyGlyph
        {
            private readonly ReportItemContainerDesigner _designer;
            private readonly DesignerBehavior behavior;

            public ContainerReportItemBodyGlyph(ReportItemContainerDesigner designer)
                : base(designer.BehaviorService, designer)
            {
                behavior = new DesignerBehavior();
                _designer = designer;
            }

            protected ConversionService ConversionService => _designer.ConversionService;
            protected virtual Rectangle ContentBounds => Bounds;

            public override void Paint(PaintEventArgs pe)
            {
                // A paint pass that covers only the selection skips all background work.
                if (PaintSelectionOnly(pe))
                {
                    base.Paint(pe);
                    return;
                }

                // The background cache is refreshed before any brush is used, so BackgroundBrush
                // matches the current style.
                _designer.UpdateBackgroundCache(pe.Graphics, Bounds);

                var borderClip = DesignerUtilities.MakeClientRect(pe.ClipRectangle, _designer.BorderStyles);

                // When a clip path exists, the area outside the path is first filled with the
                // parent's background. The later fills are then clipped to the path, so the
                // corners outside a shaped border show the parent and not this container.
                GraphicsPath path = DesignerUtilities.GetClipPathForDesigner(_designer, pe.Graphics, borderClip);
                GraphicsState gs = null;
                if (path != null)
                {
                    //fill background using parent brush
                    if (_designer.BodyDesigner.DesignBackgroundImage != null && _designer.IsTransparentParent)
                        DesignerUtilities.FillBackgroundThroughRectangle(pe.Graphics, _designer.MetricsProvider, _designer.BodyDesigner.DesignBackgroundImage,
                            pe.ClipRectangle, ControlBounds);
                    else
                        pe.Graphics.FillRectangle(GetBrushWithFallback(_designer.Parent), pe.ClipRectangle);

                    //fill container background
                    if (_designer.DesignBackgroundImage != null)
                        DesignerUtilities.FillBackgroundThroughRectangle(pe.Graphics, _designer.MetricsProvider, _designer.DesignBackgroundImage,
                            pe.ClipRectangle, Bounds);

                    // The graphics state is saved before clipping, and the clip is removed again
                    // below before the grid and the base paint.
                    gs = pe.Graphics.Save();
                    pe.Graphics.SetClip(path);
                }

                //fill container itself
                if (!_designer.IsTransparent)
                    pe.Graphics.FillRectangle(this.BackgroundBrush, path != null ? borderClip : ControlBounds);

                // This second fill runs whether or not there is a clip path, and in that case it
                // is restricted to the path.
                if (_designer.IsTransparent && _designer.BodyDesigner.DesignBackgroundImage != null && _designer.IsTransparentParent)
                    DesignerUtilities.FillBackgroundThroughRectangle(pe.Graphics, _designer.MetricsProvider, _designer.BodyDesigner.DesignBackgroundImage,
                        pe.ClipRectangle, ControlBounds);
                else if (!_designer.IsTransparent)
                    pe.Graphics.FillRectangle(GetParentBrush(this._designer), pe.ClipRectangle);

                if (_designer.DesignBackgroundImage != null)
                    DesignerUtilities.FillBackgroundThroughRectangle(pe.Graphics, _designer.MetricsProvider, _designer.DesignBackgroundImage,
                        pe.ClipRectangle, Bounds);

                if (gs != null)
                    pe.Graphics.Restore(gs);

                // The grid is drawn after the clip is restored. The origin moves to the
                // container's top-left, so the grid lines align with the container and not with
                // the surface.
                if (_designer.ReportDesigner.DrawGrid)
                {
                    var gsGrid = pe.Graphics.Save();
                    try
                    {
                        pe.Graphics.TranslateTransform(Bounds.Left, Bounds.Top);
                        DesignerUtilities.DrawGrid(pe.Graphics, new Rectangle(0, 0, pe.ClipRectangle.Width, pe.ClipRectangle.Height),
                            _designer.ReportDesigner, DesignerUtilities.GetBackgroundColor(_designer), ConversionService, false);
                    }
                    finally
                    {
                        pe.Graphics.Restore(gsGrid);
                    }
                }

                base.Paint(pe);
            }

            private static Brush GetBrushWithFallback(ReportComponentDesigner itemDesigner)
            {
                // Without a parent designer the system window brush is used. A parent with no
                // background brush defers in turn to its own parent's brush.
                if (itemDesigner == null)
                    return SystemBrushes.Window;
                return itemDesigner.BackgroundBrush ?? GetParentBrush(itemDesigner);
            }

            public override Behavior.Behavior Behavior => behavior;

            internal override IEnumerable<Glyph> GetAllSnapGlyphs()
            {
                // Designers is null after Dispose, and then there are no snap glyphs to offer.
                if (_designer.Designers == null)
                    return Enumerable.Empty<Glyph>();

                // Child snap glyphs come first and are nested through each child's own glyph. The
                // container's own snap glyphs follow, so children nested at any depth take part in
                // snapping.
                return _designer.Designers.Cast<ReportItemDesigner>().SelectMany(d => d.ControlGlyph.GetAllSnapGlyphs()).Concat(base.GetAllSnapGlyphs());
            }
        }
    }
}
