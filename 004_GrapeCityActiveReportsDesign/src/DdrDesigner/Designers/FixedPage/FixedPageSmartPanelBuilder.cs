/*
 * Builds the smart panel wizards that the designer shows for a fixed page report item. The home
 * wizard holds general, grouping, sorting, filters and data output steps. Its grouping step embeds
 * a nested panel whose steps edit the page's Grouping: general, filters, data output and layout.
 * Most pages derive from a shared base that captures the designer, the fixed page and a property
 * provider, and can attach a vertical stack layout manager. The two filters pages go through
 * FiltersPageBase instead, with providers pointing at either the page's own Filters or its
 * grouping's Filters.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Resources.SmartPanels;
using GrapeCity.ActiveReports.Design.Win.Internal;
using Pbi = GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FixedPage
{
	internal static class FixedPageSmartPanelBuilder
	{
		/// <summary>
		/// Adds five steps, each wrapping a new page bound to the same designer. Every step takes a
		/// title, a name and an icon from the resources. The GroupingPage step builds its own child
		/// wizard, so the group editors appear nested inside this one.
		/// </summary>
		public static IWizardNavigator BuildFixedPageHomePage(FixedPageDesigner designer)
		{
			var sp = designer.ReportItem.Site;
			var wizardGroup = new WizardGroup(null, null, sp);

			wizardGroup.Steps.Add(new WizardStep(wizardGroup, new FixedPageSmartPanelBuilder.GeneralPage(designer, useStackLayoutManager: true),
				Resources.SmartPanels.Common.FixedPageSmartPanelGeneralPageTitle,
				Resources.SmartPanels.Common.FixedPageSmartPanelGeneralTitle,
				Resources.SmartPanels.Common.General_16));

			wizardGroup.Steps.Add(new WizardStep(wizardGroup, new FixedPageSmartPanelBuilder.GroupingPage(designer),
				Resources.SmartPanels.Common.FixedPageSmartPanelGroupingMainPageTitle,
				Resources.SmartPanels.Common.FixedPageSmartPanelGroupingMainName,
				Resources.SmartPanels.TextBox.Navigation_16));

			wizardGroup.Steps.Add(new WizardStep(wizardGroup, new FixedPageSmartPanelBuilder.SortingPage(designer, useStackLayoutManager: true),
				Resources.SmartPanels.Common.FixedPageSmartPanelSortingPageTitle,
				Resources.SmartPanels.Common.FixedPageSmartPanelSortingTitle,
				Resources.SmartPanels.List.Sorting_16));

			wizardGroup.Steps.Add(new WizardStep(wizardGroup, new FixedPageSmartPanelBuilder.FiltersPage(designer),
				Resources.SmartPanels.Common.FixedPageSmartPanelFiltersPageTitle,
				Resources.SmartPanels.Common.FixedPageSmartPanelFiltersTitle,
				Resources.SmartPanels.Common.Filters_16));

			wizardGroup.Steps.Add(new WizardStep(wizardGroup, new FixedPageSmartPanelBuilder.DataOutputPage(designer, useStackLayoutManager: true),
				Resources.SmartPanels.Common.FixedPageSmartPanelDataOutputPageTitle,
				Resources.SmartPanels.Common.FixedPageSmartPanelDataOutputTitle,
				Resources.SmartPanels.Common.Data_Output_16));

			return wizardGroup;
		}

		/// <summary>
		/// Builds a one-step wizard that holds only the grouping page, so the group editors can be
		/// shown without the general, sorting, filters and data output steps.
		/// </summary>
		public static IWizardNavigator BuildFixedPageGroupSmartPanel(FixedPageDesigner designer)
		{
			var sp = designer.ReportItem.Site;
			var wizardGroup = new WizardGroup(null, null, sp);

			wizardGroup.Steps.Add(new WizardStep(wizardGroup, new FixedPageSmartPanelBuilder.GroupingPage(designer),
				Resources.SmartPanels.Common.FixedPageSmartPanelGroupingMainPageTitle,
				Resources.SmartPanels.Common.FixedPageSmartPanelGroupingMainName,
				Resources.SmartPanels.TextBox.Navigation_16));

			return wizardGroup;
		}

		/// <summary>
		/// Called from every GroupingPage constructor, so each grouping page owns a fresh set of
		/// child pages. These steps use the WizardStep overload that takes a title and an icon but
		/// no separate name. The data output and layout steps share the Data_Output_16 icon.
		/// </summary>
		public static WizardGroup BuildFixedPageGroupChildSmartPanel(FixedPageDesigner designer)
		{
			var wizardGroup = new WizardGroup(null, null, designer.ReportItem.Site);

			wizardGroup.Steps.Add(new WizardStep(wizardGroup, new FixedPageSmartPanelBuilder.FixedPageGroupGeneralPage(designer, useStackLayoutManager: true),
			Resources.SmartPanels.Common.FixedPageSmartPanelGroupingGeneralPageTitle,
			Resources.SmartPanels.Table.Detail_Grouping_16));

			wizardGroup.Steps.Add(new WizardStep(wizardGroup, new FixedPageSmartPanelBuilder.FixedPageGroupFiltersPage(designer),
				Resources.SmartPanels.Common.FixedPageSmartPanelDetailGroupingFiltersPageTitle,
				Resources.SmartPanels.Common.Filters_16));

			wizardGroup.Steps.Add(new WizardStep(wizardGroup, new FixedPageSmartPanelBuilder.FixedPageGroupDataOutputPage(designer, useStackLayoutManager: true),
				Resources.SmartPanels.Common.FixedPageSmartPanelGroupingDataOutputPageTitle,
				Resources.SmartPanels.Common.Data_Output_16));

			wizardGroup.Steps.Add(new WizardStep(wizardGroup, new FixedPageSmartPanelBuilder.FixedPageGroupLayoutPage(designer, useStackLayoutManager: true),
				Resources.SmartPanels.Common.FixedPageSmartPanelGroupingLayoutPageTitle,
				Resources.SmartPanels.Common.Data_Output_16));

			return wizardGroup;
		}

		#region Private class
		/// <summary>
		/// Page holding a single editor for the fixed page's element name and output settings.
		/// </summary>
		private sealed class DataOutputPage : FixedPageSmartPanelPageBase
		{
			public DataOutputPage(FixedPageDesigner designer, bool useStackLayoutManager)
			  : base(designer, useStackLayoutManager, "DataOutput_Panel")
			{
				using (new SuspendLayoutTransaction(this, true))
				{
					Controls.Add(new ElementNameAndOutputEditor(ServiceProvider, ReportItem));
				}
			}
		}

		private sealed class FixedPageGroupLayoutPage : FixedPageSmartPanelPageBase
		{
			public FixedPageGroupLayoutPage(FixedPageDesigner designer, bool useStackLayoutManager)
			  : base(designer, useStackLayoutManager, "Layout_Panel")
			{
				using (new SuspendLayoutTransaction(this, true))
				{
					// Wraps the grouping found through the base class's property lookup together
					// with the fixed page. The editor is told this is a detail grouping, and the
					// report footer footnote is hidden.
					Controls.Add(new LayoutCheckBoxGroup(ServiceProvider, new GroupingWrapper(Grouping, (Pbi.ReportItem)Designer.Component), showReportFooterFootNote: false, detailGrouping: true));
				}
			}
		}

		private sealed class FiltersPage: FiltersPageBase
		{
			public FiltersPage(FixedPageDesigner designer)
			  : base(designer.ReportItem.Site, new FplFiltersPropertyProvider(designer))
			{
			}

			/// <summary>
			/// Feeds FiltersPageBase with the fixed page as owner and the FixedPage type's
			/// "Filters" property descriptor as metadata.
			/// </summary>
			private sealed class FplFiltersPropertyProvider : IFiltersPropertyProvider
			{
				private readonly FixedPageDesigner _fixedPageDesigner;

				public FplFiltersPropertyProvider(FixedPageDesigner fixedPageDesigner)
				{
					this._fixedPageDesigner = fixedPageDesigner;
					this.Owner = fixedPageDesigner.FixedPage;
					this.PropertyDescriptor = TypeDescriptor.GetProperties(typeof(Pbi.FixedPage))["Filters"];
				}

				public IComponent Owner { get; private set; }

				public PropertyDescriptor PropertyDescriptor { get; private set; }

				/// <summary>
				/// Read through the designer on every access, whereas Owner is captured once in the
				/// constructor.
				/// </summary>
				public IList<Filter> Filters => _fixedPageDesigner.FixedPage.Filters;

				public void Update() { }
			}
		}

		/// <summary>
		/// Serves as a base for other pages in the Fixed Page smart panel.
		/// It also provides property for access to the fixed page being edited.
		/// </summary>
		private class FixedPageSmartPanelPageBase : DesignerActionPage
		{
			private readonly FixedPageDesigner _designer;
			private readonly Pbi.FixedPage _reportItem;
			/// <summary>
			/// Property lookup created from the fixed page. Grouping uses it to fetch the
			/// "Grouping" value by name.
			/// </summary>
			private readonly PropertyItemProvider _properties;

			protected FixedPageSmartPanelPageBase(FixedPageDesigner designer, bool useStackLayoutManager, string panelName)
				: base(designer.ReportItem.Site, panelName)
			{
				_designer = designer;
				_reportItem = designer.FixedPage;
				_properties = PropertyItemProvider.Create(_reportItem);
				if (useStackLayoutManager)
				{
					// Created only when the caller asks for it. The manager is not stored in a
					// field; registering it in ComponentsToDispose ties its lifetime to the page.
					var manager = new StackLayoutManager(this, ServiceProvider) { Direction = StackLayoutDirection.Vertical };
					ComponentsToDispose.Add(manager);
				}
			}

			protected Pbi.FixedPage ReportItem => _reportItem;

			protected FixedPageDesigner Designer => _designer;

			/// <summary>
			/// Resolved by name through the property provider on each access. The `as` cast yields
			/// null if the value is not a Pbi.Grouping.
			/// </summary>
			protected Pbi.Grouping Grouping => _properties["Grouping"] as Pbi.Grouping;
		}

		private sealed class SortingPage : FixedPageSmartPanelPageBase
		{
			public SortingPage(FixedPageDesigner designer, bool useStackLayoutManager)
			  : base(designer, useStackLayoutManager, "Sorting_Panel")
			{
				// The provider gets the owner, the "Sorting" property descriptor and the Sorting
				// collection read at construction time. The editor is docked to fill the page.
				var editor = new SortingEditor(ServiceProvider, new SortingPropertyProvider {  Owner = designer.FixedPage, PropertyDescriptor = TypeDescriptor.GetProperties(typeof(Pbi.FixedPage))["Sorting"], Sorting =  designer.FixedPage.Sorting })
				{ 
					Dock = System.Windows.Forms.DockStyle.Fill
				};
				Controls.Add(editor);
			}
		}

		private sealed class GeneralPage : FixedPageSmartPanelPageBase
		{
			public GeneralPage(FixedPageDesigner designer, bool useStackLayoutManager)
			  : base(designer, useStackLayoutManager, "General_Panel")
			{
				using (new SuspendLayoutTransaction(this, true))
				{
					Controls.Add(new ReportItemNameEditor(ServiceProvider, ReportItem));
					// DataSetName is edited through a generic typed-value editor. It is bound by
					// property name on the fixed page, with its label placed above and its label
					// text taken from the DataSet resources.
					var datasetNameEditorMarkup = new TypedValueEditor(
													ServiceProvider,
													LayoutStyle.LabelAbove,
													DataSet.DataSetNameLabelText,
													ReportItem,
													"DataSetName");
					Controls.Add(datasetNameEditorMarkup);
				}
			}

			/// <summary>
			/// Reuses the List general-page context GUID.
			/// </summary>
			public override Guid UserContext => SmartPanelContexts.ListSPGeneralContext;
		}

		private sealed class GroupingPage : FixedPageSmartPanelPageBase
		{
			private SmartPanelControl _childPanel;

			/// <summary>
			/// Always passes true for the stack layout, unlike the other pages, whose callers
			/// choose.
			/// </summary>
			public GroupingPage(FixedPageDesigner designer) : base(designer, true, "Grouping_Panel")
			{
				InitializeComponents();
			}

			private void InitializeComponents()
			{
				_childPanel = new SmartPanelControl(ServiceProvider);
				using (new SuspendLayoutTransaction(this))
				{
					Controls.Clear();
					// Existing controls are cleared first, so the child panel is the page's only
					// control. It is docked to fill and given the document-view style.
					_childPanel.WizardGroup = FixedPageSmartPanelBuilder.BuildFixedPageGroupChildSmartPanel(Designer);
					_childPanel.Dock = System.Windows.Forms.DockStyle.Fill;
					_childPanel.Style = SmartPanelStyle.DocumentView;
					Controls.Add(_childPanel);
				}
			}

			/// <summary>
			/// Disposes the child panel explicitly. Nulling the field stops a repeated Dispose call
			/// from reaching it again through this override.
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

			/// <summary>
			/// Uses the List detail grouping context GUID.
			/// </summary>
			public override Guid UserContext => SmartPanelContexts.ListDetailGroupingSPGeneralContext;
		}

		private sealed class FixedPageGroupGeneralPage : FixedPageSmartPanelPageBase
		{
			private ChildPanelHeadingLabel _headingLabel;
			private GeneralGroupsEditor _groupsGeneralEditor;

			public FixedPageGroupGeneralPage(FixedPageDesigner designer, bool useStackLayoutManager)
				: base(designer, useStackLayoutManager, "General_Panel")
			{
				InitializeComponent();
			}

			/// <summary>
			/// Builds a general groups editor over the base class's Grouping wrapped with the fixed
			/// page, and seeds its group name from the page name: a page named "FixedPage1" gives
			/// "FixedPage1_Group". Controls are cleared, then a heading docked to the top with tab
			/// index 0 is added, followed by the editor.
			/// </summary>
			private void InitializeComponent()
			{
				_headingLabel = new ChildPanelHeadingLabel(ServiceProvider);
				_groupsGeneralEditor = new GeneralGroupsEditor(ServiceProvider, new GroupingWrapper(Grouping, ReportItem), true, true, false);
				_groupsGeneralEditor.SetInitialGroupName(string.Format(CultureInfo.InvariantCulture, "{0}_Group", ReportItem.Name));
				using (new SuspendLayoutTransaction(this))
				{
					this.Controls.Clear();
					// _headingLabel
					_headingLabel.Dock = System.Windows.Forms.DockStyle.Top;
					_headingLabel.TabIndex = 0;
					_headingLabel.Text = Resources.SmartPanels.Common.General;
					this.Controls.Add(_headingLabel);
					// _groupsGeneralEditor
					this.Controls.Add(_groupsGeneralEditor);
				}
			}
		}
		private sealed class FixedPageGroupDataOutputPage : FixedPageSmartPanelPageBase
		{
			private ChildPanelHeadingLabel _headingLabel;
			private GroupingDataOutputEditor _dataOutputEditor;

			public FixedPageGroupDataOutputPage(FixedPageDesigner designer, bool useStackLayoutManager)
				: base(designer, useStackLayoutManager, "DataOutput_Panel")
			{
				InitializeComponent();
			}

			/// <summary>
			/// Unlike the general page, this wraps ReportItem.Grouping read directly from the fixed
			/// page rather than through the property lookup. The heading label is added without
			/// docking and takes its text from the ChartData resources.
			/// </summary>
			private void InitializeComponent()
			{
				_headingLabel = new ChildPanelHeadingLabel(ServiceProvider);
				_dataOutputEditor = new GroupingDataOutputEditor(ServiceProvider, new GroupingWrapper(ReportItem.Grouping, ReportItem));
				using (new SuspendLayoutTransaction(this, true))
				{
					this.Controls.Clear();
					// _headingLabel
					_headingLabel.TabIndex = 0;
					_headingLabel.Text = Resources.SmartPanels.ChartData.DataOutput;
					this.Controls.Add(_headingLabel);
					// _dataOutputEditor
					this.Controls.Add(_dataOutputEditor);
				}
			}
		}
		private sealed class FixedPageGroupFiltersPage : FiltersPageBase
		{
			public FixedPageGroupFiltersPage(FixedPageDesigner designer)
			  : base(designer.ReportItem.Site, new FplFiltersPropertyProvider(designer))
			{
			}

			/// <summary>
			/// Points FiltersPageBase at the page's grouping filters instead of the page's own
			/// filters.
			/// </summary>
			private sealed class FplFiltersPropertyProvider : IFiltersPropertyProvider
			{
				private readonly FixedPageDesigner _fixedPageDesigner;

				public FplFiltersPropertyProvider(FixedPageDesigner fixedPageDesigner)
				{
					this._fixedPageDesigner = fixedPageDesigner;
					this.Owner = fixedPageDesigner.FixedPage;
					// The descriptor supplied is the FixedPage "Grouping" property, not a filters
					// property, while Owner stays the fixed page.
					this.PropertyDescriptor = TypeDescriptor.GetProperties(typeof(Pbi.FixedPage))["Grouping"];
				}

				public IComponent Owner { get; private set; }

				public PropertyDescriptor PropertyDescriptor { get; private set; }

				/// <summary>
				/// Reached through FixedPage.Grouping on every access, so it always follows the
				/// page's current grouping object.
				/// </summary>
				public IList<Filter> Filters => _fixedPageDesigner.FixedPage.Grouping.Filters;

				public void Update() { }
			}
		}
		#endregion
	}
}
