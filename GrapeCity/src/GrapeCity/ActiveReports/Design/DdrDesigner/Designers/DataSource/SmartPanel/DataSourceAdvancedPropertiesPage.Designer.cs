using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders.Base;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel
{
	internal sealed class DataSourceAdvancedPropertiesPage : DataSourcePageBase
	{
		private PropertyGrid _propertyGridAdvancedProperties;
		private IAdvancedConnectionBuilder _connectionBuilder;
		private bool _isInitialized;

		public DataSourceAdvancedPropertiesPage(IServiceProvider serviceProvider, GrapeCity.ActiveReports.PageReportModel.DataSource dataSource,
							IAdvancedConnectionBuilder connectionBuilder)
			: base(serviceProvider, dataSource, "AdvancedSettings")
		{
			if (connectionBuilder == null)
			{
				throw new ArgumentNullException(nameof(connectionBuilder));
			}
			_connectionBuilder = connectionBuilder;
			InitializeComponents();
			_connectionBuilder.ConnectionPropertyChanged += Refresh;
			_connectionBuilder.ConnectionStringChanged += Refresh;
		}

		private void Refresh(object sender, EventArgs e)
		{
			_propertyGridAdvancedProperties.Refresh();
		}

		private void InitializeComponents()
		{
			var controlRendering = new ControlRendering(ServiceProvider, null);
			ControlInfo controlInfo = controlRendering.ControlInfo(typeof(LabelEx));
			using (new SuspendLayoutTransaction(this))
			{
				this.AutoScroll = true;
				this.Dock = DockStyle.Fill;
				_propertyGridAdvancedProperties = new PropertyGrid();
				_propertyGridAdvancedProperties.Font = controlInfo.Font;
				_propertyGridAdvancedProperties.Dock = DockStyle.Fill;
				_propertyGridAdvancedProperties.ToolbarVisible = false;
				_propertyGridAdvancedProperties.HelpVisible = true;
				_propertyGridAdvancedProperties.SelectedObject = _connectionBuilder;
				this.Controls.Add(_propertyGridAdvancedProperties);
			}
			_isInitialized = true;
		}

		public override Guid UserContext
		{
			get
			{
				return SmartPanelContexts.ReportDataSourceSPGeneralAdvancedSettingsContext;
			}
		}

		protected override void Dispose(bool disposing)
		{
			_connectionBuilder.ConnectionPropertyChanged -= Refresh;
			_connectionBuilder.ConnectionStringChanged -= Refresh;
			base.Dispose(disposing);
		}
	}
}
