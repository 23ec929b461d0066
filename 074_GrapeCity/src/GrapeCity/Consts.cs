namespace GrapeCity
{
    /// <summary>
    /// Contains assembly names, directories, etc.
    /// </summary>
    internal static class Consts
    {
        #region DP-XXXX
        public const string PreviewGeneratorCore = "PreviewGeneratorCore";
        #endregion

        #region DesignTool


        public const string WpfSurfaceAssemblyName = "WpfSurface";
        public const string XDesProcAssemblyName = "XDesProc";
        public const string DesignToolsServerAssemblyName = "DesignToolsServer";

        public const string BlendAssemblyName = "Blend";
        /// <summary>
        /// Blend uses its own token, separate from the product PublicKeyToken.
        /// </summary>
        public const string BlendAssemblyPublicToken = "31bf3856ad364e35";
        #endregion

        #region Product
        /// <summary>
        /// Short token form of the product signing identity. Keep it consistent with PublicKey when
        /// the signing key changes.
        /// </summary>
        public const string PublicKeyToken = "cc4967777c49a3ff";
        public const string PublicKey = "0024000004800000940000000602000000240000525341310004000001000100BB67C7E8F5D1E82A067C1ECB6FFB56ACED7EAC9802B3C54F60BF49E73D0FB7ADF624EABFF0E6F68EA80A7D8B4E17D2855A7F5001CB4E178CA972C23E406E1B657581067C3E16EE6A9C34F065531B0778F15391F77A0207CA2532E484BFDED7002CE3BEF524C1721187CBFFDADD863860C455CE675679164F313329A8B96E0DB5";

        /// <summary>
        /// Prepended to every assembly name below. Changing it renames all the assembly identities
        /// at once.
        /// </summary>
        public const string prefix = "SOLDENIX";

        public const string WpfViewerExeAssemblyName = "ActiveReports.WpfViewer";
        public const string ViewerExeAssemblyName = "ActiveReports.Viewer";
        public const string DesignerExeAssemblyName = "ActiveReports.DesignerClassic";
        public const string AdvancedDesignerExeAssemblyName = "ActiveReports.Designer";
        #endregion

        #region Assembly info
        /// <summary>
        /// Each entry has the form "Name, PublicKey=&lt;hex&gt;", the form InternalsVisibleTo
        /// accepts. It takes the full public key, not the token, so PublicKey must stay the
        /// complete key.
        /// </summary>
        public const string ViewerAssemblyInfo = prefix + ".ActiveReports.Viewer.Win, PublicKey=" + PublicKey;
        public const string DesignAssemblyInfo = prefix + ".ActiveReports.Design.Win, PublicKey=" + PublicKey;
        public const string WpfViewerAssemblyInfo = prefix + ".ActiveReports.Viewer.Wpf, PublicKey=" + PublicKey;
        public const string PdfAssemblyInfo = prefix + ".ActiveReports.Export.Pdf, PublicKey=" + PublicKey;
        public const string VSPackageAssemblyInfo = prefix + ".ActiveReports.VisualStudio, PublicKey=" + PublicKey;
        public const string LicensingWinAssemblyInfo = prefix + ".ActiveReports.Licensing.Win, PublicKey=" + PublicKey;
        public const string LicensingWebAssemblyInfo = prefix + ".ActiveReports.Licensing.Web, PublicKey=" + PublicKey;
        #endregion
    }
}
