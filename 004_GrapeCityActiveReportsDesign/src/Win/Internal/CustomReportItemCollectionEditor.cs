/*
 * Edits a custom report item's collection of custom items in a collection editor. When edits are
 * applied, each item's state is serialized, the target list is emptied, and fresh items created
 * through the owning collection are refilled from those snapshots.
 */
using GrapeCity.ActiveReports.PageReportModel;
using System;
using System.Collections.Specialized;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Design;

namespace GrapeCity.ActiveReports.Design.Win.Internal
	{
	internal class CustomReportItemCollectionEditor : CollectionEditor
		{
		public CustomReportItemCollectionEditor(Type type)
			: base(type)
		{
		}
		
		private CustomReportItem CustomReportItem
		{
			get
			{
				return (CustomReportItem)this.Context.Instance;
			}
		}
		
		private CustomItemCollection Collection
		{
			get
			{
				return (CustomItemCollection)this.Context.PropertyDescriptor.GetValue(CustomReportItem);
			}
		}
		
		protected override object SetItems(object editValue , object[] value)
			{
				IList list = editValue as IList;
				// Values that are not lists are left to the base editor.
				if (list == null)
				{
					return base.SetItems(editValue, value);
				}
				List<NameValueCollection> nameValueCollections = new List<NameValueCollection>(value.Length);

				// Snapshot every item before the list is cleared.
				for (int i = 0; i < value.Length; i++)
				{
					NameValueCollection nameValueCollection = new NameValueCollection();
					CustomItem customItem = (CustomItem)value[i];
					customItem.Serialize(nameValueCollection);
					nameValueCollections.Add(nameValueCollection);
				}

				list.Clear();
				for (int j = 0; j < value.Length; j++)
				{
					// New items come from CreateInstance, so each one is made by the owning
					// collection.
					CustomItem customItem1 = (CustomItem)this.CreateInstance(typeof(CustomItem));
					NameValueCollection item = nameValueCollections[j];
					customItem1.Deserialize(item);
					list.Add(customItem1);
				}
				
				return editValue;
			}

		protected override object CreateInstance(Type itemType)
		{
			if (itemType == typeof(CustomItem))
			{
				// The collection's current count is passed as the new item's position.
				return Collection.CreateItem(Collection.Count);
			}
			return base.CreateInstance(itemType);
		}
		}
	}
