/*
 * Wizard page for the document map, registered under the "DocumentMap_Panel" key. It places one
 * labelled editor for Source and one for NumberingStyle, each bound by property name to the
 * DocumentMapDesigner it is attached to.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	internal sealed class DocumentMapPropertyPage : ItemBasePage<DocumentMapDesigner>
	{
		public DocumentMapPropertyPage(IServiceProvider serviceProvider)
			: base(serviceProvider, "DocumentMap_Panel")
		{
		}

		protected override void InitializeControls(Control.ControlCollection controls, DocumentMapDesigner map)
		{
			AddEditor(DocumentMapResources.LabelSource, map, map.SourceProperty.Name);
			AddEditor(DocumentMapResources.LabelNumberingStyle, map, map.NumberingStyleProperty.Name);
		}
	}
}
