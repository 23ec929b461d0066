namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// IGradientLegendTick.
    /// </summary>
    public class _GradientLegendTick
    {
        private readonly string _text;
        private readonly bool _isHorizontal;
        private double _value;
        private IPoint _start;
        private IPoint _end;
        private IPoint _labelLeftBottom;
        private IPoint _labelCenter;
        private double _distance;
        private ISize _size;

        ///<summary>
        ///Constructor.
        ///</summary>
        public _GradientLegendTick(double value, string text, bool isHorizontal)
        {
            this.actualDistance = 0d;
            this.value = value;
            this._text = text;
            this._isHorizontal = isHorizontal;
        }

        /// <summary>
        /// Obtain distance.
        /// </summary>
        public double actualDistance
        {
            get
            {
                return _value;
            }

            set
            {
                _value = value;
            }
        }


        /// <summary>
        /// Obtain Start point.
        /// </summary>
        public IPoint start
        {
            get
            {
                return _start;
            }

            set
            {
                _start = value;
            }
        }


        /// <summary>
        /// Obtain end point.
        /// </summary>
        public IPoint end
        {
            get
            {
                return _end;
            }

            set
            {
                _end = value;
            }
        }


        /// <summary>
        /// Obtain Label LeftBottom point.
        /// </summary>
        public IPoint labelLeftBottom
        {
            get
            {
                return _labelLeftBottom;
            }

            set
            {
                _labelLeftBottom = value;
            }
        }


        /// <summary>
        /// Obtain Label Center point.
        /// </summary>
        public IPoint labelCenter
        {
            get
            {
                return _labelCenter;
            }

            set
            {
                _labelCenter = value;
            }
        }


        /// <summary>
        /// Obtain value.
        /// </summary>
        public double value
        {
            get
            {
                return _distance;
            }

            set
            {
                _distance = value;
            }
        }


        /// <summary>
        /// Obtain size.
        /// </summary>
        public ISize size
        {
            get
            {
                return _size;
            }

            set
            {
                _size = value;
            }
        }

        /// <summary>
        /// _measure.
        /// </summary>
        public void _measure(IRender render)
        {
            this.size = render.measureSingleLineString(_text);
        }

        /// <summary>
        /// _sumSide.
        /// </summary>
        public double _sumSide()
        {
            if (this._isHorizontal)
            {
                return this.size.width;
            }
            return this.size.height;
        }

        /// <summary>
        /// _maxSide.
        /// </summary>
        public double _maxSide()
        {
            if (this._isHorizontal)
            {
                return this.size.height;
            }
            return this.size.width;
        }

        ///<summary>
        ///Render Tick.
        ///</summary>
        public void _renderTick(IRender render)
        {
            render.drawLine(this.start.x, this.start.y, this.end.x, this.end.y, null, null);
        }

        /// <summary>
        /// Render Label.
        /// </summary>
        public void _renderLabel(IRender render)
        {
            IMatrix matrix = _MatrixUtility._buildRotateMatrix(0d, this.labelCenter);
            render.drawSingleLineString(_text, this.labelLeftBottom.x, this.labelLeftBottom.y, null, matrix);
        }
    }

}
