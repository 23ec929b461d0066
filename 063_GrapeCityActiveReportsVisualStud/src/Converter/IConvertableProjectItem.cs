/*
 * Describes one unit of conversion work: the project it belongs to, its main file and child files,
 * and a Modify step that applies the conversion; items are disposable.
 */
using System;
using System.Threading;
using System.Xml.Serialization;
using System.Collections.Generic;
using GrapeCity.ActiveReports.General;
using GrapeCity.ActiveReports.VisualStudio.Core.Abstractions;
using Microsoft.CSharp;

namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
    public interface IConvertableProjectItem : IDisposable
    {
        /// <summary>
        /// Gets abbreviated project name without path.
        /// </summary>
        /// <returns>
        /// Project name.
        /// </returns>
        string GetDisplayName();
        bool CanBeSkipped { get; }
        string ProjectName { get; }
        string ProjectFilePath { get; }
        string ProjectKind { get;  }
        string MainFile { get; }
        IList<string> ChildFiles { get; }
        /// <summary>
        /// Applies the conversion using the shared context; the token defaults to none, so passing
        /// a cancellation token is optional.
        /// </summary>
        bool Modify(IConversionContext context, CancellationToken ct = default);
    }
}
