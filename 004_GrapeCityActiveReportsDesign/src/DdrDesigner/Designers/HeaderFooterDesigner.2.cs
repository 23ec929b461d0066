/*
 * Acts as the designer for a page header or footer of a page report. It adds the PrintOnFirstPage,
 * PrintOnLastPage and Size entries to the property grid, limits styling to five background and
 * border styles, and measures the section's width across all page columns. A nested action list
 * builds the smart-panel items and handles the Delete and Properties commands. Shadow properties
 * are set up in the constructor and again in Initialize, once the component is assigned.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Resources.Ddr;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	using ComponentActionList = GrapeCity.ActiveReports.Design.Win.Internal.ReportItemCompositeCommands;
	[EditorBrowsable(EditorBrowsableState.Never)]
	[ToolboxItem(false)]
	internal sealed class HeaderFooterDesigner : SectionDesigner
	{
		static readonly Styles[] StylesArray;
		StyleDesigner _styleDesigner;

		public HeaderFooterDesigner()
		{
			// These calls run before any component is assigned; Initialize repeats them so that
			// the dashboard check in AddShadowProxies can see the component.
			InitializeShadowProperties();
			AddShadowProxies();
		}
		public override void Initialize(IComponent component)
		{
			base.Initialize(component);
			InitializeShadowProperties();
			AddShadowProxies();
			// Runs after base.Initialize because Component is only available from the base
			// designer at that point.
			_styleDesigner = new StyleDesigner(Component.Style, Component, StyleProperties);
			RegisterStyles(Component);
			ActionLists.Add(new HeaderFooterActionList(this));
		}
		/// <summary>
		/// Yields "PageHeader" or "PageFooter" by comparing this component with the parent page's
		/// slots, and null otherwise, including when the parent is not a ReportSectionPage.
		/// </summary>
		protected override string InternalName => Component.Parent is ReportSectionPage reportSectionBase ? Component == reportSectionBase.PageHeader ? "PageHeader" : Component == reportSectionBase.PageFooter ? "PageFooter" : null : null;

		public new PageHeaderFooter Component => base.Component as PageHeaderFooter;

		public override Length ComponentHeight => Component.Height;

		/// <summary>
		/// With a section and body present, the width spans every column, using the default spacing
		/// when spacing is undefined; otherwise the base width is used.
		/// </summary>
		public override Length ComponentWidth => ReportSection != null && ReportSection.Body != null ?
			CalculateCompleteSectionWidth(ReportSection.Width, ReportSection.Page.ColumnSpacing.IsUndefined ? DesignerCultureService.ColumnSpacingDefault : ReportSection.Page.ColumnSpacing, ReportSection.Page.Columns) :
			base.ComponentWidth;

		internal override void SetComponentWidth(Length width)
		{
			// With more than one column, the given total width is turned into a per-column
			// ReportSection.Width; a single column goes to the base implementation.
			if (ReportSection.Page.Columns > 1)
				ReportSection.Width = CalculateColumnWidth(width, ReportSection.Page.ColumnSpacing.IsUndefined ? DesignerCultureService.ColumnSpacingDefault : ReportSection.Page.ColumnSpacing, ReportSection.Page.Columns);
			else
				base.SetComponentWidth(width);
		}

		static HeaderFooterDesigner()
		{
			StylesArray = new[]
			{
				Styles.BackgroundColor,
				Styles.BackgroundImage,
				Styles.BorderColor,
				Styles.BorderStyle,
				Styles.BorderWidth
			};

		}
		public override Styles[] StyleProperties => StylesArray;

		internal override StyleDesigner StyleDesigner => _styleDesigner;

		/// <summary>
		/// Shadow property shown as "Size", which combines the full width with the component's own
		/// height.
		/// </summary>
		[ShadowProperty("PropertySize", "PropertySizeDescription"), Category("Layout"), DisplayName("Size")]
		DesignSize ComponentSize
		{
			get
			{
				return new DesignSize(ComponentWidth, Component.Height);
			}

			set
			{
				var width = value.Width;
				// During undo the value is applied as given, so restored sizes are not changed
				// again by minimum-bound or report-width checks.
				if (!UndoService.UndoInProgress)
				{
					value = DesignerHelper.ValidateMinBounds(this, value);
					width = ValidateReportWidth(value.Width);
				}
				// Goes through SetComponentWidth so the multi-column conversion also applies to
				// edits from the grid.
				SetComponentWidth(width);
				Component.Height = value.Height;
			}
		}

		void AddShadowProxies()
		{
			// A throwaway instance, used only so the lambdas can name the properties when building
			// descriptors.
			var headerFooter = new PageHeaderFooter();
			this.AddProperty(headerFooter, x => x.PrintOnFirstPage, new Attribute[]
			{
				new DescriptionAttribute(CommonResources.PropertyPrintOnFirstPageDescription),
				new DisplayNameAttribute(CommonResources.PropertyPrintOnFirstPage)
			});
			this.AddProperty(headerFooter, x => x.PrintOnLastPage, new Attribute[]
			{
				new DescriptionAttribute(CommonResources.PropertyPrintOnLastPageDescription),
				new DisplayNameAttribute(CommonResources.PropertyPrintOnLastPage)
			});
			// In dashboard reports, Size is replaced by a non-browsable descriptor, which hides it
			// from the grid.
			if (DesignerHelper.IsDashboardReport(Component))
				ShadowProperties[nameof(ComponentSize)] = new ShadowProperty(
					TypeDescriptor.CreateProperty(GetType(), nameof(ComponentSize), typeof(DesignSize),
					new BrowsableAttribute(false),
					new DisplayNameAttribute(Resources.Ddr.Resources.PropertySize),
					new DescriptionAttribute(Resources.Ddr.Resources.PropertySizeDescription)),
					Resources.Ddr.Resources.PropertySize, false);
		}
		protected override BackgroundImage BackgroundImage
		{
			get
			{
				if (Component == null)
					return null;
				var bkg = Component.Style.BackgroundImage;
				// The locally set image is returned only when its source is not Database and its
				// value, MIME type and repeat are all set locally; otherwise a copy of the
				// computed, inherited image is built.
				if (bkg.Source != ImageSource.Database &&
					!bkg.Value.IsInheritedValue() &&
					!bkg.MIMEType.IsInheritedValue() &&
					!bkg.BackgroundRepeat.IsInheritedValue())
					return bkg;

				if (StyleDesigner != null)
				{
					var computedBkg = StyleDesigner.ComputedStyle.BackgroundImage;
					return new BackgroundImage()
					{
						Source = computedBkg.Source,
						Value = computedBkg.Value,
						MIMEType = computedBkg.MIMEType,
						BackgroundRepeat = computedBkg.BackgroundRepeat
					};
				}

				// Reached only when there is no style designer to compute from.
				return null;
			}
		}
		protected override void OnComponentChanged(object sender, System.ComponentModel.Design.ComponentChangedEventArgs e)
		{
			base.OnComponentChanged(sender, e);
			// Set on every change, whatever property changed.
			IsStyleChanged = true;
		}
		internal override bool IsTransparent => IsTransparentItem();

		protected override bool CanAccept()
		{
			return false;
		}
		class HeaderFooterActionList : ComponentActionList
		{
			readonly HeaderFooterDesigner _designer;

			public HeaderFooterActionList(HeaderFooterDesigner designer)
				: base(designer)
			{
				// Checked after the base constructor has already received the argument.
				if (designer == null)
					throw new ArgumentException("designer");
				_designer = designer;
			}

			/// <summary>
			/// Gets the set of DesignerActions for this list.
			/// </summary>
			public override DesignerActionItemCollection GetSortedActionItems()
			{
				// Create the actionitem collection
				var items = new DesignerActionItemCollection
				{
					new ActionHeaderItem("Appearance"),
					new ActionHeaderItem("Layout"),
				};

				// Only properties that pass IsDesignerProperty for PageHeaderFooter become items.
				// Those declared on the designer, such as Size, are bound to the designer, and the
				// rest to the component.
				foreach (PropertyDescriptor pd in _designer.ShadowProperties.PropertyDescriptors)
				{
					if (IsDesignerProperty(pd, typeof(PageHeaderFooter)))
						items.Add(new PropertyActionItem(pd, pd.ComponentType == typeof(HeaderFooterDesigner) ? (IComponent)_designer : _designer.Component));
				}
				InferCommandItems(this, items);
				return items;
			}
			[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 17, "UpdateDeleteStatus")]
			CommandStatus OnDelete(ICollection selArray, out ICollection context)
			{
				context = null;
				if (this.SelectionService == null)
					return CommandStatus.NoError;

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
				base.OnDelete(selArray, out context);

				return CommandStatus.NoError;
			}
			CommandState UpdateDeleteStatus(int cmdId)
			{
				// Delete stays visible but is disabled inside a master report.
				var isEnabled = !DesignerHelper.IsInMasterReport(_designer.MasterContentService);
				return new CommandState(true, isEnabled, false);
			}
			[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 397, "UpdateGridItemsPropertiesStatus")]
			CommandStatus OnProperties(ICollection selArray, out ICollection context)
			{
				context = null;
				// Opens the smart panel only when the current command ID is 397 or 28; any other
				// context does nothing.
				if (PeekExecutionContext() is System.ComponentModel.Design.CommandID commandId)
				{
					if (commandId.ID == 397 || commandId.ID == 28)
					{
						_designer.OpenSmartPanel();
					}
				}
				return CommandStatus.NoError;
			}
		}
	}
}
