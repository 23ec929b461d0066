/*
 * Shows the connection builder object in a PropertyGrid for the advanced-settings page. If the
 * builder implements IConnectionBuilder, the page subscribes to its property-changed and
 * connection-string-changed events and repaints the grid when either fires. Those subscriptions
 * are removed again in Dispose.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel
{
	using System;
	using System.Windows.Forms;
	using ConnectionBuilders.Base;
	using Controls;
	using Design.Controls;
	using PageReportModel;
	using Design.Win.Internal;
	using ReportViewerWinForms.UI;
	using ReportViewerWinForms.UI.Controls;

	internal sealed class DataSourceAdvancedPropertiesPage : DataSourcePageBase
	{
		private PropertyGrid _propertyGridAdvancedProperties;
		private readonly object _connectionBuilder;
		private bool _isInitialized;

		public DataSourceAdvancedPropertiesPage(IServiceProvider serviceProvider, DataSource dataSource,
			object connectionBuilder)
			: base(serviceProvider, dataSource, nameof(Design.Resources.DataSourceSmartPanel.AdvancedSettings))
		{
			// A null builder is rejected because the grid's SelectedObject and the event
			// subscriptions depend on it.
			_connectionBuilder = connectionBuilder ?? throw new ArgumentNullException(nameof(connectionBuilder));
			InitializeComponents();

			if (_connectionBuilder is IConnectionBuilder cb)
			{
				// These subscriptions come after InitializeComponents because Refresh uses the
				// grid, which must already exist when an event fires.
				cb.ConnectionPropertyChanged += Refresh;
				cb.ConnectionStringChanged += Refresh;
			}
		}

		/// <summary>
		/// PropertyGrid.Refresh re-reads every property value, so edits made to the builder
		/// elsewhere show up in the grid.
		/// </summary>
		private void Refresh(object sender, EventArgs e)
		{
			_propertyGridAdvancedProperties.Refresh();
		}

		private void InitializeComponents()
		{
			ControlRendering rc = new ControlRendering(ServiceProvider, null);
			ControlInfo ci = rc.ControlInfo(typeof(LabelEx));
			using (new SuspendLayoutTransaction(this))
			{
				this.AutoScroll = true;
				this.Dock = DockStyle.Fill;

				_propertyGridAdvancedProperties = new PropertyGrid { Font = ci.Font, Dock = DockStyle.Fill };
				_propertyGridAdvancedProperties.ToolbarVisible = false;
				_propertyGridAdvancedProperties.HelpVisible = true;
				_propertyGridAdvancedProperties.SelectedObject = _connectionBuilder;

				this.Controls.Add(_propertyGridAdvancedProperties);
			}

			_isInitialized = true;
		}

		public override Guid UserContext => ChartUserContexts.ReportDataSourceSPGeneralAdvancedSettingsContext;

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Each event subscription holds a reference to this page, so it is removed here to
				// stop a disposed page from being refreshed.
				if (_connectionBuilder is IConnectionBuilder cb)
				{
					cb.ConnectionPropertyChanged -= Refresh;
					cb.ConnectionStringChanged -= Refresh;
				}
			}
			base.Dispose(disposing);
		}
	}
}
