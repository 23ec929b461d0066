/*
 * Marks a property with the resource keys for its file dialog title and filter, plus the drop-down
 * file extension, which OptionalUiTypeEditor reads when the property is edited.
 */
using System;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.XmlAndJsonDataProvider
{
	internal sealed class OptionalUiTypeEditorOptionsAttribute : Attribute
	{
		public OptionalUiTypeEditorOptionsAttribute(string openDialogTitleResourceKey, string openDialogFilterResourceKey, string dropDownFilesExtension)
		{
			OpenDialogTitleResourceKey = openDialogTitleResourceKey;
			OpenDialogFilterResourceKey = openDialogFilterResourceKey;
			DropDownFilesExtension = dropDownFilesExtension;
		}

		public string OpenDialogTitleResourceKey { get; private set; }
		public string OpenDialogFilterResourceKey { get; private set; }
		public string DropDownFilesExtension { get; private set; }
	}
}
