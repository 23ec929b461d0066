/*
 * Property-grid attributes whose category and description texts come from the chart's string
 * resources, using the attribute's own text as the resource key.
 */
using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.Chart.Win.Globalization;

namespace GrapeCity.ActiveReports.Chart.Win.Internal2
{
  [AttributeUsage(AttributeTargets.All)]
    internal sealed class LocalizedCategoryAttribute : CategoryAttribute
	{
		/// <summary>
		/// A static constructor runs once before the first instance is built, so the resource
		/// manager is set up before any category lookup.
		/// </summary>
		static LocalizedCategoryAttribute()
		{
			//  Specify class type, from the specified assembly, that needs to be localized
			LocalizedResourceManager.InjectTo(typeof(strings));
		}

		public LocalizedCategoryAttribute(string category) : base(category)
		{
		}

		protected override string GetLocalizedString(string category)
		{
            // Standard category names that the base class resolves take priority; any other key
            // falls back to the chart's resources.
            return base.GetLocalizedString(category) ?? strings.ResourceManager.GetString(category);
		}
	}

	[AttributeUsage(AttributeTargets.All)]
    internal class LocalizedDescriptionAttribute : DescriptionAttribute
    {
        bool replaced;
        public LocalizedDescriptionAttribute(string description)
            : base(description)
        {
            replaced = false;
        }

        public override string Description
        {
            get
            {
                // The first read swaps the stored text for the resource found under it as key;
                // later reads return that cached value without another lookup.
                if (!replaced)
                {
                    replaced = true;
                    DescriptionValue = strings.ResourceManager.GetString(base.Description);                  
                }

                return base.Description;
            }
        }
    }    
}
