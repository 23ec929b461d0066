/*
 * Shows the connection builder's settings in a PropertyGrid that fills the page, and redraws the
 * grid whenever a builder implementing IConnectionBuilder reports a changed connection property or
 * connection string. The subscriptions made in the constructor are removed in Dispose.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders.Base;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Controls;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel
{
	internal sealed class DataSourceAdvancedPropertiesPage : DataSourcePageBase
	{
		private PropertyGrid _propertyGridAdvancedProperties;
	    private object _connectionBuilder;

		public DataSourceAdvancedPropertiesPage(IServiceProvider serviceProvider,
            GrapeCity.ActiveReports.PageReportModel.DataSource dataSource, object connectionBuilder)
			: base(serviceProvider, dataSource, "AdvancedSettings")
		{
		    // Any non-null object is accepted for display, but only an IConnectionBuilder gets the
		    // automatic refresh.
		    _connectionBuilder = connectionBuilder ?? throw new ArgumentNullException(nameof(connectionBuilder));

            InitializeComponents();

            if (_connectionBuilder is IConnectionBuilder cb)
			{
				cb.ConnectionPropertyChanged += Refresh;
				cb.ConnectionStringChanged += Refresh;
			}
		}

		private void Refresh(object sender, EventArgs e)
		{
			_propertyGridAdvancedProperties.Refresh();
		}

		private void InitializeComponents()
		{
			// The grid uses the LabelEx font from the control rendering, so its text matches the
			// page's labels.
			ControlRendering rendering = new ControlRendering(ServiceProvider, null);
			ControlInfo labelExInfo = rendering.ControlInfo(typeof(LabelEx)) as ControlInfo;

			using (new SuspendLayoutTransaction(this))
			{
				AutoScroll = true;
				Dock = DockStyle.Fill;

				_propertyGridAdvancedProperties = new PropertyGrid();
				_propertyGridAdvancedProperties.Font = labelExInfo.Font;
				_propertyGridAdvancedProperties.Dock = DockStyle.Fill;
                _propertyGridAdvancedProperties.ToolbarVisible = false;
                _propertyGridAdvancedProperties.HelpVisible = true;
                _propertyGridAdvancedProperties.SelectedObject = _connectionBuilder;
				Controls.Add(_propertyGridAdvancedProperties);
			}
		}

		public override Guid UserContext
		{
			get
			{
				return SmartPanelContexts.ReportDataSourceSPGeneralAdvancedSettingsContext;
			}
		}

		/// <summary>
		/// Unsubscribing stops the builder, which may live longer than this page, from keeping the
		/// page alive and calling Refresh on a disposed grid.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				var cb = _connectionBuilder as IConnectionBuilder;
				if (cb != null)
				{
					cb.ConnectionPropertyChanged -= Refresh;
					cb.ConnectionStringChanged -= Refresh;
				}
			}
			base.Dispose(disposing);
		}
	}
}
