/*
 * Designer tool window component: Initialize receives the service provider, Control is the hosted
 * UI, and TranslateAccelerators receives window messages by ref and returns a bool.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.Utils;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI
{
    internal interface ICoreToolWindow: IComponent, IDisposable, IContextSelector
    {
        void Initialize(IServiceProvider serviceProvider);

        Control Control { get; }

        bool TranslateAccelerators(ref Message message);
    }
}
