/*
 * Wraps a report item definition and its compiled program as a render component bound to an
 * optional data scope. It exposes the item's layout, style, visibility, actions and document-map
 * data to the renderer. Most properties defer to the program or to the rendering context the
 * program carries. When the data scope is null, constant evaluation and empty-scope defaults stand
 * in. The item also serves as its own expression context: Me, DocumentMap and Name are resolved
 * here, and other lookups go to the data scope's evaluation context, while equality and hashing
 * rest on ReportItemKey.
 */
namespace GrapeCity.ActiveReports.Rendering.Components
{
	using System;
	using System.Collections.Generic;
	using Core.Rendering;
	using Core.Rendering.Internal;
	using Expressions.Remote.GlobalDataTypes;
	using Extensibility.Layout;
	using Extensibility.Rendering;
	using Extensibility.Rendering.Components;
	using Interfaces;
	using PageReportModel;
	using GrapeCity.Enterprise.Data.DataEngine;
	using GrapeCity.Enterprise.Data.DataEngine.ExpressionEvaluation;
	using static GrapeCity.Enterprise.Data.Expressions.ExpressionExtensions;

	/// <summary>
	/// ReportItem implementation.
	/// </summary>
	public abstract class ReportItem<TItem, TProgram>
		: RenderComponent, IReportItemRenderInfo, IReportItemRender, IReportItem, IRenderComponent, IServiceProvider,
		IDocumentMapItem, ITocAnchoredItem, IContentRange, IToggleReceiver, ITocEntry, IDataScopeInternal, IDataScope,
		IExpressionEvaluatorService, IEvaluationContext, IExpressionContext,
		GrapeCity.Enterprise.Data.Expressions.Evaluation.IDynamicObject, IStaticable
		where TItem : PageReportModel.ReportItem
		where TProgram : class, IReportItemProgram<TItem>
	{
		/// <summary>
		/// Construct instance.
		/// </summary>
		/// <param name="program">Program.</param>
		/// <param name="dataScope">DataScope.</param>
		protected ReportItem(TProgram program, IDataScopeInternal dataScope)
		{
			// The program is required because the rendering context, definition, size, style and
			// visibility all come through it. The data scope is not checked and may be null, in
			// which case ReportItemKey and IDataScope.Id use -1 as the scope id.
			if (program == null)
				throw new ArgumentNullException(nameof(program));

			this.Program = program;
			this.DataScope = dataScope;
		}

		/// <inheritdoc cref="IReportItemRenderInfo"/>
		public ReportItemKey ReportItemKey => new ReportItemKey(
			(DataScope != null ? DataScope.Id : -1),
			ReportItemDefinition.Name,
			RenderingContext.ReportInternalName);

		/// <inheritdoc />
		public TProgram Program { get; private set; }

		/// <summary>
		/// Indicates whether <see cref="ReportItem"/> requires <see cref="IRenderingServices"/> to be properly created.
		/// </summary>
		public virtual bool RequiresRenderingServices => Program.RequiresRenderingServices;

		/// <inheritdoc />
		IReportItemProgram<PageReportModel.ReportItem> IReportItemRender.Program => (IReportItemProgram<PageReportModel.ReportItem>)(object)Program;

		/// <inheritdoc />
		public IReport ParentReport => RenderingContext.Report;

		/// <inheritdoc />
		IReportItem IContentRange.Owner => this;

		/// <inheritdoc />
		string ITocAnchoredItem.Anchor => ResolveNode().Bookmark;

		/// <inheritdoc />
		public override object GetService(Type serviceType)
		{
			// Requests for the expression evaluator get the data scope, or the rendering context's
			// constant evaluator when there is no scope, rather than this item. Every other
			// service type is looked up on the rendering context.
			if (serviceType == typeof(IExpressionEvaluatorService))
				return ExpressionEvaluator;

			return RenderingContext.GetService(serviceType);
		}

		/// <inheritdoc />
		public virtual bool Hidden
		{
			get
			{
				// An item without a visibility block is never hidden.
				var visibility = ReportItemDefinition.Visibility;
				if (visibility == null)
					return false;

				// With a toggle item, the initial state comes from evaluating the Hidden
				// expression, where a null result counts as not hidden, and toggle state then
				// adjusts it. Without a toggle item, the program decides against the data scope.
				if (!string.IsNullOrEmpty(visibility.ToggleItem))
				{
					var isHidden = ((bool?)ExpressionEvaluator.Evaluate(visibility.Hidden)).GetValueOrDefault();
					return IsToggleItemHidden(isHidden);
				}

				return Program.Hidden(DataScope);
			}

		}

		/// <summary>
		/// Parent toggles are checked first. For each parent key other than ReportItemKey.Null, a
		/// changed toggle inverts the initial state. With initialHiddenState false and a changed
		/// parent, parentHidden becomes true and the item is hidden at once. A Null key keeps the
		/// value left by the key before it.
		/// </summary>
		private bool IsToggleItemHidden(bool initialHiddenState)
		{
			IList<ReportItemKey> parentToggles = RenderingContext.Interactivity.ToggleStates.GetParentToggles(this.ReportItemKey);

			//has parent toggles
			if (parentToggles != null)
			{
				bool parentHidden = false;

				foreach (ReportItemKey parentKey in parentToggles)
				{
					if (!parentKey.Equals(ReportItemKey.Null))
					{
						parentHidden = RenderingContext.Interactivity.ToggleStates.IsToggleStateChanged(parentKey)
							? !initialHiddenState : initialHiddenState;
					}

					if (parentHidden)
						return true;
				}
			}

			// If no parent hides the item, its own toggle decides. A changed state inverts
			// Program.Hidden, so an item hidden by default shows after one toggle.
			return DataScopeExtensions.IsToggleStateChanged(DataScope, RenderingContext, ReportItemDefinition, ReportItemDefinition.Visibility.ToggleItem)
				? !Program.Hidden(DataScope)
				: Program.Hidden(DataScope);
		}

		/// <inheritdoc />
		public virtual IAction Action => this is ITextBox || this is IImage ? (Program.Action == null ? NullAction.Instance : Program.Action.Create(DataScope, null)) : NullAction.Instance;

		/// <inheritdoc />
		public string ToggleItem => ReportItemDefinition.Visibility?.ToggleItem;

		/// <inheritdoc />
		public virtual ChangeResult OnClick(
			IReportItem reportItem,
			int xPosition,
			int yPosition,
			string imageMapId,
			MouseButton button)
		{
			// Base items ignore clicks and report no change; subclasses may override this.
			return ChangeResult.None;
		}

		/// <summary>
		/// Data scope.
		/// </summary>
		public IDataScopeInternal DataScope { get; private set; }

		/// <summary>
		/// Rendering context.
		/// </summary>
		public IReportRenderingContext RenderingContext => Program.RenderingContext;

		/// <summary>
		/// Definition from report.
		/// </summary>
		public TItem ReportItemDefinition => Program.Definition;

		PageReportModel.ReportItem IReportItemRender.ReportItemDefinition => ReportItemDefinition;

		/// <inheritdoc cref="IReportItem" />
		public virtual string Name => ReportItemDefinition.Name;

		/// <inheritdoc cref="IReportItem" />
		public virtual string DataElementName => string.IsNullOrEmpty(ReportItemDefinition.DataElementName) ?
			ReportItemDefinition.Name : ReportItemDefinition.DataElementName;

		/// <inheritdoc cref="IReportItem" />
		public virtual Extensibility.Rendering.Components.DataElementOutput DataElementOutput
		{
			get
			{
				var outcome = ReportItemDefinition.DataElementOutput;
				// Auto is treated as Output before being converted to the rendering enum.
				if (outcome == PageReportModel.DataElementOutput.Auto)
					outcome = PageReportModel.DataElementOutput.Output;
				return RenderTools.ConvertRdlDataElementOutput(outcome, ReportItemDefinition);
			}
		}

		/// <inheritdoc cref="IReportItem" />
		public Length Top
		{
			get
			{
				var value = ReportItemDefinition.Top;
				// An undefined position is reported as zero.
				return value.IsUndefined ? Length.Zero : value;
			}
		}

		/// <inheritdoc cref="IReportItem" />
		public Length Left
		{
			get
			{
				var value = ReportItemDefinition.Left;
				return value.IsUndefined ? Length.Zero : value;
			}
		}

		/// <inheritdoc cref="IReportItem" />
		public virtual Length Width => Program.Width;


		/// <inheritdoc cref="IReportItem" />
		public virtual Length Height => Program.Height;

		/// <inheritdoc cref="IReportItem" />
		public string Bookmark => Program.Bookmark(this);

		/// <inheritdoc cref="IReportItem" />
		public string ToolTip => Program.ToolTip(this);

		/// <inheritdoc cref="IReportItem" />
		public virtual string Label => Program.Label(this);

		/// <inheritdoc cref="IReportItem" />
		public int ZIndex => ReportItemDefinition.ZIndex;

		/// <inheritdoc cref="IReportItem" />
		public virtual IStyle Style
		{
			get
			{
				PageReportModel.Style styleModel = ReportItemDefinition.Style;
				// The style program compiled with the item program is used when present. Otherwise
				// one is built from the style model, evaluated against the data scope or the
				// constant evaluator. Each access creates a new style object.
				var styleProgram = Program.Style ?? RenderingContext.GetProgram(styleModel, this, ExpressionEvaluator);
				return RenderingContext.CreateStyle(styleProgram, this);
			}
		}

		/// <summary>
		/// Expression evaluator for primary expression evaluations.
		/// </summary>
		protected IExpressionEvaluatorService ExpressionEvaluator => DataScope ?? RenderingContext.ConstEvaluator;

		/// <inheritdoc cref="IReportItemRenderInfo"/>
		public void Initialize(IDataScope dataScope, IPropertyBag properties)
		{
		}

		/// <inheritdoc />
		public override string ToString()
		{
			// Yields the runtime type name and item name in braces, which is useful in debugger
			// views.
			return $"{{{GetType().Name} Name:'{this.Name}'}}";
		}

		/// <inheritdoc />
		public bool IsDynamicallyHidden => this.Program.IsDynamicallyHidden;

		/// <inheritdoc />
		public string StyleName => (string)ReportItemDefinition.Style.StyleName;

		/// <inheritdoc />
		public TargetDeviceKind TargetDevice => Program.TargetDevice;

		/// <inheritdoc />
		public virtual bool KeepTogether => ReportItemDefinition.KeepTogether;

		#region IDocumentMapItem

		/// <summary>
		/// The path is built from the resolved node's numbering. The report is passed lazily so
		/// that it is only fetched if numbering needs it.
		/// </summary>
		string ITocEntry.Path => NumberingLabels.GetPath(ResolveNode().Numerics, () => RenderingContext.Report);

		/// <summary>
		/// The level is the length of the node's level array. Items outside the map resolve to
		/// DocumentMapNode.Empty.
		/// </summary>
		int ITocEntry.Level => ResolveNode().Levels.Length;

		string ITocEntry.Label => ResolveNode().Label;

		private DocumentMapNode ResolveNode()
		{
			if (WillAffectDocumentMap())
			{
				// In a subreport, the root report's document map is searched when that map can
				// resolve this item. Otherwise this report's own map context is used.
				return RenderingContext.IsSubreport && RenderingContext.RootReportRenderingContext.DocumentMapContext?.ResolveNode(this) != null ?
					RenderingContext.RootReportRenderingContext.DocumentMapContext.FindNode(this) :
					RenderingContext.DocumentMapContext.FindNode(this);
			}

			return DocumentMapNode.Empty;
		}

		/// <summary>
		/// Only items with a label, or text boxes whose style heading level is above zero, get a
		/// map node. The heading check builds a style object through Style.
		/// </summary>
		private bool WillAffectDocumentMap()
			=> !ReportItemDefinition.Label.IsNullOrEmpty() || (this is ITextBox && Style.HeadingLevel > 0);

		#endregion

		#region IDataScope

		/// <summary>
		/// With no data scope there are no parents, and an empty array is returned rather than
		/// null.
		/// </summary>
		IDataScope[] IDataScope.Parents => DataScope == null ? new IDataScope[0] : DataScope.Parents;

		#endregion IDataScope

		#region IExpressionEvaluatorService

		/// <summary>
		/// The expression is compiled and run with this item as the context, so Me, DocumentMap and
		/// Name resolve through OnGetValue before data values do.
		/// </summary>
		object IExpressionEvaluatorService.Evaluate(GrapeCity.Enterprise.Data.Expressions.ExpressionInfo expression) =>
			Eval.Compile(expression, null).Invoke(Eval.CreateContext(this)).ToObject();

		bool IExpressionEvaluatorService.IsValid(GrapeCity.Enterprise.Data.Expressions.ExpressionInfo expression) =>
			expression.IsValid();

		#endregion IExpressionEvaluatorService

		#region IDataScopeInternal

		/// <summary>
		/// Scope and DataContent have null-scope fallbacks. GetFieldValue and GetRegion forward
		/// directly and need a non-null scope.
		/// </summary>
		DataTree<object>.Scope IDataScopeInternal.Scope => DataScope == null ? DataTree<object>.Scope.Null : DataScope.Scope;
		GrapeCity.Enterprise.Data.DataEngine.Definitions.Content IDataScopeInternal.DataContent => DataScope == null ? GrapeCity.Enterprise.Data.DataEngine.Definitions.Content.Empty : DataScope.DataContent;
		object IDataScopeInternal.GetFieldValue(int index) => DataScope.GetFieldValue(index);
		/// <summary>
		/// Returns this item, not the scope's context, so name lookups pass through OnGetValue
		/// first.
		/// </summary>
		IEvaluationContext IDataScopeInternal.EvaluationContext => this;
		IDataScopeInternal IDataScopeInternal.GetRegion(string name) => DataScope.GetRegion(name);

		#endregion IDataScopeInternal

		/// <inheritdoc cref="IDataScope" />
		int IDataScope.Id => DataScope != null ? DataScope.Id : -1;

		#region IExpressionContext

		/// <summary>
		/// Culture, Invoke and Fork all forward to the data scope's evaluation context and need a
		/// non-null scope.
		/// </summary>
		System.Globalization.CultureInfo IExpressionContext.Culture => ((IExpressionContext)DataScope.EvaluationContext).Culture;

		/// <summary>
		/// A name that OnGetValue cannot resolve yields null.
		/// </summary>
		object GrapeCity.Enterprise.Data.Expressions.Evaluation.IDynamicObject.GetValue(string name)
			=> OnGetValue(name, out var value) ? value : null;

		/// <inheritdoc />
		protected virtual bool OnGetValue(string name, out object value)
		{
			// Order matters here. Me and DocumentMap take precedence over data values, while Name
			// applies only when the data scope yields null for it, so a scope value called Name
			// shadows the item's name.
			if (string.Equals(name, "Me", StringComparison.OrdinalIgnoreCase))
			{
				value = this;
				return true;
			}

			if (string.Equals(name, "DocumentMap", StringComparison.OrdinalIgnoreCase))
			{
				// Path, label and level come from ResolveNode, so an item that does not affect the
				// document map gets the empty node's values.
				value = new DocumentMapProperties
				{
					Path = (this as ITocEntry)?.Path ?? string.Empty,
					Label = (this as ITocEntry)?.Label ?? string.Empty,
					Level = (this as ITocEntry)?.Level ?? default
				};
				return true;
			}

			// A null scope or a null value falls through to the remaining checks.
			var dataValue = DataScope?.EvaluationContext.GetValue(name);
			if (dataValue != null)
			{
				value = dataValue;
				return true;
			}

			if (string.Equals(name, "Name", StringComparison.OrdinalIgnoreCase))
			{
				value = Name;
				return true;
			}

			value = null;
			return false;
		}

		object GrapeCity.Enterprise.Data.Expressions.Evaluation.IDynamicObject.Invoke(string name, object[] args)
			=> ((GrapeCity.Enterprise.Data.Expressions.Evaluation.IDynamicObject)DataScope.EvaluationContext).Invoke(name, args);

		IEvaluationContext IEvaluationContext.Fork(RenderingContext renderingContext) => DataScope.EvaluationContext.Fork(renderingContext);
		#endregion IExpressionContext

		///<inheritdoc />
		public override bool Equals(object obj)
		{
			// Items are equal when their keys match, meaning the same scope id, item name and
			// report internal name. Any object that is not an IReportItemRender is unequal.
			var reportItem = obj as IReportItemRender;
			if (reportItem == null)
				return false;
			return Equals(this.ReportItemKey, reportItem.ReportItemKey);
		}

		///<inheritdoc />
		public override int GetHashCode()
		{
			// The hash uses the same key as Equals, so equal items hash alike in dictionaries and
			// sets.
			return this.ReportItemKey.GetHashCode();
		}

		///<inheritdoc />
		public bool IsStatic => this.Program.IsStatic && (this.Program.Style ?? RenderingContext.GetProgram(ReportItemDefinition.Style, this, ExpressionEvaluator)).IsStatic;

		ReportItemKey IReportItemRenderInfo.Key => this.ReportItemKey;

		/// <summary>
		/// Render-time expressions are reported exactly when the program requires rendering
		/// services.
		/// </summary>
		bool IReportItemRenderInfo.HasRenderTimeExpressions => this.RequiresRenderingServices;
	}
}
