/*
 * Builds wrapped strings from a string under a limit, using separators and the render engine
 * passed in.
 */
using System.Collections.Generic;
namespace GrapeCity.DataVisualization.Chart
{
    public interface IStringWrapPolicy : IQueryInterface
    {
        IStringWrapResult buildWrappedStrings(IRenderEngine renderEngine, string s, double limit, List<string> separators);
    }
}
