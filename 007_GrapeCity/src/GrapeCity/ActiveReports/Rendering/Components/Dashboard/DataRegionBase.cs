using System;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Layout;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.RenderingTree.Tools;

namespace GrapeCity.ActiveReports.Rendering.Components.Dashboard
{
	using CustomData = GrapeCity.ActiveReports.Extensibility.Rendering.CustomData;

	/// <summary>
	/// Base class for the dashboard items that are data regions (the sparkline chart). The engine
	/// hands such an item its data scope as CustomData (CustomDataAdapter.AsCustomData) and its
	/// data region settings in the property bag (ReportItemPropertyBag).
	/// </summary>
	internal abstract class DataRegionBase : ReportItemBase, IDataRegion
	{
		/// <summary>
		/// The item's data: the data scope seen as CustomData, or null when the scope is none.
		/// </summary>
		protected CustomData CustomData
		{
			get { return DataScope as CustomData; }
		}

		public string DataSetName
		{
			get { return (string)PropertyBag.GetValue("DataSetName"); }
		}

		/// <summary>
		/// The item has no no-rows message of its own, so it is laid out even without rows.
		/// </summary>
		public string NoRowsMessage
		{
			get { return string.Empty; }
		}

		public bool NoRows
		{
			get { return CustomData != null && CustomData.NoRows; }
		}

		public ITextBox NoRowsTextBox
		{
			get { return null; }
		}

		public string OverflowName
		{
			get { return null; }
		}

		public bool NewSection
		{
			get { return false; }
		}

		public bool PageBreakAtStart
		{
			get { return Convert.ToBoolean(PropertyBag.GetValue("PageBreakAtStart")); }
		}

		public bool PageBreakAtEnd
		{
			get { return Convert.ToBoolean(PropertyBag.GetValue("PageBreakAtEnd")); }
		}

		public EndSection EndSection
		{
			get
			{
				var newPage = PropertyBag.GetValue("NewPage");
				return newPage is StartNewPage value ? value.ToEndSection() : EndSection.None;
			}
		}
	}
}
