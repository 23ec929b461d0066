/*
 * Builds one legend label by joining distinct non-null labels with hyphens, keeping the order they
 * were first added. Builders can be merged.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _LegendLabelBuilder
    {
        private readonly List<string> labels;
        public _LegendLabelBuilder()
        {
            labels = new List<string>();
        }

        public void _addLabel(string label)
        {
            // Repeated labels are skipped, so adding A, B, then A again builds "A-B".
            if (label!=null 
                && ArrayExtension.indexOf<string>(labels, label)<0)
            {
                ArrayExtension.push<string>(labels, label);
            }
        }

        public void _addLabelBuilder(_LegendLabelBuilder builder)
        {
            // The other builder's labels are appended after this one's, and any already present
            // are skipped.
            foreach (var item in builder.labels) {
                _addLabel(item);
            }
        }

        public string _build()
        {
            return ArrayExtension.join<string>(labels,"-");
        }
    }
}
