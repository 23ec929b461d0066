using System;
using System.Collections.Generic;
using System.Collections;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Behavior
{
	/// <summary>
	/// Represents a collection of adorners used in a Windows Forms Designer user-interface
	/// (UI).
	/// </summary>
	public sealed class BehaviorServiceAdornerCollection : CollectionBase
	{
		/// <summary>
		/// TopLevel holds the subset of adorners added through AddTopLevel; the inner list holds
		/// all of them.
		/// </summary>
		public BehaviorServiceAdornerCollection()
		{
			TopLevel = new List<Adorner>();
		}

		/// <summary>
		/// Gets an <see cref="Adorner"/> at the specified index in this collection.
		/// </summary>
		/// <param name="index">An adorner index.</param>
		/// <returns>An <see cref="Adorner"/> at the specified index.</returns>
		public Adorner this[int index]
		{
			// The "as" cast yields null rather than throwing when the stored item is not an
			// Adorner.
			get { return InnerList[index] as Adorner; }
		}

        /// <summary>
        /// Adds an <see cref="Adorner"/>  to this collection.
        /// </summary>
        /// <param name="newAdorner">An adorner.</param>
        /// <returns>An adorner index.</returns>
		public int Add(Adorner newAdorner)
		{
			// Add does not touch TopLevel, so an adorner added here is never treated as top level.
			return InnerList.Add(newAdorner);
		}

        /// <summary>
        /// Removes the adorner from this behavior service collection.
        /// </summary>
        /// <param name="adorner">An adorner.</param>
        public void Remove(Adorner adorner)
		{
			// Removal clears the adorner from both lists so TopLevel never keeps an adorner the
			// collection no longer contains.
			InnerList.Remove(adorner);
			TopLevel.Remove(adorner);
		}

		/// <summary>
		/// Indicates whether the specified <see cref="Adorner"/> is a member of this collection.
		/// </summary>
		/// <param name="adorner">An adorner.</param>
        /// <returns><b>true</b> if the adorner is a member of this behavior service; otherwise,<b>false.</b></returns>
		public bool Contains(Adorner adorner)
		{
			return InnerList.Contains(adorner);
		}

		/// <summary>
		/// Gets the index for the specified <see cref="Adorner"/> in this collection.
		/// </summary>
		/// <param name="adorner">An adorner.</param>
		/// <returns>An adorner index.</returns>
		public int IndexOf(Adorner adorner)
		{
			return InnerList.IndexOf(adorner);
		}

		/// <summary>
		/// Inserts an <see cref="Adorner"/>  into this collection at the specified index.
		/// </summary>
		/// <param name="index">An adorner index.</param>
		/// <param name="adorner">An <see cref="Adorner"/> .</param>
		public void Insert(int index, Adorner adorner)
		{
			// Insert, like Add, leaves TopLevel unchanged.
			InnerList.Insert(index, adorner);
		}

		/// <summary>
		/// Copies an entire <see cref="BehaviorServiceAdornerCollection"/>  to a compatible one-dimensional <see cref="Array"/>,
		/// starting at the specified index of the target array.
		/// </summary>
		/// <param name="adorners">A behavior service adorner.</param>
		/// <param name="index">An index at which copying begins.</param>
		public void CopyTo(Adorner[] adorners, int index)
		{
			InnerList.CopyTo(adorners, index);
		}

		/// <summary>
		/// Kept separately from the inner list; every entry is also in the main list only while
		/// added through AddTopLevel and not removed.
		/// </summary>
		internal IList<Adorner> TopLevel { get; private set; }

		internal void AddTopLevel(Adorner a)
		{
			// Adding to the main list first keeps TopLevel a subset of it; adding the same adorner
			// twice duplicates it in both lists.
			Add(a);
			TopLevel.Add(a);
		}
	}
}
