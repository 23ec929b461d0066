/*
 * Presents a themable label whose height follows its wrapped text. The constructor builds a
 * ControlRendering, takes alignment and font from the LabelInfo it returns, and scales a fixed top
 * offset to the current DPI. GetPreferredSize and SetBoundsCore both call
 * SizeControlBasedOffOfText, so the height becomes the measured text height plus that offset when
 * a preferred size is requested or the width changes. Painting draws the label first and then a
 * border chosen by BorderEdgeStyle and BorderEdges. GetElements exposes the text colour to a theme
 * colouring pass.
 */
using GrapeCity.ActiveReports.Viewer.Win.Theming;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls
{
    [ToolboxItem(false)]
    public class LabelEx : Label, ILayoutControl, ILayoutIndentable, IColorableControl
    {
        private readonly IServiceProvider _serviceProvider;
        private readonly ControlRendering _controlRendering;
        private readonly LabelInfo _controlInfo;
        private int _indentions;
        /// <summary>
        /// WordBreak makes the text measurement wrap at the given width, so longer text yields a
        /// taller label.
        /// </summary>
        protected TextFormatFlags TextFormat = TextFormatFlags.WordBreak;

        private const int TopTextOffsetAt96Dpi = 9;
        readonly int TopTextOffset;

        public LabelEx(IServiceProvider serviceProvider, IThemeManager themeManager = null)
        {
            _serviceProvider = serviceProvider;
            _controlRendering = new ControlRendering(serviceProvider, themeManager);
            BorderEdges = Edges.All;
            BorderEdgeStyle = EdgeStyle.None;
            // The rendering is expected to map LabelEx to a LabelInfo, whose BottomLeft alignment
            // and font are applied next.
            _controlInfo = _controlRendering.ControlInfo(typeof(LabelEx)) as LabelInfo;
            TextAlign = _controlInfo.TextAlign;
            Font = _controlInfo.Font;
            // The 96 DPI offset is scaled by the current vertical DPI once, so later height
            // calculations use the scaled value.
            this.TopTextOffset = this._controlRendering.ScaleToCurrentDpiY(TopTextOffsetAt96Dpi);

            if (themeManager != null)
            {
                themeManager.AddControl(this);
                // Removing the label from the theme manager on dispose stops it from being
                // recoloured after it is gone.
                Disposed += (sender, e) => { themeManager.RemoveControl(this); };
            }
        }

        public ControlInfo ControlInfo
        {
            get { return _controlInfo; }
        }

        public int Indentions
        {
            get { return _indentions; }
            set { _indentions = value; }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("Please use BorderEdgeStyle and BorderEdges.")]
        public override BorderStyle BorderStyle
        {
            get { return base.BorderStyle; }
            set { base.BorderStyle = value; }
        }

        public EdgeStyle BorderEdgeStyle { get; set; }
        public Edges BorderEdges { get; set; }

        /// <summary>
        /// Paint event handler.
        /// </summary>
        protected override void OnPaint(PaintEventArgs pe)
        {
            base.OnPaint(pe);

            // The border is drawn with a separate rendering that has no theme manager, after the
            // base paint so it lies on top of the text.
            var controlRendering = new ControlRendering(_serviceProvider, null);
            controlRendering.DrawBorder(
                             this,
                             pe,
                             this.BorderEdgeStyle,
                             this.BorderEdges);

        }

        /// <summary>
        /// Size calculation including auto-size resize if specified.
        /// </summary>
        public override Size GetPreferredSize(Size proposedSize)
        {
            var size = base.GetPreferredSize(proposedSize);
            // Only the height is replaced; the width from the base calculation is kept.
            var targetHeight = this.SizeControlBasedOffOfText(size.Height, size.Width);
            size.Height = targetHeight;
            return size;
        }

        private int SizeControlBasedOffOfText(int currentHeight, int width)
        {
            // With empty text the current height is kept, and no offset is added.
            if (this.Text.Length == 0) return currentHeight;
            var modifiedHeight = Convert.ToInt32(TextRenderer.MeasureText(this.Text, this.Font, new Size(width, int.MaxValue), this.TextFormat).Height);
            // For example, text measuring 30 pixels tall at 96 DPI gives a height of 30 + 9 = 39.
            return modifiedHeight + this.TopTextOffset;
        }

        protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
        {
            // Only a width change recomputes the height, and Height is added to the specified
            // bounds so the base call applies it; a change to height alone keeps the requested
            // height.
            var isWidthBeingChanged = this.Width != width;
            if (isWidthBeingChanged)
            {
                specified |= BoundsSpecified.Height;
                height = this.SizeControlBasedOffOfText(height, width);
            }
            base.SetBoundsCore(x, y, width, height, specified);
        }

        public IEnumerable<ColorableElement> GetElements()
        {
            return new ColorableElement[]
            {
                new ColorableElement
                {
                    ControlType = ControlType.Label,
                    ElementType = ElementType.Text,
                    ApplyColor = (c) => this.ForeColor = c
                }
            };
        }

        public IEnumerable<IColorableControl> GetChildControls()
        {
            return Enumerable.Empty<IColorableControl>();
        }

        public Action<IColorableControl> ReApplyColors { get; set; }
    }
}
