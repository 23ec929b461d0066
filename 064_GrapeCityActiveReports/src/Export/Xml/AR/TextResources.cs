namespace GrapeCity.ActiveReports.Export.Xml.AR
{
	using System.Globalization;
	using System.Resources;

	/// <summary>
	/// The section text export's strings, held in the text export's string table (DDR/AssemblyResources/Resources.resx).
	/// </summary>
	internal static class TextResources
	{
		internal static ResourceManager ResourceManager => DDR.AssemblyResources.Resources.ResourceManager;

		internal static CultureInfo Culture { get; set; }

		internal static string ArgumentCannotBeEmpty => ResourceManager.GetString("ArgumentCannotBeEmpty", Culture);

		internal static string BadRelativePath => ResourceManager.GetString("BadRelativePath", Culture);
	}
}
