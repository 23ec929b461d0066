/*
 * Pairs a value with an integer index in a struct whose readonly public fields only the
 * constructor sets.
 */
using System;

namespace GrapeCity.Enterprise.Data.Expressions.Tools
{
	public struct OrderedItem<T>
	{
		#region Para: Ctor

		public OrderedItem(int index, T item)
		{
			Index = index;
			Item = item;
		}

		#endregion

		#region Property: Readonly

		/// <summary>
		/// A default instance, made without the constructor, holds Index 0 and default(T) as Item.
		/// </summary>
		public readonly int Index;

		public readonly T Item;

		#endregion
	}
}
