/*
 * Rejects a reporting request by throwing AIReportingException on the first problem found. The
 * checks run in a fixed order: the data set name, the field list, each field's name and type, then
 * the optional language and unit. Only the earliest failure is reported.
 */
using System;
using GrapeCity.ActiveReports.AI.Web.Exceptions;
using GrapeCity.ActiveReports.AI.Web.Resources;
using static GrapeCity.ActiveReports.PageReportModel.Length;

namespace GrapeCity.ActiveReports.AI.Web.Internals
{
    internal static class RequestValidator
    {
        internal static void ValidateRequest(ReportingRequest request)
        {
            if (string.IsNullOrEmpty(request.DataSet))
            {
                throw new AIReportingException(AIReportingErrorCode.InvalidDataSet, AIReportingErrorMessages.InvalidDataSet);
            }

            // An empty list is treated the same as a missing one.
            if ((request.Fields == null) || (request.Fields.Count == 0))
            {
                throw new AIReportingException(AIReportingErrorCode.InvalidFields, AIReportingErrorMessages.InvalidFields);
            }

            foreach (var field in request.Fields)
            {
                // Names and types that are only whitespace count as missing, unlike the data set
                // check above, which accepts whitespace.
                if (string.IsNullOrWhiteSpace(field.Name))
                {
                    throw new AIReportingException(AIReportingErrorCode.InvalidFields, AIReportingErrorMessages.InvalidFieldName);
                }

                if (string.IsNullOrWhiteSpace(field.Type))
                {
                    throw new AIReportingException(AIReportingErrorCode.InvalidFields, string.Format(AIReportingErrorMessages.InvalidFieldType, field.Name));
                }

                // Type strings are matched against a fixed set without regard to case, so "Int"
                // passes but "integer" fails with UnsupportedFieldType.
                if (TypeMappings.GetFieldType(field.Type) == null)
                {
                    throw new AIReportingException(AIReportingErrorCode.UnsupportedFieldType, string.Format(AIReportingErrorMessages.UnsupportedFieldType, field.Type));
                }
            }

            if (request.Language.HasValue && TypeMappings.GetCulture(request.Language.Value) == null)
            {
                throw new AIReportingException(AIReportingErrorCode.UnsupportedLanguage, string.Format(AIReportingErrorMessages.UnsupportedLanguage, request.Language.Value));
            }

            // Enum.IsDefined catches values cast into Unit that match no named member, such as an
            // out-of-range integer.
            if (request.Unit.HasValue && !Enum.IsDefined(typeof(Unit), request.Unit.Value))
            {
                throw new AIReportingException(AIReportingErrorCode.UnsupportedUnit, string.Format(AIReportingErrorMessages.UnsupportedUnit, request.Unit.Value));
            }
        }
    }
}
