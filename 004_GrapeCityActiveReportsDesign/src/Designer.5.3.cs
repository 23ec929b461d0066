/*
 * Hosts a report designer inside a Windows Forms control and acts as the designer's UI service,
 * showing message boxes, dialogs and component editors owned by this control. Property setters
 * store a value in a field and push it to the inner _impl when one exists. Values set before a
 * host exists are applied later, when ArReportImpl.Activate re-reads them after creating the host.
 * Credential requests go either to a LocateCredentials subscriber or to a credential dialog built
 * from services in the host's DI container and shown through a UI-thread invoker. Point and
 * section lookups branch on ReportType between section-report surface items and a page-report
 * designer, and the nested ArReportImpl binds to the host's root designer in AttachHost.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner;
using GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems;
using GrapeCity.ActiveReports.Design.Resources;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;
using Rep = GrapeCity.ActiveReports.Viewer.Win.Internal;
using GrapeCity.ActiveReports.Toolbar;

namespace GrapeCity.ActiveReports.Design
{
	/// <summary>
	///		Represents the Report Designer control.
	/// </summary>
	[LicenseProvider(typeof(DesignerLicenseProvider))]
	[ToolboxItem(true), ToolboxBitmap(typeof(CommonResources), "CommonResources.Designer.bmp")]
	[LocalizedDescription("Desc_Designer")]
	public partial class Designer : UserControl, IUIService, IARDesignerService
	{
		#region license
		private void ValidateLicense()
		{
			// Validate licences
			_license = LicenseManager.Validate(typeof(Designer), this);
			// The viewer license is validated as well but its result is not stored;
			// LicenseManager.Validate throws a LicenseException when a license is not valid, which
			// stops construction paths that call this.
			LicenseManager.Validate(typeof (GrapeCity.ActiveReports.Viewer.Win.Viewer));
		}
		#endregion

		#region Properties

		/// <summary>
		///		Determines whether the script editor is visible to the end user.
		/// </summary>
		/// <value>Default = true.</value>
		[LocalizedDescription("Desc_Designer_EnableScripting")]
		[Category("Appearance")]
		[DefaultValue(true)]
		public bool EnableScripting
		{
			get { return this._enableScripting; }
			set
			{
				// Returning early on an unchanged value avoids a needless relayout of
				// ReportDesignerMain.
				if (value == _enableScripting)
					return;
				this._enableScripting = value;
				// _impl can be null before the host is created; the stored field is what Activate
				// applies later.
				this._impl?.SetEnableScripting(value);
			}
		}

		/// <summary>
		///		Determines whether the preview tab is visible to the end user.
		/// </summary>
		/// <value>Default = true.</value>
		[LocalizedDescription("Desc_Designer_EnablePreview")]
		[Category("Appearance")]
		[DefaultValue(true)]
		public bool EnablePreview
		{
			get { return this._enablePreview; }
			set
			{
				if (this._enablePreview == value)
					return;
				this._enablePreview = value;
				this._impl?.SetEnablePreview(value);
			}
		}

		/// <summary>
		///		Get/Set IsDirty flag.
		/// </summary>
		[LocalizedDescription("Desc_Designer_IsDirty")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public bool IsDirty
		{
			// Unlike the visibility setters, this forwards with no null check, so _impl must
			// already exist.
			get { return this._impl.IsDirty; }
			set { this._impl.IsDirty = value; }
		}

		/// <summary>
		///		Determines whether controls in the Layout 
		///		tab are locked to prevent accidental resizing/moving of the controls.
		/// </summary>
		/// <value>Default = false.</value>
		[LocalizedDescription("Desc_Designer_LockControls")]
		[Category("Design")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public bool LockControls
		{
			// The value lives in _designerSettings, so replacing that settings object changes what
			// this property reads and writes.
			get { return _designerSettings.LockControls; }
			set { _designerSettings.LockControls = value; }
		}

		SectionReport IARDesignerService.Report
		{
			get { return ARReport; }
		}

		/// <summary>
		///		Represents the ToolBoxItem to add to the designer.
		/// </summary>
		[Browsable(false), LocalizedDescription("Desc_Designer_ToolBoxItem")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public object ToolBoxItem
		{
			get { return _toolBoxItem; }
			set
			{
				// OnToolboxItemChanged is raised on every assignment, including assigning the same
				// value again.
				_toolBoxItem = value;
				((IARDesignerService)this).OnToolboxItemChanged(this);
			}
		}

		IDesignerHost IARDesignerService.DesignerHost
		{
			get { return _host; }
		}

		/// <summary>
		/// Designer host corresponding to this instance of <see cref="GrapeCity.ActiveReports.Design.Designer"/>.
		/// </summary>
		protected internal IDesignerHost DesignerHost
		{
			get { return _host; }
		}

		/// <summary>
		/// Allows the designer to use the capability of adding an OLE object on the layout area of the report.
		/// </summary>
		[LocalizedDescription("Desc_Designer_EnableOleObject")]
		[DefaultValue(false)]
		public bool EnableOleObject { get; set; }

		#endregion

		#region private

		/// <summary>
		/// _resolvedCredentials is the cache handed to DatabaseCredentialDialog in
		/// OnLocateCredentials, together with this method and OnRefreshReport, so the dialog can
		/// clear it.
		/// </summary>
		private void CleanResolvedCredentialCache()
		{
			_resolvedCredentials.Clear();
		}

		void OnRefreshReport()
		{
			CleanResolvedCredentialCache();
		}

		void OnLocateDataSource(Object sender, LocateDataSourceEventArgs args)
		{
			// With no subscriber the request is left as it arrived in args.
			if (LocateDataSource != null)
				LocateDataSource(sender, args);
		}


		void OnLocateCredentials(object sender, LocateCredentialsEventArgs args)
		{
			// A LocateCredentials subscriber replaces the built-in dialog entirely; the dialog is
			// shown only when no handler is attached.
			if (LocateCredentials != null)
			{
				LocateCredentials(sender, args);
			}
			else
			{
				var container = this._host.GetService(typeof(IServiceContainer)) as IServiceContainer;
				var schemaProvider = container.GetService(typeof(SchemaProvider)) as SchemaProvider;
				var diContainer = container.GetService(typeof(IDIContainer)) as DIContainer;
				var credentialService = diContainer.GetRequiredService<CredentialsService>();
				var threadInvoker = diContainer.GetRequiredService<IUIThreadInvokerFactory>().Create(this);

				// The dialog is created and shown through the invoker for this control, and its
				// result is written back into args so the raiser can read it after Invoke returns.
				threadInvoker.Invoke(() =>
				{
					using (var dialog = new DatabaseCredentialDialog(_resolvedCredentials, CleanResolvedCredentialCache,
						schemaProvider, OnRefreshReport, credentialService,
						args.Credentials))
					{
						args.DialogResult = ((IUIService)this).ShowDialog(dialog);
					}
				});
			}
		}

		/// <summary>
		/// Handles chart credential requests from ReportDesignerMain; unlike OnLocateCredentials
		/// there is no external event to defer to, and the dialog gets no shared cache or refresh
		/// callback.
		/// </summary>
		private void OnLocateCredentialsSection(object sender, Chart.Designer.LocateCredentialsEventArgs args)
		{
			var container = this._host.GetService(typeof(IServiceContainer)) as IServiceContainer;
			var schemaProvider = container.GetService(typeof(SchemaProvider)) as SchemaProvider;
			var diContainer = container.GetService(typeof(IDIContainer)) as DIContainer;
			var credentialService = diContainer.GetRequiredService<CredentialsService>();
			var threadInvoker = diContainer.GetRequiredService<IUIThreadInvokerFactory>().Create(this);

			threadInvoker.Invoke(() =>
			{
				using (var dialog = new DatabaseCredentialDialog(schemaProvider, credentialService, args.Credentials, false))
				{
					args.DialogResult = ((IUIService)this).ShowDialog(dialog);
				}
			});
		}

		internal CredentialsService GetCredentialsService()
		{
			var diCont = GetDIContainer();
			return diCont.GetRequiredService<CredentialsService>();
		}

		internal CredentialsCacheService GetCredentialsCacheService()
		{
			var diCont = GetDIContainer();
			return diCont.GetRequiredService<CredentialsCacheService>();
		}

		internal IUIThreadInvokerFactory GetInvokerFactory()
		{
			var diCont = GetDIContainer();
			return diCont.GetRequiredService<IUIThreadInvokerFactory>();
		}

		/// <summary>
		/// Each Get*Service helper goes through here: the host's IServiceContainer first, then the
		/// DI container registered in it, so _host must already be set.
		/// </summary>
		internal IDIContainer GetDIContainer()
		{
			var container = this._host.GetService(typeof(IServiceContainer)) as IServiceContainer;
			return container.GetService(typeof(IDIContainer)) as DIContainer;
		}

		#endregion

		#region IUIService Members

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

		bool IUIService.ShowComponentEditor(object component, IWin32Window parent)
		{
			// A type descriptor wrapper is unwrapped to its real property owner before the editor
			// lookup, so the editor registered for the underlying type is found.
			object comp = component;
			if (comp is ICustomTypeDescriptor)
			{
				comp = ((ICustomTypeDescriptor)comp).GetPropertyOwner(null);
			}
			bool rtn;

			try
			{
				ComponentEditor editor = (ComponentEditor)TypeDescriptor.GetEditor(comp, typeof(ComponentEditor));
				if (editor == null)
				{
					return false;
				}
				// Windows Forms editors receive this control as the dialog owner; other editors
				// are called without one.
				if (editor is WindowsFormsComponentEditor)
				{
					return ((WindowsFormsComponentEditor)editor).EditComponent(comp, ((IUIService)this).GetDialogOwnerWindow());
				}
				return editor.EditComponent(comp);
			}
			catch (Exception)
			{
				// Any exception from the lookup or the edit is reported to the caller as false.
				rtn = false;
			}
			return rtn;
		}

		IDictionary IUIService.Styles
		{
			get
			{
				var p = _styles;
				// The dictionary is built on first access and then cached, so DialogFont keeps the
				// Font value from that moment.
				if (p == null)
				{
					p = (_styles = new Dictionary<string, object>
					{
						["HighlightColor"] = SystemColors.ControlLight,
						["DialogFont"] = Font,
						["ColorTheme"] = ColorTheme.Normal
					});
				}
				return p;
			}
		}

		DialogResult IUIService.ShowDialog(Form form)
		{
			bool changeTopMost = false;
			// When the host form is TopMost but the dialog is not, the dialog is made TopMost for
			// the duration so it cannot open behind its owner.
			if (!form.TopMost)
			{
				Form window = TopLevelControl as Form;
				if (window != null && window.TopMost)
				{
					changeTopMost = form.TopMost = true;
				}
			}

			var rtn = form.ShowDialog(this);

			// Only a change made above is undone: the dialog flag is cleared and the host form's
			// TopMost is set again.
			if (changeTopMost)
			{
				form.TopMost = false;
				(TopLevelControl as Form).TopMost = true;
			}

			return rtn;
		}

		bool IUIService.ShowToolWindow(Guid toolWindow)
		{
			return false;
		}

		IWin32Window IUIService.GetDialogOwnerWindow()
		{
			return this;
		}

		bool IUIService.CanShowComponentEditor(object component)
		{
			bool result = false;
			// Same unwrapping as ShowComponentEditor; any exception during the lookup leaves the
			// result false.
			if (component is ICustomTypeDescriptor)
			{
				component = ((ICustomTypeDescriptor)component).GetPropertyOwner(null);
			}
			try
			{
				if (TypeDescriptor.GetEditor(component, typeof(ComponentEditor)) != null)
				{
					result = true;
				}
			}
			catch { }
			return result;
		}

		void IUIService.ShowError(Exception ex, string message)
		{
			// A null or empty message falls back to ex.ToString(), which includes the exception
			// type and stack trace.
			if (string.IsNullOrEmpty(message))
				message = ex.ToString();

			MessageBox.Show(this, message, null, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
		}

		void IUIService.ShowError(Exception ex)
		{
			((IUIService)this).ShowError(ex, ex.Message);
		}

		void IUIService.ShowError(string message)
		{
			MessageBox.Show(this, message, null, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
		}

		void IUIService.SetUIDirty()
		{
			_impl.IsDirty = true;
		}

		#endregion

		#region IARDesignerService Members

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("This method is for internal use only. It is not intended to be called by your code, and may be removed in a future version.", false)]
		bool IARDesignerService.DestroySection
		{
			get { return _destroySection; }
			set { _destroySection = value; }
		}

		/// <summary>
		///     Gets the coordinates on the section.
		/// </summary>
		/// <param name="section">Section</param>
		/// <param name="point">Coordinates</param>
		/// <returns></returns>
		public Point PointToSection(object section, Point point)
		{
			// After the null check the work is dispatched on ReportType to a section-report or
			// page-report conversion.
			if (section == null)
			{
				throw new NullReferenceException("object 'section' can't be null");
			}
			return ReportType == ReportType.SectionReport ? GetPointForSectionReport(section, point) : GetPointForPageReport(section, point);
		}

		/// <summary>
		/// The point is taken in this control's client coordinates, converted to screen, then to
		/// the designer view's client space, then to design-surface space, and finally made
		/// relative to the section's surface origin. Example: surface point (120, 40) in a section
		/// at (0, 30) gives (120, 10); a point above the section's top gets Y clamped to 0, while X
		/// is never clamped.
		/// </summary>
		private Point GetPointForSectionReport(object section, Point point)
		{
			if (!(section is Section))
			{
				throw new InvalidOperationException("Expected Section object");
			}

			var designerView = GetReportDesignerView();
			if (designerView == null)
			{
				// Point.Empty here cannot be told apart from a real point at the section origin.
				return Point.Empty;
			}

			Point sectionPoint = designerView.DesignSurfaceView.ScreenToDesigner(designerView.PointToClient(PointToScreen(point)));

			Rectangle sectionBounds = GetSectionBounds(section as Section);
			sectionPoint.X -= sectionBounds.X;
			sectionPoint.Y -= sectionBounds.Y;
			if (sectionPoint.Y < 0)
			{
				sectionPoint.Y = 0;
			}
			return sectionPoint;
		}

		private Point GetPointForPageReport(object section, Point point)
		{
			var designer = _host.GetDesigner(_host.RootComponent) as ReportDefinitionDesigner;
			if (designer == null)
			{
				return Point.Empty;
			}

			// For reports DesignerHelper.IsFplReport accepts, no conversion is attempted and
			// Point.Empty is returned.
			if (DesignerHelper.IsFplReport(designer.PageReport))
			{
				return Point.Empty;
			}

			return designer.PointToSection(point, section);
		}

		/// <summary>
		///     Gets the section at the specified coordinate.
		/// </summary>
		/// <param name="point">Coordinates</param>
		/// <returns></returns>
		public object SectionAt(Point point)
		{
			return ReportType == ReportType.SectionReport ? SectionByPoint(point) : PageSectionAt(point);
		}

		/// <summary>
		/// The point is treated as screen coordinates and passed straight to PointToClient, unlike
		/// PointToSection, which first converts from this control's client space. The first surface
		/// item whose bounds contain it supplies the section; null when none does.
		/// </summary>
		private Section SectionByPoint(Point point)
		{
			var designerView = GetReportDesignerView();
			if (designerView == null)
			{
				return null;
			}

			var designer = designerView.DesignSurfaceView;
			var local = designer.ScreenToDesigner(designer.PointToClient(point));

			return designer.Items.OfType<SurfaceItemBase>().Where(b => b.Bounds.Contains(local)).Select(f => f.Section).FirstOrDefault();
		}

		/// <summary>
		/// Returns the bounds of the first SectionSurface for the section, in design-surface
		/// coordinates; Rectangle.Empty when none matches, which leaves a point unchanged when
		/// subtracted.
		/// </summary>
		internal Rectangle GetSectionBounds(Section section)
		{
			var designerView = GetReportDesignerView().DesignSurfaceView;

			foreach (
				SectionSurface sectionSurface in designerView.Items.OfType<SectionSurface>().Where(b => b.Section == section))
			{
				var p = sectionSurface.Bounds.Location;
				// Bounds stay in design-surface coordinates, matching the space
				// GetPointForSectionReport converts into.
				return new Rectangle(p, sectionSurface.Bounds.Size);
			}
			return Rectangle.Empty;
		}

		/// <summary>
		/// Walks from the root designer to its default view and then to the designer page's view;
		/// null when the root designer is not a ReportDesigner or the view is not a
		/// ReportDesignerMain.
		/// </summary>
		internal ReportDesignerView GetReportDesignerView()
		{
			var designer = _host.GetDesigner(_host.RootComponent) as ReportDesigner;
			if (designer == null)
			{
				return null;
			}

			var reportDesignerMain = designer.GetView(ViewTechnology.Default) as ReportDesignerMain;
			if (reportDesignerMain == null)
			{
				return null;
			}

			return reportDesignerMain.DesignerPage.ReportDesignerView;
		}

		private object PageSectionAt(Point point)
		{
			// Returns null for roots without a ReportDefinitionDesigner and for reports that
			// IsFplReport accepts.
			var designer = _host.GetDesigner(_host.RootComponent) as ReportDefinitionDesigner;
			if (designer == null)
			{
				return null;
			}

			if (DesignerHelper.IsFplReport(designer.PageReport))
			{
				return null;
			}

			return designer.SectionAt(point);
		}

		/// <summary>
		/// Lets subscribers know the designer host has finished unloading.
		/// </summary>
		private void OnDesignerHostUnload()
		{
			if (DisposeComplete != null)
				DisposeComplete(this, EventArgs.Empty);
		}

		#endregion

		#region testaccs

		internal void FOR_TEST_ONLY_SetActiveTab(DesignerTab tab)
		{
			_impl.ActiveTab = tab;
		}

		[Browsable(false)]
		internal IDdrReport FOR_TEST_ONLY_ReportDesignerImpl
		{
			get { return _impl; }
		}

		/// <summary>
		/// ArReportImpl keeps the settings instance it was constructed with, so replacing settings
		/// here affects LockControls but not an existing impl.
		/// </summary>
		internal void FOR_TEST_ONLY_SetDesignerSettings(DesignerSettings2 settings)
		{
			_designerSettings = settings;
		}

		internal void UpdateToolbarsForTestsOnly()
		{
			ToolsHandler.UpdateToolBars();
		}

		internal static IEnumerable<ToolStripItem> GetItemsExposed(ToolStrip t)
		{
			return ToolStripHandler.GetItems(t);
		}

		internal static IList<float> ZoomValuesExposed
		{
			get { return PercentConverter.Values; }
		}

		internal static IList<string> ZoomCaptionsExposed
		{
			get { return PercentConverter.ValueStrings; }
		}

		internal void CreateHandleExposed()
		{
			CreateHandle();
		}

		internal void DestroyHandleExposed()
		{
			DestroyHandle();
		}

		internal ToolStripHandler ToolsHandlerExposed
		{
			get { return ToolsHandler; }
		}

		#endregion

		#region task methods
		private void ShowHostError(Exception exception)
		{
			// Errors go through the hosting container's IUIService when one is registered;
			// otherwise nothing is shown.
			var ui = _hostingServiceContainer.GetService(typeof(IUIService)) as IUIService;
			if (ui != null)
				ui.ShowError(exception);
		}

		private void RemoveReportImplService()
		{
			_host.RemoveService(typeof(IDdrReport));
		}

		private void DetachReportImpl()
		{
			_impl.DetachHost();
		}

		private void DisposeLoader()
		{
			_loader.Dispose();
		}

		/// <summary>
		/// Only an ArReportImpl with an attached ReportDesigner can navigate; any other state makes
		/// this a no-op.
		/// </summary>
		private void NavigateScriptAt(Point point)
		{
			(this._impl as ArReportImpl)?.ReportDesigner?.NavigateScript(point);
		}
		#endregion

		private sealed partial class ArReportImpl : IDdrReport
		{
			public ArReportImpl(Designer designer, DesignerSettings2 settings)
			{
				// Each impl gets its own credentials resolver, while the settings object is shared
				// by reference with the Designer.
				_credentialsResolver = new CredentialsResolver();
				_designer = designer;
				_designerSettings = settings;
			}

			public Object Report => _report;

			public ResourceLocator ResourceLocator
			{
				get => _report?.ResourceLocator;
				// Before AttachHost sets _report, the getter returns null and assignments are
				// ignored rather than stored.
				set
				{
					if (_report == null)
						return;
					_report.ResourceLocator = value;
				}
			}

			public IFontResolver FontResolver
			{
				get => _report?.FontResolver;
				set
				{
					if (_report == null)
						return;
					_report.FontResolver = value;
				}
			}

			/// <summary>
			///     Gets UndoManager.
			/// </summary>
			public UndoManager UndoManager => _reportDesigner?.UndoManager;

			/// <summary>
			///     Visible ToolBox items, depending on DesignerSettings.
			/// </summary>
			public void UpdateToolbox()
			{
				ReportDesignerMain.UpdateToolbox();
			}

			private IServiceContainer HostingServiceContainer => _designer._hostingServiceContainer;

			public ReportDesigner ReportDesigner => _reportDesigner;

			/// <summary>
			/// Recomputed on every access from _reportDesigner, so it stays null until AttachHost
			/// runs.
			/// </summary>
			public ReportDesignerMain ReportDesignerMain => _reportDesigner?.GetView(ViewTechnology.Default) as ReportDesignerMain;

			private void Activate(DesignerLoader loader)
			{
				// The host is created first because the Set* calls below do nothing until
				// ReportDesignerMain exists; they then apply the visibility values the Designer
				// stored while that was not possible.
				_designer.CreateDesignerHost(loader ?? new EndUserDesignerLoader());

				SetReportTabsVisible(_designer.ReportTabsVisible);
				SetReportTabsPanelVisible(_designer.ReportTabsPanelVisible);
				SetEnablePreview(_designer.EnablePreview);
				SetEnableScripting(_designer.EnableScripting);
			}

			public void SetEnablePreview(bool value)
			{
				if (this.ReportDesignerMain == null)
				{
					return;
				}
				// PerformLayout follows each flag change so the tab area is laid out again with
				// the new visibility.
				this.ReportDesignerMain.PreviewTabVisible = value;
				this.ReportDesignerMain.PerformLayout();
			}

			public void SetEnableScripting(bool value)
			{
				if (this.ReportDesignerMain == null)
				{
					return;
				}
				this.ReportDesignerMain.ScriptTabVisible = value;
				this.ReportDesignerMain.PerformLayout();
			}

			public void SetReportTabsVisible(bool value)
			{
				if (this.ReportDesignerMain == null)
				{
					return;
				}
				this.ReportDesignerMain.ReportTabsVisible = value;
				this.ReportDesignerMain.PerformLayout();
			}

			public void SetReportTabsPanelVisible(bool value)
			{
				if (this.ReportDesignerMain == null)
				{
					return;
				}
				this.ReportDesignerMain.ReportTabsPanelVisible = value;
				this.ReportDesignerMain.PerformLayout();
			}

			public void ResolveControlsCredentials()
			{
				var container = _designer.DesignerHost.GetService(typeof(IServiceContainer)) as IServiceContainer;
				var schemaProvider = container.GetService(typeof(SchemaProvider)) as SchemaProvider;
				var diContainer = container.GetService(typeof(IDIContainer)) as DIContainer;
				var credentialService = diContainer.GetRequiredService<CredentialsService>();
				// The root component is cast to SectionReport, so this works only while a section
				// report is loaded.
				_credentialsResolver.ResolveCredentials(
					CredentialsInstanceFactory.CreateInstance(
						(SectionReport)_designer._host.RootComponent,
						_designer,
						credentialService,
						schemaProvider));
			}

			public void AttachHost(IDesignerHost host)
			{
				// The direct casts throw InvalidCastException if the host's root is not a section
				// report with a ReportDesigner.
				this._reportDesigner = (ReportDesigner)host.GetDesigner(host.RootComponent);

				var reportDesignerMain = (ReportDesignerMain)_reportDesigner.GetView(ViewTechnology.Default);
				reportDesignerMain.SelectedTabChanged += TabControl_SelectedTabChanged;
				// The lambda captures this view instance so a later detach removes the handler
				// from the same object it was added to.
				this._unsubscribeSelTab = () => reportDesignerMain.SelectedTabChanged -= TabControl_SelectedTabChanged;
				_report = (SectionReport)_designer._host.RootComponent;
				HostingServiceContainer.AddService(typeof(IDesignerSerializationService),
					new DesignerSerializationService(_designer._host));
				reportDesignerMain.LocateCredentials += _designer.OnLocateCredentialsSection;
				var menuService = (IMenuCommandService)_report.Site.GetService(typeof(IMenuCommandService));
				// The Properties command is created once per impl and registered only if the menu
				// service lacks it, so repeated attachments do not add duplicates.
				if (_menuCmdProperties == null)
				{
					_menuCmdProperties = new MenuCommand(_designer.OnProperties, StandardCommands.Properties);
				}

				if (menuService.FindCommand(_menuCmdProperties.CommandID) == null)
				{
					menuService.AddCommand(_menuCmdProperties);
				}

				_report.Changed += this.OnReportChanged;

				// Undo history starts empty for each attached host; undo changes are then routed
				// to the Designer's change handler.
				ReportDesigner.UndoManager.Clear();
				if (this.UndoManager != null)
				{
					this.UndoManager.Changed += _designer.OnReportChanged;
				}

				((IARDesignerService)_designer).UpdateEUDToolBars();
			}
		}
	}
}
