/*
 * Wraps one SnippetType value with a change hook that fires only on a different value, and builds
 * a fresh serialization wrapper on every read.
 */
using System;
using System.ComponentModel;
using VelneNo.Common;
using VelneNo.Syntax.CodeCompletion;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class SnippetTypeEntry : ICodeSnippetType, ISerializableNode, IComparable
	{
		protected virtual void OnSnippetTypeChanged()
		{
		}

		private SnippetType snippetType;

		public virtual SnippetType SnippetType
		{
			get
			{
				return snippetType;
			}
			set
			{
				if (snippetType != value)
				{
					snippetType = value;
					OnSnippetTypeChanged();
				}
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ISerializationInfo SerializationInfo
		{
			get
			{
				return new SnippetTypeSerializationInfo(this);
			}
			set
			{
				value.FixupReferences(this);
			}
		}

		public virtual int CompareTo(object obj)
		{
			// Every call throws ArgumentException, so these entries cannot be ordered through
			// IComparable.
			throw new ArgumentException();
		}
	}
}
