/*
 * Edits a custom report item's item list in the designer's collection editor. Committed items are
 * rebuilt rather than stored directly: each edited item is serialized to name/value pairs, the
 * target list is cleared, and new items from the owning collection's CreateItem are filled from
 * those pairs in the same order.
 */
using System.Collections;
using System.ComponentModel.Design;
using System.Collections.Generic;
using System.Collections.Specialized;
using System;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class CustomReportItemCollectionEditor : CollectionEditor
	{
		public CustomReportItemCollectionEditor(Type type) : base(type) { }

		CustomReportItem CustomReportItem
		{
			get
			{
				return (CustomReportItem)Context.Instance;
			}
		}

		ItemCollection Collection
		{
			get
			{
				return (ItemCollection)Context.PropertyDescriptor.GetValue(CustomReportItem);
			}
		}

		protected override object SetItems(object editValue, object[] value)
		{
			var inst = editValue as IList;
			// Values that are not lists fall back to the base editor's behavior.
			if (inst == null)
			{
				return base.SetItems(editValue, value);
			}

			var items = new List<NameValueCollection>(value.Length);
			for (int i = 0; i < value.Length; i++)
			{
				var kv = (CollectionItem)value[i];
				var xml = new NameValueCollection();
				kv.Serialize(xml);
				items.Add(xml);
			}

			inst.Clear();
			for (int i = 0; i < value.Length; i++)
			{
				// This goes through the CreateInstance override below, so each new item comes from
				// the collection's CreateItem.
				var kv = (CollectionItem)CreateInstance(typeof(CollectionItem));
				var xml = items[i];
				kv.Deserialize(xml);
				inst.Add(kv);
			}

			return editValue;
		}

		protected override object CreateInstance(Type itemType)
		{
			if(itemType == typeof(CollectionItem))
			{
				// The collection's current Count is passed as the argument.
				return Collection.CreateItem(Collection.Count);
			}

			return base.CreateInstance(itemType);
		}
	}
}
