using System;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Rdl.Themes
{
	/// <summary>
	/// The theme's named constants; expressions read a value as Theme.Constants!Key.
	/// </summary>
	public sealed class ConstantsCollection
	{
		private readonly Dictionary<string, string> _values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

		/// <summary>
		/// The value of the constant with that key (keys compare without case), or null.
		/// </summary>
		public string this[string key]
		{
			get => key != null && _values.TryGetValue(key, out var value) ? value : null;
			set => _values[key] = value;
		}
	}
}
