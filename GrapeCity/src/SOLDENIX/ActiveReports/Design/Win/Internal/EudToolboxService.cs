using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// The toolbox service of the end-user designer when no toolbox of the host is present: it keeps the tools the
	/// section and page designers add, by category, and the tool selected for the next drag-create. The designers
	/// tell it from a host's toolbox by type (an EUD designer reads the selected tool from its designer service).
	/// </summary>
	internal sealed class EudToolboxService : IToolboxService
	{
		public static readonly EudToolboxService Instance = new EudToolboxService();

		private readonly Dictionary<string, List<ToolboxItem>> _items = new Dictionary<string, List<ToolboxItem>>(StringComparer.Ordinal);
		private readonly Dictionary<string, ToolboxItemCreatorCallback> _creators = new Dictionary<string, ToolboxItemCreatorCallback>();
		private ToolboxItem _selected;
		private string _selectedCategory = string.Empty;

		private EudToolboxService() { }

		private List<ToolboxItem> Category(string category)
		{
			category = category ?? string.Empty;
			if (!_items.TryGetValue(category, out var list))
				_items[category] = list = new List<ToolboxItem>();
			return list;
		}

		public CategoryNameCollection CategoryNames => new CategoryNameCollection(_items.Keys.ToArray());

		public string SelectedCategory
		{
			get => _selectedCategory;
			set => _selectedCategory = value ?? string.Empty;
		}

		public void AddCreator(ToolboxItemCreatorCallback creator, string format) => AddCreator(creator, format, null);

		public void AddCreator(ToolboxItemCreatorCallback creator, string format, IDesignerHost host) => _creators[format] = creator;

		public void AddLinkedToolboxItem(ToolboxItem toolboxItem, IDesignerHost host) => AddToolboxItem(toolboxItem);

		public void AddLinkedToolboxItem(ToolboxItem toolboxItem, string category, IDesignerHost host) => AddToolboxItem(toolboxItem, category);

		public void AddToolboxItem(ToolboxItem toolboxItem) => AddToolboxItem(toolboxItem, _selectedCategory);

		public void AddToolboxItem(ToolboxItem toolboxItem, string category)
		{
			var list = Category(category);
			if (toolboxItem != null && !list.Contains(toolboxItem))
				list.Add(toolboxItem);
		}

		public ToolboxItem DeserializeToolboxItem(object serializedObject) => DeserializeToolboxItem(serializedObject, null);

		public ToolboxItem DeserializeToolboxItem(object serializedObject, IDesignerHost host)
		{
			if (serializedObject is ToolboxItem item)
				return item;
			if (serializedObject is System.Windows.Forms.IDataObject data)
			{
				if (data.GetData(typeof(ToolboxItem)) is ToolboxItem fromData)
					return fromData;
				foreach (var creator in _creators)
					if (data.GetDataPresent(creator.Key))
						return creator.Value(data.GetData(creator.Key), creator.Key);
			}
			return null;
		}

		public ToolboxItem GetSelectedToolboxItem() => _selected;

		public ToolboxItem GetSelectedToolboxItem(IDesignerHost host) => _selected;

		public ToolboxItemCollection GetToolboxItems() => new ToolboxItemCollection(_items.Values.SelectMany(l => l).ToArray());

		public ToolboxItemCollection GetToolboxItems(IDesignerHost host) => GetToolboxItems();

		public ToolboxItemCollection GetToolboxItems(string category) =>
			_items.TryGetValue(category ?? string.Empty, out var list) ? new ToolboxItemCollection(list.ToArray()) : null;

		public ToolboxItemCollection GetToolboxItems(string category, IDesignerHost host) => GetToolboxItems(category);

		public bool IsSupported(object serializedObject, IDesignerHost host) => DeserializeToolboxItem(serializedObject, host) != null;

		public bool IsSupported(object serializedObject, ICollection filterAttributes) => DeserializeToolboxItem(serializedObject) != null;

		public bool IsToolboxItem(object serializedObject) => DeserializeToolboxItem(serializedObject) != null;

		public bool IsToolboxItem(object serializedObject, IDesignerHost host) => DeserializeToolboxItem(serializedObject, host) != null;

		public void Refresh() { }

		public void RemoveCreator(string format) => _creators.Remove(format);

		public void RemoveCreator(string format, IDesignerHost host) => _creators.Remove(format);

		public void RemoveToolboxItem(ToolboxItem toolboxItem)
		{
			foreach (var list in _items.Values)
				list.Remove(toolboxItem);
			if (_selected == toolboxItem)
				_selected = null;
		}

		public void RemoveToolboxItem(ToolboxItem toolboxItem, string category)
		{
			if (_items.TryGetValue(category ?? string.Empty, out var list))
				list.Remove(toolboxItem);
			if (_selected == toolboxItem)
				_selected = null;
		}

		public void SelectedToolboxItemUsed() => _selected = null;

		public object SerializeToolboxItem(ToolboxItem toolboxItem)
		{
			var data = new System.Windows.Forms.DataObject();
			data.SetData(typeof(ToolboxItem), toolboxItem);
			return data;
		}

		public bool SetCursor() => false;

		public void SetSelectedToolboxItem(ToolboxItem toolboxItem) => _selected = toolboxItem;
	}
}
