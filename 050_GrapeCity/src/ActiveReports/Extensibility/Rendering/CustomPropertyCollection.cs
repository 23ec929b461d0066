using System;
using System.Collections.Generic;
using System.Globalization;

namespace GrapeCity.ActiveReports.Extensibility.Rendering
{
	///<summary>
	///Provides a strongly typed collection of CustomProperty.
	///</summary>
	///<remarks>
	///For customized data regions, CustomPropertyCollection contains 
	///customized information about the cell not captured by the data 
	///cells output. <see cref="T:CustomProperty" /> objects are stored in CustomPropertyCollection.
	///</remarks>
	///<threadsafety static="true" instance="false" />
	public sealed class CustomPropertyCollection
	{
		/// <summary>
		/// Insertion order is kept and duplicate names are allowed.
		/// </summary>
		private readonly List<CustomProperty> _properties=new List<CustomProperty>();

		/// <summary>
		/// Constructs an empty collection of <see cref="CustomProperty"/> objects.
		/// </summary>
		public CustomPropertyCollection()
		{
		}

		/// <summary>
		/// Constructs an initialized collection of <see cref="CustomProperty"/> objects.
		/// </summary>
		/// <param name="properties">An initial <see cref="CustomProperty"/> collection to populate the newly created collection.</param>
		public CustomPropertyCollection(IEnumerable<CustomProperty> properties)
		{
			// A null source is rejected here, but null entries inside it are copied as they are.
			if (properties == null)
			{
				throw new ArgumentNullException(nameof(properties));
			}

			_properties.AddRange(properties);
		}

		/// <summary>
		/// Add a pre-constructed CustomProperty.
		/// </summary>
		/// <param name="property">The <see cref="CustomProperty"/> to put into the collection.</param>
		public void Add(CustomProperty property)
		{
			// No check for a name already present is made, so a later lookup by name finds only
			// the first match.
			_properties.Add(property);
		}

		///<overloads>
		/// <summary>
		/// Constructs a <see cref="CustomProperty" /> and adds it to the collection.
		/// </summary>
		/// <param name="propertyName">A unique string that identifies this CustomProperty within the collection</param>
		/// <param name="propertyValue">The value of this CustomProperty</param>
		///</overloads>
		///<summary>
		/// <para>
		/// Constructs a <see cref="CustomProperty" /> and adds it to the collection.
		/// </para>
		/// </summary>
		public void Add(string propertyName, object propertyValue)
		{
			_properties.Add(new CustomProperty(propertyName, propertyValue));
		}

		///<summary>
		/// Gets the number of CustomProperty objects in the collection.
		///</summary>
		public int Count
		{
			get { return _properties.Count; }
		}

		/// <summary>
		/// Gets a CustomProperty within the collection, given an index from 0 to Count - 1.
		/// </summary>
		/// <param name="index">An integer index on [0, Count - 1]</param>
		/// <returns>A CustomProperty within the collection</returns>
		public CustomProperty this[int index]
		{
			get { return _properties[index]; }
		}

		///<summary>
		///Returns the <see cref="CustomProperty"/> of the specified name; null if none exists with that name.
		///</summary>
		public CustomProperty this[string propertyName]
		{
			get
			{
				foreach (CustomProperty property in _properties)
				{
					// The comparison is case-sensitive and culture-invariant, and the first
					// property added under a name wins over later ones.
					if (String.Compare(propertyName, property.Name, false, CultureInfo.InvariantCulture) == 0)
						return property;
				}

				// An unknown name gives null rather than an exception.
				return null;
			}
		}
	}
}
