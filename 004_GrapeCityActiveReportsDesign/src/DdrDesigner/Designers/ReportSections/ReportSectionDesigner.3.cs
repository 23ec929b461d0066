using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.Win.Internal;
using System.Drawing.Design;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportSections
{
	/// <summary>
	/// Report Section Designer is the handling of designing Report Section object.
	/// </summary>
	[ToolboxItem(false)]
	public sealed partial class ReportSectionDesigner : ReportComponentDesigner
	{
		#region [    methods   ]

		/// <summary>
		/// Initializes a new instance of the designer.
		/// </summary>
		public ReportSectionDesigner()
		{
			DesignPaperSizeName = string.Empty;
			_cultureService = GlobalServices.Instance.GetService(typeof(DesignerCultureService)) as DesignerCultureService;
		}

		/// <summary>
		/// Initializes the designer with the specified component.
		/// </summary>
		/// <param name="component">The <see cref="T:System.ComponentModel.IComponent"/> to associate with the designer.</param>
		public override void Initialize(IComponent component)
		{
			// Shadow properties are set up before the early return on a null site, so the property
			// grid works even for an unsited component.
			base.Initialize(component);
			InitializeShadowProperties();

			// Create property grabbers to handle shadow properties.
			this.AddShadowProxies(component);

			// If we are getting loaded, we need to set our component name right.
			if (Component.Site == null)
			{
				// Without a site there is no name to copy and no host to find the root designer,
				// so the rest of setup is skipped.
				return;
			}
			Component.Name = Component.Site.Name;

			// A blank data element name falls back to the component name, so exported data always
			// has an element name.
			if (String.IsNullOrEmpty(Component.DataElementName))
			{
				Component.DataElementName = Component.Name;
			}

			// Retrieve our Glue object. 
			_rootDesigner = null;
			var host = GetDesignerHost();
			if (host != null)
			{
				_rootDesigner = host.GetDesigner(host.RootComponent) as ReportDefinitionDesigner;
			}

			// The action list needs the root designer; without one the section has no commands.
			if (_rootDesigner == null)
			{
				return;
			}

			_masterContentService = this.GetService(typeof(IMasterContentService)) as IMasterContentService;

			// Add our ActionList (must be done after the Glue object is retrieved).
			this.ActionLists.Add(new ReportSectionActionList(this, _rootDesigner));
		}

		private void AddShadowProxies(IComponent component)
		{
			this.GrabProperties(new ReportSectionInternalDesigner(component as ReportSection));

			// Dashboard reports do not expose page margins, page size or orientation, so those
			// shadow properties are removed.
			if (DesignerUtilities.IsDashboardReport(component))
			{
				this.ShadowProperties.Remove("Margins");
				this.ShadowProperties.Remove("PageSize");
				this.ShadowProperties.Remove("PaperOrientation");
			}
		}

		#endregion

		#region properties

		/// <summary>
		/// Gets the size of the report section.
		/// </summary>
		[ShadowProperty("PropertySize", "PropertySizeDescription")]
		[Category("Layout")]
		[DisplayName("Size")]
		private DesignSize ComponentSize => new DesignSize(ComponentWidth, ComponentHeight);

		/// <summary>
		/// Gets the <see cref="ReportSection"/> associated with this designer.
		/// </summary>
		public new ReportSection Component => base.Component as ReportSection;

		/// <summary>
		/// Gets or sets the name of the report section.
		/// </summary>
		/// <returns>
		/// The name of the Report Section
		/// </returns>
		/// <exception cref="T:System.ArgumentException"><para>The value being assigned is a String.Empty ("").</para>
		/// <para>-or-</para>
		/// <para>The value being assigned is not a valid identifier name.</para>
		/// <para>-or-</para>
		/// <para>An object with the same value already exists in the collection.</para>
		/// </exception>
		[ShadowProperty("PropertyName", "PropertyNameDescription")]
		[Category("Design")]
		[DisplayName("Name")]
		[ParenthesizePropertyName(true)]
		protected internal string ComponentName
		{
			get
			{
				if (Component.Site == null)
				{
					return string.Empty;
				}
				return Component.Site.Name;
			}
			set
			{
				// Renaming needs a sited component and a designer host; otherwise the assignment
				// is silently ignored.
				if (Component == null || Component.Site == null || GetDesignerHost() == null)
				{
					return;
				}

				var nameCreationService = Component.Site.GetService(typeof(INameCreationService)) as INameCreationService;
				if (nameCreationService != null)
				{
					// The name service, when present, gets the first say and may throw before the
					// identifier check runs.
					nameCreationService.ValidateName(value);
				}

				if (!DesignerUtilities.IsValidCLRIdentifier(value))
				{
					throw new ArgumentException(string.Format(Resources.CommonResources.ErrorInvalidReportItemName, value));
				}

				var oldName = Component.Site.Name;
				// The comparison is case-sensitive, so a case-only change such as "Section1" to
				// "section1" still counts as a rename.
				if (String.Compare(oldName, value, false, System.Globalization.CultureInfo.InvariantCulture) != 0) // name changed
				{
					// A name clash is ignored when it differs from the old name only by case,
					// because the match found is the section itself.
					if (DesignerUtilities.NameExists(nameCreationService, Component.Site.Container, value, Component) &&
						String.Compare(oldName, value, true, System.Globalization.CultureInfo.InvariantCulture) != 0)
					{
						throw new ArgumentException(string.Format(Resources.CommonResources.ErrorDuplicateName, value));
					}

					// Set the Site Name (manual rename).
					Component.Site.Name = value;
					// If the site refused the new name, it is forced and a rename notification is
					// raised by hand so listeners still see the change.
					if (Component.Site.Name != value)
					{
						DesignerUtilities.HackSiteName(Component.Site, value);
						NotificationService.OnComponentRename(Component, oldName, value);
					}
				}

				// The model name is kept equal to the site name even when the site name was
				// unchanged.
				Component.Name = value;

				SelectionService.SetSelectedComponents(new[] { Component }, SelectionTypes.Replace);

				// Tab captions show section names, so the tabs are refreshed after every rename.
				_rootDesigner.ReportDesigner.TabPagesService.Update();
			}
		}

		/// <summary>
		/// Gets or sets the margins of the report's page.
		/// </summary>
		/// <returns>
		/// The <see cref="T:GrapeCity.ActiveReports.Design.DdrDesigner.Tools.DesignMargins"/> that
		/// represents the margins of the report's page.
		/// </returns>
		[ShadowProperty("PropertyMargins", "PropertyReportSectionMarginsDescription")]
		[LocalizedCategory("Layout")]
		[TypeConverter(typeof(DesignMarginsConverter))]
		internal DesignMargins Margins
		{
			get
			{
				// Each undefined margin falls back to the culture default on its own, so a page
				// with only a left margin set still reports all four.
				Length left = Component.Page.LeftMargin;
				if (left.IsUndefined)
				{
					left = _cultureService.MarginDefault;
				}

				Length right = Component.Page.RightMargin;
				if (right.IsUndefined)
				{
					right = _cultureService.MarginDefault;
				}

				Length top = Component.Page.TopMargin;
				if (top.IsUndefined)
				{
					top = _cultureService.MarginDefault;
				}

				Length bottom = Component.Page.BottomMargin;
				if (bottom.IsUndefined)
				{
					bottom = _cultureService.MarginDefault;
				}

				return new DesignMargins(left, right, top, bottom);
			}
			set
			{
				// All four margins are written, so defaults shown by the getter become explicit
				// values once edited.
				Component.Page.LeftMargin = value.Left;
				Component.Page.RightMargin = value.Right;
				Component.Page.TopMargin = value.Top;
				Component.Page.BottomMargin = value.Bottom;
			}
		}

		internal void FlipHeader()
		{
			PageHeaderFooter newPageHeaderFooter = null;
			var designerHost = GetDesignerHost();
			if (designerHost == null)
			{
				return;
			}

			LayoutChangeType type;
			// The header is toggled: a missing one is created, an existing one is removed.
			if (Component.Page.PageHeader == null)
			{
				type = LayoutChangeType.SectionAdd;
				newPageHeaderFooter = designerHost.CreateComponent(typeof(PageHeaderFooter)) as PageHeaderFooter;
				if (newPageHeaderFooter == null)
				{
					return;
				}

				// A new header starts at the culture's default height and prints on both the first
				// and last page.
				newPageHeaderFooter.Height = _cultureService.PageHeaderDefaultHeight;
				newPageHeaderFooter.PrintOnFirstPage = true;
				newPageHeaderFooter.PrintOnLastPage = true;
			}
			else
			{
				type = LayoutChangeType.SectionDelete;
				// The header's adorner is detached before the header is removed so no glyph is
				// left pointing at a deleted component.
				if (BehaviorService != null)
				{
					var d = designerHost.GetDesigner(Component.Page.PageHeader) as HeaderFooterDesigner;
					if (d != null)
					{
						BehaviorService.RemoveFromDefaultAdorner(d);
					}
				}
			}
			// The assignment runs inside a component update for the PageHeader property so the
			// change is recorded as one property change.
			using (new ComponentUpdate(Component.Page, TypeDescriptor.GetProperties(typeof(ReportSectionPage))["PageHeader"]))
			{
				Component.Page.PageHeader = newPageHeaderFooter;
			}
			// Listeners learn whether a section was added or deleted only after the model is
			// updated.
			RaiseLayoutChanged(type);
		}

		internal void FlipFooter()
		{
			PageHeaderFooter newPageHeaderFooter = null;
			var host = GetDesignerHost();
			if (host == null)
			{
				return;
			}

			LayoutChangeType type;
			// Mirrors the header toggle, using the footer's own default height and property.
			if (Component.Page.PageFooter == null)
			{
				type = LayoutChangeType.SectionAdd;
				newPageHeaderFooter = host.CreateComponent(typeof(PageHeaderFooter)) as PageHeaderFooter;
				if (newPageHeaderFooter == null)
				{
					return;
				}

				newPageHeaderFooter.Height = _cultureService.PageFooterDefaultHeight;
				newPageHeaderFooter.PrintOnFirstPage = true;
				newPageHeaderFooter.PrintOnLastPage = true;
			}
			else
			{
				type = LayoutChangeType.SectionDelete;
				if (BehaviorService != null)
				{
					var d = host.GetDesigner(Component.Page.PageFooter) as HeaderFooterDesigner;
					if (d != null)
					{
						BehaviorService.RemoveFromDefaultAdorner(d);
					}
				}
			}
			using (new ComponentUpdate(Component.Page, TypeDescriptor.GetProperties(typeof(ReportSectionPage))["PageFooter"]))
			{
				Component.Page.PageFooter = newPageHeaderFooter;
			}
			RaiseLayoutChanged(type);
		}

		/// <summary>
		/// Gets or sets the size of the report section's page.
		/// </summary>
		/// <returns>
		/// The <see cref="T:GrapeCity.ActiveReports.Design.DdrDesigner.Tools.PageDesignSize"/> that
		/// represents the size of the report section's page.
		/// </returns>
		/// <exception cref="T:System.ArgumentException">
		/// The width of <paramref name="value"/> is zero.
		/// </exception>
		[ShadowProperty("PropertyPageSize", "PropertyReportSectionPageSizeDescription")]
		[LocalizedCategory("Layout")]
		[TypeConverter(typeof(PageSizeTypeConverter))]
		public PageDesignSize PageSize
		{
			get
			{
				// Orientation is made read-only while the page height is zero, since a zero-height
				// page has no orientation to swap.
				DetermineReadOnlyForPaperOrientation(PageSizeInternal.Height);
				return PageSizeInternal;
			}
			set
			{
				using (new ComponentUpdate(this.Component))
				{
					DesignPaperSizeName = value.Name;
					// A portrait-shaped size picked while in landscape is turned sideways, e.g.
					// 8.5x11 becomes 11x8.5. This is skipped when the orientation setter drives
					// the change, because it has already rotated the size.
					if (!_setPageSizeFromOrientation && PaperOrientation == PaperOrientation.Landscape
						&& value.Height > value.Width)
						value = value.Rotate();

					// The flag is cleared here so it covers only the one call coming from the
					// orientation setter.
					_setPageSizeFromOrientation = false;

					// A zero width is rejected before anything is written; the paper name set
					// above has already changed at that point.
					Component.Page.PageWidth = !value.Width.IsZero ? value.Width : throw new ArgumentException(Resources.CommonResources.Invalid_Grid_Value_Exception);
					Component.Page.PageHeight = value.Height;
				}
			}
		}

		/// <summary>
		/// Sets readonly property used to determine whether it is width or height modified
		/// </summary>
		private void DetermineReadOnlyForPaperOrientation(Length height)
		{
			(ShadowProperties["PaperOrientation"] as ShadowProperty)?.SetReadonly(height.IsZero);
		}

		/// <summary>
		/// Gets or sets the orientation of the report page.
		/// </summary>
		/// <returns>
		/// One of the <see cref="PaperOrientation"/> values. The default is Portrait.
		/// </returns>
		[ShadowProperty("PropertyPaperOrientation", "PropertyPaperOrientationDescription")]
		[LocalizedCategory("Layout")]
		[DefaultValue(PaperOrientation.Portrait)]
		[NotifyParentProperty(true)]
		public PaperOrientation PaperOrientation
		{
			get
			{
				return Component.Page.PaperOrientation;
			}
			set
			{
				// Setting the same orientation again would rotate the page a second time, so it
				// returns early.
				if (PaperOrientation == value)
					return;
				using (new ComponentUpdate(this.Component))
				{
					// The flag stops the page size setter from rotating a second time; it must be
					// set before PageSize is assigned.
					_setPageSizeFromOrientation = true;
					Component.Page.PaperOrientation = value;
					// Width and height swap, e.g. 8.5x11 becomes 11x8.5, inside the same update as
					// the orientation change.
					PageSize = PageSize.Rotate();
				}
			}
		}

		/// <summary>
		/// Gets the size of the report section's page.
		/// </summary>
		internal PageDesignSize PageSizeInternal
		{
			get
			{
				// Undefined page dimensions fall back to culture defaults; the paper name comes
				// from the designer, not the model.
				Length pageWidth = Component.Page.PageWidth;
				if (pageWidth.IsUndefined)
				{
					pageWidth = _cultureService.PageDefaultWidth;
				}

				Length pageHeight = Component.Page.PageHeight;
				if (pageHeight.IsUndefined)
				{
					pageHeight = _cultureService.PageDefaultHeight;
				}

				return new PageDesignSize(DesignPaperSizeName, pageWidth, pageHeight);
			}
		}
		#endregion

		#region internal classes
		internal sealed partial class ReportSectionInternalDesigner : ItemDesignerBase
		{
			public ReportSectionInternalDesigner(ReportSection reportSection)
			{
				// The section must not be null; its site is shared so the grabbed properties
				// appear under the section's site.
				this._reportSection = reportSection ?? throw new ArgumentNullException(nameof(reportSection));
				this.Site = reportSection.Site;

				AddProperty(reportSection, x => x.Label, Categories.General);
				AddProperty(reportSection, x => x.DataElementName, Categories.Data,
					new DescriptionAttribute(Resources.CommonResources.PropertyDataElementNameDescription),
					new DisplayNameAttribute(Resources.CommonResources.PropertyDataElementName));
				AddProperty(reportSection, x => x.DataElementOutput, Categories.Data,
					new DefaultValueAttribute(DataElementOutput.Auto),
					new DescriptionAttribute(Resources.CommonResources.PropertyDataElementOutputDescription),
					new DisplayNameAttribute(Resources.CommonResources.PropertyDataElementOutput));
				// Hidden is added from this wrapper, not from the section, because the value lives
				// on the section's Visibility object.
				AddProperty(this, x => x.Hidden,
					Categories.Appearance,
					new TypeConverterAttribute(typeof(BooleanExpressionInfoConverter)),
					(new EditorAttribute(typeof(ExpressionInfoUITypeEditor), typeof(UITypeEditor))),
					new DefaultValueAttribute(false),
					new DescriptionAttribute(Resources.CommonResources.PropertyHiddenDescription));
			}

			public GrapeCity.Enterprise.Data.Expressions.ExpressionInfo Hidden
			{
				get => _reportSection.Visibility.Hidden;
				set => _reportSection.Visibility.Hidden = value;
			}
		}
		#endregion
	}
}
