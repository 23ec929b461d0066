/*
 * Content reached through a Uri: a stream to open, its encoding, its MIME type and a redirect
 * target.
 */
using System;
using System.IO;
using System.Text;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal interface IContentSource
	{
		Stream Open();

		Encoding Encoding { get; }

		string MimeType { get; }

		Uri Redirect { get; }
	}
}
