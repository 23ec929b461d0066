#pragma warning disable
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.Win;

namespace GrapeCity.ActiveReports.Design
{
	using GrapeCity.ActiveReports;

	using GrapeCity.ActiveReports.Design.Win.Internal;

	using System;
	using System.ComponentModel;
	using System.ComponentModel.Design;
	using System.Drawing;
	using System.Drawing.Design;
	using System.IO.Compression;
	using System.Linq;
	using System.Windows.Forms;
	using System.Windows.Forms.Design;

	using Ar = GrapeCity.ActiveReports;
	using Control = System.Windows.Forms.Control;

	/// <include file='../global-doc-comments.xml' path='doc/members[@name="ActiveReports4Assemblies.Designer"]/*' />
	[LicenseProvider(typeof(ActiveReportsLicenseProvider))]
	[ToolboxItem(true)]
	[ToolboxBitmap(typeof(Resources.CommonResources), "CommonResources.Designer.bmp")]
	[LocalizedDescription("Desc_Designer")]
	public partial class Designer : System.Windows.Forms.UserControl, IUIService, IARDesignerService
	{
		/// <summary>
		/// This event occurs after the designer changed active tab.
		/// </summary>
		[Browsable(false)]
		public event EventHandler ActiveTabChanged
		{
			// Handlers are forwarded to the inner implementation rather than stored here, so the
			// implementation raises this event directly and the sender seen by subscribers is
			// whatever it passes.
			add
			{
				_impl.ActiveTabChanged += value;
			}

			remove
			{
				// Removal must reach the same inner implementation the handler was added to,
				// otherwise the handler stays attached.
				_impl.ActiveTabChanged -= value;
			}
		}

		/// <summary>
		/// This event occurs after clicking the data source button in the chart wizard.
		/// </summary>
		[LocalizedDescription("Desc_Designer_ChartDataSourceClicked")]
		public event EventHandler<ChartDataSourceClickedEventArgs> ChartDataSourceClicked;

		/// <summary>
		/// This event occurs after the context menu open.
		/// </summary>
		[LocalizedDescription("Desc_Designer_ContextMenuOpen")]
		public event ContextMenuOpenEventHandler ContextMenuOpen;

		/// <summary>
		/// This event occurs when the icon in a data source node is clicked.
		/// </summary>
		[LocalizedDescription("Desc_Designer_DataSourceIconClick")]
		public event DataSourceIconClickEventHandler DataSourceIconClick;

		/// <summary>
		/// This event occurs after clicking an icon in a data source node.
		/// </summary>
		[LocalizedDescription("Desc_Designer_DataSourceIconClicked")]
		public event DataSourceIconClickedEventHandler DataSourceIconClicked;

		/// <summary>
		/// This event occurs after a designer tab changed.
		/// </summary>
		[LocalizedDescription("Desc_Designer_DesignerTabChanged")]
		public event DesignerTabChangedEventHandler DesignerTabChanged;

		/// <summary>
		/// This event occurs when entering edit mode.
		/// </summary>
		[LocalizedDescription("Desc_Designer_EditModeEntering")]
		public event EditModeEnteringEventHandler EditModeEntering;

		/// <summary>
		/// This event occurs after exiting edit mode.
		/// </summary>
		[LocalizedDescription("Desc_Designer_EditModeLeaving")]
		public event EditModeExitEventHandler EditModeExit;

		/// <summary>
		/// This event occurs after the layout changed.
		/// </summary>
		[LocalizedDescription("Desc_Designer_LayoutChanged")]
		public event LayoutChangedEventHandler LayoutChanged;

		/// <summary>
		/// This event occurs before the layout changes.
		/// </summary>
		[LocalizedDescription("Desc_Designer_LayoutChanging")]
		public event LayoutChangingEventHandler LayoutChanging;

		/// <summary>
		/// Raised when a data source is located.
		/// </summary>
		public event LocateDataSourceEventHandler LocateDataSource;

		/// <summary>
		/// Raised when the designer needs credentials from the host; handlers are expected to
		/// supply them through the event arguments.
		/// </summary>
		public event LocateCredentialsEventHandler LocateCredentials;


		/// <summary>
		/// This event occurs after the report changed.
		/// </summary>
		public event EventHandler ReportChanged;

		/// <summary>
		/// This event occurs after the component selection changed.
		/// </summary>
		[LocalizedDescription("Desc_Designer_SelectionChanged")]
		public event SelectionChangedEventHandler SelectionChanged;

		/// <summary>
		/// This event occurs after the script changed.
		/// </summary>
		[LocalizedDescription("Desc_Designer_ScriptChanged")]
		public event ScriptChangedEventHandler ScriptChanged;

		/// <summary>
		/// This event occurs after StatusBar was changed.
		/// </summary>
		[LocalizedDescription("Desc_Designer_StatusChanged")]
		public event StatusChangedEventHandler StatusChanged;
		/// <summary>
		/// This event occurs after the toolbox item was changed.
		/// </summary>
		[LocalizedDescription("Desc_Designer_ToolboxItemChanged")]
		public event ToolboxItemChangedEventHandler ToolboxItemChanged;

		/// <include file='../global-doc-comments.xml' path='doc/members[@name="ActiveReports4Assemblies.Designer.ActiveTab"]/*' />
		[Browsable(false)]
		public DesignerTab ActiveTab
		{
			get
			{
				// Read-only here; the active tab can only be changed through the inner
				// implementation, and ActiveTabChanged reports that change.
				return _impl.ActiveTab;
			}
		}

		/// <summary>
		/// Gets or sets whether it draws grid in containers while designing.
		/// </summary>
		[Category("Design")]
		[LocalizedDescription("Desc_Designer_DrawGrid")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool DrawGrid
		{
			// Reads the shared design settings, so the value reflects changes made elsewhere
			// through DesignSettings as well as through this property.
			get => DesignSettings.DrawGrid;
			// Not serialized by the forms designer because the value lives in DesignSettings
			// rather than in this control.
			set => DesignSettings.DrawGrid = value;
		}

		/// <summary>
		/// Gets or sets how to draw grid while designing.
		/// </summary>
		[Category("Design")]
		[LocalizedDescription("Desc_Designer_GridMode")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public GridMode GridMode
		{
			// Same storage rule as DrawGrid: the value belongs to DesignSettings and is hidden
			// from designer serialization.
			get => DesignSettings.GridMode;
			set => DesignSettings.GridMode = value;
		}

		/// <summary>
		/// Gets or sets the font resolver.
		/// </summary>
		[LocalizedDescription("Desc_Designer_FontResolver")]
		[DefaultValue(null)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public IFontResolver FontResolver
		{
			// An explicitly set resolver takes precedence; while none has been set this falls back
			// to whatever the inner implementation reports.
			get => _fontResolver ?? _impl.FontResolver;
			// Stores the value in both places so the getter and the inner implementation agree;
			// assigning null clears the local override and the getter then defers to the
			// implementation again.
			set => _fontResolver = _impl.FontResolver = value;
		}

		/// <summary>
		/// Gets or sets what to allow in design.
		/// </summary>
		[Category("Design")]
		[LocalizedDescription("Desc_Designer_PageReportDesignerActions")]
		[DefaultValue(PageReportDesignerActions.All)]
		[Editor(typeof(FlagEnumUiEditor), typeof(UITypeEditor))]
		public PageReportDesignerActions PageReportDesignerActions
		{
			// Returns the last value stored by SetPageReportDesignerActions; the declared default
			// is All.
			get => _pageReportDesignerAllowedActions;
			// Routed through a setter method rather than assigned directly, so any side effects of
			// changing the allowed actions happen on every assignment.
			set => SetPageReportDesignerActions(value);
		}

		/// <summary>
		/// Sets the <see cref="PropertyGrid">PropertyGrid control</see> to associate with the designer.
		/// </summary>
		[Category("Design")]
		[LocalizedDescription("Desc_Designer_PropertyGrid")]
		public PropertyGrid PropertyGrid
		{
			// Returns the grid most recently passed to SetPropertyGrid, which may be null.
			get => _propertyGrid;
			// Assignment goes through SetPropertyGrid so the designer can link the grid to its
			// selection instead of only storing the reference.
			set => SetPropertyGrid(value);
		}
	}
}
