/*
 * Smart-panel page for a table's visibility settings: construction wraps the table's Visibility in
 * an editor and docks it as the page's only control.
 */
using System;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table.SmartPanel
{
	internal class TableVisibilityPage : TablePageBase
	{
		public TableVisibilityPage(TableDesigner designer)
			: base(designer, "Visibility_Panel", false)
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			_visibilityEditor = new VisibilityEditor(
				ServiceProvider,
				new VisibilityWrapper(((ReportItem)Table).Visibility, (ReportItem)Table))
			{
				Dock = System.Windows.Forms.DockStyle.Fill
			};

			using (new SuspendLayoutTransaction(this))
			{
				Controls.Clear();
				Controls.Add(_visibilityEditor);
			}
		}
		/// <summary>
		/// Ties this page to the table visibility smart-panel context.
		/// </summary>
		public override Guid UserContext { get => SmartPanelContexts.TableSPVisibilityContext; }
	}
}
