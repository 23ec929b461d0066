using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.Resources.Toolbox;

namespace GrapeCity.ActiveReports.Design.DesignerHost
{
	/// <summary>
	/// The numbering the report item factories build new item names from (declared nowhere; written
	/// from its callers, ReportItemFactory's and the wizard's name creation services): the name
	/// prefix of a type (its toolbox resource name, else the type name, as NameCreationService2
	/// names items) and the first number that gives a name no existing component has.
	/// </summary>
	internal sealed partial class NameCreationService
	{
		/// <summary>
		/// Returns the lowest number n from 1 for which prefix + n names no component of
		/// <paramref name="components"/> (compared ignoring case), with the prefix.
		/// </summary>
		public static (int Index, string Prefix) GetUniqueId(ComponentCollection components, Type type)
		{
			if (type == null)
				throw new ArgumentNullException(nameof(type));
			var prefix = ToolboxResources.ResourceManager.GetString(type.Name) ?? type.Name;
			var index = 1;
			while (NameExists(components, prefix + index))
				index++;
			return (index, prefix);
		}

		private static bool NameExists(ComponentCollection components, string name)
		{
			if (components == null)
				return false;
			foreach (IComponent component in components)
			{
				if (string.Equals(component?.Site?.Name, name, StringComparison.OrdinalIgnoreCase))
					return true;
			}
			return false;
		}
	}
}
