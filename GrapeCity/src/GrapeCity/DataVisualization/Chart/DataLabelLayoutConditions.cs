/*
 * Each class here is an ICondition whose isValidPosition accepts or rejects a candidate placement
 * for a radial bar data label. The candidate is read from validateInformation.posInfo (rotated
 * rectangle, connection point, line points, angle), and any fixed reference is captured once in
 * the constructor. The checks cover angular bounds, sides of a vertex angle or reference label,
 * overlap with pie pieces, ordering and overlap against other labels, and the view rectangle.
 * Every check returns plain true or false, so a caller can run several conditions on the same
 * candidate.
 */
using GrapeCity.DataVisualization.TypeScript;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// ラベルの角度が期待通りであるか評価する条件
    /// </summary>
    public class GroupBoundCondition : ICondition
    {
        /// <summary>
        /// Angles are measured from this point to the label's start point, unless the two points
        /// coincide.
        /// </summary>
        private readonly IPoint _referPoint;

        /// <summary>
        /// Margin added past the boundary angle in the direction of travel. It must be strictly
        /// positive.
        /// </summary>
        private readonly double _angleStep;

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="referPoint">参照ポイント</param>
        /// <param name="angleStep">許容角度</param>
        public GroupBoundCondition(IPoint referPoint, double angleStep)
        {
            if (referPoint == null)
            {
                throw new AssertError(ErrorCode.UnexpectedNullValue, System.Array.Empty<object>());
            }
            // Zero is rejected together with negatives.
            if (angleStep <= 0d)
            {
                throw new AssertError(ErrorCode.UnexpectedNegativeValue, new object[] { angleStep });
            }

            _referPoint = referPoint;
            _angleStep = angleStep;
        }

        /// <summary>
        /// 配置条件が成立するかどうか評価する
        /// </summary>
        /// <param name="target"></param>
        /// <param name="validateInformation"></param>
        /// <returns>成立していたら true</returns>
        public bool isValidPosition(_RadialBarDataLabelViewEx target, _ValidateInformation validateInformation)
        {
            var startPoint = target._startPoint;
            var clockwise = validateInformation.clockwise;
            double angleToZero;
            // The points are compared exactly. When they coincide no direction can be derived, so
            // the label's own angle widened by half the layout angle range is used instead. For
            // example, angle 1.0 and range 0.4 give min 0.8 and max 1.2, and clockwise takes 0.8.
            if (_referPoint.x == startPoint.x && _referPoint.y == startPoint.y)
            {
                var target_angle = target.angle();
                var angle_offset = validateInformation.layoutOption.angleRange / 2;
                var min = target_angle - angle_offset;
                var max = target_angle + angle_offset;
                angleToZero = clockwise ? min : max;
            }
            else
            {
                angleToZero = LayoutHelper.__getAngleByPoints(_referPoint, startPoint);
            }
            // The boundary moves one step further in the travel direction, so only positions
            // beyond that margin pass.
            if (clockwise)
            {
                angleToZero += _angleStep;
            }
            else
            {
                angleToZero -= _angleStep;
            }
            // The sine of the difference gives the side of the boundary, modulo 2π. It is positive
            // when the candidate lies within π ahead of the boundary. For example, clockwise with
            // boundary 0.9 and candidate 1.2 gives sin(0.3) > 0, so the check is true.
            var answerSign = Math.sin(validateInformation.posInfo.angle - angleToZero);
            // A candidate exactly on the boundary, or directly opposite it, is rejected in both
            // directions.
            if (answerSign == 0d)
            {
                return false;
            }
            return clockwise == answerSign > 0d;
        }
    }
    /// <summary>
    /// ラベルの角度が頂点と同じ向きであるか評価する条件
    /// </summary>
    public class MiddleCondition : ICondition
    {
        /// <summary>
        /// Reference angle that divides the plane into two sides.
        /// </summary>
        private readonly double _angle;
        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="angle">頂点の角度</param>
        public MiddleCondition(double angle)
        {
            _angle = angle;
        }

        /// <summary>
        /// 配置条件が成立するかどうか評価する
        /// </summary>
        /// <param name="target"></param>
        /// <param name="validateInformation"></param>
        /// <returns>成立していたら true</returns>
        public bool isValidPosition(_RadialBarDataLabelViewEx target, _ValidateInformation validateInformation)
        {
            var pivotPoint = validateInformation.posInfo.connectionPoint;

            // Labels drawn without connecting lines are judged by their rectangle center rather
            // than the connection point.
            if (!target.needConnectingLines())
            {
                pivotPoint = validateInformation.posInfo.rotatedRectangle.center;
            }

            // True when the candidate direction and the label's own angle fall on the same side of
            // the reference angle. A sine of exactly zero counts as the negative side.
            return
                Math.sin(LayoutHelper.__getAngleByPoints(pivotPoint, validateInformation.pieCenter) - _angle) > 0 ==
                Math.sin(target.angle() - _angle) > 0;
        }
    }

    /// <summary>
    /// ラベルの角度が基準ラベルと同じ向きであるか評価する条件
    /// </summary>
    public class MiddleLabelCondition : ICondition
    {
        /// <summary>
        /// The reference label is held by reference, and its current state is read on every
        /// evaluation.
        /// </summary>
        private readonly _RadialBarDataLabelViewEx _label;
        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="label">基準ラベル</param>
        public MiddleLabelCondition(_RadialBarDataLabelViewEx label)
        {
            _label = label;
        }

        /// <summary>
        /// 配置条件が成立するかどうか評価する
        /// </summary>
        /// <param name="target"></param>
        /// <param name="validateInformation"></param>
        /// <returns>成立していたら true</returns>
        public bool isValidPosition(_RadialBarDataLabelViewEx target, _ValidateInformation validateInformation)
        {
            var needConnectingLines = target.needConnectingLines();
            var info = validateInformation.posInfo;
            var pivotPointLabel = validateInformation.pieCenter;
            var pivotPointTarget = needConnectingLines ? info.connectionPoint : info.rotatedRectangle.center;

            var angleTarget = LayoutHelper.__getAngleByPoints(pivotPointTarget, pivotPointLabel);
            // The reference label supplies its own angle measured against the pie center.
            var angleLabel = _label._getAngleForCheckOrder(pivotPointLabel);

            // The side test runs first, so the overlap test below runs only for candidates on the
            // correct side.
            if (Math.sin(angleTarget - angleLabel) > 0 != Math.sin(target.angle() - _label.angle()) > 0)
            {
                return false;
            }

            // Even on the correct side, the candidate fails if its rectangle or connecting lines
            // touch the reference label. The target's line width is passed into that test.
            return !_label._intersectsWithRotatedRectangleAndLines(info.rotatedRectangle, info.linePoints, target.connectingLineWidth());
        }
    }

    /// <summary>
    /// ラベルが扇形と重ならないか評価する条件
    /// </summary>
    public class OffsetCondition : ICondition
    {
        /// <summary>
        /// 配置条件が成立するかどうか評価する
        /// </summary>
        /// <param name="target"></param>
        /// <param name="validateInformation"></param>
        /// <returns>成立していたら true</returns>
        public bool isValidPosition(_RadialBarDataLabelViewEx target, _ValidateInformation validateInformation)
        {
            // The target's offset is passed along, so the pie-piece overlap test uses the label's
            // current offset.
            return !target._isIntersectWithPiePieces(
                validateInformation.pieCenter,
                validateInformation.posInfo.rotatedRectangle,
                target.offset());
        }
    }
  
    /// <summary>
    /// ラベル同士のグループが重なるかどうかを評価する条件
    /// </summary>
    public class PlacedGroupItemsCondition : ICondition
    {
        /// <summary>
        /// The list is stored by reference, so later changes by the caller affect this check.
        /// </summary>
        private readonly List<_RadialBarDataLabelViewEx> _checkLabels;
        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="checkLabels"></param>
        public PlacedGroupItemsCondition(List<_RadialBarDataLabelViewEx> checkLabels)
        {
            _checkLabels = checkLabels;
        }
        /// <summary>
        /// 配置条件が成立するかどうか評価する
        /// </summary>
        /// <param name="target"></param>
        /// <param name="validateInformation"></param>
        /// <returns>成立していたら true</returns>
        public bool isValidPosition(_RadialBarDataLabelViewEx target, _ValidateInformation validateInformation)
        {
            // Ordering is always checked in the clockwise direction here, whatever
            // validateInformation.clockwise says. Overlap is tested only if the order holds.
            if ( target._isInOrder(
                validateInformation.posInfo,
                _checkLabels,
                validateInformation.pieCenter,
                true))
            {
                return !target.intersectWith(validateInformation.posInfo, _checkLabels);
            }
            return false;
        }
    }
    /// <summary>
    /// ラベル同士のグループが重なるかどうかを評価する条件
    /// </summary>
    public class PushGroupItemsCondition : ICondition
    {
        /// <summary>
        /// The list is stored by reference, as in PlacedGroupItemsCondition.
        /// </summary>
        private readonly List<_RadialBarDataLabelViewEx> _checkLabels;
        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="checkLabels"></param>
        public PushGroupItemsCondition(List<_RadialBarDataLabelViewEx> checkLabels)
        {
            _checkLabels = checkLabels;
        }
        /// <summary>
        /// 配置条件が成立するかどうか評価する
        /// </summary>
        /// <param name="target"></param>
        /// <param name="validateInformation"></param>
        /// <returns>成立していたら true</returns>
        public bool isValidPosition(_RadialBarDataLabelViewEx target, _ValidateInformation validateInformation)
        {
            // Unlike PlacedGroupItemsCondition, the order is checked in the direction given by
            // validateInformation.clockwise.
            if (target._isInOrder(
                validateInformation.posInfo,
                _checkLabels,
                 validateInformation.pieCenter,
                 validateInformation.clockwise))
            {
                return !target.intersectWith(validateInformation.posInfo, _checkLabels);
            }
            return false;
        }
    }

    /// <summary>
    /// ラベルが表示領域と交差しないか評価する条件
    /// </summary>
    public class ViewRectangleCondition : ICondition
    {
        /// <summary>
        /// 配置条件が成立するかどうか評価する
        /// </summary>
        /// <param name="target"></param>
        /// <param name="validateInformation"></param>
        /// <returns>成立していたら true</returns>
        public bool isValidPosition(_RadialBarDataLabelViewEx target, _ValidateInformation validateInformation)
        {
            // Only the rotated rectangle is tested against the view rectangle. Connecting lines
            // are not passed.
            return !target._isIntersectWithViewRectangle(
                validateInformation.posInfo.rotatedRectangle,
                validateInformation.viewRect);
        }
    }
}
