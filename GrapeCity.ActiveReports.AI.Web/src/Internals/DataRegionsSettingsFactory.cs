/*
 * Captures request-level inputs once, then produces builder settings for any data region type. The
 * constructor converts the request's fields to schema fields and resolves the culture and unit.
 * Create combines these with the chosen builder type and a per-call cancellation token. The build
 * settings and the converter settings share the same field sequence.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using GrapeCity.ActiveReports.AI.Web.Configuration;
using GrapeCity.ActiveReports.AI.Web.Exceptions;
using GrapeCity.ActiveReports.AI.Web.Models;
using GrapeCity.ActiveReports.AI.Web.Resources;
using GrapeCity.ActiveReports.Design.AI.Contracts.Specification.DataRegionsBuilder;
using GrapeCity.ActiveReports.Design.AI.Contracts.Types.DataRegionsBuilder;
using GrapeCity.ActiveReports.Design.AI.Reporting.DataRegions;
using GrapeCity.ActiveReports.Design.AI.Reporting.DataRegions.Converters;
using GrapeCity.ActiveReports.Design.AI.Reporting.DataRegions.Converters.Services;
using GrapeCity.ActiveReports.Design.AI.Reporting.DataRegions.Models;
using static GrapeCity.ActiveReports.PageReportModel.Length;

namespace GrapeCity.ActiveReports.AI.Web.Internals
{
    internal sealed class DataRegionsSettingsFactory
    {
        private readonly IEnumerable<SchemaField> fields;
        private readonly string dataSet;
        private readonly System.Globalization.CultureInfo culture;
        private readonly INameCreationService nameCreationService;
        private readonly Unit unit;

        public DataRegionsSettingsFactory(ReportingRequest aIReportingRequest)
        {
            if (aIReportingRequest.Fields == null)
            {
                throw new ArgumentNullException("aIReportingRequest.Fields", "Fields cannot be null");
            }

            // Select is lazy, so this conversion runs again each time the sequence is enumerated;
            // a type string that TypeMappings does not know yields a null Type here rather than an
            // exception.
            fields = aIReportingRequest.Fields.Select(f => new SchemaField(f.Name, TypeMappings.GetFieldType(f.Type))!);

            dataSet = aIReportingRequest.DataSet;
            // A missing Language falls back to the enum's default value, and the null-forgiving
            // operator assumes that default maps to a culture.
            culture = TypeMappings.GetCulture(aIReportingRequest.Language.GetValueOrDefault())!;
            nameCreationService = new DefaultNameCreationService();
            // A missing Unit likewise becomes the Unit enum's default value.
            unit = aIReportingRequest.Unit.GetValueOrDefault();
        }

        public DataRegionsBuilderSettings Create(DataRegionBuilderType dataRegionBuilderType, CancellationToken cancellationToken)
        {
            return new DataRegionsBuilderSettings(
                new BuildSettings(
                    dataRegionBuilderType,
                    fields,
                    cancellationToken,
                    culture),
                new ConverterSettings(fields, dataSet, nameCreationService, unit));
        }
    }
}
