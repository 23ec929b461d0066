/*
 * Points the shared instance-descriptor converter at AnnotationLine, so designer-generated code
 * builds each annotation line with its parameterless constructor, then sets properties.
 */
using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.Chart.Annotations;

namespace GrapeCity.ActiveReports.Chart.Internal
{
    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal sealed class AnnotationLineConverter : InstanceDescriptorConverter
    {
        internal override Type TargetType
        {
            get
            {
                return typeof(AnnotationLine);
            }
        }
    }
}
