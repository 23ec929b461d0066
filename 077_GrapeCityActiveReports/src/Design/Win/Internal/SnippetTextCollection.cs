/*
 * Stores a snippet's text as the first item of a composite list, so a new collection starts with
 * one empty SnippetTextItem. The name and text of any row are both read from that first item.
 * Setting Text writes through to that item, or adds a new one if the list has been emptied, and
 * then raises the change hook.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Editor;
using VelneNo.Common;
using VelneNo.Syntax;
using VelneNo.Syntax.CodeCompletion;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class SnippetTextCollection : CompositeListBase, ICodeTextSnippet, ICodeMember, IList<ISerializableNode>, ICollection<ISerializableNode>, IEnumerable<ISerializableNode>, IEnumerable, IExport, IImport
	{
		protected virtual void OnTextChanged()
		{
		}

		protected override Type GetXmlType()
		{
			return typeof(SnippetTextCollectionSerializationInfo);
		}

		public SnippetTextCollection()
		{
			Add(new SnippetTextItem(string.Empty));
		}

		/// <summary>
		/// The index is ignored, so every row reports the same Text.
		/// </summary>
		public override string GetName(int _index_)
		{
			return Text;
		}

		public override string GetText(int _index_)
		{
			return Text;
		}

		public virtual string Text
		{
			get
			{
				// An emptied list reads as an empty string rather than failing on index 0.
				if (Count <= 0)
				{
					return string.Empty;
				}
				return ((ICodeText)(object)this[0]).Text;
			}
			set
			{
				if (Count > 0)
				{
					((ICodeText)(object)this[0]).Text = value;
				}
				else
				{
					Add(new SnippetTextItem(value));
				}
				// The hook fires on every set, even when the value is unchanged, unlike
				// SnippetTextItem, which raises its hook only on a real change.
				OnTextChanged();
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override ISerializationInfo SerializationInfo
		{
			get
			{
				return new SnippetTextCollectionSerializationInfo(this);
			}
			set
			{
				value.FixupReferences(this);
			}
		}

		void ICodeMember.Sort()
		{
			base.Sort();
		}

		void ICodeMember.Sort(IComparer<ISerializableNode> _comparer_)
		{
			Sort(_comparer_);
		}
	}
}
