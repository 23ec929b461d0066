/*
 * Declares a converter service whose interface carries a fixed GUID. It counts report items and
 * runs conversion asynchronously for a given processing mode, then returns collected errors as one
 * string.
 */
using System.ComponentModel.Design;
using System.Threading.Tasks;
using Microsoft.VisualStudio.TemplateWizard;
using System.Windows.Forms.Design;
using System.Runtime.InteropServices;

namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
	[Guid("CB4C49AE-DDB7-4A56-A1FA-6BE1424F4CA1")]
	public interface IReportConverterService
	{
		ValueTask<int> GetCountReportItemsAsync ( IUIService uiService, ProcessingMode processingMode );
		ValueTask<bool> RunConverterAsync ( IUIService uiService, ProcessingMode processingMode );
		string GetErrors();
	}
}
