using System.ComponentModel;
using System.Drawing.Imaging;
using GrapeCity.ActiveReports.Core.Document;
using GrapeCity.ActiveReports.Core.Document.Drawing.Gdi;

namespace GrapeCity.ActiveReports.Win.Services
{
	/// <summary>
	/// Implementation of <see cref="IGdiTextLayoutServiceFactory"/> interface
	/// </summary>
	/// <remarks>
	/// This class is designed to be used via a DI container.
	/// </remarks>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class GdiTextLayoutServiceFactory : IGdiTextLayoutServiceFactory
	{
		/// <summary>
		/// The singleton instance
		/// </summary>
		public static readonly IGdiTextLayoutServiceFactory Instance = new GdiTextLayoutServiceFactory();

		/// <summary>
		/// The constructor is private, so Instance is the only object of this type.
		/// </summary>
		private GdiTextLayoutServiceFactory()
		{
			// Add this reference to keep System.Drawing.Primitives dll in the output folder
			var _ = typeof(Metafile).AssemblyQualifiedName;
		}

		/// <summary>
		/// Returns GDI implementation of <see cref="ITextLayoutService" />.
		/// </summary>
		/// <returns>GDI implementation of <see cref="ITextLayoutService" />.</returns>
		public ITextLayoutService Create()
		{
			// Every call returns the same shared layout service.
			return GdiTextLayoutService.Instance;
		}
	}
}
