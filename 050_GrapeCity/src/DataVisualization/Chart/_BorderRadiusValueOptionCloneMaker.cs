/*
 * Deep-copies a border radius value option. It creates a new _BorderRadiusValueOption and copies
 * the source's option() data into it. Each of the four corner values is then cloned through
 * _ValueOptionCloneMarker.
 */
using System.Text.Json;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _BorderRadiusValueOptionCloneMaker : ICloneMaker<IBorderRadiusValueOption>
    {
        public static readonly _BorderRadiusValueOptionCloneMaker _borderRadiusValueOptionCloneMaker = new _BorderRadiusValueOptionCloneMaker();

        public IBorderRadiusValueOption _cloneOf(IBorderRadiusValueOption other)
        {
            var result = new _BorderRadiusValueOption((JsonElement?)null, false);

            result._setOption(other.option());

            // Each corner is checked alone. A source with only topLeft set yields a copy with
            // topLeft cloned and the other three corners null.
            result.topLeft = other.topLeft == null ? null : _ValueOptionCloneMarker._valueOptionCloneMarker._cloneOf(other.topLeft);
            result.topRight = other.topRight == null ? null : _ValueOptionCloneMarker._valueOptionCloneMarker._cloneOf(other.topRight);
            result.bottomLeft = other.bottomLeft == null ? null : _ValueOptionCloneMarker._valueOptionCloneMarker._cloneOf(other.bottomLeft);
            result.bottomRight = other.bottomRight == null ? null : _ValueOptionCloneMarker._valueOptionCloneMarker._cloneOf(other.bottomRight);

            return result;
        }
    }
}
