using System;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
	/// <summary>
	/// Represents event args to update control values.
	/// </summary>
	/// <typeparam name="T">Type of value.</typeparam>
	public sealed class ContentChangedEventArgs<T> : EventArgs
	{
		#region Constructor

		/// <summary>
		/// Initializes new instance of class <see cref="ContentChangedEventArgs{T}" />.
		/// </summary>
		/// <param name="value">New value.</param>
		public ContentChangedEventArgs(T value)
		{
			Value = value;
		}
		#endregion

		#region Properties

		/// <summary>
		/// Gets new value for the control.
		/// </summary>
		public T Value { get; private set; }
		#endregion
	}
}
