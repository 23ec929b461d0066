/*
 * Shows Page.Settings as an expandable object and hides some of its property descriptors depending
 * on the object's current state. For PDF/A and PDF/UA it also clears both added-document settings,
 * so reading the properties changes the object.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using GrapeCity.ActiveReports.Export.Pdf.Page;

namespace GrapeCity.ActiveReports.Export.Pdf.Internal
{
	internal sealed class SettingsTypeConverter : ExpandableObjectConverter
	{
		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
		{
			var properties = base.GetProperties(context, value, attributes);
			if (value is Page.Settings)
			{
				var settings = value as Page.Settings;
				// The base collection is copied to an array and then a list, so descriptors can be
				// removed before a new collection is built.
				var descriptors = new PropertyDescriptor[properties.Count];
				properties.CopyTo(descriptors, 0);
				var filteredProperties = new List<PropertyDescriptor>(descriptors);
				// A fixed page layout hides page size, margins and SizeToFit.
				if (settings.FixedPageLayout == true)
				{
					// The indexer returns null for an absent name, and removing null from the list
					// leaves it unchanged.
					filteredProperties.Remove(properties[SettingNames.MarginBottom]);
					filteredProperties.Remove(properties[SettingNames.MarginTop]);
					filteredProperties.Remove(properties[SettingNames.MarginLeft]);
					filteredProperties.Remove(properties[SettingNames.MarginRight]);
					filteredProperties.Remove(properties[SettingNames.PageWidth]);
					filteredProperties.Remove(properties[SettingNames.PageHeight]);
					filteredProperties.Remove(properties[SettingNames.SizeToFit]);
				}
				// FixedPageLayout and Compression are always hidden, whatever the state.
				filteredProperties.Remove(properties[SettingNames.FixedPageLayout]);
				filteredProperties.Remove(properties[SettingNames.Compression]);
				if (settings.IsPdfA || settings.IsPdfUA)
				{
					filteredProperties.Remove(properties["DocumentToAddAfterReport"]);
					filteredProperties.Remove(properties["DocumentToAddBeforeReport"]);
					// Clearing these as well keeps hidden values from staying set on a PDF/A or
					// PDF/UA document.
					settings.DocumentToAddAfterReport = null;
					settings.DocumentToAddBeforeReport = null;
				}
				return new PropertyDescriptorCollection(filteredProperties.ToArray());
			}
			return properties;
		}
	}
}
