/*
 * A named group of snippet members shown as a one-column completion popup list, where each row
 * shows a member's Name and takes its image index from that member. Accepting a row swaps in that
 * member's SnippetsAndMembers as the next provider, so the user drills down one level at a time.
 * Images and EditPath are borrowed from the owning member's chain when not set here. Shortcut
 * lookup walks the members in order, checking each one's Snippets before its Members.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Editor;
using VelneNo.Common;
using VelneNo.Editor;
using VelneNo.Syntax;
using VelneNo.Syntax.CodeCompletion;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class SnippetGroup : CompositeListBase, ICodeSnippetMemberList, ICodeSnippetFinder, ICodeMember, IList<ISerializableNode>, ICollection<ISerializableNode>, IEnumerable<ISerializableNode>, IEnumerable, IExport, IImport
	{
		/// <summary>
		/// Owning member; it may be null, and GetParent, Images and EditPath then fall back to null
		/// or an empty string.
		/// </summary>
		private ICodeSnippetMember parent;

		protected override Type GetXmlType()
		{
			return typeof(SnippetGroupSerializationInfo);
		}

		protected virtual void OnParentChanged()
		{
		}

		/// <summary>
		/// Indenting is off by default, and ShouldIndent just returns UseIndent for every snippet.
		/// </summary>
		public SnippetGroup()
		{
			UseIndent = false;
			EditField = StringConsts.CodeSnippetsEditField;
		}

		public SnippetGroup(ICodeSnippetMember _parent_)
			: this()
		{
			parent = _parent_;
		}

		public virtual ICodeSnippetMember AddSnippetMember()
		{
			ICodeSnippetMember member = new SnippetMember(this);
			Add(member);
			return member;
		}

		public virtual ICodeSnippetMember InsertSnippetMember(int _index_)
		{
			ICodeSnippetMember member = new SnippetMember(this);
			Insert(_index_, member);
			return member;
		}

		public virtual ICodeSnippetMember Parent
		{
			get
			{
				return parent;
			}
			set
			{
				if (parent != value)
				{
					parent = value;
					OnParentChanged();
				}
			}
		}

		/// <summary>
		/// Hides the base indexer with a typed view; a stored item that is not an
		/// ICodeSnippetMember reads as null.
		/// </summary>
		public new ICodeSnippetMember this[int index]
		{
			get
			{
				return base[index] as ICodeSnippetMember;
			}
			set
			{
				base[index] = value;
			}
		}

		public override void OnClosePopup(object sender, PopupCloseArgs e)
		{
			// Acts only on an accepted close whose selection lies in 0..Count-1; Handled is set
			// true only when the chosen member's provider has at least one entry, and the base
			// handler runs in every case.
			if (e.Accepted && SelIndex >= 0 && SelIndex < Count)
			{
				e.Provider = this[SelIndex].SnippetsAndMembers;
				e.Handled = e.Provider.Count > 0;
			}
			base.OnClosePopup(sender, e);
		}

		public override int GetImageIndex(int _index_)
		{
			return this[_index_].ImageIndex;
		}

		public virtual ICodeSnippet FindByShortcut(string text, bool isMember)
		{
			foreach (ICodeSnippetMember member in this)
			{
				// The first match wins: with members A then B, a shortcut found in A's Members is
				// returned before B is searched at all; null means no member had a match.
				ICodeSnippet snippet = member.Snippets.FindByShortcut(text, isMember);
				if (snippet != null)
				{
					return snippet;
				}
				snippet = member.Members.FindByShortcut(text, isMember);
				if (snippet != null)
				{
					return snippet;
				}
			}
			return null;
		}

		public virtual bool ShouldIndent(ICodeSnippet _snippet_)
		{
			return UseIndent;
		}

		public override bool ColumnVisible(int _column_)
		{
			return true;
		}

		public override string GetColumnText(int _index_, int _column_)
		{
			// Only column 0 has text, matching a ColumnCount of 1.
			if (_column_ != 0)
			{
				return string.Empty;
			}
			return GetName(_index_);
		}

		public override string GetText(int _index_)
		{
			return string.Empty;
		}

		public override string GetName(int _index_)
		{
			return this[_index_].Name;
		}

		/// <summary>
		/// Returns the owning member's own Parent, one level above the member, not the member
		/// itself.
		/// </summary>
		public override ICodeMember GetParent()
		{
			if (parent == null)
			{
				return null;
			}
			return parent.Parent;
		}

		public override int ColumnCount
		{
			get
			{
				return 1;
			}
		}

		public override ImageList Images
		{
			get
			{
				// An image list set on this group wins; otherwise the one from GetParent is used,
				// and with no parent the result is null.
				if (base.Images == null)
				{
					if (GetParent() == null)
					{
						return null;
					}
					return GetParent().Images;
				}
				else
				{
					return base.Images;
				}
			}
			set
			{
				base.Images = value;
			}
		}

		public override string EditPath
		{
			get
			{
				if (parent == null)
				{
					return string.Empty;
				}
				return parent.EditPath;
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public override ISerializationInfo SerializationInfo
		{
			get
			{
				return new SnippetGroupSerializationInfo(this);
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

		void ICodeMember.Sort(IComparer<ISerializableNode> c)
		{
			Sort(c);
		}
	}
}
