/*
 * Shared state and services passed to each item's Modify call. It records which projects were
 * processed along with their assemblies, finds a code processor per project and supplies the
 * output encoding. It also reports errors and messages and raises the completion and
 * framework-update events.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;

namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
    /// <summary>
    /// Represents context of conversion process.
    /// </summary>
    public interface IConversionContext
    {
        void RegisterProcessedProject(string projectName, HashSet<Assembly> assemblies);

        CodeProcessor FindCodeProcessor(string projectName);

        bool IsReportProcessed(string projectName);

        Encoding EncodingToWrite { get; }

        void ShowError(string message);

        void ShowMessage(string message, string caption);

        event EventHandler ConversionCompleting;

        event EventHandler<TargetFrameworkUpdatedEventArgs> OnTargetFrameworkUpdated;
    }
}
