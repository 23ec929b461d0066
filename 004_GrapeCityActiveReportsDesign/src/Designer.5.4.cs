/*
 * Serves the designer control's credential prompts, its Windows Forms dialog and message services,
 * and its mapping of screen points to report sections, and gives tests direct access to its
 * internals. Credential requests from both report kinds go through OnLocateCredentials, which
 * remembers each report path and connection string it has already resolved in
 * _resolvedCredentials. Point and section lookups branch on ReportType: section reports go through
 * the ReportDesignerView's surface items, and page reports go to the ReportDefinitionDesigner. The
 * nested ActionCommandHandler attaches to the designer host, wires report, undo, tab and
 * credential events, and undoes that wiring on detach. Its Load and NewReport methods call
 * Activate first and then use _report.
 */
using System.Linq;

namespace GrapeCity.ActiveReports.Design
{
	[global::System.ComponentModel.ToolboxItem(true)]
	[global::System.ComponentModel.LicenseProvider(typeof(global::GrapeCity.ActiveReports.Design.Win.Internal.ActiveReportsLicenseProvider))]
	[global::GrapeCity.ActiveReports.Design.Win.Internal.LocalizedDescriptionAttribute("Desc_Designer")]
	[global::System.Drawing.ToolboxBitmap(typeof(global::GrapeCity.ActiveReports.Design.Resources.CommonResources), "CommonResources.Designer.bmp")]
	public partial class Designer : global::System.Windows.Forms.UserControl, global::System.Windows.Forms.Design.IUIService, global::GrapeCity.ActiveReports.Design.ArDesigner.IARDesignerService
	{
		/// <summary>
		/// When an external handler is set it alone handles the request. Otherwise the credentials
		/// resolver is asked, and the result is written back into args.
		/// </summary>
		private void OnLocateCredentials(object sender, global::GrapeCity.ActiveReports.LocateCredentialsEventArgs args)
		{
			if ((this.locateCredentialsHandler != null))
			{
				locateCredentialsHandler.Invoke(sender, args);
			}
			else
			{
				// The container is fetched once from the host and passed through unchanged to the
				// resolver.
				global::System.ComponentModel.Design.IServiceContainer serviceContainer = ((global::System.IServiceProvider)this._host).GetService(typeof(global::System.ComponentModel.Design.IServiceContainer)) as global::System.ComponentModel.Design.IServiceContainer;
				global::GrapeCity.ActiveReports.PageReportModel.ConnectionProperties connectionProperties = default;
				connectionProperties = args.DataSource.ConnectionProperties;
				// With no connection properties there is nothing to resolve, so args keeps
				// whatever user name and password it already had.
				if ((connectionProperties == null))
				{
					return;
				}
				string dataSourceName = ((args.DataSource != null)
							? args.DataSource.Name
							: string.Empty);
				// The key ties credentials to one report and one connection. For example,
				// ReportPath "Sales.rpx" and connection string "X" give "Sales.rpx:X".
				string credentialsKey = (args.ReportPath + (":" + connectionProperties.ConnectString.ToString()));
				// This tells the resolver whether this report and connection pair already produced
				// credentials earlier in this control's lifetime.
				bool alreadyResolved = this._resolvedCredentials.Contains(credentialsKey);
				string prompt = connectionProperties.Prompt;
				// For section reports, the prompt is cleared when the login checker gives any
				// answer other than False for the connection string and provider. The resolver
				// then receives a null prompt.
				if (((this.ReportType == global::GrapeCity.ActiveReports.Design.DesignerReportType.Section) 
							&& (new global::GrapeCity.ActiveReports.Design.Win.Internal.LoginInfoChecker((string)connectionProperties.ConnectString).HasLoginInformation(connectionProperties.DataProvider) != global::GrapeCity.ActiveReports.Design.HasLoginResult.False)))
				{
					prompt = null;
				}
				// A new DataSource is built so that clearing the prompt leaves the caller's
				// connection properties untouched. Only the name, prompt, connect string, provider
				// and integrated security setting are carried over.
				global::GrapeCity.ActiveReports.Design.Win.Internal.CredentialsResult credentials = this.GetCredentials(serviceContainer, new global::GrapeCity.ActiveReports.PageReportModel.DataSource() {
							Name = dataSourceName, 
							ConnectionProperties = new global::GrapeCity.ActiveReports.PageReportModel.ConnectionProperties() {
								Prompt = prompt, 
								ConnectString = connectionProperties.ConnectString, 
								DataProvider = connectionProperties.DataProvider, 
								IntegratedSecurity = connectionProperties.IntegratedSecurity
							}
						}, this, alreadyResolved);
				// Only non-empty results are recorded. After an empty answer the next request for
				// the same key passes alreadyResolved as false again.
				if (!credentials.AreEmpty)
				{
					this._resolvedCredentials.Add(credentialsKey);
				}
				// User name and password are copied even when the result is empty, so earlier
				// values in args are overwritten.
				args.UserName = credentials.UserName;
				args.Password = credentials.Password;
			}
		}

		/// <summary>
		/// Converts chart designer arguments to the page report model. The connection string and
		/// provider are filled only when DataSource implements IDbConnectionProperties; otherwise
		/// both stay null. PromptText serves both as the connection prompt and as the args prompt.
		/// </summary>
		private static global::GrapeCity.ActiveReports.LocateCredentialsEventArgs ToLocateCredentialsEventArgs(global::GrapeCity.ActiveReports.Chart.Designer.LocateCredentialsEventArgs args)
		{
			object dataSource = args.DataSource;
			string connectionString = null;
			string providerName = null;
			if ((dataSource is global::GrapeCity.ActiveReports.Data.IDbConnectionProperties dbProperties))
			{
				connectionString = dbProperties.ConnectionString;
				providerName = dbProperties.ProviderName;
			}
			return new global::GrapeCity.ActiveReports.LocateCredentialsEventArgs(new global::GrapeCity.ActiveReports.PageReportModel.DataSource() {
						Name = args.Name, 
						ConnectionProperties = new global::GrapeCity.ActiveReports.PageReportModel.ConnectionProperties() {
							Prompt = args.PromptText, 
							ConnectString = (global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo)connectionString, 
							DataProvider = providerName
						}
					}, args.ReportPath, args.PromptText);
		}

		/// <summary>
		/// Lets section report credential requests take the same path as page reports. The answers
		/// are copied back because the converted args are a separate object from the one the caller
		/// reads.
		/// </summary>
		private void OnLocateCredentialsSection(object sender, global::GrapeCity.ActiveReports.Chart.Designer.LocateCredentialsEventArgs args)
		{
			global::GrapeCity.ActiveReports.LocateCredentialsEventArgs locateArgs = ToLocateCredentialsEventArgs(args);
			this.OnLocateCredentials(sender, locateArgs);
			args.UserName = locateArgs.UserName;
			args.Password = locateArgs.Password;
		}

		/// <summary>
		/// Delegates to the smart panel's CredentialsResolver with the same container, data source
		/// and already-resolved flag, and passes this control as the dialog owner.
		/// </summary>
		private global::GrapeCity.ActiveReports.Design.Win.Internal.CredentialsResult GetCredentials(global::System.ComponentModel.Design.IServiceContainer serviceContainer, global::GrapeCity.ActiveReports.PageReportModel.DataSource dataSource, global::System.Windows.Forms.IWin32Window owner, bool alreadyResolved)
		{
			return global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSet.SmartPanel.CredentialsResolver.GetCredentials(serviceContainer, dataSource, this, alreadyResolved);
		}

		#region IUIService

		/// <summary>
		/// Each ShowMessage overload parents its message box to this control, so the box is modal
		/// over the designer.
		/// </summary>
		global::System.Windows.Forms.DialogResult global::System.Windows.Forms.Design.IUIService.ShowMessage(string message, string caption, global::System.Windows.Forms.MessageBoxButtons buttons)
		{
			return global::System.Windows.Forms.MessageBox.Show(this, message, caption, buttons);
		}

		void global::System.Windows.Forms.Design.IUIService.ShowMessage(string message, string caption)
		{
			global::System.Windows.Forms.MessageBox.Show(this, message, caption);
		}

		void global::System.Windows.Forms.Design.IUIService.ShowMessage(string message)
		{
			global::System.Windows.Forms.MessageBox.Show(this, message);
		}

		/// <summary>
		/// Looks up a ComponentEditor through TypeDescriptor. A WindowsFormsComponentEditor is
		/// given this control as its owner through GetDialogOwnerWindow; other editors use the
		/// parameterless EditComponent. A missing editor, or any exception during lookup or
		/// editing, yields false.
		/// </summary>
		bool global::System.Windows.Forms.Design.IUIService.ShowComponentEditor(object component, global::System.Windows.Forms.IWin32Window parent)
		{
			bool result;
			object target = component;
			try
			{
				global::System.ComponentModel.ComponentEditor editor = ((global::System.ComponentModel.ComponentEditor)(global::System.ComponentModel.TypeDescriptor.GetEditor(target, typeof(global::System.ComponentModel.ComponentEditor))));
				if ((editor == null))
				{
					return false;
				}
				if ((editor is global::System.Windows.Forms.Design.WindowsFormsComponentEditor))
				{
					global::System.Windows.Forms.Design.IUIService uiService = this;
					return ((global::System.Windows.Forms.Design.WindowsFormsComponentEditor)(editor)).EditComponent(target, uiService.GetDialogOwnerWindow());
				}
				result = editor.EditComponent(target);
			}
			catch (global::System.Exception)
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// The styles dictionary is built on first access and cached in _styles, so later calls
		/// return the same instance and any entries a caller changes persist. DialogFont is the
		/// control's Font at the moment of that first access.
		/// </summary>
		global::System.Collections.IDictionary global::System.Windows.Forms.Design.IUIService.Styles
		{
			get
			{
				global::System.Collections.Generic.Dictionary<string, object> styles = this._styles;
				if ((styles == null))
				{
					global::GrapeCity.ActiveReports.Design.Designer owner = this;
					styles = new global::System.Collections.Generic.Dictionary<string, object>() {
							{
								"HighlightColor", 
								global::System.Drawing.SystemColors.ControlLight
							}, 
							{
								"DialogFont", 
								this.Font
							}, 
							{
								"ColorTheme", 
								global::GrapeCity.ActiveReports.Toolbar.ColorTheme.Normal
							}
						};
					owner._styles = styles;
				}
				return styles;
			}
		}

		/// <summary>
		/// When the dialog is not TopMost but the top-level form is, the dialog is made TopMost for
		/// as long as it is shown so it cannot open behind that form. Afterwards the dialog flag is
		/// reset and the top-level form is set TopMost again.
		/// </summary>
		global::System.Windows.Forms.DialogResult global::System.Windows.Forms.Design.IUIService.ShowDialog(global::System.Windows.Forms.Form form)
		{
			bool madeTopMost = false;
			if ((!form.TopMost && (this.TopLevelControl is global::System.Windows.Forms.Form topForm) && topForm.TopMost))
			{
				madeTopMost = form.TopMost = true;
			}

			global::System.Windows.Forms.DialogResult result = form.ShowDialog(this);
			if (madeTopMost)
			{
				form.TopMost = false;
				(this.TopLevelControl as global::System.Windows.Forms.Form).TopMost = true;
			}

			return result;
		}

		/// <summary>
		/// No tool windows are offered, so every request reports false.
		/// </summary>
		bool global::System.Windows.Forms.Design.IUIService.ShowToolWindow(global::System.Guid toolWindow)
		{
			return false;
		}

		global::System.Windows.Forms.IWin32Window global::System.Windows.Forms.Design.IUIService.GetDialogOwnerWindow()
		{
			return this;
		}

		/// <summary>
		/// A component that implements ICustomTypeDescriptor is replaced by its property owner
		/// before the editor lookup. Any exception from the lookup counts as false.
		/// </summary>
		bool global::System.Windows.Forms.Design.IUIService.CanShowComponentEditor(object component)
		{
			bool canShow = false;
			if ((component is global::System.ComponentModel.ICustomTypeDescriptor))
			{
				component = ((global::System.ComponentModel.ICustomTypeDescriptor)(component)).GetPropertyOwner(null);
			}
			try
			{
				if ((global::System.ComponentModel.TypeDescriptor.GetEditor(component, typeof(global::System.ComponentModel.ComponentEditor)) != null))
				{
					canShow = true;
				}
			}
			catch 
			{
			}
			return canShow;
		}

		/// <summary>
		/// A null or empty message is replaced by ex.ToString(), which includes the exception type
		/// and stack trace. The box has a null caption, an OK button and the warning icon.
		/// </summary>
		void global::System.Windows.Forms.Design.IUIService.ShowError(global::System.Exception ex, string message)
		{
			if ((global::System.String.IsNullOrEmpty(message) == true))
			{
				message = ex.ToString();
			}
			global::System.Windows.Forms.MessageBox.Show(this, message, null, global::System.Windows.Forms.MessageBoxButtons.OK, global::System.Windows.Forms.MessageBoxIcon.Warning);
		}

		/// <summary>
		/// Passes ex.Message, so an exception with an empty message falls back to the full
		/// ex.ToString() text in the overload above.
		/// </summary>
		void global::System.Windows.Forms.Design.IUIService.ShowError(global::System.Exception ex)
		{
			((global::System.Windows.Forms.Design.IUIService)(this)).ShowError(ex, ex.Message);
		}

		void global::System.Windows.Forms.Design.IUIService.ShowError(string message)
		{
			global::System.Windows.Forms.MessageBox.Show(this, message, null, global::System.Windows.Forms.MessageBoxButtons.OK, global::System.Windows.Forms.MessageBoxIcon.Warning);
		}

		/// <summary>
		/// Only sets the dirty flag on _impl.
		/// </summary>
		void global::System.Windows.Forms.Design.IUIService.SetUIDirty()
		{
			this._impl.IsDirty = true;
		}

		#endregion

		[global::System.ComponentModel.Browsable(false)]
		[global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
		[global::System.Obsolete("This method is for internal use only. It is not intended to be called by your code" +
			", and may be removed in a future version.")]
		bool global::GrapeCity.ActiveReports.Design.ArDesigner.IARDesignerService.DestroySection
		{
			get
			{
				return _destroySection;
			}
			set
			{
				_destroySection = value;
			}
		}

		/// <summary>
		/// Translates point from screen coordinates to the coordinates related to specified section.
		/// </summary>
		/// <param name="section">The section for <see cref="point"/></param>
		/// <param name="point">A point in a screen coordinates.</param>
		/// <returns>A point in the section coordinates.</returns>
		public global::System.Drawing.Point PointToSection(object section, global::System.Drawing.Point point)
		{
			// The null check runs before the branch on report type, so a null section throws for
			// both report kinds.
			if (section == null)
			{
				throw new global::System.NullReferenceException("object 'section' can't be null");
			}
			if (this.ReportType == global::GrapeCity.ActiveReports.Design.DesignerReportType.Section)
			{
				return this.GetPointForSectionReport(section, point);
			}
			else
			{
				return this.GetPointForPageReport(section, point);
			}
		}

		/// <summary>
		/// Section reports need a SectionReportModel.Section, or an InvalidOperationException is
		/// thrown. Point.Empty is returned when the root designer has no report designer view.
		/// </summary>
		private global::System.Drawing.Point GetPointForSectionReport(object section, global::System.Drawing.Point point)
		{
			if ((!(section is global::GrapeCity.ActiveReports.SectionReportModel.Section)))
			{
				throw new global::System.InvalidOperationException("Expected Section object");
			}
			global::GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner.ReportDesignerView view = this.GetReportDesignerView();
			if ((view == null))
			{
				return global::System.Drawing.Point.Empty;
			}
			// The incoming point is in screen coordinates. It is converted to the view's client
			// coordinates, then to designer coordinates, before the section offset is subtracted.
			global::System.Drawing.Point designerPoint = view.DesignSurfaceView.ScreenToDesigner(view.PointToClient(point));
			// Example: a designer point of (120, 40) and section bounds at (20, 60) give (100,
			// -20), and the Y clamp below turns that into (100, 0). X is never clamped.
			global::System.Drawing.Rectangle sectionBounds = this.GetSectionBounds((section as global::GrapeCity.ActiveReports.SectionReportModel.Section));
			designerPoint.X -= sectionBounds.X;
			designerPoint.Y -= sectionBounds.Y;
			if ((designerPoint.Y < 0))
			{
				designerPoint.Y = 0;
			}
			return designerPoint;
		}

		/// <summary>
		/// Returns Point.Empty when the root designer is not a ReportDefinitionDesigner or when
		/// IsFplReport is true. In every other case the definition designer maps the point.
		/// </summary>
		private global::System.Drawing.Point GetPointForPageReport(object section, global::System.Drawing.Point point)
		{
			global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportDefinitionDesigner definitionDesigner = (this._host.GetDesigner(this._host.RootComponent) as global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportDefinitionDesigner);
			if ((definitionDesigner == null))
			{
				return global::System.Drawing.Point.Empty;
			}
			if ((global::GrapeCity.ActiveReports.Design.Win.Internal.DesignerUtilities.IsFplReport(definitionDesigner.PageReport) == true))
			{
				return global::System.Drawing.Point.Empty;
			}
			return definitionDesigner.PointToSection(point, section);
		}

		/// <summary>
		/// Translates point in screen coordinates to the section coordinates.
		/// </summary>
		/// <param name="point">The point in the screen coordinates.</param>
		/// <returns>The section on which point is.</returns>
		public object SectionAt(global::System.Drawing.Point point)
		{
			// The branch matches PointToSection, so a section returned here can be passed back
			// there for the same report type.
			if (this.ReportType == global::GrapeCity.ActiveReports.Design.DesignerReportType.Section)
			{
				return this.SectionByPoint(point);
			}
			else
			{
				return this.PageSectionAt(point);
			}
		}

		/// <summary>
		/// The screen point is converted to surface client coordinates and then to designer
		/// coordinates. The section of the first surface item whose bounds contain that point is
		/// returned, so the order of Items decides which item wins when bounds overlap. The result
		/// is null when no view exists or no item matches.
		/// </summary>
		private global::GrapeCity.ActiveReports.SectionReportModel.Section SectionByPoint(global::System.Drawing.Point point)
		{
			global::GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner.ReportDesignerView view = this.GetReportDesignerView();
			if ((view == null))
			{
				return null;
			}
			global::GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems.DesignSurfaceView surfaceView = view.DesignSurfaceView;
			global::System.Drawing.Point designerPoint = surfaceView.ScreenToDesigner(surfaceView.PointToClient(point));
			return surfaceView.Items.OfType<global::GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems.SurfaceItemBase>().Where(item => item.Bounds.Contains(designerPoint)).Select(item => item.Section).FirstOrDefault();
		}

		/// <summary>
		/// Gets the section rectangle.
		/// </summary>
		/// <param name="section">The section.</param>
		/// <returns>The section bounds if section is part of a designer content; otherwise <see cref="System.Drawing.Rectangle.Empty"/>/></returns>
		internal global::System.Drawing.Rectangle GetSectionBounds(global::GrapeCity.ActiveReports.SectionReportModel.Section section)
		{
			global::GrapeCity.ActiveReports.SectionReportModel.Section target = section;
			global::GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems.DesignSurfaceView surfaceView = this.GetReportDesignerView().DesignSurfaceView;
			foreach (global::GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems.SectionSurface surface in surfaceView.Items.OfType<global::GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems.SectionSurface>().Where(item => item.Section == target))
			{
				global::System.Drawing.Point location = surface.Bounds.Location;
				location = this.PointToClient(surfaceView.PointToScreen(location));
				return new global::System.Drawing.Rectangle(location, surface.Bounds.Size);
			}
			return global::System.Drawing.Rectangle.Empty;
		}

		/// <summary>
		/// Follows the host's root component to its ReportDesigner, then to the default view as a
		/// ReportDesignerMain, and returns that page's view. Either failed cast returns null, for
		/// example when the root is a page report.
		/// </summary>
		internal global::GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner.ReportDesignerView GetReportDesignerView()
		{
			global::GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner.ReportDesigner reportDesigner = (this._host.GetDesigner(this._host.RootComponent) as global::GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner.ReportDesigner);
			if ((reportDesigner == null))
			{
				return null;
			}
			global::GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner.ReportDesignerMain designerMain = (reportDesigner.GetView(global::System.ComponentModel.Design.ViewTechnology.Default) as global::GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner.ReportDesignerMain);
			if ((designerMain == null))
			{
				return null;
			}
			return designerMain.DesignerPage.ReportDesignerView;
		}

		/// <summary>
		/// Uses the same guards as GetPointForPageReport: a root designer that is not a
		/// ReportDefinitionDesigner, or an FPL report, gives null.
		/// </summary>
		private object PageSectionAt(global::System.Drawing.Point point)
		{
			global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportDefinitionDesigner definitionDesigner = (this._host.GetDesigner(this._host.RootComponent) as global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportDefinitionDesigner);
			if ((definitionDesigner == null))
			{
				return null;
			}
			if ((global::GrapeCity.ActiveReports.Design.Win.Internal.DesignerUtilities.IsFplReport(definitionDesigner.PageReport) == true))
			{
				return null;
			}
			return definitionDesigner.SectionAt(point);
		}

		private void OnDesignerHostUnload()
		{
			// The delegate is copied to a local first, so an unsubscribe between the null check
			// and the call cannot leave a null delegate to invoke.
			global::System.EventHandler handler = this.designerHostUnloadHandler;
			if ((handler != null))
			{
				handler(this, global::System.EventArgs.Empty);
			}
		}

		/// <summary>
		/// The FOR_TEST_ONLY and Exposed members give tests direct access to internals. This one
		/// sets the active tab on _impl directly.
		/// </summary>
		internal void FOR_TEST_ONLY_SetActiveTab(global::GrapeCity.ActiveReports.Design.DesignerTab tab)
		{
			this._impl.ActiveTab = tab;
		}

		[global::System.ComponentModel.Browsable(false)]
		internal global::GrapeCity.ActiveReports.Design.Win.Internal.DesignerHostBase FOR_TEST_ONLY_ReportDesignerImpl
		{
			get
			{
				return this._impl;
			}
		}

		/// <summary>
		/// Replaces only the designer's settings field.
		/// </summary>
		internal void FOR_TEST_ONLY_SetDesignerSettings(global::GrapeCity.ActiveReports.Design.Win.Internal.DesignerSettings2 settings)
		{
			_designerSettings = settings;
		}

		internal void UpdateToolbarsForTestsOnly()
		{
			this.ToolsHandler.UpdateToolBars();
		}

		/// <summary>
		/// These static wrappers expose ToolStripHandler.GetItems and the ZoomLevels tables without
		/// copying them.
		/// </summary>
		internal static global::System.Collections.Generic.IEnumerable<global::System.Windows.Forms.ToolStripItem> GetItemsExposed(global::System.Windows.Forms.ToolStrip toolStrip)
		{
			return global::GrapeCity.ActiveReports.Design.Designer.ToolStripHandler.GetItems(toolStrip);
		}

		internal static global::System.Collections.Generic.IList<float> ZoomValuesExposed
		{
			get
			{
				return global::GrapeCity.ActiveReports.Design.Win.Internal.ZoomLevels.Values;
			}
		}

		internal static global::System.Collections.Generic.IList<string> ZoomCaptionsExposed
		{
			get
			{
				return global::GrapeCity.ActiveReports.Design.Win.Internal.ZoomLevels.ValueStrings;
			}
		}

		/// <summary>
		/// CreateHandle and DestroyHandle are protected Control members; these wrappers make them
		/// callable from inside the assembly.
		/// </summary>
		internal void CreateHandleExposed()
		{
			this.CreateHandle();
		}

		internal void DestroyHandleExposed()
		{
			this.DestroyHandle();
		}

		internal global::GrapeCity.ActiveReports.Design.Designer.ToolStripHandler ToolsHandlerExposed
		{
			get
			{
				return this.ToolsHandler;
			}
		}

		/// <summary>
		/// Resolves IUIService from the hosting service container instead of calling this control's
		/// own implementation. When no such service is registered, nothing is shown.
		/// </summary>
		private void ShowUIError(global::System.Exception exception)
		{
			global::System.Windows.Forms.Design.IUIService uiService = (this._hostingServiceContainer.GetService(typeof(global::System.Windows.Forms.Design.IUIService)) as global::System.Windows.Forms.Design.IUIService);
			if ((uiService != null))
			{
				uiService.ShowError(exception);
			}
		}

		private void RemoveImplService()
		{
			((global::System.ComponentModel.Design.IServiceContainer)this._host).RemoveService(typeof(global::GrapeCity.ActiveReports.Design.Win.Internal.DesignerHostBase));
		}

		private void DetachImplHost()
		{
			_impl.DetachHost();
		}

		private void DisposeLoader()
		{
			_loader.Dispose();
		}

		/// <summary>
		/// Acts only when _impl is an ActionCommandHandler with a ReportDesigner; otherwise the
		/// null-conditional chain makes the call a no-op.
		/// </summary>
		private void NavigateScript2(global::System.Drawing.Point point)
		{
			(this._impl as global::GrapeCity.ActiveReports.Design.Designer.ActionCommandHandler)?.ReportDesigner?.NavigateScript(point);
		}

		private sealed partial class ActionCommandHandler : global::GrapeCity.ActiveReports.Design.Win.Internal.DesignerHostBase
		{
			/// <summary>
			/// Stores only the owning designer and settings. The report and the report designer
			/// stay null until AttachHost runs.
			/// </summary>
			public ActionCommandHandler(global::GrapeCity.ActiveReports.Design.Designer designer, global::GrapeCity.ActiveReports.Design.Win.Internal.DesignerSettings2 designerSettings)
			{
				_designer = designer;
				_designerSettings = designerSettings;
			}

			public object Report
			{
				get
				{
					return this._report;
				}
			}

			/// <summary>
			/// With no report attached the getter returns null and the setter discards the value,
			/// so a locator set before a report is attached is lost.
			/// </summary>
			public global::GrapeCity.ActiveReports.ResourceLocator ResourceLocator
			{
				get
				{
					return _report?.ResourceLocator;
				}
				set
				{
					if ((_report == null))
					{
						return;
					}
					_report.ResourceLocator = value;
				}
			}

			/// <summary>
			/// Follows the same rule as ResourceLocator: with no report, reads give null and writes
			/// are ignored.
			/// </summary>
			public global::GrapeCity.ActiveReports.IFontResolver FontResolver
			{
				get
				{
					return _report?.FontResolver;
				}
				set
				{
					if ((_report == null))
					{
						return;
					}
					_report.FontResolver = value;
				}
			}

			/// <summary>
			/// Null while no report designer is attached.
			/// </summary>
			public global::GrapeCity.ActiveReports.Design.UndoManager UndoManager
			{
				get
				{
					return this._reportDesigner?.UndoManager;
				}
			}

			public void UpdateToolbox()
			{
				this.ReportDesignerMain.UpdateToolbox();
			}

			/// <summary>
			/// This is the owning designer's container, where AttachHost registers the
			/// serialization service and DetachHost removes it.
			/// </summary>
			private global::System.ComponentModel.Design.IServiceContainer HostingServiceContainer
			{
				get
				{
					return this._designer._hostingServiceContainer;
				}
			}

			public global::GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner.ReportDesigner ReportDesigner
			{
				get
				{
					return _reportDesigner;
				}
			}

			/// <summary>
			/// Recomputed on every access from the designer's default view. It is null when no
			/// designer is attached or when the view is some other type.
			/// </summary>
			public global::GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner.ReportDesignerMain ReportDesignerMain
			{
				get
				{
					return this._reportDesigner?.GetView(global::System.ComponentModel.Design.ViewTechnology.Default) as global::GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner.ReportDesignerMain;
				}
			}

			/// <summary>
			/// Creates the designer host with the given loader, or a default EndUserDesignerLoader
			/// when null. It then reapplies the designer's four tab and preview settings to the new
			/// main view.
			/// </summary>
			private void Activate(global::System.ComponentModel.Design.Serialization.DesignerLoader loader)
			{
				this._designer.CreateDesignerHost(loader ?? new global::GrapeCity.ActiveReports.Design.ArDesigner.EndUserDesignerLoader());
				this.SetReportTabsVisible(this._designer.ReportTabsVisible);
				this.SetReportTabsPanelVisible(this._designer.ReportTabsPanelVisible);
				this.SetEnablePreview(this._designer.EnablePreview);
				this.SetEnableScripting(this._designer.EnableScripting);
			}

			/// <summary>
			/// Each of these setters changes one visibility flag and then calls PerformLayout so
			/// the layout reflects the change. They do nothing while there is no main view.
			/// </summary>
			public void SetEnablePreview(bool enable)
			{
				if ((ReportDesignerMain != null))
				{
					this.ReportDesignerMain.PreviewTabVisible = enable;
					this.ReportDesignerMain.PerformLayout();
				}
			}

			public void SetEnableScripting(bool enable)
			{
				if ((this.ReportDesignerMain != null))
				{
					this.ReportDesignerMain.ScriptTabVisible = enable;
					this.ReportDesignerMain.PerformLayout();
				}
			}

			public void SetReportTabsVisible(bool visible)
			{
				if ((this.ReportDesignerMain != null))
				{
					this.ReportDesignerMain.ReportTabsVisible = visible;
					this.ReportDesignerMain.PerformLayout();
				}
			}

			public void SetReportTabsPanelVisible(bool visible)
			{
				if ((this.ReportDesignerMain != null))
				{
					this.ReportDesignerMain.ReportTabsPanelVisible = visible;
					this.ReportDesignerMain.PerformLayout();
				}
			}

			public void AttachHost(global::System.ComponentModel.Design.IDesignerHost host)
			{
				// Direct casts are used here, so a root designer or view of another type throws
				// InvalidCastException.
				this._reportDesigner = ((global::GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner.ReportDesigner)(host.GetDesigner(host.RootComponent)));
				global::GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner.ReportDesignerMain designerMain = ((global::GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner.ReportDesignerMain)(this._reportDesigner.GetView(global::System.ComponentModel.Design.ViewTechnology.Default)));
				designerMain.SelectedTabChanged += this.TabControl_SelectedTabChanged;
				// The lambda captures this designerMain instance, so DetachHost unsubscribes from
				// the same view it subscribed to.
				_unsubscribeSelTab = () => {
					designerMain.SelectedTabChanged -= this.TabControl_SelectedTabChanged;
				};

				// The report is read from the owning designer's host root and must be a
				// SectionReport.
				this._report = ((global::GrapeCity.ActiveReports.SectionReport)(this._designer._host.RootComponent));
				// Registered on the hosting container so serialization can reach this host;
				// DetachHost removes it.
				this.HostingServiceContainer.AddService(typeof(global::System.ComponentModel.Design.Serialization.IDesignerSerializationService), new global::GrapeCity.ActiveReports.Design.Win.Internal.DesignerSerializationService(this._designer._host));
				designerMain.LocateCredentials += this._designer.OnLocateCredentialsSection;
				global::System.ComponentModel.Design.IMenuCommandService menuCommandService = ((global::System.ComponentModel.Design.IMenuCommandService)(this._report.Site.GetService(typeof(global::System.ComponentModel.Design.IMenuCommandService))));
				// The Properties command is created once and reused on later attaches. It is added
				// only when its CommandID is not already registered, so attaching again does not
				// add a duplicate.
				if ((this._menuCmdProperties == null))
				{
					this._menuCmdProperties = new global::System.ComponentModel.Design.MenuCommand(this._designer.OnProperties, global::System.ComponentModel.Design.StandardCommands.Properties);
				}

				if ((menuCommandService.FindCommand(this._menuCmdProperties.CommandID) == null))
				{
					menuCommandService.AddCommand(this._menuCmdProperties);
				}

				this._report.Changed += this.OnReportChanged;
				// Undo history is cleared on attach. Undo changes are then forwarded to the
				// designer's OnReportChanged.
				this.ReportDesigner.UndoManager.Clear();
				if (this.UndoManager != null)
					this.UndoManager.Changed += this._designer.OnReportChanged;

				((global::GrapeCity.ActiveReports.Design.ArDesigner.IARDesignerService)(_designer)).UpdateEUDToolBars();
			}

			/// <summary>
			/// Returns at once when nothing is attached. Otherwise it reverses AttachHost's
			/// subscriptions and service registration, and clearing both fields makes a second call
			/// return at that first check.
			/// </summary>
			public void DetachHost()
			{
				if ((_reportDesigner == null))
				{
					return;
				}

				if (this.UndoManager != null)
				{
					this.UndoManager.Changed -= this._designer.OnReportChanged;
				}
				if (_unsubscribeSelTab != null)
				{
					_unsubscribeSelTab();
					_unsubscribeSelTab = null;
				}
				if ((this._report != null))
				{
					this._report.Changed -= this.OnReportChanged;
					this._report.LocateCredentials -= this._designer.OnLocateCredentialsSection;
				}

				this._report = null;
				this.HostingServiceContainer.RemoveService(typeof(global::System.ComponentModel.Design.Serialization.IDesignerSerializationService));
				this._reportDesigner = null;
			}

			/// <summary>
			/// Types other than Section throw ArgumentException before any state changes. Activate
			/// runs first so a host and report exist.
			/// </summary>
			public void NewReport(global::GrapeCity.ActiveReports.Design.DesignerReportType reportType)
			{
				if ((reportType != global::GrapeCity.ActiveReports.Design.DesignerReportType.Section))
				{
					throw new global::System.ArgumentException("Specified report type not supported");
				}
				this.Activate(null);
				using (global::System.ComponentModel.Design.DesignerTransaction transaction = this._designer._host.CreateTransaction("New report"))
				{
					// Inside one transaction the designer is cleared, and a fresh cross-platform
					// SectionReport is built with a detail section and the sections added by
					// InsertPageHF.
					this.ReportDesigner.ClearReport();
					global::GrapeCity.ActiveReports.SectionReport newReport = new global::GrapeCity.ActiveReports.SectionReport();
					newReport.CompatibilityMode = global::GrapeCity.ActiveReports.Document.CompatibilityModes.CrossPlatform;
					global::GrapeCity.ActiveReports.SectionCollection sections = newReport.Sections;
					global::GrapeCity.ActiveReports.SectionReportModel.Detail detail = new global::GrapeCity.ActiveReports.SectionReportModel.Detail();
					detail.Name = global::GrapeCity.ActiveReports.Design.Resources.CommonResources.DefaultSectionReportDetailName;
					sections.Add(detail);
					newReport.Sections.InsertPageHF();
					// The new layout is saved to memory and then loaded into the hosted ARReport,
					// so the existing hosted report object is kept and takes on the new layout.
					// The position is reset to 0 so the reader starts at the beginning of what was
					// written.
					global::System.IO.MemoryStream stream = new global::System.IO.MemoryStream();
					using (global::System.Xml.XmlWriter.Create(stream))
					{
						newReport.SaveLayout(stream);
						stream.Position = 0;
						using (global::System.Xml.XmlReader reader = global::System.Xml.XmlReader.Create(stream))
						{
							this._designer.ARReport.LoadLayout(reader);
						}
					}
					transaction.Commit();
				}
				// Clearing undo and IsDirty after the commit makes the new report start
				// unmodified, with no undo history.
				this.ReportDesigner.UndoManager.Clear();
				this._report.IsDirty = false;
			}

			/// <summary>
			/// The loader reads the file while the host is created. Undo history and the dirty flag
			/// are then reset so the loaded report starts clean.
			/// </summary>
			public void Load(string fileName)
			{
				this.Activate(new global::GrapeCity.ActiveReports.Design.ArDesigner.EndUserDesignerLoader(fileName));
				this.ReportDesigner.UndoManager.Clear();
				this._report.IsDirty = false;
			}

			/// <summary>
			/// Loads into the report after Activate. Unlike the file overload, it does not clear
			/// undo history or reset the dirty flag.
			/// </summary>
			public void Load(global::System.IO.Stream stream)
			{
				this.Activate(null);
				this._report.LoadLayout(stream);
			}

			public void Load(global::System.Xml.XmlReader reader, string fileName)
			{
				this.Load(reader, fileName, null);
			}

			/// <summary>
			/// The display name is stored before activation. After loading, a non-empty fileName
			/// with a ResourceLocator sets BaseUri to the file's directory plus a separator, so
			/// "Reports/Sales.rpx" gives "Reports/". If the URI cannot be created, BaseUri is left
			/// as it was.
			/// </summary>
			public void Load(global::System.Xml.XmlReader reader, string fileName, string displayName)
			{
				_reportDisplayName = displayName;
				this.Activate(null);
				this._report.LoadLayout(reader);
				global::System.Uri baseUri = null;
				if ((!global::System.String.IsNullOrEmpty(fileName) == true))
				{
					if (((_report.ResourceLocator != null) 
							&& global::System.Uri.TryCreate((global::System.IO.Path.GetDirectoryName(fileName) + global::System.IO.Path.DirectorySeparatorChar), global::System.UriKind.RelativeOrAbsolute, out baseUri)))
					{
						_report.ResourceLocator.BaseUri = baseUri;
					}
				}
			}

			/// <summary>
			/// IsDirty is read before the save, so the viewer is invalidated only when unsaved
			/// changes existed; saving a clean report skips that step. All three overloads follow
			/// this pattern.
			/// </summary>
			public void SaveReport(string fileName)
			{
				bool wasDirty = this._report.IsDirty;
				_report.SaveLayout(fileName);
				if (wasDirty)
				{
					ReportDesignerMain.InvalidateViewer();
				}
			}

			public void SaveReport(global::System.IO.Stream stream)
			{
				bool wasDirty = this._report.IsDirty;
				_report.SaveLayout(stream);
				if (wasDirty)
				{
					ReportDesignerMain.InvalidateViewer();
				}
			}

			public void SaveReport(global::System.Xml.XmlWriter writer)
			{
				bool wasDirty = this._report.IsDirty;
				_report.SaveLayout(writer);
				if (wasDirty)
				{
					ReportDesignerMain.InvalidateViewer();
				}
			}

			public void ExitEditModeImmediately()
			{
			}
		}
	}
}
