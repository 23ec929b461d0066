using System;
using System.ComponentModel;
using System.Resources;
using GrapeCity.ActiveReports.Export.Html.AR;

namespace GrapeCity.ActiveReports.Export.Html.Internal
{
    /// <summary>
	///  This class is used to to have localized Description attributes for controls on property browser.
	/// </summary>
	[AttributeUsage(AttributeTargets.All)]
	internal class LocalizedDescriptionAttribute : System.ComponentModel.DescriptionAttribute
	{
		private readonly string _resourceName;
		
		internal LocalizedDescriptionAttribute(string resourceName):base()
		{
           _resourceName = resourceName;
		}

        /// <summary>
        /// Gets a localized version of the description associated.
        /// </summary>
        /// <value>
        /// <see cref="DescriptionAttribute"/> a localized version of the description you specified for the attribute. 
        /// </value>
        public override string Description 
		{
			get
			{
				// Looked up each time Description is read, so the text follows the current UI
				// culture; an unknown resource name gives null.
				return HtmlResources.ResourceManager.GetString(_resourceName);
			}
		}
	}
}
