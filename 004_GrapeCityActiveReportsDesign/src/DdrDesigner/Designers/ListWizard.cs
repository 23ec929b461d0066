/*
 * Builds the smart-panel wizard pages for a List report item. It covers general settings,
 * visibility, navigation, filters, sorting and data output, plus a nested set of pages for the
 * list's detail grouping. Most pages derive from ListWizardPageBase, which stores the designer,
 * its List report item and a property provider, and can stack child controls vertically. Each page
 * adds editor controls bound to the List or to its Grouping, and reports a UserContext Guid naming
 * the smart-panel context it stands for. ListDetailGroupsPage hosts a child smart panel and takes
 * its UserContext from that panel's current step; DetailGroupingLayoutPage resizes itself whenever
 * that owner page changes size.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Extensibility;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl;
using SD = System.Diagnostics;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Chart;
using GrapeCity.ActiveReports.Drawing;
using g = GrapeCity.ActiveReports.Chart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services;
using System.Globalization;
using System.IO;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	internal static partial class ListWizard
	{
		#region List Detail Groups
        private sealed partial class ListDetailGroupsPage : DetailGroupingPageBase
        {
            /// <summary>
            /// Uses the untitled base constructor, so no heading is added and the virtual
            /// InitializeComponent is not run; this page builds its own content instead.
            /// </summary>
            public ListDetailGroupsPage(ListDesigner designer)
                :base(designer)
            {
                InitializeComponents();
            }

            private void InitializeComponents()
            {
                // The child panel is created before anything else because Dispose and UserContext
                // both read it, and it must exist before the wizard group is assigned below.
                _childPanel = new SmartPanelControl(ServiceProvider);

                using (new SuspendLayoutTransaction(this))
                {
                    // Clearing first leaves the child panel as the only control, so it alone fills
                    // the page.
                    Controls.Clear();

                    // The wizard group is built from the designer, with this page passed in as its
                    // owner.
                    _childPanel.WizardGroup = BuildDetailGroupChildSmartPanel(Designer, this);

                    _childPanel.Dock = DockStyle.Fill;
                    _childPanel.Style = SmartPanelStyle.DocumentView;

                    Controls.Add(_childPanel);
                }
            }

            /// <summary>
            /// Clean up any resources being used.
            /// </summary>
            protected override void Dispose(bool disposing)
            {
                // The wizard group is disposed explicitly before the base disposal; this needs
                // _childPanel to be set, which the constructor guarantees.
                if (_childPanel.WizardGroup != null)
                    _childPanel.WizardGroup.Dispose();

                base.Dispose(disposing);
            }

            public override Guid UserContext
            {
                // The value follows whichever step is current in the child wizard group, so it
                // changes as the user moves between steps; WizardGroup and its CurrentStep must
                // both be set when it is read.
                get { return _childPanel.WizardGroup.CurrentStep.Page.UserContext; }
            }
        }

        private sealed partial class DetailGroupingGeneralPage : DetailGroupingPageBase
        {
            public DetailGroupingGeneralPage(ListDesigner designer)
                : base(designer, ListSmartPanel.DetailGroupingGeneralTitle)
            {
            }

            /// <summary>
            /// Runs from the titled base constructor inside a layout suspension; calling base first
            /// adds the heading, so the editor is placed after it.
            /// </summary>
            protected override void InitializeComponent()
            {
                base.InitializeComponent();

                editor = new GeneralGroupsEditor(ServiceProvider, new GroupingWrapper(Grouping, (ReportItem)Designer.Component), true);
                editor.SetInitialGroupName(string.Format(CultureInfo.InvariantCulture, "{0}_Detail_Group", ReportItem.Name));
                Controls.Add(editor);
            }

            /// <summary>
            /// Clean up any resources being used.
            /// </summary>
            protected override void Dispose(bool disposing)
            {
                if (disposing)
                {
                    // Clearing the field after disposal means a repeated Dispose call skips the
                    // editor.
                    if (editor != null)
                    {
                        editor.Dispose();
                        editor = null;
                    }
                }

                base.Dispose(disposing);
            }

            public override Guid UserContext
            {
                get { return SmartPanelContexts.ListDetailGroupingSPGeneralContext; }
            }
        }

        private sealed partial class DetailGroupingFiltersPage : FiltersPageBase
        {
            /// <summary>
            /// The GroupingFiltersProvider points the editor at the Grouping's filters, whereas
            /// FiltersPage edits the List's own filters through DefaultFiltersPropertyProvider.
            /// </summary>
            public DetailGroupingFiltersPage(ListDesigner designer)
                : base(designer.ReportItem.Site, new GroupingFiltersProvider(designer))
            {
                AutoScroll = true;
            }

            public override Guid UserContext
            {
                get { return SmartPanelContexts.ListDetailGroupingSPFiltersContext; }
            }

            private sealed partial class GroupingFiltersProvider : IFiltersPropertyProvider
            {
                public GroupingFiltersProvider(ListDesigner designer)
                {
                    _listDesigner = designer;
                }

                public IComponent Owner
                {
                    get { return _listDesigner.ReportItem; }
                }

                public PropertyDescriptor PropertyDescriptor
                {
                    get { return null; }
                }

                public IList<Filter> Filters
                {
                    // Returns the Grouping's own filter list, so edits made through it change that
                    // Grouping directly; ReportItem.Grouping must be non-null.
                    get { return _listDesigner.ReportItem.Grouping.Filters; }
                }

                public void Update()
                {
                }
            }
        }

        private sealed class DetailGroupingSortingPage : DetailGroupingPageBase
        {
            public DetailGroupingSortingPage(ListDesigner designer)
                : base(designer, ListSmartPanel.DetailGroupingSortingTitle)
            {
            }

            /// <summary>
            /// AutoScroll is set before base.InitializeComponent adds the heading, so the heading
            /// and the editor share one scrolling area.
            /// </summary>
            protected override void InitializeComponent()
            {
                AutoScroll = true;

                base.InitializeComponent();

                var editor = new SortingEditor(ServiceProvider,
                    new SortingPropertyProvider
                    {
                        Owner = ReportItem,
                        PropertyDescriptor = TypeDescriptor.GetProperties(typeof(List))["Sorting"],
                        Sorting = ReportItem.Sorting
                    });

                Controls.Add(editor);
            }
            public override Guid UserContext
            {
                get { return SmartPanelContexts.ListSPDetailGroupingContext; }
            }
        }

        private sealed class DetailGroupingDataOutputPage : DetailGroupingPageBase
        {
            public DetailGroupingDataOutputPage(ListDesigner designer)
                : base(designer, ListSmartPanel.DetailGroupingDataOutputTitle)
            {
            }

            protected override void InitializeComponent()
            {
                base.InitializeComponent();

                var editor = new GroupingDataOutputEditor(ServiceProvider, Grouping);

                Controls.Add(editor);
            }
            public override Guid UserContext
            {
                get { return SmartPanelContexts.ListDetailGroupingSPDataOutputContext; }
            }
        }

        private partial class DetailGroupingPageBase : ListWizardPageBase
        {
            protected DetailGroupingPageBase(ListDesigner designer)
                : base(designer)
            {
            }

            /// <summary>
            /// Read by name through the PropertyItemProvider; the as-cast yields null instead of
            /// throwing when the value is not a Grouping.
            /// </summary>
            protected Grouping Grouping
            {
                get { return Properties["Grouping"] as Grouping; }
            }

            /// <summary>
            /// Passes true so the vertical stack manager is created, then adds the title and
            /// controls inside a layout suspension so layout runs once at the end.
            /// </summary>
            protected DetailGroupingPageBase(ListDesigner designer, string title)
                : base(designer, true)
            {
                this.title = title;

                using (new SuspendLayoutTransaction(this))
                {
                    // This virtual call dispatches to the derived override before the derived
                    // constructor body runs, so overrides must not depend on state that body sets.
                    InitializeComponent();
                }
            }

            /// <summary>
            /// Adds the heading docked to the top; overrides call this first so the heading comes
            /// before their own controls.
            /// </summary>
            protected virtual void InitializeComponent()
            {
                ChildPanelHeadingLabel heading = new ChildPanelHeadingLabel(ServiceProvider);
                heading.Text = title;
                heading.Dock = DockStyle.Top;

                Controls.Add(heading);
            }
        }
        #endregion
        #region List

        private sealed class GeneralPage : ListWizardPageBase
        {

            public GeneralPage(ListDesigner designer)
                : base(designer)
            {

                using (new SuspendLayoutTransaction(this, true))
                {
                    Controls.Add(new ReportItemNameAndToolTipEditor(this.ServiceProvider, ReportItem));

                    Controls.Add(new DataSetNameEditor(this.ServiceProvider, this.ReportItem));

                    // The NewSection and ConsumeWhiteSpace editors are added only when
                    // designer.HasAny returns true for that name.
                    if (designer.HasAny("NewSection"))
                        Controls.Add(Editor(ReportItem, "NewSection", CommonSmartPanel.NewSectionGeneralTab));
                    if (designer.HasAny("ConsumeWhiteSpace"))
                        Controls.Add(Editor(ReportItem, "ConsumeWhiteSpace", CommonSmartPanel.ConsumeWhiteSpace));

                    // The page-break editor is left out for FPL and dashboard reports.
                    if (!DesignerHelper.IsFplReport(ReportItem) && !DesignerHelper.IsDashboardReport(ReportItem))
                        Controls.Add(new PageBreaksEditor(ServiceProvider, ReportItem,
                            ListSmartPanel.ListSmartPanelPageBreakAtStartLabel,
                            ListSmartPanel.ListSmartPanelPageBreakAtEndLabel,
                            ListSmartPanel.ListSmartPanelKeepTogetherLabel,
                            true));
                }
            }

            public override Guid UserContext
            {
                get { return SmartPanelContexts.ListSPGeneralContext; }
            }
        }

        private sealed class VisibilityPage : ListWizardPageBase
        {
            public VisibilityPage(ListDesigner designer)
                : base(designer)
            {
                using (new SuspendLayoutTransaction(this, true))
                {
                    Controls.Add(new VisibilityEditor(this.ServiceProvider, 
                        new VisibilityWrapper(ReportItem.Visibility, ReportItem)));
                }
            }
            public override Guid UserContext
            {
                get { return SmartPanelContexts.ListSPVisibilityContext; }
            }
        }

        private sealed class NavigationPage : ListWizardPageBase
        {
            public NavigationPage(ListDesigner designer)
                : base(designer)
            {
                // Unlike the other pages, these controls are added without a layout suspension.
                Controls.Add(new DocumentMapLabelAndBookmarkId(this.ServiceProvider, ReportItem));
                Controls.Add(new ActionEditor(ServiceProvider, 
                    new DesignAction(ReportItem, ReportItem.Action)));
            }
            public override Guid UserContext
            {
                get { return SmartPanelContexts.ListSPNavigationContext; }
            }
        }

        #region List Action
        /// <summary>
        /// Holds only the action editor and returns the same UserContext as NavigationPage, so both
        /// pages map to one smart-panel context.
        /// </summary>
        private sealed class ListActionPage : ListWizardPageBase
        {
            public ListActionPage(ListDesigner designer)
                : base(designer)
            {
                Controls.Add(new ActionEditor(this.ServiceProvider,
                    new DesignAction(ReportItem, ReportItem.Action)));
            }
            public override Guid UserContext
            {
                get { return SmartPanelContexts.ListSPNavigationContext; }
            }
        }
        #endregion

        private sealed partial class DetailGroupingLayoutPage : DetailGroupingPageBase
        {
            /// <summary>
            /// The owner is stored so this page can match its size; the untitled base constructor
            /// means no heading is added.
            /// </summary>
            public DetailGroupingLayoutPage(ListDesigner designer, ListDetailGroupsPage owner)
                :base(designer)
            {
                // A single indentation level is used both to indent the child editors and to
                // shrink this page's size in WhenOwnerSizeChanged.
                _controlIndentions = 1;
                _owner = owner;
                InitializeComponents();
            }

            private void InitializeComponents()
            {
                // The handler is wired up before any controls are built; InitializeControls must
                // run before ConfigureLayout, which adds the controls it creates.
                ConvfigureHandlers();
                InitializeControls();
                ConfigureLayout();
            }

            private void InitializeControls()
            {
                // Each of the three editors gets its own GroupingWrapper over the same Grouping
                // and List.
                _layoutCheckBoxGroup = new LayoutCheckBoxGroup(ServiceProvider,
                    new GroupingWrapper(Grouping, (ReportItem)Designer.Component), false, true);
                _layoutCheckBoxGroup.Indentions = _controlIndentions;

                _pageBreakEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove,
                    ListSmartPanel.PageBreakLocationTitle, new GroupingWrapper(Grouping, (ReportItem)Designer.Component),
                    "PageBreakLocation");
                _pageBreakEditor.Indentions = _controlIndentions;

                _newPageEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove,
                    ListSmartPanel.NewPageTitle, new GroupingWrapper(Grouping, (ReportItem)Designer.Component),
                    "NewPage");
                _newPageEditor.Indentions = _controlIndentions;
            }

            private void ConfigureLayout()
            {
                // Dashboard reports get only the layout check boxes; the page-break location and
                // new-page editors are skipped.
                if (!DesignerHelper.IsDashboardReport(Designer.ReportItem))
                {
                    Controls.Add(_pageBreakEditor);
                    Controls.Add(_newPageEditor);
                }
                
                Controls.Add(_layoutCheckBoxGroup);
            }

            private void ConvfigureHandlers()
            {
                _owner.SizeChanged += WhenOwnerSizeChanged;
            }

            /// <summary>
            /// The page is relevant only when designer.HasAny returns true for NewPage or
            /// PageBreakLocation.
            /// </summary>
            public static bool IsVisibleForComponent(ListDesigner designer)
            {
                return designer.HasAny("NewPage", "PageBreakLocation");
            }

            private void WhenOwnerSizeChanged(object sender, EventArgs e)
            {
                // The as-cast ignores events from any sender that is not a ListDetailGroupsPage.
                ListDetailGroupsPage page = sender as ListDetailGroupsPage;
                if (page != null)
                {
                    int indentionSize = 20;

                    // Example: an owner 400 wide with margins 3+3, padding 5+5 and one indentation
                    // of 20 gives 400-6-10-20 = 364; the height below is worked out the same way
                    // from the top and bottom values.
                    Width = page.Width - page.Margin.Right - page.Margin.Left - page.Padding.Right - page.Padding.Left - ((_controlIndentions) * indentionSize);
                    Height = page.Height - page.Margin.Top - page.Margin.Bottom - page.Padding.Top - page.Padding.Bottom - ((_controlIndentions) * indentionSize);
                }
            }
        }

        #endregion

        private sealed class FiltersPage : FiltersPageBase
        {
            /// <summary>
            /// The default provider edits the List's own filters rather than its Grouping's
            /// filters.
            /// </summary>
            public FiltersPage(ListDesigner designer)
                : base(designer.ReportItem.Site, new DefaultFiltersPropertyProvider(designer.ReportItem))
            {
            }

            public override Guid UserContext
            {
                get { return SmartPanelContexts.ListSPFiltersContext; }
            }
        }

        private sealed class SortingPage : ListWizardPageBase
        {
            /// <summary>
            /// Passing false skips the stack layout manager; the editor is wrapped with Stack
            /// before it is added.
            /// </summary>
            public SortingPage(ListDesigner designer)
                : base(designer, false)
            {
                AutoScroll = true;

                var editor = new SortingEditor(ServiceProvider,
                    new SortingPropertyProvider
                    {
                        Owner = designer.ReportItem,
                        PropertyDescriptor = TypeDescriptor.GetProperties(typeof(List))["Sorting"],
                        Sorting = designer.ReportItem.Sorting
                    });

                Controls.Add(Stack(editor));
            }
            public override Guid UserContext
            {
                get { return SmartPanelContexts.ListSPSortingContext; }
            }
        }

        private sealed partial class DataOutputPage : ListWizardPageBase
        {
            public DataOutputPage(ListDesigner designer)
                : base(designer)
            {
                using (new SuspendLayoutTransaction(this, true))
                {
                    Controls.Add(new ElementNameAndOutputEditor(ServiceProvider, ReportItem, true, true));

                    Controls.Add(new InstanceElementOutputEditor(ServiceProvider, ReportItem));
                }
            }

            public override Guid UserContext
            {
                get { return SmartPanelContexts.ListSPDataOutputContext; }
            }

            private sealed partial class InstanceElementOutputEditor : DesignerActionContainer
            {
                /// <summary>
                /// Reads and writes DataInstanceElementOutput through the ComponentProperty created
                /// in the constructor; the cast requires the stored value to be a
                /// DataElementOutput.
                /// </summary>
                private DataElementOutput Output
                {
                    get { return (DataElementOutput)elementOutput.GetValue(); }
                    set { elementOutput.SetValue(value); }
                }

                public InstanceElementOutputEditor(IServiceProvider serviceProvider, object source)
                    :base(serviceProvider)
                {
                    // This must come before the radio buttons, because their initial Checked
                    // states read Output.
                    elementOutput = ComponentProperty.Create(source, "DataInstanceElementOutput");

                    using (new SuspendLayoutTransaction(this, true))
                    {
                        nameEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, ListSmartPanel.InstanceElementName,
                            source, "DataInstanceName");

                        LabelEx label = new LabelEx(ServiceProvider);
                        label.Text = ListSmartPanel.InstanceElementOutput;

                        yesOutputButton = new RadioButtonEx(ServiceProvider);
                        yesOutputButton.Text = CommonSmartPanel.Yes;
                        // Only Output and NoOutput map to a button; any other value leaves both
                        // buttons unchecked.
                        yesOutputButton.Checked = Output == DataElementOutput.Output;
                        // The handler is attached after Checked is set, so setting the initial
                        // state does not write back to the property.
                        yesOutputButton.CheckedChanged += OutputChangedHandler;
                        yesOutputButton.Indentions = 1;

                        noOutputButton = new RadioButtonEx(ServiceProvider);
                        noOutputButton.Text = CommonSmartPanel.No;
                        noOutputButton.Checked = Output == DataElementOutput.NoOutput;
                        noOutputButton.CheckedChanged += OutputChangedHandler;
                        noOutputButton.Indentions = 1;

                        Controls.Add(nameEditor);
                        Controls.Add(label);

                        Controls.Add(yesOutputButton);
                        Controls.Add(noOutputButton);
                    }
                }

                /// <summary>
                /// The handler reads both buttons' states rather than the sender, so it gives the
                /// same result whichever button raised the event; when neither is checked, nothing
                /// is written.
                /// </summary>
                private void OutputChangedHandler(object sender, EventArgs e)
                {
                    if (yesOutputButton.Checked)
                        Output = DataElementOutput.Output;
                    else if (noOutputButton.Checked)
                        Output = DataElementOutput.NoOutput;
                }
            }
        }

        #region List main wizard page

        private partial class ListWizardPageBase : DesignerActionPage
        {
            protected ListWizardPageBase(ListDesigner designer)
                : this(designer, true)
            {
            }

            /// <summary>
            /// The site comes from the report item, and an empty string is passed as the second
            /// base argument.
            /// </summary>
            protected ListWizardPageBase(ListDesigner designer, bool createStackLayoutManager)
                :base(designer.ReportItem.Site, "")
            {
                this.designer = designer;

                reportItem = designer.ReportItem;

                // One property provider is created per page; it is later used to look up values
                // such as Grouping by name.
                _properties = PropertyItemProvider.Create(reportItem);

                if (createStackLayoutManager)
                {
                    StackLayoutManager mngr = new StackLayoutManager(this, this.ServiceProvider);
                    mngr.Direction = StackLayoutDirection.Vertical;

                    // The manager is not stored in a field; it is only registered in
                    // ComponentsToDispose.
                    ComponentsToDispose.Add(mngr);
                }
            }

            protected List ReportItem
            {
                get { return reportItem; }
            }

            protected ListDesigner Designer
            {
                get { return designer; }
            }

            protected PropertyItemProvider Properties
            {
                get { return _properties; }
            }
        }

        #endregion

    }
}
