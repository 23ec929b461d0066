/*
 * Reports reference changes per project, added or removed, and exceptions tied to a project.
 */
using System;

namespace GrapeCity.ActiveReports.VisualStudio.Core.Abstractions
{
    public interface IReferencesLogger
    {
        void ReferenceAdded(string project, string reference);

        void ReferenceRemoved(string project, string reference);

        void Error(string project, Exception ex);
    }
}
