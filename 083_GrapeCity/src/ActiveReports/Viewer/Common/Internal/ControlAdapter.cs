using System;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
	/// <summary>
	/// Base of the adapters that connect a WinForms control to one model value (written from its
	/// callers: the adapters in ControlAdapters.cs and BindingExtensions.TwoWayBind). SetValue puts a
	/// model value into the control; the control's own changes come back through ContentChanged.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public abstract class ControlAdapter<T> : IDisposable
	{
		public event EventHandler<ContentChangedEventArgs<T>> ContentChanged;

		public void SetValue(T value)
		{
			SetValueImpl(value);
		}

		protected abstract void SetValueImpl(T value);

		protected void OnContentChanged(T value)
		{
			ContentChanged?.Invoke(this, new ContentChangedEventArgs<T>(value));
		}

		public virtual void Dispose()
		{
		}
	}
}
