/*
 * Supplies file-dialog settings for a picker whose edited object is the connection builder itself.
 * The title and filter come from resource strings keyed by the provider type name plus a suffix,
 * and the type name also serves as the drop-down file extension.
 */
using GrapeCity.ActiveReports.Design.Resources;
using System.ComponentModel;
using System.Text;
using System.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.XmlAndJsonDataProvider
{
	internal sealed class FileUiTypeEditor : UITypeEditor
	{
		protected override Options GetOptions(ITypeDescriptorContext context)
		{
			var smartPanelType = ((XmlAndJsonConnectionBuilder)context.Instance).ProviderType;
			var resourceManager = new ResourceManager(typeof(CommonResources));
			return new Options
			{
				OpenDialogTitle = resourceManager.GetString($"{smartPanelType}{TitleSuffix}"),
				OpenDialogFilter = resourceManager.GetString($"{smartPanelType}{FilterSuffix}"),
				DropDownFilesExtension = smartPanelType.ToString(),
			};
		}
	}
}
