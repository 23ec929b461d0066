/*
 * Wraps the designer's ISelectionService with an optional logical selection. While this single
 * object is set, it overrides PrimarySelection, GetSelectedComponents, GetComponentSelected and
 * SelectionCount without touching the inner selection. Initialize must run before other members:
 * it resolves the inner service and subscribes to its events, which are re-raised to this object's
 * subscribers after the track-selection service is notified. SetSelectedComponents drops the
 * logical selection, while SynchronizeLogicalSelection pushes it into the inner service as a
 * replace.
 */
#region Using directives

using System;
using System.Collections;
using System.ComponentModel.Design;
using System.Threading;

using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;

#endregion

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    // ISelectionService manages selected components in the designer.
    internal sealed class LogicalSelectionService : ICoreSelectionTrackService, ISelectionService, IDisposable
    {
        #region Private fields
        private IServiceProvider _serviceProvider;
        private ISelectionService _selectionService;
        /// <summary>
        /// Resolved lazily and cached. If the provider has none, it stays null and is looked up
        /// again on each use.
        /// </summary>
        private ITrackSelectionService trackSelection;
        #endregion

        #region Public constructors
        /// <summary>
        /// Does nothing; Initialize supplies the services and must be called before use.
        /// </summary>
        public LogicalSelectionService()
        {
        }
        #endregion

        #region Internals
        public void Initialize(IServiceProvider serviceProvider)
        {
            if (serviceProvider == null)
                throw new ArgumentNullException("serviceProvider");
            _serviceProvider = serviceProvider;

            _selectionService = _serviceProvider.GetService(typeof(ISelectionService)) as ISelectionService;
            if (_selectionService == null)
                throw new InvalidOperationException("Failed to obtain ISelectionService");

            this.AttachEvents();
        }

        private ITrackSelectionService TrackSelectionService
        {
            get
            {
                if (this.trackSelection == null) {
                    this.trackSelection = this._serviceProvider.GetService(typeof(ITrackSelectionService)) as ITrackSelectionService;
                }
                return trackSelection;
            }
        }

        private void AttachEvents()
        {
            _selectionService.SelectionChanged += SelectionChangedHandler;
            _selectionService.SelectionChanging += SelectionChangingHandler;
        }

        private void DetachEvents()
        {
            _selectionService.SelectionChanged -= SelectionChangedHandler;
            _selectionService.SelectionChanging -= SelectionChangingHandler;
        }

        private void SelectionChangedHandler(object sender, EventArgs e)
        {
            // The track-selection service is told about the change before this object's
            // subscribers are.
            if (this.TrackSelectionService != null)
            {
                this.TrackSelectionService.OnSelectChange();
            }

            var selectionChangedHandler = this.SelectionChanged1;
            if (selectionChangedHandler != null)
            {
                // Passes the inner service's sender through, unlike the LogicalSelection setter,
                // which sends this object.
                selectionChangedHandler(sender, e);
            }
        }

        private void SelectionChangingHandler(object sender, EventArgs e)
        {
            var selectionChangingHandler = this.SelectionChanging1;
            if (selectionChangingHandler != null)
            {
                selectionChangingHandler(sender, e);
            }
        }

        #endregion

        #region ISelectionService Members
        public object PrimarySelection
        {
            get { return _logicalSelection ?? _selectionService.PrimarySelection; }
        }

        public bool GetComponentSelected(object component)
        {
            if (component == null)
                return false;
            if (_logicalSelection == null)
                return _selectionService.GetComponentSelected(component);
            // While a logical selection is set, only that exact reference counts as selected, even
            // if the inner service has other components selected.
            return _logicalSelection == component;
        }

        public void SetSelectedComponents(ICollection components, SelectionTypes selectionType)
        {
            // Clearing the field first makes the new inner selection, even an empty one, visible
            // through the getters.
            _logicalSelection = null;
            _selectionService.SetSelectedComponents(components, selectionType);
        }

        public void SetSelectedComponents(ICollection components)
        {
            _logicalSelection = null;
            _selectionService.SetSelectedComponents(components);
        }

        public ICollection GetSelectedComponents()
        {
            // Return the logical selection instead when it is set.
            if (_logicalSelection == null)
                return _selectionService.GetSelectedComponents();
            // A fresh one-element array on each call, so changes a caller makes to it do not
            // affect the service.
            var primarySelection = new object[] { _logicalSelection };
            return primarySelection;
        }

        public int SelectionCount
        {
            get
            {
                if (_logicalSelection == null)
                    return _selectionService.SelectionCount;
                // Matches GetSelectedComponents, which returns exactly one item while a logical
                // selection is set.
                return 1;
            }
        }

        #endregion

        #region ISelectionService implementation

        /// <summary>
        /// Backing delegates for the two events, also read directly by the handlers and the setter
        /// to raise them.
        /// </summary>
        EventHandler SelectionChanging1 = default(EventHandler);
		EventHandler SelectionChanged1 = default(EventHandler);
		/// <summary>
		/// Null means no logical selection, and the inner service answers every query.
		/// </summary>
		object _logicalSelection;
		bool _isDisposed;

		public event EventHandler SelectionChanging
		{
			// A lock-free add. It reads the current delegate, combines in the new handler, and
			// swaps the result in only if the field still holds what was read; otherwise it
			// retries with the value CompareExchange returned. When two threads add at once, the
			// loser sees the winner's delegate, loops, and combines onto it, so both handlers
			// survive.
			add {
				EventHandler event_referenceHandler = SelectionChanging1;
				EventHandler referenceHandler;
				do {
					referenceHandler = event_referenceHandler;
					EventHandler value2 = (EventHandler)Delegate.Combine(referenceHandler, value);
					event_referenceHandler = Interlocked.CompareExchange(ref SelectionChanging1, value2, referenceHandler);
				} while (event_referenceHandler != referenceHandler);
			}
			remove {
				EventHandler event_referenceHandler = SelectionChanging1;
				EventHandler referenceHandler;
				do {
					referenceHandler = event_referenceHandler;
					EventHandler value2 = (EventHandler)Delegate.Remove(referenceHandler, value);
					event_referenceHandler = Interlocked.CompareExchange(ref SelectionChanging1, value2, referenceHandler);
				} while (event_referenceHandler != referenceHandler);
			}
		}

		public event EventHandler SelectionChanged
		{
			// Same compare-and-swap loop as SelectionChanging, applied to SelectionChanged1.
			add {
				EventHandler event_referenceHandler = SelectionChanged1;
				EventHandler referenceHandler;
				do {
					referenceHandler = event_referenceHandler;
					EventHandler value2 = (EventHandler)Delegate.Combine(referenceHandler, value);
					event_referenceHandler = Interlocked.CompareExchange(ref SelectionChanged1, value2, referenceHandler);
				} while (event_referenceHandler != referenceHandler);
			}
			remove {
				EventHandler event_referenceHandler = SelectionChanged1;
				EventHandler referenceHandler;
				do {
					referenceHandler = event_referenceHandler;
					EventHandler value2 = (EventHandler)Delegate.Remove(referenceHandler, value);
					event_referenceHandler = Interlocked.CompareExchange(ref SelectionChanged1, value2, referenceHandler);
				} while (event_referenceHandler != referenceHandler);
			}
		}

		public object LogicalSelection
		{
			get {
				return _logicalSelection;
			}
			set {
				// Do nothing if value has not been changed.
				if (_logicalSelection == value)
					return;

				// Check if SelectionChanged event must be raised; the event will be fired after the property value is changed.
				bool raiseSelectionChanged =
					_logicalSelection != value || _selectionService.SelectionCount != 1 || _selectionService.PrimarySelection != value;

				// The field is updated before raising, so handlers that read PrimarySelection or
				// GetSelectedComponents see the new value.
				_logicalSelection = value;

				// After the early return only real changes reach this point, so the event fires on
				// each of them with this object as sender. Setting null fires it too and hands the
				// getters back to the inner service.
				EventHandler eventHandler = this.SelectionChanged1;
				if (raiseSelectionChanged)
					if (eventHandler != null)
						eventHandler(this, EventArgs.Empty);
			}
		}

		public void SynchronizeLogicalSelection()
		{
			// Commit a logical selection if it was set.
			if (_logicalSelection == null)
				return;

			// Replace leaves the logical object as the sole inner selection. The field is cleared
			// only after this call returns.
			_selectionService.SetSelectedComponents(new object[] { _logicalSelection }, SelectionTypes.Replace);
			_logicalSelection = null;
		}
		#endregion

		#region IDisposable implementation

		public void Dispose()
		{
			// Repeated calls return early, so the handlers are detached only once.
			if (_isDisposed)
				return;
			// After this call, changes in the inner service are no longer forwarded to this
			// object's subscribers.
			this.DetachEvents();
			_isDisposed = true;
		}

		#endregion
	}
}
