/*
 * A node in a tree of query groupings, holding a grouping key, a parent link, a child list and the
 * field definition it groups by, with the data slices passed to the base data model.
 */
using GrapeCity.DataVisualization.Options;
using System.Collections.Generic;
using GrapeCity.DataVisualization.Data;

namespace GrapeCity.DataVisualization.Chart
{
	public class _ItemsQueryGrouping : _DataModel, IQueryGrouping, ITreeNode<IQueryGrouping>, IGrouping<DataValueType>, IDataModel
	{
		private DataValueType _key;
		private object _item;
		/// <summary>
		/// The constructor starts this as an empty list, but the setter can replace it.
		/// </summary>
		private List<IQueryGrouping> _children;
		private IQueryGrouping _parent;
		private IDataFieldDefinition _definition;

		public DataValueType key
		{
			get
			{
				return _key;
			}
			set
			{
				_key = value;
			}
		}

		public object item
		{
			get
			{
				return _item;
			}
			set
			{
				_item = value;
			}
		}

		public List<IQueryGrouping> children
		{
			get
			{
				return _children;
			}
			set
			{
				_children = value;
			}
		}

		public IQueryGrouping parent
		{
			get
			{
				return _parent;
			}
			set
			{
				_parent = value;
			}
		}

		public IDataFieldDefinition definition
		{
			get
			{
				return _definition;
			}
			set
			{
				_definition = value;
			}
		}

		public _ItemsQueryGrouping(DataValueType key, IDataSlices dataSlices, IQueryGrouping parent, IDataFieldDefinition definition)
			: base(dataSlices)
		{
			this.key = key;
			// The constructor does not add this node to the parent's children list.
			this.parent = parent;
			this.children = new List<IQueryGrouping>();
			// Each node gets its own new object as its item.
			this.item = new object();
			this.definition = definition;
		}
	}
}
