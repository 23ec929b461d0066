/*
 * Exposes one shared factory whose Create returns the shared GdiImageConverterService.Instance
 * rather than a new converter per call. The private constructor only touches the Metafile type, so
 * Instance is the only way to get the factory.
 */
using System.ComponentModel;
using System.Drawing.Imaging;
using GrapeCity.ActiveReports.Core.Document;
using GrapeCity.ActiveReports.Core.Document.Drawing.Gdi;

namespace GrapeCity.ActiveReports.Win.Services
{
	/// <summary>
	/// Provides <see cref="IImageConverterService"/> instances on Windows.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
#pragma warning disable CS1591
	public sealed class GdiImageConverterServiceFactory : IGdiImageConvertServiceFactory
	{
		private GdiImageConverterServiceFactory()
		{
			// ReSharper disable once UnusedVariable
			var dummy = typeof(Metafile).AssemblyQualifiedName;//force reference to GDI+
		}

		public static readonly IGdiImageConvertServiceFactory Instance = new GdiImageConverterServiceFactory();

		public IImageConverterService Create()
		{
			return GdiImageConverterService.Instance;
		}
	}
#pragma warning restore CS1591
}
