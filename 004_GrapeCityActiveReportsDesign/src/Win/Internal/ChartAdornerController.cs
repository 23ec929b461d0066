/*
 * Draws and drives the design-time overlays of a chart report item. Until a chart type is picked,
 * it shows a type-selector glyph. After that it shows the rendered chart body, invisible hit
 * regions for chart parts such as axes, titles, legend and plot area, and three drop zones for
 * values, series and categories. Selection-change notifications decide which adorners sit in the
 * behavior service, and clicks on zone buttons set SelectedItem, which notifies the designer and
 * repaints through InvalidateChart. Part regions take their rectangles from the chart's part map
 * after a render flagged by UpdateGlypsBounds. Each part owns a descriptor component in the
 * designer host, which is destroyed on rebuild and on Dispose.
 */
using ChartUIContexts = GrapeCity.ActiveReports.Design.Win.Internal.UIContexts;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.ReportsCore.Rendering.Components.Chart;
using GrapeCity.ActiveReports.ReportsCore.Rendering.Components.Chart.Graphics;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;
using RdlChartType = GrapeCity.ActiveReports.PageReportModel.ChartType;
using RdlChartSubtype = GrapeCity.ActiveReports.PageReportModel.ChartSubtype;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>
    /// Owns three adorners that it inserts and removes itself, plus one body or selector glyph
    /// placed in the behavior service's default adorner. Dispose must be called to release the
    /// cached brushes, pens and font and the part descriptor components.
    /// </summary>
    internal sealed class ChartAdornerController : IDisposable
    {
        #region fields

        /// <summary>
        /// Starts from the report item's setting. While true, selection callbacks return at once
        /// and drags are refused. The code here only ever sets it back to false.
        /// </summary>
        private bool _showChartTypeSelector;

        #region Glyphs

        /// <summary>
        /// Created lazily by ControlGlyph while the selector flag is set.
        /// </summary>
        private TypeSelectorGlyph chartTypeSelectorGlyph;
        /// <summary>
        /// Created lazily by ControlGlyph once the selector flag is clear. Until then GetBounds
        /// returns Rectangle.Empty.
        /// </summary>
        private ChartBodyGlyph2 controlGlyph;
        private bool isDisposed;
        #endregion

        #region adorners
        private readonly ChartDesigner designer;
        /// <summary>
        /// Holds the Values, Series and Categories glyphs in that insertion order.
        /// DataAdornderGlyph casts index into it, so the order must not change.
        /// </summary>
        private readonly Adorner dataAdorner;
        /// <summary>
        /// Holds a single ChartPartSelectionGlyph, which SetActiveChartPart reaches by index 0.
        /// </summary>
        private readonly Adorner selectedPartAdorner;
        private readonly Adorner chartPartsAdorner;
        #endregion

        /// <summary>
        /// This same collection instance is handed to the selection glyph. Rebuilds therefore clear
        /// and refill it in place rather than replace it, so that glyph always scans the current
        /// parts.
        /// </summary>
        private readonly GlyphCollection chartPartsGlyphs = new GlyphCollection();
        /// <summary>
        /// Null when no chart part is selected. ActivePartType maps null to ChartParts.Nothing.
        /// </summary>
        private ChartPartGlyph _activePartGlyph = null;

        #region behavior
        private readonly ChartAdornerBehavior behavior;
        #endregion

        #region services
        private CoreNotificationService notificationService;
        #endregion

        #region caching stuff
        /// <summary>
        /// Width of the series zone to the right of the chart, one inch converted to display units
        /// without zoom scaling.
        /// </summary>
        private static readonly int DataAdornerWidth = ConversionService.ToDisplayWidthUnscaled(new Length("1in"));
        /// <summary>
        /// Zero means not yet computed. DataAdornerHeight fills it once, and all instances share
        /// it.
        /// </summary>
        private static int adornerHeight;
        /// <summary>
        /// Border pen width. Borders are drawn centred on a zone's bounds, so painting and hit
        /// testing inset the interior by half of this value.
        /// </summary>
        private static readonly int AdornerBorderWidth = ConversionService.ToDisplayWidthUnscaled(new Length("3pt"));
        /// <summary>
        /// Horizontal gap between neighbouring item buttons in the values and categories strips.
        /// </summary>
        private static readonly int FieldItemsHorzSpace = ConversionService.ToDisplayWidthUnscaled(new Length("1pt"));
        /// <summary>
        /// Vertical gap between stacked item buttons in the series strip.
        /// </summary>
        private static readonly int FieldItemsVertSpace = ConversionService.ToDisplayHeightUnscaled(new Length("1pt"));

        /// <summary>
        /// Horizontal inset between a zone's inner edge and its first button, and before the
        /// caption text.
        /// </summary>
        private static readonly int FieldItemsHorzPadding = ConversionService.ToDisplayWidthUnscaled(new Length("2pt"));

        /// <summary>
        /// Vertical inset above and below the buttons and the caption.
        /// </summary>
        private static readonly int FieldItemsVertPadding = ConversionService.ToDisplayHeightUnscaled(new Length("2pt"));
        /// <summary>
        /// Inset between a button's edge and its text, applied on both sides of each measured
        /// width.
        /// </summary>
        private static readonly Size ItemTextPadding = new(ConversionService.ToDisplayWidthUnscaled(new Length("1pt")),
            ConversionService.ToDisplayHeightUnscaled(new Length("1pt")));
        /// <summary>
        /// Lazily created GDI objects shared by all zone glyphs. Each is disposed and nulled in
        /// Dispose.
        /// </summary>
        private Brush backgroundBrush;
        private Brush foregroundBrush;
        private Font font;
        private Pen borderPen;
        private Brush textBrush;
        private Brush itemTextBrush;
        private Pen selectedAdornerPen;
        #endregion

        /// <summary>
        /// Null, the chart component, or a series or category object returned by the designer. The
        /// zone glyphs pass it to the designer so the matching button is highlighted.
        /// </summary>
        private IComponent selectedItem;
        #endregion

        #region constructor & supporting functions
        /// <summary>
        /// Order matters here. The behavior must exist before any glyph, because the glyph base
        /// constructors read Behavior. The parts adorner must exist before
        /// CreateSelectablePartsGlyphs clears it. UpdateGlypsBounds is set so that the first render
        /// computes part rectangles, and events are attached last.
        /// </summary>
        public ChartAdornerController(ChartDesigner designer, IDesignerHost host)
        {
            if (designer == null)
            {
                throw new ArgumentNullException(nameof(designer));
            }

            // Every adorner and glyph here is built on the behavior service, so it is checked up
            // front instead of failing later.
            if (designer.BehaviorService == null)
            {
                throw new ArgumentException("Behavior service is underfined for the designer", nameof(designer));
            }

            this.designer = designer;
            _showChartTypeSelector = designer.ReportItem.DisplayTypeSelector();
            this.selectedItem = null;
            // Glyph constructors below pass chartUI.Behavior to their base, so this field is
            // assigned first.
            behavior = new ChartAdornerBehavior(this);
            dataAdorner = new Adorner(designer.BehaviorService);
            // These three Adds fix the indexes 0, 1 and 2 that DataAdornderGlyph relies on.
            dataAdorner.Glyphs.Add(new ValuesAdornerGlyph(this));
            dataAdorner.Glyphs.Add(new SeriesAdornerGlyph(this));
            dataAdorner.Glyphs.Add(new CategoriesAdornerGlyph(this));
            selectedPartAdorner = new Adorner(designer.BehaviorService);
            // Passes the shared parts collection so that hit tests on the selection glyph can
            // reach every part glyph.
            selectedPartAdorner.Glyphs.Add(new ChartPartSelectionGlyph(this, chartPartsGlyphs));
            chartPartsAdorner = new Adorner(designer.BehaviorService);
            // Creates one descriptor component per part in the designer host and fills the parts
            // adorner.
            CreateSelectablePartsGlyphs();
            // Forces the next RenderChart to compute part bounds from the freshly rendered chart.
            this.UpdateGlypsBounds = true;
            AttachEvents();
        }

        /// <summary>
        /// Which glyph is returned depends on the flag at the moment of the call. The first access
        /// in each mode creates that glyph and adds it to the default adorner, so later calls
        /// return the same instance. GetChartGlyphsOutline reads this property, so an invalidation
        /// can be what creates the glyph.
        /// </summary>
        public Glyph ControlGlyph
        {
            get
            {
                if (_showChartTypeSelector)
                {
                    if (chartTypeSelectorGlyph == null)
                    {
                        chartTypeSelectorGlyph = CreateTypeSelectorGlyph();
                        designer.BehaviorService.AddToDefaultAdorner(chartTypeSelectorGlyph);
                    }

                    return chartTypeSelectorGlyph;
                }

                if (controlGlyph == null)
                {
                    controlGlyph = new ChartBodyGlyph2(this);
                    designer.BehaviorService.AddToDefaultAdorner(controlGlyph);
                }

                return controlGlyph;
            }
        }

        /// <summary>
        /// Offers five types, each with the Plain subtype. The list order is the order the selector
        /// presents them.
        /// </summary>
        private TypeSelectorGlyph CreateTypeSelectorGlyph()
        {
            return new TypeSelectorGlyph(designer, behavior, new List<TypeInfo>
            {
                new TypeInfo(CommonResources.ChartSelectorBar, CommonResources.BarChartSelector, RdlChartType.Bar, RdlChartSubtype.Plain),
                new TypeInfo(CommonResources.ChartSelectorColumn, CommonResources.ColumnChartSelector, RdlChartType.Column, RdlChartSubtype.Plain),
                new TypeInfo(CommonResources.ChartSelectorScatter, CommonResources.ScatterChartSelector, RdlChartType.Scatter, RdlChartSubtype.Plain),
                new TypeInfo(CommonResources.ChartSelectorLine, CommonResources.LineChartSelector, RdlChartType.Line, RdlChartSubtype.Plain),
                new TypeInfo(CommonResources.ChartSelectorDotPlot, CommonResources.DotPlotChartSelector, RdlChartType.DotPlot, RdlChartSubtype.Plain)
            });
        }

        /// <summary>
        /// Gives the area the chart covers together with its surrounding zones. The body rectangle
        /// is grown on every side by the Values glyph's size. Example: a body of 200×100 with a
        /// Values strip of 200×34 grows by 200 left and right and 34 top and bottom, giving
        /// 600×168.
        /// </summary>
        public Rectangle GetBounds()
        {
            if (controlGlyph == null)
            {
                return Rectangle.Empty;
            }

            var glyphBounds = controlGlyph.Bounds;
            if (dataAdorner != null && dataAdorner.Glyphs.Count > 0)
            {
                glyphBounds.Inflate(dataAdorner.Glyphs[0].Bounds.Width, dataAdorner.Glyphs[0].Bounds.Height);
            }

            return glyphBounds;
        }

        /// <summary>
        /// True only while the data adorner is in the behavior service's adorner list.
        /// </summary>
        public bool DataAdornersVisible => designer.BehaviorService.Adorners.Contains(dataAdorner);

        /// <summary>
        /// The setter persists the choice to the report item. When hiding, it removes the selector
        /// glyph, so the next ControlGlyph access creates the chart body glyph instead. Setting the
        /// current value again does nothing.
        /// </summary>
        internal bool ShowChartTypeSelector
        {
            get => _showChartTypeSelector;
            set
            {
                if (value == _showChartTypeSelector)
                {
                    return;
                }

                _showChartTypeSelector = value;
                designer.ReportItem.SetTypeSelectorVisibility(value);

                if (!value)
                    designer.BehaviorService.RemoveGlyph(chartTypeSelectorGlyph);
            }
        }

        /// <summary>
        /// Any change to the Type or Subtype member, for instance from a property grid, dismisses
        /// the selector. Events without member information are ignored.
        /// </summary>
        public void OnComponentChanged(object sender, ComponentChangedEventArgs e)
        {
            if (e == null || e.Member == null)
            {
                return;
            }

            if (e.Member.Name == "Type" || e.Member.Name == "Subtype")
            {
                ShowChartTypeSelector = false;
            }
        }

        /// <summary>
        /// Repeated calls return early through isDisposed. Adorners are removed before descriptors
        /// are destroyed, and events are detached before the GDI objects are released.
        /// </summary>
        public void Dispose()
        {
            if (isDisposed)
            {
                return;
            }

            if (designer != null)
            {
                designer.BehaviorService.Adorners.Remove(dataAdorner);
                designer.BehaviorService.Adorners.Remove(selectedPartAdorner);
                designer.BehaviorService.Adorners.Remove(chartPartsAdorner);
            }
            // Destroys every part descriptor component in the designer host and empties the shared
            // parts collection.
            DestroyPartsDescriptors();
            DetachEvents();
            if (font != null)
            {
                font.Dispose();
                font = null;
            }

            if (backgroundBrush != null)
            {
                backgroundBrush.Dispose();
                backgroundBrush = null;
            }

            if (foregroundBrush != null)
            {
                foregroundBrush.Dispose();
                foregroundBrush = null;
            }

            if (borderPen != null)
            {
                borderPen.Dispose();
                borderPen = null;
            }

            if (textBrush != null)
            {
                textBrush.Dispose();
                textBrush = null;
            }

            if (itemTextBrush != null)
            {
                itemTextBrush.Dispose();
                itemTextBrush = null;
            }

            if (selectedAdornerPen != null)
            {
                selectedAdornerPen.Dispose();
                selectedAdornerPen = null;
            }

            this.isDisposed = true;
        }
        #endregion


    #region Services

        private ChartAdornerBehavior Behavior
        {
            get
            {
                return this.behavior;
            }
        }

        /// <summary>
        /// Resolved once through the chart component's site and then cached. When the designer or
        /// its component is missing, it returns null without caching, so a later call can still
        /// resolve it.
        /// </summary>
        private CoreNotificationService NotificationService
        {
            get
            {
                if (this.notificationService == null)
                {
                    if ((this.designer == null) || (this.designer.Component == null))
                    {
                        return null;
                    }

                    // The "as" cast yields null when the site offers no such service, and
                    // AttachEvents and DetachEvents then do nothing.
                    this.notificationService = this.designer.Component.Site.GetService(typeof(CoreNotificationService)) as CoreNotificationService;
                }

                return this.notificationService;
            }
        }
        #endregion

        #region font stuff
        /// <summary>
        /// Computed once for the whole process from a temporary default font, as one and a half
        /// font heights plus vertical padding on both sides plus one border width. Example: font
        /// height 16, padding 3 and border 4 give 24 + 6 + 4 = 34.
        /// </summary>
        private static int DataAdornerHeight
        {
            get
            {
                if (adornerHeight == 0)
                {
                    using (Font font = ChartAdornerController.GetDefaultFont())
                    {
                        adornerHeight = (font.Height * 3 / 2) + FieldItemsVertPadding * 2 + AdornerBorderWidth;
                    }
                }
                return adornerHeight;
            }
        }

        /// <summary>
        /// Returns a new font on every call, so the caller owns it. DataAdornerHeight disposes its
        /// copy at once, while AdornerFont caches one until Dispose.
        /// </summary>
        private static Font GetDefaultFont()
        {
            return new Font("Tahoma", 10);
        }

        /// <summary>
        /// Interior fill of the zones, taken from the system window colour and cached.
        /// </summary>
        private Brush AdornerBackgroundBrush
        {
            get
            {
                if (this.backgroundBrush == null)
                {
                    this.backgroundBrush = new SolidBrush(Color.FromKnownColor(KnownColor.Window));
                }

                return this.backgroundBrush;
            }
        }

        /// <summary>
        /// Source colour for the border pen, taken from the system control colour.
        /// </summary>
        private Brush AdornerForegroundBrush
        {
            get
            {
                if (this.foregroundBrush == null)
                {
                    this.foregroundBrush = new SolidBrush(Color.FromKnownColor(KnownColor.Control));
                }

                return this.foregroundBrush;
            }
        }

        /// <summary>
        /// Colour of the zone captions, which is darker than the item text.
        /// </summary>
        private Brush AdornerTextBrush
        {
            get
            {
                if (this.textBrush == null)
                {
                    this.textBrush = new SolidBrush(Color.FromKnownColor(KnownColor.ControlDarkDark));
                }

                return this.textBrush;
            }
        }

        /// <summary>
        /// Colour of the text inside item buttons.
        /// </summary>
        private Brush AdornerItemTextBrush
        {
            get
            {
                if (this.itemTextBrush == null)
                {
                    this.itemTextBrush = new SolidBrush(Color.FromKnownColor(KnownColor.WindowText));
                }

                return this.itemTextBrush;
            }
        }

        private Font AdornerFont
        {
            get
            {
                if (this.font == null)
                {
                    this.font = GetDefaultFont();
                }

                return this.font;
            }
        }

        /// <summary>
        /// Reading this creates the foreground brush first if needed, so the pen is always built
        /// from the cached brush.
        /// </summary>
        private Pen AdornerBorderPen
        {
            get
            {
                if (this.borderPen == null)
                {
                    this.borderPen = new Pen(this.AdornerForegroundBrush, AdornerBorderWidth);
                }

                return this.borderPen;
            }
        }

        /// <summary>
        /// Two-pixel outline drawn over the button that matches the currently selected item.
        /// </summary>
        private Pen SelectedAdornerPen
        {
            get
            {
                if (this.selectedAdornerPen == null)
                {
                    this.selectedAdornerPen = new Pen(Brushes.DarkBlue, 2);
                }

                return this.selectedAdornerPen;
            }
        }

        /// <summary>
        /// Returns a fresh clone on each read. Text is centred both ways with an ellipsis and may
        /// wrap, which suits the multi-line caption areas.
        /// </summary>
        private StringFormat TextFormat
        {
            get
            {
                var stringFormat = StringFormat.GenericDefault.Clone() as StringFormat;
                stringFormat.Trimming = StringTrimming.EllipsisCharacter;
                stringFormat.LineAlignment = StringAlignment.Center;
                stringFormat.Alignment = StringAlignment.Center;
                return stringFormat;
            }
        }

        /// <summary>
        /// Same layout as TextFormat but without wrapping. It is used both to measure and to draw
        /// item labels, so measured widths match what is drawn on one line.
        /// </summary>
        private StringFormat HorizontalTextFormat
        {
            get
            {
                var stringFormat = StringFormat.GenericDefault.Clone() as StringFormat;
                stringFormat.Trimming = StringTrimming.EllipsisCharacter;
                stringFormat.LineAlignment = StringAlignment.Center;
                stringFormat.Alignment = StringAlignment.Center;
                stringFormat.FormatFlags = StringFormatFlags.NoWrap;
                return stringFormat;
            }
        }

        /// <summary>
        /// Returns the sum of the item widths and fills widths with one entry per string, each
        /// including text padding on both sides. Null or empty input gives 0 and an empty array.
        /// Example: texts measuring 40 and 60 pixels with 1-pixel padding give 42 and 62, and 104
        /// is returned.
        /// </summary>
        private int MeasureStringsHorizontally(string[] strings, out int[] widths)
        {
            widths = new int[0];
            if (strings == null || strings.Length == 0)
            {
                return 0;
            }

            if (designer.BehaviorService == null)
            {
                return 0;
            }

            widths = new int[strings.Length];
            int commonWidth = 0;

            // Uses the adorner window's shared Graphics, so its state is saved and restored in
            // finally to leave its page unit untouched.
            Graphics graphics = designer.BehaviorService.AdornerWindowGraphics;
            GraphicsState state = graphics.Save();

            try
            {
                // Measurements are taken in pixels so they line up with glyph bounds.
                graphics.PageUnit = GraphicsUnit.Pixel;
                for (int i = 0; i < strings.Length; i++)
                {
                    widths[i] = this.MeasureStringHorizontally(graphics, strings[i]) + ChartAdornerController.ItemTextPadding.Width * 2;
                    commonWidth += widths[i];
                }
            }
            finally
            {
                graphics.Restore(state);
            }

            return commonWidth;
        }

        private int MeasureStringHorizontally(Graphics graphics, string itemText)
        {
            if (itemText == null || graphics == null)
            {
                return 0;
            }

            // Rounds up so a fractional width never clips the last character.
            return (int)Math.Ceiling(graphics.MeasureString(itemText, this.AdornerFont, Point.Empty, this.HorizontalTextFormat).Width);
        }

        /// <summary>
        /// Keeps the measured widths when they fit, and otherwise gives every item the same width.
        /// Example: maxWidth 300, 3 items, spacing 1, padding 3 gives (300 − 2 − 3) / 4 = 73 each.
        /// Dividing by n + 1 leaves roughly one more share of the strip for the caption that Paint
        /// draws after the buttons.
        /// </summary>
        private int[] GetItemWidths(string[] itemTexts, int maxWidth)
        {
            int[] itemWidths;
            var textWidth = this.MeasureStringsHorizontally(itemTexts, out itemWidths);
            if (textWidth + (itemTexts.Length - 1) * FieldItemsHorzSpace + FieldItemsHorzPadding >= maxWidth)
            {
                itemWidths[0] = (maxWidth - (itemTexts.Length - 1) * FieldItemsHorzSpace - FieldItemsHorzPadding) / (itemTexts.Length + 1);
                // If the integer share rounds down to zero, buttons fall back to twice the item
                // spacing so they stay visible.
                if (itemWidths[0] == 0)
                {
                    itemWidths[0] = FieldItemsHorzSpace * 2;
                }

                for (int i = 1; i < itemWidths.Length; i++)
                {
                    itemWidths[i] = itemWidths[0];
                }
            }

            return itemWidths;
        }

        /// <summary>
        /// Both arguments are ignored, and the height is always one and a half times the adorner
        /// font height. Series buttons therefore do not shrink when many are listed.
        /// </summary>
        private int GetItemHeight(int maxHeight, int numberOfItems)
        {
            return this.AdornerFont.Height * 3 / 2;
        }
        #endregion

        #region events
        /// <summary>
        /// Unsubscribes the handler that AttachEvents added, using the same lazily resolved
        /// service.
        /// </summary>
        private void DetachEvents()
        {
            if (this.NotificationService != null)
            {
                this.NotificationService.SelectionChanged -= this.SelectionChangedCallback;
            }
        }

        /// <summary>
        /// Subscribes SelectionChangedCallback, which adds and removes the overlays as the designer
        /// selection changes.
        /// </summary>
        private void AttachEvents()
        {
            if (this.NotificationService != null)
            {
                this.NotificationService.SelectionChanged += this.SelectionChangedCallback;
            }
        }
        #endregion

        #region references adornments
        /// <summary>
        /// Glyph covering the chart report item that paints the rendered design-time chart, with
        /// the selection frame drawn on top.
        /// </summary>
        private sealed class ChartBodyGlyph2 : ControlBodyGlyph, IImageGlyph
        {
            private readonly ChartAdornerController chartUI;
            private Behavior behavior;

            public ChartBodyGlyph2(ChartAdornerController chartUI)
                : base(chartUI.designer.BehaviorService, chartUI.designer, chartUI.Behavior)
            {
                this.chartUI = chartUI;
                this.behavior = chartUI.Behavior;
            }

            public override Behavior Behavior => this.behavior;

            public override Cursor GetHitTest(Point point)
            {
                return base.GetHitTest(point);
            }

            /// <summary>
            /// A click on the body resets SelectedItem to the chart itself, which clears any series
            /// or category highlight in the zones.
            /// </summary>
            internal override object GetObjectAtPoint(Point point)
            {
                this.chartUI.SelectedItem = this.chartUI.designer.Component;
                return base.GetObjectAtPoint(point);
            }

            public override void Paint(PaintEventArgs pe)
            {
                this.Paint(pe, null);
            }

            /// <summary>
            /// When the base class reports that only the selection needs repainting, the chart
            /// render is skipped. Otherwise the chart is drawn in unzoomed units under a scale
            /// transform. Example: at zoom factor 2, bounds of 400×200 become 200×100 and the
            /// graphics are scaled by 2. The state is restored before the selection frame is drawn,
            /// so the frame is not scaled.
            /// </summary>
            public void Paint(PaintEventArgs pe, ColorMatrix colorMatrix)
            {
                if (this.PaintSelectionOnly(pe))
                {
                    this.RenderSelectionAndBorders(pe, colorMatrix);
                    return;
                }

                GraphicsState state = pe.Graphics.Save();
                try
                {
                    var bounds = this.chartUI.designer.ConversionService.ReverseScale(this.Bounds);
                    float scale = this.chartUI.designer.ConversionService.ScalingFactor;
                    pe.Graphics.ScaleTransform(scale, scale);
                    var attributes = new ImageAttributes();
                    // The optional colour matrix is applied only to bitmap content of the rendered
                    // chart.
                    if (colorMatrix != null)
                    {
                        attributes.SetColorMatrix(colorMatrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
                    }

                    this.chartUI.RenderChart(pe.Graphics, bounds, this.BackgroundBrush, attributes);
                }
                finally
                {
                    pe.Graphics.Restore(state);
                }

                this.RenderSelectionAndBorders(pe, colorMatrix);
            }

            public override Guid UIContext => ChartUIContexts.ChartUIContext;
        }

        /// <summary>
        /// Acts only when the active part actually changes. It hands the new part, or null, to the
        /// selection glyph and repaints the whole chart so the old frame is erased.
        /// </summary>
        private void SetActiveChartPart(ChartPartGlyph chartPartGlyph)
        {
            if (!ReferenceEquals(this._activePartGlyph, chartPartGlyph))
            {
                this._activePartGlyph = chartPartGlyph;
                if (selectedPartAdorner != null)
                {
                    if (selectedPartAdorner.Glyphs.Count > 0)
                    {
                        ((ChartPartSelectionGlyph)selectedPartAdorner.Glyphs[0]).SetSelectedPartGlyph(_activePartGlyph);
                    }
                }

                InvalidateChart(ChartParts.AllChart);
            }
        }

        /// <summary>
        /// Rebuilds all part glyphs from the current number of value axes. Old descriptors are
        /// destroyed first, and destroying also empties the shared collection. Example: two value
        /// axes give 6 Y-axis glyphs, 6 other glyphs and the plot area, 13 in all. The plot area is
        /// added last, so hit tests that scan the collection in order try every other part before
        /// it.
        /// </summary>
        internal void CreateSelectablePartsGlyphs()
        {
            chartPartsAdorner.Glyphs.Clear();
            this.DestroyPartsDescriptors();

            var plotAreaGlyph = new ChartPartGlyph(this, ChartParts.PlotArea, typeof(PlotAreaDescriptor));

            // numY is read once, so each value axis index i gets its own label, line and title
            // glyph, and i becomes part of their names and map keys.
            for (int numY = designer.ReportItem.ChartValueAxes.Count, i = 0; i < numY; i++)
            {
                chartPartsGlyphs.Add(new ChartLabelPartGlyph(this, ChartParts.AxisYLabel, typeof(AxisLabelDescriptor), i));
                chartPartsGlyphs.Add(new ChartLinePartGlyph(this, ChartParts.AxisYLine, typeof(AxisLineDesciptor), i));
                chartPartsGlyphs.Add(new ChartPartGlyph(this, ChartParts.AxisYTitle, typeof(AxisTitleDescriptor), i));
            }

            // Parts outside the value-axis loop use the default index 0.
            chartPartsGlyphs.Add(new ChartLabelPartGlyph(this, ChartParts.AxisXLabel, typeof(AxisLabelDescriptor)));
            chartPartsGlyphs.Add(new ChartLinePartGlyph(this, ChartParts.AxisXLine, typeof(AxisLineDesciptor)));
            chartPartsGlyphs.Add(new ChartLinePartGlyph(this, ChartParts.ReferenceLine, typeof(ReferenceLineDescriptor)));
            chartPartsGlyphs.Add(new ChartPartGlyph(this, ChartParts.AxisXTitle, typeof(AxisTitleDescriptor)));
            chartPartsGlyphs.Add(new ChartPartGlyph(this, ChartParts.ChartTitle, typeof(ChartTitleDescriptor)));
            chartPartsGlyphs.Add(new ChartPartGlyph(this, ChartParts.ChartLegend, typeof(LegendAreaDescriptor)));
            chartPartsGlyphs.Add(plotAreaGlyph);
            chartPartsAdorner.Glyphs.AddRange(this.chartPartsGlyphs);
        }

        private void UpdatePartsGlyphsBounds()
        {
            foreach (ChartPartGlyph chartPartGlyph in chartPartsGlyphs)
            {
                chartPartGlyph.UpdateBounds();
            }
        }

        /// <summary>
        /// Renders the chart through the designer's design-time chart. When UpdateGlypsBounds is
        /// set, it then reads part rectangles from the map produced by that render and clears the
        /// flag, so bounds are recomputed only when requested.
        /// </summary>
        public void RenderChart(Graphics graphics, Rectangle bounds, Brush brush, ImageAttributes attributes)
        {
            designer.DesignTimeChart.Render(graphics, designer.FontsFactory, designer.MetricsProvider,
                bounds, brush, attributes);
            if (UpdateGlypsBounds)
            {
                this.UpdatePartsGlyphsBounds();
                UpdateGlypsBounds = false;
            }
        }

        /// <summary>
        /// Setting this to true makes the next RenderChart refresh every part glyph's bounds.
        /// </summary>
        public bool UpdateGlypsBounds { get; set; }

        /// <summary>
        /// Each glyph destroys its own descriptor in the designer host; a null host only drops the
        /// references. The collection is then cleared, leaving it empty for a rebuild or after
        /// Dispose.
        /// </summary>
        private void DestroyPartsDescriptors()
        {
            var designerHost = designer.GetDesignerHost();

            foreach (ChartPartGlyph chartPartGlyph in chartPartsGlyphs)
            {
                chartPartGlyph.DestroyDescriptor(designerHost);
            }

            chartPartsGlyphs.Clear();
        }
        /// <summary>
        /// Makes the first glyph, in collection order, whose descriptor is in the designer
        /// selection the active part. When none is selected, it clears the active part. Each call
        /// also updates the selection frame as a side effect.
        /// </summary>
        private bool IsChartPartSelected()
        {
            foreach (ChartPartGlyph chartPartGlyph in chartPartsGlyphs)
            {
                if (chartPartGlyph.PartDescriptor != null)
                {
                    if (designer.SelectionService.GetComponentSelected(chartPartGlyph.PartDescriptor))
                    {
                        SetActiveChartPart(chartPartGlyph);
                        return true;
                    }
                }
            }

            SetActiveChartPart(null);
            return false;
        }

        /// <summary>
        /// Both adorners are inserted at the front of the list, and each only if absent. The
        /// selection adorner goes in second, so it ends up ahead of the parts adorner.
        /// </summary>
        private void AddSelectablePartsAdorner()
        {
            if (!designer.BehaviorService.Adorners.Contains(chartPartsAdorner))
            {
                designer.BehaviorService.Adorners.Insert(0, chartPartsAdorner);
            }

            if (!designer.BehaviorService.Adorners.Contains(selectedPartAdorner))
            {
                designer.BehaviorService.Adorners.Insert(0, selectedPartAdorner);
            }
        }

        private void RemoveSelectablePartsAdorners()
        {
            if (designer.BehaviorService.Adorners.Contains(chartPartsAdorner))
            {
                designer.BehaviorService.Adorners.Remove(chartPartsAdorner);
            }

            if (designer.BehaviorService.Adorners.Contains(selectedPartAdorner))
            {
                designer.BehaviorService.Adorners.Remove(selectedPartAdorner);
            }
        }

        internal ChartParts ActivePartType => _activePartGlyph != null ? _activePartGlyph.PartType : ChartParts.Nothing;

        #endregion

        #region data adornment
        /// <summary>
        /// Runs only on the first show. It inserts the zones at the front, tells each zone glyph it
        /// is shown, notifies the designer with the report item as the action selection, and
        /// repaints the chart and the zones.
        /// </summary>
        private void AddDataAdorner()
        {
            if (!designer.BehaviorService.Adorners.Contains(dataAdorner))
            {
                designer.BehaviorService.Adorners.Insert(0, dataAdorner);
                foreach (DataAdornerGlyphBase adornerGlyph in dataAdorner.Glyphs)
                {
                    adornerGlyph.OnShow();
                }

                designer.NotificationService.OnDesignerActionSelectionChanged(designer, designer.ReportItem);
                this.InvalidateChart(ChartParts.AllChart);
            }
        }

        /// <summary>
        /// Clears SelectedItem first, so the designer is notified that nothing is selected. It then
        /// tells each zone it is hidden, removes the adorner and repaints the zone areas.
        /// </summary>
        internal void RemoveDataAdorner()
        {
            if (designer.BehaviorService.Adorners.Contains(dataAdorner))
            {
                this.SelectedItem = null;
                foreach (DataAdornerGlyphBase adornerGlyph in dataAdorner.Glyphs)
                {
                    adornerGlyph.OnHide();
                }

                designer.BehaviorService.Adorners.Remove(dataAdorner);
                this.InvalidateChart(ChartParts.AllAdornments);
            }
        }

        /// <summary>
        /// Ignored while the type selector is shown. Selecting the chart adds the parts adorners,
        /// and also the zones if an element is selected. The overlays are removed only when neither
        /// the chart nor any part descriptor is selected. Example: selecting an axis title's
        /// descriptor deselects the chart but keeps the overlays, because IsChartPartSelected
        /// returns true.
        /// </summary>
        private void SelectionChangedCallback(object sender, EventArgs e)
        {
            if (_showChartTypeSelector)
                return;

            bool elementSelected;
            bool controlSelected = designer.GetSelectionStatus(out elementSelected);

            if (controlSelected)
            {
                AddSelectablePartsAdorner();
                if (elementSelected)
                {
                    AddDataAdorner();
                }
            }

            // Always evaluated, because it also updates the active part and its frame.
            bool partSelected = IsChartPartSelected();

            if (!controlSelected)
            {
                if (!partSelected)
                {
                    RemoveDataAdorner();
                    RemoveSelectablePartsAdorners();
                }
            }
        }

        /// <summary>
        /// The setter acts only on a new reference. It notifies the designer of the new action
        /// selection and repaints just the three zones, which show the highlight.
        /// </summary>
        public IComponent SelectedItem
        {
            get
            {
                return this.selectedItem;
            }

            set
            {
                if (this.selectedItem != value)
                {
                    this.selectedItem = value;
                    this.designer.NotificationService.OnDesignerActionSelectionChanged(this.designer, this.selectedItem);
                    InvalidateChart(ChartParts.AllAdornments);
                }
            }
        }

        /// <summary>
        /// Repaints only the screen areas of the requested parts, not the whole adorner window.
        /// </summary>
        public void InvalidateChart(ChartParts whatParts)
        {
            designer.BehaviorService.Invalidate(GetChartGlyphsOutline(whatParts));
        }

        /// <summary>
        /// Only ControlBody and the three zone bits add rectangles. Part bits such as PlotArea
        /// contribute nothing here. Nothing yields an empty region.
        /// </summary>
        private Region GetChartGlyphsOutline(ChartParts whatParts)
        {
            if (whatParts == ChartParts.Nothing)
            {
                return new Region();
            }

            Region invalidRegion = null;

            AddIfIncluded(ref invalidRegion, whatParts, ChartParts.ControlBody, this.ControlGlyph);
            AddIfIncluded(ref invalidRegion, whatParts, ChartParts.DataGlyph, this.dataAdorner.Glyphs[(int)DataAdornderGlyph.Values]);
            AddIfIncluded(ref invalidRegion, whatParts, ChartParts.SeriesGlyph, this.dataAdorner.Glyphs[(int)DataAdornderGlyph.Series]);
            AddIfIncluded(ref invalidRegion, whatParts, ChartParts.CategoriesGlyph, this.dataAdorner.Glyphs[(int)DataAdornderGlyph.Categories]);
            return invalidRegion;
        }

        /// <summary>
        /// Each glyph part passed in is a single bit, so the check is a plain membership test. The
        /// rectangle is grown by the selection frame size so the frame around it is repainted too.
        /// Example: AllChart (0x0F) contains all four bits, while AllAdornments (0x0E) skips
        /// ControlBody.
        /// </summary>
        private static void AddIfIncluded(ref Region invalidRegion, ChartParts requestedPart, ChartParts glyphPart, Glyph glyph)
        {
            if ((requestedPart & glyphPart) == glyphPart)
            {
                Rectangle newInvalidRect = glyph.Bounds;
                newInvalidRect.Inflate(ControlBodyGlyph.SelectionFrameSize);
                if (invalidRegion == null)
                {
                    invalidRegion = new Region(newInvalidRect);
                }
                else
                {
                    invalidRegion.Union(newInvalidRect);
                }
            }
        }

        /// <summary>
        /// Besides being flags for invalidation, member names are formatted into descriptor names
        /// and part-map keys such as "AxisYLabel_0". Renaming a member therefore changes which map
        /// entry a glyph finds.
        /// </summary>
        [Flags]
        public enum ChartParts
        {
            Nothing = 0,
            ControlBody = 0x01,
            DataGlyph = 0x02,
            SeriesGlyph = 0x04,
            CategoriesGlyph = 0x08,
            ChartArea = 0x10,
            ChartTitle = 0x20,
            ChartLegend = 0x40,
            AxisXLine = 0x80,
            AxisXLabel = 0x100,
            AxisXTitle = 0x200,
            AxisYLine = 0x400,
            AxisYLabel = 0x800,
            AxisYTitle = 0x1000,
            PlotArea = 0x2000,
            ReferenceLine = 0x4000,
            /// <summary>
            /// 0x02 | 0x04 | 0x08 = 0x0E, the three data zones.
            /// </summary>
            AllAdornments = DataGlyph | SeriesGlyph | CategoriesGlyph,
            /// <summary>
            /// 0x01 | 0x0E = 0x0F, the body plus all zones.
            /// </summary>
            AllChart = ControlBody | AllAdornments
        }

        /// <summary>
        /// Indexes into dataAdorner.Glyphs that must match the Add order in the constructor.
        /// </summary>
        private enum DataAdornderGlyph
        {
            Values = 0,
            Series = 1,
            Categories = 2
        }
        #endregion

        #region plot area adornment
        /// <summary>
        /// Glyph that draws the selection frame of the active chart part and passes hit testing
        /// on to the chart part glyphs.
        /// </summary>
        private sealed class ChartPartSelectionGlyph : Glyph
        {
            #region fields
            private readonly ChartAdornerController _chartUI;
            private readonly GlyphCollection _chartPartsGlyphs;
            /// <summary>
            /// Radius of the white corner handles, which are 6 pixels across.
            /// </summary>
            private const int CORNER_CIRCLE_RADIUS = 3;
            #endregion

            public ChartPartSelectionGlyph(ChartAdornerController chartUI, GlyphCollection chartPartsGlyphs)
                : base(chartUI.Behavior)
            {
                _chartUI = chartUI;
                _chartPartsGlyphs = chartPartsGlyphs;
            }

            /// <summary>
            /// Sets the part whose bounds the frame follows. Null hides the frame.
            /// </summary>
            public void SetSelectedPartGlyph(ChartPartGlyph chartPartGlyph)
            {
                _chartPartGlyph = chartPartGlyph;
            }
            public override Behavior Behavior => _chartUI.Behavior;

            /// <summary>
            /// Part glyphs are checked in collection order, and the first hit returns that part's
            /// descriptor, so clicking another part selects it. Otherwise the active part is asked,
            /// which returns its descriptor.
            /// </summary>
            internal override object GetObjectAtPoint(Point point)
            {
                foreach (Glyph glyph in _chartPartsGlyphs)
                {
                    if (glyph.GetHitTest(point) != null)
                    {
                        return glyph.GetObjectAtPoint(point);
                    }
                }

                return _chartPartGlyph != null ? _chartPartGlyph.GetObjectAtPoint(point) : null;
            }

            /// <summary>
            /// Follows the active part's current bounds, and is empty when no part is active.
            /// </summary>
            public override Rectangle Bounds => _chartPartGlyph?.Bounds ?? Rectangle.Empty;

            public override Cursor GetHitTest(Point point)
            {
                return _chartPartGlyph?.GetHitTest(point);
            }

            private ChartPartGlyph _chartPartGlyph;

            /// <summary>
            /// Draws dashed edges that stop one radius short of each corner, then circles offset by
            /// the radius so they centre on the corners. Thin shapes get two handles instead of
            /// four. Example: bounds (100, 50, 4, 200) are narrower than 6, so circles start at
            /// (99, 47) and (99, 247), centred on the middle of the top and bottom edges.
            /// </summary>
            public override void Paint(PaintEventArgs pe)
            {
                if (Bounds == Rectangle.Empty)
                    return;

                var x = Bounds.X - CORNER_CIRCLE_RADIUS;
                var y = Bounds.Y - CORNER_CIRCLE_RADIUS;
                using (Brush brush = new SolidBrush(Color.Black))
                {
                    using (Pen pen = new Pen(brush))
                    {
                        using (Pen dottedPen = new Pen(brush))
                        {
                            dottedPen.DashStyle = DashStyle.Dash;

                            pe.Graphics.DrawLine(dottedPen, Bounds.X + CORNER_CIRCLE_RADIUS, Bounds.Y,
                                Bounds.X + Bounds.Width - CORNER_CIRCLE_RADIUS, Bounds.Y);
                            pe.Graphics.DrawLine(dottedPen, Bounds.X + CORNER_CIRCLE_RADIUS, Bounds.Y + Bounds.Height,
                                Bounds.X + Bounds.Width - CORNER_CIRCLE_RADIUS, Bounds.Y + Bounds.Height);
                            pe.Graphics.DrawLine(dottedPen, Bounds.X, Bounds.Y + CORNER_CIRCLE_RADIUS,
                                Bounds.X, Bounds.Y + Bounds.Height - CORNER_CIRCLE_RADIUS);
                            pe.Graphics.DrawLine(dottedPen, Bounds.X + Bounds.Width, Bounds.Y + CORNER_CIRCLE_RADIUS,
                                Bounds.X + Bounds.Width, Bounds.Y + Bounds.Height - CORNER_CIRCLE_RADIUS);

                            if (Bounds.Width < CORNER_CIRCLE_RADIUS * 2)
                            {
                                DrawCornerCircle(pe.Graphics, pen, x + Bounds.Width / 2, y);
                                DrawCornerCircle(pe.Graphics, pen, x + Bounds.Width / 2, y + Bounds.Height);
                            }
                            else if (Bounds.Height < CORNER_CIRCLE_RADIUS * 2)
                            {
                                DrawCornerCircle(pe.Graphics, pen, x, y + Bounds.Height / 2);
                                DrawCornerCircle(pe.Graphics, pen, x + Bounds.Width, y + Bounds.Height / 2);
                            }
                            else
                            {
                                DrawCornerCircle(pe.Graphics, pen, x, y);
                                DrawCornerCircle(pe.Graphics, pen, x + Bounds.Width, y);
                                DrawCornerCircle(pe.Graphics, pen, x, y + Bounds.Height);
                                DrawCornerCircle(pe.Graphics, pen, x + Bounds.Width, y + Bounds.Height);
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// White fill first, then the outline, so the handle covers the dashed edge beneath it.
            /// </summary>
            private static void DrawCornerCircle(Graphics graphics, Pen pen, int x, int y)
            {
                graphics.FillEllipse(Brushes.White, x, y, CORNER_CIRCLE_RADIUS * 2, CORNER_CIRCLE_RADIUS * 2);
                graphics.DrawEllipse(pen, x, y, CORNER_CIRCLE_RADIUS * 2, CORNER_CIRCLE_RADIUS * 2);
            }

            public override Control ComponentDesigner => _chartUI.designer;

            /// <summary>
            /// The selection glyph stands for the active part's descriptor component, or for
            /// nothing.
            /// </summary>
            public override IComponent Component => _chartPartGlyph?.PartDescriptor;

            public override Guid UIContext => ChartUIContexts.ChartUIContext;
        }

        /// <summary>
        /// Invisible hit region for one chart part, backed by a descriptor component created in the
        /// designer host under a per-chart name.
        /// </summary>
        private class ChartPartGlyph : Glyph
        {
            protected readonly ChartAdornerController _chartUI;
            protected readonly ChartParts _partType;
            private ChartPartDescriptor _partDescriptor;
            private readonly Type _descriptorType;
            private readonly string _name;
            /// <summary>
            /// Value-axis index for Y-axis parts, 0 for all others. It appears in both the
            /// component name and the part-map key.
            /// </summary>
            protected readonly int _numberGliph = 0;

            /// <summary>
            /// Example name: a chart "Chart1" with AxisYLabel and index 1 gives
            /// "Chart1_AxisYLabel_1". The descriptor is created and initialised only when a
            /// designer host is available.
            /// </summary>
            public ChartPartGlyph(ChartAdornerController chartUI, ChartParts partType, Type partDescriptorType, int numberGliph = 0)
                : base(chartUI.Behavior)
            {
                _numberGliph = numberGliph;
                _chartUI = chartUI;
                _partType = partType;
                _descriptorType = partDescriptorType;
                _name = chartUI.designer.ReportItem.Name + "_" + Enum.GetName(typeof(ChartParts), partType) + "_" + numberGliph;
                var designerHost = _chartUI.designer.GetDesignerHost();
                if (designerHost != null)
                {
                    _partDescriptor = designerHost.CreateComponent(_descriptorType, _name) as ChartPartDescriptor;
                    _partDescriptor.Initialize(_chartUI.designer, _partType, numberGliph);
                }
            }

            internal ChartParts PartType => _partType;

            /// <summary>
            /// Scaled rectangle relative to the chart's client origin, filled by UpdateBounds.
            /// </summary>
            private Rectangle _bounds = Rectangle.Empty;

            /// <summary>
            /// An unmapped part keeps empty bounds and so cannot be hit. Otherwise the stored
            /// rectangle is shifted to the client origin. Example: stored (10, 20, 50, 8) with the
            /// client at (100, 200) gives (110, 220, 50, 8).
            /// </summary>
            public override Rectangle Bounds
            {
                get
                {
                    if (_bounds == Rectangle.Empty)
                    {
                        return _bounds;
                    }

                    if (_chartUI.designer == null)
                    {
                        return Rectangle.Empty;
                    }

                    Rectangle clientRect = DesignerUtilities.GetClientRectangle(_chartUI.designer);
                    var scaledBounds = new Rectangle(_bounds.Left, _bounds.Top, _bounds.Width, _bounds.Height);
                    scaledBounds.X += clientRect.X;
                    scaledBounds.Y += clientRect.Y;
                    return scaledBounds;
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
            /// Part glyphs draw nothing; the frame comes from ChartPartSelectionGlyph.
            /// </summary>
            public override void Paint(PaintEventArgs pe)
            {
            }

            public override Control ComponentDesigner => _chartUI.designer;

            /// <summary>
            /// Reports the chart as its component, while hit testing returns the part descriptor.
            /// </summary>
            public override IComponent Component => _chartUI.designer.Component;

            internal override object GetObjectAtPoint(Point point)
            {
                return this.PartDescriptor;
            }

            public ChartPartDescriptor PartDescriptor => _partDescriptor;

            /// <summary>
            /// Resets to empty first, so any failed step leaves the part unhittable. The map key is
            /// the part name plus index, for example "AxisXTitle_0". Only rectangle shapes are
            /// used, and coordinates come in groups of left, top, right, bottom. Example:
            /// [10,10,30,20, 40,5,50,25] gives (10,10,20,10) and (40,5,10,20), whose union is
            /// (10,5,40,20), which is then scaled and rounded.
            /// </summary>
            public virtual void UpdateBounds()
            {
                _bounds = Rectangle.Empty;
                if (_chartUI.designer == null || _chartUI.designer.DesignTimeChart == null)
                    return;

                IDictionary<string, ChartPartArea> chartAreas = _chartUI.designer.DesignTimeChart.GetChartParts();

                ChartPartArea area;
                if (!chartAreas.TryGetValue(Enum.GetName(typeof(ChartParts), _partType) + "_" + _numberGliph, out area))
                    return;

                if (area == null || area.Shape != Extensibility.Rendering.Interactivity.ImageMapShape.Rectangle)
                    return;

                float[] coordinates = area.Coordinates;
                if (coordinates == null || (coordinates.Length % 4 != 0))
                    return;

                var partArea = new RectangleF();
                for (int i = 0; i < coordinates.Length; i += 4)
                {
                    var tmp = new RectangleF(coordinates[i], coordinates[i + 1],
                        coordinates[i + 2] - coordinates[i], coordinates[i + 3] - coordinates[i + 1]);
                    // The accumulator starts empty, so the first rectangle is taken as is and
                    // later ones are unioned into it.
                    partArea = partArea.IsEmpty ? tmp : RectangleF.Union(partArea, tmp);
                }

                _bounds = Rectangle.Round(_chartUI.designer.ConversionService.Scale(partArea));
            }

            /// <summary>
            /// The reference is always dropped. The component is destroyed in the host only when a
            /// host and descriptor exist and the designer is not yet disposed.
            /// </summary>
            public void DestroyDescriptor(IDesignerHost designerHost)
            {
                if (designerHost == null || _partDescriptor == null || _chartUI.designer.IsDisposed)
                {
                    _partDescriptor = null;
                    return;
                }

                designerHost.DestroyComponent(_partDescriptor);
                _partDescriptor = null;
            }
        }

        /// <summary>
        /// Stores the mapped rectangle's top-left and bottom-right corners as line endpoints and
        /// hits only points near the line through them.
        /// </summary>
        private sealed class ChartLinePartGlyph : ChartPartGlyph
        {
            public ChartLinePartGlyph(ChartAdornerController chartUI, ChartParts partType, Type partDescriptorType, int numberGliph = 0)
                : base(chartUI, partType, partDescriptorType, numberGliph)
            {
            }
            private Point _firstEnd;
            private Point _secondEnd;
            /// <summary>
            /// Hit tolerance, in pixels, from the line.
            /// </summary>
            private const float EPSILON = 2f;

            /// <summary>
            /// Shifts both endpoints to the client origin and builds a rectangle from them after
            /// DesignerUtilities.ConvertToLTRB. When the endpoints are unset, the rectangle has
            /// zero size and contains no point.
            /// </summary>
            public override Rectangle Bounds
            {
                get
                {
                    if (_chartUI.designer == null)
                    {
                        return Rectangle.Empty;
                    }

                    Rectangle clientRect = DesignerUtilities.GetClientRectangle(_chartUI.designer);
                    Point firstPoint = new Point(_firstEnd.X + clientRect.X, _firstEnd.Y + clientRect.Y);
                    Point secondPoint = new Point(_secondEnd.X + clientRect.X, _secondEnd.Y + clientRect.Y);
                    DesignerUtilities.ConvertToLTRB(ref firstPoint, ref secondPoint);
                    return Rectangle.FromLTRB(firstPoint.X, firstPoint.Y, secondPoint.X, secondPoint.Y);
                }
            }

            /// <summary>
            /// After a bounding-box check, the line through the endpoints is written as a·x + b·y +
            /// c = 0, and the point's distance is |a·px + b·py + c| / √(a² + b²). Example:
            /// endpoints (0,98) and (200,102) give a = 4, b = −200, c = 19600. The point (100,101)
            /// gives |−200| / 200.04 ≈ 1, which is below 2, so it is a hit.
            /// </summary>
            public override Cursor GetHitTest(Point point)
            {
                if (!Bounds.Contains(point))
                {
                    return null;
                }

                if (_chartUI.designer == null)
                {
                    return null;
                }

                Rectangle clientRect = DesignerUtilities.GetClientRectangle(_chartUI.designer);
                var firstPoint = new Point(_firstEnd.X + clientRect.X, _firstEnd.Y + clientRect.Y);
                var secondPoint = new Point(_secondEnd.X + clientRect.X, _secondEnd.Y + clientRect.Y);

                int x1 = firstPoint.X;
                int y1 = firstPoint.Y;
                int x2 = secondPoint.X;
                int y2 = secondPoint.Y;

                float a = y2 - y1;
                float b = x1 - x2;
                float c = y1 * x2 - x1 * y2;
                double dist = Math.Sqrt(a * a + b * b);

                // Coincident endpoints leave no direction to measure. Any point inside the bounds
                // counts as a hit, and the division by zero is avoided.
                if (dist == 0)
                    return Behavior.Cursor;

                //по формуле расстояния от точки до полурассматриваемой прямой, введённой неравенством
                if (Math.Abs((a * point.X + b * point.Y + c) / dist) < EPSILON)
                    return Behavior.Cursor;

                return null;
            }

            /// <summary>
            /// Clears both endpoints first, so a failed lookup leaves the line unhittable. It then
            /// uses the same key and coordinate parsing as the base class, keeping only the corners
            /// of the unioned rectangle.
            /// </summary>
            public override void UpdateBounds()
            {
                _firstEnd = Point.Empty;
                _secondEnd = Point.Empty;
                if (_chartUI.designer == null || _chartUI.designer.DesignTimeChart == null)
                    return;

                IDictionary<string, ChartPartArea> chartAreas = _chartUI.designer.DesignTimeChart.GetChartParts();

                ChartPartArea area;
                if (!chartAreas.TryGetValue(Enum.GetName(typeof(ChartParts), _partType) + "_" + _numberGliph, out area))
                    return;

                if (area == null || area.Shape != Extensibility.Rendering.Interactivity.ImageMapShape.Rectangle)
                    return;

                float[] coordinates = area.Coordinates;
                if (coordinates == null || (coordinates.Length % 4 != 0))
                    return;

                var partArea = new RectangleF();
                for (int i = 0; i < coordinates.Length; i += 4)
                {
                    var tmp = new RectangleF(coordinates[i], coordinates[i + 1],
                        coordinates[i + 2] - coordinates[i], coordinates[i + 3] - coordinates[i + 1]);
                    partArea = partArea.IsEmpty ? tmp : RectangleF.Union(partArea, tmp);
                }

                var bounds = Rectangle.Round(_chartUI.designer.ConversionService.Scale(partArea));

                _firstEnd = bounds.Location;
                _secondEnd = new Point(bounds.Right, bounds.Bottom);
            }
        }

        /// <summary>
        /// Keeps one rectangle per label, so only the labels themselves, not the gaps between them,
        /// respond to the mouse.
        /// </summary>
        private sealed class ChartLabelPartGlyph : ChartPartGlyph
        {
            private readonly List<Rectangle> _labelsBounds = new List<Rectangle>();

            public ChartLabelPartGlyph(ChartAdornerController chartUI, ChartParts partType, Type partDescriptorType, int numberGliph = 0)
                : base(chartUI, partType, partDescriptorType, numberGliph)
            {
            }

            /// <summary>
            /// Unions only the first and last label rectangles, so the frame spans from the first
            /// label to the last.
            /// </summary>
            public override Rectangle Bounds
            {
                get
                {
                    Rectangle[] rectangles = GetAdjustedBounds();
                    if (rectangles.Length == 0)
                    {
                        return Rectangle.Empty;
                    }
                    return Rectangle.Union(rectangles[0], rectangles[rectangles.Length - 1]);
                }
            }

            /// <summary>
            /// Returns copies shifted to the client origin, leaving the stored rectangles
            /// untouched. With no designer it returns an empty array.
            /// </summary>
            private Rectangle[] GetAdjustedBounds()
            {
                if (_chartUI.designer == null)
                {
                    return new Rectangle[] { };
                }

                Rectangle clientRect = DesignerUtilities.GetClientRectangle(_chartUI.designer);
                var labelsBounds = new Rectangle[_labelsBounds.Count];
                for (int i = 0; i < _labelsBounds.Count; i++)
                {
                    Rectangle labelBounds = _labelsBounds[i];
                    labelsBounds[i] = new Rectangle(labelBounds.X + clientRect.X, labelBounds.Y + clientRect.Y,
                         labelBounds.Width, labelBounds.Height);
                }
                return labelsBounds;
            }

            /// <summary>
            /// Unlike the base class, a failed lookup leaves the previous rectangles in place. The
            /// list is replaced only when a valid rectangle map is found. Each group of four
            /// coordinates is scaled and rounded on its own.
            /// </summary>
            public override void UpdateBounds()
            {
                if (_chartUI.designer == null || _chartUI.designer.DesignTimeChart == null)
                    return;

                IDictionary<string, ChartPartArea> chartAreas = _chartUI.designer.DesignTimeChart.GetChartParts();

                ChartPartArea area;
                if (!chartAreas.TryGetValue(Enum.GetName(typeof(ChartParts), _partType) + "_" + _numberGliph, out area))
                    return;

                if (area == null || area.Shape != Extensibility.Rendering.Interactivity.ImageMapShape.Rectangle)
                    return;

                float[] coordinates = area.Coordinates;
                if (coordinates == null || coordinates.Length % 4 != 0)
                    return;

                _labelsBounds.Clear();
                for (int i = 0; i < coordinates.Length; i += 4)
                {
                    var partArea = new RectangleF(coordinates[i], coordinates[i + 1],
                          coordinates[i + 2] - coordinates[i], coordinates[i + 3] - coordinates[i + 1]);
                    _labelsBounds.Add(Rectangle.Round(_chartUI.designer.ConversionService.Scale(partArea)));
                }
            }

            /// <summary>
            /// A hit on any label returns the behavior cursor.
            /// </summary>
            public override Cursor GetHitTest(Point point)
            {
                foreach (Rectangle rectangle in GetAdjustedBounds())
                {
                    if (rectangle.Contains(point))
                        return Behavior.Cursor;
                }
                return null;
            }
        }
        #endregion

        #region data adorner glyphs
        /// <summary>
        /// Base class for the three drop zones. AddDataAdorner calls OnShow and RemoveDataAdorner
        /// calls OnHide on every glyph in the data adorner. Each implementation shown here is
        /// empty.
        /// </summary>
        private abstract class DataAdornerGlyphBase : Glyph
        {
            public abstract void OnHide();
            public abstract void OnShow();
            protected DataAdornerGlyphBase(Behavior behavior)
                : base(behavior)
            {
            }
        }

        /// <summary>
        /// Horizontal strip above the chart listing static series labels as buttons, followed by
        /// the "data" caption.
        /// </summary>
        private sealed class ValuesAdornerGlyph : DataAdornerGlyphBase
        {
            private readonly ChartAdornerController chartUI;
            private readonly string text;
            /// <summary>
            /// Written by Paint and read by GetObjectAtPoint, so clicks match the last painted
            /// layout. It stays empty until the first paint, so early clicks select the chart.
            /// </summary>
            private int[] itemWidths;

            public ValuesAdornerGlyph(ChartAdornerController chartUI)
                : base(chartUI.Behavior)
            {
                this.chartUI = chartUI;
                this.text = CommonResources.ChartDataText;
                this.itemWidths = Array.Empty<int>();
            }

            /// <summary>
            /// Spans the client width at DataAdornerHeight and is moved up by its own height so it
            /// sits directly above the chart. Example: client (100, 200, 300, 150) with height 34
            /// gives (100, 166, 300, 34).
            /// </summary>
            public override Rectangle Bounds
            {
                get
                {
                    if (this.chartUI.designer == null)
                    {
                        return new Rectangle();
                    }

                    Rectangle clientRect = DesignerUtilities.GetClientRectangle(this.chartUI.designer);
                    var bounds = new Rectangle(clientRect.Left, clientRect.Top, clientRect.Width, ChartAdornerController.DataAdornerHeight);
                    bounds.Y -= bounds.Height;
                    return bounds;
                }
            }

            public override Control ComponentDesigner => this.chartUI.designer;

            public override IComponent Component => this.chartUI.designer.Component;

            public override Cursor GetHitTest(Point p)
            {
                return this.Bounds.Contains(p) ? Behavior.Cursor : null;
            }

            /// <summary>
            /// Repeats the paint layout to find the clicked button: inset by half the border, start
            /// after the padding, step by width plus spacing. A hit selects the designer's series
            /// at that index, and a miss selects the chart. It returns the chart component either
            /// way, so the chart stays the selected component.
            /// </summary>
            internal override object GetObjectAtPoint(Point point)
            {
                int index = -1;

                Rectangle bounds = this.Bounds;
                bounds.Inflate(-AdornerBorderWidth / 2, -AdornerBorderWidth / 2);
                int x = bounds.Left + FieldItemsHorzPadding;
                int y = bounds.Top + FieldItemsVertPadding;
                int height = bounds.Height - 2 * FieldItemsVertPadding;

                for (int i = 0; i < this.itemWidths.Length; i++)
                {
                    var itemBounds = new Rectangle(x, y, this.itemWidths[i], height);
                    if (itemBounds.Contains(point))
                    {
                        index = i;
                        break;
                    }

                    x += this.itemWidths[i] + FieldItemsHorzSpace;
                }

                if (index >= 0)
                {
                    this.chartUI.SelectedItem = this.chartUI.designer.GetDesignChartSeriesAt(index);
                }
                else
                {
                    this.chartUI.SelectedItem = this.chartUI.designer.Component;
                }

                return this.chartUI.designer.Component;
            }

            /// <summary>
            /// The border is drawn on the outer bounds, then the interior inside half the border is
            /// filled. The designer supplies the labels and the index to highlight for the current
            /// SelectedItem. Buttons are laid out left to right, and the caption fills what
            /// remains.
            /// </summary>
            public override void Paint(PaintEventArgs pe)
            {
                Rectangle bounds = this.Bounds;
                pe.Graphics.DrawRectangle(this.chartUI.AdornerBorderPen, bounds);

                bounds.Inflate(-AdornerBorderWidth / 2, -AdornerBorderWidth / 2);
                int selectedValuesItemIndex;
                string[] labels = this.chartUI.designer.GetStaticSeriesLabels(this.chartUI.SelectedItem, out selectedValuesItemIndex);
                pe.Graphics.FillRectangle(this.chartUI.AdornerBackgroundBrush, bounds);

                var restBounds = bounds;
                if (labels != null && labels.Length != 0)
                {
                    // Widths are recomputed on every paint from the current labels and strip
                    // width.
                    this.itemWidths = this.chartUI.GetItemWidths(labels, bounds.Width);
                    int x = bounds.Left + FieldItemsHorzPadding;
                    int y = bounds.Top + FieldItemsVertPadding;
                    int height = bounds.Height - 2 * FieldItemsVertPadding;

                    for (int i = 0; i < this.itemWidths.Length; i++)
                    {
                        var itemBounds = new Rectangle(x, y, this.itemWidths[i], height);
                        ControlPaint.DrawButton(pe.Graphics, itemBounds, ButtonState.Flat);

                        if (selectedValuesItemIndex == i)
                        {
                            pe.Graphics.DrawRectangle(this.chartUI.SelectedAdornerPen, itemBounds);
                        }

                        itemBounds.Inflate(-ItemTextPadding.Width, -ItemTextPadding.Height);
                        pe.Graphics.DrawString(labels[i], this.chartUI.AdornerFont, this.chartUI.AdornerItemTextBrush,
                            itemBounds, this.chartUI.HorizontalTextFormat);
                        x += this.itemWidths[i] + FieldItemsHorzSpace;
                    }

                    // The caption area starts after the last button's trailing spacing. Example:
                    // inner left 100, width 300, last x 180 gives a caption area from 180 that is
                    // 220 wide.
                    restBounds.X = x;
                    restBounds.Width = bounds.Width - (restBounds.Left - bounds.Left);
                }
                else
                {
                    // With no labels there are no buttons, so clicks select the chart and the
                    // caption uses the whole strip.
                    this.itemWidths = Array.Empty<int>();
                }

                // Removes the right padding and the top and bottom padding so the caption does not
                // touch the border.
                restBounds.Width -= FieldItemsHorzPadding;
                restBounds.Y += FieldItemsVertPadding;
                restBounds.Height -= FieldItemsVertPadding * 2;
                pe.Graphics.DrawString(this.text, this.chartUI.AdornerFont, this.chartUI.AdornerTextBrush,
                    restBounds, this.chartUI.TextFormat);
            }

            public override Guid UIContext => ChartUIContexts.ChartDataAdornerUIContext;

            public override void OnHide()
            {
            }

            public override void OnShow()
            {
            }
        }

        /// <summary>
        /// Vertical strip to the right of the chart listing series grouping names as stacked
        /// buttons, followed by the "series" caption.
        /// </summary>
        private sealed class SeriesAdornerGlyph : DataAdornerGlyphBase
        {
            private readonly ChartAdornerController chartUI;
            private readonly string text;
            /// <summary>
            /// Number of buttons at the last paint, used to replay the layout on click. It is 0
            /// before painting or when there are no names.
            /// </summary>
            private int numberOfItems;

            public SeriesAdornerGlyph(ChartAdornerController chartUI)
                : base(chartUI.Behavior)
            {
                this.chartUI = chartUI;
                this.text = CommonResources.ChartSeriesText;
                this.numberOfItems = 0;
            }

            /// <summary>
            /// DataAdornerWidth wide and as tall as the chart, placed at the chart's right edge.
            /// Example: client (100, 200, 300, 150) gives a strip starting at x = 400 with height
            /// 150.
            /// </summary>
            public override Rectangle Bounds
            {
                get
                {
                    if (this.chartUI.designer == null)
                    {
                        return new Rectangle();
                    }

                    Rectangle clientRect = DesignerUtilities.GetClientRectangle(this.chartUI.designer);
                    var bounds = new Rectangle(clientRect.Left, clientRect.Top, DataAdornerWidth, clientRect.Height);
                    bounds.X += clientRect.Width;
                    return bounds;
                }
            }

            public override Control ComponentDesigner => this.chartUI.designer;

            public override IComponent Component => this.chartUI.designer.Component;

            public override Cursor GetHitTest(Point p)
            {
                return this.Bounds.Contains(p) ? Behavior.Cursor : null;
            }

            /// <summary>
            /// Buttons span the inner width minus padding, with the height from GetItemHeight,
            /// stacked with vertical spacing. The caption fills the space left below them.
            /// </summary>
            public override void Paint(PaintEventArgs pe)
            {
                Rectangle bounds = this.Bounds;
                pe.Graphics.DrawRectangle(this.chartUI.AdornerBorderPen, bounds);

                bounds.Inflate(-AdornerBorderWidth / 2, -AdornerBorderWidth / 2);
                int seriesGroupIndex;
                string[] groupingNames = this.chartUI.designer.GetSeriesGroupingNames(this.chartUI.SelectedItem, out seriesGroupIndex);
                pe.Graphics.FillRectangle(this.chartUI.AdornerBackgroundBrush, bounds);

                var restBounds = bounds;
                if (groupingNames != null && groupingNames.Length != 0)
                {
                    this.numberOfItems = groupingNames.Length;
                    int itemHeight = this.chartUI.GetItemHeight(bounds.Height, groupingNames.Length);
                    int x = bounds.Left + FieldItemsHorzPadding;
                    int y = bounds.Top + FieldItemsVertPadding;
                    int width = bounds.Width - 2 * FieldItemsHorzPadding;

                    for (int i = 0; i < groupingNames.Length; i++)
                    {
                        var itemBounds = new Rectangle(x, y, width, itemHeight);
                        ControlPaint.DrawButton(pe.Graphics, itemBounds, ButtonState.Flat);

                        if (seriesGroupIndex == i)
                        {
                            pe.Graphics.DrawRectangle(this.chartUI.SelectedAdornerPen, itemBounds);
                        }

                        itemBounds.Inflate(-ItemTextPadding.Width, -ItemTextPadding.Height);
                        pe.Graphics.DrawString(groupingNames[i], this.chartUI.AdornerFont, this.chartUI.AdornerItemTextBrush,
                            itemBounds, this.chartUI.HorizontalTextFormat);
                        y += itemHeight + FieldItemsVertSpace;
                    }

                    // The caption starts below the last button's trailing spacing and takes the
                    // remaining height.
                    restBounds.Y = y;
                    restBounds.Height = bounds.Height - (restBounds.Top - bounds.Top);
                }
                else
                {
                    this.numberOfItems = 0;
                }

                restBounds.Height -= FieldItemsVertPadding;
                restBounds.X += FieldItemsHorzPadding;
                restBounds.Width -= FieldItemsHorzPadding * 2;
                pe.Graphics.DrawString(this.text, this.chartUI.AdornerFont, this.chartUI.AdornerTextBrush, restBounds,
                    this.chartUI.TextFormat);
            }

            /// <summary>
            /// Replays the stacked layout using the stored item count. A hit selects the designer's
            /// dynamic series at that index, and a miss selects the chart. It always returns the
            /// chart component.
            /// </summary>
            internal override object GetObjectAtPoint(Point point)
            {
                int index = -1;

                Rectangle bounds = this.Bounds;
                bounds.Inflate(-AdornerBorderWidth / 2, -AdornerBorderWidth / 2);
                int x = bounds.Left + FieldItemsHorzPadding;
                int y = bounds.Top + FieldItemsVertPadding;
                int width = bounds.Width - 2 * FieldItemsHorzPadding;
                int height = this.chartUI.GetItemHeight(bounds.Height, this.numberOfItems);

                for (int i = 0; i < this.numberOfItems; i++)
                {
                    var itemBounds = new Rectangle(x, y, width, height);
                    if (itemBounds.Contains(point))
                    {
                        index = i;
                        break;
                    }

                    y += height + FieldItemsVertSpace;
                }

                if (index >= 0)
                {
                    this.chartUI.SelectedItem = this.chartUI.designer.GetDynamicSeriesAt(index);
                }
                else
                {
                    this.chartUI.SelectedItem = this.chartUI.designer.Component;
                }

                return this.chartUI.designer.Component;
            }

            public override Guid UIContext => ChartUIContexts.ChartSeriesAdornerUIContext;

            public override void OnHide()
            {
            }

            public override void OnShow()
            {
            }
        }

        /// <summary>
        /// Horizontal strip below the chart listing category grouping names as buttons, followed by
        /// the "categories" caption.
        /// </summary>
        private sealed class CategoriesAdornerGlyph : DataAdornerGlyphBase
        {
            private readonly ChartAdornerController chartUI;
            private readonly string text;
            /// <summary>
            /// Written by Paint and read by GetObjectAtPoint, as in the values strip.
            /// </summary>
            private int[] itemWidths;

            public CategoriesAdornerGlyph(ChartAdornerController chartUI)
                : base(chartUI.Behavior)
            {
                this.chartUI = chartUI;
                this.text = CommonResources.ChartCategoriesText;
                this.itemWidths = Array.Empty<int>();
            }

            /// <summary>
            /// Spans the client width at DataAdornerHeight, moved down by the chart height.
            /// Example: client (100, 200, 300, 150) gives a strip at y = 350.
            /// </summary>
            public override Rectangle Bounds
            {
                get
                {
                    if (this.chartUI.designer == null)
                    {
                        return new Rectangle();
                    }

                    Rectangle clientRect = DesignerUtilities.GetClientRectangle(this.chartUI.designer);
                    var bounds = new Rectangle(clientRect.Left, clientRect.Top, clientRect.Width, ChartAdornerController.DataAdornerHeight);
                    bounds.Y += clientRect.Height;
                    return bounds;
                }
            }

            public override Control ComponentDesigner => this.chartUI.designer;

            public override IComponent Component => this.chartUI.designer.Component;

            public override Cursor GetHitTest(Point p)
            {
                return this.Bounds.Contains(p) ? Behavior.Cursor : null;
            }

            /// <summary>
            /// Same layout replay as the values strip. A hit selects the designer's dynamic
            /// categories at that index, and a miss selects the chart. It returns the chart
            /// component.
            /// </summary>
            internal override object GetObjectAtPoint(Point point)
            {
                int index = -1;

                Rectangle bounds = this.Bounds;
                bounds.Inflate(-AdornerBorderWidth / 2, -AdornerBorderWidth / 2);
                int x = bounds.Left + FieldItemsHorzPadding;
                int y = bounds.Top + FieldItemsVertPadding;
                int height = bounds.Height - 2 * FieldItemsVertPadding;

                for (int i = 0; i < this.itemWidths.Length; i++)
                {
                    var itemBounds = new Rectangle(x, y, this.itemWidths[i], height);
                    if (itemBounds.Contains(point))
                    {
                        index = i;
                        break;
                    }

                    x += this.itemWidths[i] + FieldItemsHorzSpace;
                }

                if (index >= 0)
                {
                    this.chartUI.SelectedItem = this.chartUI.designer.GetDynamicCategoriesAt(index);
                }
                else
                {
                    this.chartUI.SelectedItem = this.chartUI.designer.Component;
                }

                return this.chartUI.designer.Component;
            }

            /// <summary>
            /// Same layout as the values strip, fed by category grouping names. The returned index
            /// decides which button gets the highlight outline.
            /// </summary>
            public override void Paint(PaintEventArgs pe)
            {
                Rectangle bounds = this.Bounds;
                pe.Graphics.DrawRectangle(this.chartUI.AdornerBorderPen, bounds);

                bounds.Inflate(-AdornerBorderWidth / 2, -AdornerBorderWidth / 2);
                int seriesGroupIndex;
                string[] categoryGroupNames = this.chartUI.designer.GetCategoryGroupingNames(this.chartUI.SelectedItem, out seriesGroupIndex);
                pe.Graphics.FillRectangle(this.chartUI.AdornerBackgroundBrush, bounds);

                var restBounds = bounds;
                if (categoryGroupNames != null && categoryGroupNames.Length != 0)
                {
                    this.itemWidths = this.chartUI.GetItemWidths(categoryGroupNames, bounds.Width);
                    int x = bounds.Left + FieldItemsHorzPadding;
                    int y = bounds.Top + FieldItemsVertPadding;
                    int height = bounds.Height - 2 * FieldItemsVertPadding;

                    for (int i = 0; i < this.itemWidths.Length; i++)
                    {
                        var itemBounds = new Rectangle(x, y, this.itemWidths[i], height);
                        ControlPaint.DrawButton(pe.Graphics, itemBounds, ButtonState.Flat);

                        if (seriesGroupIndex == i)
                        {
                            pe.Graphics.DrawRectangle(this.chartUI.SelectedAdornerPen, itemBounds);
                        }

                        itemBounds.Inflate(-ItemTextPadding.Width, -ItemTextPadding.Height);
                        pe.Graphics.DrawString(categoryGroupNames[i], this.chartUI.AdornerFont, this.chartUI.AdornerItemTextBrush,
                            itemBounds, this.chartUI.HorizontalTextFormat);
                        x += this.itemWidths[i] + FieldItemsHorzSpace;
                    }

                    restBounds.X = x;
                    restBounds.Width = bounds.Width - (restBounds.Left - bounds.Left);
                }
                else
                {
                    this.itemWidths = Array.Empty<int>();
                }

                restBounds.Width -= FieldItemsHorzPadding;
                restBounds.Y += FieldItemsVertPadding;
                restBounds.Height -= FieldItemsVertPadding * 2;
                pe.Graphics.DrawString(this.text, this.chartUI.AdornerFont, this.chartUI.AdornerTextBrush, restBounds, this.chartUI.TextFormat);
            }

            public override Guid UIContext => ChartUIContexts.ChartCategoriesAdornerUIContext;

            public override void OnHide()
            {
            }

            public override void OnShow()
            {
            }
        }
        #endregion

        #region designer behavior
        /// <summary>
        /// Shared by every glyph of this controller. It handles clicks on the selector and the
        /// chart and routes data dropped on the zones to the designer.
        /// </summary>
        private sealed class ChartAdornerBehavior : NonSurfaceDragDropBehavior
        {
            private readonly ChartAdornerController chartUI;
            public ChartAdornerBehavior(ChartAdornerController chartUI)
            {
                if (chartUI == null)
                {
                    throw new ArgumentNullException(nameof(chartUI));
                }

                this.chartUI = chartUI;
            }

            /// <summary>
            /// In selector mode the clicked glyph is treated as the type selector; a click on no
            /// type falls back to the base behavior. Otherwise, clicks on other glyphs go to the
            /// base, and a first click on an unfocused chart only focuses it. A further click at a
            /// spot with no size or move capability shows the data zones.
            /// </summary>
            public override bool OnMouseDown(Glyph glyph, MouseButtons button, Point mouseLoc)
            {
                if (chartUI.ShowChartTypeSelector)
                {
                    var typeInfo = ((TypeSelectorGlyph)glyph).GetTypeAtPoint(mouseLoc);
                    if (typeInfo == null)
                        return base.OnMouseDown(glyph, button, mouseLoc);

                    using (new ComponentUpdate(chartUI.designer.ReportItem))
                    {
                        // Hidden before the type is set. The Type or Subtype change then reaches
                        // OnComponentChanged with the flag already false, and the setter returns
                        // early.
                        chartUI.ShowChartTypeSelector = false;
                        RdlChartType type = (RdlChartType)typeInfo.Type;
                        RdlChartSubtype subType = (RdlChartSubtype)typeInfo.Subtype;
                        chartUI.designer.SetChartType(type, subType);
                    }

                    // Reports the click as handled so the base behavior does not act on it.
                    return true;
                }

                if (!(glyph.ComponentDesigner is ChartDesigner))
                {
                    return base.OnMouseDown(glyph, button, mouseLoc);
                }

                if (!glyph.ComponentDesigner.Focused)
                {
                    glyph.ComponentDesigner.Focus();
                    return base.OnMouseDown(glyph, button, mouseLoc);
                }

                var cursor = glyph.GetHitTest(mouseLoc);
                // Any resize or move capability at the mouse location means the click belongs to
                // sizing or moving, so the zones are not shown.
                bool movable = (glyph.Behavior.GetSizeMoveCapabilities(glyph,
                    mouseLoc, cursor) & (SizeMoveCapabilities.CanSizeVertically | SizeMoveCapabilities.CanSizeHorizontally |
                                         SizeMoveCapabilities.CanMoveHorizontally | SizeMoveCapabilities.CanMoveVertically)) != 0;

                if (!movable)
                {
                    chartUI.AddDataAdorner();
                }

                return true;
            }

            /// <summary>
            /// Only the body or selector glyph can move, and only while the data zones are hidden.
            /// </summary>
            public override bool CanMoveGlyph(Glyph glyph)
            {
                return (base.CanMoveGlyph(glyph) && (glyph == chartUI.ControlGlyph) && !chartUI.designer.BehaviorService.Adorners.Contains(chartUI.dataAdorner));
            }

            private static bool GlyphIsDataPart(Glyph glyph)
            {
                return (glyph is SeriesAdornerGlyph) || (glyph is CategoriesAdornerGlyph) || (glyph is ValuesAdornerGlyph);
            }

            /// <summary>
            /// Refuses the drag in selector mode, when no move is being tracked, and outside the
            /// three zones. Otherwise it accepts only items of the report-data category. The
            /// accepted DragDropInfo is stored in DragDrop for OnDragDrop to check.
            /// </summary>
            public override void OnDragOver(Glyph glyph, DragEventArgs e)
            {
                if (chartUI._showChartTypeSelector)
                {
                    e.Effect = DragDropEffects.None;
                    return;
                }
                if (!TrackingInfo.TrackMove || !GlyphIsDataPart(glyph) || (e == null) || (e.Data == null))
                {
                    e.Effect = DragDropEffects.None;
                    return;
                }
                var dragDrop = new DragDropInfo(this, glyph, e, false);
                if ((dragDrop.DataObjectNavigator == null) || (dragDrop.DataObjectNavigator.ObjectCategory != DataObjectNavigator.Category.ReportData))
                {
                    e.Effect = DragDropEffects.None;
                    return;
                }

                DragDrop = dragDrop;
                e.Effect = DragDrop.Effects;
            }

            /// <summary>
            /// Invalid drag state, disallowed effects, a drop on the chart body, or missing data go
            /// straight to the base behavior. Otherwise the info is rebuilt from the drop event,
            /// the data is dispatched, and the tracking and drag state are reset before the base
            /// runs.
            /// </summary>
            public override void OnDragDrop(Glyph glyph, DragEventArgs e)
            {
                DragDropInfo dragDrop = this.DragDrop;
                if (!dragDrop.Dragging || !this.TrackingInfo.TrackMove || ((e == null) || ((e.AllowedEffect & (DragDropEffects.Move | DragDropEffects.Copy)) == DragDropEffects.None)))
                {
                    base.OnDragDrop(glyph, e);
                    return;
                }

                if (glyph == null || glyph is ChartBodyGlyph2 || e.Data == null)
                {
                    base.OnDragDrop(glyph, e);
                    return;
                }

                this.DragDrop = new DragDropInfo(this, glyph, e, false);
                this.DropChartData();

                this.TrackingInfo = new MouseTrackingInfo();
                dragDrop = new DragDropInfo();
                this.DragDrop = dragDrop;

                base.OnDragDrop(glyph, e);
            }

            /// <summary>
            /// Requires a report-data item whose dataset the designer accepts. The zone containing
            /// the drop location is then found by checking Values, Series and Categories in that
            /// order, and the first match receives the data. A drop outside all three adds nothing.
            /// </summary>
            private void DropChartData()
            {
                if ((DragDrop.DataObjectNavigator == null) || (DragDrop.DataObjectNavigator.ObjectCategory != DataObjectNavigator.Category.ReportData))
                    return;

                var designer = chartUI.designer;
                if (designer == null || !designer.IsDataSetCompatible(DragDrop.DataObjectNavigator.GetObject() as IDataSet))
                    return;

                if (chartUI.dataAdorner.Glyphs[(int)DataAdornderGlyph.Values].Bounds.Contains(DragDrop.Location))
                {
                    designer.AddDataToValues(DragDrop.DataObjectNavigator);
                    return;
                }

                if (chartUI.dataAdorner.Glyphs[(int)DataAdornderGlyph.Series].Bounds.Contains(DragDrop.Location))
                {
                    designer.AddDataToSeries(DragDrop.DataObjectNavigator);
                    return;
                }

                if (chartUI.dataAdorner.Glyphs[(int)DataAdornderGlyph.Categories].Bounds.Contains(DragDrop.Location))
                {
                    designer.AddDataToCategories(DragDrop.DataObjectNavigator);
                }
            }
        }
        #endregion
    }
}
