/*
 * Holds a text span as a start offset, a length and its text, all mutable after construction, plus
 * a list of spans that exposes sorting through its collection interface.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{

	internal class TextSpan : ITextSpan
	{
		private int start;
		private int len;
		private string text = string.Empty;

		public TextSpan(int start, int len, string text)
		{
			this.start = start;
			this.len = len;
			this.text = text;
		}

		public int Start
		{
			get
			{
				return start;
			}
			set
			{
				this.start = value;
			}
		}
		
		public int Len
		{
			get
			{
				return len;
			}
			set
			{
				this.len = value;
			}
		}
		
		public string Text
		{
			get
			{
				return text;
			}
			set
			{
				this.text = value;
			}
		}
	}

	/// <summary>
	/// List of text spans
	/// </summary>
	internal class TextSpanList : List<ITextSpan>, ITextSpanCollection
	{
		#region ITextSpanCollection Members

		/// <summary>
		/// Forwards to List.Sort with the caller's comparer; that sort is unstable, so spans the
		/// comparer calls equal may change order.
		/// </summary>
		void ITextSpanCollection.Sort( IComparer<ITextSpan> comparer )
		{
			Sort(comparer);
		}

		#endregion
	}
}
