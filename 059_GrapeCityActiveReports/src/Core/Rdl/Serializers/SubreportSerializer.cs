/*
 * Reads and writes the Subreport element of a report definition, moving values between its XML
 * child elements and a Subreport model object. ReadElement hands blu two callbacks: one matches
 * each child element by local name and returns true when it consumed it, the other copies the Name
 * attribute. WriteElement writes the element, its Name attribute and the output of bnu, then the
 * children in a fixed order. Many values are left out when they match a default or are empty, and
 * WriteParameters writes the nested parameter list.
 */
using System;
using System.Xml;
using System.Linq;
using System.Collections.Generic;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Shared.ComponentModel;

namespace GrapeCity.ActiveReports.Core.Rdl.Serializers
{
    // <Subreport Name="Subreport">
    internal sealed class SubreportSerializer : ReportItemSerializerBase<GrapeCity.ActiveReports.PageReportModel.Subreport>
    {
        /// <summary>
        /// The base class gets the element name "Subreport", and this serializer reads and writes
        /// that element.
        /// </summary>
        public SubreportSerializer(ImportManager manager)
            : base(manager, @"Subreport")
        {
        }
        protected override void ReadElement(RdlXmlReader reader, GrapeCity.ActiveReports.PageReportModel.Subreport subreport)
        {
            this.blu(reader, subreport, (report, element, context) =>
            {
                // bnt gets each child first; when it returns true the switch is skipped, so a name
                // it handles never reaches the cases below.
                if (bnt(element, report, context))
                {
                    return true;
                }
                switch (element.LocalName)
                {
                case @"InheritStyleSheet":
                    report.InheritStyleSheet = ReaderExtensions.Read(element, report.InheritStyleSheet);
                    return true;
                case @"SubstituteThemeOnSubreport":
                    report.SubstituteThemeOnSubreport = ReaderExtensions.Read(element, report.SubstituteThemeOnSubreport);
                    return true;
                case @"Action":
                    report.Action = context.blh<GrapeCity.ActiveReports.PageReportModel.Action>(element);
                    return true;
                case @"KeepTogether":
                    report.KeepTogether = ReaderExtensions.Read(element, report.KeepTogether);
                    return true;
                case @"LayerName":
                    report.LayerName = element.ReadString();
                    return true;
                case @"LinkToChild":
                    report.LinkToChild = element.ReadString();
                    return true;
                case @"MergeTransactions":
                    report.MergeTransactions = ReaderExtensions.Read(element, report.MergeTransactions);
                    return true;
                case @"NoRows":
                    report.NoRows = ElementReader<GrapeCity.ActiveReports.PageReportModel.Subreport>.blr(element);
                    return true;
                case @"OverflowName":
                    report.OverflowName = element.ReadString();
                    return true;
                case @"Parameters":
                    // Parameter children are read into a fresh collection, which is then appended
                    // with AddRange, so parameters already in the list stay. In the inner callback
                    // Omit and Value are matched, any other child returns false, and the second
                    // callback takes Name from the attribute.
                    report.Parameters.AddRange(context.bmd<GrapeCity.ActiveReports.PageReportModel.Parameter>(element, new GrapeCity.ActiveReports.PageReportModel.ParameterCollection(), @"Parameter", (parameter, parameterReader, parameterContext) =>
                    {
                        switch (parameterReader.LocalName)
                        {
                        case @"Omit":
                            parameter.Omit = ElementReader<GrapeCity.ActiveReports.PageReportModel.Subreport>.blq(parameterReader);
                            return true;
                        case @"Value":
                            parameter.Value = ElementReader<GrapeCity.ActiveReports.PageReportModel.Subreport>.blr(parameterReader);
                            return true;
                        default:
                            return false;
                        }
                    }, (parameter, parameterReader) =>
                    {
                        parameter.Name = parameterReader.GetAttribute(@"Name");
                    }, false));
                    return true;
                case @"PageName":
                    report.PageName = element.ReadString();
                    return true;
                case @"ReportName":
                    report.ReportName = element.ReadString();
                    return true;
                }
                // A false return tells blu that neither bnt nor this switch handled the element.
                return false;
            }, (report, element) =>
            {
                report.Name = element.GetAttribute(@"Name");
            });
        }
        /// <summary>
        /// Elements are written in the order below; the reader matches by local name, so changing
        /// this order changes only the output layout.
        /// </summary>
        protected override void WriteElement(System.Xml.XmlWriter writer, GrapeCity.ActiveReports.PageReportModel.Subreport subreport)
        {
            writer.WriteStartElement(@"Subreport");
            writer.WriteAttributeString(@"Name", subreport.Name);
            this.bnu(writer, subreport);
            bli(subreport.Action, @"Action", writer);
            bli(subreport.Custom, @"Custom", writer);
            // DataElementName is skipped when empty or equal to Name; a subreport named "Sub1"
            // with DataElementName "Sub1" writes nothing here.
            if (0 < subreport.DataElementName.Length && subreport.DataElementName != subreport.Name)
            {
                writer.WriteElementString(@"DataElementName", subreport.DataElementName);
            }
            // DataElementOutput and KeepTogether are written only when they differ from the
            // defaults held by ebz.Defaults.
            if (subreport.DataElementOutput != ebz.Defaults.DataElementOutputDefault)
            {
                writer.WriteElementString(@"DataElementOutput", subreport.DataElementOutput.ToString());
            }
            if (subreport.KeepTogether != ebz.Defaults.KeepTogetherDefault)
            {
                writer.WriteElementString(@"KeepTogether", XmlConvert.ToString(subreport.KeepTogether));
            }
            ElementReader<GrapeCity.ActiveReports.PageReportModel.Subreport>.bmp<ExpressionInfo>(writer, @"Label", subreport.Label, new Predicate<ExpressionInfo>[] { ElementReader<GrapeCity.ActiveReports.PageReportModel.Subreport>.bmm });
            ElementReader<GrapeCity.ActiveReports.PageReportModel.Subreport>.bmp<string>(writer, @"LinkToChild", subreport.LinkToChild, new Predicate<string>[] { ElementReader<GrapeCity.ActiveReports.PageReportModel.Subreport>.bmj });
            // MergeTransactions and SubstituteThemeOnSubreport are written only when true, so
            // false is the value implied by their absence.
            if (false != subreport.MergeTransactions)
            {
                writer.WriteElementString(@"MergeTransactions", XmlConvert.ToString(subreport.MergeTransactions));
            }
            if (false != subreport.SubstituteThemeOnSubreport)
            {
                WriterExtensions.WriteDDElementString(writer, @"SubstituteThemeOnSubreport", XmlConvert.ToString(subreport.SubstituteThemeOnSubreport), ebz);
            }
            // InheritStyleSheet is the reverse: it is written only when false, so true is implied
            // when the element is missing.
            if (!subreport.InheritStyleSheet)
            {
                WriterExtensions.WriteDDElementString(writer, @"InheritStyleSheet", XmlConvert.ToString(subreport.InheritStyleSheet), ebz);
            }
            ElementReader<GrapeCity.ActiveReports.PageReportModel.Subreport>.bmp<ExpressionInfo>(writer, @"NoRows", subreport.NoRows, new Predicate<ExpressionInfo>[] { ElementReader<GrapeCity.ActiveReports.PageReportModel.Subreport>.bmm });
            // This guard stops a null collection here, and WriteParameters also returns early for
            // a null or empty collection.
            if (null != subreport.Parameters)
            {
                WriteParameters(subreport.Parameters, writer);
            }
            // ReportName is written every time, even when empty, unlike the optional elements
            // around it.
            writer.WriteElementString(@"ReportName", subreport.ReportName);
            ElementReader<GrapeCity.ActiveReports.PageReportModel.Subreport>.bmp<ExpressionInfo>(writer, @"ToolTip", subreport.ToolTip, new Predicate<ExpressionInfo>[] { ElementReader<GrapeCity.ActiveReports.PageReportModel.Subreport>.bmm });
            // OverflowName is written only when it is neither null nor empty.
            if (!string.IsNullOrEmpty(subreport.OverflowName))
            {
                WriterExtensions.WriteDDElementString(writer, @"OverflowName", subreport.OverflowName, ebz);
            }
            ElementReader<GrapeCity.ActiveReports.PageReportModel.Subreport>.bmp<ExpressionInfo>(writer, @"PageName", subreport.PageName, new Predicate<ExpressionInfo>[] { ElementReader<GrapeCity.ActiveReports.PageReportModel.Subreport>.bmm });
            writer.WriteEndElement();
        }
        private void WriteParameters(GrapeCity.ActiveReports.PageReportModel.ParameterCollection parameters, System.Xml.XmlWriter writer)
        {
            // With no parameters, no Parameters element is written at all.
            if (null == parameters || 0 == parameters.Count)
            {
                return;
            }
            // Only the first parameter's Name is checked: for a list with names "" and "P2", the
            // whole Parameters element is left out.
            if (0 == parameters[0].Name.Length)
            {
                return;
            }
            writer.WriteStartElement(@"Parameters");
            foreach (GrapeCity.ActiveReports.PageReportModel.Parameter item in parameters)
            {
                writer.WriteStartElement(@"Parameter");
                writer.WriteAttributeString(@"Name", item.Name);
                // Omit is left out when empty or when its expression is exactly "False". The
                // comparison is ordinal and case-sensitive, so "false" or "=False" is still
                // written.
                if (0 < ((string)item.Omit).Length && item.Omit.Expression != @"False")
                {
                    writer.WriteElementString(@"Omit", (string)item.Omit);
                }
                // Each Parameter always gets a Value element; an empty-string expression produces
                // an empty Value element instead of leaving it out.
                if (item.Value != ExpressionInfo.EmptyString)
                {
                    writer.WriteElementString(@"Value", (string)item.Value);
                }
                else
                {
                    writer.WriteElementString(@"Value", string.Empty);
                }
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }
    }
}
