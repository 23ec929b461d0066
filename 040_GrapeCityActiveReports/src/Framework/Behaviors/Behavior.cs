/*
 * Lets a behavior object attach itself to a typed WPF host and detach itself again. Assigning the
 * host through IBehavior.HostObject detaches from any previous host before attaching to the new
 * one. BehaviorCollection is also an IBehavior: it passes its own host to every member, and it
 * keeps added and removed members in step once a host is set.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;

namespace GrapeCity.ActiveReports.Framework.Behaviors
{
    /// <summary>
    /// Represents a default implementation of behavior interface.
    /// </summary>
    public abstract class Behavior<T> : DependencyObject, IBehavior where T : DependencyObject
    {
        /// <summary>
        /// The host this behavior is attached to, or null while detached. It is written only by the
        /// explicit IBehavior.HostObject setter.
        /// </summary>
        private T _host;

        protected abstract void Attach(T host);

        protected abstract void Detach(T host);

        /// <summary>
        /// Implements <see cref="IBehavior"/> to the base class implementation.
        /// Allows to attach/detach behavior from a host class.
        /// </summary>
        DependencyObject IBehavior.HostObject
        {
            get { return _host; }
            // There is no equality check, so assigning the same host again detaches and then
            // reattaches it. A non-null value that is not a T makes the cast throw after the old
            // host has already been detached.
            set
            {
                if (_host != null)
                {
                    // Detach runs before the field changes, so the subclass removes its handlers
                    // from the host it actually hooked.
                    Detach(_host);
                }
                _host = (T)value;
                if (_host != null)
                {
                    Attach(_host);
                }
            }
        }

        /// <summary>
        /// Provides easy way to access reference object to which the current behavior is attached.
        /// </summary>
        public T HostObject
        {
            get { return _host; }
        }
    }

    public class BehaviorCollection : ObservableCollection<IBehavior>, IBehavior
    {
        private DependencyObject _hostObject;

        public BehaviorCollection()
        {
            CollectionChanged += OnCollectionChanged;
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            // Before a host is assigned, added items stay unattached; they receive the host later
            // through the HostObject setter.
            if (_hostObject == null)
            {
                return;
            }
            // Removed items get a null host, which makes Behavior<T> call Detach. On a Replace,
            // the old item is detached before the new one is attached.
            foreach (IBehavior behavior in args.OldItems ?? new IBehavior[0])
            {
                behavior.HostObject = null;
            }
            foreach (IBehavior behavior in args.NewItems ?? new IBehavior[0])
            {
                behavior.HostObject = _hostObject;
            }
        }

        #region IBehavior
        public DependencyObject HostObject
        {
            get { return _hostObject; }
            set
            {
                // Skipping an unchanged host avoids detaching and reattaching every member.
                if (_hostObject == value)
                {
                    return;
                }
                foreach (IBehavior behavior in this)
                {
                    behavior.HostObject = value;
                }
                // The field is stored after the members are updated.
                _hostObject = value;
            }
        }
        #endregion

    }
}
