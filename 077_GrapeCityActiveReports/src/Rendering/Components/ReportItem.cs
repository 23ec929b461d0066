/*
 * Serves as the common base for rendered report items. Each instance wraps a program, which
 * supplies the item definition, the rendering context and prepared evaluators, and an optional
 * parent data scope. From these it derives the item's layout, visibility, style, action and
 * document-map data on each access. The item also acts as its own data scope and expression
 * context: field, region, culture and invocation calls go to the parent scope, and lookups for
 * "Me", "DocumentMap", "Name" and "Value" are added on top. Equality and hashing rest on
 * ReportItemKey, so two instances of one item in one scope compare equal.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Core.Rendering.Tablix2;
using GrapeCity.ActiveReports.Core.Rendering.Tools;
using GrapeCity.ActiveReports.Expressions.Remote.GlobalDataTypes;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;
using GrapeCity.Enterprise.Data.DataEngine;
using GrapeCity.Enterprise.Data.DataEngine.ExpressionEvaluation;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;

namespace GrapeCity.ActiveReports.Rendering.Components
{
    /// <summary>
    /// TItem is the model definition type the program exposes. TProgram must be a reference type
    /// implementing IReportItemProgram&lt;TItem&gt;, and nearly every property below reads through
    /// it.
    /// </summary>
    public abstract class ReportItem<TItem, TProgram> : RenderComponent, IReportItemRenderInfo, IReportItemHost, IReportItem, IRenderComponent, IServiceProvider, IDocumentMapItem, ITocAnchoredItem, IContentRange, IToggleReceiver, IDocumentMapEntry, IDataScopeInternal, IDataScope, IExpressionEvaluatorService, IEvaluationContext, IExpressionContext, IDynamicObject, IStaticable
          where TItem : PageReportModel.ReportItem
          where TProgram : class, IReportItemProgram<TItem>
    {
        /// <summary>
        /// Only the program is required. The data scope may be null: ReportItemKey, the Scope and
        /// DataContent members, Parents and ExpressionEvaluator fall back when it is missing, but
        /// Hidden with a toggle item, GetFieldValue, GetRegion, Culture, Invoke and Fork
        /// dereference it directly.
        /// </summary>
        protected ReportItem(TProgram program, IDataScopeInternal dataScope)
        {
            if (program == null)
            {
                throw new ArgumentNullException("program");
            }
            Program = program;
            DataScope = dataScope;
        }

        /// <summary>
        /// Gets unique key of report item.. 
        /// </summary>
        public ReportItemKey ReportItemKey
        {
            get
            {
                // A new key is built on every access. Without a scope the id is -1, so every
                // scope-less instance of the same named item in the same report gets an equal key.
                return new ReportItemKey(DataScope != null ? DataScope.Id : -1, ReportItemDefinition.Name, RenderingContext.ReportInternalName);
            }
        }


        /// <summary>
        /// Gets report item's program.
        /// </summary>
        public TProgram Program { get; private set; }

        /// <summary>
        /// Indicates whether report item or it's sub-items require rendering services (e.g. nested subreport or totals depending on the rendering tree.)
        /// </summary>
        public virtual bool RequiresRenderingServices
        {
            get { return Program.RequiresRenderingServices; }
        }


        IReportItemProgram<PageReportModel.ReportItem> IReportItemHost.Program
        {
            get
            {
                // C# has no direct conversion from the type parameter to this closed interface, so
                // the cast goes through object. At runtime it throws InvalidCastException unless
                // the program object also implements
                // IReportItemProgram<PageReportModel.ReportItem>.
                return (IReportItemProgram<PageReportModel.ReportItem>)(object)Program;
            }
        }

        /// <summary>
        /// Gets report item's parent report.
        /// </summary>
        public IReport ParentReport
        {
            get { return RenderingContext.Report; }
        }

        IReportItem IContentRange.Owner
        {
            get { return this; }
        }

        string ITocAnchoredItem.Anchor
        {
            // The anchor comes from the resolved document-map node, which is the Empty node for
            // items that do not affect the document map.
            get { return ResolveNode().Bookmark; }
        }

        /// <summary>
        /// Returns an object that represents a service provided by report item's parent.
        /// </summary>
        public override object GetService(Type serviceType)
        {
            // Expression evaluation is answered by the item's own evaluator (its parent scope or
            // the constant evaluator). Every other service type is passed on to the rendering
            // context.
            if (serviceType == typeof(IExpressionEvaluatorService))
            {
                return ExpressionEvaluator;
            }
            return RenderingContext.GetService(serviceType);
        }

        /// <summary>
        /// Gets the value indicating whether report item is hidden.
        /// </summary>
        public virtual bool Hidden
        {
            get
            {
                var visibility = ReportItemDefinition.Visibility;
                if (visibility == null)
                    return false;
                // When a toggle item is named, the Hidden expression is evaluated in the parent
                // scope, which must therefore be set. A null result counts as visible (false).
                // Without a toggle item, the program decides on its own.
                if (!string.IsNullOrEmpty(visibility.ToggleItem))
                {
                    var isHidden = ((bool?)DataScope.Evaluate(visibility.Hidden)).GetValueOrDefault();
                    return IsToggleItemHidden(isHidden);
                }
                return Program.Hidden(DataScope);
            }
        }

        /// <summary>
        /// Parent toggles are checked first. For each non-null parent key, a changed toggle flips
        /// the initial state: initial true with an unchanged parent gives hidden, and initial false
        /// with a changed parent also gives hidden. The first parent yielding hidden returns true.
        /// Otherwise the item's own toggle decides, inverting Program.Hidden when it has changed.
        /// </summary>
        private bool IsToggleItemHidden(bool initialHiddenState)
        {
            var parentToggleKeys = RenderingContext.Interactivity.ToggleStates.GetParentToggles(ReportItemKey);
            if (parentToggleKeys != null)
            {
                var parentHidden = false;
                foreach (var parentKey in parentToggleKeys)
                {
                    // Null keys are skipped, leaving parentHidden at its previous value. That
                    // value is always false here, because any true has already returned.
                    if (!parentKey.Equals(ReportItemKey.Null))
                    {
                        parentHidden = RenderingContext.Interactivity.ToggleStates.IsToggleStateChanged(parentKey) ? !initialHiddenState : initialHiddenState;
                    }
                    if (parentHidden)
                    {
                        return true;
                    }
                }
            }
            return ToggleStateChecker.IsToggleStateChanged(DataScope, RenderingContext, ReportItemDefinition, ReportItemDefinition.Visibility.ToggleItem)
                ? !Program.Hidden(DataScope) : Program.Hidden(DataScope);
        }

        public virtual IAction Action
        {
            get
            {
                // Only text boxes and images produce actions. All other items, and those without
                // an action program, get NullAction.Instance rather than null.
                if (this is ITextBox || this is IImage)
                {
                    return Program.Action == null ? NullAction.Instance : Program.Action.Create(DataScope, null);
                }
                else
                {
                    return NullAction.Instance;
                }
            }
        }

        /// <summary>
        /// Gets toggle item report name.
        /// </summary>
        public string ToggleItem
        {
            get
            {
                return ReportItemDefinition.Visibility?.ToggleItem;
            }
        }

        /// <summary>
        /// The base item ignores clicks. Subclasses override this to report a change.
        /// </summary>
        public virtual ChangeResult OnClick(IReportItem reportItem, int xPosition, int yPosition, string imageMapId, MouseButton button)
        {
            return ChangeResult.None;
        }

        /// <summary>
        /// Gets data scope that is the report item's parent.
        /// </summary>
        public IDataScopeInternal DataScope { get; private set; }

        /// <summary>
        /// Gets report item's rendering context.
        /// </summary>
        public IReportRenderingContext RenderingContext
        {
            get { return Program.RenderingContext; }
        }

        /// <summary>
        /// Gets report's item model definition.
        /// </summary>
        public TItem ReportItemDefinition
        {
            get { return Program.Definition; }
        }

        PageReportModel.ReportItem IReportItemHost.ReportItemDefinition
        {
            get
            {
                return ReportItemDefinition;
            }
        }

        /// <summary>
        /// Gets report item name.
        /// </summary>
        public virtual string Name
        {
            get { return ReportItemDefinition.Name; }
        }

        /// <summary>
        /// Gets report item data element name.
        /// </summary>
        public virtual string DataElementName
        {
            get
            {
                if (!string.IsNullOrEmpty(ReportItemDefinition.DataElementName))
                    return ReportItemDefinition.DataElementName;

                return ReportItemDefinition.Name;
            }
        }

        /// <summary>
        /// Gets report item data element output.
        /// </summary>
        public virtual DataElementOutput DataElementOutput
        {
            get
            {
                var dataElementOutput = ReportItemDefinition.DataElementOutput;
                // An unset (default) output value is treated as Output before it is converted.
                if (dataElementOutput == default(PageReportModel.DataElementOutput))
                {
                    dataElementOutput = PageReportModel.DataElementOutput.Output;
                }
                return RenderTools.ConvertRdlDataElementOutput(dataElementOutput, ReportItemDefinition);
            }
        }

        /// <summary>
        /// Gets rendered report item absolute position from report top margin in page.
        /// </summary>
        public Length Top
        {
            get
            {
                var top = ReportItemDefinition.Top;

                // An undefined position falls back to zero. Left below does the same.
                if (!top.IsUndefined)
                    return top;

                return Length.Zero;
            }
        }

        /// <summary>
        /// Gets rendered report item absolute position from left report margin in page.
        /// </summary>
        public Length Left
        {
            get
            {
                Length left = ReportItemDefinition.Left;

                if (!left.IsUndefined)
                    return left;

                return Length.Zero;
            }
        }

        /// <summary>
        /// Gets rendered report item width.
        /// </summary>
        public virtual Length Width
        {
            get { return Program.Width; }
        }

        /// <summary>
        /// Gets rendered report item height.
        /// </summary>
        public virtual Length Height
        {
            get { return Program.Height; }
        }

        /// <summary>
        /// Gets table of contents anchor.
        /// </summary>
        public string Bookmark
        {
            get { return Program.Bookmark(this); }
        }

        /// <summary>
        /// Gets tool tip for report item.
        /// </summary>
        public string ToolTip
        {
            get { return Program.ToolTip(this); }
        }

        /// <summary>
        /// Gets report item label.
        /// </summary>
        public virtual string Label
        {
            get { return Program.Label(this); }
        }

        /// <summary>
        /// Gets Z-index for rendered report item.
        /// </summary>
        public int ZIndex
        {
            get { return ReportItemDefinition.ZIndex; }
        }

        /// <summary>
        /// Gets report item style.
        /// </summary>
        public virtual IStyle Style
        {
            get
            {
                var styleDefinition = ReportItemDefinition.Style;
                // A prepared style program is preferred. Otherwise one is built from the
                // definition with ExpressionEvaluator on each access, and a new style object is
                // created every time.
                var program = Program.Style ?? RenderingContext.GetProgram(styleDefinition, this, ExpressionEvaluator);
                return RenderingContext.CreateStyle(program, this);
            }
        }

        protected IExpressionEvaluatorService ExpressionEvaluator
        {
            get
            {
                // Without a parent scope, expressions go to the rendering context's constant
                // evaluator.
                return DataScope ?? ((IExpressionEvaluatorService)RenderingContext.ConstEvaluator);
            }
        }

        public void Initialize(IDataScope dataScope, IPropertyBag properties)
        {
        }

        public override string ToString()
        {
            // Braces are doubled to print literally, so a subclass named Box with name 'Title'
            // gives {Box Name:'Title'}.
            return string.Format("{{{0} Name:'{1}'}}", GetType().Name, Name);
        }

        public bool IsDynamicallyHidden
        {
            get { return Program.IsDynamicallyHidden; }
        }

        public string StyleName
        {
            get
            {
                return (string)ReportItemDefinition.Style.StyleName;
            }
        }

        public TargetDeviceKind TargetDevice => Program.TargetDevice;

        public virtual bool KeepTogether
        {
            get
            {
                return ReportItemDefinition.KeepTogether;
            }
        }

        #region IDocumentMapItem
        /// <summary>
        /// The path is built from the node's numeric positions, and the report is supplied lazily
        /// through the delegate.
        /// </summary>
        string IDocumentMapEntry.Path => PathBuilder.BuildPath(ResolveNode().Numerics, () => RenderingContext.Report);

        /// <summary>
        /// The level is the number of entries in the node's Levels array.
        /// </summary>
        int IDocumentMapEntry.Level => ResolveNode().Levels.Length;

        string IDocumentMapEntry.Label => ResolveNode().Label;

        private DocumentMapNode ResolveNode()
        {
            // Only items that can appear in the map are looked up. All others resolve to
            // DocumentMapNode.Empty.
            if (WillAffectDocumentMap())
            {
                // Inside a subreport, the root report's map context is used when it can resolve
                // this item, so entries line up with the top-level document map. Otherwise the
                // item's own context is searched.
                if (RenderingContext.IsSubreport && RenderingContext.RootReportRenderingContext.DocumentMapContext?.ResolveNode(this) != null)
                    return RenderingContext.RootReportRenderingContext.DocumentMapContext.FindNode(this);
                return RenderingContext.DocumentMapContext.FindNode(this);
            }
            return DocumentMapNode.Empty;
        }

        private bool WillAffectDocumentMap()
        {
            // Any item with a non-empty label qualifies, and so does a text box whose style
            // heading level is above zero. The check builds a style object.
            return !ReportItemDefinition.Label.IsNullOrEmpty() ||
                   this is ITextBox && Style.HeadingLevel > 0;
        }
        #endregion

        IDataScope[] IDataScope.Parents
        {
            // With no parent scope, an empty array is returned instead of null.
            get { return DataScope == null ? new IDataScope[0] : DataScope.Parents; }
        }

        #region IExpressionEvaluatorService implementation

        object IExpressionEvaluatorService.Evaluate(ExpressionInfo expression)
        {
            // The expression is compiled on every call and evaluated with this item as context, so
            // names such as "Me" resolve through GetValue below.
            var exp = Eval.Compile(expression, null);
            return exp(Eval.CreateContext((IExpressionContext)this)).ToObject();
        }

        bool IExpressionEvaluatorService.IsValid(ExpressionInfo expression) => expression.IsValid();

        #endregion IExpressionEvaluatorService implementation

        #region IDataScopeInternal implementation

        /// <summary>
        /// Missing scopes fall back to the Null scope and, in the next member, the Empty content.
        /// </summary>
        DataTree<object>.Scope IDataScopeInternal.Scope => DataScope == null ? DataTree<object>.Scope.Null : DataScope.Scope;

        Def.Content IDataScopeInternal.DataContent => DataScope == null ? Def.Content.Empty : DataScope.DataContent;

        /// <summary>
        /// Field and region lookups require a parent scope, as there is no null fallback.
        /// </summary>
        object IDataScopeInternal.GetFieldValue(int index) => DataScope.GetFieldValue(index);

        /// <summary>
        /// The item is its own evaluation context, so name lookups route through
        /// IDynamicObject.GetValue.
        /// </summary>
        IEvaluationContext IDataScopeInternal.EvaluationContext => this;

        IDataScopeInternal IDataScopeInternal.GetRegion(String name) => DataScope.GetRegion(name);

        int IDataScope.Id => DataScope != null ? DataScope.Id : -1;

        #endregion

        #region IExpressionContext implementation

        CultureInfo IExpressionContext.Culture
        {
            get { return DataScope.EvaluationContext.Culture; }
        }

        /// <summary>
        /// The lock guards the re-entrancy flag below.
        /// </summary>
        private readonly object _syncObj = new object();
        private bool _inGetValue;
        object IDynamicObject.GetValue(String name)
        {
            lock (_syncObj)
            {
                // Monitor locks are re-entrant, so a nested lookup on the same thread, such as the
                // parent context or a document-map label calling back into this item, passes the
                // lock, sees the flag and gets null instead of recursing forever. Other threads
                // wait on the lock.
                if (_inGetValue)
                    return null;
                _inGetValue = true;
                try
                {
                    // Lookup order matters. "Me" and "DocumentMap" win first, then any parent
                    // scope value, and only then the item's Name and a text box's Value, so a
                    // scope value called "Name" shadows the item name.
                    if (String.Equals(name, "Me", StringComparison.OrdinalIgnoreCase))
                        return this;
                    if (String.Equals(name, "DocumentMap", StringComparison.OrdinalIgnoreCase))
                        return new DocumentMapProperties
                        {
                            Path = ((IDocumentMapEntry)this).Path ?? String.Empty,
                            Label = ((IDocumentMapEntry)this).Label ?? String.Empty,
                            Level = ((IDocumentMapEntry)this).Level,
                        };
                    // A null scope yields null here, and the lookup falls through to the item's
                    // own names.
                    var result = DataScope?.EvaluationContext.GetValue(name);
                    if (result != null)
                        return result;
                    if (string.Equals(name, "Name", StringComparison.OrdinalIgnoreCase))
                        return Name;
                    if (this is ITextBox textBox && String.Equals(name, "Value", StringComparison.OrdinalIgnoreCase))
                        return textBox.Value;
                    return null;
                }
                finally
                {
                    // The flag is reset in finally, so a throwing lookup does not leave the item
                    // permanently returning null.
                    _inGetValue = false;
                }
            }
        }

        /// <summary>
        /// Invocation and forking go straight to the parent scope's context and need it to be
        /// non-null.
        /// </summary>
        object IDynamicObject.Invoke(String name, object[] args)
        {
            return DataScope.EvaluationContext.Invoke(name, args);
        }

        IEvaluationContext IEvaluationContext.Fork(RenderingContext renderingContext)
        {
            return DataScope.EvaluationContext.Fork(renderingContext);
        }

        #endregion IExpressionContext implementation

        #region IEquatable implementation

        public override bool Equals(object obj)
        {
            // Any IReportItemHost compares equal when its key matches. GetHashCode hashes the same
            // key, so the two stay consistent.
            var other = obj as IReportItemHost;
            if (other == null)
                return false;
            return Equals(ReportItemKey, other.ReportItemKey);
        }

        public override int GetHashCode()
        {
            return ReportItemKey.GetHashCode();
        }

        #endregion IEquatable implementation

        /// <summary>
        /// Static only when both the program and its style program are static; without a
        /// prepared style program one is built from the definition, as Style does.
        /// </summary>
        public bool IsStatic => Program.IsStatic && (Program.Style ?? RenderingContext.GetProgram(ReportItemDefinition.Style, this, ExpressionEvaluator)).IsStatic;

        ReportItemKey IReportItemRenderInfo.Key => ReportItemKey;

        /// <summary>
        /// Render-time expressions are reported exactly when the item requires rendering services.
        /// </summary>
        bool IReportItemRenderInfo.HasRenderTimeExpressions => RequiresRenderingServices;
    }
}
