using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Interfaces;

namespace GrapeCity.ActiveReports.Extensibility.Rendering
{
    /// <summary>
    /// An encapsulation of data provided by a data source.
    /// </summary>
    public abstract class CustomData
    {
        /// <summary>
        /// A collection of the data cells in the object.
        /// </summary>
        public abstract DataCellCollection DataCells { get; }

        /// <summary>
        /// A collection of the dynamic or static groupings of data cells in the object
        /// by columns.
        /// </summary>
        public abstract DataGroupingCollection DataColumnGroupings { get; }

        /// <summary>
        /// A collection of the dynamic or static groupings of data cells in the object
        /// by rows.
        /// </summary>
        public abstract DataGroupingCollection DataRowGroupings { get; }

        /// <summary>
        /// The data is hierarchical in nature and therefore no rows.
        /// </summary>
        public abstract bool NoRows { get; }
    }

    /// <summary>
    /// A representation of a single cell within a matrix.
    /// </summary>
    public abstract class DataCell
    {
        /// <summary>
        /// A <see cref="DataValueCollection"/> that contains the data values in the cell.
        /// </summary>
        public abstract DataValueCollection DataValues { get; }
    }

    /// <summary>
    /// A collection of the DataCells in the grid data.
    /// </summary>
    public abstract class DataCellCollection
    {
        /// <summary>
        /// The number of rows in the grid data.
        /// </summary>
        public abstract int RowCount { get; }

        /// <summary>
        /// The number of columns in the grid data.
        /// </summary>
        public abstract int ColumnCount { get; }

        /// <summary>
        /// The number of DataCells in the grid.
        /// </summary>
        public abstract int Count { get; }

        /// <summary>
        /// Returns a DataCell from the grid.
        /// </summary>
        /// <param name="row">The row.</param>
        /// <param name="column">The column.</param>
        /// <returns>The DataCell at the location.</returns>
        public abstract DataCell this[int row, int column] { get; }
    }

    /// <summary>
    /// A collection of data members that create a group on a Matrix.
    /// </summary>
    public abstract class DataGroupingCollection
    {
        /// <summary>
        /// The number of levels in the data grouping collection.
        /// </summary>
        public abstract int Count { get; }

        /// <summary>
        /// The DataMemberCollection at the defined level.
        /// </summary>
        /// <param name="index">The grouping level.</param>
        public abstract DataMemberCollection this[int index] { get; }
    }

    /// <summary>
    /// Represents one row or column header.
    /// </summary>
    public abstract class DataMember
    {
        /// <summary>
        /// If not null, the collection of subvalues.
        /// </summary>
        public abstract DataGroupingCollection Children { get; }

        /// <summary>
        /// The parent data member.
        /// </summary>
        public abstract DataMember Parent { get; }

        /// <summary>
        /// The vertical (if this is a column member collection) or horizontal (if this is a row member collection) location of the title cell for this collection.
        /// </summary>
        public abstract int MemberCellIndex { get; }

        /// <summary>
        /// The number of cells that belong to this title.
        /// </summary>
        public abstract int MemberHeadingSpan { get; }

        /// <summary>
        /// A <see cref="CustomPropertyCollection"/> that contains the custom properties for the data member.
        /// </summary>
        public abstract CustomPropertyCollection CustomProperties { get; }

        /// <summary>
        /// Indicates whether the data member is static or not.
        /// </summary>
        public abstract bool IsStatic { get; }

        /// <summary>
        /// Indicates whether a data member is a total.
        /// </summary>
        public abstract bool IsTotal { get; }

        /// <summary>
        /// Indicates whether the data member is hidden or not.
        /// </summary>
        public abstract bool Hidden { get; }

        /// <summary>
        /// The name of the data element.
        /// </summary>
        public abstract string DataElementName { get; }

        /// <summary>
        /// The output type of the data element.
        /// </summary>
        public abstract DataElementOutput DataElementOutput { get; }
    }

    /// <summary>
    /// An abstract base class for enumerable collections of data points in a matrix.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1010:GenericICollectionImplementations", Justification = "Exposed to the API")]
    public abstract class DataMemberCollection : IEnumerable<DataMember>
    {
        /// <summary>
        /// Represents the number of cells.
        /// </summary>
        public abstract int Count { get; }

        /// <summary>
        /// Gets the cell at the specified index.
        /// </summary>
        /// <param name="index">The specific index of the cell.</param>
        /// <returns>The DataMember object.</returns>
        public abstract DataMember this[int index] { get; }

        /// <summary>
        /// Returns an enumerator to iterate over the indices.
        /// </summary>
        public abstract IEnumerator<DataMember> GetEnumerator();

        /// <summary>
        /// Forwards the non-generic enumeration to the abstract generic enumerator, so both foreach
        /// styles walk the same sequence.
        /// </summary>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>
    /// A simple name-value pair that describes the data in a cell or chart.
    /// </summary>
    public sealed class DataValue
    {
        private readonly object _value;
        private readonly string _name;

        /// <summary>
        /// Initializes an instance of the <see cref="DataValue"/> class.
        /// </summary>
        /// <param name="name">A string containing the name for this instance.</param>
        /// <param name="value">An Object containing the value for this instance.</param>
        public DataValue(string name, object value)
        {
            // Name and value are stored as given; null is accepted for either and nothing is
            // copied.
            _name = name;
            _value = value;
        }

        ///<summary>
        /// The name.
        ///</summary>
        public string Name
        {
            get { return _name; }
        }

        ///<summary>
        /// The value.
        ///</summary>
        public object Value
        {
            get { return _value; }
        }
    }

    /// <summary>
    /// A collection of DataValues in a DataCell.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1010:GenericICollectionImplementations", Justification = "Exposed to the API")]
    public abstract class DataValueCollection
    {
        /// <summary>
        /// The number of data values in the data cell.
        /// </summary>
        public abstract int Count { get; }

        /// <summary>
        /// The data value at the specified index.
        /// </summary>
        /// <param name="index">The specified index.</param>
        public abstract DataValue this[int index] { get; }
    }

    /// <summary>
    /// A simple name-value pair that describes custom data in a matrix.
    /// </summary>
    public sealed class CustomProperty
    {
        private readonly string _name;
        private readonly object _value;

        /// <summary>
        /// Initializes an instance of the <see cref="CustomProperty"/> class.
        /// </summary>
        /// <param name="name">The name for this instance.</param>
        /// <param name="value">The value for this instance.</param>
        public CustomProperty(string name, object value)
        {
            // Neither argument is checked, so a property may carry a null name or value.
            _name = name;
            _value = value;
        }

        /// <summary>
        /// The name of the object.
        /// </summary>
        public string Name
        {
            get { return _name; }
        }

        /// <summary>
        /// The value of the object.
        /// </summary>
        public object Value
        {
            get { return _value; }
        }
    }

    /// <summary>
    /// Collection of <see cref="CustomProperty"/>s.
    /// </summary>
    public sealed class CustomPropertyCollection
    {
        private readonly List<CustomProperty> _properties = new List<CustomProperty>();

        /// <summary>
        /// Initializes an instance of the <see cref="CustomPropertyCollection"/> class.
        /// </summary>
        public CustomPropertyCollection()
        {
        }

        /// <summary>
        /// Initializes an instance of the <see cref="CustomPropertyCollection"/> class.
        /// </summary>
        /// <param name="properties">Collection of <see cref="CustomProperty"/> objects. An ArgumentNullException is raised if it is null reference.</param>
        public CustomPropertyCollection(IEnumerable<CustomProperty> properties)
        {
            // Only the sequence itself is checked; null elements inside it are still added.
            if (properties == null)
            {
                throw new ArgumentNullException("properties");
            }
            // The items are copied into a private list, so later changes to the source sequence do
            // not show up here.
            _properties.AddRange(properties);
        }

        /// <summary>
        /// Adds a custom property.
        /// </summary>
        /// <param name="property">Custom property to add to collection.</param>
        public void Add(CustomProperty property)
        {
            // Null and duplicate names are accepted; the name indexer then returns only the first
            // match.
            _properties.Add(property);
        }

        /// <summary>
        /// Adds a custom property, specified with its name and value.
        /// </summary>
        /// <param name="propertyName">Name of property</param>
        /// <param name="propertyValue">Value of property</param>
        public void Add(string propertyName, object propertyValue)
        {
            _properties.Add(new CustomProperty(propertyName, propertyValue));
        }

        /// <summary>
        /// Returns count of custom properties in collection.
        /// </summary>
        public int Count
        {
            get { return _properties.Count; }
        }

        /// <summary>
        /// Returns custom property at specified index. An ArgumentOutOfRangeException is raised
        /// if index falls outside the bounds of collection.
        /// </summary>
        public CustomProperty this[int index]
        {
            // Indexing goes straight to the list, so an index outside 0..Count-1 throws
            // ArgumentOutOfRangeException.
            get { return _properties[index]; }
        }

        /// <summary>
        /// Returns custom property with the specified name, or null if there is none.
        /// </summary>
        public CustomProperty this[string propertyName]
        {
            get
            {
                // Linear search in insertion order, so the first property added under a name wins
                // over later duplicates.
                foreach (CustomProperty property in _properties)
                {
                    // The comparison is case-sensitive under the invariant culture, so "Width" and
                    // "width" are different names. A null name only matches a property whose name
                    // is also null.
                    if (string.Compare(propertyName, property.Name, false, System.Globalization.CultureInfo.InvariantCulture) == 0)
                    {
                        return property;
                    }
                }
                // An unknown name gives null rather than an exception, so callers must check the
                // result.
                return null;
            }
        }
    }
}
