/*
 * Binds a property of an INotifyPropertyChanged model to a WinForms control in both directions.
 * Each overload wraps the control in a matching adapter and passes it to
 * BindingExtensions.TwoWayBind, together with the getter expression and the setter delegate.
 */
namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
	using GrapeCity.ActiveReports.Viewer.Common.Internal;

	using System;
	using System.ComponentModel;
	using System.Linq.Expressions;
	using System.Windows.Forms;

	/// <summary>
	/// Each overload returns the binding's IDisposable; disposing it ends the binding.
	/// </summary>
	public static class ControlsBindExtensions
	{
		public static IDisposable TwoWayBind<TModel>(this TModel model, RadioButton ctrl, Expression<Func<TModel, bool>> propertyGetter, Action<TModel, bool> propertySetter, bool checkedValue) where TModel : INotifyPropertyChanged
		{
			// checkedValue goes only to the RadioAdapterBool, while the getter and setter work
			// with the plain bool property.
			return BindingExtensions.TwoWayBind<RadioButton, TModel, bool>(ctrl, model, propertyGetter, propertySetter, new RadioAdapterBool(ctrl, checkedValue));
		}

		public static IDisposable TwoWayBind<TModel>(this TModel model, TextBox ctrl, Expression<Func<TModel, string>> propertyGetter, Action<TModel, string> propertySetter) where TModel : INotifyPropertyChanged
		{
			return BindingExtensions.TwoWayBind<TextBox, TModel, string>(ctrl, model, propertyGetter, propertySetter, new Internal.TextBoxAdapter(ctrl));
		}

		/// <summary>
		/// A null delay uses the adapter's default of 500 ms.
		/// </summary>
		public static IDisposable LazyTwoWayBind<TModel>(this TModel model, TextBox ctrl, Expression<Func<TModel, string>> propertyGetter, Action<TModel, string> propertySetter, TimeSpan? delay=null) where TModel : INotifyPropertyChanged
		{
			// With a delay such as 1 second, that TimeSpan is passed to the adapter; without one,
			// the one-argument constructor is used.
			var adapter = !delay.HasValue ? new TextBoxLazyAdapter(ctrl) : new TextBoxLazyAdapter(ctrl, delay.Value);
			return BindingExtensions.TwoWayBind<TextBox, TModel, string>(ctrl, model, propertyGetter, propertySetter, adapter);
		}
	}
}
