/*
 * Byte-backed modes: None is 0, then Digits, then DigitsAndLatinLetters.
 */
using System;

namespace GrapeCity.ActiveReports.Drawing
{
	[CLSCompliant(true)]
	public enum UprightTextMode : byte
	{
		None,
		Digits,
		DigitsAndLatinLetters
	}
}
