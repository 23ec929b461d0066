/*
 * Provides the design-time behaviour for a page header or page footer of a page report. It
 * registers shadow properties (print on first and last page, plus a hidden Size property for
 * dashboard reports) and creates a StyleDesigner over five background and border styles. It also
 * attaches a nested action list. The reported width is derived from the report section's width,
 * column spacing and column count. Setting the width on a multi-column page turns the value back
 * into a per-column section width. The action list builds smart-panel items from the shadow
 * properties and handles the delete and properties commands.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using DesignerActionItemCollection = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionItemCollection;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	[ToolboxItem(false)]
	internal sealed class HeaderFooterDesigner : SectionDesigner
	{
		/// <summary>
		/// Collection of design properties exposed by this designer.
		/// </summary>
		private static readonly Styles[] StylesArray =
		{
			Styles.BackgroundColor,
			Styles.BackgroundImage,
			Styles.BorderColor,
			Styles.BorderStyle,
			Styles.BorderWidth
		};

		private StyleDesigner _styleDesigner;

		public HeaderFooterDesigner()
		{
			// No component is attached yet at construction, so Initialize repeats both calls after
			// base.Initialize has set Component, letting the dashboard check in AddShadowProxies
			// see the real component.
			InitializeShadowProperties();
			AddShadowProxies();
		}

		public override void Initialize(IComponent component)
		{
			base.Initialize(component);
			InitializeShadowProperties();
			AddShadowProxies();
			// Must follow base.Initialize because it reads Component.Style; the edited style set
			// is StylesArray.
			_styleDesigner = new StyleDesigner(Component.Style, Component, StyleProperties);
			RegisterStyles(Component);
			ActionLists.Add(new HeaderFooterActionList(this));
		}

		protected override string InternalName
		{
			get
			{
				// The name is chosen by reference comparison with the parent page's header and
				// footer; null is returned when the parent is not a ReportSectionPage or the
				// component matches neither.
				var section = ((ReportComponent)Component).Parent as ReportSectionPage;
				if (section == null)
					return null;
				if (Component == section.PageHeader) return "PageHeader";
				if (Component == section.PageFooter) return "PageFooter";
				return null;
			}
		}

		public PageHeaderFooter Component => base.Component as PageHeaderFooter;

		/// <summary>
		/// Returns the height of ReportSectionPageHeaderItem in logical Length Units.
		/// </summary>
		public override Length ComponentHeight => Component.Height;

		/// <summary>
		/// Override this property to add custom behavior on width requested.
		/// </summary>
		public override Length ComponentWidth
		{
			get
			{
				// Without a body the base width is used; otherwise an undefined column spacing
				// falls back to the culture default before the complete width is computed.
				if (ReportSection?.Body != null)
				{
					var columnSpacing = ReportSection.Page.ColumnSpacing;
					if (columnSpacing.IsUndefined)
						columnSpacing = DesignerCultureService.ColumnSpacingDefault;
					return CalculateCompleteSectionWidth(ReportSection.Width, columnSpacing, ReportSection.Page.Columns);
				}
				return base.ComponentWidth;
			}
		}

		/// <summary>
		/// This is the inverse of the ComponentWidth getter: with more than one column, the value
		/// is converted by CalculateColumnWidth and written to ReportSection.Width, not to the
		/// header or footer itself.
		/// </summary>
		internal override void SetComponentWidth(Length value)
		{
			//If multi-column we have to manage the setter differently:
			if (ReportSection.Page.Columns > 1)
			{
				var columnSpacing = ReportSection.Page.ColumnSpacing;
				if (columnSpacing.IsUndefined)
					columnSpacing = DesignerCultureService.ColumnSpacingDefault;
				ReportSection.Width = CalculateColumnWidth(value, columnSpacing, ReportSection.Page.Columns);
			}
			else
				base.SetComponentWidth(value);
		}

		public override Styles[] StyleProperties => StylesArray;

		/// <summary>
		/// Provides Dynamic Styles support.
		/// </summary>
		internal override StyleDesigner StyleDesigner => _styleDesigner;

		/// <summary>
		/// Private, and reached only through the shadow property that AddShadowProxies registers
		/// for dashboard reports.
		/// </summary>
		[ShadowProperty("PropertySize", "PropertySizeDescription")]
		[Category("Layout")]
		[DisplayName("Size")]
		private DesignSize ComponentSize
		{
			get { return new DesignSize(ComponentWidth, Component.Height); }
			set
			{
				var width = value.Width;
				// During undo the stored size is applied as is; otherwise it is clamped to the
				// minimum bounds and its width is checked against the report width first.
				if (!UndoService.UndoInProgress)
				{
					value = ReportHelper.ValidateMinBounds(this, value);
					width = ValidateReportWidth(value.Width);
				}

				SetComponentWidth(width);
				Component.Height = value.Height;
			}
		}

		private void AddShadowProxies()
		{
			// A throwaway instance that only supplies property metadata to the lambdas.
			var temp = new PageHeaderFooter();
			this.AddProperty(temp, x => x.PrintOnFirstPage,
				new Attribute[]
				{
					new DescriptionAttribute(CommonResources.PropertyPrintOnFirstPageDescription),
					new DisplayNameAttribute(CommonResources.PropertyPrintOnFirstPage)
				});
			this.AddProperty(temp, x => x.PrintOnLastPage,
				new Attribute[]
				{
					new DescriptionAttribute(CommonResources.PropertyPrintOnLastPageDescription),
					new DisplayNameAttribute(CommonResources.PropertyPrintOnLastPage)
				});
			// The Size proxy is added only for dashboard reports and carries Browsable(false), so
			// it stays out of the property grid.
			if (ReportHelper.IsDashboardReport(Component))
			{
				ShadowProperties[nameof(ComponentSize)] = new ShadowProperty(TypeDescriptor.CreateProperty(typeof(HeaderFooterDesigner), nameof(ComponentSize), typeof(DesignSize),
					new BrowsableAttribute(false),
					new DisplayNameAttribute(Resources.Ddr.Resources.PropertySize),
					new DescriptionAttribute(Resources.Ddr.Resources.PropertySizeDescription)), Resources.Ddr.Resources.PropertySize, false);
			}
		}

		protected override BackgroundImage BackgroundImage
		{
			get
			{
				if (Component == null)
					return null;

				var backgroundImage = Component.Style.BackgroundImage;

				// The component's own image is returned only when it does not come from a database
				// and none of Value, MIMEType or BackgroundRepeat is inherited; otherwise a copy
				// of the computed style's image, with inheritance resolved, is returned.
				if (backgroundImage.Source != ImageSource.Database
					&& !backgroundImage.Value.IsInheritedValue()
					&& !backgroundImage.MIMEType.IsInheritedValue()
					&& !backgroundImage.BackgroundRepeat.IsInheritedValue())
					return backgroundImage;

				if (StyleDesigner != null)
				{
					var computedStyleImage = StyleDesigner.ComputedStyle.BackgroundImage;
					return new BackgroundImage
					{
						Source = computedStyleImage.Source,
						Value = computedStyleImage.Value,
						MIMEType = computedStyleImage.MIMEType,
						BackgroundRepeat = computedStyleImage.BackgroundRepeat
					};
				}

				return null;
			}
		}

		protected override void OnComponentChanged(object sender, ComponentChangedEventArgs e)
		{
			base.OnComponentChanged(sender, e);
			// Any change to the component marks the style as stale.
			IsStyleChanged = true;
		}

		internal override bool IsTransparent => IsTransparentItem();

		protected override bool CanAccept()
		{
			return false;
		}

		private sealed class HeaderFooterActionList : SectionDesignerActionList
		{
			private readonly HeaderFooterDesigner _designer;

			public HeaderFooterActionList(HeaderFooterDesigner designer) : base(designer)
			{
				if (designer == null)
					throw new ArgumentException("designer");
				_designer = designer;
			}

			public override DesignerActionItemCollection GetSortedActionItems()
			{
				var items = new DesignerActionItemCollection
				{
					new DesignerActionHeaderItem("Appearance"),
					new DesignerActionHeaderItem("Layout")
				};

				// Only descriptors accepted by IsDesignerProperty for PageHeaderFooter become
				// items. Properties declared on this designer, such as ComponentSize, bind to the
				// designer; all others bind to the PageHeaderFooter.
				foreach (PropertyDescriptor pd in _designer.ShadowProperties.PropertyDescriptors)
				{
					if (!ReportComponentDesigner.IsDesignerProperty(pd, typeof(PageHeaderFooter)))
						continue;
					items.Add(new ShadowPropertyActionItem(pd, pd.ComponentType == typeof(HeaderFooterDesigner) ? _designer : (IComponent)_designer.Component));
				}

				// Command items are appended after the two headers and the property items.
				InferCommandItems(this, items);

				return items;
			}

			[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 17, "UpdateDeleteStatus")]
			private CommandStatus OnDelete(ICollection paramsIn, out ICollection paramsOut)
			{
				paramsOut = null;
				if (SelectionService == null)
					return CommandStatus.NoError;
				// When this header or footer is selected, the section designer flips it before the
				// base delete runs. Any component that is not the page header is treated as the
				// footer.
				if (SelectionService.GetComponentSelected(_designer.Component))
				{
					if (_designer.ReportSection.Page.PageHeader == _designer.Component)
						_designer.ReportSectionDesigner.FlipHeader();
					else
						_designer.ReportSectionDesigner.FlipFooter();
				}

				base.OnDelete(paramsIn, out paramsOut);
				return CommandStatus.NoError;
			}

			private CommandState UpdateDeleteStatus(int cookie)
			{
				// Delete stays available but is disabled inside a master report.
				var enabled = !ReportHelper.IsInMasterReport(_designer.MasterContentService);
				return new CommandState(true, enabled, false);
			}

			[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 397, "UpdateGridItemsPropertiesStatus")]
			private CommandStatus OnProperties(ICollection paramsIn, out ICollection paramsOut)
			{
				paramsOut = null;
				// The smart panel opens only when the executing command is 397 or 28; a missing or
				// other context does nothing and still reports NoError.
				var exContext = PeekExecutionContext() as CommandID;
				if (exContext == null)
					return CommandStatus.NoError;
				if (exContext.ID == 397 || exContext.ID == 28)
					_designer.OpenSmartPanel();

				return CommandStatus.NoError;
			}
		}
	}
}
