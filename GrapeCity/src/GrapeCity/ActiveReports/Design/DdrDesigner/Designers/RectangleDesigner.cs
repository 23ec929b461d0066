/*
 * Designs a rectangle, which is a Container report item, on the report surface. Initialize
 * registers the property proxies and a smart-panel action list that shows those properties plus
 * general actions; page-break flags are added for non-dashboard reports and Overflow for
 * dashboards. RoundingRadius is exposed as a five-corner snapshot that writes back to the model.
 * Whenever a size-related member of the item changes, OnComponentChanged clips any constant corner
 * radius larger than half the smaller side, records an undo step and stores the result.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq.Expressions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.TypeConverters;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.Win.Internal;
using Length = GrapeCity.ActiveReports.PageReportModel.Length;
using Container = GrapeCity.ActiveReports.PageReportModel.Container;
using DesignerActionItemCollection = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionItemCollection;
using DesignerActionHeaderItem = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionHeaderItem;
using DesignerActionPropertyItem = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionPropertyItem;
using DesignerActionItem = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionItem;
using DesignerActionUIService = GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUIService;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
    [ToolboxItem(false)]
    public sealed class RectangleDesigner : ReportItemContainerDesigner, IRoundingRadiusHolder, IWizardProvider
    {
        /// <summary>
        /// Returns the rectangle's home-page wizard, built around this designer.
        /// </summary>
        public IWizardNavigator CreateWizard()
        {
            return RectangleWizard.CreateHomePageRectangleWizard(this);
        }

        public RectangleDesigner()
        {
        }

        /// <summary>
        /// The base must run first so the Site and ReportItem are available. The proxies are added
        /// before the action list, whose items are built from them.
        /// </summary>
        public override void Initialize(IComponent component)
        {
            base.Initialize(component);
            AccessibleName = component.Site.Name;
            AddShadowProxies(component);
            ActionLists.Add(new RectangleActionList(this));
        }

        /// <summary>
        /// Exposes the base item as a Container, or null when it is any other type. The members
        /// below that dereference it require a Container.
        /// </summary>
        internal new Container ReportItem
        {
            get { return base.ReportItem as Container; }
        }

        /// <summary>
        /// Copies keep-together, both page-break flags and the rounding radius. It does nothing
        /// when this item or the source is not a Container.
        /// </summary>
        public override void CopyReportItemProperties(ReportItem fromItem)
        {
            if (ReportItem == null || !(fromItem is Container fromRectangle))
            {
                return;
            }

            ReportItem.KeepTogether = fromRectangle.KeepTogether;
            ReportItem.PageBreakAtEnd = fromRectangle.PageBreakAtEnd;
            ReportItem.PageBreakAtStart = fromRectangle.PageBreakAtStart;

            ReportItem.RoundingRadius = fromRectangle.RoundingRadius;
        }

        /// <summary>
        /// Style editors are offered only for the five background and border styles in StylesArray.
        /// </summary>
        public override Styles[] StyleProperties => StylesArray;

        [ShadowProperty("PropertyRoundingRadius", "PropertyRoundingRadiusDescription")]
        [Category("Appearance")]
        [DisplayName("RoundingRadius")]
        public DesignRoundingRadius RoundingRadius
        {
            // Returns a new snapshot of the five corner values. Changing the snapshot leaves the
            // model unchanged until the snapshot is assigned back.
            get { return new DesignRoundingRadius(ReportItem.RoundingRadius.Default, ReportItem.RoundingRadius.TopLeft, ReportItem.RoundingRadius.TopRight, ReportItem.RoundingRadius.BottomLeft, ReportItem.RoundingRadius.BottomRight); }
            // Writes all five corners back to the model, then invalidates the behavior service so
            // the surface is redrawn with the new corners.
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

        public RoundingRadius RoundingRadiusDefinition => ReportItem.RoundingRadius;

        private static readonly Styles[] StylesArray = new[]
        {
            Styles.BackgroundColor,
            Styles.BackgroundImage,
            Styles.BorderColor,
            Styles.BorderStyle,
            Styles.BorderWidth
        };

        /// <summary>
        /// Smart-panel action list for the rectangle. It keeps both the designer and its Container
        /// item for building the panel items.
        /// </summary>
        private sealed class RectangleActionList : ReportItemCompositeCommands
        {
            private readonly Container _rectangle;
            private readonly RectangleDesigner _designer;

            public RectangleActionList(RectangleDesigner designer) : base(designer)
            {
                if (designer == null)
                {
                    return;
                }

                _designer = designer;
                _rectangle = designer.ReportItem;
                // A designer whose item is not a Container is rejected with an ArgumentException.
                if (_rectangle == null)
                {
                    throw new ArgumentException("designer");
                }
            }

            /// <summary>
            /// Builds the panel items in this order: the Appearance and Data headers, each shadow
            /// property that IsDesignerProperty accepts for Container, the designer's general
            /// actions, then whatever InferCommandItems adds.
            /// </summary>
            public override DesignerActionItemCollection GetSortedActionItems()
            {
                DesignerActionItemCollection items = new DesignerActionItemCollection();
                items.Add(new DesignerActionHeaderItem("Appearance"));
                items.Add(new DesignerActionHeaderItem("Data"));
                foreach (PropertyDescriptor property in _designer.ShadowProperties.PropertyDescriptors)
                {
                    if (ReportComponentDesigner.IsDesignerProperty(property, typeof(Container)))
                    {
                        // Properties declared on RectangleDesigner, such as RoundingRadius, are
                        // edited on the designer; all others are edited on the report item.
                        items.Add(new DesignerActionPropertyItem(property, property.ComponentType == typeof(RectangleDesigner) ? (IComponent)_designer : _designer.ReportItem));
                    }
                }

                foreach (DesignerActionItem item in _designer.GetGeneralActionList(this))
                {
                    items.Add(item);
                }

                InferCommandItems(this, items);
                return items;
            }

            [UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 397, "UpdateGridItemsPropertiesStatus")]
            private CommandStatus OnReportProperties(ICollection components, out ICollection result)
            {
                result = null;
                CommandID commandId = PeekExecutionContext() as CommandID;
                if (commandId == null)
                {
                    return CommandStatus.UnsupportedCommand;
                }

                if (commandId.ID == 397 || commandId.ID == 28)
                {
                    if (Component != null && Component.Site != null && Component.Site.GetService(typeof(DesignerActionUIService)) is DesignerActionUIService actionUIService)
                    {
                        actionUIService.ShowUI(Component);
                    }
                }

                return CommandStatus.NoError;
            }
        }

        internal override bool IsTransparent => IsTransparentItem();

        internal override bool IsTransparentParent => IsParentsTransparent();

        protected override void OnComponentChanged(object sender, ComponentChangedEventArgs e)
        {
            // Clipping runs only for changes to this designer's own component whose member
            // GetSynchSize accepts. The base handler runs afterwards in every case.
            if (e != null && e.Component == Component && e.Member != null)
            {
                if (ReportDesignHelpers.GetSynchSize(e.Member))
                {
                    // This is half the smaller side in twips. A 2in x 1in rectangle gives
                    // min(2880, 1440) / 2 = 720 twips, so a constant 1in corner radius is cut to
                    // 0.5in.
                    float minSized = Math.Min(ReportItem.Width.ToTwips(), ReportItem.Height.ToTwips()) / 2f;
                    bool changeDetected = false;
                    // Works on a snapshot so each of the five corners is clipped on its own;
                    // changeDetected becomes true if any one of them was clipped.
                    var rd = RoundingRadius;
                    var expressionInfo = rd.Default;
                    if (ClipRoundingRadius(minSized, ref expressionInfo, ref changeDetected))
                    {
                        rd.Default = expressionInfo;
                    }

                    expressionInfo = rd.TopLeft;
                    if (ClipRoundingRadius(minSized, ref expressionInfo, ref changeDetected))
                    {
                        rd.TopLeft = expressionInfo;
                    }

                    expressionInfo = rd.TopRight;
                    if (ClipRoundingRadius(minSized, ref expressionInfo, ref changeDetected))
                    {
                        rd.TopRight = expressionInfo;
                    }

                    expressionInfo = rd.BottomLeft;
                    if (ClipRoundingRadius(minSized, ref expressionInfo, ref changeDetected))
                    {
                        rd.BottomLeft = expressionInfo;
                    }

                    expressionInfo = rd.BottomRight;
                    if (ClipRoundingRadius(minSized, ref expressionInfo, ref changeDetected))
                    {
                        rd.BottomRight = expressionInfo;
                    }

                    if (changeDetected)
                    {
                        // Skipped while an undo is being replayed, so undoing does not record a
                        // new step. Enabled is forced on just for this unit and then restored to
                        // its earlier value.
                        if (UndoService != null && !UndoService.UndoInProgress)
                        {
                            bool enabled = UndoService.Enabled;
                            UndoService.Enabled = true;
                            UndoService.AddUndoUnit(new ComponentChangeUndoUnit(Component, ShadowProperties["RoundingRadius"], RoundingRadius, rd));
                            UndoService.Enabled = enabled;
                        }

                        // Stored after the undo unit is built, so that unit's arguments were read
                        // before the clipped radii were applied.
                        SetShadowProperty("RoundingRadius", rd);
                    }
                }
            }
            base.OnComponentChanged(sender, e);
        }

        private void AddShadowProxies(IComponent component)
        {
            // Each proxy is described by a new Container, a lambda selecting the property, and
            // attributes for its category, display name and description.
            Container container = new Container();
            AddProperty(container, (Expression<Func<Container, bool>>)(x => x.KeepTogether), Categories.Layout, new DescriptionAttribute(CommonResources.PropertyKeepTogetherDescription), new DisplayNameAttribute(CommonResources.PropertyKeepTogether));
            // Dashboard reports get Overflow, shown through FilteredEnumConverter, in place of the
            // two page-break flags.
            if (!ReportDesignHelpers.IsDashboardReport(component))
            {
                AddProperty(container, (Expression<Func<Container, bool>>)(x => x.PageBreakAtStart), Categories.Layout, new DescriptionAttribute(CommonResources.PropertyPageBreakAtStartDescription), new DisplayNameAttribute(CommonResources.PropertyPageBreakAtStart));
                AddProperty(container, (Expression<Func<Container, bool>>)(x => x.PageBreakAtEnd), Categories.Layout, new DescriptionAttribute(CommonResources.PropertyPageBreakAtEndDescription), new DisplayNameAttribute(CommonResources.PropertyPageBreakAtEnd));
            }
            else
            {
                AddProperty(container, (Expression<Func<Container, Overflow>>)(x => x.Overflow), Categories.Layout, new DescriptionAttribute(CommonResources.PropertyContainerOverflowDescription), new DisplayNameAttribute(CommonResources.PropertyContainerOverflow), new TypeConverterAttribute(typeof(FilteredEnumConverter)));
            }

            // NewPage declares Next as its default value.
            AddProperty(container, (Expression<Func<Container, StartNewPage>>)(x => x.NewPage), Categories.Layout, new DefaultValueAttribute(StartNewPage.Next), new DisplayNameAttribute(Design.Resources.Ddr.Resources.PropertyNewPage), new DescriptionAttribute(Design.Resources.Ddr.Resources.PropertyNewPageDescription));
            AddProperty(container, (Expression<Func<Container, string>>)(x => x.LinkToChild), Categories.Appearance, new DescriptionAttribute(CommonResources.PropertyLinkToChildDescription), new DisplayNameAttribute(CommonResources.PropertyLinkToChild));
            AddProperty(container, (Expression<Func<Container, bool>>)(x => x.ConsumeWhiteSpace), Categories.Appearance, new DescriptionAttribute(CommonResources.PropertyConsumeWhiteSpaceDescription), new DisplayNameAttribute(CommonResources.PropertyConsumeWhiteSpace), new CplOnlyAttribute());
            AddProperty(container, (Expression<Func<Container, ExpressionInfo>>)(x => x.PageName), new DescriptionAttribute(CommonResources.PropertyPageNameDescription), new DisplayNameAttribute(CommonResources.PropertyPageName));
        }

        /// <summary>
        /// Rewrites radius and returns true only for a constant radius longer than minSized; the
        /// new value keeps the radius's original unit. Null or non-constant expressions are left
        /// alone, and changeDetected is never reset to false here.
        /// </summary>
        private bool ClipRoundingRadius(float minSized, ref ExpressionInfo radius, ref bool changeDetected)
        {
            if (radius != null)
            {
                if (radius.IsConstant)
                {
                    Length length = Evaluator.EvaluateAsLength(radius);
                    if (length.ToTwips() > minSized)
                    {
                        // The new value is the string form of a length of exactly minSized twips
                        // in the old unit; in the example above, 720 twips shown in inches.
                        radius = Length.FromTwips(minSized, length.OriginalUnit).ToString();
                        changeDetected = true;
                        return true;
                    }
                }
            }

            return false;
        }
    }
}
