/*
 * Edits a bullet range collection in the designer's collection editor, rebuilding items so their
 * indexed storage keys follow their final order. SetItems captures the edited ranges' values,
 * clears the list, then adds fresh items created through the collection and loads each captured
 * value set in order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel.Design;
using System.Linq;
using GrapeCity.ActiveReports.Dashboard.Design;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class BulletRangeCollectionEditor : CollectionEditor
	{
		public BulletRangeCollectionEditor(Type type)
			: base(type)
		{
		}

		CustomReportItem CustomReportItem => (CustomReportItem) Context.Instance;

		BulletRangeCollection Collection => (BulletRangeCollection) Context.PropertyDescriptor.GetValue(CustomReportItem);

		protected override object SetItems(object editValue, object[] value)
		{
			var list = editValue as IList;
			if (list == null)
			{
				return base.SetItems(editValue, value);
			}

			var dataList = new List<NameValueCollection>(value.Length);
			for (var i = 0; i < value.Length; i++)
			{
				var range = (BulletRange) value[i];
				var nv = new NameValueCollection();
				range.Serialize(nv);
				dataList.Add(nv);
			}
			// Values are serialized before Clear because ranges read straight from the report
			// item, and clearing the collection resets those stored properties.
			list.Clear();
			for (var i = 0; i < value.Length; i++)
			{
				var range = (BulletRange) CreateInstance(typeof(BulletRange));
				var nv = dataList[i];
				range.Deserialize(nv);
				list.Add(range);
			}
			return editValue;
		}

		protected override object CreateInstance(Type itemType)
		{
			if (itemType == typeof(BulletRange))
			{
				// The new item takes the collection's current Count as its index, so it is keyed
				// one past the last existing range.
				return Collection.CreateItem(Collection.Count);
			}
			return base.CreateInstance(itemType);
		}
	}
}
