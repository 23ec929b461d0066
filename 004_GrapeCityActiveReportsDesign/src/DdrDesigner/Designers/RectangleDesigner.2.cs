/*
 * Provides the design-time designer for a Container report item drawn as a rectangle. Initialize
 * registers the shadow properties shown in the property grid, choosing a different layout set for
 * dashboard reports, and attaches a RectangleActionList whose items are built from those shadow
 * properties. RoundingRadius is exposed as a separate DesignRoundingRadius object, and its setter
 * writes all five corners back to the model and repaints. When a size-related member of the
 * component changes, OnComponentChanged clips constant corner radii to half the smaller side. It
 * records an undo unit when it can, applies the clipped value through the shadow property, and
 * then lets the base handler run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Linq.Expressions;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Drawing;
using GrapeCity.ActiveReports.Design.DdrDesigner.Drawing.Rendering;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.TypeConverters;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.TypeEditors;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.Resources.Ddr;
using GrapeCity.ActiveReports.Design.Win.Internal;
using Rectangle = GrapeCity.ActiveReports.PageReportModel.Rectangle;
using GrapeCity.ActiveReports.Design.Resources;
using Container = GrapeCity.ActiveReports.PageReportModel.Container;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Internal;
using GrapeCity.Enterprise.Data.Expressions;
using DesignerActionItemCollection = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionItemCollection;
using DesignerActionItem = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionItem;
using DesignerActionUIService = GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUIService;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	/// <summary>
	/// Designer for the <see cref="Rectangle"/> report control.
	/// </summary>
	[ToolboxItem(false)]
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal sealed class RectangleDesigner : ReportItemContainerDesigner, IDesignerSurfaceExtension, IWizardProvider
	{
		/// <summary>
		/// A constructor of the RectangleDesigner.
		/// </summary>
		public RectangleDesigner()
		{
		}

		/// <summary>
		/// Create RectangleWizard.
		/// </summary>
		/// <returns>object that implement IWizardNavigator</returns>
		public IWizardNavigator CreateWizard()
		{
			return RectangleWizard.CreateHomePageRectangleWizard(this);
		}

		/// <summary>
		/// Initializes the base designer with the ReportItem.
		/// </summary>
		/// <param name="component">A ReportItem for the Designer.</param>
		public override void Initialize(IComponent component)
		{
			base.Initialize(component);
			AccessibleName = component.Site.Name;
			AddShadowProxies(component);
			ActionLists.Add(new RectangleActionList(this));
		}

		internal Container ReportItem
		{
			// Yields null for any item that is not a Container; CopyReportItemProperties checks
			// for this, while the RoundingRadius members below do not.
			get { return base.ReportItem as Container; }
		}

		/// <inheritdoc/>
		public override void CopyReportItemProperties(GrapeCity.ActiveReports.PageReportModel.ReportItem source)
		{
			// Copies only these four container settings and does nothing when either the target or
			// the source is not a Container.
			Container cont = source as Container;
			if (ReportItem == null || cont == null)
				return;
			ReportItem.KeepTogether = cont.KeepTogether;
			ReportItem.PageBreakAtEnd = cont.PageBreakAtEnd;
			ReportItem.PageBreakAtStart = cont.PageBreakAtStart;
			ReportItem.RoundingRadius = cont.RoundingRadius;
		}

		/// <summary>
		/// Returns Styles available for designer.
		/// </summary>
		/// <inheritdoc />
		public override Styles[] StyleProperties => StylesArray;

		/// <summary>
		/// Limits the style properties offered for a rectangle to background and border settings.
		/// </summary>
		private static readonly Styles[] StylesArray = new[]
		{
			Styles.BackgroundColor,
			Styles.BackgroundImage,
			Styles.BorderColor,
			Styles.BorderStyle,
			Styles.BorderWidth
		};

		#region Properties

		/// <summary>
		/// Gets or sets the RoundingRadius property of the report item.
		/// </summary>
		[ShadowProperty("PropertyRoundingRadius", "PropertyRoundingRadiusDescription")]
		[Category("Appearance")]
		[DisplayName("RoundingRadius")]
		public DesignRoundingRadius RoundingRadius
		{
			get
			{
				// A new object is built on every read, so changing its corners does not affect the
				// model until it is assigned back through the setter.
				return new DesignRoundingRadius(
					ReportItem.RoundingRadius.Default,
					ReportItem.RoundingRadius.TopLeft,
					ReportItem.RoundingRadius.TopRight,
					ReportItem.RoundingRadius.BottomLeft,
					ReportItem.RoundingRadius.BottomRight);
			}
			set
			{
				ReportItem.RoundingRadius.Default = value.Default;
				ReportItem.RoundingRadius.TopLeft = value.TopLeft;
				ReportItem.RoundingRadius.TopRight = value.TopRight;
				ReportItem.RoundingRadius.BottomLeft = value.BottomLeft;
				ReportItem.RoundingRadius.BottomRight = value.BottomRight;
				// The surface is invalidated so it redraws with the new corner shapes.
				BehaviorService.Invalidate();
			}
		}

		/// <summary>
		/// Returns RoundingRadius report item object.
		/// </summary>
		public PageReportModel.RoundingRadius RoundingRadiusDefinition
		{
			// Returns the model's own object, so edits made through it skip the repaint that the
			// setter does.
			get { return ReportItem.RoundingRadius; }
		}

		#endregion

		private void AddShadowProxies(IComponent component)
		{
			// This instance only gives the property lambdas a typed Container to select members
			// from.
			Container report = new Container();
			if (DesignerHelper.IsDashboardReport(component))
			{
				AddProperty(report, x => x.Overflow,
					Categories.Layout,
					new DescriptionAttribute(CommonResources.PropertyContainerOverflowDescription),
					new DisplayNameAttribute(CommonResources.PropertyContainerOverflow),
					new TypeConverterAttribute(typeof(FilteredEnumConverter)));
			}
			else
			{
				AddProperty(report, x => x.KeepTogether,
					Categories.Layout,
					new DescriptionAttribute(CommonResources.PropertyKeepTogetherDescription),
					new DisplayNameAttribute(CommonResources.PropertyKeepTogether)
				);

				AddProperty(report, x => x.PageBreakAtStart,
					Categories.Layout,
					new DescriptionAttribute(CommonResources.PropertyPageBreakAtStartDescription),
					new DisplayNameAttribute(CommonResources.PropertyPageBreakAtStart));

				AddProperty(report, x => x.PageBreakAtEnd,
					Categories.Layout,
					new DescriptionAttribute(CommonResources.PropertyPageBreakAtEndDescription),
					new DisplayNameAttribute(CommonResources.PropertyPageBreakAtEnd));

				AddProperty(report, x => x.NewPage,
					Categories.Layout,
					new DefaultValueAttribute(StartNewPage.None),
					new DisplayNameAttribute(Resources.Ddr.Resources.PropertyNewPage),
					new DescriptionAttribute(Resources.Ddr.Resources.PropertyNewPageDescription)
				);
			}

			AddProperty(report, x => x.LinkToChild,
				Categories.Appearance,
				new DescriptionAttribute(CommonResources.PropertyLinkToChildDescription),
				new DisplayNameAttribute(CommonResources.PropertyLinkToChild)
			);

			AddProperty(report, x => x.ConsumeWhiteSpace,
				Categories.Appearance,
				new DescriptionAttribute(CommonResources.PropertyConsumeWhiteSpaceDescription),
				new DisplayNameAttribute(CommonResources.PropertyConsumeWhiteSpace),
				new CplOnlyAttribute()
			);
			// PageName is registered without a category argument, unlike the properties above it.
			AddProperty(report, x => x.PageName,
				new DescriptionAttribute(CommonResources.PropertyPageNameDescription),
				new DisplayNameAttribute(CommonResources.PropertyPageName)
			);
		}

		internal override bool IsTransparent
		{
			get { return this.IsTransparentItem(); }
		}

		internal override bool IsTransparentParent
		{
			get { return this.IsParentsTransparent(); }
		}

		private sealed class RectangleActionList : ComponentActionList
		{
			private readonly RectangleDesigner _designer;
			private readonly Container _rectangle;

			/// <summary>
			/// With a null designer the constructor returns early and leaves both fields unset.
			/// </summary>
			public RectangleActionList(RectangleDesigner designer)
				: base(designer)
			{
				if (designer == null)
					return;
				_designer = designer;
				_rectangle = designer.ReportItem;
				// Rejects designers whose report item is not a Container, so _rectangle is never
				// null once _designer is set.
				if (_rectangle == null)
					throw new ArgumentException("designer");
			}

			[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 397, "UpdateGridItemsPropertiesStatus")]
			private CommandStatus OnReportProperties(ICollection selComps, out ICollection outComps)
			{
				outComps = null;
				CommandID cid = PeekExecutionContext() as CommandID;
				// Without a CommandID on the execution context the command is reported as
				// unsupported.
				if (cid == null)
					return CommandStatus.UnsupportedCommand;
				// Only commands 397 and 28 open the designer action UI; any other command ID falls
				// through and still returns NoError.
				if (cid.ID == 397 || cid.ID == 28)
				{
					if (Component != null && Component.Site != null)
					{
						DesignerActionUIService service = Component.Site.GetService(typeof(DesignerActionUIService)) as DesignerActionUIService;
						if (service != null)
							service.ShowUI(Component);
					}
				}
				return CommandStatus.NoError;
			}

			public override DesignerActionItemCollection GetSortedActionItems()
			{
				// The items are built in this order: the two headers, then the accepted shadow
				// properties, then the general actions, and finally the inferred command items.
				DesignerActionItemCollection items = new DesignerActionItemCollection();
				items.Add(new ActionHeaderItem("Appearance"));
				items.Add(new ActionHeaderItem("Data"));
				foreach (PropertyDescriptor descriptor in _designer.ShadowProperties.PropertyDescriptors)
				{
					// Descriptors declared on RectangleDesigner, such as RoundingRadius, are bound
					// to the designer; all others are bound to the model item.
					if (ReportComponentDesigner.IsDesignerProperty(descriptor, typeof(Container)))
						items.Add(new PropertyActionItem(descriptor, descriptor.ComponentType == typeof(RectangleDesigner) ? _designer : _designer.ReportItem as IComponent));
				}
				foreach (DesignerActionItem item in _designer.GetGeneralActionList(this))
					items.Add(item);
				InferCommandItems(this, items);
				return items;
			}
		}

		/// <inheritdoc />
		protected override void OnComponentChanged(object sender, ComponentChangedEventArgs e)
		{
			// Clipping runs only for changes to this component whose member GetSynchSize accepts.
			if (e != null && e.Component == Component && e.Member != null && DesignerHelper.GetSynchSize(e.Member))
			{
				// The limit is half the smaller side in twips; for example, 1440 by 720 twips
				// gives a limit of 360.
				float limit = Math.Min(ReportItem.Width.ToTwips(), ReportItem.Height.ToTwips()) / 2.0F;
				bool modified = false;
				var radius = RoundingRadius;
				ExpressionInfo v = radius.Default;
				if (ClipRoundingRadius(limit, ref v, ref modified))
					radius.Default = v;
				v = radius.TopLeft;
				if (ClipRoundingRadius(limit, ref v, ref modified))
					radius.TopLeft = v;
				v = radius.TopRight;
				if (ClipRoundingRadius(limit, ref v, ref modified))
					radius.TopRight = v;
				v = radius.BottomLeft;
				if (ClipRoundingRadius(limit, ref v, ref modified))
					radius.BottomLeft = v;
				v = radius.BottomRight;
				if (ClipRoundingRadius(limit, ref v, ref modified))
					radius.BottomRight = v;

				if (modified)
				{
					// No unit is added while an undo is being replayed; the service is forced on
					// to record the unit and then set back to its previous Enabled state.
					if (UndoService != null && !UndoService.UndoInProgress)
					{
						bool enabled = UndoService.Enabled;
						UndoService.Enabled = true;
						UndoService.AddUndoUnit(new RoundingRadiusUndoUnit(
							Component,
							ShadowProperties["RoundingRadius"],
							RoundingRadius,
							radius));
						UndoService.Enabled = enabled;
					}
					// This runs whenever a corner was clipped, even when no undo unit was
					// recorded.
					SetShadowProperty("RoundingRadius", radius);
				}
			}

			// The base handler runs for every change, whether or not anything was clipped.
			base.OnComponentChanged(sender, e);
		}


		// in case of constant expression, clip the radius to the limit if it exceeds it
		private bool ClipRoundingRadius(float limit, ref ExpressionInfo value, ref bool localModified)
		{
			// Null or non-constant radii are never clipped, and the method returns false for them.
			if (value != null && value.IsConstant)
			{
				Length radius = Evaluator.EvaluateAsLength(value);
				if (radius.ToTwips() > limit)
				{
					// For example, a constant of 0.5in with a 360-twip limit becomes 360 twips in
					// inches, which is 0.25in; the flag is only ever set to true, so it gathers
					// results across all five corners.
					value = Length.FromTwips(limit, radius.OriginalUnit).ToString();
					localModified = true;
					return true;
				}
			}
			return false;
		}
	}
}
