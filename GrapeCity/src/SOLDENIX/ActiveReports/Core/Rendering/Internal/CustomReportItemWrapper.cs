/*
 * Lets a custom report item be handled like the engine's own report items. Every IReportItem and
 * ICustomReportItem member forwards to the wrapped item, while the wrapper itself holds the data
 * scope, program, definition and rendering context given at construction. Equality and hashing
 * also defer to the wrapped item, so a wrapper and the item it wraps compare equal from the
 * wrapper's side. ReportItemKey and RequiresRenderingServices come from the wrapper's own state
 * rather than the wrapped item.
 */
using DataElementOutput = GrapeCity.ActiveReports.Extensibility.Rendering.Components.DataElementOutput;
using System;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	using CustomData = GrapeCity.ActiveReports.Extensibility.Rendering.CustomData;
	internal class CustomReportItemWrapper : IReportItedalteVik, IReportItem, ICustomReportItem, ICustomReportItemAdapter
	{
		/// <summary>
		/// The wrapped item, assigned only in the constructor and the target of all forwarding
		/// members.
		/// </summary>
		private ICustomReportItem _originalReportItem;
		private IReportRenderingContext _renderingContext;
		private IDataScopeInternal _dataScope;
		private IReportItemProgram<ReportItem> _program;
		private ReportItem _reportItemDefinition;
		
		public object GetService(Type serviceType)
		{
			return OriginalReportItem.GetService(serviceType);
		}
		public IEnumerable<IRenderComponent> RenderComponents => OriginalReportItem.RenderComponents;
		public string Label => OriginalReportItem.Label;
		public string Name => OriginalReportItem.Name;
		public string DataElementName => OriginalReportItem.DataElementName;
		public DataElementOutput DataElementOutput => OriginalReportItem.DataElementOutput;
		public Length Top => OriginalReportItem.Top;
		public Length Left => OriginalReportItem.Left;
		public Length Width => OriginalReportItem.Width;
		public Length Height => OriginalReportItem.Height;
		public string Bookmark => OriginalReportItem.Bookmark;
		public string ToolTip => OriginalReportItem.ToolTip;
		public int ZIndex => OriginalReportItem.ZIndex;
		public IStyle Style => OriginalReportItem.Style;
		public bool Hidden => OriginalReportItem.Hidden;
		public IAction Action => OriginalReportItem.Action;
		public string ToggleItem => OriginalReportItem.ToggleItem;
		public void Initialize(IDataScope dataScope, IPropertyBag exprHost)
		{
			OriginalReportItem.Initialize(dataScope, exprHost);
		}
		public ChangeResult OnClick(IReportItem item, int absX, int absY, string reportName, MouseButton clicked)
		{
			return OriginalReportItem.OnClick(item, absX, absY, reportName, clicked);
		}

		public bool IsDynamicallyHidden => OriginalReportItem.IsDynamicallyHidden;
		public string StyleName => OriginalReportItem.StyleName;
		public TargetDeviceKind TargetDevice => OriginalReportItem.TargetDevice;
		public bool KeepTogether => OriginalReportItem.KeepTogether;
		public ICustomReportItem OriginalReportItem
		{
			get { return _originalReportItem; }
			private set { _originalReportItem = value; }
		}

		/// <summary>
		/// Hashes the wrapped item so that the hash agrees with Equals below.
		/// </summary>
		public override int GetHashCode()
		{
			return OriginalReportItem.GetHashCode();
		}

		/// <summary>
		/// A wrapper argument is unwrapped so two wrappers compare their wrapped items. Any other
		/// object is compared directly with the wrapped item, so wrapper.Equals(original) holds
		/// when original equals itself. The reverse call depends on the wrapped item's own Equals.
		/// </summary>
		public override bool Equals(object obj)
		{
			var item = obj as CustomReportItemWrapper;
			if (item != null)
				return OriginalReportItem.Equals(item.OriginalReportItem);
			return OriginalReportItem.Equals(obj);
		}

		public CustomReportItemWrapper(ICustomReportItem reportItem, IReportRenderingContext renderingContext, ReportItem reportItemDefinition, IDataScopeInternal dataScope, IReportItemProgram<ReportItem> program)
		{
			OriginalReportItem = reportItem;
			DataScope = dataScope;
			Program = program;
			RenderingContext = renderingContext;
			ReportItemDefinition = reportItemDefinition;
		}


		public IDataScopeInternal DataScope
		{
			get { return _dataScope; }
			private set { _dataScope = value; }
		}

		public IReportItemProgram<ReportItem> Program
		{
			get { return _program; }
			private set { _program = value; }
		}

		public ReportItem ReportItemDefinition
		{
			get { return _reportItemDefinition; }
			private set { _reportItemDefinition = value; }
		}

		public IReportRenderingContext RenderingContext
		{
			get { return _renderingContext; }
			private set { _renderingContext = value; }
		}

		/// <summary>
		/// The key combines the data scope Id, with -1 used when DataScope is null, the
		/// definition's Name rather than the wrapped item's Name, and the rendering context's
		/// report internal name.
		/// </summary>
		public ReportItemKey ReportItemKey => new ReportItemKey(DataScope?.Id ?? -1, ReportItemDefinition.Name, RenderingContext.ReportInternalName);
		/// <summary>
		/// Taken from the program, not from the wrapped item.
		/// </summary>
		public bool RequiresRenderingServices => Program.RequiresRenderingServices;
		/// <summary>
		/// Hands back the wrapped item itself, not this wrapper.
		/// </summary>
		public IReportItem RenderItem => OriginalReportItem;
		public CustomData CustomData => OriginalReportItem.CustomData;
		public string DataElementValue => OriginalReportItem.DataElementValue;
	}
}
