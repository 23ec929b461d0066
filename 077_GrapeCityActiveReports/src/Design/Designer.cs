using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Configuration.Provider;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Runtime.Versioning;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Toolbar;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.Win;
using GrapeCity.ActiveReports.Tools;
using GrapeCity.Viewer.Common.Model;
using System.Linq;
using Container = System.ComponentModel.Container;

namespace GrapeCity.ActiveReports.Design
{
	/// <summary>
	/// Designer control that lets the user edit a Page Report definition (.rdlx).
	/// </summary>
	[LicenseProvider(typeof(Viewer.Win.Internal.DesignerLicenseProvider))]
	[ToolboxItem(true)]
	[ToolboxBitmap(typeof(CommonResources), "CommonResources.Designer.bmp")]
	[DescriptionResource("Desc_Designer")]
	public partial class Designer : UserControl, IUIService, IARDesignerService
	{
		private const string EnableSampleReportOptionForReportWizardKey = "EnableSampleReportsForReportWizard";

		/// <summary>
		/// Occurs when <see cref="ActiveTab" /> changes.
		/// </summary>
		[Browsable(false)]
		public event EventHandler ActiveTabChanged
		{
			// Subscriptions are stored on _impl, not on this control, so _impl must already exist
			// when a handler is added or removed. ActiveTab reads from the same object.
			add { _impl.ActiveTabChanged += value; }
			remove { _impl.ActiveTabChanged -= value; }
		}

		[DescriptionResource("Desc_Designer_ChartDataSourceClicked")]
		public event EventHandler<ChartDataSourceClickedEventArgs> ChartDataSourceClicked;

		/// <summary>
		/// Occurs when a context menu is about to show.
		/// </summary>
		[DescriptionResource("Desc_Designer_ContextMenuOpen")]
		public event ContextMenuOpenEventHandler ContextMenuOpen;

		/// <summary>
		/// Occurs when process of changing Data Source for data region or data visualization is started
		/// </summary>
		[DescriptionResource("Desc_Designer_DataSourceIconClick")]
		public event DataSourceIconClickEventHandler DataSourceIconClick;

		/// <summary>
		/// Throws after process of changing Data Source for data region or data visualization is ended
		/// </summary>
		[DescriptionResource("Desc_Designer_DataSourceIconClicked")]
		public event DataSourceIconClickedEventHandler DataSourceIconClicked;

		/// <summary>
		/// Occurs when the tab is about to switch.
		/// </summary>
		[DescriptionResource("Desc_Designer_DesignerTabChanged")]
		public event DesignerTabChangedEventHandler DesignerTabChanged;

		/// <summary>
		/// Occurs when entering the edit mode.
		/// </summary>
		[DescriptionResource("Desc_Designer_EditModeEntering")]
		public event EditModeEnteringEventHandler EditModeEntering;

		/// <summary>
		/// Occurs when leaving the edit mode.
		/// </summary>
		[DescriptionResource("Desc_Designer_EditModeLeaving")]
		public event EditModeExitEventHandler EditModeExit;

		/// <summary>
		/// Occurs when the layout has been changed.
		/// </summary>
		[DescriptionResource("Desc_Designer_LayoutChanged")]
		public event LayoutChangedEventHandler LayoutChanged;

		/// <summary>
		/// Occurs before making a change to a layout member.
		/// </summary>
		[DescriptionResource("Desc_Designer_LayoutChanging")]
		public event LayoutChangingEventHandler LayoutChanging;

		/// <summary>
		/// Occurs when the datasource will be used but not defined in the report. You can locate this database and provide it to designer.
		/// </summary>
		public event LocateDataSourceEventHandler LocateDataSource;

		/// <summary>
		/// Occurs when there is no credential information for the data source specified in report.
		/// You can add the credential information yourself through this event.
		/// </summary>
		public event LocateCredentialsEventHandler LocateCredentials;

		/// <summary>
		/// Occurs when the content of the report has changed.
		/// </summary>
		public event EventHandler ReportChanged;

		/// <summary>
		/// Occurs when a selection has changed.
		/// </summary>
		[DescriptionResource("Desc_Designer_SelectionChanged")]
		public event SelectionChangedEventHandler SelectionChanged;

		/// <summary>
		/// Occurs when the <see cref="Report.Name" /> has changed.
		/// </summary>
		[DescriptionResource("Desc_Designer_ReportNameChanged")]
		public event EventHandler<ReportNameChangedEventArgs> ReportNameChanged;

		/// <summary>
		/// Occurs when the user selects the PageReportScript node of the PageReport or edit modes.
		/// </summary>
		[DescriptionResource("Desc_Designer_ScriptChanged")]
		public event ScriptChangedEventHandler ScriptChanged;

		/// <summary>
		/// Occurs when the message displayed on the status bar has changed.
		/// </summary>
		[DescriptionResource("Desc_Designer_StatusChanged")]
		public event StatusChangedEventHandler StatusChanged;

		/// <summary>
		/// Occurs when another item in the Toolbox is called for.
		/// </summary>
		[DescriptionResource("Desc_Designer_ToolboxItemChanged")]
		public event ToolboxItemChangedEventHandler ToolboxItemChanged;

		private ColorTheme _colorTheme;

		private PropertyGrid _propertyGrid;
		private IToolboxService _toolboxService;
		private bool _enablePreview;
		private bool _enableScripting;
		private bool _areReportTabsVisible;
		private bool _areReportTabsPanelVisible;
		private HashSet<string> _resolvedCredentials;
		private DisposableList _hostDisposables;
		private bool _destroySection;
		private EventHandler pageReportDesignerAllowedActionsChangedHandler;

		/// <summary>
		/// The readonly fields can be assigned only in their declaration or in a constructor, so
		/// each instance keeps the same objects for its whole lifetime.
		/// </summary>
		private readonly CommandStateTracker _commandsStatus;
		private DesignerLoader _loader;
		private Selection _selection;
		private DesignerHost2 _host;
		private readonly ServiceContainer _hostingServiceContainer;
		private object _toolBoxItem;
		private ToolStripHandler _toolStripHandler;
		private IReportDesignerView _impl;
		private ResourceLocator _resourceLocator;
		private IFontResolver _fontResolver;
		/// <summary>
		/// Nullable, so "not set" is kept apart from an explicit false.
		/// </summary>
		bool? _launchDataSourceWizard = null;
		private ScrollingMode _scrollingMode;
		private ToolPanelButton _toolpanel;
		private PageReportDesignerActions _pageReportDesignerAllowedActions;
		/// <summary>
		/// These fields are static, so one configurator is shared by every Designer instance in the
		/// application domain.
		/// </summary>
		private static IReportTypeProvider _reportTypesConfigurator;
		private static IAutoInvokeSettings _autoInvokeDataRegionWizardConfigurator;
		private EventHandler designerHostUnloadHandler;
		private EventHandler reportTypeChangedHandler;
		private readonly Container components;

		/// <summary>
		/// Gets the active tab of the designer.
		/// </summary>
		[Browsable(false)]
		public DesignerTab ActiveTab => _impl.ActiveTab;

		/// <summary>
		/// Gets or sets the directory that contains the report parts information.
		/// </summary>
		[DescriptionResource("Desc_Designer_ShowDataSourceIcon")]
		public string ReportPartsDirectory { get; set; }

		/// <summary>
		/// Gets a value indicating whether the view is grid mode.
		/// </summary>
		/// <value><c>true</c> if grid mode; otherwise, <c>false</c>.</value>
		[Category("Design")]
		[DescriptionResource("Desc_Designer_DrawGrid")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool DrawGrid
		{
			// DrawGrid and GridMode keep no state of their own and pass through to DesignSettings.
			// They are marked Hidden, so values set at design time are not written into the form's
			// generated code and must be set at run time.
			get => DesignSettings.DrawGrid;
			set => DesignSettings.DrawGrid = value;
		}

		/// <summary>
		/// Gets or sets a <see cref="GridMode" /> value.  
		/// </summary>
        [Category("Design")]
        [DescriptionResource("Desc_Designer_GridMode")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public GridMode GridMode
		{
			get { return DesignSettings.GridMode; }
			set { DesignSettings.GridMode = value; }
		}
		
		/// <summary>
		/// Gets or sets the font resolver to use when searching for fonts.
		/// </summary>
		[DescriptionResource("Desc_Designer_FontResolver")]
		[DefaultValue(null)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public IFontResolver FontResolver
		{
			// The getter prefers a value set on this control and falls back to the one held by
			// _impl. The setter writes the same value to both, so the two stay in step. Setting
			// null clears the local copy, and reads then return whatever _impl reports.
			get => _fontResolver ?? _impl.FontResolver;
			set => _fontResolver = _impl.FontResolver = value;
		}

		/// <summary>
		/// Gets or sets the <see cref="PageReportDesignerActions" />.
		/// </summary>
		[DescriptionResource("Desc_Designer_PageReportDesignerActions")]
		[Editor(typeof(Win.FlagEnumUiEditor), typeof(UITypeEditor))]
		[DefaultValue(PageReportDesignerActions.All)]
		[Category("Design")]
		public PageReportDesignerActions PageReportDesignerActions
		{
			get => _pageReportDesignerAllowedActions;
			// The setter goes through SetPageReportDesignerActions rather than assigning the
			// backing field, so whatever that method applies also runs on every assignment. The
			// getter returns the stored value unchanged.
			set => SetPageReportDesignerActions(value);
		}

		/// <summary>
		/// Gets or set the <see cref="PropertyGrid" />.
		/// </summary>
		[DescriptionResource("Desc_Designer_PropertyGrid")]
		[Category("Design")]
		public PropertyGrid PropertyGrid
		{
			get { return _propertyGrid; }
			// PropertyGrid, Toolbox, ScrollingMode and ToolPanel all route writes through Set*
			// methods. Assigning the backing fields directly would skip those methods.
			set { SetPropertyGrid(value); }
		}

		/// <summary>
		/// Gets or sets the resource locator to use when serializing the pageReport.
		/// </summary>
		[DescriptionResource("Desc_Designer_ResourceLocator")]
		[DefaultValue(null)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ResourceLocator ResourceLocator
		{
			// Same pattern as FontResolver: a locally set locator wins, otherwise _impl's locator
			// is returned. Assigning updates both, so serialization done through _impl sees the
			// same locator.
			get => _resourceLocator ?? _impl.ResourceLocator;
			set => _resourceLocator = _impl.ResourceLocator = value;
		}

		/// <summary>
		/// Gets or sets the option that defines when the scroll bars appear.
		/// </summary>
		[DefaultValue(ScrollingMode.Continuous)]
		[DescriptionResource("Desc_Designer_ScrollingMode")]
		public ScrollingMode ScrollingMode
		{
			get => _scrollingMode;
			set => SetScrollingMode(value);
		}

		/// <summary>
		/// Gets the Selection of the designer.
		/// </summary>
		[Browsable(false)]
		[DescriptionResource("Desc_Designer_Selection")]
		public Selection Selection => _selection;

		private ILockableControls _designerSettings;

		/// <summary>
		/// Gets or sets the visibility of the available datasource in report icon on the data regions.
		/// </summary>
		[Category("Design")]
		[DescriptionResource("Desc_Designer_ShowDataSourceIcon")]
		public bool ShowDataSourceIcon
		{
			get => _designerSettings.ShowDataSourceIcon;
			// Reads come straight from _designerSettings, while writes go through
			// SetDataSourceIconVisibility, so both sides must keep using the same settings object.
			set => SetDataSourceIconVisibility(value);
		}

		/// <summary>
		/// Gets or sets the toolbox service of the designer.
		/// </summary>
		[Browsable(false)]
		[DescriptionResource("Desc_Designer_Toolbox")]
		public IToolboxService Toolbox
		{
			get => _toolboxService;
			set => SetToolbox(value);
		}

		/// <summary>
		/// Gets or sets the button for toggling the tool panel.
		/// </summary>
		[DescriptionResource("Desc_Designer_ToolPanel")]
		[Editor(typeof(Win.FlagEnumUiEditor), typeof(UITypeEditor))]
		[DefaultValue(ToolPanelButton.All)]
		[Category("Design")]
		public ToolPanelButton ToolPanel
		{
			get => _toolpanel;
			set => SetToolPanelButtons(value);
		}

		/// <summary>
		/// Gets the UndoManager of the designer.
		/// </summary>
		[Browsable(false)]
		[DescriptionResource("Desc_Designer_UndoManager")]
		public UndoManager UndoManager => _impl.UndoManager;

		private bool _isEditorPane;
		private Panel _evalBannerPanel;
		private bool _isDestroying;

		private EventHandler toolPanelChangedHandler;
		private EventHandler extraHandlerFour;

		private License _license;
		private Dictionary<string, object> _styles;

		/// <summary>
		/// Runs once per application domain, before the first instance is created or any static
		/// member is used. The resource injection therefore happens before any constructor code
		/// runs.
		/// </summary>
		static Designer()
		{
			EmbeddedResourceManager.InjectTo(typeof(CommonResources));
			// The assemblies that the [Designer], [Editor] and [TypeConverter] strings name (SOLDENIX.ActiveReports.Design.Win,
			// Chart.Win, Serializer ...) are built into this one library, so their names resolve to it.
			AppDomain.CurrentDomain.AssemblyResolve += (sender, e) => e.Name.StartsWith("SOLDENIX.ActiveReports.", StringComparison.Ordinal) ? typeof(Designer).Assembly : null;
		}
	}
}
