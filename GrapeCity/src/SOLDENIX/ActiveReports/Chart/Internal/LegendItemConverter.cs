/*
 * Names LegendItem as the target, so designer code creates each legend item with its parameterless
 * constructor before writing its property values.
 */
using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.Chart;

namespace GrapeCity.ActiveReports.Chart.Internal
{
    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal sealed class LegendItemConverter : InstanceDescriptorConverter
    {
        internal override Type TargetType
        {
            get
            {
                return typeof(LegendItem);
            }
        }
    }
}
