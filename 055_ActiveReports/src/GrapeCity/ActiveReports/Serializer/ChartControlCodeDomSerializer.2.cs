/*
 * Carries a chart's own XML state through the designer's code round trip, on top of the base
 * control serializer. Serialize lets the base emit its statements, then appends an assignment of
 * the chart's XML to its Tag property. Deserialize lets the base rebuild the control, takes the
 * first Tag string assignment, loads it back into the chart and clears Tag. It then attaches this
 * serializer to the sited instance and raises a change notification, so the next save passes
 * through Serialize again. Each failure is caught and written to debug output, leaving the base
 * result as it was.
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
using SectionModel = GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports.Serializer
{
    /// <summary>
    /// Represents custom code DOM serializer for <see cref="SectionModel.ChartControl"/>.
    /// </summary>
    public class ChartControlCodeDomSerializer : ControlCodeDomSerializer
    {
        /// <inheritdoc />
        public override object Serialize(IDesignerSerializationManager manager, object value)
        {
            // The base result comes back unchanged unless it is a statement collection and the
            // value is a chart; only then is the XML statement added.
            object codeObject = base.Serialize(manager, value);
            if (codeObject is CodeStatementCollection collection &&
                value is SectionModel.ChartControl chart)
            {
                try
                {
                    string chartXml = GetChartXml(chart);
                    // A null or empty string, which GetChartXml returns on any failure, adds
                    // nothing.
                    if (!string.IsNullOrEmpty(chartXml))
                    {
                        // The component's design-time name becomes a plain variable reference, so
                        // the generated code reads name.Tag = "<chart xml>", placed after the base
                        // statements.
                        string resolveName = manager.GetName(value);
                        if (!string.IsNullOrEmpty(resolveName))
                        {
                            CodeAssignStatement chartXmlAssignment = new CodeAssignStatement(new CodePropertyReferenceExpression(new CodeVariableReferenceExpression(resolveName), nameof(SectionModel.ChartControl.Tag)), new CodePrimitiveExpression(chartXml));
                            collection.Add(chartXmlAssignment);
                        }
                        else
                        {
                            Debug.WriteLine("Could not resolve name for ChartControl.");
                        }
                    }
                }
                catch (Exception e)
                {
                    Debug.WriteLine(e);
                }
            }

            return codeObject;
        }

        /// <inheritdoc />
        public override object Deserialize(IDesignerSerializationManager manager, object codeObject)
        {
            object instance = base.Deserialize(manager, codeObject);
            // deserialize chart xml
            if (instance is SectionModel.ChartControl chart)
            {
                try
                {
                    if (codeObject is CodeStatementCollection collection)
                    {
                        string chartXml = null;

                        // Matching uses only the property name and a string literal, whatever
                        // object the property belongs to; the first match wins and any later Tag
                        // assignment is ignored.
                        foreach (CodeStatement statement in collection)
                        {
                            // chart.Tag = charXml (encoded in code as primitive string)
                            if (statement is CodeAssignStatement assignment &&
                                assignment.Left is CodePropertyReferenceExpression property &&
                                property.PropertyName == "Tag" &&
                                assignment.Right is CodePrimitiveExpression primitive &&
                                primitive.Value is string propValue)
                            {
                                chartXml = propValue;
                                break;
                            }
                        }

                        // With no such statement, the chart keeps the state the base
                        // deserialization gave it.
                        if (!string.IsNullOrEmpty(chartXml))
                        {
                            // restore xml into a new chart
                            chart.BeginInit();
                            // RestoreChartXml catches its own errors, so Tag is still cleared and
                            // EndInit still runs when the XML cannot be read.
                            RestoreChartXml(chart, chartXml);
                            chart.Tag = null; // remove it (as compiled code should not have it)
                            chart.EndInit();
                        }
                    }
                }
                catch (Exception ex)
                {
                    Debug.WriteLine(ex);
                }
            }

            // register custom serializer for this chart, so next time when we serialize
            // this control again, we use custom behavior
            if (instance is IComponent component && component.Site != null)
            {
                try
                {
                    // TypeDescriptor.AddAttributes affects only this instance, not the
                    // ChartControl type, so other charts keep their current serializer until they
                    // pass through here.
                    DesignerSerializerAttribute designerSerializer = new DesignerSerializerAttribute(typeof(ChartControlCodeDomSerializer), typeof(CodeDomSerializer));
                    TypeDescriptor.AddAttributes(instance, new Attribute[] { designerSerializer });

                    // Passing no member and no values reports the component as a whole as changed,
                    // not one property.
                    if (component.Site.GetService(typeof(IComponentChangeService)) is IComponentChangeService changeService)
                        changeService.OnComponentChanged(component, null, null, null);
                }
                catch (Exception ex)
                {
                    Debug.WriteLine(ex);
                }
            }
            return instance;
        }

        /// <summary>
        /// Writes the chart into an element named ChartControl, which becomes the document root
        /// only when WriteXml reports success; InnerXml then returns the whole document as one
        /// string. Any other outcome, including a chart that is not an IPersistControl, yields
        /// null.
        /// </summary>
        private string GetChartXml(SectionModel.ChartControl chart)
        {
            try
            {
                if (chart is IPersistControl persistControl)
                {
                    XmlDocument chartXml = new XmlDocument();
                    XmlElement chartElem = chartXml.CreateElement(nameof(SectionModel.ChartControl));
                    bool ok = persistControl.WriteXml(chartElem);
                    if (ok)
                    {
                        chartXml.AppendChild(chartElem);
                        return chartXml.InnerXml;
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex);
            }
            return null;
        }

        private void RestoreChartXml(SectionModel.ChartControl chart, string xml)
        {
            try
            {
                if (!(chart is IPersistControl persistControl))
                    return;

                // DTDs are prohibited and no resolver is set, so input carrying a DTD throws, and
                // is caught below, and no external resource is fetched while loading.
                XmlDocument chartXml = new XmlDocument();
                XmlReaderSettings settings = new XmlReaderSettings
                {
                    DtdProcessing = DtdProcessing.Prohibit,
                    XmlResolver = null,
                };
                using (XmlReader xr = XmlReader.Create(new StringReader(xml), settings))
                {
                    chartXml.Load(xr);
                }

                // ReadXml gets the root element, the same one GetChartXml wraps the chart in.
                if (chartXml.DocumentElement != null)
                    persistControl.ReadXml(chartXml.DocumentElement);
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex);
            }
        }
    }
}
