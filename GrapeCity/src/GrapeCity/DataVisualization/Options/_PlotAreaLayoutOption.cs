/*
 * Holds the plot area's row heights and column widths as lists of value options. Both lists start
 * empty and are then filled from the optional JSON element. Both properties use the same
 * _ValueOptionPixelStarConverter and _ValueOptionPixelStarValidator, and their setters store the
 * validated result only when it differs from the current list.
 */
using System.Text.Json;
using System.Collections.Generic;
using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Options
{
    public class _PlotAreaLayoutOption : _Option, IPlotAreaLayoutOption, IOption
    {
        private List<IValueOption> _rowHeights;
        private List<IValueOption> _columnWidths;
        public _PlotAreaLayoutOption(JsonElement? option = null, bool strictMode = false) : base(null, strictMode)
        {
            // Empty lists, not null, are the defaults, so code reading either property gets a list
            // even when the JSON omits it.
            _columnWidths = new List<IValueOption>();
            _rowHeights = new List<IValueOption>();
            if (option != null)
            {
                OptionSerializer.deserialize(this, option, null);
            }
        }

        [JsonConverter(typeof(_ValueOptionPixelStarConverter), false)]
        [Validator(typeof(_ValueOptionPixelStarValidator), false)]
        public List<IValueOption> columnWidths
        {
            get
            {
                return _columnWidths;
            }
            set
            {
                // The list returned by validate is what gets stored. Whether a null or invalid
                // list is accepted depends on _ValueOptionPixelStarValidator.
                value = validate<List<IValueOption>>(value);
                if (_columnWidths != value)
                {
                    _columnWidths = value;
                }
            }
        }

        [Validator(typeof(_ValueOptionPixelStarValidator), false)]
        [JsonConverter(typeof(_ValueOptionPixelStarConverter), false)]
        public List<IValueOption> rowHeights
        {
            get
            {
                return _rowHeights;
            }
            set
            {
                // Same validate-then-assign step as columnWidths, using the same validator type.
                value = validate<List<IValueOption>>(value);
                if (_rowHeights != value)
                {
                    _rowHeights = value;
                }
            }
        }
    }
}
