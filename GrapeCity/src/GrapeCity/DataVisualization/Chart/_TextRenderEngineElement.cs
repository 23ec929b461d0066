/*
 * Defines drawable text elements and a simple polyline holder for the chart render engine. A text
 * element copies its string, its anchor point and the text-related values of a style when it is
 * built, so later changes to that style object do not reach it. Its own style properties stay
 * settable. Drawing pushes those values onto the render engine's current text state and then
 * renders the string with the element's clipping and transform. The polyline keeps the two
 * coordinate lists it is given.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Chart
{
    public class _TextRenderEngineElement : _RenderEngineElement, ITextRenderEngineElement
    {
        public _TextRenderEngineElement(
            IRenderEngineElementParent parent,
            string s,
            double x, double y,
            IStyle style,
            IRegion clipping,
            IMatrix transform) : base(parent, clipping, transform)
        {
            this.Text = s;
            this.X = x;
            this.Y = y;

            // Reads style directly, so style must not be null. The values captured here are the
            // ones draw applies later.
            this.fontFamily = style.fontFamily;
            this.fontSize = style.fontSize;
            this.fontWeight = style.fontWeight;
            this.fontStyle = style.fontStyle;
            this.textOpacity = style.textOpacity;
            this.textFill = style.textFill;
            this.textOverline = style.textOverline;
            this.textLineThrough = style.textLineThrough;
            this.textUnderline = style.textUnderline;
            this.textWritingMode = style.textWritingMode;


        }

        public string Text { get ;  private set; }

        public double X { get ; private set; }


        public double Y { get; private set; }


        public double? textOpacity { get; set; }


        public string textFill { get; set; }


        public string fontFamily { get; set; }



        public string fontSize { get; set; }


        public string fontWeight { get; set; }



        public FontStyle? fontStyle { get; set; }


        public bool? textOverline { get; set; }


        public bool? textLineThrough { get; set; }



        public bool? textUnderline { get; set; }


        public TextWritingMode? textWritingMode { get; set; }





        /// <summary>
        /// Engine text state is assigned before renderString, so the string is drawn with this
        /// element's settings. Null values are passed through unchanged.
        /// </summary>
        public override void draw(IRenderEngineApi renderEngine)
        {
            renderEngine.fontFamily = this.fontFamily;
            renderEngine.fontSize = this.fontSize;
            renderEngine.fontWeight = this.fontWeight;
            renderEngine.fontStyle = this.fontStyle;
            renderEngine.textOpacity = this.textOpacity;
            renderEngine.textFill = this.textFill;

            renderEngine.textOverline = this.textOverline;
            renderEngine.textLineThrough = this.textLineThrough;
            renderEngine.textUnderline = this.textUnderline;

            renderEngine.textWritingMode = this.textWritingMode;

            renderEngine.renderString(
               this.Text,
               this.X,
               this.Y,
               this.clipping, this.transform);
        }

    }

    public class _Polyline : IPolyline
    {
        public _Polyline(List<double> xs, List<double> ys)
        {
            // Both lists are stored by reference, so changes the caller makes afterwards show
            // through.
            this.InterpolatedXs = xs;
            this.InterpolatedYs = ys;
        }

        public List<double> InterpolatedXs { get; private set; }


        public List<double> InterpolatedYs { get; private set; }
    }
}
