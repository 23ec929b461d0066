/*
 * Extends control CodeDom serialization for ChartControl so its chart settings survive in the
 * designer's generated code. On save it asks the chart, through IPersistControl, for its XML and
 * appends an assignment of that XML string to the control's Tag property. On load it finds that
 * Tag assignment among the statements, feeds the XML back through IPersistControl.ReadXml inside a
 * BeginInit/EndInit pair and clears Tag, then re-attaches this serializer and raises a
 * component-changed notice. Every failure is written to debug output and swallowed, so a broken
 * chart still leaves the base serialization result in place.
 */
using System;
using System.CodeDom;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Diagnostics;
using System.IO;
using System.Xml;
using GrapeCity.ActiveReports.Controls.Design;
using GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports.Serializer
{
    /// <summary>
    /// Serializes the ChartControl.
    /// </summary>
    public class ChartControlCodeDomSerializer : ControlCodeDomSerializer
    {
        /// <inheritdoc/>
        public override object Serialize(IDesignerSerializationManager manager, object value)
        {
            // The base class produces the ordinary property statements; the extra Tag line is
            // added only when that result is a statement collection and the value is a chart.
            var result = base.Serialize(manager, value);
            if (result is CodeStatementCollection statements &&
                value is ChartControl chart)
            {
                try
                {
                    // Null when the chart is not an IPersistControl, when WriteXml returns false
                    // or when it throws; in each of those cases no statement is added.
                    string xml = GetChartXml(chart);
                    if (!String.IsNullOrEmpty(xml))
                    {
                        // The name the generated code uses for this control; if it is "chart1",
                        // the emitted line reads chart1.Tag = "<ChartControl ...>".
                        string varName = manager.GetName(value);
                        if (!String.IsNullOrEmpty(varName))
                        {
                            var tagAssign = new CodeAssignStatement(
                                new CodePropertyReferenceExpression(new CodeVariableReferenceExpression(varName), "Tag"),
                                new CodePrimitiveExpression(xml)
                            );
                            // Added after the base statements, so on load the Tag assignment runs
                            // as an ordinary statement after the other properties are set.
                            statements.Add(tagAssign);
                        }
                        else
                        {
                            Debug.WriteLine("Could not resolve name for ChartControl.");
                        }
                    }
                }
                catch (Exception ex)
                {
                    Debug.WriteLine(ex);
                }
            }

            return result;
        }

        /// <inheritdoc/>
        public override object Deserialize(IDesignerSerializationManager manager, object codeObject)
        {
            // Runs every statement, including the Tag assignment, so at this point chart.Tag holds
            // the raw XML string.
            var result = base.Deserialize(manager, codeObject);
            if (result is ChartControl chart)
            {
                try
                {
                    if (codeObject is CodeStatementCollection statements)
                    {
                        string xml = null;
                        // Only the first Tag assignment with a string literal is used; any later
                        // ones are ignored.
                        foreach (var statement in statements)
                        {
                            if (statement is CodeAssignStatement assign &&
                                assign.Left is CodePropertyReferenceExpression propRef &&
                                propRef.PropertyName == "Tag" &&
                                assign.Right is CodePrimitiveExpression primitiveValue &&
                                primitiveValue.Value is string value)
                            {
                                xml = value;
                                break;
                            }
                        }
                        if (!String.IsNullOrEmpty(xml))
                        {
                            ((System.ComponentModel.ISupportInitialize)(chart)).BeginInit();
                            // Restoring runs inside the chart's ISupportInitialize bracket opened
                            // above and closed after Tag is reset.
                            RestoreChartXml(chart, xml);
                            // Clears the XML that base.Deserialize placed in Tag, so it does not
                            // stay on the live control.
                            chart.Tag = null;
                            ((System.ComponentModel.ISupportInitialize)(chart)).EndInit();
                        }
                    }
                }
                catch (Exception ex)
                {
                    Debug.WriteLine(ex);
                }
            }

            // Runs for any sited component result, even when no chart XML was found.
            if (result is IComponent component && component.Site != null)
            {
                try
                {
                    // it looks like all attributes are gone after BeginInit
                    DesignerSerializerAttribute dsattr = new DesignerSerializerAttribute(typeof(ChartControlCodeDomSerializer), typeof(CodeDomSerializer));
                    // Adding the attribute on the instance makes later TypeDescriptor lookups for
                    // this component name ChartControlCodeDomSerializer as its CodeDom serializer
                    // again.
                    TypeDescriptor.AddAttributes(result, dsattr);

                    // this is enough to refresh Properties window
                    var changeService = component.Site.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
                    // Null member and old and new values mark the whole component as changed
                    // rather than a single property.
                    if (changeService != null) changeService.OnComponentChanged(component, null, null, null);
                }

                catch (Exception ex)
                {
                    Debug.WriteLine(ex);
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the document's XML with a single ChartControl root holding whatever WriteXml
        /// wrote, or null on any failure.
        /// </summary>
        private string GetChartXml(ChartControl chart)
        {
            try
            {
                IPersistControl serializable = chart as IPersistControl;
                if (serializable != null)
                {
                    // Create xmldocument
                    XmlDocument xmlDocument = new XmlDocument();

                    // Create root element.
                    XmlElement xmlElement = xmlDocument.CreateElement("ChartControl");
                    bool result = serializable.WriteXml(xmlElement);
                    if (result)
                    {
                        // The element becomes the root only after WriteXml reports success; a
                        // false result discards the document.
                        xmlDocument.AppendChild(xmlElement);
                        return xmlDocument.InnerXml;
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex);
            }
            return null;
        }

        private void RestoreChartXml(ChartControl chart, string xml)
        {
            try
            {
                IPersistControl serializable = chart as IPersistControl;
                // A chart that is not an IPersistControl keeps its current settings.
                if (serializable == null) return;

                XmlDocument doc = new XmlDocument();
                // With DTD processing prohibited, a string containing a DTD raises an
                // XmlException, caught below, leaving the chart unchanged; the null resolver stops
                // external resources from being fetched.
                var settings = new XmlReaderSettings
                {
                    DtdProcessing = DtdProcessing.Prohibit,
                    XmlResolver = null
                };
                using (XmlReader reader = XmlReader.Create(new StringReader(xml), settings))
                {
                    doc.Load(reader);
                }
                // ReadXml receives the root element, matching the ChartControl element GetChartXml
                // wrote.
                if (doc.DocumentElement != null)
                    serializable.ReadXml(doc.DocumentElement);
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex);
            }
        }
    }
}
