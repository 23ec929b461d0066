/*
 * Supplies the Designer control's report-creation wizard, credential lookup, host dialog services
 * and coordinate helpers. A wizard run builds either a new section report or a page or RDL report
 * through NewReport; for JSON or XML sources it then fills in nested data sets from the fetched
 * schema. Credential requests from page and chart data sources go through OnLocateCredentials,
 * which shares the _resolvedCredentials set with the wizard and the refresh handler that clear it.
 * The IUIService members shape every dialog, message and error box raised inside the designer. The
 * point and section helpers map a point to a section through the section report surface or the
 * page report designer, depending on ReportType.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Configuration;
using System.Drawing;
using System.Drawing.Printing;
using System.IO.Compression;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Xml.Linq;
using System.Xml.Serialization;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Export.Pdf.Page;
using GrapeCity.ActiveReports.Viewer;
using GrapeCity.ActiveReports.Viewer.Win;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.ReportsCore.Configuration;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Text.Json;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSet;
using Microsoft.VisualStudio.TemplateWizard;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Design.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Common;
using GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems;
using GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner;
using GrapeCity.ActiveReports.Rendering;
using System.Runtime;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Toolbar;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Export.Pdf;
using System.Drawing.Design;
using System.Collections.Specialized;
using static System.Windows.Forms.LinkLabel;

namespace GrapeCity.ActiveReports.Design
{
	/// <summary>
	/// Designer class
	/// </summary>
	public partial class Designer : UserControl, IUIService, IARDesignerService
	{
		#region Methods private

		/// <summary>
		/// For each data set, fetches a schema from the report's first data source and adds child
		/// data sets built from its fields. A null schema counts as having no fields.
		/// </summary>
		private void InitializeNestedDatasets(PageReport pageReport)
		{
			// Loops over an array copy of DataSets, so changes that CreateChildDataSets makes to
			// the collection it receives do not disturb the loop.
			foreach (var ds in pageReport.Report.DataSets.ToArray())
			{
				// The evaluator is rebuilt for each data set from the report's current parameters,
				// so schema queries can evaluate parameter expressions.
				var evaluator = ReportEval.MakeEvaluator(new ExpressionParameterContext(pageReport.Report.ReportParameters.ToArray()));
				var editor = new DataSourceService2(new EvaluatorServiceProvider(_hostingServiceContainer, evaluator));
				var schema = editor.GetSchema(pageReport.Report.DataSources.FirstOrDefault(), ds, default(Credentials));
				var schemaFields = schema?.Fields ?? Enumerable.Empty<SchemaField>();
				var fields = DataSetUtils.GetFieldsFromSchema(schemaFields);
				// The using declaration is scoped to the loop body, so each ComponentUpdate is
				// disposed at the end of its own iteration.
				using var _ = new ComponentUpdate(pageReport.Report, ReportExplorerTree.DataSetsDescriptor);
				DataSetUtils.CreateChildDataSets(pageReport.Report.DataSets, ds, schema?.Fields ?? Enumerable.Empty<SchemaField>(), fields);
			}
		}

		private IEnumerable<ReportTypes> GetReportTypes()
		{
			var dynamicRdl = new ReportTypeProvider(null);
			return dynamicRdl.GetReportTypes();
		}

		/// <summary>
		/// Filters the known providers down to those the wizard may offer. A provider stays only if
		/// its factory resolves. JSON and XML also need an entry in the configured provider
		/// collection. ARSQL is kept only when programmatic is true, and custom providers only when
		/// allowCustom is true.
		/// </summary>
		private DataSourceProvider[] DescribeDataSources(DataProviderInfoCollection providers, ProviderFactoryHost services, bool allowCustom, bool programmatic)
		{
			return DataSourceProvider.KnownProviders
				.Where(_ => HasFactory(services, _.Name))
				.Where(_ => _.Name != "JSON" || providers["JSON"] != null)
				.Where(_ => _.Name != "XML" || providers["XML"] != null)
				.Where(_ => (_.Name == "ARSQL" && programmatic || _.Name != "ARSQL")
							|| _.Name != "ARSQL" && (_.Name != "OIDA" || providers["OIDA"] != null))
				.Where(_ => allowCustom || !_.IsCustom)
				.ToArray();
		}

		/// <summary>
		/// Treats a factory lookup that throws the same as a missing factory, so one broken
		/// provider just drops out of the list instead of failing the wizard.
		/// </summary>
		private static bool HasFactory(ProviderFactoryHost services, string providerName)
		{
			try
			{
				return services.GetFactory(providerName) != null;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Runs the report wizard and returns the new report. It returns null when no IUIService is
		/// registered, when the dialog is not confirmed, or when the culture service is missing for
		/// non-section reports.
		/// </summary>
		[Browsable(false)]
		object IARDesignerService.CreateReportviaWizard(NameValueCollection customParams)
		{
			if (_hostingServiceContainer.GetService(typeof(IUIService)) is IUIService uiService)
			{
				bool IsPackageServicePresent = _hostingServiceContainer?.GetService(typeof(IPackageService)) != null;

				var configurationManager = GlobalServices.Instance.EnsureDesignConfiguration(null) as IConfigurationManager
								 ?? GlobalServices.Instance.EnsureConfigurationManager(null);
				bool programmatic = true;
				var dataSourceOptionsService = new DataConnectionTester(_hostingServiceContainer, configurationManager.DataProviders);
				var projectType = customParams?["$projecttype$"];
				// The dynamic model applies only when a package service exists and the caller
				// passed a project type. Its negation then drives both the DescribeDataSources
				// flag and the DataProviderOptions flag.
				bool dynamicModel = IsPackageServicePresent && projectType != null;
				// The positional arguments here are programmatic (always true) as allowCustom and
				// !dynamicModel as programmatic. Custom providers are therefore always allowed,
				// and ARSQL appears only outside the dynamic model.
				var knownDataSources = DescribeDataSources(configurationManager.DataProviders, dataSourceOptionsService, programmatic, !dynamicModel);
				var wizardModel = new DataSourceWizard(dataSourceOptionsService, new DataProviderOptions(!dynamicModel, IsPackageServicePresent, knownDataSources, GetReportTypes()), null);
				wizardModel.Model.ProjectType = projectType;
				var wizard = new ReportWizardForm(wizardModel, new ControlFactory { ServiceProvider = _hostingServiceContainer });
				wizard.StartPosition = FormStartPosition.CenterParent;
				if (uiService.ShowDialog(wizard) == DialogResult.OK)
				{
					// Clears the remembered credential keys, so the first credential request after
					// the wizard does not ask the resolver to bypass its cache.
					CleanResolvedCredentialCache();
					if (wizardModel.Model.ReportType == ReportsCore.Configuration.ReportType.Section)
					{
						// A section report skips the designer's NewReport path. It gets
						// cross-platform compatibility, one detail section and a page
						// header/footer pair, and it is returned directly.
						var sectionReport = new SectionReport
						{
							CompatibilityMode = CompatibilityModes.CrossPlatform
						};
						sectionReport.Sections.Add(new Detail { Name = CommonResources.DefaultSectionReportDetailName });
						sectionReport.Sections.InsertPageHF();
						return sectionReport;
					}

					var cultureService = GlobalServices.Instance.GetService(typeof(GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.DesignerCultureService)) as GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.DesignerCultureService;

					if (cultureService == null)
					{
						return null;
					}

					// Loads a fresh report of the chosen kind into this designer, then copies the
					// wizard's choices onto it, so the returned value is the designer's Report.
					NewReport(ReportTypeConverter.GetDesignerReportType(wizardModel.Model.ReportType), this);
					if (Report is PageReport pageReport)
					{
						ReportBinder.ApplyToReport(wizardModel.Model, pageReport.Report, true);
						// Only the first data source is checked. Its provider must be JSON or XML
						// before nested data sets are generated.
						if (pageReport.Report.DataSources.FirstOrDefault()?.ConnectionProperties.DataProvider == "JSON"
							|| pageReport.Report.DataSources.FirstOrDefault()?.ConnectionProperties.DataProvider == "XML")
						{
							InitializeNestedDatasets(pageReport);
						}
					}
					return Report;
				}
			}

			return null;
		}

		/// <summary>
		/// Runs the action and, when an IUIService is available, turns its exceptions into error
		/// dialogs. A ReportException shows its own message, and any other exception shows the
		/// LoadLayoutError text built from its message. Without a UI service, exceptions reach the
		/// caller.
		/// </summary>
		internal static void ExecuteWithRedirectExceptionsToUiService(IServiceProvider provider, Action action)
		{
			var designerHost = provider.GetService(typeof(IUIService)) as IUIService;
			if (designerHost is null)
			{
				action();
				return;
			}

			try
			{
				action();
			}
			catch (ReportException e)
			{
				designerHost.ShowError(e);
			}
			catch (Exception e)
			{
				designerHost.ShowError(e, string.Format(CommonResources.LoadLayoutError, e.Message));
			}
		}

		/// <summary>
		/// Only multi-section and dashboard RDL reports can be masters. That also needs a sited
		/// report whose designer host offers an IMasterContentService, otherwise the result is
		/// false.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected bool GetIsMaster()
		{
			bool isMaster = false;
			switch (ReportType)
			{
				case DesignerReportType.RdlMultiSection:
				case DesignerReportType.RdlDashboard:
					if (((Component)Report).Site is ISite site
						&& site.GetService(typeof(IDesignerHost)) is IDesignerHost designerHost)
					{
						var service = designerHost.GetService(typeof(IMasterContentService)) as IMasterContentService;
						isMaster = service?.IsMaster ?? false;
					}
					break;
			}

			return isMaster;
		}

		/// <summary>
		/// Picks the save dialog filter from the report kind. isMaster changes the result only for
		/// RdlMultiSection and Rdl, and unknown kinds fall back to the RPX filter.
		/// </summary>
		private static string GetSaveFilter(DesignerReportType reportType, bool isMaster)
		{
			switch (reportType)
			{
				case DesignerReportType.Section:
					return CommonResources.SaveRpxFilter;
				case DesignerReportType.Page:
					return CommonResources.SavePageReportFilter;
				case DesignerReportType.RdlMultiSection:
					return isMaster ? CommonResources.SaveRdlReportMasterFilter : CommonResources.SaveRdlMultiSectionReportFilter;
				case DesignerReportType.Rdl:
					return isMaster ? CommonResources.SaveRdlReportMasterFilter : CommonResources.SaveRdlReportFilter;
				case DesignerReportType.RdlDashboard:
					return CommonResources.SaveRdlDashboardReportFilter;
				default:
					return CommonResources.SaveRpxFilter;
			}
		}

		/// <summary>
		/// Checks the stored license against the editor-pane rules or the full designer rules,
		/// depending on _isEditorPane.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		protected bool IsLicensed => _isEditorPane ? EditorPaneLicense.IsLicensed(_license) : DesignerLicense.IsLicensed(_license);

		/// <summary>
		/// The designer's license is kept for IsLicensed. The viewer check stores nothing, but
		/// LicenseManager.Validate(Type) throws when the viewer is not licensed.
		/// </summary>
		private void ValidateLicense()
		{
			_license = LicenseManager.Validate(typeof(Designer), this);
			LicenseManager.Validate(typeof(Viewer.Win.Viewer));
		}

		#endregion

		#region Properties public

		/// <summary>
		/// Gets or sets whether script objects should be added into the reports's ReportInfo.CodeBefore and ReportInfo.CodeAfter properties.
		/// </summary>
		[LocalizedDescriptionAttribute2("Desc_Designer_EnableScripting")]
		[Category("Appearance")]
		[DefaultValue(true)]
		public bool EnableScripting
		{
			get { return _enableScripting; }
			// Skips unchanged values, and uses ?. so a value set before _impl exists is only
			// stored.
			set
			{
				if (value == _enableScripting)
					return;

				_enableScripting = value;

				_impl?.SetEnableScripting(value);
			}
		}

		/// <summary>
		/// Enables/disables the Preview button
		/// </summary>
		[LocalizedDescriptionAttribute2("Desc_Designer_EnablePreview")]
		[Category("Appearance")]
		[DefaultValue(true)]
		public bool EnablePreview
		{
			get { return _enablePreview; }
			// Same pattern as EnableScripting: equal values are ignored, and the implementation is
			// updated only once it exists.
			set
			{
				if (_enablePreview == value)
					return;

				_enablePreview = value;

				_impl?.SetEnablePreview(value);
			}
		}

		/// <summary>
		/// Forwards straight to _impl, so reading or writing it before the implementation exists
		/// throws.
		/// </summary>
		[LocalizedDescriptionAttribute2("Desc_Designer_IsDirty")]
		public bool IsDirty
		{
			get { return _impl.IsDirty; }
			set { _impl.IsDirty = value; }
		}

		[LocalizedDescriptionAttribute2("Desc_Designer_LockControls")]
		[Category("Design")]
		public bool LockControls
		{
			get { return _designerSettings.LockControls; }
			set { _designerSettings.LockControls = value; }
		}

		SectionReport IARDesignerService.Report => ARReport;

		/// <summary>
		/// CR Toolbox item (for CR designer internal implementation usage)
		/// </summary>
		[Browsable(false)]
		[LocalizedDescriptionAttribute2("Desc_Designer_ToolBoxItem")]
		public object ToolBoxItem
		{
			get { return _toolBoxItem; }
			// Raises the toolbox-item change notification on every assignment, including one that
			// repeats the current value.
			set
			{
				_toolBoxItem = value;
				((IARDesignerService)this).OnToolboxItemChanged(this);
			}
		}

		IDesignerHost IARDesignerService.DesignerHost => _host;

		protected internal IDesignerHost DesignerHost => _host;

		/// <summary>
		/// Enables/disables the OLE Object. This object is disabled by default due to security reasons.
		/// </summary>
		[DefaultValue(false)]
		[LocalizedDescriptionAttribute2("Desc_Designer_EnableOleObject")]
		public bool EnableOleObject { get; set; }

		#endregion

		#region Methods public

		/// <summary>
		/// Empties the set of credential keys already resolved in this session. OnLocateCredentials
		/// uses that set to decide whether the resolver should bypass its cache.
		/// </summary>
		private void CleanResolvedCredentialCache()
		{
			_resolvedCredentials.Clear();
		}

		private void OnRefreshReport()
		{
			CleanResolvedCredentialCache();
		}

		private void OnLocateDataSource(object sender, LocateDataSourceEventArgs e)
		{
			locateDataSourceHandler?.Invoke(sender, e);
		}

		/// <summary>
		/// Resolves the user name and password for a data source. A subscribed
		/// locateCredentialsHandler takes over entirely. Otherwise the shared credentials resolver
		/// is asked, using a copy of the connection settings.
		/// </summary>
		private void OnLocateCredentials(object sender, LocateCredentialsEventArgs e)
		{
			if (locateCredentialsHandler != null)
			{
				locateCredentialsHandler(sender, e);
				return;
			}

			var serviceContainer = ((IServiceProvider)_host).GetService(typeof(IServiceContainer)) as IServiceContainer;

			ConnectionProperties connectionProperties = null;
			connectionProperties = e.DataSource.ConnectionProperties;

			if (connectionProperties == null)
				return;

			string dataSourceName = e.DataSource != null ? e.DataSource.Name : string.Empty;
			// The key pairs the report path with the connect string, for example
			// "a.rdlx:Server=x". A second request for the same pair sets wasAlreadyResolved, which
			// is passed as ignoreCache.
			string credentialCashKey = e.ReportPath + ":" + e.DataSource.ConnectionProperties.ConnectString.ToString();
			bool wasAlreadyResolved = _resolvedCredentials.Contains(credentialCashKey);

			string promptText = connectionProperties.Prompt;
			// For section reports, a connection string that has, or may have, login data clears
			// the prompt text. Only a definite False keeps the prompt.
			if (ReportType == DesignerReportType.Section)
			{
				var connectionString = new ConnectionStringBuilder2((string)connectionProperties.ConnectString);
				if (connectionString.HasLoginInformation(connectionProperties.DataProvider) != HasLoginResult.False)
					promptText = null;
			}

			Credentials credentials = GetCredentials(
				serviceContainer,
				new DataSource
				{
					Name = dataSourceName,
					ConnectionProperties = new ConnectionProperties
					{
						Prompt = promptText,
						ConnectString = connectionProperties.ConnectString,
						DataProvider = connectionProperties.DataProvider,

						IntegratedSecurity = connectionProperties.IntegratedSecurity
					}
				}, this, wasAlreadyResolved);

			// Only non-empty credentials are remembered, so a cancelled or empty answer does not
			// make the next request skip the cache.
			if (!credentials.AreEmpty)
			{
				_resolvedCredentials.Add(credentialCashKey);
			}

			e.UserName = credentials.UserName;
			e.Password = credentials.Password;
		}

		/// <summary>
		/// Turns chart-designer credential arguments into the page report form. The connection
		/// string and provider are copied only when the data source implements
		/// IDbConnectionProperties, otherwise both stay null.
		/// </summary>
		private static LocateCredentialsEventArgs ToLocateCredentialsEventArgs(GrapeCity.ActiveReports.Chart.Designer.LocateCredentialsEventArgs sourceArgs)
		{
			var dataSource = sourceArgs.DataSource;
			string connectionString = null;
			string dataProvider = null;

			if (dataSource is GrapeCity.ActiveReports.Data.IDbConnectionProperties connectionProperties)
			{
				connectionString = connectionProperties.ConnectionString;
				dataProvider = connectionProperties.ProviderName;
			}

			var result = new LocateCredentialsEventArgs(new DataSource
			{
				Name = sourceArgs.Name,
				ConnectionProperties = new ConnectionProperties
				{
					Prompt = sourceArgs.PromptText,
					ConnectString = connectionString,
					DataProvider = dataProvider
				}
			}, sourceArgs.ReportPath, sourceArgs.PromptText);
			return result;
		}

		/// <summary>
		/// Sends the chart request through the common credential path, then copies the resolved
		/// user name and password back onto the original arguments.
		/// </summary>
		private void OnLocateCredentialsSection(object sender, GrapeCity.ActiveReports.Chart.Designer.LocateCredentialsEventArgs e)
		{
			var auxilaryArgs = ToLocateCredentialsEventArgs(e);
			OnLocateCredentials(sender, auxilaryArgs);
			e.UserName = auxilaryArgs.UserName;
			e.Password = auxilaryArgs.Password;
		}


		/// <summary>
		/// Delegates to the smart panel's credentials resolver, with this control as the owner
		/// window.
		/// </summary>
		private Credentials GetCredentials(IServiceContainer serviceContainer, DataSource dataSource, IWin32Window iwin32, bool ignoreCache)
		{
			return SmartPanel.CredentialsResolver.GetCredentials(serviceContainer, dataSource, this, ignoreCache);
		}

		#endregion

		#region IUIService implementation

		DialogResult IUIService.ShowMessage(string message, string caption, MessageBoxButtons buttons)
		{
			return MessageBox.Show(this, message, caption, buttons);
		}

		void IUIService.ShowMessage(string message, string caption)
		{
			MessageBox.Show(this, message, caption);
		}

		void IUIService.ShowMessage(string message)
		{
			MessageBox.Show(this, message);
		}

		/// <summary>
		/// Looks up a ComponentEditor for the object. Windows Forms editors receive this control as
		/// dialog owner. A missing editor or any exception yields false.
		/// </summary>
		bool IUIService.ShowComponentEditor(object component, IWin32Window parent)
		{
			bool ret;
			object idesignerComponent = component;
			try
			{
				ComponentEditor componentEditor =
					(ComponentEditor)TypeDescriptor.GetEditor(idesignerComponent, typeof(ComponentEditor));
				if (componentEditor == null)
					return false;
				if (componentEditor is WindowsFormsComponentEditor)
				{
					IUIService _this = this;
					return ((WindowsFormsComponentEditor)componentEditor).EditComponent(idesignerComponent, _this.GetDialogOwnerWindow());
				}
				ret = componentEditor.EditComponent(idesignerComponent);
			}
			catch (Exception)
			{
				ret = false;
			}
			return ret;

		}

		/// <summary>
		/// Created once on first access and then reused. The dialog font is the control's font at
		/// that moment.
		/// </summary>
		IDictionary IUIService.Styles
		{
			get
			{
				return _styles ?? (_styles = new Dictionary<string, object>
				{
					{"HighlightColor", SystemColors.ControlLight},
					{"DialogFont", Font},
					{"ColorTheme", Toolbar.ColorTheme.Normal}
				});
			}
		}

		/// <summary>
		/// When the host form is top-most and the dialog is not, the dialog is made top-most for
		/// its lifetime so it opens above its owner. Afterwards the dialog flag is reset and the
		/// host form is set top-most again.
		/// </summary>
		DialogResult IUIService.ShowDialog(Form form)
		{
			var restoreTopMost = false;
			if (!form.TopMost)
			{
				var parentForm = TopLevelControl as Form;
				if (parentForm != null && parentForm.TopMost)
				{
					restoreTopMost = form.TopMost = true;
				}
			}

			var dialogResult = form.ShowDialog(this);
			if (restoreTopMost)
			{
				form.TopMost = false;
				(TopLevelControl as Form)!.TopMost = true;
			}

			return dialogResult;
		}

		bool IUIService.ShowToolWindow(Guid toolWindow)
		{
			return false;
		}

		IWin32Window IUIService.GetDialogOwnerWindow()
		{
			return this;
		}

		/// <summary>
		/// Unwraps a custom type descriptor to its property owner before looking up an editor.
		/// Lookup exceptions are swallowed and reported as false.
		/// </summary>
		bool IUIService.CanShowComponentEditor(object component)
		{
			bool editor = false;
			if (component is ICustomTypeDescriptor)
			{
				component = ((ICustomTypeDescriptor)component).GetPropertyOwner(null);
			}
			try
			{
				if (TypeDescriptor.GetEditor(component, typeof(ComponentEditor)) != null)
				{
					editor = true;
				}
			}
			catch
			{
			}
			return editor;
		}

		/// <summary>
		/// An empty message falls back to the exception's full ToString, so the parameterless
		/// overload below shows the whole exception when Message is empty.
		/// </summary>
		void IUIService.ShowError(Exception ex, string message)
		{
			if (string.IsNullOrEmpty(message))
				message = ex.ToString();
			MessageBox.Show(this, message, null, MessageBoxButtons.OK, MessageBoxIcon.Warning);
		}

		void IUIService.ShowError(Exception ex)
		{
			((IUIService)this).ShowError(ex, ex.Message);
		}

		void IUIService.ShowError(string message)
		{
			MessageBox.Show(this, message, null, MessageBoxButtons.OK, MessageBoxIcon.Warning);
		}

		/// <summary>
		/// Marks the report as modified through _impl, which must already exist.
		/// </summary>
		void IUIService.SetUIDirty()
		{
			_impl.IsDirty = true;
		}

		#endregion

		#region Interface implementation

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("This method is for internal use only. It is not intended to be called by your code, and may be removed in a future version.")]
		bool IARDesignerService.DestroySection
		{
			get { return _destroySection; }
			set { _destroySection = value; }
		}

		#endregion interface implementation


		#region Helper methods for RSMDesigner

		/// <summary>
		/// Maps a point to coordinates relative to the given section, using the section surface or
		/// the page report designer depending on ReportType. A null section throws
		/// NullReferenceException.
		/// </summary>
		public Point PointToSection(object section, Point point)
		{
			if (section == null)
				throw new NullReferenceException("object 'section' can't be null");

			return ReportType == DesignerReportType.Section ? GetPointForSectionReport(section, point) : GetPointForPageReport(section, point);
		}

		/// <summary>
		/// Takes the point from this control's space to screen space, then to the view's client
		/// space, then to designer units, and makes it relative to the section's bounds. A negative
		/// Y is clamped to 0: for a point at (120,40) and a section at (10,60), (110,-20) becomes
		/// (110,0).
		/// </summary>
		private Point GetPointForSectionReport(object section, Point point)
		{
			if (!(section is Section sectionITU))
				throw new InvalidOperationException("Expected Section object");

			var view = GetReportDesignerView();
			if (view == null)
				return Point.Empty;

			var p = view.DesignSurfaceView.ScreenToDesigner((view.PointToClient(PointToScreen(point))));
			var r = GetSectionBounds(section as Section);
			p.X -= r.X;
			p.Y -= r.Y;
			return p.Y >= 0 ? p : new Point(p.X, 0);
		}

		/// <summary>
		/// Fixed-page-layout reports have no sections to map into, so they, like a missing page
		/// report designer, give Point.Empty.
		/// </summary>
		private Point GetPointForPageReport(object section, Point point)
		{
			var pageReportDesigner = _host.GetDesigner(_host.RootComponent) as ReportDefinitionDesigner;
			if (pageReportDesigner == null)
				return Point.Empty;

			return ReportDesignHelpers.IsFplReport(pageReportDesigner.PageReport) ? Point.Empty : pageReportDesigner.PointToSection(point, section);
		}

		/// <summary>
		/// Returns the section under the point: a Section for section reports, or whatever the page
		/// report designer reports for other report kinds.
		/// </summary>
		public object SectionAt(Point point)
		{
			return ReportType == DesignerReportType.Section ? SectionByPoint(point) : PageSectionAt(point);
		}

		/// <summary>
		/// The point is passed to the surface's PointToClient, so it is read as screen coordinates.
		/// The first surface item whose bounds contain it decides the section.
		/// </summary>
		private Section SectionByPoint(Point point)
		{
			var view = GetReportDesignerView();
			if (view == null)
				return null;

			var surface = view.DesignSurfaceView;

			var point1 = surface.ScreenToDesigner(surface.PointToClient(point));
			return surface.Items
				.OfType<SurfaceItemBase>()
				.Where(_ => _.Bounds.Contains(point1))
				.Select(_ => _.Section)
				.FirstOrDefault();
		}

		/// <summary>
		/// Finds the surface for the section and converts its location from surface space to this
		/// control's client space. It gives Rectangle.Empty when no surface shows the section. The
		/// designer view is dereferenced directly, so a section report view must exist.
		/// </summary>
		internal Rectangle GetSectionBounds(Section objSection)
		{
			var section = objSection;
			var objDesigner = GetReportDesignerView().DesignSurfaceView;
			var sectionSurf = objDesigner.Items.OfType<SectionSurface>().Where(_ => _.Section == section).FirstOrDefault();
			if (sectionSurf != null)
			{
				Point point = sectionSurf.Bounds.Location;
				point = PointToClient(objDesigner.PointToScreen(point));
				return new Rectangle(new Point(point.X, point.Y), sectionSurf.Bounds.Size);
			}

			return Rectangle.Empty;
		}

		/// <summary>
		/// Walks from the root component's designer to its default view and design page. It returns
		/// null when the root designer is not a section report designer or its view is of another
		/// type.
		/// </summary>
		internal ReportDesignerView GetReportDesignerView()
		{
			var designer = _host.GetDesigner(_host.RootComponent) as ReportDesigner;
			if (designer == null)
				return null;
			var reportDesignerMain = designer.GetView(ViewTechnology.Default) as ReportDesignerMain;
			if (reportDesignerMain == null)
				return null;
			return reportDesignerMain.DesignerPage.ReportDesignerView;
		}

		/// <summary>
		/// Returns null for fixed-page-layout reports and when no page report designer is present.
		/// </summary>
		private object PageSectionAt(Point input)
		{
			var pageReportDesigner = _host.GetDesigner(_host.RootComponent) as ReportDefinitionDesigner;
			if (pageReportDesigner == null)
				return null;

			return ReportDesignHelpers.IsFplReport(pageReportDesigner.PageReport) ? null : pageReportDesigner.SectionAt(input);
		}

		/// <summary>
		/// Forwards the host unload notice to subscribers, with this control as the sender.
		/// </summary>
		private void OnDesignerHostUnload()
		{
			designerHostUnloadHandler?.Invoke(this, EventArgs.Empty);
		}

		#endregion

		#region Test-only methods

		internal void FOR_TEST_ONLY_SetActiveTab(DesignerTab tab)
		{
			_impl.ActiveTab = tab;
		}

		[Browsable(false)]
		internal IReportDesignerHost FOR_TEST_ONLY_ReportDesignerImpl => _impl;

		/// <summary>
		/// Replaces the surface settings object that LockControls reads and writes.
		/// </summary>
		internal void FOR_TEST_ONLY_SetDesignerSettings(IDesignSurfaceOptions settings)
		{
			_designerSettings = settings;
		}

		internal void UpdateToolbarsForTestsOnly()
		{
			ToolsHandler.UpdateToolBars();
		}

		internal static IEnumerable<ToolStripItem> GetItemsExposed(System.Windows.Forms.ToolStrip strip)
		{
			return ToolStripHandler.GetItems(strip);
		}

		#endregion
	}
}
