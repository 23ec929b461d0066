/*
 * Provides design-time behavior for a report page's header or footer section. It adds shadow
 * properties for the property grid and smart panel, takes the section's name and width from the
 * owning page, and sends size edits through bounds checks and column math. The constructor and
 * Initialize both set up shadow properties. Once the component is attached, Initialize builds a
 * style designer over the component's style and adds an action list. That nested action list shows
 * the shadow properties under Appearance and Layout headers. It handles delete by flipping the
 * matching header or footer before the base delete, and opens the smart panel for the properties
 * command.
 */
using System;
using System.Collections;
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;
using CommandID = System.ComponentModel.Design.CommandID;
using ComponentChangedEventArgs = System.ComponentModel.Design.ComponentChangedEventArgs;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	/// <summary>
	/// Design time support for PageHeader and PageFooter report sections.
	/// </summary>
	[ToolboxItem(false)]
	public sealed class HeaderFooterDesigner : SectionDesigner
	{
		/// <summary>
		/// The five style properties this designer supports. The array is shared by all instances
		/// and is passed to the StyleDesigner through StyleProperties.
		/// </summary>
		private static readonly Styles[] StylesArray;

		private StyleDesigner _styleDesigner;

		static HeaderFooterDesigner()
		{
			StylesArray = new Styles[] {
				Styles.BackgroundColor,
				Styles.BackgroundImage,
				Styles.BorderColor,
				Styles.BorderStyle,
				Styles.BorderWidth
			};
		}

		/// <summary>
		/// Instantiates a new instance of the <see cref="HeaderFooterDesigner"/> class.
		/// </summary>
		public HeaderFooterDesigner()
		{
			InitializeShadowProperties();
			AddShadowProxies();
		}

		/// <summary>
		/// Initializes the designer with the specified component.
		/// </summary>
		/// <param name="component">The <see cref="IComponent">component</see> to associate with the designer.</param>
		public override void Initialize(IComponent component)
		{
			base.Initialize(component);
			// The setup runs again after base.Initialize, so the dashboard check in
			// AddShadowProxies is made against the attached component.
			InitializeShadowProperties();
			AddShadowProxies();
			
			// The style designer is built only after base.Initialize, because it reads
			// Component.Style. Until then the BackgroundImage getter falls back to null.
			_styleDesigner = new StyleDesigner(Component.Style, Component, StyleProperties);
			RegisterStyles(Component);
			ActionLists.Add(new HeaderFooterActionList(this));
		}

		/// <summary>
		/// Returns the name, which is very similar to the <see cref="SectionDesigner.InternalName"/>.
		/// </summary>
		protected override string InternalName
		{
			get
			{
				// The name comes from comparing references with the page's PageHeader and
				// PageFooter. It is null when the parent is not a ReportSectionPage or the
				// component matches neither.
				var page = Component.Parent as ReportSectionPage;
				if (page != null)
				{
					if (Component == page.PageHeader)
					{
						return "PageHeader";
					}
					if (Component == page.PageFooter)
					{
						return "PageFooter";
					}
				}
				return null;
			}
		}

		/// <summary>
		/// Gets the <see cref="PageHeaderFooter"/> component.
		/// </summary>
		public PageHeaderFooter Component
		{
			get
			{
				return base.Component as PageHeaderFooter;
			}
		}
		
		/// <summary>Gets the height of the header/footer.</summary>
		public override Length ComponentHeight
		{
			get
			{
				return Component.Height;
			}
		}

		/// <summary>
		/// Gets width of the page header/footer based on the page's column layout.
		/// </summary>
		public override Length ComponentWidth
		{
			get
			{
				// When the section has a body, the reported width covers all page columns. It is
				// built from the single section width, the column spacing and the page's column
				// count.
				if (ReportSection?.Body != null)
				{
					var spacing = ReportSection.Page.ColumnSpacing;

					// An undefined spacing falls back to the culture default. SetComponentWidth
					// uses the same fallback, so widths read and written agree.
					if (spacing.IsUndefined)
					{
						Length value = DesignerCultureService.ColumnSpacingDefault;
						spacing = value;
					}

					return CalculateCompleteSectionWidth(ReportSection.Width, spacing, ReportSection.Page.Columns);
				}
				return base.ComponentWidth;
			}
		}

		/// <summary>
		/// Sets the width of the section.
		/// </summary>
		/// <param name="value">Desired width</param>
		internal override void SetComponentWidth(Length value)
		{
			// On a multi-column page the incoming value is the full width. It is turned back into
			// one column's width before being stored on the section. With one column the base
			// designer handles it.
			if (ReportSection.Page.Columns > 1)
			{
				Length newWidth = value;

				var spacing = ReportSection.Page.ColumnSpacing;

				if (spacing.IsUndefined)
				{
					Length spacingValueLength = DesignerCultureService.ColumnSpacingDefault;
					spacing = spacingValueLength;
				}

				ReportSection.Width = CalculateColumnWidth(newWidth, spacing, ReportSection.Page.Columns);
			}
			else
			{
				base.SetComponentWidth(value);
			}
		}

		/// <summary>
		/// Returns an array of supported <see cref="Styles"/>.
		/// </summary>
		public override Styles[] StyleProperties
		{
			get
			{
				return StylesArray;
			}
		}

		internal override StyleDesigner StyleDesigner
		{
			get
			{
				return _styleDesigner;
			}
		}

		/// <summary>
		/// Shadow "Size" property. AddShadowProxies registers it only for dashboard reports, and
		/// there it is marked not browsable.
		/// </summary>
		[ShadowPropertyAttribute("PropertySize", "PropertySizeDescription")]
		[Category("Layout")]
		[DisplayName("Size")]
		DesignSize ComponentSize
		{
			get
			{
				return new DesignSize(ComponentWidth, Component.Height);
			}
			set
			{
				Length reportWidthSize = value.Width;

				// While undo is replaying, the stored size is applied unchanged. Otherwise the
				// minimum bounds and the report width are checked first. Width is always set
				// before height.
				if (!UndoService.UndoInProgress)
				{
					value = DesignerUtilities.ValidateMinBounds(this, value);
					reportWidthSize = ValidateReportWidth(value.Width);
				}

				SetComponentWidth(reportWidthSize);
				Component.Height = value.Height;
			}
		}
		void AddShadowProxies()
		{
			// A throwaway instance serves only as the template for the property selectors passed
			// to AddProperty.
			var comp = new PageHeaderFooter();
			AddProperty(comp, x => x.PrintOnFirstPage,
				new DescriptionAttribute(CommonResources.PropertyPrintOnFirstPageDescription),
				new DisplayNameAttribute(CommonResources.PropertyPrintOnFirstPage));
			AddProperty(comp, x => x.PrintOnLastPage,
				new DescriptionAttribute(CommonResources.PropertyPrintOnLastPageDescription),
				new DisplayNameAttribute(CommonResources.PropertyPrintOnLastPage));
			if (DesignerUtilities.IsDashboardReport(Component))
			{
				ShadowProperties[nameof(ComponentSize)] = new ShadowProperty(
						TypeDescriptor.CreateProperty(
						typeof(HeaderFooterDesigner),
							nameof(ComponentSize),
							typeof(DesignSize),
							new BrowsableAttribute(false),
							new DisplayNameAttribute(Resources.Ddr.Resources.PropertySize),
							new DescriptionAttribute(Resources.Ddr.Resources.PropertySizeDescription)),
						Resources.Ddr.Resources.PropertySize,
						false
					);
			}
		}

		/// <summary>
		/// Returns the <see cref="BackgroundImage"/> instance of the header/footer component.
		/// </summary>
		protected override BackgroundImage BackgroundImage
		{
			get
			{
				if (Component == null)
				{
					return null;
				}
				var lhs = Component.Style.BackgroundImage;
				// The component's own image is returned when its source is not Embedded and its
				// value, MIME type and repeat are all set locally. Otherwise a new image copied
				// from the computed style is returned, so inherited values show through.
				if (lhs.Source != ImageSource.Embedded &&
					lhs.Value.IsInheritedValue() == false &&
					lhs.MIMEType.IsInheritedValue() == false &&
					lhs.BackgroundRepeat.IsInheritedValue() == false)
				{
					return lhs;
				}
				if (StyleDesigner != null)
				{
					var i = StyleDesigner.ComputedStyle.BackgroundImage;
					return new BackgroundImage
					{
						Source = i.Source,
						Value = i.Value,
						MIMEType = i.MIMEType,
						BackgroundRepeat = i.BackgroundRepeat
					};
				}
				return null;
			}
		}

		/// <summary>
		/// Updates the is style changed flag when component is changed.
		/// </summary>
		/// <param name="sender">Event sender</param>
		/// <param name="e">Event arguments</param>
		protected override void OnComponentChanged(object sender, ComponentChangedEventArgs e)
		{
			base.OnComponentChanged(sender, e);
			// Any change to the component marks the style as changed, whatever member was edited.
			IsStyleChanged = true;
		}
		internal override bool IsTransparent
		{
			get
			{
				return IsTransparentItem();
			}
		}
		/// <summary>
		/// Header footer design-time action list.
		/// </summary>
		private sealed class HeaderFooterActionList : ComponentActionListBase
		{
			private readonly HeaderFooterDesigner _designer;

			/// <summary>
			/// Header footer designer action list constructor.
			/// </summary>
			/// <param name="designer">Header Footer designer</param>
			public HeaderFooterActionList(HeaderFooterDesigner designer)
				: base(designer)
			{
				// Null is rejected after the base constructor has already received the designer.
				if (designer == null)
				{
					throw new ArgumentException("designer");
				}
				_designer = designer;
			}

			/// <summary>
			/// Returns the designer action item collection.
			/// </summary>
			/// <returns>DesignerActionItemCollection</returns>
			public override DesignerActionItemCollection GetSortedActionItems()
			{
				var items = new DesignerActionItemCollection();
				items.Add(new DesignerActionHeaderItem("Appearance"));
				items.Add(new DesignerActionHeaderItem("Layout"));

				// Only shadow properties accepted by IsDesignerProperty for PageHeaderFooter
				// become items. Properties declared on the designer itself, such as ComponentSize,
				// bind to the designer, and all others bind to the component.
				foreach (PropertyDescriptor item in _designer.ShadowProperties.PropertyDescriptors)
				{
					if (ReportComponentDesigner.IsDesignerProperty(item, typeof(PageHeaderFooter)))
					{
						items.Add(new DesignerActionPropertyItem(item, item.ComponentType == typeof(HeaderFooterDesigner) ? _designer : (IComponent)_designer.Component));
					}
				}
				InferCommandItems(this, items);

				return items;
			}

			[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 17, "UpdateDeleteStatus")]
			private CommandStatus OnDelete(ICollection objects,
									   out ICollection deleted)
			{
				deleted = null;

				if (SelectionService == null)
				{
					return CommandStatus.NoError;
				}

				// The flip happens only when this header or footer is itself selected. A reference
				// match against the page's PageHeader picks a header flip; any other case flips
				// the footer.
				if (SelectionService.GetComponentSelected(_designer.Component))
				{
					if (_designer.ReportSection.Page.PageHeader == _designer.Component)
					{
						_designer.ReportSectionDesigner.FlipHeader();
					}
					else
					{
						_designer.ReportSectionDesigner.FlipFooter();
					}
				}

				base.OnDelete(objects, out deleted);

				return CommandStatus.NoError;
			}

			private CommandState UpdateDeleteStatus(int commandID)
			{
				// Delete is disabled when the designer sits inside a master report. The other two
				// state flags are fixed.
				var isDeleteEnabled = !DesignerUtilities.IsInMasterReport(_designer.MasterContentService);

				return new CommandState(true, isDeleteEnabled, false);
			}

			[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 397, "UpdateGridItemsPropertiesStatus")]
			private CommandStatus OnProperties(ICollection objects, out ICollection trueObjects)
			{
				trueObjects = null;
				var id = PeekExecutionContext() as CommandID;
				if (id == null)
				{
					return CommandStatus.NoError;
				}
				// Only command IDs 397 and 28 open the smart panel. Any other ID, or a context
				// that is not a CommandID, returns NoError and does nothing.
				if (id.ID == 397 || id.ID == 28)
				{
					_designer.OpenSmartPanel();
				}
				return CommandStatus.NoError;
			}

		}
	}
}
