/*
 * Creates a FieldLoadTask for a section report. When run, the load function locks the report
 * component, resolves credentials if the data source needs them, and lists fields through
 * ReportFieldProvider. It then rejects duplicate names and returns one flat FieldNode per field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Data;
using GrapeCity.ActiveReports.Design.Resources;


namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal static class ReportFieldsFactory
    {
        public static FieldLoadTask CreateInstance(
            SectionReportProxy report,
            System.Windows.Forms.Control owner,
            CredentialsService credentialsService)
        {
            return new FieldLoadTask(owner, GetFieldsFn(report, owner, credentialsService));
        }

        private static Func<List<FieldNode>> GetFieldsFn(
            SectionReportProxy report,
            System.Windows.Forms.Control owner,
            CredentialsService credentialsService)
        {
            return () =>
            {
                // Returns null, not an empty list, when the report has no component.
                if (report.Component == null)
                    return null;
                lock (report.Component)
                {
                    var credentials = (Credentials2?) null;
                    // Credentials are resolved only when there is a data source, its mode is not
                    // NoCredentials and a service was supplied. Otherwise credentials stay null
                    // and the reader opens without user name or password.
                    if (report.DataSource != null && report.DataSource.CredentialsMode !=
                        CredentialsMode.NoCredentials && credentialsService != null)
                    {
                        // The data source service found on the component's site is passed to
                        // credential resolution as its schema provider.
                        var schemaProvider = ServiceProviderExtensions.FindService<IDataSourceService>(report.Component.Site);
                        credentials = credentialsService.ResolveCredentials(report.DataSource.DbConnectionString,
                            report.DataSource.DbProviderName, report.DataSource.CredentialsMode, owner,
                            schemaProvider);
                    }

                    var fields = ReportFieldProvider.GetFields(report, credentials);

                    ReportFieldsFactory.ValidateFields(fields);

                    return fields.Select(x => new FieldNode() {Name = x, DataField = x}).ToList();
                }
            };
        }
        
        /// <summary>
        /// Throws a DesignerException naming each duplicated field once, using case-sensitive
        /// comparison. E.g. fields A, B, A, B, A give "A, B". An empty list passes.
        /// </summary>
        private static void ValidateFields(IList<string> fields)
        {
            if (fields.Count > 0)
            {
                List<string> nonuniqueFields = fields.GroupBy(field => field)
                    .Where(groupedFields => groupedFields.Count() > 1)
                    .Select(duplicatedFields => duplicatedFields.Key)
                    .ToList();
                
                if (nonuniqueFields.Count > 0)
                {
                    string joinedNames = string.Join(", ", nonuniqueFields);
                    throw new DesignerException(string
                        .Format(CommonResources.DuplicatedFieldsError, joinedNames));
                }
            }
        }
    }
}
