/*
 * Internal contracts in which a factory picks a code serializer by CodeLanguage. The serializer
 * writes a root descriptor out as code, rebuilds a descriptor from main and designer code, and
 * returns rewritten main code.
 */
using System.ComponentModel.Design.Serialization;

namespace GrapeCity.ActiveReports.RoslynSerializer.Common
{
	internal interface ICodeSerializerFactory
	{
		ICodeSerializer GetCodeSerializer(CodeLanguage type);
	}
	internal interface ICodeSerializer
	{
		string Serialize(ICodeDomSerializationManager mgr, RootObjectDescriptor descriptor);
		RootObjectDescriptor Deserialize(ICodeDomSerializationManager mgr, string mainPart, string designerCode);
		string UpdateMainCode(ICodeDomSerializationManager mgr, string main, RootObjectDescriptor descriptor);
	}
}
