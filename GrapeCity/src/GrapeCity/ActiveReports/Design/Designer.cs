/*
 * Exposes a report designer control's public surface: design-time properties, events and a static
 * initializer. Most properties hold no state of their own. They forward to GridSettings2,
 * _designerSettings or the inner host _impl, or send writes through Set methods. FontResolver and
 * ResourceLocator keep a local copy that wins over the host's value on read. Events keep their
 * handlers in private delegate fields that change through compare-and-swap loops, except
 * ActiveTabChanged, which subscribes directly on _impl. Any member that reaches _impl or
 * _designerSettings needs that object assigned first.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Drawing.Design;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win;
using GrapeCity.ActiveReports.Toolbar;
using GrapeCity.ActiveReports.Tools;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design;

[LicenseProvider(typeof(DesignerLicense))]
[ToolboxItem(true)]
[ToolboxBitmap(typeof(CommonResources), "CommonResources.Designer.bmp")]
[LocalizedDescriptionAttribute2("Desc_Designer")]
public partial class Designer : UserControl, IUIService, IARDesignerService
{
	/// <summary>
	/// Each delegate field down to toolboxItemChanged backs the public event of matching name
	/// further down. A field is null while no handler is attached, and it is replaced rather than
	/// mutated because delegates are immutable.
	/// </summary>
	private EventHandler<ChartDataSourceClickedEventArgs> chartDataSourceClicked;

	private ContextMenuOpenEventHandler contextMenuOpen;

	private DataSourceIconClickEventHandler dataSourceIconClick;

	private DataSourceIconClickedEventHandler dataSourceIconClicked;

	private DesignerTabChangedEventHandler designerTabChanged;

	private EditModeEnteringEventHandler editModeEntering;

	private EditModeExitEventHandler editModeExit;

	private LayoutChangedEventHandler layoutChanged;

	private LayoutChangingEventHandler layoutChanging;

	/// <summary>
	/// Backs the LocateDataSource event despite the Handler suffix; locateCredentialsHandler below
	/// backs LocateCredentials the same way.
	/// </summary>
	private LocateDataSourceEventHandler locateDataSourceHandler;

	private LocateCredentialsEventHandler locateCredentialsHandler;

	private EventHandler reportChanged;

	private SelectionChangedEventHandler selectionChanged;

	private ScriptChangedEventHandler scriptChanged;

	private StatusChangedEventHandler statusChanged;

	private ToolboxItemChangedEventHandler toolboxItemChanged;

	private ColorTheme _colorTheme;

	private PropertyGrid _propertyGrid;

	private IToolboxService _toolboxService;

	/// <summary>
	/// Readonly, so the reference can be set only in a field initializer or an instance constructor
	/// and then stays fixed for the control's lifetime.
	/// </summary>
	private readonly CommandStateTracker _commandsStatus;

	private DesignerLoader _loader;

	private Selection _selection;

	private DesignerHost2 _host;

	/// <summary>
	/// Also readonly: the container instance cannot be swapped after construction, though services
	/// can still be added to it or removed from it.
	/// </summary>
	private readonly ServiceContainer _hostingServiceContainer;

	private object _toolBoxItem;

	private ToolStripHandler _toolStripHandler;

	/// <summary>
	/// Inner host that ActiveTab, UndoManager, ActiveTabChanged and the fallbacks of FontResolver
	/// and ResourceLocator all use with no null check, so those members throw
	/// NullReferenceException while it is unset.
	/// </summary>
	private IReportDesignerHost _impl;

	/// <summary>
	/// Local resource locator. When it is non-null, the ResourceLocator getter returns it ahead of
	/// _impl.ResourceLocator.
	/// </summary>
	private ResourceLocator _resourceLocator;

	/// <summary>
	/// Local font resolver. While it is null, the FontResolver getter returns _impl.FontResolver
	/// instead.
	/// </summary>
	private IFontResolver _fontResolver;

	private bool? _launchDataSourceWizard;

	private ScrollingMode _scrollingMode;

	/// <summary>
	/// Static, so one provider is shared by every Designer instance rather than held per control.
	/// </summary>
	private static IReportTypeProvider _reportTypesConfigurator;

	/// <summary>
	/// Backs the internal DesignerHostUnload event.
	/// </summary>
	private EventHandler designerHostUnloadHandler;

	private EventHandler activeEngineSwitched;

	private readonly Container components;

	/// <summary>
	/// The ShowDataSourceIcon getter reads this object directly, without a null check.
	/// </summary>
	private IDesignSurfaceOptions _designerSettings;

	private bool _isEditorPane;

	private Panel _evalBannerPanel;

	private bool _isDestroying;

	private EventHandler closingHandler;

	private EventHandler activatedHandler;

	private License _license;

	private Dictionary<string, object> _styles;

	/// <summary>
	/// Returned as-is by the ToolPanel getter, whose setter calls SetToolPanelButtons instead of
	/// writing here.
	/// </summary>
	private ToolPanelButton _toolpanel;

	/// <summary>
	/// Returned unchanged by the PageReportDesignerActions getter. The property's setter does not
	/// write this field directly but calls SetPageReportDesignerActions.
	/// </summary>
	private PageReportDesignerActions _pageReportDesignerAllowedActions;

	/// <summary>
	/// Read from _impl on every access rather than cached, so it follows tab switches made inside
	/// the host. Browsable(false) keeps it out of the property grid.
	/// </summary>
	[Browsable(false)]
	public DesignerTab ActiveTab => _impl.ActiveTab;

	/// <summary>
	/// Stores nothing in this control: both accessors go straight to GridSettings2, so the value is
	/// whatever that object holds. Hidden serialization keeps the Windows Forms designer from
	/// writing it into generated initialization code.
	/// </summary>
	[Category("Design")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[LocalizedDescriptionAttribute2("Desc_Designer_DrawGrid")]
	public bool DrawGrid
	{
		get
		{
			return GridSettings2.DrawGrid;
		}
		set
		{
			GridSettings2.DrawGrid = value;
		}
	}

	/// <summary>
	/// Forwards to GridSettings2 like DrawGrid and is likewise left out of generated code.
	/// </summary>
	[Category("Design")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[LocalizedDescriptionAttribute2("Desc_Designer_GridMode")]
	public GridMode GridMode
	{
		get
		{
			return GridSettings2.GridMode;
		}
		set
		{
			GridSettings2.GridMode = value;
		}
	}

	/// <summary>
	/// Worked example: after FontResolver = r, both the field and _impl.FontResolver hold r, and
	/// the getter returns r. After FontResolver = null, the field is null again, so the getter
	/// falls back to reading _impl.FontResolver.
	/// </summary>
	[LocalizedDescriptionAttribute2("Desc_Designer_FontResolver")]
	[DefaultValue(null)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public IFontResolver FontResolver
	{
		get
		{
			// ?? returns the host's resolver only when the local one is null. A non-null local
			// value hides whatever the host holds, even if the host's resolver is later changed
			// directly on _impl.
			return _fontResolver ?? _impl.FontResolver;
		}
		set
		{
			// Chained assignment: _impl.FontResolver receives value first, then _fontResolver
			// receives that same value. If the host setter throws, the field keeps its old value.
			_fontResolver = (_impl.FontResolver = value);
		}
	}

	/// <summary>
	/// DefaultValue(All) tells serializers and the property grid that All is the baseline, so only
	/// other combinations are persisted or shown as changed. The attribute does not initialize the
	/// field. FlagEnumUiEditor lets a user combine several flags in the grid.
	/// </summary>
	[LocalizedDescriptionAttribute2("Desc_Designer_PageReportDesignerActions")]
	[Editor(typeof(FlagEnumUiEditor), typeof(UITypeEditor))]
	[DefaultValue(PageReportDesignerActions.All)]
	[Category("Design")]
	public PageReportDesignerActions PageReportDesignerActions
	{
		get
		{
			return _pageReportDesignerAllowedActions;
		}
		set
		{
			// Goes through SetPageReportDesignerActions instead of assigning
			// _pageReportDesignerAllowedActions. The getter shows the new flags only once that
			// method has stored them in the field.
			SetPageReportDesignerActions(value);
		}
	}

	/// <summary>
	/// Unlike most properties here it is not marked Hidden, so the Windows Forms designer can
	/// persist the assigned grid reference. Assignment goes through SetPropertyGrid rather than
	/// setting _propertyGrid directly.
	/// </summary>
	[LocalizedDescriptionAttribute2("Desc_Designer_PropertyGrid")]
	[Category("Design")]
	public PropertyGrid PropertyGrid
	{
		get
		{
			return _propertyGrid;
		}
		set
		{
			SetPropertyGrid(value);
		}
	}

	/// <summary>
	/// Mirrors FontResolver: the local copy wins on read, and a write sets _impl.ResourceLocator
	/// and then the field to the same value.
	/// </summary>
	[LocalizedDescriptionAttribute2("Desc_Designer_ResourceLocator")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[DefaultValue(null)]
	public ResourceLocator ResourceLocator
	{
		get
		{
			// Falls back to the host's locator only while no local one has been assigned.
			return _resourceLocator ?? _impl.ResourceLocator;
		}
		set
		{
			_resourceLocator = (_impl.ResourceLocator = value);
		}
	}

	/// <summary>
	/// Plain auto-property. The value is stored exactly as given, including null, and setting it
	/// triggers nothing else in these members.
	/// </summary>
	[LocalizedDescriptionAttribute2("Desc_Designer_ShowDataSourceIcon")]
	public string ReportPartsDirectory { get; set; }

	/// <summary>
	/// As with PageReportDesignerActions, the attribute does not set _scrollingMode. Writes go
	/// through SetScrollingMode and reads return the field.
	/// </summary>
	[LocalizedDescriptionAttribute2("Desc_Designer_ScrollingMode")]
	[DefaultValue(ScrollingMode.Continuous)]
	public ScrollingMode ScrollingMode
	{
		get
		{
			return _scrollingMode;
		}
		set
		{
			SetScrollingMode(value);
		}
	}

	/// <summary>
	/// Returns the stored Selection object directly, without going through _impl.
	/// </summary>
	[Browsable(false)]
	[LocalizedDescriptionAttribute2("Desc_Designer_Selection")]
	public Selection Selection => _selection;

	/// <summary>
	/// Reads and writes take different paths. The getter reads _designerSettings.ShowDataSourceIcon
	/// while the setter calls SetDataSourceIconVisibility, so a value read back after a write
	/// reflects whatever that method leaves in _designerSettings.
	/// </summary>
	[LocalizedDescriptionAttribute2("Desc_Designer_ShowDataSourceIcon")]
	[Category("Design")]
	public bool ShowDataSourceIcon
	{
		get
		{
			return _designerSettings.ShowDataSourceIcon;
		}
		set
		{
			SetDataSourceIconVisibility(value);
		}
	}

	/// <summary>
	/// Reads return the stored service and writes go through SetToolbox. Browsable(false) hides it
	/// from the property grid.
	/// </summary>
	[Browsable(false)]
	[LocalizedDescriptionAttribute2("Desc_Designer_Toolbox")]
	public IToolboxService Toolbox
	{
		get
		{
			return _toolboxService;
		}
		set
		{
			SetToolbox(value);
		}
	}

	/// <summary>
	/// A flags combination edited with FlagEnumUiEditor. All is the serialization baseline, and
	/// writes are handed to SetToolPanelButtons.
	/// </summary>
	[LocalizedDescriptionAttribute2("Desc_Designer_ToolPanel")]
	[Editor(typeof(FlagEnumUiEditor), typeof(UITypeEditor))]
	[DefaultValue(ToolPanelButton.All)]
	[Category("Design")]
	public ToolPanelButton ToolPanel
	{
		get
		{
			return _toolpanel;
		}
		set
		{
			SetToolPanelButtons(value);
		}
	}

	/// <summary>
	/// Owned by _impl and fetched on each access, so callers get the host's current undo manager
	/// rather than a copy held here.
	/// </summary>
	[LocalizedDescriptionAttribute2("Desc_Designer_UndoManager")]
	[Browsable(false)]
	public UndoManager UndoManager => _impl.UndoManager;

	/// <summary>
	/// Subscriptions pass straight to _impl.ActiveTabChanged, so the handlers live on the host and
	/// this control keeps no delegate field for this event. Removing a handler that was never added
	/// is passed on as well.
	/// </summary>
	[Browsable(false)]
	public event EventHandler ActiveTabChanged
	{
		add
		{
			_impl.ActiveTabChanged += value;
		}
		remove
		{
			_impl.ActiveTabChanged -= value;
		}
	}

	/// <summary>
	/// Custom accessors keep the handler list in chartDataSourceClicked and update it without
	/// locks. Every event below except ActiveTabChanged repeats this same pattern on its own
	/// backing field.
	/// </summary>
	[LocalizedDescriptionAttribute2("Desc_Designer_ChartDataSourceClicked")]
	public event EventHandler<ChartDataSourceClickedEventArgs> ChartDataSourceClicked
	{
		add
		{
			// Snapshot of the current list. Because delegates are immutable, the snapshot cannot
			// change under this thread even if the field does.
			EventHandler<ChartDataSourceClickedEventArgs> eventHandler = this.chartDataSourceClicked;
			EventHandler<ChartDataSourceClickedEventArgs> eventHandler2;
			// Retry loop: build a new list from the snapshot and publish it only if no other
			// thread replaced the field meanwhile. Example: threads adding A and B both start from
			// null. A's exchange succeeds, B's returns A, and B then rebuilds A+B and succeeds on
			// the next pass, so neither handler is lost.
			do
			{
				eventHandler2 = eventHandler;
				// Combine appends value to the end of the invocation list. Combining with null
				// yields the other operand, so the first subscriber becomes the list itself, and
				// adding the same handler twice makes it run twice.
				EventHandler<ChartDataSourceClickedEventArgs> value2 = (EventHandler<ChartDataSourceClickedEventArgs>)Delegate.Combine(eventHandler2, value);
				// CompareExchange writes value2 only when the field still equals eventHandler2. It
				// always returns the value it found, which the loop condition compares by
				// reference to decide whether to retry.
				eventHandler = Interlocked.CompareExchange(ref this.chartDataSourceClicked, value2, eventHandler2);
			}
			while ((object)eventHandler != eventHandler2);
		}
		// Removal uses the same retry loop, with Delegate.Remove in place of Combine.
		remove
		{
			EventHandler<ChartDataSourceClickedEventArgs> eventHandler = this.chartDataSourceClicked;
			EventHandler<ChartDataSourceClickedEventArgs> eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				// Remove drops only the last occurrence of value, and an absent value leaves the
				// list unchanged. Removing the only handler yields null, so the event goes back to
				// having no subscribers.
				EventHandler<ChartDataSourceClickedEventArgs> value2 = (EventHandler<ChartDataSourceClickedEventArgs>)Delegate.Remove(eventHandler2, value);
				eventHandler = Interlocked.CompareExchange(ref this.chartDataSourceClicked, value2, eventHandler2);
			}
			while ((object)eventHandler != eventHandler2);
		}
	}

	/// <summary>
	/// Same lock-free add and remove as ChartDataSourceClicked, stored in contextMenuOpen.
	/// </summary>
	[LocalizedDescriptionAttribute2("Desc_Designer_ContextMenuOpen")]
	public event ContextMenuOpenEventHandler ContextMenuOpen
	{
		add
		{
			ContextMenuOpenEventHandler contextMenuOpenEventHandler = contextMenuOpen;
			ContextMenuOpenEventHandler contextMenuOpenEventHandler2;
			do
			{
				contextMenuOpenEventHandler2 = contextMenuOpenEventHandler;
				ContextMenuOpenEventHandler value2 = (ContextMenuOpenEventHandler)Delegate.Combine(contextMenuOpenEventHandler2, value);
				contextMenuOpenEventHandler = Interlocked.CompareExchange(ref contextMenuOpen, value2, contextMenuOpenEventHandler2);
			}
			while ((object)contextMenuOpenEventHandler != contextMenuOpenEventHandler2);
		}
		remove
		{
			ContextMenuOpenEventHandler contextMenuOpenEventHandler = contextMenuOpen;
			ContextMenuOpenEventHandler contextMenuOpenEventHandler2;
			do
			{
				contextMenuOpenEventHandler2 = contextMenuOpenEventHandler;
				ContextMenuOpenEventHandler value2 = (ContextMenuOpenEventHandler)Delegate.Remove(contextMenuOpenEventHandler2, value);
				contextMenuOpenEventHandler = Interlocked.CompareExchange(ref contextMenuOpen, value2, contextMenuOpenEventHandler2);
			}
			while ((object)contextMenuOpenEventHandler != contextMenuOpenEventHandler2);
		}
	}

	/// <summary>
	/// Same compare-and-swap accessors, with handlers kept in dataSourceIconClick.
	/// </summary>
	[LocalizedDescriptionAttribute2("Desc_Designer_DataSourceIconClick")]
	public event DataSourceIconClickEventHandler DataSourceIconClick
	{
		add
		{
			DataSourceIconClickEventHandler dataSourceIconClickEventHandler = dataSourceIconClick;
			DataSourceIconClickEventHandler dataSourceIconClickEventHandler2;
			do
			{
				dataSourceIconClickEventHandler2 = dataSourceIconClickEventHandler;
				DataSourceIconClickEventHandler value2 = (DataSourceIconClickEventHandler)Delegate.Combine(dataSourceIconClickEventHandler2, value);
				dataSourceIconClickEventHandler = Interlocked.CompareExchange(ref dataSourceIconClick, value2, dataSourceIconClickEventHandler2);
			}
			while ((object)dataSourceIconClickEventHandler != dataSourceIconClickEventHandler2);
		}
		remove
		{
			DataSourceIconClickEventHandler dataSourceIconClickEventHandler = dataSourceIconClick;
			DataSourceIconClickEventHandler dataSourceIconClickEventHandler2;
			do
			{
				dataSourceIconClickEventHandler2 = dataSourceIconClickEventHandler;
				DataSourceIconClickEventHandler value2 = (DataSourceIconClickEventHandler)Delegate.Remove(dataSourceIconClickEventHandler2, value);
				dataSourceIconClickEventHandler = Interlocked.CompareExchange(ref dataSourceIconClick, value2, dataSourceIconClickEventHandler2);
			}
			while ((object)dataSourceIconClickEventHandler != dataSourceIconClickEventHandler2);
		}
	}

	/// <summary>
	/// Kept in dataSourceIconClicked, a field separate from DataSourceIconClick's, so handlers
	/// attached to one event are never invoked through the other.
	/// </summary>
	[LocalizedDescriptionAttribute2("Desc_Designer_DataSourceIconClicked")]
	public event DataSourceIconClickedEventHandler DataSourceIconClicked
	{
		add
		{
			DataSourceIconClickedEventHandler dataSourceIconClickedEventHandler = dataSourceIconClicked;
			DataSourceIconClickedEventHandler dataSourceIconClickedEventHandler2;
			do
			{
				dataSourceIconClickedEventHandler2 = dataSourceIconClickedEventHandler;
				DataSourceIconClickedEventHandler value2 = (DataSourceIconClickedEventHandler)Delegate.Combine(dataSourceIconClickedEventHandler2, value);
				dataSourceIconClickedEventHandler = Interlocked.CompareExchange(ref dataSourceIconClicked, value2, dataSourceIconClickedEventHandler2);
			}
			while ((object)dataSourceIconClickedEventHandler != dataSourceIconClickedEventHandler2);
		}
		remove
		{
			DataSourceIconClickedEventHandler dataSourceIconClickedEventHandler = dataSourceIconClicked;
			DataSourceIconClickedEventHandler dataSourceIconClickedEventHandler2;
			do
			{
				dataSourceIconClickedEventHandler2 = dataSourceIconClickedEventHandler;
				DataSourceIconClickedEventHandler value2 = (DataSourceIconClickedEventHandler)Delegate.Remove(dataSourceIconClickedEventHandler2, value);
				dataSourceIconClickedEventHandler = Interlocked.CompareExchange(ref dataSourceIconClicked, value2, dataSourceIconClickedEventHandler2);
			}
			while ((object)dataSourceIconClickedEventHandler != dataSourceIconClickedEventHandler2);
		}
	}

	/// <summary>
	/// Handlers live in designerTabChanged on this control, unlike ActiveTabChanged, which hands
	/// its subscribers to _impl.
	/// </summary>
	[LocalizedDescriptionAttribute2("Desc_Designer_DesignerTabChanged")]
	public event DesignerTabChangedEventHandler DesignerTabChanged
	{
		add
		{
			DesignerTabChangedEventHandler designerTabChangedEventHandler = designerTabChanged;
			DesignerTabChangedEventHandler designerTabChangedEventHandler2;
			do
			{
				designerTabChangedEventHandler2 = designerTabChangedEventHandler;
				DesignerTabChangedEventHandler value2 = (DesignerTabChangedEventHandler)Delegate.Combine(designerTabChangedEventHandler2, value);
				designerTabChangedEventHandler = Interlocked.CompareExchange(ref designerTabChanged, value2, designerTabChangedEventHandler2);
			}
			while ((object)designerTabChangedEventHandler != designerTabChangedEventHandler2);
		}
		remove
		{
			DesignerTabChangedEventHandler designerTabChangedEventHandler = designerTabChanged;
			DesignerTabChangedEventHandler designerTabChangedEventHandler2;
			do
			{
				designerTabChangedEventHandler2 = designerTabChangedEventHandler;
				DesignerTabChangedEventHandler value2 = (DesignerTabChangedEventHandler)Delegate.Remove(designerTabChangedEventHandler2, value);
				designerTabChangedEventHandler = Interlocked.CompareExchange(ref designerTabChanged, value2, designerTabChangedEventHandler2);
			}
			while ((object)designerTabChangedEventHandler != designerTabChangedEventHandler2);
		}
	}

	/// <summary>
	/// Same lock-free pattern, with the list in editModeEntering.
	/// </summary>
	[LocalizedDescriptionAttribute2("Desc_Designer_EditModeEntering")]
	public event EditModeEnteringEventHandler EditModeEntering
	{
		add
		{
			EditModeEnteringEventHandler editModeEnteringEventHandler = editModeEntering;
			EditModeEnteringEventHandler editModeEnteringEventHandler2;
			do
			{
				editModeEnteringEventHandler2 = editModeEnteringEventHandler;
				EditModeEnteringEventHandler value2 = (EditModeEnteringEventHandler)Delegate.Combine(editModeEnteringEventHandler2, value);
				editModeEnteringEventHandler = Interlocked.CompareExchange(ref editModeEntering, value2, editModeEnteringEventHandler2);
			}
			while ((object)editModeEnteringEventHandler != editModeEnteringEventHandler2);
		}
		remove
		{
			EditModeEnteringEventHandler editModeEnteringEventHandler = editModeEntering;
			EditModeEnteringEventHandler editModeEnteringEventHandler2;
			do
			{
				editModeEnteringEventHandler2 = editModeEnteringEventHandler;
				EditModeEnteringEventHandler value2 = (EditModeEnteringEventHandler)Delegate.Remove(editModeEnteringEventHandler2, value);
				editModeEnteringEventHandler = Interlocked.CompareExchange(ref editModeEntering, value2, editModeEnteringEventHandler2);
			}
			while ((object)editModeEnteringEventHandler != editModeEnteringEventHandler2);
		}
	}

	/// <summary>
	/// Same lock-free pattern, with the list in editModeExit.
	/// </summary>
	[LocalizedDescriptionAttribute2("Desc_Designer_EditModeLeaving")]
	public event EditModeExitEventHandler EditModeExit
	{
		add
		{
			EditModeExitEventHandler editModeExitEventHandler = editModeExit;
			EditModeExitEventHandler editModeExitEventHandler2;
			do
			{
				editModeExitEventHandler2 = editModeExitEventHandler;
				EditModeExitEventHandler value2 = (EditModeExitEventHandler)Delegate.Combine(editModeExitEventHandler2, value);
				editModeExitEventHandler = Interlocked.CompareExchange(ref editModeExit, value2, editModeExitEventHandler2);
			}
			while ((object)editModeExitEventHandler != editModeExitEventHandler2);
		}
		remove
		{
			EditModeExitEventHandler editModeExitEventHandler = editModeExit;
			EditModeExitEventHandler editModeExitEventHandler2;
			do
			{
				editModeExitEventHandler2 = editModeExitEventHandler;
				EditModeExitEventHandler value2 = (EditModeExitEventHandler)Delegate.Remove(editModeExitEventHandler2, value);
				editModeExitEventHandler = Interlocked.CompareExchange(ref editModeExit, value2, editModeExitEventHandler2);
			}
			while ((object)editModeExitEventHandler != editModeExitEventHandler2);
		}
	}

	/// <summary>
	/// Handlers live in layoutChanged, separate from the LayoutChanging list below, so subscribing
	/// to one does not subscribe to the other.
	/// </summary>
	[LocalizedDescriptionAttribute2("Desc_Designer_LayoutChanged")]
	public event LayoutChangedEventHandler LayoutChanged
	{
		add
		{
			LayoutChangedEventHandler layoutChangedEventHandler = layoutChanged;
			LayoutChangedEventHandler layoutChangedEventHandler2;
			do
			{
				layoutChangedEventHandler2 = layoutChangedEventHandler;
				LayoutChangedEventHandler value2 = (LayoutChangedEventHandler)Delegate.Combine(layoutChangedEventHandler2, value);
				layoutChangedEventHandler = Interlocked.CompareExchange(ref layoutChanged, value2, layoutChangedEventHandler2);
			}
			while ((object)layoutChangedEventHandler != layoutChangedEventHandler2);
		}
		remove
		{
			LayoutChangedEventHandler layoutChangedEventHandler = layoutChanged;
			LayoutChangedEventHandler layoutChangedEventHandler2;
			do
			{
				layoutChangedEventHandler2 = layoutChangedEventHandler;
				LayoutChangedEventHandler value2 = (LayoutChangedEventHandler)Delegate.Remove(layoutChangedEventHandler2, value);
				layoutChangedEventHandler = Interlocked.CompareExchange(ref layoutChanged, value2, layoutChangedEventHandler2);
			}
			while ((object)layoutChangedEventHandler != layoutChangedEventHandler2);
		}
	}

	/// <summary>
	/// Same compare-and-swap accessors over layoutChanging.
	/// </summary>
	[LocalizedDescriptionAttribute2("Desc_Designer_LayoutChanging")]
	public event LayoutChangingEventHandler LayoutChanging
	{
		add
		{
			LayoutChangingEventHandler layoutChangingEventHandler = layoutChanging;
			LayoutChangingEventHandler layoutChangingEventHandler2;
			do
			{
				layoutChangingEventHandler2 = layoutChangingEventHandler;
				LayoutChangingEventHandler value2 = (LayoutChangingEventHandler)Delegate.Combine(layoutChangingEventHandler2, value);
				layoutChangingEventHandler = Interlocked.CompareExchange(ref layoutChanging, value2, layoutChangingEventHandler2);
			}
			while ((object)layoutChangingEventHandler != layoutChangingEventHandler2);
		}
		remove
		{
			LayoutChangingEventHandler layoutChangingEventHandler = layoutChanging;
			LayoutChangingEventHandler layoutChangingEventHandler2;
			do
			{
				layoutChangingEventHandler2 = layoutChangingEventHandler;
				LayoutChangingEventHandler value2 = (LayoutChangingEventHandler)Delegate.Remove(layoutChangingEventHandler2, value);
				layoutChangingEventHandler = Interlocked.CompareExchange(ref layoutChanging, value2, layoutChangingEventHandler2);
			}
			while ((object)layoutChangingEventHandler != layoutChangingEventHandler2);
		}
	}

	/// <summary>
	/// Carries no localized description attribute, unlike its neighbors. Its list is kept in
	/// locateDataSourceHandler.
	/// </summary>
	public event LocateDataSourceEventHandler LocateDataSource
	{
		add
		{
			LocateDataSourceEventHandler locateDataSourceEventHandler = locateDataSourceHandler;
			LocateDataSourceEventHandler locateDataSourceEventHandler2;
			do
			{
				locateDataSourceEventHandler2 = locateDataSourceEventHandler;
				LocateDataSourceEventHandler value2 = (LocateDataSourceEventHandler)Delegate.Combine(locateDataSourceEventHandler2, value);
				locateDataSourceEventHandler = Interlocked.CompareExchange(ref locateDataSourceHandler, value2, locateDataSourceEventHandler2);
			}
			while ((object)locateDataSourceEventHandler != locateDataSourceEventHandler2);
		}
		remove
		{
			LocateDataSourceEventHandler locateDataSourceEventHandler = locateDataSourceHandler;
			LocateDataSourceEventHandler locateDataSourceEventHandler2;
			do
			{
				locateDataSourceEventHandler2 = locateDataSourceEventHandler;
				LocateDataSourceEventHandler value2 = (LocateDataSourceEventHandler)Delegate.Remove(locateDataSourceEventHandler2, value);
				locateDataSourceEventHandler = Interlocked.CompareExchange(ref locateDataSourceHandler, value2, locateDataSourceEventHandler2);
			}
			while ((object)locateDataSourceEventHandler != locateDataSourceEventHandler2);
		}
	}

	/// <summary>
	/// Same pattern over locateCredentialsHandler, also without a localized description.
	/// </summary>
	public event LocateCredentialsEventHandler LocateCredentials
	{
		add
		{
			LocateCredentialsEventHandler locateCredentialsEventHandler = locateCredentialsHandler;
			LocateCredentialsEventHandler locateCredentialsEventHandler2;
			do
			{
				locateCredentialsEventHandler2 = locateCredentialsEventHandler;
				LocateCredentialsEventHandler value2 = (LocateCredentialsEventHandler)Delegate.Combine(locateCredentialsEventHandler2, value);
				locateCredentialsEventHandler = Interlocked.CompareExchange(ref locateCredentialsHandler, value2, locateCredentialsEventHandler2);
			}
			while ((object)locateCredentialsEventHandler != locateCredentialsEventHandler2);
		}
		remove
		{
			LocateCredentialsEventHandler locateCredentialsEventHandler = locateCredentialsHandler;
			LocateCredentialsEventHandler locateCredentialsEventHandler2;
			do
			{
				locateCredentialsEventHandler2 = locateCredentialsEventHandler;
				LocateCredentialsEventHandler value2 = (LocateCredentialsEventHandler)Delegate.Remove(locateCredentialsEventHandler2, value);
				locateCredentialsEventHandler = Interlocked.CompareExchange(ref locateCredentialsHandler, value2, locateCredentialsEventHandler2);
			}
			while ((object)locateCredentialsEventHandler != locateCredentialsEventHandler2);
		}
	}

	/// <summary>
	/// Plain EventHandler event using the same retry loop over reportChanged.
	/// </summary>
	public event EventHandler ReportChanged
	{
		add
		{
			EventHandler eventHandler = reportChanged;
			EventHandler eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				EventHandler value2 = (EventHandler)Delegate.Combine(eventHandler2, value);
				eventHandler = Interlocked.CompareExchange(ref reportChanged, value2, eventHandler2);
			}
			while ((object)eventHandler != eventHandler2);
		}
		remove
		{
			EventHandler eventHandler = reportChanged;
			EventHandler eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				EventHandler value2 = (EventHandler)Delegate.Remove(eventHandler2, value);
				eventHandler = Interlocked.CompareExchange(ref reportChanged, value2, eventHandler2);
			}
			while ((object)eventHandler != eventHandler2);
		}
	}

	/// <summary>
	/// Same lock-free pattern, with the list in selectionChanged.
	/// </summary>
	[LocalizedDescriptionAttribute2("Desc_Designer_SelectionChanged")]
	public event SelectionChangedEventHandler SelectionChanged
	{
		add
		{
			SelectionChangedEventHandler selectionChangedEventHandler = selectionChanged;
			SelectionChangedEventHandler selectionChangedEventHandler2;
			do
			{
				selectionChangedEventHandler2 = selectionChangedEventHandler;
				SelectionChangedEventHandler value2 = (SelectionChangedEventHandler)Delegate.Combine(selectionChangedEventHandler2, value);
				selectionChangedEventHandler = Interlocked.CompareExchange(ref selectionChanged, value2, selectionChangedEventHandler2);
			}
			while ((object)selectionChangedEventHandler != selectionChangedEventHandler2);
		}
		remove
		{
			SelectionChangedEventHandler selectionChangedEventHandler = selectionChanged;
			SelectionChangedEventHandler selectionChangedEventHandler2;
			do
			{
				selectionChangedEventHandler2 = selectionChangedEventHandler;
				SelectionChangedEventHandler value2 = (SelectionChangedEventHandler)Delegate.Remove(selectionChangedEventHandler2, value);
				selectionChangedEventHandler = Interlocked.CompareExchange(ref selectionChanged, value2, selectionChangedEventHandler2);
			}
			while ((object)selectionChangedEventHandler != selectionChangedEventHandler2);
		}
	}

	/// <summary>
	/// Same lock-free pattern, with the list in scriptChanged.
	/// </summary>
	[LocalizedDescriptionAttribute2("Desc_Designer_ScriptChanged")]
	public event ScriptChangedEventHandler ScriptChanged
	{
		add
		{
			ScriptChangedEventHandler scriptChangedEventHandler = scriptChanged;
			ScriptChangedEventHandler scriptChangedEventHandler2;
			do
			{
				scriptChangedEventHandler2 = scriptChangedEventHandler;
				ScriptChangedEventHandler value2 = (ScriptChangedEventHandler)Delegate.Combine(scriptChangedEventHandler2, value);
				scriptChangedEventHandler = Interlocked.CompareExchange(ref scriptChanged, value2, scriptChangedEventHandler2);
			}
			while ((object)scriptChangedEventHandler != scriptChangedEventHandler2);
		}
		remove
		{
			ScriptChangedEventHandler scriptChangedEventHandler = scriptChanged;
			ScriptChangedEventHandler scriptChangedEventHandler2;
			do
			{
				scriptChangedEventHandler2 = scriptChangedEventHandler;
				ScriptChangedEventHandler value2 = (ScriptChangedEventHandler)Delegate.Remove(scriptChangedEventHandler2, value);
				scriptChangedEventHandler = Interlocked.CompareExchange(ref scriptChanged, value2, scriptChangedEventHandler2);
			}
			while ((object)scriptChangedEventHandler != scriptChangedEventHandler2);
		}
	}

	/// <summary>
	/// Same lock-free pattern, with the list in statusChanged.
	/// </summary>
	[LocalizedDescriptionAttribute2("Desc_Designer_StatusChanged")]
	public event StatusChangedEventHandler StatusChanged
	{
		add
		{
			StatusChangedEventHandler statusChangedEventHandler = statusChanged;
			StatusChangedEventHandler statusChangedEventHandler2;
			do
			{
				statusChangedEventHandler2 = statusChangedEventHandler;
				StatusChangedEventHandler value2 = (StatusChangedEventHandler)Delegate.Combine(statusChangedEventHandler2, value);
				statusChangedEventHandler = Interlocked.CompareExchange(ref statusChanged, value2, statusChangedEventHandler2);
			}
			while ((object)statusChangedEventHandler != statusChangedEventHandler2);
		}
		remove
		{
			StatusChangedEventHandler statusChangedEventHandler = statusChanged;
			StatusChangedEventHandler statusChangedEventHandler2;
			do
			{
				statusChangedEventHandler2 = statusChangedEventHandler;
				StatusChangedEventHandler value2 = (StatusChangedEventHandler)Delegate.Remove(statusChangedEventHandler2, value);
				statusChangedEventHandler = Interlocked.CompareExchange(ref statusChanged, value2, statusChangedEventHandler2);
			}
			while ((object)statusChangedEventHandler != statusChangedEventHandler2);
		}
	}

	/// <summary>
	/// Same lock-free pattern, with the list in toolboxItemChanged.
	/// </summary>
	[LocalizedDescriptionAttribute2("Desc_Designer_ToolboxItemChanged")]
	public event ToolboxItemChangedEventHandler ToolboxItemChanged
	{
		add
		{
			ToolboxItemChangedEventHandler toolboxItemChangedEventHandler = toolboxItemChanged;
			ToolboxItemChangedEventHandler toolboxItemChangedEventHandler2;
			do
			{
				toolboxItemChangedEventHandler2 = toolboxItemChangedEventHandler;
				ToolboxItemChangedEventHandler value2 = (ToolboxItemChangedEventHandler)Delegate.Combine(toolboxItemChangedEventHandler2, value);
				toolboxItemChangedEventHandler = Interlocked.CompareExchange(ref toolboxItemChanged, value2, toolboxItemChangedEventHandler2);
			}
			while ((object)toolboxItemChangedEventHandler != toolboxItemChangedEventHandler2);
		}
		remove
		{
			ToolboxItemChangedEventHandler toolboxItemChangedEventHandler = toolboxItemChanged;
			ToolboxItemChangedEventHandler toolboxItemChangedEventHandler2;
			do
			{
				toolboxItemChangedEventHandler2 = toolboxItemChangedEventHandler;
				ToolboxItemChangedEventHandler value2 = (ToolboxItemChangedEventHandler)Delegate.Remove(toolboxItemChangedEventHandler2, value);
				toolboxItemChangedEventHandler = Interlocked.CompareExchange(ref toolboxItemChanged, value2, toolboxItemChangedEventHandler2);
			}
			while ((object)toolboxItemChangedEventHandler != toolboxItemChangedEventHandler2);
		}
	}

	/// <summary>
	/// Internal, so only code in the same assembly can subscribe. It uses the same retry loop over
	/// designerHostUnloadHandler.
	/// </summary>
	internal event EventHandler DesignerHostUnload
	{
		add
		{
			EventHandler eventHandler = designerHostUnloadHandler;
			EventHandler eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				EventHandler value2 = (EventHandler)Delegate.Combine(eventHandler2, value);
				eventHandler = Interlocked.CompareExchange(ref designerHostUnloadHandler, value2, eventHandler2);
			}
			while ((object)eventHandler != eventHandler2);
		}
		remove
		{
			EventHandler eventHandler = designerHostUnloadHandler;
			EventHandler eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				EventHandler value2 = (EventHandler)Delegate.Remove(eventHandler2, value);
				eventHandler = Interlocked.CompareExchange(ref designerHostUnloadHandler, value2, eventHandler2);
			}
			while ((object)eventHandler != eventHandler2);
		}
	}

	/// <summary>
	/// The static constructor runs once, before the first Designer instance is created or any
	/// static member is used. EmbeddedResourceManager therefore receives CommonResources before any
	/// instance code runs, no matter how many controls are created.
	/// </summary>
	static Designer()
	{
		EmbeddedResourceManager.InjectTo(typeof(CommonResources));
	}
}
