/*
 * Keeps a panel's child controls in step with an observable collection of view models. Setting
 * DataSource moves the change subscription to the new collection and rebuilds every child. After
 * that, adds and removes update children one by one, and a reset rebuilds them all. Each child
 * comes from the OnCreateItemControl callback, is docked to the top, and is recorded in a map
 * keyed by its view model so that a later removal can find it. Replace and move notifications
 * throw.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Controls
{
    /// <summary>
    /// This control displays view models added to itself.
    /// </summary>
    /// <typeparam name="TViewModel">View model type.</typeparam>
    /// <remarks>
    /// This control is intended to support dispolay view models - there is not need to implement IView interface with
    /// view models since this control deternmine correct view on its own.
    /// </remarks>
    internal partial class ListControl<TViewModel>: Panel
    {
        /// <summary>
        /// The collection being observed; when it is null, the panel shows no items.
        /// </summary>
        private ObservableCollection<TViewModel> _dataSource;

        /// <summary>
        /// Stores WinForms controls corresponding to the view models being shown.
        /// </summary>
        private Dictionary<TViewModel, Control> _controls;

        /// <summary>
        /// Creates an instance of the <see cref="ListControl{TViewModel}"/>.
        /// </summary>
        public ListControl()
        {
            _controls = new Dictionary<TViewModel, Control>();
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public ObservableCollection<TViewModel> DataSource
        {
            get => _dataSource;
            set
            {
                // Assigning the same instance again returns here, so it neither subscribes twice
                // nor rebuilds.
                if (ReferenceEquals(value, _dataSource))
                    return;
                if (_dataSource != null)
                {
                    // Unsubscribing stops changes in the old collection from reaching this panel.
                    _dataSource.CollectionChanged -= DataSourceOnCollectionChanged;
                }
                _dataSource = value;
                if (_dataSource != null)
                {
                    _dataSource.CollectionChanged += DataSourceOnCollectionChanged;
                }
                // The rebuild also runs when the new value is null, which leaves the panel empty.
                Recreate();
            }
        }

        private void DataSourceOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            switch (args.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // Add new controls.
                    foreach (TViewModel model in args.NewItems)
                    {
                        var control = CreateControl(model);
                        Controls.Add(control);
                        // With Top docking, WinForms lays controls out in reverse z-order, so
                        // bringing each new control to the front places it below the existing
                        // ones, at the visual end whatever index it was inserted at.
                        control.BringToFront();
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    // Remove controls.
                    foreach (TViewModel model in args.OldItems)
                    {
                        // The indexer throws KeyNotFoundException if a removed view model has no
                        // recorded control.
                        var control = _controls[model];
                        _controls.Remove(model);
                        Controls.Remove(control);
                    }
                    break;
                case NotifyCollectionChangedAction.Replace:
                    // Replace a control.
                    throw new NotImplementedException("The 'replace' event handler is not implemented.");
                case NotifyCollectionChangedAction.Reset:
                    // A reset, such as from Clear, carries no item lists, so the children are
                    // rebuilt from the collection's current contents.
                    Recreate();
                    break;
                case NotifyCollectionChangedAction.Move:
                    throw new NotImplementedException("The 'move' event handler is not implemented.");
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private Control CreateControl(TViewModel model)
        {
            // This check throws before anything is recorded in the map when no callback is set.
            if (OnCreateItemControl == null)
                throw new InvalidOperationException("OnCreateControl callback function must be specified.");
            var control = OnCreateItemControl?.Invoke(model);
            if (control == null)
                throw new InvalidOperationException("No control is created for the view model.");
            control.Dock = DockStyle.Top;
            // Dictionary.Add throws ArgumentException for a view model that is already a key, so
            // one instance or an equal one can't be shown twice.
            _controls.Add(model, control);
            return control;
        }

        private void Recreate()
        {
            // Suspending layout makes the whole rebuild cost a single layout pass, which runs at
            // ResumeLayout(true).
            SuspendLayout();
            // The map is cleared along with the controls so that the two stay in step.
            Controls.Clear();
            _controls.Clear();
            if (_dataSource != null)
            {
                foreach (TViewModel model in DataSource)
                {
                    var control = CreateControl(model);
                    Controls.Add(control);
                    control.BringToFront();
                }
            }
            ResumeLayout(true);
        }
    }
}
