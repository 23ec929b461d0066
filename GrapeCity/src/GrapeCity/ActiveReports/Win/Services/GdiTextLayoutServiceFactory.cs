using System.ComponentModel;
using System.Drawing.Imaging;
using GrapeCity.ActiveReports.Core.Document;
using GrapeCity.ActiveReports.Core.Document.Drawing.Gdi;

namespace GrapeCity.ActiveReports.Win.Services
{
	/// <summary>
	/// Provides <see cref="ITextLayoutService"/> instances on Windows.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
#pragma warning disable CS1591
	public sealed class GdiTextLayoutServiceFactory : IGdiTextLayoutServiceFactory
	{
		/// <summary>
		/// Private constructor; callers use the shared Instance field.
		/// </summary>
		private GdiTextLayoutServiceFactory()
		{
			// ReSharper disable once UnusedVariable
			var dummy = typeof(Metafile).AssemblyQualifiedName;//force reference to GDI+
		}

		public static readonly IGdiTextLayoutServiceFactory Instance = new GdiTextLayoutServiceFactory();

		/// <summary>
		/// Always returns the same shared layout service, not a new one.
		/// </summary>
		public ITextLayoutService Create()
		{
			return GdiTextLayoutService.Instance;
		}
	}
#pragma warning restore CS1591
}
