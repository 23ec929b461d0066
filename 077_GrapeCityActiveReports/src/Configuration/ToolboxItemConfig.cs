using System;
using System.Collections;

namespace GrapeCity.ActiveReports.Configuration
{
	/// <summary>
	/// Describes a toolbox item.
	/// </summary>
	public sealed class ToolboxItemConfig
	{
		readonly string _reportItemType;
		readonly string _bitmapResource;
		readonly bool _clearItems;

		/// <summary>
		/// Creates a toolbox item configuration.
		/// </summary>
		/// <param name="reportItemDesignerType">String reportItemDesignType</param>
		/// <param name="bitmapResource">String bitmapResource</param>
		/// <param name="clearItems">boolean clearItems</param>
		public ToolboxItemConfig(string reportItemDesignerType, string bitmapResource, bool clearItems)
		{
			// The value is stored exactly as given; null is not checked.
			_reportItemType = reportItemDesignerType;
			_bitmapResource = bitmapResource;
			_clearItems = clearItems;
		}

		/// <summary>
		/// Returns the clearItems.
		/// </summary>
		/// <value>bool clearItems</value>
		public bool ClearItems => _clearItems;

		/// <summary>
		/// Returns the report item designer type.
		/// </summary>
		/// <value>A string.</value>
		public string ReportItemDesignerType => _reportItemType;

		/// <summary>
		/// Returns the bitmap resource.
		/// </summary>
		/// <value>A string.</value>
		public string BitmapResource => _bitmapResource;
	}

	/// <summary>
	/// A read-only collection of toolbox item configurations.
	/// </summary>
	public sealed class ToolboxItemConfigCollection : ReadOnlyCollectionBase
	{
		/// <summary>
		/// The constructor.
		/// </summary>
		/// <param name="items">An array of ToolBoxItemConfigs.</param>
		public ToolboxItemConfigCollection(ToolboxItemConfig[] items)
		{
			// The items are copied into the collection, so later changes to the array do not
			// affect it. A null array throws here.
			foreach (ToolboxItemConfig config in items)
				InnerList.Add(config);
		}

		/// <summary>
		/// Gets a ToolboxItemConfig at an index.
		/// </summary>
		/// <value>A ToolboxItemConfig.</value>
		public ToolboxItemConfig this[int index] => ((ToolboxItemConfig)InnerList[index]);
	}
}
