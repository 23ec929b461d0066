using GrapeCity.DataVisualization.Options;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// The plot option properties grouped together with axis option properties
    /// </summary>
    public class _PlotOptionWithAxisOptions:IPlotOptionWithAxisOptions
    {
        private IPlotOption plotOption;
        private List<IAxisOption> axisOptions;
        /// <summary>
        /// The constructor for the group of plot options and axis options
        /// </summary>
        /// <param name="plotOption">The plot options</param>
        /// <param name="axisOptions">The axis options</param>
        public _PlotOptionWithAxisOptions(IPlotOption plotOption,List<IAxisOption> axisOptions)
        {
            // Null arguments are kept as they are; nothing here checks them.
            _plotOption = plotOption;
            // The list is stored as passed, not copied, so changes the caller makes to it later
            // show up here. The private setter stops reassignment only, not edits to the list.
            _axisOptions = axisOptions;
        }
        /// <summary>
        /// The plot options
        /// </summary>
        public IPlotOption _plotOption
        {
            get
            {
                return plotOption;
            }
            private set
            {
                plotOption = value;
            }
        }
        /// <summary>
        /// The axis options
        /// </summary>
        public List<IAxisOption> _axisOptions
        {
            get
            {
                return axisOptions;
            }
            // Only the constructor assigns this, so the group always refers to the list it was
            // created with.
            private set
            {
                axisOptions = value;
            }
        }
    }
}
