/*
 * A fixed page's smart panel is built from the nested designer-action pages below, which edit the
 * page's name, data set, output, layout, sorting, filters and grouping. The pages derived from
 * FixedPageSmartPanelPageBase take a FixedPageDesigner and keep it, its FixedPage and a property
 * item provider for that page; when built as the main smart panel they also get a vertical stack
 * layout. Those pages add their editors in their constructors. The two filter pages instead pass
 * FiltersPageBase a provider that reads filters either from the FixedPage itself or from its
 * Grouping.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FixedPage
{
	internal sealed partial class FixedPageWizard
	{
		#region Nested types

		private sealed class DataOutputPage : FixedPageSmartPanelPageBase
		{
			public DataOutputPage(FixedPageDesigner fixedPageDesigner, bool isMainSmartPanel)
				: base(fixedPageDesigner, isMainSmartPanel, "DataOutput_Panel")
			{
				// The editor is added inside a SuspendLayoutTransaction scope, which the using
				// block ends.
				using (new SuspendLayoutTransaction(this, true))
				{
					Controls.Add(new ElementNameAndOutputEditor(ServiceProvider, ReportItem));
				}
			}
		}

		private sealed class FixedPageGroupLayoutPage : FixedPageSmartPanelPageBase
		{
			public FixedPageGroupLayoutPage(FixedPageDesigner fixedPageDesigner, bool isMainSmartPanel)
				: base(fixedPageDesigner, isMainSmartPanel, "Layout_Panel")
			{
				using (new SuspendLayoutTransaction(this, true))
				{
					// The layout check boxes edit the Grouping read through the property item
					// provider, which can be null, wrapped with the designer's component cast to a
					// report item.
					Controls.Add(new LayoutCheckBoxGroup(ServiceProvider, new GroupingWrapper(Grouping, (PageReportModel.ReportItem)Designer.Component), false, true));
				}
			}
		}

		private sealed partial class FiltersPage : FiltersPageBase
		{
			public FiltersPage(FixedPageDesigner fixedPageDesigner)
				: base(fixedPageDesigner.ReportItem.Site, new FplFiltersPropertyProvider(fixedPageDesigner))
			{
			}

			private sealed partial class FplFiltersPropertyProvider : IFiltersPropertyProvider
			{
				public FplFiltersPropertyProvider(FixedPageDesigner fixedPageDesigner)
				{
					_fixedPageDesigner = fixedPageDesigner;
					Owner = fixedPageDesigner.FixedPage;

					// The PropertyDescriptorCollection indexer returns null when no property named
					// "Filters" exists.
					PropertyDescriptor = TypeDescriptor.GetProperties(typeof(PageReportModel.FixedPage))["Filters"];
				}

				/// <summary>
				/// Filters are read through the designer on every access, so the page sees the
				/// page's current collection.
				/// </summary>
				public IList<Filter> Filters => ((DataRegion)_fixedPageDesigner.FixedPage).Filters;

				public void Update()
				{
				}
			}
		}

		private partial class FixedPageSmartPanelPageBase : DesignerActionPage
		{
			protected FixedPageSmartPanelPageBase(FixedPageDesigner fixedPageDesigner, bool isMainSmartPanel, string panelLocation)
				: base(fixedPageDesigner.ReportItem.Site, panelLocation)
			{
				_designer = fixedPageDesigner;
				_reportItem = fixedPageDesigner.FixedPage;
				_properties = PropertyItemProvider.Create(_reportItem);
				// Pages that are not the main smart panel return here and get no stack layout.
				if (!isMainSmartPanel)
				{
					return;
				}

				// The stack layout arranges the page's controls top to bottom; adding it to
				// ComponentsToDispose releases it together with the page.
				var tableLayout = new StackLayoutManager(this, ServiceProvider)
				{
					Direction = StackLayoutDirection.Vertical
				};

				ComponentsToDispose.Add(tableLayout);
			}

			protected PageReportModel.FixedPage ReportItem => _reportItem;

			protected FixedPageDesigner Designer => _designer;

			/// <summary>
			/// Looked up by name through the provider; the as-cast gives null when the value is not
			/// a Grouping.
			/// </summary>
			protected Grouping Grouping => _properties["Grouping"] as Grouping;
		}

		private sealed class SortingPage : FixedPageSmartPanelPageBase
		{
			public SortingPage(FixedPageDesigner fixedPageDesigner, bool isMainSmartPanel)
				: base(fixedPageDesigner, isMainSmartPanel, "Sorting_Panel")
			{
				// The provider is given the owner, the "Sorting" descriptor and the Sorting
				// collection current at construction time.
				var sortingEditor = new SortingEditor(ServiceProvider, new SortingPropertyProvider
				{
					Owner = fixedPageDesigner.FixedPage,
					PropertyDescriptor = TypeDescriptor.GetProperties(typeof(PageReportModel.FixedPage))["Sorting"],
					Sorting = fixedPageDesigner.FixedPage.Sorting
				})
				{
					Dock = DockStyle.Fill
				};

				Controls.Add(sortingEditor);
			}
		}

		private sealed class GeneralPage : FixedPageSmartPanelPageBase
		{
			public GeneralPage(FixedPageDesigner fixedPageDesigner, bool isMainSmartPanel)
				: base(fixedPageDesigner, isMainSmartPanel, "General_Panel")
			{
				using (new SuspendLayoutTransaction(this, true))
				{
					Controls.Add(new ReportItemNameEditor(ServiceProvider, ReportItem));
					// The data set name is edited as a typed value on the FixedPage's DataSetName
					// property, with its label placed above the field.
					Controls.Add(new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DataSetSmartPanel.DataSetNameLabelText, ReportItem, nameof(ReportItem.DataSetName)));
				}
			}

			public override Guid UserContext => SmartPanelContexts.ListSPGeneralContext;
		}

		private sealed partial class GroupingPage : FixedPageSmartPanelPageBase
		{
			/// <summary>
			/// This page always passes true as the main-panel flag, so it always gets the vertical
			/// stack layout.
			/// </summary>
			public GroupingPage(FixedPageDesigner fixedPageDesigner)
				: base(fixedPageDesigner, true, "Grouping_Panel")
			{
				InitializeComponents();
			}
			
			private void InitializeComponents()
			{
				_childPanel = new SmartPanelControl(ServiceProvider);

				using (new SuspendLayoutTransaction(this))
				{
					// Existing controls are cleared so the child smart panel, docked to fill, is
					// the page's only control.
					Controls.Clear();
					_childPanel.WizardGroup = BuildFixedPageGroupChildSmartPanel(Designer);
					_childPanel.Dock = DockStyle.Fill;
					_childPanel.Style = SmartPanelStyle.DocumentView;
					Controls.Add(_childPanel);
				}
			}

			/// <summary>
			/// The field is cleared after disposal so a second Dispose call does not dispose the
			/// child panel again.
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
		}

		private sealed partial class FixedPageGroupGeneralPage : FixedPageSmartPanelPageBase
		{
			public FixedPageGroupGeneralPage(FixedPageDesigner fixedPageDesigner, bool isMainSmartPanel)
				: base(fixedPageDesigner, isMainSmartPanel, "General_Panel")
			{
				_currentName = string.Empty;
				InitializeComponent();
			}
			
			private void InitializeComponent()
			{
				_headingLabel = new ChildPanelHeadingLabel(ServiceProvider);
				_groupsGeneralEditor = new GeneralGroupsEditor(ServiceProvider, new GroupingWrapper(Grouping, (PageReportModel.ReportItem)ReportItem), true, true, false);
				_groupsGeneralEditor.SetInitialGroupName(string.Format(CultureInfo.InvariantCulture, "{0}_Group", ((PageReportModel.ReportItem)ReportItem).Name));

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
		}

		private sealed partial class FixedPageGroupDataOutputPage : FixedPageSmartPanelPageBase
		{
			public FixedPageGroupDataOutputPage(FixedPageDesigner fixedPageDesigner, bool isMainSmartPanel)
				: base(fixedPageDesigner, isMainSmartPanel, "DataOutput_Panel")
			{
				InitializeComponent();
			}

			private void InitializeComponent()
			{
				_headingLabel = new ChildPanelHeadingLabel(ServiceProvider);
				_dataOutputEditor = new GroupingDataOutputEditor(ServiceProvider, new GroupingWrapper(ReportItem.Grouping, (PageReportModel.ReportItem)ReportItem));

				using (new SuspendLayoutTransaction(this, true))
				{
					Controls.Clear();
					_headingLabel.TabIndex = 0;
					_headingLabel.Text = ChartDataSmartPanel.DataOutput;
					Controls.Add(_headingLabel);
					Controls.Add(_dataOutputEditor);
				}
			}
		}

		private sealed partial class FixedPageGroupFiltersPage : FiltersPageBase
		{
			public FixedPageGroupFiltersPage(FixedPageDesigner fixedPageDesigner)
				: base(fixedPageDesigner.ReportItem.Site, new FplFiltersPropertyProvider(fixedPageDesigner))
			{
			}

			private sealed partial class FplFiltersPropertyProvider : IFiltersPropertyProvider
			{
				public FplFiltersPropertyProvider(FixedPageDesigner fixedPageDesigner)
				{
					_fixedPageDesigner = fixedPageDesigner;

					Owner = fixedPageDesigner.FixedPage;
					// The descriptor is the FixedPage's "Grouping" property, because the filters
					// edited here live inside that grouping.
					PropertyDescriptor = TypeDescriptor.GetProperties(typeof(PageReportModel.FixedPage))["Grouping"];
				}

				/// <summary>
				/// Read through the designer on each access; the page's Grouping must be non-null
				/// here, or a NullReferenceException follows.
				/// </summary>
				public IList<Filter> Filters => _fixedPageDesigner.FixedPage.Grouping.Filters;

				public void Update()
				{
				}
			}
		}
		#endregion
	}

}
