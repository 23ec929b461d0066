/*
 * Reads the older ReportItemDesigner section into a CustomDesignerConfigurationDictionary that
 * always begins with the built-in defaults from DesignReportingConfiguration.GetDefaultConfigs.
 * Each ReportItem child needs non-empty Name and Type attributes, looked up case-sensitively
 * through the attribute indexer, and a Type that resolves through Type.GetType. Entries failing
 * any of these checks are dropped without an error.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Reflection;
using System.Xml;

namespace GrapeCity.ActiveReports.Design.Configuration
{
	internal sealed class LegacyReportItemDesignerExtensionsConfigurationHandler : IConfigurationSectionHandler
	{
		private const string SectionName = "ReportItemDesigner";
		private const string NodeName = "ReportItem";
		private const string NameKey = "Name";
		private const string TypeKey = "Type";
		private const string BitmapResourceKey = "BitmapResource";

		/// <summary>
		/// Never returns null, so whenever this handler runs, CustomItemDesigners gets at least the
		/// eight defaults.
		/// </summary>
		object IConfigurationSectionHandler.Create(object parent, object configContext, XmlNode section)
		{
			// If there is no 'XmlNode' in ActiveReports.Design.config, still load the default customs to DesignReportingConfiguration
			return new CustomDesignerConfigurationDictionary(DesignReportingConfiguration.GetDefaultConfigs().Concat(ReadCustomDesigners(section)));
		}

		private static bool IsValidAttribute(XmlAttribute attribute)
		{
			return (attribute != null) && !string.IsNullOrEmpty(attribute.Value);
		}

		/// <summary>
		/// Collects entries in document order. Any exception while walking the nodes ends the loop,
		/// and the entries gathered up to that point are still returned.
		/// </summary>
		private IEnumerable<CustomDesignerConfig> ReadCustomDesigners(XmlNode section)
		{
			var configList = new List<CustomDesignerConfig>();
			try
			{
				foreach (XmlNode reportItemNode in section.SelectNodes(NodeName))
                {
                    if (IsValidAttribute(reportItemNode.Attributes[NameKey]) && IsValidAttribute(reportItemNode.Attributes[TypeKey]))
                    {
						string name = IsValidAttribute(reportItemNode.Attributes[NameKey]) ? reportItemNode.Attributes[NameKey].Value : "";
						string typeName = IsValidAttribute(reportItemNode.Attributes[TypeKey]) ? reportItemNode.Attributes[TypeKey].Value : "";
						// BitmapResource is optional and becomes an empty string when it is absent
						// or empty.
						string bitmapResource = IsValidAttribute(reportItemNode.Attributes[BitmapResourceKey]) ? reportItemNode.Attributes[BitmapResourceKey].Value : "";

						Type targetType = TryGetType(typeName);
						// if a user-defined type is detected, just skip.
						if (targetType != null)
						{
							configList.Add(new CustomDesignerConfig(name, targetType, bitmapResource, null, true));
						}

					}
				}
			}
			catch (Exception)
			{
                // If the file is modified somehow, should not interrupt.
            }
			return configList;
		}

		/// <summary>
		/// Resolves with throwOnError and ignoreCase both false, so an unknown or differently cased
		/// type name gives null. TargetInvocationException and ArgumentException are also turned
		/// into null.
		/// </summary>
		internal static Type TryGetType(string componentTypeName)
		{
			Type result = null;
			try
			{
				result = Type.GetType(componentTypeName, false, false);
			}
			catch (TargetInvocationException)
			{
				// type reflection of user-defined.
			}
			catch (ArgumentException)
			{
				// probably will happen in library calling here.
			}
			return result;
		}
	}
}
