using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design
{
	/// <summary>
	/// Represents ActiveReports Standard Designer.
	/// </summary>
	[LicenseProvider(typeof(DesignerLicenseProvider))]
	[ToolboxItem(true)]
	[global::System.Drawing.ToolboxBitmapAttribute(typeof(global::GrapeCity.ActiveReports.Design.Resources.CommonResources), "CommonResources.Designer.bmp")]
	[LocalizedDescription("Desc_Designer")]
	public partial class Designer : UserControl, IUIService, global::GrapeCity.ActiveReports.Design.ArDesigner.IARDesignerService
	{
		/// <summary>
		/// Occurs when active tab changed.
		/// </summary>
		[Browsable(false)]
		public event global::System.EventHandler ActiveTabChanged
		{
			// ActiveTabChanged has no backing field here; add and remove pass the handler straight
			// to _impl's event, so subscribers attach to _impl's event and are raised when _impl
			// raises it. Both accessors must forward to the same _impl event, or a handler added
			// here could never be removed.
			add { _impl.ActiveTabChanged+=value;}
			remove{_impl.ActiveTabChanged-=value;}
		}
		/// <summary>
		/// Occurs when the chart data source is clicked in the application.
		/// </summary>
		[LocalizedDescription("Desc_Designer_ChartDataSourceClicked")]
		public event global::System.EventHandler<ChartDataSourceClickedEventArgs> ChartDataSourceClicked;
		/// <summary>
		/// The right button of the mouse is clicked.
		/// </summary>
		[LocalizedDescription("Desc_Designer_ContextMenuOpen")]
		public event ContextMenuOpenEventHandler ContextMenuOpen;
		/// <summary>
		/// User clicked a data source button.
		/// </summary>
		[LocalizedDescription("Desc_Designer_DataSourceIconClick")]
		public event DataSourceIconClickEventHandler DataSourceIconClick;
		/// <summary>
		/// Occurs when the DataSourceIconClick event has been processed.
		/// </summary>
		[LocalizedDescription("Desc_Designer_DataSourceIconClicked")]
		public event DataSourceIconClickedEventHandler DataSourceIconClicked;
		/// <summary>
		/// Occurs when active page changes.
		/// </summary>
		[LocalizedDescription("Desc_Designer_DesignerTabChanged")]
		public event DesignerTabChangedEventHandler DesignerTabChanged;
		/// <summary>
		/// Occurs when the <see cref="P:GrapeCity.ActiveReports.Design.Designer.EditMode" /> value is going to be changed to true.
		/// </summary>
		[LocalizedDescription("Desc_Designer_EditModeEntering")]
		public event EditModeEnteringEventHandler EditModeEntering;
		/// <summary>
		/// Occurs when the <see cref="P:GrapeCity.ActiveReports.Design.Designer.EditMode" /> value is going to be changed to false.
		/// </summary>
		[LocalizedDescription("Desc_Designer_EditModeLeaving")]
		public event EditModeExitEventHandler EditModeExit;
		/// <summary>
		/// Occurs after changes are made to any of the report's layout.
		/// </summary>
		[LocalizedDescription("Desc_Designer_LayoutChanged")]
		public event LayoutChangedEventHandler LayoutChanged;
		/// <summary>
		/// Occurs before changes are made to any of the report's layout.
		/// </summary>
		[LocalizedDescription("Desc_Designer_LayoutChanging")]
		public event LayoutChangingEventHandler LayoutChanging;
		/// <summary>
		/// Occurs when datasource location is required.
		/// </summary>
		public event global::GrapeCity.ActiveReports.LocateDataSourceEventHandler LocateDataSource;
		/// <summary>
		/// Occurs when the credentials of datasource are required.
		/// </summary>
		public event global::GrapeCity.ActiveReports.LocateCredentialsEventHandler LocateCredentials;
		/// <summary>
		/// Occurs when the report is changed.
		/// </summary>
		public event global::System.EventHandler ReportChanged;
		/// <summary>
		/// Occurs when selection changed.
		/// </summary>
		[LocalizedDescription("Desc_Designer_SelectionChanged")]
		public event SelectionChangedEventHandler SelectionChanged;
		/// <summary>
		/// Occurs when the report name changed.
		/// </summary>
		[LocalizedDescription("Desc_Designer_ReportNameChanged")]
		public event global::System.EventHandler<ReportNameChangedEventArgs> ReportNameChanged;
		/// <summary>
		/// Occurs when the script changed.
		/// </summary>
		[LocalizedDescription("Desc_Designer_ScriptChanged")]
		public event ScriptChangedEventHandler ScriptChanged;
		/// <summary>
		/// Occurs when status message changed.
		/// </summary>
		[LocalizedDescription("Desc_Designer_StatusChanged")]
		public event StatusChangedEventHandler StatusChanged;
		/// <summary>
		/// Occurs when toolbox item changed.
		/// </summary>
		[LocalizedDescription("Desc_Designer_ToolboxItemChanged")]
		public event ToolboxItemChangedEventHandler ToolboxItemChanged;

		/// <summary>
		/// Gets the active tab.
		/// </summary>
		[Browsable(false)]
		public DesignerTab ActiveTab => _impl.ActiveTab;

		/// <summary>
		/// Gets or sets a value indicating whether the grid will be visible on the report's designer surface.
		/// </summary>
		[Category("Design")]
		[LocalizedDescription("Desc_Designer_DrawGrid")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool DrawGrid
		{
			// DrawGrid stores no state of its own. It reads and writes DesignerOptions.DrawGrid,
			// so setting it here and changing that option elsewhere act on the same value. Because
			// of DesignerSerializationVisibility.Hidden, the forms designer does not write the
			// value into the host form's generated code, so a value picked in the Properties
			// window is not kept after the form reloads; set it at run time instead.
			get { return DesignerOptions.DrawGrid; }
			set { DesignerOptions.DrawGrid = value; }
		}
	}
}
