/*
 * Writes chart nodes into designer-generated code: a node the serialization manager already knows
 * by name becomes a reference to that variable, and any other node goes to the CodeDom serializer
 * the manager returns for the empty marker type. Deserialization always goes to that same
 * serializer.
 */
using System.CodeDom;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;

namespace GrapeCity.ActiveReports.Chart.Win.Serialization
{
	public sealed class NodeSerializer : CodeDomSerializer
	{
		public override object Deserialize(IDesignerSerializationManager manager, object codeObject)
		{
			return ((CodeDomSerializer)manager.GetSerializer(typeof(InstanceDescriptorSerialized), typeof(CodeDomSerializer))).Deserialize(manager, codeObject);
		}

		public override object Serialize(IDesignerSerializationManager manager, object value)
		{
			// The marker type is requested only to obtain a CodeDomSerializer from the manager;
			// its converter claims it can convert to InstanceDescriptor.
			CodeDomSerializer c =(CodeDomSerializer)manager.GetSerializer(typeof(InstanceDescriptorSerialized), typeof(CodeDomSerializer));

			string s= manager.GetName(value);
			if (s == null) 
			{
				// An unnamed node is passed on as the real object, not as the marker type.
				return c.Serialize(manager, value);
			}
			else 
			{
				return new CodeVariableReferenceExpression(s);
			}
		}
	}

	[TypeConverter(typeof(DummyInstanceDescConverter))]
	internal sealed class InstanceDescriptorSerialized
	{
	}


	internal sealed class DummyInstanceDescConverter : TypeConverter
	{
		public override bool CanConvertTo(ITypeDescriptorContext context, System.Type destType)
		{
			// Only InstanceDescriptor is reported as a target; every other conversion check falls
			// back to TypeConverter's defaults.
			return destType == typeof(InstanceDescriptor);
		}
	}
}
