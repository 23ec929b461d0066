/*
 * Holds animatable layout state for an anchored element: two optional points (connection and
 * junction) plus a left/top/width/height box, layered on the matrix state kept by the base class.
 * Each of init, assign, lerp and equalsWith first delegates to the base, then handles these six
 * values, and clone builds a blank instance and fills it through assign.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _AnchoredTransformInfo : _MatrixTransformInfo
    {
        public _AnchoredTransformInfo()
        {
            this.connectionPoint = null;
            this.junctionPoint = null;
            this.left = 0d;
            this.top = 0d;
            this.width = 0d;
            this.height = 0d;
        }

        private IPoint local_connectionPoint;
        public IPoint connectionPoint
        {
            get
            {
                return this.local_connectionPoint;
            }
            set
            {
                this.local_connectionPoint = value;
            }
        }

        private IPoint local_junctionPoint;
        public IPoint junctionPoint
        {
            get
            {
                return this.local_junctionPoint;
            }
            set
            {
                this.local_junctionPoint = value;
            }
        }

        private double local_left;
        public double left
        {
            get
            {
                return this.local_left;
            }
            set
            {
                this.local_left = value;
            }
        }

        private double local_top;
        public double top
        {
            get
            {
                return this.local_top;
            }
            set
            {
                this.local_top = value;
            }
        }

        private double local_width;
        public double width
        {
            get
            {
                return this.local_width;
            }
            set
            {
                this.local_width = value;
            }
        }

        private double local_height;
        public double height
        {
            get
            {
                return this.local_height;
            }
            set
            {
                this.local_height = value;
            }
        }

        /// <summary>
        /// Shifts only the connection point, changing the stored IPoint in place; the junction
        /// point and the left/top box stay put, and a null connection point makes this a no-op.
        /// </summary>
        public void translate(double dx, double dy)
        {
            if (this.connectionPoint != null)
            {
                this.connectionPoint.x += dx;
                this.connectionPoint.y += dy;
            }
        }

        /// <summary>
        /// Lets the base reset its matrix state first, then restores the same empty-point, zero-box
        /// state the constructor sets.
        /// </summary>
        public override void init()
        {
            base.init();
            this.connectionPoint = null;
            this.junctionPoint = null;
            this.width = 0d;
            this.height = 0d;
            this.left = 0d;
            this.top = 0d;
        }

        /// <summary>
        /// Copies another instance's state into this one; info must be an _AnchoredTransformInfo,
        /// because its members are read through the cast without a check. Points are taken through
        /// clone() rather than shared by reference, and a null point stays null.
        /// </summary>
        public override void assign(ITransformInfo info)
        {
            base.assign(info);

            var me = info as _AnchoredTransformInfo;
            this.junctionPoint = me.junctionPoint == null ? null : me.junctionPoint.clone();
            this.connectionPoint = me.connectionPoint == null ? null : me.connectionPoint.clone();
            this.width = me.width;
            this.height = me.height;
            this.left = me.left;
            this.top = me.top;
        }

        /// <summary>
        /// Sets this instance to the blend of start and end at parameter t, both expected to be
        /// _AnchoredTransformInfo. The four box values are interpolated separately, while points go
        /// through _lerpIPoint, so a connection point present only on start yields null for every
        /// t.
        /// </summary>
        public override void lerp(ITransformInfo start, ITransformInfo end, double t)
        {
            base.lerp(start, end, t);
            var x0 = start as _AnchoredTransformInfo;
            var x1 = end as _AnchoredTransformInfo;

            this.connectionPoint = _lerpIPoint(x0.connectionPoint, x1.connectionPoint, t);
            this.junctionPoint = _lerpIPoint(x0.junctionPoint, x1.junctionPoint, t);
            
            this.width = _LerpUtil.lerp(x0.width, x1.width, t);
            this.height = _LerpUtil.lerp(x0.height, x1.height, t);
            this.left = _LerpUtil.lerp(x0.left, x1.left, t);
            this.top = _LerpUtil.lerp(x0.top, x1.top, t);

        }

        // Returns null when either point is null; otherwise interpolates both coordinates.
		private IPoint _lerpIPoint(IPoint a,IPoint b ,double c) {
			if (a == null) {
				return null;
			} else {
                if (b == null) {
                    return null;
                } else {
				return new Point(
                    _LerpUtil.lerp(a.x, b.x, c),
                        _LerpUtil.lerp(a.y, b.y, c));
			}
		}
		}

        /// <summary>
        /// Equal only when the base state matches, each point is null on both sides or equal by
        /// equalsWith, and the four box values match by exact ==, so 0.1 + 0.2 against 0.3 counts
        /// as unequal.
        /// </summary>
        public override bool equalsWith(ITransformInfo other)
        {
            return other is _AnchoredTransformInfo
              && base.equalsWith(other as _AnchoredTransformInfo)
              && (
                  connectionPoint == null
                  ? (other as _AnchoredTransformInfo).connectionPoint == null
                  : connectionPoint.equalsWith((other as _AnchoredTransformInfo).connectionPoint)
              )
              && (junctionPoint == null
                  ? (other as _AnchoredTransformInfo).junctionPoint == null
                  : junctionPoint.equalsWith((other as _AnchoredTransformInfo).junctionPoint)
              )  
              && width == (other as _AnchoredTransformInfo).width
              && height == (other as _AnchoredTransformInfo).height
              && left == (other as _AnchoredTransformInfo).left
              && top == (other as _AnchoredTransformInfo).top;
        }

        /// <summary>
        /// The copy gets the base state and the clones of both points through assign.
        /// </summary>
        public override ITransformInfo clone()
        {
            var info = new _AnchoredTransformInfo();
            info.assign(this);
            return info;
        }
    }
}
