/*
 * Supplies file dialog and drop-down options for the builder's file properties, picking the
 * localized title and filter by the current provider type.
 */
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.Resources;
using System.ComponentModel;
using System.Resources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.XmlAndJsonDataProvider
{
	using FileTypeEditorBase = GrapeCity.ActiveReports.Design.Win.Internal.FileDropDownTypeEditorBase;
	internal sealed class FileUiTypeEditor : FileTypeEditorBase
	{
		#region Method
		protected override FileEditorOptions GetOptions(ITypeDescriptorContext context)
		{
			// context.Instance must be an XmlAndJsonConnectionBuilder or the cast throws. The
			// provider type's name prefixes both resource keys and also serves as the drop-down
			// extension, so each provider type needs matching title and filter entries.
			var connectionProvider = (XmlAndJsonConnectionBuilder) context.Instance;
			var currentDataProvider = connectionProvider.ProviderType;
			var resourceManager = new ResourceManager(typeof(CommonResources));

			return new FileEditorOptions
			{
				OpenDialogTitle = resourceManager.GetString($"{currentDataProvider}{TitleSuffix}"),
				OpenDialogFilter = resourceManager.GetString($"{currentDataProvider}{FilterSuffix}"),
				DropDownFilesExtension = currentDataProvider.ToString()
			};
		}
		#endregion
	}
}
