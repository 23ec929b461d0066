using System;

namespace GrapeCity.ActiveReports.Export.Pdf.Internal
{
	/// <summary>
	/// Names the resource value (of the given type) that is a property's default, for the property grid.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	internal sealed class DefaultFieldAttribute : Attribute
	{
		public DefaultFieldAttribute(string fieldName, Type fieldType)
		{
			FieldName = fieldName;
			FieldType = fieldType;
		}

		public string FieldName { get; }
		public Type FieldType { get; }
	}
}
