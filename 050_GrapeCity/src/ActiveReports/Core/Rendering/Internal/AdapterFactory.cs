/*
 * ValueConverter turns loosely typed expression results into typed values, using a caller-supplied
 * default or null for missing and error values. CustomReportItemAdapter wraps an ICustomReportItem
 * and forwards every rendering and interaction member to it. Beside the wrapped item it holds the
 * report item definition, data scope, program and rendering context; these feed only ReportItemKey
 * and RequiresRenderingServices. FixedSizeDataRegionAdapter adds fixed-size and data-region
 * members by reading them from the same wrapped item through two typed references.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
using GrapeCity.ActiveReports.Layout;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;
using GrapeCity.ActiveReports.Rendering.RenderingTree;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	using CustomData = GrapeCity.ActiveReports.Extensibility.Rendering.CustomData;
	using DataElementOutput = GrapeCity.ActiveReports.Extensibility.Rendering.Components.DataElementOutput;
	internal static class ValueConverter
	{
		/// <summary>
		/// Returns defval for null, DBNull and VariantError, so callers never see a conversion
		/// exception for missing or failed expression values. Values already of type T, or any
		/// value when T is object, are returned unchanged.
		/// </summary>
		public static T ChangeType<T>(object value, T defval)
		{
			if (value == null || Equals(value, DBNull.Value) || value is VariantError)
				return defval;
			var type = typeof(T);
			if (type == typeof(object))
				return (T)value;
			if (value.GetType() == type)
				return (T)value;
			var s = value as string;
			// A string is parsed by enum member name, while any other value is treated as the
			// numeric underlying value; for example, a boxed int 2 becomes the member whose value
			// is 2.
			if (type.IsEnum)
				return s == null ? (T)Enum.ToObject(type, value) : (T)Enum.Parse(type, s);
			// A string becomes a Length through the explicit conversion that Length defines from
			// string.
			if (s != null && type == typeof(Length))
				return (T)(object)(Length)s;
			if (s != null && !(value is IConvertible))
				return (T)TypeDescriptor.GetConverter(type).ConvertFromString(s);
			// Non-string values are formatted with the invariant culture, so 1.5 becomes "1.5"
			// whatever the thread culture is.
			if (type == typeof(string))
				return (T)(object)Convert.ToString(value, CultureInfo.InvariantCulture);
			// All remaining conversions also use the invariant culture; failures here throw and
			// are not replaced by defval.
			return (T)Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
		}
		/// <summary>
		/// Collapses DBNull and VariantError to null and passes every other value through
		/// untouched.
		/// </summary>
		public static object ConvertToObject(object value)
		{
			if (value == null || Equals(value, DBNull.Value) || value is VariantError)
				return null;
			return value;
		}
		/// <summary>
		/// Missing values (null or DBNull) map to false, while a VariantError maps to null. Other
		/// values go through Convert, so an int 0 gives false and 5 gives true. Only
		/// InvalidCastException becomes null; any other exception from the conversion propagates.
		/// </summary>
		public static bool? ConvertToNullableBool(object value)
		{
			bool result;
			if (value == null || Equals(value, DBNull.Value))
				return new bool?(false);
			if (value is bool)
			{
				result = (bool)value;
				return new bool?(result);
			}
			else if (value is VariantError)
				return null;
			try
			{
				return (bool)Convert.ChangeType(value, typeof(bool), CultureInfo.InvariantCulture);
			}
			catch (InvalidCastException)
			{
				return null;
			}
		}
	}
	/// <summary>
	/// Every IReportItem and ICustomReportItem member forwards to OriginalReportItem, so the
	/// adapter behaves like the wrapped item while also carrying the engine-side context.
	/// </summary>
	internal class CustomReportItemAdapter : IReportItemRender, IReportItem, IRenderComponent, IServiceProvider, IDocumentMapItem, ICustomReportItem, IInteractiveItem, ICustomReportItemAdapter
	{
		private ICustomReportItem _originalReportItem;
		private IDataScopeInternal _dataScope;
		private IReportItemProgram<PageReportModel.ReportItem> _program;
		private PageReportModel.ReportItem _reportItemDefinition;
		private IReportRenderingContext _renderingContext;
		public object GetService(Type serviceType)
		{
			return OriginalReportItem.GetService(serviceType);
		}
		public IEnumerable<IRenderComponent> RenderComponents { get { return (OriginalReportItem.RenderComponents); } }
		public string Label { get { return (OriginalReportItem.Label); } }
		public string Name { get { return (OriginalReportItem.Name); } }
		public string DataElementName { get { return (OriginalReportItem.DataElementName); } }
		public DataElementOutput DataElementOutput { get { return (OriginalReportItem.DataElementOutput); } }
		public Length Top { get { return (OriginalReportItem.Top); } }
		public Length Left { get { return (OriginalReportItem.Left); } }
		public Length Width { get { return (OriginalReportItem.Width); } }
		public Length Height { get { return (OriginalReportItem.Height); } }
		public string Bookmark { get { return (OriginalReportItem.Bookmark); } }
		public string ToolTip { get { return (OriginalReportItem.ToolTip); } }
		public int ZIndex { get { return (OriginalReportItem.ZIndex); } }
		public IStyle Style { get { return (OriginalReportItem.Style); } }
		public bool Hidden { get { return (OriginalReportItem.Hidden); } }
		public IAction Action { get { return (OriginalReportItem.Action); } }
		public string ToggleItem { get { return (OriginalReportItem.ToggleItem); } }
		public void Initialize(IDataScope dataContext, IPropertyBag properties)
		{
			OriginalReportItem.Initialize(dataContext, properties);
		}
		public ChangeResult OnClick(IReportItem reportItem, int xPosition, int yPosition, string imageMapId, MouseButton button)
		{
			return (OriginalReportItem.OnClick(reportItem, xPosition, yPosition, imageMapId, button));
		}
		public bool IsDynamicallyHidden { get { return (OriginalReportItem.IsDynamicallyHidden); } }
		public string StyleName { get { return (OriginalReportItem.StyleName); } }
		public TargetDeviceKind TargetDevice { get { return (OriginalReportItem.TargetDevice); } }
		public bool KeepTogether { get { return (OriginalReportItem.KeepTogether); } }
		public ICustomReportItem OriginalReportItem
		{
			get
			{
				return _originalReportItem;
			}
			private set
			{
				_originalReportItem = value;
			}
		}
		/// <summary>
		/// Hashing and equality both go through the wrapped item. As a result, two adapters over
		/// the same item are equal, and an adapter also equals the bare item it wraps.
		/// </summary>
		public override int GetHashCode()
		{
			return OriginalReportItem.GetHashCode();
		}
		public override bool Equals(object obj)
		{
			var item = obj as CustomReportItemAdapter;
			if (item != null)
				return OriginalReportItem.Equals(item.OriginalReportItem);
			return OriginalReportItem.Equals(obj);
		}
		/// <summary>
		/// No argument is checked. ReportItemKey later dereferences rdlItem and
		/// reportRenderingContext, so those must be non-null; newContext may be null.
		/// </summary>
		public CustomReportItemAdapter(ICustomReportItem reportItem, IReportRenderingContext reportRenderingContext, PageReportModel.ReportItem rdlItem, IDataScopeInternal newContext, IReportItemProgram<PageReportModel.ReportItem> program)
		{
			OriginalReportItem = reportItem;
			DataScope = newContext;
			Program = program;
			RenderingContext = reportRenderingContext;
			ReportItemDefinition = rdlItem;
		}
		public IDataScopeInternal DataScope
		{
			get
			{
				return _dataScope;
			}
			private set
			{
				_dataScope = value;
			}
		}
		public IReportItemProgram<PageReportModel.ReportItem> Program
		{
			get
			{
				return _program;
			}
			private set
			{
				_program = value;
			}
		}
		public PageReportModel.ReportItem ReportItemDefinition
		{
			get
			{
				return _reportItemDefinition;
			}
			private set
			{
				_reportItemDefinition = value;
			}
		}
		public IReportRenderingContext RenderingContext
		{
			get
			{
				return _renderingContext;
			}
			private set
			{
				_renderingContext = value;
			}
		}
		/// <summary>
		/// The data scope id is -1 when there is no scope. For example, an item named "Chart1" with
		/// no scope keys as (-1, "Chart1", the report internal name).
		/// </summary>
		public ReportItemKey ReportItemKey
		{
			get
			{
				return new ReportItemKey((DataScope != null) ? DataScope.Id : -1, ReportItemDefinition.Name, RenderingContext.ReportInternalName);
			}
		}
		public bool RequiresRenderingServices
		{
			get
			{
				return Program.RequiresRenderingServices;
			}
		}
		/// <summary>
		/// Returns the wrapped item, not this adapter.
		/// </summary>
		public IReportItem RenderItem { get { return (OriginalReportItem); } }
		public CustomData CustomData { get { return (OriginalReportItem.CustomData); } }
		public string DataElementValue { get { return (OriginalReportItem.DataElementValue); } }
	}
	internal class FixedSizeDataRegionAdapter : CustomReportItemAdapter, IFixedSizeItem, IDataRegion, IOverflowItem, IReportItem, IRenderComponent, IServiceProvider, IDocumentMapItem, ISectionRegion, IPageRegion
	{
		private readonly IFixedSizeItem _fixedSizeItem;
		private readonly IDataRegion _dataRegion;
		public string OverflowName { get { return (_dataRegion.OverflowName); } }
		public bool NewSection { get { return (_dataRegion.NewSection); } }
		public bool PageBreakAtStart { get { return (_dataRegion.PageBreakAtStart); } }
		public bool PageBreakAtEnd { get { return (_dataRegion.PageBreakAtEnd); } }
		public EndSection EndSection { get { return (_dataRegion.EndSection); } }
		public string DataSetName { get { return (_dataRegion.DataSetName); } }
		public string NoRowsMessage { get { return (_dataRegion.NoRowsMessage); } }
		public bool NoRows { get { return (_dataRegion.NoRows); } }
		public ITextBox NoRowsTextBox { get { return (_dataRegion.NoRowsTextBox); } }
		public FixedSizeDataRegionAdapter(ICustomReportItem reportItem, IReportRenderingContext reportRenderingContext, PageReportModel.ReportItem rdlItem, IDataScopeInternal newContext, IReportItemProgram<PageReportModel.ReportItem> program) : base(reportItem, reportRenderingContext, rdlItem, newContext, program)
		{
			// Both casts run at construction, so a wrapped item lacking IFixedSizeItem or
			// IDataRegion throws InvalidCastException here rather than on first property access.
			_fixedSizeItem = (IFixedSizeItem)reportItem;
			_dataRegion = (IDataRegion)reportItem;
		}
		public Length FixedHeight { get { return (_fixedSizeItem.FixedHeight); } }
		public Length FixedWidth { get { return (_fixedSizeItem.FixedWidth); } }
	}
}
