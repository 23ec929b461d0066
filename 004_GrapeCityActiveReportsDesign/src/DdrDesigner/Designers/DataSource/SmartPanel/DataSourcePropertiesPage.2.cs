/*
 * Connection properties page that hosts one control supplied by the caller, sized to fill the
 * whole page, and reports a fixed smart panel context.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel
{
	internal sealed class DataSourcePropertiesPage : DataSourcePageBase
	{
		public DataSourcePropertiesPage(IServiceProvider serviceProvider, PageReportModel.DataSource dataSource, Control control) : base(serviceProvider, dataSource, "ConnectionProperties_Panel")
		{
			// A null control is refused here, so the page always has content to show.
			_control = control ?? throw new ArgumentNullException(nameof(control));
			InitializeComponents();
		}

		private void InitializeComponents()
		{
			// Removes anything already on the page before adding the control, with layout
			// suspended for the whole change.
			using (new SuspendLayoutTransaction(this, true))
			{
				Controls.Clear();

				if (_control != null)
				{
					_control.Dock = DockStyle.Fill;
					Controls.Add(_control);
				}
			}
		}

		/// <summary>
		/// Selected panel userContext
		/// </summary>
		public override Guid UserContext => SmartPanelContexts.ReportDataSourceSPGeneralConnectionPropertiesContext;

		private Control _control;
	}
}
