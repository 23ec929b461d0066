/*
 * Design-time support for a section report chart: it adds the chart's editing verbs, reshapes the
 * chart's properties in the property grid, and runs chart UI commands (insert, reset, load, save,
 * customize, wizard) through a SharpGraph wrapper built over the control's core chart. Commands
 * that change the chart are wrapped in component change notifications, and most of them then
 * refresh the root report designer. Initialize must run before PreFilterProperties, because the
 * grid's Series, ChartAreas, Legends and Titles entries are rebound to collection wrappers that
 * Initialize creates. The data source verb gets credentials from the sited Designer or from a DI
 * container, and it subscribes once to the main control's LocateCredentials event; Dispose removes
 * that subscription.
 */
using System;
using System.CodeDom;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Data;
using GrapeCity.ActiveReports.Design.ArDesigner.Dialogs;
using GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.Tools;
using GrapeCity.ActiveReports.Chart.Designer;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Designers
{
    /// <summary>
    /// Designer class for the chart control.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public sealed class ReportChartDesigner : ReportControlDesigner
    {
        #region Fields

        /// <summary>
        /// Built on the first read of Verbs and then reused for the designer's lifetime.
        /// </summary>
        private DesignerVerbCollection verbs;
        /// <summary>
        /// Backing field for EudService; it stays null until a lookup succeeds, so a missing
        /// service is looked up again on each access.
        /// </summary>
        private IARDesignerService _eudService;
        /// <summary>
        /// The main control whose LocateCredentials event this designer has subscribed to; non-null
        /// means subscribed. Dispose unsubscribes and clears it.
        /// </summary>
        private ReportDesignerMainControl _locateCredentialsSource;
        /// <summary>
        /// Wrappers around the designed control, created in Initialize and returned by the private
        /// properties that the replaced grid descriptors bind to.
        /// </summary>
        private SeriesCollection seriesCollection;
        private ChartAreasCollection chartAreasCollection;
        private LegendsCollection legendsCollection;
        private TitlesCollection titlesCollection;

        #region Operations (Chart-only)

        /// <summary>
        /// Raises OnComponentChanging before the work and OnComponentChanged after it, with no
        /// member given, so the change service treats the whole control as changed. If no
        /// IComponentChangeService is available, the work still runs without notifications.
        /// </summary>
        private void WithChangeNotification(SectionReportModel.ChartControl control, Action work)
        {
            var cs = GetService(typeof(IComponentChangeService)) as IComponentChangeService;
            cs?.OnComponentChanging(control, null);
            work();
            cs?.OnComponentChanged(control, null, null, null);
        }

        #endregion

        private IARDesignerService EudService => _eudService ?? (_eudService = GetService(typeof(IARDesignerService)) as IARDesignerService);

        /// <summary>
        /// Prefers a container that is already reachable through the designer's services. Otherwise
        /// it creates one and registers it with the host; with a null host, each call returns a
        /// new, unregistered container.
        /// </summary>
        private IDIContainer GetOrCreateDIContainer(IDesignerHost host)
        {
            var diServiceFromCurrentContainer = GetService(typeof(IDIContainer)) as IDIContainer;
            if (diServiceFromCurrentContainer != null)
                return diServiceFromCurrentContainer;

            var di = new DIContainer(null);
            host?.AddService(typeof(IDIContainer), di);
            return di;
        }
        #endregion Fields

        #region Properties

        /// <summary>
        /// Gets the Series collection.
        /// </summary>
        /// <value>
        /// The Series collection.
        /// </value>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Browsable(false)]
        
        private SeriesCollection Series
        {
            get
            {
                return seriesCollection;
            }
        }

        /// <summary>
        /// Gets the ChartAreas collection.
        /// </summary>
        /// <value>
        /// The ChartAreas collection.
        /// </value>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Browsable(false)]
        
        private ChartAreasCollection ChartAreas
        {
            get
            {
                return chartAreasCollection;
            }
        }

        /// <summary>
        /// Gets the legend collection.
        /// </summary>
        /// <value>
        /// The legend collection.
        /// </value>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Browsable(false)]
        
        private LegendsCollection Legends
        {
            get
            {
                return legendsCollection;
            }
        }

        /// <summary>
        /// Gets the Titles collection.
        /// </summary>
        /// <value>
        /// The Titles collection.
        /// </value>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Browsable(false)]
        
        private TitlesCollection Titles
        {
            get
            {
                return titlesCollection;
            }
        }

        #endregion Properties


        /// <summary>
        /// Opens the chart customize dialog.
        /// </summary>
        internal void OpenCustomize()
        {
            // SetDirtyFired is handled only while the customize dialog runs, so edits made in it
            // refresh the report designer; the finally block removes the handler even if the
            // dialog throws.
            var control = Component as SectionReportModel.ChartControl;
            if (control == null) return;

            try
            {
                control.SetDirtyFired += OnChartDirtyFired;

                WithChangeNotification(control, () => ShowChartUI(control, null, GrapeCity.ActiveReports.Chart.UICommand.CustomizeDialog));
            }
            finally
            {
                control.SetDirtyFired -= OnChartDirtyFired;
            }
        }

        /// <summary>
        /// Opens the chart wizard.
        /// </summary>
        internal void OpenWizard()
        {
            // Unlike customize, the wizard gets the host and no dirty-refresh handler.
            IDesignerHost host = GetService(typeof(IDesignerHost)) as IDesignerHost;
            var control = Component as SectionReportModel.ChartControl;
            if (control == null) return;
            WithChangeNotification(control, () => ShowChartUI(control, host, GrapeCity.ActiveReports.Chart.UICommand.WizardDialog));
        }

        /// <summary>
        /// Initializes the new component.
        /// </summary>
        /// <param name="defaultValues">The default values.</param>
        public override void InitializeNewComponent(IDictionary defaultValues)
        {
            // Once the base defaults are applied, a freshly added chart immediately gets the
            // InsertNewChart command, with the host passed in.
            base.InitializeNewComponent(defaultValues);
            var host = GetService(typeof(IDesignerHost)) as IDesignerHost;
            var control = Component as SectionReportModel.ChartControl;
            if (control != null)
            {
                WithChangeNotification(control, () => ShowChartUI(control, host, GrapeCity.ActiveReports.Chart.UICommand.InsertNewChart));
            }
        }

        /// <summary>
        /// Every command goes through a new SharpGraph over control.CoreChart, with the control set
        /// as ParentHost. The host overload of DoCommand is used only when a host is supplied.
        /// Invalidate forces a redraw after the command.
        /// </summary>
        private static void ShowChartUI(SectionReportModel.ChartControl control, IDesignerHost host, GrapeCity.ActiveReports.Chart.UICommand command)
        {
            var g = new GrapeCity.ActiveReports.Chart.Win.SharpGraph(control.CoreChart);
            // The lambda reads CompatibilityMode each time a canvas is requested, not when the
            // graph is built; CrossPlatform selects the cross-platform canvas.
            g.SetCanvasFactory(graphics => new GrapeCity.ActiveReports.Win.Services.ChartCanvasFactory().CreateCanvas(graphics, control.CompatibilityMode == Document.CompatibilityModes.CrossPlatform, null));
            g.ParentHost = control;
            if (host != null)
                g.DoCommand(command, host);
            else
                g.DoCommand(command);
            g.Invalidate();
        }

        /// <summary>
        /// Performs component designer specific intialization upon start.
        /// </summary>
        /// <param name="component">The component that wants to be designed.</param>
        public override void Initialize(IComponent component)
        {
            // If the component is not a ChartControl, control is null and the four wrappers are
            // built around null.
            var control = component as SectionReportModel.ChartControl;

            seriesCollection = new SeriesCollection(control);
            chartAreasCollection = new ChartAreasCollection(control);
            legendsCollection = new LegendsCollection(control);
            titlesCollection = new TitlesCollection(control);

            // The wrappers are assigned before base.Initialize, so the collection getters already
            // return them if base initialization reads properties.
            base.Initialize(component);
        }

        /// <summary>
        /// Alows the designer to filter the properties of the component being designed.
        /// </summary>
        /// <param name="properties">The <see cref="IDictionary"/> object containing the properties.</param>
        protected override void PreFilterProperties(IDictionary properties)
        {
            // The base call runs first, so the editors and converters set below override any that
            // the base designers set for the same names.
            base.PreFilterProperties(properties);

            SetUiEditorAndTypeConverter(properties, nameof(SectionReportModel.ChartControl.ChartBorder),
                new GrapeCity.ActiveReports.Chart.Win.Editors.StyleEditor(), new GrapeCity.ActiveReports.Chart.Border.Converter());
            SetUiEditorAndTypeConverter(properties, nameof(SectionReportModel.ChartControl.Backdrop),
                new GrapeCity.ActiveReports.Chart.Win.Editors.StyleEditor(), new GrapeCity.ActiveReports.Chart.Graphics.Backdrop.Converter());
            SetUiEditorAndTypeConverter(properties, nameof(SectionReportModel.ChartControl.Legends),
                new CollectionEditor(typeof(LegendsCollection)), new CollectionConverter());
            SetUiEditorAndTypeConverter(properties, nameof(SectionReportModel.ChartControl.ChartAreas),
                new CollectionEditor(typeof(ChartAreasCollection)), new CollectionConverter());
            SetUiEditorAndTypeConverter(properties, nameof(SectionReportModel.ChartControl.Series),
                new CollectionEditor(typeof(SeriesCollection)), new CollectionConverter());
            SetUiEditorAndTypeConverter(properties, nameof(SectionReportModel.ChartControl.Titles),
                new CollectionEditor(typeof(TitlesCollection)), new CollectionConverter());

            // These properties get a converter only and keep whatever UI editor they already have.
            SetTypeConverter(properties, nameof(SectionReportModel.ChartControl.Culture), new GrapeCity.ActiveReports.AR.TypeConverters.CultureStringConverter());
            SetTypeConverter(properties, nameof(SectionReportModel.ChartControl.DataSource), new DataSourceConverter());
            SetTypeConverter(properties, nameof(SectionReportModel.ChartControl.GridLayout), new GrapeCity.ActiveReports.Chart.GridLayout.Converter());
            SetTypeConverter(properties, nameof(SectionReportModel.ChartControl.ColorPalette), new GrapeCity.ActiveReports.Chart.ColorPaletteTypeConverter());
            SetTypeConverter(properties, nameof(SectionReportModel.ChartControl.UIOptions), new EnumConverter(typeof(GrapeCity.ActiveReports.Chart.UIOptions)));

            // Runs after the editor and converter setup, so it replaces the collection descriptors
            // configured just above with ones bound to this designer's wrapper properties.
            ReplaceCollectionProperty<SeriesCollection>(properties, nameof(Series));
            ReplaceCollectionProperty<ChartAreasCollection>(properties, nameof(ChartAreas));
            ReplaceCollectionProperty<LegendsCollection>(properties, nameof(Legends));
            ReplaceCollectionProperty<TitlesCollection>(properties, nameof(Titles));
        }

        /// <summary>
        /// Does nothing when the property is absent. Otherwise it keeps the old descriptor's
        /// Category and Description (the last one wins if there are several) and swaps in a
        /// browsable, content-serialized descriptor of type TCollection.
        /// </summary>
        private static void ReplaceCollectionProperty<TCollection>(IDictionary properties, string propertyName)
        {
            if (!properties.Contains(propertyName))
                return;

            var existingProperty = (PropertyDescriptor)properties[propertyName];
            Attribute category = null;
            Attribute description = null;
            foreach (Attribute attribute in existingProperty.Attributes)
            {
                if (attribute is CategoryAttribute)
                    category = attribute;
                if (attribute is DescriptionAttribute)
                    description = attribute;
            }

            properties.Remove(propertyName);

            // The descriptor is bound to ReportChartDesigner's member named propertyName, so the
            // names passed in (nameof(Series) and so on) must match this designer's collection
            // properties.
            properties[propertyName] = TypeDescriptor.CreateProperty(
                typeof(ReportChartDesigner),
                propertyName,
                typeof(TCollection),
                new Attribute[]
                {
                    BrowsableAttribute.Yes,
                    new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Content),
                    category,
                    description
                });
        }

        /// <summary>
        /// Gets the design-time verbs supported by the component that is associated with the designer.
        /// </summary>
        /// <value>
        /// The verbs.
        /// </value>
        public override DesignerVerbCollection Verbs
        {
            get
            {
                // Built once. The order of Add calls sets the menu order: clear, load, save as,
                // customize, wizard, data source. Each verb carries its ARMenuCommands id.
                if (verbs == null)
                {
                    verbs = new DesignerVerbCollection();

                    DesignerVerb newverb = new DesignerVerb(GrapeCity.ActiveReports.Design.Resources.CommonResources.CHARTVERBCLEARCHART, OnNewChart, ARMenuCommands.ClearChart);
                    verbs.Add(newverb);
                    newverb = new DesignerVerb(GrapeCity.ActiveReports.Design.Resources.CommonResources.CHARTVERBLOAD, OnLoadXML, ARMenuCommands.LoadChart);
                    verbs.Add(newverb);
                    newverb = new DesignerVerb(GrapeCity.ActiveReports.Design.Resources.CommonResources.CHARTVERBSAVEAS, OnSaveXML, ARMenuCommands.SaveASChart);
                    verbs.Add(newverb);
                    newverb = new DesignerVerb(GrapeCity.ActiveReports.Design.Resources.CommonResources.CHARTVERBCUSTOMIZE, OnCustomize, ARMenuCommands.CustomizeChart);
                    verbs.Add(newverb);
                    newverb = new DesignerVerb(GrapeCity.ActiveReports.Design.Resources.CommonResources.CHARTVERBWIZARD, OnWizard, ARMenuCommands.WizardChart);
                    verbs.Add(newverb);
                    newverb = new DesignerVerb(GrapeCity.ActiveReports.Design.Resources.CommonResources.CHARTVERBDATASOURCE, OnDataSource, ARMenuCommands.DataSourceChart);
                    verbs.Add(newverb);
                }
                return verbs;
            }
        }

        /// <summary>
        /// Called when the Load XML verb is invoked.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event arguments.</param>
        private void OnLoadXML(object sender, EventArgs e)
        {
            // Raises the whole-control Changing notification, runs LoadXml, and only then raises
            // the Changed notifications before refreshing the root report designer.
            var control = Component as SectionReportModel.ChartControl;
            if (control == null)
                return;
            var cs = GetService(typeof(IComponentChangeService)) as IComponentChangeService;
            if (cs != null)
                cs.OnComponentChanging(control, null);

            ShowChartUI(control, null, GrapeCity.ActiveReports.Chart.UICommand.LoadXml);
            if (cs != null)
            {
                // When the control has an AutoRefresh property, a property-specific
                // Changing/Changed pair for it is raised inside the whole-control change.
                var pd = TypeDescriptor.GetProperties(control)["AutoRefresh"];
                if (pd != null)
                {
                    cs.OnComponentChanging(control, pd);
                    cs.OnComponentChanged(control, pd, null, null);
                }
                cs.OnComponentChanged(control, null, null, null);
            }
            // The root component's designer is refreshed only if it is a ReportDesigner; any
            // missing host or designer just skips the refresh.
            var host = GetService(typeof(IDesignerHost)) as IDesignerHost;
            (host?.GetDesigner(host.RootComponent) as GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner.ReportDesigner)?.RefreshDesigner();
        }

        /// <summary>
        /// Called when the Clear Chart verb is invoked.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event arguments.</param>
        private void OnNewChart(object sender, EventArgs e)
        {
            var control = Component as SectionReportModel.ChartControl;
            if (control == null) return;
            // Button2 (Cancel) is the default, so pressing Enter does not clear the chart; any
            // result other than OK leaves it untouched.
            if (MessageBox.Show(GrapeCity.ActiveReports.Design.Resources.CommonResources.CLEARCHARTMESSAGEBOX,
                GrapeCity.ActiveReports.Design.Resources.CommonResources.CLEARCHARTCAPTION,
                MessageBoxButtons.OKCancel,
                MessageBoxIcon.Warning,
                MessageBoxDefaultButton.Button2) != DialogResult.OK)
                return;

            try
            {
                // As in OpenCustomize, the dirty handler exists only for the duration of the reset
                // command.
                control.SetDirtyFired += OnChartDirtyFired;
                WithChangeNotification(control, () => ShowChartUI(control, null, GrapeCity.ActiveReports.Chart.UICommand.ResetChart));
            }
            finally
            {
                control.SetDirtyFired -= OnChartDirtyFired;
            }
        }

        /// <summary>
        /// Called when the Save XML verb is invoked.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event arguments.</param>
        private void OnSaveXML(object sender, EventArgs e)
        {
            var control = Component as SectionReportModel.ChartControl;
            if (control == null) return;
            // No change notification is raised around SaveXml.
            ShowChartUI(control, null, GrapeCity.ActiveReports.Chart.UICommand.SaveXml);
        }

        /// <summary>
        /// Refreshes the report designer when the chart reports a change.
        /// Subscribed in OpenCustomize() / OnNewChart().
        /// </summary>
        private void OnChartDirtyFired(object sender, EventArgs e)
        {
            // Uses the component's site directly and does nothing when the component is unsited.
            if (Component?.Site == null)
                return;

            var host = Component.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
            (host?.GetDesigner(host.RootComponent) as GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner.ReportDesigner)?.RefreshDesigner();
        }

        /// <summary>
        /// Called when the Customize button clicked.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event arguments.</param>
        private void OnCustomize(object sender, EventArgs e)
        {
            OpenCustomize();
        }

        /// <summary>
        /// Called when the Wizard button clicked.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event arguments.</param>
        private void OnWizard(object sender, EventArgs e)
        {
            OpenWizard();
        }

        /// <summary>
        /// Called when the DataSource button clicked.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event arguments.</param>
        private void OnDataSource(object sender, EventArgs e)
        {
            // Flow: let an EUD service take over if it wants to, require an IUIService, resolve
            // the designer and credential services, make sure LocateCredentials is handled, show
            // the dialog, and commit only on OK.
            var control = Component as SectionReportModel.ChartControl;
            if (control == null)
                return;

            if (!TryBeginDataSourceEdit(control))
                return;

            var uiService = Component.Site.GetService(typeof(IUIService)) as IUIService;
            if (uiService == null)
                return;

            var host = GetService(typeof(IDesignerHost)) as IDesignerHost;
            var (designerService, designer) = ResolveDesignerService();
            var credentials = ResolveCredentialsService(designer, host);
            EnsureLocateCredentialsSubscribed(host);
            // The fourth argument is true only when no IARDesignerService is sited. The resource
            // locator is null unless that service is a Designer.
            var dlg = new DatasourceDialog(control, designer?.ResourceLocator, uiService, designerService == null, credentials);
            dlg.Text = GrapeCity.ActiveReports.Design.Resources.CommonResources.CHARTDATASOURCETITLE;
            // Seeded with the current source, so cancelling leaves control.DataSource as it was.
            dlg.DataSource = control.DataSource;
            if (uiService.ShowDialog(dlg) == DialogResult.OK)
            {
                CommitDataSource(control, dlg.DataSource, designer, host);
            }
        }

        /// <summary>
        /// Returns true, meaning the built-in dialog should be shown, when no EUD service exists or
        /// when the service does not set handled.
        /// </summary>
        private bool TryBeginDataSourceEdit(SectionReportModel.ChartControl control)
        {
            if (EudService == null)
                return true;

            EudService.OnChartDataSourceClicked(control, out bool handled);
            return !handled;
        }

        /// <summary>
        /// Returns (null, null) for an unsited component; designer is null whenever the sited
        /// service is not the concrete Designer type.
        /// </summary>
        private (IARDesignerService designerService, Designer designer) ResolveDesignerService()
        {
            if (Component?.Site == null)
                return (null, null);

            var designerService = Component.Site.GetService(typeof(IARDesignerService)) as IARDesignerService;
            var designer = designerService as Designer;
            return (designerService, designer);
        }

        /// <summary>
        /// Uses the Designer's own credentials service when there is one, and otherwise the service
        /// registered in the DI container.
        /// </summary>
        private CredentialsService ResolveCredentialsService(Designer designer, IDesignerHost host)
        {
            return designer != null
                ? designer.GetCredentialsService()
                : GetOrCreateDIContainer(host).GetRequiredService<GrapeCity.ActiveReports.Design.Win.Internal.CredentialsService>();
        }

        /// <summary>
        /// Subscribes at most once. If the root designer has no ReportDesignerMainControl view yet,
        /// nothing is recorded and the next data source edit tries again.
        /// </summary>
        private void EnsureLocateCredentialsSubscribed(IDesignerHost host)
        {
            if (_locateCredentialsSource != null)
                return;

            var reportDesigner = host?.GetDesigner(host.RootComponent) as GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner.ReportDesigner;
            if (!(reportDesigner?.GetView(ViewTechnology.Default) is ReportDesignerMainControl mainControl))
                return;

            mainControl.LocateCredentials += OnLocateCredentials;
            _locateCredentialsSource = mainControl;
        }

        /// <summary>
        /// Unsubscribing stops the main control's event from keeping this disposed designer
        /// reachable and calling into it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && _locateCredentialsSource != null)
            {
                _locateCredentialsSource.LocateCredentials -= OnLocateCredentials;
                _locateCredentialsSource = null;
            }
            base.Dispose(disposing);
        }

        private void CommitDataSource(
            SectionReportModel.ChartControl control,
            object newSource,
            Designer designer,
            IDesignerHost host)
        {
            // Assigning through the PropertyDescriptor, rather than the property itself, lets the
            // component change service see the change. If the descriptor is missing, the new
            // source is not applied.
            var pd = TypeDescriptor.GetProperties(control)["DataSource"];
            if (pd != null)
                pd.SetValue(control, newSource);

            // Only SQL sources with a non-empty connection string take part. Cached credentials
            // are stored on the control only when a user name is cached.
            if (control.DataSource is SqlDBDataSource sqlDs && !string.IsNullOrEmpty(sqlDs.ConnectionString))
            {
                var cacheService = designer != null
                    ? designer.GetCredentialsCacheService()
                    : GetOrCreateDIContainer(host).GetRequiredService<GrapeCity.ActiveReports.Design.Win.Internal.CredentialsCacheService>();
                var creds = cacheService.GetCredentials(sqlDs.ConnectionString);
                if (creds.HasValue && !string.IsNullOrEmpty(creds.Value.UserName))
                    control.SaveDataSourceCredentials(creds.Value.UserName, creds.Value.Password);
            }
        }

        /// <summary>
        /// Needs a host; without one the event args are left unchanged. The SchemaProvider, if any
        /// is registered in the host's service container, is passed on as the resolution context.
        /// </summary>
        private void OnLocateCredentials(object sender, LocateCredentialsEventArgs args)
        {
            var host = GetService(typeof(IDesignerHost)) as IDesignerHost;
            if (host == null)
                return;

            var taskContext = (host.GetService(typeof(IServiceContainer)) as IServiceContainer)?.GetService(typeof(SchemaProvider)) as SchemaProvider;

            CredentialsService credentialsService;
            try
            {
                // An InvalidOperationException from the lookup ends the handler quietly and leaves
                // the event args unchanged.
                credentialsService = GetOrCreateDIContainer(host).GetRequiredService<CredentialsService>();
            }
            catch (InvalidOperationException)
            {
                return;
            }

            // Only data sources that expose connection properties can be resolved.
            if (!(args.DataSource is IDbConnectionProperties cp))
                return;

            // AskUser mode is requested. The args are filled only when credentials come back, so a
            // null result leaves them as they were.
            var credentials = credentialsService.ResolveCredentials(cp.ConnectionString, cp.ProviderName, CredentialsMode.AskUser, null, taskContext);
            if (credentials.HasValue)
            {
                args.UserName = credentials.Value.UserName;
                args.Password = credentials.Value.Password;
            }
        }
    }
}
