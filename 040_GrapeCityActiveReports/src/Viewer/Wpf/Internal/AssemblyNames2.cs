#region ConstantsClass

namespace GrapeCity.ActiveReports.Viewer.Wpf.Internal
{
    /// <summary>
    /// Constant values for the GrapeCity.ActiveReports namespace.
    /// </summary>
	internal static class AssemblyNames2
	{
		/// <summary>
		/// PreviewGeneratorCore file name
		/// </summary>
		public const string PreviewGeneratorCore = "PreviewGeneratorCore";
		/// <summary>
		/// WpfSurface file name
		/// </summary>
		public const string WpfSurfaceAssemblyName = "WpfSurface";
		/// <summary>
		/// XDesProc file name
		/// </summary>
		public const string XDesProcAssemblyName = "XDesProc";
		/// <summary>
		/// DesignToolsServer file nam
		/// </summary>
		public const string DesignToolsServerAssemblyName = "DesignToolsServer";
		/// <summary>
		/// Blend file name
		/// </summary>
		public const string BlendAssemblyName = "Blend";
        /// <summary>
        /// Blend assembly public token
        /// </summary>
        public const string BlendAssemblyPublicToken = "31bf3856ad364e35";
		/// <summary>
		/// The public key token
		/// </summary>
		public const string PublicKeyToken = "cc4967777c49a3ff";
		/// <summary>
		/// The public key
		/// </summary>
		public const string PublicKey = "0024000004800000940000000602000000240000525341310004000001000100BB67C7E8F5D1E82A067C1ECB6FFB56ACED7EAC"
				+ "9802B3C54F60BF49E73D0FB7ADF624EABFF0E6F68EA80A7D8B4E17D2855A7F5001CB4E178CA972C23E406E1"
				+ "B657581067C3E16EE6A9C34F065531B0778F15391F77A0207CA2532E484BFDED7002CE3BEF524C1721187CBF"
				+ "FDADD863860C455CE675679164F313329A8B96E0DB5";
		/// <summary>
		/// The prefix name
		/// </summary>
		public const string prefix = "SOLDENIX";
		/// <summary>
		/// The Wpf Viewer executable file assembly name
		/// </summary>
		public const string WpfViewerExeAssemblyName = "ActiveReports.WpfViewer";
		/// <summary>
		/// The Viewer executable file assembly name
		/// </summary>
		public const string ViewerExeAssemblyName = "ActiveReports.Viewer";
		/// <summary>
		/// The Classic Designer executable file assembly name
		/// </summary>
		public const string DesignerExeAssemblyName = "ActiveReports.DesignerClassic";
		/// <summary>
		/// The Advanced Designer executable file assembly name
		/// </summary>
		public const string AdvancedDesignerExeAssemblyName = "ActiveReports.Designer";
		/// <summary>
		/// The assembly name and culture for Viewer
		/// </summary>
		public const string ViewerAssemblyInfo = "SOLDENIX.ActiveReports.Viewer.Win" + ", PublicKey=" + PublicKey;

		/// <summary>
		/// The assembly name and culture for Designer
		/// </summary>
		public const string DesignAssemblyInfo = "SOLDENIX.ActiveReports.Design.Win" +
			", PublicKey=" + PublicKey;

		/// <summary>
		/// The assembly name and culture for WpfViewer
		/// </summary>
		public const string WpfViewerAssemblyInfo = "SOLDENIX.ActiveReports.Viewer.Wpf" +
			", PublicKey=" + PublicKey;

		/// <summary>
		/// The assembly name for Pdf export
		/// </summary>
		public const string PdfAssemblyInfo = "SOLDENIX.ActiveReports.Export.Pdf" +
			", PublicKey=" + PublicKey;

		/// <summary>
		/// The assembly name and culture for VSPackage
		/// </summary>
		public const string VSPackageAssemblyInfo = "SOLDENIX.ActiveReports.VisualStudio" +
			", PublicKey=" + PublicKey;

		/// <summary>
		/// The assembly name for Windows licensing library
		/// </summary>
		public const string LicensingWinAssemblyInfo = "SOLDENIX.ActiveReports.Licensing.Win" +
			", PublicKey=" + PublicKey;

		/// <summary>
		/// The assembly name for Web licensing library
		/// </summary>
		public const string LicensingWebAssemblyInfo = "SOLDENIX.ActiveReports.Licensing.Web" + 
			", PublicKey=" + PublicKey;
	}
}
#endregion ConstantsClass
