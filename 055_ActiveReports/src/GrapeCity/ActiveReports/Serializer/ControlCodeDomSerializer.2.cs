/*
 * Serializes report controls to designer code so that large text and binary values are stored in
 * the invariant resources rather than as literals in the code. During the base Component
 * serializer's run, Serialize installs a provider that turns byte[] properties into resource
 * lookups. Afterwards it post-processes the produced assignments: it drops several properties
 * outright, keeps either Html or RTF, moves ImageBase64String, RTF and Html literals into
 * resources and drops empty barcode option strings. Deserialize lets the base serializer rebuild
 * the control and then applies the resource values back onto it.
 */
using System.CodeDom;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Serializer
{
	public class ControlCodeDomSerializer : CodeDomSerializer
	{
		public override object Serialize(IDesignerSerializationManager manager, object value)
		{
			// The provider is registered only around the base call and removed in finally, so it
			// does not stay installed when the base serializer throws.
			manager.AddSerializationProvider(BytesSerializerProvider.Instance);
			object obj;
			try
			{
				var baseSerializer = GetBaseSerializer(manager);
				obj = baseSerializer.Serialize(manager, value);
			}
			finally
			{
				manager.RemoveSerializationProvider(BytesSerializerProvider.Instance);
			}

			if (obj is CodeStatementCollection col)
			{
				// Maps each property name to its assignment. When a property is assigned twice,
				// the later statement wins and is the only one examined below.
				var propToStatement = new Dictionary<string, CodeAssignStatement>(col.Count);
				var statementsToRemove = new List<CodeAssignStatement>();

				foreach (CodeStatement s in col)
				{
					var cas = s as CodeAssignStatement;
					if (cas?.Left is CodePropertyReferenceExpression prop)
						propToStatement[prop.PropertyName] = cas;
				}

				var hasHTML = false;

				if (propToStatement.TryGetValue("Html", out var htmlStatement))
				{
					object htmlVal = null;

					// A literal Html value is read straight from the code. When Html was emitted
					// as a method call, such as a resource lookup, the current value is read from
					// the live object instead.
					if (htmlStatement.Right is CodePrimitiveExpression primitive)
					{
						htmlVal = primitive.Value;
					}
					else if (htmlStatement.Right is CodeMethodInvokeExpression)
					{
						var currentVal = value;

						PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(currentVal);
						htmlVal = properties["Html"]?.GetValue(currentVal);
					}


					// Html counts as present only when it is non-null and not whitespace; this
					// flag decides below whether Html or RTF is kept.
					hasHTML = htmlVal != null && !string.IsNullOrWhiteSpace(htmlVal.ToString());
				}

				foreach (KeyValuePair<string, CodeAssignStatement> keyStatement in propToStatement)
				{
					CodeAssignStatement statement = keyStatement.Value;
					var left = (CodePropertyReferenceExpression)statement.Left;

					switch (left.PropertyName)
					{
						case "ShrinkToFit":
						case "VerticalText":
						case "VerticalAlignment":
						case "TextJustify":
						case "Kinsoku":
							statementsToRemove.Add(statement);
							break;

						case "ImageData":
							statementsToRemove.Add(statement);
							break;

						case "ImageBytes":
							statementsToRemove.Add(statement);
							break;

						case "ImageBase64String":
						case "RTF":
						case "Html":
							// A blank Html drops its own statement, and a present Html drops the
							// RTF statement, so at most one of the two reaches the generated code.
							if (left.PropertyName == "Html" && !hasHTML)
							{
								statementsToRemove.Add(statement);
								break;
							}

							if (left.PropertyName == "RTF" && hasHTML)
							{
								statementsToRemove.Add(statement);
								break;
							}

							// The resource id is the component name plus the property; for
							// example, a control named textBox1 with RTF gives textBox1.RTF.
							string resourceId = manager.GetName(value) + "." + left.PropertyName;
							if (statement.Right is CodePrimitiveExpression)
							{
								object propValue = (statement.Right as CodePrimitiveExpression).Value;

								// The literal goes into the invariant resources, and the
								// assignment is rewritten to resources.GetString(id), so the text
								// is loaded at run time.
								SerializeResourceInvariant(manager, resourceId, propValue);

								CodeVariableReferenceExpression resources = new CodeVariableReferenceExpression("resources");
								CodeMethodInvokeExpression getString = new CodeMethodInvokeExpression(resources, "GetString");
								getString.Parameters.Add(new CodePrimitiveExpression(resourceId));
								statement.Right = getString;
							}
							else if (statement.Right is CodeMethodInvokeExpression)
							{
								// When the right side is already a method call, the code is left
								// as is. The current property value is written to the resources
								// again; a missing property or a null value writes nothing.
								PropertyDescriptorCollection props = TypeDescriptor.GetProperties(value);

								PropertyDescriptor prop = props[left.PropertyName];
								object propValue = null;
								if (prop != null)
									propValue = prop.GetValue(value);
								if (propValue != null)
									SerializeResourceInvariant(manager, resourceId, propValue);
							}
							break;

						case "Encoding":
							statementsToRemove.Add(statement);
							break;
						case "OutputFormat":
						case "DataMatrixOptions":
						case "MicroQRCodeOptions":
						case "QRCodeOptions":
						case "Code49Options":
						case "GS1CompositeOptions":
						case "Code128Options":
						case "MaxiCodeOptions":
						case "AztecOptions":
						case "MicroPDF417Options":
						case "PDF417Options":
						case "RssExpandedStackedOptions":
							// Output format and barcode option strings are removed only when their
							// literal is null or empty; right sides that are not literals are left
							// untouched.
							if (statement.Right is CodePrimitiveExpression pe)
							{
								var text = (pe as CodePrimitiveExpression).Value?.ToString();
								if (string.IsNullOrEmpty(text))
									statementsToRemove.Add(statement);
							}

							break;
					}
				}

				// Removal waits until every statement has been classified, so the statement
				// collection is not changed while the map built from it is still being walked.
				foreach (CodeAssignStatement statement in statementsToRemove)
					col.Remove(statement);
			}

			return obj;
		}

		/// <summary>
		/// Supplies a wrapping member serializer for property descriptors so that byte[] properties
		/// are written through resources.
		/// </summary>
		private class BytesSerializerProvider : IDesignerSerializationProvider
		{
			private BytesSerializerProvider()
			{
			}

			public static readonly IDesignerSerializationProvider Instance = new BytesSerializerProvider();

			public object GetSerializer(IDesignerSerializationManager manager, object currentSerializer, Type objectType,
				Type serializerType)
			{
				// Returning null leaves the manager's existing choice in place. A wrapper is built
				// only for member serialization of properties and never around an existing
				// wrapper, so wrappers do not nest.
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

			private sealed class SerializerWrapper : MemberCodeDomSerializer
			{
				private readonly MemberCodeDomSerializer _memberCodeDomSerializer;

				public SerializerWrapper(MemberCodeDomSerializer memberCodeDomSerializer)
				{
					_memberCodeDomSerializer = memberCodeDomSerializer;
				}

				public override void Serialize(IDesignerSerializationManager manager, object value, MemberDescriptor descriptor,
					CodeStatementCollection statements)
				{
					var prop = (PropertyDescriptor)descriptor;
					// A null byte array emits nothing, and so does an object with no code
					// expression. Otherwise the bytes go to resources under name.Property, and the
					// code becomes x.Property = (byte[])resources.GetObject("name.Property").
					if (prop.PropertyType == typeof(byte[]))
					{
						object propValue = prop.GetValue(value);
						if (propValue == null)
							return;

						CodeExpression codeObject = SerializeToExpression(manager, value);
						if (codeObject == null)
							return;

						string resourceId = manager.GetName(value) + "." + prop.Name;
						SerializeResourceInvariant(manager, resourceId, propValue);

						CodePropertyReferenceExpression left = new CodePropertyReferenceExpression(codeObject, prop.Name);
						CodeVariableReferenceExpression resources = new CodeVariableReferenceExpression("resources");
						CodeMethodInvokeExpression getOject = new CodeMethodInvokeExpression(resources, "GetObject");
						getOject.Parameters.Add(new CodePrimitiveExpression(resourceId));
						statements.Add(new CodeAssignStatement(left, new CodeCastExpression(typeof(byte[]), getOject)));
					}
					else
					{
						// All other property types, and every ShouldSerialize decision, go to the
						// original member serializer unchanged.
						_memberCodeDomSerializer.Serialize(manager, value, descriptor, statements);
					}
				}

				public override bool ShouldSerialize(IDesignerSerializationManager manager, object value,
					MemberDescriptor descriptor)
				{
					return _memberCodeDomSerializer.ShouldSerialize(manager, value, descriptor);
				}
			}
		}

		public override object Deserialize(IDesignerSerializationManager manager, object codeObject)
		{
			if (codeObject is CodeStatementCollection col)
			{
				var statementsToRemove = new List<CodeAssignStatement>();

				for (int i = col.Count - 1; i >= 0; i--)
				{
					CodeStatement cs = col[i];
					if (cs is CodeAssignStatement cas)
					{
						if (cas.Left is CodePropertyReferenceExpression prop)
						{
							switch (prop.PropertyName)
							{
								case "OutputFormat":
								case "RTF":
								case "HTML":
									break;
							}
						}
					}
				}

				foreach (CodeAssignStatement statement in statementsToRemove)
					col.Remove(statement);
			}

			// The base serializer rebuilds the object and a null result is returned as is;
			// otherwise the property values stored as resources are applied to the object
			// afterwards.
			var baseSerializer = GetBaseSerializer(manager);
			var obj = baseSerializer.Deserialize(manager, codeObject);
			if (obj == null)
				return null;

			DeserializePropertiesFromResources(manager, obj, null);

			return obj;
		}

		private static CodeDomSerializer GetBaseSerializer(IDesignerSerializationManager manager)
		{
			// Asks for the serializer registered for Component rather than for the control's own
			// type, so the standard component serialization does the base work.
			return (CodeDomSerializer)manager.GetSerializer(typeof(Component), typeof(CodeDomSerializer));
		}
	}
}
