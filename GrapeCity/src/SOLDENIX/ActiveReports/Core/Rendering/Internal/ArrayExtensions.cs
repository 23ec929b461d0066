/*
 * Returns new arrays one element shorter or longer than the source, leaving the source unchanged:
 * RemoveItemAt copies the runs before and after index, and AddItem appends at the end.
 */
using System;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal;

internal static class ArrayExtensions
{
	public static T[] RemoveItemAt<T>(this T[] source, int index)
	{
		T[] array = new T[source.Length - 1];
		if (index > 0)
		{
			System.Array.Copy(source, 0, array, 0, index);
		}
		if (index < source.Length - 1)
		{
			System.Array.Copy(source, index + 1, array, index, source.Length - index - 1);
		}
		return array;
	}

	public static T[] AddItem<T>(this T[] source, T item)
	{
		T[] array = new T[source.Length + 1];
		System.Array.Copy(source, array, source.Length);
		array[source.Length] = item;
		return array;
	}
}
