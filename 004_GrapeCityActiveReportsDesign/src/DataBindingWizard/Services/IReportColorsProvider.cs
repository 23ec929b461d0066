/*
 * Declares a source of themes, style sheets and a default style. It also opens a theme's content
 * as a stream, looked up by URI.
 */
using System.Collections.Generic;
using System.IO;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services
{
	internal interface IReportColorsProvider
	{
		IEnumerable<ThemeDescriptor> Themes { get; }

		IEnumerable<StyleSheetDescriptor> StyleSheets { get; }

		Style DefaultStyle { get; }

		Stream GetTheme(string uri);
	}
}
