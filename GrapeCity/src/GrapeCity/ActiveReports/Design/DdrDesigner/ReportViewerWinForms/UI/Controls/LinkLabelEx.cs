/*
 * A link label for the designer's layout panels. It takes its font and text alignment from the
 * label settings of ControlRendering, paints a border on the chosen edges on top of the standard
 * link label drawing, and sizes its height to fit its text. GetPreferredSize and SetBoundsCore
 * both get that height from SizeControlBasedOffOfText, which measures the wrapped text at a given
 * width and adds a fixed offset.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls
{
    [ToolboxItem(false)]
    internal class LinkLabelEx : LinkLabel, ILayoutControl, ILayoutIndentable
    {
        /// <summary>
        /// OnPaint draws the border with these edges and this style; they start as all edges with
        /// style None.
        /// </summary>
        private Edges _borderEdges;
        private EdgeStyle _borderEdgeStyle;
        private IServiceProvider _serviceProvider;
        private ControlRendering _controlRendering;
        private LabelInfo _controlInfo;
        private int _indentions;
        /// <summary>
        /// Pixels added to the measured text height to get the control height.
        /// </summary>
        const int TopTextOffset = 9;

        public LinkLabelEx(IServiceProvider svc)
        {
            _serviceProvider = svc;
            _controlRendering = new ControlRendering(svc);
            _borderEdges = Edges.All;
            _borderEdgeStyle = EdgeStyle.None;
            // The settings are read from the LabelEx entry, so this link label shares the plain
            // labels' font and alignment.
            _controlInfo = _controlRendering.ControlInfo(typeof(LabelEx)) as LabelInfo;
            TextAlign = _controlInfo.TextAlign;
            Font = _controlInfo.Font;
        }

        public ControlInfo ControlInfo => _controlInfo;

        public int Indentions
        {
            get => _indentions;
            set => _indentions = value;
        }

        /// <summary>
        /// This property only passes through to the base value and is hidden from the editor; the
        /// border this control draws is set by BorderEdgeStyle and BorderEdges.
        /// </summary>
        [Obsolete("Please use BorderEdgeStyle and BorderEdges.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override BorderStyle BorderStyle
        {
            get => base.BorderStyle;
            set => base.BorderStyle = value;
        }

        public EdgeStyle BorderEdgeStyle
        {
            get => _borderEdgeStyle;
            set => _borderEdgeStyle = value;
        }

        public Edges BorderEdges
        {
            get => _borderEdges;
            set => _borderEdges = value;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // A new ControlRendering is made on each paint, and it draws the edges after the base
            // link label has painted.
            var paintHelper = new ControlRendering(_serviceProvider);
            paintHelper.DrawBorder(this, e, BorderEdgeStyle, BorderEdges);
        }

        public override Size GetPreferredSize(Size proposedSize)
        {
            var d = base.GetPreferredSize(proposedSize);
            // Only the height is replaced; the width stays the base preferred width.
            var h = SizeControlBasedOffOfText(d.Height, d.Width);
            d.Height = h;
            return d;
        }

        /// <summary>
        /// Returns the given height unchanged for empty text. Otherwise it measures the text
        /// wrapped at the width, right-to-left when RightToLeft is Yes, and adds TopTextOffset. For
        /// example, text 15.6 pixels high rounds to 16 and gives 25.
        /// </summary>
        private int SizeControlBasedOffOfText(int height, int width)
        {
            if (Text.Length == 0)
            {
                return height;
            }
            using (var textMeasuringFormat = new StringFormat())
            {
                using (var g = CreateGraphics())
                {
                    textMeasuringFormat.LineAlignment = StringAlignment.Center;
                    textMeasuringFormat.Trimming = StringTrimming.EllipsisCharacter;
                    if (RightToLeft == RightToLeft.Yes)
                    {
                        textMeasuringFormat.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
                    }

                    var textSize = g.MeasureString(Text, Font, width, textMeasuringFormat);
                    return Convert.ToInt32(textSize.Height) + TopTextOffset;
                }
            }
        }

        // that is called by vs designer
        protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
        {
            // When the width changes, the height is worked out again for the new width, and Height
            // is added to the specified bounds so the base applies it.
            if (Width != width)
            {
                // VS RAD Designer makes auto-sizing when it's needed to know actual size of the control
                specified |= BoundsSpecified.Height;
                height = SizeControlBasedOffOfText(height, width);
            }

            base.SetBoundsCore(x, y, width, height, specified);
        }
    }
}
