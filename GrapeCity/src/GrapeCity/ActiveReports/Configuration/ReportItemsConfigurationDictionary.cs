using GrapeCity.ActiveReports.Rendering.Components;
using System;
using System.Collections;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Configuration
{
	///<summary>
	///Provides a name for the specified CustomReportItem and detects CustomReportItem types.
	///</summary>
	///<remarks>A property of this type is used to pass user-defined CustomReportItem types to the report engine. Use this instead of 
	///<see cref="AppSettings.CustomReportItems"/> if it is inconvenient to change the application configuration file.
	///You must specify CustomReportItem types using the property of this type before running a report. If CustomReportItem types are
	///defined both in the application configuration file and via this class, the types defined in the application configuration file are
	///ignored. If the specified CustomReportItem is not registered as a CustomReportItem type in either the application configuration file or
	///via the property of this type, an exception will be thrown when the report is executed.</remarks>
	public sealed class ReportItemsConfigurationDictionary
	{
		readonly IDictionary _typeNameToReportItemType = new Hashtable();
		readonly IDictionary _reportItemTypeToTypeName = new Hashtable();

		/// <summary>
		/// Built-in items are added first, so a custom entry with the same name or type overwrites
		/// them. Pairs are matched by index, and any extra names or types are ignored.
		/// </summary>
		internal ReportItemsConfigurationDictionary(string[] customTypeNames, Type[] reportItemTypes)
		{
			foreach (KeyValuePair<string, Type> buildInType in RenderReportItemFactory.GetBuildInCustomReportItemTypes())
				AddEntry(buildInType.Key, buildInType.Value);

			if (customTypeNames != null && customTypeNames.Length > 0 && reportItemTypes != null && reportItemTypes.Length > 0)
			{
				// For example, 3 names and 2 types register only the first 2 pairs.
				int count = Math.Min(customTypeNames.Length, reportItemTypes.Length);

				for (int i = 0; i < count; i++)
					AddEntry(customTypeNames[i], reportItemTypes[i]);
			}
		}

		/// <summary>
		/// Both maps are kept in step so lookups work in either direction. Re-adding a name leaves
		/// any old reverse entry for its previous type in place.
		/// </summary>
		void AddEntry(string typeName, Type reportItemType)
		{
			this._typeNameToReportItemType[typeName] = reportItemType;
			this._reportItemTypeToTypeName[reportItemType] = typeName;
		}

		///<summary>
		///Returns the custom CustomReportItem type name for the given CustomReportItem type.
		///</summary>
		///<param name="customReportItemTypeName">A string containing the name of the CustomReportItem type.</param>
		///<returns>The <see cref="System.Type"/> of the CustomReportItem type with the specified name.</returns>
		///<seealso cref="GetCustomTypeNameForReportItem"/>
		public Type GetReportItemForCustomTypeName(string customReportItemTypeName)
		{
			// Can return null
			return _typeNameToReportItemType[customReportItemTypeName] as Type;
		}

		///<summary>
		///Returns the name of case-sensitive custom CustomReportItem type for the given CustomReportItem type.
		///</summary>
		///<remarks>This method returns null if no name for the specified type is found.</remarks>
		///<param name="reportItemType">A <see cref="System.Type"/> of the CustomReportItem type.</param>
		///<returns>The name of the CustomReportItem type for the CustomReportItem type specified by <paramref name="reportItemType"/>.</returns>
		///<seealso cref="GetReportItemForCustomTypeName"/>
		public string GetCustomTypeNameForReportItem(Type reportItemType)
		{
			// Can return null
			return _reportItemTypeToTypeName[reportItemType] as string;
		}
	}
}
