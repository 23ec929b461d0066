/*
 * Wraps one value and raises PropertyChanged named "Value" whenever a set changes it. Equality
 * uses object.Equals, so setting an equal value, or null over null, raises nothing. AsObservable
 * sets the value before any handler can attach, so no event fires. AsObservableCollection copies
 * the list into a new collection.
 */
namespace GrapeCity.Viewer.Common.Model
{
	public sealed class Observable<T> : global::System.ComponentModel.INotifyPropertyChanged
	{
		private T _value;

		public Observable()
		{
		}

		public Observable(T value)
		{
			_value = value;
		}

		public T Value
		{
			get
			{
				return _value;
			}
			set
			{
				if (object.Equals(value, _value))
				{
					return;
				}
				_value = value;
				global::System.ComponentModel.PropertyChangedEventHandler handler = PropertyChanged;
				if (handler != null)
				{
					handler(this, new global::System.ComponentModel.PropertyChangedEventArgs("Value"));
				}
			}
		}

		public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
	}
	public static class ObservableExtensions
	{
		public static global::GrapeCity.Viewer.Common.Model.Observable<T> AsObservable<T>(this T value)
		{
			return new global::GrapeCity.Viewer.Common.Model.Observable<T> { Value = value };
		}

		public static global::System.Collections.ObjectModel.ObservableCollection<T> AsObservableCollection<T>(this global::System.Collections.Generic.IList<T> list)
		{
			return new global::System.Collections.ObjectModel.ObservableCollection<T>(list);
		}
	}
}
