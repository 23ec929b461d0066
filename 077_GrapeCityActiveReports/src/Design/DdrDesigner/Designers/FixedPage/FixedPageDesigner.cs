/*
 * Designer for a fixed-page report item that holds several pages but edits only one of them, the
 * active page, at a time. ActivePageIndex picks that page; ContainerGlyphs holds a single
 * PageGlyph for it, whose FixedPageContainerAdapter keeps dropped, moved or resized items inside
 * the page's margin area. One PageDescriptor component per page is rebuilt whenever pages are
 * added, removed, moved or selected. FixedPageActionList maps command IDs to paste, z-order and
 * page commands, which call InsertPage, DuplicatePage, DeletePage, DoDragDropPage and SelectPage.
 * Each page operation turns off BehaviorService repainting and RemoveAllResources, changes Pages
 * inside a ComponentUpdate, rebuilds glyphs and descriptors, raises a change notification, then
 * restores both flags in a finally block.
 */
using LengthHelper = GrapeCity.ActiveReports.Design.Win.Internal.LengthExtensions;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FixedPage
{
    using DesignerActionUIService = GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUIService;
    using DefaultServiceProvider = GrapeCity.ActiveReports.Design.Win.Internal.DesignerHost2;
    using DesignerActionListBase = GrapeCity.ActiveReports.Design.Win.Internal.ReportItemCompositeCommands;
    using DesignerActionItemCollection = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionItemCollection;
    using FixedPage = GrapeCity.ActiveReports.PageReportModel.FixedPage;

    [EditorBrowsable(EditorBrowsableState.Never)]
    [ToolboxItem(false)]
    internal sealed class FixedPageDesigner : CompositeReportItemDesignerBase, IWizardProvider, IDataSetItemDropHost
    {
        #region Nested classes

        /// <summary>
        /// Adapter bound to one page's ReportItems collection. Its FixLocationAndSize override
        /// clamps every child it places to the active page's margin area, working in twips and
        /// writing results back in each Length's original unit.
        /// </summary>
        internal sealed class FixedPageContainerAdapter : ReportItemContainerAdapter
        {
            /// <summary>
            /// pageIndex must be a valid index into FixedPage.Pages, because that page's
            /// ReportItems collection is handed to the base adapter.
            /// </summary>
            public FixedPageContainerAdapter( FixedPageDesigner designer, int pageIndex ) : base( designer, designer.FixedPage.Pages[pageIndex].ReportItems )
            {
            }

            /// <summary>
            /// Makes an overflow placeholder at least as large as the first item of the overflow
            /// chain that leads to it, one dimension at a time. For example, a 2in x 1in
            /// placeholder whose chain starts with a 3in x 0.5in item becomes 3in x 1in.
            /// </summary>
            private void FixOverflowPlaceHolderSize( ref DesignSize size, ReportItem reportItem )
            {
                var designer = Designer as FixedPageDesigner;
                if ( designer == null )
                    return;

                // Null means no top-level overflow item names this placeholder as its target, so
                // the size is left as it is.
                var overflowReportItem = designer.FindReferencingOverflowItem( reportItem );
                if ( overflowReportItem == null )
                    return;

                // Walks back from the item that overflows into this placeholder to the first item
                // of the chain, so a long chain is sized by its first item, not its nearest link.
                var oph = designer.GetOverflowOrigin( overflowReportItem );
                var ophSize = new DesignSize( oph.Width, oph.Height );

                var fixedSize = new DesignSize( ( ophSize.Width > size.Width ? ophSize.Width : size.Width ), ( ophSize.Height > size.Height ? ophSize.Height : size.Height ) );
                size = fixedSize;
            }

            /// <summary>
            /// Moves the item left so its right edge stays within availableSize.Width. If it still
            /// starts left of zero, it is pinned at zero and its width is cut to the available
            /// width. All values are in twips. Example: available 10000, left 8000, width 3000
            /// gives overshoot 1000, so left becomes 7000. With left 1000 and width 12000, left
            /// becomes -2000, is then pinned to 0, and the width is cut to 10000.
            /// </summary>
            private void FixLeftAndWidth( ref DesignPoint locationPoint, ref DesignSize extentSize, SizeF availableSize )
            {
                float leftValue = locationPoint.Left.ToTwips();
                float fixedLeft = leftValue;

                float rightValue = extentSize.Width.ToTwips();

                // A zero width counts as unbounded. It always overshoots, so the item ends at left
                // 0 stretched to the full available width. FixLocationAndSize skips this call for
                // lines with zero width so they are not stretched.
                if( rightValue == 0f )
                    rightValue = int.MaxValue;

                // How far the right edge passes the available width, measured from the current
                // left. A positive value is the distance the item must move left.
                float diff = rightValue - ( availableSize.Width - leftValue );
                if( diff > 0 )
                {
                    fixedLeft -= diff;
                }

                if( fixedLeft < 0 )
                {
                    fixedLeft = 0;
                    if( rightValue > availableSize.Width )
                    {
                        // Length.FromTwips with the width's OriginalUnit keeps the unit the user
                        // entered, such as inches or centimeters, instead of switching to twips.
                        extentSize = new DesignSize( Length.FromTwips( availableSize.Width, extentSize.Width.OriginalUnit ), extentSize.Height );
                    }
                }

                // The location is rebuilt only when the left value changed, so an item that
                // already fits keeps its original Length values untouched.
                if( leftValue != fixedLeft )
                {
                    locationPoint = new DesignPoint( Length.FromTwips( fixedLeft, locationPoint.Left.OriginalUnit ), locationPoint.Top );
                }
            }

            /// <summary>
            /// Vertical counterpart of FixLeftAndWidth. The item is moved up so its bottom stays
            /// within availableSize.Height, pinned at top 0 if that is not enough, and then cut to
            /// the available height. Example: available 14400, top 13000, height 2000 gives
            /// overshoot 600, so top becomes 12400.
            /// </summary>
            private void FixTopAndHeight( ref DesignPoint locationPoint, ref DesignSize extentSize, SizeF availableSize )
            {
                float topValue = locationPoint.Top.ToTwips();
                float fixedTop = topValue;

                float bottomValue = extentSize.Height.ToTwips();

                // A zero height counts as unbounded, so a zero-height item is pinned to the top
                // and given the full available height. Lines with zero height skip this call.
                if( bottomValue == 0f )
                    bottomValue = int.MaxValue;

                float diff = bottomValue - ( availableSize.Height - topValue );
                if( diff > 0 )
                {
                    fixedTop -= diff;
                }

                if( fixedTop < 0 )
                {
                    fixedTop = 0;
                    if( bottomValue > availableSize.Height )
                    {
                        // The new height keeps the height's OriginalUnit, and the width is carried
                        // over unchanged.
                        extentSize = new DesignSize( extentSize.Width, Length.FromTwips( availableSize.Height, extentSize.Height.OriginalUnit ) );
                    }
                }

                if( topValue != fixedTop )
                {
                    locationPoint = new DesignPoint( locationPoint.Left, Length.FromTwips( fixedTop, locationPoint.Top.OriginalUnit ) );
                }
            }

            /// <summary>
            /// Called before a child is placed. Placeholders first grow to their chain's first
            /// item, and the clamp then runs on that grown size. Lines are clamped only along axes
            /// where they have extent. A horizontal line has zero height, and the zero-as-unbounded
            /// rule would otherwise stretch it to full page height.
            /// </summary>
            internal override void FixLocationAndSize( ref DesignPoint location, ref DesignSize size, ReportItem reportItem )
            {
                var designer = Designer as FixedPageDesigner;
                if( designer == null )
                    return;

                // The available area is the active page size minus its margins in twips, so every
                // page limits children to its own margin area.
                var availableSize = designer.GetMarginBounds().Size;
                if( reportItem is OverflowPlaceHolder )
                    FixOverflowPlaceHolderSize( ref size, reportItem );

                if( reportItem is Line )
                {
                    if( size.Width.ToTwips() != 0 )
                        FixLeftAndWidth( ref location, ref size, availableSize );
                    if( size.Height.ToTwips() != 0 )
                        FixTopAndHeight( ref location, ref size, availableSize );
                }
                else
                {
                    FixLeftAndWidth( ref location, ref size, availableSize );
                    FixTopAndHeight( ref location, ref size, availableSize );
                }
            }
        }

        /// <summary>
        /// Container glyph for the active page's margin area. It paints the page background, image
        /// and dotted border. It also records undo units as items are added to or removed from its
        /// adapter's collection, and raises a change notification for the FixedPage.
        /// </summary>
        internal sealed class PageGlyph : ContainerGlyph
        {
            private readonly FixedPageDesigner _designer;

            /// <summary>
            /// Subscribes to the adapter's ItemAdded and ItemRemoved events right away. The
            /// subscriptions are undone by DetachAdapter or Dispose, which ClearContainerGlyphs and
            /// DestroyContainerGlyphs call.
            /// </summary>
            internal PageGlyph( FixedPageDesigner designer, int pageIndex )
                : base( new PageBehavior( designer ), designer, new FixedPageContainerAdapter( designer, pageIndex ) )
            {
                _designer = designer;
                PageIndex = pageIndex;
                AttachEvents();
            }

            /// <summary>
            /// Bottom-right corner of the smallest box enclosing the children, found by adding the
            /// minimal bounds' location to their size. Children spanning from (1in, 0.5in) with
            /// size 2in x 1in give 3in x 1.5in.
            /// </summary>
            internal DesignSize MinimalSize
            {
                get
                {
                    DesignPoint location;
                    DesignSize size;
                    Container.GetMinimalBounds( out location, out size );
                    return new DesignSize( location.Left + size.Width, location.Top + size.Height );
                }
            }

            /// <summary>
            /// Looked up through PageIndex on each access. After pages are inserted, removed or
            /// moved, it returns whatever page now sits at that index.
            /// </summary>
            internal Page Page => _designer.FixedPage.Pages[ PageIndex ];

            internal int PageIndex { get; private set; }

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

            /// <summary>
            /// Unhooks the collection events and calls Container.Dispose(false).
            /// ClearContainerGlyphs uses this when a glyph is thrown away without a full Dispose.
            /// </summary>
            public void DetachAdapter()
            {
                if( Container != null )
                {
                    DetachEvents();
                    Container.Dispose( false );
                }
            }

            /// <summary>
            /// Full disposal of the glyph: events are unhooked and the adapter is disposed before
            /// the base glyph.
            /// </summary>
            protected override void Dispose( bool disposing )
            {
                if( Container != null )
                {
                    DetachEvents();
                    Container.Dispose();
                }
                base.Dispose( disposing );
            }

            /// <summary>
            /// Page rectangle in adorner-window coordinates, inset by the margins. Each page
            /// dimension and margin comes from the page when it is valid, and otherwise from the
            /// report designer's page size and GetActivePageMargins.
            /// </summary>
            public override Rectangle Bounds
            {
                get
                {
                    // Maps the designer control's origin into adorner coordinates, so the glyph is
                    // drawn over the control wherever it is scrolled.
                    Point adornerPoint = _designer.BehaviorService.ControlToAdornerWindow( _designer );
                    Length pageHeight;
                    Length pageWidth = GetPageSize( out pageHeight );
                    var rect = new Rectangle( adornerPoint.X, adornerPoint.Y, _designer.ConversionService.ToDisplayWidth( pageWidth ), _designer.ConversionService.ToDisplayHeight( pageHeight ) );

                    DesignMargins defaultMargins = _designer.GetActivePageMargins();

                    Length pageLeftMargin = Page.LeftMargin.IsValid ? Page.LeftMargin : defaultMargins.Left;
                    Length pageTopMargin = Page.TopMargin.IsValid ? Page.TopMargin : defaultMargins.Top;
                    Length pageRightMargin = Page.RightMargin.IsValid ? Page.RightMargin : defaultMargins.Right;
                    Length pageBottomMargin = Page.BottomMargin.IsValid ? Page.BottomMargin : defaultMargins.Bottom;

                    rect.X += _designer.ConversionService.ToDisplayWidth( pageLeftMargin );
                    rect.Y += _designer.ConversionService.ToDisplayHeight( pageTopMargin );
                    // Width and height shrink by the sum of the opposite margins. For example, an
                    // 8.5in page with 1in left and right margins leaves the display width of
                    // 6.5in.
                    rect.Width -= _designer.ConversionService.ToDisplayWidth( pageLeftMargin + pageRightMargin );
                    rect.Height -= _designer.ConversionService.ToDisplayHeight( pageTopMargin + pageBottomMargin );
                    return rect;
                }
            }

            /// <summary>
            /// Returns the width and passes the height out. Each dimension falls back to the report
            /// designer's PageSizeInternal when the page value is not valid.
            /// </summary>
            private Length GetPageSize( out Length pageHeight )
            {
                var pageSize = _designer.GetReportDesigner().PageSizeInternal;
                Length pageWidth = Page.Width.IsValid ? Page.Width : pageSize.Width;
                pageHeight = Page.Height.IsValid ? Page.Height : pageSize.Height;
                return pageWidth;
            }

            /// <summary>
            /// Paint order matters. The background cache is refreshed for the current bounds before
            /// base painting, the background image is drawn over that, and the dotted black border
            /// is drawn last so nothing covers it.
            /// </summary>
            public override void Paint( PaintEventArgs e )
            {
                Rectangle bounds = Bounds;
                _designer.UpdateBackgroundCache( e.Graphics, bounds );
                base.Paint( e );
                _designer.DesignBackgroundImage?.DrawUnscaled( e.Graphics, _designer.MetricsProvider, bounds.X, bounds.Y );
                ControlPaint.DrawBorder( e.Graphics, bounds, Color.Black, ButtonBorderStyle.Dotted );
            }

            public override Control ComponentDesigner => _designer;

            public override IComponent Component => _designer.Component;

            /// <summary>
            /// Returning null outside the margin rectangle means the glyph does not claim the
            /// point. CanAccept(Point, object) relies on this to refuse drops outside the page
            /// area.
            /// </summary>
            public override Cursor GetHitTest( Point point )
            {
                if( !Bounds.Contains( point ) )
                    return null;

                return Behavior.Cursor;
            }

            /// <summary>
            /// While the designer host is loading, items are added without undo units, so a loaded
            /// document does not start with undoable additions. A change notification is raised in
            /// every case.
            /// </summary>
            private void ReportItemAdded( object sender, ReportItemCollectionEventArgs e )
            {
                if( e == null )
                    return;

                if( !_designer.GetDesignerHost().Loading )
                {
                    if( e.Value != null )
                    {
                        if( _designer.UndoService.CanAddUndoUnit )
                        {
                            _designer.UndoService.AddUndoUnit( new ComponentAddRemoveUndoUnit( e.Value ) );
                        }
                    }
                }
                _designer.UpdateReportItemAndNotify();
            }

            /// <summary>
            /// Unlike additions, removals record an undo unit whenever the undo service can accept
            /// one, without checking the host's Loading state.
            /// </summary>
            private void ReportItemRemoved( object sender, ReportItemCollectionEventArgs e )
            {
                if( e == null )
                    return;

                if( _designer.UndoService.CanAddUndoUnit )
                {
                    _designer.UndoService.AddUndoUnit( new ComponentAddRemoveUndoUnit( e.Value, false ) );
                }
                _designer.UpdateReportItemAndNotify();
            }

            /// <summary>
            /// Any point on the page area resolves to the active PageDescriptor, so clicking empty
            /// page space targets the page's descriptor rather than the FixedPage.
            /// </summary>
            internal override object GetObjectAtPoint( Point point )
            {
                return _designer.ActivePageDescriptor;
            }

            public override Guid UIContext => UIContexts.DefaultUIContext;

            /// <summary>
            /// Depth-first search for a selected component among the page's items and, through
            /// IReportComponentContainer, among their nested components. It stops at the first
            /// selected one.
            /// </summary>
            internal bool ContainsSelection()
            {
                foreach( ReportItem item in Container.ReportItems )
                {
                    if( _designer.SelectionService.GetComponentSelected( item ) )
                        return true;

                    var irc = item as IReportComponentContainer;
                    if( irc != null && ContainsSelection( irc ) )
                        return true;
                }

                return false;
            }

            private bool ContainsSelection( IReportComponentContainer container )
            {
                foreach( object comp in container.Components )
                {
                    if( _designer.SelectionService.GetComponentSelected( comp ) )
                        return true;

                    var irc = comp as IReportComponentContainer;
                    if( irc != null && ContainsSelection( irc ) )
                        return true;
                }
                return false;
            }

            /// <summary>
            /// The margin area in twips: its location is the left and top margin offset, and its
            /// size is the page minus the margins.
            /// </summary>
            internal override RectangleF GetComponentBoundsAsTwips()
            {
                return _designer.GetMarginBounds();
            }
        }

        /// <summary>
        /// Body glyph for the whole fixed page. It draws a dotted line at the top edge and sends
        /// key presses, field selection, hit objects and snap glyphs on to the active page glyph.
        /// </summary>
        internal sealed class FixedPageGlyph : ReportItemBodyGlyph
        {
            private readonly FixedPageDesigner _designer;
            /// <summary>
            /// Used both as the pen width and as how far the dotted line is raised above the clip
            /// area.
            /// </summary>
            private const int XBorderWidth = 1;

            internal FixedPageGlyph( FixedPageDesigner designer )
                : base( designer.BehaviorService, designer )
            {
                _designer = designer;
                Behavior = new FixedPageBehavior( designer );
            }

            public override Guid UIContext => UIContexts.FixedPageUIContext;

            public override void Paint( PaintEventArgs pe )
            {
                // Saves the Graphics state so any clip or transform changes from base.Paint are
                // undone by the Restore call at the end.
                GraphicsState restore = pe.Graphics.Save();
                // The rectangle starts one pixel above the clip area and is one pixel taller, so
                // the dotted line is drawn just above the body area.
                var bounds = new Rectangle( ClipBounds.X, ClipBounds.Y - XBorderWidth, ClipBounds.Width, ClipBounds.Height + XBorderWidth );
                base.Paint( pe );

                using( var pen = new Pen( Color.Black, XBorderWidth )
                {
                    DashStyle = DashStyle.Dot
                } )
                {
                    pe.Graphics.DrawLine( pen, bounds.X, bounds.Y, bounds.X + bounds.Width, bounds.Y );
                }

                pe.Graphics.Restore( restore );
            }

            internal override object GetObjectAtPoint( Point point )
            {
                return _designer.ActivePageDescriptor;
            }

            /// <summary>
            /// Snapping uses the active page's glyphs, because only that page's items are on
            /// screen.
            /// </summary>
            internal override IEnumerable<Glyph> GetAllSnapGlyphs()
            {
                return _designer.ActivePageGlyph.GetAllSnapGlyphs();
            }
        }

        /// <summary>
        /// Behavior for the body glyph. The body cannot be moved, resizing does nothing, drag-over
        /// shows no drop effect, and keys and field selection are passed to the active page's
        /// behavior so they act on the page content.
        /// </summary>
        private sealed class FixedPageBehavior : CompositeResizeBehavior
        {
            private readonly FixedPageDesigner _designer;

            internal FixedPageBehavior( FixedPageDesigner designer )
            {
                _designer = designer;
            }

            public override bool CanMoveGlyph( Glyph glyph )
            {
                return false;
            }

            protected override void ResizeComponent( Glyph glyph )
            {
            }

            public override void OnKeyDown( Glyph glyph, KeyEventArgs ke )
            {
                // The active page behavior handles the key first, then the base behavior handles
                // it for this glyph.
                _designer.ActivePageGlyph.Behavior.OnKeyDown( _designer.ActivePageGlyph, ke );
                base.OnKeyDown( glyph, ke );
            }

            public override void OnDragOver( Glyph glyph, DragEventArgs de )
            {
                // The body never accepts drops itself. Drops land only on the page glyph, whose
                // behavior is PageBehavior.
                de.Effect = DragDropEffects.None;
            }

            /// <summary>
            /// No resizing happens here. The body size comes from ComponentWidth and
            /// ComponentHeight, which read the active page size.
            /// </summary>
            protected override bool ResizeComponentDesigner( Glyph g, Point p )
            {
                return true;
            }

            public override bool OnFieldSelected( Glyph glyph, IDataObject data )
            {
                return _designer.ActivePageGlyph.Behavior.OnFieldSelected( glyph, data );
            }

            public override bool OnMouseDown( Glyph glyph, MouseButtons button, Point pointInClient )
            {
                // Moves keyboard focus to the designer before the base behavior handles the click,
                // so later key presses reach this designer.
                _designer.Focus();
                return base.OnMouseDown( glyph, button, pointInClient );
            }
        }

        /// <summary>
        /// Rubber-band selection behavior for the page glyph. It also turns report data dropped on
        /// the page into a new TextBox or Image bound to that data.
        /// </summary>
        private sealed class PageBehavior : RubberBandBehavior
        {
            private readonly FixedPageDesigner _designer;

            internal PageBehavior( FixedPageDesigner designer )
            {
                _designer = designer;
            }

            /// <summary>
            /// Returning false stops items on a fixed page from being auto-resized to their
            /// content.
            /// </summary>
            internal override bool CanAutoResizeGlyph( Glyph g )
            {
                return false;
            }

            /// <summary>
            /// Report data dropped onto a composite designer is handled by DragDropReportData and
            /// the method returns. A whole data set dropped onto an IDataSetItemDropHost, such as
            /// this designer, goes to the base behavior instead, as does anything else.
            /// </summary>
            public override void OnDragDrop( Glyph g, DragEventArgs e )
            {
                if( !DragDrop.Dragging || g == null || !( g is PageGlyph ) || DragDrop.BehaviorService == null || e == null || e.Data == null ||
                    ( ( e.AllowedEffect & ( DragDropEffects.Copy | DragDropEffects.Move ) ) == 0 ) )
                {
                    base.OnDragDrop( g, e );
                }

                // This path is taken only when the drag carries no glyphs, meaning no existing
                // items are being moved.
                if( DragDrop.Glyphs == null )
                {
                    var designer = DragDrop.ContainerGlyph?.ComponentDesigner as IReportItemCompositeDesigner;
                    if( designer != null )
                    {
                        if( DragDrop.DataObjectNavigator?.ObjectCategory == DataObjectNavigator.Category.ReportData )
                        {
                            if( !( DragDrop.ContainerGlyph.ComponentDesigner is IDataSetItemDropHost ) ||
                                DragDrop.DataObjectNavigator?.IsDataSet() != true )
                            {
                                DragDropReportData( g, e, designer );
                                return;
                            }
                        }
                    }
                }
                base.OnDragDrop( g, e );
            }

            /// <summary>
            /// Creates an item at the drop point, converted to a grid point, and binds it to the
            /// dragged data. The new item's designer is fetched through the host. Binding goes
            /// through AdjustDataBinding for images, for text boxes given a whole Report or
            /// ReportParameterCollection, and for anything when the report has more than one data
            /// set. Otherwise the first field is assigned directly. The drag state is reset at the
            /// end.
            /// </summary>
            private void DragDropReportData( Glyph g, DragEventArgs e, IReportItemCompositeDesigner designer )
            {
                ClearDraggedGlyphs( g );
                DragDrop = new DragDropInfo( this, g, e, false );
                ReportItem item;
                ReportItemDesigner reportItemDesigner = null;
                if( designer == null )
                {
                    item = DragDrop.ContainerGlyph.Component as ReportItem;
                    reportItemDesigner = DragDrop.ContainerGlyph.ComponentDesigner as ReportItemDesigner;
                }
                else
                {
                    // Embedded image collections and data the navigator reports as suitable for
                    // images create an Image. Everything else creates a TextBox.
                    Type type = DragDrop.DataObjectNavigator.GetObject() is EmbeddedImageCollection || DragDrop.DataObjectNavigator.IsDataSuitableForImage()
                        ? typeof( PageReportModel.Image )
                        : typeof( PageReportModel.TextBox );
                    item = designer.Add( type, _designer.ConversionService.ToGridPoint( DragDrop.PointInClient() ), default( DesignSize ) );
                }
                bool isMultipleDataSets = false;
                var host = item?.Site?.GetService( typeof( IDesignerHost ) ) as IDesignerHost;
                if( host != null )
                {
                    reportItemDesigner = host.GetDesigner( item ) as ReportItemDesigner;
                    if( host.RootComponent is PageReport report )
                    {
                        // With more than one data set, the report alone does not show which set a
                        // field belongs to, so binding always goes through AdjustDataBinding.
                        isMultipleDataSets = report.Report.DataSets.Count > 1;
                    }
                }

                bool adjustDataBinding = false;
                object data = DragDrop.DataObjectNavigator.GetObject();
                if( ( reportItemDesigner is ImageDesigner ||
                    ( reportItemDesigner is TextItemDesigner && ( data is Report || data is ReportParameterCollection ) ) ) ||
                    isMultipleDataSets )
                {
                    adjustDataBinding = DesignerUtilities.AdjustDataBinding( reportItemDesigner, DragDrop.DataObjectNavigator );
                }

                // If AdjustDataBinding did not handle the binding, the item's Value is set from
                // the first field of the dragged data.
                if( !adjustDataBinding )
                {
                    if( g != null )
                    {
                        AssignDataToReportItem( reportItemDesigner, DragDrop.DataObjectNavigator );
                    }
                }
                // Fresh tracking and drag info stop the finished drop from affecting the next
                // mouse or drag action.
                TrackingInfo = new MouseTrackingInfo();
                DragDrop = new DragDropInfo();
            }

            /// <summary>
            /// Binds a field chosen outside a drag, for example from a data list, to the glyph's
            /// item. If the glyph has no report item designer, no sited component or no navigator
            /// factory, the base behavior handles it.
            /// </summary>
            public override bool OnFieldSelected( Glyph g, IDataObject data )
            {
                var rid = g.ComponentDesigner as ReportItemDesigner;
                if( rid == null )
                    return base.OnFieldSelected( g, data );

                if( g.Component == null || g.Component.Site == null )
                    return base.OnFieldSelected( g, data );

                var dataObjectService = g.Component.Site.GetService( typeof( IDataObjectNavigatorFactory ) ) as IDataObjectNavigatorFactory;
                if( dataObjectService == null )
                    return base.OnFieldSelected( g, data );

                DataObjectNavigator navigator = dataObjectService.GetDataObjectNavigator( data );
                AssignDataToReportItem( rid, navigator );
                return true;
            }

            /// <summary>
            /// Builds a field value expression from the navigator's first node and stores it as the
            /// item's Value. For images it also sets Source and a bitmap MIME type. The first data
            /// set used also becomes the FixedPage's data set.
            /// </summary>
            private void AssignDataToReportItem( ReportComponentDesigner rid, DataObjectNavigator navigator )
            {
                // Starts as an empty expression, so an item with no usable field gets an empty
                // Value rather than keeping its old one.
                var expression = ExpressionInfo.FromString( string.Empty );

                var dataset = navigator.GetObject() as IDataSet;
                ISchemaField dataSetField = null;
                // The first navigator node is used as the field. When there is no node, the value
                // expression stays empty.
                if( navigator.Nodes.Count > 0 )
                    dataSetField = navigator.Nodes[ 0 ].GetObject() as ISchemaField;

                if( dataSetField != null )
                {
                    expression = ( ExpressionInfo )( "=" + DesignerUtilities.GenerateFieldValueExpression( dataSetField.Name ) );
                }

                // All shadow property changes run between StartTransaction and EndTransaction, and
                // EndTransaction runs in finally even when a setter throws.
                rid.StartTransaction();
                try
                {
                    // DataSetName is set only while it is empty, so the first data set dropped on
                    // the page stays its data set and later drops from other sets do not change
                    // it.
                    if( dataset != null && string.IsNullOrEmpty( _designer.DataSetName ) )
                    {
                        _designer.DataSetName = dataset.Name;
                    }
                    rid.SetShadowProperty( "Value", expression );
                    if( rid is ImageDesigner )
                    {
                        // No field, or a field whose type is an array such as a byte array, gives
                        // Database. Any other field type gives Embedded.
                        ImageSource imageSource = dataSetField == null || dataSetField.DataType.IsArray ? ImageSource.Database : ImageSource.Embedded;
                        rid.SetShadowProperty( "Source", imageSource );
                        rid.SetShadowProperty( "MIMEType", ExpressionInfo.FromString( "image/bmp" ) );
                    }
                }
                finally
                {
                    rid.EndTransaction();
                }
            }

            protected override bool ResizeComponentDesigner( Glyph g, Point p )
            {
                return true;
            }

            public override bool OnMouseDown( Glyph glyph, MouseButtons button, Point pointInClient )
            {
                _designer.Focus();
                return base.OnMouseDown( glyph, button, pointInClient );
            }
        }

        /// <summary>
        /// Designer actions and command handlers for the fixed page. Each UICommand attribute pairs
        /// a command set and a numeric ID with a handler and, where given, the name of the method
        /// that reports its status.
        /// </summary>
        private sealed class FixedPageActionList : DesignerActionListBase
        {
            /// <summary>
            /// Command set identifiers used by the UICommand attributes below, paired with the
            /// numeric command IDs.
            /// </summary>
            private const string StandardCommandSet = "5efc7975-14bc-11cf-9b2b-00aa00573819";
            private const string PageCommandSet = "25E51843-4FFF-4D70-817C-ADE01A6864A0";
            private const int CommandBringToFront = 11;
            private const int CommandPaste = 26;
            private const int CommandProperties = 28;
            private const int CommandSendToBack = 33;
            private const int CommandGrouping = 291;
            private const int CommandInsertPage = 367;
            private const int CommandDuplicatePage = 368;
            private const int CommandDeletePage = 369;
            private const int CommandSelectPage = 370;
            private const int CommandDuplicatePageBefore = 371;
            private const int CommandDragDropPage = 372;
            private const int CommandPropertySheet = 397;

            private readonly FixedPageDesigner _designer;
            /// <summary>
            /// Resolved on first use through DataObjectService and kept afterwards.
            /// </summary>
            private IDataObjectNavigatorFactory _dataObjectService;
            /// <summary>
            /// Resolved on first use through DesignerControl. Handlers that subscribe to
            /// LayoutChanging skip it when it is null.
            /// </summary>
            private Designer _designerControl;

            internal FixedPageActionList( FixedPageDesigner designer ) : base( designer )
            {
                if( designer == null )
                    return;

                _designer = designer;
            }

            /// <summary>
            /// Starts with the Appearance and Data categories, then adds one property item for each
            /// shadow property declared on FixedPage or on this designer, and finally adds command
            /// items.
            /// </summary>
            public override DesignerActionItemCollection GetSortedActionItems()
            {
                var coll = new DesignerActionItemCollection
                {
                    new ActionCategoryItem( "Appearance" ),
                    new ActionCategoryItem( "Data" )
                };

                foreach( PropertyDescriptor desc in _designer.ShadowProperties.PropertyDescriptors )
                {
                    if( !IsDesignerProperty( desc, typeof( ActiveReports.PageReportModel.FixedPage ) ) && !IsDesignerProperty( desc, typeof( FixedPageDesigner ) ) )
                        continue;

                    // Properties declared on the designer type act on the designer, so its shadow
                    // setters run. All other properties act on the FixedPage itself.
                    coll.Add( new PropertyActionItem( desc, desc.ComponentType == typeof( FixedPageDesigner ) ? ( IComponent ) _designer : _designer.FixedPage ) );
                }

                InferCommandItems( this, coll );
                return coll;
            }

            private IDataObjectNavigatorFactory DataObjectService => _dataObjectService ?? ( _dataObjectService = GetService( typeof( IDataObjectNavigatorFactory ) ) as IDataObjectNavigatorFactory );

            private Designer DesignerControl => _designerControl ?? ( _designerControl = GetService( typeof( IARDesignerService ) ) as Designer );

            /// <summary>
            /// Size of the active page minus its margins, or an empty size when there is no
            /// designer.
            /// </summary>
            protected override DesignSize GetComponentSize()
            {
                if( _designer == null )
                    return new DesignSize();

                return _designer.GetClientSize();
            }

            [UICommand( StandardCommandSet, CommandBringToFront, "UpdateChangeZindexStatus" )]
            private CommandStatus OnBringToFront( ICollection inputDataItems, out ICollection outputDataItems )
            {
                // After the base reorders the selection, the active page glyph is rebuilt if
                // needed and AdjustChildIndices re-sequences its container to the new order.
                base.OnBringToFront( inputDataItems, out outputDataItems );
                _designer.EnsureContainerGlyphsInitialized();
                _designer.ActivePageGlyph.Container.AdjustChildIndices();
                return CommandStatus.NoError;
            }

            [UICommand( StandardCommandSet, CommandSendToBack, "UpdateChangeZindexStatus" )]
            private CommandStatus OnSendToBack( ICollection inputDataItems, out ICollection outputDataItems )
            {
                base.OnSendToBack( inputDataItems, out outputDataItems );
                _designer.EnsureContainerGlyphsInitialized();
                _designer.ActivePageGlyph.Container.AdjustChildIndices();
                return CommandStatus.NoError;
            }

            /// <summary>
            /// The computed state is true only when something is selected, a designer host exists
            /// and every selected component can be laid out. The loop stops at the first component
            /// that cannot. The state is passed as the second CommandState argument, and the first
            /// is always true.
            /// </summary>
            private CommandState UpdateChangeZindexStatus( int id )
            {
                var state = false;
                if( SelectionService != null )
                {
                    if( SelectionService.SelectionCount > 0 )
                    {
                        if( DesignerHost != null )
                        {
                            state = true;
                            foreach( object comp in SelectionService.GetSelectedComponents() )
                            {
                                if( !DesignerHost.CanLayoutComponent( comp ) )
                                {
                                    state = false;
                                    break;
                                }
                            }
                        }
                    }
                }

                return new CommandState( true, state, false );
            }

            [UICommand( StandardCommandSet, CommandPaste, "UpdatePasteStatus" )]
            private CommandStatus OnPaste( ICollection inputDataItems, out ICollection outputDataItems )
            {
                // Deserialization runs inside a designer transaction, and the container glyphs are
                // checked afterwards because the paste changes the active page's items.
                outputDataItems = null;

                _designer.StartTransaction();
                try
                {
                    DeserializeClipboard( _designer.ActivePageGlyph );
                }
                finally
                {
                    _designer.EndTransaction();
                }
                _designer.EnsureContainerGlyphsInitialized();

                return CommandStatus.NoError;
            }

            /// <summary>
            /// Pastes report items from the clipboard into the active page. Each item is
            /// deserialized and added inside one ComponentUpdate. A LayoutChanging handler computes
            /// a clamped position for each item and refuses the paste when an item cannot fit.
            /// After that, positions and sizes are applied, all pasted items are selected, and the
            /// clipboard's primary item becomes the primary selection.
            /// </summary>
            private void DeserializeClipboard( FixedPageDesigner.PageGlyph glyph )
            {
                if( glyph == null )
                    return;

                if( DataObjectService == null )
                    return;

                if( !DataObjectService.CheckDataObjectCategory( Clipboard.GetDataObject(), DataObjectNavigator.Category.ReportItem ) )
                    return;

                var clipboardData = DataObjectService.GetDataObjectNavigator( Clipboard.GetDataObject() ) as DataObjectNavigator;
                if( clipboardData == null || clipboardData.ObjectType != typeof( SerializedReportItemCollection ) )
                    return;

                var rItemCollection = clipboardData.SerializedData as SerializedReportItemCollection;
                if( rItemCollection == null || rItemCollection.Count <= 0 )
                    return;

                var lstReportItems = new List<ReportItem>();
                ReportItem containerReportItem = null;
                int containerReportItemIndex = 0;
                var designPoints = new Dictionary<ReportItem, DesignPoint>();
                var designer = ( FixedPageDesigner ) glyph.ComponentDesigner;
                DesignSize pageSize = designer.GetClientSize();
                bool allowAddreportItems = true;

                // For each item being laid out, GetDesignPoints computes a position that keeps it
                // inside the page, and the change is allowed only if both coordinates are
                // non-negative. On a 6.5in-wide client area, a 7in-wide item gets left -0.5in, so
                // it is refused and the paste is rolled back.
                LayoutChangingEventHandler handler = ( s, pointInClient ) =>
                {
                    if( pointInClient.NewValue is ReportItem ri )
                    {
                        DesignPoint designPoint = this.GetDesignPoints( ri, designer, pageSize );
                        designPoints.Add( ri, designPoint );
                        allowAddreportItems = ( pointInClient.AllowChange = designPoint.Left >= Length.Zero && designPoint.Top >= Length.Zero );
                    }
                };

                if( DesignerControl != null )
                {
                    DesignerControl.LayoutChanging += handler;
                }

                // The same page the glyph shows, so deserialized items are parented to the page
                // their glyph container adds them to.
                Page page = _designer.ActivePage;

                using( var up = new ComponentUpdate( page ) )
                {
                    for( int rItemCount = 0; rItemCount < rItemCollection.Count; rItemCount++ )
                    {
                        SerializedReportItem sri = rItemCollection[ rItemCount ];
                        ReportItem ri = sri.Deserialize( page );
                        // The primary item and its index in the clipboard list are kept, so
                        // positioning and the final selection follow the item that was primary
                        // when copied.
                        if( sri == rItemCollection.PrimarySelection )
                        {
                            containerReportItem = ri;
                            containerReportItemIndex = rItemCount;
                        }
                        if( ri != null )
                        {
                            glyph.Container.Add( ri );
                            lstReportItems.Add( ri );
                        }
                        // A rejection is checked right after each item is added, so a refused item
                        // rolls back the whole paste.
                        if( !allowAddreportItems )
                        {
                            lstReportItems.Clear();
                            up.Rollback();
                            break;
                        }
                    }
                }

                // The handler is removed once the ComponentUpdate block has ended, so layout
                // changes made later by other code are not clamped or recorded here.
                if( DesignerControl != null )
                {
                    DesignerControl.LayoutChanging -= handler;
                }


                if( lstReportItems.Count > 0 )
                {
                    // When no LayoutChanging events were recorded, for example without a
                    // DesignerControl, PositionItems places the items relative to the primary one.
                    // Otherwise each item takes its clamped position.
                    if( designPoints.Count == 0 )
                    {
                        this.PositionItems( lstReportItems, containerReportItemIndex, glyph );
                    }
                    else
                    {
                        foreach( var lstReportItem in lstReportItems )
                        {
                            var designPoint = designPoints[ lstReportItem ];
                            lstReportItem.Left = designPoint.Left;
                            lstReportItem.Top = designPoint.Top;
                        }
                    }
                    // Width and height are then cut to the page's client size, so an item that
                    // fits by position but is too large is shrunk.
                    this.UpdateDeserializedItems( lstReportItems, designer, pageSize );
                    // All pasted items replace the selection first, and the MouseDown selection
                    // then makes the primary item the primary selection.
                    SelectionService.SetSelectedComponents( lstReportItems, SelectionTypes.Replace );
                    SelectionService.SetSelectedComponents( new[] { containerReportItem }, SelectionTypes.MouseDown );
                }
            }

            /// <summary>
            /// The page client area, page size minus margins, converted to twips.
            /// </summary>
            protected override SizeF GetContainerSize( Glyph g )
            {
                DesignSize size = _designer.GetClientSize();
                return new SizeF( size.Width.ToTwips(), size.Height.ToTwips() );
            }

            /// <summary>
            /// For a page glyph, the children are that page's top-level items. Other glyphs use the
            /// base lookup.
            /// </summary>
            protected override IEnumerable<ReportItem> GetContainerChildren( Glyph g )
            {
                var glyph = g as PageGlyph;
                if( glyph == null )
                    return base.GetContainerChildren( g );

                return glyph.Page.ReportItems;
            }

            /// <summary>
            /// Cuts each pasted item's ComponentSize, and its FixedSize when the designer has that
            /// shadow property, to the page client size, one dimension at a time. On a 6.5in x 9in
            /// client area, an 8in x 2in item becomes 6.5in x 2in. Items without a
            /// ReportComponentDesigner are skipped.
            /// </summary>
            private void UpdateDeserializedItems( ICollection col, FixedPageDesigner designer, DesignSize pageSize )
            {
                foreach( ReportItem ri in col )
                {
                    if( !( designer.GetDesignerHost().GetDesigner( ri ) is ReportComponentDesigner rid ) )
                        continue;

                    DesignSize extentSize = new DesignSize( ri.Width, ri.Height );
                    DesignSize fixedSize = DesignerUtilities.GetFixedSize( ri, extentSize );

                    if( pageSize.Width < extentSize.Width || pageSize.Height < extentSize.Height )
                    {
                        if( extentSize.Height > pageSize.Height )
                        {
                            extentSize = new DesignSize( extentSize.Width, pageSize.Height );
                        }

                        if( extentSize.Width > pageSize.Width )
                        {
                            extentSize = new DesignSize( pageSize.Width, extentSize.Height );
                        }
                        rid.SetShadowProperty( "ComponentSize", extentSize );
                    }

                    // FixedSize is measured separately from Width and Height, so it may overflow
                    // the page even when the normal size fits.
                    if( rid.ShadowProperties.Contains( "FixedSize" ) &&
                        ( pageSize.Width < fixedSize.Width || pageSize.Height < fixedSize.Height ) )
                    {
                        if( fixedSize.Height > pageSize.Height )
                        {
                            fixedSize = new DesignSize( fixedSize.Width, pageSize.Height );
                        }
                        if( fixedSize.Width > pageSize.Width )
                        {
                            fixedSize = new DesignSize( pageSize.Width, fixedSize.Height );
                        }
                        rid.SetShadowProperty( "FixedSize", fixedSize );
                    }
                }
            }

            /// <summary>
            /// Clamps a position using the item's fixed size. A negative coordinate first goes to
            /// zero. If the far edge, measured from the original coordinate, passes the page, the
            /// item is moved back by the overshoot. Example: page height 9in, top 8in, fixed height
            /// 2in gives top 7in. An item taller than the page ends with a negative top.
            /// </summary>
            private DesignPoint GetDesignPoints( ReportItem ri, FixedPageDesigner designer, DesignSize pageSize )
            {
                var extentSize = new DesignSize( ri.Width, ri.Height );
                DesignSize tempSize = DesignerUtilities.GetFixedSize( ri, extentSize );
                Length top = ri.Top;
                if( ri.Top < designer.DesignerCultureService.ZeroLength )
                {
                    top = designer.DesignerCultureService.ZeroLength;
                }
                if( ri.Top + tempSize.Height > pageSize.Height )
                {
                    top = pageSize.Height - tempSize.Height;
                }

                Length left = ri.Left;
                if( ri.Left < designer.DesignerCultureService.ZeroLength )
                {
                    left = designer.DesignerCultureService.ZeroLength;
                }
                if( ri.Left + tempSize.Width > pageSize.Width )
                {
                    left = pageSize.Width - tempSize.Width;
                }

                return new DesignPoint( left, top );
            }

            /// <summary>
            /// The first input item, read as a boolean, decides where the page goes. True appends
            /// after the last page. False or no input inserts at the selected tab's index, before
            /// the current page. A tab is added first, then the page is inserted and selected.
            /// </summary>
            [UICommand( PageCommandSet, CommandInsertPage, "UpdateInsertCommandStatus" )]
            private CommandStatus OnInsertPage( ICollection inputDataItems, out ICollection outputDataItems )
            {
                outputDataItems = null;

                bool addToEnd = false;
                try
                {
                    if( inputDataItems != null )
                    {
                        if( inputDataItems.Count > 0 )
                        {
                            addToEnd = Convert.ToBoolean( new ArrayList( inputDataItems )[ 0 ] );
                        }
                    }
                }
                catch( InvalidCastException )
                {
                    throw;
                }

                int pageIndex = addToEnd
                    ? _designer.FixedPage.Pages.Count
                    : _designer.TabPagesService.SelectedTabIndex;

                _designer.TabPagesService.AddNewTab();

                _designer.InsertPage( pageIndex );

                // SelectPage makes the new page active, rebuilds its glyph and descriptors, and
                // selects its tab.
                _designer.SelectPage( pageIndex );

                return CommandStatus.NoError;
            }

            /// <summary>
            /// The command is enabled and shown only when the designer control's
            /// PageReportDesignerActions flags allow inserting pages.
            /// </summary>
            private CommandState UpdateInsertCommandStatus( int id )
            {
                bool state = DesignerControl.PageReportDesignerActions.HasFlag( PageReportDesignerActions.InsertPage );
                return new CommandState( state, state, false );
            }

            /// <summary>
            /// Input is the target page index, with an optional second boolean that forces
            /// reselection of the current page.
            /// </summary>
            [UICommand( PageCommandSet, CommandSelectPage, "UpdateSelectCommandStatus" )]
            private CommandStatus OnSelectPage( ICollection inputDataItems, out ICollection outputDataItems )
            {
                outputDataItems = null;
                if( inputDataItems != null )
                {
                    if( inputDataItems.Count > 0 )
                    {
                        ArrayList inputItemData = new ArrayList( inputDataItems );
                        try
                        {
                            int selectedIndex = Convert.ToInt32( inputItemData[ 0 ] );
                            bool force = inputItemData.Count > 1 && Convert.ToBoolean( inputItemData[ 1 ] );
                            // do not select when same page
                            bool doNotSelect = ( _designer.ActivePageIndex == selectedIndex ) && (!force);
                            if( !doNotSelect )
                            {
                                _designer.SelectPage( selectedIndex );
                            }
                        }
                        catch( InvalidCastException )
                        {
                            throw;
                        }
                    }
                }
                return CommandStatus.NoError;
            }

            /// <summary>
            /// Fixed status that does not depend on the designer's state.
            /// </summary>
            private CommandState UpdateSelectCommandStatus( int id )
            {
                return new CommandState( true, false );
            }

            /// <summary>
            /// Reads the source index from the first input item and the target index from the
            /// second, so callers must pass both.
            /// </summary>
            [UICommand( PageCommandSet, CommandDragDropPage, "UpdateDragDropCommandStatus" )]
            private CommandStatus OnDragDropPage( ICollection inputDataItems, out ICollection outputDataItems )
            {
                outputDataItems = null;
                if( inputDataItems != null )
                {
                    if( inputDataItems.Count > 0 )
                    {
                        ArrayList inputItemData = new ArrayList( inputDataItems );
                        try
                        {
                            int sourceIndex = Convert.ToInt32( inputItemData[ 0 ] );
                            int targetIndex = Convert.ToInt32( inputItemData[ 1 ] );
                            _designer.DoDragDropPage( sourceIndex, targetIndex );
                        }
                        catch( InvalidCastException )
                        {
                            throw;
                        }
                    }
                }

                return CommandStatus.NoError;
            }

            private CommandState UpdateDragDropCommandStatus( int id )
            {
                return new CommandState( true, false );
            }

            /// <summary>
            /// Deletes the page at the selected tab. It does nothing when the index is out of range
            /// or only one page remains, so a fixed page always keeps at least one page.
            /// Confirmation is asked only when the page has items.
            /// </summary>
            [UICommand( PageCommandSet, CommandDeletePage, "UpdateDeletePageStatus" )]
            private CommandStatus OnDeletePage( ICollection inputDataItems, out ICollection outputDataItems )
            {
                outputDataItems = null;

                int pageIndex = _designer.TabPagesService.SelectedTabIndex;
                int count = _designer.FixedPage.Pages.Count;

                if( pageIndex < 0 || pageIndex >= count )
                    return CommandStatus.NoError;

                if( count <= 1 )
                    return CommandStatus.NoError;


                bool confirm = true;
                if( _designer.FixedPage.Pages[ pageIndex ].ReportItems.Count > 0 )
                {
                    confirm = MessageBox.Show( CommonResources.FplDeletePage,
                        CommonResources.FplDeletePageTitle,
                        MessageBoxButtons.YesNo,
                        MessageBoxIcon.Question ) == DialogResult.Yes;
                }

                if( !confirm )
                    return CommandStatus.NoError;

                // DeletePage has already adjusted ActivePageIndex when the callback runs, so
                // SelectPage receives the index of the page that stays active.
                _designer.DeletePage( pageIndex, index =>
                {
                    _designer.SelectPage( index );
                } );
                // The descriptor of the page now active is selected before the deleted page's tab
                // is removed.
                SelectionService.SetSelectedComponents( new[] { _designer.ActivePageDescriptor } );
                _designer.TabPagesService.RemoveTab( pageIndex );

                return CommandStatus.NoError;
            }

            /// <summary>
            /// The command stays enabled by the action flags but is shown only when more than one
            /// page exists, matching the guard in OnDeletePage.
            /// </summary>
            private CommandState UpdateDeletePageStatus( int id )
            {
                bool state = DesignerControl.PageReportDesignerActions.HasFlag( PageReportDesignerActions.DeletePage );
                bool visible = state && _designer.FixedPage.Pages.Count > 1;
                return new CommandState( state, visible, false );
            }

            /// <summary>
            /// Both command IDs run this same code, which inserts the copy right after the selected
            /// page.
            /// </summary>
            [UICommand( PageCommandSet, CommandDuplicatePage, "UpdateDuplicateCommandStatus" )]
            [UICommand( PageCommandSet, CommandDuplicatePageBefore, "UpdateDuplicateCommandStatus" )]
            private CommandStatus OnDuplicatePage( ICollection inputDataItems, out ICollection outputDataItems )
            {
                outputDataItems = null;

                int pageIndex = _designer.TabPagesService.SelectedTabIndex;
                _designer.TabPagesService.AddNewTab();
                _designer.DuplicatePage( pageIndex );

                return CommandStatus.NoError;
            }

            private CommandState UpdateDuplicateCommandStatus( int id )
            {
                bool state = DesignerControl.PageReportDesignerActions.HasFlag( PageReportDesignerActions.DuplicatePage );
                return new CommandState( state, state, false );
            }

            /// <summary>
            /// Reads which command triggered the call from the execution context, so one handler
            /// serves several IDs. It sets the smart panel page that CreateWizard will build, then
            /// shows the designer action UI for the component.
            /// </summary>
            [UICommand( PageCommandSet, CommandGrouping )]
            [UICommand( StandardCommandSet, CommandPropertySheet )]
            private CommandStatus OnEditAction( ICollection inputDataItems, out ICollection outputDataItems )
            {
                var id = PeekExecutionContext() as CommandID;
                outputDataItems = null;

                if( id == null )
                    return CommandStatus.UnsupportedCommand;

                if( id.ID == CommandPropertySheet || id.ID == CommandProperties )
                {
                    _designer.SmartPanelTarget = SmartPanelPage.HomePage;
                }
                else if( id.ID == CommandGrouping )
                {
                    _designer.SmartPanelTarget = SmartPanelPage.GroupingPage;
                }

                var service = Component?.Site?.GetService( typeof( DesignerActionUIService ) ) as DesignerActionUIService;
                service?.ShowUI( Component );
                return CommandStatus.NoError;
            }
        }
        #endregion

        /// <summary>
        /// One PageDescriptor component per page, in the same order as FixedPage.Pages. It is
        /// destroyed and rebuilt as a whole by EnsurePageDescriptorsInitialized.
        /// </summary>
        private IList<PageDescriptor> _pageDescriptors;
        private FixedPageGlyph _defaultControlGlyph;

        /// <summary>
        /// Reentrancy guard for SynchronizeFixedPageWithPages. While it is set, OnComponentChanged
        /// does not repaint for changes to the FixedPage.
        /// </summary>
        private bool _ignoreSizeChanged;

        private IComponentChangeService _changeService;
        private bool _isDisposed;

        /// <summary>
        /// Resets the control size to the active page's display size whatever was assigned, so the
        /// designer's size always follows the page settings.
        /// </summary>
        protected override void OnSizeChanged( EventArgs e )
        {
            Size = this.ConversionService.ToDisplaySize( ComponentWidth, ComponentHeight );
            base.OnSizeChanged( e );
        }

        /// <summary>
        /// Set to false by page operations for their duration and restored to true in finally
        /// blocks. ReplaceItem and Dispose set it by their own rules before calling into the host
        /// or base class.
        /// </summary>
        internal bool RemoveAllResources = true;

        public FixedPageDesigner()
        {
            // Shadow proxies must exist before Initialize builds the action list from
            // ShadowProperties. The first page is active on creation.
            AddShadowProxies();
            ActivePageIndex = 0;
        }

        /// <summary>
        /// Width and height come from the active page, falling back to the report designer's page
        /// size, not from ReportItem.Width or ReportItem.Height.
        /// </summary>
        public override Length ComponentWidth
        {
            get
            {
                return GetActivePageSize().Width;
            }
        }

        public override Length ComponentHeight
        {
            get
            {
                return GetActivePageSize().Height;
            }
        }

        internal FixedPage FixedPage { get; private set; }

        /// <summary>
        /// Set when a repaint is asked for during an undo. OnUndone performs the repaint once the
        /// undo finishes.
        /// </summary>
        private bool _repaintPending;
        /// <summary>
        /// Makes SelectPage return at once when it is called again while it is still running.
        /// </summary>
        private bool _selectPageInProgress;
        private ITabPagesService _tabPagesService;

        /// <summary>
        /// Set while OnComponentChanged runs. During that time RaiseLayoutChanging reports success
        /// without raising events and RaiseLayoutChanged raises nothing.
        /// </summary>
        private bool _supressRaiseLayoutChangeEvents;

        /// <summary>
        /// The grouping panel is built only once per request: the target goes back to HomePage, so
        /// the next call builds the home page unless OnEditAction asks for grouping again.
        /// </summary>
        public IWizardNavigator CreateWizard()
        {
            if( SmartPanelTarget == SmartPanelPage.GroupingPage )
            {
                SmartPanelTarget = SmartPanelPage.HomePage;
                return FixedPageWizard.BuildFixedPageGroupSmartPanel( this );
            }
            if( SmartPanelTarget == SmartPanelPage.HomePage )
            {
                return FixedPageWizard.BuildFixedPageHomePage( this );
            }
            return null;
        }

        public FixedPage Component => base.Component as FixedPage;

        /// <summary>
        /// The getter reports the active page size. The setter applies the minimal size, except
        /// during undo so recorded sizes come back as they were, writes the ReportItem size and
        /// then synchronizes with the component.
        /// </summary>
        [ShadowProperty( "PropertySize", "PropertySizeDescription" )]
        [LocalizedCategory( "Layout" )]
        protected override DesignSize ComponentSize
        {
            get { return new DesignSize( ComponentWidth, ComponentHeight ); }
            set
            {
                if( !UndoService.UndoInProgress )
                {
                    value = DesignerUtilities.RestrictAtMinSize( value, MinimalSize );
                }

                ReportItem.Width = value.Width;
                ReportItem.Height = value.Height;
                SynchronizeWithComponent();
            }
        }

        /// <summary>
        /// The page's margin area, converted from twips back to Lengths in the units the report
        /// item's width and height use.
        /// </summary>
        protected internal override DesignSize MaximalSize
        {
            get
            {
                SizeF pageSize = GetMarginBounds().Size;
                return new DesignSize( Length.FromTwips( pageSize.Width, ReportItem.Width.OriginalUnit ), Length.FromTwips( pageSize.Height, ReportItem.Height.OriginalUnit ) );
            }
        }

        /// <summary>
        /// The active page descriptor's style designer. It is null before descriptors exist or when
        /// ActivePageIndex is outside the list.
        /// </summary>
        internal override StyleDesigner StyleDesigner
        {
            get
            {
                if( _pageDescriptors == null )
                    return null;

                if( ActivePageIndex >= 0 )
                {
                    if( ActivePageIndex < _pageDescriptors.Count )
                    {
                        return _pageDescriptors[ ActivePageIndex ].StyleDesigner;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// The page's own background image is used only when Source, Value, MIMEType and
        /// BackgroundRepeat are all set rather than inherited. Otherwise a new BackgroundImage is
        /// copied from the computed style, which includes inherited values.
        /// </summary>
        protected override BackgroundImage BackgroundImage
        {
            get
            {
                Page activePage = ActivePage;
                if( activePage == null )
                    return null;

                BackgroundImage backgroundImage = activePage.Style.BackgroundImage;

                if( backgroundImage.Source != ImageSource.Inherited &&
                    !backgroundImage.Value.IsInheritedValue() &&
                    !backgroundImage.MIMEType.IsInheritedValue() &&
                    !backgroundImage.BackgroundRepeat.IsInheritedValue() )
                {
                    return backgroundImage;
                }

                if( StyleDesigner != null )
                {
                    IBackgroundImage image = StyleDesigner.ComputedStyle.BackgroundImage;
                    return new BackgroundImage
                    {
                        Source = image.Source,
                        Value = image.Value,
                        MIMEType = image.MIMEType,
                        BackgroundRepeat = image.BackgroundRepeat
                    };
                }
                return null;
            }
        }

        /// <summary>
        /// The computed background color expression is evaluated to a string and parsed as a color.
        /// Transparent is used when no page style is available.
        /// </summary>
        public override Color GetBackgroundColor()
        {
            if( StyleDesigner == null )
                return Color.Transparent;

            return Evaluator.EvaluateAsString(StyleDesigner.ComputedStyle.BackgroundColor).ColorFromString();
        }

        public override Glyph ControlGlyph
        {
            get
            {
                if( _defaultControlGlyph == null )
                {
                    EnsureDefaultControlGlyphInitialized();
                }
                return _defaultControlGlyph;
            }
        }

        /// <summary>
        /// Accepts a drop only where the active page glyph claims the point, meaning inside the
        /// page's margin area.
        /// </summary>
        public override CompositionCapabilities CanAccept( Point pointInClient, object v )
        {
            return new CompositionCapabilities( ActivePageGlyph.GetHitTest( pointInClient ) != null );
        }

        public override CompositionCapabilities CanAccept( object v )
        {
            return new CompositionCapabilities( true );
        }

        /// <summary>
        /// Checks only the active page's top-level items, so items on other pages or nested in
        /// containers are not found.
        /// </summary>
        public override bool Contains( ReportItemDesigner rid )
        {
            return ActivePage.ReportItems.Contains( rid.ReportItem );
        }

        public override void CopyReportItemProperties( ReportItem ri )
        {
        }

        /// <summary>
        /// Compares the item with each item on its parent page at a zero offset. Items not placed
        /// directly on a page are never reported as overlapped.
        /// </summary>
        protected internal override bool IsItemOverlapped( ReportItem item )
        {
            if( item == null )
                return false;

            var page = item.Parent as Page;
            if( page == null )
                return false;

            foreach( ReportItem ri in page.ReportItems )
            {
                if( ReportComponentDesigner.AreItemsOverlapped( ri, item, new PointF( 0, 0 ) ) )
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Items inside a nested container glyph are replaced by the base designer. Otherwise the
        /// old item is removed from whichever page holds it, or from the default glyph's container,
        /// and destroyed. The new item is then sited and inserted into the same place at its own
        /// ZIndex.
        /// </summary>
        public override void ReplaceItem( ReportItem oldItem, ReportItem newItem )
        {
            if( GetContainerGlyphForItem( oldItem ) != null )
            {
                base.ReplaceItem( oldItem, newItem );
                return;
            }
            IDesignerHost host = GetDesignerHost();
            Page container = null;
            if( oldItem != null )
            {
                container = GetContainerPageForItem( oldItem );
                if( container != null )
                    Delete( container, oldItem );
                else DefaultGlyph.Container.Delete( oldItem );
                // Saves the flag so the finally block can restore it. newItem's type and name are
                // read on the next line, so newItem must not be null whenever oldItem is not.
                bool currentResourceSetting = RemoveAllResources;
                // Resources are removed only when the type or name changes, so a replacement of the
                // same type and name keeps them. The previous setting is restored afterwards.
                var preventResourceRemoval = oldItem.GetType() != newItem.GetType() || oldItem.Name != newItem.Name;
                RemoveAllResources = preventResourceRemoval;
                try
                {
                    host.DestroyRecursively( oldItem, this, preventResourceRemoval );
                }
                finally
                {
                    RemoveAllResources = currentResourceSetting;
                }
            }

            if( newItem != null )
            {
                host.SiteReportComponent( newItem );
                if( container != null )
                    Insert( container, newItem, newItem.ZIndex );
                else DefaultGlyph.Container.Insert( newItem, newItem.ZIndex );
            }
        }

        /// <summary>
        /// Resolved from the component's site on first use and kept afterwards.
        /// </summary>
        private ITabPagesService TabPagesService
        {
            get
            {
                if( _tabPagesService == null )
                {
                    _tabPagesService = Component.Site.GetService( typeof( ITabPagesService ) ) as ITabPagesService;
                }
                return _tabPagesService;
            }
        }

        /// <summary>
        /// ContainerGlyphs holds only the active page's glyph, so index 0 is always the glyph read
        /// here. It is created on demand when the list is empty.
        /// </summary>
        internal PageGlyph ActivePageGlyph
        {
            get
            {
                if( ContainerGlyphs.Count == 0 )
                    EnsureContainerGlyphsInitialized();

                return ContainerGlyphs[ 0 ] as PageGlyph;
            }
        }

        /// <summary>
        /// Null when descriptors have not been built or ActivePageIndex is out of range, so callers
        /// such as the selection service can receive null.
        /// </summary>
        internal PageDescriptor ActivePageDescriptor
        {
            get
            {
                if( _pageDescriptors == null || _pageDescriptors.Count == 0 )
                    return null;

                if( ActivePageIndex < 0 || ActivePageIndex >= _pageDescriptors.Count )
                    return null;

                return _pageDescriptors[ ActivePageIndex ];
            }
        }

        /// <summary>
        /// Indexes Pages directly, so ActivePageIndex must be a valid page index when this is read.
        /// </summary>
        internal Page ActivePage => FixedPage.Pages[ ActivePageIndex ];

        private int ActivePageIndex { get; set; }

        /// <summary>
        /// Destroys each descriptor component through the designer host and drops the list. Without
        /// a host, the list is dropped without destroying its components.
        /// </summary>
        private void DestroyPages()
        {
            if( _pageDescriptors == null )
                return;

            var host = GetDesignerHost();
            if( host != null )
            {
                foreach( PageDescriptor pageDescriptor in _pageDescriptors )
                {
                    host.DestroyComponent( pageDescriptor );
                }
            }
            _pageDescriptors = null;
        }

        /// <summary>
        /// Recursively destroys every page's top-level items through the host, passing true as the
        /// last argument. Nothing is destroyed unless the FixedPage is sited and a host exists.
        /// </summary>
        private void DestroyReportItems()
        {
            if( FixedPage.Pages == null )
                return;

            var host = GetDesignerHost();
            if( ReportItem.Site != null )
            {
                if( host != null )
                {
                    foreach( Page page in FixedPage.Pages )
                    {
                        foreach( ReportItem reportItem in page.ReportItems )
                        {
                            host.DestroyRecursively( reportItem, this, true );
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Always rebuilds the descriptors from scratch: existing ones are destroyed first, then
        /// one new component is created per page with a name generated for the Page type. Layer
        /// name changes are blocked while components are created and released in finally.
        /// </summary>
        internal void EnsurePageDescriptorsInitialized()
        {
            if( _pageDescriptors != null )
            {
                DestroyPages();
            }

            var host = ( DefaultServiceProvider )GetDesignerHost();
            host.PreventLayerNameChanges = true;
            try
            {
                _pageDescriptors = new PageDescriptor[ FixedPage.Pages.Count ];
                int i = 0;
                IDesignerHost deseignerHost = GetDesignerHost();
                var names = deseignerHost.GetService( typeof( INameCreationService ) ) as INameCreationService;
                foreach( Page page in FixedPage.Pages )
                {
                    var pageDescriptor = deseignerHost.CreateComponent( typeof( PageDescriptor ), names.CreateName( deseignerHost.Container, typeof( Page ) ) ) as PageDescriptor;
                    if( pageDescriptor != null )
                    {
                        pageDescriptor.Initialize( this, page );
                        // The array slot follows the page order. If CreateComponent returns
                        // something else, that slot stays null.
                        _pageDescriptors[ i ] = pageDescriptor;

                        if( page != ActivePage )
                            BehaviorService.RemoveFromDefaultAdorner( this );
                    }
                    i++;
                }
            }
            finally
            {
                host.PreventLayerNameChanges = false;
            }
        }

        /// <summary>
        /// Glyphs come before descriptors, and both come before sizing, because
        /// UpdateRootDesignerSize reads the active page that they describe.
        /// </summary>
        public override void InitializeComponentDefaults()
        {
            EnsureContainerGlyphsInitialized();
            EnsurePageDescriptorsInitialized();
            UpdateRootDesignerSize();
        }

        /// <summary>
        /// Runs once at a time: a nested call made while it runs returns without repainting. When
        /// changingSize is true, the bounds are reset to the report designer's page size. When
        /// synchronizeWithComponent is true, a change notification is raised. A repaint follows
        /// after the guard is cleared.
        /// </summary>
        internal void SynchronizeFixedPageWithPages( bool synchronizeWithComponent, bool changingSize )
        {
            if( _ignoreSizeChanged )
            {
                return;
            }
            _ignoreSizeChanged = true;

            try
            {
                if( changingSize )
                {
                    ReportDesigner container = GetReportDesigner();
                    SetBoundsInternal( container.PageSizeInternal.Size );
                }

                if( synchronizeWithComponent )
                {
                    // The notification reaches OnComponentChanged with ce.Component equal to
                    // FixedPage, but _ignoreSizeChanged is still set there, so the single repaint
                    // at the end is the only one.
                    UpdateReportItemAndNotify();
                }
            }
            finally
            {
                _ignoreSizeChanged = false;
            }

            Repaint();
        }

        /// <summary>
        /// Order matters. FixedPage must be set before glyphs and descriptors are built from its
        /// pages, and descriptors must exist before the active descriptor can be selected. Events
        /// are attached last, once the designer is fully set up.
        /// </summary>
        public override void Initialize( IComponent component )
        {
            base.Initialize( component );
            AccessibleName = component.Site.Name;

            FixedPage = component as FixedPage;

            ActionLists.Add( new FixedPageActionList( this ) );

            EnsureDefaultControlGlyphInitialized();
            EnsureContainerGlyphsInitialized();
            EnsurePageDescriptorsInitialized();
            UpdateRootDesignerSize();
            SelectionService.SetSelectedComponents( new[] { ActivePageDescriptor }, SelectionTypes.Auto );

            AttachEvents();
        }

        protected override void InitializeStyleDesigner()
        {
            StyleDesigner?.SetBordersNotExpandableTypeConverters();
        }

        /// <summary>
        /// Empty on purpose for this designer: position and size follow the page settings, so
        /// requests to validate or set bounds change nothing.
        /// </summary>
        public override void ValidateBounds()
        {
        }

        public override void SetBounds( DesignPoint location, DesignSize size )
        {
        }

        /// <summary>
        /// Writes the size to this designer and then to the parent. The parent is written only when
        /// its size differs, so no extra change event is raised.
        /// </summary>
        private void SetBoundsInternal( DesignSize value )
        {
            SetShadowProperty( "ComponentSize", value );
            if( Parent == null )
                return;

            var parentSize = ( DesignSize ) Parent.GetShadowProperty( "ComponentSize" );
            if( parentSize != value )
                Parent.SetShadowProperty( "ComponentSize", value );
        }

        public override void NotifyChildBoundsUpdate( ReportItem child, DesignPoint location, DesignSize size )
        {
        }

        /// <summary>
        /// ComponentSize changes get no undo unit, because the size is derived from the page and
        /// the report designer settings.
        /// </summary>
        protected override bool ShouldAddUndoUnit( ComponentChangedEventArgs e )
        {
            return base.ShouldAddUndoUnit( e ) && e.Member.Name != "ComponentSize";
        }

        /// <summary>
        /// Layout-change events are suppressed while changes are handled. Only the first matching
        /// branch runs: FixedPage changes repaint, style changes drop the rendering objects, a
        /// change to the component marks the background cache dirty and repaints, and geometry,
        /// name, z-order and data set changes of contained items get their own handling.
        /// </summary>
        protected override void OnComponentChanged( object sender, ComponentChangedEventArgs ce )
        {
            _supressRaiseLayoutChangeEvents = true;

            base.OnComponentChanged( sender, ce );
            if( ce.Component == FixedPage && !_ignoreSizeChanged )
            {
                Repaint();
            }
            else
            {
                if( _pageDescriptors != null && ActivePageIndex < _pageDescriptors.Count && ce.Component == StyleDesigner )
                {
                    DeleteRenderingObjects();
                    BehaviorService.Invalidate();
                }
                else if( ce.Component == Component )
                {
                    SetBackgroundCacheDirty();
                    Repaint();
                }
                else if( ce.Member.GetSynchSize() || ce.Member.GetSynchLocation() || ( ce.Member != null && ce.Member.Name == "EndPoint" ) )
                {
                    var host = Component.Site.GetService( typeof( IDesignerHost ) ) as IDesignerHost;
                    if( host != null )
                    {
                        var designer = host.GetDesigner( ce.Component as IComponent ) as ReportItemDesigner;
                        if( designer != null && Contains( designer ) )
                        {
                            ValidateBounds();
                        }
                    }
                }
                else if( ce.Member != null && ce.Member.Name == "ComponentName" )
                {
                    var host = Component.Site.GetService( typeof( IDesignerHost ) ) as IDesignerHost;
                    if( host != null )
                    {
                        var designer = host.GetDesigner( ce.Component as IComponent ) as ReportItemDesigner;
                        if( designer != null && Contains( designer ) )
                        {
                            UpdateReportItemAndNotify();
                        }
                    }
                }
                else if( ce.Member != null && ce.Member.Name == "ZIndex" && UndoService.UndoInProgress )
                {
                    EnsureContainerGlyphsInitialized();
                }
                else if( ce.Component != FixedPage && ce.Member != null && ce.Member.Name == "DataSetName" && string.IsNullOrEmpty( DataSetName ) )
                {
                    DataSetName = ce.NewValue as string;
                }
            }

            _supressRaiseLayoutChangeEvents = false;
        }

        /// <summary>
        /// Performs the repaint that Repaint put off while the undo was running, at most once.
        /// </summary>
        protected override void OnUndone( object sender, EventArgs e )
        {
            base.OnUndone( sender, e );
            if( !_repaintPending )
                return;

            _repaintPending = false;
            Repaint();
        }

        /// <summary>
        /// During an undo only a flag is set, so several changes replayed by one undo lead to a
        /// single repaint in OnUndone.
        /// </summary>
        private void Repaint()
        {
            if( UndoService != null && UndoService.UndoInProgress )
            {
                _repaintPending = true;
                return;
            }
            Refresh();
            BehaviorService.Invalidate();
        }

        protected internal override void DeleteRenderingObjects()
        {
            base.DeleteRenderingObjects();
            SetBackgroundCacheDirty();
        }

        private IComponentChangeService ChangeService => _changeService ?? ( _changeService = Component.Site.GetService( typeof( IComponentChangeService ) ) as IComponentChangeService );

        /// <summary>
        /// Raises a change for the whole FixedPage with no member or values, so listeners treat it
        /// as a general change. This designer's own handler takes the FixedPage branch and repaints
        /// unless _ignoreSizeChanged is set.
        /// </summary>
        private void UpdateReportItemAndNotify()
        {
            ChangeService.OnComponentChanged( Component, null, null, null );
        }

        /// <summary>
        /// Child designer locations are updated before the notification, so listeners see the new
        /// placement.
        /// </summary>
        internal void UpdateChildDesignersPlacement()
        {
            UpdateChildDesignerLocations();

            UpdateReportItemAndNotify();
        }

        #region IReportComponentDesigner Members

        /// <summary>
        /// While suppressed, this returns true without raising anything, so callers such as Delete
        /// go ahead as if the change were allowed.
        /// </summary>
        internal override bool RaiseLayoutChanging( LayoutChangeType changeType, string memberName, object oldValue, object newValue )
        {
            return _supressRaiseLayoutChangeEvents || base.RaiseLayoutChanging( changeType, memberName, oldValue, newValue );
        }

        internal override void RaiseLayoutChanged( LayoutChangeType changeType )
        {
            if( !_supressRaiseLayoutChangeEvents )
            {
                base.RaiseLayoutChanged( changeType );
            }
        }

        #endregion IReportComponentDesigner Members

        #region Overflow processing

        /// <summary>
        /// Searches every page's top-level overflow items for the first whose overflow target name
        /// equals the given item's name, compared case-sensitively with the invariant culture. It
        /// returns null when none does.
        /// </summary>
        internal ReportItem FindReferencingOverflowItem( ReportItem reference )
        {
            ReportItem referenceItem = reference;
            return this.FixedPage.Pages.SelectMany( b => b.GetTopLevelOverflowItems() ).FirstOrDefault( c => string.Compare( c.GetOverflowName(), referenceItem.Name, StringComparison.InvariantCulture ) == 0 );
        }

        /// <summary>
        /// Walks backwards along an overflow chain. If A overflows into B and B into C, starting
        /// from C finds B, then A, then nothing, and returns A. A null item returns null.
        /// </summary>
        internal ReportItem GetOverflowOrigin( ReportItem item )
        {
            ReportItem origin = null;
            while( item != null )
            {
                origin = item;
                item = FindReferencingOverflowItem( origin );
            }
            return origin;
        }

        /// <summary>
        /// Takes twice the report designer's left margin from the base visible width and twice its
        /// top margin from the height, all in twips. An empty base area is returned unchanged.
        /// </summary>
        protected internal override SizeF GetVisibleArea()
        {
            SizeF base_result = base.GetVisibleArea();
            if( base_result.IsEmpty )
                return base_result;

            int vertMarginWidth = this.ConversionService.HorizontalLengthToDisplayUnits( ReportDesigner.Margins.Left );
            int horzMarginWidth = this.ConversionService.VerticalLengthToDisplayUnits( ReportDesigner.Margins.Top );
            DesignPoint docMargins = this.ConversionService.ToDesignPoint( new Point( vertMarginWidth * 2, horzMarginWidth * 2 ), ComponentWidth.OriginalUnit );
            var result = new SizeF( base_result.Width - docMargins.Left.ToTwips(), base_result.Height - docMargins.Top.ToTwips() );
            return result;
        }

        /// <summary>
        /// Shadow property exposed in the Data category. It reads and writes FixedPage.DataSetName
        /// and reads as an empty string when there is no FixedPage.
        /// </summary>
        [Category( "Data" )]
        [ShadowProperty( "PropertyDataSetName", "PropertyDataSetNameDescription" )]
        [TypeConverter( typeof( DataSetNameConverter ) )]
        private string DataSetName
        {
            get
            {
                if( FixedPage == null )
                    return String.Empty;
                return FixedPage.DataSetName;
            }
            set
            {
                if( FixedPage != null )
                    FixedPage.DataSetName = value;
            }
        }
        #endregion

        #region ShadowProperties

        /// <summary>
        /// Removes the inherited RepeatWith shadow property and adds a Grouping property in the
        /// Data category. The new FixedPage instance is passed to AddProperty together with the
        /// Grouping selector.
        /// </summary>
        private void AddShadowProxies()
        {
            var page = new FixedPage();

            ShadowProperties.Remove( "RepeatWith" );
            AddProperty( page, x => x.Grouping,
                Categories.Data,
                new DescriptionAttribute( CommonResources.PropertyGroupingDescription ),
                new DisplayNameAttribute( CommonResources.PropertyGrouping ) );
        }

        #endregion

        /// <summary>
        /// Runs its cleanup only once. With disposing true, events are detached first, then
        /// descriptors, glyphs and report items are destroyed. Whatever happens, base disposal runs
        /// afterwards with RemoveAllResources set by the undo state, and the flag is restored to
        /// true.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( _isDisposed )
                return;

            try
            {
                if( disposing )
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
                // Looks up the undo service through the host's IServiceContainer. If any link is
                // missing, the service is null and RemoveAllResources stays true. During an undo
                // it becomes false for the base disposal.
                var service = ( GetDesignerHost()?.GetService( typeof( IServiceContainer ) ) as IServiceContainer )?.GetService( typeof( UndoService ) ) as UndoService;
                RemoveAllResources = service == null || !service.UndoInProgress;
                try
                {
                    base.Dispose( disposing );
                }
                finally
                {
                    RemoveAllResources = true;
                }
            }
        }

        #region Events

        private void AttachEvents()
        {
            if( NotificationService != null )
            {
                NotificationService.ComponentAdded += ComponentAdded;
            }
        }

        /// <summary>
        /// Reacts only when this FixedPage is the sender and the added component is a report item.
        /// Synchronization runs inside one ComponentUpdate with no size change.
        /// </summary>
        private void ComponentAdded( object sender, ComponentEventArgs e )
        {
            if( e.Component == null || sender != Component )
                return;

            if( !( e.Component is ReportItem ) )
                return;

            using( new ComponentUpdate( Component ) )
            {
                SynchronizeFixedPageWithPages( true, false );
            }
        }

        private void DetachEvents()
        {
            if( NotificationService != null )
            {
                NotificationService.ComponentAdded -= ComponentAdded;
            }
        }

        #endregion

        private void EnsureDefaultControlGlyphInitialized()
        {
            if( _defaultControlGlyph == null )
                _defaultControlGlyph = new FixedPageGlyph( this );
        }

        /// <summary>
        /// If a glyph for the active page already exists, the designer is removed from and re-added
        /// to the default adorner, so it is listed once. Otherwise the old glyphs are cleared and a
        /// new one is made for the active page. Child designer locations are refreshed in both
        /// cases.
        /// </summary>
        private void EnsureContainerGlyphsInitialized()
        {
            var host = ( DefaultServiceProvider )GetDesignerHost();
            host.PreventLayerNameChanges = true;
            try
            {
                PageGlyph pageGlyph = null;
                foreach( Glyph containerGlyph in ContainerGlyphs )
                {
                    var currentPageGlyph = containerGlyph as PageGlyph;
                    if( currentPageGlyph == null || currentPageGlyph.PageIndex != ActivePageIndex )
                        continue;

                    pageGlyph = currentPageGlyph;
                    break;
                }
                if( pageGlyph != null )
                {
                    BehaviorService.RemoveFromDefaultAdorner( this );
                    BehaviorService.AddToDefaultAdorner( this );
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

        /// <summary>
        /// Only the active page gets a glyph, which keeps ContainerGlyphs to one entry, as
        /// ActivePageGlyph expects.
        /// </summary>
        private void CreateContainerGlyphs()
        {
            ContainerGlyphs.Add( new PageGlyph( this, ActivePageIndex ) );
            BehaviorService.AddToDefaultAdorner( this );
        }

        /// <summary>
        /// Returns the page whose top-level items include the item, or null when the item is nested
        /// or on no page.
        /// </summary>
        private Page GetContainerPageForItem( ReportItem item )
        {
            foreach( Page page in FixedPage.Pages )
            {
                if( page.ReportItems.Contains( item ) )
                {
                    return page;
                }
            }
            return null;
        }

        /// <summary>
        /// A null item throws. Returns false when the item is not on the page or a layout-changing
        /// listener refuses the delete. Otherwise the item is removed, LayoutChanged is raised and
        /// a change notification follows.
        /// </summary>
        private bool Delete( Page container, ReportItem item )
        {
            if( item == null )
                throw new ArgumentNullException( "item" );

            if( !container.ReportItems.Contains( item ) )
                return false;

            if( !RaiseLayoutChanging( LayoutChangeType.ControlDelete, item.Name, null, item ) )
                return false;

            container.ReportItems.Remove( item );

            RaiseLayoutChanged( LayoutChangeType.ControlDelete );

            UpdateReportItemAndNotify();
            return true;
        }

        /// <summary>
        /// A null item throws, and an item already on the page is not added again. Without a zIndex
        /// the item gets the next free ZIndex and is appended. With one, it goes after the leading
        /// items whose ZIndex is smaller. For items with ZIndex 1, 2 and 5, zIndex 3 counts two
        /// items and inserts at position 2.
        /// </summary>
        private bool Insert( Page container, ReportItem item, int? zIndex )
        {
            if( item == null )
                throw new ArgumentNullException( "item" );

            if( container.ReportItems.Contains( item ) )
                return false;

            if( zIndex == null )
            {
                var next = GetNextZindex( container );
                if( next > 0 )
                    item.ZIndex = next;

                container.ReportItems.Add( item );
            }
            else
            {
                int itemCount = container.ReportItems.TakeWhile( d => d.ZIndex < zIndex ).Count();
                container.ReportItems.Insert( itemCount, item );
            }
            item.Parent = container;

            UpdateReportItemAndNotify();
            return true;
        }

        /// <summary>
        /// One more than the largest ZIndex on the page, and never below 1. Items with ZIndex 2 and
        /// 7 give 8, and an empty page gives 1. Null entries are skipped.
        /// </summary>
        private int GetNextZindex( Page container )
        {
            int nextZIndex = 1;
            for( int i = 0; i < container.ReportItems.Count; i++ )
            {
                if( container.ReportItems[ i ] == null )
                    continue;
                if( container.ReportItems[ i ].ZIndex >= nextZIndex )
                    nextZIndex = container.ReportItems[ i ].ZIndex + 1;
            }

            return nextZIndex;
        }

        /// <summary>
        /// Every entry is cast to PageGlyph, so ContainerGlyphs may hold only page glyphs. Adapters
        /// are detached rather than disposed, then the designer leaves the default adorner and the
        /// glyph list and child controls are emptied.
        /// </summary>
        private void ClearContainerGlyphs()
        {
            foreach( PageGlyph pageGlyph in ContainerGlyphs )
            {
                pageGlyph.DetachAdapter();
            }
            BehaviorService.RemoveFromDefaultAdorner( this );
            ContainerGlyphs.Clear();
            Controls.Clear();
        }

        /// <summary>
        /// Disposes each glyph, which also disposes its adapter, before the same clearing
        /// ClearContainerGlyphs does.
        /// </summary>
        private void DestroyContainerGlyphs()
        {
            foreach( PageGlyph pageGlyph in ContainerGlyphs )
            {
                pageGlyph.Dispose();
            }
            ClearContainerGlyphs();
        }

        /// <summary>
        /// Each active page margin passes through MakeValid with the report designer's matching
        /// margin as fallback.
        /// </summary>
        internal DesignMargins GetActivePageMargins()
        {
            DesignMargins reporDesignerMargins = GetReportDesigner().Margins;
            return new DesignMargins( LengthHelper.MakeValid( ActivePage.LeftMargin, reporDesignerMargins.Left ),
                LengthHelper.MakeValid( ActivePage.RightMargin, reporDesignerMargins.Right ), LengthHelper.MakeValid( ActivePage.TopMargin, reporDesignerMargins.Top ),
                LengthHelper.MakeValid( ActivePage.BottomMargin, reporDesignerMargins.Bottom ) );
        }

        /// <summary>
        /// Each active page dimension passes through MakeValidAndNonZero with the report designer's
        /// page size as fallback.
        /// </summary>
        internal DesignSize GetActivePageSize()
        {
            PageDesignSize reportDesignerSize = GetReportDesigner().PageSizeInternal;
            return new DesignSize( LengthHelper.MakeValidAndNonZero( ActivePage.Width, reportDesignerSize.Width ), LengthHelper.MakeValidAndNonZero( ActivePage.Height, reportDesignerSize.Height ) );
        }

        /// <summary>
        /// The given display rectangle moved in by the active page's left and top margins and
        /// shrunk by the margin sums.
        /// </summary>
        internal Rectangle GetMarginBounds( Rectangle rc )
        {
            Rectangle result = rc;
            DesignMargins activePageMargins = GetActivePageMargins();
            result.X += this.ConversionService.ToDisplayWidth( activePageMargins.Left );
            result.Y += this.ConversionService.ToDisplayHeight( activePageMargins.Top );
            result.Width -= this.ConversionService.ToDisplayWidth( activePageMargins.Left + activePageMargins.Right );
            result.Height -= this.ConversionService.ToDisplayHeight( activePageMargins.Top + activePageMargins.Bottom );
            return result;
        }

        /// <summary>
        /// Margin area in twips. For an 8.5in x 11in page (12240 x 15840 twips) with 1in margins
        /// (1440 twips), the result is x 1440, y 1440, width 9360, height 12960.
        /// </summary>
        private RectangleF GetMarginBounds()
        {
            DesignMargins margins = GetActivePageMargins();
            DesignSize size = GetActivePageSize();
            return new RectangleF( margins.Left.ToTwips(), margins.Top.ToTwips(), size.Width.ToTwips() - margins.Left.ToTwips() - margins.Right.ToTwips(),
                size.Height.ToTwips() - margins.Top.ToTwips() - margins.Bottom.ToTwips() );
        }

        /// <summary>
        /// Same area as GetMarginBounds but kept as Lengths, so callers can compare it with item
        /// sizes in their own units.
        /// </summary>
        internal DesignSize GetClientSize()
        {
            DesignMargins margins = GetActivePageMargins();
            DesignSize size = GetActivePageSize();
            return new DesignSize( size.Width - margins.Left - margins.Right, size.Height - margins.Top - margins.Bottom );
        }

        /// <summary>
        /// Child coordinates are relative to the margin area, so they are offset by the left and
        /// top margins.
        /// </summary>
        internal override SizeF GetReportOffsetForChild( ReportComponent component )
        {
            return new SizeF( GetMarginBounds().Location );
        }

        /// <summary>
        /// Copies a page and inserts the copy right after it. A pageIndex equal to Pages.Count
        /// copies the last page. Items are cloned and overflow items swapped for placeholders
        /// before the copy is inserted. The copy is then selected and the overflow names are
        /// linked, with repainting off and RemoveAllResources false until the finally block.
        /// </summary>
        internal void DuplicatePage( int pageIndex )
        {
            if( pageIndex < 0 || pageIndex > this.FixedPage.Pages.Count )
            {
                return;
            }
            int originalPageIndex = pageIndex == this.FixedPage.Pages.Count ? pageIndex - 1 : pageIndex;
            Page originalPage = this.FixedPage.Pages[ originalPageIndex ];
            var newPage = new Page();
            var host = ( DefaultServiceProvider ) this.GetDesignerHost();
            host.PreventLayerNameChanges = true;
            IDictionary<string, ReportItem> ophs = CreateDuplicate( host, originalPage, newPage );

            bool repaintingState = BehaviorService.RepaintingDisabled;
            try
            {
                RemoveAllResources = false;
                BehaviorService.RepaintingDisabled = true;
                using( new ComponentUpdate( Component ) )
                {
                    this.FixedPage.Pages.Insert( pageIndex + 1, newPage );
                    ClearContainerGlyphs();
                    this.EnsurePageDescriptorsInitialized();
                    this.UpdateReportItemAndNotify();
                    this.SelectPage( pageIndex + 1 );
                    // Links names using the original page's items and the map from original names
                    // to placeholders, so original items point at their placeholders on the copy.
                    MaintainOverflowChains( originalPage, ophs );

                }
            }
            finally
            {
                BehaviorService.RepaintingDisabled = repaintingState;
                RemoveAllResources = true;
                host.PreventLayerNameChanges = false;
            }
        }

        /// <summary>
        /// Copies the page settings, then clones each top-level item without siting it. Items
        /// ReplaceWithOph takes over are skipped. The others are added, and cloned placeholders are
        /// recorded by name in the returned map.
        /// </summary>
        private static IDictionary<string, ReportItem> CreateDuplicate( DefaultServiceProvider host, IRdlContainer source, IRdlContainer destination )
        {
            DuplicatePageSettings( source as Page, destination as Page );

            IDictionary<string, ReportItem> result = new Dictionary<string, ReportItem>();

            foreach( ReportItem reportItem in source.ReportItems )
            {
                ReportItem clonedItem = new SerializedReportItem( reportItem ).DeserializeWithoutSiting( host );
                if( ReplaceWithOph( host, source, destination, clonedItem, result ) )
                    continue;

                destination.ReportItems.Add( clonedItem );
                if( clonedItem is OverflowPlaceHolder )
                    result.Add( clonedItem.Name, clonedItem );
            }

            return result;
        }

        /// <summary>
        /// Style and Visibility are cloned so the two pages do not share objects. Orientation,
        /// margins, size and the empty-placeholder setting are copied as values.
        /// </summary>
        private static void DuplicatePageSettings( Page sourcePage, Page duplicatedPage )
        {
            if( sourcePage == null || duplicatedPage == null )
                return;

            duplicatedPage.PaperOrientation = sourcePage.PaperOrientation;
            duplicatedPage.Style = DesignerUtilities.Clone( sourcePage.Style ) as Style;
            duplicatedPage.Visibility = DesignerUtilities.Clone( sourcePage.Visibility ) as Visibility;
            duplicatedPage.ThrowIfPlaceHoldersEmpty = sourcePage.ThrowIfPlaceHoldersEmpty;

            duplicatedPage.LeftMargin = sourcePage.LeftMargin;
            duplicatedPage.RightMargin = sourcePage.RightMargin;
            duplicatedPage.TopMargin = sourcePage.TopMargin;
            duplicatedPage.BottomMargin = sourcePage.BottomMargin;

            duplicatedPage.Width = sourcePage.Width;
            duplicatedPage.Height = sourcePage.Height;
        }

        /// <summary>
        /// An overflow item with a same-named overflow item in the source page is swapped for a new
        /// placeholder, mapped from its name, and the method returns true. For any other container,
        /// existing placeholders among its children are recorded and other children are processed
        /// recursively inside the cloned container. Those nested swaps return false, so the
        /// enclosing container itself is still added.
        /// </summary>
        private static bool ReplaceWithOph( DefaultServiceProvider host, IRdlContainer sourceContainer, IRdlContainer destinationContainer, ReportItem clonedItem, IDictionary<string, ReportItem> ophMap )
        {
            if( clonedItem == null )
                return false;

            if( DesignerUtilities.IsOverflowItem( clonedItem ) )
            {
                if( GetChildDataRegion( sourceContainer, clonedItem.Name ) != null )
                {
                    var originalItem = clonedItem;
                    clonedItem = CreateOverflowPlaceHolder( host, originalItem );
                    ophMap.Add( originalItem.Name, clonedItem );
                    // The clone was never sited, so it is destroyed and taken out of the
                    // destination before the placeholder takes its place.
                    DesignerUtilities.DestroyComponentRecursively( originalItem );
                    destinationContainer.ReportItems.Remove( originalItem );
                    destinationContainer.ReportItems.Add( clonedItem );
                    return true;
                }
            }
            else
            {
                var childContainer = clonedItem as IRdlContainer;
                if( childContainer != null )
                {
                    // iterate over a copy of collection, because we're changing it
                    foreach( ReportItem childItem in childContainer.ReportItems.ToArray() )
                    {
                        if( childItem is OverflowPlaceHolder )
                            ophMap.Add( childItem.Name, childItem );
                        else
                            ReplaceWithOph( host, sourceContainer, childContainer, childItem, ophMap );
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Depth-first search for an overflow item by name, ignoring case. It does not look inside
        /// overflow items and returns null for a null container or empty name.
        /// </summary>
        private static ReportItem GetChildDataRegion( IRdlContainer container, string reportItemName )
        {
            if( container == null || string.IsNullOrEmpty( reportItemName ) )
                return null;

            foreach( ReportItem reportItem in container.ReportItems )
            {
                if( DesignerUtilities.IsOverflowItem( reportItem ) )
                {
                    if( string.Compare( reportItem.Name, reportItemName, true ) == 0 )
                        return reportItem;

                    continue;
                }
                ReportItem dr = GetChildDataRegion( reportItem as IRdlContainer, reportItemName );
                if( dr != null )
                    return dr;
            }

            return null;
        }

        /// <summary>
        /// The placeholder gets a new unique name, the original's layer and position, and the
        /// original's fixed size rather than its plain Width and Height.
        /// </summary>
        private static ReportItem CreateOverflowPlaceHolder( DefaultServiceProvider host, ReportItem originalItem )
        {
            if( originalItem == null )
                return null;

            DesignSize size = new DesignSize( originalItem.Width, originalItem.Height );
            DesignSize fixedSize = DesignerUtilities.GetFixedSize( originalItem, size );
            return new OverflowPlaceHolder
            {
                Name = host.GetNewComponentName( typeof( OverflowPlaceHolder ) ),
                LayerName = originalItem.LayerName,
                Width = fixedSize.Width,
                Height = fixedSize.Height,
                Left = originalItem.Left,
                Top = originalItem.Top
            };
        }

        /// <summary>
        /// For each pair of original name and new item, finds the named item in the container. If
        /// it has no overflow target, it gets the new item. If it already overflows into an item
        /// that is also a key in the map, the new item is made to overflow into that key's new
        /// item. Example: A overflows into B, both replaced by P1 and P2, so P1 gets overflow
        /// target P2.
        /// </summary>
        private static void MaintainOverflowChains( IRdlContainer newContainer, IDictionary<string, ReportItem> replacedItemsMap )
        {
            IList<ReportItem> newItems = new List<ReportItem>( replacedItemsMap.Values );

            foreach( KeyValuePair<string, ReportItem> kvp in replacedItemsMap )
            {
                ReportItem destItem = DesignerUtilities.FindReportItemRecursively( newContainer.ReportItems, kvp.Key );
                if( destItem == null )
                    continue;

                string overflowName = DesignerUtilities.GetOverflowName( destItem );
                if( string.IsNullOrEmpty( overflowName ) )
                {
                    DesignerUtilities.SetOverflowName( destItem, kvp.Value.Name );
                    continue;
                }

                ReportItem item;
                if( !replacedItemsMap.TryGetValue( overflowName, out item ) )
                    continue;

                newItems.Remove( item );
                DesignerUtilities.SetOverflowName( kvp.Value, item.Name );
            }
        }

        /// <summary>
        /// Removes a page and keeps a valid active page. The index drops by one when the active
        /// page comes after the deleted one or is the last page. With three pages and page 2
        /// active, deleting page 0 makes index 1 active, which is the same page. Glyphs are
        /// destroyed, the callback runs, then descriptors, glyphs, the notification and the size
        /// are rebuilt.
        /// </summary>
        internal void DeletePage( int pageIndex, Action<int> operation )
        {
            if( pageIndex < 0 || pageIndex >= this.FixedPage.Pages.Count )
            {
                return;
            }

            bool repaintingState = BehaviorService.RepaintingDisabled;
            try
            {
                BehaviorService.RepaintingDisabled = true;
                using( new ComponentUpdate( Component ) )
                {
                    if( ( this.ActivePageIndex > pageIndex ) || ( ( this.ActivePageIndex == ( this.Component.Pages.Count - 1 ) ) ) )
                    {
                        this.ActivePageIndex -= 1;
                    }
                    this.Component.Pages.RemoveAt( pageIndex );

                    this.DestroyContainerGlyphs();
                    // When SelectPage is called here, ActivePageIndex already equals the index, so
                    // it only syncs the tab. The rebuild happens on the next lines.
                    operation( this.ActivePageIndex );
                    this.EnsurePageDescriptorsInitialized();
                    this.EnsureContainerGlyphsInitialized();
                    this.UpdateReportItemAndNotify();
                    this.UpdateRootDesignerSize();
                }
            }
            finally
            {
                BehaviorService.RepaintingDisabled = repaintingState;
            }
        }

        /// <summary>
        /// Moves a page by removing it and then inserting it at targetIndex, so targetIndex counts
        /// positions after the removal and must be from 0 to Pages.Count - 1. Pages A, B, C with
        /// source 0 and target 2 become B, C, A, and the moved page becomes active.
        /// </summary>
        private void DoDragDropPage( int sourceIndex, int targetIndex )
        {
            if( sourceIndex < 0 || sourceIndex >= FixedPage.Pages.Count || FixedPage.Pages.Count < 2 )
                return;
            using( new ComponentUpdate( Component ) )
            {
                RemoveAllResources = false;
                try
                {
                    Page sourcePage = Component.Pages[ sourceIndex ];
                    Component.Pages.RemoveAt( sourceIndex );
                    Component.Pages.Insert( targetIndex, sourcePage );
                    ActivePageIndex = targetIndex;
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

        /// <summary>
        /// Rebuilds the active page glyph with layer name changes blocked until the finally block.
        /// </summary>
        private void UpdateComponents()
        {
            var host = ( DefaultServiceProvider )GetDesignerHost();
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

        /// <summary>
        /// Does nothing for an index out of range or during a nested call. For a new index it makes
        /// that page active, rebuilds descriptors and glyph, selects its tab, drops cached
        /// rendering objects and resizes. For the same index it only re-syncs the tab. Afterwards
        /// it invalidates, selects the page descriptor and takes focus.
        /// </summary>
        private void SelectPage( int pageIndex )
        {
            if( pageIndex < 0 || pageIndex >= FixedPage.Pages.Count || _selectPageInProgress )
            {
                return;
            }

            try
            {
                _selectPageInProgress = true;
                bool repaintingState = BehaviorService.RepaintingDisabled;
                try
                {
                    RemoveAllResources = false;
                    BehaviorService.RepaintingDisabled = true;

                    if( ActivePageIndex != pageIndex )
                    {
                        ActivePageIndex = pageIndex;
                        EnsurePageDescriptorsInitialized();
                        EnsureContainerGlyphsInitialized();
                        TabPagesService.SelectTab( pageIndex );
                        // Rendering objects include the background cache, which belongs to the
                        // previous page's style and image.
                        DeleteRenderingObjects();
                        UpdateRootDesignerSize();
                    }
                    else
                    {
                        if( TabPagesService.SelectedTabIndex != pageIndex )
                        {
                            TabPagesService.SelectTab( pageIndex );
                        }
                    }
                }
                finally
                {
                    BehaviorService.RepaintingDisabled = repaintingState;
                    RemoveAllResources = true;
                }

                BehaviorService.Invalidate();
                SelectionService.SetSelectedComponents( new[] { ActivePageDescriptor }, SelectionTypes.Replace );
                Focus();
            }
            finally
            {
                _selectPageInProgress = false;
            }
        }

        /// <summary>
        /// Control size and location follow the active page, then the report designer resizes its
        /// body area for this FixedPage.
        /// </summary>
        internal void UpdateRootDesignerSize()
        {
            Size = this.ConversionService.ToDisplaySize( ComponentWidth, ComponentHeight );
            Location = this.ConversionService.ToDisplayPoint( ComponentLeft, ComponentTop );

            this.ReportDesigner.UpdateBodyDesignerSize( FixedPage );
        }

        /// <summary>
        /// Inserts a blank page at pageIndex, ahead of the page currently there, or at the end when
        /// pageIndex equals Pages.Count. It does not select the new page: the glyphs are cleared,
        /// and OnInsertPage's SelectPage call rebuilds them for the new page.
        /// </summary>
        private void InsertPage( int pageIndex )
        {
            if( pageIndex < 0 || pageIndex > this.FixedPage.Pages.Count )
            {
                return;
            }
            int originalPageIndex = pageIndex == this.FixedPage.Pages.Count ? pageIndex - 1 : pageIndex;
            Page originalPage = this.FixedPage.Pages[ originalPageIndex ];
            var newPage = new Page();
            using( new ComponentUpdate( Component ) )
            {
                RemoveAllResources = false;
                try
                {
                    Component.Pages.Insert( pageIndex, newPage );
                    ClearContainerGlyphs();
                    this.EnsurePageDescriptorsInitialized();
                    this.UpdateReportItemAndNotify();
                    this.UpdateRootDesignerSize();
                }
                finally
                {
                    RemoveAllResources = true;
                }
            }
        }

        #region Implementation of IDataSetItemDropHost

        /// <summary>
        /// Handles a whole data set dropped on the page. A drop request carrying the data set's
        /// name is passed to the data region wizard action and then turned into a report item. The
        /// item is added at the drop point through the default glyph's container. It stops when no
        /// item comes back or the container refuses it.
        /// </summary>
        void IDataSetItemDropHost.Add( IDataSet dataSet, DesignPoint pointInClient )
        {
            DropItemRequest wizardDataBind = new DropItemRequest( pointInClient, DesignSize.Empty, dataSet.Name, true, dataSet.Name, null );

            var service = GetService( typeof( IARDesignerService ) ) as IARDesignerService;
            service?.ExecuteAction( DesignerAction.OpenDataRegionWizard, wizardDataBind );

            IDesignerHost host = GetDesignerHost();
            ReportItem newReportItem = ReportItemWizardHelper2.ProcessComponentDesigner( wizardDataBind, host ).Item1;

            if( newReportItem == null )
                return;
            if( !DefaultGlyph.Container.Add( newReportItem, pointInClient ) )
                return;

            ValidateBounds();
        }

        /// <summary>
        /// Any data set drop is accepted, so PageBehavior leaves data set drops to the base
        /// behavior rather than binding them as fields.
        /// </summary>
        bool IDataSetItemDropHost.CanAccept()
        {
            return true;
        }

        #endregion

        /// <summary>
        /// Which smart panel page CreateWizard builds. OnEditAction sets it, and it starts as
        /// HomePage, the enum's first member.
        /// </summary>
        private SmartPanelPage SmartPanelTarget { get; set; }

        /// <summary>
        /// Exposes the descriptor list itself rather than a copy, so it changes whenever
        /// EnsurePageDescriptorsInitialized rebuilds it, and it is null before the first build.
        /// </summary>
        internal IList<PageDescriptor> PageDescriptors => _pageDescriptors;

        private enum SmartPanelPage
        {
            HomePage,
            GroupingPage
        }
    }
}
