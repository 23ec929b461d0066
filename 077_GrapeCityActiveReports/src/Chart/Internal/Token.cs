/*
 * Carries one token's kind id, its source text and its character position as read by
 * ExpressionParser; ToString lays the three out on separate labelled lines for use in error text.
 */
using System.Globalization;

namespace GrapeCity.ActiveReports.Chart.Internal
{
	internal class Token
	{
		public Token()
		{}

		public string TokenId
		{
			get
			{
				return aoyn;
			}
			set
			{
				aoyn = value;
			}
		}

		public string Lexeme
		{
			get
			{
				return aoyo;
			}
			set
			{
				aoyo = value;
			}
		}

		public int Position
		{
			get
			{
				return aoyp;
			}
			set
			{
				aoyp = value;
			}
		}

		public override string ToString()
		{
			return "Token" + "          " + TokenId + "\n  " + "Lexeme" + "         " + Lexeme + "\n  " + "Char_position" + "  " + Position.ToString( CultureInfo.CurrentCulture ) + "\n  ";
		}

		private string aoyn;
		private string aoyo;
		private int aoyp;
	}
}
