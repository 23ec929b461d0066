using System;
using System.ComponentModel;
using System.Text;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// This attributes can be thought as a subclass of DisplayNameAttribute.
	/// The difference is it can be used to get localized string resoures.
	/// </summary>
	[System.AttributeUsage(System.AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
	internal sealed class LocalizedDisplayNameAttribute : DisplayNameAttribute
	{
		// The key name of resource file string
		private readonly string _resourceKey;

		public LocalizedDisplayNameAttribute(string resourceKey)
		{
			_resourceKey = resourceKey;
		}

		/// <summary>
		/// Text comes from the dashboard resource manager on every read, so it follows the current
		/// UI culture.
		/// </summary>
		public override string DisplayName
		{
			get
			{
				// An unknown key gives null rather than the key text.
				return Resources.Dashboard.Resources.ResourceManager.GetString(_resourceKey);
			}
		}
	}
}
