/*
 * Lets design-time tooling turn a DbDataSource into either a constructor description for code
 * serialization or a one-line summary string. CanConvertTo advertises both targets. ConvertTo
 * handles them only when the value is a DbDataSource, and hands anything else to the base
 * TypeConverter.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Reflection;
using System.Globalization;
using GrapeCity.ActiveReports.Data;

namespace GrapeCity.ActiveReports.AR.TypeConverters
{
    internal sealed class CustomDataSourceTypeConverter : TypeConverter
    {
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(InstanceDescriptor))
                return true;
            if (destinationType == typeof(string))
                return true;

            return base.CanConvertTo(context, destinationType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(InstanceDescriptor))
            {
                var dataSource = value as DbDataSource;
                if (dataSource != null)
                {
                    // Looks up a non-public instance constructor of DbDataSource that takes two
                    // strings; GetConstructor yields null if no such constructor exists.
                    ConstructorInfo constructorInfo = typeof(DbDataSource)
                        .GetConstructor(BindingFlags.Instance | BindingFlags.NonPublic, null,
                            new Type[] { typeof(string), typeof(string) }, null);
                    // Constructor arguments in order: the source's provider name, then the fixed
                    // text "DbDataSource".
                    var members = new string[]{ dataSource.ProviderName, "DbDataSource" };
                    // Passing false marks the description as incomplete, so a serializer also
                    // writes the remaining property settings after the constructor call.
                    return new InstanceDescriptor(constructorInfo, members, false);
                }
            }
            if (destinationType == typeof(string))
            {
                var dataSource = value as DbDataSource;
                if (dataSource != null)
                {
                    return string.Format("Provider: {0} ConnectionString: {1} CommandText: {2} ParamQuery: {3} CredentialsMode: {4} Timeout: {5}",
                        dataSource.ProviderName, dataSource.ConnectionString, dataSource.CommandText, 
                        dataSource.ParamQuery, dataSource.CredentialsMode, dataSource.CommandTimeout);
                }
            }

            // Reached for other destination types and for values that are not a DbDataSource,
            // including null.
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
