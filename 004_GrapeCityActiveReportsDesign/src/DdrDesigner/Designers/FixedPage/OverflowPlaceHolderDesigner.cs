/*
 * Gives an overflow placeholder on a fixed page its design-time support: it finds the report item
 * whose overflow target is this placeholder, grows the placeholder to at least that item's size,
 * and paints it as a white box labeled with that item's name. The item is found through the
 * FixedPageDesigner of the enclosing fixed page, which is reached through the designer host. It is
 * cached in _overflowItem and looked up again whenever the cached item's overflow name no longer
 * equals this placeholder's name. Initialize performs the first lookup and resize. A component
 * change to OverflowName whose old or new value names this placeholder triggers a repaint of its
 * glyph.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.PageReportModel;
using System.ComponentModel;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.Win.Internal.ControlDesigner;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FixedPage
{
    /// <summary>
    /// Its Component and ReportItem properties hide the base ones and return null when the
    /// underlying item is not an OverflowPlaceHolder.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    [ToolboxItem(false)]
    internal sealed class OverflowPlaceHolderDesigner : ReportItemDesigner
    {
        public override void Initialize(IComponent component)
        {
            base.Initialize(component);
            // The accessible name is taken from the site name, so the component must already be
            // sited when Initialize runs.
            AccessibleName = component.Site.Name;
            // This is the first lookup of the overflow source; it also enlarges the placeholder
            // and moves it back onto the page if it is smaller than that source.
            SetOverflowItem();
        }

        /// <summary>
        /// Body glyph whose behavior is a PlaceHolderBehavior bound to the owning designer.
        /// </summary>
        sealed class OverflowBodyGlyph : ControlBodyGlyph
        {
            private const string OverflowNameFormat = "{0} Overflow Placeholder";

            private readonly OverflowPlaceHolderDesigner _designer;

            public OverflowBodyGlyph(BehaviorService behaviorService, OverflowPlaceHolderDesigner designer)
                : base(behaviorService, designer, null)
            {
                _designer = designer;
                Behavior = new PlaceHolderBehavior(designer);
            }

            public override void Paint(PaintEventArgs pe)
            {
                base.Paint(pe);

                // The clip area is filled with white after the base paint, so whatever the base
                // glyph drew inside the clip is covered.
                pe.Graphics.FillRectangle(Brushes.White, pe.ClipRectangle);
                // The border follows the designer's whole control rectangle in adorner-window
                // coordinates, while the text uses only the clip rectangle.
                var parentBounds = _designer.BehaviorService.ControlRectInAdornerWindow(_designer);
                using (var pen = new Pen(Brushes.Silver))
                {
                    // Inset alignment keeps the one-pixel border inside the rectangle instead of
                    // straddling its edge.
                    pen.Alignment = PenAlignment.Inset;
                    var rect = parentBounds;
                    pe.Graphics.DrawRectangle(pen, rect);
                }

                using (var font = GetTextFont())
                {
                    var rect = pe.ClipRectangle;
                    // Shrinks the text area by 2 pixels on each side; for example, a 100x40 clip
                    // at (0,0) becomes 96x36 at (2,2).
                    rect.Inflate(-2, -2);
                    // The shared GenericDefault format is cloned so that centering it does not
                    // alter the global instance.
                    var format = StringFormat.GenericDefault.Clone() as StringFormat;
                    if (format != null)
                    {
                        format.LineAlignment = StringAlignment.Center;
                        format.Alignment = StringAlignment.Center;
                    }
                    // Reading OverflowItem can re-run SetOverflowItem, and so resize the
                    // component, during paint. When no source is found, the label reads " Overflow
                    // Placeholder" with an empty name.
                    var name = _designer.OverflowItem == null ? string.Empty : _designer.OverflowItem.Name;
                    pe.Graphics.DrawString(string.Format(OverflowNameFormat, name), font, Brushes.DimGray, rect, format);
                }
            }

            private static Font GetTextFont()
            {
                // Returns a new font on every call, so the caller owns it and must dispose it.
                return new Font(FontFamily.GenericSansSerif.Name, 8f);
            }
        }

        /// <summary>
        /// Created lazily by ControlGlyph on first access and reused afterwards.
        /// </summary>
        private OverflowBodyGlyph _controlGlyph;

        [Browsable(false)]
        internal DesignVisibility ComponentVisibility { get; set; }

        public new OverflowPlaceHolder Component => base.ReportItem as OverflowPlaceHolder;

        internal new OverflowPlaceHolder ReportItem => base.ReportItem as OverflowPlaceHolder;

        /// <summary>
        /// Intentionally empty: no properties are copied onto a placeholder from another item.
        /// </summary>
        public override void CopyReportItemProperties(ReportItem fromItem)
        {
        }

        public override Behavior.Glyph ControlGlyph => _controlGlyph ?? (_controlGlyph = new OverflowBodyGlyph(BehaviorService, this));

        /// <summary>
        /// Reports the data-output, bookmark, label, tooltip and RepeatWith properties as not
        /// applicable to a placeholder; every other name falls through to the base rule.
        /// </summary>
        protected override bool IsApplicable(string propertyName)
        {
            switch (propertyName)
            {
                case nameof(DataElementName):
                case nameof(DataElementOutput):

                case nameof(Bookmark):
                case nameof(Label):
                case nameof(ToolTip):
                case nameof(RepeatWith):

                    return false;
            }

            return base.IsApplicable(propertyName);
        }

        /// <summary>
        /// Cached source item whose overflow name points at this placeholder; it stays null until a
        /// lookup finds one.
        /// </summary>
        private ReportItem _overflowItem;

        private ReportItem OverflowItem
        {
            get
            {
                // Looks the item up again when nothing is cached or when the cached item now
                // overflows into a differently named placeholder, for example after a rename. The
                // comparison is case-sensitive and uses the invariant culture.
                if (_overflowItem == null || String.Compare(DesignerUtilities.GetOverflowName(_overflowItem), ((ReportItem)ReportItem).Name, StringComparison.InvariantCulture) != 0)
                {
                    SetOverflowItem();
                }
                return _overflowItem;
            }
        }

        /// <summary>
        /// Finds the source item through the fixed page's designer. If the placeholder is smaller
        /// than that source in either dimension, it grows the placeholder and pulls it back inside
        /// the page's client area. If there is no fixed page or designer, _overflowItem keeps its
        /// previous value. Every early return leaves the size unchanged.
        /// </summary>
        private void SetOverflowItem()
        {
            var fixedPage = GetFixedPage();
            if (fixedPage == null)
            {
                return;
            }
            var designer = GetDesignerHost().GetDesigner(fixedPage) as FixedPageDesigner;
            if (designer == null)
            {
                return;
            }
            _overflowItem = designer.FindReferencingOverflowItem(((ReportItem)ReportItem));
            if (_overflowItem == null)
            {
                return;
            }
            // MinimalSize is the overflow origin's size, so the placeholder must be at least as
            // large as the item whose content flows into it.
            var minimal = MinimalSize;
            if (minimal.Width <= ComponentSize.Width && minimal.Height <= ComponentSize.Height)
            {
                return;
            }
            using (new ComponentUpdate(Component))
            {
                // Each dimension takes the larger of the minimum and the current size; for
                // example, a current 2x1 with a minimum of 1.5x3 gives 2x3.
                var newSize = new DesignSize(minimal.Width > ComponentSize.Width ? minimal.Width : ComponentSize.Width, minimal.Height > ComponentSize.Height ? minimal.Height : ComponentSize.Height);
                SetShadowProperty(nameof(ComponentSize), newSize);
                // An item that extends past the client area's bottom or right edge is moved up or
                // left until its far edge meets that edge; for example, a client height of 10 with
                // top 8 and height 3 gives top 7.
                var bounds = designer.GetClientSize();
                Length top = ((ReportItem)ReportItem).Top;
                Length left = ((ReportItem)ReportItem).Left;
                if (((ReportItem)ReportItem).Top + ((ReportItem)ReportItem).Height > bounds.Height)
                {
                    top = bounds.Height - ((ReportItem)ReportItem).Height;
                }
                if (((ReportItem)ReportItem).Left + ((ReportItem)ReportItem).Width > bounds.Width)
                {
                    left = bounds.Width - ((ReportItem)ReportItem).Width;
                }
                SetShadowProperty(nameof(ComponentLocation), new DesignPoint(left, top));
            }
        }

        /// <summary>
        /// Returns null when the item has no parent, or when the data region around that parent is
        /// not a FixedPage.
        /// </summary>
        private PageReportModel.FixedPage GetFixedPage()
        {
            var parent = ((ReportItem)ReportItem).Parent;
            if (parent == null)
            {
                return null;
            }
            return DesignerUtilities.GetParentDataRegion(parent) as PageReportModel.FixedPage;
        }

        /// <summary>
        /// Asks the fixed page designer which item originates the overflow for OverflowItem;
        /// reading OverflowItem can itself refresh the cache.
        /// </summary>
        private ReportItem GetOverflowOrigin()
        {
            var fixedPage = GetFixedPage();
            if (fixedPage == null)
            {
                return null;
            }

            var designer = GetDesignerHost().GetDesigner(fixedPage) as FixedPageDesigner;
            return designer == null ? null : designer.GetOverflowOrigin(OverflowItem);
        }
        /// <summary>
        /// Falls back to the base minimum when no origin is found.
        /// </summary>
        protected internal override DesignSize MinimalSize
        {
            get
            {
                var origin = GetOverflowOrigin();
                return origin == null ? base.MinimalSize : new DesignSize(origin.Width, origin.Height);
            }
        }

        protected override void OnComponentChanged(object sender, ComponentChangedEventArgs e)
        {
            if (e != null)
            {
                if (e.Member != null)
                {
                    // The label and link change only when an OverflowName change names this
                    // placeholder as its old or new target, so only those changes invalidate the
                    // glyph's area.
                    if (e.Member.Name == nameof(OverflowName))
                    {
                        if (e.OldValue as string == ((ReportItem)ReportItem).Name || e.NewValue as string == ((ReportItem)ReportItem).Name)
                        {
                            BehaviorService.Invalidate(ControlGlyph.Bounds);
                        }
                    }
                }
            }
            base.OnComponentChanged(sender, e);
        }

        /// <summary>
        /// Appears under Data in the property grid through the shadow property; reads and writes go
        /// straight to the placeholder model.
        /// </summary>
        [Category("Data")]
        [ShadowProperty("PropertyOverflowName", "PropertyOverflowNameDescription")]
        private string OverflowName
        {
            get => ReportItem.OverflowName;
            set => ReportItem.OverflowName = value;
        }
    }
}
