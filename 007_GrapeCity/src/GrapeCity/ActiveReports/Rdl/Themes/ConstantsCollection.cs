using System;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Rdl.Themes
{
	/// <summary>
	/// The theme's named constants; expressions read a value as Theme.Constants!Key.
	/// </summary>
	public sealed class ConstantsCollection
	{
		private readonly Dictionary<string, ThemeConstant> _values = new Dictionary<string, ThemeConstant>(StringComparer.OrdinalIgnoreCase);

		/// <summary>
		/// The constants with their descriptions, as the theme editor and the expression editor list and edit them.
		/// </summary>
		internal Dictionary<string, ThemeConstant> Items => _values;

		/// <summary>
		/// The value of the constant with that key (keys compare without case), or null.
		/// </summary>
		public IEnumerable<string> Keys => _values.Keys;

		public string this[string key]
		{
			get => key != null && _values.TryGetValue(key, out var value) ? value?.Value?.ToString() : null;
			set => _values[key] = new ThemeConstant(key, value, _values.TryGetValue(key, out var old) ? old?.Description : null);
		}
	}
}
