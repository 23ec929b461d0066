/*
 * Draws a scaled thumbnail of a report page inside a Windows Forms control, showing a drop shadow,
 * a shaded gutter, rows of text-like lines within the margins and crop marks at the margin
 * corners. The properties keep page size, gutter and margins in inches, plus orientation and
 * mirror flags, in the fields, and each change invalidates the control. OnPaint then reads those
 * fields, fits the page into the client area and calls PaintAPage once, or twice side by side for
 * mirrored margins. PaintAPage turns inches into preview pixels as inches × Graphics DPI × ratio
 * and uses DrawCropMark and RestrictRect for the corner marks. Gutter validation reads the current
 * PageWidth and Margins, so those should be assigned before Gutter.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.ComponentModel;

using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.Design.ArDesigner.Dialogs;

using GrapeCity.ActiveReports.Document;


namespace GrapeCity.ActiveReports.Design.ArDesigner.Dialogs
{
    /// <summary>
    /// Control representing mini page preview
    /// </summary>
    internal partial class MiniPagePreview : Control
    {
        // The page state fields, as MiniPagePreviewControl holds them (this class's field piece is in no file).
        private float m_pageWidth;
        private float m_pageHeight;
        private float m_gutter;
        private bool m_isMirrorMargins;
        private bool m_isLandscape;
        /// <summary>
        /// Stays null until the Margins getter is first read, which then fills it with one-inch
        /// margins on every side.
        /// </summary>
        private GrapeCity.ActiveReports.Document.Section.Margins m_margins;

        /// <summary>
        /// The side of the page on which the gutter is drawn.
        /// </summary>
        protected enum GutterDirection
        {
            Left,
            Right,
        }

        /// <summary>
        /// Constructor setting control style.
        /// </summary>
        public MiniPagePreview()
            : base()
        {
            
            // With UserPaint, AllPaintingInWmPaint and DoubleBuffer, OnPaint draws the whole
            // control off-screen with no separate background erase, which avoids flicker;
            // ResizeRedraw repaints on every resize because the page scale depends on the client
            // size.
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
        }
        #region Properties
        /// <summary>
        /// Gets or sets the width, in inches, of the page of the document being previewed
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public float PageWidth
        {
            get { return m_pageWidth; }
            set
            {
                // An unchanged value returns here, so it is neither validated nor repainted.
                if (m_pageWidth != value)
                {
                    // Zero passes this check, and OnPaint then draws only the background.
                    if (value < 0.0f)
                    {
                        throw new ApplicationException(GrapeCity.ActiveReports.Design.Resources.CommonResources.MiniPagePreviewPageWidthError);
                    }
                    m_pageWidth = value;
                    // Queues a repaint so OnPaint rescales the page with the new value.
                    this.Invalidate();
                }
            }
        }
        /// <summary>
        /// Gets or sets the height, in inches, of the page of the document being previewed
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public float PageHeight
        {
            get { return m_pageHeight; }
            set
            {
                if (m_pageHeight != value)
                {
                    if (value < 0.0f)
                    {
                        throw new ApplicationException(GrapeCity.ActiveReports.Design.Resources.CommonResources.MiniPagePreviewPageHeightError); 
                    }
                    m_pageHeight = value;
                    this.Invalidate();
                }
            }
        }
        /// <summary>
        /// Gets or sets the gutter, in inches, of the page of the document being previewed
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public float Gutter
        {
            get { return m_gutter; }
            set
            {
                if (m_gutter != value)
                {
                    if (value < 0.0f)
                    {
                        throw new ApplicationException(GrapeCity.ActiveReports.Design.Resources.CommonResources.MiniPagePreviewGutterError);
                    }
                    // The bound comes from MaxGutter, which reads the current PageWidth and
                    // Margins, so whether a gutter is accepted depends on what was set before it.
                    if (value > MaxGutter)
                    {
                        throw new ApplicationException(GrapeCity.ActiveReports.Design.Resources.CommonResources.MiniPagePreviewGutterError2);
                    }
                    m_gutter = value;
                    this.Invalidate();
                }
            }
        }
        /// <summary>
        /// The maximum gutter that can be set
        /// </summary>
        internal float MaxGutter
        {
            // Width left between the side margins; for example an 8.5-inch page with the default
            // one-inch margins gives 6.5. Reading Margins here creates those defaults if none were
            // set. The result goes negative when the margins exceed the width, and then every
            // positive gutter is rejected.
            get { return m_pageWidth - this.Margins.Left - this.Margins.Right; }
        }
        /// <summary>
        /// Gets or sets the orientation of the page.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public bool Landscape
        {
            get { return m_isLandscape; }
            set
            {
                // The fields always keep the portrait measurements; OnPaint swaps width and height
                // at draw time when this is true.
                if (m_isLandscape != value)
                {
                    m_isLandscape = value;
                    this.Invalidate();
                }
            }
        }

        /// <summary>
        /// Gets or sets the value indicating whether facing pages margins are mirrored.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public bool MirrorMargins
        {
            get { return m_isMirrorMargins; }
            set
            {
                // When true, OnPaint draws two facing pages with their gutters on the inner edges.
                if (m_isMirrorMargins != value)
                {
                    m_isMirrorMargins = value;
                    this.Invalidate();
                }
            }
        }

        /// <summary>
        /// Gets or sets the page margins.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public GrapeCity.ActiveReports.Document.Section.Margins Margins
        {
            get 
            {
                if (m_margins == null)
                {
                    // Created once and kept, so later reads return the same object.
                    m_margins = new GrapeCity.ActiveReports.Document.Section.Margins(1.0f, 1.0f, 1.0f, 1.0f);
                }
                return m_margins; 
            }
            set 
            { 
                // There is no equality check, so any assignment repaints; a null value is replaced
                // by the defaults at the next read.
                m_margins = value; 
                this.Invalidate();
            }
        }
        #endregion
        #region Drawing
        /// <summary>
        /// Restricts rectangle <paramref name="a" /> within the rectangle
        /// <paramref name="b" />
        /// </summary>
        /// <param name="a">rectangle being restricted</param>
        /// <param name="b">new boundaries</param>
        protected static void RestrictRect(ref RectangleF a, RectangleF b)
        {
            // The left and top edges are pulled in first, so the right and bottom trims are
            // measured from the adjusted position. For example, with b spanning X 0 to 100 and a
            // starting at 94 with width 9, the right edge 103 exceeds 100, so the width becomes 6.
            if (a.X < b.X)
            {
                a.X = b.X;
            }
            if (a.Right > b.Right)
            {
                a.Width = b.Right - a.X;
            }
            if (a.Y < b.Y)
            {
                a.Y = b.Y;
            }
            if (a.Bottom > b.Bottom)
            {
                a.Height = b.Bottom - a.Y;
            }
        }
        /// <summary>
        /// Draws little lines that show where page boundaries are
        /// </summary>
        protected static void DrawCropMark(Graphics g, RectangleF bounds, float x, float y, Brush brush)
        {
            // A 9 px horizontal bar centred on x (x-4 to x+4) and a 9 px vertical bar centred on y
            // form a plus sign. Each bar is clipped to bounds so that marks near the page edge
            // stay on the page.
            RectangleF r = RectangleF.Empty;
            r.X = x - 4.0f;
            r.Y = y;
            r.Width = 9.0f;
            r.Height = 1.0f;
            RestrictRect(ref r, bounds);
            g.FillRectangle(brush, r);
            r.X = x;
            r.Y = y - 4.0f;
            r.Width = 1.0f;
            r.Height = 9.0f;
            RestrictRect(ref r, bounds);
            g.FillRectangle(brush, r);
        }

        /// <summary>
        /// Draws a page on the <paramref name="g">Graphics</paramref>
        /// </summary>
        /// <param name="g">The <see cref="Graphics">Graphics</see> to draw a page on.</param>
        /// <param name="pageBounds">Page bounds.</param>
        /// <param name="ratio">Page-to-preview ratio.</param>
        /// <param name="gutterDirection">The gutter direction.</param>
        protected void PaintAPage(Graphics g, RectangleF pageBounds, float ratio, GutterDirection gutterDirection)
        {
            try
            {
                RectangleF marginBounds = RectangleF.Empty;
                //draw page
                g.FillRectangle(Brushes.White, pageBounds);
                g.DrawRectangle(SystemPens.ControlDark, pageBounds.X, pageBounds.Y, pageBounds.Width, pageBounds.Height);
                //draw strikes
                RectangleF rect = pageBounds;
                rect.X = rect.Right;
                rect.Width = 2;
                g.FillRectangle(SystemBrushes.ControlDarkDark, rect);
                rect = pageBounds;
                rect.Y = rect.Bottom;
                rect.Width += 2;
                rect.Height = 2;
                g.FillRectangle(SystemBrushes.ControlDarkDark, rect);
                //calculating margins
                marginBounds = pageBounds;
                //gutter highlighting
                if (m_gutter > 0)
                {
                    // Inches become device pixels through DPI, then preview pixels through ratio;
                    // for example a 0.5-inch gutter at 96 DPI with ratio 0.1856 is about 8.9 px.
                    float gutter = m_gutter * g.DpiX * ratio;
                    RectangleF gutterBounds = pageBounds;
                    switch (gutterDirection)
                    {
                        // With a left gutter the text area shifts right and narrows; with a right
                        // gutter it only narrows, since the strip sits at the right edge.
                        case MiniPagePreview.GutterDirection.Left:
                            gutterBounds.Width = gutter;
                            marginBounds.X += gutter;
                            marginBounds.Width -= gutter;
                            break;
                        case MiniPagePreview.GutterDirection.Right:
                            gutterBounds.X = gutterBounds.Right - gutter;
                            gutterBounds.Width = gutter;
                            marginBounds.Width -= gutter;
                            break;
                    }
                    g.FillRectangle(SystemBrushes.ControlDark, gutterBounds);
                }
                //margins
                float calc;
                float calc1;
                // For a page whose gutter is on the right, the right margin is laid on the left
                // side and the left margin on the right, mirroring the facing page.
                if (gutterDirection == MiniPagePreview.GutterDirection.Right)
                {
                    calc = Margins.Left * g.DpiX * ratio;
                    calc1 = this.Margins.Right * g.DpiX * ratio;
                    marginBounds.X += calc1;
                    marginBounds.Width -= (calc + calc1);
                }
                else
                {
                    marginBounds.X += Margins.Left * g.DpiX * ratio;
                    marginBounds.Width -= (Margins.Right * g.DpiX * ratio + Margins.Left * g.DpiX * ratio);
                }

                // Vertical margins use DpiY, since they run along the page height.
                calc = Margins.Top * g.DpiY * ratio;
                marginBounds.Y += calc;
                marginBounds.Height -= (Margins.Bottom * g.DpiY * ratio + calc);
                //draw lines
                if (marginBounds.Right > marginBounds.Left)
                {
                    float rndLen = marginBounds.Width;
                    float len;
                    // Each group uses 19 px of height: four 1 px lines spaced 4 px apart, then 3
                    // px more. The group count is the height divided by 19 and truncated, so a 100
                    // px text area gives 5 groups.
                    int linesCount = (int) (marginBounds.Height/19), y = (int) marginBounds.Top;
                    RectangleF line;
                    for (int i = 0; i < linesCount; i++)
                    {
                        //indented line
                        line = marginBounds;
                        // The first line of each group is indented 4 px on the left, like the
                        // start of a paragraph.
                        line.Y = y + 2;
                        line.Height = 1;
                        line.X += 4;
                        line.Width -= 4;
                        g.FillRectangle(Brushes.Black, line);
                        y += 4;
                        //black line 1
                        line.Y += 4;
                        // The next two lines span the full text width: X returns to the margin and
                        // the width regains the 4 px.
                        line.X = marginBounds.X;
                        line.Width += 4;
                        g.FillRectangle(Brushes.Black, line);
                        y += 4;
                        //black line 2
                        line.Y += 4;
                        g.FillRectangle(Brushes.Black, line);
                        y += 4;
                        //black line 3
                        line.Y += 4;
                        // The last line is short, a third of the width capped at 20 px, like the
                        // end of a paragraph.
                        line.Width = Math.Min((float) (marginBounds.Width/3), 20);
                        g.FillRectangle(Brushes.Black, line);
                        y += 4;
                        y += 3;
                    }
                    // Marks go at the four corners of the text area and are clipped to the page
                    // rectangle.
                    DrawCropMark(g, pageBounds, marginBounds.Left, marginBounds.Top, SystemBrushes.ControlDark);
                    DrawCropMark(g, pageBounds, marginBounds.Right, marginBounds.Top, SystemBrushes.ControlDark);
                    DrawCropMark(g, pageBounds, marginBounds.Left, marginBounds.Bottom, SystemBrushes.ControlDark);
                    DrawCropMark(g, pageBounds, marginBounds.Right, marginBounds.Bottom, SystemBrushes.ControlDark);
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion

        /// <summary>
        /// Paints the page preview.
        /// </summary>
        /// <param name="pe"></param>
        protected override void OnPaint(PaintEventArgs pe)
        {
            try
            {
                base.OnPaint(pe);
                // The background is cleared before any early return, so an empty page still shows
                // the control colour.
                pe.Graphics.FillRectangle(SystemBrushes.Control, ClientRectangle);
                // Returning here keeps the ratio divisions below from running with a zero page or
                // client size.
                if (ClientRectangle.Height == 0 || ClientRectangle.Width == 0 || 0f == m_pageWidth || 0f == m_pageHeight)
                {
                    return;
                }
                SizeF pageSize;
                float ratio;
                // Page size in device pixels; in landscape the inch values swap, so the drawn
                // width comes from the page height.
                if (Landscape)
                {
                    pageSize = new SizeF(m_pageHeight * pe.Graphics.DpiX, m_pageWidth * pe.Graphics.DpiY);
                }
                else
                {
                    pageSize = new SizeF(m_pageWidth * pe.Graphics.DpiX, m_pageHeight * pe.Graphics.DpiY);
                }
                RectangleF clientRect = ClientRectangle;
                // Keeps a 2 px border free, which leaves room for the 2 px shadow.
                clientRect.Inflate(-2, -2);
                RectangleF pageRect = RectangleF.Empty;
                // Each half is clientRect.Width/2 - 4 wide, which leaves an 8 px gap. The left
                // page has its gutter on the right and the right page has it on the left.
                if (MirrorMargins)
                {
                    RectangleF r = clientRect;
                    r.Width = clientRect.Width / 2 - 4;
                    // The smaller scale factor lets the whole page fit. For example, a letter page
                    // of 816×1056 px at 96 DPI in a 196×196 area gives 0.1856 for height against
                    // 0.2402 for width, so the height limits the size.
                    if (r.Height / pageSize.Height < r.Width / pageSize.Width)
                    {
                        ratio = r.Height / pageSize.Height;
                    }
                    else
                    {
                        ratio = r.Width / pageSize.Width;
                    }
                    float pageWidth = pageSize.Width * ratio, pageHeight = pageSize.Height * ratio;
                    // Centres the page within the left half.
                    pageRect.X = (r.Width - pageWidth) / 2;
                    pageRect.Width = pageWidth;
                    pageRect.Y = (r.Height - pageHeight) / 2;
                    pageRect.Height = pageHeight;
                    PaintAPage(pe.Graphics, pageRect, ratio, GutterDirection.Right);
                    r = clientRect;
                    // The right half starts 4 px past the centre line.
                    r.X = clientRect.X + clientRect.Width / 2 + 4;
                    r.Width = clientRect.Width / 2 - 4;
                    if (r.Height / pageSize.Height < r.Width / pageSize.Width)
                    {
                        ratio = r.Height / pageSize.Height;
                    }
                    else
                    {
                        ratio = r.Width / pageSize.Width;
                    }
                    pageWidth = pageSize.Width * ratio;
                    pageHeight = pageSize.Height * ratio;
                    pageRect.X = r.X + (r.Width - pageWidth) / 2;
                    pageRect.Width = pageWidth;
                    pageRect.Y = (r.Height - pageHeight) / 2;
                    pageRect.Height = pageHeight;
                    PaintAPage(pe.Graphics, pageRect, ratio, GutterDirection.Left);
                }
                else
                {
                    // Same fit as a mirrored half, over the whole area; in the letter example the
                    // page becomes about 151×196 px and its X is about (196-151)/2 ≈ 22.
                    if (clientRect.Height / pageSize.Height < clientRect.Width / pageSize.Width)
                    {
                        ratio = clientRect.Height / pageSize.Height;
                    }
                    else
                    {
                        ratio = clientRect.Width / pageSize.Width;
                    }
                    float pageWidth;
                    float pageHeight;
                    pageHeight = pageSize.Height * ratio;
                    pageWidth = pageSize.Width * ratio;

                    // These further checks keep the scaled page inside the client rectangle on
                    // each axis, recomputing ratio from whichever side is bounded.
                    if (pageWidth > clientRect.Width)
                    {
                        ratio = clientRect.Width/pageSize.Width;
                        pageWidth = clientRect.Width;
                        pageHeight = pageSize.Height*ratio;
                    }
                    if (pageHeight > clientRect.Height)
                    {
                        ratio = clientRect.Height/pageSize.Height;
                        pageHeight = clientRect.Height;
                        pageWidth = pageSize.Width*ratio;
                    }
                    pageRect.X = (clientRect.Width - pageWidth) / 2;
                    pageRect.Width = pageWidth;
                    pageRect.Y = (clientRect.Height - pageHeight) / 2;
                    pageRect.Height = pageHeight;
                    //draw the page
                    PaintAPage(pe.Graphics, pageRect, ratio, GutterDirection.Left);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
