/*
 * Tests whether a boxed value is one of the built-in numeric types.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Tools
{
	/// <summary>
	/// Is the object primitive number
	/// </summary> 
	public static class ObjectExtensions
	{
		public static bool IsNumber(this object value)
		{
			// A char, a bool, an enum or a null value fails every check and returns false.
			if (value is sbyte || value is byte || value is short || value is ushort || value is int || value is uint || value is long || value is ulong || value is float || value is double)
			{
				return true;
			}
			return value is decimal;
		}
	}
}
