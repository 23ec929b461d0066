/*
 * Reads and writes the XML element for a subreport report item. Reading passes each child element
 * to a callback that first tries the shared report-item elements, then the subreport-specific
 * names, and returns false for anything it doesn't match. Nested parameters are read by a second
 * callback of the same shape. Writing emits one Subreport element with its children in a fixed
 * order, leaves out most values that are empty or equal to a default, and hands the parameter list
 * to a helper.
 */
namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
    using GrapeCity.ActiveReports.PageReportModel;
    using GrapeCity.ActiveReports.Rdl.Tools;
    using GrapeCity.Enterprise.Data.Expressions;
    using System;
    using System.Xml;

    sealed class SubreportSerializer : ReportItemSerializerBase<Subreport>
    {
        public SubreportSerializer(RdlSerializationContext manager) : base(manager, "Subreport")
        {
        }

        protected override void ReadProperties2(RdlXmlReader r, Subreport value)
        {
            // The first lambda handles one child element and returns true when it consumed it; the
            // second copies the element's Name attribute onto the subreport.
            ReadItemProperties(r, value, (d, r2, parent) =>
            {
                // Shared report-item elements are tried before the switch, so a name matched there
                // never reaches the subreport cases below.
                if (ReadReportItemAttribute(r2, d, parent)) return true;

                switch (r2.LocalName)
                {
                    case "InheritStyleSheet":
                        d.InheritStyleSheet = r2.Read(d.InheritStyleSheet);
                        return true;
                    case "MergeTransactions":
                        d.MergeTransactions = r2.Read(d.MergeTransactions);
                        return true;
                    case "OverflowName":
                        d.OverflowName = r2.ReadString();
                        return true;
                    case "KeepTogether":
                        d.KeepTogether = r2.Read(d.KeepTogether);
                        return true;
                    case "Action":
                        d.Action = parent.ReadSurrogate<GrapeCity.ActiveReports.PageReportModel.Action>(r2);
                        return true;
                    case "NoRows":
                        d.NoRows = ReadExpression(r2);
                        return true;
                    case "Parameters":
                        // Parsed parameters are appended to the existing collection rather than
                        // replacing it, so items already present stay in front. Each Parameter
                        // takes its Name from its attribute; only Omit and Value children are
                        // read, both as expressions, and any other child returns false.
                        d.Parameters.AddRange(parent.ReadNewItemCollection<Parameter>(r2, new ParameterCollection(), "Parameter", (d2, r3, parent2) =>
                        {
                            switch (r3.LocalName)
                            {
                                case "Omit":
                                    d2.Omit = ReadBooleanExpression(r3);
                                    return true;
                                case "Value":
                                    d2.Value = ReadExpression(r3);
                                    return true;
                            }

                            return false;
                        }, (d2, r3) => d2.Name = r3.GetAttribute("Name"), false));
                        return true;
                    case "ReportName":
                        d.ReportName = r2.ReadString();
                        return true;
                    case "SubstituteThemeOnSubreport":
                        d.SubstituteThemeOnSubreport = r2.Read(d.SubstituteThemeOnSubreport);
                        return true;
                    case "LayerName":
                        d.LayerName = r2.ReadString();
                        return true;
                    case "LinkToChild":
                        d.LinkToChild = r2.ReadString();
                        return true;
                    case "PageName":
                        d.PageName = r2.ReadString();
                        return true;
                }

                return false;
            }, (d, r2) => d.Name = r2.GetAttribute("Name"));
        }

        protected override void WriteProperties2(XmlWriter w, Subreport d)
        {
            w.WriteStartElement("Subreport");
            w.WriteAttributeString("Name", d.Name);
            WriteReportItemAttributes(w, d);
            WriteSurrogateNamed(d.Action, "Action", w);
            WriteSurrogateNamed(d.Custom, "Custom", w);

            // DataElementName is written only when it is non-empty and differs from Name; for
            // example, Name "Sub1" with DataElementName "Sub1" writes nothing.
            if (d.DataElementName.Length > 0 && d.DataElementName != d.Name)
                w.WriteElementString("DataElementName", d.DataElementName);
            
            if (d.DataElementOutput != Manager2.Defaults.DataElementOutputDefault)
                w.WriteElementString("DataElementOutput", d.DataElementOutput.ToString());
            
            if (d.KeepTogether != Manager2.Defaults.KeepTogetherDefault)
                w.WriteElementString("KeepTogether", XmlConvert.ToString(d.KeepTogether));
            
            WriteValue(w, "Label", d.Label, IsNotNullOrEmptyExpression);
            WriteValue(w, "LinkToChild", d.LinkToChild, HasText);
            // MergeTransactions is written only when true, so false is expressed by leaving the
            // element out.
            if (d.MergeTransactions)
                w.WriteElementString("MergeTransactions", XmlConvert.ToString(d.MergeTransactions));
            // SubstituteThemeOnSubreport is written only when true and InheritStyleSheet only when
            // false; both go through WriteDDElementString with the serialization manager rather
            // than a plain element write.
            if (d.SubstituteThemeOnSubreport)
                WriterExtensions.WriteDDElementString(w, "SubstituteThemeOnSubreport", XmlConvert.ToString(d.SubstituteThemeOnSubreport), Manager2);
            if (!d.InheritStyleSheet)
                WriterExtensions.WriteDDElementString(w, "InheritStyleSheet", XmlConvert.ToString(d.InheritStyleSheet), Manager2);
            WriteValue(w, "NoRows", d.NoRows, IsNotNullOrEmptyExpression);


            if (d.Parameters != null)
                WriteParameters(d.Parameters, w);

            // ReportName is always written, even when it is empty.
            w.WriteElementString("ReportName", d.ReportName);
            WriteValue(w, "ToolTip", d.ToolTip, IsNotNullOrEmptyExpression);

            if (!string.IsNullOrEmpty(d.OverflowName))
                WriterExtensions.WriteDDElementString(w, "OverflowName", d.OverflowName, Manager2);
            WriteValue(w, "PageName", d.PageName, IsNotNullOrEmptyExpression);
            w.WriteEndElement();
        }

        /// <summary>
        /// Writes nothing when the collection is null or empty, or when the first parameter has an
        /// empty name; only the first name is checked, so later unnamed parameters are still
        /// written.
        /// </summary>
        private void WriteParameters(ParameterCollection d, XmlWriter w)
        {
            if (d == null) return;
            if (d.Count == 0) return;
            if (d[0].Name.Length == 0) return; // Skip if we don't have an original set of parameters to write.
            w.WriteStartElement("Parameters");
            foreach (Parameter p in d)
            {
                w.WriteStartElement("Parameter");
                w.WriteAttributeString("Name", p.Name);
                // Omit is written only when its text is non-empty and its expression isn't exactly
                // "false"; the comparison is case-sensitive, so "False" would still be written.
                if (((string)p.Omit).Length > 0 && p.Omit.Expression != "false")
                    w.WriteElementString("Omit", (string)p.Omit);
                // A Value element is emitted for every parameter; an empty-string expression
                // produces an empty Value element rather than leaving it out.
                if (p.Value != ExpressionInfo.EmptyString)
                    w.WriteElementString("Value", (string)p.Value);
                else
                    w.WriteElementString("Value", "");
                w.WriteEndElement();
            }

            w.WriteEndElement();
        }
    }
}
