/*
 * Serves as the design-time designer for a page header or footer. It exposes a size, the
 * print-on-first-page and print-on-last-page flags and five style properties, supplies the
 * background image to draw, and handles delete and properties commands. Width is shared with the
 * report section: with several page columns, the header's width spans all columns and spacing, and
 * setting it writes a per-column width back to ReportSection.Width. Initialize must run before the
 * style designer, style registration and action list exist. Until then, BackgroundImage cannot
 * fall back to a computed style.
 */
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Resources.Ddr;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using Length = GrapeCity.ActiveReports.PageReportModel.Length;
using System.ComponentModel.Design;
using System;
using Component = System.ComponentModel.Component;
using DesignerActionItemCollection = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionItemCollection;
using DesignerActionHeaderItem = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionHeaderItem;
using DesignerActionPropertyItem = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionPropertyItem;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
    /// <summary>
    /// The designer for the report headers and footers.
    /// </summary>
    [ToolboxItem(false)]
    public sealed class HeaderFooterDesigner : SectionDesigner
    {
        /// <summary>
        /// These are the style properties a header or footer exposes; StyleProperties returns this
        /// shared array, and the style designer is built from it.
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

        /// <summary>
        /// Creates the header/footer designer.
        /// </summary>
        public HeaderFooterDesigner()
        {
            // The constructor registers shadow properties before any component is attached.
            // Initialize repeats both calls so that the dashboard check in AddShadowProxies runs
            // against the attached component.
            InitializeShadowProperties();
            AddShadowProxies();
        }

        /// <summary>
        /// Initializes the designer with the specified component.
        /// </summary>
        public override void Initialize(IComponent component)
        {
            base.Initialize(component);
            InitializeShadowProperties();
            AddShadowProxies();

            // This line runs after base.Initialize, because Component is read from the base
            // designer's component.
            _styleDesigner = new StyleDesigner(Component.Style, Component, StyleProperties);
            RegisterStyles(Component);
            ActionLists.Add(new HeaderFooterActionList(this));
        }

        protected override string InternalName
        {
            get
            {
                // The header or footer is identified by reference against the parent page's header
                // and footer. One that is not held by a ReportSectionPage, or matches neither,
                // gets a null name.
                ReportSectionPage page = Component.Parent as ReportSectionPage;
                if (page == null)
                {
                    return null;
                }
                if (ReferenceEquals(Component, page.PageHeader))
                {
                    return "PageHeader";
                }
                if (ReferenceEquals(Component, page.PageFooter))
                {
                    return "PageFooter";
                }
                return null;
            }
        }

        public PageHeaderFooter Component
        {
            get { return base.Component as PageHeaderFooter; }
        }

        public override Length ComponentHeight
        {
            get { return Component.Height; }
        }

        public override Length ComponentWidth
        {
            get
            {
                // When the section has a body, the width is derived from the section's column
                // width, column spacing and column count rather than taken from the component;
                // otherwise the base width is used.
                if (ReportSection?.Body != null)
                {
                    var columnSpacing = ReportSection.Page.ColumnSpacing;
                    // An undefined spacing is replaced by the culture default here and in
                    // SetComponentWidth, so reading and writing the width use the same spacing.
                    if (columnSpacing.IsUndefined)
                    {
                        columnSpacing = DesignerCultureService.ColumnSpacingDefault;
                    }
                    return CalculateCompleteSectionWidth(ReportSection.Width, columnSpacing, ReportSection.Page.Columns);
                }
                return base.ComponentWidth;
            }
        }

        internal override void SetComponentWidth(Length value)
        {
            // With more than one column, the total width is turned into a per-column width and
            // stored on the section; with one column, the base setter handles it.
            if (ReportSection.Page.Columns > 1)
            {
                var columnSpacing = ReportSection.Page.ColumnSpacing;
                if (columnSpacing.IsUndefined)
                {
                    columnSpacing = DesignerCultureService.ColumnSpacingDefault;
                }
                ReportSection.Width = CalculateColumnWidth(value, columnSpacing, ReportSection.Page.Columns);
            }
            else
            {
                base.SetComponentWidth(value);
            }
        }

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

        [ShadowProperty("PropertySize", "PropertySizeDescription")]
        [Category("Layout")]
        [DisplayName("Size")]
        private DesignSize ComponentSize
        {
            get
            {
                // The width is the full width the setter takes: with several columns, all columns
                // and the spacing between them.
                return new DesignSize(ComponentWidth, Component.Height);
            }
            set
            {
                // The width is captured before validation so that the undo path applies the width
                // exactly as given.
                var width = value.Width;
                // While an undo is in progress, the stored size is applied as is, so the restored
                // value is not altered by the minimum-bounds and report-width checks.
                if (!UndoService.UndoInProgress)
                {
                    value = ReportDesignHelpers.ValidateMinBounds(this, value);
                    width = ValidateReportWidth(value.Width);
                }
                SetComponentWidth(width);
                Component.Height = value.Height;
            }
        }

        private void AddShadowProxies()
        {
            // A new PageHeaderFooter instance is passed to AddProperty with each property
            // selector, and each property gets a localized display name and description.
            var defaultInstance = new PageHeaderFooter();
            AddProperty(defaultInstance, x => x.PrintOnFirstPage,
                new DescriptionAttribute(CommonResources.PropertyPrintOnFirstPageDescription),
                new DisplayNameAttribute(CommonResources.PropertyPrintOnFirstPage)
                );
            AddProperty(defaultInstance, x => x.PrintOnLastPage,
                new DescriptionAttribute(CommonResources.PropertyPrintOnLastPageDescription),
                new DisplayNameAttribute(CommonResources.PropertyPrintOnLastPage)
                );
            // For dashboard reports, the Size shadow property is replaced by one marked not
            // browsable, which hides it from the property grid.
            if (ReportDesignHelpers.IsDashboardReport(Component))
            {
                ShadowProperties[(nameof(ComponentSize))] = new ShadowProperty(
                    TypeDescriptor.CreateProperty(
                        typeof(HeaderFooterDesigner), nameof(ComponentSize), typeof(DesignSize),
                        new BrowsableAttribute(false),
                        new DisplayNameAttribute(Resources.Ddr.Resources.PropertySize),
                        new DescriptionAttribute(Resources.Ddr.Resources.PropertySizeDescription)
                        ),
                    Resources.Ddr.Resources.PropertySize,
                    false);
            }
        }

        protected override BackgroundImage BackgroundImage
        {
            get
            {
                if (Component == null)
                {
                    return null;
                }

                var backgroundImage = Component.Style.BackgroundImage;
                // The component's own image is used only when none of its source, value, MIME type
                // or repeat is inherited. If any one of them is inherited, the whole image comes
                // from the computed style.
                if (backgroundImage.Source != ImageSource.Inherited &&
                    !backgroundImage.Value.IsInheritedValue() &&
                    !backgroundImage.MIMEType.IsInheritedValue() &&
                    !backgroundImage.BackgroundRepeat.IsInheritedValue())
                {
                    return backgroundImage;
                }

                if (StyleDesigner != null)
                {
                    var image = StyleDesigner.ComputedStyle.BackgroundImage;
                    // A new BackgroundImage is built from the computed values instead of returning
                    // the computed style's own object.
                    return new BackgroundImage
                    {
                        Source = image.Source,
                        Value = image.Value,
                        MIMEType = image.MIMEType,
                        BackgroundRepeat = image.BackgroundRepeat
                    };
                }

                return null;
            }
        }

        protected override void OnComponentChanged(object sender, ComponentChangedEventArgs e)
        {
            base.OnComponentChanged(sender, e);
            // Every component change, whichever property it touched, marks the style as changed.
            IsStyleChanged = true;
        }

        internal override bool IsTransparent
        {
            get
            {
                return IsTransparentItem();
            }
        }

        private sealed class HeaderFooterActionList : ReportItemCompositeCommands
        {
            private readonly HeaderFooterDesigner _designer;

            public HeaderFooterActionList(HeaderFooterDesigner designer)
                : base(designer)
            {
                if (designer == null)
                {
                    throw new System.ArgumentException("designer");
                }
                _designer = designer;
            }

            public override DesignerActionItemCollection GetSortedActionItems()
            {
                // The two header items come first, followed by the property items and then the
                // inferred command items.
                var items = new DesignerActionItemCollection
                {
                    new DesignerActionHeaderItem("Appearance"),
                    new DesignerActionHeaderItem("Layout")
                };

                foreach (PropertyDescriptor item in _designer.ShadowProperties.PropertyDescriptors)
                {
                    if (ReportComponentDesigner.IsDesignerProperty(item, typeof(PageHeaderFooter)))
                    {
                        // Properties declared on the designer itself, such as Size, are bound to
                        // the designer; all others are bound to the PageHeaderFooter component.
                        items.Add(new DesignerActionPropertyItem(item, item.ComponentType == typeof(HeaderFooterDesigner) ? _designer : (IComponent)_designer.Component));
                    }
                }

                InferCommandItems(this, items);
                return items;
            }

            [UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 17, "UpdateDeleteStatus")]
            private CommandStatus OnDelete(ICollection changedComponents, out ICollection invalidComponents)
            {
                invalidComponents = null;
                // Without a selection service, nothing is flipped or deleted, and the command
                // still reports success.
                if (SelectionService == null)
                {
                    return CommandStatus.NoError;
                }

                if (SelectionService.GetComponentSelected(_designer.Component))
                {
                    // Any selected component that is not the page's header is treated as the
                    // footer.
                    if (ReferenceEquals(_designer.ReportSection.Page.PageHeader, _designer.Component))
                    {
                        _designer.ReportSectionDesigner.FlipHeader();
                    }
                    else
                    {
                        _designer.ReportSectionDesigner.FlipFooter();
                    }
                }
                // The base delete runs after the flip, whether or not this component was selected.
                base.OnDelete(changedComponents, out invalidComponents);
                return CommandStatus.NoError;
            }

            private CommandState UpdateDeleteStatus(int commandId)
            {
                // The second state value is false when the designer is inside a master report; the
                // other two values are fixed.
                var commandStatus = !ReportDesignHelpers.IsInMasterReport(_designer.MasterContentService);
                return new CommandState(true, commandStatus, false);
            }

            [UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 397, "UpdateGridItemsPropertiesStatus")]
            private CommandStatus OnProperties(ICollection changedComponents, out ICollection invalidComponents)
            {
                invalidComponents = null;
                // The command that triggered this handler is read from the execution context;
                // without a CommandID, nothing happens.
                var commandId = PeekExecutionContext() as CommandID;
                if (commandId == null)
                {
                    return CommandStatus.NoError;
                }

                // Only these two command ids open the smart panel. Any other id is ignored, and
                // the handler reports success either way.
                if (commandId.ID == 397 ||
                    commandId.ID == 28)
                {
                    _designer.OpenSmartPanel();
                }

                return CommandStatus.NoError;
            }
        }
    }
}
