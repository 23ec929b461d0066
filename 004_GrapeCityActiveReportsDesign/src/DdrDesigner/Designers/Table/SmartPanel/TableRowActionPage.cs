/*
 * Edits the navigation action of a table row chosen through the grid designer's selection. At
 * construction the first selected row is wrapped with its Action in a DesignAction, and an
 * ActionEditor filling the page edits it. The editor is built only once, so a later selection
 * change does not rebind it.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table.SmartPanel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using System;
using System.Linq;
using GrapeCity.ActiveReports.Design.Win.Internal;
using TableRow = GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table.TableRow;
using IGridAdapter = GrapeCity.ActiveReports.Design.Win.Internal.IGridDesigner;


namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table.SmartPanel
{
	/// <summary>
	/// Page <see cref="DesignerActionPage"/> that allows to edit the navigation action of the selected table row.
	/// </summary>
	internal partial class TableRowActionPage : TablePageBase
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="TableRowActionPage"/> class. 
		/// </summary>
		public TableRowActionPage(TableDesigner tableDesigner)
			: base(tableDesigner, "Navigation_Panel", true)
		{
			InitializeComponent();
		}
		private void InitializeComponent()
		{			
			var row = this.GetSelectedRow();
			_actionEditor = new ActionEditor(this.ServiceProvider, new DesignAction(this.TableDesigner.Component.Site, row, row.Action), false);
			using (new SuspendLayoutTransaction(this))
			{
				this.Controls.Clear();
				this._actionEditor.Dock = System.Windows.Forms.DockStyle.Fill;
				this.Controls.Add(_actionEditor);
				this.ComponentsToDispose.Add(new StackLayoutManager(this, this.ServiceProvider));
			}
		}

		/// <summary>
		/// Returns null for an empty or missing selection, or when more rows are selected than the
		/// table has. Otherwise the first selected index is mapped into tableRows; selected rows 3
		/// and 5 in a six-row table give tableRows[3].
		/// </summary>
		private TableRow GetSelectedRow()
		{
			var rows = ((IGridAdapter)this.TableDesigner).GetSelection().Rows;
			if (rows == null || rows.Length == 0 || rows.Length > this.TableDesigner.tableRows.Length)
				return null;
			return rows.Select(a => this.TableDesigner.tableRows[a]).FirstOrDefault<TableRow>();
		}

		public override Guid UserContext
		{
			get
			{ 
				return GrapeCity.ActiveReports.Design.Win.Internal.SmartPanelContexts.TableSPNavigationContext;
			}
		}
	}
}
