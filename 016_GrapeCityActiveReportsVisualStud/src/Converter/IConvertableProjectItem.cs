/*
 * Contract for a project file the converter can rewrite: it names its containing project, its main
 * and child file paths, and rewrites itself through Modify against a conversion context.
 */
using System;
using System.Collections.Generic;
using EnvDTE;

namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
    internal interface IConvertableProjectItem : IDisposable
    {
        string GetDisplayName();

        bool CanBeSkipped { get; }
        Project ContainingProject { get; }

        string MainFile { get; }

        IList<string> ChildFiles { get; }

        bool Modify(IConvertationContext context);
    }
}
