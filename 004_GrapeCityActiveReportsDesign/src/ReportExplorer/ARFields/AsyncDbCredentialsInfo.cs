/*
 * Builds a background credentials task over a section report. The task walks every control in
 * every section. For each control whose DataSource property is non-null, it asks the credentials
 * service to resolve credentials for that source. The connection string, provider name and
 * credentials mode are read by reflection. GetPropertyValue uses a lambda on DbDataSource only to
 * get a property name, then reads that name from the object's runtime type. Any data source type
 * with matching property names therefore works.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Data;
using GrapeCity.ActiveReports.Design.CredentialsHelper;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports.Design.ReportExplorer.ARFields
{
  internal static class AsyncDbCredentialsInfo
  {
    public static AsyncCredentialsTask CreateInstance(
      SectionReport report,
      Control owner,
      ICredentialsService credentialsService,
      IDataSourceManager schemaProvider)
    {
      return new AsyncCredentialsTask(owner, GetFieldsFn(report, owner, credentialsService, schemaProvider));
    }

    private static Action GetFieldsFn(
      SectionReport report,
      Control owner,
      ICredentialsService credentialsService,
      IDataSourceManager schemaProvider)
    {
      return (Action) (() =>
      {
        // The whole walk runs while holding a lock on the report object.
        lock (report)
        {
          if (report == null)
            return;
          foreach (object section in report.Sections)
          {
            foreach (object control in ((Section) section).Controls)
            {
              Type type = control.GetType();
              PropertyInfo property = type.GetProperty("DataSource");
              if (property != null)
              {
                object dataSource = property.GetValue(control, (object[]) null);
                if (dataSource != null)
                {
                  // The credentials returned here are not kept. A source that lacks one of the
                  // three properties passes null, or the default CredentialsMode value, for it.
                  credentialsService.ResolveCredentials(AsyncDbCredentialsInfo.GetPropertyValue<DbDataSource, string>(dataSource, (Expression<Func<DbDataSource, string>>) (x => x.ConnectionString)), AsyncDbCredentialsInfo.GetPropertyValue<DbDataSource, string>(dataSource, (Expression<Func<DbDataSource, string>>) (x => x.ProviderName)), AsyncDbCredentialsInfo.GetPropertyValue<DbDataSource, CredentialsMode>(dataSource, (Expression<Func<DbDataSource, CredentialsMode>>) (x => x.CredentialsMode)), owner, schemaProvider);
                  if (type.Name == "ChartControl")
                  {
                    property.SetValue(control, dataSource, (object[]) null);
                  }
                }
              }
            }
          }
        }
      });
    }

    private static PropertyInfo GetPropertyInfo<TSource, TProperty>(
      object component,
      Expression<Func<TSource, TProperty>> propertyLambda)
    {
      // Only a plain member access such as x => x.ConnectionString yields a name. Any other lambda
      // body, or a member that is a field, gives null.
      if (!(propertyLambda.Body is MemberExpression body))
        return null;
      if (!(body.Member is PropertyInfo member))
        return null;
      Type type = component.GetType();
      return type.GetProperty(member.Name);
    }

    public static TProperty GetPropertyValue<TSource, TProperty>(
      object component,
      Expression<Func<TSource, TProperty>> propertyLambda)
    {
      // A null component and a property missing on its type both give default(TProperty), for
      // example null for the string properties.
      if (component == null)
        return default (TProperty);
      PropertyInfo propertyInfo = AsyncDbCredentialsInfo.GetPropertyInfo<TSource, TProperty>(component, propertyLambda);
      return propertyInfo != null ? (TProperty) propertyInfo.GetValue(component) : default (TProperty);
    }
  }
}
