/*
 * Builds a CredentialsLoadTask that, when run, walks every control in every section of a section
 * report and reads each control's DataSource property by reflection. For each data source it
 * finds, it passes the connection string, provider name and credentials mode to the credentials
 * service for resolution. A control whose runtime type is named ChartControl then has its data
 * source assigned back to it. The walk runs under a lock on the report object. Values are read
 * through lambdas that only name a property, and the property is looked up by that name on the
 * runtime type.
 */
using System;
using System.Linq.Expressions;
using SectionReportModel = GrapeCity.ActiveReports.SectionReportModel;
using AR = GrapeCity.ActiveReports;
using GCDataProvider = GrapeCity.ActiveReports.Data;
using GrapeCity.ActiveReports.Design.ReportExplorer.ARFields;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal static class ChartCredentialsBinder
    {
        public static CredentialsLoadTask CreateInstance(AR.SectionReport report, System.Windows.Forms.Control owner, CredentialsService credentialsService, SchemaProvider schemaProvider)
        {
            return new CredentialsLoadTask(owner, GetFieldsFn(report, owner, credentialsService, schemaProvider));
        }

        /// <summary>
        /// The returned action captures all four arguments and does nothing when the report is
        /// null.
        /// </summary>
        private static Action GetFieldsFn(AR.SectionReport report, System.Windows.Forms.Control owner, CredentialsService credentialsService, SchemaProvider schemaProvider)
        {
            return () =>
            {
                if (report == null)
                    return;
                lock (report)
                {
                    foreach (SectionReportModel.Section section in report.Sections)
                    {
                        foreach (object container in section.Controls)
                        {
                            Type containerType = container.GetType();
                            // Controls with no public DataSource property, or with a null one, are
                            // skipped, so only bound controls reach the credentials service.
                            System.Reflection.PropertyInfo propInfo = containerType.GetProperty("DataSource");
                            if (propInfo == null)
                                continue;
                            object dataSource = propInfo.GetValue(container, null);
                            if (dataSource == null)
                                continue;
                            // Each value is read by property name from whatever type the data
                            // source really is, so a missing property yields the type's default
                            // (null or the enum's zero value) rather than an exception.
                            credentialsService.ResolveCredentials(
                                ChartCredentialsBinder.GetPropertyValue<GCDataProvider.DbDataSource, string>(dataSource, x => x.ConnectionString),
                                ChartCredentialsBinder.GetPropertyValue<GCDataProvider.DbDataSource, string>(dataSource, x => x.ProviderName),
                                ChartCredentialsBinder.GetPropertyValue<GCDataProvider.DbDataSource, GCDataProvider.CredentialsMode>(dataSource, x => x.CredentialsMode),
                                owner, 
                                schemaProvider);

                            // The check compares only the short type name, ignoring namespace, and
                            // stores the same data source instance back after credentials were
                            // resolved.
                            if (containerType.Name == "ChartControl")
                                propInfo.SetValue(container, dataSource, null);
                        }
                    }
                }
            };
        }

        /// <summary>
        /// Only a lambda whose body is a plain property access, such as x =&gt; x.ProviderName,
        /// yields a result. Method calls, fields or converted bodies return null.
        /// </summary>
        private static System.Reflection.PropertyInfo GetPropertyInfo<TSource, TProperty>(object component, Expression<Func<TSource, TProperty>> propertyLambda)
        {
            if (!(propertyLambda.Body is MemberExpression member))
                return null;
            if (!(member.Member is System.Reflection.PropertyInfo propInfo))
                return null;
            return component.GetType().GetProperty(propInfo.Name);
        }

        /// <summary>
        /// Returns default when the component is null or has no property of that name.
        /// </summary>
        public static TProperty GetPropertyValue<TSource, TProperty>(object component, Expression<Func<TSource, TProperty>> propertyLambda)
        {
            if (component == null)
                return default;
            var prop = GetPropertyInfo(component, propertyLambda);
            if (prop != null)
                return (TProperty)prop.GetValue(component);
            return default;
        }
    }
}
