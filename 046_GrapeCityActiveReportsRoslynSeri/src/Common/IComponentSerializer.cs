/*
 * Public contract that turns a report object and its main code into updated main code, designer
 * code and resx data. It also rebuilds an object from main and designer code plus resx and local
 * resx data.
 */
using GrapeCity.ActiveReports.RoslynSerializer.Common.TypeDescriptors;
using GrapeCity.ActiveReports;
using System.ComponentModel.Design;

namespace GrapeCity.ActiveReports.RoslynSerializer.Common
{
	public interface IComponentSerializer
	{
		object Deserialize(ICodeDomSerializationManager serializationManager, string mainCode, string designerCode, string resxData, string resxDataLocal);
		void Serialize(ICodeDomSerializationManager serializationManager, object report, string mainCode, out string updatedMainCode, out string designerCode, out string resxData);
	}
}
