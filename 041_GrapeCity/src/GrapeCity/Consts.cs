/*
 * Gathers compile-time string constants: assembly names, public key tokens and a public key. Each
 * of the seven AssemblyInfo strings concatenates prefix, a dot-separated assembly name, ",
 * PublicKey=" and PublicKey. Changing prefix or PublicKey therefore changes all seven at once.
 * Because every piece is const, the concatenations are constants too and may appear in attribute
 * arguments.
 */
namespace GrapeCity
{
    internal static class Consts
    {
		public const string PreviewGeneratorCore = "PreviewGeneratorCore";
		//--->ForDesigner
		public const string WpfSurfaceAssemblyName = "WpfSurface";
		public const string XDesProcAssemblyName = "XDesProc";
		public const string DesignToolsServerAssemblyName = "DesignToolsServer";
        //<---ForDesigner

        //blend 
        public const string BlendAssemblyName = "Blend";
        /// <summary>
        /// Both tokens are sixteen hex digits, the eight-byte form of a public key token.
        /// </summary>
        public const string BlendAssemblyPublicToken = "31bf3856ad364e35";

        public const string PublicKeyToken = "cc4967777c49a3ff";
        /// <summary>
        /// Kept as one unbroken hex string so it can be appended verbatim after "PublicKey=".
        /// </summary>
        public const string PublicKey = "0024000004800000940000000602000000240000525341310004000001000100BB67C7E8F5D1E82A067C1ECB6FFB56ACED7EAC9802B3C54F60BF49E73D0FB7ADF624EABFF0E6F68EA80A7D8B4E17D2855A7F5001CB4E178CA972C23E406E1B657581067C3E16EE6A9C34F065531B0778F15391F77A0207CA2532E484BFDED7002CE3BEF524C1721187CBFFDADD863860C455CE675679164F313329A8B96E0DB5";
        public const string prefix = "SOLDENIX"; //$Codesign
		public const string WpfViewerExeAssemblyName = "ActiveReports.WpfViewer";
		public const string ViewerExeAssemblyName = "ActiveReports.Viewer";
		public const string DesignerExeAssemblyName = "ActiveReports.DesignerClassic";
        public const string AdvancedDesignerExeAssemblyName = "ActiveReports.Designer";


		/// <summary>
		/// Only the middle assembly name differs among these seven constants.
		/// </summary>
		public const string ViewerAssemblyInfo = prefix + ".ActiveReports.Viewer.Win, PublicKey=" + PublicKey; //$Codesign
		public const string DesignAssemblyInfo = prefix + ".ActiveReports.Design.Win, PublicKey=" + PublicKey; //$Codesign

		public const string WpfViewerAssemblyInfo = prefix + ".ActiveReports.Viewer.Wpf, PublicKey=" + PublicKey; //$Codesign
		public const string PdfAssemblyInfo = prefix + ".ActiveReports.Export.Pdf, PublicKey=" + PublicKey; //$Codesign
		public const string VSPackageAssemblyInfo = prefix + ".ActiveReports.VisualStudio, PublicKey=" + PublicKey; //$Codesign

		public const string LicensingWinAssemblyInfo = prefix + ".ActiveReports.Licensing.Win, PublicKey=" + PublicKey; //$Codesign
		public const string LicensingWebAssemblyInfo = prefix + ".ActiveReports.Licensing.Web, PublicKey=" + PublicKey; //$Codesign
	}
}
