/*
 * Looks up descriptions for the designer properties in the Windows Forms design resource set. When
 * a key is not found, it falls back to built-in English text.
 */
using System.ComponentModel.Design;
using System.Resources;
using System.Windows.Forms.Design;

namespace GrapeCity.ActiveReports.RoslynSerializer.Common.TypeDescriptors
{
	internal class WinformsDesignerResources
	{
		private static ResourceManager resourceManager;

		/// <summary>
		/// Created lazily on first use over the "System.Design" resources in the assembly that
		/// contains ControlDesigner, then reused.
		/// </summary>
		private static ResourceManager ResourceManager => resourceManager ?? (resourceManager = new ResourceManager("System.Design", typeof(ControlDesigner).Assembly));

		public static string GetModifiersPropertyDescription()
		{
			// GetString returns null for an absent key, which selects the fallback text.
			return ResourceManager.GetString("CodeDomDesignerLoaderPropModifiers") ?? "Indicates the visibility level of the object.";
		}

		public static string GetLocalizablePropertyDescription()
		{
			return ResourceManager.GetString("LocalizationProviderLocalizableDescr") ?? "Indicates whether the object can be localized.";
		}

		public static string GetLanguagePropertyDescription()
		{
			return ResourceManager.GetString("LocalizationProviderLanguageDescr") ?? "Indicates the programming language used for the code generation.";
		}
	}
}
