/*
 * Service contracts for rendering components: the wrapped custom item, document map lookup with a
 * change event and a reset, value formatting, map image lookup and a table-of-contents anchor.
 */
using System;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Rendering.Components.Interfaces
{
	public interface ICustomReportItemAdapter
	{
		ICustomReportItem OriginalReportItem { get; }
	}

	public interface IDocumentMapProvider
	{
		DocumentMapNode ResolveNode(IReportItem item);

		DocumentMapNode FindNode(IReportItem item);

		DocumentMapNode DocumentMap { get; }

		event EventHandler DocumentMapChanged;

		void Reset();
	}

	public interface IExtendedFormattingService
	{
		string Format(object value, IStyle style, string formatSpecifier);
	}

	public interface IFormattingService
	{
		/// <summary>
		/// One overload formats by style and the other by an explicit specifier;
		/// IExtendedFormattingService takes both in a single call.
		/// </summary>
		string Format(object value, IStyle style);

		string Format(object value, string formatSpecifier);
	}

	public interface IMapImageLocator
	{
		ImageInfo GetImageInfo(PageReportModel.ImageSource imageSource, string mimeType, object value);
	}

	public interface ITocAnchoredItem
	{
		string Anchor { get; }
	}
}
