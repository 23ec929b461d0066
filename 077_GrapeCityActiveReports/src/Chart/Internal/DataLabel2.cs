/*
 * Places and emits one data-point label. Draw builds a positioned text label from the font,
 * placement and external bounds, attaches the optional border line and backdrop fill, and adds it
 * to the renderer. CreateTextLabel turns the placement into a text anchor plus a unit direction.
 * It pushes the anchor point away from the data point by a distance derived from the marker and
 * text size, then pulls it back inside the external bounds when they are set. GetLabelBounds
 * reuses that same layout, so the bounds it measures match what Draw would place.
 */
using System.Drawing;
using GrapeCity.ActiveReports.Chart.Drawing;
using GrapeCity.ActiveReports.Chart.Graphics;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;

namespace GrapeCity.ActiveReports.Chart.Internal
{
    /// <summary>
    /// FormattedText - represents a label
    /// </summary>
    internal class DataLabel2 : DrawableElement
    {
        public DataLabel2()
        {
        }

        /// <summary>
        /// Gets or sets the text border's line.
        /// </summary>
        /// <value>The border's line.</value>
        public Line BorderLine
        {
            get { return borderLine; }                        
            set { borderLine = value; }
        }

        /// <summary>
        /// Gets or sets the backdrop of the label.
        /// </summary>
        /// <value>The backdrop.</value>
        public BackdropElement Backdrop
        {
            get { return backdrop; }
            set { backdrop = value; }
        }

        /// <summary>
        /// Gets or sets the text placement.
        /// </summary>
        /// <value>The text placement.</value>
        public Alignment Placement
        {
            get { return placement; }
            set { placement = value; }
        }

        /// <summary>
        /// Gets or sets the font.
        /// </summary>
        /// <value>The font.</value>
        public LabelFont Font
        {
            get { return font; }
            set { font = value; }
        }

        /// <summary>
        /// Gets or sets the text format.
        /// </summary>
        /// <value>The text format.</value>
        public string Format
        {
            get { return format; }
            set { format = value; }
        }

        /// <summary>
        /// When non-empty, CreateTextLabel keeps the label's far edge inside this rectangle.
        /// </summary>
        public RectangleF ExternalBounds
        {
            get { return externalBounds; }
            set { externalBounds = value; }
        }

        /// <summary>
        /// Draws a label with the specified text, position and size of an internal marker.
        /// </summary>
        /// <param name="device">A device.</param>
        /// <param name="point">The point.</param>
        /// <param name="labelText">The label text.</param>
        /// <param name="markerSize">The size of an internal marker that used when internal layout is needed ("Auto" placement).</param>
        public void Draw(ProjectionRenderer device, PointF point, string labelText, float markerSize)
        {
            // The anti-alias mode set here is reset at the end of the method. Empty or null text,
            // or a null font, adds no label but still reaches that reset.
            device.SetAntiAliasMode(antiAliasMode);
            if (!string.IsNullOrEmpty(labelText))
            {
                if (font != null)
                {
                    RectangleF textRect;
                    var textElement = CreateTextLabel(device, this, point, labelText, markerSize, ExternalBounds, out textRect);

                    if (borderLine != null)
                        textElement.BoundLineStyle = borderLine;
                    if (backdrop != null)
                    {
                        // This mutates the backdrop object held by the label, fitting its fill to
                        // the measured text rectangle on every draw.
                        backdrop.GraphicsBackdrop.FitToRectangle(textRect);
                        textElement.BoundFillStyle = backdrop.GraphicsBackdrop;
                    }

                    device.AddItem(textElement);
                }
            }
            device.ResetAntiAliasMode(antiAliasMode);
        }

        /// <summary>
        /// The TextLabel is measured at the unmoved data point, and only then is its anchor point
        /// shifted, so labelRect describes the label before the shift.
        /// </summary>
        private static TextLabel CreateTextLabel(ProjectionRenderer device, DataLabel2 label, PointF point, string labelText, float markerSize, RectangleF extBounds, out RectangleF labelRect)
        {
            TextStyle xstyle = label.font.ToGraphicsTextStyle();

            int offsetX, offsetY;
            TextAnchor anchor;

            GetPlacementLayout(label.Placement, out anchor, out offsetX, out offsetY);

            // On a left-handed device the text is treated as rotated. The X and Y direction signs
            // swap here, and below the measured width and height swap roles as well.
            bool rotatedText = device.LeftHandWorld;
            if (rotatedText)
            {
                int tmpTemp = offsetX;
                offsetX = offsetY;
                offsetY = tmpTemp;
            }

            xstyle.Anchor = anchor;

            TextLabel xText = new TextLabel( xstyle, point, labelText );

            labelRect = GeometryHelper.GetBoundingRectangle(device.TransformLabel(xText, false));

            SizeF textSize = new SizeF(rotatedText ? labelRect.Height : labelRect.Width, rotatedText ? labelRect.Width : labelRect.Height);
            
            // The distance from the point is the larger of 0.6 times the marker size and 0.3 times
            // the text height. Example: marker 10 and text height 12 give max(6, 3.6) = 6, so Top
            // placement (offsetY 1) moves the anchor by +6 in Y.
            float offset = (float)System.Math.Max(0.6 * markerSize, 0.3 * labelRect.Height);

            PointF textPoint = new PointF( point.X + offset * offsetX, point.Y + offset * offsetY);

            // An empty external rectangle turns clamping off. Otherwise the text's far edge along
            // each signed direction (anchor plus size times sign) is kept inside the bounds.
            // Example: Right 100, anchor X 95, width 20 and offsetX 1 give 115, which is past 100,
            // so X becomes 80. With a zero sign the test checks only the anchor itself.
            if(!extBounds.IsEmpty)
            {
                if(extBounds.Right < textPoint.X + textSize.Width * offsetX)
                    textPoint.X = extBounds.Right - textSize.Width * offsetX;
                else if(extBounds.Left > textPoint.X + textSize.Width * offsetX)
                    textPoint.X = extBounds.Left - textSize.Width * offsetX;
                
                if(extBounds.Bottom < textPoint.Y + textSize.Height * offsetY)
                    textPoint.Y = extBounds.Bottom - textSize.Height * offsetY;
                else if(extBounds.Top > textPoint.Y + textSize.Height * offsetY)
                    textPoint.Y = extBounds.Top - textSize.Height * offsetY;
            }

            xText.AnchorPoint = textPoint;
            
            return xText;
        }

        /// <summary>
        /// Uses the point's own marker when it has one, otherwise the series marker. The label text
        /// is formatted through the series layer and laid out just as Draw does. The final
        /// transform passes true, where the measuring step inside CreateTextLabel passes false.
        /// </summary>
        internal static RectangleF GetLabelBounds(ProjectionRenderer device, int arg_pointIndex, PointF arg_center, ChartSeries2 arg_series, RectangleF arg_extBounds)
        {
            SeriesMarker point_marker = arg_series.Point[arg_pointIndex].Marker ?? arg_series.Marker;
            DataLabel2 label = point_marker.Label;
            string labelText = arg_series.Layer.GetLabelText(arg_series, arg_pointIndex, label.Format);

            RectangleF textRect;
            var textElement = CreateTextLabel(device, label, arg_center, labelText, point_marker.Size, arg_extBounds, out textRect);

            return GeometryHelper.GetBoundingRectangle(device.TransformLabel(textElement, true));
        }

        /// <summary>
        /// Maps a placement to the text anchor on the side that faces the point, plus unit signs
        /// for the shift direction. Example: Top anchors the text at its BottomMiddle and shifts it
        /// with offsetY = +1.
        /// </summary>
        private static void GetPlacementLayout(Alignment placement, out TextAnchor anchor, out int offsetX, out int offsetY)
        {
            offsetX = offsetY = 0;

            switch (placement)
            {
                case Alignment.Top:
                    anchor = TextAnchor.BottomMiddle;
                    offsetY = 1;
                    break;
                case Alignment.TopRight:
                    anchor = TextAnchor.BottomLeft;
                    offsetX = offsetY = 1;
                    break;
                case Alignment.TopLeft:
                    anchor = TextAnchor.BottomRight;
                    offsetX = -1;
                    offsetY = 1;
                    break;
                case Alignment.Center:
                    anchor = TextAnchor.Center;
                    break;
                case Alignment.Right:
                    anchor = TextAnchor.MiddleLeft;
                    offsetX = 1;
                    break;
                case Alignment.Left:
                    anchor = TextAnchor.MiddleRight;
                    offsetX = -1;
                    break;
                case Alignment.Bottom:
                    anchor = TextAnchor.TopMiddle;
                    offsetY = -1;
                    break;
                case Alignment.BottomRight:
                    anchor = TextAnchor.TopLeft;
                    offsetX = 1;
                    offsetY = -1;
                    break;
                case Alignment.BottomLeft:
                    anchor = TextAnchor.TopRight;
                    offsetX = -1;
                    offsetY = -1;
                    break;
                // Auto leaves both signs at zero. The label is then anchored by its bottom middle
                // exactly at the point with no shift, and the clamp checks only the anchor.
                case Alignment.Auto:
                    anchor = TextAnchor.BottomMiddle;
                    break;
                default:
                    // Any value outside the listed placements throws rather than falling back to a
                    // default layout.
                    throw new System.InvalidOperationException("invalid LabelPlacement value");
            }
        }

        private Line borderLine;
        private BackdropElement backdrop;
        private Alignment placement;
        /// <summary>
        /// Starts as a new LabelFont, so Draw emits labels unless Font is set to null.
        /// </summary>
        LabelFont font = new LabelFont();
        private string format = string.Empty;
        /// <summary>
        /// Empty by default, which leaves CreateTextLabel's clamping off.
        /// </summary>
        private RectangleF externalBounds = RectangleF.Empty;
    }
}
