/*
 * Makes a deep copy of a border radius option. A new _BorderRadiusOption receives the source's
 * option() data. The horizontal and vertical radius values are each copied through the border
 * radius value clone maker.
 */
using System.Text.Json;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _BorderRadiusOptionCloneMaker : ICloneMaker<IBorderRadiusOption>
    {
        public static readonly _BorderRadiusOptionCloneMaker _borderRadiusOptionCloneMaker = new _BorderRadiusOptionCloneMaker();

        public IBorderRadiusOption _cloneOf(IBorderRadiusOption other)
        {
            var result = new _BorderRadiusOption((JsonElement?)null, false);

            result._setOption(other.option());

            // A null radius stays null instead of being passed to the nested clone maker, so each
            // radius side is copied or left empty on its own.
            result.horizontalRadius = other.horizontalRadius == null ? null : _BorderRadiusValueOptionCloneMaker._borderRadiusValueOptionCloneMaker._cloneOf(other.horizontalRadius);
            result.verticalRadius = other.verticalRadius == null ? null : _BorderRadiusValueOptionCloneMaker._borderRadiusValueOptionCloneMaker._cloneOf(other.verticalRadius);

            return result;
        }
    }
}
