/*
 * Builds the smart-panel wizards for a List report item: a home wizard with seven pages,
 * single-page wizards for filters, interactive filters and actions, and a nested detail-grouping
 * wizard shown inside one of the home pages. Each page derives from ListWizardPageBase. That base
 * captures the ListDesigner, its List report item and a property provider, and by default stacks
 * child editors vertically, so the order of Controls.Add calls is the on-screen order. Editors are
 * handed the report item, its Grouping, or wrappers around them. Every page reports a UserContext
 * Guid from SmartPanelContexts, and the detail-groups page forwards the one of its current child
 * step.
 */
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common.SmartPanel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.Win.Internal;
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Tools;
using List = GrapeCity.ActiveReports.Design.Resources.SmartPanels.List;
using CommonResources = GrapeCity.ActiveReports.Design.Resources.SmartPanels.Common;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
    internal static class ListSmartPanelBuilder
    {
        /// <summary>
        /// Runs before any static member of this class is first used, so the List resources read by
        /// every builder method are injected before the first wizard is built.
        /// </summary>
        static ListSmartPanelBuilder()
        {
#region OK
            EmbeddedResourceManager.InjectTo(typeof(List));
#endregion
        }

        /// <summary>
        /// Step order here is the order the pages appear in the home panel: general, detail
        /// grouping, visibility, navigation, filters, sorting and data output. Each step gets the
        /// group it belongs to, a page, a page title, a title and an icon. All pages share the one
        /// designer, so they edit the same List.
        /// </summary>
        public static IWizardNavigator CreateHomePageWizard(ListDesigner designer)
        {
#region OK
            // The report item's Site is the service provider for the root group and, through
            // ListWizardPageBase, for every page as well.
            var services = designer.ReportItem.Site;
            var rootGroup = new WizardGroup(null, null, services);
            rootGroup.Steps.Add(new WizardStep(rootGroup, new GeneralPage(designer), List.ListSmartPanelGeneralPageTitle, List.ListSmartPanelGeneralTitle, List.ListGeneral_16));
            rootGroup.Steps.Add(new WizardStep(rootGroup, new ListDetailGroupsPage(designer), List.ListSmartPanelDetailGroupingPageTitle, List.ListSmartPanelDetailGroupingTitle, List.DetailGrouping_16));
            rootGroup.Steps.Add(new WizardStep(rootGroup, new VisibilityPage(designer), List.ListSmartPanelVisiblityPageTitle, List.ListSmartPanelVisibilityTitle, List.Visibility_16));
            rootGroup.Steps.Add(new WizardStep(rootGroup, new NavigationPage(designer), List.ListSmartPanelNavigationPageTitle, List.ListSmartPanelNavigationTitle, List.Navigation_16));

            rootGroup.Steps.Add(new WizardStep(
                rootGroup,
                new FiltersPage(designer),
                List.ListSmartPanelFiltersPageTitle,
                List.ListSmartPanelFiltersTitle,
                CommonResources.Filters_16
                ));
            rootGroup.Steps.Add(new WizardStep(
                rootGroup,
                new SortingPage(designer),
                List.ListSmartPanelSortingPageTitle,
                List.ListSmartPanelSortingTitle,
                List.Sorting_16
                ));

            rootGroup.Steps.Add(new WizardStep(rootGroup, new DataOutputPage(designer), List.ListSmartPanelDataOutputPageTitle, List.ListSmartPanelDataOutputTitle, CommonResources.Data_Output_16));
            return rootGroup;
#endregion
        }

        /// <summary>
        /// Builds the interactive-filters step around a generic collection editor over
        /// designer.InteractiveFilters, using InteractiveFilterDesigner for the items. The caller
        /// passes the group so the step is attached to it before being added.
        /// </summary>
        private static WizardStep InteractiveFiltersStep(ListDesigner designer, WizardGroup group)
        {
#region OK
            return new WizardStep(
                group,
                new CollectionEditorPage<InteractiveFilter, InteractiveFilterDesigner>(
                    designer.ReportItem.Site,
                    designer.InteractiveFilters),
                List.ListSmartPanelInteractiveFiltersPageTitle,
                List.ListSmartPanelInteractiveFiltersTitle,
                CommonResources.InteractiveFilters_16
                );
#endregion
        }

        /// <summary>
        /// Single-step wizard holding the same kind of FiltersPage as the home wizard, so the
        /// filter editor can be opened on its own.
        /// </summary>
        public static IWizardNavigator CreateFiltersPageWizard(ListDesigner designer)
        {
#region OK
            var services = designer.ReportItem.Site;
            var rootGroup = new WizardGroup(null, null, services);
            rootGroup.Steps.Add(new WizardStep(
                rootGroup,
                new FiltersPage(designer),
                List.ListSmartPanelFiltersPageTitle,
                List.ListSmartPanelFiltersTitle,
                CommonResources.Filters_16
                ));
            return rootGroup;
#endregion
        }

        /// <summary>
        /// Single-step wizard whose step is built by InteractiveFiltersStep against this new root
        /// group.
        /// </summary>
        public static IWizardNavigator CreateInteractiveFiltersPageWizard(ListDesigner designer)
        {
#region OK
            var services = designer.ReportItem.Site;
            var rootGroup = new WizardGroup(null, null, services);
            rootGroup.Steps.Add(InteractiveFiltersStep(designer, rootGroup));
            return rootGroup;
#endregion
        }

        /// <summary>
        /// Reuses the navigation icon. ListActionPage shows only the ActionEditor, without the
        /// document-map and bookmark editors of NavigationPage.
        /// </summary>
        public static IWizardNavigator CreateActionPageWizard(ListDesigner designer)
        {
#region OK
            var services = designer.ReportItem.Site;
            var rootGroup = new WizardGroup(null, null, services);
            rootGroup.Steps.Add(new WizardStep(
                rootGroup,
                new ListActionPage(designer),
                List.ListSmartPanelActionPageTitle,
                List.ListSmartPanelActionTitle,
                List.Navigation_16
                ));
            return rootGroup;
#endregion
        }

        /// <summary>
        /// Builds the nested wizard shown inside ListDetailGroupsPage. The four fixed steps use the
        /// WizardStep overload with a single title. The layout step is added only when the List has
        /// a NewPage or PageBreakLocation property, and it receives owner so it can resize itself
        /// when the hosting page is resized.
        /// </summary>
        private static WizardGroup BuildDetailGroupChildSmartPanel(ListDesigner designer, ListDetailGroupsPage owner)
        {
#region OK
            var result = new WizardGroup(null, null, designer.ReportItem.Site);

            result.Steps.Add(new WizardStep(result,
                new DetailGroupingGeneralPage(designer), List.ListSmartPanelDetailGroupingGeneralPageTitle,
                List.DetailGrouping_16));
            result.Steps.Add(new WizardStep(result,
                new DetailGroupingFiltersPage(designer), List.ListSmartPanelDetailGroupingFiltersPageTitle,
                CommonResources.Filters_16));
            result.Steps.Add(new WizardStep(result,
                new DetailGroupingSortingPage(designer), List.ListSmartPanelDetailGroupingSortingPageTitle,
                List.Sorting_16));
            result.Steps.Add(new WizardStep(result,
                new DetailGroupingDataOutputPage(designer), List.ListSmartPanelDetailGroupingDataOutputPageTitle,
                CommonResources.Data_Output_16));

            if (DetailGroupingLayoutPage.IsVisibleForComponent(designer))
            {
                result.Steps.Add(new WizardStep(result,
                    new DetailGroupingLayoutPage(designer, owner), List.ListSmartPanelDetailGroupingLayoutPageTitle,
                    CommonResources.Data_Output_16));
            }

            return result;
#endregion
        }

        /// <summary>
        /// Home-wizard page whose whole content is a nested SmartPanelControl running the
        /// detail-grouping wizard, so the user moves between detail-grouping sub-pages inside one
        /// home step.
        /// </summary>
        private sealed class ListDetailGroupsPage : DetailGroupingPageBase
        {
            private SmartPanelControl _childPanel;

            /// <summary>
            /// The one-argument base constructor sets up a vertical stack layout;
            /// InitializeComponents then clears any content and adds the child panel filling the
            /// page.
            /// </summary>
            public ListDetailGroupsPage(ListDesigner designer) : base(designer)
            {
#region OK
                InitializeComponents();
#endregion
            }

            private void InitializeComponents()
            {
#region OK
                _childPanel = new SmartPanelControl(ServiceProvider);
                using (new SuspendLayoutTransaction(this))
                {
                    Controls.Clear();
                    // Passing this page as owner lets DetailGroupingLayoutPage subscribe to this
                    // page's SizeChanged while the nested wizard is being built.
                    _childPanel.WizardGroup = BuildDetailGroupChildSmartPanel(Designer, this);
                    _childPanel.Dock = DockStyle.Fill;
                    _childPanel.Style = SmartPanelStyle.DocumentView;   
                    Controls.Add(_childPanel);
                }
#endregion
            }

            /// <summary>
            /// The nested wizard group is disposed before the base page is, so it goes away
            /// together with this page.
            /// </summary>
            protected override void Dispose(bool disposing)
            {
#region OK
                if (_childPanel.WizardGroup != null)
                {
                    _childPanel.WizardGroup.Dispose();
                }
                base.Dispose(disposing);
#endregion
            }

            /// <summary>
            /// Reports the context of whichever child step is current, so the context follows the
            /// sub-page the user has selected. It expects the child group to have a current step
            /// with a page.
            /// </summary>
            public override Guid UserContext
            {
                get
                {
#region OK
                    return _childPanel.WizardGroup.CurrentStep.Page.UserContext;
#endregion
                }
            }
        }

        /// <summary>
        /// Sub-page that edits the list's detail Grouping through a GeneralGroupsEditor, with the
        /// Grouping wrapped together with the List.
        /// </summary>
        private sealed class DetailGroupingGeneralPage : DetailGroupingPageBase
        {
            private GeneralGroupsEditor editor;

            public DetailGroupingGeneralPage(ListDesigner designer):
                base(designer, List.DetailGroupingGeneralTitle)
            {
            }

            /// <summary>
            /// Runs from the DetailGroupingPageBase constructor, inside its layout transaction and
            /// before this class's constructor body, so it may rely only on state set by the base
            /// constructors. The base call adds the heading first so it stays above the editor. The
            /// suggested group name uses the invariant culture: a list named List1 gets
            /// List1_Detail_Group.
            /// </summary>
            protected override void InitializeComponent()
            {
#region OK
                base.InitializeComponent();
                editor = new GeneralGroupsEditor(
                    ServiceProvider, new GroupingWrapper(Grouping, (ReportItem)Designer.Component), isEditingDataGroup: true);
                editor.SetInitialGroupName(string.Format(CultureInfo.InvariantCulture, "{0}_Detail_Group", ((ReportItem)ReportItem).Name));
                Controls.Add(editor);
 #endregion
            }

            /// <summary>
            /// The editor is nulled after disposal so a repeated Dispose call skips it; this
            /// cleanup happens only when disposing is true.
            /// </summary>
            protected override void Dispose(bool disposing)
            {
                if (disposing)
                {
#region OK
                    if (editor != null)
                    {
                        editor.Dispose();
                        editor = null;
                    }
#endregion
                }
                base.Dispose(disposing);
            }

            public override Guid UserContext
            {
                get
                {
#region OK
                    return SmartPanelContexts.ListDetailGroupingSPGeneralContext;
#endregion
                }
            }
        }

        /// <summary>
        /// Filter page for the detail group. Unlike FiltersPage, it is fed a provider whose Filters
        /// come from the List's Grouping rather than from the List itself.
        /// </summary>
        private sealed class DetailGroupingFiltersPage : FiltersPageBase
        {
            public DetailGroupingFiltersPage(ListDesigner designer)
                : base(designer.ReportItem.Site, new GroupingFiltersProvider(designer))
            {
                AutoScroll = true;
            }

            public override Guid UserContext
            {
                get
                {
#region OK
                    return SmartPanelContexts.ListDetailGroupingSPFiltersContext;
#endregion
                }
            }

            /// <summary>
            /// Adapter exposing the detail group's filters to FiltersPageBase. It returns no
            /// PropertyDescriptor and its Update does nothing. Each read of Filters goes through
            /// the designer to the List's current Grouping.
            /// </summary>
            private sealed class GroupingFiltersProvider : IFiltersPropertyProvider
            {
                private readonly ListDesigner _listDesigner;

                public GroupingFiltersProvider(ListDesigner listDesigner)
                {
#region OK
                    _listDesigner = listDesigner;
#endregion
                }

                public System.ComponentModel.IComponent Owner
                {
                    get
                    {
#region OK
                       return _listDesigner.ReportItem;
#endregion
                    }
                }

                public PropertyDescriptor PropertyDescriptor
                {
                    get
                    {
#region OK
                        return null;
#endregion
                    }
                }

                public System.Collections.Generic.IList<Filter> Filters
                {
                    get
                    {
#region OK
                        return _listDesigner.ReportItem.Grouping.Filters;
#endregion
                    }
                }
                public void Update()
                {
                }
            }
        }

        /// <summary>
        /// Sorting sub-page for the detail group. Its SortingPropertyProvider gives the editor the
        /// List as owner, the List type's Sorting property descriptor and the List's Sorting value.
        /// </summary>
        private sealed class DetailGroupingSortingPage : DetailGroupingPageBase
        {
            public DetailGroupingSortingPage(ListDesigner designer)
                : base(designer, List.DetailGroupingSortingTitle)
            {
#region OK
#endregion
            }

            /// <summary>
            /// AutoScroll is set before base.InitializeComponent adds the heading, so the page can
            /// scroll when the editor is taller than the panel.
            /// </summary>
            protected override void InitializeComponent()
            {
#region OK
                AutoScroll = true;
                base.InitializeComponent();

                var sortingEditor = new SortingEditor(ServiceProvider, new SortingPropertyProvider
                {
                    Owner = ReportItem,
                    PropertyDescriptor = TypeDescriptor.GetProperties(typeof(GrapeCity.ActiveReports.PageReportModel.List))["Sorting"],
                    Sorting = ReportItem.Sorting
                });
                Controls.Add(sortingEditor);
#endregion
                
            }

            public override Guid UserContext
            {
                get
                {
#region OK
                    return SmartPanelContexts.ListSPDetailGroupingContext;
#endregion
                }
            }
        }

        /// <summary>
        /// Data-output sub-page for the detail group; the editor is given the Grouping read through
        /// the List's property provider.
        /// </summary>
        private sealed class DetailGroupingDataOutputPage : DetailGroupingPageBase
        {
            public DetailGroupingDataOutputPage(ListDesigner designer)
                : base(designer, List.DetailGroupingDataOutputTitle)
            {
#region OK
#endregion
            }

            protected override void InitializeComponent()
            {
#region OK
                base.InitializeComponent();

                Controls.Add(new GroupingDataOutputEditor(ServiceProvider, Grouping));
#endregion
            }

            public override Guid UserContext
            {
                get
                {
#region OK
                    return SmartPanelContexts.ListDetailGroupingSPDataOutputContext;
#endregion
                }
            }
        }

        /// <summary>
        /// Base for the pages of the nested detail-grouping wizard. It adds the Grouping shortcut
        /// and, through the titled constructor, a heading label.
        /// </summary>
        private class DetailGroupingPageBase : ListWizardPageBase
        {
            private readonly string title;

            /// <summary>
            /// Untitled constructor: it never calls InitializeComponent, so no heading is added and
            /// the derived class builds its own content, as DetailGroupingLayoutPage does.
            /// </summary>
            protected DetailGroupingPageBase(ListDesigner designer)
                : base(designer)
            {
#region OK
#endregion
            }

            /// <summary>
            /// Looks up the List's Grouping through the property provider; the as cast yields null
            /// when the value is not a Grouping.
            /// </summary>
            protected Grouping Grouping => Properties["Grouping"] as Grouping;

            /// <summary>
            /// Stores the title before calling the virtual InitializeComponent, because the base
            /// implementation reads it for the heading. The call runs inside a
            /// SuspendLayoutTransaction on this page.
            /// </summary>
            protected DetailGroupingPageBase(ListDesigner designer, string title) : base(designer, true)
            {
#region OK
                this.title = title;
                using (new SuspendLayoutTransaction(this))
                {
                    InitializeComponent();
                }
#endregion
            }

            /// <summary>
            /// Adds the heading docked to the top. Overrides call this first so the heading comes
            /// before their editors.
            /// </summary>
            protected virtual void InitializeComponent()
            {
#region OK
                var label = new ChildPanelHeadingLabel(ServiceProvider);
                label.Text = title;
                label.Dock = DockStyle.Top;
                Controls.Add(label);
#endregion
            }
        }

        /// <summary>
        /// General home page. Editors stack vertically in the order added: name and tooltip,
        /// dataset name, the optional NewSection and ConsumeWhiteSpace editors, then page breaks.
        /// </summary>
        private sealed class GeneralPage : ListWizardPageBase
        {
            public GeneralPage(ListDesigner designer)
                : base(designer)
            {
#region OK
                using (new SuspendLayoutTransaction(this, true))
                {
                    Controls.Add(new ReportItemNameAndToolTipEditor(ServiceProvider, ReportItem));
                    Controls.Add(new DataSetNameEditor(ServiceProvider, ReportItem));

                    // Each optional editor is added only when designer.HasAny accepts its property
                    // name.
                    if(designer.HasAny("NewSection"))
                        Controls.Add(Editor(ReportItem, "NewSection", CommonResources.NewSectionGeneralTab));

                    if(designer.HasAny("ConsumeWhiteSpace"))
                        Controls.Add(Editor(ReportItem, "ConsumeWhiteSpace", CommonResources.ConsumeWhiteSpace));
                    // The page-break editor is left out when DesignerUtilities reports an FPL or a
                    // dashboard report.
                    if (!DesignerUtilities.IsFplReport(ReportItem) && !DesignerUtilities.IsDashboardReport(ReportItem))
                    {
                        Controls.Add(new PageBreaksEditor(ServiceProvider, ReportItem, List.ListSmartPanelPageBreakAtStartLabel, List.ListSmartPanelPageBreakAtEndLabel, List.ListSmartPanelKeepTogetherLabel, true));
                    }
                }
#endregion
            }

            public override Guid UserContext
            {
                get
                {
#region OK
                    return SmartPanelContexts.ListSPGeneralContext;
#endregion
                }
            }
        }

        /// <summary>
        /// Visibility page; its editor works on a VisibilityWrapper built from the List's
        /// Visibility and the List itself.
        /// </summary>
        private sealed class VisibilityPage : ListWizardPageBase
        {
            public VisibilityPage(ListDesigner designer)
                : base(designer)
            {
#region OK
                using (new SuspendLayoutTransaction(this, true))
                    Controls.Add(new VisibilityEditor(ServiceProvider, new VisibilityWrapper(ReportItem.Visibility, ReportItem)));
#endregion
            }

            public override Guid UserContext
            {
                get
                {
#region OK
                    return SmartPanelContexts.ListSPVisibilityContext;
#endregion
                }
            }
        }

        /// <summary>
        /// Navigation page: the document-map label and bookmark editor sit above an ActionEditor
        /// for the List's Action, which is wrapped with the List in a DesignAction.
        /// </summary>
        private sealed class NavigationPage : ListWizardPageBase
        {
            public NavigationPage(ListDesigner designer)
                : base(designer)    
            {
#region OK
                Controls.Add(new DocumentMapLabelAndBookmarkId(ServiceProvider, ReportItem));
                Controls.Add(new ActionEditor(ServiceProvider, new DesignAction(ReportItem, ReportItem.Action)));
#endregion
            }

            public override Guid UserContext
            {
                get
                {
#region OK
                    return SmartPanelContexts.ListSPNavigationContext;
#endregion
                }
            }
        }

        /// <summary>
        /// Action-only page used by CreateActionPageWizard; it reports the same context as
        /// NavigationPage.
        /// </summary>
        private sealed class ListActionPage : ListWizardPageBase
        {
            public ListActionPage(ListDesigner designer)
                : base(designer)
            {
#region OK
                Controls.Add(new ActionEditor(ServiceProvider, new DesignAction(ReportItem, ReportItem.Action)));
#endregion
            }

            public override Guid UserContext
            {
                get
                {
#region OK
                    return SmartPanelContexts.ListSPNavigationContext;
#endregion
                }
            }
        }

        /// <summary>
        /// Layout sub-page for the detail group, with page-break location, new-page and layout
        /// check-box editors, each bound to its own GroupingWrapper over the List's Grouping. It
        /// uses the untitled base constructor, so it has no heading, and it follows its owner's
        /// size.
        /// </summary>
        private sealed class DetailGroupingLayoutPage : DetailGroupingPageBase
        {
            private LayoutCheckBoxGroup _layoutCheckBoxGroup;
            private TypedValueEditor _pageBreakEditor;
            private TypedValueEditor _newPageEditor;
            private ListDetailGroupsPage _owner;
            /// <summary>
            /// Indentation level applied to every editor on this page and used, at 20 pixels per
            /// level, when sizing the page to its owner.
            /// </summary>
            private int _controlIndentions = 1;

            public DetailGroupingLayoutPage(ListDesigner designer, ListDetailGroupsPage owner)
                : base(designer)
            {
#region OK
                _owner = owner;
                InitializeComponents();
#endregion
            }

            /// <summary>
            /// Subscribes to the owner, then creates the editors, then adds them; ConfigureLayout
            /// depends on InitializeControls having created all three editors.
            /// </summary>
            private void InitializeComponents()
            {
#region OK
                ConvfigureHandlers();
                InitializeControls();
                ConfigureLayout();
#endregion
            }

            private void InitializeControls()
            {
#region OK
                _layoutCheckBoxGroup = new LayoutCheckBoxGroup(ServiceProvider, new GroupingWrapper(Grouping, (ReportItem)Designer.Component), false, true);
                _layoutCheckBoxGroup.Indentions = _controlIndentions;

                _pageBreakEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, List.PageBreakLocationTitle,
                   new GroupingWrapper(Grouping, (ReportItem)Designer.Component), "PageBreakLocation");
                _pageBreakEditor.Indentions = _controlIndentions;

                _newPageEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, List.NewPageTitle,
                    new GroupingWrapper(Grouping, (ReportItem)Designer.Component), "NewPage");
                _newPageEditor.Indentions = _controlIndentions;
#endregion
            }

            /// <summary>
            /// Dashboard reports get only the layout check boxes; other reports get the page-break
            /// and new-page editors above them.
            /// </summary>
            private void ConfigureLayout()
            {
#region OK
                if (!DesignerUtilities.IsDashboardReport(Designer.ReportItem))
                {
                    Controls.Add(_pageBreakEditor);
                    Controls.Add(_newPageEditor);
                }
                Controls.Add(_layoutCheckBoxGroup);
#endregion
            }

            /// <summary>
            /// Hooks this page to the owning ListDetailGroupsPage so its size tracks the owner's.
            /// </summary>
            private void ConvfigureHandlers()
            {
#region OK
                _owner.SizeChanged += Owner_SizeChanged;
#endregion
            }

            /// <summary>
            /// Called before the page is built to decide whether the layout step exists at all;
            /// true when HasAny reports either NewPage or PageBreakLocation for the List.
            /// </summary>
            public static bool IsVisibleForComponent(ListDesigner listDesigner)
            {
#region OK
                return listDesigner.HasAny(new string[] { "NewPage", "PageBreakLocation" });
#endregion
            }

            /// <summary>
            /// Sizes this page to the owner's width and height less margins, padding and the
            /// indentation. An owner 400 wide with margins of 3 on each side, no padding and one
            /// indention gives 400 - 3 - 3 - 20 = 374. The height uses the top and bottom values
            /// the same way, also minus 20. Senders other than a ListDetailGroupsPage are ignored.
            /// </summary>
            void Owner_SizeChanged(object s, EventArgs e)
            {
#region OK
                if (s is ListDetailGroupsPage parent)
                {
                    var indentionsWidth = 20;
                    Width = parent.Width - parent.Margin.Right - parent.Margin.Left - parent.Padding.Right - parent.Padding.Left - _controlIndentions * indentionsWidth;
                    Height = parent.Height - parent.Margin.Top - parent.Margin.Bottom - parent.Padding.Top - parent.Padding.Bottom - _controlIndentions * indentionsWidth;
                }
#endregion
            }
        }

        /// <summary>
        /// Home-wizard filter page; its provider works on the List's own filters, while
        /// DetailGroupingFiltersPage works on the Grouping's.
        /// </summary>
        private sealed class FiltersPage : FiltersPageBase
        {
            public FiltersPage(ListDesigner designer)
                : base(designer.ReportItem.Site, new DefaultFiltersPropertyProvider(designer.ReportItem))
            {
            }

            public override Guid UserContext
            {
                get
                {
#region OK
                    return SmartPanelContexts.ListSPFiltersContext;
#endregion
                }
            }
        }

        /// <summary>
        /// Passing false to the base skips the stack layout manager, so the editor is wrapped by
        /// Stack before being added. AutoScroll lets the page scroll when the editor outgrows it.
        /// </summary>
        private sealed class SortingPage : ListWizardPageBase
        {
            public SortingPage(ListDesigner designer)
                : base(designer, false)
            {
#region OK
                AutoScroll = true;
                var sortingEditor = new SortingEditor(ServiceProvider, new SortingPropertyProvider
                {
                    Owner = designer.ReportItem,
                    PropertyDescriptor = TypeDescriptor.GetProperties(typeof(GrapeCity.ActiveReports.PageReportModel.List))["Sorting"],
                    Sorting = designer.ReportItem.Sorting
                });
                Controls.Add(Stack(sortingEditor));
#endregion
            }

            public override Guid UserContext
            {
                get
                {
#region OK
                    return SmartPanelContexts.ListSPSortingContext;
#endregion
                }
            }
        }

        /// <summary>
        /// Data-output page with the element name and output editor above the instance element
        /// output editor.
        /// </summary>
        private sealed class DataOutputPage : ListWizardPageBase
        {
            public DataOutputPage(ListDesigner designer)
                : base(designer)
            {
#region OK
                using (new SuspendLayoutTransaction(this, true))
                {
                    Controls.Add(new ElementNameAndOutputEditor(ServiceProvider, ReportItem, true, true));
                    Controls.Add(new InstanceElementOutputEditor(ServiceProvider, ReportItem));
                }
#endregion
            }

            public override Guid UserContext
            {
                get
                {
#region OK
                    return SmartPanelContexts.ListSPDataOutputContext;
#endregion
                }
            }

            /// <summary>
            /// Edits the DataInstanceElementOutput and DataInstanceName properties of the
            /// component. The two radio buttons map to DataElementOutput.Output and
            /// DataElementOutput.NoOutput, and any other value leaves both unchecked.
            /// </summary>
            private sealed class InstanceElementOutputEditor : DesignerActionContainer
            {
                private ComponentProperty elementOutput;
                private readonly TypedValueEditor nameEditor;
                private readonly RadioButtonEx yesOutputButton;
                private readonly RadioButtonEx noOutputButton;

                /// <summary>
                /// Reads and writes DataInstanceElementOutput through the ComponentProperty created
                /// in the constructor; the getter's cast requires that property to hold a
                /// DataElementOutput.
                /// </summary>
                private DataElementOutput Output
                {
                    get { return (DataElementOutput)elementOutput.GetValue(); }
                    set { elementOutput.SetValue(value); }
                }

                public InstanceElementOutputEditor(IServiceProvider provider, object component):
                    base(provider)
                {
#region OK
                    // Created first because the Output getter, used below to set the initial radio
                    // states, depends on it.
                    elementOutput = ComponentProperty.Create(component, "DataInstanceElementOutput");

                    using (new SuspendLayoutTransaction(this, true))
                    {
                        nameEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, List.InstanceElementName, component, "DataInstanceName");

                        var nameLabel = new LabelEx(ServiceProvider, null);
                        nameLabel.Text = List.InstanceElementOutput;

                        yesOutputButton = new RadioButtonEx(ServiceProvider);
                        yesOutputButton.Text = CommonResources.Yes;
                        // Checked is set before the handler is attached, so showing the current
                        // value does not write it back to the component.
                        yesOutputButton.Checked = Output == DataElementOutput.Output;
                        yesOutputButton.CheckedChanged += OutputChangedHandler;
                        yesOutputButton.Indentions = 1;

                        noOutputButton = new RadioButtonEx(ServiceProvider);
                        noOutputButton.Text = CommonResources.No;
                        noOutputButton.Checked = Output == DataElementOutput.NoOutput;
                        noOutputButton.CheckedChanged += OutputChangedHandler;
                        noOutputButton.Indentions = 1;

                        Controls.Add(nameEditor);
                        Controls.Add(nameLabel);
                        Controls.Add(yesOutputButton);
                        Controls.Add(noOutputButton);
                    }
#endregion
                }

                /// <summary>
                /// Both buttons share this handler, and it reads the buttons rather than the
                /// sender. Whichever button raises the event, the value written is that of the
                /// button now checked, and if neither is checked nothing is written.
                /// </summary>
                private void OutputChangedHandler(object sender, EventArgs e)
                {
#region OK
                    if (yesOutputButton.Checked)
                    {
                        Output = DataElementOutput.Output;
                    }
                    else if (noOutputButton.Checked)
                    {
                        Output = DataElementOutput.NoOutput;
                    }
#endregion
                }
            }
        }

        /// <summary>
        /// Common base for every List page: it keeps the designer, its List and a property provider
        /// created once from the List, and by default stacks child controls vertically.
        /// </summary>
        private class ListWizardPageBase : DesignerActionPage
        {
            private readonly ListDesigner designer;
            private readonly GrapeCity.ActiveReports.PageReportModel.List reportItem;
            private readonly PropertyItemProvider _properties;
            /// <summary>
            /// Defaults to the stack layout; among these pages only SortingPage passes false.
            /// </summary>
            protected ListWizardPageBase(ListDesigner designer)
                : this(designer, true)
            {
#region OK
#endregion
            }
            
            /// <summary>
            /// The page title passed to the base is empty. The stack layout manager is registered
            /// in ComponentsToDispose so the page keeps it for disposal.
            /// </summary>
            protected ListWizardPageBase(ListDesigner designer, bool useStackLayoutManager)
                : base(designer.ReportItem.Site, "")
            {
#region OK
                this.designer = designer;
                reportItem = designer.ReportItem;
                // Created once per page, so Properties and the Grouping lookup built on it reuse
                // one provider.
                _properties = PropertyItemProvider.Create(reportItem);

                if (useStackLayoutManager)
                {
                    var layoutManager = new StackLayoutManager(this, ServiceProvider);
                    layoutManager.Direction = StackLayoutDirection.Vertical;
                    ComponentsToDispose.Add(layoutManager);
                }
#endregion
            }

            protected GrapeCity.ActiveReports.PageReportModel.List ReportItem { get { return reportItem; } }

            protected ListDesigner Designer { get { return designer; } }

            protected PropertyItemProvider Properties => _properties;
        }
    }
} 
