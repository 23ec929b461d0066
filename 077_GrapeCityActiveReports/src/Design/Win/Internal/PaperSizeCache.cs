/*
 * Builds the paper size list on the first GetPaperSizes call and keeps it in a static field shared
 * by all instances. Entries whose PaperKind is the default value are dropped, and each remaining
 * entry is named from its GDI paper kind.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using System.Diagnostics.CodeAnalysis;
	using System.Linq;
	using GrapeCity.ActiveReports.Printing;
	using GrapeCity.ActiveReports.Win.Printing;

	internal class PaperSizeCache
	{
		[SuppressMessage( "Performance", "CA1810:Initialize reference type static fields inline" )]
		static PaperDescriptor[] _sizes;

		public PaperDescriptor[] GetPaperSizes()
		{
			return _sizes ?? ( _sizes = CreatePaperSizes() );
		}

		private static PaperDescriptor[] CreatePaperSizes()
		{
			return PaperSizesProvider.GetPaperSizes()
				.Where( a => a.PaperKind != default )
				.Select( a =>
				{
					a.PaperName = PaperSizeNameResolver.ResolvePaperName( PrintEnumConverter.ToGdi( a.PaperKind ) );
					return a;
				} )
				.ToArray();
		}
	}
}
