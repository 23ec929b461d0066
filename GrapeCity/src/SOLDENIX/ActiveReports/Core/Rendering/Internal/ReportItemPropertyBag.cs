/*
 * Exposes a report item definition's properties to rendering as a bag keyed by name. The
 * constructor fills a dictionary with plain values, unevaluated expressions and deferred
 * delegates. GetValue resolves each entry on read: it evaluates expressions in the data scope,
 * invokes DynamicValueFunc entries, and creates Style on first request, then stores it.
 * GetPropertyContent returns the stored entry untouched. Custom report item properties are
 * evaluated once at construction when the program supplies a function for them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using GrapeCity.ActiveReports.Core.Rendering.Tools;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal;

internal sealed class ReportItemPropertyBag : GrapeCity.ActiveReports.Extensibility.Rendering.IPropertyBag
{
	/// <summary>
	/// Marks entries that GetValue recomputes on each read instead of returning as stored.
	/// </summary>
	private delegate object DynamicValueFunc();

	private readonly ReportItem _reportItem;

	private readonly IReportRenderingContext _renderingContext;

	private readonly IDataScopeInternal _dataScope;

	/// <summary>
	/// Case-sensitive HybridDictionary. Add throws on a duplicate key, so every name added in
	/// Initialize, custom property names included, must be distinct.
	/// </summary>
	private readonly IDictionary _properties;

	private IStyle _style;

	/// <summary>
	/// Built on first use from the definition's style. The cast throws InvalidCastException unless
	/// the rendering context is a RenderingContext2.
	/// </summary>
	private IStyle ItemStyle
	{
		get
		{
			if (_style == null)
			{
				ServiceContainer serviceProvider = new ServiceContainer((RenderingContext2)_renderingContext);
				_style = _renderingContext.CreateStyle(_reportItem.Style, serviceProvider);
			}
			return _style;
		}
	}

	/// <summary>
	/// The data scope serves as the evaluator, so expressions resolve against its current data.
	/// </summary>
	private GrapeCity.ActiveReports.Core.Rendering.IExpressionEvaluatorService ExpressionEvaluator => _dataScope;

	/// <summary>
	/// Names are read from the live dictionary, so Style appears only after GetValue has requested
	/// it once.
	/// </summary>
	public IEnumerable<string> PropertyNames
	{
		get
		{
			foreach (object key in _properties.Keys)
			{
				yield return (string)key;
			}
		}
	}

	/// <summary>
	/// program is used only by the HiddenFunc closure and for custom property values.
	/// </summary>
	public ReportItemPropertyBag(ReportItem reportItemDefinition, IReportRenderingContext renderingContext, IDataScopeInternal dataScope, IReportItemProgram<ReportItem> program)
	{
		if (reportItemDefinition == null)
		{
			throw new ArgumentNullException("reportItemDefinition");
		}
		if (renderingContext == null)
		{
			throw new ArgumentNullException("renderingContext");
		}
		if (dataScope == null)
		{
			throw new ArgumentNullException("dataScope");
		}
		_reportItem = reportItemDefinition;
		_renderingContext = renderingContext;
		_dataScope = dataScope;
		_properties = new HybridDictionary(31);
		Initialize(program);
	}

	private void Initialize(IReportItemProgram<ReportItem> program)
	{
		_properties.Add("Report", _renderingContext.Report);
		_properties.Add("ReportItemDefinition", _reportItem);
		if (_reportItem is DataRegion dataRegion)
		{
			_properties.Add("DataSetName", dataRegion.DataSetName);
			_properties.Add("PageBreakAtStart", dataRegion.PageBreakAtStart);
			_properties.Add("PageBreakAtEnd", dataRegion.PageBreakAtEnd);
			_properties.Add("NewPage", dataRegion.NewPage);
		}
		_properties.Add("KeepTogether", _reportItem.KeepTogether);
		// DataElementName falls back to Name when it is null or empty.
		if (string.IsNullOrEmpty(_reportItem.DataElementName))
		{
			_properties.Add("DataElementName", _reportItem.Name);
		}
		else
		{
			_properties.Add("DataElementName", _reportItem.DataElementName);
		}
		GrapeCity.ActiveReports.Extensibility.Rendering.Components.DataElementOutput value = RenderTools.ConvertRdlDataElementOutput(_reportItem.DataElementOutput, _reportItem);
		_properties.Add("DataElementOutput", value);
		_properties.Add("Left", _reportItem.Left);
		_properties.Add("Name", _reportItem.Name);
		_properties.Add("Top", _reportItem.Top);
		_properties.Add("Width", _reportItem.Width);
		_properties.Add("Height", _reportItem.Height);
		// Hidden stays an ExpressionInfo for GetValue to evaluate. With no Visibility it is the
		// empty-string expression.
		_properties.Add("Hidden", _reportItem.Visibility?.Hidden ?? ExpressionInfo.EmptyString);
		_properties.Add("ToggleItem", _reportItem.Visibility?.ToggleItem ?? string.Empty);
		_properties.Add("Bookmark", _reportItem.Bookmark);
		_properties.Add("ToolTip", _reportItem.ToolTip);
		_properties.Add("Label", _reportItem.Label);
		_properties.Add("ZIndex", _reportItem.ZIndex);
		// Wrapped as a DynamicValueFunc, so GetValue recomputes it on each read.
		_properties.Add("IsDynamicallyHidden", new DynamicValueFunc(IsDynamicallyHidden));
		_properties.Add("Target", RomUtils.GetTargetDevice(_reportItem));
		_properties.Add("StyleName", _reportItem.Style.Name);
		// Stored as a Func<bool>, not a DynamicValueFunc, so GetValue returns the delegate itself
		// and the caller must invoke it.
		Func<bool> value2 = () => IsHidden(program);
		_properties.Add("HiddenFunc", value2);
		if (_reportItem is CustomReportItem customReportItem)
		{
			_properties.Add("AccessibleDescription", customReportItem.AccessibleDescription);
			foreach (CustomPropertyDefinition customProperty in customReportItem.CustomProperties)
			{
				EvalFunc<object> valueFunc = null;
				// flag is null when program is not a CustomItemProgram or has no custom property
				// table, and false when it lacks this name. In both cases the definition's value
				// is stored instead.
				bool? flag = (program as CustomItemProgram)?.CustomProperties?.TryGetValue(customProperty.Name, out valueFunc);
				if (flag == true)
				{
					// Evaluated once now against this data scope and kept as a plain value.
					_properties.Add(customProperty.Name, valueFunc.Invoke(_dataScope));
				}
				else
				{
					_properties.Add(customProperty.Name, customProperty.Value);
				}
			}
		}
	}

	private bool IsHidden(IReportItemProgram<ReportItem> program)
	{
		Visibility visibility = _reportItem.Visibility;
		if (visibility == null)
		{
			return false;
		}
		// With a toggle item, a changed toggle state inverts the Hidden result: if Hidden is true
		// and the toggle has changed, the item is shown (false).
		if (!string.IsNullOrEmpty(visibility.ToggleItem))
		{
			if (!DataScopeExtensions2.IsToggleStateChanged(_dataScope, _renderingContext, _reportItem, visibility.ToggleItem))
			{
				return program.Hidden.Invoke(_dataScope);
			}
			return !program.Hidden.Invoke(_dataScope);
		}
		return program.Hidden.Invoke(_dataScope);
	}

	private object IsDynamicallyHidden()
	{
		// A constant Hidden expression gives false, as does a missing value or one that is not an
		// expression.
		ExpressionInfo expressionInfo = _properties["Hidden"] as ExpressionInfo;
		return expressionInfo != null && !expressionInfo.IsConstant;
	}

	public object GetValue(string propertyName)
	{
		// A missing key and a stored null both read as null here.
		object obj = _properties[propertyName];
		if (obj == null)
		{
			// Only Style is created on demand. Once stored, later calls return it from the
			// dictionary; any other missing name returns null.
			if (string.Compare("Style", propertyName, StringComparison.InvariantCulture) == 0)
			{
				_properties.Add("Style", ItemStyle);
				return ItemStyle;
			}
		}
		else
		{
			if (obj is ExpressionInfo expression)
			{
				// The expression is evaluated on every call; the result is not cached.
				return ExpressionEvaluator.Evaluate(expression);
			}
			if (obj is DynamicValueFunc dynamicValue)
			{
				return dynamicValue();
			}
		}
		return obj;
	}

	/// <summary>
	/// Returns the stored entry without evaluating expressions or invoking delegates. Style is null
	/// here until GetValue has created it.
	/// </summary>
	public object GetPropertyContent(string propertyName)
	{
		return _properties[propertyName];
	}
}
