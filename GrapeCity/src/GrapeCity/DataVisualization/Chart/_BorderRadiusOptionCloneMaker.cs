/*
 * Copies border radius options in two levels. The outer clone maker creates an empty
 * _BorderRadiusOption, carries over the source's option() through _setOption, and hands the
 * horizontal and vertical radii to the second clone maker. The second clone maker does the same
 * for the four corner values, using _ValueOptionCloneMarker. A null child in the source stays null
 * in the copy and is not passed down. The source itself must not be null, because option() is
 * called on it before any check.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _BorderRadiusOptionCloneMaker : ICloneMaker<IBorderRadiusOption>
    {
        /// <summary>
        /// The clone maker holds no fields, so one shared instance serves every caller.
        /// </summary>
        public static readonly _BorderRadiusOptionCloneMaker _borderRadiusOptionCloneMaker = new _BorderRadiusOptionCloneMaker();

        public IBorderRadiusOption _cloneOf(IBorderRadiusOption other)
        {
            var result = new _BorderRadiusOption(null, false);
            result._setOption(other.option());
            // The inner clone maker is reached through its static field, not through a new
            // instance.
            result.horizontalRadius = other.horizontalRadius == null ? null : _BorderRadiusValueOptionCloneMaker._borderRadiusValueOptionCloneMaker._cloneOf(other.horizontalRadius);
            result.verticalRadius = other.verticalRadius == null ? null : _BorderRadiusValueOptionCloneMaker._borderRadiusValueOptionCloneMaker._cloneOf(other.verticalRadius);
            return result;
        }
    }

    public class _BorderRadiusValueOptionCloneMaker : ICloneMaker<IBorderRadiusValueOption>
    {
        public static readonly _BorderRadiusValueOptionCloneMaker _borderRadiusValueOptionCloneMaker = new _BorderRadiusValueOptionCloneMaker();

        public IBorderRadiusValueOption _cloneOf(IBorderRadiusValueOption other)
        {
            var result = new _BorderRadiusValueOption(null, false);
            result._setOption(other.option());
            result.topLeft = other.topLeft == null ? null : _ValueOptionCloneMarker._valueOptionCloneMarker._cloneOf(other.topLeft);
            result.topRight = other.topRight == null ? null : _ValueOptionCloneMarker._valueOptionCloneMarker._cloneOf(other.topRight);
            result.bottomLeft = other.bottomLeft == null ? null : _ValueOptionCloneMarker._valueOptionCloneMarker._cloneOf(other.bottomLeft);
            result.bottomRight = other.bottomRight == null ? null : _ValueOptionCloneMarker._valueOptionCloneMarker._cloneOf(other.bottomRight);
            return result;
        }
    }
}
