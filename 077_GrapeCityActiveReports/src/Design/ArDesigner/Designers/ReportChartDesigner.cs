/*
 * Design-time support for a chart control. Initialize wraps the chart in series, chart-area,
 * legend and title collections, and PreFilterProperties reroutes the matching grid properties to
 * this designer's own properties, which return those wrappers. The verbs and the Open methods each
 * run a command of the chart UI through ShowChartUI, bracketed by component changing and changed
 * notifications so the host records the chart as modified; customize and clear also refresh the
 * root report designer whenever the chart reports itself dirty. The data source verb opens a
 * dialog and copies cached credentials for SQL sources into the chart.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Collections;
using GrapeCity.ActiveReports.Chart;
using GrapeCity.ActiveReports.Chart.Graphics;
using GrapeCity.ActiveReports.Chart.Win;
using System.Drawing;
using GrapeCity.ActiveReports.SectionReportModel;
using System.Windows.Forms;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design.ArDesigner.Dialogs;
using GrapeCity.ActiveReports.Data;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.Design.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Designers
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class ReportChartDesigner : ReportControlDesigner
	{
		#region Fields

		/// <summary>
		/// Built once on the first read of Verbs and reused afterwards.
		/// </summary>
		private DesignerVerbCollection verbs;
		/// <summary>
		/// Filled lazily by EudService; while the service is missing it stays null and is looked up
		/// again on every read.
		/// </summary>
		private IARDesignerService _eudService;
		/// <summary>
		/// Wrappers over the chart, created in Initialize and exposed through the private
		/// properties at the end of the class.
		/// </summary>
		private SeriesCollection seriesCollection;
		private ChartAreasCollection chartAreasCollection;
		private LegendsCollection legendsCollection;
		private TitlesCollection titlesCollection;

		private IARDesignerService EudService
		{
			get
			{
				if (_eudService == null)
				{
					_eudService = GetService(typeof(IARDesignerService)) as IARDesignerService;
				}

				return _eudService;
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Opens the chart designer UI. SetDirtyFired is subscribed only while the UI runs, so each
		/// dirty event refreshes the report designer. The changing and changed pair with a null
		/// member marks the whole chart as changed. Unlike OpenWizard, no designer host is passed.
		/// </summary>
		internal void OpenCustomize()
		{
			IComponentChangeService changeService = GetService(typeof(IComponentChangeService)) as IComponentChangeService;
			ChartControl chart = Component as ChartControl;

			if (chart != null)
			{
				chart.SetDirtyFired += OnChartDirtyFired;

				if (changeService != null)
					changeService.OnComponentChanging(chart, null);

				ShowChartUI(chart, null, UICommand.Designer);

				if (changeService != null)
					changeService.OnComponentChanged(chart, null, null, null);

				chart.SetDirtyFired -= OnChartDirtyFired;
			}
		}

		/// <summary>
		/// Same bracketing as OpenCustomize, but runs the wizard with the designer host and without
		/// the dirty subscription.
		/// </summary>
		internal void OpenWizard()
		{
			IDesignerHost designerHost = GetService(typeof(IDesignerHost)) as IDesignerHost;
			IComponentChangeService changeService = GetService(typeof(IComponentChangeService)) as IComponentChangeService;
			ChartControl chart = Component as ChartControl;

			if (chart != null)
			{
				if (changeService != null)
					changeService.OnComponentChanging(chart, null);

				ShowChartUI(chart, designerHost, UICommand.Wizard);

				if (changeService != null)
					changeService.OnComponentChanged(chart, null, null, null);
			}
		}

		/// <exclude/>
		public override void InitializeNewComponent(IDictionary defaultValues)
		{
			// Base initialization runs first, then the New command of the chart UI runs on the
			// newly created chart, with the host passed as for the wizard.
			base.InitializeNewComponent(defaultValues);
			IDesignerHost designerHost = GetService(typeof(IDesignerHost)) as IDesignerHost;
			IComponentChangeService changeService = GetService(typeof(IComponentChangeService)) as IComponentChangeService;
			ChartControl chart = Component as ChartControl;

			if (chart != null)
			{
				if (changeService != null)
					changeService.OnComponentChanging(chart, null);

				ShowChartUI(chart, designerHost, UICommand.New);

				if (changeService != null)
					changeService.OnComponentChanged(chart, null, null, null);
			}
		}

		/// <summary>
		/// Builds a SharpGraph over the chart's core chart, gives it a canvas factory and the chart
		/// as parent host, runs the command and invalidates. Example: CompatibilityMode
		/// CrossPlatform gives each created canvas true as the cross-platform flag; any other mode
		/// gives false.
		/// </summary>
		private static void ShowChartUI(ChartControl chartControl, IDesignerHost idh, UICommand command)
		{
			ChartControl chart = chartControl;
			var g = new SharpGraph(chart.CoreChart);
			Func<System.Drawing.Graphics, Canvas> factory = d =>
			{
				var cnvFactory = new GrapeCity.ActiveReports.Win.Services.ChartCanvasFactory();
				return cnvFactory.CreateCanvas(d, chart.CompatibilityMode == CompatibilityModes.CrossPlatform);
			};
			g.SetCanvasFactory(factory);
			g.ParentHost = chart;
			// The host overload is used only when a host was supplied, as by OpenWizard and
			// InitializeNewComponent.
			if (idh != null)
			{
				g.DoCommand(command, idh);
			}
			else
			{
				g.DoCommand(command);
			}

			g.Invalidate();
		}

		/// <exclude/>
		public override void Initialize(IComponent component)
		{
			// A component that is not a ChartControl leaves chart null, and the four wrappers are
			// still constructed with it.
			ChartControl chart = component as ChartControl;
			seriesCollection = new SeriesCollection(chart);
			chartAreasCollection = new ChartAreasCollection(chart);
			legendsCollection = new LegendsCollection(chart);
			titlesCollection = new TitlesCollection(chart);
			base.Initialize(component);
		}

		/// <exclude/>
		protected override void PreFilterProperties(IDictionary properties)
		{
			// Base filtering runs first. Each of the four blocks replaces the chart's descriptor
			// with one owned by ReportChartDesigner, pointing at this designer's private property
			// of the same name. The new descriptor is browsable and serialized by content, and it
			// carries over only category and description. Example: if ChartAreas has no
			// CategoryAttribute, categoryAttr still holds the one found on Series, because the two
			// locals are not reset between blocks.
			base.PreFilterProperties(properties);

			Attribute categoryAttr = null;
			Attribute descriptionAttr = null;

			if (properties.Contains("Series"))
			{
				foreach (Attribute attrib in ((PropertyDescriptor)properties["Series"]).Attributes)
				{
					if (attrib is CategoryAttribute)
						categoryAttr = attrib;
					if (attrib is DescriptionAttribute)
						descriptionAttr = attrib;
				}

				properties.Remove("Series");
				properties["Series"] = TypeDescriptor.CreateProperty(typeof(ReportChartDesigner), "Series", typeof(SeriesCollection), BrowsableAttribute.Yes, new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Content), categoryAttr, descriptionAttr);
			}

			if (properties.Contains("ChartAreas"))
			{
				foreach (Attribute attrib in ((PropertyDescriptor)properties["ChartAreas"]).Attributes)
				{
					if (attrib is CategoryAttribute)
						categoryAttr = attrib;
					if (attrib is DescriptionAttribute)
						descriptionAttr = attrib;
				}

				properties.Remove("ChartAreas");
				properties["ChartAreas"] = TypeDescriptor.CreateProperty(typeof(ReportChartDesigner), "ChartAreas", typeof(ChartAreasCollection), BrowsableAttribute.Yes, new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Content), categoryAttr, descriptionAttr);
			}

			if (properties.Contains("Legends"))
			{
				foreach (Attribute attrib in ((PropertyDescriptor)properties["Legends"]).Attributes)
				{
					if (attrib is CategoryAttribute)
						categoryAttr = attrib;
					if (attrib is DescriptionAttribute)
						descriptionAttr = attrib;
				}

				properties.Remove("Legends");
				properties["Legends"] = TypeDescriptor.CreateProperty(typeof(ReportChartDesigner), "Legends", typeof(LegendsCollection), BrowsableAttribute.Yes, new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Content), categoryAttr, descriptionAttr);
			}

			if (properties.Contains("Titles"))
			{
				foreach (Attribute attrib in ((PropertyDescriptor)properties["Titles"]).Attributes)
				{
					if (attrib is CategoryAttribute)
						categoryAttr = attrib;
					if (attrib is DescriptionAttribute)
						descriptionAttr = attrib;
				}

				properties.Remove("Titles");
				properties["Titles"] = TypeDescriptor.CreateProperty(typeof(ReportChartDesigner), "Titles", typeof(TitlesCollection), BrowsableAttribute.Yes, new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Content), categoryAttr, descriptionAttr);
			}
		}

		#endregion

		#region Properties

		/// <exclude/>
		public override DesignerVerbCollection Verbs
		{
			get
			{
				// The verbs are added in this order: clear, load, save as, customize, wizard, data
				// source; their labels come from CommonResources.
				if (verbs == null)
				{
					verbs = new DesignerVerbCollection();
					var dv = new DesignerVerb(Resources.CommonResources.CHARTVERBCLEARCHART, OnNewChart);
					verbs.Add(dv);
					dv = new DesignerVerb(Resources.CommonResources.CHARTVERBLOAD, OnLoadXML);
					verbs.Add(dv);
					dv = new DesignerVerb(Resources.CommonResources.CHARTVERBSAVEAS, OnSaveXML);
					verbs.Add(dv);
					dv = new DesignerVerb(Resources.CommonResources.CHARTVERBCUSTOMIZE, OnCustomize);
					verbs.Add(dv);
					dv = new DesignerVerb(Resources.CommonResources.CHARTVERBWIZARD, OnWizard);
					verbs.Add(dv);
					dv = new DesignerVerb(Resources.CommonResources.CHARTVERBDATASOURCE, OnDataSource);
					verbs.Add(dv);
				}

				return verbs;
			}
		}

		#endregion

		#region Event Handling

		/// <summary>
		/// Loads a chart definition through the OpenXml command. Events fire in this order:
		/// changing for the whole chart, the UI, changing and changed for AutoRefresh, then changed
		/// for the whole chart, so the AutoRefresh pair sits inside the outer pair. If the chart
		/// has no AutoRefresh property, the descriptor is null and the inner pair also names no
		/// member. The root ReportDesigner is refreshed afterwards.
		/// </summary>
		private void OnLoadXML(object sender, EventArgs e)
		{
			ChartControl chart = Component as ChartControl;
			IComponentChangeService changeService = GetService(typeof(IComponentChangeService)) as IComponentChangeService;

			if (chart != null)
			{
				if (changeService != null)
					changeService.OnComponentChanging(chart, null);

				ShowChartUI(chart, null, UICommand.OpenXml);

				if (changeService != null)
				{
					PropertyDescriptor descriptor = TypeDescriptor.GetProperties(chart)["AutoRefresh"];
					changeService.OnComponentChanging(chart, descriptor);
					changeService.OnComponentChanged(chart, descriptor, null, null);
					changeService.OnComponentChanged(chart, null, null, null);
				}

				IDesignerHost designerHost = GetService(typeof(IDesignerHost)) as IDesignerHost;

				if (designerHost != null)
				{
					ReportDesigner.ReportDesigner rd = (designerHost.GetDesigner(designerHost.RootComponent) as ReportDesigner.ReportDesigner);
					if (rd != null)
						rd.RefreshDesigner();
				}
			}
		}

		/// <summary>
		/// Clears the chart after a warning box whose default button is Cancel; any answer but OK
		/// returns before any subscription or change event.
		/// </summary>
		private void OnNewChart(object sender, EventArgs e)
		{
			ChartControl chart = Component as ChartControl;
			IComponentChangeService changeService = GetService(typeof(IComponentChangeService)) as IComponentChangeService;

			if (chart != null)
			{
				string msg = ActiveReports.Design.Resources.CommonResources.CLEARCHARTMESSAGEBOX;
				string title = ActiveReports.Design.Resources.CommonResources.CLEARCHARTCAPTION;

				if (MessageBox.Show(msg, title, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) != DialogResult.OK)
					return;

				chart.SetDirtyFired += OnChartDirtyFired;

				if (changeService != null)
					changeService.OnComponentChanging(chart, null);

				ShowChartUI(chart, null, UICommand.Clear);

				if (changeService != null)
					changeService.OnComponentChanged(chart, null, null, null);

				chart.SetDirtyFired -= OnChartDirtyFired;
			}
		}

		/// <summary>
		/// Runs SaveXml with no change notifications and no refresh.
		/// </summary>
		private void OnSaveXML(object sender, EventArgs e)
		{
			ChartControl chart = Component as ChartControl;

			if (chart != null)
			{
				ShowChartUI(chart, null, UICommand.SaveXml);
			}
		}

		/// <summary>
		/// Fired by the chart while OpenCustomize or OnNewChart is subscribed. It asks the
		/// component's site, not this designer, for the host, then refreshes the root designer if
		/// that is a ReportDesigner.
		/// </summary>
		private void OnChartDirtyFired(object sender, EventArgs e)
		{
			var designerHost = this.Component.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;

			if (designerHost != null)
			{
				var rd = (designerHost.GetDesigner(designerHost.RootComponent) as ReportDesigner.ReportDesigner);
				if (rd != null)
					rd.RefreshDesigner();
			}
		}

		private void OnCustomize(object sender, EventArgs e)
		{
			OpenCustomize();
		}

		private void OnWizard(object sender, EventArgs e)
		{
			OpenWizard();
		}

		/// <summary>
		/// Edits the chart's DataSource. An IARDesignerService gets the first chance and can mark
		/// the click handled; without an IUIService nothing else happens. When that service is a
		/// Designer, the credential services come from it. Otherwise they come from an IDIContainer
		/// service, which is created and registered on the designer host when missing.
		/// </summary>
		private void OnDataSource(object sender, EventArgs e)
		{
			var srcChartControl = Component as ChartControl;
			if (srcChartControl == null)
				return;

			if (EudService != null)
			{
				bool handled;
				EudService.OnChartDataSourceClicked(srcChartControl, out handled);
				if (handled)
					return;
			}

			IUIService uiSvc = Component.Site.GetService(typeof(IUIService)) as IUIService;
			if (uiSvc == null)
				return;

			IARDesignerService designerService = Component.Site.GetService(typeof(IARDesignerService)) as IARDesignerService;
			Designer designer = designerService as Designer;
			CredentialsService credentialsService = null;

			if (designer == null)
			{
				DIContainer container = GetService(typeof(IDIContainer)) as DIContainer;

				if (container == null)
				{
					container = new DIContainer();
					IDesignerHost host = GetService(typeof(IDesignerHost)) as IDesignerHost;
					host?.AddService(typeof(IDIContainer), container);
				}

				// With no host, the container made here is not registered, so the
				// credentials-cache lookup below creates another one.
				credentialsService = container.GetRequiredService<CredentialsService>();
			}
			else
			{
				credentialsService = designer.GetCredentialsService();
			}

			// The dialog gets a null resource locator when there is no Designer, and true as its
			// fourth argument only when no IARDesignerService was found.
			var srcDialog = new DatasourceDialog(srcChartControl, designer?.ResourceLocator, uiSvc, designerService == null, credentialsService);
			srcDialog.Text = Resources.CommonResources.CHARTDATASOURCETITLE;
			srcDialog.DataSource = srcChartControl.DataSource;

			if (uiSvc.ShowDialog(srcDialog) == DialogResult.OK)
			{
				PropertyDescriptor propertyDescriptor = TypeDescriptor.GetProperties(srcChartControl)["DataSource"];
				if (propertyDescriptor != null)
				{
					// Setting the value through the descriptor rather than the property lets a
					// sited component raise the designer's change notifications.
					propertyDescriptor.SetValue(srcChartControl, srcDialog.DataSource);

					// Only SQL sources with a non-empty connection string get credentials. The
					// cache is looked up by that exact string, and on a hit the user name and
					// password are saved into the chart.
					var dataSource = srcChartControl.DataSource as SqlDBDataSource;
					if (dataSource != null && !string.IsNullOrEmpty(dataSource.ConnectionString))
					{
						CredentialsCache2 credentialsCacheService = null;

						if (designer == null)
						{
							DIContainer container = GetService(typeof(IDIContainer)) as DIContainer;

							if (container == null)
							{
								container = new DIContainer();
								IDesignerHost host = GetService(typeof(IDesignerHost)) as IDesignerHost;
								host?.AddService(typeof(IDIContainer), container);
							}

							credentialsCacheService = container.GetRequiredService<CredentialsCache2>();
						}
						else
						{
							credentialsCacheService = designer.GetCredentialsCacheService();
						}

						Credentials2? credentials = credentialsCacheService.GetCredentials(dataSource.ConnectionString);
						if (credentials != null)
						{
							srcChartControl.SaveDataSourceCredentials(credentials?.UserName, credentials?.Password);
						}
					}
				}

			}
		}

		#endregion

		#region Properties

		/// <summary>
		/// Targets of the descriptors built in PreFilterProperties; they return the wrappers from
		/// Initialize and are null before it runs.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Browsable(false)]
		private SeriesCollection Series
		{
			get { return seriesCollection; }
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Browsable(false)]
		private ChartAreasCollection ChartAreas
		{
			get { return chartAreasCollection; }
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Browsable(false)]
		private LegendsCollection Legends
		{
			get { return legendsCollection; }
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Browsable(false)]
		private TitlesCollection Titles
		{
			get { return titlesCollection; }
		}

		#endregion
	}
}
