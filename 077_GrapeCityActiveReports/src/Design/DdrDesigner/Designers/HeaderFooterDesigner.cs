/*
 * HeaderFooterDesigner is the design-time designer for a page header or footer. The constructor
 * and Initialize both set up shadow properties. Initialize then builds the StyleDesigner,
 * registers styles and adds the action list. Width is reported as the full width of a multi-column
 * section, and an assigned width is converted back into one column's width on the ReportSection. A
 * Size shadow property is added only for dashboard reports. The nested action list builds
 * smart-panel items, turns the header or footer off on delete, and opens the smart panel for the
 * properties commands.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq.Expressions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Resources.Ddr;
using GrapeCity.ActiveReports.Design.Win;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using Ddr = GrapeCity.ActiveReports.Design.Resources.Ddr;
using DesignerActionItemCollection = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionItemCollection;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	/// <summary>
	/// Class that is base for designers of Page Header and Footer
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	[ToolboxItem(false)]
	internal sealed class HeaderFooterDesigner : SectionDesigner
	{
		#region Public methods

		/// <summary>
		/// Creates the instance
		/// </summary>
		public HeaderFooterDesigner()
		{
			InitializeShadowProperties();
			AddShadowProxies();
		}

		/// <summary>
		/// Initializes the instance
		/// </summary>
		/// <param name="component"></param>
		public override void Initialize(IComponent component)
		{
			// Shadow setup is repeated after base.Initialize, and AddShadowProxies reads Component
			// here to decide about dashboard reports.
			base.Initialize(component);
			InitializeShadowProperties();
			AddShadowProxies();
			// The StyleDesigner is built over the component's Style for the five StylesArray
			// entries. It needs base.Initialize first because it reads Component.
			_styleDesigner = new StyleDesigner(this.Component.Style, this.Component, StyleProperties);
			this.RegisterStyles(this.Component);
			ActionLists.Add(new HeaderFooterActionList(this));
		}

		#endregion

		#region Implementations

		/// <summary>
		/// Name of the body in component tray.
		/// </summary>
		protected override string InternalName
		{
			get
			{
				// The name is found by comparing references with the page's PageHeader and
				// PageFooter. It is null when the parent is not a ReportSectionPage or matches
				// neither.
				var page = this.Component.Parent as ReportSectionPage;
				if (page == null)
				{
					return null;
				}

				if (this.Component == page.PageHeader)
				{
					return "PageHeader";
				}

				if (this.Component == page.PageFooter)
				{
					return "PageFooter";
				}

				return null;
			}
		}

		/// <summary>
		/// Gets the page header footer.
		/// </summary>
		public PageHeaderFooter Component => base.Component as PageHeaderFooter;

		public override Length ComponentHeight
		{
			get => this.Component.Height;
		}

		public override Length ComponentWidth
		{
			get
			{
				// With a body present, the width spans every column plus spacing; undefined
				// spacing is replaced by the culture default.
				if (this.ReportSection?.Body != null)
				{
					Length columnSpacing = this.ReportSection.Page.ColumnSpacing;
					if (columnSpacing.IsUndefined)
					{
						columnSpacing = this.DesignerCultureService.ColumnSpacingDefault;
					}

					return SectionDesigner.CalculateCompleteSectionWidth(this.ReportSection.Width, columnSpacing,
						this.ReportSection.Page.Columns);
				}

				return base.ComponentWidth;
			}
		}

		internal override void SetComponentWidth(Length value)
		{
			// This is the reverse of ComponentWidth. With more than one column, the total width is
			// turned into one column's width by CalculateColumnWidth and stored on the section;
			// otherwise base handles it.
			if (ReportSection.Page.Columns > 1)
			{
				Length columnSpacing = this.ReportSection.Page.ColumnSpacing;
				if (columnSpacing.IsUndefined)
				{
					columnSpacing = this.DesignerCultureService.ColumnSpacingDefault;
				}

				ReportSection.Width = SectionDesigner.CalculateColumnWidth(value, columnSpacing,
					ReportSection.Page.Columns);
			}
			else
			{
				base.SetComponentWidth(value);
			}
		}

		public override Styles[] StyleProperties
		{
			get { return StylesArray; }
		}

		internal override StyleDesigner StyleDesigner
		{
			get { return _styleDesigner; }
		}

		/// <summary>
		/// This property is private and reached only through the shadow property added for
		/// dashboard reports. It pairs the section width with the header or footer height.
		/// </summary>
		[ShadowProperty("PropertySize", "PropertySizeDescription")]
		[Category("Layout")]
		[DisplayName("Size")]
		private DesignSize ComponentSize
		{
			get { return new DesignSize(ReportSection.Width, Component.Height); }
			set
			{
				var width = value.Width;
				// During undo the restored size is applied as given. Otherwise ValidateMinBounds
				// and ValidateReportWidth adjust it first, and the width is then set before the
				// height.
				if (!UndoService.UndoInProgress)
				{
					value = this.ValidateMinBounds(value);
					width = ValidateReportWidth(value.Width);
				}

				SetComponentWidth(width);
				Component.Height = value.Height;
			}
		}
		#endregion

		#region Private methods

		private void AddShadowProxies()
		{
			// A throwaway instance serves as the target of the lambdas passed to AddProperty for
			// the two print-on-page properties.
			var pageHeaderFooter = new PageHeaderFooter();
			AddProperty(pageHeaderFooter, x => x.PrintOnFirstPage,
				new DescriptionAttribute(CommonResources.PropertyPrintOnFirstPageDescription),
				new DisplayNameAttribute(CommonResources.PropertyPrintOnFirstPage));
			AddProperty(pageHeaderFooter, x => x.PrintOnLastPage,
				new DescriptionAttribute(CommonResources.PropertyPrintOnLastPageDescription),
				new DisplayNameAttribute(CommonResources.PropertyPrintOnLastPage));

			// ComponentSize is registered only for dashboard reports, with
			// BrowsableAttribute(false).
			if (Component.IsDashboardReport())
			{

				this.ShadowProperties["ComponentSize"] = new ShadowProperty(TypeDescriptor.CreateProperty(typeof(HeaderFooterDesigner), "ComponentSize", typeof(DesignSize),
						new BrowsableAttribute(false),
						new DisplayNameAttribute(Ddr.Resources.PropertySize),
						new DescriptionAttribute(Ddr.Resources.PropertySizeDescription)),
					Ddr.Resources.PropertySize, false);
			}
		}
		#endregion

		#region Members

		/// <summary>
		/// These are the style properties the StyleDesigner edits for a header or footer.
		/// </summary>
		private static readonly Styles[] StylesArray =
			new[]
			{
						Styles.BackgroundColor,
						Styles.BackgroundImage,
						Styles.BorderColor,
						Styles.BorderStyle,
						Styles.BorderWidth
			};

		/// <summary>
		/// Gets the background image of the component (if any).
		/// </summary>
		protected override BackgroundImage BackgroundImage
		{
			get
			{
				if (Component == null)
				{
					return null;
				}
				var value = Component.Style.BackgroundImage;
				// The component's own image is returned only when its source is not Inherited and
				// none of Value, MIMEType or BackgroundRepeat is inherited. Otherwise a new object
				// is copied from the computed style.
				if (value.Source != ImageSource.Inherited && !(value.Value.IsInheritedValue() || value.MIMEType.IsInheritedValue() || value.BackgroundRepeat.IsInheritedValue()))
				{
					return value;
				}

				//return a modifiable value object built from the computed style.
				if (StyleDesigner != null)
				{
					var value2 = StyleDesigner.ComputedStyle.BackgroundImage;
					return new BackgroundImage
					{
						Source = value2.Source,
						Value = value2.Value,
						MIMEType = value2.MIMEType,
						BackgroundRepeat = value2.BackgroundRepeat
					};
				}

				// The result is null when there is no component, or when the style designer has
				// not been created before Initialize.
				return null;
			}
		}

		private StyleDesigner _styleDesigner;

		#endregion

		protected override void OnComponentChanged(object sender, ComponentChangedEventArgs e)
		{
			base.OnComponentChanged(sender, e);
			// Any component change marks the style as changed.
			IsStyleChanged = true;
		}

		internal override bool IsTransparent
		{
			get { return IsTransparentItem(); }
		}

		protected override bool CanAccept()
		{
			// A header or footer accepts no drop.
			return false;
		}

		#region Action lists

		private sealed class HeaderFooterActionList : DesignerActionListBase
		{
			private readonly HeaderFooterDesigner _designer;

			public HeaderFooterActionList(HeaderFooterDesigner designer)
				: base(designer)
			{
				// A null designer throws ArgumentException.
				if (designer == null)
				{
					throw new ArgumentException("designer");
				}

				_designer = designer;
			}

			/// <summary>
			/// Returns the collection of action items contained in the designer list.
			/// </summary>
			/// <returns>A collection containing the action items.</returns>
			public override DesignerActionItemCollection GetSortedActionItems()
			{
				// The Appearance and Layout category items come first, and property items follow.
				var coll = new DesignerActionItemCollection
				{
					new ActionCategoryItem("Appearance"),
					new ActionCategoryItem("Layout")
				};
				foreach (PropertyDescriptor descriptor in _designer.ShadowProperties.PropertyDescriptors)
				{
					// Only descriptors that pass IsDesignerProperty for PageHeaderFooter are kept.
					// Properties declared on the designer, such as ComponentSize, target the
					// designer, and all others target the component.
					if (!ReportComponentDesigner.IsDesignerProperty(descriptor, typeof(PageHeaderFooter)))
					{
						continue;
					}

					coll.Add(new PropertyActionItem(descriptor,
							descriptor.ComponentType == typeof(HeaderFooterDesigner)
								? (IComponent)_designer
								: _designer.Component));
				}

				InferCommandItems(this, coll);
				return coll;
			}

			/// <summary>
			/// When the component is selected, FlipHeader is called if it is the page header and
			/// FlipFooter otherwise, and then the base delete runs. Without a selection service,
			/// nothing is done and NoError is returned.
			/// </summary>
			[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 17, "UpdateDeleteStatus")]
			private CommandStatus OnDelete(System.Collections.ICollection selectedObjects, out System.Collections.ICollection outObjects)
			{
				outObjects = null;
				if (this.SelectionService == null)
				{
					return CommandStatus.NoError;
				}

				if (this.SelectionService.GetComponentSelected(_designer.Component) == true)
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
				// Allow the normal service to handle the command
				base.OnDelete(selectedObjects, out outObjects);
				return CommandStatus.NoError;
			}

			private CommandState UpdateDeleteStatus(int id)
			{
				// Delete is disabled when the master content service reports a master report.
				var enabled = !this._designer.MasterContentService.IsInMasterReport();
				return new CommandState(true, enabled, false);
			}

			/// <summary>
			/// This handles command 397, with UpdateGridItemsPropertiesStatus supplying its status.
			/// </summary>
			[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 397, "UpdateGridItemsPropertiesStatus")]
			private CommandStatus OnProperties(System.Collections.ICollection objsIn, out System.Collections.ICollection objsOut)
			{
				objsOut = null; // no output objs, no post execution behavior
				// Peek execution status context is assigned CommandID for executing
				if (!(this.PeekExecutionContext() is CommandID commandID))
					return CommandStatus.NoError;
				// For Properties commandid received from button or property window Properties command is performed, and we open panel.
				if (commandID.ID == 397 || commandID.ID == 28)
					this._designer.OpenSmartPanel();
				return CommandStatus.NoError;
			}
		}
		#endregion
	}
}
