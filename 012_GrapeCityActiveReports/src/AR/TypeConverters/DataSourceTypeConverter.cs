/*
 * Rebuilds a report's data source from property-grid edits. ExpandableObjectConverter lets the
 * grid show the data source's sub-properties. Because create-instance is reported as supported,
 * the grid passes the edited values to CreateInstance. CreateInstance picks the class to construct
 * from the type that the owning SectionReport currently holds.
 */
using System;
using System.ComponentModel;
using System.Collections;
using GrapeCity.ActiveReports.Data;

namespace GrapeCity.ActiveReports.AR.TypeConverters
{
    internal sealed class DataSourceTypeConverter : ExpandableObjectConverter
    {
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor))
                return true;
            if (destinationType == typeof(string))
                return true;

            return base.CanConvertTo(context, destinationType);
        }

        // We need to return true in order for the CreateInstance method in this class to work properly.
        public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
        {
            return true;
        }
        // This method is the "constructor" for the new data source instance
        // when the result of these changes in the propertyGrid are applied.
        public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
        {
            // The object being edited must be a SectionReport that already has a data source;
            // otherwise no replacement is built and null is returned.
            SectionReport srpt = context.Instance as SectionReport;
            if (srpt == null || srpt.DataSource == null)
            {
                return null;
            }
            var datasource = srpt.DataSource;
            // The branch follows the report's current data source type, so editing can change its
            // settings but never its class.
            if (datasource is GrapeCity.ActiveReports.Data.OleDBDataSource)
            {
                // The unboxing cast throws if the CommandTimeout entry is missing or is not an
                // int. The SQL and ConnectionString entries simply become null when they are
                // absent or are not strings.
                var timeout = (int)propertyValues["CommandTimeout"];
                var cmd = propertyValues["SQL"] as string;
                return new GrapeCity.ActiveReports.Data.OleDBDataSource(propertyValues["ConnectionString"] as string, cmd, timeout);
            }
            else if (datasource is GrapeCity.ActiveReports.Data.OdbcDataSource)
            {
                var timeout = (int)propertyValues["CommandTimeout"];
                var cmd = propertyValues["SQL"] as string;
                return new GrapeCity.ActiveReports.Data.OdbcDataSource(propertyValues["ConnectionString"] as string, cmd, timeout);
            }
            else if (datasource is GrapeCity.ActiveReports.Data.SqlDBDataSource)
            {
                var timeout = (int)propertyValues["CommandTimeout"];
                var cmd = propertyValues["SQL"] as string;
                return new GrapeCity.ActiveReports.Data.SqlDBDataSource(propertyValues["ConnectionString"] as string, cmd, timeout);
            }
            else if (datasource is GrapeCity.ActiveReports.Data.XMLDataSource)
            {
                var xmlds = new XMLDataSource();
                var xmlsource = propertyValues["FileURL"] as string;
                var pattern = propertyValues["RecordsetPattern"] as string;
                // The XML source is rebuilt only from the FileURL and RecordsetPattern entries;
                // either becomes null if it is missing or is not a string.
                return new GrapeCity.ActiveReports.Data.XMLDataSource(xmlsource, pattern);
            }
            else
            {
                // Any other data source type is left to the base converter.
                return base.CreateInstance(context, propertyValues);
            }
        }
    }
}
