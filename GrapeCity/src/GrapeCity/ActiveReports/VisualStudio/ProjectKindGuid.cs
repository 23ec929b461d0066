using System.Diagnostics.CodeAnalysis;

namespace GrapeCity.ActiveReports.VisualStudio
{
	/// <summary>
	/// Provides the project kind GUIDs.
	/// </summary>
	public static class ProjectKindGuid
	{
		/// <summary>
		/// Gets the GUID of the Visual Basic .NET project kind.
		/// </summary>
		public const string VisualBasic = "{F184B08F-C81C-45F6-A57F-5ABD9991F28F}";

		/// <summary>
		/// Gets the GUID of the C# project kind.
		/// </summary>
		public const string CSharp = "{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}";

		/// <summary>
		/// Gets the GUID of the website project kind.
		/// </summary>
		public const string StrProjectKindWebSite = "{E24C65DC-7377-472B-9ABA-BC803B73C61A}";

		/// <summary>
		/// Gets the GUID of the web application project kind.
		/// </summary>
		public const string StrProjectKindWebApplication = "{349c5851-65df-11da-9384-00065b846f21}";
	}
}
