/*
 * Builds the designer loader that opens a code-based section report in Visual Studio. It roots the
 * design surface on SectionReport and plugs in Visual Studio threading and type resolution. When
 * the component provider is resolved, the loader keeps it and retitles the editor window each time
 * the report language changes. On load it adds a placeholder package service, and after a clean
 * load it installs ArCommandBinder and blocks edits to section control collections while a
 * language is set.
 */
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Viewer.Win.Theming;
using GrapeCity.ActiveReports.VisualStudio.Core.Designer;
using GrapeCity.ActiveReports.VisualStudio.Tools;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using System;
using System.Collections;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Threading;
using System.Threading.Tasks;

namespace GrapeCity.ActiveReports.VisualStudio.CodeBasedIntegration
{
  internal static class ArCodeDomDesignerLoaderFactory
  {
    /// <summary>
    /// Each call returns a new loader. The factory supplies the component provider, and the root
    /// component must derive from SectionReport.
    /// </summary>
    public static RoslynSerializer.Common.CodeDomDesignerLoader Create(RoslynSerializer.Common.IComponentProviderFactory factory)
    {
      return new ArCodeDomDesignerLoader(factory, typeof(SectionReport), new VsTaskFactory(), new VsTypeResolutionService());
    }

    private class ArCodeDomDesignerLoader : RoslynSerializer.Common.CodeDomDesignerLoader
    {
      /// <summary>
      /// Set in OnProviderResolved and read by the language-changed handler and the
      /// ComponentChanging handler, which both assume it is non-null.
      /// </summary>
      private RoslynSerializer.Common.IComponentProvider? _componentProvider;
      /// <summary>
      /// Set at the start of BeginLoad. Until then the language-changed handler finds no window
      /// frame and does nothing.
      /// </summary>
      private IDesignerLoaderHost? _host;


      public ArCodeDomDesignerLoader(RoslynSerializer.Common.IComponentProviderFactory factory, Type rootComponentBaseType, RoslynSerializer.Common.ITaskFactory taskFactory, ITypeResolutionService typeResolutionService)
      : base(factory, rootComponentBaseType, taskFactory, typeResolutionService)
      {
      }

      protected override void OnProviderResolved(RoslynSerializer.Common.IComponentProvider provider)
      {
        base.OnProviderResolved(provider);
        // Stored before subscribing, so the handler never sees a null provider once the event can
        // fire.
        _componentProvider = provider;
        provider.OnLanguageChanged += OnComponentProviderLanguageChanged;
      }

      private void OnComponentProviderLanguageChanged()
      {
        ThreadHelper.ThrowIfNotOnUIThread(nameof(OnComponentProviderLanguageChanged));
        if (_host?.GetService(typeof(IVsWindowFrame)) is IVsWindowFrame windowFrame)
        {
          string cultureDisplayName = ReportLocalizationHelper.GetCultureDisplayName(_componentProvider!.Language);
          // The culture name fills the caption format with a " - " prefix, or with an empty string
          // when the name is blank. For example, a display name "French" yields " - French" in the
          // caption.
          windowFrame.SetProperty((int)__VSFPROPID.VSFPROPID_OwnerCaption, string.Format(Resources.EditorCaptionWithLanguage, string.IsNullOrWhiteSpace(cultureDisplayName) ? "" : " - " + cultureDisplayName));
        }
      }

      public override void BeginLoad(IDesignerLoaderHost host)
      {
        _host = host;
        var dpiService = host.GetService(typeof(ICodeDomPackageService));
        // Adds the placeholder only when the host has no such service yet, so an existing
        // registration is kept.
        if (dpiService == null)
        {
          host.AddService(typeof(ICodeDomPackageService), new VsCodeDomPackageService());
        }
        // Runs after _host is stored and the service is registered, so both are in place for the
        // base load.
        base.BeginLoad(host);
      }

      protected override void OnEndLoad(IDesignerLoaderHost host, ICollection? errorCollection)
      {
        ThreadHelper.ThrowIfNotOnUIThread(nameof(OnEndLoad));
        // The binder and the change guard are installed only when the load reported no error
        // collection.
        if (errorCollection == null)
        {
          EnsureCommandBinderService(host);
          if (host is IComponentChangeService changeService)
          {
            changeService.ComponentChanging += (sender, args) =>
            {
              if (args.Component is SectionReportModel.Section && args.Member?.Name == nameof(SectionReportModel.Section.Controls))
              {
                if (!string.IsNullOrEmpty(this._componentProvider!.Language))
                {
                  // Throwing from ComponentChanging aborts the change to Section.Controls.
                  // Controls can therefore be added only while the provider's language is null or
                  // empty.
                  throw new Exception(Resources.ArCodeDomDesignerLoader_AddingControlsDeprecatedError);
                }
              }
            };
          }
        }
        // The base end-load runs on both the success and the error path.
        base.OnEndLoad(host, errorCollection);
      }

      private static void EnsureCommandBinderService(IDesignerLoaderHost host)
      {
        ThreadHelper.ThrowIfNotOnUIThread(nameof(EnsureCommandBinderService));

        var commandTarget = host.GetService(typeof(IOleCommandTarget)) as IOleCommandTarget;
        if (commandTarget != null)
        {
          // A host that already holds an ArCommandBinder keeps it, so repeated calls add nothing.
          if (commandTarget is ArCommandBinder)
          {
            return;
          }
          host.RemoveService(typeof(IOleCommandTarget));
        }

        // Any previous command target becomes the binder's fallback, so commands the binder does
        // not handle still reach it.
        var binder = new ArCommandBinder(host, commandTarget);
        host.AddService(typeof(IOleCommandTarget), binder);
      }
    }

    /// <summary>
    /// Satisfies the service lookup only. Every method throws InvalidOperationException, and
    /// ThemeManager is null.
    /// </summary>
    private class VsCodeDomPackageService : ICodeDomPackageService
    {
      public void AddReference(IDesignerHost host, Type type)
      {
        throw new InvalidOperationException();
      }

      public bool IsWebProject(IDesignerHost host)
      {
        throw new InvalidOperationException();
      }

      public void RunInSystemAwareDpiScope(Action action)
      {
        throw new InvalidOperationException();
      }

      public void BuildProject()
      {
        throw new InvalidOperationException();
      }

      public string GetBinPath(IDesignerHost host)
      {
        throw new InvalidOperationException();
      }

      public IThemeManager? ThemeManager => null;
    }

    private class VsTaskFactory : RoslynSerializer.Common.ITaskFactory
    {
      public async Task SwitchToMainThreadAsync(CancellationToken cancellationToken)
      {
        await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync(cancellationToken);
      }

      public void RunAsync(Func<Task> action)
      {
        if (action == null)
        {
          throw new ArgumentNullException(nameof(action));
        }

        // Starts the delegate on the UI thread at normal priority without awaiting it.
        // FileAndForget reports failures under the given event name instead of surfacing them to
        // the caller.
        VsTaskLibraryHelper
          .RunAsync(
            ThreadHelper.JoinableTaskFactory,
            VsTaskRunContext.UIThreadNormalPriority,
            action)
          .FileAndForget("activereports/codebased/taskfactory");
      }
    }
  }
}
