namespace GrapeCity.ActiveReports.Win.Services
{
    using Document;
    using Core.Document;
    using Core.Document.Drawing.Gdi;
    using System.ComponentModel;
    using System.Drawing.Imaging;

#if !DEBUG    // hide in release version
    [EditorBrowsable(EditorBrowsableState.Never)]
#endif
    /// <summary>
    /// Gdi <see cref="IImageConverterService"/> factory.
    /// </summary>
    public sealed class GdiImageConverterServiceFactory : IGdiImageConvertServiceFactory
    {
        /// <summary>
        /// Instance of <see cref="IGdiImageConvertServiceFactory"/>.
        /// </summary>
        public static readonly IGdiImageConvertServiceFactory Instance = new GdiImageConverterServiceFactory();

        private GdiImageConverterServiceFactory()
        {
            //Loading the assemblies at an early stage (BEFORE using "ImageRendererFactory.CreateRenderer(mimeType)" in an external assembly module and AFTER giving the library to the developer)
            //Assists to avoid performance issues when using dynamic load assembly (
            var t = typeof(Metafile).AssemblyQualifiedName;
        }

        /// <summary>
        /// Gets Gdi <see cref="IImageConverterService"/>.
        /// </summary>
        public GrapeCity.ActiveReports.Core.Document.IImageConverterService Create() => GdiImageConverterService.Instance;
    }

#if !DEBUG    // hide in release version
    [EditorBrowsable(EditorBrowsableState.Never)]
#endif
    /// <summary>
    /// Gdi <see cref="IGdiTextLayoutServiceFactory"/> factory.
    /// </summary>
    public sealed class GdiTextLayoutServiceFactory : IGdiTextLayoutServiceFactory
    {
        /// <summary>
        /// Instance of <see cref="IGdiTextLayoutServiceFactory"/>.
        /// </summary>
        public static readonly IGdiTextLayoutServiceFactory Instance = new GdiTextLayoutServiceFactory();

        private GdiTextLayoutServiceFactory()
        {
            //Loading the assemblies at an early stage (BEFORE using "ImageRendererFactory.CreateRenderer(mimeType)" in an external assembly module and AFTER giving the library to the developer)
            //Assists to avoid performance issues when using dynamic load assembly (
            var t = typeof(Metafile).AssemblyQualifiedName;
        }

        /// <summary>
        /// Gets Gdi <see cref="ITextLayoutService"/>.
        /// </summary>
        public ITextLayoutService Create() => GdiTextLayoutService.Instance;
    }
}
