using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel
{
	/// <summary>
	/// Encapsulates properties for a DataSource. Used in the 'Connection Properties' page of ReportDataSource
	/// SmartPanel.
	/// </summary>
	internal sealed class DataSourcePropertiesPage : DataSourcePageBase
	{
		private readonly Control _control;

		/// <summary>
		/// Initializes a new instance of the DataSourcePropertiesPage class.
		/// </summary>
		public DataSourcePropertiesPage(IServiceProvider serviceProvider, PageReportModel.DataSource dataSource, Control control)
			: base(serviceProvider, dataSource, "ConnectionProperties_Panel")
		{
			// The null check in InitializeComponents can never fail, because a null control is
			// rejected here.
			this._control = control ?? throw new ArgumentNullException("control");
			this.InitializeComponents();
		}

		/// <summary>
		/// Overriden DataSourcePropertiesPage.UserContext property.
		/// </summary>
		public override Guid UserContext
		{
			get { return SmartPanelContexts.ReportDataSourceSPGeneralConnectionPropertiesContext; }
		}

		/// <summary>
		/// Clears any existing children and docks the supplied control to fill the whole page.
		/// </summary>
		private void InitializeComponents()
		{
			using (new SuspendLayoutTransaction(this, true))
			{
				Controls.Clear();

				if (this._control != null)
				{
					this._control.Dock = DockStyle.Fill;
					Controls.Add(this._control);
				}
			}
		}
	}
}
