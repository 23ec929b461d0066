/*
 * Converts Series through the shared instance-descriptor base class and trims the property list
 * that the base class returns.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;

namespace GrapeCity.ActiveReports.Chart.Internal
{
    [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
    internal sealed class SeriesConverter : InstanceDescriptorConverter
    {
        internal override Type TargetType => typeof(Series);

        /// <summary>
		/// Excludes the Points property when the series points are not to be serialized.
		/// </summary>
		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
		{
			PropertyDescriptorCollection pdc = base.GetProperties(context, value, attributes);

			// A value that is not a Series, including null, gets the base collection unchanged.
			Series s = value as Series;
			if (s != null)
			{
                // ShouldSerializePoints decides this for each instance. When it returns false,
                // callers of GetProperties never see Points.
                if (!s.ShouldSerializePoints())
				{
                    return ConstructorResolver.excludeProperties(pdc, new string[] { "Points" });
                }
			}

			return pdc;
		}
    }
}
