/*
 * Provides a description attribute whose text is resolved on first read, treating the constructor
 * string as a key into the chart string resources and caching the result.
 */
using System;
using System.ComponentModel;

#nullable disable

namespace GrapeCity.ActiveReports.Chart.Internal
{
	[AttributeUsage(AttributeTargets.All)]
	internal class LocalizedDescriptionAttribute : System.ComponentModel.DescriptionAttribute
	{
		private bool _replaced;

		static LocalizedDescriptionAttribute()
		{
			FallbackResourceManager.ReplaceResourceManagerField(typeof(GrapeCity.ActiveReports.Chart.Globalization.strings));
		}

		public LocalizedDescriptionAttribute(string description)
			: base(description)
		{
			_replaced = false;
		}

		///<inheritdoc/>
		public override string Description
		{
			get
			{
				// The lookup runs once per instance, and later reads return the stored value
				// without consulting resources again.
				if (!_replaced)
				{
					_replaced = true;
					DescriptionValue = GrapeCity.ActiveReports.Chart.Globalization.strings.ResourceManager.GetString(base.Description);
				}

				return base.Description;
			}
		}
	}
}
#nullable restore
