using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
/// <summary>
/// Represents a group of dimension values.
/// </summary>
public class _DimensionValueGroup : _DataModel, IDimensionValueGroup
	{
    /// <summary>
    /// Starts as an empty list set in the constructor; only the getter is public, so callers add to
    /// this list rather than replace it.
    /// </summary>
    private List<IDimensionValueGroup> _children;
    private IDimensionValueGroup _parent;
    private readonly List<IDimensionValue> _values;
    private DataValueType _key;

		/// <summary>
		/// Constructs _DimensionValueGroup.
		/// </summary>
		/// <param name="key">The key of this _DimensionValueGroup object.</param>
		/// <param name="dataSlices">The data slices this _DimensionValueGroup object contains.</param>
		/// <param name="parent">The parent node of this _DimensionValueGroup object.</param>
		public _DimensionValueGroup(DataValueType key, IDataSlices dataSlices, IDimensionValueGroup parent):base(dataSlices)
		{
			this.key = key;
			this._values = new List<IDimensionValue>();
			// The parent may be null for a root group; nothing here links this group into the
			// parent's children.
			this.parent = parent;
			this.children = new List<IDimensionValueGroup>();
		}

		/// <summary>
		/// Gets the collection of dimension values this dimension carries.
		/// </summary>
		public List<IDimensionValue> _dimensionValues()
		{
			// Returns the live list, not a copy, so changes by the caller are seen by every holder
			// of this group.
			return this._values;
		}

		/// <summary>
		/// Gets or sets the children of this dimension value group.
		/// </summary>
		public List<IDimensionValueGroup> children
		{
			get
			{
				return this._children;
			}
			private set
			{
				this._children = value;
			}
		}
		/// <summary>
		/// Gets or sets the parent of this dimension value group.
		/// </summary>
		public IDimensionValueGroup parent
		{
			get
			{
				return this._parent;
			}
			private set
			{
				this._parent = value;
			}
		}
		/// <summary>
		/// Gets or sets the key of this dimension value group.
		/// </summary>
		public DataValueType key
		{
			get
			{
				return this._key;
			}
			private set
			{
				this._key = value;
			}
		}
		public IQueryInterface queryInterface(string name)
		{
			// The name match is exact and case-sensitive; any other name, including a base
			// interface name, yields null.
			if (name == "IDimensionValueGroup")
			{
				return this;
			}
			else
			{
				return null;
			}
		}
	}
}
