/*
 * Provides the design-time designer for a rectangle container report item. On Initialize it takes
 * its accessible name from the component's site, registers shadow properties that differ for
 * dashboard and non-dashboard reports, and adds a smart-tag action list. It exposes the item's
 * five corner radii as one editable value, which it writes back before repainting. When a size
 * member changes, it clamps each constant corner radius to half the shorter side and records an
 * undo unit for the change. The nested action list builds smart-tag items from the shadow property
 * descriptors and opens the action UI for command IDs 397 and 28.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	using System;
	using System.Linq.Expressions;

	using System.Collections;
	using System.ComponentModel;
	using System.ComponentModel.Design;

	using GrapeCity.ActiveReports.Design.Win;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.TypeEditors;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.TypeConverters;
	using GrapeCity.ActiveReports.Design.Resources;
	using GrapeCity.ActiveReports.Design.Resources.Ddr;
	using GrapeCity.ActiveReports.PageReportModel;
	using GrapeCity.ActiveReports.Internal;
	using GrapeCity.Enterprise.Data.Expressions;

	using Container = GrapeCity.ActiveReports.PageReportModel.Container;
	using DesignerActionItemCollection = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionItemCollection;
	using DesignerActionUIService = GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUIService;

	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	[System.ComponentModel.ToolboxItem(false)]
	internal sealed class RectangleDesigner : ReportItemContainerDesigner, Win.Internal.IReportItemDesignerHost, IWizardProvider
	{
		/// <summary>
		/// Returned by StyleProperties. The array is static, so every designer instance hands out
		/// this same array.
		/// </summary>
		private static readonly Styles[] StylesArray = new Styles[]
		{
			Styles.BackgroundColor,
			Styles.BackgroundImage,
			Styles.BorderColor,
			Styles.BorderStyle,
			Styles.BorderWidth,
		};

		public RectangleDesigner()
		{
		}

		public IWizardNavigator CreateWizard()
		{
			return RectangleWizard.CreateHomePageRectangleWizard(this);
		}

		/// <summary>
		/// AccessibleName reads component.Site.Name, so the component must already be sited. The
		/// action list is added last because its constructor throws when ReportItem is not a
		/// Container.
		/// </summary>
		public override void Initialize(IComponent component)
		{
			base.Initialize(component);
			
			this.AccessibleName = component.Site.Name;
			
			this.AddShadowProxies(component);
			
			this.ActionLists.Add(new RectangleActionList(this));
		}
		
		/// <summary>
		/// Null when the base report item is not a Container.
		/// </summary>
		internal Container ReportItem
		{
			get { return base.ReportItem as Container; }
		}

		/// <summary>
		/// Copies only these four properties, and does nothing when either the target or the source
		/// is not a Container.
		/// </summary>
		public override void CopyReportItemProperties(ReportItem fromItem)
		{
			var fromRect = fromItem as Container;
			if (ReportItem == null || fromRect == null)
				return;

			ReportItem.KeepTogether = fromRect.KeepTogether;
			ReportItem.PageBreakAtEnd = fromRect.PageBreakAtEnd;
			ReportItem.PageBreakAtStart = fromRect.PageBreakAtStart;
			ReportItem.RoundingRadius = fromRect.RoundingRadius;
		}

		public override Styles[] StyleProperties
		{
			get { return StylesArray; }
		}

		[ShadowProperty("PropertyRoundingRadius", "PropertyRoundingRadiusDescription")]
		[System.ComponentModel.Category("Appearance")]
		[System.ComponentModel.DisplayName("RoundingRadius")]
		public DesignRoundingRadius RoundingRadius
		{
			// Each read builds a new DesignRoundingRadius from the five corner values. Changing
			// the returned object leaves the item untouched until it is assigned back through the
			// setter.
			get { return new DesignRoundingRadius(
				ReportItem.RoundingRadius.Default, 
				ReportItem.RoundingRadius.TopLeft, 
				ReportItem.RoundingRadius.TopRight, 
				ReportItem.RoundingRadius.BottomLeft, 
				ReportItem.RoundingRadius.BottomRight); }
			set 
			{
				ReportItem.RoundingRadius.Default = value.Default;
				ReportItem.RoundingRadius.TopLeft = value.TopLeft;
				ReportItem.RoundingRadius.TopRight = value.TopRight;
				ReportItem.RoundingRadius.BottomLeft = value.BottomLeft;
				ReportItem.RoundingRadius.BottomRight = value.BottomRight;
				// Repaints the adorner layer so the new corner shape shows at once.
				BehaviorService.Invalidate();
			}
		}

		public RoundingRadius RoundingRadiusDefinition
		{
			get { return ReportItem.RoundingRadius; }
		}

		/// <summary>
		/// Dashboard reports get only Overflow. Other reports get KeepTogether, PageBreakAtStart,
		/// PageBreakAtEnd and NewPage. Both kinds then get LinkToChild, ConsumeWhiteSpace and
		/// PageName.
		/// </summary>
		private void AddShadowProxies(IComponent component)
		{
			var props = new Container();
			if (!Win.Internal.DesignerUtilities.IsDashboardReport(component))
			{
				AddProperty<Container, bool>(props, x => x.KeepTogether, Categories.Layout, new DescriptionAttribute(CommonResources.PropertyKeepTogetherDescription), new DisplayNameAttribute(CommonResources.PropertyKeepTogether));
				AddProperty<Container, bool>(props, x => x.PageBreakAtStart, Categories.Layout, new DescriptionAttribute(CommonResources.PropertyPageBreakAtStartDescription), new DisplayNameAttribute(CommonResources.PropertyPageBreakAtStart));
				AddProperty<Container, bool>(props, x => x.PageBreakAtEnd, Categories.Layout, new DescriptionAttribute(CommonResources.PropertyPageBreakAtEndDescription), new DisplayNameAttribute(CommonResources.PropertyPageBreakAtEnd));
				AddProperty<Container, StartNewPage>(props, x => x.NewPage, Categories.Layout, new DefaultValueAttribute(StartNewPage.None),
					new DisplayNameAttribute(Resources.PropertyNewPage), new DescriptionAttribute(Resources.PropertyNewPageDescription));
			}
			else
			{
				AddProperty<Container, Overflow>(props, x => x.Overflow, Categories.Layout, new DescriptionAttribute(CommonResources.PropertyContainerOverflowDescription),
				new DisplayNameAttribute(CommonResources.PropertyContainerOverflow),
				new TypeConverterAttribute(typeof(FilteredEnumConverter)));
			}
			AddProperty<Container, string>(props, x => x.LinkToChild, Categories.Appearance, new DescriptionAttribute(CommonResources.PropertyLinkToChildDescription), new DisplayNameAttribute(CommonResources.PropertyLinkToChild));
			AddProperty<Container, bool>(props, x => x.ConsumeWhiteSpace, Categories.Appearance, new DescriptionAttribute(CommonResources.PropertyConsumeWhiteSpaceDescription), new DisplayNameAttribute(CommonResources.PropertyConsumeWhiteSpace), new CplOnlyAttribute());
			AddProperty<Container, ExpressionInfo>(props, x => x.PageName, new DescriptionAttribute(CommonResources.PropertyPageNameDescription), new DisplayNameAttribute(CommonResources.PropertyPageName));
		}

		internal override bool IsTransparent { get { return this.IsTransparentItem(); } }

		internal override bool IsTransparentParent { get { return this.IsParentsTransparent(); } }

		protected override void OnComponentChanged(object sender, ComponentChangedEventArgs e)
		{
			if (e != null && 
				e.Component == this.Component && 
				e.Member != null)
			{
				// if changing Width / Height property
				if((Win.Internal.DesignerUtilities.GetSynchSize(e.Member)))
				{
					// Half the shorter side in twips. For example, a width of 2880 and a height of
					// 1440 give a maximum of 720 twips.
					var maxValue = Math.Min(ReportItem.Width.ToTwips(),	ReportItem.Height.ToTwips()) / 2;
					var changed = false;
					// A detached snapshot. The clipped corners are edited here while
					// this.RoundingRadius still reads the unchanged item, so the undo unit below
					// can capture both the old and the new values.
					var roundingRadius = RoundingRadius;
					var expression = roundingRadius.Default;
					// Only a corner that was clipped is replaced. The changed flag gathers the
					// result across all five corners.
					if(ClipRoundingRadius(maxValue, ref expression, ref changed))
					{
						roundingRadius.Default = expression;
					}

					expression = roundingRadius.TopLeft;
					if(ClipRoundingRadius(maxValue, ref expression, ref changed))
					{
						roundingRadius.TopLeft = expression;
					}

					expression = roundingRadius.TopRight;
					if(ClipRoundingRadius(maxValue, ref expression, ref changed))
					{
						roundingRadius.TopRight = expression;
					}

					expression = roundingRadius.BottomLeft;
					if(ClipRoundingRadius(maxValue, ref expression, ref changed))
					{
						roundingRadius.BottomLeft = expression;
					}

					expression = roundingRadius.BottomRight;
					if(ClipRoundingRadius(maxValue, ref expression, ref changed))
					{
						roundingRadius.BottomRight = expression;
					}

					if (changed)
					{
						// The undo service is turned on just long enough to add the unit, then set
						// back to its earlier state. No unit is added while an undo is being
						// replayed, so replaying does not record new steps.
						if ( UndoService != null && !UndoService.UndoInProgress )
						{
							bool retUndoEnabled = UndoService.Enabled;
							UndoService.Enabled = true;
							UndoService.AddUndoUnit( new Win.Internal.PropertyChangeUndoUnit( this.Component, 
								ShadowProperties["RoundingRadius"],
								this.RoundingRadius,
								roundingRadius));
							UndoService.Enabled = retUndoEnabled;
						}
						// Applies the clipped radii to the item through the shadow property.
						this.SetShadowProperty("RoundingRadius", roundingRadius);
					}
				}
			}
			// Runs for every change, whether or not any radius was clipped.
			base.OnComponentChanged(sender, e);
		}
		/// <summary>
		/// Only non-null constant expressions are evaluated, and others are left as they are. On a
		/// clip the method sets commit to true and never resets it. The new value keeps the
		/// original unit: a 2in radius against a 720-twip limit becomes 0.5in.
		/// </summary>
		private bool ClipRoundingRadius(float maxRadius, ref ExpressionInfo expression, ref bool commit)
		{
			if(expression != null)
			{
				if(expression.IsConstant)
				{
					var value = Evaluator.EvaluateAsLength(expression);
					if(value.ToTwips() > maxRadius)
					{
						expression = Length.FromTwips(maxRadius, value.OriginalUnit).ToString();
						commit = true;
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Smart-tag action list for the rectangle. It holds the designer and its Container report
		/// item.
		/// </summary>
		private sealed class RectangleActionList : Win.Internal.ReportItemCommandHandler
		{
			private readonly RectangleDesigner _designer;
			private readonly Container _rectangle;

			public RectangleActionList(RectangleDesigner designer)
				: base(designer)
			{
				// A null designer returns early and leaves both fields unset. A designer whose
				// report item is not a Container is rejected.
				if (designer == null)
					return;

				_designer = designer;

				_rectangle = designer.ReportItem;

				if (_rectangle == null)
					throw new ArgumentException("designer");
			}

			public override DesignerActionItemCollection
				GetSortedActionItems()
			{
				DesignerActionItemCollection actions = new
					DesignerActionItemCollection();
				// Two plain header items come first, followed by the property items and the
				// general items.
				actions.Add(new Win.Internal.PlainActionItem("Appearance"));
				actions.Add(new Win.Internal.PlainActionItem("Data"));

				foreach (PropertyDescriptor p in _designer.ShadowProperties.PropertyDescriptors)
				{
					if (IsDesignerProperty(p, typeof(Container)))
					{
						// Descriptors declared on RectangleDesigner, such as RoundingRadius, are
						// bound to the designer. All other descriptors are bound to the Container
						// itself.
						actions.Add(new Win.Internal.PropertyDescriptorActionItem(p, p.ComponentType == typeof(RectangleDesigner) ? (IComponent)_designer : _designer.ReportItem));
					}
				}

				foreach (var actionItem in _designer.GetGeneralActionList(this))
				{
					actions.Add(actionItem);
				}

				// Runs after the property and general items have all been added.
				InferCommandItems(this, actions);

				return actions;
			}

			[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 397, "UpdateGridItemsPropertiesStatus")]
			private CommandStatus OnReportProperties(ICollection paramsIn, out ICollection paramsOut)
			{
				paramsOut = null;

				// Anything other than a CommandID in the execution context is reported as
				// unsupported.
				CommandID cmdID = PeekExecutionContext() as CommandID;
				if (cmdID == null)
					return CommandStatus.UnsupportedCommand;
				// Only IDs 397 and 28 open the action UI. For any other CommandID the method falls
				// through and returns NoError without doing anything.
				if (cmdID.ID == 397 || cmdID.ID == 28)
				{
					// if the current component is not null
					if (Component != null && Component.Site != null)
					{
						// get the DesignerActionUIService
						DesignerActionUIService actionUIService = Component.Site.GetService(
							typeof(DesignerActionUIService)) as DesignerActionUIService;
						// if this service is not null
						if (actionUIService != null)
						{
							// then show the UI
							actionUIService.ShowUI(Component);
						}
					}
				}
				return CommandStatus.NoError;
			}
		}
	}
}
