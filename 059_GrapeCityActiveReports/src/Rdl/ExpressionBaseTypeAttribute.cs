using System;

namespace GrapeCity.ActiveReports.Rdl
{
	/// <summary>
	/// Describes an expression which can be non-constant.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public sealed class ExpressionBaseTypeAttribute : Attribute
	{
		private readonly Type _baseType;

		/// <summary>
		/// Initializes a new instance of the <see cref="ExpressionBaseTypeAttribute"/>
		/// with the specified backing type.
		/// </summary>
		/// <param name="baseType">The <see cref="Type"/> of the backing field.</param>
		public ExpressionBaseTypeAttribute(Type baseType)
		{
			// Without a base type the attribute could not report a backing type, so null is
			// rejected as soon as the attribute is built.
			if (baseType == null)
				throw new ArgumentNullException(nameof(baseType));
			_baseType = baseType;
		}
		/// <summary>
		/// Gets the actual <see cref="System.Type"/> of the backing field.
		/// </summary>
		public Type BaseType => _baseType;
	}
}
