using System;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	/// <summary>
	/// Extends array interface
	/// </summary>
	internal static class ArrayExtensions
	{
		/// <summary>
		/// Removes item at the specified index.
		/// </summary>
		public static T[] RemoveItemAt<T>(this T[] array, int index)
		{
			// index must be within the array; an empty array makes the new length negative and
			// throws.
			T[] resultArray = new T[array.Length - 1];
			if (index > 0)
				Array.Copy(array, 0, resultArray, 0, index); //copy first part
			// Removing from [a,b,c] at index 1 copies a, then c into slot 1, giving [a,c].
			if (index < array.Length - 1)
				Array.Copy(array, index + 1, resultArray, index, array.Length - index - 1); //copy second part
			return resultArray;
		}

		/// <summary>
		/// Inserts an item to the end of array
		/// </summary>
		public static T[] AddItem<T>(this T[] array, T item)
		{
			T[] resultArray = new T[array.Length + 1];
			// Always returns a new array one longer; the original array is left unchanged.
			Array.Copy(array, resultArray, array.Length); //copy first part
			resultArray[array.Length] = item;
			return resultArray;
		}
	}
}
