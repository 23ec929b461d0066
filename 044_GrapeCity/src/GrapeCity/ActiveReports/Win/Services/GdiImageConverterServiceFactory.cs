using System.ComponentModel;
using System.Drawing.Imaging;
using GrapeCity.ActiveReports.Core.Document;
using GrapeCity.ActiveReports.Core.Document.Drawing.Gdi;

namespace GrapeCity.ActiveReports.Win.Services
{
	/// <summary>
	/// Implementation of <see cref="IGdiImageConvertServiceFactory" /> interface
	/// </summary>
	/// <remarks>
	/// This class is designed to be used via a DI container.
	/// </remarks>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class GdiImageConverterServiceFactory : IGdiImageConvertServiceFactory
	{
		/// <summary>
		/// The singleton instance
		/// </summary>
		public static readonly IGdiImageConvertServiceFactory Instance = new GdiImageConverterServiceFactory();

		/// <summary>
		/// The constructor is private, so Instance is the only object of this type.
		/// </summary>
		private GdiImageConverterServiceFactory()
		{
			// Add this reference to keep System.Drawing.Primitives dll in the output folder
			var _ = typeof(Metafile).AssemblyQualifiedName;
		}

		/// <summary>
		/// Returns GDI implementation of image conversion service.
		/// </summary>
		/// <returns>GDI implementation of image conversion service.</returns>
		public IImageConverterService Create()
		{
			// Every call returns the same shared converter.
			return GdiImageConverterService.Instance;
		}
	}
}
