/*
 * Provides a generic base renderer that wraps a compiled report item program and an optional data
 * scope, and exposes the item's layout, style, visibility, actions and document map data to the
 * rendering engine. Most properties read either the item definition, reached through the program,
 * or delegates on the program that are invoked with the data scope or with the renderer itself.
 * The renderer also serves as its own data scope and expression context. Scope queries forward to
 * the wrapped scope, with fixed fallbacks for some of them when it is null, and expressions are
 * compiled against the renderer so that "Me" and "DocumentMap" resolve locally. Identity and
 * equality rest on a key built from the scope id, the item name and the report's internal name.
 */
using System;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Expressions.Remote.GlobalDataTypes;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;
using GrapeCity.Enterprise.Data.DataEngine;
using GrapeCity.Enterprise.Data.DataEngine.Definitions;
using GrapeCity.Enterprise.Data.DataEngine.ExpressionEvaluation;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
using RdlDataElementOutput = GrapeCity.ActiveReports.PageReportModel.DataElementOutput;
using DataElementOutput = GrapeCity.ActiveReports.Extensibility.Rendering.Components.DataElementOutput;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	using ReportItem = GrapeCity.ActiveReports.PageReportModel.ReportItem;
	internal abstract class ReportItemRenderer<TReportItem, TProgram> : RenderComponentBase, IReportItemRenderInfo, IReportItedalteVik, IReportItem, IRenderComponent, IServiceProvider, IDocumentMapItem, ITocAnchoredItem, IContentRange, IToggleReceiver, IDocumentMapEntry, IDataScopeInternal, IDataScope, IExpressionEvaluatorService, IEvaluationContext, IExpressionContext, IDynamicObject, IStaticable
		where TReportItem : ReportItem
		where TProgram : class, IReportItemProgram<TReportItem>
	{
		/// <summary>
		/// The program is required; dataScope may be null, and several members then fall back to
		/// constants or to the rendering context's constant evaluator.
		/// </summary>
		protected ReportItemRenderer(TProgram program, IDataScopeInternal dataScope)
		{
			if (program == null)
			{
				throw new ArgumentNullException("program");
			}
			Program = program;
			DataScope = dataScope;
		}
		public ReportItemKey ReportItemKey {
			get {
				// A null scope gives id -1, the same value IDataScope.Id reports, so items outside
				// any scope are told apart only by name and report; Equals and GetHashCode both
				// rely on this key.
				return new ReportItemKey((DataScope != null) ? DataScope.Id : -1, ReportItemDefinition.Name, RenderingContext.ReportInternalName);
			}
		}
		public TProgram Program { get; private set; }

		public virtual bool RequiresRenderingServices {
			get {
				return Program.RequiresRenderingServices;
			}
		}

		IReportItemProgram<ReportItem> IReportItedalteVik.Program {
			get {
				return (IReportItemProgram<ReportItem>)Program;
			}
		}

		public IReport ParentReport {
			get {
				return RenderingContext.Report;
			}
		}
		IReportItem IContentRange.Owner {
			get {
				return this;
			}
		}

		string ITocAnchoredItem.Anchor {
			get {
				return DocumentMapPosition.Bookmark;
			}
		}
		public override object GetService(Type serviceType)
		{
			// Evaluator requests are answered with the scope-aware evaluator (the data scope, or
			// the constant evaluator when there is none); every other service type is passed to
			// the rendering context.
			if (serviceType == typeof(IExpressionEvaluatorService))
			{
				return ExpressionEvaluator;
			}
			return RenderingContext.GetService(serviceType);
		}

		public virtual bool Hidden {
			get {
				Visibility visibility = ReportItemDefinition.Visibility;
				if (visibility == null)
				{
					return false;
				}
				// With a toggle item, the Hidden expression is evaluated directly (a null result
				// counts as not hidden) and the toggle states decide; without one, the program's
				// Hidden delegate decides alone.
				if (!string.IsNullOrEmpty(visibility.ToggleItem))
				{
					bool toggledHidden = ((bool?)ExpressionEvaluator.Evaluate(visibility.Hidden)).GetValueOrDefault();
					return CheckToggledVisibility(toggledHidden);
				}
				return Program.Hidden.Invoke(DataScope);
			}
		}

		bool CheckToggledVisibility(bool toggledHidden)
		{
			// Each parent toggle that is not the null key flips the initial value when its state
			// has changed, and the first parent that leaves the item hidden returns true; for
			// example toggledHidden true with an unchanged parent hides the item, while a changed
			// parent moves on to the next.
			IList<ReportItemKey> parentToggles = this.RenderingContext.Interactivity.ToggleStates.GetParentToggles(this.ReportItemKey);
			if (parentToggles != null)
			{
				bool isHidden = false;
				foreach (ReportItemKey parent in parentToggles)
				{
					if (!parent.Equals(ReportItemKey.Null))
					{
						isHidden = (this.RenderingContext.Interactivity.ToggleStates.IsToggleStateChanged(parent) ? !toggledHidden : toggledHidden);
					}
					if (isHidden)
					{
						return true;
					}
				}
			}
			// When no parent hides the item, its own toggle item decides: an unchanged toggle
			// keeps the program's Hidden result and a changed one inverts it.
			if (!DataScopeExtensions2.IsToggleStateChanged(this.DataScope, this.RenderingContext, this.ReportItemDefinition, this.ReportItemDefinition.Visibility.ToggleItem))
			{
				return Program.Hidden.Invoke(DataScope);
			}
			return !this.Program.Hidden.Invoke(this.DataScope);
		}
		public virtual IAction Action {
			get {
				// Only text boxes and images carry actions; every other item, and one whose
				// program has no action, gets the shared empty action.
				if (this is ITextBox || this is IImage)
				{
					if (Program.Action == null)
					{
						return EmptyAction.Instance;
					}
					return Program.Action.Create(DataScope, null);
				}
				return EmptyAction.Instance;
			}
		}

		public string ToggleItem {
			get {
				return ReportItemDefinition.Visibility?.ToggleItem;
			}
		}

		public virtual ChangeResult OnClick(IReportItem toggleReportItem, int x, int y, string linkTarget, MouseButton mouseButton)
		{
			return ChangeResult.None;
		}
		public IDataScopeInternal DataScope { get; private set; }

		public IReportRenderingContext RenderingContext {
			get {
				return Program.RenderingContext;
			}
		}

		public TReportItem ReportItemDefinition {
			get {
				return Program.Definition;
			}
		}

		ReportItem IReportItedalteVik.ReportItemDefinition {
			get {
				return ReportItemDefinition;
			}
		}

		public virtual string Name {
			get {
				return ReportItemDefinition.Name;
			}
		}

		public virtual string DataElementName {
			get {
				// Falls back to the item name when no data element name is set.
				if (!string.IsNullOrEmpty(ReportItemDefinition.DataElementName))
				{
					return ReportItemDefinition.DataElementName;
				}
				return ReportItemDefinition.Name;
			}
		}

		public virtual DataElementOutput DataElementOutput {
			get {
				RdlDataElementOutput val = ReportItemDefinition.DataElementOutput;
				// The enum's default value is treated as unset and replaced by Output before
				// conversion.
				if (val == default(RdlDataElementOutput))
				{
					val = RdlDataElementOutput.Output;
				}
				return RenderTools.ConvertRdlDataElementOutput(val, ReportItemDefinition);
			}
		}
		public Length Top {
			get {
				Length top = ReportItemDefinition.Top;
				// Undefined positions read as zero, so an item without Top or Left is placed at
				// its container's origin.
				if (!top.IsUndefined)
				{
					return top;
				}
				return Length.Zero;
			}
		}

		public Length Left {
			get {
				Length left = ReportItemDefinition.Left;
				if (!left.IsUndefined)
				{
					return left;
				}
				return Length.Zero;
			}
		}

		public virtual Length Width {
			get {
				return Program.Width;
			}
		}

		public virtual Length Height {
			get {
				return Program.Height;
			}
		}

		public string Bookmark {
			get {
				return Program.Bookmark.Invoke(this);
			}
		}

		public string ToolTip {
			get {
				return Program.ToolTip.Invoke(this);
			}
		}

		public virtual string Label {
			get {
				return Program.Label.Invoke(this);
			}
		}
		public int ZIndex {
			get {
				return ReportItemDefinition.ZIndex;
			}
		}

		public virtual IStyle Style {
			get {
				Style style = ReportItemDefinition.Style;
				// A style program already on the program wins; otherwise one is built from the
				// definition's style using this renderer's evaluator, and IsStatic makes the same
				// choice. The style is created with the renderer as its data scope, so style
				// expressions can refer to it.
				StyleProgram program = Program.Style ?? RenderingContext.GetProgram(style, this, ExpressionEvaluator);
				return RenderingContext.CreateStyle(program, (IDataScopeInternal)this);
			}
		}
		protected IExpressionEvaluatorService ExpressionEvaluator {
			get {
				IExpressionEvaluatorService dataScope = DataScope;
				// Without a data scope, expressions go to the rendering context's constant
				// evaluator.
				return dataScope ?? RenderingContext.ConstEvaluator;
			}
		}
		/// <summary>
		/// Does nothing; all state comes from the constructor.
		/// </summary>
		public void Initialize(IDataScope dataScope, IPropertyBag properties)
		{
		}

		public override string ToString()
		{
			return $"{{{GetType().Name} Name:'{Name}'}}";
		}

		public bool IsDynamicallyHidden {
			get {
				return Program.IsDynamicallyHidden;
			}
		}

		public string StyleName {
			get {
				return (string)ReportItemDefinition.Style.StyleName;
			}
		}
		public TargetDeviceKind TargetDevice {
			get {
				return Program.TargetDevice;
			}
		}

		public virtual bool KeepTogether {
			get {
				return ReportItemDefinition.KeepTogether;
			}
		}

		string IDocumentMapEntry.Path {
			get {
				// Joins the node's level numbers, with the current report passed as the active
				// section.
				return TocTextBox.JoinLevelNumbers(DocumentMapPosition.Numerics, RetriveActiveSection);
			}
		}

		int IDocumentMapEntry.Level {
			get {
				return DocumentMapPosition.Levels.Length;
			}
		}

		string IDocumentMapEntry.Label {
			get {
				return DocumentMapPosition.Label;
			}
		}

		private DocumentMapNode DocumentMapPosition {
			get {
				// In a subreport, a node the root report's map resolves is taken from that root
				// map, so entries land in the main document map; otherwise the current context's
				// map is searched, and items that are not nodes get the empty node.
				if (IsDocumentMapNode)
				{
					if (RenderingContext.IsSubreport && RenderingContext.RootReportRenderingContext.DocumentMapContext?.ResolveNode(this) != null)
					{
						return RenderingContext.RootReportRenderingContext.DocumentMapContext.FindNode(this);
					}
					return RenderingContext.DocumentMapContext.FindNode(this);
				}
				return DocumentMapNode.Empty;
			}
		}

		private bool IsDocumentMapNode {
			get {
				// An item is a node when it has a label, or, for a text box without one, when its
				// style's heading level is above zero.
				if (ReportItemDefinition.Label.IsNullOrEmpty())
				{
					if (this is ITextBox)
					{
						return Style.HeadingLevel > 0;
					}
					return false;
				}
				return true;
			}
		}

		IDataScope[] IDataScope.Parents {
			get {
				if (DataScope == null)
				{
					return new IDataScope[0];
				}
				return DataScope.Parents;
			}
		}

		object IExpressionEvaluatorService.Evaluate(ExpressionInfo expr)
		{
			// Each call compiles the expression and runs it against a context built on this
			// renderer, so names resolve through GetValue below.
			return Eval.Compile(expr, (Eval.CompileContext)null)(Eval.CreateContext((IExpressionContext)this)).ToObject();
		}

		bool IExpressionEvaluatorService.IsValid(ExpressionInfo expr)
		{
			return expr.IsValid();
		}

		DataTree<object>.Scope IDataScopeInternal.Scope {
			get {
				if (DataScope == null)
				{
					return DataTree<object>.Scope.Null;
				}
				return DataScope.Scope;
			}
		}

		Content IDataScopeInternal.DataContent {
			get {
				if (DataScope == null)
				{
					return Content.Empty;
				}
				return DataScope.DataContent;
			}
		}

		object IDataScopeInternal.GetFieldValue(int fieldIndex)
		{
			// These members forward straight to the wrapped scope and so need one to be present.
			return DataScope.GetFieldValue(fieldIndex);
		}

		IEvaluationContext IDataScopeInternal.EvaluationContext {
			get {
				// The renderer is its own evaluation context, which lets expressions see Me and
				// DocumentMap.
				return this;
			}
		}

		IDataScopeInternal IDataScopeInternal.GetRegion(string orgId)
		{
			return DataScope.GetRegion(orgId);
		}

		int IDataScope.Id {
			get {
				if (DataScope == null)
				{
					return -1;
				}
				return DataScope.Id;
			}
		}
		System.Globalization.CultureInfo IExpressionContext.Culture {
			get {
				return DataScope.EvaluationContext.Culture;
			}
		}

		object IDynamicObject.GetValue(string propertyName)
		{
			// Names are compared case-insensitively; "Me" returns the renderer itself.
			if (string.Equals(propertyName, "Me", StringComparison.OrdinalIgnoreCase))
			{
				return this;
			}
			if (string.Equals(propertyName, "DocumentMap", StringComparison.OrdinalIgnoreCase))
			{
				// A snapshot of path, label and level, with null strings turned into empty ones.
				return new DocumentMapProperties
				{
					Path = (((IDocumentMapEntry)this).Path ?? string.Empty),
					Label = (((IDocumentMapEntry)this).Label ?? string.Empty),
					Level = ((IDocumentMapEntry)this).Level
				};
			}
			// Other names go to the scope's evaluation context; when there is no scope or it
			// yields null, a property of this renderer with that name is used.
			return DataScope?.EvaluationContext.GetValue(propertyName) ?? this.GetProperty(propertyName);
		}

		object IDynamicObject.Invoke(string functionName, object[] arguments)
		{
			return DataScope.EvaluationContext.Invoke(functionName, arguments);
		}

		IEvaluationContext IEvaluationContext.Fork(RenderingContext renderingContext)
		{
			return DataScope.EvaluationContext.Fork(renderingContext);
		}

		public override bool Equals(object obj)
		{
			// Any object exposing a report item key compares equal when the keys match, whatever
			// its renderer type.
			IReportItedalteVik item = obj as IReportItedalteVik;
			if (item == null)
			{
				return false;
			}
			return object.Equals(ReportItemKey, item.ReportItemKey);
		}

		public override int GetHashCode()
		{
			return ReportItemKey.GetHashCode();
		}

		public bool IsStatic {
			get {
				// Static only when both the program and its resolved style program are static.
				return Program.IsStatic && (Program.Style ?? RenderingContext.GetProgram(ReportItemDefinition.Style, this, ExpressionEvaluator)).IsStatic;
			}
		}

		ReportItemKey IReportItemRenderInfo.Key {
			get {
				return ReportItemKey;
			}
		}

		bool IReportItemRenderInfo.HasRenderTimeExpressions {
			get {
				// Render-time expressions are reported whenever rendering services are required.
				return RequiresRenderingServices;
			}
		}

		private IReport RetriveActiveSection()
		{
			// The active section for document map paths is always the current report.
			return RenderingContext.Report;
		}
	}
}
