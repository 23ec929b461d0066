/*
 * Builds the smart-panel wizards that edit a List report item in the designer. Each public factory
 * creates a parentless WizardGroup bound to the list's site and fills it with WizardStep entries,
 * each wrapping one page. The detail-grouping step hosts a nested SmartPanelControl whose own
 * WizardGroup comes from BuildDetailGroupChildSmartPanel. The layout page in that nested group
 * resizes itself whenever the outer detail-grouping page raises SizeChanged. Most pages derive
 * from ListWizardPageBase, which holds the designer, the List and a property provider;
 * DetailGroupingPageBase adds an optional heading and the Grouping accessor, and the two filters
 * pages build on FiltersPageBase with their own filter providers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using System.Globalization;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
	internal static class ListWizard
	{
		/// <summary>
		/// The static constructor runs once before ListWizard is first used, so InjectTo is applied
		/// to ListSmartPanel before any factory reads its titles or icons.
		/// </summary>
		static ListWizard()
		{
			GrapeCity.ActiveReports.Tools.EmbeddedResourceManager.InjectTo(typeof(ListSmartPanel));
		}

		/// <summary>
		/// Builds the full wizard with seven steps in a fixed order: general, detail grouping,
		/// visibility, navigation, filters, sorting, data output. Each step gets a page title, a
		/// title and a 16-pixel icon from ListSmartPanel.
		/// </summary>
		public static IWizardNavigator CreateHomePageWizard(ListDesigner designer)
		{
			var serviceProvider = designer.ReportItem.Site;
			var group = new WizardGroup(null, null, serviceProvider);

			group.Steps.Add(new WizardStep(group, new GeneralPage(designer), ListSmartPanel.ListSmartPanelGeneralPageTitle, ListSmartPanel.ListSmartPanelGeneralTitle, ListSmartPanel.General_16));
			group.Steps.Add(new WizardStep(group, new ListDetailGroupsPage(designer), ListSmartPanel.ListSmartPanelDetailGroupingPageTitle, ListSmartPanel.ListSmartPanelDetailGroupingTitle, ListSmartPanel.DetailGrouping_16));
			group.Steps.Add(new WizardStep(group, new VisibilityPage(designer), ListSmartPanel.ListSmartPanelVisiblityPageTitle, ListSmartPanel.ListSmartPanelVisibilityTitle, ListSmartPanel.Visibility_16));
			group.Steps.Add(new WizardStep(group, new NavigationPage(designer), ListSmartPanel.ListSmartPanelNavigationPageTitle, ListSmartPanel.ListSmartPanelNavigationTitle, ListSmartPanel.Navigation_16));
			group.Steps.Add(new WizardStep(group, new FiltersPage(designer), ListSmartPanel.ListSmartPanelFiltersPageTitle, ListSmartPanel.ListSmartPanelFiltersTitle, ListSmartPanel.Filters_16));
			group.Steps.Add(new WizardStep(group, new SortingPage(designer), ListSmartPanel.ListSmartPanelSortingPageTitle, ListSmartPanel.ListSmartPanelSortingTitle, ListSmartPanel.Sorting_16));
			group.Steps.Add(new WizardStep(group, new DataOutputPage(designer), ListSmartPanel.ListSmartPanelDataOutputPageTitle, ListSmartPanel.ListSmartPanelDataOutputTitle, ListSmartPanel.DataOutput_16));

			return group;
		}

		/// <summary>
		/// Builds a one-step wizard that reuses FiltersPage, so it edits the same list-level
		/// filters as the filters step of the home wizard.
		/// </summary>
		public static IWizardNavigator CreateFiltersPageWizard(ListDesigner designer)
		{
			var serviceProvider = designer.ReportItem.Site;
			var group = new WizardGroup(null, null, serviceProvider);

			group.Steps.Add(new WizardStep(group, new FiltersPage(designer), ListSmartPanel.ListSmartPanelFiltersPageTitle, ListSmartPanel.ListSmartPanelFiltersTitle, ListSmartPanel.Filters_16));

			return group;
		}

		/// <summary>
		/// Builds a one-step wizard with only the action editor; it reuses the navigation icon, and
		/// the page reports the navigation context Guid.
		/// </summary>
		public static IWizardNavigator CreateActionPageWizard(ListDesigner designer)
		{
			var serviceProvider = designer.ReportItem.Site;
			var group = new WizardGroup(null, null, serviceProvider);

			group.Steps.Add(new WizardStep(group, new ListActionPage(designer), ListSmartPanel.ListSmartPanelActionPageTitle, ListSmartPanel.ListSmartPanelActionTitle, ListSmartPanel.Navigation_16));

			return group;
		}

		/// <summary>
		/// Builds the nested wizard shown inside the detail-grouping step, using the WizardStep
		/// overload without a separate title. The layout step receives the hosting page so it can
		/// follow that page's size.
		/// </summary>
		private static WizardGroup BuildDetailGroupChildSmartPanel(ListDesigner designer, ListDetailGroupsPage panel)
		{
			var wizardGroup = new WizardGroup(null, null, designer.ReportItem.Site);

			wizardGroup.Steps.Add(new WizardStep(wizardGroup, new DetailGroupingGeneralPage(designer), ListSmartPanel.ListSmartPanelDetailGroupingGeneralPageTitle, ListSmartPanel.DetailGrouping_16));
			wizardGroup.Steps.Add(new WizardStep(wizardGroup, new DetailGroupingFiltersPage(designer), ListSmartPanel.ListSmartPanelDetailGroupingFiltersPageTitle, ListSmartPanel.Filters_16));
			wizardGroup.Steps.Add(new WizardStep(wizardGroup, new DetailGroupingSortingPage(designer), ListSmartPanel.ListSmartPanelDetailGroupingSortingPageTitle, ListSmartPanel.Sorting_16));
			wizardGroup.Steps.Add(new WizardStep(wizardGroup, new DetailGroupingDataOutputPage(designer), ListSmartPanel.ListSmartPanelDetailGroupingDataOutputPageTitle, ListSmartPanel.DataOutput_16));
			wizardGroup.Steps.Add(new WizardStep(wizardGroup, new DetailGroupingLayoutPage(designer, panel), ListSmartPanel.ListSmartPanelDetailGroupingLayoutPageTitle, ListSmartPanel.DataOutput_16));

			return wizardGroup;
		}

		private sealed class ListDetailGroupsPage : DetailGroupingPageBase
		{
			private SmartPanelControl _childPanel;

			public ListDetailGroupsPage(ListDesigner designer)
				: base(designer)
			{
				InitializeComponents();
			}

			/// <summary>
			/// Disposes the nested wizard group held by the child panel, then the page itself.
			/// </summary>
			protected override void Dispose(bool disposing)
			{
				if (_childPanel.WizardGroup != null)
					_childPanel.WizardGroup.Dispose();

				base.Dispose(disposing);
			}

			/// <summary>
			/// Forwards the context of whichever nested step is current, so the reported context
			/// follows the child page being shown.
			/// </summary>
			public override Guid UserContext => _childPanel.WizardGroup.CurrentStep.Page.UserContext;

			/// <summary>
			/// Uses the one-argument base constructor, so no heading is added and
			/// InitializeComponent is not called; this method builds the page contents itself.
			/// </summary>
			private void InitializeComponents()
			{
				_childPanel = new SmartPanelControl(ServiceProvider);

				using (new SuspendLayoutTransaction(this))
				{
					// Clears existing controls so the child panel, docked to fill, is the page's
					// only control.
					Controls.Clear();

					// Passing this lets DetailGroupingLayoutPage subscribe to this page's
					// SizeChanged.
					_childPanel.WizardGroup = BuildDetailGroupChildSmartPanel(Designer, this);

					_childPanel.Dock = DockStyle.Fill;
					_childPanel.Style = SmartPanelStyle.DocumentView;

					Controls.Add(_childPanel);
				}
			}
		}

		private sealed class DetailGroupingGeneralPage : DetailGroupingPageBase
		{
			private GeneralGroupsEditor editor;

			public DetailGroupingGeneralPage(ListDesigner designer) : base(designer,
				ListSmartPanel.DetailGroupingGeneralTitle)
			{
			}

			/// <summary>
			/// Called from the base constructor, so it runs before this class's constructor body.
			/// The editor edits the grouping through a GroupingWrapper. The initial group name
			/// follows the list name, e.g. a list named List1 gives "List1_Detail_Group".
			/// </summary>
			protected override void InitializeComponent()
			{
				base.InitializeComponent();
				editor = new GeneralGroupsEditor(ServiceProvider,
					new GroupingWrapper(Grouping, (ReportItem)Designer.Component), true);
				editor.SetInitialGroupName(string.Format(CultureInfo.InvariantCulture, "{0}_Detail_Group",
					ReportItem.Name));
				Controls.Add(editor);
			}

			protected override void Dispose(bool disposing)
			{
				if (disposing)
				{
					if (editor != null)
					{
						editor.Dispose();
						editor = null;
					}
				}

				base.Dispose(disposing);
			}

			public override Guid UserContext => SmartPanelContexts.ListDetailGroupingSPGeneralContext;
		}

		/// <summary>
		/// Edits the filters of the list's Grouping rather than the list's own filters; AutoScroll
		/// lets a long filter list scroll within the page.
		/// </summary>
		private sealed class DetailGroupingFiltersPage : FiltersPageBase
		{
			public DetailGroupingFiltersPage(ListDesigner designer) :
				base(designer.ReportItem.Site, new GroupingFiltersProvider(designer))
			{
				AutoScroll = true;
			}

			public override Guid UserContext => SmartPanelContexts.ListDetailGroupingSPFiltersContext;

			/// <summary>
			/// Supplies the list as owner and its grouping's filter collection, with no property
			/// descriptor; Update does nothing, so edits act directly on the live Filters list.
			/// </summary>
			private sealed class GroupingFiltersProvider : IFiltersPropertyProvider
			{
				private readonly ListDesigner _listDesigner;

				public GroupingFiltersProvider(ListDesigner listDesigner)
				{
					_listDesigner = listDesigner;
				}

				public IComponent Owner => _listDesigner.ReportItem;

				public PropertyDescriptor PropertyDescriptor => null;

				public IList<Filter> Filters => _listDesigner.ReportItem.Grouping.Filters;

				public void Update()
				{
				}
			}
		}

		private sealed class DetailGroupingSortingPage : DetailGroupingPageBase
		{
			public DetailGroupingSortingPage(ListDesigner designer) : base(designer,
				ListSmartPanel.DetailGroupingSortingTitle)
			{
			}

			/// <summary>
			/// AutoScroll is set before the base adds the heading. The editor is bound to the
			/// list's Sorting property, using the descriptor looked up on the List type.
			/// </summary>
			protected override void InitializeComponent()
			{
				AutoScroll = true;
				base.InitializeComponent();
				var editor = new SortingEditor(ServiceProvider, new SortingPropertyProvider()
				{
					Owner = ReportItem,
					PropertyDescriptor = TypeDescriptor.GetProperties(typeof(List))["Sorting"],
					Sorting = ReportItem.Sorting
				});
				Controls.Add(editor);
			}

			public override Guid UserContext => SmartPanelContexts.ListSPDetailGroupingContext;
		}

		private sealed class DetailGroupingDataOutputPage : DetailGroupingPageBase
		{
			public DetailGroupingDataOutputPage(ListDesigner designer) : base(designer,
				ListSmartPanel.DetailGroupingDataOutputTitle)
			{
			}

			/// <summary>
			/// Adds the data output editor for the grouping below the heading added by the base.
			/// </summary>
			protected override void InitializeComponent()
			{
				base.InitializeComponent();
				Controls.Add(new GroupingDataOutputEditor(ServiceProvider, Grouping));
			}

			public override Guid UserContext => SmartPanelContexts.ListDetailGroupingSPDataOutputContext;
		}

		/// <summary>
		/// Shared base for detail-grouping pages. Both constructors end up enabling the vertical
		/// stack layout. Only the titled constructor calls the virtual InitializeComponent; pages
		/// built with the single-argument constructor get no heading and build their own controls.
		/// </summary>
		private class DetailGroupingPageBase : ListWizardPageBase
		{
			private readonly string title;

			protected DetailGroupingPageBase(ListDesigner designer) : base(designer)
			{
			}

			/// <summary>
			/// Looks up the Grouping property through the property provider; the as-cast yields
			/// null if the value is not a Grouping.
			/// </summary>
			protected Grouping Grouping => Properties["Grouping"] as Grouping;

			/// <summary>
			/// InitializeComponent is a virtual call made from this constructor, so overrides run
			/// before the derived constructor body, while layout is suspended.
			/// </summary>
			protected DetailGroupingPageBase(ListDesigner designer, string title)
				: base(designer, true)
			{
				this.title = title;

				using (new SuspendLayoutTransaction(this))
				{
					InitializeComponent();
				}
			}

			/// <summary>
			/// Adds the heading label docked to the top; overrides call this first so the heading
			/// is the first control added.
			/// </summary>
			protected virtual void InitializeComponent()
			{
				var titleLabel = new ChildPanelHeadingLabel(ServiceProvider);
				titleLabel.Text = title;
				titleLabel.Dock = DockStyle.Top;
				Controls.Add(titleLabel);
			}
		}

		/// <summary>
		/// The stack layout is enabled through the single-argument base constructor; the editors
		/// are added in order: name and tooltip, dataset name, new section.
		/// </summary>
		private sealed class GeneralPage : ListWizardPageBase
		{
			public GeneralPage(ListDesigner designer) : base(designer)
			{
				using (new SuspendLayoutTransaction(this, true))
				{
					Controls.Add(new ReportItemNameAndToolTipEditor(ServiceProvider, ReportItem));

					Controls.Add(new DataSetNameEditor(ServiceProvider, ReportItem));

					Controls.Add(new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel,
						CommonSmartPanel.NewSectionGeneralTab, ReportItem, "NewSection"));
					// The report comes from the service provider; the consume-white-space editor
					// is added only when the report is neither an FPL report nor a dashboard
					// report.
					var report = ServiceProvider.GetService(typeof(PageReport)) as PageReport;
					if (!report.IsFplReport() && !report.IsDashboardReport())
					{
						var consumeWhiteSpaceEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel,
							CommonSmartPanel.ConsumeWhiteSpace, ReportItem, "ConsumeWhiteSpace");
						Controls.Add(consumeWhiteSpaceEditor);
					}

					// The same FPL and dashboard condition is checked on the report item itself
					// before adding the page break editor.
					if (!ReportItem.IsFplReport() && !ReportItem.IsDashboardReport())
						Controls.Add(new PageBreaksEditor(ServiceProvider, ReportItem,
							ListSmartPanel.ListSmartPanelPageBreakAtStartLabel,
							ListSmartPanel.ListSmartPanelPageBreakAtEndLabel,
							ListSmartPanel.ListSmartPanelKeepTogetherLabel,
							true));
				}
			}

			public override Guid UserContext => SmartPanelContexts.ListSPGeneralContext;
		}

		private sealed class VisibilityPage : ListWizardPageBase
		{
			public VisibilityPage(ListDesigner designer) : base(designer)
			{
				using (new SuspendLayoutTransaction(this, true))
				{
					Controls.Add(new VisibilityEditor(ServiceProvider,
						new VisibilityWrapper(ReportItem.Visibility, ReportItem)));
				}
			}

			public override Guid UserContext => SmartPanelContexts.ListSPVisibilityContext;
		}

		/// <summary>
		/// Adds the document map label and bookmark editor, then the action editor, without
		/// suspending layout.
		/// </summary>
		private sealed class NavigationPage : ListWizardPageBase
		{
			public NavigationPage(ListDesigner designer) : base(designer)
			{
				Controls.Add(new DocumentMapLabelAndBookmarkId(ServiceProvider, ReportItem));
				Controls.Add(new ActionEditor(ServiceProvider, new DesignAction(ReportItem, ReportItem.Action)));
			}

			public override Guid UserContext => SmartPanelContexts.ListSPNavigationContext;
		}

		/// <summary>
		/// Same action editor as NavigationPage but without the document map and bookmark editor,
		/// and it reports the navigation context.
		/// </summary>
		private sealed class ListActionPage : ListWizardPageBase
		{
			public ListActionPage(ListDesigner designer) : base(designer)
			{
				Controls.Add(new ActionEditor(ServiceProvider, new DesignAction(ReportItem, ReportItem.Action)));
			}

			public override Guid UserContext => SmartPanelContexts.ListSPNavigationContext;
		}

		/// <summary>
		/// Uses the single-argument base constructor, so it has no heading and arranges its own
		/// controls.
		/// </summary>
		private sealed class DetailGroupingLayoutPage : DetailGroupingPageBase
		{
			private LayoutCheckBoxGroup _layoutCheckBoxGroup;
			private TypedValueEditor _pageBreakEditor;
			private TypedValueEditor _newPageEditor;

			private ListDetailGroupsPage _owner;
			/// <summary>
			/// Indentation level applied to every editor on this page, and also subtracted from the
			/// page size when it follows its owner.
			/// </summary>
			private int _controlIndentions = 1;

			public DetailGroupingLayoutPage(ListDesigner designer, ListDetailGroupsPage owner) : base(designer)
			{
				_owner = owner;
				InitializeComponents();
			}

			/// <summary>
			/// The resize handler is attached first, then the editors are created, then they are
			/// added to the page.
			/// </summary>
			private void InitializeComponents()
			{
				ConvfigureHandlers();
				InitializeControls();
				ConfigureLayout();
			}

			/// <summary>
			/// Each editor gets its own GroupingWrapper over the same grouping and list.
			/// </summary>
			private void InitializeControls()
			{
				_layoutCheckBoxGroup = new LayoutCheckBoxGroup(ServiceProvider,
					new GroupingWrapper(Grouping, ((ReportItem)Designer.Component)), false, true);
				_layoutCheckBoxGroup.Indentions = _controlIndentions;

				_pageBreakEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove,
					ListSmartPanel.PageBreakLocationTitle,
					new GroupingWrapper(Grouping, ((ReportItem)Designer.Component)), "PageBreakLocation");
				_pageBreakEditor.Indentions = _controlIndentions;
				_newPageEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove,
					ListSmartPanel.NewPageTitle, new GroupingWrapper(Grouping, ((ReportItem)Designer.Component)),
					"NewPage");
				_newPageEditor.Indentions = _controlIndentions;
			}

			private void ConfigureLayout()
			{
				// The page break location and new page editors are added only outside dashboard
				// reports; the layout checkbox group is always added, last.
				if (!Designer.ReportItem.IsDashboardReport())
				{
					Controls.Add(_pageBreakEditor);
					Controls.Add(_newPageEditor);
				}

				Controls.Add(_layoutCheckBoxGroup);
			}

			private void ConvfigureHandlers()
			{
				// Sizes this page from the owner's client area less margins, padding and
				// indentation. Example: owner width 400, margins 3 and 3, padding 5 and 5, one
				// indention of 20 gives 400 - 6 - 10 - 20 = 364. Height is computed the same way.
				_owner.SizeChanged += (sender, e) =>
				{
					var parent = sender as ListDetailGroupsPage;
					if (parent != null)
					{
						int indentionWidth = 20;

						Width = parent.Width
						        - parent.Margin.Right
						        - parent.Margin.Left
						        - parent.Padding.Right
						        - parent.Padding.Left
						        - _controlIndentions * indentionWidth;

						Height = parent.Height
						         - parent.Margin.Top
						         - parent.Margin.Bottom
						         - parent.Padding.Top
						         - parent.Padding.Bottom
						         - _controlIndentions * indentionWidth;
					}
				};
			}
		}

		/// <summary>
		/// Edits the list's own filters through DefaultFiltersPropertyProvider, unlike the grouping
		/// filters page.
		/// </summary>
		private sealed class FiltersPage : FiltersPageBase
		{
			public FiltersPage(ListDesigner designer) : base(designer.ReportItem.Site,
				new DefaultFiltersPropertyProvider(designer.ReportItem))
			{
			}

			public override Guid UserContext => SmartPanelContexts.ListSPFiltersContext;
		}

		private sealed class SortingPage : ListWizardPageBase
		{
			/// <summary>
			/// Passes false so no StackLayoutManager is attached; the editor is added through Stack
			/// instead.
			/// </summary>
			public SortingPage(ListDesigner designer) : base(designer, false)
			{
				AutoScroll = true;
				var editor = new SortingEditor(ServiceProvider, new SortingPropertyProvider()
				{
					Owner = designer.ReportItem,
					PropertyDescriptor = TypeDescriptor.GetProperties(typeof(List))["Sorting"],
					Sorting = designer.ReportItem.Sorting
				});
				Controls.Add(Stack(editor));
			}

			public override Guid UserContext => SmartPanelContexts.ListSPSortingContext;
		}

		private sealed class DataOutputPage : ListWizardPageBase
		{
			public DataOutputPage(ListDesigner designer) : base(designer)
			{
				// Adds the element name and output editor, then the instance element editor
				// beneath it.
				using (new SuspendLayoutTransaction(this, true))
				{
					Controls.Add(new ElementNameAndOutputEditor(ServiceProvider, ReportItem, true, true));
					Controls.Add(new InstanceElementOutputEditor(ServiceProvider, ReportItem));
				}
			}

			public override Guid UserContext => SmartPanelContexts.ListSPDataOutputContext;

			/// <summary>
			/// Edits the list's DataInstanceName and its DataInstanceElementOutput. The latter is
			/// shown as a Yes/No radio pair mapped to DataElementOutput.Output and NoOutput.
			/// </summary>
			private sealed class InstanceElementOutputEditor : DesignerActionContainer
			{
				private ComponentProperty elementOutput;

				private readonly TypedValueEditor nameEditor;
				private readonly RadioButtonEx yesOutputButton;
				private readonly RadioButtonEx noOutputButton;

				/// <summary>
				/// Reads and writes DataInstanceElementOutput through the ComponentProperty; the
				/// getter casts the stored value to DataElementOutput.
				/// </summary>
				private DataElementOutput Output
				{
					get { return (DataElementOutput)elementOutput.GetValue(); }
					set { elementOutput.SetValue(value); }
				}

				public InstanceElementOutputEditor(IServiceProvider provider, object component) : base(provider)
				{
					// The property must be bound first, because the radio buttons read Output to
					// set their initial state.
					this.elementOutput = ComponentProperty.Create(component, "DataInstanceElementOutput");

					using (new SuspendLayoutTransaction(this, true))
					{
						this.nameEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove,
							ListSmartPanel.InstanceElementName, component, "DataInstanceName");

						var instanceElementOutputLabel = new LabelEx(ServiceProvider, null);
						instanceElementOutputLabel.Text = ListSmartPanel.InstanceElementOutput;

						this.yesOutputButton = new RadioButtonEx(ServiceProvider);
						this.yesOutputButton.Text = CommonSmartPanel.Yes;
						// Initial Checked states are set before the handler is attached, so
						// setting them writes nothing back. A value other than Output or NoOutput
						// leaves both buttons unchecked.
						this.yesOutputButton.Checked = Output == DataElementOutput.Output;
						this.yesOutputButton.CheckedChanged += OutputChangedHandler;
						this.yesOutputButton.Indentions = 1;

						this.noOutputButton = new RadioButtonEx(ServiceProvider);
						this.noOutputButton.Text = CommonSmartPanel.No;
						this.noOutputButton.Checked = Output == DataElementOutput.NoOutput;
						this.noOutputButton.CheckedChanged += OutputChangedHandler;
						this.noOutputButton.Indentions = 1;

						Controls.Add(nameEditor);
						Controls.Add(instanceElementOutputLabel);
						Controls.Add(yesOutputButton);
						Controls.Add(noOutputButton);
					}
				}

				/// <summary>
				/// Both buttons share this handler. It checks the buttons rather than the sender
				/// and writes the value of the checked one; if neither is checked, Output is left
				/// unchanged.
				/// </summary>
				private void OutputChangedHandler(object sender, EventArgs e)
				{
					if (yesOutputButton.Checked)
					{
						Output = DataElementOutput.Output;
					}
					else if (noOutputButton.Checked)
					{
						Output = DataElementOutput.NoOutput;
					}
				}
			}
		}

		/// <summary>
		/// Base for most list pages. It passes an empty title to DesignerActionPage and stores the
		/// designer, its List and one PropertyItemProvider created for that List when the page is
		/// built.
		/// </summary>
		private class ListWizardPageBase : DesignerActionPage
		{
			private readonly ListDesigner designer;
			private readonly List reportItem;
			private readonly PropertyItemProvider _properties;

			protected ListWizardPageBase(ListDesigner designer) : this(designer, true)
			{
			}

			protected ListWizardPageBase(ListDesigner designer, bool enableStackLayoutManager) :
				base(designer.ReportItem.Site, "")
			{
				this.designer = designer;
				this.reportItem = designer.ReportItem;
				this._properties = PropertyItemProvider.Create(reportItem);

				// When enabled, it arranges child controls vertically; adding it to
				// ComponentsToDispose disposes it together with the page.
				if (enableStackLayoutManager)
				{
					var layoutManager = new StackLayoutManager(this, ServiceProvider);
					layoutManager.Direction = StackLayoutDirection.Vertical;

					ComponentsToDispose.Add(layoutManager);
				}
			}

			protected List ReportItem => reportItem;

			protected ListDesigner Designer => designer;

			protected PropertyItemProvider Properties => _properties;
		}
	}
}
