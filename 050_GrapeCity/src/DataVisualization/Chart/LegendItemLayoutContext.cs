/*
 * Holds the lists of legend layout columns and rows as plain settable properties, with no logic of
 * its own.
 */
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    public class LegendItemLayoutContext
    {
        private List<LegendItemLayoutColumn> _cols;
        private List<LegendItemLayoutRow> _rows;

        public List<LegendItemLayoutColumn> cols
        {
            get => this._cols;
            set => this._cols = value;
        }

        public List<LegendItemLayoutRow> rows { get => this._rows; set => this._rows = value; }
    }
}
