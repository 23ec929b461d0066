using System.Collections;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Behavior
{
	/// <summary>
	/// Represents a collection of Glyph objects.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class GlyphCollection : CollectionBase
	{
		#region Methods
			/// <summary>
			/// Adds a <see cref="Glyph"/> to the collection.
			/// </summary>
			/// <returns>An <see cref="int"/> for the Adding Position</returns>
			/// <param name="value">A <see cref="Glyph"/> object to be added to the collection.</param>
			public int Add(Glyph value) 
			{
				// Returns the index the glyph was added at, taken from the inner list.
				return InnerList.Add(value);
			}

			/// <summary>
			/// Adds a <see cref="GlyphCollection"/> to the end of the collection.
			/// </summary>
			/// <param name="collection">A <see cref="GlyphCollection"/> object to be added to the collection.</param>
			public void AddRange(GlyphCollection collection)
			{
				// Copies the other collection's glyphs in its own order. Passing a null collection
				// throws, and adding to itself doubles the entries.
				InnerList.AddRange(collection);
			}

			/// <summary>
			/// Adds a <see cref="Glyph"/> object to a specific index.
			/// </summary>
			/// <param name="index">A <see cref="Glyph"/> index object to add</param>
			/// <param name="value">A <see cref="Glyph"/> <paramref name="value"/> to be inserted </param>
			public void Insert(int index, Glyph value)
			{
				InnerList.Insert(index, value);
			}
		#endregion
		
		#region Get and Set Accessors
		
			/// <summary>
			/// Gets or sets the <see cref="Glyph"/> at the specified index.
			/// </summary>
			/// <value><see cref="Glyph"/> in C#, <see langword="Glyph"/> in Visual Basic</value>
			/// <param name="index">Zero-based index position of the object in the collection.</param>
			public Glyph this[int index] 
			{
				// The "as" cast gives null for any stored entry that is not a Glyph, rather than
				// throwing.
				get { return InnerList[index] as Glyph; }
				set { InnerList[index] = value; }
			}
		#endregion

	
		#region Methods
			/// <summary>
			/// Determines whether a glyph is contained in the collection.
			/// </summary>
			/// <returns><see langword="true"/> if glyph is contained in the collection; otherwise, <see langword="false"/>.</returns>
			/// <param name="glyph">The <see cref="Glyph"/> to be searched.</param>
			public bool Contains(Glyph glyph) 
			{
				// Uses the list's equality test, which for Glyph is reference equality unless a
				// subclass overrides Equals.
				return InnerList.Contains(glyph);
			}

			/// <summary>
			/// Removes a specific item from the collection.
			/// </summary>
			/// <param name="glyph">The <see cref="Glyph"/> to be removed</param>
			public void Remove(Glyph glyph)
			{
				// Removes only the first match, and does nothing if the glyph is not present.
				InnerList.Remove(glyph);
			}

			/// <summary>
			/// Determines the index of a specific item in the collection.
			/// </summary>
			/// <returns>The 0-based index of the item found in the collection.</returns>
			/// <param name="glyph">The <see cref="Glyph"/> object to locate.</param>
			public int IndexOf(Glyph glyph)
			{
				return InnerList.IndexOf(glyph);
			}

			/// <summary>
			/// Copies the elements of the collection to an array of type <see cref="Glyph"/>.
			/// </summary>
			/// <param name="glyphs">The array to which completes collection will be copy</param>
			/// <param name="index">the zero-based relative index in target at which copying begins</param>
			public void CopyTo(Glyph[] glyphs, int index)
			{
				InnerList.CopyTo(glyphs, index);
			}
			#endregion
	}
	
}
