/*
 * Tracks asynchronous resources still loading and notifies waiters once none are pending. load
 * ignores resources already completed; otherwise it records the resource and starts its load with
 * a handler that removes it when done. wait runs its callback at once if nothing is pending, or
 * queues it until that handler empties the pending list.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _BuildInAsyncResourcePool : IAsyncResourcePool
    {
        public _BuildInAsyncResourcePool()
        {
            this._callbacks = new List<AsyncResourcePoolCompleteCallBack>();
            this._delayResources = new List<IAsyncResource>();
        }

        /// <summary>
        /// Also true before any resource has been loaded.
        /// </summary>
        public bool completed
        {
            get
            {
                return this._delayResources.Count <= 0;
            }
        }

        private List<AsyncResourcePoolCompleteCallBack> _callbacks;

        private readonly List<IAsyncResource> _delayResources;

        public void load(IAsyncResource resource)
        {
            if (resource._isCompleted())
            {
                return;
            }
            ArrayExtension.push(this._delayResources, resource);
            // The handler removes the finished resource and, once none remain pending, replaces
            // the list and then runs every queued callback, so each callback fires once.
            resource.Load((completedResource) =>
            {
                // Only a resource found in the pending list is removed, so a repeated or unknown
                // completion changes nothing.
                int i = ArrayExtension.indexOf(this._delayResources, completedResource);
                if (i >= 0)
                {
                    ArrayExtension.splice(this._delayResources, i, 1);
                }
                if (this._delayResources.Count <= 0)
                {
                    List<AsyncResourcePoolCompleteCallBack> callbacks = this._callbacks;
                    // Swapping first means a callback queued during notification lands in the
                    // fresh list rather than the one being iterated.
                    this._callbacks = new List<AsyncResourcePoolCompleteCallBack>();
                    foreach (AsyncResourcePoolCompleteCallBack callback in callbacks)
                    {
                        callback(this);
                    }
                }
            });
        }

        public void wait(AsyncResourcePoolCompleteCallBack callback)
        {
            if (this._delayResources.Count <= 0)
            {
                callback(this);
            }
            else
            {
                ArrayExtension.push(this._callbacks, callback);
            }
        }
    }
}
