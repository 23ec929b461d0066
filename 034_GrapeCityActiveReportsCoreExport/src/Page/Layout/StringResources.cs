/*
 * Looks up strings by id from the assembly's embedded Strings resource through one shared
 * ResourceManager.
 */
namespace GrapeCity.ActiveReports.Core.Export.Word.Page.Layout
{
	using System.Resources;

	/// <summary>
	/// Summary description for Messages string resource class.
	/// </summary>
	internal class StringResources
	{
		private static readonly ResourceManager Manager = new ResourceManager("GrapeCity.ActiveReports.Core.Export.Word.AssemblyResources.Strings", System.Reflection.Assembly.GetExecutingAssembly());

		public static string GetString(string id)
		{
			// Uses the current UI culture and returns null when no resource has this id.
			return Manager.GetString(id);
		}
	}
}
