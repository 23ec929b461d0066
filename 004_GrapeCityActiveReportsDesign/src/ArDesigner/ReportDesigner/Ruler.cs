/*
 * Paints the designer ruler and holds the state that selection trackers and other designer code
 * read and write. Colors come from two places: the ColorTheme setter, or the callbacks returned by
 * GetElements, each of which overwrites one color field. Trackers push their drag rectangle
 * through Selection, which repaints at once, and call OnRulerSelection and OnRulerSelectionHide to
 * pass it on to subscribers as RulerSelectionEventArgs. The rest of the file holds data types used
 * around the ruler: event arguments for margin and band sizing, guides and their collection, and
 * band measurements.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Toolbar;
using GrapeCity.ActiveReports.Viewer.Win.Theming;

namespace GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner
{
    internal class Ruler : Control, IColorableControl
    {
        /// <summary>
        /// An immutable span on the ruler, stored in the highlight list together with an index
        /// chosen by the caller.
        /// </summary>
        internal class HighlightRange
        {
            public readonly float Start;
            public readonly float Length;

            public HighlightRange(float start, float length)
            {
                Start = start;
                Length = length;
            }
        }

        /// <summary>
        /// Pairs of caller index and span. ShowHighlight only appends, so the same index can appear
        /// more than once until HideHighlight clears the whole list.
        /// </summary>
        protected readonly List<KeyValuePair<int, HighlightRange>> _hightlightAreas = new List<KeyValuePair<int, HighlightRange>>();
        protected Color backColor = SystemColors.Control;
        protected Color marginColor = SystemColors.AppWorkspace;
        protected Color rulerBackColor = SystemColors.ControlLightLight;
        protected Color selectionColor = SystemColors.ControlDark;
        protected Color guideColor = SystemColors.ControlDark;
        protected Color textColor = SystemColors.ControlText;
        protected ColorTheme colorTheme;
        protected bool m_bDynaSize;
        protected float m_fCorner;
        protected float m_fRange;
        protected float m_fScrollAmount;
        protected float m_fZoomFactor = 1.0F;
        /// <summary>
        /// Tick layout that the Units setter overwrites; these defaults match Inches: 8 ticks per
        /// unit, a large tick every 4, and a unit step of 1.
        /// </summary>
        protected int m_nLargeTickPerTick = 4;
        protected int m_nTicksPerUnit = 8;
        protected int m_nUnitsIncrement = 1;
        protected Units m_puUnits = Units.Inches;
        protected RulerGuides m_theVerticalGuides = new RulerGuides();
        /// <summary>
        /// The current drag rectangle in ruler client coordinates, as set by the trackers.
        /// </summary>
        private RectangleF rcSelection;

        /// <summary>
        /// Returns six entries, each pairing a control and element type with a closure that writes
        /// one color field of this instance. The closures do not invalidate, so a repaint is needed
        /// before a new color shows.
        /// </summary>
        public System.Collections.Generic.IEnumerable<ColorableElement> GetElements()
        {
            return new ColorableElement[] { new ColorableElement() { ControlType = ControlType.RULER, ElementType = ElementType.BACKGROUND, ApplyColor = color => backColor = color },
                                        new ColorableElement() { ControlType = ControlType.RULER, ElementType = ElementType.GUIDE, ApplyColor = color => guideColor = color },
                                        new ColorableElement() { ControlType = ControlType.RULER, ElementType = ElementType.TEXT, ApplyColor = color => textColor = color },
                                        new ColorableElement() { ControlType = ControlType.RULER, ElementType = ElementType.SELECTION, ApplyColor = color => selectionColor = color},
                                        new ColorableElement() { ControlType = ControlType.RULER_INNER_CONTENT, ElementType = ElementType.BACKGROUND, ApplyColor = color => rulerBackColor = color},
                                        new ColorableElement() { ControlType = ControlType.RULER_MARGIN, ElementType = ElementType.BACKGROUND, ApplyColor = color => marginColor = color}};
        }

        /// <summary>
        /// The ruler has no child controls, so theming does not go deeper from here.
        /// </summary>
        public IEnumerable<IColorableControl> GetChildControls()
        {
            return Enumerable.Empty<IColorableControl>();
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Action<IColorableControl> ReApplyColors { get; set; }

        public Ruler()
        {
            // Double buffering and painting only in WM_PAINT keep the repeated repaints from
            // Selection during a drag free of flicker; ResizeRedraw repaints the whole strip on
            // resize.
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.DoubleBuffer | ControlStyles.ResizeRedraw, true);
            Font = new Font("Tahoma", 7.0f);
        }

        [DefaultValue(typeof(ColorTheme), "Normal")]
        public ColorTheme ColorTheme
        {
            get { return colorTheme; }
            set
            {
                // Only a real change resets the colors and repaints. A theme other than Normal or
                // SystemTheme is stored, but the previous colors are kept.
                if (colorTheme != value)
                {
                    colorTheme = value;
                    switch (colorTheme)
                    {
                        case ColorTheme.Normal:
                            backColor = SystemColors.Control;
                            marginColor = SystemColors.AppWorkspace;
                            rulerBackColor = SystemColors.ControlLightLight;
                            break;
                        case ColorTheme.SystemTheme:
                            // The background gets three LightLight steps from the active caption
                            // color, and the margin gets one LightLight step followed by one Light
                            // step.
                            backColor = ControlPaint.LightLight(SystemColors.ActiveCaption);
                            backColor = ControlPaint.LightLight(backColor);
                            backColor = ControlPaint.LightLight(backColor);
                            marginColor = ControlPaint.LightLight(SystemColors.ActiveCaption);
                            marginColor = ControlPaint.Light(marginColor);
                            rulerBackColor = SystemColors.ControlLightLight;
                            break;
                    }
                    Invalidate();
                }
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public RectangleF Selection
        {
            get { return rcSelection; }
            // Invalidate followed by Update paints at once instead of waiting for the message
            // loop, so the selection keeps up with the mouse while a tracker holds capture.
            set
            {
                rcSelection = value;
                Invalidate();
                Update();
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public bool DynaSize
        {
            get
            {
                return m_bDynaSize;
            }
            set
            {
                m_bDynaSize = value;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Units Units
        {
            get
            {
                return m_puUnits;
            }
            set
            {
                // Changing units resets the tick layout: Document steps by 300 per unit, and
                // Pixels steps by the global horizontal DPI value. Any other Units value keeps the
                // previous tick settings but still repaints.
                m_puUnits = value;
                switch (m_puUnits)
                {
                    case Units.Centimeters:
                        m_nTicksPerUnit = 4;
                        m_nLargeTickPerTick = 2;
                        m_nUnitsIncrement = 1;
                        break;
                    case Units.Inches:
                        m_nTicksPerUnit = 8;
                        m_nLargeTickPerTick = 4;
                        m_nUnitsIncrement = 1;
                        break;
                    case Units.Document:
                        m_nTicksPerUnit = 8;
                        m_nLargeTickPerTick = 4;
                        m_nUnitsIncrement = 300;
                        break;
                    case Units.Pixels:
                        m_nTicksPerUnit = 8;
                        m_nLargeTickPerTick = 4;
                        m_nUnitsIncrement = (int)CalroRenamics.Globalization.Globals.dpiX;
                        break;
                }
                Invalidate();
            }
        }

        /// <summary>
        /// Corner, Range, ScrollPos and Zoom only store their value. Unlike Units and ColorTheme
        /// they do not invalidate, so a change appears on the next repaint. The trackers read
        /// Corner to keep their clamp range clear of the corner area.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public float Corner
        {
            get
            {
                return m_fCorner;
            }
            set
            {
                m_fCorner = value;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public float Range
        {
            get
            {
                return m_fRange;
            }
            set
            {
                m_fRange = value;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public float ScrollPos
        {
            get
            {
                return m_fScrollAmount;
            }
            set
            {
                m_fScrollAmount = value;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public float Zoom
        {
            get
            {
                return m_fZoomFactor;
            }
            set
            {
                m_fZoomFactor = value;
            }
        }

        public void ShowHighlight(int highlightIndex, float start, float length)
        {
            // Adds an entry rather than replacing one, so repeated calls with the same index build
            // up until HideHighlight.
            _hightlightAreas.Add(new KeyValuePair<int, HighlightRange>(highlightIndex, new HighlightRange(start, length)));
            Invalidate();
        }

        public void HideHighlight()
        {
            _hightlightAreas.Clear();
            Invalidate();
        }

        /// <summary>
        /// These are plain delegate fields rather than events, so code in this assembly can assign
        /// or invoke them directly.
        /// </summary>
        internal EventHandler<RulerSelectionEventArgs> RulerSelection;
        internal EventHandler<RulerSelectionEventArgs> RulerSelectionHide;

        internal void OnRulerSelection(Rectangle rcCurrent, Rectangle rcNew, int bandIndex)
        {
            // Copying the delegate to a local before the null check stops an unsubscribe between
            // the test and the call from causing a null invocation.
            EventHandler<RulerSelectionEventArgs> handler = RulerSelection;
            if (handler != null)
                handler(this, new RulerSelectionEventArgs(rcCurrent, rcNew, bandIndex));
        }

        internal void OnRulerSelectionHide(int bandIndex)
        {
            // The hide notification carries empty rectangles, so subscribers get only the band
            // index.
            RulerSelectionHide?.Invoke(this, new RulerSelectionEventArgs(Rectangle.Empty, Rectangle.Empty, bandIndex));
        }

        protected override void OnPaint(PaintEventArgs pe)
        {
            base.OnPaint(pe);
            // Only the background is filled here, and the brush is disposed after each paint.
            using (SolidBrush b = new SolidBrush(backColor))
            {
                pe.Graphics.FillRectangle(b, ClientRectangle);
            }
        }
    }

    internal sealed class MarginChangedEventArgs : EventArgs
    {
        private readonly MarginType MarginType;
        private readonly float Value;

        public MarginChangedEventArgs(MarginType marginType, float value)
        {
            MarginType = marginType;
            Value = value;
        }
    }

    internal sealed class SizeBandEventArgs : EventArgs
    {
        public readonly int BandIndex;
        public readonly int HitOffset;
        public readonly Point PointScreen;
        public readonly bool SizeToFit;

        public SizeBandEventArgs(int bandIndex, Point ptScreen, int hitOffset, bool sizeToFit)
        {
            BandIndex = bandIndex;
            PointScreen = ptScreen;
            SizeToFit = sizeToFit;
            HitOffset = hitOffset;
        }
    }

    internal sealed class BandSizeEndEventArgs : EventArgs
    {
        public readonly int BandIndex;
        public readonly bool DoubleClick;
        public readonly float YDiff;

        /// <summary>
        /// Leaves DoubleClick at its default of false.
        /// </summary>
        public BandSizeEndEventArgs(int bandIndex, float yDiff)
        {
            BandIndex = bandIndex;
            YDiff = yDiff;
        }

        public BandSizeEndEventArgs(int bandIndex, float yDiff, bool doubleClick)
        {
            BandIndex = bandIndex;
            YDiff = yDiff;
            DoubleClick = doubleClick;
        }
    }

    internal class Guide
    {
        public Guide()
        {
        }

        public Guide(float position)
        {
            Position = position;
        }

        public float Position { get; set; }
        public int MinZoomLevel { get; set; }
    }

    /// <summary>
    /// The indexer casts each stored entry back to Guide; both Add overloads return the new item's
    /// index in the underlying list.
    /// </summary>
    internal class RulerGuides : CollectionBase
    {
        public Guide this[int index]
        {
            get { return (Guide)List[index]; }
        }

        public int Add(Guide guide)
        {
            return List.Add(guide);
        }

        /// <summary>
        /// Wraps the position in a new Guide whose MinZoomLevel stays 0.
        /// </summary>
        public int Add(float position)
        {
            Guide guide = new Guide(position);
            return List.Add(guide);
        }
    }

    internal sealed class BandInfo
    {
        public float DynaLen { get; set; }
        public float Len { get; set; }
        public float Thickness { get; set; }
        public const int SizerGravity = 3;

        public BandInfo()
        {
        }

        public BandInfo(float thickness, float dynaLen, float len)
        {
            Thickness = thickness;
            DynaLen = dynaLen;
            Len = len;
        }
    }
}
