/*
 * Base converter that lets design-time code serialization rebuild a value by calling the
 * parameterless constructor of the type a subclass returns from TargetType.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Globalization;

namespace GrapeCity.ActiveReports.Chart.Internal
{
    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal abstract class InstanceDescriptorConverter : TypeConverter
    {
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            bool result;
            if (destinationType == typeof(InstanceDescriptor))
            {
                result = true;
            }
            else
            {
                result = base.CanConvertTo(context, destinationType);
            }

            return result;
        }

        /// <summary>
        /// The descriptor ignores value and passes no arguments. isComplete is false, so the
        /// serializer still writes the object's properties after the constructor call. TargetType
        /// needs a public parameterless constructor, or GetConstructor returns null.
        /// </summary>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            object result;
            if (destinationType == typeof(InstanceDescriptor))
            {
                result = new InstanceDescriptor(TargetType.GetConstructor(new Type[0]), null, false);
            }
            else
            {
                result = base.ConvertTo(context, culture, value, destinationType);
            }

            return result;
        }

        protected InstanceDescriptorConverter()
        {
        }

        /// <summary>
        /// Type whose constructor ConvertTo describes; each subclass supplies it.
        /// </summary>
        internal abstract Type TargetType
        {
            get;
        }
    }
}
