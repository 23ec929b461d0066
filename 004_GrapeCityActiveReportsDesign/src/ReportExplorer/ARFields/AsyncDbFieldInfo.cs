/*
 * Builds a background task that lists a section report's fields as FieldInfo items, with Name and
 * DataField both set to the field name. Under a lock on the report component, it resolves database
 * credentials when needed and gets the names from SectionReportFieldsHelper.GetFields. It then
 * rejects any list that contains duplicate names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Data;
using GrapeCity.ActiveReports.Design.CredentialsHelper;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.ActiveReports.Design.ReportExplorer.Wrapper;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Tools;

namespace GrapeCity.ActiveReports.Design.ReportExplorer.ARFields
{
  internal static class AsyncDbFieldInfo
  {
    public static AsyncFieldsTask CreateInstance(
      SectionReportWrapper report,
      Control owner,
      ICredentialsService credentialsService)
    {
      return new AsyncFieldsTask(owner, GetFieldsFn(report, owner, credentialsService));
    }

    private static Func<List<FieldInfo>> GetFieldsFn(
      SectionReportWrapper report,
      Control owner,
      ICredentialsService credentialsService)
    {
      return () =>
      {
        if (report.Component == null)
          return null;
        lock (report.Component)
        {
          // The check is repeated inside the lock. The first check avoids locking on null, which
          // would throw.
          if (report.Component == null)
            return null;
          Credentials? credentials = new Credentials?();
          // Credentials stay null, and GetFields gets no user name or password, in three cases:
          // there is no data source, the mode is NoCredentials, or no service was passed in.
          if (report.DataSource != null && report.DataSource.CredentialsMode != CredentialsMode.NoCredentials && credentialsService != null)
          {
            credentials = credentialsService.ResolveCredentials(report.DataSource.DbConnectionString, report.DataSource.DbProviderName, report.DataSource.CredentialsMode, owner, report.Component.Site.FindService<IDataSourceManager>());
          }
          IList<string> fields = SectionReportFieldsHelper.GetFields(report, credentials);
          ValidateFields(fields);
          return fields.Select(field => new FieldInfo()
          {
            Name = field,
            DataField = field
          }).ToList();
        }
      };
    }

    private static void ValidateFields(IList<string> fields)
    {
      if (fields.Count <= 0)
        return;
      // Groups equal names and keeps the repeated ones. For example, A, B, A gives [A], and the
      // FieldsException message lists such names joined by commas.
      List<string> duplicates = fields.GroupBy(field => field).Where(groupedFields => groupedFields.Count() > 1).Select(duplicatedFields => duplicatedFields.Key).ToList();
      if (duplicates.Count <= 0)
        return;
      string names = string.Join(", ", duplicates);
      throw new FieldsException(string.Format(CommonResources.DuplicatedFieldsError, names));
    }
  }
}
