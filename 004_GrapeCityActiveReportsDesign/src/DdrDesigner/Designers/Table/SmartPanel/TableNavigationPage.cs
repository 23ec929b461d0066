/*
 * Builds the navigation page of the table smart panel, which holds one editor for the table's
 * document map label and bookmark id and reports a fixed navigation context.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Metadata;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.ChildReportServices;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using ARTable = GrapeCity.ActiveReports.Table;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table.SmartPanel
{
	internal class TableNavigationPage : TablePageBase
		{
		#region fields
			#region controls
		private DocumentMapLabelAndBookmarkId _navigationEditor;
		#endregion
		#endregion

		#region constructor
		public TableNavigationPage(TableDesigner tableDesigner)
			: base(tableDesigner, "Navigation_Panel", true)
		{
			InitializeComponent();
		}

		/// <summary>
		/// Existing controls are cleared before the editor is docked to fill the page, and the
		/// layout manager goes into ComponentsToDispose rather than a field.
		/// </summary>
		private void InitializeComponent()
		{
			_navigationEditor = new DocumentMapLabelAndBookmarkId(ServiceProvider, this.Table);

			using (new SuspendLayoutTransaction(this))
			{
				this.Controls.Clear();

				_navigationEditor.Dock = DockStyle.Fill;
				this.Controls.Add(_navigationEditor);

				ComponentsToDispose.Add(new StackLayoutManager(this, ServiceProvider));
			}
		}

		#endregion

		#region TablePageBase
		/// <summary>
		/// Returns the same navigation context id on every call.
		/// </summary>
		public override Guid UserContext
		{
			get { return Design.Win.Internal.SmartPanelContexts.TableSPNavigationContext; }
		}

		#endregion
	}
}
