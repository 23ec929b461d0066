/*
 * Names WallRange as the target, so designer-generated code creates each wall range through its
 * parameterless constructor, then assigns its properties.
 */
using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.Chart;

namespace GrapeCity.ActiveReports.Chart.Internal
{
    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal sealed class WallRangeConverter : InstanceDescriptorConverter
    {
        internal override Type TargetType
        {
            get
            {
                return typeof(WallRange);
            }
        }
    }
}
