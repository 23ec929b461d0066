using System.ComponentModel;
using GrapeCity.ActiveReports.Document;
using IDocumentModel = GrapeCity.Viewer.Common.Model.DocumentModel;

namespace GrapeCity.Viewer.Common {
	/// <summary>
	/// An object provides an access to page images for a document.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class NullRenderer: IDocumentRenderer {
		/// <summary>
		/// Represents an empty renderer.
		/// </summary>
		public static readonly IDocumentRenderer Instance = new NullRenderer();

		/// <summary>
		/// Page count. In case of rdf or pgf document, <see langword="null"/> returned when count is unknown until rendering process completed.
		/// </summary>
		public int? PageCount => null;

		/// <summary>
		/// Every NullPage is equal to every other and hashes to 0, so caches treat all of them as
		/// one page.
		/// </summary>
		class NullPage: CachedPageView {
			public NullPage() : base(DeviceKind.Screen) { }
			/// <summary>
			/// An empty size means an empty-page view.
			/// </summary>
			public override Size Size => Size.Empty;
			/// <summary>
			/// The page is its own cached copy. Dispose does nothing, so sharing one instance is
			/// harmless.
			/// </summary>
			public override CachedPageView AsCachable(Implementation.CacheFormat format) => this;
			public override void Dispose() { }

			public override bool Equals(object obj) => obj is NullPage;
			public override int GetHashCode() => 0;
		}

		/// <summary>
		/// Creates a new PageView from this pages. 
		/// </summary>
		/// <param name="index">Zero-based page index.</param>
		/// <returns>A new view if specified page is exists or <see langword="null"/>.</returns>
		public PageView RenderPage(int index) => new NullPage();


		/// <summary>
		/// The constructor is private, so Instance is the only renderer. The factory always hands
		/// out that shared object.
		/// </summary>
		private NullRenderer() { }

		/// <summary>
		/// A <see cref="IDocumentRendererFactory"/> that produce empty renderer.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public sealed class Factory : IDocumentRendererFactory {
			/// <summary>
			/// Create a <see cref="IDocumentRenderer"/> to render specified document.
			/// </summary>
			/// <param name="context">The application context.</param>
			/// <param name="document">The document <see cref="IDocumentModel"/>.</param>
			/// <returns>a empty renderer</returns>
			public IDocumentRenderer Create(IApplicationContext context, IDocumentModel document) => Instance;
			/// <summary>
			/// Create a <see cref="IDocumentRenderer"/> to render specified document on given device.
			/// </summary>
			/// <param name="context">The application context.</param>
			/// <param name="document">The document <see cref="IDocumentModel"/>.</param>
			///  <param name="device">for which the output will be rendered.</param>
			/// <returns>a empty renderer</returns>
			public IDocumentRenderer Create(IApplicationContext context, IDocumentModel document, DeviceKind device) => Instance;
		}
	}
}
