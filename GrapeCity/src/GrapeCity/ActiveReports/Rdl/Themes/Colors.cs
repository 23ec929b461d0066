namespace GrapeCity.ActiveReports.Rdl.Themes
{
	/// <summary>
	/// The twelve base colours of a theme (HTML colour strings), as its file's Colors element holds them.
	/// </summary>
	public class Colors
	{
		/// <summary>
		/// The base colours in the order the index reads them (the theme file's element order);
		/// a report names one as "=Theme.Colors!Accent1".
		/// </summary>
		public enum BaseColor
		{
			Dark1,
			Dark2,
			Light1,
			Light2,
			Accent1,
			Accent2,
			Accent3,
			Accent4,
			Accent5,
			Accent6,
			Hyperlink,
			HyperlinkFollowed
		}

		private readonly string[] _colors = new string[12];

		public Colors()
		{
		}

		/// <summary>
		/// A copy of the other theme's colours.
		/// </summary>
		public Colors(Colors other)
		{
			other._colors.CopyTo(_colors, 0);
		}

		/// <summary>
		/// The colour of the base colour index (a <see cref="BaseColor"/>).
		/// </summary>
		public string this[int baseColorIndex]
		{
			get { return _colors[baseColorIndex]; }
			set { _colors[baseColorIndex] = value; }
		}

		public string Dark1 { get => this[0]; set => this[0] = value; }
		public string Dark2 { get => this[1]; set => this[1] = value; }
		public string Light1 { get => this[2]; set => this[2] = value; }
		public string Light2 { get => this[3]; set => this[3] = value; }
		public string Accent1 { get => this[4]; set => this[4] = value; }
		public string Accent2 { get => this[5]; set => this[5] = value; }
		public string Accent3 { get => this[6]; set => this[6] = value; }
		public string Accent4 { get => this[7]; set => this[7] = value; }
		public string Accent5 { get => this[8]; set => this[8] = value; }
		public string Accent6 { get => this[9]; set => this[9] = value; }
		public string Hyperlink { get => this[10]; set => this[10] = value; }
		public string HyperlinkFollowed { get => this[11]; set => this[11] = value; }
	}
}
