/*
 * Extends the shared map appearance page for subitem designers by appending a shadow offset editor
 * after the base page's editors.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Properties;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Rs2008.Report;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common.Map;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common.SmartPanel;
using GrapeCity.ActiveReports.Design.Extensions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map.SmartPanel
{
	internal static class SubitemPages
	{
		public class AppearancePage : MapPages.AppearancePage<SubItemDesigner>
		{
			public AppearancePage(IServiceProvider serviceProvider)
				: base(serviceProvider)
			{
			}

			protected override void InitializeControls(Control.ControlCollection controls, SubItemDesigner designer)
			{
				// The base editors are added first, so the shadow offset row ends up below them.
				base.InitializeControls(controls, designer);
				// The null second cell leaves the shadow offset editor alone in a two-column row;
				// the property is named by the Styles constant rather than a designer property
				// object.
				AddTable(new[,]
				{
					{
						CreateEditor(SmartPanels.Map.ShadowOffsetLabel, designer, Styles.ShadowOffset),
						null,
					},
				});
			}
		}
	}
}
