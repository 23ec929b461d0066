using System;
using System.Linq.Expressions;

namespace GrapeCity.Viewer.Common
{
	/// <summary>
	/// Names a property from an expression that reads it (written from its caller, ViewerModel, which raises a property's
	/// change by name).
	/// </summary>
	internal static class PropertySupport
	{
		public static string ExtractPropertyName<T>(Expression<Func<T>> propertyExpression)
		{
			if (propertyExpression == null)
				throw new ArgumentNullException(nameof(propertyExpression));
			var member = propertyExpression.Body as MemberExpression
				?? throw new ArgumentException("The expression does not read a property.", nameof(propertyExpression));
			return member.Member.Name;
		}
	}
}
