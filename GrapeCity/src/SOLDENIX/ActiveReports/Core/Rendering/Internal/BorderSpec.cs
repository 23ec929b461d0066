using System.Drawing;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers;
using PageReportModel = GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal class BorderSpec
    {
        private BorderType position;
        private float width;
        private PageReportModel.BorderDrawingStyle style;
        private Color color;
        private SizeF radius;
        private PointF from;
        private PointF to;
        public BorderType Position
        {
            get { return this.position; }
            set { this.position = value; }
        }
        
        public float Width
        {
            get { return this.width; }
            set { this.width = value; }
        }

        public PageReportModel.BorderDrawingStyle Style
        {
            get { return this.style; }
            set { this.style = value; }
        }
        
        public Color Color
        {
            get { return this.color; }
            set { this.color = value; }
        }

        public SizeF Radius
        {
            get { return this.radius; }
            set { this.radius = value; }
        }

        public PointF From
        {
            get { return this.from; }
            set { this.from = value; }
        }

        public PointF To
        {
            get { return this.to; }
            set { this.to = value; }
        }

        /// <summary>
        /// Equality compares only width, style and color. Position, radius and end points are
        /// ignored. GetHashCode is not overridden to match.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is BorderSpec other)
            {
                if (this.Width == other.Width)
                {
                    if (this.Style == other.Style)
                    {
                        if (this.Color == other.Color)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }
    }
}
