namespace GrapeCity.ActiveReports.Chart.Internal;

using System;
using System.Collections;

/// <summary>
/// Ordered list of axes.
/// </summary>
internal sealed class AxisCollection2: System.Collections.CollectionBase
{
	/// <summary>
	/// Appends an axis to the collection.
	/// </summary>
	public int Add(Axis2 anObject)
	{
		// CollectionBase.List.Add returns the zero-based index the axis was stored at, so callers
		// can keep it for AxisAt.
		return base.List.Add(anObject);
	}

	/// <summary>
	/// Deletes an axis from the collection.
	/// </summary>
	public void RemoveAxis(Axis2 axis)
	{
		// Removes the first match only; an axis added twice keeps its later entry, and removing an
		// absent axis does nothing.
		base.List.Remove(axis);
	}

	/// <summary>
	/// Gets the axis at the given index.
	/// </summary>
	/// <returns><see cref="Axis2"/></returns>
	public Axis2 AxisAt(int index)
	{
		// Throws ArgumentOutOfRangeException when index is negative or not below Count.
		return (Axis2)base.List[index];
	}

	/// <summary>
	/// Returns the index of an axis in the collection.
	/// </summary>
	public int IndexOfAxis(Axis2 axis)
	{
		return base.List.IndexOf(axis);
	}
}
