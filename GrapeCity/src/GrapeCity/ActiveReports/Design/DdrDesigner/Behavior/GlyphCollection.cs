using System;
using System.Collections;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Behavior
{
	/// <summary>
	/// A collection that stores <see cref="Glyph"/> objects.
	/// </summary>
	public sealed class GlyphCollection : CollectionBase
	{
		/// <summary>
		/// Adds a <see cref="Glyph"/> with the specified value to the 
		/// <see cref="GlyphCollection"/> . 
		/// </summary>
		/// <param name="value">The <see cref="Glyph"/> to add.</param>
		/// <returns>The index at which the new element was inserted.</returns>
		/// <seealso cref="GlyphCollection.AddRange"/>
		public int Add(Glyph value)
		{
			return this.InnerList.Add(value);
		}

		/// <summary>
		/// Copies the elements of a <see cref="GlyphCollection"/> to the end of the <see cref="GlyphCollection"/>.
		/// </summary>
		/// <param name="collection">
		/// A <see cref="GlyphCollection"/> containing the objects to add to the collection.
		/// </param>
		/// <seealso cref="GlyphCollection.Add"/>
		public void AddRange(GlyphCollection collection)
		{
			// Copies everything in the given collection, so a null argument throws and adding the
			// collection to itself doubles its contents.
			this.InnerList.AddRange(collection);
		}


		/// <summary>
		/// Initializes a new instance of <see cref="GlyphCollection"/>.
		/// </summary>
		public GlyphCollection()
		{
		}


		/// <summary>
		/// Inserts an element into the <see cref="GlyphCollection"/> at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index at which index should be inserted.</param>
		/// <param name="value">The <see cref="Glyph"/> to insert.</param>
		/// <seealso cref="GlyphCollection.Add"/>
		public void Insert(int index, Glyph value)
		{
			this.InnerList.Insert(index, value);
		}

		/// <summary>
		/// Gets or sets the <see cref="Glyph"/> at the specified index. 
		/// In C#, this property is the indexer for the <see cref="GlyphCollection"/> class.
		/// </summary>
		public Glyph this[int index]
		{
			get
			{
				// The "as" cast gives null instead of throwing if the slot holds null.
				return this.InnerList[index] as Glyph;
			}
			set
			{
				this.InnerList[index] = value;
			}
		}

		/// <summary>
		/// Checks the element exists in the collection.
		/// </summary>
		/// <param name="glyph">The <see cref="Glyph"/>.</param>
		/// <returns>True if in the collection.</returns>
		public bool Contains(Glyph glyph)
		{
			return this.InnerList.Contains(glyph);
		}

		/// <summary>
		/// Removes the given Glyph from the collection.
		/// </summary>
		/// <param name="glyph">The Glyph.</param>
		public void Remove(Glyph glyph)
		{
			// Removes only the first match and does nothing if the glyph is absent.
			this.InnerList.Remove(glyph);
		}

		/// <summary>
		/// Returns the index in the collection for the given Glyph.
		/// </summary>
		/// <param name="glyph">The Glyph.</param>
		/// <returns>Where it is.</returns>
		public int IndexOf(Glyph glyph)
		{
			return this.InnerList.IndexOf(glyph);
		}

		/// <summary>
		/// Copies the elements of this collection into the array.
		/// </summary>
		/// <param name="glyphs">The destination array.</param>
		/// <param name="index">The zero-based index in the array at which copying begins.</param>
		public void CopyTo(Glyph[] glyphs, int index)
		{
			// Throws when the array is too small from index to hold every element.
			this.InnerList.CopyTo(glyphs, index);
		}
	}
}
