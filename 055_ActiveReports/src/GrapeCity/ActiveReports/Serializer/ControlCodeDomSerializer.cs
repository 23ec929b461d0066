/*
 * Generates designer code for report controls by handing them to the serializer the manager
 * returns for Component, then rewriting the resulting statements. During that base call a provider
 * is temporarily registered, so byte[] properties are stored as resources and read back through
 * resources.GetObject with a cast. Afterwards, property assignments are indexed by name. Some are
 * dropped, Html, RTF and ImageBase64String values are moved into invariant resources, and empty
 * barcode option literals are removed. Deserialization passes the code to the same base serializer
 * and then applies resource-stored property values to the new instance.
 */
using System;
using System.Collections.Generic;
using System.CodeDom;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Linq;

namespace GrapeCity.ActiveReports.Serializer
{
	public class ControlCodeDomSerializer : CodeDomSerializer
	{
		public override object Serialize( IDesignerSerializationManager manager, object value )
		{
			// The provider must be active only for this base call. The finally block removes the
			// same singleton even when Serialize throws, so the byte[] wrapping does not carry
			// over to later serialization.
			manager.AddSerializationProvider(BytesSerializerProvider.Instance);
			object result;
			try
			{
				var baseSerializer = GetBaseSerializer( manager );
				result = baseSerializer.Serialize( manager, value );
			}
			finally
			{
				manager.RemoveSerializationProvider(BytesSerializerProvider.Instance);
			}

			// Only a statement collection is post-processed; any other result is returned
			// unchanged.
			if( result is CodeStatementCollection statements )
			{
				var assignments = new Dictionary<string, CodeAssignStatement>(statements.Count);
				var assignmentsToRemove = new List<CodeAssignStatement>();
				foreach( CodeStatement statement in statements )
				{
					// Keyed by property name, so if a property is assigned twice only the later
					// statement is inspected, rewritten or removed.
					if( statement is CodeAssignStatement assign && assign.Left is CodePropertyReferenceExpression property )
						assignments[property.PropertyName] = assign;
				}

				// This flag chooses between Html and RTF. Non-blank Html drops the RTF assignment;
				// otherwise the Html assignment itself is dropped. For example, Html = "   " gives
				// false, so Html is removed and RTF is kept.
				bool htmlIsNotEmpty = false;
				if( assignments.TryGetValue( "Html", out var htmlassign ) )
				{
					object htmlValue = null;
					if( htmlassign.Right is CodePrimitiveExpression htmlprimitive )
						htmlValue = htmlprimitive.Value;
					else if ( htmlassign.Right is CodeMethodInvokeExpression)
					{
						// When Html is already read from resources, its literal is not in the
						// code, so the live property value is read instead.
						var htmlProp = TypeDescriptor.GetProperties(value)["Html"];
						htmlValue = htmlProp?.GetValue(value);
					}
					htmlIsNotEmpty = htmlValue != null && !string.IsNullOrWhiteSpace( htmlValue.ToString() );
				}

				// Removals are only collected here and are applied to the statement collection
				// after the loop.
				foreach( var pair in assignments )
				{
					CodeAssignStatement statement = pair.Value;
					if( !( statement.Left is CodePropertyReferenceExpression target ) ) continue;

					switch( target.PropertyName )
					{
						case "ShrinkToFit":
						case "VerticalText":
						case "VerticalAlignment":
						case "TextJustify":
						case "Kinsoku":
							// These layout properties are never emitted into the generated code.
							assignmentsToRemove.Add( statement );
							break;

						case "ImageData":
							assignmentsToRemove.Add( statement );
							break;

						case "ImageBytes":
							assignmentsToRemove.Add( statement );
							break;

						case "ImageBase64String":
						case "RTF":
						case "Html":
							if( target.PropertyName == "Html" && !htmlIsNotEmpty )
							{
								assignmentsToRemove.Add( statement );
								break;
							}

							if( target.PropertyName == "RTF" && htmlIsNotEmpty )
							{
								assignmentsToRemove.Add( statement );
								break;
							}
							// The resource key is the component name plus the property, for
							// example "textBox1.RTF".
							string fullName = $"{manager.GetName( value )}.{target.PropertyName}";
							// A literal is stored as an invariant resource, and the assignment is
							// rewritten to read it. For example, textBox1.RTF = "{...}" becomes
							// textBox1.RTF = resources.GetString("textBox1.RTF"), so the generated
							// code must have a local named resources.
							if( statement.Right is CodePrimitiveExpression primitive )
							{
								object propertyValue = ( statement.Right as CodePrimitiveExpression ).Value;

								// SerializeResourceInvariant is implemented in CodeDomSerializer
								SerializeResourceInvariant( manager, fullName, propertyValue );

								CodeVariableReferenceExpression resourcesRef = new CodeVariableReferenceExpression( "resources" );
								CodeMethodInvokeExpression getString = new CodeMethodInvokeExpression( resourcesRef, "GetString" );
								getString.Parameters.Add( new CodePrimitiveExpression( fullName ) );

								// Replace CodePrimitiveExpression with CodeMethodInvokeExpression
								statement.Right = getString;
							}
							else if( statement.Right is CodeMethodInvokeExpression )
							{
								PropertyDescriptor propertyDescriptor = TypeDescriptor.GetProperties( value ).Find(
									target.PropertyName, false );

								object propertyValue = null;
								if( propertyDescriptor != null ) propertyValue = propertyDescriptor.GetValue( value );

								// serialize resource only when resource value is not null
								if( propertyValue != null ) SerializeResourceInvariant( manager, fullName, propertyValue );
							}
							break;

						case "Encoding":
							assignmentsToRemove.Add( statement );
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

							// A barcode option serialized as a null or empty literal is dropped.
							// Non-literal expressions and non-empty literals stay.
							if( statement.Right is CodePrimitiveExpression outputFormat )
							{
								var outputFormatValue = ( statement.Right as CodePrimitiveExpression ).Value?.ToString();
								if( string.IsNullOrEmpty( outputFormatValue ) )
								{
									assignmentsToRemove.Add( statement );
								}
							}
							break;
					}
				}

				foreach( var item in assignmentsToRemove )
					statements.Remove( item );
			}


			return result;
		}

		public override object Deserialize( IDesignerSerializationManager manager, object codeObject )
		{
			var statements = codeObject as CodeStatementCollection;
			if( statements != null )
			{
				var assignmentsToRemove = new List<CodeAssignStatement>();
				for( int i = statements.Count - 1; i >= 0; i-- )
				{
					var statement = statements[i];
					if( statement is CodeAssignStatement assign && assign.Left is CodePropertyReferenceExpression property )
					{
						switch( property.PropertyName )
						{
							case "OutputFormat":
							case "RTF":
							case "HTML":
								break;
						}
					}
				}

				foreach( var item in assignmentsToRemove )
					statements.Remove( item );
			}

			// The base serializer builds the instance from the (unchanged) statements; null means
			// nothing was created, and no resources are applied.
			var baseSerializer = GetBaseSerializer( manager );
			var instance = baseSerializer.Deserialize( manager, codeObject );
			if( instance == null ) return null;

			// Passing no attribute filter applies property values stored in resources under this
			// component's name.
			DeserializePropertiesFromResources( manager, instance, null );

			return instance;
		}

		private static CodeDomSerializer GetBaseSerializer( IDesignerSerializationManager manager )
		{
			// The serializer the manager returns for Component does the standard member-by-member
			// code generation.
			return (CodeDomSerializer)manager.GetSerializer( typeof( Component ), typeof( CodeDomSerializer ) );
		}

		private class BytesSerializerProvider : IDesignerSerializationProvider
		{
			/// <summary>
			/// A single instance, so the exact object added in Serialize can be removed again.
			/// </summary>
			public static readonly IDesignerSerializationProvider Instance = new BytesSerializerProvider();

			private BytesSerializerProvider()
			{
			}

			public object GetSerializer( IDesignerSerializationManager manager, object currentSerializer,
										 Type objectType, Type serializerType )
			{
				// The provider only wraps an existing serializer. Returning null lets the manager
				// keep its own choice.
				if( currentSerializer == null )
				{
					return null;
				}

				if( serializerType == typeof( MemberCodeDomSerializer )
					&& typeof( PropertyDescriptor ).IsAssignableFrom( objectType )
					&& !( currentSerializer is SerializerWrapper ) )
				{
					return new SerializerWrapper( (MemberCodeDomSerializer)currentSerializer );
				}

				return null;
			}

			private sealed class SerializerWrapper : MemberCodeDomSerializer
			{
				private readonly MemberCodeDomSerializer _memberCodeDomSerializer;

				public SerializerWrapper( MemberCodeDomSerializer memberCodeDomSerializer )
				{
					_memberCodeDomSerializer = memberCodeDomSerializer;
				}

				public override void Serialize( IDesignerSerializationManager manager, object value,
												MemberDescriptor descriptor, CodeStatementCollection statements )
				{
					var propDesc = (PropertyDescriptor)descriptor;
					// For byte[] properties, a null value emits nothing. Otherwise the bytes go to
					// the invariant resource "name.Property", and the emitted statement is
					// component.Property = (byte[])resources.GetObject("name.Property").
					if( propDesc.PropertyType == typeof( byte[] ) )
					{
						var invokeExpressionObject = propDesc.GetValue( value );
						if( invokeExpressionObject == null ) return;

						var instance = SerializeToExpression( manager, value );
						// If the component cannot be expressed in code, no assignment or resource
						// is written.
						if( instance == null ) return;

						string fullName = $"{manager.GetName( value )}.{propDesc.Name}";

						// SerializeResourceInvariant is implemented in CodeDomSerializer
						SerializeResourceInvariant( manager, fullName, invokeExpressionObject );

						CodePropertyReferenceExpression propertyRef = new CodePropertyReferenceExpression( instance, propDesc.Name );
						CodeVariableReferenceExpression resourcesRef = new CodeVariableReferenceExpression( "resources" );
						CodeMethodInvokeExpression getObject = new CodeMethodInvokeExpression( resourcesRef, "GetObject" );
						getObject.Parameters.Add( new CodePrimitiveExpression( fullName ) );

						statements.Add( new CodeAssignStatement( propertyRef, new CodeCastExpression( typeof( byte[] ), getObject ) ) );
					}
					else
					{
						// Every other property type keeps the wrapped serializer's output.
						_memberCodeDomSerializer.Serialize( manager, value, descriptor, statements );
					}
				}

				public override bool ShouldSerialize( IDesignerSerializationManager manager, object value,
													  MemberDescriptor descriptor )
				{
					// Delegated unchanged, so the wrapper alters only how byte[] values are
					// written, not which properties are written.
					return _memberCodeDomSerializer.ShouldSerialize( manager, value, descriptor );
				}
			}
		}
	}
}
