/*
 * Holds compile-time string constants that name assemblies and processes, along with a strong-name
 * public key token and the full public key. The assembly-info strings at the end join an assembly
 * name to that full key. Every member is const, so the compiler copies each value into any
 * assembly that references it. After changing a value, rebuild those users, or they keep the old
 * text.
 */
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal static class AssemblyNames
	{
		/// <summary>
		/// The assembly-info strings below spell this prefix out literally rather than referencing
		/// the constant, so the two must be edited together.
		/// </summary>
		public const string prefix = "SOLDENIX";

		public const string WpfViewerExeAssemblyName = "ActiveReports.WpfViewer";
		public const string ViewerExeAssemblyName = "ActiveReports.Viewer";
		public const string DesignerExeAssemblyName = "ActiveReports.DesignerClassic";
		public const string AdvancedDesignerExeAssemblyName = "ActiveReports.Designer";
		public const string PreviewGeneratorCore = "PreviewGeneratorCore";

		public const string WpfSurfaceAssemblyName = "WpfSurface";

		public const string XDesProcAssemblyName = "XDesProc";
		public const string DesignToolsServerAssemblyName = "DesignToolsServer";
		public const string BlendAssemblyName = "Blend";
		public const string BlendAssemblyPublicToken = "31bf3856ad364e35";

		/// <summary>
		/// This is the short token form of the key, kept apart from the full PublicKey string
		/// below.
		/// </summary>
		public const string PublicKeyToken = "cc4967777c49a3ff";
		public const string PublicKey = "0024000004800000940000000602000000240000525341310004000001000100BB67C7E8F5D1E82A067C1ECB6FFB56ACED7EAC9802B3C54F60BF49E73D0FB7ADF624EABFF0E6F68EA80A7D8B4E17D2855A7F5001CB4E178CA972C23E406E1B657581067C3E16EE6A9C34F065531B0778F15391F77A0207CA2532E484BFDED7002CE3BEF524C1721187CBFFDADD863860C455CE675679164F313329A8B96E0DB5";
		/// <summary>
		/// Each info string has the form "Name, PublicKey=" plus the full key, built by const
		/// concatenation at compile time. This is the format that InternalsVisibleTo accepts.
		/// </summary>
		public const string ViewerAssemblyInfo = "SOLDENIX.ActiveReports.Viewer.Win, PublicKey=" + PublicKey;
		public const string DesignAssemblyInfo = "SOLDENIX.ActiveReports.Design.Win, PublicKey=" + PublicKey;
		public const string WpfViewerAssemblyInfo = "SOLDENIX.ActiveReports.Viewer.Wpf, PublicKey=" + PublicKey;
		public const string PdfAssemblyInfo = "SOLDENIX.ActiveReports.Export.Pdf, PublicKey=" + PublicKey;
		public const string VSPackageAssemblyInfo = "SOLDENIX.ActiveReports.VisualStudio, PublicKey=" + PublicKey;
		public const string LicensingWinAssemblyInfo = "SOLDENIX.ActiveReports.Licensing.Win, PublicKey=" + PublicKey;
		public const string LicensingWebAssemblyInfo = "SOLDENIX.ActiveReports.Licensing.Web, PublicKey=" + PublicKey;
	}
}
