/*
 * Holds a 2D transform as a rotation plus two-entry scale and skew lists, starting at identity
 * values (rotation 0, scale 1 and 1, skew 0 and 0). The constructor creates the lists; init,
 * assign and lerp then overwrite their entries in place instead of replacing the lists. clone
 * builds a fresh identity instance and fills it through assign, so the copy's lists are separate
 * from the source's. equalsWith compares all five numbers exactly.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _MatrixTransformInfo : IMatrixTransformInfo
    {
        private double _rotation;

        private List<double> _scale;

        private List<double> _skew;

        public double rotation
        {
            get
            {
                return _rotation;
            }
            set
            {
                _rotation = value;
            }
        }

        public List<double> scale
        {
            get
            {
                return _scale;
            }
            set
            {
                _scale = value;
            }
        }

        public List<double> __skew
        {
            get
            {
                return _skew;
            }
            // Only this class can replace the skew list; outside code can change its entries but
            // cannot swap the list itself.
            private set
            {
                _skew = value;
            }
        }

        public _MatrixTransformInfo()
        {
            rotation = 0.0;
            scale = new List<double>
            {
                1.0,
                1.0
            };
            __skew = new List<double>
            {
                0.0,
                0.0
            };
        }

        /// <summary>
        /// Resets to the constructor's values while reusing the existing lists.
        /// </summary>
        public virtual void init()
        {
            rotation = 0.0;
            scale.set(0, 1.0);
            scale.set(1, 1.0);
            __skew.set(0, 0.0);
            __skew.set(1, 0.0);
        }

        /// <summary>
        /// info must implement IMatrixTransformInfo, or the as-cast yields null and the first
        /// member read throws. Values are copied entry by entry, so the two objects do not share
        /// lists afterwards.
        /// </summary>
        public virtual void assign(ITransformInfo info)
        {
            var matrixTransformInfo = info as IMatrixTransformInfo;
            rotation = matrixTransformInfo.rotation;
            scale.set(0, matrixTransformInfo.scale.get(0));
            scale.set(1, matrixTransformInfo.scale.get(1));
            __skew.set(0, matrixTransformInfo.__skew.get(0));
            __skew.set(1, matrixTransformInfo.__skew.get(1));
        }

        /// <summary>
        /// Each of the five components is interpolated separately with the same t, and both
        /// arguments must implement IMatrixTransformInfo. This object may itself be start or end,
        /// because each component is read before it is written.
        /// </summary>
        public virtual void lerp(ITransformInfo start, ITransformInfo end, double t)
        {
            var matrixTransformInfo = start as IMatrixTransformInfo;
            var matrixTransformInfo2 = end as IMatrixTransformInfo;
            rotation = _LerpUtil.lerp(matrixTransformInfo.rotation, matrixTransformInfo2.rotation, t);
            scale.set(0, _LerpUtil.lerp(matrixTransformInfo.scale.get(0), matrixTransformInfo2.scale.get(0), t));
            scale.set(1, _LerpUtil.lerp(matrixTransformInfo.scale.get(1), matrixTransformInfo2.scale.get(1), t));
            __skew.set(0, _LerpUtil.lerp(matrixTransformInfo.__skew.get(0), matrixTransformInfo2.__skew.get(0), t));
            __skew.set(1, _LerpUtil.lerp(matrixTransformInfo.__skew.get(1), matrixTransformInfo2.__skew.get(1), t));
        }

        public virtual bool equalsWith(ITransformInfo other)
        {
            // The concrete class is required, so another IMatrixTransformInfo implementation
            // holding equal values still compares unequal. The checks use exact !=, so a NaN
            // rotation makes an object unequal even to itself.
            if (!(other is _MatrixTransformInfo))
            {
                return false;
            }
            var matrixTransformInfo = other as _MatrixTransformInfo;
            if (rotation != matrixTransformInfo.rotation)
            {
                return false;
            }
            if (scale.get(0) != matrixTransformInfo.scale.get(0))
            {
                return false;
            }
            if (scale.get(1) != matrixTransformInfo.scale.get(1))
            {
                return false;
            }
            if (__skew.get(0) != matrixTransformInfo.__skew.get(0))
            {
                return false;
            }
            if (__skew.get(1) != matrixTransformInfo.__skew.get(1))
            {
                return false;
            }
            return true;
        }

        public virtual ITransformInfo clone()
        {
            _MatrixTransformInfo matrixTransformInfo = new _MatrixTransformInfo();
            matrixTransformInfo.assign(this);
            return matrixTransformInfo;
        }
    }
}
