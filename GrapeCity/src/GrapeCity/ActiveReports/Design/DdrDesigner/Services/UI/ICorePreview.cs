/*
 * Preview tool window that can be reloaded. It raises events asking for a data source or
 * credentials to be located. Through ICoreToolWindow it is also a component with a WinForms
 * Control.
 */
#nullable disable
using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.Utils;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;

internal interface ICorePreview : ICoreToolWindow, IComponent, IDisposable, IContextSelector
{
	void Reload();

	event LocateDataSourceEventHandler LocateDataSource;

	event LocateCredentialsEventHandler LocateCredentials;
}
