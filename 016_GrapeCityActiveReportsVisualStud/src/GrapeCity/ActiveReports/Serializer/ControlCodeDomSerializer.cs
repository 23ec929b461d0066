/*
 * Customizes designer code generation for section-report controls. Serialize temporarily registers
 * a provider whose wrapper sends byte[] properties to the invariant resource file, then runs the
 * Component serializer. It then walks the generated property assignments. It drops assignments for
 * a fixed set of properties and moves Html, RTF and ImageBase64String values into resources,
 * keeping at most one of Html and RTF. It also drops empty barcode option literals. Deserialize
 * runs the same base serializer and then reapplies property values stored in resources.
 */
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;

namespace GrapeCity.ActiveReports.Serializer
{
    /// <summary>
    /// 序列化器，用来定制Images、Html、RTF属性的序列化方式
    /// </summary>
    public class ControlCodeDomSerializer : CodeDomSerializer
    {
        /// <summary>
        /// 用来定制object对应属性的序列化方式。
        /// 资源型属性(image/RTF/Html/Binary Data)的值放到Resources文件中，
        /// 并去除不需要序列化的属性赋值语句。
        /// </summary>
        /// <param name="manager">序列化管理器</param>
        /// <param name="value">需要被序列化的对象</param>
        /// <returns>序列化的结果</returns>
        public override object Serialize(IDesignerSerializationManager manager, object value)
        {
            // add a serializer provider that handles byte[]
            manager.AddSerializationProvider(BytesSerializerProvider.Instance);

            object obj;
            try
            {
                // Uses the serializer the manager holds for Component rather than one chosen for
                // the value's own type.
                obj = GetBaseSerializer(manager).Serialize(manager, value);
            }
            finally
            {
                // Removed in finally so the provider affects only this object's serialization,
                // even when the base serializer throws.
                manager.RemoveSerializationProvider(BytesSerializerProvider.Instance);
            }

            if (obj is CodeStatementCollection statements)
            {
                // Maps each assigned property name to its assignment; if a name is assigned twice,
                // the later statement wins. Statements of other shapes are never touched.
                var assignMap = new Dictionary<string, CodeAssignStatement>(statements.Count);
                var removeList = new List<CodeAssignStatement>();

                foreach (object s in statements)
                {
                    if (s is CodeAssignStatement cas)
                    {
                        if (cas.Left is CodePropertyReferenceExpression cpre)
                        {
                            assignMap[cpre.PropertyName] = cas;
                        }
                    }
                }

                // useHtml decides between Html and RTF below and is true only when Html has a
                // non-blank value. A literal is read directly; when the assignment is a method
                // call, such as a resources lookup, the live property value is read instead. For
                // example, Html = "   " gives false, so the Html assignment is dropped and RTF is
                // kept.
                var useHtml = false;
                if (assignMap.TryGetValue(nameof(GrapeCity.ActiveReports.SectionReportModel.TextBox.Html), out var htmlAssignStmt))
                {
                    object valHtml = null;

                    if (htmlAssignStmt.Right is CodePrimitiveExpression pe)
                    {
                        valHtml = pe.Value;
                    }
                    else if (htmlAssignStmt.Right is CodeMethodInvokeExpression)
                    {
                        // The ?. covers a type with no Html property, leaving valHtml null and
                        // useHtml false.
                        valHtml = TypeDescriptor.GetProperties(value)[nameof(GrapeCity.ActiveReports.SectionReportModel.TextBox.Html)]?.GetValue(value);
                    }

                    useHtml = valHtml != null && !string.IsNullOrWhiteSpace(valHtml.ToString());
                }

                foreach (var pair in assignMap)
                {
                    var assignStmt = pair.Value;
                    var rpe = (CodePropertyReferenceExpression)assignStmt.Left;

                    switch (rpe.PropertyName)
                    {
                        // These assignments are always dropped from the generated code, whatever
                        // their values.
                        case nameof(SectionReportModel.ARControl.ShrinkToFit):
                        case nameof(SectionReportModel.TextBox.TextJustify):
                        case nameof(SectionReportModel.TextBox.VerticalText):
                        case nameof(SectionReportModel.TextBox.VerticalAlignment):
                        case nameof(SectionReportModel.TextBox.Kinsoku):
                        {
                            removeList.Add(assignStmt);
                        }
                            break;
                        case nameof(SectionReportModel.Picture.ImageData):
                        {
                            removeList.Add(assignStmt);
                        }
                            break;
                        case nameof(SectionReportModel.Picture.ImageBytes):
                        {
                            removeList.Add(assignStmt);
                        }
                            break;

                        // At most one of Html and RTF survives: Html is kept only when useHtml is
                        // true, and RTF only when it is false. The continue statement moves on to
                        // the next map entry.
                        case nameof(SectionReportModel.Picture.ImageBase64String):
                        case nameof(SectionReportModel.RichTextBox.RTF):
                        case nameof(SectionReportModel.TextBox.Html):
                        {
                            if (rpe.PropertyName == nameof(SectionReportModel.TextBox.Html) && !useHtml)
                            {
                                removeList.Add(assignStmt);
                                continue;
                            }
                            if (rpe.PropertyName == nameof(SectionReportModel.RichTextBox.RTF) && useHtml)
                            {
                                removeList.Add(assignStmt);
                                continue;
                            }

                            // The resource key is "<component name>.<property>", for example
                            // textBox1.RTF.
                            var name = $"{manager.GetName(value)}.{rpe.PropertyName}";
                            // A literal value is stored in the resources and the statement is
                            // rewritten, for example to textBox1.RTF =
                            // resources.GetString("textBox1.RTF").
                            if (assignStmt.Right is CodePrimitiveExpression cpe)
                            {
                                object val = (assignStmt.Right as CodePrimitiveExpression).Value;
                                // SerializeResourceInvariant writes to the invariant-culture
                                // resources, so the value is not stored per culture.
                                SerializeResourceInvariant(manager, name, val);

                                var mie = new CodeMethodInvokeExpression(
                                    new CodeVariableReferenceExpression("resources"),
                                    "GetString");
                                mie.Parameters.Add(new CodePrimitiveExpression { Value = name });

                                assignStmt.Right = mie;
                            }
                            else if (assignStmt.Right is CodeMethodInvokeExpression cmie)
                            {
                                // A method-call right side is left as written. The current
                                // property value is stored under the key, and a null value is
                                // skipped.
                                var pd = TypeDescriptor.GetProperties(value)[rpe.PropertyName];
                                object val = null;
                                if (pd != null)
                                {
                                    val = pd.GetValue(value);
                                }

                                if (val == null)
                                {
                                    continue;
                                }
                                SerializeResourceInvariant(manager, name, val);
                            }
                        }
                            break;
                        // Encoding assignments are always dropped.
                        case nameof(SectionReportModel.BarCode.Encoding):
                        {
                            removeList.Add(assignStmt);
                        }
                            break;
                        case nameof(SectionReportModel.BarCode.OutputFormat):
                        case nameof(SectionReportModel.BarCode.AztecOptions):
                        case nameof(SectionReportModel.BarCode.DataMatrixOptions):
                        case nameof(SectionReportModel.BarCode.MicroQRCodeOptions):
                        case nameof(SectionReportModel.BarCode.MicroPDF417Options):
                        case nameof(SectionReportModel.BarCode.QRCodeOptions):
                        case nameof(SectionReportModel.BarCode.Code49Options):
                        case nameof(SectionReportModel.BarCode.PDF417Options):
                        case nameof(SectionReportModel.BarCode.GS1CompositeOptions):
                        case nameof(SectionReportModel.BarCode.Code128Options):
                        case nameof(SectionReportModel.BarCode.MaxiCodeOptions):
                        case nameof(SectionReportModel.BarCode.RssExpandedStackedOptions):
                        {
                            // Option assignments are removed only when they are literals whose
                            // value is null or prints as an empty string; other expression kinds
                            // are kept.
                            if (assignStmt.Right is CodePrimitiveExpression)
                            {
                                if (string.IsNullOrEmpty((assignStmt.Right as CodePrimitiveExpression).Value?.ToString()))
                                {
                                    removeList.Add(assignStmt);
                                }
                            }
                        }
                            break;
                    }
                }

                // Removals are applied only after every map entry has been examined.
                foreach (var stmt in removeList)
                {
                    statements.Remove(stmt);
                }
            }

            return obj;
        }

        /// <summary>
        /// 用来定制object对应属性的反序列化方式
        /// </summary>
        /// <param name="manager">序列化管理器</param>
        /// <param name="codeObject">需要被反序列化的代码对象</param>
        /// <returns>反序列化的结果</returns>
        public override object Deserialize(IDesignerSerializationManager manager, object codeObject)
        {
            var obj = GetBaseSerializer(manager).Deserialize(manager, codeObject);

            // A null base result is returned as is. Otherwise, every property that has a value in
            // the invariant resources is set on the object, with no attribute filter.
            if (obj == null)
            {
                return null;
            }
            // resource properties and objects
            DeserializePropertiesFromResources(manager, obj, null);
            return obj;
        }

        private static CodeDomSerializer GetBaseSerializer(IDesignerSerializationManager manager)
        {
            return ((CodeDomSerializer)manager.GetSerializer(typeof(Component), typeof(CodeDomSerializer)));
        }

        // handles serializing byte[] properties
        private sealed class BytesSerializerProvider : IDesignerSerializationProvider
        {
            /// <summary>
            /// A single shared instance, so Serialize can add and later remove the very same
            /// provider object.
            /// </summary>
            public static readonly IDesignerSerializationProvider Instance = new BytesSerializerProvider();

            private BytesSerializerProvider()
            {
            }

            public object GetSerializer(IDesignerSerializationManager manager, object currentSerializer, Type objectType, Type serializerType)
            {
                // Returning null leaves the manager's current choice in place. Only an existing
                // MemberCodeDomSerializer for a property is wrapped, and an existing wrapper never
                // is, so wrappers cannot stack.
                if (currentSerializer == null)
                {
                    return null;
                }

                if (serializerType == typeof(MemberCodeDomSerializer) &&
                    typeof(PropertyDescriptor).IsAssignableFrom(objectType) &&
                    !(currentSerializer is SerializerWrapper))
                {
                    return new SerializerWrapper((MemberCodeDomSerializer)currentSerializer);
                }

                return null;
            }

            /// <summary>
            /// Intercepts byte[] properties and forwards every other property, and every
            /// ShouldSerialize check, to the wrapped serializer.
            /// </summary>
            private sealed class SerializerWrapper : MemberCodeDomSerializer
            {
                private readonly MemberCodeDomSerializer _memberCodeDomSerializer;

                public SerializerWrapper(MemberCodeDomSerializer memberCodeDomSerializer)
                {
                    _memberCodeDomSerializer = memberCodeDomSerializer;
                }

                public override void Serialize(IDesignerSerializationManager manager, object value, MemberDescriptor descriptor, CodeStatementCollection statements)
                {
                    var pd = (PropertyDescriptor)descriptor;
                    // A byte[] value goes to the invariant resources under "<name>.<property>",
                    // and the code becomes, for example, ctl1.Prop =
                    // (byte[])resources.GetObject("ctl1.Prop"). A null value, or a component with
                    // no target expression, yields no statement.
                    if (pd.PropertyType == typeof(byte[]))
                    {
                        var currentValue = pd.GetValue(value);
                        if (currentValue == null)
                        {
                            return;
                        }

                        var target = SerializeToExpression(manager, value);
                        if (target == null)
                        {
                            return;
                        }

                        var name = $"{manager.GetName(value)}.{pd.Name}";
                        SerializeResourceInvariant(manager, name, currentValue);

                        var left = new CodePropertyReferenceExpression(target, pd.Name);

                        var mie = new CodeMethodInvokeExpression(
                            new CodeVariableReferenceExpression("resources"),
                            "GetObject");

                        mie.Parameters.Add(new CodePrimitiveExpression(name));
                        var right = new CodeCastExpression(typeof(byte[]), mie);

                        statements.Add(new CodeAssignStatement(left, right));

                        return;
                    }

                    // Every property that is not byte[] goes through the original serializer
                    // unchanged.
                    _memberCodeDomSerializer.Serialize(manager, value, descriptor, statements);
                }

                public override bool ShouldSerialize(IDesignerSerializationManager manager, object value, MemberDescriptor descriptor)
                {
                    // Delegating keeps the choice of which properties are written identical to the
                    // wrapped serializer's.
                    return _memberCodeDomSerializer.ShouldSerialize(manager, value, descriptor);
                }
            }
        }
    }
}
