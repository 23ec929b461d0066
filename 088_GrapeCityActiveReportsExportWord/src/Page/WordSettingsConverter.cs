/*
 * Trims the property list shown for a Settings object, hiding options that do not apply to its
 * file format or layout, and supplies a display-name attribute whose text comes from resources.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using GrapeCity.ActiveReports.Export.Word.Page.AssemblyResources;

namespace GrapeCity.ActiveReports.Export.Word.Page
{
	internal sealed class WordSettingsConverter : ExpandableObjectConverter
	{
		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value,
			Attribute[] attributes)
		{
			var pd = base.GetProperties(context, value, attributes);

			if (value is Settings)
			{
				// Copied into a list so entries can be removed before a new collection is built;
				// removing a null or already-removed descriptor does nothing.
				var props = new PropertyDescriptor[pd.Count];
				pd.CopyTo(props, 0);
				var updatedProps = new List<PropertyDescriptor>(props);

				// remove irrelevant properties
				if (((Settings)value).FixedPageLayout)
				{
					updatedProps.Remove(pd["PageWidth"]);
					updatedProps.Remove(pd["PageHeight"]);
				}

				// FixedPageLayout is always hidden, whatever its value.
				updatedProps.Remove(pd["FixedPageLayout"]);

				var isDocx = ((Settings)value).IsDocx;

				// Non-DOCX formats hide the DOCX-only options, while DOCX hides Generator, BaseUrl
				// and the page size strings.
				if (!isDocx)
				{
					updatedProps.Remove(pd["TOCAutoUpdate"]);
					updatedProps.Remove(pd["DocumentCompatibilityVersion"]);
					updatedProps.Remove(pd["DpiX"]);
					updatedProps.Remove(pd["DpiY"]);
					updatedProps.Remove(pd["CompanyName"]);
					updatedProps.Remove(pd["PageSettings"]);
					updatedProps.Remove(pd["SecuritySettings"]);
					updatedProps.Remove(pd["FontEmbeddingMode"]);
				}

				if (isDocx)
				{
					updatedProps.Remove(pd["Generator"]);
					updatedProps.Remove(pd["BaseUrl"]);
					updatedProps.Remove(pd["PageWidth"]);
					updatedProps.Remove(pd["PageHeight"]);
				}

				return new PropertyDescriptorCollection(updatedProps.ToArray());
			}
			return pd;
		}
	}

	internal sealed class ResourceDisplayNameAttribute : DisplayNameAttribute
	{
		private ResourceKey v;

		public ResourceDisplayNameAttribute(ResourceKey resourceKey)
		{
			v = resourceKey;
		}

		/// <summary>
		/// The text is fetched from resources each time DisplayName is read.
		/// </summary>
		public override string DisplayName => Page.AssemblyResources.Resources.GetString(v);
	}
}
