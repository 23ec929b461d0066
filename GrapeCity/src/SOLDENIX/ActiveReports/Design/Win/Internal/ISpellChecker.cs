/*
 * Spell checking contract: an on/off switch, a word test, a spelling table, a WordSpell event, and
 * delimiters settable as an array or a string.
 */
using System.Collections;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal interface ISpellChecker
	{
		event WordSpellHandler WordSpell;
		bool IsWordCorrect(string word);
		void ResetCheckSpelling();
		void ResetSpellDelimiters();
		bool CheckSpelling { get; set; }
		bool HasSpelling { get; }
		Hashtable SpellTable { get; }
		char[] SpellDelimiters { get; set; }
		string SpellDelimiterString { get; set; }
	}
}
