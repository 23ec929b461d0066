namespace GrapeCity.ActiveReports.Rendering.Tools
{
	/// <summary>
	/// Represents the cartesian chart palette type.
	/// </summary>
	public struct ChartPaletteInfo
	{
		/// <summary>
		/// Creates an instance of the <see cref="ChartPaletteInfo"/> structure.
		/// </summary>
		/// <param name="key">Predefined cartesian chart palette key.</param>
		/// <param name="name">Predefined cartesian chart palette name.</param>
		/// <param name="type">Cartesian chart palette type</param>
		public ChartPaletteInfo(string key, string name, ChartPaletteType type) : this()
		{
			// The ": this()" call lets the auto-properties be set in a struct constructor.
			Key = key;
			Name = name;
			Type = type;
		}

		/// <summary>
		/// Predefined cartesian chart palette key.
		/// </summary>
		public string Key { get; private set; }

		/// <summary>
		/// Predefined cartesian chart palette name.
		/// </summary>
		public string Name { get; private set; }

		/// <summary>
		/// Cartesian chart palette type.
		/// </summary>
		public ChartPaletteType Type { get; private set; }
	}
}
