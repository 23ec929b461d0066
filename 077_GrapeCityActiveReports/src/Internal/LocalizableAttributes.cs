using System;
using System.Resources;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Internal
{
	/// <summary>
	/// This description attribute retrieves its content from the resources.
	/// </summary>
	[AttributeUsage(AttributeTargets.All)]
	internal class DescriptionResourceAttribute : DescriptionAttribute
	{
		private readonly string _resourceName;

		internal DescriptionResourceAttribute(string resourceName)
		{
			_resourceName = resourceName;
		}

		public override string Description 
		{ 
			get 
			{ 
				// Looked up on every read, so the text follows the current UI culture; an unknown
				// name gives the base behaviour of a null string.
				return Resources.ResourceManager.GetString(_resourceName); 
			} 
		}
	}

	/// <summary>
	/// This display name attribute retrieves its content from the resources.
	/// </summary>
	internal class DisplayNameResourceAttribute : DisplayNameAttribute
	{
		private readonly string _resourceName;

		public DisplayNameResourceAttribute(string resourceName)
		{
			_resourceName = resourceName;
		}

		public override string DisplayName 
		{ 
			get 
			{ 
				// Same lookup as the description attribute, read each time the name is requested.
				return Resources.ResourceManager.GetString(_resourceName); 
			} 
		}
	}
}
