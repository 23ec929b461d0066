/*
 * Keeps a designer-side list of bullet ranges in step with values stored on a report item. Each
 * range is built from the collection's substitution plus its index, so substitution "S" gives
 * "S[2]" for the third item. A Count custom property records how many ranges exist, and the
 * constructor reads it to rebuild the items. Insert, remove and clear hooks rewrite that count and
 * reset properties left behind, and removal renumbers the survivors so the indexed keys stay
 * contiguous from zero.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using GrapeCity.ActiveReports.Dashboard.Design.Properties;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Dashboard.Design
{
	internal class BulletRangeCollection : CollectionBase
	{
		private readonly CustomReportItem _reportItem;
		private readonly string _substitution;
		private readonly string _defaultValue;
		/// <summary>
		/// Count is stored on the report item with a default of "0", so an item with no saved count
		/// starts with an empty collection.
		/// </summary>
		private readonly CustomProperty _countProperty;

		private const string CountPropertyName = "Count";

		public BulletRangeCollection(CustomReportItem reportItem, string substitution, string defaultValue)
		{
			if (reportItem == null)
			{
				throw new ArgumentNullException("reportItem");
			}
			_reportItem = reportItem;
			_substitution = substitution;
			_defaultValue = defaultValue;
			_countProperty = CustomProperty.Create(CountPropertyName,
				GrapeCity.ActiveReports.Core.Rendering.Internal.ExpressionHelper.CombinePropertyName(substitution, CountPropertyName), typeof (int),
				new Attribute[] {new DefaultValueAttribute("0")});
			InitializeCollection();
		}

		private void InitializeCollection()
		{
			var count = Convert.ToInt32(_countProperty.GetValue(_reportItem));
			for (var i = 0; i < count; i++)
			{
				// Add goes through List, so OnInsertComplete rewrites the stored count on each
				// step; it ends equal to the value just read.
				Add(CreateItem(i));
			}
		}

		public void Add(BulletRange range)
		{
			List.Add(range);
		}

		public BulletRange CreateItem(int index)
		{
			var substitution = _substitution + "[" + index.ToString() + "]";
			return new BulletRange(_reportItem, substitution, _defaultValue);
		}

		/// <inheritdoc />
		protected override void OnInsertComplete(int index, object value)
		{
			_countProperty.SetValue(_reportItem, InnerList.Count);
			base.OnInsertComplete(index, value);
		}

		/// <inheritdoc />
		protected override void OnRemoveComplete(int index, object value)
		{
			// Items after the removed index still carry their old indexed keys, so every survivor
			// is serialized, the inner list is cleared, and each value set is loaded into a new
			// item with its new index. For ranges S[0], S[1], S[2] with index 1 removed, the
			// values of S[2] move to S[1]. InnerList is used so these steps do not fire the insert
			// and clear hooks.
			if (index < Count)
			{
				// Save old property values
				var savedProperties = new List<NameValueCollection>(Count);
				for (var i = 0; i < Count; i++)
				{
					var item = this[i];
					var nvc = new NameValueCollection();
					item.Serialize(nvc);
					savedProperties.Add(nvc);
				}
				InnerList.Clear();

				// Restore properties of the items due to 'ReferenceSubstitution' has been changed
				for (var j = 0; j < savedProperties.Count; j++)
				{
					var item = CreateItem(j);
					var nvc = savedProperties[j];
					item.Deserialize(nvc);
					InnerList.Add(item);
				}
			}
			// The key one past the new end still holds stale values (S[2] in the example, or the
			// removed item itself when it was last), so it is reset before the count is written.
			CreateItem(InnerList.Count).ResetProperties();
			_countProperty.SetValue(_reportItem, InnerList.Count);
			base.OnRemoveComplete(index, value);
		}

		/// <inheritdoc />
		protected override void OnClear()
		{
			foreach (BulletRange item in InnerList)
			{
				// Stored values are reset while the items are still reachable; OnClearComplete
				// then returns Count to its default.
				item.ResetProperties();
			}
			base.OnClear();
		}

		/// <inheritdoc />
		protected override void OnClearComplete()
		{
			_countProperty.ResetValue(_reportItem);
			base.OnClearComplete();
		}

		public BulletRange this[int index]
		{
			get { return (BulletRange) InnerList[index]; }
		}
	}
}
