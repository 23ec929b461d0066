/*
 * Builds the table's visibility step of the smart panel: the constructor fills the page with one
 * VisibilityEditor, docked to fill it, which edits Table.Visibility through a wrapper that also
 * holds the table.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Controls;
using System;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table.SmartPanel
{
	internal class TableVisibilityPage : TablePageBase
	{
		private VisibilityEditor _visibilityEditor;

		public TableVisibilityPage(TableDesigner d)
			: base(d, "Visibility_Panel", false)
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			_visibilityEditor = new VisibilityEditor(ServiceProvider, new VisibilityWrapper(Table.Visibility, Table))
			{
				Dock = DockStyle.Fill
			};
			using (new SuspendLayoutTransaction(this))
			{
				Controls.Clear();
				Controls.Add(_visibilityEditor);
			}
		}

		/// <summary>
		/// Returns the smart panel context ID for the table visibility step.
		/// </summary>
		public override Guid UserContext => GrapeCity.ActiveReports.Design.Win.Internal.SmartPanelContexts.TableSPVisibilityContext;
	}
}
