/*
 * Extends the base point attachment record with the axis-swap flag, the signed x and y placement
 * values and a radial angle in radians. The constructor passes the attach point and the four
 * direction vectors straight to the base.
 */
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _BELROVANPointAttachmenInfo : PointAttachInfo
    {
        bool _swapped;

        public bool swapped
        {
            get { return this._swapped; }
            set { this._swapped = value; }
        }

        double _xPosition;
        double _yPosition;

        public double xposition
        {
            get { return this._xPosition; }
            set { this._xPosition = value; }
        }
        public double yposition
        {
            get { return this._yPosition; }
            set { this._yPosition = value; }
        }

        /// <summary>
        /// The radial symbol agent assigns this only for horizontal labels, so otherwise it stays
        /// 0.
        /// </summary>
        private double _radialAngle;
        public double radialAngle
        {
            get { return this._radialAngle; }
            set { this._radialAngle = value; }
        }

        public _BELROVANPointAttachmenInfo(IPoint point, Vector xDir, Vector yDir, Vector xOffsetDir, Vector yOffsetDir):base(point, xDir, yDir, xOffsetDir, yOffsetDir)
        {}
    }
}
