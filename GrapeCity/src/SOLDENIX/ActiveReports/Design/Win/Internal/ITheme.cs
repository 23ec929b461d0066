/*
 * Contracts for syntax color themes and their collection. A theme has a name, a read-only flag, a
 * font, lexer styles and style lookup by name, and it must be disposed. The collection is a list
 * of themes that also exposes the active theme by index and by reference, and both the theme and
 * the collection carry serialization info.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using VelneNo.Common;
using VelneNo.Syntax.Lexer;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal interface ISyntaxTheme : IDisposable
	{
		string Name { get; set; }
		bool ReadOnly { get; set; }
		Font Font { get; set; }
		ILexStyles LexStyles { get; set; }
		IThemeStyle this[string name] { get; }
		ISerializationInfo SerializationInfo { get; set; }
	}

	internal interface ISyntaxThemeCollection : System.Collections.Generic.IList<ISyntaxTheme>, ICollection<ISyntaxTheme>, IEnumerable<ISyntaxTheme>, System.Collections.IEnumerable
	{
		int ActiveThemeIndex { get; set; }
		ISyntaxTheme ActiveTheme { get; set; }
		ISerializationInfo SerializationInfo { get; set; }
	}
}
