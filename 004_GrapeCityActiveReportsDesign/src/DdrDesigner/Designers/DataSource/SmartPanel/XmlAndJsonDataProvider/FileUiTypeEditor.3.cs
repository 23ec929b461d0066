/*
 * Builds the file-picker options for an editor from a FileUiTypeEditorAttribute placed on the
 * edited property, turning its resource keys into localized dialog title and filter text from
 * CommonResources.
 */
using System.Linq;
using System.ComponentModel;
using System.Text;
using System.Resources;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.XmlAndJsonDataProvider
{
	internal sealed class FileUiTypeEditor : FileListTypeEditor
	{
		protected override FileListTypeEditor.FileEditorOptions GetOptions(ITypeDescriptorContext context)
		{
			var res = new ResourceManager(typeof(CommonResources));
			
			// First() throws if the property carries no FileUiTypeEditorAttribute, so every
			// property using this editor must declare one.
			var attribute = context.PropertyDescriptor.Attributes.OfType<FileUiTypeEditorAttribute>().First();
			return new FileListTypeEditor.FileEditorOptions
			{
				OpenDialogTitle = res.GetString(attribute.OpenDialogTitleResourceKey),
				OpenDialogFilter = res.GetString(attribute.OpenDialogFilterResourceKey),
				DropDownFilesExtension = attribute.DropDownFilesExtension,
			};
		}
	}
}
