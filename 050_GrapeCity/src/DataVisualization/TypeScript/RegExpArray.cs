using System.Collections.Generic;

namespace GrapeCity.DataVisualization.TypeScript
{
	/// <summary>
	/// The result of the regular expression execution.
	/// </summary>
	public class RegExpArray : List<string>
	{
		/// <summary>
		/// Held as double, as index is a number in the scripting language.
		/// </summary>
		private double index_;
		/// <summary>
		/// Gets or sets the index of the match in the input string.
		/// </summary>
		public double index
		{
			get
			{
				return this.index_;
			}
			set
			{
				this.index_ = value;
			}
		}

		/// <summary>
		/// The full input string, not the tail that was searched.
		/// </summary>
		private string input_;
		/// <summary>
		/// Gets the string from which the match occurred.
		/// </summary>
		public string input
		{
			get
			{
				return this.input_;
			}
			set
			{
				this.input_ = value;
			}
		}
	}
}
