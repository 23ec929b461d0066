/*
 * Request model for data region generation: a data set name, named fields, and an optional unit
 * and language that stay null when not supplied.
 */
using System.Collections.Generic;
using GrapeCity.ActiveReports.AI.Web.Models;
using static GrapeCity.ActiveReports.PageReportModel.Length;

namespace GrapeCity.ActiveReports.AI.Web.Internals
{
    internal sealed class ReportingRequest
    {
        public string DataSet { get; set; }

        public List<NamedTypeInfo> Fields { get; set; }

        public Unit? Unit { get; set; }

        public ControlLanguage? Language { get; set; }
    }
}
