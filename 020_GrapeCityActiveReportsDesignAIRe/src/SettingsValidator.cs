/*
 * Checks a DataRegionsBuilderSettings before any generation starts and throws AIReportingException
 * with a resource message at the first problem found. Build settings are checked before converter
 * settings, and within each the checks run in a fixed order, so one call reports at most one
 * error. Messages about a single field are formatted with that field's zero-based position in the
 * list.
 */
using System;
using System.Linq;
using GrapeCity.ActiveReports.Design.AI.Reporting.DataRegions.Exceptions;
using GrapeCity.ActiveReports.Design.AI.Reporting.DataRegions.Models;
using GrapeCity.ActiveReports.Design.AI.Reporting.DataRegions.Resources;

namespace GrapeCity.ActiveReports.Design.AI.Reporting.Charts
{
    internal static class SettingsValidator
    {
        internal static void Validate(DataRegionsBuilderSettings settings)
        {
            // BuildSettings and ConverterSettings are both dereferenced without a null check, so
            // callers must supply them.
            ValidateBuildSettings(settings.BuildSettings);
            ValidateConverterSettings(settings.ConverterSettings);
        }

        private static void ValidateBuildSettings(Contracts.Specification.DataRegionsBuilder.BuildSettings buildSettings)
        {
            if (buildSettings.Fields == null)
                throw new AIReportingException(AIReportingResources.Error_BuildSettings_Fields_NotSpecified);

            // The field sequence is materialized once, so counting and indexing do not enumerate
            // it repeatedly.
            var fields = buildSettings.Fields.ToList();

            if (fields.Count == 0)
                throw new AIReportingException(AIReportingResources.Error_BuildSettings_Fields_Empty);

            for (int i = 0; i < fields.Count; i++)
            {
                var field = fields[i];

                // Example: fields [Name, null] fails here with index 1 in the message.
                if (field == null)
                    throw new AIReportingException(string.Format(AIReportingResources.Error_BuildSettings_Field_Null, i));

                // A name that is null, empty or only whitespace is rejected.
                if (string.IsNullOrWhiteSpace(field.FieldName))
                    throw new AIReportingException(string.Format(AIReportingResources.Error_BuildSettings_Field_FieldName_NotSpecified, i));

                if (field.FieldType == null)
                    throw new AIReportingException(string.Format(AIReportingResources.Error_BuildSettings_Field_FieldType_NotSpecified, i));
            }
        }

        private static void ValidateConverterSettings(ConverterSettings converterSettings)
        {
            var sourceFields = converterSettings.SourceFields.ToList();

            // Validate sourceFields
            if (sourceFields.Count == 0)
                throw new AIReportingException(AIReportingResources.Error_ConverterSettings_SourceFields_Empty);

            for (int i = 0; i < sourceFields.Count; i++)
            {
                var field = sourceFields[i];

                if (field == null)
                    throw new AIReportingException(string.Format(AIReportingResources.Error_ConverterSettings_SourceField_Null, i));

                // Source field names only need to be non-null and non-empty, so a name made of
                // spaces passes.
                if (string.IsNullOrEmpty(field.FieldName))
                    throw new AIReportingException(string.Format(AIReportingResources.Error_ConverterSettings_SourceField_FieldName_NotSpecified, i));

                if (field.FieldType == null)
                    throw new AIReportingException(string.Format(AIReportingResources.Error_ConverterSettings_SourceField_FieldType_NotSpecified, i));
            }

            if (string.IsNullOrEmpty(converterSettings.DataSetName))
                throw new AIReportingException(AIReportingResources.Error_ConverterSettings_DataSetName_NotSpecified);

            // Enum.IsDefined accepts only values declared by Length.Unit, so an integer cast to
            // the enum that matches no declared member is rejected.
            if (!Enum.IsDefined(typeof(GrapeCity.ActiveReports.PageReportModel.Length.Unit), converterSettings.MeasurementUnits))
                throw new AIReportingException(string.Format(AIReportingResources.Error_ConverterSettings_MeasurementUnits_Invalid, converterSettings.MeasurementUnits));

            // ComponentSize is optional; when it is present its own IsValid decides, and the
            // message includes the rejected width and height.
            if (converterSettings.ComponentSize != null)
                if (!converterSettings.ComponentSize.IsValid)
                    throw new AIReportingException(string.Format(AIReportingResources.Error_ConverterSettings_ComponentSize_Invalid, converterSettings.ComponentSize.Width, converterSettings.ComponentSize.Height));
        }
    }
}
