/*
 * Contract for finding delimiters and word bounds, either in a given string or in a text line
 * chosen by number. GetWord returns whether a word was found and gives its left and right bounds.
 * Delimiters can be set as a char array or as a string, and one overload takes its own delimiter
 * table.
 */
using System.Collections;
using System.Drawing;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal interface IWordParser
	{
		bool IsDelimiter(string text, int position);
		bool IsDelimiter(int line, int position);
		bool IsDelimiter(char ch);
		bool GetWord(string text, int position, out int left, out int right);
		bool GetWord(string text, int position, out int left, out int right, Hashtable delimiters);
		bool GetWord(int line, int position, out int left, out int right);
		/// <summary>
		/// The argument order here is position first, then line, which is the reverse of
		/// IsDelimiter and GetWord.
		/// </summary>
		string GetTextAt(int position, int line);
		string GetTextAt(Point position);
		void ResetDelimiters();
		char[] Delimiters { get; set; }
		string DelimiterString { get; set; }
	}
}
