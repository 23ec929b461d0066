/*
 * Edits a collection of DesignRangeItem objects in the designer. SetItems saves each edited item's
 * settings into a NameValueCollection and empties the target list. It then rebuilds the list from
 * CreateInstance and restores the saved settings in order, so each item is renumbered by its
 * position.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Collections.Specialized;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class CustomItemSettingsCollectionEditor : CollectionEditor
	{
		public CustomItemSettingsCollectionEditor(Type type) : base(type)
		{
		}

		CustomReportItem CustomReportItem
		{
			get { return (CustomReportItem)Context.Instance; }
		}

		DesignRangeCollection Collection
		{
			get { return (DesignRangeCollection)Context.PropertyDescriptor.GetValue(CustomReportItem); }
		}

		protected override object SetItems(object editValue, object[] value)
		{
			var list = editValue as IList;
			if (list == null)
				return base.SetItems(editValue, value);

            // It's going to mess with the context to do this. We need to capture all the current values first.
            var items = new System.Collections.Generic.List<System.Collections.Specialized.NameValueCollection>(value.Length);
            // The settings must be saved before Clear: when the list is a DesignRangeCollection,
            // clearing resets every item's properties on the report item, where the values live.
            for (int i = 0; i < value.Length; i++)
            {
                var item = (DesignRangeItem)value[i];
                var pccc = new System.Collections.Specialized.NameValueCollection();
                item.Serialize(pccc);
                items.Add(pccc);
            }

			// Replicate the list locally and restore states 
			list.Clear();
            for (int i = 0; i < value.Length; i++)
            {
                // CreateInstance numbers each item by the collection's current Count. If that
                // collection is this list, then after Clear the first pass gets index 0, the
                // second 1, and so on.
                var item = (DesignRangeItem)CreateInstance(typeof(DesignRangeItem));
                var pccc = items[i];
                item.Deserialize(pccc);
                list.Add(item);
            }
            return editValue;
		}
		protected override object CreateInstance(Type type)
		{
			if (type == typeof(DesignRangeItem))
                return Collection.CreateItem(Collection.Count);
            return base.CreateInstance(type);
		}
	}
}
