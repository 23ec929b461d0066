using System;
using System.Text.RegularExpressions;

namespace GrapeCity.DataVisualization.TypeScript
{
	/// <summary>
	/// Perform regular expression matching.
	/// </summary>
	public class RegExp : Regex
	{
		private string flags_;

		/// <summary>
		/// Gets the flags, that are set on this regular expression.
		/// </summary>
		public string flags
		{
			get
			{
				return this.flags_;
			}
			private set
			{
				this.flags_ = value;
			}
		}
		private bool ignoreCase_;

		/// <summary>
		/// Gets a value indicating whether to ignore case while trying to match a string.
		/// </summary>
		public bool ignoreCase
		{
			get
			{
				return this.ignoreCase_;
			}
			private set
			{
				this.ignoreCase_ = value;
			}
		}
		private bool multiline_;

		/// <summary>
		/// Gets a value indicating whether or not to search in strings across multiple lines.
		/// </summary>
		public bool multiline
		{
			get
			{
				return this.multiline_;
			}
			private set
			{
				this.multiline_ = value;
			}
		}
		private bool global_;

		/// <summary>
		/// Gets a value indicating whether to test the regular expression against all possible matches in a string, or only against the first.
		/// </summary>
		public bool global
		{
			get
			{
				return this.global_;
			}
			private set
			{
				this.global_ = value;
			}
		}

		/// <summary>
		/// Gets the text of the pattern.
		/// </summary>
		public string source
		{
			get
			{
				return this.pattern;
			}
		}
		private int lastIndex_;

		/// <summary>
		/// Gets the index at which to start the next match.
		/// </summary>
		public int lastIndex
		{
			get
			{
				return this.lastIndex_;
			}
			private set
			{
				this.lastIndex_ = value;
			}
		}

		/// <summary>
		/// The test() method executes a search for a match between a regular expression and a specified string.
		/// </summary>
		public bool test(string input)
		{
			// Null or empty input returns false and leaves lastIndex unchanged.
			int offset = 0;
			Match match = default;
			if (string.IsNullOrEmpty(input))
			{
				return false;
			}
			offset = this.lastIndex;
			if (offset > input.Length)
			{
				this.lastIndex = 0;
				return false;
			}
			// The search starts at lastIndex within the whole input, so match positions are
			// absolute. With lastIndex 4 and a match at 6 of length 3, lastIndex becomes 6+3 = 9.
			match = this.Match(input, offset);
			if (this.@global)
			{
				// Only global expressions advance lastIndex. A failed match resets it to 0, so the
				// next call starts over from the beginning.
				this.lastIndex = match.Success ? match.Index + match.Length : 0;
			}
			return match.Success;
		}

		/// <summary>
		/// The exec() method executes a search for a match in a specified string. Returns a result array, or null.
		/// </summary>
		public RegExpArray exec(string input)
		{
			int offset = 0;
			Match match = default;
			if (string.IsNullOrEmpty(input))
			{
				return null;
			}
			offset = this.lastIndex;
			// A lastIndex past the end of a shorter input gives no match and resets lastIndex.
			if (offset > input.Length)
			{
				this.lastIndex = 0;
				return null;
			}
			match = this.Match(input, offset);
			if (this.@global)
			{
				this.lastIndex = match.Success ? match.Index + match.Length : 0;
			}
			if (!match.Success)
			{
				return null;
			}
			var results = new RegExpArray();
			// Group 0 is the whole match. Groups that did not take part add null, so positions
			// stay aligned with group numbers.
			foreach (Group group in match.Groups)
			{
				if (group.Success)
				{
					results.Add(group.Value);
				}
				else
				{
					results.Add(null);
				}
			}
			results.input = input;
			// The search runs on the whole input, so the match index is already absolute.
			results.index = match.Index;
			return results;
		}
	}
}
