/*
 * Services a conversion pass offers each item: tracking of processed projects and their
 * assemblies, code-processor lookup, the write encoding, user messages, completion and
 * target-framework events, and typed component-service lookup.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;

namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
    internal interface IConvertationContext
    {
        void RegisterProcessedProject(EnvDTE.Project project, HashSet<Assembly> assemblies);

        CodeProcessor FindCodeProcessor(EnvDTE.Project project);

        bool IsReportProcessed(EnvDTE.Project project);

        Encoding EncodingToWrite { get; }

        void ShowError(string message);

        void ShowMessage(string message, string caption);

        event EventHandler ConversionCompleting;
        event EventHandler<TargetFrameworkUpdatedEventArgs> OnTargetFrameworkUpdated;

        T GetComponentService<T>() where T : class;
    }
}
