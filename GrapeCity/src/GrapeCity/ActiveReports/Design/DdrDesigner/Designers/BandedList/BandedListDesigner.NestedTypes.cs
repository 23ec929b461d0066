/*
 * Gives BandedListDesigner its band-by-band editing surface. Each band becomes a BandGlyph
 * container whose adapter keeps child items inside the list's maximal size; BandedListGlyph draws
 * the list body, and adorner glyphs draw a selection image and the band titles. Behaviours send
 * mouse, keyboard, drag-drop and field-selection input either to the whole list
 * (BandedListBehavior) or to the active band (BandBehavior), which resizes a band vertically and
 * writes the new height to its descriptor. BandedListActionList supplies smart-tag items and
 * commands for z-order, paste, header, footer and group toggling, and smart panels. Most edits end
 * with SynchronizeBandedListWithBands or UpdateCustomReportItemAndNotify, which fill the per-band
 * BandInfo cache and keep designer, descriptors and component in step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.SnapLines;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Matrix;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.Win.Internal;
using CommandID = System.ComponentModel.Design.CommandID;
using ComponentChangingEventArgs = System.ComponentModel.Design.ComponentChangingEventArgs;
using DesignerTransaction = System.ComponentModel.Design.DesignerTransaction;
using IDesignerHost = System.ComponentModel.Design.IDesignerHost;
using Rectangle = System.Drawing.Rectangle;
using SelectionTypes = System.ComponentModel.Design.SelectionTypes;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.BandedList
{
    using ContainerGlyph = GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.ContainerGlyph;
    public sealed partial class BandedListDesigner
    {
        /// <summary>
        /// Adapter for one band's item collection. It overrides only the placement check, so items
        /// dropped into a band or moved within it are pulled back inside the room the whole list
        /// may occupy.
        /// </summary>
        internal sealed class BandedListContainerAdapter : ReportItemContainerAdapter
        {
            /// <summary>
            /// Kept as the concrete designer type so the band-aware limits (MaximalSize,
            /// ComponentHeight, ActiveBand) can be read.
            /// </summary>
            private readonly BandedListDesigner _designer;
            public BandedListContainerAdapter(BandedListDesigner designer, ReportItemCollection items) : base(designer, items)
            {
                _designer = designer;
            }

            /// <summary>
            /// Shifts only the location; the size is never changed, and each axis is checked on its
            /// own. With an active band, the height limit is the list's maximal height minus its
            /// current height plus that band's height, i.e. how tall the band could become.
            /// Example: maximal 10in, list 3in and active band 1in give a limit of 8in, so an item
            /// 2in tall at top 7in moves to top 6in. A limit smaller than the item gives position
            /// zero, never a negative one.
            /// </summary>
            internal override void FixLocationAndSize(ref DesignPoint location, ref DesignSize size, ReportItem item)
            {
                DesignSize maximalSize = _designer.MaximalSize;

                if (_designer.ActiveBand != null)
                {
                    maximalSize = new DesignSize(maximalSize.Width, maximalSize.Height - _designer.ComponentHeight +
                        _designer.ActiveBand.Band.Height);
                }

                // Example: with a width limit of 6in, an item 2in wide at left 5in reaches 7in, so
                // it moves to left 4in; an item 8in wide gets left 0.
                if (location.Left + size.Width > maximalSize.Width)
                {
                    Length left = maximalSize.Width - size.Width;
                    location = new DesignPoint(left < Length.Zero ? Length.Zero : left, location.Top);
                }

                if (location.Top + size.Height > maximalSize.Height)
                {
                    Length top = maximalSize.Height - size.Height;
                    location = new DesignPoint(location.Left, top < Length.Zero ? Length.Zero : top);
                }
            }
        }

        /// <summary>
        /// Container glyph for one band. It spans the designer's full width and the band's pixel
        /// height at the band's cached offset. It owns an adapter over that band's items and uses
        /// BandBehavior, so clicks, drops and bottom-edge drags act on this band.
        /// </summary>
        internal sealed class BandGlyph : ContainerGlyph
        {
            /// <summary>
            /// Pixel height of the strip along the bottom edge where GetHitTest returns the
            /// vertical-resize cursor.
            /// </summary>
            private const int DragAreaHeight = 3;

            private readonly BandedListDesigner _designer;
            private readonly Band _band;
            /// <summary>
            /// Recomputed only inside the Bounds getter, and only while the behaviour allows
            /// moving. GetHitTest therefore sees the strip from the last Bounds read, and the strip
            /// is empty until the first one.
            /// </summary>
            private Rectangle _dragArea;

            /// <summary>
            /// The base constructor gets a SnapDragControlBehavior, which is then replaced by
            /// BandBehavior. The adapter wraps band.ReportItems, so the container adds and removes
            /// items in that band's own collection.
            /// </summary>
            internal BandGlyph(BandedListDesigner designer, Band band) : base(new SnapDragControlBehavior(), designer,
                new BandedListContainerAdapter(designer, band.ReportItems))
            {
                _designer = designer;
                _band = band;
                Behavior = new BandedListDesigner.BandBehavior(designer);
                // The handlers hooked here are unhooked in Dispose, before the container itself is
                // disposed.
                AttachEvents();
            }

            /// <summary>
            /// Bottom-right corner of the smallest box holding all of this band's items, measured
            /// from the band's origin. It is the least width and height the band can take without
            /// cutting an item. Example: items spanning from (1in, 0.5in) with size (2in, 0.25in)
            /// give (3in, 0.75in).
            /// </summary>
            internal DesignSize MinimalSize
            {
                get
                {
                    Container.GetMinimalBounds(out var minimalDesignLoaction, out var minimalDesignSize);

                    return new DesignSize(minimalDesignLoaction.Left + minimalDesignSize.Width,
                        minimalDesignLoaction.Top + minimalDesignSize.Height);
                }
            }

            internal Band Band
            {
                get
                {
                    return _band;
                }
            }

            private void AttachEvents()
            {
                Container.ReportItems.ItemAdded += ReportItemsChanged;
                Container.ReportItems.ItemRemoved += ReportItemsChanged;
            }

            private void DetachEvents()
            {
                Container.ReportItems.ItemAdded -= ReportItemsChanged;
                Container.ReportItems.ItemRemoved -= ReportItemsChanged;
            }

            /// <summary>
            /// Detaching comes first because the handlers live on the container's collection. When
            /// Container is null, only the base disposal runs.
            /// </summary>
            protected override void Dispose(bool disposing)
            {
                if (Container != null)
                {
                    DetachEvents();
                    Container.Dispose();
                }

                base.Dispose(disposing);
            }

            /// <summary>
            /// Rectangle in adorner-window coordinates. X and width come from the designer, Y adds
            /// the band's VerticalOffset from the BandInfo cache, and the height is GetBandHeight
            /// in pixels. Example: designer at (50, 100) in the adorner window, band offset 40 and
            /// height 30 give (50, 140, width, 30). A band missing from the cache gets offset 0 and
            /// height 0.
            /// </summary>
            public override Rectangle Bounds
            {
                get
                {
                    if (_designer == null)
                    {
                        return new Rectangle();
                    }

                    Point location = _designer.BehaviorService.ControlToAdornerWindow(_designer);

                    Rectangle bounds = new Rectangle(location.X, _designer.GetBandVerticalOffset(_band) + location.Y,
                        _designer.Width, _designer.GetBandHeight(_band));

                    // Side effect: the drag strip becomes the bottom DragAreaHeight pixels of
                    // these bounds, so resize hit testing follows zoom and layout changes.
                    if (Behavior != null && Behavior.CanMoveGlyph(this))
                        _dragArea = new Rectangle(bounds.Left, bounds.Bottom - DragAreaHeight, bounds.Width, DragAreaHeight);

                    return bounds;
                }
            }

            public override void Paint(PaintEventArgs e)
            {
                base.Paint(e);
                // Drawn after the base paint so the band outline lies on top.
                ControlPaint.DrawBorder(e.Graphics, Bounds, BandedListConstants.DefaultBorderColor,
                    ButtonBorderStyle.Solid);
            }

            public override Control ComponentDesigner
            {
                get
                {
                    return _designer;
                }
            }

            public override IComponent Component
            {
                get
                {
                    return _designer.Component;
                }
            }

            /// <summary>
            /// The drag strip is tested first. A point in the bottom 3 pixels yields SizeNS, which
            /// BandBehavior.GetSizeMoveCapabilities turns into vertical-only sizing. Anywhere else
            /// inside the band gets the behaviour's cursor, and null outside lets other glyphs take
            /// the point.
            /// </summary>
            public override Cursor GetHitTest(Point point)
            {
                if (_dragArea.Contains(point))
                {
                    return Cursors.SizeNS;
                }

                if (Bounds.Contains(point))
                {
                    return Behavior.Cursor;
                }

                return null;
            }

            /// <summary>
            /// Any item added to or removed from this band re-serializes the list into its custom
            /// report item, so the stored report follows the designer.
            /// </summary>
            private void ReportItemsChanged(object sender, ReportItemCollectionEventArgs e)
            {
                _designer.BandedListComponent.UpdateCustomReportItemAndNotify();
            }

            /// <summary>
            /// Every point in the band resolves to the band's descriptor, or to null if the bands
            /// are not built. The band, not the list, is therefore the object picked at that spot.
            /// </summary>
            internal override object GetObjectAtPoint(Point location)
            {
                return _designer.GetBandDescriptor(_band);
            }

            public override Guid UIContext
            {
                get
                {
                    return UIContexts.BandedListUIContext;
                }
            }

            /// <summary>
            /// Depth-first search that is true as soon as any item of this band is selected, or any
            /// component nested inside a container item at any depth. An empty band gives false.
            /// </summary>
            internal bool ContainsSelection()
            {
                foreach (ReportItem ri in Container.ReportItems)
                {
                    if (_designer.SelectionService.GetComponentSelected(ri))
                    {
                        return true;
                    }

                    if (ri is IReportComponentContainer rrc && ContainsSelection(rrc))
                    {
                        return true;
                    }
                }

                return false;
            }

            /// <summary>
            /// The same test one level down, over the container's Components instead of
            /// ReportItems, recursing into each nested container.
            /// </summary>
            private bool ContainsSelection(IReportComponentContainer container)
            {
                foreach (object item in container.Components)
                {
                    if (_designer.SelectionService.GetComponentSelected(item))
                    {
                        return true;
                    }

                    if (item is IReportComponentContainer idc && ContainsSelection(idc))
                    {
                        return true;
                    }
                }

                return false;
            }

            /// <summary>
            /// Report coordinates in twips. The origin is the list's report offset plus the heights
            /// of every band above this one (from GetReportOffsetForBand); the width is the list's
            /// width and the height is this band's own height.
            /// </summary>
            internal override RectangleF GetComponentBoundsAsTwips()
            {
                SizeF size = _designer.GetReportOffsetForBand(_band);

                return new RectangleF(size.Width, size.Height, _designer.ComponentWidth.ToTwips(),
                    _band.Height.ToTwips());
            }

            /// <summary>
            /// The active band keeps itself among the snap targets. Any other band leaves itself
            /// out, so its outline offers no snap lines while an item is dragged.
            /// </summary>
            internal override IEnumerable<Glyph> GetAllSnapGlyphs()
            {
                IEnumerable<Glyph> all = base.GetAllSnapGlyphs();

                if (this == _designer.ActiveBand)
                {
                    return all;
                }

                return Enumerable.Except<Glyph>(all, new[] { this });
            }
        }

        /// <summary>
        /// Body glyph of the whole list. It paints the outer border and the fixed-size frame,
        /// supplies snap points for every band edge, and lets the list be resized through
        /// BandedListBehavior.
        /// </summary>
        private sealed class BandedListGlyph : CompositeReportItemDesignerBase.ReportItemBodyGlyph
        {
            private readonly BandedListDesigner _designer;

            internal BandedListGlyph(BandedListDesigner designer) : base(designer.BehaviorService, designer)
            {
                _designer = designer;
                Behavior = new BandedListBehavior(designer);
            }

            /// <summary>
            /// One pixel wider and taller than the control, because a one-pixel DrawRectangle
            /// covers width+1 by height+1 pixels. Without this, the border drawn in Paint would
            /// lose its right and bottom lines.
            /// </summary>
            public override Rectangle ClipBounds
            {
                get
                {
                    Rectangle rect = ControlBounds;
                    rect.Width += 1;
                    rect.Height += 1;
                    return rect;
                }
            }

            /// <summary>
            /// While a fixed-size glyph exists, its frame bounds are reported instead of the body
            /// bounds, so hit testing and invalidation include the fixed-size frame.
            /// </summary>
            public override Rectangle Bounds
            {
                get
                {
                    if (_designer == null || _designer._fixedSizeGlyph == null)
                    {
                        return base.Bounds;
                    }
                    
                    return _designer._fixedSizeGlyph.GetFixedSizeBounds();
                }
            }

            /// <summary>
            /// Base location combined with the designer's current pixel size. Unlike Bounds it
            /// ignores the fixed-size frame, so Paint and ClipBounds outline the actual control.
            /// </summary>
            protected internal override Rectangle ControlBounds
            {
                get
                {
                    if (_designer == null)
                    {
                        return base.Bounds;
                    }

                    return new Rectangle(base.Bounds.Location, _designer.Size);
                }
            }

            /// <summary>
            /// The fixed-size frame is rendered first so the body and the border paint over it.
            /// </summary>
            public override void Paint(PaintEventArgs e)
            {
                if (_designer._fixedSizeGlyph != null)
                {
                    _designer._fixedSizeGlyph.RenderFixedSizeFrame(e.Graphics);
                }

                base.Paint(e);

                e.Graphics.DrawRectangle(new Pen(BandedListConstants.DefaultBorderColor), ControlBounds);
            }

            public override Guid UIContext
            {
                get
                {
                    return UIContexts.BandedListUIContext;
                }
            }

            /// <summary>
            /// Adds four snap points per band on top of the base points: top-left and top-right on
            /// the band's top edge, bottom-left and bottom-right on its bottom edge, with X/Y in
            /// twips. Each point also carries the band's rectangle in report lengths
            /// (ComponentTop/Left/Bottom/Right). Its origin, cTop/cLeft, is found by adding up the
            /// offsets of the designers above this one.
            /// </summary>
            internal override IEnumerable<SnapPoint2> GetFixedPoints()
            {
                RectangleF componentSize = GetComponentBoundsAsTwips();
                List<SnapPoint2> points = new List<SnapPoint2>( base.GetFixedPoints() );
                var designer = ComponentDesigner as ReportComponentDesigner;

                Length cTop = designer.ComponentTop;
                Length cLeft = designer.ComponentLeft;
                // Walks up until the parent is the body designer, adding each parent's
                // ComponentTop and ComponentLeft. When the parent is a table, tablix or matrix,
                // the current designer's CurrentLocation is also added before stepping up. The
                // loop needs a BodyDesigner somewhere above.
                while( !(designer.Parent is BodyDesigner) )
                {
                    if (designer.Parent is TableDesigner
                        || designer.Parent is TablixDesigner
                        || designer.Parent is MatrixDesigner )
                    {
                        DesignPoint currentLocation = ((ReportItemDesigner)designer).CurrentLocation;
                        cTop += currentLocation.Top;
                        cLeft += currentLocation.Left;
                    }

                    designer = designer.Parent; 
                    cTop += designer.ComponentTop; 
                    cLeft += designer.ComponentLeft;
                }

                // top runs in twips and cTop in lengths; both step down by each band's height in
                // order. Example: with the list top at 720 twips and bands of 0.5in and 1in, the
                // first band runs from 720 to 1440 and the second from 1440 to 2880.
                float top = componentSize.Top;
                foreach( var info in _designer._bands )
                {
                    points.Add( new SnapPoint2( SnapLineType.BoundTop, new PointF( componentSize.Left, top ), HitTestPoints.HitNull ) {
                        ComponentTop = cTop,
                        ComponentLeft = cLeft,
                        ComponentBottom = cTop + info.Height,
                        ComponentRight = cLeft + _designer.ComponentWidth
                    });
                    points.Add( new SnapPoint2( SnapLineType.BoundTop, new PointF( componentSize.Right, top ), HitTestPoints.HitNull ) {
                        ComponentTop = cTop,
                        ComponentLeft = cLeft,
                        ComponentBottom = cTop + info.Height,
                        ComponentRight = cLeft + _designer.ComponentWidth
                    });

                    top += info.Height.ToTwips();
                    points.Add( new SnapPoint2( SnapLineType.BoundBottom, new PointF( componentSize.Left, top ), HitTestPoints.HitNull ) {
                        ComponentTop = cTop,
                        ComponentLeft = cLeft,
                        ComponentBottom = cTop + info.Height,
                        ComponentRight = cLeft + _designer.ComponentWidth
                    });
                    points.Add( new SnapPoint2( SnapLineType.BoundBottom, new PointF( componentSize.Right, top ), HitTestPoints.HitNull ){
                        ComponentTop = cTop,
                        ComponentLeft = cLeft,
                        ComponentBottom = cTop + info.Height,
                        ComponentRight = cLeft + _designer.ComponentWidth
                    });
                    // Moves the length origin to the next band, so its ComponentTop starts where
                    // this band ends.
                    cTop += info.Height;
                }

                return points.AsReadOnly();
            }

            /// <summary>
            /// Each band's own snap glyphs come first, with an inactive band leaving itself out,
            /// followed by the body's base snap glyphs.
            /// </summary>
            internal override IEnumerable<Glyph> GetAllSnapGlyphs()
            {
                return Enumerable.Concat( 
                	Enumerable.SelectMany(Enumerable.Cast<Glyph>(_designer.ContainerGlyphs), a => a.GetAllSnapGlyphs()), 
                	base.GetAllSnapGlyphs());
            }
        }

        /// <summary>
        /// Adorner glyph that draws the list's selection image just outside its top-left corner;
        /// only the image area reacts to the mouse.
        /// </summary>
        private sealed class SelectionGlyph : Glyph
        {
            private readonly BandedListDesigner _designer;
            private System.Drawing.Image _selectionImage;
            private Rectangle _imageBounds;

            internal SelectionGlyph(BandedListDesigner designer) : base(new DefaultControlBehavior())
            {
                _designer = designer;
                // The glyph owns this transparent copy and frees it in Dispose.
                _selectionImage = ImageHelper2.MakeTransparentCopy(CommonResources.BandedListSelection);
            }

            /// <summary>
            /// Each read recomputes _imageBounds: the image's own size, placed at the designer's
            /// adorner origin, moved right by one image width and up by half its height. Example: a
            /// 16x16 image with the designer at (100, 200) lands at (116, 192). The value returned
            /// is the whole control glyph's bounds, not the image rectangle.
            /// </summary>
            public override Rectangle Bounds
            {
                get
                {
                    if (_designer == null || _selectionImage == null)
                    {
                        return new Rectangle();
                    }

                    _imageBounds = new Rectangle(0, 0, _selectionImage.Width, _selectionImage.Height);
                    _imageBounds.Location = _designer.BehaviorService.ControlToAdornerWindow(_designer);
                    _imageBounds.X += _imageBounds.Width;
                    _imageBounds.Y -= _imageBounds.Height / 2;

                    return _designer.ControlGlyph.Bounds;
                }
            }

            public override Control ComponentDesigner
            {
                get
                {
                    return _designer;
                }
            }

            public override IComponent Component
            {
                get
                {
                    return _designer.Component;
                }
            }

            /// <summary>
            /// Only the image rectangle, as last computed by Bounds, is hit. It shows SizeAll
            /// unless the behaviour refuses to move the glyph, in which case the behaviour's cursor
            /// is used.
            /// </summary>
            public override Cursor GetHitTest(Point point)
            {
                if (_imageBounds.Contains(point))
                {
                    if (Behavior != null)
                    {
                        if (!Behavior.CanMoveGlyph(this))
                        {
                            return Behavior.Cursor;
                        }
                    }

                    return Cursors.SizeAll;
                }

                return null;
            }

            /// <summary>
            /// Uses _imageBounds as left by the last Bounds read.
            /// </summary>
            public override void Paint(PaintEventArgs e)
            {
                e.Graphics.DrawImageUnscaled(_selectionImage, _imageBounds);
            }

            /// <summary>
            /// Called from the designer's Dispose. The image is set to null, so a second call does
            /// nothing.
            /// </summary>
            internal void Dispose()
            {
                if (_selectionImage != null)
                {
                    _selectionImage.Dispose();
                    _selectionImage = null;
                }
            }

            public override Guid UIContext
            {
                get
                {
                    return UIContexts.BandedListUIContext;
                }
            }
        }

        /// <summary>
        /// Title bar drawn just above the active band, showing that band's name on a concave
        /// background. It reports the band's descriptor as its component, and its behaviour focuses
        /// the designer on click.
        /// </summary>
        private sealed class BandSelectedTitleGlyph : Glyph
        {
            private readonly BandedListDesigner _designer;
            /// <summary>
            /// Set through SetSelectedBandGlyph. Null hides the bar, since Bounds is then empty and
            /// Paint returns early.
            /// </summary>
            private BandedListDesigner.BandGlyph _selectedBand;
            private IComponent _selectedComponent;
            private const string FontName = "Tahoma";
            private const int FontSize = 8;
            /// <summary>
            /// Pixels from the bar's left edge to the start of the name.
            /// </summary>
            private const int TextIndent = 40;

            internal BandSelectedTitleGlyph(BandedListDesigner designer) : base(new BandSelectedTitleBehavior())
            {
                _designer = designer;
            }

            /// <summary>
            /// TitleHeightLength converted to display pixels, so the bar follows the zoom.
            /// </summary>
            private int TitleHeight
            {
                get
                {
                    return _designer.ConversionService.ToDisplayHeight(TitleHeightLength);
                }
            }

            /// <summary>
            /// The active band's bounds moved up by the title height and trimmed to it, so the bar
            /// sits directly above the band at the same width.
            /// </summary>
            public override Rectangle Bounds
            {
                get
                {
                    if (_designer == null || _selectedBand == null)
                    {
                        return new Rectangle();
                    }

                    Rectangle bounds = _selectedBand.Bounds;
                    bounds.Y -= TitleHeight;
                    bounds.Height = TitleHeight;
                    return bounds;
                }
            }

            /// <summary>
            /// Called by SetActiveBand. The descriptor is looked up once here, so Component stays
            /// the same until the active band changes again.
            /// </summary>
            internal void SetSelectedBandGlyph(BandedListDesigner.BandGlyph selectedGlyph)
            {
                _selectedBand = selectedGlyph;
                if (_selectedBand != null)
                {
                    _selectedComponent = _designer.GetBandDescriptor(_selectedBand.Band);
                }
                else
                {
                    _selectedComponent = null;
                }
            }

            public override Control ComponentDesigner
            {
                get
                {
                    return _designer;
                }
            }

            public override IComponent Component
            {
                get
                {
                    return _selectedComponent;
                }
            }

            public override Cursor GetHitTest(Point point)
            {
                if (!Bounds.Contains(point))
                {
                    return null;
                }

                return Behavior.Cursor;
            }

            /// <summary>
            /// Returns at once for an empty bar. The font is built at the scaled size on each paint
            /// and disposed afterwards. The background covers the full bar, and the name goes into
            /// the area after TextIndent.
            /// </summary>
            public override void Paint(PaintEventArgs e)
            {
                if (Bounds.Height == 0 || Bounds.Width == 0)
                {
                    return;
                }

                using (Font font = new Font(FontName, _designer.ConversionService.ScaleFontSize(FontSize)))
                {
                    var render = new ControlRendering(_designer.Component.Site, null);

                    render.DrawHorizontalConcaveRectangle(Bounds, e.Graphics);

                    Rectangle bounds = new Rectangle(Bounds.Left + TextIndent, Bounds.Top, Bounds.Width - TextIndent,
                        Bounds.Height);
                    
                    if (bounds.Right > Bounds.Right)
                    {
                        bounds.Width = Math.Max(0, Bounds.Right - bounds.Left);
                    }

                    // The name is drawn only when the bar is taller than one line of the font, so
                    // no clipped half-line appears at small zoom.
                    if (bounds.Height > font.Height)
                    {
                        // A clone is configured so the shared GenericDefault format stays
                        // unchanged. It centres text vertically, aligns it left, trims at a
                        // character and lays out whole lines only.
                        StringFormat format = StringFormat.GenericDefault.Clone() as
                            StringFormat;
                        if (format != null)
                        {
                            format.LineAlignment = StringAlignment.Center;
                            format.Alignment = StringAlignment.Near;
                            format.Trimming = StringTrimming.Character;
                            format.FormatFlags = StringFormatFlags.LineLimit;
                        }

                        e.Graphics.DrawString(_selectedBand.Band.Name, font, SystemBrushes.ControlText, 
                            bounds, format);
                    }
                }

            }

            public override Guid UIContext
            {
                get
                {
                    return UIContexts.BandedListUIContext;
                }
            }

            /// <summary>
            /// Also used by InvalidateBands to extend the repainted area upward over this bar.
            /// </summary>
            internal static readonly Length TitleHeightLength = new Length("14pt");
        }

        /// <summary>
        /// Behaviour of the selected-band title bar. A click the base does not take gives keyboard
        /// focus to the list designer, unless focus is already inside it, and is then reported as
        /// handled so it goes no further.
        /// </summary>
        private sealed class BandSelectedTitleBehavior : TransparentBehavior
        {
            public override bool OnMouseDown(Glyph g, MouseButtons button, Point mouseLoc)
            {
                if (base.OnMouseDown(g, button, mouseLoc))
                {
                    return true;
                }

                // Without a glyph or its designer, the click is left unhandled.
                if (g == null || g.ComponentDesigner == null)
                {
                    return false;
                }

                if (!ReportDesignHelpers.ContainsFocus(g.ComponentDesigner))
                {
                    g.ComponentDesigner.Focus();
                }

                return true;
            }
        }

        /// <summary>
        /// Faint name label at the top-right of each band that is not active. It never claims the
        /// mouse, so clicks reach the band beneath.
        /// </summary>
        private sealed class BandTitleGlyph : Glyph
        {
            private readonly BandedListDesigner _designer;
            private BandedListDesigner.BandGlyph _selectedBand;
            private IComponent _selectedComponent;
            private const string FontName = "Tahoma";
            private const int FontSize = 7;
            private const int TextAdjustment = 2;
            /// <summary>
            /// Alpha out of 255 for both background and text, about a quarter opacity.
            /// </summary>
            private const int AlphaValue = 63;
            private static readonly Length TitleHeightLength = new Length("11pt");

            /// <summary>
            /// The band is fixed at construction. CreateNonSelectedBandTitles builds a new set of
            /// these each time the active band changes.
            /// </summary>
            internal BandTitleGlyph(BandedListDesigner designer, BandGlyph glyph) : base(new TransparentBehavior())
            {
                _designer = designer;
                SetBandGlyph(glyph);
            }

            private int TitleHeight
            {
                get
                {
                    return _designer.ConversionService.ToDisplayHeight(TitleHeightLength);
                }
            }

            /// <summary>
            /// The top strip of the band, no taller than the title height. A shorter band gives a
            /// shorter strip, and Paint then skips it.
            /// </summary>
            public override Rectangle Bounds
            {
                get
                {
                    if (_designer == null || _selectedBand == null)
                    {
                        return new Rectangle();
                    }

                    Rectangle bounds = _selectedBand.Bounds;
                    bounds.Height = Math.Min(TitleHeight, bounds.Height);
                    return bounds;
                }
            }

            private void SetBandGlyph(BandGlyph glyph)
            {
                _selectedBand = glyph;
                _selectedComponent = _selectedBand == null ? null : _designer.GetBandDescriptor(_selectedBand.Band);
            }

            public override Control ComponentDesigner
            {
                get
                {
                    return _designer;
                }
            }

            public override IComponent Component
            {
                get
                {
                    return _selectedComponent;
                }
            }

            /// <summary>
            /// Always null, so hit tests pass through to the band and its items.
            /// </summary>
            public override Cursor GetHitTest(Point point)
            {
                return null;
            }

            /// <summary>
            /// Drawn only when the band is at least one title high and has some width.
            /// </summary>
            public override void Paint(PaintEventArgs e)
            {
                if (Bounds.Height < TitleHeight || Bounds.Width == 0)
                {
                    return;
                }

                using (Font font = new Font(FontName, _designer.ConversionService.ScaleFontSize(FontSize)))
                {
                    StringFormat format = StringFormat.GenericDefault.Clone() as StringFormat;
                    if (format != null)
                    {
                        format.LineAlignment = StringAlignment.Center;
                        format.Alignment = StringAlignment.Far;
                        format.Trimming = StringTrimming.Character;
                        format.FormatFlags = StringFormatFlags.LineLimit;
                    }

                    Rectangle bounds = Bounds;
                    // The label is sized to the measured name plus TextAdjustment pixels, capped
                    // at the band width. It is right-aligned to whichever edge is further left:
                    // the band's right edge or the right edge of the current clip, so it stays in
                    // view when the list is partly scrolled off. Example: band from 100 to 400,
                    // clip right at 300 and label 60 give X 240. If the label would start left of
                    // the band, nothing is drawn.
                    int titleWidth = e.Graphics.MeasureString(_selectedBand.Band.Name, font, bounds.Width, format).
                        ToSize().Width;
                    titleWidth = Math.Min(titleWidth + TextAdjustment, bounds.Width);
                    bounds.X = Math.Min((int)(e.Graphics.ClipBounds.Width + e.Graphics.ClipBounds.Left), bounds.Right) - 
                        titleWidth;
                    if (bounds.X < Bounds.Left)
                    {
                        return;
                    }

                    bounds.Width = titleWidth;

                    if (bounds.Right > Bounds.Right)
                    {
                        bounds.Width = Math.Max(0, Bounds.Right - bounds.Left);
                    }

                    // The translucent background spans the strip's full height behind the label.
                    e.Graphics.FillRectangle(new SolidBrush(Color.FromArgb(AlphaValue, SystemColors.Control)), bounds.Left,
                        Bounds.Top, bounds.Width, Bounds.Height);

                    // As in the selected title, the name is skipped when the strip is not taller
                    // than the font.
                    if (bounds.Height > font.Height)
                    {
                        e.Graphics.DrawString(_selectedBand.Band.Name, font, new SolidBrush(Color.FromArgb(AlphaValue,
                            SystemColors.ControlText)), bounds, format);
                    }
                }
            }

            public override Guid UIContext
            {
                get
                {
                    return UIContexts.BandedListUIContext;
                }
            }
        }

        /// <summary>
        /// Resize behaviour for the whole list glyph. It commits resizes inside a transaction,
        /// keeps the fixed-size frame in step, and hands keys and field selection to the active
        /// band when there is one.
        /// </summary>
        private sealed class BandedListBehavior : ComponentResizeBehavior
        {
            private readonly BandedListDesigner _designer;

            internal BandedListBehavior(BandedListDesigner designer)
            {
                _designer = designer;
            }

            /// <summary>
            /// Commit step of a list resize. It returns early when the glyph may not move, its
            /// designer is not a ReportComponentDesigner, or the component is not sited.
            /// GlyphChanged is set before the size lands so the ComponentSize setter leaves band
            /// heights alone. The old location is kept so the fixed-size frame can be moved by the
            /// difference.
            /// </summary>
            protected override void ResizeComponent(Glyph glyph)
            {
                if (glyph != null && glyph.Behavior != null)
                {
                    if (glyph.Behavior.CanMoveGlyph(glyph) == false)
                    {
                        return;
                    }
                }

                if (!(glyph?.ComponentDesigner is ReportComponentDesigner designer))
                {
                    return;
                }

                if (glyph.Component == null || glyph.Component.Site == null)
                {
                    return;
                }

                Length oldLeft = designer.ComponentLeft;
                Length oldTop = designer.ComponentTop;
                designer.StartTransaction();
                _designer.GlyphChanged = true;
                try
                {
                    FixedSizeGlyph fixedSizeGlyph = (glyph.ComponentDesigner as IFixedSizeDesigner)?.FixedSizeGlyph;

                    if (fixedSizeGlyph != null)
                    {
                        DesignPoint location = ((IFixedSizeDesigner)glyph.ComponentDesigner).CurrentLocation;
                        // Before the resize, the frame is shifted by how far the live designer
                        // position (CurrentLocation) differs from the stored component location.
                        fixedSizeGlyph.MainGlyphUpdateBeforeResize(location.Left - oldLeft, location.Top - oldTop);
                    }

                    // The changing notification is raised only when the glyph is not a
                    // ControlBodyGlyph.
                    if (!(glyph is ControlBodyGlyph) && designer.NotificationService != null)
                    {
                        designer.NotificationService.OnComponentChanging(this, 
                            new ComponentChangingEventArgs(designer.Component, null));
                    }

                    UpdateParentDesigners();

                    // The designer, then each direct child designer, copies its component values
                    // from the designer's current bounds. Afterwards the frame is moved by how far
                    // the component location actually changed.
                    designer.SynchronizeWithDesigner();

                    if (designer is IReportItemContainerDesigner idg && idg.Designers != null)
                    {
                        for (int i = 0; i < idg.Designers.Count; i++)
                        {
                            idg.Designers[i].SynchronizeWithDesigner();
                        }
                    }

                    fixedSizeGlyph?.MainGlyphUpdate(designer.ComponentLeft - oldLeft, designer.ComponentTop - oldTop);
                }
                finally
                {
                    // Runs even if a step above throws: the list is re-serialized before the
                    // transaction is closed.
                    _designer.BandedListComponent.UpdateCustomReportItemAndNotify();
                    designer.EndTransaction();
                }
            }

            /// <summary>
            /// While a band is active, keys go to that band's behaviour instead of the list's.
            /// </summary>
            public override void OnKeyDown(Glyph g, KeyEventArgs e)
            {
                BandedListDesigner.BandGlyph band = _designer.ActiveBand;
                if (band != null)
                {
                    band.Behavior.OnKeyDown(band, e);
                    return;
                }

                base.OnKeyDown(g, e);
            }

            /// <summary>
            /// One live step of a list resize. Undo recording is turned off for the step and
            /// restored to its earlier state in finally, even if the base throws. When the base
            /// reports a change, MainGlyphResizing moves the fixed-size frame by the location
            /// delta. Returns false when no designer host or no ReportComponentDesigner is
            /// available.
            /// </summary>
            protected override bool ResizeComponentDesigner(Glyph glyph, Point pt)
            {
                if (!(_designer.Component.Site.GetService(typeof(IDesignerHost)) is IDesignerHost host))
                {
                    return false;
                }

                if (!(glyph.ComponentDesigner is ReportComponentDesigner designer))
                {
                    return false;
                }

                UndoService undoService = host.GetService(typeof(UndoService)) as UndoService;

                bool oldEnabled = false;
                if (undoService != null)
                {
                    oldEnabled = undoService.Enabled;
                    undoService.Enabled = false;
                }

                bool needsUpdate;
                try
                {
                    var oldLeft = designer.ComponentLeft;
                    var oldTop = designer.ComponentTop;
                    needsUpdate = base.ResizeComponentDesigner(glyph, pt);

                    // run basic updates (same as fixed size designer: resize frame)
                    if(needsUpdate)
                    {
                        FixedSizeGlyph fixedSizeGlyph = (designer as IFixedSizeDesigner)?.FixedSizeGlyph;

                        if (fixedSizeGlyph != null)
                        {
                            DesignPoint location = ((IFixedSizeDesigner)designer).CurrentLocation;
                            fixedSizeGlyph.MainGlyphResizing(location.Left - oldLeft, location.Top - oldTop);
                        }
                    }
                }
                finally
                {
                    if (undoService != null)
                    {
                        undoService.Enabled = oldEnabled;
                    }
                }

                // synchronize all nested items after one step move/resize;
                // controls can dynamically update their width during that moment.
                if (needsUpdate)
                {
                    EnsureChildrenSynchronized(_designer.ReportItem);
                }

                return needsUpdate;
            }

            /// <summary>
            /// After the base fit, a height smaller than the current one goes through
            /// EnsureNewHeight. That keeps the current pixel height if any band would get less than
            /// its items need.
            /// </summary>
            protected override Rectangle EnsureFitMinimalDesignersBounds(CompositeReportItemDesignerBase designer,
                Rectangle rect)
            {
                var fixedRect = base.EnsureFitMinimalDesignersBounds(designer, rect);

                // band list continues to behave uniquely
                if (fixedRect.Height < designer.Bounds.Height)
                {
                    fixedRect.Height = _designer.EnsureNewHeight(fixedRect.Height);
                }

                return fixedRect;
            }

            /// <summary>
            /// Field selection targets the active band when there is one, otherwise the list.
            /// </summary>
            public override bool OnFieldSelected(Glyph glyph, IDataObject dataObject)
            {
                if (_designer.ActiveBand == null)
                {
                    return base.OnFieldSelected(glyph, dataObject);
                }

                return _designer.ActiveBand.Behavior.OnFieldSelected(glyph, dataObject);
            }
        }

        /// <summary>
        /// Behaviour of each band glyph. It makes the band active on mouse down and drag-over,
        /// turns dropped data fields into bound items, and lets the band be resized vertically from
        /// its bottom strip, capped by _maxBandHeight.
        /// </summary>
        private sealed class BandBehavior : SnapDragControlBehavior
        {
            private readonly BandedListDesigner _designer;
            /// <summary>
            /// Band bounds captured when size tracking starts. GetNewBounds applies the drag offset
            /// to this snapshot, not to the live bounds.
            /// </summary>
            private Rectangle _trackingArea;
            /// <summary>
            /// Upper limit on the band's height for the current resize, set in OnMouseSizeCapture;
            /// zero before any capture.
            /// </summary>
            private Length _maxBandHeight;

            internal BandBehavior(BandedListDesigner designer)
            {
                _designer = designer;
            }

            internal override bool CanAutoResizeGlyph(Glyph g)
            {
                return true;
            }

            // overriden section

            public override bool OnMouseDown(Glyph glyph, MouseButtons button, Point mouseLoc)
            {
                // The clicked band becomes active first, so commands run from this click (paste,
                // z-order, group actions) act on it.
                _designer.SetActiveBand(glyph as BandGlyph, false);
                return base.OnMouseDown(glyph, button, mouseLoc);
            }

            /// <summary>
            /// Entering a different band while dragging makes it active and shows the band titles.
            /// Repeated drag-over events on the same band skip this.
            /// </summary>
            public override void OnDragOver(Glyph glyph, DragEventArgs e)
            {
                if (_designer.ActiveBand != glyph as BandGlyph)
                {
                    _designer.SetActiveBand(glyph as BandGlyph, false);
                    _designer.StartDragOver();
                }

                base.OnDragOver(glyph, e);
            }

            /// <summary>
            /// Leaving clears the active band and hides the band titles.
            /// </summary>
            public override void OnDragLeave(Glyph glyph, EventArgs e)
            {
                _designer.SetActiveBand(null, false);
                _designer.EndDragOver();
                base.OnDragLeave(glyph, e);
            }

            /// <summary>
            /// Handles drops of report data onto a band. Item drags, and drops with missing drag
            /// state or without Copy/Move allowed, go to the base. If the container glyph's
            /// designer is not composite, the target is that glyph's own report item. Otherwise a
            /// new item is added at the drop point snapped to the grid: an Image for embedded
            /// images or image-suitable data, else a TextBox. The item is then bound to the dropped
            /// field, all inside one ComponentUpdate scope.
            /// </summary>
            public override void OnDragDrop(Glyph g, DragEventArgs e)
            {
                //Pass ComponentUpdate context to each translated update event to inform designers that
                //update is in progress so they should not invoke
                //CustomReportItem.UpdateCustomReportItemAndNotify separately
                using (new ComponentUpdate(_designer.Component))
                {
                    //check that there is no broken pipe
                    if (!DragDrop.Dragging || g == null || g as BandGlyph == null || DragDrop.BehaviorService == null ||
                        e == null || e.Data == null || (e.AllowedEffect & (DragDropEffects.Copy | DragDropEffects.Move)) == 0)
                    {
                        //pipe is broken, kill it
                        base.OnDragDrop(g, e);
                        return;
                    }

                    // Only a data drag (a navigator with no glyphs being dragged) over a known
                    // container takes the manual path.
                    if (DragDrop.DataObjectNavigator != null && DragDrop.Glyphs == null &&
                        DragDrop.ContainerGlyph != null && DragDrop.ContainerGlyph.ComponentDesigner != null)
                    {
                        IReportItemCompositeDesigner designer = DragDrop.ContainerGlyph.ComponentDesigner as IReportItemCompositeDesigner;

                        if (DragDrop.DataObjectNavigator.ObjectCategory == DataObjectNavigator.Category.ReportData)
                        {
                            //clear all dragged glyphs as we handling the situation manually
                            ClearDraggedGlyphs(g);

                            // A fresh DragDropInfo for this drop, so the calls below read the
                            // current drop point and data.
                            DragDrop = new DragDropInfo(this, g, e, false);
                            ReportItem item;
                            ReportItemDesigner designerItem = null;

                            if (designer == null)
                            {
                                item = DragDrop.ContainerGlyph.Component as ReportItem;
                                designerItem = DragDrop.ContainerGlyph.ComponentDesigner as ReportItemDesigner;
                            }
                            else
                            {
                                Type type;
                                if (DragDrop.DataObjectNavigator.GetObject() is EmbeddedImageCollection || ReportDesignHelpers.IsDataSuitableForImage(DragDrop.DataObjectNavigator))
                                {
                                    type = typeof(GrapeCity.ActiveReports.PageReportModel.Image);
                                }
                                else
                                {
                                    type = typeof(GrapeCity.ActiveReports.PageReportModel.TextBox);
                                }

                                // The default size lets Add pick the item's size; the location is
                                // already in grid units.
                                DesignPoint gridLocation = _designer.ConversionService.ToGridPoint(DragDrop.PointInClient());
                                item = designer.Add(type, gridLocation, default(DesignSize));
                            }

                            if (item != null && item.Site != null)
                            {
                                // The item's designer is taken from the host it is sited in, also
                                // for an existing item. Any designer found through the glyph is
                                // therefore replaced by the one the host returns.
                                designerItem = (item.Site.GetService(typeof(IDesignerHost)) as IDesignerHost).GetDesigner(item) as ReportItemDesigner;
                            }

                            // Images, and text boxes receiving report globals or parameters, go
                            // through AdjustDataBinding first. The generic field binding below
                            // runs only when that assigns nothing.
                            bool isBindingAssigned = false;
                            var dataObject = DragDrop.DataObjectNavigator.GetObject();
                            if (designerItem != null)
                            {
                                //if dropping two items on parameter or global members the binding will be assigned without asking that is why the request for the field name will be done
                                if (designerItem is ImageDesigner || (designerItem is TextItemDesigner &&
                                    (dataObject is Report || dataObject is ReportParameterCollection)))
                                {
                                    isBindingAssigned = ReportDesignHelpers.AdjustDataBinding(designerItem, DragDrop.DataObjectNavigator);
                                }
                            }

                            if (!isBindingAssigned)
                            {
                                // Any band other than the detail band gets an aggregate
                                // expression.
                                bool isSummarizeFunction = !(((BandGlyph)g).Band is DetailBand);
                                AssignDataToReportItem(designerItem, DragDrop.DataObjectNavigator, isSummarizeFunction);
                            }
                            // Tracking and drag state are cleared here because the base drop
                            // handler is skipped.
                            TrackingInfo = new MouseTrackingInfo();
                            DragDrop = new DragDropInfo();
                            return;
                        }
                    }

                    base.OnDragDrop(g, e);
                }
            }

            /// <summary>
            /// Binds a field picked for an item in a band through the data navigator service. The
            /// expression is wrapped in an aggregate unless the detail band is active. Falls back
            /// to the base when the glyph has no item designer, the component is unsited, or the
            /// service is missing.
            /// </summary>
            public override bool OnFieldSelected(Glyph glyph, IDataObject dataObject)
            {
                ReportItemDesigner reportItemDesigner = glyph.ComponentDesigner as ReportItemDesigner;
                if (reportItemDesigner == null)
                {
                    return base.OnFieldSelected(glyph, dataObject);
                }

                if (glyph.Component == null || glyph.Component.Site == null)
                {
                    return base.OnFieldSelected(glyph, dataObject);
                }

                DataObjectNavigatorService2 service =
                    glyph.Component.Site.GetService(typeof(DataObjectNavigatorService2)) as DataObjectNavigatorService2;
                if (service == null)
                {
                    return base.OnFieldSelected(glyph, dataObject);
                }

                DataObjectNavigator navigator = service.GetDataObjectNavigator(dataObject);
                AssignDataToReportItem(reportItemDesigner, navigator, !_designer.IsDetailBandActive());
                return true;
            }

            /// <summary>
            /// Builds the Value expression from the navigator's first node when that node is a
            /// schema field: "=" plus the field expression, wrapped in the aggregate when
            /// isSummarizeFunction is set. Example: for field Amount, if GetAggregate returns Sum,
            /// the value is "=Sum(" + GenerateFieldValueExpression("Amount") + ")". The list's
            /// DataSetName is set only if it is still empty and the navigator's object is a data
            /// set.
            /// </summary>
            private void AssignDataToReportItem(ReportComponentDesigner reportItemDesigner,
                DataObjectNavigator navigator, bool isSummarizeFunction)
            {
                // Empty by default, so when no field is found the item's Value is set to an empty
                // expression.
                ExpressionInfo expr = ExpressionInfo.FromString(String.Empty);
                IDataSet dataset = navigator.GetObject() as IDataSet;
                SchemaField field = null;
                if (navigator.Nodes.Count > 0)
                {
                    // Only the first node is used.
                    field = navigator.Nodes[0].GetObject() as SchemaField;
                }

                if (field != null)
                {
                    System.Text.StringBuilder sb = new System.Text.StringBuilder("=");
                    string aggregate = isSummarizeFunction ? ReportDesignHelpers.GetAggregate(field) : string.Empty;
                    if (isSummarizeFunction)
                    {
                        sb.Append(aggregate).Append("(");
                    }

                    sb.Append(ReportDesignHelpers.GenerateFieldValueExpression(field.Name));

                    if (isSummarizeFunction)
                    {
                        sb.Append(")");
                    }

                    expr = ExpressionInfo.FromString(sb.ToString());
                }

                // All properties are set inside one designer transaction, closed in finally.
                reportItemDesigner.StartTransaction();
                try
                {
                    if (dataset != null && string.IsNullOrEmpty(_designer.DataSetName))
                    {
                        _designer.SetShadowProperty("DataSetName", dataset.Name);
                    }

                    reportItemDesigner.SetShadowProperty("Value", expr);
                    if (field != null)
                    {
                        reportItemDesigner.SetShadowProperty("DataElementName", field.Name);
                    }

                    // An image bound to no field, or to an array-typed field, reads from the
                    // database; any other field makes it Embedded. The MIME type is set to
                    // image/bmp in both cases.
                    if (reportItemDesigner is ImageDesigner)
                    {
                        ImageSource imageValue = field == null || field.DataType.IsArray
                            ? ImageSource.Database
                            : ImageSource.Embedded;
                        reportItemDesigner.SetShadowProperty("Source", imageValue);
                        reportItemDesigner.SetShadowProperty("MIMEType", ExpressionInfo.FromString("image/bmp"));
                    }
                }
                finally
                {
                    reportItemDesigner.EndTransaction();
                }
            }

            /// <summary>
            /// A locked designer can neither size nor move. The SizeNS cursor, which
            /// BandGlyph.GetHitTest returns only over the bottom strip, allows vertical sizing.
            /// Every other case is None, so bands are never moved.
            /// </summary>
            internal override SizeMoveCapabilities GetSizeMoveCapabilities(Glyph g, Point p, Cursor c)
            {
                if(Behavior.Behavior.GetDesignerLock(g))
                    return SizeMoveCapabilities.None;

                if (c == Cursors.SizeNS)
                {
                    return SizeMoveCapabilities.CanSizeVertically;
                }

                return SizeMoveCapabilities.None;
            }

            /// <summary>
            /// A left-button release that ends size tracking wraps the base handler in a
            /// ComponentUpdate. In finally the list is re-serialized and the update committed, even
            /// if the base throws.
            /// </summary>
            public override bool OnMouseUp(Glyph glyph, MouseButtons button)
            {
                ComponentUpdate update = null;

                if (TrackingInfo.TrackSize && button == MouseButtons.Left)
                {
                    update = new ComponentUpdate(_designer.Component);
                }

                try
                {
                    return base.OnMouseUp(glyph, button);
                }
                finally
                {
                    if (update != null)
                    {
                        _designer.BandedListComponent.UpdateCustomReportItemAndNotify();
                        update.Commit();
                    }
                }
            }

            /// <summary>
            /// While size tracking, each move goes straight to this class's
            /// ResizeComponentDesigner, bypassing the base move handling.
            /// </summary>
            public override bool OnMouseMove(Glyph glyph, MouseButtons button, Point pt)
            {
                if (TrackingInfo.TrackSize)
                {
                    return ResizeComponentDesigner(glyph, pt);
                }

                return base.OnMouseMove(glyph, button, pt);
            }

            /// <summary>
            /// Snapshots the band's bounds and sets the height cap: the band's descriptor height
            /// plus the room left between the list's height and its maximal height. Example:
            /// maximal 10in, list 4in and band 1in give a cap of 7in. Without a descriptor the cap
            /// stays zero.
            /// </summary>
            internal override void OnMouseSizeCapture(Glyph glyph, SizeMoveEventArgs se)
            {
                base.OnMouseSizeCapture(glyph, se);
                _trackingArea = glyph.Bounds;
                _maxBandHeight = Length.Zero;
                Length height = _designer.ComponentHeight;
                Length maxHeight = _designer.MaximalSize.Height;
                if (glyph is BandGlyph glyph1)
                {
                    BandDescriptor descriptor = _designer.GetBandDescriptor(glyph1.Band);
                    if (descriptor != null)
                    {
                        // increase size of band when containing report designer is increased:
                        // this is required for parent body etc.
                        _maxBandHeight = descriptor.Height + maxHeight - height;
                    }
                }
            }

            /// <summary>
            /// GlyphChanged stops the ComponentSize setter from redistributing band heights during
            /// this commit.
            /// </summary>
            protected override void ResizeComponent(Glyph glyph)
            {
                if (glyph == null)
                {
                    return;
                }

                _designer.GlyphChanged = true;
                base.ResizeComponent(glyph);
            }

            /// <summary>
            /// Resizes one band while tracking. The new pixel bounds from GetNewBounds become
            /// grid-rounded lengths in the units of the descriptor and of the band, each capped at
            /// _maxBandHeight. Both are written before the list is resynchronized with a bounds
            /// update. The parent composite designer then gets the list's new bounds so it can
            /// grow. Returns true once the height changed and a host exists, false when nothing
            /// changed.
            /// </summary>
            protected override bool ResizeComponentDesigner(Glyph glyph, Point pt)
            {
                if (!TrackingInfo.TrackSize || glyph == null || glyph as BandGlyph == null ||
                    glyph.ComponentDesigner == null || glyph.Component == null)
                {
                    return base.ResizeComponentDesigner(glyph, pt);
                }

                BandGlyph bandGlyph = glyph as BandGlyph;
                Rectangle oldArea = bandGlyph.Bounds;
                Rectangle newArea = GetNewBounds(bandGlyph, pt);
                if (oldArea.Height != newArea.Height)
                {
                    // require size update
                    BandDescriptor descriptor = _designer.GetBandDescriptor(bandGlyph.Band);
                    if (descriptor != null)
                    {
                        // round new height
                        Length newHeight = _designer.ConversionService.ToGridSize(newArea.Size, descriptor.Height.OriginalUnit).Height;

                        if (newHeight > _maxBandHeight)
                        {
                            newHeight = Length.FromTwips(_maxBandHeight.ToTwips(), newHeight.OriginalUnit);
                        }

                        Length bandHeight = _designer.ConversionService.ToGridSize(newArea.Size, bandGlyph.Band.Height.OriginalUnit).Height;
                        if (bandHeight > _maxBandHeight)
                        {
                            bandHeight = Length.FromTwips(_maxBandHeight.ToTwips(), bandHeight.OriginalUnit);
                        }

                        descriptor.SetHeight(newHeight);
                        bandGlyph.Band.SetHeight(bandHeight);
                        _designer.SynchronizeBandedListWithBands(false, true);
                    }

                    IDesignerHost host = _designer.Component.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
                    if (host == null)
                    {
                        return false;
                    }

                    // The parent is looked up from the component's parent first, then from the
                    // designer's parent control.
                    IReportItemCompositeDesigner designer = host.GetDesigner(_designer.Component.Parent) as IReportItemCompositeDesigner ??
                                                            glyph.ComponentDesigner.Parent as
                                                                IReportItemCompositeDesigner;
                    if (designer != null)
                    {
                        designer.SetBounds(
                          _designer.ConversionService.DisplayPointToDesignPointWithGridSpacing(_designer.Bounds.Location,
                              _designer.ReportItem.Left.OriginalUnit),
                          _designer.ConversionService.DisplaySizeToDesignSizeWithGridSpacing(_designer.Bounds.Size,
                              _designer.ReportItem.Width.OriginalUnit));
                    }

                    return true;
                }

                return false;
            }

            /// <summary>
            /// Applies the vertical drag change to the captured area, with a floor: the larger of
            /// the minimal sizing increment in pixels and the band's item minimum. The result is
            /// snapped to the grid, but the unsnapped rectangle is returned when the snapped height
            /// minus one increment falls below the floor. Example: floor 20 pixels, increment 8 and
            /// snapped height 24 give 16, below 20, so the unsnapped area is kept.
            /// </summary>
            private Rectangle GetNewBounds(BandGlyph glyph, Point pt)
            {
                Length minHeight = _designer.ReportDesigner.MinimalSizingIncrement;

                Rectangle newArea = _trackingArea;
                int heightChange = TrackingInfo.GetVerticalSizeChange(pt);

                // get minimal rect for glyph
                Size minSize = _designer.ConversionService.ToDisplaySize(glyph.MinimalSize.Width, glyph.MinimalSize.Height);
                int minHeightPx = Math.Max(_designer.ConversionService.ToDisplayWidth(minHeight), minSize.Height);

                newArea.Height = Math.Max(minHeightPx, newArea.Height + heightChange);
                Rectangle grid = _designer.ConversionService.SnapToGrid(newArea,
                    true);

                if (grid.Height - _designer.ConversionService.ToDisplayHeight(minHeight) < minHeightPx)
                {
                    // make sure band is not getting lower size
                    return newArea;
                }

                return grid;
            }
        }
        /// <summary>
        /// Smart-tag item list and command handlers for the list. Most commands act on the active
        /// band and finish by resynchronizing the designer with the bands.
        /// </summary>
        internal sealed class BandedListActionList : ReportItemCompositeCommands
        {
            private readonly BandedListComponent _bandedListComponent;
            private readonly BandedListDesigner _designer;

            /// <summary>
            /// A null designer leaves the fields unset; a designer without a banded list component
            /// is rejected with an exception.
            /// </summary>
            internal BandedListActionList(BandedListDesigner designer) : base(designer)
            {
                if (designer == null)
                {
                    return;
                }

                _designer = designer;

                _bandedListComponent = designer.BandedListComponent;
                if (_bandedListComponent == null)
                {
                    throw new ArgumentException("designer");
                }
            }

            /// <summary>
            /// Adds two headers, then a property item for each shadow property declared on
            /// BandedListComponent, BandedListDesigner or CustomReportItem. Designer-declared
            /// properties are bound to the designer, the rest to the component. The general actions
            /// and the command items inferred from this class follow.
            /// </summary>
            public override DesignerActionItemCollection GetSortedActionItems()
            {
                DesignerActionItemCollection actionItems = new DesignerActionItemCollection();
                // header
                actionItems.Add(new DesignerActionHeaderItem("Appearance"));
                actionItems.Add(new DesignerActionHeaderItem("Data"));

                foreach (PropertyDescriptor descriptor in _designer.ShadowProperties.PropertyDescriptors)
                {
                    if (ReportComponentDesigner.IsDesignerProperty(descriptor, typeof(BandedListComponent)) ||
                        ReportComponentDesigner.IsDesignerProperty(descriptor, typeof(BandedListDesigner)) ||
                        ReportComponentDesigner.IsDesignerProperty(descriptor, typeof(CustomReportItem)))
                    {
                        actionItems.Add(new DesignerActionPropertyItem(descriptor,
                            descriptor.ComponentType == (typeof(BandedListDesigner)) ? _designer :
                            (IComponent)_designer.BandedListComponent));
                    }
                }

                foreach (var item in _designer.GetGeneralActionList(this))
                {
                    actionItems.Add(item);
                }

                InferCommandItems(this, actionItems);

                return actionItems;
            }

            private CommandState UpdateChangeZindexStatus(int command)
            {
                // Enabled only when something is selected and a designer host exists.
                bool enabled = _designer.SelectionService != null && _designer.SelectionService.SelectionCount > 0 && 
                               DesignerHost != null;
                return new CommandState(true, enabled, false);
            }

            //MethodID=11
            [UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 11, "UpdateChangeZindexStatus")]
            private CommandStatus OnBringToFront(ICollection parameter, out ICollection result)
            {
                // Both z-order commands run MoveInZorder and always report success.
                result = null;
                MoveInZorder(true);
                return CommandStatus.NoError;
            }

            //MethodID=33
            [UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 33, "UpdateChangeZindexStatus")]
            private CommandStatus OnSendToBack(ICollection parameter, out ICollection result)
            {
                result = null;
                MoveInZorder(false);
                return CommandStatus.NoError;
            }

            /// <summary>
            /// Reorders selected items within the active band's collection only. Does nothing
            /// without an active band, a selection or a host. Each selected report item that has a
            /// parent is adjusted. One transaction is committed if any item was adjusted and
            /// cancelled otherwise, and the band display is refreshed and the list area repainted
            /// after changes.
            /// </summary>
            private void MoveInZorder(bool bringToFront)
            {
                if (_designer.ActiveBand == null || _designer.ActiveBand.Band == null)
                {
                    return;
                }

                ReportItemCollection reportItems = _designer.ActiveBand.Band.ReportItems;
                if (_designer.SelectionService == null || _designer.SelectionService.SelectionCount == 0 || 
                    DesignerHost == null)
                {
                    return;
                }

                ICollection selectedComponents = _designer.SelectionService.GetSelectedComponents();
                DesignerTransaction transaction = null;
                if (TransactionService != null)
                {
                    transaction = TransactionService.CreateTransaction(Guid.NewGuid().ToString());
                }

                bool needsUpdate = false;
                try
                {
                    foreach (object temp in selectedComponents)
                    {
                        ReportItem ri = temp as ReportItem;
                        if (ri != null && ri.Parent != null)
                        {
                            AdjustZorder(ri, reportItems, bringToFront);
                            needsUpdate = true;
                        }
                    }

                    if (needsUpdate)
                    {
                        _designer.ActiveBand.Container.UpdateContainedReportItemsDisplay();
                        _designer.BehaviorService.Invalidate(_designer.ControlGlyph.Bounds);
                    }
                }
                finally
                {
                    if (transaction != null && needsUpdate)
                    {
                        transaction.Commit();
                    }
                    else if (transaction != null)
                    {
                        transaction.Cancel();
                    }
                }
            }

            /// <summary>
            /// Moves one item to the top or bottom of the band's z-order. With unique indexes the
            /// order stays compact: bringing index 1 of 0,1,2,3 to the front sets it to 3 and
            /// lowers 2 and 3 to 1 and 2. Sending 2 to the back sets it to 0 and raises 0 and 1.
            /// When another item shares its index, only this item moves, to one above the highest
            /// index or to 0. An item already at the end with a unique index is left alone.
            /// </summary>
            private void AdjustZorder(ReportItem reportItem, ReportItemCollection reportItems, bool bringToFront)
            {
                bool needsAdjustment = HasItemsWithSameIndex(reportItem, reportItems);
                int maxIndex = 0;
                int selectedItemIndex = reportItem.ZIndex;

                if (bringToFront)
                {
                    maxIndex = GetNextZindex(reportItems) - 1;

                    if (needsAdjustment)
                    {
                        maxIndex++;
                    }
                    else if (reportItem.ZIndex == maxIndex)
                    {
                        return;
                    }
                }
                else
                {
                    if (reportItem.ZIndex == 0 && !needsAdjustment)
                    {
                        return;
                    }
                }

                for (int i = 0; i < reportItems.Count; i++)
                {
                    PropertyDescriptor descriptor = TypeDescriptor.GetProperties(reportItems[i].GetType())["ZIndex"];
                    if (descriptor != null)
                    {
                        if (reportItems[i] == reportItem)
                        {
                            descriptor.SetValue(reportItem, bringToFront ? maxIndex : 0);
                            continue;
                        }

                        if (bringToFront)
                        {
                            if (reportItems[i].ZIndex > selectedItemIndex && !needsAdjustment)
                            {
                                descriptor.SetValue(reportItems[i], reportItems[i].ZIndex - 1);
                            }
                        }
                        else
                        {
                            if (reportItems[i].ZIndex < selectedItemIndex && !needsAdjustment)
                            {
                                descriptor.SetValue(reportItems[i], reportItems[i].ZIndex + 1);
                            }
                        }
                    }
                }
            }
         
            /// <summary>
            /// True when some other item in the collection has the same ZIndex; false for a null
            /// item.
            /// </summary>
            private bool HasItemsWithSameIndex(ReportItem reportItem, ReportItemCollection reportItems)
            {
                if (reportItem == null)
                {
                    return false;
                }

                for (int i = 0; i < reportItems.Count; i++)
                {
                    if (reportItems[i] != reportItem && reportItems[i].ZIndex == reportItem.ZIndex)
                    {
                        return true;
                    }
                }

                return false;
            }

            /// <summary>
            /// One above the highest ZIndex, or 0 for an empty collection. Example: indexes 0, 2
            /// and 1 give 3.
            /// </summary>
            private int GetNextZindex(ReportItemCollection reportItems)
            {
                int maxIndex = 0;

                for (int i = 0; i < reportItems.Count; i++)
                {
                    if (reportItems[i] != null && reportItems[i].ZIndex >= maxIndex)
                    {
                        maxIndex = reportItems[i].ZIndex + 1;
                    }
                }

                return maxIndex;
            }

            // MethodID=26
            [UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 26, "UpdatePasteStatus")]
            private CommandStatus OnPaste(ICollection parameter, out ICollection result)
            {
                // Pastes into the active band only; with no active band it does nothing but still
                // reports success. The paste runs in one designer transaction, ended in finally.
                result = null;
                
                BandedListDesigner.BandGlyph glyph = _designer.ActiveBand;
                
                if (glyph == null)
                {
                    return CommandStatus.NoError;
                }
                
                _designer.StartTransaction();

                try
                {
                    DeserializeClipboard(glyph);
                }
                finally
                {
                    _designer.EndTransaction();
                }

                return CommandStatus.NoError;
            }

            /// <summary>
            /// Accepts only a serialized report-item collection from the clipboard. Each entry is
            /// deserialized against the list component; null results are dropped, and the primary
            /// selection is remembered with its index for PositionItems. The items are positioned
            /// and added to the band's container. They are then selected as a group, and the
            /// primary item is selected again with MouseDown.
            /// </summary>
            private void DeserializeClipboard(BandedListDesigner.BandGlyph glyph)
            {
                if (glyph == null)
                {
                    return;
                }

                if (DataObjectService != null && DataObjectService.CheckDataObjectCategory(Clipboard.GetDataObject(),
                    DataObjectNavigator.Category.ReportItem))
                {
                    DataObjectNavigator navigator = DataObjectService.GetDataObjectNavigator(Clipboard.GetDataObject());
                    
                    if (navigator == null)
                    {
                        return;
                    }

                    if (navigator.ObjectType != typeof(SerializedReportItemCollection))
                    {
                        return;
                    }

                    if (!(navigator.SerializedData is SerializedReportItemCollection serializedCollection) ||
                        serializedCollection.Count <= 0)
                    {
                        return;
                    }

                    List<ReportItem> collection = new List<ReportItem>();

                    ReportItem selectedItem = null;
                    int selectedItemIndex = 0;

                    for (int i = 0; i < serializedCollection.Count; i++)
                    {
                        SerializedReportItem item = serializedCollection[i];

                        ReportItem ri = item.Deserialize(_designer.Component);
                        if (item == serializedCollection.PrimarySelection)
                        {
                            selectedItem = ri;
                            selectedItemIndex = i;
                        }

                        if (ri != null)
                        {
                            collection.Add(ri);
                        }
                    }

                    if (collection.Count > 0)
                    {
                        PositionItems(collection, selectedItemIndex, glyph);
                        foreach (ReportItem reportItem in collection)
                        {
                            glyph.Container.Add(reportItem);
                        }

                        SelectionService.SetSelectedComponents(collection, SelectionTypes.Replace);
                        SelectionService.SetSelectedComponents(new ReportItem[1] { selectedItem }, SelectionTypes.MouseDown);
                    }
                }
            }

            /// <summary>
            /// For a band glyph, the height is the band's own height in twips; the width keeps the
            /// base value.
            /// </summary>
            protected override SizeF GetContainerSize(Glyph container)
            {
                SizeF size = base.GetContainerSize(container);

                BandedListDesigner.BandGlyph glyph = container as BandGlyph;
                if (glyph == null)
                {
                    return size;
                }

                return new SizeF(size.Width, glyph.Band.Height.ToTwips());
            }

            /// <summary>
            /// For a band glyph, the children are that band's items instead of the base set.
            /// </summary>
            protected override IEnumerable<ReportItem> GetContainerChildren(Glyph container)
            {
                var children = base.GetContainerChildren(container);

                BandedListDesigner.BandGlyph glyph = container as BandGlyph;
                if (glyph == null)
                {
                    return children;
                }

                IEnumerable<ReportItem> contained = glyph.Band.ReportItems;
                return contained;
            }

            //MethodID=Header
            [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 348, "UpdateHeaderStatus")]
            private CommandStatus OnHeader(ICollection parameter, out ICollection result)
            {
                // Adds the list header if missing or removes it if present, inside one
                // ComponentUpdate scope, then rebuilds the bands and re-serializes. Only a newly
                // created header triggers a parent fit, since it can make the list taller.
                result = null;

                using (new ComponentUpdate(_designer.Component))
                {
                    bool isCreated = _designer._bandedListComponent.Header == null;

                    if (isCreated)
                    {
                        _designer._bandedListComponent.CreateHeader();
                    }
                    else
                    {
                        _designer._bandedListComponent.DestroyHeader();
                    }

                    _designer.SynchronizeBandedListWithBands(true, false);

                    if (isCreated)
                    {
                        AdjustForParentContainer();
                    }
                }

                return CommandStatus.NoError;
            }

            /// <summary>
            /// The first state value is true only when a detail or footer exists; the second
            /// reports whether the header exists. The footer status mirrors this with header or
            /// detail.
            /// </summary>
            private CommandState UpdateHeaderStatus(int command)
            {
                bool currentState = _designer._bandedListComponent.Header != null;
                return new CommandState(_designer._bandedListComponent.Detail != null ||
                    _designer._bandedListComponent.Footer != null, currentState);
            }

            //MethodID=Footer
            [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 349, "UpdateFooterStatus")]
            private CommandStatus OnFooter(ICollection parameter, out ICollection result)
            {
                result = null;

                using (new ComponentUpdate(_designer.Component))
                {
                    bool isCreated = _designer._bandedListComponent.Footer == null;

                    if (isCreated)
                    {
                        _designer._bandedListComponent.CreateFooter();
                    }
                    else
                    {
                        _designer._bandedListComponent.DestroyFooter();
                    }

                    _designer.SynchronizeBandedListWithBands(true, false);

                    if (isCreated)
                    {
                        AdjustForParentContainer();
                    }
                }

                return CommandStatus.NoError;
            }

            private CommandState UpdateFooterStatus(int command)
            {
                bool currentState = _designer._bandedListComponent.Footer != null;
                return new CommandState(_designer._bandedListComponent.Header != null ||
                    _designer._bandedListComponent.Detail != null, currentState);
            }

            //MethodID=EditGroup
            [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 351, "UpdateEditGroupStatus")]
            private CommandStatus OnEditGroup(ICollection parameter, out ICollection result)
            {
                // Opens the smart panel on the Groups page at the group that owns the active band;
                // IndexOf gives -1 when the band belongs to no group. CreateWizard reads the page
                // choice while ShowUI runs, and the choice is reset to the home page afterwards.
                result = null;
                // open groups smart panel and navigate to the appropriate group
                _designer.SmartPanelTarget = SmartPanelPage.Groups;
                Group active = _designer.FindGroup(_designer.ActiveBand);
                int ind = _bandedListComponent.Groups.IndexOf(active);
                _designer.SelectedGroupIndex = ind;

                DesignerActionUIService actionUI = null;
                if (Component != null && Component.Site != null)
                {
                    actionUI = Component.Site.GetService(typeof(DesignerActionUIService)) as DesignerActionUIService;
                }

                // hide smart tag and adorner if it is active so that UI does not rerender adorners
                _designer.RemoveBandAdorners(true);
                _designer.RemoveBandedListAdorner(true);

                // set selection to the designer so that smart panel UI uses this designer for verb list,
                // select individual Designers in SelectionService and UpdateAdorners() to update BandedListDesigner
                // selection!
                _designer.SelectionService.SetSelectedComponents(new[] { Component }, SelectionTypes.Replace);
                actionUI.ShowUI(Component);
                // restore adorners whether they were used before
                _designer.BandedListComponent.UpdateCustomReportItemAndNotify();
                _designer.UpdateAdorners();
                _designer.SmartPanelTarget = SmartPanelPage.HomePage;

                return CommandStatus.NoError;
            }

            private CommandState UpdateEditGroupStatus(int command)
            {
                // Enabled only when the active band is a group header or footer.
                bool currentState = _designer.IsGroupBand(_designer.ActiveBand);
                return new CommandState(currentState, false);
            }

            //MethodID=InsertGroup
            [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 350, "UpdateInsertGroupStatus")]
            internal CommandStatus OnInsertGroup(ICollection eventArgs, out ICollection result)
            {
                // An update scope is opened unless the caller passes a non-empty int array. A null
                // argument marks a call from the verb list, which also opens the Groups panel on
                // the new group.
                var needComponentUpdate = eventArgs == null || !(eventArgs is int[]) ||
                                          (eventArgs as int[]).Length == 0;

                var fromVerbList = eventArgs == null;
                result = null;

                if (_designer == null || _designer.ReportItem == null)
                {
                    return CommandStatus.CreateExecutionError("Unknown error");
                }

                if (needComponentUpdate)
                {
                    _designer.StartComponentUpdate();
                }

                try
                {
                    // create group
                    _bandedListComponent.CreateGroup();

                    // refresh band information
                    _designer.SynchronizeBandedListWithBands(true, false);

                    // adjust height and position of parent
                    AdjustForParentContainer();

                    if (fromVerbList)
                    {
                        // open groups smart panel
                        _designer.SmartPanelTarget = SmartPanelPage.Groups;
                        // The new group is last in the collection, so its index is Count - 1.
                        _designer.SelectedGroupIndex = _bandedListComponent.Groups.Count - 1;

                        DesignerActionUIService actionUI = null;
                        if (Component != null && Component.Site != null)
                        {
                            actionUI = Component.Site.GetService(typeof(DesignerActionUIService)) as
                                DesignerActionUIService;
                        }

                        // hide smart tag and adorner if it is active so that UI does not rerender adorners
                        _designer.RemoveBandAdorners(true);
                        _designer.RemoveBandedListAdorner(true);

                        // set selection to the designer so that smart panel UI uses this designer for verb list,
                        // select individual Designers in SelectionService and UpdateAdorners() to update BandedListDesigner
                        // selection!
                        _designer.SelectionService.SetSelectedComponents(new[] { Component }, SelectionTypes.Replace);
                        actionUI.ShowUI(Component);
                        // restore adorners whether they were used before
                        _designer.BandedListComponent.UpdateCustomReportItemAndNotify();
                        _designer.UpdateAdorners();
                        _designer.SmartPanelTarget = SmartPanelPage.HomePage;
                    }
                }
                finally
                {
                    if (needComponentUpdate)
                    {
                        _designer.EndComponentUpdate();
                    }
                }

                return CommandStatus.NoError;
            }

            private CommandState UpdateInsertGroupStatus(int command)
            {
                return new CommandState(true, false);
            }

            //MethodID=DeleteGroup
            [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 352, "UpdateDeleteGroupStatus")]
            private CommandStatus OnDeleteGroup(ICollection eventArgs, out ICollection result)
            {
                // Deletes only the group that owns the active band, inside a designer transaction.
                // With no such group the list is empty, yet DeleteGroups still resynchronizes the
                // bands.
                result = null;

                if (_designer == null || _designer.ReportItem == null)
                {
                    return CommandStatus.NoError;
                }

                List<Group> selectedGroups = new List<Group>();

                // single selected group
                Group selected = _designer.FindGroup(_designer.ActiveBand);

                if (selected != null && !selectedGroups.Contains(selected))
                {
                    selectedGroups.Add(selected);
                }

                _designer.StartTransaction();
                _designer.DeleteGroups(selectedGroups);
                _designer.EndTransaction();
                return CommandStatus.NoError;
            }

            private CommandState UpdateDeleteGroupStatus(int command)
            {
                bool state = _designer.IsGroupBand(_designer.ActiveBand);
                return new CommandState(state, false);
            }

            //MethodID=GroupHeader
            [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 61473)]
            private CommandStatus OnGroupHeader(ICollection eventArgs, out ICollection result)
            {
                // Expects a one-element int array holding a group index; other arguments and
                // indexes past the end are ignored. Toggles that group's header, then rebuilds the
                // bands and re-serializes.
                result = null;

                using (new ComponentUpdate(_designer.Component))
                {
                    if (eventArgs == null || eventArgs.Count != 1)
                    {
                        return CommandStatus.NoError;
                    }

                    int index = ((int[])eventArgs)[0];
                    if (_designer.BandedListComponent.Groups.Count - 1 < index)
                    {
                        return CommandStatus.NoError;
                    }

                    Group group = _designer.BandedListComponent.Groups[index];
                    if (group == null)
                    {
                        return CommandStatus.NoError;
                    }

                    if (group.Header != null)
                    {
                        group.DestroyHeader();
                    }
                    else
                    {
                        group.CreateHeader();
                    }

                    _designer.SynchronizeBandedListWithBands(true, false);
                }

                return CommandStatus.NoError;
            }

            //MethodID=GroupFooter
            [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 61474)]
            private CommandStatus OnGroupFooter(ICollection eventArgs, out ICollection result)
            {
                // Same as the group header command, for the group's footer.
                result = null;

                using (new ComponentUpdate(_designer.Component))
                {
                    if (eventArgs == null || eventArgs.Count != 1)
                    {
                        return CommandStatus.NoError;
                    }

                    int index = ((int[])eventArgs)[0];
                    if (_designer.BandedListComponent.Groups.Count - 1 < index)
                    {
                        return CommandStatus.NoError;
                    }

                    Group group = _designer.BandedListComponent.Groups[index];

                    if (group == null)
                    {
                        return CommandStatus.NoError;
                    }

                    if (group.Footer != null)
                    {
                        group.DestroyFooter();
                    }
                    else
                    {
                        group.CreateFooter();
                    }

                    _designer.SynchronizeBandedListWithBands(true, false);
                }

                return CommandStatus.NoError;
            }

            [UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 397)]        // items
            [UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 28)]         // properties
            [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 61463, "UpdateGridItemsPropertiesStatus")]      // datagrid items
            private CommandStatus OnInvokeSmartPanels(ICollection eventArgs, out ICollection result)
            {
                // The command ID on the execution context picks the smart panel page: 397 and 28
                // open the home page, 61463 the filters page. Band adorners and the list adorner
                // are removed, the component is selected and the panel shown. The list is then
                // re-serialized and the adorners restored.
                CommandID command = PeekExecutionContext() as CommandID;
                result = null;

                if (_designer == null || _designer.ReportItem == null)
                {
                    return CommandStatus.NoError;
                }

                if (command.ID == 397 || command.ID == 28)
                {
                    _designer.SmartPanelTarget = SmartPanelPage.HomePage;
                }
                else if (command.ID == 61463)
                {
                    _designer.SmartPanelTarget = SmartPanelPage.Filters;
                }

                if (Component != null && Component.Site != null)
                {
                    // hide smart tag and adorner if it is active so that UI does not rerender adorners
                    _designer.RemoveBandAdorners(true);
                    _designer.RemoveBandedListAdorner(true);

                    DesignerActionUIService actionUI = 
                        Component.Site.GetService(typeof(DesignerActionUIService)) as DesignerActionUIService;

                    // set selection to the designer so that smart panel UI uses this designer for verb list,
                    // select individual Designers in SelectionService and UpdateAdorners() to update BandedListDesigner
                    // selection!
                    _designer.SelectionService.SetSelectedComponents(new[] { Component }, SelectionTypes.Replace);
                    actionUI.ShowUI(Component);

                    _designer.BandedListComponent.UpdateCustomReportItemAndNotify();

                    // restore adorners whether they were used before
                    _designer.UpdateAdorners();
                }

                return CommandStatus.NoError;
            }

            [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 61472)]       // grid items/content
            private CommandStatus OnEditAction(ICollection parameter, out ICollection result)
            {
                // Opens the action page of the smart panel and resets the page choice to the home
                // page afterwards. Without a command ID on the context, the call reports an
                // unsupported command.
                CommandID command = PeekExecutionContext() as CommandID;
                result = null;

                if (command == null)
                {
                    return CommandStatus.UnsupportedCommand;
                }

                if (command.ID == 61472)
                {
                    _designer.SmartPanelTarget = SmartPanelPage.ActionPage;

                    if (Component != null && Component.Site != null)
                    {
                        DesignerActionUIService actionUI = 
                            Component.Site.GetService(typeof(DesignerActionUIService)) as DesignerActionUIService;
                        if (actionUI != null)
                        {
                            actionUI.ShowUI(Component);
                        }
                        
                        _designer.BandedListComponent.UpdateCustomReportItemAndNotify();
                        _designer.UpdateAdorners();
                        _designer.SmartPanelTarget = SmartPanelPage.HomePage;
                    }
                }

                return CommandStatus.NoError;
            }

            //MethodID=BandedListUpdate
            [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 61475)]
            private CommandStatus OnUpdate(ICollection eventArgs, out ICollection result)
            {
                // Rebuilds all band descriptors and glyphs from the component.
                result = null;
                _designer.RebuildDesigner();

                return CommandStatus.NoError;
            }

            /// <summary>
            /// After a band is added, makes the taller list fit its container. A composite parent
            /// gets the list's grid-rounded bounds. On a page, inner and outer heights are computed
            /// in pixels. Nothing changes while the list's bottom is within the outer height. A
            /// list shorter than the inner height moves up so its bottom meets the outer height; a
            /// taller one moves to top 0 and is cut to the inner height. Example: an 11in page with
            /// 1in margins gives inner 9in and outer 10in.
            /// </summary>
            private void AdjustForParentContainer()
            {
                IDesignerHost designerHost = _designer.Component.Site.GetService(typeof(IDesignerHost)) as
                    IDesignerHost;
                if (designerHost == null)
                {
                    return;
                }

                IReportItemCompositeDesigner designer = designerHost.GetDesigner(_designer.Component.Parent) as
                    IReportItemCompositeDesigner;
                if (designer != null)
                {
                    designer.SetBounds(
                     _designer.ConversionService.DisplayPointToDesignPointWithGridSpacing(_designer.Bounds.Location,
                         _designer.ReportItem.Left.OriginalUnit),
                     _designer.ConversionService.DisplaySizeToDesignSizeWithGridSpacing(_designer.Bounds.Size,
                          _designer.ReportItem.Width.OriginalUnit));
                }
                else if (_designer.Component.Parent is Page)
                {
                    ConversionService conversionService = _designer.ConversionService;
                    Length.Unit unit = _designer.ReportItem.Height.OriginalUnit;
                    ReportDesigner reportDesigner = _designer.GetReportDesigner();
                    DesignMargins margins = reportDesigner.Margins;
                    PageDesignSize pageSize = reportDesigner.PageSizeInternal;

                    int innerHeight = conversionService.ToDisplayHeight(pageSize.Height - margins.Bottom - margins.Top);
                    int outerHeight = conversionService.ToDisplayHeight(pageSize.Height - margins.Bottom);
                    int delta = conversionService.ToDisplayWidth(margins.Left);

                    // first check if the boundaries allow to expand vertically the band
                    if (_designer.Bottom <= outerHeight)
                    {
                        return;
                    }

                    if (_designer.Height < innerHeight)
                    {
                        // if expanding height is enough, adjust size and position of band
                        int vertOffset = outerHeight - _designer.Height;
                        _designer.SetShadowProperty("ComponentLocation",
                            conversionService.DisplayPointToDesignPointWithGridSpacing(
                                new Point(_designer.Left - delta, vertOffset), unit));
                    }
                    else
                    {
                        // if band height is beyond limits, try shrink it and set its size/location at the top of page body
                        _designer.SetShadowProperty("ComponentLocation",
                            conversionService.DisplayPointToDesignPointWithGridSpacing(
                                new Point(_designer.Left - delta, 0), unit));
                        _designer.SetShadowProperty("ComponentSize",
                            conversionService.DisplaySizeToDesignSizeWithGridSpacing(
                                new Size(_designer.Width, innerHeight), unit));
                    }
                }
            }
        }

        /// <summary>
        /// Struct that describes style of band.
        /// </summary>
        private struct BandInfo
        {
            /// <summary>
            /// Pixel distance from the list's top to this band's top, filled by
            /// CalculateVerticalOffsets.
            /// </summary>
            int _verticalOffset;
            BandDescriptor _bandDescriptor;
            /// <summary>
            /// Band height as a length in report units; GetBandHeight and CalculateVerticalOffsets
            /// convert it to pixels at the current zoom.
            /// </summary>
            Length _height;

            /// <summary>
            /// Gets or sets vertical offset of the band.
            /// </summary>
            internal int VerticalOffset
            {
                get
                {
                    return _verticalOffset;
                }

                set
                {
                    _verticalOffset = value;
                }
            }

            /// <summary>
            /// Gets or sets <see cref="BandDescriptor"/> of the band.
            /// </summary>
            internal BandDescriptor BandDescriptor
            {
                get
                {
                    return _bandDescriptor;
                }

                set
                {
                    _bandDescriptor = value;
                }
            }

            /// <summary>
            /// Gets or sets height of the band.
            /// </summary>
            internal Length Height
            {
                get
                {
                    return _height;
                }

                set
                {
                    _height = value;
                }
            }
        }
    }
}
