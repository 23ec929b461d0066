/*
 * An immutable search query compared by value over its text and three flags. ToString gives a
 * compact summary.
 */
using System;

namespace GrapeCity.Viewer.Common.Model
{
	public sealed class FindOptions
	{
		public readonly string Text;

		public readonly bool MatchCase;

		public readonly bool WholeWord;

		public readonly bool SearchBackward;

		public FindOptions(string text)
			: this(text, matchCase: false, wholeWord: false, searchBackward: false)
		{
		}

		public FindOptions(string text, bool matchCase, bool wholeWord, bool searchBackward)
		{
			// Empty text is rejected too, so the regex built from it never has an empty pattern.
			if (string.IsNullOrEmpty(text))
			{
				throw new ArgumentNullException("text");
			}
			Text = text;
			MatchCase = matchCase;
			WholeWord = wholeWord;
			SearchBackward = searchBackward;
		}

		public override bool Equals(object o)
		{
			if (o == null)
			{
				return false;
			}
			// FindOptions has no == operator, so this is a reference check.
			if (this == o)
			{
				return true;
			}
			if (o.GetType() != typeof(FindOptions))
			{
				return false;
			}
			return Equals((FindOptions)o);
		}

		public bool Equals(FindOptions other)
		{
			if (other == null)
			{
				return false;
			}
			if (this == other)
			{
				return true;
			}
			return object.Equals(other.Text, Text)
				&& other.MatchCase.Equals(MatchCase)
				&& other.WholeWord.Equals(WholeWord)
				&& other.SearchBackward.Equals(SearchBackward);
		}

		public override int GetHashCode()
		{
			// Combines the four fields with multiply-by-397 and xor.
			return (((Text != null ? Text.GetHashCode() : 0) * 397 ^ MatchCase.GetHashCode()) * 397 ^ WholeWord.GetHashCode()) * 397 ^ SearchBackward.GetHashCode();
		}

		public override string ToString()
		{
			// For example, new FindOptions("abc", true, false, true) prints "abc" case backward,
			// with the text in quotes.
			return string.Format("\"{0}\"{1}{2}{3}", Text, MatchCase ? " case" : "", WholeWord ? " word" : "", SearchBackward ? " backward" : "");
		}
	}
}
