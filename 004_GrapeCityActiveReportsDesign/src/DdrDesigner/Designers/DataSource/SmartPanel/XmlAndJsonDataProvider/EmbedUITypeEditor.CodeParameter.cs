/*
 * Supplies the open-dialog title, file filter and drop-down extension for an embedded editor's
 * file picker. The resource strings are looked up by key, and each key is the editor's provider
 * type name followed by a suffix; the type name itself is the extension.
 */
using GrapeCity.ActiveReports.Design.Resources;
using System.ComponentModel;
using System.Text;
using System.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.XmlAndJsonDataProvider
{
	internal sealed class EmbedUiTypeEditor : UITypeEditor
	{
		protected override Options GetOptions(ITypeDescriptorContext context)
		{
			var smartPanelType = ((EmbeddedEditor)context.Instance).ProviderType;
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
