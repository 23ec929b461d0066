/*
 * Design-time support for the report chart control. It offers verbs to clear the chart, load and
 * save chart XML, open the customize dialog and the wizard, and pick a data source. Each editing
 * action wraps a SharpGraph command between OnComponentChanging and OnComponentChanged, so the
 * host sees one change around the whole command. Clear and customize also listen to the chart's
 * SetDirtyFired for the duration of the command to refresh the report designer. The Series,
 * ChartAreas, Legends and Titles wrappers are created in Initialize. PreFilterProperties exposes
 * them through descriptors that read the private properties at the end of the class.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.ComponentModel;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Design.ArDesigner.Dialogs;
using GrapeCity.ActiveReports.Data;
using GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.SectionReportModel;
using Design = System.Drawing.Design;
using GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors;
using GrapeCity.ActiveReports.Chart.Win;
using GrapeCity.ActiveReports.Chart;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Designers
{
	/// <summary>
	/// Defines a Chart designer.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class ReportChartDesigner : ReportControlDesigner
	{
		/// <summary>
		/// Built on the first read of Verbs and reused afterwards.
		/// </summary>
		private DesignerVerbCollection verbs;
		private IARDesignerService _eudService;

		/// <summary>
		/// Created once in Initialize from the chart component. The grid reaches them through the
		/// descriptors PreFilterProperties points at this designer.
		/// </summary>
		private SeriesCollection seriesCollection;
		private ChartAreasCollection chartAreasCollection;
		private LegendsCollection legendsCollection;
		private TitlesCollection titlesCollection;

		/// <summary>
		/// Fetched lazily and cached only when found; a missing service is queried again on the
		/// next access.
		/// </summary>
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

		/// <summary>
		/// Opens the customize dialog. The dirty handler is attached only while the dialog command
		/// runs, so the report designer refreshes as the chart marks itself dirty.
		/// </summary>
		internal void OpenCustomize()
		{
			IComponentChangeService c = GetService(typeof(IComponentChangeService)) as IComponentChangeService;
			ChartControl cont = Component as ChartControl;
			if (cont != null)
			{
				cont.SetDirtyFired += new EventHandler(OnChartDirtyFired);
				// Let Designerhost know, that the control is going to be changed
				if (c != null)
				{
					c.OnComponentChanging(cont, null);
				}
				// Call Interface
				ShowChartUI(cont, null, UICommand.Designer);
				if (c != null)
				{
					c.OnComponentChanged(cont, null, null, null);
				}
				// A new delegate for the same method and instance compares equal, so this removes
				// the handler attached above.
				cont.SetDirtyFired -= new EventHandler(OnChartDirtyFired);
			}
		}

		/// <summary>
		/// Unlike customize, this passes the designer host to the command and does not listen for
		/// dirty notifications.
		/// </summary>
		internal void OpenWizard()
		{
			IDesignerHost host = this.GetService(typeof(IDesignerHost)) as IDesignerHost;
			IComponentChangeService c = GetService(typeof(IComponentChangeService)) as IComponentChangeService;
			ChartControl cont = Component as ChartControl;

			if (cont != null)
			{
				if (c != null)
				{
					c.OnComponentChanging(cont, null);
				}
				ShowChartUI(cont, host, UICommand.Wizard);
				if (c != null)
				{
					c.OnComponentChanged(cont, null, null, null);
				}
			}
		}

		/// <summary>
		/// Runs the New command once the chart has been added and base initialization is done.
		/// </summary>
		public override void InitializeNewComponent(IDictionary defaultValues)
		{
			base.InitializeNewComponent(defaultValues);

			IDesignerHost host = this.GetService(typeof(IDesignerHost)) as IDesignerHost;
			IComponentChangeService c = GetService(typeof(IComponentChangeService)) as IComponentChangeService;
			ChartControl cont = Component as ChartControl;

			if (cont != null)
			{
				if (c != null)
				{
					c.OnComponentChanging(cont, null);
				}
				ShowChartUI(cont, host, UICommand.New);
				if (c != null)
				{
					c.OnComponentChanged(cont, null, null, null);
				}
			}
		}

		/// <summary>
		/// Wraps the chart's core chart in a fresh SharpGraph for a single command. The caller must
		/// pass a non-null control.
		/// </summary>
		private static void ShowChartUI(ChartControl control, IDesignerHost host, UICommand command)
		{
			var chart = control;
			var sharpGraph = new SharpGraph(chart.CoreChart);
			// A canvas is made per Graphics. It uses the cross-platform variant only when the
			// chart's compatibility mode is CrossPlatform.
			Func<System.Drawing.Graphics, Chart.Graphics.Canvas> acFillCanvasFactory = (graph) =>
			{
				var cf = new GrapeCity.ActiveReports.Win.Services.ChartCanvasFactory();
				return cf.CreateCanvas(graph, chart.CompatibilityMode == Document.CompatibilityModes.CrossPlatform);
			};
			sharpGraph.SetCanvasFactory(acFillCanvasFactory);
			sharpGraph.ParentHost = chart;

			// Only the wizard and new-chart paths supply a host; the others use the host-less
			// overload.
			if (host != null)
				sharpGraph.DoCommand(command, host);
			else
				sharpGraph.DoCommand(command);

			// Invalidated after every command so the chart repaints with its new state.
			sharpGraph.Invalidate();
		}

		/// <summary>
		/// The four collection wrappers are built from the component before base initialization
		/// runs.
		/// </summary>
		public override void Initialize(IComponent component)
		{
			var chart = component as ChartControl;
			seriesCollection = new SeriesCollection(chart);
			chartAreasCollection = new ChartAreasCollection(chart);
			legendsCollection = new LegendsCollection(chart);
			titlesCollection = new TitlesCollection(chart);
			base.Initialize(component);
		}

		/// <summary>
		/// Replaces the four collection properties with descriptors whose component type is this
		/// designer. The grid then reads the wrappers held here with content serialization.
		/// </summary>
		protected override void PreFilterProperties(IDictionary properties)
		{
			base.PreFilterProperties(properties);

			// Only the category and description found on the original descriptor carry over. Every
			// other attribute of it is replaced by Browsable(true) and content serialization.
			Attribute catAttribute = null;
			Attribute descrAttribute = null;

			if (properties.Contains("Series"))
			{
				foreach (Attribute a in ((PropertyDescriptor)properties["Series"]).Attributes)
				{
					if (a is CategoryAttribute)
						catAttribute = a;
					if (a is DescriptionAttribute)
						descrAttribute = a;
				}
				properties.Remove("Series");
				// The descriptor names this designer and the private Series property below, so its
				// value is the designer's wrapper rather than the chart's own property.
				properties["Series"] = TypeDescriptor.CreateProperty(typeof(ReportChartDesigner),
					"Series", typeof(SeriesCollection),
					new Attribute[] {
						BrowsableAttribute.Yes,
						new DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Content),
						catAttribute,
						descrAttribute
					}
					);
			}

			if (properties.Contains("ChartAreas"))
			{
				foreach (Attribute a in ((PropertyDescriptor)properties["ChartAreas"]).Attributes)
				{
					if (a is CategoryAttribute)
						catAttribute = a;
					if (a is DescriptionAttribute)
						descrAttribute = a;
				}
				properties.Remove("ChartAreas");
				properties["ChartAreas"] = TypeDescriptor.CreateProperty(typeof(ReportChartDesigner),
					"ChartAreas", typeof(ChartAreasCollection),
					new Attribute[] {
						BrowsableAttribute.Yes,
						new DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Content),
						catAttribute,
						descrAttribute
					}
					);
			}

			if (properties.Contains("Legends"))
			{
				foreach (Attribute a in ((PropertyDescriptor)properties["Legends"]).Attributes)
				{
					if (a is CategoryAttribute)
						catAttribute = a;
					if (a is DescriptionAttribute)
						descrAttribute = a;
				}
				properties.Remove("Legends");
				properties["Legends"] = TypeDescriptor.CreateProperty(typeof(ReportChartDesigner),
					"Legends", typeof(LegendsCollection),
					new Attribute[] {
						BrowsableAttribute.Yes,
						new DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Content),
						catAttribute,
						descrAttribute
					}
					);
			}

			if (properties.Contains("Titles"))
			{
				foreach (Attribute a in ((PropertyDescriptor)properties["Titles"]).Attributes)
				{
					if (a is CategoryAttribute)
						catAttribute = a;
					if (a is DescriptionAttribute)
						descrAttribute = a;
				}
				properties.Remove("Titles");
				properties["Titles"] = TypeDescriptor.CreateProperty(typeof(ReportChartDesigner),
					"Titles", typeof(TitlesCollection),
					new Attribute[] {
						BrowsableAttribute.Yes,
						new DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Content),
						catAttribute,
						descrAttribute
					}
					);
			}
		}

		/// <summary>
		/// Verbs appear in the order added: clear, load, save as, customize, wizard, data source.
		/// </summary>
		public override DesignerVerbCollection Verbs
		{
			get
			{
				if (verbs == null)
				{
					verbs = new DesignerVerbCollection();
					DesignerVerb dv = new DesignerVerb(CommonResources.CHARTVERBCLEARCHART, OnNewChart);
					verbs.Add(dv);
					dv = new DesignerVerb(CommonResources.CHARTVERBLOAD, OnLoadXML);
					verbs.Add(dv);
					dv = new DesignerVerb(CommonResources.CHARTVERBSAVEAS, OnSaveXML);
					verbs.Add(dv);
					dv = new DesignerVerb(CommonResources.CHARTVERBCUSTOMIZE, OnCustomize);
					verbs.Add(dv);
					dv = new DesignerVerb(CommonResources.CHARTVERBWIZARD, OnWizard);
					verbs.Add(dv);
					dv = new DesignerVerb(CommonResources.CHARTVERBDATASOURCE, OnDataSource);
					verbs.Add(dv);
				}
				return verbs;
			}
		}

		/// <summary>
		/// Loads chart XML, then raises extra notifications and refreshes the report designer so
		/// the surface shows the loaded chart.
		/// </summary>
		private void OnLoadXML(object arg, EventArgs args)
		{
			ChartControl cont = Component as ChartControl;
			IComponentChangeService c = GetService(typeof(IComponentChangeService)) as IComponentChangeService;

			if (cont != null)
			{
				if (c != null)
				{
					c.OnComponentChanging(cont, null);
				}
				ShowChartUI(cont, null, UICommand.OpenXml);
				if (c != null)
				{
					// A changing and changed pair for AutoRefresh is raised inside the outer pair,
					// so listeners see a change of that specific property as well as the
					// whole-component notice.
					PropertyDescriptor property = TypeDescriptor.GetProperties(cont)["AutoRefresh"];
					c.OnComponentChanging(cont, property);
					c.OnComponentChanged(cont, property, null, null);
					c.OnComponentChanged(cont, null, null, null);
				}
				// The refresh happens only when the root component's designer is a ReportDesigner.
				IDesignerHost host = GetService(typeof(IDesignerHost)) as IDesignerHost;
				if (host != null)
				{
					ReportDesigner.ReportDesigner repDesigner = host.GetDesigner(host.RootComponent) as ReportDesigner.ReportDesigner;
					if (repDesigner != null)
					{
						repDesigner.RefreshDesigner();
					}
				}
			}
		}

		/// <summary>
		/// Clears the chart after confirmation. Cancel is the default button, and any answer other
		/// than OK returns before any change notification.
		/// </summary>
		private void OnNewChart(object arg, EventArgs args)
		{
			ChartControl cont = Component as ChartControl;
			IComponentChangeService c = GetService(typeof(IComponentChangeService)) as IComponentChangeService;

			if (cont != null)
			{
				string strMsg = CommonResources.CLEARCHARTMESSAGEBOX;
				string strCaption = CommonResources.CLEARCHARTCAPTION;

				if (System.Windows.Forms.MessageBox.Show(strMsg, strCaption, MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2) != DialogResult.OK)
				{
					return;
				}

				cont.SetDirtyFired += new EventHandler(OnChartDirtyFired);

				if (c != null)
				{
					c.OnComponentChanging(cont, null);
				}

				ShowChartUI(cont, null, UICommand.Clear);

				if (c != null)
				{
					c.OnComponentChanged(cont, null, null, null);
				}

				cont.SetDirtyFired -= new EventHandler(OnChartDirtyFired);
			}
		}

		/// <summary>
		/// Raises no change notifications and attaches no handlers, unlike the other chart
		/// commands.
		/// </summary>
		private void OnSaveXML(object arg, EventArgs args)
		{
			ChartControl cont = Component as ChartControl;
			if (cont != null)
			{
				ShowChartUI(cont, null, UICommand.SaveXml);
			}
		}

		/// <summary>
		/// Refreshes the report designer of the host found through the component's site while clear
		/// or customize is running.
		/// </summary>
		private void OnChartDirtyFired(object sender, EventArgs args)
		{
			IDesignerHost host = this.Component.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;

			if (host != null)
			{
				ReportDesigner.ReportDesigner repDesigner = host.GetDesigner(host.RootComponent) as ReportDesigner.ReportDesigner;
				if (repDesigner != null)
				{
					repDesigner.RefreshDesigner();
				}
			}
		}

		private void OnCustomize(object sender, EventArgs args)
		{
			this.OpenCustomize();
		}

		private void OnWizard(object arg, EventArgs args)
		{
			OpenWizard();
		}

		/// <summary>
		/// The end-user designer service gets the first chance to handle the click; if it reports
		/// handled, nothing else runs.
		/// </summary>
		private void OnDataSource(object arg, EventArgs args)
		{
			ChartControl cont = Component as ChartControl;
			if (cont == null)
				return;
			if (EudService != null)
			{
				bool eudDataSourceHandled;
				EudService.OnChartDataSourceClicked(cont, out eudDataSourceHandled);
				if (eudDataSourceHandled)
					return;
			}

			// Without a UI service no dialog can be shown, so the verb does nothing.
			IUIService uiService = this.Component.Site.GetService(typeof(IUIService)) as IUIService;
			if (uiService == null)
				return;

			IARDesignerService svc = Component.Site.GetService(typeof(IARDesignerService)) as IARDesignerService;
			// The dialog's third argument is true only when the site offers no IARDesignerService.
			var dlg = new DatasourceDialog(cont, uiService, svc == null) { Text = CommonResources.CHARTDATASOURCETITLE, DataSource = cont.DataSource };
			if (uiService.ShowDialog(dlg) == DialogResult.OK)
			{
				var pd = TypeDescriptor.GetProperties(cont)["DataSource"];
				if (pd != null)
				{
					// Set through the property descriptor rather than by direct assignment, so the
					// change goes through the descriptor's change handling.
					pd.SetValue(cont, dlg.DataSource);
					SqlDBDataSource ds = cont.DataSource as SqlDBDataSource;
					if (ds != null && !string.IsNullOrEmpty(ds.ConnectionString))
					{
						// Credentials are looked up for a page-report data source that carries
						// only this connection string. They are saved on the chart only when the
						// cache returns an entry.
						var ice = (GetService(typeof(CredentialsCacheService)) as CredentialsCacheService)
							.GetCredentials(new PageReportModel.DataSource() { Name = "SQL DataSource", ConnectionProperties = new PageReportModel.ConnectionProperties() { ConnectString = ds.ConnectionString } });
						if (ice != null)
							cont.SaveDataSourceCredentials(ice?.UserName, ice?.Password);
					}
				}
			}
		}

		/// <summary>
		/// Each of these returns the wrapper made in Initialize. Each is read by the same-named
		/// descriptor PreFilterProperties builds with this designer as its component type.
		/// </summary>
		[DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		private SeriesCollection Series => seriesCollection;
		[DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		private ChartAreasCollection ChartAreas => chartAreasCollection;
		[DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		private LegendsCollection Legends => legendsCollection;
		[DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		private TitlesCollection Titles => titlesCollection;
	}
}
