/*
 * Provides the design-surface control for one report section. The control hosts a LayoutPanel that
 * holds the section's report item designers, and a glyph in an adorner paints the section and
 * answers hit tests. Initialize builds the panel, its glyphs and the item designer collection,
 * then looks up the root ReportDefinitionDesigner; only when one is found are auto-scrolling and
 * the adorner switched on. Dragging a bottom or right edge runs through SectionBehavior, which
 * computes a new panel size and clamps it to what the contained items and the other sections need.
 * It then resizes the panel and the control and passes the size deltas to the root designer so the
 * other sections can follow. SynchronizeWithDesigner and SynchronizeWithComponent copy the size
 * between the panel's pixels and the component's stored ComponentSize, and nearly all item
 * operations are handed to the ReportItemDesignerCollection.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Win.Support;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.SectionWizard;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportSections;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Toolbox;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Adapters;
using GrapeCity.ActiveReports.Design.Win.Internal.Adapters;
using GrapeCity.ActiveReports.Design.Win;
using GrapeCity.ActiveReports.PageReportModel;
using Control = System.Windows.Forms.Control;
using sd = System.Drawing;
using cdd = System.ComponentModel.Design;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
    internal abstract class SectionDesigner : ReportComponentDesigner, IReportItemContainerDesigner, IReportItemCompositeDesigner, IWizardProvider, IDataSetItemDropHost
    {
        /// <summary>
        /// Adds edge-drag resizing on top of rubber-band selection. While IsEnabled is true, each
        /// mouse and drag event goes first to the auto-scroller.
        /// </summary>
        internal class SectionBehavior : RubberBandBehavior
        {
            /// <summary>
            /// Stays null until Initilaize runs, which is why every call on it is null-conditional
            /// or null-checked.
            /// </summary>
            private AutoScrollBehavior _autoScroller;
            private readonly SectionDesigner _sectionDesigner;

            public SectionBehavior(SectionDesigner a)
            {
                _sectionDesigner = a;
            }

            /// <summary>
            /// SectionDesigner.Initialize calls this only after it finds a ReportDefinitionDesigner
            /// root, so without one auto-scrolling never starts.
            /// </summary>
            public void Initilaize(ReportDefinitionDesigner a)
            {
                _autoScroller = new AutoScrollBehavior(a, OnAutoScroll);
                IsEnabled = true;
            }

            public bool IsEnabled { get; set; }

            /// <summary>
            /// Called back by the auto-scroller with the scroll delta, and grows the section by
            /// that delta only along the axes the current drag may size. Example: with
            /// vertical-only capability, a delta of (12, 30) becomes (0, 30), so the panel grows 30
            /// px in height only.
            /// </summary>
            void OnAutoScroll(sd.Size a)
            {
                if (!IsEnabled)
                {
                    return;
                }

                var am = TrackingInfo.Capabilities;
                if ((am & SizeMoveCapabilities.CanSizeHorizontally) == 0)
                {
                    a.Width = 0;
                }
                if ((am & SizeMoveCapabilities.CanSizeVertically) == 0)
                {
                    a.Height = 0;
                }
                // Both axes were zeroed, or there was no scroll at all, so nothing changes.
                if (a.IsEmpty)
                {
                    return;
                }

                ResizeSection(_sectionDesigner, _sectionDesigner._layoutPanel.Size + a);
            }

            internal override void OnMouseSizeCapture(Behavior.Glyph a, SizeMoveEventArgs b)
            {
                if (IsEnabled)
                {
                    _autoScroller?.OnMouseSizeCapture(a, b);
                }
                base.OnMouseSizeCapture(a, b);
            }

            public override void OnLoseCapture(Behavior.Glyph a, System.EventArgs b)
            {
                if (IsEnabled)
                {
                    _autoScroller?.OnLoseCapture(a, b);
                }
                base.OnLoseCapture(a, b);
            }

            /// <summary>
            /// If the auto-scroller reports the event handled, the base rubber-band handling is
            /// skipped for this event; the same holds for mouse up and move.
            /// </summary>
            public override bool OnMouseDown(Behavior.Glyph a, MouseButtons b, sd.Point c)
            {
                if (IsEnabled)
                {
                    if (_autoScroller != null)
                    {
                        if (_autoScroller.OnMouseDown(a, b, c))
                            return true;
                    }
                }
                return base.OnMouseDown(a, b, c);
            }
            public override bool OnMouseUp(Behavior.Glyph a, MouseButtons b)
            {
                if (IsEnabled)
                {
                    if (_autoScroller != null)
                    {
                        if (_autoScroller.OnMouseUp(a, b))
                            return true;
                    }
                }
                return base.OnMouseUp(a, b);
            }
            public override bool OnMouseMove(Behavior.Glyph a, MouseButtons b, sd.Point c)
            {
                if (IsEnabled)
                {
                    if (_autoScroller != null)
                    {
                        if (_autoScroller.OnMouseMove(a, b, c))
                            return true;
                    }
                }
                return base.OnMouseMove(a, b, c);
            }

            public override void OnDragEnter(Behavior.Glyph a, System.Windows.Forms.DragEventArgs b)
            {
                if (IsEnabled)
                {
                    _autoScroller?.OnDragEnter(a, b);
                }
                base.OnDragEnter(a, b);
            }

            public override void OnDragDrop(Behavior.Glyph a, System.Windows.Forms.DragEventArgs b)
            {
                if (IsEnabled)
                {
                    _autoScroller?.OnDragDrop(a, b);
                }
                base.OnDragDrop(a, b);
            }

            public override void OnDragOver(Behavior.Glyph a, System.Windows.Forms.DragEventArgs b)
            {
                if (IsEnabled)
                {
                    _autoScroller?.OnDragOver(a, b);
                }
                base.OnDragOver(a, b);
            }

            public override void OnDragLeave(Behavior.Glyph a, System.EventArgs b)
            {
                if (IsEnabled)
                {
                    _autoScroller?.OnDragLeave(a, b);
                }
                base.OnDragLeave(a, b);
            }

            /// <summary>
            /// The base behavior calls this while tracking. It acts only during a size drag on a
            /// glyph that belongs to a SectionDesigner; otherwise it returns false and leaves the
            /// size unchanged.
            /// </summary>
            protected override bool ResizeComponentDesigner(Behavior.Glyph a, sd.Point b)
            {
                SectionDesigner d;
                if (!TrackingInfo.TrackSize || a == null || (d = a.ComponentDesigner as SectionDesigner) == null)
                {
                    return false;
                }
                var e = GetNewPanelSize(d, b);
                return ResizeSection(d, e);
            }

            /// <summary>
            /// Applies a requested panel size and returns whether anything changed. It returns
            /// false when the request equals the current size, and again when clamping brings it
            /// back to the current size.
            /// </summary>
            static bool ResizeSection(SectionDesigner a, sd.Size b)
            {
                var c = a._layoutPanel.Size;
                if (c == b)
                {
                    return false;
                }
                // Clamps twice: first to the bounds the item designers need, then the width to at
                // least the right edge of items in every other section, via GetMinimalReportWidth.
                var d = a.Designers.EnsureFitMinimalDesignersBounds(new sd.Rectangle(a._layoutPanel.Location, b)).Size;
                d.Width = a.GetMinimalReportWidth(d.Width);
                if (d == c)
                {
                    return false;
                }
                b = d;
                a._layoutPanel.Size = b;

                // The control is one pixel taller than the panel to leave room for the bottom
                // border, the same rule GetPreferedHeight uses.
                if (c.Height != b.Height)
                {
                    a.Height = b.Height + 1;
                }
                if (c.Width != b.Width)
                {
                    a.Width = b.Width;
                }

                // Each delta is padded by EmptySpaceLength before the root designer updates all
                // sections. Example: a panel going from 400x100 to 400x130 sends (0 + E, 30 + E),
                // where E is 16pt in pixels.
                a.UpdateAllSections(b.Width - c.Width + EmptySpaceLength, b.Height - c.Height + EmptySpaceLength);

                return true;
            }

            /// <summary>
            /// Target size = the component's stored size in display pixels plus the tracked
            /// horizontal and vertical change at point b. A null designer gives an empty size.
            /// </summary>
            private sd.Size GetNewPanelSize(SectionDesigner a, sd.Point b)
            {
                if (a == null)
                {
                    return default(sd.Size);
                }
                var displaySize = a.ConversionService.ToDisplaySize(a.ComponentWidth, a.ComponentHeight);
                var num = TrackingInfo.GetHorizontalSizeChange(b);
                var num2 = TrackingInfo.GetVerticalSizeChange(b);
                return displaySize + new sd.Size(num, num2);
            }

            /// <summary>
            /// Returns no capabilities for a missing glyph or a locked designer. The HSplit cursor,
            /// which GetHitTest shows on the bottom edge of a section that is not last, limits the
            /// drag to vertical sizing; every other case goes to the base logic.
            /// </summary>
            internal override SizeMoveCapabilities GetSizeMoveCapabilities(Behavior.Glyph a, sd.Point b, Cursor c)
            {
                if (a == null)
                    return SizeMoveCapabilities.None;
                if (Behavior.Behavior.GetDesignerLock(a))
                    return SizeMoveCapabilities.None;
                if (c == Cursors.HSplit)
                    return SizeMoveCapabilities.CanSizeVertically;
                return base.GetSizeMoveCapabilities(a, b, c);

            }
        }
        /// <summary>
        /// Child panel whose size is the section's display size. It paints itself opaquely, and its
        /// adorner carries the glyphs that draw it and handle hit tests.
        /// </summary>
        protected internal sealed class LayoutPanel : Panel
        {
            private readonly SectionDesigner section;

            public Adorner PanelAdorner { get; private set; }

            /// <summary>
            /// Stays true from construction and during FixLayout, so ScaleControl does not call
            /// FixLayout again while FixLayout's own size changes are being applied.
            /// </summary>
            public bool IsDirty { get; set; }

            public LayoutPanel(SectionDesigner a)
            {
                IsDirty = true;
                // With no designer, the panel has no section, no adorner and keeps the default
                // control styles.
                if (a == null)
                    return;
                section = a;
                PanelAdorner = new Adorner(a.BehaviorService);
                this.SetStyle(ControlStyles.UserPaint | ControlStyles.Opaque | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint, true);
                this.UpdateStyles();
            }

            /// <summary>
            /// Replaces the adorner's glyphs with those from CreateLayoutPanelGlyphs. The default
            /// set holds a single LayoutPanelGlyph, which DefaultGlyph then returns.
            /// </summary>
            public void InitializeGlyphs()
            {
                PanelAdorner.Glyphs.Clear();
                PanelAdorner.Glyphs.AddRange(section.CreateLayoutPanelGlyphs(this));
            }

            /// <summary>
            /// Serves as the section's ControlGlyph, and is null when no glyphs have been created.
            /// </summary>
            public Glyph DefaultGlyph
            {
                get
                {
                    if (PanelAdorner.Glyphs.Count == 0)
                    {
                        return null;
                    }
                    return PanelAdorner.Glyphs[0];
                }
            }

            /// <summary>
            /// After scaling, the panel bounds are derived again from the component size, so they
            /// follow the stored size rather than scaled pixels.
            /// </summary>
            protected override void ScaleControl(SizeF a, BoundsSpecified b)
            {
                base.ScaleControl(a, b);
                if (!IsDirty)
                {
                    this.SuspendLayout();
                    section.FixLayout();
                    this.ResumeLayout();
                }
            }

            /// <summary>
            /// Covers the panel in adorner-window coordinates. It chooses resize cursors on the
            /// edges and paints the background, background image, grid and borders.
            /// </summary>
            public sealed class LayoutPanelGlyph : Glyph
            {
                private readonly LayoutPanel panel;
                ReportComponentDesigner _designer;

                public LayoutPanelGlyph(LayoutPanel a, ReportComponentDesigner b)
                    : base(a.section._behavior)
                {
                    panel = a;
                    _designer = b;
                }

                public override System.Windows.Forms.Control ComponentDesigner
                {
                    get { return panel.section; }
                }

                /// <summary>
                /// Empty while the section has no parent, which makes both Paint and hit tests
                /// treat the glyph as absent.
                /// </summary>
                public override sd.Rectangle Bounds
                {
                    get
                    {
                        if (panel.section.Parent == null)
                        {
                            return default(sd.Rectangle);
                        }
                        return panel.section.BehaviorService.ControlRectInAdornerWindow(panel);
                    }
                }

                /// <summary>
                /// Widened by one border pixel on the left, right and bottom so invalidation
                /// includes the border lines drawn outside Bounds. Example: Bounds (10,20,300,100)
                /// gives (9,20,302,101).
                /// </summary>
                public override sd.Rectangle ClipBounds
                {
                    get
                    {
                        sd.Rectangle e = Bounds;
                        e.X -= XBorderWidth;
                        e.Width += XBorderWidth*2;
                        e.Height += XBorderWidth;
                        return e;
                    }
                }

                public override IComponent Component
                {
                    get
                    {
                        if (panel != null)
                        {
                            return panel.section.Component;
                        }

                        return null;
                    }
                }

                /// <summary>
                /// Edge zones apply only when the report is not a fixed-page report. The bottom
                /// strip is ThresholdHitTest (2) px tall and starts one pixel above Bounds.Bottom.
                /// There a protected item gets the plain behavior cursor, a section that is not
                /// last gets HSplit, and the last section gets SizeNS. The right strip, 2 px wide,
                /// gives SizeWE except inside a master report. Anywhere else inside Bounds gets the
                /// behavior cursor, and outside returns null.
                /// </summary>
                public override System.Windows.Forms.Cursor GetHitTest(sd.Point a)
                {
                    if (panel.section != null && !panel.section.Component.IsFplReport())
                    {
                        var inMasterReport = panel.section.MasterContentService != null && panel.section.MasterContentService.IsInMasterReport();
                        var isProtected = panel.section.MasterContentService != null && panel.section.MasterContentService.IsItemProtected(panel.section.Component as IReportComponent);

                        sd.Rectangle bounds = new sd.Rectangle(Bounds.Left, Bounds.Bottom - 1, Bounds.Width, ThresholdHitTest);

                        if (bounds.Contains(a))
                        {
                            if(isProtected)
                            {
                                return Behavior.Cursor;
                            }
                            if (!panel.section.IsLast)
                            {
                                return Cursors.HSplit;
                            }
                            return Cursors.SizeNS;
                        }

                        bounds = new sd.Rectangle(Bounds.Right - 1, Bounds.Top, ThresholdHitTest, Bounds.Height);
                        if (bounds.Contains(a) && !inMasterReport)
                        {
                            return Cursors.SizeWE;
                        }
                    }
                    if (Bounds.Contains(a))
                    {
                        return Behavior.Cursor;
                    }
                    else
                    {
                        return null;
                    }
                }

                public override void Paint(PaintEventArgs a)
                {
                    if (panel.section.Parent == null)
                    {
                        return;
                    }
                    if (a == null)
                    {
                        return;
                    }
                    // Painting is skipped when a clip is set and the section lies wholly outside
                    // it.
                    if (!a.Graphics.IsClipEmpty)
                    {
                        if (!a.Graphics.IsVisible(Bounds))
                        {
                            return;
                        }
                    }

                    // Protected items get the disabled background colour. Otherwise the colour
                    // comes from the section's background brush, falling back to the system window
                    // colour.
                    sd.Color backColor = panel.section.MasterContentService != null && panel.section.MasterContentService.IsItemProtected(panel.section.Component as IReportComponent) ? DesignerHelpers.DefaultDisabledBackgroundColor : (panel.section.BackgroundBrush?.Color ?? SystemColors.Window);
                    using (var backBrush = new SolidBrush(backColor))
                    {
                        // The incoming clip is saved and restored in the finally block, so later
                        // glyphs are not painted under this glyph's clip.
                        sd.RectangleF clipArea = a.Graphics.ClipBounds;
                        try
                        {
                            if (!a.ClipRectangle.IsEmpty)
                            {
                                a.Graphics.SetClip(a.ClipRectangle, CombineMode.Intersect);
                            }
                            sd.Rectangle bounds = Bounds;
                            // Widened by the border width so the fill also covers the right and
                            // bottom border pixels.
                            bounds.Width += XBorderWidth;
                            bounds.Height += XBorderWidth;

                            a.Graphics.FillRectangle(backBrush, bounds);
                            panel.section.UpdateBackgroundCache(a.Graphics, bounds);
                            panel.section.DesignBackgroundImage?.DrawUnscaled(a.Graphics, _designer.MetricsProvider, bounds.X, bounds.Y);
                            if (panel.section.ReportDesigner != null && panel.section.ReportDesigner.DrawGrid)
                            {
                                // The grid is drawn in coordinates local to the section by
                                // translating to its top-left corner. The graphics state is saved
                                // and restored so the translation does not leak into later
                                // drawing.
                                var saved = a.Graphics.Save();
                                try
                                {
                                    a.Graphics.TranslateTransform(bounds.Left, bounds.Top);
                                    DesignerHelpers.DrawGrid(a.Graphics, new sd.Rectangle(0, 0, bounds.Width, bounds.Height), panel.section.ReportDesigner, backColor, panel.section.ConversionService, true);
                                }
                                finally
                                {
                                    a.Graphics.Restore(saved);
                                }
                            }

                            // Only the first section draws a top line and only the last draws a
                            // bottom line, so stacked sections share a single outline.
                            using (sd.Pen p = CreateBorderPen())
                            {
                                if (panel.section.IsFirst)
                                {
                                    // Draw top border for the first section
                                    a.Graphics.DrawLine(p, bounds.Left, bounds.Top, bounds.Right, bounds.Top);
                                }
                                // Draw left border
                                a.Graphics.DrawLine(p, bounds.Left - XBorderWidth, bounds.Top, bounds.Left - XBorderWidth, bounds.Bottom);
                                // Draw right border
                                a.Graphics.DrawLine(p, bounds.Right, bounds.Top, bounds.Right, bounds.Bottom);

                                if (panel.section.IsLast)
                                {
                                    // Draw bottom border for the last section
                                    a.Graphics.DrawLine(p, bounds.Left, bounds.Bottom, bounds.Right, bounds.Bottom);
                                }
                            }

                            if (!panel.section.IsLast)
                            {
                                using (var resizeIndicatorPen = new sd.Pen(ControlPaint.Dark(sd.Color.Silver)) { DashStyle = DashStyle.Dash})
                                {
                                    // Draw bottom border. It's not solid line, but dashed one indicating that the area may be extended
                                    a.Graphics.DrawLine(resizeIndicatorPen, bounds.Left, bounds.Bottom - XBorderWidth, bounds.Right, bounds.Bottom - XBorderWidth);
                                }
                            }

                            var currentClip = a.Graphics.Clip;
                            a.Graphics.SetClip(bounds, CombineMode.Intersect); // region of the section
                            a.Graphics.Clip = currentClip;
                        }
                        finally
                        {
                            a.Graphics.SetClip(clipArea);
                        }
                    }
                }

                /// <summary>
                /// Left empty, so sections draw no drag shadow.
                /// </summary>
                internal override void DrawShadow(sd.Rectangle a)
                {

                }

                /// <summary>
                /// Gives a dotted black pen unless the root designer's VSHosted is true, in which
                /// case the pen is solid.
                /// </summary>
                private sd.Pen CreateBorderPen()
                {
                    if (!panel.section._rootDesigner.VSHosted)
                    {
                        return new sd.Pen(sd.Color.Black) {DashStyle = DashStyle.Dot};
                    }
                    return new sd.Pen(sd.Color.Black) { DashStyle = DashStyle.Solid };
                }

                /// <summary>
                /// The section offers no snap lines of its own. It collects them from the control
                /// glyph of each contained item designer.
                /// </summary>
                internal override System.Collections.Generic.IEnumerable<Glyph> GetAllSnapGlyphs()
                {
                    return panel.section.Designers.Cast<ReportItemDesigner>().SelectMany(a => a.ControlGlyph.GetAllSnapGlyphs());
                }
            }
        }
        /// <summary>
        /// Cache for IsTransparentItem. Initialize sets _styleChanged so the first call evaluates
        /// the background colour.
        /// </summary>
        private bool _styleChanged;
        private bool _isTransparent;
        /// <summary>
        /// Pixel width of the section border. It is used for the +1 control height, the clip
        /// widening and the border drawing.
        /// </summary>
        protected const int XBorderWidth = 1;
        /// <summary>
        /// Thickness in pixels of the bottom and right resize zones in GetHitTest.
        /// </summary>
        protected const int ThresholdHitTest = 2;

        private readonly LayoutPanel _layoutPanel;
        private readonly SectionBehavior _behavior;
        /// <summary>
        /// Created in Initialize and set to null in Dispose. UpdateVisuals checks it for null
        /// before laying out.
        /// </summary>
        private ReportItemDesignerCollection designerContainer;

        /// <summary>
        /// Null when there is no designer host or the root designer is not a
        /// ReportDefinitionDesigner. Verbs, CanAccept, GetMinimalReportWidth and UpdateAllSections
        /// dereference it.
        /// </summary>
        protected ReportDefinitionDesigner _rootDesigner;

        /// <summary>
        /// The behavior must exist before Initialize creates glyphs, because LayoutPanelGlyph
        /// passes _behavior to its base constructor.
        /// </summary>
        protected SectionDesigner()
        {
            _behavior = new SectionBehavior(this);
            _layoutPanel = new LayoutPanel(this) { BackColor = sd.Color.Transparent };
        }

        /// <summary>
        /// Order matters. base.Initialize binds Component, which the site name and the item
        /// designer collection need, and the glyphs need _behavior. The panel starts at zero size
        /// until FixLayout or SynchronizeWithComponent sizes it. Without a root designer the
        /// adorner is never registered, so the panel glyph is neither painted nor hit-tested.
        /// </summary>
        public override void Initialize(IComponent a)
        {
            base.Initialize(a);

            Text = Component.Site.Name;
            _layoutPanel.InitializeGlyphs();
            designerContainer = new ReportItemDesignerCollection(_layoutPanel, Component as IRdlContainer);

            _layoutPanel.Left = 0;
            _layoutPanel.Top = 0;
            _layoutPanel.Width = 0;
            _layoutPanel.Height = 0;

            Controls.Add(_layoutPanel);

            _rootDesigner = null;
            var b = GetDesignerHost();
            if (b != null)
            {
                _rootDesigner = b.GetDesigner(b.RootComponent) as ReportDefinitionDesigner;
            }

            if (_rootDesigner == null)
                return;

            _behavior.Initilaize(_rootDesigner);
            BehaviorService.Adorners.Add(_layoutPanel.PanelAdorner);
            designerContainer.UpdateVisuals();
            _styleChanged = true;
        }

        internal bool IsAutoScrollingEnabled
        {
            get { return _behavior.IsEnabled; }
            set { _behavior.IsEnabled = value; }
        }


        internal virtual void SetComponentWidth(Length a)
        {
            ReportSection.Width = a;
        }

        /// <summary>
        /// 16pt converted to display width without scaling. It is the padding ResizeSection adds to
        /// each delta it passes to UpdateAllSections.
        /// </summary>
        internal static int EmptySpaceLength
        {
            get { return ConversionService.ToDisplayWidthUnscaled(new Length("16pt")); }
        }

        /// <summary>
        /// Does nothing before Initialize has created the designer collection. Layout is suspended
        /// while the panel bounds and the control width are set, then resumed with a layout pass.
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
        /// Makes EnsureBounds on the item designers run only on the first FixLayout call for this
        /// designer.
        /// </summary>
        private bool fixedExtents = false;
        /// <summary>
        /// Sets the panel to the component's size in display pixels at the origin. IsDirty is
        /// raised for the duration so the panel's ScaleControl does not re-enter this method.
        /// </summary>
        internal void FixLayout()
        {
            _layoutPanel.IsDirty = true;
            if (!fixedExtents)
            {
                designerContainer.EnsureBounds();
                fixedExtents = true;
            }
            _layoutPanel.Left = 0;
            _layoutPanel.Top = 0;
            _layoutPanel.Width = ConversionService.ToDisplayWidth(ComponentWidth);
            _layoutPanel.Height = ConversionService.ToDisplayWidth(ComponentHeight);
            _layoutPanel.IsDirty = false;
        }

        /// <summary>
        /// Derived from the position in the parent's Controls rather than stored. IsLast, by
        /// contrast, is set from outside.
        /// </summary>
        internal bool IsFirst
        {
            get { return Parent != null && Parent.Controls.IndexOf(this) == 0; }
        }

        internal bool IsLast { get; set; }

        /// <summary>
        /// Component height in pixels plus one border pixel. This matches the control height
        /// ResizeSection sets.
        /// </summary>
        internal int GetPreferedHeight()
        {
            return ConversionService.ToDisplayHeight(ComponentHeight) + XBorderWidth; //for child sections add 1 pixel for border
        }

        internal virtual int GetPreferedWidth()
        {
            return ConversionService.ToDisplayWidth(ComponentWidth);
        }

        /// <summary>
        /// Compares control widths. A section always matches itself, and a null section or a
        /// missing panel gives false.
        /// </summary>
        internal bool IsSameWidth(SectionDesigner a)
        {
            if (a == this)
            {
                return true;
            }
            if (a == null || a._layoutPanel == null || _layoutPanel == null)
            {
                return false;
            }
            return Width == a.Width;
        }

        /// <summary>
        /// Copies both the virtual PanelWidth, which subclasses may redefine, and the control width
        /// from the other section.
        /// </summary>
        internal void MakeSameWidth(SectionDesigner a)
        {
            if (a == this)
            {
                return;
            }
            if (a == null || a._layoutPanel == null || _layoutPanel == null)
            {
                return;
            }

            PanelWidth = a.PanelWidth;
            Width = a.Width;
        }

        /// <summary>
        /// Vertical offset in twips: the sum of the heights of the sibling SectionDesigners that
        /// come before this one in the Controls order; X is 0. Example: a 1in section and a 0.5in
        /// section above give 1440 + 720 = 2160 twips.
        /// </summary>
        internal override sd.SizeF GetReportOffset()
        {
            if (Parent == null)
            {
                return default(sd.SizeF);
            }
            var y = Parent.Controls.OfType<SectionDesigner>().TakeWhile(a => a != this).Aggregate(0f, (a, b) => a + b.ComponentHeight.ToTwips());
            return new sd.SizeF(0, y);
        }

        /// <summary>
        /// Builds the main smart panel for the designer of the Report that owns this section.
        /// Returns null without a host or without a ReportDesigner.
        /// </summary>
        public IWizardNavigator CreateWizard()
        {
            var b = GetDesignerHost();
            ReportDesigner a;
            if (b != null)
            {
                if ((a = b.GetDesigner(Report) as ReportDesigner) != null)
                    return ReportSmartPanelBuilder.BuildMainSmartPanel(a);
            }

            return null;
        }

        public override cdd.DesignerVerbCollection Verbs
        {
            get
            {
                // Returns no verbs when the root designer is in MultiSection or Dashboard mode; in
                // any other mode the base verbs apply.
                if (_rootDesigner.Mode != GrapeCity.ActiveReports.Design.DesignMode.MultiSection && _rootDesigner.Mode != GrapeCity.ActiveReports.Design.DesignMode.Dashboard)
                    return base.Verbs;
                return null;
            }
        }

        protected LayoutPanel Panel { get { return _layoutPanel; } }

        protected virtual int PanelWidth
        {
            get { return _layoutPanel.Width; }
            set { _layoutPanel.Width = value; }
        }

        protected Control Parent { get { return base.Parent; } }

        /// <summary>
        /// The parent of the component's ReportSection, but only when that parent is a Report;
        /// otherwise null.
        /// </summary>
        private GrapeCity.ActiveReports.PageReportModel.Report Report
        {
            get { return Component.GetReportSection()?.Parent as GrapeCity.ActiveReports.PageReportModel.Report; }
        }

        protected virtual GlyphCollection CreateLayoutPanelGlyphs(LayoutPanel a)
        {
            return new GlyphCollection
            {
                new LayoutPanel.LayoutPanelGlyph(a, this)
            };
        }

        protected virtual sd.Rectangle GetMinimumDesignersBounds()
        {
            return this.Designers.GetMinimumDesignersBounds();
        }

        private void UpdateAllSections(int a, int b)
        {
            _rootDesigner.UpdateAllSections(this, a, b);
        }

        /// <summary>
        /// Returns the larger of the requested width and the right edge of the minimum item bounds
        /// of every other section. It returns 0 when there are no sections and the request
        /// unchanged when there is only one. Example: a request of 300 with other sections' items
        /// ending at 250 and 420 gives 420.
        /// </summary>
        private int GetMinimalReportWidth(int a)
        {
            var collection = _rootDesigner.GetAllSections();
            if (collection == null || collection.Count == 0)
            {
                return 0;
            }
            if (collection.Count == 1)
            {
                return a;
            }
            var result = a;
            foreach (SectionDesigner sectionDesigner in collection)
            {
                if (sectionDesigner != this)
                {
                    var minimumDesignersBounds = sectionDesigner.GetMinimumDesignersBounds();
                    if (minimumDesignersBounds.Right > result)
                    {
                        result = minimumDesignersBounds.Right;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Works like GetMinimalReportWidth but in Length units. Each other section's minimum size
        /// comes from ValidateMinBounds, and Body sections are widened through GetCompleteSize. A
        /// null collection returns the input unchanged.
        /// </summary>
        protected
            Length ValidateReportWidth(Length a)
        {
            var collection = _rootDesigner.GetAllSections();
            if (collection == null)
            {
                return a;
            }

            var result = Length.Zero;
            foreach (SectionDesigner sectionDesigner in collection)
            {
                if (sectionDesigner != this)
                {
                    var tempSize = DesignerHelpers.ValidateMinBounds(sectionDesigner, new DesignSize());
                    var bodyDesigner = sectionDesigner as BodyDesigner;
                    if (bodyDesigner != null)
                    {
                        tempSize = bodyDesigner.GetCompleteSize(tempSize);
                    }

                    if (result < tempSize.Width)
                        result = tempSize.Width;
                }
            }

            if (result > a)
            {
                return result;
            }
            return a;
        }

        /// <summary>
        /// True when any component nested at any depth inside this section is selected; the section
        /// component itself is not checked. False when there is no primary selection or the
        /// component is not a container.
        /// </summary>
        internal bool ContainsSelection()
        {
            if (Component == null) return false;
            if (SelectionService.PrimarySelection == null) return false;
            var container = Component as IReportComponentContainer;
            if (container == null) return false;
            return ContainsSelection(container);
        }

        /// <summary>
        /// Depth-first walk that stops at the first selected component found.
        /// </summary>
        private bool ContainsSelection(IReportComponentContainer a)
        {
            foreach (object item in a.Components)
            {
                if (SelectionService.GetComponentSelected(item))
                    return true;

                var container = item as IReportComponentContainer;
                if (container != null && ContainsSelection(container))
                    return true;
            }
            return false;
        }

        private bool isDisposed = false;
        /// <summary>
        /// The flag makes repeated calls do nothing. Disposing removes the adorner, disposes the
        /// item designer collection and unsubscribes from selection changes. base.Dispose runs in
        /// the finally block even if that cleanup throws.
        /// </summary>
        protected override void Dispose(bool a)
        {
            if (isDisposed)
            {
                return;
            }
            try
            {
                if (a)
                {
                    if (BehaviorService != null)
                    {
                        if (_layoutPanel != null)
                        {
                            BehaviorService.Adorners.Remove(_layoutPanel.PanelAdorner);
                        }
                    }
                    if (designerContainer != null)
                    {
                        designerContainer.Dispose();
                        designerContainer = null;
                    }
                    if (NotificationService != null)
                    {
                        NotificationService.SelectionChanged -= SynchronizeSelectionHandler;
                    }
                }
                isDisposed = true;
            }
            finally
            {
                base.Dispose(true);
            }
        }

        /// <summary>
        /// A section sits at the origin of its own coordinate space, so its left and top are always
        /// the default Length.
        /// </summary>
        public override Length ComponentLeft
        {
            get { return default(Length); }
        }

        public override Length ComponentTop
        {
            get { return default(Length); }
        }

        /// <summary>
        /// Taken from the ReportSection, with the default Length when there is no section.
        /// </summary>
        public override Length ComponentWidth
        {
            get
            {
                return ReportSection?.Width ?? default(Length);
            }
        }

        protected ReportSection ReportSection
        {
            get { return Component.GetReportSection(); }
        }

        /// <summary>
        /// Resolved through the designer host on each access. Null without a host or when the
        /// designer is of another type.
        /// </summary>
        protected ReportSectionDesigner ReportSectionDesigner
        {
            get { return GetDesignerHost()?.GetDesigner(ReportSection) as ReportSectionDesigner; }
        }

        /// <summary>
        /// Converts the panel's pixel size into a DesignSize snapped to the grid spacing, in the
        /// width's original unit, and clamps it to MaximalSize. It then stores it as ComponentSize
        /// and resizes the panel to that rounded value converted back to pixels, so the two agree.
        /// </summary>
        public override void SynchronizeWithDesigner()
        {
            var def = ConversionService.DisplaySizeToDesignSizeWithGridSpacing(_layoutPanel.Size, ComponentWidth.OriginalUnit);

            def = DesignerHelpers.RestrictAtMaxSize(def, MaximalSize);
            sd.Size displaySize = ConversionService.ToDisplaySize(def.Width, def.Height);
            SetShadowProperty("ComponentSize", def);
            _layoutPanel.Size = displaySize;
        }

        /// <summary>
        /// Copies size the other way: the panel takes the component size and the control takes its
        /// preferred size. The change in control size is passed on to the other sections without
        /// the EmptySpaceLength padding ResizeSection adds.
        /// </summary>
        public override void SynchronizeWithComponent()
        {
            _layoutPanel.Size = ConversionService.ToDisplaySize(ComponentWidth, ComponentHeight);
            var formerSize = Size;
            Size = new sd.Size(GetPreferedWidth(), GetPreferedHeight());
            sd.Size newSize = Size;
            UpdateAllSections(newSize.Width - formerSize.Width, newSize.Height - formerSize.Height);
        }

        /// <summary>
        /// The panel's first glyph, which is why selection and hit testing of the section go
        /// through LayoutPanelGlyph.
        /// </summary>
        public override Glyph ControlGlyph
        {
            get
            {
                if (_layoutPanel == null)
                {
                    return base.ControlGlyph;
                }
                return _layoutPanel.DefaultGlyph;
            }
        }

        /// <summary>
        /// Returns false only when the EUD service vetoes the change; with no service the change is
        /// always allowed.
        /// </summary>
        internal override bool RaiseLayoutChanging(LayoutChangeType a, string b, object c, object d)
        {
            var result = true;
            if (EudService != null)
            {
                EudService.OnLayoutChanging(a, SelectionType.Section, b, c, d, string.Empty, string.Empty, ref result);
            }
            return result;
        }

        /// <summary>
        /// A style change marks the background cache dirty. For a ComponentSize change on this
        /// section's own component, a width change raises SectionResizeY with no name and width
        /// values, and any other change raises SectionResizeX with InternalName and height values.
        /// If the change is vetoed, the old size is written back through the property descriptor
        /// and the view resynced, and the base handler is skipped. A size change on any Body or
        /// PageHeaderFooter also dirties the background cache.
        /// </summary>
        protected override void OnComponentChanged(object a, cdd.ComponentChangedEventArgs b)
        {
            if (b.Member != null)
            {
                if (IsComponentStyleDesigner(b.Component))
                {
                    SetBackgroundCacheDirty();
                }
                else if (b.Component is Body || b.Component is PageHeaderFooter)
                {
                    if (XCultureInfo.CompareInvariant(b.Member.Name, "ComponentSize", false) == 0)
                    {
                        if (b.Component == Component)
                        {
                            var oldSize = (DesignSize)b.OldValue;
                            var newSize = (DesignSize)b.NewValue;
                            var forceY = oldSize.Width != newSize.Width;
                            var t = forceY ? LayoutChangeType.SectionResizeY : LayoutChangeType.SectionResizeX;
                            string name = forceY ? null : InternalName;
                            var oldValue = forceY ? oldSize.Width : oldSize.Height;
                            var newValue = forceY ? newSize.Width : newSize.Height;

                            if (!RaiseLayoutChanging(t, name, newValue, oldValue))
                            {
                                var pd = b.Member as PropertyDescriptor;
                                if (pd != null)
                                {
                                    pd.SetValue(Component, b.OldValue);
                                    SynchronizeWithComponent();
                                }
                                return;
                            }
                            RaiseLayoutChanged(t);
                        }
                        SetBackgroundCacheDirty();
                    }
                }
            }
            base.OnComponentChanged(a, b);
        }

        /// <summary>
        /// Contained item visuals are refreshed for the new scale before the base handler runs.
        /// </summary>
        protected override void OnScaleChanged(object a, EventArgs b)
        {
            designerContainer.UpdateContainedItemVisuals();

            base.OnScaleChanged(a, b);
        }

        /// <summary>
        /// Double.MaxValue inches in both directions, so the clamp in SynchronizeWithDesigner sets
        /// no practical limit here.
        /// </summary>
        protected internal override DesignSize MaximalSize
        {
            get { return new DesignSize(new Length(double.MaxValue, Length.Unit.Inches), new Length(double.MaxValue, Length.Unit.Inches)); }
        }

        ReportItemDesignerCollection IReportItemContainerDesigner.Designers { get { return Designers; } }

        internal ReportItemDesignerCollection Designers
        {
            get { return designerContainer; }
        }

        bool IReportItemCompositeDesigner.Add(ReportItem a, DesignPoint b)
        {
            return Designers.Add(a, b);
        }

        public virtual ReportItem Add(Type a)
        {
            return Designers.Add(a);
        }

        public virtual ReportItem Add(Type a, DesignPoint b, DesignSize c)
        {
            return Designers.Add(a, b, c);
        }
        /// <summary>
        /// A data set dropped on the section is ignored when CanAccept returns false.
        /// </summary>
        void IDataSetItemDropHost.Add(IDataSet a, DesignPoint b)
        {
            if (CanAccept())
            {
                Designers.Add(a, b);
            }
        }
        bool IDataSetItemDropHost.CanAccept()
        {
            return CanAccept();
        }

        public bool Delete(ReportItem a)
        {
            return Designers.Remove(a);
        }

        public bool Contains(ReportItemDesigner a)
        {
            return Designers.Contains(a);
        }

        /// <summary>
        /// Fixed-page reports reject every item; otherwise the item designer collection decides.
        /// </summary>
        public CompositionCapabilities CanAccept(object a)
        {
            if (_rootDesigner.PageReport.IsFplReport())
            {
                return new CompositionCapabilities(false);
            }
            return Designers.CanAccept(a);
        }

        /// <summary>
        /// The point is ignored, so acceptance depends only on the object.
        /// </summary>
        public CompositionCapabilities CanAccept(sd.Point a, object b)
        {
            return CanAccept(b);
        }

        public void ValidateBounds()
        {
            Designers.ValidateBounds();
        }

        public void SetBounds(DesignPoint a, DesignSize b)
        {
            Designers.EnsureBounds(a, b);
        }

        /// <summary>
        /// Takes a screen point and returns the section component when it falls inside the panel,
        /// otherwise null.
        /// </summary>
        internal object SectionAt(sd.Point a)
        {
            sd.Point value = PointToClient(a);
            if (_layoutPanel.Bounds.Contains(value))
            {
                return Component;
            }
            return null;
        }

        /// <summary>
        /// Converts a screen point to panel-relative pixels and then removes scaling. Example: a
        /// panel at (0,0), a client point of (150,75) and a scaling factor of 1.5 give (100,50).
        /// </summary>
        internal sd.Point PointToSection(sd.Point a)
        {
            sd.Point p = PointToClient(a);
            sd.Point pp = new sd.Point((p.X - _layoutPanel.Bounds.X), (p.Y - _layoutPanel.Bounds.Y));
            return new sd.Point((int)Math.Round(pp.X / ConversionService.ScalingFactor), (int)Math.Round(pp.Y / ConversionService.ScalingFactor));
        }

        public virtual void NotifyChildBoundsUpdate(ReportItem a, DesignPoint b, DesignSize c)
        {
            Designers.NotifyChildBoundsUpdate(a, b, c);
        }

        public bool TransferItems(ReportItemCollection a, sd.Point b, bool c)
        {
            return Designers.TransferItems(a, b, c);
        }

        public sd.Point GetDesignerPosition(ReportItem a, out sd.Point b)
        {
            return Designers.GetDesignerPosition(a, out b);
        }

        public sd.Point GetComponentPosition(ReportItem a, out sd.Point b)
        {
            return Designers.GetComponentPosition(a, out b);
        }

        public void RePositionInContainer(ReportItem a, bool b, bool c)
        {
            Designers.RePositionInContainer(a, b, c);
        }

        public void ReplaceItem(ReportItem a, ReportItem b)
        {
            Designers.ReplaceItem(a, b);
        }

        #region Column services

        /// <summary>
        /// Total width of c columns of width a with c − 1 gaps of spacing b, computed in twips and
        /// kept in a's unit. Example: three 2in columns (2880) with 0.5in spacing (720) give 8640 +
        /// 1440 = 10080 twips, which is 7in.
        /// </summary>
        internal static Length CalculateCompleteSectionWidth(Length a, Length b, int c)
        {
            return Length.FromTwips(a.ToTwips() * c + b.ToTwips() * (c - 1), a.OriginalUnit);
        }

        /// <summary>
        /// Inverse of the above: (total − spacing × (c − 1)) / c, rounded to horizontal display
        /// units, with c expected to be at least 1. Example: 7in, 0.5in spacing and 3 columns give
        /// (10080 − 1440) / 3 = 2880 twips, 2in before rounding.
        /// </summary>
        internal Length CalculateColumnWidth(Length a, Length b, int c)
        {
            return Length.FromTwips(ConversionService.RoundToHorizontalDisplayUnits(((a.ToTwips() - b.ToTwips() * (c - 1)) / c)), a.OriginalUnit);
        }
        #endregion
        #region Protected methods

        /// <summary>
        /// Subclasses set this to true to make the next IsTransparentItem call evaluate the colour
        /// again.
        /// </summary>
        protected bool IsStyleChanged
        {
            get { return _styleChanged; }
            set { _styleChanged = value; }
        }

        /// <summary>
        /// Evaluates the background colour only when the flag is set, then clears it and reuses the
        /// cached result. The section counts as transparent when the evaluated colour is empty, is
        /// the two-quote literal, or equals Color.Transparent's string form, ignoring case.
        /// </summary>
        protected bool IsTransparentItem()
        {
            if (_styleChanged)
            {
                _styleChanged = false;
                string backColor = Convert.ToString(Evaluator.Evaluate(this.StyleDesigner.ComputedStyle.BackgroundColor));

                if (string.IsNullOrEmpty(backColor) ||
                    XCultureInfo.CompareInvariant(backColor, "\"\"", true) == 0 ||
                    XCultureInfo.CompareInvariant(backColor, sd.Color.Transparent.ToString(), true) == 0)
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

        /// <summary>
        /// Sent as the name with SectionResizeX layout-changing events.
        /// </summary>
        protected abstract string InternalName { get; }

        /// <summary>
        /// Defaults to true and decides whether dropped data sets are added.
        /// </summary>
        protected virtual bool CanAccept()
        {
            return true;
        }
        #endregion
    }
}
