using System.Collections;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// The number of ranges is stored as a "Count" custom property on the report item. The list is
	/// rebuilt from it, and every insert, remove and clear writes it back.
	/// </summary>
	internal class DesignRangeCollection : CollectionBase
	{
		private readonly CustomReportItem _reportItem;
		private readonly string _substitution;
		private readonly string _defaultValue;
		private readonly CustomPropertyDescriptor _countProperty;

		const string CountPropertyName = "Count";

		public DesignRangeCollection(CustomReportItem reportItem, string substitution, string defaultValue)
		{
			if (reportItem == null)
				throw new System.ArgumentNullException(nameof(reportItem));
			_reportItem = reportItem;
			_substitution = substitution;
			_defaultValue = defaultValue;

            // It's very difficult to avoid exposing the count directly as a property of DesignRangeCollection (and possibly risk the property
            //  grid and serializing). Instead I'm going to use the type converter on the count property too to avoid showing it.
            _countProperty = CustomPropertyDescriptor.Create(CountPropertyName, DesignerHelpers.CombinePropertyName(substitution, CountPropertyName), typeof(int),
                new System.Attribute[] { new System.ComponentModel.DefaultValueAttribute("0") });
            InitializeCollection();
		}

		private void InitializeCollection()
		{
            // The default is the string "0", which converts to zero, so a new report item starts
            // with no ranges.
            int count = System.Convert.ToInt32(_countProperty.GetValue(_reportItem));
            for (int i = 0; i < count; i++)
            {
                Add(CreateItem(i));
            }
		}

		public void Add(DesignRangeItem item)
		{
			List.Add(item);
		}

		public DesignRangeItem CreateItem(int index)
		{
			// The index is part of each item's property names. For index 2, the name is the
			// substitution followed by "[2]".
			string substitution = _substitution + "[" + index.ToString() + "]";
			return new DesignRangeItem(_reportItem, substitution, _defaultValue);
		}

		protected override void OnInsertComplete(int index, object value)
		{
            // The stored count must match the list length, or the next load would rebuild the
            // wrong number of ranges.
            _countProperty.SetValue(_reportItem, InnerList.Count);
            base.OnInsertComplete(index, value);
		}

		protected override void OnRemoveComplete(int index, object value)
		{
		    // Removing a non-last item leaves later items bound to their old indexes. For example,
		    // after removing index 1 of 3, the item at [2] must become [1]. Their values are
		    // saved, and the items are recreated as 0..n-1. InnerList is used so the insert hook
		    // does not fire.
		    if (index < Count)
		    {
		        // If we don't handle this properly, it will throw out of range exceptions if we have at least two items
                //  and remove one out of the middle. 
		        var items = new System.Collections.Generic.List<System.Collections.Specialized.NameValueCollection>(Count);
                for (int i = 0; i < Count; i++)
                {
                    var item = this[i];
                    var pccc = new System.Collections.Specialized.NameValueCollection();
                    item.Serialize(pccc);
                    items.Add(pccc);
                }

                // Remove and replace all items
                InnerList.Clear();
                for (int i = 0; i < items.Count; i++)
                {
                    var item = CreateItem(i);
                    var pccc = items[i];
                    item.Deserialize(pccc);
                    InnerList.Add(item);
                }
		    }

            CreateItem(InnerList.Count).ResetProperties();
            _countProperty.SetValue(_reportItem, InnerList.Count);
            base.OnRemoveComplete(index, value);
		}

        protected override void OnClear()
        {
            // Each item's stored properties are reset before the list empties, while the items are
            // still reachable.
            foreach (DesignRangeItem kv in InnerList)
                kv.ResetProperties();

            base.OnClear();
        }

        protected override void OnClearComplete()
        {
            _countProperty.ResetValue(_reportItem);
            base.OnClearComplete();
        }

		public DesignRangeItem this[int index]
		{
			get { return (DesignRangeItem)InnerList[index]; }
		}
	}
}
