/*
 * Resolves a Uri to an IContentSource from which the content can be opened.
 */
using System;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal interface IContentProvider
	{
		IContentSource GetContent(Uri uri);
	}
}
