/*
 * Wraps one document filter for the viewer. Reads of its metadata and writes of its condition go
 * straight to the document filter, and a change event is raised only when the condition actually
 * differs. The selected values live in a separate observable collection, and every change to that
 * collection rewrites the document filter's value list in full, so the document filter mirrors it.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.Viewer.Common.Model.Interactivity;
using InteractivityFilter = GrapeCity.ActiveReports.Document.InteractivityFilter;
using DomainInteractiveFilterValueType = GrapeCity.ActiveReports.Extensibility.Rendering.Components.InteractiveFilterValueType;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal class InteractivityFilterModel : InteractivityFilterModelBase
	{
		private readonly InteractivityFilter _filter;
		private readonly ObservableCollection<object> _values;
		/// <summary>
		/// True while the document filter's value list is being rewritten from the observable
		/// collection.
		/// </summary>
		private bool _isSyncing;

		public InteractivityFilterModel(InteractivityFilter filter)
		{
			_filter = filter;
			// The values are copied once at construction. Later changes made directly to the
			// document filter's list are not reflected back into this collection.
			_values = new ObservableCollection<object>(filter.Values);
			_values.CollectionChanged += OnValuesCollectionChanged;
		}

			public override string Id => _filter.Id;

			public override string DisplayName => _filter.DisplayName;

			public override InteractiveFilterUiType UiType => _filter.UiType;

			public override DomainInteractiveFilterValueType ValueType => _filter.ValueType;

			public override IReadOnlyList<object> AvailableValues => _filter.AvailableValues;

			public override FilterConditionType Condition

			{
				get => _filter.Condition;
				set
				{
					if (_filter.Condition != value)
					{
						_filter.Condition = value;
						RaisePropertyChanged(nameof(Condition));
					}
				}
			}

			public override ObservableCollection<object> Values => _values;

		private void OnValuesCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
		{
			// A nested call made during a rewrite returns at once instead of starting another
			// rewrite. The finally block clears the flag even if Clear or Add throws.
			if (_isSyncing) return;
			_isSyncing = true;
			try
			{
				// The whole list is replaced rather than applying the event's delta, so every kind
				// of change (add, remove, move, reset) gives the same result. For example,
				// clearing the collection leaves the document filter with no values.
				_filter.Values.Clear();

				foreach (var item in _values)
				{
					_filter.Values.Add(item);
				}
			}
			finally
			{
				_isSyncing = false;
			}
		}
	}
}
