/*
 * Exposes a report item's definition as a property bag that renderers read by name. The
 * constructor fills one dictionary with raw definition values, one value per custom property and
 * two delegates. GetValue resolves each entry when it is read: expressions are evaluated against
 * the data scope, and PropertyValueFunc entries are invoked. "Style" is not stored up front; it is
 * built and cached the first time it is requested.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using GrapeCity.ActiveReports.Core.Rendering.Tools;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;
using GrapeCity.Enterprise.Data.Expressions;
using IStyle = GrapeCity.ActiveReports.Extensibility.Rendering.Components.IStyle;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	/// <summary>
	/// Implements properties of rendering report items
	/// </summary>
	/// <exclude/>
	internal sealed class ReportItemPropertyBag : IPropertyBag
	{
		private readonly ReportItem _reportItemDefinition;
		private readonly IReportRenderingContext _renderingContext;
		private readonly IDataScopeInternal _dataScope;
		private readonly IDictionary _items;
		private IStyle? _renderingStyle;

		public ReportItemPropertyBag(ReportItem reportItemDefinition, IReportRenderingContext renderingContext,
			IDataScopeInternal dataScope, IReportItemProgram<ReportItem> program)
		{
			if (reportItemDefinition == null)
				throw new ArgumentNullException("reportItemDefinition");
			if (renderingContext == null)
				throw new ArgumentNullException("renderingContext");
			if (dataScope == null)
				throw new ArgumentNullException("dataScope");

			_reportItemDefinition = reportItemDefinition;
			_renderingContext = renderingContext;
			_dataScope = dataScope;
			// HybridDictionary.Add throws on a duplicate key, so a custom property whose name
			// matches a key added earlier makes construction fail.
			_items = new HybridDictionary(31);

			Initialize(program);
		}

		void Initialize(IReportItemProgram<ReportItem> program)
		{
			_items.Add("Report", _renderingContext.Report);
			_items.Add("ReportItemDefinition", _reportItemDefinition);

			if (_reportItemDefinition is DataRegion dataRegion)
			{
				_items.Add("DataSetName", dataRegion.DataSetName);
				_items.Add("PageBreakAtStart", dataRegion.PageBreakAtStart);
				_items.Add("PageBreakAtEnd", dataRegion.PageBreakAtEnd);
				_items.Add("NewPage", dataRegion.NewPage);
			}

			_items.Add("KeepTogether", _reportItemDefinition.KeepTogether);

			// An empty DataElementName falls back to Name; for example, an item named "Textbox1"
			// with no DataElementName reports "Textbox1".
			if (string.IsNullOrEmpty(_reportItemDefinition.DataElementName))
				_items.Add("DataElementName", _reportItemDefinition.Name);
			else
				_items.Add("DataElementName", _reportItemDefinition.DataElementName);

			var output = RenderTools.ConvertRdlDataElementOutput(_reportItemDefinition.DataElementOutput, _reportItemDefinition);
			_items.Add("DataElementOutput", output);

			_items.Add("Left", _reportItemDefinition.Left);
			_items.Add("Name", _reportItemDefinition.Name);
			_items.Add("Top", _reportItemDefinition.Top);
			_items.Add("Width", _reportItemDefinition.Width);

			_items.Add("Height", _reportItemDefinition.Height);
			// Without a Visibility, both keys are still added, with empty defaults, so later reads
			// of "Hidden" and "ToggleItem" always find an entry.
			_items.Add("Hidden", _reportItemDefinition.Visibility?.Hidden ?? ExpressionInfo.EmptyString);
			_items.Add("ToggleItem", _reportItemDefinition.Visibility?.ToggleItem ?? string.Empty);

			_items.Add("Bookmark", _reportItemDefinition.Bookmark);
			_items.Add("ToolTip", _reportItemDefinition.ToolTip);
			_items.Add("Label", _reportItemDefinition.Label);

			_items.Add("ZIndex", _reportItemDefinition.ZIndex);

			// Wrapping HasDynamicVisibility in a PropertyValueFunc makes GetValue recompute it on
			// every read.
			_items.Add("IsDynamicallyHidden", new PropertyValueFunc(HasDynamicVisibility));
			_items.Add("Target", RomUtils.GetTargetDevice(_reportItemDefinition));
			_items.Add("StyleName", _reportItemDefinition.Style.Name);

			// When a ToggleItem is set and its toggle state has changed in this scope, the
			// program's Hidden result is inverted. For example, Hidden evaluating to true with a
			// changed toggle yields false. In every other case the result is returned unchanged.
			Func<bool> hiddenFunc = () =>
			{
				var reportItemVisibility = _reportItemDefinition.Visibility;
				if (reportItemVisibility == null)
					return false;
				if (!string.IsNullOrEmpty(reportItemVisibility.ToggleItem))
				{
					if (!DataScopeExtensions.IsToggleStateChanged(_dataScope, _renderingContext,
						_reportItemDefinition, reportItemVisibility.ToggleItem))
					{
						return program.Hidden(_dataScope);
					}
					return !program.Hidden(_dataScope);
				}

				return program.Hidden(_dataScope);
			};
			// This is stored as a Func<bool> rather than a PropertyValueFunc, so GetValue returns
			// the delegate itself and the caller must invoke it.
			_items.Add("HiddenFunc", hiddenFunc);

			if (_reportItemDefinition is CustomReportItem customReportItem)
			{
				_items.Add("AccessibleDescription", customReportItem.AccessibleDescription);
				// A property the program has an evaluator for is evaluated once here against the
				// data scope; any other property keeps the definition's raw Value.
				foreach (var customPropDef in customReportItem.CustomProperties!)
				{
					if (((program as CustomReportItemProgram)?.CustomProperties?.TryGetValue(
						customPropDef.Name, out var exprEvaluator) ?? false))
						_items.Add(customPropDef.Name, exprEvaluator(_dataScope));
					else //Is unknown property
						_items.Add(customPropDef.Name, customPropDef.Value!);
				}
			}
		}

		private IStyle ReportItemRenderingStyle
		{
			get
			{
				// The style is created once and reused. The cast requires the context to be a
				// ReportRenderingContext, or it throws InvalidCastException.
				if (_renderingStyle == null)
				{
					var services = new ServiceContainer((ReportRenderingContext)_renderingContext);
					_renderingStyle = _renderingContext.CreateStyle(_reportItemDefinition.Style!, services);
				}
				return _renderingStyle;
			}
		}

		private IExpressionEvaluatorService ExpressionEvaluatorService
		{
			get { return _dataScope; }
		}

		private object HasDynamicVisibility()
		{
			// Visibility counts as dynamic only when the Hidden entry is a non-constant
			// expression, so its value can vary with the data.
			return _items["Hidden"] is ExpressionInfo visibilityHiddenExpression &&
				!visibilityHiddenExpression.IsConstant;
		}

		#region Implementation of IPropertyBag
		/// <summary>
		/// Gets all of the property names of the object the implements this interface
		/// </summary>
		public IEnumerable<string>? PropertyNames
		{
			get
			{
				foreach (string key in _items.Keys)
				{
					yield return key;
				}
			}
		}

		/// <summary>
		/// Gets the value of the property based on name.
		/// </summary>
		/// <param name="name">property name</param>
		/// <returns>The property value</returns>
		public object? GetValue(string name)
		{
			// The IDictionary indexer returns null for a missing key, so an unknown name and a
			// stored null both take this branch.
			var obj = _items[name];
			if (obj == null)
			{
				// After this first request, "Style" is found in the dictionary and returned
				// directly.
				if (string.Compare("Style", name, StringComparison.InvariantCulture) == 0)
				{
					_items.Add("Style", ReportItemRenderingStyle);
					return ReportItemRenderingStyle;
				}
				return null;
			}

			// Expressions are evaluated on each read, so results follow the data scope's current
			// state.
			if (obj is ExpressionInfo expr)
			{
				return ExpressionEvaluatorService.Evaluate(expr);
			}

			if (obj is PropertyValueFunc propertyValueFunc)
			{
				return propertyValueFunc();
			}
			return obj;
		}

		/// <summary>
		/// Returns the stored entry without evaluating it, such as an ExpressionInfo or a delegate,
		/// or null for an unknown name.
		/// </summary>
		public object GetPropertyContent(string name) => _items[name];
		#endregion

		private delegate object PropertyValueFunc();
	}
}
