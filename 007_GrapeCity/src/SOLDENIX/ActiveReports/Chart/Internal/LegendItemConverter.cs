using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.Chart;

namespace SOLDENIX.ActiveReports.Chart.Internal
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
