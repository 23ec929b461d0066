/*
 * Wraps a custom report item that is also a fixed-size data region. It keeps the base wrapper's
 * scope, program, key and equality handling, but hides the forwarding members with "new" and sends
 * them to the same object viewed as IDataRegion. It also adds the data-region and fixed-size
 * members. Because these are hiding members, not overrides, the version that runs depends on the
 * reference's static type. Both versions reach the same wrapped object, since the constructor
 * casts reportItem itself.
 */
using DataElementOutput = GrapeCity.ActiveReports.Extensibility.Rendering.Components.DataElementOutput;
using System;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Layout;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal class FixedSizeDataRegion : CustomReportItemWrapper, IFixedSizeItem, IDataRegion
	{
		/// <summary>
		/// Same instance as OriginalReportItem, held as IFixedSizeItem for the FixedWidth and
		/// FixedHeight members.
		/// </summary>
		private readonly IFixedSizeItem _fixedSizeItem;
		private readonly IDataRegion _dataRegion;

		public new object GetService(Type serviceType)
		{
			return _dataRegion.GetService(serviceType);
		}
		public new IEnumerable<IRenderComponent> RenderComponents => _dataRegion.RenderComponents;
		public new string Label => _dataRegion.Label;
		public new string Name => _dataRegion.Name;
		public new string DataElementName => _dataRegion.DataElementName;
		public new DataElementOutput DataElementOutput => _dataRegion.DataElementOutput;
		public new Length Top => _dataRegion.Top;
		public new Length Left => _dataRegion.Left;
		public new Length Width => _dataRegion.Width;
		public new Length Height => _dataRegion.Height;
		public new string Bookmark => _dataRegion.Bookmark;
		public new string ToolTip => _dataRegion.ToolTip;
		public new int ZIndex => _dataRegion.ZIndex;
		public new IStyle Style => _dataRegion.Style;
		public new bool Hidden => _dataRegion.Hidden;
		public new IAction Action => _dataRegion.Action;
		public new string ToggleItem => _dataRegion.ToggleItem;
		public new void Initialize(IDataScope dataScope, IPropertyBag exprHost)
		{
			_dataRegion.Initialize(dataScope, exprHost);
		}
		public new ChangeResult OnClick(IReportItem item, int absX, int absY, string reportName, MouseButton clicked)
		{
			return _dataRegion.OnClick(item, absX, absY, reportName, clicked);
		}

		public new bool IsDynamicallyHidden => _dataRegion.IsDynamicallyHidden;
		public new string StyleName => _dataRegion.StyleName;
		public new TargetDeviceKind TargetDevice => _dataRegion.TargetDevice;
		public new bool KeepTogether => _dataRegion.KeepTogether;
		/// <summary>
		/// Members from here to NoRowsTextBox have no base-class counterpart and forward only
		/// through _dataRegion.
		/// </summary>
		public string OverflowName => _dataRegion.OverflowName;
		public bool NewSection => _dataRegion.NewSection;
		public bool PageBreakAtStart => _dataRegion.PageBreakAtStart;
		public bool PageBreakAtEnd => _dataRegion.PageBreakAtEnd;
		public EndSection EndSection => _dataRegion.EndSection;
		public string DataSetName => _dataRegion.DataSetName;
		public string NoRowsMessage => _dataRegion.NoRowsMessage;
		public bool NoRows => _dataRegion.NoRows;
		public ITextBox NoRowsTextBox => _dataRegion.NoRowsTextBox;
		/// <summary>
		/// Sizes come from the wrapped item, not from a model definition as in DataRegionBase2.
		/// </summary>
		public Length FixedHeight => _fixedSizeItem.FixedHeight;
		public Length FixedWidth => _fixedSizeItem.FixedWidth;

		/// <summary>
		/// reportItem must implement both IFixedSizeItem and IDataRegion; either cast below throws
		/// InvalidCastException otherwise.
		/// </summary>
		public FixedSizeDataRegion(ICustomReportItem reportItem, IReportRenderingContext renderingContext, ReportItem reportItemDefinition, IDataScopeInternal dataScope, IReportItemProgram<ReportItem> program): base(reportItem, renderingContext, reportItemDefinition, dataScope, program)
		{
			// Both FixedSizeItem and DataRegion are the same instance.

			_fixedSizeItem = (IFixedSizeItem)reportItem;
			_dataRegion = (IDataRegion)reportItem;
		}
	}
}
