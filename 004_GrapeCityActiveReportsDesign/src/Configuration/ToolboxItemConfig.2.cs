/*
 * Immutable toolbox entry descriptions and a read-only, index-addressable collection of them, as
 * produced by CustomDesignerConfigurationDictionary.GetToolboxItems; an entry with ClearItems set
 * stands for clearing the toolbox, not for adding a designer.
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
			get
			{
				return _clearItems;
			}
		}

		public string ReportItemDesignerType
		{
			get
			{
				return _reportItemType;
			}
		}

		public string BitmapResource
		{
			get
			{
				return _bitmapResource;
			}
		}
	}

	public sealed class ToolboxItemConfigCollection : ReadOnlyCollectionBase
	{
		/// <summary>
		/// Copies the array's references into InnerList in order, so later changes to the array's
		/// slots don't reach the collection.
		/// </summary>
		public ToolboxItemConfigCollection(ToolboxItemConfig[] items)
	   {
		   foreach (ToolboxItemConfig i in items)
		   {
			   this.InnerList.Add(i);
		   }
	   }

		public ToolboxItemConfig this[int index]
		{
			get
			{
				// An out-of-range index throws from the underlying ArrayList.
				return (ToolboxItemConfig)this.InnerList[index];
			}
		}
	}
}
