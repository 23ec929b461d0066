/*
 * A Panel that shows an ObservableCollection as a stack of top-docked child controls, one per view
 * model, built by the caller's OnCreateItemControl factory. Setting DataSource moves the change
 * subscription from the old collection to the new one and rebuilds everything. Later Add, Remove
 * and Reset events update the panel through _controls, which maps each view model to its control.
 * Replace and Move throw NotImplementedException.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Controls
{
	internal class ListControl<TViewModel> : Panel
	{
		private ObservableCollection<TViewModel> _dataSource;
		private readonly System.Collections.Generic.Dictionary<TViewModel, Control> _controls = new System.Collections.Generic.Dictionary<TViewModel, Control>();

		public Func<TViewModel, Control> OnCreateItemControl { get; set; }

		public ObservableCollection<TViewModel> DataSource
		{
			get => _dataSource;
			set
			{
				// Assigning the same instance returns early, which avoids subscribing twice and a
				// needless rebuild.
				if (ReferenceEquals(value, _dataSource))
				{
					return;
				}

				if (_dataSource != null)
				{
					_dataSource.CollectionChanged -= DataSourceOnCollectionChanged;
				}
				_dataSource = value;
				if (_dataSource != null)
				{
					_dataSource.CollectionChanged += DataSourceOnCollectionChanged;
				}
				Recreate();
			}
		}

		private void DataSourceOnCollectionChanged(object a, NotifyCollectionChangedEventArgs b)
		{
			switch (b.Action)
			{
				case NotifyCollectionChangedAction.Add:
					foreach (TViewModel vm in b.NewItems)
					{
						Control control = CreateControl(vm);
						Controls.Add(control);
						// WinForms docks in reverse z-order, so bringing a Top-docked control to
						// the front places it below the existing ones. Appended items therefore
						// appear in collection order.
						control.BringToFront();
					}
					break;
				case NotifyCollectionChangedAction.Remove:
					foreach (TViewModel vm in b.OldItems)
					{
						// The lookup throws KeyNotFoundException if the view model has no control
						// in the map.
						Control control = _controls[vm];
						_controls.Remove(vm);
						Controls.Remove(control);
					}
					break;
				case NotifyCollectionChangedAction.Replace:
					throw new NotImplementedException("The 'replace' event handler is not implemented.");
				case NotifyCollectionChangedAction.Reset:
					Recreate();
					break;
				case NotifyCollectionChangedAction.Move:
					throw new NotImplementedException("The 'move' event handler is not implemented.");
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		private System.Windows.Forms.Control CreateControl(TViewModel a)
		{
			if (OnCreateItemControl == null)
			{
				throw new InvalidOperationException("OnCreateControl callback function must be specified.");
			}
			System.Windows.Forms.Control c = OnCreateItemControl?.Invoke(a);
			if (c == null)
			{
				throw new InvalidOperationException("No control is created for the view model.");
			}
			c.Dock = DockStyle.Top;
			// Dictionary.Add throws if the same view-model instance is already mapped, so a
			// collection holding one instance twice fails here.
			_controls.Add(a, c);
			return c;
		}

		/// <summary>
		/// Layout is suspended while all children are removed and recreated, then resumed with one
		/// layout pass.
		/// </summary>
		private void Recreate()
		{
			SuspendLayout();
			Controls.Clear();
			_controls.Clear();
			if (_dataSource != null)
			{
				foreach (TViewModel vm in _dataSource)
				{
					Control control = CreateControl(vm);
					Controls.Add(control);
					control.BringToFront();
				}
			}
			ResumeLayout(true);
		}
	}
}
