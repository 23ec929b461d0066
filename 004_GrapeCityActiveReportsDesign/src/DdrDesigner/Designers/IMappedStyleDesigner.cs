using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	#region Mapped style element

	/// <summary>
	/// The propertyName argument of GetParentPropertyName is a PropertyDescriptor, not a string,
	/// despite its name.
	/// </summary>
	internal interface IMappedStyleDesigner
	{
		/// <summary>
		/// Gets a property name for the specified sub-property.
		/// </summary>
		/// <param name="propertyName">The original property descriptor.</param>
		/// <returns>The parent property name for the specified sub-property.</returns>
		string GetParentPropertyName(PropertyDescriptor propertyName);

		/// <summary>
		/// Gets a property name for the specified property descriptor.
		/// </summary>
		/// <param name="prop">The property descriptor.</param>
		/// <returns>The property name.</returns>
		string GetPropertyName(PropertyDescriptor prop);
	}

	#endregion Mapped style element
}
