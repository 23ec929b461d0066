using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Controls
{
    /// <summary>
    /// This class provides way to make UI looks like xaml items but will not leak memory.
    /// Note: must call <see cref="OnCreateItemControl"/> callback to create UI and bind it to viewmodel, this should be done by parent-parent (the
    /// control that holds this control)
    /// Usage: call <see cref="OnCreateItemControl"/> (serialize as property) to implement create UI
    /// </summary>
    internal class ListControl<TViewModel> : Panel
    {
        /// <summary>
        /// The function to create UI, notes: called on UI thread; the return control must can restore data bindings.
        /// (all UI is re-created when your serialize data context is changed due to Active Report internal working flow)
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Func<TViewModel, Control> OnCreateItemControl { get; set; }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public ObservableCollection<TViewModel> DataSource
        {
            get => _dataSource;
            set
            {
                // Assigning the same collection again skips the rebuild and avoids a second
                // subscription.
                if (ReferenceEquals(value, _dataSource))
                    return;

                // Unsubscribing the old collection keeps it from holding a reference to this panel
                // through the event.
                if (_dataSource != null)
                    _dataSource.CollectionChanged -= DataSourceOnCollectionChanged;
                _dataSource = value;
                if (_dataSource != null)
                    _dataSource.CollectionChanged += DataSourceOnCollectionChanged;

                // Any new source, including null, rebuilds all item controls; null leaves the
                // panel empty.
                Recreate();
            }
        }

        private ObservableCollection<TViewModel> _dataSource = null;
        private readonly Dictionary<TViewModel, Control> _controls = new();
        public ListControl() {}

        private void DataSourceOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (TViewModel item in e.NewItems)
                    {
                        Control control = CreateControl(item);
                        Controls.Add(control);
                        // Every item control is docked Fill, so they overlap; the newly added one
                        // is brought to the front to be the visible one.
                        control.BringToFront();
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (TViewModel item in e.OldItems)
                    {
                        // An item removed from the collection must have a control in the map;
                        // otherwise the indexer throws KeyNotFoundException.
                        Control control = _controls[item];
                        _controls.Remove(item);
                        Controls.Remove(control);
                    }
                    break;
                case NotifyCollectionChangedAction.Replace:
                    throw new NotImplementedException("The 'replace' event handler is not implemented.");
                // Reset carries no item lists, so the whole panel is rebuilt from the current
                // collection.
                case NotifyCollectionChangedAction.Reset:
                    Recreate();
                    break;
                case NotifyCollectionChangedAction.Move:
                    throw new NotImplementedException("The 'move' event handler is not implemented.");
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Controls are keyed by view model, so the same item appearing twice makes Dictionary.Add
        /// throw ArgumentException.
        /// </summary>
        private Control CreateControl(TViewModel model)
        {
            if (OnCreateItemControl == null)
                throw new InvalidOperationException("OnCreateControl callback function must be specified.");

            Control control = OnCreateItemControl?.Invoke(model);
            if (control == null)
                throw new InvalidOperationException("No control is created for the view model.");
            
            control.Dock = DockStyle.Fill;
            _controls.Add(model, control);
            return control;
        }

        private void Recreate()
        {
            // Layout is suspended so that clearing and re-adding many docked controls triggers
            // only one layout pass at the end.
            SuspendLayout();

            // The child controls and the map are both cleared so they stay in step before the
            // rebuild.
            Controls.Clear();
            _controls.Clear();
            if (_dataSource != null)
            {
                foreach (TViewModel item in _dataSource)
                {
                    Control control = CreateControl(item);
                    Controls.Add(control);
                    control.BringToFront();
                }
            }

            ResumeLayout(true);
        }
    }
}
