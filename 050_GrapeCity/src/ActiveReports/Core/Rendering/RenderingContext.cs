using System;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Layout;

namespace GrapeCity.ActiveReports.Core.Rendering
{
	/// <summary>
	/// Provides the layouter that represents the original RDL element
	/// with information about the current layout state and
	/// provides the necessary parameters for this element's processing in the current layout state.
	/// </summary>
	public sealed class RenderingContext
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="RenderingContext"/> class.
		/// </summary>
		/// <param name="pageInfo">The information about the current page being processed.</param>
		/// <param name="themeIndex">The current color theme index.</param>
		/// <param name="layoutArea">The layout area related to the current object.</param>
		/// <exception cref="ArgumentNullException"><paramref name="pageInfo"/> is <see langword="null" />.</exception>
		/// <exception cref="ArgumentOutOfRangeException"><paramref name="themeIndex"/> is less than 0.</exception>
		public RenderingContext(IPageInformationService pageInfo, int themeIndex, ILayoutArea layoutArea = null)
		{
			// The range check comes before the null check, so a negative index with a null
			// pageInfo reports the index.
			if (themeIndex < 0)
				throw new ArgumentOutOfRangeException(nameof(themeIndex));
			PageInfo = pageInfo ?? throw new ArgumentNullException(nameof(pageInfo));
			ThemeIndex = themeIndex;
			LayoutArea = layoutArea;
		}

		/// <summary>
		/// Column items are only set through this internal overload; the public constructor leaves
		/// them null.
		/// </summary>
		internal RenderingContext(IPageInformationService pageInfo, int themeIndex, ILayoutArea layoutArea, IEnumerable<ILayoutArea> columnItems)
			: this(pageInfo, themeIndex, layoutArea) =>
			ColumnItems = columnItems;

		/// <summary>
		/// Gets the page information service.
		/// </summary>
		/// <value>The page information service.</value>
		public IPageInformationService PageInfo { get; }

		/// <summary>
		/// Gets the current color theme index.
		/// </summary>
		/// <value>The current color theme index.</value>
		public int ThemeIndex { get; }

		/// <summary>
		///  Gets the layout area associated with the current object.
		/// </summary>
		/// <value>The layout area associated with the current object.</value>
		public ILayoutArea LayoutArea { get; }

		/// <summary>
		/// Null when the context was built with the public constructor.
		/// </summary>
		internal IEnumerable<ILayoutArea> ColumnItems { get; }
	}
}
