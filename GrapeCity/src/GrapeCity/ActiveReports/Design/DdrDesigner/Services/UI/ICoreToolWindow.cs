/*
 * Tool window hosted as a component. It exposes its WinForms Control, takes accelerator messages
 * by ref and returns a bool, and is initialized with a service provider.
 */
#nullable disable
using System;
using System.ComponentModel;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.Utils;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;

internal interface ICoreToolWindow : IComponent, IDisposable, IContextSelector
{
	Control Control { get; }

	bool TranslateAccelerators(ref Message msg);

	void Initialize(IServiceProvider serviceProvider);
}
