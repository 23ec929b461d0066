/*
 * Resolves type names to runtime types and picks a converter for each object type met while
 * turning a section report into code or back. The report root is always SectionReport, whatever
 * name is asked for. Type lookup tries a fixed series of assemblies in order, then the chart
 * assembly, and returns null when none match. Converter selection checks exact types first and
 * then any Section subclass before deferring to the base manager. The public conversion entry
 * points create one of these per call and set its class name and namespace state before
 * serializing.
 */
using System;
using System.Linq;
using System.Reflection;
using MivoVia;
using GrapeCity.ActiveReports.Chart;
using GrapeCity.ActiveReports.Data;
using GrapeCity.ActiveReports.Document.Drawing;
using PageSettings = GrapeCity.ActiveReports.PageSettings;
using GrapeCity.ActiveReports.RoslynSerializer.Common;
using GrapeCity.ActiveReports.RoslynSerializer.Common.Converters;

using DataType = GrapeCity.ActiveReports.SectionReportModel.Parameter.DataType;

namespace GrapeCity.ActiveReports.RoslynSerializer
{
    /// <summary>
    /// Provides methods do get objects related to CodeDom.
    /// </summary>
    public class SectionReportSerializationManager : CodeDomSerializationManager
    {
        public SectionReportSerializationManager()
        {
        }

        /// <summary>
        /// The requested name is ignored, so any root type name resolves to SectionReport.
        /// </summary>
        public override Type GetRootType(string typeName) => typeof(SectionReport);

        /// <summary>
        /// Service method to get types from namespaces.
        /// </summary>
        public override Type? GetType(string typeName)
        {
            // Both special names are nested types, and Assembly.GetType expects a plus sign before
            // a nested type's name, so their dotted spellings are mapped explicitly. Other names
            // are tried in the report, Font and System.Drawing assemblies, then by Type.GetType,
            // stopping at the first non-null result.
            Type? type = typeName switch
            {
                "GrapeCity.ActiveReports.SectionReportModel.Parameter.DataType" => typeof(DataType),
                "GrapeCity.ActiveReports.PageSettings.PrinterCollate" => typeof(PageSettings.PrinterCollate),
                _ => typeof(SectionReport).Assembly.GetType(typeName)
                     ?? typeof(Font).Assembly.GetType(typeName)
                     ?? typeof(System.Drawing.Color).Assembly.GetType(typeName)
                     ?? Type.GetType(typeName)
            };

            // Chart types are looked up only after every other source has failed, and only when
            // the name contains the chart namespace, compared case-sensitively; otherwise null is
            // returned.
            if (type == null && typeName.Contains("GrapeCity.ActiveReports.Chart"))
                type = typeof(ChartArea).Assembly.GetType(typeName);

            return type;
        }

        public override ICodeDomConverter GetConverter(Type type)
        {
            // Each check compares the exact type, so a subclass of one of these types does not get
            // that converter and falls through to the later checks.
            if (type == typeof(DbDataSource))
                return DbDataSourceConverter.Instance;

            if (type == typeof(StyleSheetRule))
                return StyleSheetRuleCodeDomConverter.Instance;

            if (type == typeof(PaddingEx))
                return PaddingExCodeDomConverter.Instance;

            if (type == typeof(SectionReport))
                return SectionReportCodeDomConverter.Instance;

            if (type == typeof(SectionReportModel.Barcode))
                return BarcodeCodeDomConverter.Instance;

            if (type == typeof(Font))
                return FontCodeDomConverter.Instance;

            if (type == typeof(SectionReportModel.CrossSectionLine))
                return CrossSectionLineCodeDomConverter.Instance;

            if (type == typeof(SectionReportModel.CrossSectionBox))
                return CrossSectionBoxCodeDomConverter.Instance;

            if (type == typeof(Controls.CornersRadius))
                return CornerRadiusCodeDomConverter.Instance;

            if (type == typeof(SectionReportModel.Parameter))
                return ParameterCodeDomConverter.Instance;

            if (type == typeof(SectionReportModel.RichTextBox))
                return RichTextBoxCodeDomConverter.Instance;

            if (type == typeof(SectionReportModel.Picture))
                return PictureCodeDomConverter.Instance;

            if (type == typeof(SectionReportModel.SubReport))
                return SubreportCodeDomConverter.Instance;

            if (type == typeof(SectionReportModel.TextBox))
                return TextBoxCodeDomConverter.Instance;

            if (type == typeof(SectionReportModel.Label))
                return LabelCodeDomConverter.Instance;

            // These nine control types need no special handling and share the default control
            // converter.
            if ((type == typeof(SectionReportModel.Line))
                || (type == typeof(SectionReportModel.Shape))
                || (type == typeof(SectionReportModel.CheckBox))
                || (type == typeof(SectionReportModel.CustomControl))
                || (type == typeof(SectionReportModel.InputFieldCheckBox))
                || (type == typeof(SectionReportModel.InputFieldText))
                || (type == typeof(SectionReportModel.OleObject))
                || (type == typeof(SectionReportModel.PageBreak))
                || (type == typeof(SectionReportModel.ReportInfo)))
                return ARControlDomConverter.Default;

            if (type == typeof(SectionReportModel.ChartControl))
                return ChartCodeDomConverter.Instance;
            if (type == typeof(Axis))
                return ChartAxisCodeDomConverter.Instance;
            if (type == typeof(ChartArea))
                return ChartAreaCodeDomConverter.Instance;
            if (type == typeof(Legend))
                return ChartLegendCodeDomConverter.Instance;
            if (type == typeof(Series))
                return ChartSeriesCodeDomConverter.Instance;
            if (type == typeof(Title))
                return ChartTitleCodeDomConverter.Instance;

            // Unlike the checks above, this accepts any type derived from Section, so it must stay
            // after the exact-type checks; anything else goes to the base manager.
            if (typeof(SectionReportModel.Section).IsAssignableFrom(type))
                return SectionCodeDomConverter.Instance;

            return base.GetConverter(type);
        }
    }
}
