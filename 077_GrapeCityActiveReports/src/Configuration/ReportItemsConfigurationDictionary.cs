using GrapeCity.ActiveReports.Rendering.Components;
using System;
using System.Collections;

namespace GrapeCity.ActiveReports.Configuration
{
	/// <summary>
	/// A simple data transfer class to share custom report items mappings between all of the ActiveReports assemblies.
	/// </summary>
	public sealed class ReportItemsConfigurationDictionary
	{
		/// <summary>
		/// The two tables are kept as inverse maps. Every name-to-type entry has a matching
		/// type-to-name entry.
		/// </summary>
		private readonly IDictionary _typeNameToReportItemType = new Hashtable();
		private readonly IDictionary _reportItemTypeToTypeName = new Hashtable();

		internal ReportItemsConfigurationDictionary(string[] additionalCustomReportItemNames, Type[] additionalCustomReportItemTypes)
		{
			foreach (var reportItemType in RenderReportItemFactory.GetBuildInCustomReportItemTypes())
			{
				// Built-in items go in first, so a custom name that matches a built-in one
				// replaces it.
				AddEntry(reportItemType.Key, reportItemType.Value);
			}


			if (additionalCustomReportItemNames != null && additionalCustomReportItemNames.Length > 0 && additionalCustomReportItemTypes != null && additionalCustomReportItemTypes.Length > 0)
			{
				// If the two arrays differ in length, the extra items in the longer one are
				// ignored. For example, 3 names and 2 types give 2 entries.
				int itemCount = Math.Min(additionalCustomReportItemNames.Length, additionalCustomReportItemTypes.Length);
				for (int i = 0; i < itemCount; i++)
				{
					AddEntry(additionalCustomReportItemNames[i], additionalCustomReportItemTypes[i]);
				}
			}
		}

		private void AddEntry(string customTypeName, Type reportItemType)
		{
			// A later entry overwrites an earlier one. If one type is given two names, the reverse
			// lookup returns the last name added.
			_typeNameToReportItemType[customTypeName] = reportItemType;
			_reportItemTypeToTypeName[reportItemType] = customTypeName;
		}

		/// <summary>
		/// Retrieves the type for a custom report item that was determined by it's metadata type attribute.
		/// </summary>
		/// <param name="customReportItemTypeName">The name of the custom report item type.</param>
		/// <returns>Returns the type for the specified report item.</returns> 
		public Type GetReportItemForCustomTypeName(string customReportItemTypeName)
		{
			// Unknown names return null. A null name throws, because Hashtable rejects null keys.
			return _typeNameToReportItemType[customReportItemTypeName] as Type;
		}

		/// <summary>
		/// Retrieves the custom type attribute name for a custom report item that inherits from <see cref="GrapeCity.ActiveReports.Rendering.Components.RenderCustomReportItem"/>.
		/// </summary>
		/// <param name="reportItemType">The custom RenderReportItem type.</param>
		/// <returns>Returns null if the reportItemType is not a type that inherits from <see cref="GrapeCity.ActiveReports.Rendering.Components.RenderCustomReportItem"/>, otherwise the corresponding type attribute name.</returns>
		public string GetCustomTypeNameForReportItem(Type reportItemType)
		{
			return _reportItemTypeToTypeName[reportItemType] as string;
		}
	}
}
