/*
 * Round-trips a chart's settings through designer-generated code as an XML string. Serialize lets
 * the base ControlCodeDomSerializer emit the control's statements, then appends "name.Tag =
 * <xml>", built from the chart's IPersistControl output. Deserialize runs the base pass, looks for
 * a string assigned to a Tag property, feeds it back through IPersistControl.ReadXml and clears
 * Tag. It then attaches this serializer to the sited component and raises a change notification.
 * Every step is wrapped so that a failure drops only the chart XML, not the rest of the
 * serialization.
 */
using System;
using System.CodeDom;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.IO;
using System.Xml;
using GrapeCity.ActiveReports.Controls.Design;
using GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports.Serializer
{
    /// <summary>
    /// ChartControl的代码序列化器，将图表设置以xml字符串的形式保存到Tag属性的赋值语句中。
    /// </summary>
    public class ChartControlCodeDomSerializer : ControlCodeDomSerializer
    {
        /// <summary>
        /// 在基类序列化结果中追加将图表xml赋值给Tag属性的语句
        /// </summary>
        /// <param name="manager">指定的序列化manager</param>
        /// <param name="value">待序列化的值</param>
        /// <returns>修改序列化的结果</returns>
        public override object Serialize(IDesignerSerializationManager manager, object value)
        {
            // The base pass handles resources and statement pruning for ordinary properties; the
            // chart XML is added on top of its result.
            object obj = base.Serialize(manager, value);

            if (obj is CodeStatementCollection statements)
            {
                if (value is ChartControl chart)
                {
                    try
                    {
                        var xml = GetChartXml(chart);
                        // Nothing is appended when the chart produced no XML, for example when
                        // WriteXml returns false.
                        if (!string.IsNullOrEmpty(xml))
                        {
                            var name = manager.GetName(value);
                            // The generated statement refers to the component by its manager name,
                            // so a component without a name gets no Tag statement.
                            if (!string.IsNullOrEmpty(name))
                            {
                                // Builds name.Tag = "<xml>" with the XML as a string literal, for
                                // example chart1.Tag = "<ChartControl>...</ChartControl>".
                                var statement = new CodeAssignStatement(
                                    new CodePropertyReferenceExpression(
                                        new CodeVariableReferenceExpression(name),
                                        nameof(ChartControl.Tag)),
                                    new CodePrimitiveExpression(xml));

                                statements.Add(statement);
                            }
                        }
                    }
                    catch (Exception)
                    {
                        // ignored
                    }
                }
            }
            return obj;
        }

        /// <summary>
        /// 从Tag属性的赋值语句中读取图表xml并恢复图表，并为组件注册此序列化器.
        /// </summary>
        /// <param name="manager">指定的序列化manager</param>
        /// <param name="codeObject">待反序列化的代码对象</param>
        /// <returns>反序列化的结果</returns>
        public override object Deserialize(IDesignerSerializationManager manager, object codeObject)
        {
            object obj = base.Deserialize(manager, codeObject);

            if (obj is ChartControl chart)
            {
                try
                {
                    if (codeObject is CodeStatementCollection statements)
                    {
                        string xml = null;
                        // Takes the first string literal assigned to a property named Tag in these
                        // statements.
                        foreach (object s in statements)
                        {
                            if (s is CodeAssignStatement cas)
                            {
                                if (cas.Left is CodePropertyReferenceExpression cpre)
                                {
                                    if (cpre.PropertyName == nameof(ChartControl.Tag))
                                    {
                                        if (cas.Right is CodePrimitiveExpression cpe)
                                        {
                                            if (cpe.Value is string s2)
                                            {
                                                xml = s2;
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // Restoring is bracketed by ISupportInitialize BeginInit/EndInit, the
                        // standard signal for batched initialization. Tag is reset afterwards so
                        // it holds no value once the restore is done.
                        if (!string.IsNullOrEmpty(xml))
                        {
                            ((ISupportInitialize)chart).BeginInit();
                            RestoreChartXml(chart, xml);
                            chart.Tag = null;
                            ((ISupportInitialize)chart).EndInit();
                        }
                    }
                }
                catch (Exception)
                {
                    // ignored
                }
            }

            // Applies to any sited component returned by the base pass, not only charts. The
            // instance-level DesignerSerializerAttribute means TypeDescriptor-based serializer
            // lookups for this object find this class. OnComponentChanged with null members tells
            // the change service that the component was modified.
            if (obj is IComponent component)
            {
                if (component.Site != null)
                {
                    try
                    {
                        var attr = new DesignerSerializerAttribute(
                            typeof(ChartControlCodeDomSerializer),
                            typeof(CodeDomSerializer));
                        TypeDescriptor.AddAttributes(obj, attr);

                        if (component.Site.GetService(typeof(IComponentChangeService)) is IComponentChangeService ccs)
                        {
                            ccs.OnComponentChanged(component, null, null, null);
                        }
                    }
                    catch (Exception)
                    {
                        // ignored
                    }
                }
            }

            return obj;
        }

        /// <summary>
        /// 取当前chart的xml字符串
        /// </summary>
        /// <param name="chart">图表控件</param>
        /// <returns>序列化后的字符串</returns>
        private string GetChartXml(ChartControl chart)
        {
            try
            {
                if (chart is IPersistControl pc)
                {
                    // The root element is named ChartControl and is attached to the document only
                    // after WriteXml reports success; InnerXml then returns that single element as
                    // text.
                    var xmlDoc = new XmlDocument();
                    var xmlElement = xmlDoc.CreateElement(nameof(ChartControl));
                    if (pc.WriteXml(xmlElement))
                    {
                        xmlDoc.AppendChild(xmlElement);
                        return xmlDoc.InnerXml;
                    }
                }
            }
            catch (Exception)
            {
                // ignored
            }
            // Returns null on failure or when the control does not implement IPersistControl;
            // Serialize treats both as nothing to add.
            return null;
        }

        /// <summary>
        /// 解析xml字符串，恢复chart
        /// </summary>
        /// <param name="chart">恢复结果图表</param>
        /// <param name="xml">序列化后的字符串</param>
        private void RestoreChartXml(ChartControl chart, string xml)
        {
            try
            {
                if (!(chart is IPersistControl pc))
                {
                    return;
                }

                var xmlDoc = new XmlDocument();
                // With DTDs prohibited and no resolver, XML that contains a DTD throws. The
                // exception is swallowed below, and the chart keeps its current settings.
                var xmlReaderSettings = new XmlReaderSettings {DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null};
                using (XmlReader reader = XmlReader.Create(new StringReader(xml), xmlReaderSettings))
                {
                    xmlDoc.Load(reader);
                }

                if (xmlDoc.DocumentElement != null)
                {
                    // ReadXml receives the root element, mirroring the element that GetChartXml
                    // handed to WriteXml.
                    pc.ReadXml(xmlDoc.DocumentElement);
                }
            }
            catch (Exception)
            {
                // ignored
            }
        }
    }
}
