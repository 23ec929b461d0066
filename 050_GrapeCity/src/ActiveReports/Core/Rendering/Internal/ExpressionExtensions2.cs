/*
 * Adds a GetProperty extension to any object that invokes the named member on it through
 * DynamicDispatch, passing null as the arguments.
 */
using GrapeCity.Enterprise.Data.Expressions.Evaluation;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal static class ExpressionExtensions2
	{
		public static object GetProperty(this object target, string propertyName)
		{
			return DynamicDispatch.Invoke(propertyName, target, null);
		}

	}

}
