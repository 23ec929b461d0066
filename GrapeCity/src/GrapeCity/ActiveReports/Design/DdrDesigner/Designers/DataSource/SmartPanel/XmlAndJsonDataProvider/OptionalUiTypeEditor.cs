/*
 * Builds file dialog options from the OptionalUiTypeEditorOptionsAttribute on the edited property,
 * looking up its title and filter keys in the common resources.
 */
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using System.ComponentModel;
using System.Linq;
using System.Resources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.XmlAndJsonDataProvider
{
	internal sealed class OptionalUiTypeEditor : FileTypeEditorBase
	{
		protected override FileEditorOptions GetOptions(ITypeDescriptorContext context)
		{
			var resourceManager = new ResourceManager(typeof(CommonResources));
			// First throws InvalidOperationException when the property has no such attribute, so
			// every property using this editor must carry one.
			var attr = context.PropertyDescriptor
				.Attributes
				.OfType<OptionalUiTypeEditorOptionsAttribute>()
				.First();

			return new FileEditorOptions
			{
				OpenDialogTitle = resourceManager.GetString(attr.OpenDialogTitleResourceKey),
				OpenDialogFilter = resourceManager.GetString(attr.OpenDialogFilterResourceKey),
				DropDownFilesExtension = attr.DropDownFilesExtension
			};
		}
	}
}
