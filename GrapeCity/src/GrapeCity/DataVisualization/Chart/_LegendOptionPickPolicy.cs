/*
 * Sorts legend options into a merge list and a normal list, then answers lookups by plot name and
 * legend type. Merge options are tried first, and one matches when any of its merge entries has
 * the same plot name and type. Otherwise the first normal option of that type is removed from its
 * list and returned. Because normal options are used up, the order of _getOption calls decides
 * which option each plot receives.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _LegendOptionPickPolicy : ILegendOptionPickPolicy
    {
        private List<ILegendOption> _mergeOptions;
        public List<ILegendOption> mergeOptions
        {
            get
            {
                return _mergeOptions;
            }

            private set
            {
                _mergeOptions = value;
            }
        }
        private List<ILegendOption> _normalOptions;
        public List<ILegendOption> _normalLegendOptions
        {
            get
            {
                return _normalOptions;
            }

            private set
            {
                _normalOptions = value;
            }
        }
        public _LegendOptionPickPolicy(List<ILegendOption> legendOptions)
        {
            mergeOptions = new List<ILegendOption>();
            _normalLegendOptions = new List<ILegendOption>();
            // Input order is kept in both lists. Any non-null merge list goes to the merge list,
            // including an empty one, which can then never match.
            foreach (var option in legendOptions)
            {
                if (option.merge == null)
                {
                    _normalLegendOptions.push(option);
                }
                else
                {
                    mergeOptions.push(option);
                }
            }
        }

        public ILegendOption _getOption(string plotName, LegendType type)
        {
            // When neither search finds a match, the final branch returns this null.
            ILegendOption option = null;
            if ((option = _getMergeOptions(plotName, type)) != null)
            {
                return option;
            }
            else if ((option = _getNormalOptions(type)) != null)
            {
                return option;
            }
            else
            {
                return option;
            }
        }

        /// <summary>
        /// Merge options are not removed, so one option can serve many plots, and the first
        /// matching option in list order wins. Example: entries (A, Line) and (B, Line) give plots
        /// A and B the same option.
        /// </summary>
        private ILegendOption _getMergeOptions(string plotName, LegendType type)
        {
            foreach (var mergeOption in mergeOptions)
            {
                foreach (var mergeTypeOption in mergeOption.merge)
                {
                    if (plotName == mergeTypeOption.plotName && mergeTypeOption.type == type)
                    {
                        return mergeOption;
                    }
                }
            }

            return null;
        }

        private ILegendOption _getNormalOptions(LegendType type)
        {
            var i = 0;
            while (i < _normalLegendOptions.Count)
            {
                if (_normalLegendOptions.get(i).type == type)
                {
                    // The splice consumes the option. Example: normal options Bar1 and Bar2 of
                    // type Bar give Bar1 on the first call, Bar2 on the second, and null on the
                    // third.
                    return _normalLegendOptions.splice(i, 1).get(0);
                }

                i++;
            }

            return null;
        }
    }
}
