/*
 * Lets a report's data source be expanded and edited as sub-properties in the designer. When
 * edited values are committed, CreateInstance builds a fresh data source of the same kind as the
 * one the report already holds, taking its connection settings from the collected property values.
 * Other cases fall back to the base converter.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Data;
using GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports.Internal
{
    internal sealed class DataSourceConverter : ExpandableObjectConverter
    {
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(InstanceDescriptor))
            {
                return true;
            }
            if (destinationType == typeof(string))
            {
                return true;
            }
            return base.CanConvertTo(context, destinationType);
        }

        public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
        {
            // Applies only when the context instance is a SectionReport with a data source set.
            // The existing source decides which type to build, but none of its values are copied.
            if (context.Instance is SectionReport rep && rep.DataSource != null)
            {
                var instance = rep.DataSource;
                if (instance is OleDBDataSource)
                {
                    // CommandTimeout must be present as a boxed int, while SQL and
                    // ConnectionString become null if they are absent or not strings.
                    var timeout = (int)propertyValues["CommandTimeout"];
                    var cmdText = propertyValues["SQL"] as string;
                    return new OleDBDataSource(propertyValues["ConnectionString"] as string, cmdText, timeout);
                }
                if (instance is OdbcDataSource)
                {
                    var timeout = (int)propertyValues["CommandTimeout"];
                    var cmdText = propertyValues["SQL"] as string;
                    return new OdbcDataSource(propertyValues["ConnectionString"] as string, cmdText, timeout);
                }
                if (instance is SqlDBDataSource)
                {
                    var timeout = (int)propertyValues["CommandTimeout"];
                    var cmdText = propertyValues["SQL"] as string;
                    return new SqlDBDataSource(propertyValues["ConnectionString"] as string, cmdText, timeout);
                }
                if (instance is XMLDataSource)
                {
                    // The XML source takes only its file location and recordset pattern.
                    var fileURL = propertyValues["FileURL"] as string;
                    var recordsetPattern = propertyValues["RecordsetPattern"] as string;
                    return new XMLDataSource(fileURL, recordsetPattern);
                }
            }

            return base.CreateInstance(context, propertyValues);
        }
    }
}
