/*
 * Builds a data option from a name, a list of values and a list of date formats, setting them on a
 * new _DataOption after construction.
 */
using GrapeCity.DataVisualization.Options;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    public class _DataUtility
    {

        static public IDataOption _buildData(string name, List<object> values, List<string> dateFormats)
        {
            IDataOption result = new _DataOption(null, false);
            result.name = name;
            result.values = values;
            result.dateFormats = dateFormats;
            return result;
        }

    }
}
