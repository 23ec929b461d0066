using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Rendering.Tools
{
	/// <summary>
	/// Compares two objects based on reference location.
	/// </summary>
	/// <remarks>
	/// This class is internal only.
	/// </remarks>
	public sealed class ObjectRefComparer<T> : IEqualityComparer<T> where T:class
	{
	    /// <summary>
	    /// Determines whether the specified objects are valid references and whether they point to the same location.
	    /// </summary>
	    /// <returns>
	    /// true, if the specified objects are valid references and whether they point to the same location; otherwise, false.
	    ///   </returns>
	    /// <param name="x">The first object to compare.</param>
	    /// <param name="y">The second object to compare.</param>
	    public bool Equals(T x, T y)
	    {
	        // Uses reference equality because T is a class and == is resolved on the constraint,
	        // so an overloaded operator on T is not used. Two nulls are equal.
	        return x == y;
	    }

	    /// <summary>
	    /// Returns a hash code for the specified object.
	    /// </summary>
	    /// <returns>
	    /// A hash code for the specified object.
	    ///   </returns>
	    /// <param name="obj">The object.</param>
	    public int GetHashCode(T obj)
	    {
	        // Calls the object's own GetHashCode, which can be overridden and differ from the
	        // identity hash. A null argument throws.
	        return obj.GetHashCode();
	    }
	}
}
