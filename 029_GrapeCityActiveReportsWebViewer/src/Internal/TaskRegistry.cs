/*
 * Holds every live document task and render task by id and ties their lifetimes together. A
 * keep-alive tracker gets the liveness check and RemoveDocument as callbacks. When it removes a
 * document, the document, its view task and all its export tasks are cancelled if still running,
 * then disposed. Adding a view task replaces and disposes the previous one, while export tasks
 * accumulate on the document.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Web.Viewer.Implementation;

namespace GrapeCity.ActiveReports.Web.Viewer.Internal
{
    internal class TaskRegistry : IDisposable
    {
        /// <summary>
        /// This dictionary is public so view and export tasks can be looked up by id, while
        /// documents stay private behind TryGetDocument.
        /// </summary>
        public readonly ConcurrentDictionary<Id<RenderTask>, RenderTask> RenderTasks =
            new ConcurrentDictionary<Id<RenderTask>, RenderTask>();

        private readonly KeepAliveTracker<Id<DocumentTask>> keepAliveTracker;
        private readonly ConcurrentDictionary<Id<DocumentTask>, DocumentTask> documents = new ConcurrentDictionary<Id<DocumentTask>, DocumentTask>();

        public TaskRegistry()
        {
            keepAliveTracker = new KeepAliveTracker<Id<DocumentTask>>(IsDocumentAlive, RemoveDocument, 120);
        }

        public void KeepAlive(Id<DocumentTask> documentId)
        {
            keepAliveTracker.KeepAlive(documentId);
        }

        private bool IsDocumentAlive(Id<DocumentTask> documentId)
        {
            var res = false;
            // A document counts as alive only while its current view task is registered and still
            // running. IsCompleted is also true for faulted and canceled tasks, so that last test
            // alone decides the result.
            if (documents.TryGetValue(documentId,  out var documentTask) && RenderTasks.TryGetValue(documentTask.View, out var viewTask))
                if (!viewTask.Task.IsFaulted && !viewTask.Task.IsCanceled && !viewTask.Task.IsCompleted)
                    res = true;
            return res;
        }

        public void RemoveDocument(Id<DocumentTask> documentId)
        {
            // TryRemove lets only one caller remove a given document; a second call for the same
            // id finds nothing and does nothing.
            if (documents.TryRemove(documentId, out var documentTask))
            {
                // Only a task that is still running is cancelled, and cancelling happens before
                // Dispose releases the cancellation source.
                if (!documentTask.Task.IsFaulted && !documentTask.Task.IsCanceled)
                    if (!documentTask.Task.IsCompleted)
                        documentTask.Cancel();

                // Each render task is cancelled first, and its Cancel waits for the task to
                // settle; only then is it disposed.
                if (RenderTasks.TryRemove(documentTask.View, out var viewTask))
                {
                    if (!viewTask.Task.IsFaulted && !viewTask.Task.IsCanceled && !viewTask.Task.IsCompleted)
                        viewTask.Cancel();
                    viewTask.Dispose();
                }
                foreach (var exportId in documentTask.Exports)
                {
                    if (RenderTasks.TryRemove(exportId, out var exportTask))
                    {
                        if (!exportTask.Task.IsFaulted && !exportTask.Task.IsCanceled && !exportTask.Task.IsCompleted)
                            exportTask.Cancel();
                        exportTask.Dispose();
                    }
                }

                // The document is disposed last, after its view and export tasks have been stopped
                // and disposed.
                documentTask.Dispose();
            }
        }
        
        public void AddDocument(Id<DocumentTask> documentId, DocumentTask documentTask)
        {
            // A duplicate id is ignored and does not refresh the keep-alive.
            if (documents.TryAdd(documentId, documentTask))
            {
                KeepAlive(documentId);
            }
        }

        public void AddExportTask(DocumentTask documentTask, Id<RenderTask> exportTaskId, RenderTask exportTask)
        {
            // Any task already stored under this id is disposed.
            if (RenderTasks.TryGetValue(exportTaskId, out var previousTask))
                previousTask.Dispose();

            documentTask.Exports.Add(exportTaskId);

            RenderTasks.TryAdd(exportTaskId, exportTask);
        }

        public void AddViewTask(DocumentTask documentTask, Id<RenderTask> viewId, RenderTask viewTask)
        {
            // Removes and disposes the task under the old view id, then points the document at the
            // new view id.
            if (RenderTasks.TryRemove(documentTask.View, out var previousTask))
                previousTask.Dispose();
            documentTask.View = viewId;
            RenderTasks.TryAdd(viewId, viewTask);
        }

        public bool TryGetDocument(
            Id<DocumentTask> documentId,out DocumentTask documentTask)
        {
            return documents.TryGetValue(documentId, out documentTask);
        }

        public void Dispose()
        {
            keepAliveTracker.Dispose();
        }
    }
}
