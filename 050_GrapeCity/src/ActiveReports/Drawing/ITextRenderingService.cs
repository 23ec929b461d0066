/*
 * Declares turning text with font, format and DPI into a path; marked obsolete.
 */
using System;

namespace GrapeCity.ActiveReports.Drawing
{
	[Obsolete("This is not used anywhere, and should be removed")]
	public interface ITextRenderingService
	{
		PathEx DrawStringAsPath(FontInfo fontInfo, string text, StringFormatEx format, float dpi);
	}
}
