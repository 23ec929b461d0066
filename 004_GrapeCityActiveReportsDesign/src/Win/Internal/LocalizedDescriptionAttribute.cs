/*
 * A property description attribute whose text is looked up by resource key each time Description
 * is read.
 */
using System;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	[AttributeUsage(AttributeTargets.Property)]
	internal sealed class LocalizedDescriptionAttribute : System.ComponentModel.DescriptionAttribute
	{
		private readonly string _resourceKey;

		public LocalizedDescriptionAttribute(string resourceKey)
		{
			_resourceKey = resourceKey;
		}

		public override string Description
		{
			get
			{
				// Null when the key has no resource.
				return Resources.Dashboard.Resources.ResourceManager.GetString(_resourceKey);
			}
		}
	}
}
