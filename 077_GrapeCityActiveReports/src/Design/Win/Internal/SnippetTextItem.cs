/*
 * A single piece of snippet text that raises its change hook only when the text actually changes,
 * and sorts against other ICodeText objects without regard to case.
 */
using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.Editor;
using VelneNo.Common;
using VelneNo.Syntax.CodeCompletion;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class SnippetTextItem : ICodeText, ISerializableNode, IComparable
	{
		protected virtual void OnTextChanged()
		{
		}

		private string text = string.Empty;

		/// <summary>
		/// The constructor stores the text directly, so OnTextChanged is not raised for the initial
		/// value.
		/// </summary>
		public SnippetTextItem(string _text_)
		{
			text = _text_;
		}

		public virtual string Text
		{
			get
			{
				return text;
			}
			set
			{
				if (text != value)
				{
					text = value;
					OnTextChanged();
				}
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ISerializationInfo SerializationInfo
		{
			get
			{
				return new SnippetTextItemSerializationInfo(this);
			}
			set
			{
				value.FixupReferences(this);
			}
		}

		public virtual int CompareTo(object obj)
		{
			if (obj is ICodeText)
			{
				// "abc" and "ABC" compare as equal; a non-ICodeText argument, null included,
				// throws ArgumentException.
				return string.Compare(text, ((ICodeText)obj).Text, true);
			}
			throw new ArgumentException();
		}
	}
}
