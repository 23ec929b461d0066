/*
 * Gives a report section its design-time behaviour. On initialization it builds shadowed
 * properties: name, size, margins, page size and paper orientation, plus label, data element and
 * hidden properties taken from a nested helper. It also fills in a missing name, data element name
 * and paper kind, and attaches an action list when a report definition root designer is found. The
 * page size and orientation setters keep each other consistent, and the margin and page getters
 * substitute culture defaults for undefined lengths. The action list routes commands 4609 to 4613
 * to delete, header, footer, insert and duplicate, and hides most of them inside a master report.
 */
#pragma warning disable CS0618
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Printing;
using System.Globalization;
using System.Linq.Expressions;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.DesignerComponent.ReportBrowser;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportSections
{
	/// <summary>
	/// Provides a design time support for the ReportSection object.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never), ToolboxItem(false)]
	internal sealed class ReportSectionDesigner : ReportComponentDesigner
	{
		/// <summary>
		/// Supplies the fallback margins, page size and header/footer heights used wherever a
		/// stored length is undefined or a new header or footer is created.
		/// </summary>
		private readonly DesignerCultureService _cultureService;
		/// <summary>
		/// Set in Initialize only when a designer host exists and its root designer is a
		/// ReportDefinitionDesigner. It stays null otherwise, and then no action list is added.
		/// </summary>
		private ReportDefinitionDesigner _rootDesigner;
		/// <summary>
		/// The page model keeps only width and height, so the chosen paper size name is kept here
		/// by the PageSize setter and returned by PageSizeInternal. It starts empty.
		/// </summary>
		internal string DesignPaperSizeName = string.Empty;

		/// <summary>
		/// Initializes a new instance of this class.
		/// </summary>
		public ReportSectionDesigner()
		{
			_cultureService =
				GlobalServices.Instance.GetService(typeof(DesignerCultureService)) as DesignerCultureService;
		}

		/// <summary>
		/// Initializes the designer view for the ReportSection component.
		/// </summary>
		/// <param name="component">The report section component that is being designed.</param>
		public override void Initialize(IComponent component)
		{
			base.Initialize(component);
			// Shadow properties must exist before AddShadowProxies grabs the helper's properties
			// into them and removes or locks entries.
			InitializeShadowProperties();
			AddShadowProxies(component);

			// The site can be null when in error state.
			if (Component.Site == null)
			{
				return;
			}

			// Copies the site name into the model so both agree from the start.
			Component.Name = Component.Site.Name;

			// An empty data element name defaults to the component name, for example a section
			// sited as "Section1" gets "Section1".
			if (string.IsNullOrEmpty(Component.DataElementName))
			{
				Component.DataElementName = Component.Name;
			}

			if (component is ReportSection section)
			{
				// A paper-kind custom property is written only when none exists yet. It is also
				// skipped when no paper size matches the page width and height, and for dashboard
				// and FPL reports.
				if (!PageKindWriter.IsPaperKindPropertyExists(section.CustomProperties))
				{
					var paperSize = PaperSizeService.GetPaperSize(section.Page.PageWidth, section.Page.PageHeight);
					if (paperSize != null && !component.IsDashboardReport() &&
						!component.IsFplReport())
					{
						PageKindWriter.AddCustomProperty(section.CustomProperties,
							paperSize.PaperKind);
					}
				}
			}

			// Reset before lookup so a failed lookup leaves null rather than an earlier designer.
			_rootDesigner = null;
			IDesignerHost host = GetDesignerHost();
			if (host != null)
			{
				_rootDesigner = host.GetDesigner(host.RootComponent) as ReportDefinitionDesigner;
			}

			if (_rootDesigner == null)
			{
				return;
			}
			// The action list needs the root designer to reach the report's section list, hence
			// the early return above.
			ActionLists.Add(new ReportSectionActionList(this, _rootDesigner));
		}

		private void AddShadowProxies(IComponent component)
		{
			// Pulls the nested helper's Label, DataElementName, DataElementOutput and Hidden
			// properties into this designer's shadow properties.
			GrabProperties(new ReportSectionInternalDesigner(component as ReportSection));

			if (component.IsDashboardReport())
			{
				// Dashboard reports do not expose page margins, size or orientation.
				ShadowProperties.Remove("Margins");
				ShadowProperties.Remove("PageSize");
				ShadowProperties.Remove("PaperOrientation");
			}
			// Inside a master report every shadow property, including the grabbed ones, is locked
			// as read-only.
			if (MasterContentService.IsInMasterReport())
			{
				foreach (string shadowPropertyName in ShadowProperties.PropertyNames)
				{
					(ShadowProperties[shadowPropertyName] as ShadowProperty)?.SetReadonly(true);
				}
			}
		}

		/// <summary>
		/// Orientation is locked when the page height is zero or in a master report. Because the
		/// PageSize getter calls this, the lock is re-evaluated on every read of PageSize.
		/// </summary>
		private void DetermineReadOnlyForPaperOrientation(Length height)
		{
			(ShadowProperties["PaperOrientation"] as ShadowProperty)?.SetReadonly(height.IsZero || MasterContentService.IsInMasterReport());
		}

		/// <summary>
		/// Gets the component top property for the designer view.
		/// </summary>
		public override Length ComponentTop { get; }

		/// <summary>
		/// Gets the component left property for the designer view.
		/// </summary>
		public override Length ComponentLeft { get; }

		/// <summary>
		/// Gets the component width property for the designer view.
		/// </summary>
		public override Length ComponentWidth { get; }

		/// <summary>
		/// Gets the component height property for the designer view.
		/// </summary>
		public override Length ComponentHeight { get; }

		/// <summary>
		/// Composite size shown in the property grid, built from the component width and height.
		/// </summary>
		[Category("Layout"),
		 DisplayName("Size"),
		 ShadowProperty("PropertySize", "PropertySizeDescription")]
		private DesignSize ComponentSize => new DesignSize(ComponentWidth, ComponentHeight);

		/// <summary>
		/// Gets the component cast to a ReportSection.
		/// </summary>
		public ReportSection Component => base.Component as ReportSection;

		/// <summary>
		/// The site name is the source of truth. Setting it validates the name, renames the site,
		/// then mirrors the name into the model.
		/// </summary>
		[Category("Design"),
		 DisplayName("Name"),
		 ParenthesizePropertyName(true),
		 ShadowProperty("PropertyName", "PropertyNameDescription")]
		protected internal string ComponentName
		{
			get
			{
				// A component without a site (error state) shows an empty name.
				if (Component.Site == null)
				{
					return string.Empty;
				}
				return Component.Site.Name;
			}
			set
			{
				// Without a site or host the new name is silently ignored.
				if ((Component == null) || (Component.Site == null) || (GetDesignerHost() == null))
				{
					return;
				}

				// Validation runs through the name creation service when one is available. It is
				// then followed by a CLR identifier check that throws for names like "1 Section".
				var nameCreationService = Component.Site.GetService(typeof(INameCreationService)) as INameCreationService;
				nameCreationService?.ValidateName(value);
				if (!DesignerHelpers.IsValidCLRIdentifier(value))
				{
					throw new ArgumentException(string.Format(CommonResources.ErrorInvalidReportItemName, value));
				}


				string oldName = Component.Site.Name;

				// Case-sensitive comparison, so only a real change triggers the rename path.
				if (string.Compare(oldName, value, false, CultureInfo.InvariantCulture) != 0)
				{
					// A case-only rename such as "Section1" to "section1" bypasses the duplicate
					// error, because the case-insensitive compare finds the names equal.
					if (DesignerHelpers.NameExists(nameCreationService, Component.Site.Container, value, Component) &&
					    string.Compare(oldName, value, true, CultureInfo.InvariantCulture) != 0)
					{
						throw new ArgumentException(string.Format(CommonResources.ErrorDuplicateName, value));
					}

					Component.Site.Name = value;

					// If the site did not take the name, it is forced through the helper and a
					// rename notification is raised explicitly.
					if (Component.Site.Name != value)
					{
						DesignerHelpers.HackSiteName(Component.Site, value);
						NotificationService.OnComponentRename(Component, oldName, value);
					}
				}
				// The model name is written even when the site name was unchanged.
				Component.Name = value;

				// Reselecting the component and updating the tab pages refreshes the property grid
				// and tab captions. This relies on _rootDesigner being set.
				SelectionService.SetSelectedComponents(new[] { Component }, SelectionTypes.Replace);
				_rootDesigner.ReportDesigner.TabPagesService.Update();
			}
		}

		[LocalizedCategory("Layout"),
		 ShadowProperty("PropertyMargins", "PropertyReportSectionMarginsDescription"),
		 TypeConverter(typeof(DesignMarginsConverter))]
		internal DesignMargins Margins
		{
			get
			{
				// Each margin falls back independently. With only the left margin undefined, only
				// the left value is replaced by the culture default.
				var sectionMarginsShown = Component.Page.LeftMargin;
				if (sectionMarginsShown.IsUndefined)
				{
					sectionMarginsShown = _cultureService.MarginDefault;
				}
				var sectionMarginsShown2 = Component.Page.RightMargin;
				if (sectionMarginsShown2.IsUndefined)
				{
					sectionMarginsShown2 = _cultureService.MarginDefault;
				}
				var sectionMarginsShown3 = Component.Page.TopMargin;
				if (sectionMarginsShown3.IsUndefined)
				{
					sectionMarginsShown3 = _cultureService.MarginDefault;
				}
				var sectionMarginsShown4 = Component.Page.BottomMargin;
				if (sectionMarginsShown4.IsUndefined)
				{
					sectionMarginsShown4 = _cultureService.MarginDefault;
				}
				return new DesignMargins(sectionMarginsShown, sectionMarginsShown2, sectionMarginsShown3,
					sectionMarginsShown4);
			}
			set
			{
				// All four margins are written, so defaults that were only displayed become stored
				// values after any edit.
				Component.Page.LeftMargin = value.Left;
				Component.Page.RightMargin = value.Right;
				Component.Page.TopMargin = value.Top;
				Component.Page.BottomMargin = value.Bottom;
			}
		}

		/// <summary>
		/// Gets or sets the report section page size.
		/// </summary>
		/// <value>The page size.</value>
		[LocalizedCategory("Layout"),
		 ShadowProperty("PropertyPageSize", "PropertyReportSectionPageSizeDescription"),
		 TypeConverter(typeof(PageSizeTypeConverter))]
		public PageDesignSize PageSize
		{
			get
			{
				// Refreshes the orientation lock before returning the displayed size.
				DetermineReadOnlyForPaperOrientation(PageSizeInternal.Height);
				return PageSizeInternal;
			}
			set
			{
				// Groups the paper kind, orientation and dimension writes into one component
				// update.
				using (new ComponentUpdate(Component))
				{
					DesignPaperSizeName = value.Name;
					// For a custom size, the orientation follows the entered dimensions. For a
					// standard size, the dimensions are rotated to fit the current orientation
					// instead.
					if (DesignerHelpers.IsCustomPaperSize(value.Name))
					{
						var orientation = GetOrientationFromSize(value);
						if (Component.Page.PaperOrientation != orientation)
						{
							Component.Page.PaperOrientation = orientation;
						}
					}
					else
					{
						if (GetOrientationFromSize(value) != PaperOrientation)
						{
							value = value.Rotate();
						}
					}
					// Records the paper kind derived from the size name in the section's custom
					// properties.
					PageKindWriter.SetPaperKindProperty(value.Name, Component.CustomProperties);
					// A zero width throws here. By then DesignPaperSizeName and the paper-kind
					// property have already been assigned.
					Component.Page.PageWidth = value.Width.IsZero ? throw new ArgumentException(CommonResources.Invalid_Grid_Value_Exception) : value.Width;
					Component.Page.PageHeight = value.Height;
				}
			}
		}
		/// <summary>
		/// Width strictly greater than height is landscape. For example, 11×8.5 is landscape while
		/// 8.5×11 and 10×10 are portrait.
		/// </summary>
		private static PaperOrientation GetOrientationFromSize(PageDesignSize size)
		{
			if (size.Width > size.Height)
			{
				return PaperOrientation.Landscape;
			}
			return PaperOrientation.Portrait;
		}

		[LocalizedCategory("Layout"),
		 NotifyParentProperty(true), DefaultValue(PaperOrientation.Portrait),
		 ShadowProperty("PropertyPaperOrientation", "PropertyPaperOrientationDescription")]
		public PaperOrientation PaperOrientation
		{
			get => Component.Page.PaperOrientation;
			set
			{
				// Assigning the current orientation does nothing.
				if (PaperOrientation != value)
				{
					using (new ComponentUpdate(Component))
					{
						// Orientation is stored before PageSize is reassigned. The setter
						// therefore compares the rotated size against the new orientation and
						// normally leaves it as is.
						Component.Page.PaperOrientation = value;
						PageSize = PageSize.Rotate();
					}
				}
			}
		}

		/// <summary>
		/// Size as shown, without touching the orientation lock. Undefined width or height falls
		/// back to the culture default, and the stored paper size name is attached.
		/// </summary>
		internal PageDesignSize PageSizeInternal
		{
			get
			{
				var sectionPageWidthShown = Component.Page.PageWidth;
				if (sectionPageWidthShown.IsUndefined)
				{
					sectionPageWidthShown = _cultureService.PageDefaultWidth;
				}
				var sectionPageHeightShown = Component.Page.PageHeight;
				if (sectionPageHeightShown.IsUndefined)
				{
					sectionPageHeightShown = _cultureService.PageDefaultHeight;
				}
				return new PageDesignSize(DesignPaperSizeName, sectionPageWidthShown, sectionPageHeightShown);
			}
		}

		/// <summary>
		/// Toggles the page header. A missing header is created with the culture default height and
		/// printed on the first and last pages. An existing header has its adorner removed and is
		/// then cleared.
		/// </summary>
		internal void FlipHeader()
		{
			PageHeaderFooter header = null;
			var host = GetDesignerHost();
			if (host == null)
			{
				return;
			}

			LayoutChangeType changeType; 
			if (Component.Page.PageHeader == null)
			{
				changeType = LayoutChangeType.SectionAdd;
				header = host.CreateComponent(typeof(PageHeaderFooter)) as PageHeaderFooter;
				// If the host cannot create the component, nothing changes and no layout event is
				// raised.
				if (header == null)
				{
					return;
				}
				header.Height = _cultureService.PageHeaderDefaultHeight;
				header.PrintOnFirstPage = true;
				header.PrintOnLastPage = true;
			}
			else
			{
				changeType = LayoutChangeType.SectionDelete;
				var childDesigner = host.GetDesigner(Component.Page.PageHeader) as HeaderFooterDesigner;
				if (BehaviorService != null && childDesigner != null)
				{
					BehaviorService.RemoveFromDefaultAdorner(childDesigner);
				}
			}

			// The assignment runs inside an update scoped to the PageHeader property, so change
			// notification covers that property.
			using (new ComponentUpdate(Component.Page,
				TypeDescriptor.GetProperties(typeof(ReportSectionPage))["PageHeader"]))
			{
				Component.Page.PageHeader = header;
			}
			// Tells listeners whether a section was added or deleted so the layout can be rebuilt.
			RaiseLayoutChanged(changeType);
		}

		/// <summary>
		/// Mirrors FlipHeader for the page footer, using the culture default footer height.
		/// </summary>
		internal void FlipFooter()
		{
			PageHeaderFooter footer = null;
			var host = GetDesignerHost();
			if (host == null)
			{
				return;
			}

			LayoutChangeType changeType;
			if (Component.Page.PageFooter == null)
			{
				changeType = LayoutChangeType.SectionAdd;
				footer = host.CreateComponent(typeof(PageHeaderFooter)) as PageHeaderFooter;
				if (footer == null)
				{
					return;
				}
				footer.Height = _cultureService.PageFooterDefaultHeight;
				footer.PrintOnFirstPage = true;
				footer.PrintOnLastPage = true;
			}
			else
			{
				changeType = LayoutChangeType.SectionDelete;
				var childDesigner = host.GetDesigner(Component.Page.PageFooter) as HeaderFooterDesigner;
				if (BehaviorService != null && childDesigner != null)
				{
					BehaviorService.RemoveFromDefaultAdorner(childDesigner);
				}
			}

			using (new ComponentUpdate(Component.Page,
				TypeDescriptor.GetProperties(typeof(ReportSectionPage))["PageFooter"]))
			{
				Component.Page.PageFooter = footer;
			}
			RaiseLayoutChanged(changeType);
		}

		/// <summary>
		/// Property source for AddShadowProxies. It exposes Label, DataElementName,
		/// DataElementOutput and Hidden, with categories, descriptions, display names and defaults.
		/// </summary>
		internal sealed class ReportSectionInternalDesigner : ItemDesignerBase
		{
			private readonly ReportSection _reportSection;

			public ReportSectionInternalDesigner(ReportSection reportSection)
			{
				// A null section throws here, before any property is registered.
				_reportSection = reportSection ?? throw new ArgumentNullException(nameof(reportSection));
				Site = reportSection.Site;
				this.AddProperty(reportSection, x => x.Label, Categories.General);
				this.AddProperty(reportSection, x => x.DataElementName, Categories.Data,
					new DescriptionAttribute(CommonResources.PropertyDataElementNameDescription),
					new DisplayNameAttribute(CommonResources.PropertyDataElementName));
				this.AddProperty(reportSection, x => x.DataElementOutput, Categories.Data,
					new DefaultValueAttribute(DataElementOutput.Auto),
					new DescriptionAttribute(CommonResources.PropertyDataElementOutputDescription),
					new DisplayNameAttribute(CommonResources.PropertyDataElementOutput));
				// Hidden is registered on this helper, not on the section, because the value lives
				// on the section's Visibility object. The wrapper property below forwards to it.
				this.AddProperty(this, x => x.Hidden, Categories.Appearance,
					new TypeConverterAttribute(typeof(BooleanExpressionInfoConverter)),
					new EditorAttribute(typeof(ExpressionInfoUITypeEditor), typeof(UITypeEditor)),
					new DefaultValueAttribute(false),
					new DescriptionAttribute(CommonResources.PropertyHiddenDescription));
			}

			public ExpressionInfo Hidden
			{
				get => _reportSection.Visibility.Hidden;
				set => _reportSection.Visibility.Hidden = value;
			}
		}

		/// <summary>
		/// Designer actions for the section. Each handler below carries a UICommand attribute
		/// naming its command ID and status method.
		/// </summary>
		private sealed class ReportSectionActionList : DesignerActionList
		{
			private readonly ReportSectionDesigner _designer;
			private readonly ReportDefinitionDesigner _rootDesigner;

			public ReportSectionActionList(ReportSectionDesigner designer, ReportDefinitionDesigner rootDesigner) : base(designer)
			{
				_designer = designer;
				_rootDesigner = rootDesigner;
			}

			public override DesignerActionItemCollection GetSortedActionItems()
			{
				var items = new DesignerActionItemCollection();
				// Items are produced by InferCommandItems from this list.
				InferCommandItems(this, items);
				return (items);
			}

			[UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 4610, "PageHeaderFooterStatusCheck")]
			private CommandStatus OnPageHeader(ICollection parameters, out ICollection result)
			{
				result = null;
				// Without a designer or component the command reports an error instead of
				// toggling.
				if (_designer?.Component == null)
				{
					return CommandStatus.CreateExecutionError("Unknown error");
				}
				_designer.FlipHeader();

				return CommandStatus.NoError;
			}

			[UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 4611, "PageHeaderFooterStatusCheck")]
			private CommandStatus OnPageFooter(ICollection parameters, out ICollection result)
			{
				result = null;
				if (_designer?.Component == null)
				{
					return CommandStatus.CreateExecutionError("Unknown error");
				}
				_designer.FlipFooter();

				return CommandStatus.NoError;
			}

			private CommandState PageHeaderFooterStatusCheck(int commandID)
			{
				bool state;
				bool visibility;
				// ID 4610 is the header; any other ID is treated as the footer. The command is
				// hidden for FPL reports, for protected header or footer items, and inside master
				// reports.
				if (commandID == 4610)
				{
					state = _designer.Component.Page.PageHeader != null;
					visibility = !DesignerHelpers.IsFplReport(_designer?.Component) &&
								 !_designer.MasterContentService.IsItemProtected(_designer.Component.Page.PageHeader) &&
								 !_designer.MasterContentService.IsInMasterReport();
				}
				else
				{
					state = _designer.Component.Page.PageFooter != null;
					visibility = !DesignerHelpers.IsFplReport(_designer?.Component) &&
								 !_designer.MasterContentService.IsItemProtected(_designer.Component.Page.PageFooter) &&
								 !_designer.MasterContentService.IsInMasterReport();
				}
				// The third argument is true when the header or footer already exists.
				return new CommandState(true, visibility, state);
			}

			[UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 4609, "UpdateDeleteReportSectionStatus")]
			private CommandStatus OnDeleteReportSection(ICollection parameters, out ICollection result)
			{
				result = null;
				bool confirm = true;
				// A confirmation dialog appears only when the body has report items. An empty
				// section is deleted without asking.
				if (_designer.Component.Body.ReportItems.Count > 0)
				{
					confirm = MessageBox.Show(CommonResources.RdlDeleteSectionPage,
									CommonResources.RdlDeleteSectionPageTitle, MessageBoxButtons.YesNo,
									MessageBoxIcon.Question) == DialogResult.Yes;
				}
				if (confirm)
				{
					_rootDesigner.ReportDesigner.DeleteReportSection(_designer.Component);
				}

				return CommandStatus.NoError;
			}

			private CommandState UpdateDeleteReportSectionStatus(int commandID)
			{
				// Deletion is offered only while more than one section exists and outside a master
				// report.
				var visible = _rootDesigner.ReportDesigner.Report.ReportSections.Count > 1 &&
				              !_designer.MasterContentService.IsInMasterReport();
				return new CommandState(true, visible, false);
			}

			[UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 4612, "UpdateInsertReportSectionStatus")]
			private CommandStatus OnInsertReportSection(ICollection parameters, out ICollection result)
			{
				result = null;
				if (_designer == null)
				{
					return CommandStatus.CreateExecutionError("Unknown error");
				}
				var section = _designer.Component;
				if (section != null)
				{
					// The new section is inserted at the current section's index. If the section
					// is not in the list, nothing is added.
					int index = _rootDesigner.ReportDesigner.Report.ReportSections.IndexOf(section);
					if (index >= 0)
					{
						_rootDesigner.ReportDesigner.AddReportSection(null, index);
					}
					return CommandStatus.NoError;
				}
				// With no component, a section is added with no index.
				_rootDesigner.ReportDesigner.AddReportSection(null, null);

				return CommandStatus.NoError;
			}

			private CommandState UpdateInsertReportSectionStatus(int commandID)
			{
				var visible = !_designer.MasterContentService.IsInMasterReport();
				return new CommandState(true, visible, false);
			}

			[UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 4613, "UpdateDuplicateReportSectionStatus")]
			private CommandStatus OnDuplicateReportSection(ICollection parameters, out ICollection result)
			{
				result = null;
				if (_designer == null)
				{
					return CommandStatus.CreateExecutionError("Unknown error");
				}
				var section = _designer.Component;
				if (section != null)
				{
					// Duplicates the section at its current index. A section missing from the list
					// is skipped but still reports success.
					int index = _rootDesigner.ReportDesigner.Report.ReportSections.IndexOf(section);
					if (index >= 0)
					{
						_rootDesigner.ReportDesigner.DuplicateSection(index);
					}
					return CommandStatus.NoError;
				}
				// A null component is reported as an error rather than adding a section.
				return CommandStatus.CreateExecutionError("Unknown error");
			}

			private CommandState UpdateDuplicateReportSectionStatus(int commandID)
			{
				// Duplication is hidden inside a master report, like insertion.
				var visible = !_designer.MasterContentService.IsInMasterReport();
				return new CommandState(true, visible, false);
			}
		}
	}
}
