using System;
using System.Linq.Expressions;
using System.Reflection;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Data;
using GrapeCity.ActiveReports.Design.ReportExplorer;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    static class SectionFieldSourceFactory
    {
        public static AsyncCredentialsTask CreateInstance(SectionReport report, Control owner, CredentialsService credentialsService, IDataSourceService schemaProvider) =>
            new AsyncCredentialsTask(owner, GetFieldsFn(report, owner, credentialsService, schemaProvider));

        static Action GetFieldsFn(SectionReport report, Control owner, CredentialsService credentialsService, IDataSourceService schemaProvider) => () =>
        {
            lock (report)
            {
                if (report == null)
                    return;
                foreach (GrapeCity.ActiveReports.SectionReportModel.Section section in report.Sections)
                {
                    foreach (object control in section.Controls)
                    {
                        Type t = control.GetType();
                        var bds = t.GetProperty("DataSource");
                        if (bds != null)
                        {
                            object dts = bds.GetValue(control, null);
                            if (dts != null)
                            {
                                credentialsService.ResolveCredentials(
                                    GetPropertyValue<DbDataSource, string>(dts,
                                        x => x.ConnectionString),
                                    GetPropertyValue<DbDataSource, string>(dts,
                                        x => x.ProviderName),
                                    GetPropertyValue<DbDataSource, CredentialsMode>(dts,
                                        x => x.CredentialsMode),
                                    owner,
                                    schemaProvider);
                                if (t.Name == "ChartControl")
                                    bds.SetValue(control, dts, null);
                            }
                        }
                    }
                }
            }
        };

        static PropertyInfo GetPropertyInfo<TSource, TProperty>(
            object source,
            Expression<Func<TSource, TProperty>> propertyLambda)
        {
            var me = propertyLambda.Body as MemberExpression;
            if (me == null)
            {
                return null;
            }

            var pi = me.Member as PropertyInfo;
            if (pi == null)
            {
                return null;
            }

            var propInfo = source.GetType().GetProperty(pi.Name);

            return propInfo;
        }

        public static TProperty GetPropertyValue<TSource, TProperty>(
            object source,
            Expression<Func<TSource, TProperty>> propertyLambda)
        {
            if (source == null)
                return default(TProperty);
            var propInfo = GetPropertyInfo(source, propertyLambda);

            if (propInfo != null)
                return (TProperty) propInfo.GetValue(source);
            return default(TProperty);
        }
    }
}
