/*
 * Provides the design-time support for rectangle (Container) report items. On initialize it
 * registers shadow properties, which differ for dashboard reports and other reports, and adds a
 * smart-panel action list. It exposes rounding radius as an editable property. When the item's
 * size changes, it clips any constant corner radius to half of the shorter side and records an
 * undo unit for that change. The action list gathers the shadow properties and general actions,
 * and it opens the designer action UI when the matching commands are run.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.TypeConverters;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Resources.Ddr;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using Container = GrapeCity.ActiveReports.PageReportModel.Container;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	/// <summary>
	/// Designer class for the <see cref="Container" />
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	[ToolboxItem(false)]
	internal sealed class RectangleDesigner : ReportItemContainerDesigner, IRoundingRadiusHolder, IWizardProvider
	{
		/// <summary>
		/// The five style properties offered for rectangles: background colour and image, plus
		/// border colour, style and width.
		/// </summary>
		private static readonly Styles[] StylesArray = { Styles.BackgroundColor, Styles.BackgroundImage, Styles.BorderColor, Styles.BorderStyle, Styles.BorderWidth };

		public IWizardNavigator CreateWizard()
		{
			return RectangleWizard.CreateHomePageRectangleWizard(this);
		}

		public override void Initialize(IComponent component)
		{
			base.Initialize(component);
			AccessibleName = component.Site.Name;
			AddShadowProxies(component);
			ActionLists.Add(new RectangleActionList(this));
		}

		internal Container ReportItem
		{
			get { return base.ReportItem as Container; }
		}

		public override void CopyReportItemProperties(ReportItem copy)
		{
			var r = copy as Container;
			if (ReportItem == null || r == null)
				return;
			ReportItem.KeepTogether = r.KeepTogether;
			ReportItem.PageBreakAtEnd = r.PageBreakAtEnd;
			ReportItem.PageBreakAtStart = r.PageBreakAtStart;
			ReportItem.RoundingRadius = r.RoundingRadius;
		}

		public override Styles[] StyleProperties
		{
			get { return StylesArray; }
		}

		[ShadowProperty("PropertyRoundingRadius", "PropertyRoundingRadiusDescription")]
		[Category("Appearance")]
		[DisplayName("RoundingRadius")]
		public DesignRoundingRadius RoundingRadius
		{
			// Builds a new DesignRoundingRadius from the item's five radius expressions each time
			// it is read, so changes made to the returned object reach the item only when it is
			// assigned back.
			get
			{
				return new DesignRoundingRadius(
					   ReportItem.RoundingRadius.Default,
					   ReportItem.RoundingRadius.TopLeft,
					   ReportItem.RoundingRadius.TopRight,
					   ReportItem.RoundingRadius.BottomLeft,
					   ReportItem.RoundingRadius.BottomRight);
			}
			// Writes all five expressions back and invalidates the behavior service so the rounded
			// corners are repainted.
			set
			{
				ReportItem.RoundingRadius.Default = value.Default;
				ReportItem.RoundingRadius.TopLeft = value.TopLeft;
				ReportItem.RoundingRadius.TopRight = value.TopRight;
				ReportItem.RoundingRadius.BottomLeft = value.BottomLeft;
				ReportItem.RoundingRadius.BottomRight = value.BottomRight;
				BehaviorService.Invalidate();
			}
		}

		public RoundingRadius RoundingRadiusDefinition
		{
			get
			{
				return ReportItem.RoundingRadius;
			}
		}

		#region ShadowProperties
		/// <summary>
		/// The fresh Container only supplies the member expressions that name each property.
		/// Non-dashboard reports get KeepTogether, the page-break and NewPage properties. Dashboard
		/// reports get Overflow instead, shown through a filtered enum converter. LinkToChild,
		/// ConsumeWhiteSpace and PageName are added in both cases.
		/// </summary>
		private void AddShadowProxies(IComponent component)
		{
			var container = new Container();

			if (!DesignerHelpers.IsDashboardReport(component))
			{
				AddProperty(container, x => x.KeepTogether,
					Categories.Layout, new DescriptionAttribute(CommonResources.PropertyKeepTogetherDescription),
					new DisplayNameAttribute(CommonResources.PropertyKeepTogether));

				AddProperty(container, x => x.PageBreakAtStart,
					Categories.Layout, new DescriptionAttribute(CommonResources.PropertyPageBreakAtStartDescription),
					new DisplayNameAttribute(CommonResources.PropertyPageBreakAtStart));

				AddProperty(container, x => x.PageBreakAtEnd,
					Categories.Layout, new DescriptionAttribute(CommonResources.PropertyPageBreakAtEndDescription),
					new DisplayNameAttribute(CommonResources.PropertyPageBreakAtEnd));

				AddProperty(container, x => x.NewPage,
					Categories.Layout, new DefaultValueAttribute(StartNewPage.Next),
					new DisplayNameAttribute(Resources.Ddr.Resources.PropertyNewPage),
					new DescriptionAttribute(Resources.Ddr.Resources.PropertyNewPageDescription));
			}
			else
			{
				AddProperty(container, x => x.Overflow, Categories.Layout,
					new DescriptionAttribute(CommonResources.PropertyContainerOverflowDescription),
					new DisplayNameAttribute(CommonResources.PropertyContainerOverflow),
					new TypeConverterAttribute(typeof(FilteredEnumConverter)));
			}

			AddProperty(container, x => x.LinkToChild,
					Categories.Appearance, new DescriptionAttribute(CommonResources.PropertyLinkToChildDescription),
					new DisplayNameAttribute(CommonResources.PropertyLinkToChild));

			AddProperty(container, x => x.ConsumeWhiteSpace,
					Categories.Appearance, new DescriptionAttribute(CommonResources.PropertyConsumeWhiteSpaceDescription),
					new DisplayNameAttribute(CommonResources.PropertyConsumeWhiteSpace),
					new CplOnlyAttribute());

			AddProperty(container, x => x.PageName, new DescriptionAttribute(CommonResources.PropertyPageNameDescription),
				new DisplayNameAttribute(CommonResources.PropertyPageName));
		}
		#endregion

		internal override bool IsTransparent
		{
			get { return IsTransparentItem(); }
		}

		internal override bool IsTransparentParent
		{
			get { return IsParentsTransparent(); }
		}

		/// <summary>
		/// Runs only when a member of this component changes and GetSynchSize says that member
		/// affects size. The largest radius is half the shorter side. For a 1440x720 twip rectangle
		/// that is 360 twips, so a 0.5in corner (720 twips) becomes 360 twips, written in inches as
		/// 0.25in.
		/// </summary>
		protected override void OnComponentChanged(object sender, ComponentChangedEventArgs e)
		{
			if (e != null && e.Component == Component && e.Member != null && DesignerHelpers.GetSynchSize(e.Member))
			{
				var radius = Math.Min(ReportItem.Width.ToTwips(), ReportItem.Height.ToTwips()) / 2f;
				var changed = false;
				var roundAngle = RoundingRadius;
				var eiDef = roundAngle.Default;
				if (ClipRoundingRadius(radius, ref eiDef, ref changed))
					roundAngle.Default = eiDef;
				var ei = roundAngle.TopLeft;
				if (ClipRoundingRadius(radius, ref ei, ref changed))
					roundAngle.TopLeft = ei;
				ei = roundAngle.TopRight;
				if (ClipRoundingRadius(radius, ref ei, ref changed))
					roundAngle.TopRight = ei;
				ei = roundAngle.BottomLeft;
				if (ClipRoundingRadius(radius, ref ei, ref changed))
					roundAngle.BottomLeft = ei;
				ei = roundAngle.BottomRight;
				if (ClipRoundingRadius(radius, ref ei, ref changed))
					roundAngle.BottomRight = ei;
				if (changed)
				{
					// The undo unit is added only outside undo or redo, so replaying history does
					// not record new units. Undo is enabled just long enough to add the unit,
					// which stores the unclipped values as old and the clipped ones as new, and
					// then its previous state is restored.
					if (UndoService != null && !UndoService.UndoInProgress)
					{
						var lastEnableState = UndoService.Enabled;
						UndoService.Enabled = true;
						UndoService.AddUndoUnit(new PropertyUndoUnit(Component, ShadowProperties["RoundingRadius"], RoundingRadius, roundAngle));
						UndoService.Enabled = lastEnableState;
					}
					SetShadowProperty("RoundingRadius", roundAngle);
				}
			}
			base.OnComponentChanged(sender, e);
		}

		/// <summary>
		/// Only constant expressions are checked; expressions computed at run time pass through
		/// unchanged. A clipped value keeps its original unit. The method returns true when it
		/// replaced the expression and also sets the shared changed flag, which it never clears.
		/// </summary>
		private bool ClipRoundingRadius(float newMax, ref ExpressionInfo ei, ref bool changed)
		{
			if (ei != null && ei.IsConstant)
			{
				var cur = Evaluator.EvaluateAsLength(ei);
				if (cur.ToTwips() > newMax)
				{
					ei = Length.FromTwips(newMax, cur.OriginalUnit).ToString();
					changed = true;
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Provides properties and methods for the container report item.
		/// </summary>
		private sealed class RectangleActionList : DesignerActionListBase
		{
			private readonly Container _rectangle;
			private readonly RectangleDesigner _designer;
			/// <summary>
			/// A null designer leaves both fields unset. A designer whose item is not a Container
			/// throws.
			/// </summary>
			public RectangleActionList(RectangleDesigner designer)
				: base(designer)
			{
				if (designer == null)
					return;
				_designer = designer;
				_rectangle = designer.ReportItem;
				if (_rectangle == null)
					throw new ArgumentException("designer");
			}

			/// <summary>
			/// Starts with the Appearance and Data categories. Each Container designer property
			/// gets an item whose target is the designer when the property is declared on
			/// RectangleDesigner, such as RoundingRadius, and the report item otherwise. General
			/// actions and inferred commands follow.
			/// </summary>
			public override DesignerActionItemCollection GetSortedActionItems()
			{
				var items = new DesignerActionItemCollection
				{
					new ActionCategoryItem("Appearance"),
					new ActionCategoryItem("Data")
				};
				foreach (System.ComponentModel.PropertyDescriptor p in _designer.ShadowProperties.PropertyDescriptors)
				{
					if (ReportComponentDesigner.IsDesignerProperty(p, typeof(Container)))
						items.Add(new PropertyActionItem(p, p.ComponentType == typeof(RectangleDesigner) ? (IComponent)_designer : _designer.ReportItem));
				}
				foreach (DesignerActionItem item in _designer.GetGeneralActionList(this))
					items.Add(item);
				InferCommandItems(this, items);
				return items;
			}

			[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 397, "UpdateGridItemsPropertiesStatus")]
			private CommandStatus OnReportProperties(System.Collections.ICollection objects, out System.Collections.ICollection newObjects)
			{
				newObjects = null;

				// Returns UnsupportedCommand unless the current execution context is a CommandID.
				if (!(PeekExecutionContext() is CommandID commandID))
					return CommandStatus.UnsupportedCommand;

				// For command IDs 397 and 28 it opens the designer action UI for the component,
				// but only when the component is sited and provides that service. Every other ID
				// does nothing and still returns NoError.
				if (commandID.ID == 397 ||
				commandID.ID == 28)
				{
					if (Component != null)
					{
						if (Component.Site != null)
						{
							var designerActionUIService = Component.Site.GetService(typeof(DesignerActionUIService)) as DesignerActionUIService;
							if (designerActionUIService != null)
							{
								designerActionUIService.ShowUI(Component);
							}
						}
					}
				}

				return CommandStatus.NoError;
			}
		}
	}
}
