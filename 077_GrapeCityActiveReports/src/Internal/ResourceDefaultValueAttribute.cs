using System;
using System.ComponentModel;
using System.Globalization;
using GrapeCity.ActiveReports.ReportsCore.AssemblyResources;

namespace GrapeCity.ActiveReports.Internal
{
	/// <summary>
	/// Indicates the default value of a property. The value of name property is the key in the assembly resource manager to read the actual value.
	/// </summary>
	internal class ResourceDefaultValueAttribute : DefaultValueAttribute
	{
		private readonly string _resourceName;
		private readonly Type _type;

		/// <summary> 
		/// Initializes a new instance of the <see cref="ResourceDefaultValueAttribute" /> class.
		/// </summary>
		/// <param name="name">The key to use to get the actual value from the resource manager.</param>
		/// <param name="type">The type of the default value.</param>
		public ResourceDefaultValueAttribute(string name, Type type)
			: base(name)
		{
			// The resource key is also passed to the base constructor, but the Value override
			// below never returns that stored key.
			_resourceName = name;
			_type = type;
		}

		/// <summary>
		/// Gets the default value of a property.
		/// </summary>
		/// <returns> An instance of the type deducted from calling the name.
		/// This is the value that should be used by the <see cref="T:System.ComponentModel.PropertyGrid" />
		/// to display with its display color changed to indicate that its value is
		/// the default.</returns>
		public override object Value
		{
			// The value is read on every access, so the current UI culture picks the resource
			// string; parsing uses the invariant culture, so "1.5" converts to a double the same
			// way everywhere. A missing key gives null, which ChangeType accepts only for
			// reference types.
			get { return Convert.ChangeType(Resources.ResourceManager.GetString(_resourceName), _type, CultureInfo.InvariantCulture); }
		}
	}
}
