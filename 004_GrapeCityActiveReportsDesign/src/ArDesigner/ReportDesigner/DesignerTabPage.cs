/*
 * Hosts a report designer view that fills the panel, plus a component tray and splitter that are
 * attached at the bottom only while the tray is in use. The constructor builds the view, registers
 * it with the theme manager when a package service is present, and listens to the host's component
 * add and remove events. Added components that are not controls, sections, reports, fields,
 * parameters or database commands go into the tray. The tray and splitter are attached on the
 * first such add and detached when a removal finds the tray with no items.
 */
using System.Windows.Forms;
using System.ComponentModel;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.ActiveReports.Toolbar;

namespace GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner
{
	/// <summary>
	/// Designer page that hosts the report designer view and the component tray.
	/// </summary>
	internal partial class DesignerTabPage : Panel
	{
		[
		DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)
		]
		internal ColorTheme ColorTheme
		{
			set
			{
				// The setter only forwards to the view; there is no getter.
				_reportDesignerView.SetColorTheme(value);
			}
		}

		public DesignerTabPage(ReportDesigner parent)
		{
			this._reportDesigner = parent;
			InitializeComponent();
			// This must run before the theme registration below, because it is what creates
			// _reportDesignerView.
			InitializeComponent2();

			ThemeManager = _reportDesigner.PackageService?.ThemeManager;
			ThemeManager?.AddControl(_reportDesignerView);

			// The host must supply IComponentChangeService; both handlers are detached again in
			// Dispose.
			_componentChangeService = (IComponentChangeService)parent.Host.GetService(typeof(IComponentChangeService));
			_componentChangeService.ComponentAdded += new ComponentEventHandler(this.componentChangeService_ComponentAdded);
			_componentChangeService.ComponentRemoved += new ComponentEventHandler(this.componentChangeService_ComponentRemoved);

		}

		// Clean up any resources being used.
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Detaching stops the host's service from calling into this page after its
				// controls are disposed.
				_componentChangeService.ComponentAdded -= new ComponentEventHandler(this.componentChangeService_ComponentAdded);
				_componentChangeService.ComponentRemoved -= new ComponentEventHandler(this.componentChangeService_ComponentRemoved);

				if (_reportDesignerView != null)
				{
					ThemeManager?.RemoveControl(_reportDesignerView);

					_reportDesignerView.Dispose();
					this._reportDesignerView = null;
				}
				if (_splitter != null)
				{
					_splitter.Dispose();
					_splitter = null;
				}

				// The tray is disposed explicitly because it may never have been added to
				// Controls.
				if (_componentTray != null)
				{
					_componentTray.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region properties
		public ReportComponentTray Tray
		{
			get
			{
				return _componentTray;
			}
		}

		public ReportDesignerView ReportDesignerView
		{
			get
			{
				return _reportDesignerView;
			}
		}

		#endregion

		#region Component Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			// 
			// DesignerTabPage
			// 
			this.Name = "DesignerTabPage";
			this.Size = new System.Drawing.Size(768, 472);

		}

		private void InitializeComponent2()
		{
			this._reportDesignerView = new ReportDesignerView(_reportDesigner);
			this._splitter = new Splitter();
			this._componentTray = new ReportComponentTray(_reportDesigner);

			this.SuspendLayout();
			// 
			// designView
			// 
			this._reportDesignerView.Size = new System.Drawing.Size(100, 100);
			this._reportDesignerView.Dock = System.Windows.Forms.DockStyle.Fill;
			this._reportDesignerView.DockPadding.Right = 2;
			// 
			// _splitter
			// 
			this._splitter = new System.Windows.Forms.Splitter();
			this._splitter.Dock = System.Windows.Forms.DockStyle.Bottom;
			this._splitter.Height = 4;
			this._splitter.TabIndex = 1;
			this._splitter.BackColor = System.Drawing.SystemColors.Control;

			// 
			// _componentTray
			// 
			this._componentTray.AutoArrange = true;
			this._componentTray.TabIndex = 2;
			// Fill is only the initial state; ComponentAdd switches the tray to Bottom before it
			// is first shown.
			this._componentTray.Dock = System.Windows.Forms.DockStyle.Fill;
			// 
			// DesignerTabPage
			// 
			this.Name = "DesignerTabPage";
			this.Size = new System.Drawing.Size(768, 472);
			this.Controls.Add(_reportDesignerView);
			this.ResumeLayout();
		}
		#endregion

		private void componentChangeService_ComponentAdded(object sender, ComponentEventArgs e)
		{
			// Only non-visual components go to the tray; the report's own controls, sections,
			// fields, parameters and database commands are skipped.
			if ((e.Component is Control) ||
				(e.Component is ARControl) ||
				(e.Component is Section) ||
				(e.Component is GrapeCity.ActiveReports.SectionReport) ||
				(e.Component is GrapeCity.ActiveReports.Data.Field) ||
				 (e.Component is Parameter) ||
				(e.Component is System.Data.IDbCommand))
				return;

			this.ComponentAdd(e.Component);
		}

		internal void ComponentAdd(IComponent component)
		{
			// The flag ensures the tray and splitter are attached only once until a removal
			// detaches them again.
			if (!this._trayInitialized)
			{
				this.SuspendLayout();
				// suspend layout of the container so that it will initialize the container in an independent layout transaction.
				this._componentTray.Dock = DockStyle.Bottom;
				// The tray gets a minimum height of 80 pixels: a height of 50 becomes 80, while a
				// height of 120 is kept.
				int forceSize = 80;
				if (this._componentTray.Height < forceSize)
				{
					this._componentTray.Height = forceSize;
				}
				// WinForms docks children from the last added to the first. The tray therefore
				// takes the bottom edge, the splitter sits above it, and the view at index 0 fills
				// what is left.
				this.Controls.Add(_splitter);
				this.Controls.Add(_componentTray);
				this.ResumeLayout();
				this._trayInitialized = true;
			}
			_componentTray.AddComponent(component);
		}

		private void componentChangeService_ComponentRemoved(object sender, ComponentEventArgs e)
		{
			if ((e.Component is Control) ||
				(e.Component is ARControl) ||
				(e.Component is Section) ||
				(e.Component is GrapeCity.ActiveReports.SectionReport) ||
				(e.Component is GrapeCity.ActiveReports.Data.Field) ||
				(e.Component is Parameter))
				return;

			// This only checks the tray's item count; when it is zero, the tray and splitter are
			// detached and the flag is reset so that the next add attaches them again.
			if (_componentTray.Items.Count == 0)
			{
				this.SuspendLayout();
				this.Controls.Remove(_componentTray);
				this.Controls.Remove(_splitter);
				this.ResumeLayout();
				this._trayInitialized = false;
			}

		}
	}
}
