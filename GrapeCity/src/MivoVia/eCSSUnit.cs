namespace MivoVia
{
	/// <summary>
	/// The units of a CSS value (written from its callers). CSSValue tests its groups by the
	/// declaration order: the text units Ident..URL (String..Counters within them), the int units
	/// Integer and Enumerated, the colour units RGB..ColorHWB, then the float units from Number
	/// (Percent and above keep a float): the lengths Inch..Char (fixed Inch..Cicero, Pixel, relative
	/// EM..Char), the angles Deg..Grad, the frequencies Hertz..KHertz and the times
	/// Seconds..MilliSeconds. Degree, Kilohertz and Milliseconds are other names of Deg, KHertz and
	/// MilliSeconds.
	/// </summary>
	public enum eCSSUnit
	{
		Null,
		Auto,
		Inherit,
		None,
		Normal,
		Ident,
		String,
		Attr,
		Counter,
		Counters,
		URL,
		Integer,
		Enumerated,
		RGB,
		Color_Hex,
		Color_Name,
		Color_RGBFunc,
		Color_System,
		ColorHWB,
		Number,
		Percent,
		Inch,
		Foot,
		Mile,
		Millimeter,
		Centimeter,
		Meter,
		Kilometer,
		Point,
		Pica,
		Didot,
		Cicero,
		Pixel,
		EM,
		EN,
		XHeight,
		CapHeight,
		Char,
		Deg,
		Degree = Deg,
		Radian,
		Grad,
		Hertz,
		KHertz,
		Kilohertz = KHertz,
		Seconds,
		MilliSeconds,
		Milliseconds = MilliSeconds
	}
}
