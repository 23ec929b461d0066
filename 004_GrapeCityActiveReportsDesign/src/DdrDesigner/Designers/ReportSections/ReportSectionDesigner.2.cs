/*
 * Designs one report section (a page) of a page report. It exposes section and page settings as
 * shadow properties for the property grid, filling undefined lengths with culture defaults for
 * display. It adds or removes page headers and footers, and supplies section-level commands.
 * Initialize runs in a fixed order: base setup, then the shadow properties, then syncing the name
 * from the site, then writing the paper-kind custom property, and last finding the root designer.
 * The command action list is added only when the root designer is a ReportDefinitionDesigner. The
 * PageSize and PaperOrientation setters keep width, height and orientation consistent, each inside
 * a ComponentUpdate scope.
 */
using System;
using System.CodeDom;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Drawing.Design;
using System.Linq.Expressions;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ComponentActions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Common;
using GrapeCity.Enterprise.Data.MetadataModel;
using static GrapeCity.Enterprise.Data.Expressions.ExpressionInfo;
using GrapeCity.Enterprise.Data.Expressions;
using PaperOrientation = GrapeCity.ActiveReports.PageReportModel.PaperOrientation;
using DesignerActionList = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionList;
using DesignerActionItemCollection = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionItemCollection;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportSections
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	[ToolboxItem(false)]
	internal sealed partial class ReportSectionDesigner : ReportComponentDesigner
	{
		/// <summary>
		/// The culture service is fetched once here because the Margins, PageSizeInternal and
		/// header/footer code all draw their default lengths from it.
		/// </summary>
		public ReportSectionDesigner()
		{
			// Starts empty. Only the PageSize setter assigns it, and PageSizeInternal reports it
			// as the size name.
			DesignPaperSizeName = string.Empty;
			_cultureService = GlobalServices.Instance.GetService(typeof(DesignerCultureService)) as DesignerCultureService;
		}

		public override void Initialize(IComponent a)
		{
			base.Initialize(a);

			// Shadow properties must exist before AddShadowProxies, which grabs, removes and marks
			// entries in ShadowProperties.
			InitializeShadowProperties();
			AddShadowProxies(a);

			// An unsited component is not in a designer container, so name syncing, paper kind and
			// action lists are all skipped.
			if (Component.Site == null)
				return;

			Component.Name = Component.Site.Name;

			if (string.IsNullOrEmpty(Component.DataElementName))
				Component.DataElementName = Component.Name;

			// The paper kind is inferred only once, when the custom property is absent. If the
			// page's width and height match no known size, or the report is a dashboard or FPL
			// report, nothing is written.
			if (a is ReportSection reportSection && !PageKindWriter.IsPaperKindPropertyExists(reportSection.CustomProperties))
			{
				var paperSize = PaperSizeHelper.GetPaperSize(reportSection.Page.PageWidth, reportSection.Page.PageHeight);
				if (paperSize != null && !a.IsDashboardReport() && !a.IsFplReport())
					PageKindWriter.AddCustomProperty(reportSection.CustomProperties, paperSize.PaperKind);
			}

			// Reset so a repeated Initialize cannot keep a root designer from an earlier host.
			_rootDesigner = null;
			IDesignerHost designerHost = GetDesignerHost();
			if (designerHost != null)
				_rootDesigner = designerHost.GetDesigner(designerHost.RootComponent) as ReportDefinitionDesigner;

			// The action list needs the root designer to add, delete and duplicate sections, so it
			// is not added without one.
			if (_rootDesigner == null)
				return;

			ActionLists.Add(new ReportSectionActionList(this, _rootDesigner));
		}

		/// <summary>
		/// Copies Label, DataElementName, DataElementOutput and Hidden from the internal designer
		/// into this designer's shadow properties. Dashboards lose the page-layout properties.
		/// Inside a master report, every shadow property becomes read-only.
		/// </summary>
		private void AddShadowProxies(IComponent a)
		{
			GrabProperties(new ReportSectionInternalDesigner(a as ReportSection));

			if (a.IsDashboardReport())
			{
				ShadowProperties.Remove("Margins");
				ShadowProperties.Remove("PageSize");
				ShadowProperties.Remove("PaperOrientation");
			}

			if (MasterContentService.IsInMasterReport())
				foreach (var toSmart in ShadowProperties.PropertyNames)
				{
					(ShadowProperties[toSmart] as ShadowProperty)?.SetReadonly(true);
				}
		}

		/// <summary>
		/// Orientation cannot be edited when the page height is zero or a master report is open.
		/// The PageSize getter calls this, so every read refreshes the flag.
		/// </summary>
		private void DetermineReadOnlyForPaperOrientation(Length pageHeight)
		{
			(ShadowProperties["PaperOrientation"] as ShadowProperty)?.SetReadonly(pageHeight.IsZero || MasterContentService.IsInMasterReport());
		}

		[ShadowProperty("PropertySize", "PropertySizeDescription")]
		[Category("Layout")]
		[DisplayName("Size")]
		DesignSize ComponentSize => new DesignSize(ComponentWidth, ComponentHeight);

		public new ReportSection Component => base.Component as ReportSection;

		[ShadowProperty("PropertyName", "PropertyNameDescription")]
		[Category("Design")]
		[DisplayName("Name")]
		[ParenthesizePropertyName(true)]
		protected internal string ComponentName
		{
			// Reports the site name rather than Component.Name; an unsited section shows an empty
			// name.
			get { return Component.Site == null ? string.Empty : Component.Site.Name; }
			set
			{
				// Without a site or host the assignment is silently ignored.
				if (Component == null || Component.Site == null || GetDesignerHost() == null)
					return;

				var nameCreationService = Component.Site.GetService(typeof(INameCreationService)) as INameCreationService;
				// ValidateName throws on a name the service rejects, before any state changes.
				if (nameCreationService != null)
					nameCreationService.ValidateName(value);

				if (!value.IsValidCLRIdentifier())
					throw new ArgumentException(string.Format(CommonResources.ErrorInvalidReportItemName, value) );

				var currentName = Component.Site.Name;
				// The rename runs only when the names differ case-sensitively. The duplicate check
				// is skipped for a case-only change: "Section1" to "section1" compares equal
				// ignoring case, so it is never reported as a duplicate of itself.
				if (string.Compare(currentName, value, false, System.Globalization.CultureInfo.InvariantCulture) != 0)
				{
					if (DesignerHelper.NameExists(nameCreationService, Component.Site.Container, value, Component) && string.Compare(currentName, value, true, System.Globalization.CultureInfo.InvariantCulture) != 0)
						throw new ArgumentException(string.Format(CommonResources.ErrorDuplicateName, value));
					Component.Site.Name = value;
					// If the site did not take the new name, HackSiteName forces it and the rename
					// notification is raised here explicitly.
					if (Component.Site.Name != value)
					{
						DesignerHelper.HackSiteName(Component.Site, value);
						NotificationService.OnComponentRename(Component, currentName, value);
					}
				}

				// Component.Name is kept equal to the site name even when no rename happened.
				Component.Name = value;

				// The section is re-selected and the tab pages service updated after the name is
				// stored.
				SelectionService.SetSelectedComponents(new[] { Component }, SelectionTypes.Replace);
				_rootDesigner.ReportDesigner.TabPagesService.Update();
			}
		}

		[ShadowProperty("PropertyMargins", "PropertyReportSectionMarginsDescription")]
		[LocalizedCategory("Layout")]
		[TypeConverter(typeof(DesignMarginsConverter))]
		internal DesignMargins Margins
		{
			// An undefined margin is replaced by the culture default only in the returned value;
			// the page model is left untouched.
			get
			{
				Length left = Component.Page.LeftMargin;
				if (left.IsUndefined)
					left = _cultureService.MarginDefault;

				Length right = Component.Page.RightMargin;
				if (right.IsUndefined)
					right = _cultureService.MarginDefault;

				Length top = Component.Page.TopMargin;
				if (top.IsUndefined)
					top = _cultureService.MarginDefault;

				Length bottom = Component.Page.BottomMargin;
				if (bottom.IsUndefined)
					bottom = _cultureService.MarginDefault;

				return new DesignMargins(left, right, top, bottom);
			}
			// All four margins are written, so one edit turns previously undefined margins into
			// explicit default values.
			set
			{
				Component.Page.LeftMargin = value.Left;
				Component.Page.RightMargin = value.Right;
				Component.Page.TopMargin = value.Top;
				Component.Page.BottomMargin = value.Bottom;
			}
		}

		[ShadowProperty("PropertyPageSize", "PropertyReportSectionPageSizeDescription")]
		[LocalizedCategory("Layout")]
		[TypeConverter(typeof(PageSizeTypeConverter))]
		public PageDesignSize PageSize
		{
			// Reading the size also refreshes whether PaperOrientation is read-only.
			get
			{
				DetermineReadOnlyForPaperOrientation(PageSizeInternal.Height);

				return PageSizeInternal;
			}

			set
			{
				// All page changes below happen inside one ComponentUpdate scope for the section.
				using (new ComponentUpdate(Component))
				{
					DesignPaperSizeName = value.Name;
					// For a custom size, the orientation follows the entered dimensions. For a
					// named size, the current orientation wins and the size is rotated to match.
					// Example: a named 8.5 by 11 size while PaperOrientation is Landscape is
					// stored as 11 by 8.5.
					if (DesignerHelper.IsCustomPaperSize(value.Name))
					{
						PaperOrientation orientationFromSize = GetOrientationFromSize(value);
						if (Component.Page.PaperOrientation != orientationFromSize)
							Component.Page.PaperOrientation = orientationFromSize;
					}
					else if (GetOrientationFromSize(value) != PaperOrientation)
						value = value.Rotate();

					PageKindWriter.SetPaperKindProperty(value.Name, Component.CustomProperties);
					// A zero width throws before the width is written. The height is written
					// unchecked; a zero height then makes orientation read-only on the next read.
					Component.Page.PageWidth = (!value.Width.IsZero ? value.Width : throw new ArgumentException(CommonResources.Invalid_Grid_Value_Exception));
					Component.Page.PageHeight = (value.Height);
				}
			}
		}

		/// <summary>
		/// Equal sides count as portrait: a 5 by 5 size returns Portrait.
		/// </summary>
		private static PaperOrientation GetOrientationFromSize(PageDesignSize value)
		{
			if (value.Width > value.Height)
				return PaperOrientation.Landscape;
			if (value.Height > value.Width)
				return PaperOrientation.Portrait;
			return PaperOrientation.Portrait;
		}

		[ShadowProperty("PropertyPaperOrientation", "PropertyPaperOrientationDescription")]
		[LocalizedCategory("Layout")]
		[DefaultValue(PaperOrientation.Portrait)]
		[NotifyParentProperty(true)]
		public PaperOrientation PaperOrientation
		{
			get => Component.Page.PaperOrientation;
			set
			{
				// Returning on an unchanged value keeps the size from being rotated when nothing
				// changed.
				if (PaperOrientation == value)
					return;

				using (new GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate.ComponentUpdate(Component))
				{
					// The orientation is stored before the size is rotated. For a named size, the
					// PageSize setter then finds that the rotated size already matches and does
					// not rotate it back.
					Component.Page.PaperOrientation = value;
					// We need to rotate size here
					PageSize = PageSize.Rotate();
				}
			}
		}

		/// <summary>
		/// Builds the displayed size from the page's width and height, using culture defaults for
		/// undefined values, tagged with the last chosen paper size name.
		/// </summary>
		internal PageDesignSize PageSizeInternal
		{
			get
			{
				Length width = Component.Page.PageWidth;
				if (width.IsUndefined)
					width = _cultureService.PageDefaultWidth;

				Length height = Component.Page.PageHeight;
				if (height.IsUndefined)
					height = _cultureService.PageDefaultHeight;

				return new PageDesignSize(DesignPaperSizeName, width, height);
			}
		}

		/// <summary>
		/// Toggles the page header. If none exists, one is created through the host so it is sited,
		/// given the default header height and set to print on the first and last pages. Otherwise
		/// its designer is detached from the default adorner before the header is cleared.
		/// </summary>
		internal void FlipHeader()
		{
			PageHeaderFooter pageHeaderFooter = null;
			IDesignerHost designerHost = GetDesignerHost();
			if (designerHost == null)
				return;
			LayoutChangeType layoutChangeType;
			if (Component.Page.PageHeader == null)
			{
				layoutChangeType = LayoutChangeType.SectionAdd;
				// If the host cannot create the component, nothing changes and no layout event is
				// raised.
				pageHeaderFooter = designerHost.CreateComponent(typeof(PageHeaderFooter)) as PageHeaderFooter;
				if (pageHeaderFooter == null)
					return;
				pageHeaderFooter.Height = _cultureService.PageHeaderDefaultHeight;
				pageHeaderFooter.PrintOnFirstPage = true;
				pageHeaderFooter.PrintOnLastPage = true;
			}
			else
			{
				layoutChangeType = LayoutChangeType.SectionDelete;
				HeaderFooterDesigner designer = designerHost.GetDesigner(Component.Page.PageHeader) as HeaderFooterDesigner;
				if (BehaviorService != null && designer != null)
					BehaviorService.RemoveFromDefaultAdorner(designer);
			}
			// The update is scoped to the PageHeader property descriptor so the change is reported
			// against that property. The layout event follows the assignment.
			using (new ComponentUpdate(Component.Page, TypeDescriptor.GetProperties(typeof(ReportSectionPage))["PageHeader"]))
				Component.Page.PageHeader = pageHeaderFooter;
			RaiseLayoutChanged(layoutChangeType);
		}

		/// <summary>
		/// Mirrors FlipHeader for the footer, using the footer default height and the PageFooter
		/// descriptor.
		/// </summary>
		internal void FlipFooter()
		{
			PageHeaderFooter pageHeaderFooter = null;
			IDesignerHost designerHost = GetDesignerHost();
			if (designerHost == null)
				return;
			LayoutChangeType layoutChangeType;
			if (Component.Page.PageFooter == null)
			{
				layoutChangeType = LayoutChangeType.SectionAdd;
				pageHeaderFooter = designerHost.CreateComponent(typeof(PageHeaderFooter)) as PageHeaderFooter;
				if (pageHeaderFooter == null)
					return;
				pageHeaderFooter.Height = _cultureService.PageFooterDefaultHeight;
				pageHeaderFooter.PrintOnFirstPage = true;
				pageHeaderFooter.PrintOnLastPage = true;
			}
			else
			{
				layoutChangeType = LayoutChangeType.SectionDelete;
				HeaderFooterDesigner designer = designerHost.GetDesigner(Component.Page.PageFooter) as HeaderFooterDesigner;
				if (BehaviorService != null && designer != null)
					BehaviorService.RemoveFromDefaultAdorner(designer);
			}
			using (new ComponentUpdate(Component.Page, TypeDescriptor.GetProperties(typeof(ReportSectionPage))["PageFooter"]))
				Component.Page.PageFooter = pageHeaderFooter;
			RaiseLayoutChanged(layoutChangeType);
		}

		internal sealed partial class ReportSectionInternalDesigner : ItemDesignerBase
		{
			/// <summary>
			/// A null section throws. The site is copied so the grabbed properties share the
			/// section's site. Hidden is registered on this object, not the section, because it
			/// forwards to Visibility.Hidden.
			/// </summary>
			public ReportSectionInternalDesigner(ReportSection reportSection)
			{
				_reportSection = reportSection ?? throw new ArgumentNullException(nameof(reportSection));
				Site = reportSection.Site;

				AddProperty(reportSection, x => x.Label, Categories.General);

				AddProperty(reportSection, x => x.DataElementName,
					Categories.Data,
					new DescriptionAttribute(CommonResources.PropertyDataElementNameDescription),
					new DisplayNameAttribute(CommonResources.PropertyDataElementName));

				AddProperty(reportSection, x => x.DataElementOutput,
					Categories.Data,
					new DefaultValueAttribute(DataElementOutput.Output),
					new DescriptionAttribute(CommonResources.PropertyDataElementOutputDescription),
					new DisplayNameAttribute(CommonResources.PropertyDataElementOutput));

				AddProperty(this, x => x.Hidden,
					Categories.Appearance,
					new TypeConverterAttribute(typeof(BooleanExpressionInfoConverter)),
					new EditorAttribute(typeof(ExpressionInfoUITypeEditor), typeof(UITypeEditor)),
					new DefaultValueAttribute(false),
					new DescriptionAttribute(CommonResources.PropertyHiddenDescription));
			}

			/// <summary>
			/// Reads and writes the section's Visibility.Hidden expression directly, so the grid
			/// edits the model value.
			/// </summary>
			public GrapeCity.Enterprise.Data.Expressions.ExpressionInfo Hidden
			{
				get => _reportSection.Visibility.Hidden;
				set => _reportSection.Visibility.Hidden = value;
			}
		}

		private sealed partial class ReportSectionActionList : DesignerActionList
		{
			public ReportSectionActionList(ReportSectionDesigner designer, ReportDefinitionDesigner rootDesigner)
				: base(designer)
			{
				_designer = designer;
				_rootDesigner = rootDesigner;
			}

			/// <summary>
			/// The items are collected by InferCommandItems from this list and returned in a fresh
			/// collection on each call.
			/// </summary>
			public override DesignerActionItemCollection GetSortedActionItems()
			{
				DesignerActionItemCollection actionItems = new DesignerActionItemCollection();
				InferCommandItems(this, actionItems);
				return actionItems;
			}

			/// <summary>
			/// Each UICommand names its status method. Ids 4610 (header) and 4611 (footer) share
			/// PageHeaderFooterStatusCheck, which tells them apart by id.
			/// </summary>
			[UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 4610, "PageHeaderFooterStatusCheck")]
			private CommandStatus OnPageHeader(ICollection parameters, out ICollection results)
			{
				results = (ICollection)null;
				if (_designer?.Component == null)
					return CommandStatus.CreateExecutionError("Unknown error");
				_designer.FlipHeader();
				return CommandStatus.NoError;
			}

			[UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 4611, "PageHeaderFooterStatusCheck")]
			private CommandStatus OnPageFooter(ICollection parameters, out ICollection results)
			{
				results = (ICollection)null;
				if (_designer?.Component == null)
					return CommandStatus.CreateExecutionError("Unknown error");
				_designer.FlipFooter();
				return CommandStatus.NoError;
			}

			private CommandState PageHeaderFooterStatusCheck(int id)
			{
				bool isChecked, isEnabled;
				
				// Any id other than 4610 is treated as the footer.
				if (4610 == (int)id)
				{
					isChecked = _designer.Component.Page.PageHeader != null;
					// Enabled only outside FPL reports and master reports, and only when the
					// existing header is not protected. When no header exists, IsItemProtected
					// receives null.
					isEnabled = !(_designer?.Component).IsFplReport()
					            && !_designer.MasterContentService.IsItemProtected(_designer.Component.Page.PageHeader)
					            && !_designer.MasterContentService.IsInMasterReport();
				}
				else
				{
					isChecked = _designer.Component.Page.PageFooter != null;
					isEnabled = !(_designer?.Component).IsFplReport()
					            && !_designer.MasterContentService.IsItemProtected(_designer.Component.Page.PageFooter)
					            && !_designer.MasterContentService.IsInMasterReport();
				}

				// The command is always visible and shows as checked while the header or footer
				// exists.
				return new CommandState(true, isEnabled, isChecked);
			}

			[UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 4609, "UpdateDeleteReportSectionStatus")]
			private CommandStatus OnDeleteReportSection(ICollection parameters, out ICollection results)
			{
				results = (ICollection)null;
				bool flag = true;
				// Confirmation is asked only when the body holds report items; an empty section is
				// deleted without a prompt. Answering No returns NoError with nothing deleted.
				if (_designer.Component.Body.ReportItems.Count > 0)
					flag = MessageBox.Show(CommonResources.RdlDeleteSectionPage, CommonResources.RdlDeleteSectionPageTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
				if (!flag)
					return CommandStatus.NoError;
				_rootDesigner.ReportDesigner.DeleteReportSection(_designer.Component);
				return CommandStatus.NoError;
			}

			private CommandState UpdateDeleteReportSectionStatus(int id)
			{
				// Requires more than one section, so the last remaining section can never be
				// deleted.
				bool isEnabled = _rootDesigner.ReportDesigner.Report.ReportSections.Count > 1 && !_designer.MasterContentService.IsInMasterReport();
				return new CommandState(true, isEnabled, false);
			}

			[UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 4612, "UpdateInsertReportSectionStatus")]
			private CommandStatus OnInsertReportSection(ICollection parameters, out ICollection results)
			{
				results = (ICollection)null;
				if (_designer == null)
					return CommandStatus.CreateExecutionError("Unknown error");
				ReportSection component = _designer.Component;
				if (component != null)
				{
					// The new section is inserted at the current section's index. If the section
					// is not in the report, nothing is inserted, yet NoError is returned.
					int num = _rootDesigner.ReportDesigner.Report.ReportSections.IndexOf(component);
					if (num >= 0)
						_rootDesigner.ReportDesigner.AddReportSection((string)null, new int?(num));
					return CommandStatus.NoError;
				}
				// With no current section, a section is added with no index given.
				_rootDesigner.ReportDesigner.AddReportSection((string)null, new int?());
				return CommandStatus.NoError;
			}

			private CommandState UpdateInsertReportSectionStatus(int id)
			{
				bool isEnabled = !_designer.MasterContentService.IsInMasterReport();
				return new CommandState(true, isEnabled, false);
			}

			[UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 4613, "UpdateDuplicateReportSectionStatus")]
			private CommandStatus OnDuplicateReportSection(ICollection parameters, out ICollection results)
			{
				results = (ICollection)null;
				if (_designer == null)
					return CommandStatus.CreateExecutionError("Unknown error");
				ReportSection component = _designer.Component;
				if (component != null)
				{
					// Duplicates by index. A section missing from the report gives NoError with no
					// duplicate; a null component is an execution error.
					int num = _rootDesigner.ReportDesigner.Report.ReportSections.IndexOf(component);
					if (num >= 0)
						_rootDesigner.ReportDesigner.DuplicateSection(num);
					return CommandStatus.NoError;
				}
				return CommandStatus.CreateExecutionError("Unknown error");
			}

			private CommandState UpdateDuplicateReportSectionStatus(int id)
			{
				// Duplicating is disabled only inside a master report, the same rule as inserting.
				bool isEnabled = !_designer.MasterContentService.IsInMasterReport();
				return new CommandState(true, isEnabled, false);
			}
		}
	}
}
