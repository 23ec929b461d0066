/*
 * Builds the document map's wizard panel by adding labelled editors for Source and NumberingStyle,
 * found through the descriptor names that DocumentMapDesigner registered.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	internal sealed class DocumentMapPropertyPage : ItemBasePage<DocumentMapDesigner>
	{
		public DocumentMapPropertyPage(IServiceProvider serviceProvider)
			: base(serviceProvider, "DocumentMap_Panel")
		{
		}

		protected override void InitializeControls(Control.ControlCollection controls, DocumentMapDesigner designer)
		{
			AddEditor(DocumentMapResources.LabelSource, designer, designer.SourceProperty.Name);
			AddEditor(DocumentMapResources.LabelNumberingStyle, designer, designer.NumberingStyleProperty.Name);
		}
	}
}
