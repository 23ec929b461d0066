using System;
using GrapeCity.Viewer.Common.Implementation;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.Viewer.Common
{
	/// <summary>
	///     Render document page for provided InputCommand object.
	/// </summary>
	public interface IDocumentRenderer
	{
		/// <summary>
		///     Page count of the document.
		/// </summary>
		int? PageCount { get; }

		/// <summary>
		///     Renders specific page of the document
		/// </summary>
		/// <param name="index">
		///     Index of page (0-based).
		/// </param>
		/// <returns><see cref="PageView" />Image of rendered page</returns>
		PageView RenderPage(int index);
	}

	/// <summary>
	///     Imaginary render with (-,-) size of all pages for service purpose.
	/// </summary>
	public sealed class NullRenderer : IDocumentRenderer
	{
		/// <summary>
		///     Instance of  <see cref="IDocumentRenderer" />
		///     for using where needed as a surrogate value.
		/// </summary>
		public static readonly IDocumentRenderer Instance = new NullRenderer();

		private NullRenderer()
		{
		}

		/// <summary>
		/// Null means the page count is unknown, not zero.
		/// </summary>
		public int? PageCount
		{
			get { return null; }
		}

		public PageView RenderPage(int index)
		{
			// A new instance each call; the overridden Equals makes all of them compare equal.
			return new NullPageView();
		}

		#region Nested type: NullPageView

		private class NullPageView : CachedPageView
		{
			public NullPageView() : base(DeviceKind.Screen)
			{
			}

			public override Size Size
			{
				get { return Size.Empty; }
			}

			public override CachedPageView AsCachable(CacheFormat format)
			{
				return this;
			}

			public override void Dispose()
			{
			}

			/// <summary>
			/// GetHashCode is inherited from PageView and uses Device and Size, which match for
			/// every instance, so it agrees with this Equals.
			/// </summary>
			public override bool Equals(object obj)
			{
				return obj is NullPageView;
			}
		}

		#endregion

		#region Nested type: Factory

		/// <summary>
		///     Factory class for creating instance of <see cref="NullRenderer" />
		/// </summary>
		public sealed class Factory : IDocumentRendererFactory
		{
			/// <summary>
			///     Create instance of <see cref="NullRenderer" /> to avoid exceptions
			///     if need.
			/// </summary>
			public IDocumentRenderer Create(IApplicationContext context, DocumentModel document)
			{
				// Both overloads ignore their arguments and return the shared singleton.
				return NullRenderer.Instance;
			}

			/// <summary>
			///     Create instance of <see cref="NullRenderer" /> to avoid exceptions
			///     if need.
			/// </summary>
			public IDocumentRenderer Create(IApplicationContext context, DocumentModel document, DeviceKind device)
			{
				return NullRenderer.Instance;
			}
		}

		#endregion
	}
}
