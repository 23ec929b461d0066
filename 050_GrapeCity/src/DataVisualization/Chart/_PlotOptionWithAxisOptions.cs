/*
 * Bundles one plot option with its list of axis options, both set once through the constructor and
 * readable but not reassignable from outside, since each property's setter is private.
 */
using GrapeCity.DataVisualization.Options;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    public class _PlotOptionWithAxisOptions : IPlotOptionWithAxisOptions
    {
        private IPlotOption plotOption;
        private List<IAxisOption> axisOptions;

        /// <summary>
        /// Keeps the given list reference without copying or null checks, so later changes to that
        /// list show through _axisOptions.
        /// </summary>
        public _PlotOptionWithAxisOptions(IPlotOption plotOption, List<IAxisOption> axisOptions)
        {
            _plotOption = plotOption;
            _axisOptions = axisOptions;
        }
        public IPlotOption _plotOption
        {
            get
            {
                return this.plotOption;
            }
            private set
            {
                this.plotOption = value;
            }
        }
        public List<IAxisOption> _axisOptions
        {
            get
            {
                return this.axisOptions;
            }
            private set
            {
                this.axisOptions = value;
            }
        }
    }
}
