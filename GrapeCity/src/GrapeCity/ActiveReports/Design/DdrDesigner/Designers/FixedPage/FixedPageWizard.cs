/*
 * Builds the smart-panel wizards for a fixed page designer: a home wizard with general, grouping,
 * sorting, filters and data output steps, a wizard holding only the grouping step, and a child
 * wizard for the page's group. Each step wraps one of the nested page classes, and most of them
 * derive from a shared base that keeps the designer, its FixedPage and a property provider. The
 * grouping page embeds a nested SmartPanelControl filled from the child builder, so group settings
 * are reached through that page. The filter pages plug a small provider into FiltersPageBase that
 * points at either the page's own filters or its group's filters.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FixedPage
{
	internal sealed class FixedPageWizard
	{
		/// <summary>
		/// Adds five steps in this sequence, each pairing a page with titles and a 16-pixel icon.
		/// Every page is bound to the same designer, and the group is created on the report item's
		/// site.
		/// </summary>
		public static IWizardNavigator BuildFixedPageHomePage(FixedPageDesigner designer)
		{
			var sp = designer.ReportItem.Site;
			var wizardGroup = new WizardGroup(null, null, sp);
			// Passing true makes the base page attach a vertical stack layout before the general
			// editors are added.
			wizardGroup.Steps.Add(
				new WizardStep(wizardGroup, new GeneralPage(designer, true),
					CommonSmartPanel.FixedPageSmartPanelGeneralPageTitle, CommonSmartPanel.FixedPageSmartPanelGeneralTitle,
					ListSmartPanel.General_16));
			// GroupingPage takes no flag: it always asks the base for the stack layout and always
			// builds its nested child panel.
			wizardGroup.Steps.Add(
				new WizardStep(wizardGroup, new GroupingPage(designer), CommonSmartPanel.FixedPageSmartPanelGroupingMainPageTitle,
					CommonSmartPanel.FixedPageSmartPanelGroupingMainName, TextBoxSmartPanel.Navigation_16));
			wizardGroup.Steps.Add(
				new WizardStep(wizardGroup, new SortingPage(designer, true),
					CommonSmartPanel.FixedPageSmartPanelSortingPageTitle, CommonSmartPanel.FixedPageSmartPanelSortingTitle,
					ListSmartPanel.Sorting_16));
			wizardGroup.Steps.Add(
				new WizardStep(wizardGroup, new FiltersPage(designer),
					CommonSmartPanel.FixedPageSmartPanelFiltersPageTitle, CommonSmartPanel.FixedPageSmartPanelFiltersTitle,
					ListSmartPanel.Filters_16));
			wizardGroup.Steps.Add(
				new WizardStep(wizardGroup, new DataOutputPage(designer, true),
					CommonSmartPanel.FixedPageSmartPanelDataOutputPageTitle, CommonSmartPanel.FixedPageSmartPanelDataOutputTitle,
					ListSmartPanel.DataOutput_16));
			return wizardGroup;
		}
		/// <summary>
		/// Holds only the grouping step, so the nested group editors can be shown without the other
		/// home steps.
		/// </summary>
		public static IWizardNavigator BuildFixedPageGroupSmartPanel(FixedPageDesigner designer)
		{
			var sp = designer.ReportItem.Site;
			var wizardGroup = new WizardGroup(null, null, sp);
			wizardGroup.Steps.Add(
				new WizardStep(wizardGroup, new GroupingPage(designer), CommonSmartPanel.FixedPageSmartPanelGroupingMainPageTitle,
					CommonSmartPanel.FixedPageSmartPanelGroupingMainName, TextBoxSmartPanel.Navigation_16));
			return wizardGroup;
		}
		/// <summary>
		/// Returns the concrete WizardGroup rather than the navigator interface because
		/// GroupingPage assigns it to SmartPanelControl.WizardGroup. Its four steps edit the page's
		/// Grouping: general settings, group filters, data output and layout.
		/// </summary>
		public static WizardGroup BuildFixedPageGroupChildSmartPanel(FixedPageDesigner designer)
		{
			var group = new WizardGroup(null, null, designer.ReportItem.Site);
			group.Steps.Add(
				new WizardStep(group, new FixedPageGroupGeneralPage(designer, true),
					CommonSmartPanel.FixedPageSmartPanelGroupingGeneralPageTitle,
					TableSmartPanel.Detail_Grouping_16));
			group.Steps.Add(
				new WizardStep(group, new FixedPageGroupFiltersPage(designer),
					CommonSmartPanel.FixedPageSmartPanelDetailGroupingFiltersPageTitle,
					CommonSmartPanel.Filters_16));
			group.Steps.Add(
				new WizardStep(group, new FixedPageGroupDataOutputPage(designer, true),
					CommonSmartPanel.FixedPageSmartPanelGroupingDataOutputPageTitle,
					CommonSmartPanel.Data_Output_16));
			group.Steps.Add(
				new WizardStep(group, new FixedPageGroupLayoutPage(designer, true),
					CommonSmartPanel.FixedPageSmartPanelGroupingLayoutPageTitle,
					CommonSmartPanel.Data_Output_16));
			return group;
		}
		/// <summary>
		/// Shared base for the fixed page panels: it keeps the designer, its FixedPage and a
		/// PropertyItemProvider over that page for the derived pages to read.
		/// </summary>
		private class FixedPageSmartPanelPageBase : DesignerActionPage
		{
			private readonly FixedPageDesigner _designer;
			private readonly GrapeCity.ActiveReports.PageReportModel.FixedPage _reportItem;
			private readonly PropertyItemProvider _properties;
			/// <summary>
			/// The fields are set before the early return, so ReportItem, Designer and Grouping
			/// work even when initializeComponents is false. Only the layout manager depends on the
			/// flag, and it is registered in ComponentsToDispose so it is disposed with the page.
			/// </summary>
			protected FixedPageSmartPanelPageBase(FixedPageDesigner designer, bool initializeComponents, string typename) : base(designer.ReportItem.Site, typename)
			{
				_designer = designer;
				_reportItem = designer.FixedPage;
				_properties = PropertyItemProvider.Create(_reportItem);
				if (!initializeComponents) return;
				var layoutManager = new StackLayoutManager(this, ServiceProvider)
					{
						Direction = StackLayoutDirection.Vertical,
					};
				ComponentsToDispose.Add(layoutManager);
			}
			protected GrapeCity.ActiveReports.PageReportModel.FixedPage ReportItem => _reportItem;
			protected FixedPageDesigner Designer => _designer;
			/// <summary>
			/// Read through the property provider on each access. The 'as' cast yields null when
			/// the value is missing or is not a Grouping.
			/// </summary>
			protected Grouping Grouping => _properties["Grouping"] as Grouping;
		}
		private sealed class GeneralPage : FixedPageSmartPanelPageBase
		{
			public GeneralPage(FixedPageDesigner designer, bool initializeComponents) : base(designer, initializeComponents, "General_Panel")
			{
				// Both editors are added while layout is suspended, and the true argument asks for
				// a layout pass when the transaction ends.
				using (new SuspendLayoutTransaction(this, true))
				{
					Controls.Add(new ReportItemNameEditor(ServiceProvider, ReportItem));
					// Binds a label-above editor to the page's DataSetName property.
					var t = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DataSetSmartPanel.DataSetNameLabelText, ReportItem, "DataSetName");
					Controls.Add(t);
				}
			}
			public override Guid UserContext => SmartPanelContexts.ListSPGeneralContext;
		}
		private sealed class GroupingPage : FixedPageSmartPanelPageBase
		{
			public GroupingPage(FixedPageDesigner designer) : base(designer, true, "Grouping_Panel")
			{
				InitializeComponents();
			}
			private void InitializeComponents()
			{
				// The child panel is created before layout is suspended. Controls.Clear then
				// removes anything already on the page, so the nested panel becomes its only
				// control.
				_childPanel = new SmartPanelControl(ServiceProvider);
				using (new SuspendLayoutTransaction(this))
				{
					Controls.Clear();
					// The nested wizard shows the four group steps and fills the whole page.
					_childPanel.WizardGroup = BuildFixedPageGroupChildSmartPanel(Designer);
					_childPanel.Dock = DockStyle.Fill;
					_childPanel.Style = SmartPanelStyle.DocumentView;
					Controls.Add(_childPanel);
				}
			}
			#region Implementation
			private SmartPanelControl _childPanel;
			/// <summary>
			/// Disposes the nested panel and nulls the field, so a second Dispose call does not
			/// reach it again.
			/// </summary>
			protected override void Dispose(bool disposing)
			{
				if (disposing)
				{
					if (_childPanel != null)
					{
						_childPanel.Dispose();
						_childPanel = null;
					}
				}
				base.Dispose(disposing);
			}
			public override Guid UserContext => SmartPanelContexts.ListDetailGroupingSPGeneralContext;
			#endregion
		}
		private sealed class FixedPageGroupGeneralPage : FixedPageSmartPanelPageBase
		{
			public FixedPageGroupGeneralPage(FixedPageDesigner designer, bool initializeComponents) : base(designer, initializeComponents, "General_Panel")
			{
				// Runs whatever the flag says. The group name is seeded as "<page name>_Group", so
				// a page named FixedPage1 gets FixedPage1_Group.
				InitializeComponent();
			}
			private void InitializeComponent()
			{
				_headingLabel = new ChildPanelHeadingLabel(ServiceProvider);
				_groupsGeneralEditor = new GeneralGroupsEditor(ServiceProvider, new Tools.GroupingWrapper(Grouping, ReportItem),
					CommonSmartPanel.DocumentMapLabel, true, true, false);
				_groupsGeneralEditor.SetInitialGroupName(string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}_Group", ReportItem.Name));
				using (new SuspendLayoutTransaction(this))
				{
					Controls.Clear();
					_headingLabel.Dock = DockStyle.Top;
					_headingLabel.TabIndex = 0;
					_headingLabel.Text = CommonSmartPanel.General;
					Controls.Add(_headingLabel);
					Controls.Add(_groupsGeneralEditor);
				}
			}
			#region Implementation
			private ChildPanelHeadingLabel _headingLabel;
			private GeneralGroupsEditor _groupsGeneralEditor;
			private bool _suspendEvents;
			private string _currentName = string.Empty;
			#endregion
		}
		private sealed class FixedPageGroupDataOutputPage : FixedPageSmartPanelPageBase
		{
			public FixedPageGroupDataOutputPage(FixedPageDesigner designer, bool initializeComponents) : base(designer, initializeComponents, "DataOutput_Panel")
			{
				// The editor wraps ReportItem.Grouping read directly from the page, not the
				// Grouping property that goes through the property provider.
				InitializeComponent();
			}
			private void InitializeComponent()
			{
				_headingLabel = new ChildPanelHeadingLabel(ServiceProvider);
				_dataOutputEditor = new GroupingDataOutputEditor(ServiceProvider, new Tools.GroupingWrapper(ReportItem.Grouping, ReportItem));
				using (new SuspendLayoutTransaction(this, true))
				{
					Controls.Clear();
					_headingLabel.TabIndex = 0;
					_headingLabel.Text = ChartDataSmartPanel.DataOutput;
					Controls.Add(_headingLabel);
					Controls.Add(_dataOutputEditor);
				}
			}
			#region Implementation
			private ChildPanelHeadingLabel _headingLabel;
			private GroupingDataOutputEditor _dataOutputEditor;
			#endregion
		}
		private sealed class FixedPageGroupLayoutPage : FixedPageSmartPanelPageBase
		{
			public FixedPageGroupLayoutPage(FixedPageDesigner designer, bool initializeComponents) : base(designer, initializeComponents, "Layout_Panel")
			{
				using (new SuspendLayoutTransaction(this, true))
				{
					// The designer's component is cast to ReportItem for the wrapper. This cast
					// throws if the component is of any other type.
					Controls.Add(new LayoutCheckBoxGroup(ServiceProvider, new GrapeCity.ActiveReports.Design.DdrDesigner.Tools.GroupingWrapper(Grouping,
						(GrapeCity.ActiveReports.PageReportModel.ReportItem) Designer.Component), false, true));
				}
			}
		}
		private sealed class SortingPage : FixedPageSmartPanelPageBase
		{
			/// <summary>
			/// The sorting editor is added whatever initializeComponents says and fills the page.
			/// Its provider gets the FixedPage as owner, the page's Sorting property descriptor and
			/// the live Sorting collection.
			/// </summary>
			public SortingPage(FixedPageDesigner designer, bool initializeComponents) : base(designer, initializeComponents, "Sorting_Panel")
			{
				var sortingEditor = new SortingEditor(ServiceProvider, new SortingPropertyProvider()
				{
					Owner = designer.FixedPage,
					PropertyDescriptor = TypeDescriptor.GetProperties(typeof(GrapeCity.ActiveReports.PageReportModel.FixedPage))["Sorting"],
					Sorting = designer.FixedPage.Sorting
				})
				{
					Dock = DockStyle.Fill
				};
				Controls.Add(sortingEditor);
			}
		}
		private sealed class FiltersPage : FiltersPageBase
		{
			/// <summary>
			/// Reuses the shared filters UI and supplies only a provider aimed at the page's own
			/// Filters list.
			/// </summary>
			public FiltersPage(FixedPageDesigner designer) : base(designer.ReportItem.Site, new FplFiltersPropertyProvider(designer)) { }
			private sealed class FplFiltersPropertyProvider : IFiltersPropertyProvider
			{
				private readonly FixedPageDesigner _fixedPageDesigner;
				public FplFiltersPropertyProvider(FixedPageDesigner designer)
				{
					this._fixedPageDesigner = designer;
					this.Owner = designer.FixedPage;
					this.PropertyDescriptor = TypeDescriptor.GetProperties(typeof(GrapeCity.ActiveReports.PageReportModel.FixedPage))["Filters"];
				}
				public IComponent Owner { get; private set; }
				public PropertyDescriptor PropertyDescriptor { get; private set; }
				/// <summary>
				/// Read from the designer on every access, so edits go straight into the page's
				/// current collection.
				/// </summary>
				public System.Collections.Generic.IList<Filter> Filters => _fixedPageDesigner.FixedPage.Filters;
				/// <summary>
				/// Does nothing, because edits are already made in place on the list returned by
				/// Filters.
				/// </summary>
				public void Update() { }
			}
		}
		private sealed class FixedPageGroupFiltersPage : FiltersPageBase
		{
			public FixedPageGroupFiltersPage(FixedPageDesigner designer) : base(designer.ReportItem.Site, new FplFiltersPropertyProvider(designer)) { }
			private sealed class FplFiltersPropertyProvider : IFiltersPropertyProvider
			{
				private readonly FixedPageDesigner _fixedPageDesigner;
				public FplFiltersPropertyProvider(FixedPageDesigner designer)
				{
					this._fixedPageDesigner = designer;
					this.Owner = designer.FixedPage;
					// Points at the Grouping property descriptor because the list being edited
					// lives on the group, not on the page itself.
					this.PropertyDescriptor = TypeDescriptor.GetProperties(typeof (GrapeCity.ActiveReports.PageReportModel.FixedPage))["Grouping"];
				}
				public IComponent Owner { get; private set; }
				public PropertyDescriptor PropertyDescriptor { get; private set; }
				/// <summary>
				/// Needs FixedPage.Grouping to be non-null, since Filters is read from it with no
				/// null check.
				/// </summary>
				public System.Collections.Generic.IList<Filter> Filters => _fixedPageDesigner.FixedPage.Grouping.Filters;
				public void Update() { }
			}
		}
		private sealed class DataOutputPage : FixedPageSmartPanelPageBase
		{
			/// <summary>
			/// Adds a single editor for the page's data element name and output, then runs a layout
			/// pass when the transaction ends.
			/// </summary>
			public DataOutputPage(FixedPageDesigner designer, bool initializeComponents) : base(designer, initializeComponents, "DataOutput_Panel")
			{
				using (new SuspendLayoutTransaction(this, performLayout: true))
				{
					Controls.Add(new ElementNameAndOutputEditor(ServiceProvider, ReportItem));
				}
			}
		}
	}
}
