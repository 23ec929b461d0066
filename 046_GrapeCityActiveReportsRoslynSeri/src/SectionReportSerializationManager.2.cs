/*
 * Resolves type names and picks a converter for each type when section reports are serialized.
 * Root lookup always yields SectionReport. GetType searches a fixed series of assemblies and takes
 * the first hit. GetConverter compares the type against a list of dedicated converters and falls
 * back to the base manager.
 */
using GrapeCity.ActiveReports.RoslynSerializer.Common;
using System;
using GrapeCity.ActiveReports.Chart;
using GrapeCity.ActiveReports.Document.Drawing;
using GrapeCity.ActiveReports.SectionReportModel;
using Color = System.Drawing.Color;
using PageSettings = GrapeCity.ActiveReports.PageSettings;

namespace GrapeCity.ActiveReports.RoslynSerializer
{
    public class SectionReportSerializationManager : CodeDomSerializationManager
    {
        /// <summary>
        /// typeName is ignored; every root resolves to SectionReport.
        /// </summary>
        public override Type GetRootType(string typeName)
        {
            return typeof(SectionReport);
        }

        /// <summary>
        /// The two nested enums are matched by their dotted names because Assembly.GetType expects
        /// '+' between a nested type and its parent, so these dotted forms would not resolve. Other
        /// names go to the SectionReport assembly, then the assemblies of Font and Color, then
        /// Type.GetType, and the first non-null result wins.
        /// </summary>
        public override Type GetType(string typeName)
        {
            // Look for enums declared in AR namespaces
            Type type = typeName == "GrapeCity.ActiveReports.SectionReportModel.Parameter.DataType"
                ? typeof(Parameter.DataType)
                : typeName == "GrapeCity.ActiveReports.PageSettings.PrinterCollate"
                    ? typeof(PageSettings.PrinterCollate)
                    : typeof(SectionReport).Assembly.GetType(typeName) ??
                      typeof(Font).Assembly.GetType(typeName) ??
                      typeof(Color).Assembly.GetType(typeName) ??
                      Type.GetType(typeName);

            // The chart assembly is searched last, and only for names containing the chart
            // namespace; any other unresolved name returns null.
            if (type == null && typeName.Contains("GrapeCity.ActiveReports.Chart"))
            {
                type = typeof(ChartArea).Assembly.GetType(typeName);
            }

            return type;
        }

        public override ICodeDomConverter GetConverter(Type type)
        {
            // These checks use exact type equality, so a subclass of any of these types does not
            // match them and falls through to the later checks.
            if (type == typeof(Data.DbDataSource))
            {
                return DbDataSourceConverter.Instance;
            }

            if (type == typeof(MivoVia.StyleSheetRule))
            {
                return StyleSheetRuleCodeDomConverter.Instance;
            }

            if (type == typeof(PaddingEx))
            {
                return PaddingExCodeDomConverter.Instance;
            }

            if (type == typeof(SectionReport))
            {
                return SectionReportCodeDomConverter.Instance;
            }

            if (type == typeof(Barcode))
            {
                return BarcodeCodeDomConverter.Instance;
            }

            if (type == typeof(Font))
            {
                return FontCodeDomConverter.Instance;
            }

            if (type == typeof(CrossSectionLine))
            {
                return CrossSectionLineCodeDomConverter.Instance;
            }

            if (type == typeof(CrossSectionBox))
            {
                return CrossSectionBoxCodeDomConverter.Instance;
            }

            if (type == typeof(Controls.CornersRadius))
            {
                return CornerRadiusCodeDomConverter.Instance;
            }

            if (type == typeof(Parameter))
            {
                return ParameterCodeDomConverter.Instance;
            }

            if (type == typeof(RichTextBox))
            {
                return RichTextBoxCodeDomConverter.Instance;
            }

            if (type == typeof(Picture))
            {
                return PictureCodeDomConverter.Instance;
            }

            if (type == typeof(SubReport))
            {
                return SubreportCodeDomConverter.Instance;
            }

            if (type == typeof(TextBox))
            {
                return TextBoxCodeDomConverter.Instance;
            }

            if (type == typeof(Label))
            {
                return LabelCodeDomConverter.Instance;
            }

            if (type == typeof(ChartControl))
            {
                return ChartCodeDomConverter.Instance;
            }

            if (type == typeof(Axis))
            {
                return ChartAxisCodeDomConverter.Instance;
            }

            if (type == typeof(ChartArea))
            {
                return ChartAreaCodeDomConverter.Instance;
            }

            if (type == typeof(Legend))
            {
                return ChartLegendCodeDomConverter.Instance;
            }

            if (type == typeof(Series))
            {
                return ChartSeriesCodeDomConverter.Instance;
            }

            if (type == typeof(Title))
            {
                return ChartTitleCodeDomConverter.Instance;
            }

            // Only sections are matched by assignability, so the section type and every type
            // derived from it share SectionCodeDomConverter.
            if (typeof(Section).IsAssignableFrom(type))
            {
                return SectionCodeDomConverter.Instance;
            }

            // Any type not matched above is handled by the base manager.
            return base.GetConverter(type);
        }
    }
}
