/*
 * Exposes an InteractivityFilter to the viewer by forwarding its descriptive properties and
 * Condition. It also keeps an observable copy of the filter's values, and every change to that
 * copy rewrites the filter's own Values list in full.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using GrapeCity.ActiveReports.Document;

namespace GrapeCity.ActiveReports.Viewer.Common.Model.Interactivity
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal class InteractivityFilterModel : InteractivityFilterModelBase
	{
		private readonly InteractivityFilter _filter;
		private readonly ObservableCollection<object> _values;
		private bool _isSyncing;

		public InteractivityFilterModel(InteractivityFilter filter)
		{
			_filter = filter;
			// The values are copied once here; later direct edits to filter.Values do not show up
			// in this collection.
			_values = new ObservableCollection<object>(filter.Values);
			_values.CollectionChanged += OnValuesCollectionChanged;
		}

		public override string Id => _filter.Id;

		public override string DisplayName => _filter.DisplayName;

		public override Extensibility.Rendering.Components.InteractiveFilterUiType UiType => _filter.UiType;
		public override Extensibility.Rendering.Components.InteractiveFilterValueType ValueType => _filter.ValueType;
		public override IReadOnlyList<object> AvailableValues => _filter.AvailableValues;

		public override FilterConditionType Condition
		{
			get
			{
				return _filter.Condition;
			}

			set
			{
				// Setting the same condition again raises no PropertyChanged.
				if (_filter.Condition == value)
					return;

				_filter.Condition = value;

				RaisePropertyChanged(nameof(Condition));
			}
		}

		public override ObservableCollection<object> Values => _values;

		private void OnValuesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// Skips notifications raised while a sync is running; the finally block resets the
			// flag even if copying throws.
			if (_isSyncing)
				return;

			_isSyncing = true;
			try
			{
				// Copies the whole list instead of applying the event's change, so the filter
				// always ends up with the same items in the same order.
				_filter.Values.Clear();
				foreach (object value in _values)
				{
					_filter.Values.Add(value);
				}
			}
			finally
			{
				_isSyncing = false;
			}
		}
	}
}
