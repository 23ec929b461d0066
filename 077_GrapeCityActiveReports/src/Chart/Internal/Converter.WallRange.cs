/*
 * Binds the shared instance-descriptor conversion of its base class to WallRange and adds nothing
 * else.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;

namespace GrapeCity.ActiveReports.Chart.Internal
{
	[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
    internal sealed class WallRangeConverter : InstanceDescriptorConverter
	{
        internal override Type TargetType => typeof(WallRange);
	}
}
