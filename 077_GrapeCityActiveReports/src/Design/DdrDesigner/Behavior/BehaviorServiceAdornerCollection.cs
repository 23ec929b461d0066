using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Behavior
{
	/// <summary>Provides a helper class for implementing collection access semantics when the data store is an <see langword="IComponentAdapter" /> supporting the <see langword="IList" /> interface.</summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class BehaviorServiceAdornerCollection : CollectionBase
	{
		/// <summary>Initializes a new instance of the <see cref="T:System.ComponentModel.Design.Behavior.BehaviorServiceAdornerCollection" /> class.</summary>
		public BehaviorServiceAdornerCollection()
		{
			// TopLevel holds a subset of the main list; adorners reach it only through
			// AddTopLevel.
			this.TopLevel = new List<Adorner>();
		}

		/// <summary>Adds the specified <see langword="Adorner" /> object to the collection.</summary>
		/// <param name="newAdorner">The <see langword="Adorner" /> object to add. </param>
		/// <returns>The index into the collection at which the <paramref name="newAdorner" /> object has been added.</returns>
		public int Add(Adorner newAdorner)
		{
			// Add and Insert do not touch TopLevel, so an adorner added this way is never treated
			// as top level.
			return base.InnerList.Add(newAdorner);
		}

		/// <summary>Removes the specified <see langword="Adorner" /> object from the collection.</summary>
		/// <param name="adorner">The <see langword="Adorner" /> object to remove. </param>
		public void Remove(Adorner adorner)
		{
			// Removal must clear both lists; otherwise a removed adorner would stay in TopLevel
			// while absent from the main collection.
			base.InnerList.Remove(adorner);
			this.TopLevel.Remove(adorner);
		}

		/// <summary>Gets a value indicating whether the specified <see langword="Adorner" /> object is contained in the collection.</summary>
		/// <param name="adorner">The <see langword="Adorner" /> object to search for within the collection. </param>
		/// <returns>
		///     <see langword="true" /> if the specified <see langword="Adorner" /> object is contained in the collection; otherwise, <see langword="false" />.</returns>
		public bool Contains(Adorner adorner)
		{
			return base.InnerList.Contains(adorner);
		}

		/// <summary>Gets the collection index value of the specified <see langword="Adorner" /> object.</summary>
		/// <param name="adorner">The <see langword="Adorner" /> object whose index is to be retrieved. </param>
		/// <returns>The zero-based index of the specified <see langword="Adorner" /> object.</returns>
		public int IndexOf(Adorner adorner)
		{
			return base.InnerList.IndexOf(adorner);
		}

		/// <summary>Inserts the specified <see langword="Adorner" /> object into the collection at the specified index.</summary>
		/// <param name="index">The zero-based index at which to insert the specified <see langword="Adorner" /> object. </param>
		/// <param name="adorner">The <see langword="Adorner" /> object to insert. </param>
		public void Insert(int index, Adorner adorner)
		{
			base.InnerList.Insert(index, adorner);
		}

		/// <summary>Gets the <see langword="Adorner" /> at the specified index.</summary>
		/// <param name="index">The index of the <see langword="Adorner" /> object to get from the collection.</param>
		/// <returns>The <see langword="Adorner" /> object that is at the specified <paramref name="index" /> value.</returns>
		public Adorner this[int index]
		{
			get
			{
				// The cast uses as, so an item of another type stored through the base list reads
				// back as null rather than throwing.
				return base.InnerList[index] as Adorner;
			}
		}

		/// <summary>Copies the collection of <see langword="Adorner" /> objects to the array, beginning at the specified index.</summary>
		/// <param name="adorners">The specified array that should receive the objects. </param>
		/// <param name="index">The index that defines where the objects should be copied to. </param>
		public void CopyTo(Adorner[] adorners, int index)
		{
			base.InnerList.CopyTo(adorners, index);
		}

		internal IList<Adorner> TopLevel { get; private set; }

		/// <summary>
		/// Adds to both lists in order; duplicates are not checked, so adding twice puts the
		/// adorner in each list twice.
		/// </summary>
		internal void AddTopLevel(Adorner adorner)
		{
			this.Add(adorner);
			this.TopLevel.Add(adorner);
		}
	}
}
