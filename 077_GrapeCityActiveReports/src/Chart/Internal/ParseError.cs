/*
 * Holds a parse error's message and, optionally, the token where the error occurred; ToString
 * appends the token's text after " at " when a token is set.
 */
namespace GrapeCity.ActiveReports.Chart.Internal
{
	internal class ParseError
	{
		private Token aoyl;
		private string aoym;

		public Token ErrorToken
		{
			get
			{
				return aoyl;
			}
			set
			{
				aoyl = value;
			}
		}

		public string Message
		{
			get
			{
				return aoym;
			}
			set
			{
				aoym = value;
			}
		}

		public ParseError()
		{}

		public override string ToString()
		{
			if (aoyl == null)
			{
				return aoym;
			}
			return aoym + " at " + aoyl.ToString();
		}
	}
}
