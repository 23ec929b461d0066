/*
 * Models an axis line as a segment between two points with a stroke width, tied to the axis view
 * passed to the constructor. Both points start null and the width starts at zero until callers set
 * them. The bounding rectangle is built only for a vertical or horizontal segment, and the shape
 * is a two-point polyline with the same width.
 */
using System.Collections.Generic;
namespace GrapeCity.DataVisualization.Chart
{
    public  class _BaseAxisLineView :_BaseView<IAxisView>, IAxisLineView{
        public _BaseAxisLineView ( IAxisView axisView):base(axisView) {
            this._width=0;
            this._startPoint=null;
            this._endPoint=null;
        }
        public  IRectangle _rectangle () {
            if(this._startPoint==null || this._endPoint==null)
            {
                return null;
            }
            // A vertical segment gets a rectangle centred on the line, so (10,0) to (10,50) with
            // width 4 gives Rect(8, 0, 4, 50).
            if(this._startPoint.x==this._endPoint.x)
            {
                return new Rect ( this._startPoint.x-this._getWidth()*0.5,TypeScript.Math.min(this._startPoint.y,this._endPoint.y),this._getWidth(),TypeScript.Math.abs(this._endPoint.y-this._startPoint.y));
            }
            // A horizontal segment gets the width as its height, centred on y.
            if(this._startPoint.y==this._endPoint.y)
            {
                return new Rect ( TypeScript.Math.min(this._startPoint.x,this._endPoint.x),this._startPoint.y-this._getWidth()*0.5,TypeScript.Math.abs(this._startPoint.x-this._endPoint.x),this._getWidth());
            }
            // Diagonal segments have no rectangle.
            return null;
        }
        public  IShape _shape () {
            // Passes start and end, in that order, with the current width.
            return new _PolylineShape ( new List<IPoint> {this._startPoint,this._endPoint}, this._getWidth());
        }
        public  IPoint _startPoint {
            get { return this._startPointValue; }
            set { this._startPointValue = value; }
        }
        public  IPoint _endPoint {
            get { return this._endPointValue; }
            set { this._endPointValue = value; }
        }
        public  double _getWidth () {
            return this._width;
        }
        public  void _setWidth ( double value) {
            this._width = value;
        }
        /// <summary>
        /// Gives back the owner view that was passed to the constructor.
        /// </summary>
        protected  IAxisView _axisView () {
            return _ownerView;
        }
        private  double _width;
        private  IPoint _startPointValue;
        private  IPoint _endPointValue;
    }
}
