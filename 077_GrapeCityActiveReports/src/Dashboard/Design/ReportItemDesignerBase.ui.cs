/*
 * A nested helper that owns an adorner in the designer's behavior service and shows it while the
 * component is the primary selection. The constructor subscribes to selection-change
 * notifications. The callback adds the adorner when the component is the logical selection,
 * removes it when the component is not selected at all, and leaves it unchanged otherwise. Adding
 * or removing the adorner invalidates the screen area around the control glyph and the adorner's
 * glyphs. The class also creates brushes, pens, a font and string formats on first use, and it
 * provides text-measuring helpers for laying out items in the adorner. Dispose releases these
 * objects, removes the adorner and unsubscribes.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;

namespace GrapeCity.ActiveReports.Dashboard.Design
{



    partial class ReportItemDesignerBase
    {
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification="By Design")]
        internal abstract class ReportItemBaseUI : IDisposable
        {
            #region Fields

            /// <summary>
            /// Set once in the constructor after validation; every adorner operation goes through
            /// its BehaviorService.
            /// </summary>
            private ReportItemDesignerBase _designer;
            private Adorner _adorner;
            private CoreNotificationService notificationService;

            private const int DPI = 96;

            internal const int FieldItemsHorzSpace = 1;
            internal const int FieldItemsVertSpace = 1;
            internal const int FieldItemsHorzPadding = 2;
            internal const int FieldItemsVertPadding = 2;
            /// <summary>
            /// Pixel width of the adorner border pen, also counted twice in DataAdornerHeight.
            /// </summary>
            internal const int AdornerBorderWidth = 4;
            internal const int DataAdornerWidth = 96;

            /// <summary>
            /// Static, so one cached height is shared by every instance; 0 marks it as not yet
            /// computed.
            /// </summary>
            private static int adornerHeight = 0;

            private Brush backgroundBrush;
            private Brush foregroundBrush;
            private Brush textBrush;
            private Brush itemTextBrush;
            private Font font;
            private Pen borderPen;
            private Pen selectedAdornerPen;
            private StringFormat textFormat;
            private StringFormat horizonatlTextFormat;

            private bool isDisposed = false;

            /// <summary>
            /// Added on both sides of each measured item width in MeasureStringsHorizontally.
            /// </summary>
            internal static readonly Size ItemTextPadding = new Size(1, 1);

            #endregion

            #region Constructor
            protected ReportItemBaseUI(ReportItemDesignerBase designer)
            {
                if (designer == null)
                {
                    throw new ArgumentNullException("designer");
                }
                // Required up front because the adorner is built against this service and every
                // add, remove and invalidate call uses it.
                if (designer.BehaviorService == null)
                {
                    throw new ArgumentException("Behavior service is underfined for the designer", "designer");
                }

                _designer = designer;
                // The adorner is created detached; it becomes visible only when AddDataAdorner
                // inserts it.
                _adorner = new Adorner(designer.BehaviorService);
                // With no notification service available, nothing is subscribed, and the adorner
                // then changes only through explicit Add and Remove calls.
                AttachEvents();
            }
            #endregion

            #region Properties
            protected ReportItemDesignerBase Designer
            {
                get { return _designer; }
            }

            public Adorner Adorner
            {
                get { return _adorner; }
            }

            public bool AreAdornersVisible
            {
                // True only while this adorner is in the behavior service's collection.
                get { return _designer.BehaviorService.Adorners.Contains(Adorner); }
            }

            public abstract Glyph ControlGlyph
            {
                get;
            }
            #endregion

            #region Public Methods

            public void AddDataAdorner()
            {
                if (_designer.BehaviorService.Adorners.Contains(Adorner))
                {
                    return;
                }
                // The check above keeps the adorner from being inserted twice; it goes to the
                // front of the list rather than the end.
                _designer.BehaviorService.Adorners.Insert(0, Adorner);
                InvalidateChart();
            }

            public void RemoveDataAdorner()
            {
                if (!_designer.BehaviorService.Adorners.Contains(Adorner))
                {
                    return;
                }
                // The subclass is notified while the adorner is still attached, before the removal
                // and repaint.
                OnRemoveDataAdorner();
                _designer.BehaviorService.Adorners.Remove(Adorner);
                InvalidateChart();
            }

            /// <summary>
            /// Builds the dirty region from the control glyph bounds inflated by twice the
            /// selection frame size, joined with each adorner glyph inflated once. With a 3x3
            /// frame, a 100x50 glyph at (10,10) gives (4,4) with size 112x62.
            /// </summary>
            public void InvalidateChart()
            {
                Rectangle adornerBounds = ControlGlyph.Bounds;
                adornerBounds.Inflate(ControlBodyGlyph.SelectionFrameSize.Width * 2, ControlBodyGlyph.SelectionFrameSize.Height * 2);
                Region adornerRegion = new Region(adornerBounds);

                foreach (Glyph handleGlyph in this._adorner.Glyphs)
                {
                    adornerBounds = handleGlyph.Bounds;
                    adornerBounds.Inflate(ControlBodyGlyph.SelectionFrameSize);
                    adornerRegion.Union(adornerBounds);
                }
                _designer.BehaviorService.Invalidate(adornerRegion);
            }
            #endregion

            #region Private Properties

            private CoreNotificationService NotificationService
            {
                get
                {
                    // The first lookup that finds a service caches it; a null result is retried on
                    // the next access.
                    if (notificationService == null)
                    {
                        if (_designer == null || _designer.Component == null)
                        {
                            return null;
                        }
                        // Requires the component to be sited at this point, because Site is
                        // dereferenced without a check.
                        notificationService = _designer.Component.Site.GetService(typeof(CoreNotificationService)) as CoreNotificationService;
                    }
                    return notificationService;
                }
            }
            #endregion

            #region Private Methods

            private void AttachEvents()
            {
                if (NotificationService != null)
                {
                    NotificationService.SelectionChanged += SelectionChangedCallback;
                }
            }

            private void DetachEvents()
            {
                if (NotificationService != null)
                {
                    NotificationService.SelectionChanged -= SelectionChangedCallback;
                }
            }

            /// <summary>
            /// Returns whether the component is selected at all and reports through
            /// primarySelection whether it is the logical selection; without the tracking service
            /// both are false.
            /// </summary>
            private bool GetSelectionStatus(out bool primarySelection)
            {
                ICoreSelectionTrackService _selectionTrackService = _designer.GetService(typeof(ICoreSelectionTrackService))
                    as ICoreSelectionTrackService;
                primarySelection = false;
                if (_selectionTrackService == null)
                {
                    return false;
                }
                primarySelection = (_selectionTrackService.LogicalSelection == _designer.Component);
                return _selectionTrackService.GetComponentSelected(_designer.Component);
            }

            private void SelectionChangedCallback(object sender, EventArgs e)
            {
                bool primary;
                // Not selected at all removes the adorner. Selected but not primary falls through
                // and leaves the adorner as it was.
                if (!GetSelectionStatus(out primary))
                {
                    RemoveDataAdorner();
                    return;
                }
                if (primary)
                {
                    AddDataAdorner();
                }
            }
            #endregion

            #region Protected Properties
            internal int DataAdornerHeight
            {
                get
                {
                    if (adornerHeight == 0)
                    {
                        // Font height times 1.5 in integer arithmetic plus the border on both
                        // sides: a 16-pixel font gives 24 + 4 + 4 = 32, and a 17-pixel font gives
                        // 25 + 8 = 33. Being static, the first instance's font fixes the value for
                        // all instances.
                        adornerHeight = AdornerFont.Height * 3 / 2 + AdornerBorderWidth + AdornerBorderWidth;
                    }
                    return adornerHeight;
                }
            }

            protected Brush AdornerBackgroundBrush
            {
                // Each brush is created from a system colour on first use and then kept, so the
                // colour is the one current at that moment; Dispose releases it.
                get { return (backgroundBrush ?? (backgroundBrush = new SolidBrush(Color.FromKnownColor(KnownColor.Window)))); }
            }

            protected Brush AdornerForegroundBrush
            {
                get { return (foregroundBrush ?? (foregroundBrush = new SolidBrush(Color.FromKnownColor(KnownColor.Control)))); }
            }

            protected Brush AdornerTextBrush
            {
                get
                {
                    return (textBrush ?? (textBrush = new SolidBrush(Color.FromKnownColor(KnownColor.ControlDarkDark))));
                }
            }

            protected Brush AdornerItemTextBrush
            {
                get
                {
                    return (itemTextBrush ?? (itemTextBrush = new SolidBrush(Color.FromKnownColor(KnownColor.WindowText))));
                }
            }
                        
            protected Font AdornerFont
            {
                // Created on first use and kept until Dispose; it also drives DataAdornerHeight
                // and all measuring.
                get { return (font ?? (font = new Font("Tahoma", 10))); }
            }

            protected Pen AdornerBorderPen
            {
                // Built from the foreground brush, so its first use also creates that brush.
                get { return (borderPen ?? (borderPen = new Pen(AdornerForegroundBrush, AdornerBorderWidth))); }
            }

            protected Pen SelectedAdornerPen
            {
                get { return (selectedAdornerPen ?? (selectedAdornerPen = new Pen(Brushes.DarkBlue, 2))); }
            }

            protected StringFormat TextFormat
            {
                get
                {
                    if (textFormat == null)
                    {
                        // Cloned so that changing trimming and alignment does not alter the shared
                        // GenericDefault instance; this format allows wrapping.
                        textFormat = (StringFormat)StringFormat.GenericDefault.Clone();
                        textFormat.Trimming = StringTrimming.EllipsisCharacter;
                        textFormat.LineAlignment = StringAlignment.Center;
                        textFormat.Alignment = StringAlignment.Center;
                    }
                    return textFormat;
                }
            }

            protected StringFormat HorizontalTextFormat
            {
                get
                {
                    if (horizonatlTextFormat == null)
                    {
                        horizonatlTextFormat = (StringFormat)StringFormat.GenericDefault.Clone();
                        horizonatlTextFormat.Trimming = StringTrimming.EllipsisCharacter;
                        horizonatlTextFormat.LineAlignment = StringAlignment.Center;
                        horizonatlTextFormat.Alignment = StringAlignment.Center;
                        // NoWrap keeps measured text on one line, so MeasureStringHorizontally
                        // returns the full single-line width.
                        horizonatlTextFormat.FormatFlags = StringFormatFlags.NoWrap;
                    }
                    return horizonatlTextFormat;
                }
            }
            #endregion

            #region Protected Methods

            protected int MeasureStringsHorizontally(out int[] itemWidths, params string[] items)
            {
                // Null or empty input returns 0 with an empty width array, never a null one.
                itemWidths = new int[0];
                if (items == null || items.Length == 0)
                {
                    return 0;
                }
                itemWidths = new int[items.Length];
                int textWidth = 0;
                Graphics g = _designer.BehaviorService.AdornerWindowGraphics;
                GraphicsState state = g.Save();
                try
                {
                    // Measures in pixels on the adorner window's graphics; the saved state
                    // restores the page unit afterward.
                    g.PageUnit = GraphicsUnit.Pixel;
                    for (int i = 0; i < items.Length; i++)
                    {
                        // Each width is the rounded-up measured width plus 1 pixel of padding per
                        // side, so text measuring 20.3 gives 21 + 2 = 23.
                        itemWidths[i] = MeasureStringHorizontally(g, items[i]) + ItemTextPadding.Width * 2;
                        textWidth += itemWidths[i];
                    }
                }
                finally
                {
                    g.Restore(state);
                }
                return textWidth;
            }

            protected int MeasureStringHorizontally(Graphics g, string text)
            {
                if (text == null ||  g == null)
                {
                    return 0;
                }
                // Rounds up so that the text is never given less room than GDI+ measured.
                return (int)(Math.Ceiling((g.MeasureString(text, this.AdornerFont, new PointF(), this.HorizontalTextFormat)).Width));                
            }

            protected int[] GetItemWidths(int availableSpace, params string[] items)
            {
                int[] itemWidths;
                int textWidth = MeasureStringsHorizontally(out itemWidths, items);
                // Adds items.Length - 1 + FieldItemsHorzPadding, which is n + 1 pixels for n
                // items, to the summed text widths.
                int fullWidth = textWidth + (items.Length - 1 + ReportItemDesignerBase.ReportItemBaseUI.FieldItemsHorzPadding);
                if (fullWidth >= availableSpace)
                {
                    // When the text does not fit, every item gets the same share (available - (n -
                    // 1) - 2) / (n + 1). Three items with 50 pixels available give (50 - 2 - 2) /
                    // 4 = 11 each.
                    itemWidths[0] = (availableSpace - (items.Length - 1) - ReportItemDesignerBase.ReportItemBaseUI.FieldItemsHorzPadding) / (items.Length + 1);
                    if (itemWidths[0] == 0)
                    {
                        // A share that rounds to zero is raised to FieldItemsHorzPadding (2
                        // pixels); for example, 3 items with 3 pixels available give (3 - 4) / 4 =
                        // 0 in integer division, which becomes 2.
                        itemWidths[0] = FieldItemsHorzPadding;
                    }
                    for (int i = 1; i < itemWidths.Length; i++)
                    {
                        itemWidths[i] = itemWidths[0];
                    }
                }
                return itemWidths;
            }

            /// <summary>
            /// Interface used to select underlying object at given point. Used for labels and fields.
            /// </summary>
            protected interface IObjectSelector
            {
                /// <summary>
                /// Selects the appropriate object underneath given point.
                /// </summary>
                /// <param name="point">Point which helps to determine what to select.</param>
                void SelectObjectAtPoint(Point point);
            }
            #endregion

            #region Abstract Methods

            /// <summary>
            /// Notification that adorner with this UI has been removed from behavior service.
            /// </summary>
            protected abstract void OnRemoveDataAdorner();

            #endregion

            #region Dispose
            public void Dispose()
            {
                this.Dispose(true);
                GC.SuppressFinalize(this);
            }


            /// <summary>
            /// The isDisposed flag makes repeated calls do nothing. With disposing false, the
            /// object is only marked as disposed and no managed objects are touched.
            /// </summary>
            protected virtual void Dispose(bool disposing)
            {
                if (isDisposed)
                {
                    return;
                }
                if (disposing)
                {
                    if (_designer != null)
                    {
                        // Removed directly, without calling OnRemoveDataAdorner or invalidating
                        // the screen.
                        _designer.BehaviorService.Adorners.Remove(Adorner);
                    }
                    DetachEvents();
                    // Each object that a getter created is disposed and its field reset to null;
                    // objects that were never requested are skipped.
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
                    if (textFormat != null)
                    {
                        textFormat.Dispose();
                        textFormat = null;
                    }
                    if (horizonatlTextFormat != null)
                    {
                        horizonatlTextFormat.Dispose();
                        horizonatlTextFormat = null;
                    }
                }

                isDisposed = true;
            }
            #endregion
        }
    }
}
