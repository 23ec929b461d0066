/*
 * Async contract that adds an extension, given name, display name and type strings, to a project
 * passed as an untyped object.
 */
using System.Threading.Tasks;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner
{
	[EditorBrowsable(EditorBrowsableState.Never), Guid("BE361586-2812-4090-8684-CE7C420BB1F6")]
	public interface IRegisterDataProviderService
	{
		Task AddExtensionAsync(object project, string name, string displayName, string type);
	}
}
