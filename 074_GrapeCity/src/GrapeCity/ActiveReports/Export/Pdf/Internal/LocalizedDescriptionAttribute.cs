/*
 * A description attribute that holds a resource name and returns that resource's text from the PDF
 * export resources whenever Description is read.
 */
using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.Tools;
using ResourceManager = GrapeCity.ActiveReports.Export.Pdf.Localization.Resources;

namespace GrapeCity.ActiveReports.Export.Pdf.Internal
{
	[AttributeUsage(AttributeTargets.All)]
	internal class LocalizedDescriptionAttribute : DescriptionAttribute
	{
		/// <summary>
		/// Runs once before the type is first used, so embedded resources are injected before any
		/// Description lookup.
		/// </summary>
		static LocalizedDescriptionAttribute()
		{
			EmbeddedResourceManager.InjectTo(typeof(ResourceManager));
		}

		internal LocalizedDescriptionAttribute(string resourceName)
		{
			_resourceName = resourceName;
		}

		/// <summary>
		/// Resolved on every read using the current UI culture; a missing resource gives null.
		/// </summary>
		public override string Description => ResourceManager.ResourceManager.GetString(_resourceName);

		private readonly string _resourceName;
	}
}
