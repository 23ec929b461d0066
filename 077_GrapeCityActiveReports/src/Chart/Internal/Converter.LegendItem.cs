/*
 * Binds the shared instance-descriptor conversion of its base class to LegendItem and adds nothing
 * else.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;

namespace GrapeCity.ActiveReports.Chart.Internal
{
	[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
    internal sealed class LegendItemConverter : InstanceDescriptorConverter
	{
        internal override Type TargetType => typeof(LegendItem);
	}
}
