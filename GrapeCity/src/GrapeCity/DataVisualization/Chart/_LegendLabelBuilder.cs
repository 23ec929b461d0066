/*
 * Collects distinct non-null legend labels in insertion order and joins them with hyphens; for
 * example, adding "A", "B", "A" builds "A-B".
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _LegendLabelBuilder
    {
        private readonly List<string> _labels;
        public _LegendLabelBuilder()
        {
            _labels = new List<string>();
        }

        public void _addLabel(string label)
        {
            if (label == null)
            {
                return;
            }

            // A duplicate is skipped, so only its first position counts.
            if (_labels.indexOf(label) >= 0)
            {
                return;
            }

            _labels.push(label);
        }

        /// <summary>
        /// Appends the other builder's labels after this one's, with the same null and duplicate
        /// rules.
        /// </summary>
        public void _addLabelBuilder(_LegendLabelBuilder builder)
        {
            foreach (var label in builder._labels)
            {
                _addLabel(label);
            }
        }

        public string _build()
        {
            return _labels.join("-");
        }
    }
}
