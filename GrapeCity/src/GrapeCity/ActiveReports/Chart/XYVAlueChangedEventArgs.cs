using System;

namespace GrapeCity.ActiveReports.Chart
{
	/// <summary>
	/// Contains event data for XYChange events.
	/// </summary>
	public class XYVAlueChangedEventArgs : EventArgs
	{
		/// <summary>
		/// Initializes a new instance of the XYVAlueChangedEventArgs class.
		/// </summary>
		internal XYVAlueChangedEventArgs()
		{
		}

		/// <summary>
		/// Initializes a new instance of the XYVAlueChangedEventArgs class.
		/// </summary>
		/// <param name="propertyName">Name of the property.</param>
		/// <param name="oldValue">Old value.</param>
		/// <param name="newValue">New value.</param>
		internal XYVAlueChangedEventArgs(string propertyName, string oldValue, string newValue)
		{
			this.propertyName = propertyName;
			this.oldValue = oldValue;
			this.newValue = newValue;
		}

		/// <summary>
		/// Gets the name of the changing property.
		/// </summary>
		public string PropertyName => this.propertyName;

		/// <summary>
		/// Gets the old value of the changing property.
		/// </summary>
		public string OldValue => this.oldValue;

		/// <summary>
		/// Gets the new value of the changing property.
		/// </summary>
		public string NewValue => this.newValue;

		private string propertyName = "";
		private string oldValue;
		private string newValue;
	}
}
