/*
 * Turns HTML-formatted text into a plain string plus a parallel array of per-character style
 * numbers. ParseHtmlText feeds the text to an HtmlReader, whose ReadFormattedText event passes
 * each run of text to ReadFormattedText. That handler finds or creates a matching scheme style
 * through GetStyle and appends the run through StyledTextBuilder.Add.
 */
using VelneNo.Editor;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class HtmlTextFormatter : SchemeHostBase
	{
		private class StyledTextBuilder : TextDataBase
		{
			public StyledTextBuilder(string s)
				: base(s)
			{
			}

			/// <summary>
			/// Grows TextData to match the string. For 5 existing characters and s "ab" with t 2, a
			/// new 7-slot array keeps the old 5 values and sets slots 5 and 6 to 2.
			/// </summary>
			public void Add(string s, short t)
			{
				int num = TextData.Length;
				short[] array = new short[num + s.Length];
				if (num > 0)
				{
					TextData.CopyTo(array, 0);
				}
				base.String += s;
				for (int i = 0; i < s.Length; i++)
				{
					array[num + i] = t;
				}
				TextData = array;
			}
		}

		private IHtmlReader importer;

		/// <summary>
		/// Returns one more than the index of the first style whose colors and font style all
		/// match, or adds a new lex style when none does.
		/// </summary>
		protected int GetStyle(Color fg, Color bg, FontStyle fs)
		{
			foreach (IThemeStyle style in Scheme.Styles)
			{
				if (style.ForeColor == fg && style.BackColor == bg && style.FontStyle == fs)
				{
					return style.Index + 1;
				}
			}
			IThemeStyle newStyle = Scheme.Styles.AddLexStyle();
			newStyle.ForeColor = fg;
			newStyle.BackColor = bg;
			newStyle.FontStyle = fs;
			return newStyle.Index + 1;
		}

		protected void ReadFormattedText(object sender, TextStyleEventArgs e)
		{
			if (e.UserData is StyledTextBuilder)
			{
				((StyledTextBuilder)e.UserData).Add(e.Text, (short)GetStyle(e.ForeColor, e.BackColor, e.FontStyle));
			}
		}

		public HtmlTextFormatter()
		{
			importer = new HtmlReader();
			importer.ReadFormattedText += ReadFormattedText;
		}

		public int ParseHtmlText(int line, FontStyle fontStyle, ref string text, ref short[] data)
		{
			StringReader reader = new StringReader(text);
			StyledTextBuilder builder = new StyledTextBuilder(string.Empty);
			importer.DefaultStyle = fontStyle;
			importer.BeginRead(reader, builder);
			try
			{
				importer.Read();
			}
			finally
			{
				// Runs even when Read throws, so every BeginRead is paired with an EndRead.
				importer.EndRead();
			}
			text = builder.String;
			data = builder.TextData;
			return line;
		}
	}
}
