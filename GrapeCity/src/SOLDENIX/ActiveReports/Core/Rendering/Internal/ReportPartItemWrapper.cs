/*
 * Renders a part item by finding the referenced report part in a parts library, building that
 * part's embedded report item with evaluated property values, and exposing it as a container with
 * a single child. The child is created the first time ReportItem is read and then cached. Property
 * values come from the host item's mapped properties, falling back to the part's declared
 * defaults. Expressions inside the part reach them through the name "PartProperties", which an
 * evaluation context layered over the host scope intercepts. A nested text item forwards every
 * member to another item but reports its own string value.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	using DataElementStyle = GrapeCity.ActiveReports.Extensibility.Rendering.Components.DataElementStyle;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;

    using GrapeCity.ActiveReports.Core.Rendering;
    using GrapeCity.ActiveReports.Extensibility.Rendering;
    using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
    using GrapeCity.ActiveReports.PageReportModel;
    using GrapeCity.ActiveReports.Rendering;
    using GrapeCity.ActiveReports.Rendering.Components;
    using GrapeCity.ActiveReports.Rendering.RenderingTree.Components.Interfaces;
    using GrapeCity.Enterprise.Data.Expressions.Evaluation;
    using DataElementOutput = GrapeCity.ActiveReports.Extensibility.Rendering.Components.DataElementOutput;
    using PageReportModel = GrapeCity.ActiveReports.PageReportModel;

    internal sealed class ReportPartItemWrapper :
        ReportItemRenderer<PageReportModel.PartItem, IReportItemProgram<PageReportModel.PartItem>>, 
        GrapeCity.ActiveReports.Extensibility.Rendering.Components.IReportItemContainer,
        GrapeCity.ActiveReports.Extensibility.Rendering.Components.IFixedSizeItem,
        GrapeCity.ActiveReports.Rendering.RenderingTree.Components.Interfaces.IPartItem
    {
        /// <summary>
        /// Cached child built by CreateReportItem; it stays null until ReportItem is first read.
        /// </summary>
        private GrapeCity.ActiveReports.Extensibility.Rendering.Components.IReportItem reportItem;

        public ReportPartItemWrapper(IReportItemProgram<PartItem> program, IDataScopeInternal scope) : base(program, scope)
        {
        }

        public bool FitContent {
            get {
                try {
                    // Reading ReportItem here forces the child to be created. Tables, tablixes,
                    // lists, matrices, banded lists and lines never fit content. Any other item
                    // fits only when the part's size mode is Resizable.
                    if (ReportItem is GrapeCity.ActiveReports.Extensibility.Rendering.Components.Table.ITable || ReportItem is GrapeCity.ActiveReports.Extensibility.Rendering.Components.Tablix.ITablix || ReportItem is GrapeCity.ActiveReports.Extensibility.Rendering.Components.IList || ReportItem is GrapeCity.ActiveReports.Extensibility.Rendering.Components.Matrix.IMatrix || ReportItem is GrapeCity.ActiveReports.Extensibility.Rendering.Components.IBandedList || ReportItem is GrapeCity.ActiveReports.Extensibility.Rendering.Components.ILine) {
                        return false;
                    }

                    return RenderingContext.ReportStore.GetReportPartsLibrary(RenderingContext.ResourceLocator, ReportItemDefinition).GetReportPart(ReportItemDefinition.ReportPart).SizeMode == ReportPartSizeMode.Resizable;
                }
                catch (Exception) {
                    // Any exception while resolving the item or the part turns into false instead
                    // of propagating to the renderer.
                    return false;
                }
            }
        }

        /// <summary>
        /// Growing and shrinking are always allowed, whatever the part's size mode.
        /// </summary>
        public bool CanGrow => true;

        public bool CanShrink => true;

        public GrapeCity.ActiveReports.Extensibility.Rendering.Components.IReportItem ReportItem {
            get { return reportItem ?? (reportItem = CreateReportItem()); }
        }

        /// <summary>
        /// Yields a new one-element array on each read, always holding the same cached child.
        /// </summary>
        public IEnumerable<GrapeCity.ActiveReports.Extensibility.Rendering.Components.IReportItem> ReportItems => new[] { ReportItem };

        public string OverflowName => ReportItemDefinition.OverflowName;

        public Length FixedWidth => ReportItemDefinition.Width;

        public Length FixedHeight => ReportItemDefinition.Height;

        /// <summary>
        /// Maps the model enum onto the rendering enum. NoOutput and Output map directly, and every
        /// other value, including Auto, becomes ContentsOnly.
        /// </summary>
        public override DataElementOutput DataElementOutput {
            get {
                DataElementOutput dataElementOutput;
                switch (ReportItemDefinition.DataElementOutput) {
                    default:
                        dataElementOutput = DataElementOutput.ContentsOnly;
                        break;
                    case PageReportModel.DataElementOutput.NoOutput:
                        dataElementOutput = DataElementOutput.NoOutput;
                        break;
                    case PageReportModel.DataElementOutput.Output:
                        dataElementOutput = DataElementOutput.Output;
                        break;
                }

                return dataElementOutput;
            }
        }

        private GrapeCity.ActiveReports.Extensibility.Rendering.Components.IReportItem CreateReportItem()
        {
            // The library is resolved from the wrapper's own definition and resource locator; it
            // supplies the part item, the part's property declarations and the report used for the
            // child context.
            var reportPartsLibrary = RenderingContext.ReportStore.GetReportPartsLibrary(RenderingContext.ResourceLocator, ReportItemDefinition);
            var reportPartItem = reportPartsLibrary.GetReportPartItem(ReportItemDefinition);
            // Auto on the part item inherits the host definition's setting, while an explicit
            // value set in the part is kept.
            if (reportPartItem.DataElementOutput == PageReportModel.DataElementOutput.Auto) {
                reportPartItem.DataElementOutput = ReportItemDefinition.DataElementOutput;
            }

            // A part item with no data element name takes the wrapper's DataElementName.
            if (string.IsNullOrEmpty(reportPartItem.DataElementName)) {
                reportPartItem.DataElementName = DataElementName;
            }

            var reportPartProperties = reportPartsLibrary.GetReportPart(ReportItemDefinition.ReportPart).Properties;
            PropertyValue[] props;
            // If the part declares no property list, props stays empty and every PartProperties
            // lookup returns null.
            if (reportPartProperties != null) {
                // Mapped values are keyed by name, so two mapped properties with the same name
                // make ToDictionary throw. Example: the part declares A (default 1) and B (default
                // 2) and the host maps B to 5; the result is A=1, B=5. Host mappings the part does
                // not declare are dropped.
                var reportItemProps = ReportItemDefinition.Properties.ToDictionary(p => p.Name, EvaluateMappedProperty);
                props = reportPartProperties.Select(p => {
                    return reportItemProps.TryGetValue(p.Name, out var prop) ? prop : new PropertyValue(p.Name, DataScope.Evaluate(p.DefaultValue));
                }).ToArray();
            }
            else {
                props = Array.Empty<PropertyValue>();
            }

            var pc = new PartPropertiesObject(props);
            // The new scope keeps the host's data content, scope and parents, and swaps only the
            // evaluation context, so data lookups behave as in the host.
            var ctx = new PartItemDataScope(DataScope, new PartPropertiesEvaluationContext(DataScope.EvaluationContext, pc));
            // If the rendering context implements IPartItemContextFactory, the child is created in
            // a context built for the library's report and resource locator; otherwise the host
            // context creates it.
            return ((this.RenderingContext as IPartItemContextFactory)?.CreatePartItemContext(reportPartsLibrary.Report, reportPartsLibrary.ResourceLocator) ?? this.RenderingContext).CreateReportItem(reportPartItem, ctx);
        }

        /// <summary>
        /// Evaluated against the host DataScope, not the part scope, so mapped expressions see the
        /// host's fields and parameters.
        /// </summary>
        private PropertyValue EvaluateMappedProperty(MappedProperty property)
        {
            return new PropertyValue(property.Name, DataScope.Evaluate(property.Value));
        }

        private class PartItemDataScope : DataScopeBase
        {
            public PartItemDataScope(IDataScopeInternal scope, PartPropertiesEvaluationContext context) : base(scope.DataContent, scope.Scope, context, scope.Parents, null)
            {
            }
        }

        /// <summary>
        /// Decorator that answers the single name "PartProperties" itself and passes every other
        /// lookup, invocation and culture request to the wrapped context.
        /// </summary>
        private class PartPropertiesEvaluationContext : IEvaluationContext
        {
            private readonly IEvaluationContext ctx;
            private readonly PartPropertiesObject properties;

            public PartPropertiesEvaluationContext(IEvaluationContext ctx, PartPropertiesObject properties)
            {
                this.ctx = ctx;
                this.properties = properties;
            }

            public object GetValue(string name)
            {
                // The match is an exact, case-sensitive string comparison.
                return name == "PartProperties" ? properties : ctx.GetValue(name);
            }

            public object Invoke(string name, object[] args)
            {
                return ctx.Invoke(name, args);
            }

            public CultureInfo Culture => ctx.Culture;

            public IEvaluationContext Fork(RenderingContext context)
            {
                // A forked context keeps the same properties object, so the part's values remain
                // visible after a fork.
                return new PartPropertiesEvaluationContext(ctx.Fork(context), properties);
            }
        }

        private class PartPropertiesObject : IDynamicObject
        {
            private readonly Dictionary<string, PropertyValue> properties;

            public PartPropertiesObject(PropertyValue[] props)
            {
                // Property names must be unique; a duplicate makes ToDictionary throw.
                properties = props.ToDictionary(p => p.Name, p => p);
            }

            public object GetValue(string propertyName)
            {
                // Returns the PropertyValue object itself, not its Value; an unknown name gives
                // null.
                return properties.TryGetValue(propertyName, out var prop) ? prop : null;
            }

            public object Invoke(string methodName, object[] args)
            {
                // A call with an empty or null method name and exactly one argument is treated as
                // a lookup by that argument; a non-string argument makes the cast throw. Every
                // other call returns null.
                return string.IsNullOrEmpty(methodName) && args != null && args.Length == 1 ? GetValue((string)args[0]) : null;
            }
        }

        /// <summary>
        /// Immutable name and value pair, with the value already evaluated when it is created.
        /// </summary>
        private class PropertyValue
        {
            private readonly string name;
            private readonly object value;

            public PropertyValue(string name, object value)
            {
                this.name = name;
                this.value = value;
            }

            public string Name => name;

            public object Value => value;
        }

        /// <summary>
        /// Presents another report item as a text item. Every member forwards to the wrapped item,
        /// except Value and ContentValue, which return the given string, and DataElementStyle,
        /// which is fixed.
        /// </summary>
        internal class DelegatingTextItem : ITextItem, IDocumentMapItem
        {
            private readonly string wrapperValue;
            private readonly IReportItem wrapped;

            public DelegatingTextItem(string wrapperValue, IReportItem wrapped)
            {
                this.wrapperValue = wrapperValue;
                this.wrapped = wrapped;
            }

            public object GetService(Type service)
            {
                return wrapped.GetService(service);
            }

            public IEnumerable<IRenderComponent> RenderComponents => wrapped.RenderComponents;

            public string Label => wrapped.Label;

            public string Name => wrapped.Name;

            public string DataElementName => wrapped.DataElementName;

            public DataElementOutput DataElementOutput => wrapped.DataElementOutput;

            public Length Top => wrapped.Top;

            public Length Left => wrapped.Left;

            public Length Width => wrapped.Width;

            public Length Height => wrapped.Height;

            public string Bookmark => wrapped.Bookmark;

            public string ToolTip => wrapped.ToolTip;

            public int ZIndex => wrapped.ZIndex;

            public IStyle Style => wrapped.Style;

            public bool Hidden => wrapped.Hidden;

            public IAction Action => wrapped.Action;

            public string ToggleItem => wrapped.ToggleItem;

            public void Initialize(IDataScope scope, IPropertyBag propertyBag)
            {
                wrapped.Initialize(scope, propertyBag);
            }

            public ChangeResult OnClick(IReportItem item, int x, int y, string value, MouseButton button)
            {
                return wrapped.OnClick(item, x, y, value, button);
            }

            public bool IsDynamicallyHidden => wrapped.IsDynamicallyHidden;

            public string StyleName => wrapped.StyleName;

            public TargetDeviceKind TargetDevice => wrapped.TargetDevice;

            public bool KeepTogether => wrapped.KeepTogether;

            /// <summary>
            /// Always ElementNormal, regardless of the wrapped item.
            /// </summary>
            public DataElementStyle DataElementStyle => DataElementStyle.ElementNormal;
            public object Value => wrapperValue;
            public string ContentValue => wrapperValue;
        }
    }
}
