/*
 * Immutable description of one toolbox entry: a designer type name, an icon resource, and a flag
 * marking an entry that clears existing toolbox items. Alongside it is a read-only collection
 * indexed by position.
 */
using System.Collections;

namespace GrapeCity.ActiveReports.Design.Configuration
{
	public sealed class ToolboxItemConfig
	{
		private readonly string _reportItemType;
		private readonly string _bitmapResource;
		private readonly bool _clearItems;

		public ToolboxItemConfig(string reportItemDesignerType, string bitmapResource, bool clearItems)
		{
			_reportItemType = reportItemDesignerType;
			_bitmapResource = bitmapResource;
			_clearItems = clearItems;
		}

		public bool ClearItems
		{
			get { return _clearItems; }
		}

		public string ReportItemDesignerType
		{
			get { return _reportItemType; }
		}

		public string BitmapResource
		{
			get { return _bitmapResource; }
		}
	}

	public sealed class ToolboxItemConfigCollection : ReadOnlyCollectionBase
	{
		/// <summary>
		/// Items are copied in array order; a null array throws, and null elements are stored as
		/// they are.
		/// </summary>
		public ToolboxItemConfigCollection(ToolboxItemConfig[] items)
		{
			foreach (var item in items)
			{
				InnerList.Add(item);
			}
		}

		public ToolboxItemConfig this[int index]
		{
			get { return (ToolboxItemConfig)InnerList[index]; }
		}
	}
}
