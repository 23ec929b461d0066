/*
 * Base behavior event arguments with a handled flag that, once set, stays true, so later behaviors
 * in a routed chain can see the event was consumed.
 */
using System;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Behaviors
{
    internal class BehaviorEventArgs : EventArgs
    {
        #region ~

        #region Empty field

        private static readonly BehaviorEventArgs _empty = new BehaviorEventArgs();

        #endregion Empty field

        public BehaviorEventArgs()
        { }

        #endregion

        private bool _isHandled;

        /// <summary>
        /// Gets or sets handled status of event.
        /// </summary>
        public bool Handled
        {
            get { return _isHandled; }
            // OR-ing means that assigning false after true has no effect.
            set { _isHandled |= value; }
        }

        public static BehaviorEventArgs Empty
        {
            get { return _empty; }
        }
    }
}
