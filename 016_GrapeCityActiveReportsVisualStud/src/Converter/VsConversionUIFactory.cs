/*
 * Builds the dialog window and its IConversionUI wrapper, then stores the wrapper in the window's
 * view model so each side can reach the other.
 */
using System.Collections.Generic;
using GrapeCity.ActiveReports.VisualStudio.Dialogs;
using EnvDTE;

namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
	/// <summary>
	/// VS-specific factory that creates a conversion UI window.
	/// </summary>
	internal sealed class VsConversionUIFactory : IConversionUIFactory
	{
		private readonly EnvDTE._DTE _dte;

		public VsConversionUIFactory(EnvDTE._DTE dte)
		{
			_dte = dte;
		}

		public IConversionUI Create(IList<IConvertableProjectItem> items, IConversionRunner runner, string solutionDir)
		{
			var window = new RpxWindow(items, runner, solutionDir, _dte);
			var ui = new VsConversionUI(window);
			window.ViewModel.ConversionUI = ui;
			return ui;
		}
	}
}
