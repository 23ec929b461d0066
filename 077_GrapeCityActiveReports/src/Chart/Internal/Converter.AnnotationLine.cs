/*
 * Binds the shared instance-descriptor conversion of its base class to AnnotationLine and adds
 * nothing else.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using GrapeCity.ActiveReports.Chart.Annotations;

namespace GrapeCity.ActiveReports.Chart.Internal
{
    [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
    internal sealed class AnnotationLineConverter : InstanceDescriptorConverter
    {
        internal override Type TargetType => typeof(AnnotationLine);
    }
}
